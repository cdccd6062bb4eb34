/*
 * Exposes a Unity LineRenderer to Lua: the useWorldSpace property plus the SetWidth, SetColors,
 * SetVertexCount and SetPosition methods. Each callback takes the wrapped renderer from stack slot
 * 1 and raises a Lua error if it does not resolve. Register publishes the callbacks as
 * mtLineRenderer and wraps them in a proxy, mtpLineRenderer. SetMtLink, run after Register, chains
 * the table to mtpRenderer and creates the global LineRenderer.
 */
namespace LuaInterface
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class LuaLineRenderer
    {
        /// <summary>
        /// This is the same dictionary instance as LuaStatic.objs, keyed by userdata address.
        /// get_isnil reads it.
        /// </summary>
        public static readonly Dictionary<long, object> objs = LuaStatic.objs;

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_useWorldSpace(IntPtr L)
        {
            LineRenderer obj = Funcs.GetObj(L, 1) as LineRenderer;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            LuaDLL.lua_pushboolean(L, obj.useWorldSpace);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_useWorldSpace(IntPtr L)
        {
            LineRenderer obj = Funcs.GetObj(L, 1) as LineRenderer;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // lua_toboolean treats only nil and false as false, so 0 or an empty string from Lua
            // turns world space on.
            obj.useWorldSpace = LuaDLL.lua_toboolean(L, 2);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetWidth(IntPtr L)
        {
            LineRenderer obj = Funcs.GetObj(L, 1) as LineRenderer;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // Both widths are read as Lua numbers narrowed to float, and a non-numeric argument
            // gives 0. For example, SetWidth(r, 0.5, 0.1) tapers from 0.5 to 0.1.
            float start = 0f;
            start = (float) LuaDLL.lua_tonumber(L, 2);
            float end = 0f;
            end = (float) LuaDLL.lua_tonumber(L, 3);
            obj.SetWidth(start, end);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetColors(IntPtr L)
        {
            LineRenderer obj = Funcs.GetObj(L, 1) as LineRenderer;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // Each colour is read independently. A nil or missing argument becomes new Color(),
            // with all channels 0, replacing the Color.clear initialiser. Anything else must unbox
            // as Color, or the cast throws.
            Color startColor = Color.clear;
            if (!LuaDLL.lua_isnoneornil(L, 2))
            {
                startColor = (Color) Funcs.GetObj(L, 2);
            }
            else
            {
                startColor = new Color();
            }
            Color endColor = Color.clear;
            if (!LuaDLL.lua_isnoneornil(L, 3))
            {
                endColor = (Color) Funcs.GetObj(L, 3);
            }
            else
            {
                endColor = new Color();
            }
            obj.SetColors(startColor, endColor);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetVertexCount(IntPtr L)
        {
            LineRenderer obj = Funcs.GetObj(L, 1) as LineRenderer;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            int count = 0;
            // A non-numeric argument gives 0.
            count = LuaDLL.lua_tointeger(L, 2);
            obj.SetVertexCount(count);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetPosition(IntPtr L)
        {
            LineRenderer obj = Funcs.GetObj(L, 1) as LineRenderer;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            int index = 0;
            index = LuaDLL.lua_tointeger(L, 2);
            Vector3 position = new Vector3();
            // The position is read from slot 3 by LuaStatic.ReadVector3FromLua, after the integer
            // index in slot 2.
            position = LuaStatic.ReadVector3FromLua(L, 3);
            obj.SetPosition(index, position);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_isnil(IntPtr L)
        {
            IntPtr ptr = LuaDLL.lua_touserdata(L, 1);
            LineRenderer item = null;
            object o = null;
            // A found entry is cast to LineRenderer, which throws for another type. Unity's
            // overloaded == reports a destroyed renderer as null. A missing entry also returns
            // true.
            if (objs.TryGetValue(ptr.ToInt64(), out o))
            {
                item = (LineRenderer) o;
                LuaDLL.lua_pushboolean(L, item == null);
                return 1;
            }
            LuaDLL.lua_pushboolean(L, true);
            return 1;
        }

        /// <summary>
        /// Leaves the stack as it found it. The copy pushed before setglobal keeps the method table
        /// available to become __index of mtpLineRenderer.
        /// </summary>
        public static void Register(IntPtr L)
        {
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLineRenderer.get_useWorldSpace));
            LuaDLL.lua_setfield(L, -2, "get_useWorldSpace");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLineRenderer.set_useWorldSpace));
            LuaDLL.lua_setfield(L, -2, "set_useWorldSpace");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLineRenderer.SetWidth));
            LuaDLL.lua_setfield(L, -2, "SetWidth");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLineRenderer.SetColors));
            LuaDLL.lua_setfield(L, -2, "SetColors");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLineRenderer.SetVertexCount));
            LuaDLL.lua_setfield(L, -2, "SetVertexCount");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLineRenderer.SetPosition));
            LuaDLL.lua_setfield(L, -2, "SetPosition");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaLineRenderer.get_isnil));
            LuaDLL.lua_setfield(L, -2, "get_isnil");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.removeGameObjectFrameCache));
            LuaDLL.lua_setfield(L, -2, "unbind");
            LuaDLL.lua_pushvalue(L, -1);
            LuaDLL.lua_setglobal(L, "mtLineRenderer");
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_setfield(L, -2, "__index");
            LuaDLL.lua_setglobal(L, "mtpLineRenderer");
            LuaDLL.lua_pop(L, 1);
        }

        /// <summary>
        /// Requires mtLineRenderer from Register and mtpRenderer from the parent class's Register,
        /// so names missing here resolve through mtpRenderer's __index.
        /// </summary>
        public static void SetMtLink(IntPtr L)
        {
            LuaDLL.lua_getglobal(L, "mtLineRenderer");
            LuaDLL.lua_getglobal(L, "mtpRenderer");
            LuaDLL.lua_setmetatable(L, -2);
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstring(L, "LineRenderer");
            LuaDLL.lua_setfield(L, -2, "name");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.GameObjectGC));
            LuaDLL.lua_setfield(L, -2, "__gc");
            // Each pushvalue(-4) copies mtLineRenderer, the name table and the new table in turn
            // as arguments for createcstable. The last table then becomes the name table's
            // metatable.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_getglobal(L, "createcstable");
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pcall(L, 3, 0, 0);
            LuaDLL.lua_setmetatable(L, -2);
            LuaDLL.lua_setglobal(L, "LineRenderer");
            LuaDLL.lua_pop(L, 1);
        }
    }
}
