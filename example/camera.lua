-- The game camera from Lua. MainCamera, on the "Main Camera" object, owns the camera controller:
-- each frame it follows the host (found by its name, HostPlayer) from behind and above and places
-- the camera. Its statics are Lua's way in.
print("host found by name:", MainCamera.host ~= nil)

-- Distance, yaw and pitch at once: facing +X (yaw 90), 30 degrees down, 6 m from the host.
MainCamera.SetCameraParam(6, 90, -30)
print("distance, yaw, pitch, roll:", MainCamera.GetCameraParam())

-- The distance is kept in the min/max range and the yaw in 0..360.
MainCamera.SetMinMaxDist(2, 8)
MainCamera.SetCameraParam(20, 370, -30)
print("after SetCameraParam(20, 370, -30) in 2..8 m:", MainCamera.GetCameraParam())

-- The pitch is kept in the pitch range.
MainCamera.minpitch = -45
MainCamera.ChangePitchDeg(-60, false, 0)
local _, _, pitch = MainCamera.GetCameraParam()
print("pitch 60 degrees further down, clamped to -45:", pitch)

-- Back behind the host at once: 8 m, the follow pitch for that distance, the host's heading.
MainCamera.resetcamera(true)
print("after resetcamera(true):", MainCamera.GetCameraParam())

-- Over the frames: the camera stays behind and above the host (8 m, the follow pitch) while a move
-- behaviour walks the host 6 m along +Z. mainCamera is the "Main Camera" object, handed over by the host.
local host = MainCamera.host
GameUtil.AddECObjectComponent(host)
GameUtil.AddMoveBehavior(host, {x = 0, y = 0, z = 6}, 4, function() print("host arrived") end)
GameUtil.AddGlobalTimer(0.5, false, function()
    local hx, hy, hz = GameUtil.RawGetPosition(host)
    local cx, cy, cz = GameUtil.RawGetPosition(mainCamera)
    print(string.format("host (%.1f, %.1f, %.1f)  camera (%.1f, %.1f, %.1f)  %.1f m away",
        hx, hy, hz, cx, cy, cz, GameUtil.Distance({x = hx, y = hy, z = hz}, {x = cx, y = cy, z = cz})))
end)
