using System;
using System.Threading;
using System.Windows.Forms;


namespace DrawToolsWindows
{

    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {

            // Both settings must run before the first window is created; the second one throws if
            // called after that.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Every part reaches drawing, input, files and settings through the platform layer.
            Base.Platform.SetPlatform(new Base.PlatformWin());

            // Errors nobody caught are written to the crash log and shown once.
            DrawTools.App.ProgramException.startupTime = DateTime.Now;
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (object sender, ThreadExceptionEventArgs e) =>
                DrawTools.App.ProgramException.UnhandledException(e.Exception, false);
            AppDomain.CurrentDomain.UnhandledException += (object sender, UnhandledExceptionEventArgs e) =>
                DrawTools.App.ProgramException.UnhandledException(e.ExceptionObject as Exception, false);

            Application.Run(new MainFormWindows(args));
        }
    }
}
