using System;
using System.Windows.Forms;
using Base.Interfaces;

namespace Base.WindowsOnly
{
	/// <summary>
	/// Help balloon shown as a tool tip over the owner window, at a point given in screen coordinates.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class WinBalloonHelp : IBalloonHelp
	{
		private ToolTip toolTip = new ToolTip();
		private IWin32Window owner;

		public WinBalloonHelp(object owner, bool balloon)
		{
			this.owner = (IWin32Window)owner;
			toolTip.IsBalloon = balloon;
			SetDefaults();
		}

		public string Caption { get; set; }
		public string Content { get; set; }
		public int Timeout { get; set; }

		public int CharacterCutOff
		{
			get { return 60; }
		}

		public char SplitCharacter
		{
			get { return ' '; }
		}

		/// <summary>
		/// 0 none, 1 information, 2 warning, 3 error, as System.Windows.Forms.ToolTipIcon.
		/// </summary>
		public void SetIcon(int icon)
		{
			toolTip.ToolTipIcon = (ToolTipIcon)icon;
		}

		public void SetDefaults()
		{
			if (Timeout <= 0)
				Timeout = 5000;
			toolTip.UseFading = true;
			toolTip.UseAnimation = true;
		}

		public void Show(int x, int y)
		{
			toolTip.ToolTipTitle = Caption ?? "";
			Control control = owner as Control;
			System.Drawing.Point p = control != null ? control.PointToClient(new System.Drawing.Point(x, y)) : new System.Drawing.Point(x, y);
			toolTip.Show(Content ?? "", owner, p.X, p.Y, Timeout);
		}

		public void Dispose()
		{
			toolTip.Dispose();
		}
	}
}
