using System;
using System.Diagnostics;

namespace JaldaVo
{
    /// <summary>
    /// Program log: each call writes one line with the time and the text to the trace listeners.
    /// </summary>
    public static class TraceLog
    {
        public static void Log(string text, object sender = null)
        {
            Write(sender == null ? text : string.Format("{0}: {1}", sender.GetType().Name, text));
        }

        public static void Trace2Log(string text)
        {
            Write(text);
        }

        public static void Logger(string text)
        {
            Write(text);
        }

        private static void Write(string text)
        {
            Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}", DateTime.Now, text));
        }
    }
}
