/*
 * Wraps a given HwndHost in an HwndHostPresenter and records the newest instance in a static
 * field; disposing with disposing true also disposes the hosted HwndHost.
 */
using System;
using System.Windows.Interop;
using HwndExtensions.Host;

namespace JaldaVo
{
    public class HostWindow : HwndHostPresenter
    {
        public static HostWindow lastHostWindow;
        public HostWindow(HwndHost theWindow) {
            this.HwndHost = theWindow;
            RegisterToAppShutdown();
            lastHostWindow = this;
        }
        private void RegisterToAppShutdown() {
        }

        private void OnShutdownStarted(object sender, EventArgs e) {
            this.Dispose();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) { this.HwndHost?.Dispose(); }
        }
    }
}
