using UnityEngine;

// Put this on any object that you want to be able to take extra damage when hit.
// An example is the exhausts of a star ship - it can take much more damage there,
// because it is more "vulnerable". A WeakPoint requires a ShipInfo object up in its
// hierarchy (a parent), otherwise it will do nothing.
[System.Serializable]
public class WeakPoint : MonoBehaviour {

	// The multiplier for this weak point - looked up after a collision is detected.
	public int multiplier = 2;

	/// <summary>
	/// Every other enabled collider in the root hierarchy is told to ignore this one, so the ship's
	/// own hull does not collide with its weak point.
	/// </summary>
	public void Start() {

		// Ignore collisions between this object and those higher up in the
		// hierarchy (since the star ship includes this object).
		Collider[] superColliders = transform.root.GetComponentsInChildren<Collider>();
		foreach (Collider superCollider in superColliders) {
			// Only enabled colliders are paired, so colliders disabled at start keep normal
			// collisions with this one.
			if (((Collider)GetComponent(typeof(Collider))) != superCollider && 
				((Collider)GetComponent(typeof(Collider))).enabled && 
				superCollider.enabled)
				Physics.IgnoreCollision(((Collider)GetComponent(typeof(Collider))), superCollider);
		}
	}
}
