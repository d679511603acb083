/*
 * Adapts the abstract Led onto a WinLed instance, forwarding state, placement and painting to it.
 * Setters repaint after each change, and the colour methods write only when the state actually
 * differs. SetVisibleOnDelayExpiry acts as a countdown, so it is meant to be called repeatedly.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

using Base;
using Base.Controls;

namespace Base.WindowsOnly
{
	/// <summary>
	/// Summary description for Led.
	/// </summary>
	[ComVisible(false)]
	public class WinLedManager : Led
	{
		/// <summary>
		/// Created in the constructor and never reassigned, so the forwarding members use it
		/// without null checks.
		/// </summary>
		private WinLed led;


		public WinLedManager() : base()
		{
			this.led = new WinLed();
		} // ctor

		//------------------------------------------------------------------------------------

		public override bool Active
		{
			get
			{
				return this.led.Active;
			}
			set
			{
				this.led.Active = value;
				// Changing state forces a repaint so the new state is shown.
				this.Invalidate();
			}

		} // EOF

		//------------------------------------------------------------------------------------

		public override int SetVisibleDelayTicks
		{
			get
			{
				return this.led.SetVisibleDelayTicks;
			}
			set
			{
				this.led.SetVisibleDelayTicks = value;
				this.Invalidate();
			}

		} // EOF

		//------------------------------------------------------------------------------------

		public override object GetObject()
		{
			// Returns the inner WinLed itself, so callers that cast it can host it as a control.
			if (this.led != null)
			{
				return this.led;
			}
			return null;
		} // EOF
		
		//------------------------------------------------------------------------------------

		public override void SetLocation(float x , float y)
		{
			// Coordinates are truncated, so 10.7 becomes 10. Location is written only when the
			// whole-pixel position changes.
			if ( (this.led.Location.X != (int)x) || (this.led.Location.Y != (int)y) )
			{
				this.led.Location = new Point((int)x,(int)y);
			}

		} // EOF
		
		//------------------------------------------------------------------------------------

		public override void SetVisibleOnDelayExpiry()
		{
			// decrement the tick timer 
			this.SetVisibleDelayTicks--;

			// For example, ticks at 2 become 1 and a hidden LED is shown, while ticks at 0 become
			// -1 and nothing changes. Each decrement goes through the property setter and so also
			// repaints.
			if ( (this.SetVisibleDelayTicks > -1) && ( this.led.Visible == false) )
			{
				this.led.Visible = true;
			}

		} // EOF
		

		//------------------------------------------------------------------------------------

		public override void SetGreen()
		{
			// Green means steady, with no flashing.
			if ( (this.led.Flash == true) || (this.led.ColorOn != Color.LightGreen) )
			{
				this.led.Flash = false;
				this.led.ColorOn = Color.LightGreen;
			}

		} // EOF

		//------------------------------------------------------------------------------------

		public override bool SetRed()
		{
			// Red means flashing. The method returns true only when it switched into that state,
			// and returns false if it was already flashing red; in both cases the LED ends up
			// visible.
			if ( (this.led.Flash == false) || (this.led.ColorOn != Color.Red) )
			{
				this.led.Flash = true;
				this.led.ColorOn = Color.Red;
				this.led.Visible = true;

				return true;
			}
			
			this.led.Visible = true;
			return false;

		} // EOF

		//------------------------------------------------------------------------------------

		public override bool IsVisible()
		{
			return this.led.Visible;
		} // EOF

		//------------------------------------------------------------------------------------
	
		public override void SetVisible(bool visible)
		{	
			this.led.Visible = visible;
			// Forces a repaint after a visibility change.
			this.led.Invalidate();

		} // EOF

		//------------------------------------------------------------------------------------

		protected override void Invalidate()
		{
			this.led.Invalidate();
		}

		//------------------------------------------------------------------------------------

		public override void OnPaint(object sender , System.EventArgs args)
		{
			// Painting is handed to the WinLed.
			this.led.OnPaint(sender , args);
		} // EOF

		//------------------------------------------------------------------------------------

	} // EOF




} // EOF
