/*
 * An MCItem with a Visible property that notifies through SetField and starts as
 * Visibility.Visible, the enum default.
 */
using System.Net.Http;
using System.Windows;

namespace JaldaVo
{
    internal class MediaCenterSyncItem : MCItem
    {
        public MediaCenterSyncItem()
        {
        }

        
        public Visibility Visible { get { return _visible; } set { SetField("Visible", ref _visible, value); } }
        private Visibility _visible;
    }
}
