/*
 * Plain data for one section of a mark: position, normal, left and right points, intensity and
 * lastIndex, which starts at -1, outside any array index.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;


[Serializable]
public class markSection
{
	public Vector3 pos;
	public Vector3 normal;
	public Vector3 posl;
	public Vector3 posr;
	public float intensity;
	public int lastIndex;

	
	public markSection ()  {
		lastIndex = -1;
	}
}
