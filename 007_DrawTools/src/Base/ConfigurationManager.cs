using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Threading;

namespace Base
{
    /// <summary>
    /// Keeps named settings of a group in a sorted bag.
    /// </summary>
    [ComVisible(false)]
    public class ConfigurationManager
    {
        /// <summary>
        /// Uses the "CurrentUser" base and marks the manager as current.
        /// </summary>
        public ConfigurationManager(string groupName)
        {
            current = true;
            Initial(groupName, "CurrentUser");
        }

        public ConfigurationManager(string groupName, string basename)
        {
            current = false;
            Initial(groupName, basename);
        }

        protected bool current;

        protected string theGroupName;

        protected string theBaseName;

        protected bool groupFound;

        protected string keyPath;

        protected SortedList<string, object> extras;

        protected bool FileNotRegistry;

        /// <summary>
        /// Defaults to true.
        /// </summary>
        protected bool readWrite = true;

        /// <summary>
        /// Returns True if uses Registry
        /// </summary>
        public bool UseRegistry
        {
            // Defaults to registry, since FileNotRegistry starts false and no code shown changes
            // it.
            get { return !FileNotRegistry; }
        }

        /// <summary>
        /// Returns True if uses the file system
        /// </summary>
        public bool UseFileSystem
        {
            get { return FileNotRegistry; }
        }
        protected virtual bool openBaseKey()
        {
            return true;
        }


        /// <summary>
        /// Deletes all keys/sub-keys within the current application, if they don't
        /// exist no error is reported.
        /// </summary>
        public virtual void DeleteAll()
        {
        }

        /// <summary>
        /// Saves all keys/sub-key within the current application
        /// </summary>
        public virtual void SaveGroup()
        {

        }

        /// <summary>
        /// Sets the group and base names and creates an empty bag
        /// </summary>
        public virtual void Initial(string groupName, string basename)
        {
            theBaseName = basename;
            theGroupName = groupName;
            keyPath = groupName;

            // Values live only in this in-memory bag; the base SaveGroup and DeleteAll do nothing.
            extras = new SortedList<string, object>();
        }


        /// <summary>
        /// Sets a Boolean value
        /// </summary>
        /// <param name="name">Item to set</param>
        /// <param name="data">The Boolean to store</param>
        public bool Set(string name, Boolean data)
        {
            // Every Set returns true only when an existing entry was replaced; adding a new name
            // returns false. Exceptions are swallowed.
            bool rv = false;
            try
            {
                // Booleans are stored as text ("True"/"False"), and Get converts them back with
                // Convert.ToBoolean.
                if (extras.ContainsKey(name)) { extras[name] = data.ToString(); rv = true; }
                else extras.Add(name, data.ToString());
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Retrieves a Boolean value
        /// </summary>
        /// <param name="name">Item to get</param>
        /// <param name="data">The returned Boolean</param>
        public bool Get(string name, ref Boolean data)
        {
            bool rv = false;
            try
            {
                if (extras.ContainsKey(name)) { data = Convert.ToBoolean(extras[name]); rv = true; }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Sets a character
        /// </summary>
        /// <param name="name">Item to set</param>
        /// <param name="data">The Char to store</param>
        public bool Set(string name, Char data)
        {
            bool rv = false;
            try
            {
                if (extras.ContainsKey(name)) { extras[name] = data; rv = true; }
                else extras.Add(name, data);
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Gets a character
        /// </summary>
        /// <param name="name">Item to get</param>
        /// <param name="data">The returned Char</param>
        public bool Get(string name, ref Char data)
        {
            bool rv = false;
            try
            {
                if (extras.ContainsKey(name)) { data = Convert.ToChar(extras[name]); rv = true; }
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Sets an int value
        /// </summary>
        /// <param name="name">Item to set</param>
        /// <param name="data">The int to store</param>
        public bool Set(string name, int data)
        {
            bool rv = false;
            try
            {
                // Stored boxed as int; Get(int) unboxes it directly, so a value stored as text or
                // another numeric type fails to read and returns false.
                if (extras.ContainsKey(name)) { extras[name] = data; rv = true; }
                else extras.Add(name, data);
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Gets an int value
        /// </summary>
        /// <param name="name">Item to get</param>
        /// <param name="data">the returned int</param>
        /// <returns>Whether the setting has been read successfully</returns>
        public bool Get(string name, ref int data)
        {
            bool rv = false;
            try
            {
                if (extras.ContainsKey(name)) { data = (int)extras[name]; rv = true; }
                else rv = false;
            }
            catch { }
            return rv;

        }

        /// <summary>
        /// Sets a string
        /// </summary>
        /// <param name="name">Item to set</param>
        /// <param name="data">the string to store</param>
        /// <returns>Whether an existing setting has been replaced</returns>
        public bool Set(string name, string data)
        {
            bool rv = false;
            try
            {
                if (extras.ContainsKey(name)) { extras[name] = data; rv = true; }
                else if (string.IsNullOrEmpty(data)) extras.Add(name, "");
                else extras.Add(name, data);
            }
            catch { }
            return rv;
        }

        /// <summary>
        /// Gets an string
        /// </summary>
        /// <param name="name">Item to get</param>
        /// <param name="data">the returned string</param>
        /// <returns>Whether the setting has been read successfully</returns>
        public bool Get(string name, ref string data)
        {
            bool rv = false;
            try
            {
                // A non-string value makes the cast throw, which is swallowed; the result is false
                // and data is left unchanged.
                if (extras.ContainsKey(name)) { data = (string)extras[name]; rv = true; }
            }
            catch { }
            return rv;

        }

        /// <summary>
        /// Sets a Double
        /// </summary>
        /// <param name="name">Item to set</param>
        /// <param name="data">The number to Store</param>
        public bool Set(string name, double data)
        {
            // Stored as text in the current culture; Get(double) reads it back through
            // TranslateNumberString.
            return Set(name, data.ToString());
        }



        public bool Get(string name, ref float data)
        {
            // The current value is passed in so that it survives when the name is missing.
            double tran = data;
            bool br = Get(name, ref tran);
            data = (float)tran;
            return br;
        }
        /// <summary>
        /// Gets a Double
        /// </summary>
        /// <param name="name">Item to get</param>
        /// <param name="data">The returned number</param>
        /// <returns>Whether the setting has been read successfully</returns>
        public bool Get(string name, ref double data)
        {
            bool rv = false;
            try
            {
                if (extras.ContainsKey(name) && extras[name] != null)
                {
                    // Normalises the decimal separator to the current culture before parsing, so a
                    // value saved under a different culture still reads back.
                    string number = Translate.TranslateNumberString(extras[name].ToString(), Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                    // A failed TryParse sets data to 0 even though the return value is false.
                    if (!string.IsNullOrEmpty(number) && double.TryParse(number, out data)) rv = true;
                }
                else rv = false;
            }
            catch { }
            return rv;
        }


        /// <summary>
        /// Returns true if the group exists / Not always used
        /// </summary>
        /// <value></value>
        public bool GroupFound
        {
            get { return groupFound; }
        }

        /// <summary>
        /// Sets or retrieves a various bag for section by section retrieval
        /// </summary>
        public SortedList<string, object> Extras { get { return extras; } set { extras = value; } }







    }
}
