/// <summary>Home camera operation; eNone is the normal follow camera. Lua passes it as an integer.</summary>
public enum HOME_CAM_OP
{
    eNone = 0,
}

/// <summary>Phase of a touch gesture.</summary>
public enum GESTURE_STATE
{
    BEGIN,
    CHANGE,
    END,
}
