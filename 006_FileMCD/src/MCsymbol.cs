/*
 * Holds a named symbol made of line and arc parts, with a scale flag, a break radius and optional
 * control data, and reads or writes its 48-byte header record. CreateMCsymbol builds usable lists:
 * it picks McdUndoRedoSymbol or the plain class and makes lines and arcs as UndoRedoList with the
 * same undo/redo flag, which Reset, Copy and IsValid rely on. Copy and Update rebuild the parts
 * from an MCsymbolfile, and Update keeps the symbol's own ID and name while doing so.
 */
using System;
using System.Linq;
using System.IO;
using CommonSettings;
using ControlBase.CaldeLin;

namespace File_MCD
{
    public class MCsymbol
    {
        private long _ID;
        private string _name;
        private bool _scale;
        private float _breakradius;
        private uint _nlins;
        private uint _narcs;

        private SymbolBase _ControlData;

        public bool Deleted;

        public static MCsymbol CreateMCsymbol(bool isUndoRedo)
        {
            MCsymbol symb = isUndoRedo ? new McdUndoRedoSymbol() : new MCsymbol();
            symb.IsUndoRedo = isUndoRedo;
            symb.lines = new UndoRedoList<MClinesym>(isUndoRedo);
            symb.arcs = new UndoRedoList<MCarcsym>(isUndoRedo);
            return symb;
        }
        public virtual long ID { get { return _ID; } set { _ID = value; } }
        public virtual string name { get { return _name; } set { _name = value; } }
        public virtual bool scale { get { return _scale; } set { _scale = value; } }
        public virtual float break_rad { get { return _breakradius; } set { _breakradius = value; } }
        public virtual uint nlins { get { return _nlins; } set { _nlins = value; } }
        public virtual uint narcs { get { return _narcs; } set { _narcs = value; } }
        public UndoRedoList<MClinesym> lines { get; set; }
        public UndoRedoList<MCarcsym> arcs { get; set; }
        public SymbolBase ControlData { get { return _ControlData; } set { _ControlData = value; } }
        public int CurrentIndex = -1;
        public int PreviousIndex = -1;
        public bool IsUndoRedo = true;

        public int Load(BinaryReader rdr)
        {
            name = MCDtools.CharToString(rdr, 21);
            // Names are held in upper case; a null or empty name is left as read.
            if (!string.IsNullOrEmpty(name)) if (name != name.ToUpper()) name = name.ToUpper();
            scale = rdr.ReadBoolean();
            // Two bytes are skipped here; Save writes them back as zero.
            rdr.ReadUInt16();
            // The radius is stored as an 8-byte double but held as float, so any precision beyond
            // float is lost on load.
            break_rad = (float)rdr.ReadDouble();
            nlins = rdr.ReadUInt32();
            narcs = rdr.ReadUInt32();
            rdr.ReadUInt32(); rdr.ReadUInt32(); // dummy data
            // Only header fields are filled; lines and arcs are left as they were. If the name
            // field takes 21 bytes, 48 is the sum 21+1+2+8+4+4+8.
            return 48;
        }
        public int Save(BinaryWriter wtr)
        {
            MCDtools.StoreString(wtr, 21, name);
            wtr.Write(scale);
            wtr.Write((UInt16)0);
            wtr.Write((double)break_rad);
            // Counts written come from the lists, not from nlins and narcs, so the stored counts
            // always match the parts written after. Utility's MCD_Data keeps the parts in its flat
            // symbol list instead (no lists here) and counts them in nlins and narcs.
            wtr.Write(lines != null ? (uint)lines.Count : nlins);
            wtr.Write(arcs != null ? (uint)arcs.Count : narcs);
            wtr.Write((UInt32)0); wtr.Write((UInt32)0); // dummy data
            return 48;
        }
        public bool IsValid()
        {
            if (lines.Count == 0 && arcs.Count == 0) return false;
            if (Deleted || string.IsNullOrEmpty(name)) return false;
            return true;
        }
        public override string ToString()
        {
            return name;
        }
        public float drawing_break_rad()
        {
            return break_rad;
        }
        public bool HasControlData()
        {
            return _ControlData != null;
        }

        public void Copy(MCsymbolfile data)
        {
            // Reset clears both lists and marks the symbol deleted; Deleted is set again from data
            // further down.
            Reset();
            foreach (MClinesymfile line in data.lines)
            {
                // Each part is made with this symbol's IsUndoRedo so it matches the lists it is
                // added to.
                lines.Add(MClinesym.CreateMClinesym(IsUndoRedo, line.ef, line.nf, line.et, line.nt));
            }
            foreach (MCarcsymfile arc in data.arcs)
            {
                arcs.Add(MCarcsym.CreateMCarcsym(IsUndoRedo, arc.ef, arc.nf, arc.et, arc.nt, arc.ec, arc.nc));
            }
            // Counts come from what was actually added, not from the counts held by data.
            nlins = (uint)lines.Count;
            narcs = (uint)arcs.Count;


            scale = data.scale;
            break_rad = data.break_rad;
            ID = data.ID;
            name = data.name;
            Deleted = data.Deleted;
            ControlData = data.ControlData;

        }
        public void Update(string path)
        {
            Deleted = false;
            // With no path the symbol is only undeleted; its parts stay as they are.
            if (string.IsNullOrEmpty(path)) return;
            try 
            {
                MCsymbolfile file2read = new MCsymbolfile(path);
                // ID and name are kept across Copy so the symbol keeps its identity and takes only
                // geometry and settings from the file.
                long savedID = ID;
                string savedname = name;

                Copy(file2read);

                name = savedname;
                ID = savedID;
                Deleted = false;
            }
            catch { Deleted = true; }
        }
        public void Reset()
        {
            // Deleted ends true, so a reset symbol fails IsValid until Copy or Update sets it
            // again.
            ID = -1;
            name = "";
            scale = false;
            break_rad = 0;
            nlins = 0;
            narcs = 0;
            lines.Clear();
            arcs.Clear();
            Deleted = true;
        }

    } // class MCsymbol
}
