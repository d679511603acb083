/*
 * Wraps a System.Drawing ImageAttributes object whose colour matrix scales only the alpha channel,
 * so images drawn with it come out semi-transparent. The attribute is handed out as an object and
 * released by Dispose.
 */
using System;
using Base.Drawing;
using Base.Controls;

namespace Base.Images
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class TransparentAttribute : IDisposable
	{
		object cMatrix, TransparentAttributeObject;

		public TransparentAttribute(float factor)
		{
			/* ColorMatrix object used to set Alpha */
			float factr = (float)factor / 100;
			// The factor is a percentage: 60 becomes alpha 0.6, while anything outside 0 to 100
			// falls back to 0.4.
			if (factr < 0 || factr > 1.0)
				factr = 0.4f;

			this.cMatrix = new System.Drawing.Imaging.ColorMatrix(
					new float[][]  {new float[]{1, 0, 0, 0, 0},	//red
									new float[]{0, 1, 0, 0, 0},	//green
									new float[] {0, 0, 1, 0, 0},	//blue	
									new float[] {0, 0, 0, factr, 0},	//alpha
									new float[]{0, 0, 0, 0, 1}});	//white

			this.TransparentAttributeObject = new System.Drawing.Imaging.ImageAttributes();
			((System.Drawing.Imaging.ImageAttributes)this.TransparentAttributeObject).SetColorMatrix(
										(System.Drawing.Imaging.ColorMatrix)this.cMatrix);
		}

		public object GetTransparentAttribute()
		{return this.TransparentAttributeObject;}

		public void Dispose()
		{
			if (this.TransparentAttributeObject != null) 
				((System.Drawing.Imaging.ImageAttributes)this.TransparentAttributeObject).Dispose();
		}
		
	}
}
