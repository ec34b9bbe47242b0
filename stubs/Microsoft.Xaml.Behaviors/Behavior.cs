// Stands in for Microsoft.Xaml.Behaviors' Behavior<T>: the AssociatedObject and OnAttached that
// JaldaVo's behaviors use.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        protected virtual void OnAttached()
        {
        }
    }
}
