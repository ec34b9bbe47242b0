/*
 * Routes the host core's requests through MainView into secondary windows and panels: the image
 * preview (wndPreview), the variables window (wnd), the slideshow controller, the video frame
 * selector and cutter, the raw settings panel, the MediaCenter sync tab and browser, global
 * hotkeys, and a WMI display report. Most preview methods forward to wndPreview and do nothing
 * while it is null. Preview_FilteredBitmapHandle and Preview_setloadingParams dereference it
 * directly, so OpenImageViewer must have run first. CloseSlideShowController likewise requires
 * ShowSlideShowControls to have run. The variable-window state (_VarID, _separator, _filter) is
 * cleared together whenever that window goes away.
 */
using System;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : UserControl
    {
        /// <summary>
        /// Tears down the variables window and clears its selection state. BeforeStoped runs first,
        /// while the window still exists. Hide and Close follow. If wnd is already null, nothing
        /// happens and the three state fields keep their values.
        /// </summary>
        public void HideVariables()
        {
            if (wnd != null)
            {
                wnd.BeforeStoped();
                wnd.Hide();
                wnd.Close();
                wnd = null; ;
                _VarID = 0;
                _separator = "";
                _filter = "";
            }
        }
        /// <summary>
        /// Clears the same three fields as HideVariables but leaves wnd untouched. This is for when
        /// the window closed itself.
        /// </summary>
        public void ClosedByControl(object sender, EventArgs e)
        {
            _VarID = 0;
            _separator = "";
            _filter = "";
        }
        public void OnVariableSelected(object sender, EventArgs e)
        {
            // The selected Variable arrives as the sender. Any other sender type is ignored.
            Variable var = sender as Variable;
            if (var != null)
            {
                // Builds a select-variables request carrying the variable's context, with -1
                // passed as given. It is then dispatched through actH as a SetImageVars routed
                // command.
                SLSetImageVars tempVar = new SLSetImageVars(SLSetImageVars.SLSetImageVarsRequest.IMAGEINFO_SELECTVARS, -1, var.Context);

                // The request is sent with image-info refresh turned off.
                tempVar.m_bRefreshImageInfo = false;
                SLCommandArgs cmdArgs = new SLCommandArgs(SLRoutedEventCommands.SetImageVars, tempVar);

                actH.DoAction(cmdArgs);
            }
        }
        public void OnVariablesNotifyEnd(object sender, EventArgs e)
        {
            HideVariables();
        }
        /// <summary>
        /// Looks up the value of variable VarID for image ImageID in the ImgVars store.
        /// </summary>
        public string ImageVariable(int ImageID, int VarID)
        {
            string value = ImgVars.GetVariable(ImageID, VarID);
            return value;
        }


        /// <summary>
        /// Walks up the logical Parent chain, starting with the sender itself, to the first
        /// enclosing Popup. It saves the selection of whichever tree belongs to that popup,
        /// identified by its Name.
        /// </summary>
        private void CloseSelectVars(object sender, EventArgs e)
        {
            FrameworkElement el = sender as FrameworkElement;
            while (el != null)
            {
                if (el is System.Windows.Controls.Primitives.Popup)
                {
                    if (el.Name == "IASettings")
                    {
                        SelectVarsTree.SaveSelectedVars();
                    }
                    else if (el.Name == "IASettings2")
                    {
                        // The search timer restarts only when the second tree reports that its
                        // save succeeded.
                        if (SelectVarsTree2.SaveSelectedVars())
                        {
                            timerSearch.Start();
                        }
                    }
                    // Only the nearest Popup counts. The walk stops there even if its name matched
                    // neither case.
                    break;
                }
                el = (FrameworkElement)el.Parent;
            }
        }

        private void OnPopupCloseClick(object sender, RoutedEventArgs e)
        {
            // close popup window where provided button belongs to
            FrameworkElement el = sender as FrameworkElement;
            // Unlike CloseSelectVars, this loop steps to the parent before testing. The sender
            // itself is therefore never taken as the popup.
            while (el != null)
            {
                el = (FrameworkElement)el.Parent;
                if (el is System.Windows.Controls.Primitives.Popup)
                {
                    ((System.Windows.Controls.Primitives.Popup)el).IsOpen = false;
                    break;
                }
            }
        }
        private void PopupOpened(object sender, EventArgs e)
        {
        }

        private void AnkerKeywords(object sender, RoutedEventArgs e)
        {
            // Reads KeywordsTab into a local that is then discarded, so nothing changes.
            TabItem it = KeywordsTab;
        }
        private void KeyWordTabHolder_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        public void AddFilterDialog(IntPtr wnd, int Panel)
        {
        }
      
        public void OpenFilterSelector(int x, int y)
        {
            // Unchecks Filter and checks ShowFiltersOnRight. The x and y arguments are not used.
            Filter.IsChecked = false;
            ShowFiltersOnRight.IsChecked = true;
        }
        #region nonUsed
        public void OpenImageViewer(int ImageID, int nCallerID)
        {
            // sent by main core, should create a preview window and present the image requested
            // for now, on the same (main) screen
            if (wndPreview == null && wndPreviewClosed != null)
            {
                wndPreview = wndPreviewClosed;
            }

            if (wndPreview == null)
            {
            
                // Builds a new preview only when none could be reused. It is shown in the taskbar
                // and parented to the main window handle.
                wndPreview = new ShowPicture(this, ImageID, nCallerID);
                wndPreview.ShowInTaskbar = true;
                SetParentMainWindowHandle(wndPreview);
            }
            // A minimized preview is restored, so Show brings it back into view.
            if (wndPreview.WindowState == System.Windows.WindowState.Minimized)
            {
                wndPreview.WindowState = System.Windows.WindowState.Normal;
            }
            wndPreview.Show();

            wndPreview.Logging += dockCrop_Logging;
            // The reused window is now the live one, so the parked reference is dropped.
            if( wndPreviewClosed != null)
            {
                wndPreviewClosed = null;
            }
            // SelectImage runs only when a different image is requested. Asking again for the
            // shown image does not reload it.
            if (wndPreview.GetSelectedImage() != ImageID)
            {
                // do reduce load times
                wndPreview.SelectImage(ImageID, nCallerID, false);
            }
        }

        /// <summary>
        /// Hands the original picture to the preview. With no preview open, the COM reference in
        /// obj is released here instead, since no window will take ownership of it.
        /// </summary>
        public void SetPreviewOrigPic(object obj)
        {
            // called by SlidingImagePreferences as an answer to a request from the picture preview for a new original picture 
            // the Preview will redraw itself after reception of adjustable data

            if (wndPreview != null)
                wndPreview.SetOrigImage(obj);
            else
            {
                if (obj != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
            }
        }

        public void SetPreviewOrigPicNotFound()
        {
            if (wndPreview != null)
                wndPreview.SetNotAvailablePic();
        }
      
        /// <summary>
        /// The filtered-picture counterpart of SetPreviewOrigPic, with the same release of obj when
        /// no preview exists.
        /// </summary>
        public void SetPreviewFilteredPic(object obj)
        {
            // called by SlidingImagePreferences as an answer to a request from the picture preview for a new filtered picture 
            // the Preview will redraw itself after reception of adjustable data
            if (wndPreview != null)
                wndPreview.SetFilteredImage(obj);
            else
            {
                if (obj != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
            }
        }
        public void SetPreviewFilteredSize(int nImageID, int CX, int CY, int LoadingCX, int LoadingCY)
        {
            // Send when filtering has started - called by SlideShowController
            if (wndPreview != null)
                wndPreview.SetPreviewImageSize(nImageID, CX, CY, LoadingCX, LoadingCY);
        }
        public void UpdateFilter(int nImageID)
        {
            // does trigger a (forced) reload of the filtered bitmap
            // to be used by all kind of windows (for now used by "Crop"
            if (wndPreview != null)
                wndPreview.UpdateFilter(nImageID);
        }

        /// <summary>
        /// Requires an open preview, because wndPreview is used without a null test.
        /// </summary>
        public IntPtr Preview_FilteredBitmapHandle()
        {
            return wndPreview.FilteredBitmapHandle();
            
        }
        /// <summary>
        /// Filtered == 1 stores src as the filtered bitmap. Any other value, for example 0 or 2,
        /// stores it as the unfiltered one. Requires an open preview.
        /// </summary>
        public void Preview_setloadingParams(bool bReload, System.Windows.Media.Imaging.BitmapSource src, int Filtered)
        {
            wndPreview.IsReloadOnly = bReload;
            if (Filtered == 1)
            {
                wndPreview.FilteredBitmap = src;
            }
            else
            {
                wndPreview.UnfilteredBitmap = src;
            }
        }
        public bool HasPreview()
        {
            // check if preview or crop window exist
            return (wndPreview != null);
        }
        /// <summary>
        /// nLevel is passed through to SelectImage. When it is 1 and the raw dialog is visible, the
        /// raw dialog also switches to nImageID.
        /// </summary>
        public void SelectPreviewPic(int nImageID, int nLevel)
        {
            // level is used to inform wndPreview to *not* select image again
            // its a qauick hack, dont know if this is really a good style
            if (wndPreview != null)
                wndPreview.SelectImage(nImageID, nLevel);
         
            if (nLevel == 1 && rawDlg.Visibility == Visibility.Visible)
                rawDlg.ImageID = nImageID;
        }
        /// <summary>
        /// Returns -1 when no preview is open. CutVideo compares this value with its image id to
        /// pick its message.
        /// </summary>
        public int GetPreviewedImageID()// used to check if the previewed image is the same as the cropped or filtered image   (could maybe be done with caller-id)
        {
            if (wndPreview != null)
            {
                return wndPreview.GetSelectedImage();
            }
            return -1;
        }
        /// <summary>
        /// Copies all the descriptive fields onto the preview first and calls LoadFileInfo last.
        /// That way the load sees the values just set.
        /// </summary>
        public void SetPreviewPicInfo(int nImageID, string idxOfItems, string varName, int Rating, string FileSize, string DateOfImg,string imgSource, bool bOnlyProxy, bool bIsAsset, bool bIsVideo)
        {
            if (wndPreview != null)
            {
                wndPreview.idxOfItemsText = idxOfItems;
                wndPreview.ImageName = varName;
                wndPreview.RatingControl.Stars = Rating;
                wndPreview.RatingControl.ImageID = nImageID;
                wndPreview.FileSize = FileSize;
                wndPreview.DateOfImage = DateOfImg;
              
                wndPreview._bIsAsset = bIsAsset;
                wndPreview._bIsVideo = bIsVideo;
                wndPreview.ImageSource = imgSource;
                wndPreview.OnlyProxy = bOnlyProxy;
                wndPreview.LoadFileInfo(nImageID);
            }
        }
        /// <summary>
        /// Returns false when no preview exists. Otherwise it returns whatever ShowDocument
        /// reports.
        /// </summary>
        public bool SetPreviewFileName(string FileName, string Filter)
        {
            bool bRes = false;
            if (wndPreview != null)
            {
                bRes = wndPreview.ShowDocument(FileName, Filter);
            }
            return bRes;
        }

		public void DescriptorsChangedForImage(int nImgID)
		{
			if (wndPreview != null)
				wndPreview.CheckPreviewRating(nImgID);
		}
		#endregion
		#region SlideShow
		/// <summary>
		/// Creates a new slideshow controller on every call and parents it to the main window. It
		/// is placed at X, Y, which are treated as device pixels.
		/// </summary>
		public void ShowSlideShowControls(int X, int Y)
        {
            _SlideShowController = new SlideShowController(this);
            SetParentMainWindowHandle(_SlideShowController);

            // FromVisual needs this control to be connected to a presentation source. The device
            // transform's M11 and M22 give the horizontal and vertical scale factors.
            var dpiInf = System.Windows.PresentationSource.FromVisual(this);
            Matrix transformToDevice = dpiInf.CompositionTarget.TransformToDevice;
            double xdeviceScaleFactor = transformToDevice.M11;
            double ydeviceScaleFactor = transformToDevice.M22;

            double left = X;
            double top = Y;

            // Device pixels are converted to WPF units only when scaled up. For example, X = 1920
            // at a factor of 1.5 gives Left = 1280, while a factor of 1 or less leaves X
            // unchanged.
            if (xdeviceScaleFactor > 1)
                left /= xdeviceScaleFactor;

            if (ydeviceScaleFactor > 1)
                top /= ydeviceScaleFactor;

			_SlideShowController.Left = left;
			_SlideShowController.Top = top;

			// Topmost keeps the controller above the slideshow.
			_SlideShowController.Topmost = true;
            _SlideShowController.Show();
        }

        /// <summary>
        /// Requires a controller created by ShowSlideShowControls. The reference is dropped after
        /// closing.
        /// </summary>
        public void CloseSlideShowController()
        {
            _SlideShowController.Close();
            _SlideShowController = null;
        }
        #endregion

        private void FilterPopupRight_Opened(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Reads false and ignores writes while no preview window exists.
        /// </summary>
        public bool ColorPickerMode
        {
            get
            {
                if (wndPreview != null)
                    return wndPreview.ColorPickerMode;
                else
                    return false;
            }
            set
            {
                if (wndPreview != null)
                    wndPreview.ColorPickerMode = value;
            }
        }
        /// <summary>
        /// Returns -1 at once in every case. The chosen position reaches the caller only later,
        /// through the native callback run on OK. A missing file also gives -1 and opens no window.
        /// </summary>
        public double SelectVideoFrame(string strFileName, long lImageId, double FirstFrameAt, IntPtr ReturnCaller)
        {
            if (!File.Exists(strFileName)) return -1;

            wndVideoFrameSelect = new VideoFrameSelect(true);
           wndVideoFrameSelect.Value = FirstFrameAt;
           wndVideoFrameSelect.lImageId = lImageId;
           wndVideoFrameSelect.MediaFileName = strFileName;
           // On OK, the image id and the selected Value are packed into a VideoFrameParam. The
           // struct is copied into unmanaged memory, and its pointer is passed to the function
           // pointer ReturnCaller, which is converted to a SelectVideoFrameReturn delegate.
           wndVideoFrameSelect.OkPressed += (s, e) =>
           {
               VideoFrameSelect wnd = (VideoFrameSelect)s;
               VideoFrameParam param = new VideoFrameParam() { lID = lImageId, dMilliSecs = wnd.Value };

               var callback = Marshal.GetDelegateForFunctionPointer(ReturnCaller, typeof(SelectVideoFrameReturn));
               var m = Marshal.AllocCoTaskMem(Marshal.SizeOf(param));
               Marshal.StructureToPtr(param, m, false);
               (callback as SelectVideoFrameReturn)(m);
           };
            wndVideoFrameSelect.Show();
            return -1;
         }

        /// <summary>
        /// Probes for a lock by opening the file for read/write with FileShare.None. Any
        /// IOException counts as in use. FileNotFoundException derives from IOException, so a
        /// missing file also returns true.
        /// </summary>
        protected virtual bool IsFileinUse(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                // The probe stream is closed in finally, so a successful probe leaves no handle
                // open.
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }
        /// <summary>
        /// Opens the cutter modally and returns its result position on OK, or -1 on cancel or
        /// failure.
        /// </summary>
        public double CutVideo(string strFileName, long lImageId, double FirstFrameAt = 15000)
        {
            FileInfo fi = new FileInfo(strFileName);
            string sMsg;
            // Runs before the existence check. A file that fails the lock probe, including a
            // missing one, takes this message branch.
            if(IsFileinUse(fi))
            {
                sMsg = GetLocString("Cutter_VideoFileInUse");
                // When the preview currently shows this same image, the message says another
                // window is playing the film rather than giving the generic in-use text.
                if (GetPreviewedImageID() == lImageId) sMsg = GetLocString("OtherWindowsPlayingFilm");
                
                SLMsgBox.Show(sMsg, "", 0, null);
                return -1;
            }

            if (!File.Exists(strFileName)) return -1;
            wndViedoCutter = new VideoCutter(true);
            wndViedoCutter._dStartPos = FirstFrameAt;
            wndViedoCutter.lImageId = lImageId;
            wndViedoCutter.MediaFileName = strFileName;
            wndViedoCutter.ShowDialog();
            if (wndViedoCutter.DialogResult == true)
            {
                return wndViedoCutter._dDlgResultPos;
            }
            return -1;
        }
        /// <summary>
        /// Writes a thumbnail of the video at Path to thumbFilePath. On success it returns "rot:"
        /// plus the rotation from the metadata, otherwise a string starting with "Error:".
        /// Extraction is tried at the requested time, then at zero, then from a frame-selector
        /// window.
        /// </summary>
        public static string GetVideoImage(string Path, string thumbFilePath, double milliSeconds)
        {
            if (!File.Exists(Path)) return "Error: File not existing";

            var inputFile = new MediaToolkit.Model.MediaFile { Filename = Path };

            var outputFile = new MediaToolkit.Model.MediaFile { Filename = thumbFilePath };
            string returnStr = "";
            using (var engine = new MediaToolkit.Engine())
            {
                // Metadata is read first because the rotation returned at the end comes from it.
                engine.GetMetadata(inputFile);

                var options = new MediaToolkit.Options.ConversionOptions { Seek = TimeSpan.FromMilliseconds(milliSeconds) };
                try
                {
                    engine.GetThumbnail(inputFile, outputFile, options);

                }
                catch (Exception)
                {
                    // If extraction at the requested time throws, for example because the seek is
                    // beyond the clip, it retries once at the first frame. A second failure
                    // returns an error.
                    options.Seek = TimeSpan.FromSeconds(0);
                    try
                    {
                        engine.GetThumbnail(inputFile, outputFile, options);
                    }
                    catch (Exception exc)
                    {
                        return "Error: unable to extract File";
                    }
                }

            // GetThumbnail can finish without producing a file. That case falls back to the first
            // frame from a VideoFrameSelect that is created but not shown.
            if (! File.Exists(outputFile.Filename))
            {
                // fallback: try to get an image from the video-editor preview
                try
                {
                    VideoFrameSelect wndVideoFrameSelect = new VideoFrameSelect(false);
                    wndVideoFrameSelect.MediaFileName = Path;
                       var bmpSrc = wndVideoFrameSelect.GetThumbFrame(0);
                        if (bmpSrc == null)
                            return "Error: unable to extract thumb frame";
                        // The frame is saved as JPEG to thumbFilePath, creating or overwriting the
                        // file.
                        using (var stream = new FileStream(thumbFilePath, FileMode.Create))
                        {
                            var encoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
                            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bmpSrc));
                            encoder.Save(stream);
                    }
                    
                }
                catch (Exception exc2)
                {
                    TraceLog.Log("Error in creating a video frame for " +Path + "\n" + exc2.Message, null);
                    return "Error: unable to extract File";
                }

            }
            // Reached after either extraction path. A missing rotation yields an error string even
            // when the thumbnail was written.
            if (inputFile.Metadata != null && inputFile.Metadata.VideoData!= null)
                    returnStr = "rot:" + inputFile.Metadata.VideoData.Rotation.ToString();
                else
                    returnStr = "Error: Videodata not available";

            }
            return returnStr;
        }

        /// <summary>
        /// Forwards to VideoCutter, which fills sInternalVideoPath through the ref argument.
        /// </summary>
        public static bool GetInternalVideoPath(int nImageID, string sMediaFile, ref string sInternalVideoPath)
        {
            return VideoCutter.GetInternalVideoPath(nImageID, sMediaFile, ref sInternalVideoPath);
        }

        public static void RemoveVideoCaches(int nImageID)
        {
            VideoCutter.RemoveVideoCaches(nImageID);


        }
        #region OpenBrowser
        public void Test()
        {
            Window1 wnd = new Window1();
            wnd.Show();
        }

        /// <summary>
        /// Shows a new object-browser window on every call and returns its tree. The caller keeps
        /// no reference to the window itself.
        /// </summary>
        public static ObjectTree OpenObjectBrowser()
        {
            Window1 wnd = new Window1 {};
            wnd.Show();

            return wnd.SLObjectTree;
        }
        #endregion
        /// <summary>
        /// Builds a text report of each video controller found by the WMI Win32_VideoController
        /// query. Placeholders are used while building and replaced at the end.
        /// </summary>
        public static string MonitorInfo()
        {
            string ret = "";
            ManagementObjectSearcher searcher =
                new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");
            int n = 1;
            // The adapter counter advances for every controller. A controller without a
            // CurrentBitsPerPixel value still gets its numbered heading but no details.
            foreach (ManagementObject queryObj in searcher.Get())
            {
                ret += "[TAB1]VideoAdapter " + n++ + "[CR]";
                var p1 = queryObj.Properties["CurrentBitsPerPixel"];
                var p2 = queryObj.Properties["Description"];
                if (p1 != null && p2 != null && p1.Value != null)
                {

                    ret += "[TAB2]Name: " + p2.Value.ToString() + "[CR]";
                    if (queryObj.Properties["CurrentVerticalResolution"] != null)
                        ret += string.Format("[TAB2]Resolution: {0}x{1} [CR]",
                           queryObj.Properties["CurrentHorizontalResolution"].Value,
                           queryObj.Properties["CurrentVerticalResolution"].Value);
                    if (queryObj.Properties["CurrentNumberOfColors"] != null)
                        ret += string.Format("[TAB2]Colors: {0}[CR]",
                          queryObj.Properties["CurrentNumberOfColors"].Value);
                    if (queryObj.Properties["CurrentRefreshRate"] != null)
                        ret += string.Format("[TAB2]Refreshrate: {0}hz [CR]",
                      queryObj.Properties["CurrentRefreshRate"].Value);
                    if (queryObj.Properties["AdapterRAM"] != null)
                        ret += string.Format("[TAB2]RAM: {0}b [CR]",
                      queryObj.Properties["AdapterRAM"].Value);
                    if (queryObj.Properties["DriverDate"] != null)
                        ret += string.Format("[TAB2]DriverDate: {0}[CR]",
                      queryObj.Properties["DriverDate"].Value);
                    if (queryObj.Properties["DriverVersion"] != null)
                        ret += string.Format("[TAB2]DriverVersion: {0}[CR]",
                      queryObj.Properties["DriverVersion"].Value);
                    if (queryObj.Properties["VideoProcessor"] != null)
                        ret += string.Format("[TAB2]VideoProcessor: {0}[CR]",
                      queryObj.Properties["VideoProcessor"].Value);

                    // DPI comes from a Graphics object on the desktop handle (IntPtr.Zero). The
                    // same screen values are printed under every listed adapter.
                    float dpiX, dpiY;
                    using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero))
                    {
                        dpiX = graphics.DpiX;
                        dpiY = graphics.DpiY;
                    }


                    if (queryObj.Properties["CurrentHorizontalResolution"] != null)
                        ret += string.Format("[TAB2]horiz DPI {0} vert DPI {1}[CR]", dpiX, dpiY);

                }
            }
            // Placeholders become real formatting. For example, "[TAB1]VideoAdapter 1[CR]" becomes
            // two tabs, "VideoAdapter 1", then CRLF, and [TAB2] becomes three tabs.
            ret = ret.Replace("[CR]", "\r\n");
            ret = ret.Replace("[TAB1]", "\t\t");
            ret = ret.Replace("[TAB2]", "\t\t\t");

            return ret;
        }
        /// <summary>
        /// Always answers 1.
        /// </summary>
        public int AskForProxies()
        {
            return 1;
        }

        /// <summary>
        /// Opens a new MediaCenter info window on each call. Its list box gets the ids, the image
        /// id and guid, and both connection strings. Its gallery, set-variable and XMP events route
        /// to the handlers in the MediaCenterSync region.
        /// </summary>
        public void ShowMCInfoWnd(int nSLImageID, string SLGuid, string strMediaCenterIDs, string strImageName, long x, long y)
        {
            MediaCenterCallerWindow wnd = new MediaCenterCallerWindow();
            wnd.MCItemsListBox.Ids = strMediaCenterIDs;
            wnd.MCItemsListBox.SLImageID = nSLImageID;
            wnd.MCItemsListBox.SLImageGUID = SLGuid;
            wnd.pos = new System.Windows.Point(x, y);
            wnd.MCItemsListBox.ConnectionStringVars = ImgVarsConnectionString;
            wnd.MCItemsListBox.ConnectionStringVariables = _ConnectionString;
            wnd.MCItemsListBox.CallGallery += wnd_CallGallery;
            wnd.MCItemsListBox.CallSetVar += wnd_CallSetVar;
            wnd.MCItemsListBox.GetXMP += wnd_GetXMP;
            wnd.Show(this,strImageName);
        }
        
        public void ShowWebPage(string xml)
        {
        }
        public void ClosingSLWindow(string strWhat)
        {
            // The window runs on its own STA thread with its own dispatcher. This is required for
            // WPF windows off the UI thread and keeps it responsive while the main dispatcher is
            // busy.
            Thread thread = new Thread(() =>
            {
                CloseSLWindow wnd = new CloseSLWindow();

                wnd.Show();



                // When the window is closed, shut down the dispatcher
                wnd.Closing += new System.ComponentModel.CancelEventHandler((object sender2, System.ComponentModel.CancelEventArgs e2) =>
                {
                    // Shutting the dispatcher down on Closing ends Dispatcher.Run below, which
                    // lets the thread exit.
                    wnd.Dispatcher.InvokeShutdown();
                });

                // Start the Dispatcher Processing
                System.Windows.Threading.Dispatcher.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            // As a background thread it does not keep the process alive if the application exits
            // first.
            thread.IsBackground = true;
            thread.Start();
        }

        #region MediaCenterSync

        public void SyncMCFolder(string strImgGuids)
        {
            MCSynchTab.Visibility = Visibility.Visible;
            // Unsubscribing before subscribing keeps one handler per event across repeated sync
            // calls.
            MCSynchr.CallGallery -= wnd_CallGallery;
            MCSynchr.CallGallery += wnd_CallGallery;
            MCSynchr.CallSetVar -= wnd_CallSetVar;
            MCSynchr.CallSetVar += wnd_CallSetVar;
            MCSynchr.GetXMP -= wnd_GetXMP;
            MCSynchr.GetXMP += wnd_GetXMP;
            MCSynchr.StartSync(strImgGuids);
        }
        public void CloseSynch()
        {
            // Visibility and selection are captured before collapsing the tab. If the hidden tab
            // was selected, selection moves to MetaTab so no hidden tab stays selected.
            bool bWasVisible = MCSynchTab.Visibility == System.Windows.Visibility.Visible;
            bool bWasSelected = MCSynchTab.IsSelected;
            if (bWasVisible)
            {
                MCSynchr.CloseSynch();
                MCSynchTab.Visibility = System.Windows.Visibility.Collapsed;
                if (bWasSelected)
                {
                    MetaTab.IsSelected = true;
                }
            }
        }
        public void SyncMCImgIDs(string strImgGids)
        {
            MCSynchr.SyncMCImgIDs(strImgGids);
        }
        /// <summary>
        /// The sender carries the string argument for the action. A non-string sender gives null.
        /// </summary>
        void wnd_GetXMP(object sender, EventArgs e)
        {
            actH.Perform("GetImageXMP", sender as string);
        }

        void wnd_CallSetVar(object sender, EventArgs e)
        {
            // Uses a fresh SLAction rather than actH, unlike the two neighbouring handlers.
            SLAction act = new SLAction();
            act.Perform("SetImageArchiveVariable", sender as string);
        }

        void wnd_CallGallery(object sender, EventArgs e)
        {
            actH.Perform("ShareMediaCenter", sender as string);
        }
        #endregion
        #region HotKeys
        private void VisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs the "StartedWPF" action on every visibility change of the control, in either
            // direction.
            actH.Perform("StartedWPF", "");
        }
        /// <summary>
        /// Registers four system-wide hotkeys, Alt+0 through Alt+3, once. Further calls are ignored
        /// while hotKeys is set.
        /// </summary>
        public void ActivateHotKeys()
        {
            if (hotKeys == null)
            {
                hotKeys = new SystemHotkey();
                hotKeys.Shortcut = System.Windows.Forms.Shortcut.Alt0;
                hotKeys.Pressed += hotKeys_Pressed;

                hotKeysMiniatur = new SystemHotkey();
                hotKeysMiniatur.Shortcut = System.Windows.Forms.Shortcut.Alt1;
                hotKeysMiniatur.Pressed += hotKeysMiniatur_Pressed;

                hotKeysDetail = new SystemHotkey();
                hotKeysDetail.Shortcut = System.Windows.Forms.Shortcut.Alt2;
                hotKeysDetail.Pressed += hotKeysDetail_Pressed;

                hotKeysGeo = new SystemHotkey();
                hotKeysGeo.Shortcut = System.Windows.Forms.Shortcut.Alt3;
                hotKeysGeo.Pressed += hotKeysGeo_Pressed;
            }
        }
        public void DeactivateHotKeys()
        {
            // All four hotkeys are created together, so testing hotKeys alone covers them. They
            // are then cleared together, so ActivateHotKeys can register them again.
            if (hotKeys != null)
            {
                hotKeys.Dispose();
                hotKeysMiniatur.Dispose();
                hotKeysDetail.Dispose();
                hotKeysGeo.Dispose();
            }
            hotKeysGeo = hotKeysDetail = hotKeysMiniatur = hotKeys = null;
        }

        /// <summary>
        /// Static entry point that finds the MainView. Any non-zero value activates the hotkeys and
        /// zero deactivates them, and nothing happens when no MainView exists.
        /// </summary>
        public static void SetIsActive(int bActive)
        {
            if (bActive != 0)
            {
                if (GetMainView() != null)
                    GetMainView().ActivateHotKeys();
            }
            else
            {
                if (GetMainView() != null)
                    GetMainView().DeactivateHotKeys();
            }
        }

        /// <summary>
        /// Handles Alt+1 to Alt+3 when this control has keyboard focus, reusing the global hotkey
        /// handlers. Only the left Alt key is checked.
        /// </summary>
        private void KeyboardPressed(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftAlt))
            {
                // With Alt held, WPF reports Key.System and puts the real key in SystemKey, so
                // that value is used.
                switch (e.Key == Key.System ? e.SystemKey : e.Key)
                {
                    case Key.D1: e.Handled = true; hotKeysMiniatur_Pressed(sender, e); break;
                    case Key.D2: e.Handled = true; hotKeysDetail_Pressed(sender, e); break;
                    case Key.D3: e.Handled = true; hotKeysGeo_Pressed(sender, e); break;
                }
            }
        }
        #endregion
        #region rawsettings

        /// <summary>
        /// Closes the raw panel. This restores the full-height content, shows the bottom bar, and
        /// tells the core the crop dialog is hidden and the vertical layout is active.
        /// </summary>
        private void RawDlg_CloseRawPressed(object sender, EventArgs e)
        {
            rawDlg.Visibility = Visibility.Collapsed;

            CropContent.Height = new GridLength(0, GridUnitType.Star);
            Content.Height = new GridLength(1, GridUnitType.Star);

            ToggleRightBar();
            BottomBar.Visibility = Visibility.Visible;
            this.UpdateLayout();
            actH.Perform("CropDialogVisible", "False");
            actH.Perform("ShowVerticalIA", null);
        }
        /// <summary>
        /// Any state other than Collapsed, including Hidden, counts as in the dialog.
        /// </summary>
        public bool IsInRawDlg()
        {
            if (rawDlg.Visibility == Visibility.Collapsed)
                return false;

            return true;
        }
        /// <summary>
        /// Same closing steps as RawDlg_CloseRawPressed, but only when the panel is not already
        /// collapsed.
        /// </summary>
        public void CloseRawSettings(object sender, EventArgs e)
        {
            if (rawDlg.Visibility != Visibility.Collapsed)
            {
                rawDlg.Visibility = Visibility.Collapsed;

                CropContent.Height = new GridLength(0, GridUnitType.Star);
                Content.Height = new GridLength(1, GridUnitType.Star);

                ToggleRightBar();
                BottomBar.Visibility = Visibility.Visible;
                this.UpdateLayout();
                actH.Perform("CropDialogVisible", "False");
                actH.Perform("ShowVerticalIA", null);
            }
        }
        /// <summary>
        /// Toggles the raw panel. A collapsed panel opens for ImageID, and an open one closes with
        /// the same steps as CloseRawSettings.
        /// </summary>
        public void ShowRawSettings(int ImageID)
        {
            if (rawDlg.Visibility == Visibility.Collapsed)
            {
                actH.Perform("CropDialogVisible", "False");
                rawDlg.Visibility = Visibility.Visible;

                // The crop area takes all the star space while the content row shrinks to a fixed
                // 120 units.
                CropContent.Height = new GridLength(1, GridUnitType.Star);
                Content.Height = new GridLength(120);

                // Column 5 of the middle grid is collapsed to zero width while the raw panel is
                // open.
                MiddlePart.ColumnDefinitions[5].Width = new GridLength(0);

                // Records the current right-side width for the active room before it is hidden,
                // presumably so it can be restored later.
                RoomsRightWidth[(int)_CurrentRoom] = rightWidth = RightTabs.ActualWidth + KeyWordsBorder.ActualWidth;

                RightOff.Visibility = Visibility.Visible;
                RightOn.Visibility = Visibility.Hidden;
                BottomBar.Visibility = Visibility.Collapsed;
                actH.Perform("ShowHorizontalIA", null);
                this.UpdateLayout();
                // ImageID is set after UpdateLayout, once the panel has been laid out visibly.
                rawDlg.ImageID = ImageID;
            }
            else
            {
                rawDlg.Visibility = Visibility.Collapsed;

                CropContent.Height = new GridLength(0, GridUnitType.Star);
                Content.Height = new GridLength(1, GridUnitType.Star);
                ToggleRightBar();
                BottomBar.Visibility = Visibility.Visible;
                this.UpdateLayout();
                actH.Perform("CropDialogVisible", "False");
                actH.Perform("ShowVerticalIA", null);
            }
        }

        public void SetRawDialogInfo(long ImageID, string FileName, string settings)
        {
            // The long image id is narrowed with Convert.ToInt32, which throws OverflowException
            // for values outside the int range.
            rawDlg.SetRawSettings(Convert.ToInt32(ImageID), FileName, settings);
        }
        #endregion
        public void ShowMCBrowserWnd(string BasePath, string cmd)
        {
            // A browser window is reused only while it is visible. A hidden or closed one is
            // replaced by a new window.
            if (mcBrowserWnd == null || !mcBrowserWnd.IsVisible)
            {
                mcBrowserWnd = new MCBrowserWnd();
            }

            mcBrowserWnd.MCbrowser.BasePath = BasePath;
            // Fills the variables cache from the sync connection string before the browser is
            // shown.
            ImgVarsCache.FillVariables(MediaCenterSync.ConnectionStringVariables);
            SetParentMainWindowHandle(mcBrowserWnd);
            mcBrowserWnd.cmd = cmd;
            mcBrowserWnd.WindowState = WindowState.Normal; 
            mcBrowserWnd.Show();

        }
        /// <summary>
        /// Returns 1 when closing can go ahead, meaning no visible browser or one whose
        /// Check4Closing agrees. It returns 0 when the visible browser objects.
        /// </summary>
        public int MCTransferCanClose()
        {
            if (mcBrowserWnd==null || !mcBrowserWnd.IsVisible)
            {
                return 1;
            }

            if (!mcBrowserWnd.Check4Closing())
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Registers a native callback under funcName in StudioLineCallbacks, passing func, obj and
        /// arg through unchanged.
        /// </summary>
        public void AddSLCallback(string funcName, IntPtr func, IntPtr obj, IntPtr arg)
        {
            StudioLineCallbacks.AddCallBack(funcName, func, obj, arg);
        }
    }

}
