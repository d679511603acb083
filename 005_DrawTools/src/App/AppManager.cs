/*
 * AppManager holds the running app's state: the settings object, machine-type flags, a device
 * record and a job-name record read from XML files, error fields, and static integer flags used as
 * try-locks around drawing, building and refresh. SetApp records the machine type and then loads
 * the device and job-name files. Until the device file loads, each device-backed property returns
 * a fixed default. The Lock methods swap the static flags with Interlocked.Exchange in a bounded
 * retry loop and pump events between tries. Comms counts incoming data reads and status changes,
 * and keeps the last x/y/z tick values; AppManager reports its pause state through IsCommsActive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Base;
using JaltaRa;

using Base.Images;
using Base.Drawing;
using CommonSettings;
using CommonSettings.Files;
using ResourcesBase;

namespace DrawTools.App
{
    /// <summary>
    /// Owns a Routing, a Comms and an ImageManager that may be null. Dispose clears the first two,
    /// disposes the image manager and then nulls every reference including PgmSet, so no instance
    /// member that reaches those objects can be used afterwards.
    /// </summary>
    public class AppManager : System.IDisposable
    {
        #region Variables

        public static bool IsPointDrawAttributesOn = false;
        public static bool IsPointDrawCoordsOn = false;
        public static bool IsPointDrawZeroSymbolOnly = false;

        /// <summary>
        /// A pending message for ShowStartMessage, which shows it on its sixth call and then sets
        /// it back to null.
        /// </summary>
        public static string StartMessage = null;

        public static bool IsStarted = false;
        public static bool IsDiagnosticTrace = false;
        public static bool IsZeroAllAllowed = false;
        public static bool IsCutStatsShowEnabled = false;
        public static bool IsConfigSaveOn = false;

        public bool FastDraw = true;
        public bool CheckResources = true;

        public CurrentSettings PgmSet;
        public Routing Routing;
        public string RegistryPath = "";
        public string CachePath = "";
        public string LastErrorPath = "";
        public string LastErrorId = "";

        public ImageManager Images = null;
        public Comms Comms;

        public OpenFileRequestArgs OpenFileRequest;

        public string ConfigProfile = "DGS";
        public bool Version64Bit = false;

        public bool ToolClosingNow = false;
        public bool OpenJobInProgress = false;

        public DateTime LastSaveDateTime = DateTime.Now;
        public bool SaveJobWithImage = false;

        public string Region = "EN";

        /// <summary>
        /// Each lock flag is 0 when free and 1 when held. The Lock methods change them only through
        /// Interlocked.Exchange, while the Is...Locked checks read them directly.
        /// </summary>
        public static int OffScreenBitmapLock = 0;
        public static int OffScreenImagesBitmapLock = 0;
        public static int BuildLock = 0;
        /// <summary>
        /// Incremented with a plain ++ each time LockBuild or LockMandrelRefresh takes its lock;
        /// nothing in this class resets it.
        /// </summary>
        public static int BuildCount = 0;
        public static int DrawLock = 0;
        public static int MandrelRefreshLock = 0;
        public static int SetStateLock = 0;

        public static SpinLock BuildSpinlock = new SpinLock();

        // Debugging
        public static ArrayList LogData = new ArrayList();
        /// <summary>
        /// Set to the current time whenever loglx_Dump empties LogData.
        /// </summary>
        public static DateTime LogDateTime = DateTime.Now;
        /// <summary>
        /// Counts the ShowStartMessage calls that were held back; it is not reset when the message
        /// is finally shown.
        /// </summary>
        public static int StartMessageCount = 0;

        #endregion

        #region Construct/Destruct

        /// <summary>
        /// RegistryPath is built as Software\&lt;team&gt;\&lt;short name&gt; from two Platform
        /// queries. Images stays null until SetApp creates it, and SetApp reads CachePath only at
        /// that moment.
        /// </summary>
        public AppManager(CurrentSettings set)
        {
            PgmSet = set;

            RegistryPath = "Software\\" + Platform.Execute(Task.GetProductTeam) + "\\" + Platform.Execute(Task.GetProductShortName);

            Routing = new Routing();
            Comms = new Comms();

            Images = null;
        }

        /// <summary>
        /// Clear runs first because it calls into Routing and Comms, which are nulled right after.
        /// </summary>
        public void Dispose()
        {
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

        /// <summary>
        /// Loads the device file only once; later calls do nothing while devices is non-null. It
        /// uses the current machine type, which is "N/A" until SetApp changes it.
        /// </summary>
        public void Start()
        {
            if (devices == null)
                LoadDevices();
        }
        /// <summary>
        /// While a message is pending, the first five calls only count up and the sixth call shows
        /// it. The message is copied and the static cleared before the box opens, so any call made
        /// while the box is open finds nothing pending.
        /// </summary>
        public void ShowStartMessage()
        {
            if (!String.IsNullOrEmpty(AppManager.StartMessage))
            {
                if (AppManager.StartMessageCount < 5)
                {
                    AppManager.StartMessageCount++;
                    return;
                }
                string copy = AppManager.StartMessage;

                AppManager.StartMessage = null;
                Base.MessageBox.Show(copy, ResourcesBase.PDN_Resources.GetProductNameBare());
            }
        }

        #endregion

        #region Start/Clear

        public int ParentID
        {
            get { return this._ParentID; }
        }
        public bool IsDGS
        {
            get { return this._isDGS; }
        }
        /// <summary>
        /// These three compare _machineType to exact lowercase strings. Once SetApp has replaced
        /// the type with "valronia", all three return false.
        /// </summary>
        public bool IsDGSMill
        {
            get { return (this._machineType == "mill"); }
        }
        public bool IsDGSLathe
        {
            get { return (this._machineType == "lathe"); }
        }
        public bool IsDGSCutStation
        {
            get { return (this._machineType == "cut"); }
        }
        /// <summary>
        /// True only after the device file has loaded with DGSorMCD equal to 2; false while devices
        /// is null.
        /// </summary>
        public bool IsDGSValronia
        {
            get
            {
                if (devices == null)
                    return false;

                return (devices.DGSorMCD == 2);
            }
        }
        /// <summary>
        /// An int used as a multiplier, as FingerOffsetMM shows, rather than a flag; it is 1
        /// without devices.
        /// </summary>
        public int IsHighRes
        {
            get
            {
                if (devices == null)
                    return 1;

                return devices.IsHighRes;
            }
        }
        /// <summary>
        /// Scaled by IsHighRes. With no devices it returns 6 * 1 = 6; with a device offset of 6 and
        /// IsHighRes 2 it returns 12.
        /// </summary>
        public int FingerOffsetMM
        {
            get
            {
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
                    return 0.0f;

                return devices.CutRotationDegrees;
            }
        }
        /// <summary>
        /// Compares the float rotation to 90 through SurveyMaths.isequal rather than with ==.
        /// </summary>
        public bool IsCutRotationVerticalBoring
        {
            get
            {
                if (devices == null)
                    return false;

                return SurveyMaths.isequal(devices.CutRotationDegrees, 90);
            }
        }

        /// <summary>
        /// Example: IsDGS true, devices loaded with DGSorMCD 1 and SaveJobWithImage false gives
        /// true; setting SaveJobWithImage makes it false.
        /// </summary>
        public bool SaveJobAsDXF
        {
            get { return (this.IsDGS && (!this.IsDGSValronia) && (!this.SaveJobWithImage)); }
        }
        public bool IsDGSMeltaDexOnly
        {
            get { return (!this.IsDGSValronia && this.IsDGS); }
        }
        /// <summary>
        /// The exact complement of IsDGSMeltaDexOnly: true for every non-DGS app and for a DGS app
        /// whose devices report DGSorMCD 2.
        /// </summary>
        public bool IsValronia
        {
            get { return (this.IsDGSValronia || (!this.IsDGS)); }
        }

        public bool IsBluetooth
        {
            get { return this.commsType == "bt"; }
        }
        public bool IsUSB
        {
            get { return this.commsType == "usb"; }
        }
        /// <summary>
        /// commsType starts as "usb", so this is true before any device file or SetComms call. Only
        /// null, empty or "none" turn it off.
        /// </summary>
        public bool IsUsingComms
        {
            get { return (!string.IsNullOrEmpty(commsType) && this.commsType != "none"); }
        }
        /// <summary>
        /// Comms starts paused, so this stays false until Comms_Resume is called.
        /// </summary>
        public bool IsCommsActive
        {
            get { return (this.Comms != null && this.Comms.IsActive); }
        }

        public bool IsCommsErrorActive
        {
            get { return true; }
        }


        /// <summary>
        /// Depends on LastErrorId alone; LastErrorPath is not checked.
        /// </summary>
        public bool IsErrorSet
        {
            get { return (!String.IsNullOrEmpty(LastErrorId)); }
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

        /// <summary>
        /// Maps Region to 1 through 6 in the order EN, IT, ES, US, CH, DE. Any other text,
        /// including lowercase codes, gives 0.
        /// </summary>
        public int RegionIndex
        {
            get
            {
                if (this.Region == "EN") return 1;
                if (this.Region == "IT") return 2;
                if (this.Region == "ES") return 3;
                if (this.Region == "US") return 4;
                if (this.Region == "CH") return 5;
                if (this.Region == "DE") return 6;

                return 0;
            }
        }


        /// <summary>
        /// SetMessagePosition reads this value, so without devices its fifths are taken from 1440 x
        /// 900.
        /// </summary>
        public Size DrawingSize
        {
            get
            {
                if (devices == null)
                    return new Size(1440, 900);

                return devices.DrawingSize;
            }
        }
        /// <summary>
        /// The device fields are strings compared to "1", so any other text, "true" included, reads
        /// as false. Without devices both this and AllowDrawingToStretch return true.
        /// </summary>
        public bool LockDrawingSize
        {
            get
            {
                if (devices == null)
                    return true;

                return (devices.LockOrScaleRes == "1");
            }
        }
        public bool AllowDrawingToStretch
        {
            get
            {
                if (devices == null)
                    return true;

                return (devices.AllowStretch == "1");
            }
        }
        public float TextPosYAdjustNumberPad
        {
            get
            {
                if (devices == null)
                    return 1.0f;

                return devices.TextPosYAdjustNumberPad;
            }
        }
        public float TextPosYAdjustLetterPad
        {
            get
            {
                if (devices == null)
                    return 1.0f;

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
        public bool IsNoBackground
        {
            get
            {
                if (devices == null)
                    return false;

                return (devices.NoBackground == 1);
            }
        }

        /// <summary>
        /// Falls back to "Job" when no job-name file has loaded.
        /// </summary>
        public string NextNewJobFilenamePrefix
        {
            get
            {
                if (jobname == null)
                    return "Job";

                return jobname.NewFilePrefix;
            }
        }


        /// <summary>
        /// Both coordinates stay at 200 until one of the SetMessagePosition overloads runs.
        /// </summary>
        public int MessageStartX
        {
            get { return this._messageStartX; }
        }
        public int MessageStartY
        {
            get { return this._messageStartY; }
        }


        /// <summary>
        /// Order matters here. The machine type must be set before LoadDevices and LoadJobName,
        /// because both return early on an empty type. IsDGSValronia can only be true after devices
        /// have loaded, and it then replaces the type with "valronia". PgmSet must not be null.
        /// </summary>
        public void SetApp(int parentID, bool dgs, string machineType)
        {
            this._ParentID = parentID;
            this._isDGS = dgs;
            this._machineType = machineType;

            // Images is created only once, so a later change to CachePath does not reach the
            // existing ImageManager.
            if (Images == null)
                Images = new ImageManager(CachePath);

            if (devices == null)
                LoadDevices();

            if (this.IsDGSValronia)
                this._machineType = "valronia";

            if (this.jobname == null)
                LoadJobName();

            // Replaced on every SetApp call, whereas Images, devices and jobname are created only
            // when they are still null.
            OpenFileRequest = new OpenFileRequestArgs(dgs);

            PgmSet.IsDgs = _isDGS;
            PgmSet.IsDGSValronia = IsDGSValronia;

            // PgmSet.IsTrace may just have been overwritten from the device file by LoadDevices,
            // so the static flag follows the file's value when one loaded.
            AppManager.IsDiagnosticTrace = PgmSet.IsTrace;
        }
        /// <summary>
        /// Null or empty input leaves the current comms type unchanged.
        /// </summary>
        public void SetComms(string comms)
        {
            if (!string.IsNullOrEmpty(comms))
                this.commsType = comms;
        }
        /// <summary>
        /// This overload also empties LastErrorPath, unlike the two-argument form, which sets it.
        /// </summary>
        public void SetLastError(string id)
        {
            this.LastErrorId = id;
            this.LastErrorPath = "";
        }
        /// <summary>
        /// Changes only the in-memory device record; nothing reaches the file until SaveDevices
        /// runs. It does nothing when devices is null.
        /// </summary>
        public void SetKeyboardShift(bool on)
        {
            if (devices != null)
                devices.KeyboardShift = on ? 1 : 0;
        }
        /// <summary>
        /// Like SetKeyboardShift, this changes only the loaded record and is ignored when devices
        /// is null.
        /// </summary>
        public void SetCutRotationDegrees(int degrees)
        {
            if (devices != null)
                devices.CutRotationDegrees = degrees;
        }

        public void SetMessagePosition()
        {
            SetMessagePosition(1, 1);
        }
        public void SetMessagePosition(int fifthsHeight)
        {
            SetMessagePosition(1, fifthsHeight);
        }
        /// <summary>
        /// Integer division happens before the multiply, so remainders are lost. For 1440 x 900
        /// with (1, 2), X is 288 and Y is 180 * 2 = 360. The shorter overloads fix X, or both
        /// values, at one fifth.
        /// </summary>
        public void SetMessagePosition(int fifthsX, int fifthsY)
        {
            Size si = this.DrawingSize;

            this._messageStartX = (si.Width / 5) * fifthsX;
            this._messageStartY = (si.Height / 5) * fifthsY;
        }


        /// <summary>
        /// Writes the id, path and reason separated by spaces, then empties both error fields so
        /// IsErrorSet turns false. PgmSet must not be null.
        /// </summary>
        public void LogAndClearErrors(string reason)
        {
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

        #endregion

        #region Configuration

        /// <summary>
        /// A missing file or any load exception leaves jobname null, and the job-number methods
        /// then fall back to their defaults.
        /// </summary>
        private void LoadJobName()
        {
            if (String.IsNullOrEmpty(_machineType))
                return;

            string filename = Utility.GetConfigJobNameFileName(PgmSet);

            if (!File.Exists(filename))
                return;

            try
            {
                jobname = ObjectXMLSerializer<JobName>.Load(filename);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Only rewrites a file that already exists; it never creates one, and it does nothing
        /// while jobname is null. The IsFirstTime check and the backup happen before the write, so
        /// the backup holds the previous contents. Exceptions are swallowed.
        /// </summary>
        public void SaveJobName()
        {
            string filename = Utility.GetConfigJobNameFileName(PgmSet);

            if (!File.Exists(filename))
                return;
            if (jobname == null)
                return;

            try
            {
                if (jobname.ToggleSetting("IsFirstTime"))
                    Utility.BackupExistingXMLFile(filename);

                ObjectXMLSerializer<JobName>.Save(jobname, filename);

                jobname.ToggleSetting("SetFirstTime");
            }
            catch
            {
            }
        }
        /// <summary>
        /// On success it copies the device file's trace flag into PgmSet and replaces commsType
        /// with the file's Comms value. A missing file or a failed load leaves devices null, so
        /// each device-backed property keeps its fixed default.
        /// </summary>
        private void LoadDevices()
        {
            if (String.IsNullOrEmpty(_machineType))
                return;

            string filename = Utility.GetConfigDevicesFileName(PgmSet);

            if (!File.Exists(filename))
                return;

            try
            {
                devices = ObjectXMLSerializer<DGSDevices>.Load(filename);

                if (PgmSet != null)
                    PgmSet.IsTrace = devices.IsTrace;

                this.commsType = devices.Comms;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Has the same guards as SaveJobName: it needs a non-empty machine type and an existing
        /// file, and it swallows any exception.
        /// </summary>
        public void SaveDevices()
        {
            if (String.IsNullOrEmpty(_machineType))
                return;

            string filename = Utility.GetConfigDevicesFileName(PgmSet);

            if (!File.Exists(filename))
                return;

            try
            {
                ObjectXMLSerializer<DGSDevices>.Save(devices, filename);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Always returns false, whatever the command, and unknown commands do nothing.
        /// "Set.Number" changes jobname in memory only, while "Increase.Number" saves the file
        /// straight away.
        /// </summary>
        public bool ToggleSetting(string cmd)
        {
            switch (cmd)
            {
                case "Set.Number":
                    if (jobname == null)
                        break;

                    jobname.ToggleSetting(cmd);
                    break;

                case "Increase.Number":
                    if (jobname == null)
                        break;

                    jobname.ToggleSetting(cmd);
                    SaveJobName();
                    break;

                // These menu cases write to devices, so they do nothing unless the device file
                // has loaded.
                case "Menu.300.330":
                    if (devices == null)
                        break;

                    // The chained assignment updates commsType and the device record together
                    // before the file is written.
                    this.commsType = devices.Comms = "usb";
                    SaveDevices();
                    break;

                case "Menu.300.331":
                    if (devices == null)
                        break;

                    this.commsType = devices.Comms = "bt";
                    SaveDevices();
                    break;

                case "Menu.300.332":
                    if (devices == null)
                        break;

                    this.commsType = devices.Comms = "none";
                    SaveDevices();
                    break;
            }

            return false;
        }
        /// <summary>
        /// Returns 101 when no job-name file has loaded. Only a call with increase set writes the
        /// file; a plain read leaves the file as it is.
        /// </summary>
        public int GetNextFileNumber(bool increase)
        {
            int num = 101;

            if (jobname != null)
            {
                num = jobname.GetNextFileNumber(increase);

                if (increase)
                    SaveJobName();
            }

            return num;
        }
        /// <summary>
        /// Changes the number in memory only; it reaches disk on the next SaveJobName or increasing
        /// GetNextFileNumber.
        /// </summary>
        public void SetNextFileNumber(int num)
        {
            if (jobname != null)
                jobname.SetNextFileNumber(num);
        }

        /// <summary>
        /// The shifts are set on every call, to the device values when they have loaded and to zero
        /// otherwise.
        /// </summary>
        public FontManager GetFontManager()
        {
            FontManager fm = Platform.GetFontManager();

            if (devices != null)
                fm.SetShifts(devices.FontHeightAdjust, devices.FontAxisYShift);
            else
                fm.SetShifts(0, 0);

            return fm;
        }


        /// <summary>
        /// The argument may be message text or a resource id; GetStringNeverEmpty resolves it
        /// before display.
        /// </summary>
        public int Show(string messageOrMessageId)
        {
            return MessageBox.Show(PDN_Resources.GetStringNeverEmpty(messageOrMessageId));
        }
        public int ShowAndLog(string messageOrMessageId)
        {
            return ShowAndLog(messageOrMessageId, true);
        }
        /// <summary>
        /// Always returns -1. The log message is sent even when showNow is false, so the quiet form
        /// still logs.
        /// </summary>
        public int ShowAndLog(string messageOrMessageId, bool showNow)
        {
            string copy = PDN_Resources.GetStringNeverEmpty(messageOrMessageId);

            if (showNow)
                MessageBox.Show(copy);

            PgmSet.SendMessage(MessageTask.Log, Utility.GetValidSendMessageString("Log.Message") + Utility.GetValidSendMessageString(copy), 100);

            return -1;
        }
        public int ShowAndLog(Exception ex)
        {
            return ShowAndLog(ex, "n/a");
        }
        /// <summary>
        /// Shows the message with the source class appended, sends it to the log, and then hands
        /// the exception to ProgramException.UnhandledException. Returns -1.
        /// </summary>
        public int ShowAndLog(Exception ex, string sourceClass)
        {
            MessageBox.Show(ex.Message + " (" + sourceClass + ")");

            PgmSet.SendMessage(MessageTask.Log, Utility.GetValidSendMessageString("Log.Message") + Utility.GetValidSendMessageString(ex.Message), 100);

            ProgramException.UnhandledException(ex, true);

            return -1;
        }

        /// <summary>
        /// MeltaDex-only apps get PgmSet's default coordinate text; every other case passes 3 as
        /// the second argument.
        /// </summary>
        public string CoordinateTextFull(double data)
        {
            if (this.IsDGSMeltaDexOnly)
                return PgmSet.CoordinateText(data);

            return PgmSet.CoordinateText(data, 3);
        }

        /// <summary>
        /// These checks read the flags without Interlocked, so the answer can change as soon as
        /// they return. They report state but do not take any lock.
        /// </summary>
        public static bool IsDrawingOrBuildLocked()
        {
            return ((AppManager.DrawLock == 1) || (AppManager.OffScreenBitmapLock == 1) || (AppManager.BuildLock == 1));
        }
        public static bool IsDrawingLocked()
        {
            return ((AppManager.DrawLock == 1) || (AppManager.OffScreenBitmapLock == 1));
        }
        public static bool IsBuildLocked()
        {
            return (AppManager.BuildLock == 1);
        }
        public static bool IsMandrelRefreshLocked()
        {
            return (AppManager.MandrelRefreshLock == 1);
        }
        public static bool IsSetStateLocked()
        {
            return (AppManager.SetStateLock == 1);
        }

        /// <summary>
        /// Unlike the other locks it never waits: locking always sets the flag and returns true,
        /// even if the flag was already set.
        /// </summary>
        public static bool LockSetState(bool lockNow)
        {
            if (lockNow)
            {
                Interlocked.Exchange(ref AppManager.SetStateLock, 1);
            }
            else
            {
                Interlocked.Exchange(ref AppManager.SetStateLock, 0);
            }

            return true;
        }
        /// <summary>
        /// Tries 10 times with a 10 ms event pump between tries, about 100 ms in total. If the lock
        /// is still held by another caller, it is left held and false is returned. The
        /// caller must not draw in that case.
        /// </summary>
        public static bool LockOffScreenBitmap(bool lockNow)
        {
            if (lockNow)
            {
                int iter = 0;

                for (iter = 0; iter < 10; iter++)
                {
                    if (Interlocked.Exchange(ref AppManager.OffScreenBitmapLock, 1) == 0)
                        break;

                    Platform.DoEvents(10);
                }

                if (iter == 10)
                {
                    // Reaching this point means the lock belongs to someone else, so it is left
                    // as it is.
                    return false;
                }
            }
            else
            {
                Interlocked.Exchange(ref AppManager.OffScreenBitmapLock, 0);
            }

            return true;
        }
        /// <summary>
        /// Uses the same ten-try wait as LockOffScreenBitmap, but on timeout it forces the flag to
        /// 0 before returning false.
        /// </summary>
        public static bool LockOffScreenImagesBitmap(bool lockNow)
        {
            if (lockNow)
            {
                int iter = 0;

                for (iter = 0; iter < 10; iter++)
                {
                    if (Interlocked.Exchange(ref AppManager.OffScreenImagesBitmapLock, 1) == 0)
                        break;

                    Platform.DoEvents(10);
                }

                if (iter == 10)
                {
                    Interlocked.Exchange(ref AppManager.OffScreenImagesBitmapLock, 0);
                    return false;
                }
            }
            else
            {
                Interlocked.Exchange(ref AppManager.OffScreenImagesBitmapLock, 0);
            }

            return true;
        }
        /// <summary>
        /// Makes up to 100 tries with a 10 ms event pump between them, about one second in all. A
        /// successful take increments BuildCount. On timeout the flag is left as it is and false is
        /// returned.
        /// </summary>
        public static bool LockBuild(bool lockNow)
        {
            if (lockNow)
            {
                int iter = 0;

                for (iter = 0; iter < 100; iter++)
                {
                    if (Interlocked.Exchange(ref AppManager.BuildLock, 1) == 0)
                    {
                        AppManager.loglx(">>lock: -ON- BUILD thr: " + Thread.CurrentThread.ManagedThreadId.ToString());

                        AppManager.BuildCount++;
                        break;
                    }

                    AppManager.loglx(">>lock: WAIT BUILD thr: " + Thread.CurrentThread.ManagedThreadId.ToString());
                    Platform.DoEvents(10);
                }

                if (iter == 100)
                {
                    AppManager.loglx(">>lock: -OFF BUILD thr: " + Thread.CurrentThread.ManagedThreadId.ToString());
                    return false;
                }
            }
            else
            {
                Interlocked.Exchange(ref AppManager.BuildLock, 0);
            }

            return true;
        }
        /// <summary>
        /// Uses the same 100-try wait as LockBuild, and a successful take also increments
        /// BuildCount. On timeout it clears the flag before returning false.
        /// </summary>
        public static bool LockMandrelRefresh(bool lockNow)
        {
            if (lockNow)
            {
                int iter = 0;

                for (iter = 0; iter < 100; iter++)
                {
                    if (Interlocked.Exchange(ref AppManager.MandrelRefreshLock, 1) == 0)
                    {
                        AppManager.BuildCount++;
                        break;
                    }
                    Platform.DoEvents(10);
                }

                if (iter == 100)
                {
                    Interlocked.Exchange(ref AppManager.MandrelRefreshLock, 0);
                    return false;
                }
            }
            else
            {
                Interlocked.Exchange(ref AppManager.MandrelRefreshLock, 0);
            }

            return true;
        }
        /// <summary>
        /// Pumps events at most 11 times, 10 ms each, for cnt 0 through 10, then returns whether or
        /// not the flag has cleared. It never takes the lock.
        /// </summary>
        public static void WaitIfMandrelRefreshLocked()
        {
            int cnt = 0;

            while (AppManager.IsMandrelRefreshLocked())
            {
                if (cnt > 10)
                    break;

                AppManager.loglx(">>lock: WAIT Mand Thread: " + Thread.CurrentThread.ManagedThreadId.ToString());
                Platform.DoEvents(10);

                cnt++;
            }
        }
        /// <summary>
        /// Waits with the same 11-pass limit as WaitIfMandrelRefreshLocked, here on the draw,
        /// off-screen bitmap and build flags together.
        /// </summary>
        public static void WaitIfDrawingOrBuildLocked()
        {
            int cnt = 0;

            while (AppManager.IsDrawingOrBuildLocked())
            {
                if (cnt > 10)
                    break;

                AppManager.loglx(">>lock: WAIT DrBu thr: " + Thread.CurrentThread.ManagedThreadId.ToString());
                Platform.DoEvents(10);

                cnt++;
            }
        }
        /// <summary>
        /// Uses the same 100-try wait, clearing the flag on timeout; both taking and releasing the
        /// lock write a log line.
        /// </summary>
        public static bool LockDraw(bool lockNow)
        {
            if (lockNow)
            {
                int iter = 0;

                for (iter = 0; iter < 100; iter++)
                {
                    if (Interlocked.Exchange(ref AppManager.DrawLock, 1) == 0)
                    {
                        AppManager.loglx(">>lock: -ON- DRAW thr: " + Thread.CurrentThread.ManagedThreadId.ToString());
                        break;
                    }

                    Platform.DoEvents(10);
                    AppManager.loglx(">>lock: WAIT DRAW thr: " + Thread.CurrentThread.ManagedThreadId.ToString());
                }

                if (iter == 100)
                {
                    Interlocked.Exchange(ref AppManager.DrawLock, 0);
                    return false;
                }
            }
            else
            {
                Interlocked.Exchange(ref AppManager.DrawLock, 0);

                AppManager.loglx(">>lock: -OFF DRAW thr: " + Thread.CurrentThread.ManagedThreadId.ToString());
            }

            return true;
        }
        #endregion

        #region Debugging

        public static void loglx(string data)
        {
            if ((!AppManager.IsDiagnosticTrace) || (AppManager.LogData.Count >= 250))
                return;
        }
        /// <summary>
        /// Returns null when LogData is empty. Otherwise it waits briefly for the drawing and build
        /// locks, copies the entries into a new array, empties the list and resets LogDateTime.
        /// </summary>
        public static string[] loglx_Dump()
        {
            AppManager.logl(" ");
            AppManager.log(" ");

            string[] dataLines = null;

            if (AppManager.LogData.Count > 0)
            {
                AppManager.WaitIfDrawingOrBuildLocked();

                dataLines = new string[AppManager.LogData.Count];
                AppManager.LogData.CopyTo(dataLines);

                AppManager.LogData.Clear();
                AppManager.LogDateTime = DateTime.Now;

                return dataLines;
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
        /// <summary>
        /// Tests != 0, so negative odd values, whose remainder is -1, also count as odd.
        /// </summary>
        public static bool IsOdd(int value)
        {
            return value % 2 != 0;
        }
        public void UnhandledException(System.Exception ex)
        {
            UnhandledException(ex, "N/A");
        }
        /// <summary>
        /// Reports through ProgramException first. The console line is written only while PgmSet is
        /// set, and it is not set after Dispose.
        /// </summary>
        public void UnhandledException(System.Exception ex, string where)
        {
            ProgramException.UnhandledException(ex, true);

            if (PgmSet != null)
                PgmSet.ConsoleMng.WriteLineAlways(where + " <==> " + ex.Message, true);
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Maps the codes 361 to 366 to region strings; any other code gives "EN".
        /// </summary>
        internal string RegionByIndex(int pick)
        {
            switch (pick)
            {
                case 361:
                    return "EN";
                case 362:
                    return "IT";
                case 363:
                    return "ES";
                case 364:
                    return "EN";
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
        /// <summary>
        /// Parses devices.Timers once into _timersArray, splitting on '-', ' ' and ':', and reuses
        /// that cache on later calls, so later changes to devices.Timers are not seen. Returns 50
        /// when devices is null, the parse gives null, or the index is past the end. For example,
        /// "10-20-30" gives 20 for index 1 and 50 for index 5.
        /// </summary>
        internal int GetTimer(int timersType)
        {
            if (devices != null)
            {
                if (this._timersArray == null)
                    this._timersArray = StringTools.StringToIntArray(devices.Timers, '-', ' ', ':');

                if ((this._timersArray != null) && (this._timersArray.Length > timersType))
                    return this._timersArray[timersType];
            }

            return 50;
        }
        /// <summary>
        /// Fills slots 0 to 3, so the array passed in needs at least four elements.
        /// </summary>
        internal void GetTimers(int[] TicksEndPoint)
        {
            for (int i = 0; i < 4; i++)
            {
                TicksEndPoint[i] = GetTimer(i);
            }
        }
        #endregion

        #region Variables

        /// <summary>
        /// Defaults to "usb". LoadDevices, SetComms and the comms menu commands replace it.
        /// </summary>
        string commsType = "usb";
        private bool _isDGS = false;
        private int _ParentID = 0;
        /// <summary>
        /// "N/A" is not empty, so LoadDevices and LoadJobName go ahead even if Start runs before
        /// SetApp.
        /// </summary>
        private string _machineType = "N/A";
        /// <summary>
        /// Stays null until a device file loads; most properties test it and fall back to fixed
        /// defaults.
        /// </summary>
        private DGSDevices devices;
        private int[] _timersArray;

        private int _messageStartX = 200;
        private int _messageStartY = 200;

        private JobName jobname;
        #endregion
    }
    /// <summary>
    /// SetReadNow stamps the time of each read and counts reads and status changes. SetTicks stores
    /// the last x/y/z tick values. The Is... properties turn these counters and values into
    /// readiness and error tests.
    /// </summary>
    public class Comms : System.IDisposable
    {
        #region Variables

        /// <summary>
        /// Starts ten seconds in the past, which is more than SecondsToError, so IsCommsInError is
        /// true until the first SetReadNow call.
        /// </summary>
        private DateTime lastSerialDataTime = DateTime.Now.AddSeconds(-10);
        private bool errorHasBeenShown = false;
        private bool errorHasBeenShown902 = false;
        /// <summary>
        /// Starts true, so IsDataReadComplete is true before the first Clear or SetTicks(long).
        /// </summary>
        private bool lastTicksRead = true;
        private long dataCount = 0;
        private long statusChangeCount = 0;
        private long xLastTicks = 0;
        private long yLastTicks = 0;
        private long zLastTicks = 0;
        private int  openRetryCount = 0;

        /// <summary>
        /// These are counts of SetReadNow calls rather than timer ticks. More than 7 reads that
        /// carry a status make data available, and more than 5 status changes let a new status be
        /// stored.
        /// </summary>
        private int TicksForData = 7;
        private int TicksForError = 5;
        private int SecondsToError = 7;

        /// <summary>
        /// Starts paused, so IsActive is false until Comms_Resume.
        /// </summary>
        private bool commsPaused = true;

        /// <summary>
        /// Starts at -1 and Clear sets it to 101; IsStatusError treats both values as no error.
        /// </summary>
        private int lastStatus = -1;

        #endregion

        #region Construct/Destruct

        public Comms()
        {
        }
        public void Dispose()
        {
            Clear();
        }

        /// <summary>
        /// Resets the counters and tick values and sets lastStatus to 101. It leaves commsPaused,
        /// lastSerialDataTime, openRetryCount and the 902 flag unchanged.
        /// </summary>
        public void Clear()
        {
            lastTicksRead = false;
            xLastTicks = 0;
            yLastTicks = 0;
            zLastTicks = 0;
            dataCount = 0;
            statusChangeCount = 0;
            lastStatus = 101;
            errorHasBeenShown = false;
        }

        #endregion

        #region Methods

        public bool IsErrorShown
        {
            get { return (errorHasBeenShown); }
        }
        public bool IsErrorShown902
        {
            get { return (errorHasBeenShown902); }
        }
        public bool IsActive
        {
            get { return (!this.commsPaused); }
        }
        public bool IsCommsDataAvailable
        {
            get { return (dataCount > TicksForData); }
        }
        /// <summary>
        /// Only on Android. It needs a stored status other than -1 or 101 and more than five
        /// recorded status changes.
        /// </summary>
        public bool IsStatusError
        {
            get { return ((Platform.IsAndroid) && (lastStatus != -1) && (lastStatus != 101) && (statusChangeCount > TicksForError)); }
        }
        /// <summary>
        /// False from the third RetryOpenNow call onwards; Clear does not reset the count.
        /// </summary>
        public bool IsOpenRetryAllowed
        {
            get { return (openRetryCount < 3); }
        }
        public bool IsDataReadComplete
        {
            get { return (lastTicksRead); }
        }
        /// <summary>
        /// Needs a completed read. It accepts all three axes at 0, or exactly one axis at +1 or -1
        /// with the other two at 0. For example, (0, -1, 0) passes and (1, 1, 0) does not.
        /// </summary>
        public bool IsZeroPositionDataReadComplete
        {
            get
            {
                if (lastTicksRead == false)
                    return false;

                if (   ((xLastTicks == 0) && (yLastTicks == 0) && (zLastTicks == 0))
                    || ((xLastTicks == 1) && (yLastTicks == 0) && (zLastTicks == 0))
                    || ((xLastTicks == -1) && (yLastTicks == 0) && (zLastTicks == 0))
                    || ((xLastTicks == 0) && (yLastTicks == 1) && (zLastTicks == 0))
                    || ((xLastTicks == 0) && (yLastTicks == -1) && (zLastTicks == 0))
                    || ((xLastTicks == 0) && (yLastTicks == 0) && (zLastTicks == 1))
                    || ((xLastTicks == 0) && (yLastTicks == 0) && (zLastTicks == -1))
                   )
                    return true;

                return false;
            }
        }

        /// <summary>
        /// True once more than SecondsToError (7) seconds have passed since the last SetReadNow
        /// call of either form.
        /// </summary>
        public bool IsCommsInError
        {
            get
            {
                return (DateTime.Now.Ticks > lastSerialDataTime.AddSeconds(SecondsToError).Ticks);
            }
        }
        /// <summary>
        /// The fixed limit of 10 overlaps the TicksForData test: with dataCount at 8 or 9, both
        /// IsCommsDataAvailable and IsCommsInactive are true.
        /// </summary>
        public bool IsCommsInactive
        {
            get
            {
                return (dataCount < 10);
            }
        }

        public void Set902ErrorNow()
        {
            this.errorHasBeenShown902 = true;
        }
        public void SetReadNow()
        {
            SetReadNow(-1);
        }
        public void Comms_Pause()
        {
            this.commsPaused = true;
        }
        public void Comms_Resume()
        {
            this.commsPaused = false;
        }
        /// <summary>
        /// Every call refreshes the timestamp, but only a status of 0 or more counts as data. The
        /// first 101 after the initial -1 is stored at once and restarts the change count. Any
        /// other differing status is stored only once the count exceeds five. Because lastStatus is
        /// unchanged until then, the seventh differing read stores it. After that, each new status
        /// is stored at once until the count resets.
        /// </summary>
        public void SetReadNow(int status)
        {
            this.lastSerialDataTime = DateTime.Now;

            if (status > -1)
            {
                if (this.lastStatus != status)
                {
                    if ((status == 101) && (this.lastStatus == -1))
                    {
                        this.statusChangeCount = 0;
                        this.lastStatus = status;
                    }
                    else if (this.statusChangeCount > TicksForError)
                    {
                        this.lastStatus = status;
                    }

                    this.statusChangeCount++;
                }

                this.dataCount++;
            }
        }
        public void SetErrorShown()
        {
            errorHasBeenShown = true;
        }
        public void SetErrorShownStatus()
        {
        }
        public void RetryOpenNow()
        {
            this.openRetryCount++;
        }
        /// <summary>
        /// Stores only the first array after SetTicks(long) or Clear has cleared lastTicksRead;
        /// later arrays are ignored until it is cleared again. The array needs at least three
        /// elements.
        /// </summary>
        public void SetTicks(long[] diffenz)
        {
            if (!this.lastTicksRead)
            {
                this.xLastTicks = diffenz[0];
                this.yLastTicks = diffenz[1];
                this.zLastTicks = diffenz[2];

                this.lastTicksRead = true;
            }
        }
        /// <summary>
        /// Sets all three axes to one value and marks the read incomplete, so the next array passed
        /// to SetTicks(long[]) is stored.
        /// </summary>
        public void SetTicks(long diffenz)
        {
            this.xLastTicks = diffenz;
            this.yLastTicks = diffenz;
            this.zLastTicks = diffenz;

            this.lastTicksRead = false;
        }
        /// <summary>
        /// A pos outside 0 to 2 is ignored, and lastTicksRead is not changed.
        /// </summary>
        public void SetTicks(long diffenz, int pos)
        {
            if(pos == 0)
                this.xLastTicks = diffenz;

            else if(pos == 1)
                this.yLastTicks = diffenz;

            else if(pos == 2)
                this.zLastTicks = diffenz;
        }
        /// <summary>
        /// Adds the ticks in place, cast to int. A null array or one with fewer than three elements
        /// is left untouched.
        /// </summary>
        public void AddLatestTicksTo(int[] data)
        {
            if (data != null)
            {
                if (data.Length > 2)
                {
                    data[0] = data[0] + (int)this.xLastTicks;
                    data[1] = data[1] + (int)this.yLastTicks;
                    data[2] = data[2] + (int)this.zLastTicks;
                }
            }
        }

        public virtual string Get() { return ""; }
        /// <summary>
        /// Returns a new array each call, with the long tick values cast to int.
        /// </summary>
        public int[] GetTicks()
        {
            int[] data = new int[3]{(int)xLastTicks, (int)yLastTicks, (int)zLastTicks}; 
    
            return data;
        }

        #endregion
    }
}
