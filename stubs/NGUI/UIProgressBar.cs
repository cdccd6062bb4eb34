// Stand-in for NGUI's UIProgressBar: keeps its value, clamped to 0..1. Nothing is drawn.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    float current = 1f;

    public float value { get { return current; } set { current = Mathf.Clamp01(value); } }
}
