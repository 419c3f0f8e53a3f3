/*
 * Launches an interceptor with the hosting player as pilot and checks the HUD. It expects full
 * health, a weapon name and the player's name on the first crew label. Under thrust the speed must
 * be nonzero, and health must be near half after a hit. The FPS label must show after its key.
 */
using GameHost;
using UnityEngine;
using Xunit;

public class HudTests
{
    [Fact]
    public void ALaunchedShipsHudShowsItsCrewWeaponSpeedAndFpsAndAHitLowersItsHealth()
    {
        AssaultScene level = TestServer.Host();
        GameObject.Find("Button - Team 1").SendMessage("OnClick");
        int me = level.pManager.GetLocalId();
        // Launched with the local player as its pilot, as TeamUI.LaunchShip does.
        ShipInfo ship = ((Transform)Network.Instantiate(level.teamUI.interceptor, TestRound.Base(1).transform.position + Vector3.up * 500f, Quaternion.identity, 0)).GetComponent<ShipInfo>();
        // The seat list string names the local player for seat 0.
        ship.networkView.RPC("InitShip", RPCMode.AllBuffered, 1, me + ",", -1, 1);
        ship.InitSeat(0, 0, me);
        Host.Run(1f);
        HUDHealth hud = level.teamUI.hudHP;
        Assert.True(hud.gameObject.activeInHierarchy);
        Assert.Equal(1f, hud.health.sliderValue);
        Assert.NotEqual("", level.teamUI.hudWeapon.weaponName.text);
        Assert.StartsWith(level.pManager.LookupPlayerWithoutTeam(me).name, level.teamUI.hudCrew.crewLabels[0].text);

        ship.GetComponent<PlayerControls>().thrustInput = 1f;
        // Damage of half the current hit points should bring the health slider to about 0.5, hence
        // the 0.4 to 0.6 range.
        ship.ApplyDamage(Mathf.CeilToInt(ship.hitPoints / 2), 0, "Test Gun", ship.transform.position, Vector3.up, false, false, false, 0);
        Host.Run(1f);
        Assert.InRange(hud.health.sliderValue, 0.4f, 0.6f);
        Assert.NotEqual("0", TestGame.All<PilotData>()[0].speed.text);

        UILabel fps = GameObject.Find("FPS Counter").GetComponent<FPSCounter>().fpsLabel;
        Host.PressKey(cInput.GetText("showfps", 1));
        Host.Run(1f);
        Assert.True(fps.enabled);
        Assert.Equal("50", fps.text);
    }
}
