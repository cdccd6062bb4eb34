/*
 * Exposes the fields of an ECSkillMoveJumpInfo to Lua through static get_/set_ callbacks, which
 * take the object as their first Lua argument. Register must run first: it collects the callbacks
 * into a method table, publishes it as the global mtECSkillMoveJumpInfo, and publishes a proxy
 * mtpECSkillMoveJumpInfo whose __index points at it. SetMtLink then reads mtECSkillMoveJumpInfo
 * back and builds the global ECSkillMoveJumpInfo through the Lua function createcstable. Getters
 * push one value and return 1; setters read argument 2 and return 0.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LuaInterface;
using Object = UnityEngine.Object;
using ValueType = System.ValueType;
using ECSenSima;

namespace LuaInterface
{
	using Object = System.Object;

	public class LuaECSkillMoveJumpInfo
	{
		/// <summary>
		/// Refers to the same dictionary as LuaStatic.objs, since Dictionary is a reference type;
		/// no method in this class reads it.
		/// </summary>
		public static readonly Dictionary<long, Object> objs = LuaStatic.objs;

		/// <summary>
		/// The as cast turns both a missing object and an object of another type into null, so
		/// either case takes the error path instead of throwing a C# exception.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int get_Type(IntPtr L)
		{
			ECSkillMoveJumpInfo self= Funcs.GetObj(L,1) as ECSkillMoveJumpInfo;

			if(self==null)
			{
				LuaStatic.traceback(L,"nullobj call");
				LuaDLL.lua_error(L);

				return 1;
			}

			// The enum is pushed as its Int32 value, so Lua sees a plain number; set_Type reverses
			// this cast.
			LuaDLL.lua_pushinteger (L, (System.Int32)self.Type);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int set_Type(IntPtr L)
		{
			ECSkillMoveJumpInfo self= Funcs.GetObj(L,1) as ECSkillMoveJumpInfo;
			if(self==null)
			{
				LuaStatic.traceback(L,"nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			// Any integer is accepted, because a C# enum cast does not check that the value names
			// a member: 7 is stored as (e_SkillMoveJumpInfo_Type)7 even when no member has that
			// value.
			self.Type = (e_SkillMoveJumpInfo_Type)LuaDLL.lua_tointeger(L, 2);
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int get_PerformIdx(IntPtr L)
		{
			ECSkillMoveJumpInfo self= Funcs.GetObj(L,1) as ECSkillMoveJumpInfo;

			if(self==null)
			{
				LuaStatic.traceback(L,"nullobj call");
				LuaDLL.lua_error(L);

				return 1;
			}

			LuaDLL.lua_pushinteger (L, self.PerformIdx);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int set_PerformIdx(IntPtr L)
		{
			ECSkillMoveJumpInfo self= Funcs.GetObj(L,1) as ECSkillMoveJumpInfo;
			if(self==null)
			{
				LuaStatic.traceback(L,"nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			self.PerformIdx = LuaDLL.lua_tointeger(L, 2);
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int get_BeginTime(IntPtr L)
		{
			ECSkillMoveJumpInfo self= Funcs.GetObj(L,1) as ECSkillMoveJumpInfo;

			if(self==null)
			{
				LuaStatic.traceback(L,"nullobj call");
				LuaDLL.lua_error(L);

				return 1;
			}

			LuaDLL.lua_pushnumber (L, self.BeginTime);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int set_BeginTime(IntPtr L)
		{
			ECSkillMoveJumpInfo self= Funcs.GetObj(L,1) as ECSkillMoveJumpInfo;
			if(self==null)
			{
				LuaStatic.traceback(L,"nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			// The Lua number is a double and is narrowed to float here, so 0.1 set from Lua reads
			// back through get_BeginTime as about 0.100000001.
			self.BeginTime = (System.Single)LuaDLL.lua_tonumber(L, 2);
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int get_EndTime(IntPtr L)
		{
			ECSkillMoveJumpInfo self= Funcs.GetObj(L,1) as ECSkillMoveJumpInfo;

			if(self==null)
			{
				LuaStatic.traceback(L,"nullobj call");
				LuaDLL.lua_error(L);

				return 1;
			}

			LuaDLL.lua_pushnumber (L, self.EndTime);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int set_EndTime(IntPtr L)
		{
			ECSkillMoveJumpInfo self= Funcs.GetObj(L,1) as ECSkillMoveJumpInfo;
			if(self==null)
			{
				LuaStatic.traceback(L,"nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			self.EndTime = (System.Single)LuaDLL.lua_tonumber(L, 2);
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int get_UpTimeRatio(IntPtr L)
		{
			ECSkillMoveJumpInfo self= Funcs.GetObj(L,1) as ECSkillMoveJumpInfo;

			if(self==null)
			{
				LuaStatic.traceback(L,"nullobj call");
				LuaDLL.lua_error(L);

				return 1;
			}

			LuaDLL.lua_pushnumber (L, self.UpTimeRatio);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int set_UpTimeRatio(IntPtr L)
		{
			ECSkillMoveJumpInfo self= Funcs.GetObj(L,1) as ECSkillMoveJumpInfo;
			if(self==null)
			{
				LuaStatic.traceback(L,"nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			self.UpTimeRatio = (System.Single)LuaDLL.lua_tonumber(L, 2);
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int get_UpDisplace(IntPtr L)
		{
			ECSkillMoveJumpInfo self= Funcs.GetObj(L,1) as ECSkillMoveJumpInfo;

			if(self==null)
			{
				LuaStatic.traceback(L,"nullobj call");
				LuaDLL.lua_error(L);

				return 1;
			}

			LuaDLL.lua_pushnumber (L, self.UpDisplace);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int set_UpDisplace(IntPtr L)
		{
			ECSkillMoveJumpInfo self= Funcs.GetObj(L,1) as ECSkillMoveJumpInfo;
			if(self==null)
			{
				LuaStatic.traceback(L,"nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			self.UpDisplace = (System.Single)LuaDLL.lua_tonumber(L, 2);
			return 0;
		}


	/// <summary>
	/// Each callback is pushed and then stored under its own name by setfield(-2), which pops it;
	/// unbind maps to LuaStatic.removeGameObjectFrameCache.
	/// </summary>
	public static void Register(IntPtr L) {
		LuaDLL.lua_newtable(L);
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_Type));
		LuaDLL.lua_setfield(L, -2, "get_Type");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_Type));
		LuaDLL.lua_setfield(L, -2, "set_Type");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_PerformIdx));
		LuaDLL.lua_setfield(L, -2, "get_PerformIdx");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_PerformIdx));
		LuaDLL.lua_setfield(L, -2, "set_PerformIdx");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_BeginTime));
		LuaDLL.lua_setfield(L, -2, "get_BeginTime");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_BeginTime));
		LuaDLL.lua_setfield(L, -2, "set_BeginTime");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_EndTime));
		LuaDLL.lua_setfield(L, -2, "get_EndTime");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_EndTime));
		LuaDLL.lua_setfield(L, -2, "set_EndTime");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_UpTimeRatio));
		LuaDLL.lua_setfield(L, -2, "get_UpTimeRatio");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_UpTimeRatio));
		LuaDLL.lua_setfield(L, -2, "set_UpTimeRatio");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_UpDisplace));
		LuaDLL.lua_setfield(L, -2, "get_UpDisplace");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_UpDisplace));
		LuaDLL.lua_setfield(L, -2, "set_UpDisplace");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.removeGameObjectFrameCache));
		LuaDLL.lua_setfield(L, -2, "unbind");

		LuaDLL.lua_pushvalue(L, -1);
		LuaDLL.lua_setglobal (L, "mtECSkillMoveJumpInfo");

		// The proxy's __index is the method table, so a table with mtpECSkillMoveJumpInfo as its
		// metatable finds get_Type and the rest by lookup; setglobal pops the proxy and the final
		// pop clears the method table.
		LuaDLL.lua_newtable(L);
		LuaDLL.lua_pushvalue(L, -2);
		LuaDLL.lua_setfield(L, -2, "__index");
		LuaDLL.lua_setglobal (L, "mtpECSkillMoveJumpInfo");

		LuaDLL.lua_pop(L, 1);
	}

	/// <summary>
	/// Needs the global from Register. The stack grows to [mt, N, M, createcstable]: N gets name
	/// and __gc, M is empty, and each pushvalue(-4) copies mt, N and M in that order.
	/// </summary>
	public static void SetMtLink(IntPtr L)
	{
		LuaDLL.lua_getglobal(L, "mtECSkillMoveJumpInfo"); 

		LuaDLL.lua_newtable(L);
		LuaDLL.lua_pushstring(L, "ECSkillMoveJumpInfo");
		LuaDLL.lua_setfield(L, -2, "name");

		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.GameObjectGC));
		LuaDLL.lua_setfield(L, -2, "__gc");

		LuaDLL.lua_newtable(L);
		LuaDLL.lua_getglobal(L, "createcstable");
		LuaDLL.lua_pushvalue(L, -4);
		LuaDLL.lua_pushvalue(L, -4);
		LuaDLL.lua_pushvalue(L, -4);

		// pcall pops createcstable and its three arguments, leaving [mt, N, M]; setmetatable then
		// pops M and makes it N's metatable.
		LuaDLL.lua_pcall(L, 3, 0, 0);
		LuaDLL.lua_setmetatable(L, -2);

		// N becomes the global ECSkillMoveJumpInfo and the final pop removes mt, so the stack ends
		// as it was on entry.
		LuaDLL.lua_setglobal (L, "ECSkillMoveJumpInfo");
		LuaDLL.lua_pop (L, 1);
	}
}
}
