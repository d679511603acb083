using System;

namespace File_MCD
{
    /// <summary>
    /// The main program's part of MClinesym: undo/redo creation and the float copies used for
    /// drawing symbols.
    /// </summary>
    public partial class MClinesym
    {
        public static MClinesym CreateMClinesym(bool isUndoRedo)
        {
            return CreateMClinesym(isUndoRedo, 0, 0, 0, 0);
        }

        public static MClinesym CreateMClinesym(bool isUndoRedo, double ef, double nf, double et, double nt)
        {
            MClinesym line = isUndoRedo ? new McdUndoRedoLineSym() : new MClinesym();
            line.ef = ef;
            line.nf = nf;
            line.et = et;
            line.nt = nt;
            return line;
        }

        /// <summary>
        /// Writes ef, nf, et, nt into slots 0 to 3 as floats.
        /// </summary>
        public void GetPointsF(Array c)
        {
            c.SetValue((float)ef, 0);
            c.SetValue((float)nf, 1);
            c.SetValue((float)et, 2);
            c.SetValue((float)nt, 3);
        }

        public void GetPointsF(Array c, float scaleFactor)
        {
            c.SetValue((float)(ef * scaleFactor), 0);
            c.SetValue((float)(nf * scaleFactor), 1);
            c.SetValue((float)(et * scaleFactor), 2);
            c.SetValue((float)(nt * scaleFactor), 3);
        }
    }
}
