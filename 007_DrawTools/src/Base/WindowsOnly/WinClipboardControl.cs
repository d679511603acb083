using System.Runtime.InteropServices;

using Base;
using Base.Clipboard;
using Base.Drawing;

namespace Base.WindowsOnly
{
	/// <summary>
	/// Summary description for ClipboardControl.
	/// </summary>
	/// 
	[ComVisible(false)]
	public class WinClipboardControl : Base.Clipboard.ClipboardControl
	{
		private WinClipboardForm clipForm;

		public WinClipboardControl() : base()
		{
			// All three filters are switched on before the form is built, because the form
			// receives filterActiveStruct when it is constructed.
			this.filterActiveStruct.IsFilterTextActive = true;
			this.filterActiveStruct.IsFilterHtmlActive = true;
			this.filterActiveStruct.IsFilterRtfActive  = true;

			this.clipForm = new WinClipboardForm(this.filterActiveStruct);
			this.clipForm.ClippingActive = true;
			// attach the event
			this.clipForm.OnClipboardStatusChange +=new WinClipboardForm.OnClipboardStatusChangeEventHandler(this.clipSpy_OnClipboardStatusChange);
		} // ctor


		//------------------------------------------------------------------------------------

		
		public override void Clear()
		{
			// The base implementation is used only when there is no clipboard form.
			if (this.clipForm != null)
			{
				this.clipForm.ClearClipboard();
				return;
			}
			base.Clear();
		}


 		//------------------------------------------------------------------------------------

		
		public override void SetClipString(string indata)
		{
			if (this.clipForm != null)
			{
				this.clipForm.SetClipString(indata);
				return;
			}
			base.SetClipString(indata);
		}


		//------------------------------------------------------------------------------------

		
		public override string GetClipString()
		{
			if (this.clipForm != null)
			{
				return this.clipForm.GetClipString();
			}
			return base.GetClipString();
		}

 		//------------------------------------------------------------------------------------

		
		public override void RegisterClipboardViewer(bool on)
		{
			if (this.clipForm != null)
			{
				this.clipForm.RegisterClipboardViewer(on);
			}
		}

		//------------------------------------------------------------------------------------

		public override void Dispose()
		{
			if (this.clipForm != null)
			{
				this.clipForm.Dispose();
			}
		}

 		//------------------------------------------------------------------------------------

		
		public virtual void clipSpy_OnClipboardStatusChange(object sender, Base.Clipboard.ClipboardEventArgs ce)
		{
			// Any failure while reading the data is swallowed. ClipString has already been reset,
			// so it stays empty.
			try
			{
				Base.Clipboard.ClipObjectBase dataObject = ce.dataObject;

				// init the clip string
				this.clipForm.ClipString = string.Empty;
				int counter = 0;
				
				// default stores the text, html and rtf blocks - copy this into the main system

				foreach (bool bformat in dataObject.formatStatus)
				{
					if ((bformat == true) && (dataObject.dataFormats[counter] == "Text") )
					{
						this.clipForm.ClipString = dataObject.rawDataBuffers[counter];
						break;
					}
					++counter;
				}
			} 
			catch
			{
				// do not throw exception - if no text is available , just move ahead and let the normal clipboard process work
				// no message, for this case means no data in clip board
			}
		} // clipboard handler

	} // EOF

} // EOF



//------------------------------------------------------------------------------------
