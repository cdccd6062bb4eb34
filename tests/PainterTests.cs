using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>
/// The drawing pad from Lua: a 100x100-pixel canvas on a 200x200 widget in the middle of an
/// orthographic UI camera with one unit per screen pixel, so a touch dx units from the centre
/// paints pixel dx/2 from the canvas centre. Touch offsets are chosen so the screen maths is exact.
/// </summary>
public class PainterTests : LuaTest
{
    readonly PixelPainter painter;

    public PainterTests()
    {
        GameObject ui = new GameObject("UICamera");
        Camera cam = UICamera.currentCamera = ui.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = Screen.height / 2f;
        GameObject pad = new GameObject("Pad");
        pad.transform.SetParent(ui.transform);
        UITexture widget = pad.AddComponent<UITexture>();
        widget.width = widget.height = 200;
        painter = pad.AddComponent<PixelPainter>();
        painter.image_width = painter.image_height = 100;
        PlayerLoop.RunFrame(1f / 30f);
        SetGlobal("painter", painter, "PixelPainter");
        Lua("strokes = {} painter:BeginPaint() painter.DrawLineHandle = function(p) strokes[#strokes + 1] = table.concat(p, ' ') end");
    }

    void Touch(TouchPhase phase, float dx, float dy)
    {
        Input.SetTouches(new Touch(phase, new Vector2(Screen.width / 2f + dx, Screen.height / 2f + dy)));
        PlayerLoop.RunFrame(1f / 30f);
    }

    Texture2D Canvas { get { return (Texture2D)painter.GetComponent<UITexture>().mainTexture; } }

    // The pen-coloured pixels of a texture, centred on it, in x then y order.
    string PenPixels(Texture2D tex)
    {
        List<string> found = new List<string>();
        for (int x = 0; x < tex.width; x++)
            for (int y = 0; y < tex.height; y++)
                if (tex.GetPixel(x, y) == painter.Pen_Color) found.Add((x - tex.width / 2) + "," + (y - tex.height / 2));
        return string.Join(" ", found);
    }

    [Fact]
    public void StrokeFromTouchesIsDrawnReportedAndSaved()
    {
        // A touch that starts and stays outside the pad draws nothing and ends no stroke.
        Touch(TouchPhase.Began, 150, 0);
        Touch(TouchPhase.Moved, 150, 45);
        Touch(TouchPhase.Ended, 150, 45);
        Assert.Equal("", PenPixels(Canvas));
        Touch(TouchPhase.Began, -60, -45);
        Touch(TouchPhase.Moved, 0, 45);
        Touch(TouchPhase.Moved, 60, 45);
        Touch(TouchPhase.Ended, 60, 45);
        string file = TempDir() + "/out.png";
        Assert.Equal("1,-30 -22 0 22 0 22 30 22", Lua($"local n = #strokes painter:DrawLine(-40, -40, 40, -40) painter:Save('{file}') return n, strokes[1]"));
        Assert.Equal("1", Lua("return painter.PaintNum"));
        Texture2D png = new Texture2D(1, 1);
        Assert.True(png.LoadImage(System.IO.File.ReadAllBytes(file)));
        Assert.Equal(100, png.width);
        Color32 pen = painter.Pen_Color, bg = painter.BG_Color;
        Assert.Equal(pen, (Color32)png.GetPixel(50 - 30, 50 - 22));
        Assert.Equal(pen, (Color32)png.GetPixel(50 - 15, 50));
        Assert.Equal(pen, (Color32)png.GetPixel(50 + 15, 50 + 22));
        Assert.Equal(pen, (Color32)png.GetPixel(50 + 20, 50 - 40));
        Assert.Equal(bg, (Color32)png.GetPixel(50 + 15, 50 - 20));
        Assert.Equal(bg, (Color32)png.GetPixel(90, 90));
    }

    [Fact]
    public void BresenhamStepsAlongTheLongAxisAndDabsArePencilSquares()
    {
        Lua("painter.PencilSize = 0 painter:DrawLine(0, 0, 6, 2)");
        Assert.Equal("0,0 1,0 2,1 3,1 4,1 5,2 6,2", PenPixels(Canvas));
        Lua("painter:Reset() painter:DrawLine(2, 6, 0, 0)");
        Assert.Equal("0,0 0,1 1,2 1,3 1,4 2,5 2,6", PenPixels(Canvas));
        Lua("painter:Reset() painter.PencilSize = 1 painter:DrawLine(0, 0, 0, 0)");
        Assert.Equal("-1,-1 -1,0 -1,1 0,-1 0,0 0,1 1,-1 1,0 1,1", PenPixels(Canvas));
    }

    [Fact]
    public void LineEndOutsideTheBorderIsClampedToIt()
    {
        // Touches outside are never taken, so an end gets outside only when the pencil grows: the
        // move to 90 is taken while painting is stopped, then drawn with PencilSize 20, whose limit
        // is (50 - 20) pixels = 60 widget units, pixel 30.
        Touch(TouchPhase.Began, 0, 0);
        Lua("painter:StopPaint()");
        Touch(TouchPhase.Moved, 90, 0);
        Lua("painter.PencilSize = 20 painter:BeginPaint()");
        PlayerLoop.RunFrame(1f / 30f);
        Touch(TouchPhase.Ended, 90, 0);
        Assert.Equal("0 0 30 0", Lua("return strokes[1]"));
    }

    [Fact]
    public void DouglasPeuckerKeepsPointsAtLeastYuZhiFromTheChord()
    {
        // Every line's end point is recorded; the fifth flushes the batch (MaxPointsCount). The
        // middle point lies 8 from the chord.
        Assert.Equal("0 0 40 0,0 0 20 8 20 8 40 0", Lua(@"painter.MaxPointsCount = 5
            local function five(yuzhi)
                painter.YuZhi = yuzhi
                painter:DrawLine(0, 0, 0, 0) painter:DrawLine(0, 0, 10, 0) painter:DrawLine(10, 0, 20, 8)
                painter:DrawLine(20, 8, 30, 0) painter:DrawLine(30, 0, 40, 0)
            end
            five(9) five(8)
            return strokes[1], strokes[2]"));
        // Two splits, the second in the left half after the right half is kept: the kept
        // segments still come in stroke order.
        Assert.Equal("0 0 10 -10 10 -10 30 20 30 20 40 0", Lua(@"painter.YuZhi = 10
            painter:DrawLine(0, 0, 0, 0) painter:DrawLine(0, 0, 10, -10) painter:DrawLine(10, -10, 20, 0)
            painter:DrawLine(20, 0, 30, 20) painter:DrawLine(30, 20, 40, 0)
            return strokes[3]"));
    }

    [Fact]
    public void MaxPointsCountFlushesMidStrokeAndZeroWaitsForTheLift()
    {
        foreach (int max in new[] { 3, 0 })
        {
            Lua($"painter.MaxPointsCount = {max}");
            Touch(TouchPhase.Began, -60, 0);
            Touch(TouchPhase.Moved, -30, 0);
            Touch(TouchPhase.Moved, 0, 0);
            Touch(TouchPhase.Moved, 30, 0);
            Touch(TouchPhase.Ended, 30, 0);
        }
        Assert.Equal("3,-30 0 0 0,15 0,-30 0 15 0,2", Lua("return #strokes, strokes[1], strokes[2], strokes[3], painter.PaintNum"));
    }
}
