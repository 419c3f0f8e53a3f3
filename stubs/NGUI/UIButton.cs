// Stand-in for NGUI's buttons: UIButtonColor (the tinted target, its default colour and tween
// time), UIButton (disabled colour, UpdateColor) and UIButtonKeys (keyboard/pad navigation links).
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public GameObject tweenTarget;
    public Color defaultColor = Color.white;
    public float duration = 0.2f;

    // Without a target set, the button tints its own object.
    protected virtual void Awake() { if (tweenTarget == null) tweenTarget = gameObject; }
}

public class UIButton : UIButtonColor
{
    public Color disabledColor = Color.grey;

    // Tints the target with the default or disabled colour, at once or through a TweenColor.
    public void UpdateColor(bool shouldBeEnabled, bool immediate)
    {
        if (tweenTarget == null) return;
        Color c = shouldBeEnabled ? defaultColor : disabledColor;
        if (!immediate) { TweenColor.Begin(tweenTarget, duration, c); return; }
        TweenColor tc = tweenTarget.GetComponent<TweenColor>();
        if (tc != null) { tc.to = c; tc.enabled = false; }
        UIWidget w = tweenTarget.GetComponent<UIWidget>();
        if (w != null) w.color = c;
    }
}

public class UIButtonKeys : MonoBehaviour
{
    public UIButtonKeys selectOnUp, selectOnDown, selectOnLeft, selectOnRight;
}
