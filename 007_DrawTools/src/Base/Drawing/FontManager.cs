using System;
using System.Collections;
using System.Collections.Generic;

namespace Base.Drawing
{
	/// <summary>
	/// Fonts for rendering. fontList holds the FontAttributes and fontObjectsList the platform
	/// fonts built from them; the two share keys. A device class builds and releases the platform
	/// fonts.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public abstract class FontManager : IDisposable
	{
		protected SortedList<int, FontAttributes> fontList = new SortedList<int, FontAttributes>();
		protected SortedList<int, object> fontObjectsList = new SortedList<int, object>();
		/// <summary>
		/// The first key GetNextIndex returns is 0.
		/// </summary>
		protected int nextAvailableIndex = -1;

		protected FontManager()
		{
		}

		/// <summary>
		/// The font itself is added by the device class, which knows how to build it.
		/// </summary>
		protected FontManager(FontAttributes font)
		{
		}

		public void Dispose()
		{
			RemoveFonts();
		}

		/// <summary>
		/// Returns the font object with the smallest key, or null when there is none.
		/// </summary>
		public object Get()
		{
			if (fontObjectsList.Count <= 0)
				return null;
			return fontObjectsList.Values[0];
		}

		/// <summary>
		/// The attributes of the font with the smallest key, or null when there is none.
		/// </summary>
		public FontAttributes GetAttributes()
		{
			if (fontList.Count <= 0)
				return null;
			return fontList.Values[0];
		}

		/// <summary>
		/// The device's font height adjustment and shift of the text along Y.
		/// </summary>
		public float HeightAdjust { get; private set; }
		public float AxisYShift { get; private set; }

		public void SetShifts(float heightAdjust, float axisYShift)
		{
			HeightAdjust = heightAdjust;
			AxisYShift = axisYShift;
		}

		/// <summary>
		/// A negative key means the font with the smallest key, as RemoveFontObject takes it.
		/// </summary>
		public object Get(int fontKey)
		{
			if (fontKey < 0)
				return Get();
			object font;
			fontObjectsList.TryGetValue(fontKey, out font);
			return font;
		}

		public virtual int GetNextIndex()
		{
			nextAvailableIndex++;
			return nextAvailableIndex;
		}

		public abstract int Set(object font);

		public virtual int Set(int fontKey, object font)
		{
			fontObjectsList[fontKey] = font;
			return fontKey;
		}

		public virtual void SetFontList(int fontKey, FontAttributes font)
		{
			fontList[fontKey] = font;
		}

		public virtual void RemoveFonts()
		{
			fontList.Clear();
			fontObjectsList.Clear();
		}

		public virtual void RemoveFont(int fontKey)
		{
			fontList.Remove(fontKey);
		}

		public abstract void RemoveFontObject(int fontKey);

		public abstract ArrayList GetFamilyNames();

		public abstract FontStyle GetFontStyle(FontStyle fontStyleIn);

		public abstract string GetDefaultFamily();
	}
}
