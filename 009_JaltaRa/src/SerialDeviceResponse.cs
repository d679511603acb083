/*
 * Lists the status values that instrument drivers set on a SerialDataCommand and that Observation
 * copies and tests in TargetAvailable.
 */
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Resources;

using JaltaRa.DataRecorder;

namespace JaltaRa
{    
	public enum SerialDeviceResponse
	{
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
