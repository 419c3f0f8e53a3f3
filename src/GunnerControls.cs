using System;
using UnityEngine;

[System.Serializable]
public class GunnerControls : MonoBehaviour {
	// controls limits and speed of the gunners rotation
	public float yawSpeed = 2;
	public float pitchSpeed = 2;
	public float leftLimit = 30;
	public float rightLimit = 30;
	public float upLimit = 30;
	public float downLimit = 30;
	
	// this is a reference to PlayerControls
	// we need this to get the roll and pitch input of the player, which 
	// are determined in PlayerControls
	public PlayerControls controls;
	
	// keeps track of the ShipInfo, which is saves on the host. 
	// we refer this to get the current size of the host, so we can 
	// position the seat camera properly
	public ShipInfo shipInfo;
	
	// These vector values are the same as the forward, right, and up vectors
	// of the gunner, but they are saved so that they are transformed along 
	// with the host of the gunner's parent script.
	// We use this to determine whether the gunner should be turned, and how 
	// to turn it
	public Vector3 startingForVec;
	public Vector3 startingRightVec;
	public Vector3 startingUpVec;
	
	// This is the location and rotation of the host to which the gunner is
	// connected. We keep track of them to check if the host has moved since
	// the last update. If the host has moved at all, then we have to update
	// the gunners rotation, because it may be offset from the host.
	private Vector3 savedPos;
	private Quaternion savedRot;
	
	// These are variables that affect the recoil of a ship. If there 
	// is recoil on the gunner, recoilTime will be greater than zero.
	private float recoilTimeLeft;
	private float recoilTime;
	private Vector2 recoilVector = new Vector2(0, 0);
	
	public Camera seatCam;
	
	
	public virtual void Start () {
		
		// Forward, right and up are stored in the root's local space, so transforming them by the
		// root later gives the gunner's rest axes however the vehicle has moved.
		startingForVec = this.transform.root.InverseTransformDirection(this.transform.TransformDirection(Vector3.forward));
		startingRightVec = this.transform.root.InverseTransformDirection(this.transform.TransformDirection(Vector3.right));
		startingUpVec = this.transform.root.InverseTransformDirection(this.transform.TransformDirection(Vector3.up));
		
		// Seeds the host pose so the first UpdateGunner sees no host movement and applies no
		// follow rotation.
		savedPos = this.transform.root.position;
		savedRot = this.transform.root.rotation;
		
		if (!seatCam && this.transform.Find("SeatCam")) seatCam = (Camera)this.transform.Find("SeatCam").GetComponent(typeof(Camera));
		
	}
	
	[RPC]
	public virtual void EnableSeatCam() {
		if (seatCam) {
			seatCam.enabled = true;
			((CurrentData)GameObject.Find("CurrentData").GetComponent(typeof(CurrentData))).SetCurrentCam(seatCam);
			((PlayerController)this.GetComponent(typeof(PlayerController))).TurnOnCrosshair();
		}
	}
	
	public virtual void OnDrawGizmos() {
		Gizmos.color = Color.green;
		Gizmos.DrawRay(this.transform.position, this.transform.forward * 100);
		
		Gizmos.color = Color.magenta;
		Quaternion 	rightRot = Quaternion.AngleAxis(rightLimit, this.transform.up);
		Vector3 	rightVec = (rightRot * this.transform.forward);
		Gizmos.DrawRay(this.transform.position, rightVec * 100);
		
		Quaternion 	leftRot = Quaternion.AngleAxis(leftLimit * -1, this.transform.up);
		Vector3 	leftVec = (leftRot * this.transform.forward);
		Gizmos.DrawRay(this.transform.position, leftVec * 100);
		
		Gizmos.color = Color.blue;
		Quaternion 	upRot = Quaternion.AngleAxis(upLimit * -1, this.transform.right);
		Vector3 	upVec = (upRot * this.transform.forward);
		Gizmos.DrawRay(this.transform.position, upVec * 100);
		
		Quaternion 	downRot = Quaternion.AngleAxis(downLimit, this.transform.right);
		Vector3 	downVec = (downRot * this.transform.forward);
		Gizmos.DrawRay(this.transform.position, downVec * 100);
	}
	
	public virtual void FixedUpdate() {
		
		if (Network.isServer) UpdateGunner();
		
	}
	
	
	public virtual void UpdateGunner() {
	///////////////////////////// update transform based on host, since gunning isnt running for non-host
		
		Vector3 up = this.transform.root.TransformDirection(Vector3.up); 
		Vector3 right = this.transform.TransformDirection(Vector3.right);
		
		// A throwaway object stands in for the host's previous pose. It is created and destroyed
		// on every physics step, so this allocates each tick.
		GameObject oldTransformObj = new GameObject("oldTransform");
		oldTransformObj.transform.position = savedPos;
		oldTransformObj.transform.rotation = savedRot;
		Transform oldTransform = oldTransformObj.transform;
		
		//rotate by the amount the parent rotates around the up vector
		Vector3 rotVec = oldTransform.InverseTransformDirection(this.transform.root.forward);	
		// Dropping the local y leaves only the turn about the host's old up axis. The angle from
		// old forward is that yaw. The dot against old right gives its direction, and zero counts
		// as a left turn.
		rotVec.y = 0;
		rotVec = oldTransform.TransformDirection(rotVec);
		
		float angle = Vector3.Angle(rotVec, oldTransform.forward);
		float dot = Vector3.Dot(oldTransform.right, rotVec);
		int sign = 1;
		if (dot <= 0) sign = -1;
		this.transform.RotateAround(this.transform.position, up, angle*sign);
		
		/////////////rotate axisif needed
		//rotate by the amoun tthe parent rotates around the right vector
		rotVec = oldTransform.InverseTransformDirection(this.transform.root.forward);	
		// Same as the yaw step but with local x dropped, which isolates the host's pitch. Here the
		// sign is reversed relative to the up dot.
		rotVec.x = 0;
		rotVec = oldTransform.TransformDirection(rotVec);
		
		angle = Vector3.Angle(rotVec, oldTransform.forward);
		dot = Vector3.Dot(oldTransform.up, rotVec);
		sign = -1;
		if (dot <= 0) sign = 1;
		this.transform.RotateAround(this.transform.position, right, angle*sign);
		
		//destroy the temporary transform
		UnityEngine.Object.Destroy(oldTransformObj);
		
		///////move the gunners up/right/forward to align with the parents up/right/forward when the parent has moved. 
		/// This prevents the gunners transform from getting off perpendicular
		
		right = this.transform.TransformDirection(Vector3.right);
		
		// Any roll picked up from the two follow rotations shows as right drifting off 90 degrees
		// from the host's up. Rolling about forward by the excess puts it back. For example, 93
		// degrees gives a 3 degree roll.
		float rightAngle = Vector3.Angle(right, up);
		// only do this calculation if the angle is not already perpendicular.
		if (rightAngle != 90) {
			rightAngle -= 90;
			
			Vector3 actualMoveForward = this.transform.TransformDirection(Vector3.forward);
			this.transform.RotateAround(this.transform.position, actualMoveForward, rightAngle);
		}
		
		// The player's input is applied after alignment, so the limits are checked against the
		// corrected orientation.
		Move(controls.rollInput, controls.pitchInput, up, right);
		
		///////////////// if the gunner has recoil, then move it by some vector multiplied by a percent, which decreases
		///////////////// over the course of the recoil length, so it slows down
		if (!(recoilTimeLeft <= 0)) {
			
			// Recoil fades linearly. With length 0.5 and 0.25 left, half of recoilVector is
			// applied this step.
			float yawNoise = (recoilVector.x * recoilTimeLeft / recoilTime);
			float pitchNoise = (recoilVector.y * recoilTimeLeft / recoilTime);
			Move(yawNoise, pitchNoise, up, right);
			
			recoilTimeLeft -= Time.fixedDeltaTime;
			
			// Clamped at zero so the remaining time never goes negative. This also keeps the
			// division above from running once recoil has ended.
			if (!(recoilTimeLeft >= 0)) recoilTimeLeft = 0;
		}
		
		// Only the root pose is saved, so the next step measures host motion from this pose.
		if ((this.savedPos != this.transform.root.position) || (this.savedRot != this.transform.root.rotation)) {
			
			this.savedPos = this.transform.root.position;
			this.savedRot = this.transform.root.rotation;
		}
		
	}
	
	public virtual void Move(float yawInput, float pitchInput, Vector3 up, Vector3 right) {
	/////////////////////////////////////// moves the gunner, trying to limit its rotation to the rotation limits
		
		//rotate around the parents up by the multipleied yaw input because of the way yawInput is calculated, we multiple it by -1
		this.transform.RotateAround(this.transform.position, up, (yawInput * -1) * yawSpeed);
		
		//calcuate the angle between forward and starting forward transformed by the parent
		Vector3 startForVec = this.transform.root.TransformDirection(startingForVec);
		Vector3 forVec = this.transform.TransformDirection(Vector3.forward);
		
		// The forward vector is flattened onto the host's horizontal plane so that pitch does not
		// count toward the yaw angle.
		Vector3 fixedForVec = this.transform.root.InverseTransformDirection(forVec);
		fixedForVec.y = 0;
		fixedForVec = this.transform.root.TransformDirection(fixedForVec);
		
		float forwardAngle = Vector3.Angle(startForVec, fixedForVec);
		
		// calculate the starting right vector of the gunner by transforming by the parent
		Vector3 startRightVec = this.transform.root.TransformDirection(startingRightVec);
		float dot = Vector3.Dot(startRightVec, fixedForVec);
		
		//calculate whether the forward vector is further than the left or right limit, and turn it back to 
		//be within the limit if so
		float horizontalLimit;
		// A positive dot against the rest right vector means the gun is turned right, so the right
		// limit applies. Straight ahead, a dot of zero uses the left limit.
		if (dot > 0) {
			horizontalLimit = rightLimit;
		}
		else {
			horizontalLimit = leftLimit;
		}
		
		
		if (forwardAngle > horizontalLimit) {
			float diff = forwardAngle - horizontalLimit;
			// Rotating by the excess puts the gun back exactly on the limit. For example, 35
			// degrees against a 30 limit gives a 5 degree correction, turned back toward centre.
			if (dot > 0) diff = diff * -1;
			this.transform.RotateAround(this.transform.position, up, diff);
		}
		
		//rotate around the right axis by the pitch input and gunner sensitivity
		this.transform.RotateAround(this.transform.position, right, pitchInput * pitchSpeed);
		
		// forVec and fixedForVec are sampled again after the turns, so this step's input is measured.
		forVec = this.transform.TransformDirection(Vector3.forward);
		fixedForVec = this.transform.root.InverseTransformDirection(forVec);
		fixedForVec.y = 0;
		fixedForVec = this.transform.root.TransformDirection(fixedForVec);
		forwardAngle = Vector3.Angle(fixedForVec, forVec);
		float vertDot = Vector3.Dot(up, forVec);
			
		//calculate whether the forward vector is further up or down the up limit and turn it back to be within the up/ down limits
		float verticalLimit;
		if (vertDot > 0) {
			verticalLimit = upLimit;
		}
		else {
			verticalLimit = downLimit;
		}
		
		if (forwardAngle > verticalLimit) {
			float diff = forwardAngle - verticalLimit;
			if (vertDot < 0) diff = diff * -1;
			this.transform.RotateAround(this.transform.position, right, diff);
		}
		
		
	}
	
	/// <summary>
	/// Calling this again replaces any recoil still running rather than adding to it.
	/// </summary>
	public virtual void AddRecoilVector(Vector2 vector, float length) {
	/////////////////all the variables related to recoil
		
		recoilTimeLeft = length;
		recoilTime = length;
		recoilVector = vector;
		
	}
	
	
	public virtual void RandomMove(float magnitude) {
	///////////make the gunner move a random amount in the yaw and pitch. This function should be called every frame when recoil
	///////////has occurred, to ensure it gets updated constantly. 
		
		magnitude = magnitude/yawSpeed*2;
		
		Vector3 up = this.transform.root.TransformDirection(Vector3.up);
		Vector3 right = this.transform.TransformDirection(Vector3.right);
		
		// Random.value lies in [0,1], so each input lies in [-magnitude, magnitude] after the
		// scaling above.
		float yawInput = (UnityEngine.Random.value - .5f)*magnitude*2;
		float pitchInput = (UnityEngine.Random.value - .5f)*magnitude*2;
		
		Move(yawInput, pitchInput, up, right);
	}
}
