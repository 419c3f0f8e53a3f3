/// <summary>
/// Fires missiles over the network. FireMissile allocates a view ID and sends SpawnMissile to every
/// peer, itself included. Each peer creates the missile at missilePos and gives that ID to the
/// missile's first NetworkView, so the same missile is addressed on every peer. Only the server
/// sets the missile's target from GuidedMissiles and its starting velocity.
/// </summary>
[System.Serializable]
public class MissileSpawner : UnityEngine.MonoBehaviour {
    public UnityEngine.Transform missile;
    public UnityEngine.Transform missilePos;
    [UnityEngine.RPC]
    public virtual void  SpawnMissile( UnityEngine.NetworkViewID transformViewID  ) {
        var missileClone = (UnityEngine.Transform)UnityEngine.Object.Instantiate(this.missile, this.missilePos.position, this.missilePos.rotation);
        var missileNetworks = missileClone.GetComponents(typeof(UnityEngine.NetworkView));
        ((UnityEngine.NetworkView)missileNetworks[0]).viewID = transformViewID;
        if(UnityEngine.Network.isServer) {
            // The target comes from this object's GuidedMissiles component, which must be present
            // on the server.
            var enemyTarget = ((GuidedMissiles)this.GetComponent(typeof(GuidedMissiles))).ReturnCurrentEnemy();
            ((MissileControl)missileClone.GetComponent(typeof(MissileControl))).SetTarget(enemyTarget);
            // The missile starts with the launcher's velocity.
            missileClone.rigidbody.velocity = this.rigidbody.velocity;
        }
    }

    public virtual void  FireMissile( UnityEngine.Transform target  ) {
        UnityEngine.Debug.Log("Firing Missile....");
        var spawnID = UnityEngine.Network.AllocateViewID();
         ((UnityEngine.NetworkView) this.GetComponent(typeof(UnityEngine.NetworkView))).RPC("SpawnMissile", UnityEngine.RPCMode.All, spawnID);
    }
}
