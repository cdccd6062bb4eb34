using UnityEngine;

/// <summary>
/// The game camera, on the main camera object. It owns the camera controller: each frame it ticks
/// it and places the controlled camera (this object's camera unless one is set) at the controller's
/// position and orientation. The static members are Lua's way in; they hand on to the controller.
/// </summary>
public class MainCamera : MonoBehaviour
{
    static CECGameCamCtrl s_camCtrl;

    public static Camera s_controledCamera;
    public static bool automovemode;
    public static bool cgfollowmode;

    void Awake()
    {
        s_camCtrl = new CECGameCamCtrl();
    }

    void LateUpdate()
    {
        // Without a host (and not the login camera) the controller has nothing to place.
        if (!s_camCtrl.Tick(Time.deltaTime)) return;
        Camera cam = s_controledCamera != null ? s_controledCamera : GetComponent<Camera>();
        cam.transform.position = s_camCtrl.RealPos;
        cam.transform.rotation = Quaternion.LookRotation(s_camCtrl.GetRealDir(), s_camCtrl.GetRealUp());
    }

    public static float hostrunspeed { get { return s_camCtrl.HostRunSpeed; } set { s_camCtrl.HostRunSpeed = value; } }
    public static float targethei { get { return s_camCtrl.TargetHei; } set { s_camCtrl.TargetHei = value; } }
    public static GameObject host { get { return s_camCtrl.Host; } set { s_camCtrl.Host = value; } }
    public static bool isLoginCam { get { return s_camCtrl.IsLoginCam; } set { s_camCtrl.IsLoginCam = value; } }
    public static HOME_CAM_OP eHomeCam { get { return s_camCtrl.eHomeCam; } set { s_camCtrl.eHomeCam = value; } }
    public static float minpitch { get { return s_camCtrl.MinPitchDeg; } set { s_camCtrl.MinPitchDeg = value; } }
    public static float maxpitch { get { return s_camCtrl.MaxPitchDeg; } set { s_camCtrl.MaxPitchDeg = value; } }

    /// <summary>Turns the camera back behind the host, gliding or, when bAtOnce, at once.</summary>
    public static void resetcamera(bool bAtOnce)
    {
        s_camCtrl.QuickRecoverCam();
        if (bAtOnce)
            s_camCtrl.SetCameraParam(s_camCtrl.GetDestDist(), s_camCtrl.GetDestYawDeg(), s_camCtrl.GetDestPitchDeg(), s_camCtrl.GetDestRollDeg(), true);
    }

    public static void SetMinMaxDist(float fMinDist, float fMaxDist) { s_camCtrl.SetMinMaxDist(fMinDist, fMaxDist); }
    public static void ChangeDestDist(float fDistDeltaRatio) { s_camCtrl.ChangeDestDist(fDistDeltaRatio); }
    public static void EnableChangeDist(bool bEnable) { s_camCtrl.EnableChangeDist = bEnable; }
    public static void ChangeYawDeg(float fDelta, bool bGradually, float fSpeed) { s_camCtrl.ChangeYawDeg(fDelta, bGradually, fSpeed); }
    public static void ChangePitchDeg(float fDelta, bool bGradually, float fSpeed) { s_camCtrl.ChangePitchDeg(fDelta, bGradually, fSpeed); }

    /// <summary>Distance, yaw and pitch (degrees), at once.</summary>
    public static void SetCameraParam(float distance, float yaw, float pitch) { s_camCtrl.SetCameraParam(distance, yaw, pitch, 0, true); }

    /// <summary>Places the camera at vPos looking along vDir; vLookAt gives the distance (x = 9000000: keep it).</summary>
    public static void SetParamByPosAndDir(Vector3 vPos, Vector3 vDir, Vector3 vLookAt)
    {
        vDir.Normalize();
        float yaw = ECUtility.RAD2DEG((float)System.Math.Atan2(vDir.x, vDir.z));
        if (yaw < 0) yaw += 360.0f;
        float pitch = ECUtility.RAD2DEG((float)System.Math.Asin(vDir.y));
        s_camCtrl.SetPosAndEulerAngle(vPos, new Vector3(pitch, yaw, 0), vLookAt);
    }

    public static void SetLookRefBone(GameObject model, string bone) { s_camCtrl.SetLookRefBone(model, bone); }

    public static void LookAtBone(GameObject model, string bone, float fDist, float fOffRight, float fOffY, bool bSmooth, bool bOnlyUseBoneOffY)
    {
        s_camCtrl.LookAtBone(model, bone, fDist, fOffRight, fOffY, bSmooth, bOnlyUseBoneOffY);
    }

    public static void StopLookAtBone() { s_camCtrl.StopLookAtBone(); }
    public static bool SetDestPos(Vector3 vPos, float fSmoothSpeed, bool bFarDest) { return s_camCtrl.SetDestPos(vPos, fSmoothSpeed, bFarDest); }
    public static void ChangeHostBind(GameObject go) { s_camCtrl.Host = go; }
    public static void ChangeLookAtGo(GameObject go) { s_camCtrl.LookAtGO = go; }
    public static void ResetOffset() { s_camCtrl.vOffsetPos = Vector3.zero; }

    /// <summary>Current distance, yaw, pitch and roll (degrees).</summary>
    public static void GetCameraParam(out float distance, out float yaw, out float pitch, out float roll)
    {
        distance = s_camCtrl.GetCurDist();
        yaw = s_camCtrl.GetCurYawDeg();
        pitch = s_camCtrl.GetCurPitchDeg();
        roll = s_camCtrl.GetCurRollDeg();
    }
}
