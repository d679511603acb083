/*
 * Base for settings objects. Subclasses override Load to read their values from storage and Final
 * to write them back. The shared helpers copy fields between two instances by reflection, or
 * expose an instance as a DataSet through XML serialization.
 */
using System.IO;
using System.Data;
using System.Xml.Serialization;
using System.Reflection;
namespace CommonSettings
{
    public class CurrentSettingsBase
    {
        protected CurrentSettings parent;
        public CurrentSettingsBase()
        {
        }
        public virtual void Load(CurrentSettingsBase datain)
        {
            Copy(datain);
            // This runs after Copy, so any field that an override of Load reads from storage
            // replaces the copied value.
            Load();
        }
        public virtual void Load()
        {
        }
        public virtual void Final(int ix)
        {
            Final();
        }
        public virtual void Final()
        {
        }
        public void CopyTo(CurrentSettingsBase dataHit)
        {
            dataHit.Copy(this);
        }
        public void Copy(CurrentSettingsBase dataHit)
        {
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
            // This ensures only instance settings are set.
            foreach (FieldInfo fi in this.GetType().GetFields(flags))
            {
                // Skipping parent keeps this object's own owner. Every other instance field is
                // assigned as it is, so reference fields become shared between the two objects.
                if (fi.Name == "parent") continue;
                fi.SetValue(this, fi.GetValue(dataHit));
            }
        }
        public DataSet GetDataSet()
        {
            DataSet ds = new DataSet();
            //serialize this object to text
            var xs = new XmlSerializer(this.GetType());
            var xml_string_writer = new StringWriter();
            xs.Serialize(xml_string_writer, this);

            //load the serialized text into a DataSet
            var xml_string_reader = new StringReader(xml_string_writer.ToString());
            ds.ReadXml(xml_string_reader);
            xml_string_writer.Dispose();
            xml_string_reader.Dispose();
            return ds;
        }

    }
}
