/*
 * The behaviours GameUtil adds to an ECObjectComponent run frame by frame, and the moved object's
 * position, read back through GameUtil.RawGetPosition, is checked after each frame. Each frame is
 * a quarter second, so a speed of 4 moves one unit per frame. The Box helper lays out colliders
 * whose top faces act as the ground that some behaviours follow. The constructor gives every test
 * a host with the component, a callback counter and the P formatter, and Dispose resets the static
 * HUD-text switch that one test turns off.
 */
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>GameUtil object behaviours: moves, turns, jumps and charges run by ECObjectComponent.</summary>
public class GameUtilBehaviourTests : LuaTest
{
    /// <summary>
    /// The object the behaviours are added to, created fresh for every test.
    /// </summary>
    readonly GameObject host;

    public GameUtilBehaviourTests()
    {
        host = new GameObject("HostPlayer");
        SetGlobal("host", host);
        // P formats the first three values to two decimals and rewrites -0.00 as 0.00, so a
        // negative zero compares equal. Only the first result of gsub is stored, so its count is
        // dropped.
        Lua(@"GameUtil.AddECObjectComponent(host) calls = 0 function cb() calls = calls + 1 end
            function P(...) local t = {...} for i = 1, 3 do t[i] = string.format('%.2f', t[i]):gsub('^-0.00', '0.00') end return table.concat(t, ' ') end");
    }

    public override void Dispose()
    {
        // HudTextEnabled is static and outlives the test, so it is set back here before the base
        // cleanup.
        ECObjectComponent.HudTextEnabled = true;
        base.Dispose();
    }

    // A box collider whose top is at top, over x and z in -half..half around (x, z).
    static void Box(float x, float z, float half, float bottom, float top)
    {
        GameObject g = new GameObject("Box");
        // The centre sits halfway between bottom and top and the height is top − bottom, so Box(0,
        // 0, 10, 0, 1) has its top face at y = 1.
        g.transform.position = new Vector3(x, (bottom + top) / 2, z);
        g.AddComponent<BoxCollider>().size = new Vector3(2 * half, top - bottom, 2 * half);
    }

    // Runs a frame of a quarter second, then returns the object's position and the callback count.
    string Frame(string obj = "host")
    {
        PlayerLoop.RunFrame(0.25f);
        return Lua("return P(GameUtil.RawGetPosition(" + obj + ")), calls");
    }

    [Fact]
    public void AddECObjectComponentAddsItOnceAndBehavioursNeedIt()
    {
        SetGlobal("bare", new GameObject("bare"));
        Assert.Equal("true", Lua("return GameUtil.AddECObjectComponent(host) ~= nil"));
        // Adding the component a second time still leaves a single ECObjectComponent on host.
        Assert.Single(host.GetComponents<ECObjectComponent>());
        Assert.Equal("AddMoveBehavior: param 1 has no ECObjectComponent", LuaError("GameUtil.AddMoveBehavior(bare, {}, 1)"));
        Assert.Equal("AddMoveBehavior: param 1 must be gameobject", LuaError("GameUtil.AddMoveBehavior({}, {}, 1)"));
        Assert.Equal("AddMoveBehavior: param 3 must be number", LuaError("GameUtil.AddMoveBehavior(host, {}, 'fast')"));
        Assert.Equal("AddECObjectComponent: param 1 must be gameobject", LuaError("GameUtil.AddECObjectComponent(1)"));
        Lua("GameUtil.AddECObjectComponent(bare)");
        Assert.NotNull(GameObject.Find("bare").GetComponent<ECObjectComponent>());
    }

    [Fact]
    public void MoveGoesToItsDestinationAtItsSpeedOffThePlaneThenCallsBackOnce()
    {
        Box(0, 0, 10, -1, 1);
        // The add returns a number, the id that the other calls take.
        Assert.Equal("number", Lua("return type(GameUtil.AddMoveBehavior(host, {x = 3, y = 0, z = 4}, 10, cb))"));
        // The distance to (3, 0, 4) is 5 and the move covers 10 × 0.25 = 2.5 units per frame, so
        // the first frame reaches the halfway point. The box under the object is ignored and y
        // stays 0. The second frame arrives and calls back once. The third shows no second
        // callback, and the behaviour is gone.
        Assert.Equal("1.50 0.00 2.00,0", Frame());
        Assert.Equal("3.00 0.00 4.00,1", Frame());
        Assert.Equal("3.00 0.00 4.00,1", Frame());
        Assert.Empty(host.GetComponent<ECObjectComponent>().Behaviors);
    }

    [Fact]
    public void HPMoveKeepsToTheSupportPlaneAndTakesNewParams()
    {
        Box(0, 0, 10, 0, 1);
        Box(5, 0, 3, 0, 2);
        host.transform.position = new Vector3(0, 1, 0);
        Lua("id = GameUtil.AddHPMoveBehavior(host, {x = 10, y = 0, z = 0}, 4, cb)");
        // Speed 4 gives one unit per frame along x, while y follows the top of the box underneath.
        // It is 1 on the wide box and 2 once over the raised one at x = 5; the target's y of 0 is
        // not used.
        Assert.Equal("1.00 1.00 0.00,0", Frame());
        for (int i = 0; i < 3; i++) Frame();
        Assert.Equal("5.00 2.00 0.00,0", Frame());
        // The new target and speed 8, which is two units per frame, take the object from z = 0 to
        // 2 and then onto (5, 2, 3), where the callback runs.
        Lua("GameUtil.ChangeHPMoveBehParam(host, id, {x = 5, y = 0, z = 3}, 8)");
        Assert.Equal("5.00 2.00 2.00,0", Frame());
        Assert.Equal("5.00 2.00 3.00,1", Frame());
    }

    [Fact]
    public void TurnTurnsAtItsRateAndRawGettersReadTheTransform()
    {
        Lua("GameUtil.AddTurnBehavior(host, {x = 1, y = 0, z = 0}, 180, cb)");
        PlayerLoop.RunFrame(0.25f);
        // From the starting forward of (0, 0, 1), 180 degrees per second turns 45 degrees in a
        // quarter second, giving 0.71 on x and z. The next frame completes the 90 degrees and
        // calls back.
        Assert.Equal("0.71 0.00 0.71,0", Lua("return P(GameUtil.RawGetForward(host)), calls"));
        PlayerLoop.RunFrame(0.25f);
        Assert.Equal("1.00 0.00 0.00,1", Lua("return P(GameUtil.RawGetForward(host)), calls"));
        Assert.Equal("RawGetPosition: param 1 must be gameobject", LuaError("GameUtil.RawGetPosition({})"));
    }

    [Fact]
    public void JumpArcsToItsTargetAndLands()
    {
        Lua("id = GameUtil.AddJumpBehavior(host, {x = 4, y = 0, z = 0}, 1, 2, cb)");
        // The points fit an arc lasting 1 second and peaking at 2. A quarter of the way in, x = 1
        // and y = 4 × 2 × 0.25 × 0.75 = 1.5; halfway, x = 2 and y = 2.
        Assert.Equal("1.00 1.50 0.00,0", Frame());
        Assert.Equal("2.00 2.00 0.00,0", Frame());
        Lua("GameUtil.ChangeJumpTargetPos(host, id, {x = 8, y = 0, z = 0})");
        // After retargeting, x goes from the jump's start toward the new target by the elapsed
        // fraction. It therefore jumps from 2 to 0.75 × 8 = 6 instead of continuing on from 2. The
        // last frame lands at 8 and calls back.
        Assert.Equal("6.00 1.50 0.00,0", Frame());
        Assert.Equal("8.00 0.00 0.00,1", Frame());

        // The corpse knocked back: a jump with no callback.
        Lua("GameUtil.AddDieFlyEffect(host, {x = 0, y = 0, z = 0}, 0.5, 1)");
        // Going from (8, 0, 0) back to the origin in half a second, x is 4 at the midpoint with a
        // height of 1, and the callback count stays 1.
        Assert.Equal("4.00 1.00 0.00,1", Frame());
        Assert.Equal("0.00 0.00 0.00,1", Frame());
        Assert.Empty(host.GetComponent<ECObjectComponent>().Behaviors);
    }

    [Fact]
    public void ChargeFacesItsWayAndCanBeFoundRetargetedAndRemoved()
    {
        Assert.Equal("true", Lua("id = GameUtil.AddChargeBehavior(host, {x = 0, y = 0, z = -8}, 4, cb) return GameUtil.FindChargeBehavior(host) == id"));
        // Speed 4 moves one unit toward z = −8, and the object faces the way it is going.
        Assert.Equal("0.00 0.00 -1.00,0", Frame());
        Assert.Equal("0.00 0.00 -1.00", Lua("return P(GameUtil.RawGetForward(host))"));
        Lua("GameUtil.ChangeChargeTargetPos(host, {x = 4, y = 0, z = -1})");
        // From (0, 0, −1) the new target lies straight along +x, so the next step is one unit in x
        // and forward turns to (1, 0, 0).
        Assert.Equal("1.00 0.00 -1.00,0", Frame());
        Assert.Equal("1.00 0.00 0.00", Lua("return P(GameUtil.RawGetForward(host))"));
        Assert.Equal("nil", Lua("GameUtil.RemoveChargeBehavior(host) return GameUtil.FindChargeBehavior(host)"));
        // After removal, the frame leaves the position where it was.
        Assert.Equal("1.00 0.00 -1.00,0", Frame());
    }

    [Fact]
    public void JoystickFollowsTheAxesOnThePlaneUntilRemoved()
    {
        Box(0, 0, 10, 0, 1);
        Input.SetAxis("Horizontal", 1);
        Input.SetAxis("Vertical", -0.5f);
        Lua("id = GameUtil.AddHPJoystickMoveBehavior(host, 4)");
        // The axes are used as given, not normalised: 4 × 0.25 × 1 = 1 in x and 4 × 0.25 × −0.5 =
        // −0.5 in z, with y set to the box top.
        Assert.Equal("1.00 1.00 -0.50,0", Frame());
        Lua("GameUtil.RemoveBehavior(host, id)");
        Assert.Equal("1.00 1.00 -0.50,0", Frame());
    }

    [Fact]
    public void ArcGoesRoundItsCentreAtItsSpeed()
    {
        host.transform.position = new Vector3(2, 0, 0);
        Lua("id = GameUtil.AddHPArcMoveBehavior(host, {x = 0, y = 0, z = 0}, 360)");
        // At 360 degrees per second a quarter second is 90 degrees, taking (2, 0, 0) to (0, 0, −2)
        // at radius 2. At −180 the next frame goes back 45 degrees, to 2 × cos 45 ≈ 1.41 on x and
        // −1.41 on z.
        Assert.Equal("0.00 0.00 -2.00,0", Frame());
        Lua("GameUtil.ChangeHPArcMoveSpeed(host, id, -180)");
        Assert.Equal("1.41 0.00 -1.41,0", Frame());
    }

    [Fact]
    public void AutoMoveGoesThroughItsPointsOnThePlane()
    {
        Box(0, 0, 10, 0, 1);
        Lua("GameUtil.AddHPAutoMoveBehavior(host, {{x = 2, y = 0, z = 0}, {x = 2, y = 0, z = 2}, {x = 0, y = 0, z = 2}}, 12, cb)");
        // The path is three legs of 2 each, 6 in all. At 12 per second each frame covers 3, so the
        // first frame stops one unit along the second leg. The second frame reaches the last point
        // and calls back once, and y follows the box top at 1.
        Assert.Equal("2.00 1.00 1.00,0", Frame());
        Assert.Equal("0.00 1.00 2.00,1", Frame());
        Assert.Equal("0.00 1.00 2.00,1", Frame());
    }

    [Fact]
    public void TransObjectIsWhatBehavioursAndServerPositionsMove()
    {
        GameObject mount = new GameObject("mount");
        SetGlobal("mount", mount);
        Lua("GameUtil.ChangeTransObject(host, mount) GameUtil.NotifyObjectPos(host, {x = 5, y = 0, z = 0})");
        // With mount as the trans object, the server position goes to mount and host stays at the
        // origin.
        Assert.Equal(new Vector3(5, 0, 0), mount.transform.position);
        Lua("GameUtil.AddMoveBehavior(host, {x = 5, y = 0, z = 4}, 16)");
        // 16 × 0.25 = 4 covers the whole move in one frame, and since no callback was given, calls
        // stays 0.
        Assert.Equal("5.00 0.00 4.00,0", Frame("mount"));
        Assert.Equal(Vector3.zero, host.transform.position);
        Lua("GameUtil.ChangeTransObject(host, host) GameUtil.NotifyObjectPos(host, {x = 0, y = 3, z = 0})");
        // Switching back to host makes the next position notice move host itself.
        Assert.Equal("0.00 3.00 0.00,0", Frame());
    }

    [Fact]
    public void SkyBoxSitsOnTheMainCameraUntilRemoved()
    {
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.transform.position = new Vector3(1, 2, 3);
        Lua("id = GameUtil.AddSkyBoxBehavior(host)");
        // The sky box follows the object tagged MainCamera each frame, and stops following it once
        // removed.
        Assert.Equal("1.00 2.00 3.00,0", Frame());
        cam.transform.position = new Vector3(4, 5, 6);
        Assert.Equal("4.00 5.00 6.00,0", Frame());
        Lua("GameUtil.RemoveBehavior(host, id)");
        cam.transform.position = Vector3.zero;
        Assert.Equal("4.00 5.00 6.00,0", Frame());
    }

    [Fact]
    public void HudTextSwitchAndHostResetDropsBehaviours()
    {
        Lua("GameUtil.EnableHudText(false) GameUtil.SetHudText(host, 'x', 'hud', 0, 20, {}, 1, true)");
        // With HUD text off, SetHudText creates no UILabel under host; once it is turned on, it
        // does.
        Assert.Null(host.GetComponentInChildren<UILabel>());
        Lua("GameUtil.EnableHudText(true) GameUtil.SetHudText(host, 'x', 'hud', 0, 20, {}, 1, true)");
        Assert.NotNull(host.GetComponentInChildren<UILabel>());
        Assert.Equal("EnableHudText: param 1 must be boolean", LuaError("GameUtil.EnableHudText(1)"));

        Lua("GameUtil.AddMoveBehavior(host, {x = 0, y = 0, z = 0}, 1, cb) GameUtil.RestHostComponentInfo()");
        // RestHostComponentInfo drops the behaviour just added before any frame runs, so the frame
        // neither moves host nor calls back.
        Assert.Empty(host.GetComponent<ECObjectComponent>().Behaviors);
        Assert.Equal("0.00 0.00 0.00,0", Frame());
    }
}
