// Stands in for the host program that loads the bridge: the native program's functions and
// globals that the bridge calls (PerformAction, TestUserPrivilege, IsFeatureAllowed, the dialog and
// window glue of its MFC classes). That program is not part of this repository. Here every
// function does nothing or answers empty/zero, except:
// - PerformAction keeps each action and parameter it gets in PerformedActions (a caller can read
//   them) and writes a TraceLog line, so a run shows what reached the host;
// - TestUserPrivilege and IsFeatureAllowed answer "not allowed" unless the caller has set
//   UserPrivileges or AllowedFeatures itself;
// - the host functions that the bridge's own callbacks call and no declaration of the host names
//   (FtpUploadProgress, WebViewCallback, SearchReplaceAction, SLExportAction) keep each call as a
//   line in HostCalls and write it to the TraceLog, as PerformAction does.
using System.Collections.Generic;
using JaldaVo;

internal static partial class Module1
{
    internal static readonly List<KeyValuePair<string, string>> PerformedActions = new List<KeyValuePair<string, string>>();
    internal static int UserPrivileges;
    internal static readonly HashSet<SLFeatures.eAllowedFeature> AllowedFeatures = new HashSet<SLFeatures.eAllowedFeature>();

    internal static bool s_bPageModifiedShown;
    internal static ulong s_ulSLSpaceQuota;
    internal static ulong s_ulSLSpaceQuotaUsed;
    internal static int s_nThreadsCreatingImages;
    internal static int s_nThreadsUploading;
    internal static unsafe CIADisplay* g_pIADisplay;

    internal static unsafe void PerformAction(sbyte* action, sbyte* actionParam, int nFlags)
    {
        string strAction = action == null ? null : new string(action);
        string strParam = actionParam == null ? null : new string(actionParam);
        lock (PerformedActions)
        {
            PerformedActions.Add(new KeyValuePair<string, string>(strAction, strParam));
        }
        TraceLog.Log($"PerformAction {strAction} ({strParam})");
    }

    internal static readonly List<string> HostCalls = new List<string>();

    private static void RecordHostCall(string sCall)
    {
        lock (HostCalls)
        {
            HostCalls.Add(sCall);
        }
        TraceLog.Log(sCall);
    }

    internal static unsafe void FtpUploadProgress(void* pCallbackData, int nBytesSent, long nBytesTotal, long nContentLength)
    {
        RecordHostCall($"FtpUploadProgress {(long)pCallbackData} {nBytesSent} {nBytesTotal} {nContentLength}");
    }

    internal static unsafe void WebViewCallback(SLWebView2Host* host, char* szFunction, char* szParam)
    {
        RecordHostCall($"WebViewCallback {(long)host} {new string(szFunction)} ({new string(szParam)})");
    }

    internal static unsafe void SearchReplaceAction(SearchReplaceWpf* searchReplace, int nAction, char* szSearch, char* szReplace)
    {
        RecordHostCall($"SearchReplaceAction {(long)searchReplace} {nAction} ({new string(szSearch)}) ({new string(szReplace)})");
    }

    internal static unsafe void SLExportAction(SLExportWpf* export, int nAction)
    {
        RecordHostCall($"SLExportAction {(long)export} {nAction}");
    }

    internal static unsafe void PerformCommand(SLActionPerformCommandM* b, SLCommandArgs args)
    {
    }

    internal static bool TestUserPrivilege(int nFlag, int nModule)
    {
        return (UserPrivileges & nFlag) != 0;
    }

    internal static bool IsFeatureAllowed(SLFeatures.eAllowedFeature feature)
    {
        return AllowedFeatures.Contains(feature);
    }

    internal static unsafe void AssignHostString(ATL.RefCounted* strValue, sbyte* pSrc) { }
    internal static unsafe void OpenFileInHost(ATL.RefCounted* strFileName) { }
    internal static unsafe int CompareHostString(ATL.RefCounted* pElement1, sbyte* pElement2) => 0;
    internal static unsafe sbyte* GetConnectionString(sbyte* szDBFilePath, sbyte* szSQLDBName) => null;
    internal static unsafe int RenderImage(int nImageID, char* strParam) => 0;
    internal static unsafe char* DownloadToSLInternal(char* szFileParam) => null;
    internal static void SaveVideoThumbNail(int nImageID, double dPosition) { }
    internal static void RaiseDBFilesChanged(StudioLineDB.SLDBCommandArgs args) { }

    internal static unsafe void DoDialogDataExchange(CSLDialog* dialog, CDataExchange* pDX) { }
    internal static unsafe void InitializeDialogBase(CSLDialog* dialog) { }
    internal static unsafe void CloseDialogBase(CSLDialog* dialog) { }
    internal static unsafe void BaseDataExchange(CSLDialog* dialog, CDataExchange* pDX) { }
    internal static unsafe void BaseResizeDialog(CSLDialog* dialog, uint nType, int cx, int cy) { }
    internal static unsafe int RunModalDialog(CWnd* dialog) => 0;
    internal static unsafe void CallDefaultWindowProc(CWnd* wnd) { }
    internal static unsafe int IsKindOf(CObject* obj, CRuntimeClass* runtimeClass) => 0;
    internal static unsafe CRuntimeClass* GetDialogRuntimeClass() => null;
    internal static unsafe CRuntimeClass* GetWatermarkDlgRuntimeClass() => null;
    internal static unsafe CRuntimeClass* GetDescriptorScrollViewClass() => null;
    internal static unsafe AFX_MSGMAP* GetBaseMessageMap() => null;
    internal static unsafe AFX_MSGMAP* GetThisLicenseMessageMap() => null;
    internal static unsafe AFX_MSGMAP* GetWatermarkDlgThisMessageMap() => null;
    internal static unsafe AFX_MSGMAP* GetEditThisMessageMap() => null;

    internal static unsafe void SetWrapperXmlData(CContainer* wrapper, char* szXMLConfigStream, sbyte* strXMLDir, bool bDefaultEmpty) { }
    internal static unsafe void ParseWatermarkVariables(SLExportManaged* export, tagBITMAPINFOHEADER** ppImage, sbyte* szWatermarkBasePath, sbyte* szWatermarkSetting, SLWatermarkParseVariablesCallbackData* pData) { }
    internal static unsafe void FinishPendingImageRelease(SLExportWpf* export) { }
    internal static unsafe void HideShowWorking(ShowWorkingManaged* showWorking) { }
    internal static unsafe void DestroyDirsDB(DirsDB* db) { }
    internal static unsafe void DestroyG4WDatabase(G4WDatabase* db) { }
    internal static unsafe void DestroyParameter(Parameter* parameter) { }
    internal static unsafe void OnSearchReplaceDone(CDescriptorScrollView* view, bool bOK, bool bUpdate) { }
    internal static unsafe void DisplaySearchReplaceDone(CIADisplay* display, bool bOK) { }
    internal static int GetNativeZipEntryCount(uint archive) => 0;
}
