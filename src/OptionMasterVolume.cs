using UnityEngine;

/// <summary>
/// Saves the master volume and applies it at once to every AudioSource in the scene.
/// </summary>
public class OptionMasterVolume : MonoBehaviour {
	public UISlider soundSlider;
	
	public void OnSliderChange () {	
		PlayerPrefs.SetFloat("Sound", soundSlider.sliderValue);
		UpdateCurrentSounds(soundSlider.sliderValue);
	}
	
	public void UpdateCurrentSounds (float vol) {
		AudioSource[] gameMusic = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
		foreach(AudioSource ua in gameMusic) {
			if(ua.GetComponent<Music>()) {
				// Music sources are scaled by the saved music level: master 0.5 with music 0.8
				// gives 0.4.
				ua.volume = vol * PlayerPrefs.GetFloat("Music", 1.0f);
			}else {
				ua.volume = vol;
			}
		}
	}
}
