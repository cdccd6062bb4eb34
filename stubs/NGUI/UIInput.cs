// Stand-in for NGUI's UIInput, the text input field: it keeps the text set as its value (no
// keyboard, caret or label here).
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public string value { get; set; } = "";
}
