/*
 * Exposes System.IO.BinaryReader to Lua. Register publishes a table of read callbacks as the
 * global mtBinaryReader and wraps it as the __index of mtpBinaryReader. SetMtLink reads that
 * global, so it must run after Register, and builds the global BinaryReader table. Create and
 * CreateFromLuaString put a MemoryStream-backed reader in front of an Octets userdata or a Lua
 * string and hand it to LuaStatic.addGameObject2Lua. Each read callback takes the reader as
 * argument 1, advances its stream and pushes one value. Failures become Lua errors with a
 * traceback.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using GNET.Common;

namespace LuaInterface
{
    /// <summary>
    /// All members are static: the Lua state and the shared objs dictionary hold everything, and
    /// instances carry no state.
    /// </summary>
    public class LuaBinaryReader
    {
        public LuaBinaryReader()
        {
        }

        /// <summary>
        /// This is the same dictionary instance as LuaStatic.objs, keyed by a userdata's address as
        /// returned by lua_touserdata. Entries that LuaStatic adds are seen here, and changes made
        /// here are seen there.
        /// </summary>
        static public readonly Dictionary<long, object> objs = LuaStatic.objs;

        /// <summary>
        /// Leaves the stack as it found it. The method table is pushed once and copied into
        /// mtBinaryReader. It then becomes the __index of a second table saved as mtpBinaryReader,
        /// and is popped at the end.
        /// </summary>
        static public void Register(IntPtr L)
        {
            // Each pushstdcallcfunction/setfield pair below pushes a callback and stores it under
            // a key in the table at -2. That pops the function, so the method table is back at -1
            // after every pair.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.removeGameObjectFrameCache);
            LuaDLL.lua_setfield(L, -2, "unbind");
            LuaDLL.lua_pushstdcallcfunction(L, ReadBoolean);
            LuaDLL.lua_setfield(L, -2, "ReadBoolean");
            LuaDLL.lua_pushstdcallcfunction(L, ReadByte);
            LuaDLL.lua_setfield(L, -2, "ReadByte");
            LuaDLL.lua_pushstdcallcfunction(L, ReadDouble);
            LuaDLL.lua_setfield(L, -2, "ReadDouble");
            LuaDLL.lua_pushstdcallcfunction(L, ReadInt16);
            LuaDLL.lua_setfield(L, -2, "ReadInt16");
            LuaDLL.lua_pushstdcallcfunction(L, ReadInt32);
            LuaDLL.lua_setfield(L, -2, "ReadInt32");
            LuaDLL.lua_pushstdcallcfunction(L, ReadSByte);
            LuaDLL.lua_setfield(L, -2, "ReadSByte");
            LuaDLL.lua_pushstdcallcfunction(L, ReadSingle);
            LuaDLL.lua_setfield(L, -2, "ReadSingle");
            LuaDLL.lua_pushstdcallcfunction(L, ReadUInt16);
            LuaDLL.lua_setfield(L, -2, "ReadUInt16");
            LuaDLL.lua_pushstdcallcfunction(L, ReadUInt32);
            LuaDLL.lua_setfield(L, -2, "ReadUInt32");

            LuaDLL.lua_pushstdcallcfunction(L, Create);
            LuaDLL.lua_setfield(L, -2, "Create");

            LuaDLL.lua_pushstdcallcfunction(L, CreateFromLuaString);
            LuaDLL.lua_setfield(L, -2, "CreateFromLuaString");

            LuaDLL.lua_pushstdcallcfunction(L, ReadBytes);
            LuaDLL.lua_setfield(L, -2, "ReadBytes");

            LuaDLL.lua_pushstdcallcfunction(L, ReadAllBytes);
            LuaDLL.lua_setfield(L, -2, "ReadAllBytes");

            LuaDLL.lua_pushstdcallcfunction(L, ReadInt64);
            LuaDLL.lua_setfield(L, -2, "ReadInt64");

            LuaDLL.lua_pushstdcallcfunction(L, ReadUInt64);
            LuaDLL.lua_setfield(L, -2, "ReadUInt64");

            LuaDLL.lua_pushstdcallcfunction(L, ReadUnicodeString);
            LuaDLL.lua_setfield(L, -2, "ReadUnicodeString");

            // property

            LuaDLL.lua_pushstdcallcfunction(L, get_position);
            // get_position and get_length are plain functions named like property getters. Like
            // the read methods, they take the reader as their first argument.
            LuaDLL.lua_setfield(L, -2, "get_position");

            LuaDLL.lua_pushstdcallcfunction(L, get_length);
            LuaDLL.lua_setfield(L, -2, "get_length");

            // lua_setglobal pops its value, so a copy is pushed to keep the method table on the
            // stack for the __index step below.
            LuaDLL.lua_pushvalue(L, -1);
            LuaDLL.lua_setglobal(L, "mtBinaryReader");

            LuaDLL.lua_newtable(L);
            // After the second newtable the method table sits at -2. Its copy becomes this table's
            // __index, so keys missing from mtpBinaryReader are looked up among the callbacks.
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_setfield(L, -2, "__index");

            // Pops the __index table, leaving only the method table.
            LuaDLL.lua_setglobal(L, "mtpBinaryReader");

			// Pops the method table, the last value this method left on the stack.
			LuaDLL.lua_pop(L, 1);
        }

        /// <summary>
        /// The stack goes [mt] to [mt, t] to [mt, t, m]. Then createcstable(mt, t, m) is called,
        /// setmetatable moves m onto t, setglobal publishes t as BinaryReader, and the final pop
        /// removes mt.
        /// </summary>
        static public void SetMtLink(IntPtr L)
        {
            LuaDLL.lua_getglobal(L, "mtBinaryReader");

            // This table carries the name and __gc fields and ends up as the global BinaryReader.
            LuaDLL.lua_newtable(L);

            LuaDLL.lua_pushstring(L, "BinaryReader");
            LuaDLL.lua_setfield(L, -2, "name");

            // The finalizer is LuaStatic.GameObjectGC rather than a reader-specific function.
            LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.GameObjectGC);
            LuaDLL.lua_setfield(L, -2, "__gc");

            // An empty table that is passed to createcstable and then becomes the metatable of the
            // name/__gc table.
            LuaDLL.lua_newtable(L);

            LuaDLL.lua_getglobal(L, "createcstable");
            // With the function at -1, index -4 is mtBinaryReader. Each push shifts the stack by
            // one, so the same -4 then picks the name/__gc table and then the empty table, giving
            // the argument order (mt, t, m).
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pushvalue(L, -4); // read only mt
            LuaDLL.lua_pushvalue(L, -4);
            // Three arguments and no results, so on return the stack is again [mt, t, m].
            LuaDLL.lua_pcall(L, 3, 0, 0);

            // Pops the empty-turned-filled table and sets it as the metatable of the name/__gc
            // table now at -1.
            LuaDLL.lua_setmetatable(L, -2);

            LuaDLL.lua_setglobal(L, "BinaryReader");

			LuaDLL.lua_pop(L, 1);//pop metatable
		}

        /// <summary>
        /// Argument 1 must be a userdata whose address is a key in objs mapped to an Octets. Any
        /// other value raises a Lua error whose message is only the traceback. The new reader
        /// starts at position 0.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int Create(IntPtr L)
        {
            IntPtr ubuf = LuaDLL.lua_touserdata(L, 1);
            GNET.Common.Octets obj = null;
            object o = null;
            if (LuaBinaryReader.objs.TryGetValue(ubuf.ToInt64(), out o) && o is GNET.Common.Octets)
            {
                obj = (GNET.Common.Octets)o;
            }
            else
            {
                LuaStatic.traceback(L, "Lua traceback:");
                LuaDLL.lua_error(L);
                return 1;
            }
            // The stream spans only offsets 0 to size()-1. If buffer() returns a 64-byte array and
            // size() is 10, Length is 10 and reads past the tenth byte throw EndOfStreamException
            // in the read callbacks.
            MemoryStream ms = new MemoryStream(obj.buffer(), 0, obj.size());
            BinaryReader binRead = new BinaryReader(ms);

            LuaStatic.addGameObject2Lua(L, binRead, "BinaryReader");
            return 1;
        }

        /// <summary>
        /// Wraps the bytes of argument 1 in a MemoryStream; the reader starts at 0 and its Length
        /// is the byte count. If the array is null the MemoryStream constructor throws, and that is
        /// reported as a Lua error with the exception text.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CreateFromLuaString(IntPtr L)
        {
            try
            {
                byte[] data = LuaDLL.lua_tolstring(L, 1);
                System.IO.MemoryStream ms = new System.IO.MemoryStream(data);
                System.IO.BinaryReader binRead = new System.IO.BinaryReader(ms);

                LuaStatic.addGameObject2Lua(L, binRead, "BinaryReader");
                return 1;
            }
            catch (Exception e)
            {
                string msg = e.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
        }

        /// <summary>
        /// Reads one byte and pushes false for zero and true for any other value. Argument 1 must
        /// resolve through Funcs.GetObj to a BinaryReader; otherwise the error text is "nullobj
        /// call".
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ReadBoolean(IntPtr L)
        {
            try
            {
                // The as cast turns an object of the wrong type into null, so one null test covers
                // both a missing object and a wrong type.
                BinaryReader obj = Funcs.GetObj(L, 1) as BinaryReader;
                if (obj == null)
                {
                    LuaStatic.traceback(L, "nullobj call");
                    LuaDLL.lua_error(L);
                    return 1;
                }
                // At end of stream ReadBoolean throws EndOfStreamException, which the general
                // catch turns into a Lua error carrying the exception text.
                bool flag = obj.ReadBoolean();
                LuaDLL.lua_pushboolean(L, flag);
                return 1;
            }
            catch (OutOfMemoryException ee)
            {
                GC.Collect();
                string msg = ee.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
            catch (Exception e)
            {
                string msg = e.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
        }

        /// <summary>
        /// Pushes the byte as an integer in 0..255 and advances the position by one.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ReadByte(IntPtr L)
        {
            try
            {
                BinaryReader obj = Funcs.GetObj(L, 1) as BinaryReader;
                if (obj == null)
                {
                    LuaStatic.traceback(L, "nullobj call");
                    LuaDLL.lua_error(L);
                    return 1;
                }
                Byte value = obj.ReadByte();
                LuaDLL.lua_pushinteger(L, value);
                return 1;
            }
            catch (OutOfMemoryException ee)
            {
                GC.Collect();
                string msg = ee.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
            catch (Exception e)
            {
                string msg = e.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
        }

        /// <summary>
        /// Reads eight bytes as a little-endian IEEE double. NaN and infinities pass through
        /// unchanged as Lua numbers.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ReadDouble(IntPtr L)
        {
            try
            {
                BinaryReader obj = Funcs.GetObj(L, 1) as BinaryReader;
                if (obj == null)
                {
                    LuaStatic.traceback(L, "nullobj call");
                    LuaDLL.lua_error(L);
                    return 1;
                }
                double value = obj.ReadDouble();
                LuaDLL.lua_pushnumber(L, value);
                return 1;
            }
            catch (OutOfMemoryException ee)
            {
                GC.Collect();
                string msg = ee.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
            catch (Exception e)
            {
                string msg = e.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
        }

        /// <summary>
        /// Reads two little-endian bytes and sign-extends them: bytes 01 00 give 1, and FF FF give
        /// -1.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ReadInt16(IntPtr L)
        {
            try
            {
                BinaryReader obj = Funcs.GetObj(L, 1) as BinaryReader;
                if (obj == null)
                {
                    LuaStatic.traceback(L, "nullobj call");
                    LuaDLL.lua_error(L);
                    return 1;
                }
                Int16 value = obj.ReadInt16();
                LuaDLL.lua_pushinteger(L, value);
                return 1;
            }
            catch (OutOfMemoryException ee)
            {
                GC.Collect();
                string msg = ee.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
            catch (Exception e)
            {
                string msg = e.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
        }

        /// <summary>
        /// Reads four little-endian bytes as signed: 00 00 00 80 gives -2147483648.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ReadInt32(IntPtr L)
        {
            try
            {
                BinaryReader obj = Funcs.GetObj(L, 1) as BinaryReader;
                if (obj == null)
                {
                    LuaStatic.traceback(L, "nullobj call");
                    LuaDLL.lua_error(L);
                    return 1;
                }
                Int32 value = obj.ReadInt32();
                LuaDLL.lua_pushinteger(L, value);
                return 1;
            }
            catch (OutOfMemoryException ee)
            {
                GC.Collect();
                string msg = ee.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
            catch (Exception e)
            {
                string msg = e.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
        }

        /// <summary>
        /// Reads one byte as signed: 0xFF pushes -1, where ReadByte pushes 255 for the same byte.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ReadSByte(IntPtr L)
        {
            try
            {
                BinaryReader obj = Funcs.GetObj(L, 1) as BinaryReader;
                if (obj == null)
                {
                    LuaStatic.traceback(L, "nullobj call");
                    LuaDLL.lua_error(L);
                    return 1;
                }
                SByte value = obj.ReadSByte();
                LuaDLL.lua_pushinteger(L, value);
                return 1;
            }
            catch (OutOfMemoryException ee)
            {
                GC.Collect();
                string msg = ee.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
            catch (Exception e)
            {
                string msg = e.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
        }

        /// <summary>
        /// Reads four bytes as a float, which widens to double exactly for lua_pushnumber. So 0.1f
        /// arrives as 0.100000001490116..., not 0.1.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ReadSingle(IntPtr L)
        {
            try
            {
                BinaryReader obj = Funcs.GetObj(L, 1) as BinaryReader;
                if (obj == null)
                {
                    LuaStatic.traceback(L, "nullobj call");
                    LuaDLL.lua_error(L);
                    return 1;
                }
                Single value = obj.ReadSingle();
                LuaDLL.lua_pushnumber(L, value);
                return 1;
            }
            catch (OutOfMemoryException ee)
            {
                GC.Collect();
                string msg = ee.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
            catch (Exception e)
            {
                string msg = e.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
        }

        /// <summary>
        /// Unsigned: FF FF gives 65535. It is pushed with lua_pushnumber, whereas the signed
        /// readers use lua_pushinteger.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ReadUInt16(IntPtr L)
        {
            try
            {
                BinaryReader obj = Funcs.GetObj(L, 1) as BinaryReader;
                if (obj == null)
                {
                    LuaStatic.traceback(L, "nullobj call");
                    LuaDLL.lua_error(L);
                    return 1;
                }
                UInt16 value = obj.ReadUInt16();
                LuaDLL.lua_pushnumber(L, value);
                return 1;
            }
            catch (OutOfMemoryException ee)
            {
                GC.Collect();
                string msg = ee.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
            catch (Exception e)
            {
                string msg = e.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
        }

        /// <summary>
        /// Every UInt32 is exact as a double, so pushnumber turns FF FF FF FF into 4294967295
        /// rather than a negative value.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ReadUInt32(IntPtr L)
        {
            try
            {
                BinaryReader obj = Funcs.GetObj(L, 1) as BinaryReader;
                if (obj == null)
                {
                    LuaStatic.traceback(L, "nullobj call");
                    LuaDLL.lua_error(L);
                    return 1;
                }
                UInt32 value = obj.ReadUInt32();
                LuaDLL.lua_pushnumber(L, value);
                return 1;
            }
            catch (OutOfMemoryException ee)
            {
                GC.Collect();
                string msg = ee.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
            catch (Exception e)
            {
                string msg = e.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
        }

        /// <summary>
        /// Finds argument 1 by its address in objs instead of through Funcs.GetObj. A missing key
        /// raises a Lua error. An entry that is not a BinaryReader makes the cast throw
        /// InvalidCastException, which the general catch reports.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ReadBytes(IntPtr L)
        {
            try
            {
                IntPtr ubuf = LuaDLL.lua_touserdata(L, 1);
                System.IO.BinaryReader obj = null;
                object o = null;
                if (LuaBinaryReader.objs.TryGetValue(ubuf.ToInt64(), out o))
                {
                    obj = (System.IO.BinaryReader)o;
                }
                else
                {
                    LuaStatic.traceback(L, "Lua traceback:");
                    LuaDLL.lua_error(L);
                    return 1;
                }
                // A nil or missing count means 0, which returns an empty string. A count wider
                // than int loses its high bits in lua_tointeger. A negative count makes ReadBytes
                // throw, and that becomes a script error.
                int byteNum = 0;
                if (!LuaDLL.lua_isnil(L, 2))
                {
                    byteNum = LuaDLL.lua_tointeger(L, 2);                    
                }
                // ReadBytes stops at end of stream without throwing. With 3 bytes left and a count
                // of 10, a 3-byte string is returned and the position moves to the end, so callers
                // compare the length to detect a short read.
                byte[] data = obj.ReadBytes(byteNum);
                LuaDLL.lua_pushlstring(L, data, data.Length);
                return 1;
            }
            catch (OutOfMemoryException ee)
            {
                GC.Collect();
                string msg = ee.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
            catch (Exception e)
            {
                string msg = e.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
        }

        /// <summary>
        /// Argument 2 counts bytes, not characters: 6 bytes decode to 3 UTF-16 code units. The
        /// lookup and count handling match ReadBytes.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ReadUnicodeString(IntPtr L)
        {
            try
            {
                IntPtr ubuf = LuaDLL.lua_touserdata(L, 1);
                System.IO.BinaryReader obj = null;
                object o = null;
                if (LuaBinaryReader.objs.TryGetValue(ubuf.ToInt64(), out o))
                {
                    obj = (System.IO.BinaryReader)o;
                }
                else
                {
                    LuaStatic.traceback(L, "Lua traceback:");
                    LuaDLL.lua_error(L);
                    return 1;
                }
                int byteNum = 0;
                if (!LuaDLL.lua_isnil(L, 2))
                {
                    byteNum = LuaDLL.lua_tointeger(L, 2);                    
                }
                byte[] data = obj.ReadBytes(byteNum);
                // Encoding.Unicode is UTF-16 little-endian. With an odd count, the final lone byte
                // decodes to the replacement character U+FFFD. A short read near the end decodes
                // whatever bytes were available.
                string str = System.Text.Encoding.Unicode.GetString(data);
                LuaDLL.lua_pushstring(L, str);
                return 1;
            }
            catch (OutOfMemoryException ee)
            {
                GC.Collect();
                string msg = ee.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
            catch (Exception e)
            {
                string msg = e.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
        }

        /// <summary>
        /// Returns everything from the current position to the end as a Lua string and leaves the
        /// position at Length. A null from Funcs.GetObj returns no values instead of raising an
        /// error. A non-reader object fails the cast and becomes a Lua error.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ReadAllBytes(IntPtr L)
        {
            try
            {
                BinaryReader obj = (BinaryReader)(Funcs.GetObj(L, 1));
                if (obj == null)
                {
                    return 0;
                }
                // With Length 10 and Position 4 the count is 6. At end of stream the count is 0
                // and an empty string is pushed.
                int byteNum = (int)(obj.BaseStream.Length - obj.BaseStream.Position);
                byte[] data = obj.ReadBytes(byteNum);
                LuaDLL.lua_pushlstring(L, data, data.Length);
                return 1;
            }
            catch (OutOfMemoryException ee)
            {
                GC.Collect();
                string msg = ee.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
            catch (Exception e)
            {
                string msg = e.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
        }

        /// <summary>
        /// Reads eight little-endian bytes as UInt64 and returns them as a Lua string built by
        /// LuaUInt64.UInt64ToBytes, not as a number. A double is exact only up to 2^53, and the
        /// string's layout is set by that helper.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ReadUInt64(IntPtr L)
        {
            try
            {
                IntPtr ubuf = LuaDLL.lua_touserdata(L, 1);
                System.IO.BinaryReader obj = null;
                object o = null;
                if (LuaBinaryReader.objs.TryGetValue(ubuf.ToInt64(), out o))
                {
                    obj = (System.IO.BinaryReader)o;
                }
                else
                {
                    LuaStatic.traceback(L, "Lua traceback:");
                    LuaDLL.lua_error(L);
                    return 1;
                }
                UInt64 result = obj.ReadUInt64();
                byte[] data = LuaUInt64.UInt64ToBytes(result);
                LuaDLL.lua_pushlstring(L, data, data.Length);
                return 1;
            }
            catch (OutOfMemoryException ee)
            {
                GC.Collect();
                string msg = ee.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
            catch (Exception e)
            {
                string msg = e.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
        }

        /// <summary>
        /// Signed values come back with the same bits read as unsigned: bytes encoding -1 arrive as
        /// 18446744073709551615, so any signed reading is left to the Lua side.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ReadInt64(IntPtr L)
        {
            // lua 没有 int64，所以直接把 uint64 转换
            // 因为没有 struct, 只能用 string 传递过去
            return ReadUInt64(L);
        }

        /// <summary>
        /// Reads BaseStream.Position without moving it and pushes it as a double, exact up to 2^53.
        /// Only the general catch is present, so out-of-memory is reported here without a forced
        /// collection.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_position(IntPtr L)
        {
            try
            {
                IntPtr ubuf = LuaDLL.lua_touserdata(L, 1);
                System.IO.BinaryReader obj = null;
                object o = null;
                if (LuaBinaryReader.objs.TryGetValue(ubuf.ToInt64(), out o))
                {
                    obj = (System.IO.BinaryReader)o;
                }
                else
                {
                    LuaStatic.traceback(L, "Lua traceback:");
                    LuaDLL.lua_error(L);
                    return 1;
                }
                long result = obj.BaseStream.Position;
                LuaDLL.lua_pushnumber(L, result);
                LuaBinaryReader.objs[ubuf.ToInt64()] = obj;
                return 1;
            }
            catch (Exception e)
            {
                string msg = e.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
        }

        /// <summary>
        /// Pushes BaseStream.Length. For readers built by Create or CreateFromLuaString the stream
        /// sits over a fixed array, so Length stays constant. Together with get_position it gives
        /// the bytes left: length 10 and position 4 leave 6.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_length(IntPtr L)
        {
            try
            {
                IntPtr ubuf = LuaDLL.lua_touserdata(L, 1);
                System.IO.BinaryReader obj = null;
                object o = null;
                if (LuaBinaryReader.objs.TryGetValue(ubuf.ToInt64(), out o))
                {
                    obj = (System.IO.BinaryReader)o;
                }
                else
                {
                    LuaStatic.traceback(L, "Lua traceback:");
                    LuaDLL.lua_error(L);
                    return 1;
                }
                long result = obj.BaseStream.Length;
                LuaDLL.lua_pushnumber(L, result);
                LuaBinaryReader.objs[ubuf.ToInt64()] = obj;
                return 1;
            }
            catch (Exception e)
            {
                string msg = e.ToString();
                LuaStatic.traceback(L, msg);
                LuaDLL.lua_error(L);
                return 1;
            }
        }
    }
}
