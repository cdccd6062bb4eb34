/*
 * Binds System.IO.StreamWriter to Lua the same way as the reader bindings. Each callback takes the
 * writer from stack slot 1, calls one .NET member with arguments converted from slots 2 and up,
 * and returns the count of values it pushed. The Write overloads become four separately named
 * entries, Write through Write_4, because a Lua table key holds only one function. Register
 * publishes the method table as mtStreamWriter and a proxy mtpStreamWriter that indexes it.
 * SetMtLink, which needs both, chains the method table under mtpTextWriter and builds the global
 * StreamWriter through createcstable.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
namespace LuaInterface
{
    public class LuaStreamWriter
    {
        /// <summary>
        /// Holds the same dictionary instance as LuaStatic.objs; readonly fixes only the reference.
        /// </summary>
        public static readonly Dictionary<long, object> objs = LuaStatic.objs;
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_AutoFlush(IntPtr L)
        {
            // Slot 1 must be a StreamWriter; otherwise the as-cast yields null and a Lua error
            // with a traceback is raised instead.
            System.IO.StreamWriter obj = Funcs.GetObj(L, 1) as System.IO.StreamWriter; if(obj == null) {LuaStatic.traceback(L, "nullobj call");LuaDLL.lua_error(L); return 1;}
            // AutoFlush is false on a new StreamWriter, so text stays buffered until Flush or
            // Close.
            LuaDLL.lua_pushboolean(L, obj.AutoFlush);
            return 1;
        }
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int set_AutoFlush(IntPtr L)
        {
            System.IO.StreamWriter obj = Funcs.GetObj(L, 1) as System.IO.StreamWriter; if(obj == null) {LuaStatic.traceback(L, "nullobj call");LuaDLL.lua_error(L); return 1;}
            // lua_toboolean treats only nil and false as false; any other value, including 0,
            // turns AutoFlush on, which flushes after every Write.
            obj.AutoFlush = LuaDLL.lua_toboolean(L, 2);
            return 0;
        }
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_BaseStream(IntPtr L)
        {
            System.IO.StreamWriter obj = Funcs.GetObj(L, 1) as System.IO.StreamWriter; if(obj == null) {LuaStatic.traceback(L, "nullobj call");LuaDLL.lua_error(L); return 1;}
            // A null stream is pushed with an empty type name so Lua still gets the one promised
            // value.
            if (obj.BaseStream == null)
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            else
            {
                LuaStatic.addGameObject2Lua(L, obj.BaseStream, "Stream");
            }
            return 1;
        }
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_Encoding(IntPtr L)
        {
            System.IO.StreamWriter obj = Funcs.GetObj(L, 1) as System.IO.StreamWriter; if(obj == null) {LuaStatic.traceback(L, "nullobj call");LuaDLL.lua_error(L); return 1;}
            // Pushed under the base type name Encoding; writers built by the StreamWriter callback
            // below use UTF-8 without a byte order mark.
            if (obj.Encoding == null)
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            else
            {
                LuaStatic.addGameObject2Lua(L, obj.Encoding, "Encoding");
            }
            return 1;
        }
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int Flush(IntPtr L)
        {
            System.IO.StreamWriter obj = Funcs.GetObj(L, 1) as System.IO.StreamWriter; if(obj == null) {LuaStatic.traceback(L, "nullobj call");LuaDLL.lua_error(L); return 1;}
            // Writes buffered characters through to BaseStream and flushes that stream.
            obj.Flush();
            return 0;
        }
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int Write(IntPtr L)
        {
            System.IO.StreamWriter obj = Funcs.GetObj(L, 1) as System.IO.StreamWriter; if(obj == null) {LuaStatic.traceback(L, "nullobj call");LuaDLL.lua_error(L); return 1;}
            Char [] array = null ;
            List<Char> arrayRet = new List<Char>();
            // Builds a char array from the Lua table at slot 2, one element per 1-based key up to
            // the length Lua reports.
            int arrayLength = LuaDLL.lua_objlen(L, 2);
            Char tempArrayRet;
            for (int refIndex = 0; refIndex < arrayLength; refIndex++)
            {
                tempArrayRet = '\0';
                LuaDLL.lua_pushinteger(L, refIndex + 1);
                LuaDLL.lua_gettable(L, 2);
                // Nil holes become '\0'; other entries must unbox as Char or the cast throws
                // InvalidCastException.
                if (!LuaDLL.lua_isnoneornil(L,-1))
                    tempArrayRet = (System.Char)Funcs.GetObj(L, -1);
                else
                    tempArrayRet = '\0';
                LuaDLL.lua_pop(L, 1);
                arrayRet.Add(tempArrayRet);
            }
            array = arrayRet.ToArray();
            int index = 0;
            index = LuaDLL.lua_tointeger(L, 3);
            int count = 0;
            // Missing index or count become 0, and the table needs at least index + count entries
            // or Write throws ArgumentException; for example, a 4-entry table with index 1 and
            // count 2 writes its second and third characters.
            count = LuaDLL.lua_tointeger(L, 4);
            obj.Write(array, index, count);
            // Nothing is copied back to the table, because Write only reads the array.
            return 0;
        }
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int Write_2(IntPtr L)
        {
            System.IO.StreamWriter obj = Funcs.GetObj(L, 1) as System.IO.StreamWriter; if(obj == null) {LuaStatic.traceback(L, "nullobj call");LuaDLL.lua_error(L); return 1;}
            Char value = '\0';
            // A nil or absent argument writes a '\0' character instead of failing.
            if (!LuaDLL.lua_isnoneornil(L, 2))
                value = (System.Char)Funcs.GetObj(L, 2);
            else
                value = '\0';
            obj.Write(value);
            return 0;
        }
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int Write_3(IntPtr L)
        {
            System.IO.StreamWriter obj = Funcs.GetObj(L, 1) as System.IO.StreamWriter; if(obj == null) {LuaStatic.traceback(L, "nullobj call");LuaDLL.lua_error(L); return 1;}
            Char [] buffer = null ;
            List<Char> arrayRet = new List<Char>();
            int count = LuaDLL.lua_objlen(L, 2);
            Char tempArrayRet;
            for (int refIndex = 0; refIndex < count; refIndex++)
            {
                tempArrayRet = '\0';
                LuaDLL.lua_pushinteger(L, refIndex + 1);
                // Index -2 is the slot just below the pushed key, which is the topmost argument;
                // it is the char table when the call passes exactly the writer and the table, and
                // the push and pop keep it fixed across iterations.
                LuaDLL.lua_gettable(L, -2);
                if (!LuaDLL.lua_isnoneornil(L,-1))
                    tempArrayRet = (System.Char)Funcs.GetObj(L, -1);
                else
                    tempArrayRet = '\0';
                LuaDLL.lua_pop(L, 1);
                arrayRet.Add(tempArrayRet);
            }
            buffer = arrayRet.ToArray();
            // Writes the whole array, so the table length Lua reports sets how many characters go
            // out.
            obj.Write(buffer);
            return 0;
        }
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int Write_4(IntPtr L)
        {
            System.IO.StreamWriter obj = Funcs.GetObj(L, 1) as System.IO.StreamWriter; if(obj == null) {LuaStatic.traceback(L, "nullobj call");LuaDLL.lua_error(L); return 1;}
            string value = null;
            // lua_tostring also accepts a number, converting it to its Lua string form before it
            // is written.
            value = LuaDLL.lua_tostring(L, 2);
            obj.Write(value);
            return 0;
        }
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int Close(IntPtr L)
        {
            System.IO.StreamWriter obj = Funcs.GetObj(L, 1) as System.IO.StreamWriter; if(obj == null) {LuaStatic.traceback(L, "nullobj call");LuaDLL.lua_error(L); return 1;}
            // Close flushes remaining buffered text and closes the wrapped stream; later calls on
            // this writer throw ObjectDisposedException.
            obj.Close();
            return 0;
        }
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int StreamWriter(IntPtr L)
        {
            System.IO.Stream stream = null;
            // A nil or absent argument leaves stream null, which the StreamWriter constructor
            // rejects with ArgumentNullException.
            if (!LuaDLL.lua_isnoneornil(L, 1))
                stream = (System.IO.Stream)Funcs.GetObj(L, 1);
            else
                stream = null;
            // Uses UTF-8 without a byte order mark and the default buffer size.
            System.IO.StreamWriter retVar = new System.IO.StreamWriter(stream);
            LuaStatic.addGameObject2Lua(L, retVar, "StreamWriter");
            return 1;
        }
        public static void Register(IntPtr L)
        {
            // Builds the method table; each push and setfield pair stores one callback under its
            // Lua name, with the Write overloads numbered in the order shown.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstdcallcfunction(L, get_AutoFlush);
            LuaDLL.lua_setfield(L, -2, "get_AutoFlush");
            LuaDLL.lua_pushstdcallcfunction(L, set_AutoFlush);
            LuaDLL.lua_setfield(L, -2, "set_AutoFlush");
            LuaDLL.lua_pushstdcallcfunction(L, get_BaseStream);
            LuaDLL.lua_setfield(L, -2, "get_BaseStream");
            LuaDLL.lua_pushstdcallcfunction(L, get_Encoding);
            LuaDLL.lua_setfield(L, -2, "get_Encoding");
            LuaDLL.lua_pushstdcallcfunction(L, Flush);
            LuaDLL.lua_setfield(L, -2, "Flush");
            LuaDLL.lua_pushstdcallcfunction(L, Write);
            LuaDLL.lua_setfield(L, -2, "Write");
            LuaDLL.lua_pushstdcallcfunction(L, Write_2);
            LuaDLL.lua_setfield(L, -2, "Write_2");
            LuaDLL.lua_pushstdcallcfunction(L, Write_3);
            LuaDLL.lua_setfield(L, -2, "Write_3");
            LuaDLL.lua_pushstdcallcfunction(L, Write_4);
            LuaDLL.lua_setfield(L, -2, "Write_4");
            LuaDLL.lua_pushstdcallcfunction(L, Close);
            LuaDLL.lua_setfield(L, -2, "Close");
            LuaDLL.lua_pushstdcallcfunction(L, StreamWriter);
            LuaDLL.lua_setfield(L, -2, "StreamWriter");
            // unbind maps to LuaStatic.removeGameObjectFrameCache rather than to a writer member.
            LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.removeGameObjectFrameCache);
            LuaDLL.lua_setfield(L, -2, "unbind");

            // setglobal consumes the copy, leaving the method table on the stack for the proxy.
            LuaDLL.lua_pushvalue(L, -1);
            LuaDLL.lua_setglobal(L, "mtStreamWriter");

            // The proxy's __index is the method table, so values using mtpStreamWriter as their
            // metatable find these callbacks.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_setfield(L, -2, "__index");
            LuaDLL.lua_setglobal(L, "mtpStreamWriter");

            // Pops the method table, leaving the stack balanced.
            LuaDLL.lua_pop(L, 1);
        }
        public static void SetMtLink(IntPtr L)
        {
            // Needs Register to have run; mtpTextWriter becomes the method table's metatable, so
            // keys missing here resolve through it.
            LuaDLL.lua_getglobal(L, "mtStreamWriter");
            LuaDLL.lua_getglobal(L, "mtpTextWriter");
            LuaDLL.lua_setmetatable(L, -2);
            // Builds the type table carrying the name StreamWriter and LuaStatic.GameObjectGC as
            // __gc.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstring(L, "StreamWriter");
            LuaDLL.lua_setfield(L, -2, "name");
            LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.GameObjectGC);
            LuaDLL.lua_setfield(L, -2, "__gc");
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_getglobal(L, "createcstable");
            // The three pushes at -4 copy, in turn, the method table, the type table and the empty
            // table as createcstable's arguments.
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pushvalue(L, -4);
            // pcall removes the function and its arguments and keeps no results.
            LuaDLL.lua_pcall(L, 3, 0, 0);
            // The empty table, after createcstable has had it, becomes the type table's metatable.
            LuaDLL.lua_setmetatable(L, -2);
            // Publishes the type table as the global StreamWriter; the pop that follows removes
            // the method table.
            LuaDLL.lua_setglobal(L, "StreamWriter");
            LuaDLL.lua_pop(L, 1);
        }
    }
}
