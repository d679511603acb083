using System.Drawing;

using Base.Drawing;

namespace Base.WindowsOnly
{
	/// <summary>
	/// Windows-specific support for the management of pens.  It creates and disposes 
	/// the System.Drawing.Pen objects that match the colors and pens it is given.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible( false )]
	public class WinPenManager : PenManager
	{
		public WinPenManager():base()
		{
		}

		#region IPenManager overriden members 

		/// <summary>
///Set does a normal object insertion to the end of the list of pens.
/// </summary>
		/// <param name="pen"></param>
		/// <returns></returns>
		public  override int Set(object pen )
		{
			return Set( GetNextIndex(), pen );
		}

		public override int Set( int penKey, object pen )
		{
			// A color only gets a pen of width 1 and is not kept in the pen list, so just
			// Drawing.Pen input can be rebuilt from its attributes.
			if ( pen is System.Drawing.Color )
			{
				base.Set( penKey, new System.Drawing.Pen( ( System.Drawing.Color )pen ) );
			}
			else if ( pen is Base.Drawing.Color )
			{
				Base.Drawing.Color clr = ( Base.Drawing.Color )pen;
				base.Set( penKey, new System.Drawing.Pen( Base.Drawing.ColorTools.FromBaseColor( clr ) ) );
			}
			else if ( pen is Drawing.Pen )
			{
				// A WinPen is built so that the stored System.Drawing.Pen matches the toolkit
				// pen's attributes, including greyscale and dash.
				Base.Drawing.Pen bpen = new WinPen( ( Base.Drawing.Pen )pen );
				SetPenList( penKey, bpen );
				base.Set( penKey, bpen.GetPen() );
			}
			return penKey;
		}

		public override void RemovePen( int penKey )
		{
			if ( penObjectsList.ContainsKey( penKey ) )
			{
				( ( System.Drawing.Pen )penObjectsList[ penKey ] ).Dispose();
				penObjectsList[ penKey ] = null;
				penObjectsList.Remove( penKey );
			}
			base.RemovePen( penKey );

		}

		protected override void disposePens()
		{
			// Entries are disposed and set to null before Clear, and null entries are skipped.
			for ( int i = 0; i < penObjectsList.Keys.Count; i++ )
			{
				int key = penObjectsList.Keys[ i ];	
				if ( penObjectsList[ key ] != null )
				{
					( ( System.Drawing.Pen )penObjectsList[ key ] ).Dispose();
				}
				penObjectsList[ key ] = null;
			}
			penObjectsList.Clear();
			base.disposePens();
		}
		#endregion IPenManager overriden members 

	}//End of PenManager class
}//End of namespace
