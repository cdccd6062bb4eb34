/*
 * Exposes PropertyBinding's source, target, direction, update and editMode members and its
 * UpdateTarget method to Lua as static callbacks. Apart from get_isnil, each callback resolves the
 * PropertyBinding from slot 1 through Funcs.GetObj, then either pushes one value and returns 1, or
 * assigns from slot 2 or calls the method and returns 0. Enum members cross the boundary as plain
 * integers. Register publishes the method table as mtPropertyBinding with the __index proxy
 * mtpPropertyBinding, and SetMtLink, run after it, chains that table to mtpMonoBehaviour and
 * creates the global PropertyBinding.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace LuaInterface
{
    public class LuaPropertyBinding
    {
        // obj now is a lightuserdata

        public static readonly Dictionary<Int64, object> objs = (LuaStatic.objs);

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_source(IntPtr L)
        {
            PropertyBinding obj = Funcs.GetObj(L, 1) as PropertyBinding;
            // Same null check as every callback here except get_isnil: a null or
            // non-PropertyBinding slot 1 is reported and raised with lua_error.
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // The type name depends on the value: a null source goes to addGameObject2Lua with
            // System.String.Empty, and a non-null one with PropertyReference.
            if (obj.source == null)
                LuaStatic.addGameObject2Lua(L, obj.source, System.String.Empty);
            else
                LuaStatic.addGameObject2Lua(L, obj.source, "PropertyReference");
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_source(IntPtr L)
        {
            PropertyBinding obj = Funcs.GetObj(L, 1) as PropertyBinding;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // nil or an absent argument clears source. Any other value is cast to
            // PropertyReference, which throws InvalidCastException for an object of another type.
            if (!LuaDLL.lua_isnoneornil(L, 2))
                obj.source = (PropertyReference)Funcs.GetObj(L, 2);
            else
                obj.source = null;
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_target(IntPtr L)
        {
            PropertyBinding obj = Funcs.GetObj(L, 1) as PropertyBinding;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // Same null-dependent choice of type name as get_source.
            if (obj.target == null)
                LuaStatic.addGameObject2Lua(L, obj.target, System.String.Empty);
            else
                LuaStatic.addGameObject2Lua(L, obj.target, "PropertyReference");
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_target(IntPtr L)
        {
            PropertyBinding obj = Funcs.GetObj(L, 1) as PropertyBinding;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // Same clearing and casting rule as set_source.
            if (!LuaDLL.lua_isnoneornil(L, 2))
                obj.target = (PropertyReference)Funcs.GetObj(L, 2);
            else
                obj.target = null;
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_direction(IntPtr L)
        {
            PropertyBinding obj = Funcs.GetObj(L, 1) as PropertyBinding;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // The Direction enum crosses to Lua as its underlying integer value.
            LuaDLL.lua_pushinteger(L, (int)obj.direction);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_direction(IntPtr L)
        {
            PropertyBinding obj = Funcs.GetObj(L, 1) as PropertyBinding;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // The cast accepts any integer, including values with no named Direction member, and a
            // non-number gives 0.
            obj.direction = (PropertyBinding.Direction)LuaDLL.lua_tointeger(L, 2);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_update(IntPtr L)
        {
            PropertyBinding obj = Funcs.GetObj(L, 1) as PropertyBinding;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // UpdateCondition is exposed as an integer in the same way as direction.
            LuaDLL.lua_pushinteger(L, (int)obj.update);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_update(IntPtr L)
        {
            PropertyBinding obj = Funcs.GetObj(L, 1) as PropertyBinding;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // As with set_direction, any integer is stored, and a missing argument gives 0.
            obj.update = (PropertyBinding.UpdateCondition)LuaDLL.lua_tointeger(L, 2);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_editMode(IntPtr L)
        {
            PropertyBinding obj = Funcs.GetObj(L, 1) as PropertyBinding;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            LuaDLL.lua_pushboolean(L, obj.editMode);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_editMode(IntPtr L)
        {
            PropertyBinding obj = Funcs.GetObj(L, 1) as PropertyBinding;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // Lua truthiness applies: only nil and false clear editMode.
            obj.editMode = LuaDLL.lua_toboolean(L, 2);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int UpdateTarget(IntPtr L)
        {
            PropertyBinding obj = Funcs.GetObj(L, 1) as PropertyBinding;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // UpdateTarget is called with no Lua arguments, and nothing is pushed back.
            obj.UpdateTarget();
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_isnil(IntPtr L)
        {
            // Never raises. The slot 1 userdata pointer, as Int64, is looked up in objs, which is
            // shared with LuaStatic.objs. True is pushed when there is no entry or the entry is
            // null.
            IntPtr udata = LuaDLL.lua_touserdata(L, 1);
            PropertyBinding obj = null;
            object robj = null;
            if (objs.TryGetValue(udata.ToInt64(), out robj))
            {
                // This is a hard cast, so an entry of another type throws rather than reporting
                // nil.
                obj = (PropertyBinding)robj;
                LuaDLL.lua_pushboolean(L, obj == null);
            }
            else
            {
                LuaDLL.lua_pushboolean(L, true);
            }
            return 1;
        }

        public static void Register(IntPtr L)
        {

            // Builds the PropertyBinding method table; each setfield(-2) pops the function just
            // pushed, keeping the table on top.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPropertyBinding.get_source));
            LuaDLL.lua_setfield(L, -2, "get_source");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPropertyBinding.set_source));
            LuaDLL.lua_setfield(L, -2, "set_source");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPropertyBinding.get_target));
            LuaDLL.lua_setfield(L, -2, "get_target");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPropertyBinding.set_target));
            LuaDLL.lua_setfield(L, -2, "set_target");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPropertyBinding.get_direction));
            LuaDLL.lua_setfield(L, -2, "get_direction");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPropertyBinding.set_direction));
            LuaDLL.lua_setfield(L, -2, "set_direction");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPropertyBinding.get_update));
            LuaDLL.lua_setfield(L, -2, "get_update");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPropertyBinding.set_update));
            LuaDLL.lua_setfield(L, -2, "set_update");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPropertyBinding.get_editMode));
            LuaDLL.lua_setfield(L, -2, "get_editMode");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPropertyBinding.set_editMode));
            LuaDLL.lua_setfield(L, -2, "set_editMode");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPropertyBinding.UpdateTarget));
            LuaDLL.lua_setfield(L, -2, "UpdateTarget");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPropertyBinding.get_isnil));
            LuaDLL.lua_setfield(L, -2, "get_isnil");
            // unbind maps to the shared LuaStatic.removeGameObjectFrameCache.
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.removeGameObjectFrameCache));
            LuaDLL.lua_setfield(L, -2, "unbind");

            // The copy is consumed by setglobal. The original stays to become __index of
            // mtpPropertyBinding, and the final pop removes it.
            LuaDLL.lua_pushvalue(L, -1);
            LuaDLL.lua_setglobal(L, "mtPropertyBinding");

            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_setfield(L, -2, "__index");
            LuaDLL.lua_setglobal(L, "mtpPropertyBinding");
            LuaDLL.lua_pop(L, 1);
        }

        public static void SetMtLink(IntPtr L)
        {
            // Requires Register to have run, plus the globals mtpMonoBehaviour and createcstable.
            // mtPropertyBinding gets mtpMonoBehaviour as its metatable so missing names resolve
            // through it.
            LuaDLL.lua_getglobal(L, "mtPropertyBinding");
            LuaDLL.lua_getglobal(L, "mtpMonoBehaviour");
            LuaDLL.lua_setmetatable(L, -2);
            // This table carries the type name and LuaStatic.GameObjectGC as __gc, and it is
            // published as the global PropertyBinding.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstring(L, "PropertyBinding");
            LuaDLL.lua_setfield(L, -2, "name");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.GameObjectGC));
            LuaDLL.lua_setfield(L, -2, "__gc");

            LuaDLL.lua_newtable(L);
            LuaDLL.lua_getglobal(L, "createcstable");
            // Each pushvalue(-4) reaches three slots back, so createcstable is called with
            // mtPropertyBinding, the name table and the new empty table, in that order, keeping no
            // results.
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pcall(L, 3, 0, 0);
            // The third table becomes the name table's metatable, the name table becomes the
            // global PropertyBinding, and the pop drops mtPropertyBinding.
            LuaDLL.lua_setmetatable(L, -2);
            LuaDLL.lua_setglobal(L, "PropertyBinding");
            LuaDLL.lua_pop(L, 1);
        }
    }
}
