using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pool of effects (one, FxCacheMan.Instance, made by ECGameInst). RequestFx hands out an idle
/// effect of the path or a new one instantiated from the asset, while fewer than maxFxCount are
/// out and the LOD cost count of the level is under its max for the current LodIndex; GiveBack
/// keeps an effect idle for reuse, up to maxUnusedFxCount.
/// </summary>
public class FxCacheMan : MonoBehaviour
{
    public static FxCacheMan Instance { get; private set; }

    // The device's LOD level and the levels from which the high and the mid effects are used.
    public static int lodLevel;
    public static int HighLodLevel = 2;
    public static int MidLodLevel = 1;

    /// <summary>0 high, 1 mid, 2 low.</summary>
    public static int LodIndex
    {
        get { return lodLevel >= HighLodLevel ? 0 : lodLevel >= MidLodLevel ? 1 : 2; }
    }

    // Per (cost level, LOD type, i.e. the LodIndex at request): the most effects out at once (no
    // limit where none is set) and the number out now.
    static readonly Dictionary<(int, int), int> maxLodCost = new Dictionary<(int, int), int>();
    static readonly Dictionary<(int, int), int> curLodCost = new Dictionary<(int, int), int>();

    public static int GetMaxLodCostLevelCount(int level, int type)
    {
        int count;
        return maxLodCost.TryGetValue((level, type), out count) ? count : int.MaxValue;
    }

    public static void SetMaxLodCostLevelCount(int level, int type, int count)
    {
        maxLodCost[(level, type)] = count;
    }

    public static int GetCurLodCostLevelCount(int level, int type)
    {
        int count;
        return curLodCost.TryGetValue((level, type), out count) ? count : 0;
    }

    public static void SetCurLodCostLevelCount(int level, int type, int count)
    {
        curLodCost[(level, type)] = count;
    }

    public int maxFxCount = 50;
    public int maxUnusedFxCount = 20;

    readonly List<FxOne> used = new List<FxOne>();
    readonly List<FxOne> unused = new List<FxOne>();
    bool renderHide;

    /// <summary>Hides (true) or shows again the renderers of the effects that are out.</summary>
    public bool RenderHide
    {
        get { return renderHide; }
        set
        {
            renderHide = value;
            foreach (FxOne fx in used)
                ShowRenderers(fx);
        }
    }

    void Awake()
    {
        Instance = this;
        // A new pool has no effect out.
        curLodCost.Clear();
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    public FxOne RequestFx(string path, int level)
    {
        int type = LodIndex;
        if (used.Count >= maxFxCount || GetCurLodCostLevelCount(level, type) >= GetMaxLodCostLevelCount(level, type))
            return null;
        FxOne fx = unused.FindLast(f => f.path == path);
        if (fx != null)
        {
            unused.Remove(fx);
            fx.gameObject.SetActive(true);
        }
        else
        {
            GameObject asset = Resources.Load(path) as GameObject;
            if (asset == null) return null;
            GameObject go = Object.Instantiate(asset);
            fx = go.GetComponent<FxOne>() ?? go.AddComponent<FxOne>();
            fx.path = path;
        }
        fx.costLevel = level;
        fx.costType = type;
        SetCurLodCostLevelCount(level, type, GetCurLodCostLevelCount(level, type) + 1);
        used.Add(fx);
        ShowRenderers(fx);
        return fx;
    }

    public void GiveBack(FxOne fx)
    {
        if (!TakeOut(fx)) return;
        fx.Stop();
        if (unused.Count >= maxUnusedFxCount)
        {
            Object.Destroy(fx.gameObject);
            return;
        }
        fx.gameObject.SetActive(false);
        unused.Add(fx);
    }

    public void RemoveFx(FxOne fx)
    {
        if (fx == null) return;
        if (!TakeOut(fx)) unused.Remove(fx);
        Object.Destroy(fx.gameObject);
    }

    // Takes an effect off the list of those out and gives back its LOD cost.
    bool TakeOut(FxOne fx)
    {
        if (fx == null || !used.Remove(fx)) return false;
        SetCurLodCostLevelCount(fx.costLevel, fx.costType, GetCurLodCostLevelCount(fx.costLevel, fx.costType) - 1);
        return true;
    }

    void ShowRenderers(FxOne fx)
    {
        foreach (Renderer r in fx.GetComponentsInChildren<Renderer>(true))
            r.enabled = !renderHide;
    }
}
