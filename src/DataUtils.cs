/*
 * Holds stateless static helpers: converting dictionaries, int arrays and comma strings, 2D line
 * intersection, point-to-segment geometry, positional audio playback, bot detection,
 * obstacle-avoiding waypoints, hex colours and in-place shuffling. The class derives from
 * MonoBehaviour, but every member is static. SetWaypoint depends on PointToSegmentVector, and
 * HexToRGB depends on HexToInt. Each short PlayClipAt overload fills in defaults and calls the
 * seven-argument version.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DataUtils : MonoBehaviour {

	/// <summary>
	/// The result follows the dictionary's enumeration order, not the order of the int keys.
	/// </summary>
	public static NetworkPlayer[] GetNetworkPlayersFromDictionary(Dictionary<int, NetworkPlayer> dict)
	{
		NetworkPlayer[] np = new NetworkPlayer[dict.Count];
		int counter=0;
		
		foreach(NetworkPlayer player in dict.Values)
		{
			np[counter] = player;
			counter++;
		}
		return np;
	}
	
	/// <summary>
	/// Builds an array indexed by key from 0 to length-1 and writes -1 for each missing key. Keys
	/// outside that range are ignored. For example, {0:5, 2:7} with length 3 gives [5,-1,7].
	/// </summary>
	public static int[] GetIntArrayFromDictionary(Dictionary<int, int> dict, int length)
	{
		int[] intArray = new int[length];
		for(int i=0; i < length; i++)
		{
			if(dict.ContainsKey(i))
			{
				intArray[i] = dict[i];
			}
			else
			{
				intArray[i] = -1;
			}
		}
		return intArray;
	}
	
	public static string MakeStringFromIntArray(int[] array)
	{
		// Concatenation treats null as empty, so starting from null works. An empty array returns
		// null. Every number gets a trailing comma, so [5,-1,7] becomes "5,-1,7,".
		string s = null;
		foreach(int i in array)
		{
			s = s + i + ",";
		}
		return s;
	}

	public static int[] MakeIntArrayFromString(string str) {
		string[] strNums = str.Split(","[0]);
		// The array is one shorter than the split count to match the trailing comma: "5,-1,7,"
		// splits into four parts, the last one empty, which gives three ints.
		int[] returnInts = new int[strNums.Length-1];
		int counter=0;
		foreach(string num in strNums) {
			// Empty parts are skipped. The input is expected in the form MakeStringFromIntArray
			// writes, with the trailing part as the only empty one.
			if(!string.IsNullOrEmpty(num)) {
				returnInts[counter] = int.Parse(num);
				counter++;
			}
		}
		return returnInts;
	}
	
	/// <summary>
	/// Returns the X coordinate where the line through points 1 and 2 crosses the line through
	/// points 3 and 4, using the determinant form. Parallel lines give -1. For example, the lines
	/// through (0,0),(1,1) and (0,2),(2,0) give px=-4 and denom=-4, so x=1.
	/// </summary>
	public static float IntersectX(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4) 
	{
		float px = ( (x1*y2-y1*x2)*(x3-x4)-(x1-x2)*(x3*y4-y3*x4) );
		float denom = ((x1-x2)*(y3-y4)-(y1-y2)*(x3-x4));
		
		if (denom != 0)
	   		return px / denom;
	   	else
			return -1;
	}
	
	/// <summary>
	/// Uses the same formula and denominator as IntersectX, but for Y. The same example gives
	/// py=-4, so y=1.
	/// </summary>
	public static float IntersectY(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4) 
	{
		float py= ( (x1*y2-y1*x2)*(y3-y4)-(y1-y2)*(x3*y4-y3*x4) );
		float denom = ((x1-x2)*(y3-y4)-(y1-y2)*(x3-x4));
		
		if (denom != 0)
	   		return py / denom;
	   	else
			return -1;
	}
	
	public static Quaternion RandomQuaternion ()
	{
		// Picks a whole number of degrees from 0 to 360 about a random axis whose components are
		// never negative.
		return Quaternion.AngleAxis ((int)(Random.value * 360), 
	                                 new Vector3 (Random.value, Random.value, Random.value));
	}
	
	/// <summary>
	/// Projects the point onto the segment. If c1 &lt;= 0 the point lies before the start, if c2
	/// &lt;= c1 it lies past the end, and otherwise b is the fraction along the segment. For
	/// example, point (1,1,0) and segment (0,0,0)-(2,0,0) give c1=2, c2=4 and b=0.5, so the foot is
	/// (1,0,0) and the distance is 1.
	/// </summary>
	public static float DistPointToSegment (Vector3 point, Vector3 segmentStart, Vector3 segmentEnd) 
	{
		Vector3 v = segmentEnd - segmentStart;
		Vector3 w = point - segmentStart;

		double c1 = Vector3.Dot(w,v);
		if ( c1 <= 0 )
		    return Vector3.Distance(point, segmentStart);

		double c2 = Vector3.Dot(v,v);
		if ( c2 <= c1 )
		    return Vector3.Distance(point, segmentEnd);

		double b = c1 / c2;
		Vector3 Pb = segmentStart + (float)b * v;
		return Vector3.Distance(point, Pb);
	}
	
	/// <summary>
	/// Uses the same projection as DistPointToSegment but returns the closest point on the segment
	/// instead of the distance.
	/// </summary>
	public static Vector3 PointToSegmentVector (Vector3 point, Vector3 segmentStart, Vector3 segmentEnd)
	{
		Vector3 v = segmentEnd - segmentStart;
		Vector3 w = point - segmentStart;

		double c1 = Vector3.Dot(w,v);
		if ( c1 <= 0 )
		    return segmentStart;

		double c2 = Vector3.Dot(v,v);
		if ( c2 <= c1 )
		    return segmentEnd;

		double b = c1 / c2;
		Vector3 Pb = segmentStart + (float)b * v;
		return Pb;
	}
	
	/// <summary>
	/// The defaults are a max distance of 1000, destruction after playback, and volume factor and
	/// pitch of 1.
	/// </summary>
	public static AudioSource PlayClipAt (AudioClip clip, Vector3 pos, int doppler)
	{
		return PlayClipAt(clip, pos, doppler, 1000.0f, true, 1.0f, 1.0f);
	}
	
	public static AudioSource PlayClipAt (AudioClip clip, Vector3 pos, int doppler, float volumeAdjust)
	{
		return PlayClipAt(clip, pos, doppler, 1000.0f, true, volumeAdjust, 1.0f);
	}
	
	public static AudioSource PlayClipAt (AudioClip clip, Vector3 pos, int doppler, float volumeAdjust, float pitch)
	{
		return PlayClipAt(clip, pos, doppler, 1000.0f, true, volumeAdjust, pitch);
	}
	
	public static AudioSource PlayClipAt (AudioClip clip, Vector3 pos, int doppler, float maxDist, bool destroy)
	{
		return PlayClipAt(clip, pos, doppler, maxDist, destroy, 1.0f, 1.0f);
	}
	
	public static AudioSource PlayClipAt (AudioClip clip, Vector3 pos, int doppler, float maxDist, bool destroy, float volumeAdjust, float pitch) {
		GameObject tempGO = new GameObject ("TempAudio"); // create the temp object
		tempGO.transform.position = pos; // set its position
		AudioSource aSource = tempGO.AddComponent(typeof(AudioSource)) as AudioSource; // add an audio source
		aSource.clip = clip; // define the clip
		// The saved "Sound" preference, which defaults to 1, is scaled by volumeAdjust.
		aSource.volume = PlayerPrefs.GetFloat("Sound", 1.0f) * volumeAdjust;
		aSource.rolloffMode = AudioRolloffMode.Linear;
		aSource.maxDistance = maxDist;
		aSource.pitch = pitch;
		aSource.dopplerLevel = doppler;

		aSource.Play ();
		// A one-shot source removes its object after clip.length seconds. Otherwise the source
		// loops until the caller destroys it.
		if(destroy) {
			UnityEngine.Object.Destroy (tempGO, clip.length);
		} else {
			aSource.loop = true;
		}
		
		return aSource;
	}
	
	public static bool IsShipPilotABot(Transform trans) {
		// A ship counts as a bot if its transform carries any of the six bot pilot components,
		// using Unity's implicit bool check on each component.
		return trans.GetComponent(typeof(BotInterceptorPilot)) || 
			   trans.GetComponent(typeof(BotBomberPilot)) || 
			   trans.GetComponent(typeof(BotLightCorvPilot)) ||
			   trans.GetComponent(typeof(BotMinelayerPilot)) || 
			   trans.GetComponent(typeof(BotFrigatePilot)) || 
			   trans.GetComponent(typeof(BotCollectorPilot));
	}
	
	/// <summary>
	/// Returns null when the direct line to the target is clear or the current waypoint has been
	/// reached. Otherwise it keeps the current waypoint or places a new one at the nearest
	/// obstacle, pushed away from the path by waypointAdjust on each try, until both legs are
	/// unobstructed or maxTries runs out.
	/// </summary>
	public static Waypoint SetWaypoint(Waypoint waypoint, Transform self, Transform target, float waypointAdjust, int layerMask, int maxTries) {
		bool handled = true;
		
		// Ray vector
		Vector3 dir = target.position - self.position;
		// Get a vector between us and the target
		RaycastHit[] hits;
		hits = Physics.RaycastAll(self.position, dir, dir.magnitude, layerMask);
		
		// Closest's equals...
		RaycastHit closest = new RaycastHit();
		// -1 means no blocking hit has been found yet. Distance is measured to the obstacle's
		// root, not to the hit point.
		float closestDist = -1.0f;
		
		for(int i = 0; i < hits.Length; i++) {
			// Ignore self
			if(hits[i].transform.root != self && hits[i].transform.root != target) {
				// Closest Check
				float hitDist = Vector3.Distance(hits[i].transform.root.position, self.position);
				if(closestDist == -1.0f || hitDist < closestDist) {
					closestDist = hitDist;
					closest = hits[i];
				}
			}
		}
		
		if(closestDist > -1.0f) {
			// A blocker exists, so the final reset below is skipped.
			handled = false;
			if(waypoint == null) {
				waypoint = new Waypoint();
				
				// Offset for the waypoint
				// Vector between obstacle and unit: from the closest point of the unit's path to the obstacle
				Vector3 dirOffset = closest.transform.root.position - PointToSegmentVector(closest.transform.root.position, self.position, target.position);
				// If the obstacle's root lies exactly on the path, the offset is zero and the
				// waypoint never moves.
				dirOffset.Normalize();
				dirOffset *= waypointAdjust;
				
				waypoint.location = closest.transform.root.position;
				
				bool intersecting = true;
				// If every try still intersects, the last location it was pushed to is returned
				// anyway.
				for(int tries = 0; intersecting && tries < maxTries; tries++) {
					intersecting = false;
					
					// Make the waypoint's spot match the offset
					waypoint.location = waypoint.location + dirOffset;
				
					// Get an intersection vector between the waypoint and us
					Vector3 wDir = waypoint.location - self.position;
					RaycastHit[] wHits;
					wHits = Physics.RaycastAll(self.position, wDir, wDir.magnitude, layerMask);
					
					foreach (RaycastHit wHit in wHits) {
						// Ignore self
						if(wHit.transform.root != self) {
							// This leg ignores only self, so a hit on the target also counts as
							// blocking. The return leg below ignores only the target.
							intersecting = true;
							break;
						}
					}
					
					if(!intersecting) {
						// Get an intersection vector between the target and the waypoint
						Vector3 tDir = target.position - waypoint.location;
						RaycastHit[] tHits;
						tHits = Physics.RaycastAll(waypoint.location, tDir, tDir.magnitude, layerMask);
						
						foreach (RaycastHit tHit in tHits) {
							// Ignore self
							if(tHit.transform.root != target) {
								intersecting = true;
								break;
							}
						}
					}
				}
			} else {
				// Have we passed it?
				if(Vector3.Distance(waypoint.location, self.position) < waypointAdjust) {
					// Coming within waypointAdjust of the waypoint counts as passing it, so it is
					// cleared and a later call may place a new one.
					waypoint = null;
				}
			}
		}
		
		if(handled) {
			// The direct line is clear, so any existing waypoint is dropped.
			waypoint = null;
		}
		
		return waypoint;
	}
	
	/// <summary>
	/// Builds six lowercase hex digits without a prefix, padding each channel to two digits and
	/// dropping alpha. For example, r=1, g=0.5, b=0 gives ff7f00, because 127.5 truncates to 127.
	/// </summary>
	public static string ConvertColorToHex(Color col) {
		string hex = null;
		string tempstr = null;
		tempstr = System.Convert.ToString((int)(col.r * 255), 16);
		if  (tempstr.Length == 1)
			tempstr = "0" + tempstr;
		hex = tempstr;
		tempstr = System.Convert.ToString((int)(col.g * 255), 16);
		if  (tempstr.Length == 1)
			tempstr = "0" + tempstr;
		hex = hex + tempstr;
		tempstr = System.Convert.ToString((int)(col.b * 255), 16);
		if  (tempstr.Length == 1)
			tempstr = "0" + tempstr;
		hex = hex + tempstr;
		return hex;
	}
	
	public static Color HexToRGB(string color) {
		// Reads RRGGBB pairs with the high digit first. For example, "FF8000" gives r=1, g=128/255
		// and b=0, with alpha fixed at 1.
		float r = (HexToInt(color[1]) + HexToInt(color[0]) * 16.0f) / 255;
		float g = (HexToInt(color[3]) + HexToInt(color[2]) * 16.0f) / 255;
		float b = (HexToInt(color[5]) + HexToInt(color[4]) * 16.0f) / 255;

		Color retCol = new Color();
		retCol.r = r;
		retCol.g = g;
		retCol.b = b;
		retCol.a = 1;
		return retCol;
	}
	
	/// <summary>
	/// Only the digits 0-9 and uppercase A-F map to their values. Any other character returns 0.
	/// </summary>
	public static int HexToInt(char hexChar) {
		
		switch ("" + hexChar) {
		case "0":
			return 0;
		case "1":
			return 1;
		case "2":
			return 2;
		case "3":
			return 3;
		case "4":
			return 4;
		case "5":
			return 5;
		case "6":
			return 6;
		case "7":
			return 7;
		case "8":
			return 8;
		case "9":
			return 9;
		case "A":
			return 10;
		case "B":
			return 11;
		case "C":
			return 12;
		case "D":
			return 13;
		case "E":
			return 14;
		case "F":
			return 15;
		default://should never happen
			return 0;
		}
	}
	
	/// <summary>
	/// Accepts only digits and uppercase A-F. Length is not checked, so an empty string passes.
	/// </summary>
	public static bool ValidateHex(string hex) {
		string ok = "1234567890ABCDEF";
		for (int i = 0; i < hex.Length; i++) {
			string str = "" + hex[i];
			if (!ok.Contains(str)) {
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Returns true when the direction to the target lies within 90 degrees of forward. A target
	/// exactly sideways counts as not in front.
	/// </summary>
	public static bool IsTargetInFront(Transform me, Transform target) {
		Vector3 forward = me.TransformDirection(Vector3.forward);
		Vector3 toOther = target.position - me.position;
		toOther.Normalize();
		float dotProduct = Vector3.Dot(forward, toOther);
		bool result = false;
		if (dotProduct > 0.0f) {
			result = true;
		}
		return result;
	}
	
	/// <summary>
	/// Shuffles in place with Fisher-Yates, walking from the last slot down to index 1.
	/// </summary>
	public static void RandomizeBuiltinArray(object[] arr) {
		int i;
		for (i = arr.Length-1; i > 0; i--) {
			// The integer Random.Range excludes its max, so each slot swaps with itself or an
			// earlier one. Arrays of length 0 or 1 stay unchanged.
			int randomIndex = Random.Range(0, i + 1);
			object tmp = arr[i];
			arr[i] = arr[randomIndex];
			arr[randomIndex] = tmp;
		}
	}
}
