using LuaInterface;
using UnityEngine;

/// <summary>The kinds of ObjBehavior; the HP (host player) kinds keep the object on the support plane.</summary>
public enum ObjBehaviorKind { Move, HPMove, Turn, Jump, Charge, Joystick, Arc, AutoMove, SkyBox }

/// <summary>
/// One move or turn action of an object, run by its ECObjectComponent each frame. Move, HPMove and
/// Charge go to Dest at Speed (Charge facing the way it goes), AutoMove through Path; Turn turns
/// toward the direction Dest at Speed degrees a second; Jump arcs from Start to Dest in Duration
/// seconds, Height at its top; Joystick follows the input axes, Arc goes round Center at Speed
/// degrees a second and SkyBox sits on the main camera until removed. Cb is the registry
/// reference of the Lua function called when it is done (0 for none).
/// </summary>
public class ObjBehavior
{
    public int Id;
    public ObjBehaviorKind Kind;
    public Vector3 Dest, Center, Start;
    public Vector3[] Path;
    public int Next;
    public float Speed, Height, Duration, Elapsed;
    public int Cb;

    bool OnPlane
    {
        get { return Kind == ObjBehaviorKind.HPMove || Kind == ObjBehaviorKind.Joystick || Kind == ObjBehaviorKind.Arc || Kind == ObjBehaviorKind.AutoMove; }
    }

    /// <summary>Moves t one frame of dt seconds; true when done.</summary>
    public bool Tick(Transform t, float dt)
    {
        Vector3 pos = t.position;
        bool done = false;
        switch (Kind)
        {
            case ObjBehaviorKind.Turn:
                Quaternion look = Quaternion.LookRotation(Dest);
                t.rotation = Quaternion.RotateTowards(t.rotation, look, Speed * dt);
                return t.rotation == look;
            case ObjBehaviorKind.Jump:
                Elapsed += dt;
                float s = Duration > 0f ? Mathf.Min(1f, Elapsed / Duration) : 1f;
                t.position = Vector3.Lerp(Start, Dest, s) + Vector3.up * (4f * Height * s * (1f - s));
                return s >= 1f;
            case ObjBehaviorKind.SkyBox:
                Camera cam = Camera.main;
                if (cam != null) t.position = cam.transform.position;
                return false;
            case ObjBehaviorKind.Joystick:
                pos += new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical")) * (Speed * dt);
                break;
            case ObjBehaviorKind.Arc:
                pos = Center + Quaternion.AngleAxis(Speed * dt, Vector3.up) * (pos - Center);
                break;
            default:
                // Toward Dest, or through the points of Path in turn, what is left of the step
                // carried past each point; the HP kinds measure on the ground.
                float step = Speed * dt;
                while (!done)
                {
                    if (Path != null && Next >= Path.Length) { done = true; break; }
                    Vector3 to = Path != null ? Path[Next] : Dest;
                    if (OnPlane) to.y = pos.y;
                    Vector3 flat = new Vector3(to.x - pos.x, 0f, to.z - pos.z);
                    if (Kind == ObjBehaviorKind.Charge && flat.sqrMagnitude > 0f) t.rotation = Quaternion.LookRotation(flat);
                    float d = Vector3.Distance(pos, to);
                    if (d > step) { pos = Vector3.MoveTowards(pos, to, step); break; }
                    pos = to;
                    step -= d;
                    if (Path == null || ++Next >= Path.Length) done = true;
                }
                break;
        }
        if (OnPlane)
        {
            float? y = SupportPlane.Height(pos.x, pos.z, pos.y);
            if (y != null) pos.y = y.Value;
        }
        t.position = pos;
        return done;
    }

    /// <summary>Calls the Lua callback with no arguments when call is set, then lets it go.</summary>
    public void Finish(bool call)
    {
        LuaState state = wLua.L;
        if (Cb == 0 || state == null) return;
        if (call)
        {
            LuaDLL.lua_rawgeti(state.L, LuaIndexes.LUA_REGISTRYINDEX, Cb);
            state.Call(0);
        }
        LuaDLL.luaL_unref(state.L, LuaIndexes.LUA_REGISTRYINDEX, Cb);
        Cb = 0;
    }
}
