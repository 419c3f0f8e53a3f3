using UnityEngine;

[System.Serializable]
public class ListedShip : MonoBehaviour 
{
	public int shipId;
	public Transform shipPrefab;
	public int ownerId;
	public UILabel nameLabel;
	public UILabel locLabel;
	public UILabel abilityLabel;
	public SeatGrid seatGrid;
	public bool pending = true;   
    public Transform myShip;
    public PilotControls pControls;
    public int seats;

    // destroy the list item when the ship is destroyed/inactive
    public void Update()
    {
        if(pending == false)
        {
            // Once launched, a missing ship means it was destroyed; neighbours are relinked before
            // this entry is destroyed.
            if(!myShip) {
                BridgeButtonKeys();
                Destroy(gameObject);
                return;
            }
            
            // With no current sector the ship is treated as between sectors.
            if(pControls.currentSector)
                locLabel.text = "Sector " + pControls.currentSector.sectorName;
            else
                locLabel.text = "Hypering";
        }
    }

    public void SetMyShip(Transform ship)
    {
        myShip = ship;
        pControls = ship.GetComponent<PilotControls>();
    }

    public void BridgeButtonKeys()
    {
        // if you are in the middle of the list, connect the ships above and below
        ListedShip upShip = GetFirstButtonKey().selectOnUp.transform.parent.parent.parent.GetComponent<ListedShip>();
        ListedShip downShip = GetFirstButtonKey().selectOnDown.transform.parent.parent.parent.GetComponent<ListedShip>();
        // With no ship above, the key above is pointed straight at the key below, skipping this
        // entry.
        if(upShip)
            upShip.UpdateDownKeys(GetFirstButtonKey().selectOnDown, downShip);
        else
            GetFirstButtonKey().selectOnUp.selectOnDown = GetFirstButtonKey().selectOnDown;

        // Same on the other side, so keyboard navigation never lands on the destroyed entry.
        if(downShip)
            downShip.UpdateUpKeys(GetFirstButtonKey().selectOnUp, upShip);
        else
            GetFirstButtonKey().selectOnDown.selectOnUp = GetFirstButtonKey().selectOnUp;
    }

    public UIButtonKeys GetFirstButtonKey()
    {
        // Seat 0 stands for the whole ship when linking to neighbours, so every ship needs at
        // least one seat.
        return seatGrid.seats[0].seatButton.GetComponent<UIButtonKeys>();
    }

    /// <summary>
    /// Only seat indices below seats are walked, so seats must not exceed seatGrid.seats.Length.
    /// </summary>
    public void UpdateDownKeys(UIButtonKeys downKey, ListedShip downShip)
    {
        // connect all seats below
        for(int i = 0; i < seats; i++)
        {
            UIButtonKeys bk = seatGrid.seats[i].seatButton.GetComponent<UIButtonKeys>();
            if(downShip)
            {
                // grab the seat grid seat of the downShip OR its last seat if downShip has fewer seats
                int j = Mathf.Min(i, downShip.seats-1);
                bk.selectOnDown = downShip.seatGrid.seats[j].seatButton.GetComponent<UIButtonKeys>();
                bk.GetComponent<SeatButton>().setScrollToBottom = false;
            } else
            {
                // At the bottom of the list every seat points at the shared key below and scrolls
                // to the end when selected.
                bk.selectOnDown = downKey;
                bk.GetComponent<SeatButton>().setScrollToBottom = true;
            }
        }
    }

    public void UpdateUpKeys(UIButtonKeys upKey, ListedShip upShip)
    {
        // connect all seats above
        for(int i = 0; i < seats; i++)
        {
            UIButtonKeys bk = seatGrid.seats[i].seatButton.GetComponent<UIButtonKeys>();
            if(upShip)
            {
                // grab the seat grid seat of the upShip OR its last seat if upShip has fewer seats
                int j = Mathf.Min(i, upShip.seats-1);
                bk.selectOnUp = upShip.seatGrid.seats[j].seatButton.GetComponent<UIButtonKeys>();
                bk.GetComponent<SeatButton>().setScrollToTop = false;
            } else
            {
                // At the top of the list every seat points at the shared key above and scrolls to
                // the start when selected.
                bk.selectOnUp = upKey;
                bk.GetComponent<SeatButton>().setScrollToTop = true;
            }
        }
    }

	/// <summary>
	/// Sets up and down links to neighbouring ships plus left and right links within this ship.
	/// </summary>
	public void InitButtonKeys(UIButtonKeys upKey, UIButtonKeys downKey, ListedShip upShip, ListedShip downShip)
	{
    	// if there is no upship, set all seats to the top of the window
    	// if there is no downship, set all its seats to the bottom of the window
    	for(int i = 0; i < seats; i++)
    	{
    		UIButtonKeys bk = seatGrid.seats[i].seatButton.GetComponent<UIButtonKeys>();
    		if(upShip)
    		{
                // grab the seat grid seat of the upShip OR its last seat if upShip has fewer seats
                int j = Mathf.Min(i, upShip.seats-1);
    			bk.selectOnUp = upShip.seatGrid.seats[j].seatButton.GetComponent<UIButtonKeys>();
                bk.GetComponent<SeatButton>().setScrollToTop = false;

    		} else
    		{
    			bk.selectOnUp = upKey;
                bk.GetComponent<SeatButton>().setScrollToTop = true;
    		}

    		if(downShip)
    		{
                // grab the seat grid seat of the downShip OR its last seat if downShip has fewer seats
                int k = Mathf.Min(i, downShip.seats-1);
    			bk.selectOnDown = downShip.seatGrid.seats[k].seatButton.GetComponent<UIButtonKeys>();
                bk.GetComponent<SeatButton>().setScrollToBottom = false;
    		} else
    		{
    			bk.selectOnDown = downKey;
                bk.GetComponent<SeatButton>().setScrollToBottom = true;
    		}

            // if you are not on the first seat, link your left to the previous seat
            if(i > 0)
                bk.selectOnLeft = seatGrid.seats[i-1].seatButton.GetComponent<UIButtonKeys>();
            else
                bk.selectOnLeft = null;

            // if you are not on the last seat, link your right to the next seat
            if(i < seats-1)
                bk.selectOnRight = seatGrid.seats[i+1].seatButton.GetComponent<UIButtonKeys>();
            else
                bk.selectOnRight = null;
    	}

	}
}
