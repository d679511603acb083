using System;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;
using System.Xml;

namespace Base
{
    [ComVisible(false)]
    public class Tools
    {
        ///////////////////////////////////////////
        /// Parse XML string for the database field and data
        /// Returns data = field of valid = no field specified
        public static string ReadXMLString(string XML, string field)
        {
            if (string.IsNullOrEmpty(XML))
                return null;
            try
            {
                string data = "";
                using (XmlReader reader = XmlReader.Create(new StringReader(XML)))
                {
                    string key = "";
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                // key tracks the last element opened, not the nesting. Text after
                                // a child's end tag is therefore matched against the child's name.
                                key = reader.Name;
                                break;

                            case XmlNodeType.Text:
                                // Field names match case-insensitively. When the element appears
                                // more than once, the last match wins.
                                if (string.Compare(key, field, true) == 0)
                                    data = reader.Value;
                                break;

                            case XmlNodeType.XmlDeclaration:
                            case XmlNodeType.ProcessingInstruction:
                                break;

                            case XmlNodeType.Comment:
                                break;

                            case XmlNodeType.EndElement:
                                break;
                        }
                    }
                }
                if (string.IsNullOrEmpty(field))
                    return "valid";
                if (string.IsNullOrEmpty(data))
                    return "null";
                return data;
            }
            catch 
            {
            }
            return null;
        }

        /// <summary>
        /// Rewrites the XML, replacing the text of every element whose name matches field. Elements
        /// with no text node are left empty, so no value is added to them. On a parse error this
        /// returns the text written so far, or "".
        /// </summary>
        public static string UpdateXMLString(string XML, string field, string data)
        {
            if (string.IsNullOrEmpty(XML))
                return null;
            string text = "";
            try
            {
                using (StringReader stringReader = new StringReader(XML))
                {
                    using (StringWriter stringWriter = new StringWriter())
                    {
                        using (XmlReader reader = XmlReader.Create(stringReader))
                        {
                            using (XmlWriter writer = XmlWriter.Create(stringWriter, new XmlWriterSettings()))
                            {
                                string key = "";
                                while (reader.Read())
                                {
                                    switch (reader.NodeType)
                                    {
                                        case XmlNodeType.Element:
                                            writer.WriteStartElement(reader.Prefix, reader.Name, reader.NamespaceURI);
                                            // WriteAttributes moves the reader onto the attributes
                                            // and back to the element. IsEmptyElement is still
                                            // read correctly afterwards.
                                            writer.WriteAttributes(reader, true);
                                            key = reader.Name;

                                            // Self-closing elements produce no EndElement node, so
                                            // they are closed here.
                                            if (reader.IsEmptyElement)
                                                writer.WriteEndElement();
                                            break;

                                        case XmlNodeType.Text:
                                            if (string.Compare(key, field, true) == 0)
                                                writer.WriteString(data);
                                            else
                                                writer.WriteString(reader.Value);
                                            break;

                                        case XmlNodeType.EndElement:
                                            writer.WriteFullEndElement();
                                            break;

                                        case XmlNodeType.XmlDeclaration:
                                        case XmlNodeType.ProcessingInstruction:
                                            // The declaration is rewritten as a processing
                                            // instruction named "xml". Comments, CDATA and plain
                                            // whitespace are dropped from the output.
                                            writer.WriteProcessingInstruction(reader.Name, reader.Value);
                                            break;

                                        case XmlNodeType.SignificantWhitespace:
                                            writer.WriteWhitespace(reader.Value);
                                            break;
                                    }
                                }
                            }
                        }
                        text = stringWriter.ToString();
                    }
                }
            }
            catch 
            {
            }
            return text;
        }

        //////////////////////////
        public static bool IsZero(float data)
        {
            // The tolerance is 0.00005 either side. Values of exactly ±0.00005 do not count as
            // zero.
            return (data > -0.00005 && data < 0.00005);
        }

        public static bool IsEqual(float data, float data2)
        {
            return (Math.Abs(data - data2) < 0.00005);
        }

        //////////////////////////
		//this is odd, but codify uses this instead of toarray for .net 2.0
        public static string[] ArrayToStringArray(ArrayList properties)
        {
            int cntr = 0;
            string[] tmpary = new string[properties.Count];
            foreach (string item in properties)
            {
                tmpary[cntr] = item;
                cntr++;
            }
            return tmpary;
        }

        ////////////////////////
        public static bool IsTrue(string[] text)
        {
            if (text == null || text.Length == 0)
                return false;
            return IsTrue(text[0]);
        }

        /// <summary>
        /// Case- and whitespace-insensitive. Only true, yes, y and 1 count. Anything else,
        /// including "on", is false.
        /// </summary>
        public static bool IsTrue(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            string txt = text.Trim().ToLower();
            if (txt == "true" || txt == "yes" || txt == "y" || txt == "1")
                return true;
            return false;
        }

        //////////////////////////
        //may not need due to arrays
        public static int StrLen(string input)
        {
            if (!string.IsNullOrEmpty(input))
                return input.Length;
            return 0;
        }

        /// <summary>
        /// C-style length: the number of elements before the first zero, or the whole length if
        /// there is none.
        /// </summary>
        public static int StrLen(char[] input)
        {
            if (input != null)
            {
                for (int i = 0; i < input.Length; i++)
                    if (input[i] == 0)
                        return i;
                return input.Length;
            }
            return 0;
        }

        public static int StrLen(byte[] input)
        {
            if (input != null)
            {
                for (int i = 0; i < input.Length; i++)
                    if (input[i] == 0)
                        return i;
                return input.Length;
            }
            return 0;
        }

        //////////////////////////
        //may not need due to arrays
        public static void MemSet(ref string output, int size, int data)
        {
            output = "";
        }

        /// <summary>
        /// size must not exceed output.Length, or an IndexOutOfRangeException is thrown.
        /// </summary>
        public static void MemSet(ref char[] output, int size, int data)
        {
            for (int i = 0; i < size; i++)
                output[i] = (char)data;
        }

        public static void MemSet(ref byte[] output, int size, int data)
        {
            for (int i = 0; i < size; i++)
                output[i] = (byte)data;
        }

        //////////////////////////
        public static string[] GetImageResolutionKeys(string strData, int width, int LargeImageWidth)
        {
            int resolutions = 1;
            while (width > LargeImageWidth)
            {
                resolutions++;
                // Integer halving. A limit of 0 or less with a positive width never ends the loop.
                width /= 2;
            }

           
            if (resolutions == 1)
                return null;
			
            string[] ret = new string[resolutions];
            for (int i = 0; i < resolutions; i++)
            {

                if (i == 0)
                    ret[i] = strData;
                else
                    ret[i] = strData + "|" + i.ToString("00");
            }
			
            return ret;
        }
    }
}
