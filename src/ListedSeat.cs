/*
 * Holds the data for one seat entry in a ship list, which SeatButton reads to choose between
 * kicking, taking a pending seat or taking an active ship's seat. InitSeat fills it in, and shipId
 * and playerId start at -1 until they are assigned.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ListedSeat : MonoBehaviour 
{
	public UIButton launchButton;
	public PlayerManager pManager;
	public int seatNum;
	public int shipId;
	public bool actionKick;
    public bool activeShip;
    public NetworkViewID transformViewID;
    public UIButton seatButton;
    public int playerId;
    public String description;
    public int cost;

    public ListedSeat() 
    {
        shipId = -1;
        playerId = -1;
    }

    public void InitSeat(String desc, int num, int sId, bool shipIsActive, int seatCost)
    {
		description = desc;
		seatNum = num;
		shipId = sId;
		activeShip = shipIsActive;
		cost = seatCost;
    }
}
