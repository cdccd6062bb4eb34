/*
 * Exposes a UnityEngine ParticleSystem to Lua scripts. Each static method is a Lua C callback: it
 * reads the particle system from stack slot 1, converts any further arguments from slots 2 onward,
 * calls the matching engine member, pushes any result and returns how many values it pushed.
 * Register builds one table holding every callback under its name and publishes it as the global
 * mtParticleSystem, plus mtpParticleSystem, whose __index points at that table. SetMtLink needs
 * both of those globals and the global mtpComponent to exist first; it chains the table to
 * mtpComponent and builds the global ParticleSystem table.
 */
namespace LuaInterface
{
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// All members are static. The callbacks keep no state between calls except what is reachable
/// through the shared objs dictionary and the Lua stack they are handed.
/// </summary>
public class LuaParticleSystem
{

public LuaParticleSystem() {}
/// <summary>
/// The field holds a reference to the same Dictionary instance as LuaStatic.objs, so entries added
/// or removed there are seen here. In this class only get_isnil reads it, looking managed objects
/// up by the address of their Lua userdata.
/// </summary>
public static readonly Dictionary<long, object> objs = LuaStatic.objs;

/// <summary>
/// The attribute marks the method as a callback that native Lua code may invoke through a delegate,
/// which ahead-of-time compiled platforms need; every callback registered below carries it and is
/// static.
/// </summary>
[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_startDelay(IntPtr L)
{
    // The as-cast gives null both when slot 1 resolves to nothing and when it resolves to
    // something that is not a ParticleSystem. Because obj is typed ParticleSystem, the == null
    // test uses Unity's overloaded equality, which also treats a destroyed component as null, so
    // all three cases take the same error path.
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        // The message goes to LuaStatic.traceback and lua_error then raises a Lua error in the
        // calling script, so the engine property is never touched for a missing object; the return
        // 1 after it only matters if lua_error returns to C#.
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    // The float is pushed as a Lua number, and returning 1 tells Lua that exactly one value on the
    // stack is the result; a getter that pushed a value but returned 0 would give the script
    // nothing.
    LuaDLL.lua_pushnumber(L, obj.startDelay);
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int set_startDelay(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    // Slot 2 holds the new value, narrowed to float, so 0.1 is stored as the nearest float. Under
    // standard Lua a missing or non-numeric argument reads as 0, which makes a bare set_startDelay
    // call reset the delay to 0. A setter pushes nothing and returns 0.
    obj.startDelay = (float)LuaDLL.lua_tonumber(L, 2);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_isPlaying(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    // isPlaying, isStopped and isPaused are only read here; Register exposes no setter for any of
    // the three.
    LuaDLL.lua_pushboolean(L, obj.isPlaying);
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_isStopped(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    LuaDLL.lua_pushboolean(L, obj.isStopped);
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_isPaused(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    LuaDLL.lua_pushboolean(L, obj.isPaused);
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_loop(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    LuaDLL.lua_pushboolean(L, obj.loop);
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int set_loop(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    // lua_toboolean follows Lua truthiness: only nil, false or a missing argument give false, so
    // passing the number 0 turns looping on.
    obj.loop = LuaDLL.lua_toboolean(L, 2);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_playOnAwake(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    LuaDLL.lua_pushboolean(L, obj.playOnAwake);
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int set_playOnAwake(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    obj.playOnAwake = LuaDLL.lua_toboolean(L, 2);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_time(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    LuaDLL.lua_pushnumber(L, obj.time);
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int set_time(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    obj.time = (float)LuaDLL.lua_tonumber(L, 2);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_duration(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    // Register exposes no set_duration, so scripts can read duration but not change it through
    // this table.
    LuaDLL.lua_pushnumber(L, obj.duration);
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_playbackSpeed(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    LuaDLL.lua_pushnumber(L, obj.playbackSpeed);
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int set_playbackSpeed(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    obj.playbackSpeed = (float)LuaDLL.lua_tonumber(L, 2);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_particleCount(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    // particleCount is an int and is pushed as a Lua integer, so scripts get a whole number rather
    // than a float.
    LuaDLL.lua_pushinteger(L, obj.particleCount);
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_safeCollisionEventSize(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    // A script can use this value as the length of the table it passes to GetCollisionEvents,
    // because that callback sizes its event buffer from the table's length.
    LuaDLL.lua_pushinteger(L, obj.safeCollisionEventSize);
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_enableEmission(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    LuaDLL.lua_pushboolean(L, obj.enableEmission);
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int set_enableEmission(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    obj.enableEmission = LuaDLL.lua_toboolean(L, 2);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_emissionRate(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    LuaDLL.lua_pushnumber(L, obj.emissionRate);
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int set_emissionRate(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    obj.emissionRate = (float)LuaDLL.lua_tonumber(L, 2);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_startSpeed(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    LuaDLL.lua_pushnumber(L, obj.startSpeed);
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int set_startSpeed(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    obj.startSpeed = (float)LuaDLL.lua_tonumber(L, 2);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_startSize(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    LuaDLL.lua_pushnumber(L, obj.startSize);
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int set_startSize(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    obj.startSize = (float)LuaDLL.lua_tonumber(L, 2);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_startColor(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    // startColor is a struct, so the getter yields a copy. The Lua object wraps that copy under
    // the type name Color, and changing it from Lua does not alter the particle system until it is
    // passed back through set_startColor.
    LuaStatic.addGameObject2Lua(L, obj.startColor, "Color");
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int set_startColor(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    // A nil or absent slot 2 resets the color to default(Color), with all four channels 0, which
    // is transparent black.
    if(!LuaDLL.lua_isnoneornil(L, 2)) {
        // Slot 2 must resolve to a boxed Color; any other type makes the unboxing cast throw an
        // InvalidCastException instead of raising a Lua error.
        obj.startColor = (Color)Funcs.GetObj(L, 2);
    } else {
        obj.startColor = default(Color);
    }
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_startRotation(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    LuaDLL.lua_pushnumber(L, obj.startRotation);
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int set_startRotation(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    obj.startRotation = (float)LuaDLL.lua_tonumber(L, 2);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_startLifetime(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    LuaDLL.lua_pushnumber(L, obj.startLifetime);
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int set_startLifetime(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    obj.startLifetime = (float)LuaDLL.lua_tonumber(L, 2);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_gravityModifier(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    LuaDLL.lua_pushnumber(L, obj.gravityModifier);
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int set_gravityModifier(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    obj.gravityModifier = (float)LuaDLL.lua_tonumber(L, 2);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_maxParticles(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    // The int property is pushed as a Lua integer; set_maxParticles below reads it back the same
    // way.
    LuaDLL.lua_pushinteger(L, obj.maxParticles);
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int set_maxParticles(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    // A Lua number with a fractional part is narrowed by lua_tointeger, for example 10.7 becomes
    // 10 or 11 depending on the Lua build.
    obj.maxParticles = LuaDLL.lua_tointeger(L, 2);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_simulationSpace(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    // The enum is pushed as its underlying integer, so scripts see and compare numbers, not names.
    LuaDLL.lua_pushinteger(L, (int)obj.simulationSpace);
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int set_simulationSpace(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    // The integer is cast straight back to the enum, the reverse of get_simulationSpace, so
    // scripts pass the same numeric values that the getter returns.
    obj.simulationSpace = (ParticleSystemSimulationSpace)LuaDLL.lua_tointeger(L, 2);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_randomSeed(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    // randomSeed is a uint; every uint value fits a double exactly, so a seed read here passes
    // unchanged through set_randomSeed.
    LuaDLL.lua_pushnumber(L, obj.randomSeed);
    return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int set_randomSeed(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    // The double-to-uint cast truncates toward zero, so passing 42.9 stores seed 42.
    obj.randomSeed = (uint)LuaDLL.lua_tonumber(L, 2);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int SetParticles(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    ParticleSystem.Particle[] arg0 = null;
    List<ParticleSystem.Particle> arr0 = new List<ParticleSystem.Particle>();
    // The array is as long as the length that lua_objlen reports for the table in slot 2, so each
    // index from 1 to that length becomes one element; an empty table gives an empty array.
    int size0 = LuaDLL.lua_objlen(L, 2);
    for(int i = 0; i < size0; i ++)
    {
        ParticleSystem.Particle ui0 = default(ParticleSystem.Particle);
        // Lua arrays start at 1, hence i + 1. lua_gettable pops the key and pushes the value,
        // reading from the table by its absolute index 2, so the lookup does not depend on what
        // else is on the stack.
        LuaDLL.lua_pushinteger(L, i + 1);
        LuaDLL.lua_gettable(L, 2);
        // A nil entry inside the reported length becomes a zeroed Particle rather than an error.
        // For example, with length 3 and entry 2 nil, array element 1 is a default Particle and
        // elements 0 and 2 come from the table.
        if(!LuaDLL.lua_isnoneornil(L, -1)) {
            ui0 = (ParticleSystem.Particle)Funcs.GetObj(L, -1);
        } else {
        ui0 = new ParticleSystem.Particle();
        }
        // Popping the value after every pass keeps the stack height constant, so the next pass
        // again finds the looked-up value at -1.
        LuaDLL.lua_pop(L, 1);
        arr0.Add(ui0);
    }
    arg0 = arr0.ToArray();
    int arg1 = 0;
    // Slot 3 is the count handed to the engine alongside the array; this callback does not compare
    // it with the array length.
    arg1 = LuaDLL.lua_tointeger(L, 3);
    obj.SetParticles(arg0, arg1);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int GetParticles(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    ParticleSystem.Particle[] arg0 = null;
    List<ParticleSystem.Particle> arr0 = new List<ParticleSystem.Particle>();
    // The table's length sets the buffer size. With 100 entries the engine can write at most 100
    // particles, and o then says how many it wrote.
    int size0 = LuaDLL.lua_objlen(L, 2);
    for(int i = 0; i < size0; i ++)
    {
        ParticleSystem.Particle ui0 = default(ParticleSystem.Particle);
        LuaDLL.lua_pushinteger(L, i + 1);
        // Unlike SetParticles this lookup uses the relative index -2, the slot just below the
        // pushed key. That is the table only while it is the topmost value on the stack, so
        // callers must pass nothing after it.
        LuaDLL.lua_gettable(L, -2);
        if(!LuaDLL.lua_isnoneornil(L, -1)) {
            ui0 = (ParticleSystem.Particle)Funcs.GetObj(L, -1);
        } else {
        ui0 = new ParticleSystem.Particle();
        }
        LuaDLL.lua_pop(L, 1);
        arr0.Add(ui0);
    }
    arg0 = arr0.ToArray();
    // The particles the C# array receives are copied back into the script table, and the count
    // is returned.
    int o = obj.GetParticles(arg0);
    Funcs.SetArray(L, 2, arg0, 0, o);
    LuaDLL.lua_pushinteger(L, o);
return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int GetCollisionEvents(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    GameObject arg0 = null;
    // A nil or absent slot 2 passes a null GameObject to the engine. Any other value must resolve
    // to a GameObject or the cast throws.
    if(!LuaDLL.lua_isnoneornil(L, 2)) {
        arg0 = (GameObject)Funcs.GetObj(L, 2);
    } else {
    arg0 = null;
    }
    ParticleSystem.CollisionEvent[] arg1 = null;
    List<ParticleSystem.CollisionEvent> arr1 = new List<ParticleSystem.CollisionEvent>();
    // The buffer size equals the script table's length. The events the engine fills in are
    // copied back into the script table, and the count is returned.
    int size1 = LuaDLL.lua_objlen(L, 3);
    for(int i = 0; i < size1; i ++)
    {
        ParticleSystem.CollisionEvent ui1 = default(ParticleSystem.CollisionEvent);
        LuaDLL.lua_pushinteger(L, i + 1);
        // As in GetParticles, -2 reaches the table in slot 3 only when it is the last argument; a
        // fourth argument would shift the lookups onto that value instead.
        LuaDLL.lua_gettable(L, -2);
        if(!LuaDLL.lua_isnoneornil(L, -1)) {
            ui1 = (ParticleSystem.CollisionEvent)Funcs.GetObj(L, -1);
        } else {
        ui1 = new ParticleSystem.CollisionEvent();
        }
        LuaDLL.lua_pop(L, 1);
        arr1.Add(ui1);
    }
    arg1 = arr1.ToArray();
    // o counts the events the engine wrote into the array, so with a 4-entry table and 2 events, o
    // is 2 and the script receives 2 as its result.
    int o = obj.GetCollisionEvents(arg0, arg1);
    Funcs.SetArray(L, 3, arg1, 0, o);
    LuaDLL.lua_pushinteger(L, o);
return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int Simulate(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    float arg0 = 0f;
    // Lua cannot choose among C# overloads, so each engine Simulate overload gets its own name:
    // Simulate reads the time and one flag, Simulate_2 only the time, and Simulate_3 the time and
    // two flags. A missing time reads as 0 under standard Lua.
    arg0 = (float)LuaDLL.lua_tonumber(L, 2);
    bool arg1 = false;
    arg1 = LuaDLL.lua_toboolean(L, 3);
    obj.Simulate(arg0, arg1);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int Simulate_2(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    float arg0 = 0f;
    arg0 = (float)LuaDLL.lua_tonumber(L, 2);
    obj.Simulate(arg0);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int Simulate_3(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    float arg0 = 0f;
    arg0 = (float)LuaDLL.lua_tonumber(L, 2);
    bool arg1 = false;
    arg1 = LuaDLL.lua_toboolean(L, 3);
    bool arg2 = false;
    arg2 = LuaDLL.lua_toboolean(L, 4);
    // Flags left out by the script read as false, so Simulate_3 with only a time passes false for
    // both flags.
    obj.Simulate(arg0, arg1, arg2);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int Play(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    obj.Play();
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int Play_2(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    bool arg0 = false;
    // Play_2 hands the engine the flag from slot 2, and a missing flag reads as false. The
    // parameterless Play instead uses the engine's own default, so Play_2 without a flag is not
    // the same call as Play.
    arg0 = LuaDLL.lua_toboolean(L, 2);
    obj.Play(arg0);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int Stop(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    obj.Stop();
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int Stop_2(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    bool arg0 = false;
    arg0 = LuaDLL.lua_toboolean(L, 2);
    // As with Play_2, an absent slot 2 sends false to the engine rather than the engine's own
    // default for Stop.
    obj.Stop(arg0);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int Pause(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    obj.Pause();
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int Pause_2(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    bool arg0 = false;
    arg0 = LuaDLL.lua_toboolean(L, 2);
    // An absent slot 2 sends false; scripts that want the engine's default should call Pause
    // instead.
    obj.Pause(arg0);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int Clear(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    obj.Clear();
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int Clear_2(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    bool arg0 = false;
    arg0 = LuaDLL.lua_toboolean(L, 2);
    // An absent slot 2 sends false to the engine, which can differ from what the parameterless
    // Clear does.
    obj.Clear(arg0);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int IsAlive(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    // The engine's answer is pushed as a Lua boolean, so this callback returns 1 where the void
    // engine calls above return 0.
    bool o = obj.IsAlive();
    LuaDLL.lua_pushboolean(L, o);
return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int IsAlive_2(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    bool arg0 = false;
    arg0 = LuaDLL.lua_toboolean(L, 2);
    // Like the other _2 variants, this reads its flag from slot 2 with Lua truthiness, and a
    // missing flag becomes false.
    bool o = obj.IsAlive(arg0);
    LuaDLL.lua_pushboolean(L, o);
return 1;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int Emit(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    int arg0 = 0;
    // Slot 2 is the particle count read as an integer; a missing count reads as 0 under standard
    // Lua.
    arg0 = LuaDLL.lua_tointeger(L, 2);
    obj.Emit(arg0);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int Emit_2(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    
    Vector3 arg0 = default(Vector3);
    // Slots 2 and 3 are read as Vector3 values by LuaStatic.ReadVector3FromLua, and slots 4 and 5
    // as floats, matching the engine's five-argument Emit of position, velocity, size, lifetime
    // and color.
    arg0 = LuaStatic.ReadVector3FromLua(L, 2);
    Vector3 arg1 = default(Vector3);
    arg1 = LuaStatic.ReadVector3FromLua(L, 3);
    float arg2 = 0f;
    arg2 = (float)LuaDLL.lua_tonumber(L, 4);
    float arg3 = 0f;
    arg3 = (float)LuaDLL.lua_tonumber(L, 5);
    Color32 arg4 = default(Color32);
    // Without slot 6 the color is new Color32(), with all four bytes 0, which is fully transparent
    // black. A non-nil slot 6 must resolve to a boxed Color32 or the cast throws.
    if(!LuaDLL.lua_isnoneornil(L, 6)) {
        arg4 = (Color32)Funcs.GetObj(L, 6);
    } else {
        arg4 = new Color32();
    }
    obj.Emit(arg0, arg1, arg2, arg3, arg4);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int Emit_3(IntPtr L)
{
    ParticleSystem obj = Funcs.GetObj(L, 1) as ParticleSystem;
    if(obj == null) {
        LuaStatic.traceback(L, "nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    ParticleSystem.Particle arg0 = default(ParticleSystem.Particle);
    // A nil or absent slot 2 emits a default Particle; otherwise slot 2 must resolve to a boxed
    // ParticleSystem.Particle.
    if(!LuaDLL.lua_isnoneornil(L, 2)) {
        arg0 = (ParticleSystem.Particle)Funcs.GetObj(L, 2);
    } else {
        arg0 = new ParticleSystem.Particle();
    }
    obj.Emit(arg0);
    return 0;
}

[MonoPInvokeCallback(typeof(LuaCSFunction))]
public static int get_isnil(IntPtr L)
{
    // The userdata address in slot 1, converted to a long, is the key under which objs holds the
    // managed object. Unlike every other callback here, this one raises no error for a missing
    // object and instead answers true or false.
    IntPtr unityobj = LuaDLL.lua_touserdata(L, 1);
    ParticleSystem entity = null;
    object o = null;
    if (objs.TryGetValue(unityobj.ToInt64(), out o))
        {
            entity = (ParticleSystem)o;
            // Unity's overloaded == makes a ParticleSystem that has been destroyed but is still
            // listed in objs report true. An entry of another type would make the cast above
            // throw.
            LuaDLL.lua_pushboolean(L, entity == null);        
        }
        else
        {
            // An address not present in objs is reported as nil too, so scripts cannot tell an
            // unknown object from a destroyed one.
            LuaDLL.lua_pushboolean(L, true);   
        }
    return 1;
}




public static void Register(IntPtr L)
{
    // Each pushstdcallcfunction leaves the callback at -1 with the method table at -2; setfield
    // then pops the callback into the table, so -2 names the table at every step. Every
    // Lua-visible name equals the C# method name.
    LuaDLL.lua_newtable(L);
    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_startDelay));
    LuaDLL.lua_setfield(L, -2, "get_startDelay");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_startDelay));
    LuaDLL.lua_setfield(L, -2, "set_startDelay");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_isPlaying));
    LuaDLL.lua_setfield(L, -2, "get_isPlaying");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_isStopped));
    LuaDLL.lua_setfield(L, -2, "get_isStopped");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_isPaused));
    LuaDLL.lua_setfield(L, -2, "get_isPaused");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_loop));
    LuaDLL.lua_setfield(L, -2, "get_loop");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_loop));
    LuaDLL.lua_setfield(L, -2, "set_loop");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_playOnAwake));
    LuaDLL.lua_setfield(L, -2, "get_playOnAwake");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_playOnAwake));
    LuaDLL.lua_setfield(L, -2, "set_playOnAwake");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_time));
    LuaDLL.lua_setfield(L, -2, "get_time");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_time));
    LuaDLL.lua_setfield(L, -2, "set_time");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_duration));
    LuaDLL.lua_setfield(L, -2, "get_duration");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_playbackSpeed));
    LuaDLL.lua_setfield(L, -2, "get_playbackSpeed");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_playbackSpeed));
    LuaDLL.lua_setfield(L, -2, "set_playbackSpeed");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_particleCount));
    LuaDLL.lua_setfield(L, -2, "get_particleCount");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_safeCollisionEventSize));
    LuaDLL.lua_setfield(L, -2, "get_safeCollisionEventSize");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_enableEmission));
    LuaDLL.lua_setfield(L, -2, "get_enableEmission");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_enableEmission));
    LuaDLL.lua_setfield(L, -2, "set_enableEmission");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_emissionRate));
    LuaDLL.lua_setfield(L, -2, "get_emissionRate");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_emissionRate));
    LuaDLL.lua_setfield(L, -2, "set_emissionRate");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_startSpeed));
    LuaDLL.lua_setfield(L, -2, "get_startSpeed");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_startSpeed));
    LuaDLL.lua_setfield(L, -2, "set_startSpeed");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_startSize));
    LuaDLL.lua_setfield(L, -2, "get_startSize");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_startSize));
    LuaDLL.lua_setfield(L, -2, "set_startSize");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_startColor));
    LuaDLL.lua_setfield(L, -2, "get_startColor");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_startColor));
    LuaDLL.lua_setfield(L, -2, "set_startColor");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_startRotation));
    LuaDLL.lua_setfield(L, -2, "get_startRotation");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_startRotation));
    LuaDLL.lua_setfield(L, -2, "set_startRotation");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_startLifetime));
    LuaDLL.lua_setfield(L, -2, "get_startLifetime");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_startLifetime));
    LuaDLL.lua_setfield(L, -2, "set_startLifetime");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_gravityModifier));
    LuaDLL.lua_setfield(L, -2, "get_gravityModifier");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_gravityModifier));
    LuaDLL.lua_setfield(L, -2, "set_gravityModifier");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_maxParticles));
    LuaDLL.lua_setfield(L, -2, "get_maxParticles");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_maxParticles));
    LuaDLL.lua_setfield(L, -2, "set_maxParticles");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_simulationSpace));
    LuaDLL.lua_setfield(L, -2, "get_simulationSpace");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_simulationSpace));
    LuaDLL.lua_setfield(L, -2, "set_simulationSpace");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_randomSeed));
    LuaDLL.lua_setfield(L, -2, "get_randomSeed");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(set_randomSeed));
    LuaDLL.lua_setfield(L, -2, "set_randomSeed");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(SetParticles));
    LuaDLL.lua_setfield(L, -2, "SetParticles");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetParticles));
    LuaDLL.lua_setfield(L, -2, "GetParticles");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(GetCollisionEvents));
    LuaDLL.lua_setfield(L, -2, "GetCollisionEvents");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(Simulate));
    LuaDLL.lua_setfield(L, -2, "Simulate");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(Simulate_2));
    LuaDLL.lua_setfield(L, -2, "Simulate_2");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(Simulate_3));
    LuaDLL.lua_setfield(L, -2, "Simulate_3");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(Play));
    LuaDLL.lua_setfield(L, -2, "Play");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(Play_2));
    LuaDLL.lua_setfield(L, -2, "Play_2");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(Stop));
    LuaDLL.lua_setfield(L, -2, "Stop");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(Stop_2));
    LuaDLL.lua_setfield(L, -2, "Stop_2");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(Pause));
    LuaDLL.lua_setfield(L, -2, "Pause");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(Pause_2));
    LuaDLL.lua_setfield(L, -2, "Pause_2");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(Clear));
    LuaDLL.lua_setfield(L, -2, "Clear");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(Clear_2));
    LuaDLL.lua_setfield(L, -2, "Clear_2");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(IsAlive));
    LuaDLL.lua_setfield(L, -2, "IsAlive");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(IsAlive_2));
    LuaDLL.lua_setfield(L, -2, "IsAlive_2");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(Emit));
    LuaDLL.lua_setfield(L, -2, "Emit");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(Emit_2));
    LuaDLL.lua_setfield(L, -2, "Emit_2");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(Emit_3));
    LuaDLL.lua_setfield(L, -2, "Emit_3");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(get_isnil));
    LuaDLL.lua_setfield(L, -2, "get_isnil");

    // unbind is the only entry not defined in this class; it maps to
    // LuaStatic.removeGameObjectFrameCache.
    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.removeGameObjectFrameCache));
    LuaDLL.lua_setfield(L, -2, "unbind");

    // Duplicating the table first lets setglobal pop the copy while the original stays on top,
    // giving stack [mt] after the global is set.
    LuaDLL.lua_pushvalue(L, -1);
    LuaDLL.lua_setglobal(L, "mtParticleSystem");

    // Stack [mt, t2] becomes [mt, t2, mt] after pushvalue. setfield stores mt as t2.__index and
    // pops the copy, and setglobal then pops t2 into mtpParticleSystem, leaving [mt].
    LuaDLL.lua_newtable(L);
    LuaDLL.lua_pushvalue(L, -2);
    LuaDLL.lua_setfield(L, -2, "__index");
    LuaDLL.lua_setglobal(L, "mtpParticleSystem");

    // Popping the method table leaves the stack as Register found it.
    LuaDLL.lua_pop(L, 1);
}

public static void SetMtLink(IntPtr L)
{
    // Stack after both lookups is [mt, mtpComponent]. setmetatable pops mtpComponent and makes it
    // mt's metatable, so names missing from mt are looked up through mtpComponent's metamethods.
    // If either global is missing at this point, the steps below act on nil.
    LuaDLL.lua_getglobal(L, "mtParticleSystem");
    LuaDLL.lua_getglobal(L, "mtpComponent");
    LuaDLL.lua_setmetatable(L, -2);
    // The new table T, with name set to ParticleSystem and __gc bound to LuaStatic.GameObjectGC,
    // gives stack [mt, T].
    LuaDLL.lua_newtable(L);
    LuaDLL.lua_pushstring(L, "ParticleSystem");
    LuaDLL.lua_setfield(L, -2, "name");

    LuaDLL.lua_pushstdcallcfunction(L, new LuaCSFunction(LuaStatic.GameObjectGC));
    LuaDLL.lua_setfield(L, -2, "__gc");
    LuaDLL.lua_newtable(L);
    // Stack is [mt, T, U, createcstable]. Each pushvalue -4 copies the value four below the top,
    // and the top grows by one each time, so the three pushes copy mt, then T, then U in that
    // order.
    LuaDLL.lua_getglobal(L, "createcstable");
    LuaDLL.lua_pushvalue(L, -4);
    LuaDLL.lua_pushvalue(L, -4);
    LuaDLL.lua_pushvalue(L, -4);
    // pcall with 3 arguments and 0 results pops the function and its three copies, leaving [mt, T,
    // U].
    LuaDLL.lua_pcall(L, 3, 0, 0);
    // setmetatable pops U and makes it T's metatable, and setglobal then pops T into the global
    // ParticleSystem, leaving [mt].
    LuaDLL.lua_setmetatable(L, -2);
    LuaDLL.lua_setglobal(L, "ParticleSystem");

    // Popping mt leaves the stack as SetMtLink found it.
    LuaDLL.lua_pop(L, 1);
}
}
}
