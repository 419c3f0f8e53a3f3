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
		Assert.False(ship.GetSeatCam(1).enabled);
	}
}
