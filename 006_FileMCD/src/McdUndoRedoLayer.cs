/*
 * Layer whose every property overrides the MClayer one to keep its value in its own UndoRedo<T>
 * holder instead of the base class storage, so reads and writes of layer settings all go through
 * these holders.
 */
using System;
using ControlBase.CaldeLin;


namespace File_MCD
{
    public class McdUndoRedoLayer : MClayer
    {
        /// <summary>
        /// Setting ID also sets ParentID to the same value while ParentID reads 0, so a layer with
        /// no parent becomes its own parent: ID 42 on a fresh layer gives ParentID 42, but if
        /// ParentID was set to 7 first it stays 7. Setting ParentID after ID overwrites it.
        /// </summary>
        public override long ID { get { return _ID.Value; } set { _ID.Value = value; if (ParentID == 0) ParentID = value; } }
        public override long ParentID { get { return _ParentID.Value; } set { _ParentID.Value = value; } }
        public override string parentname { get { return _parentname.Value; } set { _parentname.Value = value; } }
        public override string name { get { return _name.Value; } set { _name.Value = value; } }
        public override char breakline { get { return _breakline.Value; } set { _breakline.Value = value; } }
        public override char plot { get { return _plot.Value; } set { _plot.Value = value; } }
        public override int colour { get { return _colour.Value; } set { _colour.Value = value; } }
        public override int ltype { get { return _linetype.Value; } set { _linetype.Value = value; } }
        public override double lwidth { get { return _linewidth.Value; } set { _linewidth.Value = value; } }
        public override UInt16 attribute { get { return _attribute.Value; } set { _attribute.Value = value; } }
        public override UInt32 npts { get { return _npts.Value; } set { _npts.Value = value; } }
        public override UInt32 nlins { get { return _nlins.Value; } set { _nlins.Value = value; } }
        public override UInt32 narcs { get { return _narcs.Value; } set { _narcs.Value = value; } }
        public override UInt32 ntxts { get { return _ntxts.Value; } set { _ntxts.Value = value; } }
        public override bool system { get { return _system.Value; } set { _system.Value = value; } }
        public override bool annotate { get { return _annotate.Value; } set { _annotate.Value = value; } }



        /// <summary>
        /// readonly fixes each holder object for the layer's lifetime; values change only through
        /// its Value member, via the properties above.
        /// </summary>
        readonly UndoRedo<long> _ID = new UndoRedo<long>();
        readonly UndoRedo<long> _ParentID = new UndoRedo<long>();
        readonly UndoRedo<string> _parentname = new UndoRedo<string>();
        readonly UndoRedo<string> _name = new UndoRedo<string>();
        readonly UndoRedo<char> _breakline = new UndoRedo<char>();
        readonly UndoRedo<char> _plot = new UndoRedo<char>();
        readonly UndoRedo<int> _colour = new UndoRedo<int>();
        readonly UndoRedo<int> _linetype = new UndoRedo<int>();
        readonly UndoRedo<double> _linewidth = new UndoRedo<double>();
        readonly UndoRedo<UInt16> _attribute = new UndoRedo<UInt16>();
        readonly UndoRedo<UInt32> _npts = new UndoRedo<UInt32>();
        readonly UndoRedo<UInt32> _nlins = new UndoRedo<UInt32>();
        readonly UndoRedo<UInt32> _narcs = new UndoRedo<UInt32>();
        readonly UndoRedo<UInt32> _ntxts = new UndoRedo<UInt32>();
        readonly UndoRedo<bool> _system = new UndoRedo<bool>();
        readonly UndoRedo<bool> _annotate = new UndoRedo<bool>();

    } // class McdUndoRedoLayer
}
