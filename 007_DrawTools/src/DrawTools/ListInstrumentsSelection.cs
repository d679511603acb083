/*
 * Fills two pick lists from string resources: instrument types, then the models of one type. The
 * model loader takes a three-character code of the same shape the type loader stores as each
 * entry's value, reading its first character as the type digit and its third as the model count.
 */
using System;
using System.Windows.Forms;

using ControlBase;
using ResourcesBase;

namespace DrawTools
{
	#region ListInstrumentSelectionManager
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ListInstrumentSelectionManager : ListEntityManager
	{
		private DrawAreaControl _Dac;

		public ListInstrumentSelectionManager(DrawAreaControl dac)
			: base()
		{
			_Dac = dac;
			EntityType = typeof(ListEntityBase); 
		}

		/// <summary>
		/// Load instrument types
		/// </summary>
		public void LoadList(string func)
		{
			TheList.Clear();

            Key = -1;
            string text = PDN_Resources.GetString("Names.Instrument.0000.Text");
            if (string.IsNullOrEmpty(text))
                return;
            ListEntityBase obj = null;
			// Each '-'-separated item is kept only if it is exactly three characters long and its
			// third character is not '0'; its first character selects the display name resource.
			string[] items = text.Split(new Char[] { '-' });
            // Type entries are numbered from 0, while model entries are numbered from 1.
            int count = 0;
			foreach (string s in items)
			{
				// ignore instrument types that are not used.
				if (! string.IsNullOrEmpty(s) && s.Length == 3 && s.Substring(2, 1) != "0")
				{
					string n = PDN_Resources.GetString("Names.Instrument.000" + s.Substring(0, 1) + ".Text");
                    obj = new ListEntityBase(count++, n, s);
					base.Add(obj);
				}
			}
		}
	}
	#endregion

	#region ListInstrumentModelSelectionManager
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ListInstrumentModelSelectionManager : ListEntityManager
	{
		private DrawAreaControl _Dac;

		public ListInstrumentModelSelectionManager(DrawAreaControl dac)
			: base()
		{
			_Dac = dac;
			EntityType = typeof(ListEntityBase); 
		}

		/// <summary>
		/// Load instrument models
		/// </summary>
        /// <param name="func">instrument number</param>
		public void LoadList(string func)
		{
			TheList.Clear();

			Key = -1;

		    if (string.IsNullOrEmpty(func))
				return;
            ListEntityBase obj = null;
			string i = func.Substring(0, 1);
			int c = 0;
			try
			{
				// A code shorter than three characters, or one whose third character is not a
				// digit, throws here; the catch leaves c at 0, so no models are listed.
				c = int.Parse(func.Substring(2, 1));
			}
			catch
			{
			}

            int count = 1;

            for (int j = 1; j <= c; j++)
            {
                // For func "3x2": keys Names.Instrument.000301.Text and
                // Names.Instrument.000302.Text, with values "301" and "302".
                string n = PDN_Resources.GetString("Names.Instrument.000" + i + "0" + j.ToString() + ".Text");
                obj = new ListEntityBase(count++, n, i + "0" + j.ToString());
                base.Add(obj);
            }
		}
	}
	#endregion
}
