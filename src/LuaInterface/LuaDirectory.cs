/*
 * Exposes the static System.IO.Directory methods to Lua as C callbacks that take paths and options
 * from stack positions 1 to 3 and push zero or one result. String arrays come back as 1-based Lua
 * sequences. DateTime and DirectoryInfo results go through LuaStatic.addGameObject2Lua with an
 * optional label from argument 2, while plain strings and booleans are pushed directly. Register
 * builds and publishes the method table; SetMtLink reads the global that Register leaves, so it
 * must run after it. Overloads are told apart by numbered names such as GetFiles2 and GetFiles3.
 */
namespace LuaInterface
{
	using System;
	using System.IO;
	using System.Collections.Generic;

	public class LuaDirectory
	{
		public static readonly Dictionary<long, object> objs = LuaStatic.objs;

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int CreateDirectory(IntPtr L)
		{
			string arg0 = null;
			// lua_tostring gives the string at index 1, converting a number to its string form.
			arg0 = LuaDLL.lua_tostring(L, 1);
			var obj = System.IO.Directory.CreateDirectory(arg0);
			// The label defaults to the runtime type name, e.g. "DirectoryInfo". A string or
			// number at index 2 replaces it, so index 2 here is a label, not a .NET argument.
			string typName =
				obj == null ?
				string.Empty : obj.GetType().Name;

			if (LuaDLL.lua_isstring(L, 2))
			{
				typName = LuaDLL.lua_tostring(L, 2);
			}

			if (obj == null)
			{
				LuaStatic.addGameObject2Lua(L, null);
			}
			else
			{
				LuaStatic.addGameObject2Lua(L, obj, typName);
			}

			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int Delete(IntPtr L)
		{
			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			// This is the non-recursive overload; it returns nothing to Lua, so the callback
			// reports 0 results.
			System.IO.Directory.Delete(arg0);
			return 0;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int Delet2(IntPtr L)
		{
			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			bool arg1 = false;
			// lua_toboolean treats nil and false as false and any other value as true, so omitting
			// index 2 gives a non-recursive delete, while true also removes the contents.
			arg1 = LuaDLL.lua_toboolean(L, 2);
			System.IO.Directory.Delete(arg0, arg1); return 0;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int Exists(IntPtr L)
		{
			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			var obj = System.IO.Directory.Exists(arg0);
			// The result is pushed as a Lua boolean directly, with no wrapper object.
			LuaDLL.lua_pushboolean(L, obj);
			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GetLastAccessTime(IntPtr L)
		{
			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			var obj = System.IO.Directory.GetLastAccessTime(arg0);
			// DateTime is a value type, so obj is never null here and no null branch is needed;
			// the default label is "DateTime".
			string typName =
				obj.GetType().Name;

			if (LuaDLL.lua_isstring(L, 2))
			{
				typName = LuaDLL.lua_tostring(L, 2);
			}

			LuaStatic.addGameObject2Lua(L, obj, typName);

			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GetLastAccessTimeUtc(IntPtr L)
		{
			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			// This works the same as GetLastAccessTime except that the time is read in UTC; the
			// default label is again "DateTime".
			var obj = System.IO.Directory.GetLastAccessTimeUtc(arg0);
			string typName =
				obj.GetType().Name;

			if (LuaDLL.lua_isstring(L, 2))
			{
				typName = LuaDLL.lua_tostring(L, 2);
			}

			LuaStatic.addGameObject2Lua(L, obj, typName);

			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GetLastWriteTime(IntPtr L)
		{
			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			var obj = System.IO.Directory.GetLastWriteTime(arg0);
			string typName =
				obj.GetType().Name;

			if (LuaDLL.lua_isstring(L, 2))
			{
				typName = LuaDLL.lua_tostring(L, 2);
			}

			LuaStatic.addGameObject2Lua(L, obj, typName);

			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GetLastWriteTimeUtc(IntPtr L)
		{
			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			var obj = System.IO.Directory.GetLastWriteTimeUtc(arg0);
			string typName =
				obj.GetType().Name;

			if (LuaDLL.lua_isstring(L, 2))
			{
				typName = LuaDLL.lua_tostring(L, 2);
			}

			LuaStatic.addGameObject2Lua(L, obj, typName);

			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GetCreationTime(IntPtr L)
		{
			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			var obj = System.IO.Directory.GetCreationTime(arg0);
			string typName =
				obj.GetType().Name;

			if (LuaDLL.lua_isstring(L, 2))
			{
				typName = LuaDLL.lua_tostring(L, 2);
			}

			LuaStatic.addGameObject2Lua(L, obj, typName);

			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GetCreationTimeUtc(IntPtr L)
		{
			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			var obj = System.IO.Directory.GetCreationTimeUtc(arg0);
			string typName =
				obj.GetType().Name;

			if (LuaDLL.lua_isstring(L, 2))
			{
				typName = LuaDLL.lua_tostring(L, 2);
			}

			LuaStatic.addGameObject2Lua(L, obj, typName);

			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GetCurrentDirectory(IntPtr L)
		{
			// Takes no arguments and returns the process-wide working directory, which
			// SetCurrentDirectory below changes for all code in the process, not just this Lua
			// state.
			var obj = System.IO.Directory.GetCurrentDirectory();

			LuaDLL.lua_pushstring(L, obj);
			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GetDirectories(IntPtr L)
		{

			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			var ret = System.IO.Directory.GetDirectories(arg0);
			int count = 0;
			// The result table is pushed before the loop, so each pair below can be stored into it
			// at index -3.
			LuaDLL.lua_newtable(L);
			foreach (var value in ret)
			{
				LuaDLL.lua_pushstring(L, value);
				// count is incremented before it is pushed, giving Lua's 1-based indices rather
				// than the array's 0-based ones.
				count++;
				LuaDLL.lua_pushnumber(L, count);
				// After the insert the stack is table, key, value, so settable -3 stores t[count]
				// = value and pops both. For example, {"a","b"} becomes t[1]="a" and t[2]="b", and
				// an empty array leaves an empty table.
				LuaDLL.lua_insert(L, -2);
				LuaDLL.lua_settable(L, -3);
			}
			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GetDirectories2(IntPtr L)
		{

			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			string arg1 = null;
			// Index 2 is the search pattern passed to .NET, so in this overload it is not a label.
			arg1 = LuaDLL.lua_tostring(L, 2);
			var ret = System.IO.Directory.GetDirectories(arg0, arg1);
			int count = 0;
			LuaDLL.lua_newtable(L);
			foreach (var value in ret)
			{
				LuaDLL.lua_pushstring(L, value);
				count++;
				LuaDLL.lua_pushnumber(L, count);
				LuaDLL.lua_insert(L, -2);
				LuaDLL.lua_settable(L, -3);
			}
			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GetDirectories3(IntPtr L)
		{

			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			string arg1 = null;
			arg1 = LuaDLL.lua_tostring(L, 2);
			System.IO.SearchOption arg2 = System.IO.SearchOption.TopDirectoryOnly;
			// The integer at index 3 is cast without a range check: 0 is
			// SearchOption.TopDirectoryOnly and 1 is AllDirectories. The initial default is always
			// overwritten by this cast.
			arg2 = (System.IO.SearchOption)LuaDLL.lua_tointeger(L, 3);
			var ret = System.IO.Directory.GetDirectories(arg0, arg1, arg2);
			int count = 0;
			LuaDLL.lua_newtable(L);
			foreach (var value in ret)
			{
				LuaDLL.lua_pushstring(L, value);
				count++;
				LuaDLL.lua_pushnumber(L, count);
				LuaDLL.lua_insert(L, -2);
				LuaDLL.lua_settable(L, -3);
			}
			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GetDirectoryRoot(IntPtr L)
		{
			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			var obj = System.IO.Directory.GetDirectoryRoot(arg0);

			LuaDLL.lua_pushstring(L, obj);
			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GetFiles(IntPtr L)
		{

			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			// Only files are listed here; GetFileSystemEntries below returns files and directories
			// together in one table.
			var ret = System.IO.Directory.GetFiles(arg0);
			int count = 0;
			LuaDLL.lua_newtable(L);
			foreach (var value in ret)
			{
				LuaDLL.lua_pushstring(L, value);
				count++;
				LuaDLL.lua_pushnumber(L, count);
				LuaDLL.lua_insert(L, -2);
				LuaDLL.lua_settable(L, -3);
			}
			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GetFiles2(IntPtr L)
		{

			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			string arg1 = null;
			arg1 = LuaDLL.lua_tostring(L, 2);
			var ret = System.IO.Directory.GetFiles(arg0, arg1);
			int count = 0;
			LuaDLL.lua_newtable(L);
			foreach (var value in ret)
			{
				LuaDLL.lua_pushstring(L, value);
				count++;
				LuaDLL.lua_pushnumber(L, count);
				LuaDLL.lua_insert(L, -2);
				LuaDLL.lua_settable(L, -3);
			}
			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GetFiles3(IntPtr L)
		{

			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			string arg1 = null;
			arg1 = LuaDLL.lua_tostring(L, 2);
			System.IO.SearchOption arg2 = System.IO.SearchOption.TopDirectoryOnly;
			// As in GetDirectories3, a value of 1 makes the search recursive through
			// subdirectories, which can make the returned table large for deep trees.
			arg2 = (System.IO.SearchOption)LuaDLL.lua_tointeger(L, 3);
			var ret = System.IO.Directory.GetFiles(arg0, arg1, arg2);
			int count = 0;
			LuaDLL.lua_newtable(L);
			foreach (var value in ret)
			{
				LuaDLL.lua_pushstring(L, value);
				count++;
				LuaDLL.lua_pushnumber(L, count);
				LuaDLL.lua_insert(L, -2);
				LuaDLL.lua_settable(L, -3);
			}
			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GetFileSystemEntries(IntPtr L)
		{

			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			var ret = System.IO.Directory.GetFileSystemEntries(arg0);
			int count = 0;
			LuaDLL.lua_newtable(L);
			foreach (var value in ret)
			{
				LuaDLL.lua_pushstring(L, value);
				count++;
				LuaDLL.lua_pushnumber(L, count);
				LuaDLL.lua_insert(L, -2);
				LuaDLL.lua_settable(L, -3);
			}
			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GetFileSystemEntries2(IntPtr L)
		{

			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			string arg1 = null;
			arg1 = LuaDLL.lua_tostring(L, 2);
			var ret = System.IO.Directory.GetFileSystemEntries(arg0, arg1);
			int count = 0;
			LuaDLL.lua_newtable(L);
			foreach (var value in ret)
			{
				LuaDLL.lua_pushstring(L, value);
				count++;
				LuaDLL.lua_pushnumber(L, count);
				LuaDLL.lua_insert(L, -2);
				LuaDLL.lua_settable(L, -3);
			}
			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GetLogicalDrives(IntPtr L)
		{
			// Takes no arguments; each logical drive name becomes one entry of the 1-based result
			// table.
			var ret = System.IO.Directory.GetLogicalDrives();
			int count = 0;
			LuaDLL.lua_newtable(L);
			foreach (var value in ret)
			{
				LuaDLL.lua_pushstring(L, value);
				count++;
				LuaDLL.lua_pushnumber(L, count);
				LuaDLL.lua_insert(L, -2);
				LuaDLL.lua_settable(L, -3);
			}
			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int GetParent(IntPtr L)
		{
			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			var obj = System.IO.Directory.GetParent(arg0);
			string typName =
				obj == null ?
				string.Empty : obj.GetType().Name;

			if (LuaDLL.lua_isstring(L, 2))
			{
				typName = LuaDLL.lua_tostring(L, 2);
			}


			// A null result occurs for a root path; that case is pushed through addGameObject2Lua
			// with null and no label.
			if (obj == null)
			{
				LuaStatic.addGameObject2Lua(L, null);
			}
			else
			{
				LuaStatic.addGameObject2Lua(L, obj, typName);
			}

			return 1;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int Move(IntPtr L)
		{
			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			string arg1 = null;
			arg1 = LuaDLL.lua_tostring(L, 2);
			// The source is index 1 and the destination is index 2. Nothing is pushed back, so
			// failures surface only as exceptions from Directory.Move.
			System.IO.Directory.Move(arg0, arg1);
			return 0;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int SetCreationTime(IntPtr L)
		{
			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			System.DateTime arg1;
			// A missing or nil index 2 gives default(DateTime), which is zero ticks. Otherwise the
			// fetched object is unboxed, so it must be a boxed DateTime or the cast throws.
			arg1 = LuaDLL.lua_isnoneornil(L, 2) ? new System.DateTime() : (System.DateTime)Funcs.GetObj(L, 2);
			System.IO.Directory.SetCreationTime(arg0, arg1);
			return 0;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int SetCreationTimeUtc(IntPtr L)
		{
			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			System.DateTime arg1;
			// Follows the same nil-or-DateTime rule as SetCreationTime; only the UTC .NET setter
			// differs.
			arg1 = LuaDLL.lua_isnoneornil(L, 2) ? new System.DateTime() : (System.DateTime)Funcs.GetObj(L, 2);
			System.IO.Directory.SetCreationTimeUtc(arg0, arg1);
			return 0;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int SetCurrentDirectory(IntPtr L)
		{
			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			// Changes the working directory for the whole process, which affects every later
			// relative path passed to the other callbacks here.
			System.IO.Directory.SetCurrentDirectory(arg0);
			return 0;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int SetLastAccessTime(IntPtr L)
		{
			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			System.DateTime arg1;
			arg1 = LuaDLL.lua_isnoneornil(L, 2) ? new System.DateTime() : (System.DateTime)Funcs.GetObj(L, 2);
			System.IO.Directory.SetLastAccessTime(arg0, arg1);
			return 0;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int SetLastAccessTimeUtc(IntPtr L)
		{
			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			System.DateTime arg1;
			arg1 = LuaDLL.lua_isnoneornil(L, 2) ? new System.DateTime() : (System.DateTime)Funcs.GetObj(L, 2);
			System.IO.Directory.SetLastAccessTimeUtc(arg0, arg1);
			return 0;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int SetLastWriteTime(IntPtr L)
		{
			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			System.DateTime arg1;
			// Unlike the getters, the setters read index 2 as the value itself, never as a label.
			arg1 = LuaDLL.lua_isnoneornil(L, 2) ? new System.DateTime() : (System.DateTime)Funcs.GetObj(L, 2);
			System.IO.Directory.SetLastWriteTime(arg0, arg1);
			return 0;
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		public static int SetLastWriteTimeUtc(IntPtr L)
		{
			string arg0 = null;
			arg0 = LuaDLL.lua_tostring(L, 1);
			System.DateTime arg1;
			arg1 = LuaDLL.lua_isnoneornil(L, 2) ? new System.DateTime() : (System.DateTime)Funcs.GetObj(L, 2);
			System.IO.Directory.SetLastWriteTimeUtc(arg0, arg1);
			return 0;
		}

		public static void Register(IntPtr L)
		{
			// Starts the method table. Each pushstdcallcfunction/setfield pair below adds one
			// entry keyed by its Lua-side name, which for the second delete overload is "Delet2".
			LuaDLL.lua_newtable(L);
			LuaDLL.lua_pushstdcallcfunction(L, CreateDirectory);
			LuaDLL.lua_setfield(L, -2, "CreateDirectory");
			LuaDLL.lua_pushstdcallcfunction(L, Delete);
			LuaDLL.lua_setfield(L, -2, "Delete");
			LuaDLL.lua_pushstdcallcfunction(L, Delet2);
			LuaDLL.lua_setfield(L, -2, "Delet2");
			LuaDLL.lua_pushstdcallcfunction(L, Exists);
			LuaDLL.lua_setfield(L, -2, "Exists");
			LuaDLL.lua_pushstdcallcfunction(L, GetLastAccessTime);
			LuaDLL.lua_setfield(L, -2, "GetLastAccessTime");
			LuaDLL.lua_pushstdcallcfunction(L, GetLastAccessTimeUtc);
			LuaDLL.lua_setfield(L, -2, "GetLastAccessTimeUtc");
			LuaDLL.lua_pushstdcallcfunction(L, GetLastWriteTime);
			LuaDLL.lua_setfield(L, -2, "GetLastWriteTime");
			LuaDLL.lua_pushstdcallcfunction(L, GetLastWriteTimeUtc);
			LuaDLL.lua_setfield(L, -2, "GetLastWriteTimeUtc");
			LuaDLL.lua_pushstdcallcfunction(L, GetCreationTime);
			LuaDLL.lua_setfield(L, -2, "GetCreationTime");
			LuaDLL.lua_pushstdcallcfunction(L, GetCreationTimeUtc);
			LuaDLL.lua_setfield(L, -2, "GetCreationTimeUtc");
			LuaDLL.lua_pushstdcallcfunction(L, GetCurrentDirectory);
			LuaDLL.lua_setfield(L, -2, "GetCurrentDirectory");
			LuaDLL.lua_pushstdcallcfunction(L, GetDirectories);
			LuaDLL.lua_setfield(L, -2, "GetDirectories");
			LuaDLL.lua_pushstdcallcfunction(L, GetDirectories2);
			LuaDLL.lua_setfield(L, -2, "GetDirectories2");
			LuaDLL.lua_pushstdcallcfunction(L, GetDirectories3);
			LuaDLL.lua_setfield(L, -2, "GetDirectories3");
			LuaDLL.lua_pushstdcallcfunction(L, GetDirectoryRoot);
			LuaDLL.lua_setfield(L, -2, "GetDirectoryRoot");
			LuaDLL.lua_pushstdcallcfunction(L, GetFiles);
			LuaDLL.lua_setfield(L, -2, "GetFiles");
			LuaDLL.lua_pushstdcallcfunction(L, GetFiles2);
			LuaDLL.lua_setfield(L, -2, "GetFiles2");
			LuaDLL.lua_pushstdcallcfunction(L, GetFiles3);
			LuaDLL.lua_setfield(L, -2, "GetFiles3");
			LuaDLL.lua_pushstdcallcfunction(L, GetFileSystemEntries);
			LuaDLL.lua_setfield(L, -2, "GetFileSystemEntries");
			LuaDLL.lua_pushstdcallcfunction(L, GetFileSystemEntries2);
			LuaDLL.lua_setfield(L, -2, "GetFileSystemEntries2");
			LuaDLL.lua_pushstdcallcfunction(L, GetLogicalDrives);
			LuaDLL.lua_setfield(L, -2, "GetLogicalDrives");
			LuaDLL.lua_pushstdcallcfunction(L, GetParent);
			LuaDLL.lua_setfield(L, -2, "GetParent");
			LuaDLL.lua_pushstdcallcfunction(L, Move);
			LuaDLL.lua_setfield(L, -2, "Move");
			LuaDLL.lua_pushstdcallcfunction(L, SetCreationTime);
			LuaDLL.lua_setfield(L, -2, "SetCreationTime");
			LuaDLL.lua_pushstdcallcfunction(L, SetCreationTimeUtc);
			LuaDLL.lua_setfield(L, -2, "SetCreationTimeUtc");
			LuaDLL.lua_pushstdcallcfunction(L, SetCurrentDirectory);
			LuaDLL.lua_setfield(L, -2, "SetCurrentDirectory");
			LuaDLL.lua_pushstdcallcfunction(L, SetLastAccessTime);
			LuaDLL.lua_setfield(L, -2, "SetLastAccessTime");
			LuaDLL.lua_pushstdcallcfunction(L, SetLastAccessTimeUtc);
			LuaDLL.lua_setfield(L, -2, "SetLastAccessTimeUtc");
			LuaDLL.lua_pushstdcallcfunction(L, SetLastWriteTime);
			LuaDLL.lua_setfield(L, -2, "SetLastWriteTime");
			LuaDLL.lua_pushstdcallcfunction(L, SetLastWriteTimeUtc);
			LuaDLL.lua_setfield(L, -2, "SetLastWriteTimeUtc");
			// unbind maps to LuaStatic.removeGameObjectFrameCache, the same handler the other
			// bound types register.
			LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.removeGameObjectFrameCache);
			LuaDLL.lua_setfield(L, -2, "unbind");
			// Duplicates the method table so that setglobal consumes the copy and the original
			// stays on the stack for the proxy table below.
			LuaDLL.lua_pushvalue(L, -1);
			LuaDLL.lua_setglobal(L, "mtDirectory");
			// The stack is now method table, new table. pushvalue -2 copies the method table so
			// that setfield makes it the new table's __index, and the new table is then stored as
			// mtpDirectory.
			LuaDLL.lua_newtable(L);
			LuaDLL.lua_pushvalue(L, -2);
			LuaDLL.lua_setfield(L, -2, "__index");
			LuaDLL.lua_setglobal(L, "mtpDirectory");
			// Pops the method table, leaving the stack as it was on entry.
			LuaDLL.lua_pop(L, 1);
		}

		public static void SetMtLink(IntPtr L)
		{
			// Requires Register to have run, since this reads the global mtDirectory that Register
			// stored.
			LuaDLL.lua_getglobal(L, "mtDirectory");
			// This new table gets a name field and a __gc handler and ends up as the global
			// Directory.
			LuaDLL.lua_newtable(L);
			LuaDLL.lua_pushstring(L, "Directory");
			LuaDLL.lua_setfield(L, -2, "name");
			LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.GameObjectGC);
			LuaDLL.lua_setfield(L, -2, "__gc");
			LuaDLL.lua_newtable(L);
			// The stack is mtDirectory, new table, empty table, createcstable. Each pushvalue -4
			// reaches one slot further up as the stack grows, so the call receives those three
			// tables in that order.
			LuaDLL.lua_getglobal(L, "createcstable");
			LuaDLL.lua_pushvalue(L, -4);
			LuaDLL.lua_pushvalue(L, -4);
			LuaDLL.lua_pushvalue(L, -4);
			// Called with 3 arguments and 0 results, so on success the stack is back to the three
			// tables.
			LuaDLL.lua_pcall(L, 3, 0, 0);
			// Pops the third table, the one createcstable was given last, and makes it the
			// metatable of the name/__gc table.
			LuaDLL.lua_setmetatable(L, -2);
			LuaDLL.lua_setglobal(L, "Directory");
			// Pops mtDirectory, leaving the stack balanced.
			LuaDLL.lua_pop(L, 1);
		}
	}
}
