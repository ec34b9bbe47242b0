/*
 * Forwards calls from native host code into the managed WPF page and a few static managed helpers,
 * and frees some native list nodes and blocks. Most methods copy incoming null-terminated native
 * strings into managed strings with new string(...), then set a property or call a method on
 * WPFPageHost.hostedPage.mc. A few send managed strings back through FillHostString, which makes a
 * short-lived ANSI copy for AssignHostString. Shared state is static: WPFPageHost.hostedPage, its
 * initialization flags and Module1.s_bPageModifiedShown. Only some entry points check
 * s_bHostedPageInitialized or Initialized first; the others read hostedPage.mc at once, so the
 * page must exist before they are called.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;

internal partial class Module1
{
    /// <summary>
    /// Frees a chain of nodes. It follows the pointer at offset 0 and stops at the first node whose
    /// byte at offset 13 is nonzero. Before freeing each node, it recurses into the node whose
    /// pointer sits at offset 8. For example, in a chain A -&gt; B -&gt; S where only S has the
    /// byte set, the walk frees A's sub-chain, then A, then B's sub-chain, then B. S is left in
    /// place.
    /// </summary>
    internal static unsafe void DestroyTreeNodes(
      ListTraits* traits,
      ListIterator* _Al,
      ListNode* _Rootnode)
    {
        // A nonzero byte at offset 13 marks the end node. If the starting node already carries it,
        // nothing is freed.
        if (*((sbyte*) _Rootnode + 13) == 0)
        {
            do
            {
                // The sub-chain is freed first, while this node's offset-8 pointer is still
                // readable. The recursion depth grows with the number of offset-8 links.
                Module1.DestroyTreeNodes(traits, _Al, *(ListNode**) ((byte*) _Rootnode + 8));
                ListNode* node = _Rootnode;
                // The next pointer must be read before delete runs, because the node's memory is
                // gone after that call.
                _Rootnode = *(ListNode**) _Rootnode;
                // Each node is released as a 20-byte block, so every node handled here must have
                // been allocated with that size.
                delete((void*) node, 20U);
            }
            while (*((sbyte*) _Rootnode + 13) == 0);
        }
    }

    /// <summary>
    /// Reinterprets the handle as a Block, so it must have the same layout: a pointer at offset 4.
    /// </summary>
    internal static unsafe void ReleaseBuffer(BlockHandle* handle)
    {
        Module1.FreeBlockIfAllocated((Block*) handle);
    }

    /// <summary>
    /// Does the same as ReleaseBuffer for a BlockRef, by sharing FreeBlockIfAllocated.
    /// </summary>
    internal static unsafe void ReleaseRecordBuffer(BlockRef* blockRef)
    {
        Module1.FreeBlockIfAllocated((Block*) blockRef);
    }

    internal static unsafe void FreeBlockIfAllocated(Block* block)
    {
        // The owned allocation is the pointer 4 bytes into the block. A null pointer means nothing
        // was allocated, and the call then does nothing.
        void* first = *(void**) ((byte*) block + 4);
        if (first != null)
        {
            uint access_size = 20;
            // The allocation is released as a 20-byte block, the same size the node walkers use.
            Module1.delete(first, access_size);
        }
    }

    /// <summary>
    /// Runs the same walk as DestroyTreeNodes. It recurses through the offset-8 pointer, advances
    /// through offset 0 and stops at a node whose byte at offset 13 is nonzero.
    /// </summary>
    internal static unsafe void ReleaseNodeChain(
      ListTraits* traits,
      ListIterator* _Al,
      ListNode* _Rootnode)
    {
        if (*((sbyte*) _Rootnode + 13) == 0)
        {
            do
            {
                Module1.ReleaseNodeChain(traits, _Al, *(ListNode**) ((byte*) _Rootnode + 8));
                ListNode* node = _Rootnode;
                _Rootnode = *(ListNode**) _Rootnode;
                delete((void*) node, 20U);
            }
            while (*((sbyte*) _Rootnode + 13) == 0);
        }
    }

    internal static unsafe void delete(void* memory, void* place, i.__clr_placement_new_t tag)
    {
    }

    /// <summary>
    /// Returns the argument unchanged, with no conversion or check.
    /// </summary>
    internal static unsafe CManaged* AsManagedPointer(
      CManaged* managed)
    {
        return managed;
    }

    /// <summary>
    /// Both event strings are copied into unmanaged ANSI buffers, so PerformAction can read them as
    /// char pointers. The last argument is always 0 here.
    /// </summary>
    internal static unsafe void WPFButtonClicked(object sender, MyPageEventArgs args)
    {
        sbyte* action = (sbyte*) (void*) (nint) Marshal.StringToHGlobalAnsi(args.Action);
        sbyte* actionparam = (sbyte*) (void*) (nint) Marshal.StringToHGlobalAnsi(args.ActionParam);
        Module1.PerformAction(action, actionparam, 0);
        // The buffers are freed only after PerformAction returns, because it reads them during the
        // call.
        Marshal.FreeHGlobal((IntPtr) (void*) action);
        Marshal.FreeHGlobal((IntPtr) (void*) actionparam);
    }

    internal static unsafe void FillSearchString(
      RefCounted* strValue)
    {
        // Copies the page's current SearchString into the host string. The temporary ANSI buffer
        // is handled inside FillHostString.
        Module1.FillHostString(strValue, WPFPageHost.hostedPage.mc.SearchString);
    }

    /// <summary>
    /// Hands a text back into the host's string as an ANSI copy.
    /// </summary>
    internal static unsafe void FillHostString(RefCounted* strValue, string sValue)
    {
        // The ANSI copy only lives until FreeHGlobal, so AssignHostString must copy the text into
        // strValue rather than keep pDst.
        sbyte* pDst = (sbyte*) (void*) (nint) Marshal.StringToHGlobalAnsi(sValue);
        Module1.AssignHostString(strValue, pDst);
        Marshal.FreeHGlobal((IntPtr) (void*) pDst);
    }

    internal static void ClearSearchString()
    {
        WPFPageHost.hostedPage.mc.ClearSearchString();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsHostedPageInitialized()
    {
        // Reads only the static flag and never touches hostedPage, so it can be called before the
        // page exists.
        return WPFPageHost.s_bHostedPageInitialized;
    }

    internal static unsafe void ResizeHostedWindow(
      CManaged* host,
      int nWidth,
      int nHeight)
    {
        // A screen device context is opened only to read two capability values, then released at
        // once.
        DeviceContext* DC = GetDC(null);
        int deviceCaps1 = GetDeviceCaps(DC, 88);
        int deviceCaps2 = GetDeviceCaps(DC, 90);
        ReleaseDC(null, DC);
        // When no page is hosted, the sizing is skipped, but UpdateWindow below still runs on the
        // host window.
        if (WPFPageHost.hostedPage != null)
        {
            double num1 = (double) nWidth;
            // The page takes the raw pixel size as given.
            WPFPageHost.hostedPage.Width = num1;
            double num2 = (double) nHeight;
            WPFPageHost.hostedPage.Height = num2;
            // The inner control's size is the pixel size divided by the queried device value,
            // times 96, truncated to an int. For example, width 1000 with a value of 120 gives
            // 800, and height 700 with a value of 144 gives 466.67, stored as 466.
            WPFPageHost.hostedPage.mc.Width = (double) (int) (num1 / (double) deviceCaps1 * 96.0);
            WPFPageHost.hostedPage.mc.Height = (double) (int) (num2 / (double) deviceCaps2 * 96.0);
            // The host's first pointer-sized field is read as its window handle. The window is
            // moved to 0,0 with the new size, and the final 0 asks MoveWindow not to repaint.
            // RefreshGUI and UpdateWindow then bring the display up to date.
            Module1.MoveWindow(*(WindowHandle**) host, 0, 0, nWidth, nHeight, 0);
            WPFPageHost.hostedPage.mc.RefreshGUI();
        }
        Module1.UpdateWindow(*(WindowHandle**) host);
    }

    internal static unsafe void SetAlbumTreeHandle(WindowHandle* hWnd)
    {
        // Stores the native window handle as an IntPtr on the control. No validation happens here.
        WPFPageHost.hostedPage.mc.AlbumTree = (IntPtr) (void*) hWnd;
    }

    internal static unsafe void SetThumbsViewHandle(WindowHandle* hWnd)
    {
        Module1.GetParent(hWnd);
        WPFPageHost.hostedPage.mc.ThumbsView = (IntPtr) (void*) hWnd;
    }

    internal static unsafe void SetMetaViewHandle(WindowHandle* hWnd)
    {
        WPFPageHost.hostedPage.mc.MetaView = (IntPtr) (void*) hWnd;
    }

    internal static unsafe void SetGeoViewDialogHandle(WindowHandle* hWnd)
    {
        WPFPageHost.hostedPage.mc.GeoViewDialogWnd = (IntPtr) (void*) hWnd;
    }

    internal static unsafe void SetTagsViewHandle(WindowHandle* hWnd)
    {
        WPFPageHost.hostedPage.mc.TagsView = (IntPtr) (void*) hWnd;
    }

    internal static unsafe void SetFilterWindowHandles(WindowHandle* hWnd, WindowHandle* hWndRight)
    {
        // Both filter window handles are always set together, even if one of them is null.
        WPFPageHost.hostedPage.mc.FilterWindow = (IntPtr) (void*) hWnd;
        WPFPageHost.hostedPage.mc.FilterWindowRight = (IntPtr) (void*) hWndRight;
    }

    internal static unsafe void SetTimeLineTreeHandleIfUnset(WindowHandle* hWnd)
    {
        // Only the first nonzero handle is kept. While the stored value is nonzero, later calls
        // leave it unchanged. Passing null stores zero, so the slot stays open for the next call.
        if ((IntPtr) WPFPageHost.hostedPage.mc.TimeLineTree == new IntPtr())
        {
            WPFPageHost.hostedPage.mc.TimeLineTree = (IntPtr) (void*) hWnd;
        }
    }

    internal static unsafe void SetFilterViewHandleIfUnset(WindowHandle* hWnd)
    {
        // Uses the same keep-the-first-handle rule as SetTimeLineTreeHandleIfUnset.
        if ((IntPtr) WPFPageHost.hostedPage.mc.FilterView == new IntPtr())
        {
            WPFPageHost.hostedPage.mc.FilterView = (IntPtr) (void*) hWnd;
        }
    }

    internal static unsafe void SetWebViewHandleIfUnset(WindowHandle* hWnd)
    {
        // Uses the same keep-the-first-handle rule, applied to WebView.
        if ((IntPtr) WPFPageHost.hostedPage.mc.WebView == new IntPtr())
        {
            WPFPageHost.hostedPage.mc.WebView = (IntPtr) (void*) hWnd;
        }
    }

    internal static unsafe void SetWebLayoutViewHandleIfUnset(WindowHandle* hWnd)
    {
        // Uses the same keep-the-first-handle rule, applied to WebLayoutView.
        if ((IntPtr) WPFPageHost.hostedPage.mc.WebLayoutView == new IntPtr())
        {
            WPFPageHost.hostedPage.mc.WebLayoutView = (IntPtr) (void*) hWnd;
        }
    }

    internal static unsafe void SetCollagenViewHandleIfUnset(WindowHandle* hWnd)
    {
        // Uses the same keep-the-first-handle rule, applied to CollagenView.
        if ((IntPtr) WPFPageHost.hostedPage.mc.CollagenView == new IntPtr())
        {
            WPFPageHost.hostedPage.mc.CollagenView = (IntPtr) (void*) hWnd;
        }
    }

    internal static unsafe void SetFilteredIAViewHandleIfUnset(WindowHandle* hWnd)
    {
        // Uses the same keep-the-first-handle rule, applied to FilteredIAView.
        if ((IntPtr) WPFPageHost.hostedPage.mc.FilteredIAView == new IntPtr())
        {
            WPFPageHost.hostedPage.mc.FilteredIAView = (IntPtr) (void*) hWnd;
        }
    }

    internal static unsafe void SetObjectTreeViewHandleIfUnset(WindowHandle* hWnd)
    {
        // Uses the same keep-the-first-handle rule, applied to ObjectTreeView.
        if ((IntPtr) WPFPageHost.hostedPage.mc.ObjectTreeView == new IntPtr())
        {
            WPFPageHost.hostedPage.mc.ObjectTreeView = (IntPtr) (void*) hWnd;
        }
    }

    internal static void SetImageRating(int nStars)
    {
        WPFPageHost.hostedPage.mc.ImageRating = nStars;
    }

    internal static void SetThumbSize(int nValue)
    {
        WPFPageHost.hostedPage.mc.CurrentThumbSize = nValue;
    }

    internal static void RequestSelectionCheck()
    {
        WPFPageHost.hostedPage.mc.CheckNewSelection();
    }

    internal static void RequestClearDisplay()
    {
        WPFPageHost.hostedPage.mc.OnClearDisplay();
    }

    internal static void RequestRefreshDisplay()
    {
        WPFPageHost.hostedPage.mc.OnRefreshDisplay();
    }

    internal static void RequestSelectionChanged()
    {
        WPFPageHost.hostedPage.mc.OnSelectionChanged();
    }

    internal static void BeginIndexing()
    {
        WPFPageHost.hostedPage.mc.StartIndexing();
    }

    internal static unsafe void SetConnectionString(sbyte* szDBFilePath, sbyte* szSQLDBName)
    {
        // The connection string is built natively from the two names, then copied into a managed
        // string. The native result is not kept.
        WPFPageHost.hostedPage.mc.ConnectionString = new string(Module1.GetConnectionString(szDBFilePath, szSQLDBName));
    }

    internal static unsafe void SetMdbTablesConnectionString(sbyte* szDBFilePath, sbyte* szSQLDBName)
    {
        // Builds the string the same way as SetConnectionString, but stores it as the MDB tables
        // connection string.
        WPFPageHost.hostedPage.mc.ConnectionMDBTablesString = new string(Module1.GetConnectionString(szDBFilePath, szSQLDBName));
    }

    internal static unsafe void SetImgVarsConnectionString(sbyte* szDBFilePath, sbyte* szSQLDBName)
    {
        // Sets the image-variables database path first, then builds the connection string from the
        // same path.
        Module1.SetImgVarsDbPath(szDBFilePath);
        WPFPageHost.hostedPage.mc.ImgVarsConnectionString = new string(Module1.GetConnectionString(szDBFilePath, szSQLDBName));
    }

    internal static void SetImgVarsAutoIncrement([MarshalAs(UnmanagedType.U1)] bool bIsAutoIncrement)
    {
        WPFPageHost.hostedPage.mc.ImgVarsAutoIncrement = bIsAutoIncrement;
    }

    internal static unsafe void SetDataPath(sbyte* Directory)
    {
        WPFPageHost.hostedPage.mc.DataPath = new string(Directory);
    }

    internal static unsafe void SetProductInfo(sbyte* Product, sbyte* Version)
    {
        WPFPageHost.hostedPage.mc.SetProduct(new string(Product), new string(Version));
    }

    internal static unsafe void SetDemoKeys(
      sbyte* Keys,
      int nDemoYear,
      int nDemoMonth,
      int nDemoDay)
    {
        // The date parts are passed on as three separate ints, without checking or combining them.
        WPFPageHost.hostedPage.mc.SetKeys(new string(Keys), nDemoYear, nDemoMonth, nDemoDay);
    }

    internal static void NotifyStudioLineClosing()
    {
        // Returns quietly when the page was never initialized, so the host can send this at
        // shutdown in every case.
        if (!WPFPageHost.s_bHostedPageInitialized)
            return;
        WPFPageHost.hostedPage.mc.StudioLineClosing();
    }

    internal static unsafe void SetImgVarsDbPath(sbyte* DataBase)
    {
        WPFPageHost.hostedPage.mc.ImgVarsDBPath = new string(DataBase);
    }

    internal static unsafe void SetInstalledFontNames(sbyte* szFonts)
    {
        WPFPageHost.hostedPage.mc.InstalledFontNames = new string(szFonts);
    }

    internal static unsafe void SetMostRecentDirs(char* DirsXML)
    {
        // Takes a UTF-16 char pointer, unlike the sbyte entry points nearby. new string(char*)
        // reads up to the first null character.
        WPFPageHost.hostedPage.mc.MostRecentDirs = new string(DirsXML);
    }

    internal static unsafe void SetMostRecentPages(sbyte* PagesXML)
    {
        // The narrow-character counterpart of SetMostRecentDirs. It reads bytes up to the first
        // null byte.
        WPFPageHost.hostedPage.mc.MostRecentPages = new string(PagesXML);
    }

    internal static void RequestIndexRebuild()
    {
        WPFPageHost.hostedPage.mc.RebuildIndex();
    }

    internal static unsafe void SetCurrentPageInfo(
      sbyte* strPage,
      [MarshalAs(UnmanagedType.U1)] bool bHasLocalLayout,
      [MarshalAs(UnmanagedType.U1)] bool bShowLayoutTemplate)
    {
        // The page name and both layout flags are passed on together in one call.
        WPFPageHost.hostedPage.mc.UI_SetCurrentPageInfo(new string(strPage), bHasLocalLayout, bShowLayoutTemplate);
    }

    internal static void ApplyPageAlignment(int nAlignH, int nAlignV)
    {
        WPFPageHost.hostedPage.mc.SetPageAlignment(nAlignH, nAlignV);
    }

    internal static void SetPageRolloverMode([MarshalAs(UnmanagedType.U1)] bool bIsRollover)
    {
        WPFPageHost.hostedPage.mc.PageRolloverMode = bIsRollover;
    }

    internal static void ClearMouseInMenu(int nCommand)
    {
        WPFPageHost.hostedPage.mc.bMouseInMenu = false;
    }

    internal static void MarkMenuClosed(int nCommand)
    {
        WPFPageHost.hostedPage.mc.MenuClosed = true;
    }

    internal static void HideFilterView()
    {
        WPFPageHost.hostedPage.mc.FilterViewVisible = false;
    }

    internal static void ShowGeoExplorer()
    {
        WPFPageHost.hostedPage.mc.OpenGeoExplorer();
    }

    internal static void ApplyDetailViewMode(int nMode, int nScreenLayout)
    {
        WPFPageHost.hostedPage.mc.UpdateDetailViewMode(nMode, nScreenLayout);
    }

    internal static unsafe void ApplyKeywordPane(sbyte* szBaseDir, [MarshalAs(UnmanagedType.U1)] bool bOperatorAND)
    {
        WPFPageHost.hostedPage.mc.UpdateKeywordPane(new string(szBaseDir), bOperatorAND);
    }

    internal static unsafe void ApplyKeywordListTitle(char* szTitle)
    {
        WPFPageHost.hostedPage.mc.UpdateKeywordListTitle(new string(szTitle));
    }

    internal static unsafe void ApplyKeywordFilter(char* szSearchText)
    {
        WPFPageHost.hostedPage.mc.UpdateKeywordFilter(new string(szSearchText));
    }

    internal static void SetDragDropEffect(uint Effect)
    {
        // Translates a numeric drop effect into the WPF DragDropEffects value on the last
        // drag-and-drop arguments. Only the exact values in the cases are recognized.
        switch (Effect)
        {
            case 0:
                WPFPageHost.hostedPage.mc.lastDnDArgs.Effects = System.Windows.DragDropEffects.None;
                break;
            case 1:
                WPFPageHost.hostedPage.mc.lastDnDArgs.Effects = System.Windows.DragDropEffects.Copy;
                break;
            case 2:
                WPFPageHost.hostedPage.mc.lastDnDArgs.Effects = System.Windows.DragDropEffects.Move;
                break;
            case 4:
                WPFPageHost.hostedPage.mc.lastDnDArgs.Effects = System.Windows.DragDropEffects.Link;
                break;
            // 2147483648U is the single high bit, 0x80000000, which is mapped to Scroll.
            case 2147483648U:
                WPFPageHost.hostedPage.mc.lastDnDArgs.Effects = System.Windows.DragDropEffects.Scroll;
                break;
            // Any value not listed, including combined values such as 3, becomes All.
            default:
                WPFPageHost.hostedPage.mc.lastDnDArgs.Effects = System.Windows.DragDropEffects.All;
                break;
        }
    }

    internal static unsafe void SetElementToolTipText(sbyte* Element, sbyte* Tip)
    {
        WPFPageHost.hostedPage.mc.SetElementToolTip(new string(Element), new string(Tip));
    }

    internal static unsafe void SetElementEnabled(sbyte* Element, [MarshalAs(UnmanagedType.U1)] bool bEnable)
    {
        WPFPageHost.hostedPage.mc.EnableElement(new string(Element), bEnable);
    }

    internal static void SetImageArchiveFlatMode(int Mode)
    {
        // Any nonzero Mode, for example 2 or -1, sets the flag to true. Only 0 gives false.
        WPFPageHost.hostedPage.mc.ImageArciveFlatMode = (Mode != 0 ? 1 : 0) != 0;
    }

    internal static void ShowWelcomeDemoDialog()
    {
        WPFPageHost.hostedPage.mc.OpenWelcomeDemoDialog();
    }

    internal static void HideWelcomeDialog()
    {
        WPFPageHost.hostedPage.mc.CloseWelcomeDialog();
    }

    internal static void ShowAboutDialog()
    {
        WPFPageHost.hostedPage.mc.OpenAboutDialog();
    }

    internal static unsafe void SetDescriptorsDialogName(char* strFolderName)
    {
        WPFPageHost.hostedPage.mc.DescriptorsDlgName(new string(strFolderName));
    }

    internal static unsafe void SetProfileWebAddress(
      sbyte* szURL,
      [MarshalAs(UnmanagedType.U1)] bool bOpenLocal,
      [MarshalAs(UnmanagedType.U1)] bool bOpenWWW)
    {
        // The address and both browse flags are stored one after another, with no check that they
        // fit together.
        WPFPageHost.hostedPage.mc.ProfileWebAddress = new string(szURL);
        WPFPageHost.hostedPage.mc.ProfileBrowseLocal = bOpenLocal;
        WPFPageHost.hostedPage.mc.ProfileBrowseWWW = bOpenWWW;
    }

    internal static void SelectMetaTab()
    {
        WPFPageHost.hostedPage.mc.SelectMetaTab();
    }

    internal static void SelectKeywordsTab()
    {
        WPFPageHost.hostedPage.mc.SelectKeywordsTab();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsEnhanceTabActive()
    {
        return WPFPageHost.hostedPage.mc.IsEnhanceTabSelected();
    }

    internal static void SelectEnhanceTab()
    {
        // Always passes true to SelectEnhanceTab.
        WPFPageHost.hostedPage.mc.SelectEnhanceTab(true);
    }

    internal static int QueryToolbarHeight(
      [MarshalAs(UnmanagedType.U1)] bool bIncludeBottomBar)
    {
        // The flag decides whether the bottom bar's height is counted in the returned value.
        return WPFPageHost.hostedPage.mc.GetToolbarHeight(bIncludeBottomBar);
    }

    internal static unsafe void SetHostUiCulture(sbyte* strCulture)
    {
        WPFPageHost.hostedPage.mc.SetUICulture(new string(strCulture));
    }

    internal static void UpdatePageModifiedIcon([MarshalAs(UnmanagedType.U1)] bool bModified)
    {
        // The last value sent is cached in s_bPageModifiedShown, so the icon is only updated when
        // the state actually changes.
        if (Module1.s_bPageModifiedShown == bModified)
            return;
        WPFPageHost.hostedPage.mc.SetPageModifiedIcon(bModified);
        Module1.s_bPageModifiedShown = bModified;
    }

    internal static unsafe void SetRedoToolTip(sbyte* Tip)
    {
        WPFPageHost.hostedPage.mc.SetRedoTip(new string(Tip));
    }

    internal static unsafe void SetUndoToolTip(sbyte* Tip)
    {
        WPFPageHost.hostedPage.mc.SetUndoTip(new string(Tip));
    }

    internal static unsafe void UpdateTextEditorToolbarXml(
      sbyte* xml,
      [MarshalAs(UnmanagedType.U1)] bool bIsFontPropertyCopyMode)
    {
        WPFPageHost.hostedPage.mc.UpdateTextEditorToolbar(new string(xml), bIsFontPropertyCopyMode);
    }

    internal static void SetTextEditorCopyMode([MarshalAs(UnmanagedType.U1)] bool bON)
    {
        WPFPageHost.hostedPage.mc.TextEditorCopyMode = bON;
    }

    internal static unsafe void ApplySortCriteria(sbyte* str)
    {
        WPFPageHost.hostedPage.mc.SortCriteriaString(new string(str));
    }

    internal static void SetStudioLineRoom(int nUIRoomValue)
    {
        // The int is cast straight to StudioLineRoom. No range check happens here.
        WPFPageHost.hostedPage.mc.Room = (JaldaVo.StudioLineRoom) nUIRoomValue;
    }

    internal static unsafe void UpdateProcessorUsage(int nPercent, sbyte* szToolTip)
    {
        if (!WPFPageHost.s_bHostedPageInitialized)
            return;
        // A negative percent, such as -1, leaves ProcessorUsage unchanged. This lets a caller
        // update only the tooltip.
        if (nPercent >= 0)
            WPFPageHost.hostedPage.mc.ProcessorUsage = nPercent;
        // A null tooltip leaves the current tooltip in place, so a caller can update only the
        // percent.
        if (szToolTip == null)
            return;
        WPFPageHost.hostedPage.mc.ProcessorUsageTooltip = new string(szToolTip);
    }

    internal static unsafe void SetProcessorUsageTooltip(sbyte* szToolTip)
    {
        // Returns without change when the page is not initialized or the tooltip is null.
        if (!WPFPageHost.s_bHostedPageInitialized || szToolTip == null)
            return;
        WPFPageHost.hostedPage.mc.ProcessorUsageTooltip = new string(szToolTip);
    }

    internal static void NotifyVariablesModified()
    {
        // Guarded the same way as NotifyStudioLineClosing, so it does nothing before
        // initialization.
        if (!WPFPageHost.s_bHostedPageInitialized)
            return;
        WPFPageHost.hostedPage.mc.VariablesModified();
    }

    internal static void SetInIAFilterMode([MarshalAs(UnmanagedType.U1)] bool isIAFilter)
    {
        WPFPageHost.hostedPage.mc.InIAFilterMode = isIAFilter;
    }

    internal static void SelectTimeLineTab()
    {
        WPFPageHost.hostedPage.mc.SelectTimeLineTab();
    }

    internal static void SelectOrgTab()
    {
        WPFPageHost.hostedPage.mc.SelectOrgTab();
    }

    internal static unsafe void OpenNativeFile(RefCounted* Fname)
    {
        // Passes the host string pointer straight on to OpenFileInHost.
        Module1.OpenFileInHost(Fname);
    }

    internal static void ApplyTimeLineViewMode(int Mode)
    {
        WPFPageHost.hostedPage.mc.UpdateTimeLineViewMode(Mode);
    }

    internal static void IgnoreImageNotification(int nImageID)
    {
    }

    internal static void ShowGalleryView()
    {
        WPFPageHost.hostedPage.mc.ViewGalleryMode();
    }

    internal static void ShowBottomBarIASettings(int nInitialDirID)
    {
        // Goes through the page's bottom bar object instead of calling the control directly.
        WPFPageHost.hostedPage.mc.BottomBarVar.ShowIASettings(nInitialDirID);
    }

    internal static unsafe void ApplyFolderInfo(int nDirID, sbyte* szAlbumName)
    {
        WPFPageHost.hostedPage.mc.SetFolderInfo(nDirID, new string(szAlbumName));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool QueryIndexerRunning()
    {
        return WPFPageHost.hostedPage.mc.IsIndexerRunning();
    }

    internal static void RefreshAllClients()
    {
        // Refreshes the clients first, then the GUI.
        WPFPageHost.hostedPage.mc.RefreshClients();
        WPFPageHost.hostedPage.mc.RefreshGUI();
    }

    internal static void ApplyCommandsDisabled([MarshalAs(UnmanagedType.U1)] bool bEnable)
    {
        // The incoming flag is stored in CommandsDisabled as it is.
        WPFPageHost.hostedPage.mc.CommandsDisabled = bEnable;
    }

    internal static void SetRoomSwitchDisabled([MarshalAs(UnmanagedType.U1)] bool bDisable)
    {
        WPFPageHost.hostedPage.mc.RoomSwitchDisabled = bDisable;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsRightBarShown()
    {
        return WPFPageHost.hostedPage.mc.IsRightBarVisible();
    }

    internal static unsafe void SetFilterParams(
      int nImageID,
      sbyte* szFileName,
      sbyte* RAWParam,
      sbyte* szFilter)
    {
        WPFPageHost.hostedPage.mc.SetFilterParam(nImageID, new string(szFileName), new string(RAWParam), new string(szFilter));
    }

    internal static unsafe void SetImageNameAndSize(
      int nImageID,
      sbyte* strName,
      int nSizeX,
      int nSizeY)
    {
        WPFPageHost.hostedPage.mc.SetNameAndSize(nImageID, new string(strName), nSizeX, nSizeY);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsCropDialogOpen()
    {
        return WPFPageHost.hostedPage.mc.IsCropDialogVisible();
    }

    internal static void ShowCropDialogView()
    {
        WPFPageHost.hostedPage.mc.ShowCropDialog();
    }

    internal static void HideCropDialogView()
    {
        WPFPageHost.hostedPage.mc.HideCropDialog();
    }

    internal static void SetHintVisible([MarshalAs(UnmanagedType.U1)] bool bShow)
    {
        WPFPageHost.hostedPage.mc.ShowHint(bShow);
    }

    internal static unsafe void ShowHintInfo(
      sbyte* Header,
      sbyte* szText,
      [MarshalAs(UnmanagedType.U1)] bool ShowGetNeverShowAgain,
      sbyte* Help,
      int GoBtn,
      sbyte* GoBtnText)
    {
        WPFPageHost.hostedPage.mc.HintInfoText(new string(Header), new string(szText), ShowGetNeverShowAgain, new string(Help), GoBtn, new string(GoBtnText));
    }

    internal static void TurnOnHintHighlight()
    {
        WPFPageHost.hostedPage.mc.HintHiliteOn();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsHintHighlighted()
    {
        return WPFPageHost.hostedPage.mc.IsHintHilite();
    }

    internal static void FocusAutoComplete()
    {
        WPFPageHost.hostedPage.mc.SetFocusToAutoComplete();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsVariablesListVisible()
    {
        return WPFPageHost.hostedPage.mc.IsVariablesListThere();
    }

    internal static void HideVariablesList()
    {
        WPFPageHost.hostedPage.mc.HideVariables();
    }

    internal static unsafe void SetBottomBarDirName(sbyte* str)
    {
        WPFPageHost.hostedPage.mc.BottomBarVar.CurrentDirName = new string(str);
    }

    internal static void OpenImageViewerFor(int nImageID, int nCallerID)
    {
        WPFPageHost.hostedPage.mc.OpenImageViewer(nImageID, nCallerID);
    }

    internal static unsafe void SetPreviewOriginalPicture(IStream* stream)
    {
        // A non-null stream is wrapped as a managed object through its IUnknown. A null stream
        // puts the preview into its not-found state instead.
        if ((void*) stream != null)
        {
            object objectForIunknown = Marshal.GetObjectForIUnknown((IntPtr) (void*) stream);
            WPFPageHost.hostedPage.mc.SetPreviewOrigPic(objectForIunknown);
        }
        else
            WPFPageHost.hostedPage.mc.SetPreviewOrigPicNotFound();
    }

    internal static unsafe void SetPreviewFilteredPicture(IStream* stream)
    {
        // Unlike the original-picture path, a null stream here is ignored and no not-found state
        // is set.
        if ((void*) stream == null)
            return;
        object objectForIunknown = Marshal.GetObjectForIUnknown((IntPtr) (void*) stream);
        WPFPageHost.hostedPage.mc.SetPreviewFilteredPic(objectForIunknown);
    }

    internal static void SetPreviewFilteredSize(
      int nImageID,
      int CX,
      int CY,
      int LoadSizeCX,
      int LoadSizeCY)
    {
        WPFPageHost.hostedPage.mc.SetPreviewFilteredSize(nImageID, CX, CY, LoadSizeCX, LoadSizeCY);
    }

    internal static void UpdatePreviewFilter(int nImageID)
    {
        WPFPageHost.hostedPage.mc.UpdateFilter(nImageID);
    }

    internal static void SelectPreviewPicture(int nImageID, int nCallerID)
    {
        WPFPageHost.hostedPage.mc.SelectPreviewPic(nImageID, nCallerID);
    }

    internal static int GetPreviewImageId()
    {
        return WPFPageHost.hostedPage.mc.GetPreviewedImageID();
    }

    internal static void NotifyDescriptorsChangedForImage(int nImgID)
    {
        WPFPageHost.hostedPage.mc.DescriptorsChangedForImage(nImgID);
    }

    internal static void ShowSlideShowControlsAt(int X, int Y)
    {
        WPFPageHost.hostedPage.mc.ShowSlideShowControls(X, Y);
    }

    internal static void CloseSlideShowControls()
    {
        WPFPageHost.hostedPage.mc.CloseSlideShowController();
    }

    internal static double GetScaleFactor()
    {
        return WPFPageHost.hostedPage.mc.ScaleFactor;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsMouseOverImagePreview()
    {
        return WPFPageHost.hostedPage.mc.MouseOverImagePreview;
    }

    internal static void SetColorPickerMode([MarshalAs(UnmanagedType.U1)] bool IsOn)
    {
        WPFPageHost.hostedPage.mc.ColorPickerMode = IsOn;
    }

    internal static unsafe void* GetPreviewFilteredBitmapHandle()
    {
        // The managed bitmap handle is returned to native code as a raw pointer.
        return (void*) (nint) WPFPageHost.hostedPage.mc.Preview_FilteredBitmapHandle();
    }

    internal static unsafe void SaveVideoThumb(void* Param)
    {
        // Param must point to a block with an int at offset 0 and a double at offset 8, which are
        // passed on as the two arguments.
        Module1.SaveVideoThumbNail(*(int*) Param, *(double*) ((byte*) Param + 8));
    }

    internal static void RemoveVideoCachesForImage(int nImageID)
    {
        // Uses the static MainView, so it does not need a hosted page.
        JaldaVo.MainView.RemoveVideoCaches(nImageID);
    }

    internal static int ShowProgressWindow()
    {
        JaldaVo.SLProgress slProgress = new JaldaVo.SLProgress();
        // With no hosted page, a new main frame is created and shown so the progress window has an
        // element to attach to. Otherwise it attaches to the hosted control. Show's int result is
        // returned to the caller.
        if (WPFPageHost.hostedPage == null)
        {
            JaldaVo.StudioLineMainFrame studioLineMainFrame = new JaldaVo.StudioLineMainFrame(false);
            ((Window) studioLineMainFrame).Show();
            return slProgress.Show((FrameworkElement) studioLineMainFrame.Main);
        }
        return slProgress.Show((FrameworkElement) WPFPageHost.hostedPage.mc);
    }

    internal static void SetProgressBarPosition(int ProgBarIdx, int nPos)
    {
        // Progress bars are found by index. An index that GetProgBar cannot resolve makes this
        // call do nothing.
        JaldaVo.SLProgress progBar = JaldaVo.SLProgress.GetProgBar(ProgBarIdx);
        if (progBar == null)
            return;
        progBar.Position = nPos;
    }

    internal static void SetProgressCancelVisible(int progBarIdx, [MarshalAs(UnmanagedType.U1)] bool bVisible)
    {
        JaldaVo.SLProgress progBar = JaldaVo.SLProgress.GetProgBar(progBarIdx);
        if (progBar == null)
            return;
        progBar.ShowHideCancel(bVisible);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsProgressCancelClicked(int progBarIdx)
    {
        JaldaVo.SLProgress progBar = JaldaVo.SLProgress.GetProgBar(progBarIdx);
        // An unknown index reports false, not cancelled.
        return progBar != null && progBar.CancelClicked;
    }

    internal static void DestroyProgressBar(int progBarIdx)
    {
        JaldaVo.SLProgress progBar = JaldaVo.SLProgress.GetProgBar(progBarIdx);
        if (progBar == null)
            return;
        // The window is destroyed before the index is removed from the registry.
        progBar.DestroyWnd();
        JaldaVo.SLProgress.RemoveProgBar(progBarIdx);
    }

    internal static void SetProgressBarVisible(int progBarIdx, [MarshalAs(UnmanagedType.U1)] bool bVisible)
    {
        // Follows the same lookup-or-return pattern as the other progress bar calls.
        JaldaVo.SLProgress progBar = JaldaVo.SLProgress.GetProgBar(progBarIdx);
        if (progBar == null)
            return;
        progBar.SetProgBarVisibility(bVisible);
    }

    internal static unsafe void SetMainFrameHandle(WindowHandle* hwnd)
    {
        nint mainFrameHandle = (IntPtr) (void*) hwnd;
        // Stored statically on MainView, independent of the hosted page.
        JaldaVo.MainView.MainFrameHandle = mainFrameHandle;
    }

    internal static void RepositionMainFrames(int x, int y, int cx, int cy)
    {
        // The page positions are updated only when the host is initialized. The frames are
        // repositioned in every case.
        if (WPFPageHost.Initialized)
            WPFPageHost.hostedPage.mc.UpdatePositions();
        JaldaVo.StudioLineMainFrame.RepositionFrames(x, y, cx, cy);
    }

    internal static void StopAndDeleteIndexing()
    {
        WPFPageHost.hostedPage.mc.StopIndexingAndDelete();
    }

    internal static int AddProgressBarPanel([MarshalAs(UnmanagedType.U1)] bool bAllowCancel)
    {
        // Returns the index the control assigns to the new panel. CloseProgressBarPanel and
        // UpdateProgressBarPanel take that index.
        return WPFPageHost.hostedPage.mc.AddProgBarPanel(bAllowCancel);
    }

    internal static int CloseProgressBarPanel(int idx)
    {
        return WPFPageHost.hostedPage.mc.CloseProgBarPanel(idx);
    }

    internal static unsafe void SetMCSyncAddress(sbyte* addr)
    {
        JaldaVo.MCSync.SetAdress(new string(addr));
    }

    internal static void SetMainViewActive(uint state)
    {
        // The unsigned state is cast to int. Values above int.MaxValue become negative.
        JaldaVo.MainView.SetIsActive((int) state);
    }

    internal static void ShowRawSettingsFor(int ImageID)
    {
        WPFPageHost.hostedPage.mc.ShowRawSettings(ImageID);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInRawDialog()
    {
        return WPFPageHost.hostedPage.mc.IsInRawDlg();
    }

    internal static unsafe void ShowMCBrowser(sbyte* szBaseDir, sbyte* szCmd)
    {
        WPFPageHost.hostedPage.mc.ShowMCBrowserWnd(new string(szBaseDir), new string(szCmd));
    }

    internal static int GetMCTransferCloseFlag()
    {
        // A positive result maps to 1, and zero or a negative result maps to 0. For example, 3
        // gives 1 and -1 gives 0.
        return WPFPageHost.hostedPage.mc.MCTransferCanClose() > 0 ? 1 : 0;
    }

    internal static unsafe int IsSameElement(RefCounted* pElement1, sbyte** pElement2)
    {
        // Both pointers are checked before either is dereferenced. If one is null,
        // AfxThrowInvalidArgException is called.
        if (pElement1 == null || pElement2 == null)
            Module1.AfxThrowInvalidArgException();
        sbyte* pText = *pElement2;
        // Returns 1 when CompareHostString reports 0, meaning the elements are the same, and 0
        // otherwise.
        return Module1.CompareHostString(pElement1, pText) == 0 ? 1 : 0;
    }

    internal static unsafe MCTransfer* AsTransferPointer(MCTransfer* transfer)
    {
        // Returns the transfer pointer unchanged.
        return transfer;
    }

    internal static unsafe void NoOpTransferRelease(MCTransfer* transfer)
    {
    }

    internal static unsafe void BindElementCommand(sbyte* Element, sbyte* CommandText)
    {
        WPFPageHost.hostedPage.mc.SetElementCommand(new string(Element), new string(CommandText));
    }

    internal static unsafe void RegisterHostCallback(sbyte* funcName, void* func, void* obj, void* arg)
    {
        // The function, object and argument pointers reach the managed side as untyped IntPtr
        // values, with no marshaling.
        WPFPageHost.hostedPage.mc.AddSLCallback(new string(funcName), (IntPtr) func, (IntPtr) obj, (IntPtr) arg);
    }

    internal static unsafe void SetCropImage(void* hBitmap)
    {
        // A System.Drawing.Bitmap is created from the GDI bitmap handle and stored as the crop
        // image.
        WPFPageHost.hostedPage.mc.CropImage = (System.Drawing.Bitmap) System.Drawing.Image.FromHbitmap((IntPtr) hBitmap);
    }

    internal static unsafe void SetRawDialogInfo(int ImageID, sbyte* FileName, sbyte* Settings)
    {
        // The image id is widened to long to match the managed signature.
        WPFPageHost.hostedPage.mc.SetRawDialogInfo((long) ImageID, new string(FileName), new string(Settings));
    }

    /// <summary>
    /// Returns the id of the folder made, or -1 when none was made.
    /// </summary>
    internal static int ShowNewFolderDialog(int nParentID)
    {
        // NewFolderDialog returns null when no folder results, which maps to -1.
        JaldaVo.NewFolderInfo info = WPFPageHost.hostedPage.mc.NewFolderDialog(nParentID);
        return info == null ? -1 : info.NewDirID;
    }

    internal static unsafe void ShowRenameKeywordDialog(
      char* szKeyword,
      [MarshalAs(UnmanagedType.U1)] bool bIsMarker,
      int nAppliedImages,
      bool* bHasSelection,
      ATL.SmartRef* strNewName)
    {
        // The in/out flag is copied into a local, passed by ref to the dialog, and written back.
        // This way the caller sees any change the dialog made.
        bool bSelection = *bHasSelection;
        string sName = WPFPageHost.hostedPage.mc.RenameKeywordDlg(new string(szKeyword), bIsMarker, (long) nAppliedImages, ref bSelection);
        *bHasSelection = bSelection;
        // The result string is pinned so its characters stay in place while AssignText copies
        // them. If sName is null, fixed yields a null pointer.
        fixed (char* pName = sName)
            AssignText(strNewName, pName);
    }

    internal static unsafe void ShowVariablesList(
      int varID,
      sbyte* seperator,
      sbyte* VariableTxt,
      int x,
      int y,
      int with,
      int height,
      void* pSelvarCallback)
    {
        // The selection callback reaches the managed side as a raw IntPtr.
        WPFPageHost.hostedPage.mc.ShowVariables(varID, new string(seperator), new string(VariableTxt), x, y, with, height, (IntPtr) pSelvarCallback);
    }

    internal static unsafe void ShowVariablesAutoComplete(
      int varID,
      sbyte* seperator,
      sbyte* Filter,
      int x,
      int y,
      int with,
      int height)
    {
        WPFPageHost.hostedPage.mc.ShowVariablesAutoComplete(varID, new string(seperator), new string(Filter), x, y, with, height);
    }

    internal static unsafe void RunQuickSearch(
      sbyte* Text,
      sbyte* Dir,
      sbyte* strResultDBFilePath,
      sbyte* strResultTableName,
      [MarshalAs(UnmanagedType.U1)] bool OR,
      sbyte* strSeparators,
      sbyte* strResultAsImageListSep,
      [MarshalAs(UnmanagedType.U1)] bool bUseWildCards,
      RefCounted* strResult)
    {
        // The search result string is copied back into strResult through FillHostString's
        // temporary ANSI buffer.
        Module1.FillHostString(strResult, WPFPageHost.hostedPage.mc.DoQuickSearch(new string(Text), new string(Dir), new string(strResultDBFilePath), new string(strResultTableName), OR, new string(strSeparators), new string(strResultAsImageListSep), bUseWildCards));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SetPreviewFileName(sbyte* FileName, sbyte* Filter)
    {
        return WPFPageHost.hostedPage.mc.SetPreviewFileName(new string(FileName), new string(Filter));
    }

    internal static unsafe void SetPreviewPicInfo(
      int nImageID,
      sbyte* idxOfItems,
      sbyte* varName,
      int Rating,
      sbyte* FileSize,
      sbyte* DateOfImg,
      sbyte* imgSource,
      [MarshalAs(UnmanagedType.U1)] bool bOnlyProxy,
      [MarshalAs(UnmanagedType.U1)] bool bIsAsset,
      [MarshalAs(UnmanagedType.U1)] bool bIsVideo)
    {
        WPFPageHost.hostedPage.mc.SetPreviewPicInfo(nImageID, new string(idxOfItems), new string(varName), Rating, new string(FileSize), new string(DateOfImg), new string(imgSource), bOnlyProxy, bIsAsset, bIsVideo);
    }

    internal static unsafe double CutVideo(sbyte* strFileName, int nImageID, double FirstFrameAt)
    {
        // Returns the double that CutVideo yields. The image id is widened to long.
        return WPFPageHost.hostedPage.mc.CutVideo(new string(strFileName), (long) nImageID, FirstFrameAt);
    }

    internal static unsafe double SelectVideoFrame(sbyte* strFileName, int nImageID, double FirstFrameAt, void* ReturnCaller)
    {
        // The caller pointer is passed on as a raw IntPtr with the frame request.
        return WPFPageHost.hostedPage.mc.SelectVideoFrame(new string(strFileName), (long) nImageID, FirstFrameAt, (IntPtr) ReturnCaller);
    }

    internal static unsafe void GetVideoImage(sbyte* Path, sbyte* thumbFilePath, double milliSeconds, RefCounted* strResult)
    {
        // Uses the static MainView, not the hosted page, then copies the resulting path into
        // strResult.
        Module1.FillHostString(strResult, JaldaVo.MainView.GetVideoImage(new string(Path), new string(thumbFilePath), milliSeconds));
    }

    internal static unsafe void SyncMCFolder(sbyte* strImgGuids)
    {
        WPFPageHost.hostedPage.mc.SyncMCFolder(new string(strImgGuids));
    }

    internal static unsafe void ShowMCInfoWindow(
      int nSLImageID,
      sbyte* SLGuid,
      sbyte* strMediaCenterIDs,
      sbyte* strImageName,
      int x,
      int y)
    {
        // The screen position is widened to long for the managed call.
        WPFPageHost.hostedPage.mc.ShowMCInfoWnd(nSLImageID, new string(SLGuid), new string(strMediaCenterIDs), new string(strImageName), (long) x, (long) y);
    }

    internal static unsafe void ShowWelcomeDialog(sbyte* type, sbyte* permissions)
    {
        WPFPageHost.hostedPage.mc.OpenWelcomeDialog(new string(type), new string(permissions));
    }

    internal static unsafe void ShowClosingWindow(sbyte* strWhat)
    {
        WPFPageHost.hostedPage.mc.ClosingSLWindow(new string(strWhat));
    }

    internal static void OpenFilterSelector(int x, int y)
    {
        WPFPageHost.hostedPage.mc.OpenFilterSelector(x, y);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UpdateProgressBarPanel(
      int Idx,
      sbyte* Text,
      int Value,
      [MarshalAs(UnmanagedType.U1)] bool bAllowCancel)
    {
        // Returns the bool from UpdateProgBarsPanel for the panel at Idx.
        return WPFPageHost.hostedPage.mc.UpdateProgBarsPanel(Idx, new string(Text), Value, bAllowCancel);
    }

    internal static unsafe void SetTranslationCulture(sbyte* sCulture)
    {
        // Like the other MainView calls, this does not depend on a hosted page.
        JaldaVo.MainView.SetTranslationCulture(new string(sCulture));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsTimeLineSelected()
    {
        return WPFPageHost.hostedPage.mc.IsTimeLineSelected();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasPreview()
    {
        return WPFPageHost.hostedPage.mc.HasPreview();
    }
}
