using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Data;
using System.Text;
using System.Globalization;
using Microsoft.Win32;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Threading;
using Base;
using Base.Drawing;
using JaltaRa;
using Settings = CommonSettings.CSconstants;
using ResourcesBase;
using Base.Images;
using CommonSettings.Converters;

namespace CommonSettings
{
	/// <summary>
	/// CurrentSettings class.
	/// Contains application settings for SurveyMC.
	/// </summary>
	public class CurrentSettings
	{
		#region Class Constants
		public const uint NEWPOINT_CONST = 999999999;
		public const int LANDXML_STANDARD_DECIMALS = 4;
		#endregion

		#region Instance Attributes

        public ushort MCD_RELEASE = 3;

        /// <summary>Lowest point number found in the document</summary>
        public uint LowestPointNumber = 1;

        /// <summary>Next Point Number for Point Input</summary>
        public uint NEWPOINT = CurrentSettings.NEWPOINT_CONST;

        /// <summary>When we hit something that makes no sense, this will be absolutely ignored</summary>
        public float NULLHeightWorld = -10000.0F;

        public MessageManager		MessageMng;
        public ConsoleManager		ConsoleMng;
        public ToolBarManager		ToolBarMng;
        private CurrentSettingsGeneral			gs;
        private CurrentSettingsView			vs;
        private CurrentSettingsColour			ps;
        private CurrentSettingsPlot			    currentPlot;
        private CurrentSettingsTool			ts;
        private CurrentSettingsRelease			rs;
        private CurrentSettingsFieldData		fds;
        private CurrentSettingsUnits			us;
        private CurrentSettingsComms			cms;
        private CurrentSettingsDataRecorder	    cdr;

		private CurrentSettingsACADColour		acadColour;
        private CurrentSettingsTouch            touchs;
        private CurrentSettingsPrinter          prts;
        
        private TextStyle						textStyle;
        private SectionStyle					sectionStyle;

        // Build & Profile Information
        private string BuildNo = "";
        private string BuildDate = "";
        private string BuildProfileName = "";

        // variables to aid repaint when in DGS
        private int _delayInMilliSeconds = 10;

        private System.Collections.Generic.Dictionary<string, string> arguments = new Dictionary<string,string>();

        private int ErrorThrowCount = -1;

        // Build Type
        private bool FileNotRegistry = true;
        private System.Globalization.CultureInfo currentCulture = System.Globalization.CultureInfo.CurrentCulture;

        // View
        private CurrentSettingsView SaveVS;

        public ushort DgsOpenId = 2000;
        
		private ApplicationSettings appSettings;

		public LocalStringManager StringMng;

        // Control Flags
        public bool IsDgs = false;
        public bool IsDGSValronia;
        public bool PlotActive = false;
        public bool PauseAutoSave = false;
        public bool LicenceFound = true;

        private uint nextPointNumber = 1;

        // Decimal Point Character to use for Display
        private char _decimalPointCharacter = '.';

        public TransparentAttribute TransparentAttribute;

        public char[] DaqOrder = new char[] { 'x', 'y', 'z' };

        public float ParkToolOpacity = 1.0F;
        public float DriveToolOpacity = 1.0F;

        public float TipTextHeightPaperUnits = 8.0F;  // 8mm

        #endregion

        #region Properties
        public string DefaultStringPointCode
        {
            get { return ts.DefaultPointCode; ; }
        }

        public string DefaultStationCode
        {
            get { return ts.DefaultStationCode; ; }
        }

        /// <summary>
        /// Direct access to the Registry
        /// </summary>
        public bool UseRegistry
        {
            get { return !this.FileNotRegistry; }
        }

        /// <summary>
        /// Flag to Use the File System rather than the Registry
        /// </summary>
        public bool UseFileSystem
        {
            get { return this.FileNotRegistry; }
        }

        /// <summary>
        /// Checks the platform enum only. Value 128 is also treated as Unix.
        /// </summary>
        public bool IsLinux
        {
            get
            {
                // Note: Don't want to access ".VersionPlatform" here, because ".Platform" must not be accessed at this point:
                switch (System.Environment.OSVersion.Platform)
                {
                    case PlatformID.Unix: // Note: On MacOSX, .NET (not Mono) v1.1 still returns PlatformID.Unix
                    case System.PlatformID.MacOSX: // this is for Mono v2.0 upwards
                    case (System.PlatformID)128: // Unix value used by early Mono versions
                        return true;
                    default: // incl. PlatformID.Win32..., WinCE
                        return false;
                }
            }
        }

        /// <summary>
        /// Gets or Sets the Next Point Number
        /// </summary>
        public uint NextPointNumber
        {
            get { return this.nextPointNumber; }
            set { this.nextPointNumber = value; }
        }

        /// <summary>
        /// Gets or Sets the Decimal point character to use throughout program on display.
        /// </summary>
        public char DecimalPointCharacter
        {
            get { return this._decimalPointCharacter; }
            set {
                _decimalPointCharacter = value;
                CommonSettings.Converters.Strings.DecimalPointCharacter = _decimalPointCharacter;
                CommonSettings.Converters.Strings.SetFormatStrings(_decimalPointCharacter);
            }
        }
		#endregion

		#region Constructor

        /// <summary>
        /// CurrentSettings object constructor.
        /// </summary>
        /// <returns>CurrentSettings object</returns>
        public CurrentSettings()
		{
			// create the culture specific string manager   [CurrentCulture]
            this.StringMng = new LocalStringManager(this);

            /* Set up the current settings (only once): */
            this.rs = new CurrentSettingsRelease(this);

            // Update to Licenced Version 5.0
            if (UseRegistry && this.rs.ValroniaLicenceVersion < 50) {
                UpdateRegistry(40, 50);
                this.rs.ValroniaLicenceVersion = 50;
                this.rs.Final();
            }
            this.rs.ValroniaLicenceVersion = 50;

            ToolBarMng = new ToolBarManager(this);
			CreateSettingsObjects();
			ReOpen(true);
			Reset(this.GetViewSettings.DGSZoom);
		}

		/// <summary>
		/// The first Task in loading the Settings
		/// </summary>
		/// <param name="folderPath"></param>
		public void StartConsole(string folderPath)
		{
			ConsoleMng = ConsoleManager.CreateConsoleManager(folderPath);
			this.ConsoleMng.TraceIsOn = true;
		}

		/// <summary>
		/// Sets a New Console Trace File following a new day wher ethe app has remained open since we start
		/// The lazt console trace file
		/// </summary>
		/// <param name="folderPath"></param>
		public void CheckConsoleDate(string folderPath)
		{
			// Starts a new console trace file when the day of the year has changed since the
			// current one was opened.
			if (ConsoleMng != null)
			{
				if (ConsoleMng.DayOfYear != System.DateTime.Now.DayOfYear)
				{
					ConsoleMng.Start(folderPath);
					ConsoleMng.WriteWelcomeMessage();
				}
			}
		}
		/// <summary>
		/// On the first call the settings objects were only just created, so Load is skipped.
		/// TransparentAttribute and the session values AllowNewPoint and AutoStore are only set the
		/// first time. A later reopen keeps what the user changed in this session.
		/// </summary>
		public void ReOpen(bool firsttime)
		{
			if (! firsttime)
			{
				vs.Load();
				ps.Load();
				currentPlot.Load();
				ts.Load();
				gs.Load();
				fds.Load();
				us.Load();
				rs.Load();
				cms.Load();
                touchs.Load();
                prts.Load();
			}
			
			ResetLowestPointNumber();
			
			SetStandardPaths();
            
            if (firsttime) {
                TransparentAttribute = new TransparentAttribute(vs.TransparentFactor);
            }
            
            // Runs after the loads so that NULLHeightWorld picks up the newly loaded null height
            // through UpdateChild.
            this.SetDrawingUnits(System.Threading.Thread.CurrentThread.CurrentCulture);

            if (firsttime) {
                SetValuesAfterLoad();
            }

			// The section style is rebuilt from the saved XML. Final writes it back to the same
			// setting.
			if (! string.IsNullOrEmpty(ts.LastSectionSettings))
			{
				sectionStyle = SectionStyle.GetSectionStyle(ts.LastSectionSettings);
			}
			else
			{
				sectionStyle = new SectionStyle();
			}

		}

        public void SetValuesAfterLoad()
        {
            _AllowNewPoint = ts.AllowNewPointsInEntitiesDefault;
            _AutoStore = ts.AutoStore;
        }

		/// <summary>
		/// Creates the Settings Objects.
		/// Loads the Registry Static values.
		/// </summary>
		private void CreateSettingsObjects()
		{
			gs = new CurrentSettingsGeneral(this);
			vs = new CurrentSettingsView(this);
			ps = new CurrentSettingsColour(this);
			currentPlot = new CurrentSettingsPlot(this);
			ts = new CurrentSettingsTool(this);
			fds = new CurrentSettingsFieldData(this);
			us = new CurrentSettingsUnits(this);
			cms = new CurrentSettingsComms(this);
			cdr = new CurrentSettingsDataRecorder(this);
			touchs = new CurrentSettingsTouch(this);
			prts = new CurrentSettingsPrinter(this);
			ToolBarMng.Open();
		}

		/// <summary>
		/// Sets the Drawing Units to Decimal or Comma
		/// </summary>
		/// <param name="cult">The CultureInfo to base the settings on.</param>
		public void SetDrawingUnits(CultureInfo cult)
		{
			// Set Decimal Characters
			if (cult.NumberFormat.CurrencyDecimalSeparator.Contains(","))
			{
				this.DecimalPointCharacter = ',';
			}
			
			// Reset Units
			UpdateChild("CommonSettings.CurrentSettingsTool");
		}

		/// <summary>
		/// Sets the PluginPath and HelpPath
		/// </summary>
		public void ResetStandardPaths()
		{
			GetGeneralSettings.HelpPath = "null";
			GetGeneralSettings.PluginPath = "null";
			SetStandardPaths();
		}

		/// <summary>
		/// Sets the PluginPath and HelpPath
		/// </summary>
		public void SetStandardPaths()
		{
			if (string.IsNullOrEmpty(GetGeneralSettings.HelpPath) || GetGeneralSettings.HelpPath == "null")
			{
				GetGeneralSettings.HelpPath = Platform.StartupPath;
				GetGeneralSettings.Final();
			}
			if (string.IsNullOrEmpty(GetGeneralSettings.PluginPath) || GetGeneralSettings.PluginPath == "null")
			{
				string path = GetBasePath(Platform.StartupPath);
				GetGeneralSettings.PluginPath = path + Path.DirectorySeparatorChar + "plugins";
				GetGeneralSettings.Final();
			}
		}
		/// <summary>
		/// Returns the parent folder. "C:\App\bin" gives "C:\App". Paths of two characters or
		/// fewer, or with no separator, come back unchanged.
		/// </summary>
		private string GetBasePath(string path)
		{
			string pathout = path;

			if (!string.IsNullOrEmpty(path)
				&& path.Length > 2
				&& path.IndexOf(Path.DirectorySeparatorChar) > -1)
			{
				int place = path.LastIndexOf(Path.DirectorySeparatorChar);
				if (place > -1 && place < path.Length)
					pathout = path.Substring(0, place);
			}

			return pathout;
		}

		/// <summary>
		/// Saves the current settings to the registry.
		/// </summary>
		/// <param name="dispose">True to release the managers as well</param>
		/// <returns>Indicates success.</returns>
		public bool Final(bool dispose)
		{
			if (dispose)
			{
				if (MessageMng != null)
				{
					MessageMng.Stop();
					this.MessageMng = null;
				}
				if (this.StringMng != null)
					this.StringMng.Dispose();
			}

			if (this.sectionStyle == null)
				sectionStyle = new SectionStyle();
			ts.LastSectionSettings = sectionStyle.GetXMLData();

			vs.Final();
			ps.Final();
			currentPlot.Final();
			ts.Final();
			gs.Final();
			fds.Final();
			us.Final();
			rs.Final();
			cms.Final();
            touchs.Final();
            prts.Final();

			if (dispose)
			{
				ToolBarMng.Final();
			}

			if (this.acadColour != null)
			{
				acadColour.Final();
				if (dispose)
					acadColour = null;
			}

			bool returnvalue = true;

			if (dispose && TransparentAttribute != null)
				TransparentAttribute.Dispose();

			return returnvalue;
		}

		#endregion

		#region Child Interaction

		/// <summary>
		/// Updates Child information as required
		/// </summary>
		/// <param name="who">Child</param>
		public void UpdateChild(string who)
		{
			if (who == "CommonSettings.CurrentSettingsTool")
			{
				NULLHeightWorld = ts.NullHeight;
			}
		}

		#endregion

        #region Update Registry or Settings

        public void UpdateRegistry(int fromVer, int toVer)
        {
            if (fromVer == 40 && toVer == 50)
            {
                UpdateRegistry40To50();
            }
        }

        /// <summary>
        /// Settings are copied from the old keys only when they hold extra entries. The copies go
        /// through new settings objects, not the live ones.
        /// </summary>
        public void UpdateRegistry40To50()
        {
            // CSConnection
            ConfigurationManager oldcm = Platform.GetConfigurationManager("valronia 3\\3.0", "LocalMachine");
            if (oldcm.Extras.Count > 0)
            {
                CurrentSettingsComms che = new CurrentSettingsComms(this);
                che.Copy(oldcm);
            }

            // General
            // FieldData
            // FieldColours
            oldcm = Platform.GetConfigurationManager("valronia\\4.0", "LocalMachine");
            if (oldcm.Extras.Count > 0)
            {
                CurrentSettingsGeneral chg = new CurrentSettingsGeneral(this);
                chg.Copy(oldcm);

                CurrentSettingsFieldData cfd = new CurrentSettingsFieldData(this);
                cfd.Copy(oldcm);

                CurrentSettingsColour co = new CurrentSettingsColour(this);
                co.Copy(oldcm);
            }

        }

        #endregion

        #region Get the Various Child CurrentSettings

        /// <summary>
        /// Gets the GeneralSettings Object.
        /// </summary>
        /// <returns>The GeneralSettings Object</returns>
        public CurrentSettingsGeneral GetGeneralSettings
        {
            get { return gs; }
        }

        /// <summary>
        /// Gets the FieldSettings Object.
        /// </summary>
        /// <returns>The FieldSettings Object</returns>
        public CurrentSettingsFieldData GetFieldSettings
        {
            get { return fds; }
        }

        /// <summary>
        /// Gets the ColourSettings Object.
        /// </summary>
        /// <returns>The ColourSettings Object.</returns>
        public CurrentSettingsColour GetColourSettings
        {
            get { return ps; }
        }

        /// <summary>
        /// Gets the PlotSettings Object.
        /// </summary>
        /// <returns>The PlotSettings Object.</returns>
        public CurrentSettingsPlot GetPlotSettings
        {
            get { return currentPlot; }
        }

        /// <summary>
        /// Gets the ViewSettings Object.
        /// </summary>
        /// <returns>The ViewSettings Object.</returns>
        public CurrentSettingsView GetViewSettings
        {
            get { return vs; }
        }

        /// <summary>
        /// Gets the TouchSettings Object.
        /// </summary>
        /// <returns>The TouchSettings Object.</returns>
        public CurrentSettingsTouch GetTouchSettings
        {
            get { return touchs; }
        }

        /// <summary>
        /// Gets the ToolSettings Object.
        /// </summary>
        /// <returns>The ToolSettings Object.</returns>
        public CurrentSettingsTool GetToolSettings
        {
            get { return ts; }
        }

        /// <summary>
        /// Gets the UnitSettings Object.
        /// </summary>
        /// <returns>The UnitSettings Object.</returns>
        public CurrentSettingsUnits GetUnitSettings
        {
            get { return us; }
        }

        /// <summary>
        /// Gets the ACADColourSettings Object.
        /// </summary>
        /// <returns>The ACADColourSettings Object.</returns>
        public CurrentSettingsACADColour GetACADColourSettings
        {
            get {
				if (acadColour == null)
				{
					acadColour = new CurrentSettingsACADColour(this);
				}
				return acadColour;
			}
        }

        /// <summary>
        /// Gets the TextStyle Object.
        /// </summary>
        /// <returns>The TextStyle Object.</returns>
        public TextStyle GetTextStyle
        {
            get {
				if (textStyle == null)
				{
					textStyle = new TextStyle();
				}
				return textStyle;
			}
        }

        /// <summary>
        /// Gets the SectionStyle Object.
        /// </summary>
        /// <returns>The SectionStyle Object.</returns>
        public SectionStyle GetSectionStyle
        {
            get 
			{
				if (sectionStyle == null)
				{
					sectionStyle = new SectionStyle();
				}
				return sectionStyle;
			}
        }

		/// <summary>
		/// Gets the ReleaseSettings object.
		/// </summary>
		public CurrentSettingsRelease GetReleaseSettings
		{
			get { return rs; }
		}

		/// <summary>
		/// Gets the CommsSettings object.
		/// </summary>
		public CurrentSettingsComms GetCommsSettings
		{
			get { return cms; }
		}

		/// <summary>
		/// Gets the CurrentSettingsDataRecorder object.
		/// </summary>
		public CurrentSettingsDataRecorder GetDataRecorderSettings
		{
			get { return cdr; }
		}

        /// <summary>
        /// Gets the CurrentSettingsPrinter object.
        /// </summary>
        public CurrentSettingsPrinter GetPrinterSettings
        {
            get { return this.prts; }
        }
        #endregion

        #region General Access Properties

        #region View Settings

        public int TextScaleUp { get { return gs.TextScale; } }

        /// <summary>
        /// Gets the on/off status of the Grid display.
        /// </summary>
        public bool DrawGrid
        {
            get { return vs.DrawGrid; }
        }
        
        /// <summary>
        /// Gets the on/off status of the Text display.
        /// </summary>
        public bool DrawText
        {
            get { return vs.DrawText; }
        }
        
        /// <summary>		
        /// Gets the on/off status of the Images display.
        /// </summary>
        public bool DrawImages
        {
            get { return vs.DrawImages; }
        }
        
        /// <summary>
        /// Gets the on/off status of the Locked Image removal beahviour.
        /// </summary>
        public bool LockImages
        {
            get { return vs.LockImages; }
        }
        
        /// <summary>
        /// Gets the on/off status of the display tips at the cursor
        /// instead of in the toolbar.
        /// </summary>
        public bool TipsAtTheCursor
        {
            get { return vs.TipsAtTheCursor; }
        }
        
        /// <summary>
        /// Gets the current Handle display size.
        /// </summary>
        public int Handle
        {
            get { return vs.HandleSize; }
        }
        
        /// <summary>
        /// Gets the on/off status of the display Numbers.
        /// </summary>
        public bool DisplayPointNo
        {
            get { return vs.PointNo; }
        }
        
        /// <summary>
        /// Gets the on/off status of the display Heights.
        /// </summary>
        public bool DisplayPointHeight
        {
            get { return vs.PointHeight; }
        }
        
        /// <summary>
        /// Gets the on/off status of the display Codes.
        /// </summary>
        public bool DisplayPointCode
        {
            get { return vs.PointCode; }
        }

        #endregion

        #region Units Settings

        /// <summary>
        /// Gets the on/off status of the Coordinate Order flip flag.
        /// </summary>
        public bool EastFirst
        {
            get { return us.CoordinateOrderEN; }
        }

        /// <summary>
        /// Gets the on/off status of the Distance Unit="Metre flag.
        /// </summary>
        public bool DistanceMetric
        {
            get { return us.DistanceMetre || us.DistanceMillimetre; }
        }

        /// <summary>
        /// Gets the on/off status of the Distance Unit="Metres" flag.
        /// </summary>
        public bool DistanceMetre
        {
            get { return us.DistanceMetre; }
        }

        /// <summary>
        /// Gets the on/off status of the Distance Unit="Millimetre" flag.
        /// </summary>
        public bool DistanceMillimetre
        {
            get { return us.DistanceMillimetre; }
        }

        /// <summary>
        /// Gets the on/off status of the Distance Unit="Feet" flag.
        /// Use UnitConvert(JaltaRa.UnitConversions.unit.feet, CurrentSettings.DefaultUnitTypes, dbl) to convert to correct units.
        /// </summary>
        public bool DistanceFeet
        {
            get { return us.DistanceFeet; }
        }

        /// <summary>
        /// Gets the on/off status of the Distance Unit="Inch" flag.
        /// Use UnitConvert(JaltaRa.UnitConversions.unit.inch, CurrentSettings.DefaultUnitTypes, dbl) to convert to correct units.
        /// </summary>
        public bool DistanceInch
        {
            get { return us.DistanceInch; }
        }

        /// <summary>
        /// Gets the on/off status of the Distance Unit="Imperial" flag.
        /// Use UnitConvert(JaltaRa.UnitConversions.unit.inch or JaltaRa.UnitConversions.unit.feet, CurrentSettings.DefaultUnitTypes, dbl) to convert to correct units.
        /// </summary>
        public bool DistanceImperial
        {
            get { return us.DistanceFeet || us.DistanceInch; }
        }

		/// <summary>
		/// Gets the Distance Unit Text Key="Metre", "Millimetre", "Feet" or "Inch".
		/// Use to create localised strings for units.
		/// eg. Create a label to display in units:
		///    labelWidth.Text = CurrentSettings.DistanceUnit + ": ";
		/// </summary>
		public string DistanceUnitTextKey
		{
			get
			{
                if (us.DistanceMetre)
                {
                    return "Metres";
                }
				if (us.DistanceMillimetre)
				{
					return "Millimetres";
				}
				if (us.DistanceInch)
				{
					return "Inches";
				}
                return "Feet";
			}
		}

        /// <summary>
        /// Gets the on/off status of the Distance Unit="Feet" flag.
        /// </summary>
        public bool DistanceSurveyFeet
        {
            get { return us.DistanceSurveyFeet; }
        }

        /// <summary>
        /// Gets the on/off status of the Angle FormatType="dms" flag.
        /// </summary>
        public bool AngleUnitDMS
        {
            get { return us.AngleUnitDMS; }
        }

        /// <summary>
        /// Gets the on/off status of the Angle FormatType="gons" flag.
        /// </summary>
        public bool AngleUnitGONS
        {
            get { return us.AngleUnitGONS; }
        }

        /// <summary>
        /// Gets the on/off status of the Angle FormatType="quad" flag.
        /// Use BearingValue(string) and BearingText(double) to convert to correct units.
        /// </summary>
        public bool AngleUnitQuadrant
        {
            get { return us.AngleUnitQuadrant; }
        }

        /// <summary>
        /// Gets the on/off status of the Angle FormatType="decimal" flag.
        /// Use BearingValue(string) and BearingText(double) to convert to correct units.
        /// </summary>
        public bool AngleUnitDecimal
        {
            get { return us.AngleUnitDecimal; }
        }

        #endregion 
        #region Tool Setting

        /// <summary>
        /// Gets the on/off status of new points being allowed.
        /// </summary>
        private bool _AllowNewPoint = false;
        public bool AllowNewPoint
        {
            get { return _AllowNewPoint; }
            set { _AllowNewPoint = value; }
        }

        /// <summary>
        /// Gets the on/off status of the Feet display in the DGS (Draw and Edit).
        /// </summary>
        private bool _ShowFeet = false;
        public bool ShowFeet
        {
            get { return _ShowFeet; }
            set { _ShowFeet = value; }
        }

        /// <summary>
        /// Gets the on/off status of the Links display in the DGS (Draw and Edit).
        /// </summary>
        private bool _ShowLinks = false;
        public bool ShowLinks
        {
            get { return _ShowLinks; }
            set { _ShowLinks = value; }
        }

        /// <summary>
        /// Gets the on/off status of the AutoStore setting.
        /// </summary>
        private bool _AutoStore = false;
        public bool AutoStore
        {
            get { return _AutoStore; }
            set { _AutoStore = value; }
        }

        /// <summary>
        /// Gets the on/off status of the Align to Centre setting.
        /// </summary>
        private bool _GridAlignCentre = false;
        public bool GridAlignCentre
        {
            get { return _GridAlignCentre; }
            set { _GridAlignCentre = value; }
        }

        /// <summary>
        /// Gets the Grid Shift X Direction in boundary coordinates actual.
        /// </summary>
        private int _GridShiftX = 0;
        public int GridShiftX
        {
            get { return _GridShiftX; }
            set { _GridShiftX = value; }
        }

		/// <summary>
		/// Gets the Grid Shift Y Direction in boundary coordinates actual.
		/// </summary>
        private int _GridShiftY = 0;
		public int GridShiftY
		{
            get { return _GridShiftY; }
            set { _GridShiftY = value; }
		}

        /// <summary>
        /// Gets the Grid Size in millimetres on the drawing.
        /// </summary>
        public int GridSize
        {
            get { return vs.MajorGridStep; }
            set { vs.MajorGridStep = value; }
        }

        /// <summary>
        /// Gets the snap grid flag.
        /// </summary>
        public bool SnapGrid
        {
            get { return vs.SnapGrid; }
            set { vs.SnapGrid = value; }
        }

        /// <summary>
        /// Gets the snap grid Range flag.
        /// </summary>
        public bool SnapGridRange
        {
            get { return vs.SnapGridRange; }
            set { vs.SnapGridRange = value; }
        }

        /// <summary>
        /// Gets the snap ortho Range flag.
        /// </summary>
        public bool SnapOrtho
        {
            get { return vs.SnapOrtho; }
            set { vs.SnapOrtho = value; }
        }

        /// <summary>
        /// Gets the snap perpendicular offset flag.
        /// </summary>
        public bool SnapPerp
        {
            get { return vs.SnapPerp; }
            set { vs.SnapPerp = value; }
        }

        /// <summary>
        /// Gets the snap midpoint flag.
        /// </summary>
        public bool SnapMid
        {
            get { return vs.SnapMid; }
            set { vs.SnapMid = value; }
        }

        /// <summary>
        /// Gets the snap lines flag.
        /// </summary>
        public bool SnapLines
        {
            get { return vs.SnapLines; }
            set { vs.SnapLines = value; }
        }

        /// <summary>
        /// Gets the snap tangent flag.
        /// </summary>
        public bool SnapTangent
        {
            get { return vs.SnapTangent; }
            set { vs.SnapTangent = value; }
        }

        /// <summary>		
        /// Gets the Handle Width.
        /// </summary>
        public int HandleWidth
        {
            get { return vs.HandleSize; }
            set { vs.HandleSize = value; }
        }

        /// <summary>		
        /// Gets the Snap Handle Width.
        /// </summary>
        public int SnapHandleWidth
        {
            get { return vs.PickBoxSize; }
            set { vs.PickBoxSize = value; }
        }

        /// <summary>		
        /// Gets the Shift Distance.
        /// </summary>
        public int ShiftDistance
        {
            get { return vs.ShiftSize; }
            set { vs.ShiftSize = value; }
        }

        #endregion
        #region General Settings

        /// <summary>
        /// Gets the on/off Help File.
        /// </summary>
        public string HelpFile
        {
            get { string path = gs.HelpPath + Path.DirectorySeparatorChar + gs.HelpFileMC;
                  if (!File.Exists(path))
                  {
                      MessageBox.Show(PDN_Resources.GetString("Error.Help.Missing") + " " + path);
                      gs.HelpPath = "";
                      SetStandardPaths();
                  }
                  return gs.HelpPath + Path.DirectorySeparatorChar + gs.HelpFileMC; }
        }

        #endregion
        #endregion

        #region Special Functions for getting settings and data

        /// <summary>
        /// Gets the Hilite Rectangle
        /// </summary>
        public Rectangle GetHandleRectangle(PointI point)
		{
			// The rectangle is centred on the point using integer halves. A width of 7 starts at X
			// - 3.
			return new Rectangle(point.X - HandleWidth / 2, point.Y - HandleWidth / 2, HandleWidth, HandleWidth);
		}

        /// <summary>
        /// Sets the current view setting of the named key.
        /// </summary>
        public void SetViewSetting(string what, bool switchOn)
        {
            if (GetViewDisplaySetting(what) == switchOn)
            {
                return;
            }

            SetViewSetting(what);
        }

        /// <summary>
        /// Sets the current view setting of the named key.
        /// </summary>
        public void SetViewSetting(string what)
        {
			switch (what)
			{
				case "View.Numbers":
					vs.PointNo = !vs.PointNo;
					break;
				case "View.Codes":
					vs.PointCode = !vs.PointCode;
					break;
				case "View.Heights":
					vs.PointHeight = !vs.PointHeight;
					break;
				case "View.Symbols":
					vs.PointSymbol = !vs.PointSymbol;
					break;
				case "View.LineStyles":
					vs.LineStyle = !vs.LineStyle;
					break;
				case "View.LineThickness":
					vs.LineThickness = !vs.LineThickness;
					break;
				case "View.Grid":
					vs.DrawGrid = !vs.DrawGrid;
					break;
				case "View.Text":
					vs.DrawText = !vs.DrawText;
					break;
				case "View.Images":
					vs.DrawImages = !vs.DrawImages;
					break;
				case "View.ImagesLock":
					vs.LockImages = !vs.LockImages;
					break;
				// Grid snap and grid range snap are exclusive. Turning one on turns the other off.
				case "Snap.Grid":
					vs.SnapGrid = !vs.SnapGrid;
                    if (vs.SnapGrid && vs.SnapGridRange)
					    vs.SnapGridRange = false;
					break;
				case "Snap.GridRange":
					vs.SnapGridRange = !vs.SnapGridRange;
					if (vs.SnapGrid && vs.SnapGridRange)
					{
						vs.SnapGrid = false;
					}
					break;
				case "Snap.Ortho":
					vs.SnapOrtho = !vs.SnapOrtho;
					break;
				case "Snap.Mid":
					vs.SnapMid = !vs.SnapMid;
					break;
				case "Snap.Lines":
				// The combined menu entry toggles line snap, then sets tangent and perpendicular
				// snap to match it.
				case "Menu.900.928":
					vs.SnapLines = !vs.SnapLines;
					if (what == "Menu.900.928")
					{
						vs.SnapTangent = vs.SnapLines;
						vs.SnapPerp = vs.SnapLines;
					}
					break;
				case "View.Contours":
					vs.DrawContours = !vs.DrawContours;
					break;
				case "View.Triangles":
					vs.DrawTriangles = !vs.DrawTriangles;
					break;
				case "Snap.Tangent":
					vs.SnapTangent = !vs.SnapTangent;
					break;
				case "Snap.Perp":
					vs.SnapPerp = !vs.SnapPerp;
					break;
                case "Snap.Point":
                    this.AllowNewPoint = !this.AllowNewPoint;
                    break;
                // The combined point entry sets midpoint snap to match point snap.
                case "Menu.900.925":
					vs.SnapPointDGS = !vs.SnapPointDGS;
					vs.SnapMid = vs.SnapPointDGS;
					break;
				default:
					break;
			}
		}

		public bool IsViewSetting(string what)
		{
			switch (what)
			{
				case "Edit.PointAttributes":
				case "View.Numbers":
				case "View.Codes":
				case "View.Heights":
				case "View.Symbols":
				case "View.LineStyles":
				case "View.LineThickness":
				case "View.Grid":
				case "View.Text":
				case "View.Images":
				case "View.ImagesLock":
				case "View.Contours":
				case "View.Triangles":
				case "Snap.Grid":
				case "Snap.GridRange":
				case "Snap.Ortho":
				case "Snap.Mid":
				case "Snap.Lines":
				case "Snap.Tangent":
				case "Snap.Perp":
				case "Snap.Point":
					return true;
				default:
					return false;
			}
		}

        public bool GetViewDisplaySetting(string what)
        {
			switch (what)
			{
				case "Snap.Grid":
					return vs.SnapGrid;
				case "Snap.GridRange":
					return vs.SnapGridRange;
				case "Snap.Ortho":
					return vs.SnapOrtho;
				case "Snap.Mid":
					return vs.SnapMid;
				case "Snap.Lines":
					return vs.SnapLines;
				case "Snap.Tangent":
					return vs.SnapTangent;
				case "Snap.Perp":
					return vs.SnapPerp;
				default:
					return GetViewSetting(what);
			}
		}

        public string GetViewSettingToastText(string what)
        {
			switch (what)
			{
				case "Menu.900.925":
					return "Point & Midpoint";
				case "Menu.900.928":
					return "Lines & Perp Offset";
				default:
					return "";
			}
        }
        /// <summary>
        /// Returns the value of the current view setting for the named key.
        /// </summary>
        public bool GetViewSetting(string what)
        {
			switch (what)
			{
				case "Menu.900.925":
					return vs.SnapPointDGS;
				case "Menu.900.928":
					return vs.SnapLines;
				case "View.Numbers":
					return vs.PointNo;
				case "View.Codes":
					return vs.PointCode;
				case "View.Heights":
					return vs.PointHeight;
				case "View.Symbols":
					return vs.PointSymbol;
				case "View.LineStyles":
					return vs.LineStyle;
				case "View.LineThickness":
					return vs.LineThickness;
				case "View.Grid":
				case "Draw.Grid":
					return vs.DrawGrid;
				case "Edit.PointAttributes":
					return ts.EnterPointAttributes;
				case "Snap.Point":
					// Returns the inverse of AllowNewPoint.
					return ! this.AllowNewPoint;
				case "Snap.Grid":
				case "Snap.GridRange":
				case "Snap.Ortho":
				case "Snap.Mid":
				case "Snap.Lines":
				case "Snap.Tangent":
				case "Snap.Perp":
					switch (what)
					{
						case "Snap.Grid":
							return vs.SnapGrid;
						case "Snap.GridRange":
							return vs.SnapGridRange;
						case "Snap.Ortho":
							return vs.SnapOrtho;
						case "Snap.Mid":
							return vs.SnapMid;
						case "Snap.Lines":
							return vs.SnapLines;
						case "Snap.Tangent":
							return vs.SnapTangent;
						case "Snap.Perp":
							return vs.SnapPerp;
						default:
							break;
					}
					break;
				case "View.Text":
					return vs.DrawText;
				case "View.Images":
					return vs.DrawImages;
				case "View.ImagesLock":
					return vs.LockImages;
				case "View.Contours":
					return vs.DrawContours;
				case "View.Triangles":
					return vs.DrawTriangles;
				default:
					break;
			}
			return false;
        }
        
        /// <summary>
        /// Checks that TextScale is not below 10 which is the minimum LandXML calls for
        /// If it is, it will update CurrentSettings
        /// </summary>
        public void CheckTextScale()
        {
			// A text scale below 10 is replaced with 250.
			if (this.GetGeneralSettings.TextScale < 10)
			{
				this.GetGeneralSettings.TextScale = 250;
			}
        }

        #region Save and Restore View Settings
        /// <summary>
        /// Save the ViewSettings in open Objects
        /// </summary>
        public void SaveViewSettings()
        {
            XmlSerializer xmls = new XmlSerializer(typeof(CurrentSettingsView));
            using (StringWriter ws = new StringWriter())
            {
                xmls.Serialize(ws, GetViewSettings);
                using (StringReader rs = new StringReader(ws.ToString()))
                {
                    this.SaveVS = (CurrentSettingsView)xmls.Deserialize(rs);
                }
            }
        }

        /// <summary>
        /// Restore the View Settings in open Objects
        /// </summary>
        public void RestoreViewSettings()
        {
            if (SaveVS != null)
            {
                GetViewSettings.Load(this.SaveVS);
            }
            SaveVS = null;
        }
        #endregion Save and Restore View Settings

        /// <summary>
        /// Re-initialises the current point number, LowestPoint number and the DGSZoom
        /// </summary>
        /// <param name="lastDGSZoom">The last DGS zoom percentage</param>
        public void Reset(int lastDGSZoom)
        {
            this.NextPointNumber = this.gs.NextPointNumber;
            this.GetViewSettings.DGSZoom = 1000; // 100.0%
            this.ResetLowestPointNumber();
        }

        /// <summary>
        /// Set point and atuonumbering to this particular value.
        /// Also sets the lowest point number to match.
        /// </summary>
        /// <param name="data"></param>
        public void SetNextPointNumber(uint data)
        {
            if (data == 0) throw new Exception("Next Point can't be Zero.");

            this.LowestPointNumber = this.NextPointNumber = data;
        }

        /// <summary>
        /// Returns the next point number and advances it.
        /// </summary>
        public uint SetNextPointNumber()
        {
            // Returns the current number, then advances it.
            return this.NextPointNumber++;
        }

		/// <summary>
		/// Reset the LowestPointNumber to the NextPointNumber defined in Settings.
		/// </summary>
		public void ResetLowestPointNumber()
		{
			// A stored next number of 0 leaves LowestPointNumber as it is.
			if (gs.NextPointNumber != 0)
			{
				this.LowestPointNumber = gs.NextPointNumber;
			}
		}

		/// <summary>
		/// Set the LowestPointNumber as the NextPointNumber.
		/// </summary>
		public uint SetFirstPointNumber()
		{
			return this.NextPointNumber = this.LowestPointNumber;
		}

		/// <summary>
		/// Set the LowestPointNumber as the NextPointNumber.
		/// </summary>
		public uint SetFirstPointNumber(uint data)
		{
			if (data == 0) 
				throw new Exception("Next Point can't be Zero.");
			return this.LowestPointNumber = this.NextPointNumber = data;
		}

		/// <summary>
		/// Returns the position of the Decimal Character in the string
		/// </summary>
		/// <param name="input">input</param>
		/// <returns>DecimalPosition</returns>
		public int DecimalPointPosition(string input)
		{
			if (! string.IsNullOrEmpty(input))
				return input.IndexOf(this.DecimalPointCharacter);
			return -1;
		}

		/// <summary>
		/// Returns true if the code is the text point code.
		/// </summary>
		public bool IsTextPoint(string code)
		{
			return !string.IsNullOrEmpty(code) && string.Compare(code, GetGeneralSettings.TextPointCode, StringComparison.OrdinalIgnoreCase) == 0;
		}


		/// <summary>
		/// Transforms height from internal representation to a valid height if
		/// the input height is either NULL/missing or NaN.
		/// </summary>
		/// <returns>
		/// A valid height if the input height is either valid (see isValidHeight) or
		/// the input height otherwise.
		/// </returns>
		public double ValidHeight(double validHgt)
		{
            // Any height within 0.001 of NULLHeightWorld comes back as the exact marker value, so
            // later exact comparisons against it succeed.
            return (System.Math.Abs(validHgt - NULLHeightWorld) > 0.001 ) ? validHgt : NULLHeightWorld;
		}

		/// <summary>
		/// Transforms height from internal representation to a valid height if
		/// the input height is either NULL/missing or NaN.
		/// </summary>
		/// <returns>
		/// A valid height if the input height is either valid (see isValidHeight) or
		/// the input height otherwise.
		/// </returns>
		public double ValidHeight(double validHgt, double badHgt)
		{
			return (System.Math.Abs(validHgt - NULLHeightWorld) > 0.001) ? validHgt : badHgt;
		}

		/// <summary>
		/// Validates a height.
		/// </summary>
		public bool IsValidHeight(double hgt)
		{
			return (!SurveyMaths.isequal(this.NULLHeightWorld, hgt));
		}

		/// <summary>
		/// Gets the scale factor in metres.  
		/// </summary>
		/// <returns>The scale factor.</returns>
		public double GetStringTextShift()
		{
			// 3.5mm on the screen is the default
			return (3.5/1000) * TextScaleUp;
		}

		/// <summary>
		/// Get the values from an ApplicationsSettings for the Zipped file
		/// </summary>
		/// <param name="key"></param>
		/// <returns>string</returns>
		public string GetValue(string key)
		{
			if (this.appSettings == null)
				return "";

			string retval = appSettings.GetValue(key);
			if (string.IsNullOrEmpty(retval))
			{
				retval = key;
				// this default causes the add  of the the key/value to
				// the web.config
				appSettings.SetValue(key, retval);
			}
			return retval;
		}

		/// <summary>
		/// Set the values in an ApplicationsSettings for the Zipped file
		/// </summary>
		/// <param name="key"></param>
		/// <param name="data"></param>
		public void SetValue(string key, string data)
		{
			if (this.appSettings == null)
				return;
			this.appSettings.SetValue(key, data);
		}

		/// <summary>
		/// Read a distance value from the input string.
		/// The number is parsed according to prescription from user settings.
		/// </summary>
		/// <returns>Distance</returns>
		public double DistanceValue(string data)
		{
			return DistanceValue(data, true);
		}
		/// <summary>
		/// Read a distance value from the input string.
		/// The number is parsed according to prescription from user settings.
		/// </summary>
		/// <param name="data">User input text.</param>
		/// <returns>Distance</returns>
		public double DistanceValue(string data, bool forceErrors)
		{

			double returndata = 0.0;

			string buffer = "";

			if (!string.IsNullOrEmpty(data))
			{
				buffer = data.Trim();

				try
				{
					if (this.ValidPoint(buffer, "distance"))
					{
						string analysebuffer = buffer;
						buffer = parsedist(buffer, forceErrors);

						returndata = this.ConvertDistanceFromUser(Convert.ToDouble(buffer));

						// check validation
						if (analysebuffer.Length > 1)
						{
							if (!NumberInputValid(analysebuffer, "distance"))
								throw (new Exception("Bad Characters"));
						}
					}
				}
				catch (System.Exception e)
				{
					NumberError(data, PDN_Resources.GetString("mc.Error.InputErrorDistance") + " " +  e.Message);
				}
			}

			return returndata;
		}

		/// <summary>
		/// Read a distance value from the input string.
		/// The number is parsed according to prescription from user settings.
		/// </summary>
		/// <param name="data">User input text.</param>
		/// <returns>Distance</returns>
		public double PaperDistanceValue(string data)
		{
			double returndata = 0.0;
			string buffer = "";

			if (!string.IsNullOrEmpty(data))
			{
				// variation on ValidateDistance
				buffer = data.Trim();

                    try
				{
					buffer = parsedist(buffer);
					returndata = Convert.ToDouble(buffer);

					// In feet or inches convert to MM
                    if (!this.DistanceMetric)
					{
						returndata *= 25.4;
					}
				}
				catch
				{
					NumberError(data, PDN_Resources.GetString("mc.Error.InputErrorPaperDistance"));
				}
			} 
			return returndata;
		}
		
		/// <summary>
		/// Convert a distance value from the current user's uints to metres.
		/// </summary>
		/// <param name="dbl">The original distance value</param>
		/// <returns>The new distance measured in meteres</returns>
		public double ConvertDistanceToUser(double dbl)
		{
			return UnitConversions.ConvertDistanceToUser(dbl, this.us.GetUnit());
		}

		/// <summary>
		/// Convert the user's units to Metres.
		/// </summary>
		/// <param name="dbl">A distance in Metres.</param>
		/// <returns>A value in the current user distance units.</returns>
		public double ConvertDistanceFromUser(double dbl)
		{
			return UnitConversions.ConvertDistanceFromUser(dbl, this.us.GetUnit());
		}
        
		/// <summary>
		/// Convert the user's units to Metres from a known distance unit.
		/// </summary>
		/// <param name="dbl">A distance in the known unit</param>
		/// <param name="unitType">The known distance unit</param>
		/// <returns>The distance in the user's unit</returns>
		public double ConvertDistanceFromUser(double dbl, string unitType)
		{
			return UnitConversions.ConvertDistanceFromUser(dbl, unitType, this.us.GetUnit());
		}

		/// <summary>
		/// Importing DXF or GPS Data in metric requires no conversion
		/// Importing DXF or GPS Data in imperial requires conversion to Metric
		/// </summary>
		/// <param name="dbl">The value measured in metric</param>
		/// <param name="metric">True for default metric</param>
		/// <returns></returns>
		public double ConvertDXFDistance(double dbl, bool metric)
		{
			if (!metric)
			{
				if (this.DistanceSurveyFeet || this.DistanceFeet)
				{
					return dbl * 25.4;
				}
				else
				{
					return dbl * 12.0 * 25.4 / UnitConversions.CONVERT_FROM_MILLIMETER;
				}
			}
			return dbl;
		}

		/// <summary>
		/// Importing DXF or GPS Data in metric requires no conversion
		/// Importing DXF or GPS Data in imperial requires conversion to Metric
		/// </summary>
		/// <param name="dbl">The value measured in metric</param>
		/// <param name="metric">True for default metric</param>
		/// <returns></returns>
		public double ConvertDXFPaperDistance(double dbl, bool metric)
		{
			if (!metric)
			{
				return dbl * 25.4;
			}
			return dbl;
		}

		/// <summary>
		/// Converts a distance measured in Metres to a distance in the world drawing unit selected by
		/// the user in their distance session parameter.
		/// </summary>
		/// <param name="dbl"></param>
		/// <returns></returns>
		public double ConvertPaperDistance(double dbl)
		{
			if (!this.DistanceMetric)
			{
				return dbl / 25.4;
			}
			return dbl;
		}

		////
		////	distances
		////		distances are given in millimetres (integer)
		////

        /// <summary>
        /// Formats a distance in millimetres as a string in the default distance format.
        /// </summary>
        /// <param name="data">The distance to format.</param>
		/// <returns>The formatted distance.</returns>
		public string DistanceText(int data)
		{
			return NumberText(this.ConvertDistanceToUser(data/1000.0), this.us.DecimalsDistances, 0);
		}

		/// <summary>
		/// Formats a distance in metres as a string in the default distance format.
		/// </summary>
		/// <param name="data">The distance to format.</param>
		/// <returns>The formatted distance.</returns>
		public string DistanceText(float data)
		{
			return this.DistanceText((double)data);
		}

		/// <summary>
		/// Formats a distance in metres as a string in the default distance format.
		/// </summary>
		/// <param name="data">The distance to format.</param>
		/// <returns>The formatted distance.</returns>
		public string DistanceText(double data)
		{
			return NumberText (this.ConvertDistanceToUser(data), this.us.DecimalsDistances, 0);
		}

		public string DistanceTextLinks(double data)
		{
			return UnitConversions.MetresToLinks(data);
		}

		public string DistanceTextFeetInchesEights(double data)
		{
			return UnitConversions.MetresToFeetInches(data);
		}

		public string DistanceTextTrimmed(double data)
		{
			return Numbers.RemoveTrailingZeros(this.DistanceText(data));
		}

		/// <summary>
		/// Formats with 7 decimals through the US-style converter.
		/// </summary>
		public string DistanceTextSpecial_US(double data, bool metric)
		{
            return this.NumberText_US(data, 7);
		}

		/// <summary>
		/// Formats a distance in metres as a string with a unit's worth of precision.
		/// </summary>
		/// <param name="data">The distance to format.</param>
		/// <param name="decimals">The number of decimal digits to include,</param>
		/// <returns>The formatted distance.</returns>
		public string DistanceText(double data, int decimals)
		{
			return this.DistanceText(data, decimals, 0);
		}
		/// <summary>
		/// Formats a distance in metres as a string with a unit's worth of precision.
		/// </summary>
		/// <param name="data">The distance to format.</param>
		/// <param name="decimals">The number of decimal digits to include,</param>
		/// <returns>The formatted distance.</returns>
		public string DistanceText(double data, int decimals, int trailingZeros)
		{
			if (decimals > -1 && decimals < 10)
				return NumberText(this.ConvertDistanceToUser(data), decimals, trailingZeros);
			else
				return NumberText(this.ConvertDistanceToUser(data), this.us.DecimalsDistances, trailingZeros);
		}

		public string DistanceChainageText(double data)
		{
			return NumberText(this.ConvertDistanceToUser(data), this.us.DecimalsChainage, 0);
		}
		public string DistanceChainageText(int data)
		{
			return NumberText(this.ConvertDistanceToUser(data / 1000.0), this.us.DecimalsChainage, 0);
		}
		public string DistanceTextLong(double data)
		{
			return NumberText(this.ConvertDistanceToUser(data), 4, 0);
		}

		/// <summary>
		/// Formats a distance in metres as a string in the default distance format.
		/// </summary>
		/// <param name="data">The distance to format.</param>
		/// <param name="absolute">True for an absolute value format.</param>
		/// <returns>The formatted distance.</returns>
		public string DistanceText(double data, bool absolute)
		{
			return this.DistanceText(data, absolute, 0);
		}
		/// <summary>
		/// Formats a distance in metres as a string in the default distance format.
		/// </summary>
		/// <param name="data">The distance to format.</param>
		/// <param name="absolute">True for an absolute value format.</param>
		/// <returns>The formatted distance.</returns>
		public string DistanceText(double data, bool absolute, int trailingZeros)
		{
			if (absolute)
				return NumberText(Math.Abs(this.ConvertDistanceToUser(data)), this.us.DecimalsDistances, trailingZeros);
			return NumberText(this.ConvertDistanceToUser(data), this.us.DecimalsDistances, trailingZeros);
		}

		/// <summary>
		/// Return a formatted string containg the area.
		/// </summary>
		/// <param name="data">The data in metres.</param>
		/// <returns>The formatted area</returns>
		public string AreaText(double data)
		{
			return this.AreaText(data, this.us.DecimalsArea);
		}
		/// <summary>
		/// Return a formatted string containg the area.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="decimals"></param>
		public string AreaText(double data, int decimals)
		{
			if (this.DistanceSurveyFeet || this.DistanceFeet)
			{
				data = this.ConvertDistanceToUser(data);
				return this.NumberText(this.ConvertDistanceToUser(data), decimals, 0);
			}
			return this.NumberText(data, decimals, 0);
		}
		
		/// <summary>
		/// Metric paper distances show 2 decimals and inch values show 3.
		/// </summary>
		public string PaperDistanceText(double data)
		{
			return NumberText(this.ConvertPaperDistance(data), this.DistanceMetric ? 2 : 3, 0);
		}

		////
		////	coordinates
		////		coordinates are given in metres (float) Distance Default decimals, unless decimals parameter used..
		////

		/// <summary>
		/// Formats a coordinate as a string using the default precision.
		/// </summary>
		/// <param name="data">The coordinate to format.</param>
		/// <returns>The formatted coordinate.</returns>
		public string CoordinateText(double data)
		{
			return NumberText(this.ConvertDistanceToUser((double)data), this.us.DecimalsCoordinates, 0);
		}

		/// <summary>
		/// Formats a coordinate as a string a specific precision.
		/// </summary>
		/// <param name="data">The coordinate to format.</param>
		/// <param name="decimals">The number of decimal digits.</param>
		/// <returns>The formatted coordinate.</returns>
		public string CoordinateText(double data, int decimals)
		{
			return NumberText(this.ConvertDistanceToUser(data), decimals, 0);
		}

		/// <summary>
		/// Formats a coordinate as an absolute string using the default precision.
		/// </summary>
		/// <param name="data">The coordinate to format.</param>
		/// <param name="absolute">True for an absolute value format.</param>
		/// <returns>The formatted coordinate.</returns>
		public string CoordinateText(double data, bool absolute)
		{
			if (absolute)
				return NumberText(Math.Abs(this.ConvertDistanceToUser(data)), this.us.DecimalsCoordinates, 0);
			return NumberText(this.ConvertDistanceToUser(data), this.us.DecimalsCoordinates, 0);
		}

		public string CoordinateTextTrimmed(double data, bool absolute)
		{
			int size = 4;
			if (absolute)
				return NumberTextTrimmed(NumberText(Math.Abs(this.ConvertDistanceToUser(data)), this.us.DecimalsCoordinates, 0), size);
			return NumberTextTrimmed(NumberText(this.ConvertDistanceToUser(data), this.us.DecimalsCoordinates, 0), size);
		}

		/// <summary>
		/// Keeps only the last digits before the first '.' or ','. "123456.789" with digits 4 gives
		/// "...3456.789". Text with no separator, or a separator at index 0, comes back unchanged.
		/// </summary>
		public string NumberTextTrimmed(string text, int digits)
		{
			int dpoint = 0;
			int i = 0;
			foreach (char c in text)
			{
				if (c == '.' || c == ',')
				{
					dpoint = i;
					break;
				}
				i++;
			}
			if (dpoint > digits)
			{
				return "..." + text.Substring(dpoint - digits);
			}
			return text.Substring(0);
		}

		public string CoordinateFixedText(double data)
		{
			return NumberText(this.ConvertDistanceToUser(data), 3, 0);
		}

        /// <summary>
        /// Convert an angle measured in a different unit to decimal degrees.
        /// FormatType(abcd) : "radians", "grads", "decimaldegrees", "decimalddmmss"
        /// </summary>
        /// <param name="dbl">Angle originally measured in</param>
        /// <param name="unitType">Angle originally measured in</param>
        /// <returns>Angle in Degrees</returns>
		public double ConvertAngularFromUser(double dbl, string unitType)
		{
			if (unitType == "radians")
			{
				return SurveyMaths.radtodeg(dbl);
			}
			else if (unitType == "grads")
			{
				// Grads use 400 per circle. 100 grads is 90 degrees.
				return dbl * 360.0/400.0;
			}
			else if (unitType == "decimaldegrees")
			{
				return dbl;
			}
			else if (unitType == "decimalddmmss")
			{
				return SurveyMaths.decdg(dbl);
			}
			else
				throw new System.Exception("Unknown LandXML BearingFrom Unit:" + unitType);
		}
        
		/// <summary>
		/// Read a bearing value from the input string and convert it to radians.
		/// The number is parsed according to user settings.
		/// </summary>
		/// <param name="data">User input text.</param>
		/// <returns>Bearing in Radians</returns>
		public double BearingValue(string data)
        {
	        return BearingValue( data, this.currentCulture );
        }
        /// <summary>
		/// Read a bearing value from the input string and convert it to radians.
		/// The number is parsed in English.
		/// </summary>
		/// <param name="data">User input text.</param>
		/// <returns>Bearing in Radians</returns>
		public double BearingValueUS(string data)
		{
			// Always return values parsed in English	
            return ParseBearingValue(data, new CultureInfo("en-US"));
		}

		/// <summary>
		/// Read a bearing value from the input string and convert it to radians.
		/// The number is parsed according to user settings.
		/// </summary>
		/// <param name="data">User input text.</param>
		/// <returns>Bearing in Radians</returns>
		public double BearingValue( string data, CultureInfo cult )
		{
			try
			{
				if (this.ValidPoint(data, "bearing"))
				{
					if (this.AngleUnitDMS || this.AngleUnitQuadrant)
					{
						return ParseBearingValue(data, cult);
					}
					else
					{
						// remove characters that aren't numbers
						string buffer = parsedist(data, true);
						return ParseBearingValue(buffer, cult);
					}
				}
			}
			catch (Exception e)
			{
				NumberError(data, PDN_Resources.GetString("mc.Error.InputErrorBearing") + ". " + e.Message);
			}
			return 0.0;
		}

		/// <summary>
		/// This is the core function for converting angle values.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="cult"></param>
		/// <returns></returns>
		private double ParseBearingValue(string data, CultureInfo cult)
		{
			double retval = 0.0;

			// Gons are stored as degrees, multiplied by 360/400. 50 gon becomes 45 degrees.
			if (this.AngleUnitDMS || this.AngleUnitQuadrant)
			{
				if (!string.IsNullOrEmpty(data))
					retval = SplitQuadrantBearing(data.Trim().ToUpper(), cult);
			}
			else if (this.AngleUnitGONS)
			{
				retval = Convert.ToDouble(data, cult);
				retval *= (360.0/400.0); 
			}
			else
			{
				retval = Convert.ToDouble(data, cult);
			}
			return retval;
		}

		/// <summary>
		/// Interprets a DMS bearing reading as measured values string.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="cult"></param>
		/// <returns></returns>
		private double SplitQuadrantBearing(string data, CultureInfo cult)
		{
			double returnvalue = 0.0;
			bool invert = false;
			ArrayList parts = new ArrayList();
			StringBuilder numbers = new StringBuilder();
			int cnt = data.Length;
			bool haveQuad = false;
			int errorType = 0;

			// Text with none of N, S, E or W is read as a plain ddd.mmss value. If it holds an
			// arithmetic operator it is first evaluated as a distance expression. A lone "." or
			// "," or blank text gives 0.
			if (!data.Contains("N") && !data.Contains("S") && !data.Contains("E") && !data.Contains("W"))
			{
				string tmpString = data.Trim();
				if (tmpString != "." && tmpString != "," && !string.IsNullOrEmpty(tmpString))
				{	// If there are characters that might be valid for a decimal number
					if (tmpString.Contains("+") || tmpString.Contains("-") || tmpString.Contains("*") || tmpString.Contains(")") || tmpString.Contains("(") || tmpString.Contains("/"))
					{
				        return SurveyMaths.decdg(Convert.ToDouble(DistanceValue(tmpString), cult));
				    }
					else
					    return SurveyMaths.decdg(Convert.ToDouble(data, cult));
				}
				return 0.0;
			}
			
			returnvalue = 0.0;
			invert = false;
		    parts = new ArrayList();
		    numbers = new StringBuilder();
		    cnt = data.Length;
		    haveQuad = false;
		    errorType = 0;
		    for (int i=0; i<cnt; i++)
		    {
			    if (data[i]=='-')
				    invert = true;
			    else if ((data[i]=='N') || (data[i]=='S'))
			    {
				    if (haveQuad)
						errorType = 1;
				    else
				    {
					    parts.Add(data[i].ToString());
					    haveQuad = true;
				    }
			    }
			    else if ((data[i]=='E') || (data[i]=='W'))
			    {
				    // Each E or W closes the number read so far. A valid entry must end with
				    // exactly three parts: quadrant letter, number and E/W. A second N or S, a
				    // digit before the quadrant letter, or any other count of parts throws. The
				    // "$$MORE$$" text is the same marker NumberError uses for input that is not
				    // finished.
				    parts.Add(numbers.ToString()); 
				    parts.Add(data[i].ToString());
			    }
			    else
			    {
				    if (!haveQuad)
					    errorType = 2;
				    numbers.Append(data[i]);
			    }
		    }
		    if ((errorType>0) || (parts.Count != 3))
		    {
			    if (errorType==1)
				    throw new Exception(PDN_Resources.GetString("mc.Error.Quadrant.10")); // "Only one of N or S allowed"
			    else if (errorType==2)
				    throw new Exception(PDN_Resources.GetString("mc.Error.Quadrant.20")); // "Sector letter should come before numbers."
			    else
				    throw new Exception("$$MORE$$");
		    }
		    
		    string firstPart = parts[0].ToString();
		    string secondPart = parts[1].ToString();
		    string thirdPart = parts[2].ToString();
		    returnvalue = SurveyMaths.decdg(Convert.ToDouble(secondPart, cult));
		    
			// The angle inside a quadrant is measured from north or south, so anything above 90
			// degrees is refused.
			if (returnvalue > 90)
			{
				throw new Exception ( PDN_Resources.GetString("mc.Error.Quadrant.40") );  //"Illegal, greater than 90 degrees."
			}

		    double wholeCircleBearing = 0;
		    // Quadrant to whole circle: N x E = x, N x W = 360 - x, S x E = 180 - x, S x W = 180 +
		    // x. So S30E gives 150 and S30W gives 210.
		    if (firstPart == "N")
		    {
		        if (thirdPart == "W")
		        {
			        wholeCircleBearing = 360.0 - returnvalue;
		        }
		        else if (thirdPart == "E")
		        {
			        wholeCircleBearing = returnvalue;
		        }
		        else
		        {
			        throw new Exception(PDN_Resources.GetString("mc.Error.Quadrant.30"));  // "Should be E or W for N"
		        }
		    }
		    else if (firstPart == "S")
		    {
			    if (thirdPart == "W")
					wholeCircleBearing = 180.0 + returnvalue;
			    else if (thirdPart == "E")
					wholeCircleBearing = 180.0 - returnvalue;
			    else
			    {
					throw new Exception ( PDN_Resources.GetString("mc.Error.Quadrant.30") ); //"Should be E or W for S"
			    }
		    }
		    else
		    {
				throw new Exception ( PDN_Resources.GetString("mc.Error.Quadrant.30") ); //"Should be N or S for first symbol"
		    }
		    returnvalue = wholeCircleBearing;
		    if (invert) 
				returnvalue *= -1;
			
		    return returnvalue;
		}

		/// <summary>
		/// Converts a Bearing to a String using the user's bearing settings.
		/// </summary>
		/// <param name="data">Bearing in radians.</param>
		/// <returns>Formatted string in correct units.</returns>
		public string BearingText(float data)
		{
			return this.BearingText((double)data);
		}

		/// <summary>
		/// Converts a Bearing to a String using the user's bearing settings.
		/// </summary>
		/// <param name="data">Bearing in radians.</param>
		/// <returns>Formatted string in correct units.</returns>
		public string BearingTextTrimmedRounded(double data)
		{
			return Numbers.RemoveTrailingZeros(this.BearingText(data, 2));
		}
		/// <summary>
		/// Converts a Bearing to a String using the user's bearing settings.
		/// </summary>
		/// <param name="data">Bearing in radians.</param>
		/// <returns>Formatted string in correct units.</returns>
		public string BearingText(double data)
		{
			return this.BearingText(data, this.us.DecimalsBearings);
		}

		/// <summary>
		/// Converts a Bearing to a String using the user's bearing settings.
		/// </summary>
		/// <param name="data">Bearing in radians.</param>
		/// <param name="decimals">The number of decimals to show.</param>
		/// <returns>Formatted string in correct units.</returns>
		public string BearingText(double data, int decimals)
		{
			double convertBearing = SurveyMaths.degrees(data);

			if (this.AngleUnitDMS)
			{
				convertBearing = SurveyMaths.dmsdg(convertBearing);
				return this.NumberText(convertBearing, decimals);
			}
			else if (this.AngleUnitGONS)
			{
                // Converts degrees to gons at 400 per circle. 90 degrees is 90 / 9 * 10 = 100 gon.
                return this.NumberText((convertBearing / 9.0) * 10, decimals, 0);
			}
			else if (this.AngleUnitQuadrant)
			{
				string prefix = "", suffix = "";

				GetBearingPrefixSuffix(ref convertBearing, ref prefix, ref suffix);
				convertBearing = SurveyMaths.dmsdg(convertBearing);
				return prefix + this.NumberText(convertBearing, decimals, 0) + suffix;
			}
			else
			{
				return this.NumberText(convertBearing, decimals, 0);
			}
		}

		// *WARNING!*
		// For proper use, convertBearing must be in degrees
		// It's the caller's responsibility to convert to degrees before calling this method
		public void GetBearingPrefixSuffix(ref double brg, ref string prefix, ref string suffix)
		{
			double convertBearing = brg;

			if (brg <= 180)
			{
				suffix = "E";
				if (brg > 90 && !SurveyMaths.isequal(brg, 90.0))
				{
					convertBearing = 180.0 - brg;
					prefix = "S";
				}
				else
				{
					convertBearing = brg;
					prefix = "N";
				}
			}
			else
			{
				suffix = "W";
				if ((brg > 270) || SurveyMaths.isequal(brg, 270.0))
				{
					convertBearing = 360.0 - brg;
					prefix = "N";
				}
				else
				{
					convertBearing = 90.0 - (270.0 - brg);
					prefix = "S";
				}
			}
			brg = convertBearing;
		}

		/// <summary>
		/// Returns true if the heights have been assigned a height.
		/// </summary>
		public bool HeightValid(double ht)
		{
            if (SurveyMaths.issamepoint(ht, NULLHeightWorld))
				return false;
			return true;
		}

		/// <summary>
		/// Read a height from the input string using a mutually exclusive choice of three inputs:
		/// an offset below the lift height, an absolute height or a height above a base height.
		/// </summary>
		/// <param name="data">User input text.</param>
		/// <returns>Height in metres</returns>
		public double HeightValue(string data)
		{
			double returndata = 0;
			try
			{
				if (string.IsNullOrEmpty(data) || string.IsNullOrEmpty(data.Trim()))
				{
					returndata = NULLHeightWorld;
				}
				else
				{
					string buffer = data.Trim();
					if (this.ValidPoint(buffer, "height"))
					{
						string analysebuffer = buffer;
						buffer = parsedist(buffer, true);
						returndata = this.ConvertDistanceFromUser(Convert.ToDouble(buffer));

						// check validation
						if (analysebuffer.Length > 1)
						{
							if (!NumberInputValid(analysebuffer, "height"))
								throw (new Exception("Bad Characters!"));
						}
					}
				}
			}
			catch (Exception e)
			{
				NumberError(data, PDN_Resources.GetString("mc.Error.InputErrorDistance") + " " + e.Message);
			}

			return returndata;
		}

		/// <summary>
		/// Converts a Height from metres to a string in the Default Units R.L.
		/// </summary>
		/// <param name="data">Height in metres.</param>
		/// <returns>Height formatted in Distances Units</returns>
		public string HeightRLText(double data)
		{
			return this.HeightText(data, this.us.DecimalsRL);
		}

		/// <summary>
		/// Converts a Height from metres to a string in the Default Units Height.
		/// </summary>
		/// <param name="data">Height in metres.</param>
		/// <returns>Height formatted in Distances Units</returns>
		public string HeightText(double data)
		{
			return this.HeightText(data, this.us.DecimalsHeight);
		}

		public string HeightText(double data, int decimals)
		{
            // A height within 0.001 of NULLHeightWorld counts as missing and shows as empty text.
            if (System.Math.Abs(data - NULLHeightWorld) > 0.001 )
				return NumberText(this.ConvertDistanceToUser(data), decimals);
			return "";
		}

		/// <summary>
		/// Validates that the data is distance data.
		/// </summary>
		/// <param name="data">Input data.</param>
		/// <param name="type">Type of data "distance", "height", "coordinate", "number"</param>
		/// <returns>True if data is - 0-9 ( ) + - / * , . ' P</returns>
		public bool NumberInputValid(string data, string type)
		{
			// Only valid characters are
			// 0-9 ( ) + - / * , . 

			char linkchar = '0';
			if (type == "distance")
			{
				linkchar = this.GetValidLinkChar();
			}

			if (!string.IsNullOrEmpty(data))
			{
				string buffer = data.Trim();
				if (!string.IsNullOrEmpty(buffer))
				{ 
					int cntErr = 0;
					foreach (char c in buffer)
					{
						if (!Char.IsDigit(c) && c != '(' && c != ')' 
							&& c != linkchar && c != '+' && c != '-'
							&& c != '/' && c != '*' && c != ',' && c != '.' && c != '\'')
							cntErr += 1;
					}
					return cntErr == 0;                
				}
			}
			return true;
		}

		/// <summary>
        /// Validates that the data is list data - comma separated numbers.
		/// </summary>
		/// <param name="data">Input data.</param>
		/// <param name="delim">The list delimiter</param>
		/// <returns>True if data is - 0-9 , .</returns>
		public bool IsListValid(string data, char delim)
		{
			if (!string.IsNullOrEmpty(data))
			{
				string buffer = data.Trim();
				if (!string.IsNullOrEmpty(buffer))
				{
				}
			}
			return true;
		}

		/// <summary>
		/// Read a real number from the input string.
		/// </summary>
		/// <param name="data">User input text.</param>
		/// <returns>Number</returns>
		public double NumberValue(string data)
		{
			double returndata = 0.0;
			if (!string.IsNullOrEmpty(data))
			{
				string buffer = data.Trim();
				if (!string.IsNullOrEmpty(buffer))
				{ 
					try
					{
						if (this.ValidPoint(buffer, "number"))
						{
							buffer = parsedist(buffer);
							returndata = Convert.ToDouble(buffer);
						}
					}
					catch (Exception e)
					{
						NumberError(data, PDN_Resources.GetString("mc.Error.InputErrorNumber") + " " + e.Message);
					}
				}
			}

			return returndata;
		}

		/// <summary>
		/// Formats a real number using default formatting rules.  The number of decimal
		/// points and the use of a thousands separator are defined in user settings.
		/// The number is truncated and not rounded.
		/// </summary>
		/// <param name="data">The number to format.</param>
		/// <returns>The formatted string.</returns>
		public string NumberText(double data)
		{
			return this.NumberText(data, 3);
		}
		
		/// <summary>
		/// Like NumberText(...) but trims trailing zeros after decimal place if required.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="roundPlaces"></param>
		/// <param name="removeTrailingZeros"></param>
		/// <returns></returns>
		public string NumberText(double data, int roundPlaces, int removeTrailingZeros)
		{
			return CommonSettings.Converters.Numbers.RemoveTrailingZeros(this.NumberText(data, roundPlaces),
				removeTrailingZeros != 0, this.DecimalPointCharacter);
		}

		/// <summary>
		/// Like NumberText(...) but trims trailing zeros after decimal place if required
		/// Adds a trailing ",0" if it adds nothing
		/// </summary>
		/// <param name="data"></param>
		/// <param name="roundPlaces"></param>
		/// <param name="removeTrailingZeros"></param>
		/// <returns></returns>
		public string NumberText(double data, int roundPlaces, bool removeTrailingZeros, bool addDecimalAndZero)
		{
			string retval = NumberText(data, roundPlaces, removeTrailingZeros);
			if (addDecimalAndZero && retval.IndexOf(this.DecimalPointCharacter) == -1)
				return retval + this.DecimalPointCharacter + "0";
			return retval;
		}

		/// <summary>
		/// Like NumberText(...) but trims trailing zeros after decimal place if required.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="roundPlaces"></param>
		/// <param name="removeTrailingZeros"></param>
		/// <returns></returns>
		public string NumberText(double data, int roundPlaces, bool removeTrailingZeros)
		{
			return CommonSettings.Converters.Numbers.RemoveTrailingZeros(this.NumberText(data, roundPlaces), 
				removeTrailingZeros, this.DecimalPointCharacter);
		}

		/// <summary>
		/// Formats a real number using a fixed number of decimals.  The thousands separator flag is
		/// taken from user settings.
		/// The number is truncated and not rounded.
		/// </summary>
		/// <param name="data">The data to format.</param>
		/// <param name="roundPlaces">The number of decimals points to show.</param>
		/// <returns>The formatted number.</returns>
		public string NumberText(double data, int roundPlaces)
		{
			return CommonSettings.Converters.Numbers.NumberText(data, roundPlaces );
		}

		public string NumberText_US(double data, int roundPlaces)
		{
			return CommonSettings.Converters.Numbers.NumberText_US(data, roundPlaces);
		}

		/// <summary>
		/// Converts a string to an integer.
		/// </summary>
		/// <param name="data">An integer as a string.</param>
		/// <returns>An integer.</returns>
		public int IntegerValue(string data)
		{
			int returndata = 0;
			double interim = 0.0;
			try
			{
				if (!string.IsNullOrEmpty(data) && data != "null")
				{
					interim = Convert.ToDouble(data.Trim());
				}
			}
			catch
			{
				NumberError(data, PDN_Resources.GetString("mc.Error.InputErrorInteger")); 
			}
			finally
			{
				returndata = (int) interim;
			}

			return returndata;
		}

		/// <summary>
		/// Converts a string to an integer.
		/// </summary>
		/// <param name="data">An integer as a string.</param>
		/// <returns>An integer.</returns>
		public long LongIntegerValue(string data)
		{
			long returndata = 0;
			double interim = 0.0;
			try
			{
				if (!string.IsNullOrEmpty(data) && data != "null")
				{
					interim = Convert.ToDouble(data.Trim());
				}
			}
			catch
			{
				NumberError(data, PDN_Resources.GetString("mc.Error.InputErrorInteger")); 
			}
			finally
			{
				returndata = (long) interim;
			}

			return returndata;
		}

		/// <summary>
		/// Converts an integer to a string.
		/// </summary>
		/// <param name="data">An integer.</param>
		/// <returns>The integer as a string with no punctuation.</returns>
		public string IntegerText(uint data)
		{
			return data.ToString();
		}

		/// <summary>
		/// Converts an integer to a string.
		/// </summary>
		/// <param name="data">An integer.</param>
		/// <returns>The integer as a string.</returns>
		public string IntegerText(long data)
		{
			return data.ToString();
		}

		/// <summary>
		/// Converts an integer to a string.
		/// </summary>
		/// <param name="data">An integer.</param>
		/// <returns>The integer as a string.</returns>
		public string IntegerText(int data)
		{
			return data.ToString();
		}

		/// <summary>
		/// Used internally in this class.
		/// </summary>
		/// <param name="data">The input text.</param>
		/// <param name="message">Message to display to user with exception.</param>
		private void NumberError(string data, string message)
		{
			string buffer = data;

			if (! string.IsNullOrEmpty(data))
				buffer = data.Trim();

			if (buffer != "-" && buffer != "." && buffer != "," 
				&& buffer != "+")
				throw new Exception(message);
			throw new Exception("$$MORE$$");
		}
		
		/// <summary>
		/// Converts a number from one unit to another.
		/// </summary>
		/// <param name="from">Unit type to convert from.</param>
		/// <param name="to">Unit type to convert to.</param>
		/// <param name="xx">Number to convert.</param>
		/// <returns>Converted number in new units.</returns>
		public double UnitConvert(UnitConversions.unit from, UnitConversions.unit to, double xx)
		{
			return UnitConversions.ConvertFromTo(xx, from, to);
		}

		/// <summary>
		/// Validates or provides a default for an input.
		/// No limitation of requirement for a decimal point is made assuming that both
		/// are valid
		/// </summary>
		/// <returns>validated or defaulted string</returns>
        public string GetInputDefault(string textin, double min, double max, double defaultValue, string valueType)
		{
            double value = 0;
			if (!string.IsNullOrEmpty(textin))
			{
				double.TryParse(textin.Trim(), out value);
			}

			switch (valueType)
			{
				case "Integer":
					if (value < min || value > max)
                        textin = this.IntegerText((int)defaultValue);
					break;
				case "PaperDistance":
					if (value < min || value > max)
                        textin = this.PaperDistanceText(defaultValue);
					break;
				case "Distance":
					if (value < min || value > max)
                        textin = this.DistanceText(defaultValue);
					break;
				case "Number":
				default:
					if (value < min || value > max)
                        textin = this.NumberText(defaultValue);
					break;
			}
            return textin;
		}

		#region Coordinate Functions
		/// <summary>
		/// Format a NEL SurveyMaths.PointD for XML purposes.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public string[] GetXMLCoordText(PointD data)
		{
			return GetXMLCoordText(data.X, data.Y);
		}

		/// <summary>
		/// LandXML order is north first, then east, each with 4 decimals. The trailing spaces
		/// separate the values when the strings are joined.
		/// </summary>
		public string[] GetXMLCoordText(double east, double north)
		{
			return new string[] { this.CoordinateText((double)north, 4) + " ", this.CoordinateText((double)east, 4) };
		}
		public string[] GetXMLCoordText(double east, double north, double height)
		{
			return new string[] { CoordinateText((double)north, 4) + " ", CoordinateText((double)east, 4) + " ",
				HeightText(height, 4)};
		}

		#endregion

		/// <summary>
		/// Creates the MessageManager and sets its delay in seconds.
		/// MessageManager is started
		/// </summary>
		/// <param name="messagePumpDelayMilliSeconds">longerDelay</param>
		/// <returns></returns>
		public bool CreateMessagePump(int messagePumpDelayMilliSeconds)
		{
			_delayInMilliSeconds = messagePumpDelayMilliSeconds;
			return this.CreateMessagePump(false, messagePumpDelayMilliSeconds);
		}

		/// <summary>
		/// Creates the manager only if none exists. reset clears queued messages on an existing
		/// manager. Returns true only when the manager was created by this call.
		/// </summary>
		public bool CreateMessagePump(bool reset, long milliseconds)
		{
			// create the MessageManager for message passing 
			// incl. checking user input 


			bool created = false;
			if (MessageMng == null)
			{
				created = true;
				this.MessageMng = Platform.GetMessageManager(milliseconds);
			}

			if (reset)
				MessageMng.ClearMessages();
			return created;
		}

		public void PostMessage(string message)
		{
			PostMessage(message, -1);
		}

		/// <summary>
		/// The Post and Send methods create the message pump on demand, using the last delay set.
		/// </summary>
		public void PostMessage(string message, int parent)
		{
			// create the MessageManager for message passing 
			// incl. checking user input 

			if (MessageMng == null)
			{
				this.CreateMessagePump(_delayInMilliSeconds);
			}

			MessageMng.PostMessage(new MessageBase(message, parent));
		}

		public void PostMessage(int msgid, int parentid)
		{
			// create the MessageManager for message passing 
			// incl. checking user input 

			if (MessageMng == null)
			{
				this.CreateMessagePump(_delayInMilliSeconds);
			}

			MessageMng.PostMessage(new MessageBase(msgid, parentid));
		}

		public void SendMessage(int msgid, string args, int parentid)
		{
			// create the MessageManager for message passing 
			// incl. checking user input 

			if (MessageMng == null)
			{
				this.CreateMessagePump(_delayInMilliSeconds);
			}

			MessageMng.SendMessage(msgid, args, parentid);
		}

		/// <summary>
		/// Get the next Message in the MessageMng
		/// </summary>
		/// <param name="cnt">Count of Outstanding Messages</param>
		/// <returns>MessageBase or null</returns>
		public MessageBase GetNextMessage(ref int cnt)
		{
			// With no manager, cnt is 99999 and null is returned, so callers can tell "no pump"
			// apart from "no messages".
			cnt = 0;
			if (MessageMng == null)
			// Stop a clash when Loading the Project if one has not been selected
			// and there is some spurious message
			{
				cnt = 99999;
				return null;
			}
			return MessageMng.GetNextMessage(ref cnt);
		}

		/// <summary>
		/// Gets the snap bearing by comaring with ortho angles
		/// </summary>
		/// <param name="brg"></param>
		/// <param name="tolerance"></param>
		/// <returns></returns>
		public double GetSnapBearing(double brg, double tolerance, ref bool snap)
		{
			snap = false;
			if (this.SnapOrtho)
			{
				double tmp = brg;
				if ((brg >= 315) || (brg <= 45))
					brg = 0;
				else if ((brg >= 45) && (brg <= 135))
					brg = 90;
				else if ((brg >= 135) && (brg <= 225))
					brg = 180;
				else if ((brg >= 225) && (brg <= 315))
					brg = 270;
				if (!SurveyMaths.WithinToleranceDegrees(tolerance, brg, tmp))
					brg = tmp;
				else
					snap = true;
			}
			return (brg);
		}

		/// <summary>
		/// Gets the snap bearing by comparing with ortho angles
		/// </summary>
		/// <param name="brg"></param>
		/// <param name="snapToBearing"></param>
		/// <param name="tolerance"></param>
		/// <returns></returns>
		public double GetSnapBearing(double brg, double snapToBearing, double tolerance)
		{
			if (SurveyMaths.WithinToleranceDegrees(tolerance, brg, snapToBearing))
				return snapToBearing;
			if (SurveyMaths.WithinToleranceDegrees(tolerance, SurveyMaths.degrees(brg + 180.0), snapToBearing))
				return snapToBearing;
			return (brg);
		}

		/// <summary>
		/// Set the index of the zoom percenatge tabale so the Zoom 
		/// continues to update on every repaint.
		/// </summary>
		/// <param name="zoom"></param>
		/// <returns></returns>
		public float SetZoomPercentageIndex(float zoom)
		{
			int index = this.GetToolSettings.LastToolDGSZoomIndex;
			if ((int)zoom >= 5000)
			{
				index = 18;
			}
			else if ((int)zoom >= 4000)
			{
				index = 17;
			}
			else if ((int)zoom >= 3000)
			{
				index = 16;
			}
			else if ((int)zoom >= 2000)
			{
				index = 15;
			}
			else if ((int)zoom >= 1000)
			{
				index = 14;
			}
			else if ((int)zoom >= 800)
			{
				index = 13;
			}
			else if ((int)zoom >= 600)
			{
				index = 12;
			}
			else if ((int)zoom >= 400)
			{
				index = 11;
			}
			else if ((int)zoom >= 300)
			{
				index = 10;
			}
			else if ((int)zoom >= 200)
			{
				index = 9;
			}
			else if ((int)zoom >= 150)
			{
				index = 8;
			}
			else if ((int)zoom >= 100)
			{
				index = 7;
			}
			else if ((int)zoom >= 75)
			{
				index = 6;
			}
			else if ((int)zoom >= 50)
			{
				index = 5;
			}
			else if ((int)zoom >= 25)
			{
				index = 4;
			}
			else if ((int)zoom >= 12)
			{
				index = 3;
			}
			else if ((int)zoom >= 5)
			{
				index = 2;
			}
			else
			{
				index = 1;
			}

			this.GetToolSettings.LastToolDGSZoomIndex = index;
			return zoom;
		}

		public void SetZoomPercentageIndex(bool zoomIn)
		{
			int index = this.GetToolSettings.LastToolDGSZoomIndex;
			// Steps the index one place and keeps it within 1 to 18. A stored index outside that
			// range is left as it is.
			if (index > 0 && index < 19)
			{
				if (! zoomIn)
				{
					if (index > 1)
						index -= 1;
				}
				else
				{
					if (index < 18)
						index += 1;
				}
			}
			this.GetToolSettings.LastToolDGSZoomIndex = index;
		}

		public float GetZoomPercentage()
		{
			int index = this.GetToolSettings.LastToolDGSZoomIndex;

			// A stored index outside 1 to 18 falls back to 100%.
			if (index > 0 && index < 19)
			{
				index = 19 - index;
				switch (index)
				{
					case 1:
						return 5000.0F;
					case 2:
						return 4000.0F;
					case 3:
						return 3000.0F;
					case 4:
						return 2000.0F;
					case 5:
						return 1000.0F;
					case 6:
						return 800.0F;
					case 7:
						return 600.0F;
					case 8:
						return 400.0F;
					case 9:
						return 300.0F;
					case 10:
						return 200.0F;
					case 11:
						return 150.0F;
					case 12:
						return 100.0F;
					case 13:
						return 75.0F;
					case 14:
						return 50.0F;
					case 15:
						return 25.0F;
					case 16:
						return 12.0F;
					case 17:
						return 5.0F;
					case 18:
						return 2.0F;
					default:
						break;
				}
			}
			return 100.0F;
		}

		public string GetZoomPercentageText()
		{
			return this.GetZoomPercentage().ToString("#") + "%";
		}

		/// <summary>
		/// Sets the CurrentSettingsTextStyle attributes.
		/// </summary>
		/// <param name="txt">TextStyle</param>
		public void SetTextStyle(TextStyle txt)
		{
			if (txt.validStyle)
				textStyle = txt;
		}

		/// <summary>
		/// Sets the SectionStyle attributes.
		/// </summary>
		/// <param name="sect">SectionStyle</param>
		public void SetSectionStyle(SectionStyle sect)
		{
			if (sect.validStyle)
				sectionStyle = sect;
		}

		/// <summary>
		/// Resolves the Distance filter to the required Units
		/// </summary>
		public string GetAnnotationDistanceFilter()
		{
			// Metre is the default filter. Millimetre and inch are checked before the general feet
			// fallback for other non-metric units.
			string filter = Settings.DISTANCE_KEY_METRE;
			if (DistanceMillimetre)
			{
				filter = Settings.DISTANCE_KEY_MILLIMETRE;
			}
			else if (DistanceInch)
			{
				filter = Settings.DISTANCE_KEY_INCH;
			}
			else if (! DistanceMetric)
			{
				filter = Settings.DISTANCE_KEY_FEET;
			}
			return filter;
		}

		/// <summary>
		/// Resolves the Bearing filter to the required Units
		/// </summary>
		public string GetAnnotationBearingFilter()
		{
			// DMS is the default when no other angle format flag is set.
			string filter = Settings.BEARING_KEY_DMS;
			if (AngleUnitGONS)
			{
				filter = Settings.BEARING_KEY_GONS;
			}
			else if (AngleUnitQuadrant)
			{
				filter = Settings.BEARING_KEY_QUAD;
			}
			else if (AngleUnitDecimal)
			{
				filter = Settings.BEARING_KEY_DEC;
			}
			return filter;
		}

		#region Input Defaults
		/// <summary>
		/// For "point", data must hold at least six slots. Other values of func leave data
		/// untouched.
		/// </summary>
		public void LoadDefaults(string func, string[] data)
		{
			int cnt = 0;
			if (func == "point")
			{
				data[cnt++] = this.NextPointNumber.ToString();
                data[cnt++] = Strings.DefaultStringXY01;
                data[cnt++] = Strings.DefaultStringXY02;
                data[cnt++] = Strings.DefaultStringHeight;
                data[cnt++] = Strings.DefaultStringContour;
				data[cnt++] = this.DefaultStringPointCode;
			}
		}

		#endregion
        /// <summary>
        /// Reads a distance from the input string using rules set out 
        /// by the accompanying parser.
        /// </summary>
        /// <param name="buffer">The input text.</param>
        /// <returns>The distance in metres.</returns>
		private string parsedist(string buffer)
		{
			return parsedist(buffer, false);
		}
		/// <summary>
		/// Evaluates a typed expression and returns the result as text formatted with the current
		/// culture. Balanced parentheses go to Formula. Otherwise the text is read left to right
		/// with +, -, * and / and no operator precedence. Each operand goes through readdist, so
		/// feet, inches and links notation work inside expressions. Null or empty input gives "0".
		/// </summary>
		private string parsedist(string buffer, bool forceErrors)
		{
			if (string.IsNullOrEmpty(buffer))
				return "0";

			double returndata = 0.0;
			// Sets the most operator slots one expression may use. Reaching this count throws "Too
			// complicated" rather than writing past the end of the arrays.
			int iii = 36;
			char[] operators = new char[iii];
			bool[] isnegative = new bool[iii];
			int opcount = 0;
			int index = 0;
			bool hadnumber = false;
			int parCount = 0;
			int rparCount = 0;

			char linkchar = this.GetValidLinkChar();

			foreach (char c in buffer)
			{
				if (Char.IsDigit(c))
					hadnumber = true;

				// Before the first digit a '+' is put into slot 0, so the first operand is added
				// to zero. A leading "-5" therefore records '+' and then '-' and evaluates to -5.
				if (opcount == 0 && hadnumber)
				{
					operators[opcount] = '+';
					opcount += 1;
				}
				if (c == '(' || c == ')')
				{
					if (c == '(')
						parCount += 1;
					else
						rparCount += 1;
				}
				else if (c == '+' || c == '-' || c == '/' || c == '*')
				{
					operators[opcount] = c;
					// An operator that comes straight after another operator, with no digit in
					// between, marks the earlier slot as isnegative. Take "2*-3". The slots are
					// '+', '*', '-', and slot 1 is marked.
					if ((! hadnumber) && opcount > 0)
					{
						isnegative[opcount - 1] = true;
					}
					opcount += 1;

					hadnumber = false;
				}

				index += 1;

				if (opcount == iii)
					throw (new Exception("Too complicated"));
			}

			// Parentheses only go to Formula when the counts of '(' and ')' match. Unmatched
			// parentheses drop to the plain split below, where they are skipped as non-digit
			// characters. A Formula failure is only rethrown when forceErrors is set. Otherwise
			// the result stays 0.
			if (parCount > 0 && parCount == rparCount)
			{
				// Parenthesis are included
				try
				{
					Formula form = new Formula(buffer, forceErrors);
					returndata = form.evaluate(new Hashtable());
				}
				catch (System.Exception e)
				{
					if (forceErrors)
						throw (new Exception(e.Message));
				}
			}
			else
			{
				// Splitting on the operators gives empty pieces wherever two operators meet. Empty
				// pieces are skipped without moving op, so the next operand lines up with the
				// marked slot. For "2*-3" the pieces are "2", "" and "3". The "3" meets the '*'
				// slot, which is marked, so the following '-' negates it and the slot is stepped
				// over, giving -6.
				string[] subs = buffer.Split(new char[] { '+', '-', '*', '/' });
				int op = 0;
				foreach (string s in subs)
				{
					string ss = s.Trim();
					if (ss.Length > 0)
					{
						string ns = readdist(ss, linkchar);
						double ds = 0.0;
				
						if (ns.Length > 0)
						{
							// A single leftover character is only parsed if it is a digit, so a
							// lone decimal or link character counts as 0 instead of failing the
							// parse.
							if (ns.Length == 1)
							{
								if (Char.IsDigit(ns[0]))
									ds = double.Parse(ns);
							}
							else
								ds = double.Parse(ns);
						}

						switch (operators[op])
						{
							case '+':
								returndata += ds;
								break;
							case '-':
								returndata -= ds;
								break;
							case '*':
								if (isnegative[op])
								{
									if (operators[op+1] == '-')
										ds *= -1;
									op += 1;
								}
								returndata *= ds;
								break;
							case '/':
								if (isnegative[op])
								{
									if (operators[op+1] == '-')
										ds *= -1;
									op += 1;
								}
								returndata /= ds;
								break;
							default:
								break;
						}
						op += 1;
					}
				}
			}

			return returndata.ToString();
		}

        /// <summary>
        /// The link separator defaults to ','. A one-character LinksCharacter setting replaces it.
        /// It must never equal the decimal point character, or "12,5" could not be read both ways.
        /// On a clash the setting itself is rewritten to "L", and that change lasts beyond this
        /// call.
        /// </summary>
        public char GetValidLinkChar()
        {
			char linkchar = ',';
			if (! string.IsNullOrEmpty(this.GetUnitSettings.LinksCharacter) && this.GetUnitSettings.LinksCharacter.Length == 1)
			{
				linkchar = this.GetUnitSettings.LinksCharacter[0];
			}
			if (linkchar == this.DecimalPointCharacter)
			{
				this.GetUnitSettings.LinksCharacter = "L";
				linkchar = 'L';
			}
			return linkchar;
        }

		/// <summary>
		/// Reads a bit of text according to special measurement conventions.
		/// </summary>
		/// <param name="buffer"></param>
		/// <returns>distance</returns>
		private string readdist(string buffer, char linkchar)
		{
			char[] onec = new char[2];
			System.Text.StringBuilder out1 = new System.Text.StringBuilder();
			string retval = "";
			
			ArrayList stuff = new ArrayList();
			string symbols = "";
			bool hadFeet = false;
			bool hadLinks = false;
			int i = 0;
			double feet = 0.0;
			double inches = 0.0;
			double eighths = 0.0;
			double over = 0.0;
			string linkStr = linkchar.ToString();

			i = 0;
			string num = "";
			while (i < buffer.Length)
			{
				// Build string
				onec[0] = buffer[i];

				if (Char.IsDigit(onec[0]) || onec[0] == this.DecimalPointCharacter || onec[0] == '\'' || onec[0] == linkchar)
				{
					if (onec[0] == '\'')
						hadFeet = true;
					else if (onec[0] == linkchar)
						hadLinks = true;

					out1.Append(onec[0]);
				}

				retval = out1.ToString();

				i += 1;
			}

			// Feet notation is feet'inches. The inches part can carry eighths. Two digits or fewer
			// are whole inches. Three digits are one inch digit plus a numerator and a
			// denominator, so "5'638" means 5 ft 6 3/8 in. Four digits use two inch digits, so
			// "5'1038" means 5 ft 10 3/8 in. Five or more digits throw.
			if (hadFeet)
			{
				string[] subs = out1.ToString().Split('\'');
				int cnt = 1;
				string test1 = "";
				string test2 = "";
				string eights = "";
				foreach (string sss in subs)
				{
					string ss = sss.Trim();
					if (ss.Length > 0 && ! ss.Contains("'"))
					{
						switch (cnt)
						{
							case 1: test1 = ss; break;
							case 2: test2 = ss; break;
							default: break;
						}
						cnt += 1;
					}
				}
				feet = Convert.ToDouble(test1);
				feet = feet * UnitConversions.CONVERT_FROM_METRIC_TO_FEET;
				
				int cnti = test2.Length;
				switch (cnti)
				{
					case 0:
						inches = 0.0;
						break;
					case 1:
						inches = Convert.ToDouble(test2);
						break;
					case 2:
						inches = Convert.ToDouble(test2);
						break;
					case 3:
						inches = Convert.ToDouble(test2.Substring(0, 1));
						eights = test2.Substring(1, 1);
						string ss = test2.Substring(2, 1);
						over = Convert.ToDouble(eights);
						eighths = Convert.ToDouble(ss);
						break;
					case 4:
						inches = Convert.ToDouble(test2.Substring(0, 2));
						eights = test2.Substring(2, 1);
						string sss = test2.Substring(3, 1);
						over = Convert.ToDouble(eights);
						eighths = Convert.ToDouble(sss);
						break;
					default:
						throw (new Exception(""));
				}
				// A zero denominator means no fraction, which avoids a divide by zero.
				if (eighths > 0)
					over = over/eighths;
				else
					over = 0.0;
				
				// Inches go through feet at 0.3048 m per foot. 6.375 in is 6.375 / 12 * 0.3048 =
				// 0.1619 m, which is added to the converted feet part.
				feet += (inches + over)/12.0 * 0.3048;
				retval = feet.ToString();
			}

			// Links notation is whole part, link character, fraction part. "12,34" with ',' as
			// link character becomes 12.34 in the display decimal style, and that is then scaled
			// by the links constant.
			if (hadLinks)
			{
				string[] subs = out1.ToString().Split(linkchar);
				int cnt = 1;
				string test1 = "";
				string test2 = "";
				foreach (string sss in subs)
				{
					string ss = sss.Trim();
					if (ss.Length > 0 && ! ss.Contains(linkStr))
					{
						switch (cnt)
						{
							case 1: test1 = ss; break;
							case 2: test2 = ss; break;
							default: break;
						}
						cnt += 1;
					}
				}
				feet = Convert.ToDouble(test1 + this.DecimalPointCharacter + test2);
				feet = feet * UnitConversions.CONVERT_FROM_METRIC_TO_LINKS;
				retval = feet.ToString();
			}
			return retval;
		}

		/// <summary>
		/// Rejects the separator that is not in use. With ',' as decimal point, any '.' throws.
		/// With '.' as decimal point, a ',' only throws for bearings, heights and plain numbers.
		/// Distances let ',' through because it can be the link character. Always returns true, so
		/// failure is signalled only by the exception.
		/// </summary>
		private bool ValidPoint(string data, string where)
		{
			if (! string.IsNullOrEmpty(data))
			{
				if (this.DecimalPointCharacter == ',')
				{
					if (data.Contains("."))
						throw (new Exception(PDN_Resources.GetString("mc.Error.InputErrorDecimalPoint") + " ."));
				}
				else if (this.DecimalPointCharacter == '.')
				{
					if (where == "bearing" || where == "height" || where == "number")
					{
						if (data.Contains(","))
							throw (new Exception(PDN_Resources.GetString("mc.Error.InputErrorDecimalPoint") + " ,"));
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Falls back through the configured temp folder, the system temp path, the startup folder
		/// and finally the root of C:. The name has one-second resolution, so two calls within the
		/// same second return the same path.
		/// </summary>
		public string GetNextTemporaryFile(string ext)
		{
			string tempFolder = this.GetGeneralSettings.TempDataFiles;
			if ( ! Directory.Exists(tempFolder))
				tempFolder = Path.GetTempPath();
			if (! Directory.Exists(tempFolder))
				tempFolder = Platform.StartupPath;
			if (!Directory.Exists(tempFolder))
				tempFolder = "C:" + System.IO.Path.DirectorySeparatorChar;

			bool addsep = tempFolder[tempFolder.Length-1] != Path.DirectorySeparatorChar;
			string date = 
				System.DateTime.Now.Year.ToString() +
				System.DateTime.Now.Month.ToString("00") +
				System.DateTime.Now.Day.ToString("00") +
				System.DateTime.Now.Hour.ToString("00") +
				System.DateTime.Now.Minute.ToString("00") +
				System.DateTime.Now.Second.ToString("00");
			if (addsep)
				return tempFolder + Path.DirectorySeparatorChar + "TEMP" + date + ext;
			return tempFolder + "TEMP" + date + ext;
		}

		/// <summary>
		/// Builds and returns the version build number for the report and the session start date at bottom of reports.
		/// </summary>
		/// <returns>ValroniaVersion</returns>
		public string GetBuildInformation(bool traceOnly, char key)
		{
			// With traceOnly set, ConsoleMng must already exist. StartConsole creates it.
			if (traceOnly && !ConsoleMng.TraceIsOn)
			{
				return "";
			}
			return string.Format("Build: {0}{1} - {2}", this.BuildNo, key, this.BuildDate);
		}

		/// <summary>
		/// Sets the build time version and the date compiled ready to be used in the build date information.
		/// </summary>
		/// <param name="build">Version build of release.</param>
		/// <param name="date">Compiled date of build.</param>
		/// <param name="startProfileName">Start profile/operator nickname if any</param>
		public void SetBuildInformation(string build, string date, string startProfileName)
		{
			BuildNo = build;
			BuildProfileName = startProfileName;
			
			// The build date is parsed as en-US text whatever the user's culture is. A failure
			// keeps the raw text with " ???" and the exception message, so the build line still
			// shows something.
			CultureInfo usCult = CultureInfo.CreateSpecificCulture("en-US");
			DateTimeStyles style = DateTimeStyles.None;
			
			try
			{
				DateTime d = DateTime.Parse(date, usCult, style);
				BuildDate = d.ToString("yyyy/MM/dd") + ":" + d.Hour.ToString("00");
			}
			catch (Exception e)
			{
				BuildDate = date + " ???" + e.Message;
			}
		}

		/// <summary>
		/// If on, throw exception from many places in the code after 100 find visits
		/// Does this way to avoid the likelihood of the Catch being hit innumerable times
		/// in the code which will cause the App to bomb.
		/// Flags for when transferring to a resume job
		/// Can instead return false and report error.
		/// </summary>
		public void SetErrorThrow(bool on)
		{
			System.Threading.Interlocked.Exchange(ref ErrorThrowCount, on ? 100 : -1);
		}

		public void ThrowException()
		{
			if (ErrorThrowCount > 0)
			{
				// The throw happens when the count reaches 1. The count is then reset to 500, so
				// the next test throw comes 499 calls later. Any value of 0 or below means no
				// throw.
				if (System.Threading.Interlocked.Decrement(ref ErrorThrowCount) == 1)
				{
					System.Threading.Interlocked.Exchange(ref ErrorThrowCount, 500);
					ConsoleMng.WriteLineAlways("Test Exception: TESTX100 - Start 1");
					ConsoleMng.WriteLineAlways("Test Exception: TESTX100 - Start 2");
					ConsoleMng.WriteLineAlways("Test Exception: TESTX100 - Start 3");
					ConsoleMng.WriteLineAlways("Test Exception: TESTX100 - Start 4");
					throw (new Exception("Test Exception: TESTX100"));
				}
			}
		}

		#region Arguments

		/// <summary>
		/// Switches are matched with or without a leading '/' and without regard to case. config,
		/// profile and trace take a value as "/key:value", or as key followed by any one separator
		/// character, for example "config=x". Any argument that matches nothing is taken as the
		/// file name, and a later one replaces an earlier one.
		/// </summary>
		public void SetStartupArguments(string[] args)
		{
			if (args != null && args.Length > 0)
			{
				foreach (string item in args)
				{
					if (string.Compare(item, "/skipRepairAttempt", StringComparison.InvariantCultureIgnoreCase) == 0)
						this.AddArgument("skiprepair", "true");

					else if (string.Compare(item, "skipRepairAttempt", StringComparison.InvariantCultureIgnoreCase) == 0)
						this.AddArgument("skiprepair", "true");

					else if (string.Compare(item, "/student", StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(item, "student", StringComparison.InvariantCultureIgnoreCase) == 0)
						this.AddArgument("student", "true");

					else if (string.Compare(item, "/xyz", StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(item, "xyz", StringComparison.InvariantCultureIgnoreCase) == 0)
						this.AddArgument("xyz", "true");
					else if (string.Compare(item, "/xzy", StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(item, "xzy", StringComparison.InvariantCultureIgnoreCase) == 0)
						this.AddArgument("xzy", "true");
					else if (string.Compare(item, "/yzx", StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(item, "yzx", StringComparison.InvariantCultureIgnoreCase) == 0)
						this.AddArgument("yzx", "true");
					else if (string.Compare(item, "/yxz", StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(item, "yxz", StringComparison.InvariantCultureIgnoreCase) == 0)
						this.AddArgument("yxz", "true");
					else if (string.Compare(item, "/zxy", StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(item, "zxy", StringComparison.InvariantCultureIgnoreCase) == 0)
						this.AddArgument("zxy", "true");
					else if (string.Compare(item, "/zyx", StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(item, "zyx", StringComparison.InvariantCultureIgnoreCase) == 0)
						this.AddArgument("zyx", "true");

					else if (!AddValidArgument(item, "config") && !AddValidArgument(item, "profile") && !AddValidArgument(item, "trace"))
						this.AddArgument("filename", item);
				}
			}
		}

		/// <summary>
		/// Used to set the filename of the job when loading a new or old job from the command line
		/// </summary>
		/// <param name="item"></param>
		public void SetFilename(string item)
		{
			AddArgument("filename", item);
		}

		/// <summary>
		/// Used to set the DAQOrder of the job when loading a new job from the command line
		/// </summary>
		/// <param name="item"></param>
		public void SetDAQOrder(string item)
		{
			DaqOrder[0] = item[0];
			DaqOrder[1] = item[1];
			DaqOrder[2] = item[2];
		}

		private bool AddValidArgument(string item, string key)
		{
			// "/config:" is 8 characters, so the value starts at key length + 2. A bare switch
			// with no value is still consumed but records nothing.
			if (item.StartsWith("/" + key + ":", StringComparison.InvariantCultureIgnoreCase))
			{ 
				if (item.Length > key.Length + 2)
					AddArgument(key, item.Substring(key.Length + 2));
				return true;
			}
			else if (item.StartsWith(key, StringComparison.InvariantCultureIgnoreCase))
			{
				if (item.Length > key.Length + 1)
					AddArgument(key, item.Substring(key.Length + 1));
				return true;
			}
			return false;
		}

		private void AddArgument(string key, string arg)
		{
			if (this.arguments.ContainsKey(key))
				this.arguments[key] = arg;
			else
				this.arguments.Add(key, arg);
		}

		public void DumpParameters()
		{
		}

		/// <summary>
		/// True if trace was switched on in code, or if the trace argument value starts with
		/// "true". Setting it also sets the console's trace flag when a console exists.
		/// </summary>
		public bool IsTrace
		{
			get
			{
				if (_traceFlag)
				{
					return true;
				}
				return this.arguments.ContainsKey("trace") && this.arguments["trace"].StartsWith("true", StringComparison.InvariantCultureIgnoreCase);
			}
			set
			{
				_traceFlag = value;
				if (ConsoleMng != null)
				{
					this.ConsoleMng.TraceIsOn = value;
				}
			}
		}
		private bool _traceFlag = false;

		public bool IsStudent
		{
			get { return this.arguments.ContainsKey("student"); }
		}

		public bool IsProfile
		{
			get { return this.arguments.ContainsKey("profile"); }
		}

		/// <summary>
		/// Used to set the Profile of the person taking the readings using Valronia
		/// </summary>
		public string GetProfile()
		{
			if (!this.arguments.ContainsKey("profile"))
				return "";
			return this.arguments["profile"];
		}

		public bool IsConfig
		{
			get { return this.arguments.ContainsKey("config"); }
		}

		/// <summary>
		/// Used to set the configuration of the job when loading a new job from the command line
		/// </summary>
		public string GetConfig()
		{
			if (this.arguments.ContainsKey("config"))
				return this.arguments["config"];
			return "";
		}

		public bool IsFileName
		{
			get { return this.arguments.ContainsKey("filename"); }
		}

		/// <summary>
		/// Used to set the filename of the new or old resume job when loading from the command line
		/// </summary>
		public string GetFileName()
		{
			if (!IsFileName) return "";
			return this.arguments["filename"];
		}

		#endregion

		/// <summary>
		/// Takes the row from .daq file and parses it into a bearing, a set of distances and text.
		/// </summary>
		/// <param name="tdata"></param>
		/// <param name="row"></param>
		/// <param name="text"></param>
		/// <param name="brg"></param>
		/// <param name="dst"></param>
		/// <returns></returns>
		public bool ParseDataRecord(DataTable tdata, DataRow row, string[] text, ref double brg, ref double dst)
		{
			double[] dsts = new double[16];
			bool[] nulls = new bool[16];

			bool retval = this.ParseDataRecord(tdata, row, text, ref brg, ref dsts, ref nulls);
			dst = dsts[0];
			return retval;
		}
		/// <summary>
		/// Columns are picked by name. BRG sets the bearing. Each DST fills the next slot of dsts,
		/// or sets nulls for a DB null. NUM and INT are parsed only to check them, and their values
		/// are discarded. Any other column fills text in order. Column 0 is skipped. A deleted row
		/// returns false, and so does a blank row. The first error is shown to the user, stops the loop
		/// and returns false.
		/// </summary>
		public bool ParseDataRecord(DataTable tdata, DataRow row, string[] text, ref double brg, ref double[] dsts, ref bool[] nulls)
		{
			bool retval = true;
			brg = 0;
			for (int i = 0; i < dsts.Length; i++)
			{
				dsts[i] = 0;
			}
			for (int i = 0; i < nulls.Length; i++)
			{
				nulls[i] = false;
			}

			int cnttext = 0;
			int maxtext = 0;
			int cntdata = 0;

			if (text != null)
			{
				maxtext = text.Length;
				// Array.Initialize does not clear a string array, so text keeps earlier values in
				// slots this row does not fill.
				text.Initialize();
			}

			if (row.RowState == DataRowState.Deleted)
			{
				retval = false;
			}
			// A row with no value in any column after the key is a blank entry line, not a record.
			else if (Array.FindIndex(row.ItemArray, 1, v => v != null && !Convert.IsDBNull(v)) < 0)
			{
				retval = false;
			}
			else
			{
				for (int j = 1; j < tdata.Columns.Count; j++)
				{
					try
					{
						string thisCol = tdata.Columns[j].ColumnName;
						bool isNull = (row.ItemArray.GetValue(j) == null || row.ItemArray.GetValue(j).GetType() == typeof(System.DBNull));
						if (thisCol.Contains("BRG"))
						{
							if (! isNull)
							{
								brg = this.BearingValue((string)row.ItemArray.GetValue(j));
							}
						}
						else if (thisCol.Contains("DST"))
						{
							if (isNull) 
							{
								// cntdata indexes the caller's arrays directly, so they must have
								// a slot for every DST column. The other overload allocates 16.
								nulls[cntdata] = true;
							}
							else
							{
								dsts[cntdata] = this.DistanceValue((string)row.ItemArray.GetValue(j));
							}
							cntdata++;
						}
						else if (thisCol.Contains("NUM"))
						{
							if (! isNull)
							{
								this.NumberValue((string)row.ItemArray.GetValue(j));
							}
						}
						else if (thisCol.Contains("INT"))
						{
							if (! isNull)
							{
								this.IntegerValue((string)row.ItemArray.GetValue(j));
							}
						}
						else
						{
							if (! isNull)
							{
								// Text beyond the capacity of the array is counted but not stored.
								if (cnttext < maxtext)
								{
									text[cnttext] = row.ItemArray.GetValue(j).ToString();
									if (! string.IsNullOrEmpty(text[cnttext]))
										text[cnttext] = text[cnttext].Trim();
								}
								cnttext++;
							}
						}
					}
					catch (Exception e)
					{
						Base.MessageBox.Show(e.Message);
						retval = false;
						break;
					}
				}
			}
			return retval;
		}

		/// <summary>
		/// Takes a string and evaluates if it is Yes/True/On - Y,T,1 return true.
		/// </summary>
		/// <param name="data">LocalStringManager.True or .Yes</param>
		/// <returns></returns>
		public static bool BooleanValue(string data)
		{
			return EditBooleanValue(data, true, false);
		}

		/// <summary>
		/// Takes a string and evaluates if it is Yes/True/On - Y,T,1 return true.
		/// </summary>
		/// <param name="data">LocalStringManager.True or .Yes</param>
		/// <returns></returns>
		public static bool BooleanValue(string data, bool throwerror)
		{
			return EditBooleanValue(data, throwerror, false);
		}

		/// <summary>
		/// Takes a string and evaluates if it is Yes/True/On - Y,T,1 return true.
		/// </summary>
		/// <param name="data">LocalStringManager.True or .Yes</param>
		/// <returns></returns>
		public static bool BooleanValue(string data, bool throwerror, bool defaultValue)
		{
			if (!string.IsNullOrEmpty(data) && data != "null")
			{
				return EditBooleanValue(data, throwerror, defaultValue);
			}
			else
			{
				return defaultValue;
			}
		}

		public static bool EditBooleanValue(string data)
		{
			return EditBooleanValue(data, true, false);
		}

		public static bool EditBooleanValue(string data, bool throwError)
		{
			return EditBooleanValue(data, throwError, false);
		}

		/// <summary>
		/// Only the first non-blank character counts, without regard to case. Y, T and 1 mean true.
		/// N, F and 0 mean false. Any other character throws when throwError is set, and otherwise
		/// the default is returned. "null" and empty give the default.
		/// </summary>
		public static bool EditBooleanValue(string data, bool throwError, bool defaultValue)
		{
			bool retval = defaultValue;

			if (!string.IsNullOrEmpty(data) && data != "null")
			{
				char c = data.Trim().ToUpper().Substring(0, 1)[0];
				if (c == 'Y' || c == '1' || c == 'T')
				{
					retval = true;
				}
				else if (c == 'N' || c == '0' || c == 'F')
				{
					retval = false;
				}
				else if (throwError)
				{
					throw (new Exception(PDN_Resources.GetString("mc.Error.InputErrorYesNo")));
				}
			}

			return retval;
		}

		/// <summary>
		/// Takes a char and evaluates if it is Yes/True/On - Y,T,1 return true.
		/// </summary>
		/// <param name="data">LocalStringManager.True or .Yes</param>
		/// <returns></returns>
		public static bool BooleanValue(char data)
		{
			bool retval = false;

			if (data == 'y' || data == 'Y' || data == '1' || data == 'T' || data == 't')
			{
				retval = true;
			}
			return retval;
		}

		/// <summary>
		/// Converts some data to either   Y   or   N   for writing in setting files.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static string BooleanText(bool data)
		{
			if (!data)
			{
				return "N";
			}
			return "Y";
		}
		#endregion
	}
}
