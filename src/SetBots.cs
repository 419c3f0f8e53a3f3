/*
 * Shows a default bot count of 32 at start, and on click parses the input text and passes it to
 * BotMaster.SetBots.
 */
using UnityEngine;

[System.Serializable]
public class SetBots : MonoBehaviour 
{
	public BotMaster botMaster;
	public UIInput input;
	public string defaultInput;

	public SetBots()
	{
		defaultInput = "32";
	}

	public void Start()
	{
		input.text = defaultInput;
	}

    public void OnClick() 
	{
		string inputString = input.text;
		Debug.Log("inputString: " + inputString);
		int val = int.Parse(inputString);
		botMaster.SetBots(val);
    }
}
