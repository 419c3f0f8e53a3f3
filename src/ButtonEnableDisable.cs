/*
 * When clicked while its own collider is enabled, this component turns on the colliders of one set
 * of buttons and turns off another set's, which controls which of them can respond.
 */
using UnityEngine;

[System.Serializable]
public class ButtonEnableDisable : MonoBehaviour 
{
	public UIButton[] toEnable;
	public UIButton[] toDisable;

    public void OnClick()
    {
        if (GetComponent<Collider>().enabled)
        {
        	foreach(UIButton button in toEnable)
        		button.GetComponent<Collider>().enabled = true;
        	// The disable pass runs second, so a button listed in both arrays ends up disabled.
        	foreach(UIButton button in toDisable)
				button.GetComponent<Collider>().enabled = false;
        }
    }

}
