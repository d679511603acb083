using System;
using System.Xml;
using System.Collections;
using IO = System.IO;

using Base;
using CommonSettings.Files;

namespace CommonSettings
{
    /// <summary>
    /// Summary description for ApplicationSettings.
    /// Create custom settings from an .xml file.
    /// </summary>
    public sealed class ApplicationSettings : IDisposable
    {
        /// <summary> Location of Command Xml file. </summary>
        const string FileName = "ApplicationSettings.XML";
        const string RootElement = "ApplicationSettings";
        const string SettingElement = "data";
        const string Attr01 = "name";
        const string ValueElement = "value";
        const string PathSeparator = "/";
        const string ElementMenu = "MenuSettings";
        const string ElementAll = "GeneralSettings";
        const string ElementHelp = "HelpSettings";

        /// <summary>XML document.</summary>
        private XmlDocument Document;
        private string startPath;
        private string startFileName;

        /// <summary>
        /// Find the configuration file. First try the start in the current directory.
        /// If not found, use the working directory as a fallback.
        /// Once the file is found, load it as a document for updating.
        /// </summary>
        public ApplicationSettings(string fileName)
        {
            // Settings are read from and written back to the startup directory only; if the named
            // file is missing there, the built-in default name is used instead, in that same
            // directory.
            startPath = Platform.StartupPath;
            string path = startPath + IO.Path.DirectorySeparatorChar + fileName;
            if (IO.File.Exists(path))
            {
                this.startFileName = fileName;
            }
            else
            {
                this.startFileName = FileName;
            }
            // A missing or unreadable file yields a fresh document holding only the root element,
            // so Document is never null after construction.
            this.Document = OpenDocument();
        }

        #region Document
        /// <summary>
        /// Return the opened XML document.
        /// </summary>
        public XmlDocument XmlDocument
        {
            get
            {
                return this.Document;
            }
        }
        #endregion

        #region Update
        /// <summary>
        /// For a given element and value, update the file.
        /// </summary>
        public bool SetHelpValue(string Name, string Value)
        {
            return SetValue(Name, Value, ElementHelp);
        }

        /// <summary>
        /// For a given element and value, update the file.
        /// </summary>
        public bool SetMenuValue(string Name, string Value)
        {
            return SetValue(Name, Value, ElementMenu);
        }

        /// <summary>
        /// For a given element and value, update the file.
        /// </summary>
        public bool SetValue(string Name, string Value)
        {
            return SetValue(Name, Value, ElementAll);
        }

        /// <summary>
        /// For a given element and value, update the file.
        /// </summary>
        public bool SetValue(string Name, string Value, string element)
        {
            bool OkStatus = false;
            if (Name.Length==0)
            {
                return OkStatus;
            }

            // Unlike GetValue, no "mc." prefix is added, so a value stored here under "X" is found
            // by GetValue("mc.X") rather than GetValue("X").
            String stName = Name;

            //find node with attribute
            foreach (XmlNode node in Document.SelectNodes(GetPath(element)))
            {
                // Entries lacking a name attribute or a value child throw here and are skipped by
                // the empty catch, so a malformed entry is treated as no match.
                try
                {
                    if (node.Attributes[Attr01].Value.Equals(stName))
                    {
                        if (Name.Length > 0)
                        {
                            XmlNode ChildNode = node.FirstChild;
                            while (ChildNode.Name != ValueElement)
                            {
                                ChildNode = ChildNode.NextSibling;
                            }
                            if (ChildNode != null)			//update name and return
                            {
                                if (ChildNode.Name == ValueElement)
                                {
                                    ChildNode.InnerText = Value;
                                    return true;
                                }
                            }
                        }
                        // A matching entry that somehow has no usable value child stops the search
                        // and falls through to append a new entry with the same name.
                        break;
                    }
                }
                catch
                {
                }
            }

            //last one wins - single shared list
            XmlNode xNode = Document.SelectSingleNode(GetInsertPath(element));
            
            // If the group element is missing it is created under the document's root element,
            // so a document that starts with an XML declaration is handled as well.
            if (xNode == null && Document.HasChildNodes)
            {
                XmlNode firstElement = Document.DocumentElement;
                XmlNode node1 = Document.CreateElement(element);
                firstElement.AppendChild(node1);
            }

            xNode = Document.SelectSingleNode(GetInsertPath(element));

            if (xNode != null)
            {
                //add a new one
                XmlNode node = Document.CreateElement(SettingElement);
                //add att to node created
                node.Attributes.Append(Document.CreateAttribute(Attr01));
                node.Attributes[Attr01].Value = stName;

                //create the child and text nodes
                XmlElement valueElement = Document.CreateElement(ValueElement);
                XmlText textValue = Document.CreateTextNode(Value);

                //add them to newly created node
                node.AppendChild(valueElement);
                node.LastChild.AppendChild(textValue);

                //add them to xml document
                xNode.AppendChild(node);
                // A group that still cannot be found leaves the document unchanged and returns
                // false.
                OkStatus = true;
            }
            return OkStatus;
        }

        /// <summary>
        /// Save the control file.
        /// </summary>
        public bool Final()
        {
            return this.SaveDocument(Document);
        }
        #endregion

        #region Remove
        /// <summary>
        /// Remove
        /// </summary>
        public bool RemoveHelpValue(string Name)
        {
            return RemoveValue(Name, ElementHelp);
        }
        /// <summary>
        /// Remove
        /// </summary>
        public bool RemoveMenuValue(string Name)
        {
            return RemoveValue(Name, ElementMenu);
        }
        /// <summary>
        /// Remove
        /// </summary>
        public bool RemoveValue(string Name)
        {
            return RemoveValue(Name, ElementAll);
        }
        /// <summary>
        /// Remove
        /// </summary>
        public bool RemoveValue(string Name, string element)
        {
            //find node with attribute
            foreach (XmlNode node in Document.SelectNodes(GetPath(element)))
            {
                if (node.Attributes[Attr01].Value.Equals(Name))
                {
                    node.ParentNode.RemoveChild(node);
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Read
        /// <summary>
        /// Return the value for a specified document element.
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public string GetHelpValue(string Name)
        {
            return GetValue(Name, ElementHelp);
        }
        /// <summary>
        /// Return the value for a specified document element.
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public string GetMenuValue(string Name)
        {
            return GetValue(Name, ElementMenu);
        }
        /// <summary>
        /// Return the value for a specified document element.
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public string GetValue(string Name)
        {
            return GetValue(Name, ElementAll);
        }
        /// <summary>
        /// Return the value for a specified document element.
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public string GetValue(string Name, string element)
        {
            string stName = "mc." + Name;

            //find node with attribute
            foreach (XmlNode node in Document.SelectNodes(GetPath(element)))
            {
                try
                {
                    if (node.Attributes[Attr01].Value.Equals(stName))
                    {
                        XmlNode ChildNode = node.FirstChild;
                        while (ChildNode.Name != ValueElement)
                        {
                            ChildNode = ChildNode.NextSibling;
                        }
                        return ChildNode.InnerText;
                    }
                }
                catch
                {
                }
            }

            //no match
            return null;
        }
        /// <summary>
        /// Clear the node list.
        /// </summary>
        public void ClearSettings()
        {
            // Replaces the in-memory document only; the file on disk is unchanged until the next
            // save.
            this.Document = CreateDocument();
        }

        #endregion

        #region Private Utilities
        /// <summary>
        /// Format a path.
        /// </summary>
        public string GetPath(string element)
        {
            if (string.IsNullOrEmpty(element))
            {
                return PathSeparator + RootElement + PathSeparator + SettingElement;
            }
            return PathSeparator + RootElement  + PathSeparator + element + PathSeparator + SettingElement;
        }
        /// <summary>
        /// Format a path.
        /// </summary>
        public string GetInsertPath(string element)
        {
            if (string.IsNullOrEmpty(element))
            {
                return PathSeparator + RootElement;
            }
            return PathSeparator + RootElement  + PathSeparator + element;
        }

        /// <summary>
        /// Extract from file.
        /// </summary>
        public Hashtable GetSettings(string element)
        {
            //read all the database entries
            XmlNodeList nodes = Document.SelectNodes(GetPath(element));

            //add to the hashtable list
            Hashtable activeCommands = new Hashtable(nodes.Count);
            foreach (XmlNode node in nodes)
            {
                //drill down to the data item and get its value
                XmlNode childNode = node.FirstChild;
                while (childNode != null)
                {
                    if (childNode.Name == ValueElement)
                    {
                        break;
                    }
                    childNode = childNode.NextSibling;
                }

                //add
                if (childNode != null)
                {
                    activeCommands.Add(node.Attributes[Attr01].Value, childNode.InnerText);
                }
            }

            return activeCommands;
        }

        /// <summary>
        /// Save settings to file.
        /// </summary>
        public void SaveConfiguration()
        {
            this.SaveDocument(Document);
        }

        /// <summary>
        /// Open
        /// </summary>
        private XmlDocument OpenDocument()
        {
            IO.FileStream fileIn = null;
            XmlDocument document = null;
            try
            {
                fileIn = new IO.FileStream(this.startPath + IO.Path.DirectorySeparatorChar +
                    this.startFileName, IO.FileMode.Open, IO.FileAccess.Read);
                document = new XmlDocument();

                //load the server info
                XmlTextReader reader = new XmlTextReader(fileIn);
                // A null resolver stops the reader from fetching external DTDs or entities while
                // loading.
                reader.XmlResolver = null;
                document.Load(reader);
                reader.Close();
            }
            catch(Exception)
            {
                // Any open or parse failure falls back to an empty default document; the bad file
                // is left untouched until the next save overwrites it.
                return CreateDocument();
            }
            finally
            {
                if (fileIn != null)
                {
                    fileIn.Close();
                }
            }
            return document;
        }

        /// <summary>
        /// Create default.
        /// </summary>
        static XmlDocument CreateDocument()
        {
            XmlDocument document = new XmlDocument();
            // The declaration is created but never appended, so a new document starts directly
            // with the root element.
            XmlDeclaration declarationNode = document.CreateXmlDeclaration("1.0", null, "yes");
            XmlElement firstElement = document.CreateElement(RootElement);
            document.AppendChild(firstElement);
            return document;
        }

        /// <summary>
        /// Save the document to the settings file.
        /// </summary>
        private bool SaveDocument(XmlDocument document)
        {
            bool saved = true;
            try
            {
                IO.FileStream fileOut = new IO.FileStream(this.startPath + IO.Path.DirectorySeparatorChar +
                    this.startFileName, IO.FileMode.OpenOrCreate, IO.FileAccess.Write);
                // OpenOrCreate does not truncate, so the length is cleared first; without this a
                // shorter document would leave stale bytes from the old file at its end.
                fileOut.SetLength(0);
                // The file is written as UTF-16 with a byte-order mark; XmlDocument detects that
                // encoding on the next load.
                System.Text.UnicodeEncoding encoding = new System.Text.UnicodeEncoding();
                XmlTextWriter writer1 = new XmlTextWriter(fileOut, encoding);
                document.Save(writer1);
                writer1.Close();
                fileOut.Close();
            }
            catch
            {
                // Any I/O or write failure is reported only through the return value.
                saved = false;
            }
            return saved;
        }

        #region IDisposable Members
        /// <summary>
        /// Clear
        /// </summary>
        public void Dispose()
        {
        }
        #endregion

        #endregion
    }
}
