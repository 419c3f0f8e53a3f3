/*
 * Logs the currently selected UI object every frame.
 */
using UnityEngine;

[System.Serializable]
public class TestClass : MonoBehaviour {
	public virtual void Update ()
	{
		Debug.Log ("selected: " + UICamera.selectedObject);
	}
	
	public virtual void Main ()
	{
	}
}
