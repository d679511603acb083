using System.Runtime.InteropServices;

namespace JaltaRa.DataRecorder
{
    /// <summary>
    /// Status and prompt texts for data recording. The names are what code refers to, and the texts
    /// can change.
    /// </summary>
    [ComVisible(false)]
    public class DR_Constants
    {
        /// <summary>
        /// DRString100 - "Bad Station Point."
        /// </summary>
        public const string DRString100 = "Bad Station Point.";

        /// <summary>
        /// DRString101 - "Bad Backsight Point."
        /// </summary>
        public const string DRString101 = "Bad Backsight Point.";

        /// <summary>
        /// DRString105 - "Observation "
        /// </summary>
        public const string DRString105 = "Observation ";

        /// <summary>
        /// DRString110 - "Error - no return signal from theodolite/GPS"
        /// </summary>
        public const string DRString110 = "Error - no return signal from theodolite/GPS";

        /// <summary>
        /// DRString115 - "Point instrument to backsight and manually set "
        /// </summary>
        public const string DRString115 = "Point instrument to backsight and manually set ";

        
        /// <summary>
        /// DRString120 - "DRString120"
        /// </summary>
        public const string DRString120 = "DRString120";

        /// <summary>
        /// DRString120B - "DRString120B"
        /// </summary>
        public const string DRString120B = "DRString120B";

        /// <summary>
        /// DRString120C - "DRString120C"
        /// </summary>
        public const string DRString120C = "DRString120C";

        /// <summary>
        /// DRString125 - "Bad Prism Height."
        /// </summary>
        public const string DRString125 = "Bad Prism Height.";

        /// <summary>
        /// DRString130 - "Bad Setout Point."
        /// </summary>
        public const string DRString130 = "Bad Setout Point.";

        /// <summary>
        /// DRString135 - "Instrument Disabled. Enter Observations manually."
        /// </summary>
        public const string DRString135 = "Instrument Disabled. Enter Observations manually.";

        /// <summary>
        /// DRString140 - "Function is not yet supported by this instrument. Enter Observations manually."
        /// </summary>
        public const string DRString140 = "Function is not yet supported by this instrument. Enter Observations manually.";

        /// <summary>
        /// String100FO - "/palm/programs/valroNia"
        /// </summary>
        public const string String100FO = "/palm/programs/valroNia";

        /// <summary>
        /// String105FO - "/"
        /// </summary>
        public const string String105FO = "/";

        /// <summary>
        /// StringM01FO - "..1"
        /// </summary>
        public const string StringM01FO = "..1";

        /// <summary>
        /// StringM02FO - "...2"
        /// </summary>
        public const string StringM02FO = "...2";

        /// <summary>
        /// StringM03FO - "....3"
        /// </summary>
        public const string StringM03FO = "....3";

        /// <summary>
        /// StringM04FO - ".....4"
        /// </summary>
        public const string StringM04FO = ".....4";

        /// <summary>
        /// StringM05FO - ". ....5"
        /// </summary>
        public const string StringM05FO = ". ....5";

        /// <summary>
        /// StringM06FO - ".......6"
        /// </summary>
        public const string StringM06FO = ".......6";

        /// <summary>
        /// StringM07FO - "........7"
        /// </summary>
        public const string StringM07FO = "........7";

        /// <summary>
        /// NoVolumeString - "No Volume Mounted"
        /// </summary>
        public const string NoVolumeString = "No Volume Mounted";

        /// <summary>
        /// OpeningFile - "Opening File...       "
        /// </summary>
        public const string OpeningFile = "Opening File...       ";

        /// <summary>
        /// CopyingFile - "Copying File...       "
        /// </summary>
        public const string CopyingFile = "Copying File...       ";

        /// <summary>
        /// LargeFile68k - "Copying >68K Lyr.     "
        /// </summary>
        public const string LargeFile68k = "Copying >68K Lyr.     ";

        /// <summary>
        /// CompleteFileReceive - "Done, Rcv Cnt       "
        /// </summary>
        public const string CompleteFileReceive = "Done, Rcv Cnt       ";

        /// <summary>
        /// CompleteFileSend - "Done, Snd Cnt       "
        /// </summary>
        public const string CompleteFileSend = "Done, Snd Cnt       ";

        /// <summary>
        /// CompleteFile - "Done                "
        /// </summary>
        public const string CompleteFile = "Done                ";

        /// <summary>
        /// PortOpen - "Port Open,Cnt      0"
        /// </summary>
        public const string PortOpen = "Port Open,Cnt      0";

        /// <summary>
        /// Swing100 - "No Backsite set for Station: "
        /// </summary>
        public const string Swing100 = "No Backsite set for Station: ";
    }
}
