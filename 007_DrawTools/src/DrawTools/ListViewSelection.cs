/*
 * Fills two pick lists: view types read from numbered resource keys, and paper sizes from a
 * constant array, each entry carrying a four-digit code as its value.
 */
using System.Windows.Forms;

using ControlBase;
using ResourcesBase;

namespace DrawTools
{
	#region ListViewSelection
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ListViewSelectionManager : ListEntityManager
	{
		public ListViewSelectionManager()
			: base()
		{
			EntityType = typeof(ListEntityBase); 
		}

		/// <summary>
		/// Load view types
		/// </summary>
		public void LoadList(string func)
		{
			TheList.Clear();

			Key = -1;
            ListEntityBase obj = null;
            // get 100 Viewtypes - start at one
            int count = 1;
            int iMax = 100;
            // Keys run from Names.View.1001.Text to Names.View.1100.Text; the first missing or
            // empty one ends the list, so numbers after a gap are never loaded.
            for (int i = 1; i <= iMax; i++)
            {
                string s = PDN_Resources.GetString("Names.View.10" + i.ToString("00") + ".Text");
                // NOTE WE FINISH EARLY IF THERE ARE FEWER THAN 100 TYPES
                if (string.IsNullOrEmpty(s))
                    break;
                obj = new ListEntityBase(count++, s, "10" + i.ToString("00"));
                base.Add(obj);
            }
		}
	}
	#endregion

	#region ListPaperSizeSelection
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ListPaperSizeSelectionManager : ListEntityManager
	{
		public ListPaperSizeSelectionManager()
			: base()
		{
			EntityType = typeof(ListEntityBase); 
		}

		/// <summary>
		/// Load paper types
		/// </summary>
		public void LoadList(string func)
		{
			TheList.Clear();

			Key = -1;
            ListEntityBase obj = null;
            int count = 1;
            // get the paper types
            for (int i = 0; i < CommonSettings.CSconstants.PaperTypes.Length; i++)
            {
                // Codes come from the array index, so the first paper size gets "1000" while the
                // first view type gets "1001"; reordering the array changes every code.
                obj = new ListEntityBase(count++, CommonSettings.CSconstants.PaperTypes[i], "10" + i.ToString("00"));
                base.Add(obj);
            }
		}
	}
	#endregion
}
