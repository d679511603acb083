/*
 * Enumerates port and device outcomes, numbered implicitly from zero in declaration order.
 */
using System.Runtime.InteropServices;

namespace JaltaRa
{
    /// <summary>
    /// For use with the SerialDeviceOpenResultEventArgs
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum SerialDeviceResponse
    {
        /// <summary>
        /// No_Response is zero, so a default-initialised value reads as no response.
        /// </summary>
        No_Response,
        PortOpen,
        PortOpenError,
        PortClosed,
        OperationCancel,
        OperationComplete,
        InvalidParameters,
        StatusOk,
        StatusCollimationTimeout,
        StatusCollimationCancel,
        StatusTimeOut,
        StatusNotSupported
    }
}
