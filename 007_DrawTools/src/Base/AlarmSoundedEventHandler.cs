/*
 * Delegate for handlers that take the sender and an AlarmSoundedEventArgs, hidden from COM.
 */
using System.Runtime.InteropServices;

namespace Base
{
    [ComVisible(false)]
    public delegate void AlarmSoundedEventHandler(object sender, AlarmSoundedEventArgs e);
}
