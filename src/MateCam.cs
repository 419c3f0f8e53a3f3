/*
 * Shows a crewmate's seat camera as a small inset in the lower right of the screen. Keys select a
 * seat directly, and a cycle key steps to the next seat, skipping the player's own. Each switch
 * first runs ResetCurrentCamProperties to return the previous camera to full screen and disable
 * it. SetCam then sets up the new camera and binds the space-scene background camera to it.
 * currentSeat keeps the last seat shown, which cycling starts from.
 */
using System;

[Serializable]
public class MateCam : UnityEngine.MonoBehaviour
{
  public ShipInfo info;
  private UnityEngine.Camera currentCam;
  public int currentSeat;
  public virtual UnityEngine.Camera GetCurrentCam()
  {
    return currentCam;
  }
  public virtual void SetCam(int seat)
  {
    // If ShipInfo gives no camera for the seat, the child "RearCam" is used instead.
    currentCam = info.GetSeatCam(seat);
    if (currentCam == null)
    {
      currentCam = this.transform.Find("RearCam").GetComponent(typeof(UnityEngine.Camera)) as UnityEngine.Camera;
    }
    // Viewport coordinates are normalized, so this spans x 0.75–0.98 and y 0.02–0.27, the
    // bottom-right corner; depth 2 draws it over cameras of lower depth.
    currentCam.rect = new UnityEngine.Rect(0.75f, 0.02f, 0.23f, 0.25f);
    currentCam.enabled = true;
    currentCam.depth = 2;
    currentSeat = seat;
    // Takes the first tagged object and so needs at least one. Its sibling "SpaceCamera2" follows
    // the inset camera, so the backdrop matches that view.
    UnityEngine.GameObject[] objs = UnityEngine.GameObject.FindGameObjectsWithTag("SpaceScene_Camera");
    (((objs[0].transform.parent.Find("SpaceCamera2")).GetComponent(typeof(SU_SpaceSceneCamera))) as SU_SpaceSceneCamera).SetParentCamera((currentCam.GetComponent(typeof(UnityEngine.Camera))) as UnityEngine.Camera);
    info.SetCrewLabels(seat);
  }
  public virtual void ResetCurrentCamProperties()
  {
    // currentCam is null before the first switch, leaving nothing to restore.
    if (currentCam != null)
    {
        currentCam.rect = new UnityEngine.Rect(0, 0, 1, 1);
        currentCam.enabled = false;
        currentCam.depth = 0;
        currentCam.clearFlags = UnityEngine.CameraClearFlags.Depth;
        UnityEngine.GameObject[] objs = UnityEngine.GameObject.FindGameObjectsWithTag("SpaceScene_Camera");
        (((objs[0].transform.parent.Find("SpaceCamera2")).GetComponent(typeof(SU_SpaceSceneCamera))) as SU_SpaceSceneCamera).SetParentCamera(null);
    }
  }
  public virtual void Update()
  {
    if (cInput.GetKeyDown("MateCam1"))
    {
      if (info.GetMySeat() != 0)
      {
          ResetCurrentCamProperties();
          SetCam(0);
      }
    }
    if (cInput.GetKeyDown("MateCam2"))
    {
      if (info.GetMySeat() != 1)
      {
        ResetCurrentCamProperties();
        SetCam(1);
      }
    }
    // Keys for seats three to six work only when the ship has that many seats.
    if (info.seats > 2)
    {
      if (cInput.GetKeyDown("MateCam3"))
      {
        if (info.GetMySeat() != 2)
        {
            ResetCurrentCamProperties();
            SetCam(2);
        }
      }
    }
    if (info.seats > 3)
    {
      if (cInput.GetKeyDown("MateCam4"))
      {
        if (info.GetMySeat() != 3)
        {
            ResetCurrentCamProperties();
            SetCam(3);
        }
      }
    }
    if (info.seats > 4)
    {
      if (cInput.GetKeyDown("MateCam5"))
      {
        if (info.GetMySeat() != 4)
        {
            ResetCurrentCamProperties();
            SetCam(4);
        }
      }
    }
    if (info.seats > 5)
    {
      if (cInput.GetKeyDown("MateCam6"))
      {
        if (info.GetMySeat() != 5)
        {
            ResetCurrentCamProperties();
            SetCam(5);
        }
      }
    }
    if (cInput.GetKeyDown("CycleSeatCam"))
    {
      // Wraps at most once by subtracting the seat count. Example: seats 4, currentSeat 2, own
      // seat 3. At i=1, seat 3 is skipped. At i=2, 2+2 reaches 4, so nextSeat becomes -2, and -2+2
      // picks seat 0.
      int nextSeat = currentSeat;
      int i = 1;
      while (i < info.seats)
      {
        if ((nextSeat + i) >= info.seats)
        {
          nextSeat -= info.seats;
        }
        if (info.GetMySeat() != (nextSeat + i))
        {
          ResetCurrentCamProperties();
          SetCam(nextSeat + i);
          break;
        }
        i++;
      }
    }
  }
  public virtual void Main()
  {
  }
}
