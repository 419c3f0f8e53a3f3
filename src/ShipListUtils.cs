/*
 * Empty component with no fields and an empty Main.
 */
using System;
using UnityEngine;
[Serializable]
public class ShipListUtils : MonoBehaviour
{
	public virtual void Main()
	{
	}
}
