using Base.Drawing;
namespace Base.WindowsOnly
{
	/// <summary>
	/// Windows-specific cursor that maps a CursorType to a System.Windows.Forms.Cursor.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible( false )]
	public class WinCursor:Cursor
	{
		private System.Windows.Forms.Cursor _cursor;
		
		#region Constructos

		public WinCursor() : base()
		{
		}

		public WinCursor( CursorType cursorType ):base( cursorType )
		{
		}
		#endregion Constructos

		#region Cursor overriden members

		public override void Dispose()
		{
			
			// The cursors come from the shared System.Windows.Forms.Cursors set, so Dispose only
			// lets go of this one's reference and leaves the shared cursor alive.
			_cursor = null;
		}

		public override object GetCursor()
		{
			// The cursor is created on first use; after Dispose it is made again on the next call.
			if(_cursor == null )
			{
				createCursor();
			}
			return _cursor;
		}
	
		/// <summary>
		/// Helper that creates a cursor object of type Cursor from a Cursor based on the type.
		/// </summary>
		private void createCursor()
		{
			switch(_cursorType)
			{
				case CursorType.Default:
					_cursor = System.Windows.Forms.Cursors.Default;
					break;
				case CursorType.Arrow:
					_cursor = System.Windows.Forms.Cursors.Arrow;
					break;
				case CursorType.AppStarting:
					_cursor = System.Windows.Forms.Cursors.AppStarting;
					break;
				case CursorType.Cross:
					_cursor = System.Windows.Forms.Cursors.Cross;
					break;
				case CursorType.Hand:
					_cursor = System.Windows.Forms.Cursors.Hand;
					break;
				case CursorType.Help:
					_cursor = System.Windows.Forms.Cursors.Help;
					break;
				case CursorType.HSplit:
					_cursor = System.Windows.Forms.Cursors.HSplit;
					break;
				case CursorType.IBeam:
					_cursor = System.Windows.Forms.Cursors.IBeam;
					break;
				case CursorType.No:
					_cursor = System.Windows.Forms.Cursors.No;
					break;						
				case CursorType.SizeAll:
					_cursor = System.Windows.Forms.Cursors.SizeAll;
					break;						
				case CursorType.SizeNESW:
					_cursor = System.Windows.Forms.Cursors.SizeNESW;
					break;						
				case CursorType.SizeNS:
					_cursor = System.Windows.Forms.Cursors.SizeNS;
					break;						
				case CursorType.SizeNWSE:
					_cursor = System.Windows.Forms.Cursors.SizeNWSE;
					break;						
				case CursorType.SizeWE:
					_cursor = System.Windows.Forms.Cursors.SizeWE;
					break;						
				// An unmapped type shows a message box every time it is created and then uses the
				// default cursor.
				default:
					System.Windows.Forms.MessageBox.Show( " Add Cursor: " 
	  +_cursorType.ToString() );
					_cursor = System.Windows.Forms.Cursors.Default;
					break;						
			}
		}
		#endregion Cursor overriden members
	}
}
