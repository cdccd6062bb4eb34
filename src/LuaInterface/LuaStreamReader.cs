/*
 * Exposes System.IO.StreamReader to Lua as a set of C callbacks. Each callback takes the Lua state
 * and finds the reader in stack slot 1 through Funcs.GetObj. It then calls the matching .NET
 * member, pushes the result and returns how many values it left for Lua. Register gathers the
 * callbacks into a method table published as the global mtStreamReader, plus a proxy
 * mtpStreamReader whose __index points at it. SetMtLink must run afterwards, because it reads
 * mtStreamReader back, chains it under mtpTextReader and publishes the global StreamReader type
 * table built by createcstable.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
namespace LuaInterface
{
    public class LuaStreamReader
    {
        /// <summary>
        /// Holds the same dictionary instance as LuaStatic.objs; readonly fixes the reference, not
        /// the dictionary's contents.
        /// </summary>
        public static readonly Dictionary<long, object> objs = LuaStatic.objs;
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_BaseStream(IntPtr L)
        {
            // Slot 1 is the self object; nil or any non-StreamReader makes the as-cast yield null,
            // and the call then raises a Lua error with a traceback instead of running the member.
            System.IO.StreamReader obj = Funcs.GetObj(L, 1) as System.IO.StreamReader; if(obj == null) {LuaStatic.traceback(L, "nullobj call");LuaDLL.lua_error(L); return 1;}
            // A null property is still pushed through addGameObject2Lua with an empty type name,
            // so Lua always receives exactly one value, matching the return of 1.
            if (obj.BaseStream == null)
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            else
            {
                // Pushed under the type name Stream rather than the runtime type of BaseStream.
                LuaStatic.addGameObject2Lua(L, obj.BaseStream, "Stream");
            }
            return 1;
        }
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_CurrentEncoding(IntPtr L)
        {
            System.IO.StreamReader obj = Funcs.GetObj(L, 1) as System.IO.StreamReader; if(obj == null) {LuaStatic.traceback(L, "nullobj call");LuaDLL.lua_error(L); return 1;}
            if (obj.CurrentEncoding == null)
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            else
            {
                // Pushed under the base type name Encoding; CurrentEncoding can change after the
                // first read if the reader detects a byte order mark.
                LuaStatic.addGameObject2Lua(L, obj.CurrentEncoding, "Encoding");
            }
            return 1;
        }
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_EndOfStream(IntPtr L)
        {
            System.IO.StreamReader obj = Funcs.GetObj(L, 1) as System.IO.StreamReader; if(obj == null) {LuaStatic.traceback(L, "nullobj call");LuaDLL.lua_error(L); return 1;}
            // EndOfStream may fill the buffer from the stream to answer, so it can block on a slow
            // stream.
            LuaDLL.lua_pushboolean(L, obj.EndOfStream);
            return 1;
        }
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int Close(IntPtr L)
        {
            System.IO.StreamReader obj = Funcs.GetObj(L, 1) as System.IO.StreamReader; if(obj == null) {LuaStatic.traceback(L, "nullobj call");LuaDLL.lua_error(L); return 1;}
            obj.Close();
            // Returns 0 because nothing is pushed; closing this reader also closes the stream it
            // wraps.
            return 0;
        }
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int DiscardBufferedData(IntPtr L)
        {
            System.IO.StreamReader obj = Funcs.GetObj(L, 1) as System.IO.StreamReader; if(obj == null) {LuaStatic.traceback(L, "nullobj call");LuaDLL.lua_error(L); return 1;}
            // Drops buffered characters so the next read starts from the stream's current
            // position, which matters after seeking BaseStream.
            obj.DiscardBufferedData();
            return 0;
        }
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int Peek(IntPtr L)
        {
            System.IO.StreamReader obj = Funcs.GetObj(L, 1) as System.IO.StreamReader; if(obj == null) {LuaStatic.traceback(L, "nullobj call");LuaDLL.lua_error(L); return 1;}
            int retVal;
            // Peek returns the next character code without consuming it, or -1 when none is
            // available; Lua gets the raw integer, not a character.
            retVal = obj.Peek();
            LuaDLL.lua_pushinteger(L, retVal);
            return 1;
        }
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int Read(IntPtr L)
        {
            System.IO.StreamReader obj = Funcs.GetObj(L, 1) as System.IO.StreamReader; if(obj == null) {LuaStatic.traceback(L, "nullobj call");LuaDLL.lua_error(L); return 1;}
            int retVal;
            // Consumes one character; -1 marks end of stream, so a Lua loop has to test for it.
            retVal = obj.Read();
            LuaDLL.lua_pushinteger(L, retVal);
            return 1;
        }
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int Read_2(IntPtr L)
        {
            System.IO.StreamReader obj = Funcs.GetObj(L, 1) as System.IO.StreamReader; if(obj == null) {LuaStatic.traceback(L, "nullobj call");LuaDLL.lua_error(L); return 1;}
            Char [] array = null ;
            List<Char> arrayRet = new List<Char>();
            // The Lua table at slot 2 is copied into a char array of the same length using 1-based
            // keys; that length is the buffer size, so the table must already hold at least index
            // + count entries or Read throws ArgumentException.
            int arrayLength = LuaDLL.lua_objlen(L, 2);
            Char tempArrayRet;
            for (int refIndex = 0; refIndex < arrayLength; refIndex++)
            {
                tempArrayRet = '\0';
                LuaDLL.lua_pushinteger(L, refIndex + 1);
                LuaDLL.lua_gettable(L, 2);
                // Nil holes become '\0'; other entries must come back from Funcs.GetObj as a boxed
                // Char, or the unboxing cast throws InvalidCastException.
                if (!LuaDLL.lua_isnoneornil(L,-1))
                    tempArrayRet = (System.Char)Funcs.GetObj(L, -1);
                else
                    tempArrayRet = '\0';
                // Pops the fetched value so slot 2 and the stack depth stay the same for the next
                // key.
                LuaDLL.lua_pop(L, 1);
                arrayRet.Add(tempArrayRet);
            }
            array = arrayRet.ToArray();
            int index = 0;
            // lua_tointeger yields 0 for a missing or non-numeric argument, so omitting index and
            // count reads nothing.
            index = LuaDLL.lua_tointeger(L, 3);
            int count = 0;
            count = LuaDLL.lua_tointeger(L, 4);
            int retVal;
            retVal = obj.Read(array, index, count);
            // Only the retVal characters read from index on are copied back into the same Lua
            // table; for example, with a 5-entry table, index 1 and count 3 that reads 3
            // characters, array slots 1 to 3 are written back and the rest stay as they were.
            Funcs.SetArray(L, 2, array, index, retVal);
            // The count actually read, 0 at end of stream, is the single return value.
            LuaDLL.lua_pushinteger(L, retVal);
            return 1;
        }
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int ReadLine(IntPtr L)
        {
            System.IO.StreamReader obj = Funcs.GetObj(L, 1) as System.IO.StreamReader; if(obj == null) {LuaStatic.traceback(L, "nullobj call");LuaDLL.lua_error(L); return 1;}
            string retVal;
            // ReadLine strips the line terminator and returns null once the stream is exhausted.
            retVal = obj.ReadLine();
            LuaDLL.lua_pushstring(L, retVal);
            return 1;
        }
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int ReadToEnd(IntPtr L)
        {
            System.IO.StreamReader obj = Funcs.GetObj(L, 1) as System.IO.StreamReader; if(obj == null) {LuaStatic.traceback(L, "nullobj call");LuaDLL.lua_error(L); return 1;}
            string retVal;
            // Reads everything from the current position, including characters already in the
            // buffer.
            retVal = obj.ReadToEnd();
            LuaDLL.lua_pushstring(L, retVal);
            return 1;
        }
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int StreamReader(IntPtr L)
        {
            System.IO.Stream stream = null;
            // A nil or absent argument leaves stream null, which the StreamReader constructor
            // rejects with ArgumentNullException; a non-Stream object makes the cast throw
            // InvalidCastException.
            if (!LuaDLL.lua_isnoneornil(L, 1))
                stream = (System.IO.Stream)Funcs.GetObj(L, 1);
            else
                stream = null;
            // Uses default encoding detection: UTF-8 unless a byte order mark indicates otherwise.
            System.IO.StreamReader retVar = new System.IO.StreamReader(stream);
            LuaStatic.addGameObject2Lua(L, retVar, "StreamReader");
            return 1;
        }
        public static void Register(IntPtr L)
        {
            // Builds the method table on the stack; each push and setfield pair stores one
            // callback under the name Lua uses, so Read_2 is the Lua name of the four-argument
            // Read overload.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstdcallcfunction(L, get_BaseStream);
            LuaDLL.lua_setfield(L, -2, "get_BaseStream");
            LuaDLL.lua_pushstdcallcfunction(L, get_CurrentEncoding);
            LuaDLL.lua_setfield(L, -2, "get_CurrentEncoding");
            LuaDLL.lua_pushstdcallcfunction(L, get_EndOfStream);
            LuaDLL.lua_setfield(L, -2, "get_EndOfStream");
            LuaDLL.lua_pushstdcallcfunction(L, Close);
            LuaDLL.lua_setfield(L, -2, "Close");
            LuaDLL.lua_pushstdcallcfunction(L, DiscardBufferedData);
            LuaDLL.lua_setfield(L, -2, "DiscardBufferedData");
            LuaDLL.lua_pushstdcallcfunction(L, Peek);
            LuaDLL.lua_setfield(L, -2, "Peek");
            LuaDLL.lua_pushstdcallcfunction(L, Read);
            LuaDLL.lua_setfield(L, -2, "Read");
            LuaDLL.lua_pushstdcallcfunction(L, Read_2);
            LuaDLL.lua_setfield(L, -2, "Read_2");
            LuaDLL.lua_pushstdcallcfunction(L, ReadLine);
            LuaDLL.lua_setfield(L, -2, "ReadLine");
            LuaDLL.lua_pushstdcallcfunction(L, ReadToEnd);
            LuaDLL.lua_setfield(L, -2, "ReadToEnd");
            LuaDLL.lua_pushstdcallcfunction(L, StreamReader);
            LuaDLL.lua_setfield(L, -2, "StreamReader");
            // unbind maps to LuaStatic.removeGameObjectFrameCache, not to a StreamReader member.
            LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.removeGameObjectFrameCache);
            LuaDLL.lua_setfield(L, -2, "unbind");

            // setglobal consumes the copy, keeping the original method table on the stack for the
            // proxy below.
            LuaDLL.lua_pushvalue(L, -1);
            LuaDLL.lua_setglobal(L, "mtStreamReader");

            // The proxy's __index is the method table, so a value whose metatable is
            // mtpStreamReader finds missing keys in mtStreamReader.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_setfield(L, -2, "__index");
            LuaDLL.lua_setglobal(L, "mtpStreamReader");

            // Pops the method table so Register leaves the stack as it found it.
            LuaDLL.lua_pop(L, 1);
        }
        public static void SetMtLink(IntPtr L)
        {
            // Needs Register to have run; giving the method table mtpTextReader as its metatable
            // makes keys it lacks resolve through that table.
            LuaDLL.lua_getglobal(L, "mtStreamReader");
            LuaDLL.lua_getglobal(L, "mtpTextReader");
            LuaDLL.lua_setmetatable(L, -2);
            // After the next pushes the stack holds the method table, a type table with name and
            // __gc, an empty table, then createcstable.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstring(L, "StreamReader");
            LuaDLL.lua_setfield(L, -2, "name");
            // Lua calls a __gc field found in the metatable of a userdata when that userdata is
            // collected; here it is LuaStatic.GameObjectGC.
            LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.GameObjectGC);
            LuaDLL.lua_setfield(L, -2, "__gc");
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_getglobal(L, "createcstable");
            // Each push at -4 reaches one slot deeper as the stack grows. The call is
            // createcstable(method table, new type table, the empty table just created).
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pushvalue(L, -4);
            // pcall pops createcstable and its three arguments and keeps no results, leaving the
            // three tables on the stack.
            LuaDLL.lua_pcall(L, 3, 0, 0);
            // Pops the third table and makes it the metatable of the type table.
            LuaDLL.lua_setmetatable(L, -2);
            // Publishes the type table as the global StreamReader, and the final pop removes the
            // method table, restoring the stack.
            LuaDLL.lua_setglobal(L, "StreamReader");
            LuaDLL.lua_pop(L, 1);
        }
    }
}
