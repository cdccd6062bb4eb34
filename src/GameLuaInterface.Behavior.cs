using System;
using UnityEngine;
using LuaInterface;

using lDLL = LuaInterface.LuaDLL;
using lStat = LuaInterface.LuaStatic;
using lInx = LuaInterface.LuaIndexes;

// Object behaviours: moves, turns, jumps and charges run by an object's ECObjectComponent, and the
// object's raw position, direction and HUD text switch.
public partial class GameLuaInterface
{
	// Raises "name: param i must be what" as a Lua error unless ok.
	static void NeedParam(IntPtr L, bool ok, string name, int i, string what)
	{
		if (ok) return;
		lDLL.lua_pushstring(L, name + ": param " + i + " must be " + what);
		lDLL.lua_error(L);
	}

	// The ECObjectComponent of the GameObject at slot 1; a Lua error if it has none.
	static ECObjectComponent ObjComponentArg(IntPtr L, string name)
	{
		GameObject go = Funcs.GetObj(L, 1) as GameObject;
		NeedParam(L, go != null, name, 1, "gameobject");
		ECObjectComponent c = go.GetComponent<ECObjectComponent>();
		if (c == null)
		{
			lDLL.lua_pushstring(L, name + ": param 1 has no ECObjectComponent");
			lDLL.lua_error(L);
		}
		return c;
	}

	// A registry reference to the function at idx, 0 if there is none there.
	static int RefCallback(IntPtr L, int idx)
	{
		if (!lDLL.lua_isfunction(L, idx)) return 0;
		lDLL.lua_pushvalue(L, idx);
		return lDLL.luaL_ref(L, lInx.LUA_REGISTRYINDEX);
	}

	// Adds b to the object's behaviours and returns its id to Lua.
	static int PushBehavior(IntPtr L, ECObjectComponent c, ObjBehavior b)
	{
		lDLL.lua_pushinteger(L, c.AddBehavior(b));
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddECObjectComponent(IntPtr L)
	{
		GameObject go = Funcs.GetObj(L, 1) as GameObject;
		NeedParam(L, go != null, "AddECObjectComponent", 1, "gameobject");

		ECObjectComponent c = go.GetComponent<ECObjectComponent>() ?? go.AddComponent<ECObjectComponent>();
		lStat.addGameObject2Lua(L, c, "ECObjectComponent");
		return 1;
	}

	// Straight to dest at speed metres a second; cb() on arrival.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddMoveBehavior(IntPtr L)
	{
		return AddMove(L, "AddMoveBehavior", ObjBehaviorKind.Move);
	}

	// As AddMoveBehavior, on the support plane.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddHPMoveBehavior(IntPtr L)
	{
		return AddMove(L, "AddHPMoveBehavior", ObjBehaviorKind.HPMove);
	}

	// As AddMoveBehavior, facing the way it goes.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddChargeBehavior(IntPtr L)
	{
		return AddMove(L, "AddChargeBehavior", ObjBehaviorKind.Charge);
	}

	static int AddMove(IntPtr L, string name, ObjBehaviorKind kind)
	{
		NeedParam(L, lDLL.lua_istable(L, 2), name, 2, "Vector3");
		NeedParam(L, lDLL.lua_isnumber(L, 3), name, 3, "number");
		ECObjectComponent c = ObjComponentArg(L, name);

		return PushBehavior(L, c, new ObjBehavior { Kind = kind, Dest = lStat.ReadVector3FromLua(L, 2), Speed = (float)lDLL.lua_tonumber(L, 3), Cb = RefCallback(L, 4) });
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int ChangeHPMoveBehParam(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isnumber(L, 2), "ChangeHPMoveBehParam", 2, "number");
		NeedParam(L, lDLL.lua_istable(L, 3), "ChangeHPMoveBehParam", 3, "Vector3");
		NeedParam(L, lDLL.lua_isnumber(L, 4), "ChangeHPMoveBehParam", 4, "number");
		ECObjectComponent c = ObjComponentArg(L, "ChangeHPMoveBehParam");

		ObjBehavior b = c.Behaviors.Find(x => x.Id == lDLL.lua_tointeger(L, 2));
		if (b == null) return 0;
		b.Dest = lStat.ReadVector3FromLua(L, 3);
		b.Speed = (float)lDLL.lua_tonumber(L, 4);
		return 0;
	}

	// Turns toward direction dir at degPerSec; cb() once facing it.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddTurnBehavior(IntPtr L)
	{
		NeedParam(L, lDLL.lua_istable(L, 2), "AddTurnBehavior", 2, "Vector3");
		NeedParam(L, lDLL.lua_isnumber(L, 3), "AddTurnBehavior", 3, "number");
		ECObjectComponent c = ObjComponentArg(L, "AddTurnBehavior");

		return PushBehavior(L, c, new ObjBehavior { Kind = ObjBehaviorKind.Turn, Dest = lStat.ReadVector3FromLua(L, 2), Speed = (float)lDLL.lua_tonumber(L, 3), Cb = RefCallback(L, 4) });
	}

	// Arcs to dest in duration seconds, height metres up at the middle; cb() on landing.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddJumpBehavior(IntPtr L)
	{
		return AddJump(L, "AddJumpBehavior", true);
	}

	// The corpse knocked to dest: a jump with no callback.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddDieFlyEffect(IntPtr L)
	{
		return AddJump(L, "AddDieFlyEffect", false);
	}

	static int AddJump(IntPtr L, string name, bool withCb)
	{
		NeedParam(L, lDLL.lua_istable(L, 2), name, 2, "Vector3");
		NeedParam(L, lDLL.lua_isnumber(L, 3), name, 3, "number");
		NeedParam(L, lDLL.lua_isnumber(L, 4), name, 4, "number");
		ECObjectComponent c = ObjComponentArg(L, name);

		return PushBehavior(L, c, new ObjBehavior { Kind = ObjBehaviorKind.Jump, Start = c.TransObject.position, Dest = lStat.ReadVector3FromLua(L, 2),
			Duration = (float)lDLL.lua_tonumber(L, 3), Height = (float)lDLL.lua_tonumber(L, 4), Cb = withCb ? RefCallback(L, 5) : 0 });
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int ChangeJumpTargetPos(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isnumber(L, 2), "ChangeJumpTargetPos", 2, "number");
		NeedParam(L, lDLL.lua_istable(L, 3), "ChangeJumpTargetPos", 3, "Vector3");
		ECObjectComponent c = ObjComponentArg(L, "ChangeJumpTargetPos");

		ObjBehavior b = c.Behaviors.Find(x => x.Id == lDLL.lua_tointeger(L, 2));
		if (b != null) b.Dest = lStat.ReadVector3FromLua(L, 3);
		return 0;
	}

	// The id of the object's charge, nil if it has none.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int FindChargeBehavior(IntPtr L)
	{
		ObjBehavior b = ObjComponentArg(L, "FindChargeBehavior").Find(ObjBehaviorKind.Charge);
		if (b == null) lDLL.lua_pushnil(L);
		else lDLL.lua_pushinteger(L, b.Id);
		return 1;
	}

	// Stops the object's charge; its callback is not called.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int RemoveChargeBehavior(IntPtr L)
	{
		ECObjectComponent c = ObjComponentArg(L, "RemoveChargeBehavior");
		ObjBehavior b = c.Find(ObjBehaviorKind.Charge);
		if (b != null) c.Remove(b.Id);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int ChangeChargeTargetPos(IntPtr L)
	{
		NeedParam(L, lDLL.lua_istable(L, 2), "ChangeChargeTargetPos", 2, "Vector3");
		ObjBehavior b = ObjComponentArg(L, "ChangeChargeTargetPos").Find(ObjBehaviorKind.Charge);
		if (b != null) b.Dest = lStat.ReadVector3FromLua(L, 2);
		return 0;
	}

	// Moves with the input axes (Horizontal along x, Vertical along z) at speed, on the support
	// plane, until removed.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddHPJoystickMoveBehavior(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isnumber(L, 2), "AddHPJoystickMoveBehavior", 2, "number");
		ECObjectComponent c = ObjComponentArg(L, "AddHPJoystickMoveBehavior");

		return PushBehavior(L, c, new ObjBehavior { Kind = ObjBehaviorKind.Joystick, Speed = (float)lDLL.lua_tonumber(L, 2) });
	}

	// Goes round center at degPerSec (positive is clockwise seen from above), on the support plane,
	// until removed.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddHPArcMoveBehavior(IntPtr L)
	{
		NeedParam(L, lDLL.lua_istable(L, 2), "AddHPArcMoveBehavior", 2, "Vector3");
		NeedParam(L, lDLL.lua_isnumber(L, 3), "AddHPArcMoveBehavior", 3, "number");
		ECObjectComponent c = ObjComponentArg(L, "AddHPArcMoveBehavior");

		return PushBehavior(L, c, new ObjBehavior { Kind = ObjBehaviorKind.Arc, Center = lStat.ReadVector3FromLua(L, 2), Speed = (float)lDLL.lua_tonumber(L, 3) });
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int ChangeHPArcMoveSpeed(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isnumber(L, 2), "ChangeHPArcMoveSpeed", 2, "number");
		NeedParam(L, lDLL.lua_isnumber(L, 3), "ChangeHPArcMoveSpeed", 3, "number");
		ECObjectComponent c = ObjComponentArg(L, "ChangeHPArcMoveSpeed");

		ObjBehavior b = c.Behaviors.Find(x => x.Id == lDLL.lua_tointeger(L, 2));
		if (b != null) b.Speed = (float)lDLL.lua_tonumber(L, 3);
		return 0;
	}

	// Through the points of path in order at speed, on the support plane; cb() at the last.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddHPAutoMoveBehavior(IntPtr L)
	{
		NeedParam(L, lDLL.lua_istable(L, 2), "AddHPAutoMoveBehavior", 2, "table");
		NeedParam(L, lDLL.lua_isnumber(L, 3), "AddHPAutoMoveBehavior", 3, "number");
		ECObjectComponent c = ObjComponentArg(L, "AddHPAutoMoveBehavior");

		Vector3[] path = new Vector3[lDLL.lua_objlen(L, 2)];
		for (int i = 0; i < path.Length; i++)
		{
			lDLL.lua_rawgeti(L, 2, i + 1);
			path[i] = lStat.ReadVector3FromLua(L, -1);
			lDLL.lua_pop(L, 1);
		}
		return PushBehavior(L, c, new ObjBehavior { Kind = ObjBehaviorKind.AutoMove, Path = path, Speed = (float)lDLL.lua_tonumber(L, 3), Cb = RefCallback(L, 4) });
	}

	// Stops behaviour id; its callback is not called.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int RemoveBehavior(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isnumber(L, 2), "RemoveBehavior", 2, "number");
		ObjComponentArg(L, "RemoveBehavior").Remove(lDLL.lua_tointeger(L, 2));
		return 0;
	}

	// The server's word on where the object is: its moved Transform goes there at once.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int NotifyObjectPos(IntPtr L)
	{
		NeedParam(L, lDLL.lua_istable(L, 2), "NotifyObjectPos", 2, "Vector3");
		ObjComponentArg(L, "NotifyObjectPos").TransObject.position = lStat.ReadVector3FromLua(L, 2);
		return 0;
	}

	// The object's behaviours move target from now on (the object itself again when target is it).
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int ChangeTransObject(IntPtr L)
	{
		GameObject target = Funcs.GetObj(L, 2) as GameObject;
		NeedParam(L, target != null, "ChangeTransObject", 2, "gameobject");
		ObjComponentArg(L, "ChangeTransObject").TransObject = target.transform;
		return 0;
	}

	// Keeps the object (the sky box) on the main camera until removed.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int AddSkyBoxBehavior(IntPtr L)
	{
		ECObjectComponent c = ObjComponentArg(L, "AddSkyBoxBehavior");
		return PushBehavior(L, c, new ObjBehavior { Kind = ObjBehaviorKind.SkyBox });
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int RawGetPosition(IntPtr L)
	{
		GameObject go = Funcs.GetObj(L, 1) as GameObject;
		NeedParam(L, go != null, "RawGetPosition", 1, "gameobject");
		return PushXYZ(L, go.transform.position);
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int RawGetForward(IntPtr L)
	{
		GameObject go = Funcs.GetObj(L, 1) as GameObject;
		NeedParam(L, go != null, "RawGetForward", 1, "gameobject");
		return PushXYZ(L, go.transform.forward);
	}

	static int PushXYZ(IntPtr L, Vector3 v)
	{
		lDLL.lua_pushnumber(L, v.x);
		lDLL.lua_pushnumber(L, v.y);
		lDLL.lua_pushnumber(L, v.z);
		return 3;
	}

	// While off, SetHudText shows nothing.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int EnableHudText(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isboolean(L, 1), "EnableHudText", 1, "boolean");
		ECObjectComponent.HudTextEnabled = lDLL.lua_toboolean(L, 1);
		return 0;
	}
}
