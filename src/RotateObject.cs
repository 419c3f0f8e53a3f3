/*
 * Spins the object in place by rotateSpeed degrees about each enabled local axis every physics
 * step, so the speed depends on the fixed timestep.
 */
using UnityEngine;

[System.Serializable]
public class RotateObject : MonoBehaviour
{
	public float rotateSpeed;
	private Vector3 axis;
	
	public bool forward;
	public bool right;
	public bool up;

	public void FixedUpdate ()
	{
		if (forward)
			transform.RotateAround(transform.position, transform.forward, rotateSpeed);
		
		if (right)
			transform.RotateAround(transform.position, transform.right, rotateSpeed);
		
		if (up)
			transform.RotateAround(transform.position, transform.up, rotateSpeed);
	}
}
