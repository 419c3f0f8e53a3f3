/*
 * Keeps this object at mockParent's position and rotation for as long as mockParent exists. Once
 * mockParent is gone, the object destroys itself after more than destroyDelay seconds; for
 * example, if it unhooks at 10 s with a delay of 2, it is destroyed after 12 s.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class TrailControl : MonoBehaviour
{
	public Transform mockParent;

	private float unhookTime;

	private bool hooked=true;

	public float destroyDelay=2;

	public virtual void Update()
	{
		if ( hooked && !mockParent )
		{
			unhookTime = Time.time;
			hooked = false;
		}
		else
		{
			if ( hooked )
			{
				transform.position = mockParent.position;
				transform.rotation = mockParent.rotation;
			}
		}
		if ( !hooked )
		{
			if ( !( (Time.time - unhookTime) <= destroyDelay ) )
			{
				UnityEngine.Object.Destroy(gameObject);
			}
		}
	}
}
