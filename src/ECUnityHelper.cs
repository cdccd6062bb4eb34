using System;
using UnityEngine;

public class ECUnityHelper
{
    /// <summary>Length of the horizontal (x, z) part.</summary>
    public static float GetMagnitudeH(Vector3 v) { return (float)Math.Sqrt(v.x * v.x + v.z * v.z); }
}
