/*
 * Fixed message and label strings for the data recorder: text reported for bad station, backsight,
 * prism or setout input, instrument communication and support errors, a program directory path
 * with its separator, numbered dot markers, and file transfer status lines. The class holds only
 * constants and has no behaviour; callers pick a string by name and show it or combine it with
 * other text.
 */
using System;

namespace JaltaRa.DataRecorder
{
    public class DR_Constants : object
    {
        public const String DRString100 = "Bad Station Point.";
        public const String DRString101 = "Bad Backsight Point.";
        public const String DRString105 = "Observation ";
        public const String DRString110 = "Error - no return signal from theodolite/GPS";
        /// <summary>
        /// Ends with a space, as do the Observation and Swing100 texts, so further text can be
        /// appended straight after it.
        /// </summary>
        public const String DRString115 = "Point instrument to backsight and manually set ";
        public const String DRString120 = "DRString120";
        public const String DRString120B = "DRString120B";
        public const String DRString120C = "DRString120C";
        public const String DRString125 = "Bad Prism Height.";
        public const String DRString130 = "Bad Setout Point.";
        public const String DRString135 = "Instrument Disabled. Enter Observations manually.";
        public const String DRString140 = "Function is not yet supported by this instrument. Enter Observations manually.";
        public const String String100FO = "/palm/programs/valroNia";
        public const String String105FO = "/";
        public const String StringM01FO = "..1";
        public const String StringM02FO = "...2";
        public const String StringM03FO = "....3";
        public const String StringM04FO = ".....4";
        public const String StringM05FO = ". ....5";
        public const String StringM06FO = ".......6";
        public const String StringM07FO = "........7";
        public const String NoVolumeString = "No Volume Mounted";
        /// <summary>
        /// Trailing spaces pad the opening and copying lines to 22 characters and the done and port
        /// lines to 20, so each status line keeps a constant width.
        /// </summary>
        public const String OpeningFile = "Opening File...       ";
        public const String CopyingFile = "Copying File...       ";
        public const String LargeFile68k = "Copying >68K Lyr.     ";
        public const String CompleteFileReceive = "Done, Rcv Cnt       ";
        public const String CompleteFileSend = "Done, Snd Cnt       ";
        public const String CompleteFile = "Done                ";
        public const String PortOpen = "Port Open,Cnt      0";
        public const String Swing100 = "No Backsite set for Station: ";

    }
}
