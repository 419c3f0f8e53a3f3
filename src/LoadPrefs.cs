/*
 * On Awake, fills each assigned option widget from PlayerPrefs, using defaults when a key is
 * missing. Start then sets cInput to allow duplicate key bindings.
 */
using UnityEngine;

public class LoadPrefs : MonoBehaviour {
	
	public UILabel nameLabel;
	public UISlider soundSlider;
	public UISlider musicSlider;
	public UISlider FOVSlider;
	public FieldOfViewOption FOVOption;
	public UICheckbox shakeCheck;
	public UICheckbox fullscreenCheck;
	
	public virtual void Start(){
		cInput.allowDuplicates = true;
	}

	public virtual void Awake () {
		if(nameLabel)
			nameLabel.text = PlayerPrefs.GetString("PlayerName", "New Player");
		if(soundSlider)
			soundSlider.sliderValue = PlayerPrefs.GetFloat("Sound", 1);
		if(musicSlider)
			musicSlider.sliderValue = PlayerPrefs.GetFloat("Music", 1);
		if(FOVSlider){
			// This reverses FieldOfViewOption: a stored 90 gives (90 − 70) / (150 − 70) = 0.25.
			float fov = PlayerPrefs.GetInt("FOV", 90) - FOVOption.minFOV;
			float fovMax = FOVOption.maxFOV - FOVOption.minFOV;
			float fovPercent = fov/fovMax;
			FOVSlider.sliderValue = fovPercent;
		}
		if(shakeCheck){
			int shake = PlayerPrefs.GetInt("CamShake", 1);
			// 1 means on, and any other stored value shows as unchecked.
			shakeCheck.isChecked = shake==1;
		}
		if(fullscreenCheck){
			int fullScreen = PlayerPrefs.GetInt("FullScreen", 1);
			fullscreenCheck.isChecked = fullScreen == 1;
		}
	}
}
