/*
 * Exercises SLFtpConnectionSSL against a local FTPS server whose root folder can also be read on
 * disk, so each remote step is checked by looking at the file system directly. Every call returns
 * success as a bool and fills status and description through ref parameters, and the description
 * becomes the assertion message. The main test runs one order of calls on a single connection:
 * connect, create a directory, upload, list, rename, read the size, delete, close.
 */
using System;
using System.IO;
using System.Security;
using FtpPublishing;
using Xunit;

namespace JaldaVo.Tests
{
    public class FtpPublishingTests
    {
        private static readonly string User = Environment.GetEnvironmentVariable("FTPS_TEST_USER");
        /// <summary>
        /// ServerDir is the server's root folder as seen on local disk; the tests combine it with
        /// remote paths to check the results.
        /// </summary>
        private static readonly string ServerDir = Environment.GetEnvironmentVariable("FTPS_TEST_DIR");

        private static SecureString Secure(string s)
        {
            SecureString ss = new SecureString();
            foreach (char c in s)
            {
                ss.AppendChar(c);
            }
            return ss;
        }

        private static bool Connect(SLFtpConnectionSSL ftp, string password, ref int nStatus, ref string sDesc)
        {
            // int.Parse throws when the variable is missing; only FtpsFact tests call this, and
            // those are skipped when the port is unset.
            int nPort = int.Parse(Environment.GetEnvironmentVariable("FTPS_TEST_PORT"));
            return ftp.GetFtpConnection("ftp://127.0.0.1/", User, Secure(password), nPort, true, ref nStatus, ref sDesc);
        }

        [FtpsFact]
        public void Publishes_a_file_over_ftps()
        {
            SLFtpConnectionSSL ftp = new SLFtpConnectionSSL();
            int nStatus = 0;
            string sDesc = "", sData = "";
            Assert.True(Connect(ftp, Environment.GetEnvironmentVariable("FTPS_TEST_PASSWORD"), ref nStatus, ref sDesc), sDesc);

            // Eight hex digits of a new Guid give each run its own directory, so folders left by
            // earlier runs do not clash.
            string sDir = "pub" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.True(ftp.CreateDirectory(sDir, ref nStatus, ref sDesc, false), sDesc);
            Assert.True(Directory.Exists(Path.Combine(ServerDir, sDir)));

            string sLocal = Path.GetTempFileName();
            byte[] content = new byte[10000];
            new Random(7).NextBytes(content);
            File.WriteAllBytes(sLocal, content);
            long nReported = 0;
            // Only the last reported sent count is kept, and it must equal the 10000 bytes written
            // once the upload completes.
            ftp.UploadCallback = (nRead, nSent, nTotal, data) => nReported = nSent;
            ftp.SetCallbackData(1);
            Assert.True(ftp.UploadFile(sLocal, sDir + "/a.jpg", ref sData, ref nStatus, ref sDesc), sDesc);
            File.Delete(sLocal);
            Assert.Equal(content.Length, nReported);
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(ServerDir, sDir, "a.jpg")));

            Assert.True(ftp.ListDirectory(sDir, ref sData, ref nStatus, ref sDesc), sDesc);
            Assert.Contains("a.jpg", sData);

            // The new name has no directory, yet b.jpg appears in sDir next to the old file.
            Assert.True(ftp.RenameFile(sDir + "/a.jpg", "b.jpg", ref nStatus, ref sDesc), sDesc);
            Assert.True(File.Exists(Path.Combine(ServerDir, sDir, "b.jpg")));

            long nSize = 0;
            Assert.True(ftp.GetFileSize(sDir + "/b.jpg", ref nSize, ref nStatus, ref sDesc), sDesc);
            Assert.Equal(content.Length, nSize);

            Assert.True(ftp.DeleteFile(sDir + "/b.jpg", ref sData, ref nStatus, ref sDesc), sDesc);
            Assert.False(File.Exists(Path.Combine(ServerDir, sDir, "b.jpg")));
            ftp.CloseConnection();
        }

        [Fact]
        public void Listing_without_a_server_reply_is_no_success()
        {
            SLFtpConnectionSSL ftp = new SLFtpConnectionSSL();
            int nStatus = 0;
            string sDesc = "", sData = "";
            // Nothing listens on port 1 of this machine.
            Assert.False(ftp.GetFtpConnection("ftp://127.0.0.1/", "user", Secure("pw"), 1, true, ref nStatus, ref sDesc));

            // With no connection every listing call returns false, DirectoryIsEmpty included, so
            // false there does not mean the directory has entries.
            Assert.False(ftp.ListDirectory("pub", ref sData, ref nStatus, ref sDesc));
            Assert.False(ftp.DirectoryIsEmpty("pub", ref nStatus, ref sDesc));
            Assert.False(ftp.GetDirectoryList("pub", ref sData, ref nStatus, ref sDesc));
        }

        [FtpsFact]
        public void Wrong_password_gives_false_and_the_servers_code()
        {
            SLFtpConnectionSSL ftp = new SLFtpConnectionSSL();
            int nStatus = 0;
            string sDesc = "";
            Assert.False(Connect(ftp, "wrong", ref nStatus, ref sDesc));
            // 530 is the FTP reply for a failed login, and it is passed back through nStatus.
            Assert.Equal(530, nStatus);
        }
    }
}
