using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ScorePopUp {
	public int amount;
	public string desc;
	public float timestamp;
}

/// <summary>
/// Shows queued score messages in a fixed set of grid slots. AddScorePopup appends an entry with
/// timestamp -1, meaning not yet shown. The list is only created in Start, so adding before Start
/// fails. Once a second the grid is redrawn: the first entry gets its timestamp set and its colour
/// tween replayed, extra slots are hidden, and entries beyond the slot count are not shown. Each
/// frame, entries shown more than 3 seconds ago are removed, so the next entry moves into slot 0 at
/// the following redraw.
/// </summary>
public class ScorePopUpper : MonoBehaviour {
	public GameObject[] grid;
	private float refreshRate = 1;
	private float lastRefresh;
	private List<ScorePopUp> scorePopups; 
	private int popupTimer = 3; //in secs
	
	public void AddScorePopup (int val, string description) {
		ScorePopUp popup = new ScorePopUp();
		popup.amount = val;
		popup.desc = description;
		popup.timestamp = -1;
		
		scorePopups.Add(popup);
		
	}
	
	public void Start () {
		// Backdating by one refresh period makes the first Update redraw at once.
		lastRefresh = Time.time - refreshRate;
		scorePopups = new List<ScorePopUp>();
	}
	
	public void Update () {
		if(Time.time - lastRefresh >= refreshRate)
			RefreshList();
		UpdateScorePopups();
	}
	
	public void RefreshList() {
		UpdateGrid();
		lastRefresh = Time.time;
	}
	
	public void UpdateGrid () {
		int count = 0;
		foreach(ScorePopUp s in scorePopups) {
			if(count >= grid.Length) { break; }
			ScoreRecord slot = grid[count].GetComponent<ScoreRecord>();
			// Only the entry in slot 0 is ever stamped, so later entries never expire until they
			// reach the front.
			if(count == 0 && s.timestamp == -1) {
				s.timestamp = Time.time;
				slot.tweenColor.Reset();
				slot.tweenColor.enabled = true;
				slot.tweenColor.Sample(slot.tweenColor.tweenFactor, false);
			}
			UpdateRecord(slot, s);
			count++;
		}
		//fill any left over slots with blanks
		while(count < grid.Length) {
			GameObject slot = grid[count];
			slot.SetActive(false);
			count++;
		}
	}
	
	public void UpdateRecord(ScoreRecord record, ScorePopUp data) {
		record.gameObject.SetActive(true);
		// Zero counts as positive: amount -25 with "Kill" shows "-25 - Kill", and 0 shows "+0 -
		// ...".
		string sign = "+";
		if(data.amount < 0) {
			sign = "-";
		}
		
		record.scoreLabel.text = sign+Mathf.Abs(data.amount)+" - "+data.desc;
	}
	
	public void UpdateScorePopups() {
		// Removals are collected first, because removing from a List inside its own foreach
		// throws.
		List<ScorePopUp> removeList = new List<ScorePopUp>();
		foreach(ScorePopUp s in scorePopups) {
			if(s.timestamp == -1) { //hasn't been displayed yet - no need to check
				continue;
			}
			if(Time.time - s.timestamp > popupTimer) {
				removeList.Add(s);
			}
		}
		foreach(ScorePopUp s in removeList) {
			scorePopups.Remove(s);
		}
	}
}
