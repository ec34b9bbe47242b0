/*
 * Copies image files between server folders, records them in a per-batch list file and asks a
 * remote service to fetch the original image for each ID, then queues movement jobs for uploads.
 * MovImageOCIR does the copying and the remote calls and returns "Ok" when any call reports code
 * 200. MovImageOCIWaiting builds one placeholder entry per decoded image ID and hands them to
 * CreateMovementJobForUploadFilesAsync2. That method logs each entry, queues one request carrying
 * the key and returns a response it builds itself.
 */
using HWND;
using MediaToolkit;
using MediaToolkit.Model;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json.Linq;
using SDKBot;
using JaldaVo.ViewModel;
using JaldaVo.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using static JaldaVo.DP;
using static JaldaVo.MCBrowse;
using FontFamily = System.Windows.Media.FontFamily;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using MessageBox = System.Windows.MessageBox;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for MCBrowse.xaml
    /// </summary>
    public partial class MCBrowse : UserControl
    {

        /// <summary>
        /// ImageIDs is a URL-encoded, comma-separated list and AuthTokens a plain comma-separated
        /// list, paired by position. AuthTokens needs at least as many entries as ImageIDs, or
        /// indexing throws.
        /// </summary>
        public async Task<string> MovImageOCIR(List<ImgesToTransfer> fileList,
            string ImageIDs, string AuthTokens)
        {

            var UploadLogPath = "";
            var FolderName = "";
            var ListNos = "";
            // The GUID in "N" format is 32 hex digits with no hyphens, so each call gets its own
            // folder. The delete branch only runs if that folder already exists.
            var batchID = $"{MyWPF.CurUser.MCaseControlNo}_{Guid.NewGuid().ToString("N")}";
            var UploadLogPPath = $@"E:\ExportImage\Upload\{batchID}\";
            if (Directory.Exists(UploadLogPPath))
                Directory.Delete(UploadLogPPath, true);
            Directory.CreateDirectory(UploadLogPPath);

            // Decoding before splitting turns encoded commas into separators. AuthTokens is split
            // without decoding.
            var decodedText = Uri.UnescapeDataString(ImageIDs);
            string[] ImagIDs = decodedText.Split(',');
            string[] AuthTokenss = AuthTokens.Split(',');

            // Res stays empty unless a response has code 200, and it stays "Ok" once set, even if
            // later calls fail.
            var Res = "";

            // The finally block is empty, so an exception ends the loop and the method. Later
            // files are then skipped and the list is not copied.
            foreach (var ss in fileList)
            {
                try
                {
                    string sourceFilePath = ss.ImageUrl.ToString();
                    var v = Matters.GetPathSourceTarget(sourceFilePath);
                    // The source folder is created on Z: rather than E:.
                    var SourcePath = v.SourcePath.Replace(@"E:\", @"Z:\");
                    var DestPath = v.DestPath;
                    var FilePath = v.FilePath;


                    if (Directory.Exists(SourcePath) == false)
                    { Directory.CreateDirectory(SourcePath); }
                    if (Directory.Exists(DestPath) == false)
                    { Directory.CreateDirectory(DestPath); }

                    // The transcript is copied in preference to the image, but FileName always
                    // comes from ImageUrl, so the copy carries the image's name.
                    string sou = "";
                    if (!string.IsNullOrEmpty(ss.TranscriptUrl))
                        sou = ss.TranscriptUrl;
                    else
                        sou = ss.ImageUrl;

                    // A path with a drive prefix, such as "E:\a\b.jpg", is normalised and keeps
                    // its own drive.
                    if (!string.IsNullOrEmpty(sou) && sou.Length > 2 && sou[1] == ':')
                        sou = Path.GetFullPath(sou);

                    // Example: "E:\a\L12\p1.jpg" splits into four parts, so nums is 3, FileName is
                    // "p1.jpg" and SS[2] is "L12". An ImageUrl with no backslash makes SS[nums -
                    // 1] throw.
                    var SS = ss.ImageUrl.Split('\\');
                    int nums = SS.Length - 1;
                    var FileName = SS[nums];


                    // A list number starting with "S" gives folder "L12.s"; any other gives
                    // "L12.i".
                    if (ss.ImgListNo.StartsWith("S"))
                    {
                        UploadLogPath = DestPath + @"spool_write_log";
                        FolderName = SS[nums - 1] + ".s";
                        ListNos = SS[nums - 1];
                    }
                    else
                    {
                        UploadLogPath = DestPath + @"malls_write_log";
                        FolderName = SS[nums - 1] + ".i";
                        ListNos = SS[nums - 1];
                    }


                    /*Create Txt file to hold list of present images in the system*/
                    using (StreamWriter sw = new StreamWriter(UploadLogPPath + "UIC5_0000.txt", true))
                    {
                        // The file is opened in append mode, and a line is written for every
                        // entry, even when no file exists to copy. An example line is
                        // "<DestPath>\L12.s\p1.jpg,101:".
                        sw.WriteLine(DestPath + @"\" + FolderName + @"\" + FileName + "," + @"101:");
                    }


                    // Missing files are skipped without error but stay in the list.
                    if (File.Exists(sou))
                    {


                        if (File.Exists(SourcePath + FileName))
                            File.Delete(SourcePath + FileName);

                        // Any existing file at the target is removed first, so the copy starts
                        // from a clean target.
                        await CopyFileUNCAsync(sou, SourcePath + FileName);
                        /*Process Img to Other servers*/
                        Directory.CreateDirectory(DestPath + @"\" + FolderName);
                        // The destination copy is taken from the new source copy and overwrites
                        // any existing file.
                        await Task.Run(() => { File.Copy(SourcePath + FileName, DestPath + @"\" + FolderName + @"\" + FileName, true); });

                        // Every image ID is requested for every file, so two files and three IDs
                        // make six calls. All calls for one file share the same destTransFilePath.
                        for (int M = 1; M <= ImagIDs.Length; M++)
                        {
                            var dic_s = new Dictionary<string, string>();
                            dic_s.Add("caseControlNo", MyWPF.CurUser.MCaseControlNo.ToString());
                            dic_s.Add("imageID", ImagIDs[M - 1]);
                            dic_s.Add("authToken", AuthTokenss[M - 1]);
                            dic_s.Add("hostInfos", SSServices.CNF_HostURl);
                            dic_s.Add("destTransFilePath", SourcePath + FileName);


                            var Aa = await SS_ApiClient.PostAsync("GetIRealOriginalImage", dic_s);
                            if (Aa.Success == true)
                            {
                                WC WC = Newtonsoft.Json.JsonConvert.DeserializeObject<WC>(Aa.Data);
                                if (WC.code == 200)
                                {
                                    Res = "Ok";
                                }

                            }


                        }

                    }



                }
                finally
                {

                }
            }


            // With an empty fileList the list file is never created, and this copy throws
            // FileNotFoundException.
            await Task.Run(() =>
            {

                // The list built in the loop is copied to the public folder.
                File.Copy(UploadLogPPath + "UIC5_0000.txt", @"c:\Users\Public\UIC5_0000.txt", true);

            });


            return Res;


        }

        /// <summary>
        /// The caller's _UploadKey is overwritten from settings before use. Only the number of IDs
        /// matters: each becomes an entry pointing at the notupload.jpg asset. An empty ImageIDs
        /// still splits into one element, giving one entry. A TargetDirID of 0 is replaced by a
        /// looked-up value.
        /// </summary>
        public async Task<int> MovImageOCIWaiting(string ImageIDs, long TargetDirID, string _UploadKey)
        {

            try
            {
                var fileList = new List<ImgesToTransfer>();
                int Res2 = 0;
                if (TargetDirID == 0) { TargetDirID = Matters.GetPrecificMID("BCRC", false); }

                var decodedText = Uri.UnescapeDataString(ImageIDs);
                string[] ImagIDs = decodedText.Split(',');


                var IDS = new List<long>();
                foreach (var It in ImagIDs)
                {

                    ImgesToTransfer sipss = new ImgesToTransfer
                    {
                        ImageUrl = DP_CURRENTDIR + @"Assets\Images\notupload.jpg"
                    };

                    fileList.Add(sipss);

                }

                _UploadKey = GetPrecific("BankSettings", "_UploadKey");

                var ResAbs = await CreateMovementJobForUploadFilesAsync2(
                    ApiUrl + "MovementModels/UploadMovementDetails", fileList, _UploadKey);
                var ResJson = JObject.Parse(await ResAbs.Content.ReadAsStringAsync());
                // Both branches return 1, so the result is always 1 unless something throws.
                if (ResJson["Returnedvalue"].ToString() != "0")
                {
                    return 1;
                }



            }
            finally { }






            return 1;
        }



        /// <summary>
        /// Entries for which IsFileLocked returns false are serialised to JSON and appended to the
        /// public log. Then one request keyed by _MTCode is queued. The returned response is built
        /// here with Returnedvalue 1, whatever the queued request does.
        /// </summary>
        public async Task<HttpResponseMessage> CreateMovementJobForUploadFilesAsync2(string requestUrl, List<ImgesToTransfer> fileModels, string _Storekey)
        {
            var LogPath = @"c:\Users\Public\ExportAPIDetailTargetDir.txt";
            foreach (var item in fileModels)
            {
                try
                {
                    List<string> lang = new List<string>();
                    lang.Add(_Storekey);
                    if (IsFileLocked(new FileInfo(item.ImageUrl)) == false)
                    {
                        using (StreamWriter sw = new StreamWriter(LogPath, true))
                        {
                            sw.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(item));
                        }


                        // Copying after each append keeps the DP_PRODIR copy in step with the log
                        // so far.
                        File.Copy(@"c:\Users\Public\ExportAPIDetailTargetDir.txt",
                            DP_PRODIR + "ExportAPIDetailTargetDir.txt", true);
                    }
                }
                finally { }
            }



            var dic = new Dictionary<string, string> {
                    { "_MTCode", _Storekey },
                };
            await SendWithQueueAsync(requestUrl, dic);

            JObject o2 = new JObject();
            o2.Add("Returnedvalue", 1);
            return new HttpResponseMessage()
            {
                Content = new StringContent(
                      o2.ToString(), System.Text.Encoding.UTF8, @"application/json")
            };

        }


    }
}
