/*
 * Defines the argument objects that callers fill in and hand to SLAction and its handler. They
 * cover general request and result holders, image-info queries, image-variable updates, a
 * drag-and-drop snapshot, and the SLCommandArgs envelope that DoAction passes along. The classes
 * only carry data; they are read and filled where SLAction's handler runs. An SLGetInfo works as
 * both request and result, because callers read its fields back after the handler has run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace JaldaVo
{
    /// <summary>
    /// Reference-type holder: SLAction.GetParams returns the very instance it sent, so any field
    /// the handler writes is visible to the caller.
    /// </summary>
    public class SLGetInfo
    {
        // SLGetInfo arg's
        // General purpose class to transfer Request parameters/values
        // simple types/objects.
        public bool m_bOk { get; set; }
        public bool m_bParam { get; set; }
        public int m_nParam { get; set; }
        public ulong m_ul64Param { get; set; }
        public string m_sParam { get; set; }
        public double m_dParam { get; set; }
        public object m_object { get; set; }
        public object m_object2 { get; set; }

        /// <summary>
        /// Starts every field at a neutral value; m_sParam is an empty string rather than null, and
        /// m_bOk begins false.
        /// </summary>
        public SLGetInfo()
        {
            m_bOk = false;
            m_bParam = false;
            m_nParam = 0;
            m_ul64Param = 0;
            m_sParam = "";
            m_dParam = 0.0;
            m_object = null;
            m_object2 = null;
        }
    }

    /// <summary>
    /// The base constructor runs first, so all inherited SLGetInfo fields hold their neutral
    /// defaults before m_Request and m_nImageID are set.
    /// </summary>
    public class SLGetImageInfo : SLGetInfo
    {
        public enum SLGetImageInfoRequest
        {
            /// <summary>
            /// Invalid is 0, so a default-initialized request value reads as Invalid.
            /// </summary>
            Invalid = 0,
            IMAGEINFO_ISDELETED,        // "RBOOL:IsDeleted,INT",
            IMAGEINFO_GETFILETYPE,      // "RSTRING:FileType,INT",
            IMAGEINFO_GETVARIABLE,      // "RSTRING:GetImageVarString,INT,STRING",
            IMAGEINFO_GETORIGFILESIZE,  // "RULONG64:GetImageOriginalFileSize,INT",
        }

        public SLGetImageInfoRequest m_Request { get; set; }
        public int m_nImageID { get; set; }

        public SLGetImageInfo(SLGetImageInfoRequest request, int nImageID)
        {
            m_Request = request;
            m_nImageID = nImageID;
        }
    }

    public class SLSetImageVars
    {
        // SLSetImageInfo arg's
        // Set image info (variables) in the database.
        public enum SLSetImageVarsRequest
        {
            Invalid = 0,
            IMAGEINFO_MCID,        // "IMAGEINFO_MCID, "INT,STRING,STRING",
            IMAGEINFO_REMOVEMCID,  // "IMAGEINFO_REMOVEMCID,"INT,STRING,STRING",
            IMAGEINFO_SELECTVARS,  // "IMAGEINFO_SELECTVARS, "INT,STRING,STRING",
        }

        public bool m_bOk { get; set; }
        public SLSetImageVarsRequest m_Request { get; set; }
        public bool m_bRefreshImageInfo { get; set; }
        /// <summary>
        /// Field initializers run before either constructor body, so InitImageInfo already joins
        /// with ','.
        /// </summary>
        public string m_strImageList = "";
        public char m_cImageSep = ',';
        public string m_strCont = "";

        /// <summary>
        /// Wraps the single ID in a one-element list so both constructors share InitImageInfo; with
        /// ID 42, m_strImageList becomes "42".
        /// </summary>
        public SLSetImageVars(SLSetImageVarsRequest request, long nImageID, string strCont)
        {
            List<long> lstImageIDs = new List<long>();
            lstImageIDs.Add(nImageID);
            InitImageInfo (request, lstImageIDs, strCont);
        }

        public SLSetImageVars(SLSetImageVarsRequest request, List<long> lstImageIDs, string strCont)
        {
            InitImageInfo(request, lstImageIDs, strCont);
        }

        private void InitImageInfo(SLSetImageVarsRequest request, List<long> lstImageIDs, string strCont)
        {
            m_Request = request;
            m_strCont = strCont;
            m_strImageList = ListToString(lstImageIDs, m_cImageSep);

            m_bOk = false;
            m_bRefreshImageInfo = false;
        }

        /// <summary>
        /// Appends each ID followed by cSep, then trims trailing separator characters. Example: [3,
        /// 8, 12] with ',' builds "3,8,12," and returns "3,8,12"; an empty list returns "".
        /// </summary>
        public static string ListToString (List <long> lstImageIDs, char cSep)
        {
            string strImageList = "";
            for (int i = 0; i < lstImageIDs.Count(); i++)
            {
                strImageList += string.Format("{0}{1}", lstImageIDs[i], cSep);
            }
            strImageList = strImageList.TrimEnd(cSep);
            return strImageList;
        }
    }

    public class DnDInfo
    {
        public enum DnDRequest
        {
            Invalid = 0,
            DragEnter,
            DragLeave,
            DragOver,
            Drop
        }
        
        public DnDRequest Request { get; set; }
        public IDataObject Data { get; set; }
        public DragDropEffects Effects { get; set; }
        public DragDropKeyStates KeyStates { get; set; }

        public long ImageId { get; set; }
        public Point Position { get; set; }

        /// <summary>
        /// Copies the data, allowed effects and key states out of the drag event and records the
        /// pointer position relative to sender. ImageId is not set here and stays 0 until a caller
        /// assigns it.
        /// </summary>
        public DnDInfo (IInputElement sender, DnDRequest request, DragEventArgs dArgs)
        {
            this.Data = dArgs.Data;
            this.Effects = dArgs.Effects;
            this.KeyStates = dArgs.KeyStates;
            this.Position = dArgs.GetPosition(sender);
            this.Request = request;
        }
    }

    public class SLCommandArgs
    {
        // SLCommandArgs sblarg structure
        // Should be used for IDLines and Importer interface method calls
        public SLRoutedEventCommands m_eEventCmd { get; set; }
        public object m_EventObject { get; set; }
        public bool m_EventResult { get; set; }
        public string m_strCommand { get; set; }

        /// <summary>
        /// m_EventResult starts false and is what SLAction.DoAction returns, so it stays false
        /// unless the invoked handler sets it. Command is null when omitted.
        /// </summary>
        public SLCommandArgs(SLRoutedEventCommands cmd, object slobject, string Command = null)
        {
            m_eEventCmd = cmd;
            m_EventObject = slobject;
            m_EventResult = false;
            m_strCommand = Command;
        }
    }
}
