// Stands in for HwndExtensions' Host.HwndHostPresenter: a FrameworkElement that shows the HwndHost
// it is given as its only child and disposes it when disposed.
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace HwndExtensions.Host
{
    public class HwndHostPresenter : FrameworkElement, IDisposable
    {
        private HwndHost _hwndHost;

        public HwndHost HwndHost
        {
            get { return _hwndHost; }
            set
            {
                if (_hwndHost == value)
                    return;
                if (_hwndHost != null)
                {
                    RemoveVisualChild(_hwndHost);
                    RemoveLogicalChild(_hwndHost);
                }
                _hwndHost = value;
                if (_hwndHost != null)
                {
                    AddLogicalChild(_hwndHost);
                    AddVisualChild(_hwndHost);
                }
                InvalidateMeasure();
            }
        }

        protected override int VisualChildrenCount
        {
            get { return _hwndHost == null ? 0 : 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (_hwndHost == null)
                throw new ArgumentOutOfRangeException("index");
            return _hwndHost;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (_hwndHost == null)
                return new Size();
            _hwndHost.Measure(availableSize);
            return _hwndHost.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (_hwndHost != null)
                _hwndHost.Arrange(new Rect(finalSize));
            return finalSize;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _hwndHost != null)
                _hwndHost.Dispose();
        }
    }
}
