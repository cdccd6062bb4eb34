/*
 * Lets Lua read and write the fields of a MainPostCamera instance, which each accessor takes from
 * stack slot 1 and checks before use. Setters take the new value from slot 2. get_isnil reports
 * whether a userdata still maps to an entry in the shared objs table. Register publishes the
 * callbacks as mtMainPostCamera with an __index wrapper mtpMainPostCamera. SetMtLink must run
 * after Register and after mtpMonoBehaviour exists; it chains the method table to mtpMonoBehaviour
 * and publishes the global MainPostCamera.
 */
using System;
using System.Collections.Generic;

namespace LuaInterface {
public class LuaMainPostCamera {
  /// <summary>
  /// Shares LuaStatic.objs by reference; get_isnil looks userdata addresses up in it.
  /// </summary>
  public static readonly Dictionary<long, object> objs = LuaStatic.objs;
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int get_postShader(IntPtr L)
  {
    MainPostCamera obj;
    // The as cast yields null both when slot 1 holds no object and when it holds another type, so
    // either case raises a Lua error with a nullobj call traceback before any field is touched.
    obj=Funcs.GetObj(L,1) as MainPostCamera;
    if(obj==null)
    {
        LuaStatic.traceback(L,"nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    // A missing shader still goes through the same helper, with an empty type name; a present one
    // is tagged Shader.
    if(obj.postShader==null)
        LuaStatic.addGameObject2Lua(L,null,string.Empty);
    else
        LuaStatic.addGameObject2Lua(L,obj.postShader,"Shader");
    return 1;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int set_postShader(IntPtr L)
  {
    MainPostCamera obj;
    obj=Funcs.GetObj(L,1) as MainPostCamera;
    if(obj==null)
    {
        LuaStatic.traceback(L,"nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    // Slot 2 carries the value because slot 1 is the instance. None or nil clears the shader, and
    // a non-Shader object fails the explicit cast with InvalidCastException.
    if(!LuaDLL.lua_isnoneornil(L,2))
      obj.postShader=(UnityEngine.Shader)Funcs.GetObj(L,2);
    else
      obj.postShader=null;
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int get_PostCullMask(IntPtr L)
  {
    MainPostCamera obj;
    obj=Funcs.GetObj(L,1) as MainPostCamera;
    if(obj==null)
    {
        LuaStatic.traceback(L,"nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    LuaDLL.lua_pushinteger(L,obj.PostCullMask);
    return 1;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int set_PostCullMask(IntPtr L)
  {
    MainPostCamera obj;
    obj=Funcs.GetObj(L,1) as MainPostCamera;
    if(obj==null)
    {
        LuaStatic.traceback(L,"nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    // lua_tointeger turns the Lua number into the integer mask, so a missing value sets the mask
    // to 0.
    obj.PostCullMask=LuaDLL.lua_tointeger(L,2);
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int get_CullMask(IntPtr L)
  {
    MainPostCamera obj;
    obj=Funcs.GetObj(L,1) as MainPostCamera;
    if(obj==null)
    {
        LuaStatic.traceback(L,"nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    LuaDLL.lua_pushinteger(L,obj.CullMask);
    return 1;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int set_CullMask(IntPtr L)
  {
    MainPostCamera obj;
    obj=Funcs.GetObj(L,1) as MainPostCamera;
    if(obj==null)
    {
        LuaStatic.traceback(L,"nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    obj.CullMask=LuaDLL.lua_tointeger(L,2);
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int get_postCam(IntPtr L)
  {
    MainPostCamera obj;
    obj=Funcs.GetObj(L,1) as MainPostCamera;
    if(obj==null)
    {
        LuaStatic.traceback(L,"nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    if(obj.postCam==null)
        LuaStatic.addGameObject2Lua(L,null,string.Empty);
    else
        LuaStatic.addGameObject2Lua(L,obj.postCam,"Camera");
    return 1;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int set_postCam(IntPtr L)
  {
    MainPostCamera obj;
    obj=Funcs.GetObj(L,1) as MainPostCamera;
    if(obj==null)
    {
        LuaStatic.traceback(L,"nullobj call");
        LuaDLL.lua_error(L);
        return 1;
    }
    if(!LuaDLL.lua_isnoneornil(L,2))
      obj.postCam=(UnityEngine.Camera)Funcs.GetObj(L,2);
    else
      obj.postCam=null;
    return 0;
  }
  [MonoPInvokeCallback(typeof(LuaCSFunction))]
  public static int get_isnil(IntPtr L)
  {
    // The userdata address in slot 1, widened to long, is the key into objs; any key with no entry
    // reports true.
    IntPtr ptr=LuaDLL.lua_touserdata(L,1);
    MainPostCamera obj=null;
    object o=null;
    if(objs.TryGetValue(ptr.ToInt64(),out o))
    {
       // A found entry is cast explicitly, so an entry of another type throws; otherwise the
       // result is whether the stored reference compares equal to null.
       obj=(MainPostCamera)o;
       LuaDLL.lua_pushboolean(L,obj==null);
    }
    else
        LuaDLL.lua_pushboolean(L,true);
    return 1;
  }
  public static void  Register(IntPtr L)
  {
    LuaDLL.lua_newtable(L);
    LuaDLL.lua_pushstdcallcfunction(L,get_postShader);
    LuaDLL.lua_setfield(L, -2,"get_postShader");
    LuaDLL.lua_pushstdcallcfunction(L,set_postShader);
    LuaDLL.lua_setfield(L, -2,"set_postShader");
    LuaDLL.lua_pushstdcallcfunction(L,get_PostCullMask);
    LuaDLL.lua_setfield(L, -2,"get_PostCullMask");
    LuaDLL.lua_pushstdcallcfunction(L,set_PostCullMask);
    LuaDLL.lua_setfield(L, -2,"set_PostCullMask");
    LuaDLL.lua_pushstdcallcfunction(L,get_CullMask);
    LuaDLL.lua_setfield(L, -2,"get_CullMask");
    LuaDLL.lua_pushstdcallcfunction(L,set_CullMask);
    LuaDLL.lua_setfield(L, -2,"set_CullMask");
    LuaDLL.lua_pushstdcallcfunction(L,get_postCam);
    LuaDLL.lua_setfield(L, -2,"get_postCam");
    LuaDLL.lua_pushstdcallcfunction(L,set_postCam);
    LuaDLL.lua_setfield(L, -2,"set_postCam");
    LuaDLL.lua_pushstdcallcfunction(L,get_isnil);
    LuaDLL.lua_setfield(L, -2,"get_isnil");
    LuaDLL.lua_pushstdcallcfunction(L,LuaStatic.removeGameObjectFrameCache);
    LuaDLL.lua_setfield(L, -2,"unbind");
    // Duplicated so setglobal consumes one copy while the other becomes the __index of
    // mtpMainPostCamera; the final pop restores the stack.
    LuaDLL.lua_pushvalue(L,-1);
    LuaDLL.lua_setglobal(L,"mtMainPostCamera");
    LuaDLL.lua_newtable(L);
    LuaDLL.lua_pushvalue(L,-2);
    LuaDLL.lua_setfield(L,-2,"__index");
    LuaDLL.lua_setglobal(L,"mtpMainPostCamera");
    LuaDLL.lua_pop(L,1);
  }
  public static void  SetMtLink(IntPtr L)
  {
    LuaDLL.lua_getglobal(L,"mtMainPostCamera");
    // With mtpMonoBehaviour as its metatable, a key missing from mtMainPostCamera is looked up
    // through that table's __index, so the base binding's members stay reachable.
    LuaDLL.lua_getglobal(L,"mtpMonoBehaviour");
    LuaDLL.lua_setmetatable(L, -2);
    // From here the steps match LuaMainCamera.SetMtLink, ending with the named table published as
    // the global MainPostCamera.
    LuaDLL.lua_newtable(L);
    LuaDLL.lua_pushstring(L,"MainPostCamera");
    LuaDLL.lua_setfield(L, -2,"name");
    LuaDLL.lua_pushstdcallcfunction(L, LuaStatic.GameObjectGC);
    LuaDLL.lua_setfield(L, -2,"__gc");
    LuaDLL.lua_newtable(L);
    LuaDLL.lua_getglobal(L,"createcstable");
    LuaDLL.lua_pushvalue(L,-4);
    LuaDLL.lua_pushvalue(L,-4);
    LuaDLL.lua_pushvalue(L,-4);
    LuaDLL.lua_pcall(L,3,0,0);
    LuaDLL.lua_setmetatable(L, -2);
    LuaDLL.lua_setglobal(L,"MainPostCamera");
    LuaDLL.lua_pop(L,1);
  }
}
}
