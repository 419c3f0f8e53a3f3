/// <summary>
/// Picks one enemy for the ship's guns on each physics step, turns the muzzles toward it and draws
/// a lock marker that shrinks as the lock builds. FixedUpdate first casts a ray straight out of
/// shipCam. If that finds no eligible target, it asks shipinfo.FindShipsWithinRange for candidates
/// and takes the one nearest the view direction, within maxLockAngle and with a clear line of
/// sight. The lock counter currentLock rises while the same target is held, restarts when the
/// target changes and falls when nothing is found. OnGUI reads the enemy and counter that
/// FixedUpdate leaves behind. Start must run first, because it sets thirdCam and layerMask.
/// </summary>
[System.Serializable]
public class LockAimer : UnityEngine.MonoBehaviour {
    public LockAimer() {
        this.maxLockAngle = 5;
        this.maxLockRange = 1000;
        this.maxLock = 100;
        this.defaultLockTextWidth = 60;
        this.targetFrigates = true;
        this.targetCapitals = true;
        this.targetMothership = true;
        this.maxAimDegrees = 0.2f;
    }

    public UnityEngine.Camera shipCam;
    public PlayerController playerController;
    public ShipInfo shipinfo;
    public int maxLockAngle;
    public int maxLockRange;
    private int maxLock;
    public UnityEngine.Texture lockTexture;
    private int defaultLockTextWidth;
    public UnityEngine.Transform[] muzzles;
    private UnityEngine.Transform currentLockingEnemy;
    private int currentLock;
    private UnityEngine.Camera thirdCam;
    private int layerMask;
    public bool targetFighters;
    public bool targetCorvettes;
    public bool targetFrigates;
    public bool targetCapitals;
    public bool targetMothership;
    public bool targetMissiles;
    public float maxAimDegrees;
    public virtual void  Start() {
        // The root must have a child named "ThirdCam" with a Camera; OnGUI hides the marker while
        // that camera is enabled.
        this.thirdCam = (UnityEngine.Camera)this.transform.root.FindChild("ThirdCam").GetComponent(typeof(UnityEngine.Camera));
        // 1 << 8 is 256, the bit for layer 8; after the inversion below, every raycast in this
        // class hits all layers except layer 8.
        this.layerMask = (1 <<8);
        this.layerMask = ~this.layerMask;
    }

    public virtual void  OnGUI() {
        if(this.playerController.enabled && this.currentLockingEnemy != null) {
            var targetToShip = this.currentLockingEnemy.position - this.transform.position;
            var shipForward = this.shipCam.transform.TransformDirection(UnityEngine.Vector3.forward);
            // A positive dot product means the target is in front of the view; markers for targets
            // behind it are skipped, since their screen position would be mirrored.
            var dot = UnityEngine.Vector3.Dot(shipForward, targetToShip);
            if(!(dot <= 0) && !(this.thirdCam.enabled)) {
                // Width falls from 4 to 1 times defaultLockTextWidth as the lock fills; the float
                // cast avoids integer division. With the defaults 60 and 100: lock 0 gives 240 px,
                // lock 50 gives 240 - 0.5*3*60 = 150 px, lock 100 gives 60 px.
                var currentLockWidth = this.defaultLockTextWidth * 4.0f - (((float)this.currentLock / this.maxLock) * 3.0f * this.defaultLockTextWidth);
                var enemyScreenPos = this.shipCam.WorldToScreenPoint(this.currentLockingEnemy.position);
                // Screen y counts up from the bottom while GUI rects count down from the top, so y
                // is flipped against the screen height; half the width is subtracted to centre the
                // box on the enemy.
                UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(enemyScreenPos.x - (currentLockWidth / 2), this.shipCam.GetScreenHeight() - enemyScreenPos.y - (currentLockWidth / 2), currentLockWidth, currentLockWidth), this.lockTexture, UnityEngine.ScaleMode.ScaleToFit, true, 0);
            }
        }
    }

    public virtual void  FixedUpdate() {
        var forward = this.shipCam.transform.TransformDirection(UnityEngine.Vector3.forward);
        // Turns the own team into the team to shoot at: 1 and 2 swap, and any other value stays as
        // it is.
        var playerTeam = ((ShipInfo)this.transform.root.GetComponent(typeof(ShipInfo))).team;
        if(playerTeam == 1) {
            playerTeam = 2;
        }
        else if(playerTeam == 2) {
            playerTeam = 1;
        }
        UnityEngine.Transform finalTarget = null;
        var hit = new UnityEngine.RaycastHit();
        UnityEngine.Debug.DrawLine(this.shipCam.transform.position, this.shipCam.transform.position + (forward * this.maxLockRange), UnityEngine.Color.red);
        if(UnityEngine.Physics.Raycast(this.shipCam.transform.position, forward, out hit, this.maxLockRange, this.layerMask)) {
            var root = hit.transform.root;
            var targetInfo = (ShipInfo)root.GetComponent(typeof(ShipInfo));
            // Only a hit whose root has a ShipInfo on the opposing team can become the target.
            if(root != null && targetInfo && targetInfo.team == playerTeam) {
                // Missiles are picked by their root tag, "Missile", not by ship class; every other
                // kind needs its matching target flag.
                if(((targetInfo.shipClass == ShipClass.FIGHTER && this.targetFighters)) || ((targetInfo.shipClass == ShipClass.CORVETTE && this.targetCorvettes)) || ((targetInfo.shipClass == ShipClass.FRIGATE && this.targetFrigates)) || ((targetInfo.shipClass == ShipClass.CAPITAL && this.targetCapitals)) || ((root.tag == "Missile" && this.targetMissiles)) || ((targetInfo.shipClass == ShipClass.MOTHER && this.targetMothership))) {
                    finalTarget = root;
                }
            }
        }
        if(!(finalTarget)) {
            var shipsInRange = this.shipinfo.FindShipsWithinRange(playerTeam, this.maxLockRange, this.targetFighters, this.targetCorvettes, this.targetFrigates, this.targetCapitals, this.targetMothership, this.targetMissiles);
            // Starting one degree above maxLockAngle lets the first candidate inside the cone win.
            var lowestAngle = this.maxLockAngle + 1f;
            UnityEngine.Transform closestTarget = null;
            if(shipsInRange.Count > 0) {
                {
                    System.Collections.IEnumerator shipEnumerator = shipsInRange.GetEnumerator();
                    while(shipEnumerator.MoveNext()) {
                        UnityEngine.Transform potentialTarget = (UnityEngine.Transform)shipEnumerator.Current;
                        var targetToShip = potentialTarget.position - this.shipCam.transform.position;
                        targetToShip.Normalize();
                        var angleFromTarget = UnityEngine.Vector3.Angle(forward, targetToShip);
                        if(!(angleFromTarget > this.maxLockAngle)) {
                            // Only a strictly smaller angle replaces the best so far, so on a tie
                            // the earlier candidate stays.
                            if(!(angleFromTarget >= lowestAngle)) {
                                // If the line to the candidate hits something, the candidate
                                // counts only when that hit belongs to the candidate itself; if
                                // the line hits nothing, it counts as well.
                                if(UnityEngine.Physics.Linecast(this.shipCam.transform.position, potentialTarget.position, out hit, this.layerMask)) {
                                    UnityEngine.Debug.DrawLine(this.shipCam.transform.position, hit.transform.position, UnityEngine.Color.red);
                                    if(hit.transform.root == potentialTarget) {
                                        lowestAngle = angleFromTarget;
                                        closestTarget = potentialTarget;
                                        continue;
                                    }
                                }
                                else {
                                    lowestAngle = angleFromTarget;
                                    closestTarget = potentialTarget;
                                    continue;
                                }
                            }
                        }
                    }
                }
            }
            if(closestTarget) {
                finalTarget = closestTarget;
            }
        }
        if(finalTarget != null) {
            // Switching targets restarts the lock from zero. Holding one target for 100 steps
            // brings the lock to the default maxLock of 100, where it stays.
            if(this.currentLockingEnemy != finalTarget) {
                this.currentLock = 0;
                this.currentLockingEnemy = finalTarget;
            }
            this.currentLock += 1;
            if(this.currentLock > this.maxLock) {
                this.currentLock = this.maxLock;
            }
        }
        else {
            // With nothing in sight, the lock falls by one each step. The old enemy is kept, and
            // still aimed at and marked, until the counter reaches zero: a full lock of 100 lasts
            // 100 more steps.
            if(this.currentLock > 0) {
                this.currentLock -= 1;
            }
            else {
                this.currentLockingEnemy = null;
            }
        }
        var newRotation = new UnityEngine.Quaternion();
        if(this.currentLockingEnemy) {
            var muzzleCount = this.muzzles.Length;
            for(var index = 0; index < muzzleCount; ++index) {
                var muzzle = this.muzzles[index];
                newRotation = UnityEngine.Quaternion.LookRotation(this.currentLockingEnemy.position - muzzle.position);
                // Each muzzle turns at most maxAimDegrees per physics step, 0.2 degrees by
                // default.
                muzzle.rotation = UnityEngine.Quaternion.RotateTowards(muzzle.rotation, newRotation, this.maxAimDegrees);
            }
        }
        else {
            var muzzleCount = this.muzzles.Length;
            for(var index = 0; index < muzzleCount; ++index) {
                var muzzle = this.muzzles[index];
                // With no enemy, the muzzles ease back to the ship's own forward direction at the
                // same rate.
                newRotation = UnityEngine.Quaternion.LookRotation(this.transform.forward);
                muzzle.rotation = UnityEngine.Quaternion.RotateTowards(muzzle.rotation, newRotation, this.maxAimDegrees);
            }
        }
    }
}
