// Stand-in for NGUI's tweens: UITweener (a factor from 0 to 1 run over duration seconds by
// Time.deltaTime, sampled into OnUpdate; switches itself off at the end) and TweenColor (the
// widget's colour from 'from' to 'to').
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    [SerializeField] float mFactor;

    public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

    public void Reset() { mFactor = 0f; }

    public void Sample(float factor, bool isFinished) { OnUpdate(Mathf.Clamp01(factor), isFinished); }

    protected abstract void OnUpdate(float factor, bool isFinished);

    protected virtual void Update()
    {
        mFactor = duration > 0f ? Mathf.Clamp01(mFactor + Time.deltaTime / duration) : 1f;
        bool finished = mFactor >= 1f;
        Sample(mFactor, finished);
        if (finished) enabled = false;
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white, to = Color.white;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) w.color = Color.Lerp(from, to, factor);
    }

    // Tweens go's widget from its current colour to 'color'; a duration of 0 or less applies it at once.
    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor tc = go.GetComponent<TweenColor>();
        if (tc == null) tc = go.AddComponent<TweenColor>();
        UIWidget w = go.GetComponent<UIWidget>();
        tc.from = w != null ? w.color : color;
        tc.to = color;
        tc.duration = duration;
        tc.Reset();
        tc.enabled = true;
        if (duration <= 0f) { tc.Sample(1f, true); tc.enabled = false; }
        return tc;
    }
}
