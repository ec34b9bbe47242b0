using System;
using System.Diagnostics;
using System.Globalization;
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

        private static string Tool(string program, string arguments)
        {
            var startInfo = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var process = Process.Start(startInfo))
            {
                process.ErrorDataReceived += (s, e) => { };
                process.BeginErrorReadLine();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        // The cut of VideoCutter.doConvert: the command line it builds for a start of 1000 ms and a
        // length of 2000 ms gives a clip of two seconds out of a four-second one.
        [Fact]
        public void Cut_through_CustomCommand_has_the_length_of_the_cut()
        {
            string clip = Path.Combine(dir, "clip.mp4"), outp = Path.Combine(dir, "i1.conv.m4v");
            Tool("ffmpeg", "-nostdin -v error -f lavfi -i testsrc=duration=4:size=160x120:rate=10 -pix_fmt yuv420p \"" + clip + "\"");
            double startPos = 1000, playTime = 2000;

            using (var engine = new VideoCutterEngine())
            {
                string sCmdLine = string.Format(new CultureInfo("en-US"),
                    @"-ss {2} -i ""{0}"" -vcodec libx264 -pix_fmt yuv420p -t {3} ""{1}""",
                    clip, outp, Math.Round(startPos / 1000, 3), Math.Round(playTime / 1000));
                engine.CustomCommand(sCmdLine);
            }

            string duration = Tool("ffprobe", "-v error -show_entries format=duration -of csv=p=0 \"" + outp + "\"");
            Assert.Equal(2.0, double.Parse(duration.Trim(), CultureInfo.InvariantCulture), 1);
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
