using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using JaldaVo;
using JaldaVo.Utils;
using Xunit;

namespace JaldaVo.Tests
{
    public class MediaCenterTests
    {
        // The preview of a queued image: 80 pixels wide, the height kept in proportion, and a lower
        // quality gives a smaller JPEG.
        [Fact]
        public void ImageResizing_saves_a_smaller_jpeg_in_proportion()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mc" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string src = Path.Combine(dir, "src.png");
                using (var bmp = new Bitmap(400, 300))
                {
                    for (int x = 0; x < 400; x++)
                        for (int y = 0; y < 300; y++)
                            bmp.SetPixel(x, y, Color.FromArgb((x * 7) % 256, (y * 13) % 256, (x * y) % 256));
                    bmp.Save(src, ImageFormat.Png);
                }
                string low = Path.Combine(dir, "low.jpg"), high = Path.Combine(dir, "high.jpg");
                new ImageResizing(src).Resize(80, 0).Quality(20).Save(low, true);
                new ImageResizing(src).Resize(80, 0).Quality(95).Save(high, true);

                using (var img = Image.FromFile(low))
                {
                    Assert.Equal(80, img.Width);
                    Assert.Equal(60, img.Height);
                    Assert.Equal(ImageFormat.Jpeg.Guid, img.RawFormat.Guid);
                }
                Assert.True(new FileInfo(low).Length < new FileInfo(high).Length);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // Only "local" points the media-center caller at this machine; any other value leaves the
        // address unset, so the configured service is used.
        [Fact]
        public void MCSync_takes_only_the_local_address()
        {
            MCSync.SetAdress("http://elsewhere.example/");
            Assert.Null(MCSync.GetAdress());
            MCSync.SetAdress("local");
            Assert.Equal("localhost", MCSync.GetAdress().Host);
        }
    }
}
