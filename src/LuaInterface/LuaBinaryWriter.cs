/*
 * Lets Lua scripts build a binary message with a System.IO.BinaryWriter over an in-memory stream,
 * writing it field by field and taking the result as an Octets object. Register must run first: it
 * builds the method table, publishes it as the global mtBinaryWriter and wraps it as the __index
 * of the global mtpBinaryWriter. SetMtLink then reads mtBinaryWriter back to build the global
 * BinaryWriter class table. The Write callbacks take the writer as argument 1 and the value as
 * argument 2, write the value and return 0 results, while Create and ToOctets push one new object.
 * The later methods find objects by userdata address in objs; the earlier ones go through
 * Funcs.GetObj.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using GNET.Common;

namespace LuaInterface
{
    public class LuaBinaryWriter {
        /// <summary>
        /// Same dictionary instance as LuaStatic.objs, not a copy, since Dictionary is a reference
        /// type; the methods below key it by the address of a script userdata as returned by
        /// lua_touserdata.
        /// </summary>
        static public readonly Dictionary<long, object> objs = LuaStatic.objs;

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int WriteBoolean(IntPtr L) {
            BinaryWriter obj = Funcs.GetObj(L, 1) as BinaryWriter;
            // The `as` cast also gives null for an object that is not a writer, so a wrong type in
            // argument 1 is reported the same way as a missing one, and the error is raised before
            // anything is written.
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            Boolean arg0 = false;
            // Follows script truthiness: only nil and false give false, so 0 or an empty string
            // writes true.
            arg0 = LuaDLL.lua_toboolean(L, 2);

            obj.Write(arg0);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int WriteByte(IntPtr L) {
            BinaryWriter obj = Funcs.GetObj(L, 1) as BinaryWriter;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            Byte arg0 = 0;
            // In the default unchecked context the cast keeps only the low 8 bits, so 300 is
            // written as 44 and -1 as 255; WriteSByte and WriteInt16 narrow the same way.
            arg0 = (Byte)LuaDLL.lua_tointeger(L, 2);

            obj.Write(arg0);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int WriteDouble(IntPtr L) {
            BinaryWriter obj = Funcs.GetObj(L, 1) as BinaryWriter;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            Double arg0 = 0;
            // Written as 8 bytes in IEEE 754 form, little-endian as BinaryWriter always writes.
            arg0 = LuaDLL.lua_tonumber(L, 2);

            obj.Write(arg0);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int WriteSingle(IntPtr L) {
            BinaryWriter obj = Funcs.GetObj(L, 1) as BinaryWriter;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            Single arg0 = 0;
            // Narrowing to 4 bytes rounds to the nearest float, so 0.1 comes back as about
            // 0.100000001.
            arg0 = (Single)LuaDLL.lua_tonumber(L, 2);

            obj.Write(arg0);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int WriteInt32(IntPtr L) {
            BinaryWriter obj = Funcs.GetObj(L, 1) as BinaryWriter;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            Int32 arg0 = 0;
            // No cast is needed because this read already yields a value that fits Int32; the
            // unsigned variants below read through lua_tonumber instead.
            arg0 = LuaDLL.lua_tointeger(L, 2);

            obj.Write(arg0);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int WriteSByte(IntPtr L) {
            BinaryWriter obj = Funcs.GetObj(L, 1) as BinaryWriter;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            SByte arg0 = 0;
            // The cast keeps the low 8 bits as a signed value, so 200 is written as the byte 0xC8
            // and reads back as -56.
            arg0 = (SByte)LuaDLL.lua_tointeger(L, 2);

            obj.Write(arg0);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int WriteInt16(IntPtr L) {
            BinaryWriter obj = Funcs.GetObj(L, 1) as BinaryWriter;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            Int16 arg0 = 0;
            arg0 = (Int16)LuaDLL.lua_tointeger(L, 2);

            obj.Write(arg0);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int WriteUInt32(IntPtr L) {
            BinaryWriter obj = Funcs.GetObj(L, 1) as BinaryWriter;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            UInt32 arg0 = 0;
            // Reading a double lets values from 2147483648 to 4294967295 through, which a 32-bit
            // integer read could not hold; the cast drops any fraction, so 7.9 writes 7.
            arg0 = (UInt32)LuaDLL.lua_tonumber(L, 2);

            obj.Write(arg0);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int WriteUInt16(IntPtr L) {
            BinaryWriter obj = Funcs.GetObj(L, 1) as BinaryWriter;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            UInt16 arg0 = 0;
            // Same route as WriteUInt32: values from 0 to 65535 are written as they are once the
            // fraction is dropped.
            arg0 = (UInt16)LuaDLL.lua_tonumber(L, 2);

            obj.Write(arg0);
            return 0;
        }

        static public void Register(IntPtr L) {
            // Leaves the stack as it found it: the method table pushed here is copied into a
            // global and popped at the end.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstdcallcfunction(L, WriteBoolean);
            LuaDLL.lua_setfield(L, -2, "WriteBoolean");
            LuaDLL.lua_pushstdcallcfunction(L, WriteByte);
            LuaDLL.lua_setfield(L, -2, "WriteByte");
            LuaDLL.lua_pushstdcallcfunction(L, WriteDouble);
            LuaDLL.lua_setfield(L, -2, "WriteDouble");
            LuaDLL.lua_pushstdcallcfunction(L, WriteSingle);
            LuaDLL.lua_setfield(L, -2, "WriteSingle");
            LuaDLL.lua_pushstdcallcfunction(L, WriteInt32);
            LuaDLL.lua_setfield(L, -2, "WriteInt32");
            LuaDLL.lua_pushstdcallcfunction(L, WriteSByte);
            LuaDLL.lua_setfield(L, -2, "WriteSByte");
            LuaDLL.lua_pushstdcallcfunction(L, WriteInt16);
            LuaDLL.lua_setfield(L, -2, "WriteInt16");
            LuaDLL.lua_pushstdcallcfunction(L, WriteUInt32);
            LuaDLL.lua_setfield(L, -2, "WriteUInt32");
            LuaDLL.lua_pushstdcallcfunction(L, WriteUInt16);
            LuaDLL.lua_setfield(L, -2, "WriteUInt16");
            LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.removeGameObjectFrameCache);
            LuaDLL.lua_setfield(L, -2, "unbind");
            LuaDLL.lua_pushstdcallcfunction(L, Create);
            LuaDLL.lua_setfield(L, -2, "Create");
            LuaDLL.lua_pushstdcallcfunction(L, ToOctets);
            LuaDLL.lua_setfield(L, -2, "ToOctets");
            LuaDLL.lua_pushstdcallcfunction(L, WriteBytes);
            LuaDLL.lua_setfield(L, -2, "WriteBytes");
            LuaDLL.lua_pushstdcallcfunction(L, WriteInt64);
            LuaDLL.lua_setfield(L, -2, "WriteInt64");
            LuaDLL.lua_pushstdcallcfunction(L, WriteUInt64);
            LuaDLL.lua_setfield(L, -2, "WriteUInt64");
            LuaDLL.lua_pushstdcallcfunction(L, WriteOctets);
            LuaDLL.lua_setfield(L, -2, "WriteOctets");
            // The copy keeps the method table on the stack after setglobal pops one reference, so
            // the next table can point at it.
            LuaDLL.lua_pushvalue(L, -1);
            LuaDLL.lua_setglobal(L, "mtBinaryWriter");

            LuaDLL.lua_newtable(L);
            // With __index set to the method table, any value given mtpBinaryWriter as its
            // metatable resolves calls such as obj:WriteInt32 by name.
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_setfield(L, -2, "__index");
            LuaDLL.lua_setglobal(L, "mtpBinaryWriter");
            // Pops the method table pushed at the start.
            LuaDLL.lua_pop(L, 1);
        }
        static public void SetMtLink(IntPtr L) {
            // Needs Register to have run, or this pushes nil instead of the method table.
            LuaDLL.lua_getglobal(L, "mtBinaryWriter");

            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstring(L, "BinaryWriter");
            LuaDLL.lua_setfield(L, -2, "name");
            LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.GameObjectGC);
            LuaDLL.lua_setfield(L, -2, "__gc");

            LuaDLL.lua_newtable(L);
            LuaDLL.lua_getglobal(L, "createcstable");
            // The stack is mtBinaryWriter, the class table, its metatable, then createcstable;
            // each -4 reaches one slot further down as the stack grows, so the three pushes pass
            // those three tables in that order.
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pcall(L, 3, 0, 0);

            // With the arguments consumed by pcall, -2 is the class table and the top is its
            // metatable, which setmetatable pops.
            LuaDLL.lua_setmetatable(L, -2);
            LuaDLL.lua_setglobal(L, "BinaryWriter");
            // Pops mtBinaryWriter, leaving the stack as it was on entry.
            LuaDLL.lua_pop(L, 1);
        }


        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int Create(IntPtr L) {
            // A MemoryStream made without an array grows as needed, so writes do not run out of
            // room.
            BinaryWriter arg0 = new BinaryWriter(new MemoryStream());

            LuaStatic.addGameObject2Lua(L, arg0, "BinaryWriter");
            return 1;
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int CreateFromLuaString(IntPtr L) {
            byte[] data = LuaDLL.lua_tolstring(L, 1);
            UnityEngine.Debug.Log(BitConverter.ToString(data));
            // A MemoryStream over an existing array is fixed-size: writes start at offset 0,
            // overwrite the script's bytes, and throw NotSupportedException once they pass the
            // array's length.
            BinaryWriter arg0 = new BinaryWriter(new MemoryStream(data));

            LuaStatic.addGameObject2Lua(L, arg0, "BinaryWriter");
            return 1;
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int ToOctets(IntPtr L) {

            // Argument 1 must be the writer's userdata; its address is the key into objs.
            IntPtr ubuf = LuaDLL.lua_touserdata(L, 1);

            BinaryWriter writer = null;
            object writerObj = null;
            // A miss raises a script error; a hit holding some other type would throw
            // InvalidCastException in the cast below.
            if (objs.TryGetValue(ubuf.ToInt64(), out writerObj))
            {
                writer = (BinaryWriter)writerObj;
            }
            else {
                LuaStatic.traceback(L, "Lua traceback:");
                LuaDLL.lua_error(L);
                return 1;
            }

            // Holds for writers from Create or CreateFromLuaString, since both wrap a
            // MemoryStream.
            MemoryStream stream = (MemoryStream)writer.BaseStream;
            // GetBuffer returns the backing array without copying, and it can be longer than the
            // data written; Length bounds it, so after 5 bytes in a 256-byte buffer only 5 go into
            // the Octets.
            byte[] data = stream.GetBuffer();
            int length = (int)stream.Length;

            Octets o = new Octets(data, 0, length);

            LuaStatic.addGameObject2Lua(L, o, "Octets");
            return 1;
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int WriteUInt64(IntPtr L) {

            IntPtr ubuf = LuaDLL.lua_touserdata(L, 1);

            BinaryWriter writer = null;
            object writerObj = null;
            if (objs.TryGetValue(ubuf.ToInt64(), out writerObj))
            {
                writer = (BinaryWriter)writerObj;
            }
            else {
                LuaStatic.traceback(L, "Lua traceback:");
                LuaDLL.lua_error(L);
                return 1;
            }

            int byteCount = 0;
            // The 64-bit value arrives as a script string holding raw bytes, since script numbers
            // cannot hold every 64-bit integer; byteCount is the byte count of that string.
            IntPtr content = LuaDLL.lua_tolstring(L, 2, out byteCount);

            try
            {
                byte[] buffer = new byte[byteCount];
                Marshal.Copy(content, buffer, 0, byteCount);
                // BytesToUInt64 decides how the bytes map to a value; any exception it or Copy
                // raises becomes a script error, so a bad argument never goes unnoticed with
                // nothing written.
                writer.Write(LuaUInt64.BytesToUInt64(buffer));

                return 0;
            }
            catch (Exception ex)
            {
                LuaStatic.traceback(L, "LuaBinaryWriter:WriteUInt64: Exception! " + ex.Message);
                LuaDLL.lua_error(L);
            }

            return 0;
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int WriteInt64(IntPtr L) {
            // Signed and unsigned 64-bit values share one bit pattern and BinaryWriter writes both
            // as the same 8 bytes, so one path serves both.
            return WriteUInt64(L);
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int WriteBytes(IntPtr L) {
            IntPtr ubuf = LuaDLL.lua_touserdata(L, 1);

            BinaryWriter writer = null;
            object writerObj = null;
            if (objs.TryGetValue(ubuf.ToInt64(), out writerObj))
            {
                writer = (BinaryWriter)writerObj;
            }
            else {
                LuaStatic.traceback(L, "Lua traceback:");
                LuaDLL.lua_error(L);
                return 1;
            }

            int byteCount = 0;
            // The script string carries raw bytes and may contain zeros, so byteCount, not a
            // terminator, gives its length.
            IntPtr content = LuaDLL.lua_tolstring(L, 2, out byteCount);

            try
            {
                byte[] buffer = new byte[byteCount];
                Marshal.Copy(content, buffer, 0, byteCount);
                // Write(byte[]) adds no length prefix, so the reader must know the count some
                // other way; an empty string writes nothing.
                writer.Write(buffer);
                return 0;
            }
            catch (Exception ex)
            {
                // Unlike WriteUInt64, a failure here is only logged, and the script carries on as
                // if the write had succeeded.
                UnityEngine.Debug.LogWarning("LuaBinaryWriter:WriteBytes: Exception! " + ex.Message);
            }

            return 0;
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static public int WriteOctets(IntPtr L) {
            IntPtr ubuf = LuaDLL.lua_touserdata(L, 1);

            BinaryWriter writer = null;
            object writerObj = null;
            if (objs.TryGetValue(ubuf.ToInt64(), out writerObj))
            {
                writer = (BinaryWriter)writerObj;
            }
            else {
                LuaStatic.traceback(L, "Lua traceback:");
                LuaDLL.lua_error(L);
                return 1;
            }

            Octets octets = null;
            // Argument 2 goes through the same objs lookup, so it must be a registered Octets.
            IntPtr octetsUbuf = LuaDLL.lua_touserdata(L, 2);
            object octetsObj = null;
            if (objs.TryGetValue(octetsUbuf.ToInt64(), out octetsObj))
            {
                octets = (Octets)octetsObj;
            }
            else {
                LuaStatic.traceback(L, "Lua traceback:");
                LuaDLL.lua_error(L);
                return 1;
            }

            try
            {
                // size() bounds the write, so only that many bytes of buffer(), starting at offset
                // 0, go out.
                writer.Write(octets.buffer(), 0, octets.size());
                return 0;
            }
            catch (Exception ex)
            {
                // As in WriteBytes, the failure is logged and the call returns normally with no
                // script error.
                UnityEngine.Debug.LogWarning("LuaBinaryWriter:WriteOctets: Exception! " + ex.Message);
            }

            return 0;
        }
    }
}
