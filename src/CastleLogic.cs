/*
 * Shows a Grow Castle button only to the owner of this network view. Each press adds 1 to the y
 * scale and sets the y position to 0.66 times the new scale, so a scale of 3 gives a y of 1.98.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class CastleLogic : MonoBehaviour
{
	public virtual void OnGUI()
	{
		if ( networkView.isMine )
		{
			if ( GUI.Button(new Rect(20, Screen.height - 60, 80, 19), "Grow Castle") )
			{
				float scaleY = transform.localScale.y + 1;
				Vector3 localScale = transform.localScale;
				localScale.y = scaleY;
				transform.localScale = localScale;
				float positionY = transform.localScale.y * 0.66f;
				Vector3 position = transform.position;
				position.y = positionY;
				transform.position = position;
			}
		}
	}
}
