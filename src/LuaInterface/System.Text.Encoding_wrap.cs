/*
 * Exposes System.Text.Encoding to Lua as a set of C callbacks. Each one reads its arguments from
 * numbered Lua stack slots, calls the matching Encoding member, and pushes one result; setters
 * push none. Instance callbacks fetch the Encoding from slot 1 through Funcs.GetObj and raise a
 * Lua error with a traceback when that yields no Encoding. Byte input arrives as a ByteArray
 * userdata or a Lua string, char input as a 1-based Lua table, and byte output leaves wrapped in a
 * new ByteArray. Register must run before SetMtLink, because SetMtLink reads the global mtEncoding
 * table that Register publishes.
 */
using System;
using LuaInterface;

namespace LuaInterface
{
    public class LuaEncoding
    {
        /// <summary>
        /// Holds the reference LuaStatic.objs had when this class was initialized, so both fields
        /// name one dictionary instance rather than two copies.
        /// </summary>
        public static readonly System.Collections.Generic.Dictionary<long, object> objs = LuaStatic.objs;
        /// <summary>
        /// Every callback below has the LuaCSFunction shape. It receives the Lua state pointer,
        /// reads arguments by stack slot, and returns how many values it left on top of the stack
        /// for Lua.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_IsReadOnly(IntPtr L)
        {
            // Slot 1 is the receiver. The as-cast turns both an absent object and an object of
            // another type into null, so either case ends in the error branch below.
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                // The traceback supplies the message and call stack for the Lua error that
                // lua_error raises next. The return after it only keeps every path returning a
                // result count.
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // Pushes a Lua boolean. Returning 1 tells Lua to take that single value as the call's
            // result.
            LuaDLL.lua_pushboolean(L,obj.IsReadOnly);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_IsSingleByte(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // Same pattern as get_IsReadOnly: one boolean read from the receiver and returned as
            // the only result.
            LuaDLL.lua_pushboolean(L,obj.IsSingleByte);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_DecoderFallback(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // A null fallback is pushed through the same helper with an empty type name, giving
            // Lua nil. Otherwise the object is tagged with the declared name DecoderFallback, not
            // with its runtime subclass name.
            if (obj.DecoderFallback == null)
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            else
            {
                LuaStatic.addGameObject2Lua(L, obj.DecoderFallback, "DecoderFallback");            
            }
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int set_DecoderFallback(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // A missing or nil slot 2 clears the property. Any other value must map through
            // Funcs.GetObj to a DecoderFallback, or the direct cast throws InvalidCastException.
            // Shared encodings such as Encoding.UTF8 are read-only, and .NET rejects assignment to
            // them with InvalidOperationException; get_IsReadOnly tells Lua beforehand, and Clone
            // gives a writable copy.
            if (!LuaDLL.lua_isnoneornil(L, 2))
            {
                obj.DecoderFallback = (System.Text.DecoderFallback)Funcs.GetObj(L, 2);
            }
            else
            {
                obj.DecoderFallback = null;
            }
            // Setters leave nothing on the stack, so the Lua call returns no values.
            return 0;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_EncoderFallback(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // Mirrors get_DecoderFallback: nil for a null property, otherwise the object tagged
            // with the declared type name EncoderFallback.
            if (obj.EncoderFallback == null)
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            else
            {
                LuaStatic.addGameObject2Lua(L, obj.EncoderFallback, "EncoderFallback");            
            }
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int set_EncoderFallback(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // Same rules as set_DecoderFallback: nil clears, a non-EncoderFallback object fails
            // the cast, and a read-only receiver refuses the assignment.
            if (!LuaDLL.lua_isnoneornil(L, 2))
            {
                obj.EncoderFallback = (System.Text.EncoderFallback)Funcs.GetObj(L, 2);
            }
            else
            {
                obj.EncoderFallback = null;
            }
            return 0;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_BodyName(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // The name string is pushed as a Lua string and becomes the single result.
            LuaDLL.lua_pushstring(L,obj.BodyName);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_CodePage(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // The integer code page goes back as a Lua integer.
            LuaDLL.lua_pushinteger(L,obj.CodePage);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_EncodingName(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // Pushes the display name as a string.
            LuaDLL.lua_pushstring(L,obj.EncodingName);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_HeaderName(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // Pushes the header name the encoding reports, as a string.
            LuaDLL.lua_pushstring(L,obj.HeaderName);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_IsBrowserDisplay(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // Boolean flag read straight from the receiver, one result.
            LuaDLL.lua_pushboolean(L,obj.IsBrowserDisplay);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_IsBrowserSave(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // Boolean flag, same shape as get_IsBrowserDisplay.
            LuaDLL.lua_pushboolean(L,obj.IsBrowserSave);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_IsMailNewsDisplay(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // Boolean flag returned as the only value.
            LuaDLL.lua_pushboolean(L,obj.IsMailNewsDisplay);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_IsMailNewsSave(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // Boolean flag returned as the only value.
            LuaDLL.lua_pushboolean(L,obj.IsMailNewsSave);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_WebName(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // Pushes the web name string as the single result.
            LuaDLL.lua_pushstring(L,obj.WebName);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_WindowsCodePage(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // The Windows code page is pushed as an integer, like get_CodePage.
            LuaDLL.lua_pushinteger(L,obj.WindowsCodePage);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_ASCII(IntPtr L)
        {
            // Static property, so no receiver is read and any arguments Lua passed are ignored.
            // The shared instance is tagged with the base name Encoding, whereas Clone and
            // GetEncoding tag their results with the runtime type name.
            if (System.Text.Encoding.ASCII == null)
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            else
            {
                LuaStatic.addGameObject2Lua(L, System.Text.Encoding.ASCII, "Encoding");            
            }
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_BigEndianUnicode(IntPtr L)
        {
            // Static getter with the same shape as get_ASCII: nil if null, otherwise the shared
            // instance tagged Encoding.
            if (System.Text.Encoding.BigEndianUnicode == null)
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            else
            {
                LuaStatic.addGameObject2Lua(L, System.Text.Encoding.BigEndianUnicode, "Encoding");            
            }
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_Default(IntPtr L)
        {
            // What Encoding.Default returns depends on the runtime and platform, so Lua code
            // should not rely on one particular encoding here.
            if (System.Text.Encoding.Default == null)
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            else
            {
                LuaStatic.addGameObject2Lua(L, System.Text.Encoding.Default, "Encoding");            
            }
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_UTF7(IntPtr L)
        {
            // Static getter; the returned shared instance is read-only, like the others in this
            // group.
            if (System.Text.Encoding.UTF7 == null)
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            else
            {
                LuaStatic.addGameObject2Lua(L, System.Text.Encoding.UTF7, "Encoding");            
            }
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_UTF8(IntPtr L)
        {
            // Hands out the shared UTF8 instance. Since that instance is read-only, the fallback
            // setters throw on it unless Lua clones it first.
            if (System.Text.Encoding.UTF8 == null)
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            else
            {
                LuaStatic.addGameObject2Lua(L, System.Text.Encoding.UTF8, "Encoding");            
            }
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_Unicode(IntPtr L)
        {
            // Static getter for the little-endian UTF-16 instance, tagged Encoding like the rest.
            if (System.Text.Encoding.Unicode == null)
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            else
            {
                LuaStatic.addGameObject2Lua(L, System.Text.Encoding.Unicode, "Encoding");            
            }
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int get_UTF32(IntPtr L)
        {
            // Static getter; same nil-or-tagged-object result as get_ASCII.
            if (System.Text.Encoding.UTF32 == null)
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            else
            {
                LuaStatic.addGameObject2Lua(L, System.Text.Encoding.UTF32, "Encoding");            
            }
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int Convert(IntPtr L)
        {
            // Slots 1 and 2 are the source and target encodings. Nil or a missing slot leaves
            // null, which Encoding.Convert rejects with ArgumentNullException. An object of
            // another type fails the direct cast instead.
            System.Text.Encoding a1 = null;
            if (!LuaDLL.lua_isnoneornil(L, 1))
            {
                a1 = (System.Text.Encoding)Funcs.GetObj(L, 1);
            }
            else
            {
                a1 = null;
            }
            System.Text.Encoding a2 = null;
            if (!LuaDLL.lua_isnoneornil(L, 2))
            {
                a2 = (System.Text.Encoding)Funcs.GetObj(L, 2);
            }
            else
            {
                a2 = null;
            }
            byte[] a3 = null;
            ByteArray a3Array = null;
            // Slot 3 is tried as userdata first, which takes the ByteArray's own bytes array, then
            // as a string, whose bytes are used. Standard lua_isstring also holds for numbers, so
            // a number here takes the string branch. Anything else, nil included, passes null.
            if (LuaDLL.lua_isuserdata(L, 3))
            {
                a3Array = (ByteArray)Funcs.GetObj(L, 3);
                a3 = a3Array.bytes;
            }
            else if (LuaDLL.lua_isstring(L, 3))
            {
                a3 = LuaDLL.lua_tolstring(L, 3);
            }
            else
            {
                a3 = null;
            }
            // Decodes the whole source array with the first encoding and re-encodes it with the
            // second, returning a new array.
            byte[] r1 = System.Text.Encoding.Convert(a1,a2,a3);
            if (r1 != null)
            {
                // The result is wrapped in a fresh ByteArray, so Lua gets a userdata that the
                // byte-taking callbacks here accept in their userdata branch.
                ByteArray r1Array = new ByteArray(r1);
                LuaStatic.addGameObject2Lua(L, r1Array, "ByteArray");
            }
            else
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int Convert_2(IntPtr L)
        {
            System.Text.Encoding a1 = null;
            if (!LuaDLL.lua_isnoneornil(L, 1))
            {
                a1 = (System.Text.Encoding)Funcs.GetObj(L, 1);
            }
            else
            {
                a1 = null;
            }
            System.Text.Encoding a2 = null;
            if (!LuaDLL.lua_isnoneornil(L, 2))
            {
                a2 = (System.Text.Encoding)Funcs.GetObj(L, 2);
            }
            else
            {
                a2 = null;
            }
            byte[] a3 = null;
            ByteArray a3Array = null;
            if (LuaDLL.lua_isuserdata(L, 3))
            {
                a3Array = (ByteArray)Funcs.GetObj(L, 3);
                a3 = a3Array.bytes;
            }
            else if (LuaDLL.lua_isstring(L, 3))
            {
                a3 = LuaDLL.lua_tolstring(L, 3);
            }
            else
            {
                a3 = null;
            }
            int a4;
            // Slots 4 and 5 are the 0-based start and the count within the source bytes. For
            // example, 2 and 3 convert bytes [2], [3] and [4] only. A missing slot reads as 0
            // under lua_tointeger, and a range past the end makes Encoding.Convert throw
            // ArgumentOutOfRangeException.
            a4 = LuaDLL.lua_tointeger(L, 4);
            int a5;
            a5 = LuaDLL.lua_tointeger(L, 5);
            byte[] r1 = System.Text.Encoding.Convert(a1,a2,a3,a4,a5);
            if (r1 != null)
            {
                ByteArray r1Array = new ByteArray(r1);
                LuaStatic.addGameObject2Lua(L, r1Array, "ByteArray");
            }
            else
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int GetByteCount(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            char[] a2 = null;
            // Builds a char[] from the Lua table in slot 2. lua_objlen gives its length n, and
            // entries 1..n are read in order into .NET indices 0..n-1. For a nil slot the length
            // is 0, giving an empty array.
            System.Collections.Generic.List<char> a2List = new System.Collections.Generic.List<char>();
            int a2Len = LuaDLL.lua_objlen(L, 2);
            int a2Count = 0;
            char a2Value = (char)0;
            while (a2Count < a2Len)
            {
                a2Value = (char)0;
                LuaDLL.lua_pushinteger(L, a2Count + 1);
                // Pops the integer key just pushed and pushes t[key] in its place, so slot -1
                // below is the current element.
                LuaDLL.lua_gettable(L, 2);
                if (!LuaDLL.lua_isnoneornil(L, -1))
                {
                    // Funcs.GetObj must return a boxed char here, because unboxing anything else
                    // with the (char) cast throws InvalidCastException.
                    a2Value = (char)Funcs.GetObj(L, -1);
                }
                else
                {
                    // A nil entry inside the length becomes the char '\0' rather than being
                    // skipped, so indices stay aligned with the Lua table.
                    a2Value = (char)0;
                }
                // Pops the element so the stack is back to its size before this round, keeping the
                // next key push in the same place.
                LuaDLL.lua_pop(L, 1);
                a2List.Add(a2Value);
                a2Count = a2Count + 1;
            }
            a2 = a2List.ToArray();
            int a3;
            // Slots 3 and 4 are the 0-based start and count inside the char array. With a 5-entry
            // table, 1 and 3 count Lua entries 2 to 4.
            a3 = LuaDLL.lua_tointeger(L, 3);
            int a4;
            a4 = LuaDLL.lua_tointeger(L, 4);
            int r1 = obj.GetByteCount(a2,a3,a4);
            LuaDLL.lua_pushinteger(L,r1);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int GetByteCount_2(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            string a2 = null;
            // Slot 2 is taken as a string. The count covers the whole string and includes no
            // preamble bytes.
            a2 = LuaDLL.lua_tostring(L, 2);
            int r1 = obj.GetByteCount(a2);
            LuaDLL.lua_pushinteger(L,r1);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int GetByteCount_3(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            char[] a2 = null;
            System.Collections.Generic.List<char> a2List = new System.Collections.Generic.List<char>();
            // Same table-to-char[] conversion as GetByteCount, reading every entry from 1 to the
            // table length.
            int a2Len = LuaDLL.lua_objlen(L, 2);
            int a2Count = 0;
            char a2Value = (char)0;
            while (a2Count < a2Len)
            {
                a2Value = (char)0;
                LuaDLL.lua_pushinteger(L, a2Count + 1);
                // Index -2 is relative: after the key push it names the value that was on top
                // before. That value is the table only when the table was the top slot on entry,
                // as when exactly two arguments are passed.
                LuaDLL.lua_gettable(L, -2);
                if (!LuaDLL.lua_isnoneornil(L, -1))
                {
                    a2Value = (char)Funcs.GetObj(L, -1);
                }
                else
                {
                    a2Value = (char)0;
                }
                LuaDLL.lua_pop(L, 1);
                a2List.Add(a2Value);
                a2Count = a2Count + 1;
            }
            a2 = a2List.ToArray();
            // Counts bytes for the entire array; no start or count is involved.
            int r1 = obj.GetByteCount(a2);
            LuaDLL.lua_pushinteger(L,r1);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int GetBytes(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            string a2 = null;
            a2 = LuaDLL.lua_tostring(L, 2);
            // Encodes the whole string with no preamble, so UTF8 turns "hi" into 2 bytes. The
            // result reaches Lua as a new ByteArray.
            byte[] r1 = obj.GetBytes(a2);
            if (r1 != null)
            {
                ByteArray r1Array = new ByteArray(r1);
                LuaStatic.addGameObject2Lua(L, r1Array, "ByteArray");
            }
            else
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int GetBytes_2(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            char[] a2 = null;
            System.Collections.Generic.List<char> a2List = new System.Collections.Generic.List<char>();
            int a2Len = LuaDLL.lua_objlen(L, 2);
            int a2Count = 0;
            char a2Value = (char)0;
            while (a2Count < a2Len)
            {
                a2Value = (char)0;
                LuaDLL.lua_pushinteger(L, a2Count + 1);
                // Relative lookup as in GetByteCount_3: the table must be the top slot when the
                // callback starts.
                LuaDLL.lua_gettable(L, -2);
                if (!LuaDLL.lua_isnoneornil(L, -1))
                {
                    a2Value = (char)Funcs.GetObj(L, -1);
                }
                else
                {
                    a2Value = (char)0;
                }
                LuaDLL.lua_pop(L, 1);
                a2List.Add(a2Value);
                a2Count = a2Count + 1;
            }
            a2 = a2List.ToArray();
            // Encodes every char of the array built from the table and returns the bytes wrapped
            // in a new ByteArray.
            byte[] r1 = obj.GetBytes(a2);
            if (r1 != null)
            {
                ByteArray r1Array = new ByteArray(r1);
                LuaStatic.addGameObject2Lua(L, r1Array, "ByteArray");
            }
            else
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int GetBytes_3(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            char[] a2 = null;
            System.Collections.Generic.List<char> a2List = new System.Collections.Generic.List<char>();
            int a2Len = LuaDLL.lua_objlen(L, 2);
            int a2Count = 0;
            char a2Value = (char)0;
            while (a2Count < a2Len)
            {
                a2Value = (char)0;
                LuaDLL.lua_pushinteger(L, a2Count + 1);
                // This variant uses the absolute slot 2, so extra arguments in slots 3 and 4 do
                // not change which table is read.
                LuaDLL.lua_gettable(L, 2);
                if (!LuaDLL.lua_isnoneornil(L, -1))
                {
                    a2Value = (char)Funcs.GetObj(L, -1);
                }
                else
                {
                    a2Value = (char)0;
                }
                LuaDLL.lua_pop(L, 1);
                a2List.Add(a2Value);
                a2Count = a2Count + 1;
            }
            a2 = a2List.ToArray();
            int a3;
            // 0-based start and count in the char array. A 4-entry table with 1 and 2 encodes Lua
            // entries 2 and 3.
            a3 = LuaDLL.lua_tointeger(L, 3);
            int a4;
            a4 = LuaDLL.lua_tointeger(L, 4);
            byte[] r1 = obj.GetBytes(a2,a3,a4);
            if (r1 != null)
            {
                ByteArray r1Array = new ByteArray(r1);
                LuaStatic.addGameObject2Lua(L, r1Array, "ByteArray");
            }
            else
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int GetBytes_4(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            char[] a2 = null;
            System.Collections.Generic.List<char> a2List = new System.Collections.Generic.List<char>();
            int a2Len = LuaDLL.lua_objlen(L, 2);
            int a2Count = 0;
            char a2Value = (char)0;
            while (a2Count < a2Len)
            {
                a2Value = (char)0;
                LuaDLL.lua_pushinteger(L, a2Count + 1);
                LuaDLL.lua_gettable(L, 2);
                if (!LuaDLL.lua_isnoneornil(L, -1))
                {
                    a2Value = (char)Funcs.GetObj(L, -1);
                }
                else
                {
                    a2Value = (char)0;
                }
                LuaDLL.lua_pop(L, 1);
                a2List.Add(a2Value);
                a2Count = a2Count + 1;
            }
            a2 = a2List.ToArray();
            int a3;
            a3 = LuaDLL.lua_tointeger(L, 3);
            int a4;
            a4 = LuaDLL.lua_tointeger(L, 4);
            byte[] a5 = null;
            ByteArray a5Array = null;
            // Slot 5 is the destination. For a ByteArray its bytes array is passed by reference,
            // so the encoded bytes land inside that userdata's buffer and Lua sees them
            // afterwards. The array from the string branch is not pushed back to Lua here, so only
            // the returned count reflects that write.
            if (LuaDLL.lua_isuserdata(L, 5))
            {
                a5Array = (ByteArray)Funcs.GetObj(L, 5);
                a5 = a5Array.bytes;
            }
            else if (LuaDLL.lua_isstring(L, 5))
            {
                a5 = LuaDLL.lua_tolstring(L, 5);
            }
            else
            {
                a5 = null;
            }
            int a6;
            // Slot 6 is the 0-based write position in the destination. The destination needs room
            // from there on, or .NET throws ArgumentException. For example, writing 3 bytes at
            // position 4 needs a length of at least 7.
            a6 = LuaDLL.lua_tointeger(L, 6);
            // Returns the number of bytes written, not the bytes themselves.
            int r1 = obj.GetBytes(a2,a3,a4,a5,a6);
            LuaDLL.lua_pushinteger(L,r1);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int GetCharCount(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            byte[] a2 = null;
            ByteArray a2Array = null;
            // Byte input follows the usual order: ByteArray userdata first, then a string or
            // number, and anything else becomes null.
            if (LuaDLL.lua_isuserdata(L, 2))
            {
                a2Array = (ByteArray)Funcs.GetObj(L, 2);
                a2 = a2Array.bytes;
            }
            else if (LuaDLL.lua_isstring(L, 2))
            {
                a2 = LuaDLL.lua_tolstring(L, 2);
            }
            else
            {
                a2 = null;
            }
            // Counts the chars the whole array decodes to. For UTF8, the three bytes of one
            // three-byte character give 1.
            int r1 = obj.GetCharCount(a2);
            LuaDLL.lua_pushinteger(L,r1);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int GetCharCount_2(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            byte[] a2 = null;
            ByteArray a2Array = null;
            if (LuaDLL.lua_isuserdata(L, 2))
            {
                a2Array = (ByteArray)Funcs.GetObj(L, 2);
                a2 = a2Array.bytes;
            }
            else if (LuaDLL.lua_isstring(L, 2))
            {
                a2 = LuaDLL.lua_tolstring(L, 2);
            }
            else
            {
                a2 = null;
            }
            int a3;
            // 0-based start and count within the bytes; 0 and the full length count the whole
            // array.
            a3 = LuaDLL.lua_tointeger(L, 3);
            int a4;
            a4 = LuaDLL.lua_tointeger(L, 4);
            int r1 = obj.GetCharCount(a2,a3,a4);
            LuaDLL.lua_pushinteger(L,r1);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int GetChars(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            byte[] a2 = null;
            ByteArray a2Array = null;
            if (LuaDLL.lua_isuserdata(L, 2))
            {
                a2Array = (ByteArray)Funcs.GetObj(L, 2);
                a2 = a2Array.bytes;
            }
            else if (LuaDLL.lua_isstring(L, 2))
            {
                // A Lua string here is treated as raw bytes, which are then decoded by the
                // receiver's encoding.
                a2 = LuaDLL.lua_tolstring(L, 2);
            }
            else
            {
                a2 = null;
            }
            char[] r1 = obj.GetChars(a2);
            int r1Count = 0;
            // Builds a 1-based Lua table from the decoded chars. For decoded "hi", the result is
            // t[1]='h' and t[2]='i'.
            LuaDLL.lua_newtable(L);
            foreach (char v in r1)
            {
                // Each char is pushed as a wrapped object tagged Char, not as a number or a
                // one-letter Lua string.
                LuaStatic.addGameObject2Lua(L, v, "Char"); 
                r1Count = r1Count + 1;
                LuaDLL.lua_pushnumber(L, r1Count);
                // After the index push the stack is table, value, index. Moving the index below
                // the value gives table, index, value, which settable at -3 stores as
                // table[index]=value and pops both, leaving the table on top.
                LuaDLL.lua_insert(L, -2);
                LuaDLL.lua_settable(L, -3);
            }
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int GetChars_2(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            byte[] a2 = null;
            ByteArray a2Array = null;
            if (LuaDLL.lua_isuserdata(L, 2))
            {
                a2Array = (ByteArray)Funcs.GetObj(L, 2);
                a2 = a2Array.bytes;
            }
            else if (LuaDLL.lua_isstring(L, 2))
            {
                a2 = LuaDLL.lua_tolstring(L, 2);
            }
            else
            {
                a2 = null;
            }
            int a3;
            a3 = LuaDLL.lua_tointeger(L, 3);
            int a4;
            a4 = LuaDLL.lua_tointeger(L, 4);
            // Decodes only bytes [a3, a3+a4), 0-based, and returns them as a new 1-based table
            // built the same way as in GetChars.
            char[] r1 = obj.GetChars(a2,a3,a4);
            int r1Count = 0;
            LuaDLL.lua_newtable(L);
            foreach (char v in r1)
            {
                LuaStatic.addGameObject2Lua(L, v, "Char"); 
                r1Count = r1Count + 1;
                LuaDLL.lua_pushnumber(L, r1Count);
                LuaDLL.lua_insert(L, -2);
                LuaDLL.lua_settable(L, -3);
            }
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int GetChars_3(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            byte[] a2 = null;
            ByteArray a2Array = null;
            if (LuaDLL.lua_isuserdata(L, 2))
            {
                a2Array = (ByteArray)Funcs.GetObj(L, 2);
                a2 = a2Array.bytes;
            }
            else if (LuaDLL.lua_isstring(L, 2))
            {
                a2 = LuaDLL.lua_tolstring(L, 2);
            }
            else
            {
                a2 = null;
            }
            int a3;
            a3 = LuaDLL.lua_tointeger(L, 3);
            int a4;
            a4 = LuaDLL.lua_tointeger(L, 4);
            char[] a5 = null;
            System.Collections.Generic.List<char> a5List = new System.Collections.Generic.List<char>();
            // The destination array is only as long as the Lua table in slot 5. The table must
            // therefore already hold at least a6 plus the number of decoded chars entries. An
            // empty table gives a zero-length array, and GetChars then throws ArgumentException
            // for any input that decodes to at least one char.
            int a5Len = LuaDLL.lua_objlen(L, 5);
            int a5Count = 0;
            char a5Value = (char)0;
            while (a5Count < a5Len)
            {
                a5Value = (char)0;
                LuaDLL.lua_pushinteger(L, a5Count + 1);
                LuaDLL.lua_gettable(L, 5);
                if (!LuaDLL.lua_isnoneornil(L, -1))
                {
                    a5Value = (char)Funcs.GetObj(L, -1);
                }
                else
                {
                    a5Value = (char)0;
                }
                LuaDLL.lua_pop(L, 1);
                a5List.Add(a5Value);
                a5Count = a5Count + 1;
            }
            a5 = a5List.ToArray();
            int a6;
            // Slot 6 is the 0-based position in the char array where decoding starts writing; 0
            // maps to Lua entry 1.
            a6 = LuaDLL.lua_tointeger(L, 6);
            // This decodes a2[a3 .. a3+a4) into the char array a5 starting at a6, and returns the
            // count of chars written. The char array is a copy built from the Lua table, and the
            // chars written are copied back into the Lua table.
            int r1 = obj.GetChars(a2,a3,a4,a5,a6);
            Funcs.SetArray(L, 5, a5, a6, r1);
            // Only the count goes back as a result; the decoded chars reach Lua through the table
            // update just above.
            LuaDLL.lua_pushinteger(L,r1);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int Clone(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // Encoding.Clone returns a writable copy even of a read-only encoding, so Lua can then
            // change its fallbacks through the setters above.
            object r1 = obj.Clone();
            // The tag defaults to the runtime type name, for example UTF8Encoding for a clone of
            // the UTF8 instance. A string in slot 2 overrides it, and so does a number, because
            // lua_isstring accepts numbers.
            string r1Name = r1 == null ? string.Empty : r1.GetType().Name;
            if (LuaDLL.lua_isstring(L, 2))
            {
                r1Name = LuaDLL.lua_tostring(L, 2);
            }
            if (r1 == null)
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            else
            {
                LuaStatic.addGameObject2Lua(L, r1, r1Name);            
            }
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int GetEncoding(IntPtr L)
        {
            int a1;
            // Slot 1 is a code page number. An unsupported one makes Encoding.GetEncoding throw,
            // and that exception propagates out of this callback.
            a1 = LuaDLL.lua_tointeger(L, 1);
            System.Text.Encoding r1 = System.Text.Encoding.GetEncoding(a1);
            // Same tag rule as Clone: runtime type name unless slot 2 holds a string.
            string r1Name = r1 == null ? string.Empty : r1.GetType().Name;
            if (LuaDLL.lua_isstring(L, 2))
            {
                r1Name = LuaDLL.lua_tostring(L, 2);
            }
            if (r1 == null)
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            else
            {
                LuaStatic.addGameObject2Lua(L, r1, r1Name);            
            }
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int GetEncodingByName(IntPtr L)
        {
            string a1 = null;
            // Looks the encoding up by its name string rather than a number. The Lua name
            // GetEncodingByName keeps it apart from the numeric GetEncoding entry.
            a1 = LuaDLL.lua_tostring(L, 1);
            System.Text.Encoding r1 = System.Text.Encoding.GetEncoding(a1);
            // Tag choice as in GetEncoding; a non-string slot 2 keeps the runtime type name.
            string r1Name = r1 == null ? string.Empty : r1.GetType().Name;
            if (LuaDLL.lua_isstring(L, 2))
            {
                r1Name = LuaDLL.lua_tostring(L, 2);
            }
            if (r1 == null)
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            else
            {
                LuaStatic.addGameObject2Lua(L, r1, r1Name);            
            }
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int GetEncodings(IntPtr L)
        {
            // Lists every encoding the runtime reports as a 1-based Lua table of EncodingInfo
            // objects, built with the same index, insert and settable steps as GetChars.
            System.Text.EncodingInfo[] r1 = System.Text.Encoding.GetEncodings();
            int r1Count = 0;
            LuaDLL.lua_newtable(L);
            foreach (System.Text.EncodingInfo v in r1)
            {
                if (v == null)
                {
                    // A null entry is stored as nil, so that index holds no value in the resulting
                    // table.
                    LuaStatic.addGameObject2Lua(L, null, string.Empty);
                }
                else
                {
                    LuaStatic.addGameObject2Lua(L, v, "EncodingInfo");            
                }
                r1Count = r1Count + 1;
                LuaDLL.lua_pushnumber(L, r1Count);
                LuaDLL.lua_insert(L, -2);
                LuaDLL.lua_settable(L, -3);
            }
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int GetMaxByteCount(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            int a2;
            // Slot 2 is a char count; the result is the most bytes that many chars could encode
            // to. A negative count makes .NET throw ArgumentOutOfRangeException.
            a2 = LuaDLL.lua_tointeger(L, 2);
            int r1 = obj.GetMaxByteCount(a2);
            LuaDLL.lua_pushinteger(L,r1);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int GetMaxCharCount(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            int a2;
            // Slot 2 is a byte count; the result is the most chars that many bytes could decode
            // to.
            a2 = LuaDLL.lua_tointeger(L, 2);
            int r1 = obj.GetMaxCharCount(a2);
            LuaDLL.lua_pushinteger(L,r1);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int GetPreamble(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            // Returns the encoding's preamble bytes. An encoding without one gives an empty array,
            // which is wrapped like any other array.
            byte[] r1 = obj.GetPreamble();
            if (r1 != null)
            {
                ByteArray r1Array = new ByteArray(r1);
                LuaStatic.addGameObject2Lua(L, r1Array, "ByteArray");
            }
            else
            {
                LuaStatic.addGameObject2Lua(L, null, string.Empty);
            }
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int GetString(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            byte[] a2 = null;
            ByteArray a2Array = null;
            if (LuaDLL.lua_isuserdata(L, 2))
            {
                a2Array = (ByteArray)Funcs.GetObj(L, 2);
                a2 = a2Array.bytes;
            }
            else if (LuaDLL.lua_isstring(L, 2))
            {
                a2 = LuaDLL.lua_tolstring(L, 2);
            }
            else
            {
                a2 = null;
            }
            // Decodes the whole byte input and pushes the resulting .NET string as a Lua string.
            string r1 = obj.GetString(a2);
            LuaDLL.lua_pushstring(L,r1);
            return 1;
        }

        [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
        public static int GetString_2(IntPtr L)
        {
            System.Text.Encoding obj = Funcs.GetObj(L,1) as System.Text.Encoding;
            if (obj == null)
            {
                LuaStatic.traceback(L, "nullobj call");
                LuaDLL.lua_error(L);
                return 1;
            }
            byte[] a2 = null;
            ByteArray a2Array = null;
            if (LuaDLL.lua_isuserdata(L, 2))
            {
                a2Array = (ByteArray)Funcs.GetObj(L, 2);
                a2 = a2Array.bytes;
            }
            else if (LuaDLL.lua_isstring(L, 2))
            {
                a2 = LuaDLL.lua_tolstring(L, 2);
            }
            else
            {
                a2 = null;
            }
            int a3;
            // Slots 3 and 4 select the 0-based start and count. With bytes of "hello", 1 and 3
            // decode to "ell" under a single-byte encoding.
            a3 = LuaDLL.lua_tointeger(L, 3);
            int a4;
            a4 = LuaDLL.lua_tointeger(L, 4);
            string r1 = obj.GetString(a2,a3,a4);
            LuaDLL.lua_pushstring(L,r1);
            return 1;
        }

        public static void Register(IntPtr L)
        {
            // Builds one method table with a field per callback, named as Lua will call it;
            // overloads carry the _2, _3 and _4 suffixes because Lua has no overload resolution.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_IsReadOnly));
            LuaDLL.lua_setfield(L, -2, "get_IsReadOnly");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_IsSingleByte));
            LuaDLL.lua_setfield(L, -2, "get_IsSingleByte");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_DecoderFallback));
            LuaDLL.lua_setfield(L, -2, "get_DecoderFallback");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_DecoderFallback));
            LuaDLL.lua_setfield(L, -2, "set_DecoderFallback");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_EncoderFallback));
            LuaDLL.lua_setfield(L, -2, "get_EncoderFallback");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_EncoderFallback));
            LuaDLL.lua_setfield(L, -2, "set_EncoderFallback");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_BodyName));
            LuaDLL.lua_setfield(L, -2, "get_BodyName");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_CodePage));
            LuaDLL.lua_setfield(L, -2, "get_CodePage");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_EncodingName));
            LuaDLL.lua_setfield(L, -2, "get_EncodingName");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_HeaderName));
            LuaDLL.lua_setfield(L, -2, "get_HeaderName");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_IsBrowserDisplay));
            LuaDLL.lua_setfield(L, -2, "get_IsBrowserDisplay");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_IsBrowserSave));
            LuaDLL.lua_setfield(L, -2, "get_IsBrowserSave");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_IsMailNewsDisplay));
            LuaDLL.lua_setfield(L, -2, "get_IsMailNewsDisplay");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_IsMailNewsSave));
            LuaDLL.lua_setfield(L, -2, "get_IsMailNewsSave");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_WebName));
            LuaDLL.lua_setfield(L, -2, "get_WebName");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_WindowsCodePage));
            LuaDLL.lua_setfield(L, -2, "get_WindowsCodePage");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_ASCII));
            LuaDLL.lua_setfield(L, -2, "get_ASCII");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_BigEndianUnicode));
            LuaDLL.lua_setfield(L, -2, "get_BigEndianUnicode");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_Default));
            LuaDLL.lua_setfield(L, -2, "get_Default");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_UTF7));
            LuaDLL.lua_setfield(L, -2, "get_UTF7");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_UTF8));
            LuaDLL.lua_setfield(L, -2, "get_UTF8");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_Unicode));
            LuaDLL.lua_setfield(L, -2, "get_Unicode");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_UTF32));
            LuaDLL.lua_setfield(L, -2, "get_UTF32");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(Convert));
            LuaDLL.lua_setfield(L, -2, "Convert");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(Convert_2));
            LuaDLL.lua_setfield(L, -2, "Convert_2");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetByteCount));
            LuaDLL.lua_setfield(L, -2, "GetByteCount");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetByteCount_2));
            LuaDLL.lua_setfield(L, -2, "GetByteCount_2");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetByteCount_3));
            LuaDLL.lua_setfield(L, -2, "GetByteCount_3");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetBytes));
            LuaDLL.lua_setfield(L, -2, "GetBytes");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetBytes_2));
            LuaDLL.lua_setfield(L, -2, "GetBytes_2");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetBytes_3));
            LuaDLL.lua_setfield(L, -2, "GetBytes_3");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetBytes_4));
            LuaDLL.lua_setfield(L, -2, "GetBytes_4");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetCharCount));
            LuaDLL.lua_setfield(L, -2, "GetCharCount");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetCharCount_2));
            LuaDLL.lua_setfield(L, -2, "GetCharCount_2");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetChars));
            LuaDLL.lua_setfield(L, -2, "GetChars");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetChars_2));
            LuaDLL.lua_setfield(L, -2, "GetChars_2");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetChars_3));
            LuaDLL.lua_setfield(L, -2, "GetChars_3");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(Clone));
            LuaDLL.lua_setfield(L, -2, "Clone");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetEncoding));
            LuaDLL.lua_setfield(L, -2, "GetEncoding");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetEncodingByName));
            LuaDLL.lua_setfield(L, -2, "GetEncodingByName");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetEncodings));
            LuaDLL.lua_setfield(L, -2, "GetEncodings");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetMaxByteCount));
            LuaDLL.lua_setfield(L, -2, "GetMaxByteCount");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetMaxCharCount));
            LuaDLL.lua_setfield(L, -2, "GetMaxCharCount");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetPreamble));
            LuaDLL.lua_setfield(L, -2, "GetPreamble");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetString));
            LuaDLL.lua_setfield(L, -2, "GetString");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetString_2));
            LuaDLL.lua_setfield(L, -2, "GetString_2");
            // Adds unbind, which runs LuaStatic.removeGameObjectFrameCache rather than an Encoding
            // member.
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.removeGameObjectFrameCache));
            LuaDLL.lua_setfield(L, -2, "unbind");
            // Copies the method table so one copy can be stored as the global mtEncoding while the
            // other stays on the stack for the next step.
            LuaDLL.lua_pushvalue(L, -1);
            LuaDLL.lua_setglobal(L, "mtEncoding");
            // Creates a second table whose __index points at the method table and publishes it as
            // mtpEncoding, so any table using it as a metatable reaches these methods. The final
            // pop removes the method table and leaves the stack as it was on entry.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_setfield(L, -2, "__index");
            LuaDLL.lua_setglobal(L, "mtpEncoding");
            LuaDLL.lua_pop(L, 1);
        }
        public static void SetMtLink(IntPtr L)
        {
            // Stack work: the method table M is fetched, then a new class table N with name
            // "Encoding" and a __gc handler (LuaStatic.GameObjectGC) is built, then a third table
            // S is created.
            LuaDLL.lua_getglobal(L, "mtEncoding");
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstring(L,"Encoding");
            LuaDLL.lua_setfield(L, -2, "name");
            LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.GameObjectGC));
            LuaDLL.lua_setfield(L, -2, "__gc");
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_getglobal(L, "createcstable");
            // Each push at -4 copies the next of M, N and S in turn, because every push shifts the
            // stack by one. createcstable is therefore called with (M, N, S) and asked for no
            // results.
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pcall(L, 3, 0, 0);
            // Pops S and sets it as the metatable of N, which is then published as the global
            // Encoding. The last pop drops M, leaving the stack as it was on entry.
            LuaDLL.lua_setmetatable(L, -2);
            LuaDLL.lua_setglobal(L, "Encoding");
            LuaDLL.lua_pop(L, 1);
        }
    }
}
