/// <summary>
/// Settles missile hits on the server. A ship hit damages either the shield or the hull and then
/// the missile explodes. A projectile hit explodes the projectile and costs the missile health.
/// Anything else explodes the missile at once.
/// </summary>
[System.Serializable]
public class MissileCollision : UnityEngine.MonoBehaviour {
    public MissileCollision() {
        this.missileDamage = 80;
        this.missileHealth = 30;
    }

    public ExplosionType missileExplosion;
    public int missileDamage;
    public virtual void  OnCollisionEnter( UnityEngine.Collision collision  ) {
        if(UnityEngine.Network.isServer) {
            UnityEngine.Transform ship = collision.collider.transform.root;
            if(ship && ((ShipInfo)ship.GetComponent(typeof(ShipInfo)))) {
                // Passed as ApplyDamage's onlyHitHull argument; it is set only for fighters and
                // corvettes.
                var onlyHitHull = false;
                // Fighters and corvettes shake at the hit.
                if(((ShipInfo)ship.GetComponent(typeof(ShipInfo))).shipClass == ShipClass.FIGHTER || ((ShipInfo)ship.GetComponent(typeof(ShipInfo))).shipClass == ShipClass.CORVETTE) {
                    onlyHitHull = true;
                }
                // A hit on a collider tagged Shield damages only the shield, as in ShipCollision.
                if(collision.collider.tag == "Shield")
                    ((ShipInfo)ship.GetComponent(typeof(ShipInfo))).shipShield.ApplyShieldDamage(this.missileDamage);
                else
                    ((ShipInfo)ship.GetComponent(typeof(ShipInfo))).ApplyDamage(this.missileDamage, this.missileOwner, this.shipType, collision.contacts[0].point, collision.contacts[0].normal, false, false, onlyHitHull, this.pilotId);
                this.Explode();
            }
            else if(ship && ((Projectile)ship.GetComponent(typeof(Projectile)))) {
                // The projectile's damage comes off missileHealth (30 by default), and the
                // projectile explodes either way; the missile flies on while its health stays
                // above zero.
                this.missileHealth -= ((Projectile)ship.GetComponent(typeof(Projectile))).damage;
                ((Projectile)ship.GetComponent(typeof(Projectile))).Explode();
                if(this.missileHealth <= 0) {
                    this.Explode();
                }
            }
            else {
                // Reached when the root has neither a ShipInfo nor a Projectile.
                this.Explode();
            }
        }
    }

    public int missileHealth;
    public string shipType;
    public int missileOwner;
    public int pilotId;
    public virtual void  Explode() {
        // The explosion enum is sent as an int; ClientExplosion on ParticleStore plays it on every
        // peer.
        var explosionInt = (int)this.missileExplosion;
        var particleStore = UnityEngine.GameObject.Find("ParticleStore");
        particleStore.networkView.RPC("ClientExplosion", UnityEngine.RPCMode.All, explosionInt, this.transform.position, this.transform.rotation);
        UnityEngine.Network.RemoveRPCs(this.networkView.viewID);
        if(this.networkView) {
            UnityEngine.Network.Destroy(this.networkView.viewID);
        }
    }
}
