using System;
using UnityEngine;

[Serializable]
public class SU_SpaceSceneSwitcher_Networked : MonoBehaviour {
	
	// The space backdrop in use; its child "SpaceCamera" follows the current camera (CurrentData).
	public static GameObject currentSpaceScene;
}
