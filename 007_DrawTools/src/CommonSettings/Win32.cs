/*
 * Holds Win32 message numbers and a copy-data structure for exchanging window messages with native
 * code through interop.
 */
using System;
using System.Runtime.InteropServices;

namespace CommonSettings
{
    [ComVisible(false)]
    public class Win32
    {
        public const int WM_CLOSE = 0x0010;
        public const int BN_CLICKED = 245;
        public const int WM_COPYDATA = 74;
        /// <summary>
        /// Computed at compile time as 522 + 6, giving 528.
        /// </summary>
        public const int WM_CLICKONMAINFORM = 522 + 6;
        public const int WM_CLOSEFORM = 132;
        public const int WM_PAINT = 15;
        public const int WHEEL_DELTA = 120; // Value for rolling one detent
        public const int WM_COMMAND = 273;

        ~Win32()
        {
        }

        /// <summary>
        /// Keep the field order: it mirrors the native COPYDATASTRUCT sent with WM_COPYDATA and is
        /// marshaled sequentially.
        /// </summary>
        public struct CopyDataStruct : IDisposable
        {
            public IntPtr dwData;
            /// <summary>
            /// Byte count of the buffer that lpData points to.
            /// </summary>
            public int cbData;
            public IntPtr lpData;
            public void Dispose()
            {
            }
        }
    }
}
