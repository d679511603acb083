using System;
using System.Collections.Generic;

namespace JaltaRa.GPS
{
    /// <summary>
    /// GPS Satellites in View
    /// </summary>
    public class GPGSV : object
    {
        private bool firstMessageParsed = false;
        public class Satellite
        {
            public string PRN;
            public Byte Elevation;
            public short Azimuth;
            public Byte SNR;
        }

        private List<Satellite> _satellites;

        public GPGSV()
        {
            _satellites = new List<Satellite>();
        }


        /// <summary>
        /// Accepts a standard NMEA GPGSV sentence and adds its satellites to the GPGSV object
        /// </summary>
        /// <param name="NMEAsentence">NMEA-0183 formatted GPGSV sentence</param>
        public bool AddSentence(string NMEAsentence)
        {
            bool ok = false; // true once the last message of the sequence has been reached

            try
            {
                string[] values = NMEAsentence.Split(',');
                // Field 1 is the total message count, field 2 this message's number and field 3
                // the satellites in view. An unparsable field reads as 0.
                int nSats = GPSHandler.intTryParse(values[3]);

                int thisMessage = GPSHandler.intTryParse(values[2]);
                int maxMessages = GPSHandler.intTryParse(values[1]);                
                
                // A message number of 0 or above the total is rejected.
                if (maxMessages < thisMessage || thisMessage < 1)
                {
                    return false;
                }

                // Message 1 starts a new sequence and discards the previous list. Later messages
                // are ignored until a message 1 has been seen.
                if (thisMessage == 1)
                {
                    _satellites.Clear();
                    firstMessageParsed = true;
                } 
                else if (!firstMessageParsed)
                {
                    return false;
                }

                ok = maxMessages == thisMessage;
                // Every message but the last holds four satellites, and the last holds the
                // remainder. For example, 11 satellites in 3 messages leaves 11 - 8 = 3 in the
                // last.
                int NumberOfSatellitesInThisMessage = !ok ? 4 : nSats - (4 * (thisMessage - 1));

                // An empty or missing field makes Convert throw. Satellites added before that
                // point stay in the list, and ok keeps the value already set.
                for (int z = 0; z < NumberOfSatellitesInThisMessage; z++)
                {
                    Satellite sat = new Satellite();                    
                    sat.PRN = values[(z * 4) + 4];
                    sat.Elevation = Convert.ToByte(values[(z * 4) + 5]);
                    sat.Azimuth = Convert.ToInt16(values[(z * 4) + 6]);
                    sat.SNR = (Byte)GPSHandler.intTryParse(values[(z * 4) + 7].Split('*')[0]);
                    _satellites.Add(sat);
                }
            }
            catch
            {
            }
            return ok;
        }

        /// <summary>
        /// The number of satellites in view
        /// </summary>
        public int SatsInView {
            get { return _satellites.Count;  }
        }
  

        public List<Satellite> Satellites
        {
            get { return _satellites;  }
            set { _satellites = value; }
        }

        /// <summary>
        /// Get a reference to a satellite by its PRN 
        /// </summary>
        /// <param name="PRN">The PRN to search for</param>
        public Satellite GetSatelliteByPRN(string PRN)
        {
            // The first satellite with a matching PRN wins.
            foreach (Satellite sat in _satellites)
            {
                if (sat.PRN == PRN)
                {
                    return sat;
                }
            }
            return null;
        }
    }
}
