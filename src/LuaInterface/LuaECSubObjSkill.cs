/*
 * Exposes an ECSubObjSkill to Lua: ID as a plain integer and PerformList as a Lua array of wrapped
 * ECPerform objects. Register publishes the callbacks as the method table mtECSubObjSkill and its
 * __index proxy mtpECSubObjSkill; SetMtLink, run afterwards, builds the global ECSubObjSkill
 * through createcstable.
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

	public class LuaECSubObjSkill
	{
		public static readonly Dictionary<long, Object> objs = LuaStatic.objs;

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int get_ID(IntPtr L)
		{
			ECSubObjSkill self= Funcs.GetObj(L,1) as ECSubObjSkill;

			if(self==null)
			{
				LuaStatic.traceback(L,"nullobj call");
				LuaDLL.lua_error(L);

				return 1;
			}

			LuaDLL.lua_pushinteger (L, self.ID);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int set_ID(IntPtr L)
		{
			ECSubObjSkill self= Funcs.GetObj(L,1) as ECSubObjSkill;
			if(self==null)
			{
				LuaStatic.traceback(L,"nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			self.ID = LuaDLL.lua_tointeger(L, 2);
			return 0;
		}

		/// <summary>
		/// Builds a fresh Lua table on every call, so Lua edits to it do not reach the C# list;
		/// PerformList must be non-null, since foreach over null throws.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int get_PerformList(IntPtr L)
		{
			ECSubObjSkill self= Funcs.GetObj(L,1) as ECSubObjSkill;

			if(self==null)
			{
				LuaStatic.traceback(L,"nullobj call");
				LuaDLL.lua_error(L);

				return 1;
			}

			int _c_2=0;
			LuaDLL.lua_newtable(L);
			foreach(var _c_1 in self.PerformList)
			{
				if((object)_c_1==null)
				{
					LuaStatic.addGameObject2Lua(L,null,string.Empty);
				}
				else
				{
					LuaStatic.addGameObject2Lua(L,_c_1,"ECPerform");
				}
				// The counter also advances for null entries, so positions match the C# list: for
				// [p1, null, p2], p2 is stored at key 3.
				_c_2++;
				LuaDLL.lua_pushnumber(L, _c_2);
				// Insert moves the key under the value, giving [table, key, value], so
				// settable(-3) stores table[key] = value and pops both.
				LuaDLL.lua_insert(L, -2);
				LuaDLL.lua_settable(L, -3);
			}

			return 1;
		}

		/// <summary>
		/// Replaces PerformList with a new list rather than editing the old one. Argument 2 must be
		/// the top of the stack, because gettable(-2) expects the table directly below the pushed
		/// key.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int set_PerformList(IntPtr L)
		{
			ECSubObjSkill self= Funcs.GetObj(L,1) as ECSubObjSkill;
			if(self==null)
			{
				LuaStatic.traceback(L,"nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			self.PerformList =  new System.Collections.Generic.List<ECPerform>();
			int _l_4=LuaDLL.lua_objlen(L,2);
			for(int _i_3=0;_i_3<_l_4;_i_3++)
			{
				ECPerform _c_2=null;
				// Lua arrays start at 1, so C# index 0 reads table[1].
				LuaDLL.lua_pushinteger(L, _i_3 + 1);
				LuaDLL.lua_gettable(L, -2);
				if(!LuaDLL.lua_isnoneornil(L,-1))
				{
					// The direct cast throws InvalidCastException when an element resolves to
					// anything other than an ECPerform; nil elements become null entries.
					_c_2 =(ECPerform)Funcs.GetObj(L, -1);
				}
				else
				{
					_c_2 =null;
				}
				LuaDLL.lua_pop(L, 1);
				self.PerformList.Add(_c_2);			}
			return 0;
		}


	public static void Register(IntPtr L) {
		LuaDLL.lua_newtable(L);
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_ID));
		LuaDLL.lua_setfield(L, -2, "get_ID");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_ID));
		LuaDLL.lua_setfield(L, -2, "set_ID");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_PerformList));
		LuaDLL.lua_setfield(L, -2, "get_PerformList");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_PerformList));
		LuaDLL.lua_setfield(L, -2, "set_PerformList");
		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.removeGameObjectFrameCache));
		LuaDLL.lua_setfield(L, -2, "unbind");

		LuaDLL.lua_pushvalue(L, -1);
		LuaDLL.lua_setglobal (L, "mtECSubObjSkill");

		LuaDLL.lua_newtable(L);
		LuaDLL.lua_pushvalue(L, -2);
		LuaDLL.lua_setfield(L, -2, "__index");
		LuaDLL.lua_setglobal (L, "mtpECSubObjSkill");

		LuaDLL.lua_pop(L, 1);
	}

	public static void SetMtLink(IntPtr L)
	{
		LuaDLL.lua_getglobal(L, "mtECSubObjSkill"); 

		LuaDLL.lua_newtable(L);
		LuaDLL.lua_pushstring(L, "ECSubObjSkill");
		LuaDLL.lua_setfield(L, -2, "name");

		LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.GameObjectGC));
		LuaDLL.lua_setfield(L, -2, "__gc");

		LuaDLL.lua_newtable(L);
		LuaDLL.lua_getglobal(L, "createcstable");
		LuaDLL.lua_pushvalue(L, -4);
		LuaDLL.lua_pushvalue(L, -4);
		LuaDLL.lua_pushvalue(L, -4);

		LuaDLL.lua_pcall(L, 3, 0, 0);
		LuaDLL.lua_setmetatable(L, -2);

		LuaDLL.lua_setglobal (L, "ECSubObjSkill");
		LuaDLL.lua_pop (L, 1);
	}
}
}
