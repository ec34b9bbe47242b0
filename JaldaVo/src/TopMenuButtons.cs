using System.Windows.Controls.Primitives;

namespace JaldaVo
{
    /// <summary>
    /// The room/menu buttons of the top bar.
    /// </summary>
    public class TopMenuButtons : ToggleButton
    {
    }
}
