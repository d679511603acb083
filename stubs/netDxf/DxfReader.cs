// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using netDxf.Blocks;
using netDxf.Entities;
using netDxf.Header;
using netDxf.Tables;

namespace netDxf
{
    /// <summary>
    /// Reads ASCII DXF: the header variables $ACADVER and $CLAYER, the LAYER and STYLE tables,
    /// the BLOCKS section and the entities POINT, LINE, CIRCLE, ARC, INSERT, TEXT, MTEXT,
    /// LWPOLYLINE, 2D POLYLINE and 3DFACE. Other sections and entities are skipped.
    /// </summary>
    internal class DxfReader
    {
        internal static readonly Dictionary<string, DxfVersion> Versions = new Dictionary<string, DxfVersion>
        {
            { "AC1009", DxfVersion.AutoCad12 }, { "AC1012", DxfVersion.AutoCad13 }, { "AC1014", DxfVersion.AutoCad14 },
            { "AC1015", DxfVersion.AutoCad2000 }, { "AC1018", DxfVersion.AutoCad2004 }, { "AC1021", DxfVersion.AutoCad2007 },
            { "AC1024", DxfVersion.AutoCad2010 }, { "AC1027", DxfVersion.AutoCad2013 }, { "AC1032", DxfVersion.AutoCad2018 }
        };

        private readonly TextReader reader;
        private readonly Dictionary<string, TextStyle> styles = new Dictionary<string, TextStyle>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Block> blocks = new Dictionary<string, Block>(StringComparer.OrdinalIgnoreCase);
        private DxfDocument doc;
        private int code;
        private string value;

        internal DxfReader(TextReader reader)
        {
            this.reader = reader;
        }

        internal static DxfVersion ReadVersion(TextReader reader, out bool isBinary)
        {
            string first = reader.ReadLine();
            isBinary = first != null && first.StartsWith("AutoCAD Binary DXF");
            if (first == null || isBinary)
            {
                return DxfVersion.Unknown;
            }

            string line = first;
            string next;
            while ((next = reader.ReadLine()) != null)
            {
                if (line.Trim() == "9" && next.Trim() == "$ACADVER")
                {
                    reader.ReadLine();
                    return ToVersion(reader.ReadLine());
                }

                if (line.Trim() == "0" && next.Trim() == "ENDSEC")
                {
                    break;
                }

                line = reader.ReadLine();
                if (line == null)
                {
                    break;
                }
            }

            return DxfVersion.Unknown;
        }

        private static DxfVersion ToVersion(string acadVer)
        {
            DxfVersion version;
            return acadVer != null && Versions.TryGetValue(acadVer.Trim(), out version) ? version : DxfVersion.Unknown;
        }

        internal DxfDocument Read()
        {
            doc = new DxfDocument(DxfVersion.Unknown);
            while (Next())
            {
                if (code == 0 && value == "EOF")
                {
                    break;
                }

                if (code != 0 || value != "SECTION" || !Next())
                {
                    continue;
                }

                // Only these four sections are read, and any other section, such as OBJECTS or
                // CLASSES, is passed over. netDxf also reads the OBJECTS section, so groups,
                // layouts and image definitions in a file are lost in this stub.
                switch (value)
                {
                    case "HEADER": ReadHeader(); break;
                    case "TABLES": ReadTables(); break;
                    case "BLOCKS": ReadBlocks(); break;
                    case "ENTITIES": ReadEntities(); break;
                }
            }

            return doc;
        }

        private bool Next()
        {
            string c = reader.ReadLine();
            string v = reader.ReadLine();
            if (c == null || v == null)
            {
                return false;
            }

            code = int.Parse(c.Trim(), CultureInfo.InvariantCulture);
            // Text values keep their spaces; names and numbers are trimmed.
            value = code == 1 || code == 3 ? v : v.Trim();
            return true;
        }

        private void NextOrFail()
        {
            if (!Next())
            {
                throw new FormatException("Unexpected end of DXF file.");
            }
        }

        private bool AtEndOfSection => code == 0 && value == "ENDSEC";

        /// <summary>
        /// Collects the groups that follow the current code 0; the next code 0 is then current.
        /// </summary>
        private List<KeyValuePair<int, string>> ReadGroups()
        {
            List<KeyValuePair<int, string>> groups = new List<KeyValuePair<int, string>>();
            NextOrFail();
            while (code != 0)
            {
                groups.Add(new KeyValuePair<int, string>(code, value));
                NextOrFail();
            }

            return groups;
        }

        private void ReadHeader()
        {
            NextOrFail();
            while (!AtEndOfSection)
            {
                // Only $ACADVER and $CLAYER are kept from the header. netDxf reads many more
                // header variables, such as $INSUNITS and $LTSCALE, which this stub drops.
                if (code == 9 && (value == "$ACADVER" || value == "$CLAYER"))
                {
                    string name = value;
                    NextOrFail();
                    if (name == "$ACADVER")
                    {
                        doc.DrawingVariables.AcadVer = ToVersion(value);
                    }
                    else
                    {
                        doc.DrawingVariables.CLayer = value;
                    }
                }

                NextOrFail();
            }
        }

        private void ReadTables()
        {
            NextOrFail();
            while (!AtEndOfSection)
            {
                // Of the tables only LAYER and STYLE are read here. A layer's linetype and the
                // LTYPE, DIMSTYLE and other tables are ignored, while netDxf reads them into the
                // document.
                if (code == 0 && value == "LAYER")
                {
                    List<KeyValuePair<int, string>> g = ReadGroups();
                    Layer layer = doc.Layers.Add(new Layer(Str(g, 2, "0")));
                    int colour = Int(g, 62, 7);
                    layer.Color = new AciColor((short)Math.Abs(colour));
                    layer.IsVisible = colour >= 0;
                    layer.Plot = Int(g, 290, 1) != 0;
                    layer.Lineweight = (Lineweight)Int(g, 370, (int)Lineweight.Default);
                }
                else if (code == 0 && value == "STYLE")
                {
                    List<KeyValuePair<int, string>> g = ReadGroups();
                    string name = Str(g, 2, "Standard");
                    // A TrueType style carries its family name as extended data; otherwise the
                    // font file name stands for the family.
                    string family = Str(g, 1000, Path.GetFileNameWithoutExtension(Str(g, 3, name)));
                    styles[name] = new TextStyle(name, family);
                }
                else
                {
                    NextOrFail();
                }
            }
        }

        private void ReadBlocks()
        {
            NextOrFail();
            while (!AtEndOfSection)
            {
                if (code == 0 && value == "BLOCK")
                {
                    List<KeyValuePair<int, string>> g = ReadGroups();
                    Block block = new Block(Str(g, 2, "")) { Origin = Vec(g, 10) };
                    blocks[block.Name] = block;
                    doc.Blocks.Add(block);
                    while (!(code == 0 && value == "ENDBLK"))
                    {
                        ReadEntity(block.Entities.Add);
                    }
                }
                else
                {
                    NextOrFail();
                }
            }
        }

        private void ReadEntities()
        {
            NextOrFail();
            while (!AtEndOfSection)
            {
                if (code == 0)
                {
                    ReadEntity(doc.Entities.Add);
                }
                else
                {
                    NextOrFail();
                }
            }
        }

        /// <summary>
        /// Reads the entity whose code 0 is current and hands it to add; unknown kinds are skipped.
        /// </summary>
        private void ReadEntity(Action<EntityObject> add)
        {
            string type = value;
            List<KeyValuePair<int, string>> g = ReadGroups();
            EntityObject entity = null;
            // Only these kinds become entities. ELLIPSE, SPLINE, HATCH, DIMENSION, SOLID and other
            // kinds are read past and lost, whereas netDxf reads each of them into its own entity
            // class.
            switch (type)
            {
                case "POINT":
                    entity = new Point(Vec(g, 10));
                    break;
                case "LINE":
                    entity = new Line(Vec(g, 10), Vec(g, 11));
                    break;
                case "CIRCLE":
                    entity = new Circle(Vec(g, 10), Num(g, 40, 0));
                    break;
                case "ARC":
                    entity = new Arc(Vec(g, 10), Num(g, 40, 0), Num(g, 50, 0), Num(g, 51, 0));
                    break;
                case "INSERT":
                    Block block;
                    blocks.TryGetValue(Str(g, 2, ""), out block);
                    entity = new Insert(block, Vec(g, 10)) { Scale = new Vector3(Num(g, 41, 1), Num(g, 42, 1), Num(g, 43, 1)) };
                    break;
                case "TEXT":
                    int h = Int(g, 72, 0);
                    int v = Int(g, 73, 0);
                    entity = new Text(Str(g, 1, ""), h == 0 && v == 0 ? Vec(g, 10) : Vec(g, 11), Num(g, 40, 0), StyleOf(g))
                    {
                        Rotation = Num(g, 50, 0),
                        Alignment = ToAlignment(h, v)
                    };
                    break;
                case "MTEXT":
                    string text = string.Concat(g.Where(p => p.Key == 3).Select(p => p.Value)) + Str(g, 1, "");
                    double rotation = g.Any(p => p.Key == 50) || !g.Any(p => p.Key == 11)
                        ? Num(g, 50, 0)
                        : Math.Atan2(Num(g, 21, 0), Num(g, 11, 1)) * 180.0 / Math.PI;
                    entity = new MText(text, Vec(g, 10), Num(g, 40, 0), StyleOf(g))
                    {
                        Rotation = rotation,
                        AttachmentPoint = (MTextAttachmentPoint)Int(g, 71, 1)
                    };
                    break;
                case "LWPOLYLINE":
                    Polyline2D lw = new Polyline2D { IsClosed = (Int(g, 70, 0) & 1) != 0, Elevation = Num(g, 38, 0) };
                    foreach (KeyValuePair<int, string> p in g)
                    {
                        if (p.Key == 10)
                        {
                            lw.Vertexes.Add(new Polyline2DVertex(ToDouble(p.Value), 0));
                        }
                        else if (p.Key == 20 && lw.Vertexes.Count > 0)
                        {
                            Polyline2DVertex last = lw.Vertexes[lw.Vertexes.Count - 1];
                            last.Position = new Vector2(last.Position.X, ToDouble(p.Value));
                        }
                        else if (p.Key == 42 && lw.Vertexes.Count > 0)
                        {
                            lw.Vertexes[lw.Vertexes.Count - 1].Bulge = ToDouble(p.Value);
                        }
                    }

                    entity = lw;
                    break;
                case "POLYLINE":
                    // 3D polylines and meshes (flags 8, 16, 64) are not plane polylines: their
                    // vertices are read past.
                    int flags = Int(g, 70, 0);
                    Polyline2D pl = new Polyline2D { IsClosed = (flags & 1) != 0, Elevation = Num(g, 30, 0) };
                    while (code == 0 && value == "VERTEX")
                    {
                        List<KeyValuePair<int, string>> vg = ReadGroups();
                        pl.Vertexes.Add(new Polyline2DVertex(Num(vg, 10, 0), Num(vg, 20, 0)) { Bulge = Num(vg, 42, 0) });
                    }

                    if (code == 0 && value == "SEQEND")
                    {
                        ReadGroups();
                    }

                    // Here 3D polylines and polygon or polyface meshes give no entity at all,
                    // whereas netDxf reads them as 3D polylines and meshes.
                    entity = (flags & (8 | 16 | 64)) == 0 ? pl : null;
                    break;
                case "3DFACE":
                    entity = new Face3D(Vec(g, 10), Vec(g, 11), Vec(g, 12), Vec(g, 13));
                    break;
            }

            if (entity != null)
            {
                entity.Layer = doc.Layers.Add(new Layer(Str(g, 8, "0")));
                entity.IsVisible = Int(g, 60, 0) == 0;
                add(entity);
            }
        }

        private TextStyle StyleOf(List<KeyValuePair<int, string>> g)
        {
            string name = Str(g, 7, "Standard");
            TextStyle style;
            return styles.TryGetValue(name, out style) ? style : new TextStyle(name, name);
        }

        private static TextAlignment ToAlignment(int horizontal, int vertical)
        {
            switch (vertical)
            {
                case 3: return horizontal == 1 ? TextAlignment.TopCenter : horizontal == 2 ? TextAlignment.TopRight : TextAlignment.TopLeft;
                case 2: return horizontal == 1 ? TextAlignment.MiddleCenter : horizontal == 2 ? TextAlignment.MiddleRight : TextAlignment.MiddleLeft;
                case 1: return horizontal == 1 ? TextAlignment.BottomCenter : horizontal == 2 ? TextAlignment.BottomRight : TextAlignment.BottomLeft;
            }

            switch (horizontal)
            {
                case 1: return TextAlignment.BaselineCenter;
                case 2: return TextAlignment.BaselineRight;
                case 3: return TextAlignment.Aligned;
                case 4: return TextAlignment.Middle;
                case 5: return TextAlignment.Fit;
                default: return TextAlignment.BaselineLeft;
            }
        }

        private static string Str(List<KeyValuePair<int, string>> g, int groupCode, string missing)
        {
            foreach (KeyValuePair<int, string> p in g)
            {
                if (p.Key == groupCode)
                {
                    return p.Value;
                }
            }

            return missing;
        }

        private static double ToDouble(string text) => double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);

        private static double Num(List<KeyValuePair<int, string>> g, int groupCode, double missing)
        {
            string text = Str(g, groupCode, null);
            return text == null ? missing : ToDouble(text);
        }

        private static int Int(List<KeyValuePair<int, string>> g, int groupCode, int missing) => (int)Num(g, groupCode, missing);

        private static Vector3 Vec(List<KeyValuePair<int, string>> g, int groupCode) =>
            new Vector3(Num(g, groupCode, 0), Num(g, groupCode + 10, 0), Num(g, groupCode + 20, 0));
    }
}
