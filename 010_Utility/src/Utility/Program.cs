using System;
using System.Windows.Forms;


namespace Utility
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

            Application.Run(new UtilityMainForm(args));
        }
    }
}
