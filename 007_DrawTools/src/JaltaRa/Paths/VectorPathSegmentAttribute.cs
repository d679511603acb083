/*
 * Carries the type code and reversal state of the segment currently being walked along a path.
 * Start resets it for the first vertex. SetNextSegment sets the next segment's type and, when
 * reverse is true, swaps its arc direction code.
 */
using System;
using System.Runtime.InteropServices;

namespace JaltaRa.Paths
{
	[ComVisible(false)]
	public class VectorPathSegmentAttribute
	{
		public bool ReverseSegment;
		public char Type = '1';
		
		public int VertexIndex = -1;
		
		public bool AllowMidPoints = true;
		
		public VectorPathSegmentAttribute()
		{
		}
		
		public VectorPathSegmentAttribute(char typeCode)
		{
			Type = typeCode;
		}

		public override string ToString()
		{
			return (VertexIndex.ToString() + " Type: " + (this.IsLine ? "Line" : "Arc")  + " " + ((char)Type).ToString() + " REV: " + ReverseSegment.ToString() );
		}
		
		/// <summary>
		/// In this class only Start sets VertexIndex; it stays -1 until then, so IsStart is false
		/// on a new instance.
		/// </summary>
		public bool IsStart
		{
			get { return (VertexIndex == 0); }
		}
		
		
		public bool IsLine
		{
			get { return (Type == '1'); }
		}
		
		public bool IsArc
		{
			get { return (Type != '1'); }
		}
		
		public bool IsCW
		{
			get { return (Type == '3' || Type == '5'); }
		}
		
		public void Start(bool allowMidPoints, char type)
		{
			VertexIndex = 0;
         	
         	Type = type;
         	
         	ReverseSegment = false;
         	         	
         	AllowMidPoints = allowMidPoints;
		}
		
		/// <summary>
		/// Type is set before reversing, so ('3', true) stores '2', while a line type stays
		/// unchanged.
		/// </summary>
		public void SetNextSegment(bool reverse, char type)
		{
			Type = type;
			ReverseSegment = reverse;
			
			if (ReverseSegment)
			{
				Reverse();
			}
		}
		
		public void Reverse()
		{
			// '2' and '3' swap, and '4' and '5' swap. Lines are left unchanged.
			if (IsArc) { Type = (Type == '3') ? '2' : (Type == '2') ? '3' : (Type == '5') ? '4' : (Type == '4') ? '5' : Type; }
		}
	}
}
