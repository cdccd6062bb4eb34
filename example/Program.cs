using System;
using UnityEngine;

/// <summary>
/// Unity's part and no more: builds the objects the game's first scene holds, then runs the player
/// loop for the frames asked. Usage: Example ENTRY.lua [frames]. Each line on standard input, if any,
/// is one frame's device input: "touch Began|Moved|Ended x y", "key Escape down|up", or empty.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: Example ENTRY.lua [frames]");
            return 2;
        }
        int frames = args.Length > 1 ? int.Parse(args[1]) : 1;

        new GameObject("GameInst").AddComponent<ECGameInst>().EntryLuaFile = args[0];

        // The main camera, the host player the camera controller looks for by name, and the UI camera.
        GameObject mainCamera = new GameObject("Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        new GameObject("HostPlayer");
        GameObject uiCamera = new GameObject("UICamera");
        UICamera.currentCamera = uiCamera.AddComponent<Camera>();
        uiCamera.AddComponent<UICamera>();
        mainCamera.AddComponent<MainCamera>();

        for (int i = 0; i < frames; i++)
        {
            string line = Console.IsInputRedirected ? Console.ReadLine() : null;
            if (line != null) Feed(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            PlayerLoop.RunFrame(1f / 30f);
        }
        return 0;
    }

    static void Feed(string[] words)
    {
        if (words.Length == 4 && words[0] == "touch")
            Input.SetTouches(new Touch(Enum.Parse<TouchPhase>(words[1]), new Vector2(float.Parse(words[2]), float.Parse(words[3]))));
        else if (words.Length == 3 && words[0] == "key")
            Input.SetKey(Enum.Parse<KeyCode>(words[1]), words[2] == "down");
    }
}
