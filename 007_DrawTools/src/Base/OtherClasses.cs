/*
 * Gathers Windows-side helpers: a WebClient whose requests time out after a set number of
 * milliseconds, event arguments for an alarm, and PlatformWin, which overrides the members of
 * Platform. Execute answers a Task with a path, a name, a version or a side effect. It returns
 * null for any task it does not handle and for any that throws. Each New... override builds the
 * Windows implementation of a platform type, choosing a constructor from a null check or type
 * check on its arguments.
 */
using System;
using System.Runtime.InteropServices;
using System.Net;
using ResourcesBase;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using Base.WindowsOnly;
using Base.Drawing;
using System.Media;

namespace Base
{
    //WebClient

    [ComVisible(false)]
    public class BaseWebClient : WebClient
    {
        /// <summary>
        /// Timeout in milliseconds, the unit WebRequest.Timeout takes.
        /// </summary>
        private int TimeOut = 1000;

        public BaseWebClient(int timeout)
        {
            TimeOut = timeout;
        }

        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest w = base.GetWebRequest(uri);
            // Every request made through this client, download or upload, gets the same timeout.
            w.Timeout = TimeOut;
            return w;
        }
    }

    //AlarmSoundedEventArgs

    [ComVisible(false)]
    public class AlarmSoundedEventArgs : EventArgs
    {
        public DateTime alarm;
        public string name;

        public AlarmSoundedEventArgs(DateTime alarm, string namedata)
        {
            this.alarm = alarm;
            name = namedata;
        }
    }

    //PlatformWin

    [ComVisible(false)]
    public class PlatformWin : Platform
    {
        public static string Execute(Task func)
        {
            // The default target passes IsValroNiaOrTouch, whose check ignores case, so the config
            // tasks give the first of their two file names.
            return Execute(func, "MCD");
        }

        public static string Execute(Task func, string target)
        {
            // Any exception inside the switch is swallowed and becomes a null result.
            try
            {
                switch (func)
                {
                    case Task.UserAppDataPath:
                        return System.Windows.Forms.Application.UserAppDataPath;
                    case Task.MyDocumentsPath:
                        return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    case Task.MyDocumentsAppPath:
                        // Both branches give the same "valronia" folder under Personal.
                        if (IsValroNiaOrTouch(target))
                            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "valronia");
                        else //meltadex
                            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "valronia");
                    case Task.GetLogDirectory:
                        // Calls Execute again to get the application folder under the documents
                        // folder, then appends the logs folder name.
                        return Path.Combine(Execute(Task.MyDocumentsAppPath, target), InvariantStrings.AppFolderLogs);
                    case Task.ConfigFileName:
                    case Task.ConfigFileXML:
                        // Targets accepted by IsValroNiaOrTouch get one config file name. Any
                        // other target, null included, gets the other.
                        if (IsValroNiaOrTouch(target))
                            return "valronia.config.xml";
                        return "meltadex.config.xml";
                    case Task.StartupPath:
                    case Task.GetStartupDirectory:
                        return System.Windows.Forms.Application.StartupPath;
                    case Task.LocalUserAppDataPath:
                        return System.Windows.Forms.Application.LocalUserAppDataPath;
                    case Task.ExecutablePath:
                    case Task.PlatformProgramPath:
                        return System.Windows.Forms.Application.ExecutablePath;
                    case Task.CompanyName:
                        return PDN_Resources.GetString("Application.CompanyName");
                    case Task.ProductName:
                        return PDN_Resources.GetString("Application.ProductName");
                    case Task.ProductNameUser:
                        return PDN_Resources.GetString("Application.ProductName.User");
                    case Task.ProductNameBare:
                        return PDN_Resources.GetString("Application.ProductName.Bare");
                    case Task.FullAppName:
                        // Returns the same per-user data path as UserAppDataPath.
                        return System.Windows.Forms.Application.UserAppDataPath;
                    case Task.WebSiteRestPath:
                    case Task.RegistrationServer:
                    case Task.DeleteServerKey:
                        return PDN_Resources.GetString("Application.Website.Path.4");
                    case Task.BuildMachine:
                        return PDN_Resources.GetString("Application.BuildMachine.Win64");
                    case Task.ProductVersion:
                    case Task.PlatformApplicationVersion:
                        // The version of the entry assembly, with all four parts, as in 2.1.0.0.
                        // When there is no entry assembly, the exception is caught below and null
                        // is returned.
                        var n = new AssemblyName(Assembly.GetEntryAssembly().FullName);
                        string v = n.Version.ToString();
                        return v;
                    case Task.DoEvents:
                    case Task.eSynchronous:
                        // Processes pending Windows messages on the calling thread. The result is
                        // always null.
                        Application.DoEvents();
                        return null;
                    case Task.ResetAllFormLocations:
                        // The object is built only for what its constructor does; the case then
                        // breaks to the final null.
                        new WinFormPropertiesReset(true, SystemInformation.VirtualScreen);
                        break;
                }
            }
            catch 
            {
            }
            return null;
        }

        public static bool IsValroNiaOrTouch(string target)
        {
            // A case-insensitive match against three fixed names. A null target matches none of
            // them.
            if (string.Compare(target, "valronia", true) == 0 ||
                string.Compare(target, "mctouch", true) == 0 ||
                string.Compare(target, "mcd", true) == 0)
                return true;
            return false;
        }

        public static void ShowHelpWin(System.Object parent, string url, string topic)
        {  //Windows Only
            // parent must be a Form, or the cast throws InvalidCastException. A null or empty
            // topic opens the help file without a topic.
            if (string.IsNullOrEmpty(topic))
                System.Windows.Forms.Help.ShowHelp((System.Windows.Forms.Control)(Form)parent, url);
            else
                System.Windows.Forms.Help.ShowHelp((System.Windows.Forms.Control)(Form)parent, url, topic);
        }

        #region Platform members

        /// <summary>
        /// Reports whether the operating system is 64-bit, not whether this process is.
        /// </summary>
        protected override bool Win64 { get { return Environment.Is64BitOperatingSystem; } }
        protected override string ExecuteTask(Task func) { return Execute(func); }
        protected override string ExecuteTask(Task func, string target) { return Execute(func, target); }
        protected override void PlaySound(string sound) { PlaySystemSound(sound); }
        protected override void ShowHelpTopic(object parent, string url, string topic) { ShowHelpWin(parent, url, topic); }

        /// <summary>
        /// ProductId and RegisteredOwner of this Windows installation; under Mono on Unix, which has
        /// no such key, this machine's id and user stand for them.
        /// </summary>
        protected override string MachineKey()
        {
            string key = new WinFormPropertiesManager(true, false).GetKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "");
            // When the registry gives nothing on Unix, the machine id file is read, or the machine
            // name is used if that file is missing. The result is joined to the user name with a
            // colon, in the form id:user.
            if (key.Length == 0 && Environment.OSVersion.Platform == PlatformID.Unix)
                key = (File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName) + ":" + Environment.UserName;
            return key;
        }

        protected override Cursor NewCursor(CursorType cursorType) { return new WinCursor(cursorType); }

        protected override ConfigurationManager NewConfigurationManager(string groupName, string baseName)
        {
            // A null baseName picks the one-argument constructor.
            if (baseName == null)
                return new WinConfigurationManager(groupName);
            return new WinConfigurationManager(groupName, baseName);
        }

        protected override GraphicsObject NewGraphics(object view, string fromSub)
        {
            // A BitmapObject view gets the bitmap constructor, and any other view object goes to
            // the general one.
            if (view is Base.Images.BitmapObject)
                return new WinGraphicsObject((Base.Images.BitmapObject)view, fromSub);
            return new WinGraphicsObject(view, fromSub);
        }

        protected override GraphicsPathObject NewGraphicsPath(Base.Drawing.PointF[] pts, byte[] types)
        {
            // Null points give an empty path, and types is then ignored.
            if (pts == null)
                return new WinGraphicsPathObject();
            return new WinGraphicsPathObject(pts, types);
        }

        protected override MatrixManager NewMatrixManager() { return new WinMatrixManager(); }
        protected override ProcessManager NewProcessManager(string name, string args, string workingDir, bool wait) { return new WinProcessManager(name, args, workingDir, wait); }
        protected override PenManager NewPenManager() { return new WinPenManager(); }
        protected override Base.Drawing.Pen NewPen(Base.Drawing.Color color, float width) { return new WinPen(color, width); }
        protected override FontManager NewFontManager() { return new WinFontManager(); }
        protected override Base.Drawing.StringFormat NewStringFormat(bool noClip) { return new WinStringFormat(noClip); }

        protected override TimerObject NewTimerObject(System.ComponentModel.IContainer container)
        {
            // Without a container, the timer is not added to one.
            if (container == null)
                return new WinTimerObject();
            return new WinTimerObject(container);
        }

        protected override Base.Drawing.MouseEventArgs NewMouseEventArgs(object args) { return new WinMouseEventArgs(args); }
        protected override PageSettings NewPageSettings(object pageSettings) { return new WinPageSettings(pageSettings); }
        protected override Base.Clipboard.ClipboardControl NewClipboard() { return new WinClipboardControl(); }
        protected override Base.Controls.Led NewLed() { return new WinLedManager(); }
        protected override Base.Interfaces.IBalloonHelp NewBalloonHelp(object owner, bool top) { return new WinBalloonHelp(owner, top); }
        protected override ColorManager NewColorManager() { return new WinColorManager(); }
        /// <summary>
        /// Both caches come from static creator methods rather than constructors.
        /// </summary>
        protected override Base.Files.FileCacheBase NewFileCache(string path, string cacheName, string version) { return WinFileCache.CreateFileCache(path, cacheName, version); }
        protected override Base.Files.FileCacheBase NewBitmapCache(string path, string cacheName, string version) { return WinBitmapCache.CreateBitmapCache(path, cacheName, version); }
        protected override SerialDotNet NewSerialDotNet() { return new SerialDotNet(); }

        #endregion

        /// <summary>
        /// The argument is matched as a name: two names map to the Asterisk and Exclamation sounds,
        /// and any other value, null included, plays Beep.
        /// </summary>
        public static void PlaySystemSound(string sndConfirmation)
        {
            //Windows Only
            switch (sndConfirmation)
            {
                case "sndConfirmation":
                    SystemSounds.Asterisk.Play();
                    break;
                case "sndError":
                    SystemSounds.Exclamation.Play();
                    break;
                default:
                    SystemSounds.Beep.Play();
                    // Only the default beep is followed by a 50 ms pause.
                    Thread.Sleep(50);
                    break;
            }
        }
    }
}
