/*
 * Wraps the shell's known-folder lookup through P/Invoke and exposes one helper that turns a fixed
 * folder id into a file-system path string.
 */
using System;

namespace JaldaVo
{
    //------------------------------------------------------------------------------
    // Class Name:	    KnownFolders
    // Namespace : 	    JaldaVo
    //------------------------------------------------------------------------------
    public static class KnownFolders
    {
        //--------------------------------------------------------------------------
        // Function Name:	 SHGetKnownFolderPath
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        [System.Runtime.InteropServices.DllImport("shell32", CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = true, PreserveSig = false)]
        private static extern string SHGetKnownFolderPath([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, int hToken = 0);

        //--------------------------------------------------------------------------
        // Function Name: GetDownloadFolderPath
        // Namespace :    JaldaVo
        //--------------------------------------------------------------------------
        // ie : :C://Users[Username]//Downloads//
        public static string GetDownloadFolderPath()
        {
            // The id is parsed into a Guid and marshalled by reference as the folder-id argument,
            // so it must stay in this hyphenated Guid form or the constructor throws.
            string Identifiers = "374DE290-123F-4565-9164-39C4925E467B";

            // Flags of 0 request the default lookup; because PreserveSig is false, a failing
            // HRESULT surfaces as an exception instead of a return code, and the returned native
            // string is marshalled into a managed string.
            return SHGetKnownFolderPath(new Guid(Identifiers), 0);
        }
    }
}
