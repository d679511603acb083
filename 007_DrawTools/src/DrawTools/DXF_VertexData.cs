//      NAME
//		    VertexData.CS - 
//  Data structures used to contain polyline vertex with fields for processing                   
//


namespace DrawTools
{
	/// <summary>
	/// This class is used to contain a polyline vertex entity.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class DXF_VertexData
	{
		/// <summary>
		/// Holds one polyline vertex with its position, height and arc information as read for
		/// processing.
		/// </summary>
		public string	layer;    // the polyline layer.
		public double	x1, y1;
		public float	ht;
		public int		key01;    // flag set to end, close carriage, stop running on
		/// <summary>
		/// Bulge describes the arc to the next vertex; adjust marks that an arc is drawn between
		/// the vertices.
		/// </summary>
		public double	bulge;  // arc bulge taken from arc centre to notional vertex (station on stake)
		public bool		adjust; // flag to say arc drawn between vertices
		public DXF_VertexData(string layerin, double x1in, double y1in, float htin, int key01in,
			double bulgein, bool adjustin)
		{ 
			layer = layerin;
			x1 = x1in;
			y1 = y1in;
			ht = htin;
			key01	= key01in;
			bulge = bulgein;
			adjust = adjustin;
		}
	}
}
