/*
 * Holds serial port settings, all as strings, and converts them to and from an XML fragment in
 * which every public field becomes an attribute of a single element. Reading bad XML never throws,
 * because GetCommPortSettings falls back to a fresh object with the field defaults.
 */
namespace CommonSettings
{
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    [Serializable]
    public class CommPortSettings
    {
        [XmlAttribute]
        public string port = "COM2";

        [XmlAttribute]
        public string baud = "9600";

        /// <summary>
        /// Defaults give stopBits "1" and dataBits "8"; GetProperties prints them under their own
        /// labels as they stand.
        /// </summary>
        [XmlAttribute]
        public string stopBits = "1";

        [XmlAttribute]
        public string parity = "None";

        [XmlAttribute]
        public string flowControl = "None";

        [XmlAttribute]
        public string dataBits = "8";

        [XmlAttribute]
        public string instrumentKey = "801";

        [XmlAttribute]
        public string dataVersion = "1.10";

        [XmlAttribute]
        public string readTicks = "50";

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild this class, and the
        /// field initialisers supply the defaults it starts from.
        /// </summary>
        public CommPortSettings()
        {

        }

        /// <summary>
        /// Copies every field from data into the new object; data must not be null.
        /// </summary>
        public CommPortSettings(CommPortSettings data)
        {
            data.CopyTo(this);
        }

        /// <summary>
        /// Overwrites all nine settings on the target, including instrumentKey, dataVersion and
        /// readTicks.
        /// </summary>
        public void CopyTo(CommPortSettings data)
        {
            data.port = port;
            data.baud = baud;
            data.stopBits = stopBits;
            data.flowControl = flowControl;
            data.parity = parity;
            data.dataBits = dataBits;
            data.instrumentKey = instrumentKey;
            data.dataVersion = dataVersion;
            data.readTicks = readTicks;
        }

        /// <summary>
        /// Labels are lower case and come in a fixed order that differs from the field order. The
        /// instrumentdisabled and manualclose pairs are constant text and are not taken from any
        /// field.
        /// </summary>
        public string GetProperties()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("port:");
            sb.Append(port);
            sb.Append(" baud:");
            sb.Append(baud);
            sb.Append(" parity:");
            sb.Append(parity);
            sb.Append(" databits:");
            sb.Append(dataBits);
            sb.Append(" stopbits:");
            sb.Append(stopBits);
            sb.Append(" flowcontrol:");
            sb.Append(flowControl);
            sb.Append(" instrumentkey:");
            sb.Append(instrumentKey);
            sb.Append(" version:");
            sb.Append(dataVersion);
            sb.Append(" readticks:");
            sb.Append(readTicks);
            sb.Append(" instrumentdisabled:False manualclose:True");
            return sb.ToString();
        }

        /// <summary>
        /// With the defaults this gives "COM2 9600".
        /// </summary>
        public override string ToString()
        {
            return port + " " + baud;
        }

        /// <summary>
        /// Serializes this object with the shared writer settings and passes the text through
        /// CStools.CleanXMLFragment before returning it.
        /// </summary>
        public string GetXMLData()
        {
            XmlSerializer XmlSer = new XmlSerializer(typeof(CommPortSettings));
            StringWriter StreamWri = new StringWriter();
            XmlWriter XmlWr = XmlWriter.Create(StreamWri, GetXmlWriterSettings());

            XmlSer.Serialize(XmlWr, this);
            string strXMLData = CStools.CleanXMLFragment(StreamWri.ToString());
            XmlWr.Close();
            StreamWri.Close();
            return strXMLData;
        }

        /// <summary>
        /// Any failure, including null, empty or malformed source, is swallowed and yields a
        /// default object, so callers cannot tell bad input from stored defaults.
        /// </summary>
        public static CommPortSettings GetCommPortSettings(string source)
        {
            try
            {
                // Instantiate a file format serializer object.
                System.Xml.Serialization.XmlSerializer overlayVariablesSer =
                    new System.Xml.Serialization.XmlSerializer(typeof (CommPortSettings));
                // Instantiate a text reader object for the file stream.
                System.IO.StringReader myReader = new System.IO.StringReader(source);

                // Use the file format serializer to reinstantiate the overlayVariables object using the
                // stream created above.
                CommPortSettings rtnData = (CommPortSettings) overlayVariablesSer.Deserialize(myReader);
                myReader.Close();
                myReader.Dispose();
                return rtnData;
            }
            catch
            {
                // If something goes wrong, return a default, new object.
                return new CommPortSettings();
            }
        }

        /// <summary>
        /// Produces the same serialized text as GetXMLData.
        /// </summary>
        public string GetXMLString()
        {
            XmlSerializer XmlSer = new XmlSerializer(typeof(CommPortSettings));
            StringWriter StreamWri = new StringWriter();
            XmlWriter XmlWr = XmlWriter.Create(StreamWri, GetXmlWriterSettings());

            XmlSer.Serialize(XmlWr, this);
            string strXMLData = CStools.CleanXMLFragment(StreamWri.ToString());
            StreamWri.Close();
            return strXMLData;
        }

        /// <summary>
        /// No XML declaration is written, Auto conformance allows a fragment, and CloseOutput makes
        /// closing the XmlWriter also close the underlying StringWriter.
        /// </summary>
        public static XmlWriterSettings GetXmlWriterSettings()
        {
            return new XmlWriterSettings()
                {
                    OmitXmlDeclaration = true,
                    ConformanceLevel = ConformanceLevel.Auto,
                    CloseOutput = true
                };
        }
    }
}
