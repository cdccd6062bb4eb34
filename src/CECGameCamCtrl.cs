/*
 * Drives a third-person game camera as pairs of current and destination values for yaw, pitch,
 * roll and distance, plus a look-at point, which a per-frame Tick moves toward each other and
 * turns into a world position. Gesture handlers, QuickRecoverCam, SetCameraParam and the
 * look-at-bone and dest-position calls only write destinations, flags, offsets or timed moves.
 * Tick then follows the host or a bone, eases distance and angles, and rebuilds the direction
 * vectors with ApplyDirAndUp. Last, it places the camera behind the look-at point, pulled in by
 * sphere and ray casts against CollideMask. Auto-orientation is a bit mask together with the
 * manual-turning and quick-recover flags, which the gesture and update methods set and clear
 * between them. ApplyDirAndUp must run after any angle change so the direction, up and right
 * vectors match the angles.
 */
using System;
using UnityEngine;
using LuaInterface;


/// <summary>
/// Holds no reference to a Unity Camera; results are read back through RealPos, EulerAngle,
/// CamLookAt and the GetReal accessors after Tick.
/// </summary>
public class CECGameCamCtrl
{
	/// <summary>
	/// Bit flags for m_dwAutoOritMask: bit 1 lets UpdateCameraOrientation steer pitch toward its
	/// destination, bit 2 does the same for yaw, and ALL sets every bit.
	/// </summary>
	public static uint AUTO_ORIENT_NONE = 0;
	public static uint AUTO_ORIENT_PINTH = 1;
	public static uint AUTO_ORIENT_YAW = 2;
	public static uint AUTO_ORIENT_ALL = 0xffffffff;

	public static Vector3	g_vOrig  = new Vector3(0,0,0);
	public static Vector3	g_vAxisX = new Vector3(1,0,0);
	public static Vector3	g_vAxisY = new Vector3(0,1,0);
	/// <summary>
	/// g_vAxisZ is the zero-yaw reference when yaw is derived from a host's forward vector; yaw
	/// grows toward +x.
	/// </summary>
	public static Vector3	g_vAxisZ = new Vector3(0,0,1);


	public static readonly float CAMERA_OFFSET_SPEED = 10.0f;	// gradual
	
	public static readonly float CECCAMERA_DEFAULT_PITCH = -25.0f;
	
	public static readonly float CAMERA_RECOVER_SPEED = 10.0f;
	
	/// <summary>
	/// Lower bound of the look-at follow speed; with the default run speed of 5 the 1.5 times run
	/// speed, 7.5, is used instead.
	/// </summary>
	public static readonly float CAM_FOLLOW_SPEED_MIN = 6.0f;		//米/秒
	
	/// <summary>
	/// Chosen each Tick by DecideCameraCtrl; only FOLLOW_YAW makes UpdateCameraCtrlInfo derive yaw
	/// and pitch destinations from the host.
	/// </summary>
	public enum CTRL_MODE
    {
        FREE_3D = 0,
        FOLLOW_YAW = 1,
	}

	protected Matrix4x4 m_matTmp;
	protected Vector3 m_vRealPos = CECGameCamCtrl.g_vOrig;	
	protected Vector3 m_vOffsetPos = CECGameCamCtrl.g_vOrig;
	/// <summary>
	/// Mirrors the current angles in degrees: x is pitch, y is yaw, z is roll; every path that
	/// changes a current angle writes it here too.
	/// </summary>
	protected Vector3 m_EulerAngle = Vector3.zero;		// angle
	/// <summary>
	/// Camera basis rebuilt by ApplyDirAndUp from the current angles; the camera sits behind the
	/// look-at point, along -m_vRealDir.
	/// </summary>
	protected Vector3 m_vRealDir  = CECGameCamCtrl.g_vAxisZ;
	protected Vector3 m_vRealUp = CECGameCamCtrl.g_vAxisY;
    protected Vector3 m_vRealRight = CECGameCamCtrl.g_vAxisX;

	protected float m_fYawDeg;
	protected float m_fPitchDeg;
	protected float m_fRollDeg;	
	// current camera settings: yaw and pitch
	
	protected float m_fYawDegDest;
	/// <summary>
	/// Set by a gradual ChangeYawDeg so UpdateCameraOrientation turns yaw even when the mask's yaw
	/// bit is clear, at m_fChangeYawSpeed, until the destination is reached.
	/// </summary>
	private bool m_bChangingYaw;
	protected float m_fChangeYawSpeed = 20.0f;
	// destination camera settings: yaw and pitch
	
	protected float m_fPitchDegDest;
	private bool m_bChangingPitch;
	protected float m_fChangePitchSpeed = 20.0f;
	// destination camera settings: yaw and pitch
	
	protected float m_fRollDegDest;
	
	/// <summary>
	/// Pitch limits in degrees used by ClipPitchDegree for every pitch change and destination
	/// except SetEulerAngle, which takes angles as given.
	/// </summary>
	protected float m_fMinPitchDeg = -65.0f;
	protected float m_fMaxPitchDeg = 80.0f;
	// pitch clipping info


	protected float _HostRunSpeed = 5.0f;        // 主角奔跑速度
    /// <summary>
    /// Height of the followed character; set it through TargetHei so the near and far look-at lifts
    /// below are recomputed with it.
    /// </summary>
    protected float _TargetHei = CECGameCamCtrl.s_fDefTarHei;
    private float _TargetHeiOff_Near = CECGameCamCtrl.s_fDefTarHei * CECGameCamCtrl.s_fHeiOffRatio_Near; //根据角色高度，近点下的目标点抬升高度
    private float _TargetHeiOff_Far = CECGameCamCtrl.s_fDefTarHei * CECGameCamCtrl.s_fHeiOffRatio_Far;  // 根据角色高度，远点下的目标点抬升高度
    
	protected static readonly float s_fDefTarHei = 1.8f;		// 默认人型高度，1.8米
	
	protected static readonly float s_fHeiOffRatio_Near = 0.85f;
	protected static readonly float s_fHeiOffRatio_Far = 1.3f;

	/// <summary>
	/// Default distance range; the current and destination distances start at its midpoint, 5.5 m.
	/// </summary>
	protected static float s_fDefMinDist = 1.0f;
	protected static float s_fDefMaxDist = 10.0f;

	protected float m_fCamMinOffsetDist = CECGameCamCtrl.s_fDefMinDist;
    protected float m_fCamMaxOffsetDist = CECGameCamCtrl.s_fDefMaxDist;

    // camera offset settings
	protected float m_fDistOffset = (s_fDefMinDist+s_fDefMaxDist)/2.0f;
	protected float m_fDistOffsetDest = (s_fDefMinDist+s_fDefMaxDist)/2.0f;
	/// <summary>
	/// When false, ChangeDestDist ignores zoom, and a login camera without a host stops placing
	/// itself behind its look-at point.
	/// </summary>
	protected bool m_bEnableChangeDist = true;
	
	protected Vector3 m_vCamLookAt = g_vOrig;
    /// <summary>
    /// Point that a zoom-out may move the camera toward, set by SetDestPos with bFarDest;
    /// ChangeDestDist uses it only while m_bCurHasFarDest holds, and Tick clears that flag on every
    /// frame that has a host.
    /// </summary>
    protected Vector3 mFarDestPos = Vector3.zero;
    protected bool m_bCurHasFarDest;

    #region Dest Pos trans
    /// <summary>
    /// State of the timed move run by ApplyByDestPosTrans: start and end points, elapsed time and
    /// total duration, where a duration of 0 means no move is running.
    /// </summary>
    protected Vector3 mDestStartPos = Vector3.zero;
    protected Vector3 mDestTransToPos = Vector3.zero;
    protected bool m_bDestTransChangeCamLookAt;
    protected float mDestPosTransDuration;
    protected float mDestPosTransTime;
    #endregion
    // Look at bone
    protected string mLookAtBone = string.Empty;
    protected bool m_bOnlyUseBoneOffY = true;
    /// <summary>
    /// A value of -1 means the bone distance is not measured yet; ApplyLookAtBone measures it and,
    /// when the destination distance is positive, starts a smooth move.
    /// </summary>
    protected float mLookAtBoneDist = -1;
    protected float mLookAtBoneDist_Dest = 1;
    /// <summary>
    /// The -10000 marker makes the first bone update take the measured height offset at once
    /// instead of easing toward it.
    /// </summary>
    protected float mBoneOffY = s_invalidBoneOffY;					// 只看骨骼时的Y向偏移
    protected float mBoneOffY_Dest = s_invalidBoneOffY;				// 只看骨骼时的Y向偏移的目标值
	
	public Vector3 vOffsetPos
    {
        get { return m_vOffsetPos; }
        set { m_vOffsetPos = value; }
    }

	public Vector3 RealPos
    {
        get { return m_vRealPos; }
    }
	
	public Vector3 EulerAngle
    {
        get { return m_EulerAngle; }
    }
	/// <summary>
	/// Sets all three angles as current and destination at once, not clipped or wrapped, and stops
	/// gradual turns. Unless the reference x equals 9000000, the distance becomes the projection of
	/// the reference point on the new direction; a point 8 m straight ahead gives 8. The look-at
	/// point is then put that far along the direction.
	/// </summary>
	public void SetEulerAngle(Vector3 euler, Vector3 vRefLookAt)
	{
		m_EulerAngle = euler;
		
		m_fYawDegDest = m_fYawDeg = m_EulerAngle.y;
		m_bChangingYaw = false;
		
		m_fPitchDegDest = m_fPitchDeg = m_EulerAngle.x;
		m_bChangingPitch = false;
		
		m_fRollDegDest = m_fRollDeg = m_EulerAngle.z;
		
		ApplyDirAndUp();
		
		if(vRefLookAt.x == 9000000.0f)		//Max pos。
		{
            m_vCamLookAt = m_vRealPos + m_vRealDir * m_fDistOffset;
        }
		else
		{
			// init the dist offset
            m_fDistOffsetDest = m_fDistOffset = Vector3.Dot(vRefLookAt - m_vRealPos, m_vRealDir);
            m_vCamLookAt = m_vRealPos + m_vRealDir * m_fDistOffset;
		}
	}

	public Vector3 GetRealDir()				{ return m_vRealDir; }
	public Vector3 GetRealUp()				{ return m_vRealUp; }
	public Vector3 GetRealRight()			{ return m_vRealRight; }
	public float GetCurYawDeg()				{ return m_fYawDeg; }
	public float GetCurPitchDeg()			{ return m_fPitchDeg; }
	public float GetCurRollDeg()			{ return m_fRollDeg; }
	
	public float GetDestYawDeg()			{ return m_fYawDegDest; }
	/// <summary>
	/// Without bGradually the yaw moves and wraps at once. With it, only the destination is set,
	/// from the current yaw rather than the previous destination, so a new call restarts the turn;
	/// Tick then turns at fYawSpeed degrees per second.
	/// </summary>
	public void ChangeYawDeg(float fDelta, bool bGradually, float fYawSpeed = 20.0f)
	{
		if(!bGradually)
		{
			m_fYawDeg += fDelta;
			m_fYawDeg = ClipYawDegree(m_fYawDeg);
			m_EulerAngle.y = m_fYawDeg;
			
			m_fYawDegDest = m_fYawDeg;
			m_bChangingYaw = false;
		}
		else
		{
			m_fYawDegDest = m_fYawDeg + fDelta;
			m_fYawDegDest = ClipYawDegree(m_fYawDegDest);
			
			m_bChangingYaw = true;
			m_fChangeYawSpeed = fYawSpeed;
		}
	}

	public float GetDestPitchDeg()			{ return m_fPitchDegDest; }

	public	float	GetDestRollDeg()			{ return m_fRollDegDest; }
	
	/// <summary>
	/// Same two paths as ChangeYawDeg, but the result is clamped to the pitch limits rather than
	/// wrapped; with limits -65..80, a step of -100 from -25 yields -65.
	/// </summary>
	public void ChangePitchDeg(float fDelta, bool bGradually, float fPitchSpeed = 20.0f)
	{
		if(!bGradually)
		{
			m_fPitchDeg += fDelta;
			m_fPitchDeg = ClipPitchDegree(m_fPitchDeg);
			m_EulerAngle.x = m_fPitchDeg;
			
			m_fPitchDegDest = m_fPitchDeg;
			m_bChangingPitch = false;	
		}
		else
		{
			m_fPitchDegDest = m_fPitchDeg + fDelta;
			m_fPitchDegDest = ClipPitchDegree(m_fPitchDegDest);
			
			m_bChangingPitch = true;
			m_fChangePitchSpeed = fPitchSpeed;
		}
	}

	public float MinPitchDeg
	{
		get{ return m_fMinPitchDeg; }
		set{ m_fMinPitchDeg = value; } 
	}
	
	public float MaxPitchDeg
    {
        get { return m_fMaxPitchDeg; }
        set { m_fMaxPitchDeg = value; }
    }

	protected float ClipPitchDegree(float fPitchDeg)
	{
		float fResult = fPitchDeg;

		 ECUtility.a_Clamp(ref fResult, m_fMinPitchDeg, m_fMaxPitchDeg);

		return fResult;
	}
	
	/// <summary>
	/// Wraps into 0..360 by whole turns: -30 becomes 330 and 725 becomes 5, while exactly 360 is
	/// kept.
	/// </summary>
	protected float ClipYawDegree(float fYawDeg)
	{
		float fResult = fYawDeg;
		while(fResult < 0)
			fResult += 360.0f;
		while(fResult > 360.0f)
			fResult -= 360.0f;
		return fResult;
	}

	/// <summary>
	/// Wraps a difference into -180..180 so turns take the short way: a destination of 10 from a
	/// current 350 gives -340, then 20.
	/// </summary>
	protected float ClipDegreeDiff(float fYawDiff)
	{
		float fResult = fYawDiff;
		while(fResult > 180.0f)
			fResult -= 360.0f;
		while(fResult < -180.0f)
			fResult += 360.0f;
		return fResult;
	}
	
	/// <summary>
	/// Degrees of turn per dragged pixel: 0.2, so a 50-pixel drag turns 10 degrees.
	/// </summary>
	protected float GetPixelDegreeRatio()
	{
		return s_fPixelPerDegree;
	}

	
	private const float	s_fPixelPerDegree = 0.2f;

	
	
	
	public float HostRunSpeed { get { return _HostRunSpeed; } set { _HostRunSpeed = value; } }
    /// <summary>
    /// Setting a height of 2.0 gives near and far look-at lifts of 2.0 * 0.85 = 1.7 m and 2.0 * 1.3
    /// = 2.6 m.
    /// </summary>
    public float TargetHei
    {
        get { return _TargetHei; }
        set
        {
            _TargetHei = value;
            _TargetHeiOff_Near = _TargetHei * s_fHeiOffRatio_Near;
            _TargetHeiOff_Far = _TargetHei * s_fHeiOffRatio_Far;
        }
    }
	private bool _bLoginCam = false;
	public bool IsLoginCam { get { return _bLoginCam; } set { _bLoginCam = value; } }
	private HOME_CAM_OP _eHomeCam = HOME_CAM_OP.eNone;        // 家园移动模式
	/// <summary>
	/// Leaving eNone for any home mode sets the current distance straight to the maximum, without
	/// easing; switching between home modes or back to eNone leaves distance alone.
	/// </summary>
	public HOME_CAM_OP eHomeCam
	{
		get { return _eHomeCam; }
		set
		{
			if (_eHomeCam != value)
			{
				// 新操作必须更新视点
				if (_eHomeCam == HOME_CAM_OP.eNone)
					m_fDistOffset = m_fCamMaxOffsetDist;
				_eHomeCam = value;
			}
		}
	}
	private GameObject _hostbind = null;
	/// <summary>
	/// Outside the login camera, a null host is looked up by the object name HostPlayer on each
	/// read until found, and any change of host drops LookAtGO. Unity's equality also treats a
	/// destroyed object as null, so a destroyed host is looked up again.
	/// </summary>
	public GameObject Host
	{
        get
        {
            if (!_bLoginCam)
            {
                if (_hostbind == null)
                {
                    _hostbind = GameObject.Find("HostPlayer");
                    _lookAtGo = null;
                }
            }
            return _hostbind;
        }
        set
        {
            if (_hostbind != value)
            {
                _hostbind = value;
                _lookAtGo = null;
            }
        }
    }

    protected GameObject mLookBoneModel;
    protected bool m_bLookingAtBone = false;
    protected float mLookBoneOffsetX;
    protected float mLookBoneOffsetY;
	

	private GameObject _lookAtGo = null;
	public GameObject LookAtGO
	{
		get { return _lookAtGo; }
		set { _lookAtGo = value; }
	}
	
	/// <summary>
	/// While looking at a bone with a positive target distance, the smaller of the two wins: a
	/// minimum of 1 and a bone distance of 0.5 give 0.5.
	/// </summary>
	public float MinOffsetDist
	{
		get{
            if (m_bLookingAtBone && mLookAtBoneDist_Dest > 0)
            {
                return Mathf.Min(m_fCamMinOffsetDist, mLookAtBoneDist_Dest);
            }
			return m_fCamMinOffsetDist;
        } 
	}
	
	public float MaxOffsetDist
    {
        get { return m_fCamMaxOffsetDist; }
    }

	/// <summary>
	/// Keeps the minimum at least 0.01 and the maximum not below it, so (0, -5) becomes (0.01,
	/// 0.01); current and destination distances are not re-clamped here.
	/// </summary>
	public void SetMinMaxDist(float fMinDist, float fMaxDist)
	{
        if (fMinDist < 0.01f) { fMinDist = 0.01f; }
        if (fMaxDist < fMinDist) { fMaxDist = fMinDist; }
		
		m_fCamMinOffsetDist = fMinDist;
		m_fCamMaxOffsetDist = fMaxDist;
	}

	public float GetCurDist()
	{
		return m_fDistOffset;
	}
	
	public float GetDestDist()
	{
		return m_fDistOffsetDest;
	}

	public bool EnableChangeDist
	{
		get{ return m_bEnableChangeDist; }
		set{ m_bEnableChangeDist = value; }
	}
	
	public bool AutoOrient
    {
        get { return m_bAutoOrient; }
        set { m_bAutoOrient = value; }
    }

	public Vector3 CamLookAt{ get { return m_vCamLookAt; } }

	
	//--------------------------------------------------------------------
	//  Auto Orient & Correct
    protected bool m_bAutoOrient;
	
	//--------------------------------------------------------------------
	//  Camera Mode
    protected CTRL_MODE m_iCamCtrlMode = CTRL_MODE.FOLLOW_YAW;
    protected bool m_bFreeCamera;
    public CTRL_MODE CamCtrlMode
    {
        get { return m_iCamCtrlMode; }
        set { m_iCamCtrlMode = value; }
    }

    public bool FreeCamera
    {
        get { return m_bFreeCamera; }
        set { m_bFreeCamera = value; }
    }
	
	protected int m_nCollideMask = 0;			// 碰撞掩码
    /// <summary>
    /// The mask of the Terrain and Water layers is computed on first read and cached; a result of 0
    /// is computed again on the next read.
    /// </summary>
    public int CollideMask {
		get { 
			if(m_nCollideMask == 0)
			{
				m_nCollideMask = LayerMask.GetMask("Terrain", "Water");
			}
			return m_nCollideMask;
		} 
	}
	

	
	/// <summary>
	/// Returns false only when there is no host and this is not a login camera. The order matters:
	/// the bone and timed-move steps may own the look-at point first, then follow, distance and
	/// orientation updates run. Directions are rebuilt, and the camera is placed and
	/// collision-corrected last.
	/// </summary>
	public bool Tick(float dt)
	{
        // A bone look-at or a running timed move both own the look-at point this frame, so the
        // follow step below is skipped while either is active.
        bool bLooking = ApplyLookAtBone(dt, true);
		bool bTransPos = ApplyByDestPosTrans(dt);

		GameObject goHost = Host;		// 摄像机主角（主角，傀儡，老虎机）
		if (goHost == null)
		{
			UpdateCameraOffset(dt);

			if(IsLoginCam)
			{
                // A hostless login camera sits behind its look-at point at the eased distance.
                // This is skipped during a bone look-at or timed move, with distance changes
                // disabled, or when both a far destination and a bone look-at are active.
                if (!m_bCurHasFarDest || !m_bLookingAtBone)
                {
                    if (!bLooking && !bTransPos && EnableChangeDist)
                    {
                        m_vRealPos = m_vCamLookAt - m_fDistOffset * m_vRealDir;
                    }
                }

				return true;	// 登录镜头什么模式都不进行，停止Controll
			}
			return false;
		}
	
        // The far destination only survives frames without a host, so zooming toward it works only
        // in that path.
        m_bCurHasFarDest = false;
		// 选择摄像机控制模式
		CECGameCamCtrl.CTRL_MODE iNextCtrlMode = DecideCameraCtrl();
		if(iNextCtrlMode != m_iCamCtrlMode)
		{
			m_iCamCtrlMode = iNextCtrlMode;
		}
		
		UpdateCameraCtrlInfo();
		UpdateAutoOrientFlag();
        if (!bLooking && !bTransPos)
        {
            UpdateCameraLookAtPos(dt);
        }
		UpdateCameraOffset(dt);
		UpdateCameraOrientation(dt);
		// Must follow the orientation update and come before the casts, which shoot along
		// -m_vRealDir.
		ApplyDirAndUp();
		
		// 修正摄像机
		if(m_fDistOffset > 0)
		{
			// Both casts start at the look-at point and go backward over the wanted distance
			// against CollideMask: a sphere of radius 0.5 and a thin ray.
			RaycastHit hitInfo;
			Vector3 vRayStart = m_vCamLookAt;
			
			bool hitCircle = false;
            bool hitLinear = false;

            int layerMask = CollideMask;
            hitCircle = Physics.SphereCast(vRayStart, _TraceExtraDist, -m_vRealDir, out hitInfo, m_fDistOffset, layerMask);
            RaycastHit linearHit;
            hitLinear = Physics.Raycast(vRayStart, -m_vRealDir, out linearHit, m_fDistOffset, layerMask);

            // A ray hit wins when the sphere missed or the ray point is more than 1.618 m above
            // the sphere's hit, and is then lifted 0.5 m. Otherwise a sphere hit pulls the camera
            // in to the sphere's hit distance, and with no hit the full distance is used.
            if (hitLinear)
            {
                // 球形碰撞和射线碰撞都碰上了，但是射线碰撞的点太高，那还用射线碰撞的结果
                if (!hitCircle || linearHit.point.y > hitInfo.point.y + 1.618f)
                {
                    // 碰撞的点加点额外抬高（防止“镜头穿墙”）
                    m_vRealPos = linearHit.point;
                    m_vRealPos.y += _TraceExtraDist;
                }
                else
                {
                    if (hitCircle)
                    {
                        float fCast = Math.Max(0, hitInfo.distance);
                        m_vRealPos = m_vCamLookAt - fCast * m_vRealDir ;
                    }
                    else
                    {
                        m_vRealPos = m_vCamLookAt - m_fDistOffset * m_vRealDir;
                    }
                }
            }
            else
            {
                if (hitCircle)
                {
                    float fCast = Math.Max(0, hitInfo.distance);
                    m_vRealPos = m_vCamLookAt - fCast * m_vRealDir ;
                }
                else
                {
                    m_vRealPos = m_vCamLookAt - m_fDistOffset * m_vRealDir;
                }
            }
        }
        else
        {
            m_vRealPos = m_vCamLookAt - m_fDistOffset * m_vRealDir;
        }

        // The pan offset from OnGestureMove is added after collision, so it shifts the camera
        // without being checked against geometry.
        m_vRealPos += m_vOffsetPos;
        return true;
    }

    /// <summary>
    /// FREE_3D exactly when FreeCamera is set, otherwise FOLLOW_YAW.
    /// </summary>
    protected CTRL_MODE DecideCameraCtrl()
    {
        CTRL_MODE iMode = CTRL_MODE.FOLLOW_YAW;
        if (m_bFreeCamera)
        {
            iMode = CECGameCamCtrl.CTRL_MODE.FREE_3D;
        }
        return iMode;
    }

    private static float _TraceExtraDist = 0.5f;
    private static float _TraceCollideHeiOff = 0.1f;

	/// <summary>
	/// Sets destinations so the camera swings behind the host at the recovery distance, and speeds
	/// so pitch and yaw arrive in dwUseTime milliseconds. Both auto-orient bits are set, and
	/// UpdateCameraCtrlInfo stops overwriting the destinations until recovery ends. Does nothing
	/// without a host.
	/// </summary>
	public void QuickRecoverCam(uint dwUseTime = 200)
	{
		GameObject goHost = Host;
		if(goHost == null)
		{
			return;
		}

		// A uint is never negative, so only 0 falls back to one second; the default 200 gives 0.2
		// s.
		float fUseTime = dwUseTime <= 0 ? 1.0f : (float)dwUseTime * 0.001f;
	
		m_bQuickRecover = true;
		m_bManualTurning = false;
		
		// 目标需要：角色看向正前方，屏幕下方为角色背后，俯仰角为相机缺省角度
		Vector3 vHostDir = goHost.transform.forward;
		m_fDistOffsetDest = GetQuickRecoverDist();
		// With the default 1..10 m range, the 8 m recovery distance gives a pitch of -25 * 7/9,
		// about -19.4 degrees.
		m_fPitchDegDest = GetPitchDegDest(GetQuickRecoverDist());
		
		// Vector3.Angle gives 0..180, so a host facing -x yields 90 and is mirrored to 270.
		m_fYawDegDest = Vector3.Angle(CECGameCamCtrl.g_vAxisZ, vHostDir);
		if(vHostDir.x < 0.0f)
		{
			m_fYawDegDest = 360.0f - m_fYawDegDest;
		}
		
		// Example: a pitch going from -10 to -19.4 in 0.2 s needs 47 degrees per second.
		m_fQuickOffsetSpeed = Math.Abs(m_fDistOffsetDest - m_fDistOffset)/fUseTime;
		m_fQuickPitchSpeed = Math.Abs(m_fPitchDegDest - m_fPitchDeg)/fUseTime;
		m_fQuickYawSpeed = Math.Abs(m_fYawDegDest - m_fYawDeg)/fUseTime;

		m_dwAutoOritMask |= (CECGameCamCtrl.AUTO_ORIENT_PINTH | CECGameCamCtrl.AUTO_ORIENT_YAW);
	}
	
	/// <summary>
	/// Clears every auto-orient bit, including those set by QuickRecoverCam, so orientation stops
	/// until a flag or gradual change sets it again.
	/// </summary>
	public void EndManualControl()
	{ 
		m_bManualTurning = false; 
		m_dwAutoOritMask = CECGameCamCtrl.AUTO_ORIENT_NONE;
	}
	
	/// <summary>
	/// Any gesture state cancels quick recovery. BEGIN and CHANGE stop auto-orientation and mark
	/// manual turning, and CHANGE turns yaw and pitch at once by 0.2 degrees per pixel. Other
	/// states end manual turning but leave the mask cleared.
	/// </summary>
	public void OnGestureYawPitch(GESTURE_STATE state, float fDiffX, float fDiffY)
	{
		m_bQuickRecover = false;
		if(state == GESTURE_STATE.BEGIN)
		{
			m_dwAutoOritMask = AUTO_ORIENT_NONE;
			m_bManualTurning = true;
		}
		else if(state == GESTURE_STATE.CHANGE)
		{
			m_dwAutoOritMask = AUTO_ORIENT_NONE;
			m_bManualTurning = true;
		
			float fRatio = GetPixelDegreeRatio();
		
			ChangeYawDeg(fDiffX * fRatio, false);
			ChangePitchDeg(fDiffY * fRatio, false);
		}
		else
		{
			m_bManualTurning = false;
		}
		
		ApplyDirAndUp();
	}

	/// <summary>
	/// Pans by adding the drag, converted to metres on the ground plane, to the offset that Tick
	/// adds last. Unlike the turn gesture this one leaves quick recovery running.
	/// </summary>
	public void OnGestureMove(GESTURE_STATE state, float fDiffX, float fDiffY)
	{
		if(state == GESTURE_STATE.BEGIN)
		{
			m_dwAutoOritMask = AUTO_ORIENT_NONE;
			m_bManualTurning = true;
		}
		else if(state == GESTURE_STATE.CHANGE)
		{
			m_dwAutoOritMask = AUTO_ORIENT_NONE;
			m_bManualTurning = true;
			
			float fPixelSize = 0.1f;
			float fDPI = UnityEngine.Screen.dpi;
			// A pixel covers 5/dpi metres, so at 250 dpi a 100-pixel drag moves 2 m; when the dpi
			// is reported as 0, 0.1 m per pixel is used.
			if (fDPI > 0) { fPixelSize = 5.0f / fDPI; }
            Vector2 vMove;
            vMove.x = fDiffX;
            vMove.y = fDiffY;

            // The drag is projected onto the horizontal camera forward and right axes, and the
            // right component is negated so the scene follows the finger.
            Vector2 vCamDir;
            vCamDir.x = m_vRealDir.x;
            vCamDir.y = m_vRealDir.z;
            vCamDir.Normalize();
            float front = Vector2.Dot(vMove, vCamDir);

            Vector2 vCamRight;
            vCamRight.x = m_vRealRight.x;
            vCamRight.y = m_vRealRight.z;
            vCamRight.Normalize();
            float right = Vector2.Dot(vMove, vCamRight);
			
			float fMoveSceneRight = -right * fPixelSize;
            float fMoveSceneFront = front * fPixelSize;
			
			
			bool bCanMove = true;
			// In a home mode outside the login camera, a move is rejected when the camera's x or z
			// would leave a rectangle centred at the origin with half the movable map size; if the
			// size is not available, every move is allowed.
			if (!eHomeCam.Equals(HOME_CAM_OP.eNone) && !IsLoginCam)
			{
				float fMaxWidth = 0f, fMaxHeight = 0f;
                if (AutoMove.exp_GetMovableMapSize(ref fMaxWidth, ref fMaxHeight))
				{
					if (Mathf.Abs(m_vRealPos.x + fMoveSceneRight) > fMaxWidth * 0.5f
						|| Mathf.Abs(m_vRealPos.z + fMoveSceneFront) > fMaxHeight * 0.5f)
					{
						bCanMove = false;
					}
				}
			}
			
            if (bCanMove)
            {
                m_vOffsetPos.x += fMoveSceneRight;
                m_vOffsetPos.z += fMoveSceneFront;
            }
		}
		else
		{
			m_bManualTurning = false;
		}
		
		ApplyDirAndUp();
	}
	
	/// <summary>
	/// fDistDeltaRatio is a fraction of the distance range; any gesture state is passed on the same
	/// way.
	/// </summary>
	public void OnGestureZoom(GESTURE_STATE state, float fDistDeltaRatio)
	{
		m_bManualTurning = false;
		
		ChangeDestDist(fDistDeltaRatio);
	}
	
	//--------------------------------------------------------------------
	// 私有逻辑
	
	// For automatic orientation
	protected bool m_bManualTurning;			//玩家拖动镜头中
	
	// For quick recover
	protected	float	m_fQuickOffsetSpeed;
	protected	float	m_fQuickPitchSpeed;
	protected	float	m_fQuickYawSpeed;



	/// <summary>
	/// Only in FOLLOW_YAW, outside home modes and quick recovery: points the yaw destination along
	/// the host's horizontal forward and takes pitch from the current distance. These destinations
	/// take effect only when the mask or a gradual change lets UpdateCameraOrientation apply them.
	/// </summary>
	protected void UpdateCameraCtrlInfo()
	{
		if( m_iCamCtrlMode == CECGameCamCtrl.CTRL_MODE.FOLLOW_YAW && eHomeCam.Equals(HOME_CAM_OP.eNone) && !m_bQuickRecover )
		{
			GameObject goHost = Host;
			if(goHost == null)
			{
				return;
			}
			Vector3 vHostDir = goHost.transform.forward;
			vHostDir.y = 0;
			vHostDir.Normalize();
				m_fPitchDegDest = GetPitchDegDest(m_fDistOffset);
				
				// acos of the dot with +z gives 0..180; a host facing -x gives 90 and is mirrored
				// to 270, matching QuickRecoverCam.
				m_fYawDegDest = ECUtility.RAD2DEG( (float)Math.Acos(Vector3.Dot(g_vAxisZ, vHostDir)));
				if(vHostDir.x < 0)
				{
					m_fYawDegDest = 360.0f - m_fYawDegDest;
				}
		}
	}
	/// <summary>
	/// Adds the yaw bit while the host has a horizontal forward of magnitude over 0.1 and the
	/// player is not dragging, and removes it otherwise unless a quick recovery needs it. The pitch
	/// bit is left untouched.
	/// </summary>
	protected void UpdateAutoOrientFlag()
	{
		GameObject goHost = Host;
		bool bHostOrienting = false;
		if(goHost && m_bAutoOrient)
		{
			{
				Vector3 vHostDir = goHost.transform.forward;
				if(ECUnityHelper.GetMagnitudeH(vHostDir) > 0.1f) // 向前走相机应该朝向人物
				{
					bHostOrienting = true;
				}
			}
		}
		if(bHostOrienting)
		{
			if(!m_bManualTurning)
			{
				m_dwAutoOritMask |= CECGameCamCtrl.AUTO_ORIENT_YAW;
			}
		}
		else
		{
			if(!m_bQuickRecover)
			{
				m_dwAutoOritMask &= ~CECGameCamCtrl.AUTO_ORIENT_YAW;
			}
		}
	}
	
	// 按恒定速度插值，如果小于stepdistance会跳到目标点
    private bool InterpPosConstSpeed(ref Vector3 vCurPos, Vector3 vDestPos, float fDeltaTime, float fSpeed)
	{
		// Moves by speed * dt toward the destination and snaps when that step reaches it. Returns
		// true only if the point already matched on entry.
		if(vCurPos == vDestPos) { return true; }
		
		float fStepDistance = fSpeed * fDeltaTime;
        Vector3 vOffsetDir = vDestPos - vCurPos;

        float fDist = vOffsetDir.magnitude;
        
        if(fDist > fStepDistance)
        {
            vOffsetDir.Normalize();
            vCurPos = vCurPos + fStepDistance * vOffsetDir;
        }
        else
        {
            vCurPos = vDestPos;
        }

        return false;
    }

    // 按各种条件追踪，小于stepdistance会使用追踪比例为追踪值，大于stepdistance按恒定速度追踪，大于最大距离直接到位
    private bool InterpPos(ref Vector3 vCurPos, Vector3 vDestPos, float fDeltaTime, float fFollowSpeed, float fRatio = 5.0f, float fMaxDistThresh = 10f)
	{
		// Jumps straight to the destination when it is over 10 m away or dt * fRatio reaches 1.
		// Otherwise a far point closes a fraction dt * fRatio of the gap, a mid-range point moves
		// at fFollowSpeed * fRatio, and a near one snaps.
		if(vCurPos == vDestPos) { return true; }
        Vector3 vOffsetDir = vDestPos - vCurPos;
        float fDist = vOffsetDir.magnitude;
        if (fDist > fMaxDistThresh) { vCurPos = vDestPos; return true; }
        float fStepDistance = fFollowSpeed * fDeltaTime;
		// Example with speed 7.5 and dt 0.02: the step is 0.15 and the threshold 0.927. A gap of 2
		// closes by 10 percent to 1.8, and a gap of 0.5 is covered by the 0.75 constant-speed
		// step, so it snaps.
		float fMaxThresh = fStepDistance * 6.18f;	// 变速条件系数（与Speed乘积为临近判断条件）
		float fScale = fDeltaTime * fRatio;
        if (fScale >= 1.0f)
        { vCurPos = vDestPos; return true; }
		
		
		// This holds whenever speed and dt are positive; with dt 0 both are 0, and the code below
		// moves by zero.
		if(fMaxThresh > fStepDistance)
		{
            if (fDist > fMaxThresh)
            {
                    Vector3 vMove = vOffsetDir * fScale;
					vCurPos = vCurPos + vMove;
					return false;
            }
        	else if(fDist > fStepDistance)
			{
				//不超出安全距离则按恒定速度追随
				float fMinSpeed = fFollowSpeed * fRatio;
                return InterpPosConstSpeed(ref vCurPos, vDestPos, fDeltaTime, fMinSpeed);
			}
			else
			{	
				vCurPos = vDestPos;
				return true;
			}
		}
		
		// 正常追随
        if(fDist > fStepDistance)
        {
				Vector3 vMove = vOffsetDir * fScale;
				vCurPos = vCurPos + vMove;
				return false;
        }
        else
        {
            vCurPos = vDestPos;
            return true;
        }
	}
	
	/// <summary>
	/// Targets LookAtGO when set, otherwise the host, lifted by the distance-dependent height, and
	/// follows at max(6, 1.5 times run speed).
	/// </summary>
	protected void UpdateCameraLookAtPos(float dt)
	{
		GameObject goHost = Host;
		if(!goHost)
		{
			return;
		}
		
			float speed = Math.Max (CAM_FOLLOW_SPEED_MIN, HostRunSpeed * 1.5f);
            Vector3 vPlayerPos;
            if (LookAtGO != null)
            {
                vPlayerPos = LookAtGO.transform.position;
            }
            else
            {
                vPlayerPos = goHost.transform.position;
            }
		    float fTargetHeiOff = GetTargetHeightOffset(m_fDistOffset);
		    vPlayerPos.y += fTargetHeiOff;
			InterpPos(ref m_vCamLookAt, vPlayerPos, dt, speed);
	}
	
	/// <summary>
	/// Eases the distance at ratio 5: from 5 toward 8 with dt 0.02, one frame gives 5.3.
	/// </summary>
	protected void UpdateCameraOffset(float dt)
    {
        InterpFloat(ref m_fDistOffset, m_fDistOffsetDest, 5f, dt, 0.05f);
    }
	
	/// <summary>
	/// Each axis turns toward its destination only while its mask bit or gradual flag is set,
	/// stepping speed * dt degrees by the short way and snapping once within one step. Pitch is not
	/// clipped here, while yaw is wrapped into 0..360.
	/// </summary>
	protected void UpdateCameraOrientation(float dt)
	{
		if( (m_dwAutoOritMask & CECGameCamCtrl.AUTO_ORIENT_PINTH) > 0 || m_bChangingPitch )
		{
			// GetDiff
			float fDiff = ClipDegreeDiff(m_fPitchDegDest - m_fPitchDeg);
			
			float fCamPitchSpeed = GetCamPitchSpeed(fDiff)*dt;
			if(fDiff > fCamPitchSpeed)
			{
				m_fPitchDeg += fCamPitchSpeed;
			}
			else if(fDiff < -fCamPitchSpeed)
			{
				m_fPitchDeg -= fCamPitchSpeed;
			}
			else
			{
				m_fPitchDeg = m_fPitchDegDest;
				m_bChangingPitch = false;
			}
			
			m_EulerAngle.x = m_fPitchDeg;
		}
			
		if( (m_dwAutoOritMask & CECGameCamCtrl.AUTO_ORIENT_YAW) > 0 || m_bChangingYaw )
		{
			// GetDiff
			float fDiff = ClipDegreeDiff(m_fYawDegDest - m_fYawDeg);
			
			float fCamYawSpeed = GetCamYawSpeed(fDiff)*dt;
			if(fDiff > fCamYawSpeed)
			{
				m_fYawDeg += fCamYawSpeed;
			}
			else if(fDiff < -fCamYawSpeed)
			{
				m_fYawDeg -= fCamYawSpeed;
			}
			else
			{
				m_fYawDeg = m_fYawDegDest;
				m_bChangingYaw = false;
			}			
			
			m_fYawDeg = ClipYawDegree(m_fYawDeg);
			m_EulerAngle.y = m_fYawDeg;
		}
		


		// Quick recovery ends only when pitch and yaw both exactly equal their destinations, which
		// the snap branches above produce.
		if(m_bQuickRecover && m_fPitchDeg == m_fPitchDegDest && m_fYawDeg == m_fYawDegDest )
		{
			m_bQuickRecover = false;
		}
	}
	
	/// <summary>
	/// Builds a yaw-pitch-roll rotation from the current degrees and takes row 2 as the view
	/// direction and row 1 as up; right is their normalized cross product.
	/// </summary>
	protected void ApplyDirAndUp()
	{
		
		ECUtility.a_MatrixRotationYawPitchRoll(ref m_matTmp, ECUtility.DEG2RAD(m_fYawDeg), ECUtility.DEG2RAD(m_fPitchDeg), ECUtility.DEG2RAD(m_fRollDeg));
		
		
			
		m_vRealDir = (Vector3)m_matTmp.GetRow(2);		
		m_vRealUp = (Vector3)m_matTmp.GetRow(1);
		
		
		// 合成
		m_vRealRight = Vector3.Cross(m_vRealUp, m_vRealDir);
		m_vRealRight.Normalize();
	}
	

	
	protected void ApplyShakeCam()
	{
	}
	
	
	// 依距离插值摄像机远近位置
	// 距离小时用较低的视点高度
	//     near offset = 1米    ... on ground = 1.8 * 0.85 = 1.53米
	//     far offset = 10米    ... on ground = 1.8 * 1.3 = 2.34米
	protected float GetTargetHeightOffset(float fCamDist)
	{
		float fMin = MinOffsetDist;
		float fMax = MaxOffsetDist;
		ECUtility.a_Clamp(ref fCamDist, fMin, fMax);
		// Linear in clamped distance. Example: at the default 1..10 m and height 1.8, 5.5 m gives
		// 1.53 + 0.81*0.5 = 1.935 m. If min equals max the height is the near one.
		float fTargetHeight = _TargetHeiOff_Near + (_TargetHeiOff_Far - _TargetHeiOff_Near) * (fMax > fMin ? (fCamDist - fMin)/(fMax-fMin) : 0);
		return fTargetHeight;
	}
	
	// 依距离插值摄像机俯仰角（主角正前方描述所处俯仰角，非缺省）
	 
	protected float GetPitchDegDest(float fCamDist)
	{
		float fMin = MinOffsetDist;
		float fMax = MaxOffsetDist;
		ECUtility.a_Clamp(ref fCamDist, fMin, fMax);
		// Pitch goes from 0 at the minimum distance to the follow pitch (-25) at the maximum.
		// Example: 5.5 m out of 1..10 gives -12.5 degrees. If min equals max the pitch is 0.
		float fPitchDeg = GetMaxFollowPitchDeg() * (fMax > fMin ? (fCamDist - fMin)/(fMax-fMin) : 0);
		return fPitchDeg;
	}
	
	// 依水平角偏差调整可转动速度（同屏位移角速度相等）
	protected float GetCamYawSpeed(float fYawDiff)
	{
		// Quick recovery speed wins, then a gradual change's speed. Otherwise the speed peaks at
		// 60 degrees per second for a 90-degree gap and falls to 0 at 0 and 180; a 45-degree gap
		// gives 30.
		if(m_bQuickRecover)
		{
			return m_fQuickYawSpeed;
		}
		if (m_bChangingYaw)
		{
			return m_fChangeYawSpeed;
		}
		
		fYawDiff = ClipDegreeDiff(fYawDiff);
		float fRAbscos = 1 - (Math.Abs(Math.Abs(fYawDiff)-90)/90);
		float fCamYawSpeed = l_fCamMinYawSpeed + (l_fCamMaxYawSpeed - l_fCamMinYawSpeed)* fRAbscos;
		
		return fCamYawSpeed;
	}
	
	// 依垂直角偏差调整可转动速度（同屏位移角速度相等）
	protected float GetCamPitchSpeed(float fPitchDiff)
	{
		// Same precedence as the yaw speed; otherwise the speed grows linearly from 20 at no gap
		// to 90 at 180, so 45 degrees gives 37.5.
		if(m_bQuickRecover)
		{
			return m_fQuickPitchSpeed;
		}
		if (m_bChangingPitch)
		{
			return m_fChangePitchSpeed;
		}
		fPitchDiff = ClipDegreeDiff(fPitchDiff);
		float fRAbscos = Math.Abs(fPitchDiff)/180;
		float fCamPitchSpeed = l_fCamMinPitchSpeed + (l_fCamMaxPitchSpeed - l_fCamMinPitchSpeed)* fRAbscos;
		
		return fCamPitchSpeed;
	}
	
	/// <summary>
	/// The quick-recovery distance speed while recovering, otherwise CAMERA_OFFSET_SPEED.
	/// </summary>
	protected float GetCamOffsetSpeed()
	{
		if(m_bQuickRecover)
		{
			return m_fQuickOffsetSpeed;
		}
		return CECGameCamCtrl.CAMERA_OFFSET_SPEED;
	}
	
	/// <summary>
	/// Used both as the recovery distance and to pick the recovery pitch through GetPitchDegDest.
	/// </summary>
	protected float GetQuickRecoverDist()
	{
		return l_fCamQuickRecoverDist; // 默认值改为8
	}
	
	// Quick recover
	protected static float l_fCamQuickRecoverDist = 8.0f;

	// FollowYaw
	protected static float l_fFollowCameraPitchDeg = -25.0f;

	
	
	// Run & Hold turn
	protected static float l_fRunDistThreshold = 0.0f;

	
	// For camera orientation
	protected static float l_fCamMaxYawSpeed = 60;
	/// <summary>
	/// Speed ranges in degrees per second used by GetCamYawSpeed and GetCamPitchSpeed.
	/// </summary>
	protected static float l_fCamMinYawSpeed = 0;
	protected static float l_fCamMaxPitchSpeed = 90;
	protected static float l_fCamMinPitchSpeed = 20;
	protected static float l_fCamTurnSpeed = 20;

	/// <summary>
	/// Bits from the AUTO_ORIENT values; see UpdateCameraOrientation for their effect.
	/// </summary>
	protected uint m_dwAutoOritMask;

	
	/// <summary>
	/// Set by QuickRecoverCam and cleared when both angles arrive or a turn gesture starts; while
	/// set it overrides speeds and blocks UpdateCameraCtrlInfo.
	/// </summary>
	protected bool m_bQuickRecover;
	
	
	protected float GetMaxFollowPitchDeg()
	{
		return (l_fFollowCameraPitchDeg);
	}

	// 用于切换场景时设置位置和朝向
	public void SetPosAndEulerAngle(Vector3 vPos, Vector3 vEulerAngle, Vector3 vRefLookPos)
	{
		// The position is set first because SetEulerAngle measures the reference distance from
		// m_vRealPos.
		m_vRealPos = vPos;
		SetEulerAngle(vEulerAngle, vRefLookPos);
	}
	
	/// <summary>
	/// Clamps the distance to the range, wraps yaw and clamps pitch before storing destinations.
	/// With bAtOnce, every current value jumps to them and the look-at and directions are
	/// refreshed, while the camera position is only rebuilt by the next Tick.
	/// </summary>
	public void SetCameraParam(float distance, float yaw, float pitch, float roll, bool bAtOnce)
	{
		m_fDistOffsetDest = distance;
		ECUtility.a_Clamp(ref m_fDistOffsetDest, m_fCamMinOffsetDist, m_fCamMaxOffsetDist);

        float minDist = MinOffsetDist;
        float maxDist = MaxOffsetDist;
        ECUtility.a_Clamp(ref m_fDistOffsetDest, minDist, maxDist);
		
		yaw = ClipYawDegree(yaw);
		m_fYawDegDest = yaw;
		
		pitch = ClipPitchDegree(pitch);
		m_fPitchDegDest = pitch;
		
		m_fRollDegDest = roll;
		
		if(bAtOnce)
		{
			m_fDistOffset = m_fDistOffsetDest;
			
			m_fYawDeg = m_fYawDegDest;
			m_bChangingYaw = false;
			m_EulerAngle.y = m_fYawDeg;
			
			m_fPitchDeg = m_fPitchDegDest;
			m_bChangingPitch = false;
			m_EulerAngle.x = m_fPitchDeg;
			
			m_fRollDeg = m_fRollDegDest;
			m_EulerAngle.z = m_fRollDeg;

            // With dt 0, InterpPos leaves the look-at point where it is unless the target is over
            // 10 m away, where it jumps.
            float dt = 0;
            UpdateCameraLookAtPos(dt);
            ApplyDirAndUp();
		}
	}

    #region Dest Pos Trans
    /// <summary>
    /// A speed of 0 or less moves the camera at once and rederives the distance as the projection
    /// of the look-at point on the view direction. Otherwise a timed move starts. With bFarDest,
    /// the look-at point is re-placed along the view line and the point is kept for zooming.
    /// </summary>
    public bool SetDestPos(Vector3 vDestPos, float fSmoothSpeed, bool bFarDest = false)
    {
        if (bFarDest)
        {
            m_bCurHasFarDest = true;
            mFarDestPos = vDestPos;
        }
        else
        {
            m_bCurHasFarDest = false;
        }

        if (fSmoothSpeed <= 0)
        {
            m_vRealPos = vDestPos;
            m_fDistOffsetDest = m_fDistOffset = Vector3.Dot(m_vCamLookAt - m_vRealPos, m_vRealDir);
            if (bFarDest)
            {
                m_vCamLookAt = m_vRealPos + m_vRealDir * m_fDistOffset;
            }
            return true;
        }

        InnerApplyDestPos(vDestPos, fSmoothSpeed, 0.0f, bFarDest);
        return true;
    }

    /// <summary>
    /// The duration is distance over speed, so 3 m at 6 m/s takes 0.5 s; the first dt of progress
    /// is applied right away. A zero-length move leaves the duration 0, so nothing runs.
    /// </summary>
    protected bool InnerApplyDestPos(Vector3 vDestPos, float fSmoothSpeed, float dt, bool bChangeLookAt)
    {
        m_bDestTransChangeCamLookAt = bChangeLookAt;
        mDestStartPos = m_vRealPos;
        mDestTransToPos = vDestPos;

        mDestPosTransTime = 0.0f;
        mDestPosTransDuration = (mDestTransToPos - mDestStartPos).magnitude / fSmoothSpeed;
        return ApplyByDestPosTrans(dt);
    }

    /// <summary>
    /// Returns false when idle. Otherwise it lerps the camera by elapsed time over duration, snaps
    /// and goes idle on the last frame, and rederives the distance from the projection. It returns
    /// true on every active frame, which makes Tick skip look-at following.
    /// </summary>
    protected bool ApplyByDestPosTrans(float dt)
    {
        if (mDestPosTransDuration == 0) { return false; }
        mDestPosTransTime += dt;
        if (mDestPosTransTime >= mDestPosTransDuration)
        {
            mDestPosTransDuration = 0.0f;
            m_vRealPos = mDestTransToPos;
        }
        else
        {
            m_vRealPos = Vector3.Lerp(mDestStartPos, mDestTransToPos, mDestPosTransTime / mDestPosTransDuration);
        }
        m_fDistOffsetDest = m_fDistOffset = Vector3.Dot(m_vCamLookAt - m_vRealPos, m_vRealDir);

        if (m_bDestTransChangeCamLookAt)
        {
            m_vCamLookAt = m_vRealPos + m_vRealDir * m_fDistOffset;
        }
        return true;
    }
    #endregion



    /// <summary>
    /// A positive ratio zooms out: toward the far destination while one is set, else by raising the
    /// destination distance. A negative ratio during a bone look-at moves the camera toward the
    /// look-at point, else lowers the destination distance. Either way the distance stays within
    /// MinOffsetDist..MaxOffsetDist.
    /// </summary>
    public bool ChangeDestDist(float fDistDeltaRatio)
    {
        if (!EnableChangeDist || fDistDeltaRatio == 0) { return false; }

        float minDist = MinOffsetDist;
        float maxDist = MaxOffsetDist;
        // The ratio scales the whole range: 0.1 with a 1..10 m range is 0.9 m.
        float fChange = fDistDeltaRatio * (maxDist - minDist);
        if (fDistDeltaRatio > 0)
        {
            if (m_bCurHasFarDest)
            {
                Vector3 vDir = mFarDestPos - m_vRealPos;
                float fTotalDist = vDir.magnitude;
                if (fTotalDist < 0.001f) { return false; }
                vDir.Normalize();
                // The camera only backs away toward a far point that lies behind the view
                // direction; otherwise the zoom is refused.
                if (Vector3.Dot(vDir, m_vRealDir) > 0) { return false; }
                Vector3 vMove = m_vRealPos + vDir * Mathf.Min(fChange, fTotalDist);
                InnerApplyDestPos(vMove, 6f, 0.05f, (!m_bLookingAtBone));
                return true;
            }
        }
        else if (m_bLookingAtBone && mLookAtBoneDist_Dest > 0)
        {
            // While a smooth bone approach is still unmeasured, zooming in only re-measures the
            // bone distance and starts that approach, without moving the look-at point.
            if (mLookBoneModel && mLookAtBone.Length > 0 && mLookAtBoneDist < 0)
            {
                return ApplyLookAtBone(0, false);
            }
            Vector3 vDir = m_vCamLookAt - m_vRealPos;
            float fRemain = vDir.magnitude - minDist;
            // The approach stops at the minimum distance: with the look-at 3 m away and a minimum
            // of 1, at most 2 m remain.
            if (fRemain <= 0.001f) { return false; }
            vDir.Normalize();
            if (Vector3.Dot(vDir, m_vRealDir) < 0) { return false; }
            Vector3 vMove = m_vRealPos + vDir * Mathf.Min(-fChange, fRemain);
            InnerApplyDestPos(vMove, 6f, 0.05f, false);
            return true;
        }
        m_fDistOffsetDest += fChange;
        ECUtility.a_Clamp(ref m_fDistOffsetDest, minDist, maxDist);
        return true;
    }

    #region lookat bone
    /// <summary>
    /// Stores the model and bone without setting m_bLookingAtBone, so Tick does not track the bone
    /// until LookAtBone runs.
    /// </summary>
    public void SetLookRefBone(GameObject LookBoneModel, string strBone)
    {
        mLookBoneModel = LookBoneModel;
        mLookAtBone = strBone;
    }

    /// <summary>
    /// With bSmooth, the bone distance is marked unmeasured so the first ApplyLookAtBone starts a 6
    /// m/s move to fDist behind the bone. Without it, the distance starts at fDist and is eased
    /// from there.
    /// </summary>
    public void LookAtBone(GameObject LookBoneModel, string strBone, float fDist, float fOffRight, float fOffY, bool bSmooth, bool bOnlyUseBoneOffY)
    {
        mLookBoneModel = LookBoneModel;
        mLookAtBone = strBone;
        mLookAtBoneDist_Dest = fDist;
        mLookBoneOffsetX = fOffRight;
        mLookBoneOffsetY = fOffY;
        m_bOnlyUseBoneOffY = bOnlyUseBoneOffY;

        if (!bSmooth)
        {
            mLookAtBoneDist = fDist;
        }
        else
        {
            mLookAtBoneDist = -1f;
        }

        m_bLookingAtBone = true;
        ApplyLookAtBone(0, true);
    }

    /// <summary>
    /// Drops all bone state and keeps the camera where it is: the distance becomes the projection
    /// of the old look-at point, clamped to the range, so a projection of 12 with a maximum of 10
    /// gives 10. The look-at point is then moved onto the view line at that distance.
    /// </summary>
    public void StopLookAtBone()
    {
        m_bLookingAtBone = false;
        mBoneOffY_Dest = mBoneOffY = s_invalidBoneOffY;
        mLookAtBoneDist = -1f;
        mLookAtBoneDist_Dest = -1f;
        float fDist = Vector3.Dot(m_vCamLookAt - m_vRealPos, m_vRealDir);
        ECUtility.a_Clamp(ref fDist, m_fCamMinOffsetDist, m_fCamMaxOffsetDist);
        m_fDistOffsetDest = m_fDistOffset = fDist;
        m_vCamLookAt = m_vRealPos + m_vRealDir * m_fDistOffset;
    }

    private static float s_invalidBoneOffY = -10000f;

    /// <summary>
    /// With bLookingOrRef true it runs only during a bone look-at and moves the look-at point to
    /// the bone; with false it only measures. Returns true when the named bone object is found
    /// under the model through LuaStatic.FindChild.
    /// </summary>
    protected bool ApplyLookAtBone(float dt, bool bLookingOrRef)
    {
        if (bLookingOrRef && !m_bLookingAtBone) { return false; }
        GameObject goRef = mLookBoneModel;
        if (!goRef) { return false; }
        if (mLookAtBone.Length <= 0) { return false; }
        bool bRet = false;
        Vector3 vBonePos = m_vCamLookAt;

        GameObject goBone = LuaStatic.FindChild(goRef, mLookAtBone);
        if (goBone != null)
        {
            bRet = true;
            // In height-only mode the model root's position is lifted by the bone's eased height
            // over the root. At dt 0.02 the ease closes 1.6 percent of the gap per frame.
            if (m_bOnlyUseBoneOffY)
            {
                mBoneOffY_Dest = goBone.transform.position.y - goRef.transform.position.y;
                if (mBoneOffY == s_invalidBoneOffY)
                {
                    mBoneOffY = mBoneOffY_Dest;
                }
                else
                {
                    InterpFloat(ref mBoneOffY, mBoneOffY_Dest, 0.8f, dt);
                }
                vBonePos = goRef.transform.position;
                vBonePos.y += mBoneOffY;
            }
            else
            {
                vBonePos = goBone.transform.position;
            }
            // A positive fOffY lowers the target, and fOffRight shifts it along the camera's right
            // axis.
            vBonePos.y -= mLookBoneOffsetY;
            vBonePos += mLookBoneOffsetX * m_vRealRight;
        }
        Vector3 vDestPos;
        if (bRet)
        {
            if (bLookingOrRef)
            {
                m_vCamLookAt = vBonePos;
            }
            // The first measurement starts a timed move to the destination distance behind the
            // bone. Later frames ease the measured distance at ratio 2 and write it straight into
            // the current distance.
            if (mLookAtBoneDist_Dest > 0)
            {
                if (mLookAtBoneDist < 0)
                {
                    mLookAtBoneDist = (vBonePos - m_vRealPos).magnitude;
                    vDestPos = vBonePos - mLookAtBoneDist_Dest * m_vRealDir;
                    InnerApplyDestPos(vDestPos, 6f, 0.0f, false);
                }
                else
                {
                    InterpFloat(ref mLookAtBoneDist, mLookAtBoneDist_Dest, 2f, dt, 2f);
                    m_fDistOffset = mLookAtBoneDist;
                }
            }
            else if (mLookAtBoneDist < 0)
            {
                mLookAtBoneDist = (vBonePos - m_vRealPos).magnitude;
            }
        }
        return bRet;
    }
    #endregion

    /// <summary>
    /// Moves a fraction fRatio * dt of the gap and snaps when that fraction reaches 1. Within
    /// fMinSpeedThresh * dt of the target the value is left unchanged, which is 0.001 at the
    /// defaults 0.05 and 0.02. Returns true only when the value already matched or snapped.
    /// </summary>
    protected bool InterpFloat(ref float fCurVal, float fDestVal, float fRatio = 0.8f, float fDeltaTime = 0.02f, float fMinSpeedThresh = 0.05f)
    {
        if (fCurVal == fDestVal) { return true; }
        float fOffset = fDestVal - fCurVal;
        float fDist = Mathf.Abs(fOffset);
        float fStepDistance = fMinSpeedThresh * fDeltaTime;
        if (fDist > fStepDistance)
        {
            float fScale = fRatio * fDeltaTime;
            if (fScale >= 1.0f)
            {
                fCurVal = fDestVal;
                return true;
            }
            fCurVal += fOffset * fScale;
            return false;
        }
        return false;
    }
}
