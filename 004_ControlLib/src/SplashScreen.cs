using System;
using System.Drawing;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// Start-up splash: ShowSplashScreen runs the window on the calling thread (the main form
    /// starts it on a thread of its own), UdpateStatusText and CloseSplashScreen may be called
    /// from any thread.
    /// </summary>
    public class SplashScreen : Form
    {
        #region Fields

        private static SplashScreen splash;
        private static readonly object splashLock = new object();
        private static bool closeRequested;
        private readonly Label labelStatus;

        #endregion Fields

        #region Constructors

        public SplashScreen()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.BackColor = Color.White;

            Image image = Properties.Resources.Splash;
            this.ClientSize = image != null ? image.Size : new Size(400, 300);
            this.BackgroundImage = image;
            this.BackgroundImageLayout = ImageLayout.Stretch;

            labelStatus = new Label();
            labelStatus.Dock = DockStyle.Bottom;
            labelStatus.Height = 20;
            labelStatus.BackColor = Color.Transparent;
            labelStatus.TextAlign = ContentAlignment.MiddleLeft;
            this.Controls.Add(labelStatus);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Shows the splash and runs its message loop until CloseSplashScreen; a second call while
        /// it is shown does nothing.
        /// </summary>
        public static void ShowSplashScreen()
        {
            lock (splashLock)
            {
                if (splash != null)
                    return;
                closeRequested = false;
                splash = new SplashScreen();
            }
            Application.Run(splash);
            lock (splashLock)
            {
                splash.Dispose();
                splash = null;
            }
        }

        public static void CloseSplashScreen()
        {
            lock (splashLock)
            {
                closeRequested = true;
                if (splash != null && splash.IsHandleCreated)
                    splash.BeginInvoke(new MethodInvoker(splash.Close));
            }
        }

        public static void UdpateStatusText(string text)
        {
            lock (splashLock)
            {
                SplashScreen shown = splash;
                if (shown != null && shown.IsHandleCreated)
                    shown.BeginInvoke(new MethodInvoker(delegate { shown.labelStatus.Text = text; }));
            }
        }

        /// <summary>
        /// A close asked for before the window had its handle is carried out once it is shown.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            lock (splashLock)
            {
                if (closeRequested)
                    this.Close();
            }
        }

        #endregion Methods
    }
}
