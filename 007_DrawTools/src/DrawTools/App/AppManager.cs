/*
 * Holds the application-wide state for the drawing tool. This covers static flags and lock
 * counters shared by every thread, per-session settings loaded from XML devices and job-name
 * files, and the Routing and Comms helpers created in the constructor. The host constructs it with
 * the current settings, sets CachePath, then calls SetApp once a project is loaded. SetApp records
 * the DGS flag and machine type, which LoadDevices and LoadJobName need before they read anything.
 * Device-backed properties fall back to fixed defaults while the devices file is absent or failed
 * to load. The static Lock methods guard drawing, off-screen bitmaps, builds, mandrel refresh and
 * state changes with int flags swapped atomically, retrying while pumping UI events.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Base.Drawing;

using ResourcesBase;

using JaltaRa;

using CommonSettings;


namespace DrawTools.App
{
    /// <summary>
    /// Main class manages access to user interface, preferences, document management and I/O.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AppManager : IDisposable
    {
        /// <summary>
        /// These static flags are shared by every instance; IsDiagnosticTrace is overwritten from
        /// PgmSet.IsTrace on each SetApp call.
        /// </summary>
        public static bool IsPointDrawAttributesOn = false;
        public static bool IsPointDrawCoordsOn = false;
        public static bool IsPointDrawZeroSymbolOnly = false;
        public static bool IsStarted = false;
        public static bool IsDiagnosticTrace = false;
        public static bool IsZeroAllAllowed = false;
        public static bool IsCutStatsShowEnabled = false;
        /// <summary>
        /// ShowStartMessage shows this text once and then nulls it, so assigning it again queues
        /// another message.
        /// </summary>
        public static string StartMessage = null;
        public bool FastDraw = true;
        public bool CheckResources = true;
        public CommonSettings.CurrentSettings PgmSet = null;
        public string RegistryPath = "";
        public string CachePath = "";
        public string LastErrorPath = "";
        public string LastErrorId = "";
        public string ConfigProfile = "DGS";
        public DateTime LastSaveDateTime = DateTime.Now;
        public string Region = "EN";
        public static bool IsConfigSaveOn = false;
        /// <summary>
        /// Lock fields are ints rather than bools because Interlocked.Exchange works on a ref int.
        /// 1 means held and 0 means free, and the Is*Locked helpers test for exactly 1.
        /// </summary>
        public static int OffScreenBitmapLock = 0;
        public static int OffScreenImagesBitmapLock = 0;
        public static int BuildLock = 0;
        /// <summary>
        /// BuildCount is incremented each time LockBuild or LockMandrelRefresh wins its flag, and
        /// is never decremented here.
        /// </summary>
        public static int BuildCount = 0;
        public static int DrawLock = 0;
        public static int MandrelRefreshLock = 0;
        public static int SetStateLock = 0;
        public Routing Routing = null;
        public Base.Images.ImageManager Images = null;
        public Comms Comms = null;
        public CommonSettings.Files.OpenFileRequestArgs OpenFileRequest = null;
        public bool Version64Bit = false;
        public bool ToolClosingNow = false;
        public bool OpenJobInProgress = false;
        /// <summary>
        /// _isDGS, _ParentID and _machineType are written by SetApp, which may also override the
        /// machine type with "valronia". Until then IsDGS is false, and "N/A" matches none of the
        /// mill, lathe or cut checks.
        /// </summary>
        private bool _isDGS = false;
        private int _ParentID = 0;
        /// <summary>
        /// devices stays null until LoadDevices reads the devices XML file successfully; each
        /// property below that reads it has a fallback for the null case.
        /// </summary>
        private CommonSettings.DGSDevices devices = null;
        /// <summary>
        /// commsType starts as "usb" and is replaced by the loaded devices file, by SetComms or by
        /// the comms menu commands in ToggleSetting.
        /// </summary>
        private string commsType = "usb";
        private string _machineType = "N/A";
        /// <summary>
        /// Caches the parse of devices.Timers made by the first successful GetTimer call.
        /// </summary>
        private int[] _timersArray = null;
        private CommonSettings.JobName jobname = null;
        public bool SaveJobWithImage = false;

        public int ParentID
        {
            get
            {
                return _ParentID;
            }
        }

        public bool IsDGS
        {
            get
            {
                return _isDGS;
            }
        }

        public bool IsDGSMill
        {
            get
            {
                return _machineType == "mill";
            }
        }

        public bool IsDGSLathe
        {
            get
            {
                return _machineType == "lathe";
            }
        }

        public bool IsDGSCutStation
        {
            get
            {
                return _machineType == "cut";
            }
        }

        public bool IsDGSValronia
        {
            get
            {
                if (devices == null)
                    return false;
                // Only a DGSorMCD value of 2 counts as Valronia; any other value, or no devices
                // file, gives false.
                return devices.DGSorMCD == 2;
            }
        }

        public int IsHighRes
        {
            get
            {
                // With no devices file the resolution multiplier is 1, which FingerOffsetMM relies
                // on for its default.
                if (devices == null)
                    return 1;
                return devices.IsHighRes;
            }
        }

        public int FingerOffsetMM
        {
            get
            {
                // The offset is scaled by IsHighRes. With no devices file this is 6 × 1 = 6; with
                // FingerOffsetMM 5 and IsHighRes 2 it is 10.
                if (devices == null)
                    return 6 * IsHighRes;
                return devices.FingerOffsetMM * IsHighRes;
            }
        }

        public int DelayInMilliSeconds
        {
            get
            {
                if (devices == null)
                    return 20;
                return devices.DelayInMilliSeconds;
            }
        }

        public float CutRotationDegrees
        {
            get
            {
                if (devices == null)
                    return 0.0F;
                return devices.CutRotationDegrees;
            }
        }

        public bool IsCutRotationVerticalBoring
        {
            get
            {
                if (devices == null)
                    return false;
                // Compares the stored float rotation with the double 90 through
                // SurveyMaths.isequal instead of ==.
                return SurveyMaths.isequal(devices.CutRotationDegrees, 90D);
            }
        }

        public bool SaveJobAsDXF
        {
            get
            {
                // DXF saving applies only to DGS sessions that are not Valronia, and only while
                // SaveJobWithImage is off.
                return IsDGS && !IsDGSValronia && !SaveJobWithImage;
            }
        }

        public bool IsDGSMeltaDexOnly
        {
            get
            {
                return !IsDGSValronia && IsDGS;
            }
        }

        public bool IsValronia
        {
            get
            {
                // This is exactly the negation of IsDGSMeltaDexOnly, so every session is one or
                // the other: Valronia DGS and every non-DGS session count as Valronia.
                return IsDGSValronia || !IsDGS;
            }
        }

        public bool IsBluetooth
        {
            get
            {
                return (commsType == "bt");
            }
        }

        public bool IsUSB
        {
            get
            {
                return (commsType == "usb");
            }
        }

        public bool IsUsingComms
        {
            get
            {
                // A null, empty or "none" comms type means no comms. Any other string counts as in
                // use, even one for which IsUSB and IsBluetooth both return false.
                return !string.IsNullOrEmpty(commsType) && commsType != "none";
            }
        }

        public bool IsCommsErrorActive
        {
            get
            {
                return true;
            }
        }

        public bool IsErrorSet
        {
            get
            {
                return !string.IsNullOrEmpty(LastErrorId);
            }
        }

        public bool IsTrace
        {
            get
            {
                if (PgmSet == null)
                    return false;
                return PgmSet.IsTrace;
            }
        }

        public bool IsKeyboardArrowShift
        {
            get
            {
                if (devices == null)
                    return false;
                return (devices.KeyboardShift == 1);
            }
        }

        public int RegionIndex
        {
            get
            {
                // Maps the two-letter region to 1–6, with 0 for anything else. RegionByIndex goes
                // the other way from numbers 361–366: 362 gives "IT", and Region "IT" gives 2
                // here. However, 364 gives "EN" rather than "US".
                switch (Region)
                {
                    case "EN":
                        return 1;
                    case "IT":
                        return 2;
                    case "ES":
                        return 3;
                    case "US":
                        return 4;
                    case "CH":
                        return 5;
                    case "DE":
                        return 6;
                    default:
                        return 0;
                }
            }
        }

        public Base.Drawing.Size DrawingSize
        {
            get
            {
                // Without a devices file the drawing area defaults to 1440 × 900, which
                // SetMessagePosition also divides into fifths.
                if (devices == null)
                    return new Base.Drawing.Size(1440, 900); // baseline of 1440 by 900
                return devices.DrawingSize;
            }
        }

        public bool LockDrawingSize
        {
            get
            {
                if (devices == null)
                    return true;
                // Both flags compare the stored string with "1", so any other value, including
                // null, reads as false. A missing devices file reads as true.
                return devices.LockOrScaleRes == "1";
            }
        }

        public bool AllowDrawingToStretch
        {
            get
            {
                if (devices == null)
                    return true;
                return devices.AllowStretch == "1";
            }
        }

        public float TextPosYAdjustNumberPad
        {
            get
            {
                if (devices == null)
                    return 1.0F;
                return devices.TextPosYAdjustNumberPad;
            }
        }

        public float TextPosYAdjustLetterPad
        {
            get
            {
                if (devices == null)
                    return 1.0F;
                return devices.TextPosYAdjustLetterPad;
            }
        }

        public int GetPositionFeedRate
        {
            get
            {
                if (devices == null)
                    return 20;
                return devices.PositionFeedRate;
            }
        }

        /// <summary>
        /// Returns true if the background must be white. Returns false if the background image should be displayed.
        /// </summary>
        public bool IsNoBackground
        {
            get
            {
                if (devices == null)
                    return false;
                return devices.NoBackground == 1;
            }
        }

        public string NextNewJobFilenamePrefix
        {
            get
            {
                if (jobname == null)
                    return "Job"; // backstop if JobName has not been set - DGS or valronia
                return jobname.NewFilePrefix;
            }
        }

        public bool IsCommsActive
        {
            get
            {
                // Checks Comms for null because Dispose clears the reference.
                return Comms != null && Comms.IsActive;
            }
        }


        public AppManager(CommonSettings.CurrentSettings set)
        {
            // The settings object is kept and dereferenced later by SetApp, the ShowAndLog
            // overloads, LogAndClearErrors and CoordinateTextFull, so those need a non-null set.
            PgmSet = set;

            // The registry path joins the two values returned by Base.Platform.Execute under
            // Software, separated by backslashes.
            RegistryPath = "Software\\" + Base.Platform.Execute(Base.Task.CompanyName) + "\\" + Base.Platform.Execute(Base.Task.ProductName);

			Routing = new Routing();
            Comms = new Comms();

            // Images is created in SetApp from CachePath, so CachePath must be set before that
            // call.
            Images = null;
        }

        public void Dispose()
        {
            // Clear runs first because it dereferences Routing and Comms, which are nulled just
            // below. Calling Clear after Dispose would throw NullReferenceException.
            Clear();

            if (Images != null)
                Images.Dispose();

            Routing = null;
            Comms = null;
            Images = null;
            PgmSet = null;
        }

        public void Clear()
        {
            Routing.Clear();
            Comms.Clear();
        }

        public void Start()
        {
            // Start reads the devices file only if SetApp has not already done so, and LoadDevices
            // itself returns without reading while the machine type is empty.
            if (devices == null)
                LoadDevices();
        }

        public void ShowStartMessage()
        {
            if (!string.IsNullOrEmpty(StartMessage))
            {
                // StartMessageCount is static and only counts while a message is pending. The
                // first five calls only increment it, and the sixth shows the message. Once the
                // count reaches 5 it stays there, so a later message is shown on its first call.
                if (StartMessageCount < 5)
                {
                    ++StartMessageCount;
                }else
                {
                    // The text is copied so the field can be cleared before the message box is
                    // shown.
                    string msg1 = StartMessage;

                    StartMessage = null; // don't forget to clear the message.
                    Base.MessageBox.Show(msg1, PDN_Resources.GetProductNameBare());
                }
            }
        }
        /// <summary>
        /// SetApp() should be called after a project is loaded.
        /// It will create and load the devices and name files if they have not yet been loaded.
        /// </summary>
        public void SetApp(int parentID, bool dgs, string machineType)
        {
            // The project identity is recorded first because LoadDevices and LoadJobName skip
            // reading while _machineType is empty. A null or empty machineType leaves both files
            // unread and every device property at its default.
            _ParentID = parentID;

            _isDGS = dgs;
            _machineType = machineType;

            // Images and devices are each created once; later SetApp calls keep the existing
            // objects even if the machine type changes.
            if (Images == null)
                Images = new Base.Images.ImageManager(CachePath);

            if (devices == null)
                LoadDevices();

            // Only runs after devices are loaded, since IsDGSValronia is false while devices is
            // null. The "valronia" value then makes IsDGSMill, IsDGSLathe and IsDGSCutStation all
            // false.
            if (IsDGSValronia)
                _machineType = "valronia";

            if (jobname == null)
                LoadJobName();

            // A new OpenFileRequestArgs is built from the dgs argument on every call.
            OpenFileRequest = new CommonSettings.Files.OpenFileRequestArgs(dgs);

            // These flags are copied after devices has loaded, so IsDGSValronia reflects the file.
            // LoadDevices may also have copied the file's trace flag into PgmSet, which then flows
            // into IsDiagnosticTrace.
            PgmSet.IsDgs = _isDGS;
            PgmSet.IsDGSValronia = IsDGSValronia;

            IsDiagnosticTrace = PgmSet.IsTrace;
        }

        public void SetComms(string comms)
        {
            // A null or empty argument keeps the current comms type.
            if (!string.IsNullOrEmpty(comms))
                commsType = comms;
        }

        public void SetLastError(string id)
        {
            LastErrorId = id;
            // This overload also clears any path left by the two-argument SetLastError.
            LastErrorPath = "";
        }

        public void SetKeyboardShift(bool on)
        {
            // Both setters change only the in-memory devices object and do nothing when no devices
            // file is loaded. SaveDevices must be called to persist them.
            if (devices != null)
                devices.KeyboardShift = on ? 1 : 0;
        }

        public void SetCutRotationDegrees(int degrees)
        {
            if (devices != null)
                devices.CutRotationDegrees = degrees;
        }

        private int _messageStartX = 200;
        private int _messageStartY = 200;

        public int MessageStartX
        {
            get { return _messageStartX; }
        }

        public int MessageStartY
        {
            get { return _messageStartY; }
        }

        public void SetMessagePosition()
        {
            // Places the message one fifth across and one fifth down.
            SetMessagePosition(1);
        }
        public void SetMessagePosition(int fifthsHeight)
        {
            // Places the message one fifth across and fifthsHeight fifths down.
            SetMessagePosition(1, fifthsHeight);
        }

        public void SetMessagePosition(int fifthsX, int fifthsY)
        {
            Base.Drawing.Size size = DrawingSize;

            // Integer division runs before the multiplication, so each dimension is first cut to
            // whole fifths. With the default 1440 × 900 and arguments (1, 3) the start is (288,
            // 540), and a width of 1442 still gives 288 per fifth.
            _messageStartX = size.Width / 5 * fifthsX;
            _messageStartY = size.Height / 5 * fifthsY;
        }


        public void LogAndClearErrors(string reason)
        {
            // Writes the current error id and path with the reason, then clears both, so call it
            // before setting a new error.
            PgmSet.ConsoleMng.WriteLine(LastErrorId + " " + LastErrorPath + " " + reason);

            ClearErrors();
        }

        public void ClearErrors()
        {
            LastErrorId = "";
            LastErrorPath = "";
        }

        public void SetLastError(string id, string path)
        {
            LastErrorId = id;
            LastErrorPath = path;
        }

        private void LoadJobName()
        {
            // Reading is skipped until SetApp has supplied a machine type. A missing or unreadable
            // file leaves jobname null, and NextNewJobFilenamePrefix and GetNextFileNumber then
            // use their fallbacks.
            if (string.IsNullOrEmpty(_machineType))
                return;

            string name = Utility.GetConfigJobNameFileName(PgmSet);
            if (System.IO.File.Exists(name))
            {
                try
                {
                    jobname = ObjectXMLSerializer<CommonSettings.JobName>.Load(name, SerializedFormat.Document, null);
                }
                catch
                { }
            }
        }

        public void SaveJobName()
        {
            string name = Utility.GetConfigJobNameFileName(PgmSet);
            // Only an existing file is rewritten; this method never creates the job-name file, and
            // any exception is discarded.
            if (System.IO.File.Exists(name) && jobname != null)
            {
                try
                {
                    // When the JobName object returns true for "IsFirstTime", the existing XML is
                    // backed up before it is overwritten. After the save, "SetFirstTime" is passed
                    // to it.
                    if (jobname.ToggleSetting("IsFirstTime"))
                        Utility.BackupExistingXMLFile(name);

                    ObjectXMLSerializer<CommonSettings.JobName>.Save(jobname, name, SerializedFormat.Document, null);
                    jobname.ToggleSetting("SetFirstTime");
                }
                catch
                {
                }
            }
        }

        private void LoadDevices()
        {
            if (string.IsNullOrEmpty(_machineType))
                return;

            string name = Utility.GetConfigDevicesFileName(PgmSet);
            if (System.IO.File.Exists(name))
                try
                {
                    // On success the file's trace flag is copied into PgmSet and its comms type
                    // replaces the current one. If Load throws, devices stays null and commsType
                    // keeps its previous value.
                    devices = ObjectXMLSerializer<CommonSettings.DGSDevices>.Load(name, SerializedFormat.Document, null);
                    if (PgmSet != null)
                        PgmSet.IsTrace = devices.IsTrace;
                    commsType = devices.Comms;
                }
                catch
                {
                }
        }

        public void SaveDevices()
        {
            if (string.IsNullOrEmpty(_machineType))
                return;

            string name = Utility.GetConfigDevicesFileName(PgmSet);
            if (System.IO.File.Exists(name))
                try
                {
                    // Like SaveJobName, this rewrites an existing file only and discards any
                    // exception.
                    ObjectXMLSerializer<CommonSettings.DGSDevices>.Save(devices, name, SerializedFormat.Document, null);
                }
                catch
                {
                }
        }

        public bool ToggleSetting(string cmd)
        {
            // The result is false for every command, so callers cannot learn from it whether
            // anything changed. Unknown commands are ignored.
            switch(cmd)
            {
                case "Set.Number":
                    // Set.Number is only passed to the JobName object, while Increase.Number is
                    // also saved to the job-name file at once.
                    if (jobname != null)
                        jobname.ToggleSetting(cmd);
                    break;
                case "Increase.Number":
                    if (jobname != null)
                    {
                        jobname.ToggleSetting(cmd);
                        SaveJobName();
                    }
                    break;
                // These three cases write to devices, so they do nothing unless the device file
                // has loaded. The field and the saved file are updated together.
                case "Menu.300.330": //MENUID.MENU_COMMS_USB
                    if (devices == null)
                        break;
                    commsType = devices.Comms = "usb";
                    SaveDevices();
                    break;
                case "Menu.300.331": //MENUID.MENU_COMMS_BLUETOOTH
                    if (devices == null)
                        break;
                    commsType = devices.Comms = "bt";
                    SaveDevices();
                    break;
                case "Menu.300.332": //MENUID.MENU_COMMS_DISCONNECT
                    if (devices == null)
                        break;
                    commsType = devices.Comms = "none";
                    SaveDevices();
                    break;
            }
            return false;
        }

        public int GetNextFileNumber(bool increase)
        {
            // 101 is returned when no job-name file is loaded, whatever increase says. Otherwise
            // the JobName object supplies the number, and an increase is saved straight away.
            int next = 101;
            if (jobname != null)
            {
                next = jobname.GetNextFileNumber(increase);
                if (increase)
                    SaveJobName();
            }
            return next;
        }

        public void SetNextFileNumber(int num)
        {
            if (jobname != null)
                jobname.SetNextFileNumber(num);
        }

        public FontManager GetFontManager()
        {
            // The platform font manager gets the device's font height and Y-axis shifts, or zero
            // shifts when no devices file is loaded.
            FontManager manager = Base.Platform.GetFontManager();

            if (devices != null)
                manager.SetShifts(devices.FontHeightAdjust, devices.FontAxisYShift);
            else
                manager.SetShifts(0.0F, 0.0F);

            return manager;
        }

        public int Show(string messageOrMessageId)
        {
            return Base.MessageBox.Show(PDN_Resources.GetStringNeverEmpty(messageOrMessageId));
        }

        public int ShowAndLog(string messageOrMessageId)
        {
            return ShowAndLog(messageOrMessageId, true);
        }

        public int ShowAndLog(string messageOrMessageId, bool showNow)
        {
            string strMessage = PDN_Resources.GetStringNeverEmpty(messageOrMessageId);

            // With showNow false the message is only logged. It goes through PgmSet.SendMessage in
            // both cases, with the "Log.Message" tag and the text each passed through
            // GetValidSendMessageString. The -1 return is fixed.
            if(showNow)
                Base.MessageBox.Show(strMessage);

            PgmSet.SendMessage(74, Utility.GetValidSendMessageString("Log.Message") + Utility.GetValidSendMessageString(strMessage), 100);

            return -1;
        }

        public int ShowAndLog(Exception ex)
        {
            return ShowAndLog(ex, "n/a");
        }

        public int ShowAndLog(Exception ex, string sourceClass)
        {
            // The exception overload shows the message with the source class in brackets, logs
            // only ex.Message, then hands the exception to ProgramException.UnhandledException.
            Base.MessageBox.Show(ex.Message + " (" + sourceClass + ")");

            PgmSet.SendMessage(74, Utility.GetValidSendMessageString("Log.Message") + Utility.GetValidSendMessageString(ex.Message), 100);

            ProgramException.UnhandledException(ex, true);

            return -1;
        }

        public string CoordinateTextFull(double data)
        {
            // MeltaDex-only sessions use the default coordinate format; all others pass 3 as the
            // second argument.
            if(IsDGSMeltaDexOnly)
                return PgmSet.CoordinateText(data);

            return PgmSet.CoordinateText(data, 3);
        }

        public static bool IsDrawingOrBuildLocked()
        {
            // These helpers only read the flags, so the answer can change before the caller acts
            // on it. This one adds BuildLock to the two flags IsDrawingLocked checks.
            if (DrawLock == 1 || OffScreenBitmapLock == 1 || BuildLock == 1)
                return true;

            return false;
        }

        public static bool IsDrawingLocked()
        {
            if (DrawLock == 1 || OffScreenBitmapLock == 1)
                return true;

            return false;
        }
        public static bool IsBuildLocked()
        {
            if (BuildLock == 1)
                return true;

            return false;
        }

        public static bool IsMandrelRefreshLocked()
        {
            if (MandrelRefreshLock == 1)
                return true;

            return false;
        }

        public static bool IsSetStateLocked()
        {
            if (SetStateLock == 1)
                return true;

            return false;
        }

        public static bool LockSetState(bool lockNow)
        {
            // Unlike the other lock methods, this sets or clears the flag at once without checking
            // whether it was already held, and always returns true.
            if (lockNow)
            {
                System.Threading.Interlocked.Exchange(ref SetStateLock, 1);
            }
            else
            {
                System.Threading.Interlocked.Exchange(ref SetStateLock, 0);
            }

            return true;
        }

        /// <summary>
        /// Tries up to 10 times, pumping events for 10 units between tries. If every try fails, it
        /// returns false and leaves the lock held by the other caller.
        /// </summary>
        public static bool LockOffScreenBitmap(bool lockNow)
        {
            if (lockNow)
            {
                int i = 0;
                for (i = 0; i < 10; ++i)
                {
                    // Interlocked.Exchange writes 1 and returns the previous value. 0 means this
                    // call took the lock; 1 means another caller holds it and the loop pumps
                    // events and tries again.
                    if (System.Threading.Interlocked.Exchange(ref OffScreenBitmapLock, 1) == 0)
                    {
                        break;
                    }
                    else
                    {
                        Base.Platform.DoEvents(10);
                    }
                }

                if (i == 10)
                {
                    return false;
                }
            }
            else
            {
                // Release writes 0 without checking which caller took the lock, so each successful
                // lock call needs exactly one matching release.
                System.Threading.Interlocked.Exchange(ref OffScreenBitmapLock, 0);
            }

            return true;
        }

        public static bool LockOffScreenImagesBitmap(bool lockNow)
        {
            if (lockNow)
            {
                int i = 0;
                for (i = 0; i < 10; ++i)
                {
                    if (System.Threading.Interlocked.Exchange(ref OffScreenImagesBitmapLock, 1) == 0)
                    {
                        break;
                    }
                    else
                    {
                        Base.Platform.DoEvents(10);
                    }
                }

                if (i == 10)
                {
                    System.Threading.Interlocked.Exchange(ref OffScreenImagesBitmapLock, 0);
                    return false;
                }
            }
            else
            {
                System.Threading.Interlocked.Exchange(ref OffScreenImagesBitmapLock, 0);
            }

            return true;
        }

        // Added for debug logging on android
        public static System.Collections.ArrayList LogData = new System.Collections.ArrayList();
        /// <summary>
        /// Reset whenever loglx_Dump empties LogData.
        /// </summary>
        public static DateTime LogDateTime = DateTime.Now; // Relative time to add to LogData entries
        public static System.Threading.SpinLock BuildSpinlock = new System.Threading.SpinLock();

        // Lock during BuildGraphics.
        public static bool LockBuild(bool lockNow)
        {
            if (lockNow)
            {
                int i = 0;
                // Builds wait longer than the off-screen bitmaps: up to 100 tries with
                // DoEvents(10) between, against 10 tries.
                for (i = 0; i < 100; ++i)
                {
                    if (System.Threading.Interlocked.Exchange(ref BuildLock, 1) == 0)
                    {
                        loglx(">>lock: -ON- BUILD thr: " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());
                        ++BuildCount;
                        break;
                    }
                    else
                    {
                        loglx(">>lock: WAIT BUILD thr: " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());
                        Base.Platform.DoEvents(10);
                    }
                }

                // i equals 100 only when the loop ran out without a break. The flag is then left
                // to whoever holds it.
                if (i == 100)
                {
                    loglx(">>lock: -OFF BUILD thr: " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());
                    return false;
                }
            }
            else
            {
                System.Threading.Interlocked.Exchange(ref BuildLock, 0);
            }

            return true;
        }

        public static bool LockMandrelRefresh(bool lockNow)
        {
            if (lockNow)
            {
                int i = 0;
                // Also increments BuildCount on success, so the counter covers both builds and
                // mandrel refreshes.
                for (i = 0; i < 100; ++i)
                {
                    if (System.Threading.Interlocked.Exchange(ref MandrelRefreshLock, 1) == 0)
                    {
                        ++BuildCount;
                        break;
                    }
                    else
                    {
                        Base.Platform.DoEvents(10);
                    }
                }

                if (i == 100)
                {
                    System.Threading.Interlocked.Exchange(ref MandrelRefreshLock, 0);
                    return false;
                }
            }
            else
            {
                System.Threading.Interlocked.Exchange(ref MandrelRefreshLock, 0);
            }

            return true;
        }

        public static void WaitIfMandrelRefreshLocked()
        {
            int i = 0;
            // Waits at most 11 rounds: i runs from 0 to 10 with a DoEvents(10) each, and at i = 11
            // the loop breaks. Nothing is returned, so the caller carries on even if the flag is
            // still held.
            while (IsMandrelRefreshLocked())
            {
                if (i > 10)
                    break;
                loglx(">>lock: WAIT Mand Thread: " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());
                Base.Platform.DoEvents(10);
                ++i;
            }
        }


        public static void WaitIfDrawingOrBuildLocked()
        {
            int i = 0;
            // Uses the same bounded wait as WaitIfMandrelRefreshLocked, over the draw, off-screen
            // bitmap and build flags.
            while (IsDrawingOrBuildLocked())
            {
                if (i > 10)
                    break;
                loglx(">>lock: WAIT DrBu thr: " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());
                Base.Platform.DoEvents(10);
                ++i;
            }
        }

        public static bool LockDraw(bool lockNow)
        {
            if (lockNow)
            {
                int i = 0;
                for (i = 0; i < 100; ++i)
                {
                    if (System.Threading.Interlocked.Exchange(ref DrawLock, 1) == 0)
                    {
                        loglx(">>lock: -ON- DRAW thr: " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());
                        break;
                    }
                    else
                    {
                        Base.Platform.DoEvents(10);
                        loglx(">>lock: WAIT DRAW thr: " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());
                    }
                }

                if (i == 100)
                {
                    System.Threading.Interlocked.Exchange(ref DrawLock, 0);
                    return false;
                }
            }
            else
            {
                System.Threading.Interlocked.Exchange(ref DrawLock, 0);
                loglx(">>lock: -OFF DRAW thr: " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());
            }

            return true;
        }

        public static void loglx(string data)
        {
        }

        public static string[] loglx_Dump()
        {
            logl(" ");
            log(" ");

            string[] aryOut = null;

            // Returns null rather than an empty array when nothing is stored. Otherwise it waits
            // briefly for the draw and build locks, then copies LogData, clears it and restarts
            // LogDateTime, so each entry is returned once.
            if (LogData.Count > 0)
            {
                WaitIfDrawingOrBuildLocked();
                aryOut = new string[LogData.Count];
                LogData.CopyTo(aryOut);
                LogData.Clear();
                LogDateTime = DateTime.Now;
                return aryOut;
            }
            return null;
        }

        public static void log(string data)
        {
        }

        public static void logl(string data)
        {
        }

        public static void logn(string data, double doubledata)
        {
        }

        public static void logo(string data, object objectdata)
        {
        }

        public static bool IsOdd(int value)
        {
            // Uses != 0 rather than == 1, so negative odd numbers also count: -3 % 2 is -1.
            return value % 2 != 0;
        }



        public void UnhandledException(Exception ex)
        {
            UnhandledException(ex, "N/A");
        }

        public void UnhandledException(Exception ex, string where)
        {
            // The exception is reported first; the console line is written only when PgmSet is
            // available.
            ProgramException.UnhandledException(ex, true);

            if (PgmSet != null)
                PgmSet.ConsoleMng.WriteLineAlways(where + " <==> " + ex.Message, true);
        }

        /// <summary>
        /// Counter for ShowStartMessage; nothing shown resets it.
        /// </summary>
        public static int StartMessageCount = 0;

        internal string RegionByIndex(int pick)
        {
            switch(pick)
            {
                case 361:
                    return "EN";
                case 362:
                    return "IT";
                case 363:
                    return "ES";
                case 364:
                    return "EN"; // Don't include
                case 365:
                    return "CH";
                case 366:
                    return "DE";
                default:
                    return "EN";
            }
        }

        internal int GetTimer(CommonSettings.CSconstants.TickTimerType timers)
        {
            return GetTimer((int)timers);
        }

        internal int GetTimer(int timersType)
        {
            if (devices != null)
            {
                // devices.Timers is split on '-', space and ':' and cached on the first call, so
                // later edits to the string are not seen. If the parse yields null, it is retried
                // on the next call.
                if (_timersArray == null)
                    _timersArray = StringTools.StringToIntArray(devices.Timers, new char[] { '-', ' ', ':' });
                if (_timersArray != null)
                {
                    // An index past the end of the parsed array, or no devices file, gives 50. If
                    // three values were parsed, GetTimer(3) returns 50.
                    if (_timersArray.Length > timersType)
                        return _timersArray[timersType];
                }
            }
            return 50;
        }

        internal void GetTimers(int[] TicksEndPoint)
        {
            // Fills indexes 0 to 3, so TicksEndPoint needs at least 4 elements; each entry falls
            // back to 50 on its own.
            for (int i = 0; i < 4; ++i)
                TicksEndPoint[i] = GetTimer(i);
        }
    } // End class AppManager
} // End namespace DrawTools.App
