/*
 * Holds an animated image as an array of frame bitmaps sized by the frame count. LoadFrame fills
 * one slot and takes the object's size from the first loaded frame, SetPosition centres it on a
 * screen, and each GetBitmap call advances to the next frame and wraps around.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Base;
using Base.Drawing;

namespace Base.Images
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class BitmapObjectGif : BitmapObject
	{
		public int Frames
		{
			get { return _frames; }
			set { _frames = value ; }
		}
		private int _frames = 1;
		private int _x = 0;
		public int X 
		{
			get { return _x; }
			set { _x = value; }
		}
		private int _y = 0;
		public int Y
		{
			get { return _y; }
			set { _y = value; }
		}
		private int _currentframe =0;
		private BitmapObject[] items;

		public BitmapObjectGif() 
		{
			Initial();
		}

		public BitmapObjectGif(int frames) 
		{
			_frames = frames;
			Initial();
		}

		private void Initial()
		{
			items = new BitmapObject[_frames];
		}

		public void LoadFrame(Stream data, int frameix)
		{
			BitmapObject bmp = ImageTools.GetBitmapObject(data);
			items[frameix] = bmp;
			if (this.Width == 0)
			{
				this.Width = bmp.Width;
				this.Height = bmp.Height;
			}
		}

		public void SetPosition(Base.Drawing.Size screen)
		{
			_x = (screen.Width - this.Width) / 2;
			_y = (screen.Height - this.Height) / 2;
		}

		public override bool IsDrawable()
		{
			return (items != null);
		}

		public override void Dispose()
		{
		}

		public override object GetBitmap()
		{
			// The frame index increments before use, so the first call returns frame 1, not 0;
			// with 3 frames the calls return 1, 2, 0, 1 and so on.
			_currentframe++;
			if (_currentframe >= _frames) _currentframe = 0;
			return items[_currentframe].GetBitmap();
		}
	}
}
