using UnityEngine;

[System.Serializable]
public class Restart_js : MonoBehaviour {

    public GUIText resetText;

    public void Start()
    {
        //We don't want to see the reset text, shut it off.
        resetText.enabled = false;
    }

    /// <summary>
    /// OnMouseDown needs a collider on this object. The scene name must be in the build settings.
    /// </summary>
    public void OnMouseDown()
    {
        Application.LoadLevel("Main (JS)");
    }
}
