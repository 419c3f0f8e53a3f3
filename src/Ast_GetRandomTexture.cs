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
		// Floor of random times length gives an index; e.g. 3 textures and 0.7 give 2, and 1.0 the last.
		rndNr = Mathf.Min(Mathf.Floor(UnityEngine.Random.value * Extensions.get_length((System.Array)textures)), Extensions.get_length((System.Array)textures) - 1);
		renderer.material.mainTexture = textures[(int)rndNr];		
	}
	
	public virtual void Update(){}

    public virtual void Main(){}
}
