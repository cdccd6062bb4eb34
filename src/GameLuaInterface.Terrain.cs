using System;
using UnityEngine;

using lDLL = LuaInterface.LuaDLL;
using lStat = LuaInterface.LuaStatic;

// The support plane (ground heights and clear ways by raycast), special regions and terrain detail.
public partial class GameLuaInterface
{
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetSupportPlaneRaycastMask(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isnumber(L, 1), "SetSupportPlaneRaycastMask", 1, "number");
		SupportPlane.Mask = lDLL.lua_tointeger(L, 1);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetSupportPlaneRaycastMask(IntPtr L)
	{
		lDLL.lua_pushinteger(L, SupportPlane.Mask);
		return 1;
	}

	static int PushHeight(IntPtr L, float? y)
	{
		if (y == null) lDLL.lua_pushnil(L);
		else lDLL.lua_pushnumber(L, y.Value);
		return 1;
	}

	// The highest surface at (x, z); nil over nothing.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetSupportPlaneHeight(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isnumber(L, 1), "GetSupportPlaneHeight", 1, "number");
		NeedParam(L, lDLL.lua_isnumber(L, 2), "GetSupportPlaneHeight", 2, "number");
		return PushHeight(L, SupportPlane.Height((float)lDLL.lua_tonumber(L, 1), (float)lDLL.lua_tonumber(L, 2), 10000f));
	}

	// The surface under pos, not a roof above it; nil over nothing.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetPreciseSupportHeiByPos(IntPtr L)
	{
		NeedParam(L, lDLL.lua_istable(L, 1), "GetPreciseSupportHeiByPos", 1, "Vector3");
		Vector3 pos = lStat.ReadVector3FromLua(L, 1);
		return PushHeight(L, SupportPlane.Height(pos.x, pos.z, pos.y));
	}

	// The height at dest on the floor cur stands on; nil over nothing.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetDestPosHeightFromCurPos(IntPtr L)
	{
		NeedParam(L, lDLL.lua_istable(L, 1), "GetDestPosHeightFromCurPos", 1, "Vector3");
		NeedParam(L, lDLL.lua_istable(L, 2), "GetDestPosHeightFromCurPos", 2, "Vector3");
		Vector3 cur = lStat.ReadVector3FromLua(L, 1);
		Vector3 dest = lStat.ReadVector3FromLua(L, 2);
		return PushHeight(L, SupportPlane.Height(dest.x, dest.z, cur.y));
	}

	// Where a jump of dist along dir (on the ground) from from ends: short of the first thing in the
	// way, on the ground there (or at from's height over nothing). Returns x, y, z.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetDestJumpPos(IntPtr L)
	{
		NeedParam(L, lDLL.lua_istable(L, 1), "GetDestJumpPos", 1, "Vector3");
		NeedParam(L, lDLL.lua_istable(L, 2), "GetDestJumpPos", 2, "Vector3");
		NeedParam(L, lDLL.lua_isnumber(L, 3), "GetDestJumpPos", 3, "number");
		Vector3 from = lStat.ReadVector3FromLua(L, 1);
		Vector3 dir = lStat.ReadVector3FromLua(L, 2);
		float dist = (float)lDLL.lua_tonumber(L, 3);

		dir.y = 0f;
		dir = dir.normalized;
		RaycastHit hit;
		if (Physics.Raycast(from + Vector3.up * SupportPlane.Lift, dir, out hit, dist, SupportPlane.Mask))
			dist = hit.distance;
		Vector3 end = from + dir * dist;
		end.y = SupportPlane.Height(end.x, end.z, from.y) ?? from.y;
		return PushXYZ(L, end);
	}

	// True if the straight way from from to to is clear and to has ground.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int CheckLinePointAvailable(IntPtr L)
	{
		NeedParam(L, lDLL.lua_istable(L, 1), "CheckLinePointAvailable", 1, "Vector3");
		NeedParam(L, lDLL.lua_istable(L, 2), "CheckLinePointAvailable", 2, "Vector3");
		lDLL.lua_pushboolean(L, SupportPlane.Clear(lStat.ReadVector3FromLua(L, 1), lStat.ReadVector3FromLua(L, 2)));
		return 1;
	}

	// True if the point deg degrees round center from from is clear of from and has ground.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int CheckArcPointAvailable(IntPtr L)
	{
		NeedParam(L, lDLL.lua_istable(L, 1), "CheckArcPointAvailable", 1, "Vector3");
		NeedParam(L, lDLL.lua_istable(L, 2), "CheckArcPointAvailable", 2, "Vector3");
		NeedParam(L, lDLL.lua_isnumber(L, 3), "CheckArcPointAvailable", 3, "number");
		Vector3 center = lStat.ReadVector3FromLua(L, 1);
		Vector3 from = lStat.ReadVector3FromLua(L, 2);
		Vector3 to = center + Quaternion.AngleAxis((float)lDLL.lua_tonumber(L, 3), Vector3.up) * (from - center);
		lDLL.lua_pushboolean(L, SupportPlane.Clear(from, to));
		return 1;
	}

	// Region id is the rectangle between corners (x1, z1) and (x2, z2), given either way round.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddRegion(IntPtr L)
	{
		for (int i = 1; i <= 5; i++)
			NeedParam(L, lDLL.lua_isnumber(L, i), "AddRegion", i, "number");
		float x1 = (float)lDLL.lua_tonumber(L, 2), z1 = (float)lDLL.lua_tonumber(L, 3);
		float x2 = (float)lDLL.lua_tonumber(L, 4), z2 = (float)lDLL.lua_tonumber(L, 5);
		RegionMan.Add(lDLL.lua_tointeger(L, 1), Rect.MinMaxRect(Math.Min(x1, x2), Math.Min(z1, z2), Math.Max(x1, x2), Math.Max(z1, z2)));
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int ClearRegions(IntPtr L)
	{
		RegionMan.Clear();
		return 0;
	}

	// The id of the first added region holding pos (x, z); nil if none does.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GetSpecialRegion(IntPtr L)
	{
		NeedParam(L, lDLL.lua_istable(L, 1), "GetSpecialRegion", 1, "Vector3");
		Vector3 pos = lStat.ReadVector3FromLua(L, 1);
		int? id = RegionMan.Find(pos.x, pos.z);
		if (id == null) lDLL.lua_pushnil(L);
		else lDLL.lua_pushinteger(L, id.Value);
		return 1;
	}

	// The active terrain's level of detail (its heightmap pixel error); nothing without a terrain.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetTerrainPixelError(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isnumber(L, 1), "SetTerrainPixelError", 1, "number");
		Terrain t = Terrain.activeTerrain;
		if (t != null) t.heightmapPixelError = (float)lDLL.lua_tonumber(L, 1);
		return 0;
	}
}
