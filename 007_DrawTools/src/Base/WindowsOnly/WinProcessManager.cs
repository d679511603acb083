using System;
using System.Runtime.InteropServices;

namespace Base.WindowsOnly
{
	/// <summary>
	/// Summary description for ProcessManager.
	/// </summary>
	/// 
	[ComVisible(false)]
	public class WinProcessManager : ProcessManager
	{
		#region Constructors _________________________________________________

		//--------------------------------------------------------------------
		
		public WinProcessManager() : base()
		{
		} // ctor

		//--------------------------------------------------------------------
		public WinProcessManager(string name , string args, string workingdir) : base(name , args, workingdir)
		{
			// The constructors that take arguments start the program immediately. The
			// parameterless one does not.
			this.RunNow();
		} // ctor

		//--------------------------------------------------------------------
		public WinProcessManager(string name , string args, string workingdir , bool wait) : 
			base(name , args, workingdir , wait)
		{
			this.RunNow();
		} // ctor

		//--------------------------------------------------------------------
		protected void RunNow()
		{
			try
			{
				// do not start a new thread

				// Away from Windows there is no notepad or explorer: the report or folder opens in the desktop's opener.
				string name = ((this.ProcessName == "notepad.exe" || this.ProcessName == "explorer.exe") && Environment.OSVersion.Platform == PlatformID.Unix) ? "xdg-open" : this.ProcessName;
				System.Diagnostics.ProcessStartInfo earlyBindInfo = new System.Diagnostics.ProcessStartInfo(name);
				earlyBindInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;

				// notepad and explorer take their whole command line as the one path; Mono splits Arguments like a shell, so it goes to the opener in single quotes.
				earlyBindInfo.Arguments = (name == "xdg-open") ? "'" + this.Arguments.Replace("'", "'\\''") + "'" : this.Arguments;
				earlyBindInfo.WorkingDirectory = this.WorkingDirectory;

				System.Diagnostics.Process newProcess = new System.Diagnostics.Process();
				newProcess.StartInfo = earlyBindInfo;
				// Nothing listens for the Exited event.
				newProcess.EnableRaisingEvents = false;

				// start a new process

				newProcess.Start();

				if (this.Wait)
				{
					newProcess.WaitForExit();
				}
			}
			catch(System.Exception exception)
			{
				// Start failures, such as a missing file or a bad working directory, are shown in
				// a message box and not thrown, so the constructors do not fail because of them.
				System.Windows.Forms.MessageBox.Show(exception.Message.ToString() , "Open Notepad Style Report Error");
			}
		}

		//--------------------------------------------------------------------

		#endregion
	} // EOF
} // EOF
