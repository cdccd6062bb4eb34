/*
 * Tests the smaller GameUtil helpers from Lua: value comparison, maths, text encodings, hashes,
 * Base64, file and path helpers, and HTTP download and upload. The HTTP tests use a local
 * HttpListener. Callbacks for network jobs run only when frames are pumped, so PumpUntil runs
 * short frames until a Lua global is set. The protocol tests record three messages to a file and
 * read its raw layout back. They then replay it by moving game time to half a millisecond either
 * side of each recorded time. A table of wrong-argument calls checks each helper's error message.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>GameUtil's small utilities, files and paths with HTTP, and protocol record and replay.</summary>
public class GameUtilUtilsTests : LuaTest
{
    public GameUtilUtilsTests()
    {
    }

    // A server on a free 127.0.0.1 port: GET answers Body, POST keeps the request's body in Posted
    // and answers "got <length>".
    sealed class Server : IDisposable
    {
        /// <summary>
        /// The payload holds a zero byte and a 255 byte, so the byte comparison after a download
        /// would catch any text conversion.
        /// </summary>
        public static readonly byte[] Body = { 1, 0, 2, 255 };
        /// <summary>
        /// The port comes from FreePort just before the listener binds to it.
        /// </summary>
        public readonly string Url = "http://127.0.0.1:" + FreePort() + "/";
        public byte[] Posted;
        readonly HttpListener listener = new HttpListener();

        public Server()
        {
            listener.Prefixes.Add(Url);
            listener.Start();
            // The accept loop runs on a pool thread and sets Posted there. Tests read Posted only
            // after PumpUntil has seen the callback that follows the reply.
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext c = await listener.GetContextAsync();
                    byte[] reply = Body;
                    if (c.Request.HttpMethod == "POST")
                    {
                        MemoryStream m = new MemoryStream();
                        c.Request.InputStream.CopyTo(m);
                        Posted = m.ToArray();
                        // The reply reports the posted length, so an upload of 3 bytes gets back
                        // "got 3".
                        reply = System.Text.Encoding.UTF8.GetBytes("got " + Posted.Length);
                    }
                    c.Response.OutputStream.Write(reply, 0, reply.Length);
                    // Closing the response sends it, which completes the client's request.
                    c.Response.Close();
                }
            });
        }

        public void Dispose() { listener.Close(); }
    }

    static int FreePort()
    {
        // Port 0 lets the system pick a free loopback port. The listener is stopped again, so the
        // same number serves as a port with nothing listening and a connection there is refused.
        TcpListener t = new TcpListener(IPAddress.Loopback, 0);
        t.Start();
        int port = ((IPEndPoint)t.LocalEndpoint).Port;
        t.Stop();
        return port;
    }

    // Runs frames (so WebJobs delivers) until the Lua condition holds, for at most 10 seconds.
    void PumpUntil(string condition)
    {
        // At most 1000 rounds of a 0.01 s frame plus a 10 ms sleep bound the wait to about 10
        // seconds.
        for (int i = 0; i < 1000 && Lua("return " + condition) != "true"; i++)
        {
            PlayerLoop.RunFrame(0.01f);
            Thread.Sleep(10);
        }
        // The check is repeated after the loop so that a timeout fails the test with the
        // condition's value.
        Assert.Equal("true", Lua("return " + condition));
    }

    [Fact]
    public void EqualsComparesTheObjectsBehindTwoUserdata()
    {
        // Each access to Encoding.UTF8 gives a separate userdata, so rawequal is false, while
        // GameUtil.Equals compares the objects behind them.
        Assert.Equal("false,true,false", Lua(@"local a, b = Encoding.UTF8, Encoding.UTF8
            return rawequal(a, b), GameUtil.Equals(a, b), GameUtil.Equals(a, Encoding.Unicode)"));
    }

    [Fact]
    public void DistanceAndDistanceHDifferByHeight()
    {
        // The point above differs only in y by 5, giving 3D distance 5 and horizontal distance 0.
        // The side point differs by 3 in x and 4 in z, giving 5 both ways.
        Assert.Equal("5,0,5,5", Lua(@"local o, up, side = {x=1, y=2, z=3}, {x=1, y=7, z=3}, {x=4, y=2, z=7}
            return GameUtil.Distance(o, up), GameUtil.DistanceH(o, up), GameUtil.Distance(o, side), GameUtil.DistanceH(o, side)"));
    }

    [Fact]
    public void LerpClampsT()
    {
        // t is clamped to the range 0 to 1. So 0 + 10 × 0.25 = 2.5, t = 2 gives the end value 10,
        // and t = -1 gives the start value -4.
        Assert.Equal("2.5,10,-4", Lua("return GameUtil.Lerp(0, 10, 0.25), GameUtil.Lerp(0, 10, 2), GameUtil.Lerp(-4, 6, -1)"));
    }

    [Fact]
    public void Utf8AndUnicodeConvertBothWays()
    {
        // '中' is U+4E2D and comes out as the bytes 0x2D, 0x4E (45, 78), followed by 'a' as 97, 0.
        // That is two bytes per character with the low byte first.
        Assert.Equal("45,78,97,0,true,true", Lua(@"local u = GameUtil.Utf8ToUnicode('中a')
            return u:byte(1), u:byte(2), u:byte(3), u:byte(4), #u == 4 and GameUtil.UnicodeToUtf8(u) == '中a',
                GameUtil.UnicodeToUtf8(GameUtil.Utf8ToUnicode('hi')) == 'hi'"));
    }

    [Fact]
    public void NewGUIDAndGenRandomSeedGiveFreshValues()
    {
        // A GUID string is 36 characters long: five hex groups joined by hyphens. Seeds must be
        // non-negative whole numbers and must differ between calls.
        Assert.Equal("36,true,true,true", Lua(@"local g1, g2 = GameUtil.NewGUID(), GameUtil.NewGUID()
            local s1, s2 = GameUtil.GenRandomSeed(), GameUtil.GenRandomSeed()
            return #g1, g1 ~= g2 and g1:match('^%x+%-%x+%-%x+%-%x+%-%x+$') ~= nil, s1 ~= s2, s1 >= 0 and s1 % 1 == 0"));
    }

    [Fact]
    public void Md5MatchesKnownDigests()
    {
        // These are the standard MD5 digests of the empty string and of "abc", written as
        // lowercase hex.
        Assert.Equal("d41d8cd98f00b204e9800998ecf8427e,900150983cd24fb0d6963f7d28e17f72",
            Lua("return GameUtil.md5(''), GameUtil.md5('abc')"));
    }

    [Fact]
    public void Base64RoundTripsAZeroByte()
    {
        // The three bytes 'a', 0, 'b' encode to "YQBi" with no padding, while two-byte "hi" needs
        // one '='. Decoding must keep the zero byte, so the length stays 3.
        Assert.Equal("YQBi,aGk=,true,3", Lua(@"local e = GameUtil.Base64Encode('a\0b')
            local d = GameUtil.Base64Decode(e)
            return e, GameUtil.Base64Encode('hi'), d == 'a\0b', #d"));
    }

    [Fact]
    public void OctetsBase64RoundTrip()
    {
        // WriteInt32(1) writes the bytes 01 00 00 00, which encode to "AQAAAA==". The second value
        // shows that decoding to Octets and encoding again returns the same text.
        Assert.Equal("AQAAAA==,AAEC/w==", Lua(@"local w = BinaryWriter.Create() w:WriteInt32(1)
            return GameUtil.OctetsBase64Encode(w:ToOctets()), GameUtil.OctetsBase64Encode(GameUtil.OctetsBase64Decode('AAEC/w=='))"));
    }

    [Fact]
    public void FilesAreMadeFoundReadAndDeleted()
    {
        string dir = TempDir();
        // The assets path is replaced for this test only, and the finally block clears it again.
        Application.streamingAssetsPath = dir + "/assets";
        try
        {
            Assert.Equal(dir + "/assets", Lua("return GameUtil.GetAssetsPath()"));
            // Only the parent folders a/b are created. The file itself is written by the Lua chunk
            // below.
            Lua($"GameUtil.CreateDirectoryForFile('{dir}/a/b/c.bin')");
            Assert.True(Directory.Exists(dir + "/a/b"));
            // A missing file reads as nil rather than raising an error, and a zero byte written to
            // a file reads back intact.
            Assert.Equal("false,true,nil,true,false", Lua($@"local f = '{dir}/a/b/c.bin'
                local before = GameUtil.IsFileExist(f)
                local w = io.open(f, 'wb') w:write('x\0y') w:close()
                local read = GameUtil.ReadFileAllContent(f) == 'x\0y'
                local missing = GameUtil.ReadFileAllContent('{dir}/none')
                local after = GameUtil.IsFileExist(f)
                GameUtil.DeleteFile(f)
                return before, read, missing, after, GameUtil.IsFileExist(f)"));
        }
        finally { Application.streamingAssetsPath = null; }
    }

    [Fact]
    public void FileLastAccessTimeReadsBackWhatWasSet()
    {
        string f = TempDir() + "/t.txt";
        File.WriteAllText(f, "t");
        // Times are passed and returned as plain numbers of seconds, and both values must read
        // back exactly.
        Assert.Equal("1000000000,86400", Lua($@"GameUtil.SetFileLastAccessTime('{f}', 1000000000)
            local a = GameUtil.GetFileLastAccessTime('{f}')
            GameUtil.SetFileLastAccessTime('{f}', 86400)
            return a, GameUtil.GetFileLastAccessTime('{f}')"));
    }

    [Fact]
    public void DebugPathAndDiskFreeSpaceFollowThePersistentDataPath()
    {
        string dir = TempDir();
        Application.persistentDataPath = dir;
        try
        {
            Assert.Equal("false", Lua("return GameUtil.HasDebugPath()"));
            Directory.CreateDirectory(dir + "/debug");
            // HasDebugPath turns true once a "debug" folder exists under the persistent data path.
            Assert.Equal("true", Lua("return GameUtil.HasDebugPath()"));
            double free = double.Parse(Lua("return GameUtil.GetDiskFreeSpace()"), System.Globalization.CultureInfo.InvariantCulture);
            // Free space can change between the two reads, so a margin of 1e8 bytes is allowed.
            Assert.Equal(new DriveInfo(Path.GetPathRoot(dir)).AvailableFreeSpace, free, 1e8);
        }
        finally { Application.persistentDataPath = null; }
    }

    [Fact]
    public void DownLoadUrlSavesTheBodyAndARefusedConnectionCallsBackFalse()
    {
        string dir = TempDir();
        using (Server server = new Server())
        {
            Lua($"GameUtil.downLoadUrl('{server.Url}x', '{dir}/d/got.bin', function(ok) done = ok end)");
            // The callback has not run yet because results are delivered only when a frame runs.
            Assert.Equal("nil", Lua("return done"));
            PumpUntil("done ~= nil");
            Assert.Equal("true", Lua("return done"));
            // The missing folder d was created for the target file.
            Assert.Equal(Server.Body, File.ReadAllBytes(dir + "/d/got.bin"));
        }
        // FreePort leaves nothing listening, so the connection is refused.
        Lua($"done = nil GameUtil.downLoadUrl('http://127.0.0.1:{FreePort()}/x', '{dir}/no.bin', function(ok) done = ok end)");
        PumpUntil("done ~= nil");
        Assert.Equal("false", Lua("return done"));
        // A failed download leaves no file behind.
        Assert.False(File.Exists(dir + "/no.bin"));
    }

    [Fact]
    public void UpLoadFileGetsTheReply()
    {
        string f = TempDir() + "/up.bin";
        File.WriteAllBytes(f, new byte[] { 7, 0, 7 });
        using (Server server = new Server())
        {
            Lua($"GameUtil.upLoadFile('{server.Url}up', '{f}', function(ok, reply) done, got = ok, reply end)");
            PumpUntil("done ~= nil");
            // The callback receives the server's reply text, which gives the length of the posted
            // body.
            Assert.Equal("true,got 3", Lua("return done, got"));
            Assert.Equal(new byte[] { 7, 0, 7 }, server.Posted);
        }
        Lua($"done = nil GameUtil.upLoadFile('http://127.0.0.1:{FreePort()}/', '{f}', function(ok, reply) done, got = ok, reply end)");
        PumpUntil("done ~= nil");
        // After a refused connection the reply argument is nil.
        Assert.Equal("false,nil", Lua("return done, got"));
    }

    [Fact]
    public void ThreeRecordedProtocolsReplayInOrderAndNotBeforeTheirTime()
    {
        string f = TempDir() + "/rec/p.bin";
        Lua($"GameUtil.RecordProtocolBegin('{f}') GameUtil.RecordProtocol(1, 'a\\0b')");
        Thread.Sleep(50);
        Lua("GameUtil.RecordProtocol(2, '') GameUtil.RecordProtocolFlush()");
        // After the flush, the file holds two records of 12 header bytes each, with payloads of 3
        // and 0 bytes.
        Assert.Equal(12 + 3 + 12, new FileInfo(f).Length);
        Thread.Sleep(50);
        // The record made after RecordProtocolEnd must not reach the file. The position check
        // after reading three records confirms this.
        Lua("GameUtil.RecordProtocol(3, 'ccc') GameUtil.RecordProtocolEnd() GameUtil.RecordProtocol(4, 'after the end')");

        // The times as recorded, read from the file, which holds the three records only.
        int[] ms = new int[3];
        using (BinaryReader r = new BinaryReader(File.OpenRead(f)))
        {
            // Each record is read as an Int32 time in milliseconds, a second Int32, an Int32
            // length, and then that many bytes.
            for (int i = 0; i < 3; i++) { ms[i] = r.ReadInt32(); r.ReadInt32(); r.ReadBytes(r.ReadInt32()); }
            Assert.Equal(r.BaseStream.Length, r.BaseStream.Position);
        }
        // The two 50 ms sleeps must show up as gaps of at least 50 between recorded times.
        Assert.True(ms[1] >= ms[0] + 50 && ms[2] >= ms[1] + 50);

        Lua($"GameUtil.ReplayProtocolBegin('{f}') GameUtil.OnReplayProtocolStart()");
        string[] expected = { "1,a\0b", "2,", "3,ccc" };
        for (int i = 0; i < 3; i++)
        {
            // The first record can fall at the replay start, so the "not yet due" check runs only
            // when its time is still ahead.
            if (ms[i] - 0.5 > Elapsed())
            {
                AdvanceTo(ms[i] - 0.5);
                Assert.Equal("nil", Lua("return GameUtil.ReadProtocol()"));
            }
            AdvanceTo(ms[i] + 0.5);
            // A record is returned as its number and data joined by a comma once its time has
            // passed.
            Assert.Equal(expected[i], Lua("return GameUtil.ReadProtocol()"));
        }
        // A further second of game time produces nothing more, so all three records have been
        // consumed.
        AdvanceTo(Elapsed() + 1000);
        Assert.Equal("nil", Lua("return GameUtil.ReadProtocol()"));
        Lua("GameUtil.ReplayProtocolEnd()");
        // Reading after ReplayProtocolEnd also gives nil.
        Assert.Equal("nil", Lua("return GameUtil.ReadProtocol()"));
    }

    /// <summary>
    /// Elapsed measures replay time in milliseconds of game time, counted from
    /// ProtoRecorder.ReplayT0.
    /// </summary>
    static double Elapsed() { return (Time.time - ProtoRecorder.ReplayT0) * 1000.0; }

    /// <summary>
    /// A single frame covers the gap to the target. The ±0.5 ms margins used by the callers absorb
    /// float rounding of Time.time.
    /// </summary>
    static void AdvanceTo(double ms) { PlayerLoop.RunFrame((float)((ms - Elapsed()) / 1000.0)); }

    [Fact]
    public void ReportProtocolRecordPostsTheLatestRecording()
    {
        string f = TempDir() + "/r.bin";
        Lua($"GameUtil.RecordProtocolBegin('{f}') GameUtil.RecordProtocol(5, 'xyz') GameUtil.RecordProtocolEnd()");
        using (Server server = new Server())
        {
            Lua($"GameUtil.ReportProtocolRecord('{server.Url}report', function(ok) done = ok end)");
            PumpUntil("done ~= nil");
            Assert.Equal("true", Lua("return done"));
            // The posted body is byte for byte the file of the last recording.
            Assert.Equal(File.ReadAllBytes(f), server.Posted);
        }
    }

    [Fact]
    public void WrongArgumentTypesGiveTheirMessages()
    {
        string[] cases = {
            "Equals(1, Encoding.UTF8)", "Equals: param 1 must be userdata",
            "Equals(Encoding.UTF8, {})", "Equals: param 2 must be userdata",
            "Distance(1, {})", "Distance: param 1 must be Vector3",
            "Distance({}, 'x')", "Distance: param 2 must be Vector3",
            "DistanceH(nil, {})", "DistanceH: param 1 must be Vector3",
            "DistanceH({}, 2)", "DistanceH: param 2 must be Vector3",
            "Lerp('a', 1, 1)", "Lerp: param 1 must be number",
            "Lerp(0, 1, {})", "Lerp: param 3 must be number",
            "Utf8ToUnicode({})", "Utf8ToUnicode: param 1 must be string",
            "UnicodeToUtf8(nil)", "UnicodeToUtf8: param 1 must be string",
            "md5(true)", "md5: param 1 must be string",
            "Base64Encode({})", "Base64Encode: param 1 must be string",
            "Base64Decode(nil)", "Base64Decode: param 1 must be string",
            "OctetsBase64Encode('AQ==')", "OctetsBase64Encode: param 1 must be Octets",
            "OctetsBase64Decode({})", "OctetsBase64Decode: param 1 must be string",
            "CreateDirectoryForFile(nil)", "CreateDirectoryForFile: param 1 must be string",
            "IsFileExist({})", "IsFileExist: param 1 must be string",
            "ReadFileAllContent(nil)", "ReadFileAllContent: param 1 must be string",
            "DeleteFile(false)", "DeleteFile: param 1 must be string",
            "GetFileLastAccessTime(nil)", "GetFileLastAccessTime: param 1 must be string",
            "SetFileLastAccessTime(nil, 1)", "SetFileLastAccessTime: param 1 must be string",
            "SetFileLastAccessTime('f', 'x')", "SetFileLastAccessTime: param 2 must be number",
            "downLoadUrl(nil, 'f', print)", "downLoadUrl: param 1 must be string",
            "downLoadUrl('u', {}, print)", "downLoadUrl: param 2 must be string",
            "downLoadUrl('u', 'f', 1)", "downLoadUrl: param 3 must be function",
            "upLoadFile({}, 'f', print)", "upLoadFile: param 1 must be string",
            "upLoadFile('u', nil, print)", "upLoadFile: param 2 must be string",
            "upLoadFile('u', 'f', 'cb')", "upLoadFile: param 3 must be function",
            "RecordProtocolBegin(nil)", "RecordProtocolBegin: param 1 must be string",
            "RecordProtocol('x', 'd')", "RecordProtocol: param 1 must be number",
            "RecordProtocol(1, {})", "RecordProtocol: param 2 must be string",
            "ReplayProtocolBegin({})", "ReplayProtocolBegin: param 1 must be string",
            "ReportProtocolRecord(nil, print)", "ReportProtocolRecord: param 1 must be string",
            "ReportProtocolRecord('u', nil)", "ReportProtocolRecord: param 2 must be function",
        };
        // The array alternates call and expected message, so each step of 2 takes one pair.
        for (int i = 0; i < cases.Length; i += 2)
            Assert.Equal(cases[i + 1], LuaError("GameUtil." + cases[i]));
    }
}
