/*
 * Checks for the WebView2 runtime and helps install it. It treats the runtime as present when a
 * version string can be read, and looks for a setup program of a fixed name in the folder
 * KnownFolders returns. When no usable copy is there, it opens a download link, and it can also
 * start that program silently. None of these methods waits for a download or an installation to
 * finish.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace JaldaVo
{
    //------------------------------------------------------------------------------
    // Class Name:	    WebView2Install
    // Namespace : 	    JaldaVo
    //------------------------------------------------------------------------------
    public static class WebView2Install
    {
        //--------------------------------------------------------------------------
        // Function Name: IsWebView2Installed
        // Namespace :    JaldaVo
        //--------------------------------------------------------------------------
        public static bool IsWebView2Installed()
        {
            string version = "";

            try
            {
                // A null or empty version, or an exception when no runtime is found, counts as not
                // installed.
                version = Microsoft.Web.WebView2.Core.CoreWebView2Environment.GetAvailableBrowserVersionString();
            }
            catch(Exception e)
            {
                version = "";
            }

            bool bResult = !string.IsNullOrEmpty(version);
            return bResult;
        }

        //--------------------------------------------------------------------------
        // Function Name: ExistsSetupFile
        // Namespace :    JaldaVo
        //--------------------------------------------------------------------------
        public static bool ExistsSetupFile()
        {
            var pubPath = KnownFolders.GetDownloadFolderPath();
            // The file name is fixed, so only a setup program saved under exactly this name in
            // that folder is found.
            string localInstallerPath = pubPath + @"\MicrosoftEdgeWebview2Setup.exe";

            bool bResult = System.IO.File.Exists(localInstallerPath);
            return bResult;
        }

        //--------------------------------------------------------------------------
        // Function Name: DownloadInstaller
        // Namespace :    JaldaVo
        //--------------------------------------------------------------------------
        public static bool DownloadInstaller()
        {
            bool success = true;

            var pubPath = KnownFolders.GetDownloadFolderPath();
            string localInstallerFilepath = pubPath + @"\MicrosoftEdgeWebview2Setup.exe";

            if(ExistsSetupFile())
            {
                try
                {
                    // Example: a file created five hours ago gives TotalHours of about 5, which is
                    // above 4, so it is deleted and downloaded again; a file one hour old is kept
                    // and no download starts.
                    var fileCreationTime = System.IO.Directory.GetCreationTime(localInstallerFilepath);
                    var dateDiff = DateTime.Now - fileCreationTime;
                    if(dateDiff.TotalHours > 4)
                    {
                        System.IO.File.Delete(localInstallerFilepath);
                    }
                }
                catch(Exception e)
                {
                // delete failed, but has reached as far as this ... try the installation.
            }
        }

            // Returns true when the file is already present or when opening the download link
            // succeeded, which does not mean the file has arrived.
            if (!ExistsSetupFile())
            {
                success = false;

                try
                {
                    var startInfo = new System.Diagnostics.ProcessStartInfo("https://go.microsoft.com/fwlink/p/?LinkId=2124703");
                    Process.Start(startInfo);

                    success = true;
                }
                catch(Exception e)
                {
                }
            }

            return success;
        }

        //--------------------------------------------------------------------------
        // Function Name: InstallWebView2
        // Namespace :    JaldaVo
        //--------------------------------------------------------------------------
        public static void InstallWebView2()
        {
            var pubPath = KnownFolders.GetDownloadFolderPath();
            string localInstallerPath = pubPath + @"\MicrosoftEdgeWebview2Setup.exe";

            if (System.IO.File.Exists(localInstallerPath))
            {
                try
                {
                    // Runs the setup program with silent install arguments and returns without
                    // waiting; errors starting it are ignored.
                    var startInfo = new ProcessStartInfo(localInstallerPath, " /silent /install ");
                    Process.Start(startInfo);
                }
                catch(Exception e)
                {
                }
            }
        }
    }
}
