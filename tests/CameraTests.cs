/*
 * Drives the game camera through the Lua MainCamera table and checks where the Unity camera ends
 * up and what the camera controller reports. The constructor builds a fresh HostPlayer object and
 * a Main Camera carrying Camera and MainCamera components for each test. Lua calls set the
 * parameters and Frames advances the player loop at 30 frames a second. Near, Dir and Param turn
 * the outcome into positions, directions and a distance/yaw/pitch/roll string. Tests that go past
 * Lua read the controller from MainCamera's private static s_camCtrl field by reflection, and one
 * test builds its own CECGameCamCtrl.
 */
using System.Globalization;
using System.Reflection;
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>The game camera: MainCamera from Lua, placing the camera the controller computes, and the controller's rules.</summary>
public class CameraTests : LuaTest
{
    /// <summary>
    /// Named HostPlayer so that MainCamera can find it by name again once Lua clears the host, as
    /// the look-at test relies on.
    /// </summary>
    readonly GameObject host;
    readonly Transform cam;
    // The look-at height at 5 m and 8 m out of 1..10 m for the default 1.8 m host: 1.53 + 0.81 * (d - 1) / 9.
    const float Hei5 = 1.89f, Hei8 = 2.16f;

    public CameraTests()
    {
        host = new GameObject("HostPlayer");
        GameObject go = new GameObject("Main Camera");
        go.AddComponent<Camera>();
        go.AddComponent<MainCamera>();
        cam = go.transform;
    }

    /// <summary>
    /// The controller sits in a private static field, so reflection is the only way to reach it;
    /// being static, it is shared by every MainCamera rather than owned by this test's component.
    /// </summary>
    static CECGameCamCtrl Ctrl
    {
        get { return (CECGameCamCtrl)typeof(MainCamera).GetField("s_camCtrl", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
    }

    /// <summary>
    /// Each frame lasts 1/30 s, so 30 frames are one second of simulated time; speed checks rely on
    /// this, e.g. 2 m/s over 30 frames moves 2 m.
    /// </summary>
    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) PlayerLoop.RunFrame(1f / 30f);
    }

    /// <summary>Distance, yaw, pitch and roll from Lua, two decimals each.</summary>
    string Param()
    {
        return Lua("local d, y, p, r = MainCamera.GetCameraParam() return string.format('%.2f %.2f %.2f %.2f', d, y, p, r)");
    }

    static void Near(Vector3 want, Vector3 got)
    {
        Assert.True((want - got).magnitude < 0.01f, string.Format(CultureInfo.InvariantCulture, "want {0} {1} {2}, got {3} {4} {5}", want.x, want.y, want.z, got.x, got.y, got.z));
    }

    /// <summary>
    /// Negating pitch maps the camera's convention (negative looks down) onto Unity's Euler x
    /// (positive tips down); e.g. Dir(0, -25) is (0, -sin 25, cos 25) ≈ (0, -0.42, 0.91).
    /// </summary>
    static Vector3 Dir(float yaw, float pitch)
    {
        return Quaternion.Euler(-pitch, yaw, 0) * Vector3.forward;
    }

    [Fact]
    public void CameraFollowsTheHostFromBehindAndAbove()
    {
        Lua("MainCamera.SetCameraParam(8, 0, -25)");
        Frames(30);
        Vector3 dir = Dir(0, -25);
        // The camera sits 8 m back along the view direction from the look-at point, which is the
        // host at the origin raised to Hei8.
        Near(new Vector3(0, Hei8, 0) - 8 * dir, cam.position);
        Near(dir, cam.forward);
        // Up is the view direction turned a further 90 degrees, pitch -25 + 90 = 65, so the roll
        // is zero.
        Near(Dir(0, 65), cam.up);
        // Worked values: y = 2.16 + 8 * sin 25 ≈ 5.54 and z = -8 * cos 25 ≈ -7.25.
        Assert.True(cam.position.y > 5 && cam.position.z < -7);
        // 3 m is more than 6.18 follow steps (7.5 m/s for the run speed 5): the look-at closes a sixth of the gap.
        host.transform.position = new Vector3(0, 0, 3);
        Frames(1);
        // One frame moves the look-at a sixth of 3 m, i.e. 0.5 m, so z = -7.25 + 0.5 = -6.75.
        Assert.Equal(-8 * dir.z + 0.5f, cam.position.z, 3);
        Frames(30);
        Near(new Vector3(0, Hei8, 3) - 8 * dir, cam.position);
        // At run speed 20 (30 m/s) the same 3 m is within 6.18 steps and taken in one frame.
        Lua("MainCamera.hostrunspeed = 20");
        host.transform.position = new Vector3(0, 0, 6);
        Frames(1);
        Near(new Vector3(0, Hei8, 6) - 8 * dir, cam.position);
    }

    [Fact]
    public void SetCameraParamTurnsAtOnceAndGetCameraParamReadsItBackInRange()
    {
        // SetCameraParam takes effect before any frame runs; the four values GetCameraParam
        // returns come back joined by commas.
        Assert.Equal("6,90,-30,0", Lua("MainCamera.SetCameraParam(6, 90, -30) return MainCamera.GetCameraParam()"));
        Frames(30);
        Near(Dir(90, -30), cam.forward);
        // The look-at height at 6 m is 1.53 + 0.81 * 5 / 9 = 1.98.
        Near(new Vector3(0, 1.53f + 0.81f * 5 / 9, 0) - 6 * Dir(90, -30), cam.position);
        // The distance 20 is clamped to the new 2..5 m range, giving 5, and a yaw of 370 wraps to
        // 10.
        Assert.Equal("5,10,-30,0", Lua("MainCamera.SetMinMaxDist(2, 5) MainCamera.SetCameraParam(20, 370, -30) return MainCamera.GetCameraParam()"));
        // Equal limits fix the distance, and the look-at height is the near one.
        Lua("MainCamera.SetMinMaxDist(4, 4) MainCamera.SetCameraParam(4, 0, 0)");
        Frames(30);
        // At pitch 0 the camera is level with the look-at, 4 m straight behind it.
        Near(new Vector3(0, 1.53f, -4), cam.position);
    }

    [Fact]
    public void ControlledCameraHostAndLookAtObjectComeFromLua()
    {
        GameObject other = new GameObject("Other");
        other.transform.position = new Vector3(10, 0, 0);
        Camera cam2 = new GameObject("Cam2").AddComponent<Camera>();
        SetGlobal("other", other, "GameObject");
        SetGlobal("cam2", cam2, "Camera");
        // Target height 2 at 5 m: 1.7 + 0.9 * 4 / 9 = 2.1.
        Lua("MainCamera.SetCameraParam(5, 0, 0) MainCamera.targethei = 2 MainCamera.s_controledCamera = cam2 MainCamera.ChangeLookAtGo(other)");
        Frames(30);
        // cam2 follows other at x = 10, while the main camera is left unmoved at the origin.
        Near(new Vector3(10, 2.1f, -5), cam2.transform.position);
        Near(Vector3.zero, cam.position);
        // A new host drops the look-at object; none at all finds HostPlayer again by name.
        Lua("MainCamera.s_controledCamera = nil MainCamera.host = nil");
        Frames(30);
        Near(new Vector3(0, 2.1f, -5), cam.position);
        Lua("MainCamera.ChangeHostBind(other)");
        Frames(30);
        // The height stays 2.1 because targethei is still 2 and the distance is still 5 m.
        Near(new Vector3(10, 2.1f, -5), cam.position);
    }

    [Fact]
    public void LoginCameraWithoutHostStaysWhereLuaPutsIt()
    {
        Lua("MainCamera.isLoginCam = true MainCamera.host = nil MainCamera.SetParamByPosAndDir({x=0, y=5, z=-10}, {x=1, y=-1, z=0}, {x=4, y=1, z=-10})");
        Frames(3);
        // The distance runs from the position to the third point, sqrt(4² + 4²) ≈ 5.66, and the
        // direction (1, -1, 0) gives yaw 90 and pitch -45.
        Assert.Equal("5.66 90.00 -45.00 0.00", Param());
        Near(new Vector3(0, 5, -10), cam.position);
        Near(Dir(90, -45), cam.forward);
    }

    [Fact]
    public void TerrainBoxBetweenHostAndCameraPullsItIn()
    {
        Lua("MainCamera.SetCameraParam(8, 0, -25)");
        GameObject wall = new GameObject("Wall");
        wall.transform.position = new Vector3(0, 0, -4);
        wall.AddComponent<BoxCollider>().size = new Vector3(4, 20, 0.5f);
        Frames(30);
        // On the Default layer the box does not block the view, so the camera keeps its full 8 m
        // offset, z ≈ -7.25.
        Assert.Equal(-8 * Dir(0, -25).z, cam.position.z, 3);
        wall.layer = LayerMask.NameToLayer("Terrain");
        Frames(1);
        // Once on the Terrain layer, the box spans z -4.25..-3.75 between the host and the camera,
        // so the camera is pulled in to the host's side of its near face.
        Assert.InRange(cam.position.z, -3.75f, 0f);
    }

    [Fact]
    public void YawWrapsAndTurnsTheShortWay()
    {
        // The follow camera's yaw goal is the host's heading, 10 degrees here.
        host.transform.rotation = Quaternion.Euler(0, 10, 0);
        // 10 - 30 = -20 wraps to 340.
        Lua("MainCamera.SetCameraParam(5, 10, 0) MainCamera.ChangeYawDeg(-30, false, 0)");
        Assert.Equal("5.00 340.00 0.00 0.00", Param());
        // The smooth turn moves 1 degree in one 1/30 s frame, i.e. 30 degrees a second, and goes
        // up through 360 to 10 rather than back down 330 degrees.
        Lua("MainCamera.ChangeYawDeg(30, true, 30)");
        Frames(1);
        Assert.Equal("5.00 341.00 0.00 0.00", Param());
        Frames(30);
        Assert.Equal("5.00 10.00 0.00 0.00", Param());
    }

    [Fact]
    public void PitchStaysInTheSetRange()
    {
        // -90 is clamped to the default lower limit -65; with limits -40..30, -60 gives -40, and
        // -40 + 100 = 60 is clamped to 30.
        Assert.Equal("-65,-40,30", Lua(@"local p = {}
            MainCamera.SetCameraParam(5, 0, -90) p[1] = select(3, MainCamera.GetCameraParam())
            MainCamera.minpitch = -40 MainCamera.maxpitch = 30
            MainCamera.SetCameraParam(5, 0, -60) p[2] = select(3, MainCamera.GetCameraParam())
            MainCamera.ChangePitchDeg(100, false, 0) p[3] = select(3, MainCamera.GetCameraParam())
            return unpack(p)"));
    }

    [Fact]
    public void QuickRecoverTurnsYawAndPitchTogether()
    {
        // Goal: 8 m, the host's heading 90, the follow pitch for 8 m (-25 * 7 / 9); in 0.2 s by default.
        host.transform.rotation = Quaternion.Euler(0, 90, 0);
        Lua("MainCamera.SetCameraParam(8, 0, 0) MainCamera.resetcamera(false)");
        Frames(3);
        // 0.2 s is 6 frames; after 3 frames both angles are halfway: yaw 45 of 90, and pitch -9.72
        // of -19.44.
        Assert.Equal("8.00 45.00 -9.72 0.00", Param());
        Frames(3);
        Assert.Equal("8.00 90.00 -19.44 0.00", Param());
        // The yaw speed comes from the raw difference: 350 to 10 gives 1700 degrees a second, one frame.
        host.transform.rotation = Quaternion.Euler(0, 10, 0);
        Lua("MainCamera.SetCameraParam(8, 350, -19.444445) MainCamera.resetcamera(false)");
        Frames(1);
        Assert.Equal("8.00 10.00 -19.44 0.00", Param());
        // With true the reset lands on the same goal at once, undoing the 4 m, yaw 200 and pitch 0
        // just set.
        Lua("MainCamera.SetCameraParam(4, 200, 0) MainCamera.resetcamera(true)");
        Assert.Equal("8.00 10.00 -19.44 0.00", Param());
    }

    [Fact]
    public void ChangeDestDistStaysInRangeAndGlidesTowardAFarDestinationBehind()
    {
        Lua("MainCamera.SetCameraParam(5, 0, 0) MainCamera.ChangeDestDist(0.1)");
        Frames(60);
        // The 0.1 is taken as a share of the 1..10 m range: 5 + 0.1 * 9 = 5.9.
        Assert.Equal("5.90 0.00 0.00 0.00", Param());
        Lua("MainCamera.ChangeDestDist(1)");
        Frames(60);
        // 5.9 + 9 is clamped at the 10 m limit.
        Assert.Equal("10.00 0.00 0.00 0.00", Param());
        Lua("MainCamera.EnableChangeDist(false) MainCamera.ChangeDestDist(-1)");
        Frames(60);
        // With distance changes disabled, the -1 leaves the distance at 10.
        Assert.Equal("10.00 0.00 0.00 0.00", Param());

        CECGameCamCtrl c = new CECGameCamCtrl();
        c.SetPosAndEulerAngle(Vector3.zero, Vector3.zero, new Vector3(0, 0, 5));
        c.SetDestPos(new Vector3(0, 0, 20), 6, true);
        // The destination lies ahead of the view at 20 m, so the call is refused.
        Assert.False(c.ChangeDestDist(0.1f));
        // Behind the view: 0.9 m toward it at 6 m/s, of which 0.05 s at once.
        c.SetDestPos(new Vector3(0, 0, -10), 6, true);
        Assert.True(c.ChangeDestDist(0.1f));
        Assert.Equal(-0.3f, c.RealPos.z, 3);
    }

    [Fact]
    public void SetDestPosGlidesAtTheGivenSpeed()
    {
        Lua("MainCamera.SetCameraParam(5, 0, 0)");
        Frames(30);
        string y = cam.position.y.ToString("R", CultureInfo.InvariantCulture);
        // y is passed in round-trip form so the destination is exactly level with the camera and
        // only z differs.
        Assert.Equal("true", Lua("return MainCamera.SetDestPos({x=0, y=" + y + ", z=-9}, 2, false)"));
        Frames(30);
        // At 2 m/s one second moves the camera from -5 to -7, and a second one reaches -9.
        Assert.Equal(-7f, cam.position.z, 2);
        Frames(30);
        Assert.Equal(-9f, cam.position.z, 2);
        Assert.Equal("9.00 0.00 0.00 0.00", Param());
    }

    [Fact]
    public void LookAtBoneGlidesOrJumpsAndStopKeepsTheCameraWhereItIs()
    {
        GameObject spine = new GameObject("Bip01"), head = new GameObject("Bip01 Head");
        spine.transform.SetParent(host.transform);
        head.transform.SetParent(spine.transform);
        head.transform.localPosition = new Vector3(0, 1.6f, 0);
        Lua("MainCamera.SetCameraParam(5, 0, 0)");
        Frames(30);
        // Smooth: the distance stays, then the camera glides toward 3 m in front of the bone at 6 m/s.
        Assert.Equal("5.00 0.00 0.00 0.00", Lua("MainCamera.LookAtBone(MainCamera.host, 'Bip01 Head', 3, 0, 0, true, false)") + Param());
        Frames(1);
        // 6 m/s over one 1/30 s frame is 0.2 m: 5 - 0.2 = 4.8.
        Assert.Equal("4.80 0.00 0.00 0.00", Param());
        // At pitch 0 the camera is level with the head bone, 1.6 m up.
        Assert.Equal(1.6f, cam.position.y, 3);
        // At once: the distance is 3 m straight away.
        Assert.Equal("3.00 0.00 0.00 0.00", Lua("MainCamera.LookAtBone(MainCamera.host, 'Bip01 Head', 3, 0, 0, false, false)") + Param());
        Frames(1);
        Vector3 p = Ctrl.RealPos;
        Lua("MainCamera.StopLookAtBone()");
        // Stopping leaves the camera in place and puts the look-at point straight ahead of it,
        // along +z at yaw 0, at the current distance.
        Near(p, Ctrl.RealPos);
        Near(p + Ctrl.GetCurDist() * Vector3.forward, Ctrl.CamLookAt);
        // The look-at therefore ends at z = 0, and the distance equals -p.z.
        Assert.Equal(-p.z, Ctrl.GetCurDist(), 3);
    }

    [Fact]
    public void HomeModePanIsRefusedPastTheMapEdge()
    {
        // One pixel of drag counts as 5/dpi m, so a distance divided by pixel is the drag in
        // pixels that pans it.
        float pixel = 5f / Screen.dpi;
        // A 20 m map puts the edge at x = 10.
        AutoMove.exp_SetMovableMapSize(20, 20);
        Lua("MainCamera.SetCameraParam(5, 0, 0)");
        Frames(1);
        // A drag to the left moves the scene right; in home mode not past x = 10.
        Lua("MainCamera.eHomeCam = 1");
        // A 12.5 m pan would cross x = 10, so it is refused outright rather than clipped to the
        // edge.
        Ctrl.OnGestureMove(GESTURE_STATE.CHANGE, -12.5f / pixel, 0);
        Near(Vector3.zero, Ctrl.vOffsetPos);
        Ctrl.OnGestureMove(GESTURE_STATE.CHANGE, -5f / pixel, 0);
        Near(new Vector3(5, 0, 0), Ctrl.vOffsetPos);
        Frames(1);
        Assert.Equal(5f, cam.position.x, 3);
        // A further 6 m would reach x = 11, past the edge, so it is refused as well.
        Ctrl.OnGestureMove(GESTURE_STATE.CHANGE, -6f / pixel, 0);
        Near(new Vector3(5, 0, 0), Ctrl.vOffsetPos);
        Lua("MainCamera.eHomeCam = 0");
        Ctrl.OnGestureMove(GESTURE_STATE.CHANGE, -6f / pixel, 0);
        // Outside home mode the same pan is accepted, giving 5 + 6 = 11.
        Near(new Vector3(11, 0, 0), Ctrl.vOffsetPos);
        Lua("MainCamera.ResetOffset()");
        Frames(1);
        // ResetOffset drops the pan, so the camera returns to x = 0.
        Assert.Equal(0f, cam.position.x, 3);
    }
}
