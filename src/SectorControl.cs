/*
 * Tracks one capturable sector: which ships are inside its trigger volume, how far a team has
 * captured it and who owns it. When the local ship is elsewhere, it also draws the sector's name
 * label on screen. Trigger callbacks maintain the ships list of root transforms, and every seat
 * count reads that list. On the server, FixedUpdate runs CalculateCapture each step and pushes
 * captureTeam and captureLevel to the other peers through the SetCapture RPC every updateRate
 * seconds; crossing either end of the range sends SetOwner to all peers, which recolors the halo
 * and, on the server, awards score. When the local ship enters or leaves, the display switches
 * between the capture bar and the floating label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SectorControl : MonoBehaviour
{
    [NonSerialized]
    private static string BLUE_BASE_NAME = "B";
    [NonSerialized]
    private static string RED_BASE_NAME = "R";
    /// <summary>
    /// Progress of captureTeam toward owning the sector, kept between 0 and maxCapture by
    /// CalculateCapture.
    /// </summary>
    public float captureLevel;
    private float maxCapture = 100;
    /// <summary>
    /// Base progress per FixedUpdate step, scaled by the seat difference in CalculateCapture.
    /// </summary>
    private float captureRate = 0.03f;
    /// <summary>
    /// Team currently building progress; 0 means nobody, and it returns to 0 when progress drains
    /// to zero.
    /// </summary>
    private int captureTeam;
    /// <summary>
    /// Owning team, 0 for neutral; changed through SetOwner.
    /// </summary>
    public int owner;
    /// <summary>
    /// Seconds between server broadcasts of the capture state in FixedUpdate.
    /// </summary>
    private float updateRate = 0.1f;
    private float lastUpdate;
    private float lastCapLevel;
    private int lastCapTeam;
    public string sectorName;
    public bool capturable = true;
    public Light haloLight;

    private BetterCaptureBar capturebar;

    /// <summary>
    /// Points given per player in SetOwner: capScore on a capture, neutralScore on a
    /// neutralization.
    /// </summary>
    private int capScore = 100;
    private int neutralScore = 50;

    private string capDesc = "Sector Captured";
    private string neutralDesc = "Sector Neutralized";

    /// <summary>
    /// True while the local player's ship is inside; it hides the floating label and lets
    /// SetCapture drive the capture bar.
    /// </summary>
    public bool mySector;
    public UILabel myLabel;
    public GameObject labelPrefab;
    private UIPanel targetPanel;

    public CurrentData currentData;
    public TargetInfo targetInfo;

    public SectorType type;

    /// <summary>
    /// Root transforms of ships inside the trigger, each listed once; entries can become destroyed
    /// objects, so every reader tests each one.
    /// </summary>
    public List<Transform> ships = new List<Transform>();

    /// <summary>
    /// Per-team lists that FixedUpdate replaces with an empty list once all their entries are
    /// destroyed.
    /// </summary>
    public List<Transform> inhibitTeam1 = new List<Transform>();
    public List<Transform> inhibitTeam2 = new List<Transform>();

    public List<Transform> sensorJamTeam1 = new List<Transform>();
    public List<Transform> sensorJamTeam2 = new List<Transform>();

    /// <summary>
    /// When set, the server pulls projectiles inside the trigger toward the center in
    /// OnTriggerStay.
    /// </summary>
    public bool gravWell;

    public PlayerManager pManager;

    public void Start()
    {
        this.lastUpdate = Time.time;

        this.capturebar = (BetterCaptureBar) GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Top/Panel/BetterCaptureBar").GetComponent(typeof(BetterCaptureBar));
        this.targetPanel = (UIPanel) GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Target/Panel - Target").GetComponent(typeof(UIPanel));

        // The label is only built when both its prefab and the target panel were found.
        if (this.labelPrefab && this.targetPanel)
            this.CreateLabel();

        this.currentData = (CurrentData) GameObject.Find("CurrentData").GetComponent(typeof(CurrentData));
        this.targetInfo = (TargetInfo) GameObject.Find("TargetInfo").GetComponent(typeof(TargetInfo));

        this.pManager = (PlayerManager)GameObject.Find("PlayerManager").GetComponent(typeof(PlayerManager));
    }

    public void CreateLabel()
    {
        GameObject obj = (GameObject) Instantiate(this.labelPrefab, this.transform.position, Quaternion.identity);

        // The label starts under the target panel at world origin with unit scale; UpdateLabel
        // positions it afterwards.
        obj.transform.parent = this.targetPanel.transform;
        obj.transform.localScale = new Vector3(1, 1, 1);
        obj.transform.position = new Vector3(0, 0, 0);

        this.myLabel = (UILabel) obj.transform.Find("Label").GetComponent(typeof(UILabel));
        this.myLabel.text = this.sectorName;
    }

    [RPC]
    public void RemoveShip(NetworkViewID viewId)
    {
        // Matches by network view id so a peer can remove a ship over RPC; destroyed entries are
        // skipped during the search.
        Transform tranToRemove = null;
        foreach (Transform tran in this.ships)
        {
            if (tran && tran.networkView.viewID == viewId)
            {
                tranToRemove = tran;
                break;
            }
        }
        this.ships.Remove(tranToRemove);
    }

    public IEnumerator EnterSector(Transform ship, float delay)
    {
        // The delay comes from GetEnterDelay, so larger ship classes are dropped out of hyper
        // later after the trigger fired.
        yield return new WaitForSeconds(delay);

        if (ship)
        {
            PilotControls controls = (PilotControls)ship.root.GetComponent(typeof(PilotControls));

            // Only a ship still in hyper is affected: hyper is switched off, its cooldown started,
            // every peer's slider set to 0, then the pilot's own EnterSector runs.
            if (controls && controls.hypering)
            {
                controls.hypering = false;
                controls.ActivateHyperCooldown();
                controls.networkView.RPC("UpdateHyperSlider", RPCMode.All, 0f, controls.hypering);
                controls.EnterSector();
            }
        }

        yield break;
    }

    public float GetEnterDelay(ShipClass shipClass)
    {
        // Seconds to wait before dropping an entering ship out of hyper: fighters 0, corvettes
        // 0.01, frigates 0.1, capitals 0.4; any other class gets 0.
        float delay = 0;
        switch (shipClass)
        {
            case ShipClass.FIGHTER:
                delay = 0;
                break;

            case ShipClass.CORVETTE:
                delay = 0.01f;
                break;

            case ShipClass.FRIGATE:
                delay = 0.1f;
                break;

            case ShipClass.CAPITAL:
                delay = 0.4f;
                break;
        }

        return delay;
    }

    public void OnTriggerEnter(Collider other)
    {
        // Only objects whose root carries ShipInfo count as ships; the hyper drop-out is scheduled
        // only on the server, while list and UI upkeep run on every peer.
        ShipInfo info = (ShipInfo)other.transform.root.GetComponent(typeof(ShipInfo));

        if (Network.isServer && info)
            StartCoroutine(this.EnterSector(other.transform, this.GetEnterDelay(info.shipClass)));

        if (info)
        {
            // The root, not the touching collider, is stored, and the Contains check keeps a root
            // listed once even if the callback fires again for it.
            if (!this.ships.Contains(other.transform.root))
                this.ships.Add(other.transform.root);

            // For the local player's ship, the capture bar is refreshed and shown, the floating
            // label is hidden, and this sector is registered with targetInfo.
            if (info.myShip)
            {
                this.mySector = true;
                this.UpdateLocalCapture();

                if (this.capturebar)
                    this.capturebar.ToggleVis(true, this.capturable);

                if (this.myLabel)
                    this.myLabel.transform.gameObject.SetActive(false);

                if (this.targetInfo)
                    this.targetInfo.mySector = this;
            }
            // Every ship with PilotControls is told it entered, whether it is the local ship or
            // not.
            if ((PilotControls)other.transform.root.GetComponent(typeof(PilotControls)))
                ((PilotControls)other.transform.root.GetComponent(typeof(PilotControls))).EnteringSector(this);
        }
    }

    /// <summary>
    /// Performs the local-ship entry steps of OnTriggerEnter without a trigger event, and expects
    /// capturebar, myLabel and targetInfo to be set.
    /// </summary>
    public void PushSector()
    {
        this.mySector = true;

        this.UpdateLocalCapture();
        this.capturebar.ToggleVis(true, this.capturable);
        this.myLabel.transform.gameObject.SetActive(false);

        this.targetInfo.mySector = this;
    }

    public void OnTriggerExit(Collider other)
    {
        if ((ShipInfo)other.transform.root.GetComponent(typeof(ShipInfo)))
        {
            // The ship leaves the seat counts at once; for the local ship, the floating label is
            // also restored and targetInfo's sector cleared.
            this.ships.Remove(other.transform.root);
            if (((ShipInfo)other.transform.root.GetComponent(typeof(ShipInfo))).myShip)
            {
                this.mySector = false;

                this.capturebar.ToggleVis(false, this.capturable);
                this.myLabel.transform.gameObject.SetActive(true);

                this.targetInfo.mySector = null;
            }
            if ((PilotControls)other.transform.root.GetComponent(typeof(PilotControls)))
                ((PilotControls)other.transform.root.GetComponent(typeof(PilotControls))).LeavingSector();
        }

        // Projectiles are checked independently of ships, so an object with both components gets
        // both calls.
        if ((Projectile)other.transform.root.GetComponent(typeof(Projectile)))
        {
            ((Projectile)other.transform.root.GetComponent(typeof(Projectile))).LeftSector();
        }
    }

    /// <summary>
    /// Applies the same UI reset as the local ship leaving, without touching the ships list.
    /// </summary>
    public void ResetSector()
    {
        this.mySector = false;

        this.capturebar.ToggleVis(false, this.capturable);
        this.myLabel.transform.gameObject.SetActive(true);

        this.targetInfo.mySector = null;
    }

    public void UpdateLabel(Camera playerCam)
    {
        // forwardDot is positive when the sector lies in front of the camera and negative when it
        // is behind, which selects the branch in ClampScreenPos.
        Vector3 toOther = this.transform.position - playerCam.transform.position;
        Vector3 dir = playerCam.transform.TransformDirection(Vector3.forward);
        float forwardDot = Vector3.Dot(dir, toOther);

        this.myLabel.transform.parent.gameObject.SetActive(true);
        
        Vector3 screenPos = playerCam.WorldToScreenPoint(this.transform.position);
        screenPos = this.ClampScreenPos(screenPos, forwardDot, playerCam);

        // Pixel coordinates are shifted to the screen center; y is then scaled to span -1 to 1,
        // for example y 1040 on a 1080-high screen becomes 500 and then about 0.93, and x is also
        // scaled by the width-to-height ratio.
        screenPos.x = screenPos.x - (playerCam.GetScreenWidth() / 2);
        screenPos.y = screenPos.y - (playerCam.GetScreenHeight() / 2);
        float xPos = (screenPos.x / playerCam.GetScreenWidth()) * 2 * (playerCam.GetScreenWidth() / playerCam.GetScreenHeight());
        Vector3 labelPos = this.myLabel.transform.position;
        labelPos.x = xPos;
        this.myLabel.transform.position = labelPos;
        labelPos = this.myLabel.transform.position;
        labelPos.y = (screenPos.y / playerCam.GetScreenHeight()) * 2;
        this.myLabel.transform.position = labelPos;
        // The label takes the owner's team color at half opacity.
        this.myLabel.color = this.GetTeamColor(this.owner);
        Color col = this.myLabel.color;
        col.a = 0.5f;
        this.myLabel.color = col;
    }

    public Vector3 ClampScreenPos(Vector3 screenPos, float forwardDot, Camera currentCam)
    {
        // In front of the camera, the projected point is only clamped to stay 40 pixels inside
        // every edge, so x = -15 becomes 40.
        if (forwardDot >= 0)
        {
            if (screenPos.x < 40)
                screenPos.x = 40;
            else if (screenPos.x > (currentCam.GetScreenWidth() - 40))
                screenPos.x = currentCam.GetScreenWidth() - 40;

            if (screenPos.y < 40)
                screenPos.y = 40;
            else if (screenPos.y > (currentCam.GetScreenHeight() - 40))
                screenPos.y = currentCam.GetScreenHeight() - 40;
        }
        else
        {
            // Will hold the point of intersection
            float xInter = 0;
            float yInter = 0;
            bool screenClamped = false;

            // Behind the camera, the projected point and the screen center form a line, and the
            // edges are tried in the order top, bottom, left, right; the first edge whose returned
            // intersection lies within it and whose side test passes receives the label, clamped
            // to the 40-pixel margin.
            float x = screenPos.x;
            float y = screenPos.y;

            float cx = currentCam.GetScreenWidth() / 2;
            float cy = currentCam.GetScreenHeight() / 2;

            // Top
            float TLX = 0;
            float TLY = currentCam.GetScreenHeight();

            float TRX = currentCam.GetScreenWidth();
            float TRY = currentCam.GetScreenHeight();

            xInter = DataUtils.IntersectX(x, y, cx, cy, TLX, TLY, TRX, TRY);

            // The side test puts the label on the edge opposite the projected point: the top edge
            // is used when the point is below center.
            if (xInter >= 0 && xInter <= currentCam.GetScreenWidth() && cy > y)
            {
                screenPos.y = currentCam.GetScreenHeight() - 40;
                if (xInter < 40)
                    screenPos.x = 40;
                else if (xInter > (currentCam.GetScreenWidth() - 40))
                    screenPos.x = currentCam.GetScreenWidth() - 40;
                else
                    screenPos.x = xInter;

                screenClamped = true;
            }

            // Bottom
            if (!screenClamped)
            {
                TLX = 0;
                TLY = 0;

                TRX = currentCam.GetScreenWidth();
                TRY = 0;

                xInter = DataUtils.IntersectX(x, y, cx, cy, TLX, TLY, TRX, TRY);

                if (xInter >= 0 && xInter <= currentCam.GetScreenWidth() && cy < y)
                {
                    screenPos.y = 40;
                    if (xInter < 40)
                        screenPos.x = 40;
                    else if (xInter > (currentCam.GetScreenWidth() - 40))
                        screenPos.x = currentCam.GetScreenWidth() - 40;
                    else
                        screenPos.x = xInter;

                    screenClamped = true;

                }
            }
            // Left
            if (!screenClamped)
            {
                TLX = 0;
                TLY = 0;

                TRX = 0;
                TRY = currentCam.GetScreenHeight();

                yInter = DataUtils.IntersectY(x, y, cx, cy, TLX, TLY, TRX, TRY);

                // The left edge is chosen when the point is right of center; the right edge,
                // below, when it is left of center.
                if (yInter >= 0 && yInter <= currentCam.GetScreenHeight() && cx < x)
                {
                    screenPos.x = 40;
                    if (yInter < 40)
                        screenPos.y = 40;
                    else if (yInter > (currentCam.GetScreenHeight() - 40))
                        screenPos.y = currentCam.GetScreenHeight() - 40;
                    else
                        screenPos.y = yInter;

                    screenClamped = true;
                }
            }
            // Right
            if (!screenClamped)
            {
                TLX = currentCam.GetScreenWidth();
                TLY = 0;

                TRX = currentCam.GetScreenWidth();
                TRY = currentCam.GetScreenHeight();

                yInter = DataUtils.IntersectY(x, y, cx, cy, TLX, TLY, TRX, TRY);

                if (yInter >= 0 && yInter <= currentCam.GetScreenHeight() && cx > x)
                {
                    screenPos.x = currentCam.GetScreenWidth() - 40;
                    if (yInter < 40)
                        screenPos.y = 40;
                    else if (yInter > (currentCam.GetScreenHeight() - 40))
                        screenPos.y = currentCam.GetScreenHeight() - 40;
                    else
                        screenPos.y = yInter;

                    screenClamped = true;
                }
            }
        }
        // If no edge passed its tests, a point behind the camera comes back unchanged.
        return screenPos;
    }

    public void FixedUpdate()
    {
        if (Network.isServer)
        {
            // Server only: every 0.1 seconds the state goes to the other peers by RPC and is
            // applied locally through SetCapture, so the server's own bar updates too.
            if ((Time.time - this.lastUpdate) > this.updateRate)
            {
                this.networkView.RPC("SetCapture", RPCMode.Others, this.captureTeam, this.captureLevel);
                this.SetCapture(this.captureTeam, this.captureLevel);
                this.lastUpdate = Time.time;
                this.lastCapTeam = this.captureTeam;
                this.lastCapLevel = this.captureLevel;
            }

            // Capture advances once per fixed step, so its speed follows the physics step rate.
            if (this.capturable)
                this.CalculateCapture();
        }

        // A destroyed Transform tests false, so a list whose entries are all destroyed is swapped
        // for a new empty one; a list with any live entry keeps its destroyed ones.
        bool empty = true;
        foreach (Transform tran in this.inhibitTeam1)
        {
            if (tran)
            {
                empty = false;
                break;
            }
        }

        if (empty && this.inhibitTeam1.Count > 0)
            this.inhibitTeam1 = new List<Transform>();

        empty = true;
        foreach (Transform tran in this.inhibitTeam2)
        {
            if (tran)
            {
                empty = false;
                break;
            }
        }

        if (empty && this.inhibitTeam2.Count > 0)
            this.inhibitTeam2 = new List<Transform>();

        empty = true;
        foreach (Transform tran in this.sensorJamTeam1)
        {
            if (tran)
            {
                empty = false;
                break;
            }
        }

        if (empty && this.sensorJamTeam1.Count > 0)
            this.sensorJamTeam1 = new List<Transform>();

        empty = true;
        foreach (Transform tran in this.sensorJamTeam2)
        {
            if (tran)
            {
                empty = false;
                break;
            }
        }

        if (empty && this.sensorJamTeam2.Count > 0)
            this.sensorJamTeam2 = new List<Transform>();

        // The floating label is only drawn while the local ship is outside this sector and the
        // current camera is enabled.
        Camera currentCam = this.currentData.GetCurrentCam();

        if (this.myLabel && currentCam && currentCam.enabled && !this.mySector)
            this.UpdateLabel(currentCam);
    }

    /// <summary>
    /// Sums the seats of live ships on the given team; ships with zero or negative seats add
    /// nothing.
    /// </summary>
    public int CalcTeamSeats(int team)
    {
        int count = 0;

        foreach (Transform ship in this.ships)
        {
            if (ship)
            {
                ShipInfo info = (ShipInfo) ship.GetComponent(typeof(ShipInfo));
                if (info && info.seats > 0 && info.team == team)
                    count = count + info.seats;
            }
        }

        return count;
    }

    public void CalculateCapture()
    {
        // Only ships with positive seats on team 1 or 2 count; any other team is ignored.
        int team1Seats = 0;
        int team2Seats = 0;
        
        foreach (Transform ship in this.ships)
        {
            if (ship)  
            {
                ShipInfo info = (ShipInfo) ship.GetComponent(typeof(ShipInfo));
                if (info && info.seats > 0)
                    if (info.team == 1)
                        team1Seats = team1Seats + info.seats;
                    else if (info.team == 2)
                        team2Seats = team2Seats + info.seats;
            }
        }

        int dominatingTeam = 1;
        int diff;

        // A tie, including an empty sector, leaves progress and teams unchanged this step.
        if (team2Seats > team1Seats)
            dominatingTeam = 2;
        else if (team2Seats == team1Seats)
            return;

        diff = Mathf.Abs(team2Seats - team1Seats);

        int multi = 1;

        // A dominating team claims progress if nobody holds it; a different dominating team first
        // drains the existing progress, with multi set to -1.
        if (this.captureTeam == 0)
            this.captureTeam = dominatingTeam;
        else if (this.captureTeam != dominatingTeam)
            multi = -1;

        // With captureRate 0.03, a difference of 1 or 2 seats moves progress by 0.03 or 0.06 per
        // step; above 2, one base step is added and then diff steps that shrink by a factor of
        // 1.5, so diff 3 gives 0.03 + 0.03 + 0.02 + 0.0133 = 0.0933, and no difference reaches
        // 0.12.
        if (diff <= 2)
        {
            this.captureLevel = this.captureLevel + (this.captureRate * (multi * diff));
        }
        else
        {
            this.captureLevel = this.captureLevel + (this.captureRate * multi);

            float tempRate = this.captureRate;
            for (int i = 0; i < diff; i++)
            {
                this.captureLevel = this.captureLevel + (tempRate * multi);
                tempRate /= 1.5f;
            }
        }

        // Going above maxCapture clamps progress; if the capturing team does not yet own the
        // sector, ownership passes to it by a buffered RPC to every peer, so later joiners receive
        // it too.
        if (this.captureLevel > this.maxCapture && this.owner != this.captureTeam)
        {
            this.captureLevel = this.maxCapture;
            this.networkView.RPC("SetOwner", RPCMode.AllBuffered, this.captureTeam);
        }
        else if (this.captureLevel > this.maxCapture)
            this.captureLevel = this.maxCapture;

        // Draining to zero or below frees the sector for any team and neutralizes it if it was
        // owned.
        if (this.captureLevel <= 0)
        {
            this.captureLevel = 0;
            this.captureTeam = 0;

            if (this.owner != 0)
                this.networkView.RPC("SetOwner", RPCMode.AllBuffered, 0);
        }
    }

    public void OnTriggerStay(Collider other)
    {
        if (Network.isServer)
        {
            if (this.gravWell)
            {
                // Only projectile roots that have a rigidbody are pulled.
                if (other.transform.root.rigidbody != null && (Projectile)other.transform.root.GetComponent(typeof(Projectile)) != null)
                {
                    Vector3 dir = this.transform.position - other.transform.position;
                    // dir is not normalized, so the applied force has magnitude 1,250,000 / d: at
                    // 500 units that is 2500, and 2.5 for a light bullet after the division by
                    // 1000.
                    float force = (1/(Mathf.Pow(Vector3.Distance(this.transform.position, other.transform.position), 2))) * 1250000;

                    if ((Projectile)other.transform.root.GetComponent(typeof(Projectile)) && ((Projectile)other.transform.root.GetComponent(typeof(Projectile))).lightBullet)
                        force = force / 1000;
                    
                    other.transform.root.rigidbody.AddForce(dir * force);
                }
            }
        }
    }

    [RPC]
    public void SetSectorNameAndType(string newName, int newType)
    {
        this.sectorName = newName;
        // The int is cast back to SectorType, so senders pass the enum's integer value.
        this.type = (SectorType) newType;
        if (this.myLabel)
            this.myLabel.text = this.sectorName;
    }

    public int GetOwner()
    {
        return this.owner;
    }

    [RPC]
    public void SetOwner(int own)
    {
        int oldOwn = this.owner;
        this.owner = own;
        this.haloLight.color = this.GetTeamColor(own);

        // The owner and halo change on every peer; only the server hands out score.
        if (Network.isServer)
        {
            string desc = this.capDesc;

            int score = this.capScore;

            if (own == 0)
            {
                score = this.neutralScore;
                desc = this.neutralDesc;
            }
            foreach (Transform ship in this.ships)
            {
                if (ship)
                {
                    ShipInfo shipInfo = (ShipInfo)ship.GetComponent(typeof(ShipInfo));

                    // On a capture, players in ships of the new owner's team score capScore; on a
                    // neutralization (own 0), players in ships not on the previous owner's team
                    // score neutralScore.
                    if (shipInfo.team == own || (shipInfo.team != oldOwn && own == 0))
                    {
                        if (shipInfo.GetPlayers().Count > 0)
                        {
                            // Each value of the ship's player map is passed to pManager as the
                            // first argument of UpdatePlayerScore.
                            foreach (int n in ((ShipInfo)ship.GetComponent(typeof(ShipInfo))).GetPlayers().Values)
                            {
                                this.pManager.UpdatePlayerScore(n, score, 0, 0, desc);
                            }
                        }
                    }
                }
            }
        }
    }

    public Color GetTeamColor(int team)
    {
        Color color = new Color();

        // Team 1 is light blue, team 2 red, and anything else, neutral included, white.
        if (team == 1)
            color = new Color(0.027f, 0.74f, 1);
        else if (team == 2)
            color = Color.red;
        else
            color = Color.white;

        return color;
    }

    [RPC]
    public void InitCapture(int team, bool isBase)
    {
        // The sector starts fully captured by the given team; bases cannot be captured.
        this.captureLevel = this.maxCapture;
        this.capturable = !isBase;
        // SetOwner is called directly, so it acts only on the peer running this RPC.
        this.SetOwner(team);
        this.captureTeam = team;

        if (isBase)
        {
            // Any team other than 1 gets the red base name.
            if (team == 1)
                this.sectorName = BLUE_BASE_NAME;
            else
                this.sectorName = RED_BASE_NAME;

            if (this.myLabel)
                this.myLabel.text = this.sectorName;

            // Detaches the base from its parent while keeping its world position.
            this.transform.parent = null;
        }
    }

    public void UpdateLocalCapture()
    {
        // Replays the stored state to refresh the capture bar without network traffic.
        this.SetCapture(this.captureTeam, this.captureLevel);
    }

    [RPC]
    public void SetCapture(int team, float cap)
    {
        // The state is always stored; the bar is only touched for the sector holding the local
        // ship.
        this.captureTeam = team;
        this.captureLevel = cap;

        if (this.mySector && this.capturebar)
        {
            if (this.capturebar && !this.capturebar.GetVis())
                this.capturebar.ToggleVis(true, this.capturable);

            // The bar value runs opposite to progress: level 25 of 100 shows 0.75.
            this.capturebar.SetValue(1 - (this.captureLevel / this.maxCapture));

            // The bar uses the capturing team's color and the label uses the owner's color.
            this.capturebar.SetBarColor(this.GetTeamColor(team));
            this.capturebar.SetLabelColor(this.GetTeamColor(this.owner));

            this.capturebar.SetSectorLabel(this.sectorName);

            // Seat tallies follow the same rules as CalculateCapture.
            int team1Seats = 0;
            int team2Seats = 0;

            foreach (Transform ship in this.ships)
            {
                if (ship)
                {
                    ShipInfo info = (ShipInfo) ship.GetComponent(typeof(ShipInfo));
                    if (info && info.seats > 0)
                        if (info.team == 1)
                            team1Seats = team1Seats + info.seats;
                        else if (info.team == 2)
                            team2Seats = team2Seats + info.seats;
                }
            }

            this.capturebar.SetShipLevels(team1Seats, team2Seats, this.type);
        }
    }

    public void Main()
    {
    }

}
