using UnityEngine;

[System.Serializable]
public class MatchObjectPosition : MonoBehaviour
{
	public GameObject parent;

	// Update is called once per frame
	public void Update ()
	{
		// Only position follows the parent; rotation stays as set. The parent must be assigned.
		this.transform.position = parent.transform.position;
	}
}
