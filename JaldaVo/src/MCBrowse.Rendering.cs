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
		private sealed partial class ci
		{
			internal void RenderFiles()
			{
				System.Threading.Thread.CurrentThread.Name = string.Format("RenderFiles_{0}", MCBrowse._ThreadsCalled++);
				int num = -1;
				for (; ; )
				{
					MCBrowse.ImgesToTransfer imgesToTransfer = null;
					// If another thread holds RenderLocker, the merge is skipped for this pass;
					// queued items are picked up on a later pass.
					using (TryLock tryLock = new TryLock(this.ud.sp.RenderLocker))
					{
						if (tryLock.HasLock)
						{
							if (this.ud.sp.saveImgesToTransferList.Count<MCBrowse.ImgesToTransfer>() > 0)
							{
								var saveImgesToTransferList = this.ud.sp.saveImgesToTransferList;
								lock (saveImgesToTransferList)
								{
									// Items are moved under the list's lock so entries queued
									// meanwhile are neither lost nor added twice.
									this.ud.sp.ImgesToTransferList.AddRange(this.ud.sp.saveImgesToTransferList);
									this.ud.sp.saveImgesToTransferList.Clear();
								}
							}
						}
					}
					List<MCBrowse.ImgesToTransfer> list;
					lock (this.ud.sp.RenderLocker)
					{
					list = (from q in this.ud.sp.ImgesToTransferList
														   where q.Status == MCBrowse.TransStatus.ToAllocate || q.Status == MCBrowse.TransStatus.ToPrepare
														   select q).Take(8).ToList<MCBrowse.ImgesToTransfer>();
					// The cursor walks the list one index per pass; the item it lands on only
					// decides whether the loop goes on, while the work itself is the batch taken
					// above.
					if (num < this.ud.sp.ImgesToTransferList.Count - 1)
					{
						MCBrowse.ImgesToTransfer imgesToTransfer2 = this.ud.sp.ImgesToTransferList[num + 1];
						if (imgesToTransfer2.Status == MCBrowse.TransStatus.ToAllocate || imgesToTransfer2.Status == MCBrowse.TransStatus.ToPrepare)
						{
							imgesToTransfer = imgesToTransfer2;
						}
						num++;
					}
					if (imgesToTransfer == null)
					{
						imgesToTransfer = (from q in this.ud.sp.ImgesToTransferList
										   where q.Status == MCBrowse.TransStatus.ToAllocate || q.Status == MCBrowse.TransStatus.ToPrepare
										   select q).FirstOrDefault<MCBrowse.ImgesToTransfer>();
						// The cursor is moved past the found item, so the next pass resumes
						// scanning after it instead of at the start.
						num = this.ud.sp.ImgesToTransferList.IndexOf(imgesToTransfer) + 1;
					}
					}
					if (imgesToTransfer == null)
					{
						// The loop ends only when no item is in ToAllocate or ToPrepare, so it
						// keeps running until every item has left those states.
						break;
					}
					CancellationToken token = this.token;
					if (token.IsCancellationRequested)
					{
						System.Threading.Thread.CurrentThread.Abort();
					}
					// Up to eight items per pass, at most four rendered at once.
					Parallel.ForEach<MCBrowse.ImgesToTransfer>(list, new ParallelOptions
					{
						MaxDegreeOfParallelism = 4
					}, new System.Action<MCBrowse.ImgesToTransfer>(this.ud.ta));
				}
			}
		}

		private sealed class PrepareImageState
		{
			internal void Run(object token)
			{
				try
				{
					long id = this.x.ID;
					string renderOptions = this.x.RenderOptions;
					string text = this.uf.sp.PrepareImage(id, renderOptions);
					if (text != null && text != "error")
					{
						MCBrowse.RenderFileRes renderFileRes = JsonConvert.DeserializeObject<MCBrowse.RenderFileRes>(text);
						this.x.FileName = renderFileRes.FileName;
						this.x.FileNameTmb = renderFileRes.FileName + ".tmp.jpg";
						try
						{
							// Bundle files get no preview image.
							if (Path.GetExtension(this.x.FileName).ToLower() != ".zipbundle")
							{
								new JaldaVo.Utils.ImageResizing(this.x.FileName).Resize(80, 0).Quality(70).Save(renderFileRes.FileName + ".tmp.jpg", true);
							}
						}
						catch (Exception ex)
						{
							// A missing preview is not fatal: the item keeps its rendered file and
							// is only logged.
							this.x.FileNameTmb = null;
							this.uf.sp.WriteLog(string.Format("No Thumbnail for {0} available, {1}", this.x.ID, ex.Message));
						}
						this.x.FileSize = new System.IO.FileInfo(renderFileRes.FileName).Length;
						if (!string.IsNullOrEmpty(this.x.FileName))
						{
							// An item queued for allocation stops at Prepared; any other item goes
							// straight to ToTransfer.
							if (this.x.Status == MCBrowse.TransStatus.ToAllocate)
							{
								this.x.Status = MCBrowse.TransStatus.Prepared;
							}
							else
							{
								this.x.Status = MCBrowse.TransStatus.ToTransfer;
							}
						}
						else
						{
							this.x.Status = MCBrowse.TransStatus.Failed;
						}
					}
					else
					{
						this.x.Status = MCBrowse.TransStatus.Failed;
					}
				}
				catch (Exception)
				{
					this.uf.sp.WriteLog(string.Format("Error in Rendering File {0}", this.x.ID));
					this.x.Status = MCBrowse.TransStatus.Failed;
				}
			}

			public MCBrowse.ImgesToTransfer x;

			public MCBrowse.bv uf;
		}

		private sealed class ImageMatcher
		{
			internal bool Matches(MCBrowse.ImgesToTransfer q)
			{
				// The folder IDs are compared by absolute value, so the sign is ignored; only
				// items with MCId zero match.
				return q.ID == this.StudioLineID && Math.Abs(q.MCDir) == Math.Abs(this.MCDirID) && (q.Status == MCBrowse.TransStatus.ToAllocate || q.Status == MCBrowse.TransStatus.Prepared) && q.MCId == 0L;
			}

			public long StudioLineID;

			public long MCDirID;
		}

		private sealed class TempCleaner
		{
			internal void Clean()
			{
				List<FileInfo> list = (from f in (from f in Directory.GetFiles(this.TempDir + "\\MCTransfer\\")
												  select new System.IO.FileInfo(f)).Where(delegate (System.IO.FileInfo f)
												  {
													  // Age is judged by last access time, not creation
													  // time.
													  return f.LastAccessTime < System.DateTime.Now.AddHours(-4.0);
												  })
										   select f).ToList<FileInfo>();
				list.ForEach(delegate (FileInfo f)
				{
					// A file that cannot be deleted throws here and stops the remaining deletions.
					f.Delete();
				});
			}

			public string TempDir;
		}
	}
}
