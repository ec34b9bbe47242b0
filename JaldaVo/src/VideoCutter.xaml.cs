/*
 * Trims a video to a start and end picked on a range slider, shows a preview frame, and re-encodes
 * the chosen span with FFmpeg into a per-image cache under DataDir. Setting MediaFileName reads
 * the duration and rotation, restores a saved start and length from an XML sidecar, and sets up
 * the slider. A 250 ms timer renders a thumbnail on a BackgroundWorker; the single _worker field
 * serializes thumbnail and conversion jobs, so a conversion asked for mid-thumbnail is retried on
 * a later tick. OK encodes the span, or for the full span restores the original, then closes;
 * Cancel kills a running encode.
 */
using MediaToolkit.Model;
using MediaToolkit.Options;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DesignInControl;
using BjSTools.Media.FFmpeg;
using MediaToolkit;
using System.Xml;
using System.Threading;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using SLAction = JaldaVo.SLAction;
using SLRoutedEventCommands = JaldaVo.SLRoutedEventCommands;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for VideoCutter.xaml
    /// </summary>
    public partial class VideoCutter : Window
    {
        private string _MediaFileName;
        /// <summary>
        /// lImageId and DataDir must be set before assigning this, because the setter builds cache
        /// paths from them; sliderPos must also exist, which the constructor's InitializeComponent
        /// provides.
        /// </summary>
        public string MediaFileName
        {
            get { return _MediaFileName; }
            set
            {
                _MediaFileName = value;

                // 2023.12.03 for migration for cache dir 
                try
                {
                    // For "C:\D\Videos\12\i12345.mp4" this gives "C:\D\Videos\12\i12345.orig.mp4";
                    // when such a copy sits beside the media file, the media file is treated as a
                    // cut, moved to the "i" cache path, and the ".orig" copy takes back the media
                    // name, with the sidecar following the cut.
                    string sOrgMedia = System.IO.Path.GetDirectoryName(_MediaFileName) + @"\" + System.IO.Path.GetFileNameWithoutExtension(_MediaFileName) + ".orig" + System.IO.Path.GetExtension(_MediaFileName);
                    if (System.IO.File.Exists(sOrgMedia) && System.IO.File.Exists(_MediaFileName))
                    {
                        // Case-insensitive prefix test, so only media files inside DataDir are
                        // migrated; the strict length test excludes DataDir itself.
                        if (_MediaFileName.Length > DataDir.Length && _MediaFileName.Substring(0, DataDir.Length).ToLower() == DataDir.ToLower())
                        {
                            string sNewFN = GetConvertedMoviePath("i");
                            // Migration runs only once: if the cache file already exists nothing
                            // is moved.
                            if (!System.IO.File.Exists(sNewFN))
                            {
                                System.IO.Directory.Move(_MediaFileName, sNewFN);
                                System.IO.Directory.Move(sOrgMedia, _MediaFileName);
                                if (System.IO.File.Exists(_MediaFileName + ".xml"))
                                    System.IO.Directory.Move(_MediaFileName + ".xml", sNewFN + ".xml");
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                var engine = new BjSTools.Media.FFmpeg.FFmpegMediaInfo(_MediaFileName);

                MediaFile VideoFile = new MediaFile { Filename = _MediaFileName };

                // The slider spans the duration minus 41 ms, rounded to whole ms, so a 10 s clip
                // gives a maximum of 9959; the full span is the default range until a sidecar
                // overrides it.
                sliderPos.Maximum = Math.Round(engine.Duration.TotalMilliseconds - 41, 0);
                UpperValue = Math.Round(engine.Duration.TotalMilliseconds - 41, 0);
                LowerValue = 0;

                XmlDocument document = new XmlDocument();

                // The sidecar of the cached cut is preferred and the media file's own sidecar is
                // only a fallback. Both are read as Root/Settings with "start" and "length" in ms,
                // so start 2000 and length 5000 give the range 2000 to 7000; a failure keeps
                // whatever values were already set.
                string sXMLFile = GetConvertedMoviePath("i") + ".xml";
                if (System.IO.File.Exists(sXMLFile))
                {
                    try
                    {
                        document.Load(sXMLFile);
                        XmlNode setTop = document.FirstChild.FirstChild;
                        if (setTop != null) LowerValue = Convert.ToDouble(setTop.Attributes["start"].Value);
                        if (setTop != null) UpperValue = LowerValue + Convert.ToDouble(setTop.Attributes["length"].Value);
                    }
                    catch (Exception)
                    { }
                }
                else if (System.IO.File.Exists(_MediaFileName+".xml"))
                {
                    try
                    {
                        document.Load(_MediaFileName + ".xml");
                        XmlNode setTop = document.FirstChild.FirstChild;
                        if (setTop != null) LowerValue = Convert.ToDouble(setTop.Attributes["start"].Value);
                        if (setTop != null) UpperValue = LowerValue + Convert.ToDouble(setTop.Attributes["length"].Value);
                    }
                    catch (Exception)
                    { }
                }
                // Upper is applied before lower, and slPos is set last, so the first preview frame
                // shows the start of the range.
                sliderPos.UpperValue = UpperValue;
                sliderPos.LowerValue = slPos = LowerValue;


                using (var engine2 = new Engine())
                {
                    engine2.GetMetadata(VideoFile);
                }

                // The rotation in degrees is kept for RecalcBackground, which turns the first
                // frame to match.
                _nVideoRotation = engine.GetRotation();

                // Requests the first thumbnail at once instead of waiting for a timer tick.
                if(RecalcInBackground)
                {
                    RecalcBackground();
                }
                engine.Dispose();
                VideoFile = null;
            }
        }

        /// <summary>
        /// Builds DataDir\Videos\{id/1000}\{prefix}{id}{ext} and creates the bucket folder when it
        /// is missing; id 12345, prefix "i" and ext ".mp4" give "...\Videos\12\i12345.mp4". An
        /// empty ext falls back to the media file's extension.
        /// </summary>
        public static string staticGetConvertedMoviePath(long lImageId, string MediaFileName, string sPfx, string sExt)
        {
            if (string.IsNullOrEmpty(sExt))
                sExt = System.IO.Path.GetExtension(MediaFileName);
            if (!System.IO.Directory.Exists(string.Format("{0}\\Videos\\{1}", DataDir.TrimEnd(new char[] { '\\' }), Convert.ToInt64(lImageId / 1000))))
            {
                if (!System.IO.Directory.Exists(string.Format("{0}\\Videos\\", DataDir.TrimEnd(new char[] { '\\' }))))
                    System.IO.Directory.CreateDirectory(string.Format("{0}\\Videos\\", DataDir.TrimEnd(new char[] { '\\' })));
                System.IO.Directory.CreateDirectory(string.Format("{0}\\Videos\\{1}", DataDir.TrimEnd(new char[] { '\\' }), Convert.ToInt64(lImageId / 1000)));
            }
            return string.Format("{0}\\Videos\\{1}\\{2}{3}{4}", DataDir.TrimEnd(new char[] { '\\' }), Convert.ToInt64(lImageId / 1000), sPfx, lImageId, sExt);
        }

        private string GetConvertedMoviePath(String sPfx = "i", String sExt = null)
        {
            return staticGetConvertedMoviePath(lImageId, MediaFileName, sPfx, sExt);
        }

        /// <summary>
        /// Uses the same layout with the fixed "i" prefix but creates no folders; sVideoPath holds
        /// the candidate path even when false is returned, except for an empty media name, which
        /// leaves it empty.
        /// </summary>
        public static bool GetInternalVideoPath(int nImageID, string sMediaFile, ref string sVideoPath)
        {
            sVideoPath = "";

            if (String.IsNullOrEmpty(sMediaFile))
            {
                return false;
            }
            bool bResult = false;
            sVideoPath = string.Format("{0}\\Videos\\{1}\\i{2}{3}",
                DataDir.TrimEnd(new char[] { '\\' }), Convert.ToInt64(nImageID / 1000),
                nImageID, System.IO.Path.GetExtension(sMediaFile));
            if (System.IO.File.Exists(sVideoPath))
            {
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// Every failure is swallowed. The folder delete is tried only after at least one file was
        /// removed, and a non-recursive delete of a folder that still holds other ids' files throws
        /// and is ignored.
        /// </summary>
        public static void RemoveVideoCaches(int nImageID)
        {
            try
            {
                bool bDelFolder = false;
                String sDir = string.Format("{0}\\Videos\\{1}\\",
                    DataDir.TrimEnd(new char[] { '\\' }), Convert.ToInt64(nImageID / 1000));
                if(!System.IO.Directory.Exists(sDir))
                    return ;

                // The mask "?12345.*" catches the one-letter prefixes and every extension cached
                // for this id, including the ".xml" settings, and not the caches of other ids.
                string sMask = string.Format("?{0}.*", nImageID);
                string[] filePaths = System.IO.Directory.GetFiles(sDir, sMask);

                foreach (string filePath in filePaths)
                {
                    try
                    {
                        System.IO.File.Delete(filePath);
                        bDelFolder = true;
                    }
                    catch (Exception ex)
                    {
                        string sError = ex.Message;
                    }
                }
                if (bDelFolder)
                {
                    //2024.04.07 delete folder only empty
                    var directory = new System.IO.DirectoryInfo(sDir);
                    try
                    {
                        directory.Delete();
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                string sError = ex.Message;
            }
        }
        /// <summary>
        /// Timeline position in ms of the next thumbnail to render; the LowerValue and UpperValue
        /// setters move it to whichever end changed.
        /// </summary>
        double slPos;
        private int _nVideoRotation;

        /// <summary>
        /// Shared by all instances and every static path helper, so it must be set before any of
        /// them run.
        /// </summary>
        public static string _dataDir;

        public static String DataDir
        {
            get { return _dataDir; }
            set { _dataDir = value; }
        }

        /// <summary>
        /// Frees the GDI handle that GetHbitmap creates in ConvertBitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);
        /// <summary>
        /// Range start when OK is pressed and -1 after Cancel; doConvert and the conversion's
        /// completion handler check it to tell whether to store and close.
        /// </summary>
        public double _dStartPos;
        /// <summary>
        /// Position reported to the caller: -1 until a cut is stored, then its start in ms, or
        /// min(15, upper) after restoring the original.
        /// </summary>
        public double _dDlgResultPos = -1;

        public long lImageId;
        /// <summary>
        /// Set when a conversion is requested while _worker is busy; the timer tick picks it up and
        /// retries.
        /// </summary>
        private bool _bConvertVideoInBackground = false;
        /// <summary>
        /// Non-null only while doConvert runs, which lets Cancel kill the encoder process.
        /// </summary>
        private VideoCutterEngine _videoCutterEngine;

        /// <summary>
        /// Used as a plain prefix in concatenation, so it has to end with a path separator for
        /// files to land inside the folder.
        /// </summary>
        private string _TempDir;
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Shared by thumbnail and conversion jobs; non-null means a job is running and no other
        /// may start.
        /// </summary>
        private BackgroundWorker _worker = null;
        private static System.Threading.Timer _timer;
        /// <summary>
        /// Position of the last thumbnail requested; -1 makes the first check always differ.
        /// </summary>
        private double lastVal { get; set; } = -1;
        /// <summary>
        /// Last upper and lower values seen, so slPos moves only when that end actually changed.
        /// </summary>
        private double lastValH = -1;
        private double lastValL = -1;

        public bool RecalcInBackground = true;

        /// <summary>
        /// Denominator for progress percentages, first taken from metadata and then from the
        /// encoder's events.
        /// </summary>
        TimeSpan TotalDuration = TimeSpan.FromMilliseconds(0);
        /// <summary>
        /// With RecalcInBack false no timer starts, so no thumbnails are rendered and deferred
        /// conversions are never retried.
        /// </summary>
        public VideoCutter(bool RecalcInBack = true)
        {
            InitializeComponent();

            SLAction action = new SLAction();

            // The temp folder comes from the host's SLAction service under the "20Days" key.
            _TempDir = action.GetStringValue(SLRoutedEventCommands.GetTempDir, "20Days");
            _bConvertVideoInBackground = false;

            RecalcInBackground = RecalcInBack;
            if (RecalcInBackground)
            {


                InitializeComponent();

                dispatcherTimer.Tick += Update_Settings_onTimer;
                // Every 250 ms the tick retries the thumbnail and any deferred conversion.
                dispatcherTimer.Interval = TimeSpan.FromMilliseconds(250);
                dispatcherTimer.Start();
            }
        }

        public BitmapSource GetThumbFrame(long milliSeconds)
        {
            // The name joins file name and position, so "clip.mp4" at 5000 ms gives
            // "clip.mp45000.jpg" in the temp folder.
            string sTempFile = _TempDir + System.IO.Path.GetFileName(MediaFileName) + milliSeconds.ToString() + ".jpg";

            MediaFile outputFile = new MediaFile { Filename = sTempFile };

            using (var engine = new Engine())
            {
                MediaFile inputFile = new MediaFile { Filename = MediaFileName };
                engine.GetMetadata(inputFile);

                ConversionOptions options = new ConversionOptions { Seek = TimeSpan.FromMilliseconds(milliSeconds) };
                try
                {
                    // Any FFmpeg failure yields null, which clears the preview.
                    engine.GetThumbnail(inputFile, outputFile, options);
                }
                catch (Exception)
                {
                    return null;
                }

                if (System.IO.File.Exists(sTempFile))
                {
                    var bmi = new BitmapImage();
                    bmi.BeginInit();
                    bmi.UriSource = new Uri(sTempFile);
                    // OnLoad reads the whole file during EndInit, which is what lets the temp JPEG
                    // be deleted on the next line.
                    bmi.CacheOption = BitmapCacheOption.OnLoad;
                    bmi.EndInit();
                    System.IO.File.Delete(sTempFile);
                    return bmi;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Takes ownership of the bitmap: it is disposed and its GDI handle freed even if the
        /// conversion throws.
        /// </summary>
        public static BitmapSource ConvertBitmap(System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null) { throw new ArgumentNullException("bitmap"); }

            IntPtr NewTargetBitmap = bitmap.GetHbitmap();

            try
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(NewTargetBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(NewTargetBitmap);
                bitmap.Dispose();
            }
        }

        /// <summary>
        /// Setting a new upper value moves slPos to it, so dragging the upper end from 10000 to
        /// 12000 makes the next tick render the frame at 12000.
        /// </summary>
        public double UpperValue
        {
            get
            {
                return _UpperValue;
            }
            set
            {
                _UpperValue = value;
                if (lastValH != _UpperValue)
                    slPos = lastValH = value;
            }
        }

        private double _UpperValue = 0;

        /// <summary>
        /// Same as UpperValue for the lower end, tracked separately through lastValL.
        /// </summary>
        public double LowerValue
        {
            get
            {
                return _LowerValue;
            }
            set
            {
                _LowerValue = value;
                if (lastValL != _LowerValue)
                    slPos = lastValL = value;
            }
        }

        private double _LowerValue = 0;

        /// <summary>
        /// Starts a thumbnail job only when slPos moved since the last request and no job is
        /// running; a drag in mid-render is caught by a later tick once _worker is cleared.
        /// </summary>
        private void RecalcBackground()
        {

            if (lastVal != slPos)
            {
                if (_worker == null)
                {
                    _worker = new BackgroundWorker();
                    _worker.WorkerReportsProgress = true;
                    _worker.WorkerSupportsCancellation = true;
                    // lastVal is captured before the job starts, so the worker renders a fixed
                    // position even if slPos changes meanwhile.
                    lastVal = slPos;

                    _worker.DoWork += (s, e) =>
                    {
                        BitmapSource s1 = GetThumbFrame(Convert.ToInt64(lastVal));
                        if (s1 != null)
                            s1.Freeze();
                        e.Result = s1;
                    };

                    _worker.RunWorkerCompleted += (s, e) =>
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new System.Threading.SendOrPostCallback(delegate
                        {
                            // A job that threw shows no frame.
                            BitmapSource bmp = (e.Error == null) ? (BitmapSource)e.Result : null;
                            // The rotation is applied only for the first frame and only when a 90
                            // or 270 degree video comes out wider than tall; the transform then
                            // stays for later frames.
                            if (Frame.Source == null)
                            {
                                if (_nVideoRotation == 90 || _nVideoRotation == 270)
                                {
                                    if (bmp != null && bmp.Width > bmp.Height)
                                    {
                                        TransformGroup _transformGroup = new TransformGroup();
                                        RotateTransform _rotateTransform = new RotateTransform();
                                        _rotateTransform.Angle = _nVideoRotation;
                                        _transformGroup.Children.Add(_rotateTransform);
                                        Frame.LayoutTransform = _transformGroup;
                                    }
                                }
                            }
                            Frame.Source = bmp;
                            // Clearing _worker is what allows the next thumbnail or conversion to
                            // start.
                            _worker = null;
                        }), null);
                    };

                    _worker.RunWorkerAsync();
                }
            }
        }

        private void OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> es)
        {
        }

        private void Update_Settings_onTimer(object sender, EventArgs e)
        {
            RecalcBackground();

            if (_bConvertVideoInBackground)
            {
                _bConvertVideoInBackground = false;
                ConvertVideo();
            }
        }
        /// <summary>
        /// Runs on the conversion worker: encodes playTime ms from startPos into outp, stores the
        /// range in the sidecar, and moves the result into the "i" cache path. A negative startPos
        /// does nothing.
        /// </summary>
        private void doConvert(string path, string outp, double startPos, double playTime)
        {
            try
            {
                if (startPos < 0)
                    return;
                _videoCutterEngine = new VideoCutterEngine();
                _videoCutterEngine.ConvertProgressEvent += ConvertProgressEvent;

                MediaFile inputFile = new MediaFile { Filename = path };
                _videoCutterEngine.GetMetadata(inputFile);

                // The metadata duration is the fallback denominator for ConvertProgressEvent.
                TotalDuration = inputFile.Metadata.Duration;

                if (System.IO.File.Exists(outp))
                    System.IO.File.Delete(outp); //If file, exists and delete it and convert it again
                MediaFile outputFile = new MediaFile { Filename = outp };
                // en-US formatting keeps the decimal point in the seek time. With -ss before -i,
                // FFmpeg seeks the input. The start and the length are both rounded to ms:
                // playTime 7400 gives "-t 7.4".
                string sCmdLine = string.Format(new System.Globalization.CultureInfo("en-US"),
                    @"-ss {2} -i ""{0}"" -vcodec libx264 -pix_fmt yuv420p -t {3} ""{1}""",
                    inputFile.Filename,
                    outputFile.Filename, 
                    Math.Round(startPos / 1000, 3), 
                    Math.Round(playTime / 1000, 3));
                // Blocks until FFmpeg ends or CancelClicked kills it.
                _videoCutterEngine.CustomCommand(sCmdLine);

                // Cancel sets _dStartPos to -1, so a killed encode leaves sidecar and cache
                // untouched.
                if(_dStartPos < 0)
                {
                    _videoCutterEngine.Dispose();
                    _videoCutterEngine = null;
                    return;
                }


                // Written as Root/Settings with start and length in ms, the shape the
                // MediaFileName setter reads back.
                System.IO.StringWriter writer = new System.IO.StringWriter();
                System.Xml.XmlTextWriter xmlWriter = new System.Xml.XmlTextWriter(writer);
                xmlWriter.WriteStartElement("Root");
                xmlWriter.WriteStartElement("Settings");
                xmlWriter.WriteAttributeString("start", startPos.ToString());
                xmlWriter.WriteAttributeString("length", playTime.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
                string strXML = writer.ToString();

                XmlDocument document = new XmlDocument();
                document.LoadXml(strXML);
                try
                {
                    document.Save(GetConvertedMoviePath("i") + ".xml");
                }
                catch (Exception)
                { }
                _videoCutterEngine.Dispose();
                _videoCutterEngine = null;

                // 2024.06.09. delete preview cache to update
                try
                {
                    // The "v" preview cache is parked in the temp folder rather than lost, so
                    // RestoreVideoOriginal can bring it back if the full range is chosen later; if
                    // the temp folder already holds one, the cache is just deleted.
                    string sAviFile = GetConvertedMoviePath("v", ".avi");
                    if (System.IO.File.Exists(sAviFile))
                    {
                        string sTmpFile = _TempDir + System.IO.Path.GetFileName(sAviFile);
                        if (!System.IO.File.Exists(sTmpFile))
                        {
                            System.IO.Directory.Move(sAviFile, sTmpFile);
                        }
                        else
                        {
                            System.IO.File.Delete(sAviFile); // already moved
                        }
                    }

                    // The new cut replaces any older cut at the "i" path.
                    string sNewFN = GetConvertedMoviePath("i");
                    if (System.IO.File.Exists(sNewFN))
                    {
                        System.IO.File.Delete(sNewFN);
                    }
                    System.IO.File.Move(outp, sNewFN);
                    // Set only after the move, so the caller sees a position only when the cut is
                    // in place.
                    _dDlgResultPos = startPos;
                }
                catch (Exception)
                { }
            }
            catch (Exception ex)
            {
                // Failures outside the inner catches are logged and the dialog stays open.
                TraceLog.Log(ex.Message, MainView.GetMainView());
            }

            // Frees the encoder on paths that left before the normal disposal.
            if (_videoCutterEngine != null)
            {
                _videoCutterEngine.Dispose();
                _videoCutterEngine = null;
            }
        }

        /// <summary>
        /// Runs on the encoder's thread and forwards a percentage through the current worker; 3000
        /// ms processed of 12000 ms reports 25.
        /// </summary>
        private void ConvertProgressEvent(object sender, ConvertProgressEventArgs e)
        {
            if (_worker != null)
            {
                double progr = 0;

                // A non-positive total from the event keeps the earlier value.
                if (e.TotalDuration.TotalMilliseconds > 0) TotalDuration = e.TotalDuration;

                progr = (e.ProcessedDuration.TotalMilliseconds * 100) / TotalDuration.TotalMilliseconds;

                _worker.ReportProgress(Convert.ToInt32(progr));
            }
        }

        /// <summary>
        /// Entry point for OK and the timer retry. When the whole clip is selected, it restores the
        /// original instead of encoding.
        /// </summary>
        private void ConvertVideo()
        {
            if (_worker != null)
            {
                // A retry is queued only after OK was pressed and while the timer runs; otherwise
                // the request ends here.
                if (!m_btnOK.IsEnabled && dispatcherTimer.IsEnabled)
                    _bConvertVideoInBackground = true;
                return;
            }
            _bConvertVideoInBackground = false;

            if((LowerValue == 0) && (UpperValue == sliderPos.Maximum) && RestoreVideoOriginal())
            {
                // Upper 9959 reports 15, and a clip with upper 10 reports 10.
                _dDlgResultPos = Math.Min(15, UpperValue);
                DialogResult = true;
                Close();
                return;
            }


            TraceLog.Log(string.Format("VideoCutter trim video: {0}", MediaFileName != null ? MediaFileName : ""), MainView.GetMainView());

            _worker = new BackgroundWorker();
            _worker.WorkerReportsProgress = true;
            _worker.WorkerSupportsCancellation = true;

            var _theDlg = this;

            string sConvMovie = GetConvertedMoviePath("i");
            // For cache "i12345.mp4" the encoder writes "i12345.mp4.conv.m4v" in the temp folder
            // before it is moved into place.
            string Output = _TempDir + System.IO.Path.GetFileName(sConvMovie)+".conv.m4v";

            _worker.DoWork += (s, e) =>
            {
                // The range is read when the job runs, after OK has disabled the slider.
                doConvert(MediaFileName, Output, LowerValue, UpperValue - LowerValue);
            };

            _worker.RunWorkerCompleted += (s, e) =>
            {
                Converting.Visibility = Visibility.Hidden;
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new System.Threading.SendOrPostCallback(delegate
                {
                    _worker = null;

                    // Hide the current dialog through set dialog result
                    if (_dStartPos > -1)
                    {
                        // Reached only when Cancel did not run, so the dialog closes reporting
                        // success.
                        DialogResult = true;
                        _theDlg.Close();
                    }

                }), null);
            };

            // Raised on the UI thread; the first report reveals the progress panel.
            _worker.ProgressChanged += (s, e) =>
            {
                Converting.Visibility = Visibility.Visible;
                ProgDone.Text = e.ProgressPercentage.ToString() + "% done.";
                ProgBarConv.Value = e.ProgressPercentage;

            };


            _worker.RunWorkerAsync();

        }

        /// <summary>
        /// Deletes the cached cut and its sidecar, so the next open falls back to the media file's
        /// own sidecar or the full range; nothing is deleted when the media file is itself the
        /// cache file. The parked "v" preview is moved back. Returns false only when a file
        /// operation throws.
        /// </summary>
        private bool RestoreVideoOriginal()
        {
            bool bRetVal = false;
            try
            {
                string sNewFN = GetConvertedMoviePath("i");
                if (System.IO.File.Exists(MediaFileName) && MediaFileName.ToLower() != sNewFN.ToLower())
                {
                    if (System.IO.File.Exists(sNewFN))
                        System.IO.File.Delete(sNewFN);
                    if (System.IO.File.Exists(sNewFN + ".xml"))
                        System.IO.File.Delete(sNewFN + ".xml");
                }

                string sM4v = GetConvertedMoviePath("v", ".avi");
                if (!System.IO.File.Exists(sM4v))
                {
                    if (System.IO.File.Exists(_TempDir + System.IO.Path.GetFileName(sM4v)))
                    {
                        System.IO.File.Move(_TempDir + System.IO.Path.GetFileName(sM4v), sM4v);
                    }
                }
                bRetVal = true;
            }
            catch (Exception)
            {
                bRetVal = false;
            }
            return bRetVal;
        }

        /// <summary>
        /// Locks the slider and button so the range cannot change during the encode; with OK
        /// disabled, ConvertVideo queues a retry if a thumbnail is still rendering.
        /// </summary>
        private void OkClicked(object sender, RoutedEventArgs e)
        {
            m_btnOK.IsEnabled = false;
            sliderPos.IsEnabled = false;
            _bConvertVideoInBackground = false;
            _dDlgResultPos = -1;
            _dStartPos = sliderPos.LowerValue;
            ConvertVideo();
        }


        private void CancelClicked(object sender, RoutedEventArgs e)
        {
            m_btnCancel.IsEnabled = false;
            _dDlgResultPos = -1;
            // -1 tells doConvert and the completion handler to store nothing and not close again.
            _dStartPos = -1;
            DialogResult = false;

            // Stop a running conversion before closing
            if (_videoCutterEngine != null)
            {
                TraceLog.Log("VideoCutter trim video canceled", MainView.GetMainView());
                _videoCutterEngine.KillMyProcess();
                // Gives the killed process a second to exit before the window closes.
                Thread.Sleep(1000);
            }    
            
            Close();
        }
        //Dragable header for the window
		private void title_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }

    /// <summary>
    /// Shows a millisecond double as "mm:ss", or "hh:mm:ss" from one hour up; 75500 gives "01:15".
    /// String values pass through unchanged.
    /// </summary>
    public class DoubleToMilliseconds : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value.GetType() == typeof(string))
                return value;
            TimeSpan span = TimeSpan.FromMilliseconds((double)value);
            string retvalue = "";
            if (span.Hours > 0)
                retvalue = span.ToString(@"hh\:mm\:ss");
            else
                retvalue = span.ToString(@"mm\:ss");
            return retvalue;
        }

        /// <summary>
        /// Formats a millisecond double as "dd.hh:mm:ss", 75500 giving "00.00:01:15"; a value that
        /// is not a double falls back to its own ToString.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
                
            try
            {
                TimeSpan span = TimeSpan.FromMilliseconds((double)value);
                return span.ToString(@"dd\.hh\:mm\:ss");
            }
            catch (Exception ex)
            {
                return value.ToString();
            }
        }
    }

}
