/*
 * Bridges a native host and managed objects: native structures keep a four-byte GCHandle value at
 * a fixed offset, and most methods here turn that value back into the managed object (the search
 * dialog, the SLExport WPF window, an SLSearchResults) to call one of its methods. A handle has to
 * be created first (AllocateNullHandle, ShowSLExportDialog, CreateSearchResults) and is freed by a
 * matching call, which also writes zero into the slot. The SLExport calls that test for zero do
 * nothing while no dialog is open. Other methods write default values into native structures by
 * byte offset, pass calls on to host functions, or tear down linked node structures. The small
 * structs at the end only forward their release calls to Module1.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Diagnostics;

internal partial class Module1
{
    [System.Security.SecuritySafeCritical]
    internal unsafe static JaldaVo.SearchReplaceDlg ResolveSearchDialog(HandleSlot* slot)
    {
        // Reads the first four bytes of the slot as a GCHandle and returns its target; if the
        // handle was made by AllocateNullHandle and nothing was stored yet, the result is null.
        IntPtr handlePtr = new IntPtr(*(int*)slot);
        return (JaldaVo.SearchReplaceDlg)((GCHandle)handlePtr).Target;
    }

    [System.Security.SecuritySafeCritical]
    internal unsafe static JaldaVo.SearchReplaceDlg ReadSearchDialogHandle(HandleSlot* slot)
    {
        IntPtr handlePtr = new IntPtr(*(int*)slot);
        return (JaldaVo.SearchReplaceDlg)((GCHandle)handlePtr).Target;
    }

    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static HandleSlot* StoreDialogInHandle(HandleSlot* slot, JaldaVo.SearchReplaceDlg dialog)
    {
        // Changes the target of the existing handle rather than allocating a new one, so the value
        // in the slot does not change.
        IntPtr handlePtr = new IntPtr(*(int*)slot);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = dialog;
        return slot;
    }

    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void ReleaseDialogHandle(HandleSlot* slot)
    {
        // The slot must hold a live handle; after Free it is set to zero so it no longer carries
        // the freed value.
        IntPtr handlePtr = new IntPtr(*(int*)slot);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Free();
        *(int*)slot = 0;
    }

    [System.Security.SecuritySafeCritical]
    [DebuggerStepThrough]
    internal unsafe static HandleSlot* AllocateNullHandle(HandleSlot* slot)
    {
        // Gives the slot a valid handle before any dialog exists, so StoreDialogInHandle can later
        // set its target without allocating.
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
        *(int*)slot = handlePtr.ToInt32();
        return slot;
    }

    internal unsafe static int CopyFile(sbyte* lpExistingFileName, sbyte* lpNewFileName, int bFailIfExists)
    {
        return CopyFileA(lpExistingFileName, lpNewFileName, bFailIfExists);
    }

    internal unsafe static void CleanupExceptionLink(AFX_EXCEPTION_LINK* link)
    {
        AfxTryCleanup();
    }

    internal unsafe static int ResetCEvent(CEvent* evt)
    {
        // Passes the four-byte value at offset 4 of the CEvent to ResetEvent and returns that
        // result.
        return ResetEvent(*(int*)((byte*)evt + 4));
    }

    internal unsafe static Gdiplus.Status SaveImageToFile(Gdiplus.Image* image, char* filename, _GUID* clsidEncoder, Gdiplus.EncoderParameters* encoderParams)
    {
        // Saves the image whose native value sits at offset 4; a failing status is also written to
        // offset 8 of the image, while success leaves offset 8 unchanged.
        Gdiplus.Status status = GdipSaveImageToFile(*(int*)((byte*)image + 4), filename, clsidEncoder, encoderParams);
        Gdiplus.Status result;
        if (status != Gdiplus.Status.Ok)
        {
            *(int*)((byte*)image + 8) = (int)status;
            result = status;
        }
        else
        {
            result = Gdiplus.Status.Ok;
        }
        return result;
    }

    /// <summary>
    /// Writes defaults by offset: -1 in the first int, zero in the ints at 4 and 12 and in bytes 8,
    /// 9, 16, 19 and 21, and 1 in bytes 17, 18 and 20; bytes 10 and 11 are not written.
    /// </summary>
    internal unsafe static evt_AskForSourceCD* InitializeSourceCdPrompt(evt_AskForSourceCD* prompt)
    {
        *(int*)prompt = -1;
        *(int*)((byte*)prompt + 4) = 0;
        *((byte*)prompt + 8) = 0;
        *((byte*)prompt + 9) = 0;
        *(int*)((byte*)prompt + 12) = 0;
        *((byte*)prompt + 16) = 0;
        *((byte*)prompt + 17) = 1;
        *((byte*)prompt + 18) = 1;
        *((byte*)prompt + 19) = 0;
        *((byte*)prompt + 20) = 1;
        *((byte*)prompt + 21) = 0;
        return prompt;
    }

    internal unsafe static void* PrepareImageForTransfer(long id, char* strParam1, char* strParam2, char* strParam3)
    {
        // The long id is cast to int, which keeps only its low 32 bits, and the result of
        // RenderImage is returned as a void pointer.
        return (void*)RenderImage((int)id, strParam1);
    }

    internal unsafe static char* DownloadToSL(char* szFileParam)
    {
        return DownloadToSLInternal(szFileParam);
    }

    /// <summary>
    /// Resets by offset: the doubles at 0, 8, 16 and 24 become 0, 1, 0, 1, byte 32 becomes 0 and
    /// byte 33 becomes 1, the double at 40 becomes -1, the int at 48 and byte 52 become 0, and the
    /// ints at 56 and 60 become 100.
    /// </summary>
    internal unsafe static CropStatics.FilterParameters* ResetFilterParameters(CropStatics.FilterParameters* parameters)
    {
        *(double*)parameters = 0.0;
        *(double*)((byte*)parameters + 8) = 1.0;
        *(double*)((byte*)parameters + 16) = 0.0;
        *(double*)((byte*)parameters + 24) = 1.0;
        *((byte*)parameters + 32) = 0;
        *((byte*)parameters + 33) = 1;
        *(double*)((byte*)parameters + 40) = -1.0;
        *(int*)((byte*)parameters + 48) = 0;
        *((byte*)parameters + 52) = 0;
        *(int*)((byte*)parameters + 56) = 100;
        *(int*)((byte*)parameters + 60) = 100;
        return parameters;
    }

    internal unsafe static CWnd* GetEmbeddedWindow(SLExportWpf* export)
    {
        // A null export gives null rather than the address 5744.
        return (CWnd*)((export != null) ? ((byte*)export + 5744) : null);
    }

    internal unsafe static void ForwardWatermarkParse(SLExportWpf* export, tagBITMAPINFOHEADER** ppImage, sbyte* szWatermarkBasePath, sbyte* szWatermarkSetting, SLWatermarkParseVariablesCallbackData* pParseVariablesCallbackData)
    {
        // Passes the part of the export object that starts at offset 5904; all other arguments go
        // through unchanged.
        ParseWatermarkVariables((SLExportManaged*)((byte*)export + 5904), ppImage, szWatermarkBasePath, szWatermarkSetting, pParseVariablesCallbackData);
    }

    internal unsafe static void TickSLExport(SLExportWpf* export, int ms)
    {
        // The int at 5932 is the dialog handle set by ShowSLExportDialog; zero means no dialog is
        // open, and then the tick is dropped.
        uint handleValue = (uint)(*(int*)((byte*)export + 5932));
        if (handleValue != 0U)
        {
            IntPtr handlePtr = new IntPtr(handleValue);
            ((JaldaVo.SLExport)((GCHandle)handlePtr).Target).UpdateIn(ms);
        }
    }

    internal unsafe static HWND__* GetSLExportWindowHandle(SLExportWpf* export)
    {
        // Unlike the tick and setter calls, there is no zero check here, so this may only be
        // called while the dialog is open.
        IntPtr handlePtr = new IntPtr(*(int*)((byte*)export + 5932));
        return (HWND__*)(new System.Windows.Interop.WindowInteropHelper((System.Windows.Window)((GCHandle)handlePtr).Target)).Handle.ToPointer();
    }

    /// <summary>
    /// Opens the export dialog modally over the host's window: each of its actions goes to the host
    /// with the SLExportWpf, and while it is open its GCHandle is at +5932 (TickSLExport,
    /// GetSLExportWindowHandle). The answer tells whether it was closed with OK.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ShowSLExportDialog(SLExportWpf* export, HWND__* hWndOwner)
    {
        JaldaVo.SLExport dialog = new JaldaVo.SLExport();
        // The callback and the export pointer carried as a long let each dialog action reach
        // OnSLExportAction, which casts the long back to the SLExportWpf pointer.
        dialog.m_pExportCallback = new JaldaVo.SLExport.SLExportCallback(OnSLExportAction);
        dialog.m_pCallbackData = (long)(nint)export;
        *(int*)((byte*)export + 5932) = ((IntPtr)GCHandle.Alloc(dialog)).ToInt32();
        // Setting Owner to the host window before ShowDialog makes the modal dialog belong to that
        // native window.
        new System.Windows.Interop.WindowInteropHelper(dialog).Owner = (IntPtr)hWndOwner;
        // ShowDialog returns a nullable bool, so only true counts as OK; false and null both give
        // false.
        bool bOK = dialog.ShowDialog() == true;
        ((GCHandle)new IntPtr(*(int*)((byte*)export + 5932))).Free();
        *(int*)((byte*)export + 5932) = 0;
        // The handle has been freed and offset 5932 set to zero, so later ticks and setters find
        // zero and do nothing.
        return bOK;
    }

    internal unsafe static void OnSLExportAction(int nAction, long pData)
    {
        // Undoes the cast from ShowSLExportDialog and passes the export first and the action
        // second.
        SLExportAction((SLExportWpf*)(nint)pData, nAction);
    }

    internal unsafe static void SetSLExportWatermark(SLExportWpf* export, sbyte* szWatermark)
    {
        // Same zero check as TickSLExport; the watermark is read as a null-terminated byte string.
        uint handleValue = (uint)(*(int*)((byte*)export + 5932));
        if (handleValue != 0U)
        {
            IntPtr handlePtr = new IntPtr(handleValue);
            ((JaldaVo.SLExport)((GCHandle)handlePtr).Target).SetWatermark(new string(szWatermark));
        }
    }

    internal unsafe static void SetSLExportTextFilter(SLExportWpf* export, sbyte* szTextFilter)
    {
        // Same zero check as TickSLExport; without an open dialog the filter text is dropped.
        uint handleValue = (uint)(*(int*)((byte*)export + 5932));
        if (handleValue != 0U)
        {
            IntPtr handlePtr = new IntPtr(handleValue);
            ((JaldaVo.SLExport)((GCHandle)handlePtr).Target).SetTextFilter(new string(szTextFilter));
        }
    }

    internal unsafe static void ReleaseAllPendingImages(SLExportWpf* export)
    {
        // The pointer at offset 4524 is the first node of a linked list; each node holds the next
        // node in its first pointer and an ImageInfo pointer at offset 8.
        __POSITION* position = *(__POSITION**)((byte*)export + 4524);
        if (position != null)
        {
            SavePixAs.ImageInfo* image;
            // For each image, the reference at offset 28 gets the value at export offset 4316 and
            // the int at offset 8 gets the value at export offset 4252.
            SLExportWpf* defaultState = (SLExportWpf*)((byte*)export + 4252);
            SLExportWpf* defaultImage = (SLExportWpf*)((byte*)export + 4316);
            do
            {
                // The next link is read before the current node's image is changed.
                __POSITION* current = position;
                position = *(__POSITION**)position;
                image = *(SavePixAs.ImageInfo**)((byte*)current + 8);
                AssignRefCounted((ATL.RefCounted*)((byte*)image + 28), *(int*)defaultImage);
                *(int*)((byte*)image + 8) = *(int*)defaultState;
            }
            while (position != null);
        }
        // Runs whether or not the list was empty.
        FinishPendingImageRelease(export);
    }

    internal unsafe static void ClearNodeList(std.ListHead* list)
    {
        // The first pointer of the list is its head node; the pointer at head offset 4 is the root
        // handed to DestroyTreeNodes.
        std.ListNode* head = *(std.ListNode**)list;
        // After the nodes are freed, the head's three links are pointed back at the head and the
        // count at list offset 4 is set to zero, so the container is left empty and linked to
        // itself.
        DestroyTreeNodes((std.ListTraits*)list, (std.ListIterator*)list, *(std.ListNode**)((byte*)head + 4));
        *(std.ListNode**)((byte*)head + 4) = head;
        *(std.ListNode**)head = head;
        *(std.ListNode**)((byte*)head + 8) = head;
        *(int*)((byte*)list + 4) = 0;
    }

    internal unsafe static void DestroyTreeNodes(std.TreeContainer* tree, std.TreeAllocator* _Al, std.TreeNode* _Rootnode)
    {
        // A nonzero byte at offset 13 marks the end node, where the walk stops, so an empty tree
        // frees nothing.
        if (*((byte*)_Rootnode + 13) == 0)
        {
            do
            {
                // The branch at offset 8 is handled by recursion and the one at offset 0 by the
                // loop, so recursion only goes down one side.
                DestroyTreeNodes(tree, _Al, *(std.TreeNode**)((byte*)_Rootnode + 8));
                std.TreeNode* node = _Rootnode;
                // The link is read before the 24-byte node is deleted, because its memory is gone
                // after delete.
                _Rootnode = *(std.TreeNode**)_Rootnode;
                delete(node, 24U);
            }
            while (*((byte*)_Rootnode + 13) == 0);
        }
    }

    internal unsafe static int GetNextListItem(CListCtrl* listCtrl, __POSITION** pos)
    {
        // The position holds the item index plus one. For example, a position of 3 sends index 2;
        // a reply of 5 stores 6 and returns 2, and a reply of -1 stores 0.
        uint index = (uint)(*(int*)pos - 1);
        HWND__* window = *(HWND__**)((byte*)listCtrl + 32);
        *(int*)pos = SendMessageA(window, 4108U, index, 2) + 1;
        return (int)index;
    }

    internal unsafe static CRuntimeClass* GetRuntimeClass2()
    {
        return GetDialogRuntimeClass();
    }

    /// <summary>
    /// Runs the base exchange first, then binds each control ID to the window at its offset; the
    /// controls at 2136 (ID 1001) and 2264 (ID 1050) are the ones used by
    /// OnLicenseListSelectionChanged.
    /// </summary>
    internal unsafe static void DoLicenseDataExchange(SLLicenseManagement* dialog, CDataExchange* pDX)
    {
        DoDialogDataExchange((CSLDialog*)dialog, pDX);
        DDX_Control(pDX, 1177, (CWnd*)((byte*)dialog + 840));
        DDX_Control(pDX, 1179, (CWnd*)((byte*)dialog + 1056));
        DDX_Control(pDX, 1682, (CWnd*)((byte*)dialog + 1272));
        DDX_Control(pDX, 1732, (CWnd*)((byte*)dialog + 1488));
        DDX_Control(pDX, 1733, (CWnd*)((byte*)dialog + 1704));
        DDX_Control(pDX, 1001, (CWnd*)((byte*)dialog + 2136));
        DDX_Control(pDX, 1050, (CWnd*)((byte*)dialog + 2264));
        DDX_Control(pDX, 1083, (CWnd*)((byte*)dialog + 3088));
        DDX_Control(pDX, 2, (CWnd*)((byte*)dialog + 3720));
    }

    internal unsafe static AFX_MSGMAP* GetLicenseMessageMap(SLLicenseManagement* dialog)
    {
        return GetThisLicenseMessageMap();
    }

    internal unsafe static void OnLicenseDialogInit(SLLicenseManagement* dialog)
    {
        InitializeDialogBase((CSLDialog*)dialog);
    }

    internal unsafe static void OnLicenseDialogClose(SLLicenseManagement* dialog)
    {
        CloseDialogBase((CSLDialog*)dialog);
    }

    internal unsafe static void OnLicenseListSelectionChanged(SLLicenseManagement* dialog, tagNMHDR* pNMHDR, int* pResult)
    {
        int iItem = 0;
        // Offset 2168 is the window at offset 32 of the list control at 2136, the same offset
        // GetNextListItem reads. A start of uint.MaxValue is sent as -1, and a reply of -1 plus
        // one gives zero, so the control stays disabled.
        if (SendMessageA(*(HWND__**)((byte*)dialog + 2168), 4108U, uint.MaxValue, 2) + 1 != 0)
        {
            iItem = 1;
        }
        EnableControl((CWnd*)((byte*)dialog + 2264), iItem);
        *pResult = 0;
    }

    internal unsafe static WindowsVersion.WinVersion GetWinVersion(WindowsVersion* version)
    {
        // Reads the int at offset 8 of the version object as the enum value.
        return (WindowsVersion.WinVersion)(*(int*)((byte*)version + 8));
    }

    internal static void CollectGarbage()
    {
        GC.Collect();
    }

    internal unsafe static void CloseSearchResults(DBSearchResults* results)
    {
        // Calls Close on the object, then frees its handle and zeroes the slot; the other search
        // calls read the slot with no zero check, so none of them may follow this one.
        IntPtr handlePtr = new IntPtr(*(int*)results);
        ((StudioLineDB.SLSearchResults)((GCHandle)handlePtr).Target).Close();
        GCHandle handle = GCHandle.FromIntPtr((IntPtr)(*(int*)results));
        handle.Free();
        *(int*)results = 0;
    }

    internal unsafe static void CloseSearchConnection(DBSearchResults* results)
    {
        IntPtr handlePtr = new IntPtr(*(int*)results);
        ((StudioLineDB.SLSearchResults)((GCHandle)handlePtr).Target).CloseConnection();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsSearchSqlServer(DBSearchResults* results)
    {
        IntPtr handlePtr = new IntPtr(*(int*)results);
        return ((StudioLineDB.SLSearchResults)((GCHandle)handlePtr).Target).IsSQLServer();
    }

    /// <summary>
    /// Puts a new SLSearchResults into the slot: its GCHandle goes into the first four bytes,
    /// where the other search-results calls read it and CloseSearchResults frees it.
    /// </summary>
    internal unsafe static DBSearchResults* CreateSearchResults(DBSearchResults* results, sbyte* szConnectionString, sbyte* szSearchResultDBFilePath)
    {
        // The handle is an ordinary one, so the object stays alive until CloseSearchResults frees
        // it.
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(new StudioLineDB.SLSearchResults(new string(szConnectionString), new string(szSearchResultDBFilePath)));
        *(int*)results = handlePtr.ToInt32();
        return results;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool CreateSearchResultsTable(DBSearchResults* results, [MarshalAs(UnmanagedType.U1)] bool bTempTable)
    {
        IntPtr handlePtr = new IntPtr(*(int*)results);
        return ((StudioLineDB.SLSearchResults)((GCHandle)handlePtr).Target).CreateSearchResultsTable(bTempTable);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool CopyToSearchResults(DBSearchResults* results, sbyte* szImageList, sbyte* szSeparators, [MarshalAs(UnmanagedType.U1)] bool bTempTable)
    {
        IntPtr handlePtr = new IntPtr(*(int*)results);
        // Each character of szSeparators becomes one element of the separator array.
        return ((StudioLineDB.SLSearchResults)((GCHandle)handlePtr).Target).CopyToSearchResults(new string(szImageList), new string(szSeparators).ToCharArray(), bTempTable);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool CopyToSearchResultsSQL(DBSearchResults* results, sbyte* szSQLCmd, int nColImageID)
    {
        IntPtr handlePtr = new IntPtr(*(int*)results);
        return ((StudioLineDB.SLSearchResults)((GCHandle)handlePtr).Target).CopyToSearchResultsSQL(new string(szSQLCmd), nColImageID);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ExecuteSearchQuery(DBSearchResults* results, sbyte* szCmd)
    {
        IntPtr handlePtr = new IntPtr(*(int*)results);
        return ((StudioLineDB.SLSearchResults)((GCHandle)handlePtr).Target).ExecuteSearchQuery(new string(szCmd));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool AddSearchHitScore(DBSearchResults* results)
    {
        IntPtr handlePtr = new IntPtr(*(int*)results);
        return ((StudioLineDB.SLSearchResults)((GCHandle)handlePtr).Target).AddHitScore();
    }

    internal unsafe static void DeleteSearchResults(DBSearchResults* results, [MarshalAs(UnmanagedType.U1)] bool bTempTable)
    {
        IntPtr handlePtr = new IntPtr(*(int*)results);
        ((StudioLineDB.SLSearchResults)((GCHandle)handlePtr).Target).DeleteSearchResults(bTempTable);
    }

    internal unsafe static void GetSearchTableQueryName(DBSearchResults* results, [MarshalAs(UnmanagedType.U1)] bool bTempTable, RefCounted* strName)
    {
        IntPtr handlePtr = new IntPtr(*(int*)results);
        // The managed string that is returned is copied into the host's string object by
        // FillHostString.
        FillHostString(strName, ((StudioLineDB.SLSearchResults)((GCHandle)handlePtr).Target).GetSearchTableQueryName(bTempTable));
    }

    internal unsafe static void GetSearchLastError(DBSearchResults* results, RefCounted* strError)
    {
        IntPtr handlePtr = new IntPtr(*(int*)results);
        FillHostString(strError, ((StudioLineDB.SLSearchResults)((GCHandle)handlePtr).Target).GetLastError());
    }

    internal unsafe static void AssignBstr(ATL.CComBSTR* bstr, char* src)
    {
        // When src is already the held pointer nothing happens, so the string it keeps is not
        // freed; otherwise the old string is freed and the CComBSTR takes ownership of src.
        uint current = (uint)(*(int*)bstr);
        if ((int)current != (int)src)
        {
            SysFreeString(current);
            *(char**)bstr = src;
        }
    }
}

namespace ATL
{
    [NativeCppClass]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential,Size = 4)]

    internal struct RefCounted
    {
        [SpecialName]
        public static unsafe void Release(RefCounted* instance)
        {
            Module1.ReleaseRefCountedObject(instance);
        }
    }

    [NativeCppClass]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential,Size = 4)]

    internal struct SmartRef
    {
        [SpecialName]

        public static unsafe void ReleaseRef(SmartRef* instance)
        {
            Module1.ReleaseSmartReference(instance);
        }
    }
}



[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential,Size = 4)]
[NativeCppClass]

internal partial struct _bstr_t
{
    [SpecialName]

    public static unsafe void FreeBstr(_bstr_t* instance)
	   {
		   // Zero means no string is held; after freeing, the value is set to zero so a second
		   // call does nothing.
		   uint value = (uint)(*(int*)instance);
		   if (value != 0U)
		   {
			   Module1.FreeBstrString(value);
			   *(int*)instance = 0;
		   }
    }
}
[StructLayout(LayoutKind.Sequential,Size = 8)]
[NativeCppClass]

internal struct Parameter
{
    [SpecialName]

    public static unsafe void ReleaseParameter(Parameter* instance)
	   {
		   Module1.DestroyParameter(instance);
	   }
}

[StructLayout(LayoutKind.Sequential,Size = 4)]
[NativeCppClass]

internal struct SmartBuffer
{
    [SpecialName]

    public static unsafe void FreeBuffer(SmartBuffer* instance)
	   {
		   Module1.FreeHostGridHandle(instance);
	   }
}

[StructLayout(LayoutKind.Sequential,Size = 4)]
[NativeCppClass]

internal struct HmString
{
    [SpecialName]

    public static unsafe void ReleaseString(HmString* instance)
	   {
		   Module1.DestroyHmString(instance);
	   }
}
[NativeCppClass]
[StructLayout(LayoutKind.Sequential,Size = 4)]

public struct NativeHandleHolder
{
    [SpecialName]

    public static unsafe void Destroy(NativeHandleHolder* instance)
	   {
		   Module1.FreeActionHandle(instance);
	   }
}

namespace CPP_managed_code
{
    public class GalDpsIO
    {
        public GalDpsIO()
        {
        }
    }
}
