/*
 * Drives the options screen and checks what it saves. A key rebound there must fly a ship, survive
 * a restart and be undone by Reset Keys. Saved sound, field of view, name, crosshair, resolution
 * and quality must come back after a restart. Find, Get and Click resolve slash paths and click
 * objects. Restart resets the host but keeps the same PlayerPrefs file, so values written before
 * it are read after it.
 */
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

public class OptionsTests
{
    // The object named by the path's first step, or one below it.
    static GameObject Find(string path)
    {
        // The path splits at the first slash only: Row - ThrustForward/Button - Primary/Label
        // gives the root Row - ThrustForward and the rest Button - Primary/Label, found below it.
        string[] p = path.Split('/', 2);
        GameObject go = GameObject.Find(p[0]);
        return p.Length == 1 ? go : go.transform.Find(p[1]).gameObject;
    }

    internal static T Get<T>(string path) where T : Component => Find(path).GetComponent<T>();

    /// <summary>
    /// One step after the click lets its effects show before the caller reads anything.
    /// </summary>
    internal static void Click(string path) { Find(path).SendMessage("OnClick"); Host.Step(); }

    // The game started again on the same PlayerPrefs file, the options screen opened.
    static void Restart()
    {
        string prefs = Host.PrefsFile;
        // Host.Reset is given back the old prefs file path right after it, before any level loads.
        Host.Reset();
        Host.PrefsFile = prefs;
        Levels.Register(false);
        Host.LoadLevel("MainMenu");
        Click("Button - Options");
    }

    [Fact]
    public void AKeyReboundInTheOptionsFliesTheShipIsKeptOnRestartAndResetBringsTheDefaultBack()
    {
        TestGame.MainMenu(false);
        Click("Button - Options");
        Click("Row - ThrustForward/Button - Primary");
        // Once the primary button is clicked, the next key press becomes ThrustForward's binding.
        Host.PressKey("Alpha9");
        Host.Step();
        Host.ReleaseKey("Alpha9");
        Host.Step();
        Assert.Equal("Alpha9", Get<UILabel>("Row - ThrustForward/Button - Primary/Label").text);

        CreateDedicatedServer create = Levels.Menu.createServer;
        Assert.True(TestGame.RunUntil(() => create.collider.enabled, 10f));
        create.SendMessage("OnClick");
        Assert.True(TestGame.RunUntil(() => Levels.Assault != null, 1f));
        Assert.True(TestGame.RunUntil(() => GameObject.FindGameObjectWithTag("Sector") != null, 30f));
        Vector3 start = GameObject.FindGameObjectWithTag("Sector").transform.position;
        ShipInfo ship = TestServer.Ship(Levels.Assault.teamUI.interceptor, 1, start, Quaternion.identity);
        Host.Step();
        ship.InitSeat(0, 0, Levels.Assault.pManager.GetLocalId());
        Screen.lockCursor = true;
        Host.PressKey("Alpha9");
        // Holding the rebound key must carry the ship more than 20 units along z within five
        // seconds.
        Assert.True(TestGame.RunUntil(() => ship.transform.position.z > start.z + 20f, 5f), "flew forward");

        Restart();
        Assert.Equal("Alpha9", cInput.GetText("ThrustForward", 1));
        Click("Button - Reset Keys");
        Assert.Equal("W", Get<UILabel>("Row - ThrustForward/Button - Primary/Label").text);
    }

    [Fact]
    public void OptionsSavedAreLoadedBackOnTheNextStart()
    {
        TestGame.MainMenu(false);
        Click("Button - Options");
        Get<UISlider>("Slider - Sound").sliderValue = 0.5f;
        Get<UISlider>("Slider - Field of View").sliderValue = 0.5f;
        Get<UIInput>("Input - Name").text = "Ace";
        Get<UIPopupList>("Popup - Crosshair").selection = "Red";
        Get<UIPopupList>("Popup - Resolution").selection = "1920 x 1080";
        Get<UIPopupList>("Popup - Quality").selection = "Fast";
        Click("Button - Save");

        Restart();
        Assert.Equal(0.5f, Get<UISlider>("Slider - Sound").sliderValue);
        Assert.Equal("110", Get<UILabel>("Slider - Field of View/Label").text);
        Assert.Equal("Ace", Get<UIInput>("Input - Name").text);
        // Choosing Red in the popup sets the crosshair colour field to FF0000.
        Assert.Equal("FF0000", Get<UIInput>("Input - Crosshair").text);
        Assert.Equal("Red", Get<UIPopupList>("Popup - Crosshair").selection);
        Assert.Equal("1920 x 1080", Get<UIPopupList>("Popup - Resolution").selection);
        Assert.Equal("Fast", Get<UIPopupList>("Popup - Quality").selection);
    }

    [Fact]
    public void ANewPlayersSoundEffectsPlayAtFullVolume()
    {
        AssaultScene level = TestRound.Dedicated(bots: 0);
        level.audioStore.ClientSoundEffect(0, Vector3.zero, Quaternion.identity);
        AudioSource played = TestGame.All<AudioSource>().Single(s => s.clip == level.audioStore.bulletLight);
        Assert.Equal(1f, played.volume);
    }
}
