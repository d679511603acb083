using System;
using System.IO.Ports;
using System.Runtime.InteropServices;

namespace Base
{
    /// <summary>
    /// Serial port of an instrument, over System.IO.Ports.SerialPort. Settings come as the text
    /// the instrument set-up stores (stop bits "1", parity "none", flow control "xonxoff" ...).
    /// </summary>
    [ComVisible(false)]
    public class SerialDotNet : IDisposable
    {
        private SerialPort port = new SerialPort();
        private int readTimeout = SerialPort.InfiniteTimeout;

        /// <summary>
        /// The control, its owner and the message queue the port reports to.
        /// </summary>
        public int ControlID { get; private set; }
        public object Owner { get; private set; }
        public MessageManager Messages { get; private set; }

        public bool IsOpen
        {
            get { return port.IsOpen; }
        }

        public int BytesToWrite
        {
            get { return port.IsOpen ? port.BytesToWrite : 0; }
        }

        public void SetControlID(int id, object owner, MessageManager msgs)
        {
            ControlID = id;
            Owner = owner;
            Messages = msgs;
        }

        /// <summary>
        /// readTimeout (ms) applies to the reads of the next Open; readTick is the caller's polling
        /// interval and is kept as given.
        /// </summary>
        public void SetupPort(int readTimeout, int readTick)
        {
            this.readTimeout = readTimeout;
            ReadTick = readTick;
        }

        public int ReadTick { get; private set; }

        public void Open(int baud, int dataBits, string stopBits, string parity, string portName, string handshake)
        {
            port.PortName = portName;
            port.BaudRate = baud;
            port.DataBits = dataBits;
            port.StopBits = stopBits == "2" ? StopBits.Two : stopBits == "1.5" ? StopBits.OnePointFive : StopBits.One;
            port.Parity = (Parity)Enum.Parse(typeof(Parity), string.IsNullOrEmpty(parity) ? "None" : parity, true);
            port.Handshake = GetHandshake(handshake);
            port.ReadTimeout = readTimeout;
            port.Open();
        }

        private static Handshake GetHandshake(string handshake)
        {
            string flow = (handshake ?? "").ToLower();
            bool xon = flow.Contains("xon");
            bool rts = flow.Contains("rts") || flow.Contains("hardware") || flow.Contains("requesttosend");
            if (xon && rts)
                return Handshake.RequestToSendXOnXOff;
            if (xon)
                return Handshake.XOnXOff;
            if (rts)
                return Handshake.RequestToSend;
            return Handshake.None;
        }

        /// <summary>
        /// The bytes that have arrived, or null when there are none or the port is closed.
        /// </summary>
        public byte[] ReadBytes()
        {
            if (!port.IsOpen || port.BytesToRead <= 0)
                return null;
            byte[] data = new byte[port.BytesToRead];
            int read = port.Read(data, 0, data.Length);
            if (read <= 0)
                return null;
            if (read < data.Length)
                Array.Resize(ref data, read);
            return data;
        }

        public void Write(string data)
        {
            port.Write(data);
        }

        public void Write(byte[] data, int offset, int count)
        {
            port.Write(data, offset, count);
        }

        /// <summary>
        /// Drops what has arrived and not been read.
        /// </summary>
        public void SrmReceiveFlush()
        {
            if (port.IsOpen)
                port.DiscardInBuffer();
        }

        /// <summary>
        /// Drops both what has arrived and what waits to be sent.
        /// </summary>
        public void SrmFlush()
        {
            if (port.IsOpen)
            {
                port.DiscardInBuffer();
                port.DiscardOutBuffer();
            }
        }

        public void Close()
        {
            if (port.IsOpen)
                port.Close();
        }

        public void Dispose()
        {
            Close();
            port.Dispose();
        }
    }
}
