/*
 * Connects native dialog, edit-control and FTP objects, reached through raw pointers and fixed
 * byte offsets, to managed WPF controls and a managed FTP connection, and adds hand-built helpers
 * for strings, JSON values, tree and map nodes and aligned memory. Managed objects live behind
 * GCHandle values kept in the first word of a native slot. An Alloc helper creates an empty
 * handle, a Set helper points it at an object, a Get helper reads it back and a Free helper
 * releases it and zeroes the slot, so a slot must be allocated before it is set or read. The
 * watermark dialog and the edit control both build their WPF content through CreateDlgHostWindow,
 * and resizing turns pixel sizes into 96-based units before sizing the grid. The FTP wrappers turn
 * 8-bit arguments into strings, call the connection in the FtpPublishManaged slot and copy status
 * codes and texts back into host memory.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

internal static partial class Module1
{
    /// <summary>
    /// Copies the empty string's first word into b before assigning, so b becomes a valid empty
    /// string first; this suits storage that does not yet hold a string.
    /// </summary>
    internal static unsafe HmString* AssignString(HmString* b, ATL.RefCounted* stringSrc)
    {
        HmString* emptyString = HmGetEmptyString();
        *(int*)b = *(int*)emptyString;
        AssignStringFrom(b, GetStringData((ATL.StringSourceData*)stringSrc));
        return b;
    }

    /// <summary>
    /// Does the same as AssignString but without the reset, so b must already hold a valid string
    /// when the inner AssignStringFrom assigns the source's data to it.
    /// </summary>
    internal static unsafe HmString* AssignStringFrom(HmString* b, ATL.RefCounted* stringSrc)
    {
        AssignStringFrom(b, GetStringData((ATL.StringSourceData*)stringSrc));
        return b;
    }

    /// <summary>
    /// The flag is the single byte at +36 of the host.
    /// </summary>
    internal static unsafe void SetNewFlag(SLWPFWatermarkDlgHost* b, [MarshalAs(UnmanagedType.U1)] bool bNew)
    {
        *(bool*)((byte*)b + 36) = bNew;
    }

    internal static unsafe void LoadXmlConfig(SLWPFWatermarkDlgHost* b, char* szXMLConfigStream, sbyte* strXMLDir, [MarshalAs(UnmanagedType.U1)] bool bDefaultEmpty)
    {
        // The result is null when the WaterMark slot is empty or the WaterMark has no container,
        // and then the XML config is dropped without an error.
        CContainer* watermarkWrapper = (CContainer*)GetWatermarkWrapper(b);
        if (watermarkWrapper != null)
        {
            SetWrapperXmlData(watermarkWrapper, szXMLConfigStream, strXMLDir, bDefaultEmpty);
        }
    }

    /// <summary>
    /// Creates the watermark editor in the dialog's SLWPFWatermarkDlgHost (+168): a WaterMark in a
    /// child window of the dialog's window (+32), its slot at +40 of the host; its actions go to
    /// the host.
    /// </summary>
    internal static unsafe HWND__* CreateWatermarkHost(SLWatermarkDlg* dialog)
    {
        SLWPFWatermarkDlgHost* host = (SLWPFWatermarkDlgHost*)((byte*)dialog + 168);
        JaldaVo.WaterMark waterMark = new JaldaVo.WaterMark();
        // Allocates an empty GCHandle in the host's +40 slot and then points it at the new
        // WaterMark; the slot is filled before the window is made, so the watermark calls in this
        // file find it.
        SetWaterMark(AllocWaterMarkHandle((WaterMarkHandle*)((byte*)host + 40)), waterMark);
        // The window handle at +32 of the dialog becomes the parent, and waterMark.actH is the
        // action object whose Action and ActionParam are forwarded.
        return CreateDlgHostWindow((SLWPFDlgHost*)host, *(HWND__**)((byte*)dialog + 32), waterMark, waterMark.actH);
    }

    /// <summary>
    /// The native image container of the host's WaterMark; null while there is none.
    /// </summary>
    internal static unsafe CContainer* GetWatermarkWrapper(SLWPFWatermarkDlgHost* b)
    {
        // A zero first word means no handle was ever stored, so null is returned without touching
        // a GCHandle. The test reads 4 bytes, which matches the 4-byte pointers used by the
        // offsets throughout this file.
        if (*(int*)((byte*)b + 40) == 0)
        {
            return null;
        }
        return (CContainer*)GetWaterMark((WaterMarkHandle*)((byte*)b + 40)).GetImageContainer();
    }

    /// <summary>
    /// pSettings: the names of the settings, one a line.
    /// </summary>
    internal static unsafe void FillWatermarkSettingsList(SLWPFWatermarkDlgHost* b, char* pSettings, sbyte* strParms)
    {
        // The settings pointer is passed through untouched as an IntPtr for the WaterMark to read;
        // only the parameter bytes are copied into a managed string.
        GetWaterMark((WaterMarkHandle*)((byte*)b + 40)).FillSettingsList((IntPtr)pSettings, new string(strParms));
    }

    internal static unsafe void EnableWatermarkPrevNext(SLWPFWatermarkDlgHost* b, [MarshalAs(UnmanagedType.U1)] bool bPrev, [MarshalAs(UnmanagedType.U1)] bool bNext)
    {
        // Unlike GetWatermarkWrapper, this call and the ones after it do not test the slot first,
        // and casting a zero IntPtr to GCHandle throws, so CreateWatermarkHost must have run
        // before them.
        GetWaterMark((WaterMarkHandle*)((byte*)b + 40)).EnablePrevNext(bPrev, bNext);
    }

    internal static unsafe void LoadWatermarkConfigFile(SLWPFWatermarkDlgHost* b, sbyte* strFileName)
    {
        GetWaterMark((WaterMarkHandle*)((byte*)b + 40)).LoadConfigFile(new string(strFileName));
    }

    internal static unsafe void GetWatermarkCurrentName(SLWPFWatermarkDlgHost* b, RefCounted* strName)
    {
        // FillHostString copies the managed name into the host's string object.
        FillHostString(strName, GetWaterMark((WaterMarkHandle*)((byte*)b + 40)).GetCurrentName());
    }

    internal static unsafe CRuntimeClass* GetRuntimeClass()
    {
        return GetWatermarkDlgRuntimeClass();
    }

    internal static unsafe void DoDataExchange(SLWatermarkDlg* b, CDataExchange* pDX)
    {
    }

    internal static unsafe AFX_MSGMAP* GetMessageMap(SLWatermarkDlg* b)
    {
        return GetWatermarkDlgThisMessageMap();
    }

    internal static unsafe void EndWatermarkDialog(SLWatermarkDlg* b, [MarshalAs(UnmanagedType.U1)] bool bCancel, [MarshalAs(UnmanagedType.U1)] bool bNotifyParent)
    {
        // The window handle read 136 bytes before b is taken as the dialog's window, and the
        // notification goes to its parent. When WndFromHandle gives no CWnd for that parent,
        // dlgItem is null and nothing is notified.
        CWnd* dlgItem = WndFromHandle(GetParent(*(HWND__**)((byte*)b - 136)));
        // Notification needs three things: the caller's request, a parent CWnd, and a non-zero
        // window handle at +32 of that CWnd.
        if (bNotifyParent && dlgItem != null && *(HWND__**)((byte*)dlgItem + 32) != null)
        {
            if (GetWatermarkWrapper((SLWPFWatermarkDlgHost*)b) != null)
            {
                // Message 1032 is sent, so the parent handles it before this call goes on and
                // while the watermark container can still be reached. It is sent only when such a
                // container exists.
                SendMessageA(*(HWND__**)((byte*)dlgItem + 32), 1032u, 0u, 0);
            }
            // Message 1033 is posted, so the parent handles it later from its queue, after the
            // cancel or close below has been requested.
            PostMessageA(*(HWND__**)((byte*)dlgItem + 32), 1033u, 0u, 0);
        }
        // The CDialog starts 168 bytes before b. bCancel chooses between cancel and close, and
        // after either one the byte at +44 of b is set to 1.
        if (bCancel)
        {
            CancelDialog((CDialog*)((byte*)b - 168));
        }
        else
        {
            CloseDialog((CDialog*)((byte*)b - 168));
        }
        *((sbyte*)b + 44) = 1;
    }

    internal static unsafe void ResizeDialogHost(SLWatermarkDlg* b, int cx, int cy)
    {
        // The slot at +180 is the host's +12 slot (the host is at +168), which is the slot
        // ScaleAndResizeHost tests again. While that handle has no grid, resizing does nothing.
        if (GetHostGrid((SmartBuffer*)((byte*)b + 180)) != null)
        {
            ScaleAndResizeHost((SLWPFDlgHost*)((byte*)b + 168), cx, cy);
        }
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeActionHandle(NativeHandleHolder* b)
    {
        // Every handle helper below uses this layout: the first word of the native holder stores
        // the GCHandle's IntPtr, which is turned back into a GCHandle here.
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        // Freeing lets the managed object be collected. The slot is then zeroed, so zero tests
        // treat it as empty.
        gcHandle.Free();
        *(void**)b = null;
    }

    internal static unsafe NativeHandleHolder* CopyActionHandle(NativeHandleHolder* b, NativeHandleHolder* r)
    {
        nint source = new IntPtr(*(void**)r);
        GCHandle sourceHandle = (GCHandle)source;
        // Allocates a second handle to the same target instead of sharing the source's handle, so
        // the source and the copy each own one handle and each must be freed separately.
        IntPtr handle = (IntPtr)GCHandle.Alloc(sourceHandle.Target);
        *(void**)b = handle.ToPointer();
        return b;
    }

    [SecuritySafeCritical]
    internal static unsafe JaldaVo.WaterMark GetWaterMark(WaterMarkHandle* b)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        // The cast to WaterMark throws if the handle's target is of another type; a null target
        // gives null.
        return (JaldaVo.WaterMark)gcHandle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe JaldaVo.WaterMark ReadWaterMark(WaterMarkHandle* b)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        // Reads the slot in exactly the way GetWaterMark does.
        return (JaldaVo.WaterMark)gcHandle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe WaterMarkHandle* SetWaterMark(WaterMarkHandle* b, JaldaVo.WaterMark t)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        // Changes the target of the existing handle and creates no new one, so the slot must
        // already hold a handle from AllocWaterMarkHandle.
        gcHandle.Target = t;
        return b;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeWaterMarkHandle(WaterMarkHandle* b)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        gcHandle.Free();
        *(void**)b = null;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe WaterMarkHandle* AllocWaterMarkHandle(WaterMarkHandle* b)
    {
        // A handle with a null target reserves the slot, and SetWaterMark fills it later.
        IntPtr handle = (IntPtr)GCHandle.Alloc(null);
        *(void**)b = handle.ToPointer();
        return b;
    }

    [SecuritySafeCritical]
    internal static unsafe SLWPFDlgHostGrid GetHostGrid(SmartBuffer* b)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        // A null result means the handle exists but no grid has been set yet.
        return (SLWPFDlgHostGrid)gcHandle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe SmartBuffer* SetHostGrid(SmartBuffer* b, SLWPFDlgHostGrid t)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        // Needs a handle already in the slot, such as one from AllocEmptyHostGridHandle.
        gcHandle.Target = t;
        return b;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeHostGridHandle(SmartBuffer* b)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        gcHandle.Free();
        *(void**)b = null;
    }

    internal static unsafe SmartBuffer* CopyHostGridHandle(SmartBuffer* b, SmartBuffer* r)
    {
        nint source = new IntPtr(*(void**)r);
        GCHandle sourceHandle = (GCHandle)source;
        // The copy gets its own handle to the same grid and must be freed on its own.
        IntPtr handle = (IntPtr)GCHandle.Alloc(sourceHandle.Target);
        *(void**)b = handle.ToPointer();
        return b;
    }

    internal static unsafe void ClearNodeList(NodeList* b)
    {
        // The first node pointer is at +4, and each node's first word links to the next node. The
        // string at +8 of every node is released while the links can still be followed.
        NodeList.CNode* node = *(NodeList.CNode**)((byte*)b + 4);
        while (node != null)
        {
            ReleaseStringRef((ATL.SmartRef*)((byte*)node + 8));
            node = *(NodeList.CNode**)node;
        }
        *(int*)((byte*)b + 12) = 0;
        *(int*)((byte*)b + 16) = 0;
        *(int*)((byte*)b + 8) = 0;
        *(int*)((byte*)b + 4) = 0;
        // The counters and end pointers have already been zeroed, so the list reads as empty. The
        // nodes themselves are freed as a whole through the block chain at +20, not one by one,
        // and the chain pointer is then zeroed.
        FreePlexChain(*(void**)((byte*)b + 20));
        *(int*)((byte*)b + 20) = 0;
    }

    internal static unsafe void HandleWindowResize(CWnd* b, uint nType, int cx, int cy)
    {
        // Only the default window procedure runs; no hosted content is resized here.
        CallDefaultWindowProc(b);
    }

    internal static unsafe int DeleteFile(sbyte* lpFileName)
    {
        return DeleteFileA(lpFileName);
    }

    internal static unsafe void @delete(void* pointer, void* place, d.__clr_placement_new_t tag)
    {
    }

    internal static unsafe int GetRectWidth(CRect* b)
    {
        // Right (+8) minus left (+0): a left of 10 and a right of 110 give 100.
        return *(int*)((byte*)b + 8) - *(int*)b;
    }

    internal static unsafe void GetClientRectOf(CWnd* b, tagRECT* lpRect)
    {
        GetClientRect(*(HWND__**)((byte*)b + 32), lpRect);
    }

    internal static unsafe int GetRectHeight(CRect* b)
    {
        // Bottom (+12) minus top (+4): a top of 20 and a bottom of 70 give 50.
        return *(int*)((byte*)b + 12) - *(int*)((byte*)b + 4);
    }

    internal static unsafe void DisposeObject(CObject* b)
    {
    }

    internal static unsafe CRect* SetEmptyRect(CRect* b)
    {
        *(int*)b = 0;
        *(int*)((byte*)b + 4) = 0;
        *(int*)((byte*)b + 8) = 0;
        *(int*)((byte*)b + 12) = 0;
        return b;
    }

    internal static unsafe void FreeMemory(void* p)
    {
        @delete(p);
    }

    internal static void ThrowOnFailure(int hr)
    {
        // Only this one HRESULT value becomes an MFC memory exception. Every other value, success
        // codes included, reaches AfxThrowOleException, because nothing returns early.
        if (hr == -2147024882)
        {
            AfxThrowMemoryException();
        }
        AfxThrowOleException(hr);
    }

    internal static unsafe ATL.CNilStringData* InitNilStringData(ATL.CNilStringData* b)
    {
        *(int*)b = 0;
        *(int*)((byte*)b + 12) = 2;
        *(int*)((byte*)b + 4) = 0;
        *(int*)((byte*)b + 8) = 0;
        *(short*)((byte*)b + 16) = 0;
        *(short*)((byte*)b + 18) = 0;
        // Every field is zero except the int at +12, which is set to 2, and the two 16-bit values
        // at +16 and +18 are cleared.
        return b;
    }

    internal static unsafe void RegisterExitHandler()
    {
        // _atexit_m puts DestroyStringManagerAtExit on the module's exit list, so the string
        // manager made by InitializeStringManager is torn down when the module exits.
        _atexit_m((delegate*<void>)&DestroyStringManagerAtExit);
    }

    internal static unsafe void* GetStaticInitializerPointer(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* b)
    {
        return (void*)b;
    }

    internal static void InitializeStringManager()
    {
        CreateStringManager();
    }

    internal static nint ChildHwndSourceHook(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
    {
        // Only message 135 is claimed: handled is set and 140 is returned as the window's answer.
        // For any other message, handled keeps its value and 0 is returned, so HwndSource
        // processes the message normally.
        if (msg != 135)
        {
            return new IntPtr(0L);
        }
        handled = true;
        return new IntPtr(140L);
    }

    internal static unsafe void ScaleAndResizeHost(SLWPFDlgHost* b, int nWidth, int nHeight)
    {
        // Does nothing until the grid handle at +12 has a target.
        if (GetHostGrid((SmartBuffer*)((byte*)b + 12)) != null)
        {
            IsWindowVisible(*(HWND__**)((byte*)WndFromHandle(*(HWND__**)((byte*)b + 16)) + 32));
            IsWindowVisible(*(HWND__**)((byte*)WndFromHandle(*(HWND__**)((byte*)b + 8)) + 32));
            // Reads two capability values (indices 88 and 90) from a screen DC once per call and
            // releases the DC at once; they serve as the horizontal and vertical divisors.
            HDC__* hdc = GetDC(null);
            int deviceCaps = GetDeviceCaps(hdc, 88);
            int deviceCaps2 = GetDeviceCaps(hdc, 90);
            ReleaseDC(null, hdc);
            // Pixels become 96-based units: a width of 300 with a reading of 144 gives 300 / 144 *
            // 96 = 200, and with a reading of 96 it stays 300.
            GetHostGridTarget((SmartBuffer*)((byte*)b + 12)).Width = (double)nWidth / (double)deviceCaps * 96.0;
            GetHostGridTarget((SmartBuffer*)((byte*)b + 12)).Height = (double)nHeight / (double)deviceCaps2 * 96.0;
            // The child window at +8 keeps the full pixel size at position 0,0, and no repaint is
            // requested.
            MoveWindow(*(HWND__**)((byte*)b + 8), 0, 0, nWidth, nHeight, 0);
        }
    }

    /// <summary>
    /// Shows a hosted control in a new SLWPFDlgHostGrid, in an HwndSource child of hWndParent with
    /// ChildHwndSourceHook: the grid goes into the host's slot at +12, the child window to +8 and
    /// the parent to +16. The control's actions (SLAction.Perform raises "Importer", which bubbles
    /// only within its own HwndSource) go to the host, as the page's do.
    /// </summary>
    internal static unsafe HWND__* CreateDlgHostWindow(SLWPFDlgHost* b, HWND__* hWndParent, UIElement control, JaldaVo.SLAction action)
    {
        SLWPFDlgHostGrid grid = new SLWPFDlgHostGrid();
        grid.Children.Add(control);
        // The handler is on the grid, so actions bubbling up from any element under it reach it.
        // Action and ActionParam are read when the event fires, not when the handler is added, so
        // later changes to them are seen.
        grid.AddHandler(JaldaVo.SLAction.ActionEvent, new RoutedEventHandler((sender, e) => WPFButtonClicked(sender, new MyPageEventArgs(action.Action, action.ActionParam))));
        // The slot at +12 gets its handle and its grid before the child window exists.
        SetHostGrid(AllocEmptyHostGridHandle((SmartBuffer*)((byte*)b + 12)), grid);
        // The host keeps only the HwndSource's window handle; the hook delegate and the grid are
        // held by the HwndSource itself.
        HWND__* hWnd = (HWND__*)CreateChildSource(hWndParent, new HwndSourceHook(ChildHwndSourceHook), grid).Handle;
        *(HWND__**)((byte*)b + 8) = hWnd;
        *(HWND__**)((byte*)b + 16) = hWndParent;
        // The handle stored at +8 is the window ScaleAndResizeHost moves, and +16 keeps the parent
        // for later lookups.
        return hWnd;
    }

    /// <summary>
    /// A visible HwndSource child window filling the client area of hWndParent, with the given
    /// hook and root. The host sizes it from then on.
    /// </summary>
    internal static unsafe HwndSource CreateChildSource(HWND__* hWndParent, HwndSourceHook hook, Visual root)
    {
        int* rect = stackalloc int[4];
        // The parent's client rectangle sets the initial size, right minus left and bottom minus
        // top: a 400 by 300 client area gives a 400 by 300 child.
        GetClientRect(hWndParent, (tagRECT*)rect);
        HwndSourceParameters parameters = new HwndSourceParameters("SLWPFDlgHost", rect[2] - rect[0], rect[3] - rect[1]);
        parameters.ParentWindow = (IntPtr)hWndParent;
        // Position 0,0 places the child at the top-left of the parent's client area.
        parameters.SetPosition(0, 0);
        parameters.WindowStyle = 0x50000000; // WS_CHILD | WS_VISIBLE
        HwndSource source = new HwndSource(parameters);
        // The hook is added before RootVisual is set, so it also sees messages caused by attaching
        // the grid.
        source.AddHook(hook);
        source.RootVisual = root;
        return source;
    }

    [SecuritySafeCritical]
    internal static unsafe JaldaVo.SLAction GetAction(NativeHandleHolder* b)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        // Reads the slot in the same way as GetActionValue below.
        return (JaldaVo.SLAction)gcHandle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe JaldaVo.SLAction GetActionValue(NativeHandleHolder* b)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        return (JaldaVo.SLAction)gcHandle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe SLWPFDlgHostGrid GetHostGridTarget(SmartBuffer* b)
    {
        // Reads the slot in the same way as GetHostGrid.
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        return (SLWPFDlgHostGrid)gcHandle.Target;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe SmartBuffer* AllocEmptyHostGridHandle(SmartBuffer* b)
    {
        // Reserves a handle with a null target for SetHostGrid to fill.
        IntPtr handle = (IntPtr)GCHandle.Alloc(null);
        *(void**)b = handle.ToPointer();
        return b;
    }

    internal static unsafe void FreeBstr(_bstr_t* b)
    {
        uint num = *(uint*)b;
        // Zero means no data. The word is reset after release, so a second call does nothing.
        if (num != 0U)
        {
            ReleaseBstrData(num);
            *(uint*)b = 0U;
        }
    }

    internal static unsafe void FreeBstrData(_bstr_t.Data_t* b)
    {
        uint num = *(uint*)b;
        if (num != 0U)
        {
            // The BSTR at +0 and the char array at +4 are freed independently, and each word is
            // zeroed, so repeated calls skip what is already gone.
            SysFreeString(num);
            *(uint*)b = 0U;
        }
        uint num2 = *(uint*)((byte*)b + 4);
        if (num2 != 0U)
        {
            FreeCharArray(num2);
            *(uint*)((byte*)b + 4) = 0U;
        }
    }

    internal static unsafe void FreeComBstr(ATL.CComBSTR* b)
    {
        // Frees the BSTR in the first word and leaves that word unchanged.
        SysFreeString(*(uint*)b);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CreateEditControl(CSLWpfEditCtrl* b, [MarshalAs(UnmanagedType.U1)] bool bMultiLine)
    {
        // The control's own window (+32) must exist and no host window (+132) may exist yet, so
        // repeated calls never make a second host.
        if (*(int*)((byte*)b + 32) != 0 && *(int*)((byte*)b + 132) == 0)
        {
            *(int*)((byte*)b + 132) = (int)CreateEditHostWindow(*(SLWpfEditCtrlHost**)((byte*)b + 128), (CWnd*)b, bMultiLine);
        }
        if (*(int*)((byte*)b + 132) != 0)
        {
            ATL.EditTextBuffer* text = (ATL.EditTextBuffer*)((byte*)b + 136);
            // Text set before the host existed is kept at +136 and pushed to the new host here;
            // empty text is not sent.
            if (!IsTextEmpty(text))
            {
                SetEditHostText(*(SLWpfEditCtrlHost**)((byte*)b + 128), GetTextBuffer(text));
            }
        }
        int num;
        // The result is true exactly when a host window handle is stored, whether it was made now
        // or earlier.
        if (*(int*)((byte*)b + 132) == 0)
        {
            num = 0;
        }
        else
        {
            num = 1;
        }
        return (byte)num != 0;
    }

    internal static unsafe AFX_MSGMAP* GetEditMessageMap(CSLWpfEditCtrl* b)
    {
        return GetEditThisMessageMap();
    }

    internal static unsafe void OnSizingEditControl(CSLWpfEditCtrl* b, uint fwSide, tagRECT* pRect)
    {
        CallDefaultWindowProc((CWnd*)b);
        // The default procedure runs first, then the host gets the proposed rectangle's width and
        // height: left 0 and right 250 give a width of 250.
        ResizeEditHost(*(SLWpfEditCtrlHost**)((byte*)b + 128), *(int*)((byte*)pRect + 8) - *(int*)pRect, *(int*)((byte*)pRect + 12) - *(int*)((byte*)pRect + 4));
    }

    internal static unsafe void ResizeEditControl(CSLWpfEditCtrl* b, uint nType, int cx, int cy)
    {
        CallDefaultWindowProc((CWnd*)b);
        // cx and cy are passed on in pixels, and ResizeEditHost does the scaling.
        ResizeEditHost(*(SLWpfEditCtrlHost**)((byte*)b + 128), cx, cy);
    }

    internal static unsafe void SetEditText(CSLWpfEditCtrl* b, char* strText)
    {
        ATL.SmartRef* text = (ATL.SmartRef*)((byte*)b + 136);
        // The text is stored at +136 first, so a later CreateEditControl can resend it. It is then
        // handed to the host, which ignores it until its +40 flag is set.
        AssignText(text, strText);
        SetEditHostText(*(SLWpfEditCtrlHost**)((byte*)b + 128), GetTextBuffer((ATL.EditTextBuffer*)text));
    }

    internal static unsafe int SetEditTextLength(CSLWpfEditCtrl* b, ATL.SmartRef* strText)
    {
        ATL.SmartRef* text = (ATL.SmartRef*)((byte*)b + 136);
        // The direction is reversed here: the control's text at +136 is copied into the caller's
        // strText. Because the edit's OnTextChanged handler keeps +136 current, this gives back
        // what was typed, and the return value is that text's length.
        AssignText(strText, text);
        return GetTextLength((ATL.EditTextBuffer*)text);
    }

    internal static unsafe CWnd* SetEditFocusAndGetPrevious(CSLWpfEditCtrl* b)
    {
        // The window that had focus is looked up before focus moves to the edit host, and that
        // earlier window is what is returned.
        CWnd* focus = WndFromHandle(GetFocus());
        FocusEditHost(*(SLWpfEditCtrlHost**)((byte*)b + 128));
        return focus;
    }

    internal static unsafe void SelectEditRange(CSLWpfEditCtrl* b, int nStartChar, int nEndChar)
    {
        SelectEditHostRange(*(SLWpfEditCtrlHost**)((byte*)b + 128), nStartChar, nEndChar);
    }

    internal static unsafe void ResizeEditHost(SLWpfEditCtrlHost* b, int cx, int cy)
    {
        // CreateEditHostWindow sets +40 only after the window exists; every edit-host call tests
        // it and does nothing before that.
        if (*(int*)((byte*)b + 40) != 0)
        {
            // Resizes the grid and child window in 96-based units first.
            ScaleAndResizeHost((SLWPFDlgHost*)b, cx, cy);
            HDC__* hdc = GetDC(null);
            int deviceCaps = GetDeviceCaps(hdc, 88);
            int deviceCaps2 = GetDeviceCaps(hdc, 90);
            ReleaseDC(null, hdc);
            // The edit grid is scaled only when the horizontal reading is above 96, for example cx
            // 300 and cy 150 at readings of 144 give 200 and 100. At 96 or below the raw pixels
            // are used, and the vertical reading is never tested.
            if (deviceCaps > 96)
            {
                GetEditControl((EditControlHandle*)((byte*)b + 36)).SetSizeGrid((int)((double)cx / (double)deviceCaps * 96.0), (int)((double)cy / (double)deviceCaps2 * 96.0));
            }
            else
            {
                GetEditControl((EditControlHandle*)((byte*)b + 36)).SetSizeGrid(cx, cy);
            }
        }
    }

    internal static unsafe void SetEditHostText(SLWpfEditCtrlHost* b, char* strText)
    {
        if (*(int*)((byte*)b + 40) != 0)
        {
            // strText must be zero-terminated, because the string is copied up to the first zero
            // char.
            string text = new string(strText);
            GetEditControl((EditControlHandle*)((byte*)b + 36)).SetText(text);
        }
    }

    internal static unsafe void FocusEditHost(SLWpfEditCtrlHost* b)
    {
        if (*(int*)((byte*)b + 40) != 0)
        {
            GetEditControl((EditControlHandle*)((byte*)b + 36)).SetEditFocussed();
        }
    }

    internal static unsafe void SelectEditHostRange(SLWpfEditCtrlHost* b, int nStartChar, int nEndChar)
    {
        if (*(int*)((byte*)b + 40) != 0)
        {
            // There are three cases: (0, -1) selects everything; a start of -1 gives SetSel(0, 0);
            // otherwise SetSel gets the start and a length, so (3, 7) gives SetSel(3, 4). A
            // negative length, as with (5, 2) or (2, -1), does nothing.
            if (nStartChar == 0 && nEndChar == -1)
            {
                GetEditControl((EditControlHandle*)((byte*)b + 36)).SelectAll();
            }
            else if (nStartChar == -1)
            {
                GetEditControl((EditControlHandle*)((byte*)b + 36)).SetSel(0, 0);
            }
            else
            {
                int endChar = nEndChar - nStartChar;
                if (endChar >= 0)
                {
                    GetEditControl((EditControlHandle*)((byte*)b + 36)).SetSel(nStartChar, endChar);
                }
            }
        }
    }

    [SecuritySafeCritical]
    internal static unsafe JaldaVo.SLEditCtrl GetEditControl(EditControlHandle* b)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        // The cast throws if the handle's target is not an SLEditCtrl.
        return (JaldaVo.SLEditCtrl)gcHandle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe JaldaVo.SLEditCtrl GetEditControlValue(EditControlHandle* b)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        return (JaldaVo.SLEditCtrl)gcHandle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe EditControlHandle* SetEditControl(EditControlHandle* b, JaldaVo.SLEditCtrl t)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        // Needs a handle from AllocEditControlHandle already in the slot.
        gcHandle.Target = t;
        return b;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeEditControlHandle(EditControlHandle* b)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        // The slot is zeroed after the free so that zero tests see it as empty.
        gcHandle.Free();
        *(void**)b = null;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe EditControlHandle* AllocEditControlHandle(EditControlHandle* b)
    {
        // Reserves a handle with a null target for SetEditControl to fill.
        IntPtr handle = (IntPtr)GCHandle.Alloc(null);
        *(void**)b = handle.ToPointer();
        return b;
    }

    /// <summary>
    /// Creates the WPF edit control of a CSLWpfEditCtrl (parent): an SLEditCtrl, multi-line when
    /// asked, in a child window of the parent's window; its slot is +36 of the host, and +40 marks
    /// the host set up. Each typed text is kept in the parent's text (+136) before the host is told
    /// of it, so SetEditTextLength hands it back.
    /// </summary>
    internal static unsafe HWND__* CreateEditHostWindow(SLWpfEditCtrlHost* host, CWnd* parent, [MarshalAs(UnmanagedType.U1)] bool bMultiLine)
    {
        JaldaVo.SLEditCtrl edit = new JaldaVo.SLEditCtrl();
        // Multi-line mode is set before the control is placed in a window.
        if (bMultiLine)
        {
            edit.SetEditMultiLine();
        }
        SetEditControl(AllocEditControlHandle((EditControlHandle*)((byte*)host + 36)), edit);
        // The address of the parent's text is captured as a plain pointer, so the parent must stay
        // at this address for as long as the edit can raise events.
        IntPtr text = (IntPtr)((byte*)parent + 136);
        edit.AddHandler(JaldaVo.SLAction.ActionEvent, new RoutedEventHandler((sender, e) =>
        {
            // Only the OnTextChanged action updates the stored text, and ActionParam is pinned
            // just for the copy.
            if (edit.actH.Action == "OnTextChanged")
            {
                fixed (char* chars = edit.actH.ActionParam)
                {
                    AssignText((ATL.SmartRef*)text, chars);
                }
            }
        }));
        // The edit's own action object is handed on, so the grid handler forwards the same actions
        // to the host. The +40 flag is set only after this window exists.
        HWND__* hWnd = CreateDlgHostWindow((SLWPFDlgHost*)host, *(HWND__**)((byte*)parent + 32), edit, edit.actH);
        *(int*)((byte*)host + 40) = 1;
        return hWnd;
    }

    internal static unsafe void ApplyDummyDialogSettings(CExrResDlgDummy* b, sbyte* pszSection, sbyte* pszEntry, [MarshalAs(UnmanagedType.U1)] bool bForceHideWindow)
    {
    }

    internal static unsafe FtpPublishManaged* CreateFtpConnection(FtpPublishManaged* b)
    {
        // Creates the connection here and holds it with a normal GCHandle in the first word; the
        // two words after the handle are zeroed.
        IntPtr handle = (IntPtr)GCHandle.Alloc(new FtpPublishing.SLFtpConnectionSSL());
        *(void**)b = handle.ToPointer();
        *(int*)((byte*)b + 4) = 0;
        *(int*)((byte*)b + 8) = 0;
        return b;
    }

    internal static unsafe void FreeFtpConnection(FtpPublishManaged* b)
    {
        // Frees only the handle: CloseConnection is not called here, and the slot keeps its old
        // value.
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        gcHandle.Free();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CheckFtpConnected(FtpPublishManaged* b)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        // This and the following wrappers all cast the handle's target to SLFtpConnectionSSL.
        return ((FtpPublishing.SLFtpConnectionSSL)gcHandle.Target).IsFtpConnected();
    }

    internal static unsafe void CancelFtpUpload(FtpPublishManaged* b)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        ((FtpPublishing.SLFtpConnectionSSL)gcHandle.Target).UploadCanceled();
    }

    internal static unsafe void SetFtpTimeout(FtpPublishManaged* b, int nTimeout)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        ((FtpPublishing.SLFtpConnectionSSL)gcHandle.Target).SetTimeout(nTimeout);
    }

    /// <summary>
    /// The password becomes a SecureString before it reaches the connection. Each of the
    /// following calls hands the status code and text back into the host's int and string, and
    /// data texts (directory, listing) into sData.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool OpenFtpConnection(FtpPublishManaged* b, sbyte* strHost, sbyte* strUser, sbyte* strPwd, int nPort, [MarshalAs(UnmanagedType.U1)] bool bPassive, int* nStatusCode, RefCounted* sStatusDescription)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        SecureString pwd = new SecureString();
        // The 8-bit password is first copied into a managed string and then, one char at a time,
        // into the SecureString.
        foreach (char c in new string(strPwd))
            pwd.AppendChar(c);
        // The host's current status code is the starting value passed by ref, so if the connection
        // leaves it alone the same value goes back. sDesc starts empty for the same reason.
        int nStatus = *nStatusCode;
        string sDesc = "";
        bool bResult = ((FtpPublishing.SLFtpConnectionSSL)gcHandle.Target).GetFtpConnection(new string(strHost), new string(strUser), pwd, nPort, bPassive, ref nStatus, ref sDesc);
        *nStatusCode = nStatus;
        // Status code and text are written back only after the connection call returns.
        FillHostString(sStatusDescription, sDesc);
        return bResult;
    }

    internal static unsafe void SetFtpCallbackData(FtpPublishManaged* b, void* pCallbackData)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        ((FtpPublishing.SLFtpConnectionSSL)gcHandle.Target).SetCallbackData((long)(nint)pCallbackData);
        ((FtpPublishing.SLFtpConnectionSSL)gcHandle.Target).UploadCallback = new FtpPublishing.UploadCallback(OnFtpUploadProgress);
    }

    /// <summary>
    /// Each block an upload sends: the bytes of the block, those sent so far and the request's
    /// content length go to the host with its callback data.
    /// </summary>
    internal static unsafe void OnFtpUploadProgress(int nBytesSent, long nBytesTotal, long nContentLength, long pData)
    {
        // The long is turned back into the host's pointer, which goes first in the argument list,
        // followed by the three counts unchanged.
        FtpUploadProgress((void*)(nint)pData, nBytesSent, nBytesTotal, nContentLength);
    }

    internal static unsafe void CloseFtpConnection(FtpPublishManaged* b)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        ((FtpPublishing.SLFtpConnectionSSL)gcHandle.Target).CloseConnection();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetFtpCurrentDir(FtpPublishManaged* b, RefCounted* sData, int* nStatusCode, RefCounted* sStatusDescription)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        int nStatus = *nStatusCode;
        string sDesc = "";
        // sResult starts empty, so the host receives an empty data string when the connection
        // leaves it alone; the data is written before the status.
        string sResult = "";
        bool bResult = ((FtpPublishing.SLFtpConnectionSSL)gcHandle.Target).GetCurrentDir(ref sResult, ref nStatus, ref sDesc);
        FillHostString(sData, sResult);
        *nStatusCode = nStatus;
        FillHostString(sStatusDescription, sDesc);
        return bResult;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SetFtpCurrentDir(FtpPublishManaged* b, sbyte* sSubDir, RefCounted* sData, int* nStatusCode, RefCounted* sStatusDescription)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        int nStatus = *nStatusCode;
        string sDesc = "";
        string sResult = "";
        // The subdirectory is converted from 8-bit text; data and status are copied back as in
        // GetFtpCurrentDir.
        bool bResult = ((FtpPublishing.SLFtpConnectionSSL)gcHandle.Target).SetCurrentDir(new string(sSubDir), ref sResult, ref nStatus, ref sDesc);
        FillHostString(sData, sResult);
        *nStatusCode = nStatus;
        FillHostString(sStatusDescription, sDesc);
        return bResult;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UploadFtpFile(FtpPublishManaged* b, sbyte* sLocalName, sbyte* sRemoteName, RefCounted* sData, int* nStatusCode, RefCounted* sStatusDescription)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        int nStatus = *nStatusCode;
        string sDesc = "";
        string sResult = "";
        // Both file names are converted before the call, and any data text from the upload reaches
        // sData.
        bool bResult = ((FtpPublishing.SLFtpConnectionSSL)gcHandle.Target).UploadFile(new string(sLocalName), new string(sRemoteName), ref sResult, ref nStatus, ref sDesc);
        FillHostString(sData, sResult);
        *nStatusCode = nStatus;
        FillHostString(sStatusDescription, sDesc);
        return bResult;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool DeleteFtpFile(FtpPublishManaged* b, sbyte* sFileName, RefCounted* sData, int* nStatusCode, RefCounted* sStatusDescription)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        int nStatus = *nStatusCode;
        string sDesc = "";
        string sResult = "";
        // The connection's result text goes to sData even when the call returns false.
        bool bResult = ((FtpPublishing.SLFtpConnectionSSL)gcHandle.Target).DeleteFile(new string(sFileName), ref sResult, ref nStatus, ref sDesc);
        FillHostString(sData, sResult);
        *nStatusCode = nStatus;
        FillHostString(sStatusDescription, sDesc);
        return bResult;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetFtpFileDate(FtpPublishManaged* b, sbyte* sFileName, ATL.COleDateTime* dtTime, int* nStatusCode, RefCounted* sStatusDescription)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        int nStatus = *nStatusCode;
        string sDesc = "";
        DateTime dtResult = new DateTime();
        // The DateTime is written as an OLE date into the first 8 bytes of the COleDateTime; an
        // untouched default DateTime converts to 0.0.
        bool bResult = ((FtpPublishing.SLFtpConnectionSSL)gcHandle.Target).GetFileDate(new string(sFileName), ref dtResult, ref nStatus, ref sDesc);
        *(double*)dtTime = dtResult.ToOADate();
        *nStatusCode = nStatus;
        FillHostString(sStatusDescription, sDesc);
        return bResult;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetFtpFileSize(FtpPublishManaged* b, sbyte* sFileName, long* lData, int* nStatusCode, RefCounted* sStatusDescription)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        int nStatus = *nStatusCode;
        string sDesc = "";
        // ref *lData lets the connection write the size straight into the host's long.
        bool bResult = ((FtpPublishing.SLFtpConnectionSSL)gcHandle.Target).GetFileSize(new string(sFileName), ref *lData, ref nStatus, ref sDesc);
        *nStatusCode = nStatus;
        FillHostString(sStatusDescription, sDesc);
        return bResult;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ExistsFtpFile(FtpPublishManaged* b, sbyte* sFileName, long* lSize, ATL.COleDateTime* tmModified, int* nStatusCode, RefCounted* sStatusDescription)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        int nStatus = *nStatusCode;
        string sDesc = "";
        DateTime dtResult = new DateTime();
        // The size is written straight into the host's long, and the date is converted to an OLE
        // date afterwards.
        bool bResult = ((FtpPublishing.SLFtpConnectionSSL)gcHandle.Target).ExistsFile(new string(sFileName), ref *lSize, ref dtResult, ref nStatus, ref sDesc);
        *(double*)tmModified = dtResult.ToOADate();
        *nStatusCode = nStatus;
        FillHostString(sStatusDescription, sDesc);
        return bResult;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RenameFtpFile(FtpPublishManaged* b, sbyte* sExistingFileName, sbyte* sNewFileName, int* nStatusCode, RefCounted* sStatusDescription)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        int nStatus = *nStatusCode;
        string sDesc = "";
        bool bResult = ((FtpPublishing.SLFtpConnectionSSL)gcHandle.Target).RenameFile(new string(sExistingFileName), new string(sNewFileName), ref nStatus, ref sDesc);
        *nStatusCode = nStatus;
        FillHostString(sStatusDescription, sDesc);
        return bResult;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CreateFtpDirectory(FtpPublishManaged* b, sbyte* sNewDirName, int* nStatusCode, RefCounted* sStatusDescription, [MarshalAs(UnmanagedType.U1)] bool bPathIsAbsolute)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        int nStatus = *nStatusCode;
        string sDesc = "";
        // bPathIsAbsolute is passed last, after the status arguments.
        bool bResult = ((FtpPublishing.SLFtpConnectionSSL)gcHandle.Target).CreateDirectory(new string(sNewDirName), ref nStatus, ref sDesc, bPathIsAbsolute);
        *nStatusCode = nStatus;
        FillHostString(sStatusDescription, sDesc);
        return bResult;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CreateFtpDirRecursively(FtpPublishManaged* b, sbyte* sNewDirName, int* nStatusCode, RefCounted* sStatusDescription)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        int nStatus = *nStatusCode;
        string sDesc = "";
        // Same status round trip as CreateFtpDirectory, with no absolute-path flag.
        bool bResult = ((FtpPublishing.SLFtpConnectionSSL)gcHandle.Target).CreateDirRecursively(new string(sNewDirName), ref nStatus, ref sDesc);
        *nStatusCode = nStatus;
        FillHostString(sStatusDescription, sDesc);
        return bResult;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ListFtpDirectory(FtpPublishManaged* b, sbyte* sDirName, RefCounted* sData, int* nStatusCode, RefCounted* sStatusDescription)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        int nStatus = *nStatusCode;
        string sDesc = "";
        string sResult = "";
        // The listing text goes to sData, then status code and text.
        bool bResult = ((FtpPublishing.SLFtpConnectionSSL)gcHandle.Target).ListDirectory(new string(sDirName), ref sResult, ref nStatus, ref sDesc);
        FillHostString(sData, sResult);
        *nStatusCode = nStatus;
        FillHostString(sStatusDescription, sDesc);
        return bResult;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetFtpDirectoryList(FtpPublishManaged* b, sbyte* sDirName, RefCounted* sData, int* nStatusCode, RefCounted* sStatusDescription)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        int nStatus = *nStatusCode;
        string sDesc = "";
        string sResult = "";
        // Same pattern as ListFtpDirectory, calling GetDirectoryList instead.
        bool bResult = ((FtpPublishing.SLFtpConnectionSSL)gcHandle.Target).GetDirectoryList(new string(sDirName), ref sResult, ref nStatus, ref sDesc);
        FillHostString(sData, sResult);
        *nStatusCode = nStatus;
        FillHostString(sStatusDescription, sDesc);
        return bResult;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool DeleteFtpDirectory(FtpPublishManaged* b, sbyte* sDirName, int* nStatusCode, RefCounted* sStatusDescription)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        int nStatus = *nStatusCode;
        string sDesc = "";
        // There is no data text here, only the status code and text.
        bool bResult = ((FtpPublishing.SLFtpConnectionSSL)gcHandle.Target).DeleteDirectory(new string(sDirName), ref nStatus, ref sDesc);
        *nStatusCode = nStatus;
        FillHostString(sStatusDescription, sDesc);
        return bResult;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsFtpDirectoryEmpty(FtpPublishManaged* b, sbyte* sDirName, int* nStatusCode, RefCounted* sStatusDescription)
    {
        nint handle = new IntPtr(*(void**)b);
        GCHandle gcHandle = (GCHandle)handle;
        int nStatus = *nStatusCode;
        string sDesc = "";
        // The returned bool is passed straight back, and status code and text are copied as in the
        // other wrappers.
        bool bResult = ((FtpPublishing.SLFtpConnectionSSL)gcHandle.Target).DirectoryIsEmpty(new string(sDirName), ref nStatus, ref sDesc);
        *nStatusCode = nStatus;
        FillHostString(sStatusDescription, sDesc);
        return bResult;
    }

    internal static void SetSpaceQuota(UInt64 lSLQuotaAvailable, UInt64 lSLQuotaUsed)
    {
        // Both values go into statics shared by every caller, and GetSpaceQuota reads them back
        // through the host's pointers.
        s_ulSLSpaceQuota = lSLQuotaAvailable;
        s_ulSLSpaceQuotaUsed = lSLQuotaUsed;
    }

    internal static unsafe void GetSpaceQuota(UInt64* lSLQuotaAvailable, UInt64* lSLQuotaUsed)
    {
        *lSLQuotaAvailable = s_ulSLSpaceQuota;
        *lSLQuotaUsed = s_ulSLSpaceQuotaUsed;
    }

    internal static unsafe int DispatchMessage(tagMSG* lpMsg)
    {
        // Uses the 8-bit DispatchMessageA.
        return DispatchMessageA(lpMsg);
    }

    internal static unsafe void* AllocAligned(uint _Bytes)
    {
        // Adds 35 bytes for the stored pointer and the alignment. If the sum wraps past 32 bits it
        // is not larger than _Bytes, for example 4294967290 + 35 wraps to 29, and bad_alloc is
        // thrown.
        uint size = _Bytes + 35u;
        if (size <= _Bytes)
        {
            ThrowBadAlloc();
        }
        uint block = (uint)@new(size);
        if (block != 0u)
        {
            // (block + 35) with the low 5 bits cleared is a multiple of 32 that is 4 to 35 bytes
            // past block: block 4096 gives 4128, block 4124 gives 4128, leaving exactly 4 bytes.
            // The raw block address is kept in the word just before the returned address.
            void* aligned = (void*)((block + 35u) & 4294967264u);
            *((int*)aligned - 1) = (int)block;
            return aligned;
        }
        // A null result from @new ends here without returning normally.
        _invalid_parameter_noinfo_noreturn();
        return null;
    }

    internal static unsafe void FreeJsonString(Json.DefaultValueAllocator* b, sbyte* value)
    {
        // A null value is skipped; any other value is released with free.
        if (value != null)
        {
            free((void*)value);
        }
    }

    /// <summary>
    /// Keeps bits 9 and up of the word at +8, clears bit 8, puts the type in the low 8 bits and
    /// zeroes the word at +12. The 8-byte value at +0 then gets the zero that fits its type.
    /// </summary>
    internal static unsafe Json.Value* InitJsonValue(Json.Value* b, Json.ValueType type)
    {
        *(int*)((byte*)b + 8) = *(int*)((byte*)b + 8) & -512 | (int)type & 255;
        *(int*)((byte*)b + 12) = 0;
        switch (type)
        {
            case Json.ValueType.intValue:
            case Json.ValueType.uintValue:
                *(int*)b = 0;
                break;
            case Json.ValueType.realValue:
                *(double*)b = 0.0;
                break;
            case Json.ValueType.stringValue:
                *(int*)b = 0;
                break;
            case Json.ValueType.booleanValue:
                *(sbyte*)b = 0;
                break;
            case Json.ValueType.arrayValue:
            case Json.ValueType.objectValue:
                {
                    // Arrays and objects get an 8-byte holder whose head pointer and word at +4
                    // are zeroed before the head node is made.
                    std.TreeHolder* tree = (std.TreeHolder*)@new(8u);
                    bool constructed = false;
                    std.TreeHolder* created;
                    // If CreateTreeHead throws, constructed stays false and the finally block
                    // frees the 8-byte holder. If @new returned null, the value's pointer is
                    // stored as null.
                    try
                    {
                        if (tree != null)
                        {
                            *(int*)tree = 0;
                            *(int*)((byte*)tree + 4) = 0;
                            *(std.TreeNode**)tree = CreateTreeHead((std.TreeAllocator*)tree);
                            created = tree;
                        }
                        else
                        {
                            created = null;
                        }
                        constructed = true;
                    }
                    finally
                    {
                        if (!constructed)
                        {
                            @delete((void*)tree, 8u);
                        }
                    }
                    *(std.TreeHolder**)b = created;
                    break;
                }
        }
        return b;
    }

    internal static unsafe void DestroyTreeNodes(std.TreeBase* b, std.TreeAllocator* _Al, std.TreeNode* _Rootnode)
    {
        // The walk stops at a node whose byte at +13 is non-zero, which CreateTreeHead sets on the
        // head, so the sentinel is never freed. It recurses into the child at +8 and loops along
        // the child at +0.
        while (*((sbyte*)_Rootnode + 13) == 0)
        {
            DestroyTreeNodes(b, _Al, *(std.TreeNode**)((byte*)_Rootnode + 8));
            std.TreeNode* node = _Rootnode;
            _Rootnode = *(std.TreeNode**)_Rootnode;
            FreeTreeNode(_Al, node);
        }
    }

    internal static unsafe std.TreeNode* CreateTreeHead(std.TreeAllocator* _Al)
    {
        // The head links to itself at +0, +4 and +8, and both flag bytes are set to 1; an empty
        // tree is this node alone.
        std.TreeNode* node = AllocateTreeNodes(_Al, 1u);
        *(std.TreeNode**)node = node;
        *(std.TreeNode**)((byte*)node + 4) = node;
        *(std.TreeNode**)((byte*)node + 8) = node;
        *((sbyte*)node + 12) = 1;
        *((sbyte*)node + 13) = 1;
        return node;
    }

    internal static unsafe void FreeTreeNode(std.TreeAllocator* _Al, std.TreeNode* _Ptr)
    {
        // The value at +16 is destroyed before the 40-byte node is freed.
        DestroyTreeNodeValue((std.TreeNodeValue*)((byte*)_Ptr + 16));
        @delete((void*)_Ptr, 40u);
    }

    internal static unsafe std.TreeNode* AllocateTreeNodes(std.TreeAllocator* b, uint _Count)
    {
        // The limit keeps _Count * 40 within 32 bits: 107374182 * 40 = 4294967280.
        if (_Count > 107374182u)
        {
            ThrowBadAlloc();
        }
        uint num = _Count * 40u;
        void* memory;
        // Blocks of 4096 bytes or more go through AllocAligned and smaller ones through @new:
        // count 1 gives 40 bytes through @new, count 103 gives 4120 bytes through AllocAligned,
        // and count 0 gives null.
        if (num >= 4096u)
        {
            memory = AllocAligned(num);
        }
        else if (num != 0u)
        {
            memory = (void*)@new(num);
        }
        else
        {
            memory = null;
        }
        return (std.TreeNode*)memory;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapUserFlagsCommand(SLActionPerformCommandM* b, JaldaVo.SLCommandArgs args)
    {
        bool result = false;
        // Only a boxed int is mapped; for anything else the result stays false and args ends up
        // holding 0.
        if (((object)args.m_EventObject).GetType() == typeof(int))
        {
            int num = 0;
            // Values 1 to 9 give 1 << (n - 1), so 3 gives 4 and 9 gives 256. Values 10 and 11 give
            // 1 and 2 again, and 12 gives 67108864, which is 1 << 26.
            switch ((int)(object)args.m_EventObject)
            {
                case 1:
                    num = 1;
                    break;
                case 2:
                    num = 2;
                    break;
                case 3:
                    num = 4;
                    break;
                case 4:
                    num = 8;
                    break;
                case 5:
                    num = 16;
                    break;
                case 6:
                    num = 32;
                    break;
                case 7:
                    num = 64;
                    break;
                case 8:
                    num = 128;
                    break;
                case 9:
                    num = 256;
                    break;
                case 10:
                    num = 1;
                    break;
                case 11:
                    num = 2;
                    break;
                case 12:
                    num = 67108864;
                    break;
            }
            // Unmapped values leave num at 0, and then TestUserPrivilege is not called.
            if (num != 0)
            {
                result = TestUserPrivilege(num, 0);
            }
        }
        // The boxed 1 or 0 replaces the event object, so the caller can read the answer from args
        // as well.
        args.m_EventObject = result ? 1 : 0;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapFeatureCommand(SLActionPerformCommandM* b, JaldaVo.SLCommandArgs args)
    {
        // Unlike MapUserFlagsCommand, a non-int leaves args unchanged.
        if (((object)args.m_EventObject).GetType() != typeof(int))
        {
            return false;
        }
        bool result = false;
        int flag = (int)(object)args.m_EventObject;
        int feature = 0;
        // Values 0 to 23 are shifted up by one (5 gives 6), 24 gives 27 and 25 gives 30. Any other
        // value leaves feature at 0, so the result is false.
        if (flag >= 0 && flag <= 23)
        {
            feature = flag + 1;
        }
        else if (flag == 24)
        {
            feature = 27;
        }
        else if (flag == 25)
        {
            feature = 30;
        }
        if (feature != 0)
        {
            result = IsFeatureAllowed((SLFeatures.eAllowedFeature)feature);
        }
        args.m_EventObject = result ? 1 : 0;
        return result;
    }

    internal static unsafe void DestroyMapContainer(std.MapContainer* b)
    {
        // The same container pointer is passed as both the list and the node argument.
        DestroyListNodes((std.ListTraits*)b, (std.ListIterator*)b);
    }

    /// <summary>
    /// Zeroes the head pointer and the word at +4, then stores a fresh head node at +0.
    /// </summary>
    internal static unsafe std.MapContainer* InitMapContainer(std.MapContainer* b)
    {
        *(int*)b = 0;
        *(int*)((byte*)b + 4) = 0;
        *(std.ListNode**)b = CreateMapHeadNode((std.ListIterator*)b);
        return b;
    }

    internal static unsafe std.ListIterator* GetMapHeadPointer(std.ListHead* b)
    {
        return (std.ListIterator*)b;
    }

    /// <summary>
    /// Starts the same way as InitMapContainer; _Parg is not read.
    /// </summary>
    internal static unsafe std.ListHead* InitMapWithArgs(std.ListHead* b, std.MapArgs* _Parg)
    {
        *(int*)b = 0;
        *(int*)((byte*)b + 4) = 0;
        *(std.ListNode**)b = CreateMapHeadNode((std.ListIterator*)b);
        return b;
    }

    /// <summary>
    /// Overwrites only the head pointer and leaves the word at +4 as it is.
    /// </summary>
    internal static unsafe void InitMapHead(std.ListHead* b)
    {
        *(std.ListNode**)b = CreateMapHeadNode((std.ListIterator*)b);
    }

    internal static unsafe void SwapMapContents(std.ListHead* b, std.ListHead* _Right)
    {
        // Swaps the head pointers and the words at +4. No node moves, so the cost is the same
        // whatever the sizes.
        std.ListNode* head = *(std.ListNode**)b;
        *(std.ListNode**)b = *(std.ListNode**)_Right;
        *(std.ListNode**)_Right = head;
        uint num2 = *(uint*)((byte*)b + 4);
        *(uint*)((byte*)b + 4) = *(uint*)((byte*)_Right + 4);
        *(uint*)((byte*)_Right + 4) = num2;
    }

    internal static unsafe std.ListNode* CreateMapHeadNode(std.ListIterator* _Al)
    {
        // Each node takes 20 bytes; the head links to itself and has both flag bytes at +12 and
        // +13 set to 1.
        std.ListNode* node = AllocateMapNodes(_Al, 1u);
        *(std.ListNode**)node = node;
        *(std.ListNode**)((byte*)node + 4) = node;
        *(std.ListNode**)((byte*)node + 8) = node;
        *((sbyte*)node + 12) = 1;
        *((sbyte*)node + 13) = 1;
        return node;
    }

    internal static unsafe void FreeMapNodes(std.MapHolder* b)
    {
        // The word at +4 is passed as the list and the word at +0 as the node; nothing happens
        // when +4 is zero.
        uint num = *(uint*)((byte*)b + 4);
        if (num != 0U)
        {
            DestroyListNodes((std.ListTraits*)num, *(std.ListIterator**)b);
        }
    }

    internal static unsafe std.MapIterator* InitMapIteratorNode(std.MapIterator* b, std.ListNode* _Pnode, std.ListTraits* _Plist)
    {
        *(std.ListNode**)b = _Pnode;
        return b;
    }

    internal static unsafe std.ListNode* AllocateMapNodes(std.ListIterator* b, uint _Count)
    {
        // The limit keeps _Count * 20 within 32 bits: 214748364 * 20 = 4294967280.
        if (_Count > 214748364u)
        {
            ThrowBadAlloc();
        }
        uint num = _Count * 20u;
        void* memory;
        // Uses the same thresholds as AllocateTreeNodes: count 205 gives 4100 bytes through
        // AllocAligned, count 1 gives 20 bytes through @new.
        if (num >= 4096u)
        {
            memory = AllocAligned(num);
        }
        else if (num != 0u)
        {
            memory = (void*)@new(num);
        }
        else
        {
            memory = null;
        }
        return (std.ListNode*)memory;
    }
}
