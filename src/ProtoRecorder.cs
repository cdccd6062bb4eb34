using System.Diagnostics;
using System.IO;

/// <summary>
/// The protocol recording and its replay. A record file is a run of records (BinaryWriter,
/// little-endian): int32 ms since the recording began, int32 type, int32 length, then the bytes.
/// </summary>
public static class ProtoRecorder
{
	public class Record
	{
		public int Ms;
		public int Type;
		public byte[] Data;
	}

	public static BinaryWriter Writer;
	public static BinaryReader Reader;
	// The file of the latest recording, the one ReportProtocolRecord sends.
	public static string LastFile;
	public static readonly Stopwatch T0 = new Stopwatch();
	// Time.time when the replay started; record times count from here.
	public static float ReplayT0;
	// A record read but not yet due.
	public static Record Pending;
}
