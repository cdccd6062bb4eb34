using System;
using System.IO;
using UnityEngine;
using LuaInterface;

using lDLL = LuaInterface.LuaDLL;
using lInx = LuaInterface.LuaIndexes;

// Files and paths, and HTTP download and upload through WebJobs.
public partial class GameLuaInterface
{
	static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetAssetsPath(IntPtr L)
	{
		lDLL.lua_pushstring(L, Application.streamingAssetsPath);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int CreateDirectoryForFile(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "CreateDirectoryForFile", 1, "string");

		DebugStat.LogIo("mkdir", lDLL.lua_tostring(L, 1));
		CreateDirectoryForFile(lDLL.lua_tostring(L, 1));
		return 0;
	}

	// Creates the folders above file; a bare file name needs none.
	static void CreateDirectoryForFile(string file)
	{
		string dir = Path.GetDirectoryName(file);
		if (!string.IsNullOrEmpty(dir))
			Directory.CreateDirectory(dir);
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int IsFileExist(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "IsFileExist", 1, "string");

		DebugStat.LogIo("exists", lDLL.lua_tostring(L, 1));
		lDLL.lua_pushboolean(L, File.Exists(lDLL.lua_tostring(L, 1)));
		return 1;
	}

	// The file's bytes as a Lua string, or nil when there is no such file.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int ReadFileAllContent(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "ReadFileAllContent", 1, "string");

		string file = lDLL.lua_tostring(L, 1);
		DebugStat.LogIo("read", file);
		if (!File.Exists(file))
		{
			lDLL.lua_pushnil(L);
			return 1;
		}
		byte[] bytes = File.ReadAllBytes(file);
		lDLL.lua_pushlstring(L, bytes, bytes.Length);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int DeleteFile(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "DeleteFile", 1, "string");

		DebugStat.LogIo("delete", lDLL.lua_tostring(L, 1));
		File.Delete(lDLL.lua_tostring(L, 1));
		return 0;
	}

	// Unix seconds (UTC).
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetFileLastAccessTime(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "GetFileLastAccessTime", 1, "string");

		DebugStat.LogIo("getatime", lDLL.lua_tostring(L, 1));
		lDLL.lua_pushnumber(L, (File.GetLastAccessTimeUtc(lDLL.lua_tostring(L, 1)) - UnixEpoch).TotalSeconds);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetFileLastAccessTime(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "SetFileLastAccessTime", 1, "string");
		NeedParam(L, lDLL.lua_isnumber(L, 2), "SetFileLastAccessTime", 2, "number");

		DebugStat.LogIo("setatime", lDLL.lua_tostring(L, 1));
		File.SetLastAccessTimeUtc(lDLL.lua_tostring(L, 1), UnixEpoch.AddSeconds(lDLL.lua_tonumber(L, 2)));
		return 0;
	}

	// A "debug" folder under the persistent data path turns debugging aids on.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int HasDebugPath(IntPtr L)
	{
		lDLL.lua_pushboolean(L, Directory.Exists(Path.Combine(Application.persistentDataPath, "debug")));
		return 1;
	}

	// Free bytes on the disk of the persistent data path.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetDiskFreeSpace(IntPtr L)
	{
		lDLL.lua_pushnumber(L, new DriveInfo(Application.persistentDataPath).AvailableFreeSpace);
		return 1;
	}

	// Downloads url into file (its folders made as needed), then calls cb(ok).
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int downLoadUrl(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "downLoadUrl", 1, "string");
		NeedParam(L, lDLL.lua_isstring(L, 2), "downLoadUrl", 2, "string");
		NeedParam(L, lDLL.lua_isfunction(L, 3), "downLoadUrl", 3, "function");

		string file = lDLL.lua_tostring(L, 2);
		Action<bool, byte[]> cb = WebCallback(L, 3, false);
		WebJobs.Get(lDLL.lua_tostring(L, 1), (ok, body) =>
		{
			if (ok)
			{
				// A file that cannot be written is a failed download.
				try
				{
					DebugStat.LogIo("write", file);
					CreateDirectoryForFile(file);
					File.WriteAllBytes(file, body);
				}
				catch (Exception) { ok = false; }
			}
			cb(ok, null);
		});
		return 0;
	}

	// Posts the file's bytes to url, then calls cb(ok, reply).
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int upLoadFile(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "upLoadFile", 1, "string");
		NeedParam(L, lDLL.lua_isstring(L, 2), "upLoadFile", 2, "string");
		NeedParam(L, lDLL.lua_isfunction(L, 3), "upLoadFile", 3, "function");

		DebugStat.LogIo("read", lDLL.lua_tostring(L, 2));
		byte[] bytes = File.ReadAllBytes(lDLL.lua_tostring(L, 2));
		WebJobs.Post(lDLL.lua_tostring(L, 1), bytes, WebCallback(L, 3, true));
		return 0;
	}

	// Keeps the Lua function at idx and gives the done of a web job: it calls the function once with
	// ok (and the reply, nil if none came, when withReply).
	static Action<bool, byte[]> WebCallback(IntPtr L, int idx, bool withReply)
	{
		Action<Func<IntPtr, int>> call = OnceCallback(L, idx);
		return (ok, reply) => call(s =>
		{
			lDLL.lua_pushboolean(s, ok);
			if (!withReply) return 1;
			if (reply == null) lDLL.lua_pushnil(s);
			else lDLL.lua_pushlstring(s, reply, reply.Length);
			return 2;
		});
	}

	// Keeps the Lua function at idx; the action given calls it once with the arguments its pusher
	// pushes (returning their count), then lets it go. It does nothing once the Lua state it belongs
	// to has closed.
	static Action<Func<IntPtr, int>> OnceCallback(IntPtr L, int idx)
	{
		lDLL.lua_pushvalue(L, idx);
		int cb = lDLL.luaL_ref(L, lInx.LUA_REGISTRYINDEX);
		LuaState state = wLua.L;
		return push =>
		{
			if (wLua.L != state) return;
			lDLL.lua_rawgeti(state.L, lInx.LUA_REGISTRYINDEX, cb);
			state.Call(push(state.L));
			lDLL.luaL_unref(state.L, lInx.LUA_REGISTRYINDEX, cb);
		};
	}
}
