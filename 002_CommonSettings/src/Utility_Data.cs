using System;

namespace CommonSettings
{
    public class Utility_Data
    {
        public int stnoffset;
        public int ptoffset;
        public int length;
        public int spare;
        public double kfactors;
        public double GPSQ;
        public char prefix;
        public char comment;
        public char command;
        public char diffpt;
        public char AzS;

        public char logfile; // added for codefileprocessing --> not managed by general settings editors

        /// <summary>
        /// Only the exact characters 'P' and 'S' count. Any other CodeSuffix value makes both
        /// properties false.
        /// </summary>
        public bool StringIsPrefixed
        { get { return prefix == 'P'; } }
        public bool StringIsSuffixed
        { get { return prefix == 'S'; } }

        public bool LoadSuccess = true;

        public string DefaultCode = "";

        public Utility_Data(CurrentSettingsFieldData data, string defCode)
        {
            stnoffset = data.StationOffset;
            ptoffset = data.PointOffset;
            length = data.StringLength;
            spare = 0;
            kfactors = data.Getkfactors();
            GPSQ = data.GetGPSQuality();
            // These defaults stay in place for any field the try block does not reach. A failure
            // on CodeSuffix leaves all five at their defaults.
            prefix = 'P';
            comment = '/';
            command = '*';
            diffpt = ']';
            AzS = 'N';
            logfile = 'N';
            DefaultCode = defCode;
            // Each assignment takes the first character of a settings string. An empty or null
            // string throws, so the fields after it keep their defaults.
            try
            {
                prefix = data.CodeSuffix[0];
                comment = data.CommentDelimiter[0];
                command = data.CodeDelimiter[0];
                diffpt = data.PointDelimiter[0];
                AzS = data.AzimuthSwing[0];
            }
            catch // when no prefix character, Load Success will return false
            {
                // A failed load is reported through LoadSuccess instead of an exception, so
                // callers must check it.
                LoadSuccess = false;
            }
        }

        /// <summary>
        /// this code scans for the only valid code in a comment string... the code string that 
        /// this scans must be the same as the code string used in the saved SCS file.
        /// </summary>
        /// <param name="codestring">input string from GPS - check that there is not a space within the first string block that is the code</param>
        /// <returns>first code in a string</returns>
        public string GetCodeFromInputString(string codestring)
        {
            return GetCodeFromInputString(codestring, comment);
        }
        /// <summary>
        /// Returns the first block of the trimmed line, split on spaces or the comment character.
        /// For example, "  TREE/oak 3" gives "TREE". Null or empty input comes back unchanged.
        /// </summary>
        public static string GetCodeFromInputString(string codestring, char commentChar)
        {
            if (!string.IsNullOrEmpty(codestring))
            {
                codestring = codestring.Trim();
                if (!string.IsNullOrEmpty(codestring))
                {
                    // check for space/comment... these are common delimiters of codes
                    if (codestring.IndexOf(' ') > -1 || codestring.IndexOf(commentChar) > -1)
                    {
                        // Repeated delimiters produce empty entries, so empty entries are skipped
                        // and the first non-empty block wins.
                        string[] split = codestring.Split(new char[] { ' ', commentChar });
                        foreach (string s in split)
                        {
                            if (!string.IsNullOrEmpty(s))
                            {
                                return s;
                            }
                        }
                    }
                }
            }

            // A line with no delimiter is returned whole after trimming. A line made only of
            // delimiters, such as "//", also comes back whole because no block is non-empty.
            return codestring;
        }
    }
}
