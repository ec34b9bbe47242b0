/*
 * Routes calls from the page to handlers for uploading, downloading, logging, login, sync and
 * recovery of interrupted transfers, choosing the handler by the string in the call's func member.
 * Some branches return their handler's awaited string. If any branch throws, the exception is
 * logged together with the call, and the method then returns the not-found message.
 */
using HwndExtensions;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Policy;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Resources;
using TranslationByMarkupExtension;

namespace JaldaVo
{
	public partial class MCBrowse : UserControl, IComponentConnector
	{
		/// <summary>
		/// Call is read through dynamic binding, so each branch's member names are only checked at
		/// run time.
		/// </summary>
		private async Task<string> CallFunction(dynamic Call)
		{
			try
			{
				string func = Call.func.Value as string;
				switch (func)
				{
				case "DirectoryDeleted":
					{
						long id = Convert.ToInt64(Call.id.Value);
						RemoveAllDirIDsFromList(id);
						break;
					}
				case "WriteToLog":
					WriteLog(Call.param.Value);
					break;
				case "UploadFilesToCommunityNew":
					return await UploadFilesToCommunityNew(Call.dataStr.Value, Convert.ToInt64(Call.mcDir.Value), Call.uploadKey.Value);
				case "UploadOneFileToCommunity2":
				case "ContinueUploadingFile":
				case "PauseUploadingFile":
				case "StopuploadingFiles":
				case "CanContinue":
				case "AllocateImageFailed":
				case "Browse":
					break;
				case "SLDownloadFile":
					{
						string param = Call.Param.Value;
						return await DownloadFromMC(param);
					}
				case "User":
					CurrentUser = Call.name.Value;
					break;
				case "Pass":
					MCLogin.CheckAndSaveLogin(CurrentUser, Call.pwd.Value, null);
					break;
				case "ImageDeleted":
					{
						string slguid = Call.slguid;
						MediaCenterSync.UpdateMCIds(slguid, null);
						break;
					}
				case "CheckContinueLoading":
					{
						string tempDir = GetTempDirectory();
						// createdNew is true only when no other holder of the appName mutex
						// exists, so transfer recovery runs only in the first instance.
						_mutex = new Mutex(true, appName, out createdNew);
						if (createdNew && File.Exists(tempDir + "\\MCTrans.txt"))
						{
							string text = "";
							try
							{
								text = File.ReadAllText(tempDir + "\\MCTrans.txt");
							}
							catch (Exception)
							{
								WriteLog("Unable to read from MCTrans.txt");
							}
							// Only entries below Finished are kept from the saved file.
							var collection = (from q in JsonConvert.DeserializeObject<ObservableList<ImgesToTransfer>>(text)
								where q.Status < TransStatus.Finished
								select q).ToList();
							ImgesToTransferList.AddRange(collection);
							// The whole list is scanned, so unfinished entries already held are
							// reset too; anything past ToAllocate restarts at ToPrepare, and the
							// rest restart at ToAllocate.
							foreach (ImgesToTransfer current in ImgesToTransferList)
							{
								if (current.Status < TransStatus.Finished)
								{
									if (current.Status > TransStatus.ToAllocate)
									{
										current.Status = TransStatus.ToPrepare;
									}
									else
									{
										current.Status = TransStatus.ToAllocate;
									}
								}
							}
							if (ImgesToTransferList.Count > 0)
							{
								// If the user accepts, the saved transfers resume; otherwise the
								// file is deleted and the list is emptied.
								if (new SLMsgBox().Show(this, TranslationManager.Instance.Translate("mc.ContinueLastTransfer").ToString(), "", 4u, true) == 6)
								{
									await PrepareFileForCommunity("Continue:", -1L, "");
								}
								else
								{
									File.Delete(tempDir + "\\MCTrans.txt");
									ImgesToTransferList.Clear();
								}
							}
							else
							{
								// A completed cleanup task is dropped so a new one can start,
								// while a running one is left alone, so only one runs at a time.
								if (freeDisk != null && freeDisk.IsCompleted)
								{
									freeDisk = null;
								}
								if (freeDisk == null)
								{
									freeDisk = Task.Run(() => FreeDiskSpace(tempDir));
								}
							}
						}
						break;
					}
				case "GetWarterMarkXML":
					return await GetWaterMarkXML();
				default:
					return string.Format("The funtion {0} was not  found", Call.func);
				}
			}
			catch (Exception ex)
			{
				WriteLog($"Fehler in Funktionsaufruf {ex.Message} {Call}");
			}
			return string.Format("The funtion {0} was not  found", Call.func);
		}
	}
}
