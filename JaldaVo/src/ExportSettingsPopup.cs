/*
 * Toggles an export-settings popup anchored to a given element: a call while it is open closes it,
 * otherwise the settings control is initialized with this popup as its host and the popup opens at
 * the offsets.
 */
using System.Windows.Controls.Primitives;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for ExportSettingsPopup.xaml
    /// </summary>
    public partial class ExportSettingsPopup : Popup
    {
        public ExportSettingsPopup()
        {
            this.InitializeComponent();
        }

        public void Show(ExportSettingsParms parms, System.Windows.UIElement placementtarget, double dPlacementHOffs, double dPlacementVOffset)
        {
            // A second call closes the popup and returns before reinitializing, so the previous
            // settings stay untouched.
            if(IsOpen)
            {
                IsOpen = false;
                return;
            }

            m_ExportSettings.Initialize(parms, this, null);    
            this.PlacementTarget = placementtarget;
            this.HorizontalOffset = dPlacementHOffs;
            this.VerticalOffset = dPlacementVOffset;
                         
            this.IsOpen = true;
        }
    }
}
