/*
 * Holds an integer width and height with helpers for clearing, copying and comparing. IsZero is
 * true only when both are zero, and the copy constructor reuses Copy(int, int).
 */
namespace JaltaRa
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SizeI
    {
        public int Width;
        public int Height;

        public SizeI()
        {
            Width = 0;
            Height = 0;
        }

        public SizeI(int wid, int hei)
        {
            Width = wid;
            Height = hei;
        }
        public SizeI(SizeI data)
        {
            Copy(data.Width, data.Height);
        }

        public bool IsZero()
        {
            return ((Width == 0) && (Height == 0));
        }

        public bool IsEqual(int wid, int hei)
        {
            return ((Width == wid) && (Height == hei));
        }

        public void Clear()
        {
            Width = 0;
            Height = 0;
        }

        /// <summary>
        /// Copying assigns the two int fields, so later changes to data do not affect this SizeI.
        /// </summary>
        public void Copy(SizeI data)
        {
            Width = data.Width;
            Height = data.Height;
        }

        public void Copy(int width, int height)
        {
            Width = width;
            Height = height;
        }

    }
}
