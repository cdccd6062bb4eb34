-- The effects pool from Lua: request, play, give back and request again, the count cap and the LOD index.
local pool = FxCacheMan.Instance
local fx = pool:RequestFx("Fx/hit", 0)
fx.id = 7
fx:Play(2)
print("playing after Play(2):", fx:IsPlaying(), "duration:", fx.Duration)
fx:Stop()
print("playing after Stop:", fx:IsPlaying())
pool:GiveBack(fx)
local again = pool:RequestFx("Fx/hit", 0)
print("same effect back from the pool:", again.id == 7)
pool.maxFxCount = 1
print("second request while one is out:", pool:RequestFx("Fx/hit", 0))
pool:GiveBack(again)
FxCacheMan.lodLevel = 0
local before = FxCacheMan.LodIndex
FxCacheMan.lodLevel = 2
print("LodIndex at lodLevel 0 and 2:", before, FxCacheMan.LodIndex)
