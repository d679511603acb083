namespace Base.Drawing
{
	using System;
	using System.Drawing;
	/// <summary>
	/// Platform independent string format.
	///
	/// Alignment is the horizontal alignment: Near, Center and Far
	/// correspond to Left, Center and Right.
	/// LineAlignment is the vertical alignment of the text.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class StringFormat: IDisposable
	{
		private StringAlignment _Alignment;
		public StringAlignment Alignment 
		{ 
			get {return _Alignment;}
			set 
			{ 
				// Only a real change marks the format dirty, so assigning the value it already has
				// leaves Dirty untouched.
				if (this._Alignment != value)
				{
					this.Dirty = true;
					this._Alignment = value;
				}
			}
		}

		private StringAlignment _lineAlignment;
		public StringAlignment LineAlignment 
		{ 
			get {return _lineAlignment;}
			set 
			{ 
				if (this._lineAlignment != value)
				{
					this.Dirty = true;
					this._lineAlignment = value;
				}
			}
		}
		public bool NoClip { get; set;}
		/// <summary>
		/// if either alignment value changes set this to true.
		/// </summary>
		public bool Dirty { get; set;}

		public StringFormat()
		{
			this.Dirty = false;
		}

		public StringFormat(bool noClipIn)
		{
			this.Dirty = false;
			this.NoClip = noClipIn;
		}

		public StringFormat(StringFormat format)
		{
			this.Alignment		= format.Alignment;
			this.LineAlignment	= format.LineAlignment;
			// The setters above may have set Dirty, so a fresh copy is reset to clean. NoClip is
			// not copied and stays false.
			this.Dirty			= false;
		}

		public void Dispose()
		{
			disposeFormat();
		}

		protected virtual void disposeFormat()
		{
		}

		/// <summary>
		/// Returns null here; overrides supply the platform's own format object.
		/// </summary>
		public virtual object GetStringFormat()
		{
			return null;
		}

		public virtual TextAlign GetTextAlign()
		{
			switch (this.Alignment)
			{
				case StringAlignment.Near:		return TextAlign.Left;
				case StringAlignment.Center:	return TextAlign.Center;
				case StringAlignment.Far:		return TextAlign.Right;
				// Any value outside Near, Center and Far falls back to Left.
				default:						return TextAlign.Left;
			}
		}
	}
}
