namespace DrawTools.MenuSupport
{
    /// <summary>
    /// Indexes into the main form's state-of-controls flags, filled from the active tool and the
    /// job before the menus and tool bars are enabled to match.
    /// </summary>
    public static class ControlStateFlags
    {
        public const int MCDMngGetIsSurfaceActive = 0;
        public const int LayerMngIsSelected = 1;
        public const int TheLayersDirty = 2;
        public const int IsPointerClass = 3;
        public const int IsClipString = 4;
    }
}
