/*
 * Each test runs a Lua chunk against the bound .NET types and compares the returned values, joined
 * with commas, to an expected string, or checks the text that LuaError returns. The file-system
 * tests work on real files under TempDir. Some of them read a file back from C# after the script
 * ends, so the script's Close calls are what get the data onto disk.
 */
using Xunit;

/// <summary>One test per bound .NET type, each through the state ECGameInst started.</summary>
public class DotNetBindingTests : LuaTest
{
    [Fact]
    public void BinaryWriterOctetsReadBackThroughBinaryReader()
    {
        // Values are read back in the order they were written. The UInt64 comes back as an 8-byte
        // string, folded from byte 8 down to byte 1 so that byte 1 is the least significant, and
        // printed with %d so it is not shown as a float.
        Assert.Equal("-7,300,1.5,true,hi,9,12345678901", Lua(@"
            local w = BinaryWriter.Create()
            w:WriteInt32(-7) w:WriteUInt16(300) w:WriteSingle(1.5) w:WriteBoolean(true)
            w:WriteBytes('hi') w:WriteByte(9)
            w:WriteUInt64(string.char(0x35, 0x1C, 0xDC, 0xDF, 0x02, 0, 0, 0))
            local r = BinaryReader.Create(w:ToOctets())
            local a, b, c, d = r:ReadInt32(), r:ReadUInt16(), r:ReadSingle(), r:ReadBoolean()
            local e, f = r:ReadBytes(2), r:ReadByte()
            local u = r:ReadUInt64()
            local n = 0 for i = 8, 1, -1 do n = n * 256 + u:byte(i) end
            return a, b, c, d, e, f, string.format('%d', n)"));
    }

    [Fact]
    public void BinaryReaderFromLuaStringKeepsZeroBytes()
    {
        // The embedded zeros are kept: the length is 5 and the first byte is 0. The Int16 is then
        // read from bytes 1 and 2 little-endian, giving 1 + 2 × 256 = 513.
        Assert.Equal("5,0,513", Lua(@"local r = BinaryReader.CreateFromLuaString('\0\1\2\0\0')
            return r.length, r:ReadByte(), r:ReadInt16()"));
        // Create rejects both a number and an existing reader, and the error carries a Lua
        // traceback.
        Assert.Contains("traceback", LuaError("BinaryReader.Create(42)"));
        Assert.Contains("traceback", LuaError("BinaryReader.Create(BinaryReader.CreateFromLuaString('x'))"));
    }

    [Fact]
    public void ConvertBase64RoundTrip()
    {
        // The leading zero byte survives the round trip: the decoded array is 3 bytes long and its
        // tail is 'ab'.
        Assert.Equal("AGFi,3,ab", Lua(@"local s = Convert.ToBase64String('\0ab')
            local arr = Convert.FromBase64String(s)
            return s, #Encoding.UTF8:GetString(arr), Encoding.UTF8:GetString(arr):sub(2)"));
        // The characters land in the script's output table, at the given offset.
        Assert.Equal("4,4,YWI=.YQ==", Lua(@"local e = Encoding.UTF8
            local out = e:GetChars('.........')
            local n, m = Convert.ToBase64CharArray('ab', 0, 2, out, 0), Convert.ToBase64CharArray_2('a', 0, 1, out, 5, 0)
            return n, m, e:GetString(e:GetBytes_2(out))"));
    }

    [Fact]
    public void EncodingGetBytesAndString()
    {
        // GetString_2 decodes one byte from index 0, giving 'h'.
        Assert.Equal("héllo,Unicode (UTF-8),h", Lua(@"local e = Encoding.UTF8
            return e:GetString(e:GetBytes('héllo')), e.EncodingName, e:GetString_2('hi', 0, 1)"));
    }

    [Fact]
    public void EncodingInfoListsEncodings()
    {
        // If no entry is named utf-8, the chunk returns nothing and the comparison fails.
        Assert.Equal("true", Lua(@"for _, info in ipairs(Encoding.GetEncodings()) do
                if info.Name == 'utf-8' then return info.CodePage == 65001 end
            end"));
    }

    [Fact]
    public void DecoderAndEncoderFallbacks()
    {
        Assert.Equal("0,1", Lua("return DecoderFallback.ExceptionFallback.MaxCharCount, EncoderFallback.ReplacementFallback.MaxCharCount"));
    }

    [Fact]
    public void DirectoryCreatesListsAndDeletes()
    {
        string dir = TempDir();
        System.IO.File.WriteAllText(dir + "/a.txt", "x");
        Assert.Equal("true,1,true,false", Lua($@"Directory.CreateDirectory('{dir}/sub')
            local subs = Directory.GetDirectories('{dir}')
            local files = Directory.GetFiles('{dir}')
            local had = Directory.Exists('{dir}/sub')
            Directory.Delete('{dir}/sub')
            return #subs == 1, #files, had, Directory.Exists('{dir}/sub')"));
    }

    [Fact]
    public void FileInfoReadsAFile()
    {
        string dir = TempDir();
        System.IO.File.WriteAllText(dir + "/b.txt", "hello");
        // Read_2 fills two characters starting at index 1 of the four-dot buffer, giving .he., and
        // ReadToEnd continues after them with llo. Length counts the file's 5 bytes.
        Assert.Equal("true,b.txt,5,2,.he.,llo", Lua($@"local fi = FileInfo.FileInfo('{dir}/b.txt')
            local sr = fi:OpenText()
            local buf = Encoding.UTF8:GetChars('....')
            local n = sr:Read_2(buf, 1, 2)
            local text = sr:ReadToEnd() sr:Close()
            return fi.Exists, fi.Name, fi.Length, n, Encoding.UTF8:GetString(Encoding.UTF8:GetBytes_2(buf)), text"));
    }

    [Fact]
    public void FileStreamWritesSeeksAndReads()
    {
        string dir = TempDir();
        // Setting Position to 1 after writing ABC makes the next two ReadByte calls return B and
        // C, which are 66 and 67, while Length stays 3.
        Assert.Equal("3,1,66,67", Lua($@"local fs = FileStream.FileStream('{dir}/c.bin', FileMode.Create)
            fs:Write('ABC', 0, 3) fs.Position = 1
            local len, pos, b = fs.Length, fs.Position, fs:ReadByte()
            local c = fs:ReadByte()
            fs:Close()
            return len, pos, b, c"));
        // Reading the file from C# after Close shows that the write reached the disk.
        Assert.Equal("ABC", System.IO.File.ReadAllText(dir + "/c.bin"));
    }

    [Fact]
    public void StreamWriterAndStreamReaderOverAFileStream()
    {
        string dir = TempDir();
        // Both lines come back without their newline, and EndOfStream is true once the second one
        // is read.
        Assert.Equal("line one,line two,true", Lua($@"local w = StreamWriter.StreamWriter(FileStream.FileStream('{dir}/d.txt', FileMode.Create))
            w:Write_4('line one\nline two\n') w:Close()
            local r = StreamReader.StreamReader(FileStream.FileStream('{dir}/d.txt', FileMode.Open))
            local a, b = r:ReadLine(), r:ReadLine()
            local eof = r.EndOfStream r:Close()
            return a, b, eof"));
    }

    [Fact]
    public void EnumTablesAndFileSecurityClass()
    {
        // Enum members reach Lua as plain numbers, while FileSecurity is checked only through its
        // name field.
        Assert.Equal("2,27,3,FileSecurity", Lua("return FileMode.Create, KeyCode.Escape, TouchPhase.Ended, FileSecurity.name"));
    }
}
