/*
 * Engine and game components are driven from Lua through globals set with SetGlobal, and each
 * change is checked on the C# object as well as through Lua. PlayerLoop.RunFrame advances one
 * frame, so the back-key handler in ShowQuitTips sees the Input state that was set before that
 * frame. The quit-hint test briefly points process file descriptor 1 at a file using libc calls,
 * so that the native library's output can be read back.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>The back key, the native quit dialog and the engine and game components bound to Lua.</summary>
public class EngineTests : LuaTest
{
    [Fact]
    public void BackKeyCallsOnReturnFunctionWithPressThenRelease()
    {
        // Each call appends its argument as a string, so the order of presses and releases can be
        // checked at the end.
        Lua("calls = {} function OnReturnFunction(down) calls[#calls + 1] = tostring(down) end");
        new GameObject("QuitTips").AddComponent<ShowQuitTips>();
        Input.SetKey(KeyCode.Escape, true);
        // The first frame sees the key down and passes true; the next frame sees it up and passes
        // false.
        PlayerLoop.RunFrame(1f / 30f);
        Input.SetKey(KeyCode.Escape, false);
        PlayerLoop.RunFrame(1f / 30f);
        // Press and release in one frame: only the release is forwarded.
        Input.SetKey(KeyCode.Escape, true);
        Input.SetKey(KeyCode.Escape, false);
        PlayerLoop.RunFrame(1f / 30f);
        Assert.Equal("true false false", Lua("return table.concat(calls, ' ')"));
    }

    /// <summary>
    /// These raw libc descriptor calls swap standard output for a file and then swap it back.
    /// </summary>
    [DllImport("libc")] static extern int dup(int fd);
    [DllImport("libc")] static extern int dup2(int fd, int fd2);
    [DllImport("libc")] static extern int close(int fd);

    [Fact]
    public void ShowQuitHintReachesTheNativeLibrary()
    {
        // The native line goes to file descriptor 1, so that is pointed at a file for the call.
        string file = TempDir() + "/stdout.txt";
        // A copy of the current standard output is kept so that it can be put back after the call.
        int saved = dup(1);
        using (FileStream f = File.Create(file))
        {
            // The stream's handle is passed as a descriptor number, and dup2 makes descriptor 1
            // write into that same open file.
            dup2((int)f.SafeFileHandle.DangerousGetHandle(), 1);
            new GameObject("QuitTips").AddComponent<ShowQuitTips>().ShowQuitHint();
            // Standard output is restored while the stream is still open, and the saved copy is
            // then closed so that descriptor is not left open.
            dup2(saved, 1);
            close(saved);
        }
        // The file is read only after the using block has closed it.
        Assert.Contains("showQuitTips: the quit dialog was asked for", File.ReadAllText(file));
    }

    [Fact]
    public void LightGetsAndSetsThroughLua()
    {
        Light light = new GameObject("Light").AddComponent<Light>();
        SetGlobal("l", light, "Light");
        SetGlobal("c", new Color(0.5f, 0.25f, 1f), "Color");
        // Enums are set and read back as numbers, and isnil stays false while the component
        // exists.
        Assert.Equal("2,2.5,2,0.5,false", Lua(@"l.type = LightType.Point l.intensity = 2.5 l.shadows = LightShadows.Soft
            l.shadowStrength = 0.5 l.color = c
            return l.type, l.intensity, l.shadows, l.shadowStrength, l.isnil"));
        Assert.Equal(LightType.Point, light.type);
        Assert.Equal(new Color(0.5f, 0.25f, 1f), light.color);
    }

    [Fact]
    public void LineRendererGetsAndSetsThroughLua()
    {
        LineRenderer line = new GameObject("Line").AddComponent<LineRenderer>();
        SetGlobal("r", line, "LineRenderer");
        SetGlobal("c", Color.red, "Color");
        // SetVertexCount(2) comes before SetPosition(1, ...) so that index 1 exists. The position
        // table is read as a Vector3, and a nil end colour passed to SetColors leaves the end
        // colour clear, as the asserts below show.
        Assert.Equal("false", Lua(@"r.useWorldSpace = false r:SetWidth(1, 2) r:SetColors(c, nil)
            r:SetVertexCount(2) r:SetPosition(1, {x = 1, y = 2, z = 3})
            return r.useWorldSpace"));
        Assert.Equal(new Vector3(1, 2, 3), line.GetPosition(1));
        // SetWidth(1, 2) sets the end width from its second argument.
        Assert.Equal(2f, line.endWidth);
        Assert.Equal(Color.red, line.startColor);
        Assert.Equal(Color.clear, line.endColor);
    }

    [Fact]
    public void ParticleSystemGetsAndSetsThroughLua()
    {
        ParticleSystem ps = new GameObject("Fx").AddComponent<ParticleSystem>();
        SetGlobal("p", ps, "ParticleSystem");
        // maxParticles 2 caps Emit(3), and count == 2 and 3 yields 3 only when the count was
        // capped at 2. Pause makes isPlaying false, and Stop followed by Clear leaves no
        // particles, with IsAlive false.
        Assert.Equal("false,2,true,3,false,true,0,false", Lua(@"p.loop = false p.maxParticles = 2 p:Play() p:Emit(3)
            local playing, count = p.isPlaying, p.particleCount
            p:Pause() local paused = p.isPlaying
            p:Stop() p:Clear()
            return p.loop, p.maxParticles, playing, count == 2 and 3, paused, p.isStopped, p.particleCount, p:IsAlive()"));
        // GetParticles fills the script's table with the live particles.
        ps.SetParticles(new[] { new ParticleSystem.Particle { size = 3 } }, 1);
        SetGlobal("blank", new ParticleSystem.Particle(), "Particle");
        // GetParticles returns 1 and replaces the first table entry, so that entry no longer
        // equals blank.
        Assert.Equal("1,false", Lua("buf = {blank, blank} return p:GetParticles(buf), buf[1] == blank"));
        // The filled entry is read straight from the Lua stack, and the pop of 2 removes both the
        // table and the element.
        LuaDLL.lua_getglobal(L, "buf");
        LuaDLL.lua_rawgeti(L, -1, 1);
        Assert.Equal(3f, ((ParticleSystem.Particle)Funcs.GetObj(L, -1)).size);
        LuaDLL.lua_pop(L, 2);
    }

    [Fact]
    public void MainPostCameraMasksBelongToItsTwoCameras()
    {
        GameObject main = new GameObject("Main Camera");
        Camera cam = main.AddComponent<Camera>();
        MainPostCamera mpc = main.AddComponent<MainPostCamera>();
        mpc.postCam = new GameObject("Post Camera").AddComponent<Camera>();
        Camera other = new GameObject("Other").AddComponent<Camera>();
        SetGlobal("m", mpc, "MainPostCamera");
        SetGlobal("other", other, "Camera");
        SetGlobal("s", Shader.Find("Post"), "Shader");
        // CullMask goes to the camera on the same object, and PostCullMask goes to whichever
        // camera postCam holds at the time.
        Assert.Equal("5,6,true", Lua("m.CullMask = 5 m.PostCullMask = 6 m.postShader = s return m.CullMask, m.PostCullMask, m.postCam ~= nil"));
        Assert.Equal(5, cam.cullingMask);
        Assert.Equal(6, mpc.postCam.cullingMask);
        Assert.Equal("Post", mpc.postShader.name);
        // After postCam is changed, PostCullMask reaches the new camera, and assigning nil clears
        // postShader.
        Lua("m.postCam = other m.PostCullMask = 7 m.postShader = nil");
        Assert.Equal(7, other.cullingMask);
        Assert.Null(mpc.postShader);
    }

    [Fact]
    public void DynamicObjAndLinearMotorReportWhenDestroyed()
    {
        DynamicObj d = new GameObject("Dyn").AddComponent<DynamicObj>();
        LinearMotor m = new GameObject("Motor").AddComponent<LinearMotor>();
        SetGlobal("d", d, "DynamicObj");
        SetGlobal("m", m, "LinearMotor");
        // Their bases (MonoBehaviour, Motor) are bound by no file, so nothing is inherited.
        Assert.Equal("false,false,true,true", Lua("return d.isnil, m.isnil, getmetatable(mtDynamicObj) == nil, getmetatable(mtLinearMotor) == nil"));
        // Destroying the whole object and destroying just the component both make isnil true.
        UnityEngine.Object.Destroy(d.gameObject);
        UnityEngine.Object.Destroy(m);
        Assert.Equal("true,true", Lua("return d.isnil, m.isnil"));
    }
}
