/*
 * Models one drawing layer: its display and plotting attributes, its undo/redo-aware lists of
 * points, lines, arcs and texts, and the fixed-size binary record it is read from and written to.
 * Layers are built through the CreateMClayer factories, which pick McdUndoRedoLayer or MClayer
 * from the undo/redo flag. They then run Initial to set type-dependent defaults and, if asked, the
 * lists. SetNameAndDefaults applies the name and may mark the layer as system or console, and
 * AuditLayer runs once the lists are filled. Most item methods assume CreateLists has run and
 * throw NullReferenceException on null lists; among them only Clear creates missing lists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using Base.Drawing;
using CommonSettings;
using ControlBase.CaldeLin;

namespace File_MCD
{
    /// <summary>
    /// A layer containing a number of MCpoint, MCline, MCarc or MCtext items
    /// </summary>
    public class MClayer
    {
        /// <summary>
        /// Chooses whether lists and items are created in undo/redo form. The factories and Initial
        /// overwrite it, and every item-creating method passes it on.
        /// </summary>
        public bool IsUndoRedo = true;
        /// <summary>
        /// Equivalent to the next overload with createLists true: a Display layer with ID 0 and all
        /// four lists created.
        /// </summary>
        public static MClayer CreateMClayer(bool isUndoRedo)
        {
            MClayer newLayer = (isUndoRedo) ? new McdUndoRedoLayer() : new MClayer();
            newLayer.Initial(isUndoRedo, LayerTypes.Display, 0, true);
            return newLayer;
        }
        public static MClayer CreateMClayer(bool isUndoRedo, bool createLists)
        {
            MClayer newLayer = (isUndoRedo) ? new McdUndoRedoLayer() : new MClayer();
            newLayer.Initial(isUndoRedo, LayerTypes.Display, 0, createLists);
            return newLayer;
        }
        public static MClayer CreateMClayer(bool isUndoRedo, LayerTypes layerType, long id, bool createLists)
        {
            MClayer newLayer = (isUndoRedo) ? new McdUndoRedoLayer() : new MClayer();
            newLayer.Initial(isUndoRedo, layerType, id, createLists);
            return newLayer;
        }
        /// <summary>
        /// Copies only the attributes taken by CopyAttributes. The name, IDs and items of data are
        /// not carried over, so the result is an empty layer with fresh lists.
        /// </summary>
        public static MClayer CreateMClayer(MClayer data)
        {
            MClayer newLayer = (data.IsUndoRedo) ? new McdUndoRedoLayer() : new MClayer();
            newLayer.IsUndoRedo = data.IsUndoRedo;
            newLayer.CreateLists();
            newLayer.CopyAttributes(data);
            return newLayer;
        }

        private long _ID;
        /// <summary>
        /// The setter seeds ParentID only while ParentID is still 0. For example, ID = 5 on a fresh
        /// layer also sets ParentID to 5, and a later ID = 9 leaves ParentID at 5; assigning 0
        /// leaves ParentID at 0.
        /// </summary>
        public virtual long ID
        {
            get { return _ID; }
            set
            {
                _ID = value;
                if (this.ParentID == 0) this.ParentID = value;
            }
        }
        private long _ParentID;
        public virtual long ParentID
        {
            get { return _ParentID; }
            set { _ParentID = value; }
        }

        private string _parentname;
        public virtual string parentname
        {
            get { return _parentname; }
            set { _parentname = value; }
        }

        private string _name;
        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        private char _breakline;
        public virtual char breakline
        {
            get { return _breakline; }
            set { _breakline = value; }
        }

        private char _plot;
        public virtual char plot
        {
            get { return _plot; }
            set { _plot = value; }
        }

        private int _colour;
        public virtual int colour
        {
            get { return _colour; }
            set { _colour = value; }
        }

        private int _linetype;
        public virtual int ltype
        {
            get { return _linetype; }
            set { _linetype = value; }
        }

        private double _linewidth;
        public virtual double lwidth
        {
            get { return _linewidth; }
            set { _linewidth = value; }
        }

        private ushort _attribute;
        public virtual ushort attribute
        {
            get { return _attribute; }
            set { _attribute = value; }
        }

        private uint _npts;
        public virtual uint npts
        {
            get { return _npts; }
            set { _npts = value; }
        }

        private uint _nlins;
        public virtual uint nlins
        {
            get { return _nlins; }
            set { _nlins = value; }
        }

        private uint _narcs;
        public virtual uint narcs
        {
            get { return _narcs; }
            set { _narcs = value; }
        }

        private uint _ntxts;
        public virtual uint ntxts
        {
            get { return _ntxts; }
            set { _ntxts = value; }
        }

        private bool _system;
        public virtual bool system
        {
            get { return _system; }
            set { _system = value; }
        }

        private bool _annotate;
        public virtual bool annotate
        {
            get { return _annotate; }
            set { _annotate = value; }
        }

        public ControlBase.CaldeLin.UndoRedoList<MCpoint> points;
        public ControlBase.CaldeLin.UndoRedoList<MCline> lines;
        public ControlBase.CaldeLin.UndoRedoList<MCarc> arcs;
        public ControlBase.CaldeLin.UndoRedoList<MCtext> texts;
        public bool DeleteWaiting;
        public bool ConvertToTable;               // flag set to remember to convert the lines in this layer into a table
        public ushort NextChain;                  // next tex id
        /// <summary>
        /// Set by Initial, and changed to System or Console by SetNameAndDefaults.
        /// </summary>
        private LayerTypes layerType;
        /// <summary>
        /// Set by SetNameAndDefaults for console layers; ToString shows it as REJECT.
        /// </summary>
        public bool RejectThisLayer;


        private char _on;                         // status of layer ('y' or 'n')
        public char on
        {
            get { return _on; }
            set { _on = value; }
        }

        /// <summary>
        /// Accepts either case of 'y'. Any other value, including the default '\0' of a layer that
        /// was never initialised, counts as off.
        /// </summary>
        public bool IsOn
        {
            get 
            {
                return ((on == 'y' || on == 'Y'));
            }
        }

        // this item with have been deleted in an undoable operation
        public bool Deleted
        {
            get { return DeleteWaiting; }
        }

        public bool IsAnnotation
        {
            get { return annotate; }
        }
        public bool IsInternalLayer
        {
            get { return MC_Constants.IsInternalLayer(name); }
        }
        public bool IsConsoleLayer
        {
            get { return MC_Constants.IsConsoleLayer(this.name); }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public MClayer()
        {
        }
        /// <summary>
        /// Gives a debugging line such as "(12) Roads y" followed by spaces, with " Internal " and
        /// " REJECT " inserted when those flags apply.
        /// </summary>
        public override string ToString()
        {
            return "(" + ID + ") " + name + " " + on.ToString() +
                (IsInternalLayer ? " Internal " : " ") +
                (RejectThisLayer ? " REJECT " : " ");
        }
        public void Dump(string from)
        {
        }



        /// <summary>
        /// Create the layer UndoRedo lists for points, lines, arcs, and texts
        /// </summary>
        public void CreateLists()
        {
            // Each list takes the layer's IsUndoRedo flag, so that flag must be set first; Initial
            // does this before calling here. Calling again replaces the existing lists and drops
            // their items.
            points = new ControlBase.CaldeLin.UndoRedoList<MCpoint>(IsUndoRedo);
            lines = new ControlBase.CaldeLin.UndoRedoList<MCline>(IsUndoRedo);
            arcs = new ControlBase.CaldeLin.UndoRedoList<MCarc>(IsUndoRedo);
            texts = new ControlBase.CaldeLin.UndoRedoList<MCtext>(IsUndoRedo);
        }
        /// <summary>
        /// Initialise the fields which depend on the layer type
        /// </summary>
        /// <param name="layerTypeIn"></param>
        /// <param name="id"></param>
        public void Initial(bool isUndoRedo, LayerTypes layerTypeIn, long id, bool createLists)
        {
            // Set first because CreateLists, at the end of this method, reads it.
            IsUndoRedo = isUndoRedo;

            // all layers are created in RELAEASE 3 colours, soi this will rarely be overwritted
            this.colour = MC_Convert.GetDefaultRel3Colour();
            this.lwidth = MC_Constants.DEFAULT_LINE_WIDTH;

            // System layers get SetToSystemLayer, which leaves them off and not plotted.
            // Annotation layers and every other type start on and plotted, without breaklines.
            if (layerTypeIn == LayerTypes.System)
            {
                SetToSystemLayer();
            }
            else if (layerTypeIn == LayerTypes.Annotation)
            {
                system = false;
                plot = 'Y';
                breakline = 'N';
                annotate = false;
                // layer initial status is ON
                on = 'y';
                
                // Annotation layers OR the no-plot point flags and the annotation flag into
                // whatever attribute already holds, while the last branch resets attribute to 0;
                // on a freshly built layer both start from 0. Annotation layers get annotate
                // false, and other non-system types get annotate true.
                this.attribute |= MC_Constants.ATTRIBUTE_LAYER_NOPLOTPOINTCROSS;
                this.attribute |= MC_Constants.ATTRIBUTE_LAYER_NOPLOTPOINTCODE;
                this.attribute |= MC_Constants.ATTRIBUTE_LAYER_NOPLOTPOINTHEIGHT;
                this.attribute |= MC_Constants.ATTRIBUTE_LAYER_NOPLOTPOINTNUMBER;
                this.attribute |= MC_Constants.ATTRIBUTE_LAYER_ANNOTATION;
            }
            else
            {
                system = false;
                plot = 'Y';
                breakline = 'N';
                annotate = true;
                // layer initial status is ON
                on = 'y';
                
                this.attribute = 0;
            }
            this.layerType = layerTypeIn;
            // Goes through the ID setter, so on a new layer ParentID also becomes id.
            this.ID = id;

            if (createLists)
            {
                CreateLists();
            }
        }

        /// <summary>
        /// Sets both name and parentname to nameIn. This method only ever raises system and never
        /// clears it, so a layer already marked system stays so whatever its name. A non-system
        /// layer with a console name becomes a non-plotted Console layer and is flagged to be
        /// skipped on load.
        /// </summary>
        public void SetNameAndDefaults(string nameIn)
        {
            this.name = nameIn;
            this.parentname = nameIn;
            if (system == false)
            {
                system = MC_Constants.TestSystemLayerName(nameIn);
            }
            if (system)
            {
                this.layerType = LayerTypes.System;
            }
            else if (this.IsConsoleLayer)
            {
                this.plot = 'N';
                this.annotate = false;
                this.breakline = 'N';
                this.layerType = LayerTypes.Console;
                // do not load the console layers
                this.RejectThisLayer = true;
            }
        }

        /// <summary>
        /// Setup the fields for a system layer
        /// </summary>
        public void SetToSystemLayer()
        {
            system = true;
            plot = 'N';
            breakline = 'N';
            annotate = false;
            on = 'n';		    // layer initial status is OFF
            lwidth = MC_Constants.DEFAULT_LINE_WIDTH;
            // Clears all attribute flags, including any that an earlier Initial set.
            attribute = 0;
        }

        /// <summary>
        /// Copy all attributes to another copy
        /// </summary>
        /// <param name="data"></param>
        public void CopyAttributes(MClayer data)
        {
            // Copies display and plot settings only; the name, IDs, layer type, counts and items
            // are left unchanged.
            colour = data.colour;
            plot = data.plot;
            breakline = data.breakline;
            annotate = data.annotate;
            on = data.on;
            system = data.system;

            lwidth = data.lwidth;
            ltype = data.ltype;
            attribute = data.attribute;
        }

        /// <summary>
        /// Use the attributes in the supplied hash tatble to update the layer
        /// </summary>
        /// <param name="attrs"></param>
        public void ResetAttributes(Dictionary<string, string> attrs)
        {
            // An absent key leaves its field unchanged, except attribute, which is rebuilt from
            // scratch below. For the Y/N and boolean fields, any value other than "1" gives 'N' or
            // false.
            if (attrs.ContainsKey("name"))
                name = attrs["name"];
            if (attrs.ContainsKey("colour"))
            {
                // TryParse overwrites t even when it fails, but colour is assigned only on
                // success, so a value such as "red" leaves the colour as it was.
                int t = colour;
                if (int.TryParse(attrs["colour"], out t))
                    colour = t;
            }
            if (attrs.ContainsKey("breakline"))
                breakline = attrs["breakline"] == "1" ? 'Y' : 'N';
            if (attrs.ContainsKey("plot"))
                plot = attrs["plot"] == "1" ? 'Y' : 'N';
            if (attrs.ContainsKey("annotation"))
                annotate = (attrs["annotation"] == "1" ? true : false);

            // Because attribute is reset, a flag survives only if its key is present with value
            // "1". For example, {"noplotpointcode":"1","noplotpointcross":"0"} leaves only
            // ATTRIBUTE_LAYER_NOPLOTPOINTCODE set.
            this.attribute = 0;
            if (attrs.ContainsKey("noplotpointcross"))
            {
                if (attrs["noplotpointcross"] == "1")
                {
                    attribute |= MC_Constants.ATTRIBUTE_LAYER_NOPLOTPOINTCROSS;
                }
            }
            if (attrs.ContainsKey("noplotpointcode"))
            {
                if (attrs["noplotpointcode"] == "1")
                {
                    attribute |= MC_Constants.ATTRIBUTE_LAYER_NOPLOTPOINTCODE;
                }
            }
            if (attrs.ContainsKey("noplotpointheight"))
            {
                if (attrs["noplotpointheight"] == "1")
                {
                    attribute |= MC_Constants.ATTRIBUTE_LAYER_NOPLOTPOINTHEIGHT;
                }
            }
            if (attrs.ContainsKey("noplotpointnumber"))
            {
                if (attrs["noplotpointnumber"] == "1")
                {
                    attribute |= MC_Constants.ATTRIBUTE_LAYER_NOPLOTPOINTNUMBER;
                }
            }
            if (attrs.ContainsKey("layerannotation"))
            {
                if (attrs["layerannotation"] == "1")
                {
                    attribute |= MC_Constants.ATTRIBUTE_LAYER_ANNOTATION;
                }
            }

            // Runs the range checks last so the values set above are brought back into range.
            CheckAllAttributes();
        }

        // make sure all attributes are valid and set them to default values if not
        public void CheckAllAttributes()
        {
            // Out-of-range values are replaced, not rejected: lwidth 0 or 150 becomes the default
            // width, and ltype -1 or 1000 becomes 0. plot and breakline accept only upper-case
            // 'Y'/'N' and fall back to 'N', so a lower-case 'y' plot turns plotting off. on
            // accepts only lower case and falls back to 'y', so 'Y' stays on but is stored as 'y'.
            if ((lwidth < 0.001) || (lwidth > 100.0))
                lwidth = MC_Constants.DEFAULT_LINE_WIDTH;
            if (ltype < 0 || ltype > 999)
                ltype = 0;
            if ((plot != 'N') && (plot != 'Y'))
                plot = 'N';
            if ((breakline != 'N') && (breakline != 'Y'))
                breakline = 'N';
            if ((on != 'n') && (on != 'y'))
                on = 'y';
        }

        /// <summary>
        /// Clear the contents of this layer
        /// </summary>
        public void Clear()
        {
            // CreateLists builds all four lists together, so a non-null points list is taken to
            // mean all four exist.
            if (this.points != null)
            {
                this.points.Clear();
                this.lines.Clear();
                this.arcs.Clear();
                this.texts.Clear();
            }
            else
            {
                CreateLists();
            }
        }

        /// <summary>
        /// Call this method after list has been fully populated and before it is added to the main layer list
        /// </summary>
        public bool AuditLayer(ref bool failedAttr)
        {
            // failedAttr is only ever set, never cleared, so a caller can pass one flag through
            // several layers and learn whether any of them failed. The method returns true on
            // every path.
            if (MC_Constants.LayerAttributeValid(attribute) == false)
            {
                failedAttr = true;
            }
            // An internal layer with neither lines nor arcs is marked so that its contents are
            // turned into a text table.
            if ((lines.Count == 0) && (arcs.Count == 0))
            {
                if (MC_Constants.IsInternalLayer(name))
                {
                    // set flag to convert lines into text table
                    ConvertToTable = true;
                }
            }
            // Repeats the system-name test of SetNameAndDefaults against the current name; as
            // there, system is only ever raised.
            if (system == false)
			{
				system = MC_Constants.TestSystemLayerName(name);
			}
			return true;
        }

        /// <summary>
        /// Find all the unique IDs in this layer and add them to the supplised dictionary/hashtable if they are not already present
        /// </summary>
        /// <param name="ids"></param>
        public void GetAllIDs(System.Collections.SortedList ids)
        {
            // IDs from all four lists are gathered and sorted, then added with value true when not
            // already keys. An ID shared by two items, or already present from another layer, is
            // added once. The foreach below unboxes each ID as long.
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            for (int i = 0; i < points.Count; i++)
            {
                list.Add(points[i].ID);
            }
            for (int i = 0; i < lines.Count; i++)
            {
                list.Add(lines[i].ID);
            }
            for (int i = 0; i < arcs.Count; i++)
            {
                list.Add(arcs[i].ID);
            }
            for (int i = 0; i < texts.Count; i++)
            {
                list.Add(texts[i].ID);
            }

            list.Sort();
            foreach (long id in list)
            {
                if (ids.ContainsKey(id)==false)
                {
                    ids.Add(id, true);
                }
            }
        }

        /// <summary>
        /// Return true if this layer is empty (or only contains points if excludePoints=true)
        /// </summary>
        /// <param name="excludePoints"></param>
        /// <returns></returns>
        public bool IsEmpty(bool excludePoints)
        {
            // With excludePoints true, a layer that holds only points counts as empty.
            if (excludePoints == false && points.Count > 0)
            {
                return false;
            }
            if (lines.Count > 0)
            {
                return false;
            }
            if (arcs.Count > 0)
            {
                return false;
            }
            if (texts.Count > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Find the highest chain number in the texts stored in this layer
        /// </summary>
        /// <returns></returns>
        public ushort GetLastTextChain()
        {
            // Returns 0 when there are no texts, the same result as when every chain is 0.
            ushort chain = 0;
            for (int i = 0; i < texts.Count; i++)
            {
                if (texts[i].chain > chain)
                    chain = texts[i].chain;
            }
            return chain;
        }


        /// <summary>
        /// Reads an older, shorter layer record and returns its size. If the name takes 6 bytes,
        /// the record is 6 + 2 flag bytes + five Int16 fields + five skipped UInt16 values = 28.
        /// Fields this format lacks get fixed values: width 0.25, plot on, no attributes and no
        /// texts.
        /// </summary>
        public int LoadR1(BinaryReader rdr)
        {
            System.Text.Encoding enc = System.Text.Encoding.ASCII;
            // ch holds fallback values only until GetChars replaces it; if decoding throws, the
            // layer is left on with no breakline.
            char[] ch = new char[2] {'y', 'N'};
            byte[] b = new byte[2];

            name = MCDtools.CharToString(rdr, 6);
            b[0] = rdr.ReadByte();
            b[1] = rdr.ReadByte();
            system = false;
            try
			{
				ch = enc.GetChars(b);
				on = ch[0];
				breakline = ch[1];
			}
			catch
			{
				on = 'y';
				breakline = 'N';
			}
			colour = rdr.ReadInt16();
			// The value read into ltype is overwritten with 0 at the end, so this read only moves
			// the stream on.
			ltype = rdr.ReadInt16();   
            // Counts are read as signed 16-bit values and cast to uint, so in an unchecked context
            // -1 becomes 4294967295.
            npts = (uint)rdr.ReadInt16();
            nlins = (uint)rdr.ReadInt16();
            narcs = (uint)rdr.ReadInt16();
            rdr.ReadUInt16();
            rdr.ReadUInt16();
            rdr.ReadUInt16();
            rdr.ReadUInt16();
            rdr.ReadUInt16();
            lwidth = 0.25;
            plot = 'Y';
            attribute = 0;
            ntxts = 0;
            ltype = 0;
            return 28;
        }

        /// <summary>
        /// Reads the 84-byte record in the same field order Save writes it. The fields are: name
        /// (21 bytes), on, breakline, system byte, colour, ltype, lwidth, plot, annotate byte,
        /// attribute, four counts and six ignored uint32 values. That gives 21+3+4+4+8+1+1+2+16+24
        /// = 84, which is returned.
        /// </summary>
        public int Load(BinaryReader rdr)
        {
            System.Text.Encoding enc = System.Text.Encoding.ASCII;
            char[] ch = new char[3] {'y', 'N', 'Y'};
            byte[] b = new byte[3];

            name = MCDtools.CharToString(rdr, 21);
			b[0] = rdr.ReadByte();
			b[1] = rdr.ReadByte();
			byte bsystem = rdr.ReadByte();
			// The system byte is compared by its decimal text: only 111 (0x6f, the byte Save
			// writes for system layers) marks the layer as system. Any other value leaves system
			// as it was.
			if (bsystem.ToString() == "111")
			{
				system = true;
			}
			colour = rdr.ReadInt32();
			ltype = rdr.ReadInt32();
			lwidth = rdr.ReadDouble();
			b[2] = rdr.ReadByte();
			try
			{
				// on, breakline and plot are decoded together from the three saved bytes. If
				// decoding throws, they fall back to on, no breakline and plotted.
				ch = enc.GetChars(b);
				on = ch[0];
				breakline = ch[1];
				plot = ch[2];
			}
			catch
			{
				on = 'y';
				breakline = 'N';
				plot = 'Y';
			}
            byte bannot = rdr.ReadByte();
            // Only byte value 1 sets annotate. Save writes 0x01 for true and the character '0'
            // otherwise.
            annotate = (bannot.ToString() == "1");
            attribute = rdr.ReadUInt16();
            npts = rdr.ReadUInt32();
            nlins = rdr.ReadUInt32();
            narcs = rdr.ReadUInt32();
            ntxts = rdr.ReadUInt32();
            rdr.ReadUInt32();
            rdr.ReadUInt32();			
            rdr.ReadUInt32();
            rdr.ReadUInt32();			
            rdr.ReadUInt32();			
            rdr.ReadUInt32();
            return 84;
        }

        /// <summary>
        /// Writes the 84-byte record that Load reads. The name is written with a length of 20 plus
        /// a zero byte, which Load reads back as 21. The text count comes from textCount rather
        /// than texts.Count, and the six trailing uint32 values are always zero.
        /// </summary>
        public int Save(BinaryWriter wtr, int textCount)
        {
            MCDtools.StoreString(wtr, 20, name);   // name[20]
            wtr.Write((byte)0x00);
            // A system layer is always saved as off and as not plotted, whatever its current on
            // and plot values.
            if ((on == 'Y') || (on == 'y'))
            {
                if (system == false)
                {
                    wtr.Write('y');
                }
                else
                {
                    wtr.Write('n');
                }
            }
            else
            {
                wtr.Write('n');
            }
		    wtr.Write(breakline);
            if (system)
            {
                // flag for a system layer
                wtr.Write((byte)0x6f);
            }
            else
            {
                // Load treats any byte other than 111 here as a non-system layer.
                wtr.Write('0');
            }  
            wtr.Write(colour);       // current display colour for this layer
            wtr.Write(ltype);       // current display linetype
            wtr.Write(lwidth);      // current plotting line width in units 0.01mm
            if (system)
            {
                wtr.Write('N');
            }
            else
            {
                wtr.Write(plot);     // current plotting flag
            }
            if (annotate)
            {
                wtr.Write((byte)0x01);
            }
            else
            {
                wtr.Write('0');
            }  
            wtr.Write(attribute);
            // The point, line and arc counts come from the live lists, so the lists must exist
            // before saving.
            wtr.Write((uint)points.Count);
            wtr.Write((uint)lines.Count);
            wtr.Write((uint)arcs.Count);
            wtr.Write((uint)textCount);		    // number of texts, including links and undeleted
            wtr.Write((uint)(0));   // ntxts+nlinks
            wtr.Write((uint)(0));   // n text strings
            wtr.Write((uint)(0));   // nlines
            wtr.Write((uint)(0));   // nsplines
            wtr.Write((uint)(0));   // nsplinepoints
            wtr.Write((uint)(0));	// levels
			return 84;
        }

        /// <summary>
        /// With unique set, a point whose ptno equals data is not added again. The check scans
        /// every point, so loading many points this way costs time proportional to the square of
        /// their number.
        /// </summary>
        public void AddPoint(long id, uint data, bool unique)
        {
            bool add = true;
            if (unique)
            {
                for (int j=0; j<points.Count; j++)
                {
                    if (points[j].ptno == data)
                    {
                        add = false;
                        break;
                    }
                }
            }
            if (add)
            {
                MCpoint pt = MCpoint.CreateMCpoint(IsUndoRedo, data, id);
                points.Add(pt);
            }
        }
        /// <summary>
        /// Removes only the first item with this ID and returns the index it had, or -1 when none
        /// matched. RemoveLine, RemoveArc and RemoveText follow the same rule.
        /// </summary>
        public int RemovePoint(long id)
        {
            int j = -1;
            for (int i = 0; i < points.Count; i++)
            {
                if (points[i].ID == id)
                {
                    j = i;
                    points.RemoveAt(i);
                    break;
                }
            }
            return j;
        }

        /// <summary>
        /// On non-system layers, a line from a point to itself is dropped. With unique set, a line
        /// counts as a duplicate if it joins the same two points in either direction, so 5→7 is
        /// refused when 7→5 exists.
        /// </summary>
        public void AddNewLine(long id, int pos, uint dataA, uint dataB, bool unique)
        {
            if (!system)
            {
                if (dataA == dataB)
                {
                    return;
                }
            }
            if (unique)
            {
                foreach (MCline item in lines)
                {
                    if ((dataA == item.from) && (dataB == item.topt) || 
                        (dataB == item.from) && (dataA == item.topt))
                    {
                        return;
                    }
                }
            }                
            AddLine(id, pos, dataA, dataB);
        }

        public void AddLine(long id, int pos, uint dataA, uint dataB)
        {
            if (!system)
            {
                if (dataA == dataB)
                {
                    return;
                }
            }
            MCline line = MCline.CreateMCline(IsUndoRedo, dataA, dataB, id);
            // A pos of -1, or any pos at or past the end, appends; other values insert before the
            // item now at pos. Arcs and texts are placed the same way.
            if ((pos == -1) || (pos >= lines.Count))
            {
                lines.Add(line);
            }
            else
            {
                lines.Insert(pos, line);
            }
        }
        public int RemoveLine(long id)
        {
            int j = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                if (lines[i].ID == id)
                {
                    j = i;
                    lines.RemoveAt(i);
                    break;
                }
            }
            return j;
        }

        public void AddNewArc(long id, int pos, uint dataA, uint dataB, uint dataC)
        {
            // Unlike AddNewLine, the duplicate check always runs and compares from, centre and to
            // in the same order, so an arc with from and to swapped is still added.
            foreach (MCarc item in arcs)
            {
                if (dataB == item.centre &&
                    dataA == item.from &&
                    dataC == item.topt)
                { 
                    return;
                }
            }
            AddArc(id, pos, dataA, dataB, dataC);
        }
        public void AddArc(long id, int pos, uint dataA, uint dataB, uint dataC)
        {
            MCarc arc = MCarc.CreateMCarc(IsUndoRedo, dataA, dataB, dataC, id);
            if ((pos == -1) || (pos >= arcs.Count))
            {
                arcs.Add(arc);
            }
            else
            {
                arcs.Insert(pos, arc);
            }
        }
        public int RemoveArc(long id)
        {
            int j = -1;
            for (int i = 0; i < arcs.Count; i++)
            {
                if (arcs[i].ID == id)
                {
                    j = i;
                    arcs.RemoveAt(i);
                    break;
                }
            }
            return j;
        }

		/// <summary>
		/// Same as the full overload with chain 0.
		/// </summary>
		public void AddText(long id, int pos, double e, double n, string str, FontAttributes font, string justify, float hgt, float rot, int texttype)
		{
			AddText(id, pos, e, n, str, font, justify, hgt, rot, texttype, 0);
        }
		public void AddText(long id, int pos, double e, double n, string str, FontAttributes font, string justify, float hgt, float rot, int texttype, int chain)
		{
            // A null or empty str leaves the string CreateMCtext set. A null or empty justify
            // becomes "Bottom Left", and a given justify is trimmed. Without a font, Arial is used
            // and no style flags are copied.
            MCtext text = MCtext.CreateMCtext(IsUndoRedo, id, e, n, hgt);
            if (!String.IsNullOrEmpty(str))
            {
                text.str = str;
            }
            if (!String.IsNullOrEmpty(justify))
            {
                text.justify = justify.Trim();
            }
            else
            {
                text.justify = "Bottom Left";
            }
            text.rot = rot;
			text.font = "Arial";
            if (font != null)
            {
				text.bold = font.Bold;
                text.italic = font.Italic;
                text.underline = font.Underline;
                text.strikethrough = font.Strikeout;
                text.font = font.FontFamilyName;
            }
			// texttype and chain are narrowed to ushort, so in an unchecked context 70000 would be
			// stored as 4464.
			text.texttype = (ushort)texttype;
			text.chain = (ushort)chain;
            if ((pos == -1) || (pos >= texts.Count))
            {
                texts.Add(text);
            }
            else
            {
                texts.Insert(pos, text);
            }
        }
        public int RemoveText(long id)
        {
            int j = -1;
            for (int i = 0; i < texts.Count; i++)
            {
                if (texts[i].ID == id)
                {
                    j = i;
                    texts.RemoveAt(i);
                    break;
                }
            }
            return j;
        }

        /// <summary>
        /// Returns the first text, in list order, whose string starts with prefix, or null if none
        /// does.
        /// </summary>
        public MCtext GetText(string prefix)
        {
            for (int i = 0; i < texts.Count; i++)
            {
                MCtext text = texts[i];
                if (text.str.StartsWith(prefix))
                {
                    return text;
                }
            }
            return null;
        }

        // search the text items in the current layer for one to be modified
        public void ResetTextString(long id, string newString)
        {
            // Stops at the first text with this ID; an unknown ID changes nothing.
            for (int i = 0; i < texts.Count; i++)
            {
                MCtext text = texts[i];
                if (text.ID == id)
                {
                    text.str = newString;
                    break;
                }
            }
        }

        /// <summary>
        /// Replaces the whole string of the first text that IsAttribute recognises with this
        /// prefix; any later matching texts are left as they are.
        /// </summary>
        public void SetPolylineParentLayerName(string newLayerName)
        {
            for (int i = 0; i < texts.Count; i++)
            {
                MCtext text = texts[i];
                if (MC_Constants.IsAttribute(MC_Constants.PREFIX_POLYLINE_LAYERNAME, text.str))
                {
                    text.str = newLayerName;
                    break;
                }
            }
        }


        // search the text items in the current layer for one to be modified
        public string GetPolylineParentLayerName()
        {
            for (int i = 0; i < texts.Count; i++)
            {
                MCtext text = texts[i];
                if (MC_Constants.IsAttribute(MC_Constants.PREFIX_POLYLINE_LAYERNAME, text.str))
                {
                    // A text that holds only the prefix yields null rather than an empty name, as
                    // does a layer with no such text. With a 5-character prefix, a 12-character
                    // string returns its last 7 characters.
                    if (text.str.Length <= MC_Constants.PREFIX_POLYLINE_LAYERNAME.Length)
                    {
                        return null;
                    }
                    return text.str.Substring(MC_Constants.PREFIX_POLYLINE_LAYERNAME.Length);
                }
            }
            return null;
        }

        /// <summary>
        /// Prior to a merge operation, update the staring ids and the text and annotation point references by the highest used point no of the file
        /// before this merge
        /// </summary>
        /// <param name="highpoint"></param>
        public void UpdatePriorToDataMerge(uint highpoint)
        {
            // after a data merge operation, update the liked xml parent/child strings
            // with the new linktxt id of the linked parent
            long linktxt;
            
            // for the imported data merge, update all the point numbers and text and line and arc ids
			for (int i=0; i<points.Count; i++)
			{
				points[i].ptno += highpoint;
			}
			for (int i=0; i<lines.Count; i++)
			{
				MCline line = lines[i];
				line.from += highpoint;
				line.topt += highpoint;
			}
			for (int i=0; i<arcs.Count; i++)
			{
				MCarc arc = arcs[i];
				arc.from += highpoint;
				arc.topt += highpoint;
                arc.centre += highpoint;
			}
            // For linked texts, each parent starts a group keyed by its ID. Each following child's
            // string is appended to the most recent parent's entry, and the child is marked
            // deleted. A parent "AB" followed by children "CD" and "EF" ends up as one parent
            // string "ABCDEF".
            SortedList<long, string> updateStrings = new SortedList<long, string>();
            linktxt = 0;
            for (int i = 0; i < texts.Count; i++)
            {
                MCtext text = texts[i];
                if (text.IsLinkedParent)
                {
                    linktxt = text.ID;
                    updateStrings.Add(linktxt, text.str);
                }
                else if (text.IsLinkedChild)
                {
                    updateStrings[linktxt] += text.str;
                    text.deleted = true;
                }
            }
            // The joined strings are written back to the parent texts, so the XML pass below
            // parses each parent's full string rather than a fragment of it.
            foreach (long linkid in updateStrings.Keys)
            {
                for (int i = 0; i < texts.Count; i++)
                {
                    MCtext text = texts[i];
                    if (text.ID == linkid)
                    {
                        text.str = updateStrings[linkid];
                        break;
                    }
                }
            }

            // update annotation line link points
            for (int i = 0; i < texts.Count; i++)
            {
                MCtext text = texts[i];
                // Texts marked deleted, including the children just merged, are skipped.
                if (!text.deleted)
                {
                    if (MC_Constants.IsXML(text.str))
                    {
                        TextXML xml = TextXML.GetTextXML(text.str);
                        if (xml != null && xml.Lnk == "10")
                        {
                            // checked to make sure this is a link line
                            uint[] pointNos = xml.GetAnnotationLinkPoints();
                            // Each linked point number gets the same highpoint offset as the
                            // points themselves. Name and the stored string are then rebuilt so
                            // the link refers to the shifted numbers.
                            for (int n = 0; n < pointNos.Length; n++)
                            {
                                pointNos[n] += highpoint;
                            }
                            xml.Name = TextXML.CreateName(pointNos);
                            text.str = xml.GetStoredXMLData();
                        }
                    }
                }
            }
        }

        internal void ChangeColoursToR3()
        {
            // Converts colour to the newer numbering through MC_Convert.ConvertRel2Colour.
            colour = MC_Convert.ConvertRel2Colour(colour);
        }

        internal void ChangeRangeNameToR3()
        {
            // Only names that MC_Convert recognises as layer range names are rewritten.
            if (MC_Convert.IsLayerRangeName(name, false))
            {
                name = MC_Convert.UpgradeV2LayerRangeName(name);
            }
        }
    }
}
