using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's component on a scene object (player, NPC, monster): what the object shows and does
/// each frame. Update runs the object's per-frame work; ResetInfo returns it to its starting state.
/// </summary>
public class ECObjectComponent : MonoBehaviour
{
    class HudText
    {
        public UILabel label;
        public Vector3 dest;
        public float duration, elapsed;
        public bool scroll;
    }

    readonly List<HudText> hudTexts = new List<HudText>();

    /// <summary>While false, SetHudTextString shows nothing (GameUtil.EnableHudText).</summary>
    public static bool HudTextEnabled = true;

    static int lastBehaviorId;

    /// <summary>The object's move and turn actions, run each frame.</summary>
    public readonly List<ObjBehavior> Behaviors = new List<ObjBehavior>();

    Transform transObject;

    /// <summary>The Transform the behaviours move: the object's own unless another is set.</summary>
    public Transform TransObject
    {
        get { return transObject ? transObject : transform; }
        set { transObject = value; }
    }

    /// <summary>Adds b under a new id and returns the id.</summary>
    public int AddBehavior(ObjBehavior b)
    {
        b.Id = ++lastBehaviorId;
        Behaviors.Add(b);
        return b.Id;
    }

    public ObjBehavior Find(ObjBehaviorKind kind)
    {
        return Behaviors.Find(b => b.Kind == kind);
    }

    /// <summary>Removes behaviour id, its callback uncalled.</summary>
    public void Remove(int id)
    {
        ObjBehavior b = Behaviors.Find(x => x.Id == id);
        if (b == null) return;
        Behaviors.Remove(b);
        b.Finish(false);
    }

    /// <summary>
    /// Floats text over the object in the named font for duration seconds: scrolling from the
    /// object to destPos (relative to it) when isScroll, else shown at destPos; then gone.
    /// </summary>
    public void SetHudTextString(string text, string fontName, int effectStyle, float fontSize, Vector3 destPos, float duration, bool isScroll)
    {
        if (!HudTextEnabled) return;
        GameObject go = new GameObject("HudText");
        go.transform.SetParent(transform, false);
        go.transform.localPosition = isScroll ? Vector3.zero : destPos;
        UILabel label = go.AddComponent<UILabel>();
        label.text = text;
        label.bitmapFont = HUDText2.GetFont(fontName);
        label.fontSize = (int)fontSize;
        label.effectStyle = (UILabel.Effect)effectStyle;
        hudTexts.Add(new HudText { label = label, dest = destPos, duration = duration, scroll = isScroll });
    }

    void Update()
    {
        UpdateBehaviors(Time.deltaTime);
        UpdateHudTexts(Time.deltaTime);
    }

    // Each behaviour moves TransObject one frame; a finished one is dropped, then called back.
    void UpdateBehaviors(float dt)
    {
        foreach (ObjBehavior b in Behaviors.ToArray())
        {
            if (!Behaviors.Contains(b) || !b.Tick(TransObject, dt)) continue;
            Behaviors.Remove(b);
            b.Finish(true);
        }
    }

    void UpdateHudTexts(float dt)
    {
        for (int i = hudTexts.Count - 1; i >= 0; i--)
        {
            HudText h = hudTexts[i];
            h.elapsed += dt;
            if (h.elapsed >= h.duration || !h.label)
            {
                if (h.label) Destroy(h.label.gameObject);
                hudTexts.RemoveAt(i);
            }
            else if (h.scroll)
                h.label.transform.localPosition = Vector3.Lerp(Vector3.zero, h.dest, h.elapsed / h.duration);
        }
    }

    /// <summary>Back to the starting state: no HUD text, no behaviours (their callbacks uncalled).</summary>
    public void ResetInfo()
    {
        foreach (HudText h in hudTexts)
            if (h.label) Destroy(h.label.gameObject);
        hudTexts.Clear();
        foreach (ObjBehavior b in Behaviors.ToArray())
            Remove(b.Id);
    }
}
