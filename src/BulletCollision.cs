/*
 * On the server only, a colliding bullet damages the ship at the root of whatever it struck, if
 * that root has a ShipInfo, then spawns a networked explosion and destroys itself on every peer.
 */
using UnityEngine;

[System.Serializable]
public class BulletCollision : MonoBehaviour 
{
    public Detonator bulletExplosion;
    
    public int bulletDamage = 15;
    public string shipType;
    public int bulletOwner;
    
    public void OnCollisionEnter(Collision collision)
    {
        if(Network.isServer)
        {
            // Apply Weapon Damage to the ship we hit (or none)
            Transform parent = collision.collider.transform.root;
            // Using the root means a hit on any child collider, a WeakPoint included, still
            // reaches the ship, though the weak-point flag passed is false.
            if(parent != null && parent.GetComponent(typeof(ShipInfo)) != null)
            {
                ((ShipInfo)parent.GetComponent(typeof(ShipInfo))).ApplyDamage(bulletDamage, bulletOwner, shipType, 
                                                            collision.contacts[0].point, collision.contacts[0].normal,
                                                            false, false, false, -1);
            }
            
            // Create explosion
            Network.Instantiate(bulletExplosion, transform.position, transform.rotation, 0);
            Network.Destroy(networkView.viewID);
        }
    }
}
