/*
 * Exposes a single effect object, FxOne, to Lua through static callbacks that take the effect at
 * stack index 1, forward to it and return the number of values they pushed. Every instance
 * callback shares one guard: an unresolved or wrongly typed self logs a traceback and raises a Lua
 * error. Register publishes the method table as mtFxOne and a proxy mtpFxOne whose __index points
 * at it. SetMtLink, run afterwards, chains mtFxOne to mtpMonoBehaviour and creates the FxOne
 * global.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;

namespace LuaInterface
{
	public class LuaFxOne
	{
        /// <summary>
        /// Same dictionary instance as LuaStatic.objs; only get_isnil reads it.
        /// </summary>
        public static readonly Dictionary<long, object> objs = LuaStatic.objs;

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_Stable(IntPtr L)
        {
			FxOne o = Funcs.GetObj(L, 1) as FxOne;
			if (o == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			LuaDLL.lua_pushboolean(L, o.Stable);
			return 1;
        }

        /// <summary>
        /// Lua truthiness applies: only nil, false or a missing argument clear Stable.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int set_Stable(IntPtr L)
        {
			FxOne o = Funcs.GetObj(L, 1) as FxOne;
			if (o == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			o.Stable = LuaDLL.lua_toboolean(L, 2);
			return 0;
        }

        /// <summary>
        /// Duration is read-only from Lua because no setter is registered; it is pushed as a Lua
        /// number, so a fractional value survives.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_Duration(IntPtr L)
        {
			FxOne o = Funcs.GetObj(L, 1) as FxOne;
			if (o == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			LuaDLL.lua_pushnumber(L, o.Duration);
			return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_id(IntPtr L)
        {
			FxOne o = Funcs.GetObj(L, 1) as FxOne;
			if (o == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			LuaDLL.lua_pushinteger(L, o.id);
			return 1;
        }

        /// <summary>
        /// A value that cannot be converted to a number sets id to 0.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int set_id(IntPtr L)
        {
			FxOne o = Funcs.GetObj(L, 1) as FxOne;
			if (o == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			o.id = LuaDLL.lua_tointeger(L, 2);
			return 0;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_shaderParam(IntPtr L)
        {
			FxOne o = Funcs.GetObj(L, 1) as FxOne;
			if (o == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			LuaDLL.lua_pushnumber(L, o.shaderParam);
			return 1;
        }

        /// <summary>
        /// The Lua number is a double narrowed to float, so 0.1 is stored as the nearest float,
        /// about 0.1000000015.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int set_shaderParam(IntPtr L)
        {
			FxOne o = Funcs.GetObj(L, 1) as FxOne;
			if (o == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			o.shaderParam = (float)LuaDLL.lua_tonumber(L, 2);
			return 0;
        }

        /// <summary>
        /// Reads the duration from index 2 as a float; a missing or non-numeric argument plays with
        /// a duration of 0.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int Play(IntPtr L)
		{
			FxOne o = Funcs.GetObj(L, 1) as FxOne;
			if (o == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			float _duration;
			_duration = (float)LuaDLL.lua_tonumber(L, 2);
			o.Play(_duration);
			return 0;
		}
        /// <summary>
        /// Like Play but also passes prepare from index 3; an omitted third argument passes false.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int Play2(IntPtr L)
		{
			FxOne o = Funcs.GetObj(L, 1) as FxOne;
			if (o == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			float _duration;
			_duration = (float)LuaDLL.lua_tonumber(L, 2);
			bool _prepare;
			_prepare = LuaDLL.lua_toboolean(L, 3);
			o.Play2(_duration, _prepare);
			return 0;
		}
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int Stop(IntPtr L)
		{
			FxOne o = Funcs.GetObj(L, 1) as FxOne;
			if (o == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			o.Stop();
			return 0;
		}
        /// <summary>
        /// Pushes the effect's playing state as a boolean, one result.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int IsPlaying(IntPtr L)
		{
			FxOne o = Funcs.GetObj(L, 1) as FxOne;
			if (o == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			bool LuaReturn = o.IsPlaying();
			LuaDLL.lua_pushboolean(L, LuaReturn);
			return 1;
		}

        /// <summary>
        /// Pushes true when the userdata at index 1 is absent from objs or maps to null; the cast
        /// throws if the entry is not an FxOne.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_isnil(IntPtr L)
        {
            IntPtr _ud = LuaDLL.lua_touserdata(L, 1);
            FxOne _obj = null;
            object _o = null;
            if (objs.TryGetValue(_ud.ToInt64(), out _o))
            {
                _obj = (FxOne)_o;
                LuaDLL.lua_pushboolean(L, _obj == null);
            }
            else
            {
                LuaDLL.lua_pushboolean(L, true);
            }
            return 1;
        }

		/// <summary>
		/// Same layout as the cache manager binding: callbacks plus unbind stored as mtFxOne, with
		/// mtpFxOne as a proxy whose __index is that table; the stack ends as it began.
		/// </summary>
		public static void Register(IntPtr L)
        {
			LuaDLL.lua_newtable(L);

			LuaDLL.lua_pushstdcallcfunction(L, get_Stable);
			LuaDLL.lua_setfield(L, -2, "get_Stable");

			LuaDLL.lua_pushstdcallcfunction(L, set_Stable);
			LuaDLL.lua_setfield(L, -2, "set_Stable");

			LuaDLL.lua_pushstdcallcfunction(L, get_Duration);
			LuaDLL.lua_setfield(L, -2, "get_Duration");

			LuaDLL.lua_pushstdcallcfunction(L, get_id);
			LuaDLL.lua_setfield(L, -2, "get_id");

			LuaDLL.lua_pushstdcallcfunction(L, set_id);
			LuaDLL.lua_setfield(L, -2, "set_id");

			LuaDLL.lua_pushstdcallcfunction(L, get_shaderParam);
			LuaDLL.lua_setfield(L, -2, "get_shaderParam");

			LuaDLL.lua_pushstdcallcfunction(L, set_shaderParam);
			LuaDLL.lua_setfield(L, -2, "set_shaderParam");

			LuaDLL.lua_pushstdcallcfunction(L, Play);
			LuaDLL.lua_setfield(L, -2, "Play");
			LuaDLL.lua_pushstdcallcfunction(L, Play2);
			LuaDLL.lua_setfield(L, -2, "Play2");
			LuaDLL.lua_pushstdcallcfunction(L, Stop);
			LuaDLL.lua_setfield(L, -2, "Stop");
			LuaDLL.lua_pushstdcallcfunction(L, IsPlaying);
			LuaDLL.lua_setfield(L, -2, "IsPlaying");

            LuaDLL.lua_pushstdcallcfunction(L, get_isnil);
            LuaDLL.lua_setfield(L, -2, "get_isnil");

            LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.removeGameObjectFrameCache);
            LuaDLL.lua_setfield(L, -2, "unbind");

			LuaDLL.lua_pushvalue(L, -1);
			LuaDLL.lua_setglobal(L, "mtFxOne");

			LuaDLL.lua_newtable(L);
			LuaDLL.lua_pushvalue(L, -2);
			LuaDLL.lua_setfield(L, -2, "__index");
			LuaDLL.lua_setglobal(L, "mtpFxOne");

			LuaDLL.lua_pop(L, 1);
		}

		/// <summary>
		/// Must follow Register and the MonoBehaviour binding; it links mtFxOne to
		/// mtpMonoBehaviour, then passes the method table, a table holding name FxOne and __gc, and
		/// a fresh table to createcstable before publishing the name table as the global FxOne with
		/// the fresh table as its metatable.
		/// </summary>
		public static void SetMtLink(IntPtr L)
		{
            LuaDLL.lua_getglobal(L, "mtFxOne");
            LuaDLL.lua_getglobal(L, "mtpMonoBehaviour");
            LuaDLL.lua_setmetatable(L, -2);

			LuaDLL.lua_newtable(L);
			LuaDLL.lua_pushstring(L, "FxOne");
			LuaDLL.lua_setfield(L, -2, "name");
			LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.GameObjectGC);
			LuaDLL.lua_setfield(L, -2, "__gc");
			LuaDLL.lua_newtable(L);
			LuaDLL.lua_getglobal(L, "createcstable");
			LuaDLL.lua_pushvalue(L, -4);
			LuaDLL.lua_pushvalue(L, -4);
			LuaDLL.lua_pushvalue(L, -4);
			LuaDLL.lua_pcall(L, 3, 0, 0);
			LuaDLL.lua_setmetatable(L, -2);
			LuaDLL.lua_setglobal(L, "FxOne");

			LuaDLL.lua_pop(L, 1);
		}
	}
}
