/*
 * Checks leaving a ship through the escape menu's Abandon Ship button. It covers the local crew
 * member first, then a joined client seated as gunner on a bot's ship, whose result is read from
 * the client's logged UI text.
 */
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

public class EscapeMenuTests
{
	[Fact]
	public void MenuThenAbandonShipBringsThePlayerBackToTheShipsPanel()
	{
		ShipInfo ship = FlightKeysTests.Launched(out AssaultScene level, crew: true);
		Assert.True(ship.GetSeatCam(1).enabled);
		TestGame.Press("Menu");
		Assert.True(level.escapeMenu.escapePanel.activeSelf);
		GameObject.Find("Button - Abandon Ship").SendMessage("OnClick");
		Assert.True(TestGame.RunUntil(() => level.teamUI.shipsPanel.activeSelf, 1f));
		// The seat camera is switched off once the player is back on the ships panel.
		Assert.False(ship.GetSeatCam(1).enabled);
	}

	// A bot's ship: the server's AbandonShip boots the joined gunner from it, after sending him the AbandonShip.
	[Fact]
	public void AJoinedGunnerWhoAbandonsShipGetsTheShipListBack()
	{
		using Joiner other = new Joiner(out AssaultScene level);
		other.Type("click Button - Team 2");
		Assert.True(TestGame.RunPaced(() => other.player.team == 2, 20f), "joined team 2");
		int bot = level.pManager.GetNewPlayerId();
		level.pManager.networkView.RPC("AddPlayer", RPCMode.AllBuffered, new NetworkPlayer(), "Bot", 2, 0, 0, 0, bot, true, 15);
		// A pending ship is requested for the new bot id, giving the joiner a ship to take a seat
		// in before launch.
		level.teamUI.RequestPendingTeamShip(2, bot, 2, false, 0, "");
		PendingTeamShip ship = level.teamUI.GetPendingShips().Last();
		// The joiner waits a second for the pending ship to show, then clicks the button of seat
		// 2.
		other.Type("wait 1", "click Seat 2/Button");
		Assert.True(TestGame.RunPaced(() => ship.players.ContainsValue(other.player.playerId), 20f), "the gunner seated");
		// Queueing the pending ship launches it; the assert waits until a live ship lists the
		// joiner among its players.
		level.teamUI.QueueShip(ship.id, 2, new int[0], (int)ShipClass.CORVETTE);
		Assert.True(TestGame.RunPaced(() => TestGame.All<ShipInfo>().Any(s => s.GetPlayers().ContainsValue(other.player.playerId)), 20f), "launched");
		other.Type("wait 2", "key Escape", "wait 0.2", "click Button - Abandon Ship", "wait 1", "show Panel - Current Ships");
		// The show command makes the joiner log the panel's title label, which must read Ships.
		Assert.True(TestGame.RunPaced(() => other.Log.Contains("Panel - Current Ships/Label - Title: Ships"), 20f), "the ship list");
	}
}
