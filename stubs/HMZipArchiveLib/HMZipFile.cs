// Stands in for HMZipArchiveLib's HMZipFile: a zip file on disk, read and changed through
// System.IO.Compression.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace HMZipArchiveLib
{
    public class HMZipFile
    {
        public HMZipFile(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }

        /// <summary>The number of entries in the zip.</summary>
        public int GetNoEntries()
        {
            using (ZipArchive zip = ZipFile.OpenRead(FileName))
                return zip.Entries.Count;
        }

        /// <summary>
        /// Renames each entry whose full name is longer than nMaxLen: its file name (without the
        /// extension) is cut so the full name fits, and "~1", "~2", ... keep the names unique.
        /// </summary>
        public void ShortenEntryNamesTo(int nMaxLen)
        {
            using (ZipArchive zip = ZipFile.Open(FileName, ZipArchiveMode.Update))
            {
                var names = new HashSet<string>(zip.Entries.Select(e => e.FullName));
                foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.Name.Length > 0 && e.FullName.Length > nMaxLen).ToList())
                {
                    string folder = entry.FullName.Substring(0, entry.FullName.Length - entry.Name.Length);
                    string extension = Path.GetExtension(entry.Name);
                    string stem = Path.GetFileNameWithoutExtension(entry.Name);
                    string name = null;
                    for (int n = 0; name == null || names.Contains(name); n++)
                    {
                        string suffix = n == 0 ? "" : "~" + n;
                        int keep = System.Math.Max(1, nMaxLen - folder.Length - extension.Length - suffix.Length);
                        name = folder + stem.Substring(0, System.Math.Min(keep, stem.Length)) + suffix + extension;
                    }
                    ZipArchiveEntry renamed = zip.CreateEntry(name);
                    renamed.LastWriteTime = entry.LastWriteTime;
                    using (Stream from = entry.Open())
                    using (Stream to = renamed.Open())
                        from.CopyTo(to);
                    entry.Delete();
                    names.Remove(entry.FullName);
                    names.Add(name);
                }
            }
        }
    }
}
