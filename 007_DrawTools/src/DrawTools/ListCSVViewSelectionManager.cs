using System.Windows.Forms;

using ControlBase;
using ResourcesBase;

namespace DrawTools
{
	#region ListCSVViewSelection
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ListCSVViewSelectionManager : ListEntityManager
	{
		public ListCSVViewSelectionManager()
			: base()
		{
			EntityType = typeof(ListEntityBase); 
		}

		/// <summary>
		/// Load CSV view types
		/// </summary>
		public void LoadList(string func)
		{
			TheList.Clear();

			Key = -1;
            ListEntityBase obj = null;
			int count = 1;
			// get 100 Viewtypes - start at one
			int iMax = 100;
			// Points use the 10xx layouts and entities ("ne") use 20xx; the stored value carries
			// the prefix, e.g. "2001".
			string prefix = "10";
			// for entities use 20
			if (func == "ne")
				prefix = "20";
            // get the CSV view types
			for (int i = 1; i <= iMax; i++)
            {
				// As with views, the first missing resource stops the loop, so layout numbers must
				// be contiguous.
				string s = PDN_Resources.GetString("Names.CSV.View." + prefix + i.ToString("00") + ".Text");
                // NOTE WE FINISH EARLY IF THERE ARE FEWER THAN 100 TYPES
                if (string.IsNullOrEmpty(s))
                    break;
				obj = new ListEntityBase(count++, s, prefix + i.ToString("00"));
                base.Add(obj);
            }
		}
	}
	#endregion

}
