/*
 * Collects drawing statistics for one caller. The constructor records the start time in ticks,
 * Increment counts each drawn entity by kind, and ToString reports elapsed milliseconds with the
 * six counts and the caller label.
 */
using System;
using System.Drawing;

namespace Base.Drawing
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class StatisticsObject : IDisposable
	{
		public enum DrawTypes
		{
			Point,
			Line,
			Arc,
			Image,
			Text,
			Region
		};
		private readonly long startDuration;
		private readonly string fromSub;
		/// <summary>
		/// One slot per DrawTypes member, indexed by the enum's integer value, so the array length
		/// must match the enum's six members.
		/// </summary>
		private readonly int[] objectDraws = new int[6];

		public StatisticsObject(string from)
		{
			this.startDuration = System.DateTime.Now.Ticks;
			this.fromSub = from;
		}
		
		public virtual void Dispose()
		{
		}
		public override string ToString()
		{
			return "Milli-Secs: " + (this.EndDuration / 10000).ToString() 
				+ " Entity-Stats: " + this.objectDraws[0] + " " + this.objectDraws[1] + " " + this.objectDraws[2]
				+ " " + this.objectDraws[3] + " " + this.objectDraws[4] + " " + this.objectDraws[5] 
				+ " " + this.fromSub + "-<END> ";
		}
		public void Increment(DrawTypes type)
		{
			this.objectDraws[(int)type] += 1 ;
		}
		public long EndDuration
		{
			get { return System.DateTime.Now.Ticks - this.startDuration; }
		}
	}
}
