using System.Drawing;
using System.Windows.Forms;
using ControlBase;
using ResourcesBase;
using JaltaRa;

namespace DrawTools
{
	#region ListPointAttributes - Display 
	/// <summary>
	/// This class is used to derive the list displayed from the ListEntityManager - standard method of
	/// populating the list was not adopted, because each area has its own rules.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ListPointAttributesDisplayManager : ListEntityManager
	{
		private DrawAreaControl _Dac;

		public ListPointAttributesDisplayManager(DrawAreaControl dac)
			: base()
		{
			_Dac = dac;
			EntityType = typeof(ListEntityBase); 
		}

		/// <summary>
		/// Load display attributes options
		/// </summary>
		public void LoadList()
		{
			// The list is rebuilt from scratch on every call, so keys restart at zero and the four
			// display styles always take keys 0 to 3 in this order.
			TheList.Clear();

			// Key is reset here but the entries below carry their own keys from inc, not from Key.
			Key = -1;
			int inc = 0;
			ListEntityBase obj = null;
			
			obj = new ListEntityBase(inc++, PDN_Resources.GetString("Point.Attributes.Display.Standard.Text"));
			base.Add(obj);
			obj = new ListEntityBase(inc++, PDN_Resources.GetString("Point.Attributes.Display.Standard.Join01.Text"));
			base.Add(obj);
			obj = new ListEntityBase(inc++, PDN_Resources.GetString("Point.Attributes.Display.Standard.Centre.Text"));
			base.Add(obj);
            obj = new ListEntityBase(inc++, PDN_Resources.GetString("Point.Attributes.Display.Stacked.Text"));
			base.Add(obj);
		}
	}
	#endregion
}
