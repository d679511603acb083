/*
 * Defines plain data carriers for clipboard handling: per-format filter flags, event arguments
 * that wrap a clip object, and a serializable custom payload that renders itself as tagged text.
 */
namespace Base.Clipboard
{
	using System;
		
	/// <summary>
	/// This structure summarizes which clipboard format filters are active.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public struct FilterActiveStruct
	{
		public bool IsFilterTextActive;
		public bool IsFilterRtfActive;
		public bool IsFilterImageActive;
		public bool IsFilterRawActive;
		public bool IsFilterHtmlActive;
		public bool IsFilterAudioActive;
		public bool IsFilterDropActive;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="state"></param>
		public FilterActiveStruct(bool state)
		{
			// Sets all seven filter flags to the one given state.
			IsFilterTextActive = state;
			IsFilterRtfActive = state;
			IsFilterImageActive = state;
			IsFilterRawActive = state;
			IsFilterHtmlActive = state;
			IsFilterAudioActive = state;
			IsFilterDropActive = state;
		}

		/// <summary>
		/// Copies the seven flags one field at a time. Because this is a struct method, it changes
		/// only the instance it is called on, so calling it on a copy, such as a value read from a
		/// property, leaves the source unchanged.
		/// </summary>
		public void Copy(FilterActiveStruct state)
		{
			IsFilterTextActive = state.IsFilterTextActive;
			IsFilterRtfActive = state.IsFilterRtfActive;
			IsFilterImageActive = state.IsFilterImageActive;
			IsFilterRawActive = state.IsFilterRawActive;
			IsFilterHtmlActive = state.IsFilterHtmlActive;
			IsFilterAudioActive = state.IsFilterAudioActive;
			IsFilterDropActive = state.IsFilterDropActive;
		}
	}

	/// <summary>
	/// Event arguments carrying clipboard data.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ClipboardEventArgs
	{
		/// <summary>
		/// argument, may be null.
		/// </summary>
		public ClipObjectBase dataObject;

		public ClipboardEventArgs(ClipObjectBase data)
		{
			dataObject = data;
		}
	}
	[System.Serializable]
	[System.Runtime.InteropServices.ComVisible(false)]
	public class CustomFormatStruct
	{
		public bool textActive = true;
		public bool rtfActive = true;
		public bool audioActive = true;
		public bool imageActive = true;
		public string data = string.Empty;
		public string name = string.Empty;
		/// <summary>
		/// Every argument replaces its field initialiser, so the defaults of true and empty only
		/// survive for members this constructor does not set.
		/// </summary>
		public CustomFormatStruct(bool ta, bool ra, bool aa, bool ia, string d, string n) 
		{
			this.textActive = ta;
			this.rtfActive = ra;
			this.audioActive = aa;
			this.imageActive = ia;
			this.data = d;
			this.name = n;
		}

		/// <summary>
		/// Writes a fixed header, then the four flags as True or False, then wraps data in an
		/// element named after name. For example, name "Note" and data "abc" end the text with
		/// "&lt;Note&gt;\n\tabc\n&lt;/Note&gt;" and no trailing newline. Neither value is escaped,
		/// so markup characters pass through as they are.
		/// </summary>
		public override string ToString() 
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("This is an example of the kinds of data that can be passed using the Clipboard\n\n");
			sb.Append("<CustomFormatStruct>\n");
			sb.Append("\t Text Data Sent: " + this.textActive.ToString() + "\n");
			sb.Append("\t  Rtf data sent: " + this.rtfActive.ToString() + "\n");
			sb.Append("\tAudio data sent: " + this.audioActive.ToString() + "\n");
			sb.Append("\tImage data sent: " + this.imageActive.ToString() + "\n");
			sb.Append("</CustomFormatStruct>\n\n");
			sb.Append( "<" + this.name + ">\n");
			sb.Append("\t" + this.data + "\n");
			sb.Append( "</" + this.name + ">" );
			return sb.ToString();
		}

	}

}
