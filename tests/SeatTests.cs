/*
 * Exercises the local player's team and seat choices: random team joining, seats on a pending
 * corvette, refunds, launching, the launch screen, ship-list rows and a quick second team choice
 * against a dedicated server process. Most tests start from Setup, which hosts, joins team 2, adds
 * a bot over RPC and requests a pending ship owned by the bot or the player. Seats are then taken
 * by sending OnClick to a listed row's seat buttons, as a click would.
 */
using System;
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

public class SeatTests
{
	// A player hosting on team 2, a bot of that team, and a light corvette (3 seats, gunner cost 2)
	// in the shipyard, the bot's or the player's.
	public static PendingTeamShip Setup(out AssaultScene level, out int bot, bool botsShip)
	{
		level = TestServer.Host();
		GameObject.Find("Button - Team 2").SendMessage("OnClick");
		bot = level.pManager.GetNewPlayerId();
		// The bot is added on every peer and buffered, on team 2, with the id just reserved from
		// the player manager.
		level.pManager.networkView.RPC("AddPlayer", RPCMode.AllBuffered, new NetworkPlayer(), "Bot", 2, 0, 0, 0, bot, true, 15);
		level.teamUI.RequestPendingTeamShip(2, botsShip ? bot : Me(level), 2, false, 0, "");
		Host.Run(0.1f);
		// After a tenth of a second the newest pending ship is taken to be the one just requested.
		return level.teamUI.GetPendingShips().Last();
	}

	static int Me(AssaultScene level) => level.pManager.GetLocalId();
	static int Res(AssaultScene level, int id) => level.pManager.LookupPlayerWithoutTeam(id).res;

	/// <summary>
	/// A player counts as seated either in a pending seat or aboard any spawned ship, so a bot that
	/// has already flown off still counts.
	/// </summary>
	static bool Seated(AssaultScene level, int id) =>
		level.teamUI.IsPlayerInASeat(id) || TestGame.All<ShipInfo>().Any(s => s.GetPlayers().ContainsValue(id));

	/// <summary>
	/// Finds the listed row whose ship id matches the pending ship and clicks that seat's button;
	/// First throws if no row lists it.
	/// </summary>
	static void ClickSeat(AssaultScene level, PendingTeamShip ship, int seat) =>
		level.teamUI.shipLister.listedShips.First(s => s.shipId == ship.id).seatGrid.seats[seat].seatButton.SendMessage("OnClick");

	[Fact]
	public void RandomPutsThePlayerOnATeam()
	{
		AssaultScene level = TestServer.Host();
		GameObject random = GameObject.Find("Button - Random");
		// Four passes, each starting from team 0 with the button's panel active again, so a single
		// result is not relied on.
		for (int i = 0; i < 4; i++)
		{
			level.pManager.JoinTeam(0);
			random.transform.parent.gameObject.SetActive(true);
			random.SendMessage("OnClick");
			Assert.NotEqual(0, level.pManager.GetLocalTeam());
		}
	}

	[Fact]
	public void TakingABotsSeatSeatsThePlayerAndRespawnsTheBot()
	{
		PendingTeamShip ship = Setup(out AssaultScene level, out int bot, true);
		int res = Res(level, bot);
		ClickSeat(level, ship, 0);
		Assert.Equal(Me(level), ship.players[0]);
		// Taking the bot's seat 0 gives the bot back the gunner cost of 2; the bot must then be
		// seated again within 6 seconds.
		Assert.Equal(res + 2, Res(level, bot));
		Assert.True(TestGame.RunUntil(() => Seated(level, bot), 6f));
	}

	[Fact]
	public void AFreeSeatOnAnothersShipCostsTheGunnerCost()
	{
		PendingTeamShip ship = Setup(out AssaultScene level, out int bot, true);
		int res = Res(level, Me(level));
		ClickSeat(level, ship, 1);
		Assert.Equal(Me(level), ship.players[1]);
		// The free seat 1 costs the player exactly the gunner cost, so with 15 resources the
		// player is left with 13.
		Assert.Equal(res - 2, Res(level, Me(level)));
	}

	[Fact]
	public void AKickedBotIsRefundedAndAnEmptySeatIsNotKicked()
	{
		PendingTeamShip ship = Setup(out AssaultScene level, out int bot, false);
		// The bot sits in seat 1 of the player's own ship, so the owner's click on that seat frees
		// it instead of seating the owner.
		level.teamUI.RequestTakePendingSeat(ship.id, 1, bot);
		int res = Res(level, bot);
		ClickSeat(level, ship, 1);
		Assert.False(ship.players.ContainsKey(1));
		Assert.Equal(res + 2, Res(level, bot));
		// Kicking seat 1 again, now empty, must not undo the refunded bot, which should still end
		// up seated.
		level.teamUI.TryKickPlayerFromSeat(ship.id, 1);
		Assert.True(TestGame.RunUntil(() => Seated(level, bot), 6f));
	}

	[Fact]
	public void AShipWithPlayersInSeats0And2LaunchesWithBothAboard()
	{
		PendingTeamShip ship = Setup(out AssaultScene level, out int bot, false);
		level.teamUI.RequestTakePendingSeat(ship.id, 2, bot);
		Collider launch = level.teamUI.shipLister.launchButton.collider;
		// With the bot in seat 2 and the player in seat 1 the launch button stays disabled; only
		// after the click on seat 0 is it enabled.
		ClickSeat(level, ship, 1);
		Assert.False(launch.enabled);
		ClickSeat(level, ship, 0);
		Assert.True(launch.enabled);
		launch.SendMessage("OnClick");
		Assert.True(TestGame.RunUntil(() => TestGame.All<ShipInfo>().Any(s => s.GetPlayers().ContainsValue(bot) && s.GetPlayers().ContainsValue(Me(level))), 10f));
	}

	[Fact]
	public void BoardingAQueuedShipShowsTheLaunchScreen()
	{
		PendingTeamShip ship = Setup(out AssaultScene level, out int bot, true);
		// Spawn delays of 5 seconds at team 2's base keep the queued ship waiting, so the launch
		// screen can be checked between single steps.
		foreach (HyperSpawn spawn in level.rules.GetBase(2).GetComponentsInChildren<HyperSpawn>()) spawn.spawnDelay = 5f;
		level.teamUI.QueueShip(ship.id, 2, new[] { bot }, (int)ShipClass.CORVETTE);
		level.teamUI.TakePendingSeat(ship.id, 2, bot);
		Host.Step();
		Assert.False(level.teamUI.preparingLaunchScreen.activeSelf);
		ClickSeat(level, ship, 1);
		Host.Step();
		Assert.True(level.teamUI.preparingLaunchScreen.activeSelf);
	}

	// Two flying ships listed on joining their team, the list rebuilt (as on a team change), then one destroyed.
	[Fact]
	public void ADestroyedShipsRowGoesFromARebuiltList()
	{
		AssaultScene level = TestServer.Host();
		ShipInfo[] ships = { TestServer.Ship(level.teamUI.interceptor, 2, GunneryTests.Far, Quaternion.identity), TestServer.Ship(level.teamUI.interceptor, 2, -GunneryTests.Far, Quaternion.identity) };
		// Ids 901 and 902 let the first ship's row be looked up after that ship is destroyed.
		for (int i = 0; i < 2; i++) ships[i].networkView.RPC("InitShip", RPCMode.AllBuffered, 2, "-1", -1, 901 + i);
		GameObject.Find("Button - Team 2").SendMessage("OnClick");
		level.teamUI.RebuildShipList(2);
		Host.Step();
		// Console output is captured while the ship is destroyed, so any exception logged while
		// its row is removed fails the test.
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		Network.Destroy(ships[0].gameObject);
		bool gone = TestGame.RunUntil(() => !level.teamUI.shipLister.GetComponentsInChildren<ListedShip>().Any(r => r.shipId == 901), 1f);
		// The console is restored before the assertions, so a failure does not leave output
		// redirected.
		Console.SetOut(console);
		Assert.True(gone, "its row went");
		Assert.DoesNotContain("Exception", log.ToString());
	}

	// A joined player who picks the blue team and then spectating before the first move has come back.
	[Fact]
	public void ASecondTeamChoiceBeforeTheFirstMoveArrivesStillMovesThePlayer()
	{
		TestGame.MainMenu(false);
		// The peer server reads these properties from the shared folder: two bots, three sectors
		// and this test's port.
		File.WriteAllText(Path.Combine(TestGame.Folder, "serverProperties.txt"), TestGame.Properties(TestGame.Port, bots: 2, sectors: 3));
		using System.Diagnostics.Process server = TestGame.Peer(new StringWriter(), "--dedicated", "--seconds", "120", "--data", TestGame.Folder);
		try
		{
			// RunPaced keeps frames in step with the clock while the master server list is polled
			// under the versioned game name until the server appears.
			Assert.True(TestGame.RunPaced(() => { MasterServer.RequestHostList("BattleOfTauCeti-" + Levels.Version); return MasterServer.PollHostList().Length > 0; }, 60f), "the server is up");
			Levels.Menu.quickJoin.remotePort = TestGame.Port;
			Levels.Menu.quickJoin.SendMessage("OnClick");
			Assert.True(TestGame.RunPaced(() => Levels.Assault != null && Levels.Assault.pManager.GetLocalId() > 0 && GameObject.Find("Button - Team 1") != null, 30f), "joined");
			PlayerManager p = Levels.Assault.pManager;
			Assert.True(TestGame.RunPaced(() => p.specPlayerInfo.Any(d => d.playerId == p.GetLocalId()), 10f), "listed");
			GameObject blue = GameObject.Find("Button - Team 1"), spectate = GameObject.Find("Button - Spectate");
			// Blue is clicked, its panel is made active again, and Spectate is clicked at once,
			// before the server has answered the first move.
			blue.SendMessage("OnClick");
			blue.transform.parent.gameObject.SetActive(true);
			spectate.SendMessage("OnClick");
			TestGame.RunPaced(() => false, 3f);
			// After three real seconds for both moves to come back, the player must be listed as a
			// spectator and not on team one.
			Assert.Contains(p.specPlayerInfo, d => d != null && d.playerId == p.GetLocalId());
			Assert.DoesNotContain(p.teamOnePlayerInfo, d => d.playerId == p.GetLocalId());
			// No null entry may be left in the spectator list.
			Assert.DoesNotContain(null, p.specPlayerInfo);
		}
		finally { server.Kill(); server.WaitForExit(); }
	}
}
