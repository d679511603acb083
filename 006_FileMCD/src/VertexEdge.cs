using System;
using System.IO;
using System.Text;

namespace File_MCD
{
    /// <summary>
    /// One triangle of a surface: its three vertices (point numbers, or point indices while a
    /// network is built) and the three neighbouring triangles across its sides (1-based triangle
    /// numbers, 0 for no neighbour). A blanked triangle holds zeros.
    /// </summary>
    public class VertexEdge
    {
        public uint[] v = new uint[3];
        public uint[] e = new uint[3];

        public VertexEdge()
        {
        }

        /// <summary>
        /// A triangle is valid when its three vertices differ; a blanked one holds three zeros.
        /// </summary>
        public bool IsValid()
        {
            return v[0] != v[1] && v[1] != v[2] && v[0] != v[2];
        }

        public bool IsValid(ref uint pt1, ref uint pt2, ref uint pt3)
        {
            pt1 = v[0];
            pt2 = v[1];
            pt3 = v[2];
            return IsValid();
        }

        /// <summary>
        /// True when a side has no neighbour, so the triangle lies on the outline.
        /// </summary>
        public bool IsEdge()
        {
            return e[0] == 0 || e[1] == 0 || e[2] == 0;
        }

        public bool Contains(uint pt)
        {
            return v[0] == pt || v[1] == pt || v[2] == pt;
        }

        /// <summary>
        /// True when the triangle has both points, so the side between them.
        /// </summary>
        public bool Contains(uint pt1, uint pt2)
        {
            return Contains(pt1) && Contains(pt2);
        }

        /// <summary>
        /// True when the triangle has these three vertices, in any order.
        /// </summary>
        public bool Contains(uint pt1, uint pt2, uint pt3)
        {
            return Contains(pt1) && Contains(pt2) && Contains(pt3);
        }

        /// <summary>
        /// Blanks the triangle: vertices and neighbours become 0.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < 3; i++)
            {
                v[i] = 0;
                e[i] = 0;
            }
        }

        public uint[] GetVertexs()
        {
            return new uint[] { v[0], v[1], v[2] };
        }

        public uint[] GetEdges()
        {
            return new uint[] { e[0], e[1], e[2] };
        }

        /// <summary>
        /// The vertices as "a-b-c", the form MCDtools.GetLinkPoints reads back.
        /// </summary>
        public string GetVertexString()
        {
            return string.Format("{0}-{1}-{2}", v[0], v[1], v[2]);
        }

        public void RenamePoint(uint oldptno, uint newptno)
        {
            for (int i = 0; i < 3; i++)
            {
                if (v[i] == oldptno)
                {
                    v[i] = newptno;
                }
            }
        }

        /// <summary>
        /// Writes the triangle as one text line: the three vertices, then the three neighbours.
        /// </summary>
        public void Save(TextWriter wtr)
        {
            wtr.WriteLine(string.Format("{0} {1} {2} {3} {4} {5}", v[0], v[1], v[2], e[0], e[1], e[2]));
        }

        /// <summary>
        /// Reads one line of the triangle file. A triangle line sets valid; the count line that
        /// starts the file is skipped; any other line (the surface XML that follows the triangles)
        /// is added to triData. Returns the characters read, without the line end.
        /// </summary>
        public int Load(TextReader rdr, ref bool valid, ref StringBuilder triData)
        {
            string line = rdr.ReadLine();
            if (line == null)
            {
                // The end of the file is no triangle: ReadAllTriangles adds the edge while valid.
                valid = false;
                throw new EndOfStreamException();
            }
            string[] parts = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            uint[] values = new uint[6];
            bool numbers = parts.Length > 0;
            for (int i = 0; i < parts.Length && numbers; i++)
            {
                numbers = i < 6 && uint.TryParse(parts[i], out values[i]);
            }
            if (numbers && parts.Length == 6)
            {
                for (int i = 0; i < 3; i++)
                {
                    v[i] = values[i];
                    e[i] = values[i + 3];
                }
                valid = true;
            }
            else
            {
                valid = false;
                if (!(numbers && parts.Length == 1))
                {
                    triData.AppendLine(line);
                }
            }
            return line.Length;
        }
    }
}
