/*
 * Wraps FtpWebRequest in a stateful FTP-over-TLS client, in which every operation builds a fresh
 * request through GetWebRequest. That request's URI comes from the stored host, port and current
 * subdirectory, and its passive mode, keep-alive, credentials and timeout come from the fields.
 * GetFtpConnection must run first to fill these and probe the server with a working-directory
 * request, and CloseConnection sends a final request without keep-alive and resets the state.
 * Remote names are joined to the current directory by GetFilePath, and SetCurrentDir changes that
 * directory after checking it with a listing. Most operations return a success flag and report
 * details through ref status code and description values, filled from the reply or from a
 * WebException.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Security;
using System.Security.Authentication;
using System.IO;
using System.Net.Sockets;
using Unclassified.Util;
using System.Security;

namespace FtpPublishing
{
    /// <summary>
    /// Calls on one object depend on each other: the current directory, timeout and keep-alive left
    /// by earlier calls shape every later request.
    /// </summary>
    public class SLFtpConnectionSSL
    {
        /// <summary>
        /// Built in GetFtpConnection and attached to each request by GetWebRequest.
        /// </summary>
        private NetworkCredential m_netCredential;
        private bool m_bPassive;
        private bool m_bFtpConnected;
        private bool m_bUploadCanceled;
        /// <summary>
        /// Progress callback invoked after each uploaded chunk in UploadFile; it fires only when
        /// m_pCallbackData is also non-zero.
        /// </summary>
        public UploadCallback m_pUploadCallback;
        /// <summary>
        /// Passed back to the callback unchanged; zero disables progress reports.
        /// </summary>
        public long m_pCallbackData;
        /// <summary>
        /// Response left open by OpenFile so its download stream stays readable; released by
        /// CloseFtpResponse.
        /// </summary>
        private FtpWebResponse m_LastFtpResponse;
        /// <summary>
        /// Read by GetWebRequest; CloseConnection clears it so its last request asks the server to
        /// drop the connection.
        /// </summary>
        private bool m_bKeepAlive = true;
        /// <summary>
        /// False after SetCurrentDir could not verify the directory; GetCurrentDir then reports the
        /// server's own reply instead of m_sUriSubDir.
        /// </summary>
        private bool m_bCurrentDirOk = true;
        private string m_sUriScheme = "ftp://";
        private string m_sUriHost = "";
        /// <summary>
        /// Current remote directory relative to the host root, joined to names by GetFilePath;
        /// empty means the root.
        /// </summary>
        private string m_sUriSubDir = "";
        /// <summary>
        /// Either empty or a ':port' suffix such as ':2121' placed after the host in GetUri.
        /// </summary>
        private string m_sUriPort = "";
        /// <summary>
        /// Milliseconds used for both the connect timeout and the read/write timeout of each
        /// request; 300000 ms is five minutes.
        /// </summary>
        private int m_nTimeout = 300000;

        public SLFtpConnectionSSL()
        {
        }

        public UploadCallback UploadCallback
        {
            get => m_pUploadCallback;
            set => m_pUploadCallback = value;
        }

        /// <summary>
        /// Any non-zero value enables the progress callback in UploadFile.
        /// </summary>
        public void SetCallbackData(long ptr)
        {
            m_pCallbackData = ptr;
        }

        /// <summary>
        /// The finalizer reuses CloseConnection, so an object still marked connected sends one last
        /// network request during finalization.
        /// </summary>
        ~SLFtpConnectionSSL()
        {
            CloseConnection();
        }

        /// <summary>
        /// Variant for callers that don't need the status of the last request.
        /// </summary>
        public void CloseConnection()
        {
            int nStatusCode = 0;
            string sStatusDescription = "";
            CloseConnection(ref nStatusCode, ref sStatusDescription);
        }

        public void CloseConnection(ref int nStatusCode, ref string sStatusDescription)
        {
            // Nothing is sent when no connection was made, so a second call does nothing.
            if (m_bFtpConnected)
            {
                // Both flags change before the request: GetWebRequest reads m_bKeepAlive, and
                // clearing m_bFtpConnected first turns any nested call into a no-op.
                m_bKeepAlive = false;
                m_bFtpConnected = false;
                try
                {
                    // Send a last command without keep-alive so the server side closes the connection
                    string sData = "";
                    FtpWebRequest ftpRequest = GetWebRequest(WebRequestMethods.Ftp.PrintWorkingDirectory, "");
                    GetFtpResponse(ftpRequest, ref sData, ref nStatusCode, ref sStatusDescription);
                }
                catch (Exception)
                {
                }

                // Resets session state so a later GetFtpConnection starts at the root with the
                // default timeout.
                m_sUriSubDir = "";
                m_bCurrentDirOk = true;
                m_bUploadCanceled = false;
                m_nTimeout = 300000;
                // Also releases a download response still held from OpenFile.
                CloseFtpResponse();
            }
        }

        /// <summary>
        /// Stores host, port, credentials and mode for all later requests and tests them with one
        /// working-directory request. Returns true only when that request succeeded; a failure's
        /// reason is in the ref status values.
        /// </summary>
        public bool GetFtpConnection(string strHost, string strUser, SecureString strPwd, int nPort, bool bPassive,
                                        ref int nStatusCode, ref string sStatusDescription)
        {
            if (m_bFtpConnected)
            {
                // The old session's closing status is written to the same ref values before the
                // new attempt fills them.
                CloseConnection(ref nStatusCode, ref sStatusDescription);
            }
            m_bFtpConnected = false;
            m_bKeepAlive = true;

            try
            {
                // Port 21 is left out of the URI; any other port becomes a suffix, e.g. 990 gives
                // ':990'.
                if (nPort != 21)
                {
                    m_sUriPort = string.Format(":{0}", nPort);
                }
                m_sUriHost = strHost;
                if (strHost.Length > 5 && string.Compare(strHost.Substring(0, 6), "ftp://", true) == 0)
                {
                    m_sUriHost = strHost.Substring(6);
                }

                m_sUriHost = m_sUriHost.TrimEnd('/');
                m_sUriHost = m_sUriHost.TrimEnd('\\');
                m_netCredential = new NetworkCredential(strUser, strPwd);
                m_bPassive = bPassive;
                m_sUriSubDir = "";
                m_bCurrentDirOk = true;
                m_bUploadCanceled = false;

                // Check server and number of users
                FtpWebRequest ftpRequest = GetWebRequest(WebRequestMethods.Ftp.PrintWorkingDirectory, null);

                // The callback is assigned to the process-wide ServicePointManager, so it applies
                // to every TLS request made in the process from now on, not only to this object.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CertificateValidationCallBack);

                // Limits the service point for this host to a single connection, so later
                // keep-alive requests share it instead of opening several in parallel.
                ftpRequest.ServicePoint.ConnectionLimit = 1;
                // The login happens inside this call; any failure throws and leaves
                // m_bFtpConnected false.
                FtpWebResponse ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
                if (ftpResponse != null)
                {
                    sStatusDescription = ftpResponse.WelcomeMessage;
                    string sData = "";
                    GetFromFtpResponse(ftpResponse, ref sData, ref nStatusCode, ref sStatusDescription);
                    ftpResponse.Close();
                }

                m_bFtpConnected = true;
            }
            catch (WebException ex)
            {
                // Host not resolved, server not found, bad username or password
                GetFromWebException(ex, ref nStatusCode, ref sStatusDescription);
                m_bFtpConnected = false;
            }
            catch (Exception ex)
            {
                sStatusDescription = ex.Message;
                m_bFtpConnected = false;
            }
            return m_bFtpConnected;
        }

        private static bool CertificateValidationCallBack(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // Certificates that are self-signed will still ensure data is encrypted between the client and the server, but the client application 
            // has no ability to determine whether the server is known to the client; in this case, the certificate cannot be authenticated.
            // FTP sessions therefore continue even with invalid certificates; all other connections are validated normally.
            if (sender is FtpWebRequest)
            {
                return true;
            }
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Builds every request of the class from the current field values, so a request reflects
        /// the timeout, keep-alive and passive settings at the moment it is built. TLS is always
        /// requested and transfers are binary.
        /// </summary>
        private FtpWebRequest GetWebRequest(string sFtpRequest, string sSubDir)
        {
            FtpWebRequest ftpRequest;

            // GetUri returns null when no host is set; WebRequest.Create then throws
            // ArgumentNullException, which the calling methods catch into their status
            // description.
            ftpRequest = (FtpWebRequest)WebRequest.Create(GetUri(sSubDir));
            ftpRequest.Method = sFtpRequest;
            ftpRequest.EnableSsl = true;
            ftpRequest.Credentials = m_netCredential;
            ftpRequest.UseBinary = true;
            ftpRequest.UsePassive = m_bPassive;
            ftpRequest.KeepAlive = m_bKeepAlive;
            ftpRequest.Timeout = m_nTimeout;
            ftpRequest.ReadWriteTimeout = m_nTimeout;

            return ftpRequest;
        }

        /// <summary>
        /// Joins a name to the current directory with forward slashes and no leading or trailing
        /// slash. Example: directory 'site\img\' and name '/a.png' give 'site/img' + '/' + 'a.png'
        /// = 'site/img/a.png'; an empty name yields just 'site/img', and an empty directory leaves
        /// 'a.png'.
        /// </summary>
        private string GetFilePath(string sFileName)
        {
            string sFilePath = sFileName;
            string sSubDir = m_sUriSubDir;
            sSubDir = sSubDir.Replace('\\', '/');
            sSubDir = sSubDir.TrimEnd('/');
            // At the root no separator is added, so the result doesn't start with '/'.
            string sSep = string.IsNullOrEmpty(sSubDir) ? "" : "/";
            sFilePath = sFilePath.Replace('\\', '/');
            sFilePath = sFilePath.Trim('/');
            sFilePath = sSubDir + sSep + sFilePath;
            // Needed because a directory stored with a leading slash, such as '/site', would
            // otherwise keep it in front.
            sFilePath = sFilePath.TrimStart('/');
            sFilePath = sFilePath.TrimEnd('/');
            return sFilePath;
        }

        private Uri GetUri(string sSubDir)
        {
            if (string.IsNullOrEmpty(m_sUriHost))
            {
                return null;
            }
            string sDirSep = "";
            if (!string.IsNullOrEmpty(sSubDir))
            {
                // Backslashes, slashes and newlines are trimmed from both ends in that order; if
                // nothing is left, the URI points at the host root without a trailing slash.
                sSubDir = sSubDir.Trim('\\');
                sSubDir = sSubDir.Trim('/');
                sSubDir = sSubDir.Trim("\n".ToArray());
                if (!string.IsNullOrEmpty(sSubDir))
                {
                    sDirSep = "/";
                }
            }
            return new Uri(m_sUriScheme + m_sUriHost + m_sUriPort + sDirSep + sSubDir);
        }

        /// <summary>
        /// Sends the request and reads its reply through GetFromFtpResponse. Returns false for a
        /// null request, a thrown error or an unreadable reply body, while still filling the status
        /// values from whichever source was available.
        /// </summary>
        private bool GetFtpResponse(FtpWebRequest ftpRequest, ref string sData, ref int nStatusCode, ref string sStatusDescription)
        {
            if (ftpRequest == null)
                return false;

            bool bSuccess = false;
            try
            {
                // GetResponse runs the whole command; the response is closed right after reading
                // so the connection is free for the next request.
                FtpWebResponse ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
                if (ftpResponse != null)
                {
                    bSuccess = GetFromFtpResponse(ftpResponse, ref sData, ref nStatusCode, ref sStatusDescription);
                    ftpResponse.Close();
                }
            }
            catch (WebException ex)
            {
                // Some error uploading/downloading, remote file not found, disk full
                GetFromWebException(ex, ref nStatusCode, ref sStatusDescription);
            }
            catch (Exception ex)
            {
                sStatusDescription = ex.Message;
            }
            return bSuccess;
        }

        /// <summary>
        /// Copies the status code and text, then reads the whole reply body as UTF-8 text into
        /// sData, such as a directory listing. A read failure appends its message to the status
        /// text instead of replacing it.
        /// </summary>
        private bool GetFromFtpResponse(FtpWebResponse ftpResponse, ref string sData, ref int nStatusCode, ref string sStatusDescription)
        {
            if (ftpResponse == null)
                return false;

            bool bSuccess = false;
            StreamReader reader = null;
            try
            {
                nStatusCode = (int)ftpResponse.StatusCode;
                sStatusDescription = ftpResponse.StatusDescription;
                reader = new StreamReader(ftpResponse.GetResponseStream(), Encoding.UTF8);
                if (reader != null)
                {
                    sData = reader.ReadToEnd();
                }
                bSuccess = true;
            }
            catch (Exception ex)
            {
                sStatusDescription += ex.Message;
            }
            finally
            {
                if (reader != null)
                {
                    // Closing the reader also closes the response stream it wraps.
                    reader.Close();
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Starts from the exception message; when the exception carries an FTP reply, that reply's
        /// code and text replace it. Without a reply nStatusCode is left untouched, so callers keep
        /// whatever value they passed in.
        /// </summary>
        public void GetFromWebException(WebException ex, ref int nStatusCode, ref string sStatusDescription)
        {
            sStatusDescription = ex.Message;
            
            // Some error uploading/downloading, remote file not found, disk full
            if (ex.Response != null)
            {
                try
                {
                    // The cast throws for a non-FTP response; the empty catch then keeps the
                    // exception message.
                    FtpWebResponse ftpResponse = (FtpWebResponse)ex.Response;
                    nStatusCode = (int)ftpResponse.StatusCode;
                    sStatusDescription = ftpResponse.StatusDescription;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// A false flag is trusted without contacting the server; when the flag is set, a PWD
        /// request is sent and any exception reports false. The stored flag is not changed by a
        /// failed probe.
        /// </summary>
        public bool IsFtpConnected()
        {
            bool isConnected = m_bFtpConnected;
            if (isConnected)
            {
                try
                {
                    // Connected if the working directory command succeeds
                    FtpWebRequest ftpRequest = GetWebRequest(WebRequestMethods.Ftp.PrintWorkingDirectory, "");
                    FtpWebResponse ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
                    if (ftpResponse != null)
                    {
                        ftpResponse.Close();
                    }
                }
                catch (Exception)
                {
                    isConnected = false;
                }
            }
            return isConnected;
        }

        /// <summary>
        /// Errors while closing are ignored; closing the response also ends the stream OpenFile
        /// returned.
        /// </summary>
        public void CloseFtpResponse()
        {
            try
            {
                if (m_LastFtpResponse != null)
                {
                    m_LastFtpResponse.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sends PWD against the current directory's URI. When the last SetCurrentDir was verified,
        /// the stored m_sUriSubDir is returned instead of the server text, so the answer is
        /// relative to the host root as this class tracks it.
        /// </summary>
        public bool GetCurrentDir(ref string sData, ref int nStatusCode, ref string sStatusDescription)
        {
            bool bSuccess = false;
            try
            {
                string sDir = GetFilePath("");
                FtpWebRequest ftpRequest = GetWebRequest(WebRequestMethods.Ftp.PrintWorkingDirectory, sDir);
                bSuccess = GetFtpResponse(ftpRequest, ref sData, ref nStatusCode, ref sStatusDescription);
                if (bSuccess)
                {
                    // Remove potential \n\r that are now returned too.
                    sData = sData.TrimEnd('\n');
                    // A reply ending in '\r\n' loses both characters: first the '\n', then the
                    // '\r' it exposes.
                    sData = sData.TrimEnd('\r');
                    if (m_bCurrentDirOk)
                    {
                        sData = m_sUriSubDir;
                    }
                }
            }
            catch (WebException ex)
            {
                GetFromWebException(ex, ref nStatusCode, ref sStatusDescription);
            }
            catch (Exception ex)
            {
                sStatusDescription = ex.Message;
                bSuccess = false;
            }
            return bSuccess;
        }

        /// <summary>
        /// Changes the current directory on the client side only: the path is checked by listing
        /// it, and later requests are built from it. Example with old directory 'site' and argument
        /// 'img': 'img' from the root is tried first; if that fails, 'site/img' is tried and
        /// becomes current when it lists.
        /// </summary>
        public bool SetCurrentDir(string sSubDir, ref string sData, ref int nStatusCode, ref string sStatusDescription)
        {
            bool bSuccess = false;
            try
            {
                string sDirOld = m_sUriSubDir;
                // Stored before the check because GetFilePath reads m_sUriSubDir; it stays stored
                // even when both checks fail, and m_bCurrentDirOk then marks it unverified.
                m_sUriSubDir = sSubDir;
                string sDir = GetFilePath("");
                FtpWebRequest ftpRequest = GetWebRequest(WebRequestMethods.Ftp.ListDirectory, sDir);
                bSuccess = GetFtpResponse(ftpRequest, ref sData, ref nStatusCode, ref sStatusDescription);
                if (bSuccess)
                {
                    // FTP reply codes of 500 and above are permanent failures, so only lower codes
                    // count as success.
                    bSuccess = (nStatusCode < 500);
                }
                // The fallback runs only for a name without '/'; a path containing slashes gets
                // only the first attempt.
                if (!bSuccess && sSubDir.IndexOf('/') < 0)
                {
                    // First try it as new current directory on server root level. If that failed try it relative to old current dir.
                    string sDirSep = sDirOld;
                    sDirSep = sDirSep.Replace('\\', '/');
                    sDirSep = sDirSep.TrimEnd('/');
                    string sSep = string.IsNullOrEmpty(sDirSep) ? "" : "/";
                    sDir = sSubDir;
                    sDir = sDir.Replace('\\', '/');
                    sDir = sDir.Trim('/');
                    sDir = sDirSep + sSep + sDir;

                    ftpRequest = GetWebRequest(WebRequestMethods.Ftp.ListDirectory, sDir);
                    bSuccess = GetFtpResponse(ftpRequest, ref sData, ref nStatusCode, ref sStatusDescription);
                    if (bSuccess)
                    {
                        bSuccess = (nStatusCode < 500);
                        if (bSuccess)
                        {
                            // New current directory found relative to old current directory.
                            m_sUriSubDir = sDir;
                        }
                    }
                }
                // Records whether the directory now held in m_sUriSubDir was confirmed;
                // GetCurrentDir relies on it.
                m_bCurrentDirOk = bSuccess;
            }
            catch (WebException ex)
            {
                GetFromWebException(ex, ref nStatusCode, ref sStatusDescription);
            }
            catch (Exception ex)
            {
                sStatusDescription = ex.Message;
            }
            return bSuccess;
        }

        /// <summary>
        /// Streams a local file to the current remote directory in 4096-byte chunks, reporting
        /// progress after each chunk and stopping early once UploadCanceled is called. Success
        /// means the whole file was sent without cancelling; the server reply read afterwards fills
        /// the status values but doesn't change the result.
        /// </summary>
        public bool UploadFile(string sLocalName, string sRemoteName, ref string sData, ref int nStatusCode, ref string sStatusDescription)
        {
            bool bSuccess = false;

            // Clears a cancel request left over from an earlier upload.
            m_bUploadCanceled = false;
            FtpWebRequest ftpRequest = null;
            try
            {
                // Upload a file.
                string sFilePath = GetFilePath(sRemoteName);
                FileInfo fi = new FileInfo(sLocalName);
                ftpRequest = GetWebRequest(WebRequestMethods.Ftp.UploadFile, sFilePath);
                ftpRequest.ContentLength = fi.Length;
                // The timeout grows by one millisecond per byte with a 30-second floor: 20000
                // bytes give 30000 ms, 1048576 bytes give 1048576 ms (about 17.5 minutes), and
                // files of Int32.MaxValue bytes or more keep Int32.MaxValue.
                int nTimeoutVal = Int32.MaxValue;
                if (fi.Length < Int32.MaxValue)
                {
                    if (fi.Length < 30000)
                    {
                        nTimeoutVal = 30000;
                    }
                    else
                    {
                        nTimeoutVal = Convert.ToInt32(fi.Length);
                    }
                }
                // Overrides m_nTimeout for this request only; the field itself is unchanged.
                ftpRequest.ReadWriteTimeout = nTimeoutVal;
                ftpRequest.Timeout = nTimeoutVal;

                long nFileSize = 0;
                int nBufferSize = 4096;
                byte[] buffer = new byte[nBufferSize];
                FileStream sourceStream = fi.OpenRead();
                Stream requestStream = ftpRequest.GetRequestStream();
                int readCount = 0;
                readCount = sourceStream.Read(buffer, 0, nBufferSize);
                while (readCount != 0)
                {
                    requestStream.Write(buffer, 0, readCount);
                    nFileSize += readCount;
                    // The callback receives chunk size, bytes sent so far and total, e.g. 4096,
                    // 8192 and 10000 after the second chunk of a 10000-byte file.
                    if (m_pUploadCallback != null && m_pCallbackData != 0)
                    {
                        m_pUploadCallback(readCount, nFileSize, ftpRequest.ContentLength, m_pCallbackData);
                    }
                    readCount = sourceStream.Read(buffer, 0, nBufferSize);
                    // Checked once per chunk, so a cancel takes effect only after the current
                    // chunk has been sent.
                    if (m_bUploadCanceled)
                        break;
                }
                // Closing the request stream ends the upload; the server reply is then read from
                // the same request.
                requestStream.Close();
                sourceStream.Close();

                if (!m_bUploadCanceled)
                {
                    bSuccess = true;
                }

                // Print the exit and status code
                GetFtpResponse(ftpRequest, ref sData, ref nStatusCode, ref sStatusDescription);
            }
            catch (WebException ex)
            {
                // Some error uploading/downloading, remote file not found, disk full
                GetFromWebException(ex, ref nStatusCode, ref sStatusDescription);
            }
            catch (Exception ex)
            {
                // Print the exit and status code
                GetFtpResponse(ftpRequest, ref sData, ref nStatusCode, ref sStatusDescription);
                // Here ftpRequest may still be null, which GetFtpResponse answers with false; the
                // exception text is appended to whatever status it left.
                sStatusDescription += ex.Message;
            }
            return bSuccess;
        }

        /// <summary>
        /// Only sets a flag the upload loop reads between chunks; a write already in progress runs
        /// to its end.
        /// </summary>
        public void UploadCanceled()
        {
            m_bUploadCanceled = true;
        }

        /// <summary>
        /// Affects requests built after this call; CloseConnection restores the 300000 ms default.
        /// </summary>
        public void SetTimeout(int nMilliseconds)
        {
            m_nTimeout = nMilliseconds;
        }

        public bool DeleteFile(string sFileName, ref string sData, ref int nStatusCode, ref string sStatusDescription)
        {
            bool bSuccess = false;
            // Delete file from FTP
            string sFilePath = GetFilePath(sFileName);
            try
            {
                FtpWebRequest ftpRequest = GetWebRequest(WebRequestMethods.Ftp.DeleteFile, sFilePath);
                bSuccess = GetFtpResponse(ftpRequest, ref sData, ref nStatusCode, ref sStatusDescription);
            }
            catch (WebException ex)
            {
                // Some error uploading/downloading, remote file not found, disk full
                GetFromWebException(ex, ref nStatusCode, ref sStatusDescription);
            }
            catch (Exception ex)
            {
                sStatusDescription = ex.Message;
            }
            return bSuccess;
        }

        /// <summary>
        /// Requests the modification timestamp (MDTM) and returns it converted to UTC; dtTime is
        /// left unchanged on failure.
        /// </summary>
        public bool GetFileDate(string sFileName, ref DateTime dtTime, ref int nStatusCode, ref string sStatusDescription)
        {
            bool bSuccess = false;
            string sFilePath = GetFilePath(sFileName);
            try
            {
                FtpWebRequest ftpRequest = GetWebRequest(WebRequestMethods.Ftp.GetDateTimestamp, sFilePath);
                FtpWebResponse ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
                if (ftpResponse != null)
                {
                    bSuccess = true;
                    dtTime = ftpResponse.LastModified.ToUniversalTime();
                    ftpResponse.Close();
                }
            }
            catch (WebException ex)
            {
                // Some error uploading/downloading, remote file not found, disk full
                GetFromWebException(ex, ref nStatusCode, ref sStatusDescription);
            }
            catch (Exception ex)
            {
                sStatusDescription = ex.Message;
            }
            return bSuccess;
        }

        /// <summary>
        /// Takes the size from the response's ContentLength; lData stays -1 when the request fails.
        /// </summary>
        public bool GetFileSize(string sFileName, ref long lData, ref int nStatusCode, ref string sStatusDescription)
        {
            bool bSuccess = false;
            lData = -1;
            string sFilePath = GetFilePath(sFileName);
            try
            {
                FtpWebRequest ftpRequest = GetWebRequest(WebRequestMethods.Ftp.GetFileSize, sFilePath);
                FtpWebResponse ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
                if (ftpResponse != null)
                {
                    bSuccess = true;
                    lData = ftpResponse.ContentLength;
                    ftpResponse.Close();
                }
            }
            catch (WebException ex)
            {
                // Some error uploading/downloading, remote file not found, disk full
                GetFromWebException(ex, ref nStatusCode, ref sStatusDescription);
            }
            catch (Exception ex)
            {
                sStatusDescription = ex.Message;
            }
            return bSuccess;
        }

        /// <summary>
        /// Existence is decided by the size request alone. The date is fetched only for a file with
        /// a known size and into separate status variables, so a failing date request changes
        /// neither the result nor the reported status; tmModified then stays the default DateTime.
        /// </summary>
        public bool ExistsFile(string sFileName, ref long lSize, ref DateTime tmModified, ref int nStatusCode, ref string sStatusDescription)
        {
            lSize = -1;
            tmModified = new DateTime();
            bool bSuccessSize = GetFileSize(sFileName, ref lSize, ref nStatusCode, ref sStatusDescription);
            if (bSuccessSize & (lSize > -1))
            {
                int nStatusCodeLastModified = 0;
                string sStatusDescriptionLastModified = "";
                GetFileDate(sFileName, ref tmModified, ref nStatusCodeLastModified, ref sStatusDescriptionLastModified);
            }
            return bSuccessSize;
        }

        /// <summary>
        /// Renames a file in the current directory; only the last segment of the new name is sent
        /// as the target, e.g. 'a/b/new.txt' becomes 'new.txt'.
        /// </summary>
        public bool RenameFile(string sExistingFileName, string sNewFileName, ref int nStatusCode, ref string sStatusDescription)
        {
            bool bSuccess = false;
            string sFilePath = GetFilePath(sExistingFileName);
            string sData = "";
            sNewFileName = sNewFileName.Replace('\\', '/');
            sNewFileName = sNewFileName.Trim('/');
            int nFind = sNewFileName.LastIndexOf('/');
            if (nFind > -1)
            {
                sNewFileName = sNewFileName.Substring(nFind + 1);
            }
            sNewFileName = sNewFileName.Trim('/');
            try
            {
                FtpWebRequest ftpRequest = GetWebRequest(WebRequestMethods.Ftp.Rename, sFilePath);
                ftpRequest.RenameTo = sNewFileName;
                bSuccess = GetFtpResponse(ftpRequest, ref sData, ref nStatusCode, ref sStatusDescription);
            }
            catch (WebException ex)
            {
                // Some error uploading/downloading, remote file not found, disk full
                GetFromWebException(ex, ref nStatusCode, ref sStatusDescription);
            }
            catch (Exception ex)
            {
                sStatusDescription = ex.Message;
            }
            return bSuccess;
        }

        /// <summary>
        /// With bPathIsAbsolute the name is appended to the host root as given instead of being
        /// joined to the current directory.
        /// </summary>
        public bool CreateDirectory(string sNewDirName, ref int nStatusCode, ref string sStatusDescription, bool bPathIsAbsolute)
        {
            bool bSuccess = false;
            string sFilePath = bPathIsAbsolute ? sNewDirName : GetFilePath(sNewDirName);
            string sData = "";
            try
            {
                FtpWebRequest ftpRequest = GetWebRequest(WebRequestMethods.Ftp.MakeDirectory, sFilePath);
                bSuccess = GetFtpResponse(ftpRequest, ref sData, ref nStatusCode, ref sStatusDescription);
            }
            catch (WebException ex)
            {
                // Some error uploading/downloading, remote file not found, disk full
                GetFromWebException(ex, ref nStatusCode, ref sStatusDescription);
            }
            catch (Exception ex)
            {
                sStatusDescription = ex.Message;
            }
            return bSuccess;
        }

        /// <summary>
        /// Lists a directory joined to the current one; the reply text goes to sData, and codes of
        /// 500 or more count as failure.
        /// </summary>
        public bool ListDirectory(string sDirName, ref string sData, ref int nStatusCode, ref string sStatusDescription)
        {
            bool bSuccess = false;
            string sFilePath = GetFilePath(sDirName);
            try
            {
                FtpWebRequest ftpRequest = GetWebRequest(WebRequestMethods.Ftp.ListDirectory, sFilePath);
                if (GetFtpResponse(ftpRequest, ref sData, ref nStatusCode, ref sStatusDescription) && nStatusCode < 500)
                {
                    bSuccess = true;
                }
            }
            catch (WebException ex)
            {
                // Some error uploading/downloading, remote file not found, disk full
                GetFromWebException(ex, ref nStatusCode, ref sStatusDescription);
            }
            catch (Exception ex)
            {
                sStatusDescription = ex.Message;
            }
            return bSuccess;
        }

        /// <summary>
        /// Creates each level of a path in turn, e.g. 'a/b/c' issues MKD for 'a', 'a/b' and
        /// 'a/b/c'. The result is that of the last MKD, except that a failure caused by an existing
        /// directory becomes success. All levels share one time budget taken from m_nTimeout.
        /// </summary>
        public bool CreateDirRecursively(string sNewDirName, ref int nStatusCode, ref string sStatusDescription)
        {
            bool bPathIsAbsolute = false;
            // If the argument begins with the current directory text, levels are sent relative to
            // the host root rather than joined below the current directory.
            if (!string.IsNullOrEmpty(m_sUriSubDir) && !string.IsNullOrEmpty(sNewDirName) && sNewDirName.Length >= m_sUriSubDir.Length)
            {
                if (sNewDirName.Substring(0, m_sUriSubDir.Length).CompareTo(m_sUriSubDir) == 0)
                {
                    bPathIsAbsolute = true;
                }
            }
            sNewDirName = sNewDirName.Replace('\\', '/');
            sNewDirName = sNewDirName.Trim('/');
            string[] sPathDirs = sNewDirName.Split('/');
            bool blCreated = false;
            string sCreatedParentDir = "";
            string sSep = "";
            DateTime tm1 = DateTime.Now;
            double nTimeoutRemainValMs = 1;
            int nTimeoutOrig = m_nTimeout;
            foreach (string s in sPathDirs)
            {
                sCreatedParentDir += sSep;
                sCreatedParentDir += s;
                blCreated = CreateDirectory(sCreatedParentDir, ref nStatusCode, ref sStatusDescription, bPathIsAbsolute);
                sSep = "/";
                // Timeout comparison...
                TimeSpan tmSpan = DateTime.Now - tm1;
                nTimeoutRemainValMs = (nTimeoutOrig - tmSpan.TotalMilliseconds);
                // With less than 1 ms left the loop stops with failure; the existence checks below
                // still run only if the remainder is above zero.
                if (nTimeoutRemainValMs < 1)
                {
                    blCreated = false;
                    break;
                }
                m_nTimeout = (int)nTimeoutRemainValMs;
            }
            // Restores the shared timeout so the shrinking budget doesn't carry over into later
            // calls.
            m_nTimeout = nTimeoutOrig;

            if (!blCreated)
            {
                if (nTimeoutRemainValMs > 0)
                {
                    // "550 The directory already exists."
                    bool blAlreadyExists = false;
                    if (nStatusCode == 550)
                    {
                        // Case-sensitive search, and the phrase must appear after the first
                        // character, as in '550 The directory already exists.'
                        if (sStatusDescription.IndexOf("already exists") > 0)
                        {
                            blAlreadyExists = true;
                        }
                    }

                    // A status of 0, meaning no FTP reply code was recorded, skips the listing
                    // check.
                    if (!blAlreadyExists && nStatusCode > 0)
                    {
                        // Sometimes an empty directory gives the "550 The directory already exists." answer, sometimes no error at all.
                        // So check it by listing:
                        int nStatCode = 0;
                        string sStatDescr = "";
                        string returnValue = "";
                        // A successful listing of the whole path is taken as proof that the
                        // directory exists.
                        blAlreadyExists = ListDirectory(sNewDirName, ref returnValue, ref nStatCode, ref sStatDescr);
                    }

                    blCreated = blAlreadyExists;
                }
            }
            return blCreated;
        }

        /// <summary>
        /// Sends RMD for a directory joined to the current one.
        /// </summary>
        public bool DeleteDirectory(string sDirName, ref int nStatusCode, ref string sStatusDescription)
        {
            bool bSuccess = false;
            string sFilePath = GetFilePath(sDirName);
            string sData = "";
            try
            {
                FtpWebRequest ftpRequest = GetWebRequest(WebRequestMethods.Ftp.RemoveDirectory, sFilePath);
                bSuccess = GetFtpResponse(ftpRequest, ref sData, ref nStatusCode, ref sStatusDescription);
            }
            catch (WebException ex)
            {
                // Some error uploading/downloading, remote file not found, disk full
                GetFromWebException(ex, ref nStatusCode, ref sStatusDescription);
            }
            catch (Exception ex)
            {
                sStatusDescription = ex.Message;
            }
            return bSuccess;
        }

        /// <summary>
        /// Empty means a successful listing with no text at all; a failed listing also returns
        /// false, so false doesn't prove the directory has entries.
        /// </summary>
        public bool DirectoryIsEmpty(string sDirName, ref int nStatusCode, ref string sStatusDescription)
        {
            bool bIsEmpty = false;
            string sData = "";
            bool bSuccess = ListDirectory(sDirName, ref sData, ref nStatusCode, ref sStatusDescription);
            if (bSuccess && (nStatusCode < 500))
            {
                bIsEmpty = string.IsNullOrEmpty(sData);
            }
            return bIsEmpty;
        }

        /// <summary>
        /// Same request and success rule as ListDirectory.
        /// </summary>
        public bool GetDirectoryList(string sDirName, ref string sData, ref int nStatusCode, ref string sStatusDescription)
        {
            bool bSuccess = false;
            string sFilePath = GetFilePath(sDirName);
            try
            {
                FtpWebRequest ftpRequest = GetWebRequest(WebRequestMethods.Ftp.ListDirectory, sFilePath);
                if (GetFtpResponse(ftpRequest, ref sData, ref nStatusCode, ref sStatusDescription) && nStatusCode < 500)
                {
                    bSuccess = true;
                }
            }
            catch (WebException ex)
            {
                // Some error uploading/downloading, remote file not found, disk full
                GetFromWebException(ex, ref nStatusCode, ref sStatusDescription);
            }
            catch (Exception ex)
            {
                sStatusDescription = ex.Message;
            }
            return bSuccess;
        }

        /// <summary>
        /// Starts a download and returns the live response stream, or Stream.Null on failure. The
        /// response is kept in m_LastFtpResponse; the caller reads the stream and then calls
        /// CloseFtpResponse to release it.
        /// </summary>
        public Stream OpenFile(string sFileName, ref int nStatusCode, ref string sStatusDescription)
        {
            Stream filestream = Stream.Null;
            string sFilePath = GetFilePath(sFileName);
            try
            {
                FtpWebRequest ftpRequest = GetWebRequest(WebRequestMethods.Ftp.DownloadFile, sFilePath);
                // -1 is Timeout.Infinite, so reading the returned stream never times out; the
                // connect timeout still comes from m_nTimeout.
                ftpRequest.ReadWriteTimeout = -1;
                m_LastFtpResponse = (FtpWebResponse)ftpRequest.GetResponse();
                nStatusCode = (int)m_LastFtpResponse.StatusCode;
                sStatusDescription = m_LastFtpResponse.StatusDescription;
                if (nStatusCode < 500)
                {
                    filestream = m_LastFtpResponse.GetResponseStream();
                    // The response stays open; close it later with CloseFtpResponse().
                }
            }
            catch (WebException ex)
            {
                // Some error uploading/downloading, remote file not found, disk full
                GetFromWebException(ex, ref nStatusCode, ref sStatusDescription);
            }
            catch (Exception ex)
            {
                sStatusDescription = ex.Message;
            }
            return filestream;
        }
    }
}
