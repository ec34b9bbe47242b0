/*
 * A WPF user control that hosts a WebView2 browser for the media center, next to a grid of images
 * being uploaded to it in chunks. The constructor binds the grids to ImgesToTransferList and
 * errorImgList, starts the asynchronous browser setup, and starts a loop that calls the native
 * "CheckDowloads" function on the UI thread every 500 ms until stopTimerTokSrc is canceled. An
 * upload runs UploadFile, which sends 3 MB memory-mapped chunks through Upload while
 * progressTracker copies the read position into item.Transfered. Navigate, Cmd and SelectImage
 * share _cmd, which NavigationCompleted replays once the page is ready. CanClose, StopTheTransfer
 * and OnClosing handle shutdown.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.IO.Pipes;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ValneNo;

namespace JaldaVo
{
    public partial class MCBrowse : UserControl
    {
        double _dDefaultMaxWidth = -1;
        /// <summary>
        /// FilterTransferList changes this from the Tag of the ShowWhat selection. It starts as
        /// Unfinished, so that value holds until the user picks another filter.
        /// </summary>
        private ShowItems showItems = ShowItems.Unfinished;

        private Dictionary<long, DirRec> DirRecDict = new Dictionary<long, DirRec>();

        /// <summary>
        /// This is the source for DG1. RemoveAllDirIDsFromList removes items from it,
        /// StopTheTransfer clears it after saving it to MCTrans.txt, and CanClose checks that every
        /// item in it is TransferedAnOk.
        /// </summary>
        private ObservableList<ImgesToTransfer> ImgesToTransferList = new ObservableList<ImgesToTransfer>();
        private List<ImgesToTransfer> saveImgesToTransferList = new List<ImgesToTransfer>();
        /// <summary>
        /// This is the source for the AlreadyInPics grid.
        /// </summary>
        private ObservableList<ImgesToTransfer> errorImgList = new ObservableList<ImgesToTransfer>();
        private object RenderLocker = new object();
        private object UploadLocker = new object();
        long startOrder = 1;
        /// <summary>
        /// The setter stores the ID and then calls SelectImage. That call runs the selection script
        /// at once if the browser core exists, and otherwise leaves the ID in _cmd.
        /// </summary>
        public string Cmd
        {
            get { return _cmd; }
            set { _cmd = value; SelectImage(_cmd); }
        }

        private string ConnectionString
        {
            get;
            set;
        }

        /// <summary>
        /// Canceled by the finalizer and by OnClosing. This ends the CheckDowloads polling loop
        /// started in the constructor.
        /// </summary>
        CancellationTokenSource stopTimerTokSrc = new CancellationTokenSource();

        public MCBrowse()
        {
            InitializeComponent();
            // InitializeAsync is async void, so the constructor goes on before the browser core
            // exists. Code that runs early must therefore handle a null CoreWebView2.
            InitializeAsync();
            _debouncer = new Debouncer(DispatcherPriority.ApplicationIdle);

            ConnectionString = SLAction.GetConnectionString("ImgDirs");
            DG1.ItemsSource = ImgesToTransferList;
            AlreadyInPics.ItemsSource = errorImgList;

            CancellationToken ct = stopTimerTokSrc.Token;

            // The loop waits 500 ms, runs the native call synchronously on the dispatcher, then
            // checks the token. After Cancel, at most one more call happens before
            // ThrowIfCancellationRequested leaves the loop. The empty catch absorbs that
            // exception, and any other, so the task ends quietly.
            _ = Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        await Task.Delay(500);
                        this.Dispatcher.Invoke(() =>
                        {
                            // The returned pointer is converted to a string and the result is
                            // discarded. Only the side effect of the native call is used.
                            Marshal.PtrToStringAnsi(StudioLineCallbacks.CallFunc("CheckDowloads"));
                        });
                        ct.ThrowIfCancellationRequested();
                    }
                }
                catch (Exception)
                {
                }
            }, ct);
        }

        /// <summary>
        /// Runs on the finalizer thread when the control is collected. It only signals the token
        /// and does not wait for the loop to stop.
        /// </summary>
        ~MCBrowse()
        {
            stopTimerTokSrc.Cancel();
        }

        /// <summary>
        /// Sets grid columns 1 and 2 to zero width, which hides the transfer panel.
        /// Dispatcher.Invoke lets upload code call this from any thread.
        /// </summary>
        public void HideTransferProgress()
        {
            Dispatcher.Invoke(new Action<FrameworkElement>(ct =>
            {
                DialogHostRoot.ColumnDefinitions[1].Width = new GridLength(0);
                DialogHostRoot.ColumnDefinitions[2].Width = new GridLength(0);
            }), DialogHostRoot);
        }

        /// <summary>
        /// Restores the 4-pixel and 303-pixel widths of columns 1 and 2, which shows the transfer
        /// panel.
        /// </summary>
        public void ShowTransferProgress()
        {
            Dispatcher.Invoke(new Action<FrameworkElement>(ct =>
            {
                DialogHostRoot.ColumnDefinitions[1].Width = new GridLength(4);
                DialogHostRoot.ColumnDefinitions[2].Width = new GridLength(303);
            }), DialogHostRoot);
        }
        private void ImgesToTransferList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                }
            }

            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                }
            }

        }
        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Fills Name and Description from the variable rows that GetVariables returns. A row is
        /// matched to an item by its "GUID" column, and the text comes from "Cont". A %%Var%%
        /// placeholder is replaced by that item's variable Var. Example: Name "%%Title%% 2" with
        /// Title "Beach" becomes "Beach 2". If Var does not exist, the whole field becomes empty.
        /// </summary>
        public void FillVariables(ObservableList<ImgesToTransfer> theList)
        {
            //Get Name
            DataRow[] Variables = GetVariables(theList.Select(p => p.ID).ToList(), "Name").Select();
            for (int i = 0; i < Variables.Length; i++)
            {
                DataRow iVar = Variables[i];
                foreach (var mc in theList.Where(p => p.ID == Convert.ToInt64(iVar["GUID"])))
                {
                    mc.Name = iVar["Cont"].ToString();
                    // At most four placeholders are resolved per field, one per pass. A fifth one,
                    // or one brought in by a replacement on the last pass, stays in the text as it
                    // is.
                    for (int ix = 0; ix < 4; ix++)
                    {
                        if (!mc.Name.Contains("%%"))
                            break;

                        // The non-greedy group captures only the first name between two %% pairs.
                        // In "%%A%%-%%B%%" the first pass resolves A.
                        string newName = new Regex(@"\%\%(.*?)\%\%").Match(mc.Name).Groups[1].Value;

                        List<long> guids = new List<long>();
                        guids.Add(mc.ID);
                        DataRow[] Variables2 = GetVariables(guids, newName).Select();
                        if (Variables2.Count() > 0)
                            mc.Name = mc.Name.Replace("%%" + newName + "%%", Variables2.First()["Cont"].ToString());
                        else
                            mc.Name = "";  //If variable is not here, we keep it empty
                    }
                }
            }

            //Get Description
            Variables = GetVariables(theList.Select(p => p.ID).ToList(), "Description").Select();
            for (int i = 0; i < Variables.Length; i++)
            {
                DataRow iVar = Variables[i];
                // Matching items for Description are looked up in ImgesToTransferList, while the
                // Name pass uses theList.
                foreach (var mc in ImgesToTransferList.Where(p => p.ID == Convert.ToInt64(iVar["GUID"])))
                {
                    mc.Description = iVar["Cont"].ToString();
                    for (int ix = 0; ix < 4; ix++)
                    {
                        // Description is checked for null or empty before Contains is called. The
                        // Name loop has no such check.
                        if (string.IsNullOrEmpty(mc.Description) || !mc.Description.Contains("%%"))
                            break;

                        string newName = new Regex(@"\%\%(.*?)\%\%").Match(mc.Description).Groups[1].Value;

                        List<long> guids = new List<long>();
                        guids.Add(mc.ID);
                        DataRow[] Variables2 = GetVariables(guids, newName).Select();
                        if (Variables2.Count() > 0)
                            mc.Description = mc.Description.Replace("%%" + newName + "%%", Variables2.First()["Cont"].ToString());
                        else
                            mc.Description = "";  //If variable is not here, we keep it empty

                    }
                }
            }
        }

        /// <summary>
        /// Resolves the text variables for the list, then starts the preview-loading thread only if
        /// none exists or the old one is Stopped or Suspended, so a running thread is never started
        /// twice. If an exception occurs, the method waits 200 ms and returns.
        /// </summary>
        private async Task LoadPreviewImages(int Items, ObservableList<ImgesToTransfer> list)
        {
            int trys = 3;
            try
            {
                var toRender = list.Where(q => q.Img == null).ToList();
                FillVariables(list);

                Dictionary<long, IntPtr> images = new Dictionary<long, IntPtr>();

                void LoadPreview(object token)
                {
                    Thread.BeginCriticalRegion();
                    using (var ms = new MemoryStream())
                    {
                        // The native call is made once with id 0. The MemoryStream around it is
                        // not used by the call.
                        StudioLineCallbacks.CallFuncLong("GetBGRAFullImg", long.Parse("0"));
                    }
                    Thread.EndCriticalRegion();
                    Thread.EndThreadAffinity();
                }

                // ThreadState is compared for exact equality, so a thread that is in another
                // state, or in a combined state, blocks a new start.
                if (LoadPreviewImagesThr == null || LoadPreviewImagesThr.ThreadState == System.Threading.ThreadState.Stopped || LoadPreviewImagesThr.ThreadState == System.Threading.ThreadState.Suspended)
                {
                    LoadPreviewImagesThr = new Thread(LoadPreview);
                    LoadPreviewImagesThr.SetApartmentState(ApartmentState.STA); //Need to access GDI+
                    LoadPreviewImagesThr.Start(cancellationTokenSource.Token);
                }
            }
            catch (Exception er)
            {
                await Task.Delay(200);
                --trys;
            }
        }

        /// <summary>
        /// Awaits PrepareFileForCommunity and then returns the fixed string "dd" whatever the
        /// outcome.
        /// </summary>
        private async Task<string> UploadFilesToCommunityNew(string Command, long mcDirID, string UploadKey)
        {
            await PrepareFileForCommunity(Command, mcDirID, UploadKey);
                return "dd";
        }

        /// <summary>
        /// The BSTR is freed right after the native call returns, and the returned pointer is read
        /// as UTF-16. The method has no await, so it runs synchronously on the caller's thread.
        /// </summary>
        async Task<string> DownloadFromMC(string FileNam)
        {
            IntPtr ptr = Marshal.StringToBSTR(FileNam);
            IntPtr res = StudioLineCallbacks.CallFuncP("DownloadToSL", ptr);
            Marshal.FreeBSTR(ptr);
            return Marshal.PtrToStringUni(res);
        }

        /// <summary>
        /// Posts one chunk as the multipart field "file". The reply is returned as follows: the
        /// body on HTTP 200, "error: Canceled" if the token was signalled once the response
        /// arrived, "Error: ..." for any other status, and "error" when PostAsync throws, which
        /// includes cancellation and the 10-minute timeout. UploadFile treats only a reply that
        /// starts with "ok:" as success.
        /// </summary>
        private async Task<string> Upload(string actionUrl, Stream fileStream, string filename, string ID, long offset, CancellationToken token)
        {
            using (var fileStreamContent = new StreamContent(fileStream))
            using (var idContent = new StringContent(ID))
            using (var offsContent = new StringContent(offset.ToString()))
            using (var client = new HttpClient())
            using (var formData = new MultipartFormDataContent())
            {
                string header = string.Concat(
                    "User-Agent: StudioLine Community Uploader 1.0.0\r\nContent-Type: multipart/form-data;\r\n",
                    string.Format("Content-Length: {0}", fileStream.Length));

                formData.Add(fileStreamContent, "file", filename);

                try
                {
                    client.Timeout = TimeSpan.FromMinutes(10);

                    HttpResponseMessage aResponse = await client.PostAsync(actionUrl, formData, token);
                    if (token.IsCancellationRequested)
                        return "error: Canceled";
                    if (aResponse.StatusCode != System.Net.HttpStatusCode.OK)
                        return $"Error: {aResponse.Content}";

                    return await aResponse.Content.ReadAsStringAsync();
                }
                catch (Exception e)
                {
                    WriteLog("Error in Uploading: " + e.Message);
                    return "error";
                }
            }
        }

        /// <summary>
        /// Polls every 200 ms until keepTracking is false or reading Position throws, for example
        /// after the view is disposed. The percentage counts bytes already sent plus the position
        /// inside the current chunk. Example: fsOffs 3145728, Position 1048576 and length 8388608
        /// give 50. Because the caller passes captured locals by ref, the tracker sees its later
        /// changes to keepTracking and fsOffs.
        /// </summary>
        private void progressTracker(Stream streamToTrack, ImgesToTransfer item, ref bool keepTracking, ref long fsOffs, long length)
        {
            int lastPercent = -1;
            while (keepTracking)
            {
                try
                {
                    if (streamToTrack.CanSeek)
                    {
                        int percent = (int)Math.Round(100d * ((double)(streamToTrack.Position + fsOffs) / length));
                        if (percent != lastPercent)
                            item.Transfered = percent;
                        lastPercent = percent;
                    }
                }
                catch (Exception)
                {
                    break;
                }
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Sends the file in order, in chunks of up to 3 MB, each as its own POST. Only the reply
        /// to the final chunk is checked. Returns true after a successful final reply, even if
        /// updating the variable or the notification afterwards throws.
        /// </summary>
        private async Task<bool> UploadFile(ImgesToTransfer item, CancellationToken token)
        {
            // 3 MB is 3145728 bytes. Example for a 7340032-byte file: chunks start at 0, 3145728
            // and 6291456. Only the third satisfies offset + 3145728 >= 7340032, and its view is
            // 1048576 bytes long.
            long bufflen = 3 * 1024 * 1024;
            long fsOffs = 0;
            bool first = true;
            bool last = false;
            bool bContinue = true;
            string FileName = Path.GetFileName(item.FileName);
            item.Status = TransStatus.InTransfer;
            WriteLog(string.Format("Starting upload ID:{0},MCId:{1} Retry:{2}, {3}", item.ID, item.MCId, item.RetrysCount, item.FileName));
            FileInfo fi = new FileInfo(item.FileName);
            // Inside the param value, fields are separated by '?'. len is the total file size, not
            // the chunk size, and the string ends with CRLF.
            string Param = string.Format("&param=DirID={0}?ImgID={1}?User=-1?len={2}?FileDate={3}\r\n", item.MCDir, item.MCId, fi.Length, item.CreationDate);
            try
            {
                // The map name is built from Task.CurrentId. The file is opened with
                // FileMode.Open, so a missing file throws and goes to the outer catch.
                using (MemoryMappedFile mfs = MemoryMappedFile.CreateFromFile(item.FileName, FileMode.Open, $"rendered{Task.CurrentId}"))
                {
                    while (bContinue)
                    {
                        // The view covers the smaller of one buffer or the remaining bytes, so the
                        // last chunk is shorter unless the length is an exact multiple.
                        MemoryMappedViewStream fs = mfs.CreateViewStream(fsOffs, Math.Min(bufflen, fi.Length - fsOffs));
                        bool keepTracking = true;
                        // A new tracker task starts for each chunk. It is stopped by setting
                        // keepTracking to false after that chunk's reply.
                        new Task(() => progressTracker(fs, item, ref keepTracking, ref fsOffs, fi.Length)).Start();

                        // The chunk is marked last as soon as a full buffer would reach or pass
                        // the file end. When the length is an exact multiple of 3 MB, the final
                        // full chunk is marked last.
                        if (fsOffs + bufflen >= fi.Length)
                        {
                            last = true;
                            bContinue = false;
                        }

                        // The query carries the chunk offset and the first/last flags so the
                        // handler can place the bytes. Param is appended unchanged and already
                        // begins with "&param=".
                        string io = await Upload(string.Format("{0}SLHttpUploadHandler.ashx?file={1}&offset={2}&first={3}&last={4}{5}",
                            new Uri(Url.Scheme + "://" + Url.Authority + "/"), Uri.EscapeDataString(FileName), fsOffs, first, last, Param),
                            fs, FileName, item.ID.ToString(), fsOffs, token);
                        // Only the first request carries first=True.
                        first = false;

                        if (!bContinue)
                        {
                            // The final reply must start with "ok:" and contain the decimal MCId.
                            // Otherwise the item goes back to HasToRetry with one more retry
                            // counted, after a 2-second pause.
                            if (!io.StartsWith("ok:") || !io.Contains($"{item.MCId}"))
                            {
                                keepTracking = false;
                                await Task.Delay(2000);
                                item.Status = TransStatus.HasToRetry;
                                item.RetrysCount++;
                                ToRefresh = true;
                                WriteLog("Error on uploading file " + FileName + " comes with '" + io + "'");
                                return false;
                            }
                        }
                        // The offset advances by a full buffer even after the last chunk. The loop
                        // ends through bContinue, not through the offset.
                        fsOffs += bufflen;
                        keepTracking = false;
                    }
                }

                ToRefresh = true;
                item.Status = TransStatus.TransferedAnOk;
                item.FinishedAt = DateTime.Now.Ticks;
                CheckItemVisibility(item);
                try
                {
                    // Adds the new id to the stored list with ';' as separator. Example:
                    // MediaCenterIds "12" and MCId 40 give "12;40", and a null value gives ";40".
                    // If the first update throws, only ";40" is written.
                    if (item.MediaCenterIds != null)
                    {
                        try
                        {
                            await UpdateVariable(item.ID, "MediaCenter ID", $"{item.MediaCenterIds};{item.MCId}");
                        }
                        catch (Exception)
                        {
                            await UpdateVariable(item.ID, "MediaCenter ID", $";{item.MCId}");
                        }
                    }
                    else
                        await UpdateVariable(item.ID, "MediaCenter ID", $";{item.MCId}");

                    NotifyImageForMC(item);
                    WriteLog(string.Format("upload ID:{0},MCId:{1} Finished {2}", item.ID, item.MCId, item.StatusT));
                }
                catch (Exception)
                {
                }
            }
            catch (Exception m)
            {
                // Any failure while mapping, reading or sending ends up here. It is logged, shown
                // in a message box, and the item is marked for retry.
                WriteLog("Error during UploadFile: " + m.Message + " " + m.StackTrace);
                SLMsgBox.Show("Unexpected Error on Transfering File!\n" + m.Message, "", 0, null);
                item.Status = TransStatus.HasToRetry;
                item.RetrysCount++;
                ToRefresh = true;
                return false;
            }
            // False is returned from a rejected final reply or when an exception was caught
            // above.
            return true;
        }

        /// <summary>
        /// Round-trips the text through UTF-8 and drops one trailing zero byte. Example: "abc\0"
        /// becomes "abc", while a second trailing NUL would stay.
        /// </summary>
        private string GetColumnValueString(object col)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] bytes = encoding.GetBytes(col.ToString());
            if (bytes.Length > 0 && bytes[bytes.Length - 1] == 0)
                bytes = bytes.Take(bytes.Length - 1).ToArray();
            return encoding.GetString(bytes);
        }

        /// <summary>
        /// This is async void, so callers cannot await it. Errors are only logged. GetAllSubDirs
        /// must return a JSON array of directory ids, and each item whose MCDir is in that array is
        /// removed.
        /// </summary>
        private async void RemoveAllDirIDsFromList(long MCDirID)
        {
            if (cancellationTokenSource == null)
                cancellationTokenSource = new CancellationTokenSource();
            string json;
            try
            {
                json = await GetAllSubDirs(MCDirID, cancellationTokenSource.Token);
                long[] ids = JsonConvert.DeserializeObject<long[]>(json);
                for (int ix = 0; ix < ids.Count(); ++ix)
                {
                    // ToList takes a copy first, because removing from the list while enumerating
                    // it directly would throw.
                    foreach (var ent in ImgesToTransferList.Where(x => x.MCDir == ids[ix]).ToList())
                        ImgesToTransferList.Remove(ent);
                }
            }
            catch (Exception er)
            {
                WriteLog("Error in Quering deleted Dirs! " + er.Message + " " + er.HelpLink);
            }
        }

        /// <summary>
        /// Wraps the native HBITMAP in a GDI+ bitmap, locks its bits and copies them into a WPF
        /// BitmapSource. The pixels are always read as Bgr24, with a buffer size of Stride ×
        /// Height. The bits are unlocked only after Create has copied them.
        /// </summary>
        static BitmapSource GetSmallImage(long ImgID)
        {
            IntPtr b = StudioLineCallbacks.CallFuncInt(nameof(GetSmallImage), ImgID);
            var bitmap = System.Drawing.Image.FromHbitmap(b);
            BitmapData bmpData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
            var bitmapSource = BitmapSource.Create(bmpData.Width, bmpData.Height, (double)bitmap.HorizontalResolution, (double)bitmap.VerticalResolution, System.Windows.Media.PixelFormats.Bgr24, null, bmpData.Scan0, (int)(bmpData.Stride * bmpData.Height), bmpData.Stride);
            bitmap.UnlockBits(bmpData);
            return bitmapSource;
        }

        private async Task<string> CalcFullDirName(long lDirID)
        {
            string strFolder = @"\";
            // FDIR holds the ancestor ids separated by spaces, starting with "0000000000". Rows[0]
            // requires the directory record to exist.
            string FDirid = GetDirRecords(lDirID, new string[] { "FDIR", "Name" }, null).Rows[0]["FDIR"].ToString();
            if (FDirid.Trim() != "0000000000")
            {
                // Example: "0000000000 15 27" becomes "0000000000,15,27", and cutting the leading
                // "0000000000," leaves "15,27". That string is used as the SQL IN list.
                string sFolders = FDirid.Replace(' ', ',').Trim(new char[] { ',' }).Substring("0000000000,".Length);
                List<DataRow> theList = GetDirRecords(-1, new string[] { "[$id$], Name" }, "WHERE [$id$] in (" + sFolders + ") ").Select().ToList();
                // The path follows the order of the ids in FDIR, not the order of the query rows.
                // Ancestors A (15) and B (27) give "\A\B\".
                foreach (string fdirid in sFolders.Split(','))
                {
                    strFolder = strFolder + theList.Find(q => Convert.ToInt64(q["$id$"]) == Convert.ToInt64(fdirid))["Name"]?.ToString() + @"\";
                }
            }
            return strFolder;
        }

        /// <summary>
        /// Closing is allowed when the transfer was canceled, when the list is empty, or when every
        /// item is TransferedAnOk. Any other status blocks it.
        /// </summary>
        public bool CanClose()
        {
            if (cancellationTokenSource != null && cancellationTokenSource.Token.IsCancellationRequested) return true;
            if (ImgesToTransferList.Count() == 0) return true;
            if (ImgesToTransferList.Where(q => q.Status != TransStatus.TransferedAnOk).Count() > 0) return false;
            return true;
        }

        /// <summary>
        /// Does nothing once webView2 is null, so it can be called more than once. Inside the try,
        /// later steps such as canceling the poll loop and releasing the mutex are skipped if an
        /// earlier step throws.
        /// </summary>
        public void OnClosing()
        {
            if (webView2 != null)
            {
                try
                {
                    DialogHostRoot.Children.Remove(webView2);
                    webView2.Dispose();
                    webView2 = null;
                    SLWebView2Environment.ReleaseWebView2Environment();

                    stopTimerTokSrc.Cancel();
                    if (_mutex != null)
                    {
                        _mutex.ReleaseMutex();
                        _mutex.Dispose();
                        _mutex = null;
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Returns true if the transfer already stopped. While the host application is closing it
        /// cancels without asking. Otherwise it cancels only after the user answers Yes, and
        /// returns false if the user declines.
        /// </summary>
        public bool StopTheTransfer()
        {
            if (cancellationTokenSource.IsCancellationRequested) return true;
            if (MainView.IsStudioLineClosing())
            {
                cancellationTokenSource.Cancel();           //Cancel when Studioline is closing
                return true;
            }

            string Caption = TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.Transfer").ToString();
            SLMsgBox sl = new SLMsgBox();
            if (sl.Show(this, TranslationByMarkupExtension.TranslationManager.Instance.Translate("mc.ShureToTerminate").ToString(), Caption, 0x4, true) == (int)MessageBoxResult.Yes)
            {

                string json = JsonConvert.SerializeObject(ImgesToTransferList, Formatting.Indented);
                // The list is saved as indented JSON before it is cleared, so the state of each
                // item survives the cancel.
                System.IO.File.WriteAllText(GetTempDirectory() + "\\MCTrans.txt", json);
                cancellationTokenSource.Cancel();
                // Blocks the calling thread for 500 ms between Cancel and Clear.
                Thread.Sleep(500);
                ImgesToTransferList.Clear();     //Remove all items when user canceled
                HideTransferProgress();
                return true;
            }
            return false;
        }
        private void OnStopTransfer(object sender, RoutedEventArgs e)
        {
            StopTheTransfer();
        }

        private void NavigateToSL(object sender, RoutedEventArgs e)
        {
            ImgesToTransfer iDat = (ImgesToTransfer)DG1.SelectedItem;
            // Passes the local image ID of the selected row to the native SLNavigateToImg
            // function.
            StudioLineCallbacks.CallFuncintParam("SLNavigateToImg", iDat.ID, null);
        }

        private void ShowInMC(object sender, RoutedEventArgs e)
        {
            ImgesToTransfer iDat = (ImgesToTransfer)DG1.SelectedItem;
            // Selects the row's image in the browser by its MCId, not by its local ID.
            SelectImage(iDat.MCId.ToString());            
        }

        private void OnOpened(object sender, EventArgs e)
        {
            Trace.WriteLine("popup opened ===========");
            // The 15-second timer acts as a one-shot. Its handler stops it through the dispatcher
            // the first time it fires.
            System.Timers.Timer timer = new System.Timers.Timer(15000);
            timer.Elapsed += t_Elapsed;
            timer.Start();
        }

        private void t_Elapsed(object sender, ElapsedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ((System.Timers.Timer)sender).Stop();
            }));
        }

        public void SelectImage(string ID)
        {
            // Before the browser core exists, the ID is only stored. After InitializeAsync
            // navigates, NavigationCompleted selects it once the page is loaded.
            if (webView2.CoreWebView2 != null)
                webView2.CoreWebView2.ExecuteScriptAsync("SearchImageAndShow(" + ID + ")");
            else
                _cmd = ID;
        }

        string MaintainerUrl()
        {
            IntPtr loginUrl = StudioLineCallbacks.CallFunc("MaintainerUrl");
            if (loginUrl != IntPtr.Zero)
            {
                // The text is copied before the BSTR is freed. A null pointer returns the literal
                // "error" instead.
                var ret = Marshal.PtrToStringBSTR(loginUrl);
                Marshal.FreeBSTR(loginUrl);
                return ret;
            }
            return "error";
        }

        /// <summary>
        /// The order matters. The core must exist before settings are changed. Console.enable must
        /// run for Console.messageAdded events to arrive. NavigationCompleted is attached before
        /// Navigate so the first load is seen. With Url null, nothing loads until Navigate is
        /// called.
        /// </summary>
        private async void InitializeAsync()
        {
            var env = await SLWebView2Environment.GetWebView2Environment(null);
            WriteLog("Webview created");
            await webView2.EnsureCoreWebView2Async(env);
            WriteLog("Webview is There");
            webView2.CoreWebView2.Settings.AreHostObjectsAllowed = true;
            webView2.CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = true;
            webView2.CoreWebView2.Settings.IsScriptEnabled = true;
            webView2.CoreWebView2.Settings.IsWebMessageEnabled = true;
            (webView2.CoreWebView2.GetDevToolsProtocolEventReceiver("Console.messageAdded") as Microsoft.Web.WebView2.Core.CoreWebView2DevToolsProtocolEventReceiver).DevToolsProtocolEventReceived += ConsoleMessage;
            var res = await webView2.CoreWebView2.CallDevToolsProtocolMethodAsync("Console.enable", "{}");

            webView2.CoreWebView2.NavigationCompleted += mcBrowse_NavigationCompleted;
            if (Url != null)
                webView2.CoreWebView2.Navigate(Url.ToString());
            BridgeAddRemoteObject bd = new BridgeAddRemoteObject();
            bd.mcBrowse = this;
            // Exposes the bridge object, which holds a reference back to this control, to page
            // script under the name "bridge".
            webView2.CoreWebView2.AddHostObjectToScript("bridge", bd);

        }

        /// <summary>
        /// Any console message whose JSON contains "err_cache" triggers a beep and a full reload on
        /// the UI thread.
        /// </summary>
        private void ConsoleMessage(object sender, CoreWebView2DevToolsProtocolEventReceivedEventArgs e)
        {
            if (e != null && e.ParameterObjectAsJson != null)
                if (e.ParameterObjectAsJson.Contains("err_cache"))
                {
                    System.Media.SystemSounds.Beep.Play();
                    this.webView2.Dispatcher.Invoke(() => { webView2.CoreWebView2.Reload(); });
                }

        }

        /// <summary>
        /// The error text is matched case-insensitively. The reload is queued only after the
        /// DevTools cache clear has completed.
        /// </summary>
        private void NetworkFailed(object sender, CoreWebView2DevToolsProtocolEventReceivedEventArgs e)
        {
            if (e.ParameterObjectAsJson.ToLower().Contains("err_cache_read_failure"))
            {
                webView2.CoreWebView2.CallDevToolsProtocolMethodAsync("Network.clearBrowserCache", "{}").ContinueWith(t1 =>
                {
                    this.webView2.Dispatcher.Invoke(() => { webView2.CoreWebView2.Reload(); });
                });
            }
        }

        /// <summary>
        /// When an image id is pending, the page is checked for a rootDir element.
        /// ExecuteScriptAsync returns JSON, so a missing element gives "null", TryParse fails, and
        /// the check repeats with 300 ms pauses. Once a number comes back, SelectImage runs once
        /// and the loop ends.
        /// </summary>
        private async void mcBrowse_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (!string.IsNullOrEmpty(Cmd))
            {
                bool HasToRun = true;
                while (HasToRun)
                {
                    await this.Dispatcher.InvokeAsync(async () =>
                    {
                        string result;
                        int res;

                        result = await webView2.CoreWebView2.ExecuteScriptAsync("$('.rootDir').children.length");
                        if (int.TryParse(result, out res))
                        {
                            SelectImage(Cmd);
                            HasToRun = false;
                        }
                    });
                    if (HasToRun)
                        await Task.Delay(300);
                }
            }
        }

        /// <summary>
        /// With a live core, it navigates and runs the selection at once on the current page.
        /// Because _cmd is set as well, NavigationCompleted selects the image again after the new
        /// page loads. Without a core, Url and _cmd are only stored for InitializeAsync.
        /// </summary>
        public void Navigate(Uri url, string cmd)
        {
            if (webView2 != null && webView2.CoreWebView2 != null)
            {
                webView2.CoreWebView2.Navigate(url.ToString());
                if (!string.IsNullOrEmpty(cmd))
                    SelectImage(cmd);
            }
            StudioLineCallbacks.CallFunc("WriteToLog", "Navigating to " + url?.ToString());
            Url = url;
            _cmd = cmd;
        }

        /// <summary>
        /// Returns "" before the core exists. Otherwise it returns the result of the script encoded
        /// as JSON.
        /// </summary>
        public async Task<string> ExecuteScript(string ex)
        {
            if (webView2 != null && webView2.CoreWebView2 != null)
                return await webView2.CoreWebView2.ExecuteScriptAsync(ex);
            return "";
        }
        public void UploadFilesToCommunity(string str, long lDirID, string UploadKey)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        private void OnRowSelected(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Returns the human-readable file size for an arbitrary, 64-bit file size 
        /// The default format is "0.### XB", e.g. "4.2 KB" or "1.434 GB"
        /// </summary>
        public static string FormatBytes(long bytes)
        {
            string[] Suffix = { "B", "KB", "MB", "GB", "TB" };

            int i;
            double dblBytes = bytes;

            // Divides by 1024 until the value is below 1024. Example: 1600000 gives 1562.5, then
            // the truncated 1562 gives about 1.525, so the result is "1.53 MB".
            for (i = 0; i < Suffix.Length && bytes >= 1024; i++, bytes /= 1024)
            {
                dblBytes = bytes / 1024.0;
            }
            return String.Format("{0:0.##} {1}", dblBytes, Suffix[i]);
        }

        private void FilterTransferList()
        {
            // The Tag is read through the dispatcher, so this can run on other threads. A missing
            // selection, a non-string Tag or an unknown Tag leaves showItems unchanged, but
            // visibility is still checked again.
            if (Dispatcher.Invoke(() => (ShowWhat.SelectedItem as FrameworkElement)?.Tag) is string tag)
                switch (tag)
                {
                    case "All":
                        showItems = ShowItems.ShowAll;
                        break;
                    case "Transfer":
                        showItems = ShowItems.TransferOnly;
                        break;
                    case "Unfinished":
                        showItems = ShowItems.Unfinished;
                        break;
                    case "Finished":
                        showItems = ShowItems.Finished;
                        break;
                }
            // CheckItemVisibility is called for every item on each filter change.
            foreach (ImgesToTransfer iImg in ImgesToTransferList)
                CheckItemVisibility(iImg);
        }

        private void SetFilterOnShowWhat(object sender, SelectionChangedEventArgs e)
        {
            FilterTransferList();
        }
    }
}
