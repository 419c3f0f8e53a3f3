using UnityEngine;

[System.Serializable]
public class DamageModifier : MonoBehaviour {
	public Projectile projectile;
	public float damagePerSec;
	public float shieldDamagePerSec;

	public virtual void FixedUpdate() {
		if (Network.isServer) {
			// Truncation to int drops the fraction each tick, so rates below 1 per tick, such as
			// 40 per second at 0.02 s, never change the value.
			projectile.damage = (int)(projectile.damage + damagePerSec*Time.fixedDeltaTime);
			projectile.shieldDamage = (int)(projectile.shieldDamage + shieldDamagePerSec*Time.fixedDeltaTime);
		}
	}
}
