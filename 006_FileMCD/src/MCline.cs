using System;
using System.IO;

namespace File_MCD
{
    /// <summary>
    /// The main program's part of MCline: entity ID, undo/redo creation, the release 1 reader and
    /// point renumbering.
    /// </summary>
    public partial class MCline
    {
        private long _ID;
        public virtual long ID
        {
            get => _ID;
            set => _ID = value;
        }

        public static MCline CreateMCline(bool isUndoRedo, uint from, uint topt, long id)
        {
            MCline line = isUndoRedo ? new McdUndoRedoLine() : new MCline();
            line.from = from;
            line.topt = topt;
            line.ID = id;
            return line;
        }

        public int Load(BinaryReader rdr, long id)
        {
            ID = id;
            return Load(rdr);
        }

        /// <summary>
        /// Release 1 holds each point number in 2 bytes.
        /// </summary>
        public int LoadR1(BinaryReader rdr, long id)
        {
            ID = id;
            from = rdr.ReadUInt16();
            topt = rdr.ReadUInt16();
            return 4;
        }

        /// <summary>
        /// Copies from and to into slots 0 and 1 of a duplicate check array.
        /// </summary>
        public void CopyTo(uint[] data)
        {
            data[0] = from;
            data[1] = topt;
        }

        public bool ContainsPoint(uint ptno)
        {
            return from == ptno || topt == ptno;
        }

        /// <summary>
        /// Replaces every end that uses oldPtno by newPtno.
        /// </summary>
        public void ChangePoint(uint oldPtno, uint newPtno)
        {
            if (from == oldPtno)
            {
                from = newPtno;
            }
            if (topt == oldPtno)
            {
                topt = newPtno;
            }
        }
    }
}
