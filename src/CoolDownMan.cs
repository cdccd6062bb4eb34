using System.Collections.Generic;
using UnityEngine;

/// <summary>The cooldowns by id: each started at a game time (Time.time) and lasting Total seconds.</summary>
public static class CoolDownMan
{
    public class CoolDown
    {
        public float Start;
        public float Total;
    }

    public static readonly Dictionary<int, CoolDown> Data = new Dictionary<int, CoolDown>();

    /// <summary>The seconds left of a known cooldown, 0 once it is over.</summary>
    public static float Remain(int id)
    {
        CoolDown cd = Data[id];
        return Mathf.Max(0f, cd.Total - (Time.time - cd.Start));
    }
}
