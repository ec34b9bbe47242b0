using System;

namespace JaldaVo
{
    /// <summary>
    /// Features asked with SLRoutedEventCommands.IsAllowedFeature (passed as int).
    /// </summary>
    public enum Features
    {
        Descriptors,
        FolderColor
    }

    /// <summary>
    /// User rights asked with SLRoutedEventCommands.GetUserFlags (passed as int; the host maps 1..12).
    /// </summary>
    public enum UserModuleFlag
    {
        hmFLAG_DELETE_ALLOWED = 1,
        hmFLAG_MODIFY_READ_ALLOWED,
        hmFLAG_MODIFY_FILTER_ALLOWED
    }

    public enum ShowItems
    {
        ShowAll,
        Unfinished,
        TransferOnly,
        Finished
    }

    public enum MouseHandlingMode
    {
        None,
        Panning
    }

    public delegate void EnterTextValidationCallback(EnterTextValidationCallbackParms parms);

    public delegate int ServiceFuncHandler(nint pData, int nCode, string sText);
}

namespace FtpPublishing
{
    /// <summary>
    /// Upload progress callback of SLFtpConnectionSSL: bytes of this block, bytes sent so far,
    /// content length and the caller's data.
    /// </summary>
    public delegate void UploadCallback(int nBytesSent, long nBytesTotal, long nContentLength, long pData);
}
