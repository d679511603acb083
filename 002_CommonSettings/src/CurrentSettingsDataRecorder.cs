/*
 * Holds the serial link and instrument settings of the data recorder and moves them between the
 * configuration group Settings\DataRecorder and a form's list of control values. Load reads each
 * field from the group, and Final writes them back and saves the group. Load(list) copies fields
 * into the form list, and Update(list) copies form values back, informs the parent settings
 * object, then calls Final. Open, Beam and Logfile are stored and restored but never touch the
 * form list.
 */
using System;
using System.Collections.Generic;

namespace CommonSettings
{
    [Serializable]
    public class CurrentSettingsDataRecorder : CurrentSettingsBase
    {
        public string Baud;
        public string Databits;
        public string Parity;
        public string Stopbits;
        public string Port;
        public string Handshake;
        public string Open;
        public string Beam;
        public string Logfile;
        public string Instrument;
        public string InstrumentModel;
        public string GroupName = "Settings\\DataRecorder";

        /// <summary>
        /// Loads the stored values straight away; this parent is the one Update reports to.
        /// </summary>
        public CurrentSettingsDataRecorder(CurrentSettings data) : base()
        {
            parent = data;
            Load();
        }

        /// <summary>
        /// Leaves parent null and reads nothing, so Update cannot be used on an instance made this
        /// way.
        /// </summary>
        public CurrentSettingsDataRecorder()
            : base()
        {
            parent = null;
        }

        public override void Load()
        {
            Base.ConfigurationManager rm = Base.Platform.GetConfigurationManager(GroupName);
            rm.Get("Baud", ref Baud);
            rm.Get("Databits", ref Databits);
            rm.Get("Parity", ref Parity);
            rm.Get("Stopbits", ref Stopbits);
            rm.Get("Port", ref Port);
            rm.Get("Handshake", ref Handshake);
            rm.Get("Open", ref Open);
            rm.Get("Beam", ref Beam);
            rm.Get("Logfile", ref Logfile);
            rm.Get("Instrument", ref Instrument);
            rm.Get("InstrumentModel", ref InstrumentModel);
        }

        public override void Final()
        {
            Base.ConfigurationManager rm = Base.Platform.GetConfigurationManager(GroupName);
            rm.Set("Baud", Baud);
            rm.Set("Databits", Databits);
            rm.Set("Parity", Parity);
            rm.Set("Stopbits", Stopbits);
            rm.Set("Port", Port);
            rm.Set("Handshake", Handshake);
            rm.Set("Open", Open);
            rm.Set("Beam", Beam);
            rm.Set("Logfile", Logfile);
            rm.Set("Instrument", Instrument);
            rm.Set("InstrumentModel", InstrumentModel);
            rm.SaveGroup();
        }

        /// <summary>
        /// Indexing over Keys while assigning values works because only the values of existing keys
        /// change, never the set of keys. A non-string value makes the cast throw. The rethrown
        /// exception adds the last key and value read, which come from the previous entry when the
        /// cast itself failed.
        /// </summary>
        public void Load(SortedList<string, object> list)
        {
            string text = "";
            for (int i = 0; i < list.Keys.Count; i++)
            {
                string key = list.Keys[i];
                try
                {
                    text = key + " \t" + (string)list[key];
                    switch (key)
                    {
                        case "cmbBaudRate": list[key] = Baud; break;
                        case "cmbDataBits": list[key] = Databits; break;
                        case "cmbParity": list[key] = Parity; break;
                        case "cmbStopBits": list[key] = Stopbits; break;
                        case "cmbPortName": list[key] = Port; break;
                        case "cmbFlowControl": list[key] = Handshake; break;
                        case "cmbInstrument": list[key] = Instrument; break;
                        case "cmbInstrumentModel": list[key] = InstrumentModel; break;
                    }
                    // A setting never saved goes back empty, so the form keeps its own entry.
                    if (list[key] == null) list[key] = "";
                }
                catch(Exception ex)
                {
                    throw new Exception(ex.Message + " " + text);
                }
            }
        }

        /// <summary>
        /// Copies recognized entries into the fields and ignores keys that are not listed. A value
        /// that is not a string throws InvalidCastException, which is swallowed, so that field
        /// keeps its old value.
        /// </summary>
        public void Update(SortedList<string, object> list)
        {
            foreach (string key in list.Keys)
            {
                try
                {
                    string text = key + " \t" + (string)list[key];
                    switch (key)
                    {
                        case "cmbBaudRate": Baud = (string)list[key]; break;
                        case "cmbDataBits": Databits = (string)list[key]; break;
                        case "cmbParity": Parity = (string)list[key]; break;
                        case "cmbStopBits": Stopbits = (string)list[key]; break;
                        case "cmbPortName": Port = (string)list[key]; break;
                        case "cmbFlowControl": Handshake = (string)list[key]; break;
                        case "cmbInstrument": Instrument = (string)list[key]; break;
                        case "cmbInstrumentModel": InstrumentModel = (string)list[key]; break;
                    }
                }
                catch { }
            }
            // The parent is informed with the full type name before the values are saved. parent
            // must be set, as the constructor taking a CurrentSettings does.
            parent.UpdateChild(this.GetType().ToString());
            Final();
        }
    }
}
