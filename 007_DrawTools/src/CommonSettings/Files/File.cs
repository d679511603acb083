using System.Drawing;
using System.Windows.Forms;

// enum SaveType
// enum FileExtensionType
// delegate BackupEventHandler
// delegate LoadEventHandler
// delegate OpenFileEventHandler
// delegate SaveEventHandler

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
        /// Count of the members above; it stays last so it equals the number of save types and can
        /// size arrays indexed by SaveType.
        /// </summary>
        SaveTypeCount
    }


    /// <summary>
    /// Unknown is 0, so a default or unset FileExtensionType reads as Unknown.
    /// </summary>
    public enum FileExtensionType
    {
        Unknown,
        Valronia,   // .mcd
        Symbol,    // .sym
        Linestyle,    // .lsd
        Plotsheet, // .psd
        DXF,       // .dxf
        TRI,       // .tri
        INI,       // .ini
        CSV,       // .csv
        AS5,       // .as5
        XML,       // .xml
        Setout,    // .cws
        Image,     // .bmp  .jpg  .jpeg  .tiff  .gif  .png
        SVG
    }

    public delegate void BackupEventHandler(object sender, SerializationEventArgs e);
    public delegate void LoadEventHandler(object sender, SerializationEventArgs e);
    public delegate void OpenFileEventHandler(object sender, OpenFileEventArgs e);
    public delegate void SaveEventHandler(object sender, SerializationEventArgs e);
}
