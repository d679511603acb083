namespace CommonSettings
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Summary description for SpecialName</summary>
    [Serializable]
    public class SpecialName : IDisposable
    {
        /// <summary>
        /// Determines whether or not the special code is Active
        /// </summary>
        [XmlAttribute()]
        public bool Active = true;

        /// <summary>
        /// Gets or sets the key to the special code.
        /// </summary>
        [XmlAttribute()]
        public int Key;

        /// <summary>
        /// Gets or sets the name of the special code
        /// </summary>
        [XmlAttribute()]
        public string NameText;

        /// <summary>
        /// Gets or sets a value indicating whether this is a system defined code
        /// </summary>
        [XmlAttribute()]
        public bool SystemFlag;

        /// <summary>
        /// Indicates that the user will be asked to provide a value for the code.
        /// </summary>
        [XmlAttribute()]
        public bool Prompt;

        /// <summary>
        /// Indicates that the value of the code is taken from the job file.
        /// </summary>
        [XmlAttribute()]
        public bool InJobFile;

        /// <summary>
        /// Contents.
        /// </summary>
        public string Contents;

        /// <summary>
        /// Initializes a new instance of the SpecialName class.
        /// </summary>
        public SpecialName()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SpecialName class.
        /// </summary>
        /// <param name="name">name.</param>
        /// <param name="content">content.</param>
        public SpecialName(string name, string content)
        {
            this.NameText = name;
            this.Contents = content;
        }

        /// <summary>
        /// Initializes a new instance of the SpecialName class.
        /// </summary>
        /// <param name="data">data item.</param>
        public SpecialName(SpecialName data)
        {
            // Every field except Active is copied from the source, so a copy always starts Active
            // whatever the source held.
            data.CopyTo(this);
        }

        /// <summary>
        /// Dispose of items
        /// </summary>
        /// <param name="dispose">true to Dispse</param>
        public void Dispose(bool dispose)
        {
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
        }

        /// <summary>
        /// ToString
        /// </summary>
        /// <returns>string class.</returns>
        public override string ToString()
        {
            // Gives "Key:NameText", for example "20:Date.Long".
            return this.Key.ToString() + ":" + this.NameText;
        }

        /// <summary>
        /// Clear the contents and reset to default values
        /// </summary>
        public void Clear()
        {
            // These defaults match the group's start key of 10 and do not change SystemFlag,
            // Prompt, InJobFile or Active.
            this.Key = 10;
            this.NameText = "new";
            this.Contents = "new special name";
        }

        /// <summary>
        /// Copy a special name.
        /// </summary>
        /// <param name="data">destination Record</param>
        public void CopyTo(SpecialName data)
        {
            // Active is not copied, so the destination keeps its own activation state.
            data.Key = this.Key;
            data.NameText = this.NameText;
            data.SystemFlag = this.SystemFlag;
            data.Prompt = this.Prompt;
            data.InJobFile = this.InJobFile;
            data.Contents = this.Contents;
        }

        /// <summary>
        /// Check it is an valid name. Will not allow new entries without a name
        /// </summary>
        /// <returns>true for valid entry</returns>
        public bool IsValidName()
        {
            // An entry is rejected only when both name and contents are empty; either one on its
            // own is enough to pass.
            if (string.IsNullOrEmpty(this.NameText) && string.IsNullOrEmpty(this.Contents))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Return the name for display, marked when inactive
        /// </summary>
        /// <returns>string with name</returns>
        public string GetDisplayNameText()
        {
            if (this.Active)
            {
                return this.NameText;
            }

            // Inactive names stay listed but carry a suffix, so "User.Name" shows as "User.Name
            // (Inactive)".
            return this.NameText + " (Inactive)";
        }

        /// <summary>
        /// Return a string of the visible data in the container
        /// </summary>
        /// <returns>string with data</returns>
        public string GetDisplayData()
        {
            StringBuilder sb = new StringBuilder();

            string strActive = "False";
            if (this.Active)
            {
                strActive = "True";
            }

            // Empty or null fields show as "..." so the tab-separated columns keep their place.
            string tlbl = "...";
            if (!string.IsNullOrEmpty(this.Contents))
            {
                tlbl = this.Contents;
            }

            string tname = "...";
            if (!string.IsNullOrEmpty(this.NameText))
            {
                tname = this.NameText;
            }

            // Each entry becomes one line of name, contents and active state, separated by tabs
            // and ended by CRLF.
            sb.Append(tname + "\t");
            sb.Append(tlbl + "\t");
            sb.Append(strActive + "\r\n");

            return sb.ToString();
        }

        /// <summary>
        /// Get the "value" of the item according to its type
        /// </summary>
        /// <returns>string value</returns>
        public string GetDisplayValue()
        {
            // The system flag is checked first, so a system code never yields its stored Contents,
            // even when Prompt or InJobFile is also set.
            if (this.SystemFlag)
            {
                // Names are compared exactly and case-sensitively, so "date.long" falls through to
                // the "%SYSTEM%" marker.
                if (this.NameText == "Date.Long")
                {
                    // The date and time values are read from the clock on every call, using the
                    // current culture's formats.
                    return DateTime.Now.ToLongDateString();
                }

                if (this.NameText == "Date.Short")
                {
                    return DateTime.Now.ToShortDateString();
                }

                if (this.NameText == "Now.Long")
                {
                    return DateTime.Now.ToLongTimeString();
                }

                if (this.NameText == "Now.Short")
                {
                    return DateTime.Now.ToShortTimeString();
                }

                if (this.NameText == "User.Name")
                {
                    return Environment.UserName;
                }

                if (this.NameText == "User.Domain")
                {
                    return Environment.UserDomainName;
                }

                // A system code with an unrecognised name returns this marker instead of a value.
                return "%SYSTEM%";
            }

            // InJobFile takes priority over Prompt when both are set.
            if (this.InJobFile)
            {
                return "%INJOB%";
            }

            if (this.Prompt)
            {
                return "%PROMPT%";
            }

            return this.Contents;
        }
    }

    /// <summary>
    /// Contains a group of special names.
    /// </summary>
    [Serializable]
    public class NameGroup : IDisposable
    {
        /// <summary>
        /// Initial Key Value. 
        /// </summary>
        private static int startKey = 10;

        /// <summary>
        /// Default increment Key Value		
        /// </summary>
        private static int incrementKey = 10;

        /// <summary>
        /// Gets or sets the key to the group.
        /// </summary>
        [XmlAttribute()]
        public int Key;

        /// <summary>
        /// Gets or sets the group name
        /// </summary>
        [XmlAttribute()]
        public string GroupName;

        /// <summary>
        /// Gets or sets a value indicating whether this is the overall group
        /// </summary>
        [XmlAttribute()]
        public bool AllGroup;

        /// <summary>
        /// Gets or sets the desciptive text
        /// </summary>
        public string Description;

        /// <summary>
        /// Gets or sets the Array container
        /// </summary>
        [XmlArray("Names")]
        [XmlArrayItem("Name", typeof(SpecialName))]
        public ArrayList Names = new ArrayList();

        /// <summary>
        /// Initializes a new instance of the NameGroup class.
        /// </summary>
        public NameGroup()
        {
        }

        /// <summary>
        /// Finalizes an instance of the NameGroup class.
        /// </summary>
        ~NameGroup()
        {
            if (this.Names != null)
            {
                this.Names.Clear();
            }
        }

        /// <summary>
        /// Dispose of items
        /// </summary>
        /// <param name="dispose">true to Dispse</param>
        public void Dispose(bool dispose)
        {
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
            if (this.Names != null)
            {
                this.Names.Clear();
            }
        }

        /// <summary>
        /// Clear the contents and reset to default values
        /// </summary>
        public void Clear()
        {
            this.Key = 10;
            this.GroupName = "General";
            this.Description = "Odds and Sods";
            this.Names.Clear();
        }

        /// <summary>
        /// Copy an existing container item to the supplied SpecialName class.
        /// </summary>
        /// <param name="pro">SpecialName class. destination values</param>
        /// <param name="key">key to find the item</param>
        public void CopyTo(SpecialName pro, int key)
        {
            foreach (SpecialName checkPro in this.Names)
            {
                if (checkPro.Key == key)
                {
                    checkPro.CopyTo(pro);
                    break;
                }
            }
        }

        /// <summary>
        /// Check that the container already doesn't contain the supplied item.
        /// </summary>
        /// <param name="pro">SpecialName class to check</param>
        /// <returns>next free Key number, or -1 when already contained</returns>
        public int ContainsName(SpecialName pro)
        {
            // Stays -1 when the name is null or empty, so an unnamed entry reads the same as a
            // duplicate to the caller.
            int found = -1;

            /*  Check for Dots in the Name  */
            string[] nametext = null;
            if (!string.IsNullOrEmpty(pro.NameText))
            {
                if (pro.NameText.Contains("."))
                {
                    // A dotted name is checked part by part, so "User.Name" is tested as "User"
                    // and "Name".
                    nametext = pro.NameText.Trim().Split(new char[] { '.' });
                }
                else
                {
                    nametext = new string[] { pro.NameText.Trim() };
                }

                // Starts at -10, so an empty group returns -10 + 10 = 0 as the first free key.
                int keyHighwaterMark = -10;
                foreach (SpecialName checkPro in this.Names)
                {
                    // Check for exact name
                    int count = 0;
                    foreach (string name in nametext)
                    {
                        // This is a substring test, so "Date" counts as contained in "Date.Long",
                        // and a short name can match a longer entry that holds all of its parts.
                        if (checkPro.NameText.Contains(name))
                        {
                            count++;
                        }
                    }

                    if (count == nametext.Length)
                    {
                        return -1;
                    }

                    // Check for "special" use of names with dots instead of spaces
                    if (count == nametext.Length - 1
                        && checkPro.NameText.Trim().Split(new char[] { '.' }).Length != nametext.Length
                        && checkPro.NameText.Contains(nametext[0])
                        && checkPro.NameText.Contains(nametext[nametext.Length - 1]))
                    {
                        return -1;
                    }

                    // The high-water mark covers only entries examined before any duplicate is
                    // found; a duplicate returns straight away.
                    if (checkPro.Key > keyHighwaterMark)
                    {
                        keyHighwaterMark = checkPro.Key;
                    }
                }

                // The next key is the highest existing key plus 10; for keys 10, 30 and 20 it
                // returns 40.
                found = keyHighwaterMark + incrementKey;
            }

            return found;
        }

        /// <summary>
        /// Copy the container.
        /// </summary>
        /// <param name="datain">source data</param>
        /// <returns>new instance</returns>
        public NameGroup CopyGroup(NameGroup datain)
        {
            // The copy is made by an XML round trip, so it is deep, and only members the
            // serializer writes survive.
            XmlSerializer ser = new XmlSerializer(typeof(NameGroup));

            StringWriter sr = new StringWriter();
            ser.Serialize(sr, datain);
            StringReader sr1 = new StringReader(sr.ToString());
            NameGroup copyData = (NameGroup)ser.Deserialize(sr1);
            // The reader is not disposed here; both hold only in-memory strings.
            sr.Dispose();

            return copyData;
        }

        /// <summary>
        /// Return a string of the visible data in the container
        /// </summary>
        /// <returns>string with data</returns>
        public string GetDisplayData()
        {
            StringBuilder sb = new StringBuilder();

            if (this.Names.Count > 0)
            {
                foreach (SpecialName pro in this.Names)
                {
                    sb.Append(pro.GetDisplayData());
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Get a string array of the Special Code names from the container
        /// </summary>
        /// <param name="names">array of names</param>
        public void GetAllNamesData(ArrayList names)
        {
            if (this.Names.Count > 0)
            {
                foreach (SpecialName pro in this.Names)
                {
                    names.Add(pro.NameText);
                }
            }
        }

        /// <summary>
        /// Get an array of the Special Code Numbers from the container
        /// </summary>
        /// <param name="grpkey">Group Identifier</param>
        /// <param name="keys">Key values for each name</param>
        public void GetAllNameKeysData(int grpkey, ArrayList keys)
        {
            if (this.Names.Count > 0)
            {
                foreach (SpecialName pro in this.Names)
                {
                    // Each key is offset by the group key; group 100 with name key 20 gives 120.
                    keys.Add(grpkey + pro.Key);
                }
            }
        }

        /// <summary>
        /// Does the special named code exist?
        /// </summary>
        /// <param name="data">find a special name</param>
        /// <returns>true for found</returns>
        public bool Exists(string data)
        {
            bool found = false;

            // The lookup trims and lowercases only the search text, so stored names with extra
            // spaces never match.
            string test = data.Trim().ToLower();
            if (this.Names.Count > 0)
            {
                foreach (SpecialName pro in this.Names)
                {
                    // An entry with a null NameText throws here.
                    if (pro.NameText.ToLower() == test)
                    {
                        found = true;
                        break;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Find the Special code given a name
        /// </summary>
        /// <param name="data">find a special name</param>
        /// <returns>special name class</returns>
        public SpecialName GetName(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                string test = data.Trim().ToLower();
                if (this.Names.Count > 0)
                {
                    foreach (SpecialName pro in this.Names)
                    {
                        if (pro.NameText.ToLower() == test)
                        {
                            return pro;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Return the key numbers for the items
        /// </summary>
        /// <param name="group">Group number for the Key</param>
        /// <returns>Key items</returns>
        public string[] GetKeyData(int group)
        {
            // Returns null, not an empty array, when the group has no names.
            string[] strData = null;
            if (this.Names.Count > 0)
            {
                strData = new string[this.Names.Count];
                int lp = 0;
                foreach (SpecialName pro in this.Names)
                {
                    // Produces the same combined group-plus-name keys as GetAllNameKeysData, as
                    // strings.
                    strData[lp++] = string.Format("{0}", group + pro.Key);
                }
            }

            return strData;
        }

        /// <summary>
        /// Add a Special Code container item to the current container.
        /// </summary>
        /// <param name="data">SpecialName class</param>
        /// <returns>true for added</returns>
        public bool AddName(SpecialName data)
        {
            // Entries are added without any duplicate or key check; ContainsName must be called
            // first to get both.
            this.Names.Add(data);
            return true;
        }

        /// <summary>
        /// Delete a Special Code container item
        /// </summary>
        /// <param name="data">SpecialName class</param>
        /// <returns>true for deleted</returns>
        public bool DeleteName(SpecialName data)
        {
            return this.DeleteName(data.NameText);
        }

        /// <summary>
        /// Delete a Special Code container item
        /// </summary>
        /// <param name="nameText">name of item</param>
        /// <returns>true for deleted</returns>
        public bool DeleteName(string nameText)
        {
            for (int lp = 0; lp < this.Names.Count; lp++)
            {
                SpecialName pro = (SpecialName)this.Names[lp];
                // Deletion matches the name exactly and case-sensitively, unlike Exists and
                // GetName, and removes only the first match.
                if (pro.NameText == nameText)
                {
                    this.Names.RemoveAt(lp);
                    break;
                }
            }

            // Returns true whether or not anything was removed.
            return true;
        }

        /// <summary>
        /// Toggle Activation status.
        /// </summary>
        /// <param name="data">SpecialName class</param>
        /// <returns>true for toggled status</returns>
        public bool ToggleActive(SpecialName data)
        {
            for (int lp = 0; lp < this.Names.Count; lp++)
            {
                SpecialName pro = (SpecialName)this.Names[lp];
                // Entries are found by exact name here, while RenameName finds them by key.
                if (pro.NameText == data.NameText)
                {
                    pro.Active = !pro.Active;
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Rename an existing item
		/// </summary>
		/// <param name="data">SpecialName class with changed data</param>
		/// <returns>true for renamed</returns>
        public bool RenameName(SpecialName data)
        {
            foreach (SpecialName pro in this.Names)
            {
                // The entry is found by Key, so the caller must keep the original key while
                // changing the name and contents.
                if (pro.Key == data.Key)
                {
                    pro.NameText = data.NameText;
                    pro.Contents = data.Contents;
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Reset the keys to a start key and increment value
        /// </summary>
        /// <returns>next key after the last one used</returns>
        public int ResetKeys()
        {
            int strtKey = startKey;

            foreach (SpecialName pro in this.Names)
            {
                // The keys are multiplied by 1000 first, but the next loop overwrites every one.
                pro.Key = pro.Key * 1000;
            }

            strtKey = startKey;

            // Keys are renumbered 10, 20, 30 in list order, whatever the old keys were.
            foreach (SpecialName pro in this.Names)
            {
                pro.Key = strtKey;
                strtKey += incrementKey;
            }

            // Returns the key after the last one used; three names give 40, and an empty group
            // gives 10.
            return strtKey;
        }
    }
}
