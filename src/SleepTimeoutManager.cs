using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Parts of the game that ask the screen to stay on: Screen.sleepTimeout never sleeps if any
/// controller asks it, else follows the shortest time asked, else the system setting.
/// </summary>
public class SleepTimeoutManager
{
    public static SleepTimeoutManager Instance { get; } = new SleepTimeoutManager();

    // id -> (state, time): state 0 has no say, 1 never sleep, 2 sleep after time seconds.
    readonly Dictionary<int, KeyValuePair<int, int>> controllers = new Dictionary<int, KeyValuePair<int, int>>();
    int lastId;

    public int addController()
    {
        controllers[++lastId] = new KeyValuePair<int, int>(0, 0);
        return lastId;
    }

    public void setController(int id, int state, int time)
    {
        if (!controllers.ContainsKey(id)) return;
        controllers[id] = new KeyValuePair<int, int>(state, time);
        Apply();
    }

    public void removeController(int id)
    {
        controllers.Remove(id);
        Apply();
    }

    void Apply()
    {
        int timeout = SleepTimeout.SystemSetting;
        foreach (KeyValuePair<int, int> c in controllers.Values)
        {
            if (c.Key == 1) { timeout = SleepTimeout.NeverSleep; break; }
            if (c.Key == 2 && (timeout == SleepTimeout.SystemSetting || c.Value < timeout)) timeout = c.Value;
        }
        Screen.sleepTimeout = timeout;
    }
}
