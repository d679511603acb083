/*
 * Holds a line or two-point arc as up to three point numbers, each with a PointD. The constructor
 * sets Type, then SetData fills the slots by role. A zero point number marks an empty slot, and
 * ArcExists and LineExists rely on that.
 */
using System;

namespace JaltaRa
{
	public class CoordinateGeometry
	{
		public enum PointType  : int
		{
			  LineFrom
			, LineTo
			, ArcFrom
			, ArcTo
			, ArcCentre
		}
		
		#region Variables
		
		public string Type;				//Initialy set by the cstor, e.g."DrawLine" or "Draw2PointArc"
		public string Value;
		public string ArcType;			//can be either "CCW" or "CW"
		public uint from;
		public uint topt;
		public uint cept;
		public PointD fromD;
		public PointD toD;
		public PointD ceD;
		#endregion
		
		#region Methods
		public CoordinateGeometry()
		{
			Initial(false);
		}
		
		public CoordinateGeometry(bool arc)
		{
			Initial(arc);
		}
		
		private void Initial(bool arc)
		{
			if (arc)
			{
				Type = "Draw2PointArc";
			}
			else
			{
				Type = "DrawLine";
			}
		}
		
		/// <summary>
		/// The order is from, to, centre, and empty slots read as zero.
		/// </summary>
		public uint[] GetPtnos()
		{
			return new[] {from, topt, cept};
		}
	
		/// <summary>
		/// The From roles share one slot and the To roles share another, so a second call for
		/// either role overwrites the first.
		/// </summary>
		public void SetData(PointType type, uint ptno, PointD coord)
		{
			switch (type)
			{
				case PointType.LineFrom:
				case PointType.ArcFrom:
					from = ptno;
					fromD = coord;
					break;
				case PointType.LineTo:
				case PointType.ArcTo:
					topt = ptno;
					toD = coord;
					break;
				case PointType.ArcCentre:
					cept = ptno;
					ceD = coord;
					break;
			}
		}
		
		public  bool ArcExists
		{
			get
			{
				return from != 0 && topt != 0 && cept != 0;
			}
		}
		public  bool LineExists
		{
			get
			{
				return from != 0 && topt != 0;
			}
		}
		
		public string PolylineCodeAsString
		{
			get
			{
				return PolylineCodeAsChar.ToString();
			}
		}
		/// <summary>
		/// Any Type other than "DrawLine" counts as an arc: an ArcType containing "ccw" in any
		/// letter case gives '2', while "CW", null or empty gives '3'.
		/// </summary>
		public char PolylineCodeAsChar
		{
			get
			{
				if(Type == "DrawLine")
				{
					return '1';
				}
				if(!string.IsNullOrEmpty(ArcType) && ArcType.ToLower().Contains("ccw"))
				{
					return '2';
				}			
				return '3';
			}
		}
		#endregion
	}
}
