/*
 * Implements a capture point. On the server, ships inside its trigger push a capture level up
 * toward 100 for the first team to arrive, or down for other teams. Reaching the cap sets the
 * owner, and zero clears the point. The server sends capture progress to the other peers from
 * FixedUpdate and sends ownership the moment it changes. Every peer draws the node's name and
 * capture percent on screen, pinned to the screen edge when the node is off screen or behind the
 * camera.
 */
using System;
using UnityEngine;

[Serializable]
public class ResNode : MonoBehaviour
{
	public string nodeName;
	/// <summary>
	/// Ranges from 0 to maxCapture. Only the server changes it directly; other peers receive it
	/// through SetCapture.
	/// </summary>
	private float captureLevel;
	private int maxCapture;
	private float captureRate;
	private int captureTeam;
	private int owner;
	private float lastResTick;
	private float updateRate;
	private float lastUpdate;
	private float lastCapLevel;
	private int lastCapTeam;
	public CurrentData currentData;
	public PlayerManager pManager;
	public ResNode()
	{
		this.nodeName = "Unnamed Res Node";
		this.maxCapture = 100;
		this.captureRate = 0.03f;
		this.updateRate = 0.1f;
	}
	public virtual void Start()
	{
		this.currentData = (CurrentData)GameObject.Find("CurrentData").GetComponent(typeof(CurrentData));
		this.pManager = (PlayerManager)GameObject.Find("PlayerManager").GetComponent(typeof(PlayerManager));
		this.lastUpdate = Time.time;
		this.lastResTick = Time.time;
	}
	public virtual void OnGUI()
	{
		Camera camera = this.currentData.GetCurrentCam();
		if (camera)
		{
			if (camera.enabled)
			{
				Vector3 toNode = base.transform.position - camera.transform.position;
				Vector3 camForward = camera.transform.TransformDirection(Vector3.forward);
				// A negative dot product means the node is behind the camera, so its screen
				// projection can't be used as it stands.
				float facing = Vector3.Dot(camForward, toNode);
				Vector3 screenPos = camera.WorldToScreenPoint(base.transform.position);
				GUIStyle ownerStyle = this.pManager.GetTeamStyle(owner);
				GUIStyle captureStyle = this.pManager.GetTeamStyle(captureTeam);
				// Truncates, so 99.97 shows as 99%.
				int capturePercent = (int)captureLevel;
				// In front of the camera: clamp into margins of 20 px on the left, 60 px on the
				// right and 30 px top and bottom.
				if (facing >= 0)
				{
					if (screenPos.x < 20)
					{
						screenPos.x = 20;
					}
					else
					{
						if (screenPos.x > camera.GetScreenWidth() - 60)
						{
							screenPos.x = camera.GetScreenWidth() - 60;
						}
					}
					if (screenPos.y < 30)
					{
						screenPos.y = 30;
					}
					else
					{
						if (screenPos.y > camera.GetScreenHeight() - 30)
						{
							screenPos.y = camera.GetScreenHeight() - 30;
						}
					}
				}
				else
				{
					// Behind the camera: intersect the line from the screen centre through the
					// projected point with each edge in turn (top, bottom, left, right). The first
					// hit that lies within its edge is kept. Each test also requires the projected
					// point to lie on the side of centre opposite that edge. If no test passes,
					// the raw projection is used.
					float intersectX = 0f;
					float intersectY = 0f;
					bool placed = false;
					float targetX = screenPos.x;
					float targetY = screenPos.y;
					float centerX = camera.GetScreenWidth() / 2;
					float centerY = camera.GetScreenHeight() / 2;
					float edgeX1 = 0f;
					float edgeY1 = camera.GetScreenHeight();
					float edgeX2 = camera.GetScreenWidth();
					float edgeY2 = camera.GetScreenHeight();
					intersectX = DataUtils.IntersectX(targetX, targetY, centerX, centerY, edgeX1, edgeY1, edgeX2, edgeY2);
					if (intersectX >= 0 && intersectX <= camera.GetScreenWidth() && centerY > targetY)
					{
						screenPos.y = camera.GetScreenHeight() - 30;
						if (intersectX < 20)
						{
							screenPos.x = 20;
						}
						else
						{
							if (intersectX > camera.GetScreenWidth() - 60)
							{
								screenPos.x = camera.GetScreenWidth() - 60;
							}
							else
							{
								screenPos.x = intersectX;
							}
						}
						placed = true;
					}
					if (!placed)
					{
						edgeX1 = 0f;
						edgeY1 = 0f;
						edgeX2 = camera.GetScreenWidth();
						edgeY2 = 0f;
						intersectX = DataUtils.IntersectX(targetX, targetY, centerX, centerY, edgeX1, edgeY1, edgeX2, edgeY2);
						if (intersectX >= 0 && intersectX <= camera.GetScreenWidth() && centerY < targetY)
						{
							screenPos.y = 30;
							if (intersectX < 20)
							{
								screenPos.x = 20;
							}
							else
							{
								if (intersectX > camera.GetScreenWidth() - 60)
								{
									screenPos.x = camera.GetScreenWidth() - 60;
								}
								else
								{
									screenPos.x = intersectX;
								}
							}
							placed = true;
						}
					}
					if (!placed)
					{
						edgeX1 = 0f;
						edgeY1 = 0f;
						edgeX2 = 0f;
						edgeY2 = camera.GetScreenHeight();
						intersectY = DataUtils.IntersectY(targetX, targetY, centerX, centerY, edgeX1, edgeY1, edgeX2, edgeY2);
						if (intersectY >= 0 && intersectY <= camera.GetScreenHeight() && centerX < targetX)
						{
							screenPos.x = 20;
							if (intersectY < 30)
							{
								screenPos.y = 30;
							}
							else
							{
								if (intersectY > camera.GetScreenHeight() - 30)
								{
									screenPos.y = camera.GetScreenHeight() - 30;
								}
								else
								{
									screenPos.y = intersectY;
								}
							}
							placed = true;
						}
					}
					if (!placed)
					{
						edgeX1 = camera.GetScreenWidth();
						edgeY1 = 0f;
						edgeX2 = camera.GetScreenWidth();
						edgeY2 = camera.GetScreenHeight();
						intersectY = DataUtils.IntersectY(targetX, targetY, centerX, centerY, edgeX1, edgeY1, edgeX2, edgeY2);
						if (intersectY >= 0 && intersectY <= camera.GetScreenHeight() && centerX > targetX)
						{
							screenPos.x = camera.GetScreenWidth() - 60;
							if (intersectY < 30)
							{
								screenPos.y = 30;
							}
							else
							{
								if (intersectY > camera.GetScreenHeight() - 30)
								{
									screenPos.y = camera.GetScreenHeight() - 30;
								}
								else
								{
									screenPos.y = intersectY;
								}
							}
							placed = true;
						}
					}
				}
				// WorldToScreenPoint measures y from the bottom while GUI rects measure from the
				// top, hence height - y. The percent label sits 20 px above the name.
				GUI.Label(new Rect(screenPos.x, camera.GetScreenHeight() - screenPos.y, 100, 100), this.nodeName, ownerStyle);
				GUI.Label(new Rect(screenPos.x, camera.GetScreenHeight() - screenPos.y - 20, 100, 100), capturePercent + "%", captureStyle);
			}
		}
	}
	public virtual int GetOwner()
	{
		return this.owner;
	}
	public virtual void NameNode(string newName)
	{
		base.networkView.RPC("SetName", RPCMode.AllBuffered, new object[]
		{
			newName
		});
	}
	[RPC]
	public virtual void SetName(string newName)
	{
		this.nodeName = newName;
	}
	public virtual void FixedUpdate()
	{
		if (Network.isServer)
		{
			// Sends at most once per updateRate (0.1 s), and only when the team or level changed.
			// lastUpdate advances only on a send, so the first change after a quiet spell goes out
			// at once.
			if (Time.time - this.lastUpdate > this.updateRate)
			{
				if (this.lastCapTeam != this.captureTeam || this.lastCapLevel != this.captureLevel)
				{
					// Sent to Others and unbuffered, so a late joiner sees progress only from the
					// next change.
					base.networkView.RPC("SetCapture", RPCMode.Others, new object[]
					{
						this.captureTeam,
						this.captureLevel
					});
					this.lastUpdate = Time.time;
					this.lastCapTeam = this.captureTeam;
					this.lastCapLevel = this.captureLevel;
				}
			}
		}
	}
	public virtual void OnTriggerStay(Collider other)
	{
		if (Network.isServer)
		{
			// ShipInfo is read from the collider's root, and OnTriggerStay fires once per physics
			// step for each collider inside the trigger. A ship with several colliders therefore
			// counts several times.
			ShipInfo shipInfo = (ShipInfo)other.transform.root.GetComponent(typeof(ShipInfo));
			if (shipInfo)
			{
				int team = shipInfo.team;
				int direction = 1;
				if (this.captureTeam == 0)
				{
					this.captureTeam = team;
				}
				else
				{
					if (this.captureTeam != team)
					{
						direction = -1;
					}
				}
				// Each step adds captureRate × seats, negated for a team other than captureTeam. A
				// 2-seat enemy lowers a level of 10 by 0.06 per step and reaches 0 after about 167
				// steps. The node then turns neutral, and that team claims captureTeam on the next
				// step.
				this.captureLevel += this.captureRate * direction * shipInfo.seats;
				// Only passing the cap sets owner. Dropping back below 100 keeps the owner until
				// the level reaches 0.
				if (this.captureLevel > this.maxCapture)
				{
					this.captureLevel = this.maxCapture;
					this.owner = this.captureTeam;
					base.networkView.RPC("SetOwner", RPCMode.Others, new object[]
					{
						this.owner
					});
				}
				if (this.captureLevel <= 0)
				{
					this.captureLevel = 0;
					this.captureTeam = 0;
					this.owner = 0;
					base.networkView.RPC("SetOwner", RPCMode.Others, new object[]
					{
						this.owner
					});
				}
			}
		}
	}
	[RPC]
	public virtual void SetOwner(int own)
	{
		this.owner = own;
	}
	[RPC]
	public virtual void SetCapture(int team, float cap)
	{
		this.captureTeam = team;
		this.captureLevel = cap;
	}
}
