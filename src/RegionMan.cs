using System.Collections.Generic;
using UnityEngine;

/// <summary>The map's special regions: rectangles on the ground (x, z), each with an id.</summary>
public static class RegionMan
{
    static readonly List<KeyValuePair<int, Rect>> regions = new List<KeyValuePair<int, Rect>>();

    public static void Add(int id, Rect rect)
    {
        regions.Add(new KeyValuePair<int, Rect>(id, rect));
    }

    public static void Clear()
    {
        regions.Clear();
    }

    /// <summary>The id of the first added region holding (x, z); null if none does.</summary>
    public static int? Find(float x, float z)
    {
        foreach (KeyValuePair<int, Rect> r in regions)
            if (r.Value.Contains(new Vector2(x, z))) return r.Key;
        return null;
    }
}
