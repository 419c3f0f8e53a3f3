/*
 * On click, shows nextPanel and hides this panel, unless the collider has been turned off.
 */
using UnityEngine;

public class ChangePanel : MonoBehaviour {

	public GameObject nextPanel;
	public GameObject myPanel;

	public virtual void OnClick(){
		if(collider.enabled){
			nextPanel.SetActive(true);
			myPanel.SetActive(false);
		}
	}
}
