using System;
using System.Collections;
using System.Windows.Forms;
using Base;
using Base.Drawing;


namespace Base.WindowsOnly
{
	/// <summary>
	/// Windows-specific support for the management of fonts.  It creates and disposes 
	/// the System.Drawing.Font objects that match the FontAttributes it holds.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible( false )]
	public class WinFontManager : FontManager
	{
		#region Constructors

		public WinFontManager():base()
		{

		}

		/// <summary>
		/// This constructor takes a FontAttributes argument to add as the first instance 
		/// in the list.
		/// </summary>
		/// <param name="font">FontAttributes to add.</param>
		public WinFontManager( FontAttributes font )
			: base( font )
		{
			Set( font );
		}
		#endregion Constructors

		#region IFontManager overriden members
		/// <summary>
		/// Sets a font object to the list.
		/// </summary>
		/// <param name="font">FontAttributes object to set as a list member.</param>
		/// <returns>Index to the set FontAttributes.</returns>
		public override int Set( object font )
		{
			// The key comes from GetNextIndex, so each call without a key adds a new entry rather
			// than replacing one.
			return Set( GetNextIndex(), font );
		}

		public override int Set( int fontKey, object font )
		{
			// Anything that is not a FontAttributes is ignored and the key is still returned, so a
			// caller cannot tell from the result whether a font was stored.
			if ( font is FontAttributes )
			{
				FontAttributes fwt = ( FontAttributes )font;
				SetFontList( fontKey, fwt );
				// CreateFont can return null when neither family works, so a null Font may be
				// stored under this key.
				base.Set( fontKey, CreateFont( fwt ) );
			}
			return fontKey;
		}

		public override void RemoveFonts()
		{
			// Every entry is set to null before Clear, and null entries are skipped, since a
			// failed CreateFont can leave a null in the list.
			for ( int i = 0; i < fontObjectsList.Keys.Count; i++ )
			{
				int key = fontObjectsList.Keys[ i ];	
				if ( fontObjectsList[ key ] != null )
				{
					( ( System.Drawing.Font )fontObjectsList[ key ] ).Dispose();
				}
				fontObjectsList[ key ] = null;
			}
			fontObjectsList.Clear();
			base.RemoveFonts();
		}

		public override void RemoveFont( int fontKey )
		{
			// Unlike RemoveFontObject, this does not check for a null entry before calling
			// Dispose.
			if ( fontObjectsList.ContainsKey( fontKey ) )
			{
				( ( System.Drawing.Font )fontObjectsList[ fontKey ] ).Dispose();
				fontObjectsList[ fontKey ] = null;
				fontObjectsList.Remove( fontKey );
			}
			base.RemoveFont( fontKey );
		}

		public override void RemoveFontObject( int fontKey )
		{
			// A negative key means the first key in the list; with an empty list nothing is
			// removed.
			if ( fontKey < 0 && fontObjectsList.Keys.Count > 0 )
			{
				fontKey = fontObjectsList.Keys[ 0 ];
			}
			if ( fontObjectsList.ContainsKey( fontKey ) )
			{
				if ( fontObjectsList[ fontKey ] != null )
				{
					( ( System.Drawing.Font )fontObjectsList[ fontKey ] ).Dispose();
				}
				fontObjectsList[ fontKey ] = null;
				fontObjectsList.Remove( fontKey );
			}
		}

		/// <summary>
		/// Returns an arrayList of names of the FontFamilies that are loaded on the client machine.
		/// </summary>
		/// <returns></returns>
		public override ArrayList GetFamilyNames()
		{
			ArrayList al = new ArrayList();
			foreach ( System.Drawing.FontFamily ff in System.Drawing.FontFamily.Families )
			{
				al.Add( ff.Name );
			}
			return al;
		}

		/// <summary>
		/// Returns a FontStyle object that incorporates any styles 
		/// that are valid for the font currently held in the FontManager.
		/// </summary>
		/// <param name="fontStyleIn">FontStyle that is gathered from the client's interface.</param>
		/// <returns></returns>
		public override FontStyle GetFontStyle( FontStyle fontStyleIn )
		{
			FontStyle fstyle = fontStyleIn;
			System.Drawing.Font font = (System.Drawing.Font)this.Get();
			if ( font == null )
			{
				return FontStyle.Regular;
			}
			try
			{
				System.Drawing.FontFamily ff = new System.Drawing.FontFamily( font.FontFamily.Name );

				// The checks form an else-if chain; a family that has Regular keeps those styles
				// that were passed in and that the family supports.
				if ( ff.IsStyleAvailable( System.Drawing.FontStyle.Regular ) )
				{
					fstyle = FontStyle.Regular;
					if ( ( fontStyleIn & FontStyle.Italic ) == FontStyle.Italic && ff.IsStyleAvailable( System.Drawing.FontStyle.Italic ) )
					{
						fstyle = fstyle | FontStyle.Italic;
					}
					if ( ( fontStyleIn & FontStyle.Bold ) == FontStyle.Bold && ff.IsStyleAvailable( System.Drawing.FontStyle.Bold ) )
					{
						fstyle = fstyle | FontStyle.Bold;
					}
					if ( ( fontStyleIn & FontStyle.Underline ) == FontStyle.Underline && ff.IsStyleAvailable( System.Drawing.FontStyle.Underline ) )
					{
						fstyle = fstyle | FontStyle.Underline;
					}
					if ( ( fontStyleIn & FontStyle.Strikeout ) == FontStyle.Strikeout && ff.IsStyleAvailable( System.Drawing.FontStyle.Strikeout ) )
					{
						fstyle = fstyle | FontStyle.Strikeout;
					}
				}
				else if ( ff.IsStyleAvailable( System.Drawing.FontStyle.Italic ) )
				{
					fstyle = fstyle | FontStyle.Italic;
				}
				else if ( ff.IsStyleAvailable( System.Drawing.FontStyle.Bold ) )
				{
					fstyle = fstyle | FontStyle.Bold;
				}
				else if ( ff.IsStyleAvailable( System.Drawing.FontStyle.Underline ) )
				{
					fstyle = fstyle | FontStyle.Underline;
				}
				else if ( ff.IsStyleAvailable( System.Drawing.FontStyle.Strikeout ) )
				{
					fstyle = fstyle | FontStyle.Strikeout;
				}
			}
			catch
			{
			}
			return fstyle;
		}

		/// <summary>
		/// Returns the name of the generic sans serif family of the system.
		/// </summary>
		public override string GetDefaultFamily()
		{
			return System.Drawing.FontFamily.GenericSansSerif.Name;
		}
		#endregion IFontManager overriden members

		#region Helpers

		/// <summary>
		/// Helper that returns the smallest value allowed for a font in a unit of measure.
		/// </summary>
		/// <param name="unit"></param>
		/// <returns></returns>
		private float GetSmallestEmSize( GraphicsUnit unit )
		{
			// Units not named below keep this default of .01.
			float size = .01f;
			switch ( unit )
			{
				case GraphicsUnit.Display:
					size = 1f;
					break;
				case GraphicsUnit.World:
					size = .01f;
					break;
				case GraphicsUnit.Pixel:
					size = 1f;
					break;
				case GraphicsUnit.Point:
					size = 1f;
					break;
				case GraphicsUnit.Inch:
					size = .01f;
					break;
				case GraphicsUnit.Document:
					size = 1f;
					break;
				case GraphicsUnit.Millimeter:
					size = 1f;
					break;
			}
			return size;
		}

		/// <summary>
		/// Converts a FontAttributes object to a Font based on its own data.
		/// Falls back to Arial, and returns null if no font could be created.
		/// </summary>
		/// <param name="font">FontAttributes object.</param>
		/// <returns>Font based on the input font, or null.</returns>
		private object CreateFont( FontAttributes font )
		{
			object returnval = null;
			try
			{
				// ensure a new font request doesn't abend
				try
				{
					// A failure with the requested family falls back to Arial; a failure there too
					// is caught by the outer block.
					returnval = CreateFont( font, font.FontFamilyName );
				}
				catch
				{
					returnval = CreateFont( font, "Arial" );
				}
			}
			catch
			{
				// neither family produced a font; the client must handle
				// the null situation and reset itself to a previous font
				// or the system defaults.
				return null;
			}

			return returnval;
		}

		/// <summary>
		/// Creates a System.Drawing.Font using the passed family name.  If creation
		/// fails, the exception is passed on to the calling method, which MUST decide
		/// what to do in that case.
		/// </summary>
		/// <param name="font">font</param>
		/// <param name="familyName">family name that was requested</param>
		/// <returns></returns>
		private object CreateFont( FontAttributes font, string familyName )
		{
			// This cast depends on the toolkit's GraphicsUnit values lining up with
			// System.Drawing.GraphicsUnit.
			System.Drawing.GraphicsUnit gu = ( System.Drawing.GraphicsUnit )font.GraphicsUnit;
			System.Drawing.FontStyle fontStyle = System.Drawing.FontStyle.Regular;
			if ( ( font.Style & FontStyle.Italic ) == FontStyle.Italic )
			{
				fontStyle = fontStyle | System.Drawing.FontStyle.Italic;
			}
			if ( ( font.Style & FontStyle.Bold ) == FontStyle.Bold )
			{
				fontStyle = fontStyle | System.Drawing.FontStyle.Bold;
			}
			if ( ( font.Style & FontStyle.Strikeout ) == FontStyle.Strikeout )
			{
				fontStyle = fontStyle | System.Drawing.FontStyle.Strikeout;
			}
			if ( ( font.Style & FontStyle.Underline ) == FontStyle.Underline )
			{
				fontStyle = fontStyle | System.Drawing.FontStyle.Underline;
			}

			// A zero size is replaced by the smallest size for the unit, for example 1 for Point
			// or .01 for Inch.
			if ( !SurveyTools.iszero( font.Size ) )
			{
				return new System.Drawing.Font( familyName, font.Size, fontStyle, gu );
			}
			return new System.Drawing.Font( familyName,
									   GetSmallestEmSize( font.GraphicsUnit ),
									   fontStyle, gu );
		}
		#endregion Helpers 
	}
}
