/*
 * Holds serial-port settings as six strings, each with a default and marked to serialize as an XML
 * attribute. The constructor that takes a CurrentSettings reads them from the Settings\Comms
 * configuration group. Final writes them back under the same key names and saves the group. Copy
 * reads from a given manager and then calls Final, so the values end up in this class's own group.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Base;

namespace CommonSettings
{
    [Serializable]
	public class CurrentSettingsComms : CurrentSettingsBase
	{
		public string GroupName = @"Settings\Comms";
		[XmlAttribute]
		public string BaudRate					= "9600";
		[XmlAttribute]
		public string ComPort						= "COM2";
		[XmlAttribute]
		public string DataBits					= "8";
		[XmlAttribute]
		public string FlowControl				= "H";
		[XmlAttribute]
		public string Parity						= "N";
		[XmlAttribute]
		public string StopBits					= "1";
		/// <summary>
		/// Leaves parent null and keeps the field defaults without reading any configuration.
		/// </summary>
		public CurrentSettingsComms()
		{
			this.parent = null;
		}
		public CurrentSettingsComms(CurrentSettings data)
		{
			this.parent = data;
            Load();
		}
        public override void Load()
        {
            ConfigurationManager rm = Platform.GetConfigurationManager(this.GroupName);
			Load(rm);
		}
		/// <summary>
		/// Key names here must match those in Final, or saved values will not be read back.
		/// </summary>
		public void Load(ConfigurationManager rm)
		{
			rm.Get("Baud Rate", ref this.BaudRate);
			rm.Get("Com Port", ref this.ComPort);
			rm.Get("Data Bits", ref this.DataBits);
			rm.Get("Flow Control", ref this.FlowControl);
			rm.Get("Parity", ref this.Parity);
			rm.Get("Stop Bits", ref this.StopBits);
		}
		/// <summary>
		/// Reads from the supplied manager, then Final stores the result in the Settings\Comms
		/// group.
		/// </summary>
		public void Copy(ConfigurationManager datain)
		{
			Load(datain);
			Final();
		}
		public override void Final()
		{
			ConfigurationManager rm = Platform.GetConfigurationManager(this.GroupName);
			rm.Set("Baud Rate", this.BaudRate);
			rm.Set("Com Port", this.ComPort);
			rm.Set("Data Bits", this.DataBits);
			rm.Set("Flow Control", this.FlowControl);
			rm.Set("Parity", this.Parity);
			rm.Set("Stop Bits", this.StopBits);
			rm.SaveGroup();
		}
	}
}
