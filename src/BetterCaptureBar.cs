/*
 * Drives a capture bar built from filled sprites. SetValue splits the fill between the front
 * sprites and the back sprite, and ToggleVis shows the bar but keeps its fill hidden for sectors
 * that can't be captured. The other setters push colours, a sector name and per-team ship counts
 * into labels.
 */
using UnityEngine;

[System.Serializable]
public class BetterCaptureBar : MonoBehaviour {
	public UIFilledSprite[] sprites;
	public UIFilledSprite backSprite;
	public UILabel sectorLabel;
	public UILabel blueNum;
	public UILabel redNum;
	float percent;
	
	public BetterCaptureBar ()
	{
		percent = 1;
	}
	
	public virtual void SetBarColor (Color val)
	{
		int length = sprites.Length;
		for (int i = 0; i < length; i++) {
			UIFilledSprite sprite = sprites [i];
			sprite.color = val;
		}
	}
	
	public virtual void SetLabelColor (Color val)
	{
		sectorLabel.color = val;
	}
	
	public virtual void SetShipLevels (int blue, int red, SectorType type)
	{
		// Dust cloud sectors hide both counts behind "?", while other sectors show counts such as
		// "x3" for blue 3.
		if (type == SectorType.DUST_CLOUD) {
			blueNum.text = "?";
			redNum.text = "?";
		} else {
			blueNum.text = "x" + blue;
			redNum.text = "x" + red;
		} 
	}
	
	public virtual void SetValue (float val)
	{
		int length = sprites.Length;
		for (int i = 0; i < length; i++) {
			UIFilledSprite sprite = sprites [i];
			// The front sprites get 1 - val and the back sprite gets val, so together they always
			// make one full bar; val 0.25 gives 0.75 and 0.25.
			sprite.fillAmount = 1 - val;
		}
		
		backSprite.fillAmount = val;
	}
	
	public virtual void ToggleVis (bool visible, bool capturable)
	{
		gameObject.SetActive (visible);
		int length = sprites.Length;
		for (int i = 0; i < length; i++) {
			UIFilledSprite sprite = sprites [i];
			// The fill sprites and the back sprite show only when the bar is both visible and
			// capturable, so a non-capturable sector keeps its labels but shows no fill.
			sprite.gameObject.SetActive (visible && capturable);
		}
		
		backSprite.gameObject.SetActive (visible && capturable);
	}
	
	public virtual void SetSectorLabel (string name)
	{
		sectorLabel.text = name;
	}
	
	public virtual bool GetVis ()
	{
		return gameObject.activeSelf;
	}
	
	public virtual void Main ()
	{
	}
}
