/*
 * Holds one object for each of nine settings areas (colour, comms, field data, general, plot,
 * view, units, tool and touch) and moves them to and from a CurrentSettings instance.
 * GetProgramSettings takes each area in that fixed order, copies it by serializing it to an XML
 * string and deserializing it again, calls Final on the copy (the colour copy first gets
 * SetColoursAndBrushes), and passes the copy to the matching Load on the CurrentSettings.
 * StoreProgramSettings runs the same XML round trip the other way and replaces each field with a
 * fresh copy, without calling Final. Dispose sets all nine fields to null.
 */
namespace CommonSettings
{
    using System;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// Impliments SettingsData  class.
    /// </summary>
    [Serializable]
    public class SettingsData : IDisposable
    {
        /// <summary>
        /// Colour Settings
        /// </summary>
        public CurrentSettingsColour SettingsColour;

        /// <summary>
        /// Communication Settings
        /// </summary>
        public CurrentSettingsComms SettingsComms;

        /// <summary>
        /// Field Data Settings
        /// </summary>
        public CurrentSettingsFieldData SettingsField;

        /// <summary>
        /// General Settings
        /// </summary>
        public CurrentSettingsGeneral SettingsGeneral;

        /// <summary>
        /// Plot Settings
        /// </summary>
        public CurrentSettingsPlot SettingsPlot;

        /// <summary>
        /// View Settings
        /// </summary>
        public CurrentSettingsView SettingsView;

        /// <summary>
        /// Unit Settings
        /// </summary>
        public CurrentSettingsUnits SettingsUnits;

        /// <summary>
        /// Tool Settings
        /// </summary>
        public CurrentSettingsTool SettingsTool;

        /// <summary>
        /// Touch Settings
        /// </summary>
        public CurrentSettingsTouch SettingsTouch;

        /// <summary>
        /// Initializes an instance of the SettingsData class.
        /// </summary>
        public SettingsData()
        {
            // Every area gets a default instance here, so a new SettingsData can be passed
            // straight to GetProgramSettings, which dereferences the copy made from each field.
            this.SettingsColour = new CurrentSettingsColour();
            this.SettingsComms = new CurrentSettingsComms();
            this.SettingsField = new CurrentSettingsFieldData();
            this.SettingsGeneral = new CurrentSettingsGeneral();
            this.SettingsPlot = new CurrentSettingsPlot();
            this.SettingsView = new CurrentSettingsView();
            this.SettingsUnits = new CurrentSettingsUnits();
            this.SettingsTool = new CurrentSettingsTool();
            this.SettingsTouch = new CurrentSettingsTouch();
        }

        /// <summary>
        /// Dispose of items
        /// </summary>
        /// <param name="dispose">true to Dispse</param>
        public void Dispose(bool dispose)
        {
            // A false argument does nothing; true runs the same field reset as the parameterless
            // Dispose.
            if (dispose)
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Dispose of items
        /// </summary>
        public void Dispose()
        {
            // Only the references are dropped; nothing is disposed on the settings objects
            // themselves. After this, GetProgramSettings has null fields to copy, so it belongs
            // before Dispose.
            this.SettingsColour = null;
            this.SettingsComms = null;
            this.SettingsField = null;
            this.SettingsGeneral = null;
            this.SettingsPlot = null;
            this.SettingsView = null;
            this.SettingsUnits = null;
            this.SettingsTool = null;
            this.SettingsTouch = null;
        }

        /// <summary>
        /// Clear any existing data.
        /// </summary>
        public void Clear()
        {
        }

        /// <summary>
        /// Get the Program Settings from the virtual class.
        /// </summary>
        /// <param name="pgmset">program settings</param>
        public void GetProgramSettings(CurrentSettings pgmset)
        {
            // The writer and reader variables are reused for each of the nine areas, and each pair
            // is disposed before the next area reassigns them.
            StringWriter sw = null;
            StringReader sr = null;

            // Each area gets its own serializer, because an XmlSerializer is bound to the single
            // type it was built for.
            XmlSerializer serc = new XmlSerializer(typeof(CurrentSettingsColour));
            sw = new StringWriter();
            serc.Serialize(sw, this.SettingsColour);
            // Reading back the text just written gives a new object graph, so this field and the
            // object handed to Load are separate instances. Only members the XmlSerializer writes
            // survive the trip.
            sr = new StringReader(sw.ToString());
            CurrentSettingsColour aclrs = (CurrentSettingsColour)serc.Deserialize(sr);
            // Of the nine areas, only the colour copy gets this call, and it comes before Final.
            aclrs.SetColoursAndBrushes();
            aclrs.Final();
            // The copy, not this.SettingsColour, is what is handed over, so later changes through
            // the CurrentSettings do not reach this field.
            pgmset.GetColourSettings.Load(aclrs);
            sr.Dispose();
            sw.Dispose();

            // Comms follows the same pattern: round trip, Final, then Load.
            XmlSerializer serc1 = new XmlSerializer(typeof(CurrentSettingsComms));
            sw = new StringWriter();
            serc1.Serialize(sw, this.SettingsComms);
            sr = new StringReader(sw.ToString());
            CurrentSettingsComms acomms = (CurrentSettingsComms)serc1.Deserialize(sr);
            acomms.Final();
            pgmset.GetCommsSettings.Load(acomms);
            sr.Dispose();
            sw.Dispose();

            // The field-data area is stored in SettingsField but loaded through GetFieldSettings.
            XmlSerializer serci = new XmlSerializer(typeof(CurrentSettingsFieldData));
            sw = new StringWriter();
            serci.Serialize(sw, this.SettingsField);
            sr = new StringReader(sw.ToString());
            CurrentSettingsFieldData afield = (CurrentSettingsFieldData)serci.Deserialize(sr);
            afield.Final();
            pgmset.GetFieldSettings.Load(afield);
            sr.Dispose();
            sw.Dispose();

            XmlSerializer serg = new XmlSerializer(typeof(CurrentSettingsGeneral));
            sw = new StringWriter();
            serg.Serialize(sw, this.SettingsGeneral);
            sr = new StringReader(sw.ToString());
            CurrentSettingsGeneral ageneral = (CurrentSettingsGeneral)serg.Deserialize(sr);
            ageneral.Final();
            pgmset.GetGeneralSettings.Load(ageneral);
            sr.Dispose();
            sw.Dispose();

            // Plot, view, units, tool and touch repeat the same steps, each with its own
            // serializer type.
            XmlSerializer serp = new XmlSerializer(typeof(CurrentSettingsPlot));
            sw = new StringWriter();
            serp.Serialize(sw, this.SettingsPlot);
            sr = new StringReader(sw.ToString());
            CurrentSettingsPlot aplot = (CurrentSettingsPlot)serp.Deserialize(sr);
            aplot.Final();
            pgmset.GetPlotSettings.Load(aplot);
            sr.Dispose();
            sw.Dispose();

            XmlSerializer serv = new XmlSerializer(typeof(CurrentSettingsView));
            sw = new StringWriter();
            serv.Serialize(sw, this.SettingsView);
            sr = new StringReader(sw.ToString());
            CurrentSettingsView aview = (CurrentSettingsView)serv.Deserialize(sr);
            aview.Final();
            pgmset.GetViewSettings.Load(aview);
            sr.Dispose();
            sw.Dispose();

            XmlSerializer seru = new XmlSerializer(typeof(CurrentSettingsUnits));
            sw = new StringWriter();
            seru.Serialize(sw, this.SettingsUnits);
            sr = new StringReader(sw.ToString());
            CurrentSettingsUnits aunits = (CurrentSettingsUnits)seru.Deserialize(sr);
            aunits.Final();
            pgmset.GetUnitSettings.Load(aunits);
            sr.Dispose();
            sw.Dispose();

            XmlSerializer sert = new XmlSerializer(typeof(CurrentSettingsTool));
            sw = new StringWriter();
            sert.Serialize(sw, this.SettingsTool);
            sr = new StringReader(sw.ToString());
            CurrentSettingsTool atool = (CurrentSettingsTool)sert.Deserialize(sr);
            atool.Final();
            pgmset.GetToolSettings.Load(atool);
            sr.Dispose();
            sw.Dispose();

            XmlSerializer serto = new XmlSerializer(typeof(CurrentSettingsTouch));
            sw = new StringWriter();
            serto.Serialize(sw, this.SettingsTouch);
            sr = new StringReader(sw.ToString());
            CurrentSettingsTouch atouch = (CurrentSettingsTouch)serto.Deserialize(sr);
            atouch.Final();
            // Touch is the last area loaded; the loads happen strictly in the order of the blocks
            // above.
            pgmset.GetTouchSettings.Load(atouch);
            sr.Dispose();
            sw.Dispose();
        }

        /// <summary>
        /// Save the Program Settings to the virtual class.
        /// </summary>
        /// <param name="pgmset">program settings</param>
        public void StoreProgramSettings(CurrentSettings pgmset)
        {
            // One serializer variable is reassigned for each area here, whereas GetProgramSettings
            // declares a separate one per area.
            XmlSerializer serc = null;
            StringWriter sw = null;
            StringReader sr = null;

            serc = new XmlSerializer(typeof(CurrentSettingsColour));
            sw = new StringWriter();
            // The serializer is built for the declared area type, and the object returned by the
            // getter on the CurrentSettings is written as that type.
            serc.Serialize(sw, pgmset.GetColourSettings);
            sr = new StringReader(sw.ToString());
            // The field is replaced with a new deserialized object, so this SettingsData holds a
            // snapshot that later changes to the CurrentSettings do not touch.
            this.SettingsColour = (CurrentSettingsColour)serc.Deserialize(sr);
            sr.Dispose();
            sw.Dispose();

            // Setting the variable to null before reassigning it has no effect beyond the
            // reassignment itself.
            serc = null;
            serc = new XmlSerializer(typeof(CurrentSettingsComms));
            sw = new StringWriter();
            serc.Serialize(sw, pgmset.GetCommsSettings);
            sr = new StringReader(sw.ToString());
            // Unlike the load direction, no Final or SetColoursAndBrushes call is made on the
            // stored copies.
            this.SettingsComms = (CurrentSettingsComms)serc.Deserialize(sr);
            sr.Dispose();
            sw.Dispose();

            serc = null;
            serc = new XmlSerializer(typeof(CurrentSettingsFieldData));
            sw = new StringWriter();
            // Field data is read through GetFieldSettings and stored in SettingsField, matching
            // the pairing used when loading.
            serc.Serialize(sw, pgmset.GetFieldSettings);
            sr = new StringReader(sw.ToString());
            this.SettingsField = (CurrentSettingsFieldData)serc.Deserialize(sr);
            sr.Dispose();
            sw.Dispose();

            serc = null;
            serc = new XmlSerializer(typeof(CurrentSettingsGeneral));
            sw = new StringWriter();
            serc.Serialize(sw, pgmset.GetGeneralSettings);
            sr = new StringReader(sw.ToString());
            this.SettingsGeneral = (CurrentSettingsGeneral)serc.Deserialize(sr);
            sr.Dispose();
            sw.Dispose();

            serc = null;
            serc = new XmlSerializer(typeof(CurrentSettingsPlot));
            sw = new StringWriter();
            serc.Serialize(sw, pgmset.GetPlotSettings);
            sr = new StringReader(sw.ToString());
            this.SettingsPlot = (CurrentSettingsPlot)serc.Deserialize(sr);
            sr.Dispose();
            sw.Dispose();

            serc = null;
            serc = new XmlSerializer(typeof(CurrentSettingsView));
            sw = new StringWriter();
            serc.Serialize(sw, pgmset.GetViewSettings);
            sr = new StringReader(sw.ToString());
            this.SettingsView = (CurrentSettingsView)serc.Deserialize(sr);
            sr.Dispose();
            sw.Dispose();

            serc = null;
            serc = new XmlSerializer(typeof(CurrentSettingsUnits));
            sw = new StringWriter();
            serc.Serialize(sw, pgmset.GetUnitSettings);
            sr = new StringReader(sw.ToString());
            this.SettingsUnits = (CurrentSettingsUnits)serc.Deserialize(sr);
            sr.Dispose();
            sw.Dispose();

            serc = null;
            serc = new XmlSerializer(typeof(CurrentSettingsTool));
            sw = new StringWriter();
            serc.Serialize(sw, pgmset.GetToolSettings);
            sr = new StringReader(sw.ToString());
            this.SettingsTool = (CurrentSettingsTool)serc.Deserialize(sr);
            sr.Dispose();
            sw.Dispose();

            serc = null;
            serc = new XmlSerializer(typeof(CurrentSettingsTouch));
            sw = new StringWriter();
            serc.Serialize(sw, pgmset.GetTouchSettings);
            sr = new StringReader(sw.ToString());
            // Touch is stored last; once every block has run, all nine fields point to fresh
            // copies.
            this.SettingsTouch = (CurrentSettingsTouch)serc.Deserialize(sr);
            sr.Dispose();
            sw.Dispose();
            serc = null;
        }
    }
}
