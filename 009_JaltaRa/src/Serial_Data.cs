/*
 * Holds one serial port configuration together with an instrument identity. SetData fills the
 * port, framing, timing and option fields from a whitespace-separated string of name:value tokens.
 * It hands the instrumentkey token to SetInstrument, which decodes the key into the DATAREC and
 * pentax codes. IsNMEADevice then reads those two codes back.
 */
using System;
using System.IO.Ports;

namespace JaltaRa
{
    ////////////////////////////////////////
    //Implements subset of the RS command functions for survey
    public class Serial_Data
    {
        public int baud;
        public int databits;
        public string parity;
        public string stopbits;
        public string port;
        public string handshake;
        public char open;
        public char beam;
        public int pentax; //1-22ASX, 2-12ASX, 3-IBAK, 0-nothing set  
        public int DATAREC;
        public char logfile = '\u0001';
        public int sendwait = 10;
        public int receivewait = 10;
        public int readtick = 50;
        public string instrumentKey = "000";
        public bool instrumentDisabled = false;
        public bool manualClose = true;
        public char[] flags = new char[40];

        /// <summary>
        /// True only when DATAREC is 7 and pentax is 1 or 2; for example, key "702" gives DATAREC 7
        /// and pentax 2 and so returns true, while any other DATAREC returns false.
        /// </summary>
        public bool IsNMEADevice
        {
            get
            { 
                if (DATAREC == 7 && pentax == 1)
                    return true;  // nmea comms with 22 ASX
                if (DATAREC == 7 && pentax == 2)
                    return true;  // nmea comms with 12 ASX
                else
                    return false;
            }
        } 

        /// <summary>
        /// Databits, parity, stopbits, instrumentDisabled and manualClose are reset to defaults on
        /// every call, so a string that omits them falls back; port, baud, handshake, the timings
        /// and the instrument codes keep whatever earlier calls set.
        /// </summary>
        public bool SetData(string portdata)
        {
            databits = 8;
            parity = "none";
            stopbits = "1";

            instrumentDisabled = false;
            manualClose = true;

            string[] args = portdata.Split(new char[] { '\t', ' ' });  //split on tab or space character
            try
            {
                foreach (string arg in args)
                {
                    // IndexOf returns -1 when there is no colon, so pos becomes 0 and argvalue is
                    // the whole token, which then matches no name below and is ignored; a name
                    // with nothing after its colon is skipped.
                    int pos = arg.IndexOf(':') +1;
                    if (pos > -1)
                    {
                        string argvalue = arg.Substring(pos);
                        if (!string.IsNullOrEmpty(argvalue))
                        {
                            argvalue = argvalue.Trim();

                            // Names are matched case-sensitively as prefixes, and unknown names
                            // are ignored. sendwait and receivewait are given in seconds and
                            // stored in milliseconds, so sendwait:0.5 becomes 500, while readtick
                            // is taken as is; the two booleans are true only for the text true in
                            // any letter case.
                            if (arg.StartsWith("port:"))
                                port = argvalue;
                            else if (arg.StartsWith("baud:"))
                                baud = int.Parse(argvalue);
                            else if (arg.StartsWith("databits:"))
                                databits = int.Parse(argvalue);
                            else if (arg.StartsWith("stopbits:"))
                                stopbits = argvalue;
                            else if (arg.StartsWith("parity:"))
                                parity = argvalue;
                            else if (arg.StartsWith("flowcontrol:"))
                                handshake = argvalue;
                            else if (arg.StartsWith("instrumentkey:"))
                                SetInstrument(argvalue);
                            else if (arg.StartsWith("sendwait:"))
                                sendwait = (int)(double.Parse(argvalue) * 1000);  //value given in seconds, stored in milliseconds
                            else if (arg.StartsWith("readtick:"))
                                readtick = int.Parse(argvalue);
                            else if (arg.StartsWith("receivewait:"))
                                receivewait = (int)(double.Parse(argvalue) * 1000);
                            else if (arg.StartsWith("instrumentdisabled:"))
                                instrumentDisabled = (argvalue.ToLower() == "true") ? true : false;
                            else if (arg.StartsWith("manualclose:"))
                                manualClose =  (argvalue.ToLower() == "true") ? true : false;

                        }
                    }

                }
                // A bad number makes int.Parse or double.Parse throw, so the method does not reach
                // this return.
                return true;

            }
            catch (Exception e)
            {
                // Rethrown as a plain Exception with only the original message, so the caller sees
                // neither the original exception type nor its stack trace.
                throw new Exception(e.Message);
            }

        }


        /// <summary>
        /// A null key or one shorter than three characters changes nothing. The first character
        /// picks DATAREC: A to G map to 10 to 16, and a digit maps to itself. The third character
        /// is parsed into pentax, and the second is not read.
        /// </summary>
        public void SetInstrument(string data)
        {
            if (!string.IsNullOrEmpty(data) && data.Length >= 3)
            {
                instrumentKey = data;
                try
                {
                    switch (data.Substring(0, 1))
                    {
                    case "A":
                            DATAREC = 10;
                            break;
                    case "B":
                            DATAREC = 11;
                            break;
                    case "C":
                            DATAREC = 12;
                            break;
                    case "D":
                            DATAREC = 13;
                            break;
                    case "E":
                            DATAREC = 14;
                            break;
                    case "F":
                            DATAREC = 15;
                            break;
                    case "G":
                            DATAREC = 16;
                            break;
                    default:
                            DATAREC = int.Parse(data.Substring(0, 1));
                            break;
                    
                    }

                    // A parse failure here or in the default case is swallowed. instrumentKey is
                    // already stored by then, so a key like "7x?" sets DATAREC to 7 while pentax
                    // keeps its old value.
                    pentax= int.Parse(data.Substring(2, 1));//1=22ASX, 2=12ASX, 3=IBAK, 0=ERROR
                }
                catch
                {

                }
            }
        }

    }
}
