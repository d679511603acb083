using System;

namespace JaltaRa.GPS
{
    /// <summary>
    /// Holds one parsed GPGSA sentence (DOP and active satellites); only the fix mode is read.
    /// </summary>
    public class GPGSA : object
    {
        /// <summary>
        /// Field 2 of the sentence: 1 no fix, 2 a 2D fix, 3 a 3D fix.
        /// </summary>
        public enum GSAFixModeEnum
        {
            NoFix = 1,
            _2D = 2,
            _3D = 3
        }

        private GSAFixModeEnum _fixMode = GSAFixModeEnum.NoFix;

        public GPGSA()
        {
        }

        /// <summary>
        /// Accepts a standard NMEA GPGSA sentence and parses it into the GPGSA object
        /// </summary>
        /// <param name="NMEAsentence">NMEA-0183 formatted GPGSA sentence</param>
        public GPGSA(string NMEAsentence)
        {
            try
            {
                string[] values = NMEAsentence.Split(',');
                /* 
                 *|     1 2  3  4 5  6 ...         15  16  17
                 *| $GPGSA,A,3,04,05,,09,12,,,24,,,,,2.5,1.3,2.1*39
                 *|
                 *| 1) Mode, A automatic or M manual
                 *| 2) Fix mode, 1 no fix, 2 2D, 3 3D
                 *| 3-14) PRNs of the satellites used
                 *| 15-17) PDOP, HDOP, VDOP
                */
                // A blank or unknown value leaves NoFix.
                int mode = GPSHandler.intTryParse(values[2]);
                if (mode == 2 || mode == 3)
                {
                    _fixMode = (GSAFixModeEnum)mode;
                }
            }
            catch
            {
            }
        }

        public GSAFixModeEnum FixMode
        {
            get { return _fixMode; }
        }
    }
}
