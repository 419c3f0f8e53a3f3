/*
 * Maps the slider's 0–1 value linearly onto minFOV..maxFOV, shows the result and saves it as FOV.
 */
using UnityEngine;

public class FieldOfViewOption : MonoBehaviour {
	
	public UILabel fovLabel;
	public UISlider fovSlider;
	public int maxFOV;
	public int minFOV;
	
	public FieldOfViewOption(){
		maxFOV = 150;
		minFOV = 70;
	}

	public virtual void OnSliderChange () {
		// Example: a slider value of 0.25 gives 70 + 80 × 0.25 = 90.
		int displayedFOV = (int)(minFOV + (maxFOV - minFOV) * fovSlider.sliderValue);
		fovLabel.text = displayedFOV + string.Empty;
		PlayerPrefs.SetInt("FOV", displayedFOV);
	}
}
