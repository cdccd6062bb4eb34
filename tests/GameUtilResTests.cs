/*
 * Tests GameUtil's loading, caching, sound, effect and image functions against a temporary
 * streaming-assets folder made for each test. The constructor resets the static state of ResCache,
 * SoundMan and DebugStat, lifting every limit so nothing is evicted or expires unless a test
 * lowers it, then writes the test files; Dispose turns the stat logs back off. Helpers build PNG,
 * WAV and GIF bytes and read PNGs back, and Global pulls a Lua global into C# so assertions can
 * inspect the engine object itself. Time-based behaviour is driven by PlayerLoop.RunFrame with
 * explicit frame lengths.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>
/// GameUtil's resource loading and caches, effects and sound, graphics and images. The assets folder
/// is a temporary one holding ui/logo.png (4x2, pixel (x, y) = Px(x, y)), ui/broken.png (not an
/// image) and sound/beep.wav (half a second).
/// </summary>
public class GameUtilResTests : LuaTest
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own folder.
    /// </summary>
    readonly string assets = TempDir();

    public GameUtilResTests()
    {
        // These caches and settings are static and outlive a test instance, so each test clears
        // them first.
        ResCache.Assets.Clear(); ResCache.Pool.Clear(); ResCache.Queue.Clear();
        // Limits at their maximum keep the cache from evicting or expiring entries and the loader
        // from stopping inside a frame.
        ResCache.MaxCount = int.MaxValue; ResCache.MaxTime = float.MaxValue; ResCache.TimeLimitMs = double.MaxValue;
        ResCache.SyncIO = ResCache.CreateImmediate = ResCache.LowPriority = false;
        // Threshold and delay at 0: immediate creation never applies and async results are not
        // held back.
        ResCache.ImmediateThreshold = 0; ResCache.Delay = 0;
        SoundMan.MaxCount = int.MaxValue; SoundMan.Ends.Clear(); AudioListener.volume = 1f;
        DebugStat.ResLog.Clear(); DebugStat.IoLog.Clear();
        // Relative paths such as ui/logo.png resolve under this folder.
        Application.streamingAssetsPath = assets;
        Directory.CreateDirectory(assets + "/ui");
        Directory.CreateDirectory(assets + "/sound");
        File.WriteAllBytes(assets + "/ui/logo.png", Image(4, 2, Px).EncodeToPNG());
        File.WriteAllText(assets + "/ui/broken.png", "not an image");
        File.WriteAllBytes(assets + "/sound/beep.wav", Wav(0.5f));
    }

    public override void Dispose()
    {
        base.Dispose();
        Application.streamingAssetsPath = null;
        DebugStat.ResOn = DebugStat.IoOn = false;
    }

    /// <summary>
    /// Every pixel of the 4x2 image differs: (3, 1) is (180, 200, 50, 255), so a cut or flipped
    /// image cannot match by chance.
    /// </summary>
    static Color32 Px(int x, int y) { return new Color32((byte)(x * 60), (byte)(y * 200), 50, 255); }

    static Texture2D Image(int w, int h, System.Func<int, int, Color32> px)
    {
        // Unity's texture rows run bottom up, so y 0 is the bottom row of the PNG.
        Texture2D t = new Texture2D(w, h);
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++) t.SetPixel(x, y, px(x, y));
        return t;
    }

    static Texture2D ReadPng(string file)
    {
        Texture2D t = new Texture2D(2, 2);
        // LoadImage resizes the 2x2 placeholder to the file's size and returns false when the
        // bytes are not an image.
        Assert.True(t.LoadImage(File.ReadAllBytes(file)));
        return t;
    }

    // A mono 8-bit WAV at 1000 samples a second.
    // 16-bit stereo at 1000 samples a second: 4000 bytes a second.
    internal static byte[] Wav(float seconds)
    {
        // n is the data size: for 0.5 s, 2000 bytes or 500 frames of 4 bytes, which gives the 0.5
        // s clip length checked later.
        int n = (int)(4000 * seconds);
        MemoryStream m = new MemoryStream();
        BinaryWriter w = new BinaryWriter(m);
        // The RIFF size 36 + n counts WAVE, the 24-byte fmt chunk and the 8-byte data header: 4 +
        // 24 + 8 = 36. Format 1 with 2 channels follows.
        w.Write("RIFF"u8); w.Write(36 + n); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)2);
        // Rate 1000, byte rate 4000, block align 4, 16 bits, then n zero bytes of silence.
        w.Write(1000); w.Write(4000); w.Write((short)4); w.Write((short)16); w.Write("data"u8); w.Write(n); w.Write(new byte[n]);
        return m.ToArray();
    }

    // A GIF of up to 4 colours, rows top down. The LZW data is sent uncompressed: a clear code before
    // every two pixels keeps the codes at 3 bits.
    internal static byte[] Gif(int w, int h, Color32[] palette, byte[] pixels)
    {
        List<byte> o = new List<byte>(Encoding.ASCII.GetBytes("GIF89a"));
        // The logical screen: width and height little-endian, then 0x81 for a global colour table
        // of 2^(1+1) = 4 entries, background index 0 and no aspect ratio.
        o.AddRange(new byte[] { (byte)w, (byte)(w >> 8), (byte)h, (byte)(h >> 8), 0x81, 0, 0 });
        for (int i = 0; i < 4; i++)
        {
            // Missing palette entries are written as black so the table always holds 4 entries.
            Color32 c = i < palette.Length ? palette[i] : default(Color32);
            o.AddRange(new[] { c.r, c.g, c.b });
        }
        // The image descriptor covers the whole screen with no local table and no interlace; the
        // final 2 is the LZW minimum code size, giving clear code 4, end code 5 and 3-bit codes.
        o.AddRange(new byte[] { 0x2C, 0, 0, 0, 0, (byte)w, (byte)(w >> 8), (byte)h, (byte)(h >> 8), 0, 2 });
        List<int> codes = new List<int>();
        for (int i = 0; i < pixels.Length; i++)
        {
            // After a clear the first code adds no table entry and the second adds entry 6; a
            // third would add 7 and widen codes to 4 bits, so a clear comes before every pair.
            if (i % 2 == 0) codes.Add(4);
            codes.Add(pixels[i]);
        }
        codes.Add(5);
        // Codes are packed least significant bit first. For the 3x3 test image, 5 clears, 9 pixels
        // and the end code make 15 codes, 45 bits, 6 bytes.
        byte[] data = new byte[(codes.Count * 3 + 7) / 8];
        for (int bit = 0; bit < codes.Count * 3; bit++)
            if ((codes[bit / 3] >> (bit % 3) & 1) != 0) data[bit / 8] |= (byte)(1 << (bit % 8));
        // Image data goes out in sub-blocks of at most 255 bytes, each led by its length.
        for (int at = 0; at < data.Length; at += 255)
        {
            int n = System.Math.Min(255, data.Length - at);
            o.Add((byte)n);
            o.AddRange(new System.ArraySegment<byte>(data, at, n));
        }
        // A zero-length block ends the image data and 0x3B ends the file.
        o.Add(0);
        o.Add(0x3B);
        return o.ToArray();
    }

    object Global(string name)
    {
        // The value is pushed, converted to its C# object and popped so the Lua stack stays
        // balanced.
        LuaDLL.lua_getglobal(L, name);
        object o = Funcs.GetObj(L, -1);
        LuaDLL.lua_pop(L, 1);
        return o;
    }

    [Fact]
    public void SyncLoadGivesTheImageAsTexture2DLoadedOnce()
    {
        DebugStat.ResOn = true;
        // Equals compares the two loaded objects, so true means the second SyncLoad returned the
        // cached texture.
        Assert.Equal("userdata,true", Lua("tex = GameUtil.SyncLoad('ui/logo.png') return type(tex), GameUtil.Equals(tex, GameUtil.SyncLoad('ui/logo.png'))"));
        Texture2D tex = (Texture2D)Global("tex");
        Assert.Equal((4, 2), (tex.width, tex.height));
        Assert.Equal(Px(3, 1), (Color32)tex.GetPixel(3, 1));
        // With ResOn the resource log holds a single line, path and a number, for the one real
        // load.
        Assert.Matches(@"^ui/logo\.png \d+\n$", DebugStat.ResLog.ToString());
    }

    [Fact]
    public void ResourceCachePrintsClearsAndReleases()
    {
        Lua("GameUtil.SyncLoad('ui/logo.png') GameUtil.SyncLoad('sound/beep')");
        Logs.Clear();
        Lua("GameUtil.PrintResourceCache()");
        // The cache lists entries in load order with their types; sound/beep has no extension yet
        // loads beep.wav as an AudioClip.
        Assert.Equal(new[] { "Log: ui/logo.png Texture2D", "Log: sound/beep AudioClip", "Log: count 2" }, Logs);
        // The sound adds nothing to the texture count of 1. ClearResourceCache zeroes the count,
        // yet SyncLoad still returns the same texture until UnloadUnusedAssets has also run, after
        // which a new object comes back.
        Assert.Equal("1,0,true,false", Lua(@"local n = GameUtil.getTextureAssetCacheCount()
            local tex = GameUtil.SyncLoad('ui/logo.png')
            GameUtil.ClearResourceCache()
            local cleared = GameUtil.getTextureAssetCacheCount()
            local same = GameUtil.Equals(tex, GameUtil.SyncLoad('ui/logo.png'))
            GameUtil.ClearResourceCache() GameUtil.UnloadUnusedAssets()
            return n, cleared, same, GameUtil.Equals(tex, GameUtil.SyncLoad('ui/logo.png'))"));
        // ReleaseAll empties the pool, the asset cache and the engine's cache.
        GameObject kept = new GameObject("kept");
        SetGlobal("kept", kept, "GameObject");
        // ReleaseAll destroys the pooled object, so kept reads false afterwards, and the reloaded
        // texture is a new object.
        Assert.Equal("0,0,false", Lua(@"local tex = GameUtil.SyncLoad('ui/logo.png')
            GameUtil.AddResCache('kept', kept) GameUtil.ReleaseAll()
            return GameUtil.GetResCacheCount(), GameUtil.getTextureAssetCacheCount(), GameUtil.Equals(tex, GameUtil.SyncLoad('ui/logo.png'))"));
        Assert.False(kept);
    }

    [Fact]
    public void AsyncLoadCallsBackOnALaterFrameAfterTheDelay()
    {
        Lua("got = nil GameUtil.AsyncLoad('ui/logo.png', function(t) got = t end)");
        // A zero-length frame does not complete the request; the callback runs on a later frame.
        PlayerLoop.RunFrame(0f);
        Assert.Equal("nil", Lua("return type(got)"));
        PlayerLoop.RunFrame(0.1f);
        Assert.Equal("userdata", Lua("return type(got)"));
        Assert.IsType<Texture2D>(Global("got"));

        float asked = Time.time;
        // SetResDelay holds each result back by that many seconds, and GetResDelay reads the
        // setting back.
        Assert.Equal("0.25", Lua("GameUtil.SetResDelay(0.25) got = nil GameUtil.AsyncLoad('ui/broken.png', function(t) got = t or false end) return GameUtil.GetResDelay()"));
        while (Lua("return tostring(got)") == "nil") PlayerLoop.RunFrame(0.1f);
        // The callback comes at least 0.25 s after the request and within one further 0.1 s frame.
        Assert.InRange(Time.time - asked, 0.25f, 0.35f);
        // An asset that doesn't load gives nil.
        Assert.Equal("false", Lua("return tostring(got)"));
        // The callback is required.
        Assert.Equal("AsyncLoad: param 2 must be function", LuaError("GameUtil.AsyncLoad('ui/logo.png')"));
    }

    [Fact]
    public void SyncIOAndCreateImmediateCompleteAsyncLoadAtOnce()
    {
        // With SyncIO on, AsyncLoad calls back before returning; with it off the callback waits
        // for a frame.
        Assert.Equal("true,false", Lua(@"local done
            GameUtil.SetDefaultSyncIO(true) GameUtil.AsyncLoad('ui/logo.png', function(t) done = true end)
            local sync = done
            done = false GameUtil.SetDefaultSyncIO(false) GameUtil.AsyncLoad('ui/logo.png', function(t) done = true end)
            return sync, done"));
        // This frame drains the pending request. Then, with threshold 0, the first logo comes at
        // once; the sound must still be read and stays queued, so the next logo waits behind it (1
        // queued > 0) until the threshold rises to 2.
        PlayerLoop.RunFrame(0.1f);
        // With CreateImmediate a loaded asset comes at once while the queue holds no more than the threshold.
        Assert.Equal("true,false,false,true", Lua(@"local done = {}
            GameUtil.SetDefaultCreateImmidiate(true)
            GameUtil.AsyncLoad('ui/logo.png', function(t) done[1] = true end)
            GameUtil.AsyncLoad('sound/beep', function(t) done[2] = true end)
            GameUtil.AsyncLoad('ui/logo.png', function(t) done[3] = true end)
            GameUtil.SetCreateImmidiateThreshold(2)
            GameUtil.AsyncLoad('ui/logo.png', function(t) done[4] = true end)
            return done[1] or false, done[2] or false, done[3] or false, done[4] or false"));
    }

    [Fact]
    public void TickCompletesDueRequestsInOrderWithinItsBudget()
    {
        // Three requests for one texture; with a time limit of 0 only one completes per frame.
        Lua(@"order = {}
            for i = 1, 3 do GameUtil.AsyncLoad('ui/logo.png', function() order[#order + 1] = i end) end
            GameUtil.SetLoadTimeLimit(0)");
        PlayerLoop.RunFrame(0.1f);
        Assert.Equal("1", Lua("return table.concat(order, ' ')"));
        // With 1000 ms to spend, the other two complete in the same frame, in request order.
        Lua("GameUtil.SetLoadTimeLimit(1000)");
        PlayerLoop.RunFrame(0.1f);
        Assert.Equal("1 2 3", Lua("return table.concat(order, ' ')"));
        // Low priority limits the loader to one request per frame even though the time limit
        // allows more.
        Lua(@"order = {} GameUtil.SetFileLoaderLowPriority(true)
            for i = 1, 2 do GameUtil.AsyncLoad('ui/logo.png', function() order[#order + 1] = i end) end");
        PlayerLoop.RunFrame(0.1f);
        Assert.Equal("1", Lua("return table.concat(order, ' ')"));
        PlayerLoop.RunFrame(0.1f);
        Assert.Equal("1 2", Lua("return table.concat(order, ' ')"));
    }

    [Fact]
    public void ObjectCacheKeepsFindsExpiresAndCaps()
    {
        GameObject[] gos = { new GameObject("a"), new GameObject("b"), new GameObject("c"), new GameObject("d") };
        for (int i = 0; i < gos.Length; i++) SetGlobal("go" + (i + 1), gos[i], "GameObject");
        // Two objects under one key: FindResCache returns the newest, go2, and takes it out, so
        // the count falls to 1; an unknown key gives nil.
        Assert.Equal("2,true,nil,1", Lua(@"GameUtil.AddResCache('fx', go1) GameUtil.AddResCache('fx', go2)
            local n = GameUtil.GetResCacheCount()
            local found = GameUtil.FindResCache('fx')
            return n, GameUtil.Equals(found, go2), GameUtil.FindResCache('other'), GameUtil.GetResCacheCount()"));
        // Cached objects are deactivated; the one handed back is active again.
        Assert.False(gos[0].activeSelf);
        Assert.True(gos[1].activeSelf);

        // Past the count the oldest go; past the time UpdateResCache drops them.
        Assert.Equal("2", Lua(@"GameUtil.SetMaxResCacheCount(2)
            GameUtil.AddResCache('fx', go2) GameUtil.AddResCache('fx', go3) return GameUtil.GetResCacheCount()"));
        // Adding go2 and go3 makes three entries over the cap of 2, so the oldest, go1, is
        // destroyed.
        Assert.False(gos[0]);
        Lua("GameUtil.SetMaxResCacheCount(3) GameUtil.SetMaxResCacheTime(0.5)");
        // go2 and go3 are 0.4 s old when go4 arrives and 0.6 s old at the update, past the 0.5 s
        // limit, while go4 is 0.2 s old and stays.
        for (int i = 0; i < 4; i++) PlayerLoop.RunFrame(0.1f);
        Lua("GameUtil.AddResCache('fx', go4)");
        for (int i = 0; i < 2; i++) PlayerLoop.RunFrame(0.1f);
        Assert.Equal("1", Lua("GameUtil.UpdateResCache() return GameUtil.GetResCacheCount()"));
        // Expired and removed objects are destroyed, not just dropped from the cache.
        Assert.False(gos[1] || gos[2]);
        Assert.Equal("0", Lua("GameUtil.RemoveAllResCache() return GameUtil.GetResCacheCount()"));
        Assert.False(gos[3]);
        Assert.Equal("AddResCache: param 2 must be GameObject", LuaError("GameUtil.AddResCache('fx', 1)"));
    }

    [Fact]
    public void LoadTextureReadsAFileOnceAndTexturesAreCounted()
    {
        DebugStat.IoOn = true;
        string file = assets + "/ui/logo.png";
        // LoadTexture takes a full path; the second call gives the same texture, a missing or
        // non-image file gives nil, and only the one texture is counted.
        Assert.Equal("true,nil,nil,1", Lua($@"tex = GameUtil.LoadTexture('{file}')
            return GameUtil.Equals(tex, GameUtil.LoadTexture('{file}')), GameUtil.LoadTexture('{assets}/none.png'),
                GameUtil.LoadTexture('{assets}/ui/broken.png'), GameUtil.getTextureAssetCacheCount()"));
        Assert.Equal((4, 2), (((Texture2D)Global("tex")).width, ((Texture2D)Global("tex")).height));
        // With IoOn each real read is logged, and the cached second call adds no line.
        Assert.Equal($"LoadTexture {file}\nLoadTexture {assets}/none.png\nLoadTexture {assets}/ui/broken.png\n", DebugStat.IoLog.ToString());
        // SyncLoad keys by the relative path, so the same file loads again as a second texture;
        // the sound adds nothing to the count.
        Assert.Equal("2", Lua("GameUtil.SyncLoad('ui/logo.png') GameUtil.SyncLoad('sound/beep') return GameUtil.getTextureAssetCacheCount()"));
    }

    [Fact]
    public void RequestFxPlaysAnEffectAtThePosition()
    {
        PrefabAssets("Fx/hit");
        // The third argument becomes the effect's duration; once maxFxCount is 1, a second request
        // while the first plays returns nil.
        Assert.Equal("true,3,nil", Lua(@"fx = GameUtil.RequestFx('Fx/hit', {x=1, y=2, z=3}, 3)
            FxCacheMan.Instance.maxFxCount = 1
            return fx:IsPlaying(), fx.Duration, GameUtil.RequestFx('Fx/hit', {x=0, y=0, z=0}, 1)"));
        Assert.Equal(new Vector3(1, 2, 3), ((FxOne)Global("fx")).transform.position);
        Assert.Equal("RequestFx: param 2 must be Vector3", LuaError("GameUtil.RequestFx('Fx/hit', 1, 1)"));
    }

    [Fact]
    public void SoundsPlayAtTheirPositionUpToTheMaxCount()
    {
        // A missing sound gives nil, and with the count at 1 a second sound while the first plays
        // also gives nil.
        Assert.Equal("nil,userdata,nil", Lua(@"GameUtil.SetSoundMaxCount(1)
            local none = GameUtil.RequestSound('sound/none', {x=0, y=0, z=0})
            s1 = GameUtil.RequestSound('sound/beep', {x=1, y=0, z=2})
            return none, type(s1), GameUtil.RequestSound('sound/beep', {x=0, y=0, z=0})"));
        AudioSource s1 = (AudioSource)Global("s1");
        Assert.True(s1.isPlaying);
        Assert.Equal(0.5f, s1.clip.length);
        Assert.Equal(new Vector3(1, 0, 2), s1.transform.position);
        // Once the first has ended (and its object is gone) the next may play.
        for (int i = 0; i < 6; i++) PlayerLoop.RunFrame(0.1f);
        // After 0.6 s the 0.5 s clip has ended and its object is destroyed, freeing the slot.
        Assert.False(s1.gameObject);
        Assert.Equal("userdata", Lua("return type(GameUtil.RequestSound('sound/beep', {x=0, y=0, z=0}))"));
    }

    [Fact]
    public void SoundMuteIsTheListenersVolume()
    {
        // Mute is read from and written to AudioListener.volume: 0 when muted, 1 when not.
        Assert.Equal("false,true", Lua("local before = GameUtil.GetSoundMute() GameUtil.SetSoundMute(true) return before, GameUtil.GetSoundMute()"));
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal("false", Lua("GameUtil.SetSoundMute(false) return GameUtil.GetSoundMute()"));
        Assert.Equal(1f, AudioListener.volume);
    }

    [Fact]
    public void APathWithNoAssetFileLoadsAsNilAndAPrefabFileAsABlankObject()
    {
        // An empty .prefab file is enough to produce a blank object named after the file.
        File.WriteAllText(assets + "/ui/panel.prefab", "");
        Assert.Equal("nil,userdata", Lua("p = GameUtil.SyncLoad('ui/panel') return GameUtil.SyncLoad('ui/none'), type(p)"));
        Assert.Equal("panel", ((GameObject)Global("p")).name);
    }

    [Fact]
    public void CheckSkillGfxTellsWhetherTheAssetLoads()
    {
        // True only when the asset loads: a file that is not an image gives false.
        Assert.Equal("true,false", Lua("return GameUtil.CheckSkillGfx('ui/logo.png'), GameUtil.CheckSkillGfx('ui/broken.png')"));
    }

    [Fact]
    public void LightmapsAndProbesComeFromTheAssets()
    {
        // A second copy gives a second lightmap texture with its own cache key.
        File.Copy(assets + "/ui/logo.png", assets + "/ui/far.png");
        LightProbes probes = new LightProbes();
        // Putting the probes straight into the asset cache lets SetLightprobes find them by key
        // with no file behind them.
        ResCache.Assets["probes"] = probes;
        Lua("GameUtil.SetLightmaps({'ui/logo.png', 'ui/far.png'}) GameUtil.SetLightprobes('probes')");
        Assert.Equal(2, LightmapSettings.lightmaps.Length);
        // Each lightmap's colour texture is the cached asset for its path, in list order.
        Assert.Same(ResCache.Assets["ui/far.png"], LightmapSettings.lightmaps[1].lightmapColor);
        Assert.Same(probes, LightmapSettings.lightProbes);
    }

    [Fact]
    public void StaticBatchingCombinesTheMeshesUnderTheRoot()
    {
        GameObject root = new GameObject("root"), child = new GameObject("child"), other = new GameObject("other");
        child.transform.SetParent(root.transform);
        child.AddComponent<MeshFilter>();
        other.AddComponent<MeshFilter>();
        MeshRenderer r = child.AddComponent<MeshRenderer>(), o = other.AddComponent<MeshRenderer>();
        SetGlobal("root", root, "GameObject");
        // Only renderers under root are combined; other, outside that hierarchy, is left alone.
        Lua("GameUtil.StaticBatching(root)");
        Assert.True(r.isPartOfStaticBatch);
        Assert.False(o.isPartOfStaticBatch);
    }

    [Fact]
    public void GenAlphaTexFromJPGTakesAlphaFromTheSecondImage()
    {
        File.WriteAllBytes(assets + "/rgb.jpg", Image(8, 8, (x, y) => new Color32(200, 100, 50, 255)).EncodeToJPG(100));
        // Black on the left half and white on the right, so the result's alpha should split the
        // same way.
        File.WriteAllBytes(assets + "/alpha.jpg", Image(8, 8, (x, y) => x < 4 ? new Color32(0, 0, 0, 255) : new Color32(255, 255, 255, 255)).EncodeToJPG(100));
        // If either file is missing the result is nil.
        Assert.Equal("nil", Lua($"tex = GameUtil.GenAlphaTexFromJPG('{assets}/rgb.jpg', '{assets}/alpha.jpg') return tostring(GameUtil.GenAlphaTexFromJPG('{assets}/rgb.jpg', '{assets}/none.jpg'))"));
        Texture2D tex = (Texture2D)Global("tex");
        Assert.Equal(TextureFormat.RGBA32, tex.format);
        Color32 left = tex.GetPixel(1, 3), right = tex.GetPixel(6, 3);
        // Alpha follows the second image's brightness and RGB comes from the first; the ranges
        // allow for JPEG loss.
        Assert.InRange(left.a, 0, 8);
        Assert.InRange(right.a, 247, 255);
        Assert.InRange(left.r, 195, 205);
        Assert.InRange(right.b, 45, 55);
    }

    [Fact]
    public void SetSkinRenderBonesBindsTheSkeletonsBonesByName()
    {
        GameObject part = new GameObject("part"), mesh = new GameObject("mesh"), skeleton = new GameObject("skeleton");
        GameObject hip = new GameObject("hip"), hand = new GameObject("hand");
        mesh.transform.SetParent(part.transform);
        SkinnedMeshRenderer skin = mesh.AddComponent<SkinnedMeshRenderer>();
        hip.transform.SetParent(skeleton.transform);
        hand.transform.SetParent(hip.transform);
        SetGlobal("part", part, "GameObject");
        SetGlobal("skeleton", skeleton, "GameObject");
        // Names are looked up anywhere under the skeleton, so hand under hip is found; the bone
        // array follows the list order and an unknown name leaves null.
        Lua("GameUtil.SetSkinRenderBones(part, skeleton, {'hand', 'hip', 'tail'})");
        Assert.Equal(new[] { hand.transform, hip.transform, null }, skin.bones);
        // part must hold a SkinnedMeshRenderer in itself or its children, and skeleton holds none.
        Assert.Equal("SetSkinRenderBones: param 1 has no SkinnedMeshRenderer", LuaError("GameUtil.SetSkinRenderBones(skeleton, skeleton, {})"));
    }

    [Fact]
    public void CreateFencingMeshOfFourPointsHasFourWallQuads()
    {
        // Four points make four walls, the last closing back to the first, each raised 2 from its
        // points.
        Lua("fence = GameUtil.CreateFencingMesh({{x=0, y=0, z=0}, {x=4, y=0, z=0}, {x=4, y=1, z=3}, {x=0, y=0, z=3}}, 2)");
        GameObject fence = (GameObject)Global("fence");
        Assert.Equal("FencingMesh", fence.name);
        Assert.NotNull(fence.GetComponent<MeshRenderer>());
        Mesh mesh = fence.GetComponent<MeshFilter>().mesh;
        Vector3[] v = mesh.vertices;
        int[] t = mesh.triangles;
        // Each wall has 4 vertices and 2 triangles: 4 x 4 = 16 vertices and 4 x 6 = 24 indices.
        Assert.Equal((16, 24), (v.Length, t.Length));
        // The last wall closes the polygon: from the fourth point back to the first, 2 high.
        Assert.Equal(new[] { new Vector3(0, 0, 3), new Vector3(0, 0, 0), new Vector3(0, 2, 0), new Vector3(0, 2, 3) }, v[12..16]);
        // Wall 3, vertices 8 to 11, ends with the third point raised: (4, 1, 3) + (0, 2, 0) = (4,
        // 3, 3), so the top follows each point's own height.
        Assert.Equal(new Vector3(4, 3, 3), v[11]);
        // Wall 4's two triangles use only its own vertices 12 to 15.
        Assert.Equal(new[] { 12, 15, 14, 12, 14, 13 }, t[18..24]);
    }

    [Fact]
    public void ScreenShotWritesAScreenSizedPng()
    {
        string dir = TempDir();
        Lua($"GameUtil.ScreenShot('{dir}/shot.png')");
        Texture2D shot = ReadPng(dir + "/shot.png");
        Assert.Equal((Screen.width, Screen.height), (shot.width, shot.height));
    }

    [Fact]
    public void CutImageSavedAsPngHoldsTheCutPixels()
    {
        string file = TempDir() + "/cut.png";
        // Cutting from x 1, y 1, 3 wide and 1 high takes pixels 1 to 3 of row 1 of the logo.
        Lua($"GameUtil.SaveTex2D(GameUtil.LuaCutImage(GameUtil.SyncLoad('ui/logo.png'), 1, 1, 3, 1), '{file}')");
        Texture2D cut = ReadPng(file);
        Assert.Equal((3, 1), (cut.width, cut.height));
        for (int x = 0; x < 3; x++) Assert.Equal(Px(x + 1, 1), (Color32)cut.GetPixel(x, 0));
        Assert.Equal("LuaCutImage: param 1 must be Texture2D", LuaError("GameUtil.LuaCutImage(1, 0, 0, 1, 1)"));
        // x 2 plus width 3 reaches 5, past the 4-pixel width, so the cut is rejected.
        Assert.Contains("out of the texture", LuaError("GameUtil.LuaCutImage(GameUtil.SyncLoad('ui/logo.png'), 2, 0, 3, 1)"));
        Assert.Equal("SaveTex2D: param 1 must be Texture2D", LuaError($"GameUtil.SaveTex2D(nil, '{file}')"));
    }

    [Fact]
    public void GifConvertPngWritesTheGifsPixelsAsPng()
    {
        string dir = TempDir();
        Color32[] palette = { new Color32(255, 0, 0, 255), new Color32(0, 255, 0, 255), new Color32(0, 0, 255, 255), new Color32(9, 9, 9, 255) };
        byte[] rows = { 0, 1, 2, 3, 3, 2, 1, 0, 1 };
        File.WriteAllBytes(dir + "/a.gif", Gif(3, 3, palette, rows));
        // A file that is not a GIF gives false and writes nothing.
        Assert.Equal("true,false", Lua($"return GameUtil.gifConvertPng('{dir}/a.gif', '{dir}/a.png'), GameUtil.gifConvertPng('{assets}/ui/broken.png', '{dir}/b.png')"));
        Texture2D png = ReadPng(dir + "/a.png");
        Assert.Equal((3, 3), (png.width, png.height));
        for (int i = 0; i < rows.Length; i++)
            Assert.Equal(palette[rows[i]], (Color32)png.GetPixel(i % 3, 2 - i / 3));
        Assert.False(File.Exists(dir + "/b.png"));
    }

    [Fact]
    public void ExampleResLuaShowsEachJob()
    {
        string dir = System.AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Game.slnx"))) dir = Path.GetDirectoryName(dir);
        Application.streamingAssetsPath = Path.Combine(dir, "example", "Assets");
        // The script runs against its own assets folder; ten frames at 30 per second give it a
        // third of a second.
        wLua.L.DoFile(Path.Combine(dir, "example", "res.lua"));
        for (int i = 0; i < 10; i++) PlayerLoop.RunFrame(1f / 30f);
        Assert.DoesNotContain(Logs, l => l.StartsWith("Error"));
        // Lines containing "saved" are left out of the comparison.
        Assert.Equal(new[] {
            "Log: SyncLoad ui/logo.png:\tuserdata\tsame again:\ttrue",
            "Log: gifConvertPng:\ttrue",
            "Log: cache count after 3 fences:\t2",
            "Log: found the newest:\ttrue\tcount:\t1",
            "Log: sound 1:\tuserdata\tsound 2 while it plays:\tnil",
            "Log: AsyncLoad asked",
            "Log: AsyncLoad after\t0.2\ts:\tuserdata\tsame texture:\ttrue",
            "Log: sound again:\tuserdata",
            "Log: cache count after UpdateResCache:\t0",
        }, Logs.FindAll(l => !l.Contains("saved")));
    }
}
