/*
 * Drives the buy-ship UI by sending OnClick to buttons found by name, stepping the host after each
 * click so the UI reacts. It then checks the resulting pending ship's type, ability and pilot, the
 * resources taken, and the ship list entry.
 */
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

public class BuyTests
{
	static void Click(string name)
	{
		GameObject.Find(name).SendMessage("OnClick");
		Host.Step();
	}

	[Fact]
	public void AShipBoughtWithAnAbilityIsListedForTheTeamAndPaidFor()
	{
		AssaultScene level = TestServer.Host();
		Click("Button - Team 1");
		int res = level.pManager.LookupPlayerWithoutTeam(level.pManager.GetLocalId()).res;
		Click("Button - Buy Ship");
		Click("Button - 00 INTERCEPTOR");
		Collider buy = GameObject.Find("Button - Buy").collider;
		// The Buy button stays disabled until an ability is chosen.
		Assert.False(buy.enabled);
		Click("Button - 1 Flares");
		Assert.True(buy.enabled);
		Click("Button - Buy");
		PendingTeamShip ship = level.teamUI.GetPendingShips().Single();
		Assert.Equal(ShipType.INTERCEPTOR, ship.shipPrefab.GetComponent<ShipInfo>().shipType);
		Assert.Equal("Flares", ship.abilityDesc);
		Assert.Equal(level.pManager.GetLocalId(), ship.players[0]);
		// An interceptor with Flares costs the player 2 resources.
		Assert.Equal(res - 2, level.pManager.LookupPlayerWithoutTeam(level.pManager.GetLocalId()).res);
		Assert.Contains(level.teamUI.shipLister.listedShips, s => s.shipId == ship.id);
	}
}
