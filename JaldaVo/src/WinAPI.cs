using System;
using System.Runtime.InteropServices;

namespace JaldaVo
{
    internal static class WinAPI
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern UIntPtr LocalSize(IntPtr hMem);

        /// <summary>
        /// Returns the block's size in bytes, or 0 on failure. The reason for a failure is
        /// available from Marshal.GetLastWin32Error.
        /// </summary>
        internal static ulong HGlobalSize(IntPtr hMem) // having this method as a wrapper avoids all the ugly casts in the using class
        {
            return (LocalSize(hMem)).ToUInt64();
        }

    }

}
