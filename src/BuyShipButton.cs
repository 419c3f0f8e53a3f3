/*
 * Lists one ship type in the shop. Start resolves the prefab through TeamUI, writes the name and
 * cost onto the child "Label", and builds an info text from the name, class and each seat
 * description. A click selects this ship on the buy panel and shows that text. Every frame the
 * button is enabled only while the polled resources cover the cost.
 */
using UnityEngine;

[System.Serializable]
public class BuyShipButton : MonoBehaviour {

    public Transform shipPrefab;
	public TeamUI teamUI;
    public ShipType shipType;
    public BuySelectedShip buyButton;
    public PollResources poller;
    public UILabel infoLabel;
    public UILabel buyButtonLabel;
    private int cost;
    private string info;

    public void Start() {
        shipPrefab = teamUI.LookupShipPrefab((int)shipType);
        cost = shipPrefab.GetComponent<ShipInfo>().shipCost;
        transform.Find("Label").GetComponent<UILabel>().text = shipPrefab.GetComponent<ShipInfo>().shipName + "\nCost: " + cost;
        info = "Name:\n    " + shipPrefab.GetComponent<ShipInfo>().shipName;
        info += "\nClass:\n    " + shipPrefab.GetComponent<ShipInfo>().GetClassString();
        info += "\nSeats:\n";
        foreach(string s in shipPrefab.GetComponent<ShipInfo>().seatDescriptions)
            info += "    " + s + "\n";
    }

    public void OnClick() 
    {
        if (GetComponent<Collider>().enabled) 
        {
            buyButton.selectedButton = this;
            // Clearing the ability keeps the buy button disabled until an ability is picked again
            // for the new ship.
            buyButton.selectedAbility = null;
            buyButton.UpdateButtonText();
            infoLabel.text = info;        
        }
    }

    public void Update()
    {
        // Equal amounts count as enough, so 100 resources against a cost of 100 enables the
        // button.
        if (poller.res >= cost)
            GetComponent<Collider>().enabled = true;
        else
            GetComponent<Collider>().enabled = false;
    }
}
