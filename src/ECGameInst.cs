/*
 * Sets up the game's Lua runtime and runs the game's per-frame managers. Awake publishes the
 * instance, adds the effect pool to the same object and makes the server clock. Start then makes a
 * LuaState, stores it in wLua.L where the rest of the code reaches it, defines createcstable,
 * registers the bindings and runs EntryLuaFile if one is set. Update and LateUpdate tick the
 * shared static managers each frame. OnDestroy closes the Lua state only when the destroyed
 * component is the current instance.
 */
using System;
using LuaInterface;
using UnityEngine;

/// <summary>
/// The game's entry component. Start creates the Lua state, registers every binding and runs the
/// entry Lua file; Update runs what the game updates each frame.
/// </summary>
public class ECGameInst : MonoBehaviour
{
    public static ECGameInst Instance { get; private set; }

    /// <summary>The server's clock.</summary>
    public ECTimeManager TimeMgr { get; private set; }

    /// <summary>The entry Lua file that Start runs.</summary>
    public string EntryLuaFile;

    // Gives every class table X an __index/__newindex for instances (obj.Prop calls
    // mt.get_Prop(obj), obj.Prop = v calls mt.set_Prop(obj, v), obj:Method finds mt.Method) and its
    // metatable cls the same for statics (X.Prop calls mt.get_Prop(), X.Func finds mt.Func).
    const string CreateCsTable = @"
function createcstable(mt, X, cls)
    X.__index = function(obj, k)
        if type(k) ~= 'string' then return nil end
        local get = mt['get_' .. k]
        if get ~= nil then return get(obj) end
        return mt[k]
    end
    X.__newindex = function(obj, k, v)
        local set = type(k) == 'string' and mt['set_' .. k]
        if not set then error('cannot set ' .. tostring(k) .. ' of ' .. tostring(X.name), 2) end
        set(obj, v)
    end
    cls.__index = function(t, k)
        if type(k) ~= 'string' then return nil end
        local get = mt['get_' .. k]
        if get ~= nil then return get() end
        return mt[k]
    end
    cls.__newindex = function(t, k, v)
        local set = type(k) == 'string' and mt['set_' .. k]
        if set then set(v)
        elseif type(k) == 'string' and mt['get_' .. k] ~= nil then error('cannot set ' .. k .. ' of ' .. tostring(X.name), 2)
        else rawset(t, k, v) end
    end
end";

    void Awake()
    {
        // Set unconditionally, so the most recently woken ECGameInst becomes Instance.
        Instance = this;
        // AddComponent runs FxCacheMan's Awake at once, so FxCacheMan.Instance is set and its
        // out-counts are cleared before Start or any Lua code runs.
        gameObject.AddComponent<FxCacheMan>();
        TimeMgr = new ECTimeManager();
    }

    void Start()
    {
        LuaState state = new LuaState();
        // Stored before any Lua runs, because Program.SetGlobal and later callers reach the state
        // only through wLua.L.
        wLua.L = state;
        // Defines the global function createcstable in the new state before any binding is
        // registered.
        state.DoString(CreateCsTable, "=createcstable");
        RegisterBindings(state.L);
        // With no entry file set, nothing runs here; Program instead runs its own file through
        // wLua.L after the first frame.
        if (!string.IsNullOrEmpty(EntryLuaFile))
            state.DoFile(EntryLuaFile);
    }

    void Update()
    {
        WebJobs.Tick();
        ResCache.Tick();
        // Timers get scaled time, while DebugStat.Tick reads unscaled time itself.
        TimerMan.Tick(Time.deltaTime);
        DebugStat.Tick();
        ShakeDetector.Tick();
    }

    void LateUpdate()
    {
        // Runs after every Update of the frame, so the timers' late phase sees what the components
        // changed during it.
        TimerMan.LateTick(Time.deltaTime);
    }

    void OnDestroy()
    {
        // A second, replaced ECGameInst being destroyed must not close the live instance's Lua
        // state.
        if (Instance != this) return;
        // Null-conditional because Start may never have run, leaving no state to close.
        wLua.L?.Close();
        wLua.L = null;
        Instance = null;
    }

    /// <summary>Registers every binding: the method tables first, then their links, bases before derived.</summary>
    static void RegisterBindings(IntPtr L)
    {
        // All Register calls come before any SetMtLink call, so every table exists when the links
        // are made.
        LuaEnum.Register(L);
        LuaBinaryReader.Register(L);
        LuaBinaryWriter.Register(L);
        LuaConvert.Register(L);
        LuaDecoderFallback.Register(L);
        LuaEncoderFallback.Register(L);
        LuaDirectory.Register(L);
        LuaEncodingInfo.Register(L);
        LuaEncoding.Register(L);
        LuaFileInfo.Register(L);
        LuaFileSecurity.Register(L);
        LuaFileStream.Register(L);
        LuaStreamReader.Register(L);
        LuaStreamWriter.Register(L);
        LuaGCloudVoice.Register(L);
        LuaIGCloudVoice.Register(L);
        LuaFxCacheMan.Register(L);
        LuaFxOne.Register(L);
        LuaPropertyBinding.Register(L);
        LuaECUIInput.Register(L);
        LuaECSubObjSkill.Register(L);
        LuaECSkillMoveJumpInfo.Register(L);
        LuaPixelPainter.Register(L);
        LuaLight.Register(L);
        LuaLineRenderer.Register(L);
        LuaParticleSystem.Register(L);
        LuaMainPostCamera.Register(L);
        LuaDynamicObj.Register(L);
        LuaLinearMotor.Register(L);
        LuaMainCamera.Register(L);

        // Link pass, in the same order as the registrations above.
        LuaBinaryReader.SetMtLink(L);
        LuaBinaryWriter.SetMtLink(L);
        LuaConvert.SetMtLink(L);
        LuaDecoderFallback.SetMtLink(L);
        LuaEncoderFallback.SetMtLink(L);
        LuaDirectory.SetMtLink(L);
        LuaEncodingInfo.SetMtLink(L);
        LuaEncoding.SetMtLink(L);
        LuaFileInfo.SetMtLink(L);
        LuaFileSecurity.SetMtLink(L);
        LuaFileStream.SetMtLink(L);
        LuaStreamReader.SetMtLink(L);
        LuaStreamWriter.SetMtLink(L);
        LuaGCloudVoice.SetMtLink(L);
        LuaIGCloudVoice.SetMtLink(L);
        LuaFxCacheMan.SetMtLink(L);
        LuaFxOne.SetMtLink(L);
        LuaPropertyBinding.SetMtLink(L);
        LuaECUIInput.SetMtLink(L);
        LuaECSubObjSkill.SetMtLink(L);
        LuaECSkillMoveJumpInfo.SetMtLink(L);
        LuaPixelPainter.SetMtLink(L);
        LuaLight.SetMtLink(L);
        LuaLineRenderer.SetMtLink(L);
        LuaParticleSystem.SetMtLink(L);
        LuaMainPostCamera.SetMtLink(L);
        LuaDynamicObj.SetMtLink(L);
        LuaLinearMotor.SetMtLink(L);
        LuaMainCamera.SetMtLink(L);

        // Registered last, after every class table and link is in place.
        GameLuaInterface.Register(L);
    }
}
