using System;
using UnityEngine;

/// <summary>
/// Keeps a ship's motion in step on every peer. The server flies every ship (PilotControls, from the
/// input that PlayerController sends it), so only the server sends the root's position, rotation and
/// velocities, and its gunners' aim (GunnerControls also runs on the server only), by RPC on the
/// ship's NetworkView; the other peers apply them.
/// </summary>
[Serializable]
public class UpdateShipState : MonoBehaviour {
	
	// True while the local player sits in this ship (ShipInfo sets and releases it).
	public bool owned;
	
	// State goes out every physics step in which it changed; a still ship is sent again after this
	// many seconds, so players joining later see it where it is.
	public float idleResend = 1;
	
	private float lastSend;
	private Vector3 lastPos;
	private Quaternion lastRot;
	private Vector3 lastVelo;
	private Vector3 lastAngVelo;
	private GunnerControls[] gunners;
	private Quaternion[] lastGunnerRots;
	
	public virtual void Start() {
		gunners = GetComponentsInChildren<GunnerControls>();
		lastGunnerRots = new Quaternion[gunners.Length];
		lastSend = Time.time - idleResend;
	}
	
	public virtual void FixedUpdate() {
		if(!Network.isServer) return;
		
		bool resend = Time.time - lastSend >= idleResend;
		Vector3 velo = rigidbody ? rigidbody.velocity : Vector3.zero;
		Vector3 angVelo = rigidbody ? rigidbody.angularVelocity : Vector3.zero;
		if(resend || transform.position != lastPos || transform.rotation != lastRot || velo != lastVelo || angVelo != lastAngVelo) {
			lastPos = transform.position;
			lastRot = transform.rotation;
			lastVelo = velo;
			lastAngVelo = angVelo;
			lastSend = Time.time;
			networkView.RPC("SetShipState", RPCMode.Others, lastPos, lastRot, lastVelo, lastAngVelo);
		}
		
		for(int i = 0; i < gunners.Length; i++) {
			if(gunners[i] && (resend || gunners[i].transform.localRotation != lastGunnerRots[i])) {
				lastGunnerRots[i] = gunners[i].transform.localRotation;
				networkView.RPC("SetGunnerState", RPCMode.Others, i, lastGunnerRots[i]);
			}
		}
	}
	
	[RPC]
	public virtual void SetShipState(Vector3 pos, Quaternion rot, Vector3 velo, Vector3 angVelo) {
		transform.position = pos;
		transform.rotation = rot;
		if(rigidbody) {
			rigidbody.velocity = velo;
			rigidbody.angularVelocity = angVelo;
		}
	}
	
	[RPC]
	public virtual void SetGunnerState(int gunner, Quaternion rot) {
		if(gunners != null && gunner < gunners.Length && gunners[gunner])
			gunners[gunner].transform.localRotation = rot;
	}
	
	// The server answers a client that has just taken a seat at once, so its view starts where the
	// server has the ship.
	[RPC]
	public virtual void RequestShipState(NetworkMessageInfo info) {
		networkView.RPC("SetShipState", info.sender, transform.position, transform.rotation,
			rigidbody ? rigidbody.velocity : Vector3.zero, rigidbody ? rigidbody.angularVelocity : Vector3.zero);
	}
	
	public virtual void SetOwnership() {
		owned = true;
		if(Network.isClient) networkView.RPC("RequestShipState", RPCMode.Server);
	}
	
	public virtual void ReleaseOwnership() {
		owned = false;
	}
}
