/*
 * Holds a settable event name on a routed event, and pairs an image id with a rating.
 */
using System.Windows;

namespace JaldaVo
{
    public class SLEventArgs : RoutedEventArgs
    {
        public string EventName { get; set; }
        public SLEventArgs() 
        {
        }
    }

    public class SelectedImage
    {
        public SelectedImage(int nID)
        {
            id = nID;
        }
        public int id { get; set; }
        public int Rating { get; set; }
    }
}
