// Stand-in for NGUI's widgets: UIWidget (colour and alpha), UILabel (text), the sprite kinds
// (UISprite, UISlicedSprite, UIFilledSprite with its fill amount) and UIPanel. Nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget { }

public class UISlicedSprite : UISprite { }

public class UIFilledSprite : UISprite
{
    [SerializeField] float mFillAmount = 1f;
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

// A panel groups widgets; the game only switches it on and off (Behaviour.enabled).
public class UIPanel : MonoBehaviour { }
