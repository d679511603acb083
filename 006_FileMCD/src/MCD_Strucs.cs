/*
 * Defines the fixed-size binary records that follow each layer header in an MCD file: point
 * references, lines, arcs and text items. Each Load reads its fields in a fixed order and returns
 * the bytes consumed. Each Save writes the same fields in the same order and returns the same
 * count, so MCD_Data can read and write a layer's records back to back with no separators. Lines
 * and arcs store point numbers, not coordinates. Save replaces zero point numbers and near-zero
 * text heights with set values, so saving and then loading does not always give back the same
 * object.
 */
using File_MCD;
using System.Collections;
using System.IO;
using System.Text;

namespace File_MCD
{
    // Point in the file

    public partial class MCpoint
    {
        #region Data store
        /// <summary>
        /// Held in memory only; neither Load nor Save reads or writes it.
        /// </summary>
        public virtual uint Count
        {
            get => _Count;
            set => _Count = value;
        }

        /// <summary>
        /// The only field stored for a layer point; Load and Save move it as four bytes.
        /// </summary>
        public virtual uint ptno
        {
            get => _ptno;
            set => _ptno = value;
        }

        private uint _Count;
        private uint _ptno;
        #endregion

        /// <summary>
        /// Reads one little-endian uint. The returned 4 is the record size and must equal what Save
        /// returns.
        /// </summary>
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
                // Only the written value changes; ptno itself stays 0 in memory.
                wtr.Write((uint)1);
            }
            else
            {
                wtr.Write(ptno);
            }

            return 4;
        }
    } // MCpoint

    public partial class MCline
    // Line structure

    {
        #region DATA store
        public virtual uint Count
        {
            get => _Count;
            set => _Count = value;
        }

        /// <summary>
        /// Point number of the line's start; zero is not written as it is, as Save shows.
        /// </summary>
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

        /// <summary>
        /// Start then end, four bytes each; this order must stay in step with Save.
        /// </summary>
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

    public partial class MCarc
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

        /// <summary>
        /// Point number of the arc's centre. With from and topt it is all the file stores for an
        /// arc, as no radius or angle is kept.
        /// </summary>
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

        /// <summary>
        /// Start, end and centre, four bytes each, 12 in all.
        /// </summary>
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
                // Example: an arc with from 7, topt 0 and centre 0 is written as 7, 2, 3.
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

    public partial class MCtext
    {
        #region DATA store
        /// <summary>
        /// Held in a 61-byte field on disk.
        /// </summary>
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

        /// <summary>
        /// Written as two bytes. WriteMCDFile passes this value back in through the five-argument
        /// Save.
        /// </summary>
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
            // byte.ToString gives decimal digits, so only byte 1 yields "1". A stored character
            // '0' is byte 48 and reads as false.
            this.strikethrough = strike.ToString() == "1";
            this.texttype = rdr.ReadUInt16();
            this.e = rdr.ReadDouble();
            this.n = rdr.ReadDouble();
            this.ht = rdr.ReadDouble();
            this.rot = rdr.ReadDouble();
            this.font = MCDtools.CharToString(rdr, 33);
            // ReadBoolean returns true for any nonzero byte.
            this.bold = rdr.ReadBoolean();
            this.italic = rdr.ReadBoolean();
            this.underline = rdr.ReadBoolean();
            this.justify = MCDtools.CharToString(rdr, 14);
            this.chain = rdr.ReadUInt16();
            // 61 + 1 + 2 + 4×8 + 33 + 3 + 14 + 2 = 148.
            return 148;
        }

        public int Save(BinaryWriter wtr)
        {
            // Passes this object's own text, rotation, type and chain, so both overloads produce
            // the same 148-byte layout.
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

            // Either branch writes a single byte, because a default-encoded BinaryWriter such as
            // the one MCD_Data creates writes the char '0' as one UTF-8 byte. This keeps the
            // record at 148 bytes.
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

            // Example: typeData 65537 is written as 1.
            wtr.Write((ushort)typeData);
            wtr.Write(e);
            wtr.Write(n);
            // A height below 0.0001, including zero or negative, is saved as 3.3 so text is never
            // written with no size.
            if (ht < 0.0001)
            {
                // Example: an ht of 0.00005 is written as 3.3, while the ht property keeps
                // 0.00005.
                wtr.Write(3.3);
            }
            else
            {
                wtr.Write(ht);
            }

            // Written as given, with no range check or unit conversion.
            wtr.Write(rotData);
            MCDtools.StoreString(wtr, 33, font);
            wtr.Write(bold);
            wtr.Write(italic);
            wtr.Write(underline);
            MCDtools.StoreString(wtr, 14, justify);
            // Cast to ushort as typeData is. Chain goes last, so Load reads it after justify.
            wtr.Write((ushort)chainData);
            return 148;
        }
    } // MCtext
} // namespace
