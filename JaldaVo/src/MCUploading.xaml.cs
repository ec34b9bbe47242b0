/*
 * A WPF user control with an empty code-behind, plus a static client for a remote sync service
 * reached over HTTP POST. Every request method first asks GetNewServiceURI for the base address.
 * That address comes from a settings file downloaded once and then cached; until a lookup
 * succeeds, a fixed address is used. Each method then builds its own HttpClient with a 10-minute
 * timeout and posts either a JSON body built from an anonymous object or multipart form data to an
 * api/SyncService route. The response body is returned as text whatever the HTTP status. Failures
 * are handled differently per method: null, an "Error: " string, false, true, or a thrown
 * exception.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ADODB;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using Newtonsoft.Json;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for MCUploading.xaml
    /// </summary>
    public partial class MCUploading : UserControl
    {
        public MCUploading()
        {
            InitializeComponent();
        }
    }


    /// <summary>
    /// Holds no state except the cached service address, so its methods can be called in any order.
    /// The first call of any request method does a blocking download of the settings file.
    /// </summary>
    public static class SLSync
    {
        /// <summary>
        /// Data shape pairing a Guid and the MCids text with a list of per-image entries.
        /// </summary>
        public class MCImg
        {
            public Guid Guid { get; set; }
            public string MCids { get; set; }

            /// <summary>
            /// Starts as an empty list, so Items can be added to right after construction without a
            /// null check.
            /// </summary>
            public List<MCImgItem> Items { get; set; } = new List<MCImgItem>();
        }

        public class MCImgItem
        {
            public long MCId { get; set; }
            public string URL { get; set; }
            public string F { get; set; }
            public int sx { get; set; }
            public int sy { get; set; }
            public int ty { get; set; }
            public string ro { get; set; }
        }

        /// <summary>
        /// Resolves the sync service base address, cached in _uriNewTransferService after the first
        /// successful lookup. A settings file without the matching entry, or an exception while
        /// fetching or parsing, falls back to the fixed address, which is not cached.
        /// </summary>
        public static Uri GetNewServiceURI()
        {
            // A successful lookup is stored below, so later calls skip the download. A failed
            // lookup leaves the field null, so the next call tries the download again.
            if (_uriNewTransferService != null)
                return _uriNewTransferService;
            try
            {
                // Beta builds read the "[MC_ONE_BETA]" section and other builds read "[MC_ONE]".
                // "[MC_ONE_BETA]" does not start with "[MC_ONE]", because the eighth character
                // differs, so the two headers never match each other.
                var Beta = MainView.VersionIsBeta();
                var client = new System.Net.WebClient();
                // The settings file is resolved relative to MCSync.ServiceBase using the usual
                // relative-URI rules.
                var cURL = new Uri(MCSync.ServiceBase, "mc.ini").ToString();
                var c = new StreamReader(client.OpenRead(cURL)).ReadToEnd();
                client.Dispose();
                // Splitting on '\n' leaves a trailing '\r' on lines from CRLF files. That is why
                // the value is trimmed of '\r' below.
                var lines = c.Split('\n');
                for (var x = 0; x < lines.Length; ++x)
                {
                    var line = lines[x];
                    // Only the header is uppercased, so the header match ignores case. Leading
                    // spaces before the bracket still make the match fail.
                    if (line.ToUpper().StartsWith(Beta ? "[MC_ONE_BETA]" : "[MC_ONE]"))
                    {
                        // search for transfer url in this segment
                        for (++x; x < lines.Length; ++x)
                        {
                            line = lines[x];
                            // Any line starting with '[' opens the next section and ends the
                            // search, so a key placed after it is ignored.
                            if (line.StartsWith("["))
                                break;
                            if (line.StartsWith("NewSyncService="))
                            {
                                // Skips the 15 characters of "NewSyncService=" and trims spaces,
                                // tabs and '\r'. For example, "NewSyncService= X\r" becomes X. The
                                // key match itself is case-sensitive.
                                _uriNewTransferService = new Uri(line.Substring(15).Trim(' ', '\r', '\t'));
                                return _uriNewTransferService;
                            }
                        }
                        // Only the first matching section is searched. If it lacks the key, a
                        // later section with the same header is never read.
                        break;
                    }
                }
            }
            catch { }
            // Relative routes like "api/SyncService/Login" replace the last path segment of this
            // address. They therefore resolve to ".../EmailService/api/SyncService/Login". A
            // configured address keeps its full path only if it ends with '/'.
            return new Uri(MCSync.ServiceBase, "EmailService/FileTransfer.svc");
        }

        private static Uri _uriNewTransferService = null;

        /// <summary>
        /// Returns the input with each non-ASCII character replaced by '?', so "Café" becomes
        /// "Caf?". ASCII bytes are identical in UTF-8, so the conversion step leaves the bytes
        /// unchanged. A null argument throws from GetBytes.
        /// </summary>
        public static string doWeirdMapping(string arg)
        {
            var srcEncoding = System.Text.Encoding.ASCII; // whatever it currently is in
            var dstEncoding = System.Text.Encoding.UTF8; // whatever you want it to be
            byte[] srcBytes = srcEncoding.GetBytes(arg);
#pragma warning disable SYSLIB0001 // Type or member is obsolete
            byte[] dstBytes = System.Text.Encoding.Convert(srcEncoding, dstEncoding, srcBytes);
#pragma warning restore SYSLIB0001 // Type or member is obsolete
            return System.Text.Encoding.UTF8.GetString(dstBytes, 0, dstBytes.Length);
        }

        /// <summary>
        /// Sends the file as multipart form data with the token, the id and the extension as extra
        /// fields. Exceptions are not caught here, so a missing file, a network failure or a
        /// timeout reaches the caller.
        /// </summary>
        public static async Task<string> UploadFile( string token, long MCId, string file)
        {
            using (var mc = new HttpClient())
            {
                mc.BaseAddress = SLSync.GetNewServiceURI();
                mc.DefaultRequestHeaders.Add("User-Agent", "MC Sync API Service");
                mc.Timeout = TimeSpan.FromMinutes(10);

                // FileMode.Open requires the file to exist. The stream stays open until the await
                // in the post completes, because the upload reads from it.
                using (var stream = new System.IO.FileStream(file, System.IO.FileMode.Open))
                {
                    using (var content = new MultipartFormDataContent())
                    {
                        var scont = new StreamContent(stream);
                        scont.Headers.Add("Content-Type", "application/octet-stream");
                        // The header is written by hand so the part carries the bare file name in
                        // quotes. The form field name is "FileData".
                        scont.Headers.Add("Content-Disposition", "form-data; name=\"FileData\"; filename=\"" + Path.GetFileName(file) + "\"");
                        content.Add( scont, "FileData");

                        // Changes the process-wide protocol setting, not just this client. It is
                        // set again by most request methods.
                        System.Net.ServicePointManager.SecurityProtocol= System.Net.SecurityProtocolType.SystemDefault;

                        content.Add( new StringContent(token), "Token");
                        content.Add( new StringContent(MCId.ToString()), "MCId");
                        // The extension includes the dot, so "clip.mp4" sends ".mp4". A file
                        // without an extension sends an empty string.
                        content.Add( new StringContent(Path.GetExtension(file)), "FileExt");

                        var response = await mc.PostAsync(@"api/SyncService/UpdateFile", content);
                        return await response.Content.ReadAsStringAsync();
                    }
                }
            }

        }

        /// <summary>
        /// Posts the token and the guids text as JSON and returns the raw response text. Any
        /// exception is logged and turned into null.
        /// </summary>
        public static async Task<string> GetMCIds(string tok, string guids)
        {
            try
            {
                using (var mc = new HttpClient())
                {
                    mc.BaseAddress = GetNewServiceURI();
                    mc.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    mc.Timeout = TimeSpan.FromMinutes(10);

                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.SystemDefault;

                    var ac = new
                    {
                        Token = tok,
                        Guids = guids
                    };
                    StringContent content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(ac), Encoding.UTF8, "application/json");
                    var response = await mc.PostAsync(@"api/SyncService/GetMCIds", content);
                    return await response.Content.ReadAsStringAsync();
                }

            }
            catch(Exception ) { TraceLog.Logger("GetMCIds failed"); }
            return null;
        }
        /// <summary>
        /// Posts the token and the id and returns the raw response text. This method has no try
        /// block, so exceptions reach the caller.
        /// </summary>
        public static async Task<string> GetImageVars(string tok, long MCId)
        {
            using (var mc = new HttpClient())
            {
                mc.BaseAddress = GetNewServiceURI();
                mc.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                mc.Timeout = TimeSpan.FromMinutes(10);
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.SystemDefault;

                var ac = new
                {
                    Token = tok,
                    MCId = MCId
                };
                StringContent content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(ac), Encoding.UTF8, "application/json");
                var response = await mc.PostAsync(@"api/SyncService/GetImageVars", content);
                return await response.Content.ReadAsStringAsync();
            }
        }

        /// <summary>
        /// Unlike the lookup methods, failures come back as a string starting with "Error: ",
        /// followed by the message and stack trace, rather than as null or an exception.
        /// </summary>
        public static async Task<string> UpdateImageVars(string tok, long MCId, string xml)
        {
            try
            {
                using (var mc = new HttpClient())
                {
                    mc.BaseAddress = GetNewServiceURI();
                    mc.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    mc.Timeout = TimeSpan.FromMinutes(10);

                    var ac = new
                    {
                        Token = tok,
                        MCId = MCId,
                        Xml = xml
                    };
                    StringContent content = new StringContent(JsonConvert.SerializeObject(ac), Encoding.UTF8, "application/json");
                    var response = await mc.PostAsync(@"api/SyncService/UpdateImageVars", content);
                    return await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                // Calls GetNewServiceURI again for the log text. If the address is still uncached,
                // this downloads the settings file once more.
                TraceLog.Logger($"MCSYNC: Unable to send Variables to Server {GetNewServiceURI()} {ex.Message}");
                return "Error: " + ex.Message + " \n" + ex.StackTrace;
            }
        }

        /// <summary>
        /// Sends the JSON text under the field name Xml, like UpdateImageVars, but to the
        /// UpdateJsonImageVars route. Failure handling is the same: an "Error: " string.
        /// </summary>
        public static async Task<string> UpdateJSonImageVars(string tok, long MCId, string JSonStr)
        {
            try
            {
                using (var mc = new HttpClient())
                {
                    mc.BaseAddress = GetNewServiceURI();
                    mc.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    mc.Timeout = TimeSpan.FromMinutes(10);

                    var ac = new
                    {
                        Token = tok,
                        MCId = MCId,
                        Xml = JSonStr
                    };
                    StringContent content = new StringContent(JsonConvert.SerializeObject(ac), Encoding.UTF8, "application/json");
                    var response = await mc.PostAsync(@"api/SyncService/UpdateJsonImageVars", content);
                    return await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                TraceLog.Logger($"MCSYNC: Unable to send Variables to Server {GetNewServiceURI()} {ex.Message}");
                return "Error: " + ex.Message + " \n" + ex.StackTrace;
            }
        }

        /// <summary>
        /// Same as GetMCIds, but adds the FullScan flag to the JSON body and calls the GetMCIdsJson
        /// route. Null means an exception was logged.
        /// </summary>
        public static async Task<string> GetMCIdsJson(string tok, string guids, bool FullScan)
        {
            try
            {
                using (var mc = new HttpClient())
                {
                    mc.BaseAddress = GetNewServiceURI();
                    mc.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    mc.Timeout = TimeSpan.FromMinutes(10);

                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.SystemDefault;

                    var ac = new
                    {
                        Token = tok,
                        Guids = guids,
                        FullScan = FullScan
                    };
                    StringContent content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(ac), Encoding.UTF8, "application/json");
                    var response = await mc.PostAsync(@"api/SyncService/GetMCIdsJson", content);
                    return await response.Content.ReadAsStringAsync();


                }

            }
            catch (Exception ) { TraceLog.Logger("GetMCIds failed"); }
            return null;
        }
        /// <summary>
        /// The response body is read and discarded.
        /// </summary>
        public static async Task<bool> CompareVideoInfo(long MCImageID, string token, string xmlT)
        {
            try
            {
                using (var mc = new HttpClient())
                {
                    mc.BaseAddress = GetNewServiceURI();
                    mc.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    mc.Timeout = TimeSpan.FromMinutes(10);

                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.SystemDefault;

                    var ac = new
                    {
                        MCImageID = MCImageID,
                        Token = token,
                        Xml = xmlT
                    };
                    StringContent content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(ac), Encoding.UTF8, "application/json");
                    var response = await mc.PostAsync(@"api/SyncService/CompareVideoInfo", content);
                    await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ) { TraceLog.Logger("GetMCIds failed"); }
            // Reached on success and after a logged exception alike, so the result is true in
            // every case.
            return true;
        }


        /// <summary>
        /// True only when the response body, lowercased, starts with a quote followed by "tr". A
        /// JSON string such as "True" qualifies. A bare true without quotes, an error body or an
        /// exception gives false.
        /// </summary>
        public static async Task<bool> IsValidToken( string Token)
        {
            try
            {
                using (var mc = new HttpClient())
                {

                    mc.BaseAddress = GetNewServiceURI();
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.SystemDefault;

                    mc.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    mc.Timeout = TimeSpan.FromMinutes(10);

                    var ac = new
                    {
                        Token = Token
                    };
                    StringContent content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(ac), Encoding.UTF8, "application/json");
                    var response = await mc.PostAsync(@"api/SyncService/IsValidToken", content);
                    if ((await response.Content.ReadAsStringAsync()).ToLower().StartsWith("\"tr"))
                        return true;
                }

            }
            catch (Exception ) { TraceLog.Logger("GetMCIds failed"); }
            return false;
        }

        /// <summary>
        /// Posts the user name and password as JSON and returns the raw response text. Interpreting
        /// that text is up to the caller.
        /// </summary>
        public static async Task<string> Login(string user, string pwd)
        {
            try
            {
                using (var mc = new HttpClient())
                {

                    mc.BaseAddress = GetNewServiceURI();
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.SystemDefault;

                    mc.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    mc.Timeout = TimeSpan.FromMinutes(10);

                    var ac = new
                    {
                        User = user,
                        Pwd = pwd
                    };
                    StringContent content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(ac), Encoding.UTF8, "application/json");
                    var response = await mc.PostAsync(@"api/SyncService/Login", content);
                    return await response.Content.ReadAsStringAsync();
                }

            }
            catch (Exception ) { TraceLog.Logger("LogIn failed"); }
            // Null here means an exception occurred and was logged. A non-success HTTP status
            // still returns its body above.
            return null;
        }
    }
}
