using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using TranslationByMarkupExtension;
using ValneNo;

namespace JaldaVo
{
    /// <summary>
    /// The members of MCBrowse that its other parts use.
    /// </summary>
    public partial class MCBrowse
    {
        /// <summary>
        /// Life of a queued image, in order: the values below Finished are still in work (the
        /// upload loop stays open while any item is below 8); TransferedAnOk and Failed end an
        /// item.
        /// </summary>
        public enum TransStatus
        {
            ToAllocate,
            Analyzed,
            ToPrepare,
            Prepared,
            ToTransfer,
            InTransfer,
            HasToRetry,
            Finished,
            TransferedAnOk,
            Failed
        }

        /// <summary>Render state shared by the render loop and each preparation (PrepareImageState).</summary>
        private sealed class RenderState
        {
            public MCBrowse owner;
            public Action<ImgesToTransfer> prepareImage;
        }

        private sealed partial class RenderLoop
        {
            public RenderState state;
            public CancellationToken token;
        }

        /// <summary>
        /// Preview of a queued image, at most `size` pixels wide: from the prepared thumbnail or
        /// file, or else from the host's small image. It also becomes the item's Img.
        /// </summary>
        public class JpgPreview
        {
            private readonly ImgesToTransfer _item;
            public JpgPreview(ImgesToTransfer item) { _item = item; }
            public BitmapSource Bitmap { get; private set; }

            public BitmapSource GetJPGImage(string file, int size, CancellationToken token)
            {
                token.ThrowIfCancellationRequested();
                file = file ?? _item.FileNameTmb ?? _item.FileName;
                BitmapSource bmp;
                if (file != null && File.Exists(file))
                {
                    var bi = new BitmapImage();
                    bi.BeginInit();
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.DecodePixelWidth = size;
                    bi.UriSource = new Uri(file);
                    bi.EndInit();
                    bmp = bi;
                }
                else
                    bmp = GetSmallImage(_item.ID);
                bmp.Freeze();
                Bitmap = bmp;
                _item.Img = bmp;
                return bmp;
            }
        }

        public partial class ImgesToTransfer
        {
            private JpgPreview _jpg;
            [JsonIgnore]
            public JpgPreview JPGImage { get { return _jpg ?? (_jpg = new JpgPreview(this)); } }

            /// <summary>Count marks (CMLeft, CMRight, CMTop, CMBottom) wanted on this image.</summary>
            public Dictionary<string, bool> BoolProperties { get; set; } = new Dictionary<string, bool> { { "CMLeft", false }, { "CMRight", false }, { "CMTop", false }, { "CMBottom", false } };

            /// <summary>Where a dropped file came from.</summary>
            public string PathFrom { get; set; }

            /// <summary>Uploads this item through the browser of the running drop session (InitMC).</summary>
            public void TransferImageHost()
            {
                var host = s_dropHost;
                if (host != null)
                    host.UploadFile(this, host.cancellationTokenSource.Token).GetAwaiter().GetResult();
            }
        }

        private class DropFormat
        {
            public string Data;
        }

        /// <summary>File types (extension without the dot) that may be dropped on the panel.</summary>
        private static readonly List<DropFormat> DroppableformatsList = new[] { "jpg", "jpeg", "png", "tif", "tiff", "gif", "bmp", "mp4", "mov" }.Select(q => new DropFormat { Data = q }).ToList();

        private static MCBrowse s_dropHost;
        private static int _ThreadsCalled;
        private static readonly string appName = "MCTransfer_" + Environment.UserName;
        private bool createdNew;
        private Mutex _mutex;
        private CancellationTokenSource cancellationTokenSource;
        private CancellationTokenSource IsVisualizeForAImgestoken;
        private readonly object VisualizeImgesLocker = new object();
        private Task uploadingTask;
        private Task RenderTask;
        private Task FilterItems;
        private Task freeDisk;
        private Thread LoadPreviewImagesThr;
        private Debouncer _debouncer;
        private string DropDirectory;
        private string CurrentUser;
        private string _cmd;
        private bool ToRefresh;

        /// <summary>Address of the media-center page; uploads and service calls go to its host.</summary>
        public Uri Url { get; set; }

        public string BasePath
        {
            get { return Url?.ToString(); }
            set { Url = string.IsNullOrEmpty(value) ? null : new Uri(value); }
        }

        /// <summary>Opens or closes the popup of images that were dropped already.</summary>
        public bool ShowErrors
        {
            get { return ErrorsDuringDrop.IsOpen; }
            set { ErrorsDuringDrop.IsOpen = value; }
        }

        /// <summary>Entry of the page's bridge object (BridgeAddRemoteObject).</summary>
        public Task<string> DoCaller(dynamic call)
        {
            return CallFunction(call);
        }

        private void WriteLog(string l)
        {
            StudioLineCallbacks.CallFunc("WriteToLog", l);
        }

        private string GetTempDirectory()
        {
            string dir = Path.Combine(Path.GetTempPath(), "JaldaVo.MC");
            Directory.CreateDirectory(Path.Combine(dir, "MCTransfer"));
            return dir;
        }

        /// <summary>
        /// Shows a progress text: a text starting with '#' as it is, any other as a translation
        /// key.
        /// </summary>
        private void Info(string text)
        {
            Info(text, 0, 0, false);
        }

        private void Info(string text, int done, int total, bool last)
        {
            string msg = text.StartsWith("#") ? text.Substring(1) : TranslationManager.Instance.Translate(text)?.ToString();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                InfoText.Text = last ? "" : msg;
                InfoProgress.Value = total > 0 && !last ? (double)done / total : 0;
            }));
        }

        private void showTransferIco()
        {
            TransferIco.Visibility = Visibility.Visible;
        }

        private void hideTransferIco()
        {
            TransferIco.Visibility = Visibility.Collapsed;
        }

        /// <summary>Applies the ShowWhat filter to one item.</summary>
        private void CheckItemVisibility(ImgesToTransfer item)
        {
            bool show;
            switch (showItems)
            {
                case ShowItems.TransferOnly:
                    show = item.Status == TransStatus.InTransfer;
                    break;
                case ShowItems.Unfinished:
                    show = item.Status != TransStatus.TransferedAnOk;
                    break;
                case ShowItems.Finished:
                    show = item.Status == TransStatus.TransferedAnOk;
                    break;
                default:
                    show = true;
                    break;
            }
            item.Visible = show ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>Keeps at most 100 rows of the filter visible, so a long queue stays light.</summary>
        private void Make100Visible()
        {
            int n = 0;
            foreach (var item in ImgesToTransferList.ToList())
            {
                CheckItemVisibility(item);
                if (item.Visible == Visibility.Visible && ++n > 100)
                    item.Visible = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Loads the missing previews, of the visible rows only when asked; null when none is
        /// missing.
        /// </summary>
        private Task FilterCacheViews(bool visibleOnly = false)
        {
            var todo = ImgesToTransferList.ToList().Where(q => q.Img == null && (!visibleOnly || q.Visible == Visibility.Visible)).ToList();
            if (todo.Count == 0)
                return null;
            var token = cancellationTokenSource.Token;
            return Task.Run(() =>
            {
                foreach (var item in todo)
                {
                    try
                    {
                        item.JPGImage.GetJPGImage(null, 80, token);
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                    catch (Exception)
                    {
                        WriteLog($"No preview for {item.ID}");
                    }
                }
            }, token);
        }

        /// <summary>The drop session uploads its items through this browser.</summary>
        private void InitMC()
        {
            s_dropHost = this;
            ShowTransferProgress();
        }

        /// <summary>Deletes rendered files older than four hours from the transfer folder.</summary>
        private void FreeDiskSpace(string tempDir)
        {
            try
            {
                new TempCleaner { TempDir = tempDir }.Clean();
            }
            catch (Exception e)
            {
                WriteLog("Unable to clean " + tempDir + ": " + e.Message);
            }
        }

        /// <summary>Page command that sends images or folders ("StudioLine:...", "Continue:") to a folder.</summary>
        private Task PrepareFileForCommunity(string command, long mcDirID, string uploadKey)
        {
            return Task.Run(() => TransferMCImages(uploadKey, command, mcDirID));
        }

        /// <summary>The host renders the image for the folder's render options; its JSON names the file.</summary>
        private string PrepareImage(long id, string renderOptions)
        {
            return Dispatcher.Invoke(() =>
            {
                IntPtr k = StudioLineCallbacks.CallFuncintParam("PrepareImageForTransfer", id, renderOptions);
                if (k == IntPtr.Zero)
                    return "error";
                string str = Marshal.PtrToStringBSTR(k);
                Marshal.FreeBSTR(k);
                return str;
            });
        }

        private async Task<string> GetWaterMarkXML()
        {
            IntPtr k = StudioLineCallbacks.CallFunc("GetWaterMarkXML");
            if (k == IntPtr.Zero)
                return "";
            string str = Marshal.PtrToStringBSTR(k);
            Marshal.FreeBSTR(k);
            return str;
        }

        /// <summary>Tells the sync list that the image now has this media-center id.</summary>
        private void NotifyImageForMC(ImgesToTransfer item)
        {
            MediaCenterSync.UpdateMCIds(item.SLGuid, item.MCId.ToString());
        }

        /// <summary>Sets an image variable through the host, in the form the sync uses.</summary>
        private async Task UpdateVariable(long imageId, string varName, string cont)
        {
            string param = string.Format("ImageID={0};VarID={1};Cont=\"{2}\"", imageId, ImgVarsCache.GetVarId(varName), cont);
            await Dispatcher.InvokeAsync(() => new SLAction().Perform("SetImageArchiveVariable", param));
        }

        #region local database

        private static DataTable Query(string connectionString, string sql, IEnumerable<object> values)
        {
            using (var conn = new OleDbConnection(connectionString))
            using (var cmd = new OleDbCommand(sql, conn))
            using (var adap = new OleDbDataAdapter(cmd))
            {
                foreach (var v in values)
                    cmd.Parameters.AddWithValue("?", v);
                var dt = new DataTable();
                adap.Fill(dt);
                return dt;
            }
        }

        private static string Marks(int n)
        {
            return string.Join(",", Enumerable.Repeat("?", Math.Max(n, 1)));
        }

        /// <summary>Columns of one folder, or with id -1 of the folders the where clause selects.</summary>
        private DataTable GetDirRecords(long id, string[] columns, string where = null)
        {
            string sql = "SELECT " + string.Join(",", columns) + " FROM ImgDirs ";
            if (id == -1)
                return Query(ConnectionString, sql + where, new object[0]);
            return Query(ConnectionString, sql + "WHERE [$id$]=?", new object[] { id });
        }

        /// <summary>Columns of the given images, or (byImage false) of all images in the given folders.</summary>
        private DataTable GetImgRecords(List<long> ids, bool byImage, string[] columns)
        {
            string sql = "SELECT " + string.Join(",", columns) + " FROM Img WHERE " + (byImage ? "Img.[$id$]" : "DirID") + " IN (" + Marks(ids.Count) + ")";
            return Query(MediaCenterSync.ConnectionStringImages ?? SLAction.GetConnectionString("Img"), sql, ids.Cast<object>().DefaultIfEmpty(-1L));
        }

        /// <summary>Values of one variable for the given images: columns GUID and ImageId (the image id) and Cont.</summary>
        private DataTable GetVariables(List<long> ids, string varName)
        {
            string sql = "SELECT ImageId AS GUID, ImageId, Cont FROM ImgVars WHERE VarID=? AND ImageId IN (" + Marks(ids.Count) + ")";
            var values = new List<object> { ImgVarsCache.GetVarId(varName) };
            values.AddRange(ids.Cast<object>().DefaultIfEmpty(-1L));
            return Query(MediaCenterSync.ConnectionStringImgVars ?? SLAction.GetConnectionString("ImgVars"), sql, values);
        }

        #endregion

        #region media-center service

        /// <summary>
        /// Posts the arguments as JSON to a method of the media-center service on the page's
        /// host; null when the call fails.
        /// </summary>
        private async Task<string> CallMCService(string method, object args, CancellationToken token)
        {
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) })
                using (var content = new StringContent(JsonConvert.SerializeObject(args), Encoding.UTF8, "application/json"))
                {
                    var response = await client.PostAsync(new Uri(Url, "/SLService.asmx/" + method), content, token);
                    string body = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                        return body;
                    WriteLog($"MC service {method}: {response.StatusCode} {body}");
                }
            }
            catch (Exception e)
            {
                WriteLog($"MC service {method} failed: {e.Message}");
            }
            return null;
        }

        private async Task<string> AddDirectories(string dirs, long targetDirID, object uploadKey, CancellationToken token)
        {
            return await CallMCService("AddDirectories", new { Dirs = dirs, TargetDirID = targetDirID, UploadKey = uploadKey }, token) ?? "error";
        }

        private async Task<string> GetDirectoriesInfo(long[] dirIDs, CancellationToken token)
        {
            return await CallMCService("GetDirectoriesInfo", new { DirIDs = dirIDs }, token) ?? "error";
        }

        /// <summary>Render options of one media-center folder.</summary>
        private async Task<string> GetMCDirectoryInfo(long dirID)
        {
            string json = await GetDirectoriesInfo(new[] { dirID }, cancellationTokenSource.Token);
            if (json == "error")
                return "";
            dynamic dirs = JsonConvert.DeserializeObject<object>(json);
            foreach (var dir in dirs)
                return (string)dir.RenderOptions.Value;
            return "";
        }

        private async Task<long> GetMaxSortOrder(long[] dirIDs, CancellationToken token)
        {
            long max;
            return long.TryParse(await CallMCService("GetMaxSortOrder", new { DirIDs = dirIDs }, token), out max) ? max : 0;
        }

        /// <summary>Reserves media-center ids for the images; the reply lists StudioLineID, MCDirID and MCid.</summary>
        private async Task<string> AllocateImages(object uploadKey, List<ImgesToTransfer> items, CancellationToken token)
        {
            var images = items.Select(q => new { StudioLineID = q.ID, MCDirID = q.MCDir, q.SortOrder, q.Name, q.Description, q.SLGuid });
            return await CallMCService("AllocateImages", new { UploadKey = uploadKey, Images = images }, token) ?? "Error";
        }

        private async Task<string> GetAllSubDirs(long dirID, CancellationToken token)
        {
            return await CallMCService("GetAllSubDirs", new { DirID = dirID }, token) ?? "error";
        }

        private async Task CallUploadFinished(long dirID, CancellationToken token)
        {
            await CallMCService("UploadFinished", new { DirID = dirID }, token);
        }

        #endregion

        /// <summary>
        /// The upload task: renders the queued images (RenderLoop.RenderFiles) and uploads the prepared
        /// ones, four at a time, retrying a failed one up to six times, until nothing is left in
        /// work or the token is cancelled.
        /// </summary>
        private async Task TransferImageFiles(object uploadKey, CancellationToken token)
        {
            Thread render = null;
            while (!token.IsCancellationRequested)
            {
                try
                {
                    var items = ImgesToTransferList.ToList();
                    if ((render == null || !render.IsAlive) && items.Any(q => q.Status == TransStatus.ToAllocate || q.Status == TransStatus.ToPrepare))
                    {
                        var state = new RenderState { owner = this };
                        state.prepareImage = x => new PrepareImageState { item = x, state = state }.Run(token);
                        render = new Thread(new RenderLoop { state = state, token = token }.RenderFiles) { IsBackground = true };
                        render.Start();
                    }
                    var batch = items.Where(q => q.Status == TransStatus.ToTransfer || (q.Status == TransStatus.HasToRetry && q.RetrysCount < 6)).Take(4).ToList();
                    if (batch.Count > 0)
                    {
                        await Task.WhenAll(batch.Select(q => UploadFile(q, token)));
                        File.WriteAllText(GetTempDirectory() + "\\MCTrans.txt", JsonConvert.SerializeObject(ImgesToTransferList.Where(q => q.Status < TransStatus.TransferedAnOk), Formatting.Indented));
                        Info("#" + TranslationManager.Instance.Translate("mc.File") + $" {items.Count(q => q.Status >= TransStatus.TransferedAnOk)} " + TranslationManager.Instance.Translate("mc.of") + $" {items.Count}",
                            items.Count(q => q.Status >= TransStatus.TransferedAnOk), items.Count, false);
                        continue;
                    }
                    if ((render == null || !render.IsAlive) && !items.Any(q => q.Status < TransStatus.HasToRetry))
                    {
                        var last = items.LastOrDefault();
                        if (last != null)
                            await CallUploadFinished(last.MCDir, token);
                        cancellationTokenSource.Cancel();
                        Info("", items.Count, items.Count, true);
                        break;
                    }
                }
                catch (Exception e)
                {
                    WriteLog("Error in TransferImageFiles: " + e.Message);
                }
                await Task.Delay(500);
            }
        }
    }
}
