using UnityEngine;

/// <summary>
/// Saves the fullscreen flag, then reapplies the saved resolution with it, or the current desktop
/// resolution if no size was saved.
/// </summary>
public class OptionFullscreen : MonoBehaviour {
	public UICheckbox fullscreenCheck;

	public void OnActivate() {
		int fullscreenBool = fullscreenCheck.isChecked ? 1 : 0;
		PlayerPrefs.SetInt("FullScreen", fullscreenBool);
		int w = PlayerPrefs.GetInt("ResWidth", Screen.currentResolution.width);
		int h = PlayerPrefs.GetInt("ResHeight", Screen.currentResolution.height);
		Screen.SetResolution (w, h, fullscreenCheck.isChecked);	
	}
}
