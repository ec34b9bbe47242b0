using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace JaldaVo
{
    /// <summary>
    /// The main window when no host page exists: it shows its own MainView. RepositionFrames moves
    /// every open frame to the host's rectangle (in pixels).
    /// </summary>
    public class StudioLineMainFrame : Window
    {
        private static List<StudioLineMainFrame> _Frames = new List<StudioLineMainFrame>();

        public MainView Main { get; private set; }

        public StudioLineMainFrame(bool bShowInTaskbar)
        {
            ShowInTaskbar = bShowInTaskbar;
            Main = new MainView();
            Content = Main;
            _Frames.Add(this);
            Closed += (sender, e) => _Frames.Remove(this);
        }

        public static void RepositionFrames(int x, int y, int cx, int cy)
        {
            foreach (StudioLineMainFrame frame in _Frames)
            {
                DpiScale dpi = VisualTreeHelper.GetDpi(frame);
                frame.Left = x / dpi.DpiScaleX;
                frame.Top = y / dpi.DpiScaleY;
                frame.Width = cx / dpi.DpiScaleX;
                frame.Height = cy / dpi.DpiScaleY;
            }
        }
    }
}
