-- Statistics, profiling, cooldowns and versions from Lua (GameUtil). The host hands over a
-- cooldown icon (cdIcon, with a UISprite) and a countdown label (cdTime, with a UILabel).

-- The once-a-second log: the frame rate, and the stat infos until the third tick below.
GameUtil.ShowFPS(true)
GameUtil.ShowStat(true)
GameUtil.AddStatInfo("scene", "debug")

-- The Lua profiler logs "function calls ms" for the functions called between start and stop.
local function fib(n)
    if n < 2 then return n end
    return fib(n - 1) + fib(n - 2)
end
GameUtil.LuaProfilerStart()
print("fib(15) =", fib(15))
GameUtil.LuaProfilerStop()

-- An object handed to Lua is in the object map until Lua lets it go.
local before = GameUtil.GetObjMapCount()
local writer = BinaryWriter.Create()
local during = GameUtil.GetObjMapCount()
GameUtil.UnbindUserData(writer)
print("objects handed to Lua:", before, during, GameUtil.GetObjMapCount())

-- Versions and build flags, as the build settings say.
print("versions:", GameUtil.GetProgramCurrentVersionInfo(), GameUtil.GetCurCodeVersion(), GameUtil.GetLocalResourceVersion())
print("evaluation, official evaluation, iOS official, force guest:",
    GameUtil.IsEvaluation(), GameUtil.IsOfficialEvaluation(), GameUtil.IsiOSOfficial(), GameUtil.IsForceGuest())

-- A 3-second cooldown on the icon, 90 seconds counted down on the label, and the update
-- server's dir info (from the build setting dir_url).
GameUtil.AddCoolDownData(1, 3)
GameUtil.AddCoolDownComponent(cdIcon, 1)
GameUtil.AddTimeStampCountDownComponent(cdTime, GameUtil.GetServerGMTTime() + 90)
GameUtil.RequestDirInfo()

-- The host feeds no accelerometer, so with a threshold below zero every frame passes as a shake:
-- the callback runs once a second and reports.
local ticks, dirShown = 0, false
GameUtil.SetShakeDetectorParam(-1, 1, function()
    ticks = ticks + 1
    print(string.format("tick %d: cooldown left %.2f", ticks, (GameUtil.GetCoolDownData(1))))
    if ticks == 3 then GameUtil.ShowStat(false) end
    if GameUtil.HasGotDirInfo() and not dirShown then
        dirShown = true
        local names = {}
        for _, s in ipairs(GameUtil.GetServerList()) do names[#names + 1] = s.name .. "@" .. s.host .. ":" .. s.port end
        print("dir version:", GameUtil.GetDirVersion(), "servers:", table.concat(names, " "), "no update:", GameUtil.IsNoResourceUpdate())
    end
end)
