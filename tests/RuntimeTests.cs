/*
 * Tests the Lua runtime that ECGameInst starts. It covers running an entry file, and turning
 * nil-object calls and C# exceptions into Lua errors that leave the state usable. It also covers
 * logging errors from Lua functions called from C#, get and set access on C# members through the
 * class tables, and releasing objects from LuaStatic.objs.
 */
using System;
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>The Lua runtime: start, error path, createcstable, the object table.</summary>
public class RuntimeTests : LuaTest
{
    [Fact]
    public void StartRunsTheEntryFileAndRegistersTheBindings()
    {
        string dir = TempDir();
        System.IO.File.WriteAllText(dir + "/entry.lua", "entry_ran = FileMode.Create + 1");
        // The harness's game is dropped so that a new ECGameInst can have its entry file set
        // before the frame that starts it.
        PlayerLoop.Reset();
        new GameObject("GameInst").AddComponent<ECGameInst>().EntryLuaFile = dir + "/entry.lua";
        PlayerLoop.RunFrame(0.1f);
        // The entry file ran and saw the bindings: FileMode.Create is 2, so entry_ran is 3.
        Assert.Equal("3", Lua("return entry_ran"));
        Assert.Equal("FileInfo", Lua("return FileInfo.name"));
    }

    [Fact]
    public void NilObjectCallRaisesLuaErrorWithTraceback()
    {
        string e = LuaError("FileInfo.Delete(nil)");
        Assert.StartsWith("nullobj call", e);
        Assert.Contains("stack traceback", e);
        // pcall catches the nil-object error, and the chunk carries on to return normally.
        Assert.Equal("after", Lua("pcall(FileInfo.Delete, nil) return 'after'"));
    }

    [Fact]
    public void CSharpExceptionBecomesLuaError()
    {
        string e = LuaError("FileInfo.FileInfo(nil)");
        // The loop counts an outer failure on each of 200 runs, with a collection every 50 runs,
        // to show repeated nested errors leave the state working.
        Assert.Contains("Value cannot be null", e);
        // Errors from inside catch blocks and nested pcalls, many times over, leave the state usable.
        Assert.Equal("200", Lua(@"local n = 0
            for i = 1, 200 do
                if not pcall(function() pcall(FileInfo.Delete, nil) FileInfo.FileInfo(nil) end) then n = n + 1 end
                if i % 50 == 0 then collectgarbage() end
            end
            return n"));
    }

    [Fact]
    public void LuaErrorInsideCSharpCallComesBackWithoutEndingTheProcess()
    {
        string dir = TempDir();
        // The wrapper indexes the byte array as a table: Lua's error, then a C# exception, in one state.
        Assert.Equal("false,attempt to index a userdata value,false", Lua($@"local sw = StreamWriter.StreamWriter(FileStream.FileStream('{dir}/x.txt', FileMode.Create))
            local ok, e = pcall(StreamWriter.Write_3, sw, Encoding.UTF8:GetBytes('xyz'))
            return ok, e, (pcall(FileInfo.FileInfo, nil))"));
        // After both kinds of error, a later C# exception still arrives as a Lua error.
        Assert.Contains("Value cannot be null", LuaError("FileInfo.FileInfo(nil)"));
    }

    [Fact]
    public void MissingEntryFileIsLoggedAndTheGameGoesOn()
    {
        PlayerLoop.Reset();
        new GameObject("GameInst").AddComponent<ECGameInst>().EntryLuaFile = "no_such.lua";
        PlayerLoop.RunFrame(0.1f);
        // A missing entry file produces this error log, but start still registers the bindings.
        Assert.Contains("Error: cannot open no_such.lua: No such file or directory", Logs);
        Assert.Equal("FileInfo", Lua("return FileInfo.name"));
    }

    [Fact]
    public void ErrorInCalledLuaFunctionIsLoggedAndCallReturns()
    {
        Lua("function Boom() error('boom') end");
        LuaDLL.lua_getglobal(L, "Boom");
        // The function pushed just above is counted out, so this is the stack height before the
        // push.
        int top = LuaDLL.lua_gettop(L) - 1;
        wLua.L.Call(0);
        // Call pops the function even though it failed, and its error goes to the log instead of
        // being thrown.
        Assert.Equal(top, LuaDLL.lua_gettop(L));
        Assert.Contains(Logs, l => l.StartsWith("Error: ") && l.Contains("boom") && l.Contains("stack traceback"));
    }

    [Fact]
    public void CreatecstableInstanceAndStaticAccessors()
    {
        string dir = TempDir();
        System.IO.File.WriteAllText(dir + "/f.txt", "abc");
        // instance get, set, and a method through the class table
        Assert.Equal("f.txt,3,true", Lua($@"local fi = FileInfo.FileInfo('{dir}/f.txt')
            fi.IsReadOnly = true
            local ro = fi.IsReadOnly
            fi.IsReadOnly = false
            return fi.Name, fi.Length, ro"));
        // static get and set
        Assert.Equal("65001", Lua("return Encoding.UTF8.CodePage"));
        Lua("DecoderFallback.Custom = 5");
        // Writing to Custom stores a plain field in the class table, which rawget then reads back.
        Assert.Equal("5", Lua("return rawget(DecoderFallback, 'Custom')"));
        Assert.Contains("cannot set", LuaError($"FileInfo.FileInfo('{dir}/f.txt').Nope = 1"));
        // a static with a getter and no setter refuses the write and keeps following its source
        Assert.Contains("cannot set LodIndex of FxCacheMan", LuaError("FxCacheMan.LodIndex = 1"));
        // LodIndex follows lodLevel: lodLevel 100 gives 0 and lodLevel 0 gives 2.
        Assert.Equal("0,2", Lua("FxCacheMan.lodLevel = 100 local high = FxCacheMan.LodIndex FxCacheMan.lodLevel = 0 return high, FxCacheMan.LodIndex"));
    }

    [Fact]
    public void UnbindAndCollectionReleaseObjects()
    {
        int before = LuaStatic.objs.Count;
        Lua("keep = BinaryWriter.Create()");
        // Each object handed to Lua adds one entry to LuaStatic.objs.
        Assert.Equal(before + 1, LuaStatic.objs.Count);
        Lua("keep:unbind()");
        Assert.Equal(before, LuaStatic.objs.Count);
        Lua("local w = BinaryWriter.Create() w = nil collectgarbage() collectgarbage()");
        // An object that is no longer referenced leaves objs once Lua collects it, just as unbind
        // removes one.
        Assert.Equal(before, LuaStatic.objs.Count);
    }
}
