using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace File_MCD
{
	/// <summary>
	/// This defines a reader to read DXF Files (Drafting eXchange Files)
	/// returning those elements that have Analitical definitions
	/// </summary>
	public partial class DxfReader
	{
		#region Utility methods

		/// <summary>
		/// Direct Access file reader to get a code-value pair which had been initialized
		/// a prior time and can be re-read one time.
		/// </summary>
		/// <param name="theReader">the reader from which to read the code-value</param>
		/// <param name="line1">the first line of the code-value, the code</param>
		/// <param name="line2">the second line of the pair - which is the value.</param>
		protected virtual void GetLineCouple(BinaryReader theReader, out string line1, out string line2)
		{
			// The replay happens only once: the flag is cleared, so the read after it takes fresh
			// data.
			if (goBack)
			{
				line1 = previousLine1;
				line2 = previousLine2;
				goBack = false;
				return;
			}

			line1 = line2 = "";

			bool isLine1 = true;
			StringBuilder sb = new StringBuilder();
			char c;
			// Reading starts at the current stream position. At the end of the stream the value
			// becomes "EOF", which every section loop tests.
			if (theReader.BaseStream.Position < theReader.BaseStream.Length)
			{
				for (long p = theReader.BaseStream.Position; p < theReader.BaseStream.Length; p++)
				{
					// Each byte is taken as one character, so multi-byte text encodings are not
					// decoded. Carriage returns are skipped, so both CRLF and LF line ends work.
					c = (char)theReader.ReadByte();
					if (char.IsControl(c))
					{
						// The first line end closes the code and the second closes the value. A
						// blank line between them counts as an empty value.
						if ((c != '\r'))
						{
							if (isLine1)
							{
								line1 = sb.ToString().Trim();
								isLine1 = false;
							}
							else
							{
								line2 = sb.ToString().Trim();
								break;
							}
							sb.Length = 0;
						}
					}
					else
					{
						sb.Append(c);
					}
				}
			}
			else
			{
				line2 = "EOF";
			}
			if (line1.Contains("601m"))
			{
				previousLine1 = line1;
			}
			if (line2.Contains("601m"))
			{
				previousLine1 = line1;
			}
			// The last pair is always kept for the goBack replay.
			previousLine1 = line1;
			previousLine2 = line2;
		}

		protected void GetLineCouple(StreamReader theReader, out string line1, out string line2)
		{
			line1 = line2 = "";

			// This overload returns null for lines past the end of the stream, not "EOF". Callers
			// testing only for "EOF" would keep looping.
			if (goBack)
			{
				line1 = previousLine1;
				line2 = previousLine2;
				goBack = false;
				return;
			}

			if (theReader == null)
			{
				return;
			}

			line1 = theReader.ReadLine();
			if (line1 != null)
			{
				line1 = line1.Trim();
			}

			line2 = theReader.ReadLine();
			if (line2 != null)
			{
				line2 = line2.Trim();
			}

			previousLine1 = line1;
			previousLine2 = line2;
		}


		/// <summary>
		/// Get the layer by its name.
		/// </summary>
		/// <param name="name">The name of the layer</param>
		/// <returns>The layer itself or null if can't be found.</returns>
		public TableLayer GetLayerByName(string name)
		{
			foreach (TableLayer layer in LayerList)
			{
				if (string.Compare(layer.layer, name, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return layer;
				}
			}
			return null;
		}


		protected void AddToList(AnaliticalShape dxfobject, List<AnaliticalShape> drawingList, EntityCommon common)
		{
			// The EntityCommon instance is attached as is, not copied, and its layer is rewritten
			// in place. One object shared by several shapes, such as all vertices of a polyline,
			// gets the conversion again on each call.
			dxfobject.CommonData = common;
			dxfobject.CommonData.Layer = GetConvertedLayerCode(common.Layer);
			drawingList.Add(dxfobject);
		}

		public AnaliticalChain GetChain(int index)
		{
			foreach (AnaliticalChain ch in CurrentChains)
			{
				if (ch.Chain == index)
				{
					return ch;
				}
			}
			return null;
		}
		#endregion
	}
}
