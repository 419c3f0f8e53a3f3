/*
 * Runs a two-team networked match as a state machine, building each round's map and tearing it
 * down again. FixedUpdate dispatches on a GameState that moves from waiting for players, to
 * warm-up, to game on, to round over. The server drives most transitions, sending each one to
 * clients by RPC and calling the same method locally. StartRound spawns two bases on opposite
 * sides of the z axis, then a central sector plus randomly placed ones. Each sector gets a
 * resource item, collector waypoints for both teams, and asteroids, dust clouds or a gravity well
 * that stay off those paths. When a base is lost or a team empties, RoundOver scores the round and
 * ResetRound destroys the networked objects, resets players and starts a fresh round.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class GameRules : MonoBehaviour {
	public Transform basePrefab;
	public Transform sectorPrefab;
	public Transform sensorPrefab;
	public Transform repairPrefab;
	public Transform hyperPrefab;
	/// <summary>
	/// One entry is picked at random for every sector that is not a gravity well, so the array must
	/// not be empty.
	/// </summary>
	public Transform[] resourceItems;
	public Transform[] asteroidPrefabs; // a few types sprinkeled in any asteroid sector
	public Transform[] rareAsteroidPrefabs; // rare types that don't show up that often
	/// <summary>
	/// Picked from instead of resourceItems when a sector rolls GRAV_WELL; must not be empty in
	/// that case.
	/// </summary>
	public Transform[] gravResourceItems;
	
	public float structureRadius = 700;
	/// <summary>
	/// Set by SpawnBase. Unity's overloaded null check makes a destroyed base compare equal to
	/// null, which CheckGameOver reads as that team losing.
	/// </summary>
	private Transform base1;
	private Transform base2;

	//gameplay settings:
	private int baseDistance = 15000; // distance out from center each base can be placed
	/// <summary>
	/// ChooseSectorLocation enforces this gap against every object tagged "Sector", not only
	/// against the bases.
	/// </summary>
	private int minSectorDistance = 7000; // min distance from base a sector can be
	private int minStructureDist = 1200; // min distance between structures
	private string team1Name = "Team 1";
	private string team2Name = "Team 2";
	private string winMessage = "Wins!";
	private string tieMessage = "Game Over";

	private float lastMessage; //last message sent about score
	private float waitingTime = 10; //wait this long between messages

	/// <summary>
	/// Used both for the warm-up countdown and for the pause before ResetRound when its wait flag
	/// is set.
	/// </summary>
	private float warmUpLength = 20; //wait 20 seconds to begin battle
	private float warmUpStart; // used to track warmup time

	private float waitTimer; // used to measure preround wait
	public int waitLength = 1; //seconds for preround wait
	private float resetWait = 10;

	public ParticleSystem dustCloud; // prefab for a dust cloud

	public Transform mainLight;

	public Notifications notes;
	public PlayerManager pManager;
	public ScoreUpdater scoreBoard;

	/// <summary>
	/// Total number of sectors, the central one included; read from PlayerPrefs "ServerSectors"
	/// with a default of 5.
	/// </summary>
	private int sectors;

	public string[] sectorNames;
	/// <summary>
	/// Indexes into sectorNames already handed out this round. ResetRound replaces the list so
	/// names can be reused in the next round.
	/// </summary>
	public System.Collections.Generic.List<int> chosenNames = new System.Collections.Generic.List<int>();

	/// <summary>
	/// WipeClientObjects activates this panel briefly, because FindGameObjectsWithTag only returns
	/// active objects; tagged objects under an inactive panel would otherwise be skipped.
	/// </summary>
	public GameObject targetPanel;
	
	//environmental odds, zero (0) to one (1);it should add up to one (1)
	//if not, you will be favored with a normal sector more than any other
	private float chanceAsteroid;
	private float chanceDustCloud;
	private float chanceGravWell;
	
	/// <summary>
	/// Built in Start to cover every layer except 8. GenerateCollectorPath uses it for its raycast.
	/// </summary>
	int layerMask;
	
	private GameState state;
	
	public BotMaster botMaster;

	public UILabel waitingLabel;
	public UILabel warmUpLabel;
	public Transform team1WinsUI;
	public Transform team2WinsUI;
	
	/// <summary>
	/// Seconds the win banner stays up before FixedUpdate calls HideWinner.
	/// </summary>
	private float winnerDisplayTime = 10;
	private bool displayWinner = false;
	private float displayWinnerStart;
	
	public ShipCache shipCache;
	
	/// <summary>
	/// Runs on every peer. Only the server starts a round; the layer setup and the chance values
	/// are applied everywhere.
	/// </summary>
	public virtual void Start()
	{
		if(Network.isServer)
		{
			StartCoroutine(StartRound());
			// Moves waitTimer back by waitLength. StartRound overwrites it with Time.time once it
			// runs.
			waitTimer = Time.time - waitLength;
		}
		
		layerMask = (1 << 8);
		// Inverting the single-bit mask gives a mask with every bit set except bit 8.
		layerMask = ~layerMask;
		
		// Each pair listed never collides on this peer. Unity's layer collision matrix is global,
		// so these settings hold for all physics in the scene.
		Physics.IgnoreLayerCollision(10, 11);
		Physics.IgnoreLayerCollision(0, 12);
		Physics.IgnoreLayerCollision(10, 12);
		Physics.IgnoreLayerCollision(12, 12);
		Physics.IgnoreLayerCollision(11, 8);
		
		Physics.IgnoreLayerCollision(10, 13);
		Physics.IgnoreLayerCollision(8, 13);
		Physics.IgnoreLayerCollision(12, 13);
		
		// StartRound reads these PlayerPrefs values again, so a changed server setting takes
		// effect on the next round.
		chanceAsteroid = PlayerPrefs.GetInt("ServerAsteroids", 25) / 100.0f;
		chanceDustCloud = PlayerPrefs.GetInt("ServerClouds", 25) / 100.0f;
		chanceGravWell = PlayerPrefs.GetInt("ServerGravWells", 25) / 100.0f;
		
		// Every peer starts out waiting. A client learns the server's real state through
		// OnConnectedToServer and RequestGameState.
		state = GameState.WAITING_FOR_PLAYERS;
	}

	public virtual void OnConnectedToServer()
	{
		// Asks the server for its current state so a late joiner's labels and state match the
		// server's.
		networkView.RPC("RequestGameState", RPCMode.Server);
	}
	
	[RPC]
	public virtual void RequestGameState(NetworkMessageInfo info)
	{
		// Runs on the server and answers only the sender. No reply is sent for WAITING_FOR_PLAYERS
		// or ROUND_OVER, so the client keeps its initial waiting state.
		Debug.Log("RequestGameState current state: " + state + " sender: " + info.sender);
		switch(state)
		{
			case GameState.WAITING_FOR_PLAYERS:
				break;
			case GameState.WARM_UP:
				// Sends the time already elapsed so the client's countdown lines up. For example,
				// if the server is 7 s into a 20 s warm-up, StartWarmUp(7) sets the client's
				// warmUpStart 7 s in the past and its label shows 13 seconds.
				networkView.RPC("StartWarmUp", info.sender, Time.time - warmUpStart);
				break;
			case GameState.GAME_ON:
				networkView.RPC("StartGameOn", info.sender);
				break;
		}
	}

	public virtual Transform GetBase(int team)
	{
		// Team numbers other than 1 or 2 return null, and so does a team whose base has been
		// destroyed.
		Transform result = null;
		switch(team)
		{
			case 1:
				result = base1;
				break;
			case 2:
				result = base2;
				break;
		}
		
		return result;
	}

	public virtual void OnNetworkLoadedLevel()
	{
		if(Network.isServer)
		{
			// The server also builds a round when a network level finishes loading.
			StartCoroutine(StartRound());
		}
	}

	[RPC]
	public virtual void StartPreRoundTimer(float timer)
	{
		waitTimer = timer;
	}

	/// <summary>
	/// Bases must be spawned first, because ChooseSectorLocation and GenerateCollectorPath read
	/// base1 and base2 for their positions.
	/// </summary>
	public virtual IEnumerator StartRound()
	{
		chanceAsteroid = PlayerPrefs.GetInt("ServerAsteroids", 25) / 100.0f;
		chanceDustCloud = PlayerPrefs.GetInt("ServerClouds", 25) / 100.0f;
		chanceGravWell = PlayerPrefs.GetInt("ServerGravWells", 25) / 100.0f;
		//for team 1
		SpawnBase(1);
		//and team 2
		SpawnBase(2);
		
		sectors = PlayerPrefs.GetInt("ServerSectors", 5);
		SpawnSectors(sectors);

		yield return new WaitForSeconds(0.1f); //wait for network to find sectors and bases
		
		// Both bases need their CollectorGenerator component, or this step throws.
		InitBaseCollectorGenerator(base1);
		InitBaseCollectorGenerator(base2);
		
		// Hands each team the capturable sector nearest its base as a starting sector.
		CaptureClosestSector(base1, 1);
		CaptureClosestSector(base2, 2);
		
		waitTimer = Time.time;
		// Only true when ResetRound set GAME_ON before calling this. After the first Start the
		// state is still waiting, so nothing is broadcast.
		if(state == GameState.GAME_ON)
			networkView.RPC("StartGameOn", RPCMode.All);
	}

	public virtual void CaptureClosestSector(Transform loc, int team)
	{
		GameObject[] sectors =
			GameObject.FindGameObjectsWithTag("Sector");
		
		SectorControl closest = null;
		// -1 marks that no candidate has been found yet, so the first capturable sector always
		// wins the comparison.
		float minDist = -1;
		
		foreach(GameObject sector in sectors)
		{
			// Every object tagged "Sector" must carry a SectorControl component, or the capturable
			// check throws.
			SectorControl tempSector = sector.GetComponent(typeof(SectorControl)) as SectorControl;
			if(tempSector.capturable)
			{
				float dist = Vector3.Distance(loc.position,
					sector.transform.position);
				if(dist < minDist || minDist == -1)
				{
					closest = tempSector;
					minDist = dist;
				}
			}
		}
		
		if(closest)
		{
			NetworkView network = closest.networkView;
			// The RPC is buffered, so players who join later also see the capture. The false flag
			// separates this capture from the base's own InitCapture(team, true) in SpawnBase.
			network.RPC("InitCapture", RPCMode.AllBuffered, team, false);
			
		}
		else
		{
			Debug.LogError("ERROR Capturing Closest Sector!!!!");
		}
	}
	
	public virtual void LetThereBeLight()
	{
		// Spawns one networked light at the origin with a random rotation.
		Transform lumos = Network.Instantiate(mainLight,new Vector3(0,0,0),DataUtils.RandomQuaternion(),0) as Transform;
	}

	//main sector object network now, but scatter of environmental objects
	[RPC]
	public virtual void LinkLooseEnvironmentObjects()
	{
		// Moves every object tagged "Environment" under the first object FindWithTag returns. With
		// several sectors, which one that is isn't fixed.
		GameObject sector = GameObject.FindWithTag("Sector");
		
		GameObject[] freeEnvironments = GameObject.FindGameObjectsWithTag("Environment");
		foreach(GameObject go in freeEnvironments)
		{
			go.transform.parent = sector.transform;
		}
	}

	public virtual void InitBaseCollectorGenerator(Transform @base)
	{
		CollectorGenerator gen = @base.GetComponent(typeof(CollectorGenerator)) as CollectorGenerator;
		gen.Init();
	}

	public virtual void SpawnSectors(int num)
	{
		// StartCoroutine runs SpawnSector until its first yield, so each sector is instantiated
		// before the next ChooseSectorLocation call. That lets the spacing check see the sectors
		// spawned earlier in this loop.
		StartCoroutine(SpawnSector(new Vector3(0,0,0),
					DataUtils.RandomQuaternion()));
		
		// Counts down as 2, 1, 0. The first extra sector is placed near base 2, the second near
		// base 1, and the rest anywhere. With num = 1 only the central sector is spawned.
		int team1oriented = 2;

		for(int i=0; i< num-1; i++)
		{
			Vector3 loc = ChooseSectorLocation(team1oriented);
			if(team1oriented > 0)
				team1oriented--;
			
			StartCoroutine(SpawnSector(loc,
						DataUtils.RandomQuaternion()));
		}
		
	}

	public virtual Vector3 ChooseSectorLocation(int team)
	{
		// Maps Random.value from 0..1 to -1..1 and scales it. For example, 0.75 gives 0.5 * 15000
		// = 7500.
		float x = (Random.value - .5f) * 2 * baseDistance;
		float y = (Random.value - .5f) * 2 * baseDistance;
		float z = (Random.value - .5f) * 2 * baseDistance;
		
		Vector3 spot = new Vector3(x, y, z);
		
		GameObject[] sectors =
			GameObject.FindGameObjectsWithTag("Sector");
		bool passed = true;
		
		foreach(GameObject sector in sectors)
		{
			float dist = Vector3.Distance(spot, sector.transform.position);
			if(dist < minSectorDistance)
			{
				passed = false;
				break;
			}
		}
		// Team 0 skips the base check. Team 2 must land within baseDistance of base2; any other
		// positive value is measured against base1.
		if(passed && team > 0)
		{
			Vector3 closeTo = new Vector3();
			if(team == 2)
			{
				closeTo = base2.position;
			}
			else
			{
				closeTo = base1.position;
			}
			
			float dist = Vector3.Distance(spot,closeTo);
			if(dist >= baseDistance)
			{
				passed = false;
			}
		}
		
		if(!passed)
			spot = ChooseSectorLocation(team);
		return spot;
	}

	public virtual IEnumerator SpawnSector(Vector3 loc, Quaternion rot)
	{
		Transform instantiatedSector =
			Network.Instantiate(sectorPrefab, loc, rot, 0)
				as Transform;
		
		string sectorName = ChooseSectorName();
		SectorType sectorType = SectorType.NORMAL;
		// The rolls cascade, so the later chances are conditional. With 25 each: asteroid 0.25,
		// dust cloud 0.75 × 0.25 = 0.1875, gravity well 0.75 × 0.75 × 0.25 ≈ 0.141, normal ≈
		// 0.422.
		float env = Random.value;
		if(env <= chanceAsteroid)
		{
			sectorType = SectorType.ASTEROID;
		}
		else
		{
			env = Random.value;
			if(env <= chanceDustCloud)
			{
				sectorType = SectorType.DUST_CLOUD;
			}
			else
			{
				env = Random.value;
				if(env <= chanceGravWell)
				{
					sectorType = SectorType.GRAV_WELL;
				}
			}
			//else leave it normal
		}
		
		Transform item = null;
		int itemIndex = 0;
		
		if(sectorType == SectorType.GRAV_WELL)
		{
			// Range with int bounds excludes the max, so every entry can be chosen.
			itemIndex = Random.Range(0, gravResourceItems.Length);
			item = gravResourceItems[itemIndex];
		}
		else
		{
			// Same range as the grav-well pick above.
			itemIndex = Random.Range(0, resourceItems.Length);
			item = resourceItems[itemIndex];
		}
		
		// The resource sits at the sector center. Adding it to SectorObjects.objects makes
		// SpawnAsteroid keep asteroids clear of it, using its localScale.x / 3 as its radius.
		Transform instantiatedResource =
			Network.Instantiate(item, loc, rot, 0)
				as Transform;
			
			instantiatedResource.parent = instantiatedSector;
			
			((SectorObjects)
				instantiatedSector.
				GetComponent(typeof(SectorObjects))).
				objects.Add(instantiatedResource);
		
		yield return new WaitForSeconds(0.1f);
		
		// Both teams' paths are generated before any asteroid is placed, because SpawnAsteroid
		// rejects spots that come too close to team1WayPoints or team2WayPoints.
		GenerateCollectorPath(base1, instantiatedSector, 1);
		GenerateCollectorPath(base2, instantiatedSector, 2);
		
		// Normal and dust-cloud sectors get a few asteroids (about 5–20), asteroid sectors many
		// (about 25–225), and gravity wells none.
		switch(sectorType)
		{
			case SectorType.NORMAL:
				GenerateAsteroidSector(instantiatedSector, true);
				break;
			case SectorType.ASTEROID:
				GenerateAsteroidSector(instantiatedSector, false);
				break;
			case SectorType.DUST_CLOUD:
				GenerateDustCloudSector(instantiatedSector);
				GenerateAsteroidSector(instantiatedSector, true);
				break;
			case SectorType.GRAV_WELL:
				GenerateGravWellSector(instantiatedSector);
				break;
			default:
				break;
		}
		
		// The enum is sent as an int over the RPC. The call is buffered, so late joiners get the
		// sector's name and type too.
		int sectorInt = (int)sectorType;
		
		instantiatedSector.transform.Find("SectorTrigger").
			networkView.RPC("SetSectorNameAndType",
				RPCMode.AllBuffered, 
					sectorName, sectorInt);

	}

	public virtual void GenerateCollectorPath(Transform @base, Transform sector, int team)
	{
		// Builds an ordered route: start, resource pickup, sidestep near the sector, base return,
		// then the final BASE waypoint.
		ArrayList path = new ArrayList();
		
		Vector3 start =
			@base.Find("CollectorBay/CollectorStart").position;
		
			Waypoint startWay = new Waypoint();
			startWay.location = start;
			startWay.type = WaypointType.NORMAL;
			path.Add(startWay);
		
		// Aimed from the collector start toward the sector center. The raycast takes the first hit
		// on any layer but 8, which may be something in front of the sector.
		Vector3 collectDirection =
			sector.position - start;
		collectDirection.Normalize();

		RaycastHit hit = new RaycastHit();
		
		
		if(Physics.Raycast(start, collectDirection,
			out hit, Mathf.Infinity, layerMask))
		{
		
			Vector3 contactPoint = hit.point;
			
			// Stops 50 units before the surface that was hit, back along the approach line.
			Vector3 collectLoc = contactPoint - collectDirection * 50;
			
			Waypoint collectWay = new Waypoint();
			collectWay.location = collectLoc;
			collectWay.type = WaypointType.RESOURCE;
			path.Add(collectWay);
			
			// A point 2200 units from the sector center, back toward the base along the same line,
			// then pushed 200 units sideways. The return leg therefore runs beside the approach
			// leg instead of on top of it.
			Vector3 avoidLoc =
				sector.position -
				collectDirection * 2200;
			
			Vector3 orthoganal = new Vector3();
			
			// With orthoganal starting as zero, Unity fills it in with some unit vector
			// perpendicular to collectDirection, so the sideways push is always 200 units.
			Vector3.OrthoNormalize(ref collectDirection, ref orthoganal);
			
			avoidLoc = avoidLoc + orthoganal * 200;
			
			Waypoint avoidWay = new Waypoint();
			avoidWay.location = avoidLoc;
			avoidWay.type = WaypointType.NORMAL;
			path.Add(avoidWay);
			
			Vector3 returnLoc =
				@base.Find("CollectorBay/CollectorReturn").position;
			
			Waypoint returnWay = new Waypoint();
			returnWay.location = returnLoc;
			returnWay.type = WaypointType.NORMAL;
			path.Add(returnWay);
			
			Vector3 finalLoc =
				@base.Find("CollectorBay/CollectorFinal").position;

			Waypoint finalWay = new Waypoint();
			finalWay.location = finalLoc;
			finalWay.type = WaypointType.BASE;
			path.Add(finalWay);
			
		}
		else
		{
			// When nothing is hit, the path holds only the start waypoint. It is still stored, and
			// SpawnAsteroid's path check then finds no segments to avoid.
			Debug.LogError("ERROR Generating Sector Waypoints!!!!");
		}
		
		((SectorWayPoints)
			sector.GetComponent(
				typeof(SectorWayPoints))).SetWaypoints(path, team);
		
	}

	public virtual void GenerateGravWellSector(Transform sector)
	{
		((SectorControl)sector.GetComponentInChildren(typeof(SectorControl))).gravWell = true;
	}

	public virtual void GenerateAsteroidSector(Transform sector, bool justafew)
	{
		int numAsteroids = 0;
		if(justafew == true)
		{
			// Random.value includes 1, so this gives 5 to 20. The larger branch gives 25 to 225.
			numAsteroids = (int)(Random.value * 15 + 5);
		}
		else
		{
			numAsteroids = (int)(Random.value * 200 + 25);
		}
		
		for(int i=0; i<numAsteroids; i++)
		{
			// The first placement that finds no room after 100 tries ends the loop, so fewer
			// asteroids than numAsteroids may spawn.
			if(!SpawnAsteroid(sector))
			{
				//if we fail, we've filled up the room
				return;
			}
		}
	}

	public virtual float ActualAsteroidRadius(Transform asteroid)
	{
		// Derives a radius from the x scale alone. For example, a scale of 300 gives a radius of
		// 100. It is used for new prefabs and for objects already placed.
		return asteroid.localScale.x / 3.0f;
	}

	public virtual bool DoesAsteroidCollideWithWaypoints(Vector3 pos, float prefabRadius, ArrayList waypoints)
	{
		bool collides = false;
		Waypoint current = null;
		//run throuth the waypoints and make sure the asteroid
		//isn't obstructing the path at all
		foreach(Waypoint way in waypoints)
		{
			if(current != null)
			{
				float distPathToAsteroid =
				DataUtils.DistPointToSegment(pos,
						way.location, current.location);
						
				// Needs 250 units of clearance beyond the asteroid's radius. A radius of 100 must
				// stay at least 350 from every segment.
				if(distPathToAsteroid < (prefabRadius + 250))
				{
					collides = true;
					break;
				}
			}
			current = way;
		}
			
		return collides;
	}

	public virtual bool SpawnAsteroid(Transform sector)
	{
		bool success = false;
		
		Transform asteroidItem = null;
		
		// RoundToInt gives 1 only when value × 20 falls between 0.5 and 1.5, that is value between
		// 0.025 and 0.075, so about 5% of asteroids are rare.
		if(Mathf.RoundToInt(Random.value * 20) == 1)
		{
			int itemIndex =
				Random.Range(0, rareAsteroidPrefabs.Length);
			asteroidItem = rareAsteroidPrefabs[itemIndex];
		}
		else
		{
			int itemIndex =
				Random.Range(0, asteroidPrefabs.Length);
			asteroidItem = asteroidPrefabs[itemIndex];
		}
		
		float prefabRadius = ActualAsteroidRadius(asteroidItem);
		
		int repTry = 0;
		
		bool foundSpot = false;
		
		Vector3 asteroidLoc = new Vector3();
		
		// Up to 100 random spots are tried before this asteroid is given up.
		while(!foundSpot && repTry < 100)
		{
		
			// Reads the SphereCollider's own radius without the transform's scale. Subtracting 300
			// keeps centers inside; for example, a radius of 2000 leaves a 1700-unit sphere.
			float radiusRoom =
				((SphereCollider)sector.
					Find("SectorTrigger").
					GetComponent(
						typeof(SphereCollider))).radius;
		
			asteroidLoc = Random.insideUnitSphere * (radiusRoom - 300);
			asteroidLoc = sector.position + asteroidLoc;
			
			bool localPassed = true;
			
			//compare with existing asteroids
			foreach(Transform obj in
				((SectorObjects)
					sector.
					GetComponent(
						typeof(SectorObjects))).
					objects)
			{
				float dist =
					Vector3.Distance(obj.position,
						asteroidLoc);
						
				// Two objects may not come closer than the sum of their radii, so asteroids and
				// the resource never overlap.
				float minDist = ActualAsteroidRadius(obj) + prefabRadius;
						
				if(dist < minDist)
				{
					localPassed = false;
					break;
				}
			}
			
			if(localPassed &&
				DoesAsteroidCollideWithWaypoints(asteroidLoc, prefabRadius,
					((SectorWayPoints)sector.
					GetComponent(
						typeof(SectorWayPoints))).
						team1WayPoints))
			{
				localPassed = false;
			}
			
			// A spot must also stay clear of the other team's path.
			if(localPassed &&
				DoesAsteroidCollideWithWaypoints(asteroidLoc, prefabRadius,
					((SectorWayPoints)sector.
					GetComponent(
						typeof(SectorWayPoints))).
						team2WayPoints))
			{
				localPassed = false;
			}
			if(localPassed == true)
			{
				foundSpot = true;
			}
			repTry++;
		}
		if(foundSpot)
		{
			Transform asteroid =
				Network.Instantiate(asteroidItem,
					asteroidLoc, DataUtils.RandomQuaternion(), 0)
					as Transform;
					
			// Parenting the asteroid to the sector lets DestroySectors remove it along with the
			// sector. Adding it to objects makes later asteroids avoid it.
			asteroid.parent = sector;
			
			((SectorObjects)
				sector.
				GetComponent(
					typeof(SectorObjects))).
					objects.Add(asteroid);
			
			success = true;
		}
		else
		{
			success = false;
		}

		return success;
	}

	public virtual void GenerateDustCloudSector(Transform sector)
	{

		// One cloud sits at the sector center and two more at random points on its edge.
		ParticleSystem cloud =
			Network.Instantiate(dustCloud, sector.position,
				DataUtils.RandomQuaternion(), 0)
				as ParticleSystem;
		cloud.transform.parent = sector;
		
		CreateEdgeDustCloud(sector);
		CreateEdgeDustCloud(sector);
	}

	public virtual void CreateEdgeDustCloud(Transform sector)
	{

		Vector3 spot =
			new Vector3(
				Random.value - .5f,
				Random.value - .5f,
				Random.value - .5f);
		
		// Normalizing gives a unit direction, so each edge cloud lands exactly 4000 units from the
		// sector center.
		spot.Normalize();
		
		//should be the radius * 2 as quick fix
		spot = spot * 4000;

		ParticleSystem cloud =
			Network.Instantiate(dustCloud, sector.position + spot,
				DataUtils.RandomQuaternion(), 0)
				as ParticleSystem;
		cloud.transform.parent = sector;

	}

	public virtual string ChooseSectorName()
	{
		string name = null;
		
		// Draws an index first. Any recursive retry below draws a fresh one.
		int index = Random.Range(0, sectorNames.Length);
		
		//if we fail to find a name, it will clog forever
		//be safe, and assume failure if trying to use a name more
		//than the quota
		if(chosenNames.Count >= sectorNames.Length)
		{
			// Once every name has been handed out, "Broken" is returned instead of retrying
			// forever.
			name = "Broken";
		}
		else if(chosenNames.Contains(index))
		{
			// A taken index triggers another random draw. For example, with 10 names and 9 used,
			// each draw succeeds 1 time in 10.
			name = ChooseSectorName();
		}
		else
		{
			chosenNames.Add(index);
			name = sectorNames[index];
		}

		return name;
	}

	[RPC]
	public virtual void DeclareWinner(int winningTeam)
	{
		// A team number of 0 is ignored entirely.
		if(winningTeam != 0)
		{
			Debug.Log("DeclareWinner");
			state = GameState.ROUND_OVER;
		
			Transform winLabel = null;
			Transform loseLabel = null;
		
			if(winningTeam == 1)
			{
				winLabel = team1WinsUI;
				loseLabel = team2WinsUI;
			}
			else
			{
				winLabel = team2WinsUI;
				loseLabel = team1WinsUI;
			}
			// Only the winner's panel is shown. Its Win or Loss sprite then depends on the local
			// player's team.
			winLabel.gameObject.SetActive(true);
			loseLabel.gameObject.SetActive(false);
			
			// The local player's team decides whether the banner shows a win or a loss.
			if(pManager.GetLocalTeam() == winningTeam)
			{
				(winLabel.Find("Win Sprite")).gameObject.SetActive(true);
				(winLabel.Find("Loss Sprite")).gameObject.SetActive(false);
			}
			else
			{
				(winLabel.Find("Win Sprite")).gameObject.SetActive(false);
				(winLabel.Find("Loss Sprite")).gameObject.SetActive(true);
			}
			
			displayWinner = true;
			displayWinnerStart = Time.time;
			
			((MusicEngine)GameObject.Find("MusicEngine").GetComponent(typeof(MusicEngine))).GameOver(winningTeam);
		}
	}
	
	public virtual void RoundOver(int winningTeam)
	{
		Debug.Log("RoundOver");
		networkView.RPC("DeclareWinner", RPCMode.Others, winningTeam);
		DeclareWinner(winningTeam);
		
		// StartWarmUp overrides the ROUND_OVER state that DeclareWinner just set. During the pause
		// the state is WARM_UP, or waiting if a team is now empty.
		networkView.RPC("StartWarmUp", RPCMode.Others, 0f);
		StartWarmUp(0);
		
		if(winningTeam == 1)
			pManager.team1Score += 1;
		else if(winningTeam == 2)
			pManager.team2Score += 1;
		
		// With a team empty, the reset goes back to waiting for players.
		GameState nextState = GameState.GAME_ON;
		if(!pManager.DoBothTeamsHavePlayers())
		{
			networkView.RPC("StartWaiting", RPCMode.Others);
			StartWaiting();
			nextState = GameState.WAITING_FOR_PLAYERS;
		}
		
		StartCoroutine(ResetRound(nextState, true));
	}

	public virtual void CheckGameOver()
	{
		if(Network.isServer)
		{
			// if they're gone, it's game over
			//and the other team automatically wins
			if(base1==null || base2 == null)
			{		
			
				int winningTeam = 1;
				if(base1 == null)
					winningTeam = 2;
				
				RoundOver(winningTeam);
				
			}
			else if(!pManager.DoBothTeamsHavePlayers())
			{
				int winningTeam = 1;
				// When both teams are empty, team 1 has no players and team 2 is declared the
				// winner.
				if(pManager.GetTeamCount(1) <= 0)
					winningTeam = 2;
				
				RoundOver(winningTeam);
				
			}
		}
	}

	public virtual void WaitingForPlayers()
	{
		if(Network.isServer)
		{
			// Once both teams have players, warm-up starts from zero on every peer.
			if(pManager.DoBothTeamsHavePlayers())
			{
				networkView.RPC("StartWarmUp", RPCMode.Others, 0f);
				StartWarmUp(0);
			}
		}
	}
	
	[RPC]
	public virtual void StartWaiting()
	{
		Debug.Log("StartWaiting");
		waitingLabel.gameObject.SetActive(true);
		warmUpLabel.gameObject.SetActive(false);
		state = GameState.WAITING_FOR_PLAYERS;
	}

	[RPC]
	public virtual void StartWarmUp(float startOffset)
	{
		Debug.Log("StartWarmUp");
		// A positive offset moves the start into the past, so joiners resume an ongoing countdown.
		warmUpStart = Time.time - startOffset;
		waitingLabel.gameObject.SetActive(false);
		warmUpLabel.gameObject.SetActive(true);
		
		state = GameState.WARM_UP;
	}

	[RPC]
	public virtual void StartGameOn()
	{
		Debug.Log("StartGameOn");
		waitingLabel.gameObject.SetActive(false);
		warmUpLabel.gameObject.SetActive(false);
		state = GameState.GAME_ON;
		
		//Reset & start music
		((MusicEngine)GameObject.Find("MusicEngine").GetComponent(typeof(MusicEngine))).gameOver = false;
	}

	public virtual void WarmUpMessage()
	{
		// Updates the label on every peer. For example, 7.6 s elapsed rounds to 8 and shows "12
		// seconds".
		warmUpLabel.text = "Battle will begin in " +
			(warmUpLength -
				Mathf.RoundToInt(Time.time - warmUpStart)) + " seconds";
		
		if(Network.isServer)
		{
			if(Time.time - warmUpStart > warmUpLength)
			{
				networkView.RPC("StartGameOn", 
					RPCMode.Others);
				StartGameOn();
				
				// Starts a round without the wait. ResetRound sets ROUND_OVER before its first
				// yield, so the map built during warm-up is replaced and GAME_ON resumes one frame
				// later.
				StartCoroutine(ResetRound(GameState.GAME_ON, false));
			}
			// Checked after the timer, so a team emptying on the same tick sends everyone back to
			// waiting.
			if(!pManager.DoBothTeamsHavePlayers())
			{
				networkView.RPC("StartWaiting", RPCMode.Others);
				StartWaiting();
			}
		}
	}

	public virtual void FixedUpdate()
	{
		switch(state)
		{
				case GameState.WAITING_FOR_PLAYERS:
					WaitingForPlayers();
					break;
				case GameState.WARM_UP:
					WarmUpMessage();
					break;
				case GameState.GAME_ON:
					CheckGameOver();
					break;
				case GameState.ROUND_OVER:
					break;
		}
		// The banner timer runs in every state, so HideWinner fires winnerDisplayTime seconds
		// after DeclareWinner whatever the state is by then.
		if(displayWinner &&
			Time.time - displayWinnerStart > winnerDisplayTime)
		{
			HideWinner();
		}
	}

	public virtual void HideWinner()
	{
		Debug.Log("HideWinner");
		displayWinner = false;
		team1WinsUI.gameObject.SetActive(false);
		team2WinsUI.gameObject.SetActive(false);
	}
	
	public virtual IEnumerator ResetRound(GameState nextState, bool wait)
	{
		
		if(wait)
			yield return new WaitForSeconds(warmUpLength);
		
		//so the sector being destroyed doesn't null out reference to spectator camera
		//before spectator camera can defer back to a normal camera
		networkView.RPC("UnhookSpecCameras", RPCMode.All);
		
		// In ROUND_OVER, FixedUpdate runs no checks, so the objects destroyed below are not read
		// as a lost base or an empty team.
		state = GameState.ROUND_OVER;
		
		DestroySectors();
		
		//remove ship information for bots at round end
		GameObject[] ships = GameObject.FindGameObjectsWithTag("Ship");
		foreach(GameObject ship in ships)
		{
			NetworkView shipNetwork = ship.GetComponent(typeof(NetworkView)) as NetworkView;
			// Removing buffered RPCs first keeps late joiners from receiving calls meant for
			// destroyed ships.
			Network.RemoveRPCs(shipNetwork.viewID);
			Network.Destroy(shipNetwork.viewID);
		}
		
		//do it again to make sure no lingering ship references exist after round end
		networkView.RPC("ClearShipCache", RPCMode.All);
		
		//all ships gone, commence respawning bots
		botMaster.WaitAndSpawnAllBots();
		
		DestroyLights();
		
		WipeObjects("Missile");
		WipeObjects("Bullet");
		WipeObjects("Rocket");
		WipeObjects("Mine");
		networkView.RPC("WipeClientObjects", RPCMode.OthersBuffered, "Environment");
		
		NetworkView pManNetwork = pManager.GetComponent(typeof(NetworkView)) as NetworkView;
		foreach(PlayerData player in pManager.GetAllPlayers())
		{
			// Bots are skipped. Remote humans are reset by RPC, and the host's own player is reset
			// directly.
			if(!player.bot && Network.player != player.player)
			{
				pManNetwork.RPC("ResetPlayer", player.player);
			}
			else if(!player.bot && Network.player == player.player)
			{
				pManager.ResetPlayer();
			}
		}
		
		//reset !both! scoreboards
		pManNetwork.RPC("ResetPlayerScores", RPCMode.AllBuffered);
		
		networkView.RPC("WipeClientObjects", RPCMode.All, "TempHUD");
		
		//the old sectors go at the end of this frame: spawn the new ones the next
		yield return null;
		
		state = nextState;
		
		//reset UIs
		pManager.teamUI.networkView.RPC("ResetPendingShips", RPCMode.All);
		
		if(state == GameState.GAME_ON)
		{
			notes.SendEveryoneNotification("Capture sectors to collect resources!");
			notes.SendEveryoneNotification("Destroy the enemy Flagship!");
		}
		
		// Cleared before StartRound so the new sectors can draw from every name again.
		chosenNames = new System.Collections.Generic.List<int>();
		
		// The new round is built with nextState already set, which lets StartRound broadcast
		// StartGameOn.
		StartCoroutine(StartRound());
		
		networkView.RPC("ResetSpecCameras", RPCMode.All);
	}

	//this is a fix for occasional bug involving change of level reset / reconnect join
	[RPC]
	public virtual void ClearShipCache()
	{
		shipCache.Clear();
	}

	//a fix for when having a spectator camera on a client's game
	//who is the caller of the round to be restarted
	[RPC]
	public virtual void UnhookSpecCameras()
	{
		GameObject[] cameras = GameObject.FindGameObjectsWithTag("MainCamera");
		foreach(GameObject cam in cameras)
		{
			cam.transform.parent = null;
			if(cam.GetComponent(typeof(SpectatorCamera)) != null)
				((SpectatorCamera)cam.GetComponent(typeof(SpectatorCamera))).ResetSector();
		}
	}

	//a fix for when having a spectator camera on a client's game
	//who is the caller of the round to be restarted
	[RPC]
	public virtual void ResetSpecCameras()
	{
		GameObject[] cameras = GameObject.FindGameObjectsWithTag("MainCamera");
		foreach(GameObject cam in cameras)
		{
			((SpectatorCamera)cam.GetComponent(typeof(SpectatorCamera))).Reset();
		}
	}

	public virtual void DestroyLights()
	{
		
		Light[] lightList = GameObject.FindObjectsOfType(
			typeof(Light)) as Light[];
			
		if(lightList != null)
		{
		
		foreach(Light light in lightList)
		{
			//trying to avoid a destroy when not a network component
			//protecting --other-- client from crashing thanks to this exception
			NetworkView lightNetwork = light.transform.
				GetComponent(typeof(NetworkView)) as NetworkView;
			// Only lights with a NetworkView, such as instances of mainLight, are destroyed.
			// Purely local lights stay.
			if(lightNetwork)
			{
				Network.RemoveRPCs(lightNetwork.viewID);
				Network.Destroy(lightNetwork.viewID);
			}
		}
		}
	}

	public virtual void DestroySectors()
	{
		GameObject[] sectors = GameObject.FindGameObjectsWithTag("Sector");
		foreach(GameObject found in sectors)
		{
			GameObject sector = found;
			// A tagged SectorTrigger child resolves to its sector root, so the whole sector with
			// its asteroids and clouds is destroyed.
			if(sector.transform.parent != null)
				sector = sector.transform.parent.gameObject;
			NetworkView sectorNetwork =
				sector.GetComponent(
					typeof(NetworkView)) as NetworkView;
			
			// Roots carrying ShipInfo are bases, whose own SectorTrigger is tagged too. Those are
			// left out of the sector teardown.
			if(sector.GetComponent(typeof(ShipInfo)) == null)
			{
				//for some reason, some dust clouds are popping up
				//and surviving the round restart. new patch should
				//finally allow them to die off.
				ParticleSystem[] emitters = sector.GetComponentsInChildren<ParticleSystem>();
				
				foreach(ParticleSystem emitter in emitters)
				{
					emitter.Clear();
				}
				
				Network.RemoveRPCs(sectorNetwork.viewID);
				Network.Destroy(sectorNetwork.viewID);
			}
		}
	}

	[RPC]
	public virtual void WipeClientObjects(string tag)
	{
		// Remembers whether the panel was active, so it can be restored after its children have
		// been found.
		bool isActive = targetPanel.activeInHierarchy;
		targetPanel.SetActive(true);
		GameObject[] objects = GameObject.FindGameObjectsWithTag(tag);
		foreach(GameObject obj in objects)
		{			
			if(obj.GetComponent(typeof(ParticleSystem)) != null)
				((ParticleSystem)obj.GetComponent(typeof(ParticleSystem))).Clear();
			
			// Destroys the object only on this peer. Clients get this through an RPC.
			GameObject.Destroy(obj);
		}
		targetPanel.SetActive(isActive);
	}

	public virtual void WipeObjects(string tag)
	{
		GameObject[] objects = GameObject.FindGameObjectsWithTag(tag);
		foreach(GameObject obj in objects)
		{
			NetworkView objNetwork =
				obj.GetComponent(typeof(NetworkView)) as NetworkView;
			
			// Every object found must carry a NetworkView, or this line throws.
			Network.RemoveRPCs(objNetwork.viewID);
			Network.Destroy(objNetwork.viewID);
		}
	}

	public virtual void SpawnBase(int team)
	{
		// This object's own transform is moved to each base spot, so it ends up at the last base
		// spawned.
		Transform loc = transform;
		
		switch(team)
		{
			case 1:
				Vector3 spot1 = loc.position;
				// Only z changes, so both bases keep this object's x and y.
				spot1.z = baseDistance;
				loc.position = spot1;
				
				break;
			case 2:
				Vector3 spot2 = loc.position;
				spot2.z = baseDistance*-1;
				loc.position = spot2;
				break;
			default:
				//nothing
				break;
		}
		
		Transform result = Network.Instantiate(basePrefab, loc.position, loc.rotation, 0) as Transform;
		
		// Team 1 is turned half a turn about world up. SpawnStructure applies the same turn to
		// that team's structures.
		if(team == 1)
			result.RotateAround(result.position, Vector3.up, 180);
		
		ShipInfo result_info = result.GetComponent(typeof(ShipInfo)) as ShipInfo;
		result_info.team = team;
		
		ShipQueue result_queue = result.GetComponent(typeof(ShipQueue)) as ShipQueue;
		result_queue.teamUI = GameObject.Find("TeamUI").GetComponent(typeof(TeamUI)) as TeamUI;
		result_queue.rules = this;
		
		NetworkView result_view = result.GetComponent(typeof(NetworkView)) as NetworkView;
		// Buffered, so clients joining later still get the team and color.
		result_view.RPC("SetShipTeam", RPCMode.AllBuffered, team);
		result_view.RPC("ChangeShipColor", RPCMode.AllBuffered, team);
		
		switch(team)
		{
			case 1:
				base1 = result;
				break;
			case 2:
				base2 = result;
				break;
			default:
				//nothing
				break;
		}
		
		Transform structures = result.Find("Structures");
		
		// Rotate defaults to local space, so the "Structures" child spins a random angle about its
		// own z axis. That moves where the three structures appear around the base.
		structures.Rotate(Vector3.forward * Random.value * 360);
		
		Transform[] structurePos = new Transform[3];
		
		int index = 0;
		// Child transforms are stored in hierarchy order. Slots 0, 1 and 2 become the sensor,
		// repair and hyper positions.
		foreach(Transform pos in structures)
		{
			structurePos[index] = pos;
			index++;
		}
		
		SpawnStructure(result, sensorPrefab, team, structurePos[0].position);
		SpawnStructure(result, repairPrefab, team, structurePos[1].position);
		SpawnStructure(result, hyperPrefab, team, structurePos[2].position);
			
		
		SectorControl result_sector = 
				(result.Find("SectorTrigger").GetComponent(typeof(SectorControl))) as SectorControl;
		
		TurretSpawner[] turrets = result.GetComponentsInChildren<TurretSpawner>();
		
		foreach(TurretSpawner turret in turrets)
		{
			// Each turret is spawned for this team and bound to the base's own SectorControl.
			turret.SpawnTurret(team, result_sector);
		}
		
		NetworkView sectorNet =
			(result.Find("SectorTrigger").
				GetComponent(typeof(NetworkView))) as NetworkView;
		
		// The true flag marks this as the base's own sector capture, unlike CaptureClosestSector's
		// false.
		sectorNet.RPC("InitCapture", RPCMode.AllBuffered, team, true);
	}

	public virtual void SpawnStructure(Transform @base, Transform structure, int team, Vector3 loc)
	{
		// Spawned with no rotation before the team 1 half turn, matching the base's orientation
		// rule.
		Transform result = Network.Instantiate(structure, loc, Quaternion.identity, 0) as Transform;
		
		if(team == 1)
			result.RotateAround(result.position, Vector3.up, 180);
		
		ShipInfo result_info = result.GetComponent(typeof(ShipInfo)) as ShipInfo;
		result_info.team = team;

		((PilotControls)
			result.
				GetComponent(
					typeof(PilotControls))).currentSector =
						((SectorControl)
							@base.Find("SectorTrigger").
								GetComponent(
									typeof(
										SectorControl)));

		NetworkView result_view = result.GetComponent(typeof(NetworkView)) as NetworkView;
		result_view.RPC("SetShipTeam", RPCMode.AllBuffered, team);
		result_view.RPC("ChangeShipColor", RPCMode.AllBuffered, team);
		
	}

	public virtual void Main()
	{
	}
}
