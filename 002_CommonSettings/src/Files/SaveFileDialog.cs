namespace CommonSettings.Files
{
    public enum SaveType
    {
        Open,
        Import,
        Save,
        SaveAs,
        Export,
        Merge,
        Image,
        Text,
        Config,
        /// <summary>
        /// Count of the values above, not a real save type; keep it last.
        /// </summary>
        SaveTypeCount,
    }

    /// <summary>
    /// Numeric values may be stored or compared, so keep existing numbers when adding members.
    /// </summary>
    public enum FileExtensionType
    {
        Unknown = 0x0000,//Used as a default / error occurred
		/// <summary>
		/// .mcd
		/// </summary>
		Valronia = 0x0001,
        Symbol = 0x0002, //.sym
        Linestyle = 0x0003,//.sty
        Plotsheet = 0x0004,//.ptm
        DXF = 0x0005,//.dxf
        TRI = 0x0006,//.tri
        INI = 0x0007,//.ini
        /// <summary>
        /// comma
        /// </summary>
        CSV = 0x0008,//.csv
        AS5 = 0x0009,//.as5
        XML = 0x000a,//.xml
        Setout = 0x000b,//.seo
        /// <summary>
        /// any of the supported image formats
        /// </summary>
        Image = 0x000c,//.bmp, .gif, jpg, .jpeg, .pcx, .png, .svg, .thumb, .tif, .tiff, .ico
        /// <summary>
        /// .svg
        /// </summary>
        SVG = 0x000d,
    }
}
