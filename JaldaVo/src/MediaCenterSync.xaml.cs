/*
 * Keeps a list of image GUIDs, each paired with the media-center control built for it, and keeps
 * that list in step with the GUIDs the host passes in. StartSync clears everything and loads
 * afresh, SyncMCImgIDs removes entries whose GUID is gone and starts a LoadAsync for new ones, and
 * the static UpdateMCIds reloads a single entry of the instance held in s_current. A generation
 * counter, raised by CloseSynch, lets a LoadAsync that started before a close throw its result
 * away. Each control's three events are raised again by this view, with the control as sender.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TranslationByMarkupExtension;

namespace JaldaVo
{
    /// <summary>
    /// The main view's media-center sync tab: one mediacentercaller per image that has copies in
    /// the media center, whose events it hands on.
    /// </summary>
    public partial class MediaCenterSync : UserControl
    {
        /// <summary>
        /// Set by the host before anything loads. GetImageId reads the images string, and the other
        /// two are handed to every control.
        /// </summary>
        public static string ConnectionStringVariables { get; set; }
        public static string ConnectionStringImgVars { get; set; }
        public static string ConnectionStringImages { get; set; }

        public event EventHandler CallGallery;
        public event EventHandler CallSetVar;
        public event EventHandler GetXMP;

        /// <summary>
        /// This is the most recently constructed instance, and UpdateMCIds reaches only this one.
        /// </summary>
        private static MediaCenterSync s_current;
        private readonly List<SLGuidMCIDs> _items = new List<SLGuidMCIDs>();
        /// <summary>
        /// CloseSynch raises this value. Each LoadAsync keeps the value it started with and drops
        /// its result if the value has changed since.
        /// </summary>
        private int _generation;

        public MediaCenterSync()
        {
            InitializeComponent();
            s_current = this;
        }

        /// <summary>
        /// Splits at commas, semicolons, blanks and line breaks, and drops empty pieces and exact
        /// repeats. For example, "{a}; {a},{b}" gives two GUIDs, and null gives an empty list.
        /// </summary>
        private static List<string> SplitGuids(string guids)
        {
            return (guids ?? "").Split(new[] { ',', ';', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();
        }

        /// <summary>Starts a new sync list for the images with these GUIDs.</summary>
        public void StartSync(string strImgGuids)
        {
            // Closing first makes any pending load of the earlier list be ignored, and it makes
            // every GUID new to SyncMCImgIDs.
            CloseSynch();
            SyncMCImgIDs(strImgGuids);
        }

        /// <summary>
        /// Brings the list to these GUIDs: images no longer named leave it, new ones are looked
        /// up in the media center and added.
        /// </summary>
        public void SyncMCImgIDs(string strImgGids)
        {
            var guids = SplitGuids(strImgGids);
            // The comparison here is exact and case-sensitive, while UpdateMCIds ignores case.
            foreach (var e in _items)
                e.Remove = !guids.Contains(e.SLGuid);
            // ToList takes a copy because RemoveItem changes _items during the loop.
            foreach (var e in _items.Where(q => q.Remove).ToList())
                RemoveItem(e);
            // New entries go into _items before they are loaded, so a second call with the same
            // GUIDs does not queue them again. The load is not awaited.
            var added = guids.Where(g => !_items.Any(q => q.SLGuid == g)).Select(g => new SLGuidMCIDs { SLGuid = g, Appended = true }).ToList();
            _items.AddRange(added);
            if (added.Count > 0)
                _ = LoadAsync(added, _generation);
        }

        public void CloseSynch()
        {
            // Makes every load still in flight stale.
            _generation++;
            foreach (var e in _items.ToList())
                RemoveItem(e);
            SyncInfo.Text = "";
        }

        /// <summary>
        /// The image's media-center ids changed: mcid is added to them, or null clears them (the
        /// copy was deleted). A listed image is looked up again.
        /// </summary>
        public static void UpdateMCIds(string slguid, string mcid)
        {
            var sync = s_current;
            if (sync == null || string.IsNullOrEmpty(slguid))
                return;
            // BeginInvoke runs the update on the control's UI thread without waiting, so callers
            // may be on any thread.
            sync.Dispatcher.BeginInvoke(new Action(() =>
            {
                var e = sync._items.FirstOrDefault(q => string.Equals(q.SLGuid, slguid, StringComparison.OrdinalIgnoreCase));
                if (e == null)
                    return;
                sync.RemoveItem(e);
                // For example, MCIds "a;b" with mcid "c" gives "a;b;c", and an empty MCIds gives
                // ";c", which is trimmed to "c". If the media center finds the image, LoadAsync
                // later replaces this value with its own ids.
                var again = new SLGuidMCIDs { SLGuid = e.SLGuid, Appended = true, MCIds = mcid == null ? "" : (e.MCIds + ";" + mcid).Trim(';') };
                sync._items.Add(again);
                _ = sync.LoadAsync(new List<SLGuidMCIDs> { again }, sync._generation);
            }));
        }

        /// <summary>
        /// Unhooks the control and removes it from the panel. An entry whose image had no copies,
        /// or was never loaded, has no control.
        /// </summary>
        private void RemoveItem(SLGuidMCIDs e)
        {
            _items.Remove(e);
            if (e.ctrl != null)
            {
                e.ctrl.CallGallery -= OnCallGallery;
                e.ctrl.CallSetVar -= OnCallSetVar;
                e.ctrl.GetXMP -= OnGetXMP;
                SyncPanel.Children.Remove(e.ctrl);
                e.ctrl = null;
            }
        }

        /// <summary>
        /// Asks the media center once for all the images' copies and adds a mediacentercaller for
        /// each image that has some.
        /// </summary>
        private async Task LoadAsync(List<SLGuidMCIDs> entries, int generation)
        {
            SyncInfo.Text = TranslationManager.Instance.Translate("mc_Connecting").ToString();
            // A signed-out user yields an empty token, which is still sent.
            string token = (await new MCLogHelper().GetMCUser4Sync())?.Token;
            // A single request carries all the GUIDs, joined by commas.
            string json = await SLSync.GetMCIdsJson(token, string.Join(",", entries.Select(q => q.SLGuid)), false);
            // CloseSynch ran while the request was waiting, so these results belong to an older
            // list.
            if (generation != _generation)
                return;
            List<SLSync.MCImg> imgs;
            try
            {
                // Empty or "null" JSON gives an empty list, and malformed JSON goes to the catch.
                imgs = JsonConvert.DeserializeObject<List<SLSync.MCImg>>(json ?? "") ?? new List<SLSync.MCImg>();
            }
            catch (Exception ex)
            {
                TraceLog.Trace2Log("MediaCenterSync: no media-center ids: " + ex.Message);
                SyncInfo.Text = TranslationManager.Instance.Translate("mc_NoSyncFiles").ToString();
                return;
            }
            // Entries removed while the request was waiting are skipped, including one that
            // UpdateMCIds replaced.
            foreach (var e in entries.Where(q => _items.Contains(q)))
            {
                // Guid.ToString gives the form without braces, so "{AB12-...}" matches "ab12-..."
                // because case is ignored.
                var img = imgs.FirstOrDefault(q => string.Equals(q.Guid.ToString(), e.SLGuid.Trim('{', '}'), StringComparison.OrdinalIgnoreCase));
                if (img == null || img.Items.Count == 0)
                    continue;
                e.MCIds = img.MCids;
                e.json = JsonConvert.SerializeObject(img);
                // Yields -1 when the archive has no row, and the value is then cast to int for the
                // control.
                e.SLId = GetImageId(e.SLGuid);
                // The same JSON is given as both jsonString and xmlString.
                var ctrl = new mediacentercaller
                {
                    SLImageGUID = e.SLGuid,
                    SLImageID = (int)e.SLId,
                    Ids = e.MCIds ?? "",
                    jsonString = e.json,
                    xmlString = e.json,
                    sUserToken = token ?? "",
                    ConnectionStringVariables = ConnectionStringVariables,
                    ConnectionStringVars = ConnectionStringImgVars
                };
                ctrl.CallGallery += OnCallGallery;
                ctrl.CallSetVar += OnCallSetVar;
                ctrl.GetXMP += OnGetXMP;
                e.ctrl = ctrl;
                SyncPanel.Children.Add(ctrl);
            }
            // Counts every control on the panel, including controls from earlier loads.
            SyncInfo.Text = SyncPanel.Children.Count > 0 ? "" : TranslationManager.Instance.Translate("mc_NoSyncFiles").ToString();
        }

        /// <summary>The image archive id of the image with this GUID, or -1.</summary>
        private static long GetImageId(string guid)
        {
            // Any failure, such as a bad connection string or a missing table, is logged and
            // yields -1.
            try
            {
                using (var conn = new OleDbConnection(ConnectionStringImages))
                using (var cmd = new OleDbCommand("SELECT [$id$] FROM Img WHERE GUID=?", conn))
                {
                    // OleDb binds parameters by position, so the "?" name plays no part.
                    cmd.Parameters.AddWithValue("?", guid);
                    conn.Open();
                    object id = cmd.ExecuteScalar();
                    // ExecuteScalar returns null when no row matches, and DBNull when the column
                    // is empty.
                    return id == null || id is DBNull ? -1 : Convert.ToInt64(id);
                }
            }
            catch (Exception ex)
            {
                TraceLog.Trace2Log("MediaCenterSync: image " + guid + ": " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// The original control stays the sender, so the host can tell which image raised the
        /// event.
        /// </summary>
        private void OnCallGallery(object sender, EventArgs e) => CallGallery?.Invoke(sender, e);
        private void OnCallSetVar(object sender, EventArgs e) => CallSetVar?.Invoke(sender, e);
        private void OnGetXMP(object sender, EventArgs e) => GetXMP?.Invoke(sender, e);
    }
}
