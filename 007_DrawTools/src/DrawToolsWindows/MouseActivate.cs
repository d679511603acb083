namespace DrawToolsWindows
{
    /// <summary>
    /// Answers to the Windows WM_MOUSEACTIVATE message.
    /// </summary>
    public enum MouseActivate
    {
        /// <summary>
        /// The window is not activated and the mouse message is kept.
        /// </summary>
        MA_NOACTIVATE = 3
    }
}
