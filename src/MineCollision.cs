/// <summary>
/// Runs a mine on the server. After trackingDelay seconds, a tracking mine is pulled toward the
/// nearest enemy frigate, capital ship or mothership inside its trigger. A mine that does not track
/// blows up when any enemy ship enters the trigger. Projectile hits wear down its health, and any
/// other collision sets it off at once. Explode damages ships inside explosionRadius, with less
/// damage farther out, asks ParticleStore to play the effect on every peer and removes the mine
/// from the network. The exploding flag lets only the first start of Explode go on.
/// </summary>
[System.Serializable]
public class MineCollision : UnityEngine.MonoBehaviour {
    public MineCollision() {
        this.damage = 400;
        this.shipType = "Minelayer Corvette";
        this.searchInterval = 2.0f;
        this.trackingRange = 200.0f;
        this.trackingSpeed = 40.0f;
        this.trackingDelay = 10.0f;
        this.tracking = true;
        this.proxyPollTime = 1.0f;
    }

    public ExplosionType explosion;
    public int damage;
    public string shipType;
    public int pilotId;
    public int owner;
    public int team;
    public int health;
    public float explosionRadius;
    private float searchInterval;
    private float lastSearch;
    private float trackingRange;
    private float trackingSpeed;
    private UnityEngine.Transform closestTarget;
    private float spawnTime;
    private float trackingDelay;
    public bool tracking;
    private float proxyPollTime;
    private float lastPoll;
    private bool exploding;
    public virtual void  Start() {
        // Only the server sets spawnTime, so the delay checks, which also run only on the server,
        // measure from the server's spawn.
        if(UnityEngine.Network.isServer) {
            this.FindTarget();
            this.spawnTime = UnityEngine.Time.time;
        }
    }

    /// <summary>
    /// RPC that tints every child particle system: team 1 cyan, team 2 red, any other value grey.
    /// </summary>
    [UnityEngine.RPC]
    public virtual void  SetMineColor( int mineTeam  ) {
        var mineColor = new UnityEngine.Color();
        switch(mineTeam) {
            case 1:
                mineColor = new UnityEngine.Color(0.0f, 1.0f, 1.0f, 1.0f);
                break;
            case 2:
                mineColor = new UnityEngine.Color(1.0f, 0.0f, 0.0f, 1.0f);
                break;
            default:
                mineColor = new UnityEngine.Color(0.5f, 0.5f, 0.5f, 1.0f);
                break;
        }
        var mineParticles = this.transform.GetComponentsInChildren<UnityEngine.ParticleSystem>();
        {
            var particleCount = mineParticles.Length;
            for(var index = 0; index < particleCount; ++index) {
                mineParticles[index].startColor = mineColor;
            }
        }
    }

    public virtual void  OnTriggerStay( UnityEngine.Collider other  ) {
        if(UnityEngine.Network.isServer) {
            // Tracking branch: the delay since spawn must have passed, and the other collider's
            // root must carry a ShipInfo.
            if(((this.tracking && !((UnityEngine.Time.time - this.spawnTime <= this.trackingDelay)))) && ((UnityEngine.Object)((ShipInfo)other.transform.root.GetComponent(typeof(ShipInfo))))) {
                if(((ShipInfo)other.transform.root.GetComponent(typeof(ShipInfo))).team != this.team) {
                    if(((ShipInfo)other.transform.root.GetComponent(typeof(ShipInfo))).shipClass == ShipClass.FRIGATE || ((ShipInfo)other.transform.root.GetComponent(typeof(ShipInfo))).shipClass == ShipClass.CAPITAL || ((ShipInfo)other.transform.root.GetComponent(typeof(ShipInfo))).shipClass == ShipClass.MOTHER) {
                        // A new contact takes over when there is no target yet or it is at least
                        // as close as the current one, so a tie switches to the newer contact.
                        if(this.closestTarget == null || UnityEngine.Vector3.Distance(this.transform.position, other.transform.position) <= UnityEngine.Vector3.Distance(this.transform.position, this.closestTarget.position)) {
                            this.closestTarget = other.transform;
                            this.MoveToTarget(this.closestTarget);
                        }
                    }
                    return;
                }
            }
            // For a mine that does not track, every trigger step with an enemy inside starts
            // Explode again; the exploding flag stops the repeats.
            if(((((!(this.tracking) && !((UnityEngine.Time.time - this.spawnTime <= this.trackingDelay)))) && ((UnityEngine.Object)((ShipInfo)other.transform.root.GetComponent(typeof(ShipInfo)))))) && ((((ShipInfo)other.transform.root.GetComponent(typeof(ShipInfo))).team != this.team))) {
                this.StartCoroutine("Explode");
            }
        }
    }

    public virtual void  MoveToTarget( UnityEngine.Transform target  ) {
        if(target) {
            // The force is trackingSpeed / 1.25 times the mass, so the acceleration is the same
            // for any mass: with the default 40 it is 32 units/s². The speed is then capped at
            // trackingSpeed.
            this.rigidbody.AddForce(UnityEngine.Vector3.Normalize(target.position - this.transform.position) * (this.trackingSpeed / 1.25f * this.rigidbody.mass));
            this.rigidbody.velocity = UnityEngine.Vector3.ClampMagnitude(this.rigidbody.velocity, this.trackingSpeed);
        }
    }

    /// <summary>
    /// Returns the nearest "Ship"-tagged object of another team within trackingRange, or null if
    /// there is none; every such object must have a ShipInfo. closestDistance starts one above the
    /// range, so any ship in range wins.
    /// </summary>
    public virtual UnityEngine.Transform FindTarget() {
        UnityEngine.Transform finalTarget = null;
        var closestDistance = this.trackingRange + 1;
        var ships = UnityEngine.GameObject.FindGameObjectsWithTag("Ship");
        {
            var shipCount = ships.Length;
            for(var index = 0; index < shipCount; ++index) {
                if(((ShipInfo)ships[index].GetComponent(typeof(ShipInfo))).team != this.team) {
                    var currentDistance = UnityEngine.Vector3.Distance(ships[index].transform.position, this.transform.position);
                    if(!(currentDistance > this.trackingRange)) {
                        if(!(currentDistance >= closestDistance)) {
                            finalTarget = ships[index].transform;
                            closestDistance = currentDistance;
                        }
                    }
                }
            }
        }
        this.lastSearch = UnityEngine.Time.time;
        return finalTarget;
    }

    public virtual void  OnCollisionEnter( UnityEngine.Collision collision  ) {
        if(UnityEngine.Network.isServer) {
            UnityEngine.Transform ship = collision.collider.transform.root;
            // A colliding projectile takes its damage value off the mine's health.
            if(ship && ((Projectile)ship.GetComponent(typeof(Projectile)))) {
                this.health -= ((Projectile)ship.GetComponent(typeof(Projectile))).damage;
                if(this.health <= 0) {
                    // Explode can be started once for each hit or trigger; only the first goes on.
                    this.StartCoroutine("Explode");
                }
            }
            else {
                // Any collision with something that is not a projectile, ships included, sets the
                // mine off at once.
                this.StartCoroutine("Explode");
            }
        }
    }

    public virtual System.Collections.IEnumerator Explode() {
        // Only the first start goes on; later hits and trigger steps find it exploding.
        if(this.exploding) {
            yield break;
        }
        this.exploding = true;
        // A mine that does not track waits one second before dealing damage.
        if(!(this.tracking)) {
            yield return new UnityEngine.WaitForSeconds(1);
        }
        var ships = UnityEngine.GameObject.FindGameObjectsWithTag("Ship");
        {
            var shipCount = ships.Length;
            for(var index = 0; index < shipCount; ++index) {
                // Ships are picked by the distance between centres, so the boundary counts as
                // inside.
                if(!(UnityEngine.Vector3.Distance(this.transform.position, ships[index].transform.position) > this.explosionRadius)) {
                    var hitInfo = new UnityEngine.RaycastHit();
                    var ray = ships[index].transform.position - this.transform.position;
                    // The ray has no layer mask and no length, so hitInfo.distance is measured to
                    // the first collider on the way, which may not belong to this ship.
                    if(UnityEngine.Physics.Raycast(this.transform.position, ray, out hitInfo)) {
                        // Damage falls off linearly: damage 400, radius 100, hit at 25 gives 400 *
                        // 0.75 = 300; the int cast drops fractions.
                        var actualDamage = (int)(this.damage * (1 - (hitInfo.distance / this.explosionRadius)));
                        ((ShipInfo)ships[index].GetComponent(typeof(ShipInfo))).ApplyDamage(actualDamage, this.owner, this.shipType, hitInfo.point, hitInfo.normal, false, false, true, this.pilotId);
                    }
                }
            }
        }
        var explosionInt = (int)this.explosion;
        var particleStore = UnityEngine.GameObject.Find("ParticleStore");
        particleStore.networkView.RPC("ClientExplosion", UnityEngine.RPCMode.All, explosionInt, this.transform.position, this.transform.rotation);
        // Buffered RPCs for this view are cleared before the object is destroyed, so peers that
        // join later do not replay them.
        UnityEngine.Network.RemoveRPCs(this.networkView.viewID);
        UnityEngine.Network.Destroy(this.networkView.viewID);
    }
}
