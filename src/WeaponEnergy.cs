/*
 * Server-owned energy pool: it starts full at 600, drops through DrainEnergy with a floor of 0,
 * and after more than one second without a drain regains one point per tick, sending the value to
 * other peers only when it changes.
 */
using System;
using UnityEngine;

[System.Serializable]
public class WeaponEnergy : MonoBehaviour {
	private int energy;
	private int maxEnergy = 600;
	private int lastEnergy;

	private float lastDrain;
	private float regenDelay = 1.0f;

	public virtual void Start() {
		energy = maxEnergy;
		lastEnergy = energy;
		lastDrain = Time.time;
	}

	public virtual int GetEnergy() {
		return energy;
	}

	public virtual int GetMaxEnergy() {
		return maxEnergy;
	}

	public virtual int GetPercentEnergy() {
		// Integer percent: 450 of 600 gives 75.
		return (energy*100/maxEnergy);
	}

	public virtual void DrainEnergy(int amount) {
		energy -= amount;
		if (energy < 0 ) energy = 0;
		lastDrain = Time.time;
	}

	public virtual void FixedUpdate() {
		if (Network.isServer) {
			if ((Time.time-lastDrain)>regenDelay && energy<maxEnergy) {
				energy++;
				if (energy>maxEnergy) energy = maxEnergy;
			}

			if (lastEnergy!=energy) {
				networkView.RPC("SetEnergy", RPCMode.Others, energy);
				lastEnergy = energy;
			}
		}
	}

	[RPC]
	public virtual void SetEnergy(int val) {
		energy = val;
	}
}
