-- The scene's objects that the host hands to Lua, each used once. Run it for 40 frames, with the
-- joystick held right for 30 of them and then the quit button:
--   (echo 'axis Horizontal 1'; for i in $(seq 29); do echo; done; echo 'axis Horizontal 0'; echo quit) |
--     dotnet run --project example -- example/scene.lua 40

-- A light, a line and a particle system keep what is set.
light.intensity = 2.5
light.shadowStrength = 0.5
print("light intensity, shadow strength:", light.intensity, light.shadowStrength)
line.useWorldSpace = false
line:SetVertexCount(2)
line:SetPosition(0, {x = 0, y = 0, z = 0})
line:SetPosition(1, {x = 1, y = 2, z = 3})
print("line useWorldSpace:", line.useWorldSpace)
particles:Play()
local playing = particles.isPlaying
particles:Stop()
print("particles playing after Play, after Stop:", playing, particles.isPlaying)

-- The main camera's culling mask, through its MainPostCamera.
postCamera.CullMask = 5
print("postCamera.CullMask:", postCamera.CullMask)

-- The game's data: a skill with two performs and a jump.
print("skill ID, performs:", skill.ID, #skill.PerformList)
jumpInfo.Type, jumpInfo.PerformIdx, jumpInfo.BeginTime, jumpInfo.EndTime = 1, 2, 0.5, 1.5
jumpInfo.UpTimeRatio, jumpInfo.UpDisplace = 0.25, 2
print("jumpInfo Type, PerformIdx, BeginTime, EndTime, UpTimeRatio, UpDisplace:", jumpInfo.Type, jumpInfo.PerformIdx,
    jumpInfo.BeginTime, jumpInfo.EndTime, jumpInfo.UpTimeRatio, jumpInfo.UpDisplace)
print("dynamicObj, motor isnil:", dynamicObj.isnil, motor.isnil)

-- The part's skinned renderer takes the skeleton's bones by name (tail is not there: no bone), and
-- the terrain's level of detail is set.
GameUtil.SetSkinRenderBones(skinned, skeleton, {"hand", "hip", "tail"})
GameUtil.SetTerrainPixelError(20)
print("skin bones and terrain pixel error set")

-- The input field's value reaches its echo through the binding after the next frame's updates.
uiInput.value = "hello"
print("uiInput.value:", uiInput.value, "uiEcho.value:", uiEcho.value)
GameUtil.AddGlobalLateTimer(0, true, function() print("a frame later, uiEcho.value:", uiEcho.value) end)

-- The camera looking up from below the ground: the ground (layer Terrain) keeps it above.
MainCamera.SetCameraParam(8, 0, 30)
GameUtil.AddGlobalTimer(0.2, true, function() print(string.format("camera height after 6 frames: %.2f", select(2, GameUtil.RawGetPosition(mainCamera)))) end)

-- The host follows the joystick (the Horizontal and Vertical axes) at 3 m/s.
GameUtil.AddECObjectComponent(host)
GameUtil.AddHPJoystickMoveBehavior(host, 3)
GameUtil.AddGlobalTimer(1.1, true, function() print(string.format("host after the joystick: (%.2f, %.2f, %.2f)", GameUtil.RawGetPosition(host))) end)
