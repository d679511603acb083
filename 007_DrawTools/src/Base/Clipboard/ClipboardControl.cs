/*
 * Holds the current clip object and a text buffer, and switches clipboard monitoring on or off
 * through a virtual hook. In this base class the platform hooks (SetClipManagerObject,
 * RegisterClipboardViewer, Dispose) do nothing, so the text buffer is the only working store.
 * Setting ClippingActive first stores the flag and then passes it to RegisterClipboardViewer.
 */
namespace Base.Clipboard
{
	/// <summary>
	/// Class to provide base functionality for clipboard handling.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ClipboardControl
	{
		protected int clipCount;

		private ClipObjectBase currentClip;
		public ClipObjectBase CurrentClip
		{
			get {return currentClip;}
			set {currentClip = value;}
		}

		/// <summary>
		/// Starts with every format filter off.
		/// </summary>
		protected FilterActiveStruct filterActiveStruct = new FilterActiveStruct(false);

		private string _ClipString = string.Empty;
		public string ClipString
		{
			get { return _ClipString; }
			set { _ClipString = value; }
		}

		private bool clippingActive;
		/// <summary>
		/// State of the clipboard monitoring.
		/// </summary>
		public virtual bool ClippingActive
		{
			get {return clippingActive;}
			set 
			{	
				clippingActive = value;
				// This runs on every set, even when the value has not changed, so an override must
				// accept repeated calls with the same flag.
				RegisterClipboardViewer(clippingActive);
			}
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ClipboardControl()
		{
			this.ClipString = "";
		}


		public virtual void SetClipManagerObject(object mng)
		{
		}

		public virtual void Clear()
		{
			ClipString = "";
		}

		public virtual string GetClipString()
		{
			return ClipString;
		}

		public virtual void SetClipString(string indata)
		{
			ClipString = indata;
		}

		public virtual void RegisterClipboardViewer(bool on)
		{
		}
		
		public virtual void Dispose()
		{
		}
	}
}
