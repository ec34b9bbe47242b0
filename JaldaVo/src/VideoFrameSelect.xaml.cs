/*
 * Window for picking a single frame from a video. Setting MediaFileName loads metadata and
 * rotation, and a slider chooses a time in milliseconds. A 250 ms timer hands the slider value to
 * a BackgroundWorker that decodes the frame off the UI thread and shows it; only one worker runs
 * at a time, and a new one starts on a later tick if the slider has moved. OK copies the chosen
 * position into Value and raises OkPressed, while Cancel closes the window. Constructed with
 * background recalculation off, the window builds no UI and serves only as a frame reader.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using BjSTools;
using BjSTools.Media.FFmpeg;
using MediaToolkit.Model;
using MediaToolkit.Options;
using UserControl = System.Windows.Controls.UserControl;

namespace JaldaVo

{
    /// <summary>
    /// Interaktionslogik für VideoFrameSelect.xaml
    /// </summary>
    /// 

    public partial class VideoFrameSelect : Window
    {

        /// <summary>
        /// Frees the GDI handle that Bitmap.GetHbitmap creates in ConvertBitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
        /// <summary>
        /// Path actually read, which differs from the value assigned to MediaFileName when a
        /// converted copy exists.
        /// </summary>
        private String _MediaFileName;
        private String _TempDir;
        private BjSTools.Media.FFmpeg.FFmpegMediaInfo ffmpeg;




        private MediaFile _inputFile;
        /// <summary>
        /// Rotation in degrees read from the video; 90 or 270 leads to rotating the first displayed
        /// frame.
        /// </summary>
        private int _nVideoRotation;
       

        public event EventHandler OkPressed;
        /// <summary>
        /// Extension of the converted copy looked up by GetConvertedMoviePath.
        /// </summary>
        private String ConvertedExt = ".avi";

        public String MediaFileName
        {
            get
            {
                return _MediaFileName;

            }
            // DataDir and lImageId must be set first, because the converted-copy lookup builds its
            // path from them; if that file exists, its path replaces the assigned value.
            set
            {
                if (System.IO.File.Exists(GetConvertedMoviePath()))
                {
                    _MediaFileName = GetConvertedMoviePath();
                }
                else
                {
                    _MediaFileName = value;

                }
                // The ffmpeg reader and the MediaToolkit metadata are both built from the chosen
                // path, and GetThumbFrame relies on both.
                ffmpeg = new BjSTools.Media.FFmpeg.FFmpegMediaInfo(_MediaFileName);


                _inputFile = new MediaFile { Filename = _MediaFileName };

                using (var engine = new MediaToolkit.Engine())
                {
                    engine.GetMetadata(_inputFile);

                }

                _nVideoRotation = ffmpeg.GetRotation();


                // The slider range ends 150 ms before the duration, so a 10 s clip gives a maximum
                // of 9850. The start value is the stored Value clamped to the duration, and the
                // first frame is requested at once rather than on a timer tick.
                if (RecalcInBackground)
                {
                    sliderPos.Maximum = _inputFile.Metadata.Duration.TotalMilliseconds - 150;
                    sliderPos.Value = Math.Min(Value, ffmpeg.Duration.TotalMilliseconds);
                    RecalcBackground();
                }
            }
        }



        /// <summary>
        /// Slider position in milliseconds; read when MediaFileName is set to choose the start
        /// frame, and written by OkClicked.
        /// </summary>
        public double Value = 0;

        private System.Windows.Threading.DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Slider value of the most recent decode request, compared with the slider so the same
        /// position is not decoded twice.
        /// </summary>
        private double lastVal = -1;
        /// <summary>
        /// Root folder for converted copies; it is static, so it applies to every window and must
        /// be set before GetConvertedMoviePath runs.
        /// </summary>
        public static string DataDir;
        /// <summary>
        /// Identifier that selects the converted copy's folder and file name.
        /// </summary>
        public long lImageId = 0;

        /// <summary>
        /// Builds DataDir\Videos\&lt;lImageId / 1000&gt;\v&lt;lImageId&gt;&lt;ext&gt; and creates
        /// missing folders as a side effect. For example, lImageId 123456 gives
        /// DataDir\Videos\123\v123456.avi, since integer division puts every thousand ids into one
        /// folder.
        /// </summary>
        private String GetConvertedMoviePath()
        {

            if (!Directory.Exists(String.Format("{0}\\Videos\\{1}", DataDir.TrimEnd('\\'), Convert.ToInt64(lImageId / 1000))))
            {
                if (!Directory.Exists(String.Format("{0}\\Videos\\", DataDir.TrimEnd('\\'))))
                {
                    Directory.CreateDirectory(String.Format("{0}\\Videos\\", DataDir.TrimEnd('\\')));
                }
                Directory.CreateDirectory(String.Format("{0}\\Videos\\{1}", DataDir.TrimEnd('\\'), Convert.ToInt64(lImageId / 1000)));
            }

            return String.Format("{0}\\Videos\\{1}\\v{2}{3}", DataDir.TrimEnd('\\'), Convert.ToInt64(lImageId / 1000), lImageId, ConvertedExt);



        }

        /// <summary>
        /// Takes ownership of the input: the bitmap is disposed and its GDI handle deleted in
        /// finally, even if the WPF conversion throws, so the caller must not use the bitmap
        /// afterwards.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource ConvertBitmap(System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }

            var hBitmap = bitmap.GetHbitmap();
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap,
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
                bitmap.Dispose();
            }
        }

        /// <summary>
        /// When false, the constructor skips InitializeComponent and the timer, and the
        /// MediaFileName setter skips all slider work.
        /// </summary>
        public bool RecalcInBackground = true;
        /// <summary>
        /// Non-null while a frame decode is in flight; cleared in the completion handler.
        /// </summary>
        BackgroundWorker _worker;

        public VideoFrameSelect(bool RecalcInBack = true)
        {
            RecalcInBackground = RecalcInBack;

                // Temporary folder where GetThumbFrame's MediaToolkit path writes thumbnail files.
                SLAction action = new SLAction();
                _TempDir = (String)action.GetStringValue(SLRoutedEventCommands.GetTempDir, "20Days");


            if (RecalcInBackground)
            {
                InitializeComponent();


                // Polls every 250 ms instead of reacting to each slider change, so fast dragging
                // runs at most one decode at a time and a later tick picks up the latest position.
                dispatcherTimer.Tick += Update_Settings_onTimer;
                dispatcherTimer.Interval = TimeSpan.FromMilliseconds(250);
                dispatcherTimer.Start();

                m_btnCopytoClipboard.ToolTip = SLLocalizer.GetLocalized("COMMON_COPY_IMAGE_TO_CLIPBOARD");


            }
        }

        private void RecalcBackground()
        {
            // Skips when the position is unchanged or a decode is still running. The value is
            // stored in lastVal before the worker starts, so DoWork reads a field rather than the
            // slider from its background thread.
            if (lastVal != sliderPos.Value && _worker == null)
            {
                _worker = new BackgroundWorker();
                _worker.WorkerReportsProgress = true;
                _worker.WorkerSupportsCancellation = true;


                lastVal = sliderPos.Value;

                // The plus and minus buttons are disabled at the slider ends.
                if (lastVal >= sliderPos.Maximum)
                    m_btnPlus.IsEnabled = false;
                else
                    m_btnPlus.IsEnabled = true;


                if (lastVal <= sliderPos.Minimum)
                    m_btnMinus.IsEnabled = false;
                else
                    m_btnMinus.IsEnabled = true;




                _worker.DoWork += (s, e) =>
                {
                    // Runs on a worker thread; freezing the bitmap makes it usable from the UI
                    // thread that displays it.
                    var frame = GetThumbFrame(Convert.ToInt64(lastVal));
                    if (frame != null)
                    {
                        frame.Freeze();
                    }

                    e.Result = frame;
                };

                _worker.RunWorkerCompleted += (s, e) =>
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new System.Threading.SendOrPostCallback(delegate (object a)
                    {
                        try
                        {
                            // Reading e.Result rethrows any exception from DoWork; the catch below
                            // logs it and clears _worker so later ticks can try again.
                            var frame = (BitmapSource)e.Result;

                            // Rotation is decided once, on the first frame shown: for a 90 or 270
                            // degree video whose decoded frame is wider than tall, a layout
                            // rotation by that angle is applied and kept for later frames.
                            if (Frame.Source == null)
                            {
                                if (_nVideoRotation == 90 || _nVideoRotation == 270)
                                {
                                    if (frame.Width > frame.Height)
                                    {
                                        System.Windows.Media.TransformGroup group = new System.Windows.Media.TransformGroup();
                                        System.Windows.Media.RotateTransform rotate = new System.Windows.Media.RotateTransform();
                                        rotate.Angle = _nVideoRotation;
                                        group.Children.Add(rotate);

                                        Frame.LayoutTransform = group;
                                    }
                                }
                            }


                            Frame.Source = frame;

                            // Clearing the worker lets the next timer tick start a new decode.
                            _worker = null;
                        }
                        catch (Exception ex)
                        {
                            _worker = null;
                            StudioLineCallbacks.CallFunc("WriteToLog", "Got an Exception during reading a Videframe: " + ex.Message + "\n" + ex.StackTrace);

                        }
                    }), null);
                };
                _worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Returns the frame at the given time, trying the ffmpeg reader first. If that yields
        /// nothing, MediaToolkit writes a JPEG into the temp folder, which is loaded and then
        /// deleted. Returns null when the thumbnail call throws or no file appears.
        /// </summary>
        public BitmapSource GetThumbFrame(Int64 milliSeconds)
        {
            var frame = ffmpeg.GetThumb(milliSeconds);
            if (frame != null)
            {
                return ConvertBitmap(frame);
            }
            else
            {
                // The temp folder, media file name and time are joined as they stand, so clip.mp4
                // at 5000 ms becomes clip.mp45000.jpg appended directly to _TempDir.
                var OutFile = _TempDir + System.IO.Path.GetFileName(MediaFileName) + milliSeconds.ToString() + ".jpg";
                var mTempFile = new MediaFile { Filename = OutFile };

                using (var engine = new MediaToolkit.Engine())
                {
                    engine.GetMetadata(_inputFile);

                   
                    var options7 = new ConversionOptions { Seek = TimeSpan.FromMilliseconds(milliSeconds) };

                    try
                    {
                        engine.GetThumbnail(_inputFile, mTempFile, options7);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                    
                    if (File.Exists(OutFile))
                    {

                        BitmapImage bmp = new BitmapImage();
                        bmp.BeginInit();
                        bmp.UriSource = new Uri(OutFile);
                        // OnLoad reads the whole image during EndInit, which is why the file can
                        // be deleted right after.
                        bmp.CacheOption = BitmapCacheOption.OnLoad;
                        bmp.EndInit();

                        File.Delete(OutFile);

                        return bmp;
                    }

                    return null;
                }

            }
        }

        private void OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> es)
        {

        }

        /// <summary>
        /// Each tick repeats the decode check.
        /// </summary>
        private void Update_Settings_onTimer(object sender, EventArgs e)
        {

            RecalcBackground();


        }


        /// <summary>
        /// Aktion beim klick auf den OK Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OkClicked(object sender, RoutedEventArgs e)
        {



            // The window stays open, and the OkPressed subscriber reads Value.
            Value = sliderPos.Value;

            if (OkPressed != null)
            {
                OkPressed(this, EventArgs.Empty);
            }

        }


        /// <summary>
        /// Aktion beim klick auf den Cancel button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelClicked(object sender, RoutedEventArgs e)
        {

            Close();
        }


        private void title_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {

            // Moves the window while the left button is held on the title area.
            DragMove();
        }

        /// <summary>
        /// Returns the creation_time metadata text, or an empty string when opening the file or
        /// reading the entry throws.
        /// </summary>
        public static string GetVideoCreateDate(string sFileName)
        {
            string sDate = "";
            try
            {
                BjSTools.Media.FFmpeg.FFmpegMediaInfo ffmpeg1;
                ffmpeg1 = new BjSTools.Media.FFmpeg.FFmpegMediaInfo(sFileName);

                sDate = ffmpeg1.Metadata["creation_time"];

                ffmpeg1.Dispose();
            }
            catch (Exception e)
            {
                var err = e.Message;
                sDate = "";

            }

            return sDate;
        }
        /// <summary>
        /// Returns the rotation in degrees, or 0 for a null or empty path or when reading fails;
        /// failures are logged with the path.
        /// </summary>
        public static int GetVideoRotation(string sVideoFilePath)
        {
            if (String.IsNullOrEmpty(sVideoFilePath))
                return 0;

            int rotation = 0;
            try
            {

                BjSTools.Media.FFmpeg.FFmpegMediaInfo ffmpeg;
                ffmpeg = new BjSTools.Media.FFmpeg.FFmpegMediaInfo(sVideoFilePath);
                rotation = ffmpeg.GetRotation();

                ffmpeg.Dispose();

            }
            catch (Exception e)
            {

                TraceLog.Log(String.Format("SLMediaPlayer - failed to get video rotation for video: {0}, Error: {1} ",
                    sVideoFilePath, e.Message));
            }
            return rotation;
        }
        /// <summary>
        /// Steps back 40 ms, clamped to the slider minimum; the next timer tick loads the new
        /// frame.
        /// </summary>
        private void OnMinusClicked(object sender, RoutedEventArgs e)
        {
            var dValue = sliderPos.Value;
            sliderPos.Value = Math.Max(sliderPos.Minimum, dValue - 40);
        }

        /// <summary>
        /// Steps forward 40 ms, clamped to the slider maximum.
        /// </summary>
        private void OnPlusClicked(object sender, RoutedEventArgs e)
        {
            var dValue = sliderPos.Value;
            sliderPos.Value = Math.Min(sliderPos.Maximum, dValue + 40);
        }

        private void OnCopyToClipboard(object sender, RoutedEventArgs e)
        {
            // Copies whichever frame is currently displayed, and does nothing before the first
            // frame arrives.
            if (Frame.Source != null && Frame.Source is BitmapSource)
            {
                System.Windows.Clipboard.SetImage((BitmapSource)Frame.Source);
            }
        }
    }
}
