using UnityEngine;

/// <summary>
/// Orbits the object around the world origin by a fixed number of degrees each frame, about a
/// random axis.
/// </summary>
public class RandomSpin : MonoBehaviour {
	public float degrees = 0.01f;
	private Vector3 axis;
	
	public void Start () {
		// The integer Range excludes its maximum, so each component is 1 to 3 and the axis always
		// points into the positive octant.
		axis = new Vector3(Random.Range(1,4), Random.Range(1,4),Random.Range(1,4));
		axis.Normalize();
	}
	
	public void Update () {
		transform.RotateAround (Vector3.zero, axis, degrees);
	}
}
