/// <summary>Auto-move's view of the current map: its movable size, which a map sets when it loads.</summary>
public class AutoMove
{
    static bool s_bHasMapSize;
    static float s_fMapWidth, s_fMapHeight;

    public static void exp_SetMovableMapSize(float width, float height)
    {
        s_bHasMapSize = true;
        s_fMapWidth = width;
        s_fMapHeight = height;
    }

    /// <summary>The movable width and height of the current map; false (and nothing written) while no map has set one.</summary>
    public static bool exp_GetMovableMapSize(ref float width, ref float height)
    {
        if (!s_bHasMapSize) return false;
        width = s_fMapWidth;
        height = s_fMapHeight;
        return true;
    }
}
