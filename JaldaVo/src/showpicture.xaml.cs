using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml;
using ZoomAndPan;
using MahApps.Metro.Controls;
using System.Globalization;
using System.Windows.Xps.Packaging;
using Microsoft.Expression.Media.Effects;
using TranslationByMarkupExtension;

namespace JaldaVo
{
	public partial class ShowPicture : MetroWindow
	{
		/// <summary>
		/// Raised by LoadImage, with the image ID as sender, when the PNG stream from the native
		/// loader cannot be decoded. The fallback then encodes theImage, so that field must hold a
		/// bitmap by the time the handler returns; otherwise LoadImage's outer catch returns
		/// whatever src holds.
		/// </summary>
		public event EventHandler AskSL4Image;
		/// <summary>
		/// Raised by Log with the message string itself passed as the sender argument, so handlers
		/// read the text from sender rather than from the event args.
		/// </summary>
		public event EventHandler Logging;
		/// <summary>
		/// Reads the file type of the image held in _imageID from the parent's action handler,
		/// which writes its answer back into the request object, and then toggles the proxy warning
		/// panel. Leading dots are stripped, so ".tif" is stored as "tif", which ShowInfo later
		/// displays.
		/// </summary>
		public void LoadFileInfo(int nImageID)
		{
			SLGetImageInfo imageInfo = new SLGetImageInfo(SLGetImageInfo.SLGetImageInfoRequest.IMAGEINFO_GETFILETYPE, _imageID);
			SLCommandArgs infoArgs = new SLCommandArgs(SLRoutedEventCommands.GetImageInfo, imageInfo, null);
			_parent.actH.DoAction(infoArgs);
			_FileType = imageInfo.m_sParam;
            _FileType = _FileType.TrimStart(new[] { '.' });
			// The warning panel is shown only while OnlyProxy is set; SetOrigImage repeats the
			// same check after each original-image load.
			if (!OnlyProxy)
				ImageInfo.Visibility = Visibility.Hidden;
			else
			{
                ImageInfo.Visibility = Visibility.Visible;
				LoadErr.Text = TranslationManager.Instance.Translate("iv.WarningProxy").ToString();
			}
		}
        public string FileSize { get { return InfoFSize.Text; } set { InfoFSize.Text = value; } }
        public string DateOfImage { get { return InfoDate.Text; } set { InfoDate.Text = value; } }
		private bool _Mirror = false;
        /// <summary>
        /// The setter expects "index/total" with 1-based integers, such as "3/12". A value without
        /// a slash, or with non-numeric parts, throws from the array index or from Convert.ToInt32.
        /// The getter returns the full label including the translated prefix, not the raw value.
        /// </summary>
        public string idxOfItemsText
        {
            get { return Beschreibung.Text; }
            set
            {
                int idx = 0;
                string[] a = value.Split('/');
                idx = Convert.ToInt32(a[0]);
                int tot = Convert.ToInt32(a[1]);
                // The panel width is measured from "total/total" rather than from the current
                // index. For "3/12" the label measured is the prefix plus "12/12", so the panel
                // keeps one width while the index changes.
                string idxoftot = TranslationManager.Instance.Translate("IV.Image").ToString() + " " + tot.ToString() + "/" + tot.ToString();
                Beschreibung.Text = TranslationManager.Instance.Translate("IV.Image").ToString() + " " + value;
                FormattedText ftxt = new FormattedText(idxoftot,
                   CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface("Arial"),
                   12.0d, Brushes.Black);
                BeschreibungsPanel.Width = ftxt.Width;
                // Navigation buttons are managed here only for caller ID 0. For any other caller
                // the label is blanked and the buttons keep whatever UpdateButtons set.
                if (_nCallerID == 0)
                {
                    // Trace: "12/12" disables Weiter and WeiterEnde; "1/12" disables Zurueck and
                    // ZurueckEnde because idx < 2; "5/12" enables all four.
                    if (idx >= tot)
                    {
                        Weiter.IsEnabled = false;
                        WeiterEnde.IsEnabled = false;
                    }
                    else
                    {
                        Weiter.IsEnabled = true;
                        WeiterEnde.IsEnabled = true;
                    }
                    if (idx < 2)
                    {
                        Zurueck.IsEnabled = false;
                        ZurueckEnde.IsEnabled = false;
                    }
                    else
                    {
                        Zurueck.IsEnabled = true;
                        ZurueckEnde.IsEnabled = true;
                    }
                }
                else
                {
                    Beschreibung.Text = "";
                }
            }
        }
        /// <summary>
        /// The image name is the window title; ShowInfo copies it into the info popup.
        /// </summary>
        public string ImageName { get { return Title; } set { Title = value; } }
        public string ImageSource { get; set; }

		/// <summary>
		/// Unlike SetPreviewImageSize, this only stores the logical size and leaves SliderOffset
		/// untouched, so the divider keeps its previous content position.
		/// </summary>
		public void SetPreviewImageSizeBk(int nImageID, int CX, int CY, int LoadingCX, int LoadingCY)
		{
			_OrigHeight = CY;
			_OrigWidth = CX;
		}
		/// <summary>
		/// horizontal and vertical are the two split orientations, while before and processed each
		/// show a single picture without a divider. _HorizVertSav keeps the last split orientation
		/// so Split_SetChecked can return to it after a single-picture mode.
		/// </summary>
		enum HorizVert { horizontal, vertical, before, processed };
		HorizVert _HorizVert = HorizVert.vertical;
		HorizVert _HorizVertSav = HorizVert.horizontal;
        /// <summary>
        /// Target size used by ImagesGot when a stream arrives through imageOrig or imageFiltered.
        /// </summary>
        double imgWidth = 900;
        double imgHeight = 900;
		/// <summary>
		/// The getter returns whatever unbearbeitet shows. The setter takes a bitmap, flips it
		/// vertically, scales it to the logical preview size and hands it to ImageSet through a
		/// blocking Dispatcher.Invoke.
		/// </summary>
		public BitmapSource UnfilteredBitmap
		{
			get{
				return unbearbeitet.Source as BitmapSource;
			}
			set
			{
				// A ScaleY of -1 mirrors the bitmap top to bottom before anything else touches it;
				// FilteredBitmap applies the same flip, so both pictures line up.
				ScaleTransform m = new ScaleTransform(1.0f, -1.0f);
				TransformedBitmap mirrored = new TransformedBitmap();
				mirrored.BeginInit();
				mirrored.Source = value;
				mirrored.Transform = m;
				mirrored.EndInit();

				ImageSetDelegate del = new ImageSetDelegate(ImageSet);
                ProgressInfo progInfo = new ProgressInfo();
				
                // Stored before scaling, so UpdateView sees the real decoded resolution. For
                // example, a 700-pixel-high bitmap for a 2800-pixel logical height later triggers
                // a sharper reload.
                _ImgLoadedHeigth = mirrored.PixelHeight;
                _ImgLoadedWidth = mirrored.PixelWidth;
				
                // Only the height is compared; a bitmap that already has the logical height is
                // used unscaled even if its width differs.
                if (mirrored.PixelHeight != _OrigHeight)
				{
                    
					RenderOptions.SetBitmapScalingMode(mirrored, BitmapScalingMode.HighQuality);
					BitmapSource scaledToView = ResizeBitmap(mirrored, _OrigWidth, _OrigHeight);
					progInfo._OrigPic = scaledToView;
					RenderOptions.SetBitmapScalingMode(progInfo._OrigPic, BitmapScalingMode.HighQuality);
				}
				else
				{
					progInfo._OrigPic = mirrored;
				}
                // Freezing makes the bitmap usable on the UI thread where ImageSet runs; it has to
                // happen before Dispatcher.Invoke hands the object over.
                progInfo._OrigPic.Freeze();

                // On a first load the unfiltered bitmap also fills the filtered side, so the split
                // view shows a picture on both halves until FilteredBitmap supplies the filtered
                // one. On a reload only unbearbeitet changes.
                if (!IsReloadOnly)
                {
                    progInfo._FilteredPic = progInfo._OrigPic;
                }
                progInfo.ReloadOnly = IsReloadOnly;
                Dispatcher.Invoke(del, progInfo);
			}
		}
        public bool IsReloadOnly { get; set; }
		/// <summary>
		/// The setter replaces only the filtered picture. _OrigPic stays null, so ImageSet keeps
		/// unbearbeitet, and ReloadOnly makes ImageSet skip ZoomScaleToFit, so the user's zoom
		/// survives.
		/// </summary>
		public BitmapSource FilteredBitmap
		{
			get
			{
				return unbearbeitet.Source as BitmapSource;
			}
			set
			{
				ScaleTransform m = new ScaleTransform(1.0f, -1.0f);
				TransformedBitmap mirrored = new TransformedBitmap();
				mirrored.BeginInit();
				mirrored.Source = value;
				mirrored.Transform = m;
				mirrored.EndInit();

				ImageSetDelegate del = new ImageSetDelegate(ImageSet);
                ProgressInfo progInfo = new ProgressInfo();

				if (mirrored.PixelHeight != _OrigHeight)
				{
					RenderOptions.SetBitmapScalingMode(mirrored, BitmapScalingMode.HighQuality);
					progInfo._FilteredPic = ResizeBitmap(mirrored, _OrigWidth, _OrigHeight);
                    RenderOptions.SetBitmapScalingMode(progInfo._FilteredPic, BitmapScalingMode.HighQuality);
				}
				else
				{
                    progInfo._FilteredPic = mirrored;
				}
                progInfo.ReloadOnly = true;
                progInfo._FilteredPic.Freeze();

                Dispatcher.Invoke(del, progInfo);
			}
		}
		/// <summary>
		/// Builds a GDI bitmap from _SrcUnfiltered and returns its HBITMAP. The caller owns that
		/// handle and has to free it, for example with DeleteObject.
		/// </summary>
		public IntPtr FilteredBitmapHandle()
		{
			System.Drawing.Bitmap bmp = GraphicsHelpers.BitmapFromSource(_SrcUnfiltered);
			return bmp.GetHbitmap();
		}

		public int TextWidth
		{
			get
			{
				return 139;
			}
		}
		/// <summary>
		/// Top-left corner of bearbeitet in zoomAndPanControl coordinates. Every thumb and marker
		/// position adds it to a scaled content offset, so it is refreshed after each zoom or
		/// layout change.
		/// </summary>
		System.Windows.Point SliderControlPt = new System.Windows.Point(0.0, 0.0);
		/// <summary>
		/// Divider position in unscaled content units: Width for the vertical divider, Height for
		/// the horizontal one. Multiplying by ContentScale gives the screen distance from the image
		/// edge.
		/// </summary>
		System.Windows.Size SliderOffset = new System.Windows.Size(0.0,0.0);

		double HorzPosition
		{
			get
			{
				return _HorzPosition;
			}
			set
			{
				_HorzPosition = value;
			}
		}
		double VertPosition
		{
			get
			{
				return _VertPosition;
			}
			set
			{
				_VertPosition = value;
			}
		}
		
		double _HorzPosition;
		double _VertPosition;
        
		/// <summary>
		/// Divider positions as whole percentages: _PosVert of the content width, _PosHorz of the
		/// content height. They are persisted in the preferences file and turned back into
		/// SliderOffset by SetPreviewImageSize.
		/// </summary>
		int _PosVert = 50;
		int _PosHorz = 50;
		/// <summary>
		/// Drives the second close pass: Window_Closing starts it, and its Tick stops it and calls
		/// Close again after 100 ms.
		/// </summary>
		System.Windows.Forms.Timer timerClose = new System.Windows.Forms.Timer();
		/// <summary>
		/// -1 means no image is shown; UpdateButtons then disables the image-specific controls.
		/// </summary>
		int _imageID = -1;
		int _paramImageID = -1;
		int _nCurrentIndex = -1;
		/// <summary>
		/// Stays true from a change of image until SetFilteredImageFS has shown the first filtered
		/// picture. SelectImage uses it to request a render, and SetFilteredImageFS uses it to fit
		/// the zoom once per image.
		/// </summary>
		bool _bNewImage = true;
		/// <summary>
		/// Last window bounds seen in Normal state, written to the preferences file on close.
		/// </summary>
		System.Windows.Rect _WindowRect = new System.Windows.Rect(10.0, 10.0, 800.0, 600.0);
		string _FileType = "";
		/// <summary>
		/// Logical image size that displayed bitmaps are scaled to. SetDummyImage sets it to 1 by
		/// 1, which Window_Closing takes as the sign that the window has already been reset.
		/// </summary>
		double _OrigWidth = 1024;
		double _OrigHeight = 1024;
		/// <summary>
		/// Pixel size actually decoded for the current image. 0 means not yet known and disables
		/// the reload check in UpdateView.
		/// </summary>
		double _ImgLoadedWidth = 0;
		double _ImgLoadedHeigth = 0;
        /// <summary>
        /// XPS produced from a Word or Excel file by ShowDocument. It is closed when the document
        /// view is torn down or the window closes.
        /// </summary>
        XpsDocument _xpsDocument = null;
		MainView _parent = null;
		DispatcherTimer dispatcherTimer;
		/// <summary>
		/// 0 is the normal caller. Values above 1 make UpdateButtons treat the image as outside the
		/// navigable list, and any non-zero value blanks the position label.
		/// </summary>
		int _nCallerID = 0;
		double _FixedRatio = 1.0f;
		double _FixedRatioOrig = 1.0f;
		double m_dRatio = 1.0f;
		int _LandScape = 1;
		string _strFileName = "";
		string _strFilterParam = "";
        /// <summary>
        /// Set from FixRatioOn in the filter string; when true, HandleParmeter reshapes the crop to
        /// _FixedRatio before cutting.
        /// </summary>
        public bool FixedRatioOn = true;
		bool _bDeleteAllowed = false;
		bool _bDescriptorsAllowed = false;
		bool _bFiltersAllowed = false;
		SharpenEffect sharpen = new SharpenEffect();
        public bool _bIsAsset = false;
        public bool _bIsVideo = false;
		/// <summary>
		/// Filter parameters are parsed with en-US rules, so "Angle=0.5" reads the dot as the
		/// decimal separator whatever the user's locale is.
		/// </summary>
		CultureInfo cult = new CultureInfo("en-US");
		public bool OnlyProxy = false;
		object objOrig = new object();
		string _FilterString = "";
		/// <summary>
		/// Latest decoded source from HandleParmeter. updateControl treats null as not an image and
		/// switches to ShowDocument, and FilteredBitmapHandle converts it for GDI callers.
		/// </summary>
		BitmapSource _SrcUnfiltered = null;
		enum WatIsVisible { Split, Before, After };
		/// <summary>
		/// The view that ColorPickerMode restores when the picker is switched off; starts at After.
		/// </summary>
		WatIsVisible SavedSplitter = WatIsVisible.After;
		
        SystemHotkey hotkeyPlus = null;
		/// <summary>
		/// ID of the image whose full-size reload is pending, so UpdateView requests it only once.
		/// SetFilteredImageFS resets it to -1 when a filtered picture arrives.
		/// </summary>
		int InReloadingImage;
		/// <summary>
		/// The toggle button pressed last; ToggleHoriz and ToggleVert treat a second press of the
		/// same button as a request to swap the two sides.
		/// </summary>
		System.Windows.UIElement LastActiveChecked;

		/// <summary>
		/// Wires events, reads the user's permission flags and then restores the saved layout. The
		/// first image request waits for Loaded because SelectImage sends ContentBorder's actual
		/// size, which is known only after layout.
		/// </summary>
		public ShowPicture(MainView parent, int ImageID, int nCallerID)
		{
			this.InitializeComponent();
			ProgressInfo currProgressInfo = new ProgressInfo();
			this.Loaded += new System.Windows.RoutedEventHandler(ShowPicture_Loaded);

			_parent = parent;
			_imageID = ImageID;
			_nCallerID = nCallerID;
			
            _nCurrentIndex = _parent.actH.GetIntValue(SLRoutedEventCommands.GetImageIndex, _imageID);
			_HorizVert = HorizVert.horizontal;
			// Placeholder offset until SetPreviewImageSize computes the real divider position from
			// _PosVert.
			SliderOffset.Width = UNITITIALIZED;
			zoomAndPanControl.ContentScaleChanged += new System.EventHandler(zoomAndPanControl_ContentScaleChanged);

			// Entries with negative values are commands handled by SelectPercent_SelectionChanged:
			// -2 fits the image and may enlarge it, and -1 fits it without enlarging. Positive
			// values are direct scale factors, so "200%" is 2.0.
			SelectPercent.Items.Add(new SelectPercentValue(TranslationManager.Instance.Translate("SLSH_SCALE_SHORT").ToString(), -2.0d));
			SelectPercent.Items.Add(new SelectPercentValue(TranslationManager.Instance.Translate("SLSH_SHRINK_SHORT").ToString(), -1.0d));
			SelectPercent.Items.Add(new SelectPercentValue("1600%", 16.0d));
			SelectPercent.Items.Add(new SelectPercentValue("800%", 8.0d));
			SelectPercent.Items.Add(new SelectPercentValue("400%", 4.0d));
			SelectPercent.Items.Add(new SelectPercentValue("200%", 2.0d));
			SelectPercent.Items.Add(new SelectPercentValue("100%", 1.0d));
			SelectPercent.Items.Add(new SelectPercentValue("75%", 0.75d));
			SelectPercent.Items.Add(new SelectPercentValue("50%", 0.50d));
			SelectPercent.Items.Add(new SelectPercentValue("25%", 0.25d));
			SelectPercent.Items.Add(new SelectPercentValue("12.5%", 0.125d));
			
            // Permissions are read once here. Controls hidden for missing rights stay hidden, and
            // UpdateButtons later uses the same flags for IsEnabled.
            _bDeleteAllowed = (bool)_parent.actH.GetBoolValue(SLRoutedEventCommands.GetUserFlags, (int)UserModuleFlag.hmFLAG_DELETE_ALLOWED);
			_bDescriptorsAllowed = (bool)_parent.actH.GetBoolValue(SLRoutedEventCommands.GetUserFlags, (int)UserModuleFlag.hmFLAG_MODIFY_READ_ALLOWED);
			_bFiltersAllowed = (bool)_parent.actH.GetBoolValue(SLRoutedEventCommands.GetUserFlags, (int)UserModuleFlag.hmFLAG_MODIFY_FILTER_ALLOWED);
			if (!_bDeleteAllowed)
				Delete.Visibility = Visibility.Hidden;
			if(!_bDescriptorsAllowed)
				RatingControl.Visibility  = Visibility.Hidden;
			if (!_bFiltersAllowed)
			{
				TurnLeft.Visibility = Visibility.Hidden;
				TurnRight.Visibility = Visibility.Hidden;
			}
			timerClose.Tick += new System.EventHandler(timerClose_Tick);
			timerClose.Interval = 100;
			// Runs last so the stored orientation, divider percentages and selected view button
			// override the defaults set above.
			LoadPreferences();
		}

		/// <summary>
		/// Zooms about the centre of the unfiltered image, in that image's own coordinates.
		/// </summary>
		private void hotkeyPlus_Pressed(object sender, EventArgs e)
		{
			ZoomIn(new System.Windows.Point(unbearbeitet.ActualWidth / 2.0, unbearbeitet.ActualHeight / 2.0));
		}

		/// <summary>
		/// Uses the zoom control's current focus point, so keyboard zoom keeps the last focus.
		/// </summary>
		private void ZoomIn_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			ZoomIn(new System.Windows.Point(zoomAndPanControl.ContentZoomFocusX, zoomAndPanControl.ContentZoomFocusY));
		}
		private void ZoomOut_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			ZoomOut(new System.Windows.Point(zoomAndPanControl.ContentZoomFocusX, zoomAndPanControl.ContentZoomFocusY));
		}
		/// <summary>
		/// Publishes the measured content size to DataModel, prepares a one-second timer without
		/// starting it, and starts loading the image passed to the constructor.
		/// </summary>
		private void ShowPicture_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			System.Windows.Rect rect = new System.Windows.Rect(0.0, 0.0, unbearbeitet.ActualWidth, unbearbeitet.ActualHeight);
			DataModel.Instance.ContentWidth = rect.Width;
			DataModel.Instance.ContentHeight = rect.Height;
			RatingControl.Rating_Changed += new EventHandler(RatingControl_Rating_Changed);
            dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer.Tick += new System.EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
			SelectImage(_imageID, _nCallerID);
			Spinner.Visibility = System.Windows.Visibility.Visible;
            sharpen.Amount = 1.0d;
		}
		/// <summary>
		/// Sends "stars, id", for example "4, 17", to the parent's RateImg action.
		/// </summary>
		private void RatingControl_Rating_Changed(object sender, EventArgs e)
		{
			_parent.actH.Perform("RateImg", RatingControl.Stars.ToString() + ", " + _imageID.ToString());
		}
		/// <summary>
		/// Requests a fresh preview render when the image changes or bReselect is set; the render
		/// result arrives later through the image setters. For an unchanged image only the position
		/// label is refreshed.
		/// </summary>
		public void SelectImage(int id, int nCallerID, bool bReselect = false)
		{
			if (id != _imageID)
			{
				_bNewImage = true;
			}
			_imageID = id;
			_nCallerID = nCallerID;
			// ReLoad=1 marks a forced refresh of the same image, as sent by UpdateFilter.
			int nReload = 0;
			if (bReselect)
			{
				nReload = 1;
			}

			_nCurrentIndex = _parent.actH.GetIntValue(SLRoutedEventCommands.GetImageIndex, _imageID);

			if (_bNewImage || bReselect)
			{
				// Clears the loaded size so UpdateView does not compare the new logical size with
				// the previous image's resolution.
				_ImgLoadedHeigth = _ImgLoadedWidth = 0;

				if (_imageID > -1)
				{
					// Example request: "ImageID=17;Width=812;Height=540;ReLoad=0", sized to the
					// border that hosts the picture.
					string szParam = string.Format("ImageID={0};Width={1};Height={2};ReLoad={3}",
						_imageID, ContentBorder.ActualWidth, ContentBorder.ActualHeight, nReload);
					_parent.actH.Perform("RenderImages4Preview", szParam);

					Spinner.Visibility = System.Windows.Visibility.Visible;
				}
			}
			else
			{
				// The handler answers with "index/total", the format the idxOfItemsText setter
				// parses; an empty answer leaves the label unchanged.
				string strPosition = _parent.actH.GetStringValue(SLRoutedEventCommands.GetPositionInSelection, _imageID.ToString());
				if (!string.IsNullOrEmpty(strPosition))
				{
					idxOfItemsText = strPosition;
				}
			}
		}
        public static string DataDir = "" ;
        /// <summary>
        /// Arguments for one background load: the filter string, the file path, the decode size,
        /// and the image ID that is echoed back with the result.
        /// </summary>
        class loadData
        {
            public string FilterParam;
            public string FileName;
            public System.Windows.Size SizeTarget;
            public Int64 ImageID;
        }
        /// <summary>
        /// BackgroundWorker DoWork handler. It decodes the file and applies crop and rotation
        /// through HandleParmeter, then freezes the result so the completion handler can use it on
        /// the UI thread.
        /// </summary>
        void le(object sender, DoWorkEventArgs args)
        {
            loadData lda = args.Argument as loadData;
            
            ProgressInfo progresInfo = new ProgressInfo();
            progresInfo.ImageID = lda.ImageID;
            progresInfo._SrcUnfiltered = HandleParmeter(lda.FilterParam, lda.FileName, lda.SizeTarget);
            // The null-conditional skips freezing when HandleParmeter found no image;
            // updateControl then shows the file as a document.
            progresInfo._SrcUnfiltered?.Freeze();
            args.Result = progresInfo;
        }
        /// <summary>
        /// Completion handler. A failed load is dropped without a message and leaves the previous
        /// picture on screen.
        /// </summary>
        void lf(object s, RunWorkerCompletedEventArgs args)
        {
            if (args.Error == null)
            {
                ProgressInfo info = args.Result as ProgressInfo;
                this.updateControl(info);
            }
        }
		/// <summary>
		/// State handed to AsyncRenderFiltered, which is static and reaches the parent only through
		/// this object.
		/// </summary>
		class ThreadInfo
		{
			public int ImageID { get; set; }
			public MainView Parent;
		}
		ThreadInfo currLoadingThread = null;
		private static void AsyncRenderFiltered(Object stateInfo)
		{
			ThreadInfo info = stateInfo as ThreadInfo;

			info.Parent.actH.Perform("RenderFilter", info.ImageID.ToString());
		}
		Thread workerThread = null;
		delegate void updateControlDelegate(ProgressInfo progInfo);
		/// <summary>
		/// Puts the decoded source on both image controls at the logical size and asks for a
		/// filtered render when a filter is set. It then fits the zoom without enlarging and
		/// refreshes the controls.
		/// </summary>
		private void updateControl(ProgressInfo progInfo)
		{
			//wird im UI-Thread durchgeführt.

			_SrcUnfiltered = progInfo._SrcUnfiltered;

			Search.Visibility = Visibility.Hidden;
			// A null source means LoadImage could not produce a bitmap, so the stored file name is
			// tried as a document or media file instead.
			if (_SrcUnfiltered is null)
			{
				ShowDocument(_strFileName, "");
				return;
			}
			_SrcUnfiltered = progInfo._SrcUnfiltered;


			// Both controls receive the same unfiltered bitmap. The filtered side is replaced
			// later, when the RenderFilter result comes back through SetFilteredImage.
			unbearbeitet.Source = bearbeitet.Source = ResizeBitmap(_SrcUnfiltered, _OrigWidth, _OrigHeight);

			if (!string.IsNullOrEmpty(_FilterString))
			{
				this._parent.actH.Perform("RenderFilter", progInfo.ImageID.ToString());
			}

			content.Visibility = System.Windows.Visibility.Hidden;
			this.unbearbeitet.Visibility = this.bearbeitet.Visibility = Visibility.Visible;
			SetSliderControls(false);
			ZoomScaleToFit(true);
			// Has to follow the source assignment: with _Mirror set, it swaps the freshly assigned
			// sources to keep the mirrored layout.
			CheckToggleAfterLoad();
			ShowImageControls();
			this.Spinner.Visibility = Visibility.Hidden;
		}
		delegate void ImageSetDelegate(ProgressInfo progInfo);

		/// <summary>
		/// Runs on the UI thread, called from the bitmap setters; a null picture leaves the
		/// matching control unchanged.
		/// </summary>
		private void ImageSet(ProgressInfo prog)
		{
			//Die Bilder wurden geladen und müssen nur noch angezeigt werden.
			if(!(prog._OrigPic is null)) unbearbeitet.Source = prog._OrigPic;
			if(!(prog._FilteredPic is null)) bearbeitet.Source = prog._FilteredPic;
			Search.Visibility = Visibility.Hidden;
			ImageInfo.Visibility = Visibility.Hidden;
			SetSliderControls(false);
			// A reload keeps the current zoom; only a first load refits the image to the window.
			if(!prog.ReloadOnly)
				ZoomScaleToFit();
			CheckToggleAfterLoad();
			ShowImageControls();
			this.Spinner.Visibility = Visibility.Hidden;
		}
		/// <summary>
		/// Thread entry taking a loadData. It decodes off the UI thread and blocks on
		/// Dispatcher.Invoke until updateControl has run.
		/// </summary>
		public void LoadInBk(object data)
		{
			ProgressInfo progressInfo = new ProgressInfo();
			updateControlDelegate del = new updateControlDelegate(updateControl);
            loadData lda = data as loadData;
            progressInfo.ImageID = lda.ImageID;

			progressInfo._SrcUnfiltered = HandleParmeter(lda.FilterParam, lda.FileName, lda.SizeTarget);
			if (!(progressInfo._SrcUnfiltered is null))
				progressInfo._SrcScaled = ResizeBitmap(progressInfo._SrcUnfiltered, _OrigWidth, _OrigHeight);

			Dispatcher.Invoke(del, progressInfo);
		}
		/// <summary>
		/// Stores the logical size and converts the stored percentages into content units. With
		/// width 2000 and _PosVert 50 the vertical divider sits at 1000; a non-positive result is
		/// clamped to 0.
		/// </summary>
		public void SetPreviewImageSize(int nImageID, int CX, int CY, int LoadingCX, int LoadingCY)
		{
			_OrigWidth = CX;
			_OrigHeight = CY;

			if ((_OrigWidth * _PosVert / 100.0) > 0)
				SliderOffset.Width = (_OrigWidth * _PosVert / 100.0);
			else
				SliderOffset.Width = 0;

			if ((_OrigHeight * _PosHorz / 100.0) > 0)
				SliderOffset.Height = (_OrigHeight * _PosHorz / 100.0);
			else
				SliderOffset.Height = 0;
		}
		public int GetSelectedImage()
		{
			return _imageID;
		}

		/// <summary>
		/// Acts only for the image on screen. It reads the "Rating" variable through the handler,
		/// which replaces m_sParam with the answer. Text that is not an integer yields 0 stars, and
		/// the control is written only when the value differs.
		/// </summary>
		public void CheckPreviewRating(int nImgID)
		{
			if (nImgID == _imageID)
			{
				SLGetImageInfo imageInfo = new SLGetImageInfo(SLGetImageInfo.SLGetImageInfoRequest.IMAGEINFO_GETVARIABLE, _imageID);
				imageInfo.m_sParam = "Rating";
				SLCommandArgs infoArgs = new SLCommandArgs(SLRoutedEventCommands.GetImageInfo, imageInfo, null);
				_parent.actH.DoAction(infoArgs);
				if (imageInfo.m_bOk == true)
				{
					int nValue = 0;
					if (!string.IsNullOrEmpty(imageInfo.m_sParam))
					{
						try
						{
							nValue = Convert.ToInt32(imageInfo.m_sParam);
						}
						catch (Exception){}
					}
					if (RatingControl.Stars != nValue)
					{
						RatingControl.Stars = nValue;
					}
				}
			}
		}

		/// <summary>
		/// Aligns the preview with the parent's selection. If nothing is selected and the shown
		/// image has left the list, the image now at the old index, clamped to the last one, is
		/// selected. If no such image exists and the shown one was deleted, a dummy picture
		/// replaces it.
		/// </summary>
		public void CheckNewSelection(bool bUseIndex)
		{
			if (!bUseIndex)
			{
				// Passing false discards the remembered index, so the clamping below yields -1 and
				// no neighbouring image is chosen.
				_nCurrentIndex = -1;
			}

			int nTempImgID = _parent.actH.GetIntValue(SLRoutedEventCommands.GetCurrentImageID, 0);
			int nCallerID = 0;

			if (nTempImgID > -1)
			{
				if (nTempImgID != _imageID)
				{
					SelectImage(nTempImgID, nCallerID);
				}
			}
			else
			{
				int nImgIndex = _parent.actH.GetIntValue(SLRoutedEventCommands.GetImageIndex, _imageID);
				if (nImgIndex < 0)
				{
					int nCount = _parent.actH.GetIntValue(SLRoutedEventCommands.GetThumbnailsCount, 0);
					// Example: old index 7 with 5 images left gives index 4, the last image.
					nImgIndex = Math.Min(_nCurrentIndex, nCount - 1);

					int nNextImgID = -1;
					if (nImgIndex > -1)
					{
						nNextImgID = _parent.actH.GetIntValue(SLRoutedEventCommands.GetImageIDAtIndex, nImgIndex);
					}
					if (nNextImgID > -1)
					{
						// The parent is asked to select the neighbour instead of this window
						// loading it directly.
						_parent.actH.Perform("VerifySelected", Convert.ToString(nNextImgID));
					}
					else
					{
						//Current Image was deleted
						SLGetImageInfo imageInfo = new SLGetImageInfo(SLGetImageInfo.SLGetImageInfoRequest.IMAGEINFO_ISDELETED, _imageID);
						SLCommandArgs infoArgs = new SLCommandArgs(SLRoutedEventCommands.GetImageInfo, imageInfo, null);
						_parent.actH.DoAction(infoArgs);
						if (imageInfo.m_bParam == true)
						{
							_imageID = -1;
							SetDummyImage();
						}
					}
				}
			}
			UpdateButtons();
		}

		private void PerformCommand(object sender, RoutedEventArgs e)
		{
		}

		private void OnSizeChanged_WindowHost(object sender, System.Windows.SizeChangedEventArgs e)
		{
		}
		/// <summary>
		/// Steps down by 0.1 in scale, not by a percentage, and stops at the minimum that
		/// ZoomScaleToFit stored in the slider as a percent.
		/// </summary>
		private void ZoomOut(System.Windows.Point contentZoomCenter)
		{
            double zoomMinimum = ZoomSlider.Minimum / 100d;
			zoomAndPanControl.ZoomAboutPoint(Math.Max(zoomAndPanControl.ContentScale - 0.1d, zoomMinimum),
															contentZoomCenter, UpdateView);
		}
		/// <summary>
		/// Steps up by 0.1 in scale with no upper limit applied here, and passes UpdateView as the
		/// completion callback.
		/// </summary>
		private void ZoomIn(System.Windows.Point contentZoomCenter)
		{
			zoomAndPanControl.ZoomAboutPoint(zoomAndPanControl.ContentScale + 0.1d,
															contentZoomCenter, UpdateView);
		}
		/// <summary>
		/// Computes the scale that fits the whole logical image in the viewport.
		/// ContentViewportWidth is measured in content units, so its ratio to the image size is
		/// relative to the current scale and is multiplied by ContentScale. The smaller of the two
		/// axis ratios wins, so both sides fit.
		/// </summary>
		public void ZoomScaleToFit(bool bNotBigger = true)
		{
            // calculate the content scale required both horizontally and vertically in order to fit diagram to window
            // use the minimum of these two values in order to ensure both horizontal and vertical are onscreen
            var transformInfo = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;

            double dpiScaleX = transformInfo.M11;
            double dpiScaleY = transformInfo.M22;

			double scaleX = zoomAndPanControl.ContentViewportWidth;
			double scaleY = zoomAndPanControl.ContentViewportHeight;
            if (dpiScaleX > 1.0f)
                scaleX *= dpiScaleX;
            if (dpiScaleY > 1.0f)
                scaleY *= dpiScaleX;

            // Example at 96 dpi: scale 1, a viewport of 800 by 600 and an image of 1600 by 1600
            // give zoomX 0.5 and zoomY 0.375, so the new scale is 0.375.
            Rect contentSize = new Rect(0, 0, _OrigWidth * dpiScaleX, _OrigHeight * dpiScaleY);

            var zoomX = scaleX / contentSize.Width;
			var zoomY = scaleY / contentSize.Height;

			double nxtScale = zoomAndPanControl.ContentScale * Math.Min(zoomX, zoomY);
			// With bNotBigger, a small image stays at 100% instead of being enlarged to fill the
			// window.
			if (bNotBigger)
			{
				nxtScale = Math.Min(1.0f, nxtScale);
			}
			zoomAndPanControl.ZoomTo(nxtScale, UpdateView);
			// The fit scale becomes the slider's lower bound in percent, so ZoomOut cannot shrink
			// the image below the fitted size; the 0.001 floor keeps the bound positive.
			ZoomSlider.Minimum = Math.Max(nxtScale * 100.0f, 0.001);

			// Refreshed because the zoom moved the image origin that the thumb positions are based
			// on.
			GeneralTransform t = bearbeitet.TransformToVisual(zoomAndPanControl);
			SliderControlPt = t.Transform(new System.Windows.Point(0, 0));
		}
		private void ZoomIn_Lupe(object sender, RoutedEventArgs e)
		{
			ZoomIn(new System.Windows.Point(unbearbeitet.ActualWidth / 2.0, unbearbeitet.ActualHeight / 2.0));
		}
		private void zoomAndPanControl_ContentScaleChanged(object sender, System.EventArgs e)
		{
			UpdateView(sender, e);
		}

        /// <summary>
        /// Runs after every scale or offset change. It clears the preset selection and re-places
        /// the divider. When the decoded resolution is below the logical size and the zoom has
        /// reached their ratio, it requests the full-size render once per image.
        /// </summary>
        public void UpdateView(object sender, EventArgs a)
		{
			SelectPercent.SelectedIndex = -1;
			// Forces layout so that TransformToVisual returns the position after the new scale,
			// not the previous one.
			UpdateLayout();

			GeneralTransform t = bearbeitet.TransformToVisual(zoomAndPanControl);
			SliderControlPt = t.Transform(new System.Windows.Point(0, 0));

			if (zoomAndPanControl.ContentScale != 1.0f)
			{
				RenderOptions.SetBitmapScalingMode(bearbeitet, BitmapScalingMode.HighQuality);
				RenderOptions.SetBitmapScalingMode(unbearbeitet, BitmapScalingMode.HighQuality);
			}
			SetSliderControls(false);

			// Example: 700 pixels loaded for a 2800-pixel logical height gives a ratio of 0.25, so
			// zooming to 25% or more calls ReloadImage.
			if (_ImgLoadedHeigth != 0 && _ImgLoadedHeigth < _OrigHeight)
			{
				var ratio = _ImgLoadedHeigth / _OrigHeight;
                if (zoomAndPanControl.ContentScale >= ratio && InReloadingImage != _imageID)
                {
                    InReloadingImage = _imageID;
                    ReloadImage();
                }
			}
		}

		private void ZoomOut_Lupe(object sender, RoutedEventArgs e) 
		{
			ZoomOut(new System.Windows.Point(unbearbeitet.ActualWidth / 2.0, unbearbeitet.ActualHeight / 2.0));
		} 
		MouseHandlingMode mouseHandlingMode = MouseHandlingMode.None;
		MouseButton mouseButtonDown;
		/// <summary>
		/// Captures the mouse so that moves outside the control still reach the pan handler, and
		/// stores the start point relative to unbearbeitet. Only the left button starts panning.
		/// </summary>
		void zoomAndPanControl_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			mouseButtonDown = e.ChangedButton;
			zoomAndPanControl.CaptureMouse();
			origContentMouseDownPoint = e.GetPosition(unbearbeitet);
			if (mouseButtonDown == MouseButton.Left)
			{
				mouseHandlingMode = MouseHandlingMode.Panning;
			}
		}

		/// <summary>
		/// Ends panning for any button and releases the capture.
		/// </summary>
		private void zoomAndPanControl_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			zoomAndPanControl.ReleaseMouseCapture();
			mouseHandlingMode = MouseHandlingMode.None;
			e.Handled = true;
		}

		Point origContentMouseDownPoint = new System.Windows.Point();
		/// <summary>
		/// Offsets are in content units because positions are read relative to unbearbeitet, which
		/// moves with the content. After the offset changes, the grabbed point is back under the
		/// cursor, so the start point needs no update between moves.
		/// </summary>
		private void zoomAndPanControl_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
			if (mouseHandlingMode == MouseHandlingMode.Panning)
			{
				System.Windows.Point curContentMousePoint = e.GetPosition(unbearbeitet);
				Vector dragOffset = curContentMousePoint - origContentMouseDownPoint;

				zoomAndPanControl.ContentOffsetX = zoomAndPanControl.ContentOffsetX - dragOffset.X;
				zoomAndPanControl.ContentOffsetY = zoomAndPanControl.ContentOffsetY - dragOffset.Y;

				e.Handled = true;
				UpdateView(sender, System.EventArgs.Empty);
			}
		}
		/// <summary>
		/// Moves the horizontal divider by the drag delta and keeps it inside the image. It clips
		/// the filtered picture to the area below the divider and places the two labels above and
		/// below the line.
		/// </summary>
		private void Horz_DragDelta(object sender, DragDeltaEventArgs e)
		{
		    double yadjust = e.VerticalChange;
			double currY = (double)Canvas.GetTop(TopThumb) + yadjust;

			// Provisional value; it is recomputed after clamping, from the thumb's final position.
			SliderOffset.Height = Math.Max(0, currY / zoomAndPanControl.ContentScale);
			currY -= 3;
			// Converts the screen position to content units. With scale 0.5, the image top at 20
			// and the thumb at 220, the clip starts at (217 - 20) / 0.5 = 394.
			Rect VertFilteredView = new Rect(0, (currY - SliderControlPt.Y) / zoomAndPanControl.ContentScale,
				bearbeitet.ActualWidth, bearbeitet.ActualHeight);
            //Y ist das Ende der View 
			if (VertFilteredView.Y > VertFilteredView.Height)
			{
				// Past the bottom edge, the thumb is pinned to the image's lower edge and the
				// delta is dropped.
				yadjust = 0;
				Canvas.SetTop(TopThumb,
					(VertFilteredView.Height * zoomAndPanControl.ContentScale) + SliderControlPt.Y + 3);
			}
            //- Y ist der Anfang der View
			if (VertFilteredView.Y < 0)
			{
                // Above the top edge the delta is dropped, so the thumb stays where it was.
                yadjust = 0;
			}
            Canvas.SetTop(TopThumb, Canvas.GetTop(TopThumb) + yadjust);
            VertOffset = Canvas.GetTop(TopThumb);
			SliderOffset.Height = Math.Max(0, VertOffset / zoomAndPanControl.ContentScale);

			// Stored as a whole percent of the logical height; 394 of 1200 gives 33.
			_PosHorz = Convert.ToInt32((VertFilteredView.Y / _OrigHeight) * 100);
			VertOffset -= 3;
			RectangleGeometry g = new RectangleGeometry(new Rect(0, (VertOffset - SliderControlPt.Y) / zoomAndPanControl.ContentScale,
					bearbeitet.ActualWidth, bearbeitet.ActualHeight));
			bearbeitet.Clip = g;

			// The original-picture label sits just above the line and the filtered label just
			// below, both 10 units from the left.
			Canvas.SetTop(OriginalMarker, VertOffset - 13- OriginalMarkerText.BaselineOffset);
			Canvas.SetLeft(OriginalMarker, 10);

			Canvas.SetTop(FilteredMarker, VertOffset + 13);
			Canvas.SetLeft(FilteredMarker, 10);
		}
		/// <summary>
		/// Divider positions in screen units. HorizOffset is measured from the image's left edge
		/// during a vertical drag; VertOffset is the horizontal thumb's canvas top.
		/// </summary>
		double HorizOffset = 0;
		double VertOffset = 0;
		private void onHorz_DragCompleted(object sender, DragCompletedEventArgs e)
		{
		}
		/// <summary>
		/// MiddleThumb stays in place until the drag completes, so HorizontalChange is the distance
		/// from the drag start and is added to the committed offset. Only the selector line, the
		/// clip and the labels follow the pointer.
		/// </summary>
		private void Vert_DragDelta(object sender, DragDeltaEventArgs e)
		{
			HorizOffset = (double)e.HorizontalChange + (SliderOffset.Width * zoomAndPanControl.ContentScale);
			HorizOffset -= 3;

			Rect rt = new Rect(Math.Max(0, HorizOffset / zoomAndPanControl.ContentScale), 0,
				bearbeitet.ActualWidth, bearbeitet.ActualHeight);
			// Near the left edge the offset snaps to 0; beyond the right edge it is pinned to the
			// image width in screen units.
			if (rt.X < 0.1)
			{
				HorizOffset = 0;
			}
			if (rt.X > rt.Width)
			{
				HorizOffset = rt.Width * zoomAndPanControl.ContentScale + 3;
			}

			Canvas.SetLeft(MiddleSelectorR, HorizOffset + 3 + SliderControlPt.X);

			RectangleGeometry g = new RectangleGeometry(rt);
			bearbeitet.Clip = g;
			double horzOfsset = HorizOffset / zoomAndPanControl.ContentScale;
			// Whole percent of the logical width; for example, 500 of 2000 gives 25.
			_PosVert = Convert.ToInt32((horzOfsset / _OrigWidth) * 100);

			Canvas.SetTop(OriginalMarker, 10);
			Canvas.SetLeft(OriginalMarker, HorizOffset + SliderControlPt.X - OriginalMarker.ActualWidth - 10);

			Canvas.SetTop(FilteredMarker, 10);
			Canvas.SetLeft(FilteredMarker, HorizOffset + SliderControlPt.X +10+ 6);
		}
		/// <summary>
		/// Commits the drag: the thumb jumps to the final line and SliderOffset.Width takes the
		/// value in content units. The thumb also gets back its normal width after onVertDragStart
		/// widened it.
		/// </summary>
		private void onVert_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			Canvas.SetLeft(MiddleThumb, HorizOffset + SliderControlPt.X);

			SliderOffset.Width = Math.Max(0, HorizOffset / zoomAndPanControl.ContentScale);
			HorizOffset = 0;
			MiddleThumb.Width = 9;
		}
		/// <summary>
		/// Lays out the divider, clip and labels for the current mode from SliderOffset and
		/// ContentScale, and does nothing until a filtered source exists. It is called after zooms,
		/// loads, resizes and mode changes.
		/// </summary>
		public void SetSliderControls(bool bToggled = false)
		{
			UpdateLayout();
			if(bearbeitet.Source == null)
			{
				return;
			}
			GeneralTransform t = bearbeitet.TransformToVisual(zoomAndPanControl);
			SliderControlPt = t.Transform(new System.Windows.Point(0, 0));

			switch (_HorizVert)
			{
				case HorizVert.vertical:
					{
						// Example: SliderOffset.Width 1000, scale 0.5 and the image left edge at
						// 40 put the line at 540, and the filtered picture is clipped from (500 -
						// 3) / 0.5 = 994 content units rightwards.
						double offset = SliderOffset.Width * zoomAndPanControl.ContentScale;
						Canvas.SetLeft(MiddleSelectorR, offset + SliderControlPt.X);
						Canvas.SetLeft(MiddleThumb, offset + SliderControlPt.X);
						offset -= 3;
						RectangleGeometry g = new RectangleGeometry(new Rect(
								Math.Max(0, offset / zoomAndPanControl.ContentScale), 0,
								bearbeitet.ActualWidth,
								bearbeitet.ActualHeight));
						bearbeitet.Clip = g;

						TopThumb.Visibility = Visibility.Hidden;
						MiddleThumb.Visibility = Visibility.Visible;
						MiddleSelectorR.Visibility = Visibility.Visible;

						OriginalMarker.Visibility = Visibility.Visible;
						FilteredMarker.Visibility = Visibility.Visible;
						// With bToggled, the left label uses the filtered label's width, because
						// ToggleVert swaps the two label texts right after this call.
						double Label = OriginalMarker.ActualWidth;
						if (bToggled) Label = FilteredMarker.ActualWidth;
						Canvas.SetTop(OriginalMarker, 10);
						Canvas.SetLeft(OriginalMarker, offset + SliderControlPt.X - Label - 10);

						Canvas.SetTop(FilteredMarker, 10);
						Canvas.SetLeft(FilteredMarker, offset + SliderControlPt.X + 10+6);


					}
					break;
				case HorizVert.horizontal:
					{
						TopThumb.Visibility = Visibility.Visible;
						// Same conversion on the vertical axis: the content offset times the
						// scale, plus the image top.
						Canvas.SetTop(TopThumb, SliderOffset.Height * zoomAndPanControl.ContentScale + SliderControlPt.Y);
						VertOffset = Canvas.GetTop(TopThumb);

						VertOffset -= 3;
						RectangleGeometry g = new RectangleGeometry(new Rect(
							0,
							(VertOffset - SliderControlPt.Y) / zoomAndPanControl.ContentScale,
							bearbeitet.ActualWidth,
							bearbeitet.ActualHeight));
						bearbeitet.Clip = g;

						MiddleThumb.Visibility = Visibility.Hidden;
						MiddleSelectorR.Visibility = Visibility.Hidden;
						OriginalMarker.Visibility = Visibility.Visible;
						FilteredMarker.Visibility = Visibility.Visible;

						Canvas.SetTop(OriginalMarker, VertOffset - 13 - OriginalMarkerText.BaselineOffset);
						Canvas.SetLeft(OriginalMarker, 10);

						Canvas.SetTop(FilteredMarker, VertOffset + 13);
						Canvas.SetLeft(FilteredMarker, 10);
					}
					break;
				case HorizVert.processed:
					{
						bearbeitet.Clip = null;
						unbearbeitet.Clip = null;

						OriginalMarker.Visibility = Visibility.Hidden;
						FilteredMarker.Visibility = Visibility.Visible;
						Canvas.SetTop(FilteredMarker, 10);
						Canvas.SetLeft(FilteredMarker, 10);

                        // With _Mirror set, the two controls hold swapped sources, so the other
                        // control is shown to keep displaying the filtered picture.
                        if (_Mirror != false)
						{
							unbearbeitet.Visibility = Visibility.Visible;
							bearbeitet.Visibility = Visibility.Hidden;
						}
						else
						{
							unbearbeitet.Visibility = Visibility.Hidden;
							bearbeitet.Visibility = Visibility.Visible;
						}
					}
					break;
				case HorizVert.before:
					{
						unbearbeitet.Clip = null;
						bearbeitet.Clip = null;

						OriginalMarker.Visibility = Visibility.Visible;
						FilteredMarker.Visibility = Visibility.Hidden;
						Canvas.SetTop(OriginalMarker, 10);
						Canvas.SetLeft(OriginalMarker, 10);
                        
						// Mirror case of the same rule: the control that currently holds the
						// unfiltered picture is the one shown.
						if (_Mirror)
						{
							unbearbeitet.Visibility = Visibility.Hidden;
							bearbeitet.Visibility = Visibility.Visible;
						}
						else
						{
							unbearbeitet.Visibility = Visibility.Visible;
							bearbeitet.Visibility = Visibility.Hidden;
						}
					}
					break;
			}
		}

        /// <summary>
        /// Re-decodes the original stream into unbearbeitet while _imOrig is set.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (_imOrig != null)
            {
                PngBitmapDecoder png = new PngBitmapDecoder(_imOrig, BitmapCreateOptions.PreservePixelFormat,
                        BitmapCacheOption.None);
                unbearbeitet.Source = (BitmapSource)png.Frames[0];
            }
        }
		/// <summary>
		/// Wrappers over the COM streams behind the displayed pictures. The original is decoded
		/// with OnLoad and closed at once. The filtered one is decoded with BitmapCacheOption.None,
		/// which reads pixels from the stream on demand, so its stream stays open until the next
		/// filtered picture replaces it.
		/// </summary>
		StreamWrapper _imOrig = null;
		StreamWrapper _imFiltered = null;
		private void SaveStreamToFile(StreamWrapper stream)
		{
			FileStream f = new FileStream("d:\\img" + DateTime.Now.Hour + "-" +
				DateTime.Now.Second + "-" + DateTime.Now.Millisecond + ".png",
				FileMode.CreateNew);
			byte[] data = new byte[4096];
			bool bOk = true;
			int nOffset = 0;
			while (bOk)
			{
				int bwr = (int)stream.Read(data, 0, 4096);
				f.Write(data, 0, bwr);
				nOffset += bwr;
				if (bwr == 0)
					bOk = false;
			}
			f.Close();
		}
        /// <summary>
        /// Rewinds and tries a BMP decoder first, then rewinds again and uses PNG. Decoding errors
        /// go to a message box instead of propagating.
        /// </summary>
        public void SetOrigImageFS(Stream stream)
        {
            try
            {
                stream.Seek(0, SeekOrigin.Begin);
                BitmapDecoder png = null;
                try
                {
                    png = new BmpBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                }
                catch(Exception)
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    png = new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                }
                
                // Scales up only when the decoded width is below the logical width; a larger
                // picture is shown as decoded.
                if (png.Frames[0].Width < _OrigWidth)
                {
                    unbearbeitet.Source = ResizeBitmap(png.Frames[0], _OrigWidth, _OrigHeight);
                }
                else
                {
                    unbearbeitet.Source = png.Frames[0];
                }
            }
            catch (Exception ex)
            {
                SLMsgBox.Show("Fehler bei laden von Original:" + ex, "", 0, null);
            }
        }
		/// <summary>
		/// Wraps the COM stream and decodes it completely, then closes both the new wrapper and any
		/// previous one, so _imOrig is null afterwards.
		/// </summary>
		public void SetOrigImage(object imageM)
		{
			try
			{
                var old = _imOrig;
				_imOrig = new StreamWrapper(imageM as IStream);
                SetOrigImageFS(_imOrig);
				_imOrig.Close();
				_imOrig.Dispose();
				_imOrig = null;
                if(old != null)
                {
                    old.Close();
                    old.Dispose();
                }
			}
			catch (Exception ex)
			{
				SLMsgBox.Show("Fehler bei laden von Original:" + ex, "", 0, null);
			}
            if (!OnlyProxy)
                ImageInfo.Visibility = Visibility.Hidden;
            else
            {
                ImageInfo.Visibility = Visibility.Visible;
                LoadErr.Text = TranslationManager.Instance.Translate("iv.WarningProxy").ToString();
            }
		}
		/// <summary>
		/// Shows the packed NotFound image on both sides.
		/// </summary>
		public void SetNotAvailablePic()
		{
			unbearbeitet.Source = new BitmapImage(new System.Uri("pack://application:,,,/JaldaVo;component/Images/NotFound.jpg"));
			bearbeitet.Source = new BitmapImage(new System.Uri("pack://application:,,,/JaldaVo;component/Images/NotFound.jpg"));
		}
		/// <summary>
		/// Decodes the filtered picture, records its pixel size for the reload check and clears the
		/// pending reload. It fits the zoom only on the first picture of a new image, so a sharper
		/// reload keeps the user's zoom.
		/// </summary>
		public void SetFilteredImageFS(Stream fs)
        {
            try
            {
                fs.Seek(0, SeekOrigin.Begin);
                BitmapDecoder png = null;
                try
                {
                    png = new BmpBitmapDecoder(fs, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
                }
                catch (Exception)
                {
                    fs.Seek(0, SeekOrigin.Begin);
                    png = new PngBitmapDecoder(fs, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
                }
                // The pixel size is recorded in both branches; only a picture narrower than the
                // logical width is scaled up.
                if (png.Frames[0].PixelWidth < _OrigWidth)
                {
                    _ImgLoadedWidth = png.Frames[0].PixelWidth;
                    _ImgLoadedHeigth = png.Frames[0].PixelHeight;
                    bearbeitet.Source = ResizeBitmap(png.Frames[0], _OrigWidth, _OrigHeight);
                }
                else
                {
                    bearbeitet.Source = png.Frames[0];
                    _ImgLoadedWidth = png.Frames[0].PixelWidth;
                    _ImgLoadedHeigth = png.Frames[0].PixelHeight;
                }
                // Lets UpdateView request a reload again for this image after the next zoom.
                InReloadingImage = -1;
                Spinner.Visibility = Visibility.Hidden;
                if (_bNewImage)
                {
                    SetSliderControls(false);
                    ZoomScaleToFit();
                }
                CheckToggleAfterLoad();
                _bNewImage = false;
                ShowImageControls();
            }
            catch (Exception ex)
            {
                SLMsgBox.Show("Fehler bei laden von gefiltertem Bild:" + ex, "", 0, null);
            }
        }
        /// <summary>
        /// Keeps the new wrapper in _imFiltered because the bitmap still reads from it on demand.
        /// The previous stream is disposed only after the new one is on screen.
        /// </summary>
        public void SetFilteredImage(object imageM)
        {
            try
            {
                var old = _imFiltered;
                _imFiltered = new StreamWrapper(imageM as IStream);
                SetFilteredImageFS(_imFiltered);
                if (old != null)
                {
                    old.Close();
                    old.Dispose();
                    GC.Collect();
                }
            }
            catch (Exception ex)
            {
                SLMsgBox.Show("Fehler bei laden von gefiltertem Bild:" + ex, "", 0, null);
            }
        }

		/// <summary>
		/// Write-only entry for a PNG stream; ImagesGot decodes it into unbearbeitet at imgWidth by
		/// imgHeight.
		/// </summary>
		public IStream imageOrig
		{
			set
			{
				StreamWrapper src = new StreamWrapper(value as IStream);
				ImagesGot(src, unbearbeitet);
			}
		}
		public IStream imageFiltered
		{
			set
			{
				StreamWrapper src = new StreamWrapper(value as IStream);
				ImagesGot(src, bearbeitet);
			}
		}
		/// <summary>
		/// Scales to an exact pixel size, with the factor equal to target over pixel size,
		/// corrected by DPI/96. Example at 96 dpi: 1000 by 750 pixels to 500 by 375 gives factors
		/// of 0.5 and 0.5.
		/// </summary>
		public static BitmapSource ResizeBitmap(BitmapSource source, double nWidth, double nHeight)
		{
			var tb = new TransformedBitmap(source,
				 new ScaleTransform(
				   (nWidth / source.PixelWidth) * (source.DpiX / 96.0),
				   (nHeight / source.PixelHeight) *  (source.DpiX / 96.0),
				   0, 0
				 )
			);

			return tb;
		}

		[DllImport("gdi32.dll")]
		private static extern bool DeleteObject(IntPtr hObject);

		/// <summary>
		/// With delete set to true, the returned stream frees the HGLOBAL when it is released, so
		/// the caller must not free the block itself.
		/// </summary>
		[DllImport("OLE32.DLL")]
		public static extern int CreateStreamOnHGlobal(IntPtr ptr, bool delete, out IStream pOutStm);

		/// <summary>
		/// The same native export loaded from two libraries. LoadImage calls the SLImage.dll one
		/// first and falls back to SLImageD.dll when that call throws. The result is decoded as a
		/// PNG stream, and SizeX and SizeY may be changed through ref.
		/// </summary>
		[DllImport("SLImageD.dll", EntryPoint = "SLImageLoader_LoadImage", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		private static extern void SLImageLoader_LoadImageD(
			string fileName, out IStream m, ref int SizeX, ref int SizeY);
		[DllImport("SLImage.dll", EntryPoint = "SLImageLoader_LoadImage", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		private static extern void SLImageLoader_LoadImage(
			string fileName, out IStream m, ref int SizeX, ref int SizeY);

		/// <summary>
		/// Decodes a PNG stream on demand and scales it to imgWidth by imgHeight unless its height
		/// already matches.
		/// </summary>
		private void ImagesGot(StreamWrapper stream, System.Windows.Controls.Image Img)
		{
			var png = new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat,
				BitmapCacheOption.None);

			if (png.Frames != null && png.Frames.Count > 0)
			{
				if (imgHeight != png.Frames[0].Height)
				{
					Img.Source = ResizeBitmap(png.Frames[0], imgWidth, imgHeight);
				}
				else
				{
					Img.Source = png.Frames[0];
				}
			}
		}

		/// <summary>
		/// Restores the window bounds, split orientation, divider percentages and active view
		/// button from a per-Windows-user XML file under the parent's data path. Any failure,
		/// including a missing file on first use, is logged and leaves the defaults in place.
		/// </summary>
		private void LoadPreferences()
		{
			try
			{
				string WindowsUserId = WindowsIdentity.GetCurrent().Name;
				// Creating the folder is a no-op when it exists, and it lets Window_Closing write
				// the file later.
				Directory.CreateDirectory(_parent.DataPath + "\\ui\\" + WindowsUserId + "\\");
				XmlDocument Google = new XmlDocument();
				Google.Load(_parent.DataPath + "\\ui\\" + WindowsUserId + "\\uiPreview.xml");
				XmlNode xn = Google.SelectSingleNode("root/Position");
				if (xn != null)
				{
					// Numbers are read with the current culture, matching the way Window_Closing
					// writes them with ToString.
					this.Left = Convert.ToDouble(xn.Attributes["X"].Value);
					this.Top = Convert.ToDouble(xn.Attributes["Y"].Value);
					this.Width = Convert.ToDouble(xn.Attributes["Width"].Value);
					this.Height = Convert.ToDouble(xn.Attributes["Height"].Value);
				}
				xn = Google.SelectSingleNode("root/HorizVertSwitch");
				string HorVert = "vertical";
				if (xn != null)
				{
					HorVert = xn.Attributes["Orientation"].Value;
				}
				// An unknown orientation keeps the field's initial value, horizontal.
				switch (HorVert)
				{
					case "horizontal":
						_HorizVertSav = HorizVert.horizontal;
						break;
					case "vertical":
						_HorizVertSav = HorizVert.vertical;
						break;
				}
				_HorizVert = _HorizVertSav;
				xn = Google.SelectSingleNode("root/HorizVertPercent");
				if (xn != null)
				{
					_PosVert = Convert.ToInt32(xn.Attributes["Vert"].Value);
					_PosHorz = Convert.ToInt32(xn.Attributes["Horz"].Value);
					// Values over 100 fall back to the middle. Negative values are kept, and
					// SetPreviewImageSize clamps them to 0.
					if (_PosHorz > 100) _PosHorz = 50;
					if (_PosVert > 100) _PosVert = 50;
				}

				xn = Google.SelectSingleNode("root/SelectetButton");
				// Split is selected first, so a file without a stored button still ends in split
				// view.
				split.IsChecked = true;
				Split_SetChecked();
				if (xn != null)
				{
					if (xn.Attributes["Button"] != null)
					{
						switch (xn.Attributes["Button"].Value)
						{
							case "before":
								before.IsChecked = true;
								Before_SetChecked();
								break;
							case "split":
								split.IsChecked = true;
								Split_SetChecked();
								break;
							case "processed":
								processed.IsChecked = true;
								Processed_SetChecked();
								break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				TraceLog.Log("ShowPicture - LoadPreferences:" + ex.Message, this);
			}
		}
		/// <summary>
		/// Runs twice. The first pass cancels the close, resets to the dummy image and starts
		/// timerClose. On the second pass, the 1 by 1 logical size left by SetDummyImage lets it
		/// save preferences, release the streams and hide the window; it still cancels the close,
		/// so the parent can keep the window as wndPreviewClosed.
		/// </summary>
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			bool bCancel = true;
			if (_OrigWidth == 1 && _OrigHeight == 1)
			{
				bCancel = false;
			}
			if (bCancel)
			{
				_imageID = -1;
				SetDummyImage();
				timerClose.Start();
			}
			else
			{
				try
				{
					string WindowsUserId = WindowsIdentity.GetCurrent().Name;

					Directory.CreateDirectory(_parent.DataPath + "\\ui\\" + WindowsUserId + "\\");
					XmlWriter w = null;
					XmlWriterSettings Settings = new XmlWriterSettings();
					Settings.Indent = true;
					Settings.IndentChars = ("\t");
					Settings.OmitXmlDeclaration = true;
					w = XmlWriter.Create(_parent.DataPath + "\\ui\\" + WindowsUserId + "\\uiPreview.xml", Settings);

					w.WriteStartElement("root");
					w.WriteStartElement("Position");
					w.WriteAttributeString("X", _WindowRect.X.ToString());
					w.WriteAttributeString("Y", _WindowRect.Y.ToString());
					w.WriteAttributeString("Width", _WindowRect.Width.ToString());
					w.WriteAttributeString("Height", _WindowRect.Height.ToString());
					w.WriteEndElement();
					w.WriteStartElement("SelectetButton");
					// The view buttons uncheck each other, so normally one Button attribute is
					// written.
					if (before.IsChecked == true)
					{
						w.WriteAttributeString("Button", "before");
					}
					if (split.IsChecked == true)
					{
						w.WriteAttributeString("Button", "split");
					}
					if (processed.IsChecked == true)
					{
						w.WriteAttributeString("Button", "processed");
					}
					w.WriteEndElement();
					w.WriteStartElement("HorizVertSwitch");
					// The enum name is written, "horizontal" or "vertical", which are the strings
					// LoadPreferences switches on.
					w.WriteAttributeString("Orientation", _HorizVertSav.ToString());
					w.WriteEndElement();
					w.WriteStartElement("HorizVertPercent");
					w.WriteAttributeString("Vert", _PosVert.ToString());
					w.WriteAttributeString("Horz", _PosHorz.ToString());
					w.WriteEndElement();

					w.WriteEndElement();
					w.Flush();
					w.Close();
				}
				catch (Exception ex)
				{
					TraceLog.Log("Writing Positions:" + ex.Message, this);
				}

				// Sources are cleared before the streams behind them are closed.
				this.unbearbeitet.Source = null;
				this.bearbeitet.Source = null;
                if (_xpsDocument != null)
                {
                    _xpsDocument.Close();
                    _xpsDocument = null;
                }
				if (_imOrig != null)
					_imOrig.Close();
				if (_imOrig != null)
				{
					_imOrig.Dispose();
					_imOrig = null;
				}
				if (_imFiltered != null)
				{
					_imFiltered.Close();
					_imFiltered.Dispose();
				}
				GC.Collect();
				this.Visibility = Visibility.Hidden;
				// The close stays cancelled even on this pass; the window is only hidden.
				bCancel = true;
				this._parent.wndPreviewClosed = this;
				this._parent.wndPreview = null;
			}
			e.Cancel = bCancel;
		}
		/// <summary>
		/// Loads the transparent-pixel PNG resource into both image controls through the same
		/// COM-stream path as rendered images, and sets the logical size to 1 by 1. Each copy goes
		/// into its own HGLOBAL because each stream frees its block when released. Errors are
		/// ignored, and the buttons are updated regardless.
		/// </summary>
		private void SetDummyImage()
		{
			try
			{
				Stream fs = Application.GetResourceStream(new System.Uri("pack://application:,,,/JaldaVo;component/Images/TransparentPixel.png")).Stream;
				byte[] data = new byte[fs.Length];
				int nLen = data.Length;
				fs.Read(data, 0, nLen);
				_OrigWidth = 1;
				_OrigHeight = 1;

				IStream str = null;
				IntPtr imPtr = Marshal.AllocHGlobal(nLen);
				Marshal.Copy(data, 0, imPtr, nLen);
				CreateStreamOnHGlobal(imPtr, true, out str);

				SetOrigImage(str);

				IStream strF = null;
				IntPtr imPtrF = Marshal.AllocHGlobal(nLen);
				Marshal.Copy(data, 0, imPtrF, nLen);
				CreateStreamOnHGlobal(imPtrF, true, out strF);

				SetFilteredImage(strF);

				DocDisplay.Visibility = Visibility.Hidden;
			} catch (Exception) {
			}
			UpdateButtons();
		}
		/// <summary>
		/// Stops first, so the timer fires only once per close request.
		/// </summary>
		private void timerClose_Tick(object sender, EventArgs e)
		{
			timerClose.Stop();
			Close();
		}
		private void Window_Closed(object sender, EventArgs e)
		{
			this._parent.wndPreview = null;
			GC.Collect();
		}
		/// <summary>
		/// Forces a reload of the shown image when its filter changed, with caller ID 0; other
		/// images are ignored.
		/// </summary>
		public void UpdateFilter(int nImageID)
		{
			if(nImageID == _imageID)
            {
				int temp = 0;
				SelectImage(nImageID, temp,true);
			}
		}
        /// <summary>
        /// Requests a render at the full logical size when the loaded width is below it, for
        /// example 2800 wide after 700 were loaded.
        /// </summary>
        private void ReloadImage()
        {
            if (_OrigWidth > this._ImgLoadedWidth)
            {
                string szParam = string.Format("ImageID={0};Width={1};Height={2};ReLoad={3}",
                    _imageID, _OrigWidth, _OrigHeight, 1);
                _parent.actH.Perform("RenderImages4Preview", szParam);
            }
            Spinner.Visibility = Visibility.Visible;
        }
		/// <summary>
		/// Keeps the window at least 443 wide, re-places the divider and refits the zoom without
		/// enlarging. Bounds are recorded only in Normal state, so a maximized size is not saved as
		/// the window position.
		/// </summary>
		private void ContentBorder_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
		{
			if (Width < 443)
				e.Handled = true;
			Width = Math.Max(443, Width);
			SetSliderControls();
			ZoomScaleToFit();
            if (WindowState == WindowState.Normal)
			{
				_WindowRect.X = Left;
				_WindowRect.Y = Top;
				_WindowRect.Width = Width;
				_WindowRect.Height = Height;
			}
		}
		/// <summary>
		/// The view buttons behave as one group by unchecking each other. The current split
		/// orientation is saved only while a split mode is active, so moving between before and
		/// processed does not overwrite it.
		/// </summary>
		private void Before_SetChecked()
		{
			split.IsChecked = false;
			processed.IsChecked = false;
			TopThumb.Visibility = Visibility.Hidden;
			MiddleThumb.Visibility = Visibility.Hidden;
			MiddleSelectorR.Visibility = Visibility.Hidden;

			if (_HorizVert == HorizVert.horizontal || _HorizVert == HorizVert.vertical)
				_HorizVertSav = _HorizVert;
			_HorizVert = HorizVert.before;
			SetSliderControls();
		}
		private void Before_Checked(object sender, System.Windows.RoutedEventArgs e)
		{
			Before_SetChecked();
		}
		/// <summary>
		/// A click on the checked button turns it off, so it is switched back on; one view always
		/// stays selected, and the Checked handler runs again.
		/// </summary>
		private void Before_Clicked(object sender, System.Windows.RoutedEventArgs e)
		{
			if (before.IsChecked == false)
				before.IsChecked = true;
		}
		private void Processed_SetChecked()
		{
			before.IsChecked = false;
			split.IsChecked = false;
			TopThumb.Visibility = Visibility.Hidden;
			MiddleThumb.Visibility = Visibility.Hidden;
			MiddleSelectorR.Visibility = Visibility.Hidden;

			if (_HorizVert == HorizVert.horizontal || _HorizVert == HorizVert.vertical)
				_HorizVertSav = _HorizVert;
			_HorizVert = HorizVert.processed;
			SetSliderControls();
		}
		private void Processed_Checked(object sender, System.Windows.RoutedEventArgs e)
		{
			Processed_SetChecked();
		}
		private void Processed_Clicked(object sender, System.Windows.RoutedEventArgs e)
		{
			if (processed.IsChecked == false)
				processed.IsChecked = true;
		}
		/// <summary>
		/// Shows both controls without clips, restores the saved orientation and shows the thumb
		/// that orientation uses; SetSliderControls then rebuilds the clip.
		/// </summary>
		private void Split_SetChecked()
		{
			processed.IsChecked = false;
			before.IsChecked = false;
			unbearbeitet.Visibility = Visibility.Visible;
			bearbeitet.Visibility = Visibility.Visible;
			bearbeitet.Clip = null;
			unbearbeitet.Clip = null;

			_HorizVert = _HorizVertSav;
			_HorizVertSav = _HorizVert;
			switch (_HorizVert)
			{
				case HorizVert.horizontal:
					TopThumb.Visibility = Visibility.Visible;
					MiddleThumb.Visibility = Visibility.Hidden;
					MiddleSelectorR.Visibility = Visibility.Hidden;
					break;
				case HorizVert.vertical:
					{
						MiddleThumb.Visibility = Visibility.Visible;
						MiddleSelectorR.Visibility = Visibility.Visible;
						TopThumb.Visibility = Visibility.Hidden;
					}
					break;
			}
			SetSliderControls();
		}
		private void Split_Checked(object sender, System.Windows.RoutedEventArgs e)
		{
			Split_SetChecked();
		}
		private void Split_Clicked(object sender, System.Windows.RoutedEventArgs e)
		{
			if (split.IsChecked == false)
				split.IsChecked = true;
		}
		/// <summary>
		/// Zooms about the pointer position over the filtered picture, and a zero delta does
		/// nothing. The event is marked handled, so the wheel does not also reach outer controls.
		/// </summary>
		private void zoomAndPanControl_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
		{
			e.Handled = true;
			if (e.Delta > 0)
			{
				Point curContentMousePoint = e.GetPosition(bearbeitet);
				ZoomIn(curContentMousePoint);
			}
			else if (e.Delta < 0)
			{
				Point curContentMousePoint = e.GetPosition(bearbeitet);
				ZoomOut(curContentMousePoint);
			}
		}

		/// <summary>
		/// The slider works in percent, so 150 becomes a scale of 1.5; while the left button is
		/// held, the zoom follows every move.
		/// </summary>
		private void ZoomSlider_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
				zoomAndPanControl.ZoomTo(ZoomSlider.Value / 100d, UpdateView);
		}

		private void ZoomSlider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			zoomAndPanControl.ZoomTo(ZoomSlider.Value / 100d, UpdateView);
		}

		/// <summary>
		/// Enter applies the typed value, so "150%" becomes 1.5. Text that does not parse, or is
		/// zero or negative, is ignored.
		/// </summary>
		private void OnPercentZoomKeyup(object sender, KeyEventArgs e)
		{
			double dPercent;
			if (e.Key == Key.Enter && double.TryParse(PercentZoom.Text.TrimEnd('%'), out dPercent) && dPercent > 0)
				zoomAndPanControl.ZoomTo(dPercent / 100d, UpdateView);
		}
		private void ScaleToView(object sender, System.Windows.RoutedEventArgs e)
		{
			ZoomScaleToFit(false);
		}
		/// <summary>
		/// Setting ContentScale raises ContentScaleChanged, which runs UpdateView.
		/// </summary>
		private void HundedPercent(object sender, System.Windows.RoutedEventArgs e)
		{
			zoomAndPanControl.ContentScale = 1.0d;
		}
		/// <summary>
		/// Quarter turn counter-clockwise through a TransformedBitmap; RotateBitmapRight turns
		/// clockwise.
		/// </summary>
		public static BitmapSource RotateBitmapLeft(BitmapSource source)
		{
			return new TransformedBitmap(source,
				new RotateTransform(-90));
		}
		public static BitmapSource RotateBitmapRight(BitmapSource source)
		{
			return new TransformedBitmap(source,
				 new RotateTransform(+90));
			// Rotate 90 degrees clock-wise.
		}
		/// <summary>
		/// Rotates both displayed pictures at once for immediate feedback, then asks the parent to
		/// apply the rotation. Clips are cleared first, and both size pairs are swapped so the fit
		/// and the reload check match the new orientation; for example, 3000 by 2000 becomes 2000
		/// by 3000.
		/// </summary>
		private void RotLeft(object sender, System.Windows.RoutedEventArgs e)
		{
			bearbeitet.Clip = null;
			unbearbeitet.Clip = null;
			bearbeitet.Source = RotateBitmapLeft(bearbeitet.Source as BitmapSource);
			unbearbeitet.Source = RotateBitmapLeft(unbearbeitet.Source as BitmapSource);

			double lastOrigHeight = _OrigHeight;
			_OrigHeight = _OrigWidth;
			_OrigWidth = lastOrigHeight;

			lastOrigHeight = _ImgLoadedHeigth;
			_ImgLoadedHeigth = _ImgLoadedWidth;
			_ImgLoadedWidth = lastOrigHeight;

			SetSliderControls();
			ZoomScaleToFit();

			string strParam = Convert.ToString(_imageID);
			_parent.actH.Perform("RotateImageLeft", strParam);
		}
		/// <summary>
		/// Same as RotLeft, in the other direction.
		/// </summary>
		private void RotRigth(object sender, System.Windows.RoutedEventArgs e)
		{
			bearbeitet.Clip = null;
			unbearbeitet.Clip = null;
			bearbeitet.Source = RotateBitmapRight(bearbeitet.Source as BitmapSource);
			unbearbeitet.Source = RotateBitmapRight(unbearbeitet.Source as BitmapSource);

			double lastOrigHeight = _OrigHeight;
			_OrigHeight = _OrigWidth;
			_OrigWidth = lastOrigHeight;

			lastOrigHeight = _ImgLoadedHeigth;
			_ImgLoadedHeigth = _ImgLoadedWidth;
			_ImgLoadedWidth = lastOrigHeight;

			SetSliderControls();
			ZoomScaleToFit();
			string strParam = Convert.ToString(_imageID);
			_parent.actH.Perform("RotateImageRight", strParam);
		}
		private void FullScrrenSlideShow(object sender, System.Windows.RoutedEventArgs e)
		{
			_parent.actH.Perform("Welcome", "Slideshow");
		}
		private void DeleteImage(object sender, System.Windows.RoutedEventArgs e)
		{
			_parent.actH.Perform("DeleteImage", _imageID.ToString());
		}

		private void FirstImage(object sender, System.Windows.RoutedEventArgs e)
		{
			_parent.actH.Perform("GotoFirstImage", null);
		}
		private void NextImage(object sender, System.Windows.RoutedEventArgs e)
		{
			_parent.actH.Perform("GotoNextImage", _imageID.ToString());
		}
		private void PrevImage(object sender, System.Windows.RoutedEventArgs e)
		{
			_parent.actH.Perform("GotoPrevImage", _imageID.ToString());
		}
		private void PrevImage(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			_parent.actH.Perform("GotoPrevImage", _imageID.ToString());
		}
		private void LastImage(object sender, System.Windows.RoutedEventArgs e)
		{
			_parent.actH.Perform("GotoLastImage", null);
		}
		private void Sound_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			_parent.actH.Perform("PlaySound", null);
		}
		private void RatingModified(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			_parent.actH.Perform("RatingChanged", RatingControl.Stars.ToString());
		}

		/// <summary>
		/// Positive values set the scale directly; -1 fits without enlarging, and -2 fits allowing
		/// enlargement.
		/// </summary>
		private void SelectPercent_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count > 0)
			{
				SelectPercentValue v = e.AddedItems[0] as SelectPercentValue;
				if (v != null)
				{
					if (v.Value > 0)
						zoomAndPanControl.ContentScale = v.Value;
					else
					{
						if (v.Value == -1)
							ZoomScaleToFit();
						if (v.Value == -2)
							ZoomScaleToFit(false);
					}
				}
			}
		}
		int _ToggleCounter = 0;
		/// <summary>
		/// Switches the orientation and alternates the mirrored state. After an odd number of
		/// toggles _Mirror is false and after an even number it is true, and the sources are
		/// swapped whenever it ends true.
		/// </summary>
		private void ToggleHorizVert(object sender, System.Windows.RoutedEventArgs e)
		{
			if (_HorizVert == HorizVert.vertical)
				_HorizVert = HorizVert.horizontal;
			else
				_HorizVert = HorizVert.vertical;

			SetSliderControls();

			_ToggleCounter++;
			if (_ToggleCounter == 4) _ToggleCounter = 0;

			if (_ToggleCounter == 0 || _ToggleCounter == 2)
				_Mirror = true;
			else
				_Mirror = false;
			if (_Mirror)
			{
				BitmapSource ta = bearbeitet.Source as BitmapSource;
				bearbeitet.Source = unbearbeitet.Source;
				unbearbeitet.Source = ta;
			}
		}
        /// <summary>
        /// New pictures arrive in normal order, so in the mirrored state the sources are swapped
        /// once more to keep the filtered picture on the mirrored side.
        /// </summary>
        void CheckToggleAfterLoad()
        {
			if (_Mirror)
			{
				BitmapSource ta = bearbeitet.Source as BitmapSource;
				bearbeitet.Source = unbearbeitet.Source;
				unbearbeitet.Source = ta;
			}
		}
		/// <summary>
		/// Selects the horizontal divider. A second press while it is already active flips _Mirror
		/// and exchanges the two pictures and their label texts, moving the original to the other
		/// side of the line.
		/// </summary>
		private void ToggleHoriz(object sender, System.Windows.RoutedEventArgs e)
		{
			if (ToggleHorizB.IsChecked == true)
			{
				_HorizVert = HorizVert.horizontal;
				SetSliderControls();
			}
			else
			{
				_HorizVert = HorizVert.horizontal;
				SetSliderControls();
			}

			if (LastActiveChecked == ToggleHorizB)
			{
				if (!_Mirror)
				{
					_Mirror = true;
				}
				else
				{
					_Mirror = false;
				}
				BitmapSource ta = bearbeitet.Source as BitmapSource;
				bearbeitet.Source = unbearbeitet.Source;
				unbearbeitet.Source = ta;
				string tm = OriginalMarkerText.Text;
				OriginalMarkerText.Text = FilteredMarkerText.Text;
				FilteredMarkerText.Text = tm;
			}
			ToggleVertB.IsChecked = false;
			ToggleHorizB.IsChecked = true;
			LastActiveChecked = ToggleHorizB;
			_HorizVertSav = _HorizVert;
			e.Handled = true;
		}
		/// <summary>
		/// Selects the vertical divider, with the same second-press swap as ToggleHoriz.
		/// </summary>
		private void ToggleVert(object sender, System.Windows.RoutedEventArgs e)
		{
			_HorizVert = HorizVert.vertical;
			SetSliderControls();
			if (LastActiveChecked == ToggleVertB)
			{
				if (!_Mirror)
				{
					_Mirror = true;
				}
				else
				{
					_Mirror = false;
				}
				// Passes true so the left label is positioned for the text it receives in the swap
				// below.
				SetSliderControls(true);
				BitmapSource ta = bearbeitet.Source as BitmapSource;
				bearbeitet.Source = unbearbeitet.Source;
				unbearbeitet.Source = ta;
				string tm = OriginalMarkerText.Text;
				OriginalMarkerText.Text = FilteredMarkerText.Text;
				FilteredMarkerText.Text = tm;
			}
			ToggleVertB.IsChecked = true;
			ToggleHorizB.IsChecked = false;
			LastActiveChecked = ToggleVertB;
			_HorizVertSav = _HorizVert;
		}
		bool InDragging = false;
		string _lastImg = "";

		/// <summary>
		/// Fills the info popup with the title, file type and logical size; IV.Size is a format
		/// string that takes width and height.
		/// </summary>
		private void ShowInfo(object sender, System.Windows.Input.MouseEventArgs e)
		{
			InfoPopup.IsOpen = true;
			InfoName.Text = ImageName;
			InfoType.Text = _FileType;
			InfoSize.Text = string.Format(TranslationManager.Instance.Translate("IV.Size").ToString(), _OrigWidth, _OrigHeight);
			Info.ToolTip = SLLocalizer.GetLocalized("CTX_IMAGEINFO");
		}
		private void HideInfo(object sender, System.Windows.Input.MouseEventArgs e)
		{
			InfoPopup.IsOpen = false;
		}
		/// <summary>
		/// Resizes the window so the picture area matches the image aspect. For landscape images it
		/// sets the height: border width divided by the aspect, plus Grid1, Grid2 and the system
		/// caption and border; for example, 1600 by 1200 in an 800-wide border gives 600. For
		/// portrait images it sets the width to border height times the aspect, at least 443.
		/// </summary>
		private void BringWindowToImageSize(object sender, RoutedEventArgs e)
		{
			double scaleAspect = _OrigWidth / _OrigHeight;
			double newWidth = ContentBorder.ActualWidth / scaleAspect;
			double newHeigth = ContentBorder.ActualHeight * scaleAspect;

			if ((_OrigWidth > _OrigHeight))
			{
				if (ContentBorder.ActualWidth > ContentBorder.ActualHeight)
				{
					Height = newWidth + Grid1.ActualHeight
						+ Grid2.ActualHeight
						+ System.Windows.SystemParameters.CaptionHeight
						+ System.Windows.SystemParameters.BorderWidth;
				}
				else
				{
					Height = newWidth + Grid1.ActualHeight
						+ Grid2.ActualHeight
						+ System.Windows.SystemParameters.CaptionHeight
						+ System.Windows.SystemParameters.BorderWidth;
				}
			}
			else
			{
				newHeigth = Math.Max(443, newHeigth);
				Width = newHeigth;
			}
		}
		private void NextImage(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			_parent.actH.Perform("GotoNextImage", _imageID.ToString());
		}
		private void FirstImage(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			_parent.actH.Perform("GotoFirstImage", null);
		}
		private void LastImage(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			_parent.actH.Perform("GotoLastImage", null);
		}
		/// <summary>
		/// Removes any document view and closes its XPS before the image controls are used again,
		/// then updates the buttons.
		/// </summary>
		void ShowImageControls()
        {

			if (this.DocDisplay.Visibility == Visibility.Visible)
			{
				this.DocDisplay.Children.Clear();
				this.DocDisplay.Visibility = Visibility.Hidden;
				if (_xpsDocument != null)
				{
					_xpsDocument.Close();
					_xpsDocument = null;
				}
			}
			UpdateButtons();
			GC.Collect();
		}
        /// <summary>
        /// Shows a non-image file. A media player is tried first for every existing file; PDF, text
        /// and RTF files get a viewer, Word and Excel files are converted to temporary XPS, and an
        /// Outlook message is saved as RTF and shown by a recursive call. Any failure ends in the
        /// dummy image with the not-found message and the search button. Returns whether a view was
        /// built.
        /// </summary>
        public bool ShowDocument(string FileName, string Filter)
		{
			bool Found = false;
            ShowImageControls();
			DocDisplay.Visibility = Visibility.Visible;
			UpdateButtons();
			try
			{
				if (File.Exists(FileName))
				{
                    try
                    {
                        SLApp.SLMediaPlayer mp = new SLApp.SLMediaPlayer();
                        DocDisplay.Children.Add(mp);
                        mp.Visibility = Visibility.Visible;
                        mp.PlayMovie(FileName, Filter, _imageID);
                        Found = true;
                    }
                    catch (Exception)
                    {
                        DocDisplay.Children.Clear();
                        Found = false;
                    }

                    // Extension checks are case-insensitive because the name is lowered first.
                    if (FileName.ToLower().EndsWith(".pdf"))
					{
						Found = true;
						WPFPdfViewer.PdfViewer wpfPdfViewer = new WPFPdfViewer.PdfViewer();
						wpfPdfViewer.LoadFile(FileName);
						DocDisplay.Children.Add(wpfPdfViewer);
					}
					if (FileName.ToLower().EndsWith(".txt"))
					{
						Found = true;
						var sr = new StreamReader(FileName);
						string text = sr.ReadToEnd();
						TextBlock tb = new TextBlock();
						tb.Background = new SolidColorBrush(Color.FromArgb(255,255, 255, 255));
						tb.Text = text;
						sr.Close();
						DocDisplay.Children.Add(tb);
					}
					if (FileName.ToLower().EndsWith(".rtf"))
					{
						Found = true;
						var sr = File.OpenText(FileName);
						FileStream fileStream = new FileStream(FileName, FileMode.Open, FileAccess.Read);
						RichTextBox editor = new RichTextBox();
						TextRange range = new TextRange(editor.Document.ContentStart, editor.Document.ContentEnd);
						range.Load(fileStream, DataFormats.Rtf);
						fileStream.Close();
                        fileStream.Dispose();
						DocDisplay.Children.Add(editor);
					}
					if (FileName.ToLower().EndsWith(".doc") || FileName.ToLower().EndsWith(".docx"))
					{
						Found = true;
						System.Windows.Controls.DocumentViewer docViewer = new System.Windows.Controls.DocumentViewer();

						Microsoft.Office.Interop.Word._Application app = new
							Microsoft.Office.Interop.Word.Application();
						var docs = app.Documents;

						object m = System.Type.Missing;
						Microsoft.Office.Interop.Word._Document doc;

						object path = FileName;
						docs.Add(ref path, ref m, ref m, ref m);

						//we need a reference to the document. The active document is a
						//good place to look :)
						doc = app.ActiveDocument;

						// GetTempFileName creates an empty temporary file, which Word overwrites
						// with the XPS output.
						string fileName = System.IO.Path.GetTempFileName();

						object fname = fileName;
						object fmt = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatXPS;
						//Make sure you pass Type.Missing to ALL the parameters
						doc.SaveAs2(ref fname,
								 ref fmt, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m);

						_xpsDocument = new XpsDocument(fileName, FileAccess.Read);
						docViewer.Document = _xpsDocument.GetFixedDocumentSequence();

						object SaveChanges = Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges;
						object OriginalFormat = System.Reflection.Missing.Value;
						object RouteDocument = System.Reflection.Missing.Value;
						app.Quit(ref SaveChanges, ref OriginalFormat, ref RouteDocument);

						DocDisplay.Children.Add(docViewer);
					}
					if (FileName.ToLower().EndsWith(".msg"))
					{
						Found = true;
						Microsoft.Office.Interop.Outlook.Application outlookApp = null;

						bool OutlookRunning = false;
						try
						{
							// Attaches to a running Outlook. When none is found, a new instance is
							// started and the flag set, so only an instance started here is quit
							// afterwards.
							outlookApp = Marshal.GetActiveObject("Outlook.Application") as Microsoft.Office.Interop.Outlook.Application;
						}
						catch { OutlookRunning = true;  outlookApp = new Microsoft.Office.Interop.Outlook.Application(); }

						Microsoft.Office.Interop.Outlook._MailItem email = outlookApp.Session.OpenSharedItem(FileName) as Microsoft.Office.Interop.Outlook._MailItem;
						string fileName = System.IO.Path.GetTempFileName();
						fileName += ".rtf";
						email.SaveAs(fileName, Microsoft.Office.Interop.Outlook.OlSaveAsType.olRTF);
								
						email.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olDiscard);
						if(OutlookRunning)
							outlookApp.Quit();
						// The saved RTF goes through this method again and is shown by the RTF
						// branch.
						return ShowDocument(fileName,"");
					}
					if (FileName.ToLower().EndsWith(".xls") || FileName.ToLower().EndsWith(".xlsx"))
					{
						Found = true;
						System.Windows.Controls.DocumentViewer docViewer = new System.Windows.Controls.DocumentViewer();
						Microsoft.Office.Interop.Excel.Application excel = new
							Microsoft.Office.Interop.Excel.Application();

						Microsoft.Office.Interop.Excel._Workbook workbook = (Microsoft.Office.Interop.Excel._Workbook)(excel.Workbooks.Open(FileName,
							Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
							Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
							Type.Missing, Type.Missing, Type.Missing, Type.Missing));
						// Excel writes to the temporary name with ".xps" appended.
						string fileName = System.IO.Path.GetTempFileName();
						fileName += ".xps";

						workbook.ExportAsFixedFormat(Microsoft.Office.Interop.Excel.XlFixedFormatType.xlTypeXPS, fileName,
							Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
							Type.Missing, Type.Missing);
						dynamic save_opts = System.Reflection.Missing.Value;
						_xpsDocument = new XpsDocument(fileName, FileAccess.Read);
						docViewer.Document = _xpsDocument.GetFixedDocumentSequence();
						workbook.Close(save_opts, System.Reflection.Missing.Value, Type.Missing);
						excel.Quit();
						DocDisplay.Children.Add(docViewer);
					}
				}
			} catch (Exception) {
				Found = false;
			}

			if (Found == false)
            {
                // SetDummyImage sets the logical size to 1 by 1. Restoring it keeps the info
                // popup's size and stops Window_Closing from treating the window as already reset.
                double savedWidth = _OrigWidth;
                double savedHeight = _OrigHeight;
                SetDummyImage();
                _OrigWidth = savedWidth;
                _OrigHeight = savedHeight;
				LoadErr.Text = TranslationManager.Instance.Translate("iv.FileNotFount").ToString();
				ImageInfo.Visibility = Visibility.Visible;
				Search.Visibility = Visibility.Visible;
			}
			return Found;
		}
		/// <summary>
		/// Enables controls from the current state. Callers above 1 count as having no list. A
		/// document view, or an image outside the list, disables rotation, the view buttons and
		/// Grid2. Assets and videos cannot be rotated, and the permission flags cap rating, delete
		/// and rotation.
		/// </summary>
		void UpdateButtons()
		{
			int nNumImg = _parent.actH.GetIntValue(SLRoutedEventCommands.GetThumbnailsCount, 0);
			int nImgIdx = _parent.actH.GetIntValue(SLRoutedEventCommands.GetImageIndex, _imageID);
			if (_nCallerID > 1)
			{
				nNumImg = 0;
				nImgIdx = -1;
			}

			if ((DocDisplay.Visibility == Visibility.Visible) 
				|| (_imageID < 0) || (nImgIdx < 0))
			{
				TurnLeft.IsEnabled = false;
				TurnRight.IsEnabled = false;
				processed.IsEnabled = false;
				split.IsEnabled = false;
				before.IsEnabled = false;
				Grid2.IsEnabled = false;
			}
			else
			{
				if(this._bIsAsset || this._bIsVideo)
                {
					TurnLeft.IsEnabled = false;
					TurnRight.IsEnabled = false;
				}
				else
				{
					TurnLeft.IsEnabled = _bFiltersAllowed;
					TurnRight.IsEnabled = _bFiltersAllowed;
				}
				processed.IsEnabled = true;
				split.IsEnabled = true;
				before.IsEnabled = true;
				Grid2.IsEnabled = true;
			}
			if ((_imageID > -1) && (nImgIdx > -1))
			{
				RatingControl.IsEnabled = _bDescriptorsAllowed;
				SlideShow.IsEnabled = true;
				Delete.IsEnabled = _bDeleteAllowed;
			}
			else
			{
				RatingControl.IsEnabled = false;
				SlideShow.IsEnabled = false;
				Delete.IsEnabled = false;
				// With images in the list but the current one not among them, all four navigation
				// buttons are enabled first. The checks below then turn Weiter and Zurueck off
				// again because the index is negative, leaving only the end buttons.
				if (nNumImg > 0)
				{
					Weiter.IsEnabled = true;
					WeiterEnde.IsEnabled = true;
					Zurueck.IsEnabled = true;
					ZurueckEnde.IsEnabled = true;
				}
			}
			if (nNumImg < 1)
			{
				Weiter.IsEnabled = false;
				WeiterEnde.IsEnabled = false;
				Zurueck.IsEnabled = false;
				ZurueckEnde.IsEnabled = false;
			}
			if (nImgIdx < 0)
			{
				Weiter.IsEnabled = false;
				Zurueck.IsEnabled = false;
			}
		}
        private void SearchImage(object sender, System.Windows.RoutedEventArgs e)
        {
            _parent.actH.Perform("SearchForImage", _imageID.ToString());
        }
		/// <summary>
		/// Lists every data format the drag offers in the debug text, on a shaded background.
		/// </summary>
		private void OnDragEnter_ShowPicture(object sender, System.Windows.DragEventArgs e)
		{
			string sd = "Formats:\n";
			foreach(string s in e.Data.GetFormats())
            {
				sd += "    " + s + "\n";
            }
			DebugTxt.Text = sd;
			DebugTxt.Background = new SolidColorBrush(Color.FromArgb(70, 0, 0, 0));
			
		}
		private void OnDragLeave_ShowPicture(object sender, System.Windows.DragEventArgs e)
		{
            if (e.Data.GetDataPresent("HmImagePreprocessing")) 
			{
				InDragging = true;
			}
		}

		/// <summary>
		/// Offers Copy only for the five custom data formats listed here; anything else is refused.
		/// </summary>
		private void OnDragOver_ShowPicture(object sender, System.Windows.DragEventArgs e)
		{
			e.Effects = System.Windows.DragDropEffects.None;
            if (e.Data.GetDataPresent("HmVariableAdjustDate")) 
			{
				e.Effects = System.Windows.DragDropEffects.Copy;
			}
			if (e.Data.GetDataPresent("HmTags"))
			{
				e.Effects = System.Windows.DragDropEffects.Copy;
			}
			if (e.Data.GetDataPresent("HmRating"))
			{
				e.Effects = System.Windows.DragDropEffects.Copy;
			}
			if (e.Data.GetDataPresent("HmVariableField"))
			{
				e.Effects = System.Windows.DragDropEffects.Copy;
			}
			if (e.Data.GetDataPresent("HmStudioLineAnimFilterParameter"))
			{
				e.Effects = System.Windows.DragDropEffects.Copy;
			}
			e.Handled = true;
		}
		/// <summary>
		/// The parent handles the drop and decides the resulting effect.
		/// </summary>
		private void OnDrop_ShowPicture(object sender, System.Windows.DragEventArgs e)
		{
			DnDInfo info = new DnDInfo(sender as IInputElement, DnDInfo.DnDRequest.Drop, e);
			SLCommandArgs infoArgs = new SLCommandArgs(SLRoutedEventCommands.DnD, info, null);
			_parent.actH.DoAction(infoArgs);
			e.Effects = info.Effects;
		}
		/// <summary>
		/// Reads one pixel through a 1 by 1 crop, taking the bytes as blue, green, red, which is
		/// the layout of 32-bit BGR formats. Any failure, such as a point outside the bitmap,
		/// returns white.
		/// </summary>
		public static Color GetPixelColor(BitmapSource source, int x, int y)
		{
			Color color = Colors.White;
			if (source != null)
			{
				try
				{
					var crop = new CroppedBitmap(source, new Int32Rect(x, y, 1, 1));
					var p = new byte[4];
					crop.CopyPixels(p, 4, 0);

					color = Color.FromRgb(p[2], p[1], p[0]);
				}
				catch (Exception) { }
			}
			return color;
		}

		private void OnImageMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
			Point p = e.GetPosition((IInputElement)sender);
			string sd = string.Format("x:{0},y:{1}", p.X, p.Y);
		}

		/// <summary>
		/// Sends "id,r,g,b" for the clicked pixel, for example "17,255,128,0", to the parent's
		/// ImageMouseDown action.
		/// </summary>
		private void OnImageMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			Point p = e.GetPosition((IInputElement)sender);
			System.Windows.Media.Color clr = GraphicsHelpers.WpfGetPixel(p.X, p.Y, (FrameworkElement)sender);
			GC.Collect();
			string foo = string.Format("{0},{1},{2},{3}", _imageID, clr.R, clr.G, clr.B);
			_parent.actH.Perform("ImageMouseDown", foo);
		}
		/// <summary>
		/// The getter always reports false. Turning the mode on remembers the active view and
		/// switches to before, so the picked colour comes from the unfiltered picture; turning it
		/// off restores the remembered view. With processed active nothing is recorded, so the
		/// previous value is restored, which is After at start.
		/// </summary>
		public bool ColorPickerMode
		{
			get
			{
				return false;
			}
			set
			{
				if (value)
				{
					if (split.IsChecked == true)
						SavedSplitter = WatIsVisible.Split;
					if (before.IsChecked == true)
						SavedSplitter = WatIsVisible.Before;
					Before_SetChecked();
				}
				else
				{
					switch (SavedSplitter)
					{
						case WatIsVisible.After:
							processed.IsChecked = true;
							Processed_SetChecked();
							break;
						case WatIsVisible.Split:
							split.IsChecked = true;
							Split_SetChecked();
							break;
						case WatIsVisible.Before:
							before.IsChecked = true;
							break;
					}
				}
			}
		}

		public void CalcRotationSize()
		{
			var cro = new Rect(0, 0, unbearbeitet.Width, unbearbeitet.Height);
		}

		/// <summary>
		/// Reshapes a normalized crop (0 to 1, with bottom below top) to a fixed aspect ratio
		/// around its centre. The longer side sets the size, nFac compares the wanted ratio with
		/// the destination aspect, and both sides are capped at 1. A ratio of 0 or less leaves the
		/// crop unchanged.
		/// </summary>
		private void AdjustCropValuesToAspectRatio(double dRatio, double nSourcePicWidth, double nSourcePicHeight,
					double nDestPicWidth, double nDestPicHeight, ref double pdLeft, ref double pdBottom,
					ref double pdRight, ref double pdTop, bool bAlwaysForceCorrect)
		{
			if (dRatio <= 0.0)
				return;

			double CurrMidX = 0.5f * (pdLeft + pdRight);
			double CurrMidY = 0.5f * (pdBottom + pdTop);

			double CropWidth = Math.Max(pdRight - pdLeft, 0.0);
			double CropHeight = Math.Max(pdTop - pdBottom, 0.0001);

			double fMaxSize = Math.Max(CropWidth, CropHeight);

			double nDestRatio = ((double)nDestPicWidth / (double)nDestPicHeight);

			double nFac = (dRatio / (double)nDestRatio);

			// Example: ratio 1.5 on a 1200 by 800 destination gives nFac 1. A crop from 0.2 to 0.6
			// wide and 0.3 to 0.5 high becomes 0.4 by 0.4 around (0.4, 0.4), so left 0.2, right
			// 0.6, bottom 0.2 and top 0.6.
			double NewWidth = 0;
			double NewHeight = 0;
			if (nFac < 1)
			{
				NewWidth = nFac * fMaxSize;
				NewHeight = fMaxSize;
			}
			else
			{
				NewWidth = fMaxSize;
				NewHeight = fMaxSize / nFac;
			}
			if (NewWidth > 1.0)
			{
				NewWidth = 1.0;
				NewHeight = (1.0 / nFac);
			}
			if (NewHeight > 1.0)
			{
				NewHeight = 1.0;
				NewWidth = nFac * NewHeight;
			}

			double NewHalfWidth = NewWidth / 2.0;
			double NewHalfHeight = NewHeight / 2.0;

			double newMiddleX = CurrMidX;
			double newMiddleY = CurrMidY;

			// Edges may fall outside 0 to 1 after centring; HandleParmeter clamps the pixel
			// rectangle.
			pdLeft = newMiddleX - NewHalfWidth;
			pdRight = newMiddleX + NewHalfWidth;
			pdBottom = newMiddleY - NewHalfHeight;
			pdTop = newMiddleY + NewHalfHeight;
		}

		/// <summary>
		/// Returns the part after '=' for a part such as "Angle=0.5". A part without '=' throws,
		/// and the parser's try swallows it.
		/// </summary>
		private String GetVal(string val)
		{
			return (val.Trim().Split('='))[1];
		}

		/// <summary>
		/// Normalizes two corners given in either order into a rectangle and truncates it to whole
		/// pixels.
		/// </summary>
		private Int32Rect ZoomRect(System.Windows.Point pt1, System.Windows.Point pt2)
		{
			double x, y, w, h;

			if (pt2.X < pt1.X) { x = pt2.X; w = pt1.X - pt2.X; }
			else { x = pt1.X; w = pt2.X - pt1.X; }

			if (pt2.Y < pt1.Y) { y = pt2.Y; h = pt1.Y - pt2.Y; }
			else { y = pt1.Y; h = pt2.Y - pt1.Y; }

			return new Int32Rect((int)x, (int)y, (int)w, (int)h);
		}
		/// <summary>
		/// Renders the element through a VisualBrush into a 96-dpi bitmap the size of rect, rounded
		/// to whole pixels.
		/// </summary>
		public BitmapSource RenderCropToImage(FrameworkElement element, Rect rect)
		{
			var imageWidth = rect.Width;
			var imageHeight = rect.Height;

			double dpiFac = ((double)1);
			RenderTargetBitmap bmp = new
				RenderTargetBitmap((int)System.Math.Round(imageWidth), (int)System.Math.Round(imageHeight),
					96 * dpiFac, 96 * dpiFac, PixelFormats.Default);

			DrawingVisual drawingVisual = new DrawingVisual();
			using (System.Windows.Media.DrawingContext drawingContext = drawingVisual.RenderOpen())
			{
				VisualBrush brush = new VisualBrush(element);
				drawingContext.DrawRectangle(brush, null, rect);
			}

			bmp.Render(drawingVisual);

			return bmp;
		}
		/// <summary>
		/// Rotates a bitmap about its centre and renders it into a 96-dpi bitmap sized to the
		/// rotated bounds, shifted so those bounds start at the origin. Example: 400 by 300 at 90
		/// degrees gives bounds of 300 by 400 starting at (50, -50), so the shift is (-50, 50).
		/// Callers pass 0 degrees to re-render a bitmap at 96 dpi.
		/// </summary>
		public BitmapSource GenerateRotImage(BitmapSource source, double dAngle)
		{
			System.Windows.Media.TransformGroup transgrp = new System.Windows.Media.TransformGroup();
			System.Windows.Rect rc0 = new System.Windows.Rect(0, 0, (double)source.PixelWidth, (double)source.PixelHeight);
			System.Windows.Point ptCenterRot = new System.Windows.Point((double)(source.PixelWidth / 2), (double)(source.PixelHeight/2));
			RotateTransform rolls = new System.Windows.Media.RotateTransform();
			rolls.CenterX = ptCenterRot.X;
			rolls.CenterY = ptCenterRot.Y;

			rolls.Angle = dAngle;

			Rect transdBounds = rolls.TransformBounds(rc0);

			var translate = new System.Windows.Media.TranslateTransform();
			translate.X = -1 * (ptCenterRot.X - transdBounds.Width / 2);
			translate.Y = -1 * (ptCenterRot.Y - transdBounds.Height / 2);
			
			transgrp.Children.Add(rolls);
			transgrp.Children.Add(translate);


			System.Windows.Media.DrawingGroup dwgrp = new System.Windows.Media.DrawingGroup();
			System.Windows.Media.RenderOptions.SetBitmapScalingMode(dwgrp, System.Windows.Media.BitmapScalingMode.HighQuality);
			dwgrp.Children.Add(new System.Windows.Media.ImageDrawing(source, rc0));
			dwgrp.Transform = transgrp;

			DrawingVisual dwv = new DrawingVisual();
			using (var dwc = dwv.RenderOpen())
			{
				dwc.DrawDrawing(dwgrp);
			}
			
			var sourceb = new System.Windows.Media.Imaging.RenderTargetBitmap(
				(int)transdBounds.Width,(int)transdBounds.Height,96,96, PixelFormats.Default);
			sourceb.Render(dwv);

			return sourceb;
		}

		/// <summary>
		/// Parses a filter string of the form "name&amp;&amp;key=value,..." and returns the decoded
		/// image with its rotation and crop applied; without "&amp;&amp;", the file is only
		/// decoded. Crop margins, angle and mirror flag are fields, so a key missing from the
		/// string keeps the value from the previous call.
		/// </summary>
		private BitmapSource HandleParmeter(string FilterString, string strFileName, System.Windows.Size sizeTarget)
		{
			bSetCropRect = false;
			if (FilterString.IndexOf("&&") > -1)
			{
				imgTransGrp = new TransformGroup();
				RotateTransform roll = new System.Windows.Media.RotateTransform(0);
				mirror = new System.Windows.Media.ScaleTransform();
				imgTransGrp.Children.Add(mirror);
				imgTransGrp.Children.Add(roll);
				imgRotTrans = new System.Windows.Media.TranslateTransform();
				roll.Angle = 0;
				string BildName = FilterString.Substring(0, FilterString.IndexOf("&&"));
				FilterString = FilterString.Substring(BildName.Length + 2);

				// FixRatioOn is tested before FixRatio because both start with "FixRatio". A bad
				// value only skips that one key.
				foreach (string t in FilterString.Split(new char[] { ',' }))
				{
					try
					{
						if (t.Trim().StartsWith("LeftMargin="))
							m_dCropLeft = Convert.ToDouble(GetVal(t), cult);
						if (t.Trim().StartsWith("TopMargin="))
							m_dCropTop = Convert.ToDouble(GetVal(t), cult);
						if (t.Trim().StartsWith("RightMargin="))
							m_dCropRight = Convert.ToDouble(GetVal(t), cult);
						if (t.Trim().StartsWith("BottomMargin="))
							m_dCropBottom = Convert.ToDouble(GetVal(t), cult);
						if (t.Trim().StartsWith("Landscape"))
							_LandScape = Convert.ToInt32(GetVal(t),cult);
						if (t.Trim().StartsWith("Angle"))
							m_dAngle = Convert.ToDouble(GetVal(t), cult);
						if (t.Trim().StartsWith("Mirrored"))
							m_nMirrored = Convert.ToInt32(GetVal(t), cult);
						if(t.Trim().StartsWith("FixRatioOn"))
						{
							if (Convert.ToInt32(GetVal(t), cult) == 1)
								FixedRatioOn = true;
							else
								FixedRatioOn = false;
						}
						else if (t.Trim().StartsWith("FixRatio"))
							_FixedRatio = Convert.ToDouble(GetVal(t), cult);
						
					}
					catch (Exception )
					{
					}
				}
				_FixedRatioOrig = _FixedRatio;

				// The angle is in radians. It is converted to degrees, negated when mirrored, and
				// turned into 360 minus that value. Example: 0.5π unmirrored gives 90, so 270,
				// which the decoder rotates itself without an extra render.
				if (m_dAngle >= 2 * Math.PI)
					m_dAngle -= 2 * Math.PI;
				double nr = 0.0;
				if(m_nMirrored == 0)
					nr = m_dAngle * 180.0 / Math.PI;
				else
					nr = -1.0 * m_dAngle * 180.0 / Math.PI;
				m_dAngleBasic = 360 - nr;
				nr = m_dAngleBasic;
				if (m_nMirrored == 1)
					mirror.ScaleX = -1.0;
				roll.Angle = nr;
				Rotation Rot = Rotation.Rotate0;
				int p = (int)Math.Round(nr);
				var NeedToRot = true;
				// Exact quarter turns, and 0 or 360, need no extra render. Any other angle, for
				// example 10 degrees giving 350, is rendered by GenerateRotImage.
				switch (p)
				{
					case 0:
					case 360:
						NeedToRot = false;
						break;
					case 90:
						Rot = Rotation.Rotate90;
						NeedToRot = false;
						break;
					case 180:
						Rot = Rotation.Rotate180;
						NeedToRot = false;
						break;
					case 270:
						Rot = Rotation.Rotate270;
						NeedToRot = false;
						break;
				}

				// LoadImage sets NeedToRot to true on the native-loader path, whose output is not
				// rotated by the decoder.
				BitmapSource uncutSrc = LoadImage(strFileName, Rot, ref NeedToRot, sizeTarget);
				if (uncutSrc == null)
					return uncutSrc;

				roll.CenterY = uncutSrc.PixelHeight / 2;
				roll.CenterX = uncutSrc.PixelWidth / 2;

				Rect rc2 = new System.Windows.Rect(0, 0, uncutSrc.PixelWidth, uncutSrc.PixelHeight);

				Rect transdBounds = rc2;
				// Rotated bounds are needed only when the picture will be rendered rotated;
				// otherwise the crop uses the loaded size.
				if (NeedToRot)
					transdBounds = roll.TransformBounds(rc2);
                if(FixedRatioOn)
				AdjustCropValuesToAspectRatio(_FixedRatio, transdBounds.Width, transdBounds.Height, transdBounds.Width, transdBounds.Height,
							  ref m_dCropLeft, ref m_dCropBottom, ref m_dCropRight, ref m_dCropTop, false);

				// The crop edges count from the bottom, so the pixel top is height minus height
				// times top. With height 1000, top 0.9 and bottom 0.1, the rectangle spans rows
				// 100 to 900.
				var newTop = Math.Max(transdBounds.Height - (transdBounds.Height * m_dCropTop), 0);
				var newRight = Math.Min(transdBounds.Width * m_dCropRight, transdBounds.Width);
				var newBottom = Math.Min(transdBounds.Height - (transdBounds.Height * m_dCropBottom), transdBounds.Height);
				var newLeft = Math.Max((transdBounds.Width * m_dCropLeft),0);

				// Splits the angle into a multiple of 90 and a remainder, rounding up past 45: 350
				// gives 270 plus 80, which becomes 360 with -10.
				var localAngle = m_dAngleBasic - (int)((int)m_dAngleBasic / 90) * 90;

				m_dAngleBasic = ((int)m_dAngleBasic / 90) * 90;
				if (localAngle > 45)
				{
					localAngle = (90 - localAngle) * -1;
					m_dAngleBasic += 90;
				}

				if(NeedToRot)
				{
					uncutSrc = GenerateRotImage(uncutSrc, nr);
				}
				// Cropping happens only when the margins differ from the full frame (0, 1, 1, 0);
				// the loaded size is then the cropped size.
				if (m_dCropLeft != 0.0 || m_dCropTop != 1.0 || m_dCropRight != 1.0 || m_dCropBottom != 0.0)
				{
					Int32Rect sizeRect = ZoomRect(new System.Windows.Point(newLeft, newTop),
											 new System.Windows.Point(newRight, newBottom) );
					var res = new System.Windows.Media.Imaging.CroppedBitmap(uncutSrc,
											   sizeRect);
					_ImgLoadedHeigth = res.PixelHeight;
					_ImgLoadedWidth = res.PixelWidth;
					return res;
				}
				_ImgLoadedHeigth = uncutSrc.PixelHeight;
				_ImgLoadedWidth = uncutSrc.PixelWidth;
				// A bitmap with a DPI other than 96 is re-rendered so that its pixel size and
				// display size agree.
				if(uncutSrc.DpiX != 96)
                {
					uncutSrc = GenerateRotImage(uncutSrc, 0);
				}
				return uncutSrc;
			}
			else
			{
				Rotation Rot = Rotation.Rotate0;
				var NeedToRot = false;
				BitmapSource tando = LoadImage(strFileName, Rot, ref NeedToRot, sizeTarget);

				if (tando != null)
				{
					_ImgLoadedHeigth = tando.PixelHeight;
					_ImgLoadedWidth = tando.PixelWidth;
					if (tando.DpiX != 96)
					{
						tando = GenerateRotImage(tando, 0);
					}
					return tando;
				}
			}
			return null;
		}
		private void SaveImg(BitmapSource img)
		{
			PngBitmapEncoder png = new PngBitmapEncoder();
			png.Frames.Add(BitmapFrame.Create(img));
			using (Stream s = File.Open("D:\\4 FaceBook\\Test\\test" + ID.ToString() + ".png", FileMode.Create))
			{
				png.Save(s);
				s.Close();
				ID++;
			}
		}
		/// <summary>
		/// An empty file name for the image already shown only updates the filter parameter.
		/// Otherwise the file, filter and parameter are stored for the next load.
		/// </summary>
		public void SetFilterParam(int nImageID, string strFileName, string FilterParam, string Filter)
		{
			if (strFileName == "" && _imageID == nImageID)
			{
				_strFilterParam = FilterParam;
				return;
			}
			_paramImageID = nImageID;
			_FilterString = Filter;
			_strFileName = strFileName;
			_strFilterParam = FilterParam;
		}
		double m_dAngle = 0;
		double m_dAngleBasic = 0;
		double m_dCropLeft = 0;
		double m_dCropTop = 0;
		double m_dCropRight = 0;
		double m_dCropBottom = 0;
		int m_nMirrored = 0;
		bool bSetCropRect = false;
		ScaleTransform mirror;
		/// <summary>
		/// Marks the crop as new and clears mirroring. mirror exists only after HandleParmeter has
		/// parsed a filter string containing "&amp;&amp;".
		/// </summary>
		void DoResetCrop()
		{
			_strFilterParam = "new";
			m_nMirrored = 0;
			mirror.ScaleX = 1;
			mirror.ScaleY = 1;
			Refresh();
		}
		public void Refresh()
		{
		}
		
		private void Log(string strLog)
		{
			if (Logging != null)
			{
				Logging(strLog, System.EventArgs.Empty);
			}
		}

		int ID = 0;
		System.Windows.Media.TranslateTransform imgRotTrans;
		System.Windows.Media.TransformGroup imgTransGrp;

		public System.Drawing.Bitmap theImage;
		double _width = 0, _height = 0;
		/// <summary>
		/// Decodes common raster formats with WPF at the requested size and rotation. Anything
		/// else, or a failed WPF decode, goes through the native loader; if its stream cannot be
		/// decoded, theImage is used after AskSL4Image is raised. Records the result size on
		/// content and returns null for an empty path or a missing file.
		/// </summary>
		private BitmapSource LoadImage(string strImgPath, Rotation Rot, ref bool bNeedToRot, System.Windows.Size DecodeSize)
		{
			bool bMicrotec = true;
			BitmapSource src = null;
			try
			{
				if (string.IsNullOrEmpty(strImgPath))
					return src;
				double nH = 0.0f;
				double nW = 0.0f;

				BitmapImage bmi = new BitmapImage();

				if (strImgPath.ToLower().EndsWith(".jpg")
					|| strImgPath.ToLower().EndsWith(".tif")
					|| strImgPath.ToLower().EndsWith(".png")
					|| strImgPath.ToLower().EndsWith(".gif")
					)
				{
					try
					{
						bmi.BeginInit();

						bmi.UriSource = new System.Uri(strImgPath, System.UriKind.Absolute);
						bmi.CacheOption = BitmapCacheOption.OnLoad;
						bmi.Rotation = Rot;
						// Setting both decode dimensions forces that exact size, so the aspect
						// ratio follows DecodeSize rather than the file.
						bmi.DecodePixelHeight = (int)Math.Round(DecodeSize.Height);
						bmi.DecodePixelWidth = (int)Math.Round(DecodeSize.Width);
						bmi.EndInit();
						bmi.Freeze();
						nH = bmi.PixelHeight;
						nW = bmi.PixelWidth;
						bMicrotec = false;
						src = bmi as BitmapSource;

					}
					catch (Exception ex)
					{
						string sd = ex.Message;
						Log(sd);
					}
				}
				if (bMicrotec)
				{
					IStream m = null;
					int SizeX = (int)Math.Round(DecodeSize.Width), SizeY = (int)Math.Round(DecodeSize.Height);
					// When the requested width is below the logical width, the native loader is
					// asked for 700 by 700 instead.
					if (SizeX < _OrigWidth)
					{
						SizeX = 700;
						SizeY = 700;
					}
					if (File.Exists(strImgPath))
					{
						try
						{
							SLImageLoader_LoadImage(strImgPath, out m, ref SizeX, ref SizeY);
						}
						catch (Exception)
						{
							SLImageLoader_LoadImageD(strImgPath, out m, ref SizeX, ref SizeY);
						}

						try
						{
							PngBitmapDecoder pbd = new PngBitmapDecoder(new StreamWrapper(m), BitmapCreateOptions.PreservePixelFormat,
								BitmapCacheOption.None);

							if (pbd.Frames != null && pbd.Frames.Count > 0)
							{
								// Compares the display height with the size the loader reported,
								// and scales to that size when they differ.
								if (SizeY != pbd.Frames[0].Height)
								{
									src = ResizeBitmap(pbd.Frames[0], SizeX, SizeY);
									nW = SizeX;
									nH = SizeY;
								}
								else
								{
									src = pbd.Frames[0];
									nH = pbd.Frames[0].Height;
									nW = pbd.Frames[0].Width;
								}
							}
							bNeedToRot = true;//Das Bild kommt nicht so aus MicroTek
						} catch (Exception)
                        {
							if (AskSL4Image != null)
							{
								AskSL4Image(_imageID, System.EventArgs.Empty); //CheckoutImage
							}
							using (var memory = new MemoryStream())
							{
								theImage.Save(memory, System.Drawing.Imaging.ImageFormat.Png);								
								var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
								bitmapImage.BeginInit();								
								bitmapImage.StreamSource = memory;
								bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
								bitmapImage.Rotation = Rot;
								bitmapImage.EndInit();
								bitmapImage.Freeze();
								src = bitmapImage;
								nH = src.PixelHeight;
								nW = src.PixelWidth;
							}
						}
					}
					else
					{
						src = null;
					}
				}
				// content takes the decoded size, or 0 by 0 when nothing was decoded.
				content.Height = nH;
				content.Width = nW;
				_width = nW;
				_height = nH;
				_lastImg = strImgPath;
				
				return src;
			}
			catch (Exception)
			{
				return src;
			}

		}

		static double UNITITIALIZED = 640000;

		/// <summary>
		/// Widens the thumb for the duration of the drag; onVert_DragCompleted sets it back to 9.
		/// </summary>
		private void onVertDragStart(object sender, DragStartedEventArgs e)
		{
			MiddleThumb.Width = 2000;
		}
		
	}

}
