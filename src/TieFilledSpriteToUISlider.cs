/*
 * Copies the slider's value into the filled sprite's fill amount every frame.
 */
using UnityEngine;

public class TieFilledSpriteToUISlider : MonoBehaviour {

	public UISlider slider;
	public UIFilledSprite mySprite;

	public virtual void Update(){
		mySprite.fillAmount = slider.sliderValue;
	}
}
