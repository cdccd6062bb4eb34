using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using LuaInterface;

using lDLL = LuaInterface.LuaDLL;
using lStat = LuaInterface.LuaStatic;

// Small utilities: comparison, distances, text encodings, ids, digests and Base64.
public partial class GameLuaInterface
{
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int Equals(IntPtr L)
	{
		if (!lDLL.lua_isuserdata(L, 1))
		{
			lDLL.lua_pushstring(L, "Equals: param 1 must be userdata");
			lDLL.lua_error(L);
			return 1;
		}
		if (!lDLL.lua_isuserdata(L, 2))
		{
			lDLL.lua_pushstring(L, "Equals: param 2 must be userdata");
			lDLL.lua_error(L);
			return 1;
		}

		// Two userdata of one C# object are different Lua values; this compares the objects.
		lDLL.lua_pushboolean(L, object.Equals(Funcs.GetObj(L, 1), Funcs.GetObj(L, 2)));
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int Distance(IntPtr L)
	{
		if (!lDLL.lua_istable(L, 1))
		{
			lDLL.lua_pushstring(L, "Distance: param 1 must be Vector3");
			lDLL.lua_error(L);
			return 1;
		}
		if (!lDLL.lua_istable(L, 2))
		{
			lDLL.lua_pushstring(L, "Distance: param 2 must be Vector3");
			lDLL.lua_error(L);
			return 1;
		}

		lDLL.lua_pushnumber(L, Vector3.Distance(lStat.ReadVector3FromLua(L, 1), lStat.ReadVector3FromLua(L, 2)));
		return 1;
	}

	// The distance on the ground (x and z), heights left out.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int DistanceH(IntPtr L)
	{
		if (!lDLL.lua_istable(L, 1))
		{
			lDLL.lua_pushstring(L, "DistanceH: param 1 must be Vector3");
			lDLL.lua_error(L);
			return 1;
		}
		if (!lDLL.lua_istable(L, 2))
		{
			lDLL.lua_pushstring(L, "DistanceH: param 2 must be Vector3");
			lDLL.lua_error(L);
			return 1;
		}

		Vector3 a = lStat.ReadVector3FromLua(L, 1);
		Vector3 b = lStat.ReadVector3FromLua(L, 2);
		a.y = b.y;
		lDLL.lua_pushnumber(L, Vector3.Distance(a, b));
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int Lerp(IntPtr L)
	{
		for (int i = 1; i <= 3; i++)
		{
			if (!lDLL.lua_isnumber(L, i))
			{
				lDLL.lua_pushstring(L, "Lerp: param " + i + " must be number");
				lDLL.lua_error(L);
				return 1;
			}
		}

		// t is clamped to 0..1.
		lDLL.lua_pushnumber(L, Mathf.Lerp((float)lDLL.lua_tonumber(L, 1), (float)lDLL.lua_tonumber(L, 2), (float)lDLL.lua_tonumber(L, 3)));
		return 1;
	}

	// UTF-8 in, UTF-16LE out.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int Utf8ToUnicode(IntPtr L)
	{
		if (!lDLL.lua_isstring(L, 1))
		{
			lDLL.lua_pushstring(L, "Utf8ToUnicode: param 1 must be string");
			lDLL.lua_error(L);
			return 1;
		}

		byte[] bytes = Encoding.Unicode.GetBytes(Encoding.UTF8.GetString(lDLL.lua_tolstring(L, 1)));
		lDLL.lua_pushlstring(L, bytes, bytes.Length);
		return 1;
	}

	// UTF-16LE in, UTF-8 out.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int UnicodeToUtf8(IntPtr L)
	{
		if (!lDLL.lua_isstring(L, 1))
		{
			lDLL.lua_pushstring(L, "UnicodeToUtf8: param 1 must be string");
			lDLL.lua_error(L);
			return 1;
		}

		byte[] bytes = Encoding.UTF8.GetBytes(Encoding.Unicode.GetString(lDLL.lua_tolstring(L, 1)));
		lDLL.lua_pushlstring(L, bytes, bytes.Length);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int NewGUID(IntPtr L)
	{
		lDLL.lua_pushstring(L, Guid.NewGuid().ToString());
		return 1;
	}

	// A seed in 0..int.MaxValue-1 from the system's random source.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GenRandomSeed(IntPtr L)
	{
		lDLL.lua_pushinteger(L, RandomNumberGenerator.GetInt32(int.MaxValue));
		return 1;
	}

	// The MD5 digest of the string's bytes, as 32 lowercase hex digits.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int md5(IntPtr L)
	{
		if (!lDLL.lua_isstring(L, 1))
		{
			lDLL.lua_pushstring(L, "md5: param 1 must be string");
			lDLL.lua_error(L);
			return 1;
		}

		lDLL.lua_pushstring(L, Convert.ToHexStringLower(MD5.HashData(lDLL.lua_tolstring(L, 1))));
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int Base64Encode(IntPtr L)
	{
		if (!lDLL.lua_isstring(L, 1))
		{
			lDLL.lua_pushstring(L, "Base64Encode: param 1 must be string");
			lDLL.lua_error(L);
			return 1;
		}

		lDLL.lua_pushstring(L, Convert.ToBase64String(lDLL.lua_tolstring(L, 1)));
		return 1;
	}

	// The decoded bytes go back as a Lua string, zero bytes included.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int Base64Decode(IntPtr L)
	{
		if (!lDLL.lua_isstring(L, 1))
		{
			lDLL.lua_pushstring(L, "Base64Decode: param 1 must be string");
			lDLL.lua_error(L);
			return 1;
		}

		byte[] bytes = Convert.FromBase64String(lDLL.lua_tostring(L, 1));
		lDLL.lua_pushlstring(L, bytes, bytes.Length);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int OctetsBase64Encode(IntPtr L)
	{
		GNET.Common.Octets os = Funcs.GetObj(L, 1) as GNET.Common.Octets;
		if (os == null)
		{
			lDLL.lua_pushstring(L, "OctetsBase64Encode: param 1 must be Octets");
			lDLL.lua_error(L);
			return 1;
		}

		lDLL.lua_pushstring(L, Convert.ToBase64String(os.buffer(), 0, os.size()));
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int OctetsBase64Decode(IntPtr L)
	{
		if (!lDLL.lua_isstring(L, 1))
		{
			lDLL.lua_pushstring(L, "OctetsBase64Decode: param 1 must be string");
			lDLL.lua_error(L);
			return 1;
		}

		byte[] data = Convert.FromBase64String(lDLL.lua_tostring(L, 1));
		lStat.addGameObject2Lua(L, new GNET.Common.Octets(data, 0, data.Length), "Octets");
		return 1;
	}
}
