/*
 * Sets the source's volume from the saved Sound value, multiplied by the saved Music value for
 * music, for example 0.5 × 0.8 = 0.4.
 */
using UnityEngine;

public class SetVolumeAtStart : MonoBehaviour {

	public AudioSource sound;
	public bool music;

	public virtual void Start () {
		sound.volume = PlayerPrefs.GetFloat("Sound", 1);
		if(music)
			sound.volume = sound.volume * PlayerPrefs.GetFloat("Music", 1);
	}
}
