using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Ast_GetRandomTexture : MonoBehaviour
{
    public Texture[] textures;
    float rndNr;

    public virtual void Awake()
	{
		// Range with int bounds excludes the max, so the index is below the texture count.
		rndNr = UnityEngine.Random.Range(0, Extensions.get_length((System.Array)textures));
		renderer.material.mainTexture = textures[(int)rndNr];		
	}
	
	public virtual void Update(){}

    public virtual void Main(){}
}
