/*
 * Exposes a PixelPainter's members to Lua as static callbacks. Apart from get_isnil, each callback
 * resolves the PixelPainter from stack slot 1 through Funcs.GetObj and raises a Lua error when
 * that gives null. Getters then push one value and return 1, while setters and actions read slot 2
 * onward and return 0. Register must run first, publishing the method table as mtPixelPainter with
 * an __index proxy mtpPixelPainter; SetMtLink then chains that table to mtpMonoBehaviour and
 * creates the global PixelPainter. set_DrawLineHandle keeps a Lua function in the registry and
 * wraps it in a delegate that passes it a flattened table of point coordinates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace LuaInterface
{
    public class LuaPixelPainter
    {
        // obj now is a lightuserdata

        public static readonly Dictionary<Int64, object> objs = (LuaStatic.objs);

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_PaintNum(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            // Funcs.GetObj resolves slot 1, and the as-cast turns anything that is not a
            // PixelPainter into null. That case is reported through LuaStatic.traceback and raised
            // with lua_error, which does not return normally, so the return after it only
            // satisfies the compiler. Every callback here except get_isnil opens with this check.
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // PaintNum is read-only from Lua: Register adds get_PaintNum but no set_PaintNum.
            LuaDLL.lua_pushinteger(L, obj.PaintNum);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_PencilSize(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            LuaDLL.lua_pushinteger(L, obj.PencilSize);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_PencilSize(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // lua_tointeger yields 0 for a value that is not a number, so a missing or nil
            // argument sets PencilSize to 0 instead of raising an error.
            obj.PencilSize = LuaDLL.lua_tointeger(L, 2);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_isActive(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            LuaDLL.lua_pushboolean(L, obj.isActive);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_isActive(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // lua_toboolean follows Lua truthiness: only nil and false give false, so passing 0
            // sets isActive to true.
            obj.isActive = LuaDLL.lua_toboolean(L, 2);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_BG_Color(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // Pushes BG_Color through LuaStatic.addGameObject2Lua under the type name Color; the 1
            // returned counts that single value.
            LuaStatic.addGameObject2Lua(L, obj.BG_Color, "Color");
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_BG_Color(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // nil or an absent argument resets BG_Color to new Color(), with r, g, b and a all 0.
            // Any other value must be a Color, since the explicit cast throws for an object of
            // another type.
            if (!LuaDLL.lua_isnoneornil(L, 2))
                obj.BG_Color = (Color)Funcs.GetObj(L, 2);
            else
                obj.BG_Color = new Color();
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_Pen_Color(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            LuaStatic.addGameObject2Lua(L, obj.Pen_Color, "Color");
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_Pen_Color(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // Same rule as set_BG_Color: nil gives an all-zero Color, and anything else is cast to
            // Color.
            if (!LuaDLL.lua_isnoneornil(L, 2))
                obj.Pen_Color = (Color)Funcs.GetObj(L, 2);
            else
                obj.Pen_Color = new Color();
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_image_width(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            LuaDLL.lua_pushinteger(L, obj.image_width);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_image_width(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // Only the field is assigned in this wrapper; a non-number argument stores 0.
            obj.image_width = LuaDLL.lua_tointeger(L, 2);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_image_height(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            LuaDLL.lua_pushinteger(L, obj.image_height);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_image_height(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // As with image_width, a missing or non-numeric argument stores 0.
            obj.image_height = LuaDLL.lua_tointeger(L, 2);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_YuZhi(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            LuaDLL.lua_pushinteger(L, obj.YuZhi);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_YuZhi(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // YuZhi is passed through as an integer, and the same 0-for-non-number rule applies.
            obj.YuZhi = LuaDLL.lua_tointeger(L, 2);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_MaxPointsCount(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            LuaDLL.lua_pushinteger(L, obj.MaxPointsCount);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_MaxPointsCount(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // MaxPointsCount takes the integer unchanged; negative values are not rejected here.
            obj.MaxPointsCount = LuaDLL.lua_tointeger(L, 2);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int BeginPaint(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // Only slot 1 is read, so extra arguments are ignored, and returning 0 tells Lua
            // nothing was pushed.
            obj.BeginPaint();
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int StopPaint(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // StopPaint, like BeginPaint and Reset, takes no Lua arguments beyond the object.
            obj.StopPaint();
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int Reset(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            obj.Reset();
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int Save(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            string fileName = null;
            // lua_tostring converts a number in slot 2 to its string form, so Save(p, 5) passes
            // "5". The result reaches Save without checks.
            fileName = LuaDLL.lua_tostring(L, 2);
            obj.Save(fileName);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int DrawLine(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // Arguments are taken positionally as x1, y1, x2, y2 from slots 2 to 5. A
            // missing one reads as 0, so DrawLine(p, 10, 20) draws from (10,20) to (0,0).
            int x1 = 0;
            x1 = LuaDLL.lua_tointeger(L, 2);
            int y1 = 0;
            y1 = LuaDLL.lua_tointeger(L, 3);
            int x2 = 0;
            x2 = LuaDLL.lua_tointeger(L, 4);
            int y2 = 0;
            y2 = LuaDLL.lua_tointeger(L, 5);
            // Coordinates go to PixelPainter.DrawLine unchanged; no clamping to image_width or
            // image_height is done here.
            obj.DrawLine(x1, y1, x2, y2);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_isnil(IntPtr L)
        {
            // get_isnil never raises. It keys objs, which is the same dictionary as
            // LuaStatic.objs, by the slot 1 userdata pointer as Int64. It pushes true when there
            // is no entry or the stored object compares equal to null, and false otherwise.
            IntPtr udata = LuaDLL.lua_touserdata(L, 1);
            PixelPainter obj = null;
            object robj = null;
            if (objs.TryGetValue(udata.ToInt64(), out robj))
            {
                // This is a hard cast, not as, so an entry holding some other type throws
                // InvalidCastException rather than reporting nil.
                obj = (PixelPainter)robj;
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

            // Builds the method table. Each pushstdcallcfunction and setfield(-2) pair pops the
            // function into the table, so the table stays on top for the next pair.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.get_PaintNum));
            LuaDLL.lua_setfield(L, -2, "get_PaintNum");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.get_PencilSize));
            LuaDLL.lua_setfield(L, -2, "get_PencilSize");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.set_PencilSize));
            LuaDLL.lua_setfield(L, -2, "set_PencilSize");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.get_isActive));
            LuaDLL.lua_setfield(L, -2, "get_isActive");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.set_isActive));
            LuaDLL.lua_setfield(L, -2, "set_isActive");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.get_BG_Color));
            LuaDLL.lua_setfield(L, -2, "get_BG_Color");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.set_BG_Color));
            LuaDLL.lua_setfield(L, -2, "set_BG_Color");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.get_Pen_Color));
            LuaDLL.lua_setfield(L, -2, "get_Pen_Color");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.set_Pen_Color));
            LuaDLL.lua_setfield(L, -2, "set_Pen_Color");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.get_image_width));
            LuaDLL.lua_setfield(L, -2, "get_image_width");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.set_image_width));
            LuaDLL.lua_setfield(L, -2, "set_image_width");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.get_image_height));
            LuaDLL.lua_setfield(L, -2, "get_image_height");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.set_image_height));
            LuaDLL.lua_setfield(L, -2, "set_image_height");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.get_YuZhi));
            LuaDLL.lua_setfield(L, -2, "get_YuZhi");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.set_YuZhi));
            LuaDLL.lua_setfield(L, -2, "set_YuZhi");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.get_MaxPointsCount));
            LuaDLL.lua_setfield(L, -2, "get_MaxPointsCount");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.set_MaxPointsCount));
            LuaDLL.lua_setfield(L, -2, "set_MaxPointsCount");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.BeginPaint));
            LuaDLL.lua_setfield(L, -2, "BeginPaint");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.StopPaint));
            LuaDLL.lua_setfield(L, -2, "StopPaint");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.Reset));
            LuaDLL.lua_setfield(L, -2, "Reset");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.Save));
            LuaDLL.lua_setfield(L, -2, "Save");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.DrawLine));
            LuaDLL.lua_setfield(L, -2, "DrawLine");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.set_DrawLineHandle));
            LuaDLL.lua_setfield(L, -2, "set_DrawLineHandle");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaPixelPainter.get_isnil));
            LuaDLL.lua_setfield(L, -2, "get_isnil");
            // unbind is the shared LuaStatic.removeGameObjectFrameCache rather than a
            // PixelPainter-specific callback.
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.removeGameObjectFrameCache));
            LuaDLL.lua_setfield(L, -2, "unbind");

            // Duplicating the table lets setglobal consume the copy while the original stays for
            // the proxy built next.
            LuaDLL.lua_pushvalue(L, -1);
            LuaDLL.lua_setglobal(L, "mtPixelPainter");

            // mtpPixelPainter is a new table whose __index is mtPixelPainter, so any table using
            // it as a metatable looks up missing keys in the method table.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_setfield(L, -2, "__index");
            LuaDLL.lua_setglobal(L, "mtpPixelPainter");
            // Pops the method table, leaving the stack as Register found it.
            LuaDLL.lua_pop(L, 1);
        }

        public static void SetMtLink(IntPtr L)
        {
            // Must run after Register, since it reads mtPixelPainter, and it needs the globals
            // mtpMonoBehaviour and createcstable. Making mtpMonoBehaviour the metatable of
            // mtPixelPainter lets names absent from the PixelPainter table resolve through it.
            LuaDLL.lua_getglobal(L, "mtPixelPainter");
            LuaDLL.lua_getglobal(L, "mtpMonoBehaviour");
            LuaDLL.lua_setmetatable(L, -2);
            // This table carries the type name and LuaStatic.GameObjectGC as __gc, and it becomes
            // the global PixelPainter.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstring(L, "PixelPainter");
            LuaDLL.lua_setfield(L, -2, "name");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.GameObjectGC));
            LuaDLL.lua_setfield(L, -2, "__gc");

            // The stack here holds mtPixelPainter, the name table, a new empty table, then
            // createcstable. Each pushvalue(-4) reaches back three slots, so the three pushes copy
            // mtPixelPainter, the name table and the empty table in that order. The pcall then
            // runs createcstable with those three arguments and keeps no results.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_getglobal(L, "createcstable");
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pcall(L, 3, 0, 0);
            // The third table becomes the metatable of the name table, which is then stored as the
            // global PixelPainter. The last pop drops mtPixelPainter so the stack ends balanced.
            LuaDLL.lua_setmetatable(L, -2);
            LuaDLL.lua_setglobal(L, "PixelPainter");
            LuaDLL.lua_pop(L, 1);
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_DrawLineHandle(IntPtr L)
        {
            PixelPainter obj = Funcs.GetObj(L, 1) as PixelPainter;
            if (obj == null)
            { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }
            // Slot 2 must be a Lua function; otherwise an error with a fixed message is raised
            // before anything is stored in the registry.
            if (!LuaDLL.lua_isfunction(L, 2))
            { LuaDLL.lua_pushstring(L, "set_DrawLineHandle: #2 param must be function"); LuaDLL.lua_error(L); return 0; }
            // luaL_ref pops the value it stores, so the function is copied first. The returned
            // integer key keeps the function reachable in the registry, so it is not collected
            // while the delegate holds the key.
            LuaDLL.lua_pushvalue(L, 2);
            int callbackRef = LuaDLL.luaL_ref(L, LuaIndexes.LUA_REGISTRYINDEX);
            PixelPainter.DrawLineHandler callback = new PixelPainter.DrawLineHandler((result) =>
            {
                if(wLua.L == null)
                {
                    return;
                }
                // Pushes go to the L captured when the handler was set, starting with the stored
                // function fetched back by its ref.
                LuaDLL.lua_rawgeti(L, LuaIndexes.LUA_REGISTRYINDEX, callbackRef);

                LuaDLL.lua_newtable(L);
                // Points are flattened into one 1-based array: for index i+1, an even i stores x
                // and an odd i stores y of point i/2. Points (3,4) and (7,8) run i from 0 to 3 and
                // give {3, 4, 7, 8}, and an empty result gives an empty table.
                for (int i = 0; i < result.Count * 2; ++i)
                {
                    LuaDLL.lua_pushnumber(L, i + 1);
                    int position = i / 2;
                    if (i % 2 == 0)
                        LuaDLL.lua_pushnumber(L, result[position].x);
                    else
                        LuaDLL.lua_pushnumber(L, result[position].y);
                    // With the key and value pushed above the table, -3 addresses the table, and
                    // settable pops both.
                    LuaDLL.lua_settable(L, -3);
                }

                // Call is given an argument count of 1, matching the single table pushed above the
                // function.
                wLua.L.Call(1);
            });

            obj.SetDrawLineHandler(callback);
            return 0;
        }
    }
}
