/*
 * Records this ability as the buy panel's chosen ability and shows its description when clicked,
 * but only while this button's collider is enabled.
 */
using System;
using UnityEngine;

[System.Serializable]
public class AbilityButton : MonoBehaviour 
{
	public int abilityIndex;
    public BuySelectedShip buyButton;
    public UILabel infoLabel;
    public String abilityName;
    public String description;
    public void OnClick() 
    {
        if (GetComponent<Collider>().enabled) 
        {
            buyButton.selectedAbility = this;
            buyButton.UpdateButtonText();
            infoLabel.text = description;
        }
    }
}
