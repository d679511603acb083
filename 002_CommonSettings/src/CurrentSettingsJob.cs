/*
 * Keeps the job summary. Load and Final move a subset of its fields to and from the
 * Settings\JobSummary configuration group, while every field not marked XmlIgnore travels as an
 * attribute of a JobSummary XML element. Both constructors call Load, so a new instance starts
 * from the stored values. GetFileXMLData writes a caller-chosen prefix followed by that XML, and
 * GetDataFromXML strips the prefix again and deserializes, returning null on any failure.
 * SetPlotDefaults and the north point helpers pass the plot scale, symbol and offsets on to a
 * CurrentSettingsPlot.
 */
using Base;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace CommonSettings
{
    /// <summary>
    /// CSJOB
    /// </summary>
    [Serializable]
    [XmlRoot(
        Namespace = "",
        ElementName = "JobSummary")]
    public class CurrentSettingsJob : CurrentSettingsBase
    {
        /// <summary>
        /// Configuration group holding the job summary settings
        /// </summary>
        [XmlIgnore]
        public string GroupName = @"Settings\JobSummary";

        /// <summary>
        /// File created for current job.
        /// Name is the file if details were submitted. Otherwise untitled
        /// </summary>
        [XmlAttribute]
        public string Name = "untitled";
        [XmlAttribute]
        public string JobPath = "";
        [XmlAttribute]
        /// <summary>
        /// user defined description
        /// </summary>
        public string Description;
        [XmlIgnore]
        public bool NewJob = true;
        [XmlAttribute]
        /// <summary>
        /// user defined reference number, auto generated on new job.
        /// </summary>
        public string RefNo;

        [XmlAttribute]
        public string ClientName;
        [XmlAttribute]
        public string ClientContact;
        [XmlAttribute]
        public string Address1;
        [XmlAttribute]
        public string Address2;
        [XmlAttribute]
        public string Address3;
        [XmlAttribute]
        public string SurveyedBy;
        [XmlAttribute]
        public string SurveyedDate;
        [XmlAttribute]
        public string Company;
        [XmlAttribute]
        public string CompanyAddress1;
        [XmlAttribute]
        public string CompanyAddress2;
        [XmlAttribute]
        public string CompanyAddress3;
        [XmlAttribute]
        public string PlotScale;
        [XmlAttribute]
        public string PlotSheet;

        [XmlAttribute]
        public string NorthPointSymbol = "NORTHARROW";

        [XmlAttribute]
        public string PlanNumber = "1";

        [XmlAttribute]
        public string PlanTotalNumber = "1";

        [XmlAttribute]
        public string ScaleLongH = "N/A";

        [XmlAttribute]
        public string ScaleLongV = "N/A";
        [XmlAttribute]
        public string NorthPointOrigin;
        [XmlAttribute]
        public bool AnnotateWhenPlotting;

        //survecadd vistage25
        [XmlAttribute]
        public string LotArea;
        [XmlAttribute]
        public string LotPerimeter;
        [XmlAttribute]
        public string OriginX;
        [XmlAttribute]
        public string OriginY;
        [XmlAttribute]
        public string Rotation;

        /// <summary>
        /// These XmlIgnore fields, like GroupName and NewJob, are left out of GetXMLData and
        /// GetDataSet output, and after GetDataFromXML they hold their initializer values. Base
        /// Copy still copies them, since it works by reflection.
        /// </summary>
        [XmlIgnore]
        public bool InJobFile;
        [XmlIgnore]
        public long ID = -1;
        [XmlIgnore]
        public bool OpenNewFile;
        [XmlIgnore]
        public bool PlotShown;
        [XmlIgnore]
        public string LatestValronia_Cod = "";

        public CurrentSettingsJob() : base()
        {
            parent = null;
            Load();
        }
        public CurrentSettingsJob(CurrentSettings data)
        {
            parent = data;
            Load();
        }

        public override void Load()
        {
            // Only the fields read below come from storage. Description, JobPath, the client
            // fields, the plan and scale fields, the lot fields and the origin fields keep their
            // initializer values.
            ConfigurationManager morDataobj = Platform.GetConfigurationManager(GroupName);

            morDataobj.Get("Name", ref Name);

            morDataobj.Get("RefNo", ref RefNo);

            morDataobj.Get("Address1", ref Address1);
            morDataobj.Get("Address2", ref Address2);
            morDataobj.Get("Address3", ref Address3);

            morDataobj.Get("SurveyedBy", ref SurveyedBy);
            morDataobj.Get("SurveyedDate", ref SurveyedDate);

            morDataobj.Get("Company", ref Company);
            morDataobj.Get("CompanyAddress1", ref CompanyAddress1);
            morDataobj.Get("CompanyAddress2", ref CompanyAddress2);
            morDataobj.Get("CompanyAddress3", ref CompanyAddress3);

            morDataobj.Get("PlotScale", ref PlotScale);
            morDataobj.Get("PlotSheet", ref PlotSheet);
            morDataobj.Get("NorthPointSymbol", ref NorthPointSymbol);
            morDataobj.Get("AnnotateWhenPlotting", ref AnnotateWhenPlotting);
        }
        public override void Final()
        {
            // Writes back exactly the keys that Load reads. SaveGroup is called once, after all
            // the Set calls.
            ConfigurationManager morDataobj = Platform.GetConfigurationManager(GroupName);

            morDataobj.Set("Name", Name);

            morDataobj.Set("RefNo", RefNo);

            morDataobj.Set("Address1", Address1);
            morDataobj.Set("Address2", Address2);
            morDataobj.Set("Address3", Address3);

            morDataobj.Set("SurveyedBy", SurveyedBy);
            morDataobj.Set("SurveyedDate", SurveyedDate);

            morDataobj.Set("Company", Company);
            morDataobj.Set("CompanyAddress1", CompanyAddress1);
            morDataobj.Set("CompanyAddress2", CompanyAddress2);
            morDataobj.Set("CompanyAddress3", CompanyAddress3);

            morDataobj.Set("PlotScale", PlotScale);
            morDataobj.Set("PlotSheet", PlotSheet);
            morDataobj.Set("NorthPointSymbol", NorthPointSymbol);
            morDataobj.Set("AnnotateWhenPlotting", AnnotateWhenPlotting);
            morDataobj.SaveGroup();
        }
        public void Load(SortedList<string, object> list)
        {
            string bug = "";
            // Sheet general

            for (int i = 0; i < list.Keys.Count; i++)
            {
                string st = list.Keys[i];
                try
                {
                    // Casting a non-string value throws InvalidCastException, which the catch
                    // below rethrows as a plain Exception carrying the message and the text held
                    // in bug.
                    bug = st + @" " + '\t' + (string)list[st];
                    switch (st)
                    {
                        case "XX":
                            break;
                    }
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message + " " + bug);
                }
            }
        }
        public void Update(SortedList<string, object> list)
        {
            string bug = "";
            // Sheet general

            foreach (string st in list.Keys)
            {
                try
                {
                    bug = st + @" " + '\t' + (string)list[st];
                    switch (st)
                    {
                        case "XX":
                            break;
                    }
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message + " " + bug);
                }
            }
        }
        public ArrayList GetSettings(string textscale)
        {
            ArrayList list = new ArrayList();
            for (int i = 0; i < 13; i++) // number of things trying to get too
            {
                switch (i)
                {
                    case 0:
                        list.Add(true);
                        break;

                }
            }
            return list;
        }

        public void SetPlotDefaults(CurrentSettingsPlot plot)
        {
            // The plot is filled from the job only when InJobFile is set and the plot has not
            // already taken job-summary values. PlotFromJobSummary is set at the end, so a second
            // call does nothing.
            if (InJobFile && !plot.PlotFromJobSummary)
            {
                // An empty symbol leaves the plot's north point settings as they are. Otherwise
                // the plot gets this symbol name with NorthPointFromTitleBlock cleared, and its
                // offsets are overwritten from NorthPointOrigin, or kept when that string is
                // empty.
                if (!string.IsNullOrEmpty(NorthPointSymbol))
                {
                    plot.NorthPointName = NorthPointSymbol;
                    plot.NorthPointFromTitleBlock = false;
                    GetNorthPointOrigin(ref plot.NorthPointOffsetE, ref plot.NorthPointOffsetN);

                }

                // PlotScale is copied even when it is null or empty.
                plot.PlotScale = PlotScale;
                plot.PlotFromJobSummary = true;
            }
        }
        /// <summary>
        /// Update the settings in the jobsummary from save edited data.
        /// </summary>
        public void UpdateSettings(ArrayList data)
        {
            if (data != null)
            {
                for (int i = 0; i < data.Count; i++)
                {
                    switch (i)
                    {
                        case 0:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Calculate the scale to use for formatting text size
        /// If are printing in any scale you need it larger to read it or the layout may be off
        /// 1/1000 is current scale and text scale is normally 1/200
        /// 200*1000 = 200 000 Times the scale
        /// </summary>
        /// <returns></returns>
        public int GetTextPlottingScale(int currentScale)
        {
            // Starts from currentScale and, when PlotScale is non-empty, takes its parsed value
            // instead. For example, currentScale 1000 with PlotScale "200" returns 200, and with
            // PlotScale null returns 1000. A fractional value such as "250.7" is truncated to 250
            // by the cast.
            double textScale = currentScale;

            if (!string.IsNullOrEmpty(PlotScale))
            { double.TryParse(PlotScale, out textScale); }
            return (int)textScale;
        }
        public void SetNorthPointOrigin(double northPointOffsetE, double northPointOffsetN)
        {

            // Produces a colon-separated pair with three decimals each: E 12.3456 and N 7 give
            // "12.346:7.000", which GetNorthPointOrigin reads back. The width of 2 never pads,
            // because three decimals always make the text longer than two characters.
            NorthPointOrigin = string.Format("{0,2:f3}:{1,2:f3}", northPointOffsetE, northPointOffsetN);
        }
        public void GetNorthPointOrigin(ref double northPointOffsetE, ref double northPointOffsetN)
        {
            if (!string.IsNullOrEmpty(NorthPointOrigin)) // "123.456:321.654"
            {
                // Empty pieces are skipped and only the first two non-empty pieces count. So
                // "5::9" sets E to 5 and N to 9, a third piece is ignored, and a single piece sets
                // only E.
                string[] list = NorthPointOrigin.Split(new char[] { ':' });
                int i = 0;
                foreach (string str in list)
                {
                    if (string.IsNullOrEmpty(str)) continue;
                    if (i == 0) { double.TryParse(str, out northPointOffsetE); }
                    else if (i == 1) { double.TryParse(str, out northPointOffsetN); }
                    i++;
                }
            }
        }

        public static CurrentSettingsJob GetDataFromXML(string prefix, string source)
        {
            try
            {
                int head = 0;
                // The prefix is removed only when source starts with it, so text without the
                // prefix is validated and parsed whole.
                if (source.StartsWith(prefix))
                {
                    head = prefix.Length;
                }
                // Nothing is deserialized unless CSconstants.IsValidXMLJobSettings accepts the
                // text.
                if (CSconstants.IsValidXMLJobSettings(source.Substring(head)))
                {
                    XmlSerializer xsreader = new XmlSerializer(typeof(CurrentSettingsJob));
                    StringReader swreader = new StringReader(source.Substring(head));

                    CurrentSettingsJob temp;
                    // Deserialize builds the object through the parameterless constructor, which
                    // runs Load. Attributes missing from the XML therefore keep the stored
                    // configuration values.
                    temp = (CurrentSettingsJob)xsreader.Deserialize(swreader);
                    swreader.Close();
                    swreader.Dispose();
                    return temp;
                }
            }
            catch
            {
            }
            // Reached on rejected text and on any exception, for example a null source or prefix,
            // or XML the serializer cannot read.
            return null;
        }
        public string GetFileXMLData(string prefix)
        {
            return prefix + GetXMLData();
        }
        public string GetXMLData()
        {
            // create the serialiser 
            XmlSerializer xsreader = new XmlSerializer(typeof(CurrentSettingsJob));
            // and a place for it to put the data 
            StringWriter swreader = new StringWriter();
            // The writer settings drop the XML declaration, so the serialized text starts at the
            // JobSummary element.
            XmlWriter writer = XmlWriter.Create(swreader, GetXmlWriterSettings());
            xsreader.Serialize(writer, this);

            // Added to removed namespace info next to predefined job details variables/varibale names.

            string result = CStools.CleanXMLFragment(swreader.ToString());
            // CloseOutput is true, so closing writer also closes swreader. Its text was already
            // taken above, before the close.
            writer.Close();
            swreader.Close();
            swreader.Dispose();

            return result;
        }

        public static XmlWriterSettings GetXmlWriterSettings()
        {
            // ConformanceLevel.Auto lets the writer produce a fragment as well as a full document.
            return new XmlWriterSettings
            {
                OmitXmlDeclaration = true,
                ConformanceLevel = ConformanceLevel.Auto,
                CloseOutput = true
            };
        }
    }
}
