/*
 * Every pollRate seconds, rewrites a label with the local team players who are not seated on any
 * of the team's pending ships or active ships that have seats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;
using Object = UnityEngine.Object;
using UnityScript.Lang;

[Serializable]
public class WaitingPlayers : MonoBehaviour
{
	public UILabel label;

	public PlayerManager pManager;

	public TeamUI teamUI;

	private float pollRate;
	private float lastPoll;

	public WaitingPlayers()
	{
		pollRate = 0.5f;
	}

	public virtual void Update()
	{
		// The check needs strictly more than pollRate seconds; because lastPoll starts at zero,
		// the first poll runs once Time.time passes 0.5.
		if ((!((Time.time - lastPoll) <= pollRate)))
		{
			// Collects the ids of every seated player; a player can appear more than once without
			// harm.
			List<int> playersOnShip = new System.Collections.Generic.List<int>();
			IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(teamUI.pendingShips);
			PendingTeamShip pShip;
			while (enumerator.MoveNext())
			{
				object item = enumerator.Current;
				pShip = ((PendingTeamShip)(RuntimeServices.Coerce(item, typeof(PendingTeamShip))));
				if ((pShip.team == pManager.GetLocalTeam()))
				{
					playersOnShip.AddRange(pShip.players.Values);
					UnityRuntimeServices.Update(enumerator, pShip);
				}
			}
			GameObject[] ships = GameObject.FindGameObjectsWithTag("Ship");
			foreach (GameObject ship in ships)
			{
				ShipInfo shipInfo = ((ShipInfo)(ship.GetComponent(typeof(ShipInfo))));
				if (((shipInfo.team == pManager.GetLocalTeam()) && (shipInfo.seats > 0)))
				{
					playersOnShip.AddRange(shipInfo.GetPlayers().Values);
				}
			}
			// Names are joined by commas after the prefix, for example "Waiting Players: A, B". If
			// everyone is seated, only the prefix remains.
			string names = "Waiting Players: ";
			bool first = true;
			IEnumerator playerEnumerator = UnityRuntimeServices.GetEnumerator(pManager.GetLocalTeamPlayers());
			PlayerData player;
			while (playerEnumerator.MoveNext())
			{
				object current = playerEnumerator.Current;
				player = ((PlayerData)(RuntimeServices.Coerce(current, typeof(PlayerData))));
				if (!playersOnShip.Contains(player.playerId))
				{
					if (first)
					{
						first = false;
					}
					else
					{
						names = (names + ", ");
					}
					names = (names + player.name);
					UnityRuntimeServices.Update(playerEnumerator, player);
				}
			}
			label.text = names;
			lastPoll = Time.time;
		}
	}

	public virtual void Main()
	{
	}
}
