using UnityEngine;

/// <summary>
/// Lists every supported screen resolution in a popup, selects the saved one, and applies and saves
/// the one the user picks.
/// </summary>
public class ResolutionList : MonoBehaviour {
	public UIPopupList pList;
	public Resolution[] resolutions;
	public int currentWidth;
	public int currentHeight;
	
	public void Start () {
		// Falls back to the desktop resolution when no size is saved.
		currentWidth = PlayerPrefs.GetInt("ResWidth", Screen.currentResolution.width);
		currentHeight = PlayerPrefs.GetInt("ResHeight", Screen.currentResolution.height);
		
		resolutions = Screen.resolutions;
		for (int i = 0; i < resolutions.Length; i++) {
			pList.items.Add(resolutions[i].width+" x "+resolutions[i].height);
			// If no listed resolution matches the saved size, the popup's selection is left
			// unchanged.
			if(resolutions[i].width == currentWidth 
				&& resolutions[i].height == currentHeight) {
				pList.selection = resolutions[i].width+" x "+resolutions[i].height;
			}
		}
	}
	
	public void OnSelectionChange() {
		// Items were added in the same order as resolutions, so the index carries over. Picking
		// "1280 x 720" stores 1280 and 720, then applies fullscreen unless "FullScreen" is saved
		// as 0.
		int currSelection = pList.items.IndexOf(pList.selection);
		currentWidth = resolutions[currSelection].width;
		currentHeight = resolutions[currSelection].height;
		PlayerPrefs.SetInt("ResWidth", currentWidth);
		PlayerPrefs.SetInt("ResHeight", currentHeight);
		int fullscreenBool = PlayerPrefs.GetInt("FullScreen", 1);
		Screen.SetResolution(currentWidth, currentHeight, fullscreenBool == 1);
	}
}
