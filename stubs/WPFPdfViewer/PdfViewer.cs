// Stands in for WPFPdfViewer's PdfViewer: a UserControl that shows a PDF file, here through the
// WebView2 browser's own PDF view.
using System;
using System.IO;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Wpf;

namespace WPFPdfViewer
{
    public class PdfViewer : UserControl
    {
        private readonly WebView2 _view = new WebView2();

        public PdfViewer()
        {
            Content = _view;
        }

        public void LoadFile(string path)
        {
            _view.Source = new Uri(Path.GetFullPath(path));
        }
    }
}
