/*
 * Records the camera's local pose at startup and restores it on request, keeping the current-pose
 * fields in step.
 */
using UnityEngine;

[System.Serializable]
public class GameCamera : MonoBehaviour
{
	public Vector3 localStartPos;
	public Quaternion localStartRot;
	public Vector3 localCurrentPos;
	public Quaternion localCurrentRot;
	
	public virtual void Start()
	{
		// The local pose at startup is what ResetPose returns to.
		localStartPos = transform.localPosition;
		localStartRot = transform.localRotation;
		localCurrentPos = localStartPos;
		localCurrentRot = localStartRot;
	}

	/// <summary>
	/// Sets both the transform and the current-pose fields so they match again.
	/// </summary>
	public virtual void ResetPose()
	{
		transform.localPosition = localStartPos;
		transform.localRotation = localStartRot;
		localCurrentPos = localStartPos;
		localCurrentRot = localStartRot;
	}
}
