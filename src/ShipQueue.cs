/*
 * Holds a server-side first-in, first-out queue of ships waiting to launch from this object's
 * HyperSpawn points. On each physics step, the front ship launches through TeamUI from the first
 * spawn point whose delay is zero and whose forward ray hits nothing outside layer 8. That point's
 * delay is then set by the ship's class. At most one ship launches per step.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[Serializable]
public class QueuedShip {
	public int shipId;
	public int shipClass;
}

public class ShipQueue : MonoBehaviour {
	
	public TeamUI teamUI;
	public GameRules rules;
	
	private Queue<QueuedShip> shipQueue = new Queue<QueuedShip>();
	
	private float fighterDelay = 1;
	private float corvDelay = 2;
	private float frigDelay = 10;
	private float capDelay = 15;
	
	private int team;
	
	private HyperSpawn[] spawnPoints;
	
	private int layerMask;
	
	public virtual Queue<QueuedShip> GetShipQueue() {
		return shipQueue;
	}
	
	public virtual void Start () {
		team = ((ShipInfo)transform.GetComponent(typeof(ShipInfo))).team;
		spawnPoints = transform.GetComponentsInChildren<HyperSpawn>();
		// Inverted, so the mask covers every layer except 8 and raycasts ignore objects on layer
		// 8.
		layerMask = 1 << 8;
		layerMask = ~layerMask;
	}
	
	public virtual void FixedUpdate() {
		if(Network.isServer && shipQueue.Count > 0) {
			foreach(HyperSpawn spawn in spawnPoints) {
				// The ray is cast 10000 units forward from the spawn point.
				if(spawn.spawnDelay == 0 && !Physics.Raycast(spawn.transform.position, spawn.transform.forward, 10000, layerMask)) {
					//Launch a ship
					QueuedShip ship = shipQueue.Dequeue();
					teamUI.LaunchShip(ship.shipId, team, spawn.transform);
					spawn.spawnDelay = GetSpawnDelay(ship.shipClass);
					break;
				}	
			}
		}
	}
	
	public virtual void QueueShip (int shipId, int shipClass) {
		QueuedShip qShip = new QueuedShip();
		qShip.shipId = shipId;
		qShip.shipClass = shipClass;
		shipQueue.Enqueue(qShip);
	}
	
	/// <summary>
	/// A match needs both id and class equal.
	/// </summary>
	public virtual bool IsShipQueued (int shipId, int shipClass) {
		foreach(QueuedShip ship in shipQueue) {
			if(ship.shipId == shipId && ship.shipClass == shipClass) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Classes 0, 1 and 2 give 1, 2 and 10; any other value, negatives included, gives 15.
	/// </summary>
	public virtual float GetSpawnDelay (int shipClass) {
		float delay = 0;
		switch(shipClass) {
		case 0:
			delay = fighterDelay;
			break;
		case 1:
			delay = corvDelay;
			break;
		case 2:
			delay = frigDelay;
			break;
		default:
			delay = capDelay;
			break;
		}
		return delay;
	}
	
}
