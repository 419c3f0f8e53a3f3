/*
 * On the server, removes this networked object lifeTime seconds after Start. lifeTime is 0 until
 * SetLifeTime is called, so without that call it goes on the first server FixedUpdate.
 */
using System;
using UnityEngine;

[Serializable]
public class DeathCamScript : MonoBehaviour
{
	private float spawnTime;
	private float lifeTime;
	public DeathCamScript()
	{
	}
	public virtual void Start()
	{
		this.spawnTime = Time.time;
	}
	public virtual void FixedUpdate()
	{
		if (Network.isServer && Time.time - this.spawnTime >= this.lifeTime)
		{
			// Buffered RPCs are cleared first so later joiners don't replay them.
			Network.RemoveRPCs(base.networkView.viewID);
			Network.Destroy(base.networkView.viewID);
		}
	}
	public virtual void SetLifeTime(float life)
	{
		this.lifeTime = life;
	}
}
