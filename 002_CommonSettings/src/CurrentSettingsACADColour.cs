using Base;
using System;

namespace CommonSettings
{
    /// <summary>
    /// Holds a CAD colour index to RGB table, built from stored settings entries written as
    /// "index,r,g,b".
    /// </summary>
    public class CurrentSettingsACADColour
    {
        public string GroupName = @"Settings\ACADColours";
        
        /// <summary>
        /// Raw stored entries. Load fills slots 0 to 254 from keys "001" to "255".
        /// </summary>
        public string[] ColourData = new string[DataSize];

        /// <summary>
        /// This static field is initialised before any instance field, so the array sizes above see
        /// 256.
        /// </summary>
        public static int DataSize = 256;
        
        /// <summary>
        /// The channel arrays are indexed by the CAD index parsed from each entry, not by the slot
        /// in ColourData.
        /// </summary>
        private int[] rData = new int[DataSize];
        private int[] gData = new int[DataSize];
        private int[] bData = new int[DataSize];

        private CurrentSettings parent;

        public CurrentSettingsACADColour()
        {
            parent = null;
        }

        /// <summary>
        /// Loads straight away, so a settings group with no entries gets the defaults written on
        /// construction.
        /// </summary>
        public CurrentSettingsACADColour(CurrentSettings data)
        {
            parent = data;
            Load();
        }

        public void Load()
        {
            ConfigurationManager rm = Platform.GetConfigurationManager(GroupName);
            
            Load(rm);
        }

        /// <summary>
        /// Keys are three-digit, zero-padded numbers, so the i-th key is stored in slot i-1.
        /// </summary>
        private void Load(ConfigurationManager rm)
        {
            // t is not reset inside the loop. Each Get call decides what t holds for that key.
            string t = "";
            int nscs = 0;
            int i;

            // Starts at 1 and stops below 256, so only keys "001" to "255" are read.
            for (i = 1; i < ColourData.Length; i++)
            {
                rm.Get(string.Format("{0:000}", i), ref t);
                if (!string.IsNullOrEmpty(t))
                {
                    // Counts the entries found. Zero means the group is empty, and the defaults
                    // are then created and saved.
                    nscs++;
                    ColourData[i-1] = t;
                }
            }

            // The defaults overwrite ColourData before LoadTranslator runs, so the table is never
            // parsed from an empty group.
            if (nscs == 0)
            {
                SaveDefaultTranslator();
            }

            LoadTranslator();
        }

        /// <summary>
        /// Replaces the current entries with those from another configuration group. The defaults
        /// are saved to this class's own group if the source has none.
        /// </summary>
        public void Copy(ConfigurationManager datain)
        {
            Load(datain);
            Final();
        }

        public void Final()
        {
        }

        /// <summary>
        /// Fills the channel arrays from ColourData. Empty slots and entries that are not in the
        /// right shape leave earlier values in place.
        /// </summary>
        public void LoadTranslator()
        {
            int i;
            for (i = 0; i < ColourData.Length; i++)
            {
                if (!string.IsNullOrEmpty(ColourData[i]))
                {
                    string[] data = ColourData[i].Split(',');
                    int[] p = new int[4];
                    int j = 0;

                    // Fields that are empty or not integers are skipped rather than counted. So
                    // "5,,0,0,255" still yields the four numbers 5, 0, 0 and 255.
                    foreach (string s in data)
                    {
                        int res = 0;
                        if (!string.IsNullOrEmpty(s) && int.TryParse(s, out res))
                        {
                            p[j++] = res;
                        }
                    }

                    // An entry is applied only when exactly four numbers were read and the index
                    // fits the arrays. The last entry for a given index wins.
                    if (j == 4 && p[0] < DataSize)
                    {
                        rData[p[0]] = p[1];
                        gData[p[0]] = p[2];
                        bData[p[0]] = p[3];
                    }
                }
            }
        }

        /// <summary>
        /// The first entry whose three channels are each within 4 of the request decides the
        /// result. For example, red 252 matches 255 (a difference of 3), but red 250 does not (a
        /// difference of 5).
        /// </summary>
        public int GetACADIndexColour(int r, int g, int b)
        {
            bool bround = false;
            bool groundisnotright = false;
            int realgreen = -1;

            // Both flags are cleared at the end of every pass, so a match always refers to a
            // single entry.
            for (int i = 0; i < ColourData.Length; i++)
            {
                if (Math.Abs(r - rData[i]) < 5)
                {
                    bround = true;
                    if (Math.Abs(g - gData[i]) < 5)
                    {
                        groundisnotright = true;
                    }
                }

                // Red and green matched. This entry is remembered as a fallback even if blue is
                // too far off.
                if (bround && groundisnotright)
                {
                    // This is overwritten on each later red and green match, so the fallback is
                    // the last such entry, not the closest one.
                    realgreen = i;
                    if (Math.Abs(b - bData[i]) < 5)
                        return i + 1;
                }

                bround = false;
                groundisnotright = false;
            }

            // The result is 1 when no entry matches even on red and green.
            if (realgreen > -1)
            {
                return realgreen + 1;
            }
            else
                return 1;
        }

        /// <summary>
        /// Writes the built-in table to ColourData and then saves all slots to the settings group.
        /// </summary>
        public void SaveDefaultTranslator()
        {
            {
// The entry text starts at "1", so slot n holds index n+1, and slot 255 is left unchanged.
int scIter = 0;
ColourData[scIter++] = (@"1,255,0,0");
ColourData[scIter++] = (@"2,255,255,0");
ColourData[scIter++] = (@"3,0,255,0");
ColourData[scIter++] = (@"4,0,255,255");
ColourData[scIter++] = (@"5,0,0,255");
ColourData[scIter++] = (@"6,255,0,255");
ColourData[scIter++] = (@"7,255,255,255");
ColourData[scIter++] = (@"8,65,65,65");
ColourData[scIter++] = (@"9,128,128,128");
ColourData[scIter++] = (@"10,255,0,0");
ColourData[scIter++] = (@"11,255,170,170");
ColourData[scIter++] = (@"12,189,0,0");
ColourData[scIter++] = (@"13,189,126,126");
ColourData[scIter++] = (@"14,129,0,0");
ColourData[scIter++] = (@"15,129,86,86");
ColourData[scIter++] = (@"16,104,0,0");
ColourData[scIter++] = (@"17,104,69,69");
ColourData[scIter++] = (@"18,79,0,0");
ColourData[scIter++] = (@"19,79,53,53");
ColourData[scIter++] = (@"20,255,63,0");
ColourData[scIter++] = (@"21,255,191,170");
ColourData[scIter++] = (@"22,189,46,0");
ColourData[scIter++] = (@"23,189,141,126");
ColourData[scIter++] = (@"24,129,31,0");
ColourData[scIter++] = (@"25,129,96,86");
ColourData[scIter++] = (@"26,104,25,0");
ColourData[scIter++] = (@"27,104,78,69");
ColourData[scIter++] = (@"28,79,19,0");
ColourData[scIter++] = (@"29,79,59,53");
ColourData[scIter++] = (@"30,255,127,0");
ColourData[scIter++] = (@"31,255,212,170");
ColourData[scIter++] = (@"32,189,94,0");
ColourData[scIter++] = (@"33,189,157,126");
ColourData[scIter++] = (@"34,129,64,0");
ColourData[scIter++] = (@"35,129,107,86");
ColourData[scIter++] = (@"36,104,52,0");
ColourData[scIter++] = (@"37,104,86,69");
ColourData[scIter++] = (@"38,79,39,0");
ColourData[scIter++] = (@"39,79,66,53");
ColourData[scIter++] = (@"40,255,191,0");
ColourData[scIter++] = (@"41,255,234,170");
ColourData[scIter++] = (@"42,189,141,0");
ColourData[scIter++] = (@"43,189,173,126");
ColourData[scIter++] = (@"44,129,96,0");
ColourData[scIter++] = (@"45,129,118,86");
ColourData[scIter++] = (@"46,104,78,0");
ColourData[scIter++] = (@"47,104,95,69");
ColourData[scIter++] = (@"48,79,59,0");
ColourData[scIter++] = (@"49,79,73,53");
ColourData[scIter++] = (@"50,255,255,0");
ColourData[scIter++] = (@"51,255,255,170");
ColourData[scIter++] = (@"52,189,189,0");
ColourData[scIter++] = (@"53,189,189,126");
ColourData[scIter++] = (@"54,129,129,0");
ColourData[scIter++] = (@"55,129,129,86");
ColourData[scIter++] = (@"56,104,104,0");
ColourData[scIter++] = (@"57,104,104,69");
ColourData[scIter++] = (@"58,79,79,0");
ColourData[scIter++] = (@"59,79,79,53");
ColourData[scIter++] = (@"60,191,255,0");
ColourData[scIter++] = (@"61,234,255,170");
ColourData[scIter++] = (@"62,141,189,0");
ColourData[scIter++] = (@"63,173,189,126");
ColourData[scIter++] = (@"64,96,129,0");
ColourData[scIter++] = (@"65,118,129,86");
ColourData[scIter++] = (@"66,78,104,0");
ColourData[scIter++] = (@"67,95,104,69");
ColourData[scIter++] = (@"68,59,79,0");
ColourData[scIter++] = (@"69,73,79,53");
ColourData[scIter++] = (@"70,127,255,0");
ColourData[scIter++] = (@"71,212,255,170");
ColourData[scIter++] = (@"72,94,189,0");
ColourData[scIter++] = (@"73,157,189,126");
ColourData[scIter++] = (@"74,64,129,0");
ColourData[scIter++] = (@"75,107,129,86");
ColourData[scIter++] = (@"76,52,104,0");
ColourData[scIter++] = (@"77,86,104,69");
ColourData[scIter++] = (@"78,39,79,0");
ColourData[scIter++] = (@"79,66,79,53");
ColourData[scIter++] = (@"80,63,255,0");
ColourData[scIter++] = (@"81,191,255,170");
ColourData[scIter++] = (@"82,46,189,0");
ColourData[scIter++] = (@"83,141,189,126");
ColourData[scIter++] = (@"84,31,129,0");
ColourData[scIter++] = (@"85,96,129,86");
ColourData[scIter++] = (@"86,25,104,0");
ColourData[scIter++] = (@"87,78,104,69");
ColourData[scIter++] = (@"88,19,79,0");
ColourData[scIter++] = (@"89,59,79,53");
ColourData[scIter++] = (@"90,0,255,0");
ColourData[scIter++] = (@"91,170,255,170");
ColourData[scIter++] = (@"92,0,189,0");
ColourData[scIter++] = (@"93,126,189,126");
ColourData[scIter++] = (@"94,0,129,0");
ColourData[scIter++] = (@"95,86,129,86");
ColourData[scIter++] = (@"96,0,104,0");
ColourData[scIter++] = (@"97,69,104,69");
ColourData[scIter++] = (@"98,0,79,0");
ColourData[scIter++] = (@"99,53,79,53");
ColourData[scIter++] = (@"100,0,255,63");
ColourData[scIter++] = (@"101,170,255,191");
ColourData[scIter++] = (@"102,0,189,46");
ColourData[scIter++] = (@"103,126,189,141");
ColourData[scIter++] = (@"104,0,129,31");
ColourData[scIter++] = (@"105,86,129,96");
ColourData[scIter++] = (@"106,0,104,25");
ColourData[scIter++] = (@"107,69,104,78");
ColourData[scIter++] = (@"108,0,79,19");
ColourData[scIter++] = (@"109,53,79,59");
ColourData[scIter++] = (@"110,0,255,127");
ColourData[scIter++] = (@"111,170,255,212");
ColourData[scIter++] = (@"112,0,189,94");
ColourData[scIter++] = (@"113,126,189,157");
ColourData[scIter++] = (@"114,0,129,64");
ColourData[scIter++] = (@"115,86,129,107");
ColourData[scIter++] = (@"116,0,104,52");
ColourData[scIter++] = (@"117,69,104,86");
ColourData[scIter++] = (@"118,0,79,39");
ColourData[scIter++] = (@"119,53,79,66");
ColourData[scIter++] = (@"120,0,255,191");
ColourData[scIter++] = (@"121,170,255,234");
ColourData[scIter++] = (@"122,0,189,141");
ColourData[scIter++] = (@"123,126,189,173");
ColourData[scIter++] = (@"124,0,129,96");
ColourData[scIter++] = (@"125,86,129,118");
ColourData[scIter++] = (@"126,0,104,78");
ColourData[scIter++] = (@"127,69,104,95");
ColourData[scIter++] = (@"128,0,79,59");
ColourData[scIter++] = (@"129,53,79,73");
ColourData[scIter++] = (@"130,0,255,255");
ColourData[scIter++] = (@"131,170,255,255");
ColourData[scIter++] = (@"132,0,189,189");
ColourData[scIter++] = (@"133,126,189,189");
ColourData[scIter++] = (@"134,0,129,129");
ColourData[scIter++] = (@"135,86,129,129");
ColourData[scIter++] = (@"136,0,104,104");
ColourData[scIter++] = (@"137,69,104,104");
ColourData[scIter++] = (@"138,0,79,79");
ColourData[scIter++] = (@"139,53,79,79");
ColourData[scIter++] = (@"140,0,191,255");
ColourData[scIter++] = (@"141,170,234,255");
ColourData[scIter++] = (@"142,0,141,189");
ColourData[scIter++] = (@"143,126,173,189");
ColourData[scIter++] = (@"144,0,96,129");
ColourData[scIter++] = (@"145,86,118,129");
ColourData[scIter++] = (@"146,0,78,104");
ColourData[scIter++] = (@"147,69,95,104");
ColourData[scIter++] = (@"148,0,59,79");
ColourData[scIter++] = (@"149,53,73,79");
ColourData[scIter++] = (@"150,0,127,255");
ColourData[scIter++] = (@"151,170,212,255");
ColourData[scIter++] = (@"152,0,94,189");
ColourData[scIter++] = (@"153,126,157,189");
ColourData[scIter++] = (@"154,0,64,129");
ColourData[scIter++] = (@"155,86,107,129");
ColourData[scIter++] = (@"156,0,52,104");
ColourData[scIter++] = (@"157,69,86,104");
ColourData[scIter++] = (@"158,0,39,79");
ColourData[scIter++] = (@"159,53,66,79");
ColourData[scIter++] = (@"160,0,63,255");
ColourData[scIter++] = (@"161,170,191,255");
ColourData[scIter++] = (@"162,0,46,189");
ColourData[scIter++] = (@"163,126,141,189");
ColourData[scIter++] = (@"164,0,31,129");
ColourData[scIter++] = (@"165,86,96,129");
ColourData[scIter++] = (@"166,0,25,104");
ColourData[scIter++] = (@"167,69,78,104");
ColourData[scIter++] = (@"168,0,19,79");
ColourData[scIter++] = (@"169,53,59,79");
ColourData[scIter++] = (@"170,0,0,255");
ColourData[scIter++] = (@"171,170,170,255");
ColourData[scIter++] = (@"172,0,0,189");
ColourData[scIter++] = (@"173,126,126,189");
ColourData[scIter++] = (@"174,0,0,129");
ColourData[scIter++] = (@"175,86,86,129");
ColourData[scIter++] = (@"176,0,0,104");
ColourData[scIter++] = (@"177,69,69,104");
ColourData[scIter++] = (@"178,0,0,79");
ColourData[scIter++] = (@"179,53,53,79");
ColourData[scIter++] = (@"180,63,0,255");
ColourData[scIter++] = (@"181,191,170,255");
ColourData[scIter++] = (@"182,46,0,189");
ColourData[scIter++] = (@"183,141,126,189");
ColourData[scIter++] = (@"184,31,0,129");
ColourData[scIter++] = (@"185,96,86,129");
ColourData[scIter++] = (@"186,25,0,104");
ColourData[scIter++] = (@"187,78,69,104");
ColourData[scIter++] = (@"188,19,0,79");
ColourData[scIter++] = (@"189,59,53,79");
ColourData[scIter++] = (@"190,127,0,255");
ColourData[scIter++] = (@"191,212,170,255");
ColourData[scIter++] = (@"192,94,0,189");
ColourData[scIter++] = (@"193,157,126,189");
ColourData[scIter++] = (@"194,64,0,129");
ColourData[scIter++] = (@"195,107,86,129");
ColourData[scIter++] = (@"196,52,0,104");
ColourData[scIter++] = (@"197,86,69,104");
ColourData[scIter++] = (@"198,39,0,79");
ColourData[scIter++] = (@"199,66,53,79");
ColourData[scIter++] = (@"200,191,0,255");
ColourData[scIter++] = (@"201,234,170,255");
ColourData[scIter++] = (@"202,141,0,189");
ColourData[scIter++] = (@"203,173,126,189");
ColourData[scIter++] = (@"204,96,0,129");
ColourData[scIter++] = (@"205,118,86,129");
ColourData[scIter++] = (@"206,78,0,104");
ColourData[scIter++] = (@"207,95,69,104");
ColourData[scIter++] = (@"208,59,0,79");
ColourData[scIter++] = (@"209,73,53,79");
ColourData[scIter++] = (@"210,255,0,255");
ColourData[scIter++] = (@"211,255,170,255");
ColourData[scIter++] = (@"212,189,0,189");
ColourData[scIter++] = (@"213,189,126,189");
ColourData[scIter++] = (@"214,129,0,129");
ColourData[scIter++] = (@"215,129,86,129");
ColourData[scIter++] = (@"216,104,0,104");
ColourData[scIter++] = (@"217,104,69,104");
ColourData[scIter++] = (@"218,79,0,79");
ColourData[scIter++] = (@"219,79,53,79");
ColourData[scIter++] = (@"220,255,0,191");
ColourData[scIter++] = (@"221,255,170,234");
ColourData[scIter++] = (@"222,189,0,141");
ColourData[scIter++] = (@"223,189,126,173");
ColourData[scIter++] = (@"224,129,0,96");
ColourData[scIter++] = (@"225,129,86,118");
ColourData[scIter++] = (@"226,104,0,78");
ColourData[scIter++] = (@"227,104,69,95");
ColourData[scIter++] = (@"228,79,0,59");
ColourData[scIter++] = (@"229,79,53,73");
ColourData[scIter++] = (@"230,255,0,127");
ColourData[scIter++] = (@"231,255,170,212");
ColourData[scIter++] = (@"232,189,0,94");
ColourData[scIter++] = (@"233,189,126,157");
ColourData[scIter++] = (@"234,129,0,64");
ColourData[scIter++] = (@"235,129,86,107");
ColourData[scIter++] = (@"236,104,0,52");
ColourData[scIter++] = (@"237,104,69,86");
ColourData[scIter++] = (@"238,79,0,39");
ColourData[scIter++] = (@"239,79,53,66");
ColourData[scIter++] = (@"240,255,0,63");
ColourData[scIter++] = (@"241,255,170,191");
ColourData[scIter++] = (@"242,189,0,46");
ColourData[scIter++] = (@"243,189,126,141");
ColourData[scIter++] = (@"244,129,0,31");
ColourData[scIter++] = (@"245,129,86,96");
ColourData[scIter++] = (@"246,104,0,25");
ColourData[scIter++] = (@"247,104,69,78");
ColourData[scIter++] = (@"248,79,0,19");
ColourData[scIter++] = (@"249,79,53,59");
ColourData[scIter++] = (@"250,51,51,51");
ColourData[scIter++] = (@"251,80,80,80");
ColourData[scIter++] = (@"252,105,105,105");
ColourData[scIter++] = (@"253,130,130,130");
ColourData[scIter++] = (@"254,190,190,190");
ColourData[scIter++] = (@"255,255,255,255");
}
            // Saves keys "001" to "256". Load reads back only up to "255".
            ConfigurationManager rm = Platform.GetConfigurationManager(GroupName);

            for (int i = 0; i < ColourData.Length; i++)
                rm.Set(string.Format("{0:000}", i + 1), ColourData[i]);
            // The values take effect only through this save. Without it the defaults would be
            // written again on every load.
            rm.SaveGroup();
        }
    }
}
