using File_MCD;
using System.Collections;
using System.IO;
using System.Text;

namespace valroNia_FileHandler
{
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
        /// Each of the six coordinates is a double in file units scaled by MCD_MILLIMETRE_CONVERT;
        /// Save divides by the same constant, so a value survives a load and save round trip apart
        /// from rounding. Six doubles make 48 bytes.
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

        /// <summary>
        /// Record is 21 + 1 + 2 + 8 + 4 + 4 + 4 + 4 = 48 bytes; every field must be consumed or the
        /// next record would be read from the wrong offset.
        /// </summary>
        public int Load(BinaryReader rdr)
        {
            // The name field is 21 bytes, the same width Save writes, so Load and Save stay
            // aligned.
            this.name = MCDtools.CharToString(rdr, 21);
            // Names are normalised to upper case on load, so a symbol saved with lower-case
            // letters comes back upper case.
            if (!string.IsNullOrEmpty(name) && name != name.ToUpper())
            {
                name = name.ToUpper();
            }
            this.scale = rdr.ReadBoolean();
            // Two bytes after the scale flag are skipped; Save writes zero there so the layout
            // matches.
            rdr.ReadUInt16();
            this.break_rad = (float)rdr.ReadDouble();
            this.nlins = rdr.ReadUInt32();
            this.narcs = rdr.ReadUInt32();
            // The two stored file offsets are read only to keep the 48-byte record aligned; the
            // lines and arcs properties are not filled from them.
            rdr.ReadUInt32(); // lines
            rdr.ReadUInt32(); // arcs
            return 48;
        }

        public int Save(BinaryWriter wtr)
        {
            MCDtools.StoreString(wtr, 21, this.name);
            wtr.Write(this.scale);
            wtr.Write((ushort)0);
            // The break radius is held as float but stored as an 8-byte double, so Load and Save
            // both use the double width.
            wtr.Write((double)this.break_rad);
            wtr.Write(this.nlins);
            wtr.Write(this.narcs);
            // Offsets are written as zero, so any reader of the file must not rely on them.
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
        #endregion

        /// <summary>
        /// Record layout: 21 name, 2 status bytes, 1 system marker, 4 colour, 4 line type, 8 width,
        /// 1 plot flag, 1 annotate flag, 2 attribute, four 4-byte counts and six 4-byte offsets,
        /// totalling 84 bytes.
        /// </summary>
        public int Load(BinaryReader rdr)
        {
            Encoding ascii = Encoding.ASCII;
            char[] flags = new char[]{'y','N', 'Y'};
            byte[] b = new byte[3];

            this.name = MCDtools.CharToString(rdr, 21);

            // status info
            b[0] = rdr.ReadByte();
            b[1] = rdr.ReadByte();
            byte pos16 = rdr.ReadByte();
            // A marker byte of 111 identifies a system layer; any other value leaves system as it
            // was.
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

            try {
                // The three status bytes map in order to on, breakline and plot. The defaults in
                // the catch are used only if decoding throws.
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
            this.annotate = anno.ToString() == "1";
            this.attribute = rdr.ReadUInt16();
            this.npts = rdr.ReadUInt32();
            this.nlins = rdr.ReadUInt32();
            this.narcs = rdr.ReadUInt32();
            this.ntxts = rdr.ReadUInt32(); // texts

            // The six stored offsets are skipped; counts are kept but the items themselves are
            // read elsewhere.
            rdr.ReadUInt32(); // points
            rdr.ReadUInt32(); // lines
            rdr.ReadUInt32(); // arcs
            rdr.ReadUInt32(); // breaklines
            rdr.ReadUInt32(); // circles
            rdr.ReadUInt32(); // filled points array
            return 84;
        }

        /// <summary>
        /// textCount is not used; ntxts is written as held.
        /// </summary>
        public int Save(BinaryWriter wtr, int textCount)
        {
            // The name is written as 20 bytes plus a zero byte, giving the 21 bytes Load reads
            // while ensuring the name always ends in a terminator.
            MCDtools.StoreString(wtr, 20, this.name);
            wtr.Write((byte)0);

            // A system layer is always saved with the on flag as 'n', whatever its on value.
            if (on is 'Y' or 'y')
            {
                if (!system)
                {
                    // BinaryWriter.Write(char) uses the writer's encoding; for these ASCII letters
                    // and digits it emits one byte, which keeps the record at 84 bytes.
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

            wtr.Write(breakline);

            // Writes the marker Load checks for; non-system layers get the character '0' instead.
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

            // System layers are always saved as not plotted.
            if (system)
            {
                wtr.Write('N');
            }
            else
            {
                wtr.Write(plot);
            }

            // Annotate is written as byte 1 when set and the character '0' otherwise; Load treats
            // only 1 as true.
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

            wtr.Write(0u); // pt[]
            wtr.Write(0u); // l[]
            wtr.Write(0u); // a[]
            wtr.Write(0u); // bL[]
            wtr.Write(0u); // c[]
            wtr.Write(0u); // fillpt

            return 84;
        }
    }



    // Point in the file

    public class MCpoint
    {
        #region Data store
        public virtual uint Count
        {
            get => _Count;
            set => _Count = value;
        }

        public virtual uint ptno
        {
            get => _ptno;
            set => _ptno = value;
        }

        private uint _Count;
        private uint _ptno;
        #endregion

        public int Load(BinaryReader rdr)
        {
            ptno = rdr.ReadUInt32();
            return 4;
        }

        public int Save(BinaryWriter wtr)
        {
            // A point number of zero is written as 1, so saved files never hold point zero.
            if (ptno == 0)
            {
                wtr.Write((uint)1);
            }
            else
            {
                wtr.Write(ptno);
            }

            return 4;
        }
    } // MCpoint

    public class MCline
    // Line structure

    {
        #region DATA store
        public virtual uint Count
        {
            get => _Count;
            set => _Count = value;
        }

        public virtual uint from
        {
            get => _from;
            set => _from = value;
        }

        public virtual uint topt
        {
            get => _topt;
            set => _topt = value;
        }

        private uint _Count;
        private uint _from;
        private uint _topt;
        #endregion

        public int Load(BinaryReader rdr)
        {
            from = rdr.ReadUInt32();
            topt = rdr.ReadUInt32(); // "to"
            return 8;
        }

        public int Save(BinaryWriter wtr)
        {
            // A zero endpoint is replaced by 1 for the start and 2 for the end, so saved lines
            // never refer to point zero.
            if (from == 0)
            {
                wtr.Write((uint)1);
            }
            else
            {
                wtr.Write(from);
            }

            if (topt == 0)
            {
                wtr.Write((uint)2);
            }
            else
            {
                wtr.Write(topt);
            }

            return 8;
        }
    } // MCline



    // arc structure

    public class MCarc
    {
        #region DATA store
        public virtual uint Count
        {
            get => _Count;
            set => _Count = value;
        }

        public virtual uint from
        {
            get => _from;
            set => _from = value;
        }

        public virtual uint topt
        {
            get => _topt;
            set => _topt = value;
        }

        public virtual uint centre
        {
            get => _centre;
            set => _centre = value;
        }

        private uint _Count;
        private uint _from;
        private uint _topt;
        private uint _centre;
        #endregion

        public int Load(BinaryReader rdr)
        {
            from = rdr.ReadUInt32();
            topt = rdr.ReadUInt32();
            centre = rdr.ReadUInt32();

            return 12;
        }

        public int Save(BinaryWriter wtr)
        {
            // Zero references become 1, 2 and 3 for start, end and centre, as in MCline.
            if (from == 0)
            {
                wtr.Write((uint)1);
            }
            else
            {
                wtr.Write(from);
            }

            if (topt == 0)
            {
                wtr.Write((uint)2);
            }
            else
            {
                wtr.Write(topt);
            }

            if (centre == 0)
            {
                wtr.Write((uint)3);
            }
            else
            {
                wtr.Write(centre);
            }

            return 12;
        }
    } // MCArc    



    // Text item

    public class MCtext
    {
        #region DATA store
        public virtual string str
        {
            get => _str;
            set => _str = value;
        }

        public virtual double e
        {
            get => _e;
            set => _e = value;
        }

        public virtual double n
        {
            get => _n;
            set => _n = value;
        }

        public virtual double ht
        {
            get => _ht;
            set => _ht = value;
        }

        public virtual double rot
        {
            get => _rot;
            set => _rot = value;
        }

        public virtual string font
        {
            get => _font;
            set => _font = value;
        }

        public virtual bool bold
        {
            get => _bold;
            set => _bold = value;
        }

        public virtual bool italic
        {
            get => _italic;
            set => _italic = value;
        }

        public virtual bool underline
        {
            get => _underline;
            set => _underline = value;
        }

        public virtual bool strikethrough
        {
            get => _strikethrough;
            set => _strikethrough = value;
        }

        public virtual string justify
        {
            get => _justify;
            set => _justify = value;
        }

        public virtual ushort texttype
        {
            get => _texttype;
            set => _texttype = value;
        }

        public virtual ushort chain
        {
            get => _chain;
            set => _chain = value;
        }
        private string _str;
        private double _e;
        private double _n;
        private double _ht;
        private double _rot;
        private string _font;
        private bool _bold;
        private bool _italic;
        private bool _underline;
        private bool _strikethrough;
        private string _justify;
        private ushort _texttype;
        private ushort _chain;
        #endregion

        /// <summary>
        /// Layout: 61 text, 1 strike, 2 type, four 8-byte doubles, 33 font, 3 style flags, 14
        /// justify, 2 chain, totalling 148 bytes.
        /// </summary>
        public int Load(BinaryReader rdr)
        {
            this.str = MCDtools.CharToString(rdr, 61);
            byte strike = rdr.ReadByte();
            this.strikethrough = strike.ToString() == "1";
            this.texttype = rdr.ReadUInt16();
            this.e = rdr.ReadDouble();
            this.n = rdr.ReadDouble();
            this.ht = rdr.ReadDouble();
            this.rot = rdr.ReadDouble();
            this.font = MCDtools.CharToString(rdr, 33);
            this.bold = rdr.ReadBoolean();
            this.italic = rdr.ReadBoolean();
            this.underline = rdr.ReadBoolean();
            this.justify = MCDtools.CharToString(rdr, 14);
            this.chain = rdr.ReadUInt16();
            return 148;
        }

        public int Save(BinaryWriter wtr)
        {
            return Save(wtr, str, rot, texttype, chain);
        }

        /// <summary>
        /// The text, rotation, type and chain come from the arguments while all other fields come
        /// from this object. typeData and chainData are cast to ushort, so values outside 0 to
        /// 65535 wrap.
        /// </summary>
        public int Save(BinaryWriter wtr, string txtData, double rotData, int typeData, int chainData)
        {
            MCDtools.StoreString(wtr, 61, txtData);

            if (strikethrough)
            {
                wtr.Write((byte)1);
            }
            else
            {
                // Strikethrough is stored as byte 1 when set and the character '0' otherwise; Load
                // treats only 1 as true.
                wtr.Write('0');
            }

            wtr.Write((ushort)typeData);
            wtr.Write(e);
            wtr.Write(n);
            // A height below 0.0001, including zero or negative, is saved as 3.3 so text is never
            // written with no size.
            if (ht < 0.0001)
            {
                wtr.Write(3.3);
            }
            else
            {
                wtr.Write(ht);
            }

            wtr.Write(rotData);
            MCDtools.StoreString(wtr, 33, font);
            wtr.Write(bold);
            wtr.Write(italic);
            wtr.Write(underline);
            MCDtools.StoreString(wtr, 14, justify);
            wtr.Write((ushort)chainData);
            return 148;
        }
    } // MCtext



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

        public int Load(BinaryReader rdr)
        {
            mine = rdr.ReadDouble();
            minn = rdr.ReadDouble();
            maxe = rdr.ReadDouble();
            maxn = rdr.ReadDouble();

            // Skips 32 bytes between the drawing extents and the sheet size; Save fills this gap
            // by writing the sheet values twice.
            rdr.ReadBytes(32);

            smine = rdr.ReadDouble();
            sminn = rdr.ReadDouble();
            smaxe = rdr.ReadDouble();
            smaxn = rdr.ReadDouble();

            return 96;
        }

        /// <summary>
        /// Writes twelve doubles (96 bytes): extents, the sheet size in the skipped slot, then the
        /// sheet size again where Load reads it.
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

    public class MCDtools
    {
        /// <summary>
        /// Reads exactly len bytes and stops at the first zero byte, so a field shorter than len
        /// keeps its trailing padding out of the result; a field with no zero byte yields all len
        /// characters. Each byte maps straight to the char of the same code, so values above 127
        /// become Latin-1 characters rather than ASCII.
        /// </summary>
        public static string CharToString(BinaryReader rdr, int len)
        {
            // grab the string
            byte[] bText = rdr.ReadBytes(len);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < bText.Length; i++)
            {
                if (bText[i] is 0)
                {
                    break;
                }
                else
                {
                    try
                    {
                        sb.Append((char)bText[i]);
                    }
                    catch
                    {
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Always writes exactly len bytes so the record stays fixed size: the buffer starts as all
        /// zeros, characters fill from the front, and anything past len is dropped. A null or empty
        /// string writes len zero bytes. Each char is cast to a byte, so only its low 8 bits
        /// survive.
        /// </summary>
        public static int StoreString(BinaryWriter wtr, int len, string strin)
        {
            byte[] b = new byte[len];
            // Make all values to 0
            if (!string.IsNullOrEmpty(strin))
            {
                int counter = 0;
                char[] txt = strin.ToCharArray();
                foreach (char c in txt)
                {
                    // Truncation without a terminator: a string of len or more characters fills
                    // the whole field with no trailing zero, which CharToString still reads back
                    // as len characters.
                    if (counter >= len)
                    {
                        break;
                    }

                    b[counter++] = (byte)c;
                }
            }

            wtr.Write(b);
            return len;
        }
    }
} // namespace
