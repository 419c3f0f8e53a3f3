using UnityEngine;

// The camera's follow script: SetTarget gives it the object to keep in view from its offset.
public class FollowTarget : MonoBehaviour
{
	public Transform target;
	public Vector3 offset = new Vector3(0, 5, -10);

	public void SetTarget (Transform newTarget)
	{
		target = newTarget;
	}

	public void LateUpdate ()
	{
		if (target) {
			transform.position = target.position + offset;
			transform.LookAt(target);
		}
	}
}
