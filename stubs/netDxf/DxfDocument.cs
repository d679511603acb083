// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
using System;
using System.Collections.Generic;
using System.IO;
using netDxf.Blocks;
using netDxf.Collections;
using netDxf.Header;
using netDxf.Tables;

namespace netDxf
{
    /// <summary>
    /// An ASCII DXF drawing: header variables, layers, blocks and entities.
    /// </summary>
    public class DxfDocument
    {
        public DxfDocument() : this(DxfVersion.AutoCad2000)
        {
        }

        public DxfDocument(DxfVersion version)
        {
            DrawingVariables = new HeaderVariables { AcadVer = version };
            Layers = new Layers();
            Layers.Add(new Layer("0"));
            Entities = new DrawingEntities(Layers);
        }

        public HeaderVariables DrawingVariables { get; }

        public Layers Layers { get; }

        public List<Block> Blocks { get; } = new List<Block>();

        public DrawingEntities Entities { get; }

        /// <summary>
        /// The release named by $ACADVER, Unknown when the file names none. A binary DXF sets
        /// isBinary and is not read further. A missing file throws.
        /// </summary>
        public static DxfVersion CheckDxfFileVersion(string file, out bool isBinary)
        {
            using (StreamReader reader = new StreamReader(file))
            {
                return DxfReader.ReadVersion(reader, out isBinary);
            }
        }

        /// <summary>
        /// Reads an ASCII DXF file; null when it cannot be read.
        /// </summary>
        public static DxfDocument Load(string file)
        {
            try
            {
                using (StreamReader reader = new StreamReader(file))
                {
                    return new DxfReader(reader).Read();
                }
            }
            catch (IOException)
            {
                return null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the document as ASCII DXF, replacing the file.
        /// </summary>
        public bool Save(string file)
        {
            using (StreamWriter writer = new StreamWriter(file))
            {
                new DxfWriter(writer, this).Write();
            }

            return true;
        }
    }
}
