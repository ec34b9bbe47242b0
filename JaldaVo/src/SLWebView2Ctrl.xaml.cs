/*
 * Hosts a WebView2 browser inside a WPF user control and reports browser events to a host through
 * a delegate that receives a single long value. Construction creates the browser and places it in
 * the grid, but real setup waits for the Loaded event. Setup then gets a shared environment from
 * SLWebView2Environment, attaches event handlers, exposes a host object to page script and marks
 * the control ready. A state field moves from 0 (pending) to 1 (ready) or 2 (failed), and
 * Navigate, ExecuteScriptFunction and the readiness queries all check it. An address requested
 * before the control is ready is remembered and loaded once setup succeeds, and CloseWebView
 * removes the browser and releases the shared environment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace JaldaVo
{
    //------------------------------------------------------------------------------
    // Class Name:	    SLWebView2Ctrl
    // Namespace : 	    JaldaVo
    //------------------------------------------------------------------------------
    public partial class SLWebView2Ctrl : UserControl
    {
        //--------------------------------------------------------------------------
        // Class Name:	    SLWebView2CallbackData
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        public class SLWebView2CallbackData
        {
            /// <summary>
            /// Host-side value kept with the call data; this control only sets it to 0 in the
            /// constructor and never reads it.
            /// </summary>
            public long m_pWebViewHostClass;
            /// <summary>
            /// Name of the event being reported, written by InvokeCallback just before the delegate
            /// runs, for example OnDOMContentLoaded.
            /// </summary>
            public string m_sFunction = "";
            /// <summary>
            /// Event argument as text; the two event handlers in this control both pass 1.
            /// </summary>
            public string m_sParam = "";

            public SLWebView2CallbackData()
            {
                m_pWebViewHostClass = 0;
                m_sFunction = "";
                m_sParam = "";
            }
        }

        /// <summary>
        /// The callback receives only the long held in m_pCallbackData, so the function name and
        /// parameter travel through m_CallbackData rather than as arguments.
        /// </summary>
        public delegate void SLWebView2Callback(long pSLWebView2CallbackData);

        /// <summary>
        /// Last address passed to Navigate, kept so that InitializeAsync can navigate to it once
        /// the browser becomes ready.
        /// </summary>
        private string? _navAddress;
        /// <summary>
        /// Initialization state: 0 until InitializeAsync finishes, 1 after success, 2 after any
        /// exception during setup.
        /// </summary>
        private int _nWebViewInitialized;
        /// <summary>
        /// Host delegate raised by InvokeCallback; while it is null, events are dropped.
        /// </summary>
        public SLWebView2Callback? m_pWebView2Callback;
        /// <summary>
        /// Value handed to the callback; 0 turns callbacks off, which PrepareCloseWebView and
        /// CloseWebView both rely on.
        /// </summary>
        public long m_pCallbackData;
        public SLWebView2CallbackData m_CallbackData;
        public Microsoft.Web.WebView2.Wpf.WebView2? webView;
        private string _sWebViewLanguage = "";
        /// <summary>
        /// Message of the exception that moved the state to 2, handed out by HasWebView2InitFailed.
        /// </summary>
        private string _sInitError = "";

        //--------------------------------------------------------------------------
        // Function Name:	 coreWebView2
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        public CoreWebView2? coreWebView2
        {
            get
            {
                // After CloseWebView the browser is gone, so callers get null here instead of an
                // exception.
                if (webView == null)
                {
                    return null;
                }
                // WebView2 leaves CoreWebView2 null until EnsureCoreWebView2Async has completed,
                // so this can still be null while the state is 0.
                return webView.CoreWebView2;
            }
        }

        //--------------------------------------------------------------------------
        // Function Name:	 IsInitialized
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        public new bool IsInitialized()
        {
            // Hides FrameworkElement.IsInitialized with a method that returns true once setup has
            // ended, whether it succeeded (1) or failed (2); IsBrowserReady is the check for a
            // usable browser.
            if (_nWebViewInitialized == 0)
            {
                return false;
            }
            return true;
        }

        //--------------------------------------------------------------------------
        // Function Name:	 SLWebView2Ctrl
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        public SLWebView2Ctrl(string sBrowserLanguageISO = "")
        {
            _nWebViewInitialized = 0;
            m_pWebView2Callback = null;
            // Language passed on to the shared environment; an empty string lets the environment
            // fall back to the first non-empty language any control asked for.
            _sWebViewLanguage = sBrowserLanguageISO;
            m_CallbackData = new SLWebView2CallbackData();
            InitializeComponent();

            // The browser control is created and added to the grid at once, but its core is only
            // created in InitializeAsync after Loaded fires.
            webView = new Microsoft.Web.WebView2.Wpf.WebView2();
            m_Grid.Children.Add(webView);
            // Setup depends on the control being loaded into a visual tree, so a control that is
            // never shown stays in state 0.
            this.Loaded += new RoutedEventHandler(DlgLoaded);
        }

        //--------------------------------------------------------------------------
        // Function Name:	 SLWebView2Ctrl
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        public SLWebView2Ctrl()
        {
            // Behaves like the other constructor called with an empty language.
            _nWebViewInitialized = 0;
            m_pWebView2Callback = null;
            _sWebViewLanguage = "";
            m_CallbackData = new SLWebView2CallbackData();
            InitializeComponent();

            webView = new Microsoft.Web.WebView2.Wpf.WebView2();
            m_Grid.Children.Add(webView);
            this.Loaded += new RoutedEventHandler(DlgLoaded);
        }

        //--------------------------------------------------------------------------
        // Function Name:	 ~SLWebView2Ctrl
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        ~SLWebView2Ctrl()
        {
        }

        //--------------------------------------------------------------------------
        // Function Name:	 PrepareCloseWebView
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        public void PrepareCloseWebView()
        {
            // Stops further callbacks without touching the browser, since InvokeCallback skips the
            // delegate while this value is 0.
            m_pCallbackData = 0;
        }


        //--------------------------------------------------------------------------
        // Function Name:	 CloseWebView
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        public void CloseWebView()
        {
            // Callbacks are turned off before teardown, the same way PrepareCloseWebView does it.
            m_pCallbackData = 0;
            // The null check makes a second call harmless, so the environment use count is
            // released at most once per control.
            if (webView != null)
            {
                m_Grid.Children.Remove(webView);
                webView.Dispose();
                webView = null;
                // Drops this control's use of the shared environment; the last release also closes
                // the cache lock file.
                SLWebView2Environment.ReleaseWebView2Environment();
            }
        }

        //--------------------------------------------------------------------------
        // Function Name:	 DlgLoaded
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        private void DlgLoaded(object sender, RoutedEventArgs e)
        {
            // InitializeAsync is async void and catches its own exceptions, so this handler
            // returns before the browser is ready.
            InitializeAsync();
        }

        //--------------------------------------------------------------------------
        // Function Name: Navigate
        // Namespace :    JaldaVo
        //--------------------------------------------------------------------------
        public void Navigate(string navAddress)
        {
            if (webView == null)
            {
                return;
            }
            // Stored even when the browser is not ready; for example, Navigate called right after
            // construction is carried out once the state becomes 1.
            _navAddress = navAddress;
            if (_nWebViewInitialized == 1)
            {
                webView.CoreWebView2.Navigate(_navAddress);
            }
        }

        //--------------------------------------------------------------------------
        // Function Name: InvokeCallback
        // Namespace :    JaldaVo
        //--------------------------------------------------------------------------
        public void InvokeCallback(string sFunction, string sParam)
        {
            // Both a delegate and a non-zero data value are required; after PrepareCloseWebView or
            // CloseWebView this call does nothing.
            if (m_pWebView2Callback != null && m_pCallbackData != 0)
            {
                // The name and parameter go into the single shared m_CallbackData object, so each
                // call overwrites the values of the previous one.
                m_CallbackData.m_sFunction = sFunction;
                m_CallbackData.m_sParam = sParam;
                try
                {
                    // Exceptions thrown by the host callback are swallowed, so a failing host does
                    // not break the browser event that triggered it.
                    m_pWebView2Callback(m_pCallbackData);
                }
                catch (System.Exception ex)
                {
                }
            }
        }

        //--------------------------------------------------------------------------
        // Function Name: IsBrowserReady
        // Namespace :    JaldaVo
        //--------------------------------------------------------------------------
        public bool IsBrowserReady()
        {
            // Ready means the browser still exists and setup succeeded; after CloseWebView this
            // returns false even though the state stays 1.
            if (webView != null && _nWebViewInitialized == 1)
            {
                return true;
            }
            return false;
        }

        //--------------------------------------------------------------------------
        // Function Name: HasWebView2InitFailed
        // Namespace :    JaldaVo
        //--------------------------------------------------------------------------
        public bool HasWebView2InitFailed(ref string sError)
        {
            // Cleared on entry, so callers see an empty error when setup has not failed or is
            // still running.
            sError = "";
            // Only state 2 counts as failed; state 0, still initializing, also returns false.
            bool bResult = (webView != null && _nWebViewInitialized == 2);
            if (bResult)
            {
                sError = _sInitError;
            }
            return bResult;
        }

        //--------------------------------------------------------------------------
        // Function Name: ExecuteScriptFunction
        // Namespace :    JaldaVo
        //--------------------------------------------------------------------------
        public Task<string> ExecuteScriptFunction(string sFunctionName, params object[] parameters)
        {
            if (webView != null && _nWebViewInitialized == 1)
            {
                // Builds a call expression from the function name, in which each string argument
                // is serialized as a JSON object with one string property.
                string script = sFunctionName + "(";
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i] is string)
                    {
                        string parameter = parameters[i] as string;

                        // Example: the argument He said "hi" becomes {"string":"He said \"hi\""},
                        // so the page function receives an object and reads its string property,
                        // and quotes or backslashes in the text cannot break the script.
                        string jsonString = "{" + $"\"string\":{JsonConvert.SerializeObject(parameter)}" + "}";
                        script += jsonString;

                        // A separator goes between arguments, so two strings produce name({...},
                        // {...});.
                        if (i < parameters.Length - 1)
                        {
                            script += ", ";
                        }
                    }
                }
                script += ");";
                // Returns the library's task, which completes with the script's result encoded as
                // a JSON string.
                return webView.CoreWebView2.ExecuteScriptAsync(script);
            }
            else
            {
                // Calling before the state is 1, or after CloseWebView, throws at once rather than
                // returning a faulted task.
                throw new Exception("WebView not initialized!");
            }
        }

        //--------------------------------------------------------------------------
        // Function Name:	 GetIntValue
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        public bool GetIntValue(string sValue, out int nVal)
        {
            bool bResult = true;
            nVal = 0;
            try
            {
                // The invariant culture makes parsing independent of the user's locale; for
                // example, 42 gives true and 42, while 4.2 or a value outside the Int32 range
                // throws and yields false with 0.
                nVal = Convert.ToInt32(sValue, CultureInfo.InvariantCulture);
            }
            catch (System.Exception ex)
            {
                bResult = false;
            }
            return bResult;
        }

        //--------------------------------------------------------------------------
        // Function Name:	 GetDoubleValue
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        public bool GetDoubleValue(string sValue, out double dVal)
        {
            bool bResult = true;
            dVal = 0.0;
            try
            {
                // Example: 1.5 parses to 1.5 whatever the user's locale is, while text that is not
                // a number yields false and leaves 0.0.
                dVal = Convert.ToDouble(sValue, CultureInfo.InvariantCulture);
            }
            catch (System.Exception ex)
            {
                bResult = false;
            }
            return bResult;
        }

        //--------------------------------------------------------------------------
        // Function Name:	 InitializeAsync
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        private async void InitializeAsync()
        {
            try
            {
                // Awaits the shared environment; controls that start setup at the same time share
                // one creation, and this control's language only matters if it triggers that
                // creation.
                var wvEnv = await SLWebView2Environment.GetWebView2Environment(_sWebViewLanguage);
                // Creates the browser core in that environment; an exception here or in any later
                // step moves the state to 2 through the catch below.
                await webView.EnsureCoreWebView2Async(wvEnv);

                var settings = webView.CoreWebView2.Settings;

                // handle web messages
                webView.CoreWebView2.WebMessageReceived += OnWebMessageReceived;
                // handle permission requests
                webView.CoreWebView2.PermissionRequested += OnPermissionRequested;
                // handle script dialogs
                webView.CoreWebView2.ScriptDialogOpening += OnScriptDialogOpening;
                webView.CoreWebView2.WebResourceRequested += OnWebResourceRequested;
                webView.CoreWebView2.WebResourceResponseReceived += OnWebResourceResponseReceived;
                // Completed navigation and DOM readiness are the two browser events passed on to
                // the host through InvokeCallback.
                webView.CoreWebView2.NavigationCompleted += OnNavigationCompleted;
                webView.CoreWebView2.DOMContentLoaded += OnDOMContentLoaded;
                // Exposes a bridge object to page script under the name external; the bridge is
                // given a reference to this control.
                webView.CoreWebView2.AddHostObjectToScript("external", new SLWebViewChromeBridge(this));

                // Page scripts get window.external set to the synchronous proxy of that host
                // object, so calls on it block until the host returns.
                string script = "window.external = window.chrome.webview.hostObjects.sync.external";
                // Registered before any navigation, so it runs when each later document is
                // created, ahead of the page's own scripts.
                await webView.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(script);
                // Set last, after every handler and the script are in place, so Navigate and
                // ExecuteScriptFunction only go ahead against a fully set-up browser.
                _nWebViewInitialized = 1;
            }
            catch (System.Exception ex)
            {
                // Any failure in environment creation or setup ends in state 2, with its message
                // kept for HasWebView2InitFailed.
                _nWebViewInitialized = 2;
                _sInitError = ex.Message;
                try
                {
                    // When no runtime is found, the download page is opened with the system's
                    // default handler; errors from that attempt are ignored.
                    if(!WebView2Install.IsWebView2Installed())
                    {
                        var startInfo = new System.Diagnostics.ProcessStartInfo("https://developer.microsoft.com/microsoft-edge/webview2/#download-section");
                        System.Diagnostics.Process.Start(startInfo);
                    }
                }
                catch(System.Exception ex2)
                {
                }
            }

            // Loads an address that was requested while setup was still running; nothing is loaded
            // after a failure.
            if (_nWebViewInitialized == 1 && !string.IsNullOrEmpty(_navAddress))
            {
                webView.CoreWebView2.Navigate(_navAddress);
            }
        }

        //--------------------------------------------------------------------------
        // Function Name:	 OnWebMessageReceived
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        private void OnWebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs args)
        {
        }

        //--------------------------------------------------------------------------
        // Function Name:	 OnPermissionRequested
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        private void OnPermissionRequested(object sender, CoreWebView2PermissionRequestedEventArgs e)
        {
        }

        //--------------------------------------------------------------------------
        // Function Name:	 OnScriptDialogOpening
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        private void OnScriptDialogOpening(object sender, CoreWebView2ScriptDialogOpeningEventArgs e)
        {
        }

        //--------------------------------------------------------------------------
        // Function Name:	 OnWebResourceRequested
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        private void OnWebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs e)
        {
        }

        //--------------------------------------------------------------------------
        // Function Name:	 OnWebResourceResponseReceived
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        private void OnWebResourceResponseReceived(object sender, CoreWebView2WebResourceResponseReceivedEventArgs e)
        {
            var reqq = e.Request;
            var resp = e.Response;
        }

        //--------------------------------------------------------------------------
        // Function Name:	 OnNavigationCompleted
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        private void OnNavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Reports each completed navigation to the host with parameter 1, without checking
            // whether it succeeded.
            InvokeCallback("OnNavigationCompleted", "1");
        }

        //--------------------------------------------------------------------------
        // Function Name:	 OnDOMContentLoaded
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        private void OnDOMContentLoaded(object sender, CoreWebView2DOMContentLoadedEventArgs e)
        {
            // Reports that the current document's DOM has been parsed, again with parameter 1.
            InvokeCallback("OnDOMContentLoaded", "1");
        }

        //--------------------------------------------------------------------------
        // Function Name:	 SetGridSize
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        public void SetGridSize(double dWidth, double dHeight)
        {
            // Sets explicit grid dimensions; the browser follows through OnGridSizeChanged once
            // the grid's size actually changes.
            m_Grid.Width = dWidth;
            m_Grid.Height = dHeight;
        }

        //--------------------------------------------------------------------------
        // Function Name:	 OnGridSizeChanged
        // Namespace : 	    JaldaVo
        //--------------------------------------------------------------------------
        private void OnGridSizeChanged(object sender, SizeChangedEventArgs ev)
        {
            if (webView != null)
            {
                // Copies the grid's new size to the browser so both stay the same size; does
                // nothing after CloseWebView.
                webView.Width = ev.NewSize.Width;
                webView.Height = ev.NewSize.Height;
            }
        }
    }
}
