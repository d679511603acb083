/*
 * Describes one path segment by three point numbers and a type character. Each point's east and
 * north coordinates are filled from an MCDManager when the segment is constructed.
 * MCpathEntityPoint holds a point number with its coordinates and returns them as new PointW or
 * PointD values.
 */
namespace DrawTools
{
	using File_MCD;
	using JaltaRa;

	[System.Runtime.InteropServices.ComVisible(false)]
	public class MCpathEntityPoint
	{
		public uint ptno;
		public double east;
		public double north;

		public JaltaRa.PointW PointW
		{
			get
			{
				return new PointW(east, north);
			}
		}

		public JaltaRa.PointD ToPointD()
		{
			return new JaltaRa.PointD(this.east, this.north); 
		}

		public JaltaRa.PointD PointD
        {
			get
            {
				return new JaltaRa.PointD(this.east, this.north);
			}
		}
	} // end MCpathEntityPoint

	[System.Runtime.InteropServices.ComVisible(false)]
	public class MCpathEntity
	{
		public MCpathEntityPoint apt = new MCpathEntityPoint();
		public MCpathEntityPoint bpt = new MCpathEntityPoint();
		public MCpathEntityPoint cpt = new MCpathEntityPoint();

		public bool IsLine
        {
			get
            {
				return entityType == Tool.LINE;
			}
		}

		public bool IsCCW
		{
			get
			{
				return entityType == Tool.CCW;
			}
		}

		/// <summary>
		/// Defaults to Tool.LINE. IsLine and IsCCW compare it with the Tool constants.
		/// </summary>
		char entityType = Tool.LINE;
		public MCpathEntity(MCDManager mcdMng, uint[] pointNos, char enType)
		{
			Clear();
			entityType = enType;
			SetPointNos(pointNos);
			// Coordinates are fetched even when SetPointNos left the numbers at 0 because fewer
			// than three were given.
			mcdMng.GetPointCoords(this.apt);
			mcdMng.GetPointCoords(this.bpt);
			mcdMng.GetPointCoords(this.cpt);
		}

		void Clear()
		{
		}

		void SetPointNos(uint[] pointNos)
		{
			if (pointNos != null && pointNos.Length > 2)
			{
				this.apt.ptno = pointNos[0];
				this.bpt.ptno = pointNos[1];
				this.cpt.ptno = pointNos[2];
			}
		}
	} // MCpathEntity
} // end DrawTools namespace
