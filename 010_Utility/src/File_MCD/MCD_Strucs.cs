/*
 * Reads and writes four fixed-size binary records of an MCD drawing file: an arc symbol, a symbol,
 * a layer and the file header. Each class keeps its values in properties or public fields. Each
 * has a Load that pulls its record from a BinaryReader and a Save that writes the same layout to a
 * BinaryWriter. Both return the record's byte length: 48, 48, 84 and 96. Pointer slots in the
 * symbol and layer records are skipped on load and written as zero on save, so a record's fields
 * must be read and written in the same order for it to round-trip.
 */
using System.Collections;
using System.IO;
using System.Text;

namespace File_MCD
{
    // Utility's own copies of MCarcsym, MCsymbol, MClayer and MCheader: the main program's copies
    // (006_FileMCD/src) need its undo/redo and drawing classes. Utility compiles these until it references DrawTools.

    // Symbol structure i.e. the description for this set of lines and arcs

    public  class MCarcsym
    {
        #region DATA store
        public virtual double ef
        {
            get => _ef;
            set => _ef = value;
        }

        public virtual double nf
        {
            get => _nf;
            set => _nf = value;
        }

        public virtual double et
        {
            get => _et;
            set => _et = value;
        }

        public virtual double nt
        {
            get => _nt;
            set => _nt = value;
        }

        public virtual double ec
        {
            get => _ec;
            set => _ec = value;
        }

        public virtual double nc
        {
            get => _nc;
            set => _nc = value;
        }

        private double _ef;
        private double _nf;
        private double _et;
        private double _nt;
        private double _ec;
        private double _nc;
        #endregion

        /// <summary>
        /// Reads six consecutive doubles, 6 × 8 = 48 bytes, in the order ef, nf, et, nt, ec, nc,
        /// and multiplies each by MCD_MILLIMETRE_CONVERT; the 48 returned is the number of bytes
        /// consumed.
        /// </summary>
        public int Load(BinaryReader rdr)
        {
            ef = rdr.ReadDouble() * MC_Constants.MCD_MILLIMETRE_CONVERT;
            nf = rdr.ReadDouble() * MC_Constants.MCD_MILLIMETRE_CONVERT;
            et = rdr.ReadDouble() * MC_Constants.MCD_MILLIMETRE_CONVERT;
            nt = rdr.ReadDouble() * MC_Constants.MCD_MILLIMETRE_CONVERT;
            ec = rdr.ReadDouble() * MC_Constants.MCD_MILLIMETRE_CONVERT;
            nc = rdr.ReadDouble() * MC_Constants.MCD_MILLIMETRE_CONVERT;

            return 48;
        }

        /// <summary>
        /// Writes the same six doubles in the same order, dividing each by MCD_MILLIMETRE_CONVERT,
        /// so a value that is loaded and saved again goes back in the file's own units, apart from
        /// floating-point rounding.
        /// </summary>
        public int Save(BinaryWriter wtr)
        {
            wtr.Write(ef / MC_Constants.MCD_MILLIMETRE_CONVERT);
            wtr.Write(nf / MC_Constants.MCD_MILLIMETRE_CONVERT);
            wtr.Write(et / MC_Constants.MCD_MILLIMETRE_CONVERT);
            wtr.Write(nt / MC_Constants.MCD_MILLIMETRE_CONVERT);
            wtr.Write(ec / MC_Constants.MCD_MILLIMETRE_CONVERT);
            wtr.Write(nc / MC_Constants.MCD_MILLIMETRE_CONVERT);

            return 48;
        }
    } // MCarcsym



    // Symbol structure i.e. the description for this set of lines and arcs

    public class MCsymbol
    {
        #region DATA store
        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public virtual bool scale
        {
            get => _scale;
            set => _scale = value;
        }

        public virtual float break_rad
        {
            get => _breakradius;
            set => _breakradius = value;
        }

        public virtual uint nlins
        {
            get => _nlins;
            set => _nlins = value;
        }

        public virtual uint narcs
        {
            get => _narcs;
            set => _narcs = value;
        }

        public virtual MCline lines
        {
            get => _lines;
            set => _lines = value;
        }

        public virtual MCarc arcs
        {
            get => _arcs;
            set => _arcs = value;
        }

        private string _name;
        private bool _scale;
        private float _breakradius;
        private uint _nlins;
        private uint _narcs;
        private MCline _lines;
        private MCarc _arcs;
        #endregion

        public int Load(BinaryReader rdr)
        {
            // The name field is 21 bytes wide: the rest of the record is 1 + 2 + 8 + 4 × 4 = 27
            // bytes, which with the name makes the 48 returned.
            this.name = MCDtools.CharToString(rdr, 21);
            // Names are held in upper case, so a mixed-case name in the file is changed here and
            // is written back upper-cased by Save; null or empty names are left as they are.
            if (!string.IsNullOrEmpty(name) && name != name.ToUpper())
            {
                name = name.ToUpper();
            }
            this.scale = rdr.ReadBoolean();
            // The two bytes after the scale flag are read and dropped; Save writes zero there.
            rdr.ReadUInt16();
            // The radius takes 8 bytes in the file as a double but is kept as a float, so it is
            // narrowed on load and widened again on save.
            this.break_rad = (float)rdr.ReadDouble();
            this.nlins = rdr.ReadUInt32();
            this.narcs = rdr.ReadUInt32();
            // The two 4-byte slots after the counts are read and dropped, so Load never fills the
            // lines and arcs properties.
            rdr.ReadUInt32(); // lines
            rdr.ReadUInt32(); // arcs
            return 48;
        }

        /// <summary>
        /// Writes the 48-byte layout Load expects; lines and arcs are not written, and their two
        /// pointer slots are always zero.
        /// </summary>
        public int Save(BinaryWriter wtr)
        {
            MCDtools.StoreString(wtr, 21, this.name);
            wtr.Write(this.scale);
            wtr.Write((ushort)0);
            wtr.Write((double)this.break_rad);
            wtr.Write(this.nlins);
            wtr.Write(this.narcs);
            wtr.Write((uint)0); // lines file pointer
            wtr.Write((uint)0); // arcs file pointer

            return 48;
        }
    } // MCsymbol



    // Layer structure i.e. anything in valroNia goes on a layer

    public class MClayer
    {
        #region DATA store
        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public virtual char on
        {
            get => _on;
            set => _on = value;
        }

        public virtual char breakline
        {
            get => _breakline;
            set => _breakline = value;
        }

        public virtual char plot
        {
            get => _plot;
            set => _plot = value;
        }

        public virtual int colour
        {
            get => _colour;
            set => _colour = value;
        }

        public virtual int ltype
        {
            get => _linetype;
            set => _linetype = value;
        }

        public virtual double lwidth
        {
            get => _linewidth;
            set => _linewidth = value;
        }

        public virtual ushort attribute
        {
            get => _attribute;
            set => _attribute = value;
        }

        // file pointers
        public virtual uint npts
        {
            get => _npts;
            set => _npts = value;
        }

        public virtual uint nlins
        {
            get => _nlins;
            set => _nlins = value;
        }

        public virtual uint narcs
        {
            get => _narcs;
            set => _narcs = value;
        }

        public virtual uint ntxts
        {
            get => _ntxts;
            set => _ntxts = value;
        }

        public virtual bool system
        {
            get => _system;
            set => _system = value;
        }

        public virtual bool annotate
        {
            get => _annotate;
            set => _annotate = value;
        }

        private string _name;
        private char _on;
        private char _breakline;
        private char _plot;
        private int _colour;
        private int _linetype;
        private double _linewidth;
        private ushort _attribute;
        private uint _npts;
        private uint _nlins;
        private uint _narcs;
        private uint _ntxts;
        private bool _system;
        private bool _annotate;
        #endregion
        #region Layer-dependant data
        // The layer structure can help contain the points, lines, arcs and text that describe this layer.

        public ArrayList points { get; set; }

        public ArrayList lines { get; set; }

        public ArrayList arcs { get; set; }

        public ArrayList texts { get; set; }

        /// <summary>
        /// Creates the four empty item lists, as the main program's MClayer does.
        /// </summary>
        public void CreateLists()
        {
            // Each call replaces any existing lists with new empty ones, so items already held are
            // dropped.
            points = new ArrayList();
            lines = new ArrayList();
            arcs = new ArrayList();
            texts = new ArrayList();
        }
        #endregion

        /// <summary>
        /// The record is 84 bytes: 21 for the name, three status bytes, 4 + 4 + 8 for style, two
        /// more status bytes, a 2-byte attribute, four 4-byte counts and six 4-byte slots that are
        /// skipped.
        /// </summary>
        public int Load(BinaryReader rdr)
        {
            Encoding ascii = Encoding.ASCII;
            // flags starts with the same defaults the catch below uses, but a successful decode
            // replaces it.
            char[] flags = new char[]{'y','N', 'Y'};
            byte[] b = new byte[3];

            this.name = MCDtools.CharToString(rdr, 21);

            // status info
            b[0] = rdr.ReadByte();
            b[1] = rdr.ReadByte();
            // The third status byte marks a system layer when its value is 111. Any other value
            // leaves system as it was, because Load never sets it to false.
            byte pos16 = rdr.ReadByte();
            if (pos16.ToString() == "111")
            // If it's one of the special case system layers
            {
                this.system = true;
            }

            // style info
            this.colour = rdr.ReadInt32();
            this.ltype = rdr.ReadInt32();
            this.lwidth = rdr.ReadDouble();

            // more status info
            b[2] = rdr.ReadByte();

            // The on, breakline and plot flags come from the two status bytes before the marker
            // and the one after the style block, decoded as ASCII in that order. If decoding
            // throws, the flags fall back to 'y', 'N' and 'Y'.
            try {
                flags = ascii.GetChars(b);
                this.on = flags[0];
                this.breakline = flags[1];
                this.plot = flags[2];
            } catch  {
                this.on = 'y';
                this.breakline = 'N';
                this.plot = 'Y';
            }

            // more generic byte
            byte anno = rdr.ReadByte();
            // Only a byte of value 1 sets annotate. Save writes the character '0' (byte 48) for
            // false, which also loads as false.
            this.annotate = anno.ToString() == "1";
            this.attribute = rdr.ReadUInt16();
            this.npts = rdr.ReadUInt32();
            this.nlins = rdr.ReadUInt32();
            this.narcs = rdr.ReadUInt32();
            this.ntxts = rdr.ReadUInt32(); // texts

            // These six pointer slots are skipped, which brings the total to the 84 bytes
            // returned.
            rdr.ReadUInt32(); // points
            rdr.ReadUInt32(); // lines
            rdr.ReadUInt32(); // arcs
            rdr.ReadUInt32(); // breaklines
            rdr.ReadUInt32(); // circles
            rdr.ReadUInt32(); // filled points array
            return 84;
        }

        /// <summary>
        /// Mirrors Load's 84-byte layout. The name goes into 20 bytes plus a zero byte, filling the
        /// same 21 bytes that Load reads.
        /// </summary>
        public int Save(BinaryWriter wtr, int textCount)
        {
            MCDtools.StoreString(wtr, 20, this.name);
            wtr.Write((byte)0);

            // The first status byte is 'y' only for a layer that is on and not a system layer;
            // system layers are always written as off.
            if (on is 'Y' or 'y')
            {
                if (!system)
                {
                    wtr.Write('y');
                }
                else
                {
                    wtr.Write('n');
                }
            }
            else
            {
                wtr.Write('n');
            }

            // breakline is written as a char through the writer's encoding. An ASCII letter takes
            // one byte, which keeps the record at 84.
            wtr.Write(breakline);

            // System layers get the marker byte 111 that Load tests for. Other layers get the
            // character '0' (byte 48), which Load reads as non-system.
            if (system)
            {
                wtr.Write((byte)111);
            }
            else
            {
                wtr.Write('0');
            }

            wtr.Write(colour);
            wtr.Write(ltype);
            wtr.Write(lwidth);

            // System layers are written with plot 'N' whatever their plot value.
            if (system)
            {
                wtr.Write('N');
            }
            else
            {
                wtr.Write(plot);
            }

            if (annotate)
            {
                wtr.Write((byte)1);
            }
            else
            {
                wtr.Write('0');
            }

            wtr.Write(attribute);
            wtr.Write(npts);
            wtr.Write(nlins);
            wtr.Write(narcs);
            wtr.Write(ntxts);

            // The six pointer slots are always written as zero, matching the six slots Load skips.
            wtr.Write(0u); // pt[]
            wtr.Write(0u); // l[]
            wtr.Write(0u); // a[]
            wtr.Write(0u); // bL[]
            wtr.Write(0u); // c[]
            wtr.Write(0u); // fillpt

            return 84;
        }
    }






    /// <summary>
    /// File header information - not much here in MCD yet! 
    /// </summary>

    public class MCheader
    {
        #region DATA store
        public double mine; // Min and max are the dimensional data describing the current drawing file
        public double minn;
        public double maxe;
        public double maxn;
    
        public string ViewName; // Just in case ...
        public string HiddenLayers;

        public double smine
        {
            get => _smine;
            set => _smine = value;
        }
        public double sminn; // smin and smax record the size of the drawing sheet for plotting
        public double smaxe;
        public double smaxn;

        private double _smine;
        #endregion

        /// <summary>
        /// Reads the drawing extents, skips 32 bytes, then reads the sheet extents: 4 × 8 + 32 + 4
        /// × 8 = 96 bytes. ViewName and HiddenLayers are not read.
        /// </summary>
        public int Load(BinaryReader rdr)
        {
            mine = rdr.ReadDouble();
            minn = rdr.ReadDouble();
            maxe = rdr.ReadDouble();
            maxn = rdr.ReadDouble();

            // These 32 bytes hold the first of the two copies of the sheet extents that Save
            // writes; Load keeps the second copy.
            rdr.ReadBytes(32);

            smine = rdr.ReadDouble();
            sminn = rdr.ReadDouble();
            smaxe = rdr.ReadDouble();
            smaxn = rdr.ReadDouble();

            return 96;
        }

        /// <summary>
        /// Writes the drawing extents and then the sheet extents twice. The 32 bytes that Load
        /// skips therefore hold the same values it then reads. ViewName and HiddenLayers are not
        /// written.
        /// </summary>
        public int Save(BinaryWriter wtr)
        {
            wtr.Write(this.mine);
            wtr.Write(this.minn);
            wtr.Write(this.maxe);
            wtr.Write(this.maxn);
            wtr.Write(this.smine);
            wtr.Write(this.sminn);
            wtr.Write(this.smaxe);
            wtr.Write(this.smaxn);

            wtr.Write(this.smine);
            wtr.Write(this.sminn);
            wtr.Write(this.smaxe);
            wtr.Write(this.smaxn);

            return 96;
        }
    } // MCheader

} // namespace
