/*
 * Exposes the effect cache manager to Lua as static callbacks, each of which reads its arguments
 * from the Lua stack, forwards to FxCacheMan, pushes any result and returns how many values it
 * pushed. Instance members expect the wrapped manager at stack index 1 and raise a Lua error when
 * it does not resolve, while static members start their arguments at index 1. Register builds the
 * method table and publishes it as the globals mtFxCacheMan and mtpFxCacheMan. SetMtLink must run
 * after Register, and after mtpMonoBehaviour exists, to chain lookups to the MonoBehaviour table
 * and create the FxCacheMan global. Effects handed out by RequestFx come back through GiveBack or
 * RemoveFx.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;

namespace LuaInterface
{
	public class LuaFxCacheMan
	{
        /// <summary>
        /// Refers to the same dictionary instance as LuaStatic.objs, keyed by a userdata's address
        /// as a long; get_isnil looks objects up here.
        /// </summary>
        public static readonly Dictionary<long, object> objs = LuaStatic.objs;

        /// <summary>
        /// Takes no arguments and always pushes one value: the singleton wrapped under the fixed
        /// class name FxCacheMan, or, when there is no instance, whatever addGameObject2Lua pushes
        /// for null with an empty class name.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_Instance(IntPtr L)
        {
			if (FxCacheMan.Instance == null)
			{
				LuaStatic.addGameObject2Lua(L, null, string.Empty);
			}
			else
			{
				LuaStatic.addGameObject2Lua(L, FxCacheMan.Instance, "FxCacheMan");
			}
			return 1;
		}

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_RenderHide(IntPtr L)
        {
			// The as-cast turns an object of another type into null, so it takes the same error
			// path as an unresolved one.
			FxCacheMan o = Funcs.GetObj(L, 1) as FxCacheMan;
			if (o == null)
			{
				// Logs a traceback, then raises a Lua error; the return below gives the C# method
				// a value on this path.
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			LuaDLL.lua_pushboolean(L, o.RenderHide);
			return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int set_RenderHide(IntPtr L)
        {
			FxCacheMan o = Funcs.GetObj(L, 1) as FxCacheMan;
			if (o == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			// Lua truthiness applies: only nil, false or a missing argument give false, so 0 or an
			// empty string turn RenderHide on.
			o.RenderHide = LuaDLL.lua_toboolean(L, 2);
			return 0;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_maxFxCount(IntPtr L)
        {
			FxCacheMan o = Funcs.GetObj(L, 1) as FxCacheMan;
			if (o == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			LuaDLL.lua_pushinteger(L, o.maxFxCount);
			return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int set_maxFxCount(IntPtr L)
        {
			FxCacheMan o = Funcs.GetObj(L, 1) as FxCacheMan;
			if (o == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			// lua_tointeger yields 0 for a value that cannot be converted to a number, so a bad
			// argument sets the limit to 0 rather than failing.
			o.maxFxCount = LuaDLL.lua_tointeger(L, 2);
			return 0;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_maxUnusedFxCount(IntPtr L)
        {
			FxCacheMan o = Funcs.GetObj(L, 1) as FxCacheMan;
			if (o == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			LuaDLL.lua_pushinteger(L, o.maxUnusedFxCount);
			return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int set_maxUnusedFxCount(IntPtr L)
        {
			FxCacheMan o = Funcs.GetObj(L, 1) as FxCacheMan;
			if (o == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			o.maxUnusedFxCount = LuaDLL.lua_tointeger(L, 2);
			return 0;
        }

        /// <summary>
        /// lodLevel, HighLodLevel, MidLodLevel and LodIndex are static on FxCacheMan, so these
        /// accessors take no object and the getters ignore their arguments.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_lodLevel(IntPtr L)
        {
			LuaDLL.lua_pushinteger(L, FxCacheMan.lodLevel);
			return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int set_lodLevel(IntPtr L)
        {
			// With no object on the stack the new value sits at index 1, not 2 as in the instance
			// setters; if a caller passes an object first, index 1 holds that object and converts
			// to 0.
			FxCacheMan.lodLevel = LuaDLL.lua_tointeger(L, 1);
			return 0;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_HighLodLevel(IntPtr L)
        {
			LuaDLL.lua_pushinteger(L, FxCacheMan.HighLodLevel);
			return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int set_HighLodLevel(IntPtr L)
        {
			FxCacheMan.HighLodLevel = LuaDLL.lua_tointeger(L, 1);
			return 0;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_MidLodLevel(IntPtr L)
        {
			LuaDLL.lua_pushinteger(L, FxCacheMan.MidLodLevel);
			return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int set_MidLodLevel(IntPtr L)
        {
			FxCacheMan.MidLodLevel = LuaDLL.lua_tointeger(L, 1);
			return 0;
        }

        /// <summary>
        /// Only a getter is registered for LodIndex, so Lua can read it but not set it.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_LodIndex(IntPtr L)
        {
			LuaDLL.lua_pushinteger(L, FxCacheMan.LodIndex);
			return 1;
        }

		
		/// <summary>
		/// Level is read from index 1 and type from index 2; for example a Lua call with (2, 1)
		/// pushes FxCacheMan.GetMaxLodCostLevelCount(2, 1) as an integer.
		/// </summary>
		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GetMaxLodCostLevelCount(IntPtr L)
		{
			int _level = LuaDLL.lua_tointeger(L, 1);
			int _type = LuaDLL.lua_tointeger(L, 2);
			int LuaReturn = FxCacheMan.GetMaxLodCostLevelCount(_level, _type);
			LuaDLL.lua_pushinteger(L, LuaReturn);
			return 1;
		}
		/// <summary>
		/// Stores the count from index 3 for the level and type pair and pushes nothing.
		/// </summary>
		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int SetMaxLodCostLevelCount(IntPtr L)
		{
			int _level = LuaDLL.lua_tointeger(L, 1);
			int _type = LuaDLL.lua_tointeger(L, 2);
			int _count = LuaDLL.lua_tointeger(L, 3);
			FxCacheMan.SetMaxLodCostLevelCount(_level, _type, _count);
			return 0;
		}
		/// <summary>
		/// Same argument layout as the maximum getter, but returns the current count for the pair.
		/// </summary>
		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GetCurLodCostLevelCount(IntPtr L)
		{
			int _level = LuaDLL.lua_tointeger(L, 1);
			int _type = LuaDLL.lua_tointeger(L, 2);
			int LuaReturn = FxCacheMan.GetCurLodCostLevelCount(_level, _type);
			LuaDLL.lua_pushinteger(L, LuaReturn);
			return 1;
		}
		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int SetCurLodCostLevelCount(IntPtr L)
		{
			int _level = LuaDLL.lua_tointeger(L, 1);
			int _type = LuaDLL.lua_tointeger(L, 2);
			int _count = LuaDLL.lua_tointeger(L, 3);
			FxCacheMan.SetCurLodCostLevelCount(_level, _type, _count);
			return 0;
		}

		/// <summary>
		/// Expects self, a resource path at index 2 and a level at index 3, plus an optional class
		/// name at index 4 that replaces the runtime type name used to wrap the returned effect.
		/// </summary>
		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int RequestFx(IntPtr L)
		{
			FxCacheMan o = Funcs.GetObj(L, 1) as FxCacheMan;
			if (o == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			string _path_res;
			_path_res = LuaDLL.lua_tostring(L, 2);
			int _level;
			_level = LuaDLL.lua_tointeger(L, 3);
			FxOne LuaReturn = o.RequestFx(_path_res, _level);
			string LuaReturn_class = LuaReturn == null ? string.Empty : LuaReturn.GetType().Name;
			// lua_isstring is also true for numbers, so a numeric fourth argument becomes the
			// class name in its string form.
			if (LuaDLL.lua_isstring(L, 4)) {
				LuaReturn_class = LuaDLL.lua_tostring(L, 4);
			}
			// A null effect is pushed with an empty class name whatever index 4 held, so exactly
			// one value is always returned.
			if (LuaReturn == null) {
				LuaStatic.addGameObject2Lua(L, null, string.Empty);
			} else {
				LuaStatic.addGameObject2Lua(L, LuaReturn, LuaReturn_class);
			}
			return 1;
		}
        /// <summary>
        /// Returns an effect to the manager; nil or no second argument passes null to
        /// FxCacheMan.GiveBack rather than raising an error.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GiveBack(IntPtr L)
		{
			FxCacheMan o = Funcs.GetObj(L, 1) as FxCacheMan;
			if (o == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			FxOne _one;
			if (LuaDLL.lua_isnoneornil(L, 2))
			{
				_one = null;
			}
			else
			{
				// Hard cast: a non-null value of another type throws InvalidCastException instead
				// of becoming null.
				_one = (FxOne)Funcs.GetObj(L, 2);
			}
			o.GiveBack(_one);
			return 0;
		}
        /// <summary>
        /// Same argument handling as GiveBack, but forwards the effect to RemoveFx.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int RemoveFx(IntPtr L)
		{
			FxCacheMan o = Funcs.GetObj(L, 1) as FxCacheMan;
			if (o == null)
			{
				LuaStatic.traceback(L, "nullobj call");
				LuaDLL.lua_error(L);
				return 1;
			}
			FxOne _oneFx;
			if (LuaDLL.lua_isnoneornil(L, 2))
			{
				_oneFx = null;
			}
			else
			{
				_oneFx = (FxOne)Funcs.GetObj(L, 2);
			}
			o.RemoveFx(_oneFx);
			return 0;
		}

        /// <summary>
        /// Answers whether the userdata at index 1 still maps to a live object: an address absent
        /// from objs, or present with a null value, pushes true.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_isnil(IntPtr L)
        {
            IntPtr _ud = LuaDLL.lua_touserdata(L, 1);
            FxCacheMan _obj = null;
            object _o = null;
            if (objs.TryGetValue(_ud.ToInt64(), out _o))
            {
                // The cast throws if the entry holds an object of another type.
                _obj = (FxCacheMan)_o;
                LuaDLL.lua_pushboolean(L, _obj == null);
            }
            else
            {
                LuaDLL.lua_pushboolean(L, true);
            }
            return 1;
        }

		/// <summary>
		/// Builds one table holding every callback plus unbind, which maps to
		/// LuaStatic.removeGameObjectFrameCache, and leaves the Lua stack as it found it.
		/// </summary>
		public static void Register(IntPtr L)
        {
			LuaDLL.lua_newtable(L);

			LuaDLL.lua_pushstdcallcfunction(L, get_Instance);
			LuaDLL.lua_setfield(L, -2, "get_Instance");

			LuaDLL.lua_pushstdcallcfunction(L, get_RenderHide);
			LuaDLL.lua_setfield(L, -2, "get_RenderHide");

			LuaDLL.lua_pushstdcallcfunction(L, set_RenderHide);
			LuaDLL.lua_setfield(L, -2, "set_RenderHide");

			LuaDLL.lua_pushstdcallcfunction(L, get_maxFxCount);
			LuaDLL.lua_setfield(L, -2, "get_maxFxCount");

			LuaDLL.lua_pushstdcallcfunction(L, set_maxFxCount);
			LuaDLL.lua_setfield(L, -2, "set_maxFxCount");

			LuaDLL.lua_pushstdcallcfunction(L, get_maxUnusedFxCount);
			LuaDLL.lua_setfield(L, -2, "get_maxUnusedFxCount");

			LuaDLL.lua_pushstdcallcfunction(L, set_maxUnusedFxCount);
			LuaDLL.lua_setfield(L, -2, "set_maxUnusedFxCount");

			LuaDLL.lua_pushstdcallcfunction(L, get_lodLevel);
			LuaDLL.lua_setfield(L, -2, "get_lodLevel");

			LuaDLL.lua_pushstdcallcfunction(L, set_lodLevel);
			LuaDLL.lua_setfield(L, -2, "set_lodLevel");

			LuaDLL.lua_pushstdcallcfunction(L, get_HighLodLevel);
			LuaDLL.lua_setfield(L, -2, "get_HighLodLevel");

			LuaDLL.lua_pushstdcallcfunction(L, set_HighLodLevel);
			LuaDLL.lua_setfield(L, -2, "set_HighLodLevel");

			LuaDLL.lua_pushstdcallcfunction(L, get_MidLodLevel);
			LuaDLL.lua_setfield(L, -2, "get_MidLodLevel");

			LuaDLL.lua_pushstdcallcfunction(L, set_MidLodLevel);
			LuaDLL.lua_setfield(L, -2, "set_MidLodLevel");

			LuaDLL.lua_pushstdcallcfunction(L, get_LodIndex);
			LuaDLL.lua_setfield(L, -2, "get_LodIndex");

			LuaDLL.lua_pushstdcallcfunction(L, GetMaxLodCostLevelCount);
			LuaDLL.lua_setfield(L, -2, "GetMaxLodCostLevelCount");
			LuaDLL.lua_pushstdcallcfunction(L, SetMaxLodCostLevelCount);
			LuaDLL.lua_setfield(L, -2, "SetMaxLodCostLevelCount");
			LuaDLL.lua_pushstdcallcfunction(L, GetCurLodCostLevelCount);
			LuaDLL.lua_setfield(L, -2, "GetCurLodCostLevelCount");
			LuaDLL.lua_pushstdcallcfunction(L, SetCurLodCostLevelCount);
			LuaDLL.lua_setfield(L, -2, "SetCurLodCostLevelCount");

			LuaDLL.lua_pushstdcallcfunction(L, RequestFx);
			LuaDLL.lua_setfield(L, -2, "RequestFx");
			LuaDLL.lua_pushstdcallcfunction(L, GiveBack);
			LuaDLL.lua_setfield(L, -2, "GiveBack");
			LuaDLL.lua_pushstdcallcfunction(L, RemoveFx);
			LuaDLL.lua_setfield(L, -2, "RemoveFx");

            LuaDLL.lua_pushstdcallcfunction(L, get_isnil);
            LuaDLL.lua_setfield(L, -2, "get_isnil");

            LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.removeGameObjectFrameCache);
            LuaDLL.lua_setfield(L, -2, "unbind");

			// Copies the table before setglobal pops it, so it stays on the stack for the proxy
			// built next.
			LuaDLL.lua_pushvalue(L, -1);
			LuaDLL.lua_setglobal(L, "mtFxCacheMan");

			// Creates mtpFxCacheMan, whose __index is the method table, so names such as RequestFx
			// resolve through it when it is used as a metatable.
			LuaDLL.lua_newtable(L);
			LuaDLL.lua_pushvalue(L, -2);
			LuaDLL.lua_setfield(L, -2, "__index");
			LuaDLL.lua_setglobal(L, "mtpFxCacheMan");

			// Pops the method table, which now lives on only in the two globals.
			LuaDLL.lua_pop(L, 1);
		}

		/// <summary>
		/// Requires Register to have run and mtpMonoBehaviour to exist; if that global is nil,
		/// setmetatable with nil leaves mtFxCacheMan with no metatable and no MonoBehaviour
		/// fallback.
		/// </summary>
		public static void SetMtLink(IntPtr L)
		{
            LuaDLL.lua_getglobal(L, "mtFxCacheMan");
            LuaDLL.lua_getglobal(L, "mtpMonoBehaviour");
            // Names missing from mtFxCacheMan then fall back to whatever mtpMonoBehaviour's
            // __index provides.
            LuaDLL.lua_setmetatable(L, -2);

			// Builds the table that becomes the global FxCacheMan, holding name and a __gc of
			// LuaStatic.GameObjectGC.
			LuaDLL.lua_newtable(L);
			LuaDLL.lua_pushstring(L, "FxCacheMan");
			LuaDLL.lua_setfield(L, -2, "name");
			LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.GameObjectGC);
			LuaDLL.lua_setfield(L, -2, "__gc");
			LuaDLL.lua_newtable(L);
			LuaDLL.lua_getglobal(L, "createcstable");
			// Each pushvalue(-4) copies the next of the method table, the name table and the new
			// empty table, so createcstable receives them in that order.
			LuaDLL.lua_pushvalue(L, -4);
			LuaDLL.lua_pushvalue(L, -4);
			LuaDLL.lua_pushvalue(L, -4);
			// No results are kept, so the stack holds the three tables again after the call.
			LuaDLL.lua_pcall(L, 3, 0, 0);
			// The third table becomes the metatable of the name table, which setglobal then
			// publishes as FxCacheMan.
			LuaDLL.lua_setmetatable(L, -2);
			LuaDLL.lua_setglobal(L, "FxCacheMan");

			// Pops mtFxCacheMan, the last value left, restoring the stack.
			LuaDLL.lua_pop(L, 1);
		}
	}
}
