using System.Runtime.InteropServices;

namespace JaldaVo
{
    /// <summary>
    /// The host object the page sees as "external" (window.external). A page call
    /// external.InvokeCallback(function, param) is handed to the control, which passes it on to
    /// the host's callback.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class SLWebViewChromeBridge
    {
        private readonly SLWebView2Ctrl _ctrl;

        public SLWebViewChromeBridge(SLWebView2Ctrl ctrl)
        {
            _ctrl = ctrl;
        }

        public void InvokeCallback(string sFunction, string sParam)
        {
            _ctrl.InvokeCallback(sFunction, sParam);
        }
    }
}
