/*
 * Carries four bitmap versions of one image together with its numeric ID and a reload flag, as a
 * plain public data holder with no behavior.
 */
using static System.Net.Mime.MediaTypeNames;
using System.Windows;
using System.Windows.Media.Imaging;

namespace JaldaVo
{
    internal class ProgressInfo
    {
        public BitmapSource _SrcUnfiltered;
        public BitmapSource _SrcScaled;
        public BitmapSource _OrigPic;
        public BitmapSource _FilteredPic;

        public long ImageID { get; set; }
        public bool ReloadOnly { get; set; }

        public ProgressInfo()
        {

        }

        private static object synchObj = new object();

    }
}
