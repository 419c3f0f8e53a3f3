/*
 * Handles a seat entry button. A click asks TeamUI to kick the seat's player, take a seat on a
 * pending ship or take a seat on an active ship, based on the ListedSeat on its parent, with
 * kicking checked first. Selecting the button keeps it visible by moving the list's vertical
 * scroll bar, jumping to either end when it is flagged as a first or last row. Start finds the
 * ListedSeat and the scroll bar at fixed parent depths.
 */
using UnityEngine;

[System.Serializable]
public class SeatButton : MonoBehaviour 
{
    private TeamUI teamUI;
    private ListedSeat listedSeat;
    private float maxScreenY;
    private float minScreenY;
    private float scrollMove;
    private UIScrollBar myScrollBar;
    public bool setScrollToBottom;
    public bool setScrollToTop;

    // scroll logic
    public SeatButton()
    {
        // These are viewport heights: at or below 0.24 the list scrolls down by 0.095, and at or
        // above 0.85 it scrolls up by the same amount.
        maxScreenY = 0.85f;
        minScreenY = 0.24f;
        scrollMove = 0.095f;
    }

    public void Start() 
    { 
        teamUI = GameObject.Find("TeamUI").GetComponent<TeamUI>(); 
        listedSeat = transform.parent.GetComponent<ListedSeat>();
        myScrollBar = transform.parent.parent.parent.parent.parent.GetComponent<UIDraggablePanel>().verticalScrollBar;
    }

    public void OnClick() 
    {
        if(listedSeat.actionKick)
            teamUI.TryKickPlayerFromSeat(listedSeat.shipId, listedSeat.seatNum);
        else if(!listedSeat.activeShip)
            teamUI.TryTakePendingSeat(listedSeat.shipId, listedSeat.seatNum);
        else
            teamUI.TryTakeActiveSeat(listedSeat.transformViewID, listedSeat.seatNum);
    }

    // whenever we select this button
    public void OnSelect()
    {
        if(myScrollBar.background.gameObject.activeInHierarchy)
        {
        	// in case we have a list constraint
        	if(setScrollToBottom)
        		myScrollBar.scrollValue = 1;
        	else if(setScrollToTop)
        		myScrollBar.scrollValue = 0;
        	else
        	{
                // do scroll movements
                Vector3 screenPosition = UICamera.currentCamera.WorldToViewportPoint(transform.position);
                // For example, at y 0.2 with scrollValue 0.5 the value becomes 0.595; near the end
                // it is clamped to 1.
                if(screenPosition.y <= minScreenY)
                    myScrollBar.scrollValue = Mathf.Min(1, myScrollBar.scrollValue + scrollMove);
                if(screenPosition.y >= maxScreenY)
                    myScrollBar.scrollValue = Mathf.Max(0, myScrollBar.scrollValue - scrollMove);
        	}
        } else
            myScrollBar.scrollValue = 0;
    }
}
