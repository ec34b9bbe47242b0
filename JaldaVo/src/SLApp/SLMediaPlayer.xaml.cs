/*
 * A WPF user control that plays one media file in mePlayer, with a progress slider, mouse-wheel
 * volume and a play/pause toggle. PlayMovie chooses the source: a converted "v<id>.avi" under
 * DataDir\Videos\<id/1000> first, then an "i<id>" copy with the original extension, and otherwise
 * the given file. If the opened media shows no video while FFmpeg finds a video stream, or if
 * playback fails on a file that exists, ConvertVideo runs an ffmpeg conversion on a
 * BackgroundWorker. When that finishes it calls PlayMovie again, which now finds the converted
 * file. The _worker field blocks a second conversion and gates progress reports, and DataDir must
 * be set before PlayMovie runs.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using JaldaVo;
using TranslationByMarkupExtension;

namespace SLApp
{
    // Interaction logic for SLMediaPlayer.xaml
    public partial class SLMediaPlayer : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Set true only when Media_Opened starts playback and reset by PlayMovie, so a fresh
        /// PlayMovie lets the next open auto-play or probe again.
        /// </summary>
        bool mediaPlayerIsPlaying = false;
        /// <summary>
        /// True from DragStarted to DragCompleted, so the timer does not move the thumb while the
        /// user holds it.
        /// </summary>
        bool userIsDraggingSlider = false;
        /// <summary>
        /// Root folder for the converted-file cache; trailing backslashes are trimmed before use,
        /// and it must not be null when GetConvertedMoviePath runs because TrimEnd is called on it.
        /// </summary>
        public static string DataDir;
        /// <summary>
        /// Denominator for the conversion percentage; set from FFmpeg's reported duration before a
        /// conversion and replaced by any positive total a progress event carries.
        /// </summary>
        private TimeSpan TotalDuration = System.TimeSpan.FromMilliseconds(0);
        // Define a background worker for our conversion process to avoid hanging up the UI thread
        private System.ComponentModel.BackgroundWorker _worker;

        // Define Image ID and converted file cache path
        private long _lImageId = 0;
        private string _strCachePath = "";
        private string tmpMovie = "";

        private bool bPlayerCalled = false;

        public SLMediaPlayer()
        {
            InitializeComponent();

            // The timer starts at construction and ticks for the life of the control, whether or
            // not a source is loaded.
            System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += timer_Tick;
            timer.Start();
        }

        /// <summary>
        /// Mirrors the playback position into the slider each second; Maximum is set on every tick
        /// because NaturalDuration has no TimeSpan until the media has opened.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            if (mePlayer.Source != (Uri)null)
            {
                if ((mePlayer.NaturalDuration.HasTimeSpan) && (!userIsDraggingSlider))
                {
                    sliProgress.Minimum = 0;
                    sliProgress.Maximum = mePlayer.NaturalDuration.TimeSpan.TotalSeconds;
                    sliProgress.Value = mePlayer.Position.TotalSeconds;
                }
            }
        }

        private void Open_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }



        /// <summary>
        /// Builds the cache path and creates its folders as a side effect; files are bucketed by
        /// integer division of the id, e.g. id 12345 with defaults gives
        /// DataDir\Videos\12\v12345.avi.
        /// </summary>
        private string GetConvertedMoviePath(string sPfx = "v", string sConvertExt = ".avi")
        {
            if (!System.IO.Directory.Exists(string.Format("{0}\\Videos\\{1}", DataDir.TrimEnd('\\'), Convert.ToInt64(_lImageId / 1000))))
            {
                if (!System.IO.Directory.Exists(string.Format("{0}\\Videos\\", DataDir.TrimEnd('\\'))))
                {
                    System.IO.Directory.CreateDirectory(string.Format("{0}\\Videos\\", DataDir.TrimEnd('\\')));
                }

                System.IO.Directory.CreateDirectory(string.Format("{0}\\Videos\\{1}", DataDir.TrimEnd('\\'), Convert.ToInt64(_lImageId / 1000)));
            }

            return string.Format("{0}\\Videos\\{1}\\{2}{3}{4}", DataDir.TrimEnd('\\'), Convert.ToInt64(_lImageId / 1000), sPfx, _lImageId, sConvertExt);
        }

        /// <summary>
        /// Resets the player, then picks the best source for the id; e.g. for "clip.mov" and id
        /// 12345 it looks for v12345.avi, then i12345.mov, then falls back to clip.mov.
        /// </summary>
        public void PlayMovie(string szMovieFile, string strFilter, long lImageId)
        {
            InfoDisplay.Visibility = Visibility.Hidden;

            // Reset
            mediaPlayerIsPlaying = false;
            // Clearing the source and the transform stops the previous file and its rotation from
            // carrying over to the next one.
            mePlayer.Source = null;
            mePlayer.LayoutTransform = Transform.Identity;

            _lImageId = lImageId;
            bool bConverted = System.IO.File.Exists(GetConvertedMoviePath("v", ".avi"));
            // The "i" copy is checked only when no converted avi exists, so the avi always wins.
            bool bConvertedImage = (bConverted == false && System.IO.File.Exists(GetConvertedMoviePath("i", System.IO.Path.GetExtension(szMovieFile))));

            // source may be the convert file's path!
            string sURL = szMovieFile;

            if (bConverted || bConvertedImage)
            {
                sURL = bConverted ? GetConvertedMoviePath("v", ".avi") : GetConvertedMoviePath("i", System.IO.Path.GetExtension(szMovieFile));
                mePlayer.Source = new Uri(sURL);
            }
            else
            {
                mePlayer.Source = new Uri(szMovieFile);
            }

            // The rotation is read from the chosen path, which may be the cached copy rather than
            // szMovieFile.
            int nRotation = VideoFrameSelect.GetVideoRotation(sURL);

            if (nRotation > 0)
            {
                TransformGroup transformGroup = new TransformGroup();
                var rotateTransform = new RotateTransform();
                rotateTransform.Angle = nRotation;
                transformGroup.Children.Add(rotateTransform);

                // A LayoutTransform, not a RenderTransform, so layout makes room for the rotated
                // size, e.g. a 90-degree turn swaps width and height.
                mePlayer.LayoutTransform = transformGroup;
            }

            // Loads paused with the toggle checked; Media_Opened decides whether playback actually
            // starts.
            mePlayer.Pause();
            PlayPauseBtn.IsChecked = true;
        }

        /// <summary>
        /// Sets the source directly instead of going through PlayMovie, so _lImageId and the
        /// current transform stay as the last PlayMovie call left them.
        /// </summary>
        private void Open_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            InfoDisplay.Visibility = Visibility.Hidden;

            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = "Media files (*.mp3;*.mpg;*.mpeg)|*.mp3;*.mpg;*.mpeg|All files (*.*)|*.*";
            if (openFileDialog.ShowDialog() == true)
                mePlayer.Source = new Uri(openFileDialog.FileName);
        }

        private void Play_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (mePlayer != null) && (mePlayer.Source != (Uri)null);
        }

        private void Play_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The toggle's state decides the action: unchecked pauses, checked plays.
            if (PlayPauseBtn.IsChecked == false)
            {
                mePlayer.Pause();
            }
            else
            {
                mePlayer.Play();
            }

        }

        private void Pause_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            mePlayer.Pause();
        }

        private void Stop_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void Pause_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

        }

        private void Stop_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

        }

        private void sliProgress_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            userIsDraggingSlider = true;
        }

        private void sliProgress_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            userIsDraggingSlider = false;
            // The seek happens once, on release, not on each value change during the drag.
            mePlayer.Position = TimeSpan.FromSeconds(sliProgress.Value);
        }

        private void sliProgress_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Updated both by timer ticks and by dragging; e.g. 3725 seconds shows as 01:02:05.
            lblProgressStatus.Text = TimeSpan.FromSeconds(sliProgress.Value).ToString(@"hh\:mm\:ss");
        }

        private void Grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel notch changes volume by 0.1 in the direction of the scroll.
            mePlayer.Volume += (e.Delta > 0 ? 0.1 : -0.1);
        }


        private void ConvertVideo()
        {
            // Only one conversion runs at a time; later calls return until the completion handler
            // clears _worker.
            if (_worker != null)
                return;
            
            _worker = new BackgroundWorker();
            _worker.WorkerReportsProgress = true;
            _worker.WorkerSupportsCancellation = true;

            // For file URIs LocalPath gives the unescaped Windows path that ffmpeg needs; other
            // schemes use AbsolutePath.
            string startParam = mePlayer.Source.AbsolutePath;
            if (mePlayer.Source.Scheme == "file")
                startParam = mePlayer.Source.LocalPath;

            // The output path is captured now, so completion reloads the same file even if
            // _lImageId changes meanwhile.
            string Output = GetConvertedMoviePath("v", ".avi");

            _worker.DoWork += (s, e) =>
            {
                // Runs on a pool thread; doConvert blocks until ffmpeg ends, and progress reaches
                // the UI only through ReportProgress.
                doConvert(startParam, Output);
            };

            _worker.RunWorkerCompleted += (s, e) =>
            {
                Converting.Visibility = Visibility.Hidden;
                // PlayMovie is queued on the dispatcher, and _worker is cleared only after it
                // runs, so no new conversion can begin before the converted file is loaded.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new System.Threading.SendOrPostCallback(delegate (object a) {
                    PlayMovie(Output, "", _lImageId);
                    _worker = null;
                }), null);
            };

            _worker.ProgressChanged += (s, e) =>
            {
                // The conversion overlay first appears with the first progress report, not when
                // the worker starts.
                Converting.Visibility = Visibility.Visible;
                ProgDone.Text = e.ProgressPercentage.ToString() + "% done.";
                ProgBarConv.Value = e.ProgressPercentage;
            };

            _worker.RunWorkerAsync();
        }


        private void Media_Opened(object sender, RoutedEventArgs e)
        {
            // mediaPlayerIsPlaying is set to true in the branch that starts playback and cleared
            // by PlayMovie.
            // Once that has happened, later opens skip both auto-play and the conversion check.
            if (!mediaPlayerIsPlaying)
            {
                // MediaElement saw no video track, so FFmpeg is asked whether the file really has
                // one; if it does, the file is converted rather than played as audio.
                if (!mePlayer.HasVideo)
                {
                    try
                    {
                        string sMediaFile = mePlayer.Source.AbsolutePath;
                        if (mePlayer.Source.Scheme == "file")
                            sMediaFile = mePlayer.Source.LocalPath;

		                BjSTools.Media.FFmpeg.FFmpegMediaInfo mediaInfo  = new BjSTools.Media.FFmpeg.FFmpegMediaInfo(sMediaFile);
                        var videoStream = mediaInfo.Streams.FirstOrDefault(s => s.StreamType == BjSTools.Media.FFmpeg.FFmpegStreamType.Video);
                        if (videoStream != null)
                        {
                            TotalDuration = mediaInfo.Duration;
                            ConvertVideo();
                        }
                        mediaInfo.Dispose();
                        mediaInfo = null;
                    }
                    catch (Exception ex)
                    {
			            TraceLog.Log(string.Format("Error converting Video: {0}", ex.Message), this);
                    }
                }
                else
                {
                    // Media with video plays at once, which overrides the paused state PlayMovie
                    // left.
                    mePlayer.Play();
                    mediaPlayerIsPlaying = true;
                }
            }

            if (mePlayer.IsBuffering)
            {
                // Shown here only when the media is still buffering at open time.
                Buffering.Visibility = Visibility.Visible;
            }
        }

        private void MediaEnded(object sender, RoutedEventArgs e)
        {
            // At the end the media rewinds to zero and stays paused, ready to play again.
            mePlayer.Pause();
            mePlayer.Position = TimeSpan.FromSeconds(0);
            PlayPauseBtn.IsChecked = true;
        }

        private void ConvertProgressEvent(object sender, MediaToolkit.ConvertProgressEventArgs e)
        {
            // Reports made after the worker has been cleared are dropped.
            if (_worker != null)
            {
                double progress = 0;
                if (e.TotalDuration.TotalMilliseconds > 0)
                {
                    TotalDuration = e.TotalDuration;
                }
                // Percentage of processed time over total time, e.g. 30 s done of 120 s gives 25.
                progress = (e.ProcessedDuration.TotalMilliseconds * 100) / TotalDuration.TotalMilliseconds;
                _worker.ReportProgress(Convert.ToInt32(progress));
            }
        }

        private void doConvert(string path, string outp)
        {
            // The engine is disposed when the command returns, which also detaches the progress
            // handler.
            using (MediaToolkit.Engine engine = new MediaToolkit.Engine())
            {
                engine.ConvertProgressEvent += ConvertProgressEvent;

                // Set up input and output files
                MediaToolkit.Model.MediaFile inputFile = new MediaToolkit.Model.MediaFile{Filename = path};
                // Any earlier output is deleted first, so ffmpeg writes a new file.
                if (System.IO.File.Exists(outp))
                {
                    System.IO.File.Delete(outp);
                }
                MediaToolkit.Model.MediaFile outputFile = new MediaToolkit.Model.MediaFile {Filename = outp};

                // Set up the conversion options
                string sCmdLine = string.Format("-i \"{0}\" -f avi -codec:v libx264 -profile:v high -bf 2 -c:a libmp3lame -b:a 128k \"{1}\"", inputFile.Filename, outputFile.Filename);
                engine.CustomCommand(sCmdLine);
            }
        }

        /// <summary>
        /// Shows the info panel, then tells a missing file apart from a file that exists but cannot
        /// play, which it tries to convert.
        /// </summary>
        private void MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            InfoDisplay.Visibility = Visibility.Visible;
            // File URIs are checked by LocalPath and, failing that, by AbsolutePath, which keeps
            // escapes such as %20, so either form of the name is found.
            bool b = mePlayer.Source.Scheme == "file" ? System.IO.File.Exists(mePlayer.Source.LocalPath) : System.IO.File.Exists(mePlayer.Source.AbsolutePath);
            if (!b && mePlayer.Source.Scheme == "file")
                b = System.IO.File.Exists(mePlayer.Source.AbsolutePath);

            if (!b)
            {
                Info.Text = string.Format(TranslationManager.Instance.Translate("IV.FileNotFound").ToString(), mePlayer.Source.LocalPath);

                // A missing converted file is reported as an unknown format rather than as not
                // found.
                if (mePlayer.Source.LocalPath == GetConvertedMoviePath("v", ".avi"))
                {
                    TraceLog.Log(string.Format("MediaFailed from converted, file does not exist {0} ", mePlayer.Source.LocalPath), this);
                    Info.Text = string.Format(TranslationManager.Instance.Translate("IV.UnknownMediaFormat").ToString(), mePlayer.Source.LocalPath);
                }
            }
            else
            {
                try
                {
                    string sMediaFile = mePlayer.Source.AbsolutePath;
                    if (mePlayer.Source.Scheme == "file")
                        sMediaFile = mePlayer.Source.LocalPath;

                    // Be sure to call ConvertVideo() only once
                    string sConvertedMediaFile = GetConvertedMoviePath("v", ".avi");
                    // A case-insensitive match with the converted path stops the converted file
                    // itself from being converted again in a loop; it gets the unknown-format
                    // message instead.
                    if (String.Compare(sMediaFile, sConvertedMediaFile, true) != 0)
                    {
                        BjSTools.Media.FFmpeg.FFmpegMediaInfo mediaInfo = new BjSTools.Media.FFmpeg.FFmpegMediaInfo(sMediaFile);
                        var videoStream = mediaInfo.Streams.FirstOrDefault(s => s.StreamType == BjSTools.Media.FFmpeg.FFmpegStreamType.Video);
                        if (videoStream != null)
                        {
                            TotalDuration = mediaInfo.Duration;
                            // The error panel is hidden because a conversion is about to replace
                            // the failed source.
                            InfoDisplay.Visibility = Visibility.Hidden;
                            ConvertVideo();
                        }
                        mediaInfo.Dispose();
                        mediaInfo = null;
                    }
                    else
                    {
                        Info.Text = string.Format(TranslationManager.Instance.Translate("IV.UnknownMediaFormat").ToString(), mePlayer.Source.ToString());
                    }

                }
                catch (Exception ex)
                {
                    TraceLog.Log(string.Format("MediaFailed - Error converting Video: {0} ", ex.Message), this);
                    Info.Text = string.Format(TranslationManager.Instance.Translate("IV.UnknownMediaFormat").ToString(), mePlayer.Source.ToString());
                }
            }
        }

        private void sliProgress_OnMouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void sliProgress_OnMouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void OnVolumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        /// <summary>
        /// Checking the toggle sets volume to 0.5; unchecking leaves the volume as it is.
        /// </summary>
        private void OnVolumeChecked(object sender, RoutedEventArgs e)
        {
            if ((sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked == true)
            {
                this.mePlayer.Volume = 0.5;
            }
        }
    }

    /// <summary>
    /// Maps a number to a flag: any nonzero value such as 0.3 gives true and 0 gives false; back,
    /// true gives 0.5 and false gives 0.
    /// </summary>
    public class DoubleToBool : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (System.Convert.ToDouble(value) != 0)
                return true;
            else
                return false;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (System.Convert.ToBoolean(value))
                return 0.5;
            else
                return 0;
        }
    }
}
