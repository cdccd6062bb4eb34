using System;
using UnityEngine;

/// <summary>Math helpers of the camera controller. Angles in degrees for the conversions, radians for the matrix.</summary>
public static class ECUtility
{
    public static void a_Clamp(ref float v, float min, float max)
    {
        if (v < min) v = min;
        else if (v > max) v = max;
    }

    public static float RAD2DEG(float rad) { return rad * (180.0f / (float)Math.PI); }
    public static float DEG2RAD(float deg) { return deg * ((float)Math.PI / 180.0f); }

    /// <summary>
    /// Rotation whose rows are the view axes: row 0 right, row 1 up, row 2 forward. Yaw 0 looks along
    /// +Z and yaw 90 along +X; a pitch below zero looks down; roll turns right and up about forward.
    /// </summary>
    public static void a_MatrixRotationYawPitchRoll(ref Matrix4x4 m, float yaw, float pitch, float roll)
    {
        float sy = (float)Math.Sin(yaw), cy = (float)Math.Cos(yaw);
        float sp = (float)Math.Sin(pitch), cp = (float)Math.Cos(pitch);
        float sr = (float)Math.Sin(roll), cr = (float)Math.Cos(roll);
        Vector3 forward = new Vector3(sy * cp, sp, cy * cp);
        Vector3 up = new Vector3(-sy * sp, cp, -cy * sp);
        Vector3 right = new Vector3(cy, 0, -sy);
        m = Matrix4x4.identity;
        m.SetRow(0, right * cr + up * sr);
        m.SetRow(1, up * cr - right * sr);
        m.SetRow(2, forward);
    }
}
