-- Resources, the object cache, sound and images through GameUtil. Assets come from the host's
-- assets folder (example/Assets); written files go to $TMPDIR/example_out. Run it for 10 frames:
-- the asynchronous load completes on a later frame.
local out = (os.getenv("TMPDIR") or "/tmp") .. "/example_out"
Directory.CreateDirectory(out)
local images = GameUtil.GetAssetsPath() .. "/images"
local here = {x = 0, y = 0, z = 0}

-- An image asset loads as a Texture2D (once: the same object comes back); its top row's right
-- half is cut out and saved as a PNG.
local logo = GameUtil.SyncLoad("ui/logo.png")
print("SyncLoad ui/logo.png:", type(logo), "same again:", GameUtil.Equals(logo, GameUtil.SyncLoad("ui/logo.png")))
GameUtil.SaveTex2D(GameUtil.LuaCutImage(logo, 2, 1, 2, 1), out .. "/logo_cut.png")
print("cut saved:", out .. "/logo_cut.png", FileInfo.FileInfo(out .. "/logo_cut.png").Length, "bytes")

-- A GIF becomes a PNG; a photo gets its alpha from a second, grey image.
print("gifConvertPng:", GameUtil.gifConvertPng(images .. "/anim.gif", out .. "/anim.png"))
local photo = GameUtil.GenAlphaTexFromJPG(images .. "/photo.jpg", images .. "/photo_alpha.jpg")
GameUtil.SaveTex2D(photo, out .. "/photo_rgba.png")
print("GenAlphaTexFromJPG saved:", out .. "/photo_rgba.png")

-- Fences of four points are kept in the object cache: at most two, for 0.1 seconds.
GameUtil.SetMaxResCacheCount(2)
GameUtil.SetMaxResCacheTime(0.1)
local square = {{x = 0, y = 0, z = 0}, {x = 4, y = 0, z = 0}, {x = 4, y = 0, z = 4}, {x = 0, y = 0, z = 4}}
local fences = {}
for i = 1, 3 do
    fences[i] = GameUtil.CreateFencingMesh(square, 1)
    GameUtil.AddResCache("fence", fences[i])
end
print("cache count after 3 fences:", GameUtil.GetResCacheCount())
print("found the newest:", GameUtil.Equals(GameUtil.FindResCache("fence"), fences[3]), "count:", GameUtil.GetResCacheCount())

-- One sound at a time: the second request while the first (0.1 s) plays is refused.
GameUtil.SetSoundMaxCount(1)
print("sound 1:", type(GameUtil.RequestSound("sound/beep", here)), "sound 2 while it plays:", GameUtil.RequestSound("sound/beep", here))

-- A load 0.2 seconds from now; by then the sound has ended and the cached fence has expired.
GameUtil.SetResDelay(0.2)
GameUtil.AsyncLoad("ui/logo.png", function(tex)
    print("AsyncLoad after", GameUtil.GetResDelay(), "s:", type(tex), "same texture:", GameUtil.Equals(tex, logo))
    print("sound again:", type(GameUtil.RequestSound("sound/beep", here)))
    GameUtil.UpdateResCache()
    print("cache count after UpdateResCache:", GameUtil.GetResCacheCount())
end)
print("AsyncLoad asked")
