/*
 * Builds a small scene of box colliders, a floor and a wall, and checks the GameUtil height, jump
 * and passage queries against it through Lua, along with regions and the active terrain's pixel
 * error. Dispose restores the support plane raycast mask and clears the regions, so each test
 * starts from the defaults.
 */
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>GameUtil support plane (raycasts against box colliders), regions and terrain detail.</summary>
public class GameUtilTerrainTests : LuaTest
{
    public GameUtilTerrainTests()
    {
        // A floor with its top at 1 over -10..10; a wall at x 5..6 up to 10.
        floor = Box(new Vector3(0, 0.5f, 0), new Vector3(20, 1, 20));
        Box(new Vector3(5.5f, 5, 0), new Vector3(1, 10, 20));
    }

    readonly GameObject floor;

    public override void Dispose()
    {
        SupportPlane.Mask = Physics.DefaultRaycastLayers;
        RegionMan.Clear();
        base.Dispose();
    }

    static GameObject Box(Vector3 center, Vector3 size)
    {
        GameObject g = new GameObject("Box");
        g.transform.position = center;
        g.AddComponent<BoxCollider>().size = size;
        return g;
    }

    [Fact]
    public void SupportHeightIsTheTopOfTheBoxUnderAndNilOverNothing()
    {
        // At x 5.5 the wall's top at 10 is hit before the floor; x 20 is past both boxes.
        Assert.Equal("1,10,nil", Lua("return GameUtil.GetSupportPlaneHeight(0, 0), GameUtil.GetSupportPlaneHeight(5.5, 0), GameUtil.GetSupportPlaneHeight(20, 0)"));
        Assert.Equal(Physics.DefaultRaycastLayers.ToString(), Lua("return GameUtil.GetSupportPlaneRaycastMask()"));
        floor.layer = 8;
        // -257 has every layer bit set except bit 8 (value 256), so the floor, now on layer 8, is
        // no longer hit and the height is nil.
        Assert.Equal("-257,nil", Lua("GameUtil.SetSupportPlaneRaycastMask(-257) return GameUtil.GetSupportPlaneRaycastMask(), GameUtil.GetSupportPlaneHeight(0, 0)"));
        Assert.Equal("GetSupportPlaneHeight: param 2 must be number", LuaError("GameUtil.GetSupportPlaneHeight(0)"));
    }

    [Fact]
    public void PreciseHeightsTakeTheFloorUnderNotTheRoofAbove()
    {
        // A box spanning y 5..6 and x -7..-3 hangs over the floor at x -5.
        Box(new Vector3(-5, 5.5f, 0), new Vector3(4, 1, 4));
        // The plain query gives the highest top, 6. The precise query from y 1 finds the floor
        // below the box, and from y 6 it finds the box top.
        Assert.Equal("6,1,6,nil", Lua(@"return GameUtil.GetSupportPlaneHeight(-5, 0), GameUtil.GetPreciseSupportHeiByPos({x = -5, y = 1, z = 0}),
            GameUtil.GetPreciseSupportHeiByPos({x = -5, y = 6, z = 0}), GameUtil.GetPreciseSupportHeiByPos({x = 20, y = 1, z = 0})"));
        // The destination height follows the current position's level: from the floor it is the
        // floor (1), and from the box top's level it is the box top (6).
        Assert.Equal("1,6", Lua(@"return GameUtil.GetDestPosHeightFromCurPos({x = 0, y = 1, z = 0}, {x = -5, y = 6, z = 0}),
            GameUtil.GetDestPosHeightFromCurPos({x = -2, y = 6, z = 0}, {x = -5, y = 1, z = 0})"));
    }

    [Fact]
    public void JumpEndsShortOfTheWallOnTheGround()
    {
        // Only the horizontal part of the direction counts: the jump moves 3 along x and lands on
        // the floor at 1.
        Assert.Equal("3,1,0", Lua("return GameUtil.GetDestJumpPos({x = 0, y = 1.5, z = 0}, {x = 2, y = 5, z = 0}, 3)"));
        // A jump of 10 along x stops at the wall's face at x 5.
        Assert.Equal("5,1,0", Lua("return GameUtil.GetDestJumpPos({x = 0, y = 1, z = 0}, {x = 1, y = 0, z = 0}, 10)"));
        // Past the floor's edge at z -10 there is nothing to land on, so y stays at 1.5.
        Assert.Equal("0,1.5,-20", Lua("return GameUtil.GetDestJumpPos({x = 0, y = 1.5, z = 0}, {x = 0, y = 0, z = -1}, 20)"));
    }

    [Fact]
    public void PointsAreAvailableWhenClearAndOnTheGround()
    {
        // Moving 3 along x is clear, moving to x 8 crosses the wall, and z -15 leaves the floor.
        Assert.Equal("true,false,false", Lua(@"local a = {x = 0, y = 1, z = 0}
            return GameUtil.CheckLinePointAvailable(a, {x = 3, y = 1, z = 0}), GameUtil.CheckLinePointAvailable(a, {x = 8, y = 1, z = 0}),
                GameUtil.CheckLinePointAvailable(a, {x = 0, y = 1, z = -15})"));
        Assert.Equal("true,false,false", Lua(@"local from = {x = 3, y = 1, z = 0}
            return GameUtil.CheckArcPointAvailable({x = 0, y = 1, z = 0}, from, 90), GameUtil.CheckArcPointAvailable({x = 6, y = 1, z = 0}, from, 180),
                GameUtil.CheckArcPointAvailable({x = -9, y = 1, z = 0}, {x = -9, y = 1, z = -5}, 90)"));
    }

    [Fact]
    public void RegionIsFoundByAPointInsideItOnly()
    {
        // Corners can come in either order. (1, 1) lies in both regions and gives 1, and (-5, 5)
        // lies in neither.
        Assert.Equal("1,2,nil,nil", Lua(@"GameUtil.AddRegion(1, 2, 2, -2, -2) GameUtil.AddRegion(2, 0, 0, 10, 10)
            local function at(x, z) return GameUtil.GetSpecialRegion({x = x, y = 0, z = z}) end
            local r = {at(1, 1), at(5, 5), at(-5, 5)}
            GameUtil.ClearRegions() r[4] = at(1, 1) return r[1], r[2], r[3], r[4]"));
        Assert.Equal("AddRegion: param 5 must be number", LuaError("GameUtil.AddRegion(1, 0, 0, 1)"));
    }

    [Fact]
    public void TerrainPixelErrorGoesToTheActiveTerrain()
    {
        // With no terrain the call does nothing and raises no error; once a Terrain exists, it
        // receives the value.
        Lua("GameUtil.SetTerrainPixelError(20)");
        Terrain t = new GameObject("Terrain").AddComponent<Terrain>();
        Lua("GameUtil.SetTerrainPixelError(20)");
        Assert.Equal(20f, t.heightmapPixelError);
    }
}
