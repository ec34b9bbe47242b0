/*
 * Shows the distinct values of one indexed variable in a WPF grid, filled from a Lucene index on a
 * background worker. ShowQuery stores the range list, prefix filter and text to preselect, then
 * starts the worker. LoadCollectionData searches under the indexer's lock, keeps hits whose Sys
 * number fits the ranges, drops repeated values and hands batches to ProgressChanged.
 * ProgressChanged adds each batch to the grid and selects the first match. ListDone and the key
 * and mouse handlers raise StoppedByUser and VariableSelected for the host, and the key and mouse
 * paths hand Win32 focus back to the window that had it before SetFocusAndSelectOne.
 */
using Lucene.Net.Documents;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace JaldaVo
{
    using Lucene.Net.Analysis.Core;
    using Lucene.Net.Analysis.En;
    using Lucene.Net.Index;
    using Lucene.Net.Sandbox.Queries;
    using Lucene.Net.Search;
    using Lucene.Net.Util;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Interaction logic for VariableList.xaml
    /// </summary>
    public partial class VariableList : UserControl
    {
        /// <summary>
        /// Signature of ItemsNotification, whose args carry the grid's item count after each batch
        /// is added.
        /// </summary>
        public delegate void ItemsNotificationHandler(Object sender, VariableListEventArgs e);       
        
        public event EventHandler StoppedByUser;
        public event EventHandler VariableSelected;
        public event EventHandler VariableFound;
        public event ItemsNotificationHandler ItemsNotification;

        /// <summary>
        /// Index wrapper set by the host before ShowQuery; LoadCollectionData reads its reader and
        /// lock.
        /// </summary>
        public Indexer idx;
        /// <summary>
        /// Semicolon-separated list of Sys ranges such as "3-7;12", parsed into QRange values on
        /// each search; an empty list means no Sys filtering.
        /// </summary>
        string seperator = "";
        /// <summary>
        /// Text whose first case-insensitive prefix match in the results is selected and scrolled
        /// into view.
        /// </summary>
        string varsTxt = "";
        /// <summary>
        /// Prefix for the search; null lists every value of the variable.
        /// </summary>
        string filter;
        /// <summary>
        /// True while ProgressChanged adds items, so OnMouseUp ignores clicks during that time.
        /// </summary>
        bool InProgress;
        /// <summary>
        /// Win32 handle that had focus before the grid took it; captured once and restored when the
        /// list is closed by key or mouse.
        /// </summary>
        private nint _focusWndBefore = new IntPtr(0);
        /// <summary>
        /// Set when focus is asked for before any item exists; OnIsVisibilityChanged then retries.
        /// </summary>
        bool NeedFocus;
        bool FinishRun;
        /// <summary>
        /// Number of hits of the last search; zero makes ListDone report the list as stopped.
        /// </summary>
        int hitsLength;
        /// <summary>
        /// Static, so it is shared by every instance; reset at the start of each search and set
        /// once an item matches varsTxt.
        /// </summary>
        static private bool Found;
        /// <summary>
        /// Buffer of the current batch, filled on the worker thread and emptied after each report.
        /// </summary>
        List<Variable> vars = new List<Variable>();
        static LuceneVersion MATCHVERSION = Lucene.Net.Util.LuceneVersion.LUCENE_48;

        /// <summary>
        /// Runs LoadCollectionData; created by the first ShowQuery and never replaced, so later
        /// calls start no new search.
        /// </summary>
        BackgroundWorker back;
        public VariableList()
        {
            InitializeComponent();
        }

        [DllImport("user32.dll")]
        public static extern nint GetFocus();

        [DllImport("user32.dll")]
        public static extern void SetFocus(nint focusWnd);

        public long GetCount()
        {
            return VariablesGrid.Items.Count;
        }

        /// <summary>
        /// Binary search over hits for a position whose document lacks fld while the next one has
        /// it. A mid with a value moves the search left, and a mid and next that both lack it move
        /// it right. For example, with field values null, null, "a", "b" it probes index 1 and
        /// returns 1. A mid at the last hit returns 0, and a miss returns -(low + 1).
        /// </summary>
        private int findFirstIndex(IndexSearcher isearcher, ScoreDoc[] hits,
                            string fld)
        {
            int low = 0;
            int high = hits.Length - 1;
            int mid = hits.Length / 2 / 2;
            while (low <= high)
            {
                mid = (low + high) / 2;
                if (mid > hits.Length-2)
                    return 0;
                Document midVal = isearcher.Doc(hits[mid].Doc);
                Document midVal2 = isearcher.Doc(hits[mid + 1].Doc);
                string v1 = midVal.Get(fld);
                string v2 = midVal2.Get(fld);

                int cmp = 1;
                if (v1 == null)
                {
                    if (v2 != null)
                        cmp = 0;
                    else
                        cmp = -1;
                }

                if (cmp < 0)
                    low = mid + 1;
                else if (cmp > 0)
                    high = mid - 1;
                else
                    return mid; // found   
            }
            return -(low + 1);  // key not found.
        }


        /// <summary>
        /// Runs on the worker thread. It searches the index for the values of field "fld" plus
        /// varID, streams them to the UI through ReportProgress and returns the emptied batch list,
        /// or null if the search setup throws.
        /// </summary>
        List<Variable> LoadCollectionData(int varID)
        {
            DateTime st = DateTime.Now;
            Trace.WriteLine("Starting the index Search");
            TimeSpan pass = st - st;
            // Blocks until the indexer has opened a reader, calling CheckLuceneReader repeatedly.
            while (idx._Reader == null)
                idx.CheckLuceneReader();

            try
            {
                {
                    // Holding the indexer's lock keeps the reader from being swapped while it is
                    // searched and while documents are read.
                    lock (idx._indexReaderLock)
                    {
                        IndexSearcher isearcher = new IndexSearcher(idx._Reader);
                        int hitsPerPage = 40;
                        Found = false;

                        pass = DateTime.Now - st;
                        Trace.WriteLine(string.Format("Before Searching {0}", pass.Milliseconds));
                        string[] collRanges = seperator.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        Query[] qRanges = new Query[collRanges.Length];
                        QRange[] qRanges2 = new QRange[collRanges.Length];
                        int c = 0;
                        Query query = null;
                        // Without a filter, a range from a space with no upper bound matches every
                        // nonempty term of the "fsd" field, and up to 1000 hits are taken; with a
                        // filter, a prefix query takes at most 40.
                        if (filter == null)
                        {
                            query = new TermRangeQuery("fsd" + varID.ToString(), new BytesRef(" "), null, true, false);
                            hitsPerPage = 1000;
                        }
                        else
                        {
                            WhitespaceAnalyzer analyzer = new WhitespaceAnalyzer(MATCHVERSION);
                            query = new PrefixQuery(new Lucene.Net.Index.Term("fsd" + varID.ToString(), filter));
                            Trace.WriteLine(string.Format("Searching {0} in {1}", filter, varID));
                            analyzer.Dispose();
                        }

                        // Each entry is "begin-end" or a single number, which gives a range of one
                        // value; for example, "5" gives 5..5. A non-numeric entry throws and ends
                        // the search with null.
                        foreach (string sRange in collRanges)
                        {
                            string[] range;
                            range = sRange.Split(new char[] { '-' });
                            string begin = range[0];
                            string end = begin;
                            if (range.Length > 1)
                                end = range[1];
                            qRanges2[c] = new QRange();
                            qRanges2[c].begin = Convert.ToInt32(begin);
                            qRanges2[c].end = Convert.ToInt32(end);

                            qRanges[c] = NumericRangeQuery.NewInt64Range("Sys", Convert.ToInt32(begin), Convert.ToInt32(end), true, true);
                            c++;
                        }

                        Query q = query;
                        HashSet<string> hash = new HashSet<string>();
                        Sort sort;
                        // Sorting on the "fsd" field as a string, together with the
                        // DuplicateFilter on the same field, yields each distinct value once and
                        // in order.
                        sort = new Sort(new SortField("fsd" + varID.ToString(), SortFieldType.STRING));
                        TopFieldCollector.Create(sort, 9000000, false, false, false, false);
                        DuplicateFilter dupFilter = new DuplicateFilter("fsd" + varID.ToString());
                        ScoreDoc[] hits = isearcher.Search(q, dupFilter, hitsPerPage, sort).ScoreDocs;
                        pass = DateTime.Now - st;
                        Trace.WriteLine(string.Format("Before have searched in {0} with {1} docs", pass.Milliseconds, hits.Length));

                        object[] fieldsToLoad = { "ImageID", "Cont" };

                        int batch = 50;
                        int count = 0;
                        int i = 0;

                        pass = DateTime.Now - st;
                        Trace.WriteLine(string.Format("Begin loop {0}",pass.Milliseconds));
                        hitsLength = hits.Length;
                        // Cancellation is checked before each hit, so StopCalled ends the loop
                        // after the current document.
                        for (i = 0; i < hits.Length && !back.CancellationPending; i++)
                        {
                            // A hit whose document cannot be read or converted is skipped by the
                            // empty catch below.
                            try
                            {
                                Document doc = isearcher.Doc(hits[i].Doc);
                                string var = doc.Get("fld" + varID.ToString());
                                // NUL, carriage return and line feed are stripped so the value
                                // shows on one grid line and is compared in the hash without them.
                                var = var.Replace("\0", string.Empty);
                                var = var.Replace("\r", string.Empty);
                                var = var.Replace("\n", string.Empty);
                                var = var.TrimEnd('\0');

                                int Sys = Convert.ToInt32(doc.Get("Sys"));

                                // A hit is kept when its Sys number lies in any range, inclusive
                                // at both ends, or when no ranges were given; for example, Sys 6
                                // passes "3-7;12" and Sys 9 does not.
                                bool bNewVar = false;
                                if (c > 0)
                                {
                                    for (int j = 0; j < c; j++)
                                    {
                                        if (qRanges2[j].begin <= Sys && qRanges2[j].end >= Sys)
                                            bNewVar = true;
                                    }
                                }
                                else
                                    bNewVar = true;

                                // The hash drops values that become equal once the characters
                                // above are stripped.
                                if (bNewVar && var != null && !hash.Contains(var))
                                {
                                    vars.Add(new Variable() { ID = Convert.ToInt32(doc.Get("id")), Context = var });
                                    hash.Add(var);
                                    count++;
                                    // The first report goes out after 50 new values so the list
                                    // appears quickly, and later ones every 1000; with 1200 values
                                    // the grid receives 50, then 1000, then 150 in the final
                                    // report.
                                    if (count == batch)
                                    {
                                        // A copy is sent because vars is cleared right after,
                                        // while the UI thread reads the array later.
                                        Variable[] arr = new Variable[batch];
                                        vars.CopyTo(0, arr, 0, batch);
 

                                        back.ReportProgress(i, arr);
                                        count = 0;
                                        vars.Clear();
                                        batch = 1000;
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                            }
                        }
                        {
                            // Reports whatever remains after the loop, which may be an empty
                            // array, and this also runs when cancelled.
                            Variable[] arr = new Variable[vars.Count];
                            vars.CopyTo(0, arr, 0, vars.Count);
                            back.ReportProgress(100, arr);
                            vars.Clear();                        
                        }

                        pass = DateTime.Now - st;
                        Trace.WriteLine(string.Format("End Search {0}:{1}:{2}", pass.Minutes, pass.Seconds, pass.Milliseconds));

                        // vars was cleared above, so the returned list is empty, and FillDataInBk
                        // stores it back into the field.
                        return vars;
                    }

                }
            }
            catch (Exception e)
            {
                // Any failure in the search setup gives null, which FillDataInBk assigns to vars.
                return null;
           }
        }

        private void FillDataInBk(object sender, DoWorkEventArgs e)
        {
            vars = LoadCollectionData((int)e.Argument);            
        }

        /// <summary>
        /// BackgroundWorker raises this through the synchronization context captured by
        /// RunWorkerAsync, which lets this handler touch the grid for each batch.
        /// </summary>
        void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Variable[] arr = e.UserState as Variable[];
            DateTime st = DateTime.Now;
            Trace.WriteLine(string.Format("Progress Changed begin with arr length {0}", arr.Length));
            InProgress = true;
            foreach (Variable elm in arr)
            {
                VariablesGrid.Items.Add(elm);
                // Only the first item whose text starts with varsTxt, ignoring case, is selected;
                // Found stops later matches, including those in later batches.
                if (this.varsTxt.Length > 0 && !Found && elm.Context.ToLower().StartsWith(this.varsTxt.ToLower()))
                {
                    VariablesGrid.SelectedItem = elm;
                    VariablesGrid.ScrollIntoView(elm);
                    Found = true;
                }
            }
            InProgress = false;

            if (VariableFound != null)
                VariableFound(sender, EventArgs.Empty);

            // Lets the host resize to the new item count.
            if (ItemsNotification != null)
            {
                VariableListEventArgs args = new VariableListEventArgs(VariablesGrid.Items.Count);
                ItemsNotification(sender, args);
            }
            TimeSpan pass = DateTime.Now - st;
                Trace.WriteLine(string.Format("Progress Changed ends in ms: {0}", pass.Milliseconds));
        }

        /// <summary>
        /// Called when the worker ends, whether it finished, was cancelled or failed.
        /// </summary>
        void ListDone(object sender, RunWorkerCompletedEventArgs e)
        {
            Trace.WriteLine(string.Format("List finished {0}", e.ToString()));
            // A search with no hits at all closes the list as if the user had stopped it.
            if (hitsLength == 0)
                if (StoppedByUser != null)
                    StoppedByUser(this, EventArgs.Empty);
            if (VariableFound != null && sender != null)
                VariableFound(sender, EventArgs.Empty);
            if (VariablesGrid.SelectedItem != null)
                VariablesGrid.ScrollIntoView(VariablesGrid.SelectedItem);
        }

        /// <summary>
        /// Stores the query parameters and starts the background search with varID as the worker
        /// argument; once the worker exists, a further call only updates the stored fields.
        /// </summary>
        public void ShowQuery(int varID, string seperator, string varsTxt, string Filter = null)
        {
            Trace.WriteLine(String.Format("Show Query {0}", varsTxt));
            this.seperator = seperator;
            this.filter = Filter;
            this.varsTxt = varsTxt;
            if (back != null)
                return;

            back = new BackgroundWorker();
            back.DoWork += FillDataInBk;
            back.RunWorkerCompleted += ListDone;
            back.ProgressChanged += ProgressChanged;
            back.WorkerReportsProgress = true;
            back.WorkerSupportsCancellation = true;
            back.RunWorkerAsync(varID);            
        }

        /// <summary>
        /// Requests cancellation, empties the grid and tells listeners the list was stopped.
        /// </summary>
        public void StopCalled()
        {
            back.CancelAsync();
            VariablesGrid.Items.Clear();
            if (StoppedByUser != null)
                StoppedByUser(this, EventArgs.Empty);
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        /// <summary>
        /// Selects and focuses the first row; with no rows yet it sets NeedFocus, so
        /// OnIsVisibilityChanged repeats this once the control is visible.
        /// </summary>
        public void SetFocusAndSelectOne()
        {
            if (VariablesGrid.Items.Count > 0)
            {
                // Only the first call records the prior focus, so later calls do not overwrite it
                // with the grid itself.
                if (_focusWndBefore == new IntPtr(0))
                    _focusWndBefore = GetFocus();
                Variable elm = (Variable)VariablesGrid.Items[0];
                VariablesGrid.SelectedItem = elm;
                VariablesGrid.ScrollIntoView(elm);
                VariablesGrid.Focus();
            }
            else
                NeedFocus = true;
        }

        private void OnLostKeyboardFocus(object sender, RoutedEventArgs e)
        {
            Trace.WriteLine("Lost Focus");

        }

        /// <summary>
        /// Takes keyboard focus back to the control whenever it loses it.
        /// </summary>
        private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            Trace.WriteLine("Lost Focus");
            this.Focus();
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            Trace.WriteLine("Lost Focus");
            this.Focus();
        }

        /// <summary>
        /// Ignored while items are being added. Otherwise the clicked row is passed as the sender
        /// of VariableSelected, the list is closed and the earlier Win32 focus is restored.
        /// </summary>
        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            Trace.WriteLine("MouseUp");
            if (!InProgress)
            {
                VariableSelected(((DataGrid)sender).SelectedItem, (EventArgs)e);
                StoppedByUser(this, EventArgs.Empty);
                SetFocus(_focusWndBefore);
            }
            
        }

        /// <summary>
        /// Escape closes without a selection, while Return selects the current row; both close the
        /// list, restore the earlier focus and mark the key handled.
        /// </summary>
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                StoppedByUser(this, EventArgs.Empty);
                SetFocus(_focusWndBefore);

                e.Handled = true;
            }
            if (e.Key == Key.Return)
            {
                VariableSelected(((DataGrid)sender).SelectedItem, (EventArgs)e);
                StoppedByUser(this, EventArgs.Empty);
                SetFocus(_focusWndBefore);
                e.Handled = true;
            }


        }

        private void OnIsVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible && VariablesGrid.SelectedItem != null)
                VariablesGrid.ScrollIntoView(VariablesGrid.SelectedItem);
            if (this.IsVisible && NeedFocus)
            {
                SetFocusAndSelectOne();
                // Also widens the first column to the control's width.
                VariablesGrid.ColumnWidth = VariablesGrid.Columns[0].MinWidth = this.ActualWidth;
            }

        }

        /// <summary>
        /// Marks Return as handled on key down so the DataGrid does not move to the next row before
        /// OnKeyUp reads the selection.
        /// </summary>
        private void Preview_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Keeps the first column as wide as the control minus a fixed 19 units.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            VariablesGrid.ColumnWidth = VariablesGrid.Columns[0].MinWidth = e.NewSize.Width - 19 ;
        }
    }

}
