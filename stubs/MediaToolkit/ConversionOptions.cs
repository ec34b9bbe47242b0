// Stands in for MediaToolkit's ConversionOptions: only the seek position.
using System;

namespace MediaToolkit.Options
{
    public class ConversionOptions
    {
        public TimeSpan? Seek { get; set; }
    }
}
