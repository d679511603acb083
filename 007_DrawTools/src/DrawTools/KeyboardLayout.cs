/*
 * Holds a keyboard layout's key and code together with option flags and cached console item and
 * entity lists; the constructor taking a list marks the layout as cached.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace DrawTools
{
	[ComVisible(false)]
	public class KeyboardLayout: IDisposable
	{
		public string		LayoutKey;
		public int			LayoutCode;
		
		public bool SkipSelections = true;
		public bool ApplyScale = true;
		public bool LockConsoleNow = true;


		//cache
		public ArrayList	ConsoleItems;
		public ArrayList	ConsoleEntities;
		public int        	ConsoleLayerNumber;
		/// <summary>
		/// Set to true here only by the constructor that takes an entity list.
		/// </summary>
		public bool			InCache = false;
		public bool		FirstTimeLoad = false;
		

		public int MenuNumberSelected;

		public KeyboardLayout(string layout, int code)
		{
			LayoutKey = layout;
			LayoutCode = code;
		}

		public KeyboardLayout(string layout)
		{
			LayoutKey = layout;
		}

		public KeyboardLayout(string key, ArrayList entities)
		{
			LayoutKey = key;
			ConsoleEntities = entities;
			InCache = true; 
		}

		#region Dispose

        /// <summary>
        /// Implement IDisposable.
        /// </summary>
        public void Dispose()
		{
			// Empties the cached lists but keeps the list objects and leaves InCache unchanged.
			if (this.ConsoleItems != null)
			{
                this.ConsoleItems.Clear();
			}

			if (this.ConsoleEntities != null)
			{
                this.ConsoleEntities.Clear();
			}
		}
		#endregion // Dispose
	}
}
