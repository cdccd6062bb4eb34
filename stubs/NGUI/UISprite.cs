// Stand-in for NGUI's UISprite: a widget that keeps how much of it is filled (0..1). Nothing is drawn.
using UnityEngine;

public class UISprite : UIWidget
{
    float fill = 1f;

    public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
}
