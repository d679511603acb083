/*
 * Font list entry keyed by number. Initial copies ShortName to LongName, and it runs before the
 * constructor sets ShortName.
 */
namespace DrawTools
{
	/// <summary>
	/// Font information
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ListFont : ControlBase.ListEntityBase
	{
		public ListFont(long key, string strShortName)
		{
			Key = key;
			Initial();
			ShortName = strShortName;
		}

		public ListFont(long key)
		{
			Key = key;
			Initial();
		}

		private void Initial()
		{
			LongName = ShortName;
		}
	}
}
