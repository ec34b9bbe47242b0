/*
 * Declares the native functions the bridge calls directly: window messaging, sizing and focus from
 * user32, device capabilities from gdi32, file, INI and heap calls from kernel32, BSTR and VARIANT
 * handling from oleaut32, and flat GDI+ drawing and saving. The ANSI variants take narrow sbyte*
 * strings, while the OLE and GDI+ calls take wide char* strings. Handles appear either as pointers
 * to the opaque structs or as plain int or uint values, so some entry points have two overloads.
 * Resources taken here go back through their matching call: GetDC with ReleaseDC, HeapAlloc with
 * HeapFree on the same heap, SysAllocString with SysFreeString, GdipAlloc with GdipFree.
 */
using System.Runtime.InteropServices;

// The Win32, OLE, GDI+ and C runtime functions the bridge calls, as the DLL imported them.
internal static partial class Module1
{
    /// <summary>
    /// SendMessageA waits until the target window has handled the message and returns its result;
    /// PostMessageA below only queues the message and returns nonzero when queuing succeeded.
    /// </summary>
    [DllImport("user32.dll")] internal static extern unsafe int SendMessageA(HWND__* hWnd, uint Msg, uint wParam, int lParam);
    [DllImport("user32.dll")] internal static extern unsafe int PostMessageA(HWND__* hWnd, uint Msg, uint wParam, int lParam);
    [DllImport("user32.dll")] internal static extern unsafe HWND__* GetParent(HWND__* hWnd);
    [DllImport("user32.dll")] internal static extern unsafe int GetClientRect(HWND__* hWnd, tagRECT* lpRect);
    [DllImport("user32.dll")] internal static extern unsafe int MoveWindow(HWND__* hWnd, int X, int Y, int nWidth, int nHeight, int bRepaint);
    [DllImport("user32.dll")] internal static extern unsafe int UpdateWindow(HWND__* hWnd);
    [DllImport("user32.dll")] internal static extern unsafe int IsWindowVisible(HWND__* hWnd);
    /// <summary>
    /// Same entry point as the pointer overload above, for callers that hold the window handle as
    /// an int.
    /// </summary>
    [DllImport("user32.dll")] internal static extern int IsWindowVisible(int hWnd);
    [DllImport("user32.dll")] internal static extern int IsWindow(uint hWnd);
    [DllImport("user32.dll")] internal static extern int SetWindowPos(int hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
    [DllImport("user32.dll")] internal static extern unsafe HWND__* GetFocus();
    [DllImport("user32.dll")] internal static extern unsafe int DispatchMessageA(tagMSG* lpMsg);
    [DllImport("user32.dll")] internal static extern unsafe HDC__* GetDC(HWND__* hWnd);
    /// <summary>
    /// With an int handle of 0, GetDC returns the device context of the whole screen, which goes
    /// back through the int overload of ReleaseDC with 0 as well.
    /// </summary>
    [DllImport("user32.dll")] internal static extern unsafe HDC__* GetDC(int hWnd);
    [DllImport("user32.dll")] internal static extern unsafe int ReleaseDC(HWND__* hWnd, HDC__* hDC);
    [DllImport("user32.dll")] internal static extern unsafe int ReleaseDC(int hWnd, HDC__* hDC);
    [DllImport("user32.dll")] internal static extern unsafe HWND__* GetDlgItem(HWND__* hDlg, int nIDDlgItem);
    [DllImport("user32.dll")] internal static extern unsafe int EndDialog(HWND__* hDlg, int nResult);
    [DllImport("user32.dll")] internal static extern unsafe int EnableWindow(HWND__* hWnd, int bEnable);
    [DllImport("gdi32.dll")] internal static extern unsafe int GetDeviceCaps(HDC__* hdc, int index);

    /// <summary>
    /// A nonzero bFailIfExists makes the copy fail when the target file already exists; zero
    /// overwrites it.
    /// </summary>
    [DllImport("kernel32.dll")] internal static extern unsafe int CopyFileA(sbyte* lpExistingFileName, sbyte* lpNewFileName, int bFailIfExists);
    [DllImport("kernel32.dll")] internal static extern unsafe int DeleteFileA(sbyte* lpFileName);
    [DllImport("kernel32.dll")] internal static extern unsafe int CreateDirectoryA(sbyte* lpPathName, _SECURITY_ATTRIBUTES* lpSecurityAttributes);
    /// <summary>
    /// Returns the number of characters copied into lpReturnedString, not counting the terminating
    /// zero; nSize is the buffer length in characters.
    /// </summary>
    [DllImport("kernel32.dll")] internal static extern unsafe uint GetPrivateProfileStringA(sbyte* lpAppName, sbyte* lpKeyName, sbyte* lpDefault, sbyte* lpReturnedString, uint nSize, sbyte* lpFileName);
    [DllImport("kernel32.dll")] internal static extern int ResetEvent(int hEvent);
    [DllImport("kernel32.dll")] internal static extern int GetProcessHeap();
    /// <summary>
    /// The heap handle comes from GetProcessHeap as an int, and the block has to be freed with
    /// HeapFree on that same heap.
    /// </summary>
    [DllImport("kernel32.dll")] internal static extern unsafe void* HeapAlloc(int hHeap, uint dwFlags, uint dwBytes);
    [DllImport("kernel32.dll")] internal static extern unsafe int HeapFree(int hHeap, uint dwFlags, void* lpMem);

    [DllImport("oleaut32.dll")] internal static extern unsafe char* SysAllocString(char* psz);
    [DllImport("oleaut32.dll")] internal static extern void SysFreeString(uint bstrString);
    [DllImport("oleaut32.dll")] internal static extern unsafe int VariantClear(tagVARIANT* pvarg);
    /// <summary>
    /// VariantCopy clears pvargDest before copying, so the destination must already hold a valid or
    /// empty VARIANT.
    /// </summary>
    [DllImport("oleaut32.dll")] internal static extern unsafe int VariantCopy(tagVARIANT* pvargDest, tagVARIANT* pvargSrc);

    [DllImport("gdiplus.dll")] internal static extern unsafe Gdiplus.Status GdipSaveImageToFile(int image, char* filename, _GUID* clsidEncoder, Gdiplus.EncoderParameters* encoderParams);
    [DllImport("gdiplus.dll")] internal static extern unsafe void* GdipAlloc(uint size);
    [DllImport("gdiplus.dll")] internal static extern unsafe void GdipFree(void* ptr);
    [DllImport("gdiplus.dll")] internal static extern Gdiplus.Status GdipDeleteGraphics(int graphics);
    [DllImport("gdiplus.dll")] internal static extern Gdiplus.Status GdipSetTextRenderingHint(int graphics, Gdiplus.TextRenderingHint mode);
    [DllImport("gdiplus.dll")] internal static extern Gdiplus.Status GdipSetInterpolationMode(int graphics, Gdiplus.InterpolationMode interpolationMode);
    [DllImport("gdiplus.dll")] internal static extern Gdiplus.Status GdipSetSmoothingMode(int graphics, Gdiplus.SmoothingMode smoothingMode);
    /// <summary>
    /// Draws the image at its own size with its top-left corner at the integer point x, y.
    /// </summary>
    [DllImport("gdiplus.dll")] internal static extern unsafe Gdiplus.Status GdipDrawImageI(int graphics, Gdiplus.GpImage* image, int x, int y);

    // the host's C runtime, which allocated the JSON strings handed to FreeJsonString
    [DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void free(void* memblock);
}
