/*
 * Shares one WebView2 environment among all browser controls and keeps its on-disk cache tied to a
 * browser language. The first request creates the environment in a fixed folder under the temp
 * path, concurrent requests await the same pending task, and each successful request raises a use
 * count that ReleaseWebView2Environment lowers. Before creation, CheckCleanWebViewCache compares
 * the language stored in a text file in that folder with the resolved one and wipes the folder
 * when they differ or the file is missing. It then keeps the file open for reading, as a lock,
 * until the last release.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows;
using System.IO;

namespace JaldaVo
{
    //------------------------------------------------------------------------------
    // Class Name:	    SLWebView2Environment
    // Namespace : 	    JaldaVo
    //------------------------------------------------------------------------------
    public static class SLWebView2Environment
    {
        private static Microsoft.Web.WebView2.Core.CoreWebView2Environment? _CoreWebView2Environment;
        /// <summary>
        /// First non-empty language ever requested; later requests with an empty language reuse it.
        /// </summary>
        public static string? _sWebViewDefaultLanguage;
        private static string? _sWebViewLanguage;
        /// <summary>
        /// Use count of the shared environment, raised by each successful request and lowered by
        /// each release.
        /// </summary>
        private static Int32 _sEnvironmentUsed = 0;
        public static string? _sInitError;

        /// <summary>
        /// Lock file handle held open with read-only sharing while the environment is in use, so
        /// other opens that would write or delete the language file fail in the meantime.
        /// </summary>
        private static FileStream? _fsCacheLockFile = null;

        /// <summary>
        /// Creation task shared by callers that arrive while the first creation is still running;
        /// it is cleared in the finally block once it completes.
        /// </summary>
        private static Task<Microsoft.Web.WebView2.Core.CoreWebView2Environment>? _tPendingCreate = null;

        //--------------------------------------------------------------------------
        // Function Name: GetWebView2Environment
        // Namespace :    JaldaVo
        //--------------------------------------------------------------------------
        public static async Task<Microsoft.Web.WebView2.Core.CoreWebView2Environment> GetWebView2Environment(string sWebViewLanguage)
        {
            // There are three cases: with nothing created or pending, a creation starts; with a
            // creation pending, it is awaited; with an environment in place, it is returned and
            // the count is raised.
            if (_CoreWebView2Environment == null && _tPendingCreate == null)
            {
                _sInitError = null;
                try
                {
                    _sWebViewLanguage = sWebViewLanguage;
                    
                    // Example: a first request with de sets the default to de, and a later request
                    // with an empty string then also resolves to de.
                    if((string.IsNullOrEmpty(_sWebViewDefaultLanguage)) && (!string.IsNullOrEmpty(_sWebViewLanguage)))
                    {
                        _sWebViewDefaultLanguage = _sWebViewLanguage;
                    }

                    if((string.IsNullOrEmpty(_sWebViewLanguage)) && (!string.IsNullOrEmpty(_sWebViewDefaultLanguage)))
                    {
                        _sWebViewLanguage = _sWebViewDefaultLanguage;
                    }

                    // This depends on the argument, not the resolved language: a null argument
                    // skips the language comparison, so an existing cache is kept whatever
                    // language it was built for.
                    bool bCheckLanguageChanged = sWebViewLanguage != null;

                    // Runs before the environment is created, so a mismatched cache is deleted
                    // before the browser starts using the folder.
                    CheckCleanWebViewCache(true, bCheckLanguageChanged);

                    var pathCacheRoot = Path.GetTempPath() + "StudioLine.WebView2\\";
                    Directory.CreateDirectory(pathCacheRoot);

                    var v = new Microsoft.Web.WebView2.Core.CoreWebView2EnvironmentOptions();
                    // Single sign-on with the OS account is turned off, and the language is set
                    // only when one was resolved.
                    v.AllowSingleSignOnUsingOSPrimaryAccount = false;
                    if(!string.IsNullOrEmpty(_sWebViewLanguage))
                    {
                        v.Language = _sWebViewLanguage;
                    }

                    // Stored before the await so that overlapping calls see a pending creation and
                    // join it instead of starting a second one.
                    _tPendingCreate = Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateAsync(null, pathCacheRoot, v);
                    _CoreWebView2Environment = await _tPendingCreate;
                    ++_sEnvironmentUsed;
                }
                catch(System.Exception ex)
                {
                    // On failure the message is kept, the count is not raised and the method
                    // returns null.
                    _sInitError = ex.Message;
                }
                finally
                {
                    // Cleared whatever the outcome, so after a failure the next call starts a
                    // fresh creation.
                    _tPendingCreate = null;
                }
            }
            else if (_CoreWebView2Environment == null && _tPendingCreate != null)
            {
                try
                {
                    // Joining callers count their own use; if the shared creation fails, they
                    // record the message and fall through to return null.
                    var env = await _tPendingCreate;
                    ++_sEnvironmentUsed;
                    return env;
                }
                catch(System.Exception ex)
                {
                    _sInitError = ex.Message;
                }
            }
            else
            {
                ++_sEnvironmentUsed;
            }
            return _CoreWebView2Environment;
        }

        //--------------------------------------------------------------------------
        // Function Name: ReleaseWebView2Environment
        // Namespace :    JaldaVo
        //--------------------------------------------------------------------------
        public static void ReleaseWebView2Environment()
        {
            // The count never drops below zero, so extra releases, such as one from a control
            // whose setup failed, are absorbed.
            if(_sEnvironmentUsed > 0)
            {
                --_sEnvironmentUsed;
            }
            // At zero the environment reference is dropped and the error cleared, then the lock
            // file is closed and the cache is checked in non-init mode, which deletes the folder
            // only if the language file has disappeared.
            if (_sEnvironmentUsed == 0)
            {
                _CoreWebView2Environment = null;
                _sInitError = "";
                if(_fsCacheLockFile != null)
                {
                    try
                    {
                        _fsCacheLockFile.Close();
                        _fsCacheLockFile = null;
                        CheckCleanWebViewCache(false);
                    }
                    catch (System.Exception ex)
                    {
                    }
                }
            }
        }

        //--------------------------------------------------------------------------
        // Function Name: CheckCleanWebViewCache
        // Namespace : 	JaldaVo
        //--------------------------------------------------------------------------
        private static void CheckCleanWebViewCache(bool bIsInit, bool bCheckLanguageChanged = false)
        {
            try
            {
                //----------------------------------------------------------
                // Deletion of the complete cache when the language file is missing
                // or when the browser language has changed.
                //----------------------------------------------------------
                if (_sWebViewLanguage == null)
                {
                    _sWebViewLanguage = "";
                }

                var pathCacheRoot = Path.GetTempPath() + "StudioLine.WebView2\\";
                var pathLockFile = pathCacheRoot + "SLBrowserLang.txt";
                Directory.CreateDirectory(pathCacheRoot);
                {
                    bool bDoDeleteDirectory = false;
                    bool bNeedCreateFile = false;
                    try
                    {
                        // An existing file is opened as the lock on init and its contents compared
                        // with the language; outside init, nothing is changed.
                        if (File.Exists(pathLockFile))
                        {
                            if (bIsInit)
                            {
                                _fsCacheLockFile = File.Open(pathLockFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.Read);

                                byte[] bytesLang = new byte[(int)_fsCacheLockFile.Length];
                                int nBytesRead = _fsCacheLockFile.Read(bytesLang, 0, bytesLang.Length);

                                var sFileLanguage = new UTF8Encoding(false).GetString(bytesLang, 0, nBytesRead);
                                // Example: the file holds en, de is requested and checking is on,
                                // so the lock is closed and the whole cache is rebuilt for de.
                                if (sFileLanguage != _sWebViewLanguage && bCheckLanguageChanged)
                                {
                                    bDoDeleteDirectory = true;

                                    _fsCacheLockFile.Close();
                                    _fsCacheLockFile = null;
                                }

                            }
                        }
                        else
                        {
                            // A missing file leaves the cache's language unknown, so the folder is
                            // deleted in both modes and, on init, the file is written again.
                            bDoDeleteDirectory = true;
                            if (bIsInit)
                            {
                                bNeedCreateFile = true;
                            }
                        }

                        if (bDoDeleteDirectory)
                        {
                            {
                                File.Delete(pathLockFile);
                                // The recursive delete removes the whole cache; if anything in it
                                // is in use, the exception skips the rest of this block and is
                                // ignored.
                                Directory.Delete(pathCacheRoot, true);
                                {
                                    if (bIsInit)
                                    {
                                        Directory.CreateDirectory(pathCacheRoot);
                                        bNeedCreateFile = true;
                                    }
                                }
                            }
                        }

                        if(bNeedCreateFile)
                        {
                            using (FileStream fs = new FileStream(pathLockFile, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                            {
                                // Written as UTF-8 without a byte order mark, the same way it is
                                // read back above, so an unchanged language compares equal next
                                // time.
                                byte[] bytesLang = new UTF8Encoding(false).GetBytes(_sWebViewLanguage);
                                fs.Write(bytesLang, 0, bytesLang.Length);
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        var s1 = ex.Message;
                    }

                    // Reopens the newly written file as the lock when it was closed or never
                    // opened; any failure here ends up in the outer catch.
                    if (_fsCacheLockFile == null & bIsInit)
                    {
                        _fsCacheLockFile = File.Open(pathLockFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.Read);
                    }
                }
            }
            catch (System.Exception ex)
            {
                var s1 = ex.Message;
            }
        }
    }
}
