/*
 * Holds a reference to a speed label, with no behaviour of its own.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;


[Serializable]
public class PilotData : MonoBehaviour
{
	public UILabel speed;
	
	public PilotData ()  {
	}
}
