/*
 * Checks that the menu music and the end-of-round music play at the saved Music value times the
 * saved Sound value. It also checks that battle music fades out when the only enemy near the pilot
 * is gone and comes back when another arrives.
 */
using GameHost;
using UnityEngine;
using Xunit;

public class MusicTests
{
    [Fact]
    public void TheMenuMusicAndTheRoundsEndMusicPlayAtTheSavedMusicTimesSound()
    {
        TestGame.MainMenu(true, port => TestGame.Properties(port, bots: 2, sectors: 3));
        PlayerPrefs.SetFloat("Music", 0.5f);
        PlayerPrefs.SetFloat("Sound", 0.8f);
        // The main menu is loaded again after the prefs are set; 0.5 × 0.8 gives the expected 0.4.
        Host.LoadLevel("MainMenu");
        Host.Step();
        AudioSource menuMusic = GameObject.Find("AmbientMusic").GetComponent<AmbientMusic>().currentMusic;
        Assert.True(menuMusic.isPlaying);
        Assert.Equal(0.4f, menuMusic.volume, 4);

        Assert.True(TestGame.RunUntil(() => Levels.Assault != null && Levels.Assault.rules.warmUpLabel.gameObject.activeSelf, 15f));
        AssaultScene level = Levels.Assault;
        Assert.True(TestGame.RunUntil(() => TestRound.GameOn(level), 40f));
        // Cutting the bots to one ends the round, which starts the game-over music.
        level.botMaster.SetBots(1);
        Assert.True(TestGame.RunUntil(() => level.music.gameOver, 10f), "the round ended");
        Assert.True(level.music.currentMusic.isPlaying);
        Assert.Equal(0.4f, level.music.currentMusic.volume, 4);
    }

    // An enemy comes into the pilot's sector, goes (the music fades out), and another comes.
    [Fact]
    public void BattleMusicComesBackWhenCombatResumesAfterAFadeOut()
    {
        ShipInfo ship = FlightKeysTests.Launched(out AssaultScene level);
        Vector3 near = ship.transform.position + ship.transform.forward * 200f;
        // The pilot is on team 2, so a team-1 interceptor 200 units ahead is an enemy.
        ShipInfo enemy = TestServer.Ship(level.teamUI.interceptor, 1, near, Quaternion.identity);
        Assert.True(TestGame.RunUntil(() => level.music.currentMusic.isPlaying && level.music.targetVolume > 0, 10f), "battle music");
        Network.Destroy(enemy.gameObject);
        Assert.True(TestGame.RunUntil(() => level.music.targetVolume == 0, 10f), "faded out");
        TestServer.Ship(level.teamUI.interceptor, 1, near, Quaternion.identity);
        Assert.True(TestGame.RunUntil(() => level.music.targetVolume > 0, 10f), "battle music again");
    }
}
