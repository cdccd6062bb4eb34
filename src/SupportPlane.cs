using UnityEngine;

/// <summary>
/// Ground queries by raycast: the support plane is the top of whatever colliders in Mask lie under
/// a point. Rays start Lift metres above the height asked from, so a step up of less than that is
/// still found and a roof higher up is not.
/// </summary>
public static class SupportPlane
{
    public static int Mask = Physics.DefaultRaycastLayers;
    public const float Lift = 2f;

    /// <summary>The height of the first surface below (x, fromY + Lift, z); null over nothing.</summary>
    public static float? Height(float x, float z, float fromY)
    {
        RaycastHit hit;
        if (Physics.Raycast(new Vector3(x, fromY + Lift, z), Vector3.down, out hit, Mathf.Infinity, Mask))
            return hit.point.y;
        return null;
    }

    /// <summary>True if nothing stands between a and b (Lift above the ground) and b has ground under it.</summary>
    public static bool Clear(Vector3 a, Vector3 b)
    {
        return !Physics.Linecast(a + Vector3.up * Lift, b + Vector3.up * Lift, Mask) && Height(b.x, b.z, b.y) != null;
    }
}
