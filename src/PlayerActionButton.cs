using UnityEngine;

/// <summary>
/// Keeps a selected row button visible by nudging the scrollbar of the panel three levels up the
/// hierarchy.
/// </summary>
public class PlayerActionButton : MonoBehaviour {

	private float maxScreenY = 0.9f;
	private float minScreenY = 0.16f;
	private float scrollMove = 0.13f;
	private UIScrollBar myScrollBar;
	public bool setScrollToBottom = false;
	public bool setScrollToTop = false;

	public void Start () {
		// This assumes the great-grandparent holds a UIDraggablePanel; OnSelect uses the bar with
		// no null check.
		myScrollBar = transform.parent.parent.parent.GetComponent<UIDraggablePanel>().verticalScrollBar;
	}
	
	public void OnSelect() {
		// When the scrollbar's background is not active in the hierarchy, the scroll resets to 0,
		// the same value setScrollToTop uses.
		if(myScrollBar.background.gameObject.activeInHierarchy) {
			if(setScrollToBottom)
				myScrollBar.scrollValue = 1.0f;
			else if(setScrollToTop)
				myScrollBar.scrollValue = 0.0f;
			else{
				// A button at viewport y 0.1 (at or below 0.16) adds 0.13 to the scroll value,
				// clamped to 1; one at or above 0.9 subtracts it, clamped to 0.
				Vector3 v3 = UICamera.currentCamera.WorldToViewportPoint(transform.position);
			    if(v3.y <= minScreenY)
		           myScrollBar.scrollValue = Mathf.Min(1.0f, myScrollBar.scrollValue + scrollMove);
		        if(v3.y >= maxScreenY)
		           myScrollBar.scrollValue = Mathf.Max(0.0f, myScrollBar.scrollValue - scrollMove);
			}
		} else {
			myScrollBar.scrollValue = 0.0f;
		}
	}
}
