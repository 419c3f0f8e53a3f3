using UnityEngine;

/// <summary>
/// Saves a non-empty submitted name and renames the local player if a PlayerManager is assigned.
/// </summary>
public class OptionPlayerName : MonoBehaviour {
	public UIInput input;
	public PlayerManager pManager;
	
	public void OnSubmit() {
		// Empty input is ignored, which keeps the stored name.
		if(input.text.Length > 0) {
			PlayerPrefs.SetString("PlayerName", input.text);
			if(pManager) {
				pManager.RenameMe(input.text);
			}
		}
	}
}
