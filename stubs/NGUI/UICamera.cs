// Stand-in for NGUI's UICamera: the camera that the UI events come through and the selected
// object. Selecting an object sends OnSelect(false) to the one left and OnSelect(true) to the new one;
// an arrow key pressed is sent to the selected object as OnKey.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static Camera currentCamera;
    static GameObject mSelected;

    public static GameObject selectedObject
    {
        get { return mSelected; }
        set
        {
            if (mSelected == value) return;
            GameObject old = mSelected;
            mSelected = value;
            if (old != null) UIEvents.Send(old, "OnSelect", false);
            if (value != null) UIEvents.Send(value, "OnSelect", true);
        }
    }

    // The first UI camera to wake becomes the current one.
    protected virtual void Awake() { if (currentCamera == null) currentCamera = GetComponent<Camera>(); }

    static readonly KeyCode[] arrows = { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.LeftArrow };

    protected virtual void Update()
    {
        if (mSelected != null)
            foreach (KeyCode k in arrows)
                if (Input.GetKeyDown(k)) UIEvents.Send(mSelected, "OnKey", k);
    }
}
