// Stand-in for NGUI's input controls: UISlider, UICheckbox, UIInput, UIPopupList, UIScrollBar,
// UIDraggablePanel and UIGrid. A change of value is announced as NGUI does, by a message
// (OnSliderChange, OnActivate, OnSubmit, OnSelectionChange) to eventReceiver, or to the control's
// own object when no receiver is set.
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
    public GameObject eventReceiver;
    [SerializeField] float mValue;

    public float sliderValue
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == mValue) return;
            mValue = v;
            UIEvents.Send(UIEvents.Receiver(eventReceiver, gameObject), "OnSliderChange", v);
        }
    }
}

public class UICheckbox : MonoBehaviour
{
    public GameObject eventReceiver;
    [SerializeField] bool mChecked;

    public bool isChecked
    {
        get { return mChecked; }
        set
        {
            if (value == mChecked) return;
            mChecked = value;
            UIEvents.Send(UIEvents.Receiver(eventReceiver, gameObject), "OnActivate", value);
        }
    }

    // A click toggles the box.
    protected virtual void OnClick() { isChecked = !isChecked; }
}

public class UIInput : MonoBehaviour
{
    public UILabel label;
    public GameObject eventReceiver;
    [SerializeField] string mText = "";

    // The typed text; the label shows it, and text put on the label is the input's text.
    public string text
    {
        get { return label != null ? label.text : mText; }
        set { mText = value ?? ""; if (label != null) label.text = mText; }
    }

    // The input has the keyboard focus while it is UICamera's selected object.
    public bool selected
    {
        get { return gameObject != null && UICamera.selectedObject == gameObject; }
        set
        {
            if (value) UICamera.selectedObject = gameObject;
            else if (selected) UICamera.selectedObject = null;
        }
    }

    // Enter pressed: the input loses focus and announces the text with "OnSubmit".
    public void Submit()
    {
        selected = false;
        UIEvents.Send(UIEvents.Receiver(eventReceiver, gameObject), "OnSubmit", mText);
    }
}

public class UIPopupList : MonoBehaviour
{
    public GameObject eventReceiver;
    public List<string> items = new List<string>();
    // Shows the selection.
    public UILabel textLabel;
    [SerializeField] string mSelection;

    public string selection
    {
        get { return mSelection; }
        set
        {
            if (value == mSelection) return;
            mSelection = value;
            if (textLabel != null) textLabel.text = value;
            UIEvents.Send(UIEvents.Receiver(eventReceiver, gameObject), "OnSelectionChange", value);
        }
    }
}

public class UIScrollBar : MonoBehaviour
{
    public UISprite background;
    [SerializeField] float mScroll;
    public float scrollValue { get { return mScroll; } set { mScroll = Mathf.Clamp01(value); } }
}

public class UIDraggablePanel : MonoBehaviour
{
    public UIScrollBar verticalScrollBar;
}

// Lays the active children out in cells, row by row (or column by column), maxPerLine to a line
// (0: one line), in name order when sorted.
public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f, cellHeight = 200f;
    public int maxPerLine;
    public bool sorted;

    public void Reposition()
    {
        List<Transform> cells = new List<Transform>();
        foreach (Transform child in transform) if (child.gameObject.activeSelf) cells.Add(child);
        if (sorted) cells.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        for (int i = 0; i < cells.Count; i++)
        {
            int along = maxPerLine > 0 ? i % maxPerLine : i, across = maxPerLine > 0 ? i / maxPerLine : 0;
            int x = arrangement == Arrangement.Horizontal ? along : across, y = arrangement == Arrangement.Horizontal ? across : along;
            cells[i].localPosition = new Vector3(cellWidth * x, -cellHeight * y, cells[i].localPosition.z);
        }
    }
}
