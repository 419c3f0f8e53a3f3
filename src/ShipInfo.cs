/*
 * Tracks a networked ship's hit points, crew seats and damage credit, and runs its damage,
 * hull-breach and destruction sequence. InitShip resets state through Start, fills the
 * seat-to-player map, colors the ship and caches it; crew changes then go through AddPlayer,
 * SwitchSeats, MovePlayer, InitSeat and BootPlayerFromShip. ApplyDamage records each attacker's
 * share in damageDone and broadcasts the new value through the SetHitpoints RPC, and healing seen
 * there drains those shares. Below the breach threshold FixedUpdate bleeds hit points on the
 * server. Reaching zero starts ShipExplode, which turns damageDone into scores, kills and deaths
 * before destroying the network object.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[Serializable]
public class ShipInfo : MonoBehaviour {

	public ExplosionType explosionPrefab;
	public ExplosionType preExplosionPrefab;
	public Transform deathCamPrefab;
	public int team;
	public float maxHitpoints;
	public string shipName;
	public ShipType shipType;
	/// <summary>
	/// Full score for destroying this ship; ShipExplode splits it among damagers in proportion to
	/// damage, and Start derives breachScore from it.
	/// </summary>
	public int shipCost = 5;
	public int gunnerCost = 10;
	public ShipClass shipClass;
	public int seats;
	public string[] seatDescriptions;
	public float deathCamLength = 4;
	public Transform deathCamLocation;

	public bool myShip = false;
	public MateCam mateCam;

	/// <summary>
	/// Seat index the local player occupies on this ship; only meaningful while myShip is true.
	/// </summary>
	private int mySeat;

	private SquadInfo squad;
	
	/// <summary>
	/// Current health, kept between 0 and maxHitpoints by the damage, breach and SetHitpoints
	/// paths; a value of zero or below marks the ship as dead.
	/// </summary>
	public float hitPoints;
	public int score = 0;
	/// <summary>
	/// Overwritten in Start with score / 4, so the 50 here takes effect only if Start never runs.
	/// </summary>
	private int breachScore = 50;
	private string breachDesc = "Hull Breach";

    /// <summary>
    /// Player credited with the hull breach; FixedUpdate attributes every tick of breach bleed
    /// damage to this player, the breacherPilot and the breacherTeam.
    /// </summary>
    private int breacher; 
    private int breacherPilot; 
	private int breacherTeam;
	public Transform[] alsoDestroy;
	/// <summary>
	/// Maps seat index to player id. Seat 0 is the pilot, whose seat object is the ship's own
	/// transform.
	/// </summary>
	private Dictionary<int, int> players = new Dictionary<int, int>();
	/// <summary>
	/// Maps attacker player id to the total damage that attacker has dealt and not had healed back;
	/// ShipExplode uses these totals for scores and kills.
	/// </summary>
	private Dictionary<int, SavedDamage> damageDone = new Dictionary<int, SavedDamage>();

	private float shakeStart;
	/// <summary>
	/// Camera shake strength; SetHitpoints raises it to 50 or 150 and ShakeCamera lowers it by 0.25
	/// per camera per tick until it reaches 0.
	/// </summary>
	public float shakeMagnitude = 0f;
	private int bigShakeMag = 150;
	private int smallShakeMag = 50;

	/// <summary>
	/// Hit points lost per FixedUpdate while breached; computed in Start from maxHitpoints and the
	/// ship class.
	/// </summary>
	private float hullBreachRate;
	/// <summary>
	/// Fraction of maxHitpoints below which the hull counts as breached; with 1000 max hit points
	/// the line is 200.
	/// </summary>
	private float hullBreachThreshold = .2f;

	public int shipId;

	public PlayerManager pManager;
	public EscapeMenu escMenu;
	public ParticleStore particleStore;
	public TextureStore textureStore;

	public HUDHealth hudHP;
	public HUDCrew hudCrew;
	public ShipShield shipShield;

	/// <summary>
	/// Attacker and weapon from the latest ApplyDamage; used when breach bleed, rather than a hit,
	/// finishes the ship.
	/// </summary>
	private int lastEnemy;
	private string lastEnemyName;
	private int lastEnemyTeam;
	private string lastWeapon;
	
	//Hull Breach info
	private float breachAlpha = 1f;
	private float breachFadeTime = 1f;
	/// <summary>
	/// Direction of the breach label's alpha ping-pong: true fades toward 0, false toward
	/// breachAlpha.
	/// </summary>
	private bool breachFadeOut = false;
	private UILabel breachLabel;
	public bool allowHullBreach = true;
	public AudioSource breachAlert;
	
	public string abilityName;
	public int myAbility;
	/// <summary>
	/// Fraction of a gunner's damage credited to that gunner's pilot as an assist in ShipExplode.
	/// </summary>
	private float pilotAssistMultiplier = .5f;

	public ShipCache shipCache;

    /// <summary>
    /// Maps shipClass to a display name; any value without a case, such as turrets or missiles,
    /// gives "Unknown".
    /// </summary>
    public virtual string GetClassString() {
        string classString = "Unknown";

        switch (shipClass) {
            case ShipClass.FIGHTER:
                classString = "Fighter";
                break;
            case ShipClass.CORVETTE:
                classString = "Corvette";
                break;
            case ShipClass.FRIGATE:
                classString = "Frigate";
                break;
            case ShipClass.CAPITAL:
                classString = "Capital";
                break;
            case ShipClass.MOTHER:
                classString = "Mothership";
                break;
        }

        return classString;
    }
	
	// Use this for initialization
	public virtual void Start () {
		hitPoints = maxHitpoints;
		pManager = (PlayerManager)GameObject.Find("PlayerManager").GetComponent(typeof(PlayerManager));
		particleStore = (ParticleStore)GameObject.Find("ParticleStore").GetComponent(typeof(ParticleStore));
		textureStore = (TextureStore)GameObject.Find("TextureStore").GetComponent(typeof(TextureStore));
		shipCache = (ShipCache)GameObject.Find("ShipCache").GetComponent(typeof(ShipCache));
		breachLabel = (UILabel)GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Top/Panel/Label - Hull Breach").GetComponent(typeof(UILabel));

		SetHUDHealth();

		// MOTHER has no case, so a mothership keeps the 60 used for fighters.
		float hullBreachMinutes = 60;
		switch(shipClass){
		case(ShipClass.FIGHTER): hullBreachMinutes = 60; break;
		case(ShipClass.CORVETTE): hullBreachMinutes = 80; break;
		case(ShipClass.FRIGATE): hullBreachMinutes = 120; break;
		case(ShipClass.CAPITAL): hullBreachMinutes = 140; break;
		}
		// Example: maxHitpoints 1000 on a frigate gives 1000 × 0.2 × 0.02 / 120 ≈ 0.033 hit points
		// per FixedUpdate.
		hullBreachRate = (maxHitpoints * hullBreachThreshold * .02f) / hullBreachMinutes;

		if(breachAlert) breachAlert.volume = PlayerPrefs.GetFloat("Sound", 1f);

		// Example: score 200 gives a breach bonus of 50.
		breachScore = score / 4; 
    }
	
	public virtual SquadInfo GetSquad(){
		return squad;
	}

	public virtual void SetSquad(SquadInfo s){
		squad = s;
	}

	/// <summary>
	/// Returns true when the ship is, or is about to be, destroyed because the leaving player was
	/// its last occupant. On the server that case self-destructs the ship, and otherwise the player
	/// is booted everywhere through a buffered RPC; a client only reports the result. When the ship
	/// survives and the leaver is the local player, ownership of the ship state is released.
	/// </summary>
	public virtual bool RemovePlayer(int player){
		bool shipDestuct = false;

		if(Network.isServer && (players.Count <= 1)) {
			SelfDestruct();	
			shipDestuct = true;
		}else if(Network.isServer) {
			networkView.RPC ("BootPlayerFromShip", RPCMode.AllBuffered, new object[] {player});	
		}else{
			if(players.Count <= 1) {
				shipDestuct = true;	
			}
		}

		if(!shipDestuct && player == pManager.GetLocalId()) {
			((UpdateShipState)transform.GetComponent(typeof(UpdateShipState))).ReleaseOwnership();
		}
		return shipDestuct;
	}

	[RPC]
	public virtual void BootPlayerFromShip(int player) {
		int seat = 0;
		foreach(int p in players.Keys) {
			if(players[p] == player) {
				seat = p;
				break;
			}
		}

		Transform seatObj = GetSeatObject(seat);
		if(myShip && mySeat == seat) {
			Transform seatCam = GetSeatCamObject(mySeat);
			if(mateCam) mateCam.ResetCurrentCamProperties();
			((Camera)seatCam.GetComponent(typeof(Camera))).enabled = false;
			((AudioListener)seatCam.GetComponent(typeof(AudioListener))).enabled = false;
			((PlayerController)seatObj.GetComponent(typeof(PlayerController))).enabled = false;

			myShip = false;
			pManager.mainCam.enabled = true;
			((AudioListener)pManager.mainCam.GetComponent(typeof(AudioListener))).enabled = true;
		}

		players.Remove(seat);	

		if((BotFrigatePilot)seatObj.GetComponent(typeof(BotFrigatePilot))) 
			Destroy((BotFrigatePilot)seatObj.GetComponent(typeof(BotFrigatePilot)));
		if((BotGunner)seatObj.GetComponent(typeof(BotGunner))) 
			Destroy((BotGunner)seatObj.GetComponent(typeof(BotGunner)));
		if((BotLightCorvPilot)seatObj.GetComponent(typeof(BotLightCorvPilot))) 
			Destroy((BotLightCorvPilot)seatObj.GetComponent(typeof(BotLightCorvPilot)));	
		if((BotMinelayerPilot)seatObj.GetComponent(typeof(BotMinelayerPilot))) 
			Destroy((BotMinelayerPilot)seatObj.GetComponent(typeof(BotMinelayerPilot)));	
		if((BotInterceptorPilot)seatObj.GetComponent(typeof(BotInterceptorPilot))) 
			Destroy((BotInterceptorPilot)seatObj.GetComponent(typeof(BotInterceptorPilot)));	
		if((BotBomberPilot)seatObj.GetComponent(typeof(BotBomberPilot)))
			Destroy((BotBomberPilot)seatObj.GetComponent(typeof(BotBomberPilot)));
	}

	/// <summary>
	/// Player ids in the dictionary's enumeration order, so array position does not give the seat.
	/// </summary>
	public virtual int[] GetPlayersArray() {
		int[] p = new int[players.Count];
		int i = 0;
		foreach(int player in players.Values) {
			p[i] = player;
			i++;
		}

		return p;
	}

	[RPC]
	public virtual void AddPlayer(int player, int seat) {
		if(players.ContainsKey(seat)) 
			players[seat] = player;
		else
			players.Add(seat, player);

		if(myShip) {
			hudCrew.SetLabels(players, seats);
		}
	}

	public virtual void SetCrewLabels(int seat) {
		hudCrew.SetLabels(players, seats, seat);
	}

	[RPC]
	public virtual void MovePlayer(int from, int to) {
		Debug.Log("Moving Player " + players[from] + " from seat " + from + " to " + to);
		players.Add(to, players[from]);
		players.Remove(from);
		pManager.teamUI.PlayerSwitchSeats(to, shipId, players[to]);
	}

	public virtual Dictionary<int, int> GetPlayers() {
		return players;
	}

	/// <summary>
	/// Returns -1 for an empty seat.
	/// </summary>
	public virtual int GetPlayerInSeat(int seat) {
		if(players != null && players.ContainsKey(seat))
			return players[seat];

		return -1;
	}

	/// <summary>
	/// Integer percentage, truncated: 333 of 1000 gives 33.
	/// </summary>
	public virtual int GetHealthPercent() {
		return (int)((hitPoints * 100) / maxHitpoints);
	}

	public virtual int GetShieldPercent() {
		int shieldPercent = 0;
		if(shipShield) shieldPercent = shipShield.GetShieldPercent();
		return shieldPercent;
	}

	/// <summary>
	/// Adds damage to an attacker's running total, skipping damage dealt by this ship's own pilot.
	/// Credit is capped at the hit points left before the hit: 50 damage against 30 remaining
	/// records only 30. ApplyDamage calls this before subtracting the damage, so the cap uses the
	/// pre-hit value.
	/// </summary>
	public virtual void SaveDamage(int enemy, int pilotId, float dam, int enemyTeam){
		if(players.Count > 0 && players.ContainsKey(0) && players[0] == enemy) {
			return;	
		}
		SavedDamage sd = null;
		if(damageDone.ContainsKey(enemy)) {
			sd = damageDone[enemy];
		}else{
			sd = new SavedDamage();
			sd.pilot = pilotId;
			sd.player = enemy;
			sd.team = enemyTeam;
			sd.damage = 0;
		}

		if(hitPoints < dam) 
			sd.damage += hitPoints;
		else
			sd.damage += dam;

		damageDone[enemy] = sd;
	}
	
	/// <summary>
	/// Convenience overload that looks up the attacker's name and team and always passes hypering
	/// as false.
	/// </summary>
	public virtual void ApplyDamage(int dam, int enemy, string weapon, Vector3 hitLocation, Vector3 hitNormal, bool collision, bool weakpoint, bool shake, int pilot) {
		PlayerData pData = pManager.LookupPlayerWithoutTeam(enemy);

		ApplyDamage(dam, enemy, pData.name, pData.team, weapon, hitLocation, hitNormal, collision, false, weakpoint, shake, pilot);
	}

	/// <summary>
	/// Credits the attacker and shows a hit marker to a human attacker, either locally or through
	/// an RPC to that player's machine. It ignores ships already at zero, subtracts the damage,
	/// starts a breach when the hit crosses the threshold, and broadcasts the new health. A killing
	/// hit or a hyperspace death instead broadcasts zero and starts ShipExplode. A hit of at least
	/// maxHitpoints makes the explosion immediate.
	/// </summary>
	public virtual void ApplyDamage(int dam, int enemy, string enemyName, int enemyTeam, string weapon, Vector3 hitLocation, Vector3 hitNormal, bool collision, bool hypering, bool weakpoint, bool shake, int pilot){

		PlayerData pData = null;

		if (pManager) {
			pData = pManager.LookupPlayerWithoutTeam(enemy);
			if(pData.playerId != -1) {
				enemyName = pData.name;
				if(enemy == 0) Debug.Log("ApplyDamage from " + weapon + "("+enemyName+") to "+shipType + " collision: " + collision + " hypering: " + hypering + " pilot: " + pilot);
				SaveDamage(enemy, pilot, dam, pData.team);
			}

			if(!pData.bot && pData.playerId != -1) {
				if(Network.player == pData.player)
					pManager.ShowHitMarker(weakpoint);
				else	
					pManager.networkView.RPC("ShowHitMarker", pData.player, weakpoint);
			}
		}

		//returns if the ship is already dead (For shooting dead comrades)
		if(hitPoints <= 0)
			return;
		// ShouldAddSmoke below reads the reduced value, rebuilding the pre-hit value as hitPoints
		// + dam.
		hitPoints -= dam;

		bool shakeInfo = shake;
		bool force = false;
		if(ShouldAddSmoke(dam)) {
			networkView.RPC("AddDamageSmoke", RPCMode.AllBuffered, hitLocation, hitNormal);
			shakeInfo = true;
			force = true;
			
			//Credit breach
			if(pData != null && pData.playerId != -1 && pData.team != team){
				breacher = enemy;
				breacherPilot = pilot;
				breacherTeam = enemyTeam;
				pManager.UpdatePlayerScore(enemy, breachScore, 0, 0, breachDesc);
			}
		}

		if((Repairbots)transform.root.GetComponent(typeof(Repairbots))) {
			((Repairbots)transform.root.GetComponent(typeof(Repairbots))).TookDamage();	
		}

		if(hypering || hitPoints <= 0) {
			networkView.RPC("SetHitpoints", RPCMode.All, 0.0f, hitLocation, shake, false);
			if(dam >= maxHitpoints)
				hypering = true;	
			
			// Destroying a mothership also destroys every ship of type TURRET on the same team,
			// using the same killer and weapon.
			if(shipType == ShipType.MOTHER) {
				GameObject[] possibleTurrets = GameObject.FindGameObjectsWithTag("Ship");
				ShipInfo turret;
				foreach(GameObject possibleTurret in possibleTurrets) {
					turret = (ShipInfo)possibleTurret.GetComponent(typeof(ShipInfo));
					if(turret.shipType == ShipType.TURRET && turret.team == team) 
						StartCoroutine(turret.ShipExplode(enemy, weapon, collision, hypering));	
				}	
			}
			StartCoroutine(ShipExplode(enemy, weapon, collision, hypering));
		}else{
			networkView.RPC("SetHitpoints", RPCMode.All, hitPoints, hitLocation, shakeInfo, force);
		}
		// Recorded even on the killing hit, for use by the breach bleed path in FixedUpdate.
		lastEnemy = enemy;
		lastEnemyName = enemyName;
		lastEnemyTeam = enemyTeam;
		lastWeapon = weapon;
	}

	/// <summary>
	/// True only when this hit moved health from at or above the breach line to below it. Example:
	/// with max 1000, health going from 250 to 150 returns true, while 180 to 100 returns false
	/// because the ship was already breached.
	/// </summary>
	public virtual bool ShouldAddSmoke(int damage) {
		bool smokeIt = false;
		if((hitPoints / maxHitpoints) < hullBreachThreshold && ((hitPoints + damage) / maxHitpoints) >= hullBreachThreshold && allowHullBreach) 
			smokeIt = true;
		
		return smokeIt;
	}

	/// <summary>
	/// True when healing to newHp brings missing health back to or under the highest damage step
	/// already passed. Example: 700 max hit points and no seats give steps of 100; at 450 health
	/// the step is 200, so a heal to 520 returns true and a heal to 480 returns false. A ship that
	/// is missing less than one step never returns true.
	/// </summary>
	public virtual bool ShouldRemoveSmoke(int newHp) {
		bool removeSmoke = false;

		int threshold = FindClosestDamageThresholdPassed();
		
		//If the ship isn't at full health and the closest threshold is within the boundaries
		if(threshold != 0 && (maxHitpoints - hitPoints) > threshold && (maxHitpoints - newHp) <= threshold) 
			removeSmoke = true;

		return removeSmoke;
	}

	/// <summary>
	/// Splits maxHitpoints into seats + 1 equal steps, treating zero seats as 6, and returns the
	/// missing health rounded down to a whole step. Example: 700 max and 6 seats give a step of
	/// 100; 450 health means 250 missing, which returns 200.
	/// </summary>
	public virtual int FindClosestDamageThresholdPassed() {
		int newSeats = seats;
		if(newSeats == 0) newSeats = 6;
		int threshold = (int)(maxHitpoints / (newSeats + 1));
		return (int)(Mathf.Floor((maxHitpoints - hitPoints) / threshold) * threshold);
	}

	[RPC]
	public virtual void RemoveOneDamageSmoke() {
		// Removes only the first matching direct child; smoke that was parented elsewhere is not
		// found here.
		foreach(Transform child in transform) {
			if(child.tag == "DamageSmoke") {
				Destroy(child.gameObject);
				break;
			}
		}
	}

	[RPC]
	public virtual void AddDamageSmoke(Vector3 location, Vector3 normal){
		Transform smoke = particleStore.PickSmoke(shipClass);
		if(smoke){
			Quaternion rotation = Quaternion.LookRotation(normal);
			Transform smokeLoc = (Transform)Instantiate(smoke, location, rotation);
			smokeLoc.parent = transform.root;

			//add initial explosion
			int explosionInt = (int)preExplosionPrefab;
			particleStore.networkView.RPC("ClientExplosion", RPCMode.All, explosionInt, location, rotation);
		}
	}

	[RPC]
	public virtual void SetShake(float mag) {
		// Keeps the stronger of the current and requested shake, so a weaker request never cuts an
		// ongoing shake short.
		shakeMagnitude = Mathf.Max(mag, shakeMagnitude);
	}

	[RPC]
	public virtual void SetHitpoints(float hp, Vector3 hitLocation, bool shake, bool bigShake){
		float damageChange = hitPoints - hp;
		hitPoints = hp;

		if(myShip) {
			SetHUDHealth();
			if(shake || damageChange >= (maxHitpoints * .04f)){
				if(bigShake)
					shakeMagnitude = bigShakeMag;
				else
					shakeMagnitude = smallShakeMag;
			}
		}

		if(damageChange < 0) {
			damageChange *= -1;
			
			// Entries driven to zero or below are dropped and their shortfall is spread over the
			// rest on the next pass. Example: a heal of 30 over entries 10 and 50 takes 15 from
			// each, drops the first with 5 left over, then takes 5 more from the second, leaving
			// 30. When damageDone is empty the first pass finds no entries and the loop ends.
			while(damageChange > 0) {
				float dmgAverage = damageChange / (damageDone.Count);
				damageChange = 0;
				List<int> itemsToRemove = new List<int>();
				foreach(int key in damageDone.Keys) {
					SavedDamage sd = damageDone[key];
					sd.damage -= dmgAverage;
					if(sd.damage <= 0) {
						damageChange -= sd.damage;
						itemsToRemove.Add(key);
					}
				}
				foreach(int key in itemsToRemove) {
					damageDone.Remove(key);
				}
			}
		}
	}
	
	public virtual void SetHUDHealth() {
		if(hudHP) hudHP.SetHealth(GetHealthPercent() / 100f);
	}

	/// <summary>
	/// Runs camera shake or placement each physics tick, then the hull breach. The breach applies
	/// only while the ship is alive, below the threshold, allowed to breach and not hypering;
	/// PilotControls must exist on this object.
	/// </summary>
	public virtual void FixedUpdate() {
		if(shakeMagnitude > 0 && PlayerPrefs.GetInt("CamShake", 1) == 1) ShakeCamera();
		else PlaceCamera();

		if(hitPoints > 0 && hitPoints / maxHitpoints < hullBreachThreshold && allowHullBreach && !((PilotControls)GetComponent(typeof(PilotControls))).hypering) {
			// Only the server bleeds health, and not while Repairbots is healing; other peers
			// learn the result from the SetHitpoints broadcast.
			if(Network.isServer && (!(Repairbots)GetComponent(typeof(Repairbots)) || !((Repairbots)GetComponent(typeof(Repairbots))).healing)) {
				hitPoints -= hullBreachRate;
				SaveDamage(breacher, breacherPilot, hullBreachRate, breacherTeam);
				if(hitPoints < 0) hitPoints = 0;
				networkView.RPC("SetHitpoints", RPCMode.All, hitPoints, new Vector3(0, 0, 0), false, false);
				
				// Clamping to zero makes the alive check fail on the next tick, so bleed starts
				// ShipExplode only once.
				if(hitPoints <= 0)
					StartCoroutine(ShipExplode(lastEnemy, lastWeapon, false, false));
			}
			if(myShip){
				// The label alpha ping-pongs between 0 and breachAlpha. Each step is
				// fixedDeltaTime / breachFadeTime, so one sweep takes about one second.
				if(breachFadeOut){
					float alpha = breachLabel.color.a - (Time.fixedDeltaTime / breachFadeTime);
					Color col = breachLabel.color;
					col.a = alpha;
					breachLabel.color = col;
				}else{
					float alpha = breachLabel.color.a + (Time.fixedDeltaTime / breachFadeTime);
					Color col = breachLabel.color;
					col.a = alpha;
					breachLabel.color = col;
				}
				
				if(breachLabel.color.a <= 0) breachFadeOut = false;
				if(breachLabel.color.a >= breachAlpha) breachFadeOut = true;
				
				if(!breachAlert.isPlaying) breachAlert.Play();
				// Pitch runs linearly from -2 at the breach line to 2 at zero health; half-way
				// down it is 0.
				breachAlert.pitch = 4f - (4f * (hitPoints / (maxHitpoints * hullBreachThreshold))) - 2f;
			}
		}else if(myShip) {
			int alpha = 0;
			Color col = breachLabel.color;
			col.a = alpha;
			breachLabel.color = col;
			if(breachAlert.isPlaying) breachAlert.Stop();
		}
	}

	/// <summary>
	/// Snaps each GameCamera to the local pose it stores, discarding any offset left by shaking.
	/// </summary>
	public virtual void PlaceCamera() {
		foreach(Camera c in GetComponentsInChildren<Camera>()) {
			if((GameCamera)c.GetComponent(typeof(GameCamera))) {
				c.transform.localRotation = ((GameCamera)c.GetComponent(typeof(GameCamera))).localCurrentRot;
				c.transform.localPosition = ((GameCamera)c.GetComponent(typeof(GameCamera))).localCurrentPos; 
			}
		}
	}

	/// <summary>
	/// Rotation jitter is a whole number of degrees within shakeMagnitude / 20: a big shake of 150
	/// gives up to about 7 degrees. Position jitter is divided by 20 for CAPITAL and higher class
	/// values, and by (8 − class value) × 10 below that, so lower class values move less.
	/// </summary>
	public virtual void ShakeCamera(){
		float dividor = shakeMagnitude / 20;
		int mag = (int)UnityEngine.Random.Range(-dividor, dividor);
		int mag2 = (int)UnityEngine.Random.Range(-dividor, dividor);

		foreach(Camera c in GetComponentsInChildren<Camera>()) {
			if((GameCamera)c.GetComponent(typeof(GameCamera))) {
				c.transform.localRotation = ((GameCamera)c.GetComponent(typeof(GameCamera))).localCurrentRot;
				int divide = (int)shipClass;
				if(divide >= (int)ShipClass.CAPITAL) divide = 20;
				else divide = (8 - divide) * 10;
				c.transform.localPosition = ((GameCamera)c.GetComponent(typeof(GameCamera))).localCurrentPos + UnityEngine.Random.insideUnitSphere * dividor / divide; //make smallest ships tiny shake
			}else{
				c.transform.rotation = c.transform.parent.rotation;	
			}
			c.transform.Rotate(mag, mag2, 0, Space.Self);
			// The decrement sits inside the camera loop, so a ship with more child cameras settles
			// its shake faster.
			shakeMagnitude -= .25f;
			if(shakeMagnitude <= 0) shakeMagnitude = 0;
		}
	}

    public virtual int GetHitpoints() {
        return (int)hitPoints;
    }

	/// <summary>
	/// Queues a respawn for every bot among the crew; human crew are untouched.
	/// </summary>
	public virtual void RespawnBots() {
		if(players != null && players.Count > 0) {
			BotMaster botMaster = (BotMaster)GameObject.Find("BotMaster").GetComponent(typeof(BotMaster));
			foreach(int player in players.Values) {
				PlayerData data = pManager.LookupPlayerId(player, team);
				if(data.bot) {
					botMaster.WaitAndSpawnBot(player, team);
				}
			}
		}
	}

	/// <summary>
	/// Sets off class value + 1 small explosions on the hull, one second apart. Each attempt casts
	/// a ray from a random point up to 100 units out in each axis back toward the ship's centre,
	/// and counts it only if the first hit belongs to this ship. A miss retries on the next frame
	/// without using up an explosion.
	/// </summary>
	public virtual IEnumerator PreExplode() {
		int explosions = (int)shipClass + 1;
		while(explosions > 0) {
			float xRand = UnityEngine.Random.Range(-1f,1f);
			float yRand = UnityEngine.Random.Range(-1f,1f);
			float zRand = UnityEngine.Random.Range(-1f,1f);
			Vector3 randomVec = new Vector3(xRand, yRand, zRand);
			randomVec *= 100;
			bool success = false;
			RaycastHit hitInfo = new RaycastHit();
			Vector3 ray = transform.position - (transform.position + randomVec);
			if(Physics.Raycast(transform.position + randomVec, ray, out hitInfo)) {
				Transform hitObject = hitInfo.transform.root;
				if(hitObject && (ShipInfo)hitObject.GetComponent(typeof(ShipInfo)) && (ShipInfo)hitObject.GetComponent(typeof(ShipInfo)) == this){
					var rotation = Quaternion.LookRotation(hitInfo.normal);	
					int explosionInt = (int)preExplosionPrefab;
					particleStore.networkView.RPC("ClientExplosion", RPCMode.All, explosionInt, hitInfo.point, rotation);
					success = true;
				}
			}
			if(success) {
				explosions--;
				yield return new WaitForSeconds(1);
			}
			else // a blocked ray tries again next frame
				yield return null;
		}
	}

	/// <summary>
	/// Stops human controllers from listening for input and disables bot pilots in all child seats.
	/// </summary>
	public virtual void DisableAllControls(){
		PlayerController[] players = GetComponentsInChildren<PlayerController>();
		foreach(PlayerController p in players){
            p.SetListening(false);
		}
		BotPilot[] pilots = GetComponentsInChildren<BotPilot>();
		foreach(BotPilot bot in pilots){
			bot.enabled = false;
		}
	}

	/// <summary>
	/// Credits the destruction to the pilot in seat 0, or to -1 when the pilot seat is empty.
	/// </summary>
	public virtual void SelfDestruct(){
		int enemy = -1;
		if(players != null && players.Count > 0 && players.ContainsKey(0)) {
			enemy = players[0];	
		}
		PlayerData pData = pManager.LookupPlayerId(enemy, team);
		StartCoroutine(ShipExplode (enemy, "Self-Destruct", false, false));
	}

	[RPC]
	public virtual void FreeMainCamera() {
		// Detaching the camera from the ship keeps it in the scene after the ship's network object
		// is destroyed.
		Transform mainCam = transform.Find("MainCam");
		if(mainCam) mainCam.parent = null;	
	}

	/// <summary>
	/// Sorts in descending order of damage, so the heaviest damager comes first.
	/// </summary>
	public virtual int sortSavedDamage(SavedDamage dam1, SavedDamage dam2) {
		return dam2.damage.CompareTo(dam1.damage);	
	}

	public virtual List<SavedDamage> CreateOrderedSavedDamageList() {
		List<SavedDamage> sponsorList = new List<SavedDamage>();
		sponsorList.AddRange(damageDone.Values);
		sponsorList.Sort(sortSavedDamage);

		return sponsorList;
	}

	/// <summary>
	/// Destruction sequence. It drops the ship from caches and sectors, cuts controls, spawns a
	/// death cam and awards scores. It then reports each crew death with a killer and, after a
	/// delay, plays the final explosion and destroys the network object. Collision deaths of
	/// classes below FRIGATE and immediate deaths get no delay and no pre-explosions; otherwise the
	/// delay is class value + 1 seconds.
	/// </summary>
	public virtual IEnumerator ShipExplode(int killer, string weapon, bool collision, bool immediate) {
		networkView.RPC("DecacheShip", RPCMode.AllBuffered);
		
		if((PilotControls)transform.GetComponent(typeof(PilotControls)) && ((PilotControls)transform.GetComponent(typeof(PilotControls))).currentSector) 
			((PilotControls)transform.GetComponent(typeof(PilotControls))).currentSector.networkView.RPC("RemoveShip", RPCMode.All, transform.networkView.viewID);
		DisableAllControls();
		
		networkView.RPC("FreeMainCamera", RPCMode.All);
		
		int addedSeconds = 0;
		if((collision && (int)shipClass < (int)ShipClass.FRIGATE) || immediate) 
			addedSeconds = 0;
		else 
			addedSeconds = (int)shipClass + 1;
		
		NetworkView deathCamNetwork = null;
		if(deathCamPrefab && deathCamLocation) {
			Transform deathCam = (Transform)Network.Instantiate(deathCamPrefab, deathCamLocation.position, deathCamLocation.rotation, 0);
			deathCamNetwork = ((NetworkView)deathCam.GetComponent(typeof(NetworkView)));
			((DeathCamScript)deathCam.GetComponent(typeof(DeathCamScript))).SetLifeTime(deathCamLength + addedSeconds);
		}
		
		// Pilot assist: damage a gunner dealt for another team is also credited at half rate to
		// that gunner's pilot. Example: a gunner with 400 damage on a 1000-hit-point ship worth
		// 100 gets 40 points, and the gunner's pilot gets an assist of 200, worth 20.
		Dictionary<int, int> pilotDamage = new Dictionary<int, int>();
		foreach(int id in damageDone.Keys) {
			PlayerData pData = pManager.LookupPlayerWithoutTeam(id);
			
			if(damageDone[id].pilot != id && damageDone[id].team != team) {
				if(!pilotDamage.ContainsKey(damageDone[id].pilot)) { 
					pilotDamage.Add (damageDone[id].pilot, 0);
				}
				pilotDamage[damageDone[id].pilot] = (int)(pilotDamage[damageDone[id].pilot] + damageDone[id].damage * pilotAssistMultiplier);
			}
			
			int adjustedScore = (int)((damageDone[id].damage / maxHitpoints) * score);
			// AddScore negates the amount for attackers on this ship's own team, so damage from
			// teammates costs points.
			AddScore(id, damageDone[id].team, adjustedScore, shipName + " Destroyed");
		}
		
		foreach(int pilotId in pilotDamage.Keys) {
			PlayerData pilotData = pManager.LookupPlayerWithoutTeam(pilotId);
			
			int adjustedPilotScore = (int)((pilotDamage[pilotId] / maxHitpoints) * score);
			// The assist passes team 0, so it is negated only when this ship's own team is 0.
			AddScore(pilotId, 0, adjustedPilotScore, shipName + " Destroyed (Pilot Assist)");
		}
		
		NetworkView managerNetwork = (NetworkView)pManager.GetComponent(typeof(NetworkView));
		int orderedDamageIndex = 0;
		List<SavedDamage> orderedDamage = null;
		if(damageDone.Count > 0) orderedDamage = CreateOrderedSavedDamageList();
		// Without a death cam, PlayerDead points at the dying ship's own network view.
		if(!deathCamNetwork) deathCamNetwork = networkView;
		if(players != null && players.Count > 0) {
			BotMaster botMaster = (BotMaster)GameObject.Find("BotMaster").GetComponent(typeof(BotMaster));
			// Each crew member takes a death and is assigned a killer in turn from the damagers,
			// heaviest first, wrapping around. Example: three crew and damagers A (600) and B
			// (300) give kills to A, B, A. The reassigned killer is also the one reported in
			// PlayerDead.
			foreach(int player in players.Values) {
				PlayerData data = pManager.LookupPlayerId(player, team);
				
				AddDeath(player);
				if(orderedDamage != null && orderedDamage.Count > 0) {
					if(orderedDamageIndex >= orderedDamage.Count)
						orderedDamageIndex = 0;
					killer = orderedDamage[orderedDamageIndex].player;
					AddKill(killer);
					orderedDamageIndex++;
				}
				if(data.bot) {
					botMaster.WaitAndSpawnBot(player, team);
				}
				
				managerNetwork.RPC("PlayerDead", RPCMode.All, deathCamNetwork.viewID, (deathCamLength + addedSeconds), player, data.name, team, killer, weapon);
			}
		}else{
			managerNetwork.RPC("PlayerDead", RPCMode.All, deathCamNetwork.viewID, (deathCamLength + addedSeconds), -1, shipName, team, killer, weapon);
		}
		
		// This condition holds exactly when addedSeconds is nonzero, so pre-explosions only run
		// during a real delay.
		if(!collision || (int)shipClass >= (int)ShipClass.FRIGATE) {
			if(!immediate)
				StartCoroutine(PreExplode());
		}			
		yield return new WaitForSeconds(addedSeconds);
		int explosionInt = (int)explosionPrefab;
		particleStore.networkView.RPC("ClientExplosion", RPCMode.All, explosionInt, this.transform.position, this.transform.rotation);	
		if(networkView) {
			// Clearing buffered RPCs first keeps players who join later from replaying calls for a
			// ship that no longer exists.
			Network.RemoveRPCs(networkView.viewID);
			if(networkView) Network.Destroy(networkView.viewID);
		}
	}

	[RPC]
	public virtual void DecacheShip() {
		shipCache.RemoveShip(transform.root, team);
	}

	/// <summary>
	/// The victim always takes a death. The killer gets addScore, negated for a teammate kill; a
	/// self-kill or an unknown killer (-1) earns nothing.
	/// </summary>
	public virtual void UpdateScores(int player, int killer, int playerTeam, int killerTeam, int addScore, string desc) {
		int sc = addScore;
		if(player != -1) pManager.UpdatePlayerScore(player, 0, 0, 1, desc);
		if(killer != -1 && killer != player) {
			if(playerTeam == killerTeam) sc*= -1;
			pManager.UpdatePlayerScore(killer, sc, 0, 0, desc);
		}
	}

	public virtual void AddScore(int killer, int killerTeam, int scoreToAdd, string desc) {
		if(team == killerTeam) scoreToAdd *= -1;
		
		pManager.UpdatePlayerScore(killer, scoreToAdd, 0, 0,desc);
	}

	public virtual void AddDeath(int player) {
		pManager.UpdatePlayerScore(player, 0, 0, 1, "");
	}

	public virtual void AddKill(int killer) {
		pManager.UpdatePlayerScore(killer, 0, 1, 0, "");
	}

	[RPC]
	public virtual void SwitchSeats(int seat, int playerSwitching){
		if(seats <= seat || players.ContainsKey(seat)) {
			return;	
		}
		int oldSeat = 0;
		foreach(int p in players.Keys) {
			if(players[p] == playerSwitching) {
				oldSeat = p;
				break;	
			}	
		}
		
		networkView.RPC("MovePlayer", RPCMode.AllBuffered, oldSeat, seat);
		
		PlayerData pData = pManager.LookupPlayerWithoutTeam(playerSwitching);
		if(Network.player != pData.player)
			networkView.RPC("InitSeat", pData.player, seat, oldSeat, playerSwitching);
		InitSeat(seat, oldSeat, playerSwitching);	
	}
	
	/// <summary>
	/// True only for an in-range seat that nobody occupies; seats at or beyond the seat count are
	/// never empty.
	/// </summary>
	public virtual bool IsSeatEmpty(int seat) {
		bool isEmpty = seats > seat;
		if(isEmpty) {
			isEmpty = players == null;
			if(!isEmpty) {
				isEmpty = !players.ContainsKey(seat);
			}
		}
		return isEmpty;
	}
	
	public virtual bool HasEmptySeats() {
		return (seats - players.Count > 0);
	}
	
	public virtual int FilledSeats() {
		return players.Count;
	}
	
	public virtual Camera GetThirdCam() {
		Camera thirdCam = (Camera)transform.Find("ThirdCam").GetComponent(typeof(Camera));
		return thirdCam;
	}

	/// <summary>
	/// Only seats 0 to 5 have camera paths; the pilot's camera sits directly under the ship and the
	/// others under their seat objects. Returns null when the path finds no object.
	/// </summary>
	public virtual Camera GetSeatCam(int seat) {
		String seatPath = null;
		Transform seatCam = null;
		Camera cam = null;
		switch(seat) {
			case 0:
				seatPath = "PilotCam";
				break;
			case 1:
				seatPath = "Seat1/SeatCam";
				break;
			case 2:
				seatPath = "Seat2/SeatCam";
				break;
			case 3:
				seatPath = "Seat3/SeatCam";
				break;
			case 4:
				seatPath = "Seat4/SeatCam";
				break;
			case 5:
				seatPath = "Seat5/SeatCam";	
				break;
		}
		seatCam = transform.Find(seatPath);
		if(seatCam) cam = (Camera)seatCam.GetComponent(typeof(Camera));
		return cam;
	}

	public virtual Transform GetSeatCamObject(int seat) {
		Transform seatCam = null;
		switch(seat) {
			case 0:
				seatCam = transform.Find("PilotCam");
				break;
			case 1:
				seatCam = transform.Find("Seat1/SeatCam");
				break;
			case 2:
				seatCam = transform.Find("Seat2/SeatCam");
				break;
			case 3:
				seatCam = transform.Find("Seat3/SeatCam");
				break;
			case 4:
				seatCam = transform.Find("Seat4/SeatCam");
				break;
			case 5:
				seatCam = transform.Find("Seat5/SeatCam");	
				break;
		}
		
		return seatCam;
	}

	/// <summary>
	/// Seat 0 maps to the ship itself, so the pilot's PlayerController lives on the ship root.
	/// </summary>
	public virtual Transform GetSeatObject(int seat) {
		Transform seatObject = null;
		switch(seat) {
			case 0:
				seatObject = transform;
				break;
			case 1:
				seatObject = transform.Find("Seat1");
				break;
			case 2:
				seatObject = transform.Find("Seat2");
				break;
			case 3:
				seatObject = transform.Find("Seat3");
				break;
			case 4:
				seatObject = transform.Find("Seat4");
				break;
			case 5:
				seatObject = transform.Find("Seat5");	
				break;
		}

		return seatObject;
	}

	[RPC]
	public virtual void InitSeat(int newSeat, int oldSeat, int player){
		if(!pManager) pManager = (PlayerManager)GameObject.Find("PlayerManager").GetComponent(typeof(PlayerManager));

		Transform seatObject = GetSeatObject(oldSeat);
		
		Transform seatCam = GetSeatCamObject(oldSeat);

		if(Network.isServer && pManager.GetLocalId() != player){} 
		else{
			if(mateCam) mateCam.ResetCurrentCamProperties();
			((Camera)seatCam.GetComponent(typeof(Camera))).enabled = false;
			((AudioListener)seatCam.GetComponent(typeof(AudioListener))).enabled = false;
			seatCam.Find("SpaceParticles").gameObject.SetActive(false);
			((PlayerController)seatObject.GetComponent(typeof(PlayerController))).enabled = false;
			
			Camera thirdCam = GetThirdCam();
			thirdCam.enabled = false;
			thirdCam.transform.Find("SpaceParticles").gameObject.SetActive(false);
		}
		seatObject = GetSeatObject(newSeat);
		seatCam = GetSeatCamObject(newSeat);

		if(Network.isServer) {
			((PlayerController)seatObject.GetComponent(typeof(PlayerController))).player = player;
			((PlayerController)seatObject.GetComponent(typeof(PlayerController))).SetWeaponOneArmed();
		}

		// Every client takes this branch, so on a client it must only run for that client's own
		// player.
		if(Network.isClient || 
		  (Network.isServer && pManager.GetLocalId() == player)) {
			((Camera)seatCam.GetComponent(typeof(Camera))).enabled = true;
			((AudioListener)seatCam.GetComponent(typeof(AudioListener))).enabled = true;
			seatCam.Find("SpaceParticles").gameObject.SetActive(true);
			((PlayerController)(seatObject.GetComponent(typeof(PlayerController)))).enabled = true;
			mySeat = newSeat;
			((UpdateShipState)transform.GetComponent(typeof(UpdateShipState))).SetOwnership();

			pManager.teamUI.hudWeapon.Activate();

			if(!hudCrew) hudCrew = pManager.teamUI.hudCrew;
			hudCrew.gameObject.SetActive(true);

			// The mate camera shows the other station: seat 1 when piloting, otherwise the pilot
			// seat. newSeat is reused here only after mySeat and the seat object have been set.
			if(mateCam) {
				mateCam.enabled = true;
				if(newSeat == 0) {
					newSeat = 1;
				}else {
					newSeat = 0;	
				}
				mateCam.SetCam(newSeat);
			}

			if(!escMenu) escMenu = (EscapeMenu)GameObject.Find("EscapeMenu").GetComponent(typeof(EscapeMenu));
			escMenu.myController = (PlayerController)seatObject.GetComponent(typeof(PlayerController));

			((PlayerController)(seatObject.GetComponent(typeof(PlayerController)))).TurnOnCrosshair();
			((CurrentData)GameObject.Find("CurrentData").GetComponent(typeof(CurrentData))).SetCurrentCam((Camera)seatCam.GetComponent(typeof(Camera)));
			((CurrentData)GameObject.Find("CurrentData").GetComponent(typeof(CurrentData))).seatCam = (Camera)seatCam.GetComponent(typeof(Camera));
			((MusicEngine)GameObject.Find("MusicEngine").GetComponent(typeof(MusicEngine))).currentPilot = (PilotControls)transform.GetComponent(typeof(PilotControls));
		}
	}
	
	public virtual int GetMySeat() {
		return mySeat;
	}
	
	/// <summary>
	/// Returns ships of the chosen classes from the cache's list for the given team, plus missiles
	/// of that team or of team 0 when requested. The team parameter hides the ship's own team
	/// field. A range of 0 means no distance limit.
	/// </summary>
	public virtual List<Transform> FindShipsWithinRange(int team, int range, 
	                                                        bool fighters, bool corvettes, bool frigates, bool capitals, 
	                                                     bool motherships,  bool missiles) {
		List<Transform> targets = new List<Transform>();
		List<Transform> ships = this.shipCache.GetShips(team);
		foreach(Transform ship in ships) {
			ShipInfo info = (ShipInfo)ship.GetComponent(typeof(ShipInfo));
			if((info.shipClass == ShipClass.FIGHTER && fighters != false) ||
			   (info.shipClass == ShipClass.CORVETTE && corvettes != false) ||
			   (info.shipClass == ShipClass.FRIGATE && frigates != false) ||
			   (info.shipClass == ShipClass.CAPITAL && capitals != false) ||
			   (info.shipClass == ShipClass.MOTHER && motherships != false)) {
				if(range == 0 || Vector3.Distance(ship.position, transform.position) <= range) {
					targets.Add (ship);
				}
			}
		}
		if(missiles) {
			GameObject[] missileObjects = GameObject.FindGameObjectsWithTag("Missile");
			foreach(GameObject missileObject in missileObjects) {
				if((ShipInfo)missileObject.GetComponent(typeof(ShipInfo))) {
					if(((ShipInfo)missileObject.GetComponent(typeof(ShipInfo))).team == team || ((ShipInfo)missileObject.GetComponent(typeof(ShipInfo))).team == 0) {
						if(range == 0 || Vector3.Distance(missileObject.transform.position, transform.position) <= range) {
							targets.Add (missileObject.transform);	
						}
					}
				}
			}	
		}
		return targets;
	}

	// Missiles (tagged "Missile") whose MissileControl targets this ship.
	public virtual List<Transform> GetFollowingMissiles() {
		List<Transform> following = new List<Transform>();
		GameObject[] missiles = GameObject.FindGameObjectsWithTag("Missile");
		foreach(GameObject missile in missiles) {
			MissileControl control = (MissileControl)missile.GetComponent(typeof(MissileControl));
			if(control && control.missileTarget == transform) {
				following.Add(missile.transform);
			}
		}
		return following;
	}

	[RPC]
	public virtual void SetShipTeam(int newTeam) {
		team = newTeam;	
	}

	[RPC]
	public virtual void ChangeShipColor(int team) {
		if(!textureStore) textureStore = (TextureStore)GameObject.Find("TextureStore").GetComponent(typeof(TextureStore));
		Material mat = null;
		Material matFleet = null;
		switch(team) {
			case 1:
				mat = textureStore.team1Mat;
				matFleet = textureStore.team1FleetMat;
				break;
			case 2:
				mat = textureStore.team2Mat;
				matFleet = textureStore.team2FleetMat;
				break;
			default:
				mat = textureStore.neutralMat;
				matFleet = textureStore.neutralMat;
				break;
		}
		
		MeshRenderer[] renderers = this.gameObject.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer rend in renderers) {
			if(rend.materials[0] && rend.materials[0].name.Contains("Spaceship_mat")) {
				rend.materials[0] = mat;
				rend.material = mat;
			}
			// This test runs after any hull replacement above, so it reads the name of the
			// material that was just assigned.
			if(rend.materials[0] && rend.materials[0].name.Contains("Fleet_")) {
				rend.materials[0] = matFleet;
				rend.material = matFleet;
			}
		}
	}
	
	/// <summary>
	/// Tints each WeakPoint child by team through a property block, which changes the color per
	/// renderer without editing the shared material. Team 2 gets the blue tone and team 1 the red
	/// one; ResetWeakPoints uses the opposite pairing. Each WeakPoint needs a MeshRenderer on the
	/// same object.
	/// </summary>
	public virtual void HighlightWeakPoints() {
		Color emissiveColor = new Color();
		switch(team) {
		case (2): emissiveColor = new Color(0.0f, 0.5f, 1f, 1f); break;
		case (1): emissiveColor = new Color(1f, 0.0f, 0.0f, 1f); break;
		default: emissiveColor = new Color(0.5f, 0.5f, 0.5f, 1f); break;
		}
		
		MaterialPropertyBlock mpb = new MaterialPropertyBlock();
		mpb.AddColor("_Color", emissiveColor);
		
		WeakPoint[] weakPoints = transform.GetComponentsInChildren<WeakPoint>();
		foreach(WeakPoint point in weakPoints) {
			MeshRenderer mesh = (MeshRenderer)point.transform.GetComponent(typeof(MeshRenderer));
			mesh.SetPropertyBlock(mpb);
		}
	}
	
	public virtual void ResetWeakPoints() {
		Color emissiveColor = new Color();
		switch(team) {
		case (1): emissiveColor = new Color(0.0f, 0.5f, 1f, 1f); break;
		case (2): emissiveColor = new Color(1f, 0.0f, 0.0f, 1f); break;
		default: emissiveColor = new Color(0.5f, 0.5f, 0.5f, 1f);break;
		}
		
		MaterialPropertyBlock mpb = new MaterialPropertyBlock();
		mpb.AddColor("_Color", emissiveColor);
		
		WeakPoint[] weakPoints = transform.GetComponentsInChildren<WeakPoint>();
		foreach(WeakPoint point in weakPoints) {
			MeshRenderer mesh = (MeshRenderer)point.transform.GetComponent(typeof(MeshRenderer));
			mesh.SetPropertyBlock(mpb);
		}
	}
	
	/// <summary>
	/// Scans the seat map's values, so the cost grows with crew size.
	/// </summary>
	public virtual bool IsPlayerOnShip(int id) {
		return players.ContainsValue(id);
	}

	[RPC]
	public virtual void InitShip(int newTeam, string playersList, int abilityIndex, int id){
		Start();
		shipId = id;
	
		// This local array hides the seat-map field for the rest of the method.
		int[] players = DataUtils.MakeIntArrayFromString(playersList); 

		team = newTeam;

		for(int i = 0; i < players.Length; i++) {
			if(players[i] != -1){
				AddPlayer(players[i], i);	
			}
		}

		ChangeShipColor(newTeam);
		
		if(shipClass == ShipClass.FIGHTER || shipClass == ShipClass.CORVETTE) {
			Transform trail = transform.Find("Trail");
			if(trail) pManager.teamUI.AddTrail(trail, newTeam);
			trail = transform.Find("Trail2");
			if(trail) pManager.teamUI.AddTrail(trail, newTeam);
		}
		
		myAbility = abilityIndex;
		String[] abilities = pManager.teamUI.abilities;
		if(abilityIndex >= 0 && abilityIndex < abilities.Length) {
			if(abilities[abilityIndex] == "Repairbots") {//We want to make sure it isn't automatic
				((Repairbots)GetComponent(typeof(Repairbots))).SetAsAbility();
				((PlayerController)GetComponent(typeof(PlayerController))).abilityScript = (Repairbots)GetComponent (typeof(Repairbots));
			}else{
				// The ability is added as a component by its type name from the team UI's ability
				// list, then handed to the pilot's controller.
				gameObject.AddComponent(abilities[abilityIndex]);
				((PlayerController)GetComponent(typeof(PlayerController))).abilityScript = (MonoBehaviour)GetComponent(abilities[abilityIndex]);
			}
			abilityName = abilities[abilityIndex];
		}
		
		if(Network.isServer) {
			foreach(Collider colliders in transform.root.GetComponentsInChildren(typeof(Collider))) {
				colliders.enabled = true;	
			}
		}
		
		foreach(int player in players) {
			if(player == pManager.GetLocalId()) {
				Screen.lockCursor = true;
				pManager.teamUI.SetAlive(true);
				pManager.SetAlive(true);
				pManager.mainCam.enabled = false;
				((AudioListener)pManager.mainCam.GetComponent(typeof(AudioListener))).enabled = false;
				pManager.teamUI.CloseWindow();
				myShip = true;
				pManager.teamUI.myShip = transform;
				pManager.teamUI.SetInQueue(false);	
				pManager.myShip = transform;
				
				pManager.teamUI.hudHP.gameObject.SetActive(true);
				hudHP = pManager.teamUI.hudHP;
				
				if(shipShield) {
					shipShield.hudHP = pManager.teamUI.hudHP;
					shipShield.myShip = true;
				}

				SetHUDHealth();
				pManager.teamUI.targetPanel.gameObject.SetActive(true);
			}
		}

		shipCache.CacheShip(transform.root, newTeam);
	}
}
