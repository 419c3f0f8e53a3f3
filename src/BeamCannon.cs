using UnityEngine;

// This object makes the star ship fire a powerful, damage-dealing beam from its
// weapon port. It works by firing out a BeamControl object, which actually does all
// the visual work as well as determining what the Beam has struck.

[System.Serializable]
public class BeamCannon : MonoBehaviour 
{
    // The prefab for the Beam weapon control - takes care of actually shooting the beam
    public Transform beamPrefab;
    
    // The local copy of the BeamControl - we have to do this because of
    // the weird way that networking handles things.
    private BeamControl myBeam;
    
    // The place from which we shoot the beam
    public Transform muzzle;
    
    // The beam origin doesn't have to be attached to the muzzle - it just needs to be parented to it
    public ParticleSystem beamOrigin;
    
    // My local version of the beam's origin
    private ParticleSystem myOrigin;
    
    // The touchspot that determines what buttons we press
    public PlayerControls controls;
    
    // The Player Controller - tells us which player we're connecting with
    public PlayerController controller;
    
    // The energy of the beam is instantiated as the weapon capacity in the Start() 
    // function, and is also used to check whether the weapon has energy to fire.
    private float energy;
    
    // The maximum energy the weapon can hold, and the time it takes to drain the 
    // entire thing - this allows us to calculate the "energy drain" which tells us
    // how fast the actual energy supply is drained.
    public float maxEnergy = 100;
    /// <summary>
    /// energyDrainRate is derived in Start from these: 100 energy over 3 seconds at a 0.02 second
    /// physics step drains about 0.67 per step.
    /// </summary>
    public int energyDrainTime = 3;
    public float energyDrainRate;
    
    // The last "energy level" recorded by the Beam - this information is
    // shared with all the networked PCs.
    private int lastEnergy;
    
    // This stores the last "drain" time that the energy drained - determines how long
    // the weapon must wait until being allowed to regenerate its ammunition.
    private float lastDrain;
    
    // The time to wait until the beam weapon can regenerate its own ammo - conventional
    // weapons can recharge immediately. Also, the beam weapon regenerates much more slowly
    // than it takes to drain the entire thing.
    private float regenDelay = 2.0f;
    
    // This defines how far the beam can travel before fading out (2000 is a good max for most ships)
    public int beamRange = 1000;
    
    // This defines how many points of damage the beam can deal in one second. Most ships
    // can take between 200-1000 damage, with 500 being average for most ships. The actual
    // value of beamDamage will be even lower, depending on the other properties - this damage
    // actually doesn't get dealt to all of an object (since a beam is "wide"), so a single 
    // thick object will not experience the full beamDamage in one second.
    public int beamDamage = 12;
    
    // How much more damage the beam deals if it hits a WeakPoint. Set to 0 to ignore weakpoints.
    public int damageMultiplier = 5;
    
    // This defines the base damage and the damage increase (as a percent), used to ramp up the collision damage.
    public float startDamage = 2;
    /// <summary>
    /// currentDamage grows by this flat amount per tick that hits a ship, starting from
    /// startDamage, and resets whenever the beam misses or stops.
    /// </summary>
    public float damageIncrease = 0.04f;
    
    // This is the damage that is incremented and percent-increased per weapon tick, starts with start damage
    private float currentDamage = 0;
    
    // The laser becomes more "unstable" as it is held on - try to hold close, but not
    // longer than this number. currentInstability stores the instability value that
    // is compared to beamStability - if instability exceeds stability, then the
    // gunner loses control, otherwise they have control.
    private float beamStability = 5.0f;
    /// <summary>
    /// Instability rises by the physics step while firing, is capped at maxInstability, and falls
    /// at the same rate while not firing.
    /// </summary>
    private float currentInstability = 0.0f;
    
    // This is how fast we can lose control of the stability
    private float maxInstability = 1.0f;
    
    // The maximum "shake" amount that a player can acquire when firing their beam.
    private float shakeMag = 25.0f;
    
    // How many points of damage does the beam do to shields?
    private int beamShieldDamage = 2;
    
    // Defines the "name" of this weapon (to show to the player when they select it in the HUD)
    public string weaponName = "Beam Cannon";
    
    // Crosshair data, if needed
    public Texture crosshairTexture;
    public int[] crosshairIndexes;
    private CrosshairController crosshairControl;
    
    // Stores the time we last finished cooling down
    private float lastCool;
    
    // Stores the last time we started firing the main weapon
    private float lastFire;
    
    // Whether or not we're currently firing the beam
    private bool cooling;
    private bool firing;
    
    // For the cool-down procedure - charging, charging time, and charging total
    private bool charging;
    private float lastCharge;
    private float chargeTime = 0.5f;

    // Our third-person camera, if any
    private Camera thirdCam;

    // Whether this weapon is armed or not
    public bool armed = false;
    // The amount of game cycles to wait before changing this weapon's armed representation
    private int controlChange = 40;

    // Gunner controls - the beam weapon has a recoil mechanism
    private GunnerControls gunnerControls;
    private Vector3 recoilVector;
    
    // The angle to rotate the recoil vector by, after each recoil
    private float recoilRotationAngle = 10.0f;
    
    // The layer mask to shoot raycasts with
    private int layerMask = 0;
    
    // HUD weapon
    public HUDWeapon hudWeapon;
    
    private float reloadingAlpha;
    private float reloadFadeTime = 1;
    
    private bool reloadFadeOut = true;
    
    public ProjectileType beamWeaponType = ProjectileType.BEAM;
    private ProjectileType beamOriginWeaponType = ProjectileType.BEAM_ORIGIN;
    
    public void ToggleArmed()
    {
        armed = !armed;
        
        if(!thirdCam || thirdCam.enabled == false)
        {
            TurnOnCrosshair();
        }
    }
    
    public void TurnOnCrosshair()
    {
        if(controller.enabled && armed)
        {
            // Turn the weapons crosshair on
            crosshairControl.ActivateCrosshair( crosshairIndexes );
        }
    }
    
    public void TurnOffCrosshair()
    {
        crosshairControl.ActivateCrosshair( new int[0] );
    }

	public bool IsFiring() { return firing; }
    
    public void InstantReloadAmmo()
    {
        transform.networkView.RPC("SetBeamEnergy", RPCMode.All, maxEnergy);
    }
    
    public void IsArmed()
    {
        controller.IsArmedReturn(armed);
    }
    
    public void Start() 
    {
        // Look for the third person camera
        if(transform.root.FindChild("ThirdCam"))
            thirdCam = (Camera)transform.root.FindChild("ThirdCam").GetComponent(typeof(Camera));
            
        // Set the layer mask for this beam
        
        // Layers that are masked out until a fix is found for Entangled issue (http://answers.unity3d.com/questions/31175/collider-ignores-raycast-entirely)
        int missileLayer = 1 << 8;
        int bulletLayer = 1 << 11;
        int disabledObjectsLayer = 1 << 10;
        
        // Missiles, bullets and disabled objects are excluded, so the beam passes through them.
        layerMask = ~(missileLayer | bulletLayer | disabledObjectsLayer);// filter objects that are on layers: 8, 10, 11            

        // Fill the time
        energy = maxEnergy;
        
        // Calculate the total drain rate
        energyDrainRate = maxEnergy * Time.fixedDeltaTime / energyDrainTime;
        
        // Setup the HUD
        TeamUI teamUI = ((TeamUI) GameObject.Find("TeamUI").GetComponent(typeof(TeamUI)));

        hudWeapon = teamUI.hudWeapon;
        reloadingAlpha = hudWeapon.reloading.color.a;
        crosshairControl = teamUI.crosshairController;
        
        gunnerControls = (GunnerControls)GetComponent(typeof(GunnerControls));
        
        // Pre-calculate a "recoil vector" that is used to simulate the effect of gun recoil.
        // Start with a totally random vector, and then rotate it by recoilRotationAngle after
        // each gunner recoil.
        recoilVector = new Vector3(Random.value - 0.5f, Random.value - 0.5f, 0);
        recoilVector.Normalize();

        if(Network.isServer)
        {
            ShipInfo info = (ShipInfo)transform.root.GetComponent(typeof(ShipInfo)); 
            // Buffered so clients that join later also receive the team and build their beam
            // objects.
            transform.networkView.RPC("SetBeamTeam", RPCMode.AllBuffered, info.team);
        }
    }
    
    [RPC]
    public void SetBeamTeam(int beamTeam)
    {
        // The beam and origin prefabs are chosen by team, so the local beam objects exist only
        // after this RPC arrives.
        beamPrefab = ((WeaponSelector)GameObject.Find("WeaponSelector").GetComponent(typeof(WeaponSelector))).GetWeaponPrefab(beamTeam, beamWeaponType);
        Transform beamOriginPrefab = ((WeaponSelector)GameObject.Find("WeaponSelector").GetComponent(typeof(WeaponSelector))).GetWeaponPrefab(beamTeam, beamOriginWeaponType);
        beamOrigin = (ParticleSystem) beamOriginPrefab.GetComponent(typeof(ParticleSystem));
        
        // Move the weapons around, parented to the ship that fired them.
        Transform beamInstance = (Transform) Instantiate(beamPrefab, transform.position, transform.rotation);
        myBeam = (BeamControl)beamInstance.GetComponent(typeof(BeamControl));
        myBeam.transform.parent = transform.root;
        myOrigin = ((ParticleSystem) Instantiate(beamOrigin, muzzle.position, muzzle.rotation));
        myOrigin.transform.parent = transform;
    }
    
    //
    // BeamCannon updates.
    //
    public void FixedUpdate() 
    {
        // We only do beam-updates if (a) we're the server, and (b) the weapon is armed
        if(Network.isServer && armed)
        {
            // Fire the beam
            if(controls.fire1 == true && firing == false && cooling == false)
            {
                lastFire = Time.time;
                firing = true;
                cooling = false;
                charging = false;
                transform.networkView.RPC("BeamStatus", RPCMode.All, firing, cooling);
            }
            
            // Let's stop firing if we're on cooldown
            if(firing == true && energy == 0)
            {
                firing = false;
                cooling = true;
                lastCool = Time.time;
                transform.networkView.RPC("BeamStatus", RPCMode.All, firing, cooling);
            }
            
            // If we're cooling but we're no long in cooldown, we can stop cooling
            if(cooling == true && energy == maxEnergy)
            {
                cooling = false;
                transform.networkView.RPC("BeamStatus", RPCMode.All, firing, cooling);
            }
            
            // Complete the firing
            if(firing == true && armed == true)
            {
                if(gunnerControls)
                {
                    // If we're firing the beam, increase the "instability factor" and
                    // see if the gunner has lost control.
                    currentInstability += Time.fixedDeltaTime;

                    if(currentInstability > maxInstability)
                        currentInstability = maxInstability;
                        
                    // Shake the player if this is a player's ship
                    ShipInfo shipInfo = (ShipInfo)transform.root.GetComponent(typeof(ShipInfo));
                    if(shipInfo && controller.player != 0) 
                    {
                        // Find the player
                        PlayerData player = shipInfo.pManager.LookupPlayerWithoutTeam(controller.player);

                        // Only call the RPC if the player is not a local player
                        // (RPC's aren't properly called for local players - weird!)
                        if(!player.bot)
                        {
                            if(Network.player != player.player) 
                                shipInfo.networkView.RPC("SetShake", player.player, shakeMag);
                            else
                                shipInfo.SetShake(shakeMag);
                        }
                    }
                    
                    // Rotate the recoil vector by a random amount
                    float rnd = (Random.value - 0.5f) * 2.0f;       // Random in [-1,1]
                    Quaternion rotation = Quaternion.AngleAxis(recoilRotationAngle * rnd, Vector3.forward);
                    recoilVector = rotation * recoilVector;
                    recoilVector.Normalize();
                    
                    // Scale it by the instability factor [0, maxInstability]
                    recoilVector *= (currentInstability / beamStability);
                    
                    // Apply this recoil vector to the player
                    gunnerControls.AddRecoilVector( recoilVector, 0.1f );
                }
                    
                RaycastHit hit = new RaycastHit();
                if (Physics.Linecast(muzzle.position, (muzzle.position + muzzle.forward * beamRange), out hit, layerMask)) 
                {
                    if(hit.transform.GetComponent(typeof(ShipInfo)) != null)
                    {
                        // Hull damage applies only when the target has no shield or its shield
                        // collider is off; otherwise a fixed beamShieldDamage is taken from the
                        // shield.
                        if(((ShipInfo)hit.transform.GetComponent(typeof(ShipInfo))).shipShield == null ||
                            !((ShipInfo)hit.transform.GetComponent(typeof(ShipInfo))).shipShield.shieldCollider.enabled)
                        {
                            bool weakPoint = false;
                            bool explode = false;
                            
                            // Increment the currentDamage after the first collision (tick)
                            currentDamage += damageIncrease;
                            float finalBeamDamage = currentDamage;

                            // Apply extra damage if we hit a weak point
                            if(hit.collider.tag == "WeakPoint" && damageMultiplier > 0)
                            {
                                // At a weak point the ramped damage is multiplied by both
                                // multipliers.
                                finalBeamDamage *= 
                                    ((WeakPoint)hit.collider.transform.GetComponent(typeof(WeakPoint))).multiplier * damageMultiplier;
                                weakPoint = true;
                                explode = true;
                            }
                            
                            int seat = -1;
                            if(((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).GetPlayerInSeat(0) != -1)
                                seat = ((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).GetPlayerInSeat(0);
                                
                            // Apply damage to the ship we hit
                            ((ShipInfo)hit.transform.GetComponent(typeof(ShipInfo))).ApplyDamage( (int)finalBeamDamage,
                                                                                                               controller.player, 
                                                                                                               ((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).shipName,
                                                                                                               hit.point, hit.normal, false, weakPoint, explode, 
                                                                                                               seat);
                        }
                        else
                        {
                            if(((ShipInfo)hit.transform.GetComponent(typeof(ShipInfo))).shipShield != null)
                                ((ShipInfo)hit.transform.GetComponent(typeof(ShipInfo))).shipShield.ApplyShieldDamage(beamShieldDamage);
                        }
                    }
                    else if(hit.transform.tag == "Mine")
                    {
                        StartCoroutine(((MineCollision)hit.transform.GetComponent(typeof(MineCollision))).Explode());
                    }
                    else if(hit.transform.tag == "Missile" &&
                        ((MissileCollision)hit.transform.GetComponent(typeof(MissileCollision))) != null)
                    {
                        ((MissileCollision)hit.transform.GetComponent(typeof(MissileCollision))).Explode();
                    }
                }
                else
                {
                    currentDamage = startDamage;
                }
                
                // Drain the power
                energy -= energyDrainRate;
                if(energy < 0) energy = 0;
                lastDrain = Time.time;
            }
            else
            {
                currentDamage = startDamage;
            }
        }
        
        // Everyone also has to set their HUD
        if(controller.enabled && armed) 
        {
            hudWeapon.ammo.text = string.Format("{0:000}", energy);
            hudWeapon.max.text = string.Format("{0:000}", maxEnergy);
            hudWeapon.weaponName.text = weaponName;
            hudWeapon.reloadBar.sliderValue = Mathf.Min(1.0f, energy / maxEnergy);
        }
        
        // Only servers do the power handling
        if(Network.isServer)
        {
            if(firing == false)
            {
                // Recharge the laser
                if(Time.time - lastDrain > regenDelay && energy < maxEnergy)
                {
                    // Regeneration runs at half the drain rate, so an empty beam takes twice its
                    // drain time to refill after regenDelay.
                    energy += energyDrainRate / 2;
                    if(energy > maxEnergy) 
                        energy = maxEnergy;
                }
                
                currentInstability -= Time.fixedDeltaTime;

                if(currentInstability < 0)
                    currentInstability = 0;
            }
            else
            {
                // See whether we can keep firing
                if(armed == false)
                {
                    firing = false;
                    cooling = true;
                    lastCool = Time.time;
                    transform.networkView.RPC("BeamStatus", RPCMode.All, firing, cooling);
                }
            }
            
            // Send the HP information if there's been a change
            if(lastEnergy != energy) {
                transform.networkView.RPC("SetBeamEnergy", RPCMode.Others, energy); 
                lastEnergy = (int)energy;
            }
        }
        
        if(firing == true)
        {
            myBeam.SetPosition(muzzle.position, (muzzle.position + muzzle.forward * beamRange));
            if(!myOrigin.isPlaying)
                myOrigin.Play();
        }
        else
        {
            if(myOrigin && myOrigin.isPlaying)
                myOrigin.Stop();
        }
    }
        
    //
    // Beam network data - nice and simple!
    //
    [RPC]
    public void BeamStatus(bool fire, bool cool)
    {
        cooling = cool;
        firing = fire;

        // Clients show the beam only through this RPC; firing state alone does not turn on the
        // visuals.
        if(firing == true)
            myBeam.SetEnabled(true);
        else
            myBeam.SetEnabled(false);
    }
    
    [RPC]
    public void SetBeamEnergy(float val)
    {
        energy = val;
    }
    public float GetEnergy()
    {
        return energy;
    }
}
