/*
 * Builds a two-entry zip with System.IO.Compression, then drives the bridge's archive functions on
 * it through a raw pointer. It checks the shortened names by reopening the file with ZipFile, and
 * the finally block frees the path string and deletes the file even when an assertion fails.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

namespace ATL.Tests
{
    public class ZipArchiveTests
    {
        [Fact]
        public unsafe void The_bridge_opens_its_zip_file_counts_and_shortens_the_entries_and_closes_it()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                zip.CreateEntry("Urlaub/Sonnenuntergang.jpg");
                zip.CreateEntry("a.txt");
            }
            // Eight bytes of stack hold the ZipArchiveM object. InitZipArchive sets it up before
            // OpenZipArchive uses it.
            int* archive = stackalloc int[2];
            IntPtr pPath = Marshal.StringToHGlobalAnsi(path);
            Module1.InitZipArchive((ZipArchiveM*)archive);
            Module1.OpenZipArchive((ZipArchiveM*)archive, (sbyte*)pPath);
            try
            {
                Assert.Equal(2, Module1.GetZipEntryCount((ZipArchiveM*)archive));
                // With a limit of 12, "Urlaub/Sonnenuntergang.jpg" (26 characters) becomes
                // "Urlaub/S.jpg", exactly 12 characters, keeping the folder and the extension.
                // "a.txt" (5 characters) stays as it is.
                Module1.ShortenZipEntryNames((ZipArchiveM*)archive, 12);
                using (ZipArchive zip = ZipFile.OpenRead(path))
                    Assert.Equal(new[] { "Urlaub/S.jpg", "a.txt" }, zip.Entries.Select(e => e.FullName).OrderBy(n => n, StringComparer.Ordinal));
                Module1.CloseZipArchive((ZipArchiveM*)archive);
                Assert.True(Module1.IsZipArchiveEmpty((ZipArchiveM*)archive));
            }
            finally
            {
                Marshal.FreeHGlobal(pPath);
                File.Delete(path);
            }
        }
    }
}
