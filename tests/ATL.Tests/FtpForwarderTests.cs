/*
 * Runs one end-to-end session against a live FTPS server described by the FTPS_TEST_* environment
 * variables. It calls the bridge's FTP functions as the host does, with raw pointers and ANSI
 * strings. It checks that a wrong password fails with status 530, then logs in, creates a uniquely
 * named folder, uploads random bytes and compares them with the copy on the server's disk. Finally
 * it checks that progress reached the host, lists the folder, and closes and frees the connection.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using JaldaVo.Tests;
using Xunit;

namespace ATL.Tests
{
    public class FtpForwarderTests
    {
        /// <summary>
        /// Marshal.StringToHGlobalAnsi copies the string into unmanaged memory in the system ANSI
        /// code page with a terminating zero. The cast gives the sbyte* that the bridge functions
        /// take.
        /// </summary>
        private static unsafe sbyte* Ansi(string s) => (sbyte*)Marshal.StringToHGlobalAnsi(s);

        // The host's calls: the connection lives in the FtpPublishManaged slot; codes come back
        // through the host's int, texts through its strings (the stand-in host keeps none).
        [FtpsFact]
        public unsafe void The_host_publishes_a_file_over_ftps_through_the_bridge()
        {
            int nPort = int.Parse(Environment.GetEnvironmentVariable("FTPS_TEST_PORT"));
            string sServerDir = Environment.GetEnvironmentVariable("FTPS_TEST_DIR");
            sbyte* host = Ansi("ftp://127.0.0.1/"), user = Ansi(Environment.GetEnvironmentVariable("FTPS_TEST_USER"));
            // 16 bytes of stack hold the connection. This memory lives only as long as this
            // method, so the connection is closed and freed by the method's last two calls.
            long* slot = stackalloc long[2];
            FtpPublishManaged* ftp = Module1.CreateFtpConnection((FtpPublishManaged*)slot);
            int nStatus = 0;

            Assert.False(Module1.OpenFtpConnection(ftp, host, user, Ansi("wrong"), nPort, true, &nStatus, null));
            // 530 is the FTP reply for "not logged in", passed back through nStatus.
            Assert.Equal(530, nStatus);
            Assert.True(Module1.OpenFtpConnection(ftp, host, user, Ansi(Environment.GetEnvironmentVariable("FTPS_TEST_PASSWORD")), nPort, true, &nStatus, null));
            Assert.True(Module1.CheckFtpConnected(ftp));

            // Eight random hex digits keep reruns from colliding with folders left on the server
            // by earlier runs.
            string sDir = "pub" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.True(Module1.CreateFtpDirectory(ftp, Ansi(sDir), &nStatus, null, false));
            Assert.True(Module1.IsFtpDirectoryEmpty(ftp, Ansi(sDir), &nStatus, null));
            string sLocal = Path.GetTempFileName();
            byte[] content = new byte[10000];
            // Seed 7 makes the 10000 bytes identical on every run.
            new Random(7).NextBytes(content);
            File.WriteAllBytes(sLocal, content);
            // 1234 is the marker that the progress check below expects to see in the host's calls.
            Module1.SetFtpCallbackData(ftp, (void*)1234);
            // 10000 bytes go out as blocks of 4096, 4096 and 1808. That is why the progress check
            // expects 1808 with a total of 10000.
            Assert.True(Module1.UploadFtpFile(ftp, Ansi(sLocal), Ansi(sDir + "/a.jpg"), null, &nStatus, null));
            File.Delete(sLocal);
            // Reads the upload directly from the server's folder on the local disk, so the server
            // must share this machine's file system.
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(sServerDir, sDir, "a.jpg")));
            // The progress of each 4096-byte block reached the host with its callback data.
            lock (Module1.HostCalls)
                Assert.Contains(Module1.HostCalls, c => c.StartsWith("FtpUploadProgress 1234 1808 10000 "));

            Assert.True(Module1.ListFtpDirectory(ftp, Ansi(sDir), null, &nStatus, null));
            // The folder reported empty before the upload now holds a.jpg, so the same query must
            // answer false.
            Assert.False(Module1.IsFtpDirectoryEmpty(ftp, Ansi(sDir), &nStatus, null));
            Module1.CloseFtpConnection(ftp);
            Module1.FreeFtpConnection(ftp);
        }
    }
}
