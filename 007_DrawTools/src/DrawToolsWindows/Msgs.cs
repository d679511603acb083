namespace DrawToolsWindows
{
    /// <summary>
    /// The Windows message numbers that the main form's message filter and window procedure
    /// act on.
    /// </summary>
    public enum Msgs
    {
        WM_PAINT = 0x000F,
        WM_ACTIVATEAPP = 0x001C,
        WM_MOUSEACTIVATE = 0x0021,
        WM_COPYDATA = 0x004A,
        WM_NCHITTEST = 0x0084,
        WM_LBUTTONUP = 0x0202,
        WM_RBUTTONUP = 0x0205,
        WM_MOUSEWHEEL = 0x020A,
        WM_PARENTNOTIFY = 0x0210,
        WM_APP = 0x8000
    }
}
