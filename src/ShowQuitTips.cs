/*
 * Forwards the Escape key to Lua: a press or a release calls the global Lua function
 * OnReturnFunction with true or false. ShowQuitHint calls a native dialog.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class ShowQuitTips : MonoBehaviour
{
    private const string DLL_NAME = "AngelicaMobile";
    //显示弹出对话框
    [DllImport(DLL_NAME)]
	public static extern void showQuitTips ();


	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        // Key-up is checked first, so if both happen in one frame only the release is forwarded.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            DoReturnFunction(false);
        }
        else if (Input.GetKeyDown(KeyCode.Escape))
        {
            DoReturnFunction(true);
        }
	}


    void DoReturnFunction(bool bDown)
    {
        LuaInterface.LuaDLL.lua_getglobal(wLua.L.L, "OnReturnFunction");
        LuaInterface.LuaDLL.lua_pushboolean(wLua.L.L, bDown);
        // Calls the function with the one boolean argument pushed above.
        wLua.L.Call(1);
    }

    public void ShowQuitHint()
    {
        showQuitTips();
    }

}
