// Stands in for ZoomPanAndCrop's CropDialog, the outside crop control MainView holds (CropDlg) and
// CropContainerWnd shows undocked: the image, and a crop frame drawn by dragging.
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using TranslationByMarkupExtension;

namespace ZoomPanAndCrop
{
    /// <summary>
    /// The crop panel: shows the image it is given (theImage) with the crop frame, which the user
    /// draws by dragging over the image. The frame is kept in the pixels of the original image
    /// (SetNameAndSize) and travels as "x,y,width,height": in as the filter parameter of
    /// SetCropParam, out as the sender of Callgallery when OK is pressed. Close, undock (dock in
    /// window mode) and help raise their events; the other events carry a string as sender.
    /// </summary>
    public class CropDialog : UserControl
    {
        public event EventHandler CloseCropPressed;
        public event EventHandler UndockCropPressed;
        public event EventHandler Callgallery;
        /// <summary>
        /// Raised by OnTimer with the image ID as a decimal string, at most once per image ID until
        /// SetCropParam switches to another ID.
        /// </summary>
        public event EventHandler AskSL4Image;
        public event EventHandler CallHelp;
        /// <summary>
        /// Raised by SetCropParam with a message naming the image ID and the file.
        /// </summary>
        public event EventHandler Logging;

        /// <summary>
        /// The picture shown; it may be smaller than the original image, and Scale converts between
        /// the two.
        /// </summary>
        private System.Drawing.Bitmap _image;
        /// <summary>
        /// -1 means no image yet, and OnTimer asks the host only for IDs of 0 and above.
        /// </summary>
        private int _imageID = -1;
        private string _fileName = "";
        private string _filterParam = "";
        private string _name = "";
        /// <summary>
        /// Size of the original image in pixels; 0 makes OrigWidth and OrigHeight use the bitmap's
        /// size instead.
        /// </summary>
        private int _sizeX, _sizeY;
        private bool _windowMode;
        private bool _askedForImage;
        private Rect _crop = Rect.Empty;   // in pixels of the original image; empty: the whole image
        private Point _dragStart;
        /// <summary>
        /// Ticks every half second, but only between StartDispatcherTimer and StopDispatcherTimer.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };

        private readonly TextBlock _title = new TextBlock { Margin = new Thickness(5, 0, 5, 0), VerticalAlignment = VerticalAlignment.Center, Foreground = Brushes.White };
        private readonly Button _ok = new Button { Margin = new Thickness(2) };
        private readonly Button _undock = new Button { Margin = new Thickness(2) };
        private readonly Button _help = new Button { Margin = new Thickness(2) };
        private readonly Button _close = new Button { Margin = new Thickness(2) };
        /// <summary>
        /// Stretch.None shows the bitmap at its pixel size, so the overlay above it works in bitmap
        /// pixels, while the Viewbox scales image and overlay together for display.
        /// </summary>
        private readonly Image _view = new Image { Stretch = Stretch.None };
        /// <summary>
        /// A transparent rather than null background lets the canvas receive mouse clicks over the
        /// whole picture, not only over the frame.
        /// </summary>
        private readonly Canvas _overlay = new Canvas { Background = Brushes.Transparent };
        private readonly Rectangle _frame = new Rectangle { Stroke = Brushes.White, StrokeThickness = 2, StrokeDashArray = new DoubleCollection { 4, 2 } };
        private readonly Grid _picture = new Grid();

        public CropDialog()
        {
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(_ok);
            buttons.Children.Add(_undock);
            buttons.Children.Add(_help);
            buttons.Children.Add(_close);
            DockPanel top = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Right);
            top.Children.Add(buttons);
            top.Children.Add(_title);

            _overlay.Children.Add(_frame);
            _picture.Children.Add(_view);
            _picture.Children.Add(_overlay);
            DockPanel root = new DockPanel { Background = Brushes.Black };
            DockPanel.SetDock(top, Dock.Top);
            root.Children.Add(top);
            root.Children.Add(new Viewbox { Child = _picture, Stretch = Stretch.Uniform, Margin = new Thickness(5) });
            Content = root;

            _ok.Click += (s, e) => Callgallery?.Invoke(CropString(), EventArgs.Empty);
            _undock.Click += (s, e) => UndockCropPressed?.Invoke(this, EventArgs.Empty);
            _help.Click += (s, e) => CallHelp?.Invoke("Crop", EventArgs.Empty);
            _close.Click += (s, e) => CloseCropPressed?.Invoke(this, EventArgs.Empty);
            _overlay.MouseLeftButtonDown += OnFrameStart;
            _overlay.MouseMove += OnFrameMove;
            // Releasing capture ends the drag, since OnFrameMove acts only while the overlay holds
            // the mouse.
            _overlay.MouseLeftButtonUp += (s, e) => _overlay.ReleaseMouseCapture();
            _timer.Tick += OnTimer;
            // Sets the button captions and the title before any image is known.
            SetCulture(null);
        }

        public System.Drawing.Bitmap theImage
        {
            get { return _image; }
            set
            {
                _image = value;
                Refresh();
            }
        }

        public void SetCropParam(int nImageID, string strFileName, string FilterParam)
        {
            // A different image ID drops the current picture and lets OnTimer ask for it again;
            // the same ID keeps both.
            if (nImageID != _imageID)
            {
                _image = null;
                _askedForImage = false;
            }
            _imageID = nImageID;
            _fileName = strFileName ?? "";
            _filterParam = FilterParam ?? "";
            // An unparsable or empty parameter yields Rect.Empty, which Crop reads as the whole
            // image.
            _crop = ParseCrop(_filterParam);
            Logging?.Invoke(string.Format("Crop: image {0} ({1})", _imageID, _fileName), EventArgs.Empty);
            Refresh();
        }

        public void SetNameAndSize(string Name, int sizeX, int sizeY)
        {
            _name = Name ?? "";
            _sizeX = sizeX;
            _sizeY = sizeY;
            Refresh();
        }

        public void SetCulture(string culture)
        {
            _ok.Content = TranslationManager.Instance.Translate("OK");
            _help.Content = TranslationManager.Instance.Translate("Common.OnlineHelp");
            _close.Content = TranslationManager.Instance.Translate("Common.Close");
            // Reapplies the undock caption, which depends on the window mode.
            SetWindowMode(_windowMode);
            Refresh();
        }

        /// <summary>
        /// In window mode the panel sits in its own window and the undock button docks it again.
        /// </summary>
        public void SetWindowMode(bool bWindow)
        {
            _windowMode = bWindow;
            _undock.Content = bWindow ? "Dock" : "Undock";
        }

        public void StartDispatcherTimer()
        {
            _timer.Start();
        }

        public void StopDispatcherTimer()
        {
            _timer.Stop();
        }

        /// <summary>
        /// Copies the crop state into a new panel. The bitmap is shared by reference, event
        /// handlers are not carried over, and the new timer is not started. theImage is set last so
        /// that its Refresh sees the other fields.
        /// </summary>
        public CropDialog Clone()
        {
            CropDialog c = new CropDialog();
            c._imageID = _imageID;
            c._fileName = _fileName;
            c._filterParam = _filterParam;
            c._name = _name;
            c._sizeX = _sizeX;
            c._sizeY = _sizeY;
            c._askedForImage = _askedForImage;
            c._crop = _crop;
            c.theImage = _image;
            return c;
        }

        /// <summary>
        /// Shows the current image and frame again.
        /// </summary>
        public void Refresh()
        {
            _title.Text = TranslationManager.Instance.Translate("CropToolHeadLine") + "  " + _name;
            if (_image == null)
            {
                _view.Source = null;
                _frame.Visibility = Visibility.Collapsed;
                return;
            }
            // The System.Drawing bitmap goes through a PNG in memory; OnLoad makes EndInit read
            // the whole stream, so the stream can be disposed right after.
            using (MemoryStream ms = new MemoryStream())
            {
                _image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ms.Position = 0;
                BitmapImage bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.StreamSource = ms;
                bmp.EndInit();
                _view.Source = bmp;
            }
            // Sizing the picture and the overlay to the bitmap keeps overlay coordinates equal to
            // bitmap pixels.
            _picture.Width = _overlay.Width = _image.Width;
            _picture.Height = _overlay.Height = _image.Height;
            ShowFrame();
        }

        private double OrigWidth { get { return _sizeX > 0 ? _sizeX : (_image != null ? _image.Width : 0); } }
        private double OrigHeight { get { return _sizeY > 0 ? _sizeY : (_image != null ? _image.Height : 0); } }
        /// <summary>
        /// Bitmap pixels per original pixel: a 1000-pixel-wide bitmap of a 4000-pixel original
        /// gives 0.25, and with no bitmap or no known width the scale is 1.
        /// </summary>
        private double Scale { get { return _image == null || OrigWidth == 0 ? 1 : _image.Width / OrigWidth; } }

        /// <summary>
        /// The frame; no frame given means the whole image.
        /// </summary>
        private Rect Crop { get { return _crop.IsEmpty ? new Rect(0, 0, OrigWidth, OrigHeight) : _crop; } }

        private void ShowFrame()
        {
            double f = Scale;
            Rect c = Crop;
            // Original-image coordinates are multiplied by Scale to place the frame, so x 800 at
            // scale 0.25 lands at 200.
            Canvas.SetLeft(_frame, c.X * f);
            Canvas.SetTop(_frame, c.Y * f);
            _frame.Width = c.Width * f;
            _frame.Height = c.Height * f;
            _frame.Visibility = Visibility.Visible;
        }

        private void OnFrameStart(object sender, MouseButtonEventArgs e)
        {
            if (_image == null) return;
            _dragStart = e.GetPosition(_overlay);
            _overlay.CaptureMouse();
        }

        private void OnFrameMove(object sender, MouseEventArgs e)
        {
            if (!_overlay.IsMouseCaptured) return;
            Point p = e.GetPosition(_overlay);
            // The pointer is clamped to the bitmap so the frame cannot leave the picture.
            p.X = Math.Max(0, Math.Min(p.X, _image.Width));
            p.Y = Math.Max(0, Math.Min(p.Y, _image.Height));
            // Rect built from two points orders them, so dragging up or left still gives a
            // positive size: a drag from (300,200) to (100,50) at scale 0.25 gives
            // (100,50,200,150) on the overlay and (400,200,800,600) in original pixels.
            Rect r = new Rect(_dragStart, p);
            double f = Scale;
            _crop = new Rect(r.X / f, r.Y / f, r.Width / f, r.Height / f);
            ShowFrame();
        }

        private void OnTimer(object sender, EventArgs e)
        {
            // Without a picture for the current image, the host is asked once for the original.
            if (_imageID >= 0 && _image == null && !_askedForImage)
            {
                // The flag is set before the event fires, so later ticks do not ask again while
                // the host is answering.
                _askedForImage = true;
                AskSL4Image?.Invoke(_imageID.ToString(), EventArgs.Empty);
            }
        }

        private string CropString()
        {
            Rect c = Crop;
            // Formatted with the invariant culture so the numbers parse back in ParseCrop;
            // Math.Round rounds halves to even, so 400.5 becomes 400.
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}",
                Math.Round(c.X), Math.Round(c.Y), Math.Round(c.Width), Math.Round(c.Height));
        }

        private static Rect ParseCrop(string s)
        {
            // Only exactly four numbers with positive width and height count: an empty parameter
            // or 10,10,0,50 both give Rect.Empty, which stands for the whole image.
            string[] p = s.Split(',');
            double x, y, w, h;
            if (p.Length == 4 &&
                double.TryParse(p[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) &&
                double.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y) &&
                double.TryParse(p[2], NumberStyles.Float, CultureInfo.InvariantCulture, out w) &&
                double.TryParse(p[3], NumberStyles.Float, CultureInfo.InvariantCulture, out h) &&
                w > 0 && h > 0)
                return new Rect(x, y, w, h);
            return Rect.Empty;
        }
    }
}
