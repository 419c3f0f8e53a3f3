/*
 * Drives the ship menu's purchase button. Ship and ability buttons store their choice here and
 * call UpdateButtonText, which rebuilds the label and enables the collider only when both a ship
 * and an ability are chosen. A click then asks TeamUI to create a pending team ship for the local
 * player with the chosen ship type and ability. Start must run before any click, because it finds
 * TeamUI and PlayerManager by object name.
 */
using System;
using UnityEngine;

[System.Serializable]
public class BuySelectedShip : MonoBehaviour 
{
    private TeamUI teamUI;
    public UIGrid shipGrid;
    public GameObject listedShipPrefab;
    public GameObject listedSeatPrefab;
    public BuyShipButton selectedButton;
    public AbilityButton selectedAbility;

    public UIButton launchButton;
    private PlayerManager pManager;
    private int nextShipId;

    public UILabel buyButtonLabel;

    public void Start() 
    {
        teamUI = GameObject.Find("TeamUI").GetComponent<TeamUI>();
        pManager = GameObject.Find("PlayerManager").GetComponent<PlayerManager>();
    }

    // need to clear the selected button when the menu appears
    public void OnEnable()
    {
        selectedButton = null;
        selectedAbility = null;
        UpdateButtonText();
    }
    
    public void UpdateButtonText()
    {
        string s = "Buy: ";
        if(selectedButton)
        	s += selectedButton.shipPrefab.GetComponent<ShipInfo>().shipName;
    	if(selectedAbility)
    	    s += "\n(" + selectedAbility.abilityName + ")";
        if(selectedButton)
        	s += "\nCost: " + selectedButton.shipPrefab.GetComponent<ShipInfo>().shipCost;
        buyButtonLabel.text = s;
        // This collider gate is what stops OnClick from reading a null ship or ability, because
        // OnClick only acts while the collider is enabled.
        if (selectedButton && selectedAbility)
            GetComponent<Collider>().enabled = true;
        else
        	GetComponent<Collider>().enabled = false;

    }

    public void OnClick() 
    {
        if (GetComponent<Collider>().enabled) 
        { 
            teamUI.TryPendingTeamShip(selectedButton.shipPrefab.GetComponent<ShipInfo>().shipType, teamUI.GetLocalId(), selectedAbility.abilityIndex, selectedAbility.abilityName);        
        }
    }
}
