/*
 * On each enable, activates every listed object if this peer's client status equals the client
 * flag, which is true by default.
 */
using UnityEngine;

[System.Serializable]
public class EnableOnStart : MonoBehaviour {
	public GameObject[] toEnable;
	public bool client;
	
	public EnableOnStart ()
	{
		client = true;
	}
	
	public virtual void OnEnable ()
	{
		if (Network.isClient == client) {
			int i = 0;
			int length = toEnable.Length;
			while (i < length) {
				toEnable [i].SetActive (true);
				i++;
			}
		} 
	}
	
	public virtual void Main ()
	{
	}
}
