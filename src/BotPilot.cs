/*
 * Server-side autopilot for a generic bot ship that picks one enemy and flies at it, writing the
 * shared PlayerControls inputs each physics step. PickEnemy walks the ship type's class priority
 * list through ValidEnemy, nearest first. FixedUpdate calls it only while there is no enemy, so a
 * chosen enemy is kept until it no longer exists. SetControls then sets thrust, fire and sign-only
 * rotation, holding off at StopDistance, and every targetDelay seconds asks this object's
 * TargetInfo to select a target.
 */
using UnityEngine;

[System.Serializable]
public class BotPilot : MonoBehaviour
{
	public PlayerControls targetControls;
	
	/// <summary>
	/// fire1 is set only within this distance with the enemy ahead.
	/// </summary>
	public float weaponRange = 800;
	/// <summary>
	/// Compared directly with each ShipInfo.team to tell enemies apart.
	/// </summary>
	public int team;
	
	/// <summary>
	/// Chooses the ValidEnemy priority table and whether SetControls applies the reload retreat.
	/// </summary>
	public ShipType type;
	
    private Transform enemy;
    private int currentPriority;
    
    /// <summary>
    /// Seconds between TargetInfo.SelectTarget calls.
    /// </summary>
    private float targetDelay = 3;
    private float lastTarget;
    
    private TargetInfo targetInfo;
    
    public virtual void Start()
    {
    	lastTarget = Time.time;
    	// Looked up on this same object; SetControls uses it without a null check.
    	targetInfo = (TargetInfo)transform.GetComponent(typeof(TargetInfo));
    }
    
    public virtual void FixedUpdate()
    {
    	if (Network.isServer && targetControls)
    	{
	    	if (!enemy)
	        	PickEnemy(1);
	        
	        if (enemy)
	        	SetControls();
        }
    }
    
    /// <summary>
    /// Maps this ship's type and a priority rank to one accepted class number, the ShipClass cast
    /// to int, and reports whether shipClass matches it. Ranks 1 to 4 have their own cases; any
    /// other rank, such as 5, uses the default. Example: a BOMBER at priority 1 accepts only class
    /// 3. A type with no case returns false.
    /// </summary>
    public virtual bool ValidEnemy(int priority, int shipClass)
    {
    	bool found = false;
    	
    	switch(type)
    	{
    		case ShipType.INTERCEPTOR:
    			switch(priority)
    			{
    				case 1:
    					if (shipClass == 0)
    						found = true;
    					break;
    				case 2:
    					if (shipClass == 1)
    						found = true;
    					break;
    				case 3:
    					if (shipClass == 2)
    						found = true;
    					break;
    				case 4:
    					if (shipClass == 3)
    						found = true;
    					break;
    				default:
    					if (shipClass == 4)
    						found = true;
    					break;
    			}
    			break;
    		case ShipType.BOMBER:
    			switch(priority)
    			{
    				case 1:
    					if (shipClass == 3)
    						found = true;
    					break;
    				case 2:
    					if (shipClass == 2)
    						found = true;
    					break;
    				case 3:
    					if (shipClass == 4)
    						found = true;
    					break;
    				case 4:
    					if (shipClass == 1)
    						found = true;
    					break;
    				default:
    					if (shipClass == 0)
    						found = true;
    					break;
    			}
    			break;
    		case ShipType.LIGHT_CORV:
    			switch(priority)
    			{
    				case 1:
    					if (shipClass == 1)
    						found = true;
    					break;
    				case 2:
    					if (shipClass == 2)
    						found = true;
    					break;
    				case 3:
    					if (shipClass == 0)
    						found = true;
    					break;
    				case 4:
    					if (shipClass == 3)
    						found = true;
    					break;
    				default:
    					if (shipClass == 4)
    						found = true;
    					break;
    			}
    			break;
    		case ShipType.MINE_CORV:
    			switch(priority)
    			{
    				case 1:
    					if (shipClass == 2)
    						found = true;
    					break;
    				case 2:
    					if (shipClass == 3)
    						found = true;
    					break;
    				case 3:
    					if (shipClass == 4)
    						found = true;
    					break;
    				case 4:
    					if (shipClass == 1)
    						found = true;
    					break;
    				default:
    					if (shipClass == 0)
    						found = true;
    					break;
    			}
    			break;
    		case ShipType.MISSILE_FRIG:
    			switch(priority)
    			{
    				case 1:
    					if (shipClass == 2)
    						found = true;
    					break;
    				case 2:
    					if (shipClass == 3)
    						found = true;
    					break;
    				case 3:
    					if (shipClass == 4)
    						found = true;
    					break;
    				case 4:
    					if (shipClass == 1)
    						found = true;
    					break;
    				default:
    					if (shipClass == 0)
    						found = true;
    					break;
    			}
    			break;
    		case ShipType.FLAK_FRIG:
    			switch(priority)
    			{
    				case 1:
    					if (shipClass == 0)
    						found = true;
    					break;
    				case 2:
    					if (shipClass == 1)
    						found = true;
    					break;
    				case 3:
    					if (shipClass == 2)
    						found = true;
    					break;
    				case 4:
    					if (shipClass == 3)
    						found = true;
    					break;
    				default:
    					if (shipClass == 4)
    						found = true;
    					break;
    			}
    			break;
    		case ShipType.BEAM_FRIG:
    			switch(priority)
    			{
    				case 1:
    					if (shipClass == 2)
    						found = true;
    					break;
    				case 2:
    					if (shipClass == 3)
    						found = true;
    					break;
    				case 3:
    					if (shipClass == 4)
    						found = true;
    					break;
    				case 4:
    					if (shipClass == 1)
    						found = true;
    					break;
    				default:
    					if (shipClass == 0)
    						found = true;
    					break;
    			}
    			break;
    		case ShipType.DESTROYER:
    			switch(priority)
    			{
    				case 1:
    					if (shipClass == 3)
    						found = true;
    					break;
    				case 2:
    					if (shipClass == 4)
    						found = true;
    					break;
    				case 3:
    					if (shipClass == 2)
    						found = true;
    					break;
    				case 4:
    					if (shipClass == 1)
    						found = true;
    					break;
    				default:
    					if (shipClass == 0)
    						found = true;
    					break;
    			}
    			break;
    		case ShipType.CRUISER:
    			switch(priority)
    			{
    				case 1:
    					if (shipClass == 3)
    						found = true;
    					break;
    				case 2:
    					if (shipClass == 2)
    						found = true;
    					break;
    				case 3:
    					if (shipClass == 4)
    						found = true;
    					break;
    				case 4:
    					if (shipClass == 1)
    						found = true;
    					break;
    				default:
    					if (shipClass == 0)
    						found = true;
    					break;
    			}
    			break;
    		case ShipType.CARRIER:
    			switch(priority)
    			{
    				case 1:
    					if (shipClass == 1)
    						found = true;
    					break;
    				case 2:
    					if (shipClass == 0)
    						found = true;
    					break;
    				case 3:
    					if (shipClass == 2)
    						found = true;
    					break;
    				case 4:
    					if (shipClass == 3)
    						found = true;
    					break;
    				default:
    					if (shipClass == 4)
    						found = true;
    					break;
    			}
    			break;
    	}
    	
    	return found;
    }
    
    /// <summary>
    /// Finds the nearest enemy that matches this priority, or any enemy within 500 units regardless
    /// of class; such a close ship sets currentPriority to 1.
    /// </summary>
    public virtual void PickEnemy(int priority)
    {
        GameObject[] ships = GameObject.FindGameObjectsWithTag("Ship");
        // A very large start value lets the first qualifying ship pass; with <=, ties go to the
        // later ship.
        float distance = 9999999999L;
        
        ShipInfo shipInfo;
    	float dist;
        
        foreach (GameObject ship in ships)
        {
        	shipInfo = (ShipInfo)ship.GetComponent(typeof(ShipInfo));
        	dist = Vector3.Distance(transform.position, ship.transform.position);
        	
			if (shipInfo.team != team)
				if (ValidEnemy(priority, (int)shipInfo.shipClass) || dist <= 500)
					if (dist <= distance)
					{
						distance = dist;
						enemy = ship.transform;
						
						if (dist <= 500)
							currentPriority = 1;
						else
							currentPriority = priority;
					}
		}
		
		// enemy is not cleared here, so the recursion depends on it being null on entry, as
		// FixedUpdate ensures. Trace: PickEnemy(1) finds nothing and calls 2, 3, 4 and 5; at 5 the
		// test fails and enemy stays null.
		if (!enemy && priority <= 4)
			PickEnemy(priority + 1);
    }
    
    /// <summary>
    /// enemy must be non-null, since its position is read at once.
    /// </summary>
    public virtual void SetControls()
    {
    	float distance = Vector3.Distance(transform.position, enemy.position);
    	Vector3 rgt = transform.TransformDirection(Vector3.right);
        Vector3 fwd = transform.TransformDirection(Vector3.forward);
        Vector3 up = transform.TransformDirection(Vector3.up);

        Vector3 heading = enemy.position - transform.position;
        
        float dotFwd = Vector3.Dot(fwd, heading);
        // Full ahead while the enemy is in front and at least StopDistance away, full reverse when
        // behind, otherwise 0, so a near enemy ahead is held off.
        if (dotFwd > 0 && distance >= StopDistance())
	        targetControls.thrustInput = (1);
        else if (dotFwd < 0)
        	targetControls.thrustInput = (-1);
        else
	        targetControls.thrustInput = (0);
	    
	    // While the gun reloads, the heading is flipped away with full thrust; in every case
	    // thrust is floored at 0.5, so -1 or 0 becomes 0.5 and these ships never stop or reverse.
	    if (type == ShipType.INTERCEPTOR)
	    {
	    	if (((DualKineticGun)transform.gameObject.GetComponent(typeof(DualKineticGun))).IsReloading())
		    {
		    	heading = transform.position - enemy.position;
       			targetControls.thrustInput = 1;
    		}
    		
    		targetControls.thrustInput = Mathf.Max(0.5f, targetControls.thrustInput);
    	}
	    	
	    // Same retreat rule, keyed to the Rockets component.
	    if (type == ShipType.BOMBER)
	    {
	    	if (((Rockets)transform.gameObject.GetComponent(typeof(Rockets))).IsReloading())
		    {
		    	heading = transform.position - enemy.position;
       			targetControls.thrustInput = 1;
    		}
    	
    		targetControls.thrustInput = Mathf.Max(0.5f, targetControls.thrustInput);
    	}
	    
		
	    // Only signs count: a heading to the right gives yaw 1 and roll -1, one above gives pitch
	    // -1.
	    float dotRight = Vector3.Dot(rgt, heading);
        if (dotRight > 0)
	        targetControls.yawInput = (1);
	    else if (dotRight < 0)
	        targetControls.yawInput = (-1);
	    else
	        targetControls.yawInput = (0);
	        
	    if (dotRight > 0)
	        targetControls.rollInput = (-1);
	    else if (dotRight < 0)
	        targetControls.rollInput = (1);
	    else
	        targetControls.rollInput = (0);
	        
        float dotUp = Vector3.Dot(up, heading);
        if (dotUp > 0)
	        targetControls.pitchInput = (-1);
	    else if (dotUp < 0)
	        targetControls.pitchInput = (1);
	    else
	        targetControls.pitchInput = (0);
        
        // dotFwd was taken before any reload flip, so firing follows the enemy's real bearing.
        if (distance <= weaponRange && dotFwd > 0)
        	targetControls.fire1 = true;
        else
        	targetControls.fire1 = false;
        	
        if (Time.time - lastTarget > targetDelay)
        {
        	targetInfo.SelectTarget();
        	lastTarget = Time.time;
        }
    }
    
    /// <summary>
    /// Hold-off distance by the enemy's class number: 2 or 3 give 800, 4 gives 1000, any other 600.
    /// The enemy must carry ShipInfo.
    /// </summary>
    public virtual float StopDistance()
    {
    	float distance;
    
    	switch((int)((ShipInfo)enemy.GetComponent(typeof(ShipInfo))).shipClass)
    	{
			case 3:
			case 2:
				distance = 800;
				break;
			case 4:
				distance = 1000;
				break;
			default:
				distance = 600;
				break;
		}
    
    	return distance;
    }
}
