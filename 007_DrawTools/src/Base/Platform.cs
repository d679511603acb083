/*
 * A static facade over one platform implementation. Every public static member forwards to an
 * abstract member of the instance held in current, so the shared drawing, input, storage and
 * settings code runs unchanged on any subclass. SetPlatform must run before any forwarding member
 * is used; the few members that build their objects directly do not need it. Path and name queries
 * all go through the single Execute entry with a Task value, while pens, fonts, matrices, caches
 * and similar objects each come from their own factory method.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using Base.Clipboard;
using Base.Controls;
using Base.Drawing;
using Base.Files;
using Base.Interfaces;

namespace Base
{
    /// <summary>
    /// The platform layer. The parts call the static members; each forwards to the one
    /// implementation the program sets at its start with SetPlatform (PlatformWin for Windows
    /// Forms), which creates the platform's own drawing, input and storage objects.
    /// </summary>
    [ComVisible(false)]
    public abstract class Platform
    {
        /// <summary>
        /// All static members share this one implementation. It stays null until SetPlatform runs,
        /// and a later SetPlatform call redirects every following call to the new instance.
        /// </summary>
        private static Platform current;

        /// <summary>
        /// Positions in the view settings list.
        /// </summary>
        public enum GridProperties
        {
            /// <summary>
            /// The number is the position itself, so changing it makes callers read a different
            /// entry of the list.
            /// </summary>
            TextHeight = 11
        }

        /// <summary>
        /// The instance is taken as given, with no check, so the last call wins.
        /// </summary>
        public static void SetPlatform(Platform platform)
        {
            current = platform;
        }

        #region implemented by the platform

        /// <summary>
        /// A platform subclass supplies the task and factory members below, and each public static
        /// wrapper passes its arguments straight to one of them.
        /// </summary>
        protected abstract string ExecuteTask(Task func);
        /// <summary>
        /// This variant serves tasks that need an argument, such as the product name for
        /// MyDocumentsAppPath.
        /// </summary>
        protected abstract string ExecuteTask(Task func, string target);
        protected abstract void PlaySound(string sound);
        protected abstract void ShowHelpTopic(object parent, string url, string topic);
        protected abstract string MachineKey();
        protected abstract Cursor NewCursor(CursorType cursorType);
        protected abstract ConfigurationManager NewConfigurationManager(string groupName, string baseName);
        protected abstract GraphicsObject NewGraphics(object view, string fromSub);
        protected abstract GraphicsPathObject NewGraphicsPath(PointF[] pts, byte[] types);
        protected abstract MatrixManager NewMatrixManager();
        protected abstract ProcessManager NewProcessManager(string name, string args, string workingDir, bool wait);
        protected abstract PenManager NewPenManager();
        protected abstract Pen NewPen(Color color, float width);
        protected abstract FontManager NewFontManager();
        protected abstract StringFormat NewStringFormat(bool noClip);
        protected abstract TimerObject NewTimerObject(IContainer container);
        protected abstract MouseEventArgs NewMouseEventArgs(object args);
        protected abstract PageSettings NewPageSettings(object pageSettings);
        protected abstract ClipboardControl NewClipboard();
        protected abstract Led NewLed();
        protected abstract IBalloonHelp NewBalloonHelp(object owner, bool top);
        protected abstract ColorManager NewColorManager();
        protected abstract FileCacheBase NewFileCache(string path, string cacheName, string version);
        protected abstract FileCacheBase NewBitmapCache(string path, string cacheName, string version);
        protected abstract SerialDotNet NewSerialDotNet();

        /// <summary>
        /// The member is abstract, so every platform must state whether it runs on 64-bit Windows.
        /// </summary>
        protected abstract bool Win64 { get; }

        /// <summary>
        /// The member is virtual and defaults to false, so only a platform that overrides it
        /// reports Android.
        /// </summary>
        protected virtual bool Android
        {
            get { return false; }
        }

        #endregion

        #region static facade

        public static bool IsAndroid
        {
            get { return current.Android; }
        }

        /// <summary>
        /// True on a 64-bit Windows.
        /// </summary>
        public static bool IsWin64
        {
            // Forwards to the Win64 member that every subclass must supply.
            get { return current.Win64; }
        }

        public static string Execute(Task func)
        {
            // Returns the platform's string for the task; for tasks run only for their effect,
            // such as DoEvents, the callers here ignore it.
            return current.ExecuteTask(func);
        }

        public static string Execute(Task func, string target)
        {
            return current.ExecuteTask(func, target);
        }

        public static void DoEvents()
        {
            Execute(Task.DoEvents);
        }

        /// <summary>
        /// Keeps handling the window messages for the given time, so that replies and repaints come
        /// in while the caller waits.
        /// </summary>
        public static void DoEvents(int milliseconds)
        {
            // The loop always pumps at least once, even for 0, and sleeps min(10, milliseconds)
            // between rounds. A 25 ms wait pumps, sleeps 10 ms and repeats until the clock passes
            // the end, which takes about three rounds, and it can run over by one sleep and one
            // pump.
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            do
            {
                DoEvents();
                Thread.Sleep(Math.Min(10, milliseconds));
            }
            while (DateTime.Now < end);
        }

        public static string StartupPath
        {
            // Each read asks the platform again through Execute; nothing here is cached.
            get { return Execute(Task.StartupPath); }
        }

        public static string UserAppDataPath
        {
            get { return Execute(Task.UserAppDataPath); }
        }

        public static string MyDocumentsPath
        {
            get { return Execute(Task.MyDocumentsPath); }
        }

        public static string MyDocumentsAppPath(string product)
        {
            // The product name is passed as the task target, so the path depends on the product
            // asked for.
            return Execute(Task.MyDocumentsAppPath, product);
        }

        public static string ProductVersion
        {
            get { return Execute(Task.ProductVersion); }
        }

        public static string GetProductNameBare()
        {
            return Execute(Task.ProductNameBare);
        }

        public static void ResetAllFormLocations()
        {
            Execute(Task.ResetAllFormLocations);
        }

        public static string GetString(string key)
        {
            // Reads the shared resources directly rather than through the platform, so it works
            // before SetPlatform.
            return ResourcesBase.PDN_Resources.GetString(key);
        }

        public static void PlaySystemSound(string sound)
        {
            // Sound and help go straight to the platform with the caller's arguments, and the help
            // parent is a plain object so no window type reaches the callers.
            current.PlaySound(sound);
        }

        public static void ShowHelp(object parent, string url, string topic)
        {
            current.ShowHelpTopic(parent, url, topic);
        }

        /// <summary>
        /// Identifies this machine; empty when the platform cannot tell.
        /// </summary>
        public static string GetMachineKey()
        {
            return current.MachineKey();
        }

        public static Cursor GetCursor(CursorType cursorType)
        {
            return current.NewCursor(cursorType);
        }

        /// <summary>
        /// Settings of the group under the user's part of the store.
        /// </summary>
        public static ConfigurationManager GetConfigurationManager(string groupName)
        {
            return current.NewConfigurationManager(groupName, null);
        }

        /// <summary>
        /// Settings of the group under the named base, "LocalMachine" or "CurrentUser".
        /// </summary>
        public static ConfigurationManager GetConfigurationManager(string groupName, string baseName)
        {
            return current.NewConfigurationManager(groupName, baseName);
        }

        public static GraphicsObject GetGraphics(object view)
        {
            // Supplies a default fromSub, the statistics subject for the PlatformGraphics source,
            // which tags surfaces made through this overload with that source.
            return GetGraphics(view, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.PlatformGraphics));
        }

        /// <summary>
        /// A drawing surface on a window, on a platform graphics or on a BitmapObject.
        /// </summary>
        public static GraphicsObject GetGraphics(object view, string fromSub)
        {
            return current.NewGraphics(view, fromSub);
        }

        public static GraphicsPathObject GetGraphicsPath()
        {
            // Passes null for both arrays and leaves it to the platform to decide what path that
            // gives.
            return current.NewGraphicsPath(null, null);
        }

        public static GraphicsPathObject GetGraphicsPath(PointF[] pts, byte[] types)
        {
            return current.NewGraphicsPath(pts, types);
        }

        public static MatrixManager GetMatrixManager()
        {
            return current.NewMatrixManager();
        }

        public static MatrixManager GetMatrixManager(double rotateFromX, double rotateFromY, double degrees)
        {
            return GetMatrixManager(rotateFromX, rotateFromY, degrees, false);
        }

        public static MatrixManager GetMatrixManager(double rotateFromX, double rotateFromY, double degrees, bool unity)
        {
            // The rotation is set first. When unity is true, tscale is then forced to 1 and unity
            // scale is turned on, so the returned matrix carries the rotation and, for unity, a
            // tscale of 1.
            MatrixManager matrix = current.NewMatrixManager();
            matrix.SetRotation(rotateFromX, rotateFromY, degrees);
            if (unity)
            {
                matrix.tscale = 1;
                matrix.SetUnityScale(true);
            }
            return matrix;
        }

        public static MatrixManager GetMatrixManager(double scale)
        {
            MatrixManager matrix = current.NewMatrixManager();
            matrix.SetScale(0, 0, scale);
            return matrix;
        }

        /// <summary>
        /// Starts the program at once.
        /// </summary>
        public static ProcessManager GetProcessManager(string name, string args, string workingDir)
        {
            return current.NewProcessManager(name, args, workingDir, false);
        }

        public static ProcessManager GetProcessManager(string name, string args, string workingDir, bool wait)
        {
            return current.NewProcessManager(name, args, workingDir, wait);
        }

        public static PenManager GetPenManager()
        {
            return current.NewPenManager();
        }

        public static Pen GetPen(Color color)
        {
            // The short overloads fill in defaults: width 1 for pens, noClip false for string
            // formats and a null container for timers.
            return current.NewPen(color, 1f);
        }

        public static Pen GetPen(Color color, float width)
        {
            return current.NewPen(color, width);
        }

        public static FontManager GetFontManager()
        {
            return current.NewFontManager();
        }

        public static StringFormat GetStringFormat()
        {
            return current.NewStringFormat(false);
        }

        public static StringFormat GetStringFormat(bool noClip)
        {
            return current.NewStringFormat(noClip);
        }

        public static TimerObject GetTimerObject()
        {
            return current.NewTimerObject(null);
        }

        public static TimerObject GetTimerObject(IContainer container)
        {
            return current.NewTimerObject(container);
        }

        public static MouseEventArgs GetMouseEventArgs(object args)
        {
            return current.NewMouseEventArgs(args);
        }

        /// <summary>
        /// The page of the platform's printer settings.
        /// </summary>
        public static PageSettings GetPageSettings(object pageSettings)
        {
            return current.NewPageSettings(pageSettings);
        }

        public static PageSettings GetPageSettings(RectangleF printableArea, bool landscape)
        {
            // Built here without the platform, from the printable area and the orientation, unlike
            // the overload that wraps a platform settings object.
            return new PageSettings(printableArea, landscape);
        }

        public static ClipboardControl GetNewClipboard()
        {
            return current.NewClipboard();
        }

        public static MessageManager GetMessageManager(long milliseconds)
        {
            // MessageManager and BrushManager are also constructed directly rather than by the
            // platform.
            return new MessageManager(milliseconds);
        }

        public static Led GetNewLed()
        {
            return current.NewLed();
        }

        public static IBalloonHelp GetNewBalloonHelp(object owner, bool top)
        {
            return current.NewBalloonHelp(owner, top);
        }

        public static ColorManager GetColorManager()
        {
            return current.NewColorManager();
        }

        public static BrushManager GetBrushManager()
        {
            return new BrushManager();
        }

        public static FileCacheBase CreateFileCache(string path, string cacheName, string version)
        {
            // File caches and bitmap caches come from separate factories with the same arguments,
            // so each platform picks the cache class for each kind.
            return current.NewFileCache(path, cacheName, version);
        }

        public static FileCacheBase CreateBitmapCache(string path, string cacheName, string version)
        {
            return current.NewBitmapCache(path, cacheName, version);
        }

        public static SerialDotNet GetSerialDotNet()
        {
            return current.NewSerialDotNet();
        }

        #endregion
    }
}
