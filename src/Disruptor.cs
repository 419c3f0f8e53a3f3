/*
 * A server-destroyed field that grows each physics step and disrupts the hyperspace charge of any
 * ship whose root it touches, then removes itself after five seconds.
 */
using UnityEngine;

public class Disruptor : MonoBehaviour 
{
	float lifetime = 5;
	float birthtime;
	public int team;

	public virtual void Start () 
	{
		birthtime = Time.time;
	}
	
	public virtual void OnTriggerEnter(Collider other) 
	{
		if (Network.isServer)
		{
			PilotControls pilotControl = (PilotControls)other.transform.root.GetComponent(typeof(PilotControls));
			if (pilotControl)
				pilotControl.DisruptHyperCharge();
		}
	}
	
	public virtual void FixedUpdate()
	{
		// Scale compounds by 2% on each physics step.
		transform.localScale = transform.localScale * 1.02f;
		if (Network.isServer && Time.time - birthtime >= lifetime)
		{
			Network.RemoveRPCs(networkView.viewID);
			Network.Destroy(networkView.viewID);
		}
	}
}
