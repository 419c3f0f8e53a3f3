using UnityEngine;

/// <summary>
/// Sets the crosshair colour from a hex field or a preset dropdown. It tints a preview sprite and
/// any live crosshair sprites, and saves the hex and preset name to PlayerPrefs.
/// </summary>
public class SetCrosshairHex : MonoBehaviour {
	public UISprite testSprite;
	public UIInput hexInput;
	public UIPopupList dropdown;
	public GameObject crosshairParent;
	private bool initialized = false;
	
	public void Start() {	
		string setVal = PlayerPrefs.GetString("CrossColor");
		dropdown.selection = PlayerPrefs.GetString("CrossDesc", "White");
		hexInput.text = setVal;
		SetHex(setVal);
		// This is set only after loading, so a selection change fired by the dropdown assignment
		// above does not overwrite the saved colour.
		initialized = true;
	}
	
	public void OnSubmit() {
		string hexVal = hexInput.text;
		// "Custom" is set before SetHex so that SetHex saves it as the description.
		dropdown.selection = "Custom";
		SetHex(hexVal);
	}
	
	public void SetHex(string hex) {
		if(DataUtils.ValidateHex(hex)) {
			// Padding on the left with white and keeping the last six characters turns "F00" into
			// "FFFF00", while "FF0000" stays the same.
			hex = "FFFFFF"+hex;
			hex = hex.Substring(hex.Length-6);
			hexInput.text = hex;
			Color convertedHex = DataUtils.HexToRGB(hex);
			// Only red, green and blue are copied, so the sprite keeps its own alpha.
			Color spriteColor = testSprite.color;
			spriteColor.r = convertedHex.r;
			spriteColor.g = convertedHex.g;
			spriteColor.b = convertedHex.b;
			testSprite.color = spriteColor;
			PlayerPrefs.SetString("CrossColor", hex);
			PlayerPrefs.SetString("CrossDesc", dropdown.selection);
			if(crosshairParent) 
				UpdateCurrentCrosshairs(hex);
		}else {
			//default
			SetHex("FFFFFF");
		}
	}
	
	public void OnSelectionChange() {
		if(initialized) {
			string currVal = dropdown.selection;
			// Names not listed here, such as "Custom", leave the colour unchanged.
			switch(currVal) {
				case "White":	SetHex("FFFFFF"); break;
				case "Red":		SetHex("FF0000"); break;
				case "Blue":	SetHex("0000FF"); break;
				case "Yellow":	SetHex("FFEB04"); break;
				case "Green":	SetHex("00FF00"); break;
				case "Cyan":	SetHex("00FFFF"); break;
			}
		}
	}
	
	public void UpdateCurrentCrosshairs (string hex) {
		// Recolours each sprite in the CrosshairController's list, keeping each sprite's alpha.
		Color convertedHex = DataUtils.HexToRGB(hex);
		UISprite[] crossList = crosshairParent.GetComponent<CrosshairController>().spriteList;
		foreach(UISprite s in crossList) {
			Color spriteColor = s.color;
			spriteColor.r = convertedHex.r;
			spriteColor.g = convertedHex.g;
			spriteColor.b = convertedHex.b;
			s.color = spriteColor;
		}
	}
}
