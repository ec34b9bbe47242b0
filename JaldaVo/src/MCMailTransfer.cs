/*
 * Wraps a WCF FileTransferClient for a file-transfer service. The constructor picks the endpoint
 * and opens the channel. Most methods forward a single service call and turn any exception into a
 * false, empty or -1 result, storing the message in a static last-error field that GetLastError
 * reads. StartUpload hands back an upload token through a ref parameter, and Upload,
 * FinalizeUpload and the status methods take such a token. Because the error field is static, all
 * instances share it, and most calls clear it before they start.
 */
using JaldaVo;
using JaldaVo.EmailTransfer;
using System;
using System.Collections.Generic;
using System.Net;
using System.ServiceModel;

namespace JaldaVo
{
    public class MCMailTransfer : IDisposable
    {
        /// <summary>
        /// Channel created and opened in the constructor. Close sets it to null, so it must not be
        /// used after Close or Dispose.
        /// </summary>
        private FileTransferClient _trans;
        /// <summary>
        /// Process-wide cache for the endpoint found in the ini file. Only a successful ini lookup
        /// is stored here; the fallback address is rebuilt on each call.
        /// </summary>
        private static Uri _uriOneService = null;

        /// <summary>
        /// Static, so an error set by one instance can be read or cleared through any other.
        /// </summary>
        private static string _sLastError = "";

        public MCMailTransfer()
        {
            // An address from MCSync takes priority; the ini lookup is used only when MCSync
            // returns null.
            var uri = MCSync.GetAdress();
            if (uri == null)
                uri = MCMailTransfer.GetServiceURI();

            // The binding must match the scheme, because a plain HTTP binding cannot talk to an
            // https endpoint. The Int32.MaxValue receive limit lets large replies through.
            if (uri.Scheme == "https")
                _trans = new FileTransferClient(new BasicHttpsBinding { MaxReceivedMessageSize = Int32.MaxValue }, new EndpointAddress(uri));
            else
                _trans = new FileTransferClient(new BasicHttpBinding { MaxReceivedMessageSize = Int32.MaxValue}, new EndpointAddress(uri));

            _trans.Open();
        }

        ~MCMailTransfer()
        {
            Dispose();
        }

        /// <summary>
        /// Downloads mc.ini from the service base and scans it line by line. It finds the section
        /// header for beta or release builds (compared in upper case), then looks for the first
        /// "Service5=" line before the next '[' header. Any failure, a missing section or a missing
        /// key falls back to OneService/FileTransfer.svc under the service base.
        /// </summary>
        public static Uri GetServiceURI()
        {
            if (_uriOneService != null)
                return _uriOneService;
            try
            {
               var bIsBeta = MainView.VersionIsBeta();
                using (var wc = new WebClient())
                {
                    var sURL = new Uri(MCSync.ServiceBase, "mc.ini").ToString();

                    var sIni = wc.DownloadString(sURL);
                    // The text is split only on '\n', so lines from a file with CRLF endings keep
                    // a trailing '\r'. That is why the value is trimmed of '\r' below.
                    var sItems = sIni.Split(new char[] { '\n' });
                    for (var j = 0; j < sItems.Length; j++)
                    {
                        if (sItems[j].ToUpper().StartsWith(bIsBeta ? "[MC_ONE_BETA]" : "[MC_ONE]"))
                        {
                            j++;
                            while (j < sItems.Length)
                            {
                                if (sItems[j].StartsWith("["))
                                    break;
                                if (sItems[j].StartsWith("Service5="))
                                {
                                    // Nine is the length of "Service5=", so the substring is the
                                    // value alone. For example, "Service5= X\r" becomes "X" after
                                    // the trim.
                                    _uriOneService = new Uri(sItems[j].Substring(9).Trim(new char[] { ' ', '\r', '\t' }));
                                    return _uriOneService;
                                }
                                j++;
                            }
                            // Only the first matching section is searched. If the key is not
                            // there, the loop stops and the fallback address is used.
                            break;
                        }
                    }
                }
            }
            catch { }
            return new Uri(MCSync.ServiceBase, "OneService/FileTransfer.svc");
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Calls Abort instead of Close on a faulted channel, because Close on a faulted channel
        /// throws. If Close throws anyway, it aborts. Clearing the field makes repeated calls, such
        /// as the finalizer after Dispose, do nothing.
        /// </summary>
        public void Close()
        {
            if (_trans != null)
            {
                try
                {
                    if (_trans.State == CommunicationState.Faulted)
                        _trans.Abort();
                    else
                        _trans.Close();
                }
                catch (Exception)
                {
                    _trans.Abort();
                }
                _trans = null;
            }
        }

        public bool GetMCUser(Int64 nSerialNumber, ref string strMCUserTok)
        {
            bool bRet = false;
            strMCUserTok = "";
            _sLastError = "";
            try
            {
                strMCUserTok = _trans.GetMCUserFromSerialNumberTok(nSerialNumber);
                bRet = true;
            }
            catch (Exception e)
            {
                _sLastError = e.Message;
            }
            return bRet;
        }

        public bool GetMaxUploadSize(string strMCUserTok, ref Int64 lMax)
        {
            bool bRet = false;
            // Default of 2 GiB (2,147,483,648), kept when the service call fails. The Int64 cast
            // makes the multiplication 64-bit; in int arithmetic it would overflow.
            lMax = 2 * (Int64)1024 * 1024 * 1024;
            _sLastError = "";
            try
            {
                lMax = _trans.GetMaxUploadSizeFromUserTok(strMCUserTok);
                bRet = true;
            }
            catch (Exception e)
            {
                _sLastError = e.Message;
            }
            return bRet;
        }

        public bool StartUpload(string strMCUserTok, string Name, string MailAddress, string Language, Int64 lFileSize, string FileExtensions, ref string sToken)
        {
            bool bRet = false;
            _sLastError = "";
            try
            {
                // The extensions are split on commas without trimming, so "a, b" sends "a" and "
                // b".
                string[] strExt = FileExtensions.Split(new Char[] { ',' });
                var s = _trans.StartUploadTok(strMCUserTok, Name, MailAddress, Language, lFileSize, strExt);
                // A reply is taken as the token only if it has no "error:" and is exactly 36
                // characters long, which is the length of a hyphenated GUID string. Any other
                // reply becomes the last error, and sToken stays unchanged.
                if (s.IndexOf("error:") == -1 && s.Length == 36)
                {
                    sToken = s;
                    bRet = true;
                }
                else
                    _sLastError = s;
            }
            catch (Exception e)
            {
                _sLastError = e.Message;
            }
            return bRet;
        }

        /// <summary>
        /// Makes up to four attempts, waiting 500 ms after each failure, and blocks the caller
        /// until they finish. The result is the count the service returns, or 0 if all attempts
        /// fail. sError holds the message of the last failed attempt and is not cleared when a
        /// later attempt succeeds. This method does not touch the shared last-error field.
        /// </summary>
        public Int64 Upload(byte[] buff, string sToken, Int64 nIndex, ref string sError)
        {
            int trys = 4;
            int lTransferred = 0;
            string Error = "";
            //WING - 9447 - Uploading fails after a while (no servers processing the files anymore)
            System.Threading.Tasks.Task.Run(async () =>
            {
                while (trys-- > 0)
                {
                    try
                    {
                        lTransferred = await _trans.UploadAsync(buff, sToken, nIndex);
                        // Setting the counter to zero ends the retry loop after a success.
                        trys = 0;
                    }
                    catch (Exception err)
                    {
                        Error = err.Message;
                        System.Threading.Thread.Sleep(500);
                    }
                }
            }).Wait();

            sError = Error;
            return lTransferred;
        }

        public Int64 FinalizeUpload(string sToken, string sMailTo, string sMailMsg, string sMailSubject, string smailLanguage, string sFileName, string sBackground, string sExpiry, string sPwd, int nMaxDownloads, string sEncryptHash)
        {
            Int64 res = 0;
            _sLastError = "";
            // Splits the recipient list on ';', trims each entry and compacts the non-empty ones
            // to the front of the same array, then shrinks it. For example, "a@x; ;b@y;" splits
            // into four entries and ends as ["a@x","b@y"].
            string[] strMailTo = sMailTo.Split(new Char[] { ';' });
            int i = 0;

            foreach (var m in strMailTo)
            {
                var mailadr = m.Trim();
                mailadr = mailadr.Trim(new Char[] { ';' });
                mailadr.Trim();
                if (!string.IsNullOrEmpty(mailadr))
                {
                    strMailTo[i] = mailadr;
                    i++;
                }
            }
            if (strMailTo.Length != i)
                Array.Resize(ref strMailTo, i);

            byte[] encryptHash = null;
            // This Base64 decode runs before the try block. A malformed hash string, or a null
            // recipient list at the split above, throws to the caller instead of being turned into
            // a last error.
            if (!string.IsNullOrEmpty(sEncryptHash))
                encryptHash = Convert.FromBase64String(sEncryptHash);

            // Values below -1 are raised to -1, so -5 is sent as -1.
            nMaxDownloads = Math.Max(nMaxDownloads, -1);
            try
            {
                // The returned task is not awaited. A result of 1 only means the request was
                // started without a synchronous exception.
                _trans.StartFinalizeUploadSL5Async(sToken, -1, strMailTo, sMailMsg, sMailSubject, smailLanguage, sFileName, sBackground, sExpiry, sPwd, nMaxDownloads, encryptHash);
                res = 1;
            }
            catch (Exception e)
            {
                _sLastError = e.Message;
            }
            return res;
        }

        /// <summary>
        /// Makes up to four attempts with a 300 ms pause after each failure. The error is cleared
        /// at the start of each attempt, so after a late success the last error is empty. Returns
        /// -1 if every attempt fails.
        /// </summary>
        public int GetDownloadStatus(string sToken)
        {
            int nStatus = -1;
            System.Threading.Tasks.Task.Run(async () =>
            {
                int trys = 4;
                while (trys-- > 0)
                {
                    _sLastError = "";
                    try
                    {
                        nStatus = await _trans.GetDownloadStatusAsync(sToken);
                        trys = 0;
                    }
                    catch (Exception e)
                    {
                        _sLastError = e.Message;
                        await System.Threading.Tasks.Task.Delay(300);
                    }
                }
            }).Wait();
            return nStatus;
        }

        public string GetDownloadStatusInfo(string sToken)
        {
            string sStatusInfo = "";
            _sLastError = "";
            try
            {
                sStatusInfo = _trans.GetDownloadStatusInfo(sToken);
            }
            catch (Exception e)
            {
                _sLastError = e.Message;
            }
            return sStatusInfo;
        }

        public string GetFinalizeStatus(string sToken)
        {
            string sStatus = "";
            _sLastError = "";
            try
            {
                sStatus = _trans.GetFinalizeStatus(sToken);
            }
            catch (Exception e)
            {
                _sLastError = e.Message;
            }
            // A null reply from the service is returned as an empty string, so callers can compare
            // without a null check.
            if (sStatus == null)
                sStatus = "";
            return sStatus;
        }

        public bool ContinueUpload(string sToken)
        {
            bool bRet = false;
            _sLastError = "";
            try
            {
                bRet = _trans.ContinueUpload(sToken);
            }
            catch (Exception e)
            {
                _sLastError = e.Message;
            }
            return bRet;
        }

        public string GetLastError()
        {
            if (_sLastError == null)
                return "";
            return _sLastError;
        }

        /// <summary>
        /// Unlike Login below, this goes through SLSync rather than the transfer channel. It
        /// returns an empty token on failure.
        /// </summary>
        public async System.Threading.Tasks.Task<string> LoginAsync(string sUserEncrypted, string sPwdEncrypted)
        {
            var sLoginToken = "";
            _sLastError = "";
         
            try
            {
                sLoginToken = await SLSync.Login(sUserEncrypted, sPwdEncrypted);
            }
            catch (Exception e)
            {
                _sLastError = e.Message;
            }
            return sLoginToken;
        }

        public string Login(string sUserEncrypted, string sPwdEncrypted)
        {
            var sLoginToken = "";
            _sLastError = "";
            try
            {
                sLoginToken = _trans.Login(sUserEncrypted, sPwdEncrypted);
            }
            catch (Exception e)
            {
                _sLastError = e.Message;
            }
            return sLoginToken;
        }

        public bool IsValidToken(string strMCUserTok)
        {
            bool bValid = false;
            _sLastError = "";
            try
            {
                bValid = _trans.IsValidToken(strMCUserTok);
            }
            catch (Exception e)
            {
                _sLastError = e.Message;
            }
            return bValid;
        }

        public string GetBackgrounds(string strMCUserTok)
        {
            string sBackgrounds = "";
            _sLastError = "";
            try
            {
                sBackgrounds = _trans.GetBackgrounds(strMCUserTok);
            }
            catch (Exception e)
            {
                _sLastError = e.Message;
            }
            return sBackgrounds;
        }
        /// <summary>
        /// Returns the contacts' e-mail addresses with duplicates removed, ignoring case, and keeps
        /// the spelling first seen. For example, "A@x" then "a@x" gives ["A@x"]. If the call fails
        /// part way, the list built so far is returned and the message becomes the last error.
        /// </summary>
        public async System.Threading.Tasks.Task<List<string>> GetContactAutocomplete(string strMCUserTok, string strSearchFor)
        {
            _sLastError = "";
            var lstMailAdr = new List<string>();
            try
            {
                var ret = await _trans.GetContactAutocompleteAsync(strMCUserTok, strSearchFor, true);
                if (ret != null)
                {
                    var dictContacts = new HashSet<string>();
                    foreach (var c in ret)
                    {
                        foreach (var m in new[] { c.Emailadress })
                        {
                            if (!dictContacts.Contains(m.ToLower()))
                            {
                                lstMailAdr.Add(m);
                                dictContacts.Add(m.ToLower());
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _sLastError = e.Message;
            }
            return lstMailAdr;
        }
    }
}
