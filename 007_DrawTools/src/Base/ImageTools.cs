/*
 * Builds bitmap wrappers so callers need not name the Windows implementation: every
 * GetBitmapObject overload passes its arguments straight to a WinBitmapObject constructor. The
 * FullCloneBitmap overloads first size an empty wrapper, either from the source bitmap's width,
 * height and pixel format or from a requested size. They then hand the source to the wrapper's
 * Clone, which fills it.
 */
using System;
using Bitmap = System.Drawing.Bitmap;
using System.Runtime.InteropServices;
using System.IO;
using Base;
using Base.Images;
using Base.Drawing;

namespace Base
{
    [ComVisible(false)]
    public class ImageTools
    {
        //////////////////////////
        public static BitmapObject GetBitmapObject(int width, int height)
        {
            return new WindowsOnly.WinBitmapObject(width, height, 0);
        }

        public static BitmapObject GetBitmapObject(Size size, int format)
        {
            return new WindowsOnly.WinBitmapObject(size, format);
        }

        public static BitmapObject GetBitmapObject(int width, int height, int format)
        {
            return new WindowsOnly.WinBitmapObject(width, height, format);
        }

        public static BitmapObject GetBitmapObject(float width, float height, int resolution)
        {
            return new WindowsOnly.WinBitmapObject(width, height, resolution);
        }

        public static BitmapObject GetBitmapObject(int width, int height, string format)
        {
            return new WindowsOnly.WinBitmapObject(width, height, format);
        }

        public static BitmapObject GetBitmapObject(System.Object bitmap)
        {
            return new WindowsOnly.WinBitmapObject(bitmap);
        }

        public static BitmapObject GetBitmapObject(System.Object bitmap, string key)
        {
            return new WindowsOnly.WinBitmapObject(bitmap, key);
        }

        public static BitmapObject GetBitmapObject(byte[] bitmapData)
        {
            return new WindowsOnly.WinBitmapObject(bitmapData);
        }

        public static BitmapObject GetBitmapObject(System.IO.Stream bitmapData)
        {
            return new WindowsOnly.WinBitmapObject(bitmapData);
        }

        public static BitmapObject GetBitmapObject(string bitmapFileName)
        {
            return new WindowsOnly.WinBitmapObject(bitmapFileName);
        }

        ///////////////////////////
        public static BitmapObject FullCloneBitmap(System.Object cloneMe, string filePath)
        {   //Bitmaps only (not images)
            // Delegates with zero rotation and an empty RectangleF. Its Width of 0 makes the
            // BitmapObject branch below keep the source size.
            return FullCloneBitmap(cloneMe, filePath, 0.0f, new RectangleF());
        }

        public static BitmapObject FullCloneBitmap(System.Object cloneMe, string filePath, float rot, RectangleF extents)
        {
            //this only creates an instance of bitmapobject Clone function creater actual clone
            //Bitmaps only (not images)
            BitmapObject newbitmap = null;
            // A plain Bitmap is cloned at its own size, and rot and extents are not passed on in
            // this branch. Any other type of cloneMe leaves newbitmap null, and null is returned.
            if (cloneMe is System.Drawing.Bitmap)
            {
                Bitmap bmp = (Bitmap)cloneMe;
                newbitmap = GetBitmapObject(bmp.Width, bmp.Height, (int)bmp.PixelFormat);
                newbitmap.Clone(cloneMe, filePath);
            }
            else if (cloneMe is BitmapObject)
            {
                Bitmap bmp = (Bitmap)((BitmapObject)cloneMe).GetBitmap();
                // A positive extents width picks the extents size, with both sides truncated to
                // int: 120.7 by 80.2 gives 120 by 80. Otherwise the source size is kept.
                if (extents.Width > 0)
                    newbitmap = GetBitmapObject((int)extents.Width, (int)extents.Height, (int)bmp.PixelFormat);
                else
                    newbitmap = GetBitmapObject(bmp.Width, bmp.Height, (int)bmp.PixelFormat);
                // Clone receives the unwrapped Bitmap rather than the wrapper, together with the
                // rotation and extents.
                newbitmap.Clone(bmp, filePath, rot, extents);
            }
            return newbitmap;
        }

        public static BitmapObject FullCloneBitmap(System.Object cloneMe, string filePath, double scaleX, double scaleY)
        {
            //this only creates an instance of bitmapobject Clone function creater actual clone
            //Bitmaps only (not images)
            Bitmap bmp = (Bitmap)cloneMe;
            // The new size is the source size times the factors, truncated: a 101 by 50 bitmap
            // with factors 0.5 and 2 gives 50 by 100. cloneMe must be a Bitmap here, or the cast
            // above throws InvalidCastException.
            BitmapObject newbitmap = GetBitmapObject((int)(bmp.Width * scaleX), (int)(bmp.Height * scaleY), (int)bmp.PixelFormat);
            newbitmap.Clone(cloneMe, filePath);
            return newbitmap;
        }

        public static BitmapObject FullCloneBitmap(System.Object cloneMe, int newX, int newY)
        {
            //this only creates an instance of bitmapobject Clone function creater actual clone
            //Bitmaps only (not images)
            Bitmap bmp = (Bitmap)cloneMe;
            // The target size is taken as given and only the pixel format comes from the source.
            // An empty file path is passed to Clone.
            BitmapObject newbitmap = GetBitmapObject(newX, newY, (int)bmp.PixelFormat);
            newbitmap.Clone(cloneMe, "");
            return newbitmap;
        }
        ///////////////////////////
    }
}
