/*
 * Holds one target's HUD widgets. A temporary target is faded out near the end of its lifetime and
 * flagged with deleteMe once invisible. A scan appends abilityName to the ship name scanLength
 * seconds after scanStart.
 */
using UnityEngine;

public class TargetData : MonoBehaviour {

	public UILabel shipname;
	public UILabel distance;
	public UILabel players;
	public UISlider shields;
	public UISlider hull;
	public UISlicedSprite hullBack;
	public UISlicedSprite hullFore;
	public Transform target;
	public WeakpointData[] weakPoints;
	public bool temporary;
	public float myAlpha;
	private float tempTime;
	private float fadeTime;
	private float tempRate;
	private float spawnTime;
	public bool deleteMe;
	public bool scanning;
	private float scanLength;
	public float scanStart;
	public string nameString;
	public string abilityName;

	private const float OTHER_TARGET_ALPHA = 0.25f;

	public TargetData(){
		myAlpha = 1;
		tempTime = 30;
		fadeTime = 5;
		scanLength = 10;
	}

	public virtual void Start(){
		// The rate takes alpha to 0 over fadeTime. From 1 over 5 s, that is 0.2 per second.
		tempRate = myAlpha / fadeTime;
		spawnTime = Time.time;
	}

	public virtual void Update(){
		// Fading starts tempTime − fadeTime after spawn, 25 s by default, so a temporary target is
		// invisible at about 30 s.
		if(temporary && Time.time - spawnTime > tempTime - fadeTime){
			myAlpha -= tempRate * Time.deltaTime;
			SetAlpha(myAlpha);
			if(!(myAlpha > 0))
				deleteMe = true;
		}
		// scanStart is public and set from outside. Ten seconds after it, the ability name is
		// added once.
		if(scanning && Time.time - scanStart > scanLength){
			shipname.text = nameString + " (" + abilityName + ")";
			scanning = false;
		}
	}

	public virtual void SetAlpha(float a){
		// Only these five widgets fade; the shield and hull sliders keep their own alpha.
		shipname.alpha = a;
		distance.alpha = a;
		hullBack.alpha = a;
		hullFore.alpha = a;
		players.alpha = a;
	}

	public virtual void SetAsOtherTarget(){
		// myAlpha is not changed here, so a running fade goes on from its own value on the next
		// frame.
		SetAlpha(OTHER_TARGET_ALPHA);
	}
}
