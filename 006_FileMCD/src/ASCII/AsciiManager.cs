using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CommonSettings;
using File_MCD.LX;

namespace File_MCD.ASCII
{
    /// <summary>
    /// Reads an ASCII point file (one point a line) by the settings of the ASCII open form, and
    /// holds those settings for the import (PointDuplicates.LoadFromAscii, LandXMLManager).
    /// The settings come as the form's post back data: pairs of a control key and its value,
    /// "Y"/"N" for check and radio buttons. General page: units A10 metre, A12 foot, A14 US
    /// survey foot; delimiter A20 space, A22 tab, A24 comma, A26 the text of A28; field order
    /// A30 with one of the six orders A3010..A3020, or A34 with the order typed in A36 (letters
    /// P point, E east, N north, H height, C code, L layer, X skip); A32 north before east.
    /// Points page: B10 default code, B12 null height, B14/B16 height lower limit.
    /// </summary>
    public class AsciiManager
    {
        // The six fixed orders of A3010..A3020, east before north.
        private static readonly string[] FieldOrders = { "PENHC", "PENHCL", "PENCH", "PENH", "ENHC", "ENH" };
        private static readonly string[] FieldOrderKeys = { "A3010rb", "A3012rb", "A3014rb", "A3016rb", "A3018rb", "A3020rb" };

        private CurrentSettings pgmSet;
        private string fileKind;
        private Dictionary<string, string> commands = new Dictionary<string, string>();
        private UnitManager units;
        private List<string[]> records = new List<string[]>();
        private string fieldOrder = FieldOrders[0];
        private int current;

        public bool LastPointCodeSet;
        public bool LastHeightSet;

        public AsciiManager(CurrentSettings set, string kind)
        {
            pgmSet = set;
            fileKind = kind;
        }

        /// <summary>
        /// Takes the form's post back data: key, value, key, value ...
        /// </summary>
        public void SetProcessingParameters(string[] data)
        {
            commands.Clear();
            if (data == null)
            {
                return;
            }
            for (int i = 0; i + 1 < data.Length; i += 2)
            {
                if (!string.IsNullOrEmpty(data[i]))
                {
                    commands[data[i]] = data[i + 1];
                }
            }
        }

        public string GetCommand(string key)
        {
            string value;
            if (commands.TryGetValue(key, out value) && value != null)
            {
                return value;
            }
            return "";
        }

        public bool IsTrue(string key)
        {
            return GetCommand(key) == "Y";
        }

        /// <summary>
        /// Sets the units of the file from the Units choice.
        /// </summary>
        public void SetUnits(UnitManager unitManager)
        {
            units = unitManager;
            if (IsTrue("A12rb"))
            {
                units.unitsLinear = "foot";
                units.unitsArea = "squareFoot";
            }
            else if (IsTrue("A14rb"))
            {
                units.unitsLinear = "USSurveyFoot";
                units.unitsArea = "squareFoot";
            }
            else
            {
                units.unitsLinear = "meter";
                units.unitsArea = "squareMeter";
            }
            units.unitsHeight = units.unitsLinear;
            units.unitsAngular = "decimaldegrees";
            units.SetValid();
        }

        /// <summary>
        /// The null height of the Points page, else the program's.
        /// </summary>
        public double NullHeightWorld
        {
            get
            {
                double value;
                if (TryParseNumber(GetCommand("B12tb"), out value))
                {
                    return value;
                }
                return (pgmSet != null) ? pgmSet.NULLHeightWorld : 0;
            }
        }

        /// <summary>
        /// The height lower limit of the Points page, or 0.
        /// </summary>
        public double NullHeightThreshold
        {
            get
            {
                double value;
                if (TryParseNumber(GetCommand("B16tb"), out value))
                {
                    return value;
                }
                return 0;
            }
        }

        /// <summary>
        /// The six fixed field orders as text for the form, east first or north first.
        /// </summary>
        public string[] GetAllDescriptions(bool eastFirst)
        {
            string[] desc = new string[FieldOrders.Length];
            for (int i = 0; i < FieldOrders.Length; i++)
            {
                desc[i] = Describe(eastFirst ? FieldOrders[i] : SwapEastNorth(FieldOrders[i]));
            }
            return desc;
        }

        private static string SwapEastNorth(string order)
        {
            char[] c = order.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == 'E')
                {
                    c[i] = 'N';
                }
                else if (c[i] == 'N')
                {
                    c[i] = 'E';
                }
            }
            return new string(c);
        }

        private static string Describe(string order)
        {
            List<string> names = new List<string>();
            foreach (char c in order)
            {
                switch (c)
                {
                    case 'P': names.Add("Point"); break;
                    case 'E': names.Add("East"); break;
                    case 'N': names.Add("North"); break;
                    case 'H': names.Add("Height"); break;
                    case 'C': names.Add("Code"); break;
                    case 'L': names.Add("Layer"); break;
                    default: names.Add("-"); break;
                }
            }
            return string.Join(", ", names.ToArray());
        }

        private string GetFieldOrder()
        {
            string order = FieldOrders[0];
            if (IsTrue("A34rb") && !string.IsNullOrEmpty(GetCommand("A36tb")))
            {
                order = GetCommand("A36tb").Trim().ToUpper();
            }
            else
            {
                for (int i = 0; i < FieldOrderKeys.Length; i++)
                {
                    if (IsTrue(FieldOrderKeys[i]))
                    {
                        order = FieldOrders[i];
                    }
                }
                if (IsTrue("A32cb"))
                {
                    order = SwapEastNorth(order);
                }
            }
            return order;
        }

        private char[] GetDelimiters()
        {
            if (IsTrue("A22rb"))
            {
                return new char[] { '\t' };
            }
            if (IsTrue("A24rb"))
            {
                return new char[] { ',' };
            }
            if (IsTrue("A26rb") && !string.IsNullOrEmpty(GetCommand("A28tb")))
            {
                return GetCommand("A28tb").ToCharArray();
            }
            return new char[] { ' ', '\t' };
        }

        private static bool TryParseNumber(string text, out double value)
        {
            value = 0;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            return double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ||
                double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }

        /// <summary>
        /// Reads the file: every line whose east and north are numbers becomes a point; other
        /// lines (headers, notes) are skipped. Returns false when no point was read.
        /// </summary>
        public bool ProcessFile(string fileName)
        {
            records.Clear();
            fieldOrder = GetFieldOrder();
            char[] delimiters = GetDelimiters();
            int east = fieldOrder.IndexOf('E');
            int north = fieldOrder.IndexOf('N');
            if (east < 0 || north < 0)
            {
                return false;
            }
            foreach (string line in File.ReadAllLines(fileName))
            {
                if (string.IsNullOrEmpty(line.Trim()))
                {
                    continue;
                }
                // Spaces that line up columns run together; any other delimiter with nothing
                // between two of them leaves an empty value in its own column.
                string[] fields = line.Split(delimiters, Array.IndexOf(delimiters, ' ') >= 0 ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
                for (int i = 0; i < fields.Length; i++)
                {
                    fields[i] = fields[i].Trim().Trim('"');
                }
                double value;
                if (fields.Length > Math.Max(east, north) &&
                    TryParseNumber(fields[east], out value) && TryParseNumber(fields[north], out value))
                {
                    records.Add(fields);
                }
            }
            Start();
            return records.Count > 0;
        }

        public void Start()
        {
            current = 0;
        }

        public bool EOF()
        {
            return current >= records.Count;
        }

        public void ReadNext()
        {
            current++;
        }

        private string GetField(char field)
        {
            int ix = fieldOrder.IndexOf(field);
            if (EOF() || ix < 0 || ix >= records[current].Length)
            {
                return "";
            }
            return records[current][ix];
        }

        private double GetNumber(char field)
        {
            double value;
            TryParseNumber(GetField(field), out value);
            return value;
        }

        public double GetEast()
        {
            return GetNumber('E');
        }

        public double GetNorth()
        {
            return GetNumber('N');
        }

        /// <summary>
        /// The height, or the null height when the line has none.
        /// </summary>
        public double GetHeight()
        {
            double value;
            LastHeightSet = TryParseNumber(GetField('H'), out value);
            return LastHeightSet ? value : NullHeightWorld;
        }

        public string GetPointNo()
        {
            return GetField('P');
        }

        /// <summary>
        /// The code, or the default code of the Points page when the line has none.
        /// </summary>
        public string GetCode()
        {
            string code = GetField('C');
            LastPointCodeSet = !string.IsNullOrEmpty(code);
            return LastPointCodeSet ? code : GetCommand("B10tb");
        }

        public string GetLayer()
        {
            return GetField('L');
        }
    }
}
