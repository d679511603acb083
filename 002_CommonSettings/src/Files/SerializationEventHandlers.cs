using System.Xml.Serialization;

namespace CommonSettings.Files
{
    /// <summary>
    /// Raised when a file is loaded.
    /// </summary>
    public delegate void LoadEventHandler(object sender, SerializationEventArgs e);

    /// <summary>
    /// event that is called when saving a file
    /// </summary>
    public delegate void SaveEventHandler(object sender, SerializationEventArgs e);

    /// <summary>
    /// Backup
    /// </summary>
    public delegate void BackupEventHandler(object sender, SerializationEventArgs e);
}
