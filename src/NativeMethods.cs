using System;
using System.Runtime.InteropServices;
using System.Text;

namespace XwaInstallerManager
{
    internal static class NativeMethods
    {
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr StrFormatByteSizeW(long qdw, StringBuilder pszBuf, int cchBuf);

        /// <summary>
        /// Formats a size the way Explorer shows it, e.g. "1.50 MB".
        /// </summary>
        public static string StrFormatByteSize(long size)
        {
            var buffer = new StringBuilder(32);
            StrFormatByteSizeW(size, buffer, buffer.Capacity);
            return buffer.ToString();
        }
    }
}
