using UnityEngine;

/// <summary>
/// A click resets all cInput bindings to their defaults.
/// </summary>
public class ResetDefaultBindings : MonoBehaviour {
	public void OnClick() {
		cInput.ResetInputs();
	} 
}
