using UnityEngine;

/// <summary>Base of the motors that move an object; Lua links LinearMotor to it (mtpMotor).</summary>
public class Motor : MonoBehaviour
{
}

/// <summary>A motor moving its object along a line; Lua sees only its existence check.</summary>
public class LinearMotor : Motor
{
}
