using UnityEngine;

/// <summary>Marks a GameObject created at run time; Lua sees it only as a MonoBehaviour.</summary>
public class DynamicObj : MonoBehaviour
{
}
