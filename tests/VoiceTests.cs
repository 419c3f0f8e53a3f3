/*
 * A second player joins and is driven through typed commands to hold the talk key. On the same
 * team, the host shows the talker's name and then hides the panel. After the host moves to team 1,
 * the talker still shows itself, but the host's panel must stay hidden.
 */
using GameHost;
using UnityEngine;
using Xunit;

public class VoiceTests
{
    [Fact]
    public void ATalkingPlayersNameShowsForATeamMateAndNotForAnEnemy()
    {
        using Joiner other = new Joiner(out AssaultScene level);
        SpeakingPlayers speaking = TestGame.All<SpeakingPlayers>()[0];
        // The talk key is held for one second.
        string talk = "key " + USpeaker.TalkKey + " 1";
        other.Type(talk);
        Assert.True(TestGame.RunPaced(() => speaking.speakersObject.activeSelf && speaking.speakingLabel.text.Contains(other.player.name), 20f), "a team-mate hears");
        // Its voice comes at the pace it is recorded, so the panel may blink off between two pieces: the talking lasts 1 s.
        TestGame.RunPaced(() => false, 1f);
        Assert.True(TestGame.RunPaced(() => !speaking.speakersObject.activeSelf, 5f), "and no more once the talking stops");

        GameObject.Find("Button - Team 1").SendMessage("OnClick");
        Assert.True(TestGame.RunPaced(() => other.Log.Contains("MovePlayer from 0 to 1"), 20f));
        other.Type(talk, "wait 0.3", "show Panel - uSpeak", "wait 0.3", "show Panel - uSpeak");
        bool heard = false;
        // heard records any frame in which the host's panel showed while the talker reports its
        // own label.
        Assert.True(TestGame.RunPaced(() => { heard |= speaking.speakersObject.activeSelf; return other.Log.Contains("Speakers/Label: ["); }, 20f), "the talker hears itself");
        TestGame.RunPaced(() => heard |= speaking.speakersObject.activeSelf, 1f);
        Assert.False(heard, "an enemy does not");
    }
}
