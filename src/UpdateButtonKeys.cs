/*
 * On click, rewires the keyboard navigation of each listed component to point at the new
 * neighbours.
 */
using UnityEngine;

[System.Serializable]
public class UpdateButtonKeys : MonoBehaviour {
	public UIButtonKeys newUp;
	public UIButtonKeys newDown;
	public UIButtonKeys newRight;
	public UIButtonKeys newLeft;
	public UIButtonKeys[] applyTo;
	
	public virtual void OnClick ()
	{
		int i = 0;
		int length = applyTo.Length;
		while (i < length) {
			// Only non-null targets are applied; a null direction leaves that neighbour as it was.
			if (newUp) {
				applyTo [i].selectOnUp = newUp;
			} 
			
			if (newDown) {
				applyTo [i].selectOnDown = newDown;
			} 
			
			if (newLeft) {
				applyTo [i].selectOnLeft = newLeft;
			} 
			
			if (newRight) {
				applyTo [i].selectOnRight = newRight;
			} 
			i++;
		}
	}
	
	public virtual void Main ()
	{
	}
}
