/*
 * Holds serial-port settings as strings and moves them between these fields and the configuration
 * group named by GroupName. Constructing with a CurrentSettings reads the stored values at once.
 * Final writes every field back and saves the group, and Copy reads from another manager and then
 * saves here.
 */
using System;
using System.Xml.Serialization;

namespace CommonSettings
{
    // comms settings
	[Serializable]
	[System.Runtime.InteropServices.ComVisible (false)]
	public class CurrentSettingsComms : CurrentSettingsBase
	{
		/// <summary>
		/// Load and Final both open the configuration manager at this group path, so changing it
		/// changes where the values are read and saved.
		/// </summary>
		public string GroupName = "Settings\\Comms";

		/// <summary>
		/// Each default here is passed by ref to Get in Load, so it is the starting value that the
		/// manager may replace.
		/// </summary>
		[XmlAttribute] public string BaudRate = "9600";
		[XmlAttribute] public string ComPort = "COM2";
		[XmlAttribute] public string DataBits = "8";
 		[XmlAttribute] public string FlowControl = "H";

		[XmlAttribute] public string Parity = "N";
		[XmlAttribute] public string StopBits = "1";

		//------------------- constructors --------------
		public CurrentSettingsComms(){
			// XmlSerializer needs a public parameterless constructor. This one keeps the defaults
			// and does not read the store.
			parent = null;
		}
		public CurrentSettingsComms( CurrentSettings data){
			parent = data;
			Load();
		}
		public override void Load()
		{
			Base.ConfigurationManager data = Base.Platform.GetConfigurationManager(GroupName);
			Load(data);
		}
		public void Load(Base.ConfigurationManager rm)
		{
			rm.Get("Baud Rate", ref BaudRate);
			rm.Get("Com Port", ref ComPort);
			rm.Get("Data Bits", ref DataBits);
			rm.Get("Flow Control", ref FlowControl);
			rm.Get("Parity", ref Parity);
			rm.Get("Stop Bits", ref StopBits);
		}
		
		/// <summary>
		/// Reads from datain, then Final writes those same values into this class's own group,
		/// which copies one store into the other.
		/// </summary>
		public void Copy(Base.ConfigurationManager datain)
		{
			Load(datain);
			Final();
		}

		public override void Final()
		{
			Base.ConfigurationManager data = Base.Platform.GetConfigurationManager(GroupName);
			
			data.Set("Baud Rate", BaudRate);
			data.Set("Com Port", ComPort);
			data.Set("Data Bits", DataBits);
			data.Set("Flow Control", FlowControl);
			data.Set("Parity", Parity);
			data.Set("Stop Bits", StopBits);
			
			data.SaveGroup();
		}
			
	}

}
