/*
 * Heals friendly ships from a structure, on the server only. Allied non-mothership ships inside
 * its trigger are healed each tick through their own Repairbots at healModifier times that
 * component's rate. The team mothership is healed at motherHealModifier once it has gone
 * motherHealDelay seconds without losing hitpoints. Each healed ship gets one network-spawned bolt
 * effect, tracked in effects and destroyed once that ship leaves range, is full, is gone or its
 * bolt has lost its target.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class RepairStructure : MonoBehaviour  {
	
	public ShipInfo info;
	public Transform mothership;
	public Transform effectPrefab;
	public Transform effectOrigin;
	/// <summary>
	/// Beyond this distance from effectOrigin, FixedUpdate removes the effect of any healed ship
	/// other than the mothership.
	/// </summary>
	public float triggerRadius = 20 * 27.94348f;
	private float healTime = 180;
	private float healModifier = 0.25f;
	private float motherHealModifier = 0.05f;
	private float motherHealDelay = 30;
	private float lastMotherHit;
	private int lastMotherHp;

	/// <summary>
	/// Maps each healed ship's root transform to its bolt effect, so each ship has at most one
	/// effect.
	/// </summary>
	private Dictionary<Transform, Transform> effects = new Dictionary<Transform, Transform>();
	
	// Use this for initialization
	public void  Start (){
		if ( Network.isServer ) {
			foreach ( GameObject ship in GameObject.FindGameObjectsWithTag( "Ship" ) ){
				ShipInfo ins = ship.GetComponent<ShipInfo>();
				// The first mothership of this team found is cached. lastMotherHp starts at max,
				// so a mothership that is already damaged counts as just hit on the first tick.
				if ( ins.shipType == ShipType.MOTHER && ins.team == info.team ){
					mothership = ship.transform;
					lastMotherHp = (int)ins.maxHitpoints;
					break;
				}
			}
		}
	}
	
	public void  OnTriggerExit ( Collider other  ){
		if ( Network.isServer ) {
			ShipInfo ship = other.transform.root.GetComponent<ShipInfo>();
			if ( other.transform.root.GetComponent<Repairbots>() )
				other.transform.root.GetComponent<Repairbots>().healing = false;
		}
	}
	
	public void  OnTriggerStay ( Collider other  ){
		if ( Network.isServer ) {
			ShipInfo ship = other.transform.root.GetComponent<ShipInfo>();
			// A ship qualifies only if it is on the same team, below max hitpoints, not this
			// structure, not of mothership class, and has PilotControls enabled; any other ship in
			// the trigger has healing cleared.
			if ( ship && ship.team == info.team && ship.GetHitpoints() < ship.maxHitpoints
			    && ship != info && ship.shipClass != ShipClass.MOTHER && other.transform.root.GetComponent<PilotControls>().enabled ){
				if ( other.transform.root.GetComponent<Repairbots>() ){
					if ( other.transform.root.GetComponent<Repairbots>().healing == false )
						other.transform.root.GetComponent<Repairbots>().healing = true;
					other.transform.root.GetComponent<Repairbots>().Heal( healModifier );
					//make a visual effect:
					if ( effects.ContainsKey(other.transform.root) == false ){
						// The effect is spawned over the network and announced to all peers, so
						// each peer attaches the bolt through InitRepairEffect.
						Transform spawnedParticles = (Transform)Network.Instantiate( effectPrefab, effectOrigin.position, effectOrigin.rotation, 0 );
						spawnedParticles.networkView.RPC( "InitRepairEffect", RPCMode.All, other.transform.root.networkView.viewID, networkView.viewID );
						effects.Add( other.transform.root, spawnedParticles );
					}
				}
			}
			else if ( other.transform.root.GetComponent<Repairbots>() )
					other.transform.root.GetComponent<Repairbots>().healing = false;
		}
	}
		
	public void  FixedUpdate (){
		if ( Network.isServer ) {
			bool onMother = false;
			if ( mothership ){
				ShipInfo ship = mothership.GetComponent<ShipInfo>();
				// Any drop since the previous tick restarts the delay; for example, hit at t=100,
				// healing resumes on the first tick after t=130.
				if ( ship.GetHitpoints() < lastMotherHp )
					lastMotherHit = Time.time;
				if ( (Time.time - lastMotherHit <= motherHealDelay) == false ){
					if ( ship && ship.GetHitpoints() < ship.maxHitpoints ){
						mothership.GetComponent<Repairbots>().Heal( motherHealModifier );
						onMother = true;
						if ( effects.ContainsKey(mothership) == false ){
							Transform spawnedParticles = (Transform)Network.Instantiate( effectPrefab, effectOrigin.position, effectOrigin.rotation, 0 );
							spawnedParticles.networkView.RPC( "InitRepairEffect", RPCMode.All, mothership.networkView.viewID, networkView.viewID );
							effects.Add( mothership, spawnedParticles );
						}
					}
				}
				// Saved every tick so the next comparison sees only new damage; the rise from
				// healing never counts as a hit.
				lastMotherHp = ship.GetHitpoints();
			}
			else // It's possible the mothership killed us, respawned, and then we fixed it.  Keep trying.
				Start();
			// The mothership's effect is removed on any tick it was not healed, such as during the
			// delay or at full health.
			if ( onMother == false && mothership && effects.ContainsKey(mothership) ){
				Transform eff = effects[mothership];
				effects.Remove(mothership);
				Network.Destroy( eff.networkView.viewID );
			}
			// Targets are collected first and removed afterwards, because the dictionary cannot
			// change while its keys are enumerated.
			var badTargets = new List<Transform>();
			foreach ( Transform t in effects.Keys){
				if ( t ){
					ShipInfo shipTarget = t.GetComponent<ShipInfo>();
					// Because && binds tighter than ||, the range test applies only to
					// non-mothership targets, while the full-health and lost-target tests apply to
					// all of them.
					if ( t != mothership && Vector3.Distance( t.position, effectOrigin.position ) > triggerRadius ||
						 shipTarget.GetHitpoints() >= shipTarget.maxHitpoints ||
						 effects[t].GetComponent<LightningBolt>().target == null ){
						badTargets.Add(t);
					}
				}
				else
					badTargets.Add(t);
			}
			foreach ( Transform t in badTargets){
				Transform p = effects[t];
				effects.Remove(t);
				Network.Destroy( p.networkView.viewID );
			}
		}
	}
}
