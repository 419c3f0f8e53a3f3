/*
 * Exercises the chat panel through its input field and display label. The host types and submits
 * directly, while a Joiner client types keys and text from a script and the host's label is
 * polled. Covers a crew message from a player with no ship, team-only delivery, and muting through
 * the player list.
 */
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

public class ChatTests
{
    [Fact]
    public void ACrewMessageFromAPlayerWhoIsNotAboardLeavesTheChatInputUsable()
    {
        AssaultScene level = TestServer.Host();
        UIInput input = level.pManager.chatPanel.chatInput.myInput;
        TestGame.Press("TextChatCrew");
        input.text = "anyone aboard?";
        input.Submit();
        // Submitting clears the input even when the crew message has nobody to reach; the All
        // message that follows shows the input still works.
        Assert.Equal("", input.text);
        TestGame.Press("TextChatAll");
        input.text = "hello";
        input.Submit();
        Assert.EndsWith("(All) hello[-]", level.pManager.chatPanel.chatDisplay.myLabel.text);
    }

    [Fact]
    public void TeamMessagesReachTeamMatesOnlyAndAMutedPlayersDoNotShow()
    {
        using Joiner other = new Joiner(out AssaultScene level);
        UILabel chat = level.pManager.chatPanel.chatDisplay.myLabel;
        other.Type("key U", "wait 0.1", "type Chat Input hi team");
        // Both players start as spectators, so a team message from the joiner reaches the host.
        Assert.True(TestGame.RunPaced(() => chat.text.Contains(other.player.name + "[-]: [FFFFFF](Team) hi team"), 20f), "both spectators: a team-mate's");
        GameObject.Find("Button - Team 1").SendMessage("OnClick");
        Host.Step();
        other.Type("key U", "wait 0.1", "type Chat Input psst team", "key Y", "wait 0.1", "type Chat Input hi all");
        Assert.True(TestGame.RunPaced(() => chat.text.Contains("(All) hi all"), 20f));
        // After the host joins team 1, the joiner's team message must not show, while the All
        // message sent after it does, which also shows it had time to arrive.
        Assert.DoesNotContain("psst", chat.text);

        TestGame.Press("Menu");
        GameObject.Find("Button - Players").SendMessage("OnClick");
        Host.Step();
        TestGame.All<PlayerListPlayer>().Single(r => r.playerId == other.player.playerId).muteButton.SendMessage("OnClick");
        other.Type("key Y", "wait 0.1", "type Chat Input muted words", "click Button - Team 2");
        // Waiting for the joiner's switch to team 2, clicked after the muted message was sent,
        // gives that message time to arrive before checking it is absent.
        Assert.True(TestGame.RunPaced(() => other.player.team == 2, 20f));
        Assert.DoesNotContain("muted", chat.text);
    }
}
