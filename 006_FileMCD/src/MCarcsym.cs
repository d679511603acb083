/*
 * Holds one arc part of a symbol as three east/north pairs (ef/nf, et/nt, ec/nc) and moves them
 * between the binary file, callers and float drawing arrays. The CreateMCarcsym factories pick
 * McdUndoRedoArcSym or the plain class and set every value through the virtual properties, so an
 * override in the subclass receives them. Load and Save use the same order of six 8-byte doubles,
 * multiplying by MC_Constants.MCD_MILLIMETRE_CONVERT on the way in and dividing on the way out.
 */
using System;
using System.IO;
namespace File_MCD
{
    public class MCarcsym
    {
        /// <summary>
        /// Only the base property bodies touch these fields; the rest of the class goes through the
        /// properties so any override takes effect.
        /// </summary>
        private double _ef = 0, _nf = 0;
        private double _et = 0, _nt = 0;
        private double _ec = 0, _nc = 0;
        /// <summary>
        /// Creates a new instance of MCarcsym, returning the object of the appropriate type for Undo/Redo as requested
        /// </summary>
        /// <param name="isUndoRedo"></param>
        /// <returns></returns>
        public static MCarcsym CreateMCarcsym(bool isUndoRedo)
        {
            MCarcsym arc = isUndoRedo ? new McdUndoRedoArcSym() : new MCarcsym();
            // The zeroes go through the setters even though the base fields already start at 0, so
            // storage behind an overriding property is set as well.
            arc.ef = 0;
            arc.nf = 0;
            arc.et = 0;
            arc.nt = 0;
            arc.ec = 0;
            arc.nc = 0;
            return arc;
        }
        /// <summary>
        /// Creates a new instance of MCarcsym, returning the object of the appropriate type for Undo/Redo as requested
        /// </summary>
        /// <param name="isUndoRedo"></param>
        /// <param name="_ef"></param>
        /// <param name="_nf"></param>
        /// <param name="_et"></param>
        /// <param name="_nt"></param>
        /// <param name="_ec"></param>
        /// <param name="_nc"></param>
        /// <returns></returns>
        public static MCarcsym CreateMCarcsym(bool isUndoRedo, double _ef, double _nf, double _et, double _nt, double _ec, double _nc)
        {
            MCarcsym arc = isUndoRedo ? new McdUndoRedoArcSym() : new MCarcsym();
            arc.ef = _ef;
            arc.nf = _nf;
            arc.et = _et;
            arc.nt = _nt;
            arc.ec = _ec;
            arc.nc = _nc;
            return arc;
        }
        public virtual double ef { get { return _ef; } set { _ef = value; } }
        public virtual double nf { get { return _nf; } set { _nf = value; } }
        public virtual double et { get { return _et; } set { _et = value; } }
        public virtual double nt { get { return _nt; } set { _nt = value; } }
        public virtual double ec { get { return _ec; } set { _ec = value; } }
        public virtual double nc { get { return _nc; } set { _nc = value; } }
        public int Load(BinaryReader rdr)
        {
            // Values are read in file order and scaled by the conversion constant; rdr must sit at
            // the start of the arc record, and 48 bytes (six doubles) are consumed.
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
            // Dividing undoes the multiply in Load, so a Load followed by a Save writes back the
            // same doubles, up to floating-point rounding.
            wtr.Write(ef / MC_Constants.MCD_MILLIMETRE_CONVERT);
            wtr.Write(nf / MC_Constants.MCD_MILLIMETRE_CONVERT);
            wtr.Write(et / MC_Constants.MCD_MILLIMETRE_CONVERT);
            wtr.Write(nt / MC_Constants.MCD_MILLIMETRE_CONVERT);
            wtr.Write(ec / MC_Constants.MCD_MILLIMETRE_CONVERT);
            wtr.Write(nc / MC_Constants.MCD_MILLIMETRE_CONVERT);
            return 48;
        }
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
        /// Fills indices 0 to 5 of c in the order ef, nf, et, nt, ec, nc, narrowing each value to
        /// float; c needs at least six elements or SetValue throws.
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
        public void GetPointsFArray(Array c, float scaleFactor)
        {
            // The scale is applied in double before narrowing, e.g. ef 1234.5 with scaleFactor 2
            // stores 2469f.
            c.SetValue((float)(ef * scaleFactor), 0);
            c.SetValue((float)(nf * scaleFactor), 1);
            c.SetValue((float)(et * scaleFactor), 2);
            c.SetValue((float)(nt * scaleFactor), 3);
            c.SetValue((float)(ec * scaleFactor), 4);
            c.SetValue((float)(nc * scaleFactor), 5);
        }
    } // class MCarcsym
}
