/*
 * Fades battle music in and out for the local pilot. Every pollInterval seconds Update checks the
 * pilot's sector for combat and either starts a track, a starting track first and battle tracks
 * after, or fades out. Each frame the volume is SmoothDamped towards targetVolume. GameOver
 * switches to a victory or defeat track and ends the polling.
 */
using UnityEngine;

[System.Serializable]
public class MusicEngine : MonoBehaviour {
	public AudioClip[] battleMusic;
	public AudioClip[] startingMusic;
	public AudioClip[] victoryMusic;
	public AudioClip[] defeatMusic;
	public AudioSource currentMusic;
	public PilotControls currentPilot;
	public bool firstContact;
	public bool gameOver;
	public int lastIndex;

	public float pollInterval = 4;
	private float lastPoll;
	public float targetVolume;
	public int smoothTime = 4;
	private float volumeVelocity;

	public void Start() {
		currentMusic.volume = 0;
	}
	public void Update() {
		if (Time.time - lastPoll > pollInterval && !gameOver) {
			if (currentPilot && currentPilot.currentSector) {
				int congestionA = currentPilot.currentSector.CalcTeamSeats(1);
				int congestionB = currentPilot.currentSector.CalcTeamSeats(2);
				// Combat means both teams have seats in the sector, or the sector cannot be
				// captured and is owned by a team other than the pilot's.
				if ((congestionA > 0 && congestionB > 0) || (!currentPilot.currentSector.capturable && currentPilot.currentSector.owner != (currentPilot.transform.GetComponent(typeof(ShipInfo)) as ShipInfo).team)) {
					// A track faded out by StopMusic still plays, silently; a new one starts then too.
					if (!currentMusic.isPlaying || targetVolume == 0) {
						AudioClip musicClip;
						if (firstContact) musicClip = battleMusic[Random.Range(0, battleMusic.Length)];
						else {
							musicClip = startingMusic[Random.Range(0, startingMusic.Length)];
							firstContact = true;
						}
						currentMusic.clip = musicClip;
						targetVolume = PlayerPrefs.GetFloat("Music", 1) * PlayerPrefs.GetFloat("Sound", 1);
						currentMusic.Play();
					}
				} else {
					if (currentMusic.isPlaying) {
						StopMusic();
					}
				}
			} 
			// Losing the sector fades the music; losing the pilot also resets firstContact, so the
			// next combat opens with a starting track again.
			if (!currentPilot || currentPilot.currentSector == null) {
				StopMusic();
				if (!currentPilot) firstContact = false;
			}
			lastPoll = Time.time;
		}

		// smoothTime is roughly how many seconds, here 4, the volume takes to reach its target.
		currentMusic.volume = Mathf.SmoothDamp(currentMusic.volume, targetVolume, ref volumeVelocity, smoothTime);
	}

	public void GameOver(int team) {
		gameOver = true;
		AudioClip musicClip;
		if (team == (GameObject.Find("PlayerManager").GetComponent(typeof(PlayerManager)) as PlayerManager).GetLocalTeam()) musicClip = victoryMusic[Random.Range(0, victoryMusic.Length)];
		else musicClip = defeatMusic[Random.Range(0, defeatMusic.Length)];
		currentMusic.clip = musicClip;
		// The volume is set outright, not faded, and targetVolume matches it so SmoothDamp leaves
		// it unchanged.
		currentMusic.volume = PlayerPrefs.GetFloat("Music", 1) * PlayerPrefs.GetFloat("Sound", 1);
		targetVolume = currentMusic.volume;
		currentMusic.Play();
	}

	public void StopMusic() {
		if (currentMusic.isPlaying) targetVolume = 0;
	}
}
