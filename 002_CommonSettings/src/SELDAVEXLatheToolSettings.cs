/*
 * Describes the tool edit configuration as six named folders, one per tool attribute, under the
 * "ToolEditConfig" subfolder of the FileFolderManager base. The names default to fixed values and
 * are written as XML attributes. They are read back with a fallback to those defaults when the XML
 * cannot be parsed.
 */
namespace CommonSettings
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using ResourcesBase;

    [Serializable]
    public class SELDAVEXLatheToolSettings : FileFolderManager
    {
        /// <summary>
        /// Private, so XmlSerializer does not write it; GetBaseSubfolder returns it in place of the
        /// base class value.
        /// </summary>
        private string _subFolder = "ToolEditConfig";

        [XmlAttribute]
        public string folder01 = "InsertShape";

        [XmlAttribute]
        public string folder02 = "ApproachAngle";

        [XmlAttribute]
        public string folder03 = "Version";

        [XmlAttribute]
        public string folder04 = "CuttingEdge";

        [XmlAttribute]
        public string folder05 = "NoseRadius";

        [XmlAttribute]
        public string folder06 = "Name";

        public SELDAVEXLatheToolSettings() : base()
        {
        }

        /// <summary>
        /// Forwards unchanged to the base implementation.
        /// </summary>
        public override void SetLastFilePath(string data)
        {
            base.SetLastFilePath(data);
        }

        public override string GetBaseSubfolder()
        {
            return _subFolder;
        }

        /// <summary>
        /// Unlike the lathe settings there is no USB entry, so this returns the same six names as
        /// GetFolderNamesOnly.
        /// </summary>
        public override String[] GetFolders()
        {
            return new String[]
                {folder01, folder02, folder03, folder04, folder05, folder06};
        }

        public override String[] GetFolderNamesOnly()
        {
            return new String[]
                {folder01, folder02, folder03, folder04, folder05, folder06};
        }

        /// <summary>
        /// Matches any of the six names ignoring case, so "name" and "Name" both count.
        /// </summary>
        public override bool IsFolder(string data)
        {
            return string.Compare(folder01, data, System.StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(folder02, data, System.StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(folder03, data, System.StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(folder04, data, System.StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(folder05, data, System.StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(folder06, data, System.StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// New documents here use the same "Tool-" prefix as the lathe settings.
        /// </summary>
        public override string GetNewDocPrefix()
        {
            return "Tool-";
        }

        /// <summary>
        /// Serializes the six folder attributes plus any public members of the base, then passes
        /// the text through CStools.CleanXMLFragment.
        /// </summary>
        public string GetXMLData()
        {
            XmlSerializer XmlSer = new XmlSerializer(typeof (SELDAVEXLatheToolSettings));
            StringWriter StreamWri = new StringWriter();
            XmlWriter XmlWr = XmlWriter.Create(StreamWri, GetXmlWriterSettings());

            XmlSer.Serialize(XmlWr, this);
            string strXMLData = CStools.CleanXMLFragment(StreamWri.ToString());
            XmlWr.Close();
            StreamWri.Close();
            return strXMLData;
        }

        /// <summary>
        /// Named like the lathe method but returns this type; null or malformed source yields the
        /// defaults instead of an exception.
        /// </summary>
        public static SELDAVEXLatheToolSettings GetSELDAVEXSettings(string source)
        {
            try
            {
                // Instantiate a file format serializer object.
                System.Xml.Serialization.XmlSerializer overlayVariablesSer =
                    new System.Xml.Serialization.XmlSerializer(typeof (SELDAVEXLatheToolSettings));
                // Instantiate a text reader object for the file stream.
                System.IO.StringReader myReader = new System.IO.StringReader(source);

                // Use the file format serializer to reinstantiate the overlayVariables object using the
                // stream created above.
                SELDAVEXLatheToolSettings rtnData = (SELDAVEXLatheToolSettings)overlayVariablesSer.Deserialize(myReader);
                myReader.Close();
                myReader.Dispose();
                return rtnData;
            }
            catch
            {
                // If something goes wrong, return a default, new object.
                return new SELDAVEXLatheToolSettings();
            }
        }

        /// <summary>
        /// Same serialized text as GetXMLData.
        /// </summary>
        public string GetXMLString()
        {
            XmlSerializer XmlSer = new XmlSerializer(typeof(SELDAVEXLatheToolSettings));
            StringWriter StreamWri = new StringWriter();
            XmlWriter XmlWr = XmlWriter.Create(StreamWri, GetXmlWriterSettings());

            XmlSer.Serialize(XmlWr, this);
            string strXMLData = CStools.CleanXMLFragment(StreamWri.ToString());
            StreamWri.Close();
            return strXMLData;
        }

        /// <summary>
        /// Omits the XML declaration and closes the StringWriter when the XmlWriter is closed.
        /// </summary>
        public static XmlWriterSettings GetXmlWriterSettings()
        {
            return new XmlWriterSettings()
                {
                    OmitXmlDeclaration = true,
                    ConformanceLevel = System.Xml.ConformanceLevel.Auto,
                    CloseOutput = true
                };
        }
    }
}
