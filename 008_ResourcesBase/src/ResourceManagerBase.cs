/*
 * Builds a name-to-text table from resources embedded in the executing assembly and answers
 * lookups from it. Create parses an XML resource and copies each rootData item's name and value
 * into a dictionary. For a language code that is neither empty nor "en", it then reads a matching
 * CSV resource whose rows add or replace entries. GetString only reads that dictionary, so Create
 * must run first; before that, every lookup returns null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using System.IO;

namespace ResourcesBase {
    public class ResourceManagerBase {
        #region Properties

        #endregion

        #region Members

        /// <summary>
        /// Parsed XML tree, held only while Create copies it into dict.
        /// </summary>
        root stringRoot = null;
        string baseNameIn = "";
        string baseDirectoryIn = "";
        /// <summary>
        /// Name-to-text table filled by Create and read by GetString; it is never cleared, so
        /// calling Create again adds to it.
        /// </summary>
        Dictionary<string, string> dict = new Dictionary<string, string>();

        #endregion

        #region Construction/Destruction

        public ResourceManagerBase() {
        }

        public ResourceManagerBase Create(string baseName, string directory, string languageCode) {
            baseNameIn = baseName;
            baseDirectoryIn = directory;

            // Resource name is directory and baseName joined by a dot, e.g.
            // "ResourcesBase.Strings" and "Strings.xml" give "ResourcesBase.Strings.Strings.xml".
            using (Stream streamIn = GetEmbeddedFile(directory + "." + baseName)) {
                try {
                    stringRoot = ObjectXMLSerializer<root>.LoadStream(streamIn, SerializedFormat.Document);
                }
                catch (Exception ex) {
                    throw new Exception("Profile Load Failed. Path: " + baseName + " Message: " + ex.ToString());
                }
            }

            if (stringRoot != null) {
                foreach (var renderingIntent in stringRoot.Items) {
                    if (renderingIntent is rootData) {
                        rootData data = (rootData)renderingIntent;
                        // In the XML the first item with a given name wins and later duplicates
                        // are skipped.
                        if (!dict.ContainsKey(data.name)) {
                            dict.Add(data.name, data.value);
                        }
                    }
                }
            }

            // English or no code keeps the XML text alone; the comparison ignores case, so "EN"
            // also skips the CSV.
            if ((!string.IsNullOrEmpty(languageCode))
                    &&
                (string.Compare(languageCode, "en", StringComparison.OrdinalIgnoreCase) != 0)) {

                // With languageCode "de", "Strings.xml" becomes "Strings-DE.csv" under the same
                // directory prefix; a missing CSV makes GetEmbeddedFile throw.
                string csvFile = directory + "." + baseName.Replace(".xml", "-" + languageCode.ToUpper() + ".csv");
                using (Stream streamIn = GetEmbeddedFile(csvFile)) {
                    using (StreamReader file = new StreamReader(streamIn, Encoding.UTF8)) {
                        INI_Manager iniManager = new INI_Manager();
                        iniManager.Reload(file.ReadToEnd());

                        bool bHeader = true;
                        SortedList<string, int> header = new SortedList<string, int>();

                        string strLine = "";
                        string[] values = null;
                        string[] header_values = null;

                        // The header length passed is 0 until the first non-empty line has been
                        // stored as the header.
                        while (iniManager.ReadCSVLine(ref strLine, ref values, header_values == null ? 0 : header_values.Length)) {
                            if (!string.IsNullOrEmpty(strLine)) {
                                if (bHeader) {
                                    header_values = new string[values.Length];
                                    for (int i = 0; i < values.Length; i++) {
                                        header_values[i] = values[i];
                                    }

                                    bHeader = false;
                                } else {
                                    // Item 0 of each data row is the key and item 2 the translated
                                    // text; CSV rows overwrite XML text with the same key.
                                    string key = iniManager.GetDataItem(0, header_values, values);
                                    string value = iniManager.GetDataItem(2, header_values, values);
                                    if (!dict.ContainsKey(key)) {
                                        dict.Add(key, value);
                                    } else {
                                        dict[key] = value;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            stringRoot = null;
            // Returns this so construction and loading can be chained.
            return this;
        }

        public string GetString(string stringName, System.Globalization.CultureInfo culture) {
            if (dict.ContainsKey(stringName)) {
                return dict[stringName];
            } else {
                return null;
            }
        }

        public Dictionary<string, string> GetKeyValuePairs() {
            return null;
        }

        private Stream GetEmbeddedFile(string fileName) {
            System.Reflection.Assembly _assembly = System.Reflection.Assembly.GetExecutingAssembly();
            Stream result = _assembly.GetManifestResourceStream(fileName);
            // GetManifestResourceStream gives null for an unknown name, turned here into an
            // exception naming the resource.
            if (result == null) {
                throw new Exception("Could not locate the embedded resource. " + fileName);
            }

            return result;
        }

        #endregion
    }
}
