/*
 * Exposes part of System.Convert to Lua scripts as C functions. Each function reads its arguments
 * from fixed slots of the Lua state L, calls the matching Convert overload and pushes exactly one
 * result. Byte input can be a ByteArray userdata or a Lua string, and byte output is wrapped in a
 * new ByteArray before being handed to LuaStatic.addGameObject2Lua. Overloads with other parameter
 * lists get numbered names such as ToBase64String_2, so a script picks the overload by name.
 * Register must run before SetMtLink, because SetMtLink reads the mtConvert global that Register
 * creates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LuaInterface
{
    public class LuaConvert
    {
        /// <summary>
        /// Holds the reference LuaStatic.objs had when this class was initialized, so both names
        /// reach one dictionary instance.
        /// </summary>
        public static readonly Dictionary<long, object> objs = LuaStatic.objs;
        #region
        /// <summary>
        /// Expects a table of characters at slot 1, a start offset at slot 2 and a character count
        /// at slot 3. The table is read as a sequence from index 1 to its length, so {Q,U,J,D}
        /// becomes a four-char array.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int FromBase64CharArray(IntPtr L)
        {
            char[] arg1 = null;
            List<char> list1 = new List<char>();
            // A table with no sequence part gives a count of 0, and the loop then builds an empty
            // array.
            int count = LuaDLL.lua_objlen(L,1);
            for (int i = 0; i < count; i++)
            {
                char v1 = (char)0;
                // Pushing the index and calling gettable replaces the key with the element at the
                // top of the stack, and the pop below removes it again. This keeps slots 1 to 3
                // where the later reads expect them.
                LuaDLL.lua_pushinteger(L,i + 1);
                LuaDLL.lua_gettable(L,1);
                if (!LuaDLL.lua_isnoneornil(L,-1))
                {
                    // The cast unboxes, so it works only when GetObj returns a boxed char.
                    v1 = (char)Funcs.GetObj(L,-1);
                }
                else
                {
                    // Holes and nil entries become char 0 rather than being skipped, so the array
                    // keeps the table's length.
                    v1 = (char)0;
                }
                LuaDLL.lua_pop(L,1);
                list1.Add(v1);
            }
            arg1 = list1.ToArray();
            int arg2 = 0;
            arg2 = LuaDLL.lua_tointeger(L,2);
            int arg3 = 0;
            arg3 = LuaDLL.lua_tointeger(L,3);
            // Convert throws if offset plus count runs past the array or the text is not valid
            // base64. For example, "QUJD" with offset 0 and count 4 decodes to the bytes 65, 66,
            // 67.
            byte[] ret = Convert.FromBase64CharArray(arg1,arg2,arg3);
            if (ret != null)
            {
                ByteArray arr = new ByteArray(ret);
                LuaStatic.addGameObject2Lua(L,arr,"ByteArray");
            }
            else
                LuaStatic.addGameObject2Lua(L,null,string.Empty);
            // One value, a ByteArray object or the null entry, is left on the stack on either
            // branch.
            return 1;
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int FromBase64String(IntPtr L)
        {
            string arg1 = null;
            arg1 = LuaDLL.lua_tostring(L,1);
            // For example, "QUJD" decodes to three bytes, 65, 66 and 67.
            byte[] ret = Convert.FromBase64String(arg1);
            if (ret != null)
            {
                ByteArray arr = new ByteArray(ret);
                LuaStatic.addGameObject2Lua(L,arr,"ByteArray");
            }
            else
                LuaStatic.addGameObject2Lua(L,null,string.Empty);
            return 1;
        }
        /// <summary>
        /// Pushes the TypeCode as a plain integer, so scripts compare against numbers. A boxed int
        /// gives 9 (Int32), and nil passes null to Convert, which reports TypeCode.Empty, that is
        /// 0.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetTypeCode(IntPtr L)
        {
            object arg1 = null;
            if (!LuaDLL.lua_isnoneornil(L,1))
            {
                arg1 = Funcs.GetObj(L,1);
            }
            else
            {
                arg1 = null;
            }
            TypeCode ret = Convert.GetTypeCode(arg1);
            LuaDLL.lua_pushinteger(L,(int)ret);
            return 1;
        }
        /// <summary>
        /// Expects input bytes at slot 1, an input offset at 2, a byte count at 3, an output table
        /// at 4 and an output offset at 5.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ToBase64CharArray(IntPtr L)
        {
            byte[] arg1 = null;
            ByteArray arr = null;
            // The userdata check comes first and its cast is unconditional, so any userdata that
            // is not a ByteArray raises an InvalidCastException.
            if (LuaDLL.lua_isuserdata(L,1))
            {
                arr = (ByteArray)Funcs.GetObj(L,1);
                arg1 = arr.bytes;
            }
            else if (LuaDLL.lua_isstring(L,1))
            {
                arg1 = LuaDLL.lua_tolstring(L,1);
            }
            else
            {
                // Any other value passes null, and Convert then throws ArgumentNullException.
                arg1 = null;
            }
            int arg2 = 0;
            arg2 = LuaDLL.lua_tointeger(L,2);
            int arg3 = 0;
            arg3 = LuaDLL.lua_tointeger(L,3);
            char[] arg4 = null;
            List<char> list1 = new List<char>();
            // The output table is copied into a new C# array; the characters Convert writes there
            // are copied back into the script's table, and the count written is returned.
            int count = LuaDLL.lua_objlen(L,4);
            for (int i = 0; i < count; i++)
            {
                char v1 = (char)0;
                LuaDLL.lua_pushinteger(L,i + 1);
                LuaDLL.lua_gettable(L,4);
                if (!LuaDLL.lua_isnoneornil(L,-1))
                {
                    v1 = (char)Funcs.GetObj(L,-1);
                }
                else
                {
                    v1 = (char)0;
                }
                LuaDLL.lua_pop(L,1);
                list1.Add(v1);
            }
            arg4 = list1.ToArray();
            int arg5 = 0;
            // Convert starts writing encoded characters at this index of the output array, so the
            // table must already be long enough to hold them.
            arg5 = LuaDLL.lua_tointeger(L,5);
            // The result is the number of characters written. For example, 3 input bytes give 4
            // characters.
            int ret = Convert.ToBase64CharArray(arg1,arg2,arg3,arg4,arg5);
            Funcs.SetArray(L,4,arg4,arg5,ret);
            LuaDLL.lua_pushinteger(L,ret);
            return 1;
        }
        /// <summary>
        /// Same slots as ToBase64CharArray, plus a formatting option at slot 6.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ToBase64CharArray_2(IntPtr L)
        {
            byte[] arg1 = null;
            ByteArray arr = null;
            if (LuaDLL.lua_isuserdata(L,1))
            {
                arr = (ByteArray)Funcs.GetObj(L,1);
                arg1 = arr.bytes;
            }
            else if (LuaDLL.lua_isstring(L,1))
            {
                arg1 = LuaDLL.lua_tolstring(L,1);
            }
            else
            {
                arg1 = null;
            }
            int arg2 = 0;
            arg2 = LuaDLL.lua_tointeger(L,2);
            int arg3 = 0;
            arg3 = LuaDLL.lua_tointeger(L,3);
            char[] arg4 = null;
            List<char> list1 = new List<char>();
            int count = LuaDLL.lua_objlen(L,4);
            for (int i = 0; i < count; i++)
            {
                char v1 = (char)0;
                LuaDLL.lua_pushinteger(L,i + 1);
                LuaDLL.lua_gettable(L,4);
                if (!LuaDLL.lua_isnoneornil(L,-1))
                {
                    v1 = (char)Funcs.GetObj(L,-1);
                }
                else
                {
                    v1 = (char)0;
                }
                LuaDLL.lua_pop(L,1);
                list1.Add(v1);
            }
            arg4 = list1.ToArray();
            int arg5 = 0;
            arg5 = LuaDLL.lua_tointeger(L,5);
            Base64FormattingOptions arg6 = Base64FormattingOptions.None;
            // The option is read as a number: 0 is None and 1 is InsertLineBreaks, which breaks
            // the output every 76 characters.
            arg6 = (Base64FormattingOptions)LuaDLL.lua_tointeger(L,6);
            int ret = Convert.ToBase64CharArray(arg1,arg2,arg3,arg4,arg5,arg6);
            Funcs.SetArray(L,4,arg4,arg5,ret);
            LuaDLL.lua_pushinteger(L,ret);
            return 1;
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ToBase64String(IntPtr L)
        {
            byte[] arg1 = null;
            ByteArray arr = null;
            if (LuaDLL.lua_isuserdata(L,1))
            {
                arr = (ByteArray)Funcs.GetObj(L,1);
                arg1 = arr.bytes;
            }
            else if (LuaDLL.lua_isstring(L,1))
            {
                arg1 = LuaDLL.lua_tolstring(L,1);
            }
            else
            {
                arg1 = null;
            }
            // For example, the bytes 65, 66, 67 (the string "ABC") encode to "QUJD".
            string ret = Convert.ToBase64String(arg1);
            LuaDLL.lua_pushstring(L,ret);
            return 1;
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ToBase64String_2(IntPtr L)
        {
            byte[] arg1 = null;
            ByteArray arr = null;
            if (LuaDLL.lua_isuserdata(L,1))
            {
                arr = (ByteArray)Funcs.GetObj(L,1);
                arg1 = arr.bytes;
            }
            else if (LuaDLL.lua_isstring(L,1))
            {
                arg1 = LuaDLL.lua_tolstring(L,1);
            }
            else
            {
                arg1 = null;
            }
            Base64FormattingOptions arg2 = Base64FormattingOptions.None;
            arg2 = (Base64FormattingOptions)LuaDLL.lua_tointeger(L,2);
            string ret = Convert.ToBase64String(arg1,arg2);
            LuaDLL.lua_pushstring(L,ret);
            return 1;
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ToBase64String_3(IntPtr L)
        {
            byte[] arg1 = null;
            ByteArray arr = null;
            if (LuaDLL.lua_isuserdata(L,1))
            {
                arr = (ByteArray)Funcs.GetObj(L,1);
                arg1 = arr.bytes;
            }
            else if (LuaDLL.lua_isstring(L,1))
            {
                arg1 = LuaDLL.lua_tolstring(L,1);
            }
            else
            {
                arg1 = null;
            }
            int arg2 = 0;
            // Only the byte range from offset arg2 of length arg3 is encoded. For example, "ABCD"
            // with offset 1 and length 2 encodes "BC" to "QkM=".
            arg2 = LuaDLL.lua_tointeger(L,2);
            int arg3 = 0;
            arg3 = LuaDLL.lua_tointeger(L,3);
            string ret = Convert.ToBase64String(arg1,arg2,arg3);
            LuaDLL.lua_pushstring(L,ret);
            return 1;
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ToBase64String_4(IntPtr L)
        {
            byte[] arg1 = null;
            ByteArray arr = null;
            if (LuaDLL.lua_isuserdata(L,1))
            {
                arr = (ByteArray)Funcs.GetObj(L,1);
                arg1 = arr.bytes;
            }
            else if (LuaDLL.lua_isstring(L,1))
            {
                arg1 = LuaDLL.lua_tolstring(L,1);
            }
            else
            {
                arg1 = null;
            }
            int arg2 = 0;
            arg2 = LuaDLL.lua_tointeger(L,2);
            int arg3 = 0;
            arg3 = LuaDLL.lua_tointeger(L,3);
            Base64FormattingOptions arg4 = Base64FormattingOptions.None;
            // Combines the range form with the numeric formatting option described for
            // ToBase64CharArray_2.
            arg4 = (Base64FormattingOptions)LuaDLL.lua_tointeger(L,4);
            string ret = Convert.ToBase64String(arg1,arg2,arg3,arg4);
            LuaDLL.lua_pushstring(L,ret);
            return 1;
        }
        public static void Register(IntPtr L)
        {
            // Builds the method table. Each setfield with index -2 pops the function just pushed,
            // so the table stays on top for the next one.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(LuaConvert.FromBase64CharArray));
            LuaDLL.lua_setfield(L,-2,"FromBase64CharArray");
            LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(LuaConvert.FromBase64String));
            LuaDLL.lua_setfield(L,-2,"FromBase64String");
            LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(LuaConvert.GetTypeCode));
            LuaDLL.lua_setfield(L,-2,"GetTypeCode");
            LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(LuaConvert.ToBase64CharArray));
            LuaDLL.lua_setfield(L,-2,"ToBase64CharArray");
            LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(LuaConvert.ToBase64CharArray_2));
            LuaDLL.lua_setfield(L,-2,"ToBase64CharArray_2");
            LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(LuaConvert.ToBase64String));
            LuaDLL.lua_setfield(L,-2,"ToBase64String");
            LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(LuaConvert.ToBase64String_2));
            LuaDLL.lua_setfield(L,-2,"ToBase64String_2");
            LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(LuaConvert.ToBase64String_3));
            LuaDLL.lua_setfield(L,-2,"ToBase64String_3");
            LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(LuaConvert.ToBase64String_4));
            LuaDLL.lua_setfield(L,-2,"ToBase64String_4");
            // The unbind entry maps to LuaStatic.removeGameObjectFrameCache rather than to a
            // Convert member.
            LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(LuaStatic.removeGameObjectFrameCache));
            LuaDLL.lua_setfield(L,-2,"unbind");
            // Duplicating the table lets setglobal consume the copy while the original stays for
            // the next step.
            LuaDLL.lua_pushvalue(L,-1);
            LuaDLL.lua_setglobal(L,"mtConvert");
            // mtpConvert is a new table whose __index points at the method table, so lookups on
            // anything using it as a metatable fall through to these functions.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushvalue(L,-2);
            LuaDLL.lua_setfield(L,-2,"__index");
            LuaDLL.lua_setglobal(L,"mtpConvert");
            // Removes the original method table, leaving the stack as Register found it.
            LuaDLL.lua_pop(L,1);
        }
        /// <summary>
        /// Reads mtConvert, so Register must already have run.
        /// </summary>
        public static void SetMtLink(IntPtr L)
        {
            LuaDLL.lua_getglobal(L,"mtConvert");
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstring(L,"Convert");
            LuaDLL.lua_setfield(L,-2,"name");
            LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(LuaStatic.GameObjectGC));
            LuaDLL.lua_setfield(L,-2,"__gc");
            // The stack now holds mtConvert, the table with name and __gc, and a new empty table,
            // in that order.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_getglobal(L,"createcstable");
            // Each pushvalue of -4 reaches one table further down as the stack grows.
            // createcstable therefore receives mtConvert, the name/__gc table and the empty table,
            // in that order.
            LuaDLL.lua_pushvalue(L,-4);
            LuaDLL.lua_pushvalue(L,-4);
            LuaDLL.lua_pushvalue(L,-4);
            // pcall removes the function and its three arguments, which leaves the three tables in
            // place.
            LuaDLL.lua_pcall(L,3,0,0);
            // Pops the last table and makes it the metatable of the name/__gc table. The global
            // Convert then holds that name/__gc table.
            LuaDLL.lua_setmetatable(L,-2);
            LuaDLL.lua_setglobal(L,"Convert");
            // Removes mtConvert, the last value this method pushed.
            LuaDLL.lua_pop(L,1);
        }
        #endregion
    }
}
