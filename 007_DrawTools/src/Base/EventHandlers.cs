/*
 * Declares two event handler signatures, one taking SendEventArgs, the other plain EventArgs.
 */
using System;

// delegate SendEventHandler
// delegate TimerEventHandler

namespace Base
{
    public delegate void SendEventHandler(object sender, SendEventArgs e);
    public delegate void TimerEventHandler(object sender, EventArgs eventArgs);
}
