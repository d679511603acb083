/*
 * Holds a named feature whose attributes live in a string-to-string property bag; AddProperty
 * inserts or overwrites by label, and GetProperty returns an empty string for an unknown label.
 */
using System.Collections.Generic;

namespace JaltaRa
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Feature
    {
        public string id;
        public string Name;
        public string Desc;
        public string FeatureString;
        public Dictionary<string,string> Properties = new Dictionary<string, string>();

        /// <summary>
        /// Repeating a label replaces its value instead of throwing, as Dictionary.Add alone would.
        /// </summary>
        public void AddProperty(string label, string value)
        {
            if (Properties.ContainsKey(label))
            {
                Properties[label] = value;
            }
            else
            {
                Properties.Add(label, value);
            }
        }

        public string GetProperty(string label)
        {
            if (Properties.ContainsKey(label))
            {
                return Properties[label];
            }
            return "";
        }
    }
}
