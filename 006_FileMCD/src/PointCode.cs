using ControlBase.CaldeLin;
using JaltaRa;

namespace File_MCD
{
    /// <summary>
    /// PointCode handles strings. PointCode is an PointCodeString list.
    /// "strno" is the number in PDL sequence. For instance, the sequence CD/COU/DM
    /// would have strno values 1, 2, 3. "str" is the concatenated string array
    /// for the code sequence. For a normal PDL sequence, this is usually the code,
    /// but if photo pointing is used "str" may be "photo" and "photo name" as there
    /// is one sequence for the code on the zero point and one sequence for the
    /// attribute on the other. But for the sequence "COU/note left", there would
    /// be three sequences. All these variations are catered for in the PointCodeString
    /// list of structures.
    /// "cd" is the code from this point without the attributes. So, for a normal
    /// PDL instruction, it will be the same as "str". For "photo/photo name" "cd"
    /// will be "photo". For "COU/note/this is left" "cd" will be "COU".
    /// </summary>
    public class PointCode
    {
        public string cd
        {
            get { return (_cd.Value); }
            set { _cd.Value = value; }
        }
        public UndoRedoList<PointCodeString> str = new UndoRedoList<PointCodeString>();
        readonly UndoRedo<string> _cd = new UndoRedo<string>();
    }

    /// <summary>
    /// One entry of a point's code sequence. Each field is wrapped in UndoRedo, so every assignment
    /// is recorded for undo and redo.
    /// </summary>
    public class PointCodeString
    {
        readonly UndoRedo<int> _strno = new UndoRedo<int>();
        readonly UndoRedo<uint> _fptno = new UndoRedo<uint>();
        readonly UndoRedo<uint> _tpptno = new UndoRedo<uint>();
        readonly UndoRedo<uint> _ptno = new UndoRedo<uint>();
        public int strno
        {
            get { return (_strno.Value); }
            set { _strno.Value = value; }
        }
        public uint fptno
        {
            get { return (_fptno.Value); }
            set { _fptno.Value = value; }
        }
        public uint tpptno
        {
            get { return (_tpptno.Value); }
            set { _tpptno.Value = value; }
        }
        public uint ptno
        {
            get { return (_ptno.Value); }
            set { _ptno.Value = value; }
        }
        public DrawPathBase PathData;

    }
}
