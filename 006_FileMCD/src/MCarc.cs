using System;
using System.IO;

namespace File_MCD
{
    /// <summary>
    /// The main program's part of MCarc: entity ID, undo/redo creation, the release 1 reader and
    /// point renumbering.
    /// </summary>
    public partial class MCarc
    {
        private long _ID;
        public virtual long ID
        {
            get => _ID;
            set => _ID = value;
        }

        /// <summary>
        /// The points come in the order the layers pass them: from, centre, to.
        /// </summary>
        public static MCarc CreateMCarc(bool isUndoRedo, uint from, uint centre, uint topt, long id)
        {
            MCarc arc = isUndoRedo ? new McdUndoRedoArc() : new MCarc();
            arc.from = from;
            arc.centre = centre;
            arc.topt = topt;
            arc.ID = id;
            return arc;
        }

        public int Load(BinaryReader rdr, long id)
        {
            ID = id;
            return Load(rdr);
        }

        /// <summary>
        /// Release 1 holds each point number in 2 bytes, in the order of Load.
        /// </summary>
        public int LoadR1(BinaryReader rdr, long id)
        {
            ID = id;
            from = rdr.ReadUInt16();
            topt = rdr.ReadUInt16();
            centre = rdr.ReadUInt16();
            return 6;
        }

        /// <summary>
        /// Copies from, to and centre into slots 0, 1 and 2 of a duplicate check array.
        /// </summary>
        public void CopyTo(uint[] data)
        {
            data[0] = from;
            data[1] = topt;
            data[2] = centre;
        }

        public bool ContainsPoint(uint ptno)
        {
            return from == ptno || topt == ptno || centre == ptno;
        }

        /// <summary>
        /// Replaces every point that uses oldPtno by newPtno.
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
            if (centre == oldPtno)
            {
                centre = newPtno;
            }
        }
    }
}
