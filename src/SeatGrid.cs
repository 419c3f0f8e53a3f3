/*
 * Holds a ship entry's seats in order, which ListedShip indexes by position to link keyboard
 * navigation.
 */
using UnityEngine;

[System.Serializable]
public class SeatGrid : MonoBehaviour 
{
	public ListedSeat[] seats;
}
