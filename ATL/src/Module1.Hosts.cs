using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Interop;

using Microsoft.Win32;

using StudioLineDB;
using JaldaVo;

internal partial class Module1
{
  /// <summary>
  /// Releases the value at +8 of each node, walking from +4 through each node's first field, then
  /// zeroes +4, +8, +12 and +16. The walk must come before FreePlexBlocks frees the block chain at
  /// +20. That slot is then zeroed, so a second call passes 0.
  /// </summary>
  internal static unsafe void ResetNodeTable(NodeTable *self)
  {
    NodeTable.CNode* node = (NodeTable.CNode*)*(int*)((nint)self + 4);
    if (node != null)
    {
      do
      {
        ReleaseSmartRef((ATL.SmartRef*)((nint)node + 8));
        node = (NodeTable.CNode*)*(int*)node;
      }while (node != null);
    }
    *(int*)((nint)self + 12) = 0;
    *(int*)((nint)self + 16) = 0;
    *(int*)((nint)self + 8) = 0;
    *(int*)((nint)self + 4) = 0;
    FreePlexBlocks(*(int*)((nint)self + 20));
    *(int*)((nint)self + 20) = 0;
  }

  internal static unsafe PrintManaged* AsPrintManaged(PrintManaged* self)
  {
    return self;
  }

  internal static unsafe void ReleasePrintManaged(PrintManaged* self)
  {
  }

  internal static unsafe void RefreshShowWorking(ShowWorkingManaged* self)
  {
    HideShowWorking(self);
  }

  internal static unsafe void PostSLDBCommand(SLDBManaged* self, SLDBManaged.SLDBAction eAction)
  {
    StudioLineDB.SLDBCommandArgs args = new StudioLineDB.SLDBCommandArgs(StudioLineDB.SLRoutedDBEventCommands.None, (object)0);
    // Add and Remove map to their commands. Any other action is still raised, with None.
    if (eAction != SLDBManaged.SLDBAction.Add)
    {
      if (eAction == SLDBManaged.SLDBAction.Remove)
      {
        args.m_eEventCmd = StudioLineDB.SLRoutedDBEventCommands.Remove;
      }
    }
    else
    {
      args.m_eEventCmd = StudioLineDB.SLRoutedDBEventCommands.Add;
    }
    RaiseDBFilesChanged(args);
  }

  internal static unsafe void ReleaseSLDBManaged(SLDBManaged* self)
  {
  }

  internal static unsafe void InitTreeHead(std.TreeHolder* self)
  {
    ConstructTree((std.TreeBase*)self, (std.TreeAllocator*)self);
  }

  internal static unsafe std.TreeIterator* InitTreeIterator(std.TreeIterator* self, std.TreeNode* _Pnode, std.TreeBase* _Plist)
  {
    *(int*)self = (int)_Pnode;
    return self;
  }

  internal static unsafe void InitTreeMap(std.TreeMap* self)
  {
    *(int*)self = (int)CreateTreeSentinel((std.TreeAllocator*)self);
  }

  /// <summary>
  /// Builds the head of an empty tree: its links at +0, +4 and +8 point to itself, and both flags
  /// at +12 and +13 are 1. A nonzero +13 marks the head. EraseTreeNodes stops on it, and
  /// IsKeyBelowBound answers false for it.
  /// </summary>
  internal static unsafe std.TreeNode* CreateTreeSentinel(std.TreeAllocator* _Al)
  {
    std.TreeNode* head = AllocateStringTreeNodes(_Al, 1u);
    *(int*)head = (int)head;
    *(int*)((nint)head + 4) = (int)head;
    *(int*)((nint)head + 8) = (int)head;
    *(sbyte*)((nint)head + 12) = 1;
    *(sbyte*)((nint)head + 13) = 1;
    return head;
  }

  internal static unsafe std.TreeNode* AllocateStringTreeNodes(std.TreeAllocator* self, uint _Count)
  {
    if (_Count > 214748364u)
    {
      ThrowLengthError();
    }
    uint byteCount = _Count * 20u;
    void* memory;
    if (byteCount >= 4096u)
    {
      memory = AllocAligned(byteCount);
    }
    else if (byteCount != 0u)
    {
      memory = @new(byteCount);
    }
    else
    {
      memory = null;
    }
    return (std.TreeNode*)memory;
  }

  /// <summary>
  /// Same clearing as ResetNodeTable, releasing each node's value with ReleaseRefCounted.
  /// </summary>
  internal static unsafe void ClearNodeMap(NodeMap *self)
  {
    NodeMap.CNode* node = (NodeMap.CNode*)*(int*)((nint)self + 4);
    if (node != null)
    {
      do
      {
        ReleaseRefCounted((ATL.RefCounted*)((nint)node + 8));
        node = (NodeMap.CNode*)*(int*)node;
      }while (node != null);
    }
    *(int*)((nint)self + 12) = 0;
    *(int*)((nint)self + 16) = 0;
    *(int*)((nint)self + 8) = 0;
    *(int*)((nint)self + 4) = 0;
    FreePlexBlocks(*(int*)((nint)self + 20));
    *(int*)((nint)self + 20) = 0;
  }

  /// <summary>
  /// True only when _Bound is not the head (+13 is 0) and _Keyval does not compare below the key at
  /// +16 of _Bound. The head always gives false.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsKeyBelowBound(std.TreeMap* self, std.TreeNode* _Bound, ATL.RefCounted* _Keyval)
  {
    int result;
    if (*(sbyte*)((nint)_Bound + 13) == 0 && (byte)(CompareKeys(_Keyval, GetStringData((ATL.StringSourceData*)((nint)_Bound + 16))) < 0 ? 1 : 0) == 0)
    {
      result = 1;
    }
    else
    {
      result = 0;
    }
    return (byte)result != 0;
  }

  /// <summary>
  /// Frees the subtree under _Rootnode. It recurses into the link at +8 and walks the link at +0 in
  /// a loop, so the recursion depth follows only one side. Each node's next link is read before the
  /// node is freed. Passing the head (+13 nonzero) frees nothing.
  /// </summary>
  internal static unsafe void EraseTreeNodes(std.TreeBase* self, std.TreeAllocator* _Al, std.TreeNode* _Rootnode)
  {
    if (*(sbyte*)((nint)_Rootnode + 13) == 0)
    {
      do
      {
        EraseTreeNodes(self, _Al, (std.TreeNode*)*(int*)((nint)_Rootnode + 8));
        std.TreeNode* node = _Rootnode;
        _Rootnode = (std.TreeNode*)*(int*)_Rootnode;
        FreeStringTreeNode(_Al, node);
      }while (*(sbyte*)((nint)_Rootnode + 13) == 0);
    }
  }

  internal static unsafe void ClearLinkList(std.LinkList* self)
  {
    FreeLinkBuffer((std.LinkBuffer*)self);
  }

  internal static unsafe void FreeLinkBuffer(std.LinkBuffer* self)
  {
    uint buffer = (uint)(*(int*)((nint)self + 4));
    if (buffer != 0u)
    {
      delete((void*)buffer, 20u);
    }
  }

  /// <summary>
  /// The string at +16 is released before the 20-byte node is freed; in the other order the release
  /// would read freed memory.
  /// </summary>
  internal static unsafe void FreeStringTreeNode(std.TreeAllocator* _Al, std.TreeNode* _Ptr)
  {
    ReleaseRefCounted((ATL.RefCounted*)((nint)_Ptr + 16));
    delete((void*)_Ptr, 20u);
  }

  internal static unsafe uint GetPrivateProfileString(sbyte* lpAppName, sbyte* lpKeyName, sbyte* lpDefault, sbyte* lpReturnedString, uint nSize, sbyte* lpFileName)
  {
    return GetPrivateProfileStringA(lpAppName, lpKeyName, lpDefault, lpReturnedString, nSize, lpFileName);
  }

  /// <summary>
  /// Subtracts two OLE dates into a span. Values at or below -5.787037037037037e-06 are mirrored
  /// about their day boundary before subtracting, so the fraction counts forward like that of a
  /// positive date. For example, -1.25 has ceiling -1 and becomes -1 - (-0.25) = -0.75. Values
  /// above the threshold, including tiny negative ones, are used as they are.
  /// </summary>
  internal static unsafe ATL.COleDateTimeSpan* SubtractOleDates(ATL.COleDateTime* self, ATL.COleDateTimeSpan* result, ATL.COleDateTime* date)
  {
    double rightValue;
    double leftValue = *(double*)self;
    double difference, rightCeiling, rightDouble, leftCeiling, leftDouble;
    if (leftValue > -5.787037037037037e-06)
    {
      leftDouble = leftValue;
    }
    else
    {
      leftCeiling = System.Math.Ceiling(leftValue);
      leftDouble = leftCeiling - (leftValue - leftCeiling);
    }
    rightValue = *(double*)date;
    if (rightValue > -5.787037037037037e-06)
    {
      rightDouble = rightValue;
    }
    else
    {
      rightCeiling = System.Math.Ceiling(rightValue);
      rightDouble = rightCeiling - (rightValue - rightCeiling);
    }
    // The difference is stored either way. The span's second field starts at 0 and becomes 1 only
    // when the difference lies outside ±3,615,897.
    difference = leftDouble - rightDouble;
    *(double*)result = difference;
    *(int*)((nint)result + 8) = 0;
    if (difference < -3.615897e+06 || difference > 3.615897e+06)
    {
      *(int*)((nint)result + 8) = 1;
    }
    return result;
  }

  /// <summary>
  /// Builds the 12-byte data block of a _bstr_t: the BSTR at +0, 0 at +4 and a count of 1 at +8. If
  /// ConvertToBstr throws, constructed stays false and the finally block deletes the half-built
  /// block; the exception still propagates.
  /// </summary>
  internal static unsafe _bstr_t* BstrFromAnsi(_bstr_t* self, sbyte* s)
  {
    _bstr_t.Data_t* data = (_bstr_t.Data_t*)@new(12u);
    bool constructed = false;
    _bstr_t.Data_t* result;
    try
    {
      if (data != null)
      {
        *(int*)((nint)data + 4) = 0;
        *(int*)((nint)data + 8) = 1;
        *(int*)data = ConvertToBstr(s);
        result = data;
      }
      else
      {
        result = null;
      }
      constructed = true;
    }
    finally
    {
      if (!constructed)
      {
        delete((void*)data, 12u);
      }
    }
    *(int*)self = (int)result;
    // self is written before the check, so a failed @new leaves self holding null, not an old
    // pointer, and then raises the error.
    if (result == null)
    {
      _com_issue_error(-2147024882);
    }
    return self;
  }

  internal static unsafe void ClearVariantValue(_variant_t* self)
  {
    VariantClear((tagVARIANT*)self);
  }

  internal static unsafe void ClearDialogFlag(CSLDialog* self)
  {
    *(sbyte*)((nint)self + 761) = 0;
  }

  internal static unsafe SLExportDescriptors* AsExportDescriptors(SLExportDescriptors* self)
  {
    return self;
  }

  internal static unsafe void ReleaseExportDescriptors(SLExportDescriptors* self)
  {
  }

  /// <summary>
  /// Opens the export-descriptors dialog modally with the host's values: the variables and their
  /// localized names, the number of selected images, the folder (-1 none), its image count and
  /// whether it has subfolders. Hands back OK, the mode, the format and the field separator.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool ShowExportDescriptorsDialog(SLExportDescriptors* self, sbyte* szVariables, sbyte* szLocalizedVariables, int nSelectedImages, int nExportDir, int nExportDirImageCount, [MarshalAs(UnmanagedType.U1)] bool bExportDirHasSubfolders, int* nExportMode, int* nExportTo, sbyte* cFieldSep)
  {
    JaldaVo.ExportDescriptorsSettings settings = new JaldaVo.ExportDescriptorsSettings();
    settings._sVariables = new string(szVariables);
    settings._sLocalizedVariables = new string(szLocalizedVariables);
    settings._nSelectedImages = nSelectedImages;
    settings._nExportDir = nExportDir;
    settings._nExportDirImageCount = nExportDirImageCount;
    settings._bExportDirHasSubfolders = bExportDirHasSubfolders;
    JaldaVo.ExportDescriptors dialog = new JaldaVo.ExportDescriptors(settings);
    // The three outputs are written whether or not the dialog ended with OK; only the return value
    // tells the two apart.
    bool bOK = dialog.ShowDialog() == true;
    *nExportMode = (int)dialog.DlgExportDescriptorSettings._ExportMode;
    *nExportTo = (int)dialog.DlgExportDescriptorSettings._ExportTo;
    *cFieldSep = (sbyte)dialog.DlgExportDescriptorSettings._cFieldSep;
    return bOK;
  }

  internal static unsafe void CloseImgDirsDatabases(ImgDirsDB* self)
  {
    ImgDirsDB* databases = (ImgDirsDB*)((nint)self + 28);
    ImgDirsDB* dirsDatabase = databases;
    DestroyDirsDB((DirsDB*)dirsDatabase);
    DestroyG4WDatabase((G4WDatabase*)databases);
  }

  internal static unsafe void ClearSwapList(std.SwapList* self)
  {
    DestroyListHead(self);
  }

  internal static unsafe std.ListIterator* InitListIterator(std.ListIterator* self, std.ListNode* _Pnode, std.ListBase* _Plist)
  {
    *(int*)self = (int)_Pnode;
    return self;
  }

  /// <summary>
  /// An empty list's head links to itself both ways.
  /// </summary>
  internal static unsafe void InitListHead(std.SwapList* self)
  {
    std.ListNode* head = AllocateListNodes((std.ListAllocator*)self, 1u);
    *(int*)head = (int)head;
    *(int*)((nint)head + 4) = (int)head;
    *(int*)self = (int)head;
  }

  internal static unsafe void DestroyListHead(std.SwapList* self)
  {
    FreeListNode((std.ListAllocator*)self, *(int*)self);
    delete((void*)*(int*)self, 12u);
  }

  /// <summary>
  /// Swaps only the head pointers and the counts at +4; no node is touched.
  /// </summary>
  internal static unsafe void SwapListHeads(std.SwapList* self, std.SwapList* _Right)
  {
    uint count;
    std.ListNode* head = (std.ListNode*)*(int*)self;
    *(int*)self = *(int*)_Right;
    *(int*)_Right = (int)head;
    count = (uint)(*(int*)((nint)self + 4));
    *(int*)((nint)self + 4) = *(int*)((nint)_Right + 4);
    *(int*)((nint)_Right + 4) = (int)count;
  }

  /// <summary>
  /// Same scheme for 12-byte list nodes. The cap 357913941 is the largest count whose byte size,
  /// 4294967292, fits in a uint.
  /// </summary>
  internal static unsafe std.ListNode* AllocateListNodes(std.ListAllocator* self, uint _Count)
  {
    if (_Count > 357913941u)
    {
      ThrowLengthError();
    }
    uint byteCount = _Count * 12u;
    void* memory;
    if (byteCount >= 4096u)
    {
      memory = AllocAligned(byteCount);
    }
    else if (byteCount != 0u)
    {
      memory = @new(byteCount);
    }
    else
    {
      memory = null;
    }
    return (std.ListNode*)memory;
  }

  internal static unsafe void ClearStringList(std.StringList* self)
  {
    FreeStringListBuffer((std.StringListBuffer*)self);
  }

  internal static unsafe void FreeStringListBuffer(std.StringListBuffer* self)
  {
    uint buffer = (uint)(*(int*)((nint)self + 4));
    if (buffer != 0u)
    {
      delete((void*)buffer, 12u);
    }
  }

  internal static unsafe void GdipFreeMemory(void* in_pVoid)
  {
    GdipFree(in_pVoid);
  }
  internal static unsafe void* GdipAllocMemory(uint in_size)
  {
    return GdipAlloc(in_size);
  }

  internal static unsafe void DeleteGraphicsHandle(Gdiplus.Graphics* self)
  {
    GdipDeleteGraphics(*(int*)self);
  }

  internal static unsafe Gdiplus.Status SetTextRenderingHint(Gdiplus.Graphics* self, Gdiplus.TextRenderingHint newMode)
  {
    // A failing status is also stored at +4. Success leaves +4 untouched, so it keeps the last
    // failure.
    Gdiplus.Status status = GdipSetTextRenderingHint(*(int*)self, newMode);
    Gdiplus.Status result;
    if ((int)status != 0)
    {
      *(int*)((nint)self + 4) = (int)status;
      result = status;
    }
    else
    {
      result = Gdiplus.Status.Ok;
    }
    return result;
  }

  internal static unsafe Gdiplus.Status SetInterpolationMode(Gdiplus.Graphics* self, Gdiplus.InterpolationMode interpolationMode)
  {
    Gdiplus.Status status = GdipSetInterpolationMode(*(int*)self, interpolationMode);
    Gdiplus.Status result;
    if ((int)status != 0)
    {
      *(int*)((nint)self + 4) = (int)status;
      result = status;
    }
    else
    {
      result = Gdiplus.Status.Ok;
    }
    return result;
  }

  internal static unsafe Gdiplus.Status SetSmoothingMode(Gdiplus.Graphics* self, Gdiplus.SmoothingMode smoothingMode)
  {
    Gdiplus.Status status = GdipSetSmoothingMode(*(int*)self, smoothingMode);
    Gdiplus.Status result;
    if ((int)status != 0)
    {
      *(int*)((nint)self + 4) = (int)status;
      result = status;
    }
    else
    {
      result = Gdiplus.Status.Ok;
    }
    return result;
  }

  internal static unsafe Gdiplus.Status DrawImageAtPoint(Gdiplus.Graphics* self, Gdiplus.Image* image, int x, int y)
  {
    Gdiplus.Status status;
    Gdiplus.GpImage* nativeImage;
    // A null image passes a null native image to GDI+, and its status is returned.
    if (image != null)
    {
      nativeImage = (Gdiplus.GpImage*)*(int*)((nint)image + 4);
    }
    else
    {
      nativeImage = null;
    }
    status = GdipDrawImageI(*(int*)self, nativeImage, x, y);
    Gdiplus.Status result;
    if ((int)status != 0)
    {
      *(int*)((nint)self + 4) = (int)status;
      result = status;
    }
    else
    {
      result = Gdiplus.Status.Ok;
    }
    return result;
  }

  internal static unsafe int CreateDirectory(sbyte* lpPathName, _SECURITY_ATTRIBUTES* lpSecurityAttributes)
  {
    return CreateDirectoryA(lpPathName, lpSecurityAttributes);
  }

  internal static unsafe void* AllocateBytes(uint nSize)
  {
    return @new(nSize);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsWebViewIdle(SLWebView2Host* self)
  {
    int idle;
    // Idle only when both counters, at +904 and +908, are 0 or below.
    if (*(int*)((nint)self + 904) < 1 && *(int*)((nint)self + 908) < 1)
    {
      idle = 1;
    }
    else
    {
      idle = 0;
    }
    return (byte)idle != 0;
  }

  internal static unsafe void MarkWebViewDirty(SLWebView2Host* self)
  {
    *(sbyte*)((nint)self + 880) = 1;
  }

  /// <summary>
  /// Answers only message 135, with 140, and marks it handled. Every other message returns 0 and
  /// leaves handled as it came in.
  /// </summary>
  internal static nint WebViewWndSourceHook(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
  {
    if (msg != 135)
    {
      return new System.IntPtr(0);
    }
    handled = true;
    return new System.IntPtr(140);
  }

  /// <summary>
  /// Closes the web view of the host: the control (+896) is closed and its handle freed, its child
  /// window (+888) destroyed and zeroed.
  /// </summary>
  internal static unsafe void ClearWebViewState(SLWebView2Host* self)
  {
    // The control is closed before its handle is freed, because freeing zeroes +896 and the
    // control can no longer be reached. Both slots end at 0, so a second call does nothing.
    if (*(int*)((nint)self + 896) != 0)
    {
      GetWebViewCtrl((WebViewHandle*)((nint)self + 896)).CloseWebView();
      FreeWebViewHandle((WebViewHandle*)((nint)self + 896));
    }
    if (*(int*)((nint)self + 888) != 0)
    {
      HwndSource.FromHwnd(new System.IntPtr(*(int*)((nint)self + 888)))?.Dispose();
      *(int*)((nint)self + 888) = 0;
    }
  }

  internal static unsafe CWnd* GetWebViewWindow(SLWebView2Host* self)
  {
    return WndFromHandle(*(HWND__**)((nint)self + 888));
  }

  internal static unsafe void CreateWebViewIntern(SLWebView2Wnd* self)
  {
    CreateWebView2(self);
  }

  /// <summary>
  /// Gives the window's SLWebView2Host (+128), when it has no web view yet (+896 is 0), a new
  /// SLWebView2Ctrl (its language is the one SetWebViewLanguage set): its GCHandle at +896, shown
  /// in a child window of the host's window (+32) with WebViewWndSourceHook, that window at +888.
  /// The control's callbacks go to the host through OnWebView2Callback.
  /// </summary>
  internal static unsafe void CreateWebView2(SLWebView2Wnd* self)
  {
    SLWebView2Host* host = (SLWebView2Host*)*(int*)((nint)self + 128);
    // Does nothing when the host is missing or already has a control, so a repeated call keeps the
    // first control.
    if (host != null && *(int*)((nint)host + 896) == 0)
    {
      JaldaVo.SLWebView2Ctrl webView = new JaldaVo.SLWebView2Ctrl();
      webView.m_pWebView2Callback = new JaldaVo.SLWebView2Ctrl.SLWebView2Callback(OnWebView2Callback);
      // The host pointer travels as the callback data and comes back to OnWebView2Callback.
      webView.m_pCallbackData = (long)(nint)host;
      // The GCHandle keeps the control alive while only native code refers to it.
      // FreeWebViewHandle in ClearWebViewState is what lets it go.
      System.IntPtr handlePtr = (nint)System.Runtime.InteropServices.GCHandle.Alloc(webView);
      *(int*)((nint)host + 896) = (int)handlePtr.ToPointer();
      *(int*)((nint)host + 888) = (int)CreateChildSource(*(HWND__**)((nint)host + 32), new HwndSourceHook(WebViewWndSourceHook), webView).Handle;
    }
  }

  /// <summary>
  /// The web view's callback (navigation completed, DOM loaded, external.InvokeCallback): its
  /// function and parameter go to the host whose pointer is the callback data.
  /// </summary>
  internal static unsafe void OnWebView2Callback(long pCallbackData)
  {
    SLWebView2Host* host = (SLWebView2Host*)(nint)pCallbackData;
    JaldaVo.SLWebView2Ctrl webView = GetWebViewCtrl((WebViewHandle*)((nint)host + 896));
    // The texts are pinned only for the WebViewCallback call; the host must copy them if it keeps
    // them.
    fixed (char* szFunction = webView.m_CallbackData.m_sFunction, szParam = webView.m_CallbackData.m_sParam)
    {
      WebViewCallback(host, szFunction, szParam);
    }
  }

  /// <summary>
  /// Runs the page's script function sFunction with the given text as its one parameter (none when
  /// szParam is null); the script's result is not waited for.
  /// </summary>
  internal static unsafe void ExecuteWebViewScript(SLWebView2Host* self, char* szFunction, char* szParam)
  {
    // +896 is tested first because resolving a zero handle as a GCHandle throws. The other
    // web-view entry points follow the same rule.
    uint handle = (uint)(*(int*)((nint)self + 896));
    if (handle != 0u)
    {
      // A null szParam passes an empty argument list, not one null argument.
      GetWebViewCtrl((WebViewHandle*)((nint)self + 896)).ExecuteScriptFunction(new string(szFunction), szParam == null ? new object[0] : new object[] { new string(szParam) });
    }
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool HasWebView2InitFailed(SLWebView2Host* self, RefCounted* sError)
  {
    bool failed = false;
    uint handle = (uint)(*(int*)((nint)self + 896));
    // sError is filled only when a control exists. Otherwise it is left as it was and the answer
    // is false.
    if (handle != 0u)
    {
      string error = "";
      failed = GetWebViewCtrl((WebViewHandle*)((nint)self + 896)).HasWebView2InitFailed(ref error);
      FillHostString(sError, error);
    }
    return failed;
  }

  internal static unsafe void PrepareCloseWebView(SLWebView2Host* self)
  {
    uint handle = (uint)(*(int*)((nint)self + 896));
    if (handle != 0u)
    {
      GetWebViewCtrl((WebViewHandle*)((nint)self + 896)).PrepareCloseWebView();
    }
  }

  internal static unsafe void ResetWebView(SLWebView2Host* self)
  {
    ClearWebViewState(self);
  }

  /// <summary>
  /// A null szLang keeps the current default. The value is static and shared by every control.
  /// </summary>
  internal static unsafe void SetWebViewLanguage(sbyte* szLang)
  {
    if (szLang != null)
    {
      JaldaVo.SLWebView2Environment._sWebViewDefaultLanguage = new string(szLang);
    }
  }

  internal static unsafe void DoWebViewDataExchange(SLWebView2Host* self, CDataExchange* pDX)
  {
    BaseDataExchange((CSLDialog*)self, pDX);
  }

  internal static unsafe void ResetAndUpdateWebView(SLWebView2Host* self)
  {
    ClearWebViewState(self);
    UpdateDialogWindow((CWnd*)self);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsBrowserReady2(SLWebView2Host* self)
  {
    uint handle;
    bool ready = false;
    handle = (uint)(*(int*)((nint)self + 896));
    if (handle != 0u)
    {
      nint handlePtr = new System.IntPtr(handle);
      System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handlePtr;
      ready = ((JaldaVo.SLWebView2Ctrl)gcHandle.Target).IsBrowserReady();
    }
    return ready;
  }

  internal static unsafe void ResizeWebViewDialog(SLWebView2Host* self, uint nType, int cx, int cy)
  {
    BaseResizeDialog((CSLDialog*)self, nType, cx, cy);
  }

  internal static unsafe void ResizeWebViewControl(SLWebView2Host* self, int nX, int nY, int nWidth, int nHeight)
  {
    // Does nothing until the child window at +888 exists. The window is placed in device pixels;
    // the control gets 96-per-inch units instead.
    if (*(int*)((nint)self + 888) != 0)
    {
      JaldaVo.SLWebView2Ctrl webView;
      HDC__ *screenDC;
      double height, width;
      CWnd* webViewWnd = GetWebViewWindow(self);
      IsWindowVisible(*(int*)((nint)self + 32));
      IsWindowVisible(*(int*)((nint)webViewWnd + 32));
      SetWindowPos(*(int*)((nint)webViewWnd + 32), 0, nX, nY, nWidth, nHeight, 4u);
      screenDC = GetDC(0);
      nint handlePtr;
      int dpiY;
      int dpiX = GetDeviceCaps(screenDC, 88);
      dpiY = GetDeviceCaps(screenDC, 90);
      ReleaseDC(0, screenDC);
      // For example, 1500 pixels wide at 144 dpi gives 1500 / 144 * 96 = 1000.
      width = (double)nWidth / (double)dpiX * 96d;
      height = (double)nHeight / (double)dpiY * 96d;
      handlePtr = new System.IntPtr(*(int*)((nint)self + 896));
      System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handlePtr;
      webView = (JaldaVo.SLWebView2Ctrl)gcHandle.Target;
      ((System.Windows.FrameworkElement)webView).Width = width;
      ((System.Windows.FrameworkElement)webView).Height = height;
      webView.SetGridSize(width, height);
    }
  }

  internal static unsafe void NavigateWebView(SLWebView2Host* self, char* szURL)
  {
    uint handle = (uint)(*(int*)((nint)self + 896));
    // A null URL or a missing control leaves the page unchanged.
    if (handle != 0u && szURL != null)
    {
      string url;
      nint handlePtr = new System.IntPtr(handle);
      System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handlePtr;
      JaldaVo.SLWebView2Ctrl webView = (JaldaVo.SLWebView2Ctrl)gcHandle.Target;
      url = new string(szURL);
      webView.Navigate(url);
    }
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsWebView2Installed()
  {
    bool installed = JaldaVo.WebView2Install.IsWebView2Installed();
    return installed;
  }

  internal static unsafe CRuntimeClass* GetWebViewRuntimeClass()
  {
    CRuntimeClass* runtimeClass = GetDialogRuntimeClass();
    return runtimeClass;
  }

  internal static unsafe AFX_MSGMAP* GetWebViewMessageMap(SLWebView2Wnd* self)
  {
    AFX_MSGMAP* messageMap = GetBaseMessageMap();
    return messageMap;
  }

  internal static unsafe int HandleWebViewWindowMessage(SLWebView2Wnd* self)
  {
    // The web view is created before the modal loop starts, and only when a host is attached at
    // +128.
    if (*(int*)((nint)self + 128) != 0)
    {
      CreateWebViewIntern(self);
    }
    int result = RunModalDialog((CWnd*)self);
    return result;
  }

  internal static unsafe void NavigateWebViewWnd(SLWebView2Wnd* self, char* szURL)
  {
    // CreateWebView2 runs first so the host has a control to navigate. It does nothing when a
    // control already exists or no host is attached.
    CreateWebView2(self);
    if (*(int*)((nint)self + 128) != 0)
    {
      NavigateWebView((SLWebView2Host*)*(int*)((nint)self + 128), szURL);
    }
  }

  [System.Security.SecuritySafeCritical]
  internal static unsafe JaldaVo.SLWebView2Ctrl GetWebViewCtrl(WebViewHandle* self)
  {
    nint handlePtr = new System.IntPtr(*(int*)self);
    System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handlePtr;
    return (JaldaVo.SLWebView2Ctrl)gcHandle.Target;
  }

  [System.Security.SecuritySafeCritical]
  internal static unsafe JaldaVo.SLWebView2Ctrl GetWebViewCtrlCopy(WebViewHandle* self)
  {
    nint handlePtr = new System.IntPtr(*(int*)self);
    System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handlePtr;
    return (JaldaVo.SLWebView2Ctrl)gcHandle.Target;
  }

  [System.Security.SecurityCritical]
  [System.Diagnostics.DebuggerStepThrough]
  internal static unsafe void FreeWebViewHandle(WebViewHandle* self)
  {
    nint handlePtr = new System.IntPtr(*(int*)self);
    System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handlePtr;
    gcHandle.Free();
    *(int*)self = 0;
  }

  /// <summary>
  /// Assigning a variant to itself is skipped, because VariantCopy clears its destination first and
  /// would clear the source it reads. On failure, self is set to type 10 with the HRESULT at +8
  /// before ThrowOnFailure runs, so it never holds a half-copied value.
  /// </summary>
  internal static unsafe ATL.CComVariant* AssignVariant(ATL.CComVariant* self, ATL.CComVariant *varSrc)
  {
    if ((nint)self != (nint)varSrc)
    {
      int hr = VariantCopy((tagVARIANT*)self, (tagVARIANT*)varSrc);
      if (hr < 0)
      {
        *(short*)self = 10;
        *(int*)((nint)self + 8) = hr;
        ThrowOnFailure(hr);
      }
    }
    return self;
  }

  internal static unsafe ATL.CComVariant* AssignVariantString(ATL.CComVariant* self, char* lpszSrc)
  {
    // Nothing is done when the variant is already type 8 and holds this very pointer; clearing it
    // first would free the string about to be copied.
    if (*(ushort*)self != 8 || !(*(int*)((nint)self + 8) == (nint)lpszSrc))
    {
      char* bstr;
      int hr = VariantClear((tagVARIANT*)self);
      if (hr < 0)
      {
        ThrowOnFailure(hr);
      }
      *(short*)self = 8;
      bstr = SysAllocString(lpszSrc);
      *(int*)((nint)self + 8) = (int)bstr;
      // A null lpszSrc gives a type-8 variant with a null BSTR and no error. Only a failed
      // allocation for a non-null source turns the variant into type 10 with the error code and
      // throws.
      if (bstr == null && lpszSrc != null)
      {
        *(short*)self = 10;
        *(int*)((nint)self + 8) = -2147024882;
        ThrowOnFailure(-2147024882);
      }
    }
    return self;
  }

  /// <summary>
  /// The type is set to 0 first, so the VariantClear inside AssignVariantString sees an empty
  /// variant rather than whatever bytes self held.
  /// </summary>
  internal static unsafe ATL.CComVariant* InitVariantString(ATL.CComVariant* self, char* lpszSrc)
  {
    *(short*)self = 0;
    AssignVariantString(self, lpszSrc);
    return self;
  }

  /// <summary>
  /// Valid indexes run from 0 to count - 1, with the count at +8. The element is 4 bytes at data
  /// (+4) + 4 * nIndex, so index 3 is data + 12. Any other index goes to
  /// AfxThrowInvalidArgException.
  /// </summary>
  internal static unsafe ATL.RefCounted* ElementAtIndex(CStringArray* self, int nIndex)
  {
    if (nIndex >= 0 && nIndex < *(int*)((nint)self + 8))
    {
      return (ATL.RefCounted*)(nIndex * 4 + *(int*)((nint)self + 4));
    }
    AfxThrowInvalidArgException();
    return null;
  }

  internal static unsafe int GetStringCount(CStringArray* self)
  {
    return *(int*)((nint)self + 8);
  }

  /// <summary>
  /// Appends at index count and returns that index: an array of 5 elements gets the new one at
  /// index 5.
  /// </summary>
  internal static unsafe int AddStringElement(CStringArray* self, ATL.RefCounted *newElement)
  {
    int index = *(int*)((nint)self + 8);
    SetStringAtGrow(self, index, newElement);
    return index;
  }

  internal static unsafe void ClearComVariant(ATL.CComVariant* self)
  {
    VariantClear((tagVARIANT*)self);
  }

  internal static unsafe CWinApp* AfxGetApp()
  {
    // The application object is read from +4 of the module state.
    return (CWinApp*)*(int*)((nint)AfxGetModuleState() + 4);
  }

  internal static unsafe tagRECT* AsRectStruct(CRect* self)
  {
    return (tagRECT*)self;
  }

  /// <summary>
  /// +8 is set only after attaching, so ResizeFilterPresets ignores sizes until then.
  /// </summary>
  internal static unsafe void AttachFilterPresets(SLWpfFilterPresets* self, CWnd* pWnd)
  {
    AttachPresetsHost((SLWpfFilterPresetsHost*)*(int*)((nint)self + 4), pWnd);
    *(sbyte*)((nint)self + 8) = 1;
  }

  /// <summary>
  /// Creates the filter-preset pane of a SLWpfFilterPresetsHost: a FilterPresets in a child window
  /// of pWnd's window, its slot at +36 of the host; its actions go to the host.
  /// </summary>
  internal static unsafe void AttachPresetsHost(SLWpfFilterPresetsHost* self, CWnd* pWnd)
  {
    JaldaVo.FilterPresets presets = new JaldaVo.FilterPresets();
    // The handle is allocated and given its target before the window is created around the
    // control.
    SetFilterPresets(AllocFilterPresetsHandle((FilterPresetsHandle*)((nint)self + 36)), presets);
    CreateDlgHostWindow((SLWPFDlgHost*)self, *(HWND__**)((nint)pWnd + 32), presets, presets.actH);
  }

  internal static unsafe void ResizeFilterPresets(SLWpfFilterPresets* self, int cx, int cy)
  {
    if (*(byte*)((nint)self + 8) != 0)
    {
      SizeFilterPresetsHost((SLWpfFilterPresetsHost*)*(int*)((nint)self + 4), cx, cy);
    }
  }

  internal static unsafe void ClearPresetList(SLWpfFilterPresets* self)
  {
    if (GetFilterPresets((FilterPresetsHandle*)(*(int*)((nint)self + 4) + 36)) != null)
    {
      GetFilterPresets((FilterPresetsHandle*)(*(int*)((nint)self + 4) + 36)).ClearFilterPresetList();
    }
  }

  internal static unsafe void SetCopyButtonPressed2(SLWpfFilterPresets* self, [MarshalAs(UnmanagedType.U1)] bool bPressed)
  {
    if (GetFilterPresets((FilterPresetsHandle*)(*(int*)((nint)self + 4) + 36)) != null)
    {
      GetFilterPresets((FilterPresetsHandle*)(*(int*)((nint)self + 4) + 36)).SetCopyButtonPressed(bPressed);
    }
  }

  internal static unsafe void SetSaveButtonState2(SLWpfFilterPresets* self, [MarshalAs(UnmanagedType.U1)] bool bEnabled)
  {
    if (GetFilterPresets((FilterPresetsHandle*)(*(int*)((nint)self + 4) + 36)) != null)
    {
      GetFilterPresets((FilterPresetsHandle*)(*(int*)((nint)self + 4) + 36)).SetSaveButtonState(bEnabled);
    }
  }

  internal static unsafe void AddFilterPreset(SLWpfFilterPresets* self, sbyte* szFilterID, sbyte* szPresetName, sbyte* szFilters)
  {
    if (GetFilterPresets((FilterPresetsHandle*)(*(int*)((nint)self + 4) + 36)) != null)
    {
      GetFilterPresets((FilterPresetsHandle*)(*(int*)((nint)self + 4) + 36)).AddFilterPreset(new string(szFilterID), new string(szPresetName), new string(szFilters));
    }
  }

  internal static unsafe void SelectFilterPreset(SLWpfFilterPresets* self, sbyte* szFilterID)
  {
    if (GetFilterPresets((FilterPresetsHandle*)(*(int*)((nint)self + 4) + 36)) != null)
    {
      GetFilterPresets((FilterPresetsHandle*)(*(int*)((nint)self + 4) + 36)).SelectFilterPreset(new string(szFilterID));
    }
  }

  internal static unsafe void SetFilterPresetItemData(SLWpfFilterPresets* self, sbyte* szFilterID, sbyte* szPresetName, sbyte* szFilters)
  {
    if (GetFilterPresets((FilterPresetsHandle*)(*(int*)((nint)self + 4) + 36)) != null)
    {
      GetFilterPresets((FilterPresetsHandle*)(*(int*)((nint)self + 4) + 36)).SetItemData(new string(szFilterID), new string(szPresetName), new string(szFilters));
    }
  }

  internal static unsafe void DeleteFilterPreset(SLWpfFilterPresets* self, sbyte* szFilterID)
  {
    if (GetFilterPresets((FilterPresetsHandle*)(*(int*)((nint)self + 4) + 36)) != null)
    {
      GetFilterPresets((FilterPresetsHandle*)(*(int*)((nint)self + 4) + 36)).DeleteFilterPreset(new string(szFilterID));
    }
  }

  [System.Security.SecuritySafeCritical]
  internal static unsafe JaldaVo.FilterPresets GetFilterPresets(FilterPresetsHandle* self)
  {
    nint handlePtr = new System.IntPtr(*(int*)self);
    System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handlePtr;
    return (JaldaVo.FilterPresets)gcHandle.Target;
  }

  internal static unsafe void SizeFilterPresetsHost(SLWpfFilterPresetsHost* self, int cx, int cy)
  {
    ScaleAndResizeHost((SLWPFDlgHost*)self, cx, cy);
    HDC__* screenDC = GetDC(0);
    int dpiX = GetDeviceCaps(screenDC, 88);
    int dpiY = GetDeviceCaps(screenDC, 90);
    ReleaseDC(0, screenDC);
    // Sizes are scaled only above 96 dpi, and the test uses the horizontal dpi alone. For example,
    // cx 1200 at 120 dpi becomes 1200 / 120 * 96 = 960; the int cast truncates. At 96 or lower, cx
    // and cy pass through unchanged.
    if (dpiX > 96)
    {
      GetFilterPresetsCtrl((FilterPresetsHandle*)((nint)self + 36)).SetSizeGrid((int)((double)cx / (double)dpiX * 96d), (int)((double)cy / (double)dpiY * 96d));
    }
    else
    {
      GetFilterPresetsCtrl((FilterPresetsHandle*)((nint)self + 36)).SetSizeGrid(cx, cy);
    }
  }

  [System.Security.SecuritySafeCritical]
  internal static unsafe JaldaVo.FilterPresets GetFilterPresetsCtrl(FilterPresetsHandle* self)
  {
    nint handlePtr = new System.IntPtr(*(int*)self);
    System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handlePtr;
    return (JaldaVo.FilterPresets)gcHandle.Target;
  }

  [System.Security.SecurityCritical]
  [System.Diagnostics.DebuggerStepThrough]
  internal static unsafe FilterPresetsHandle* SetFilterPresets(FilterPresetsHandle* self, JaldaVo.FilterPresets presets)
  {
    nint handlePtr = new System.IntPtr(*(int*)self);
    System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handlePtr;
    gcHandle.Target = presets;
    return self;
  }

  [System.Security.SecurityCritical]
  [System.Diagnostics.DebuggerStepThrough]
  internal static unsafe void FreeFilterPresetsHandle(FilterPresetsHandle* self)
  {
    nint handlePtr = new System.IntPtr(*(int*)self);
    System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handlePtr;
    gcHandle.Free();
    *(int*)self = 0;
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecuritySafeCritical]
  internal static unsafe FilterPresetsHandle* AllocFilterPresetsHandle(FilterPresetsHandle* self)
  {
    // The handle starts with a null target until SetFilterPresets fills it in. Until then
    // GetFilterPresets returns null, which the forwarders below test for.
    System.IntPtr handlePtr = (nint)System.Runtime.InteropServices.GCHandle.Alloc(null);
    *(int*)self = (int)handlePtr.ToPointer();
    return self;
  }

  /// <summary>
  /// +0 holds a GCHandle to a managed archive and +4 a native one; both start at 0.
  /// </summary>
  internal static unsafe ZipArchiveM* InitZipArchive(ZipArchiveM* self)
  {
    *(int*)self = 0;
    *(int*)((nint)self + 4) = 0;
    return self;
  }

  /// <summary>
  /// Opens the zip file at szFileName: its HMZipFile is kept in a GCHandle at +0.
  /// </summary>
  internal static unsafe ZipArchiveM* OpenZipArchive(ZipArchiveM* self, sbyte* szFileName)
  {
    System.IntPtr handlePtr = (nint)System.Runtime.InteropServices.GCHandle.Alloc(new HMZipArchiveLib.HMZipFile(new string(szFileName)));
    *(int*)self = (int)handlePtr.ToPointer();
    return self;
  }

  internal static unsafe void CloseZipArchive(ZipArchiveM* self)
  {
    CloseZipArchiveCore(self);
  }

  internal static unsafe void CloseZipArchiveCore(ZipArchiveM* self)
  {
    // Freeing and zeroing makes a second close a no-op.
    uint handle = (uint)(*(int*)self);
    if (handle != 0u)
    {
      nint handlePtr = new System.IntPtr(handle);
      ((System.Runtime.InteropServices.GCHandle)handlePtr).Free();
      *(int*)self = 0;
    }
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsZipArchiveEmpty(ZipArchiveM* self)
  {
    // Reads only +0, so an archive known only through +4 counts as empty here.
    return (byte)(*(int*)self == 0 ? 1 : 0) != 0;
  }

  internal static unsafe void ShortenZipEntryNames(ZipArchiveM* self, int nMaxLen)
  {
    uint handle = (uint)(*(int*)self);
    // Only a managed archive is shortened; one held only at +4 is left as it is.
    if (handle != 0u)
    {
      nint handlePtr = new System.IntPtr(handle);
      System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handlePtr;
      ((HMZipArchiveLib.HMZipFile)gcHandle.Target).ShortenEntryNamesTo(nMaxLen);
    }
  }

  internal static unsafe int GetZipEntryCount(ZipArchiveM* self)
  {
    // The managed archive wins when both are set. With neither, the count is 0.
    int count = 0;
    uint nativeArchive;
    uint handle = (uint)(*(int*)self);
    if (handle != 0u)
    {
      nint handlePtr = new System.IntPtr(handle);
      System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handlePtr;
      count = ((HMZipArchiveLib.HMZipFile)gcHandle.Target).GetNoEntries();
    }
    else
    {
      nativeArchive = (uint)(*(int*)((nint)self + 4));
      if (nativeArchive != 0u)
      {
        count = GetNativeZipEntryCount(nativeArchive);
      }
    }
    return count;
  }

  internal static unsafe void ProcessWatermarkImages(MCTransferExportImages *self, tagBITMAPINFOHEADER **ppImage, sbyte *szWatermarkBasePath, sbyte *szWatermarkSetting, SLWatermarkParseVariablesCallbackData *pParseVariablesCallbackData)
  {
  }

  internal static unsafe MCEmailTransfer* AsEmailTransfer(MCEmailTransfer* self)
  {
    // The mail-transfer service client is kept in a GCHandle at +0 for the forwarders below.
    System.IntPtr handlePtr = (nint)System.Runtime.InteropServices.GCHandle.Alloc(new JaldaVo.MCMailTransfer());
    *(int*)self = (int)handlePtr.ToPointer();
    return self;
  }

  /// <summary>
  /// Disposes the client before freeing its handle, then zeroes +0, so a second release does
  /// nothing.
  /// </summary>
  internal static unsafe void ReleaseEmailTransfer(MCEmailTransfer* self)
  {
    uint handle = (uint)(*(int*)self);
    if (handle != 0u)
    {
      nint handlePtr = new System.IntPtr(handle);
      System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handlePtr;
      ((JaldaVo.MCMailTransfer)gcHandle.Target).Dispose();
      gcHandle.Free();
      *(int*)self = 0;
    }
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool GetMailMaxUploadSize(MCEmailTransfer* self, sbyte* szMCUserTok, long* lMax)
  {
    nint handlePtr = new System.IntPtr(*(int*)self);
    System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handlePtr;
    return ((JaldaVo.MCMailTransfer)gcHandle.Target).GetMaxUploadSize(new string(szMCUserTok), ref *lMax);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool StartMailUpload(MCEmailTransfer* self, sbyte* szMCUserTok, sbyte* szName, sbyte* szMailAddress, sbyte* szLanguage, long lFileSize, sbyte* szFileExtensions, RefCounted* sToken)
  {
    nint handlePtr = new System.IntPtr(*(int*)self);
    System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handlePtr;
    string token = "";
    bool bResult = ((JaldaVo.MCMailTransfer)gcHandle.Target).StartUpload(new string(szMCUserTok), new string(szName), new string(szMailAddress), new string(szLanguage), lFileSize, new string(szFileExtensions), ref token);
    // sToken is filled whatever StartUpload returns; it stays "" if the client sets no token.
    FillHostString(sToken, token);
    return bResult;
  }

  /// <summary>
  /// Sends nSize bytes of pBuff as block nIndex of the upload; texts of a failure come back in sError.
  /// </summary>
  internal static unsafe long UploadMailBlock(MCEmailTransfer* self, byte* pBuff, int nSize, sbyte* szToken, long nIndex, RefCounted* sError)
  {
    nint handlePtr = new System.IntPtr(*(int*)self);
    System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handlePtr;
    // pBuff must hold at least nSize bytes, which are copied into a managed array. A negative
    // nSize throws when the array is created.
    byte[] buff = new byte[nSize];
    Marshal.Copy((System.IntPtr)pBuff, buff, 0, nSize);
    string error = "";
    long nResult = ((JaldaVo.MCMailTransfer)gcHandle.Target).Upload(buff, new string(szToken), nIndex, ref error);
    FillHostString(sError, error);
    return nResult;
  }

  internal static unsafe long FinalizeMailUpload(MCEmailTransfer* self, sbyte* szToken, sbyte* szMailTo, sbyte* szMailMsg, sbyte* szMailSubject, sbyte* szMailLanguage, sbyte* szFileName, sbyte* szBackground, sbyte* szExpiry, sbyte* szPwd, int nMaxDownloads, sbyte* szEncryptHash)
  {
    nint handlePtr = new System.IntPtr(*(int*)self);
    System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handlePtr;
    return ((JaldaVo.MCMailTransfer)gcHandle.Target).FinalizeUpload(new string(szToken), new string(szMailTo), new string(szMailMsg), new string(szMailSubject), new string(szMailLanguage), new string(szFileName), new string(szBackground), new string(szExpiry), new string(szPwd), nMaxDownloads, new string(szEncryptHash));
  }

  internal static unsafe int GetMailDownloadStatus(MCEmailTransfer* self, sbyte* szToken)
  {
    nint handlePtr = new System.IntPtr(*(int*)self);
    System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handlePtr;
    return ((JaldaVo.MCMailTransfer)gcHandle.Target).GetDownloadStatus(new string(szToken));
  }

  /// <summary>
  /// Opens the send-by-mail window modally: MCOneSendMailWnd for images (nMode 0, szFiles the image
  /// list), MCSendMailWnd for files (nMode 1, szFiles one path a line). Its result starts from the
  /// host's sender, user and upload quota (KB); the user's texts and options come back into the
  /// host's strings and values, and the answer is the result's bOk.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool ShowSendMailDialog(MCEmailTransfer* self, int nMode, sbyte* szFiles, sbyte* szMailFrom, sbyte* szUserFrom, long lMailQuota,
    RefCounted* sMailTo, RefCounted* sMailToLang, RefCounted* sMailFrom, RefCounted* sMailFromLang, RefCounted* sUserFrom, RefCounted* sMailSubject, RefCounted* sMailMsg,
    RefCounted* sMailBackground, RefCounted* sMailPwd, RefCounted* sMailExpiry, bool* bMailEncryptFiles, int* nMaxDownloads)
  {
    JaldaVo.MCSendMailResult result = new JaldaVo.MCSendMailResult();
    result.eSendMailDlgMode = (JaldaVo.MCSendMailResult.MCSendMailDlgMode)nMode;
    result.sMailFrom = new string(szMailFrom);
    result.sUserFrom = new string(szUserFrom);
    result.lMailQuota = lMailQuota;
    // Only the files mode takes MCSendMailWnd. Every other nMode, including values outside the
    // enum, opens MCOneSendMailWnd with szFiles as the image list.
    if (result.eSendMailDlgMode == JaldaVo.MCSendMailResult.MCSendMailDlgMode.MCSendMailDlgModeFiles)
    {
      result.sMailFilesToSend = new string(szFiles);
      new JaldaVo.MCSendMailWnd(result).ShowDialog();
    }
    else
    {
      result.exportSettings.sExportImageList = new string(szFiles);
      new JaldaVo.MCOneSendMailWnd(result).ShowDialog();
    }
    // The texts and options are copied back whatever the answer, so the host's strings are
    // overwritten even when bOk is false.
    FillHostString(sMailTo, result.sMailTo);
    FillHostString(sMailToLang, result.sMailToLang);
    FillHostString(sMailFrom, result.sMailFrom);
    FillHostString(sMailFromLang, result.sMailFromLang);
    FillHostString(sUserFrom, result.sUserFrom);
    FillHostString(sMailSubject, result.sMailSubject);
    FillHostString(sMailMsg, result.sMailMsg);
    FillHostString(sMailBackground, result.sMailBackground);
    FillHostString(sMailPwd, result.sMailPwd);
    FillHostString(sMailExpiry, result.sMailExpiry);
    *bMailEncryptFiles = result.bMailEncryptFiles;
    *nMaxDownloads = result.nMaxDownloads;
    return result.bOk;
  }

  internal static unsafe int CheckImageUploadsIdle(CSLMessageBoxWithCallbackData* pCallbackData)
  {
    // Busy is the sum of image-creating and uploading threads. Only when none remain and callback
    // data is given are +12 set to 1 and +16 to 0. The sum is returned in every case.
    int busyThreads = s_nThreadsCreatingImages + s_nThreadsUploading;
    if (pCallbackData != null && busyThreads < 1)
    {
      *(sbyte*)((nint)pCallbackData + 12) = 1;
      *(int*)((nint)pCallbackData + 16) = 0;
    }
    return busyThreads;
  }

  internal static unsafe void ClearChainTable(ChainTable* self)
  {
    ChainTable.CNode* node = (ChainTable.CNode*)*(int*)((nint)self + 4);
    if (node != null)
    {
      do
      {
        node = (ChainTable.CNode*)*(int*)node;
      }while (node != null);
    }
    *(int*)((nint)self + 12) = 0;
    *(int*)((nint)self + 16) = 0;
    *(int*)((nint)self + 8) = 0;
    *(int*)((nint)self + 4) = 0;
    FreePlexBlocks(*(int*)((nint)self + 20));
    *(int*)((nint)self + 20) = 0;
  }

  /// <summary>
  /// Same clearing as ClearNodeMap.
  /// </summary>
  internal static unsafe void ClearLinkTable(LinkTable *self)
  {
    LinkTable.CNode* node = (LinkTable.CNode*)*(int*)((nint)self + 4);
    if (node != null)
    {
      do
      {
        ReleaseRefCounted((ATL.RefCounted*)((nint)node + 8));
        node = (LinkTable.CNode*)*(int*)node;
      }while (node != null);
    }
    *(int*)((nint)self + 12) = 0;
    *(int*)((nint)self + 16) = 0;
    *(int*)((nint)self + 8) = 0;
    *(int*)((nint)self + 4) = 0;
    FreePlexBlocks(*(int*)((nint)self + 20));
    *(int*)((nint)self + 20) = 0;
  }

  internal static unsafe NewObjectTree* AsObjectTree(NewObjectTree* self)
  {
    return self;
  }

  internal static unsafe void ReleaseObjectTree(NewObjectTree* self)
  {
  }

  /// <summary>
  /// Same construction as BstrFromAnsi, from a wide string. A null s gives a block with a null BSTR
  /// and no error. Only a failed SysAllocString of a non-null s raises, and the finally block then
  /// deletes the data block.
  /// </summary>
  internal static unsafe _bstr_t* BstrFromWide(_bstr_t* self, char * s)
  {
    _bstr_t.Data_t* data = (_bstr_t.Data_t*)@new(12u);
    bool constructed = false;
    _bstr_t.Data_t* result;
    try
    {
      if (data != null)
      {
        *(int*)((nint)data + 4) = 0;
        *(int*)((nint)data + 8) = 1;
        char * bstr = SysAllocString(s);
        *(int*)data = (int)bstr;
        if (bstr == null && s != null)
        {
          _com_issue_error(-2147024882);
        }
        result = data;
      }
      else
      {
        result = null;
      }
      constructed = true;
    }
    finally
    {
      if (!constructed)
      {
        delete((void*)data, 12u);
      }
    }
    *(int*)self = (int)result;
    if (result == null)
    {
      _com_issue_error(-2147024882);
    }
    return self;
  }

  /// <summary>
  /// Returns null when the handle at +164 is 0, is no longer a window, has no CWnd, or is not a
  /// CDescriptorScrollView. The cast is made only after the kind check passes.
  /// </summary>
  internal static unsafe CDescriptorScrollView* GetSearchReplaceView(SearchReplaceWpf* self)
  {
    CWnd* window;
    CDescriptorScrollView* view = null;
    uint hwnd = (uint)(*(int*)((nint)self + 164));
    if (hwnd != 0u && IsWindow(hwnd) != 0)
    {
      window = WindowFromHandle(*(int*)((nint)self + 164));
      if (window != null)
      {
        CDescriptorScrollView* scrollView;
        if (IsKindOf((CObject*)window, GetDescriptorScrollViewClass()) == 0)
        {
          scrollView = view;
        }
        else
        {
          scrollView = (CDescriptorScrollView*)window;
        }
        view = scrollView;
      }
    }
    return view;
  }

  /// <summary>
  /// With a window handle at +164, the result goes only to a live descriptor view and is dropped
  /// otherwise. With no handle, it goes to g_pIADisplay.
  /// </summary>
  internal static unsafe void SetSearchReplaceResult(SearchReplaceWpf *self, [MarshalAs(UnmanagedType.U1)] bool bOK)
  {
    if (*(int*)((nint)self + 164) != 0)
    {
      if (GetSearchReplaceView(self) != null)
      {
        OnSearchReplaceDone(GetSearchReplaceView(self), bOK, false);
      }
    }
    else
    {
      DisplaySearchReplaceDone(g_pIADisplay, bOK);
    }
  }

  /// <summary>
  /// Opens the search-and-replace dialog for the host (after WPFPageHost.Create: the dialog places
  /// itself by the main view). It is kept in the host's slot (+4) while open (+8); find next,
  /// replace and replace all go to the host with the texts of the dialog, and its closing ends
  /// the search through SetSearchReplaceResult, OK when a replace ran.
  /// </summary>
  internal static unsafe void ShowSearchReplaceDialog(SearchReplaceWpfHost* host, SearchReplaceWpf* self, sbyte* szLocalizedVarName, sbyte* szSearchFor)
  {
    JaldaVo.SearchReplaceDlg dialog = new JaldaVo.SearchReplaceDlg();
    StoreDialogInHandle(AllocateNullHandle((HandleSlot*)((nint)host + 4)), dialog);
    dialog.InitDescriptorFields(new string(szLocalizedVarName), new string(szSearchFor));
    nint hostPtr = (nint)host;
    // bReplaced is captured by the callback and only ever turns true. Once a replace or
    // replace-all has run, a later find-next cannot undo it, and closing reports OK.
    bool bReplaced = false;
    dialog.m_pSearchReplaceCallback = new JaldaVo.SearchReplaceDlg.SearchReplaceCallback((nAction, pData) =>
    {
      bReplaced |= nAction == (int)JaldaVo.SearchReplaceDlg.SearchReplaceAction.eReplace || nAction == (int)JaldaVo.SearchReplaceDlg.SearchReplaceAction.eReplaceAll;
      OnSearchReplaceAction((SearchReplaceWpfHost*)hostPtr, (SearchReplaceWpf*)(nint)pData, nAction, bReplaced);
    });
    // The callback's pData comes back as this value, so OnSearchReplaceAction receives self.
    dialog.m_pCallbackData = (long)(nint)self;
    // +9 is cleared here, so the buttons count as enabled and the next DisableSearchButtons acts.
    dialog.DoShowDialog();
    *(sbyte*)((nint)host + 8) = 1;
    *(sbyte*)((nint)host + 9) = 0;
  }

  /// <summary>
  /// On eCloseDlg, the result is reported before the dialog handle is released, and +8 is cleared
  /// so the button calls stop reaching the dialog. Other actions read the search and replace texts
  /// from the dialog. These are pinned only for the SearchReplaceAction call, so their pointers
  /// must not be kept after it returns.
  /// </summary>
  internal static unsafe void OnSearchReplaceAction(SearchReplaceWpfHost* host, SearchReplaceWpf* self, int nAction, bool bReplaced)
  {
    if (nAction == (int)JaldaVo.SearchReplaceDlg.SearchReplaceAction.eCloseDlg)
    {
      SetSearchReplaceResult(self, bReplaced);
      ReleaseDialogHandle((HandleSlot*)((nint)host + 4));
      *(sbyte*)((nint)host + 8) = 0;
    }
    else
    {
      JaldaVo.SearchReplaceDlg.SearchReplaceCallbackData data = ResolveSearchDialog((HandleSlot*)((nint)host + 4)).m_CallbackData;
      fixed (char* szSearch = data.m_sSearch, szReplace = data.m_sReplace)
      {
        SearchReplaceAction(self, nAction, szSearch, szReplace);
      }
    }
  }

  internal static unsafe void ClearBstrMap(std.BstrMap *self)
  {
    ClearBstrTree((std.BstrTreeBase*)self, (std.BstrAllocator*)self);
  }

  /// <summary>
  /// Zeroing the slot after release makes a second call a no-op.
  /// </summary>
  internal static unsafe void FreeBstrEntry(std.BstrEntry* self)
  {
    uint data;
    _bstr_t* bstr = (_bstr_t*)((nint)self + 8);
    data = (uint)(*(int*)bstr);
    if (data != 0u)
    {
      ReleaseBstrData(data);
      *(int*)bstr = 0;
    }
  }

  /// <summary>
  /// Both words are zeroed before the head is allocated, so the map holds no stale pointer if the
  /// allocation throws.
  /// </summary>
  internal static unsafe std.BstrMap* InitBstrMap(std.BstrMap* self)
  {
    *(int*)self = 0;
    *(int*)((nint)self + 4) = 0;
    *(int*)self = (int)CreateBstrMapHead((std.BstrAllocator*)self);
    return self;
  }

  /// <summary>
  /// Same head layout as CreateTreeSentinel, for the 28-byte nodes.
  /// </summary>
  internal static unsafe std.BstrNode* CreateBstrMapHead(std.BstrAllocator* _Al)
  {
    std.BstrNode* head = AllocateBstrNodes(_Al, 1u);
    *(int*)head = (int)head;
    *(int*)((nint)head + 4) = (int)head;
    *(int*)((nint)head + 8) = (int)head;
    *(sbyte*)((nint)head + 12) = 1;
    *(sbyte*)((nint)head + 13) = 1;
    return head;
  }

  /// <summary>
  /// Same scheme for 28-byte nodes. 153391689 * 28 = 4294967292 is the largest size that fits.
  /// </summary>
  internal static unsafe std.BstrNode* AllocateBstrNodes(std.BstrAllocator* self, uint _Count)
  {
    if (_Count > 153391689u)
    {
      ThrowLengthError();
    }
    uint byteCount = _Count * 28u;
    void* memory;
    if (byteCount >= 4096u)
    {
      memory = AllocAligned(byteCount);
    }
    else if (byteCount != 0u)
    {
      memory = @new(byteCount);
    }
    else
    {
      memory = null;
    }
    return (std.BstrNode*)memory;
  }

  internal static unsafe void EraseBstrTree(std.BstrTreeBase* self, std.BstrAllocator* _Al, std.BstrNode* _Rootnode)
  {
    if (*(sbyte*)((nint)_Rootnode + 13) == 0)
    {
      do
      {
        EraseBstrTree(self, _Al, (std.BstrNode*)*(int*)((nint)_Rootnode + 8));
        std.BstrNode* node = _Rootnode;
        _Rootnode = (std.BstrNode*)*(int*)_Rootnode;
        FreeBstrNode(_Al, node);
      }while (*(sbyte*)((nint)_Rootnode + 13) == 0);
    }
  }

  /// <summary>
  /// The pair's BSTR sits at +24 of the node (pair at +16, BSTR at pair + 8). It is released and
  /// its slot zeroed before the 28-byte node is freed.
  /// </summary>
  internal static unsafe void FreeBstrNode(std.BstrAllocator* _Al, std.BstrNode * _Ptr)
  {
    uint data;
    _bstr_t* bstr;
    std.BstrPair* pair = (std.BstrPair*)((nint)_Ptr + 16);
    bstr = (_bstr_t*)((nint)pair + 8);
    data = (uint)(*(int*)bstr);
    if (data != 0u)
    {
      ReleaseBstrData(data);
      *(int*)bstr = 0;
    }
    delete((void*)_Ptr, 28u);
  }

  internal static unsafe void ClearBstrList(std.BstrList* self)
  {
    FreeBstrListBuffer((std.BstrListBuffer*)self);
  }

  internal static unsafe void FreeBstrListBuffer(std.BstrListBuffer* self)
  {
    uint buffer = (uint)(*(int*)((nint)self + 4));
    if (buffer != 0u)
    {
      delete((void*)buffer, 28u);
    }
  }

  /// <summary>
  /// Acts only while the dialog is open (+8) and its buttons are not already disabled (+9). +9 is
  /// set first, so repeated calls disable once. EnableSearchButtons undoes it under the mirror
  /// condition.
  /// </summary>
  internal static unsafe void DisableSearchButtons(SearchReplaceWpfHost* self)
  {
    if (*(byte*)((nint)self + 8) != 0 && *(byte*)((nint)self + 9) == 0)
    {
      *(sbyte*)((nint)self + 9) = 1;
      ResolveSearchDialog((HandleSlot*)((nint)self + 4)).DisableAllButtons(true);
    }
  }

  internal static unsafe void EnableSearchButtons(SearchReplaceWpfHost* self)
  {
    if (*(byte*)((nint)self + 8) != 0 && *(byte*)((nint)self + 9) != 0)
    {
      *(sbyte*)((nint)self + 9) = 0;
      ResolveSearchDialog((HandleSlot*)((nint)self + 4)).UpdateButtons();
    }
  }

}
