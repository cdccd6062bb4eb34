/*
 * Exposes small helpers to Lua as LuaCSFunctions that read their arguments from the Lua stack,
 * compute with .NET or Unity, push exactly one result and return 1 as the result count. Those that
 * take arguments check each slot with NeedParam before reading it. Strings cross as raw byte
 * arrays through lua_tolstring and lua_pushlstring, so zero bytes and non-UTF-8 data survive,
 * except in the Base64 decoders, which read their input as a UTF-8 .NET string. Octets objects are
 * fetched with Funcs.GetObj and handed back through addGameObject2Lua.
 */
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
		// lua_isuserdata accepts full and light userdata, so a table, number or nil fails here
		// before any objects are compared.
		NeedParam(L, lDLL.lua_isuserdata(L, 1), "Equals", 1, "userdata");
		NeedParam(L, lDLL.lua_isuserdata(L, 2), "Equals", 2, "userdata");

		// Two userdata of one C# object are different Lua values; this compares the objects.
		lDLL.lua_pushboolean(L, object.Equals(Funcs.GetObj(L, 1), Funcs.GetObj(L, 2)));
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int Distance(IntPtr L)
	{
		NeedParam(L, lDLL.lua_istable(L, 1), "Distance", 1, "Vector3");
		NeedParam(L, lDLL.lua_istable(L, 2), "Distance", 2, "Vector3");

		lDLL.lua_pushnumber(L, Vector3.Distance(lStat.ReadVector3FromLua(L, 1), lStat.ReadVector3FromLua(L, 2)));
		return 1;
	}

	// The distance on the ground (x and z), heights left out.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int DistanceH(IntPtr L)
	{
		NeedParam(L, lDLL.lua_istable(L, 1), "DistanceH", 1, "Vector3");
		NeedParam(L, lDLL.lua_istable(L, 2), "DistanceH", 2, "Vector3");

		Vector3 a = lStat.ReadVector3FromLua(L, 1);
		Vector3 b = lStat.ReadVector3FromLua(L, 2);
		// Copying b's height into a zeroes the y difference: (0,5,0) and (3,0,4) give a = (0,0,0)
		// and a distance of 5.
		a.y = b.y;
		lDLL.lua_pushnumber(L, Vector3.Distance(a, b));
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int Lerp(IntPtr L)
	{
		// Slots 1 to 3 are a, b and t; for example 10, 20 and 1.5 give 20, and 10, 20 and 0.25
		// give 12.5.
		for (int i = 1; i <= 3; i++)
		{
			NeedParam(L, lDLL.lua_isnumber(L, i), "Lerp", i, "number");
		}

		// t is clamped to 0..1.
		lDLL.lua_pushnumber(L, Mathf.Lerp((float)lDLL.lua_tonumber(L, 1), (float)lDLL.lua_tonumber(L, 2), (float)lDLL.lua_tonumber(L, 3)));
		return 1;
	}

	// UTF-8 in, UTF-16LE out.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int Utf8ToUnicode(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "Utf8ToUnicode", 1, "string");

		// The raw bytes are decoded as UTF-8, with invalid sequences becoming U+FFFD, then
		// re-encoded at two bytes per UTF-16 unit, so "abc" yields 6 bytes, half of them zero,
		// which lua_pushlstring keeps.
		byte[] bytes = Encoding.Unicode.GetBytes(Encoding.UTF8.GetString(lDLL.lua_tolstring(L, 1)));
		lDLL.lua_pushlstring(L, bytes, bytes.Length);
		return 1;
	}

	// UTF-16LE in, UTF-8 out.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int UnicodeToUtf8(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "UnicodeToUtf8", 1, "string");

		// The reverse of Utf8ToUnicode: the 4 bytes "a\0b\0" decode to "ab" and come back as 2
		// bytes.
		byte[] bytes = Encoding.UTF8.GetBytes(Encoding.Unicode.GetString(lDLL.lua_tolstring(L, 1)));
		lDLL.lua_pushlstring(L, bytes, bytes.Length);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int NewGUID(IntPtr L)
	{
		// Guid.ToString() gives the 36-character form: 32 lowercase hex digits in hyphen-separated
		// groups.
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
		NeedParam(L, lDLL.lua_isstring(L, 1), "md5", 1, "string");

		// The digest covers the raw bytes, not a re-encoded string; a number also passes
		// lua_isstring and is hashed as Lua's text for it.
		lDLL.lua_pushstring(L, Convert.ToHexStringLower(MD5.HashData(lDLL.lua_tolstring(L, 1))));
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int Base64Encode(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "Base64Encode", 1, "string");

		lDLL.lua_pushstring(L, Convert.ToBase64String(lDLL.lua_tolstring(L, 1)));
		return 1;
	}

	// The decoded bytes go back as a Lua string, zero bytes included.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int Base64Decode(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "Base64Decode", 1, "string");

		// Input that is not valid Base64 makes Convert.FromBase64String throw a FormatException.
		byte[] bytes = Convert.FromBase64String(lDLL.lua_tostring(L, 1));
		lDLL.lua_pushlstring(L, bytes, bytes.Length);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int OctetsBase64Encode(IntPtr L)
	{
		GNET.Common.Octets os = Funcs.GetObj(L, 1) as GNET.Common.Octets;
		NeedParam(L, os != null, "OctetsBase64Encode", 1, "Octets");

		// Only the first size() bytes of buffer() are encoded, not the whole array.
		lDLL.lua_pushstring(L, Convert.ToBase64String(os.buffer(), 0, os.size()));
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int OctetsBase64Decode(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "OctetsBase64Decode", 1, "string");

		byte[] data = Convert.FromBase64String(lDLL.lua_tostring(L, 1));
		// The decoded array is wrapped whole, from offset 0 to its length, in a new Octets that is
		// pushed with the type name Octets.
		lStat.addGameObject2Lua(L, new GNET.Common.Octets(data, 0, data.Length), "Octets");
		return 1;
	}
}
