/*
 * Plays a lock-warning beep when the missile's target contains an enabled PlayerController,
 * meaning the local player. The missile's target is polled until one is set. Beeps then repeat,
 * faster as the missile closes in.
 */
using UnityEngine;

[System.Serializable]
public class LockSounds : MonoBehaviour
{	public AudioSource lockAudio;
	public MissileControl control;
	public Transform target;
	
	bool targetingMe = false;
	
	PlayerController myPlayerController;
	
	private float lastBeep;
	
	void  Start (){
		lockAudio.volume = PlayerPrefs.GetFloat("Sound",1);
	}

	
	void  Update (){
		if(!target){
			target = control.missileTarget;
			
			if(target){
				PlayerController[] playerInChildren = target.transform.GetComponentsInChildren<PlayerController>();
				foreach(PlayerController pc in playerInChildren){
					if(pc.enabled){						
                         myPlayerController = pc;
                         targetingMe = true;
                         break;
					}
				}
			}
		}		else if(targetingMe && control.missileTarget)
		{
			float dist = Vector3.Distance(transform.position, target.position);
			// The beep interval in seconds is the distance divided by 1000: at 500 m it beeps
			// every 0.5 s, at 100 m every 0.1 s.
			if ( (Time.time - lastBeep) > (dist/1000) ) {
				DataUtils.PlayClipAt(lockAudio.clip, myPlayerController.transform.position, 0);
				lastBeep = Time.time;
			}
		}
	}
}
