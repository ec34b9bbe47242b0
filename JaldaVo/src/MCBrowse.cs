/*
 * Handles a drop of StudioLine image or folder references and turns it into queued transfers for
 * the MediaCenter browser. The drop string is cut into segments at each "StudioLine:" marker. A
 * folder segment first has its directory tree sent to AddDirectories, and a plain segment lists
 * image IDs for the chosen target directory; both add ImgesToTransfer entries to
 * ImgesToTransferList. For each segment the queue then gets thumbnails, variables, MediaCenter IDs
 * and directory info, pending images go through AllocateImages, and the upload and filter tasks
 * are started when none is running. The shared cancellationTokenSource, the usingResource counter
 * and the RenderLocker and UploadLocker locks tie this work to those background tasks.
 */
using BjSTools;
using Lucene.Net.Documents;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JaldaVo.Nvidia;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace JaldaVo
{
    /// <summary>
    /// Interaktionslogik für MCBrowse.xaml
    /// </summary>
    public partial class MCBrowse : UserControl
    {
        /// <summary>
        /// Parses the dropped ID string, then queues, enriches and allocates the images it names,
        /// and finally starts TransferImageFiles. _UploadKey is passed unchanged to AddDirectories,
        /// AllocateImages and TransferImageFiles. TargetDirID is the destination for plain image
        /// segments and the parent directory for folder segments.
        /// </summary>
        private async Task<int> TransferMCImages(object _UploadKey, string ImageIDs, long TargetDirID)
        {
            bool transferCancelled = false;

            ShowTransferProgress();
            // usingResource is raised while the token source is checked and possibly replaced, and
            // lowered again before the segment loop starts.
            Interlocked.Increment(ref usingResource);
            // The token source is cancelled and replaced only when a previous upload task exists
            // and has finished. While an upload is still running, the existing token is kept and
            // reused by all work started below.
            if (uploadingTask != null && uploadingTask.IsCompleted.Equals(true))
            {
                if(cancellationTokenSource != null && cancellationTokenSource.IsCancellationRequested.Equals(false))
                {
                    cancellationTokenSource.Cancel();
                    // This delay only ends through cancellation of the old token. The resulting
                    // OperationCanceledException is caught so the drop goes on with a new token.
                    try
                    {
                        await Task.Delay(Timeout.Infinite,cancellationTokenSource.Token);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                }
                cancellationTokenSource = new CancellationTokenSource();
            }

            // Covers the first call, when no token source exists yet; in every other case the
            // current one is reused.
            if(cancellationTokenSource == null)
            {
                cancellationTokenSource = new CancellationTokenSource();
            }

            WriteLog("Got Community Drop: " + ImageIDs);
           
            // Collects RenderTask and FilterItems as they are started in this call.
            List<System.Threading.Tasks.Task> threads = new List<System.Threading.Tasks.Task>();
            Interlocked.Decrement(ref usingResource);

            // The named mutex is created only once. Initial ownership is granted only when this
            // call actually creates it, which createdNew reports.
            if (_mutex == null)
                _mutex = new System.Threading.Mutex(true, appName, out createdNew);

            int count = 0;
            int lastpos = 0;
            // Records whether the queue was empty on entry; only then is the grid scrolled to the
            // first unprocessed item after each segment.
            bool clear = ImgesToTransferList.Count < 1;
            // Each pass handles one segment. Example: "StudioLine:1,2StudioLine:Folder:7" gives
            // basepos 0 and posOrig 14 on the first pass, so str is "StudioLine:1,2" and lastpos
            // becomes 14. The second pass finds no later marker, takes "StudioLine:Folder:7" and
            // sets lastpos to -1, which ends the loop.
            while (lastpos > -1 && (ImageIDs.IndexOf("StudioLine:", lastpos) > -1 || ImageIDs.StartsWith("Continue:")))
            {
                // When ImageIDs starts with "Continue:" but has no marker, basepos and posOrig are
                // both -1 and str stays empty. Neither branch below then matches, only the queue
                // processing steps run, and the loop ends after this one pass.
                string str = "";

                Interlocked.Increment(ref usingResource);
                int basepos = ImageIDs.IndexOf("StudioLine:", lastpos);
                // Searching from basepos + 1 skips the marker found at basepos, so posOrig is the
                // start of the next segment or -1 when this is the last one.
                int posOrig = ImageIDs.IndexOf("StudioLine:", basepos + 1);
                lastpos = posOrig;
                // This tests the whole string, not just the part after lastpos, so it is true on
                // every pass that was entered through a marker.
                if (ImageIDs.IndexOf("StudioLine:") > -1)
                {

                    if (posOrig > basepos)
                    {
                        str = ImageIDs.Substring(basepos, posOrig - basepos); //do as usual
                    }
                    else
                    {
                        str = ImageIDs.Substring(basepos); //finish this process
                        lastpos = -1;
                    }
                }
                // A folder segment carries a single directory ID after the 18-character prefix
                // "StudioLine:Folder:". Convert.ToInt64 throws if that rest is not numeric.
                if (str.StartsWith("StudioLine:Folder:"))
                {
                    var id = Convert.ToInt64(str.Substring(18));
                    List<long> tmpList = new List<long>();
                    List<long> tmpNames = new List<long>();
                    tmpList.Add(id);

                    Info("mc.FetchingSLData");

                    // Rows[0] needs the dropped directory to exist; an empty result throws here
                    // and ends the method.
                    var dir = GetDirRecords(id, new string[] { "ParentID", "FDIR", "FullDirName", "Name" });
                    var parentID = Convert.ToInt64(dir.Rows[0]["ParentID"]);
                    var parent = GetDirRecords(parentID, new string[] { "FullDirName" });
                    string OriginalRoot = dir.Rows[0]["FDIR"].ToString();
                    // The length of the parent's full name is later cut from each rebuilt path.
                    // For example, with a parent name of 8 characters and a rebuilt path
                    // "\Photos\Trip\Day1\", the stored name is "Trip\Day1\". The stored names are
                    // therefore relative to the dropped folder's parent.
                    var CountFullDirNameChars = (await CalcFullDirName(parentID)).Length; //we need the full name of the parent dir
                                                                                          
                    Dictionary<long,string> sparseNames = new Dictionary<long, string>();
                    // Single quotes are doubled so the FDIR value stays a valid SQL literal. The
                    // LIKE prefix match returns the dropped folder and every directory whose FDIR
                    // starts with its FDIR, limited to rows with ParentID above -1.
                    DataRow[] foundDirs = GetDirRecords(-1, new string[] { "[$id$], FDIR,FullDirName,Name" },$"WHERE FDIR LIKE '{OriginalRoot.Replace("'", "''")}%' AND ParentID > -1 ").Select();
                    for (int i = 0; i < foundDirs.Length; i++)
                    {
                        DataRow Dirrow = foundDirs[i];
                        if (DirRecDict.ContainsKey(Convert.ToInt64(Dirrow["$id$"])) == false)
                        {
                            string newName = @"\";
                            // FDIR is read as a space-separated list of directory IDs. Each
                            // positive numeric token adds that directory's trimmed name followed
                            // by a backslash, so "3 5 9" yields "\A\B\C\" for names A, B and C.
                            // Other tokens are skipped.
                            foreach (var tmp in GetColumnValueString(Dirrow["FDIR"]).Split(' '))
                            {
                                long sparseId;
                                if(long.TryParse(tmp,out sparseId) && sparseId > 0)
                                {
                                    // A name already in sparseNames is reused; otherwise one
                                    // GetDirRecords lookup is made per ID.
                                    if(sparseNames.ContainsKey(sparseId))
                                    {
                                        newName += $@"{sparseNames[sparseId].Trim()}\";
                                    }
                                    else
                                    {
                                        var sparseDir = GetDirRecords(sparseId, new string[] { "Name" });
                                        newName += $@"{GetColumnValueString(sparseDir.Rows[0]["Name"]).Trim()}\";
                                    }
                                    
                                }
                            }

                            // A directory is added only if its ID is not yet a key. DirRecDict
                            // keeps its entries across loop passes until it is cleared after a
                            // successful allocation.
                            DirRecDict.Add(Convert.ToInt64(Dirrow["$id$"]), new DirRec { id = Convert.ToInt64(Dirrow["$id$"]), Name = newName.Substring(CountFullDirNameChars) });
                        }
                    }
                    

                    var rd = DirRecDict.Values.ToList();
                    
                    // This is serialized as a JSON array of objects with SLDirID and SLFDIRName,
                    // the form AddDirectories receives.
                    var TransferDIRS = rd.Select(q=>new { SLDirID = q.id, SLFDIRName = q.Name });
                    // Up to 10 attempts. A reply starting with "error" and an exception each use
                    // one attempt and wait 500 ms. Only an exception on the last attempt is logged
                    // and shown to the user.
                    int retrycount = 10;
                    while (retrycount > 0)
                    {
                        string addResult = await AddDirectories(Newtonsoft.Json.JsonConvert.SerializeObject(TransferDIRS), TargetDirID, _UploadKey,cancellationTokenSource.Token);
                        try
                        {
                            if (addResult.StartsWith("error") == false)
                            {
                                // The reply is a JSON object whose "d" property holds an array of
                                // MCDirs. Each entry pairs an SLDirID with the new directory ID
                                // and its RenderOptions.
                                List<MCDirs> result = JsonConvert.DeserializeObject<MCDirs[]>(((JObject)JsonConvert.DeserializeObject(addResult))["d"].ToString()).ToList();
                                List<long> Slids = result.Select(q => q.SLDirID).ToList();


                                // Image rows are fetched for every directory in the reply at once;
                                // each row is matched back to its MCDirs entry through DirID.
                                DataRow[] updRows = GetImgRecords(Slids,false, new string[] { "Img.[$id$]", "DirID", "DirIndex", "Img.[Guid]" }).Select();
                                WriteLog($"inserting {updRows.Count()} imgs  for Directory {Slids}");
                                List<ImgesToTransfer> newItems = new List<ImgesToTransfer>();
                                foreach (DataRow row in updRows)
                                {
                                    // If no reply entry matches the row's directory, the item gets
                                    // MCDir -1 and empty render options.
                                    var MCDirRec = result.Find(q=> q.SLDirID == Convert.ToInt64(row["DirID"]));
                                    long NewID= Convert.ToInt64(row["$id$"]);
                                    // An image is queued only if it is in none of newItems, the
                                    // live queue or the parked queue. Any repeat is logged and
                                    // collected in errorImgList instead.
                                    if (transferCancelled == false && newItems.Any(q => q.ID == NewID) == false && ImgesToTransferList.Any(q =>q.ID == NewID) == false && saveImgesToTransferList.Any(q=> q.ID == NewID)== false)
                                    {
                                        newItems.Add(new ImgesToTransfer()
                                        {
                                            ID = NewID,
                                            DirID = Convert.ToInt64(row["DirID"])
                                            ,
                                            SortOrder = Convert.ToInt64(row["DirIndex"])
                                            ,
                                            SLGuid = Convert.ToString(row["Guid"])
                                            ,
                                            MCDir = MCDirRec != null ? MCDirRec.ID : -1
                                            ,
                                            RenderOptions = MCDirRec != null ? MCDirRec.RenderOptions : ""
                                        });
                                    }
                                    else
                                    {
                                        WriteLog($"The Image with ID {NewID} is already dropped!");
                                        errorImgList.Add(new ImgesToTransfer()
                                        {
                                            ID = NewID,
                                            DirID = Convert.ToInt64(row["DirID"])
                                            ,
                                            SortOrder = Convert.ToInt64(row["DirIndex"])
                                            ,
                                            SLGuid = Convert.ToString(row["Guid"])
                                            ,
                                            MCDir = MCDirRec != null ? MCDirRec.ID : -1
                                            ,
                                            RenderOptions = MCDirRec != null ? MCDirRec.RenderOptions : ""
                                        });
                                    }
                                }
                                // Duplicates get previews loaded and the error view switched on.
                                // ShowErrors is set through the Dispatcher so the property change
                                // runs on the UI thread.
                                if(errorImgList.Count > 0)
                                {
                                    LoadPreviewImages(3000, errorImgList);
                                    this.Dispatcher.Invoke(() => this.ShowErrors = true);
                                }

                                // When RenderLocker can be taken, the new items go straight into
                                // the live queue. Otherwise they are parked in
                                // saveImgesToTransferList, which is merged in after a successful
                                // allocation.
                                TryLock lck = new TryLock(RenderLocker);
                                try
                                {
                                    if (lck.HasLock)
                                        ImgesToTransferList.AddRange(newItems);
                                    else
                                        saveImgesToTransferList.AddRange(newItems);
                                }finally
                                {
                                    lck?.Dispose();
                                }
                                // Setting retrycount to 0 and breaking both leave the retry loop
                                // after the first accepted reply.
                                retrycount = 0;
                                break;
                            }
                            // Reached only when the reply started with "error".
                            await System.Threading.Tasks.Task.Delay(500);
                            retrycount--;
                        }
                        catch (Exception ex)
                        {
                            // Also counts parse failures and exceptions from building the queue
                            // items, not only failed calls.
                            retrycount--;
                            await System.Threading.Tasks.Task.Delay(500);
                            if (retrycount == 0)
                            {
                                WriteLog($"Error during MC Directory Creation: {ex.Message} {ex.StackTrace}");
                                SLMsgBox.Show($"Error during MC Directory Creation!\n{ex.Message}","");
                            }
                        }
                    }
                    OriginalRoot = null;
                    TransferDIRS = null;
                }
                else if (str.StartsWith("StudioLine:"))
                {
                    // The text after the 11-character "StudioLine:" prefix is a comma-separated ID
                    // list. Any non-numeric entry makes Convert.ToInt64 throw.
                    var ids = new List<long>(Array.ConvertAll(str.Substring(11).Split(','), Convert.ToInt64));
                    // Every image of this segment goes to TargetDirID and shares the render
                    // options returned for it.
                    var dir = await GetMCDirectoryInfo(TargetDirID);
                    DataRow[] updRows = GetImgRecords(ids,true, new string[] { "Img.[$id$]", "DirID", "DirIndex", "Img.[Guid]" }).Select();
                    List<ImgesToTransfer> newItems = new List<ImgesToTransfer>();

                    foreach (DataRow row in updRows)
                    {
                        long NewID = Convert.ToInt64(row["$id$"]);
                        // Uses the same duplicate rule as the folder branch.
                        if (transferCancelled == false && newItems.Any(q => q.ID == NewID) == false && ImgesToTransferList.Any(q => q.ID == NewID) == false && saveImgesToTransferList.Any(q => q.ID == NewID) == false)
                        {
                            newItems.Add(new ImgesToTransfer()
                            {
                                ID = NewID,
                                DirID = Convert.ToInt64(row["DirID"])
                            ,
                                SortOrder = Convert.ToInt64(row["DirIndex"])
                            ,
                                SLGuid = Convert.ToString(row["Guid"])
                            ,
                                MCDir = TargetDirID
                            ,
                                RenderOptions = dir
                            });
                        }
                        else
                        {
                            WriteLog($"The Image with ID {NewID} is already dropped!");
                            errorImgList.Add(new ImgesToTransfer()
                            {
                                ID = NewID,
                                DirID = Convert.ToInt64(row["DirID"])
                            ,
                                SortOrder = Convert.ToInt64(row["DirIndex"])
                            ,
                                SLGuid = Convert.ToString(row["Guid"])
                            ,
                                MCDir = TargetDirID
                            ,
                                RenderOptions = dir
                            });
                        }
                    }
                    if (errorImgList.Count > 0)
                    {
                        LoadPreviewImages(3000, errorImgList);
                        this.Dispatcher.Invoke(() => this.ShowErrors = true);
                    }

                    // RenderLocker is taken before UploadLocker. Any other code that holds both
                    // needs the same order so the two cannot deadlock.
                    lock (RenderLocker)
                        lock (UploadLocker)
                            ImgesToTransferList.AddRange(newItems);
                    newItems = null;
                    ids = null;
                }
                if (clear)
                {
                    // The enum cast compares statuses by their numeric order, so this picks the
                    // first item whose status comes before Analyzed.
                    ImgesToTransfer sel = ImgesToTransferList.Where(q => (int)q.Status < (int)TransStatus.Analyzed).FirstOrDefault();
                    if (sel != null)
                    {
                        // ScrollIntoView must run on the UI thread; DG1 is passed in as the
                        // delegate's argument.
                        this.Dispatcher.Invoke(new Action<DataGrid>((ct) =>
                        {
                            ct.ScrollIntoView(sel);
                        }), DG1);
                    }
                }
                FilterTransferList();

                try
                {
                    // Builds missing thumbnails for the whole queue while holding RenderLocker. A
                    // TryLock elsewhere in this method fails for that time and new items are
                    // parked instead.
                    ParameterizedThreadStart parameterizedThreadStart = (arg) =>
                    {
                        CancellationToken xtoken = (CancellationToken)arg;
                        // Thumbnails are built only when RawViewer.AvaloniaRuntime is set;
                        // otherwise the thread ends at once.
                        if (RawViewer.AvaloniaRuntime != null)
                        {
                            lock (RenderLocker)
                            {
                            foreach (var entry in ImgesToTransferList)
                            {
                                try
                                {
                                    // Only entries without a bitmap are rendered, so repeated
                                    // passes skip finished thumbnails. An exception for one entry
                                    // is logged and the loop goes on.
                                    if(entry.JPGImage.Bitmap == null)
                                            entry.JPGImage.GetJPGImage(null, 170, xtoken);
                                }
                                catch (Exception)
                                {
                                    WriteLog($"Unable to create Image thumbnail from DNG! ID: {entry.ID}");
                                }
                            }
                            }
                        }
                    };

                    // The work runs on a dedicated single-threaded-apartment thread. Join blocks
                    // this method until every thumbnail is done.
                    Thread x1Thread = new Thread(parameterizedThreadStart);
                    x1Thread.SetApartmentState(System.Threading.ApartmentState.STA);
                    x1Thread.Start(cancellationTokenSource.Token);
                    x1Thread.Join();


                }
                catch (Exception)
                {
                    WriteLog("MCTRANS: Error in prepreparing the images");

                }
                Info("mc.FetchingSLVariables");

                try
                {
                    // Runs over the whole queue, not just this segment's items. A failure is
                    // logged and the remaining steps still run.
                    FillVariables(ImgesToTransferList);
                }
                catch (Exception ex)
                {
                    WriteLog($"Error in fetching the Variables for Images {ex.Message} {ex.StackTrace}");
                }


                //repeat for each images to get MC ID Variable
                Info("mc.FetchingMCIds");

                try
                {
                    // Reads the "MediaCenter ID" variable for all queued images. Each row's Cont
                    // value is copied to every queued entry whose ID equals the row's ImageId.
                    DataRow[] data = GetVariables(ImgesToTransferList.Select(q => q.ID).ToList(), "MediaCenter ID").Select();
                    foreach (DataRow row in data)
                    {
                        foreach (var img in ImgesToTransferList.Where(q => q.ID == Convert.ToInt64(row["ImageId"])))
                        {
                            img.MediaCenterIds = row["Cont"].ToString();
                        }
                    }
                }
                catch (Exception cex)
                {
                    WriteLog($"Error in getting the MediaCenter ID Variable {cex.Message} {cex.StackTrace}");
                }


                Info("mc.GetDiectoriesInfo");
                // Requests info once per distinct target directory ID in the queue.
                var infoFetchingTask = GetDirectoriesInfo(ImgesToTransferList.Select(q => q.MCDir).Distinct().ToArray(), cancellationTokenSource.Token);


                var MCDirectory = await infoFetchingTask;
                // Any reply other than "error" is treated as a JSON array. Each element has ID,
                // FullDirName and RenderOptions, read through .Value, and these overwrite the
                // render options set while queuing.
                if (MCDirectory != "error")
                {
                    dynamic dirs = JsonConvert.DeserializeObject<object>(MCDirectory);
                    foreach (var dir in dirs)
                    {
                        foreach (var ims in ImgesToTransferList.Where(q => q.MCDir == dir.ID.Value))
                        {
                            ims.MCFolderName = dir.FullDirName.Value;
                            ims.RenderOptions = dir.RenderOptions.Value;
                        }
                    }
                }
                Info("mc.GetDiectoriesInfo");
                // A new render task starts only when none exists or the last one has completed, so
                // a single render pass runs at a time.
                if (RenderTask == null || RenderTask.IsCompleted)
                {
                    var token = cancellationTokenSource.Token;
                    RenderTask = Task.Run(() =>
                    {
                        lock (RenderLocker)
                        {
                        foreach (var entry in ImgesToTransferList)
                        {
                            try
                            {
                                if (entry.JPGImage.Bitmap == null)
                                    entry.JPGImage.GetJPGImage(null, 170, token);

                            }
                            catch (Exception)
                            {
                                WriteLog($"Unable to create Image thumbnail from DNG! ID: {entry.ID}");
                            }
                        }
                        }
                        // After rendering, the filter and count-mark controls are refreshed on the
                        // UI thread. Each checkbox is checked only if every queued item has that
                        // flag set; All also returns true for an empty queue.
                        this.Dispatcher.Invoke(() =>
                        {
                            FilterTransferList();
                            this.CMLeft.IsChecked = ImgesToTransferList.All(q => q.BoolProperties["CMLeft"]);
                            this.CMRight.IsChecked = ImgesToTransferList.All(q => q.BoolProperties["CMRight"]);
                            this.CMBottom.IsChecked = ImgesToTransferList.All(q => q.BoolProperties["CMBottom"]);
                            this.CMTop.IsChecked = ImgesToTransferList.All(q => q.BoolProperties["CMTop"]);

                            this.OutputView.ShowCountMarks(CMLeft.IsChecked == true, NvQuadFolder.MarkerPosition.Left);
                            this.OutputView.ShowCountMarks(CMRight.IsChecked == true, NvQuadFolder.MarkerPosition.Right);
                            this.OutputView.ShowCountMarks(CMBottom.IsChecked == true, NvQuadFolder.MarkerPosition.Bottom);
                            this.OutputView.ShowCountMarks(CMTop.IsChecked == true, NvQuadFolder.MarkerPosition.Top);
                        });
                    });
                    threads.Add(RenderTask);
                }

                // Items waiting for allocation are ordered by their source DirIndex, so the new
                // sort orders follow the original order.
                List<ImgesToTransfer> toAllocate = ImgesToTransferList.Where(q => q.Status == TransStatus.ToAllocate).OrderBy(q => q.SortOrder).ToList();
                // When the server reports a maximum above 0, items are numbered after it. With
                // maxSortOrder 40 and startOrder 0, three items get 40, 41 and 42, and startOrder
                // stays at 3 for the next drop. Otherwise their DirIndex values are kept.
                long maxSortOrder = await GetMaxSortOrder(toAllocate.Select(q => q.MCDir).Distinct().ToArray(), cancellationTokenSource.Token);
                if (maxSortOrder > 0)
                {
                    foreach (var item in toAllocate)
                    {
                        item.SortOrder = startOrder++ + maxSortOrder;
                    }
                }

                string result1 = await AllocateImages(_UploadKey, toAllocate, cancellationTokenSource.Token);
                // An "Error" result is retried up to 5 more times, 200 ms apart. If all of them
                // fail, the whole queue is dropped and the method returns. A retry that succeeds
                // leaves the loop and its reply is then parsed like a first success.
                if (result1.StartsWith("Error"))
                {
                    int i1 = 5;
                    while (i1 > 0)
                    {
                        await System.Threading.Tasks.Task.Delay(200);
                        result1 = await AllocateImages(_UploadKey, toAllocate, cancellationTokenSource.Token);
                        if (!result1.StartsWith("Error"))
                        {
                            break;
                        }
                        i1--;
                    }
                    // i1 only reaches 0 when all five retries returned "Error".
                    if (i1 == 0)
                    {
                        ImgesToTransferList.Clear();
                        Interlocked.Decrement(ref usingResource);
                        return 0;
                    }
                }
                if (!result1.StartsWith("Error"))
                {
                    // The reply is a JSON array with StudioLineID, MCDirID and MCid for each
                    // allocated image.
                    dynamic receivedData2 = JsonConvert.DeserializeObject<object>(result1);
                    // Parked items are merged into the live queue only when RenderLocker is free.
                    // The parked list itself is also locked while it is copied and cleared.
                    TryLock saveLock = new TryLock(RenderLocker);
                    try
                    {
                        if (saveLock.HasLock && this.saveImgesToTransferList.Count() > 0)
                        {
                            lock (saveImgesToTransferList)
                            {
                                ImgesToTransferList.AddRange(this.saveImgesToTransferList);
                                this.saveImgesToTransferList.Clear();
                            }
                        }
                    }
                    finally
                    {
                        saveLock?.Dispose();
                    }


                    foreach (var item in receivedData2)
                    {
                        try
                        {
                            long StudioLineID = item.StudioLineID;
                            long MCDirID = item.MCDirID;

                            // An item matches when its ID equals StudioLineID, its MCDir has the
                            // same absolute value as MCDirID, it is still ToAllocate or Prepared,
                            // and it has no MCId yet. The MCId test stops one reply entry from
                            // being applied twice.
                            ImgesToTransfer ChangeItem = ImgesToTransferList.Where(q =>
                            (q.ID == StudioLineID && Math.Abs(q.MCDir) == Math.Abs(MCDirID)) && (q.Status == TransStatus.ToAllocate || q.Status == TransStatus.Prepared) && q.MCId == 0)
                                .Select(q => q)
                                .FirstOrDefault();
                            if (ChangeItem != null)
                            {
                                // An item that was still ToAllocate now needs preparing. An item
                                // that was already Prepared goes straight to ToTransfer.
                                if (ChangeItem.Status == TransStatus.ToAllocate)
                                    ChangeItem.Status = TransStatus.ToPrepare;
                                else
                                    ChangeItem.Status = TransStatus.ToTransfer;

                                ChangeItem.MCId = item.MCid;
                            }
                        }
                        catch (Exception ex)
                        {
                            WriteLog($"Error during MC Directory Creation: {ex.Message} {ex.StackTrace}");
                            SLMsgBox.Show(string.Format("{0} not found?", (object)item.ID),"");
                        }
                    }

                    // A finished upload task is dropped so a new one can be started below. A task
                    // that is still running is left as it is.
                    if (this.uploadingTask != null)
                    {
                        if (this.uploadingTask.IsCompleted.Equals(true))
                            this.uploadingTask = null;
                    }
                    // This balances the increment at the top of each loop pass; the path that
                    // gives up after the retries does the same before it returns.
                    Interlocked.Decrement(ref usingResource);
                    if (this.uploadingTask == null)
                    {
                        var token = cancellationTokenSource.Token;
                        // The upload uses the current token, so a later drop that replaces the
                        // token source cancels it.
                        this.uploadingTask = Task.Run (async () => await TransferImageFiles(_UploadKey, token), token);
                    }

                    // The filter task is started only while the FilterItems field is null.
                    if (FilterItems == null)
                    {
                        var tokenFilterItems = cancellationTokenSource.Token;

                        FilterItems = Task.Run(async () => {

                            FilterTransferList();

                            // Runs FilterCacheViews a second time after a 3-second delay.
                            // FilterCacheViews can return null, so each task is awaited only when
                            // one is returned.
                            Task backgroundItemTask = Task.Run(async () =>
                            {
                                await Task.Delay(3000);
                                var vtask = FilterCacheViews();
                                if (vtask != null)
                                    await vtask;
                            }, tokenFilterItems);

                            var nvtask = FilterCacheViews(true);
                            if (nvtask != null)
                                await nvtask;


                        }, tokenFilterItems);
                        threads.Add(FilterItems);
                    }
                    // Clearing the directory map lets the next folder drop rebuild its names from
                    // the current parent.
                    DirRecDict.Clear();
                }
            }
            return count;
        }
    }
}
