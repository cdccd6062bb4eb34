// Stand-in for Unity's ScreenCapture. Nothing is rendered here, so what the cameras show is a blank
// (opaque black) image of the screen's size; it is written as a PNG, a relative name under
// Application.persistentDataPath as on the phone.
using System;
using System.IO;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            Texture2D shot = new Texture2D(Screen.width, Screen.height);
            Color[] black = new Color[Screen.width * Screen.height];
            Array.Fill(black, Color.black);
            shot.SetPixels(black);
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), shot.EncodeToPNG());
        }
    }
}
