namespace EC
{
    /// <summary>The game's text input field, an NGUI UIInput (Lua reads and sets its value).</summary>
    public class ECUIInput : UIInput
    {
    }
}
