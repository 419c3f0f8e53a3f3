/*
 * Pushes health and shield values onto two sliders, either of which may be left unassigned.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;


[Serializable]
public class HUDHealth : MonoBehaviour
{
	public UISlider health;
	public UISlider shields;
	
	public HUDHealth ()  {
	}
	
	
	public virtual void SetHealth (float hp)
    {
        // Unity's bool conversion skips a slider that is unassigned or destroyed.
        if (health) {
            health.sliderValue = hp;
        }
    }
	
	public virtual void SetShields (float sp)
    {
        if (shields) {
            shields.sliderValue = sp;
        }
    }
	
	/// <summary>
	/// Sets both bars in one call, with the same checks as the two single setters.
	/// </summary>
	public virtual void SetHUDVals (float hp, float sp)
    {
        if (health) {
            health.sliderValue = hp;
        }
        if (shields) {
            shields.sliderValue = sp;
        }
    }
}
