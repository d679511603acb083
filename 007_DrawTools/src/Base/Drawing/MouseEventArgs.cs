using System;

namespace Base.Drawing
{
	/// <summary>
	/// Platform independent mouse event data; a device class fills it from the platform's own
	/// event and hands that back through GetMouseEventArgs.
	/// For the events the program makes itself Delta carries where the position comes from:
	/// -1 a replayed move that only refreshes the view, 1 the DGS mandrel rather than the mouse.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class MouseEventArgs : EventArgs
	{
		public MouseButtons Button { get; set; }
		public int Clicks { get; set; }
		public int Delta { get; set; }
		public int X { get; set; }
		public int Y { get; set; }
		/// <summary>
		/// Set for a touch held down; the mouse never sets it.
		/// </summary>
		public bool LongPress { get; set; }

		public MouseEventArgs()
		{
		}

		public MouseEventArgs(MouseButtons button, int clicks, int x, int y, int delta)
		{
			Button = button;
			Clicks = clicks;
			X = x;
			Y = y;
			Delta = delta;
		}

		public Point Location
		{
			get { return new Point(X, Y); }
		}

		/// <summary>
		/// A button is held, as while dragging.
		/// </summary>
		public bool IsMouseDown
		{
			get { return Button != MouseButtons.None; }
		}

		public bool IsMouseRefreshOnly
		{
			get { return Delta == -1; }
		}

		public bool IsDGSMandrel
		{
			get { return Delta == 1; }
		}

		/// <summary>
		/// The position is the mouse's own, neither the mandrel's nor a replay.
		/// </summary>
		public bool IsMouseUsed
		{
			get { return !IsDGSMandrel && !IsMouseRefreshOnly; }
		}

		/// <summary>
		/// Returns null here; derived types return the platform's event.
		/// </summary>
		public virtual object GetMouseEventArgs()
		{
			return null;
		}
	}
}
