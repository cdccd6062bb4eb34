using System.Collections.Generic;
using UnityEngine;

/// <summary>The fonts of the floating HUD texts, loaded once and kept by name.</summary>
public static class HUDText2
{
    static readonly Dictionary<string, UIFont> fonts = new Dictionary<string, UIFont>();

    /// <summary>Loads the font prefab at fontPath and keeps its UIFont as fontName (once per name).</summary>
    public static void CreateNGUIFont(string fontPath, string fontName)
    {
        if (fonts.ContainsKey(fontName)) return;
        GameObject prefab = Resources.Load(fontPath) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("CreateNGUIFont: no font at " + fontPath);
            return;
        }
        fonts[fontName] = prefab.GetComponent<UIFont>();
    }

    /// <summary>The font kept as fontName, or null.</summary>
    public static UIFont GetFont(string fontName)
    {
        UIFont font;
        fonts.TryGetValue(fontName, out font);
        return font;
    }
}
