/*
 * A WPF user control that lists the media center copies linked to one local image and syncs a
 * chosen copy back to the server. When the control loads, the handler makes sure a user token
 * exists through CheckLogin and fetches the image's media center data as JSON. It fills
 * MCItemsCollection, which is bound to the MCItems list, and raises AllItemsLoadet. A Sync button
 * starts DoSynch on a worker task guarded by _worker. DoSynch reads server variables through
 * CheckVariablesAndGetSLId, decides from render options and sizes whether to upload a newly
 * prepared file, sends the image XML back, and reports progress. OnSyncFinish then closes the
 * parent window once no listed item is still waiting for sync.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml;
using ADODB;
using System.Diagnostics;
using Newtonsoft.Json;


using TranslationByMarkupExtension;
using System.Windows.Threading;

namespace JaldaVo
{
    public partial class mediacentercaller : UserControl
    {
        /// <summary>
        /// Delegate types for Dispatcher.Invoke calls that move work onto the control's UI thread;
        /// each matches the signature of a handler below, such as OnSyncFinish, ProgressComplete,
        /// SetErrorTxt or SetLoadingInfoTxt.
        /// </summary>
        public delegate void OnSyncFinishCallback(long ID);
        public delegate void UpdateProgressCallback(int val);
        public delegate void SetErrorTextCallBack(string ErrText);
        public delegate void ComleteProgressCallback();
        public delegate void SetLoadingInfoTextCallBack(string InfoText);

        /// <summary>
        /// Semicolon-separated media center IDs. When the control loads, the incoming value is
        /// parsed into a list of old IDs and then replaced by the server's MCids string; an empty
        /// or null value leads to the "no sync files" text.
        /// </summary>
        public string Ids { get; set; }
        /// <summary>
        /// The window that OnSyncFinish destroys once every listed item has a sync time; when it is
        /// null, nothing is closed.
        /// </summary>
        public SLWindow parentWnd { get; set; }
        /// <summary>
        /// Local image ID, -1 until set; it is used when the media center ID variable is written
        /// back, when an ID is removed after a server-side deletion, and in CallSetVar strings for
        /// variables with no local value.
        /// </summary>
        public int SLImageID { get; set; }
        /// <summary>
        /// Passed to SLSync.GetMCIdsJson to request the media center data for this image.
        /// </summary>
        public string SLImageGUID { get; set; }
        /// <summary>
        /// The load handler fetches data only while this is empty, and then stores the JSON text
        /// here. The Parse overloads store their own input here.
        /// </summary>
        public string xmlString { get; set; }
        /// <summary>
        /// If this is set before the control loads, the first server request is skipped. The text
        /// is deserialized as a list of MCImg first, and as a single MCImg if that fails.
        /// </summary>
        public string jsonString { get; set; }

        /// <summary>
        /// Filled by CheckLogin from the stored sync user; if it is still empty when the control
        /// loads, a login is attempted before any request.
        /// </summary>
        public string sUserToken { get; set; }


        /// <summary>
        /// Bound as ItemsSource of the MCItems list in the constructor, so every loader below
        /// appends here. The load loop matches on MCImageID so that an item already present is not
        /// added twice.
        /// </summary>
        public ObservableList<MCItem> MCItemsCollection = new ObservableList<MCItem>();


        /// <summary>
        /// Raised by Maint_Click with the item's media center ID as a string in the sender
        /// argument, not the control itself.
        /// </summary>
        public event EventHandler CallGallery;

        /// <summary>
        /// Raised by CheckVariablesAndGetSLId with a sender string of the form
        /// ImageID=..;VarID=..;Cont="..". It is invoked directly, so a handler has to be attached
        /// before syncing an item whose server variable is newer.
        /// </summary>
        public event System.EventHandler CallSetVar;

        public event System.EventHandler GetXMP;

        public event System.EventHandler GetIMGFile;

        /// <summary>
        /// Raised at the end of the load handler on every path except the early return taken when
        /// fetching the JSON throws.
        /// </summary>
        public event EventHandler AllItemsLoadet;

        /// <summary>
        /// The running sync task. While it is non-null, Sync_Click starts nothing new and IsWorking
        /// reports true. ProgressComplete clears it, reached through CompleteProgressCall.
        /// </summary>
        private Task _worker;

        /// <summary>
        /// Sets empty or -1 defaults so that the load handler's IsNullOrEmpty checks behave
        /// predictably; xmlString and jsonString stay null, which those checks treat as empty.
        /// </summary>
        public mediacentercaller()
        {
            Ids = "";
            SLImageID = -1;
            SLImageGUID = "";
            sUserToken = "";
           
            this.InitializeComponent();
            // The binding is set before Loaded fires, so items added while loading appear in the
            // list at once.
            this.MCItems.ItemsSource = MCItemsCollection;
            Loaded += new System.Windows.RoutedEventHandler(Mediacentercaller_Loadet);

        }

        /// <summary>
        /// Static, so it is shared by every instance; the getter below fills it on first use.
        /// </summary>
        private static string _ConnectionStringImages = "";


        /// <summary>
        /// Static and set by the caller; CheckVariablesAndGetSLId opens an ADODB connection with it
        /// to look up variable IDs by name. It stays null until assigned.
        /// </summary>
        private static string _ConnectionStringVariables = null;
        public string ConnectionStringVariables
        {
            get
            {
                return _ConnectionStringVariables;
            }
            set
            {
                _ConnectionStringVariables = value;
            }
        }

        /// <summary>
        /// Static and set by the caller; CheckVariablesAndGetSLId opens it to read the ImgVars rows
        /// for the local image.
        /// </summary>
        private static string _ConnectionStringVars = null;
        public string ConnectionStringVars
        {
            get
            {
                return _ConnectionStringVars;
            }
            set
            {
                _ConnectionStringVars = value;
            }
        }


        /// <summary>
        /// Lazily asks SLAction for the "Img" connection string and caches it in the static field.
        /// An empty result is not cached as a success, so it is requested again on the next read.
        /// </summary>
        public string ConnectionStringImages
        {
            get
            {
                if (String.IsNullOrEmpty(_ConnectionStringImages))
                {
                    _ConnectionStringImages = SLAction.GetConnectionString("Img");
                }
                return _ConnectionStringImages;
            }
        }


        /// <summary>
        /// Number of items currently listed, including items added by Parse.
        /// </summary>
        public int GetItems()
        {
            return MCItemsCollection.Count;
        }

        /// <summary>
        /// Local image ID of the last successful DoSynch, -1 until one succeeds. The service URI
        /// next to it is cached after the first successful lookup.
        /// </summary>
        static long _s_nlastSynchedImage = -1;
        static Uri _uriTransferService = null;
        /// <summary>
        /// Downloads mc.ini from MCSync.ServiceBase and finds the section [MC_ONE_BETA] in beta
        /// builds or [MC_ONE] otherwise. Inside that section it reads the ServiceSync= line. For
        /// example, a section line "ServiceSync=X\r" gives Substring(12) "X\r", and Trim leaves
        /// "X". Any failure, a missing section or a missing key falls back to ServiceBase plus
        /// EmailService/FileTransfer.svc; that fallback is not cached, so the next call downloads
        /// the file again.
        /// </summary>
        public static System.Uri GetServiceURI()
        {
            if(_uriTransferService != null)
            {
                return _uriTransferService;
            }
            try
            {
                bool isBeta = MainView.VersionIsBeta();
                using (var client = new System.Net.WebClient())
                {
                    string mcini = new Uri(MCSync.ServiceBase, "mc.ini").ToString();
                    string contents = client.DownloadString(mcini);
                    var iniLines = contents.Split('\n');
                    for(int i = 0; i < iniLines.Length; i++)
                    {
                        // Headers are matched case-insensitively because the line is upper-cased.
                        // "[MC_ONE]" is not a prefix of "[MC_ONE_BETA]", because the eighth
                        // character differs, so each build picks only its own section.
                        if(iniLines[i].ToUpper().StartsWith(isBeta?"[MC_ONE_BETA]" : "[MC_ONE]")) 
                        {
                            i++;
                            while(i < iniLines.Length)
                            {
                                // The next header ends the section; the break after this loop
                                // stops the scan after the first matching section, even when it
                                // has no ServiceSync key.
                                if (iniLines[i].StartsWith("["))
                                {
                                    break;
                                }
                                // Unlike the header, the key is matched case-sensitively and must
                                // start at the first column.
                                if (iniLines[i].StartsWith("ServiceSync="))
                                {
                                    _uriTransferService = new Uri(iniLines[i].Substring(12).Trim(' ', '\r', '\t'));
                                    return _uriTransferService;
                                }
                                i++;
                            }
                            break;
                        }
                    }
                }
            }
            catch 
            { }
            
            return new Uri(MCSync.ServiceBase, "EmailService/FileTransfer.svc");
        }

        /// <summary>
        /// Forwards the text to the host application's WriteToLog callback.
        /// </summary>
        private void WriteLog(string l)
        {
            StudioLineCallbacks.CallFunc("WriteToLog", l);
        }

        /// <summary>
        /// Runs when the control is loaded and builds the list. It fetches the JSON, keeps the
        /// previously stored IDs, reads the server's ID string and items, writes the ID variable
        /// back when the list changed, shows the matching status text, and finally raises
        /// AllItemsLoadet.
        /// </summary>
        public async void Mediacentercaller_Loadet(object sender, System.Windows.RoutedEventArgs e)
        {
            LoadingInfo.Text = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc_Connecting").ToString();

            bool bUseLocalHost = false;


            if (String.IsNullOrEmpty(sUserToken))
            {
                await CheckLogin();
            }
          


            if (String.IsNullOrEmpty(xmlString))
            {
                try
                {
                    if(String.IsNullOrEmpty(jsonString))
                        jsonString = await SLSync.GetMCIdsJson(sUserToken, SLImageGUID, true); 

                    // An "Error:" reply or an empty reply triggers one re-login and one retry. A
                    // null reply throws in StartsWith, which ends in the catch below: the handler
                    // logs and returns without raising AllItemsLoadet.
                    if (jsonString.StartsWith("Error:") || String.IsNullOrEmpty(jsonString))
                    {
                        await CheckLogin();
                        jsonString = await SLSync.GetMCIdsJson(sUserToken, SLImageGUID, true);
                    }
                }
                catch (Exception ex)
                {
                    TraceLog.Trace2Log(string.Format("mediacentercaller - Error in calling GetMCIds: {0}", ex.Message));
                    return;
                }
                // Stores the JSON here so that the emptiness check below and later loads see data
                // already fetched.
                xmlString = jsonString;
            }

            if (String.IsNullOrEmpty(xmlString))
            {
                await CheckLogin();
            }
            // Old IDs are parsed from the incoming Ids: "12;34;" trims to "12;34" and splits into
            // 12 and 34. Non-numeric parts are skipped, and an empty Ids gives an empty list.
            var items = Ids.Trim(';').Split(';');

            var lstOldMCIDs = new List<long>();
            foreach (var item in items)
            {
                
                long ib = -1;
                if( long.TryParse(item, out ib) )
                {
                    lstOldMCIDs.Add(ib);
                }
            }
            
            // Ids is reset so that it ends up holding only what the server returned.
            Ids = "";
            LoadingInfo.Text = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc_SearchMCFiles").ToString();

            SLSync.MCImg imgData = null;
            try
            {
                // The server may send a JSON array or a single object. The array form is tried
                // first and its first entry is used. If both forms fail, Ids becomes null and only
                // the "no sync files" text is shown.
                imgData = JsonConvert.DeserializeObject<List<SLSync.MCImg>>(this.jsonString).FirstOrDefault();
                if (imgData != null)
                {
                    Ids = imgData.MCids;
                }
            }
            catch (Exception exList)
            {
                try
                {
                    imgData = JsonConvert.DeserializeObject<SLSync.MCImg>(this.jsonString);
                    if (imgData != null)
                    {
                        Ids = imgData.MCids;
                    }
                }
                catch(Exception exIMG)
                {
                    WriteLog("Error in Sync: " + exIMG.Message);
                    Ids = null;
                }
            }
            if (!string.IsNullOrEmpty(Ids))
            {
                bool bIsMCDeleted = false;
                bool bUpdateSLMCVar = false;
                bool bIsForOtherMCUser = false;
                foreach (var elem in imgData.Items)
                {
                    bIsMCDeleted = false;
                    // Items whose MCImageID is already listed are not added again when the handler
                    // runs a second time.
                    var mc = MCItemsCollection.FirstOrDefault(q => q.MCImageID == elem.MCId);
                    if (mc == null)
                    { // not found, call url to get file infos
                        if (await AddImgElem(elem))
                        {
                            if (bIsMCDeleted)
                            {
                                long lMCID = -1;
                                if (elem.MCId > 0)
                                {
                                    var index = lstOldMCIDs.IndexOf(lMCID);
                                    if (index > -1)
                                    {
                                        lstOldMCIDs.RemoveAt(index);
                                        bUpdateSLMCVar = true;
                                    }
                                }
                            }
                        }
                    }
                }

                // Rebuilds the ID string from the remaining old IDs, for example [12, 34] gives
                // "12;34;" and then "12;34", and stores it as the image's media center ID
                // variable. An empty result also asks the host to refresh the image info.
                if (bUpdateSLMCVar)
                {
                    string sIDS = "";
                    for (int i = 0; i < lstOldMCIDs.Count(); i++)
                    {
                        sIDS += string.Format("{0};", lstOldMCIDs[i]);
                    }
                    sIDS = sIDS.TrimEnd(';');
                    SLSetImageVars slsetImageVars = new SLSetImageVars(SLSetImageVars.SLSetImageVarsRequest.IMAGEINFO_MCID, SLImageID, sIDS);
                    if (sIDS.Length == 0)
                    {
                        slsetImageVars.m_bRefreshImageInfo = true;
                    }
                    SLCommandArgs slargs = new SLCommandArgs(SLRoutedEventCommands.SetImageVars, slsetImageVars) as SLCommandArgs;
                    SLAction slaction = new SLAction();
                    // bUseLocalHost is a local set to false, so the action is dispatched.
                    if (!bUseLocalHost)
                    {
                        slaction.DoAction(slargs);
                    }
                }
                // The loading text is hidden only when at least one item is listed; otherwise it
                // is replaced by a message chosen by bIsForOtherMCUser.
                if (MCItemsCollection.Count > 0)
                {
                    LoadingInfo.Visibility = Visibility.Collapsed;
                }
                else
                {
                    if (bIsForOtherMCUser)
                    {
                        LoadingInfo.Text = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc_NoSyncFilesForMCUser").ToString();
                    }
                    else
                    {
                        LoadingInfo.Text = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc_NoSyncFiles").ToString();
                    }
                }
            }
            else
            {
                LoadingInfo.Text = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc_NoSyncFiles").ToString();
            }
            if (AllItemsLoadet != null)
            {
                AllItemsLoadet(this, EventArgs.Empty);
            }

        }

        public void ClearItems()
        {
            MCItemsCollection.Clear();
        } 

        /// <summary>
        /// Loads items from a JSON text holding a single MCImg object, not a list. Every item is
        /// appended without the duplicate check used while loading; ty equal to 1 marks a video.
        /// Returns the number of items in the data, which is also the number added.
        /// </summary>
        public int Parse (long ImageID, string Item)
        {
            jsonString = Item;
            var imgData = JsonConvert.DeserializeObject<SLSync.MCImg>(Item);
            foreach( var item in imgData.Items )
            {
                MCItem temp = new MCItem { Title = item.F, Url = item.URL, MCImageID = item.MCId, MCUserID = -1, IsVideoFile = (item.ty == 1), MCSizeX = item.sx, MCSizeY = item.sy, RenderOptions = item.ro };
                MCItemsCollection.Add(temp);
                SetSyncItemToolTip(temp);
            }
            return imgData.Items.Count();
        }

        /// <summary>
        /// Each child node carries an Elements attribute of the form
        /// Title;Url;MCID;UserID;Video[;SizeX;SizeY;RenderOptions], for example
        /// "Pic;u;42;7;0;1600;1200;Rm". Entries starting with "Error:" are skipped. A missing
        /// attribute, fewer than five parts or non-numeric IDs throw to the caller.
        /// </summary>
        public void Parse (long ImageID, System.Xml.XmlNode Item)
        {

            xmlString = Item.InnerXml;
            foreach (System.Xml.XmlNode file in Item.ChildNodes)
            {
                string[] urlPart;
                string elem = file.Attributes["Elements"].Value;
				bool bAdded = false;
                if (!elem.StartsWith("Error:"))
                {
                    urlPart = elem.Split(';');
                    // The item is built and added inside a synchronous dispatcher call, so this
                    // overload can be called from a worker thread and returns only after the bound
                    // collection has changed.
                    this.Dispatcher.Invoke((Action<ListBox>)((ListBox ct) =>
                    {
                        MCItem temp = new MCItem { Title = urlPart[0], Url = urlPart[1], MCImageID = Convert.ToInt64(urlPart[2]), MCUserID = Convert.ToInt64(urlPart[3]), IsVideoFile = ((String)urlPart[4] == "1") };
                        this.MCItemsCollection.Add(temp);
                        // Size and render options are read only when there are at least eight
                        // parts; with five to seven parts the item keeps its default sizes.
                        if (urlPart.Length > 7)
                        {
                            temp.MCSizeX = Convert.ToInt64(urlPart[5]);
                            temp.MCSizeY = Convert.ToInt64(urlPart[6]);
                            temp.RenderOptions = urlPart[7];
                        }
                        SetSyncItemToolTip(temp);
                        bAdded = true;
                        
                    }), new object[] { this.MCItems });
                }
            }
        }

        /// <summary>
        /// Same field layout as the XmlNode overload, but it walks Descendants, so every nested
        /// element at any depth must carry an Elements attribute. It adds items directly, without
        /// the dispatcher call the XmlNode overload uses.
        /// </summary>
        public void Parse(long ImageID, System.Xml.Linq.XElement Item)
        {
            xmlString = Item.ToString();
            foreach (var file in Item.Descendants())
            {
                string[] urlPart;
                // Get elem
                string elem = file.Attribute("Elements").Value.ToString();
                if (!elem.StartsWith("Error:"))
                {
                    urlPart = elem.Split(';');
                    MCItem temp = new MCItem { Title = urlPart[0], Url = urlPart[1], MCImageID = Convert.ToInt64(urlPart[2]), MCUserID = Convert.ToInt64(urlPart[3]), IsVideoFile = ((String)urlPart[4] == "1") };
                    this.MCItemsCollection.Add(temp);
                    if (urlPart.Length > 7)
                    {
                        temp.MCSizeX = Convert.ToInt64(urlPart[5]);
                        temp.MCSizeY = Convert.ToInt64(urlPart[6]);
                        temp.RenderOptions = urlPart[7];
                    }
                    SetSyncItemToolTip(temp);
                }
            }
        }

        /// <summary>
        /// Maps one deserialized server item onto an MCItem, adds it and sets its tooltip. It
        /// contains no await, so it completes synchronously and returns true.
        /// </summary>
        private async Task<bool> AddImgElem(SLSync.MCImgItem elem)
        {
            MCItem temp = new MCItem { Title = elem.F, Url = elem.URL, MCImageID = elem.MCId, MCUserID = -1, IsVideoFile = (elem.ty == 1), MCSizeX = elem.sx, MCSizeY = elem.sy, RenderOptions = elem.ro };
            this.MCItemsCollection.Add(temp);
            SetSyncItemToolTip(temp);

            return true;
        }

        /// <summary>
        /// Asks the transfer service for one item's description by numeric ID and adds it in the
        /// same Elements layout used by Parse. It returns 0 when the item was added or when no
        /// client could be created, 2 when the reply is "Error: deleted" (its second
        /// space-separated token is "deleted"), and 1 for any other error or exception.
        /// </summary>
        private async Task<int> AddElem(string elem)
        {
            string[] urlPart;
            bool bAdded = false;
            bool bIsDeleted = false;
			
            EmailTransfer.FileTransferClient clientFT;
            try
            {
                // Without a configured address, an HTTPS binding to GetServiceURI is used;
                // otherwise a plain HTTP binding to MCSync's address is used. Both allow replies
                // up to Int32.MaxValue bytes.
                if (MCSync.GetAdress() == null)
                {
                    var aH = new System.ServiceModel.EndpointAddress(GetServiceURI());
                    clientFT = new EmailTransfer.FileTransferClient(new System.ServiceModel.BasicHttpsBinding { MaxReceivedMessageSize = 2147483647 }, aH);
                }
                else
                {
                    clientFT = new EmailTransfer.FileTransferClient(
                    new System.ServiceModel.BasicHttpBinding { MaxReceivedMessageSize = 2147483647 }, new System.ServiceModel.EndpointAddress(MCSync.GetAdress()));

                }
            }
            catch (Exception ex)
            {
                TraceLog.Trace2Log(string.Format("Mediacentercaller_Loadet: Error getting FileTransferClient: {0}", ex.Message));
                return 0;
            }

            try
            {
                clientFT.Open();

                string URL;
                // A non-numeric elem throws here; the catch below turns that into a return of 1.
                long ID = Convert.ToInt64(elem);

                URL = await clientFT.GetMCImageURLAsync(ID);
                if (!URL.StartsWith("Error:"))
                {
                    urlPart = URL.Split(';');
                    MCItem temp = new MCItem { Title = urlPart[0], Url = urlPart[1], MCImageID = Convert.ToInt64(urlPart[2]), MCUserID = Convert.ToInt64(urlPart[3]), IsVideoFile = ((String)urlPart[4] == "1") };
                    this.MCItemsCollection.Add(temp);
                    if (urlPart.Length > 7)
                    {
                        temp.MCSizeX = Convert.ToInt64(urlPart[5]);
                        temp.MCSizeY = Convert.ToInt64(urlPart[6]);
                        temp.RenderOptions = urlPart[7];
                    }
                    SetSyncItemToolTip(temp);
                    bAdded = true;
                }
                else
                {
                    var lstParts = URL.Split(' ');
                    if (lstParts.Length > 1)
                    {
                        if (lstParts[1] == "deleted")
                        {
                            bIsDeleted = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string sErrMessage = ex.Message;
                TraceLog.Trace2Log(string.Format("mediacentercaller AddItem failed: {0}", ex.Message));
                bAdded = false; ;
            }
            finally
            {
                // A faulted WCF channel throws on Close, so it has to be aborted instead.
                if (clientFT.State == System.ServiceModel.CommunicationState.Faulted)
                    clientFT.Abort();
                else
                    clientFT.Close();
            }


            // Deletion is checked first, so a deleted reply yields 2 even though bAdded is false.
            if (bIsDeleted )
                return 2;
			if (bAdded)
                 return 0;

            return 1;
		
        }


        private void MCItems_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
         
        }

        /// <summary>
        /// Opens the URL of every selected item that has one, so a multi-selection opens several
        /// pages.
        /// </summary>
        private void MCItems_DblClick(object sender, MouseButtonEventArgs e)
        {
            foreach (var item in MCItems.SelectedItems)
            {
                if (!String.IsNullOrEmpty((item as MCItem).Url))
                {
                    OpenWebUrl((item as MCItem).Url);

                }
            }
        }

        /// <summary>
        /// Only absolute http or https URLs are passed to the shell; relative, malformed or
        /// other-scheme values are ignored without error.
        /// </summary>
        private static void OpenWebUrl(string url)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(uri.AbsoluteUri);
            }
        }

        /// <summary>
        /// The button's DataContext is the MCItem of its list row, set by the item template
        /// binding.
        /// </summary>
        private void Site_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Button btSite = sender as Button;
            MCItem item = btSite.DataContext as MCItem;
            OpenWebUrl(item.Url);
        }
        /// <summary>
        /// Raises CallGallery with the row item's media center ID as text in the sender argument.
        /// </summary>
        private void Maint_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Button btSite = sender as Button;
            MCItem item = btSite.DataContext as MCItem;
            if (CallGallery != null)
            {
                CallGallery(item.MCImageID.ToString(), EventArgs.Empty);
            }
        }
		
		/// <summary>
		/// Builds the tooltip from the translated base text. For items with an ID above 0 it adds
		/// the ID, then either a size line for non-video items with both sizes positive or "Video
		/// File" for videos. It then adds a render option line: any value starting with 'O' gives
		/// originals, and exactly "Rs", "Rm" or "Ro" give small, medium or original size. Other
		/// values, and values shorter than two characters, add nothing. Any exception is swallowed
		/// and leaves the previous tooltip in place.
		/// </summary>
		public static void SetSyncItemToolTip(MCItem item)
		{
            try
            {
                if (item != null)
                {
                    string txt = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.SyncronizeImage").ToString();
                    if (item.MCImageID > 0)
                    {
                        txt += string.Format("\nMediaCenter ID: {0}", item.MCImageID);
                        if (item.MCSizeX > 0 && item.MCSizeY > 0 && !item.IsVideoFile)
                        {
                            string sPart = "";
                            var tx = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc_MediaCenterImageSize").ToString();
                            // The translated text serves as the format string, with MCSizeX and
                            // MCSizeY filling its {0} and {1} placeholders.
                            sPart = string.Format("\n" + tx, item.MCSizeX, item.MCSizeY);
                            txt += sPart;
                        }
                        else if (item.IsVideoFile)
                        {
                            txt += "\nVideo File";
                        }

                        if (item.RenderOptions != null && item.RenderOptions.Length > 1)
                        {
                            string sPart = "";
                            if (item.RenderOptions[0] == 'O')
                            {
                                sPart = "\n" + TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc_TransferOriginals").ToString();
                            }

                            else if (item.RenderOptions == "Rs")
                            {
                                sPart = "\n" + TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc_TransferSmall").ToString();
                            }
                            else if (item.RenderOptions == "Rm")
                            {
                                sPart = "\n" + TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc_TransferMedium").ToString();

                            }
                            else if (item.RenderOptions == "Ro")
                            {
                                sPart = "\n" + TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc_TransferOrigSize").ToString();
                            }
                            txt += sPart;
                        }
                    }
                    item.ToolTipText = txt;
			    }
			}
			catch(Exception)
            { }
		}

        /// <summary>
        /// Result of CheckVariablesAndGetSLId: the local image ID or -1, the updated item, and
        /// error text, which the server's Error attribute can replace.
        /// </summary>
        public class CheckVarsRet
        {
            public long lImageID { get; set; }
            public MCItem mcItem { get; set; }

            public string strErrInfo { get; set; }
        };

        /// <summary>
        /// Runs SQL text with a single "?" placeholder bound to value as a wide-string input
        /// parameter. The size is at least 1 so that an empty value is still a valid parameter. The
        /// caller owns and must close the returned recordset.
        /// </summary>
        private static Recordset ExecuteQuery(Connection conn, string sql, string value)
        {
            ADODB.Command cmd = new ADODB.CommandClass();
            cmd.ActiveConnection = conn;
            cmd.CommandText = sql;
            cmd.CommandType = CommandTypeEnum.adCmdText;
            cmd.Parameters.Append(cmd.CreateParameter("p1", DataTypeEnum.adVarWChar, ParameterDirectionEnum.adParamInput, Math.Max(1, value.Length), value));
            object recordsAffected;
            object parameters = Type.Missing;
            return cmd.Execute(out recordsAffected, ref parameters, -1);
        }

        /// <summary>
        /// Opens the three databases and parses the server XML. It copies ImgRec's sync data onto
        /// item, finds the local image by SLGUID, then compares each server variable with its local
        /// value and raises CallSetVar where the server copy is newer. It returns null on XML or
        /// processing errors, and a result with lImageID -1 when ImgRec is missing; every return
        /// path closes all three connections. It contains no await and completes synchronously.
        /// </summary>
        private async Task<CheckVarsRet> CheckVariablesAndGetSLId(string xml, MCItem item, string sErrInfo)
        {

            string SLGUID;
            object val;
            // With XmlResolver set to null, no external resources are fetched while the server
            // text is loaded.
            XmlDocument doc = new XmlDocument { XmlResolver = null };
            int VarID = -1;

            Connection vConn = new ConnectionClass() as Connection;
            vConn.Open(ConnectionStringVariables, "", "", -1);
            Connection cvConn = new ConnectionClass() as Connection;
            cvConn.Open(ConnectionStringVars, "", "", -1);
            Connection iConn = new ConnectionClass() as Connection;
            iConn.Open(ConnectionStringImages, "", "", -1);
            try
            {
                doc.LoadXml(xml);
            }
            catch (Exception ex)
            {
                TraceLog.Trace2Log("Sync MC: Exception on parsing Data from Server for Sync, datas are:\n" + xml + "\nError: " + ex.Message);
                vConn.Close();
                cvConn.Close();
                iConn.Close();
                return null;
            }
            XmlNode ImgRec = null;
            try
            {
                ImgRec = doc.DocumentElement.SelectSingleNode("ImgRec");
            }
            catch (Exception ex)
            {
                TraceLog.Trace2Log("Sync MC: Exception on parsing Data from Server for Sync - Node ImgRec not found. Datas are:\n" + xml + "Error: " + ex.Message);
                vConn.Close();
                cvConn.Close();
                iConn.Close();
                return null;
            }
            // Created before the ImgRec check so that the missing-node path can return the root's
            // Error attribute, which DoSynch checks for "deleted".
            CheckVarsRet ret = new CheckVarsRet { lImageID = -1, mcItem = item, strErrInfo = sErrInfo };
            if (ImgRec == null)
            {
                TraceLog.Trace2Log("Sync MC: Did not obtain info from Server for Sync - Node ImgRec not found. Datas are:\n" + xml);
                try
                {
                    string sErr = doc.DocumentElement.GetAttribute("Error");
                    if (!string.IsNullOrEmpty(sErr))
                    {
                        ret.strErrInfo = sErr;
                    }
                }
                catch (Exception)
                { }
                vConn.Close();
                cvConn.Close();
                iConn.Close();
                return ret;
            }

            try
            {

                // Each of these attributes is required; a missing one throws a
                // NullReferenceException, and the outer catch returns null.
                string MCID = ImgRec.Attributes["MCID"].Value;
                SLGUID = ImgRec.Attributes["SLGUID"].Value;
                item.RenderOptions = ImgRec.Attributes["RenderOptions"].Value;
                // An empty render option defaults to "Rm", which DoSynch treats as the medium size
                // of 1600.
                if (item.RenderOptions == "")
                {
                    item.RenderOptions = "Rm";
                }
                var sTimeZone = ImgRec.Attributes["TimeZone"].Value;
                TimeZoneInfo timeZoneInfo_Local = TimeZoneInfo.Local;
                // LastSync is parsed with en-US rules, treated as UTC and converted to local time.
                // It is compared with the local Modified date in DoSynch.
                item.lastSync = DateTime.Parse(ImgRec.Attributes["LastSync"].Value, new CultureInfo("en-US"));
                item.lastSync = TimeZoneInfo.ConvertTimeFromUtc(item.lastSync, timeZoneInfo_Local);
                item.MCSizeX = Convert.ToInt32(ImgRec.Attributes["SizeX"].Value);
                item.MCSizeY = Convert.ToInt32(ImgRec.Attributes["SizeY"].Value);
                item.MCFileSize = Convert.ToUInt64(ImgRec.Attributes["FileSize"].Value);

                // Looks up the local image by the GUID the server sent. MoveFirst on an empty
                // result throws, which ends in the outer catch and a null return.
                ADODB.Recordset rs = ExecuteQuery(iConn, "SELECT [$id$],XCrop,YCrop,FileSize,Modified,FilterUpdated from Img WHERE GUID=?", SLGUID);
                rs.MoveFirst();
                ret.lImageID = Convert.ToInt64(rs.Fields[0].Value);
                item.SLimgId = ret.lImageID;
                // The stored date text is taken to begin with a four-digit year and a two-digit
                // month; the separators at index 4 and 7 become '/' before an en-US parse. A
                // shorter text throws.
                var ModDate = new StringBuilder(rs.Fields["Modified"].Value as string);
                ModDate[4] = '/';
                ModDate[7] = '/';
                item.SLLastModified = DateTime.Parse(ModDate.ToString(), new CultureInfo("en-US"));
                // FilterUpdated is optional; any failure leaves SLLastFilterUpdate as it was.
                try
                {
                    ModDate = new StringBuilder(rs.Fields["FilterUpdated"].Value as string);
                    ModDate[4] = '/';
                    ModDate[7] = '/';
                    item.SLLastFilterUpdate = DateTime.Parse(ModDate.ToString(), new CultureInfo("en-US"));
                }
                catch(Exception ex)
                { }
                item.SLSizeX = Convert.ToInt64(rs.Fields["XCrop"].Value);
                item.SLSizeY = Convert.ToInt64(rs.Fields["YCrop"].Value);
                item.SLFileSize = Convert.ToInt64(rs.Fields["FileSize"].Value);
                rs.Close();
                // A missing Variables node throws in the loop and leads to a null return, after
                // the item's size and date fields have already been set.
                XmlNode Variables = doc.DocumentElement.SelectSingleNode(@"ImgRec/Variables");

                // For each server variable, the VarID is looked up by name, then the local value
                // for this image is read. A differing local value is replaced through CallSetVar
                // only when the server's Modified date is later than the local one. A variable
                // with no local row is sent when the server gives a date.
                for (int i = 0; i < Variables.ChildNodes.Count; i++)
                {
                    XmlNode var = Variables.ChildNodes[i];
                    string Name = var.Attributes["Name"].Value;
                    string ModDates = null;
                    if (var.Attributes["Modified"] != null)
                    {
                        ModDates = var.Attributes["Modified"].Value;
                    }
                    string Text_ = var.Attributes["Text"].Value;
                    bool bGotVarID = true;
                    try
                    {
                        // An unknown name makes MoveFirst throw, and the variable is skipped.
                        // Convert.ToInt16 also throws for IDs outside the Int16 range, with the
                        // same result.
                        rs = ExecuteQuery(vConn, "SELECT VarID  from Variables WHERE Name=?", Name);
                        rs.MoveFirst();
                        if (!rs.EOF)
                        {
                            VarID = Convert.ToInt16(rs.Fields[0].Value);
                        }
                        rs.Close();
                    }
                    catch (Exception ex)
                    {
                        bGotVarID = false;
                    }
                    if (bGotVarID)
                    {
                        try
                        {
                            // VarID and the image ID are numeric, so they are formatted straight
                            // into the SQL text.
                            ADODB.Recordset rsV = cvConn.Execute(string.Format("SELECT Cont,Modified from ImgVars where VarID={0} AND ImageId={1}", VarID, item.SLimgId), out val, -1);
                            // MoveFirst on an empty result throws. The trace is written only when
                            // the recordset is not at EOF or BOF, and rsV set to null routes a
                            // missing row to the else branch below.
                            try
                            {
                                rsV.MoveFirst();
                            }
                            catch (Exception ex)
                            {
                                bool bprint = true;
                                if (rsV != null)
                                {
                                    if (rsV.EOF || rsV.BOF)
                                        bprint = false;
                                }
                                if (bprint)
                                {
                                    TraceLog.Trace2Log(string.Format("Error in walking throught Variables VarsID:{0}, ImageID:{1}", VarID, item.SLimgId));
                                }
                                rsV = null;
                            }
                            if (rsV != null && !(rsV.EOF))
                            {
                                if (String.Compare(Text_, (string)rsV.Fields[0].Value) != 0 && !String.IsNullOrEmpty(ModDates))
                                {
                                    DateTime dt = DateTime.Parse(ModDates, new CultureInfo("en-US"));
                                    var MDate = new StringBuilder(rsV.Fields[1].Value as string);
                                    MDate[4] = '/';
                                    MDate[7] = '/';
                                    DateTime dt1 = DateTime.Parse(MDate.ToString(), new CultureInfo("en-US"));
                                    // For example, if the local Modified text is older than the
                                    // server's Modified, the server text wins and is sent with the
                                    // local image ID.
                                    if (dt1 < dt)
                                    {
                                        string fromMC = string.Format("ImageID={0};VarID={1};Cont=\"{2}\"", item.SLimgId, VarID, Text_);
                                        CallSetVar(fromMC, EventArgs.Empty);
                                    }
                                }
                            }
                            else if (!String.IsNullOrEmpty(ModDates))
                            {
                                // This branch uses the control's SLImageID rather than the ID
                                // found by GUID.
                                string fromMC = string.Format("ImageID={0};VarID={1};Cont=\"{2}\"", SLImageID, VarID, Text_);
                                CallSetVar(fromMC, EventArgs.Empty);
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }  // all nodes



            }
            catch (Exception ex)
            {
                TraceLog.Trace2Log("MC Sync: Error in parsing nodes for synch: " + ex.Message + ex.StackTrace);
                vConn.Close();
                cvConn.Close();
                iConn.Close();
                return null; ;
            }

            vConn.Close();
            cvConn.Close();
            iConn.Close();
            return ret;


        }
		
        /// <summary>
        /// Synchronously runs ProgressComplete on the UI thread, which clears _worker so another
        /// sync can start.
        /// </summary>
        public void CompleteProgressCall()
        {
			
			this.Dispatcher.Invoke(new ComleteProgressCallback(ProgressComplete));
        }

        /// <summary>
        /// Progress is set on the item itself and shown through its binding; DoSynch moves it
        /// through 1, 30, 80, then 90 or 50, then 100.
        /// </summary>
        public static void UpdateProgressCall(MCItem item, int val)
        {
            item.ProgressVal = val;
            
        }

        /// <summary>
        /// Marshals the error display onto the UI thread and blocks until it is shown.
        /// </summary>
        public void Call_SetErrorText(string Error)
        {
            this.Dispatcher.Invoke(new SetErrorTextCallBack(SetErrorTxt), new object[] { Error });

        }

        /// <summary>
        /// Marshals the status text onto the UI thread and makes the text visible again.
        /// </summary>
        public void Call_SetLoadingInfo(string sInfo)
        {
            this.Dispatcher.Invoke(new SetLoadingInfoTextCallBack(SetLoadingInfoTxt), new object[] { sInfo });

        }

        /// <summary>
        /// Runs its check on the UI thread. An item whose lastSync year is 1, the default DateTime,
        /// has not been filled from the server and keeps the window open. Otherwise parentWnd, when
        /// set, is destroyed.
        /// </summary>
        public void OnSyncFinish(long id)
        {
            bool bDestroy = true;
            this.Dispatcher.Invoke((Action<SLWindow>)((SLWindow ct) =>
            {
                // check if an item is still in sync or waiting
                 for (int i = 0; i < MCItems.Items.Count; i++)
                 {
                    if ((this.MCItems.Items[i] as MCItem).lastSync.Year == 1)
                    {
                        bDestroy = false;
                    }
                 }
                if (ct != null && bDestroy)
                {
                    ct.DestroyWnd();
                }
            }), new object[] { parentWnd });
            
        }

        /// <summary>
        /// Forces the list view to redraw all rows.
        /// </summary>
        private void UpdateProgress(int val)
        {
            MCItems.Items.Refresh();
        }

		private void ProgressComplete()
		{
			_worker = null;
		}
		
        /// <summary>
        /// Shows the error in white, hides the item list so only the message remains, and logs the
        /// text.
        /// </summary>
        private void SetErrorTxt(string ErrText)
        {
            Error.Visibility = Visibility.Visible;
            Error.Text = ErrText;
            Error.Foreground = new SolidColorBrush(Color.FromRgb(0xFF, 0xFF, 0xFF));

            MCItems.Visibility = Visibility.Collapsed;
            TraceLog.Trace2Log("Synch: Error!" + ErrText);
        }

        private void SetLoadingInfoTxt(string InfoText)
        {
            LoadingInfo.Text = InfoText;
            LoadingInfo.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Reads the stored sync user's token. If it is empty, a topmost modal login dialog is
        /// shown, and a confirmed dialog repeats the whole check, so the dialog returns until a
        /// token is stored or the user cancels. Returns true in every case that completes.
        /// </summary>
        public async Task<bool> CheckLogin()
        {
            var logHelper = new MCLogHelper();
            var storedUser4sync = await logHelper.GetMCUser4Sync();
            sUserToken = storedUser4sync.Token ;
            if (String.IsNullOrEmpty(sUserToken))
            {


                var login = new MCLogin();
                login.ShowInTaskbar = false;
                login.Topmost = true;
                bool? res = login.ShowDialog();
                if (res == true)
                {
                    await CheckLogin();
                 }
            }
            return true;
        }
        /// <summary>
        /// Asks the host to prepare the image for upload with the given render parameter. The
        /// returned BSTR is copied into a managed string and freed; a null pointer yields "error".
        /// DoSynch parses the result as JSON, so "error" fails there and ends in its catch.
        /// </summary>
        private static string PrepareImage(long ID, string UploadParam)
        {
            IntPtr k;
            k = StudioLineCallbacks.CallFuncintParam("PrepareImageForTransfer", ID, UploadParam);
            if (k != IntPtr.Zero)
            {
                string str = Marshal.PtrToStringBSTR(k);
                Marshal.FreeBSTR(k);
                return str;
            }
            else
            {
                return "error";
            }

        }

        /// <summary>
        /// Syncs one item: it gets the server variables, resolves the local image, decides whether
        /// the file must be uploaded again, uploads it if so, sends the image XML back and marks
        /// the item synced. It returns false when no local image is found or when any step throws.
        /// nTraceID records the last stage reached and appears in the failure log.
        /// </summary>
        public async Task<bool> DoSynch(MCItem item)
        {
            bool bUseLocalHost = false;
            long SLImgID;
            string strParam;

            var endAdr = new System.ServiceModel.EndpointAddress(GetServiceURI());
            int nTraceID = 0;
            try
            {
                nTraceID = 1;
                TraceLog.Trace2Log(string.Format("Starting Sync for SL-ID {0} MC-ID {1}", item.SLimgId, item.MCImageID));

                // Get User Token for MC
                var mclh = new MCLogHelper();

                // This local token shadows the sUserToken property and comes from MCLogHelper
                // instead of the value held by the control.
                string sUserToken = mclh.GetMCUserToken();



                nTraceID = 2;
                // Switches the row from its button to a progress bar through the item's bound
                // visibility strings.
                item.ButtonVisibility = "Collapsed";
                item.ProgressVisibility = "Visible";

                nTraceID = 3;
                SLAction actH = new SLAction();

                string c = await SLSync.GetImageVars(sUserToken, item.MCImageID);

                string sErrInfo = "";
                SLImgID = 0;

                // CheckVariablesAndGetSLId fills the item's sizes, dates and render options; the
                // checks below depend on them.
                var cv = await CheckVariablesAndGetSLId(c, item, sErrInfo);

                if (cv != null)
                {
                    SLImgID = cv.lImageID;
                    item = cv.mcItem;
                    sErrInfo = cv.strErrInfo;
                }

                nTraceID = 4;
                // SLImgID is 0 or below when CheckVariablesAndGetSLId returned null or found no
                // ImgRec. In that case the sync stops, and a server "deleted" reply also drops the
                // media center ID from the local image.
                if (SLImgID <= 0)
                {
                    // image was delted in MC, get info
                    if (sErrInfo == "deleted")
                    {
                        SLSetImageVars slsetImageVars = new SLSetImageVars(SLSetImageVars.SLSetImageVarsRequest.IMAGEINFO_REMOVEMCID, SLImageID, item.MCImageID.ToString());
                        SLCommandArgs slargs = new SLCommandArgs(SLRoutedEventCommands.SetImageVars, slsetImageVars) as SLCommandArgs;
                        if (!bUseLocalHost)
                        {
                            actH.DoAction(slargs);
                        }
                        return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                nTraceID = 5;
                UpdateProgressCall(item, 1);
                TraceLog.Trace2Log(string.Format("Sync for SL-ID {0} MC-ID {1}", item.SLimgId, item.MCImageID));
                //// We didn't sync before or we need an new version
                bool reload = false;

                // Reload is decided only for render options of two or more characters. First the
                // host reports the original file size, with m_ul64Param used both as input and as
                // output.
                if (item.RenderOptions != null && item.RenderOptions.Length > 1)
                {
                    SLGetImageInfo slgetImageInfo = new SLGetImageInfo(SLGetImageInfo.SLGetImageInfoRequest.IMAGEINFO_GETORIGFILESIZE, (int)item.SLimgId);
                    slgetImageInfo.m_ul64Param = (ulong)item.SLFileSize;
                    SLCommandArgs args = new SLCommandArgs(SLRoutedEventCommands.GetImageInfo, slgetImageInfo);
                    actH.DoAction(args);
                    item.SLFileSize = (long)slgetImageInfo.m_ul64Param;

                    // For "Rm" the target side is 1600 and for "Rs" it is 640. If neither server
                    // side equals the target and a local side reaches it, the file is reloaded.
                    // For example, with Rm, a server copy of 1200x900 and a local image of
                    // 4000x3000 give reload; a server copy of 1600x1200 does not. "Ro" reloads
                    // whenever the sizes differ.
                    if (item.RenderOptions[0] == 'R')
                    {
                        switch (item.RenderOptions[1])
                        {
                            case 'm':
                                if (item.MCSizeX != 1600 && item.MCSizeY != 1600)
                                {
                                    // not same size
                                    if (item.SLSizeX >= 1600 || item.SLSizeY >= 1600)
                                    {
                                        // in StudioLine larger than in MC
                                        reload = true;
                                    }
                                }
                                break;
                            case 's':
                                if (item.MCSizeX != 640 && item.MCSizeY != 640)
                                {
                                    // not same size
                                    if (item.SLSizeX >= 640 || item.SLSizeY >= 640)
                                    {
                                        // in StudioLine larger than in MC
                                        reload = true;
                                    }
                                }
                                break;
                            case 'o':
                                if (item.SLSizeX != item.MCSizeX || item.SLSizeY != item.MCSizeY)
                                {
                                    reload = true;
                                }
                                break;
                        }
                        // For non-video items not yet marked for reload, a local edit after the
                        // last sync forces a reload, and so do equal local and server file sizes.
                        if (!item.IsVideoFile && !reload)
                        {
                            if (item.SLLastModified > item.lastSync)
                            {
                                reload = true;
                            }
                            if (item.SLFileSize == (long)item.MCFileSize)
                                reload = true;
                        }
                    }
                    else if (item.RenderOptions[0] == 'O')
                    {
                        if (!item.IsVideoFile && (long)item.MCFileSize != item.SLFileSize)
                            reload = true;
                    }
                }
                strParam = "";
                SLCommandArgs slargsR = null; ;
                nTraceID = 6;
                // For videos, the host renders with parameter "V" and returns the path of an info
                // file in m_EventObject. The server compares that info, and its answer overrides
                // every earlier decision: a mismatch reloads, a match does not. If reading fails,
                // the earlier decision stands.
                if (item.IsVideoFile)
                {
                    strParam = string.Format("SLImageID={0};RenderParam=\"{1}\";FileSizeFromMCVideoFileSize=true", SLImgID, "V");
                    slargsR = new SLCommandArgs(SLRoutedEventCommands.RenderImage, strParam);
                    actH.DoAction(slargsR);
                    string renfile = (string)slargsR.m_EventObject;
                    string sinfo = "";
                    try
                    {
                        using (StreamReader fs = new System.IO.StreamReader(renfile))
                        {
                            sinfo = await fs.ReadToEndAsync();
                        }
                        TraceLog.Trace2Log(string.Format("Checking Video File {0}", sinfo));
                        if (!await SLSync.CompareVideoInfo(item.MCImageID, sUserToken, sinfo))
                        {
                            reload = true;
                        }
                        else
                        {
                            reload = false;
                        }
                        TraceLog.Trace2Log(string.Format("Reload =  {0}", reload));
                    }
                    catch (Exception ex)
                    {
                        TraceLog.Trace2Log(string.Format("Reading VideoInfoFile failed, ImgID={0}, MCID={1}", item.SLimgId, item.MCImageID));
                    }

                }
                if (reload)
                {
                    nTraceID = 7;
                    // The host preparation call runs on the UI thread through the dispatcher. Its
                    // JSON answer supplies the FileName that is uploaded.
                    var json = await this.Dispatcher.InvokeAsync<string>(() => { return PrepareImage(SLImgID, item.RenderOptions); });

                    var dat = JsonConvert.DeserializeObject<dynamic>(json);
                    UpdateProgressCall(item, 30);

                    string SLFileName = dat.FileName;
                    await SLSync.UploadFile(sUserToken, item.MCImageID, SLFileName);
                    UpdateProgressCall(item, 80);
                }

                nTraceID = 12;
                // Send back OID from Image
                string sXML = "";
                strParam = string.Format("SLImageID={0};MCId={1}", SLImgID, item.MCImageID);
                // The lambda contains no await, so its body finishes inside Invoke and sXML is set
                // before it is sent below. sXML stays empty when the host returns a null pointer.
                this.Dispatcher.Invoke(async () =>
                {
                    var k = StudioLineCallbacks.CallFuncintParam("GetImageXML", SLImgID, strParam);
                    if (k != IntPtr.Zero)
                    {
                        sXML = Marshal.PtrToStringBSTR(k);
                        Marshal.FreeBSTR(k);
                    }
                });

                // Progress shows 90 after an upload and 50 when only the variables are sent.
                if (reload)
                {
                    UpdateProgressCall(item, 90);
                }
                else
                {
                    UpdateProgressCall(item, 50);
                }
                nTraceID = 13;
                // Sends the host's image XML to the server as the item's variables, even when no
                // file was uploaded.
                await SLSync.UpdateImageVars(sUserToken, item.MCImageID, sXML);
                nTraceID = 14;
                UpdateProgressCall(item, 100);
                nTraceID = 15;
                CompleteProgressCall();
                nTraceID = 16;
                _s_nlastSynchedImage = item.SLimgId;

                item.Synched = true;
                nTraceID = 17;
            }
            catch (Exception e)
            {
                TraceLog.Trace2Log(string.Format("MediaCenterCaller.DoSynch for {0} failed: {1}, TraceID={2}, Stack: {3}", item.SLimgId, e.Message, nTraceID, e.StackTrace));
                // A message box appears only when SynchFailedMessage is null; otherwise the
                // message is stored on the item.
                if (item.SynchFailedMessage == null)
                {
                    string caption = TranslationManager.Instance.Translate("mc.SyncronizeImage").ToString();
                    SLMsgBox.Show(TranslationManager.Instance.Translate("sync_failed").ToString() + "\n\n" + e.Message, caption, 0, null);
                }
                else
                {
                    item.SynchFailedMessage = e.Message;
                }
                return false;

            }

            return true;
            }

            public void ProgeressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// True while a sync task started by Sync_Click has not yet been cleared by
        /// ProgressComplete.
        /// </summary>
        public bool IsWorking()
        {
            return (_worker != null);
        }

        /// <summary>
        /// Starts a sync for the clicked row unless one is already running. The check and the
        /// assignment of _worker both happen on the UI thread, so a second click cannot start a
        /// parallel sync. DoSynch runs on the thread pool, and OnSyncFinish is marshaled back to
        /// the UI thread. The finally block clears _worker even when DoSynch throws, in addition to
        /// the call DoSynch makes itself on success.
        /// </summary>
        private async void Sync_Click(object sender, RoutedEventArgs eventArgs)
        {
            Button btnSync;
            btnSync = sender as Button;
            MCItem item;
            item = btnSync.DataContext as MCItem;
            TraceLog.Trace2Log(string.Format("Sync clicked"));
                if (_worker != null)
                {
                    return;

                }
                _worker = Task.Run(async () =>
                {
                    try
                    {
                        await DoSynch(item);
                        this.Dispatcher.Invoke(new OnSyncFinishCallback(OnSyncFinish), item.MCImageID);

                    }
                    catch (System.Exception e1)
                    {
                        TraceLog.Trace2Log("File Sync error:\n" + e1.Message + e1.StackTrace);
                    }
                    finally
                    {
                        CompleteProgressCall();
                    }
                });

            

        }
    }
}
