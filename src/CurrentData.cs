/*
 * Tracks which camera is currently rendering and the player's field-of-view settings.
 * SetCurrentCam also hands the new camera to the active space-scene camera. Update falls back to
 * the object named MainCam whenever either camera reference is missing or destroyed.
 */
using System;
using UnityEngine;

[Serializable]
public class CurrentData : MonoBehaviour
{
	private Camera currentCam;
	public Camera seatCam;
	public int defaultFOV;
	public int hyperFOV;
	public SU_SpaceSceneSwitcher_Networked spaceSceneSwitcher;
	public CurrentData()
	{
		this.defaultFOV = 90;
		this.hyperFOV = 125;
	}
	public virtual void DisableCurrentCam()
	{
		this.currentCam.enabled = false;
	}
	public virtual void SetCurrentCam(Camera cam)
	{
		this.currentCam = cam;
		if (SU_SpaceSceneSwitcher_Networked.currentSpaceScene)
		{
			((SU_SpaceSceneCamera)SU_SpaceSceneSwitcher_Networked.currentSpaceScene.transform.Find("SpaceCamera").GetComponent(typeof(SU_SpaceSceneCamera))).SetParentCamera(this.currentCam);
		}
	}
	public virtual Camera GetCurrentCam()
	{
		return this.currentCam;
	}
	public virtual void Start()
	{
		this.defaultFOV = PlayerPrefs.GetInt("FOV", 90);
		// hyperFOV always sits 35 above the saved FOV, so 90 gives 125.
		this.hyperFOV = this.defaultFOV + 35;
	}
	public virtual void Update()
	{
		if (!this.currentCam)
		{
			this.SetCurrentCam((Camera)GameObject.Find("MainCam").GetComponent(typeof(Camera)));
		}
		if (!this.seatCam)
		{
			this.seatCam = (Camera)GameObject.Find("MainCam").GetComponent(typeof(Camera));
		}
	}
}
