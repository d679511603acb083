/*
 * Holds the application's current settings in one object and converts between text the user types
 * and the values kept internally (distances in metres, bearings in decimal degrees), and back into
 * display text. The constructor creates the release settings first, running the 40-to-50
 * configuration migration only when the registry is in use, then the toolbar manager and the other
 * section objects, then calls ReOpen(true) and Reset. Later, ReOpen(false) reloads the sections,
 * and Final writes them back; the section style is serialised into the tool settings just before
 * those are saved. Numeric input passes through ValidPoint, the expression evaluator parsedist
 * (with readdist for feet-inch and link notation) and the unit converters, and every parse failure
 * ends in NumberError, which always throws. The class also keeps the point-number counters, view
 * and snap toggles keyed by command strings, zoom index tables, a lazily created message pump and
 * the parsed startup arguments.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using System.Xml.Serialization;
using System.Threading;
using System.Globalization;

using Base;
using Base.Images;
using Base.Drawing;

using CommonSettings.Converters;
using System.Runtime.InteropServices;

using JaltaRa;

namespace CommonSettings {
    /// <summary>
    /// One central object owns every settings section. Callers reach the sections through the
    /// Get... properties, or use the pass-through properties and the parse and format helpers, so
    /// unit and decimal-character rules apply in one place.
    /// </summary>
    [ComVisible(false)]
    public class CurrentSettings {

        /// <summary>
        /// MessageMng is created on demand by CreateMessagePump or by the first PostMessage or
        /// SendMessage, and is stopped and cleared by Final(true).
        /// </summary>
        public MessageManager MessageMng;
        /// <summary>
        /// ConsoleMng stays null until StartConsole runs. CheckConsoleDate tolerates null, but
        /// GetBuildInformation(true, ...) and ThrowException use it directly.
        /// </summary>
        public ConsoleManager ConsoleMng;
        /// <summary>
        /// The toolbar manager must exist before CreateSettingsObjects runs, because that method
        /// calls ToolBarMng.Open.
        /// </summary>
        public ToolBarManager ToolBarMng;

        /// <summary>
        /// The constant has the same value as the initial NEWPOINT field; NEWPOINT is an instance
        /// field and can be changed at run time, the constant cannot.
        /// </summary>
        public const UInt32 NEWPOINT_CONST = 999999999;

        public ushort MCD_RELEASE = 3;
        /// <summary>
        /// Starts at 1. ResetLowestPointNumber overwrites it with the general settings' next point
        /// number whenever that value is non-zero, and SetNextPointNumber(data) and
        /// SetFirstPointNumber(data) also set it.
        /// </summary>
        public UInt32 LowestPointNumber = 1;
        public UInt32 NEWPOINT = 999999999;
        /// <summary>
        /// Sentinel height meaning "no height". ValidHeight and HeightText compare against it with
        /// a 0.001 tolerance, HeightValue returns it for blank input, and UpdateChild replaces it
        /// with the tool settings' NullHeight.
        /// </summary>
        public float NULLHeightWorld = -10000;

        public const int LANDXML_STANDARD_DECIMALS = 4;

        /// <summary>
        /// Both default codes are read live from the tool settings, so they follow any later change
        /// there without being cached here.
        /// </summary>
        public string DefaultStringPointCode {
            get { return ts.DefaultPointCode; }
        }
        public string DefaultStationCode {
            get { return ts.DefaultStationCode; }
        }

        /// <summary>
        /// Section objects. rs is created in the constructor; the others are created in
        /// CreateSettingsObjects; acadColour is created lazily by GetACADColourSettings.
        /// </summary>
        private CurrentSettingsGeneral gs;
        private CurrentSettingsView vs;
        private CurrentSettingsColour ps;
        private CurrentSettingsPlot currentPlot;
        private CurrentSettingsTool ts;
        private CurrentSettingsRelease rs;
        private CurrentSettingsFieldData fds;
        private CurrentSettingsUnits us;
        private CurrentSettingsComms cms;
        private CurrentSettingsDataRecorder cdr;
        private CurrentSettingsACADColour acadColour;
        private CurrentSettingsTouch touchs;
        private CurrentSettingsPrinter prts;

        /// <summary>
        /// Both styles are created on first use by their getters. sectionStyle is also rebuilt from
        /// XML by ReOpen and written back as XML by Final.
        /// </summary>
        private TextStyle textStyle;
        private SectionStyle sectionStyle;

        /// <summary>
        /// Snapshot of the view settings taken by SaveViewSettings and consumed once by
        /// RestoreViewSettings.
        /// </summary>
        private CurrentSettingsView SaveVS;

        private ApplicationSettings appSettings;

        public LocalStringManager StringMng;

        public bool IsDgs = false;
        public bool IsDGSValronia = false;

        public bool PlotActive = false;
        public bool PauseAutoSave = false;

        public TransparentAttribute TransparentAttribute;

        private string BuildNo = "";
        private string BuildDate = "";
        private string BuildProfileName = "";

        /// <summary>
        /// UseRegistry and UseFileSystem are always opposites, both derived from FileNotRegistry.
        /// </summary>
        public bool UseRegistry {
            get { return !FileNotRegistry; }
        }

        public bool UseFileSystem {
            get { return FileNotRegistry; }
        }

        public bool IsLinux {
            get {
                // Unix, MacOSX and the raw platform value 128 all count as non-Windows here; every
                // other platform ID gives false.
                PlatformID p = System.Environment.OSVersion.Platform;
                // WIN32S	Win32s on Windows 3.1.
                // WIN32WINDOWS	Win32 on Windows 9x.
                // WIN32NT	Win32 on Windows NT or later.
                // WINCE	Windows CE.
                // XBOX	Xbox.
                // MACOSX	Macintosh OS.
                // UNIX	UNIX operating systems.
                if (p == PlatformID.Unix || p == PlatformID.MacOSX || (int)p == 128) {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Delay used when PostMessage or SendMessage has to create the message pump itself;
        /// CreateMessagePump(int) updates it.
        /// </summary>
        private int _delayInMilliSeconds = 10;
        /// <summary>
        /// Startup arguments keyed by lower-case names ("filename", "config", "profile", "trace",
        /// "student", axis-order keys). AddArgument keeps only the last value given for each key.
        /// </summary>
        private Dictionary<string, string> arguments = new Dictionary<string, string>();
        /// <summary>
        /// Captured once, when the object is created. BearingValue(string) parses with this culture
        /// even if the thread culture changes later.
        /// </summary>
        private CultureInfo currentCulture = CultureInfo.CurrentCulture;

        /// <summary>
        /// -1 disables test exceptions; SetErrorThrow(true) arms the counter at 100, and
        /// ThrowException counts it down.
        /// </summary>
        private int ErrorThrowCount = -1;

        private bool FileNotRegistry = true;
        public UInt16 DgsOpenId = 2000;

        public bool LicenceFound = true;

        /// <summary>
        /// Starts as '.', and SetDrawingUnits switches it to ',' for cultures that use a comma. Use
        /// the DecimalPointCharacter property to change it, so the shared formatter stays in step.
        /// </summary>
        private char _decimalPointCharacter = '.';
        /// <summary>
        /// Axis order, three characters long; SetDAQOrder overwrites it in place from the first
        /// three characters of a string.
        /// </summary>
        public char[] DaqOrder = new char[] { 'x', 'y', 'z' };

        public float ParkToolOpacity = 1.0f;
        public float DriveToolOpacity = 1.0f;

        public float TipTextHeightPaperUnits = 8f;

        private UInt32 nextPointNumber;
        public UInt32 NextPointNumber {
            get { return nextPointNumber; }
            set { nextPointNumber = value; }
        }

        public char DecimalPointCharacter {
            get {
                return _decimalPointCharacter;
            }
            // The setter also updates static state in Converters.Strings and rebuilds its format
            // strings, so the new character affects formatting everywhere that class is used, not
            // just this instance.
            set {
                _decimalPointCharacter = value;
                Converters.Strings.DecimalPointCharacter = _decimalPointCharacter;
                Converters.Strings.SetFormatStrings(_decimalPointCharacter);
            }
        }

		public CurrentSettings() {
            // The string manager is created first, before any section object exists.
            StringMng = new LocalStringManager(this);

            // Release settings are created ahead of the other sections so the migration check can
            // read ValroniaLicenceVersion. The 40-to-50 update runs only when the registry is in
            // use and the stored version is below 50, and the raised version is then saved with
            // Final.
            rs = new CurrentSettingsRelease(this);
            if (UseRegistry && rs.ValroniaLicenceVersion < 50) {
                UpdateRegistry(40, 50);
                rs.ValroniaLicenceVersion = 50;
                rs.Final();
            }
            // The in-memory version is set to 50 on every path, including the file-system path
            // where no migration ran.
            rs.ValroniaLicenceVersion = 50;

            ToolBarMng = new ToolBarManager(this);
            // Creates the remaining sections; this depends on ToolBarMng already existing.
            CreateSettingsObjects();

            // First-time ReOpen skips the per-section Load calls, then creates
            // TransparentAttribute and copies the runtime toggles from the tool settings.
            ReOpen(true);
			// Reset takes the next point number from the general settings and sets the view's
			// DGSZoom to 1000.
			Reset(GetViewSettings.DGSZoom);
		}

        public void StartConsole(string folderPath) {
            // Trace is switched on immediately, regardless of the IsTrace argument state.
            ConsoleMng = ConsoleManager.CreateConsoleManager(folderPath);
            // enable immediate trace
            ConsoleMng.TraceIsOn = true;
        }

        public void CheckConsoleDate(string folderPath) {
            if (ConsoleMng != null) {
                // Restarts the console and writes the welcome text when the stored day-of-year
                // differs from today's. Nothing happens if StartConsole has not been called.
                if (ConsoleMng.DayOfYear != DateTime.Now.DayOfYear) {
                    ConsoleMng.Start(folderPath);
                    ConsoleMng.WriteWelcomeMessage();
                }
            }
        }

        // called twice.  the first at the start of valronia (with firsttime=true), and 
        // then at the end of MainForm.CreateServices.
        public void ReOpen(bool firsttime) {
            // Reload every persisted section except the data recorder and AutoCAD colour sections,
            // which this method never reloads.
            if (!firsttime) {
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
            // Must come after the loads, because the lowest point number is taken from the freshly
            // loaded general settings.
            ResetLowestPointNumber();
            // Fills in the help and plugin paths if they are empty or hold the "null" marker.
            SetStandardPaths();
            if (firsttime) {
                // TransparentAttribute is created only once. A later ReOpen keeps the existing
                // object even if the loaded TransparentFactor has changed.
                TransparentAttribute = new TransparentAttribute(vs.TransparentFactor);
            }

            // The thread culture can only switch the decimal character to ','; SetDrawingUnits
            // never switches it back to '.'.
            SetDrawingUnits(Thread.CurrentThread.CurrentCulture);
            if (firsttime) {
                // The runtime toggles AllowNewPoint and AutoStore are seeded from the tool
                // settings only on the first open, so later reloads keep the user's current
                // choices.
                SetValuesAfterLoad();
            }
            // Rebuilds the section style from the XML that Final last stored in the tool settings;
            // without stored XML, a default style is used.
            if (!string.IsNullOrEmpty(ts.LastSectionSettings)) {
                sectionStyle = SectionStyle.GetSectionStyle(ts.LastSectionSettings);
            } else {
                sectionStyle = new SectionStyle();
            }
        }

        /// <summary>
        /// Runtime-only toggles exposed through the plain properties further down. Of these, only
        /// _AllowNewPoint and _AutoStore are seeded from settings, by SetValuesAfterLoad.
        /// </summary>
        private bool _AllowNewPoint;
        private bool _ShowFeet;
        private bool _ShowLinks;
        private bool _AutoStore;
        private bool _GridAlignCentre;
        private int _GridShiftX;
        private int _GridShiftY;
        private bool _traceFlag = false;

        public void SetValuesAfterLoad() {
            // Copies the tool-settings defaults into the runtime toggles; the tool settings are
            // not written back from these fields.
            _AllowNewPoint = ts.AllowNewPointsInEntitiesDefault;
            _AutoStore = ts.AutoStore;
        }

        private void CreateSettingsObjects() {
            // rs is not created here because the constructor already made it; acadColour is left
            // for lazy creation; cdr is created here but is never loaded or finalised in this
            // class.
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
            // Opening the toolbar manager last means every section it might read already exists.
            ToolBarMng.Open();
        }

        public void SetDrawingUnits(CultureInfo cult) {
            // The currency decimal separator, not the number one, decides the switch. A culture
            // whose currency separator contains ',' changes the character to ','; otherwise the
            // current character is left as it is.
            if (cult.NumberFormat.CurrencyDecimalSeparator.Contains(",")) {
                DecimalPointCharacter = ',';
            }
            // Refreshes NULLHeightWorld from the tool settings' NullHeight.
            UpdateChild("CommonSettings.CurrentSettingsTool");
        }

        // Called from Settings (the drawing settings dialog)
        // The cached values must be reset back to null, for the path strings to be re-evaluated.
        // The default paths must be used.
        public void ResetStandardPaths() {
            // Writing the literal "null" marker makes SetStandardPaths treat both paths as unset
            // and recompute them.
            GetGeneralSettings.HelpPath = "null";
            GetGeneralSettings.PluginPath = "null";
            SetStandardPaths();
        }

        // Called from platform.cs after importing a DGN file.
        public void SetStandardPaths() {
            // An empty help path, or one holding the "null" marker, becomes the startup folder,
            // and the general settings are saved at once.
            if (string.IsNullOrEmpty(GetGeneralSettings.HelpPath) || GetGeneralSettings.HelpPath == "null") {
                GetGeneralSettings.HelpPath = Base.Platform.StartupPath;
                GetGeneralSettings.Final();
            }
            if (string.IsNullOrEmpty(GetGeneralSettings.PluginPath) || GetGeneralSettings.PluginPath == "null") {
                // The plugin folder is a sibling of the startup folder. For example, a startup
                // path of /opt/app/bin gives /opt/app/plugins.
                string basepath = GetBasePath(Base.Platform.StartupPath);
                GetGeneralSettings.PluginPath = basepath + Path.DirectorySeparatorChar + "plugins";
                GetGeneralSettings.Final();
            }
        }

        private string GetBasePath(string path) {
            string newpath = path;
            // Paths that are null, two characters or shorter, or contain no separator are returned
            // unchanged. Otherwise everything from the last separator on is cut off: C:\App\bin
            // gives C:\App, and C:\App\bin\ gives C:\App\bin.
            if (!string.IsNullOrEmpty(path) && path.Length > 2 && path.IndexOf(Path.DirectorySeparatorChar) > -1) {
                // remove the last sub-directory 
                int pos = path.LastIndexOf(Path.DirectorySeparatorChar);
                if (pos > -1 && pos < path.Length) {
                    newpath = path.Substring(0, pos);
                }
            }
            return newpath;
        }

        public bool Final(bool dispose) {
            // With dispose true, the message pump and string manager are shut down before anything
            // is saved.
            if (dispose) {
                if (MessageMng != null) {
                    MessageMng.Stop();
                    MessageMng = null;
                }
                if (StringMng != null) {
                    StringMng.Dispose();
                }
            }

            // Guarantees there is a style to serialise. The XML must be stored in
            // ts.LastSectionSettings before ts.Final runs, or the saved tool settings would miss
            // the latest style.
            if (sectionStyle == null) {
                sectionStyle = new SectionStyle();
            }
            ts.LastSectionSettings = sectionStyle.GetXMLData();

            // Saves every loaded section. The toolbar manager is finalised only when disposing,
            // and the data recorder section is not finalised here.
            vs.Final(); ps.Final();
            currentPlot.Final(); ts.Final();
            gs.Final(); fds.Final();
            us.Final(); rs.Final();
            cms.Final(); touchs.Final();
            prts.Final();
            if (dispose) {
                ToolBarMng.Final();
            }

            // The AutoCAD colour section is saved only if something created it; it is released
            // only when disposing.
            if (acadColour != null) {
                acadColour.Final();
                if (dispose) {
                    acadColour = null;
                }
            }

            bool ret = true;

            if (dispose && TransparentAttribute != null) {
                TransparentAttribute.Dispose();
            }

            // Returns true in every path.
            return ret;
        }

        public void UpdateChild(string who) {
            // Only the tool settings name is recognised; any other name leaves everything
            // unchanged.
            if (who == "CommonSettings.CurrentSettingsTool") {
                NULLHeightWorld = (float)ts.NullHeight;
            }
        }

        ///     >                                <
        ///   >>                                  <<
        /// >>     If you change registry levels     <<
        ///   >>   please update this function.       <<
        ///     >                                <
        public void UpdateRegistry(int fromVer, int toVer) {
            // Only the 40-to-50 pair triggers an update; any other pair does nothing.
            if (fromVer == 40 && toVer == 50) {
                UpdateRegistry40To50();
            }
        }

        public void UpdateRegistry40To50() {
            // Reads two older configuration locations from the local-machine store. At this point
            // in the constructor the section fields are still unset, so newly constructed section
            // objects receive each configuration manager through Copy. A location is used only
            // when it reports at least one Extras entry.
            ConfigurationManager configManager = Base.Platform.GetConfigurationManager("valronia 3\\3.0", "LocalMachine");

            if (configManager.Extras.Count > 0) {
                CurrentSettingsComms comms = new CurrentSettingsComms(this);
                comms.Copy(configManager);
            }

            configManager = Base.Platform.GetConfigurationManager("valronia\\4.0", "LocalMachine");
            if (configManager.Extras.Count > 0) {
                // migrate general settings
                CurrentSettingsGeneral general = new CurrentSettingsGeneral(this);
                general.Copy(configManager);
                // migrate/merge field data settings
                CurrentSettingsFieldData fielddata = new CurrentSettingsFieldData(this);
                fielddata.Copy(configManager);
                // migrate/merge field colour settings
                CurrentSettingsColour colours = new CurrentSettingsColour(this);
                colours.Copy(configManager);
            }
        }

        public CurrentSettingsGeneral GetGeneralSettings {
            get { return gs; }
        }

        public CurrentSettingsFieldData GetFieldSettings {
            get { return fds; }
        }

        public CurrentSettingsColour GetColourSettings {
            get { return ps; }
        }

        public CurrentSettingsPlot GetPlotSettings {
            get { return currentPlot; }
        }

        public CurrentSettingsView GetViewSettings {
            get { return vs; }
        }

        public CurrentSettingsTouch GetTouchSettings {
            get { return touchs; }
        }

        public CurrentSettingsTool GetToolSettings {
            get { return ts; }
        }

        public CurrentSettingsUnits GetUnitSettings {
            get { return us; }
        }

        public CurrentSettingsACADColour GetACADColourSettings {
            get {
                // Created on first request. Final saves this section only if it was ever
                // requested.
                if (acadColour == null) {
                    acadColour = new CurrentSettingsACADColour(this);
                }
                return acadColour;
            }
        }

        public TextStyle GetTextStyle {
            get {
                if (textStyle == null) {
                    textStyle = new TextStyle();
                }
                return textStyle;
            }
        }

        public SectionStyle GetSectionStyle {
            get {
                if (sectionStyle == null) {
                    sectionStyle = new SectionStyle();
                }
                return sectionStyle;
            }
        }

        public CurrentSettingsRelease GetReleaseSettings {
            get { return rs; }
        }

        public CurrentSettingsComms GetCommsSettings {
            get { return cms; }
        }

        public CurrentSettingsDataRecorder GetDataRecorderSettings {
            get { return cdr; }
        }

        public CurrentSettingsPrinter GetPrinterSettings {
            get { return prts; }
        }

        public int TextScaleUp {
            // TextScale from the general settings; CheckTextScale replaces values below 10 with
            // 250.
            get { return gs.TextScale; }
        }

        public bool DrawGrid {
            get { return vs.DrawGrid; }
        }
        public bool DrawText {
            get { return vs.DrawText; }
        }
        public bool DrawImages {
            get { return vs.DrawImages; }
        }
        public bool LockImages {
            get { return vs.LockImages; }
        }
        public bool TipsAtTheCursor {
            get { return vs.TipsAtTheCursor; }
        }
        public int Handle {
            get { return vs.HandleSize; }
        }

        public bool DisplayPointNo {
            get { return vs.PointNo; }
        }
        public bool DisplayPointHeight {
            get { return vs.PointHeight; }
        }
        public bool DisplayPointCode {
            get { return vs.PointCode; }
        }

        public bool EastFirst {
            get { return us.CoordinateOrderEN; }
        }

        public bool DistanceMetric {
            // Metre and millimetre units count as metric; the paper-distance conversions use this
            // to choose between millimetres and inches.
            get { return(us.DistanceMetre || us.DistanceMillimetre); }
        }
        public bool DistanceMetre {
            get { return us.DistanceMetre; }
        }
        public bool DistanceMillimetre {
            get { return us.DistanceMillimetre; }
        }
        public bool DistanceFeet {
            get { return us.DistanceFeet; }
        }
        public bool DistanceInch {
            get { return us.DistanceInch; }
        }
        public bool DistanceImperial {
            get { return us.DistanceFeet || us.DistanceInch; }
        }
        public string DistanceUnitTextKey {
            get { 
                // Checked in order metre, millimetre, inch; anything else, survey feet included,
                // reports "Feet".
                if (us.DistanceMetre) {
                    return "Metres"; 
                } else if (us.DistanceMillimetre) {
                    return "Millimetres";
                } else if (us.DistanceInch) {
                    return "Inches";
                } else {
                    return "Feet"; 
                }
            }
        }
        public bool DistanceSurveyFeet {
            get { return us.DistanceSurveyFeet; }
        }

        public bool AngleUnitDMS {
            get { return us.AngleUnitDMS; }
        }
        public bool AngleUnitGONS {
            get { return us.AngleUnitGONS; }
        }
        public bool AngleUnitQuadrant {
            get { return us.AngleUnitQuadrant; }
        }
        public bool AngleUnitDecimal {
            get { return us.AngleUnitDecimal; }
        }
        /// <summary>
        /// The properties from here to ShiftDistance either wrap the runtime-only fields above or
        /// read and write the view settings directly. Changes to the view settings are persisted by
        /// Final; changes to the runtime fields are not persisted by this class.
        /// </summary>
        public bool AllowNewPoint {
            get { return _AllowNewPoint; }
            set { _AllowNewPoint = value; }
        }
        public bool ShowFeet {
            get { return _ShowFeet; }
            set { _ShowFeet = value; }
        }
        public bool ShowLinks {
            get { return _ShowLinks; }
            set { _ShowLinks = value; }
        }
        public bool AutoStore {
            get { return _AutoStore; }
            set { _AutoStore = value; }
        }
        public bool GridAlignCentre {
            get { return _GridAlignCentre; }
            set { _GridAlignCentre = value; }
        }
        public int GridShiftX {
            get { return _GridShiftX; }
            set { _GridShiftX = value; }
        }
        public int GridShiftY {
            get { return _GridShiftY; }
            set { _GridShiftY = value; }
        }
        public int GridSize {
            get { return vs.MajorGridStep; }
            set { vs.MajorGridStep = value; }
        }
        public bool SnapGrid {
            get { return vs.SnapGrid; }
            set { vs.SnapGrid = value; }
        }
        public bool SnapGridRange {
            get { return vs.SnapGridRange; }
            set { vs.SnapGridRange = value; }
        }
        public bool SnapOrtho {
            get { return vs.SnapOrtho; }
            set { vs.SnapOrtho = value; }
        }
        public bool SnapPerp {
            get { return vs.SnapPerp; }
            set { vs.SnapPerp = value; }
        }
        public bool SnapMid {
            get { return vs.SnapMid; }
            set { vs.SnapMid = value; }
        }
        public bool SnapLines {
            get { return vs.SnapLines; }
            set { vs.SnapLines = value; }
        }
        public bool SnapTangent {
            get { return vs.SnapTangent; }
            set { vs.SnapTangent = value; }
        }
        public int HandleWidth {
            get { return vs.HandleSize; }
            set { vs.HandleSize = value; }
        }
        public int SnapHandleWidth {
            get { return vs.PickBoxSize; }
            set { vs.PickBoxSize = value; }
        }
        public int ShiftDistance {
            get { return vs.ShiftSize; }
            set { vs.ShiftSize = value; }
        }
        public string HelpFile {
            get {
                // The getter has side effects. When the help file is missing it shows a message
                // box, clears HelpPath and calls SetStandardPaths, which resets the path to the
                // startup folder and saves it; the rebuilt path is returned even if that file is
                // also missing.
                string fileName = gs.HelpPath + Path.DirectorySeparatorChar + gs.HelpFileMC;
                if (!File.Exists(fileName)) {
                    MessageBox.Show(ResourcesBase.PDN_Resources.GetString("Error.Help.Missing") + " " + fileName);
                    gs.HelpPath = "";
                    SetStandardPaths();
                }
                return gs.HelpPath + Path.DirectorySeparatorChar + gs.HelpFileMC;
            }
        }
        public Rectangle GetHandleRectangle(JaltaRa.PointI point) {
            // Integer division centres the square: HandleWidth 7 at (100, 50) gives a 7-by-7
            // rectangle at (97, 47).
            return new Rectangle(point.X - HandleWidth / 2, point.Y - HandleWidth / 2, HandleWidth, HandleWidth);
        }

        public void SetViewSetting(string what, bool switchOn) {
            // Turns the toggle into a setter: SetViewSetting(what) only flips values, so it is
            // called only when the current state differs from the one requested. Keys that
            // GetViewSetting does not know read as false.
            bool currentValue = GetViewDisplaySetting(what);
            if (currentValue == switchOn) {
                return; // no change.
            }
            SetViewSetting(what);
        }

        public void SetViewSetting(string what) {
            // Each case flips one stored flag. Unknown keys change nothing.
            switch (what) {
                case "View.Numbers":
                    vs.PointNo = !vs.PointNo; break;
                case "View.Codes":
                    vs.PointCode = !vs.PointCode; break;
                case "View.Heights":
                    vs.PointHeight = !vs.PointHeight; break;
                case "View.Symbols":
                    vs.PointSymbol = !vs.PointSymbol; break;
                case "View.LineStyles":
                    vs.LineStyle = !vs.LineStyle; break;
                case "View.LineThickness":
                    vs.LineThickness = !vs.LineThickness; break;
                case "View.Grid":
                    vs.DrawGrid = !vs.DrawGrid; break;
                case "View.Text":
                    vs.DrawText = !vs.DrawText; break;
                case "View.Images":
                    vs.DrawImages = !vs.DrawImages; break;
                case "View.ImagesLock":
                    vs.LockImages = !vs.LockImages; break;
                case "View.Contours":
                    vs.DrawContours = !vs.DrawContours; break;
                case "View.Triangles":
                    vs.DrawTriangles = !vs.DrawTriangles; break;

                case "Snap.Grid":
                    // Grid snap and grid-range snap exclude each other: switching one on turns the
                    // other off. For example, with range snap on, toggling Snap.Grid leaves
                    // SnapGrid true and SnapGridRange false.
                    vs.SnapGrid = !vs.SnapGrid;
                    if (vs.SnapGrid && vs.SnapGridRange) {
                        vs.SnapGridRange = false;
                    }
                    break;
                case "Snap.GridRange":
                    vs.SnapGridRange = !vs.SnapGridRange;
                    if (vs.SnapGrid && vs.SnapGridRange) {
                        vs.SnapGrid = false;
                    }
                    break;
                case "Snap.Ortho":
                    vs.SnapOrtho = !vs.SnapOrtho; break;
                case "Snap.Mid":
                    vs.SnapMid = !vs.SnapMid; break;
                case "Menu.900.928":
                case "Snap.Lines":
                    // "Snap.Lines" flips only SnapLines. "Menu.900.928" also copies the new
                    // SnapLines value into SnapTangent and SnapPerp, so the three end up equal.
                    vs.SnapLines = !vs.SnapLines;
                    if (what == "Menu.900.928") {
                        vs.SnapTangent = vs.SnapLines;
                        vs.SnapPerp = vs.SnapLines;
                    }
                    break;
                case "Snap.Tangent":
                    vs.SnapTangent = !vs.SnapTangent; break;
                case "Snap.Perp":
                    vs.SnapPerp = !vs.SnapPerp; break;
                case "Snap.Point":
                    // Flips AllowNewPoint. GetViewSetting reports this key as !AllowNewPoint, so
                    // "on" means new points are not allowed.
                    AllowNewPoint = !AllowNewPoint; break;
                case "Menu.900.925":
                    // Flips SnapPointDGS and forces SnapMid to the same value.
                    vs.SnapPointDGS = !vs.SnapPointDGS;
                    vs.SnapMid = vs.SnapPointDGS; break;
            }
        }

        public bool IsViewSetting(string what) {
            // Recognises the View and Snap keys plus Edit.PointAttributes. The Menu.900 keys and
            // the Draw.Grid alias that GetViewSetting accepts return false here.
            switch (what) {
                case "View.Numbers":
                    return true;
                case "View.Codes":
                    return true;
                case "View.Heights":
                    return true;
                case "View.Symbols":
                    return true;
                case "View.LineStyles":
                    return true;
                case "View.LineThickness":
                    return true;
                case "View.Grid":
                    return true;
                case "View.Text":
                    return true;
                case "View.Images":
                    return true;
                case "View.ImagesLock":
                    return true;
                case "View.Contours":
                    return true;
                case "View.Triangles":
                    return true;

                case "Snap.Grid":
                    return true;
                case "Snap.GridRange":
                    return true;
                case "Snap.Ortho":
                    return true;
                case "Snap.Mid":
                    return true;
                case "Snap.Lines":
                    return true;
                case "Snap.Tangent":
                    return true;
                case "Snap.Perp":
                    return true;
                case "Snap.Point":
                    return true;
                case "Edit.PointAttributes":
                    return true;
            }
            return false;
        }

        public bool GetViewDisplaySetting(string what) {
            switch (what) {
                // The snap keys are answered directly with the same values GetViewSetting would
                // give; every other key, including Snap.Point and the Menu.900 keys, is delegated
                // to it.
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
            }
            return GetViewSetting(what);
        }

        public string GetViewSettingToastText(string what) {
            // Only the two combined menu keys have toast text; every other key returns an empty
            // string.
            switch (what) {
                case "Menu.900.925":
                    return "Point & Midpoint";
                case "Menu.900.928":
                    return "Lines & Perp Offset";
            }
            return "";
        }

        public bool GetViewSetting(string what) {
            switch (what) {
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
                // Draw.Grid is an alias of View.Grid. Unknown keys fall through to false.
                case "Draw.Grid":
                    return vs.DrawGrid;
                case "Edit.PointAttributes":
                    return ts.EnterPointAttributes;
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
                case "Snap.Point":
                    return !AllowNewPoint;
                case "Menu.900.925":
                    return vs.SnapPointDGS;
                case "Menu.900.928":
                    return vs.SnapLines;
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
            }
            return false;
        }

        public void CheckTextScale() {
            // Any text scale below 10, including zero and negative values, is replaced with 250.
            if (GetGeneralSettings.TextScale < 10) {
                GetGeneralSettings.TextScale = 250;
            }
        }

        public void SaveViewSettings() {
            // Makes a deep copy by serialising the view settings to XML and reading them back.
            // Only members XmlSerializer handles are copied, and the live object is not linked to
            // the snapshot.
            XmlSerializer xml = new XmlSerializer(typeof(CurrentSettingsView));
            using (StringWriter w = new StringWriter()) {
                xml.Serialize(w, GetViewSettings);
                using (StringReader r = new StringReader(w.ToString())) {
                    SaveVS = (CurrentSettingsView)xml.Deserialize(r);
                }
            }
        }
        public void RestoreViewSettings() {
            // One-shot restore: the snapshot is loaded back and then dropped, so a second call
            // does nothing until SaveViewSettings runs again.
            if (SaveVS != null) {
                GetViewSettings.Load(SaveVS);
            }
            SaveVS = null;
        }

        public void Reset(int lastDGSZoom) {
            // Declare and define the start sequence of New Points.
            // Passed by and updated by the module nextpt.cs
            NextPointNumber = gs.NextPointNumber;
            // DGSZoom is always set to 1000 here.
            GetViewSettings.DGSZoom = 1000;
            ResetLowestPointNumber();
        }

        public void SetNextPointNumber(UInt32 data) {
            // Zero is rejected; any other value becomes both the current and the lowest point
            // number.
            if (data == 0) { throw new Exception("Next Point can't be Zero."); }
            LowestPointNumber = NextPointNumber = data;
        }

        public UInt32 SetNextPointNumber() {
            // Returns the current number and then advances the counter: with NextPointNumber 5,
            // the call returns 5 and leaves 6.
            return NextPointNumber++;
        }

        public void ResetLowestPointNumber() {
            // test only.. because if it is zero it means that the settings have not been initialised
            if (gs.NextPointNumber != 0) {
                LowestPointNumber = gs.NextPointNumber;
            }
        }
        public UInt32 SetFirstPointNumber() {
            // Rewinds the counter to the lowest number and returns it.
            return NextPointNumber = LowestPointNumber;
        }
        public UInt32 SetFirstPointNumber(UInt32 data) {
            // Same zero check as SetNextPointNumber(data), but the assigned value is also
            // returned.
            if (data == 0) { throw new Exception("Next Point can't be Zero."); }
            return LowestPointNumber = NextPointNumber = data;
        }

        public int DecimalPointPosition(string input) {
            // Returns the index of the first decimal character, or -1 for null, empty or no match.
            // With ',' as the character, "12,5" gives 2.
            if (!string.IsNullOrEmpty(input))  {
                int i = 0;
                foreach (char ch in input) {
                    if (ch == DecimalPointCharacter) {
                        return i;
                    }
                    i++;
                }
            }
            return -1;
        }

        public bool IsTextPoint(string code) {
            if (!string.IsNullOrEmpty(code)) {
                // Case-insensitive ordinal match against the general settings' text point code;
                // null or empty codes are never text points.
                return String.Compare(code, GetGeneralSettings.TextPointCode, StringComparison.OrdinalIgnoreCase) == 0;
            }
            return false;
        }

        public double ValidHeight(double validHgt) {
            // Values within 0.001 of the sentinel are snapped to the exact sentinel: -10000.0005
            // returns -10000, while -9999 is returned unchanged.
            if (Math.Abs(validHgt - NULLHeightWorld) > 0.001) {
                return validHgt;
            }
            return NULLHeightWorld;
        }
        public double ValidHeight(double validHgt, double badHgt) {
            // Like ValidHeight(double), but a near-sentinel value is replaced by the caller's
            // substitute instead of the sentinel.
            if (Math.Abs(validHgt - NULLHeightWorld) > 0.001) {
                return validHgt;
            } else {
                return badHgt;
            }
        }
        // If this is changed then remember to change the same method in LocalStringManager.cs

        public bool IsValidHeight(double hgt) {
            // Uses SurveyMaths.isequal rather than the 0.001 tolerance used by ValidHeight and
            // HeightText.
            if (SurveyMaths.isequal((double)NULLHeightWorld, hgt)) {
                return false;
            }
            return true;
        }

        // normal text offset from the point
        public double GetStringTextShift() {
            // The offset scales with the general text scale: TextScale 250 gives 3.5 / 1000 × 250
            // = 0.875.
            return ((3.5 / 1000.0) * TextScaleUp);
        }

        // from xml app settings (for dgs)
        public string GetValue(string key) {
            // Without loaded application settings, every lookup yields an empty string.
            if (appSettings == null) {
                return "";
            }
            string data = appSettings.GetValue(key);

            // Returned the unchanged string if no translation found.
            if (string.IsNullOrEmpty(data)) {
                // A missing or empty entry is stored with the key as its value, so later lookups
                // return the key itself: "Title" returns "Title" and is saved that way.
                data = key;
                appSettings.SetValue(key, data);
            }

            return data;
        }
        public void SetValue(string key, string data) {
            if (appSettings == null) {
                return;
            }
            appSettings.SetValue(key, data);
        }

        // Get distance from a string, currently metres.
        public double DistanceValue(string data) {
            // The one-argument form always makes expression errors throw.
            return DistanceValue(data, true);
        }

        public double DistanceValue(string data, bool forceErrors) {
            // Null or empty input returns 0 without error. Otherwise the text is checked by
            // ValidPoint, evaluated by parsedist, converted from the user unit to metres, and only
            // then screened by NumberInputValid, and only for input longer than one character.
            // Every exception is passed to NumberError, which always throws, so bad input never
            // returns quietly.
            double returnval = 0d;
            string temp = "";
            if (!string.IsNullOrEmpty(data)) {
                temp = data.Trim();
                try {
                    if (ValidPoint(temp, "distance")) {
                        string test = temp;
                        temp = parsedist(temp, forceErrors);
                        //this value is always in meters
                        returnval = ConvertDistanceFromUser(Convert.ToDouble(temp));

                        if (test.Length > 1) {
                            if (!NumberInputValid(test, "distance")) {
                                throw new Exception("Bad Characters");
                            }
                        }
                    }
                } catch (Exception e) {
                    NumberError(data, ResourcesBase.PDN_Resources.GetString("mc.Error.InputErrorDistance") + " " + e.Message);
                }
            }

            return returnval;
        }

        // this value is always in mm
        public double PaperDistanceValue(string data) {
            // Result is in millimetres. With non-metric units the typed value is taken as inches:
            // "2" gives 50.8. ValidPoint and NumberInputValid are not applied, and parsedist runs
            // without forced errors.
            double returnval = 0d;
            string temp = "";
            if (!string.IsNullOrEmpty(data)) {
                temp = data.Trim();
                try {
                    temp = parsedist(temp);
                    returnval = Convert.ToDouble(temp);
                    if (!DistanceMetric) {
                        returnval = returnval * 25.4;
                    }
                } catch {
                    NumberError(data, ResourcesBase.PDN_Resources.GetString("mc.Error.InputErrorPaperDistance"));
                }
            }
            return returnval;
        }

        // if necessary, convert from metres (valronia's native unit) to user's unit
        public double ConvertDistanceToUser(double dbl) {
            // Both directions delegate to UnitConversions using the unit currently chosen in the
            // unit settings.
            return JaltaRa.UnitConversions.ConvertDistanceToUser(dbl, us.GetUnit());
        }

        // if necessary, convert from user's unit distance to metres (valronia's native unit)
        public double ConvertDistanceFromUser(double dbl) {
            return JaltaRa.UnitConversions.ConvertDistanceFromUser(dbl, us.GetUnit());
        }

        public double ConvertDistanceFromUser(double dbl, string unitType) {
            // Passes the explicit unit name and the current user unit together to UnitConversions.
            return JaltaRa.UnitConversions.ConvertDistanceFromUser(dbl, unitType, us.GetUnit());
        }

        // Convert the distance, from a DXF format file, to the users unit.
        // added to correct a problem with Autocad files being imported, when 
        // they were saved in imperial a the distances were not being converted correctly during import.
        public double ConvertDXFDistance(double dbl, bool metric) {
            // Imperial DXF values become millimetres (× 25.4) when the user unit is inch or
            // millimetre. Otherwise they are scaled by 12 × 25.4 / CONVERT_FROM_MILLIMETER. Metric
            // input is returned unchanged.
            if (!metric) {
                if (us.GetUnit() == UnitConversions.unit.inch || us.GetUnit() == UnitConversions.unit.millimetre) {
                    return dbl * 25.4; // to millimeters
                } else {
                    return dbl * 12.0 * 25.4 / UnitConversions.CONVERT_FROM_MILLIMETER;
                }
            }
            return dbl;
        }

        // DXF File paper (worldfile) distance is always in mm
        public double ConvertDXFPaperDistance(double dbl, bool metric) {
            // Imperial paper distances are scaled by 25.4; metric ones pass through.
            if (!metric) {
                return dbl * 25.4;  // to millimeters
            }
            return dbl;
        }

        // if necessary, convert from mm to inches
        public double ConvertPaperDistance(double dbl) {
            // Reverses the inch scaling in PaperDistanceValue: 25.4 mm shows as 1 when units are
            // not metric.
            if (!DistanceMetric) {
                return dbl / 25.4;
            }
            return dbl;
        }

        // Display chainage. ( This is held as int type in DXF files and dat files)
        // Depending on resolution - could be an error of up to 1mm. 
        // The input data is in millimetres always.
        public string DistanceText(int data) {
            // Example: 1234 mm becomes 1.234 m, then is converted to the user unit and formatted
            // with DecimalsDistances, keeping trailing zeros.
            return NumberText(ConvertDistanceToUser((double)data / 1000), us.DecimalsDistances, 0);
        }

        // Display distance.
        public string DistanceText(float data) {
            return DistanceText((double)data);
        }
        // Display distance.
        public string DistanceText(double data) {
            return NumberText(ConvertDistanceToUser(data), us.DecimalsDistances, 0);
        }
        // Display distance, in links
        public string DistanceTextLinks(double data) {
            // Both link and feet-inch text come straight from UnitConversions and ignore the
            // user's unit and decimal settings.
            return JaltaRa.UnitConversions.MetresToLinks(data);
        }
        // Display distance, in ft/inch/sixteenths
        public string DistanceTextFeetInchesEights(double data) {
            return JaltaRa.UnitConversions.MetresToFeetInches(data);
        }
        // Display distance without trailing zeros
        public string DistanceTextTrimmed(double data) {
            return Numbers.RemoveTrailingZeros(DistanceText(data));
        }

        // Display distance (input of data in meters)
        public string DistanceTextSpecial_US(double data ,bool metric) {
            // The value is formatted as given, without conversion to the user unit, to 7 decimals
            // in US style.
            return NumberText_US(data, 7);
        }

        // Display distance with particular decimals..
        public string DistanceText(double data, int decimals) {
            return DistanceText(data, decimals, 0);
        }
        public string DistanceText(double data, int decimals, int trailingZeros) {
            // Only 0 to 9 decimals are honoured; any other count, -1 or 12 for instance, falls
            // back to the user's DecimalsDistances.
            if (decimals > -1 && decimals < 10) {
                return NumberText(ConvertDistanceToUser(data), decimals, trailingZeros);
            } else {
                return NumberText(ConvertDistanceToUser(data), us.DecimalsDistances, trailingZeros);
            }
        }
        // Display chainage.
        public string DistanceChainageText(double data) {
			return NumberText(ConvertDistanceToUser(data), us.DecimalsChainage, 0);
		}
        // Display chainage. ( This is held as int type in DXF files and dat files)
        // Depending on resolution - could be an error of up to 1mm. 
        // The input data is in millimetres, always.
        public string DistanceChainageText(int data) {
            return NumberText(ConvertDistanceToUser((double)data / 1000.0), us.DecimalsChainage, 0);
        }

        // Display distance big with 4 decimals (used for the details - LANDXML coords).
        public string DistanceTextLong(double data) {
            // Always 4 decimals, after unit conversion.
            return NumberText(ConvertDistanceToUser(data), 4, 0);
        }

        // Get distance as string.
        public string DistanceText(double data, Boolean absolute) {
            return DistanceText(data, absolute, 0);
        }
        // Get distance as string.
        public string DistanceText(double data, Boolean absolute, int trailingZeros) {
            // The absolute form drops the sign after conversion; otherwise negative distances keep
            // their sign.
            if (absolute) {
                return NumberText(Math.Abs(ConvertDistanceToUser(data)), us.DecimalsDistances, trailingZeros);
            } else { // -ve number ok direction (called by LANDTOOL , ANGLE, COORD, LANDCOG)
                return NumberText(ConvertDistanceToUser(data), us.DecimalsDistances, trailingZeros);
            }
        }

        public string AreaText(double data) {
            return AreaText(data, us.DecimalsArea);
        }
        public string AreaText(double data, int decimals) {
            // For feet and survey feet the linear conversion is applied twice, scaling an area by
            // the square of the length factor. All other units, millimetres and inches included,
            // format the stored value unconverted.
            if (DistanceSurveyFeet || DistanceFeet) {
                data = ConvertDistanceToUser(data);
                return NumberText(ConvertDistanceToUser(data), decimals, 0);
            }
            return NumberText(data, decimals, 0);
        }

        // Display paper distance.
        public string PaperDistanceText(double data) {
            // Metric paper distances show 2 decimals in millimetres; imperial ones show 3 decimals
            // in inches.
            return NumberText(ConvertPaperDistance(data), DistanceMetric ? 2 : 3, 0);
        }

        // If this is changed then remember to change the same method below-
        public string CoordinateText(double data) {
            // Coordinates use DecimalsCoordinates after conversion to the user unit.
            return NumberText(ConvertDistanceToUser(data), us.DecimalsCoordinates, 0);
        }
        // Display FIXED coordinates equals decimals.
        public string CoordinateText(double data, int decimals) {
            return NumberText(ConvertDistanceToUser(data), decimals, 0);
        }
        // Display abs coordinates equals decimals.
        public string CoordinateText(double data, bool absolute) {
            if (absolute) {
                // user is allowed to choose a different number of decimals for absolute coordinates (deepends on survey scale)
                return NumberText(Math.Abs(ConvertDistanceToUser(data)), us.DecimalsCoordinates, 0);
            } else {
                return NumberText(ConvertDistanceToUser(data), us.DecimalsCoordinates, 0);
            }
        }
        // get coord as string trimmed (If this is changed then remember to change the same method above-)
        public string CoordinateTextTrimmed(double data, bool absolute) {
            // Keeps at most 4 digits before the decimal character. For example, with 3 coordinate
            // decimals, 123456.789 becomes "...3456.789".
            int digits = 4;
            if (absolute) {
                // user is allowed to choose a different number of decimals for absolute coordinates (deepends on survey scale)
                return NumberTextTrimmed( NumberText(Math.Abs(ConvertDistanceToUser(data)), us.DecimalsCoordinates, 0) , digits);
            } else {
                return NumberTextTrimmed( NumberText(ConvertDistanceToUser(data), us.DecimalsCoordinates, 0) , digits );
            }
        }

        // For display onyl the digits are limited
        public string NumberTextTrimmed(string text, int digits){
            // Both '.' and ',' count as the decimal position, whatever DecimalPointCharacter is.
            // Text without either leaves decimalPos at 0 and is returned whole, so "123456" is not
            // shortened.
            int decimalPos = 0;
            int pos = 0;
            foreach (char _tmp in text) {
                char ch = _tmp;
                if (ch == '.' || ch == ',') {
                    decimalPos = pos;
                    break;
                }
                pos++;
            }
            if (decimalPos > digits) {
                // Cuts the leading digits so exactly the given number remain before the decimal
                // character.
                return "..." + text.Substring(decimalPos - digits);
            }
            return text.Substring(0);
        }

        // "If this is changed then remember to change the same method above-
        public string CoordinateFixedText(double data) {
            // Fixed 3 decimals after unit conversion, independent of the user's coordinate
            // decimals.
            return NumberText(ConvertDistanceToUser(data), 3, 0);
        }

        // used when importing LAndXML, not used anywhere else
        public double ConvertAngularFromUser(double dbl, string unitType) {
            // Result is decimal degrees: radians via radtodeg, grads × 0.9 (100 grads gives 90),
            // plain degrees unchanged, packed DMS via decdg. Any other unit name throws.
            if (unitType == "radians") {
                return SurveyMaths.radtodeg(dbl); // radianstodegrees
            } else if (unitType == "grads") {
                return dbl * (9d / 10d); 	// grad-to-deg-conversionfactor
            } else if (unitType == "decimaldegrees") {
                return dbl;
            } else if (unitType == "decimalddmmss") {
                return SurveyMaths.decdg(dbl);
            }
            throw new Exception("Unknown LandXML BearingFrom Unit:" + unitType);
        }

        // Get bearing from a string.
        public double BearingValue(string data) {
            // Uses the culture captured when this object was constructed.
            return BearingValue(data, currentCulture);
        }

        // Get bearing from a string.
        public double BearingValueUS(string data) {
            // Calls ParseBearingValue directly with en-US, so ValidPoint, expression evaluation
            // and the NumberError wrapping are skipped; parse exceptions reach the caller as they
            // are.
            return ParseBearingValue(data, new CultureInfo("en-US"));
        }

        // Get bearing from a string.
        public double BearingValue(string data, CultureInfo cult) {
            double returnval;
            try {
                // DMS and quadrant text is parsed as typed. Other angle units are first evaluated
                // by parsedist, so arithmetic such as "90+45" is allowed there. Any failure goes
                // to NumberError, which always throws.
                if (ValidPoint(data, "bearing")) {
                    if (AngleUnitDMS || AngleUnitQuadrant) {
                        returnval = ParseBearingValue(data, cult);
                    } else {
                        string temp = parsedist(data, true);
                        returnval = ParseBearingValue(temp, cult);
                    }
                } else {
                    returnval = 0;
                }
            } catch (Exception e) {
                NumberError(data, ResourcesBase.PDN_Resources.GetString("mc.Error.InputErrorBearing") + ". " + e.Message);
                return 0.0; // Error
            }
            return returnval;
        }
        private double ParseBearingValue(string data, CultureInfo cult) {
            double returnval = 0d;
            // DMS and quadrant text is trimmed, upper-cased and split; empty text gives 0. Gons
            // are scaled by 0.9, so 100 gives 90. Decimal degrees are parsed unchanged.
            if (AngleUnitDMS || AngleUnitQuadrant) {
                if (!string.IsNullOrEmpty(data)) {
                    returnval = SplitQuadrantBearing(data.Trim().ToUpper(), cult);
                }
            } else if (AngleUnitGONS) {
                returnval = Convert.ToDouble(data, cult);
                returnval *= 0.9;
            } else {
                returnval = Convert.ToDouble(data, cult);
            }
            return returnval;
        }

        // split bearing data into:          - bearings.
        // two of these have been mixed (North and East, Up and Left.)
        // most people find this the easiest to use,
        // so here on input the two get mixed then
        // on output 6 individual items are prepared,
        // so that the database is as portable, and readable as possible..
        // takes the GOON....GOOW bearing format and return the raw decimal degree equivalent
        private double SplitQuadrantBearing(string data, CultureInfo cult) {
            // Text containing N, S, E or W must follow the pattern direction, angle, direction;
            // anything else is parsed as a plain angle.
            double returnval;
            if (data.Contains("N") || data.Contains("S") || data.Contains("E") || data.Contains("W")) {
                bool minus = false;
                double bearing = 0d;
                System.Collections.ArrayList words = new System.Collections.ArrayList();
                StringBuilder s = new StringBuilder();
                int length = data.Length;
                bool foundDegrees = false;
                int error = 0;
                // '-' only sets a sign flag. N or S must come first and only once (error 1);
                // characters before it are error 2. E or W closes the angle text. Everything else,
                // spaces included, goes into the angle buffer.
                for (int i = 0; i < length; i++) {
                    if (data[i] == '-') {
                        minus = true;
                    } else if (data[i] == 'N' || data[i] == 'S') {
                        if (foundDegrees) {
                            error = 1;
                        } else {
                            words.Add(data[i].ToString());
                            foundDegrees = true;
                        }
                    } else if (data[i] == 'E' || data[i] == 'W') {
                        words.Add(s.ToString());
                        words.Add(data[i].ToString());
                    } else {
                        if (!foundDegrees) {
                            error = 2;
                        }
                        s.Append(data[i]);
                    }
                }

                // Exactly three parts are required. A missing or repeated E/W throws the same
                // "$$MORE$$" message that NumberError uses for a lone sign or separator.
                if (error > 0 || words.Count != 3) {
                    if (error == 1) {
                        throw new Exception(ResourcesBase.PDN_Resources.GetString("mc.Error.Quadrant.10"));
                    } else if (error == 2) {
                        throw new Exception(ResourcesBase.PDN_Resources.GetString("mc.Error.Quadrant.20"));
                    } else {
                        throw new Exception("$$MORE$$");
                    }
                }
                string dir1 = (string)words[0];
                string degs = (string)words[1];
                string dir2 = (string)words[2];


                // The angle goes through decdg and must not exceed 90 within its quadrant.
                bearing = SurveyMaths.decdg(Convert.ToDouble(degs, cult));
                if (bearing > 90) {
                    throw new Exception(ResourcesBase.PDN_Resources.GetString("mc.Error.Quadrant.40"));
                }
                double correctedBearing = 0;
                // With b the converted angle: N..E gives b, N..W gives 360 − b, S..E gives 180 −
                // b, S..W gives 180 + b. Any other pair of letters throws.
                if (dir1 == "N") {
                    if (dir2 == "W") {
                        correctedBearing = 360 - bearing;
                    } else if (dir2 == "E") {
                        correctedBearing = bearing;
                    } else {
                        throw new Exception(ResourcesBase.PDN_Resources.GetString("mc.Error.Quadrant.30"));
                    }
                } else if (dir1 == "S") {
                    if (dir2 == "W") {
                        correctedBearing = 180 + bearing;
                    } else if (dir2 == "E") {
                        correctedBearing = 180 - bearing;
                    } else {
                        throw new Exception(ResourcesBase.PDN_Resources.GetString("mc.Error.Quadrant.30"));
                    }
                } else {
                    throw new Exception(ResourcesBase.PDN_Resources.GetString("mc.Error.Quadrant.30"));
                }
                bearing = correctedBearing;
                
                // The sign is applied after the quadrant correction, so "-N10E" gives the negative
                // of the N10E result.
                if (minus) {
                    bearing *= -1;
                }
                returnval = bearing;
            } else {
                string data2 = data.Trim();
                // A lone "." or "," or blank text gives 0. Text containing an operator or a
                // parenthesis is evaluated by DistanceValue; plain text is parsed with the given
                // culture. Both results go through decdg.
                if (data2 != "." && data2 != "," && !string.IsNullOrEmpty(data2)) {
                    if (data2.Contains("+") || data2.Contains("-") || data2.Contains("*") || data2.Contains(")") || data2.Contains("(") || data2.Contains("/")) {
                        returnval = SurveyMaths.decdg(Convert.ToDouble(DistanceValue(data2), cult));
                    } else {
                        returnval = SurveyMaths.decdg(Convert.ToDouble(data, cult));
                    }
                } else {
                    return 0;
                }
            }
            return returnval;
        }

        // Display bearing.
        public string BearingText(float data) {
            return BearingText((double)data);
        }
        // Display bearing with decimals.
        public string BearingTextTrimmedRounded(double data) {
            // Rounds to 2 decimals, then strips trailing zeros.
            return Numbers.RemoveTrailingZeros(BearingText(data, 2));
        }
        // Display bearing.
        public string BearingText(double data) {
            return BearingText(data, us.DecimalsBearings);
        }
        public string BearingText(double data, int decimals) {
            // The value goes through SurveyMaths.degrees before any unit is chosen.
            double degs = SurveyMaths.degrees(data);
            if (AngleUnitDMS) {
                degs = SurveyMaths.dmsdg(degs);
                // The DMS branch uses the two-argument NumberText, so trailing zeros are not
                // stripped there.
                return NumberText(degs, decimals); 	// 100ths
            } else if (AngleUnitGONS) {
                // 9*10
                return NumberText(((degs / 9) * 10), decimals, 0);
            } else if (AngleUnitQuadrant) {
                string prefix = "";
                string suffix = "";
                // Quadrant output reduces the bearing to an angle within its quadrant, converts it
                // with dmsdg, and wraps it in letters, for example "N" + 30 + "E".
                GetBearingPrefixSuffix(ref degs, ref prefix, ref suffix);
                degs = SurveyMaths.dmsdg(degs);

                return prefix + NumberText(degs, decimals, 0) + suffix;
            }
            return NumberText(degs, decimals, 0);
        }
        public void GetBearingPrefixSuffix(ref double brg, ref string prefix, ref string suffix) {
            // Worked cases: 30 gives N30E, 150 gives S30E, 200 gives S20W, 300 gives N60W. Exactly
            // 90 stays N90E and exactly 270 becomes N90W; 180 gives S0E.
            double x = brg;
            if (brg <= 180) {
                suffix = "E";
                if (brg > 90 && !SurveyMaths.isequal((double)brg, (double)90)) {
                    x = 180 - brg;
                    prefix = "S";
                } else {
                    x = brg;
                    prefix = "N";
                }
            } else {
                suffix = "W";
                if (brg > 270 || SurveyMaths.isequal((double)brg, (double)270)) {
                    x = 360 - brg;
                    prefix = "N";
                } else {
                    x = 90 - (270 - brg);
                    prefix = "S";
                }
            }
            brg = x;
        }

        // Display hts (include unique nullvalue).
        public Boolean HeightValid(double ht) {
            // Uses SurveyMaths.issamepoint against the sentinel, another comparison method than
            // IsValidHeight and HeightText.
            if (SurveyMaths.issamepoint(ht, NULLHeightWorld)) {
                return false;
            }
            return true;
        }
        public double HeightValue(string data) {
            // Unlike DistanceValue, blank or whitespace-only input returns the no-height sentinel,
            // not 0. Other input follows the same parse, convert-to-metres and character-check
            // steps, with ValidPoint applying height rules. Errors end in NumberError, which
            // throws.
            double returnval = 0d;
            try {
                if (string.IsNullOrEmpty(data) || string.IsNullOrEmpty(data.Trim())) {
                    returnval = NULLHeightWorld;
                } else {
                    string temp = data.Trim();
                    if (ValidPoint(temp, "height")) {
                        string test = temp;
                        temp = parsedist(temp, true);
                        //this value is always in meters
                        returnval = ConvertDistanceFromUser(Convert.ToDouble(temp));

                        if (test.Length > 1) {
                            if (!NumberInputValid(test, "height")) {
                                throw new Exception("Bad Characters!");
                            }
                        }
                    }
                }
            } catch (Exception e) {
                NumberError(data, ResourcesBase.PDN_Resources.GetString("mc.Error.InputErrorDistance") + " " + e.Message);
            }
            return returnval;
        }

        public string HeightRLText(double data) {
            return HeightText(data, us.DecimalsRL);
        }
        public string HeightText(double data) {
            return HeightText(data, us.DecimalsHeight);
        }
        public string HeightText(double data, int decimals) {
            // Heights within 0.001 of the sentinel display as an empty string. Others are
            // converted to the user unit and formatted without removing trailing zeros.
            if (Math.Abs(data - NULLHeightWorld) > 0.001) {
                return NumberText(ConvertDistanceToUser(data), decimals);
            } else {
                return "";
            }
        }

        // Coarse checking on input data.
        public bool NumberInputValid(string data, string type) {
            // Counts characters outside the allowed set: digits, parentheses, the four operators,
            // ',', '.', apostrophe, and for distances the link character (for other types the
            // placeholder '0' is already a digit). Null, empty and blank text count as valid.
            char linkchar = '0';
            if (type == "distance") {
                linkchar = GetValidLinkChar();
            }
            if (!string.IsNullOrEmpty(data)) {
                string temp = data.Trim();
                if (!string.IsNullOrEmpty(temp)) {
                    int matches = 0;
                    foreach (char tmp0 in temp) {
                        char ch0 = tmp0;
                        if (!(Char.IsDigit(ch0) ||
                              ch0 == '(' ||
                              ch0 == ')' ||
                              ch0 == linkchar ||
                              ch0 == '+' ||
                              ch0 == '-' ||
                              ch0 == '/' ||
                              ch0 == '*' ||
                              ch0 == ',' ||
                              ch0 == '.' ||
							  ch0 == '\'')) {
                            matches++;
                        }
                    }
                    return (matches == 0);
                }
            }
            return true;
        }

        public bool IsListValid(string data, char delim) {
            if (string.IsNullOrEmpty(data)) {
                return true;
            }
            return true;
        }

        // Get a number from a string.
        public double NumberValue(string data) {
            // No unit conversion is applied, and parsedist runs without forced errors, so a
            // balanced but malformed expression such as "(1+)" yields 0 instead of throwing.
            double returnval = 0d;
            if (!string.IsNullOrEmpty(data)) {
                string temp = data.Trim();
                if (!string.IsNullOrEmpty(temp)) {
                    try {
                        if (ValidPoint(temp, "number")) {
                            temp = parsedist(temp);
                            returnval = Convert.ToDouble(temp);
                        }
                    } catch (Exception e) {
                        NumberError(data, ResourcesBase.PDN_Resources.GetString("mc.Error.InputErrorNumber") + " " + e.Message);
                    }
                }
            }
            return returnval;
        }

        // Display simple number.
        public string NumberText(double data) {
            // Defaults to 3 decimals.
            return NumberText(data, 3);// number
        }
        // Display simple number - format by number of decimals.
        public string NumberText(double data, int roundPlaces, int removeTrailingZeros) {
            // The integer flag becomes a boolean, 0 false and anything else true, and is passed on
            // with the current decimal character.
            return Numbers.RemoveTrailingZeros(NumberText(data, roundPlaces), (removeTrailingZeros == 0) ? false : true, DecimalPointCharacter);
        }
        // Display simple number.
        public string NumberText(double data, int roundPlaces, bool removeTrailingZeros, bool addDecimalAndZero) {
            // When the formatted text contains no decimal character, the decimal character and "0"
            // are appended, so "5" becomes "5.0" when the character is '.'.
            string TextEntry = NumberText(data, roundPlaces, removeTrailingZeros);
            if (addDecimalAndZero && TextEntry.IndexOf(DecimalPointCharacter) == -1) {
                TextEntry += this.DecimalPointCharacter + "0";
            }
            return TextEntry;
        }
        // Display simple number - format by number of decimals.
        public string NumberText(double data, int roundPlaces, bool removeTrailingZeros) {
            return Numbers.RemoveTrailingZeros(NumberText(data, roundPlaces), removeTrailingZeros, DecimalPointCharacter);
        }
        // Display number - format by number of decimals.
        public string NumberText(double data, int roundPlaces) {
            // All formatting ends in the static Converters.Numbers helpers, which follow the
            // decimal character pushed into Converters.Strings.
            return Converters.Numbers.NumberText(data, roundPlaces);
        }
        public string NumberText_US(double data, int roundPlaces) {
            return Converters.Numbers.NumberText_US(data, roundPlaces);
        }

        // Get integer from a string.
        public int IntegerValue(string data) {
            // Parses as a double and truncates toward zero: "3.9" gives 3, "-2.7" gives -2, and
            // null, empty or the literal "null" give 0. On a parse error the finally block runs
            // first, then NumberError throws.
            int returnval = 0;
            double num = 0d;
            try {
                if (!string.IsNullOrEmpty(data) && data != "null") {
                    num = Convert.ToDouble(data.Trim());
                }
            } catch {
                NumberError(data, ResourcesBase.PDN_Resources.GetString("mc.Error.InputErrorInteger"));
            } finally {
                returnval = (int)num;
            }
            return returnval;
        }

        // Get integer from a string.
        public long LongIntegerValue(string data) {
            // Same steps as IntegerValue, but the truncated result is a long.
            long returnval = 0;
            double num = 0d;
            try {
                if (!string.IsNullOrEmpty(data) && data != "null") {
                    num = Convert.ToDouble(data.Trim());
                }
            } catch {
                NumberError(data, ResourcesBase.PDN_Resources.GetString("mc.Error.InputErrorInteger"));
            } finally {
                returnval = (long)num;
            }
            return returnval;
        }

        // Display integer.
        public string IntegerText(uint data) {
            return data.ToString();// number
        }
        // Display integer.
        public string IntegerText(long data) {
            return data.ToString();// number
        }
        // Display integer.
        public string IntegerText(int data) {
            return data.ToString();// number
        }

        private void NumberError(string data, string message) {
            // Always throws. A lone "-", ".", "," or "+" raises "$$MORE$$"; any other input, null
            // included, raises the given message.
            string data2 = data;
            if (!string.IsNullOrEmpty(data)) {
                data2 = data.Trim();
            }
            if (data2 != "-" && data2 != "." && data2 != "," && data2 != "+") {
                throw new Exception(message);
            } else {
                throw new Exception("$$MORE$$");
            }
        }

        public double UnitConvert(UnitConversions.unit from, UnitConversions.unit to, double xx) {
            // Reorders the arguments for UnitConversions.ConvertFromTo, which takes the value
            // first.
            return UnitConversions.ConvertFromTo(xx, from, to);
        }

        public string GetInputDefault(string textin, double min, double max, double defaultValue, string valueType) {
			// The text is read with double.TryParse, so unparsable text counts as 0 and
			// expressions are not evaluated. For example, with min 1, max 100 and default 10,
			// "abc" is below the range and the default is returned formatted; text inside the
			// range is returned unchanged.
			double num = 0;
			if (!string.IsNullOrEmpty(textin)) {
				double.TryParse(textin.Trim(), out num);
			}
            switch (valueType) {
                case "Integer":
                    if (num < min || num > max) {
                        return IntegerText((int)defaultValue);
                    }
					break;
                case "PaperDistance":
                    if (num < min || num > max) {
                        return PaperDistanceText(defaultValue);
                    }
					break;
                case "Distance":
                    if (num < min || num > max) {
                        return DistanceText(defaultValue);
                    }
                    break;
                case "Number":
                    if (num < min || num > max) {
                        return NumberText(defaultValue);
                    }
					break;
                default:
                    if (num < min || num > max) {
                        return NumberText(defaultValue);
                    }
					break;
            }
            return textin;
        }

        public string[] GetXMLCoordText(JaltaRa.PointD data) {
            // X is treated as east and Y as north.
            return GetXMLCoordText(data.X, data.Y);
        }
        public string[] GetXMLCoordText(double east, double north) {
            // Northing comes first, each value with 4 decimals in the user unit, and every element
            // except the last ends with a space.
            return new string[]{CoordinateText(north, 4) + " ",
                                CoordinateText(east, 4)};
        }
        public string[] GetXMLCoordText(double east, double north, double height) {
            // The height element is empty when the height is the no-height sentinel.
            return new string[]{CoordinateText(north, 4) + " ",
                          		CoordinateText(east, 4) + " ",
                          		HeightText(height, 4)};
        }

        // Just update the current delay value. (preference change).
        public bool CreateMessagePump(int messagePumpDelayMilliSeconds) {
            // The stored delay is updated first, but an existing pump keeps running and is not
            // rebuilt with the new delay.
            _delayInMilliSeconds = messagePumpDelayMilliSeconds;
            return CreateMessagePump(false, messagePumpDelayMilliSeconds);
        }

        public bool CreateMessagePump(bool reset, long milliseconds) {
            // Returns true only when a new pump was created. The reset flag clears queued messages
            // on both new and existing pumps.
            bool ret = false;
            if (MessageMng == null) {
                ret = true;
                MessageMng = Base.Platform.GetMessageManager(milliseconds);
            }
            if (reset) {
                MessageMng.ClearMessages();
            }
            return ret;
        }
        public void PostMessage(string message) {
            // The parent id -1 is the default used when no parent is supplied.
            PostMessage(message, -1);
        }
        public void PostMessage(string message, int parent) {
            // Posting or sending creates the pump on demand, using the last stored delay.
            if (MessageMng == null) {
                CreateMessagePump(_delayInMilliSeconds);
            }
            MessageMng.PostMessage(new MessageBase(message, parent));
        }
        public void PostMessage(int msgid, int parentid) {
            if (MessageMng == null) {
                CreateMessagePump(_delayInMilliSeconds);
            }
            MessageMng.PostMessage(new MessageBase(msgid, parentid));
        }

        public void SendMessage(int msgid, string args, int parentid) {
            if (MessageMng == null) {
                CreateMessagePump(_delayInMilliSeconds);
            }
            MessageMng.SendMessage(msgid, args, parentid);
        }

        public MessageBase GetNextMessage(ref int cnt) {
            // Without a pump there are no messages: null is returned and cnt is set to 99999.
            cnt = 0;
            if (MessageMng == null) {
                cnt = 99999;
                return null;
            }
            return MessageMng.GetNextMessage(ref cnt);
        }

        public double GetSnapBearing(double brg, double tolerance, ref bool snap) {
            // With ortho snap off, the bearing is returned unchanged and snap stays false.
            snap = false;
            if (SnapOrtho) {
                double holdbrg = brg;
                // The first matching range wins at the boundaries: 45 and 315 snap to 0, 135 to 90
                // and 225 to 180.
                if (brg >= 315 || brg <= 45) {
                    brg = 0;
                } else if (brg >= 45 && brg <= 135) {
                    brg = 90;
                } else if (brg >= 135 && brg <= 225) {
                    brg = 180;
                } else if (brg >= 225 && brg <= 315) {
                    brg = 270;
                }
                // The snapped bearing is kept only if SurveyMaths.WithinToleranceDegrees accepts
                // it against the original. For example, 88 with tolerance 5 snaps to 90; otherwise
                // the original bearing is restored.
                if (!SurveyMaths.WithinToleranceDegrees(tolerance, brg, holdbrg)) {
                    brg = holdbrg;
                } else {
                    snap = true;
                }
            }
            return brg;
        }
        public double GetSnapBearing(double brg, double snapToBearing, double tolerance) {
            // Tests the bearing and its reverse (brg + 180 through SurveyMaths.degrees) against
            // the target. A match in either direction returns the target itself, never its
            // reverse.
            if (SurveyMaths.WithinToleranceDegrees(tolerance, brg, snapToBearing)) {
                return snapToBearing;
            }
            if (SurveyMaths.WithinToleranceDegrees(tolerance, SurveyMaths.degrees(brg + 180), snapToBearing)) {
                return snapToBearing;
            }
            return brg;
        }

        public float SetZoomPercentageIndex(float zoom) {
            int zoomIndex = GetToolSettings.LastToolDGSZoomIndex;
            // Maps a zoom percentage to index 1 to 18 by its lower threshold: 350 gives 10, 1000
            // gives 14, anything below 5 gives 1. The stored index is always overwritten, and the
            // zoom value is returned unchanged.
            if (zoom >= 5000) {
                zoomIndex = 18;
            } else if (zoom >= 4000) {
                zoomIndex = 17;
            } else if (zoom >= 3000) {
                zoomIndex = 16;
            } else if (zoom >= 2000) {
                zoomIndex = 15;
            } else if (zoom >= 1000) {
                zoomIndex = 14;
            } else if (zoom >= 800) {
                zoomIndex = 13;
            } else if (zoom >= 600) {
                zoomIndex = 12;
			} else if (zoom >= 400) {
				zoomIndex = 11;
			} else if (zoom >= 300) {
                zoomIndex = 10;
            } else if (zoom >= 200) {
                zoomIndex = 9;
            } else if (zoom >= 150) {
                zoomIndex = 8;
            } else if (zoom >= 100) {
                zoomIndex = 7;
            } else if (zoom >= 75) {
                zoomIndex = 6;
            } else if (zoom >= 50) {
                zoomIndex = 5;
            } else if (zoom >= 25) {
                zoomIndex = 4;
            } else if (zoom >= 12) {
                zoomIndex = 3;
            } else if (zoom >= 5) {
                zoomIndex = 2;
            } else {
                zoomIndex = 1;
            }
            GetToolSettings.LastToolDGSZoomIndex = zoomIndex;
            return zoom;
        }

        public void SetZoomPercentageIndex(bool zoomIn) {
            int zoomIndex = GetToolSettings.LastToolDGSZoomIndex;
            // Steps the stored index by one, clamped to 1 to 18; a stored index outside that range
            // is written back unchanged.
            if (zoomIndex > 0 && zoomIndex < 19) {
                if (zoomIn) {
                    if (zoomIndex < 18) {
                        zoomIndex++;
                    }
                } else {
                    if (zoomIndex > 1) {
                        zoomIndex--;
                    }
                }
            }
            GetToolSettings.LastToolDGSZoomIndex = zoomIndex;
        }

        public float GetZoomPercentage() {
            int zoomIndex = GetToolSettings.LastToolDGSZoomIndex;
            // Reverses the table in SetZoomPercentageIndex: case number = 19 − index, so index 18
            // gives 5000, 7 gives 100 and 1 gives 2. Out-of-range indices give 100.
            if (zoomIndex > 0 && zoomIndex < 19) {
                zoomIndex = (19 - zoomIndex);
                switch (zoomIndex) {
                    case 1: return 5000;
                    case 2: return 4000;
                    case 3: return 3000;
                    case 4: return 2000;
                    case 5: return 1000;
                    case 6: return 800;
                    case 7: return 600;
                    case 8: return 400;
                    case 9: return 300;
                    case 10: return 200;
                    case 11: return 150;
                    case 12: return 100;
                    case 13: return 75;
                    case 14: return 50;
                    case 15: return 25;
                    case 16: return 12;
                    case 17: return 5;
                    case 18: return 2;
                }
            }
            return 100f;
        }

        public string GetZoomPercentageText() {
            // The "#" format prints the percentage as a whole number, for example "400%".
            return GetZoomPercentage().ToString("#") + "%";
        }

        public void SetTextStyle(TextStyle txt) {
            // Styles that are not valid are ignored, and the current one is kept.
            if (txt.validStyle) {
                textStyle = txt;
            }
        }
        public void SetSectionStyle(SectionStyle sect) {
            if (sect.validStyle) {
                sectionStyle = sect;
            }
        }

        public string GetAnnotationDistanceFilter() {
            // Checked in order: millimetre, then inch, then any non-metric unit (feet and survey
            // feet) as feet; metre is the default.
            string filter = CSconstants.DISTANCE_KEY_METRE;
            if (DistanceMillimetre) {
                filter = CSconstants.DISTANCE_KEY_MILLIMETRE;
            } else if (DistanceInch) {
                filter = CSconstants.DISTANCE_KEY_INCH;
            } else if (!DistanceMetric) {
                filter = CSconstants.DISTANCE_KEY_FEET;
            }
            return filter;
        }
        public string GetAnnotationBearingFilter() {
            // Checked in order gons, quadrant, decimal; DMS is the default.
            string filter = CSconstants.BEARING_KEY_DMS;
            if (AngleUnitGONS) {
                filter = CSconstants.BEARING_KEY_GONS;
            } else if (AngleUnitQuadrant) {
                filter = CSconstants.BEARING_KEY_QUAD;
            } else if (AngleUnitDecimal) {
                filter = CSconstants.BEARING_KEY_DEC;
            }
            return filter;
        }

        public void LoadDefaults(string func, string[] data) {
            // Only "point" fills anything. It writes six slots in order, so the array must hold at
            // least six entries; other function names leave it untouched.
            int pos = 0;
            if (func == "point") {
                data[pos++] = NextPointNumber.ToString();
                data[pos++] = Strings.DefaultStringXY01;
                data[pos++] = Strings.DefaultStringXY02;
				data[pos++] = Strings.DefaultStringHeight;
				data[pos++] = Strings.DefaultStringContour;
                data[pos++] = DefaultStringPointCode;
            }
        }

        // Parse the distances using advanced expression evaluation.
        private string parsedist(string buffer) {
            // The one-argument form swallows Formula errors and returns "0" for them.
            return parsedist(buffer, false);
        }
        private string parsedist(string buffer, bool forceErrors) {
            // Null or empty input evaluates to "0". The result is returned as text in the current
            // culture.
            if (string.IsNullOrEmpty(buffer)) {
                return "0";
            }

            double rslt = 0.0;	// result

            // The first pass only records operators, so that later tokens can be paired with them.
            // Reaching 36 operators throws "Too complicated".
            int MAXDIST = 36;	// maximum allowable results from a function call
            char[] op = new char[MAXDIST];
            bool[] negflag = new bool[MAXDIST];	// If true then do not use op value
            int count = 0;	// counter
            int pos = 0;	// position in string
            bool foundnum = false;		// indicates if we found a num in digit

            int line0Count = 0;
            int line1Count = 0;

            char linkchar = GetValidLinkChar();

            foreach (char _tmp0 in buffer) {
                char ch0 = _tmp0;
                if (Char.IsDigit(ch0)) {
                    foundnum = true;
                }

                // When the first digit is met before any operator, an implicit '+' fills slot 0. A
                // leading '-' takes slot 0 itself instead, so "-5" evaluates to -5.
                if (count == 0 && foundnum) {// first character enter zero.
                    op[count] = '+';
                    count++;
                }

                if (ch0 == '(' || ch0 == ')') {
                    if (ch0 == '(') {
                        line0Count++;
                    } else if (ch0 == ')') {
                        line1Count++;
                    }
                } else if (ch0 == '+' ||
                           ch0 == '-' ||
                           ch0 == '/' ||
                           ch0 == '*') { // add sub div mult
					
                    // An operator with no digit since the previous one flags the previous slot as
                    // followed by a sign. For example, "4*-2" stores '+', '*', '-' and flags the
                    // '*' slot.
                    op[count] = ch0;
                    if (!foundnum) {
                        if (count > 0) {
                            negflag[count - 1] = true;
                        }
                    }
                    count++;
                    foundnum = false;
                }

                pos++;
                if (count == MAXDIST) {
                    throw new Exception("Too complicated");
                }
            }

            // Only balanced parentheses (at least one pair) go to Formula. Unbalanced ones fall to
            // the token path, where readdist drops them: "(1+2" gives 3.
            if (line0Count > 0 && line0Count == line1Count) {
                try {
                    Formula f = new Formula(buffer, forceErrors);
                    rslt = f.evaluate(new System.Collections.Hashtable());
                } catch (Exception ex) {
                    // With forceErrors false, a Formula failure leaves the result at 0.
                    if (forceErrors) {
                        throw new Exception(ex.Message);
                    }
                }
            } else {
                // Tokens are applied strictly left to right with no precedence: "10+2*3" computes
                // (0 + 10 + 2) × 3 = 36.
                string[] tokens = buffer.Split(new char[] { '+', '-', '*', '/' });
                int position = 0;
                foreach (string token in tokens) {
                    string ss = token.Trim();
                    // Empty tokens, such as the one between "*-", are skipped without advancing
                    // position, which keeps later tokens paired with their operators.
                    if (ss.Length > 0) {
                        string num = readdist(ss, linkchar);
                        double value = 0;
                        if (num.Length > 0) {
                            // A single non-digit token, such as a lone decimal or link character,
                            // counts as 0.
                            if (num.Length == 1) {
                                if (Char.IsDigit(num[0])) {
                                    value = double.Parse(num);
                                }
                            } else {
                                value = double.Parse(num);
                            }
                        }

                        switch (op[position]) {
                            case '+':
                                rslt += value;
                                break;
                            case '-':
                                rslt -= value;
                                break;
                            case '*':
                                // For a flagged '*' or '/', the following '-' negates the operand
                                // and its slot is consumed: "4*-2" gives 4 × -2 = -8.
                                if (negflag[position]) {
                                    if (op[position + 1] == '-') {
                                        value *= -1;
                                    }
                                    position++;
                                }
                                rslt *= value;
                                break;
                            case '/':
                                if (negflag[position]) {
                                    if (op[position + 1] == '-') {
                                        value *= -1;
                                    }
                                    position++;
                                }
                                rslt /= value;
                                break;
                            case '#':
                                break;
                            case '\0':
                                break;
                            default:
                                break;
                        }
                        position++;
                    }
                }
            }
            return rslt.ToString();
        }

        public char GetValidLinkChar() {
            // Defaults to ','. A single-character LinksCharacter setting overrides it; longer or
            // empty settings are ignored.
            char linkchar = ',';
            if (!string.IsNullOrEmpty(GetUnitSettings.LinksCharacter)) {
                if (GetUnitSettings.LinksCharacter.Length == 1) {
                    linkchar = GetUnitSettings.LinksCharacter[0];
                }
            }
            // A link character equal to the decimal character is not allowed: the setting is
            // overwritten with "L" and 'L' is used, so with ',' decimals the default ',' becomes
            // 'L'.
            if (linkchar == DecimalPointCharacter) {
                GetUnitSettings.LinksCharacter = "L";
                linkchar = 'L';
            }
            return linkchar;
        }

        private string readdist(string buffer, char linkchar) {
            char[] newEntry = new char[2];
            System.Text.StringBuilder b = new System.Text.StringBuilder();
            string tempASCII = "";
            bool feetflag = false;
            bool linkflag = false;
            double feet = 0d;
            double feetInch = 0d;
            double num = 0d;
            double num1 = 0d;
            double num2 = 0d;
            // Keeps only digits, the decimal character, apostrophes and the link character; any
            // other characters are dropped.
            for (int i = 0; i < buffer.Length; i++) {
				newEntry[0] = buffer[i];
                if (Char.IsDigit(newEntry[0]) || newEntry[0] == DecimalPointCharacter || 
                     newEntry[0] == '\'' || newEntry[0] == linkchar) {
                    if (newEntry[0] == '\'') {
                        feetflag = true;
                    } else if (newEntry[0] == linkchar) {
                        linkflag = true;
                    }
                    b.Append(newEntry[0]);
                }
                tempASCII = b.ToString();
            }

            // Feet-inch mode: the first non-empty apostrophe-separated part is feet, the second is
            // inches. Feet are scaled by CONVERT_FROM_METRIC_TO_FEET, and inches are added as
            // inches / 12 × 0.3048.
            if (feetflag) {
                string[] tempASCIIParts = b.ToString().Split(new char[] { '\'' });
                int tmpPos = 1;
                string sFt = "";
                string sIn = "";
                string asly1 = "";
                foreach(string tmp00 in tempASCIIParts) {
                    string tempASCIIWord = tmp00.Trim();
                    if (tempASCIIWord.Length > 0 && !tempASCIIWord.Contains("'")) {
                        switch (tmpPos) {
                            case 1:
                                sFt = tempASCIIWord;
                                break;
                            case 2:
                                sIn = tempASCIIWord;
                                break;
                            }
                        tmpPos++;
                    }
                }
				
                feet = Convert.ToDouble(sFt);
                feet *= UnitConversions.CONVERT_FROM_METRIC_TO_FEET;

                // One or two digits are whole inches. Three digits are one inch digit followed by
                // a fraction numerator and denominator: "738" gives 7⅜. Four digits take two inch
                // digits: "1038" gives 10.375. Five or more digits throw.
                switch (sIn.Length) {
                    case 0:
                        num = 0d;
                        break;
                    case 1:
                        num = Convert.ToDouble(sIn);
                        break;
                    case 2:
                        num = Convert.ToDouble(sIn);
                        break;
                    case 3:
                        num = Convert.ToDouble(sIn.Substring(0, 1));
                        asly1 = sIn.Substring(1, 1);
                        string asly2 = sIn.Substring(2, 1);
                        num1 = Convert.ToDouble(asly1);
                        num2 = Convert.ToDouble(asly2);
                        break;
                    case 4:
                        num = Convert.ToDouble(sIn.Substring(0, 2));
                        asly1 = sIn.Substring(2, 1);
                        string asly3 = sIn.Substring(3, 1);
                        num1 = Convert.ToDouble(asly1);
                        num2 = Convert.ToDouble(asly3);
                        break;
                    default:
                        throw new Exception("");
                }
                // A zero denominator drops the fraction instead of dividing.
                if (num2 > 0d) {
                    num1 /= num2;
                } else {
                    num1 = 0d;
                }
                feetInch += num + num1;
                
				feet += (feetInch / 12.0) * 0.3048;
                
				tempASCII = feet.ToString();
            }
            // Link mode joins the parts on each side of the link character with the decimal
            // character: "12L34" becomes 12.34, then is scaled by CONVERT_FROM_METRIC_TO_LINKS. It
            // overrides any feet result.
            if (linkflag) {
                string[] tempASCIIParts = b.ToString().Split(new char[] { linkchar });
                int tmpPos = 1;
                string buffLeft = "";
                string buffRight = "";
                foreach(string tmp01 in tempASCIIParts) {
                    string tempASCIIWord = tmp01.Trim();
				if (tempASCIIWord.Length > 0 && !tempASCIIWord.Contains(linkchar.ToString())) {
                        switch (tmpPos) {
                            case 1:
                                buffLeft = tempASCIIWord;
                                break;
                            case 2:
                                buffRight = tempASCIIWord;
                                break;
                            }
                            tmpPos++;
                        }
                    }
                feet = Convert.ToDouble(buffLeft + DecimalPointCharacter.ToString() + buffRight);
                feet *= UnitConversions.CONVERT_FROM_METRIC_TO_LINKS;
                tempASCII = feet.ToString();
            }
            return tempASCII;
        }

        private bool ValidPoint(string data, string where) {
            // Check that a dgn file with point no (1.234 or 1,234) - can't be mixed up
            // with a distance.
            if (!string.IsNullOrEmpty(data)) {
                // With ',' as decimal character, any '.' is rejected. With '.', a ',' is rejected
                // for bearings, heights and numbers but allowed in distances, where it may be the
                // link character. Problems surface only as exceptions; otherwise the method
                // returns true.
                if (DecimalPointCharacter == ',') {
                    if (data.Contains(".")) {
                        throw new Exception(ResourcesBase.PDN_Resources.GetString("mc.Error.InputErrorDecimalPoint") + " .");
                    }
                } else if (DecimalPointCharacter == '.') {
                    if (where == "bearing" ||
                        where == "height" ||
                        where == "number") {
                        if (data.Contains(",")) {
                            throw new Exception(ResourcesBase.PDN_Resources.GetString("mc.Error.InputErrorDecimalPoint") + " ,");
                        }
                    }
                }
            }
            return true;
        }

        public string GetNextTemporaryFile(string ext) {
            // Tries the configured temp folder, then the system temp path, then the startup
            // folder, and finally the C: root.
            string tempPath = GetGeneralSettings.TempDataFiles;
            if (!Directory.Exists(tempPath)) {
                tempPath = Path.GetTempPath();
            }
            if (!Directory.Exists(tempPath)) {
                tempPath = Base.Platform.StartupPath;
            }
            if (!Directory.Exists(tempPath)) {
                tempPath = "C:" + Path.DirectorySeparatorChar.ToString();
            }
            // Adds a separator only when the folder does not already end with one.
            bool sep = (!(tempPath[tempPath.Length - 1] == Path.DirectorySeparatorChar));

            string[] d = new string[6] {
                DateTime.Now.ToLocalTime().Year.ToString(),
                DateTime.Now.ToLocalTime().Month.ToString("00"),
                DateTime.Now.ToLocalTime().Day.ToString("00"),
                DateTime.Now.ToLocalTime().Hour.ToString("00"),
                DateTime.Now.ToLocalTime().Minute.ToString("00"),
                DateTime.Now.ToLocalTime().Second.ToString("00")
            };

            // The name is "TEMP", then local year, month, day, hour, minute and second as 14
            // digits, then ext as given. Calls within the same second produce the same name.
            string filedate = String.Concat(d);

            if (sep) { // append a directory characgter.
                return tempPath + Path.DirectorySeparatorChar.ToString() + "TEMP" + filedate + ext;
            } else {
                return tempPath + "TEMP" + filedate + ext;
            }
        }

        public string GetBuildInformation(bool traceOnly, char key) {
            // When traceOnly is set, the text is returned only while console trace is on.
            if (traceOnly && !ConsoleMng.TraceIsOn) {
                return "";
            }
            return string.Format("Build: {0}{1} - {2}", BuildNo, key, BuildDate);
        }
        public void SetBuildInformation(string build, string date, string startProfileName) {
            BuildNo = build;
            BuildProfileName = startProfileName;
            // The date is parsed as en-US. On success it is stored as year/month/day plus ":" and
            // the two-digit hour; in that format the '/' is replaced by the current culture's date
            // separator. On failure the raw text is kept, followed by " ???" and the error
            // message.
            CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US");
            DateTimeStyles styles = DateTimeStyles.None;
            try {
                DateTime dt = DateTime.Parse(date, culture, styles);
                BuildDate = dt.ToString("yyyy/MM/dd") + ":" + dt.Hour.ToString("00");
            } catch (Exception ex) {
                BuildDate = date + " ???" + ex.Message;
            }
        }

        public void SetErrorThrow(bool on) {
            // Atomic switch: on arms the counter at 100, off sets -1.
            Interlocked.Exchange(ref ErrorThrowCount, (on ? 100 : -1));
        }

        // call this method to enable the logic to throw an exception - and hold the
        // exception timestamp trace logger for the previous 500 lines of trace result code.
        public void ThrowException() {
            // Each call while armed counts down. When the count reaches 1 (the 99th call after
            // arming), it is re-armed at 500, four marker lines are logged and the test exception
            // is thrown. After that it throws again every 499 calls until SetErrorThrow(false).
            if (ErrorThrowCount > 0) {
                if (Interlocked.Decrement(ref ErrorThrowCount) == 1) {
                    Interlocked.Exchange(ref ErrorThrowCount, 500); // hold on for about 500 trace lines.
                    ConsoleMng.WriteLineAlways(string.Format("Test Exception: TESTX100 - Start 1"));
					ConsoleMng.WriteLineAlways(string.Format("Test Exception: TESTX100 - Start 2"));
					ConsoleMng.WriteLineAlways(string.Format("Test Exception: TESTX100 - Start 3"));
					ConsoleMng.WriteLineAlways(string.Format("Test Exception: TESTX100 - Start 4"));
                    throw new Exception(string.Format("Test Exception: TESTX100"));
                }
            }
        }

        public void SetStartupArguments(string[] args) {
            // Flags are matched case-insensitively, with or without a leading '/', and stored as
            // "true". config, profile and trace take values through AddValidArgument. Anything
            // else is stored as the filename, and a later item replaces an earlier one.
            if (args != null && args.Length > 0) {
                foreach (string item in args) {
                    if (string.Compare(item, "/skipRepairAttempt", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        AddArgument("skiprepair", "true");
                    } else if (string.Compare(item, "skipRepairAttempt", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        AddArgument("skiprepair", "true");

                    } else if (string.Compare(item, "/student", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        AddArgument("student", "true");
                    } else if (string.Compare(item, "student", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        AddArgument("student", "true");

                    } else if (string.Compare(item, "/xyz", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        AddArgument("xyz", "true");
                    } else if (string.Compare(item, "xyz", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        AddArgument("xyz", "true");
                    } else if (string.Compare(item, "/xzy", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        AddArgument("xzy", "true");
                    } else if (string.Compare(item, "xzy", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        AddArgument("xzy", "true");
                    } else if (string.Compare(item, "/yzx", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        AddArgument("yzx", "true");
                    } else if (string.Compare(item, "yzx", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        AddArgument("yzx", "true");
                    } else if (string.Compare(item, "/yxz", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        AddArgument("yxz", "true");
                    } else if (string.Compare(item, "yxz", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        AddArgument("yxz", "true");
                    } else if (string.Compare(item, "/zxy", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        AddArgument("zxy", "true");
                    } else if (string.Compare(item, "zxy", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        AddArgument("zxy", "true");
                    } else if (string.Compare(item, "/zyx", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        AddArgument("zyx", "true");
                    } else if (string.Compare(item, "zyx", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        AddArgument("zyx", "true");
                    } else if (AddValidArgument(item, "config")) {
                    } else if (AddValidArgument(item, "profile")) {
                    } else if (AddValidArgument(item, "trace")) {
                    } else {
                        // must be the filename to open - although it could be an invalid argument .
                        AddArgument("filename", item);
                    }
                }
            }
        }

        public void SetFilename(string item) {
            AddArgument("filename", item);
        }

        public void SetDAQOrder(string item) {
            // The string must hold at least three characters; the letters are copied without
            // validation.
            DaqOrder[0] = item[0];
            DaqOrder[1] = item[1];
            DaqOrder[2] = item[2];
        }

        private bool AddValidArgument(string item, string key) {
            // "/key:value" stores value. A bare prefix match such as "configX" also counts, and
            // the value starts one character after the key. An item that is exactly the key is
            // consumed without storing anything, so IsProfile, IsConfig and IsTrace stay false for
            // it.
            if (item.StartsWith("/" + key + ":", StringComparison.InvariantCultureIgnoreCase)) { // ignore case
                if (item.Length > (key.Length + 2)) {
                    AddArgument(key, item.Substring(key.Length + 2));
                }
                return true;
            }
            if (item.StartsWith(key, StringComparison.InvariantCultureIgnoreCase)) { // ignore case
                if (item.Length > (key.Length + 1)) {
                    AddArgument(key, item.Substring(key.Length + 1));
                }
                return true;
            }
            return false;
        }

        private void AddArgument(string key, string arg) {
            // Duplicate keys overwrite the earlier value instead of throwing.
            if (arguments.ContainsKey(key)) {
                arguments[key] = arg;
            } else {
                arguments.Add(key, arg);
            }
        }

        public void DumpParameters() {
        }

        public bool IsTrace {
            get {
                // True when set in code, or when the "trace" argument value starts with "true" in
                // any case, for example "/trace:TRUE". Setting false does not cancel a
                // command-line trace.
                if (_traceFlag) {
                    return true;
                }
                bool result = arguments.ContainsKey("trace");
                if (result) {
                    result = arguments["trace"].StartsWith("true", StringComparison.InvariantCultureIgnoreCase); // ignore case
                }
                return result;
            }
            set {
                _traceFlag = value;
				// The console's trace is changed only once it exists; before StartConsole only the
				// local flag changes.
				if (ConsoleMng != null) {
					// only set the trace on the console(after it has been created)
					ConsoleMng.TraceIsOn = value;
				}
            }
        }

        public bool IsStudent {
            get {
                // Presence of the key alone decides, whatever its value.
                return arguments.ContainsKey("student");
            }
        }
        public bool IsProfile {
            get {
                return arguments.ContainsKey("profile");
            }
        }
        public string GetProfile() {
            if (arguments.ContainsKey("profile")) {
                return arguments["profile"];
            }
            return "";
        }

        public bool IsConfig {
            get {
                return arguments.ContainsKey("config");
            }
        }
        public string GetConfig() {
            if (arguments.ContainsKey("config")) {
                return arguments["config"];
            }
            return "";
        }
        public bool IsFileName {
            get {
                return arguments.ContainsKey("filename");
            }
        }
        public string GetFileName() {
            if (IsFileName) {
                return arguments["filename"];
            }
            return "";
        }

        public bool ParseDataRecord(DataTable tdata, DataRow row, string[] text, ref double brg, ref double dst) {
            // Provides 16 distance slots and returns only the first distance; the null flags are
            // discarded.
            double[] dsts = new double[16];
            bool[] nulls = new bool[16];

            bool success = ParseDataRecord(tdata, row, text, ref brg, ref dsts, ref nulls);
            dst = dsts[0];
            return success;
        }

        public bool ParseDataRecord(DataTable tdata, DataRow row, string[] text, ref double brg, ref double[] dsts, ref bool[] nulls) {
            bool success = true;
            // All outputs are reset first. A string array's slots not filled from this row keep
            // their old contents, since Array.Initialize leaves reference-type elements untouched.
            brg = 0d;
            for (int i = 0; i < dsts.Length; i++) {
                dsts[i] = 0d;
			}
			// Set all nulls to false by default.
			for (int aa = 0; aa < nulls.Length; aa++) {
				nulls[aa] = false;
			}
            int textPos = 0;
            int textLength = 0;
            int dstsPos = 0;
            if (text != null) {
                textLength = text.Length;
                text.Initialize();
            }
            // Deleted rows are not read and report failure.
            if (row.RowState == DataRowState.Deleted) {
                success = false;
            } else {
                // skip the PointNo column index 0
                for (int pos = 1; pos < tdata.Columns.Count; pos++) {
                    try {
                        string colname = tdata.Columns[pos].ColumnName;
                        bool isnull = row.ItemArray.GetValue(pos) == null || row.ItemArray.GetValue(pos).GetType() == typeof(DBNull);
                        // Columns are classified by substring of their name, tested in order BRG,
                        // DST, NUM, INT. A name containing both BRG and DST is therefore a
                        // bearing, and when several BRG columns exist the last one wins.
                        if (colname.Contains("BRG")) {
                            if (!isnull) {
                                brg = BearingValue((string)row.ItemArray.GetValue(pos));
                            }
                        } else if (colname.Contains("DST")) {
                            // Each DST column uses the next slot, null or not; more DST columns
                            // than slots cause an out-of-range error, caught below as a failure.
                            if (isnull) {
                                nulls[dstsPos] = true; // all values in the array are automatically set to false
                            } else {
                                dsts[dstsPos] = DistanceValue((string)row.ItemArray.GetValue(pos));
                            }
                            dstsPos++;
                        } else if (colname.Contains("NUM")) {
                            if (!isnull) {
                                // The parsed values of NUM and INT columns are discarded; these
                                // columns affect the result only when parsing throws.
                                NumberValue((string)row.ItemArray.GetValue(pos));
                            }
                        } else if (colname.Contains("INT")) {
                            if (!isnull) {
                                IntegerValue((string)row.ItemArray.GetValue(pos));
                            }
                        } else {
                            if (!isnull) {
                                // Remaining non-null columns fill text slots in column order,
                                // trimmed. Values beyond the array length are counted but not
                                // stored.
                                if (textPos < textLength) {
                                    text[textPos] = row.ItemArray.GetValue(pos).ToString();
                                    if (!string.IsNullOrEmpty(text[textPos])) {
                                        text[textPos] = text[textPos].Trim();
                                    }
                                }
                                textPos++;
                            }
                        }
                    } catch (Exception ex) {
                        // The first error, including a non-string value in a typed column, shows
                        // its message, stops the scan and reports failure.
                        MessageBox.Show(ex.Message);
                        success = false;
                        break;
                    }
                }
            }
            return success;
        }

        // statics 
        public static bool BooleanValue(string data) {
            // The one-argument form throws on unrecognised text and defaults to false.
            return EditBooleanValue(data, true, false);
        }
        public static bool BooleanValue(string data, bool throwerror) {
            return EditBooleanValue(data, throwerror, false);
        }
        public static bool BooleanValue(string data, bool throwerror, bool defaultValue) {
            // Null, empty or the literal "null" return the default without inspecting anything.
            if (!string.IsNullOrEmpty(data) && data != "null") {
                return EditBooleanValue(data, throwerror, defaultValue);
            }
            return defaultValue;
        }
        // parse a string - for a 'Y'
        public static bool EditBooleanValue(string data) {
            return EditBooleanValue(data, true, false);
        }
        public static bool EditBooleanValue(string data, bool throwError) {
            return EditBooleanValue(data, throwError, false);
        }
        public static bool EditBooleanValue(string data, bool throwError, bool defaultValue) {
            bool returnval = defaultValue;
            if (!string.IsNullOrEmpty(data) && data != "null") {
                // Only the first character after trimming and upper-casing decides: "yes", "1" and
                // "true" give true; "no", "0" and "false" give false. Anything else throws when
                // throwError is set and otherwise returns the default.
                char ch1 = data.Trim().ToUpper().Substring(0, 1)[0];
                if (ch1 == 'Y' ||
                    ch1 == '1' ||
                    ch1 == 'T') {
                    returnval = true;
                } else if (ch1 == 'N' ||
                           ch1 == '0' ||
                           ch1 == 'F') {
                    returnval = false;
                } else if (throwError) {
                    throw new Exception(ResourcesBase.PDN_Resources.GetString("mc.Error.InputErrorYesNo"));
                }
            }
            return returnval;
        }
        // parse a char - for a 'Y'
        public static bool BooleanValue(char data) {
            bool ret = false;
            // Accepts y, Y, 1, T or t as true; every other character, including unknown ones, is
            // false and nothing is thrown.
            if (data == 'y' ||
                data == 'Y' ||
                data == '1' ||
                data == 'T' ||
                data == 't') {
                ret = true;
            }
            return ret;
        }
        // make a Y / N string
        public static string BooleanText(bool data) {
            // Produces "Y" or "N", which EditBooleanValue reads back to the same value.
            return (data ? "Y" : "N");
        }
    }
}
