using System;


namespace CommonSettings
{
    /// <summary>
    /// Common win32 structures and constants
    /// </summary>
    public class Win32
    {
        #region window constants

        // windows messages for window menu
        // see http://msdn.microsoft.com/en-us/library/windows/desktop/ms646360(v=vs.85).aspx
        public const int WM_CLOSE = 0x0010;

        public const int BN_CLICKED = 245;
        public const int WM_COPYDATA = 74;
        public const int WM_CLICKONMAINFORM = 528;
        public const int WM_CLOSEFORM = 132;
        public const int WM_PAINT = 15;
        
        // used to identify scrollwheel movement 
        // when processing windows messages (used to correct surveymap sometimes)
        public const int WHEEL_DELTA = 120;
        
        public const int WM_COMMAND = 273;

        #endregion

        ~Win32()
        {
        }

        #region Structs
        /// <summary>
        /// Field order and types must match the native COPYDATASTRUCT that WM_COPYDATA carries.
        /// Reordering them breaks marshaling.
        /// </summary>
        public struct CopyDataStruct : IDisposable
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;

            public void Dispose()
            {
                
            }
        }
        #endregion
    }
}
