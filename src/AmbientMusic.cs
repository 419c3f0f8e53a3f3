/*
 * Loops random ambient tracks, possibly repeating one, at the product of the Music and Sound
 * preferences, each full when unset.
 */
using UnityEngine;

[System.Serializable]
public class AmbientMusic : MonoBehaviour {
	public AudioClip[] ambientMusic;
	public AudioSource currentMusic;

	public void Start () {
		currentMusic.volume = PlayerPrefs.GetFloat("Music", 1) * PlayerPrefs.GetFloat("Sound", 1);
	}

	public void Update () {
		if(!currentMusic.isPlaying) PlayNextTrack();
	}

	public void PlayNextTrack() {
		currentMusic.clip = ambientMusic[Random.Range(0, ambientMusic.Length)];
		currentMusic.Play();
	}
}
