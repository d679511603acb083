using System;
using Base.Drawing;

namespace  Base.WindowsOnly
{
	/// <summary>
	/// Windows-specific mouse event arguments built from a System.Windows.Forms.MouseEventArgs.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible( false )]
	public class WinMouseEventArgs:Drawing.MouseEventArgs
	{
		System.Windows.Forms.MouseEventArgs _MouseEventArgs;

		/// <summary>
		/// Any other argument type leaves every field at its default and GetMouseEventArgs returns
		/// null.
		/// </summary>
		public WinMouseEventArgs( object args )
		{
			if ( args is System.Windows.Forms.MouseEventArgs )
			{
				System.Windows.Forms.MouseEventArgs mea = ( System.Windows.Forms.MouseEventArgs )args;
				_MouseEventArgs = mea;
				// This cast relies on the toolkit's MouseButtons values being the same as the
				// Windows Forms flags.
				Button = ( MouseButtons )( Int32 )mea.Button;
				Clicks = mea.Clicks;
				Delta = mea.Delta;
				X = mea.X;
				Y = mea.Y;
			}
		}

		#region Object overriden methods
		/// <summary>
		/// Returns the System.Windows.Forms.MouseEventArgs that matches this object.
		/// </summary>
		/// <returns>The System.Windows.Forms.MouseEventArgs, or null if none was given.</returns>
		public override object GetMouseEventArgs()
		{
			return	this._MouseEventArgs;
		}
		#endregion Object overriden methods
	}
}
