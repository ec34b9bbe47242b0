/*
 * Handles files dropped onto the control and uploads them in the background. A drop takes a named
 * mutex, gathers files with allowed extensions, runs them in groups through MCFilesIntegrityForm
 * and then calls StartDropRoutine. That routine merges unfinished items from MCTrans.txt and items
 * queued in saveImgesToTransferList into ImgesToTransferList. It then loops: it transfers batches,
 * retries failed items, reports progress each second and writes unfinished items back to
 * MCTrans.txt. After a long idle stretch it calls CallUploadFinished, cancels its tasks, clears
 * the lists and releases the mutex so a later drop can start a new session.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Security.Policy;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Newtonsoft.Json;
using Lucene.Net.Support;
using TranslationByMarkupExtension;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for MCBrowse.xaml
    /// </summary>
    public partial class MCBrowse : UserControl
    {

        #region Uploadthumbstopicture
        /// <summary>
        /// Starts an upload session and returns as soon as the background loop is launched, without
        /// waiting for any transfer. Restored items and newly queued items share
        /// ImgesToTransferList, and their Status values drive every decision in the loop.
        /// </summary>
        private void StartDropRoutine()
		{
			// The resume file is rewritten at the end of each transfer round with every item not
			// yet TransferedAnOk, so a session that stopped early picks those items up again here.
			string tempPath = GetTempDirectory() + "\\MCTrans.txt";
			List<MCBrowse.ImgesToTransfer> list = new List<ImgesToTransfer>();
			if (File.Exists(tempPath))
			{
				// Any read or parse error is swallowed, and the session keeps only the items
				// restored before the error, possibly none.
				try
				{
					string s = File.ReadAllText(tempPath);
					List<ImgesToTransfer> list2 = JsonConvert.DeserializeObject<List<ImgesToTransfer>>(s);
					foreach (ImgesToTransfer t in list2)
					{
						// Finished items are left out; the rest are pointed at the current
						// DropDirectory under their own Name, e.g. Name a.jpg becomes
						// DropDirectory\a.jpg.
						if (t.Status != TransStatus.TransferedAnOk)
						{
							if (!string.IsNullOrEmpty(DropDirectory))
							{
								t.PathFrom = DropDirectory + "\\" + t.Name;
							}
							list.Add(t);
						}
					}
				}
				catch (Exception)
				{
				}
			}
			List<Task> threads = new List<Task>();
			CancellationToken token;
			// A fresh token source for each session; the loop and the progress reporter both stop
			// on it, and the idle shutdown cancels it.
			lock (UploadLocker)
			{
				cancellationTokenSource = new CancellationTokenSource();
				token = cancellationTokenSource.Token;
				ImgesToTransferList.AddRange(list);
			}
			InitMC();
			Task.Run(async delegate
			{
				if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = string.Format("MCUploadTask_{0}", _ThreadsCalled++);
				int idleRounds = 0;
				bool keepTracking = true;
				// Progress reporter: every second it reports the done count (status at or above
				// TransferedAnOk) out of the total, e.g. 3 done of 10 gives "#<mc.File> 3 <mc.of>
				// 10". It stops when keepTracking turns false or the token is cancelled.
				Task task = Task.Run(async delegate
				{
					if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = string.Format("InfoThread_{0}", _ThreadsCalled++);
					while (keepTracking)
					{
						try
						{
							Info(string.Concat(new string[]
							{
								"#",
								TranslationManager.Instance.Translate("mc.File")?.ToString(),
								string.Format(" {0} ", ImgesToTransferList.Where((ImgesToTransfer q) => q.Status >= TransStatus.TransferedAnOk).Count().ToString()),
								TranslationManager.Instance.Translate("mc.of")?.ToString(),
								string.Format(" {0}", ImgesToTransferList.Count)
							}), ImgesToTransferList.Where((ImgesToTransfer q) => q.Status >= TransStatus.TransferedAnOk).Count(), ImgesToTransferList.Count(), false);
						}
						catch (Exception)
						{
						}
						await Task.Delay(1000);
						if (token.IsCancellationRequested)
						{
							break;
						}
					}
				}, token);
				// Collected so the shutdown can wait for the reporter before clearing the lists it
				// reads.
				threads.Add(task);
				while (true)
				{
					// Set by the shutdown below, so the round after the shutdown ends the loop
					// here.
					if (token.IsCancellationRequested)
					{
						break;
					}
					List<ImgesToTransfer> imgesToTransferList;
					// Items queued by drops wait in saveImgesToTransferList and move into the
					// working list only when TryLock reports HasLock on RenderLocker; otherwise
					// they wait for a later round.
					TryLock _trylock = new TryLock(RenderLocker);
					try
					{
						if (_trylock.HasLock && saveImgesToTransferList.Count() > 0)
						{
							imgesToTransferList = saveImgesToTransferList;
							bool listLocked = false;
							try
							{
								Monitor.Enter(imgesToTransferList, ref listLocked);
								ImgesToTransferList.AddRange(saveImgesToTransferList);
								saveImgesToTransferList.Clear();
							}
							finally
							{
								if (listLocked)
								{
									Monitor.Exit(imgesToTransferList);
								}
							}
						}
					}
					finally
					{
						if (_trylock != null)
						{
							_trylock.Dispose();
						}
					}
					// num counts pending work, both fresh and to retry; the batch takes at most 18
					// fresh items, in list order.
					int num = ImgesToTransferList.Where((ImgesToTransfer q) => q.Status == TransStatus.ToTransfer || q.Status == TransStatus.HasToRetry).Count();
					List<ImgesToTransfer> imgesToTransfer = (from q in (from q in ImgesToTransferList
					where q.Status == TransStatus.ToTransfer
					select q).Select(q => q)
					select q).Take<ImgesToTransfer>(18).ToList<ImgesToTransfer>();
					// When every item is done, the reporter stops and a last report goes out with
					// the final flag true; an empty list also counts as all done, 0 of 0.
					if (ImgesToTransferList.Where((ImgesToTransfer q) => q.Status == TransStatus.TransferedAnOk).Count() == ImgesToTransferList.Count())
					{
						keepTracking = false;
						Info(string.Concat(new string[]
						{
							"#",
							TranslationManager.Instance.Translate("mc.File")?.ToString(),
							string.Format(" {0} ", ImgesToTransferList.Where((ImgesToTransfer q) => q.Status >= TransStatus.TransferedAnOk).Count().ToString()),
							TranslationManager.Instance.Translate("mc.of")?.ToString(),
							string.Format(" {0}", ImgesToTransferList.Count)
						}), ImgesToTransferList.Where((ImgesToTransfer q) => q.Status == TransStatus.TransferedAnOk).Count(), ImgesToTransferList.Count(), true);
					}
					// With nothing pending, each pass waits one second and counts an idle round
					// only if no item has a status from 1 up to, but not including,
					// TransferedAnOk; any such item resets the count.
					if (num == 0)
					{
						await Task.Delay(1000);
						object upload = UploadLocker;
						bool uploadLocked = false;
						try
						{
							Monitor.Enter(upload, ref uploadLocked);
							if (ImgesToTransferList.Where((ImgesToTransfer q) => (int)q.Status >= 1 && q.Status < TransStatus.TransferedAnOk).Count() == 0)
							{
								idleRounds++;
							}
							else
							{
								idleRounds = 0;
							}
						}
						finally
						{
							if (uploadLocked)
							{
								Monitor.Exit(upload);
							}
						}
						// The session ends only after 16 consecutive idle rounds, so at least
						// about 16 seconds after the last pending item cleared.
						if (idleRounds <= 15)
						{
							continue;
						}
						ImgesToTransfer toDelete = null;
						Interlocked.Read(ref usingResource);
						// A nonzero usingResource postpones the end and restarts the idle count.
						if (usingResource != 0L)
						{
							idleRounds = 0;
							continue;
						}
						// Any item whose status value is below 8 also keeps the session open, but
						// without resetting the idle count.
						num = ImgesToTransferList.Where((ImgesToTransfer q) => (int)q.Status < 8).Count();
						if (num != 0)
						{
							continue;
						}
						upload = UploadLocker;
						uploadLocked = false;
						try
						{
							Monitor.Enter(upload, ref uploadLocked);
							// The MCDir of the last item in the list is the one handed to
							// CallUploadFinished.
							toDelete = ImgesToTransferList.LastOrDefault<ImgesToTransfer>();
						}
						finally
						{
							if (uploadLocked)
							{
								Monitor.Exit(upload);
							}
						}
						if (toDelete != null)
						{
							await CallUploadFinished(toDelete.MCDir, cancellationTokenSource.Token);
						}
						// Cancelling stops the reporter and ends the loop at its next check;
						// waiting on threads lets the reporter leave before the lists it reads are
						// cleared.
						cancellationTokenSource.Cancel();
						Task.WaitAll(threads.ToArray());
						ImgesToTransferList.Clear();
						errorImgList.Clear();
						HideTransferProgress();
						base.Dispatcher.Invoke(() => ErrorsDuringDrop.IsOpen = false);
						// The mutex was taken on the UI thread in the drop handler, so it is
						// released there too; setting it to null lets the next drop create a new
						// one.
						if (_mutex != null)
						{
							base.Dispatcher.Invoke(() => _mutex.ReleaseMutex());
							_mutex.Dispose();
							_mutex = null;
						}
						startOrder = 1L;
					}
					else
					{
						List<ImgesToTransfer> imgesToTransferList2;
						// A second drain, under the same rule as above, for items queued while
						// this round's counts were taken; they join the next round's batch.
						_trylock = new TryLock(RenderLocker);
						try
						{
							if (_trylock.HasLock && saveImgesToTransferList.Count() > 0)
							{
								imgesToTransferList2 = saveImgesToTransferList;
								bool listLocked = false;
								try
								{
									Monitor.Enter(imgesToTransferList2, ref listLocked);
									ImgesToTransferList.AddRange(saveImgesToTransferList);
									saveImgesToTransferList.Clear();
								}
								finally
								{
									if (listLocked)
									{
										Monitor.Exit(imgesToTransferList2);
									}
								}
							}
						}
						finally
						{
							if (_trylock != null)
							{
								_trylock.Dispose();
							}
						}
						ParallelOptions po = new ParallelOptions
						{
							MaxDegreeOfParallelism = 4
						};
						// Up to 4 transfers run at once. After each one, a single make-visible
						// task is started under VisualizeImgesLocker if none exists; it calls
						// Make100Visible every 3 seconds until its token is cancelled, then sets
						// FilterItems to null.
						Parallel.ForEach<ImgesToTransfer>(imgesToTransfer, po, delegate(ImgesToTransfer q)
						{
							object upload;
							q.TransferImageHost();
							upload = UploadLocker;
							bool uploadLocked = false;
							try
							{
								Monitor.Enter(upload, ref uploadLocked);
							}
							finally
							{
								if (uploadLocked)
								{
									Monitor.Exit(upload);
								}
							}
							upload = VisualizeImgesLocker;
							uploadLocked = false;
							try
							{
								Monitor.Enter(upload, ref uploadLocked);
								if (IsVisualizeForAImgestoken == null)
								{
									IsVisualizeForAImgestoken = new CancellationTokenSource();
									CancellationToken tokenFilterItems = IsVisualizeForAImgestoken.Token;
									Task task2 = Task.Run(async delegate
									{
										if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = string.Format("MakeItemsVisibleThread_{0}", _ThreadsCalled++);
										while (!tokenFilterItems.IsCancellationRequested)
										{
											Make100Visible();
											await Task.Delay(3000);
										}
										FilterItems = null;
									}, tokenFilterItems);
								}
							}
							finally
							{
								if (uploadLocked)
								{
									Monitor.Exit(upload);
								}
							}
						});
						object uploadLocker = UploadLocker;
						bool uploadLocked = false;
						List<ImgesToTransfer> second;
						try
						{
							Monitor.Enter(uploadLocker, ref uploadLocked);
							// Failed items get another attempt only while RetrysCount is below 6.
							// Items at 6 or more stay HasToRetry and still count toward num above,
							// so the idle shutdown cannot begin while any of them remains.
							second = ImgesToTransferList.Where((ImgesToTransfer q) => q.Status == TransStatus.HasToRetry && q.RetrysCount < 6).Select(q => q).ToList<ImgesToTransfer>();
						}
						finally
						{
							if (uploadLocked)
							{
								Monitor.Exit(uploadLocker);
							}
						}
						List<ImgesToTransfer> hasToRetry = second;
						ParallelOptions retryOptions = new ParallelOptions
						{
							MaxDegreeOfParallelism = 2
						};
						// Retries run at most two at a time, and only after the fresh batch has
						// finished.
						Parallel.ForEach<ImgesToTransfer>(hasToRetry, retryOptions, delegate(ImgesToTransfer q)
						{
							object upload;
							upload = UploadLocker;
							bool uploadLocked = false;
							try
							{
								Monitor.Enter(upload, ref uploadLocked);
							}
							finally
							{
								if (uploadLocked)
								{
									Monitor.Exit(upload);
								}
							}
							q.TransferImageHost();
						});
						// Only unfinished items are saved, overwriting the resume file read at
						// session start; a failed write is logged and the loop goes on.
						string s2 = JsonConvert.SerializeObject(ImgesToTransferList.Where((ImgesToTransfer q) => q.Status < TransStatus.TransferedAnOk), Formatting.Indented);
						try
						{
							File.WriteAllText(GetTempDirectory() + "\\MCTrans.txt", s2);
						}
						catch (Exception)
						{
							WriteLog("unable to write into MCTrans.txt");
						}
					}
				}
			});
		}
		/// <summary>
		/// Shared counter checked by the idle shutdown; while it is nonzero the session does not
		/// end.
		/// </summary>
		public static long usingResource = 0L;
        private async void MCFiles_PreviewDrop(object sender, DragEventArgs e)
        {
			// An invalid move leaves the event unhandled, so other handlers can still act on it.
			if (MouseUtilities.IsInvalidMove)
			{
				e.Handled = false;
			}
			else
			{
				e.Handled = true;
				// The drag data is read here: it is not usable once the drop event has returned.
				// A drop without files counts as no files.
				string[] filesDropped = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop) ?? new string[0];
				try
				{
					// The work runs off the UI thread; awaiting it delays the icon hide below
					// until the drop thread returns.
					await Task.Run(delegate()
					{
						if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = string.Format("MCDropThread_{0}", _ThreadsCalled++);
						bool gotMutex = false;
						try
						{
							if (_mutex == null)
							{
								_mutex = new Mutex(false, "MCDrop_" + System.Reflection.Assembly.GetEntryAssembly().GetName().Name);
							}
							// WaitOne(0) never blocks. The named mutex lets only one drop session
							// run at a time for this entry assembly name, and later drops fall
							// through to the errors form instead.
							// Taken on the UI thread, where the session's end releases it: a mutex
							// belongs to the thread that took it.
							gotMutex = base.Dispatcher.Invoke(() => _mutex.WaitOne(0));
						}
						catch (Exception)
						{
						}
						// Only a drop that got the mutex starts a session. Each such drop gets a
						// new GUID-named folder under the temp directory, and that folder also
						// becomes the base path for restored items.
						if (gotMutex)
						{
							DropDirectory = GetTempDirectory() + "\\" + Guid.NewGuid().ToString();
							Directory.CreateDirectory(DropDirectory);
							// Runs on a factory limited to 2 concurrent tasks; task.Wait holds the
							// drop thread until StartDropRoutine has launched its loop.
							Task task = LimitedTaskFactory.
											Factory(CancellationToken.None, 2, TaskCreationOptions.None)
											.Run(delegate
											{
												base.Dispatcher.Invoke(DispatcherPriority.Normal, 
													new Action(delegate
													{ 
														showTransferIco();
													}));
												if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = string.Format("MCDropTransferThread_{0}", _ThreadsCalled++);
												string[] filesToReceive = new string[0];
												filesToReceive = new DirectoryInfo(DropDirectory)
													.EnumerateFiles("*.*", SearchOption.AllDirectories)
													.Where(q => DroppableformatsList.Any(w => string.Compare("." + w.Data, q.Extension, true) == 0))
													.Select(q => q.FullName)
													.ToArray<string>();
												
												// Files already in DropDirectory with an allowed
												// extension are used unless there are fewer of them
												// than were dropped; in that case the dropped paths
												// are filtered by extension instead. For example,
												// with an empty folder, a.JPG and b.txt dropped and
												// jpg allowed, 0 < 2, so a.JPG is taken, because the
												// comparison ignores case.
												if (filesToReceive.Length< filesDropped.Length)
												{
													filesToReceive = filesDropped
														.Where(q=> DroppableformatsList.Any(w => string.Compare("." + w.Data, Path.GetExtension(q), true) == 0))
														.ToArray<string>();
												}
												ParallelOptions po = new ParallelOptions
												{
													MaxDegreeOfParallelism = 2
												};
												string[] allowedFiles = null;

												// Files go through in groups made by ChunkBy(2), two
												// groups at a time. Each group gets its own
												// MCFilesIntegrityForm, which is set up with
												// InitMCComm and then resolves duplicates.
												Parallel.ForEach<string[]>(filesToReceive.ToList().ChunkBy(2).Select(q => q.ToArray()), po, delegate(string[] files_to_receive)
												{
													int totalFilesToReceive = files_to_receive.Count<string>();
													MCFilesIntegrityForm mcfilesform = new MCFilesIntegrityForm(files_to_receive, base.Parent as Window, false);

													mcfilesform.InitMCComm();
													// Snapshots of saveImgesToTransferList taken before
													// and after duplicate resolution go to
													// MCTransPre.txt and MCTransPost.txt, each only when
													// RenderLocker is obtained.
													TryLock _trylock = new TryLock(RenderLocker);
													try
													{
														if (_trylock.HasLock)
														{
															string s1 = JsonConvert.SerializeObject(saveImgesToTransferList, Formatting.Indented);
															File.WriteAllText(GetTempDirectory() + "\\MCTransPre.txt", s1);
														}
													}
													finally
													{
														if (_trylock != null)
														{
															_trylock.Dispose();
														}
													}
													mcfilesform.ResolveMCduplicated();
														
														string[] forTheDropout = allowedFiles;
														string[] first = mcfilesform.GetAllowedFiles();
														if (forTheDropout != null)
														{
															IEnumerable<string> second = first;
															forTheDropout = forTheDropout.Concat(second).ToArray<string>();
														}
														else
														{
															forTheDropout = first;
														}
														allowedFiles = forTheDropout;

													TryLock _trylock2 = new TryLock(RenderLocker);
													try
													{
														if (_trylock2.HasLock)
														{
															string contents2 = JsonConvert.SerializeObject(saveImgesToTransferList, Formatting.Indented);
															File.WriteAllText(GetTempDirectory() + "\\MCTransPost.txt", contents2);
														}
													}
													finally
													{
														if (_trylock2 != null)
														{
															_trylock2.Dispose();
														}
													}
												});

												// Called once, after every group has been processed.
												StartDropRoutine();
											});
							task.Wait();
							
							return;
						}
						// Reached when another session holds the mutex or taking it failed: an
						// errors form that is already open is refreshed, otherwise a new one is
						// shown, owned by the parent window.
						base.Dispatcher.Invoke(delegate
						{
						var v = this.FindMCErrorsForm();
						if (v != null)
						{
							v.SimpleRefresh(null);
							return;
						}
						v = new Form_MCErrors();
						v.Owner = (base.Parent as Window);
						v.Title = TranslationManager.Instance.Translate("MC.FilesIntegrityTitle").ToString();
						v.Show();
						});
					});
				}
				catch (Exception ex)
				{
					// Logs the message, then every stack frame of the exception joined into a
					// single entry.
					WriteLog("ERROR: MCFiles_PreviewDrop:" + ex.Message);
					StackTrace st = new StackTrace(ex, true);
					string text = string.Empty;
					for (int j = 0; j < st.FrameCount; j++)
					{
						text += st.GetFrame(j).ToString();
					}
					WriteLog("ERROR: " + text);
				}
				// Runs after both paths and after errors, so the icon shown by the transfer task
				// is hidden once the drop thread returns, not when the uploads end.
				base.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(async delegate()
				{
					this.hideTransferIco();
				}));
			}
		}
        /// <summary>
        /// Returns the first open Form_MCErrors window of the application, or null when none is
        /// open.
        /// </summary>
        private Form_MCErrors FindMCErrorsForm()
        {

            return System.Windows.Application.Current.Windows.OfType<Form_MCErrors>().FirstOrDefault();
        }

		#endregion
	}
}
