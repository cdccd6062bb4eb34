using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh scene whose ECGameInst has started the Lua state, and helpers that
/// run Lua code in it.
/// </summary>
public abstract class LuaTest : IDisposable
{
    protected readonly List<string> Logs = new List<string>();
    readonly Application.LogCallback onLog;

    protected LuaTest()
    {
        PlayerLoop.Reset();
        onLog = (msg, stack, type) => Logs.Add(type + ": " + msg);
        Application.logMessageReceived += onLog;
        new GameObject("GameInst").AddComponent<ECGameInst>();
        PlayerLoop.RunFrame(1f / 30f);
    }

    public virtual void Dispose()
    {
        Application.logMessageReceived -= onLog;
        PlayerLoop.Reset();
        Application.streamingAssetsPath = null;
    }

    protected IntPtr L { get { return wLua.L.L; } }

    /// <summary>Hands a C# object to Lua as a global, bound to the Lua class typeName.</summary>
    protected GameObject SetGlobal(string name, object o, string typeName = "GameObject")
    {
        LuaStatic.addGameObject2Lua(L, o, typeName);
        LuaDLL.lua_setglobal(L, name);
        return o as GameObject;
    }

    /// <summary>Runs a chunk and returns its results as strings joined by ","; a Lua error fails the test.</summary>
    protected string Lua(string chunk)
    {
        string code = "local function pack(...) local t = {n = select('#', ...), ...} " +
            "for i = 1, t.n do t[i] = tostring(t[i]) end return table.concat(t, ',') end " +
            "return pack((function() " + chunk + "\nend)())";
        int top = LuaDLL.lua_gettop(L);
        Assert.Equal(0, LuaDLL.luaL_loadbuffer(L, code, "test"));
        int status = LuaDLL.lua_pcall(L, 0, 1, 0);
        string result = LuaDLL.lua_tostring(L, -1);
        LuaDLL.lua_settop(L, top);
        if (status != 0) throw new Xunit.Sdk.XunitException("Lua error: " + result);
        return result;
    }

    /// <summary>Runs a chunk that must fail, and returns its error message.</summary>
    protected string LuaError(string chunk)
    {
        string r = Lua("local ok, e = pcall(function() " + chunk + "\nend) assert(not ok, 'no error') return e");
        return r;
    }

    /// <summary>Makes a new assets folder holding an empty prefab file (a blank placeholder) for each path.</summary>
    protected static void PrefabAssets(params string[] paths)
    {
        Application.streamingAssetsPath = TempDir();
        foreach (string p in paths)
        {
            string file = System.IO.Path.Combine(Application.streamingAssetsPath, p + ".prefab");
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            System.IO.File.WriteAllText(file, "");
        }
    }

    protected static string TempDir()
    {
        string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game_tests", Guid.NewGuid().ToString("N"));
        System.IO.Directory.CreateDirectory(dir);
        return dir.Replace('\\', '/');
    }
}
