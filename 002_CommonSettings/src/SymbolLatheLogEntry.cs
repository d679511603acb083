/*
 * Flattens a SymbolLathe into a row of space-separated string attributes and serializes it as an
 * XML fragment for a tool log. The lathe flag and the file name are private, so they are not
 * serialized. They only decide whether Copy puts the file name in front of the shape, which means
 * they must be set through the three-argument constructor before Copy runs.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using JaltaRa;
using Base;

namespace CommonSettings
{
    [Serializable]
    public class SymbolLatheLogEntry
    {
        private bool IsLathe = false;

        [XmlAttribute]
        public string Status = "0 N";

        [XmlAttribute]
        public string Shape = "";

        [XmlAttribute]
        public string Nose = "";

        [XmlAttribute]
        public string Version = "";

        [XmlAttribute]
        public string Approach = "";

        [XmlAttribute]
        public string CutLengthWidth = "";

        [XmlAttribute]
        public string OffsetInsertXYZ = "";

        [XmlAttribute]
        public string OffsetRefXYZ = "";

        [XmlAttribute]
        public string OffsetFineXYZ = "";

        private string FileName = "";

        public SymbolLatheLogEntry()
        {
        }

        public SymbolLatheLogEntry(SymbolLathe data, bool lathe, string fileName)
        {
            IsLathe = lathe;
            FileName = fileName;
            Copy(data);
        }

        public void Copy(SymbolLathe data)
        {
            Shape = String.Format("{0} {1} {2}", data.ShapeName, data.ShapeKey, data.ShapeAngle);
            // Example: a lathe entry from "Tool7.sym" gets "Tool7 " in front of the shape name,
            // key and angle.
            if (IsLathe && !String.IsNullOrEmpty(FileName))
                Shape = Path.GetFileNameWithoutExtension(FileName) + " " + Shape;

            Nose = String.Format("{0} {1}", data.NoseAngle, CStools.GetNoDecimals(data.NoseRadius));

            // A width that formats to "0" is left out, so the field holds just the length.
            // Otherwise the width follows the length unless the width is empty.
            if (CStools.GetNoDecimals(data.CutEdgeWidth) == "0")
                CutLengthWidth = CStools.GetNoDecimals(data.CutEdgeLength);
            else
                CutLengthWidth = CStools.GetNoDecimals(data.CutEdgeLength) + (String.IsNullOrEmpty(data.CutEdgeWidth) ? "" : " " + CStools.GetNoDecimals(data.CutEdgeWidth));

            Version = String.Format("{0} {1}", data.Version, data.Direction);
            Approach = String.Format("{0} {1}", data.ApproachKey, data.ApproachAngle);

            // Each offset group is written only when a component differs from the exact text
            // "0.0", so "0" or "0.00" still counts as set. A group that is not written keeps its
            // earlier value, which is empty for a new entry.
            if (data.OffsetFineX != "0.0" || data.OffsetFineY != "0.0" || data.OffsetFineZ != "0.0")
                OffsetFineXYZ = String.Format("{0} {1} {2}", CStools.GetNoDecimals(data.OffsetFineX), CStools.GetNoDecimals(data.OffsetFineY), CStools.GetNoDecimals(data.OffsetFineZ));

            if (data.OffsetInsertX != "0.0" || data.OffsetInsertY != "0.0" || data.OffsetInsertZ != "0.0")
                OffsetInsertXYZ = String.Format("{0} {1} {2}", CStools.GetNoDecimals(data.OffsetInsertX), CStools.GetNoDecimals(data.OffsetInsertY), CStools.GetNoDecimals(data.OffsetInsertZ));

            if (data.OffsetRefX != "0.0" || data.OffsetRefY != "0.0" || data.OffsetRefZ != "0.0")
                OffsetRefXYZ = String.Format("{0} {1} {2}", CStools.GetNoDecimals(data.OffsetRefX), CStools.GetNoDecimals(data.OffsetRefY), CStools.GetNoDecimals(data.OffsetRefZ));

            if (CStools.IsTrue(data.Reference))
                Status = data.OffsetCount.ToString() + " Y";
            else
                Status = data.OffsetCount.ToString() + " N";
        }

        public string GetXMLString()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SymbolLatheLogEntry));
            StringWriter textWriter = new StringWriter();
            // The writer settings drop the XML declaration, so the serialized text is a fragment,
            // which CStools.CleanXMLFragment then processes.
            XmlWriter xmlWriter = XmlWriter.Create(textWriter, GetXmlWriterSettings());
            serializer.Serialize(xmlWriter, this);
            string fragment = CStools.CleanXMLFragment(textWriter.ToString());
            textWriter.Close();
            return fragment;
        }

        /// <summary>
        /// Auto conformance lets the writer accept fragment content. CloseOutput makes closing the
        /// XmlWriter also close the underlying writer.
        /// </summary>
        public static XmlWriterSettings GetXmlWriterSettings()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            settings.ConformanceLevel = ConformanceLevel.Auto;
            settings.CloseOutput = true;
            return settings;
        }
    }
}
