// Stand-in for NGUI's widgets and UICamera: UIWidget keeps its size, depth, material and texture;
// UITexture is a widget showing a texture; UICamera's current camera and hovered object are set by
// the host.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public int width { get; set; } = 100;
    public int height { get; set; } = 100;
    public int depth { get; set; }
    public virtual Material material { get; set; }
    public virtual Texture mainTexture { get; set; }
    public Vector2 localSize { get { return new Vector2(width, height); } }
}

public class UITexture : UIWidget
{
}

public class UICamera : MonoBehaviour
{
    public static Camera currentCamera { get; set; }
    public static GameObject hoveredObject { get; set; }
}
