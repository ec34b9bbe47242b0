// Stands in for MediaToolkit's MediaFile and Metadata (with the Rotation of the patched fork the callers use).
using System;

namespace MediaToolkit.Model
{
    public class MediaFile
    {
        public string Filename { get; set; }
        public Metadata Metadata { get; internal set; }
    }

    public class Metadata
    {
        public TimeSpan Duration { get; internal set; }
        /// <summary>Null when the file has no video stream.</summary>
        public Video VideoData { get; internal set; }

        public class Video
        {
            /// <summary>Clockwise rotation in degrees: 0, 90, 180 or 270.</summary>
            public int Rotation { get; internal set; }
        }
    }
}
