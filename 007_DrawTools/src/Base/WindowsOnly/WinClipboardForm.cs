using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Base.Clipboard;

namespace Base.WindowsOnly
{
	/// <summary>
	/// Hidden window that joins the clipboard viewer chain, reads the clipboard on each change
	/// and reports it through OnClipboardStatusChange. ClipString holds the text the program
	/// works with.
	/// </summary>
	[ComVisible(false)]
	public class WinClipboardForm : Form
	{
		public delegate void OnClipboardStatusChangeEventHandler(object sender, ClipboardEventArgs ce);
		public event OnClipboardStatusChangeEventHandler OnClipboardStatusChange;

		private const int WM_DRAWCLIPBOARD = 0x0308;
		private const int WM_CHANGECBCHAIN = 0x030D;

		private FilterActiveStruct filters;
		private IntPtr nextViewer = IntPtr.Zero;
		private bool viewerRegistered;
		private bool clippingActive;

		public string ClipString = string.Empty;

		public WinClipboardForm(FilterActiveStruct filters)
		{
			this.filters = filters;
			this.ShowInTaskbar = false;
			this.CreateHandle();
		}

		public bool ClippingActive
		{
			get { return clippingActive; }
			set
			{
				clippingActive = value;
				RegisterClipboardViewer(value);
			}
		}

		/// <summary>
		/// Joins or leaves the viewer chain. Where the platform has no user32 viewer chain the
		/// window simply gets no change notices.
		/// </summary>
		public void RegisterClipboardViewer(bool on)
		{
			try
			{
				if (on && !viewerRegistered)
				{
					nextViewer = User32.SetClipboardViewer(this.Handle);
					viewerRegistered = true;
				}
				else if (!on && viewerRegistered)
				{
					User32.ChangeClipboardChain(this.Handle, nextViewer);
					viewerRegistered = false;
				}
			}
			catch (DllNotFoundException)
			{
			}
			catch (EntryPointNotFoundException)
			{
			}
		}

		public void ClearClipboard()
		{
			ClipString = string.Empty;
			System.Windows.Forms.Clipboard.Clear();
		}

		public void SetClipString(string data)
		{
			ClipString = data;
			if (!string.IsNullOrEmpty(data))
				System.Windows.Forms.Clipboard.SetText(data);
		}

		public string GetClipString()
		{
			return ClipString;
		}

		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case WM_DRAWCLIPBOARD:
					if (clippingActive && OnClipboardStatusChange != null)
						OnClipboardStatusChange(this, new ClipboardEventArgs(ReadClipboard()));
					if (nextViewer != IntPtr.Zero)
						User32.SendMessage(nextViewer, m.Msg, m.WParam, m.LParam);
					break;
				case WM_CHANGECBCHAIN:
					// The window leaving the chain is ours to skip when it is the next one;
					// otherwise the notice travels on.
					if (m.WParam == nextViewer)
						nextViewer = m.LParam;
					else if (nextViewer != IntPtr.Zero)
						User32.SendMessage(nextViewer, m.Msg, m.WParam, m.LParam);
					break;
				default:
					base.WndProc(ref m);
					break;
			}
		}

		/// <summary>
		/// The text of each format whose filter is active.
		/// </summary>
		private ClipObjectBase ReadClipboard()
		{
			List<string> formats = new List<string>();
			if (filters.IsFilterTextActive)
				formats.Add(DataFormats.Text);
			if (filters.IsFilterRtfActive)
				formats.Add(DataFormats.Rtf);
			if (filters.IsFilterHtmlActive)
				formats.Add(DataFormats.Html);
			ClipObjectBase clip = new ClipObjectBase(formats.ToArray());
			IDataObject data = System.Windows.Forms.Clipboard.GetDataObject();
			for (int i = 0; data != null && i < clip.dataFormats.Length; i++)
			{
				if (data.GetDataPresent(clip.dataFormats[i]))
				{
					clip.formatStatus[i] = true;
					clip.rawDataBuffers[i] = data.GetData(clip.dataFormats[i]) as string;
				}
			}
			return clip;
		}

		protected override void Dispose(bool disposing)
		{
			RegisterClipboardViewer(false);
			base.Dispose(disposing);
		}
	}
}
