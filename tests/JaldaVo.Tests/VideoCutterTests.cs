using System;
using System.IO;
using System.Threading;
using JaldaVo;
using Xunit;

namespace JaldaVo.Tests
{
    public class VideoCutterTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "vc" + Guid.NewGuid().ToString("N"));

        public VideoCutterTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        // Cancel in the cutter: KillMyProcess ends a conversion that would run for a minute, so the
        // waiting CustomCommand returns.
        [Fact]
        public void KillMyProcess_stops_a_running_conversion()
        {
            string outp = Path.Combine(dir, "long.m4v");
            var engine = new VideoCutterEngine();
            var running = new ManualResetEventSlim();
            engine.ConvertProgressEvent += (s, e) => running.Set();
            var worker = new Thread(() =>
            {
                try { engine.CustomCommand("-re -f lavfi -i testsrc=duration=60:size=160x120:rate=10 -vcodec libx264 -pix_fmt yuv420p \"" + outp + "\""); }
                catch (Exception) { }
            }) { IsBackground = true };
            worker.Start();
            Assert.True(running.Wait(20000));

            // KillMyProcess waits for the process to end, so it must come back before the minute is up.
            var kill = new Thread(engine.KillMyProcess) { IsBackground = true };
            kill.Start();

            Assert.True(kill.Join(10000) && worker.Join(10000), "the conversion still runs");
        }
    }
}
