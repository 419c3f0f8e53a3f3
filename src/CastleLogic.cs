using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class CastleLogic : MonoBehaviour
{
	public virtual void OnGUI()
	{
		// Only the owner of this network view gets the button.
		if ( ((Component)this).networkView.isMine )
		{
			if ( GUI.Button(new Rect((float)20, (float)(Screen.height - 60), (float)80, (float)19), "Grow Castle") )
			{
				float y = ((Component)this).transform.localScale.y + (float)1;
				Vector3 localScale = ((Component)this).transform.localScale;
				localScale.y = y;
				((Component)this).transform.localScale = localScale;
				// Each press adds 1 to y scale and sets y position to 0.66 times that scale. At
				// scale 3, y becomes 1.98.
				float y2 = ((Component)this).transform.localScale.y * 0.66f;
				Vector3 position = ((Component)this).transform.position;
				position.y = y2;
				((Component)this).transform.position = position;
			}
		}
	}
}
