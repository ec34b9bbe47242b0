using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using HMZipArchiveLib;
using Xunit;

namespace ATL.Tests
{
    public class ZipArchiveTests
    {
        [Fact]
        public unsafe void The_bridge_counts_and_shortens_the_entries_of_its_zip_file()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                zip.CreateEntry("Urlaub/Sonnenuntergang.jpg");
                zip.CreateEntry("a.txt");
            }
            // The native half kept the zip file in a GCHandle at +0 of the wrapper.
            GCHandle handle = GCHandle.Alloc(new HMZipFile(path));
            int* archive = stackalloc int[2];
            archive[0] = (int)GCHandle.ToIntPtr(handle);
            archive[1] = 0;
            try
            {
                Assert.Equal(2, Module1.GetZipEntryCount((ZipArchiveM*)archive));
                Module1.ShortenZipEntryNames((ZipArchiveM*)archive, 12);
                using (ZipArchive zip = ZipFile.OpenRead(path))
                    Assert.Equal(new[] { "Urlaub/S.jpg", "a.txt" }, zip.Entries.Select(e => e.FullName).OrderBy(n => n, StringComparer.Ordinal));
            }
            finally
            {
                handle.Free();
                File.Delete(path);
            }
        }
    }
}
