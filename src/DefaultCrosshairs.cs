using System;
using UnityEngine;

[System.Serializable]
public class DefaultCrosshairs : MonoBehaviour {
	///////// these two variables are the player controller and the texture of the crosshair, these are entered manually for performance
	public PlayerController controller;
	public Texture crosshairTexture;
	/////// this is just the regular third person camera on the plane, saved for convenience
	private Camera thirdCam;
	
	public virtual void Start () {
		// Requires a child named ThirdCam directly under the root. Otherwise OnGUI fails when it
		// reads thirdCam.
		thirdCam = (Camera)this.transform.root.FindChild("ThirdCam").GetComponent(typeof(Camera));
	}
		
	public virtual void OnGUI () {
	///////// draw the crosshair based on the plane, and if the player controller is enabled and we are not in third person view 
		
		if ((controller.enabled == true) && !thirdCam.enabled) GUI.DrawTexture(new Rect(Screen.width / 2 - crosshairTexture.width / 2, Screen.height/2 - crosshairTexture.width/2, crosshairTexture.width, crosshairTexture.width), crosshairTexture, ScaleMode.ScaleToFit, true, 0);
	}
	
	
}
