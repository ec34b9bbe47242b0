/*
 * Prepares rendered images in the background so they can be transferred. RenderFiles loops over
 * the owner's ImgesToTransferList. On each pass it first merges newly queued items from
 * saveImgesToTransferList. It then takes up to eight items that are still ToAllocate or ToPrepare
 * and passes them to state.prepareImage, four at a time, stopping once nothing is pending.
 * PrepareImageState.Run renders one item, reads the JSON result, writes a thumbnail and advances
 * the item's status. ImageMatcher picks unassigned items for a line and directory, and TempCleaner
 * deletes stale transfer files.
 */
using Newtonsoft.Json;
using JaldaVo.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaVo
{
	public partial class MCBrowse : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
	{
		private sealed partial class RenderLoop
		{
			internal void RenderFiles()
			{
				// The shared counter gives the thread a numbered name.
				System.Threading.Thread.CurrentThread.Name = string.Format("RenderFiles_{0}", MCBrowse._ThreadsCalled++);
				// Holds the index of the last list entry examined; starting at -1 makes the first
				// pass look at index 0.
				int cursor = -1;
				for (; ; )
				{
					MCBrowse.ImgesToTransfer imgesToTransfer = null;
					// The merge runs only when HasLock reports the lock was obtained; otherwise
					// the queued items wait for a later pass.
					using (TryLock tryLock = new TryLock(this.state.owner.RenderLocker))
					{
						if (tryLock.HasLock)
						{
							if (this.state.owner.saveImgesToTransferList.Count<MCBrowse.ImgesToTransfer>() > 0)
							{
								var saveImgesToTransferList = this.state.owner.saveImgesToTransferList;
								lock (saveImgesToTransferList)
								{
									this.state.owner.ImgesToTransferList.AddRange(this.state.owner.saveImgesToTransferList);
									this.state.owner.saveImgesToTransferList.Clear();
								}
							}
						}
					}
					List<MCBrowse.ImgesToTransfer> list;
					lock (this.state.owner.RenderLocker)
					{
					// This batch of at most eight is what actually gets processed; imgesToTransfer
					// below only decides whether the loop continues.
					list = (from q in this.state.owner.ImgesToTransferList
														   where q.Status == MCBrowse.TransStatus.ToAllocate || q.Status == MCBrowse.TransStatus.ToPrepare
														   select q).Take(8).ToList<MCBrowse.ImgesToTransfer>();
					// Steps forward one index per pass; if that entry isn't pending, the first
					// pending entry is used instead.
					if (cursor < this.state.owner.ImgesToTransferList.Count - 1)
					{
						MCBrowse.ImgesToTransfer next = this.state.owner.ImgesToTransferList[cursor + 1];
						if (next.Status == MCBrowse.TransStatus.ToAllocate || next.Status == MCBrowse.TransStatus.ToPrepare)
						{
							imgesToTransfer = next;
						}
						cursor++;
					}
					if (imgesToTransfer == null)
					{
						imgesToTransfer = (from q in this.state.owner.ImgesToTransferList
										   where q.Status == MCBrowse.TransStatus.ToAllocate || q.Status == MCBrowse.TransStatus.ToPrepare
										   select q).FirstOrDefault<MCBrowse.ImgesToTransfer>();
						// With no pending item, IndexOf(null) returns -1, so cursor becomes 0.
						cursor = this.state.owner.ImgesToTransferList.IndexOf(imgesToTransfer) + 1;
					}
					}
					if (imgesToTransfer == null)
					{
						break;
					}
					CancellationToken token = this.token;
					if (token.IsCancellationRequested)
					{
						// Cancellation aborts the thread instead of returning from the loop.
						System.Threading.Thread.CurrentThread.Abort();
					}
					// Blocks until the whole batch is done, running at most four items
					// concurrently.
					Parallel.ForEach<MCBrowse.ImgesToTransfer>(list, new ParallelOptions
					{
						MaxDegreeOfParallelism = 4
					}, new System.Action<MCBrowse.ImgesToTransfer>(this.state.prepareImage));
				}
			}
		}

		private sealed class PrepareImageState
		{
			internal void Run(object token)
			{
				try
				{
					long id = this.item.ID;
					string renderOptions = this.item.RenderOptions;
					string text = this.state.owner.PrepareImage(id, renderOptions);
					// A null result or the literal "error" marks the item Failed.
					if (text != null && text != "error")
					{
						MCBrowse.RenderFileRes renderFileRes = JsonConvert.DeserializeObject<MCBrowse.RenderFileRes>(text);
						this.item.FileName = renderFileRes.FileName;
						this.item.FileNameTmb = renderFileRes.FileName + ".tmp.jpg";
						try
						{
							// Bundles get no resized thumbnail, yet FileNameTmb keeps its path.
							if (Path.GetExtension(this.item.FileName).ToLower() != ".zipbundle")
							{
								// Thumbnail is resized with arguments 80 and 0 at quality 70.
								new JaldaVo.Utils.ImageResizing(this.item.FileName).Resize(80, 0).Quality(70).Save(renderFileRes.FileName + ".tmp.jpg", true);
							}
						}
						catch (Exception ex)
						{
							this.item.FileNameTmb = null;
							this.state.owner.WriteLog(string.Format("No Thumbnail for {0} available, {1}", this.item.ID, ex.Message));
						}
						// If the rendered file is missing, this throws and the outer catch marks
						// the item Failed.
						this.item.FileSize = new System.IO.FileInfo(renderFileRes.FileName).Length;
						if (!string.IsNullOrEmpty(this.item.FileName))
						{
							// An item that was ToAllocate becomes Prepared; any other status
							// becomes ToTransfer.
							if (this.item.Status == MCBrowse.TransStatus.ToAllocate)
							{
								this.item.Status = MCBrowse.TransStatus.Prepared;
							}
							else
							{
								this.item.Status = MCBrowse.TransStatus.ToTransfer;
							}
						}
						else
						{
							this.item.Status = MCBrowse.TransStatus.Failed;
						}
					}
					else
					{
						this.item.Status = MCBrowse.TransStatus.Failed;
					}
				}
				catch (Exception)
				{
					this.state.owner.WriteLog(string.Format("Error in Rendering File {0}", this.item.ID));
					this.item.Status = MCBrowse.TransStatus.Failed;
				}
			}

			public MCBrowse.ImgesToTransfer item;

			public MCBrowse.RenderState state;
		}

		private sealed class ImageMatcher
		{
			internal bool Matches(MCBrowse.ImgesToTransfer q)
			{
				// Directory IDs are compared ignoring sign, so -5 matches 5; MCId must still be 0.
				return q.ID == this.StudioLineID && Math.Abs(q.MCDir) == Math.Abs(this.MCDirID) && (q.Status == MCBrowse.TransStatus.ToAllocate || q.Status == MCBrowse.TransStatus.Prepared) && q.MCId == 0L;
			}

			public long StudioLineID;

			public long MCDirID;
		}

		private sealed class TempCleaner
		{
			internal void Clean()
			{
				// Reads TempDir\MCTransfer\ and keeps files last accessed more than four hours
				// ago, which are then deleted.
				List<FileInfo> list = (from f in (from f in Directory.GetFiles(this.TempDir + "\\MCTransfer\\")
												  select new System.IO.FileInfo(f)).Where(delegate (System.IO.FileInfo f)
												  {
													  return f.LastAccessTime < System.DateTime.Now.AddHours(-4.0);
												  })
										   select f).ToList<FileInfo>();
				list.ForEach(delegate (FileInfo f)
				{
					f.Delete();
				});
			}

			public string TempDir;
		}
	}
}
