/*
 * While the cursor is locked, orbits the GameCamera's stored local pose around the parent and
 * leaves this transform where it was.
 */
using UnityEngine;

[System.Serializable]
public class FreeCam : MonoBehaviour {
	float horizAngle;
	float vertAngle;
	GameCamera gameCam;
	
	public FreeCam ()
	{
		horizAngle = -4;
		vertAngle = 2;
	}
	
	public virtual void Start ()
	{
		gameCam = (GameCamera)GetComponent (typeof(GameCamera));
	}
	
	public virtual void Update ()
	{
		if (Screen.lockCursor) {
			MoveCam ();
		}
	}
	
	public virtual void MoveCam ()
	{
		float roll = cInput.GetAxis ("Roll");
		float pitch = cInput.GetAxis ("Pitch");
		// The transform is only borrowed for the rotation math: it is loaded with the camera pose,
		// rotated, and the result is written back, then its own pose is restored.
		Vector3 cachedPos = transform.localPosition;
		Quaternion cachedRot = transform.localRotation;
		transform.localPosition = gameCam.localCurrentPos;
		transform.localRotation = gameCam.localCurrentRot;
		// Yaw turns about its own up axis and pitch about its own right axis, both pivoting on the
		// parent's position, with roll input scaled by -4 and pitch by 2.
		transform.RotateAround (transform.parent.position, transform.up, horizAngle * roll);
		transform.RotateAround (transform.parent.position, transform.right, vertAngle * pitch);
		gameCam.localCurrentPos = transform.localPosition;
		gameCam.localCurrentRot = transform.localRotation;
		transform.localPosition = cachedPos;
		transform.localRotation = cachedRot;
	}
	
	public virtual void Main ()
	{
	}
}
