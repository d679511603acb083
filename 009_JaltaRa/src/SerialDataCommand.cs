/*
 * Carries one request to a serial instrument and what is gathered while it runs: settings copied
 * from Serial_Data, numeric fields for the exchange, the raw text sent and received, and status
 * flags. The object is mutable and filled in step by step. RecordSentCommand and
 * RecordReceivedCommand build up the traffic, SetStatus stores the device's reply, and ResponseOk
 * reads the flags back for the caller.
 */
namespace JaltaRa
{
    public class SerialDataCommand
    {
        public string func;
        public uint count;
        public int mouse;
        public string fileName;
        public string command1;
        public string command2;

        public string commandSent;
        public string commandReceived;

        public string company;
        public int pentax;
        public int DATAREC;
        public char datetimestamp = (char)1; //set as true
        public char setoutnewpoint;
        public char setoutlogpoint;
        public char manualentry;
        public char stationSetup;
        public char observation2d;
        public double ha;
        public double va;
        public double sd;
        public double brg;
        public double dst;
        public double instrumentHeight;
        public double prismht;
        public double ht;
        public double h;
        public short gps;
        public short trackinterval;
        public short track;
        public short xxx;
        public bool Cancel;

        public bool ResponseRequired = true;
        public bool Error;
        public bool msg01;
        public bool position;
        public string ErrorText;
        public bool ResponseReceived;
        public string CustomResponse;
        public int DeviceVersion;
        public bool CloseOnResponse;
        /// <summary>
        /// Stays at 2000 unless the Serial_Data constructor overwrites it with receivewait.
        /// </summary>
        public int ReadTimeOut = 2000;
        public int DelayOnSend = 20;
        public bool TimeOut;

        public bool PromptNo;
        public bool PromptCancel;

        public SerialDeviceResponse DeviceResponse;

        public SerialDataCommand()
        {
        }

        /// <summary>
        /// Copies only DATAREC, pentax and receivewait from the settings; every other field keeps
        /// its default, including ResponseRequired true and datetimestamp 1.
        /// </summary>
        public SerialDataCommand(Serial_Data sd, char stationSetupData)
        {
            this.DATAREC = sd.DATAREC;
            this.pentax = sd.pentax;
            this.ReadTimeOut = sd.receivewait;
            this.stationSetup = stationSetupData;
        }

        /// <summary>
        /// Error is set only here and never cleared, so a command that once got one of the three
        /// failure statuses stays in error even if a later status is fine.
        /// </summary>
        public void SetStatus(SerialDeviceResponse resp)
        {
            this.DeviceResponse = resp;
            if (resp == SerialDeviceResponse.StatusNotSupported || resp == SerialDeviceResponse.StatusCollimationCancel || resp == SerialDeviceResponse.StatusCollimationTimeout)
            {
                this.Error = true;
            }
        }

        /// <summary>
        /// A command that needs no reply counts as ok even when nothing arrived: ResponseRequired
        /// false gives true whatever ResponseReceived holds.
        /// </summary>
        public bool ResponseOk() => !this.ResponseRequired || this.ResponseReceived;

        public void Copy(SerialDataCommand datain)
        {
        }

        /// <summary>
        /// The first call stores the argument as it is, even null or empty; later calls append only
        /// non-empty strings, so the field holds the sent traffic in order.
        /// </summary>
        public void RecordSentCommand(string command)
        {
            if (string.IsNullOrEmpty(this.commandSent))
            {
                this.commandSent = command;
            }
            else
            {
                if (!string.IsNullOrEmpty(command)) this.commandSent += command;
            }
        }

        /// <summary>
        /// Follows the same rule as RecordSentCommand for the received traffic.
        /// </summary>
        public void RecordReceivedCommand(string command)
        {
            if (string.IsNullOrEmpty(this.commandReceived))
            {
                this.commandReceived = command;
            }
            else
            {
                if (!string.IsNullOrEmpty(command)) this.commandReceived += command;
            }
        }
    }
}
