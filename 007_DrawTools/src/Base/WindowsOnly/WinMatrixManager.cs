using System.Drawing.Drawing2D;

namespace Base.WindowsOnly
{
	/// <summary>
	/// MatrixManager that also holds a System.Drawing.Drawing2D.Matrix for the platform's drawing.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class WinMatrixManager : MatrixManager
	{
		private Matrix matrix = new Matrix();

		public override object Matrix
		{
			get { return matrix; }
		}

		/// <summary>
		/// matrixorder is a System.Drawing.Drawing2D.MatrixOrder.
		/// </summary>
		public override void RotateAt(float rot, float pointx, float pointy, object matrixorder)
		{
			matrix.RotateAt(rot, new System.Drawing.PointF(pointx, pointy), (MatrixOrder)matrixorder);
		}

		public override void Dispose()
		{
			matrix.Dispose();
		}
	}
}
