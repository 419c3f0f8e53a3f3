/// <summary>
/// Steers a missile on the server. Until lifetime seconds have passed, or forever when lifetime is
/// -1, and once delayTime has passed, the missile turns toward missileTarget and flies forward at a
/// speed that grows with age. It drops the target as soon as DataUtils.IsTargetInFront says the
/// target is not in front, and after its lifetime it is removed from the network. The target comes
/// from SetTarget, from SetTargetRPC by network view ID, and is cleared by TargetLost.
/// </summary>
[System.Serializable]
public class MissileControl : UnityEngine.MonoBehaviour {
    public MissileControl() {
        this.missileSpeed = 125;
        this.delayTime = 1.0f;
        this.lifetime = 5;
        this.spinSpeed = 4;
        this.maxDistanceDelta = 2.0f;
        this.maxDegreesDelta = 2.0f;
        this.speedupPerSec = 5.0f;
    }

    public int missileSpeed;
    public float delayTime;
    public int lifetime;
    public int spinSpeed;
    private float maxDistanceDelta;
    public float maxDegreesDelta;
    public UnityEngine.Transform missileTarget;
    public virtual void  Start() {
        this.spawnTime = UnityEngine.Time.time;
    }

    public virtual void  FixedUpdate() {
        if(UnityEngine.Network.isServer) {
            // With the default lifetime of 5, the missile is steered for the first 5 seconds after
            // spawn and destroyed on the first step after that.
            if((this.lifetime == -1) || !((UnityEngine.Time.time - this.spawnTime >= this.lifetime))) {
                if(this.missileTarget != null && UnityEngine.Time.time - this.spawnTime > this.delayTime) {
                    var newRotation = UnityEngine.Quaternion.LookRotation(this.missileTarget.position - this.transform.position);
                    // Turns at most maxDegreesDelta degrees per physics step, 2 by default.
                    this.transform.rotation = UnityEngine.Quaternion.RotateTowards(this.transform.rotation, newRotation, this.maxDegreesDelta);
                    // Speed is missileSpeed plus speedupPerSec per second of age: at 3 s that is
                    // 125 + 5*3 = 140.
                    this.rigidbody.velocity = (this.missileSpeed + (this.speedupPerSec * (UnityEngine.Time.time - this.spawnTime))) * this.transform.TransformDirection(UnityEngine.Vector3.forward);
                }
                if(this.missileTarget != null) {
                    // This check runs during the launch delay too, so a target that is not in
                    // front at launch is dropped before steering starts.
                    if(!(DataUtils.IsTargetInFront(this.transform, this.missileTarget))) {
                        this.missileTarget = null;
                    }
                }
            }
            else {
                UnityEngine.Network.RemoveRPCs(this.networkView.viewID);
                UnityEngine.Network.Destroy(this.networkView.viewID);
            }
        }
    }

    private float spawnTime;
    private float speedupPerSec;
    public virtual void  SetTarget( UnityEngine.Transform target  ) {
        this.missileTarget = target;
    }

    /// <summary>
    /// Looks up the "Ship"-tagged object whose NetworkView has the given ID and makes it the
    /// target; if none matches, the target stays as it was. Every such object must have a
    /// NetworkView.
    /// </summary>
    [UnityEngine.RPC]
    public virtual void  SetTargetRPC( UnityEngine.NetworkViewID transformViewID  ) {
        var ships = UnityEngine.GameObject.FindGameObjectsWithTag("Ship");
        {
            var shipCount = ships.Length;
            for(var index = 0; index < shipCount; ++index) {
                var shipNetView = (UnityEngine.NetworkView)ships[index].GetComponent(typeof(UnityEngine.NetworkView));
                if(shipNetView.viewID == transformViewID) {
                    this.missileTarget = ships[index].transform;
                    break;
                }
            }
        }
    }

    [UnityEngine.RPC]
    public virtual void  TargetLost(  ) {
        this.missileTarget = null;
    }

    /// <summary>
    /// RPC that stores the team in the ShipInfo on the missile's own object.
    /// </summary>
    [UnityEngine.RPC]
    public virtual void  SetMissileTeam( int team  ) {
        ((ShipInfo)this.GetComponent(typeof(ShipInfo))).team = team;
    }
}
