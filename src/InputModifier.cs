/*
 * Arrow keys step a numeric input field up or down by one, using left/right when horizontal is set
 * and up/down otherwise.
 */
using UnityEngine;

public class InputModifier : MonoBehaviour {
	
	public bool horizontal;
	public int max;
	public int min;
	
	public InputModifier(){
		horizontal = true;
		max = -1;
		min = -1;
	}

	public virtual void OnKey(KeyCode key){
		if(enabled && gameObject.activeInHierarchy){
			UIInput thisInput = GetComponent(typeof(UIInput)) as UIInput;
			int myValue = 0;
			bool somethingWrong = false;
			// Text that isn't an integer is left unchanged.
			if(!int.TryParse(thisInput.text, out myValue))
				somethingWrong = true;
			if(!somethingWrong){
				if(horizontal){
					if(key == KeyCode.LeftArrow)
						myValue--;
					else if(key == KeyCode.RightArrow)
						myValue++;
				}
				else{
					if(key == KeyCode.UpArrow)
						myValue++;
					else if(key == KeyCode.DownArrow)
						myValue--;
				}
				// A value outside min..max is rejected. With both at their default of -1, only -1
				// passes, so both must be set before the field can change.
				if(myValue <= max && myValue >= min)
					thisInput.text = myValue.ToString();	
			}
		}
	}
}
