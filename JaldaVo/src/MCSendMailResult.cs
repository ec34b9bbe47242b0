using System;

namespace JaldaVo
{
    /// <summary>
    /// What the host hands to MCSendMailWnd or MCOneSendMailWnd and reads back after OK: the
    /// recipients, the sender, the message and the options of the upload.
    /// </summary>
    public class MCSendMailResult
    {
        public enum MCSendMailDlgMode
        {
            MCSendMailDlgModeImages,
            MCSendMailDlgModeFiles
        }

        public MCSendMailDlgMode eSendMailDlgMode = MCSendMailDlgMode.MCSendMailDlgModeImages;
        public ExportSettingsParms exportSettings = new ExportSettingsParms();

        // files to send in files mode, one path a line
        public string sMailFilesToSend = "";

        public string sMailTo = "";
        public string sMailToLang = "";
        public string sMailFrom = "";
        public string sMailFromLang = "";
        public string sUserFrom = "";
        public string sMailSubject = "";
        public string sMailMsg = "";

        // extended options, set only when the user is logged in
        public string sMailBackground = "";
        public string sMailPwd = "";
        public bool bMailEncryptFiles = false;
        public int nMaxDownloads = -1;
        public string sMailExpiry = "";

        // upload quota in KB
        public long lMailQuota = 0;

        public bool bOk = false;
    }
}
