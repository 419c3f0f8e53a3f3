using UnityEngine;

// This object is part of the Beam cannon weapon, and takes care of drawing the beams to reach
// their destination, whether it be a hit on a star ship or world geometry, or a miss.
[System.Serializable]
public class BeamControl : MonoBehaviour {
    
    // Is this beam control enabled?
    private bool isEnabled;
    
    // The start and end point of the Beam
    private Vector3 beamStart;
    private Vector3 beamEnd;
    
    // The Beam is actually composed of a few components: the outer "child beam", and an inner "core beam".
    // Each of these beams has a "hit" and a "miss" mode - hit meaning it deals with a point that hits an object,
    // and miss meaning a point where the Beam did not strike an object.
    public LineRenderer hitChild;
    public LineRenderer hitInner;
    public LineRenderer missChild;
    public LineRenderer missInner;
    
    // Additionally, there's the particle system that shows the cool "burning" motions when the Beam hits
    // an object (like a wall or star ship hull).
    public ParticleSystem hitParticles;
    
    // My local particle system
    private ParticleSystem myHitParticles;
    
    // The layer mask to use when detecting collisions
    private int layerMask = 0;
    
    // Beam audio
    private AudioSource beamAudio;
    
    // These define how wide the beam can be, for the "glowing" graphical effect
    public float maxInnerWidth = 20.0f;
    public float maxOuterWidth = 40.0f;
    private float currentInnerWidth;
    private float currentOuterWidth;
    
    // Whether or not we're currently growing our beam size (for the cool effect)
    private bool growing = true;

    public Light lightStart;
    public Light lightEnd;
    public Light lightMid;

    // These two looks are used to make the beam look more realistic when it hits objects -
    // ie if it hits an object, there's a neat cross-section effect that builds up over time
    public float timeHitting;
    public float startHitSize = 4.0f;
    public float hitSizeFactor = 20.0f;
    
    public void Start()
    {
        // Set the layer mask for this beam
        
        // Same layers as in the beam cannon class - see those for more info.
        int missileLayer = 1 << 8;
        int bulletLayer = 1 << 11;
        int disabledObjectsLayer = 1 << 10;
        
        layerMask = ~(missileLayer | bulletLayer | disabledObjectsLayer);// filter objects that are on layers: 8, 10, 11      
        
        myHitParticles = (ParticleSystem)Instantiate(hitParticles, transform.position, transform.rotation);
        myHitParticles.transform.parent = transform;

        beamAudio = (AudioSource)GetComponent(typeof(AudioSource));
        beamAudio.volume = PlayerPrefs.GetFloat("Sound", 1.0f);
    }
    
    // The BeamCannon sets the position of this Beam using these variables.
    public void SetPosition(Vector3 start, Vector3 end)
    {
        beamStart = start;
        beamEnd = end;
    }
    
    // If disabled, the beam is instantly shut off
    public void SetEnabled(bool enab)
    {
        isEnabled = enab;
        
        // If we're enabled, reset growing
        if(enab)
        {
            currentInnerWidth = 0.0f;
            currentOuterWidth = 0.0f;
            growing = true;
        }
        else
        {
            growing = false;
        }
    }
    
    //
    // Perform the Beam updates
    //
    public void Update()
    {
        // Disable all of the beams in case we don't hit anything
        DisableBeams();

        // The beam keeps drawing after being disabled until its outer width has shrunk back to
        // zero.
        if(isEnabled || currentOuterWidth > 0)
        {
            // Each frame the beam raycasts again with the same layer mask as the cannon and
            // switches between the hit and miss renderers.
            LineRenderer bigBeam = null, smallBeam = null;
            Vector3 endPosition = beamEnd;
        
            // Do a raycast to figure out what we hit, and to set the Beam's ends
            RaycastHit hit = new RaycastHit();
            if(Physics.Linecast(beamStart, beamEnd, out hit, layerMask))
            {
                // Set the distrance to the hit we made
                bigBeam = hitChild;
                smallBeam = hitInner;

                endPosition = hit.point;
                
                // Do the particle burning effect
                myHitParticles.transform.position = hit.point;
                Quaternion rotationToNormal = Quaternion.LookRotation(hit.normal);
                myHitParticles.transform.rotation = rotationToNormal;
                
                if(!myHitParticles.isPlaying)
                    myHitParticles.Play();
                    
                // The burn particles grow the longer the beam stays on a target, for example 4
                // plus 0.5 seconds times 20 gives a size of 14, and reset to the start size on a
                // miss.
                timeHitting += Time.deltaTime;
                myHitParticles.startSize = startHitSize + timeHitting * hitSizeFactor;
            }
            else
            {
                bigBeam = missChild;
                smallBeam = missInner;
                
                // Stop the hit particle effects since we didn't connect with anything
                if(myHitParticles.isPlaying)
                    myHitParticles.Stop();
                
                timeHitting = 0;
            }
            
            // Increase/decrease the widths based on whether were shutting this thing down, or starting it up
            if(growing)
            {
                // Widths change by 2 per rendered frame, so how fast the beam grows or shrinks
                // depends on the frame rate; the outer width reaches 40 in 20 frames.
                currentOuterWidth += 2;
                currentInnerWidth += 2;
            }
            else
            {
                currentOuterWidth -= 2;
                currentInnerWidth -= 2;
            }
            
            if(currentOuterWidth > maxOuterWidth) currentOuterWidth = maxOuterWidth;
            if(currentInnerWidth > maxInnerWidth) currentInnerWidth = maxInnerWidth;
            if(currentOuterWidth < 0) currentOuterWidth = 0;
            if(currentInnerWidth < 0) currentInnerWidth = 0;
            
            // Set up the beam
            bigBeam.enabled = true;
            bigBeam.SetPosition(0, beamStart);
            bigBeam.SetPosition(1, endPosition);
            bigBeam.SetWidth(currentOuterWidth, currentOuterWidth);
            
            smallBeam.enabled = true;
            smallBeam.SetPosition(0, beamStart);
            smallBeam.SetPosition(1, endPosition);
            smallBeam.SetWidth(currentInnerWidth, currentInnerWidth);
            
            // Update lights
            lightStart.enabled = true;
            lightEnd.enabled = true;
            lightMid.enabled = true;

            lightStart.transform.position = beamStart;
            lightEnd.transform.position = endPosition;
            // This is the midpoint between the beam start and the point where it ends.
            lightMid.transform.position = (endPosition - beamStart) * 0.5f + beamStart;

            if(!beamAudio.isPlaying)
                beamAudio.Play();
        }
        else
        {
            if(myHitParticles.isPlaying)
                myHitParticles.Stop();

            if(beamAudio.isPlaying)
                beamAudio.Stop();
            // Resetting here means a new firing starts with small hit particles.
            timeHitting = 0;
        }
    }
    
    // Disables all the child components of the beam
    public void DisableBeams()
    {
        hitChild.enabled = false;
        hitInner.enabled = false;
        missChild.enabled = false;
        missInner.enabled = false;
        
        lightStart.enabled = false;
        lightEnd.enabled = false;
        lightMid.enabled = false;
    }
}
