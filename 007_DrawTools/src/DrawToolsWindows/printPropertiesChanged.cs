namespace DrawToolsWindows
{
    /// <summary>
    /// Raised by ucPrintBar when a print setting (printer, paper, margins, orientation) changes,
    /// so the preview can be drawn again.
    /// </summary>
    public delegate void printPropertiesChanged();
}
