/*
 * Builds a System.Drawing.StringFormat from the platform-neutral alignment and NoClip settings and
 * caches it in _Format. The cache is rebuilt whenever it is missing or Dirty is set, and
 * disposeFormat releases it. The object returned is owned by this instance.
 */
using System;
using Base.Drawing;
using System.Runtime.InteropServices;

namespace Base.WindowsOnly
{
	/// <summary>
	/// Summary description for WinStringFormat.
	/// </summary>
	[ComVisible(false)]
	public class WinStringFormat :  Base.Drawing.StringFormat , IDisposable
	{
		private System.Drawing.StringFormat _Format;

		#region Constructors __________________________________________________
		//--------------------------------------------------------------------

		public	WinStringFormat() : base()
		{
		}
		//--------------------------------------------------------------------

		public	WinStringFormat(bool noClipIn) : base(noClipIn)
		{
		}
		//--------------------------------------------------------------------
		
		public	WinStringFormat(Base.Drawing.StringFormat format) : base(format)
		{
		}
		#endregion

		#region Public Methods  __________________________________________________
		//--------------------------------------------------------------------
		
		public override object GetStringFormat() 
		{
			// Rebuilds when no format exists yet or when a base property has flagged the format as
			// Dirty.
			if ( (this._Format == null) || (this.Dirty == true) )
			{
				if (this._Format != null)
				{
					// The previous native format is released before it is replaced, so callers
					// holding an old reference are left with a disposed object.
					this._Format.Dispose();
				}

				// NoClip selects only the NoClip flag; otherwise a copy of the generic typographic
				// format is used.
				if (this.NoClip)
				{
					this._Format = new System.Drawing.StringFormat(System.Drawing.StringFormatFlags.NoClip );
				}
				else 
				{
					this._Format = new System.Drawing.StringFormat(System.Drawing.StringFormat.GenericTypographic);
				}

				// Now add the baseclass properties

				switch (this.LineAlignment)
				{
					// Maps vertical alignment. Any other value keeps the default of the format
					// just created.
					case Base.Drawing.StringAlignment.Center:
						this._Format.LineAlignment =  System.Drawing.StringAlignment.Center;
						break;
					case  Base.Drawing.StringAlignment.Near:
						this._Format.LineAlignment = System.Drawing.StringAlignment.Near;
						break;
					case  Base.Drawing.StringAlignment.Far:
						this._Format.LineAlignment = System.Drawing.StringAlignment.Far;
						break;
				} // EOF

				// Maps horizontal alignment in the same way.
				switch (this.Alignment)
				{
					case Base.Drawing.StringAlignment.Center:
						this._Format.Alignment = System.Drawing.StringAlignment.Center;
						break;
					case  Base.Drawing.StringAlignment.Near:
						this._Format.Alignment = System.Drawing.StringAlignment.Near;
						break;
					case  Base.Drawing.StringAlignment.Far:
						this._Format.Alignment = System.Drawing.StringAlignment.Far;
						break;
				} // EOF
			} // EOF
			// Returns the cached format. Callers must not dispose it, because this instance still
			// owns it.
			return this._Format;
		}

		#endregion

		#region  Protected Methods _____________________________________________
		//--------------------------------------------------------------------
		
		protected override void disposeFormat()
		{
			// Nulling the field after disposal makes the next GetStringFormat build a fresh
			// format.
			if (this._Format != null)
			{
				this._Format.Dispose();
				this._Format = null;
			}
		}
		#endregion
	} // EOF
} // EOF
