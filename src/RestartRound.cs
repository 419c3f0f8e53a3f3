/*
 * Ends the current round on click by calling GameRules.RoundOver with argument 0.
 */
using UnityEngine;

[System.Serializable]
public class RestartRound : MonoBehaviour 
{
	public GameRules rules;

    public void OnClick() 
	{
		rules.RoundOver(0);
    }
}
