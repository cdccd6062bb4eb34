// Stand-in for NGUI's UIPanel: keeps its depth, the draw order among panels. Nothing is drawn.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public int depth { get; set; }
}
