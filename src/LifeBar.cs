/*
 * Drives the renderer material's cutoff from the mouse's horizontal screen position.
 */
using UnityEngine;

[System.Serializable]
public class LifeBar : MonoBehaviour
{
	public void Update () 
	{
		renderer.material.SetFloat("_Cutoff", Mathf.InverseLerp(0, Screen.width, Input.mousePosition.x));
	}
}
