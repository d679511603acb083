// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
using System.Globalization;
using System.IO;
using System.Linq;
using netDxf.Entities;
using netDxf.Tables;

namespace netDxf
{
    /// <summary>
    /// Writes ASCII DXF: the header ($ACADVER, $CLAYER), the LTYPE, LAYER and APPID tables and
    /// the entities that the callers save (POINT, 3DFACE, LWPOLYLINE, HATCH); other kinds are left out.
    /// </summary>
    internal class DxfWriter
    {
        private readonly TextWriter writer;
        private readonly DxfDocument doc;
        private int handle = 0x20;

        internal DxfWriter(TextWriter writer, DxfDocument doc)
        {
            this.writer = writer;
            this.doc = doc;
        }

        internal void Write()
        {
            string version = DxfReader.Versions.FirstOrDefault(v => v.Value == doc.DrawingVariables.AcadVer).Key ?? "AC1015";
            Pair(0, "SECTION");
            Pair(2, "HEADER");
            Pair(9, "$ACADVER");
            Pair(1, version);
            Pair(9, "$CLAYER");
            Pair(8, doc.DrawingVariables.CLayer);
            Pair(9, "$HANDSEED");
            // $HANDSEED is a fixed value in this stub, whereas netDxf writes the document's next
            // free handle.
            Pair(5, "FFFFF");
            Pair(0, "ENDSEC");

            // No STYLE, BLOCK_RECORD or DIMSTYLE table is written here, unlike netDxf.
            Pair(0, "SECTION");
            Pair(2, "TABLES");
            Table("LTYPE", 1);
            Record("LTYPE", "AcDbLinetypeTableRecord");
            Pair(2, "CONTINUOUS");
            Pair(70, "0");
            Pair(3, "Solid line");
            Pair(72, "65");
            Pair(73, "0");
            Pair(40, "0.0");
            Pair(0, "ENDTAB");
            Table("LAYER", doc.Layers.Count());
            foreach (Layer layer in doc.Layers)
            {
                Record("LAYER", "AcDbLayerTableRecord");
                Pair(2, layer.Name);
                Pair(70, "0");
                Pair(62, Int(layer.IsVisible ? layer.Color.Index : -layer.Color.Index));
                // Every layer is written with CONTINUOUS, whereas netDxf writes each layer's own
                // linetype along with the linetypes it uses.
                Pair(6, "CONTINUOUS");
                Pair(290, layer.Plot ? "1" : "0");
                Pair(370, Int((int)layer.Lineweight));
                if (layer.Transparency != null)
                {
                    // Stored as an alpha value 0 to 255 with the flag 0x02000000.
                    Pair(1001, "AcCmTransparency");
                    Pair(1071, Int(0x02000000 | (255 * (100 - layer.Transparency.Value) / 100)));
                }
            }

            Pair(0, "ENDTAB");
            Table("APPID", 2);
            foreach (string app in new[] { "ACAD", "AcCmTransparency" })
            {
                Record("APPID", "AcDbRegAppTableRecord");
                Pair(2, app);
                Pair(70, "0");
            }

            Pair(0, "ENDTAB");
            Pair(0, "ENDSEC");

            Pair(0, "SECTION");
            Pair(2, "ENTITIES");
            foreach (EntityObject entity in doc.Entities.All)
            {
                WriteEntity(entity);
            }

            Pair(0, "ENDSEC");
            Pair(0, "EOF");
        }

        /// <summary>
        /// Only points, 3D faces, 2D polylines and hatches are written. Lines, circles, arcs, text,
        /// inserts and every other kind are silently left out, and no BLOCKS or OBJECTS section is
        /// written; netDxf writes all of these.
        /// </summary>
        private void WriteEntity(EntityObject entity)
        {
            if (entity is Point point)
            {
                Start(entity, "AcDbPoint");
                Vec(10, point.Position);
            }
            else if (entity is Face3D face)
            {
                Start(entity, "AcDbFace");
                Vec(10, face.FirstVertex);
                Vec(11, face.SecondVertex);
                Vec(12, face.ThirdVertex);
                Vec(13, face.FourthVertex);
            }
            else if (entity is Polyline2D polyline)
            {
                Start(entity, "AcDbPolyline");
                Pair(90, Int(polyline.Vertexes.Count));
                Pair(70, polyline.IsClosed ? "1" : "0");
                Pair(38, Num(polyline.Elevation));
                foreach (Polyline2DVertex vertex in polyline.Vertexes)
                {
                    Pair(10, Num(vertex.Position.X));
                    Pair(20, Num(vertex.Position.Y));
                    if (vertex.Bulge != 0)
                    {
                        Pair(42, Num(vertex.Bulge));
                    }
                }
            }
            else if (entity is Hatch hatch)
            {
                Start(entity, "AcDbHatch");
                Vec(10, new Vector3(0, 0, 0));
                Vec(210, new Vector3(0, 0, 1));
                Pair(2, hatch.Pattern.Name);
                Pair(70, hatch.Pattern.Name == "SOLID" ? "1" : "0");
                Pair(71, hatch.Associative ? "1" : "0");
                Pair(91, Int(hatch.BoundaryPaths.Count));
                foreach (HatchBoundaryPath path in hatch.BoundaryPaths)
                {
                    // A loop is written as a polyline path, from the first polyline of its edges.
                    Polyline2D loop = path.Edges.OfType<Polyline2D>().FirstOrDefault() ?? new Polyline2D();
                    Pair(92, "2");
                    Pair(72, loop.Vertexes.Any(v => v.Bulge != 0) ? "1" : "0");
                    Pair(73, "1");
                    Pair(93, Int(loop.Vertexes.Count));
                    foreach (Polyline2DVertex vertex in loop.Vertexes)
                    {
                        Pair(10, Num(vertex.Position.X));
                        Pair(20, Num(vertex.Position.Y));
                        if (vertex.Bulge != 0)
                        {
                            Pair(42, Num(vertex.Bulge));
                        }
                    }

                    Pair(97, "0");
                }

                Pair(75, "0");
                Pair(76, "1");
                Pair(98, "0");
            }
        }

        private void Start(EntityObject entity, string subclass)
        {
            Pair(0, entity.CodeName);
            Pair(5, (handle++).ToString("X"));
            Pair(100, "AcDbEntity");
            Pair(8, entity.Layer.Name);
            if (!entity.IsVisible)
            {
                Pair(60, "1");
            }

            Pair(100, subclass);
        }

        private void Table(string name, int count)
        {
            Pair(0, "TABLE");
            Pair(2, name);
            Pair(5, (handle++).ToString("X"));
            Pair(100, "AcDbSymbolTable");
            Pair(70, Int(count));
        }

        private void Record(string name, string subclass)
        {
            Pair(0, name);
            Pair(5, (handle++).ToString("X"));
            Pair(100, "AcDbSymbolTableRecord");
            Pair(100, subclass);
        }

        private void Vec(int code, Vector3 v)
        {
            Pair(code, Num(v.X));
            Pair(code + 10, Num(v.Y));
            Pair(code + 20, Num(v.Z));
        }

        private void Pair(int code, string value)
        {
            writer.WriteLine(code.ToString(CultureInfo.InvariantCulture).PadLeft(3));
            writer.WriteLine(value);
        }

        private static string Num(double value) => value.ToString("0.0###############", CultureInfo.InvariantCulture);

        private static string Int(int value) => value.ToString(CultureInfo.InvariantCulture);
    }
}
