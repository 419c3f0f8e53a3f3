using UnityEngine;

[System.Serializable]
public class UpdateButtonKeys : MonoBehaviour {
	public UIButtonKeys newUp;
	public UIButtonKeys newDown;
	public UIButtonKeys newRight;
	public UIButtonKeys newLeft;
	public UIButtonKeys[] applyTo;
	
	/// <summary>
	/// Null targets leave that direction unchanged, so one button can rewire a single direction
	/// across many buttons.
	/// </summary>
	public virtual void OnClick ()
	{
		int i = 0;
		UIButtonKeys[] temp6_array = applyTo;
		int length = temp6_array.Length;
		while (i < length) {
			if (newUp) {
				temp6_array [i].selectOnUp = newUp;
			} 
			
			if (newDown) {
				temp6_array [i].selectOnDown = newDown;
			} 
			
			if (newLeft) {
				temp6_array [i].selectOnLeft = newLeft;
			} 
			
			if (newRight) {
				temp6_array [i].selectOnRight = newRight;
			} 
			i++;
		}
	}
	
	public virtual void Main ()
	{
	}
}
