/*
 * Manages on-screen target markers for ships: the local player's own lock (myData) and markers for
 * crewmates' targets or sensor reveals (otherTargets). Each frame Update checks line of sight to
 * the lock, handles the SelectTarget key and removes dead entries. It then projects every marker
 * and its weak point markers into panel coordinates through UpdateData and polls for ships that
 * have started hypering. SelectTarget picks a ship by a forward raycast or, failing that, by a
 * cone search, builds the marker with CreateInfo and tells the other human crew members. Those
 * crew members receive it through the SetOtherTarget RPC.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TargetInfo : MonoBehaviour
{
	/// <summary>
	/// Keyed by the id of the crewmate who chose the target, or by negative keys -1, -2, … for
	/// markers created in bulk.
	/// </summary>
	public Dictionary<int, TargetData> otherTargets;
	public Texture targetTexture;
	public GameObject dataPrefab;
	public GameObject weakpointPrefab;
	public TargetData myData;
	public UIPanel targetPanel;
	
	/// <summary>
	/// Half-angle in degrees of the cone used by the fallback search in SelectTarget.
	/// </summary>
	private int searchAngle;
	/// <summary>
	/// Seconds that must pass since lastSearch before another cone search runs or a select or fail
	/// sound plays.
	/// </summary>
	private int searchDelay;
	private float lastSearch;
	/// <summary>
	/// Seconds that must pass since lastPoll before Update checks targets for hypering.
	/// </summary>
	private int pollInterval;
	private float lastPoll;
	
	public SectorControl mySector;
	/// <summary>
	/// Set in Start so that ray and line casts hit every layer except layer 8.
	/// </summary>
	private int layerMask;
	public CurrentData currentData;
	public TeamUI teamUI;
	public PlayerManager pManager;
	
	public AudioSource targetAudio;
	public AudioSource targetFailAudio;
	
	/// <summary>
	/// Defaults: a 10-degree search cone and 1-second search and poll intervals.
	/// </summary>
	public TargetInfo()
	{
		otherTargets = new Dictionary<int, TargetData>();
		searchAngle = 10;
	 	searchDelay = 1;
		pollInterval = 1;
	}
	
	public void Start () 
	{
		lastSearch = Time.time;
		lastPoll = Time.time;
		// 1 << 8 selects only layer 8; the next line inverts it to exclude that layer.
		layerMask = 1 << 8;
        layerMask = ~layerMask;
        // GetComponent is called on the result, so Start throws if no object named CurrentData
        // exists.
        currentData = (CurrentData) GameObject.Find("CurrentData").GetComponent(typeof(CurrentData));
        
        // Both sources use the saved "Sound" preference, defaulting to full volume.
        targetAudio.volume = PlayerPrefs.GetFloat("Sound",1);
        targetFailAudio.volume = PlayerPrefs.GetFloat("Sound",1);
	}
	
	/// <summary>
	/// Places a marker and its weak point markers on the panel for the given camera. Centred screen
	/// x is divided by width, doubled and scaled by the aspect ratio, and y by height and doubled.
	/// So x spans -aspect to aspect and y spans -1 to 1. At 1920x1080, a point at screen (1440,
	/// 810) gives x = 480/1920*2*1.78 ≈ 0.89 and y = 270/1080*2 = 0.5.
	/// </summary>
	public void UpdateData(Camera playerCam, TargetData data)
	{
		Vector3 rel = data.target.position - playerCam.transform.position;
		Vector3 fwd = playerCam.transform.TransformDirection(Vector3.forward);
		float dot = Vector3.Dot(fwd, rel);
		Vector3 screenPos;
		Vector3 pos;
		
		// A positive dot product means the target is in front of the camera, because
		// WorldToScreenPoint also returns positions for points behind it.
		if(dot > 0)
		{
			screenPos = playerCam.WorldToScreenPoint(data.target.position);
			
			// Transform from 0 to width into -width/2 to width/2
			screenPos.x -= (playerCam.GetScreenWidth() / 2);
			screenPos.y -= (playerCam.GetScreenHeight() / 2);
			
			float newX = ((screenPos.x / (playerCam.GetScreenWidth())) * 2.0f) * 
				((playerCam.GetScreenWidth()) / (playerCam.GetScreenHeight()));
			pos = data.transform.position;
			pos.x = newX;
			data.transform.position = pos;
				
			float newY = (screenPos.y / (playerCam.GetScreenHeight())) * 2;
			pos = data.transform.position;
			pos.y = newY;
			data.transform.position = pos;
				
			// Truncated toward zero, so 152.7 m shows as "152 m".
			int dist = (int)rel.magnitude;
			data.distance.text = (dist) + " m";
			
			// Requires a ShipInfo on the target; its 0–100 percentages become 0–1 slider values.
			ShipInfo shipInfo = (ShipInfo)data.target.GetComponent(typeof(ShipInfo));
			data.shields.sliderValue = shipInfo.GetShieldPercent()/100f;
			data.hull.sliderValue = shipInfo.GetHealthPercent()/100f;
		}
		else
		{
			// Behind the camera the marker is moved far outside the panel range, about 6827 by
			// 2160 at 1920x1080. Distance and bars keep their last values.
			pos = data.transform.position;
			pos.x = playerCam.GetScreenWidth() * 2.0f * 
				playerCam.GetScreenWidth() / playerCam.GetScreenHeight();
			data.transform.position = pos;
			pos = data.transform.position;
			pos.y = playerCam.GetScreenHeight() * 2;
			data.transform.position = pos;
		}
		
		if(data.weakPoints != null)
		{
			for(int i = 0; i < data.weakPoints.Length; i++)
			{
				rel = data.weakPoints[i].weakPoint.transform.position - playerCam.transform.position;
				dot = Vector3.Dot(fwd, rel);
				
				if(dot > 0)
				{
					screenPos = playerCam.WorldToScreenPoint(data.weakPoints[i].weakPoint.transform.position);
					
					// Transform from 0 to width into -width/2 to width/2
					screenPos.x -= (playerCam.GetScreenWidth() / 2);
					screenPos.y -= (playerCam.GetScreenHeight() / 2);
					
					float newX = ((screenPos.x / (playerCam.GetScreenWidth())) * 2.0f) * 
						((playerCam.GetScreenWidth()) / (playerCam.GetScreenHeight()));
					pos = data.weakPoints[i].transform.position;
					pos.x = newX;
					data.weakPoints[i].transform.position = pos;
						
					float newY = (screenPos.y / (playerCam.GetScreenHeight())) * 2;
					pos = data.weakPoints[i].transform.position;
					pos.y = newY;
					data.weakPoints[i].transform.position = pos;
						
					// Weak point markers scale with inverse distance: 500 / 250 m gives 2, and 500
					// / 1000 m gives 0.5.
					float distFloat = Vector3.Distance(
						playerCam.transform.position, 
						data.weakPoints[i].weakPoint.transform.position);
					data.weakPoints[i].transform.localScale = new Vector3(500/distFloat, 500/distFloat, 500/distFloat);
				}
				else
				{
					// Parked off screen like the main marker.
					pos = data.weakPoints[i].transform.position;
					pos.x = playerCam.GetScreenWidth() * 2.0f * 
						playerCam.GetScreenWidth() / playerCam.GetScreenHeight();
					pos.y = playerCam.GetScreenHeight() * 2;
					data.weakPoints[i].transform.position = pos;
				}
			}
		}
	}
	
	/// <summary>
	/// Destroys the own lock, telling the crew, and every other marker, then starts a fresh
	/// dictionary so no destroyed entries remain.
	/// </summary>
	public void ResetAll()
	{
		mySector = null;
		
		RemoveMyTarget();
		
		foreach(TargetData dataEntry in otherTargets.Values)
		{
			DestroyTargetData(dataEntry);
		}
		
		otherTargets =  new Dictionary<int, TargetData>();
	}
	
	public void Update () 
	{		
		// The occlusion check runs first so a blocked lock is dropped in the same frame as any
		// reselection.
		PollTargetForOcclusion();
		
		if(teamUI.PlayerAlive() && cInput.GetKeyDown("SelectTarget") && mySector != null)
		{
			// The old lock is removed before searching, so a press clears the lock even when
			// nothing new is found.
			RemoveMyTarget();
			SelectTarget();
		}
		
		Camera currentCam = currentData.GetCurrentCam();
		if(currentCam != null && currentCam.enabled)
		{
			// Destroyed markers compare equal to null under Unity's equality. They are collected
			// first because removing from a dictionary while enumerating it throws.
			List<int> keyList = new List<int>();
			foreach(int key in otherTargets.Keys)
			{
				if(otherTargets[key] == null)
				{
					keyList.Add(key); 
				}
			}
			
			foreach(int key in keyList)
			{
				otherTargets.Remove(key);
			}
			
			// Stale entries are destroyed here but stay in the dictionary until a later frame's
			// pruning finds them null.
			foreach(TargetData dataEntry in otherTargets.Values)
			{
				TargetData data = dataEntry;
				if(data != null && data.target != null && !data.deleteMe)
				{
					UpdateData(currentCam, data);
				}
				else
				{
					DestroyTargetData(data);
				}
			}
			
			// The own marker is a destroyed object comparing null once RemoveMyTarget's Destroy
			// takes effect, so it is only updated while valid.
			if(myData != null && myData.target != null)
			{
				UpdateData(currentCam, myData);
			}
			else if(myData != null)
			{
				RemoveMyTarget();
			}
			
			if(Time.time - lastPoll > pollInterval)
			{
				PollTargetsForHypering();
			}
		}
	}	
	
	/// <summary>
	/// Drops the own lock and any other marker whose ship is hypering; each target needs a
	/// PilotControls component.
	/// </summary>
	public void PollTargetsForHypering()
	{
		if(myData != null && myData.target != null )
		{
			PilotControls pilotControls = 
				(PilotControls) myData.target.GetComponent(typeof(PilotControls));
			if(pilotControls.hypering)
			{
				RemoveMyTarget();
			}
		}
				
		foreach(TargetData dataEntry in otherTargets.Values)
		{
			TargetData data = dataEntry;
			if(data.target != null)
			{
				PilotControls pilotControls = 
					(PilotControls) data.target.GetComponent(typeof(PilotControls));
				if(pilotControls.hypering)
				{
					DestroyTargetData(data);
				}
			}
		}
	}
	
	/// <summary>
	/// Destroys the own marker and its weak point markers. If the local ship exists, it then tells
	/// its other crew members to drop this player's entry.
	/// </summary>
	public void RemoveMyTarget()
	{
		if(myData != null)
		{
			if(myData.weakPoints != null)
			{
				for(int i = 0; i < myData.weakPoints.Length; i++)
				{
					Destroy(myData.weakPoints[i].gameObject);
				}
			}
			
			Destroy(myData.gameObject);
		
			if(teamUI.myShip != null)
			{
				RemoveOtherTargetInfo(teamUI.GetLocalId(), 
					(ShipInfo)teamUI.myShip.GetComponent(typeof(ShipInfo)));
			}
		}
	}
	
	public void PollTargetForOcclusion()
	{
		Camera seatCam = currentData.seatCam;
		if(seatCam != null && myData != null && myData.target != null)
		{
		    RaycastHit hit = new RaycastHit();
			// Casts from the seat camera to the locked ship. The lock is lost only if the first
			// thing hit belongs neither to the viewer's ship nor to the target.
			if (Physics.Linecast (seatCam.transform.position, myData.target.position, out hit, layerMask)) 
			{
		       	Transform hitRoot = hit.transform.root;
		       	// A hit on a rocket, missile, mine or bullet never breaks the lock.
		       	if(hitRoot != seatCam.transform.root && 
		       		hitRoot != myData.target &&
		       		hitRoot.tag != "Rocket" && 
		       		hitRoot.tag != "Missile" &&
		       		hitRoot.tag != "Mine" && 
		       		hitRoot.tag != "Bullet")
		       	{
		       		RemoveMyTarget();
		       	}
		    }
		}
	}
	
	public void SelectTarget()
	{
		Transform trans = null;
		Camera seatCam = currentData.seatCam;
		bool raySearch = false;
		int team = teamUI.GetLocalTeam();
		
		// Dust clouds and enemy sensor jamming block locking on every press; no search is made,
		// and the fail sound plays at most once per searchDelay.
		if(mySector.type == SectorType.DUST_CLOUD ||
			(mySector != null && mySector.sensorJamTeam1.Count > 0 && team == 1) ||
			(mySector != null && mySector.sensorJamTeam2.Count > 0 && team == 2))
		{
			if(Time.time - lastSearch >= searchDelay)
				DataUtils.PlayClipAt(targetFailAudio.clip, seatCam.transform.position, 0);
			return;
		}
		else if(Time.time - lastSearch >= searchDelay)
		{
			// The lock sound shares the searchDelay throttle with the fail sound.
			DataUtils.PlayClipAt(targetAudio.clip, seatCam.transform.position, 0);			
		}
		
		Vector3 fwd = seatCam.transform.TransformDirection(Vector3.forward);
		
		RaycastHit hit = new RaycastHit();
		
		// The first choice is the ship directly under the camera's forward ray, judged by the root
		// of whatever is hit first.
		if (Physics.Raycast (seatCam.transform.position, fwd, out hit, Mathf.Infinity, layerMask)) 
        {
        	Transform hitObject = hit.transform.root;
        	ShipInfo shipInfo = (ShipInfo) hitObject.GetComponent(typeof(ShipInfo));
        	PilotControls pilotControls = (PilotControls) hitObject.GetComponent(typeof(PilotControls));
        	
        	// Accepts only a ship in the viewer's sector that has a ShipInfo, is not hypering, is
        	// outside a dust cloud, is not cloaked and is not the viewer's own ship.
        	if(hitObject != null && shipInfo != null && !pilotControls.hypering && 
        	pilotControls.currentSector == mySector && pilotControls.currentSector.type != SectorType.DUST_CLOUD)
        	{
        		if(!hitObject.GetComponent(typeof(Cloaking)) ||
        		   !((Cloaking)hitObject.GetComponent(typeof(Cloaking))).GetCloaking())
        		{
		        	if(hitObject != teamUI.myShip)
		        	{
       					trans = hitObject.transform;
             			raySearch = true;
             		}
             		
	             }
             }
	     }
	
		// The cone search runs only if the ray found nothing and searchDelay has passed.
		// lastSearch is reset only here, so a successful ray lock leaves the timer untouched.
		if(!raySearch && 
			(Time.time - lastSearch >= searchDelay))
		{
			GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("Ship");
			// Starting above searchAngle lets the first qualifying ship win, and later ones
			// replace it only with a smaller angle. With ships at 7° and 4°, the 4° ship is chosen
			// in either order.
			float minAngle = searchAngle + 1;
			
			foreach(GameObject shipObj in gameObjects)
			{
				Vector3 dir = shipObj.transform.position - 
						seatCam.transform.position;
				dir.Normalize();
				float angle = Vector3.Angle(seatCam.transform.forward, dir);
				
				if(angle <= searchAngle && angle < minAngle)
				{
					bool search = false;
					// A ship counts as visible if the line hits nothing or the first hit's root is
					// the ship itself.
					if (Physics.Linecast (seatCam.transform.position, 
							shipObj.transform.position, out hit, layerMask)) 
					{
				        if(hit.transform.root == shipObj.transform)
				          	search = true;
			    	}
				    else
				    {
				    	search = true;
				    }
	
	
				    if(search)
			    	{			    	
			    		PilotControls pilotControls = 
			    			(PilotControls) shipObj.transform.GetComponent(typeof(PilotControls));
			    		
			    		if(!pilotControls.hypering &&
			    		pilotControls.currentSector == mySector &&
			    		pilotControls.currentSector.type != SectorType.DUST_CLOUD)
			    		{
			    			if(!shipObj.GetComponent(typeof(Cloaking)) ||
        		   			!((Cloaking)shipObj.GetComponent(typeof(Cloaking))).GetCloaking())
        					{
			    				if(shipObj.transform != teamUI.myShip)
		        				{
						    		// minAngle tightens only for ships that pass every check, so a
						    		// closer but hypering or cloaked ship does not hide a valid
						    		// one.
						    		minAngle = angle;
						    		trans = shipObj.transform;
						    		raySearch = true;
						    	}
						    }
						}
					}
			    }
			}
			
			lastSearch = Time.time;
		}
		 
		if(raySearch)
		{
			// Crewmates are told before the marker is built, using the target's network view ID.
			SendOtherTargetInfo(trans.networkView.viewID, 
				teamUI.GetLocalId(), (ShipInfo)teamUI.myShip.GetComponent(typeof(ShipInfo)));
			myData = CreateInfo(trans, false, false, true);
		}
	}
	
	/// <summary>
	/// Builds a marker and one child marker per weak point under targetPanel. It starts at x 9000
	/// so nothing shows until UpdateData places it. Own-lock markers get z -1, others stay at z 0;
	/// UpdateData never changes z.
	/// </summary>
	public TargetData CreateInfo(Transform target, bool temp, bool scanned, bool mine)
	{
		TargetData targetData = null;
		GameObject targetObj = (GameObject) Instantiate(
			dataPrefab, 
			transform.position, transform.rotation);

		targetObj.transform.parent = targetPanel.transform;
		targetObj.transform.localScale = new Vector3(1, 1, 1);
		
		targetObj.transform.position = new Vector3(9000, 0, 0);
		if(mine)
		{
			Vector3 pos = targetObj.transform.position;
			pos.z = -1;
			targetObj.transform.position = pos;
		}
		
		((TargetData)targetObj.GetComponent(typeof(TargetData))).target = target;
		targetData = (TargetData)targetObj.GetComponent(typeof(TargetData));
		targetData.temporary = temp;
		// Weak points are gathered from the whole hierarchy under the target's root. The array is
		// sized to match and filled in order.
		WeakPoint[] weakPoints = target.root.GetComponentsInChildren<WeakPoint>();
		targetData.weakPoints = new WeakpointData[weakPoints.Length];
		
		int i = 0;
		foreach(WeakPoint wp in weakPoints)
		{
			GameObject wpObj = (GameObject) Instantiate(
				weakpointPrefab, transform.position, 
				transform.rotation);
			wpObj.transform.parent = targetPanel.transform;
			wpObj.transform.localScale = new Vector3(1, 1, 1);
			wpObj.transform.position = new Vector3(9000, 0, 0);
			
			if(mine)
			{
				Vector3 pos = wpObj.transform.position;
				pos.z = -1;
				wpObj.transform.position = pos;
			}
			
			((WeakpointData)wpObj.GetComponent(typeof(WeakpointData))).multi.text = "x" + wp.multiplier;
			((WeakpointData)wpObj.GetComponent(typeof(WeakpointData))).weakPoint = wp;
			targetData.weakPoints[i] = (WeakpointData) wpObj.GetComponent(typeof(WeakpointData));
			
			i++;
		}
		
		ShipInfo info = (ShipInfo) target.GetComponent(typeof(ShipInfo));
		string label = info.shipName;
		string players = string.Empty;
		// Crew names are joined with a newline after each name.
		foreach(int playerId in info.GetPlayers().Values)
		{
			PlayerData data =  pManager.LookupPlayerWithoutTeam(playerId);
			players += data.name + "\n";
		}
			
		// With an ability, temp or scanned markers show it at once, as "Name (Ability)". Otherwise
		// the label shows only the name, and the scan start time, name and ability are stored on
		// the marker.
		if(info.abilityName != string.Empty)
		{
			if(temp || scanned)
			{
				label += " (" + info.abilityName + ")";
			}
			else
			{
				targetData.scanStart = Time.time;
				targetData.nameString = info.shipName;
				targetData.scanning = true;
				targetData.abilityName = info.abilityName;
			}
		}
		
		// Name and crew text take the team's text colour.
		GUIStyle teamStyle = pManager.GetTeamStyle(info.team);
		targetData.shipname.text = label;
		targetData.shipname.color = teamStyle.normal.textColor;
		targetData.players.text = players;
		targetData.players.color = teamStyle.normal.textColor;
		
		return targetData;
	}
	
	/// <summary>
	/// Sends the chosen target to every human crew member of the ship except the selecting player.
	/// A local recipient is called directly and remote ones by RPC.
	/// </summary>
	public void SendOtherTargetInfo(
		NetworkViewID targetViewID, 
		int playerId,
		ShipInfo info)
	{
		List<NetworkPlayer> updatePlayers = new List<NetworkPlayer>();
	
		foreach(int id in info.GetPlayers().Values)
		{
			if(playerId != id)
			{
				PlayerData otherData = pManager.LookupPlayerWithoutTeam(id);
				if(!otherData.bot)
				{
					updatePlayers.Add(otherData.player);
				}
			}
		}
				
		foreach(NetworkPlayer p in updatePlayers)
		{
			if(Network.player == p)
			{
				SetOtherTarget(targetViewID, playerId);
			}
			else
			{
				networkView.RPC("SetOtherTarget", p, 
					targetViewID, playerId);
			}
		}
	}
	
	/// <summary>
	/// Mirrors SendOtherTargetInfo, asking the same crew members to drop the marker held for
	/// playerId.
	/// </summary>
	public void RemoveOtherTargetInfo(
		int playerId,
		ShipInfo info)
	{
		List<NetworkPlayer> updatePlayers = new List<NetworkPlayer>();
		
		foreach(int id in info.GetPlayers().Values)
		{
			if(playerId != id)
			{
				PlayerData otherData = pManager.LookupPlayerWithoutTeam(id);
				if(!otherData.bot)
				{
					updatePlayers.Add(otherData.player);
				}
			}
		}
		
		foreach(NetworkPlayer p in updatePlayers)
		{
			if(Network.player == p)
			{
				RemoveTarget(playerId);
			}
			else
			{
				networkView.RPC("RemoveTarget", p, 
					playerId);
			}
		}
	}
	
	[RPC]
	public void SetOtherTarget(NetworkViewID viewID, int playerId)
	{
		NetworkView targetView = NetworkView.Find(viewID);
		
		// One marker per crewmate: an earlier target from the same player is removed first, so Add
		// never meets a duplicate key.
		if(otherTargets.ContainsKey(playerId))
		{
			RemoveTarget(playerId);
		}
		
		// The marker is built for the root of the object owning the network view.
		TargetData targetData = CreateInfo(targetView.transform.root, false, false, false);
		targetData.SetAsOtherTarget();
		otherTargets.Add(playerId, targetData);
		
		Camera seatCam = currentData.seatCam;
		// The clip plays at a hundredth of the stored volume, which is left as it is.
		DataUtils.PlayClipAt(
			targetAudio.clip, 
			seatCam.transform.position,
			0,
			targetAudio.volume * 0.1f * 0.1f);
	}
	
	/// <summary>
	/// Triggers OverchargeClientSensors for each listed human player, locally for this machine and
	/// by RPC otherwise.
	/// </summary>
	public void Overcharge(int[] playerIds)
	{
		List<NetworkPlayer> updatePlayers = new List<NetworkPlayer>();
		foreach(int playerId in playerIds)
		{
			PlayerData otherData = pManager.LookupPlayerWithoutTeam(playerId);
			if(!otherData.bot)
			{
				updatePlayers.Add(otherData.player);
			}
		}
		
		foreach(NetworkPlayer p in updatePlayers)
		{
			if(Network.player == p)
			{
				OverchargeClientSensors();
			}
			else
			{
				networkView.RPC("OverchargeClientSensors", p);
			}
		}
	}
	
	[RPC]
	public void OverchargeClientSensors()
	{
		int keyId =  -1;
		foreach(TargetData dataEntry in otherTargets.Values)
		{
			TargetData data = dataEntry;
			DestroyTargetData(data);
		}
		
		otherTargets =  new Dictionary<int, TargetData>();
		
		if(mySector != null)
		{
			foreach(Transform shipTrans in mySector.ships)
			{
				if(shipTrans != null && shipTrans != teamUI.myShip)
				{
					if(!shipTrans.GetComponent(typeof(Cloaking)) ||
        		   	!((Cloaking)shipTrans.GetComponent(typeof(Cloaking))).GetCloaking())
        			{
						TargetData data = CreateInfo(shipTrans, true, false, false);
					
						otherTargets.Add(keyId, data); keyId--;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Like OverchargeClientSensors, but covers every uncloaked ship tagged "Ship" in the scene,
	/// whatever its sector. Markers are not temporary, so ability names go through the scan path.
	/// </summary>
	public void ShowAllInfo()
	{
		int keyId =  -1;
		foreach(TargetData dataEntry in otherTargets.Values)
		{
			TargetData data = dataEntry;
			DestroyTargetData(data);
		}
		
		otherTargets =  new Dictionary<int, TargetData>();
		
		GameObject[] shipObjs = GameObject.FindGameObjectsWithTag("Ship");
		foreach(GameObject shipObj in shipObjs)
		{
			Transform trans = shipObj.transform;
			if(trans != null && trans != teamUI.myShip)
			{
				if(!trans.GetComponent(typeof(Cloaking)) ||
       		   	   !((Cloaking)trans.GetComponent(typeof(Cloaking))).GetCloaking())
       			{
					TargetData data = CreateInfo(trans, false, false, false);
					otherTargets.Add(keyId, data); keyId--;
				}
			}
		}
	}
	
	/// <summary>
	/// Destroys a marker and its weak point markers without removing its dictionary entry. Callers
	/// rely on Update's pruning or a fresh dictionary to clear it.
	/// </summary>
	public void DestroyTargetData(TargetData data)
	{
		if(data.weakPoints != null)
		{
			for(int j = 0; j < data.weakPoints.Length; j++)
			{
				if(data.weakPoints[j] != null)
				{
					Destroy(data.weakPoints[j].gameObject);
				}
			}
			
			data.weakPoints = null;
		}
		
		if(data != null)
		{
			Destroy(data.gameObject);
		}
	}
	
	[RPC]
	public void RemoveTarget(int playerId)
	{
		// Does nothing for an unknown id; otherwise destroys the objects and removes the entry at
		// once.
		if(otherTargets.ContainsKey(playerId))
		{
			if(otherTargets[playerId].weakPoints != null)
			{
				for(int i = 0;
					i < otherTargets[playerId].weakPoints.Length; i++)
				{
					Destroy(otherTargets[playerId].weakPoints[i].gameObject);
				}
				
				otherTargets[playerId].weakPoints = null;
			}
			
			if(otherTargets[playerId] != null)
			{
				Destroy(otherTargets[playerId].gameObject);
			}
			
			otherTargets.Remove(playerId);
		}
	}
	
	/// <summary>
	/// Drops the own lock and destroys other markers aimed at the given ship. Their entries are
	/// left for Update's pruning.
	/// </summary>
	public void RemoveAsTarget(Transform trans)
	{
		if(myData != null && myData.target == trans)
		{
			RemoveMyTarget();
		}
	
		foreach(TargetData dataEntry in otherTargets.Values)
		{
			TargetData data = dataEntry;
			if(data.target == trans)
			{
				DestroyTargetData(data);
			}
		}
	}
}
