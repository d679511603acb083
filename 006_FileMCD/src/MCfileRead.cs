/*
 * Subclasses of the MC point, line, arc, text, symbol and sym records override their properties so
 * that each get and set goes through the Value of an UndoRedo<T> field instead of a plain field.
 * McdUndoRedoFilePoint does the same for the MCfilept members. MClinesymfile and MCarcsymfile are
 * plain holders of four and six doubles. Their value constructors scale by
 * MC_Constants.MCD_MILLIMETRE_CONVERT while Copy stores values unchanged, and their GetPoints
 * methods write the values as floats into an array in a fixed order.
 */
using System;
using System.Linq;
using ControlBase;
using ControlBase.CaldeLin;
using JaltaRa;

namespace File_MCD
{
    #region mcfiles holding arrays

    /// <summary>
    /// Each overridden property keeps its value in its own UndoRedo&lt;T&gt; holder and reads and
    /// writes only that holder's Value. Whatever UndoRedo&lt;T&gt; does on assignment therefore
    /// applies to every field separately.
    /// </summary>
    public class McdUndoRedoFilePoint : MCfilept
    {
        public override uint ptno
        {
            get => _ptno.Value;
            set
            {
                _ptno.Value = value;
            }
        }
        public override int circle
        {
            get => _circle.Value;
            set
            {
                _circle.Value = value;
            }
        }
        public override double east
        {
            get => _east.Value;
            set
            {
                _east.Value = value;
            }
        }
        public override double north
        {
            get => _north.Value;
            set
            {
                _north.Value = value;
            }
        }
        public override float height
        {
            get => _height.Value;
            set
            {
                _height.Value = value;
            }
        }
        public override string code
        {
            get => _code.Value;
            set
            {
                _code.Value = value;
            }
        }
        public override char cont
        {
            get => _cont.Value;
            set
            {
                _cont.Value = value;
            }
        }
        /// <summary>
        /// C# runs these field initializers before the MCfilept constructor, so any property the
        /// base constructor sets already reaches a created holder rather than null.
        /// </summary>
        private UndoRedo<uint> _ptno = new UndoRedo<uint>();
        /// <summary>
        /// The only holder here built with an argument, -99; every other holder uses the
        /// parameterless constructor.
        /// </summary>
        private UndoRedo<int> _circle = new UndoRedo<int>(-99);
        private UndoRedo<double> _east = new UndoRedo<double>();
        private UndoRedo<double> _north = new UndoRedo<double>();
        private UndoRedo<float> _height = new UndoRedo<float>();
        private UndoRedo<string> _code = new UndoRedo<string>();
        private UndoRedo<char> _cont = new UndoRedo<char>();
    }

    #endregion

    #region MCfiles
    //these nearly all closely follow parameters in the MCfiles with some additions and removals
    public class McdUndoRedoPoint : MCpoint
    {
        /// <summary>
        /// Only ID and ptno are routed through holders; other MCpoint members behave as the base
        /// defines them.
        /// </summary>
        private readonly UndoRedo<long> _id = new UndoRedo<long>(); 
        public override long ID { get => _id.Value; set => _id.Value = value; }
        private readonly UndoRedo<uint> _ptno = new UndoRedo<uint>();
        public override uint ptno { get => _ptno.Value; set => _ptno.Value= value; }
    }

    public class McdUndoRedoLine : MCline
    {
        /// <summary>
        /// ID, from and topt are the only MCline members routed through holders here.
        /// </summary>
        private readonly UndoRedo<long> _ID = new UndoRedo<long>();
        public override long ID { get => _ID.Value; set => _ID.Value = value; }
        private readonly UndoRedo<uint> _from = new UndoRedo<uint>();
        public override uint from { get => _from.Value; set => _from.Value=value; }
        private readonly UndoRedo<uint> _topt = new UndoRedo<uint>();
        public override uint topt { get => _topt.Value; set => _topt.Value = value; }
    }

    public class McdUndoRedoArc : MCarc
    {
        /// <summary>
        /// Like McdUndoRedoLine, plus centre; each of the four point values has its own holder.
        /// </summary>
        private readonly UndoRedo<long> _ID = new UndoRedo<long>();
        public override long ID { get => _ID.Value; set => _ID.Value = value; }
        private readonly UndoRedo<uint> _from = new UndoRedo<uint>();
        public override uint from { get => _from.Value; set => _from.Value = value; }
        private readonly UndoRedo<uint> _topt = new UndoRedo<uint>();
        public override uint topt { get => _topt.Value; set => _topt.Value = value; }
        private readonly UndoRedo<uint> _centre = new UndoRedo<uint>();
        public override uint centre { get => _centre.Value; set => _centre.Value = value; }
    }

    public class McdUndoRedoText : MCtext
    {
        /// <summary>
        /// Every text attribute overridden here, including the style flags, font and justify, has
        /// its own holder, so each one's Value is kept separately.
        /// </summary>
        private readonly UndoRedo<long> _ID = new UndoRedo<long>();
        public override long ID { get => _ID.Value; set => _ID.Value = value; }
        private readonly UndoRedo<string> _str = new UndoRedo<string>();
        public override string str { get => _str.Value; set => _str.Value = value; }
        private readonly UndoRedo<double> _e = new UndoRedo<double>();
        public override double e { get => _e.Value; set => _e.Value = value; }
        private readonly UndoRedo<double> _n = new UndoRedo<double>();
        public override double n { get => _n.Value; set => _n.Value = value; }
        private readonly UndoRedo<double> _ht = new UndoRedo<double>();
        public override double ht { get => _ht.Value; set => _ht.Value = value; }
        private readonly UndoRedo<double> _rot = new UndoRedo<double>();
        public override double rot { get => _rot.Value; set => _rot.Value = value; }
        private readonly UndoRedo<string> _font = new UndoRedo<string>();
        public override string font { get => _font.Value; set => _font.Value = value; }
        private readonly UndoRedo<bool> _bold = new UndoRedo<bool>();
        public override bool bold { get => _bold.Value; set => _bold.Value = value; }
        private readonly UndoRedo<bool> _italic = new UndoRedo<bool>();
        public override bool italic { get => _italic.Value; set => _italic.Value = value; }
        private readonly UndoRedo<bool> _underline = new UndoRedo<bool>();
        public override bool underline { get => _underline.Value; set => _underline.Value = value; }
        private readonly UndoRedo<bool> _strikethrough = new UndoRedo<bool>();
        public override bool strikethrough { get => _strikethrough.Value; set => _strikethrough.Value = value; }
        private readonly UndoRedo<string> _justify = new UndoRedo<string>();
        public override string justify { get => _justify.Value; set => _justify.Value = value; }
        private readonly UndoRedo<ushort> _texttype = new UndoRedo<ushort>();
        public override ushort texttype { get => _texttype.Value; set => _texttype.Value = value; }
        private readonly UndoRedo<ushort> _chain = new UndoRedo<ushort>();
        public override ushort chain { get => _chain.Value; set => _chain.Value = value; }
    }

    public class McdUndoRedoLineSym : MClinesym
    {
        /// <summary>
        /// All four overridden doubles of MClinesym are held in UndoRedo&lt;double&gt; holders.
        /// </summary>
        private UndoRedo<double> _ef = new UndoRedo<double>();
        public override double ef { get => _ef.Value; set => _ef.Value = value; }
        private UndoRedo<double> _nf = new UndoRedo<double>();
        public override double nf { get => _nf.Value; set => _nf.Value = value; }
        private UndoRedo<double> _et = new UndoRedo<double>();
        public override double et { get => _et.Value; set => _et.Value = value; }
        private UndoRedo<double> _nt = new UndoRedo<double>();
        public override double nt { get => _nt.Value; set => _nt.Value = value; }
    }

    public class McdUndoRedoArcSym : MCarcsym
    {
        /// <summary>
        /// Like McdUndoRedoLineSym, plus ec and nc, giving six holders.
        /// </summary>
        private UndoRedo<double> _ef = new UndoRedo<double>();
        public override double ef { get => _ef.Value; set => _ef.Value = value; }
        private UndoRedo<double> _nf = new UndoRedo<double>();
        public override double nf { get => _nf.Value; set => _nf.Value = value; }
        private UndoRedo<double> _et = new UndoRedo<double>();
        public override double et { get => _et.Value; set => _et.Value = value; }
        private UndoRedo<double> _nt = new UndoRedo<double>();
        public override double nt { get => _nt.Value; set => _nt.Value = value; }
        private UndoRedo<double> _ec = new UndoRedo<double>();
        public override double ec { get => _ec.Value; set => _ec.Value = value; }
        private UndoRedo<double> _nc = new UndoRedo<double>();
        public override double nc { get => _nc.Value; set => _nc.Value =  value; }
    }

    public class McdUndoRedoSymbol : MCsymbol
    {
        /// <summary>
        /// break_rad is backed by _breakradius; the other properties use holders named after
        /// themselves.
        /// </summary>
        private UndoRedo<long> _ID = new UndoRedo<long>();
        public override long ID { get => _ID.Value; set => _ID.Value = value; }
        private UndoRedo<string> _name = new UndoRedo<string>();
        public override string name { get => _name.Value; set => _name.Value = value; }
        private UndoRedo<bool> _scale = new UndoRedo<bool>();
        public override bool scale { get => _scale.Value; set => _scale.Value = value; }
        private UndoRedo<float> _breakradius = new UndoRedo<float>();
        public override float break_rad { get => _breakradius.Value; set => _breakradius.Value = value; }
        private UndoRedo<uint> _nlins = new UndoRedo<uint>();
        public override uint nlins { get => _nlins.Value; set => _nlins.Value = value; }
        private UndoRedo<uint> _narcs = new UndoRedo<uint>();
        public override uint narcs { get => _narcs.Value; set => _narcs.Value = value; }
    }
    #endregion

    #region maths files used for string keys and data transfer
    //these are C files used for polys so a slight copy of these files was required
    //some extra functions were required for the float array code 4/4/12
    public class MClinesymfile
    {
        /// <summary>
        /// A plain holder with no UndoRedo wrapping; the properties read and write these fields
        /// directly.
        /// </summary>
        private double _ef;
        private double _nf;
        private double _et;
        private double _nt;
        public double ef { get => _ef; set => _ef = value; }
        public double nf { get => _nf; set => _nf = value; }
        public double et { get => _et; set => _et = value; }
        public double nt { get => _nt; set => _nt = value; }

        /// <summary>
        /// Leaves all four values at 0.
        /// </summary>
        public MClinesymfile() { }

        /// <summary>
        /// Each argument is multiplied by MC_Constants.MCD_MILLIMETRE_CONVERT before storing,
        /// unlike Copy: with a factor k, new MClinesymfile(1, 2, 3, 4) holds k, 2k, 3k and 4k. The
        /// parameter names hide the private fields, so _ef here means the argument.
        /// </summary>
        public MClinesymfile(double _ef, double _nf, double _et, double _nt)
        {
            Copy(_ef * MC_Constants.MCD_MILLIMETRE_CONVERT, _nf * MC_Constants.MCD_MILLIMETRE_CONVERT, _et * MC_Constants.MCD_MILLIMETRE_CONVERT, _nt * MC_Constants.MCD_MILLIMETRE_CONVERT);
        }

        /// <summary>
        /// Stores the values as given through the properties; the parameters hide the fields of the
        /// same names.
        /// </summary>
        public void Copy(double _ef, double _nf, double _et, double _nt)
        {
            ef = _ef;
            nf = _nf;
            et = _et;
            nt = _nt;
        }
        /// <summary>
        /// Writes ef, nf, et and nt to slots 0 to 3 as float, losing double precision. c needs at
        /// least four elements of a type that accepts float, or SetValue throws.
        /// </summary>
        public void GetPointsF(Array c)
        {
            c.SetValue((float)ef, 0);
            c.SetValue((float)nf, 1);
            c.SetValue((float)et, 2);
            c.SetValue((float)nt, 3);
        }

        /// <summary>
        /// Multiplies in double before narrowing to float, so ef 10 with scaleFactor 0.5 writes 5f;
        /// only the final result is rounded.
        /// </summary>
        public void GetPointsF(Array c, float scaleFactor)
        {
            c.SetValue((float)(ef * scaleFactor), 0);
            c.SetValue((float)(nf * scaleFactor), 1);
            c.SetValue((float)(et * scaleFactor), 2);
            c.SetValue((float)(nt * scaleFactor), 3);
        }
    }

    /// <summary>
    /// Same pattern as MClinesymfile with two more values, ec and nc.
    /// </summary>
    public class MCarcsymfile
    {
        private double _ef;
        private double _nf;
        private double _et;
        private double _nt;
        private double _ec;
        private double _nc;

        public double ef { get => _ef; set => _ef = value; }
        public double nf { get => _nf; set => _nf = value; }
        public double et { get => _et; set => _et = value; }
        public double nt { get => _nt; set => _nt = value; }
        public double ec { get => _ec; set => _ec = value; }
        public double nc { get => _nc; set => _nc = value; }

        public MCarcsymfile() { }

        /// <summary>
        /// Every one of the six arguments is scaled by MC_Constants.MCD_MILLIMETRE_CONVERT; Copy
        /// stores them unscaled.
        /// </summary>
        public MCarcsymfile(double _ef, double _nf, double _et, double _nt, double _ec, double _nc)
        {
            Copy(_ef * MC_Constants.MCD_MILLIMETRE_CONVERT, _nf * MC_Constants.MCD_MILLIMETRE_CONVERT, _et * MC_Constants.MCD_MILLIMETRE_CONVERT, _nt * MC_Constants.MCD_MILLIMETRE_CONVERT, _ec * MC_Constants.MCD_MILLIMETRE_CONVERT, _nc * MC_Constants.MCD_MILLIMETRE_CONVERT);
        }

        /// <summary>
        /// Stores the six values as given; the parameters hide the fields of the same names.
        /// </summary>
        public void Copy(double _ef, double _nf, double _et, double _nt, double _ec, double _nc)
        {
            ef = _ef;
            nf = _nf;
            et = _et;
            nt = _nt;
            ec = _ec;
            nc = _nc;

        }

        /// <summary>
        /// Needs at least six slots: ef, nf, et and nt go to 0 to 3, with ec at 4 and nc at 5.
        /// </summary>
        public void GetPointsFArray(Array c)
        {
            c.SetValue((float)ef, 0);
            c.SetValue((float)nf, 1);
            c.SetValue((float)et, 2);
            c.SetValue((float)nt, 3);
            c.SetValue((float)ec, 4);
            c.SetValue((float)nc, 5);
        }

        /// <summary>
        /// Same slot order as above, with each value multiplied by scaleFactor in double before the
        /// float cast.
        /// </summary>
        public void GetPointsFArray(Array c, float scaleFactor)
        {
            c.SetValue((float)(ef * scaleFactor), 0);
            c.SetValue((float)(nf * scaleFactor), 1);
            c.SetValue((float)(et * scaleFactor), 2);
            c.SetValue((float)(nt * scaleFactor), 3);
            c.SetValue((float)(ec * scaleFactor), 4);
            c.SetValue((float)(nc * scaleFactor), 5);
        }
    }
    #endregion
}
