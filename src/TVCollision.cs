using UnityEngine;

/// <summary>
/// Guided missile hit handler. The owner gets the missile camera on spawn and the gun back on
/// impact.
/// </summary>
public class TVCollision: MonoBehaviour{
	
	public ExplosionType missileExplosion;
	public int missileDamage = 500;
	public string shipType;
	public int missileOwner;
	public GunnerControls gunControls;
	
	// Use this for initialization
	public void Start () {
		// Bots have no client to switch cameras on, so only human owners get the RPC.
		if(Network.isServer){
			// Enable missle cam on client based on player number vs NetworkPlayer
			PlayerManager pMan = (PlayerManager)(GameObject.Find("PlayerManager").GetComponent(typeof(PlayerManager)));
			PlayerData pData = pMan.LookupPlayerWithoutTeam(missileOwner);
			if(!pData.bot){ // If not a bot, sent command to enable missile cam
				if(Network.player != pData.player) this.networkView.RPC("EnableMissileCam",pData.player);
				else EnableMissileCam();
			}
		}
	}
	
	[RPC]
	public void EnableMissileCam(){
		((Camera)((transform.Find("MissileCam")).GetComponent(typeof(Camera)))).enabled = true;
	}
	
	/// <summary>
	/// Unlike pulse and rocket hits, this passes true in the third flag of ApplyDamage.
	/// </summary>
	public void OnCollisionEnter(Collision collision){
		// Only do stuff on server
		if(Network.isServer){
			Transform contactTransform = collision.collider.transform.root;
			if(contactTransform != null && contactTransform.GetComponent(typeof(ShipInfo)) != null){
				((ShipInfo)(contactTransform.GetComponent(typeof(ShipInfo)))).ApplyDamage(missileDamage,missileOwner,shipType,collision.contacts[0].point,collision.contacts[0].normal,false,false,true,-1);
			}
			Explode();
		}
	}
	
	/// <summary>
	/// Hands control back to the gunner and removes the missile; needs a PlayerManager for the
	/// owner lookup.
	/// </summary>
	public void Explode(){
		// Enable the gun
		if(gunControls){
			gunControls.enabled = true;
			PlayerManager pMan = (PlayerManager)(GameObject.Find("PlayerManager").GetComponent(typeof(PlayerManager)));
			PlayerData pData = pMan.LookupPlayerWithoutTeam(missileOwner);
			if(!pData.bot){ // If not a bot, sent command to change to gun cam
				if(Network.player != pData.player) gunControls.networkView.RPC("EnableSeatCam",pData.player);
				else gunControls.EnableSeatCam();
			}
		}
		// Do nothing with missleCam for client
		int explosionInt = (int)missileExplosion;
		GameObject pStore = GameObject.Find("ParticleStore");
		pStore.networkView.RPC("ClientExplosion",RPCMode.All,explosionInt,transform.position,transform.rotation);
		Network.RemoveRPCs(this.networkView.viewID);
		Network.Destroy(this.networkView.viewID);
	}
}
