/*
 * Pairs a weak point with the label named multi that is shown for it.
 */
using UnityEngine;

public class WeakpointData : MonoBehaviour {
	public UILabel multi;
	public WeakPoint weakPoint;
}
