using System;

namespace File_MCD
{
  public class duplic
	{
		public uint pt;
		public double e;
		public double n;

		public duplic(MCfilept flp)
		{
			pt = flp.ptno;
			e = flp.east;
			n = flp.north;
		}

      //This is used to order them using ArrayLists so that duplicate
      //points are obvious
		public string GetString(int decimalsRound)
		{
			//Round it to keep the pertinent places and to avoid rounding errors
			//making the points seem different.
         long e_ = (long)(Math.Round(e, decimalsRound) * 1000);
         long n_ = (long)(Math.Round(n, decimalsRound) * 1000);
         // Zero-padding to 15 digits makes string order match numeric order for values that are
         // not negative.
         return e_.ToString("000000000000000") +
              ":" + n_.ToString("000000000000000");
		}

		public override string ToString()
		{
			return GetString(4);
		}
	}
}
