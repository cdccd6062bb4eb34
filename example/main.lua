-- Entry script of the example: run by ECGameInst at start.
local dir = os.getenv("TMPDIR") or "/tmp"
dir = dir .. "/example_out"
Directory.CreateDirectory(dir)
local path = dir .. "/data.bin"

-- Write through FileStream and BinaryWriter.
local w = BinaryWriter.Create()
w:WriteInt32(42)
w:WriteDouble(2.5)
w:WriteBoolean(true)
local bytes = BinaryReader.Create(w:ToOctets()):ReadAllBytes()
local fs = FileStream.FileStream(path, FileMode.Create)
fs:Write(bytes, 0, #bytes)
fs:Close()

-- Read it back through FileStream and BinaryReader.
fs = FileStream.FileStream(path, FileMode.Open)
local chars = {}
for i = 1, fs.Length do chars[i] = string.char(fs:ReadByte()) end
fs:Close()
local r = BinaryReader.CreateFromLuaString(table.concat(chars))
print("read back:", r:ReadInt32(), r:ReadDouble(), r:ReadBoolean())

-- List the folder through Directory and FileInfo.
for _, f in ipairs(Directory.GetFiles(dir)) do
    local info = FileInfo.FileInfo(f)
    print("file:", info.Name, info.Length)
end

-- Round-trip a string through Encoding.UTF8 and Convert base64.
local b64 = Convert.ToBase64String(Encoding.UTF8:GetBytes("héllo, Lua"))
print("base64:", b64, Encoding.UTF8:GetString(Convert.FromBase64String(b64)))

-- A bound method called on nil raises a Lua error with a traceback; pcall lets the script go on.
local ok, err = pcall(function() return FileInfo.Delete(nil) end)
print("nil call:", ok, err)
print("still running")

-- The GameUtil table that the start registered.
print("GameUtil.md5('abc'):", GameUtil.md5("abc"))
print("GameUtil.Distance:", GameUtil.Distance({x = 0, y = 0, z = 0}, {x = 3, y = 4, z = 0}))
print("GameUtil.GetTimeStampDateTime(0):", GameUtil.GetTimeStampDateTime(0))
print("GameUtil.GetCurCodeVersion():", GameUtil.GetCurCodeVersion())
