using UnityEngine;

/// <summary>The host player's ECObjectComponent (the scene object named HostPlayer).</summary>
public static class ECHostComponentInfo
{
    /// <summary>Returns the host player's ECObjectComponent to its starting state.</summary>
    public static void RestHostComponentInfo()
    {
        GameObject host = GameObject.Find("HostPlayer");
        ECObjectComponent c = host == null ? null : host.GetComponent<ECObjectComponent>();
        if (c != null) c.ResetInfo();
    }
}
