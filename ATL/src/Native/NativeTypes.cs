// The native types the bridge reaches only through pointers. Their layouts lived in the C++ half
// of the bridge and in the host; the code reads and writes them at fixed offsets, so here they are
// empty (opaque) structs. Enums carry the values the code names.
global using WindowHandle = HWND__;
global using DeviceContext = HDC__;
global using RefCounted = ATL.RefCounted;
global using ListNode = std.ListNode;
global using ListIterator = std.ListIterator;
global using ListTraits = std.ListTraits;

// Win32 and COM
internal struct HWND__ { }
/// <summary>
/// Returned by GetDC and passed back to ReleaseDC and GetDeviceCaps.
/// </summary>
internal struct HDC__ { }
/// <summary>
/// Because the struct is empty, a tagRECT pointer for GetClientRect has to point at memory sized
/// for the native rectangle, not at a C# tagRECT value.
/// </summary>
internal struct tagRECT { }
/// <summary>
/// Passed by pointer to DispatchMessageA.
/// </summary>
internal struct tagMSG { }
internal struct tagNMHDR { }
internal struct tagBITMAPINFOHEADER { }
/// <summary>
/// Handled by VariantClear and VariantCopy.
/// </summary>
internal struct tagVARIANT { }
/// <summary>
/// GdipSaveImageToFile takes the encoder's class ID as a _GUID pointer.
/// </summary>
internal struct _GUID { }
/// <summary>
/// CreateDirectoryA takes this pointer; a null pointer gives the new directory the default
/// security.
/// </summary>
internal struct _SECURITY_ATTRIBUTES { }
internal struct IStream { }
internal struct _variant_t { }

// MFC
internal struct CWnd { }
internal struct CDialog { }
internal struct CObject { }
internal struct CRect { }
internal struct CRuntimeClass { }
internal struct AFX_MSGMAP { }
internal struct AFX_EXCEPTION_LINK { }
internal struct CDataExchange { }
internal struct CEvent { }
internal struct CListCtrl { }
internal struct CStringArray { }
internal struct CWinApp { }
internal struct __POSITION { }
/// <summary>
/// Each container nests its own opaque CNode, so node pointers of different containers are distinct
/// types and cannot be mixed without a cast.
/// </summary>
internal struct NodeList { internal struct CNode { } }
internal struct NodeTable { internal struct CNode { } }
internal struct NodeMap { internal struct CNode { } }
internal struct ChainTable { internal struct CNode { } }
internal struct LinkTable { internal struct CNode { } }

// The host's and the C++ half's classes
internal struct CContainer { }
internal struct CManaged { }
internal struct CSLDialog { }
internal struct CSLWpfEditCtrl { }
internal struct CSLMessageBoxWithCallbackData { }
internal struct CDescriptorScrollView { }
internal struct CExrResDlgDummy { }
internal struct CIADisplay { }
internal struct Block { }
internal struct BlockHandle { }
internal struct BlockRef { }
internal struct DBSearchResults { }
internal struct DirsDB { }
internal struct G4WDatabase { }
internal struct ImgDirsDB { }
internal struct evt_AskForSourceCD { }
internal struct FtpPublishManaged { }
internal struct MCEmailTransfer { }
internal struct MCTransfer { }
internal struct MCTransferExportImages { }
internal struct NewObjectTree { }
internal struct PrintManaged { }
internal struct SearchReplaceWpf { }
internal struct SearchReplaceWpfHost { }
internal struct ShowWorkingManaged { }
internal struct SLActionPerformCommandM { }
/// <summary>
/// By declaration order, Add is 0 and Remove is 1.
/// </summary>
internal struct SLDBManaged { internal enum SLDBAction { Add, Remove } }
internal struct SLExportDescriptors { }
internal struct SLExportManaged { }
internal struct SLExportWpf { }
internal struct SLLicenseManagement { }
internal struct SLWatermarkDlg { }
internal struct SLWatermarkParseVariablesCallbackData { }
internal struct SLWebView2Host { }
internal struct SLWebView2Wnd { }
internal struct SLWPFDlgHost { }
internal struct SLWpfEditCtrlHost { }
internal struct SLWpfFilterPresets { }
internal struct SLWpfFilterPresetsHost { }
internal struct SLWPFWatermarkDlgHost { }
internal struct ZipArchiveM { }
/// <summary>
/// Declared without members, so its values can appear only as casts from integers; the same holds
/// for eAllowedFeature below and for the three GDI+ mode enums.
/// </summary>
internal struct WindowsVersion { internal enum WinVersion { } }
internal struct CropStatics { internal struct FilterParameters { } }
internal struct SavePixAs { internal struct ImageInfo { } }
internal struct SLFeatures { internal enum eAllowedFeature { } }

// GCHandle slots
internal struct HandleSlot { }
internal struct WaterMarkHandle { }
internal struct EditControlHandle { }
internal struct FilterPresetsHandle { }
internal struct WebViewHandle { }

// comutil: _bstr_t's shared data (wide BSTR +0, narrow copy +4, references +8)
internal partial struct _bstr_t { internal struct Data_t { } }

// tags of the placement forms of new/delete
namespace d { internal struct __clr_placement_new_t { } }
namespace i { internal struct __clr_placement_new_t { } }

namespace ATL
{
    internal struct CComBSTR { }
    internal struct CComVariant { }
    internal struct CNilStringData { }
    internal struct COleDateTime { }
    internal struct COleDateTimeSpan { }
    internal struct EditTextBuffer { }
    internal struct StringSourceData { }
}

namespace ATL.ATLImplementationDetails
{
    internal struct CAtlStringMgrStaticInitializer { }
}

namespace std
{
    /// <summary>
    /// Opaque parts of tree, list and map containers; ListNode, ListIterator and ListTraits are
    /// also aliased globally at the top of the file.
    /// </summary>
    internal struct TreeNode { }
    internal struct TreeAllocator { }
    internal struct TreeBase { }
    internal struct TreeHolder { }
    internal struct TreeContainer { }
    internal struct TreeIterator { }
    internal struct TreeMap { }
    internal struct TreeNodeValue { }
    internal struct ListHead { }
    internal struct ListNode { }
    internal struct ListTraits { }
    internal struct ListIterator { }
    internal struct ListAllocator { }
    internal struct ListBase { }
    internal struct MapContainer { }
    internal struct MapArgs { }
    internal struct MapHolder { }
    internal struct MapIterator { }
    internal struct SwapList { }
    internal struct LinkList { }
    internal struct LinkBuffer { }
    internal struct StringList { }
    internal struct StringListBuffer { }
    internal struct BstrMap { }
    internal struct BstrEntry { }
    internal struct BstrAllocator { }
    internal struct BstrNode { }
    internal struct BstrTreeBase { }
    internal struct BstrPair { }
    internal struct BstrList { }
    internal struct BstrListBuffer { }
}

namespace Gdiplus
{
    /// <summary>
    /// Ok is 0, the value GDI+ functions return on success; any other status arrives unnamed and
    /// can be compared only as a number.
    /// </summary>
    internal enum Status { Ok }
    internal struct Image { }
    internal struct Graphics { }
    /// <summary>
    /// GdipDrawImageI takes the image as a GpImage pointer, while GdipSaveImageToFile takes it as
    /// an int handle.
    /// </summary>
    internal struct GpImage { }
    internal struct EncoderParameters { }
    internal enum InterpolationMode { }
    internal enum SmoothingMode { }
    internal enum TextRenderingHint { }
}

namespace Json
{
    internal struct DefaultValueAllocator { }
    internal struct Value { }
    /// <summary>
    /// Declaration order gives nullValue 0, intValue 1, uintValue 2, realValue 3, stringValue 4,
    /// booleanValue 5, arrayValue 6 and objectValue 7, so a type tag read as an integer maps
    /// straight onto these names.
    /// </summary>
    internal enum ValueType { nullValue, intValue, uintValue, realValue, stringValue, booleanValue, arrayValue, objectValue }
}
