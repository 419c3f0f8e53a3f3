using UnityEngine;

[System.Serializable]
public class DamageModifier : MonoBehaviour {
	public Projectile projectile;
	public float damagePerSec;
	public float shieldDamagePerSec;
	private float savedDamage;
	private float savedShieldDamage;

	public virtual void FixedUpdate() {
		if (Network.isServer) {
			// Fractions build up across ticks and only whole points are added, so rates below 1
			// per tick, such as 40 per second at 0.02 s, still add up.
			savedDamage += damagePerSec*Time.fixedDeltaTime;
			savedShieldDamage += shieldDamagePerSec*Time.fixedDeltaTime;
			projectile.damage += (int)savedDamage;
			projectile.shieldDamage += (int)savedShieldDamage;
			savedDamage -= (int)savedDamage;
			savedShieldDamage -= (int)savedShieldDamage;
		}
	}
}
