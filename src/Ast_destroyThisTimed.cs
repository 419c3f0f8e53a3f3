/*
 * Destroys its game object destroyTime seconds after Start, five seconds unless another value is
 * set.
 */
using System;
using UnityEngine;

[Serializable]
public class Ast_destroyThisTimed : MonoBehaviour
{
    public float destroyTime;

    public Ast_destroyThisTimed()
	{
		destroyTime = 5f;
	}

    public virtual void Start() { Destroy(gameObject, destroyTime); }

    public virtual void Update(){}

    public virtual void Main(){}
}
