/*
 * Provides two ways to search a WPF element tree for a descendant, and a converter between WPF
 * units and physical pixels. The converter scales by the ratio between the primary screen's
 * working area in pixels and the same area in WPF units. HeightWidth is a plain pair of doubles.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;


namespace JaldaVo
{
    static class UIChildFinder
    {
        /// <summary>
        /// Searches depth-first over visual children only, returning the first child of type T
        /// whose Name equals childName, or the first child of type T at all when childName is null
        /// or empty. Returns null when parent is null.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject { if (parent == null) { return null; }

            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                T childType = child as T;

                // Recursion happens only through children that are not T. A T whose name does not
                // match is neither returned nor searched below.
                if (childType == null)
                {
                    foundChild = FindChild<T>(child, childName);
                    if (foundChild != null)
                        break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    var frameworkElement = child as FrameworkElement;
                    // If the child's name is set for search
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    foundChild = (T)child;
                    break;
                }
            }
            return foundChild;
        }


        /// <summary>
        /// Checks the direct visual children first, then the logical children. Every
        /// FrameworkElement that does not match goes into a queue, and each queued element is then
        /// searched recursively in order until one search finds a match. Children that are not
        /// FrameworkElements are skipped together with their subtrees. It returns null when parent
        /// or childName is null. For example, if a Grid has a non-matching Border whose child is
        /// the named TextBox, the Border is queued and the recursive call finds the TextBox.
        /// </summary>
        public static T RecursiveFindChildByName<T>(FrameworkElement parent, string childName) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }
            if (childName == null)
            {
                return null;
            }
            var dp = parent as DependencyObject;
            if (dp == null)
            {
                return null;
            }
            T foundChild = null;
            Collection<FrameworkElement> projectedOnItem = new Collection<FrameworkElement>();
            int childrenCount = VisualTreeHelper.GetChildrenCount(dp);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(dp, i) as DependencyObject;
                if (child is FrameworkElement)
                {
                    FrameworkElement forEachFrameworkElement = child as FrameworkElement;
                    if (forEachFrameworkElement != null)
                    {
                        if (forEachFrameworkElement is T && forEachFrameworkElement.Name == childName)
                        {
                            foundChild = forEachFrameworkElement as T;
                            break;
                        }
                        else
                            projectedOnItem.Add(forEachFrameworkElement);
                    }
                }
            }
            foreach (var forEachChild in LogicalTreeHelper.GetChildren(dp))
            {
                var forEachFrameworkElement = forEachChild as FrameworkElement;
                if (forEachFrameworkElement != null)
                {
                    if (forEachFrameworkElement is T && forEachFrameworkElement.Name == childName)
                    {
                        foundChild = forEachFrameworkElement as T;
                        break;
                    }
                    else if (projectedOnItem.IndexOf(forEachFrameworkElement) < 0)
                    {
                        projectedOnItem.Add(forEachFrameworkElement);
                    }
                }
            }
            while (projectedOnItem.Count > 0 && foundChild == null)
            {
                DependencyObject item = RecursiveFindChildByName<T>(projectedOnItem[0], childName) as DependencyObject;
                if (item != null)
                {
                    var fe = item as FrameworkElement;
                    if (fe != null)
                    {
                        if (fe is T && fe.Name == childName)
                        {
                            foundChild = fe as T;
                            break;
                        }
                    }
                }
                // The head is dropped after each search, so the loop ends when the queue is empty
                // or a match has been found.
                projectedOnItem.RemoveAt(0);
            }
            return foundChild;
            }
        }

        class HeightWidth
            {
            public double Height { get; set; }
            public double Width { get; set; }
        }

    /// <summary>
    /// Both directions use horizontal scaling and ignore targetType, parameter and culture. The
    /// input goes through Convert.ToInt32, which rounds fractional values and throws on non-numeric
    /// input.
    /// </summary>
    public class PointsToPixConverter : System.Windows.Data.IValueConverter
    {
        public double PointsToPixels(double wpfPoints, LengthDirection direction)
        {
            if (direction == LengthDirection.Horizontal)
            {
                // For example, with a 1920-pixel working area that WPF reports as 1536 units (125%
                // scaling), 100 points becomes 100 * 1920 / 1536 = 125 pixels.
                return wpfPoints * System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width / System.Windows.SystemParameters.WorkArea.Width;
            }
            else
            {
                return wpfPoints * System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height / System.Windows.SystemParameters.WorkArea.Height;
            }
        }

        public double PixelsToPoints(int pixels, LengthDirection direction)
        {
            if (direction == LengthDirection.Horizontal)
            {
                return pixels * System.Windows.SystemParameters.WorkArea.Width / System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
            }
            else
            {
                return pixels * System.Windows.SystemParameters.WorkArea.Height / System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
            }
        }

        public enum LengthDirection
        {
            /// <summary>
            /// Vertical is 0, so a default LengthDirection takes the height branch in both methods.
            /// </summary>
            Vertical,
            Horizontal
        }
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return PixelsToPoints(System.Convert.ToInt32(value), LengthDirection.Horizontal);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is rounded to an int before scaling, so fractional points are lost.
            return PointsToPixels(System.Convert.ToInt32(value), LengthDirection.Horizontal);
        }

    }
}
