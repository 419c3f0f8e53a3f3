using UnityEngine;

[System.Serializable]
public class CurrentShipsBuyButton : MonoBehaviour{
    public GameObject launchButtonObject = null;

    public void OnEnable(){
        Debug.Log("Buy button enabled!");
        // if the launch button isn't already selected, select this button
        if(UICamera.selectedObject != launchButtonObject)
        {
        	Debug.Log("Select the buy button!");
            UICamera.selectedObject = gameObject;
        }
    }
}
