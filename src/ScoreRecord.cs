using UnityEngine;

/// <summary>
/// Holds the label and colour tween of one score popup slot.
/// </summary>
public class ScoreRecord : MonoBehaviour {

	public UILabel scoreLabel;
	public TweenColor tweenColor;
}
