/*
 * Resolves display strings for menus, tooltips, buttons and form help by trying a fixed series of
 * resource keys and then a program setting, and holds two XML-serialized settings records.
 * LocalStringManager keeps no strings of its own. Every lookup goes to PDN_Resources or, for
 * settings, to the CurrentSettings object given to its constructor. JobName keeps a job file
 * prefix and a text number that ToggleSetting moves forward. DGSDevices holds device display,
 * timing and logging values, with a drawing size parsed from text.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

using Base;
using JaltaRa;
using Base.Controls;
using Base.Drawing;
using ResourcesBase;


namespace CommonSettings
{
    /// <summary>
    /// A class used internally to manage the strings for the local language.
    /// </summary>
    public class LocalStringManager : IDisposable
    {
        bool disposed = false;
        /// <summary>
        /// Settings source for GetSettingString, SetSettingString, the A50 help text and the
        /// decimals key. It stays null after the parameterless constructor, so those members need
        /// the CurrentSettings constructor.
        /// </summary>
        private CurrentSettings PgmSet;
        /// <summary>
        /// Constructor
        /// </summary>
        public LocalStringManager()
        {
            this.Clear(true);
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so Clear(true) runs twice, and both calls
        /// do nothing.
        /// </summary>
        public LocalStringManager(CurrentSettings settings)
            : this()
        {
            PgmSet = settings;
            this.Clear(true);
        }
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag only decides whether Close runs. Disposed is set either way, so a
        /// second Dispose does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                    this.Close();
            }
            disposed = true;
        }
        #endregion

        /// <summary>
        /// Closes
        /// </summary>
        public void Close()
        {
            // Any exception from Clear is swallowed here, so Close, and Dispose through it, does
            // not throw from this call.
            try
            {
                this.Clear();
            }
            catch { ;}
        }

        /// <summary>
        /// Clears the local strings
        /// </summary>
        public void Clear()
        {
            this.Clear(false);
        }

        /// <summary>
        /// Returns the number of local strings; always zero.
        /// </summary>
        /// <returns>The number of local strings.</returns>
        public int Count()
        {
            return 0;
        }

        /// <summary>
        /// Clears the local strings; nothing is held, so this does nothing.
        /// </summary>
        /// <param name="create">Unused.</param>
        public void Clear(bool create)
        {
        }

        /// <summary>
        /// Searches the resources, and then the settings, for a string.
        /// </summary>
        /// <param name="key">The string Key of the query.</param>
        /// <returns>The string if found, or an empty string if not.</returns>
        public string GetStandardString(string key, string prefix)
        {
            // Null or empty keys return an empty string before any StartsWith call, which would
            // throw on null.
            if (String.IsNullOrEmpty(key))
                return "";

            string Value = "";

            bool IsPrefix = !string.IsNullOrEmpty(prefix);
            // The && binds tighter than the ||. A key starting with "DGS." therefore sets IsPrefix
            // even when a prefix was given, while an "mc." key counts only when no prefix was
            // given.
            if (!IsPrefix && key.StartsWith("mc.") || key.StartsWith("DGS."))
                IsPrefix = true;

            if (IsPrefix)
            {
                // The prefixes "mc" and "DGS", or an empty prefix, use the key as written and skip
                // the "mc." probes. Other prefixes fall through: GetMenuString("File") tries
                // "mc.File", "mc.File.Text", then at step "File.Text", "Menu.File.Text", and
                // finally the setting "Menu.File.Text".
                if (prefix == "mc" || prefix == "DGS" || String.IsNullOrEmpty(prefix))
                {
                    Value = PDN_Resources.GetString(key);
                    goto step;
                }
            }

            Value = PDN_Resources.GetString("mc." + key);
            if (String.IsNullOrEmpty(Value))
            {
                Value = PDN_Resources.GetString("mc." + key + ".Text");
            }
        step:
            if (String.IsNullOrEmpty(Value))
                Value = PDN_Resources.GetString(key + ".Text");
            if (String.IsNullOrEmpty(Value))
                Value = PDN_Resources.GetString((IsPrefix ? prefix + "." : "") + key + ".Text");

            if (String.IsNullOrEmpty(Value))
                Value = GetSettingString((IsPrefix ? prefix + "." : "") + key + ".Text");

            // The literal text "null", whether it comes from resources or settings, is treated as
            // not found.
            if (String.IsNullOrEmpty(Value) || Value == "null")
                return "";

            return Value;
        }

        public string GetString(string key)
        {
            // With prefix "mc" the chain is key, key.Text, mc.key.Text, then the setting
            // mc.key.Text.
            return GetStandardString(key, "mc");
        }

        public string GetSettingString(string key)
        {
            return PgmSet.GetValue(key);
        }

        public void SetSettingString(string key, string value)
        {
            PgmSet.SetValue(key, value);            
        }

        public string GetFormHelpTextString(string key, string formname)
        {
            string Value = "";
            // Only one resource key is tried. When it is missing, the return is "formname.key"
            // itself, so a missing help text shows its lookup path instead of being blank.
            Value = PDN_Resources.GetString("Help." + formname + "." + key + ".Text");
            if (String.IsNullOrEmpty(Value))
                Value = formname + "." + key; 
            else if (key == "DtrObs_textBoxA50")
            {
                // Only the A50 text box gets the code settings help appended on a new line, and
                // only when its help text was found.
                string Code = PgmSet.GetFieldSettings.CodeSettingsHelp();
                Value = Value + "\n" + Code;
            }

            return Value;
        }

        public string GetToolTipString(string key)
        {
            return GetStandardString(key, "Help");
        }

        public string GetToolTipString(string key, string name)
        {
            if (string.IsNullOrEmpty(key))
                return name;
            string useString = GetStandardString(key, "Help");
            // The "blank string.resx" marker is replaced by the caller's name when one is given.
            // An empty lookup result is returned as it is, not replaced by name.
            if (String.Compare(useString, "blank string.resx", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (!string.IsNullOrEmpty(name))
                    return name;
            }
            return useString;
        }

        public string GetMenuString(string key)
        {
            return GetStandardString(key,"Menu");
        }

        public string GetMenuString(string key, string name)
        {
            if (string.IsNullOrEmpty(key))
                return name;
            string useString = GetStandardString(key, "Menu");
            if (String.Compare(useString, "blank string.resx", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (!string.IsNullOrEmpty(name))
                    return name;
            }
            return useString;
        }

        public string GetButtonString(string key, string name)
        {
            if (string.IsNullOrEmpty(key))
                return name;
            // Unlike tooltips and menus, buttons use the single key "Button.key.Text", with no
            // fallback chain and no settings lookup.
            string useString = PDN_Resources.GetString("Button." + key + ".Text");
            if (String.Compare(useString, "blank string.resx", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (!string.IsNullOrEmpty(name))
                    return name;
            }
            return useString;
        }

        public string GetConsoleUnitDecimalsKey()
        {
            // The metric case is tested against two decimals and the non-metric case against
            // three, so each unit system picks one of its own two menu keys.
            if (PgmSet.DistanceMetric)
            {
                if (PgmSet.GetUnitSettings.DecimalsDistances == 2)
                    return "Menu.300.324";
                return "Menu.300.323";
            }
            if (PgmSet.GetUnitSettings.DecimalsDistances == 3)
                return "Menu.300.326";
            return "Menu.300.325";
        }
    }

    /// <summary>
    /// XmlSerializer reads and writes only public fields, so just NewFilePrefix and NewFileNumber
    /// are stored. The working counter and the first-save flag start at their defaults on every
    /// load.
    /// </summary>
    [XmlRoot("JobName", Namespace = "", IsNullable = false)]
    public class JobName
    {
        [XmlElement("NewFilePrefix")]
        public string NewFilePrefix = "Job_";

        [XmlElement("NewFileNumber")]
        public string NewFileNumber = "100";

        /// <summary>
        /// Starts at 10, not at NewFileNumber, so GetNextFileNumber(false) returns 10 until a Set,
        /// Increase or SetNextFileNumber call runs.
        /// </summary>
        int tempNewFileNumber = 10;  // this is a temp used to control the AutoNumber - this keeps AutoNumber increasing until Set, exit, or OK button is pressed, so Cancel can work.

        bool FirstTimeJobNameSave = true;  // this is to control the automatic update of the JobName

        public JobName()
        {
        }

        public void Start()
        {
            FirstTimeJobNameSave = true;
        }

        /// <summary>
        /// Works as a small command switch: "IsFirstTime" reads the flag, "SetFirstTime" clears it,
        /// and the two number commands parse NewFileNumber. Every command except "IsFirstTime" and
        /// "Increase.Number", including unknown ones, returns false.
        /// </summary>
        public bool ToggleSetting(string cmd)
        {
            switch (cmd)
            {
                case "IsFirstTime": return FirstTimeJobNameSave;
                case "SetFirstTime": FirstTimeJobNameSave = false; break;

                case "Set.Number":
                case "Increase.Number":
                    int parsedNumber;
                    // Example: with NewFileNumber "100", "Increase.Number" sets the counter to 101
                    // and writes "101" back at once, while "Set.Number" just loads 100. If the
                    // text does not parse, nothing changes, yet "Increase.Number" still returns
                    // true.
                    if (StringTools.TryParse(NewFileNumber, out parsedNumber))
                    {
                        tempNewFileNumber = parsedNumber;
                        if (cmd == "Increase.Number")
                            tempNewFileNumber++;
                        NewFileNumber = tempNewFileNumber.ToString();
                    }
                    if (cmd == "Increase.Number")
                        return true;
                    break;

            }
            return false;
        }

        /// <summary>
        /// Returns the working counter, increased first when asked. NewFileNumber follows it
        /// through ToggleSetting.
        /// </summary>
        public int GetNextFileNumber(bool increase)
        {
            if (increase)
                ToggleSetting("Increase.Number");

            return tempNewFileNumber;
        }

        /// <summary>
        /// This function is used to number up jobs numbers so you can get a job number for a new job
        /// </summary>
        public void SetNextFileNumber(int num)
        {
            // Sets both the counter and its serialized text, so the next save stores num.
            tempNewFileNumber = num;
            NewFileNumber = tempNewFileNumber.ToString();
        }

    }

    /// <summary>
    /// Public fields are serialized with their string or number defaults. DrawingSize and IsTrace
    /// are read-only views derived from them and are not stored.
    /// </summary>
    [XmlRoot("DGSDevices", Namespace = "", IsNullable = false)]
    public class DGSDevices
    {
        [XmlElement("Res")]
        public string Res = "1440X900";

        [XmlElement("LockOrScaleRes")]
        public string LockOrScaleRes = "0";

        /// <summary>
        /// Parses Res such as "1440X900" by splitting on either case of X into width and height. An
        /// empty value, or one without exactly two parts, falls back to 1440 by 900.
        /// </summary>
        public Size DrawingSize
        {
            get
            {
                if (!string.IsNullOrEmpty(Res))
                {
                    string[] Both = Res.Split('X', 'x');
                    if (Both.Length == 2)
                        return new Size(CStools.ToInt(Both[0]), CStools.ToInt(Both[1]));
                }
                return new Size(1440, 900);
            }
        }

        [XmlElement("AllowStretch")]
        public string AllowStretch = "1";

        [XmlElement("FontHeightAdjust")]
        public float FontHeightAdjust = 0.35f;

        [XmlElement("FontAxisYShift")]
        public float FontAxisYShift = 0f;

        [XmlElement("TextPosYAdjustNumberPad")]
        public float TextPosYAdjustNumberPad = 1;

        [XmlElement("TextPosYAdjustLetterPad")]
        public float TextPosYAdjustLetterPad = 1;

        [XmlElement("PositionFeedRate")]
        public int PositionFeedRate = 45;

        [XmlElement("FingerOffsetMM")]
        public int FingerOffsetMM = 6;

        [XmlElement("DelayInMilliSeconds")]
        public int DelayInMilliSeconds = 20;

        [XmlElement("LogCutStatistics")]
        public int LogCutStatistics = 1;

        /// <summary>
        /// True only for the value 1, so any other number, not just 0, turns tracing off.
        /// </summary>
        public bool IsTrace { get { return LogCutStatistics == 1; } }
        [XmlElement("DGSorMCD")]
        public int DGSorMCD = 1;

        [XmlElement("Comms")]
        public string Comms = "none";

        [XmlElement("IsHighRes")]
        public int IsHighRes = 1;

        [XmlElement("CutRotationDegrees")]
        public float CutRotationDegrees = 0;

        [XmlElement("NoBackground")]
        public int NoBackground = 0;

        [XmlElement("KeyboardShift")]
        public int KeyboardShift = 0;

        [XmlElement("Timers")]
        public string Timers = "200-03-10-05-10-10-10-10-10-10";
    }
}
