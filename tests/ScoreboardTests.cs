/*
 * Kills a bot's ship on a dedicated server with two bots. It then checks the kill feed's weapon,
 * killer and killed labels. While the scoreboard key is held, it checks the listed names, the
 * killer's score and the server label, and finally that the board hides again.
 */
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

public class ScoreboardTests
{
    /// <summary>
    /// Joins the given label's text from active components of type T only, separated by spaces, so
    /// hidden rows are left out; it is empty when none is active.
    /// </summary>
    static string Shown<T>(System.Func<T, UILabel> label) where T : Component =>
        string.Join(" ", TestGame.All<T>().Where(c => c.gameObject.activeInHierarchy).Select(c => label(c).text));

    [Fact]
    public void AfterAKillTheHeldScoreboardListsKillerAndKilledWithTheirScoresAndTheFeedShowsTheKill()
    {
        AssaultScene level = TestRound.Dedicated(bots: 2);
        ShipInfo ship = null;
        Assert.True(TestGame.RunUntil(() => (ship = TestRound.BotShips().FirstOrDefault()) != null, 30f));
        PlayerData bot = level.pManager.LookupPlayerWithoutTeam(ship.GetPlayers()[0]);
        PlayerData killer = level.pManager.GetAllPlayers().First(p => p.team != ship.team);
        // Damage rounded up from the remaining hit points is enough to destroy the ship, and it is
        // credited to a player of the other team.
        ship.ApplyDamage(Mathf.CeilToInt(ship.hitPoints), killer.playerId, "Test Gun", ship.transform.position, Vector3.up, false, false, false, killer.playerId);
        Assert.True(TestGame.RunUntil(() => Shown<KillRecord>(k => k.weapon) == "Test Gun", 15f), "the kill is in the feed");
        Assert.Equal(killer.name + " " + bot.name, Shown<KillRecord>(k => k.killer) + " " + Shown<KillRecord>(k => k.killed));

        string key = cInput.GetText("Scoreboard", 1);
        Host.PressKey(key);
        Host.Run(1.1f);
        Assert.Contains(killer.name, Shown<PlayerScore>(p => p.playerName));
        Assert.Contains(bot.name, Shown<PlayerScore>(p => p.playerName));
        Assert.Contains(killer.score.ToString(), Shown<PlayerScore>(p => p.score));
        Assert.Contains("Server name: ", level.scoreBoard.serverLabel.text);
        Host.ReleaseKey(key);
        // One step after the key is released is enough for the board's object to be inactive.
        Host.Step();
        Assert.False(level.scoreBoard.gameObject.activeSelf);
    }
}
