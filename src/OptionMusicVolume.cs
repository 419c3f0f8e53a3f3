using UnityEngine;

/// <summary>
/// Saves the music level and changes only the sources that carry a Music component, scaling each by
/// the saved master volume.
/// </summary>
public class OptionMusicVolume : MonoBehaviour {
	public UISlider musicSlider;

	public void OnSliderChange () {	
		PlayerPrefs.SetFloat("Music", musicSlider.sliderValue);
		UpdateCurrentMusic(musicSlider.sliderValue);
	}
	
	public void UpdateCurrentMusic (float vol) {
		AudioSource[] gameMusic = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
		foreach(AudioSource ua in gameMusic) {
			if(ua.GetComponent<Music>()) {
				// The master volume defaults to 1, so the music level is used as is when no master
				// volume is saved.
				ua.volume = vol * PlayerPrefs.GetFloat("Sound", 1.0f);
			}
		}
	}
}
