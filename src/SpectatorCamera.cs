/*
 * Drives the spectator camera on the server or when not networked, since clients disable it at
 * Start. In free mode it flies with the movement axes. In follow mode it is parented to a sector
 * or ship and orbits and zooms around it. While the cursor is locked, Update turns input into
 * sector and ship cycling, mode switches and info modes. Separately, it refreshes the TargetInfo
 * display every targetPollTime seconds.
 */
using System;
using UnityEngine;

[Serializable]
public class SpectatorCamera : MonoBehaviour
{
	private GameObject[] sectors;
	/// <summary>
	/// Index into sectors; cycling wraps at both ends.
	/// </summary>
	private int currentSectorIndex;
	private int currentShipIndex;
	private float horizAngle;
	private float vertAngle;
	private float zoomSpeed;
	private float zoomMult;
	private float lastZoom;
	private float forwardMove;
	private float lastForward;
	/// <summary>
	/// 0 shows no info, 1 shows the current sector's sensors and 2 shows all info. Cycles 0→1→2→0.
	/// </summary>
	private int showInfo;
	private Transform currentShip;
	private float currentZoom;
	private bool freeCam;
	private float lastTargetPoll;
	private float targetPollTime;
	public TargetInfo targetInfo;
	public SpectatorCamera()
	{
		this.currentShipIndex = -1;
		this.horizAngle = -4;
		this.vertAngle = 2;
		this.zoomSpeed = 100;
		this.zoomMult = 1;
		this.forwardMove = 1;
		this.freeCam = true;
		this.targetPollTime = 0.5f;
	}
	public virtual void Start()
	{
		if (Network.isClient)
		{
			this.enabled = false;
		}
	}
	public virtual void OnEnable()
	{
		this.sectors = GameObject.FindGameObjectsWithTag("Sector");
	}
	public virtual void Reset()
	{
		this.sectors = GameObject.FindGameObjectsWithTag("Sector");
		this.showInfo = 0;
		this.targetInfo.ResetAll();
		this.currentSectorIndex = 0;
		this.freeCam = true;
	}
	public virtual void Update()
	{
		if (Screen.lockCursor)
		{
			if (!this.freeCam)
			{
				if (this.sectors == null)
				{
					this.OnEnable();
				}
				if (cInput.GetButtonDown("CycleSectorsRight"))
				{
					this.ResetSector();
					this.currentSectorIndex++;
					if (this.currentSectorIndex >= this.sectors.Length)
					{
						this.currentSectorIndex = 0;
					}
					this.SelectSector();
				}
				if (cInput.GetButtonDown("CycleSectorsLeft"))
				{
					this.ResetSector();
					this.currentSectorIndex--;
					if (this.currentSectorIndex < 0)
					{
						this.currentSectorIndex = this.sectors.Length - 1;
					}
					this.SelectSector();
				}
				int shipIndex;
				if (cInput.GetButtonDown("CycleShipsUp") && this.currentSectorIndex != -1 && ((SectorControl)this.sectors[this.currentSectorIndex].GetComponent(typeof(SectorControl))).ships.Count > 0)
				{
					if (this.currentShip)
					{
						// Moves to the next live ship after the current one, skipping destroyed
						// entries. If the current ship is no longer listed, IndexOf gives -1 and
						// the search starts at 0. Running off the end leaves currentShip null, and
						// SelectShip then falls back to the sector view.
						shipIndex = ((SectorControl)this.sectors[this.currentSectorIndex].GetComponent(typeof(SectorControl))).ships.IndexOf(this.currentShip);
						UnityEngine.Debug.Log("index: " + shipIndex);
						shipIndex++;
						this.currentShip = null;
						while (shipIndex < ((SectorControl)this.sectors[this.currentSectorIndex].GetComponent(typeof(SectorControl))).ships.Count && !this.currentShip)
						{
							this.currentShip = ((SectorControl)this.sectors[this.currentSectorIndex].GetComponent(typeof(SectorControl))).ships[shipIndex];
							shipIndex++;
						}
					}
					else
					{
						this.currentShip = ((SectorControl)this.sectors[this.currentSectorIndex].GetComponent(typeof(SectorControl))).ships[0];
					}
					this.SelectShip();
				}
				if (cInput.GetButtonDown("CycleShipsDown") && this.currentSectorIndex != -1 && ((SectorControl)this.sectors[this.currentSectorIndex].GetComponent(typeof(SectorControl))).ships.Count > 0)
				{
					if (this.currentShip)
					{
						// Down mirrors this. For an unlisted ship, -1 becomes -2, the loop never
						// runs and the view returns to the sector.
						shipIndex = ((SectorControl)this.sectors[this.currentSectorIndex].GetComponent(typeof(SectorControl))).ships.IndexOf(this.currentShip);
						shipIndex--;
						this.currentShip = null;
						while (shipIndex >= 0 && !this.currentShip)
						{
							this.currentShip = ((SectorControl)this.sectors[this.currentSectorIndex].GetComponent(typeof(SectorControl))).ships[shipIndex];
							shipIndex--;
						}
					}
					else
					{
						// With no current ship, Down starts at the last ship and Up starts at the
						// first.
						this.currentShip = ((SectorControl)this.sectors[this.currentSectorIndex].GetComponent(typeof(SectorControl))).ships[((SectorControl)this.sectors[this.currentSectorIndex].GetComponent(typeof(SectorControl))).ships.Count - 1];
					}
					this.SelectShip();
				}
			}
			if (cInput.GetButtonDown("ToggleSpecMode"))
			{
				// Entering follow mode parents the camera to the current sector. Leaving it calls
				// ResetSector but leaves the parent in place.
				if (this.freeCam)
				{
					this.SelectSector();
				}
				else
				{
					this.ResetSector();
				}
				this.freeCam = !this.freeCam;
			}
			if (base.transform.parent != null && !this.freeCam)
			{
				this.MoveCam();
			}
			else
			{
				this.FreeMove();
			}
			if (cInput.GetButtonDown("ToggleSpecInfo"))
			{
				this.showInfo++;
				// Reaching 3 after the increment wraps back to 0 and clears the display.
				if (this.showInfo == 0 || this.showInfo == 3)
				{
					this.showInfo = 0;
					this.targetInfo.ResetAll();
				}
				else
				{
					if (this.showInfo == 1 && this.sectors.Length > 0)
					{
						this.targetInfo.mySector = (SectorControl)this.sectors[this.currentSectorIndex].GetComponent(typeof(SectorControl));
						this.targetInfo.OverchargeClientSensors();
					}
					else
					{
						if (this.showInfo == 2)
						{
							this.targetInfo.ShowAllInfo();
						}
					}
				}
			}
		}
		// Runs whether or not the cursor is locked, re-applying the chosen mode every
		// targetPollTime (0.5) seconds.
		if (Time.time - this.lastTargetPoll > this.targetPollTime)
		{
			int infoMode = this.showInfo;
			if (infoMode == 1)
			{
				this.targetInfo.mySector = (SectorControl)this.sectors[this.currentSectorIndex].GetComponent(typeof(SectorControl));
				this.targetInfo.OverchargeClientSensors();
			}
			else
			{
				if (infoMode == 2)
				{
					this.targetInfo.ShowAllInfo();
				}
			}
			this.lastTargetPoll = Time.time;
		}
	}
	public virtual void FreeMove()
	{
		float roll = cInput.GetAxis("Roll");
		float pitch = cInput.GetAxis("Pitch");
		float thrust = cInput.GetAxis("Thrust");
		float yaw = cInput.GetAxis("Yaw");
		float ascend = cInput.GetAxis("Ascend");
		base.transform.RotateAround(base.transform.position, base.transform.up, this.horizAngle * roll);
		base.transform.RotateAround(base.transform.position, base.transform.right, this.vertAngle * pitch);
		// The speed multiplier grows by 0.1 per Update while any move axis is held. It resets to 1
		// when all axes are idle or thrust reverses. Holding thrust at 1 for 10 calls gives 2, so
		// the camera moves 2 units on that call.
		if (((thrust == 0f && yaw == 0f) && ascend == 0f) || this.lastForward * thrust < 0f)
		{
			this.forwardMove = 1f;
		}
		else
		{
			this.forwardMove += 0.1f;
		}
		base.transform.Translate(Vector3.forward * this.forwardMove * thrust);
		base.transform.Translate(Vector3.right * this.forwardMove * yaw);
		base.transform.Translate(Vector3.up * this.forwardMove * ascend);
		this.lastForward = thrust;
	}
	public virtual void MoveCam()
	{
		float roll = cInput.GetAxis("Roll");
		float pitch = cInput.GetAxis("Pitch");
		float zoom = cInput.GetAxis("SpecZoom");
		base.transform.RotateAround(base.transform.parent.position, base.transform.up, this.horizAngle * roll);
		base.transform.RotateAround(base.transform.parent.position, base.transform.right, this.vertAngle * pitch);
		// Zoom accelerates the same way, and the first held call already makes zoomMult 1.1. At 60
		// fps, one frame then moves about 100 × 1.1 / 60 ≈ 1.8 units.
		if (zoom == 0f || this.lastZoom * zoom < 0f)
		{
			this.zoomMult = 1f;
		}
		else
		{
			this.zoomMult += 0.1f;
		}
		base.transform.Translate(Vector3.forward * Time.deltaTime * zoom * this.zoomSpeed * this.zoomMult);
		float distance = Vector3.Distance(base.transform.position, base.transform.parent.position);
		// Keeps the camera between 30 and 2500 units from its parent by returning to the parent's
		// origin and backing off along the camera's own forward axis. This keeps the orientation,
		// so the parent stays ahead.
		if (distance > 2500f)
		{
			base.transform.localPosition = Vector3.zero;
			base.transform.Translate(new Vector3(0, 0, -2500));
		}
		if (distance < 30f)
		{
			base.transform.localPosition = Vector3.zero;
			base.transform.Translate(new Vector3(0, 0, -30));
		}
		this.lastZoom = zoom;
	}
	public virtual void ResetSector()
	{
		// Skips an index past the end of a refetched array and a destroyed sector.
		if (this.currentSectorIndex < this.sectors.Length && this.sectors[this.currentSectorIndex])
		{
			SectorControl sectorControl = (SectorControl)this.sectors[this.currentSectorIndex].GetComponent(typeof(SectorControl));
			sectorControl.ResetSector();
		}
	}
	public virtual void SelectSector()
	{
		// Refetches when the list is missing or empty, or when the current sector was destroyed.
		if (this.sectors == null || this.sectors.Length < 1 || this.sectors[this.currentSectorIndex] == null)
		{
			this.sectors = GameObject.FindGameObjectsWithTag("Sector");
		}
		base.transform.parent = this.sectors[this.currentSectorIndex].transform;
		base.transform.localPosition = Vector3.zero;
		// Starts 2500 units back, the outer limit that MoveCam enforces.
		base.transform.Translate(new Vector3(0, 0, -2500));
		SectorControl sectorControl = (SectorControl)this.sectors[this.currentSectorIndex].GetComponent(typeof(SectorControl));
		sectorControl.PushSector();
	}
	public virtual void SelectShip()
	{
		if (this.currentShip)
		{
			base.transform.parent = this.currentShip;
			// Distance behind the ship by class; unlisted classes keep -24.
			float zoom = -24;
			ShipClass shipClass = ((ShipInfo)base.transform.parent.GetComponent(typeof(ShipInfo))).shipClass;
			if (shipClass == ShipClass.FIGHTER)
			{
				zoom = -30;
			}
			else
			{
				if (shipClass == ShipClass.CORVETTE)
				{
					zoom = -50;
				}
				else
				{
					if (shipClass == ShipClass.FRIGATE)
					{
						zoom = -250;
					}
					else
					{
						if (shipClass == ShipClass.CAPITAL)
						{
							zoom = -450;
						}
						else
						{
							if (shipClass == ShipClass.MOTHER)
							{
								zoom = -2400;
							}
						}
					}
				}
			}
			this.currentZoom = zoom;
			base.transform.localPosition = Vector3.zero;
			base.transform.Translate(new Vector3(0, 0, this.currentZoom));
		}
		else
		{
			this.SelectSector();
		}
	}
	public virtual void MoveToMothership(int team)
	{
		UnityEngine.Debug.Log("Moving spec cam to flagship: " + team);
		// Takes the first CamLoc object whose root ship is on the team. If none match, the camera
		// stays put, and the parent is never changed.
		GameObject[] camLocs = GameObject.FindGameObjectsWithTag("CamLoc");
		int index = 0;
		for (int count = camLocs.Length; index < count; index++)
		{
			if (((ShipInfo)camLocs[index].transform.root.GetComponent(typeof(ShipInfo))) && ((ShipInfo)camLocs[index].transform.root.GetComponent(typeof(ShipInfo))).team == team)
			{
				base.transform.position = camLocs[index].transform.position;
				base.transform.rotation = camLocs[index].transform.rotation;
				break;
			}
		}
	}
}
