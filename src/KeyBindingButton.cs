/*
 * Connects one cInput action slot to a button: a click starts a rebind through cInput, each frame
 * the label shows cInput's text for that slot, and selecting the button inside a scrolled panel
 * nudges the panel's scrollbar so it stays in view.
 */
using UnityEngine;

public class KeyBindingButton : MonoBehaviour {
	public string keyName;
	public bool primary = true;
	/// <summary>
	/// Slot number passed to cInput: 1 by default, switched to 2 in Awake when primary is false.
	/// </summary>
	private int input = 1; 
	public UILabel buttonLabel;
	private float maxScreenY = 0.7f;
	private float minScreenY = 0.2f;
	private float scrollMove = 0.035f;
	private UIScrollBar myScrollBar;
	private bool dirty = false;
	public bool setScrollToBottom = false;
	public bool setScrollToTop = false;
	public bool useScrollbar = true; 

	public void Start() {
		if(useScrollbar)
			myScrollBar = transform.parent.parent.parent.GetComponent<UIDraggablePanel>().verticalScrollBar;
	}
	
	public void Awake() {
		if(!primary)
			input = 2;
	}
	
	public void OnClick() {
		if(!dirty)
			cInput.ChangeKey(keyName, input, true);
		dirty = false;
	}
	
	public void Update() {
		// This runs before the label is overwritten below, so it sees last frame's text; a confirm
		// press while it reads ". . ." sets dirty, and the next OnClick then only clears the flag
		// instead of calling ChangeKey again.
		if(". . ." == buttonLabel.text) {
			if(Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Mouse0))
				dirty = true;
		}
		buttonLabel.text = cInput.GetText(keyName, input);
	}
	
	public void OnSelect() {
		if(!useScrollbar)
			return;
		if(setScrollToBottom)
			myScrollBar.scrollValue = 1.0f;
		else if(setScrollToTop)
			myScrollBar.scrollValue = 0.0f;
		else {	
			// Viewport y runs from 0 at the bottom to 1 at the top. A button at y 0.15 raises the
			// scroll value by 0.035, for example 0.98 to 1.0 after the clamp.
			Vector3 v3 = UICamera.currentCamera.WorldToViewportPoint(transform.position);
	        if(v3.y <= minScreenY)
	           myScrollBar.scrollValue = Mathf.Min(1.0f, myScrollBar.scrollValue + scrollMove);
	        if(v3.y >= maxScreenY)
	           myScrollBar.scrollValue = Mathf.Max(0.0f, myScrollBar.scrollValue - scrollMove);
		}
	}
}
