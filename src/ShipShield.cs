/*
 * Tracks a ship's shield points, draws the shield bubble and switches its colliders. The server
 * drains points in ApplyShieldDamage and recharges them in FixedUpdate, pushing each change to all
 * peers through SetShieldPoints, which plays sounds, starts the hit flash, updates the owner's HUD
 * and toggles the colliders. FixedUpdate on every peer fades the flash and resizes the mesh from
 * the synced points.
 */
using UnityEngine;

[System.Serializable]
public class ShipShield : MonoBehaviour 
{
    private float shieldPoints;
    
    public int maxShield;
    
    public MeshRenderer shieldMesh;
    public Collider shieldCollider;
    public Collider shieldTrigger;
    
    private float shieldBreak;
    
    private float shieldBreakRecharge = 30.0f;
    private float lastShieldHit;
    
    private float shieldFadeTime = 1.0f;
    
    private float shieldRecharge = 0.25f;
    
    public bool myShip;
    public HUDHealth hudHP;
    
    public AudioSource powerUp;
    public AudioSource powerDown;
    
    private float shieldScale;
    
    
    public void Start()
    {
        shieldPoints = maxShield;
        
        // Backdating the last hit by shieldFadeTime makes the flash start already faded instead of
        // showing at spawn.
        lastShieldHit = Time.time - shieldFadeTime;
        
        SetHUDShields();
        shieldScale = shieldMesh.transform.localScale.x;
        
        powerUp.volume = PlayerPrefs.GetFloat("Sound", 1.0f);
        powerDown.volume = PlayerPrefs.GetFloat("Sound", 1.0f);
    }
    
    
    public void FixedUpdate()
    {   
        // Alpha falls linearly from 0.5 right after a hit to 0 at shieldFadeTime, so halfway
        // through it is 0.25.
        if(Time.time - lastShieldHit < shieldFadeTime)
            shieldMesh.materials[0].SetColor("_TintColor", new Color(0.0f, 0.5f, 1.0f, (1-(Time.time - lastShieldHit)/shieldFadeTime)/2.0f));
        else
            shieldMesh.materials[0].SetColor("_TintColor", new Color(0.0f, 0.5f, 1.0f, 0.0f));
            
        if(shieldPoints == 0)
        {
            if(shieldMesh.transform.localScale.x > 0)
            {
                // Shrinks one unit per fixed step while points are zero, and regrows one unit per
                // step up to the scale saved in Start.
                shieldMesh.transform.localScale = shieldMesh.transform.localScale - Vector3.one;
            }
        }
        else if(shieldPoints > 0)
        {
            if(shieldMesh.transform.localScale.x < shieldScale)
            {
                shieldMesh.transform.localScale = shieldMesh.transform.localScale + Vector3.one;
                if(shieldMesh.transform.localScale.x > shieldScale)
                {
                    shieldMesh.transform.localScale = new Vector3(shieldScale, shieldScale, shieldScale);
                }
            }
            
        }
         
        if(Network.isServer)
        {
            if(Time.time - shieldBreak > shieldBreakRecharge)
            {
                // Recharge starts only after 30 seconds without a shield hit, then adds 0.25 per
                // fixed step, so an empty 100-point shield needs 400 steps to fill.
                shieldPoints += shieldRecharge;
                
                if(shieldPoints >= maxShield)
                    shieldPoints = maxShield;
                
                transform.networkView.RPC("SetShieldPoints", RPCMode.All, shieldPoints);   
            }
        }
    }
    
    public int GetShieldPercent()
    {
        if(maxShield <= 0)
            return 0;
        
        return (int) (shieldPoints * 100 / maxShield);
    }
    
    public void ApplyShieldDamage(int dam)
    {
        // The hit time is recorded even when the shield is already empty, so every hit restarts
        // the recharge delay.
        shieldBreak = Time.time;
        
        if(shieldPoints > 0)
        {
            shieldPoints -= dam;
            
            if(shieldPoints <= 0)
                shieldPoints = 0;
            
            transform.networkView.RPC("SetShieldPoints", RPCMode.All, shieldPoints);
        }
    }
    
    [RPC]
    public void PingShield()
    {
        lastShieldHit = Time.time;
    }
    
    [RPC]
    public void SetShieldPoints(float shields)
    {
        if(shieldPoints == 0 && shields > 0)
        {
            powerUp.Play();
            PingShield();
        }
        else if(shieldPoints > 0 && shields == 0)
        {
            powerDown.Play();
        }
        
        bool pinged = (shieldPoints > shields);
        
        shieldPoints = shields;
        
        if(myShip == true)
        {
            SetHUDShields();
        }
        
        if(pinged == true)
        {
            lastShieldHit = Time.time;
        }
        
        if(shields <= 0)
        {
            // BeamCannon checks shieldCollider.enabled to choose between hull and shield damage,
            // so a dropped shield lets beams reach the hull.
            shieldCollider.enabled = false;
            shieldTrigger.enabled = false;
        }
        else
        {
            shieldCollider.enabled = true;
            shieldTrigger.enabled = true;
        }
    }
    
    public void SetHUDShields()
    {
        if(hudHP)
            hudHP.SetShields( GetShieldPercent() / 100.0f );
    }
}
