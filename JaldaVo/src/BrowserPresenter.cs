/*
 * Hosts a WPF WebBrowser as the presenter's HwndHost, sized 1 by 1 at construction, and disposes
 * that host when the presenter is disposed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using HwndExtensions.Host;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace JaldaVo {
  public class BrowserPresenter : HwndHostPresenter {

    public BrowserPresenter() {
      WebBrowser wb = new WebBrowser();
      HwndHost = wb;
      ((WebBrowser)HwndHost).Width = 1;
      ((WebBrowser)HwndHost).Height = 1;
      RegisterToAppShutdown();
    }

    private void RegisterToAppShutdown() {
    }

    private void OnShutdownStarted(object sender, EventArgs e) {
      Dispose();
    }

    /// <summary>
    /// Disposes the hosted browser only when disposing is true; the null-conditional call covers an
    /// unset HwndHost.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        HwndHost?.Dispose();
      }
    }
  }
}
