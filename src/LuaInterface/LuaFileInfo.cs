/*
 * Exposes System.IO.FileInfo to a Lua state through static callbacks that read arguments from the
 * Lua stack, call the .NET member and push the result back. Each instance callback takes the
 * wrapped FileInfo from stack slot 1 and raises a Lua error when that slot holds nil or another
 * type; objects handed back to Lua go through LuaStatic.addGameObject2Lua. Register builds the
 * method table mtFileInfo and its companion mtpFileInfo. SetMtLink must run afterwards, once
 * mtpFileSystemInfo exists, to chain lookups to it and publish the global FileInfo class table.
 * The int each callback returns is the count of values it left for Lua.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using Object = System.Object;
#pragma warning disable 168
#pragma warning disable 414

namespace LuaInterface
{
    /// <summary>
    /// Holds no per-instance state; each callback works only on the Lua state L it receives and the
    /// values on that state's stack.
    /// </summary>
    public class LuaFileInfo
    {
        /// <summary>
        /// Refers to the same dictionary instance as LuaStatic.objs, so entries added through
        /// either name are visible through both.
        /// </summary>
        public static readonly Dictionary<long, Object> objs = LuaStatic.objs;

        /// <summary>
        /// MonoPInvokeCallback lets ahead-of-time compiled runtimes hand this static method to
        /// native Lua as a function pointer, and the same holds for every callback below. Lua calls
        /// it as fi:get_Exists(), so slot 1 is the receiver.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_Exists(IntPtr L)
        {
            System.IO.FileInfo obj = Funcs.GetObj(L, 1) as System.IO.FileInfo;
            // Covers nil and any non-FileInfo value in slot 1: a traceback is produced and
            // lua_error raises a Lua error, so the FileInfo member below is not reached.
            if (obj == null) { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }; 
            
            
            LuaDLL.lua_pushboolean(L, obj.Exists);
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_Name(IntPtr L)
        {
            System.IO.FileInfo obj = Funcs.GetObj(L, 1) as System.IO.FileInfo;
            if (obj == null) { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }; 
            
            
            LuaDLL.lua_pushstring(L, obj.Name);
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_IsReadOnly(IntPtr L)
        {
            System.IO.FileInfo obj = Funcs.GetObj(L, 1) as System.IO.FileInfo;
            if (obj == null) { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }; 
            
            
            LuaDLL.lua_pushboolean(L, obj.IsReadOnly);
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_IsReadOnly(IntPtr L)
        {
            System.IO.FileInfo obj = Funcs.GetObj(L, 1) as System.IO.FileInfo;
            if (obj == null) { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }; 
            
            
            // Slot 2 follows Lua truthiness: nil and false clear the flag, and any other value,
            // including 0 or an empty string, sets it. Returns 0 because a setter pushes nothing.
            obj.IsReadOnly = LuaDLL.lua_toboolean(L, 2);
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_Length(IntPtr L)
        {
            System.IO.FileInfo obj = Funcs.GetObj(L, 1) as System.IO.FileInfo;
            if (obj == null) { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }; 
            
            
            LuaDLL.lua_pushnumber(L, obj.Length);
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_DirectoryName(IntPtr L)
        {
            System.IO.FileInfo obj = Funcs.GetObj(L, 1) as System.IO.FileInfo;
            if (obj == null) { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }; 
            
            
            LuaDLL.lua_pushstring(L, obj.DirectoryName);
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_Directory(IntPtr L)
        {
            System.IO.FileInfo obj = Funcs.GetObj(L, 1) as System.IO.FileInfo;
            if (obj == null) { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }; 
            
            
            // Directory is null when the path has no parent directory; one value is still
            // returned, built by addGameObject2Lua from null with an empty type name instead of a
            // DirectoryInfo wrapper.
            if (obj.Directory == null) { LuaStatic.addGameObject2Lua(L, null, string.Empty); return 1; };
            // The type name is fixed as DirectoryInfo here, not taken from the runtime type or an
            // extra argument.
            LuaStatic.addGameObject2Lua(L, obj.Directory, "DirectoryInfo");
            return 1;
        }
        
        

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int Encrypt(IntPtr L)
        {
            System.IO.FileInfo obj = Funcs.GetObj(L, 1) as System.IO.FileInfo;
            if (obj == null) { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }; 
            
            
            // Returns 0, so the Lua call yields no values; Decrypt, Delete and MoveTo below follow
            // the same shape.
            obj.Encrypt();
            
            return 0;
        }
        

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int Decrypt(IntPtr L)
        {
            System.IO.FileInfo obj = Funcs.GetObj(L, 1) as System.IO.FileInfo;
            if (obj == null) { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }; 
            
            
            obj.Decrypt();
            
            return 0;
        }
        

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int OpenText(IntPtr L)
        {
            System.IO.FileInfo obj = Funcs.GetObj(L, 1) as System.IO.FileInfo;
            if (obj == null) { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }; 
            
            
            System.IO.StreamReader o = obj.OpenText();
            // The default type name is the runtime class name of the returned reader, normally
            // StreamReader.
            string TypeName = o == null ? string.Empty : o.GetType().Name;
            // An optional string in slot 2 replaces that name, e.g. fi:OpenText("TextReader")
            // hands "TextReader" to addGameObject2Lua. lua_isstring also accepts numbers, so
            // fi:OpenText(5) would use "5".
            if (LuaDLL.lua_isstring(L, 2)) { TypeName = LuaDLL.lua_tostring(L, 2); };
            // A null result still returns one value, built from null with an empty type name, and
            // any override from slot 2 is ignored.
            if (o == null) { LuaStatic.addGameObject2Lua(L, null, string.Empty); return 1; };
            LuaStatic.addGameObject2Lua(L, o, TypeName);
            return 1;
        }
        

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CreateText(IntPtr L)
        {
            System.IO.FileInfo obj = Funcs.GetObj(L, 1) as System.IO.FileInfo;
            if (obj == null) { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }; 
            
            
            System.IO.StreamWriter o = obj.CreateText();
            string TypeName = o == null ? string.Empty : o.GetType().Name;
            // Same override rule as OpenText, applied to the StreamWriter returned by CreateText.
            if (LuaDLL.lua_isstring(L, 2)) { TypeName = LuaDLL.lua_tostring(L, 2); };
            if (o == null) { LuaStatic.addGameObject2Lua(L, null, string.Empty); return 1; };
            LuaStatic.addGameObject2Lua(L, o, TypeName);
            return 1;
        }
        

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AppendText(IntPtr L)
        {
            System.IO.FileInfo obj = Funcs.GetObj(L, 1) as System.IO.FileInfo;
            if (obj == null) { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }; 
            
            
            System.IO.StreamWriter o = obj.AppendText();
            string TypeName = o == null ? string.Empty : o.GetType().Name;
            // Same override rule again; AppendText returns a writer positioned to add to the
            // file's existing content.
            if (LuaDLL.lua_isstring(L, 2)) { TypeName = LuaDLL.lua_tostring(L, 2); };
            if (o == null) { LuaStatic.addGameObject2Lua(L, null, string.Empty); return 1; };
            LuaStatic.addGameObject2Lua(L, o, TypeName);
            return 1;
        }
        

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int Delete(IntPtr L)
        {
            System.IO.FileInfo obj = Funcs.GetObj(L, 1) as System.IO.FileInfo;
            if (obj == null) { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }; 
            
            
            obj.Delete();
            
            return 0;
        }
        

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int MoveTo(IntPtr L)
        {
            System.IO.FileInfo obj = Funcs.GetObj(L, 1) as System.IO.FileInfo;
            if (obj == null) { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }; 
            
            
            // Slot 2 is the destination path, passed to MoveTo as lua_tostring returns it.
            string destFileName = LuaDLL.lua_tostring(L, 2);
            obj.MoveTo(destFileName);
            
            return 0;
        }
        

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CopyTo(IntPtr L)
        {
            System.IO.FileInfo obj = Funcs.GetObj(L, 1) as System.IO.FileInfo;
            if (obj == null) { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }; 
            
            
            string destFileName = LuaDLL.lua_tostring(L, 2);
            System.IO.FileInfo o = obj.CopyTo(destFileName);
            string TypeName = o == null ? string.Empty : o.GetType().Name;
            // In this overload the type-name override sits in slot 3, because slot 2 holds the
            // destination path.
            if (LuaDLL.lua_isstring(L, 3)) { TypeName = LuaDLL.lua_tostring(L, 3); };
            if (o == null) { LuaStatic.addGameObject2Lua(L, null, string.Empty); return 1; };
            
            LuaStatic.addGameObject2Lua(L, o, TypeName);
            return 1;
        }
        

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CopyTo_2(IntPtr L)
        {
            System.IO.FileInfo obj = Funcs.GetObj(L, 1) as System.IO.FileInfo;
            if (obj == null) { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }; 
            
            
            string destFileName = LuaDLL.lua_tostring(L, 2);
            // Overwrite follows Lua truthiness, so omitting slot 3 gives false, and the override
            // moves to slot 4. Lua reaches this overload by calling CopyTo_2 by name, not by
            // argument count.
            Boolean overwrite = LuaDLL.lua_toboolean(L, 3);
            System.IO.FileInfo o = obj.CopyTo(destFileName, overwrite);
            string TypeName = o == null ? string.Empty : o.GetType().Name;
            if (LuaDLL.lua_isstring(L, 4)) { TypeName = LuaDLL.lua_tostring(L, 4); };
            if (o == null) { LuaStatic.addGameObject2Lua(L, null, string.Empty); return 1; };
            
            LuaStatic.addGameObject2Lua(L, o, TypeName);
            return 1;
        }
        

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int Replace(IntPtr L)
        {
            System.IO.FileInfo obj = Funcs.GetObj(L, 1) as System.IO.FileInfo;
            if (obj == null) { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }; 
            
            
            // Slot 2 is the file to be replaced and slot 3 the backup path, so the override is
            // read from slot 4.
            string destinationFileName = LuaDLL.lua_tostring(L, 2);
            string destinationBackupFileName = LuaDLL.lua_tostring(L, 3);
            System.IO.FileInfo o = obj.Replace(destinationFileName, destinationBackupFileName);
            string TypeName = o == null ? string.Empty : o.GetType().Name;
            if (LuaDLL.lua_isstring(L, 4)) { TypeName = LuaDLL.lua_tostring(L, 4); };
            if (o == null) { LuaStatic.addGameObject2Lua(L, null, string.Empty); return 1; };
            
            LuaStatic.addGameObject2Lua(L, o, TypeName);
            return 1;
        }
        

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int Replace_2(IntPtr L)
        {
            System.IO.FileInfo obj = Funcs.GetObj(L, 1) as System.IO.FileInfo;
            if (obj == null) { LuaStatic.traceback(L, "nullobj call"); LuaDLL.lua_error(L); return 1; }; 
            
            
            string destinationFileName = LuaDLL.lua_tostring(L, 2);
            string destinationBackupFileName = LuaDLL.lua_tostring(L, 3);
            // ignoreMetadataErrors from slot 4 also follows truthiness, which pushes the override
            // to slot 5.
            Boolean ignoreMetadataErrors = LuaDLL.lua_toboolean(L, 4);
            System.IO.FileInfo o = obj.Replace(destinationFileName, destinationBackupFileName, ignoreMetadataErrors);
            string TypeName = o == null ? string.Empty : o.GetType().Name;
            if (LuaDLL.lua_isstring(L, 5)) { TypeName = LuaDLL.lua_tostring(L, 5); };
            if (o == null) { LuaStatic.addGameObject2Lua(L, null, string.Empty); return 1; };
            
            LuaStatic.addGameObject2Lua(L, o, TypeName);
            return 1;
        }
        

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int FileInfo(IntPtr L)
        {
			// Called as a plain function with the file name in slot 1, not as a method, so there
			// is no receiver check, and the result is always registered under the type name
			// FileInfo.
			string fileName = null;
			fileName = LuaDLL.lua_tostring(L, 1);
			System.IO.FileInfo o = new System.IO.FileInfo(fileName);
			LuaStatic.addGameObject2Lua(L, o, "FileInfo");
            return 1;
        }
        
        /// <summary>
        /// Maps each Lua-visible name to its callback in a new table, plus unbind bound to
        /// LuaStatic.removeGameObjectFrameCache, and publishes it as mtFileInfo. It then creates
        /// mtpFileInfo, whose __index is mtFileInfo, so any value using mtpFileInfo as its
        /// metatable finds these callbacks. The stack is back at its starting height on return.
        /// </summary>
        public static void Register(IntPtr L)
        {
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstdcallcfunction(L, get_Exists);
            LuaDLL.lua_setfield(L, -2, "get_Exists");
            LuaDLL.lua_pushstdcallcfunction(L, get_Name);
            LuaDLL.lua_setfield(L, -2, "get_Name");
            LuaDLL.lua_pushstdcallcfunction(L, get_IsReadOnly);
            LuaDLL.lua_setfield(L, -2, "get_IsReadOnly");
            LuaDLL.lua_pushstdcallcfunction(L, set_IsReadOnly);
            LuaDLL.lua_setfield(L, -2, "set_IsReadOnly");
            LuaDLL.lua_pushstdcallcfunction(L, get_Length);
            LuaDLL.lua_setfield(L, -2, "get_Length");
            LuaDLL.lua_pushstdcallcfunction(L, get_DirectoryName);
            LuaDLL.lua_setfield(L, -2, "get_DirectoryName");
            LuaDLL.lua_pushstdcallcfunction(L, get_Directory);
            LuaDLL.lua_setfield(L, -2, "get_Directory");
            LuaDLL.lua_pushstdcallcfunction(L, Encrypt);
            LuaDLL.lua_setfield(L, -2, "Encrypt");
            LuaDLL.lua_pushstdcallcfunction(L, Decrypt);
            LuaDLL.lua_setfield(L, -2, "Decrypt");
            LuaDLL.lua_pushstdcallcfunction(L, OpenText);
            LuaDLL.lua_setfield(L, -2, "OpenText");
            LuaDLL.lua_pushstdcallcfunction(L, CreateText);
            LuaDLL.lua_setfield(L, -2, "CreateText");
            LuaDLL.lua_pushstdcallcfunction(L, AppendText);
            LuaDLL.lua_setfield(L, -2, "AppendText");
            LuaDLL.lua_pushstdcallcfunction(L, Delete);
            LuaDLL.lua_setfield(L, -2, "Delete");
            LuaDLL.lua_pushstdcallcfunction(L, MoveTo);
            LuaDLL.lua_setfield(L, -2, "MoveTo");
            LuaDLL.lua_pushstdcallcfunction(L, CopyTo);
            LuaDLL.lua_setfield(L, -2, "CopyTo");
            LuaDLL.lua_pushstdcallcfunction(L, CopyTo_2);
            LuaDLL.lua_setfield(L, -2, "CopyTo_2");
            LuaDLL.lua_pushstdcallcfunction(L, Replace);
            LuaDLL.lua_setfield(L, -2, "Replace");
            LuaDLL.lua_pushstdcallcfunction(L, Replace_2);
            LuaDLL.lua_setfield(L, -2, "Replace_2");
            LuaDLL.lua_pushstdcallcfunction(L, FileInfo);
            LuaDLL.lua_setfield(L, -2, "FileInfo");
            LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.removeGameObjectFrameCache);
            LuaDLL.lua_setfield(L, -2, "unbind");
            // A copy is pushed because setglobal pops its value; the original stays on top to
            // become the __index target.
            LuaDLL.lua_pushvalue(L, -1);
            LuaDLL.lua_setglobal(L, "mtFileInfo");
            LuaDLL.lua_newtable (L);
            
            // The stack is now method table, new table, method table; setfield stores the copy as
            // __index of the new table and pops it.
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_setfield(L, -2, "__index");
            LuaDLL.lua_setglobal(L, "mtpFileInfo");
            // Drops the method table, restoring the stack to its height on entry.
            LuaDLL.lua_pop(L, 1);
        }
        
        /// <summary>
        /// Needs Register to have run first so that mtFileInfo exists, and needs mtpFileSystemInfo
        /// to be a global table; if that global is nil, lua_setmetatable leaves mtFileInfo with no
        /// metatable.
        /// </summary>
        public static void SetMtLink(IntPtr L)
        {
            LuaDLL.lua_getglobal(L, "mtFileInfo");
			LuaDLL.lua_getglobal(L, "mtpFileSystemInfo");
            
            // mtpFileSystemInfo becomes the metatable of mtFileInfo, so names missing from
            // mtFileInfo are looked up through whatever __index that table carries.
            LuaDLL.lua_setmetatable(L, -2);
            // This table becomes the global FileInfo class table, carrying name and __gc.
            LuaDLL.lua_newtable(L);


            LuaDLL.lua_pushstring(L, "FileInfo");
            LuaDLL.lua_setfield(L, -2, "name");
            LuaDLL.lua_pushstdcallcfunction(L,LuaStatic.GameObjectGC);
            LuaDLL.lua_setfield(L, -2, "__gc");
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_getglobal(L, "createcstable");
            // With the stack as mtFileInfo, class table, empty table and createcstable, each
            // pushvalue(-4) copies the next of the three tables, so createcstable receives them in
            // that order.
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pushvalue(L, -4);
            LuaDLL.lua_pushvalue(L, -4);
            // Three arguments and no results are kept.
            LuaDLL.lua_pcall(L, 3, 0, 0);
            // Pops the third table and sets it as the metatable of the class table below it.
            LuaDLL.lua_setmetatable(L, -2);
            // Publishes the class table as the global FileInfo; the following pop drops
            // mtFileInfo, leaving the stack as it was on entry.
            LuaDLL.lua_setglobal(L, "FileInfo");
            LuaDLL.lua_pop(L, 1);
        }
    }
}
