/*
 * Recording appends records to the file opened by RecordProtocolBegin, timed from when that call
 * was made. Replay reads the same layout back one record at a time and keeps it in Pending until
 * the replay clock reaches the record's time. ReportProtocolRecord uploads the file named by
 * LastFile, the most recent recording.
 */
using System;
using System.IO;
using UnityEngine;

using lDLL = LuaInterface.LuaDLL;

// Protocol record and replay (ProtoRecorder), and the upload of the latest recording.
public partial class GameLuaInterface
{
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int RecordProtocolBegin(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "RecordProtocolBegin", 1, "string");

		string file = lDLL.lua_tostring(L, 1);
		DebugStat.LogIo("write", file);
		CreateDirectoryForFile(file);
		// A writer left open by an earlier begin is closed before it is replaced. File.Create then
		// empties any existing file at that path.
		ProtoRecorder.Writer?.Dispose();
		ProtoRecorder.Writer = new BinaryWriter(File.Create(file));
		ProtoRecorder.LastFile = file;
		// Record times are measured from this point, so they are relative to the start of the
		// file.
		ProtoRecorder.T0.Restart();
		return 0;
	}

	// Writes one record while a recording is open; otherwise does nothing.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int RecordProtocol(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isnumber(L, 1), "RecordProtocol", 1, "number");
		NeedParam(L, lDLL.lua_isstring(L, 2), "RecordProtocol", 2, "string");

		BinaryWriter w = ProtoRecorder.Writer;
		if (w == null) return 0;
		byte[] data = lDLL.lua_tolstring(L, 2);
		// Each record is an int32 of milliseconds, then the type, then an int32 length, then the
		// bytes. ReadProtocol reads the type as an Int32 in the same order, so the fields and
		// their widths must stay in step.
		w.Write((int)ProtoRecorder.T0.ElapsedMilliseconds);
		w.Write(lDLL.lua_tointeger(L, 1));
		w.Write(data.Length);
		w.Write(data);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int RecordProtocolFlush(IntPtr L)
	{
		// This writes buffered records to the file without closing it, so recording can go on
		// afterwards.
		ProtoRecorder.Writer?.Flush();
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int RecordProtocolEnd(IntPtr L)
	{
		ProtoRecorder.Writer?.Dispose();
		// With Writer null, RecordProtocol writes nothing and the next begin has nothing to
		// dispose.
		ProtoRecorder.Writer = null;
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int ReplayProtocolBegin(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "ReplayProtocolBegin", 1, "string");

		ProtoRecorder.Reader?.Dispose();
		DebugStat.LogIo("read", lDLL.lua_tostring(L, 1));
		ProtoRecorder.Reader = new BinaryReader(File.OpenRead(lDLL.lua_tostring(L, 1)));
		// This drops any record read ahead from the previous replay, so it is not returned from
		// the new one.
		ProtoRecorder.Pending = null;
		return 0;
	}

	// The replay's clock starts here.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int OnReplayProtocolStart(IntPtr L)
	{
		ProtoRecorder.ReplayT0 = Time.time;
		return 0;
	}

	// type, data of the next record once its time has come; nil while none is due, at the end, or
	// with no replay open.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int ReadProtocol(IntPtr L)
	{
		BinaryReader r = ProtoRecorder.Reader;
		// A record is read only when none is waiting, so the reader is never more than one record
		// ahead.
		if (r != null && ProtoRecorder.Pending == null && r.BaseStream.Position < r.BaseStream.Length)
		{
			ProtoRecorder.Record rec = new ProtoRecorder.Record();
			rec.Ms = r.ReadInt32();
			rec.Type = r.ReadInt32();
			rec.Data = r.ReadBytes(r.ReadInt32());
			ProtoRecorder.Pending = rec;
		}

		ProtoRecorder.Record due = ProtoRecorder.Pending;
		// Example: with ReplayT0 = 10.0 and Time.time = 10.25, 250 ms have passed. A record at Ms
		// 300 stays pending, while one at Ms 200 is returned.
		if (due == null || due.Ms > (Time.time - ProtoRecorder.ReplayT0) * 1000)
		{
			lDLL.lua_pushnil(L);
			return 1;
		}
		// At most one record comes back per call, even when several are already due.
		ProtoRecorder.Pending = null;
		lDLL.lua_pushinteger(L, due.Type);
		lDLL.lua_pushlstring(L, due.Data, due.Data.Length);
		return 2;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int ReplayProtocolEnd(IntPtr L)
	{
		ProtoRecorder.Reader?.Dispose();
		ProtoRecorder.Reader = null;
		ProtoRecorder.Pending = null;
		return 0;
	}

	// Posts the latest recording's file to url, then calls cb(ok).
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int ReportProtocolRecord(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "ReportProtocolRecord", 1, "string");
		NeedParam(L, lDLL.lua_isfunction(L, 2), "ReportProtocolRecord", 2, "function");

		DebugStat.LogIo("read", ProtoRecorder.LastFile);
		// LastFile is set only by RecordProtocolBegin, so this sends the most recently begun
		// recording.
		byte[] bytes = File.ReadAllBytes(ProtoRecorder.LastFile);
		WebJobs.Post(lDLL.lua_tostring(L, 1), bytes, WebCallback(L, 2, false));
		return 0;
	}
}
