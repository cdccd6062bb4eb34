// Stand-in for NGUI's UILabel and UIFont: a label keeps its text, font, size and effect; a font is
// the component on a font prefab. Nothing is drawn.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}

public class UILabel : UIWidget
{
    public enum Effect { Shadow = 1 }

    public string text { get; set; } = "";
    public UIFont bitmapFont { get; set; }
    public int fontSize { get; set; } = 16;
    public Effect effectStyle { get; set; }
}
