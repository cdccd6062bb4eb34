-- Object behaviours, timers, the support plane and regions from Lua (GameUtil). The host hands the
-- scene's HostPlayer to Lua as global host. The ground is a box with its top at 0 over x and z in
-- -20..20, with a step (top at 1) over x 4..8, z -2..2. At 30 frames a second, 150 frames do it all:
--   dotnet run --project example -- example/behaviours.lua 150
local frame = 0
local function now() return string.format("%.2fs", frame / 30) end
local function at(go) return string.format("(%.2f, %.2f, %.2f)", GameUtil.RawGetPosition(go)) end

-- The support plane is the top of the box under a point; nil over nothing.
print("ground height at (0, 0), on the step at (6, 0), past the ground at (30, 0):",
    GameUtil.GetSupportPlaneHeight(0, 0), GameUtil.GetSupportPlaneHeight(6, 0), GameUtil.GetSupportPlaneHeight(30, 0))

-- A region is found by a point inside it and not by one outside.
GameUtil.AddRegion(7, 4, -2, 8, 2)
print("region at (6, 0) and at (0, 0):", GameUtil.GetSpecialRegion({x = 6, y = 0, z = 0}), GameUtil.GetSpecialRegion({x = 0, y = 0, z = 0}))

-- Timers: one of interval 0 fires each frame and counts them; one every half second; one once.
GameUtil.AddGlobalTimer(0, false, function() frame = frame + 1 end)
local ticks = 0
GameUtil.AddGlobalTimer(0.5, false, function() ticks = ticks + 1 print(now(), "half-second tick", ticks, "host at", at(host)) end)
GameUtil.AddGlobalTimer(1, true, function() print(now(), "once-timer fired") end)

-- An object's timer dies with its object: here an effect from the pool, removed after 0.35 s.
local pool = FxCacheMan.Instance
local fx = pool:RequestFx("Fx/hit", 0)
local fxTicks = 0
GameUtil.AddTimer(fx, 0.1, false, function() fxTicks = fxTicks + 1 end)
GameUtil.AddGlobalTimer(0.35, true, function()
    print(now(), "effect's timer fired", fxTicks, "times; timers:", GameUtil.GetTotalTimerCount())
    pool:RemoveFx(fx)
end)
GameUtil.AddGlobalTimer(0.5, true, function() print(now(), "effect gone; timers:", GameUtil.GetTotalTimerCount(), "its timer's count still", fxTicks) end)

GameUtil.AddECObjectComponent(host)

-- 4. Timers paused while the host walks home: the tick count holds until it is there.
local function walkHomePaused()
    GameUtil.PauseTrigger(true)
    local held = ticks
    GameUtil.AddMoveBehavior(host, {x = 0, y = 0, z = 0}, 10, function()
        print("home at", at(host), "- half-second ticks while paused:", ticks - held)
        GameUtil.PauseTrigger(false)
    end)
end

-- 3. A charge toward (0, 0, 4): found; a quarter second on, sent to (10, 0, 10); a quarter later, called off.
local function charge()
    local id = GameUtil.AddChargeBehavior(host, {x = 0, y = 0, z = 4}, 8, function() print("charge arrived") end)
    print(now(), "charge found:", GameUtil.FindChargeBehavior(host) == id)
    GameUtil.AddGlobalTimer(0.25, true, function()
        print(now(), "charge sent to (10, 0, 10) from", at(host))
        GameUtil.ChangeChargeTargetPos(host, {x = 10, y = 0, z = 10})
    end)
    GameUtil.AddGlobalTimer(0.5, true, function()
        GameUtil.RemoveChargeBehavior(host)
        print(now(), "charge removed at", at(host), "found:", GameUtil.FindChargeBehavior(host))
        walkHomePaused()
    end)
end

-- 1. The host walks to (10, 0, 0) at 6 m/s on the support plane: up the step and down again.
-- 2. Then it jumps to (10, 0, 4) in half a second, 1.5 m high at the middle.
GameUtil.AddHPMoveBehavior(host, {x = 10, y = 0, z = 0}, 6, function()
    print(now(), "move done at", at(host))
    GameUtil.AddJumpBehavior(host, {x = 10, y = 0, z = 4}, 0.5, 1.5, function()
        print(now(), "jump landed at", at(host))
        charge()
    end)
    GameUtil.AddGlobalTimer(0.25, true, function() print(now(), "mid-jump at", at(host)) end)
end)
