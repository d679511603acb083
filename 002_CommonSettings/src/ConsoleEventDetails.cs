namespace CommonSettings
{
    /// <summary>
    /// Console ids of the buttons 161 to 163 that the lathe tool editor shows as its first three
    /// folder buttons (insert shape, approach angle, version); see SymbolLathe.IsToolEditFolderVisible.
    /// </summary>
    public enum ConsoleEventDetails
    {
        Redo = 161,
        Undo = 162,
        View = 163
    }
}
