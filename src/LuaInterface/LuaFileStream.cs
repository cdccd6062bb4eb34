/*
 * Exposes System.IO.FileStream to a Lua state through static callbacks. Each callback reads its
 * arguments from fixed Lua stack slots, calls the matching FileStream member, and returns how many
 * values it pushed. For instance members, slot 1 holds the target stream, which is fetched with
 * Funcs.GetObj and cast. If that target is missing or not a FileStream, the callback logs a
 * traceback and raises a Lua error. Register must run before SetMtLink: Register builds the
 * function table and publishes it as globals mtFileStream and mtpFileStream, and SetMtLink then
 * reads mtFileStream back, chains it onto mtpStream and publishes a global FileStream table.
 */
using System;
// for FileStream FileInfo
using System.IO;
using System.Runtime.CompilerServices;
using LuaInterface;
using MonoPInvokeCallbackAttribute = AOT.MonoPInvokeCallbackAttribute;


namespace LuaInterface
{
public class LuaFileStream
{
    /// <summary>
    /// Holds the same dictionary instance as LuaStatic.objs, because the field is assigned that
    /// reference, so entries added through either name are visible through both.
    /// </summary>
    public static readonly System.Collections.Generic.Dictionary<Int64,System.Object> objs = LuaInterface.LuaStatic.objs;
    /// <summary>
    /// Each callback's return value is the number of Lua results it left on the stack: 1 for
    /// getters and constructors, 0 for setters and void calls.
    /// </summary>
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int get_CanRead(IntPtr L)
    {
        // The "as" cast yields null both when slot 1 resolves to nothing and when it resolves to
        // an object of another type, so both cases take the error path.
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            // Reports the failing call with a traceback before lua_error raises, so the Lua side
            // sees where the call on a missing object came from.
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }

        LuaDLL.lua_pushboolean(L,o.CanRead);

        return 1;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int get_CanWrite(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }

        LuaDLL.lua_pushboolean(L,o.CanWrite);

        return 1;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int get_CanSeek(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }

        LuaDLL.lua_pushboolean(L,o.CanSeek);

        return 1;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int get_IsAsync(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }

        LuaDLL.lua_pushboolean(L,o.IsAsync);

        return 1;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int get_Name(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }

        LuaDLL.lua_pushstring(L,o.Name);

        return 1;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int get_Length(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }

        // Length is a long and is handed to Lua as a number value rather than an integer.
        LuaDLL.lua_pushnumber(L,o.Length);

        return 1;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int get_Position(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }

        LuaDLL.lua_pushnumber(L,o.Position);

        return 1;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int set_Position(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }

        // The Lua number is truncated toward zero by the cast, so 10.9 seeks to byte 10. A
        // non-numeric argument reads as 0 and rewinds the stream.
        o.Position=(long)LuaDLL.lua_tonumber(L,2);

        return 0;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int get_Handle(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }

        // The raw OS handle is wrapped as a Lua object tagged "IntPtr" rather than converted to a
        // number.
        LuaStatic.addGameObject2Lua(L,o.Handle,"IntPtr");

        return 1;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int get_SafeFileHandle(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }

        // A missing handle is still pushed through addGameObject2Lua, with a null object and an
        // empty type name, so Lua always receives exactly one result.
        if(o.SafeFileHandle==null)
        {
            LuaStatic.addGameObject2Lua(L,null,String.Empty);
        }
        else
        {
            LuaStatic.addGameObject2Lua(L,o.SafeFileHandle,"SafeFileHandle");
        }

        return 1;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int BeginRead(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }
        byte[] array=null;
        ByteArray luaArray=null;
        // The buffer in slot 2 may be a ByteArray userdata, whose bytes array is handed to the
        // stream, or a Lua string converted by lua_tolstring. Any other value leaves the buffer
        // null, which BeginRead rejects with an ArgumentNullException.
        if(LuaDLL.lua_isuserdata(L,2))
        {
            // This direct cast throws an InvalidCastException if the userdata resolves to
            // something other than a ByteArray.
            luaArray=(ByteArray)Funcs.GetObj(L,2);
            array=luaArray.bytes;
        }
        else if(LuaDLL.lua_isstring(L,2))
        {
            array=LuaDLL.lua_tolstring(L,2);
        }
        else
        {
            array=null;
        }
        int offset=0;
        // lua_tointeger yields 0 for a missing or non-numeric argument, so omitting offset reads
        // into the start of the buffer.
        offset=LuaDLL.lua_tointeger(L,3);
        int numBytes=0;
        numBytes=LuaDLL.lua_tointeger(L,4);
        System.AsyncCallback callback=null;
        // The callback is optional. A nil or absent slot 5 starts the read with no completion
        // callback, while any other value must resolve to an AsyncCallback or the cast throws.
        if(!LuaDLL.lua_isnoneornil(L,5))
        {
            callback=(System.AsyncCallback)Funcs.GetObj(L,5);
        }
        else
        {
            callback=null;
        }
        System.Object state=null;
        // The state object is optional and is handed back unchanged through the IAsyncResult's
        // AsyncState.
        if(!LuaDLL.lua_isnoneornil(L,6))
        {
            state=Funcs.GetObj(L,6);
        }
        else
        {
            state=null;
        }
        var r=o.BeginRead(array,offset,numBytes,callback,state);
        // The result is registered under its runtime type name unless slot 7 holds a string. For
        // example, passing "IAsyncResult" there tags the returned object with that name instead.
        String resulttype=r.GetType().Name;
        if(LuaDLL.lua_isstring(L,7))
        {
            resulttype=LuaDLL.lua_tostring(L,7);
        }

        if(r==null)
        {
            LuaStatic.addGameObject2Lua(L,null,String.Empty);
        }
        else
        {
            LuaStatic.addGameObject2Lua(L,r,resulttype);
        }

        return 1;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int BeginWrite(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }
        byte[] array=null;
        ByteArray luaArray=null;
        // Takes the same argument layout as BeginRead: slot 2 is the buffer, 3 the offset, 4 the
        // byte count, 5 the optional callback, 6 the optional state and 7 an optional type-name
        // override for the result.
        if(LuaDLL.lua_isuserdata(L,2))
        {
            luaArray=(ByteArray)Funcs.GetObj(L,2);
            array=luaArray.bytes;
        }
        else if(LuaDLL.lua_isstring(L,2))
        {
            array=LuaDLL.lua_tolstring(L,2);
        }
        else
        {
            array=null;
        }
        int offset=0;
        offset=LuaDLL.lua_tointeger(L,3);
        int numBytes=0;
        numBytes=LuaDLL.lua_tointeger(L,4);
        System.AsyncCallback callback=null;
        if(!LuaDLL.lua_isnoneornil(L,5))
        {
            callback=(System.AsyncCallback)Funcs.GetObj(L,5);
        }
        else
        {
            callback=null;
        }
        System.Object state=null;
        if(!LuaDLL.lua_isnoneornil(L,6))
        {
            state=Funcs.GetObj(L,6);
        }
        else
        {
            state=null;
        }
        var r=o.BeginWrite(array,offset,numBytes,callback,state);
        String resulttype=r.GetType().Name;
        if(LuaDLL.lua_isstring(L,7))
        {
            resulttype=LuaDLL.lua_tostring(L,7);
        }

        if(r==null)
        {
            LuaStatic.addGameObject2Lua(L,null,String.Empty);
        }
        else
        {
            LuaStatic.addGameObject2Lua(L,r,resulttype);
        }

        return 1;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int EndRead(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }

        System.IAsyncResult asyncResult=null;
        // Slot 2 must be the object returned by BeginRead. An absent value passes null, which
        // EndRead rejects.
        if(!LuaDLL.lua_isnoneornil(L,2))
        {
            asyncResult=(System.IAsyncResult)Funcs.GetObj(L,2);
        }
        else
        {
            asyncResult=null;
        }
        // Blocks until the read finishes and returns the bytes read, which is 0 once the end of
        // the file is reached.
        int retv=o.EndRead(asyncResult);
            LuaDLL.lua_pushinteger(L,retv);

        return 1;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int EndWrite(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }

        System.IAsyncResult asyncResult=null;
        if(!LuaDLL.lua_isnoneornil(L,2))
        {
            asyncResult=(System.IAsyncResult)Funcs.GetObj(L,2);
        }
        else
        {
            asyncResult=null;
        }
        // Waits for the write started by BeginWrite to complete. Nothing is pushed, so Lua
        // receives no results.
        o.EndWrite(asyncResult);

        return 0;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int Flush(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }

                // Pushes any buffered bytes out to the file. Nothing is returned to Lua.
                o.Flush();

        return 0;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int Close(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }

                // After this call the Lua object still refers to the closed stream, and further
                // member calls on it throw ObjectDisposedException.
                o.Close();

        return 0;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int Lock(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }

        long position=0;
        // Both bounds arrive as Lua numbers truncated to long. Unlock must later be given the same
        // position and length to release this range.
        position=(long)LuaDLL.lua_tonumber(L,2);
        long length=0;
        length=(long)LuaDLL.lua_tonumber(L,3);
        o.Lock(position,length);

        return 0;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int Read(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }
        byte[] array=null;
        ByteArray luaArray=null;
        // Takes the same buffer forms as BeginRead: a ByteArray userdata or a Lua string in slot
        // 2, with anything else leaving the buffer null.
        if(LuaDLL.lua_isuserdata(L,2))
        {
            luaArray=(ByteArray)Funcs.GetObj(L,2);
            array=luaArray.bytes;
        }
        else if(LuaDLL.lua_isstring(L,2))
        {
            array=LuaDLL.lua_tolstring(L,2);
        }
        else
        {
            array=null;
        }
        int offset=0;
        offset=LuaDLL.lua_tointeger(L,3);
        int count=0;
        count=LuaDLL.lua_tointeger(L,4);
        // Returns how many bytes were actually read. For example, offset 0 and count 16 at the
        // start of a 10-byte file push 10, and a further call pushes 0.
        int retv=o.Read(array,offset,count);
            LuaDLL.lua_pushinteger(L,retv);

        return 1;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int ReadByte(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }

        // Pushes the next byte as 0 to 255, or -1 at the end of the stream.
        int retv=o.ReadByte();
            LuaDLL.lua_pushinteger(L,retv);

        return 1;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int Seek(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }

        long offset=0;
        offset=(long)LuaDLL.lua_tonumber(L,2);
        SeekOrigin origin=SeekOrigin.Begin;
        // The origin is passed as the SeekOrigin integer: 0 is Begin, 1 is Current and 2 is End.
        // For example, Seek(-4, 2) on a 100-byte file moves to and pushes 96.
        origin=(SeekOrigin)LuaDLL.lua_tointeger(L,3);
        long retv=o.Seek(offset,origin);
            LuaDLL.lua_pushnumber(L,retv);

        return 1;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int SetLength(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }

        long value=0;
        // Truncates or extends the file to the given byte count. A fractional Lua number is cut
        // toward zero first.
        value=(long)LuaDLL.lua_tonumber(L,2);
        o.SetLength(value);

        return 0;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int Unlock(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }

        long position=0;
        // Must match a range earlier passed to Lock, as the same position and length.
        position=(long)LuaDLL.lua_tonumber(L,2);
        long length=0;
        length=(long)LuaDLL.lua_tonumber(L,3);
        o.Unlock(position,length);

        return 0;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int Write(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }
        byte[] array=null;
        ByteArray luaArray=null;
        // Accepts the same buffer forms as Read. Bytes from offset up to offset+count are written
        // from that array.
        if(LuaDLL.lua_isuserdata(L,2))
        {
            luaArray=(ByteArray)Funcs.GetObj(L,2);
            array=luaArray.bytes;
        }
        else if(LuaDLL.lua_isstring(L,2))
        {
            array=LuaDLL.lua_tolstring(L,2);
        }
        else
        {
            array=null;
        }
        int offset=0;
        offset=LuaDLL.lua_tointeger(L,3);
        int count=0;
        count=LuaDLL.lua_tointeger(L,4);
        o.Write(array,offset,count);

        return 0;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int WriteByte(IntPtr L)
    {
        FileStream o= Funcs.GetObj(L,1) as FileStream;
        if(o==null)
        {
            LuaStatic.traceback(L,"nullobj call");
            LuaDLL.lua_error(L);
            return 1;
        }

        byte value=0;
        // The cast keeps only the low 8 bits in C#'s default unchecked context, so 300 writes 44
        // and -1 writes 255.
        value=(byte)LuaDLL.lua_tointeger(L,2);
        o.WriteByte(value);

        return 0;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int FileStream(IntPtr L)
    {
        String path=null;
        // The path comes from slot 1 and the FileMode from the integer in slot 2: 1 CreateNew, 2
        // Create, 3 Open, 4 OpenOrCreate, 5 Truncate, 6 Append. A missing mode reads as 0, which
        // is not a defined FileMode, so the constructor throws.
        path=LuaDLL.lua_tostring(L,1);
        FileMode mode=default(FileMode);
        mode=(FileMode)LuaDLL.lua_tointeger(L,2);
        FileStream obj=new FileStream(path,mode);

        // Tags the new stream as "FileStream" so later calls that pass it in slot 1 can fetch it
        // back through Funcs.GetObj.
        LuaStatic.addGameObject2Lua(L,obj,"FileStream");
        return 1;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int FileStream2(IntPtr L)
    {
        String path=null;
        path=LuaDLL.lua_tostring(L,1);
        FileMode mode=default(FileMode);
        mode=(FileMode)LuaDLL.lua_tointeger(L,2);
        FileAccess access=default(FileAccess);
        // Slot 3 is the FileAccess integer: 1 Read, 2 Write, 3 ReadWrite.
        access=(FileAccess)LuaDLL.lua_tointeger(L,3);
        FileStream obj=new FileStream(path,mode,access);

        LuaStatic.addGameObject2Lua(L,obj,"FileStream");
        return 1;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int FileStream3(IntPtr L)
    {
        String path=null;
        path=LuaDLL.lua_tostring(L,1);
        FileMode mode=default(FileMode);
        mode=(FileMode)LuaDLL.lua_tointeger(L,2);
        FileAccess access=default(FileAccess);
        access=(FileAccess)LuaDLL.lua_tointeger(L,3);
        FileShare share=FileShare.None;
        // FileShare values are flags that combine by adding them, so 1 (Read) plus 4 (Delete)
        // gives 5.
        share=(FileShare)LuaDLL.lua_tointeger(L,4);
        FileStream obj=new FileStream(path,mode,access,share);

        LuaStatic.addGameObject2Lua(L,obj,"FileStream");
        return 1;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int FileStream4(IntPtr L)
    {
        String path=null;
        path=LuaDLL.lua_tostring(L,1);
        FileMode mode=default(FileMode);
        mode=(FileMode)LuaDLL.lua_tointeger(L,2);
        FileAccess access=default(FileAccess);
        access=(FileAccess)LuaDLL.lua_tointeger(L,3);
        FileShare share=FileShare.None;
        share=(FileShare)LuaDLL.lua_tointeger(L,4);
        int bufferSize=0;
        // Adds a buffer size in bytes, read from slot 5, to the FileStream3 arguments.
        bufferSize=LuaDLL.lua_tointeger(L,5);
        FileStream obj=new FileStream(path,mode,access,share,bufferSize);

        LuaStatic.addGameObject2Lua(L,obj,"FileStream");
        return 1;
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    public static int FileStream5(IntPtr L)
    {
        String path=null;
        path=LuaDLL.lua_tostring(L,1);
        FileMode mode=default(FileMode);
        mode=(FileMode)LuaDLL.lua_tointeger(L,2);
        FileAccess access=default(FileAccess);
        access=(FileAccess)LuaDLL.lua_tointeger(L,3);
        FileShare share=FileShare.None;
        share=(FileShare)LuaDLL.lua_tointeger(L,4);
        int bufferSize=0;
        bufferSize=LuaDLL.lua_tointeger(L,5);
        bool useAsync=false;
        // Lua truthiness applies here: only nil and false give false, so passing 0 still opens the
        // stream asynchronously.
        useAsync=LuaDLL.lua_toboolean(L,6);
        FileStream obj=new FileStream(path,mode,access,share,bufferSize,useAsync);

        LuaStatic.addGameObject2Lua(L,obj,"FileStream");
        return 1;
    }
    public static void Register(IntPtr L)
    {
        // Builds the function table on top of the stack. Each push and setfield pair stores one
        // callback into it under the name Lua code uses.
        LuaDLL.lua_newtable(L);
        LuaDLL.lua_pushstdcallcfunction(L,get_CanRead);
        LuaDLL.lua_setfield(L,-2,"get_CanRead");
        LuaDLL.lua_pushstdcallcfunction(L,get_CanWrite);
        LuaDLL.lua_setfield(L,-2,"get_CanWrite");
        LuaDLL.lua_pushstdcallcfunction(L,get_CanSeek);
        LuaDLL.lua_setfield(L,-2,"get_CanSeek");
        LuaDLL.lua_pushstdcallcfunction(L,get_IsAsync);
        LuaDLL.lua_setfield(L,-2,"get_IsAsync");
        LuaDLL.lua_pushstdcallcfunction(L,get_Name);
        LuaDLL.lua_setfield(L,-2,"get_Name");
        LuaDLL.lua_pushstdcallcfunction(L,get_Length);
        LuaDLL.lua_setfield(L,-2,"get_Length");
        LuaDLL.lua_pushstdcallcfunction(L,get_Position);
        LuaDLL.lua_setfield(L,-2,"get_Position");
        LuaDLL.lua_pushstdcallcfunction(L,set_Position);
        LuaDLL.lua_setfield(L,-2,"set_Position");
        LuaDLL.lua_pushstdcallcfunction(L,get_Handle);
        LuaDLL.lua_setfield(L,-2,"get_Handle");
        LuaDLL.lua_pushstdcallcfunction(L,get_SafeFileHandle);
        LuaDLL.lua_setfield(L,-2,"get_SafeFileHandle");
        LuaDLL.lua_pushstdcallcfunction(L,BeginRead);
        LuaDLL.lua_setfield(L,-2,"BeginRead");
        LuaDLL.lua_pushstdcallcfunction(L,BeginWrite);
        LuaDLL.lua_setfield(L,-2,"BeginWrite");
        LuaDLL.lua_pushstdcallcfunction(L,EndRead);
        LuaDLL.lua_setfield(L,-2,"EndRead");
        LuaDLL.lua_pushstdcallcfunction(L,EndWrite);
        LuaDLL.lua_setfield(L,-2,"EndWrite");
        LuaDLL.lua_pushstdcallcfunction(L,Flush);
        LuaDLL.lua_setfield(L,-2,"Flush");
        LuaDLL.lua_pushstdcallcfunction(L,Close);
        LuaDLL.lua_setfield(L,-2,"Close");
        LuaDLL.lua_pushstdcallcfunction(L,Lock);
        LuaDLL.lua_setfield(L,-2,"Lock");
        LuaDLL.lua_pushstdcallcfunction(L,Read);
        LuaDLL.lua_setfield(L,-2,"Read");
        LuaDLL.lua_pushstdcallcfunction(L,ReadByte);
        LuaDLL.lua_setfield(L,-2,"ReadByte");
        LuaDLL.lua_pushstdcallcfunction(L,Seek);
        LuaDLL.lua_setfield(L,-2,"Seek");
        LuaDLL.lua_pushstdcallcfunction(L,SetLength);
        LuaDLL.lua_setfield(L,-2,"SetLength");
        LuaDLL.lua_pushstdcallcfunction(L,Unlock);
        LuaDLL.lua_setfield(L,-2,"Unlock");
        LuaDLL.lua_pushstdcallcfunction(L,Write);
        LuaDLL.lua_setfield(L,-2,"Write");
        LuaDLL.lua_pushstdcallcfunction(L,WriteByte);
        LuaDLL.lua_setfield(L,-2,"WriteByte");
        LuaDLL.lua_pushstdcallcfunction(L,FileStream);
        LuaDLL.lua_setfield(L,-2,"FileStream");
        LuaDLL.lua_pushstdcallcfunction(L,FileStream2);
        LuaDLL.lua_setfield(L,-2,"FileStream2");
        LuaDLL.lua_pushstdcallcfunction(L,FileStream3);
        LuaDLL.lua_setfield(L,-2,"FileStream3");
        LuaDLL.lua_pushstdcallcfunction(L,FileStream4);
        LuaDLL.lua_setfield(L,-2,"FileStream4");
        LuaDLL.lua_pushstdcallcfunction(L,FileStream5);
        LuaDLL.lua_setfield(L,-2,"FileStream5");
        // Lua code frees a binding by calling "unbind" on it, which is routed to
        // LuaStatic.removeGameObjectFrameCache.
        LuaDLL.lua_pushstdcallcfunction(L,LuaStatic.removeGameObjectFrameCache);
        LuaDLL.lua_setfield(L,-2,"unbind");
        // Pushes a copy of the table, because setglobal pops its value and the original must stay
        // on the stack for the proxy built next.
        LuaDLL.lua_pushvalue(L,-1);
        LuaDLL.lua_setglobal(L,"mtFileStream");
        // Creates mtpFileStream, a table whose __index points at the function table, so any table
        // given it as a metatable looks up these callbacks.
        LuaDLL.lua_newtable(L);
        LuaDLL.lua_pushvalue(L,-2);
        LuaDLL.lua_setfield(L,-2,"__index");
        LuaDLL.lua_setglobal(L,"mtpFileStream");
        // Pops the original function table, leaving the stack as it was before Register.
        LuaDLL.lua_pop(L,1);
    }
    public static void SetMtLink(IntPtr L)
    {
        // The stack ends up as mtFileStream with mtpStream above it. setmetatable then pops
        // mtpStream, so names missing from this table are looked up through the Stream bindings.
        // If mtpStream is nil at this point, no such link is made.
        LuaDLL.lua_getglobal(L,"mtFileStream");
        LuaDLL.lua_getglobal(L,"mtpStream");
        LuaDLL.lua_setmetatable(L,-2);
        // Creates the public FileStream table, carrying its type name and a __gc hook that routes
        // collection to LuaStatic.GameObjectGC.
        LuaDLL.lua_newtable(L);
        LuaDLL.lua_pushstring(L,"FileStream");
        LuaDLL.lua_setfield(L,-2,"name");
        LuaDLL.lua_pushstdcallcfunction(L,LuaStatic.GameObjectGC);
        LuaDLL.lua_setfield(L,-2,"__gc");
        // Creates a second empty table that will become the metatable of the public table.
        LuaDLL.lua_newtable(L);
        LuaDLL.lua_getglobal(L,"createcstable");
        // Each pushvalue(-4) reaches three slots down as the stack grows, so createcstable
        // receives mtFileStream, the public table and the empty table, in that order.
        LuaDLL.lua_pushvalue(L,-4);
        LuaDLL.lua_pushvalue(L,-4);
        LuaDLL.lua_pushvalue(L,-4);
        // pcall leaves no results, so the stack is back to mtFileStream, the public table and the
        // metatable.
        LuaDLL.lua_pcall(L,3,0,0);
        // Pops the metatable and attaches it to the public table, which setglobal then publishes
        // as FileStream. The final pop removes mtFileStream.
        LuaDLL.lua_setmetatable(L,-2);
        LuaDLL.lua_setglobal(L,"FileStream");
        LuaDLL.lua_pop(L,1);
    }
}
}
