using System;

// delegate SendEventHandler
// delegate TimerEventHandler

namespace Base.WindowsOnly
{
    public delegate void SendEventHandler(object sender, SendEventArgs e);
    public delegate void TimerEventHandler(object sender, EventArgs eventArgs);
}
