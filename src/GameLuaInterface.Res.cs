using System;
using UnityEngine;
using LuaInterface;

using lDLL = LuaInterface.LuaDLL;
using lStat = LuaInterface.LuaStatic;
using lInx = LuaInterface.LuaIndexes;
using Object = UnityEngine.Object;

// Resource loading and caches through ResCache: loads now or on a later frame, the asset cache,
// the pool of objects kept for reuse, and textures read from files.
public partial class GameLuaInterface
{
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetDefaultSyncIO(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isboolean(L, 1), "SetDefaultSyncIO", 1, "boolean");

		ResCache.SyncIO = lDLL.lua_toboolean(L, 1);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetDefaultCreateImmidiate(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isboolean(L, 1), "SetDefaultCreateImmidiate", 1, "boolean");

		ResCache.CreateImmediate = lDLL.lua_toboolean(L, 1);
		return 0;
	}

	// Milliseconds per frame for completing requests.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetLoadTimeLimit(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isnumber(L, 1), "SetLoadTimeLimit", 1, "number");

		ResCache.TimeLimitMs = lDLL.lua_tonumber(L, 1);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetCreateImmidiateThreshold(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isnumber(L, 1), "SetCreateImmidiateThreshold", 1, "number");

		ResCache.ImmediateThreshold = lDLL.lua_tointeger(L, 1);
		return 0;
	}

	// Seconds from an AsyncLoad to its completion.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetResDelay(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isnumber(L, 1), "SetResDelay", 1, "number");

		ResCache.Delay = lDLL.lua_tonumber(L, 1);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetResDelay(IntPtr L)
	{
		lDLL.lua_pushnumber(L, ResCache.Delay);
		return 1;
	}

	// Lua "AsyncLoad": calls cb(asset or nil) on a later frame, once the delay has passed; at once
	// with SyncIO, or for a loaded asset while few requests wait and CreateImmediate is set.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int LuaAsyncLoadResource(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "AsyncLoad", 1, "string");
		NeedParam(L, lDLL.lua_isfunction(L, 2), "AsyncLoad", 2, "function");

		string path = lDLL.lua_tostring(L, 1);
		Action<Object> cb = LoadCallback(L, 2);
		Object loaded;
		if (ResCache.SyncIO || ResCache.CreateImmediate && ResCache.Queue.Count <= ResCache.ImmediateThreshold && ResCache.Assets.TryGetValue(path, out loaded) && loaded)
			cb(ResCache.Load(path));
		else
			ResCache.Queue.Add(new ResCache.Request { Path = path, Cb = cb, Due = Time.time + (float)ResCache.Delay });
		return 0;
	}

	// Keeps the Lua function at idx and gives the callback of a load: it calls the function once with
	// the asset (nil if none).
	static Action<Object> LoadCallback(IntPtr L, int idx)
	{
		Action<Func<IntPtr, int>> call = OnceCallback(L, idx);
		return asset => call(s => { lStat.addGameObject2Lua(s, asset); return 1; });
	}

	// Lua "SyncLoad": the asset at path under the assets folder, or nil.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int LuaSyncLoadResource(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "SyncLoad", 1, "string");

		lStat.addGameObject2Lua(L, ResCache.Load(lDLL.lua_tostring(L, 1)));
		return 1;
	}

	// Logs "path type" per cached asset, then the count.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int PrintResourceCache(IntPtr L)
	{
		foreach (var kv in ResCache.Assets)
			Debug.Log(kv.Key + " " + kv.Value.GetType().Name);
		Debug.Log("count " + ResCache.Assets.Count);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int ClearResourceCache(IntPtr L)
	{
		ResCache.Assets.Clear();
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetFileLoaderLowPriority(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isboolean(L, 1), "SetFileLoaderLowPriority", 1, "boolean");

		ResCache.LowPriority = lDLL.lua_toboolean(L, 1);
		return 0;
	}

	// The newest object kept for path, taken out of the pool and active again; nil if none.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int FindResCache(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "FindResCache", 1, "string");

		lStat.addGameObject2Lua(L, ResCache.Find(lDLL.lua_tostring(L, 1)), "GameObject");
		return 1;
	}

	// Keeps obj, inactive, for reuse under path.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddResCache(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "AddResCache", 1, "string");
		GameObject go = Funcs.GetObj(L, 2) as GameObject;
		NeedParam(L, go != null, "AddResCache", 2, "GameObject");

		ResCache.Add(lDLL.lua_tostring(L, 1), go);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int UpdateResCache(IntPtr L)
	{
		ResCache.Expire();
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int RemoveAllResCache(IntPtr L)
	{
		ResCache.RemoveAll();
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetResCacheCount(IntPtr L)
	{
		lDLL.lua_pushinteger(L, ResCache.Pool.Count);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetMaxResCacheCount(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isnumber(L, 1), "SetMaxResCacheCount", 1, "number");

		ResCache.MaxCount = lDLL.lua_tointeger(L, 1);
		return 0;
	}

	// Seconds a pooled object is kept; UpdateResCache destroys older ones.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetMaxResCacheTime(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isnumber(L, 1), "SetMaxResCacheTime", 1, "number");

		ResCache.MaxTime = (float)lDLL.lua_tonumber(L, 1);
		return 0;
	}

	// Drops the pool, the asset cache and the engine's unused assets.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int ReleaseAll(IntPtr L)
	{
		ResCache.RemoveAll();
		ResCache.Assets.Clear();
		Resources.UnloadUnusedAssets();
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int UnloadUnusedAssets(IntPtr L)
	{
		Resources.UnloadUnusedAssets();
		return 0;
	}

	// A texture from an image file (not an asset path), kept in the asset cache; nil if the file is
	// missing or not an image.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int LoadTexture(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "LoadTexture", 1, "string");

		string file = lDLL.lua_tostring(L, 1);
		Object cached;
		if (!ResCache.Assets.TryGetValue(file, out cached) || !cached)
		{
			if (DebugStat.IoOn) DebugStat.IoLog.Append("LoadTexture ").Append(file).Append('\n');
			cached = ReadTexture(file);
			if (cached) ResCache.Assets[file] = cached;
		}
		lStat.addGameObject2Lua(L, cached, "Texture2D");
		return 1;
	}

	// The number of textures in the asset cache.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int getTextureAssetCacheCount(IntPtr L)
	{
		int n = 0;
		foreach (Object o in ResCache.Assets.Values)
			if (o is Texture2D && o) n++;
		lDLL.lua_pushinteger(L, n);
		return 1;
	}
}
