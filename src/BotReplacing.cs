/*
 * Copies the checkbox state into the bot master's replaceBotsWithPlayers flag on activation.
 */
using UnityEngine;

[System.Serializable]
public class BotReplacing : MonoBehaviour 
{
	public BotMaster botMaster;
	public UICheckbox checkBox;

    public void OnActivate() 
	{
		botMaster.replaceBotsWithPlayers = checkBox.isChecked;
    }
}
