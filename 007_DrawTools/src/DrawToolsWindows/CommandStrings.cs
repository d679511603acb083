namespace DrawToolsWindows
{
    /// <summary>
    /// Names of the commands the Windows layer sends to the main form and the drawing area.
    /// </summary>
    public static class CommandStrings
    {
        /// <summary>
        /// Main form: repaint the form (MainFormBase.SendCommand).
        /// </summary>
        public const string Refresh = "Refresh";

        /// <summary>
        /// Drawing area: the active tool reloads all its data.
        /// </summary>
        public const string ReloadAll = "ReloadAll";

        /// <summary>
        /// Main form: the image of a menu item (MainFormWindows.SendCommand(command, data)).
        /// </summary>
        public const string getImage = "getImage";
    }
}
