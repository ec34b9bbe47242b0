using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Threading;
namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for ExportSettingsWnd.xaml
    /// </summary>
    public partial class ExportSettingsWnd : System.Windows.Window
    {
        public ExportSettingsWnd()
        {
            InitializeComponent();            
        }

        public bool ShowDialog(ExportSettingsParms parms, System.Windows.UIElement placementtarget, double dPlacementHOffs, double dPlacementVOffset)
        {
            m_ExportSettingsWnd.Initialize(parms, null, this);

            // Runs after ShowDialog starts, once layout has given the settings control its
            // ActualHeight.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new System.Threading.SendOrPostCallback((state)=>
            {
                PointsToPixConverter ptox = new PointsToPixConverter();
                // Clamped to at least 1 so a zero or failed conversion never shrinks or zeroes the
                // offset.
                double dPixPerPointY = Math.Max(ptox.PointsToPixels(1, PointsToPixConverter.LengthDirection.Vertical), 1);
                // Shifts the window up by half the control height less the caption height, scaled
                // to pixels; with height 300, caption 23 and factor 1 the top moves up 127.
                double dOffsetY = m_ExportSettingsWnd.ActualHeight/2;
                dOffsetY -= SystemParameters.WindowCaptionHeight;
                dOffsetY*= dPixPerPointY;
                this.Top -= dOffsetY;

                // Keeps the window from opening above the top of the screen.
                if(this.Top<0)
                {
                    this.Top = 0;
                }

                this.Left += SystemParameters.BorderWidth;
            }), null); // position async as window has not computed its final size yet

            System.Windows.Point pt = placementtarget.PointToScreen(new System.Windows.Point(0, 0));
            pt.X += dPlacementHOffs;
            pt.Y += dPlacementVOffset;

            PointsToPixConverter ptox2 = new PointsToPixConverter();
            double dPixPerPointX = Math.Max(ptox2.PointsToPixels(1, PointsToPixConverter.LengthDirection.Horizontal), 1);
            double dPixPerPointY2 = Math.Max(ptox2.PointsToPixels(1, PointsToPixConverter.LengthDirection.Vertical), 1);

            // Screen coordinates are in pixels, so dividing by the per-point factor converts them
            // before setting Left and Top.
            this.Left = pt.X/dPixPerPointX;
            this.Top = pt.Y/dPixPerPointY2;

            try
            {
                this.ShowDialog(); // use standalone window as the mspaint Identify Colors control might hide the popup control
            }
            catch(Exception ex)
            {
                // This exception will occur of you re-open the window again after the first close
                return false;
            }
            
            // Reports whether the user confirmed, read from the hosted control after the dialog
            // closes.
            return m_ExportSettingsWnd._bOk;
        }
    }

}
