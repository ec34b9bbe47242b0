/*
 * Supplies the native runtime that the rest of the program calls. It provides heap-backed new and
 * delete, throw helpers that turn native error codes into .NET exceptions, reference-counted ATL
 * strings, CStringArray growth, freeing of CPlex, BSTR and STL nodes, and CWnd wrappers for raw
 * window handles. Every string routine that may install the shared nil block calls
 * CreateStringManager first. ReleaseString and CopyString compare against that block, so it is
 * never counted or freed. Each window handle maps to one zeroed 84-byte CWnd block kept in
 * s_TempWindows, so repeated lookups of the same handle return the same pointer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

// The C++ runtime, STL, comutil and MFC/ATL helpers the decompiled code calls. They work on the
// same x86 layouts the code reads: a CString is a pointer to its characters, preceded by a 16-byte
// header (string manager +0, length +4, allocated length +8, references +12); STL tree nodes have
// left +0, parent +4, right +8 and the head flag at +13; list nodes next +0, prev +4.
internal static partial class Module1
{
    /// <summary>
    /// Shared 20-byte block for every empty string: strings point at its +16, and the release and
    /// copy routines skip reference counting for it.
    /// </summary>
    private static unsafe byte* s_pNilStringData;
    /// <summary>
    /// A 4-byte string slot whose pointer is the nil block's +16, handed out by HmGetEmptyString.
    /// </summary>
    private static unsafe HmString* s_pEmptyString;
    private static unsafe void* s_pModuleState;
    /// <summary>
    /// Handle-to-wrapper map used by WndFromHandle so each handle gets one CWnd block.
    /// </summary>
    private static readonly Dictionary<IntPtr, IntPtr> s_TempWindows = new Dictionary<IntPtr, IntPtr>();

    // operator new/delete over the process heap
    internal static unsafe void* @new(uint size)
    {
        // With flags 0, HeapAlloc neither zeroes the memory nor raises its own exception, so a
        // null result is turned into OutOfMemoryException here.
        void* memory = HeapAlloc(GetProcessHeap(), 0u, size);
        if (memory == null)
        {
            ThrowBadAlloc();
        }
        return memory;
    }

    internal static unsafe void @delete(void* memory)
    {
        if (memory != null)
        {
            HeapFree(GetProcessHeap(), 0u, memory);
        }
    }

    /// <summary>
    /// The size is ignored; the sizes callers pass (12, 20, 28, 40) only record the node layouts
    /// being freed.
    /// </summary>
    internal static unsafe void @delete(void* memory, uint size)
    {
        @delete(memory);
    }

    internal static unsafe int _atexit_m(delegate*<void> func)
    {
        IntPtr pFunc = (IntPtr)func;
        // The function runs when the process exits; returning 0 matches atexit's success value.
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => ((delegate*<void>)pFunc)();
        return 0;
    }

    internal static void _invalid_parameter_noinfo_noreturn()
    {
        throw new ArgumentException();
    }

    internal static void ThrowBadAlloc()
    {
        throw new OutOfMemoryException();
    }

    internal static void ThrowLengthError()
    {
        throw new ArgumentOutOfRangeException("_Count");
    }

    /// <summary>
    /// Maps the HRESULT to the matching .NET exception type and throws it instead of returning.
    /// </summary>
    internal static void _com_issue_error(int hr)
    {
        throw Marshal.GetExceptionForHR(hr);
    }

    internal static void AfxThrowMemoryException()
    {
        throw new OutOfMemoryException();
    }

    internal static void AfxThrowOleException(int hr)
    {
        throw Marshal.GetExceptionForHR(hr);
    }

    internal static void AfxThrowInvalidArgException()
    {
        throw new ArgumentException();
    }

    internal static void AfxTryCleanup()
    {
    }

    internal static unsafe void* AfxGetModuleState()
    {
        // No MFC module runs in this process: the state holds no application object.
        if (s_pModuleState == null)
        {
            // Allocated once and reused; the single long write zeroes all 8 bytes.
            s_pModuleState = @new(8u);
            *(long*)s_pModuleState = 0;
        }
        return s_pModuleState;
    }

    // ATL strings
    internal static unsafe void CreateStringManager()
    {
        // Lazy setup: the nil pointer doubles as the "not yet created" flag, so later calls return
        // at once.
        if (s_pNilStringData == null)
        {
            s_pNilStringData = (byte*)@new(20u);
            InitNilStringData((ATL.CNilStringData*)s_pNilStringData);
            s_pEmptyString = (HmString*)@new(4u);
            *(byte**)s_pEmptyString = s_pNilStringData + 16;
        }
    }

    internal static void DestroyStringManagerAtExit()
    {
        // The shared empty string stays valid until the process ends: strings may still point at it.
    }

    internal static unsafe HmString* HmGetEmptyString()
    {
        CreateStringManager();
        return s_pEmptyString;
    }

    internal static unsafe sbyte* GetStringData(ATL.StringSourceData* str)
    {
        return *(sbyte**)str;
    }

    /// <summary>
    /// Counts bytes up to the terminator; a null s gives length 0 and leaves b as the empty string.
    /// For "abc", length is 3 and a 20-byte block is allocated.
    /// </summary>
    internal static unsafe HmString* AssignStringFrom(HmString* b, sbyte* s)
    {
        int length = 0;
        while (s != null && s[length] != 0)
        {
            length++;
        }
        SetStringChars(b, s, length, 1);
        return b;
    }

    /// <summary>
    /// Builds a fresh block holding string manager 0, length, allocated length and one reference,
    /// then the text and a terminator of charSize zero bytes. For two wide chars the block is 16 +
    /// 3*2 = 22 bytes.
    /// </summary>
    private static unsafe void SetStringChars(void* str, void* chars, int length, int charSize)
    {
        CreateStringManager();
        byte* data = s_pNilStringData;
        if (length > 0)
        {
            data = (byte*)@new((uint)(16 + (length + 1) * charSize));
            *(int*)data = 0;
            *(int*)(data + 4) = length;
            *(int*)(data + 8) = length;
            *(int*)(data + 12) = 1;
            Buffer.MemoryCopy(chars, data + 16, length * charSize, length * charSize);
            for (int i = 0; i < charSize; i++)
            {
                data[16 + length * charSize + i] = 0;
            }
        }
        // The old data is released only after the new text is copied, so a source pointing into
        // the string's own old text is still readable during the copy.
        ReleaseString(str);
        *(byte**)str = data + 16;
    }

    /// <summary>
    /// Shares the source block instead of copying text: the count is raised before the
    /// destination's old block is released.
    /// </summary>
    private static unsafe void CopyString(void* dst, void* src)
    {
        byte* data = *(byte**)src - 16;
        if (data != s_pNilStringData)
        {
            *(int*)(data + 12) += 1;
        }
        ReleaseString(dst);
        *(void**)dst = *(void**)src;
    }

    /// <summary>
    /// A null slot or the nil block is left alone; otherwise the block is freed once its count
    /// drops to zero or below. The slot is then null rather than nil, so callers store a new
    /// pointer right after.
    /// </summary>
    private static unsafe void ReleaseString(void* str)
    {
        byte* data = *(byte**)str - 16;
        if (*(byte**)str != null && data != s_pNilStringData)
        {
            *(int*)(data + 12) -= 1;
            if (*(int*)(data + 12) <= 0)
            {
                @delete(data);
            }
        }
        *(void**)str = null;
    }

    internal static unsafe void ReleaseStringRef(ATL.SmartRef* str) => ReleaseString(str);

    internal static unsafe void ReleaseSmartRef(ATL.SmartRef* str) => ReleaseString(str);

    internal static unsafe void ReleaseSmartReference(ATL.SmartRef* str) => ReleaseString(str);

    internal static unsafe void ReleaseRefCounted(ATL.RefCounted* str) => ReleaseString(str);

    internal static unsafe void ReleaseRefCountedObject(ATL.RefCounted* str) => ReleaseString(str);

    internal static unsafe void DestroyHmString(HmString* str) => ReleaseString(str);

    /// <summary>
    /// The source is the raw text pointer held as an int; its address serves as a string slot so
    /// CopyString can share its block.
    /// </summary>
    internal static unsafe void AssignRefCounted(ATL.RefCounted* str, int source)
    {
        CopyString(str, &source);
    }

    /// <summary>
    /// Compares unsigned bytes until the key ends or a byte differs, and returns their difference:
    /// "ab" against "ac" gives 'b'-'c' = -1, while equal strings give 0.
    /// </summary>
    internal static unsafe int CompareKeys(ATL.RefCounted* key, sbyte* s)
    {
        sbyte* k = GetStringData((ATL.StringSourceData*)key);
        int i = 0;
        while (k[i] != 0 && k[i] == s[i])
        {
            i++;
        }
        return (byte)k[i] - (byte)s[i];
    }

    internal static unsafe void AssignText(ATL.SmartRef* str, char* s)
    {
        int length = 0;
        while (s != null && s[length] != 0)
        {
            length++;
        }
        // Same as the narrow form but counts 16-bit chars, so each char takes 2 bytes.
        SetStringChars(str, s, length, 2);
    }

    internal static unsafe void AssignText(ATL.SmartRef* str, ATL.SmartRef* source)
    {
        CopyString(str, source);
    }

    internal static unsafe char* GetTextBuffer(ATL.EditTextBuffer* text)
    {
        return *(char**)text;
    }

    internal static unsafe int GetTextLength(ATL.EditTextBuffer* text)
    {
        // The length sits 12 bytes before the text, which is header offset +4.
        return *(int*)(*(byte**)text - 12);
    }

    internal static unsafe bool IsTextEmpty(ATL.EditTextBuffer* text)
    {
        return GetTextLength(text) == 0;
    }

    internal static unsafe void SetStringAtGrow(CStringArray* array, int index, ATL.RefCounted* str)
    {
        // CStringArray: elements +4, size +8, capacity +12.
        int size = *(int*)((byte*)array + 8);
        if (index >= size)
        {
            // Capacity grows only to index+1. For example, with size 2, capacity 2 and index 4, a
            // 5-slot array is made, 2 pointers are copied and slots 2 to 4 are filled.
            if (index >= *(int*)((byte*)array + 12))
            {
                byte* elements = (byte*)@new((uint)((index + 1) * 4));
                Buffer.MemoryCopy(*(void**)((byte*)array + 4), elements, size * 4, size * 4);
                @delete(*(void**)((byte*)array + 4));
                *(byte**)((byte*)array + 4) = elements;
                *(int*)((byte*)array + 12) = index + 1;
            }
            CreateStringManager();
            // New slots point at the nil block so the release inside CopyString on the target slot
            // does nothing to them.
            for (int i = size; i <= index; i++)
            {
                *(byte**)(*(byte**)((byte*)array + 4) + i * 4) = s_pNilStringData + 16;
            }
            *(int*)((byte*)array + 8) = index + 1;
        }
        // Indices below the old size skip growth and just replace the slot's string.
        CopyString(*(byte**)((byte*)array + 4) + index * 4, str);
    }

    // CPlex: each block starts with the pointer to the next one
    internal static unsafe void FreePlexChain(void* block)
    {
        // Follows the link in each block's first word until it reaches null, freeing each block on
        // the way.
        while (block != null)
        {
            void* next = *(void**)block;
            @delete(block);
            block = next;
        }
    }

    internal static unsafe void FreePlexBlocks(int block)
    {
        FreePlexChain((void*)block);
    }

    // comutil
    internal static unsafe int ConvertToBstr(sbyte* s)
    {
        // A null input yields 0, the null BSTR.
        return s == null ? 0 : (int)Marshal.StringToBSTR(new string(s));
    }

    internal static unsafe void FreeCharArray(uint chars)
    {
        @delete((void*)chars);
    }

    /// <summary>
    /// The 12-byte Data_t keeps its reference count at +8. The text is freed and the record deleted
    /// only when the count reaches exactly zero.
    /// </summary>
    internal static unsafe void ReleaseBstrData(uint data)
    {
        *(int*)((byte*)data + 8) -= 1;
        if (*(int*)((byte*)data + 8) == 0)
        {
            FreeBstrData((_bstr_t.Data_t*)data);
            @delete((void*)data, 12u);
        }
    }

    internal static void FreeBstrString(uint data)
    {
        ReleaseBstrData(data);
    }

    // STL containers
    internal static unsafe void DestroyListNodes(std.ListTraits* map, std.ListIterator* al)
    {
        // Frees the map's nodes and its head node.
        std.ListNode* head = *(std.ListNode**)map;
        // The head's +4 is the root, which DestroyTreeNodes erases with its subtree before the
        // 20-byte head goes. Afterwards the head pointer and the size at +4 are zeroed.
        DestroyTreeNodes((ListTraits*)map, (ListIterator*)al, *(std.ListNode**)((byte*)head + 4));
        @delete(head, 20u);
        *(int*)map = 0;
        *(int*)((byte*)map + 4) = 0;
    }

    internal static unsafe void FreeListNode(std.ListAllocator* al, int head)
    {
        // Frees every node of the circular list except its head.
        int node = *(int*)head;
        // Walks the next pointers at +0 until it is back at the head, freeing each 12-byte node;
        // the head stays for the caller.
        while (node != head)
        {
            int next = *(int*)node;
            @delete((void*)node, 12u);
            node = next;
        }
    }

    internal static unsafe void ConstructTree(std.TreeBase* tree, std.TreeAllocator* al)
    {
        *(int*)tree = 0;
        *(int*)((byte*)tree + 4) = 0;
        *(std.TreeNode**)tree = CreateTreeSentinel(al);
    }

    internal static unsafe void ClearBstrTree(std.BstrTreeBase* tree, std.BstrAllocator* al)
    {
        std.BstrNode* head = *(std.BstrNode**)tree;
        // Same teardown as DestroyListNodes, but for BSTR-keyed nodes of 28 bytes.
        EraseBstrTree(tree, al, *(std.BstrNode**)((byte*)head + 4));
        @delete(head, 28u);
        *(int*)tree = 0;
        *(int*)((byte*)tree + 4) = 0;
    }

    internal static unsafe void DestroyTreeNodeValue(std.TreeNodeValue* value)
    {
        // A JSON object member: the key (its text +0, duplicated when the policy bits at +4 are 1),
        // then the Json.Value at +8 with its type in the low byte of +16 and bit 8 marking
        // allocated text.
        sbyte* key = *(sbyte**)value;
        if (key != null && (*(int*)((byte*)value + 4) & 3) == 1)
        {
            free(key);
        }
        int type = *(int*)((byte*)value + 16);
        if ((Json.ValueType)(type & 255) == Json.ValueType.stringValue && (type & 256) != 0)
        {
            free(*(void**)((byte*)value + 8));
        }
        else if ((Json.ValueType)(type & 255) >= Json.ValueType.arrayValue)
        {
            std.TreeHolder* tree = *(std.TreeHolder**)((byte*)value + 8);
            std.TreeNode* head = *(std.TreeNode**)tree;
            DestroyTreeNodes((std.TreeBase*)tree, (std.TreeAllocator*)tree, *(std.TreeNode**)((byte*)head + 4));
            @delete(head, 40u);
            @delete(tree, 8u);
        }
    }

    // MFC windows: a CWnd keeps its handle at +32
    internal static unsafe CWnd* WndFromHandle(HWND__* hWnd)
    {
        // A null handle returns null without allocating a wrapper.
        if (hWnd == null)
        {
            return null;
        }
        if (!s_TempWindows.TryGetValue((IntPtr)hWnd, out IntPtr wnd))
        {
            // On the first lookup of a handle a zeroed 84-byte wrapper is made with the handle at
            // +32; later lookups return the same pointer.
            wnd = (IntPtr)@new(84u);
            for (int i = 0; i < 84; i++)
            {
                ((byte*)wnd)[i] = 0;
            }
            *(HWND__**)((byte*)wnd + 32) = hWnd;
            s_TempWindows[(IntPtr)hWnd] = wnd;
        }
        return (CWnd*)wnd;
    }

    internal static unsafe CWnd* WindowFromHandle(int hWnd)
    {
        return WndFromHandle((HWND__*)hWnd);
    }

    internal static unsafe void UpdateDialogWindow(CWnd* wnd)
    {
        UpdateWindow(*(HWND__**)((byte*)wnd + 32));
    }

    internal static unsafe void EnableControl(CWnd* wnd, int bEnable)
    {
        EnableWindow(*(HWND__**)((byte*)wnd + 32), bEnable);
    }

    internal static unsafe void CancelDialog(CDialog* dialog)
    {
        // Ends the dialog with result 2, IDCANCEL; CloseDialog passes 1, IDOK.
        EndDialog(*(HWND__**)((byte*)dialog + 32), 2);
    }

    internal static unsafe void CloseDialog(CDialog* dialog)
    {
        EndDialog(*(HWND__**)((byte*)dialog + 32), 1);
    }

    internal static unsafe void DDX_Control(CDataExchange* pDX, int nIDC, CWnd* control)
    {
        // Binds the control to the dialog item once; the dialog's CWnd is at +4 of the exchange.
        if (*(HWND__**)((byte*)control + 32) == null)
        {
            CWnd* dialog = *(CWnd**)((byte*)pDX + 4);
            *(HWND__**)((byte*)control + 32) = GetDlgItem(*(HWND__**)((byte*)dialog + 32), nIDC);
        }
    }
}
