/*
 * Game-side components are driven from Lua: the FxCacheMan pool that hands out, takes back and
 * caps effects, PropertyBinding copying between two ECUIInput values, and the skill data classes.
 * Most tests put a whole scenario in one Lua chunk and compare the comma-joined return values. The
 * statement order inside each chunk therefore sets the pool's state at each step. The constructor
 * registers the prefab paths the pool loads.
 */
using System.Collections.Generic;
using EC;
using ECSenSima;
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>The effects pool, the property binding, the input field and the skill data, through Lua.</summary>
public class GameBindingTests : LuaTest
{
    /// <summary>
    /// Each test gets these four prefab paths before any request is made.
    /// </summary>
    public GameBindingTests() { PrefabAssets("Fx/hit", "Fx/a", "Fx/b", "Fx/r"); }

    [Fact]
    public void FxRequestPlayGiveBackAndLodIndex()
    {
        // again is the effect that was just given back, so it keeps id 7. While it is still out
        // and maxFxCount is 1, the next request gives nil. LodIndex runs the other way from
        // lodLevel: level 0 gives 2 and level 2 gives 0.
        Assert.Equal("true,false,true,nil,2,0", Lua(@"local p = FxCacheMan.Instance
            local fx = p:RequestFx('Fx/hit', 0)
            fx.id = 7 fx:Play(2)
            local playing = fx:IsPlaying()
            fx:Stop()
            local stopped = fx:IsPlaying()
            p:GiveBack(fx)
            local again = p:RequestFx('Fx/hit', 0)
            p.maxFxCount = 1
            local second = p:RequestFx('Fx/hit', 0)
            FxCacheMan.lodLevel = 0
            local low = FxCacheMan.LodIndex
            FxCacheMan.lodLevel = 2
            return playing, stopped, again.id == 7, second, low, FxCacheMan.LodIndex"));
    }

    [Fact]
    public void FxPlayEndsByItselfAfterItsDuration()
    {
        Lua("fx = FxCacheMan.Instance:RequestFx('Fx/hit', 0) fx:Play2(2, true)");
        // Three half-second frames reach 1.5 s, short of the duration of 2, so the effect still
        // plays. The fourth frame reaches 2 s and the effect stops with no Stop call.
        for (int i = 0; i < 3; i++) PlayerLoop.RunFrame(0.5f);
        Assert.Equal("true", Lua("return fx:IsPlaying()"));
        PlayerLoop.RunFrame(0.5f);
        Assert.Equal("false,2", Lua("return fx:IsPlaying(), fx.Duration"));
    }

    [Fact]
    public void FxPoolReusesByPathDestroysPastMaxUnusedAndHides()
    {
        ((GameObject)Resources.Load("Fx/r")).AddComponent<LineRenderer>();
        // With maxUnusedFxCount at 1, a is kept when given back and b, being past the cap, is
        // destroyed. Requests are matched by path: Fx/b gets a fresh effect with id 0, the first
        // Fx/a request gets a back with id 1, and the next Fx/a request is fresh again. RemoveFx
        // destroys an effect instead of pooling it.
        Assert.Equal("0,1,0,true,true", Lua(@"local p = FxCacheMan.Instance
            p.maxUnusedFxCount = 1
            local a, b = p:RequestFx('Fx/a', 0), p:RequestFx('Fx/a', 0)
            a.id, b.id = 1, 2
            p:GiveBack(a) p:GiveBack(b)
            local other, a2, new = p:RequestFx('Fx/b', 0), p:RequestFx('Fx/a', 0), p:RequestFx('Fx/a', 0)
            local ids = other.id .. ',' .. a2.id .. ',' .. new.id
            p:RemoveFx(a2)
            p:RequestFx('Fx/r', 0)
            p.RenderHide = true
            return ids, b.isnil, a2.isnil"));
        LineRenderer r = GameObject.Find("r(Clone)").GetComponent<LineRenderer>();
        // RenderHide true disabled the clone's renderer, and false enables it again.
        Assert.False(r.enabled);
        Lua("FxCacheMan.Instance.RenderHide = false");
        Assert.True(r.enabled);
    }

    [Fact]
    public void FxCapsOnCountAndLodCost()
    {
        // At lodLevel 1, one cost-3 effect fits and a second gives nil, with the count at 1. At
        // lodLevel 2 a cost-3 request is allowed again, but with a, high and b out, maxFxCount 3
        // refuses a fourth. Back at level 1, giving a back drops the count to 0, so a cost-3
        // request succeeds. Removing b then frees room for the last request.
        Assert.Equal("true,1,true,0,true,true,true", Lua(@"local p = FxCacheMan.Instance
            p.maxFxCount = 3
            FxCacheMan.lodLevel, FxCacheMan.HighLodLevel, FxCacheMan.MidLodLevel = 1, 2, 1
            FxCacheMan.SetMaxLodCostLevelCount(3, 1, 1)
            local a = p:RequestFx('Fx/a', 3)
            local capped = p:RequestFx('Fx/a', 3) == nil
            local cur = FxCacheMan.GetCurLodCostLevelCount(3, 1)
            FxCacheMan.lodLevel = 2
            local high = p:RequestFx('Fx/a', 3)
            local b = p:RequestFx('Fx/a', 0)
            local full = p:RequestFx('Fx/a', 0) == nil
            FxCacheMan.lodLevel = 1
            p:GiveBack(a)
            local cur2 = FxCacheMan.GetCurLodCostLevelCount(3, 1)
            local again = p:RequestFx('Fx/a', 3) ~= nil
            p:RemoveFx(b)
            return capped, cur, full, cur2, again, high ~= nil, p:RequestFx('Fx/a', 0) ~= nil"));
    }

    [Fact]
    public void PropertyBindingCopiesByDirectionAndAtItsTime()
    {
        GameObject go = new GameObject("ui");
        ECUIInput src = go.AddComponent<ECUIInput>(), dst = go.AddComponent<ECUIInput>();
        PropertyBinding binding = go.AddComponent<PropertyBinding>();
        binding.source = new PropertyReference(src, "value");
        binding.target = new PropertyReference(dst, "value");
        SetGlobal("src", src, "ECUIInput");
        SetGlobal("dst", dst, "ECUIInput");
        SetGlobal("binding", binding, "PropertyBinding");
        // Direction 0 copies source to target and 1 copies target to source. Direction 2 copies
        // whichever side changed: 'c' goes to dst, then 'd' goes back to src.
        Assert.Equal("a,b,c,d,2", Lua(@"src.value = 'a' binding.direction = 0 binding:UpdateTarget() local s2t = dst.value
            dst.value = 'b' binding.direction = 1 binding:UpdateTarget() local t2s = src.value
            binding.direction = 2 src.value = 'c' binding:UpdateTarget() local bi1 = dst.value
            dst.value = 'd' binding:UpdateTarget()
            return s2t, t2s, bi1, src.value, binding.direction"));
        // Here the copy is left to the frames. With update 0, dst takes 'start' and does not
        // follow the later change; after update = 1, the next frame copies 'later'.
        Lua("binding.direction = 0 binding.update = 0 src.value = 'start'");
        PlayerLoop.RunFrame(0.1f);
        Lua("src.value = 'later'");
        PlayerLoop.RunFrame(0.1f);
        Assert.Equal("start", dst.value);
        Lua("binding.update = 1");
        PlayerLoop.RunFrame(0.1f);
        Assert.Equal("later", dst.value);
    }

    [Fact]
    public void UIInputValueFromLua()
    {
        ECUIInput input = new GameObject("input").AddComponent<ECUIInput>();
        SetGlobal("input", input, "ECUIInput");
        Assert.Equal("hello", Lua("input.value = 'hello' return input.value"));
        Assert.Equal("hello", input.value);
    }

    [Fact]
    public void SubObjSkillPerformListRoundTrip()
    {
        ECPerform p1 = new ECPerform(), p2 = new ECPerform();
        ECSubObjSkill skill = new ECSubObjSkill { ID = 4, PerformList = new List<ECPerform> { p1, p2 } };
        SetGlobal("skill", skill, "ECSubObjSkill");
        // l was read before the assignment and still has 2 entries, so the setter does not change
        // the table the getter handed back. The new list keeps p2 twice, in the given order.
        Assert.Equal("2,4", Lua(@"local l = skill.PerformList
            skill.PerformList = {l[2], l[1], l[2]}
            local n = #l skill.ID = skill.ID + 1
            return n, skill.ID - 1"));
        Assert.Equal(new[] { p2, p1, p2 }, skill.PerformList);
        Assert.Equal(5, skill.ID);
    }

    [Fact]
    public void SkillMoveJumpInfoFromLua()
    {
        ECSkillMoveJumpInfo info = new ECSkillMoveJumpInfo();
        SetGlobal("info", info, "ECSkillMoveJumpInfo");
        // Type is set from a plain number and reads back on the C# side as the enum value 2.
        Assert.Equal("2,3,0.5,1.5,0.25,2", Lua(@"info.Type, info.PerformIdx, info.BeginTime, info.EndTime = 2, 3, 0.5, 1.5
            info.UpTimeRatio, info.UpDisplace = 0.25, 2
            return info.Type, info.PerformIdx, info.BeginTime, info.EndTime, info.UpTimeRatio, info.UpDisplace"));
        Assert.Equal((e_SkillMoveJumpInfo_Type)2, info.Type);
    }
}
