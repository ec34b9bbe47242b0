/*
 * A WPF user control shows a folder's image counts, subfolder count and sizes, which a background
 * command fills in. RefreshFolderInfo records the target folder and album, and GetIAFolderInfo
 * starts one command through actH.DoActionInThread at a time. OnBackgroundThreadFinished shows the
 * results only if they belong to the current target; otherwise it starts another pass. The same
 * file holds a static lookup of per-image fields from a Lucene index, backed by two dictionary
 * caches, and two plain record classes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using TranslationByMarkupExtension;


namespace JaldaVo
{
    public partial class IAFolderInfo : System.Windows.Controls.UserControl
    {
        public SLAction actH;
        /// <summary>
        /// A single shared object: GetIAFolderInfo resets it and passes it as the command argument,
        /// and the completion handler reads it back. _bInThreadCall keeps two commands from using
        /// it at once.
        /// </summary>
        public IAFolderInfoData _folderInfoData;
        
        /// <summary>
        /// Most recently requested directory; -1 means none yet, and GetIAFolderInfo treats that as
        /// 0.
        /// </summary>
        private int m_nDirToDisplay = -1;
        private int m_nDirInDisplay = -1;
        private string m_strAlbumToDisplay = "";
        private bool _bInThreadCall;
        /// <summary>
        /// Set when a request arrives while a command is running, or when the results came back for
        /// a folder that is no longer the target.
        /// </summary>
        private bool _bRefreshAgain;

        public IAFolderInfo()
        {
            actH = new SLAction(this);
            _folderInfoData = new IAFolderInfoData();
            _bInThreadCall = false;
            InitializeComponent();
            FolderInfoCloseBtn.Visibility = Visibility.Hidden;
            m_strAlbumName.Text = "";
        }

        private void OnBackgroundThreadFinished(object sender, RunWorkerCompletedEventArgs e)
        {
            _bInThreadCall = false;

            // If the target changed while the worker ran, the data belongs to the old folder, so
            // it is not shown and another pass is flagged.
            if (_folderInfoData.m_nDirID == m_nDirToDisplay)
            {
                m_nDirInDisplay = _folderInfoData.m_nDirID;
                m_strAlbumName.Text = m_strAlbumToDisplay;
                m_nNumberOfObjects.Text = _folderInfoData.m_nImagesInFolder.ToString();
                m_nNumberOfObjectsWithSub.Text = _folderInfoData.m_nImagesInFolderWithSub.ToString();
                m_nNumberOfSubfolders.Text = _folderInfoData.m_nSubfolders.ToString();

                // Sizes arrive in MB and are shown as GB from 1024 upwards. For example, 1536 MB
                // gives "1.5" GB, while 1023.96 MB stays MB and rounds to "1024.0".
                if (_folderInfoData.m_dImagesSizeMB >= 1024)
                {
                    m_nSizeOfObjects.Text = (_folderInfoData.m_dImagesSizeMB / 1024).ToString("0.0");
                    m_SizeMB.Text = TranslationManager.Instance.Translate("info.GB").ToString();
                }
                else
                {
                    m_nSizeOfObjects.Text = _folderInfoData.m_dImagesSizeMB.ToString("0.0");
                    m_SizeMB.Text = TranslationManager.Instance.Translate("info.MB").ToString();
                }

                if (_folderInfoData.m_dImagesSizeWithSubMB >= 1024)
                {
                    m_nSizeOfObjectsWithSub.Text = (_folderInfoData.m_dImagesSizeWithSubMB / 1024).ToString("0.0");
                    m_SizeMBWithSub.Text = TranslationManager.Instance.Translate("info.GB").ToString();
                }
                else
                {
                    m_nSizeOfObjectsWithSub.Text = _folderInfoData.m_dImagesSizeWithSubMB.ToString("0.0");
                    m_SizeMBWithSub.Text = TranslationManager.Instance.Translate("info.MB").ToString();
                }
            }
            else
            {
                _bRefreshAgain = true;
            }
            // Passes are only repeated while the control is visible; a hidden control keeps the
            // flag until GetIAFolderInfo is next called.
            if (_bRefreshAgain && this.IsVisible)
            {
                GetIAFolderInfo(-1);
            }
        }

        /// <summary>
        /// Fetching starts at once only when the control is visible.
        /// </summary>
        public void RefreshFolderInfo(int nDirID, string strAlbum)
        {
            m_nDirToDisplay = nDirID;
            m_strAlbumToDisplay = strAlbum;
            _bRefreshAgain = true;
            if (this.IsVisible)
            {
                GetIAFolderInfo(-1);
            }
        }

        /// <summary>
        /// nShowCloseButton 1 shows the close button, 0 hides it, and any other value, such as the
        /// -1 used internally, leaves it unchanged.
        /// </summary>
        public void GetIAFolderInfo(int nShowCloseButton)
        {
            if (nShowCloseButton == 1)
            {
                FolderInfoCloseBtn.Visibility = Visibility.Visible;
            }
            else if (nShowCloseButton == 0)
            {
                FolderInfoCloseBtn.Visibility = Visibility.Hidden;
            }
            // While a command is running, a new request is only flagged; the completion handler
            // runs it afterwards.
            if (_bInThreadCall)
            {
                _bRefreshAgain = true;
                return;
            }
            _bInThreadCall = true;
            _bRefreshAgain = false;

            if (m_nDirToDisplay == -1)
            {
                m_nDirToDisplay = 0;
            }
            _folderInfoData.m_nDirID = m_nDirToDisplay;
            // The three counts are reset to 0 before each request, but the two size fields are
            // not.
            _folderInfoData.m_nImagesInFolder = 0;
            _folderInfoData.m_nImagesInFolderWithSub = 0;
            _folderInfoData.m_nSubfolders = 0;

            SLCommandArgs arg = new SLCommandArgs(SLRoutedEventCommands.IAGetFolderInfo, _folderInfoData, null);
            actH.DoActionInThread(arg, OnBackgroundThreadFinished);
        }


        /// <summary>
        /// Walks up the logical parents, starting above the clicked element, to the nearest Popup
        /// and closes it; if there is no Popup, nothing happens.
        /// </summary>
        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            while (fe != null)
            {
                fe = fe.Parent as FrameworkElement;
                if (fe is System.Windows.Controls.Primitives.Popup)
                {
                    FolderInfoCloseBtn.Visibility = Visibility.Hidden;
                    ((System.Windows.Controls.Primitives.Popup)fe).IsOpen = false;
                    ((System.Windows.Controls.Primitives.Popup)fe).StaysOpen = false;
                    return;
                }
            }
        }
    }

    class varItem
    {
        public int ImageID { get; set; }
        public int VarID { get; set; }
    }
    class ImgVars
    {
        public static Indexer idx = null;
        public static Dictionary<varItem, string> varCache = new Dictionary<varItem, string>();
        public static Dictionary<int, Lucene.Net.Documents.Document> docsCache = new Dictionary<int, Lucene.Net.Documents.Document>();

        /// <summary>
        /// Lookup order: varCache, then the cached document's field "fld"+varID (varID 3 reads
        /// "fld3"), then an index search on term "id". A missing dictionary key throws, and that
        /// exception moves the lookup to the next step.
        /// </summary>
        public static string GetVariable(int imageID, int varID)
        {
            varItem vItem = new varItem{ ImageID = imageID, VarID = varID };
            string vars = null;
            try { 
                vars = varCache[vItem];
            } catch (Exception) { }

            if (vars == null)
            {
                try
                {
                    vars = docsCache[imageID].Get("fld" + varID.ToString());

                }
                catch (Exception) // ist nicht im cache
                {
                    // Loops until the index exposes a non-null reader.
                    while (idx._Reader == null)
                    {
                        idx.CheckLuceneReader();
                    }
                    try
                    {
                        // Searches and cache writes run under the index's reader lock.
                        lock (idx._indexReaderLock)
                        {
                            var searcher = new Lucene.Net.Search.IndexSearcher(idx._Reader);
                            Lucene.Net.Search.Query query = new Lucene.Net.Search.TermQuery(new Lucene.Net.Index.Term("id", imageID.ToString()));
                            var tfDocs = searcher.Search(query, 1000);
                            // Only the first hit is used; with no hits, indexing ScoreDocs[0]
                            // throws, and the catch below returns "error:" plus the message.
                            Lucene.Net.Documents.Document doc = searcher.Doc(tfDocs.ScoreDocs[0].Doc);
                            docsCache.Add(imageID, doc);
                            vars = doc.Get("fld" + varID.ToString());
                            varCache.Add(vItem, vars);
                        }
                    }
                    catch (Exception ex)
                    {
                        vars = "error:" + ex.Message;
                    }
                }
            }
            return vars; 
        }
    }
    public class recVal
    {
        public int Id;
        public string Cont;
        public recVal()
        {
        }
    }

    public class FDirSystem
    {
        public int System;
        public int DirID;
        public long Id;
        public bool Indexed;
        public FDirSystem()
        {
        }
    }
}
