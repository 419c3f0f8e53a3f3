/*
 * Shared control values that PlayerController.SendUserInput writes whenever input changes.
 */
using UnityEngine;												    
  
public class PlayerControls : MonoBehaviour {
	public float thrustInput;
	public float yawInput;
	public float rollInput;
	public float pitchInput;
	public bool fire1;
	public bool fire2;
	public float ascend;
	public float strafe;
	public bool hyper;
	public bool ability;
}
