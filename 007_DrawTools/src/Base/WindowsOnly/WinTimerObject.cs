/*
 * Wraps a Windows Forms timer so the drawing layer's TimerObject can start, stop and set the
 * interval, with each Tick passed on through OnRaiseTick. After Dispose the timer field is null,
 * so the guarded methods do nothing and IsEnabled returns false.
 */
using System;

namespace Base.WindowsOnly
{
	/// <summary>
	/// Windows-specific timer built on a System.Windows.Forms.Timer.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible( false )]
	public class WinTimerObject:Drawing.TimerObject
	{
		private System.Windows.Forms.Timer _timer;

		public WinTimerObject() : base()
		{
			// This constructor leaves the timer off until Start or SetInterval enables it.
			_timer = new System.Windows.Forms.Timer();		
			_timer.Tick +=new EventHandler(_timer_Tick);
			_timer.Enabled = false;

		}

		public WinTimerObject( System.ComponentModel.IContainer container ) : base()
		{
			_timer = new System.Windows.Forms.Timer( container );
			_timer.Tick +=new EventHandler(_timer_Tick);
			// Unlike the default constructor, this one starts ticking at once, using the timer's
			// default interval.
			_timer.Enabled = true;

		}

		private void _timer_Tick(object sender, EventArgs e)
		{
			OnRaiseTick( sender, e );
		}
	

		#region Public members

		/// <summary>
		/// Stops and disposes of the underlying timer.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			if(_timer != null )
			{
				_timer.Stop();
				_timer.Dispose();
			}
			_timer = null;
		}

		public override  bool IsEnabled()
		{
			return(_timer != null && _timer.Enabled );
		}

		public override void Stop()
		{
			if(_timer != null )
			{
				_timer.Stop();
				_timer.Enabled = false;
			}
		}

		public override  void SetInterval( int millisecs )
		{
			if(_timer != null )
			{
				_timer.Interval = millisecs;
			}
		}

		public override  void SetInterval( int millisecs, bool enabled )
		{
			if(_timer != null )
			{
				_timer.Interval = millisecs;
				_timer.Enabled = enabled;
			}
		}
	
		public override  void Start()
		{
			if(_timer != null )
			{
				_timer.Enabled= true;
				_timer.Start();
			}	
		}

		/// <summary>
		/// Returns null once Dispose has run.
		/// </summary>
		public override object GetTimerObject()
		{
			return _timer;
		}
		#endregion Public members
	}
}
