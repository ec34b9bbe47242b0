using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace JaldaVo.Utils
{
    /// <summary>
    /// Fluent resize of an image file: new ImageResizing(file).Resize(w, h).Quality(q).Save(path).
    /// A size of 0 keeps the aspect ratio from the other side; the result is saved as JPEG.
    /// </summary>
    public class ImageResizing
    {
        private readonly string _file;
        private int _width;
        private int _height;
        private long _quality = 90;

        public ImageResizing(string file)
        {
            _file = file;
        }

        public ImageResizing Resize(int width, int height)
        {
            _width = width;
            _height = height;
            return this;
        }

        public ImageResizing Quality(int quality)
        {
            _quality = Math.Max(0, Math.Min(100, quality));
            return this;
        }

        /// <summary>Writes the JPEG; an existing file is replaced only when overwrite is set.</summary>
        public void Save(string path, bool overwrite)
        {
            if (!overwrite && File.Exists(path))
                throw new IOException(path + " exists");
            using (var src = Image.FromFile(_file))
            {
                int w = _width, h = _height;
                if (w <= 0 && h <= 0) { w = src.Width; h = src.Height; }
                else if (w <= 0) w = Math.Max(1, (int)Math.Round((double)src.Width * h / src.Height));
                else if (h <= 0) h = Math.Max(1, (int)Math.Round((double)src.Height * w / src.Width));
                using (var dst = new Bitmap(w, h))
                {
                    using (var g = Graphics.FromImage(dst))
                    {
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.DrawImage(src, 0, 0, w, h);
                    }
                    var codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
                    using (var prms = new EncoderParameters(1))
                    {
                        prms.Param[0] = new EncoderParameter(Encoder.Quality, _quality);
                        dst.Save(path, codec, prms);
                    }
                }
            }
        }
    }
}
