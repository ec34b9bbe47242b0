/*
 * Keeps a Lucene full-text index of image variables in step with OLE DB tables and answers
 * searches against it. A BackgroundWorker started by PerformBuildIndex runs BuildIndex, which
 * waits for a wake-up, takes a file lock in the index folder and calls WalkTroughDB. That method
 * drains image IDs queued in ImgVarsModified in batches of up to 1000, parking each batch in
 * ImgVarsModifiedTemp until its documents are written, so IDs from an interrupted pass are queued
 * again on the next run. ReBuildIndex re-queues images from Img, and the IndexerPath setter calls
 * it when the version file or the rebuild flag file marks the index as stale. The search methods
 * build Lucene queries from user text, first waiting briefly through IsIndexerRunning for pending
 * rows, and return hit IDs as a separated string or as rows of a new Access table.
 */
using ADODB;
using ADOX;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Analysis.Util;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Search.Spans;
using Lucene.Net.Store;
using Lucene.Net.Util;
using Microsoft.Win32;
using Newtonsoft.Json;
using Polly;
using StudioLineDB;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Lifetime;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Xml.XPath;
using Field = Lucene.Net.Documents.Field;

namespace JaldaVo
{
    /// <summary>
    /// One instance is shared between the UI thread, which sets IndexerPath, IndexerProgress and
    /// Parent and calls the search methods, and the worker thread running BuildIndex. The finished
    /// and done flags, the static evtBusy and evtIndexed events and StartThrought are what the two
    /// sides use to coordinate.
    /// </summary>
    public class Indexer
    {
        /// <summary>
        /// Set by StopIndexer and the finalizer, cleared by PerformBuildIndex. BuildIndex and
        /// WalkTroughDB test it between steps, so a stop takes effect at the next check, not in the
        /// middle of a database call or a Lucene write.
        /// </summary>
        private bool finished = false;
        /// <summary>
        /// Set by BuildIndex as its very last step. StopIndexer and the finalizer sleep in a loop
        /// until it turns true, so they block until the worker loop has left.
        /// </summary>
        private bool done = false;
        /// <summary>
        /// Passed to the tokenizer, the lower-case filter, IndexWriterConfig and each QueryParser
        /// in this class, so indexing and query parsing tokenize text the same way.
        /// </summary>
        private static LuceneVersion MATCHVERSION = LuceneVersion.LUCENE_30;
        /// <summary>
        /// Guards the shared _Reader. CheckLuceneReader, StopIndexer and the finalizer take it to
        /// open or dispose the reader. PreSearch, PreSearchExact, LuceneQuickSearch and
        /// SortVariables hold it for the whole search, so those searches run one at a time.
        /// </summary>
        public readonly Object _indexReaderLock = new object();
        /// <summary>
        /// Long-lived reader opened lazily by CheckLuceneReader. Nothing in this class reopens it,
        /// so code reading through it sees the index as it was when the reader opened. Searcher,
        /// Searcher2 and SearcherMultiFields instead open a fresh reader on every call.
        /// </summary>
        public IndexReader _Reader;
        /// <summary>
        /// Upper bound on the hits Searcher collects and writes out. Searcher2, SearcherMultiFields
        /// and FindWith use their own larger literal limits.
        /// </summary>
        private int MaxResults = 100000;
        /// <summary>
        /// Folder of the Lucene index. It also holds ver.info, the write-lock file, the rebuild
        /// flag file and the change-marker file. While it is empty, CheckLuceneReader, WalkTroughDB
        /// and LockIndexer return without doing anything.
        /// </summary>
        private string IndexPath = "";
        /// <summary>
        /// Written to ver.info after a rebuild. The IndexerPath setter compares only the first
        /// character with the stored text, so a stored 1.70 keeps the index under 1.79, while a
        /// stored 2.00 forces a rebuild.
        /// </summary>
        private string VERSION = "1.79";
        /// <summary>
        /// RecordsDone counts the images flushed by WalkTroughDB and is the numerator of the
        /// progress percentage. ReBuildIndex resets it to 0 before a new queue is processed.
        /// </summary>
        private long Records, RecordsDone;
        /// <summary>
        /// Optional UI. When either this or Parent is null, ProgressChanged ignores all reports,
        /// and BuildIndex skips its waits on WorkingState and evtBusy before each pass.
        /// </summary>
        public ProgressBar IndexerProgress;
        /// <summary>
        /// Created once by PerformBuildIndex and never cleared in this class. When it is set,
        /// StopIndexer and the finalizer wait for done, and ReBuildIndex reports through it instead
        /// of setting _Message.
        /// </summary>
        private BackgroundWorker back;
        /// <summary>
        /// Holds "ShowMessage" when ReBuildIndex ran before any worker existed. ProgressChanged
        /// shows the re-index hint on the next report it receives and then clears this field.
        /// </summary>
        private string _Message = "";
        /// <summary>
        /// Static, so it is shared by all instances, and it starts signalled. With a UI attached,
        /// the worker waits on it before each pass; the one-second timer and StopIndexer set it. As
        /// an AutoResetEvent, each Set lets one wait through.
        /// </summary>
        private static AutoResetEvent evtBusy = new AutoResetEvent(true);
        /// <summary>
        /// Static and initially signalled. BuildIndex resets it when a pass begins and sets it when
        /// the pass ends, so IsIndexerRunning can wait for the current pass. A successful WaitOne
        /// resets it again, so each Set releases one waiting searcher.
        /// </summary>
        private static AutoResetEvent evtIndexed = new AutoResetEvent(true);
        /// <summary>
        /// Debounces SomeIndexingToDo: each call restarts a one-second interval, and the single
        /// tick sets evtBusy. A DispatcherTimer belongs to the dispatcher of the thread that
        /// constructs the Indexer, so that thread must run a dispatcher.
        /// </summary>
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Set by IsIndexerRunning when queued rows exist. Both wait loops in BuildIndex test it to
        /// cut their sleeps short and start the next pass at once, and BuildIndex clears it
        /// afterwards.
        /// </summary>
        private bool StartThrought = false;
        private StudioLineTableAdapters.ImgVarsTableAdapter ImgVars;
        /// <summary>
        /// Window searched for the InfoWnd named "Info" and used to show or hide the re-index hint
        /// from ProgressChanged.
        /// </summary>
        public MainView Parent;
        private nint _ServiceFuncData = (nint)0;
        /// <summary>
        /// Callback used when there is no UI. BuildIndex passes _ServiceFuncData back as the first
        /// argument along with the codes 1 to 4, and branches only on the number returned. When the
        /// callback is set, the lock file stays in place while BuildIndex idles between passes.
        /// </summary>
        private ServiceFuncHandler _ServiceFunc;

        // Import GetCommandLine function from kernel32.dll
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr GetCommandLine();
        /// <summary>
        /// Native logging entry point, called from both the UI thread and the worker thread.
        /// CharSet.Unicode marshals the text as UTF-16.
        /// </summary>
        [DllImport("SLHelper.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Trace2Log(string logString);
        /// <summary>
        /// Timestamp of the last change marker that GetVariablesChanged reported. It starts far in
        /// the past, so the first existing marker counts as a change.
        /// </summary>
        private DateTime _timeVariablesChanged = new DateTime(2000, 1, 1);

        private delegate void SafeShowNotification(string Message);
        private delegate void UpdateUI(int Percent);

        /// <summary>
        /// BuildIndex reads _ServiceFunc at its start and again on every loop pass. Setting the
        /// callback after the worker has started therefore changes the worker's behaviour from its
        /// next pass on.
        /// </summary>
        public void SetServiceFunc(ServiceFuncHandler pCallback, nint pData)
        {
            _ServiceFunc = pCallback;
            _ServiceFuncData = pData;
        }

        /// <summary>
        /// Single factory for the analyzer used by the IndexWriter and most of the query parsers,
        /// so stored terms and parsed query terms are split and lower-cased alike.
        /// </summary>
        public static Analyzer CreateAnalyser()
        {
            return new CaseInsensitiveWhitespaceAnalyzer();
        }

        /// <summary>
        /// IndexPath is still empty at this point, so CheckLuceneReader returns at once; the reader
        /// is opened later, when IndexerPath is assigned. The DispatcherTimer field binds to this
        /// thread's dispatcher.
        /// </summary>
        public Indexer()
        {
            CheckLuceneReader();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
        }

        /// <summary>
        /// Runs on the finalizer thread. It sets finished and, if a worker was started, blocks in
        /// 200 ms steps until BuildIndex sets done. It then disposes the shared reader under its
        /// lock and ignores any dispose error.
        /// </summary>
        ~Indexer()
        {
            finished = true;
            if (back != null)
            {
                while (!done)
                {
                    Thread.Sleep(200);
                }
            }
            lock (_indexReaderLock)
            {
                if (_Reader != null)
                {
                    try
                    {
                        _Reader.Dispose();
                    }
                    catch { }
                    finally
                    {
                        _Reader = null;
                    }
                }
            }
        }

        /// <summary>
        /// Stops the worker and drops the shared reader. finished is set before the events are
        /// signalled, so a worker woken from WorkingState or evtBusy sees the flag and leaves its
        /// loop. The call then blocks until done is set.
        /// </summary>
        public void StopIndexer(bool enshureStop)
        {
            finished = true;
            WorkingState.Set();
            evtBusy.Set();
            if (back != null)
            {
                while (!done)
                {
                    Thread.Sleep(500);
                }
            }

            // Disposing the reader and setting it to null under the lock makes the next
            // CheckLuceneReader call open a fresh reader on the current index.
            lock (_indexReaderLock)
            {
                if (_Reader != null)
                {
                    try
                    {
                        _Reader.Dispose();
                    }
                    catch { }
                    finally
                    {
                        _Reader = null;
                    }
                }
            }

        }
        public string IndexerPath
        {
            get
            {
                return IndexPath;
            }
            // Assigning the path also validates the index. A pending rebuild flag, a ver.info
            // whose first character differs from VERSION, or a missing ver.info moves the old
            // folder aside, re-queues images through ReBuildIndex and writes a new ver.info. The
            // shared reader is opened at the end. BuildIndex assigns the path to itself after a
            // failed pass to run this check again.
            set
            {
                IndexPath = value;
                string ver = "";
                // IsRebuildRequired deletes the flag file when it finds it, so the request is used
                // up here even if the rebuild below fails.
                bool rebuildRequired = IsRebuildRequired();
                try
                {
                    using (StreamReader sr = File.OpenText(IndexPath + "\\ver.info"))
                    {
                        ver = sr.ReadLine();
                        // Any difference, even in the minor part, jumps to the catch, which then
                        // decides by the first character alone.
                        if (ver != VERSION)
                        {
                            throw new Exception();
                        }
                    }

                }
                catch (Exception)
                {
                    try
                    {
                        // When ver.info is missing or empty, ver is still the empty string, so
                        // ver[0] throws and the inner catch forces a rebuild.
                        if (ver[0] != VERSION[0])
                        {
                            rebuildRequired = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        rebuildRequired = true;
                        Indexer.Trace2Log("Indexer:" + ex.Message + "Stack: " + ex.StackTrace.ToString());

                    }
                }
                if (rebuildRequired)
                {
                    try
                    {
                        string tempDir = "";
                        try
                        {
                            SLAction sLAction = new SLAction();
                            // The old index is not deleted. It is moved into the temporary folder
                            // returned by SLAction, under a name built from the date and the
                            // current tick count so each move gets a new name.
                            tempDir = sLAction.GetStringValue(SLRoutedEventCommands.GetTempDir, "20Days");
                            Trace2Log("Indexer rebuild, moving to TempDir: " + tempDir);
                            System.IO.Directory.CreateDirectory(tempDir);
                            System.IO.Directory.Move(IndexPath, tempDir + "Lucene_" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.Ticks.ToString());
                        }
                        catch (Exception exx)
                        {
                            Trace2Log("Move Lucene Directory failed: " + exx.Message);
                            try
                            {
                                // The recursive delete is limited to a path ending in \Lucene, so
                                // no folder with another name is removed when the move fails.
                                if (IndexPath.EndsWith(@"\Lucene"))
                                {
                                    Trace2Log("Indexer rebuild, Deleting Lucene Dir: " + IndexPath);
                                    System.IO.Directory.Delete(IndexPath, true);
                                }
                            }
                            catch (Exception ex2)
                            {
                                Trace2Log("Deleting Lucene Directory failed: " + ex2.Message);
                            }

                        }
                        // ReBuildIndex only refills the queue tables and arms the timer, so the
                        // index folder does not need to exist yet when it runs.
                        ReBuildIndex();
                        System.IO.Directory.CreateDirectory(IndexPath);
                        using (StreamWriter sw = File.CreateText(IndexPath + "\\ver.info"))
                        {
                            sw.WriteLine(VERSION);
                        }

                    }
                    catch (Exception ex)
                    {
                        // The folder is still created on failure, so later opens and the flag file
                        // have a place to live. ver.info is not written, so the next assignment
                        // checks the version again.
                        System.IO.Directory.CreateDirectory(IndexPath);
                        Trace2Log("Indexer rebuild failed:" + ex.Message + "Stack: " + ex.StackTrace.ToString());
                    }
                }
                // Opens the shared reader if none is open. Right after a rebuild the folder may
                // not hold an index yet; the open then fails and the error is only logged.
                CheckLuceneReader();
            }
        }
        public string ConnectionString { get; set; }
        public string ConnectionModTableString { get; set; }
        public string ConnectionStringVars { get; set; }
        public string ConnectionStringImg { get; set; }
        public string ConnectionStringImgDirs { get; set; }
        /// <summary>
        /// Maps ImgVars, Img and ImgDirs to their own connection strings and any other name to
        /// ConnectionString. If the chosen string is empty, SLAction supplies one. For example,
        /// "ImgDirs" with ConnectionStringImgDirs unset yields
        /// SLAction.GetConnectionString("ImgDirs").
        /// </summary>
        public string GetConnectionStringForTable(string sTable)
        {
            string strRet = "";
            switch (sTable)
            {
                case "ImgVars":
                    strRet = ConnectionStringVars;
                    break;
                case "Img":
                    strRet = ConnectionStringImg;
                    break;
                case "ImgDirs":
                    strRet = ConnectionStringImgDirs;
                    break;
                default:
                    strRet = ConnectionString;
                    break;
            }

            if(string.IsNullOrEmpty(strRet))
                strRet = SLAction.GetConnectionString(sTable);

            return strRet;
        }

        /// <summary>
        /// BackgroundWorker raises this on the synchronization context captured by RunWorkerAsync,
        /// so it may touch WPF controls when the worker was started from the UI thread. A report of
        /// 100 hides the bar and closes the hint.
        /// </summary>
        void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

            if (IndexerProgress == null || Parent == null)
            {
                return;
            }
            if (e.ProgressPercentage == 100)
            {
                IndexerProgress.Visibility = Visibility.Hidden;

                InfoWnd info = UIChildFinder.FindChild<InfoWnd>(Parent, "Info");
                // Only a hint tagged "Indexing" by this handler is closed, so hints opened for
                // other purposes stay visible.
                if (info.Identifier == "Indexing")
                {
                    info.Identifier = null;
                    Parent.ShowHint(false);
                }
            }
            else
            {
                IndexerProgress.Visibility = Visibility.Visible;
            }
            // The pending _Message covers the case where ReBuildIndex ran before the worker
            // existed and therefore could not report through it.
            if ((string)e.UserState == "ShowMessage" || _Message == "ShowMessage")
            {
                _Message = "";
                UIChildFinder.FindChild<InfoWnd>(Parent, "Info").Identifier = "Indexing";
                Parent.HintInfoText("", TranslationByMarkupExtension.TranslationManager.Instance.Translate("indexer.needtoreindex").ToString(), false, "", 0, "");
                Parent.ShowHint(true);
            }
            // The bar value follows every report, including the 0 that accompanies "ShowMessage".
            if (IndexerProgress != null)
                IndexerProgress.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Runs when BuildIndex returns, after a stop or after the service callback ended the loop.
        /// back stays assigned, so PerformBuildIndex will not start another worker.
        /// </summary>
        void ProgressCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (IndexerProgress != null)
            {
                IndexerProgress.Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Starts the single background indexing loop; because back stays set, a second call
        /// returns at once. finished is cleared before RunWorkerAsync so that an earlier stop does
        /// not end the new loop immediately.
        /// </summary>
        public void PerformBuildIndex()
        {
            if (back != null)
                return;
            back = new BackgroundWorker();
            back.DoWork += new DoWorkEventHandler(BuildIndex);
            back.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ProgressCompleted);
            back.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);
            back.WorkerReportsProgress = true;
            back.WorkerSupportsCancellation = true;
            if (IndexerProgress != null)
                IndexerProgress.Visibility = Visibility.Visible;
            finished = false;
            back.RunWorkerAsync();
        }

        /// <summary>
        /// Queues images for reindexing. It empties ImgVarsModified, refills it with the IDs of Img
        /// rows having DirID &gt; -1 and LinkMode &lt; 0, and recreates an empty
        /// ImgVarsModifiedTemp with a primary key. It then arms the timer so the worker starts
        /// within about a second. Existing Lucene documents stay in place; WalkTroughDB replaces
        /// each one when its ID is processed.
        /// </summary>
        public void ReBuildIndex()
        {
            if (back == null)
            {
                _Message = "ShowMessage";
            }
            else
            {
                back.ReportProgress(0, "ShowMessage");
            }
            using (OleDbConnection dbConn2 = new OleDbConnection(ConnectionModTableString))
            {
                bool isOpen = false;
                try
                {
                    dbConn2.Open();
                    isOpen = true;
                    using (OleDbCommand cmd = new OleDbCommand("DELETE * FROM ImgVarsModified", dbConn2))
                    {
                        cmd.CommandTimeout = 300;
                        cmd.ExecuteNonQuery();
                        bool bRetry = false;
                        // Up to five attempts, with a doubling wait after each failure: 4, 8, 16,
                        // 32 and 64 seconds, about two minutes in total if every attempt fails.
                        // bRetry becomes true on success and ends the loop.
                        int nSleep = 4000;
                        for (int nRetry = 0; nRetry<5 && !bRetry; nRetry++)
                        {
                            try
                            {
                                // The Img table name is looked up again on each attempt, so the
                                // query always uses the name SLAction currently returns.
                                string sTableName = SLAction.GetTableNameForQuery("Img");

                                cmd.CommandText = string.Format("INSERT INTO ImgVarsModified ([$ID$]) SELECT [$ID$] FROM {0} WHERE DirID > -1 AND LinkMode < 0  ", sTableName);
                                cmd.ExecuteNonQuery();
                                bRetry = true;
                            }
                            catch (Exception ex)
                            {
                                Thread.Sleep(nSleep);
                                nSleep*=2;
                                // Only the fifth failure logs the error and sets the rebuild flag
                                // file, so the next IndexerPath assignment will try the rebuild
                                // again.
                                if(nRetry == 4)//last one
                                {
                                    Trace2Log("ReBuildIndex failed: " + ex.Message + "Stack: " + ex.StackTrace.ToString());
                                    SetRebuildRequired();
                                }
                                // The queue is emptied after each failure, so the next attempt
                                // starts from an empty table.
                                cmd.CommandText = "DELETE * FROM ImgVarsModified";
                                cmd.ExecuteNonQuery();
                            }
                        }
                        try
                        { // eventually table exist and needs to be cleared
                            // DROP fails when the table is missing and CREATE fails when it
                            // already exists; each has its own empty catch so that one failure
                            // does not skip the other step.
                            cmd.CommandText = "DROP TABLE ImgVarsModifiedTemp ";
                            cmd.ExecuteNonQuery();
                        }
                        catch { }
                        try
                        {
                            cmd.CommandText = "CREATE TABLE ImgVarsModifiedTemp ([$ID$] int)";
                            cmd.ExecuteNonQuery();

                            // The unique primary index keeps each parked ID at most once in the
                            // temporary table.
                            cmd.CommandText = "CREATE UNIQUE INDEX PrimaryKey ON ImgVarsModifiedTemp ([$ID$]) WITH Primary";
                            cmd.ExecuteNonQuery();
                        }
                        catch { }
                        cmd.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    Trace2Log("Try to rebuild index failed: " + ex.Message + "Stack: " + ex.StackTrace.ToString());
                }
                // RecordsDone restarts at 0 so that the progress percentage reflects the new
                // queue.
                RecordsDone = 0;
                // The timer is armed only when the connection opened. After a failed open, the
                // worker wakes on its own schedule.
                if (isOpen)
                {
                    dbConn2.Close();
                    SomeIndexingToDo();
                }
            }
        }

        /// <summary>
        /// Returns true whenever it returns. A missing folder starts ReBuildIndex. An existing
        /// index is opened and closed at once, so an unreadable index throws to the caller; in
        /// WalkTroughDB that exception reaches the recovery code in BuildIndex.
        /// </summary>
        public bool CheckDirectory()
        {
            if (!System.IO.Directory.Exists(IndexPath))
            {
                ReBuildIndex();
                return true;
            }
            using (FSDirectory _Directory = FSDirectory.Open(IndexPath))
            {
                if (DirectoryReader.IndexExists(_Directory))
                {
                    using (DirectoryReader indexReader = DirectoryReader.Open(_Directory))
                    {
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Drains the queue into Lucene in batches of up to 1000 IDs. It must run on the worker
        /// started by PerformBuildIndex, because it reports progress through back.ReportProgress.
        /// </summary>
        public void WalkTroughDB()
        {
            if (string.IsNullOrEmpty(IndexPath))
                return;
            Trace2Log("Indexer: Starting Walk througt modified images");
            bool boolTableExist = false;
            Connection con = null;

            // Recovery step: IDs left in ImgVarsModifiedTemp by an interrupted pass go back into
            // ImgVarsModified, skipping any already queued, and Temp is then emptied. Errors here
            // are swallowed and the walk continues.
            try
            {
                con = new ADODB.ConnectionClass();
                con.Open(ConnectionModTableString, "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
                object recordsaffected;
                con.Execute("INSERT INTO ImgVarsModified ([$ID$]) SELECT [$ID$] FROM ImgVarsModifiedTemp WHERE ([$ID$] NOT IN (SELECT [$ID$] FROM ImgVarsModified ))", out recordsaffected, (int)ADODB.ExecuteOptionEnum.adOptionUnspecified);
                if (Convert.ToInt64(recordsaffected) != 0)
                    Trace2Log($"Moved from ImgVarsModifiedTemp {recordsaffected.ToString()} recs into ImgVarModified");
                con.Execute("DELETE * FROM ImgVarsModifiedTemp ", out recordsaffected, (int)ADODB.ExecuteOptionEnum.adOptionUnspecified);
            }
            catch (Exception ex) { }
            try
            {
                con.Close();
                con = null;
            }
            catch { }

            //Here we have to change index variables
            int recordsFound = -1;
            bool bRemoveFailed = false;
            // Highest ID taken into the current batch. It is reset to -1 once a batch has been
            // fully removed from Temp. Otherwise the next batch query starts after it, so the same
            // IDs are not read again within this call.
            int lastVarID = -1; // new logic based on MaxID-TMP avoids abends

            // A SQL Server source is recognised by the SQLOLEDB provider in its connection string.
            // Such connections get impersonation around Open and read with WITH(NOLOCK).
            bool bIsSQL = ConnectionStringVars.IndexOf("Provider=SQLOLEDB;") > -1;

            CheckDirectory();
            bool continueIdx = true;
            // One iteration per batch. continueIdx is set again only when rows remained beyond the
            // 1000 taken, and finished ends the loop between batches.
            while (continueIdx && !finished)
            {
                using (FSDirectory _Directory = FSDirectory.Open(IndexPath))
                {
                    Recordset varsRecordSet = null;
                    Connection conVars = null;
                    Connection conMod  = null;
                    bool bVarsIsOpen = false;
                    bool bModIsOpen  = false;
                    StringBuilder builder = new StringBuilder();
                    int nCount = 0;
                    continueIdx = false;
                    bool recordsFoundOk = false;
                    Hashtable allIds = new Hashtable();
                    Dictionary<int, string> ImgDirs = new Dictionary<int, string>();
                    Trace2Log("Indexer: before opening ImgVarsModified DB");
                    try
                    {
                        conMod = new ADODB.ConnectionClass();
                        conMod.Open(ConnectionModTableString, "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
                        bModIsOpen = true;
                        Recordset modVarsRecordSet = new Recordset(); // retrieve all IDs from list
                        modVarsRecordSet.CursorType = CursorTypeEnum.adOpenKeyset;
                        modVarsRecordSet.ActiveConnection = conMod;
                        modVarsRecordSet.LockType = LockTypeEnum.adLockReadOnly;
                        // Ordering by ID makes the batch the lowest pending IDs and makes
                        // lastVarID the largest ID in the batch.
                        string sQry = "SELECT [$ID$] FROM ImgVarsModified ORDER BY [$ID$]";
                        if (lastVarID > -1)
                            sQry = String.Format("SELECT [$ID$] from ImgVarsModified WHERE [$ID$] > {0} ORDER BY [$ID$]", lastVarID);
                        modVarsRecordSet.Open(sQry, Missing.Value, CursorTypeEnum.adOpenUnspecified, LockTypeEnum.adLockUnspecified, (int)ADODB.ExecuteOptionEnum.adOptionUnspecified);
                        if (!modVarsRecordSet.EOF)
                        {
                            modVarsRecordSet.MoveFirst();
                            // recordsFound is fixed from the first batch's total count, so the
                            // percentage is measured against the queue as it was when this call
                            // started.
                            if (recordsFound == -1)
                                recordsFound = modVarsRecordSet.RecordCount;
                            // builder becomes a comma list such as 12,15,40 that is pasted into
                            // the IN clauses below. It holds only integers converted from the
                            // record set.
                            while (!modVarsRecordSet.EOF && (nCount < 1000))
                            {
                                int imgID = Convert.ToInt32(modVarsRecordSet.Fields[0].Value);
                                if (nCount > 0)
                                    builder.Append(",");
                                builder.Append(imgID.ToString());
                                lastVarID = imgID;
                                nCount++;
                                modVarsRecordSet.MoveNext();
                            }
                            if (!modVarsRecordSet.EOF)
                                continueIdx = true;
                        }
                        else if (recordsFound == -1)
                            recordsFound = 0;
                        Trace2Log(String.Format("Indexer:Records for Index = {0}", modVarsRecordSet.RecordCount));
                        modVarsRecordSet.Close();

                        // Parking step: the batch moves from ImgVarsModified into
                        // ImgVarsModifiedTemp before any indexing. If the pass dies, the recovery
                        // step at the top of the next call queues these IDs again.
                        if (builder.Length > 0)
                        {
                            //Get All Ids from Img convieniet str
                            try
                            {
                                object recordsaffected;
                                try
                                {
                                    conMod.Execute($"INSERT INTO ImgVarsModifiedTemp ([$ID$]) SELECT ImgVarsModified.[$ID$] FROM ImgVarsModified WHERE ImgVarsModified.[$ID$] IN ({builder}) AND ImgVarsModified.[$ID$] NOT IN (SELECT [$ID$] FROM  ImgVarsModifiedTemp ) ", out recordsaffected, (int)ADODB.ExecuteOptionEnum.adOptionUnspecified);
                                }
                                catch (Exception ex)
                                {
                                    // If the insert fails, Temp is rebuilt with its unique key,
                                    // dropping any old copy first. A key is also added to
                                    // ImgVarsModified where possible, and the insert is then
                                    // repeated; a failure of the repeat reaches the outer catch.
                                    Trace2Log($"Indexer: Instert into failed, Eventually  table not there so create first ImgVarsModifiedTemp one and try again");
                                    try {
                                        conMod.Execute("DROP TABLE ImgVarsModifiedTemp", out recordsaffected, (int)ADODB.ExecuteOptionEnum.adOptionUnspecified);
                                    }
                                    catch(Exception ex2)
                                    {
                                        System.Diagnostics.Trace.WriteLine(ex2.Message);
                                    }
                                    conMod.Execute("CREATE TABLE ImgVarsModifiedTemp ([$ID$] int)", out recordsaffected, (int)ADODB.ExecuteOptionEnum.adOptionUnspecified);
                                    conMod.Execute("CREATE UNIQUE INDEX PrimaryKey ON ImgVarsModifiedTemp ([$ID$]) WITH Primary", out recordsaffected, (int)ADODB.ExecuteOptionEnum.adOptionUnspecified);
                                    try {
                                        conMod.Execute("CREATE UNIQUE INDEX PrimaryKey ON ImgVarsModified ([$ID$]) WITH Primary", out recordsaffected, (int)ADODB.ExecuteOptionEnum.adOptionUnspecified);
                                    }
                                    catch (Exception ex2)
                                    {
                                        System.Diagnostics.Trace.WriteLine(ex2.Message);
                                    }
                                    conMod.Execute($"INSERT INTO ImgVarsModifiedTemp ([$ID$]) SELECT ImgVarsModified.[$ID$] FROM ImgVarsModified WHERE ImgVarsModified.[$ID$] IN ({builder}) AND ImgVarsModified.[$ID$] NOT IN (SELECT [$ID$] FROM  ImgVarsModifiedTemp ) ", out recordsaffected, (int)ADODB.ExecuteOptionEnum.adOptionUnspecified);
                                }
                                // The inserted and deleted counts are compared only for logging; a
                                // mismatch does not stop the batch.
                                conMod.Execute($"DELETE FROM ImgVarsModified where [$ID$]  in ({builder})", out object recsdeleted, (int)ADODB.ExecuteOptionEnum.adOptionUnspecified);
                                if (Convert.ToInt64(recordsaffected) != Convert.ToInt64(recsdeleted))
                                    Trace2Log("indexer: Can't delete records??");
                                try
                                {
                                    conMod.Close();
                                    bModIsOpen = false;
                                }
                                catch (Exception)
                                {
                                }

                                // Loads System and DirID for every batch ID into allIds, keyed by
                                // the ID as text. The distinct DirIDs are collected in strImgDirs,
                                // which is kept wrapped in commas, for example ",3,7,", so that
                                // searching for ",7," cannot match inside 17 or 70.
                                string strImgDirs = "";
                                string sImgConn = GetConnectionStringForTable("Img");
                                bool bIsSQL2 = sImgConn.IndexOf("Provider=SQLOLEDB;") > -1;
                                string imgWhere = "";

                                Connection conImg = new ADODB.ConnectionClass();
                                // Only the Open call sits between TryImpersonate and TryRevert;
                                // the queries that follow run after the revert.
                                if (bIsSQL2)
                                {
                                    imgWhere = " WITH(NOLOCK) ";
                                    StudioLineSQLDB.TryImpersonate();
                                }
                                conImg.Open(sImgConn, "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
                                if (bIsSQL2)
                                   StudioLineSQLDB.TryRevert();

                                Recordset imgRs = new Recordset(); // retrieve all IDs from list
                                imgRs.CursorType = CursorTypeEnum.adOpenKeyset;
                                imgRs.ActiveConnection = conImg;
                                imgRs.LockType = LockTypeEnum.adLockReadOnly;
                                string strQry = $"SELECT Img.[$ID$], Img.System, Img.DirID FROM Img {imgWhere} WHERE Img.[$ID$] IN ({builder}) ";

                                imgRs.Open(strQry, System.Reflection.Missing.Value, CursorTypeEnum.adOpenUnspecified, LockTypeEnum.adLockUnspecified, (int)ADODB.ExecuteOptionEnum.adOptionUnspecified);
                                if (!imgRs.EOF)
                                {
                                    strImgDirs += ",";
                                    imgRs.MoveFirst();
                                    while (!(imgRs.EOF))
                                    {
                                        FDirSystem inf = new FDirSystem { System = Convert.ToInt32(imgRs.Fields[1].Value), DirID = Convert.ToInt32(imgRs.Fields[2].Value), Id = Convert.ToInt64(imgRs.Fields[0].Value), Indexed = false };
                                        allIds.Add(imgRs.Fields[0].Value.ToString(), inf);
                                        try
                                        {
                                            if (strImgDirs.IndexOf($",{inf.DirID.ToString()},") < 0)
                                                strImgDirs += $"{inf.DirID.ToString()},";
                                        }
                                        catch (ArgumentException)
                                        {
                                        }

                                        imgRs.MoveNext();
                                    }
                                }
                                imgRs.Close();

                                Trace2Log(String.Format("Indexer:ImageItems with FDIR, System in mem", allIds.Count));
                                conImg.Close();

                                // Trimming leaves a plain list such as 3,7 for the ImgDirs IN
                                // clause. When no image rows were found, the list is empty and the
                                // folder query is skipped.
                                strImgDirs = strImgDirs.Trim(new char[] { ',' });
                                if (!string.IsNullOrEmpty(strImgDirs))
                                {
                                    string sImgDirsConn = GetConnectionStringForTable("ImgDirs");
                                    bool bIsSQL3 = sImgDirsConn.IndexOf("Provider=SQLOLEDB;") > -1;
                                    string imgDirsWhere = "";

                                    Connection conImgs = new ADODB.ConnectionClass();
                                    if (bIsSQL3)
                                    {
                                        StudioLineSQLDB.TryImpersonate();
                                        imgDirsWhere = " WITH(NOLOCK) ";
                                    }
                                    conImgs.Open(sImgDirsConn, "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
                                    if (bIsSQL3)
                                        StudioLineSQLDB.TryRevert();

                                    Recordset imgDirRs = new Recordset(); // retrieve all IDs from list
                                    imgDirRs.CursorType = CursorTypeEnum.adOpenKeyset;
                                    imgDirRs.ActiveConnection = conImgs;
                                    imgDirRs.LockType = LockTypeEnum.adLockReadOnly;
                                    string strQry2 = $"SELECT ImgDirs.[$ID$], ImgDirs.fdir FROM ImgDirs {imgDirsWhere} WHERE ImgDirs.[$ID$] IN ({strImgDirs}) ";

                                    imgDirRs.Open(strQry2, System.Reflection.Missing.Value, CursorTypeEnum.adOpenUnspecified, LockTypeEnum.adLockUnspecified, (int)ADODB.ExecuteOptionEnum.adOptionUnspecified);
                                    if (!imgDirRs.EOF)
                                    {
                                        imgDirRs.MoveFirst();
                                        while (!(imgDirRs.EOF))
                                        {
                                            // Maps each DirID to its folder path text. Images
                                            // whose folder is not found here get no full document
                                            // later.
                                            ImgDirs[Convert.ToInt32(imgDirRs.Fields[0].Value)] = imgDirRs.Fields[1].Value.ToString();
                                            imgDirRs.MoveNext();
                                        }
                                    }
                                    imgDirRs.Close();
                                    conImgs.Close();
                                }
                            }
                            catch (Exception ex)
                            {
                                Trace2Log("Indexer:Problems in managing the index tables!\n" + ex.Message + $"Stack: {ex.StackTrace}");
                            }
                        }
                        if (conMod != null && bModIsOpen)
                        {
                            try
                            {
                                conMod.Close();
                                bModIsOpen = false;
                            }
                            catch { }
                        }
                        // An empty queue ends the whole walk, not only this batch.
                        if (nCount == 0)
                        {
                            break;//no images to retrieve
                        }
                        conVars = new ADODB.ConnectionClass();
                        if (bIsSQL)
                        {
                            StudioLineDB.StudioLineSQLDB.TryImpersonate();
                        }
                        conVars.Open(GetConnectionStringForTable("ImgVars"), "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
                        bVarsIsOpen = true;
                        if (bIsSQL)
                        {
                            StudioLineDB.StudioLineSQLDB.TryRevert();
                        }

                        varsRecordSet = new Recordset(); // retrieve all IDs from list
                        varsRecordSet.CursorType = CursorTypeEnum.adOpenKeyset;
                        varsRecordSet.ActiveConnection = conVars;
                        varsRecordSet.LockType = LockTypeEnum.adLockReadOnly;
                        string strWhere = "";
                        if (bIsSQL)
                        {
                            strWhere = " WITH(NOLOCK) ";
                        }
                        // Variable rows come ordered by ImageID and then VarID. The grouping loop
                        // further down depends on all rows of one image being adjacent.
                        varsRecordSet.Open($"SELECT ImgVars.ImageID,ImgVars.Cont,ImgVars.VarID FROM ImgVars{strWhere} WHERE ImgVars.ImageID IN ({builder}) ORDER BY ImgVars.ImageID,ImgVars.VarID"
                            , Missing.Value, CursorTypeEnum.adOpenUnspecified, LockTypeEnum.adLockUnspecified, (int)ADODB.ExecuteOptionEnum.adOptionUnspecified);
                        // Marks that the query itself ran. An empty result can then still clear
                        // the batch from Temp, instead of being treated as a failed read.
                        recordsFoundOk = true;
                    }
                    catch (Exception ex)
                    {
                        if (bIsSQL)
                        {
                            StudioLineDB.StudioLineSQLDB.TryRevert();
                        }
                        Trace2Log("Unable to Open Query in indexer.cs\n" + ex.Message + "Stack: " + ex.StackTrace.ToString());
                    }

                    int iLastId = -1;
                    object[,] rows = null;
                    try
                    {
                        // GetRows returns a two-dimensional array indexed as [field, row]:
                        // rows[0,r] is ImageID, rows[1,r] is Cont and rows[2,r] is VarID. If the
                        // open above failed, varsRecordSet is null, the exception lands in this
                        // catch and rows stays null.
                        if (varsRecordSet.RecordCount != 0)
                        {
                            rows = (object[,])varsRecordSet.GetRows(-1, Missing.Value, Missing.Value);
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace2Log($"Indexer:{ex.Message}");
                        Trace2Log($"Indexer:{ex.StackTrace}");
                        rows = null;
                    }
                    if (varsRecordSet != null)
                        varsRecordSet.Close();
                    if (conVars != null && bVarsIsOpen)
                    {
                        try
                        {
                            conVars.Close();
                            bVarsIsOpen = false;
                        }
                        catch { }
                    }
                    if (rows != null)
                        Trace2Log(String.Format("Indexer: Rows read {0}", rows.GetLength(1)));
                    else
                        Trace2Log(String.Format("Indexer: No recs found for {0}", builder.ToString()));

                    // The writer uses the same analyzer as the parsers.
                    // DirectoryReader.Open(writer, false) gives a near-real-time snapshot without
                    // applying pending deletes, and the DocFreq checks below consult it to see
                    // whether an ID already has documents.
                    IndexWriterConfig iwConfig = new IndexWriterConfig(MATCHVERSION, CreateAnalyser());
                    try
                    {
                        using (IndexWriter writer = new IndexWriter(_Directory, iwConfig))
                        {
                            using (IndexReader rdrIx = DirectoryReader.Open(writer, false))
                            {
                                IndexSearcher searcher = new IndexSearcher(rdrIx);

                                var dateTime = DateTime.Now;

                                // iLastId starts at the first row's image so grouping begins with
                                // that image. With no rows, the batch is removed from Temp at once
                                // and the row loop does nothing.
                                if (rows != null && rows.GetLength(1) > 0)
                                {
                                    iLastId = Convert.ToInt32(rows[0, 0]);
                                }
                                else
                                {
                                    bRemoveFailed = true;
                                    if (recordsFoundOk)
                                    {
                                        Object recsDel = new Object();
                                        RemoveFromImgVarsModifiedTemp(builder.ToString(),ref recsDel);
                                    }
                                }

                                string sContent = "";
                                long allIdsCount = recordsFound;
                                long progressPercent = 0;
                                int deleteOldDocsIdxCnt = 0;
                                string totalIdx = "";
                                string[] allVals = new string[1000];
                                int maxID = 0;
                                try
                                {
                                    // Each image with DirID > -1 whose id has no document in the
                                    // snapshot gets a document holding only the stored id. Images
                                    // with DirID -1 are just marked as handled.
                                    foreach (DictionaryEntry kvp in allIds)
                                    {
                                        FDirSystem jj = kvp.Value as FDirSystem;
                                        if (!jj.Indexed)
                                        {
                                            if (jj.DirID > -1)
                                            {
                                                if (writer != null)
                                                {
                                                    Term item = new Term("id", jj.Id.ToString());

                                                    if (rdrIx.DocFreq(item) == 0)
                                                    {
                                                        Document doc = new Document
                                                        {
                                                            new StringField("id", jj.Id.ToString(), Field.Store.YES)
                                                        };
                                                        writer.AddDocument(doc);
                                                    }
                                                    jj.Indexed = true;
                                                }
                                            }
                                            else
                                                jj.Indexed = true;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Trace2Log("Error addin a record to writer (Lucene): " + ex.Message + " ");

                                }
                                try
                                {
                                    try
                                    {
                                        int iRowCount = 0;
                                        if (rows != null)
                                        {
                                            iRowCount = rows.GetLength(1);
                                        }
                                        int iRowCounter = 0;
                                        int iCurrentID = -1;
                                        string sCurrentCont = "";
                                        sContent = "";
                                        // The counter advances only while rows belong to iLastId.
                                        // The first row of the next image is left in place: the
                                        // finished image is flushed, iLastId moves on, and the
                                        // same row is read again. Rows (5,1),(5,2),(7,1) give: add
                                        // 5/1, add 5/2, see 7 and flush 5, add 7/1, reach the end
                                        // and flush 7.
                                        while (iRowCounter < iRowCount && !finished)
                                        {
                                            try
                                            {
                                                try
                                                {
                                                    iCurrentID = Convert.ToInt32(rows[0, iRowCounter]);
                                                    sCurrentCont = Convert.ToString(rows[1, iRowCounter]);
                                                }
                                                catch (Exception exl)
                                                {
                                                    Trace2Log("Indexer: the rows seems to be to small or invalid. Current Index:" + iRowCounter.ToString() + "\n" + exl.Message);
                                                    throw;
                                                }
                                                // NUL characters become spaces. A value that starts
                                                // with ';' has all its semicolons turned into
                                                // spaces, so a list-like value splits into separate
                                                // words.
                                                sCurrentCont = sCurrentCont.Replace("\0", " ");
                                                if ((sCurrentCont.Length>0) && (sCurrentCont[0]==';'))
                                                    sCurrentCont = sCurrentCont.Replace(";", " ");

                                                // separate digits from letters before passing content to lucene
                                                foreach (string sel in sCurrentCont.Split(' '))
                                                {
                                                    // For each word of two or more characters, a space
                                                    // is inserted at every switch between digits and
                                                    // non-digits, and the split form is appended while
                                                    // the original stays. abc123 adds "abc 123", and a1b
                                                    // adds "a 1 b", so both the joined term and the
                                                    // separate terms are indexed.
                                                    if (sel.Length > 1)
                                                    {
                                                        char current = sel[0];
                                                        int pos = 0;
                                                        bool bModified = false;
                                                        string replaced = sel;
                                                        foreach (char c in sel)
                                                        {
                                                            if (Char.IsDigit(c) && !Char.IsDigit(current))
                                                            {
                                                                // The second pos++ steps over the new space, so pos
                                                                // again points at c within replaced; the pos++ at
                                                                // the end of the loop then moves to the next
                                                                // character.
                                                                replaced = replaced.Insert(pos++, " ");
                                                                bModified = true;
                                                            }
                                                            if (!Char.IsDigit(c) && Char.IsDigit(current))
                                                            {
                                                                replaced = replaced.Insert(pos++, " ");
                                                                bModified = true;
                                                            }
                                                            current = c;
                                                            pos++;
                                                        }
                                                        if (bModified)
                                                            sCurrentCont += " "+replaced;
                                                    }
                                                }

                                                // Only rows of the image being collected are added
                                                // here. A row of the next image falls through to the
                                                // flush below.
                                                if (iCurrentID == iLastId)
                                                {
                                                    sContent += sCurrentCont + " || ";
                                                    int iVarId = Convert.ToInt32(rows[2, iRowCounter]);
                                                    // allVals has 1000 slots, so only VarIDs below 1000
                                                    // get fld and fsd fields. Larger ones are logged,
                                                    // and their text appears only in Cont.
                                                    if (iVarId < 1000)
                                                    {
                                                        // The text stored in the fld field is the raw
                                                        // database value read again from rows, not the
                                                        // cleaned sCurrentCont, with one trailing NUL
                                                        // removed.
                                                        string s = Convert.ToString(rows[1, iRowCounter]);
                                                        if (!string.IsNullOrEmpty(s) && (s[s.Length - 1] == 0))
                                                            s = s.Substring(0, s.Length - 1);

                                                        allVals[iVarId] = s;
                                                        maxID = Math.Max(maxID, iVarId);
                                                    }
                                                    else
                                                        Trace2Log($"Indexer: found suspect varid for image :{iVarId.ToString()}, {iCurrentID.ToString()}");

                                                    // Extra variants are appended to Cont: one with
                                                    // parentheses blanked and one with every listed
                                                    // symbol blanked. A value such as (a-b) can then
                                                    // also be found through a and b.
                                                    if (sCurrentCont.IndexOfAny(new char[] { '(', ')' }) > -1)
                                                    {
                                                        string t1 = sCurrentCont.Replace('(', ' ');
                                                        t1 = t1.Replace(')', ' ');
                                                        sContent += t1 + " ";
                                                    }
                                                    char[] arr = { '-', '+', '(', ')', '{', '}', '[', ']', '^', '"', '~', '*', '?', ':', '\\', '.', '!', '§', '$', '%', '&', '/', '@', '*', '#', ';' };
                                                    if (sCurrentCont.IndexOfAny(arr, 0) > -1)
                                                    {
                                                        sContent += WhiteOut(sCurrentCont, arr) + " ";
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                Trace2Log($"Got an exception in Lucene Indexing {ex.Message}");
                                                // A bad row flushes the current image and skips that
                                                // row, so one malformed row does not stop the batch.
                                                iCurrentID = -1;
                                                iRowCounter++;
                                            }

                                            if (iCurrentID == iLastId)
                                            {
                                                iRowCounter++;
                                            }
                                            // Past the last row, iCurrentID becomes -1. That
                                            // forces the flush of the final image and also
                                            // triggers the Temp clean-up below.
                                            if (iRowCounter >= iRowCount)
                                                iCurrentID = -1;

                                            // Existing documents for the finished id, as counted
                                            // in the snapshot, are deleted by term before the new
                                            // full document is added.
                                            if (iCurrentID != iLastId)
                                            {
                                                if (!boolTableExist)
                                                {
                                                    Term delTerm = new Term("id", iLastId.ToString());
                                                    if (rdrIx.DocFreq(delTerm) > 0)
                                                        writer.DeleteDocuments(delTerm);
                                                }
                                                if (!string.IsNullOrEmpty(sContent))
                                                {
                                                    FDirSystem fType = null;
                                                    try
                                                    {
                                                        fType = allIds[iLastId.ToString()] as FDirSystem;
                                                        string iID = null;
                                                        // A document is written only when the image is known
                                                        // and its folder path was found. Spaces in the path
                                                        // become '_' so the whole path stays one StringField
                                                        // term and can be matched by the Directory
                                                        // prefix queries.
                                                        if (fType != null && ImgDirs.TryGetValue(fType.DirID, out iID) && iID != null)
                                                        {
                                                            iID = iID.Replace(" ", "_");

                                                            int iSystem = fType.System;
                                                            int iDirID = fType.DirID;
                                                            // id is stored so search results can be mapped back
                                                            // to images. DirID and Directory are single
                                                            // untokenized terms used for filtering. Cont is
                                                            // analysed but not stored. Sys is stored as a 64-bit
                                                            // numeric field.
                                                            Document docAlt = new Document{
                                                                new StringField("id", iLastId.ToString(), Field.Store.YES),
                                                                new StringField("DirID", iDirID.ToString(), Field.Store.NO),
                                                                new TextField("Cont", sContent, Field.Store.NO),
                                                                new StringField("Directory", iID, Field.Store.NO),
                                                                new Int64Field("Sys", iSystem, Field.Store.YES)
                                                            };
                                                            // fld<N> is stored so Searcher can read it back for
                                                            // exact-match checks and SortVariables for its
                                                            // table; fsd<N> indexes the same text without
                                                            // storing it. Each slot is cleared as it is read so
                                                            // the next image starts empty, and maxID bounds the
                                                            // scan.
                                                            for (int i = 0; i < maxID+1; i++)
                                                            {
                                                                string valu = allVals[i];
                                                                if (!String.IsNullOrEmpty(valu))
                                                                {
                                                                    docAlt.Add(new TextField("fld" + i, valu, Field.Store.YES));
                                                                    docAlt.Add(new TextField("fsd" + i, valu, Field.Store.NO));
                                                                }
                                                                allVals[i] = null;
                                                            }
                                                            maxID = 0;
                                                            writer.AddDocument(docAlt);
                                                            sContent = "";
                                                        }
                                                        else
                                                            Trace2Log("indexer: record for ImgID " + iLastId.ToString() + " not found or Img is deleted!");
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Trace2Log("Indexer exception:" + ex.Message);
                                                    }
                                                    // totalIdx collects flushed IDs, for example "5,7,",
                                                    // for removal from Temp; the trailing comma is
                                                    // trimmed before use.
                                                    totalIdx += iLastId.ToString() + ",";
                                                    deleteOldDocsIdxCnt++;
                                                    RecordsDone++;
                                                }
                                                sContent = "";
                                                iLastId = iCurrentID;
                                                // Progress is reported only when the whole-number
                                                // percentage changes; 250 of 1000 queued images
                                                // gives 25. allIdsCount is the queue size taken from
                                                // the first batch, so later batches keep counting up
                                                // toward it.
                                                if (((int)((RecordsDone * 100) / allIdsCount)) != progressPercent)
                                                {
                                                    back.ReportProgress((int)((RecordsDone * 100) / allIdsCount));
                                                }
                                                progressPercent = (int)((RecordsDone * 100) / allIdsCount);

                                                /* Delete old Imgs */
                                                if ((deleteOldDocsIdxCnt > 1000) || (iCurrentID == -1) || finished)
                                                {
                                                    // After the last row the whole batch leaves Temp,
                                                    // images without variable rows too.
                                                    if (iRowCounter >= iRowCount)
                                                        totalIdx = builder.ToString();
                                                    totalIdx = totalIdx.TrimEnd(new char[] { ',' });

                                                    // Runs at the end of the rows, on stop, or after
                                                    // more than 1000 flushes. Only when exactly nCount
                                                    // rows are deleted does lastVarID go back to -1, so
                                                    // the next batch starts at the lowest remaining
                                                    // queued ID. Otherwise bRemoveFailed is set and the
                                                    // next query starts after lastVarID.
                                                    object recsDel = new Object();
                                                    if (!RemoveFromImgVarsModifiedTemp(totalIdx, ref recsDel))
                                                        bRemoveFailed = true;
                                                    deleteOldDocsIdxCnt = 0;
                                                    totalIdx = "";

                                                    if (!bRemoveFailed)
                                                    {
                                                        if (Convert.ToInt32(recsDel) == nCount)
                                                            lastVarID = -1;     // SetIdxRecsToDone succeeded, set marker to done
                                                        else
                                                            bRemoveFailed = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception exe)
                                    {
                                        // Any error outside the per-row catch is handled like a
                                        // damaged index. The rebuild flag is set, the index folder
                                        // is moved into the temporary folder and an empty one is
                                        // created. The flag leaves the rebuild to the next
                                        // IndexerPath assignment or to the service-mode flag check
                                        // in BuildIndex.
                                        Trace2Log("Indexer exception:" + exe.Message + "Stack: " + exe.StackTrace.ToString());
                                        // this kind of error means that the database is corrupt!
                                        SetRebuildRequired();
                                        SLAction sLAction = new SLAction();
                                        string tempDir = sLAction.GetStringValue(SLRoutedEventCommands.GetTempDir, "20Days");
                                        System.IO.Directory.Move(IndexPath, tempDir + "Lucene_" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.Ticks.ToString());
                                        System.IO.Directory.CreateDirectory(IndexPath);
                                    }
                                }
                                finally
                                {
                                    // Runs on every exit from the row processing and removes any
                                    // flushed IDs still listed. With an empty list, the call
                                    // returns false without touching the database.
                                    Object recsDel = new Object();
                                    if (!RemoveFromImgVarsModifiedTemp(totalIdx, ref recsDel))
                                        bRemoveFailed = true;
                                    deleteOldDocsIdxCnt = 0;

                                    if (conVars != null && bVarsIsOpen)
                                    {
                                        try
                                        {
                                            conVars.Close();
                                            bVarsIsOpen = false;
                                        }
                                        catch { }
                                    }
                                    if (conMod != null && bModIsOpen)
                                    {
                                        try
                                        {
                                            conMod.Close();
                                            bModIsOpen = false;
                                        }
                                        catch { }
                                    }
                                }
                            }
                        }
                        // Leaving the using blocks disposes the writer, which commits the added
                        // and deleted documents before the next batch opens a new writer. Errors
                        // while creating or committing the writer are logged and the loop goes on.
                        continue;
                    }
                    catch (Exception ex)
                    {
                        TraceLog.Logger($"Error in indexing {ex.Message}");
                        continue;
                    }
                }

            }
            // Hides the progress bar once the queue is empty or a stop was requested.
            back.ReportProgress(100);
        }

        /// <summary>
        /// Deletes the listed IDs from ImgVarsModifiedTemp and returns true only when the DELETE
        /// ran. recsDel receives ADO's affected-row count, which WalkTroughDB compares with the
        /// batch size. Empty input, or input containing anything other than digits, commas,
        /// whitespace and minus signs, returns false without a query, because the list is pasted
        /// into the IN clause.
        /// </summary>
        public bool RemoveFromImgVarsModifiedTemp(string strImages, ref object recsDel)
        {
            bool bRet = false;
            if (string.IsNullOrEmpty(strImages))
                return false;
            if (!Regex.IsMatch(strImages, @"^[0-9,\s-]*$"))
                return false;
            try
            {
                ADODB.ConnectionClass conStringVarsMod = new ADODB.ConnectionClass();
                conStringVarsMod.Open(ConnectionModTableString, "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
                conStringVarsMod.Execute($"DELETE FROM ImgVarsModifiedTemp WHERE [$ID$] in ({strImages})", out recsDel, (int)ADODB.ExecuteOptionEnum.adOptionUnspecified);
                bRet = true;
                conStringVarsMod.Close();

            }
            catch (Exception ex)
            {
                Trace2Log("Indexer can't delete\n" + ex.Message + "Stack: " + ex.StackTrace.ToString());
            }
            return bRet;
        }

        /// <summary>
        /// Takes the index folder's write lock for one pass. It deletes the application's lock
        /// file, which fails while another process holds it open, then recreates it exclusively and
        /// closes it, and then deletes Lucene's write.lock. It returns the closed stream as a
        /// token, or null when the path is empty or creation failed; any failure also touches the
        /// change marker.
        /// </summary>
        public FileStream LockIndexer()
        {
            FileStream slLock = null;
            if (!string.IsNullOrEmpty(IndexPath))
            {
                // Lucene DB exists, now Cheak for Lockingfile and create one if not present
                try
                {
                    string strLockFile = "";
                    string sz = IndexPath;
                    sz.TrimEnd(new char[] { '\\' });
                    strLockFile = sz + "\\StudioLineWrite.Lock";
                    string strLuceneLockFile = sz + "\\write.lock";
                    System.IO.File.Delete(strLockFile);
                    using (slLock = System.IO.File.Open(strLockFile, System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None))
                    {
                    }
                    System.IO.File.Delete(strLuceneLockFile);
                }
                catch (Exception ex)
                {
                    string s = ex.Message;

                    SetVariablesChanged();
                }
            }
            return slLock;
        }



        /// <summary>
        /// Closes the token, deletes the lock file and clears the caller's variable through ref, so
        /// BuildIndex can lock again later. A null token does nothing, and errors are ignored.
        /// </summary>
        public void UnlockIndexer(ref FileStream slLock)
        {
            if (slLock != null)
            {
                try
                {
                    slLock.Close();
                    slLock = null;
                    string sz = IndexPath;
                    sz.TrimEnd(new char[] { '\\' });
                    System.IO.File.Delete(sz + "\\StudioLineWrite.Lock");
                }
                catch { }
            }
        }

        /// <summary>
        /// Marks the index for rebuild with an empty flag file, creating the folder first.
        /// IsRebuildRequired consumes the flag, and the service mode of BuildIndex polls for it.
        /// </summary>
        private void SetRebuildRequired()
        {
            try
            {
                System.IO.Directory.CreateDirectory(IndexPath);
                string sz = IndexPath;
                sz.TrimEnd(new char[] { '\\' });
                sz += "\\StudioLine.RebuildIndex";
                File.Create(sz).Close();
                Trace2Log("Indexer: SetRebuildRequired");
            }
            catch
            {
                Trace2Log("Indexer: Could not set SetRebuildRequired");
            }
        }

        /// <summary>
        /// Reports and consumes the rebuild flag. The file is deleted when found, so only the first
        /// caller after SetRebuildRequired sees true.
        /// </summary>
        private bool IsRebuildRequired()
        {
            string sz = IndexPath;
            sz.TrimEnd(new char[] { '\\' });
            sz += "\\StudioLine.RebuildIndex";
            bool b =File.Exists(sz);
            if (b)
            {
                Trace2Log("Indexer: Lucene index was previously flagged for rebuild");
                try
                {
                    System.IO.File.Delete(sz);
                }
                catch (Exception)
                {
                }

            }
            return b;

        }

        /// <summary>
        /// Sets the change marker's timestamp to now. If that throws, the marker file is created
        /// with CreateNew and the time is set again. Every error is swallowed.
        /// </summary>
        public void SetVariablesChanged()
        {
            try
            {
                string strLockFile = "";
                string sz = IndexPath;
                sz.TrimEnd(new char[] { '\\' });
                strLockFile = sz + "\\StudioLineVars.Changed";
                try
                {
                    System.IO.Directory.SetLastWriteTimeUtc(strLockFile, DateTime.Now);
                }
                catch
                {
                    try
                    {
                        System.IO.File.Open(strLockFile, System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None).Close();
                        System.IO.Directory.SetLastWriteTimeUtc(strLockFile, DateTime.Now);
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                string s = ex.Message;

            }
        }

        /// <summary>
        /// Returns true once for each newer marker timestamp and remembers that timestamp, so
        /// repeated calls without a new SetVariablesChanged return false. A missing marker yields
        /// the file system's earliest time, which is older than the initial value, so the result is
        /// false.
        /// </summary>
        public bool GetVariablesChanged()
        {
            bool ret = false;
            string strLockFile = "";
            string sz = IndexPath;
            sz.TrimEnd(new char[] { '\\' });
            strLockFile = sz + "\\StudioLineVars.Changed";
            try
            {
                DateTime t = System.IO.Directory.GetLastWriteTimeUtc(strLockFile);
                if (t > _timeVariablesChanged)
                {
                    ret = true;
                    _timeVariablesChanged = t;
                }
            }
            catch { }
            return ret;
        }

        /// <summary>
        /// Wakes the worker about one second after the last call. Because the timer is restarted
        /// each time, several calls in quick succession set evtBusy only once.
        /// </summary>
        public void SomeIndexingToDo()
        {
            if (dispatcherTimer.IsEnabled)
                dispatcherTimer.Stop();
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            dispatcherTimer.Start();
        }

        /// <summary>
        /// Runs on the dispatcher thread; stopping after the first tick makes the timer one-shot.
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            evtBusy.Set();
            dispatcherTimer.Stop();
        }
        /// <summary>
        /// Worker loop run by the BackgroundWorker. After an initial report of 100, the thread
        /// lowers its priority and waits 10 seconds. Each pass then waits for a wake-up when a UI
        /// is attached, waits up to 25 × 100 ms = 2.5 s unless StartThrought is set, takes the
        /// folder lock, runs WalkTroughDB, and idles before the next pass.
        /// </summary>
        public void BuildIndex(object sender, DoWorkEventArgs e)
        {
            Trace2Log("Indexer: BuildIndex Thread started");
            back.ReportProgress(100);
            // Only possible for StudioLineServices
            FileStream slLock = null;
            if (_ServiceFunc != null)
            {
                // The callback receives code 1 together with a start message.
                _ServiceFunc(_ServiceFuncData, 1, "Indexer: BuildIndex Thread started");
            }
            System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.BelowNormal;
            if (System.Threading.Thread.CurrentThread.Name == null) System.Threading.Thread.CurrentThread.Name = ("LuceneIndexThread");
            System.Threading.Thread.Sleep(10000);
            while (!finished)
            {
                try
                {
                    /* AM: we should stop the indexer if the databaseview is busy! */
                    if (IndexerProgress != null && Parent != null)
                    {
                        WorkingState.Wait();
                        // Ask database view if it is busy, wait here until database view signals that it is not busy anymore!
                        evtBusy.WaitOne();
                    }
                    if (finished)
                    {
                        break;
                    }
                    // A return of 0 for code 2 ends the worker loop.
                    if (_ServiceFunc != null && _ServiceFunc(_ServiceFuncData, 2, "") == 0)
                    {
                        break;
                    }
                    /*
                     * AM: we will try to wait at least 2 seconds or look for an "interrupt" flag. 
                     */
                    for (int q = 0; q < 25 && !StartThrought; q++)
                    {
                        System.Threading.Thread.Sleep(100);
                    } // Stupid but simplest way to interrupt the wait-loop
                    StartThrought = false; // Flag was set by someone but we could not evaluate him in the loop
                    /* BEGIN Index-Handling-Block */
                    evtIndexed.Reset();
                    // evtIndexed stays reset for the whole pass and is set again afterwards, so
                    // IsIndexerRunning callers are released when the pass ends.
                    try
                    {
                        // A lock left from the previous pass is released and taken again, so a
                        // lock kept in service mode is renewed on each pass. Without a lock,
                        // WalkTroughDB is skipped for this pass.
                        UnlockIndexer(ref slLock);
                        if (slLock == null)
                        {
                            slLock = LockIndexer();
                        }

                        if (slLock != null)
                        {
                            WalkTroughDB();
                        }

                        // In UI mode the lock is released right after the pass. In service mode it
                        // stays until the next pass or until the worker exits.
                        if (_ServiceFunc == null)
                        {
                            UnlockIndexer(ref slLock);
                        }
                    }
                    catch (Exception exi)
                    {
                        // On failure of a pass, the re-index hint is shown, the flag is set, the
                        // index folder is moved into the temporary folder and IndexerPath is
                        // assigned again. The setter then finds the flag and calls ReBuildIndex to
                        // re-queue images.
                        Trace2Log(exi.Message);
                        back.ReportProgress(0, "ShowMessage");
                        SetRebuildRequired();
                        SLAction sLAction = new SLAction();
                        string tempDir = sLAction.GetStringValue(SLRoutedEventCommands.GetTempDir, "20Days");
                        UnlockIndexer(ref slLock);
                        System.IO.Directory.Move(IndexPath, tempDir + "Lucene_" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.Ticks.ToString());
                        System.IO.Directory.CreateDirectory(IndexPath);
                        IndexerPath = IndexPath;
                    }
                    // Reached after a successful pass or after the recovery above. An exception
                    // thrown by the recovery itself skips this line and is caught by the outer
                    // handler.
                    evtIndexed.Set();
                    /* END Index-Handling-Block */
                }
                catch (Exception ex)
                {
                    Trace2Log("Indexer got exception:" + ex.Message + "Stack: " + ex.StackTrace.ToString());
                }
                // Idle phase before the next pass: 100 × 100 ms = 10 s with a UI, or 600 × 1000 ms
                // = 10 min in service mode. StartThrought, finished or a pending rebuild flag end
                // it early.
                int tests = 100;
                int waittime = 100;
                bool ChkChangedSvr = false;
                bool rebuildRequired = false;
                if (_ServiceFunc != null)
                {
                    // A positive answer to code 3 switches the idle phase to watching the change
                    // marker.
                    ChkChangedSvr = _ServiceFunc(_ServiceFuncData, 3, "") > 0;
                    waittime = 1000;
                    tests = 600;
                    rebuildRequired = System.IO.File.Exists(IndexPath.TrimEnd(new char[] { '\\' }) + "\\StudioLine.RebuildIndex");
                }
                for (int zz = 0; zz < tests && !StartThrought; zz++)
                {
                    if (finished)
                    {
                        break;
                    }

                    if (rebuildRequired)
                        break;
                    if (_ServiceFunc != null)
                    {
                        if (ChkChangedSvr)
                        {
                            // The marker is checked every fourth second. Once it has changed, the
                            // loop waits in 1 s steps while it keeps changing, for up to 30 s,
                            // then waits 2 s more and starts a pass, so a burst of edits is
                            // indexed together.
                            if (zz > 0 && zz % 4 == 0)
                            {
                                int Tries = 0;
                                while (GetVariablesChanged() && Tries < 30 && !finished)
                                {
                                    System.Threading.Thread.Sleep(1000);
                                    Tries++;
                                }
                                if (Tries > 0)
                                {
                                    if (finished)
                                        break;
                                    System.Threading.Thread.Sleep(2000);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (waittime > 100)
                                if (zz > 0 && zz % 60 == 0)
                                {
                                    // Without marker watching, code 3 is asked again every 60 s. A
                                    // positive answer starts a pass at once, and the rebuild flag
                                    // is read again at the same time.
                                    if (_ServiceFunc(_ServiceFuncData, 3, "") > 0)
                                    {
                                        break;
                                    }
                                    rebuildRequired = System.IO.File.Exists(IndexPath.TrimEnd(new char[] { '\\' }) + "\\StudioLine.RebuildIndex");
                                }
                        }
                    }

                    System.Threading.Thread.Sleep(waittime);
                }
                //Lets do the rebuild of the index...
                if (rebuildRequired)
                {
                    // With the flag present, code 4 goes to the callback. A positive return ends
                    // the worker; otherwise the loop continues with the next pass.
                    if (_ServiceFunc != null && _ServiceFunc(_ServiceFuncData, 4, "") > 0)
                    {
                        break;
                    }
                }
            }
            // Releases any lock still held and sets done last, which lets StopIndexer and the
            // finalizer return.
            UnlockIndexer(ref slLock);
            done = true;
        }

        /// <summary>
        /// Creates a new Jet 4 Access file (Engine Type=5) with a table of an integer ImageID and a
        /// double HitScore column. It returns the catalog's open connection, or null if creating
        /// the file or the table fails.
        /// </summary>
        private ADODB.Connection CreateNewAccessDatabase(string fileName, string strTableName)
        {
            ADODB.Connection connection = null;
            ADOX.Catalog catalog = new CatalogClass();
            ADOX.Table table = new TableClass();
            table.Name = strTableName;
            table.Columns.Append("ImageID", ADOX.DataTypeEnum.adInteger);
            table.Columns.Append("HitScore", ADOX.DataTypeEnum.adDouble);
            try
            {
                catalog.Create("Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=" + fileName + "; Jet OLEDB:Engine Type=5");
                catalog.Tables.Append(table);
                connection = catalog.ActiveConnection as ADODB.Connection;
            }
            catch (Exception ex)
            {
                connection = null;
            }
            return connection;
        }

        /// <summary>
        /// Same as CreateNewAccessDatabase, except that the second column is a long Unicode text
        /// column named Cont.
        /// </summary>
        private ADODB.Connection CreateNewSortedAccessDatabase(string fileName, string strTableName)
        {
            ADODB.Connection connection = null;
            ADOX.Catalog catalog = new CatalogClass();
            ADOX.Table table = new TableClass();
            table.Name = strTableName;
            table.Columns.Append("ImageID", ADOX.DataTypeEnum.adInteger);
            table.Columns.Append("Cont", ADOX.DataTypeEnum.adLongVarWChar);
            try
            {
                catalog.Create("Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=" + fileName + "; Jet OLEDB:Engine Type=5");
                catalog.Tables.Append(table);
                connection = catalog.ActiveConnection as ADODB.Connection;
            }
            catch (Exception ex)
            {
                connection = null;
            }
            return connection;
        }

        /// <summary>
        /// Puts a backslash before each character found in the special list unless it appears in
        /// strDoNotEscapeChars. For example, a+b* with * exempt gives a\+b*.
        /// </summary>
        public static string DoLuceneEscapes(string str, string strDoNotEscapeChars)
        {
            string strRet = "";
            string[] strSpecialChars = { "+", "-", "&&", "||", "!", "(", ")", "{", "}", "[", "]", "^", "\"", "~", "*", "?", ":", "\\", };
            for (int i = 0; i < str.Length; i++)
            {
                string s = new string(str[i], 1);
                if (strDoNotEscapeChars.IndexOf(s) < 0)
                {
                    foreach (string sel in strSpecialChars)
                    {
                        if (s == sel)
                        {
                            strRet += "\\";
                            break;
                        }
                    }
                }
                strRet += s;
            }
            return strRet;
        }
        /// <summary>
        /// Turns backticks, acute accents and double quotes into apostrophes, then replaces
        /// query-syntax symbols with spaces; a+b´c becomes a b'c.
        /// </summary>
        public static string normalizeSpecialChars(string str)
        {
            str = str.Replace("`", "'");
            str = str.Replace("´", "'");
            str = str.Replace("\"", "'");
            string[] strSpecialChars = { "+", "-", "&&", "||", "!", "(", ")", "{", "}", "[", "]", "^", "\"", "~", ":", "\\", };
            foreach (string sel in strSpecialChars)
            {
                str = str.Replace(sel, " ");
            }
            return str;
        }
        /// <summary>
        /// Parses the text against Cont and searches the shared reader, collecting up to one
        /// million hits. It returns TotalHits, which counts every match even beyond that cap.
        /// </summary>
        private int FindWith(string strSearch)
        {
            CheckLuceneReader();
            using (Analyzer analyzer = new CaseInsensitiveWhitespaceAnalyzer())
            {
                IndexSearcher srh = new IndexSearcher(_Reader);
                QueryParser parser = new QueryParser(MATCHVERSION, "Cont", analyzer);
                Query query = parser.Parse(strSearch); // Just work around of strange implementation...
                TopDocs rDocs = srh.Search(query, 1000000);
                Trace2Log(string.Format("Lucene: Found {0} items for query: {1}", rDocs.TotalHits, strSearch));
                return rDocs.TotalHits;
            }
        }



        private void ShowHintWindow(string Message)
        {

        }

        /// <summary>
        /// The terms are lower-cased by hand to match the analyzer's LowerCaseFilter, because the
        /// TermQuery and SpanQuery terms built here bypass analysis. ids selects fld&lt;N&gt;
        /// fields, and null means Cont. The output follows the same modes as Searcher.
        /// </summary>
        public string Searcher2(string[] phrases, string dir, List<int> ids, string strResultDBFilePath, string strResultTableName, string strResultAsImageListSep = "")
        {
            List<string> strFlds = new List<string>();
            if (ids != null)
            {
                foreach (int id in ids)
                {
                    strFlds.Add("fld" + id.ToString());
                }
            }
            else
            {
                strFlds.Add("Cont");
            }


            using (IndexReader rdrlocal = DirectoryReader.Open(FSDirectory.Open(IndexPath)))
            {
                Analyzer analyzer = new CaseInsensitiveWhitespaceAnalyzer();
                IndexSearcher searcher = new IndexSearcher(rdrlocal);

                /*
                 * every phrase must match in at least one of the fields (fldx for all ids, or Cont if ids is null),
                 * and the directory must match as well when one is given
                 */
                var mainQuery = new BooleanQuery();

                foreach (string strPhrase in phrases)
                {
                    BooleanQuery bq = new BooleanQuery();
                    // Splits on space, dot, hyphen and comma; "New-York 2016" gives new, york and
                    // 2016, which become an ordered span query. A single word becomes a term,
                    // wildcard or slash query instead.
                    string[] arrPhrase = strPhrase.ToLower().Split(new char[] {' ', '.', '-', ','}, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string fld in strFlds)
                    {
                        if (arrPhrase.Length > 1)
                        {
                            Query pq = createPhraseQuery(arrPhrase, fld);
                            bq.Add(pq, Occur.SHOULD);
                        }
                        else
                        {
                            Query spi = createNormalQuery(arrPhrase[0], fld);
                            bq.Add(spi, Occur.SHOULD);
                        }
                    }
                    mainQuery.Add(bq, Occur.MUST);
                }
                // The Directory value is indexed with '_' in place of spaces. A prefix match
                // includes subfolders and keeps each backslash of the path as it is.
                if (!string.IsNullOrEmpty(dir))
                    mainQuery.Add(new PrefixQuery(new Term("Directory", dir.Replace(' ', '_'))), Occur.MUST);
                // Up to 1,200,000 top hits are collected, and allCnt is the total match count.
                TopDocs docs = searcher.Search(mainQuery, 1200000);
                int allCnt = docs.TotalHits;
                Trace2Log(string.Format("Lucene: Found {0} items for query: {1}", docs.TotalHits, phrases));
                var builder = new System.Text.StringBuilder();
                string strFilteredIds = "";
                // With neither a path nor a separator, a random name in the temp folder gets an
                // .mdb extension, and that path is what the method returns. With a separator and
                // no path, the result is the ID list instead.
                if (string.IsNullOrEmpty(strResultDBFilePath))
                {
                    if (string.IsNullOrEmpty(strResultAsImageListSep))
                    {
                        string strTemp = Path.GetTempPath();
                        string strName = Path.GetRandomFileName();
                        strFilteredIds = strTemp + strName + ".mdb";
                    }
                }
                else
                {
                    strFilteredIds = strResultDBFilePath;
                }
                string strTableName = "Filtered";
                if (!string.IsNullOrEmpty(strResultTableName))
                {
                    strTableName = strResultTableName;
                }
                ADODB.Connection conResult = null;
                Recordset rst = null;
                if (!string.IsNullOrEmpty(strFilteredIds))
                {
                    // The new file's own connection is closed and the file is reopened with
                    // Database Locking Mode=0 and locale 1033. The table opens as keyset with
                    // optimistic locking so AddNew can write rows, and an open failure is shown in
                    // a message box.
                    conResult = CreateNewAccessDatabase(strFilteredIds, strTableName);
                    conResult.Close();
                    string strConnectionResults = $"Provider=Microsoft.Jet.OLEDB.4.0;Data Source= {strFilteredIds};Jet OLEDB:Database Locking Mode=0;Locale Identifier=1033";
                    conResult = new ADODB.ConnectionClass();
                    conResult.Open(strConnectionResults, "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
                    rst = new Recordset();
                    try
                    {
                        rst.CursorType = CursorTypeEnum.adOpenKeyset;
                        rst.ActiveConnection = conResult;
                        rst.LockType = LockTypeEnum.adLockOptimistic;
                        rst.Open(strTableName, Missing.Value, CursorTypeEnum.adOpenUnspecified, LockTypeEnum.adLockUnspecified, (int)ADODB.ExecuteOptionEnum.adOptionUnspecified);
                    }
                    catch (Exception ex)
                    {
                        SLMsgBox.Show(ex.Message);
                    }
                }
                object[] Val = { "ImageID", "HitScore" };

                // Each hit becomes an ImageID/HitScore row or is appended to the list; errors on
                // single hits are ignored.
                for (int i = 0; i < allCnt; i++)
                {
                    try
                    {
                        int CorrectHit = 1;
                        Document doc = searcher.Doc(docs.ScoreDocs[i].Doc);
                        if (CorrectHit > 0)
                        {
                            if (rst != null)
                                rst.AddNew(Val, new object[] { Convert.ToInt32(doc.Get("id")), docs.ScoreDocs[i].Score });
                            else
                            {
                                var id = doc.Get("id");
                                builder.Append(id);
                                builder.Append(strResultAsImageListSep);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (rst == null)
                    strFilteredIds = builder.ToString();
                // The trailing separator is cut when the result is longer than one separator. IDs
                // 5 and 7 with ";" give 5;7;, which is returned as 5;7.
                if (!string.IsNullOrEmpty(strResultAsImageListSep) && strFilteredIds.Length > strResultAsImageListSep.Length)
                {
                    strFilteredIds = strFilteredIds.Substring(0, strFilteredIds.Length - strResultAsImageListSep.Length);
                }
                if (rst != null)
                {
                    rst.Close();
                }
                if (conResult != null)
                {
                    conResult.Close();
                }
                return strFilteredIds;
            }
        }

        /// <summary>
        /// Returns a SpanNearQuery that requires the words in order, with at most offSet positions
        /// between them: 1 normally, 3 once a word contains '/'. Words with * or ? become wrapped
        /// wildcard spans. A word such as 12/24 adds 12 and 24 as separate spans, since the
        /// tokenizer splits on '/'.
        /// </summary>
        public static Query createPhraseQuery(string[] phraseWords, string field)
        {
            List<SpanQuery> sqs = new List<SpanQuery>();
            BooleanQuery boolQuery = new BooleanQuery();
            int offSet = 1;
            for (int i = 0; i < phraseWords.Length; i++)
            {
                if (phraseWords[i].IndexOfAny(new[] { '*', '?' }) > -1)
                {
                    var wq = new WildcardQuery(new Term(field, phraseWords[i]));
                    sqs.Add(new SpanMultiTermQueryWrapper<WildcardQuery>(wq));
                }
                else
                {
                    if (!string.IsNullOrEmpty(phraseWords[i]))
                        if (phraseWords[i].IndexOf('/') > -1)
                        {
                            offSet = 3;
                            string[] parts = phraseWords[i].Split(new char[] { '/' });
                            RegexpQuery rq = new RegexpQuery(new Term(field, "//"));
                            foreach (string arr in parts)
                            {
                                sqs.Add(new SpanTermQuery(new Term(field, arr)));
                            }
                        }
                        else
                            sqs.Add(new SpanTermQuery(new Term(field, phraseWords[i])));
                }
            }
            Query sq = new SpanNearQuery(sqs.ToArray(), offSet, true);
            if (boolQuery.Clauses.Count() > 0)
            {
                boolQuery.Add(sq, Occur.SHOULD);
                return boolQuery;
            }
            return sq;
        }

        /// <summary>
        /// Wildcard words give a WildcardQuery. Words containing '/' give a BooleanQuery of
        /// optional clauses, one TermQuery per part with a RegexpQuery on "//" between parts, so
        /// any one of them can match. Other words give a plain TermQuery. For example, 12/24
        /// matches documents containing 12 or 24.
        /// </summary>
        public static Query createNormalQuery(string phrase, string field)
        {
            Query normalQuery = null;
            if (phrase.IndexOfAny(new[] { '*', '?' }) > -1)
            {
                normalQuery = new WildcardQuery(new Term(field, phrase));
            }
            else
            {
                if (phrase.IndexOf('/') > -1)
                {
                    string[] parts = phrase.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    BooleanQuery boolQuery = new BooleanQuery();
                    for (int i = 0; i < parts.Length; i++)
                    {
                        boolQuery.Add(new TermQuery(new Term(field, parts[i])), Occur.SHOULD);
                        if (i < parts.Length - 1)
                        {
                            boolQuery.Add(new RegexpQuery(new Term(field, "//")), Occur.SHOULD);
                        }
                    }
                    return boolQuery;
                }
                normalQuery = new TermQuery(new Term(field, phrase));
            }
            return normalQuery;
        }
        /// <summary>
        /// Parses strSearch against Cont, or against fldN for each given VarID, and returns up to
        /// MaxResults hits. When exactMatches is given, a hit is kept only if the stored field text
        /// contains every string. A dir keeps only hits under that folder.
        /// </summary>
        public string Searcher(string strSearch, string strResultDBFilePath, string strResultTableName, string strResultAsImageListSep, System.Collections.Generic.List<int> flds = null, System.Collections.Generic.List<string> exactMatches = null, string dir = null)
        {
            // A fresh reader per call sees the index as last committed, independent of the shared
            // _Reader.
            using (IndexReader rdrlocal = DirectoryReader.Open(FSDirectory.Open(IndexPath)))
            {
                List<string> strFlds = new List<string>();
                if (flds != null)
                {
                    foreach (int id in flds)
                    {
                        strFlds.Add("fld" + id.ToString());
                    }
                }
                Analyzer analyzer = CreateAnalyser();
                IndexSearcher searcher = new IndexSearcher(rdrlocal);
                QueryParser parser = null;
                // Without flds the query is parsed against Cont. With flds, unqualified terms are
                // searched in every listed fld<N> field.
                if (flds == null)
                {
                    parser = new QueryParser(MATCHVERSION, "Cont", analyzer);
                }
                else
                {
                    parser = new MultiFieldQueryParser(MATCHVERSION, strFlds.ToArray(), analyzer);
                }
                TopDocs _docs2 = null;
                Query qry = parser.Parse(strSearch); // Just work around of strange implementation...
                // The folder is matched as a prefix term, as in Searcher2: the parser would
                // lower-case and unescape the path, which is indexed verbatim.
                if (!string.IsNullOrEmpty(dir))
                    qry = new BooleanQuery { { qry, Occur.MUST }, { new PrefixQuery(new Term("Directory", dir.Replace(' ', '_'))), Occur.MUST } };
                // At most MaxResults hits, that is 100000, are collected.
                TopDocs _docs = searcher.Search(qry, MaxResults);
                Trace2Log(string.Format("Lucene: Found {0} items for query: {1}", _docs.TotalHits, strSearch));
                string strFilteredIds = "";
                // A given path is filled as an Access file and returned. No path and no separator
                // gives a random temp .mdb whose path is returned. No path with a separator
                // returns the ID list instead.
                if (string.IsNullOrEmpty(strResultDBFilePath))
                {
                    if (string.IsNullOrEmpty(strResultAsImageListSep))
                    {
                        string strTemp = Path.GetTempPath();
                        string strName = Path.GetRandomFileName();
                        strFilteredIds = strTemp + strName + ".mdb";
                    }
                }
                else
                {
                    strFilteredIds = strResultDBFilePath;
                }
                string strTableName = "Filtered";
                if (!string.IsNullOrEmpty(strResultTableName))
                {
                    strTableName = strResultTableName;
                }
                ADODB.Connection conResult = null;
                Recordset rst = null;
                if (!string.IsNullOrEmpty(strFilteredIds))
                {
                    conResult = CreateNewAccessDatabase(strFilteredIds, strTableName);
                    conResult.Close();
                    string strConnectionResults = $"Provider=Microsoft.Jet.OLEDB.4.0;Data Source= {strFilteredIds};Jet OLEDB:Database Locking Mode=0;Locale Identifier=1033";
                    conResult = new ADODB.ConnectionClass();
                    conResult.Open(strConnectionResults, "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
                    rst = new Recordset();
                    try
                    {
                        rst.CursorType = CursorTypeEnum.adOpenKeyset;
                        rst.ActiveConnection = conResult;
                        rst.LockType = LockTypeEnum.adLockOptimistic;
                        rst.Open(strTableName, Missing.Value, CursorTypeEnum.adOpenUnspecified, LockTypeEnum.adLockUnspecified, (int)ADODB.ExecuteOptionEnum.adOptionUnspecified);
                    }
                    catch (Exception ex)
                    {
                        SLMsgBox.Show(ex.Message);
                    }
                }
                object[] Val = { "ImageID", "HitScore" };
                if (_docs2 != null)
                {
                    for (int i = 0; i < _docs2.TotalHits; i++)
                    {
                        try
                        {
                            Document doc = searcher.Doc(_docs2.ScoreDocs[i].Doc);
                            if (rst != null)
                                rst.AddNew(Val, new object[] { Convert.ToInt32(doc.Get("id")), _docs2.ScoreDocs[i].Score });
                            else
                            {
                                int id = Convert.ToInt32(doc.Get("id"));
                                strFilteredIds += Convert.ToString(id) + strResultAsImageListSep;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                for (int i = 0; i < Math.Min(MaxResults, _docs.TotalHits); i++)
                {
                    try
                    {
                        bool bCorrectHit = true;
                        Document doc = searcher.Doc(_docs.ScoreDocs[i].Doc);
                        // With exactMatches, the stored text of each searched field, or of Cont
                        // when no field was given, is checked with case-sensitive IndexOf. Matches
                        // are counted across all fields together, and the hit is kept once the
                        // count reaches the number of strings; for example, two strings found in
                        // fld3 and fld7 keep it.
                        if (exactMatches != null && exactMatches.Count > 0)
                        {
                            bCorrectHit = false;
                            if(strFlds.Count == 0)
                                strFlds.Add("Cont");
                            int nCount = 0;
                            foreach (string strFld in strFlds)
                            {
                                string strContent = doc.Get(strFld);
                                if (strContent != null )
                                {
                                    for (int ie = 0; ie < exactMatches.Count; ie++)
                                    {
                                        if (strContent.IndexOf(exactMatches[ie]) > -1)
                                        {
                                            nCount++;
                                            if (nCount == exactMatches.Count)
                                            {
                                                bCorrectHit = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (bCorrectHit)
                        {
                            if (rst != null)
                                rst.AddNew(Val, new object[] { Convert.ToInt32(doc.Get("id")), _docs.ScoreDocs[i].Score });
                            else
                            {
                                int id = Convert.ToInt32(doc.Get("id"));
                                strFilteredIds += Convert.ToString(id) + strResultAsImageListSep;
                            }
                        }
                    }
                    catch (ThreadAbortException)
                    { // aborted search threads release their resources here
                        if (rst != null)
                        {
                            rst.Close();
                        }
                        if (conResult != null)
                        {
                            conResult.Close();
                        }
                        Monitor.Exit(_indexReaderLock);
                    }
                    catch (Exception)
                    {
                    }
                }
                if (!string.IsNullOrEmpty(strResultAsImageListSep) && strFilteredIds.Length > strResultAsImageListSep.Length)
                {
                    strFilteredIds = strFilteredIds.Substring(0, strFilteredIds.Length - strResultAsImageListSep.Length);
                }
                if (rst != null)
                {
                    rst.Close();
                }
                if (conResult != null)
                {
                    conResult.Close();
                }
                return strFilteredIds;
            }
        }
        /// <summary>
        /// Parses strSearch with fld0 and fld1 as default fields, collects up to one million hits
        /// and writes every hit to the same outputs as Searcher, with no exact-match filtering.
        /// </summary>
        public string SearcherMultiFields(string strSearch, string strResultDBFilePath, string strResultTableName, string strResultAsImageListSep, string strExactMatch = "")
        {
            using (IndexReader rdrlocal = DirectoryReader.Open(FSDirectory.Open(IndexPath)))
            {
                Analyzer analyzer = CreateAnalyser();
                IndexSearcher searcher = new IndexSearcher(rdrlocal);
                string[] flds = { "fld0", "fld1" };
                QueryParser parser = new MultiFieldQueryParser(MATCHVERSION, flds, analyzer);
                TopDocs EMdocs = null;
                Query qry = parser.Parse(strSearch); // Just work around of strange implementation...
                TopDocs docs = searcher.Search(qry, 1000000);
                Trace2Log(string.Format("Lucene: Found {0} items for query: {1}", docs.TotalHits, strSearch));
                string strFilteredIds = "";
                if (string.IsNullOrEmpty(strResultDBFilePath))
                {
                    if (string.IsNullOrEmpty(strResultAsImageListSep))
                    {
                        string strTemp = Path.GetTempPath();
                        string strName = Path.GetRandomFileName();
                        strFilteredIds = strTemp + strName + ".mdb";
                    }
                }
                else
                {
                    strFilteredIds = strResultDBFilePath;
                }
                string strTableName = "Filtered";
                if (!string.IsNullOrEmpty(strResultTableName))
                {
                    strTableName = strResultTableName;
                }
                ADODB.Connection conResult = null;
                Recordset rst = null;
                if (!string.IsNullOrEmpty(strFilteredIds))
                {
                    conResult = CreateNewAccessDatabase(strFilteredIds, strTableName);
                    conResult.Close();
                    string strConnectionResults = $"Provider=Microsoft.Jet.OLEDB.4.0;Data Source= {strFilteredIds};Jet OLEDB:Database Locking Mode=0;Locale Identifier=1033";
                    conResult = new ADODB.ConnectionClass();
                    conResult.Open(strConnectionResults, "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
                    rst = new Recordset();
                    try
                    {
                        rst.CursorType = CursorTypeEnum.adOpenKeyset;
                        rst.ActiveConnection = conResult;
                        rst.LockType = LockTypeEnum.adLockOptimistic;
                        rst.Open(strTableName, Missing.Value, CursorTypeEnum.adOpenUnspecified, LockTypeEnum.adLockUnspecified, (int)ADODB.ExecuteOptionEnum.adOptionUnspecified);
                    }
                    catch (Exception ex)
                    {
                        SLMsgBox.Show(ex.Message);
                    }
                }
                object[] Val = { "ImageID", "HitScore" };
                if (EMdocs != null)
                {
                    for (int i = 0; i < EMdocs.TotalHits; i++)
                    {
                        try
                        {
                            Document doc = searcher.Doc(EMdocs.ScoreDocs[i].Doc);
                            if (rst != null)
                                rst.AddNew(Val, new object[] { Convert.ToInt32(doc.Get("id")), EMdocs.ScoreDocs[i].Score });
                            else
                            {
                                int id = Convert.ToInt32(doc.Get("id"));
                                strFilteredIds += Convert.ToString(id) + strResultAsImageListSep;
                            }

                        }
                        catch (Exception)
                        {

                        }
                    }
                }
                for (int i = 0; i < docs.TotalHits; i++)
                {
                    try
                    {
                        Document doc = searcher.Doc(docs.ScoreDocs[i].Doc);
                        if (rst != null)
                            rst.AddNew(Val, new object[] { Convert.ToInt32(doc.Get("id")), docs.ScoreDocs[i].Score });
                        else
                        {
                            int id = Convert.ToInt32(doc.Get("id"));
                            strFilteredIds += Convert.ToString(id) + strResultAsImageListSep;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (!string.IsNullOrEmpty(strResultAsImageListSep) && strFilteredIds.Length > strResultAsImageListSep.Length)
                {
                    strFilteredIds = strFilteredIds.Substring(0, strFilteredIds.Length - strResultAsImageListSep.Length);
                }
                if (rst != null)
                {
                    rst.Close();
                }
                if (conResult != null)
                {
                    conResult.Close();
                }
                return strFilteredIds;
            }
        }



        /// <summary>
        /// Converts symbols to white-space
        /// </summary>
        /// <param name="word">the provided word</param>
        /// <param name="arr">symbols to replace</param>
        /// <returns></returns>
        private string WhiteOut(string word, char[] arr = null)
        {
            if (arr == null)
            {
                arr = new char[] { '-', '+', '(', ')', '{', '}', '[', ']', '^', '"', '~', '*', '?', ':', '\\' };
            }
            // Splits the word on the symbols and rejoins the parts with spaces, leaving a trailing
            // space. With the indexer's list, x-y.z becomes "x y z ". A word without any of the
            // symbols comes back unchanged.
            if (word.IndexOfAny(arr) > -1)
            {
                var parts = word.Split(arr);
                word = "";
                foreach (var part in parts)
                {
                    word += part + " ";
                }
            }
            return word;
        }

        /// <summary>
        /// Converts symbols to be escaped
        /// </summary>
        /// <param name="word">the provided word</param>
        /// <param name="arr">symbols to replace</param>
        /// <returns></returns>
        static private string escaped(string word, char[] arr = null)
        {
            int colPos = 0;
            int curPos = 0;
            if (arr == null)
            {
                arr = new char[] { '-', '+', '(', ')', '{', '}', '[', ']', '^', '"', '~', '*', '?', ':', '\\' };
            }
            // colPos jumps two places past the found symbol to step over both the inserted
            // backslash and the symbol itself; a-b(c becomes a\-b\(c.
            while ((curPos = word.IndexOfAny(arr, colPos)) > -1)
            {
                word = word.Insert(curPos, "\\");
                colPos = (curPos + 2);
            }
            return word;
        }

        /// <summary>
        /// Removes leading and trailing characters that are no letters or digits, e.g.: &'!-+_#
        /// </summary>
        /// <param name="str">Source</param>
        /// <returns></returns>
        public string TrimLetterOrDigit(string str)
        {
            // Scans inward from both ends to the first letter or digit. "--abc!" gives abc. A
            // string with no letters or digits, such as "!!", leaves first beyond last, and the
            // result is empty.
            int first = 0;
            for (; first < str.Length; ++first)
                if (char.IsLetterOrDigit(str[first])) break;

            int last = str.Length - 1;
            for (; last >= 0; --last)
                if (char.IsLetterOrDigit(str[last])) break;

            if (first <= last)
                return str.Substring(first, last - first + 1);
            else
                return "";
        }

        /// <summary>
        /// Exports a dataTable to Access.
        /// </summary>
        /// <param name="dtOutData">the passed dataTable</param>
        /// <param name="DBPath">access location</param>
        /// <param name="TableNm">table name</param>
        public void BulkExportToAccess(DataTable dtOutData, string DBPath, string TableNm)
        {
            // The DAO engine is created from its COM class id and released in finally, even if
            // writing fails.
            Microsoft.Office.Interop.Access.Dao.DBEngine objDBEngine = (Microsoft.Office.Interop.Access.Dao.DBEngine)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("CD7791B9-43FD-42C5-AE42-8DD2811F0419")));
            bool blFirstRowReceived = false;
            try
            {
                Microsoft.Office.Interop.Access.Dao.Database db = objDBEngine.OpenDatabase(DBPath);
                Microsoft.Office.Interop.Access.Dao.Recordset objRecordset = db.OpenRecordset(TableNm);
                Microsoft.Office.Interop.Access.Dao.Field[] objFieldArr = new Microsoft.Office.Interop.Access.Dao.Field[dtOutData.Columns.Count];
                for (int i = 0; i < dtOutData.Rows.Count; i++)
                {
                    objRecordset.AddNew();
                    for (int j = 0; j < dtOutData.Columns.Count; j++)
                    {
                        if (!blFirstRowReceived)
                        {
                            // Field objects are looked up by DataTable column name once, on the
                            // first row, and then reused, so every column name must exist in the
                            // target table.
                            objFieldArr[j] = objRecordset.Fields[dtOutData.Columns[j].ColumnName];
                        }
                        objFieldArr[j].Value = dtOutData.Rows[i][j];
                    }
                    objRecordset.Update(1, false);
                    blFirstRowReceived = true;
                }
                objRecordset.Close();
                db.Close();
            }
            finally
            {
                Marshal.ReleaseComObject(objDBEngine);
                objDBEngine = null;
            }
        }
        /// <summary>
        /// Lists the distinct values of one variable in sorted order, each with the id of an image
        /// that has it. It returns null if anything fails.
        /// </summary>
        public DataTable SortVariables(int varID)
        {
            CheckLuceneReader();
            // The result is ignored: after waiting at most 3 seconds for pending indexing, the
            // work goes ahead either way.
            IsIndexerRunning(3000);
            try
            {
                lock (_indexReaderLock)
                {
                    Analyzer analyzer = CreateAnalyser();
                    IndexSearcher searcher = new IndexSearcher(_Reader);
                    QueryParser parser = new QueryParser(MATCHVERSION, "fld" + varID.ToString(), analyzer);
                    MatchAllDocsQuery qry = new MatchAllDocsQuery();
                    // Every document gets the same score from MatchAllDocsQuery, so the order is
                    // set by the fld<varID> text.
                    Sort sortVar = new Sort(SortField.FIELD_SCORE, new SortField("fld" + varID.ToString(), SortFieldType.STRING));
                    TopFieldCollector resFC = TopFieldCollector.Create(sortVar, 1000000, false, false, false, false);
                    searcher.Search(qry, resFC);
                    ScoreDoc[] hits = resFC.GetTopDocs().ScoreDocs;
                    Trace2Log(string.Format("Lucene: Found {0} items for query: {1}", hits.Length, ""));
                    object[] Val = { "ImageID", "Cont" };
                    string currEntry = "-1";
                    DataTable _SortTable = new DataTable("TEMP");
                    _SortTable.Columns.Add("ImageID", typeof(int));
                    _SortTable.Columns.Add("Cont", typeof(string));
                    for (int i = 0; i < hits.Length; i++)
                    {
                        try
                        {
                            Document doc = searcher.Doc(hits[i].Doc);
                            string curr = doc.Get("fld" + varID.ToString());
                            // Because equal values are adjacent after sorting, a value is added
                            // only when it differs from the previous one. Each run of equal values
                            // yields one row with the first image's id, and documents without the
                            // field are skipped.
                            if (curr != null && currEntry != curr)
                            {
                                System.Data.DataRow row = _SortTable.NewRow();
                                row["ImageID"] = Convert.ToInt32(doc.Get("id"));
                                row["Cont"] = curr;
                                _SortTable.Rows.Add(row);
                            }
                            currEntry = curr;
                        }
                        catch (Exception)
                        {
                        }
                    }
                    return _SortTable;
                }
            }
            catch (Exception exx)
            {
                Trace2Log("Indexer Exception:" + exx.Message + " Stack: " + exx.StackTrace.ToString());
            }
            return null;
        }

        public string PreSearch(string Text, string dir, string strResultDBFilePath, string strResultTableName, string strResultAsImageListSep = "")
        {
            CheckLuceneReader();
            IsIndexerRunning(3000);
            try
            {
                lock (_indexReaderLock)
                {
                    // Each word becomes a required clause, and words with any non-digit get a
                    // trailing * so they match as prefixes while pure numbers stay exact. "red
                    // 2016" gives " +red* +2016", searched in Cont within dir.
                    string[] keywords = Text.Trim().Split(' ');
                    string subAND = "";
                    foreach (string kw in keywords)
                    {
                        bool bQueryPushed = false;
                        string escKw = kw.Trim();
                        if (!string.IsNullOrWhiteSpace(escKw))
                        {
                            subAND = subAND + " +" + escaped(escKw);
                        }
                        string keyWord = escKw;
                        for (int i = 0; i < keyWord.Length; i++)
                        {
                            if (!char.IsDigit(keyWord[i]))
                            {
                                bQueryPushed = true;
                            }
                        }
                        if (bQueryPushed)
                        {
                            subAND += "*";
                        }
                    }
                    subAND = subAND.TrimEnd(new char[] { ' ', '+' });
                    return Searcher(subAND, strResultDBFilePath, strResultTableName, strResultAsImageListSep, null, null, dir);
                }
            }
            catch (Exception ex2)
            {
                Trace2Log("error in searching:" + ex2.Message + "Stack: " + ex2.StackTrace.ToString());
            }
            return "";
        }



        public string PreSearchExact(string Text, string dir, string strResultDBFilePath, string strResultTableName, string strResultAsImageListSep = "")
        {
            // The text !TestIdx! first runs the TestIndex consistency check and is then searched
            // like any other text.
            if(Text== "!TestIdx!")
            {
                TestIndex();
            }
            List<int> vars = SelectVars.GetAllowedVarsList(); // always gets the muskVarsList, because of: gets only user-right related fld vars in the search-request

            List<string> exactMatches = new List<string>();

            CheckLuceneReader();

            IsIndexerRunning(3000);
            try
            {
                lock (_indexReaderLock)
                {
                    string ret = "";
                    // Clauses are separated by the literal " AND " with surrounding spaces, as in
                    // "foo* AND 12/24". Text containing '/' or '-' goes through the query parser;
                    // any other text goes to Searcher2's hand-built queries.
                    string[] keywords = Text.Split(new string[] { " AND " }, StringSplitOptions.RemoveEmptyEntries);
                    if (Text.IndexOf('/') > -1 || Text.IndexOf('-') > -1)
                    {
                        string subAND = "";
                        foreach (string kw in keywords)
                        {
                            // Clauses with *, ~ or ? are escaped except for those characters, and
                            // " *" and " ?" lose the space so the wildcard attaches to the word. A
                            // clause ending in * also adds its stem to exactMatches, which
                            // Searcher then checks in the stored field text.
                            bool addit = kw.IndexOfAny(new char[] { '*', '~', '?' }) != -1;
                            if (!string.IsNullOrEmpty(subAND))
                                subAND += " AND ";
                            if (addit)
                            {
                                string strKw = escaped(kw, new char[] { '-', '+', '(', ')', '{', '}', '[', ']', '^', '"', ':', '\\', });
                                if (strKw.IndexOf(" *") > -1)
                                    strKw = strKw.Replace(" *", "*");
                                if (strKw.IndexOf(" ?") > -1)
                                    strKw = strKw.Replace(" ?", "?");
                                if ((strKw.Length > 1) && (strKw.IndexOfAny(new char[] { '.', ';' }) != -1))//this was necessary because of a suspecious bug which seemed that lucene
                                    strKw = escaped(strKw, new char[] { '*' });//searches did'nt support the hexnumber decoding with a wilcard at the end
                                subAND += strKw;
                                if (subAND[subAND.Length - 1] == '*')
                                {
                                    exactMatches.Add(strKw.TrimEnd(new char[] { '*' }));
                                }
                            }
                            else
                            {
                                // Other clauses become quoted phrases with their symbols escaped,
                                // so 12-24 is searched as "12\-24".
                                subAND += "\"" + escaped(kw, new char[] { '-', '+', '(', ')', '{', '}', '[', ']', '^', '"', ':', '\\', }) + "\"";
                            }
                        }
                        string strQ = subAND;
                        ret = Searcher(strQ, strResultDBFilePath, strResultTableName, strResultAsImageListSep, vars, exactMatches, dir);
                    }
                    else
                    {
                        ret = Searcher2(keywords, dir, vars, strResultDBFilePath, strResultTableName, strResultAsImageListSep);
                    }
                    return ret;
                }
            }
            catch (ThreadAbortException ex)
            {
                // An aborted search thread ends here, and the method returns an empty result.
                Trace2Log("Lucene Search thread aborted");
            }
            catch (Exception ex2)
            {
                Trace2Log("error in searching:" + ex2.Message + "Stack: " + ex2.StackTrace.ToString());
            }
            return "";
        }
        /// <summary>
        /// Searches through the current index in the indexpath and outputs a list of imageIDs to display
        /// </summary>
        /// <param name="Text">Textstring to search for</param>
        /// <param name="dir">directory to filter from</param>
        /// <param name="strResultDBFilePath">(servers!) internal dbfilepath, for processing </param>
        /// <param name="strResultTableName">(servers!) internal temp database for processing</param>
        /// <param name="bOR">true = combine the words with OR, false = search the whole phrase</param>
        /// <param name="strSeparators">separators for splitting</param>
        /// <param name="strResultAsImageListSep">separator for returning the imageIDs as a list instead of a result database</param>
        /// <param name="bUseWildCards">allows "*" and "?" as wildcards in a single word search</param>
        /// <returns></returns>
        public string LuceneQuickSearch(string Text, string dir, string strResultDBFilePath, string strResultTableName, bool bOR = false, string strSeparators = " \t", string strResultAsImageListSep = "", bool bUseWildCards = true)
        {
            CheckLuceneReader();
            IsIndexerRunning(3000);
            try
            {
                lock (_indexReaderLock)
                {
                    // With wildcards allowed, '*' and '?' stay unescaped for the wildcard query below.
                    string escStr = escaped(Text, bUseWildCards ? new char[] { '-', '+', '(', ')', '{', '}', '[', ']', '^', '"', '~', ':', '\\' } : null);
                    string ret = "";
                    string strQuery;
                    // A single word becomes Cont:"word", or an unquoted Cont:wo*d when wildcards
                    // are allowed and present. Several words become OR-ed per-word phrases when
                    // bOR is set, otherwise ((Cont:"red car"^5) OR (Cont:"red car"~2)), which
                    // ranks the exact phrase five times higher than the words within two positions
                    // of each other.
                    if (escStr.IndexOfAny(strSeparators.ToArray()) < 0)
                    {
                        if (bUseWildCards && (escStr.Contains('*') || escStr.Contains('?')))
                            strQuery = string.Format("Cont:{0}", escStr);
                        else
                            strQuery = string.Format("Cont:\"{0}\"", escStr);

                    }
                    else
                    {
                        if (bOR)
                        {
                            strQuery = "";
                            int nCnt = 0;
                            foreach (string str in escStr.Split(strSeparators.ToArray()))
                            {
                                if (!string.IsNullOrWhiteSpace(str))
                                {
                                    if (nCnt > 0)
                                        strQuery += " OR ";
                                    /* AM: Include a "fuzzy" search "~"? 
                                     * I think not!
                                     * why do you want an image with: 
                                     * THead search for entry: Handys => Handy, would be returned!!!
                                     */
                                    strQuery += string.Format("(Cont:\"{0}\")", str);
                                    nCnt++;
                                }
                            }
                            if (nCnt > 1)
                            {
                                strQuery = "(" + strQuery + ")";
                            }
                        }
                        else
                        {
                            strQuery = string.Format("((Cont:\"{0}\"^5) OR (Cont:\"{0}\"~2))", escStr);
                        }
                    }
                    return Searcher(strQuery, strResultDBFilePath, strResultTableName, strResultAsImageListSep, null, null, dir);
                }
            }
            catch (ThreadAbortException ex)
            {
                return "";
            }
            catch (Exception ex2)
            {
                // Other errors are shown in a message box, and the method returns an empty string.
                SLMsgBox.Show(ex2.Message);
                return "";
            }



        }
        /// <summary>
        /// Opens the shared reader for IndexPath when none is open, and returns at once when one
        /// already is.
        /// </summary>
        public void CheckLuceneReader()
        {
            if (string.IsNullOrEmpty(IndexPath))
                return;
            lock (_indexReaderLock)
            {
                if (_Reader != null)
                    return;
                try
                {
                    // The missing-folder message box appears only when no service callback is set.
                    // The open is still attempted, and its failure is only logged, leaving _Reader
                    // null.
                    if (!System.IO.Directory.Exists(IndexPath) && _ServiceFunc == null)
                    {
                        SLMsgBox.Show("Luncene Index not found on: " + IndexPath);
                    }
                    _Reader = DirectoryReader.Open(FSDirectory.Open(IndexPath));
                }
                catch (Exception ex)
                {
                    TraceLog.Log("InderError: " + ex.Message, null);
                }
            }
        }

        /// <summary>
        /// Returns true only when queued or parked rows exist and the current pass does not finish
        /// within MaxWait milliseconds. It returns false when nothing is queued, when the pass
        /// finished in time, or on any database error.
        /// </summary>
        public bool IsIndexerRunning(int MaxWait = 1000)
        {
            ADODB.Connection conMod = new ADODB.ConnectionClass();
            try
            {
                conMod.Open(ConnectionModTableString, "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
                ADODB.Recordset tmpRs = new ADODB.RecordsetClass();
                tmpRs.CursorType = CursorTypeEnum.adOpenKeyset;
                tmpRs.ActiveConnection = conMod;
                tmpRs.LockType = LockTypeEnum.adLockReadOnly;
                string strQry = $"SELECT count(*) FROM ImgVarsModified";
                tmpRs.Open(strQry, Missing.Value, CursorTypeEnum.adOpenUnspecified, LockTypeEnum.adLockUnspecified, (int)ADODB.ExecuteOptionEnum.adOptionUnspecified);
                Int64 nNumberOfDirtyRecords = Convert.ToInt64(tmpRs.Fields[0].Value);
                tmpRs.Close();

                strQry = $"SELECT count(*) FROM ImgVarsModifiedTemp";
                tmpRs.Open(strQry, Missing.Value, CursorTypeEnum.adOpenUnspecified, LockTypeEnum.adLockUnspecified, (int)ADODB.ExecuteOptionEnum.adOptionUnspecified);
                nNumberOfDirtyRecords += Convert.ToInt64(tmpRs.Fields[0].Value);
                tmpRs.Close();

                conMod.Close();

                // For example, 3 rows in ImgVarsModified and 0 in Temp with MaxWait 3000: the
                // worker is told to skip its idle sleep, and the caller waits up to 3 seconds.
                if (nNumberOfDirtyRecords != 0)
                {
                    StartThrought = true; // Flag for the main thread to wait for indexer to finish its job
                    /* wait for the indexer to finish it's job */
                    if (!evtIndexed.WaitOne(MaxWait))
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }


        /// <summary>
        /// Returns up to 10 indexed terms of Cont, from the open reader, that begin with the typed
        /// text lower-cased as the analyzer stores them.
        /// </summary>
        /// <param name="Text"></param>
        /// <returns></returns>
        public System.Collections.Generic.List<string> GetAutoCompList(string Text)
        {
            var list = new System.Collections.Generic.List<string>();
            CheckLuceneReader();
            lock (_indexReaderLock)
            {
                Terms terms = _Reader == null ? null : MultiFields.GetTerms(_Reader, "Cont");
                if (terms != null)
                {
                    // PrefixTermsEnum walks the sorted term dictionary from the prefix, so the
                    // list holds the first ten matching terms in byte order; "ho" might give
                    // holiday, home and hotel.
                    TermsEnum te = new PrefixTermsEnum(terms.GetEnumerator(), new BytesRef(Text.ToLower()));
                    while (list.Count < 10 && te.MoveNext())
                        list.Add(te.Term.Utf8ToString());
                }
            }
            return list;
        }

        /// <summary>
        /// Compares each document's stored fld&lt;VarID&gt; text with the matching ImgVars row, one
        /// query per document, and shows a message box for each mismatch. It holds the reader lock
        /// and blocks the calling thread while it walks the whole index.
        /// </summary>
        private void TestIndex()
        {
            CheckLuceneReader();
            lock (_indexReaderLock)
            {
                Recordset rst = null;
                ADODB.Connection con = null;
                /* Fire the query */
                con = new ADODB.ConnectionClass();
                con.Open(ConnectionStringVars, "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
                int nRecords = _Reader.MaxDoc;
                for (int i = 0; i < nRecords; i++)
                {
                    Document doc = _Reader.Document(i);
                    int imgID = Convert.ToInt32(doc.Get("id"));
                    rst = new Recordset();
                    rst.CursorType = CursorTypeEnum.adOpenKeyset;
                    rst.ActiveConnection = con;
                    rst.LockType = LockTypeEnum.adLockReadOnly;
                    rst.Open(string.Format("SELECT ImgVars.ImageID,ImgVars.Cont,ImgVars.VarID FROM ImgVars WHERE ImgVars.ImageID IN (" + imgID.ToString() + ") ORDER BY ImgVars.ImageID"), Missing.Value, CursorTypeEnum.adOpenUnspecified, LockTypeEnum.adLockUnspecified, (int)ADODB.ExecuteOptionEnum.adOptionUnspecified);
                    rst.MoveFirst();
                    while (!(rst.EOF))
                    {
                        int VarID = Convert.ToInt32(rst.Fields["VarID"].Value);
                        string Cont = rst.Fields["Cont"].Value.ToString();
                        string FldName = string.Format("fld{0}", VarID);
                        if (doc.Get(FldName).ToString() != Cont)
                        {
                            SLMsgBox.Show(string.Format("doc Id {0} is not valid", imgID));
                        }
                        rst.MoveNext();
                    }
                }
            }
        }
        /// <summary>
        /// A tokenizer that splits on white space and on the delimiters , . / : ;
        /// </summary>
        public sealed class WhitespaceTokenizerJS : CharTokenizer
        {
            /* Construct a new WhitespaceTokenizer. */

            public WhitespaceTokenizerJS(LuceneVersion matchVersion, TextReader @in)
                : base(matchVersion, @in)
            {
            }

            /// <summary>
            /// Collects only characters which are neither white space nor delimiters.
            /// </summary>
            protected override bool IsTokenChar(int c)
            {
                // Commas, '.', '/', ':' and ';' split tokens, as does white space. "01.02.2016
                // 16:55;x,y" gives 01, 02, 2016, 16, 55, x and y, while '-' and '|' stay inside
                // tokens.
                if (c == ','
                    || (c >= '.' && c <= '/')       // delimiter for time and date: 01.02.2016 16:55:46
                    || (c >= ':' && c <= ';'))
                    return false; 
                else
                    return !(char.IsWhiteSpace((char)c));
            }
        }

        /// <summary>
        /// Case Insensitive Analyzer
        /// </summary>
        public class CaseInsensitiveWhitespaceAnalyzer : Analyzer
        {
            private System.Collections.Generic.SortedSet<string> stopWords = new System.Collections.Generic.SortedSet<string>();

            /// <summary>
            /// Inits CaseInsensitiveWhitespaceAnalyzer
            /// </summary>
            public CaseInsensitiveWhitespaceAnalyzer()
            {
                if(stopWords.Count() == 0) //only once
                {
                    stopWords.Add(" ");
                    stopWords.Add(";");
                    stopWords.Add(",");
                    stopWords.Add(".");
                    stopWords.Add("!");
                    stopWords.Add("-");
                    stopWords.Add("?");
                    stopWords.Add("(");
                    stopWords.Add(")");
                    stopWords.Add("[");
                    stopWords.Add("]");
                    stopWords.Add("€");
                }
            }

            /// <summary>
            /// Provide an analyzer that use the current WhitespaceTokenizer
            /// </summary>
            /// <param name="fieldName">not used</param>
            /// <param name="reader">content</param>
            /// <returns></returns>
            protected override TokenStreamComponents CreateComponents(string fieldName, TextReader reader)
            {
                // Each token from WhitespaceTokenizerJS is lower-cased, so "Rome, 2016" is indexed
                // and parsed as rome and 2016.
                Tokenizer source = null;
                source = new WhitespaceTokenizerJS(MATCHVERSION, reader);
                TokenStream filter = new LowerCaseFilter(MATCHVERSION, source);
                return new TokenStreamComponents(source, filter);
            }
        }

    }
}
