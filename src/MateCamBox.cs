/*
 * Sizes a pixel-space frame to 26% × 25% of the screen and places it 2% in from the right and 3%
 * up from the bottom.
 */
using System;

[Serializable]
public class MateCamBox : UnityEngine.MonoBehaviour
{
  private float myWidth;
  private float myHeight;
  private float wOffset;
  private float wHeight;
  public virtual void Start()
  {
    this.transform.localScale = new UnityEngine.Vector3(UnityEngine.Screen.width * myWidth, UnityEngine.Screen.height * myHeight, 1);
    // The origin is the screen centre. On a 1000×800 screen, x = 500−20−130 = 350 and y =
    // −400+24+100 = −276.
    this.transform.localPosition = new UnityEngine.Vector3((UnityEngine.Screen.width / 2) - (UnityEngine.Screen.width * wOffset) - ((UnityEngine.Screen.width * myWidth) / 2), (-1 * (UnityEngine.Screen.height / 2)) + (UnityEngine.Screen.height * wHeight) + ((UnityEngine.Screen.height * myHeight) / 2), 1);
  }
  public MateCamBox()
  {
    myWidth = 0.26f;
    myHeight = 0.25f;
    wOffset = 0.02f;
    wHeight = 0.03f;
  }
  public virtual void Main()
  {
  }
}
