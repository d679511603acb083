/*
 * Holds general machine and console settings and serializes them as XML attributes, in the same
 * way as the other settings classes. It also takes part in folder handling as a FileFolderManager.
 * A set of XmlIgnore properties derives values from machineType: the product name, a one-letter
 * key, type checks, and which menu codes the UI shows. The folder overrides list five named
 * folders plus a USB entry, and they ignore empty last-file values before handing them to the base
 * class. ToggleSetting changes axis layout and inversion in response to menu command strings.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using JaltaRa;
using ResourcesBase;


namespace CommonSettings
{
	/// <summary>
	/// Summary description for DGSSettings.
	/// </summary>
	[Serializable]
	public class DGSGeneralSettings : FileFolderManager
	{
		/// <summary>
		/// The UI Width is ALWAYS 1440  MAIN SITE
		/// The UI Height is the variable that sets how tall or short the user interface is.
		/// </summary>

		/// <summary>
		/// General settings attributes
		/// </summary>
		[XmlAttribute] public bool active = false;

		[XmlAttribute] public string mainAxis = "XY";

		[XmlAttribute] public float tickStepX = 0.020F;
		[XmlAttribute] public float tickStepY = 0.020F;
		[XmlAttribute] public float tickStepZ = 0.020F;

		[XmlAttribute] public double setupTolerance = 1.0F;

		[XmlAttribute] public int consoleBaseScaleX = 1440;
		[XmlAttribute] public int consoleBaseScaleY = 900;

		[XmlAttribute] public double cutIndicatorMinStep = 4.0F;
		[XmlAttribute] public int cutIndicatorSteps = 2;

		[XmlAttribute] public string folder01 = "folder1";
		[XmlAttribute] public string folder02 = "folder2";
		[XmlAttribute] public string folder03 = "folder3";
		[XmlAttribute] public string folder04 = "folder4";
		[XmlAttribute] public string folder05 = "folder5";
		[XmlAttribute] public string folderUSB = "";

		[XmlAttribute] public bool hideAxisZ = false;
		[XmlAttribute] public bool invertAxisX = false;
		[XmlAttribute] public bool invertAxisY = false;
		[XmlAttribute] public bool invertAxisZ = false;

		[XmlAttribute] public float symbolHeight = 3.0F;
		[XmlAttribute] public float offsetDefault = 0.0F;

		[XmlAttribute] public bool absoluteTicks = true;

		[XmlAttribute] public bool beep = true; // The systems default signal for actions

		// Added for new machineType settings
		[XmlAttribute] public string machineType = "valronia";
		/// <summary>
		/// Combines the two base scale fields into one point; with the defaults this gives (1440,
		/// 900).
		/// </summary>
		[XmlIgnore]
		public JaltaRa.PointD ConsoleBaseScale
		{
			get { return new JaltaRa.PointD(this.consoleBaseScaleX, this.consoleBaseScaleY); }
		}
		[XmlIgnore]
		public bool IsDGSMill
		{
			get { return this.machineType == "mill"; }
		}
		[XmlIgnore]
		public bool IsDGSMCTouch
		{
			get { return this.machineType == "mctouch"; }
		}
		/// <summary>
		/// Gives 'T' for mctouch and otherwise the upper-cased first letter of Product. For
		/// example, "lathe" gives 'L', "valronia" gives 'V', and an empty machineType gives 'M'
		/// through the "mill" fallback.
		/// </summary>
		[XmlIgnore]
		public char MachineTypeKey
		{
			get { return (this.IsDGSMCTouch ? 'T' : this.Product.ToUpper()[0]); }
		}
		[XmlIgnore]
		public bool IsDGSLathe
		{
			get { return this.machineType == "lathe"; }
		}
		[XmlIgnore]
		public bool IsDGSCutStation
		{
			get { return this.machineType == "cut"; }
		}

		// Added to avoid confusion.
		[XmlIgnore]
		public string Product
		{
			get { return (string.IsNullOrEmpty(this.machineType) ? "mill" : this.machineType); }
		}

		[XmlAttribute] public string shutdown = "true";

		/// <summary>
		/// Passes folder05, which is "folder5" unless it is changed, to the base class as the
		/// default folder.
		/// </summary>
		public DGSGeneralSettings()
		{
			this.SetDefaultFolder(this.folder05);
		}

		/// <summary>
		/// This constructor does not chain to the default one, so SetDefaultFolder is not called
		/// here; the field initializers run, and then CopyTo overwrites the copied fields from
		/// data.
		/// </summary>
		public DGSGeneralSettings(DGSGeneralSettings data)
		{
			data.CopyTo(this);
		}

		#region FileFolderManager Overrides

		/// <summary>
		/// An empty or null name returns early, so the base class keeps the value it stored before.
		/// </summary>
		public override void SetLastFileName(string data)
		{
			if (string.IsNullOrEmpty(data)) return;
			base.SetLastFileName(data);
		}

		public override void ClearLastFilePath()
		{
			base.ClearLastFilePath();
		}

		public override void SetLastFilePath(string data)
		{
			if (string.IsNullOrEmpty(data)) return;
			base.SetLastFilePath(data);
		}

		/// <summary>
		/// Returns six entries in fixed order. The sixth is not folderUSB itself but the path that
		/// Devices.GetValidUSBPath works out from the base folder, folderUSB and folder01.
		/// </summary>
		public override string[] GetFolders()
		{
			return new string[] { this.folder01, this.folder02, this.folder03, this.folder04, this.folder05, ResourcesBase.Devices.GetValidUSBPath(base.GetBaseFolder(), this.folderUSB, this.folder01) };
		}

		/// <summary>
		/// Same order as GetFolders, but the sixth entry is the raw folderUSB value.
		/// </summary>
		public override string[] GetFolderNamesOnly()
		{
			return new string[] { this.folder01, this.folder02, this.folder03, this.folder04, this.folder05, this.folderUSB };
		}

		/// <summary>
		/// Matching ignores case and checks only the five named folders, not folderUSB.
		/// </summary>
		public override bool IsFolder(string data)
		{
			return (string.Compare(this.folder01, data, StringComparison.OrdinalIgnoreCase) == 0 ||
					string.Compare(this.folder02, data, StringComparison.OrdinalIgnoreCase) == 0 ||
					string.Compare(this.folder03, data, StringComparison.OrdinalIgnoreCase) == 0 ||
					string.Compare(this.folder04, data, StringComparison.OrdinalIgnoreCase) == 0 ||
					string.Compare(this.folder05, data, StringComparison.OrdinalIgnoreCase) == 0);
		}

		/// <summary>
		/// data must be a DGSGeneralSettings, or the cast throws InvalidCastException. The
		/// base-class state is copied last, through base.CopyTo.
		/// </summary>
		public override void CopyTo(FileFolderManager data)
		{
			DGSGeneralSettings general = (DGSGeneralSettings)data;

			general.active = this.active;

			general.mainAxis = this.mainAxis;

			general.tickStepX = this.tickStepX;
			general.tickStepY = this.tickStepY;
			general.tickStepZ = this.tickStepZ;

			general.setupTolerance = this.setupTolerance;

			general.consoleBaseScaleX = this.consoleBaseScaleX;
			general.consoleBaseScaleY = this.consoleBaseScaleY;

			general.cutIndicatorMinStep = this.cutIndicatorMinStep;
			general.cutIndicatorSteps = this.cutIndicatorSteps;

			general.hideAxisZ = this.hideAxisZ;
			general.invertAxisX = this.invertAxisX;
			general.invertAxisY = this.invertAxisY;
			general.invertAxisZ = this.invertAxisZ;

			general.folder01 = this.folder01;
			general.folder02 = this.folder02;
			general.folder03 = this.folder03;
			general.folder04 = this.folder04;
			general.folder05 = this.folder05;
			general.folderUSB = this.folderUSB;

			general.offsetDefault = this.offsetDefault;

			general.absoluteTicks = this.absoluteTicks;

			base.CopyTo(data);
		}

		#endregion

		/// <summary>
		/// True only for the lathe and cut machine types.
		/// </summary>
		public bool IsToolSetupRequired()
		{
			return (this.IsDGSLathe || this.IsDGSCutStation);
		}

		/// <summary>
		/// Lathe gives 201 and mill gives 200; every other type, including cut, mctouch and
		/// valronia, gives 202.
		/// </summary>
		public string GetSetupMenu()
		{
			if (this.IsDGSLathe) return "Menu.201";
			if (this.IsDGSMill) return "Menu.200";
			return "Menu.202";
		}

		public string GetDROMenu()
		{
			// Mill and cut share the 620/621 pair and every other type uses 622/623; the higher
			// code of each pair is chosen when hideAxisZ is set.
			if (this.IsDGSMill || this.IsDGSCutStation) return (this.hideAxisZ ? "Menu.621" : "Menu.620");
			else return (this.hideAxisZ ? "Menu.623" : "Menu.622");
		}

		public string ToggleSetting(string cmd)
		{
			switch (cmd)
			{
				// Each axis-plane command sets mainAxis and returns its lower-case form with the
				// remaining axis added, for example "XZ" becomes "xzy". Every other command
				// returns an empty string.
				case "Menu.340.341":
					this.mainAxis = "XZ";
					return this.mainAxis.ToLower() + "y";
				case "Menu.340.342":
					this.mainAxis = "YZ";
					return this.mainAxis.ToLower() + "x";
				case "Menu.340.343":
					this.mainAxis = "ZX";
					return this.mainAxis.ToLower() + "y";
				case "Menu.340.344":
					this.mainAxis = "XY";
					return this.mainAxis.ToLower() + "z";
				case "Menu.340.345":
				case "Menu.340.346":
					this.hideAxisZ = !this.hideAxisZ;
					break;
				case "Menu.340.351":
				case "Menu.340.352":
					this.invertAxisX = !this.invertAxisX;
					break;
				case "Menu.340.353":
				case "Menu.340.354":
					this.invertAxisY = !this.invertAxisY;
					break;
				case "Menu.340.355":
				case "Menu.340.356":
					this.invertAxisZ = !this.invertAxisZ;
					break;
				default:
					break;
			}
			return "";
		}

		public string GetXMLData()
		{
			XmlSerializer ser = new XmlSerializer(typeof(DGSGeneralSettings));
			StringWriter stream = new StringWriter();
			XmlWriter xmlWriter = XmlWriter.Create(stream, GetXmlWriterSettings());
			ser.Serialize(xmlWriter, this);
			string data = CStools.CleanXMLFragment(stream.ToString());
			xmlWriter.Close();
			stream.Close();
			return data;
		}
		/// <summary>
		/// On any exception this returns a new instance, which runs the default constructor and so
		/// also resets the default folder through SetDefaultFolder.
		/// </summary>
		public static DGSGeneralSettings GetDGSSettings(string source)
		{
			try
			{
				XmlSerializer ser = new XmlSerializer(typeof(DGSGeneralSettings));
				StringReader stream = new StringReader(source);
				DGSGeneralSettings rs = (DGSGeneralSettings)ser.Deserialize(stream);
				stream.Close();
				stream.Dispose();
				return rs;
			}
			catch { return new DGSGeneralSettings(); }
		}
		public string GetXMLString()
		{
			XmlSerializer ser = new XmlSerializer(typeof(DGSGeneralSettings));
			StringWriter stream = new StringWriter();
			XmlWriter xmlWriter = XmlWriter.Create(stream, GetXmlWriterSettings());
			ser.Serialize(xmlWriter, this);
			string wstring = CStools.CleanXMLFragment(stream.ToString());
			stream.Close();
			return wstring;
		}

		public static XmlWriterSettings GetXmlWriterSettings()
		{
			return new XmlWriterSettings()
			{
				OmitXmlDeclaration = true,
				ConformanceLevel = ConformanceLevel.Auto,
				CloseOutput = true
			};
		}
	}
}
