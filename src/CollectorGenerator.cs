/*
 * On the server, spawns networked collector ships for every capturable sector this ship's team
 * owns. Init must run first: it fills the sector timers, computes each collector's resource cap
 * and looks up the team. FixedUpdate then queues each owned sector whose timer has passed
 * generationRate seconds. It launches at most one queued sector per queueDelay seconds through
 * LaunchCollector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CollectorGenerator : MonoBehaviour
{
	public Transform collectorPrefab;
	public Transform collectorSpawn;
	/// <summary>
	/// Maps each capturable sector to the Time.time when a collector was last queued for it.
	/// </summary>
	private Dictionary<SectorControl, float> sectors;
	private int generationRate;
	private float collectorMaxRes;
	private int myTeam;
	private Queue<SectorControl> queue;
	private float queueDelay;
	private float lastCollector;
	private int launchSpeed;
	private TeamUI teamUI;
	private float goalResPerMin;
	public CollectorGenerator()
	{
		this.sectors = new Dictionary<SectorControl, float>();
		this.generationRate = 30;
		this.queue = new Queue<SectorControl>();
		this.queueDelay = 4f;
		this.launchSpeed = 60;
		this.goalResPerMin = 6f;
	}
	public virtual void Init()
	{
		if (Network.isServer)
		{
			GameObject[] sectorObjects = GameObject.FindGameObjectsWithTag("Sector");
			int index = 0;
			for (int count = sectorObjects.Length; index < count; index++)
			{
				if (((SectorControl)sectorObjects[index].GetComponent(typeof(SectorControl))).capturable)
				{
					// Backdating by generationRate makes each sector due on the first FixedUpdate
					// after Init in which its team owns it.
					this.sectors[(SectorControl)sectorObjects[index].GetComponent(typeof(SectorControl))] = Time.time - this.generationRate;
				}
			}
			// This counts all tagged sectors, not only capturable ones, and uses integer division.
			// With 10 sectors, (10-2)/2 = 4 and 60/30 = 2, so each collector's cap is 6 / 4 / 2 =
			// 0.75.
			this.collectorMaxRes = this.goalResPerMin / (float)((sectorObjects.Length - 2) / 2) / (float)(60 / this.generationRate);
			this.myTeam = ((ShipInfo)base.transform.root.GetComponent(typeof(ShipInfo))).team;
			this.lastCollector = Time.time - this.queueDelay;
			this.teamUI = (TeamUI)GameObject.Find("TeamUI").GetComponent(typeof(TeamUI));
		}
	}
	public virtual void FixedUpdate()
	{
		if (Network.isServer)
		{
			// Due sectors are gathered first and updated in a second pass, so the dictionary is
			// not written while its Keys are being enumerated.
			List<SectorControl> list = new List<SectorControl>();
			foreach (SectorControl sectorControl in this.sectors.Keys)
			{
				if (sectorControl.GetOwner() == this.myTeam && Time.time - this.sectors[sectorControl] > this.generationRate)
				{
					list.Add(sectorControl);
				}
			}
			foreach (SectorControl sector in list)
			{
				this.queue.Enqueue(sector);
				this.sectors[sector] = Time.time;
			}
			// A burst of due sectors drains one launch per 4 seconds, in queue order. Sectors lost
			// while waiting still get their collector.
			if (this.queue.Count > 0 && Time.time - this.lastCollector > this.queueDelay)
			{
				this.LaunchCollector(this.queue.Dequeue());
				this.lastCollector = Time.time;
			}
		}
	}
	public virtual void LaunchCollector(SectorControl sector)
	{
		// Network.Instantiate creates the collector on every peer, and it is then pushed at
		// launchSpeed along the spawn point's forward axis.
		Transform collector = (Transform)Network.Instantiate(this.collectorPrefab, this.collectorSpawn.position, this.collectorSpawn.rotation, 0);
		collector.rigidbody.velocity = this.collectorSpawn.forward * this.launchSpeed;
		((BotCollectorPilot)collector.GetComponent(typeof(BotCollectorPilot))).sector = sector.transform;
		((ShipInfo)collector.GetComponent(typeof(ShipInfo))).team = this.myTeam;
		((BotCollectorPilot)collector.GetComponent(typeof(BotCollectorPilot))).maxResources = this.collectorMaxRes;
		// Buffered, so peers that join later also receive this setup.
		collector.networkView.RPC("InitShip", RPCMode.AllBuffered, new object[]
		{
			this.myTeam,
			string.Empty,
			-1,
			-1
		});
	}
}
