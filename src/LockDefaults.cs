/*
 * Holds a lock scale vector set in the inspector, with no behaviour.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;


[Serializable]
public class LockDefaults : MonoBehaviour
{
	public Vector3 lockScale;
	
	public LockDefaults ()  {
	}
}
