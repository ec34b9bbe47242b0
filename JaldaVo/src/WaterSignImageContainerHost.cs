/*
 * Embeds a native image-overlay container window from SLImageOverlay.dll inside a WPF layout
 * through HwndHost, forwards editing calls to it, and relays its custom window messages back to a
 * WaterMark owner. BuildWindowCore creates the native object against the WPF parent handle,
 * applies any config or image path requested before creation, then re-parents and restyles the
 * window as a child. The instance wrappers pass the native pointer m_pContainer to the exports,
 * and ReadConfig and UseImage store their path while that pointer is still zero so BuildWindowCore
 * can replay it. WndProc, while NotyfyControl is true, reads strings from wParam and indices or
 * counts from lParam, pushes them into m_wsWPF and calls UpdateDS after each message.
 * DeleteImageContainer frees the native object and zeroes the pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows;

namespace JaldaVo
{
    /// <summary>
    /// HwndHost subclass whose hosted window is the native container window, not one created here.
    /// </summary>
    class WaterSignImageContainerHost : HwndHost
    {
        /// <summary>
        /// Native object pointer from CreateContainerWnd, passed as Mem to every SLImageOverlay
        /// export; zero means not yet created or already deleted.
        /// </summary>
        public IntPtr  m_pContainer;
        /// <summary>
        /// Window handle of the container, from GetContainerWnd; Win32 calls use it and it is the
        /// handle returned to WPF.
        /// </summary>
        IntPtr  m_hwndContainer;

        /// <summary>
        /// Receives every notification decoded in WndProc.
        /// </summary>
        WaterMark m_wsWPF;

        /// <summary>
        /// Window style index and bits written by BuildWindowCore.
        /// </summary>
        const int GWL_STYLE = -16;
        const int WS_CHILD = 0x40000000;
        const int WS_CLIPSIBLINGS = 0x04000000;
        const int WS_CLIPCHILDREN = 0x02000000;
        /// <summary>
        /// Combined, these make SetWindowPos ignore position and size so only the Z order changes.
        /// </summary>
        const int SWP_NOSIZE = 0x0001;
        const int SWP_NOMOVE = 0x0002;

        /// <summary>
        /// Message ids the container window receives and WndProc switches on; each carries a string
        /// pointer in wParam and an integer or second string in lParam.
        /// </summary>
        const int WM_SIGN_SELECTED_INDEX_CHANGED = 1033;
        const int WM_SIGN_CONFIG_CHANGED = 1034;
        const int WM_SIGN_NODE_CHANGED = 1035;
        const int WM_SIGN_NEW_OBJECT = 1036;
        const int WM_SIGN_OBJECT_REMOVED = 1037;
        const int WM_SIGN_RENAME_OBJECT = 1038;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern int SetParent(IntPtr hwnd, IntPtr Parent);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern int MoveWindow(IntPtr hwnd, int x, int y, int cx, int cy, int update);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern int UpdateWindow(IntPtr hwnd);
        [DllImport("user32.dll", EntryPoint = "GetWindowLong", CharSet = CharSet.Auto)]
        internal static extern int GetWindowLong(IntPtr hwnd, int lOffset);
        [DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Auto)]
        internal static extern int SetWindowLong(IntPtr hwnd, int lOffset, int lValue);


      #region SLImageOverlay external functions
       
        /// <summary>
        /// All exports use cdecl and take the pointer from CreateContainerWnd as their first
        /// argument.
        /// </summary>
        [DllImport("SLImageOverlay.dll",CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern IntPtr  CreateContainerWnd(IntPtr  hwndParent);

        [DllImport("SLImageOverlay.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern IntPtr  GetContainerWnd(IntPtr Mem); 

        [DllImport("SLImageOverlay.dll",CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern  void   DeleteContainerWnd(IntPtr Mem);

        /// <summary>
        /// Ansi marshalling passes these strings as single-byte char pointers.
        /// </summary>
        [DllImport("SLImageOverlay.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern  void SetXMLConfigStream(IntPtr  Mem, string strXML, string strXMLDir);

        [DllImport("SLImageOverlay.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern  void RestoreSavedXMLConfigStream(IntPtr  Mem);

        // Use this function to specify the background bimap that has to be used
        [DllImport("SLImageOverlay.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern  void   UseImage(IntPtr  Mem,string File);

        [DllImport("SLImageOverlay.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern  bool   ReadConfig(IntPtr  Mem,string File);

        [DllImport("SLImageOverlay.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern  bool   WriteConfig(IntPtr  Mem,string File);

        [DllImport("SLImageOverlay.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern  void   SelectElement(IntPtr  Mem,int nIndex);

        [DllImport("SLImageOverlay.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern  void   SetElementAttrib(IntPtr  Mem,int nIndex,string strAttrib,string strAttribValue,bool bUpdateContainerElement);

        // Specific form of SetElementAttrib that uses the id to locate the element (node)
        [DllImport("SLImageOverlay.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void SetElementAttribById(IntPtr Mem, string id, string strAttrib, string strAttribValue, bool bUpdateContainerElement);

        [DllImport("SLImageOverlay.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void UpdateNode(IntPtr Mem,string id, string strXML);

        // Creates a new mark, mark's type is defined in strType
        // function returns the new index of the mark
        [DllImport("SLImageOverlay.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int    NewObject(IntPtr Mem,string strType,string strPath, string strParam);

        /// <summary>
        /// The bool is the native result and is passed through unchanged by the wrapper.
        /// </summary>
        [DllImport("SLImageOverlay.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern bool RemoveObject(IntPtr Mem,int nIndex, bool DeleteFromSource);

        [DllImport("SLImageOverlay.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void ShowOrigSize(IntPtr Mem,bool bOrigSize);

        [DllImport("SLImageOverlay.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void InsertObjectAtIndex(IntPtr Mem, int nIndex, string szXML);

        [DllImport("SLImageOverlay.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void MoveObjectToPos(IntPtr Mem,string id, string szAnchor, int xSize, int ySize);

        #endregion

        /// <summary>
        /// Used only with the SWP flags above for Z-order changes.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter,
           int x, int y, int cx, int cy, int flags);

        /// <summary>
        /// Zero is the Win32 HWND_TOP value, placing the window above its siblings.
        /// </summary>
        IntPtr HWND_TOP = IntPtr.Zero; 
        /// <summary>
        /// Raises the container above sibling windows without moving or resizing it, since
        /// SWP_NOSIZE and SWP_NOMOVE make the zero coordinates ignored.
        /// </summary>
        public void BringClientToTop()
        {
            if (m_hwndContainer != null)
            {
                SetWindowPos(m_hwndContainer,
                             HWND_TOP,
                             0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE); 
            }
        }

        /// <summary>
        /// Sends synchronously to the container; the long arguments are explicitly converted to
        /// IntPtr, which throws OverflowException in a 32-bit process for values outside the int
        /// range.
        /// </summary>
        public void SendWinMessage(uint theMsg, long wParam, long lParam)
        {
            SendMessageA(m_hwndContainer, theMsg, (IntPtr)wParam, (IntPtr)lParam);
        }

        /// <summary>
        /// The argument is an IntPtr, so this resolves to the static user32 SetFocus import, not to
        /// itself; the previous focus handle is discarded.
        /// </summary>
        public void SetFocus()
        {
            SetFocus(m_hwndContainer);
        }

        /// <summary>
        /// Paths requested before the native object exists, applied once in BuildWindowCore.
        /// </summary>
        string _strImageOnOpen;
        string _strConfigOnOpen;

        /// <summary>
        /// Notifications are enabled from construction, so WndProc relays messages as soon as the
        /// window exists.
        /// </summary>
        public WaterSignImageContainerHost(WaterMark slWSWpf)
        {
            m_wsWPF = slWSWpf;
            this.NotyfyControl = true;
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            // Reset first so that if CreateContainerWnd throws, the pointer stays zero and the
            // wrappers keep storing paths as pending.
            m_pContainer=IntPtr.Zero;
            try
            {
                 m_pContainer = CreateContainerWnd(hwndParent.Handle);
                 m_hwndContainer = GetContainerWnd(m_pContainer);

                 // Config is applied before the image; both calls now reach the export because the
                 // pointer is set, unless CreateContainerWnd returned zero, in which case the
                 // paths are stored again.
                 if (_strConfigOnOpen != null)
                     this.ReadConfig(_strConfigOnOpen);
                 if (_strImageOnOpen != null)
                     this.UseImage(_strImageOnOpen);
            }
            catch (Exception e)
            {
                string message = e.Message;
                // Rethrows the original exception so window creation fails in WPF with its stack
                // intact.
                throw;
            }

            // Moves the native window under the WPF parent; SetWindowLong then replaces the whole
            // style value, so only the child and clipping bits remain.
            SetParent(m_hwndContainer, hwndParent.Handle);
            GetWindowLong(m_hwndContainer, GWL_STYLE);
            SetWindowLong(m_hwndContainer, GWL_STYLE, WS_CHILD | WS_CLIPSIBLINGS | WS_CLIPCHILDREN);

            BringClientToTop();
            // Wrapping with this ties the handle to the host object; WPF treats the returned
            // handle as the hosted child.
            var HWndHost = new HandleRef(this, m_hwndContainer);
            
            return HWndHost;
        }

        /// <summary>
        /// When false, WndProc ignores the container messages and leaves them unhandled.
        /// </summary>
        public bool NotyfyControl 
        { get; set; }


        /// <summary>
        /// Routed command handler that sends a fixed message and fixed parameters to the container.
        /// </summary>
        private void Plus_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SendWinMessage(101, 12, 1);
        }

        /// <summary>
        /// Drops the first line when the text begins with an XML declaration; for "&lt;?xml
        /// version=\"1.0\"?&gt;\n&lt;a/&gt;" it returns "&lt;a/&gt;", and with no newline IndexOf
        /// gives -1, so the start index is 0 and the whole text is kept, trimmed.
        /// </summary>
        private string RemoveXMLHeader(string xmlBlock)
        {
            if (xmlBlock == null)
                return xmlBlock;

            if (xmlBlock.StartsWith("<?xml"))
                return xmlBlock.Substring(xmlBlock.IndexOf("\n")+1).Trim();

            return xmlBlock;
        }
        /// <summary>
        /// Always returns zero; unmatched messages keep handled false so HwndHost's default
        /// processing still runs.
        /// </summary>
        protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            handled = false;
            if (NotyfyControl)
            {
                try
                {
                    switch (msg)
                    {
                        case (WM_SIGN_SELECTED_INDEX_CHANGED):     // Index changed
                            {
                                // Set selected index
                                string s = Marshal.PtrToStringAuto(wParam);
                                // lParam holds the newly selected index.
                                int nIndex = lParam.ToInt32();
                                // comapre nodes and if they are different just update 
                                if (m_wsWPF.CompareNodes(m_wsWPF.XMLObject, s) != 0)
                                {
                                    if (m_wsWPF.XMLObject != null)
                                    {
                                        // Same ID with different content means the selected object
                                        // itself was edited, so saving is enabled.
                                        if (m_wsWPF.GetCurrentID(m_wsWPF.XMLObject) == m_wsWPF.GetCurrentID(s))
                                        {
                                            m_wsWPF.m_btnSaveSettings.IsEnabled = true;
                                        }
                                    }                               
                                    // The XML is stored before SelectItem and UpdateDS so both see
                                    // the new node.
                                    m_wsWPF.XMLObject = s;
                                    m_wsWPF.SelectItem(nIndex, false);
                                    m_wsWPF.UpdateDS();
                                }
                                handled = true;
                                break;
                            }
                        case (WM_SIGN_CONFIG_CHANGED):      // Sign config changed
                            {
                                // notify form that configuration changed because of some changes in the container
                                // form needs to update the visible controls
                                string xml = Marshal.PtrToStringAuto(wParam);
                                // Here lParam is a second string pointer, the working directory,
                                // stored before SetXMLStream is called.
                                string xmlWorkDir = Marshal.PtrToStringAuto(lParam);
                                m_wsWPF.m_strXMLWorkDir = xmlWorkDir;
                                m_wsWPF.SetXMLStream(xml);
                                m_wsWPF.UpdateDS();
                                handled = true;
                            }
                            break;
                        case (WM_SIGN_NODE_CHANGED):        // Node changed
                            {
                                string xml = Marshal.PtrToStringAuto(wParam);
                                int index = lParam.ToInt32();
                                // Applied only to the current selection; with SelectedIndex 2, a
                                // change reported for index 3 is ignored but still marked handled.
                                if (m_wsWPF.XMLObject!= xml && index == m_wsWPF.SelectedIndex)
                                {
                                    m_wsWPF.XMLObject = xml;
                                    m_wsWPF.UpdateDS();
                                    m_wsWPF.m_btnSaveSettings.IsEnabled = true;
                                }
                                handled = true;
                            }
                            break;
                        case (WM_SIGN_NEW_OBJECT):
                            {
                                string szXML = Marshal.PtrToStringAuto(wParam);
                                // lParam is the index the container gave the new object.
                                int nNewIndex = lParam.ToInt32();
                                m_wsWPF.NewObjectInserted(szXML, nNewIndex);
                                m_wsWPF.UpdateDS();
                                handled = true;
                            }
                            break;
                        case (WM_SIGN_OBJECT_REMOVED):
                            {
                                // For removal the roles are swapped: lParam is a count and wParam
                                // the removed object's ID.
                                int nActualCount = lParam.ToInt32();
                                string szObjectID = Marshal.PtrToStringAuto(wParam);
                                m_wsWPF.ObjectRemoved(nActualCount, szObjectID);
                                m_wsWPF.UpdateDS();
                                handled = true;
                            }
                            break;
                        case (WM_SIGN_RENAME_OBJECT):
                            {
                                string newXML = Marshal.PtrToStringAuto(wParam);
                                int index = lParam.ToInt32();
                                // The renamed node's XML replaces XMLObject before ObjectRenamed
                                // runs for that index.
                                m_wsWPF.XMLObject = newXML;
                                m_wsWPF.ObjectRenamed(index);
                                m_wsWPF.UpdateDS();
                                handled = true;
                            }
                            break;
                    }

                }
                catch (Exception)
                {
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Releases nothing; the native object is freed only through DeleteImageContainer.
        /// </summary>
        protected override void DestroyWindowCore(HandleRef hwnd)
        {
        }

        /// <summary>
        /// Zeroing the pointer makes repeat calls do nothing and makes later ReadConfig or UseImage
        /// calls store their path as pending.
        /// </summary>
        public void DeleteImageContainer()
        {
            if (m_pContainer != IntPtr.Zero)
            {
                DeleteContainerWnd(m_pContainer);
                m_pContainer = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Returns the native result when the container exists; otherwise remembers the path for
        /// BuildWindowCore and returns false.
        /// </summary>
        public bool ReadConfig(string File)
        {
            if (m_pContainer != IntPtr.Zero)
                return ReadConfig(m_pContainer, File);
            _strConfigOnOpen = File;
            return false;
        }

        /// <summary>
        /// True only means the path was forwarded; the export returns no load result.
        /// </summary>
        public bool UseImage(string File)
        {
            if (m_pContainer != IntPtr.Zero)
            {
                UseImage(m_pContainer, File);
                return true;
            }
            _strImageOnOpen = File;
            return false;
        }

        /// <summary>
        /// Forwards the current pointer with no zero check, unlike ReadConfig, UseImage and
        /// UpdateNode.
        /// </summary>
        public void SelectElement(int nIndex)
        {
            SelectElement(m_pContainer, nIndex);
        }

        public void SetElementAttrib(int nIndex,string strAttrib,string strAttribValue,bool bUpdateContainerElement)
        {
            SetElementAttrib(m_pContainer, nIndex, strAttrib, strAttribValue, bUpdateContainerElement);
        }

        public void SetElementAttribById(string id, string strAttrib, string strAttribValue, bool bUpdateContainerElement)
        {
            SetElementAttribById(m_pContainer, id, strAttrib, strAttribValue, bUpdateContainerElement);
        }

        /// <summary>
        /// Before creation or after deletion the update is dropped, not stored as pending.
        /// </summary>
        public void UpdateNode(string id, string strXML)
        {
            if (m_pContainer != IntPtr.Zero)
                UpdateNode(m_pContainer, id, strXML);
        }

        /// <summary>
        /// Returns the index the export gives the new object.
        /// </summary>
        public int NewObject(string strType, string strPath,string strParam)
        {
            return NewObject(m_pContainer, strType, strPath,strParam);
        }

        public bool RemoveObject(int nIndex, bool bDeleteFromSource)
        {
            return RemoveObject(m_pContainer, nIndex, bDeleteFromSource);
        }

        public  void InsertObjectAtIndex(int nIndex, string szXML)
        {
            InsertObjectAtIndex(m_pContainer, nIndex, szXML);
        }

        public void ShowOrigSize(bool bOrigSize)
        {
            ShowOrigSize(m_pContainer,bOrigSize);
        }


        public void MoveObjectToPos(string id, string szAnchor, int xSize, int ySize)
        {
            MoveObjectToPos(m_pContainer, id, szAnchor, xSize, ySize);
        }

        /// <summary>
        /// ExactSpelling binds to the ANSI entry point by its exact name.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageA", CharSet = CharSet.Auto, ExactSpelling = true)]
        static extern IntPtr SendMessageA(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        static extern IntPtr SetFocus(IntPtr hWnd);    }
}
