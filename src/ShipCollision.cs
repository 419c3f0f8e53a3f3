/*
 * Turns the ship's physical contacts into damage through its ShipInfo, on the server only. A
 * projectile hits the shield if the first contact is on a Shield collider, and otherwise the hull,
 * with an optional weak-point multiplier; then it explodes. Other contacts deal impact damage
 * scaled by relative speed and push the ship. Rockets, bullets, missiles and mines are excluded,
 * and impacts are limited to one per collisionDelay.
 */
using UnityEngine;

[RequireComponent (typeof (Rigidbody))]
public class ShipCollision : MonoBehaviour {
	
	public ShipInfo info;
	
	private string collisionDesc = "Collision";
	private string hyperCollisionDesc = "Hyper Collision";
	
	/// <summary>
	/// Start sets lastCollide to the start time, so no impact is processed in the first second.
	/// </summary>
	private float collisionDelay = 1;
	private float lastCollide;
	private float lastMag = 0;
	
	public virtual void Start() {
		lastCollide = Time.time;
		lastMag = 0;
	}
	
	public virtual void OnCollisionEnter(Collision collision) {
		if(Network.isServer) {
			//Colliding with a ship or asteroid
			Transform trans = collision.collider.transform.root;
			float mag = collision.relativeVelocity.magnitude;
			
			//Hitting a projectile
			Projectile projectile = (Projectile)trans.GetComponent(typeof(Projectile));
			if(projectile) {
				if(collision.contacts[0].thisCollider && collision.contacts[0].thisCollider.tag == "Shield")
					info.shipShield.ApplyShieldDamage(projectile.shieldDamage);
				else {
					float damage = projectile.damage;
					bool weakPointHit = false;
					// The first WeakPoint contact multiplies damage by both multipliers: damage
					// 100 with weak point 2 and projectile 1.5 gives 300.
					if(projectile.multiplier > 0) {
						foreach(ContactPoint c in collision.contacts) {
							if(c.thisCollider.tag == "WeakPoint") {
								damage *= ((WeakPoint)c.thisCollider.transform.GetComponent(typeof(WeakPoint))).multiplier * projectile.multiplier;
								weakPointHit = true;
								break;
							}
						}
					}

					info.ApplyDamage((int)damage, projectile.owner, projectile.shipType, collision.contacts[0].point, collision.contacts[0].normal, false, weakPointHit, weakPointHit || projectile.alwaysShake, projectile.pilotId);
				}
				projectile.Explode();
			}
			
			//Hitting a ship, asteroid, ect
			if(trans != null &&
				trans.tag != "Rocket" &&
				trans.tag != "Bullet" &&
				trans.tag != "Missile" &&
				trans.tag != "Mine" &&
				Time.time - lastCollide > collisionDelay) {
				//Figure out player and damage
				int player = info.GetPlayerInSeat(0);
				int maxDamage = -1;
				
				int damage = 0;
				
				if(trans.tag == "Ship") {
					//Hit other player
					float max = 2000;
					if(((PilotControls)trans.GetComponent(typeof(PilotControls))).hypering)
						max = 4000;
					// Speed is capped at 200. For another ship with 1500 max hitpoints that is not
					// hypering, at speed 50: min(2000, 1500) * 50 / 100 = 750. A fighter hitting
					// at over 80 takes five times the result.
					damage = (int)(Mathf.Min(max, ((ShipInfo)trans.GetComponent(typeof(ShipInfo))).maxHitpoints) * Mathf.Min(200, mag) / 100);
					if(info.shipClass == ShipClass.FIGHTER && mag > 80)
						damage *= 5;
					player = ((ShipInfo)trans.GetComponent(typeof(ShipInfo))).GetPlayerInSeat(0);
				}
				else {
					//Asteroid
					damage = (int)(Mathf.Min(2500, info.maxHitpoints * 2) * Mathf.Min(200, mag) / 100);
				}
				
				if(damage < 0) {
					Debug.LogError("WTF DAMAGE IS NEGATIVE!!!!!!!!!!!1111");
					Debug.Log("shipName: " + info.shipName + " health: " + info.GetHitpoints() + " collisionDam: " + damage + " mag: " + mag);
				}
				
				bool hyper = ((PilotControls)GetComponent(typeof(PilotControls))).hypering;
				
				if(damage > 0) {
					string desc = collisionDesc;
					if(hyper)
						desc = hyperCollisionDesc;
					string playerName = "The Universe";
					int enemyTeam = 0;
					// A ShipInfo on the other object supplies the name and team. Otherwise this
					// ship's seat-0 player is named with this ship's team. Failing both, the
					// damage goes to "The Universe" with team 0.
					if((ShipInfo)trans.GetComponent(typeof(ShipInfo))) {
						playerName = ((ShipInfo)trans.GetComponent(typeof(ShipInfo))).shipName;
						enemyTeam = ((ShipInfo)trans.GetComponent(typeof(ShipInfo))).team;
					}
					else if(info.GetPlayerInSeat(0) != -1) {
						PlayerData enemy = ((PlayerManager)GameObject.Find("PlayerManager").GetComponent(typeof(PlayerManager))).LookupPlayerWithoutTeam(player);
						playerName = enemy.name;
						enemyTeam = info.team;
					}
					info.ApplyDamage(damage, player, playerName, enemyTeam, desc, collision.contacts[0].point, collision.contacts[0].normal, true, hyper, false, true, player );
				}
					
				rigidbody.AddForceAtPosition(collision.impactForceSum, collision.contacts[0].point);
				lastMag = mag;
				lastCollide = Time.time;
			}
		}
	}
}
