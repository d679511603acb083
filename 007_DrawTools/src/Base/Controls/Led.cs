/*
 * Defines a base LED indicator whose members are virtual placeholders. The base versions draw
 * nothing, report not visible and return null, so a derived platform class supplies the actual
 * painting and state changes.
 */
using System;
using System.Windows.Forms;

namespace Base.Controls
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class Led
	{
		private bool _Flash;
		public  bool ErrorShown = true;
		private bool _Active = true;
		private int _delayVisible = 5;

		public Led()
		{
		}

		public virtual bool Active
		{
			get { return _Active; }
			set 
			{
				// Stores the new state before Invalidate so an override that repaints reads the
				// updated value.
				_Active = value;
				Invalidate();
			}
		}

		public virtual int SetVisibleDelayTicks
		{
			get {return _delayVisible;}
			set {_delayVisible = value;}
		}
		
		public bool Flash
		{
			get { return _Flash; }
			set { _Flash = value ; }
		}
		
		protected virtual void Invalidate()
		{
		}

		public virtual object GetObject()
		{
			return null;
		}

		public virtual void SetLocation(float x, float y)
		{
		}

		public virtual void SetVisibleOnDelayExpiry()
		{
		}

		public virtual void SetGreen()
		{
		}


		public virtual bool SetRed()
		{
			return false;
		}

		public virtual bool IsVisible()
		{
			return false;
		}

		public virtual void SetVisible(bool visible)
		{
		}
		
		public virtual void OnPaint(object sender, EventArgs args)
		{
		}
	}
}
