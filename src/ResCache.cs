using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The one resource cache and loader: Assets keeps what was loaded by path; Pool keeps inactive
/// objects for reuse by path, capped by MaxCount and aged out after MaxTime seconds; Queue holds the
/// asynchronous requests that Tick (from ECGameInst.Update) completes once due.
/// </summary>
public static class ResCache
{
    public class PoolEntry { public string Path; public GameObject Go; public float Time; }
    public class Request { public string Path; public Action<Object> Cb; public float Due; }

    public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();
    public static readonly List<PoolEntry> Pool = new List<PoolEntry>();
    public static readonly List<Request> Queue = new List<Request>();

    public static int MaxCount = int.MaxValue;
    public static float MaxTime = float.MaxValue;

    // SyncIO: AsyncLoad completes at once. CreateImmediate: AsyncLoad of a loaded path completes at
    // once while no more than ImmediateThreshold requests wait. TimeLimitMs: Tick's budget per frame.
    // Delay: seconds from a request to its being due. LowPriority: Tick completes one per frame.
    public static bool SyncIO, CreateImmediate, LowPriority;
    public static int ImmediateThreshold;
    public static double TimeLimitMs = double.MaxValue;
    public static double Delay;

    /// <summary>The asset at path, loaded through Resources on first use; null if there is none.</summary>
    public static Object Load(string path)
    {
        Object o;
        if (Assets.TryGetValue(path, out o) && o) return o;
        Stopwatch sw = Stopwatch.StartNew();
        o = Resources.Load(path);
        if (o) Assets[path] = o;
        if (DebugStat.ResOn) DebugStat.ResLog.Append(path).Append(' ').Append(sw.ElapsedMilliseconds).Append('\n');
        return o;
    }

    /// <summary>Completes the due requests in order, at least one per frame, until the time limit passes (one only at low priority).</summary>
    public static void Tick()
    {
        Stopwatch sw = Stopwatch.StartNew();
        int done = 0;
        // Requests made by the callbacks wait for a later frame.
        foreach (Request r in Queue.ToArray())
        {
            if (done > 0 && (LowPriority || sw.Elapsed.TotalMilliseconds >= TimeLimitMs)) break;
            if (r.Due >= Time.time) continue;
            Queue.Remove(r);
            r.Cb(Load(r.Path));
            done++;
        }
    }

    /// <summary>Takes the newest pooled object of path out of the pool, active again; null if none.</summary>
    public static GameObject Find(string path)
    {
        PoolEntry e = Pool.FindLast(p => p.Path == path);
        if (e == null) return null;
        Pool.Remove(e);
        e.Go.SetActive(true);
        return e.Go;
    }

    /// <summary>Keeps go inactive in the pool; past MaxCount the oldest are destroyed.</summary>
    public static void Add(string path, GameObject go)
    {
        go.SetActive(false);
        Pool.Add(new PoolEntry { Path = path, Go = go, Time = Time.time });
        while (Pool.Count > MaxCount)
        {
            Object.Destroy(Pool[0].Go);
            Pool.RemoveAt(0);
        }
    }

    /// <summary>Destroys the pooled objects kept longer than MaxTime seconds.</summary>
    public static void Expire()
    {
        Pool.RemoveAll(e =>
        {
            if (Time.time - e.Time <= MaxTime) return false;
            Object.Destroy(e.Go);
            return true;
        });
    }

    public static void RemoveAll()
    {
        foreach (PoolEntry e in Pool) Object.Destroy(e.Go);
        Pool.Clear();
    }
}
