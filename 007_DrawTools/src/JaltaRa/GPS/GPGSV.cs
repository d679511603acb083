/*
 * Collects the satellites reported across a numbered sequence of NMEA GSV sentences into one
 * shared list. Each AddSentence call parses one sentence. Message 1 clears the list and starts a
 * sequence, and every message then appends up to four satellites. The call returns true only on
 * the last message of the sequence. Messages that arrive before any message 1 has been seen are
 * dropped. SatsInView and GetSatelliteByPRN read the list as it stands, so they see a partial list
 * until the last message has been added.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace JaltaRa.GPS
{
    [ComVisible(false)]
    public class GPGSV
    {
        private bool firstMessageParsed; // indicates if the first message has been parsed (if this does not happen the SV data will not be cleared each message)
        private List<Satellite> _satellites; // list of the visible Satellites
        

        // constructor
        public GPGSV()
        {
            _satellites = new List<Satellite>();
        }

        // returns true if a complete sentence sequence was parsed else false
        public bool AddSentence(string NMEAsentence) 
        {
            bool retVal = false;
            try
            {
                string[] gpsData = NMEAsentence.Split(new char[] { ',' });
                int satsInView = GPSHandler.intTryParse(gpsData[3]);
                int totalMessages = GPSHandler.intTryParse(gpsData[1]);
                int messageNumber = GPSHandler.intTryParse(gpsData[2]);

                // Count fields that cannot be parsed come back as 0 from intTryParse, so a message
                // number of 0, or one above the stated total, is rejected here.
                if ((totalMessages < messageNumber) || (messageNumber < 1))
                    return false;
                else
                {
                    if (messageNumber == 1)
                    {
                        _satellites.Clear();
                        // This flag is never cleared again, so after the first sequence a later
                        // message 2 or 3 is appended even if its own message 1 was missed.
                        this.firstMessageParsed = true;
                    }
                    else if (!firstMessageParsed)
                        return false;

                    retVal = (totalMessages == messageNumber);

                    // Messages before the last always carry four satellites, and the last carries
                    // the remainder. For example, with 10 satellites in view over 3 messages,
                    // message 3 reads 10 - 4*2 = 2 satellites.
                    int max = (retVal) ? satsInView - 4 * (messageNumber - 1) : 4;

                    // Each satellite takes four fields starting at index 4: PRN, elevation,
                    // azimuth and SNR. A field that fails to convert throws to the outer catch.
                    // That catch keeps the satellites added so far and still returns the
                    // completion flag computed above.
                    for (int i = 0; i < max; i++)
                    {
                        Satellite sat = new Satellite();
                        sat.PRN = gpsData[4 + i * 4];
                        sat.Elevation = Convert.ToByte(gpsData[5 + i * 4]);
                        sat.Azimuth = Convert.ToInt16(gpsData[6 + i * 4]);
                        sat.SNR = Convert.ToByte(gpsData[7 + i * 4]);
                        _satellites.Add(sat);
                    }
                }
            }
            catch
            { }

            return retVal;
        }


        public int SatsInView
        {
            get { return _satellites.Count; } // this is less error prone than using the gpsData[3] (as above)
        }

        /// <summary>
        /// The setter swaps in a caller's list, which later AddSentence calls then clear and fill.
        /// </summary>
        public List<Satellite> Satellites
        {
            get { return _satellites; }
            set { _satellites = value; }
        }

        /// <summary>
        /// Scans the list in order and returns the first exact PRN match, or null if none matches.
        /// </summary>
        public Satellite GetSatelliteByPRN(string PRN)
        {
            foreach (Satellite sat in _satellites)
                if (sat.PRN == PRN)
                    return sat;
            return null;
        }

        public class Satellite
        {
            public string PRN;
            public byte Elevation;
            public short Azimuth;
            public byte SNR;
        }

    }
}
