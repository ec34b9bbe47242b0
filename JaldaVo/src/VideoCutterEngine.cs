/*
 * Extends the MediaToolkit engine so its running FFmpeg process can be killed and awaited, with
 * any exception ignored.
 */
using System;
using MediaToolkit;

namespace JaldaVo
{
    public class VideoCutterEngine : Engine
    {
        public void KillMyProcess() {
            try
            {
                if (this.FFmpegProcess != null)
                {
                    this.FFmpegProcess.Kill();
                    this.FFmpegProcess.WaitForExit();
                }
            }
            catch (Exception) { }
        }
    }
}
