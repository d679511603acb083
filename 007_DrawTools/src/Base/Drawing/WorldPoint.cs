namespace Base.Drawing
{
	/// <summary>
	/// A point in world (survey) coordinates: e the easting, n the northing.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class WorldPoint
	{
		public double e;
		public double n;

		public WorldPoint()
		{
		}

		public WorldPoint(double e, double n)
		{
			this.e = e;
			this.n = n;
		}

		public void Copy(double e, double n)
		{
			this.e = e;
			this.n = n;
		}
	}
}
