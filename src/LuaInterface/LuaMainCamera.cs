/*
 * Exposes MainCamera's static camera state and operations to Lua as C callbacks. Each callback
 * reads its arguments from Lua stack slots starting at 1, with no self argument, then calls or
 * assigns the matching MainCamera member. It pushes any results and returns how many it pushed.
 * Register must run first: it gathers the callbacks into a table published as the global
 * mtMainCamera and wraps that table as the __index of mtpMainCamera. SetMtLink then reads
 * mtMainCamera back and publishes the global MainCamera table through createcstable.
 */
using System;
using System.Collections.Generic;

namespace LuaInterface {
public class LuaMainCamera {
  /// <summary>
  /// The field copies the reference, so it is the same dictionary instance as LuaStatic.objs, not a
  /// snapshot of it.
  /// </summary>
  public static readonly Dictionary<long, object> objs = LuaStatic.objs;
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int get_s_controledCamera(IntPtr L)
  {
    // A null camera still goes through addGameObject2Lua, with an empty type name, so Lua gets a
    // value in both cases; a live reference is tagged Camera.
    if(MainCamera.s_controledCamera==null)
        LuaStatic.addGameObject2Lua(L,null,string.Empty);
    else
        LuaStatic.addGameObject2Lua(L,MainCamera.s_controledCamera,"Camera");
    return 1;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int set_s_controledCamera(IntPtr L)
  {
    // The value comes from slot 1 because the property is static and has no self argument. None or
    // nil clears it. Anything else goes through an explicit cast, so an object of another type
    // throws InvalidCastException instead of becoming null.
    if(!LuaDLL.lua_isnoneornil(L,1))
      MainCamera.s_controledCamera=(UnityEngine.Camera)Funcs.GetObj(L,1);
    else
      MainCamera.s_controledCamera=null;
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int get_automovemode(IntPtr L)
  {
    // The returned 1 is the number of values pushed for Lua; every setter pushes nothing and
    // returns 0.
    LuaDLL.lua_pushboolean(L,MainCamera.automovemode);
    return 1;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int set_automovemode(IntPtr L)
  {
    // lua_toboolean treats only nil and false as false, so a missing argument turns the mode off
    // and any number, 0 included, turns it on.
    MainCamera.automovemode=LuaDLL.lua_toboolean(L,1);
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int get_hostrunspeed(IntPtr L)
  {
    LuaDLL.lua_pushnumber(L,MainCamera.hostrunspeed);
    return 1;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int set_hostrunspeed(IntPtr L)
  {
    // lua_tonumber gives 0 for a missing or non-numeric argument, and the double is narrowed to
    // float, so calling with no value sets the speed to 0.
    MainCamera.hostrunspeed=(float)LuaDLL.lua_tonumber(L,1);
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int get_targethei(IntPtr L)
  {
    LuaDLL.lua_pushnumber(L,MainCamera.targethei);
    return 1;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int set_targethei(IntPtr L)
  {
    MainCamera.targethei=(float)LuaDLL.lua_tonumber(L,1);
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int get_host(IntPtr L)
  {
    if(MainCamera.host==null)
        LuaStatic.addGameObject2Lua(L,null,string.Empty);
    else
        LuaStatic.addGameObject2Lua(L,MainCamera.host,"GameObject");
    return 1;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int set_host(IntPtr L)
  {
    if(!LuaDLL.lua_isnoneornil(L,1))
      MainCamera.host=(UnityEngine.GameObject)Funcs.GetObj(L,1);
    else
      MainCamera.host=null;
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int get_cgfollowmode(IntPtr L)
  {
    LuaDLL.lua_pushboolean(L,MainCamera.cgfollowmode);
    return 1;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int set_cgfollowmode(IntPtr L)
  {
    MainCamera.cgfollowmode=LuaDLL.lua_toboolean(L,1);
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int get_isLoginCam(IntPtr L)
  {
    LuaDLL.lua_pushboolean(L,MainCamera.isLoginCam);
    return 1;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int set_isLoginCam(IntPtr L)
  {
    MainCamera.isLoginCam=LuaDLL.lua_toboolean(L,1);
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int get_eHomeCam(IntPtr L)
  {
    LuaDLL.lua_pushinteger(L,(int)MainCamera.eHomeCam);
    return 1;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int set_eHomeCam(IntPtr L)
  {
    // The integer is cast straight to HOME_CAM_OP, and C# does not check that it names a defined
    // member, so any integer is stored as given; the getter pushes it back as the same integer.
    MainCamera.eHomeCam=(HOME_CAM_OP)LuaDLL.lua_tointeger(L,1);
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int get_minpitch(IntPtr L)
  {
    LuaDLL.lua_pushnumber(L,MainCamera.minpitch);
    return 1;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int set_minpitch(IntPtr L)
  {
    MainCamera.minpitch=(float)LuaDLL.lua_tonumber(L,1);
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int get_maxpitch(IntPtr L)
  {
    LuaDLL.lua_pushnumber(L,MainCamera.maxpitch);
    return 1;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int set_maxpitch(IntPtr L)
  {
    MainCamera.maxpitch=(float)LuaDLL.lua_tonumber(L,1);
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int resetcamera(IntPtr L)
  {
    // Each wrapper starts from its parameter's default and then overwrites it from the stack, so
    // an absent argument reaches MainCamera as false or 0.
    bool p1=(false);
    p1=LuaDLL.lua_toboolean(L,1);
    MainCamera.resetcamera(p1);
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int SetMinMaxDist(IntPtr L)
  {
    float p1=(0);
    // Slots map to parameters in order: SetMinMaxDist(2, 10) from Lua reaches MainCamera as p1 =
    // 2f and p2 = 10f.
    p1=(float)LuaDLL.lua_tonumber(L,1);
    float p2=(0);
    p2=(float)LuaDLL.lua_tonumber(L,2);
    MainCamera.SetMinMaxDist(p1,p2);
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int ChangeDestDist(IntPtr L)
  {
    float p1=(0);
    p1=(float)LuaDLL.lua_tonumber(L,1);
    MainCamera.ChangeDestDist(p1);
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int EnableChangeDist(IntPtr L)
  {
    bool p1=(false);
    p1=LuaDLL.lua_toboolean(L,1);
    MainCamera.EnableChangeDist(p1);
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int ChangeYawDeg(IntPtr L)
  {
    // The layout is a number, a boolean and a number in slots 1 to 3; ChangePitchDeg below reads
    // the same layout.
    float p1=(0);
    p1=(float)LuaDLL.lua_tonumber(L,1);
    bool p2=(false);
    p2=LuaDLL.lua_toboolean(L,2);
    float p3=(0);
    p3=(float)LuaDLL.lua_tonumber(L,3);
    MainCamera.ChangeYawDeg(p1,p2,p3);
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int ChangePitchDeg(IntPtr L)
  {
    float p1=(0);
    p1=(float)LuaDLL.lua_tonumber(L,1);
    bool p2=(false);
    p2=LuaDLL.lua_toboolean(L,2);
    float p3=(0);
    p3=(float)LuaDLL.lua_tonumber(L,3);
    MainCamera.ChangePitchDeg(p1,p2,p3);
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int SetCameraParam(IntPtr L)
  {
    float p1=(0);
    p1=(float)LuaDLL.lua_tonumber(L,1);
    float p2=(0);
    p2=(float)LuaDLL.lua_tonumber(L,2);
    float p3=(0);
    p3=(float)LuaDLL.lua_tonumber(L,3);
    MainCamera.SetCameraParam(p1,p2,p3);
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int SetParamByPosAndDir(IntPtr L)
  {
    // Each of the three vectors is read from its own stack slot, 1 to 3.
    UnityEngine.Vector3 p1=LuaStatic.ReadVector3FromLua(L,1);
    UnityEngine.Vector3 p2=LuaStatic.ReadVector3FromLua(L,2);
    UnityEngine.Vector3 p3=LuaStatic.ReadVector3FromLua(L,3);
    MainCamera.SetParamByPosAndDir(p1,p2,p3);
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int SetLookRefBone(IntPtr L)
  {
    // None or nil passes a null GameObject, and slot 2 supplies the name string.
    UnityEngine.GameObject p1=null;
    if(!LuaDLL.lua_isnoneornil(L,1))
      p1=(UnityEngine.GameObject)Funcs.GetObj(L,1);
    else
      p1=null;
    string p2=null;
    p2=LuaDLL.lua_tostring(L,2);
    MainCamera.SetLookRefBone(p1,p2);
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int StopLookAtBone(IntPtr L)
  {
    MainCamera.StopLookAtBone();
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int SetDestPos(IntPtr L)
  {
    UnityEngine.Vector3 p1=LuaStatic.ReadVector3FromLua(L,1);
    float p2=(0);
    p2=(float)LuaDLL.lua_tonumber(L,2);
    bool p3=(false);
    p3=LuaDLL.lua_toboolean(L,3);
    // Pushes the boolean that MainCamera.SetDestPos returns, so Lua gets one result; slot 3 reads
    // as false when absent.
    bool r1=MainCamera.SetDestPos(p1,p2,p3);
    LuaDLL.lua_pushboolean(L,r1);
    return 1;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int ChangeHostBind(IntPtr L)
  {
    UnityEngine.GameObject p1=null;
    if(!LuaDLL.lua_isnoneornil(L,1))
      p1=(UnityEngine.GameObject)Funcs.GetObj(L,1);
    else
      p1=null;
    MainCamera.ChangeHostBind(p1);
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int ChangeLookAtGo(IntPtr L)
  {
    UnityEngine.GameObject p1=null;
    if(!LuaDLL.lua_isnoneornil(L,1))
      p1=(UnityEngine.GameObject)Funcs.GetObj(L,1);
    else
      p1=null;
    MainCamera.ChangeLookAtGo(p1);
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int ResetOffset(IntPtr L)
  {
    MainCamera.ResetOffset();
    return 0;
  }
  public static void  Register(IntPtr L)
  {
    // Each push and setfield pair stores a callback in the table at index -2 under the given name
    // and pops the callback. These names are the keys Lua scripts call, so renaming one changes
    // the script-facing API.
    LuaDLL.lua_newtable(L);
    LuaDLL.lua_pushstdcallcfunction(L,get_s_controledCamera);
    LuaDLL.lua_setfield(L, -2,"get_s_controledCamera");
    LuaDLL.lua_pushstdcallcfunction(L,set_s_controledCamera);
    LuaDLL.lua_setfield(L, -2,"set_s_controledCamera");
    LuaDLL.lua_pushstdcallcfunction(L,get_automovemode);
    LuaDLL.lua_setfield(L, -2,"get_automovemode");
    LuaDLL.lua_pushstdcallcfunction(L,set_automovemode);
    LuaDLL.lua_setfield(L, -2,"set_automovemode");
    LuaDLL.lua_pushstdcallcfunction(L,get_hostrunspeed);
    LuaDLL.lua_setfield(L, -2,"get_hostrunspeed");
    LuaDLL.lua_pushstdcallcfunction(L,set_hostrunspeed);
    LuaDLL.lua_setfield(L, -2,"set_hostrunspeed");
    LuaDLL.lua_pushstdcallcfunction(L,get_targethei);
    LuaDLL.lua_setfield(L, -2,"get_targethei");
    LuaDLL.lua_pushstdcallcfunction(L,set_targethei);
    LuaDLL.lua_setfield(L, -2,"set_targethei");
    LuaDLL.lua_pushstdcallcfunction(L,get_host);
    LuaDLL.lua_setfield(L, -2,"get_host");
    LuaDLL.lua_pushstdcallcfunction(L,set_host);
    LuaDLL.lua_setfield(L, -2,"set_host");
    LuaDLL.lua_pushstdcallcfunction(L,get_cgfollowmode);
    LuaDLL.lua_setfield(L, -2,"get_cgfollowmode");
    LuaDLL.lua_pushstdcallcfunction(L,set_cgfollowmode);
    LuaDLL.lua_setfield(L, -2,"set_cgfollowmode");
    LuaDLL.lua_pushstdcallcfunction(L,get_isLoginCam);
    LuaDLL.lua_setfield(L, -2,"get_isLoginCam");
    LuaDLL.lua_pushstdcallcfunction(L,set_isLoginCam);
    LuaDLL.lua_setfield(L, -2,"set_isLoginCam");
    LuaDLL.lua_pushstdcallcfunction(L,get_eHomeCam);
    LuaDLL.lua_setfield(L, -2,"get_eHomeCam");
    LuaDLL.lua_pushstdcallcfunction(L,set_eHomeCam);
    LuaDLL.lua_setfield(L, -2,"set_eHomeCam");
    LuaDLL.lua_pushstdcallcfunction(L,get_minpitch);
    LuaDLL.lua_setfield(L, -2,"get_minpitch");
    LuaDLL.lua_pushstdcallcfunction(L,set_minpitch);
    LuaDLL.lua_setfield(L, -2,"set_minpitch");
    LuaDLL.lua_pushstdcallcfunction(L,get_maxpitch);
    LuaDLL.lua_setfield(L, -2,"get_maxpitch");
    LuaDLL.lua_pushstdcallcfunction(L,set_maxpitch);
    LuaDLL.lua_setfield(L, -2,"set_maxpitch");
    LuaDLL.lua_pushstdcallcfunction(L,resetcamera);
    LuaDLL.lua_setfield(L, -2,"resetcamera");
    LuaDLL.lua_pushstdcallcfunction(L,SetMinMaxDist);
    LuaDLL.lua_setfield(L, -2,"SetMinMaxDist");
    LuaDLL.lua_pushstdcallcfunction(L,ChangeDestDist);
    LuaDLL.lua_setfield(L, -2,"ChangeDestDist");
    LuaDLL.lua_pushstdcallcfunction(L,EnableChangeDist);
    LuaDLL.lua_setfield(L, -2,"EnableChangeDist");
    LuaDLL.lua_pushstdcallcfunction(L,ChangeYawDeg);
    LuaDLL.lua_setfield(L, -2,"ChangeYawDeg");
    LuaDLL.lua_pushstdcallcfunction(L,ChangePitchDeg);
    LuaDLL.lua_setfield(L, -2,"ChangePitchDeg");
    LuaDLL.lua_pushstdcallcfunction(L,SetCameraParam);
    LuaDLL.lua_setfield(L, -2,"SetCameraParam");
    LuaDLL.lua_pushstdcallcfunction(L,SetParamByPosAndDir);
    LuaDLL.lua_setfield(L, -2,"SetParamByPosAndDir");
    LuaDLL.lua_pushstdcallcfunction(L,SetLookRefBone);
    LuaDLL.lua_setfield(L, -2,"SetLookRefBone");
    LuaDLL.lua_pushstdcallcfunction(L,LookAtBone);
    LuaDLL.lua_setfield(L, -2,"LookAtBone");
    LuaDLL.lua_pushstdcallcfunction(L,StopLookAtBone);
    LuaDLL.lua_setfield(L, -2,"StopLookAtBone");
    LuaDLL.lua_pushstdcallcfunction(L,SetDestPos);
    LuaDLL.lua_setfield(L, -2,"SetDestPos");
    LuaDLL.lua_pushstdcallcfunction(L,ChangeHostBind);
    LuaDLL.lua_setfield(L, -2,"ChangeHostBind");
    LuaDLL.lua_pushstdcallcfunction(L,ChangeLookAtGo);
    LuaDLL.lua_setfield(L, -2,"ChangeLookAtGo");
    LuaDLL.lua_pushstdcallcfunction(L,ResetOffset);
    LuaDLL.lua_setfield(L, -2,"ResetOffset");
    // unbind maps to the shared LuaStatic.removeGameObjectFrameCache rather than to a MainCamera
    // member.
    LuaDLL.lua_pushstdcallcfunction(L,LuaStatic.removeGameObjectFrameCache);
    LuaDLL.lua_setfield(L, -2,"unbind");
    LuaDLL.lua_pushstdcallcfunction(L,GetCameraParam);
    LuaDLL.lua_setfield(L, -2,"GetCameraParam");
    // The table is duplicated so setglobal consumes one copy while the other stays on the stack to
    // become the __index target below.
    LuaDLL.lua_pushvalue(L,-1);
    LuaDLL.lua_setglobal(L,"mtMainCamera");
    // mtpMainCamera's __index points at mtMainCamera, so a table using it as metatable forwards
    // lookups to these callbacks. The final pop drops the remaining copy and leaves the stack as
    // it was on entry.
    LuaDLL.lua_newtable(L);
    LuaDLL.lua_pushvalue(L,-2);
    LuaDLL.lua_setfield(L,-2,"__index");
    LuaDLL.lua_setglobal(L,"mtpMainCamera");
    LuaDLL.lua_pop(L,1);
  }
  public static void  SetMtLink(IntPtr L)
  {
    LuaDLL.lua_getglobal(L,"mtMainCamera");
    LuaDLL.lua_newtable(L);
    LuaDLL.lua_pushstring(L,"MainCamera");
    LuaDLL.lua_setfield(L, -2,"name");
    LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.GameObjectGC);
    LuaDLL.lua_setfield(L, -2,"__gc");
    // Trace: the stack is now method table, named table, empty table, createcstable, and each
    // pushvalue(-4) copies one of the first three in turn. pcall(3,0,0) calls createcstable with
    // them and pops the function and arguments. setmetatable then makes the empty table the named
    // table's metatable, setglobal publishes the named table as MainCamera, and the pop removes
    // the method table.
    LuaDLL.lua_newtable(L);
    LuaDLL.lua_getglobal(L,"createcstable");
    LuaDLL.lua_pushvalue(L,-4);
    LuaDLL.lua_pushvalue(L,-4);
    LuaDLL.lua_pushvalue(L,-4);
    LuaDLL.lua_pcall(L,3,0,0);
    LuaDLL.lua_setmetatable(L, -2);
    LuaDLL.lua_setglobal(L,"MainCamera");
    LuaDLL.lua_pop(L,1);
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int GetCameraParam(IntPtr L)
  {
    try {
      float p1;
      float p2;
      float p3;
      float p4;
      // The four out values are pushed in the order p1 to p4, matching the return count of 4.
      MainCamera.GetCameraParam(out p1,out p2,out p3,out p4);
      LuaDLL.lua_pushnumber(L,p1);
      LuaDLL.lua_pushnumber(L,p2);
      LuaDLL.lua_pushnumber(L,p3);
      LuaDLL.lua_pushnumber(L,p4);
      return 4;
    }
    catch (Exception e) {
      string sErr=e.ToString();
      LuaStatic.traceback(L,sErr);
      LuaDLL.lua_error(L);
      return 1;
    }
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int LookAtBone(IntPtr L)
  {
    // A none or nil first argument leaves the GameObject null, and slots 3 to 5 read as 0 when
    // absent.
    UnityEngine.GameObject p1 = null;
    if(!LuaDLL.lua_isnoneornil(L,1))
      p1=(UnityEngine.GameObject)Funcs.GetObj(L,1);
    string p2 = LuaDLL.lua_tostring(L,2);
    float p3 = (float)LuaDLL.lua_tonumber(L,3);
    float p4 = (float)LuaDLL.lua_tonumber(L,4);
    float p5 = (float)LuaDLL.lua_tonumber(L,5);
    bool p6 = LuaDLL.lua_toboolean(L,6);
    // This last argument defaults to true: slot 7 is read only when it holds a value, so omitting
    // it or passing nil keeps true, and only false turns it off.
    bool p7 = true;
    if(!LuaDLL.lua_isnoneornil(L,7))
      p7 = LuaDLL.lua_toboolean(L,7);
    MainCamera.LookAtBone(p1,p2,p3,p4,p5,p6,p7);
    return 0;
  }
}
}
