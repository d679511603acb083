/*
 * Holds four vertex indices, either set directly or parsed from a space-separated line.
 */
using System;


namespace JaltaRa
{
	public class Face
	{
		public int [] indicies = new int[4];
		
		public Face(int a, int b, int c, int d)
		{
			indicies[0] = a;
			indicies[1] = b;
			indicies[2] = c;
			indicies[3] = d;
		}
		
		/// <summary>
		/// Keeps the first four tokens that parse as integers and skips the rest. For example, "f 1
		/// 2 3" fills 1, 2, 3, 0, and the unfilled slot keeps its default zero.
		/// </summary>
		public Face(string data)
		{
			string[] local = data.Split(' ');
			
			int j = 0;
			int v = 0;
			for (int i = 0; i < local.Length; i++)
			{
				v = 0;
				if(j<4 && int.TryParse(local[i], out v) == true)
				{
					indicies[j] = v;
					j++;
				}
			}
		}
	}
}
