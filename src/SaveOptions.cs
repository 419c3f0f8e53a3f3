/*
 * When clicked, saves the options screen to PlayerPrefs and applies what it can at once: the
 * player name, the volume of active audio sources, quality, resolution with fullscreen, and
 * crosshair color. Most widgets are skipped when unassigned.
 */
using UnityEngine;

public class SaveOptions : MonoBehaviour {

	public UILabel nameLabel;
	public UISlider soundSlider;
	public UISlider musicSlider;
	public UILabel FOVValue;
	public UICheckbox shakeCheck;
	public ResolutionList resList;
	public UICheckbox fullscreenCheck;
	public QualityList qualList;
	public UIInput crosshairColor;
	public UIPopupList crosshairList;
	
	public PlayerManager pManager;
	public GameObject crosshairParent;

	public virtual void OnClick () {
		// An empty name is not saved, so the previous name stays.
		if(nameLabel.text.Length > 0){
			PlayerPrefs.SetString("PlayerName", nameLabel.text);
			if(pManager)
				pManager.RenameMe(nameLabel.text);
		}
		if(soundSlider){
			PlayerPrefs.SetFloat("Sound", soundSlider.sliderValue);
			// Sound is saved before the music step because UpdateCurrentMusic reads it back from
			// PlayerPrefs. Example: sound 0.5 and music 0.8 leave music sources at 0.4.
			UpdateCurrentSounds(soundSlider.sliderValue);
		}
		if(musicSlider){
			PlayerPrefs.SetFloat("Music", musicSlider.sliderValue);
		    UpdateCurrentMusic(musicSlider.sliderValue);
		}
		if(FOVValue){
			// The FOV comes from the label text, and int.Parse throws if that text isn't an
			// integer.
			int displayedFov = int.Parse(FOVValue.text);
			PlayerPrefs.SetInt("FOV", displayedFov);
		}
		if(shakeCheck){
			int shake = shakeCheck.isChecked ? 1 : 0;
			PlayerPrefs.SetInt("CamShake", shake);
		}
		if(qualList)
			QualitySettings.SetQualityLevel(qualList.currentQuality, true);
		// A width or height of 0 skips both the resolution change and saving FullScreen.
		if(resList && resList.currentWidth > 0 && resList.currentHeight > 0){
			Screen.SetResolution(resList.currentWidth, 
			resList.currentHeight, 
			fullscreenCheck.isChecked);
			
			int full = fullscreenCheck.isChecked ? 1 : 0;
			PlayerPrefs.SetInt( "FullScreen", full);
		}
		if(crosshairColor){
			PlayerPrefs.SetString("CrossColor", crosshairColor.text);
			PlayerPrefs.SetString("CrossDesc", crosshairList.selection);
			if(crosshairParent){
				UpdateCurrentCrosshairs(crosshairColor.text);
			}
		}
	}
	
	public virtual void UpdateCurrentCrosshairs(string hex){
		Color newColor = DataUtils.HexToRGB(hex);
		// Passing true includes inactive children, so hidden crosshairs are recolored too.
		UISprite[] crosshairs = crosshairParent.GetComponentsInChildren<UISprite>(true) as UISprite[];
		foreach(UISprite sprite in crosshairs){
			// Only red, green and blue are replaced, so each sprite keeps its own alpha.
			Color spriteColor = sprite.color;
			spriteColor.r = newColor.r;
			sprite.color = spriteColor;
			spriteColor = sprite.color;
			spriteColor.g = newColor.g;
			sprite.color = spriteColor;
			spriteColor = sprite.color;
			spriteColor.b = newColor.b;
			sprite.color = spriteColor;
		}
	}
	
	public virtual void UpdateCurrentSounds(float vol){
		// Every active AudioSource, music included, first gets the plain sound volume.
		AudioSource[] allSounds = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
		foreach(AudioSource sound in allSounds){
			sound.volume = vol;
		}
	}
	
	public virtual void UpdateCurrentMusic(float vol){
		AudioSource[] allSounds = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
		foreach(AudioSource sound in allSounds){
			if(sound.GetComponent(typeof(Music))){
	        	sound.volume = vol * PlayerPrefs.GetFloat("Sound", 1);
			}
		}
	}
}
