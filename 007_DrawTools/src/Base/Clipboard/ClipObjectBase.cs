namespace Base.Clipboard
{
	/// <summary>
	/// The data of one clipboard change: for each format name whether the clipboard held it and,
	/// when it did, its text.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ClipObjectBase
	{
		public string[] dataFormats;
		public bool[] formatStatus;
		public string[] rawDataBuffers;

		public ClipObjectBase(string[] formats)
		{
			dataFormats = formats;
			formatStatus = new bool[formats.Length];
			rawDataBuffers = new string[formats.Length];
		}
	}
}
