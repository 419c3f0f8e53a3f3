/*
 * Activates one set of GameObjects and deactivates another. It fires on click by default, and also
 * each time this component is enabled if onEnable is set.
 */
using UnityEngine;

[System.Serializable]
public class EnableDisable : MonoBehaviour {
	public GameObject[] toEnable;
	public GameObject[] toDisable;
	public bool onClick;
	public bool onEnable;

	public EnableDisable()
	{
		onClick = true;
	}

    public void OnClick()
    {
    	if(onClick && GetComponent<Collider>().enabled)
    	    Act();
    }

    public void OnEnable()
    {
    	if(onEnable)
    		Act();
    }

    public void Act()
    {
    	foreach(GameObject go in toEnable)
    		go.SetActive(true);
    	// Deactivation runs second, so an object listed in both arrays ends up inactive.
    	foreach(GameObject go in toDisable)
			go.SetActive(false);
    }
}
