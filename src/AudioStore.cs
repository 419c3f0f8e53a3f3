/*
 * Holds the ability and ammo clips as public fields, and plays ammo sounds on request:
 * ClientSoundEffect spawns effectPrefab at the given position and rotation and plays the clip
 * picked by an integer code on that object's AudioSource.
 */
using UnityEngine;

/* Contains audio clip data */

[System.Serializable]
public class AudioStore : MonoBehaviour {
	// Ability clips
	public AudioClip flareClip;
	public AudioClip cloakClip;
	public AudioClip decloakClip;
	public AudioClip inhibitorClip;
	public AudioClip overchargeClip;
	public AudioClip repairClip;
	public AudioClip jammerClip;
	public AudioClip reloaderClip;
	// Ammo
    public AudioClip bulletLight;
    public AudioClip bulletMedium;
    public AudioClip bulletHeavy;
    public AudioClip bulletSuper;
    public AudioClip rocketLight;
    public AudioClip rocketHeavy;
    public AudioClip missileFighter;
    public AudioClip missileTV;
    public AudioClip mineTrack;
    public AudioClip mineProxy;

	public Transform effectPrefab;

	[RPC]
	public void ClientSoundEffect(int effect, Vector3 pos, Quaternion rot) {
		Transform newEffect = Instantiate(effectPrefab, pos, rot) as Transform;
		AudioSource source = newEffect.GetComponent(typeof(AudioSource)) as AudioSource;
		AudioClip clipToPlay = null; float range = 0;
		// Codes 0 to 9 pick a clip and audible range, with heavier bullets carrying further, from
		// 2000 up to 5000; any other code leaves the clip null and the range 0, and Play still
		// runs.
		switch(effect) {
			case(0): clipToPlay = bulletLight; range = 2000; break; // Bullet light
			case(1): clipToPlay = bulletMedium; range = 3000; break; // Bullet medium
			case(2): clipToPlay = bulletHeavy; range = 4000; break; // Bullet heavy
			case(3): clipToPlay = bulletSuper; range = 5000; break; // Bullet super
			case(4): clipToPlay = rocketLight; range = 2000; break; // Rocket
			case(5): clipToPlay = rocketHeavy; range = 2000; break; // Rocket heavy
			case(6): clipToPlay = missileFighter; range = 2000; break; // Missile
			case(7): clipToPlay = missileTV; range = 3000; break; // TV
			case(8): clipToPlay = mineTrack; range = 2000; break; // Track mine
			case(9): clipToPlay = mineProxy; range = 2000; break; // Proxy mine
		}
		source.maxDistance = range;
		// The volume is the raw "Sound" preference, full when unset.
		source.volume = PlayerPrefs.GetFloat("Sound", 1);
		source.clip = clipToPlay;
		source.Play();
	}
}
