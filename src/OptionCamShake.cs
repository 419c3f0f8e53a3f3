using UnityEngine;

/// <summary>
/// Stores the checkbox state as 1 or 0 under "CamShake".
/// </summary>
public class OptionCamShake : MonoBehaviour {
	public UICheckbox shakeCheck;
	
	public void OnActivate() {
		if(shakeCheck) {
			int shakeOn = shakeCheck.isChecked ? 1 : 0;
			PlayerPrefs.SetInt("CamShake", shakeOn);
		}
	}
}
