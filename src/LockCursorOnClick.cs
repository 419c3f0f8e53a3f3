/*
 * On click, sets the cursor lock to lockMouse, which locks the cursor by default.
 */
using UnityEngine;

[System.Serializable]
public class LockCursorOnClick : MonoBehaviour {
	public bool lockMouse;
	
	public LockCursorOnClick ()
	{
		lockMouse = true;
	}
	
	public virtual void OnClick ()
	{
		Screen.lockCursor = lockMouse;
	}
	
	public virtual void Main ()
	{
	}
}
