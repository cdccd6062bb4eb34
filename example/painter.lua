-- The drawing pad from Lua: the host hands it over as global painter. It is 512x512 pixels in the
-- middle of the 1280x720 screen, so a touch at (640+dx, 360+dy) paints pixel (256+dx, 256+dy);
-- points come back centred on the pad as {x1, y1, x2, y2, ...}.
painter:BeginPaint()
painter.DrawLineHandle = function(points)
    local parts = {}
    for i = 1, #points, 2 do parts[#parts + 1] = "(" .. points[i] .. ", " .. points[i + 1] .. ")" end
    print("stroke points: " .. table.concat(parts, " "))
end

-- The back key: on release, a line drawn from Lua, then the pad is saved.
function OnReturnFunction(down)
    print("OnReturnFunction", down)
    if not down then
        painter:DrawLine(-200, -200, 200, -180)
        painter:Save("out.png")
        print("strokes: " .. painter.PaintNum .. ", saved out.png")
    end
end
