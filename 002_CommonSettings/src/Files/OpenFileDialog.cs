/*
 * Declares the handler signature for events carrying OpenFileEventArgs.
 */
namespace CommonSettings.Files
{
    public delegate void OpenFileEventHandler(object sender, OpenFileEventArgs e);
}
