namespace JaldaVo
{
    /// <summary>
    /// A ToolbarToggleButton that stays pressed while checked (one of a group of view choices).
    /// </summary>
    public class ToolbarPressedButton : ToolbarToggleButton
    {
    }
}
