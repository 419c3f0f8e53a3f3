/*
 * Keeps a fixed pool of preallocated rows (shipList) filled with the ships the local team can
 * join. The rows are redrawn every refreshRate seconds. RefreshList disables the launch button,
 * then fills rows in a fixed order: the local player's own pending ship, then active team ships
 * with an empty seat, then the team's other pending ships. After that it hides every leftover row.
 * listIndex is the shared cursor into the pool: each Create method takes the row it points at and
 * advances it, and RefreshList resets it to zero when done. The launch button comes back only
 * through UpdateListedSeat, when the local player holds seat 0 of a pending ship.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class ShipListUpdater : MonoBehaviour
{
	public UIGrid shipGrid;
	public UIButton launchButton;
	private TeamUI teamUI;
	private PlayerManager pManager;
	/// <summary>
	/// Seconds between rebuilds; the constructor sets it to 0.1.
	/// </summary>
	private float refreshRate;
	private float lastRefresh;
	public GameObject[] shipList;
	/// <summary>
	/// Next unused row in shipList; it must be zero when a rebuild starts, or the rows drawn first
	/// would be skipped.
	/// </summary>
	private int listIndex;
	
	public ShipListUpdater()
	{
		refreshRate = 0.1f;
	}

	public virtual void Start()
	{
		teamUI = ((TeamUI)(GameObject.Find("TeamUI").GetComponent(typeof(TeamUI))));
		pManager = ((PlayerManager)(GameObject.Find("PlayerManager").GetComponent(typeof(PlayerManager))));
		// Backdating by one period means about a full period has already passed at the first
		// Update, so the list draws without an initial wait.
		lastRefresh = Time.time - refreshRate;
	}

	public virtual void Update()
	{
		// Rebuild once refreshRate seconds or more have passed since the last completed rebuild.
		if ((!((Time.time - lastRefresh) < refreshRate)))
		{
			RefreshList();
		}
	}

	public virtual void RefreshList()
	{
		// If teamUI is unset, nothing is drawn and lastRefresh is not advanced, so the check
		// repeats every frame.
		if (teamUI)
		{
			// Launch starts disabled on every rebuild and is re-enabled only while the local
			// player is still in the pilot seat of a pending ship.
			SetClickable(false, launchButton);
			// The call order sets the row order, so the player's own pending ship, when present,
			// always lands in row 0.
			DrawMyPendingShip();
			DrawActiveShips();
			DrawPendingShips();
			// Rows not reused this pass would otherwise keep showing ships from the previous pass.
			DeactivateRemainingList();
			listIndex = 0;
			lastRefresh = Time.time;
		}
	}

	public virtual void DeactivateRemainingList()
	{
		// Example: with 8 rows and 3 filled, this hides rows 3 to 7 and leaves listIndex at 8
		// until RefreshList resets it.
		while ((listIndex < shipList.Length))
		{
			GameObject listItem = shipList[listIndex];
			// Null entries are skipped but still counted, so the cursor still reaches the end of
			// the pool.
			if (listItem)
			{
				listItem.SetActive(false);
			}
			listIndex++;
		}
	}

	/// <summary>
	/// Destroys every child of shipGrid instead of hiding pooled rows; Unity defers Destroy to the
	/// end of the frame, so enumerating the children while destroying them does not disturb the
	/// loop.
	/// </summary>
	public virtual void ClearList()
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(shipGrid.transform);
		while (enumerator.MoveNext())
		{
			object item = enumerator.Current;
			Transform t = item as Transform;
			UnityRuntimeServices.Update(enumerator, item);
			UnityEngine.Object.Destroy(t.gameObject);
		}
	}

	public virtual void DrawMyPendingShip()
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(teamUI.pendingShips);
		PendingTeamShip ship;
		while (enumerator.MoveNext())
		{
			object item = enumerator.Current;
			ship = ((PendingTeamShip)(RuntimeServices.Coerce(item, typeof(PendingTeamShip))));
			// Stops at the first match, so at most one row is used even if several entries share
			// the id; the bounds check protects a full pool.
			if (((teamUI.myPendingShipId == ship.id) && (listIndex < shipList.Length)))
			{
				CreatePendingListedShip(ship);
				UnityRuntimeServices.Update(enumerator, ship);
				break;
			}
		}
	}

	public virtual void DrawActiveShips()
	{
		GameObject[] ships = GameObject.FindGameObjectsWithTag("Ship");
		foreach (GameObject ship in ships)
		{
			ShipInfo shipInfo = ((ShipInfo)(ship.GetComponent(typeof(ShipInfo))));
			// Only ships of the local team with seats and at least one empty seat are listed; the
			// bounds check keeps a full pool from overflowing.
			if (((shipInfo.team == teamUI.GetLocalTeam()) && (shipInfo.seats > 0) && (shipInfo.HasEmptySeats()) && (listIndex < shipList.Length)))
			{
				CreateActiveListedShip(ship.transform);
			}
		}
	}

	/// <summary>
	/// The caller must have checked listIndex against the pool size. Each active seat is drawn
	/// through UpdateListedSeat with owner -1 and activeShip true, so occupied seats always fall
	/// into the Occupied branch and stay unclickable.
	/// </summary>
	public virtual void CreateActiveListedShip(Transform ship)
	{
		ShipInfo shipInfo = ((ShipInfo)(ship.GetComponent(typeof(ShipInfo))));
		GameObject row = shipList[listIndex];
		listIndex++;
		row.SetActive(true);
		UILabel nameLabel = ((UILabel)(row.transform.Find("NameLabel").GetComponent(typeof(UILabel))));
		nameLabel.text = shipInfo.shipName;
		UILabel locationLabel = ((UILabel)(row.transform.Find("Location").GetComponent(typeof(UILabel))));
		PilotControls pc = ((PilotControls)(ship.GetComponent(typeof(PilotControls))));
		// A ship with no current sector is shown as Hypering.
		if (pc.currentSector)
		{
			locationLabel.text = ("Sector " + pc.currentSector.sectorName);
		}
		else
		{
			locationLabel.text = "Hypering";
		}
		SeatGrid grid = ((SeatGrid)(row.transform.GetComponentInChildren(typeof(SeatGrid))));
		if (((bool)(grid) && grid.seats != null))
		{
			for (int i = 0; (i < grid.seats.Length); i++)
			{
				ListedSeat seat = grid.seats[i];
				// Shows only as many seat widgets as the ship has seats; for example, a 2-seat
				// ship on a 4-seat grid shows seats 0 and 1 and hides 2 and 3.
				if ((shipInfo.seats > i))
				{
					seat.gameObject.SetActive(true);
					ListedSeat ls = ((ListedSeat)(seat.GetComponent(typeof(ListedSeat))));
					ls.InitSeat(shipInfo.seatDescriptions[i], i, -1, true, shipInfo.gunnerCost);
					ls.transformViewID = ship.networkView.viewID;
					if (shipInfo.GetPlayers().ContainsKey(i))
					{
						UpdateListedSeat(shipInfo.GetPlayers()[i], -1, true, ((UIButton)(seat.transform.Find("Button").GetComponent(typeof(UIButton)))), i);
					}
					else
					{
						// Empty seats on active ships always show the full gunnerCost; only
						// pending ships waive the cost for their owner.
						int cost = shipInfo.gunnerCost;
						ClearListedSeat(((UIButton)(seat.transform.Find("Button").GetComponent(typeof(UIButton)))), cost);
					}
				}
				else
				{
					seat.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Skips the local player's own pending ship, which DrawMyPendingShip already placed first, and
	/// skips pending ships of other teams.
	/// </summary>
	public virtual void DrawPendingShips()
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(teamUI.pendingShips);
		PendingTeamShip ship;
		while (enumerator.MoveNext())
		{
			object item = enumerator.Current;
			ship = ((PendingTeamShip)(RuntimeServices.Coerce(item, typeof(PendingTeamShip))));
			if (((teamUI.myPendingShipId != ship.id) && (listIndex < shipList.Length) && (ship.team == teamUI.GetLocalTeam())))
			{
				CreatePendingListedShip(ship);
				UnityRuntimeServices.Update(enumerator, ship);
			}
		}
	}

	/// <summary>
	/// A pending ship is not spawned yet, so its name and seat count come from the prefab's
	/// ShipInfo and its location is fixed to Shipyard; ownerId is stored on the row.
	/// </summary>
	public virtual void CreatePendingListedShip(PendingTeamShip pShip)
	{
		ShipInfo shipInfo = ((ShipInfo)(pShip.shipPrefab.GetComponent(typeof(ShipInfo))));
		GameObject row = shipList[listIndex];
		listIndex++;
		row.SetActive(true);
		ListedShip listedShip = ((ListedShip)(row.GetComponent(typeof(ListedShip))));
		listedShip.ownerId = pShip.owner;
		UILabel nameLabel = ((UILabel)(row.transform.Find("NameLabel").GetComponent(typeof(UILabel))));
		nameLabel.text = shipInfo.shipName;
		UILabel locationLabel = ((UILabel)(row.transform.Find("Location").GetComponent(typeof(UILabel))));
		locationLabel.text = "Shipyard";
		SeatGrid grid = ((SeatGrid)(row.transform.GetComponentInChildren(typeof(SeatGrid))));
		if (grid)
		{
			for (int i = 0; (i < grid.seats.Length); i++)
			{
				ListedSeat seat = grid.seats[i];
				if ((shipInfo.seats > i))
				{
					seat.gameObject.SetActive(true);
					ListedSeat ls = ((ListedSeat)(seat.GetComponent(typeof(ListedSeat))));
					ls.InitSeat(shipInfo.seatDescriptions[i], i, pShip.id, false, shipInfo.gunnerCost);
					if (pShip.players.ContainsKey(i))
					{
						UIButton seatButton = ((UIButton)(seat.transform.Find("Button").GetComponent(typeof(UIButton))));
						UpdateListedSeat(pShip.players[i], pShip.owner, false, seatButton, i);
					}
					else
					{
						int cost = shipInfo.gunnerCost;
						// The owner of a pending ship sees its empty seats at cost 0.
						if ((pShip.owner == pManager.GetLocalId()))
						{
							cost = 0;
						}
						ClearListedSeat(((UIButton)(seat.transform.Find("Button").GetComponent(typeof(UIButton)))), cost);
					}
				}
				else
				{
					seat.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Resets a seat to Empty with its cost, clears actionKick and makes it clickable.
	/// </summary>
	public virtual void ClearListedSeat(UIButton seatButton, int seatCost)
	{
		UILabel playerLabel = ((UILabel)(seatButton.transform.Find("Label - Player").GetComponent(typeof(UILabel))));
		UILabel actionLabel = ((UILabel)(seatButton.transform.Find("Label - Action").GetComponent(typeof(UILabel))));
		playerLabel.text = "Empty";
		actionLabel.text = ((("Take Seat\n(Cost: " + seatCost) + ")"));
		((ListedSeat)(seatButton.transform.parent.GetComponent(typeof(ListedSeat)))).actionKick = false;
		SetClickable(true, seatButton);
		seatButton.defaultColor = Color.white;
	}

	/// <summary>
	/// Chooses the seat action: the owner of a pending ship sees Kick on other players' seats, the
	/// local player on a pending ship sees Leave, and every other case shows Occupied. An id with
	/// no PlayerData leaves the seat's previous labels untouched.
	/// </summary>
	public virtual void UpdateListedSeat(int id, int owner, bool activeShip, UIButton seatButton, int seatNum)
	{
		PlayerData player = pManager.LookupPlayerWithoutTeam(id);
		if (player != null)
		{
			UILabel playerLabel = ((UILabel)(seatButton.transform.Find("Label - Player").GetComponent(typeof(UILabel))));
			UILabel actionLabel = ((UILabel)(seatButton.transform.Find("Label - Action").GetComponent(typeof(UILabel))));
			playerLabel.text = player.name;
			if (((!activeShip && (owner == pManager.GetLocalId())) && (id != pManager.GetLocalId())))
			{
				actionLabel.text = "Kick";
				((ListedSeat)(seatButton.transform.parent.GetComponent(typeof(ListedSeat)))).actionKick = true;
				SetClickable(true, seatButton);
			}
			else if (((!activeShip && (id == pManager.GetLocalId()))))
			{
				actionLabel.text = "Leave";
				((ListedSeat)(seatButton.transform.parent.GetComponent(typeof(ListedSeat)))).actionKick = true;
				SetClickable(true, seatButton);
			}
			else
			{
				actionLabel.text = "Occupied";
				((ListedSeat)(seatButton.transform.parent.GetComponent(typeof(ListedSeat)))).actionKick = false;
				SetClickable(false, seatButton);
			}
			if ((id == pManager.GetLocalId()))
			{
				// Green marks the local player's own seat.
				seatButton.defaultColor = Color.green;
				// Seat 0 is the pilot seat; sitting in it on a pending ship is what enables Launch.
				if (((seatNum == 0) && !activeShip))
				{
					SetClickable(true, launchButton);
				}
			}
			else
			{
				seatButton.defaultColor = Color.white;
			}
		}
	}

	public virtual void SetClickable(bool enableButton, UIButton button)
	{
		// Turning off the collider stops clicks, and UpdateColor shows the state.
		button.collider.enabled = enableButton;
		button.UpdateColor(enableButton, true);
	}

	public virtual void Main()
	{
	}
}
