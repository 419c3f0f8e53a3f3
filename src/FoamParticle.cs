/*
 * Serializable data with three vectors and two floats, and no behaviour.
 */
using System;
using UnityEngine;

[Serializable]
public class FoamParticle {
	
	public Vector3 pos;
	public Vector3 velo;
	public Vector3 ext;
	public float intensity;
	public float startIntensity;
}
