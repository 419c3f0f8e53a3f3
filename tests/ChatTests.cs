using GameHost;
using UnityEngine;
using Xunit;

public class ChatTests
{
    [Fact]
    public void ACrewMessageFromAPlayerWhoIsNotAboardLeavesTheChatInputUsable()
    {
        AssaultScene level = TestServer.Host();
        ChatInput chat = level.pManager.chatPanel.chatInput;
        string crew = cInput.GetText("TextChatCrew", 1), all = cInput.GetText("TextChatAll", 1);
        Host.PressKey(crew); Host.Step(); Host.ReleaseKey(crew); Host.Step();
        chat.myInput.text = "anyone aboard?";
        chat.myInput.Submit();
        Host.Step();
        Assert.Equal("", chat.myInput.text);
        Host.PressKey(all); Host.Step(); Host.ReleaseKey(all); Host.Step();
        chat.myInput.text = "hello";
        chat.myInput.Submit();
        Assert.True(TestGame.RunUntil(() => level.pManager.chatPanel.chatDisplay.myLabel.text.EndsWith("(All) hello[-]"), 1f));
    }
}
