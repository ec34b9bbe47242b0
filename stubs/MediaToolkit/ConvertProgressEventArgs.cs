// Stands in for MediaToolkit's ConvertProgressEventArgs: the progress ffmpeg reports.
using System;

namespace MediaToolkit
{
    public class ConvertProgressEventArgs : EventArgs
    {
        public ConvertProgressEventArgs(TimeSpan processed, TimeSpan total)
        {
            ProcessedDuration = processed;
            TotalDuration = total;
        }

        public TimeSpan ProcessedDuration { get; private set; }
        public TimeSpan TotalDuration { get; private set; }
    }
}
