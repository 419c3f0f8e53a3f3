/*
 * Plays whole rounds on a dedicated or hosted server. A flagship hit for twice its hit points
 * scores the round for the other team, shows that team's win panel and is regenerated. Cutting the
 * bots to one ends the round and leaves the game waiting. Sector resources are checked across six
 * sectors.
 */
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

public class RoundTests
{
    [Fact]
    public void ADestroyedFlagshipWinsTheRoundForTheOtherTeamAndTheRoundResets()
    {
        AssaultScene level = TestRound.Dedicated(bots: 2);
        Assert.True(TestGame.RunUntil(() => level.rules.warmUpLabel.gameObject.activeSelf, 5f));
        // Each round test waits first for warm-up and then for the game to be on before it acts.
        Assert.True(TestGame.RunUntil(() => TestRound.GameOn(level), 30f));
        Host.Run(2f);
        ShipInfo flagship = TestRound.Base(2);
        int attacker = level.pManager.teamOnePlayerInfo[0].playerId;

        // Twice the maximum hit points destroys the flagship in one hit, credited to the first
        // team-1 player.
        flagship.ApplyDamage((int)flagship.maxHitpoints * 2, attacker, "test", flagship.transform.position, Vector3.up, false, false, false, attacker);
        Assert.True(TestGame.RunUntil(() => level.pManager.team1Score == 1, 20f), "team 1 won the round");
        Assert.Equal(0, level.pManager.team2Score);
        Assert.True(level.rules.team1WinsUI.gameObject.activeSelf);

        Assert.True(TestGame.RunUntil(() => TestRound.Base(2) != null, 30f), "the round was generated again");
        Assert.NotSame(flagship, TestRound.Base(2));
        // Five more seconds must not add a second point for the same kill.
        Host.Run(5f);
        Assert.Equal(1, level.pManager.team1Score + level.pManager.team2Score);
    }

    [Fact]
    public void ATeamWithNoPlayersSendsTheGameBackToWaiting()
    {
        AssaultScene level = TestRound.Dedicated(bots: 2);
        Assert.True(TestGame.RunUntil(() => level.rules.warmUpLabel.gameObject.activeSelf, 5f));
        Assert.True(TestGame.RunUntil(() => TestRound.GameOn(level), 30f));
        ShipInfo flagship = TestRound.Base(1);
        // One bot leaves a team without players, which ends the round.
        level.botMaster.SetBots(1);
        Assert.True(TestGame.RunUntil(() => level.pManager.team1Score + level.pManager.team2Score == 1, 10f), "the round ended");
        Assert.True(TestGame.RunUntil(() => TestRound.Base(1) != null && TestRound.Base(1) != flagship, 40f), "the round was reset");
        // After the reset, thirty more seconds must show the waiting label with the score still at
        // one.
        Host.Run(30f);
        Assert.True(level.rules.waitingLabel.gameObject.activeSelf);
        Assert.Equal(1, level.pManager.team1Score + level.pManager.team2Score);
    }

    [Fact]
    public void EachResourceItemCanBeASectorsResource()
    {
        TestRound.Dedicated(bots: 0, sectors: 6);
        Assert.True(TestGame.RunUntil(() => TestGame.All<SectorObjects>().Length == 6, 10f));
        Host.Run(0.5f);
        // Each sector's first object is taken as its resource and compared by name.
        string[] resources = TestGame.All<SectorObjects>().Select(s => ((Transform)s.objects[0]).name).ToArray();
        Assert.Contains(resources, r => r.StartsWith("Resource Ore") || r.StartsWith("Grav Resource Large"));
    }

    [Fact]
    public void TheWinningTeamsPlayerSeesTheWinSprite()
    {
        AssaultScene level = TestServer.Host();
        // The host joins team 2, so destroying team 1's flagship makes this player a winner.
        level.pManager.JoinTeam(2);
        level.botMaster.SetBots(2);
        Assert.True(TestGame.RunUntil(() => level.rules.warmUpLabel.gameObject.activeSelf, 10f), "warm-up");
        Assert.True(TestGame.RunUntil(() => TestRound.GameOn(level), 30f), "game on");
        Host.Run(2f);
        ShipInfo flagship = TestRound.Base(1);
        flagship.ApplyDamage((int)flagship.maxHitpoints * 2, level.pManager.GetLocalId(), "test", flagship.transform.position, Vector3.up, false, false, false, level.pManager.GetLocalId());
        Assert.True(TestGame.RunUntil(() => level.rules.team2WinsUI.gameObject.activeSelf, 20f), "team 2 won");
        Assert.True(level.rules.team2WinsUI.Find("Win Sprite").gameObject.activeSelf);
        Assert.False(level.rules.team2WinsUI.Find("Loss Sprite").gameObject.activeSelf);
    }
}
