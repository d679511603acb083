/*
 * Base timer that exposes a Tick event, while its control methods do nothing and report it as
 * disabled; subclasses supply the real timer and raise Tick through OnRaiseTick.
 */
namespace Base.Drawing
{
	using System;
	using System.Windows.Forms;
	[System.Runtime.InteropServices.ComVisible(false)]
	public class TimerObject : IDisposable
	{
		public event EventHandler Tick;

		public TimerObject()
		{
		}

		protected virtual void OnRaiseTick(object obj, EventArgs e)
		{
			EventHandler handler = null;

			// Copying the delegate into a local before the null check means that a handler removed
			// in between cannot turn the call into a null call.
			handler = Tick;

			if (handler != null)
			{
				handler(obj, e);
			}
		}

		public virtual void Dispose()
		{
		}

		public virtual bool IsEnabled()
		{
			return false;
		}

		public virtual void Stop()
		{
		}

		public virtual void SetInterval(int millisecs)
		{
		}

		public virtual void SetInterval(int millisecs, bool enabled)
		{
		}

		public virtual void Start()
		{
		}

		public virtual object GetTimerObject()
		{
			return null;
		}
	}
}
