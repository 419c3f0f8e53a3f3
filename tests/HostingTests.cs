/*
 * Drives the main menu's server settings and checks that they reach the hosted game. It also
 * checks that the arrow keys clamp a numeric field. A dedicated server started from a properties
 * file must keep its description and gravity wells in PlayerPrefs.
 */
using GameHost;
using UnityEngine;
using Xunit;

public class HostingTests
{
    [Fact]
    public void AGameHostedFromTheMenuUsesTheTypedSettings()
    {
        TestGame.MainMenu(false);
        OptionsTests.Get<UIInput>("Input - Players").text = "8";
        OptionsTests.Get<UIInput>("Input - Sectors").text = "3";
        OptionsTests.Get<UIInput>("Input - Resources").text = "20";
        CreateDedicatedServer create = Levels.Menu.createServer;
        Assert.True(TestGame.RunUntil(() => create.collider.enabled, 10f));
        create.SendMessage("OnClick");
        Assert.True(TestGame.RunUntil(() => Levels.Assault != null, 1f));

        // Eight typed players give 7 connections, one fewer than the number typed.
        Assert.Equal(7, Network.maxConnections);
        Assert.True(TestGame.RunUntil(() => TestGame.All<SectorObjects>().Length > 0, 30f));
        Assert.Equal(20, Levels.Assault.pManager.startingRes);
        Assert.Equal(3, TestGame.All<SectorObjects>().Length);
    }

    [Fact]
    public void TheArrowKeysChangeAFieldWithinItsMinAndMax()
    {
        TestGame.MainMenu(false);
        UIInput sectors = OptionsTests.Get<UIInput>("Input - Sectors");
        int max = sectors.GetComponent<InputModifier>().max;
        // Starting at the field's max, RightArrow must leave it at max and LeftArrow must bring it
        // to max - 1.
        sectors.text = max.ToString();
        sectors.selected = true;
        foreach (string key in new[] { "RightArrow", "LeftArrow" })
        {
            Host.PressKey(key);
            Host.Step();
            Host.ReleaseKey(key);
            Assert.Equal((key == "RightArrow" ? max : max - 1).ToString(), sectors.text);
        }
    }

    [Fact]
    public void ADedicatedServerKeepsItsNameAndGravityWellsFromTheFile()
    {
        // The properties text is edited so that its ignored=25 line becomes gravWells=40.
        TestGame.MainMenu(true, port => TestGame.Properties(port).Replace("ignored=25", "gravWells=40"));
        Assert.True(TestGame.RunUntil(() => Levels.Assault != null, 10f));
        Assert.Equal("Test server", PlayerPrefs.GetString("ServerDesc"));
        Assert.Equal(40, PlayerPrefs.GetInt("ServerGravWells"));
    }
}
