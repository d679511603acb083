using System;
using System.IO;

namespace File_MCD
{
    /// <summary>
    /// The main program's part of MCpoint: entity ID, undo/redo creation and the release 1 reader.
    /// </summary>
    public partial class MCpoint
    {
        private long _ID;
        public virtual long ID
        {
            get => _ID;
            set => _ID = value;
        }

        public static MCpoint CreateMCpoint(bool isUndoRedo, uint ptno, long id)
        {
            MCpoint pt = isUndoRedo ? new McdUndoRedoPoint() : new MCpoint();
            pt.ptno = ptno;
            pt.ID = id;
            return pt;
        }

        public int Load(BinaryReader rdr, long id)
        {
            ID = id;
            return Load(rdr);
        }

        /// <summary>
        /// Release 1 holds the point number in 2 bytes.
        /// </summary>
        public int LoadR1(BinaryReader rdr, long id)
        {
            ID = id;
            ptno = rdr.ReadUInt16();
            return 2;
        }

        /// <summary>
        /// Copies the point number into slot 0 of a duplicate check array.
        /// </summary>
        public void CopyTo(uint[] data)
        {
            data[0] = ptno;
        }
    }
}
