using System;
using UnityEngine;

[Serializable]
public class ResNode : MonoBehaviour
{
	public string nodeName;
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
				// A negative dot product means the node is behind the camera, and its projected
				// screen point is then mirrored, so the label is pinned to a screen edge instead.
				float facing = Vector3.Dot(camForward, toNode);
				Vector3 screenPos = camera.WorldToScreenPoint(base.transform.position);
				GUIStyle teamStyle = this.pManager.GetTeamStyle(owner);
				GUIStyle teamStyle2 = this.pManager.GetTeamStyle(captureTeam);
				int capturePercent = (int)captureLevel;
				if (facing >= (float)0)
				{
					// In front of the camera the label is clamped to a 20 to width-60 by 30 to
					// height-30 box so it stays readable.
					if (screenPos.x < (float)20)
					{
						screenPos.x = (float)20;
					}
					else
					{
						if (screenPos.x > (float)(camera.GetScreenWidth() - 60))
						{
							screenPos.x = (float)(camera.GetScreenWidth() - 60);
						}
					}
					if (screenPos.y < (float)30)
					{
						screenPos.y = (float)30;
					}
					else
					{
						if (screenPos.y > (float)(camera.GetScreenHeight() - 30))
						{
							screenPos.y = (float)(camera.GetScreenHeight() - 30);
						}
					}
				}
				else
				{
					float intersectX = 0f;
					float intersectY = 0f;
					bool placed = false;
					float targetX = screenPos.x;
					float targetY = screenPos.y;
					float centerX = (float)(camera.GetScreenWidth() / 2);
					float centerY = (float)(camera.GetScreenHeight() / 2);
					float edgeX1 = 0f;
					float edgeY1 = (float)camera.GetScreenHeight();
					float edgeX2 = (float)camera.GetScreenWidth();
					float edgeY2 = (float)camera.GetScreenHeight();
					// Tries the top, bottom, left and right edges in turn on the line from the
					// screen centre to the mirrored point; the first hit in range places the
					// label.
					intersectX = DataUtils.IntersectX(targetX, targetY, centerX, centerY, edgeX1, edgeY1, edgeX2, edgeY2);
					if (intersectX >= (float)0 && intersectX <= (float)camera.GetScreenWidth() && centerY > targetY)
					{
						screenPos.y = (float)(camera.GetScreenHeight() - 30);
						if (intersectX < (float)20)
						{
							screenPos.x = (float)20;
						}
						else
						{
							if (intersectX > (float)(camera.GetScreenWidth() - 60))
							{
								screenPos.x = (float)(camera.GetScreenWidth() - 60);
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
						edgeX2 = (float)camera.GetScreenWidth();
						edgeY2 = 0f;
						intersectX = DataUtils.IntersectX(targetX, targetY, centerX, centerY, edgeX1, edgeY1, edgeX2, edgeY2);
						if (intersectX >= (float)0 && intersectX <= (float)camera.GetScreenWidth() && centerY < targetY)
						{
							screenPos.y = (float)30;
							if (intersectX < (float)20)
							{
								screenPos.x = (float)20;
							}
							else
							{
								if (intersectX > (float)(camera.GetScreenWidth() - 60))
								{
									screenPos.x = (float)(camera.GetScreenWidth() - 60);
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
						edgeY2 = (float)camera.GetScreenHeight();
						intersectY = DataUtils.IntersectY(targetX, targetY, centerX, centerY, edgeX1, edgeY1, edgeX2, edgeY2);
						if (intersectY >= (float)0 && intersectY <= (float)camera.GetScreenHeight() && centerX < targetX)
						{
							screenPos.x = (float)20;
							if (intersectY < (float)30)
							{
								screenPos.y = (float)30;
							}
							else
							{
								if (intersectY > (float)(camera.GetScreenHeight() - 30))
								{
									screenPos.y = (float)(camera.GetScreenHeight() - 30);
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
						edgeX1 = (float)camera.GetScreenWidth();
						edgeY1 = 0f;
						edgeX2 = (float)camera.GetScreenWidth();
						edgeY2 = (float)camera.GetScreenHeight();
						intersectY = DataUtils.IntersectY(targetX, targetY, centerX, centerY, edgeX1, edgeY1, edgeX2, edgeY2);
						if (intersectY >= (float)0 && intersectY <= (float)camera.GetScreenHeight() && centerX > targetX)
						{
							screenPos.x = (float)(camera.GetScreenWidth() - 60);
							if (intersectY < (float)30)
							{
								screenPos.y = (float)30;
							}
							else
							{
								if (intersectY > (float)(camera.GetScreenHeight() - 30))
								{
									screenPos.y = (float)(camera.GetScreenHeight() - 30);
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
				// Screen coordinates have y upward and GUI coordinates y downward, hence height
				// minus y.
				GUI.Label(new Rect(screenPos.x, (float)camera.GetScreenHeight() - screenPos.y, (float)100, (float)100), this.nodeName, teamStyle);
				GUI.Label(new Rect(screenPos.x, (float)camera.GetScreenHeight() - screenPos.y - (float)20, (float)100, (float)100), capturePercent + "%", teamStyle2);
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
			if (Time.time - this.lastUpdate > this.updateRate)
			{
				// Sends at most every 0.1 s and only on change; lastUpdate only advances on send,
				// so the first change after a quiet spell goes out at once.
				if (this.lastCapTeam != this.captureTeam || this.lastCapLevel != this.captureLevel)
				{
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
			ShipInfo shipInfo = (ShipInfo)other.transform.root.GetComponent(typeof(ShipInfo));
			if (shipInfo)
			{
				int team = shipInfo.team;
				int direction = 1;
				// Team 0 means unclaimed; the first team to enter starts the capture.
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
				// Each seat adds 0.03 per physics step, e.g. a 2-seat ship adds 0.06, about 1667
				// steps from 0 to 100.
				this.captureLevel += this.captureRate * (float)direction * (float)shipInfo.seats;
				// Ownership only passes once the level would exceed the maximum, and the owner RPC
				// is resent on every step spent at the cap.
				if (this.captureLevel > (float)this.maxCapture)
				{
					this.captureLevel = (float)this.maxCapture;
					this.owner = this.captureTeam;
					base.networkView.RPC("SetOwner", RPCMode.Others, new object[]
					{
						this.owner
					});
				}
				// Draining to zero clears both the capturing team and the owner.
				if (this.captureLevel <= (float)0)
				{
					this.captureLevel = (float)0;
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
