using UnityEngine;

/// <summary>
/// Fills a popup with the engine's quality level names, selects the active one, and applies any
/// level the user picks.
/// </summary>
public class QualityList : MonoBehaviour {
	public UIPopupList pList;
	public int currentQuality;
	
	public void Start () {
		int val = QualitySettings.GetQualityLevel();
		currentQuality = val;
		string[] names = QualitySettings.names;
		foreach(string name in names) {
			pList.items.Add(name);
		}
		pList.selection = names[val];
	}
	
	public void OnSelectionChange() {
		// The item index is the quality level only because the items were added in
		// QualitySettings.names order; true also applies the expensive changes.
		int currSelection = pList.items.IndexOf(pList.selection);
		currentQuality = currSelection;
		QualitySettings.SetQualityLevel(currentQuality, true);
	}
}
