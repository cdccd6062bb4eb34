using System;
using System.Collections.Generic;
using EC;
using ECSenSima;
using LuaInterface;
using UnityEngine;

/// <summary>
/// Unity's part and no more: builds the objects the game's first scene holds, then runs the player
/// loop for the frames asked. Usage: Example ENTRY.lua [frames]. Each line on standard input, if any,
/// is one frame's device input: "touch Began|Moved|Ended x y", "key Escape down|up", "axis NAME value"
/// (the axis keeps it), "quit" (the quit button: ShowQuitTips.ShowQuitHint), or empty.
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
        // The assets folder (the build settings are there) ships next to the program.
        Application.streamingAssetsPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets");

        new GameObject("GameInst").AddComponent<ECGameInst>();

        // The main camera, the host player the camera controller looks for by name, and the UI camera.
        GameObject mainCamera = new GameObject("Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        new GameObject("HostPlayer");
        GameObject uiCamera = new GameObject("UICamera");
        UICamera.currentCamera = uiCamera.AddComponent<Camera>();
        uiCamera.AddComponent<UICamera>();
        mainCamera.AddComponent<MainCamera>();
        // A cooldown icon and a countdown label on the UI, handed to Lua as cdIcon and cdTime.
        GameObject cdIcon = new GameObject("CoolDownIcon");
        cdIcon.transform.SetParent(uiCamera.transform);
        cdIcon.AddComponent<UISprite>();
        GameObject cdTime = new GameObject("CountDownTime");
        cdTime.transform.SetParent(uiCamera.transform);
        cdTime.AddComponent<UILabel>();

        // The main camera renders with a second camera; the UI camera is orthographic with one world
        // unit per screen pixel; the drawing pad (512x512 pixels on a 512x512 widget) sits in its
        // middle; the back key goes to ShowQuitTips.
        GameObject postCamera = new GameObject("Post Camera");
        postCamera.transform.SetParent(mainCamera.transform);
        mainCamera.AddComponent<MainPostCamera>().postCam = postCamera.AddComponent<Camera>();
        UICamera.currentCamera.orthographic = true;
        UICamera.currentCamera.orthographicSize = Screen.height / 2f;
        GameObject pad = new GameObject("Pad");
        pad.transform.SetParent(uiCamera.transform);
        UITexture padTexture = pad.AddComponent<UITexture>();
        padTexture.width = padTexture.height = 512;
        PixelPainter painter = pad.AddComponent<PixelPainter>();
        new GameObject("QuitTips").AddComponent<ShowQuitTips>();
        // The ground the host walks on: a box with its top at 0 over x and z in -20..20, and a step
        // with its top at 1 over x 4..8, z -2..2; both on layer Terrain, which the camera keeps out of.
        GameObject ground = new GameObject("Ground");
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.AddComponent<BoxCollider>().size = new Vector3(40, 1, 40);
        GameObject step = new GameObject("Step");
        step.transform.position = new Vector3(6, 0.5f, 0);
        step.AddComponent<BoxCollider>().size = new Vector3(4, 1, 4);
        ground.layer = step.layer = LayerMask.NameToLayer("Terrain");
        // Scene parts and the game's data that Lua reaches only when handed them (see below): a light,
        // a line, a particle system, an object made at run time, a mover; on the UI an input field
        // and its echo, bound to the field's value; a skill with two performs and a jump.
        Light light = new GameObject("Light").AddComponent<Light>();
        LineRenderer lineRenderer = new GameObject("Line").AddComponent<LineRenderer>();
        ParticleSystem particles = new GameObject("Particles").AddComponent<ParticleSystem>();
        DynamicObj dynamicObj = new GameObject("Dynamic").AddComponent<DynamicObj>();
        LinearMotor motor = new GameObject("Mover").AddComponent<LinearMotor>();
        GameObject input = new GameObject("Input");
        input.transform.SetParent(uiCamera.transform);
        ECUIInput uiInput = input.AddComponent<ECUIInput>(), uiEcho = input.AddComponent<ECUIInput>();
        PropertyBinding binding = input.AddComponent<PropertyBinding>();
        binding.source = new PropertyReference(uiInput, "value");
        binding.target = new PropertyReference(uiEcho, "value");
        ECSubObjSkill skill = new ECSubObjSkill { ID = 101, PerformList = new List<ECPerform> { new ECPerform(), new ECPerform() } };
        ECSkillMoveJumpInfo jumpInfo = new ECSkillMoveJumpInfo();
        // The active terrain; a part with a skinned renderer and a skeleton (hip, spine under it,
        // hand under that) whose bones the part is bound to by name.
        new GameObject("Terrain").AddComponent<Terrain>();
        GameObject skinned = new GameObject("Body");
        skinned.AddComponent<SkinnedMeshRenderer>();
        GameObject skeleton = new GameObject("Skeleton");
        GameObject hip = new GameObject("hip"), spine = new GameObject("spine"), hand = new GameObject("hand");
        hip.transform.SetParent(skeleton.transform);
        spine.transform.SetParent(hip.transform);
        hand.transform.SetParent(spine.transform);

        // The start frame: ECGameInst starts the Lua state and the pad its canvas; then the pad is
        // handed to Lua as global painter (the other objects likewise) and the entry file runs, so it
        // finds them there.
        PlayerLoop.RunFrame(0f);
        SetGlobal("painter", painter, "PixelPainter");
        SetGlobal("host", GameObject.Find("HostPlayer"), "GameObject");
        SetGlobal("mainCamera", mainCamera, "GameObject");
        SetGlobal("cdIcon", cdIcon, "GameObject");
        SetGlobal("cdTime", cdTime, "GameObject");
        SetGlobal("light", light, "Light");
        SetGlobal("line", lineRenderer, "LineRenderer");
        SetGlobal("particles", particles, "ParticleSystem");
        SetGlobal("postCamera", mainCamera.GetComponent<MainPostCamera>(), "MainPostCamera");
        SetGlobal("dynamicObj", dynamicObj, "DynamicObj");
        SetGlobal("motor", motor, "LinearMotor");
        SetGlobal("uiInput", uiInput, "ECUIInput");
        SetGlobal("uiEcho", uiEcho, "ECUIInput");
        SetGlobal("binding", binding, "PropertyBinding");
        SetGlobal("skill", skill, "ECSubObjSkill");
        SetGlobal("jumpInfo", jumpInfo, "ECSkillMoveJumpInfo");
        SetGlobal("skinned", skinned, "GameObject");
        SetGlobal("skeleton", skeleton, "GameObject");
        wLua.L.DoFile(args[0]);

        for (int i = 0; i < frames; i++)
        {
            string line = Console.IsInputRedirected ? Console.ReadLine() : null;
            if (line != null) Feed(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            PlayerLoop.RunFrame(1f / 30f);
        }
        return 0;
    }

    // Hands obj to Lua as global name, with the class that its wrapper registers.
    static void SetGlobal(string name, object obj, string cls)
    {
        LuaStatic.addGameObject2Lua(wLua.L.L, obj, cls);
        LuaDLL.lua_setglobal(wLua.L.L, name);
    }

    static void Feed(string[] words)
    {
        if (words.Length == 4 && words[0] == "touch")
            Input.SetTouches(new Touch(Enum.Parse<TouchPhase>(words[1]), new Vector2(float.Parse(words[2]), float.Parse(words[3]))));
        else if (words.Length == 3 && words[0] == "key")
            Input.SetKey(Enum.Parse<KeyCode>(words[1]), words[2] == "down");
        else if (words.Length == 3 && words[0] == "axis")
            Input.SetAxis(words[1], float.Parse(words[2]));
        else if (words.Length == 1 && words[0] == "quit")
            GameObject.Find("QuitTips").GetComponent<ShowQuitTips>().ShowQuitHint();
    }
}
