/*
 * On click, sets the chosen script's enabled state to the enable flag.
 */
using UnityEngine;

[System.Serializable]
public class EnableScript : MonoBehaviour {
	public MonoBehaviour script;
	public bool enable;
	
	public virtual void OnClick ()
	{
		script.enabled = enable;
	}
	
	public virtual void Main ()
	{
	}
}
