/*
 * Lists the team's ships by creating one ListedShip row per ship from listedShipPrefab under
 * shipGrid, instead of using a fixed pool. After creation, rows are patched in place by AddPlayer,
 * RemovePlayerPending, RemovePlayerActive, SwitchSeats and ConvertPendingShipToActive, each of
 * which finds its row in listedShips by shipId. RebuildList destroys all rows, lists the team's
 * active ships and then the supplied pending ships, and relinks keyboard navigation.
 * BuildButtonKeysLinks links rows by neighbouring shipId, with gridUpKey and gridDownKey as the
 * two ends. Scroll jumps are requested through flags that the next Update consumes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class ShipLister : MonoBehaviour
{
	public UIGrid shipGrid;
	public Transform listedShipPrefab;
	/// <summary>
	/// Every row ListShip has created since the last reset; all lookups by shipId search this list.
	/// </summary>
	public List<ListedShip> listedShips;
	public UIButton launchButton;
	public PlayerManager pManager;
	public UIScrollBar scrollBar;
	public UIDraggablePanel dragPanel;
	/// <summary>
	/// Deferred scroll requests, cleared by Update once applied.
	/// </summary>
	public bool setToBottom;
	public bool setToTop;
	public UIButtonKeys gridUpKey;
	public UIButtonKeys gridDownKey;
	
	public ShipLister()
	{
		listedShips = new System.Collections.Generic.List<ListedShip>();
	}

	public virtual void Update()
	{
		// Repositioning every frame lays out rows added or destroyed since the last frame.
		shipGrid.Reposition();
		if (setToBottom)
		{
			// A scrollValue of 1 puts the view at the bottom and 0 at the top.
			scrollBar.scrollValue = 1;
			setToBottom = false;
		}
		if (setToTop)
		{
			scrollBar.scrollValue = 0;
			setToTop = false;
		}
	}

	public virtual void SetToTop()
	{
		setToTop = true;
	}

	/// <summary>
	/// Null entries, such as rows already destroyed, are skipped. Afterwards the list is replaced
	/// rather than cleared.
	/// </summary>
	public virtual void ResetList()
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(listedShips);
		ListedShip listedShip;
		while (enumerator.MoveNext())
		{
			object item = enumerator.Current;
			listedShip = ((ListedShip)(RuntimeServices.Coerce(item, typeof(ListedShip))));
			if (listedShip)
			{
				Object.Destroy(listedShip.gameObject);
				UnityRuntimeServices.Update(enumerator, listedShip);
			}
		}
		listedShips = new System.Collections.Generic.List<ListedShip>();
	}

	public virtual void UpdateAllKeys()
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(listedShips);
		ListedShip ship;
		while (enumerator.MoveNext())
		{
			object item = enumerator.Current;
			ship = ((ListedShip)(RuntimeServices.Coerce(item, typeof(ListedShip))));
			BuildButtonKeysLinks(ship);
			UnityRuntimeServices.Update(enumerator, ship);
		}
	}

	/// <summary>
	/// Active team ships are listed whenever they have seats, even if full. The pending ships are
	/// not filtered by team here, and localShip is false, so a rebuild never scrolls. UpdateAllKeys
	/// relinks every row once all rows exist.
	/// </summary>
	public virtual void RebuildList(List<PendingTeamShip> pendingShips, int team)
	{
		ResetList();
		GameObject[] ships = GameObject.FindGameObjectsWithTag("Ship");
		foreach (GameObject ship in ships)
		{
			ShipInfo shipInfo = ((ShipInfo)(ship.GetComponent(typeof(ShipInfo))));
			if (((shipInfo.team == team) && (shipInfo.seats > 0)))
			{
				ListActiveShip(ship.transform);
			}
		}
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(pendingShips);
		PendingTeamShip pShip;
		while (enumerator.MoveNext())
		{
			object item = enumerator.Current;
			pShip = ((PendingTeamShip)(RuntimeServices.Coerce(item, typeof(PendingTeamShip))));
			ListPendingShip(pShip, false);
			UnityRuntimeServices.Update(enumerator, pShip);
		}
		UpdateAllKeys();
	}

	/// <summary>
	/// Finds the rows with the nearest lower and nearest higher shipId and links this row between
	/// them. Example: with ids 2, 5 and 9, row 5 gets up 2 and down 9. Row 2 has no lower
	/// neighbour, so gridUpKey.selectOnDown points at its first button. Grid keys are passed only
	/// when no neighbour exists on that side.
	/// </summary>
	public virtual void BuildButtonKeysLinks(ListedShip listedShip)
	{
		ListedShip upShip = null;
		ListedShip downShip = null;
		// Destroy takes effect only at the end of the frame, so rows removed by ResetList are
		// still children here; filtering by listedShips leaves them out.
		ListedShip[] allListedShips = System.Array.FindAll(GetComponentsInChildren<ListedShip>(true), listedShips.Contains);
		foreach (ListedShip other in allListedShips)
		{
			if (((other.shipId < listedShip.shipId) && (((upShip == null) || (other.shipId > upShip.shipId)))))
			{
				upShip = other;
			}
			if (((other.shipId > listedShip.shipId) && (((downShip == null) || (other.shipId < downShip.shipId)))))
			{
				downShip = other;
			}
		}
		UIButtonKeys upKeys = null;
		UIButtonKeys downKeys = null;
		if ((upShip == null))
		{
			upKeys = gridUpKey;
			gridUpKey.selectOnDown = listedShip.GetFirstButtonKey();
		}
		else
		{
			upShip.UpdateDownKeys(listedShip.GetFirstButtonKey(), listedShip);
		}
		if ((downShip == null))
		{
			downKeys = gridDownKey;
			gridDownKey.selectOnUp = listedShip.GetFirstButtonKey();
		}
		else
		{
			downShip.UpdateUpKeys(listedShip.GetFirstButtonKey(), listedShip);
		}
		listedShip.InitButtonKeys(upKeys, downKeys, upShip, downShip);
	}

	public virtual void ListActiveShip(Transform ship)
	{
		// The ability name is found by indexing teamUI.abilitynames with the ship's myAbility.
		String activeName = pManager.teamUI.abilitynames[((ShipInfo)(ship.GetComponent(typeof(ShipInfo)))).myAbility];
		ListShip(((ShipInfo)(ship.GetComponent(typeof(ShipInfo)))), -1, ((ShipInfo)(ship.GetComponent(typeof(ShipInfo)))).GetPlayers(), ((ShipInfo)(ship.GetComponent(typeof(ShipInfo)))).shipId, activeName, ship, false);
	}

	public virtual void ListPendingShip(PendingTeamShip newShip, bool localShip)
	{
		ListShip(((ShipInfo)(newShip.shipPrefab.GetComponent(typeof(ShipInfo)))), newShip.owner, newShip.players, newShip.id, newShip.abilityDesc, null, localShip);
	}

	public virtual void ListShip(ShipInfo shipInfo, int ownerId, Dictionary<int,int> players, int shipId, string abilityName, Transform ship, bool localShip)
	{
		// The row is reparented under the grid, then its local scale is reset to 1.
		Transform newShip = (Transform)(Object.Instantiate(listedShipPrefab, shipGrid.transform.position, shipGrid.transform.rotation));
		newShip.transform.parent = shipGrid.transform;
		newShip.transform.localScale = new Vector3(1, 1, 1);
		// Zero-padding makes name order match id order up to 999; for example, id 7 becomes 007-
		// and sorts before 012-.
		newShip.name = ((shipId.ToString("D3") + "-") + newShip.name);
		ListedShip newShipButton = ((ListedShip)(newShip.GetComponent(typeof(ListedShip))));
		listedShips.Add(newShipButton);
		newShipButton.ownerId = ownerId;
		newShipButton.nameLabel.text = shipInfo.shipName;
		newShipButton.locLabel.text = "Shipyard";
		newShipButton.shipId = shipId;
		newShipButton.abilityLabel.text = abilityName;
		newShipButton.seats = shipInfo.seats;
		for (int i = 0; (i < newShipButton.seatGrid.seats.Length); i++)
		{
			ListedSeat seat = newShipButton.seatGrid.seats[i];
			if ((shipInfo.seats > i))
			{
				seat.gameObject.SetActive(true);
				int cost = shipInfo.gunnerCost;
				// The owner of the ship sees its seats at cost 0.
				if ((ownerId == pManager.GetLocalId()))
				{
					cost = 0;
				}
				seat.InitSeat(shipInfo.seatDescriptions[i], i, shipId, false, cost);
				if (players.ContainsKey(i))
				{
					// Recording playerId lets the Remove methods find this player's seat later.
					seat.playerId = players[i];
					UpdateListedSeat(players[i], ownerId, false, seat.seatButton, i, cost);
				}
				else
				{
					ClearListedSeat(seat.seatButton, cost, seat.description);
				}
			}
			else
			{
				seat.gameObject.SetActive(false);
			}
		}
		// Only active ships pass a transform; they are switched to active state immediately.
		if (ship)
		{
			ConvertPendingShipToActive(ship.networkView.viewID, shipId);
		}
		//build the button links off to other buttons
		BuildButtonKeysLinks(newShipButton);
		shipGrid.Reposition();
		// Scrolls to the bottom for the local player's ship only while the scroll bar's Background
		// child is active.
		if ((localShip && scrollBar.transform.Find("Background").gameObject.activeSelf))
		{
			setToBottom = true;
		}
	}

	/// <summary>
	/// Clears the player's old seat on that ship, then fills the new seat as an active seat.
	/// </summary>
	public virtual void SwitchSeats(int to, int shipId, int playerId)
	{
		RemovePlayerActive(playerId, shipId);
		AddPlayer(shipId, to, playerId, true);
	}

	/// <summary>
	/// Uses seat as a direct index into the row's seat grid. playerId is set even when the seat has
	/// no button to redraw.
	/// </summary>
	public virtual void AddPlayer(int shipId, int seat, int player, bool active)
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(listedShips);
		ListedShip ship;
		ListedSeat listedSeat;
		while (enumerator.MoveNext())
		{
			object item = enumerator.Current;
			ship = ((ListedShip)(RuntimeServices.Coerce(item, typeof(ListedShip))));
			if ((ship.shipId == shipId))
			{
				listedSeat = ship.seatGrid.seats[seat];
				UnityRuntimeServices.Update(enumerator, ship);
				listedSeat.playerId = player;
				if (listedSeat.seatButton)
				{
					UpdateListedSeat(player, ship.ownerId, active, listedSeat.seatButton, seat, listedSeat.cost);
					UnityRuntimeServices.Update(enumerator, ship);
				}
			}
		}
	}

	public virtual void RemovePlayerPending(int seat, PendingTeamShip ship)
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(listedShips);
		ListedShip lShip;
		ListedSeat listedSeat;
		while (enumerator.MoveNext())
		{
			object item = enumerator.Current;
			lShip = ((ListedShip)(RuntimeServices.Coerce(item, typeof(ListedShip))));
			if ((lShip.shipId == ship.id))
			{
				listedSeat = lShip.seatGrid.seats[seat];
				UnityRuntimeServices.Update(enumerator, lShip);
				// This is the counterpart of UpdateListedSeat: when the local player leaves the
				// pilot seat, Launch is disabled again.
				if (seat == 0 && listedSeat.playerId == pManager.GetLocalId())
					SetClickable(false, launchButton);
				listedSeat.playerId = -1;
				ClearListedSeat(listedSeat.seatButton, listedSeat.cost, listedSeat.description);
			}
		}
	}

	/// <summary>
	/// Clears every seat on that ship that holds the player.
	/// </summary>
	public virtual void RemovePlayerActive(int player, int shipId)
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(listedShips);
		ListedShip ship;
		int i;
		ListedSeat seat;
		while (enumerator.MoveNext())
		{
			object item = enumerator.Current;
			ship = ((ListedShip)(RuntimeServices.Coerce(item, typeof(ListedShip))));
			if ((ship.shipId == shipId))
			{
				i = 0;
				while ((i < ship.seatGrid.seats.Length))
				{
					seat = ship.seatGrid.seats[i];
					UnityRuntimeServices.Update(enumerator, ship);
					if ((seat.playerId == player))
					{
						seat.playerId = -1;
						ClearListedSeat(seat.seatButton, seat.cost, seat.description);
					}
					i++;
				}
			}
		}
	}

	/// <summary>
	/// A seat held by a bot is shown as takeable at its cost and stays clickable. Only seats held
	/// by other humans count as full. A full seat keeps its current colour, while other non-local
	/// seats turn white. Unlike the pool version, seat 0 enables Launch even on an active ship.
	/// </summary>
	public virtual void UpdateListedSeat(int id, int owner, bool activeShip, UIButton seatButton, int seatNum, int seatCost)
	{
		PlayerData player = pManager.LookupPlayerWithoutTeam(id);
		if (player != null)
		{
			UILabel playerLabel = ((UILabel)(seatButton.transform.Find("Label - Player").GetComponent(typeof(UILabel))));
			UILabel actionLabel = ((UILabel)(seatButton.transform.Find("Label - Action").GetComponent(typeof(UILabel))));
			playerLabel.text = player.name;
			bool isFull = false;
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
			else if (player.bot)
			{
				((ListedSeat)(seatButton.transform.parent.GetComponent(typeof(ListedSeat)))).actionKick = false;
				actionLabel.text = ((("Take Seat\n(Cost: " + seatCost) + ")"));
				SetClickable(true, seatButton);
				isFull = false;
			}
			else
			{
				((ListedSeat)(seatButton.transform.parent.GetComponent(typeof(ListedSeat)))).actionKick = false;
				actionLabel.text = "Occupied";
				SetClickable(false, seatButton);
				isFull = true;
			}
			if ((id == pManager.GetLocalId()))
			{
				seatButton.defaultColor = Color.green;
				((UISprite)seatButton.tweenTarget.GetComponent(typeof(UISprite))).color = Color.green;
				if ((seatNum == 0))
				{
					SetClickable(true, launchButton);
				}
			}
			else if ((!isFull))
			{
				seatButton.defaultColor = Color.white;
				((UISprite)seatButton.tweenTarget.GetComponent(typeof(UISprite))).color = Color.white;
			}
		}
	}

	/// <summary>
	/// A missing button is ignored. desc replaces the Empty text.
	/// </summary>
	public virtual void ClearListedSeat(UIButton seatButton, int seatCost, string desc)
	{
		if (seatButton)
		{
			UILabel playerLabel = ((UILabel)(seatButton.transform.Find("Label - Player").GetComponent(typeof(UILabel))));
			UILabel actionLabel = ((UILabel)(seatButton.transform.Find("Label - Action").GetComponent(typeof(UILabel))));
			playerLabel.text = desc;
			actionLabel.text = ((("Take Seat\n(Cost: " + seatCost) + ")"));
			((ListedSeat)(seatButton.transform.parent.GetComponent(typeof(ListedSeat)))).actionKick = false;
			SetClickable(true, seatButton);
			seatButton.defaultColor = Color.white;
			((UISprite)seatButton.tweenTarget.GetComponent(typeof(UISprite))).color = Color.white;
		}
	}

	public virtual void SetClickable(bool enableButton, UIButton button)
	{
		button.UpdateColor(enableButton, true);
		button.collider.enabled = enableButton;
		if ((!enableButton))
		{
			((UISprite)button.tweenTarget.GetComponent(typeof(UISprite))).color = button.disabledColor;
		}
	}

	/// <summary>
	/// Binds the row to the spawned ship with the matching view id. The row is marked active and
	/// its seats are marked non-kickable, even if no ship matches the view id.
	/// </summary>
	public virtual void ConvertPendingShipToActive(NetworkViewID viewID, int shipId)
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(listedShips);
		ListedShip listedShip;
		while (enumerator.MoveNext())
		{
			object item = enumerator.Current;
			listedShip = ((ListedShip)(RuntimeServices.Coerce(item, typeof(ListedShip))));
			if ((listedShip.shipId == shipId))
			{
				GameObject[] activeShips = GameObject.FindGameObjectsWithTag("Ship");
				foreach (GameObject ship in activeShips)
				{
					if ((((NetworkView)(ship.GetComponent(typeof(NetworkView)))).viewID == viewID))
					{
						listedShip.SetMyShip(ship.transform);
						UnityRuntimeServices.Update(enumerator, listedShip);
						break;
					}
				}
				listedShip.pending = false;
				UnityRuntimeServices.Update(enumerator, listedShip);
				for (int i = 0; (i < listedShip.seatGrid.seats.Length); i++)
				{
					ListedSeat seat = listedShip.seatGrid.seats[i];
					UnityRuntimeServices.Update(enumerator, listedShip);
					seat.actionKick = false;
					seat.activeShip = true;
					seat.transformViewID = viewID;
				}
			}
		}
	}

	public virtual void Main()
	{
	}
}
