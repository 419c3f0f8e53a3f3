/*
 * Spins the object about its own position around Vector3.back at degreesPerSec, default 120,
 * scaled by frame time.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class SpriteSpin : MonoBehaviour
{
	public float degreesPerSec;
	public SpriteSpin()
	{
		degreesPerSec = 120;
	}

	public virtual void Update()
	{
		transform.RotateAround(transform.position, Vector3.back, (degreesPerSec * Time.deltaTime));
	}

	public virtual void Main()
	{
	}
}
