/*
 * Keeps eight free-form string slots for one plugin, stored under Settings\Plugins\ plus the node
 * name and serialized to XML as attributes. Load reads the slots from that node's configuration
 * group, and Final writes and saves them. Copy and UpdateAll fill the slots from another
 * configuration source or from an array, then save at once.
 */
using System;

namespace CommonSettings
{
    [Serializable]
    public class CurrentSettingsPlugins : CurrentSettingsBase
    {
        public string GroupName = "Settings\\Plugins";
        public string Node = "pluginname";
        [System.Xml.Serialization.XmlAttribute]
        public string Set01 = "";
        [System.Xml.Serialization.XmlAttribute]
        public string Set02 = "";
        [System.Xml.Serialization.XmlAttribute]
        public string Set03 = "";
        [System.Xml.Serialization.XmlAttribute]
        public string Set04 = "";
        [System.Xml.Serialization.XmlAttribute]
        public string Set05 = "";
        [System.Xml.Serialization.XmlAttribute]
        public string Set06 = "";
        [System.Xml.Serialization.XmlAttribute]
        public string Set07 = "";
        [System.Xml.Serialization.XmlAttribute]
        public string Set08 = "";

        /// <summary>
        /// Reads nothing and keeps the default node name, so the slots stay empty until Load is
        /// called.
        /// </summary>
        public CurrentSettingsPlugins() : base() { parent = null; }

        public CurrentSettingsPlugins(CurrentSettings data, string node) : base()
        {
            parent = data;
            Node = node;
            Load();
        }

        // main methods

        public override void Load()
        {
            Base.ConfigurationManager rm = Base.Platform.GetConfigurationManager(GroupName + "\\" + Node);
         
            Load(rm);
        }

        public void Load(Base.ConfigurationManager rm)
        {
            rm.Get("Set01", ref Set01);
            rm.Get("Set02", ref Set02);
            rm.Get("Set03", ref Set03);
            rm.Get("Set04", ref Set04);
            rm.Get("Set05", ref Set05);
            rm.Get("Set06", ref Set06);
            rm.Get("Set07", ref Set07);
            rm.Get("Set08", ref Set08);
        }

        /// <summary>
        /// Reads the slots from datain's group, then writes them into this object's own node group.
        /// </summary>
        public void Copy(Base.ConfigurationManager datain)
        {
            //copy from a config file to here
            Load(datain);
            Final();
        }

        /// <summary>
        /// Assigns array items to Set01 through Set08 in order, and items past the eighth are
        /// ignored. A shorter or null array leaves the remaining slots as they were, and the slots
        /// are saved either way.
        /// </summary>
        public void UpdateAll(string[] dataout)
        {
            if (dataout != null)
            {
                int count = 1;
                foreach (string text in dataout)
                {
                    if (count == 1) Set01 = text;
                    else if (count == 2) Set02 = text;
                    else if (count == 3) Set03 = text;
                    else if (count == 4) Set04 = text;
                    else if (count == 5) Set05 = text;
                    else if (count == 6) Set06 = text;
                    else if (count == 7) Set07 = text;
                    else if (count == 8) Set08 = text;
                    count++;
                }
            }
            Final();
        }

        public override void Final()
        {
            Base.ConfigurationManager rm = Base.Platform.GetConfigurationManager(GroupName + "\\" + Node);
         
            rm.Set("Set01", Set01);
            rm.Set("Set02", Set02);
            rm.Set("Set03", Set03);
            rm.Set("Set04", Set04);
            rm.Set("Set05", Set05);
            rm.Set("Set06", Set06);
            rm.Set("Set07", Set07);
            rm.Set("Set08", Set08);
            rm.SaveGroup();
        }
    }
}
