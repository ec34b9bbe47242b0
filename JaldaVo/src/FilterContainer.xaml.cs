/*
 * Lists FilterWindow items and keeps each item's native window clipped to this control's on-screen
 * area. A class handler, registered once in the static constructor, hears the ScrollChanged event
 * of every ScrollViewer in the application. On each such scroll, every live FilterContainer
 * recomputes its bounds in root-visual coordinates and passes them to every item's ClipWnd, and a
 * size change of the list does the same. Instances are held through weak references, so the static
 * list does not keep closed controls alive.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media;

namespace JaldaVo
{
	/// <summary>
	/// Interaction logic for FilterContainer.xaml
	/// </summary>
	public partial class FilterContainer : UserControl
	{
		/// <summary>
		/// Shared by all instances and guarded by locking on itself; entries whose control has been
		/// collected are pruned on each scroll.
		/// </summary>
		private static readonly List<WeakReference> instances = new List<WeakReference>();

		static FilterContainer()
		{
			EventManager.RegisterClassHandler(typeof(ScrollViewer), ScrollViewer.ScrollChangedEvent,
				new ScrollChangedEventHandler(OnAnyScroll));
		}

		private static void OnAnyScroll(object sender, ScrollChangedEventArgs e)
		{
			var live = new List<FilterContainer>();
			// Live controls are copied out under the lock and handled after it is released, so
			// ClipWnd calls never run while the lock is held.
			lock (instances)
			{
				instances.RemoveAll(w => !(w.Target is FilterContainer));
				foreach (var w in instances)
				{
					var c = w.Target as FilterContainer;
					if (c != null) live.Add(c);
				}
			}
			foreach (var c in live)
			{
				c.ScrollHandler(sender, e);
			}
		}

		public FilterContainer()
		{
			this.InitializeComponent();

			// scroll
			lock (instances)
			{
				instances.Add(new WeakReference(this));
			}
		}

		public void Add(IntPtr wnd, int Panel)
		{
			FilterWindow filterWindow = new FilterWindow(wnd, Panel);
			// clip
			RectangleGeometry rectangleGeometry = new RectangleGeometry();
			// The holder is drawn only inside x 30 to 130 and y 55 to 85 of its own coordinate
			// space.
			rectangleGeometry.Rect = new Rect(30, 55, 100, 30);
			filterWindow.FilterWndHolder.Clip = rectangleGeometry;

            this.FilterList.Items.Add(filterWindow);
        }

		private void ScrollHandler(object sender, ScrollChangedEventArgs e)
		{
			var source = PresentationSource.FromVisual(this);
			if (source == null || source.RootVisual == null)
				return;
			var root = source.RootVisual;
			var controlSize = new Point(this.RenderSize.Width, this.RenderSize.Height);
			var controlOffset = new Point(this.Padding.Left, this.Padding.Right);
			Rect controlBounds = this.TransformToAncestor(root).TransformBounds(
				new Rect(controlOffset.X, controlOffset.Y, controlSize.X, controlSize.Y));

			// Add only inserts FilterWindow objects, so this cast holds for every item added
			// through it.
			foreach (var item in this.FilterList.Items)
			{
                ((FilterWindow)item).ClipWnd(controlBounds, this.scrollViewer);
			}
		}


		private void FilterList_OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			var root = PresentationSource.FromVisual(this).RootVisual;
			var controlSize = new Point(this.RenderSize.Width, this.RenderSize.Height);
			var controlOffset = new Point(this.Padding.Left, this.Padding.Right);
			Rect controlBounds = this.TransformToAncestor(root).TransformBounds(
				new Rect(controlOffset.X, controlOffset.Y, controlSize.X, controlSize.Y));

			foreach (var item in this.FilterList.Items)
			{
                ((FilterWindow)item).ClipWnd(controlBounds, scrollViewer);
			}
		}
	}
}
