/*
 * Shows and hides the weapon readout panel with its ammo, divider, maximum and weapon-name labels.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;


[Serializable]
public class HUDWeapon : MonoBehaviour
{
 
    public UILabel ammo;
    public UILabel divider;
    public UILabel max;
    public UILabel weaponName;
    public UILabel reloading;
    public UISlider reloadBar;
    
    public HUDWeapon ()  {
    }
    
    /// <summary>
    /// Turns on the panel and four labels. The reloading label and reload bar are left as they are.
    /// </summary>
    public virtual void Activate ()
    {
        gameObject.SetActive(true);
        ammo.gameObject.SetActive(true);
        divider.gameObject.SetActive(true);
        max.gameObject.SetActive(true);
        weaponName.gameObject.SetActive(true);
    }
    
    public virtual void Deactivate ()
    {
        // Before the panel is hidden, the divider's alpha is copied onto the reloading label, so
        // both share the same transparency the next time they are shown.
        float tempAlpha = divider.color.a;
        Color tempColor;
        
        tempColor = reloading.color;
        tempColor.a = tempAlpha;
        reloading.color = tempColor;
        
        gameObject.SetActive(false);
    }
}
