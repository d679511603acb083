/*
 * Converts a DXF drawing, read with netDxf, into an MCD_Data project and writes it next to the
 * source file with an .mcd extension. ConvertDXF first builds the layer list and then walks each
 * entity kind in a fixed order. Every helper appends to the shared MCfileptlist and passes one
 * running point number through ref, so new points are numbered 1, 2, 3 in the order they are
 * created. Lines, arcs and polylines refer to points by that number, and a tolerance search lets
 * later entities reuse earlier points instead of adding duplicates. 3D face corners become points
 * on a TIN layer, and the edges of faces that fail the nested DelaunayChecker test are added as
 * lines. Last, the plan extents and the point count go into the header and the file is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SurveyFunctions;

namespace Utility
{
    /// <summary>
    /// Holds only static conversion helpers plus the nested Point struct and DelaunayChecker. There
    /// is no instance state, so all working state lives in the MCD_Data passed by ref and in the
    /// ptno counter that ConvertDXF threads through the helpers.
    /// </summary>
    internal class netDXF
    {
        /// <summary>
        /// Returns false without loading or writing anything when the version check fails, and true
        /// once WriteMCDFile has been called. No exception is caught here, so failures while
        /// loading, converting or writing reach the caller.
        /// </summary>
        public static bool ConvertDXF(string path)
        {
            bool valid;

            // check whether it is a valid DXF file and what is its version
            if ((int)netDxf.DxfDocument.CheckDxfFileVersion(path, out valid) < 13)
            {
                // The test uses the integer value of the version enum that netDxf returns; any
                // value below 13 ends the conversion before the drawing is loaded.
                return false;
            }

            // load the DXF file
            netDxf.DxfDocument doc = new netDxf.DxfDocument();
            // Load replaces the empty document created on the line above, so everything used from
            // here on comes from the loaded file.
            doc = netDxf.DxfDocument.Load(path);

            // create a new project file
            File_MCD.MCD_Data mcd = new File_MCD.MCD_Data() ;

            /////////////////////////////////////////////////////////////////////////////////////////////
            //                                   LAYERS
            /////////////////////////////////////////////////////////////////////////////////////////////
            File_MCD.MClayer layer = null;
            // All three lists start empty and the helpers below only append to them.
            // AddFileLineMCD later reads MClayerlist[0] directly, so at least one layer must be in
            // the list by the time it runs.
            mcd.MClayerlist = new System.Collections.ArrayList();
            mcd.MCfileptlist = new System.Collections.ArrayList();
            mcd.MCsymbollist = new System.Collections.ArrayList();

            // When the drawing has 3D faces, BREAKLINES and TIN POINTS are put ahead of every DXF
            // layer. BREAKLINES therefore sits at index 0, which is where AddFileLineMCD puts the
            // edges of non-Delaunay faces. AddFilePoint(Vector3) finds TIN POINTS by name.
            if (doc.Entities.Faces3D.Count() > 0)
            {
                // the tin layers are not true DXF layers so they need to be added manually
                // will override any TIN layers in the drawing which will have similar names to mine (but spelled differently)
                layer = AddMCLayer("BREAKLINES");
                // BREAKLINES is flagged as a breakline layer, switched off and not plotted, and
                // TIN POINTS is the reverse. Both are given colour 1 and width 0.25 directly,
                // without going through the ACI table.
                layer.breakline = 'Y';
                layer.plot = 'N';
                layer.on = 'N';
                layer.colour = 1;
                layer.lwidth = 0.25;
                layer.annotate = false;
                // AddMCLayer(string) presets ntxts to 3 to cover the polyline marker texts. These
                // two layers get no marker texts, so their count is set back to 0.
                layer.ntxts = 0;
                mcd.MClayerlist.Add(layer);
                layer = AddMCLayer("TIN POINTS");
                layer.breakline = 'N';
                layer.plot = 'Y';
                layer.on = 'Y';
                layer.colour = 1;
                layer.lwidth = 0.25;
                layer.annotate = false;
                layer.ntxts = 0;
                mcd.MClayerlist.Add(layer);
            }

            // Each DXF layer table entry becomes one MClayer, in table order. The text and
            // polyline helpers look layers up with FindLayer and use the result directly, so they
            // depend on every entity's layer having been added here.
            foreach (netDxf.Tables.Layer lay in doc.Layers)
            {
                layer = AddMCLayer(lay);
                mcd.MClayerlist.Add(layer);
            }
            // CLayer is the drawing's current-layer header variable, copied as it stands.
            mcd.currentlayer = doc.DrawingVariables.CLayer;


            /////////////////////////////////////////////////////////////////////////////////////////////
            //                                    ENTITIES
            /////////////////////////////////////////////////////////////////////////////////////////////
            
            // POINTS
            layer.points = new ControlBase.CaldeLin.UndoRedoList<File_MCD.MCpoint>(false);
            // Shared counter for new file points. Each AddFilePoint overload increments it before
            // using it, so the first point is 1 and the counter holds the highest number issued so
            // far. After the loops, mcd.ptno is set from the list count, which equals this value
            // because every new point is both numbered and appended.
            uint ptno = 0;
            foreach (netDxf.Entities.Point  points in doc.Entities.Points)
            {
                // AddFilePoint(Point) skips any position already in the list within 0.0005 on each
                // axis, so repeated DXF points collapse to a single file point.
                AddFilePoint(ref mcd, ref ptno, points);
            }

            // LINES
            foreach (netDxf.Entities.Line lines in doc.Entities.Lines)
            {
                // Lines are converted after points, so a line end that falls on a DXF point reuses
                // that point's number instead of making a new one.
                AddFileLine(ref mcd, ref ptno, lines);
            }

            // CIRCLES
            foreach (netDxf.Entities.Circle circles in doc.Entities.Circles)
            {
                // A circle contributes its centre and the point one radius north of it, each
                // looked up before it is created.
                AddFileCircle(ref mcd, ref ptno, circles);
            }

            // ARCS
            foreach (netDxf.Entities.Arc arcs in doc.Entities.Arcs)
            {
                // An arc contributes its centre, start and end points. Ends that coincide with
                // earlier lines, circles or arcs are reused through the same lookup.
                AddFileArc(ref mcd, ref ptno, arcs);
            }

            // SYMBOLS
            foreach (netDxf.Blocks.Block blocks in doc.Blocks)
            {
                // Blocks whose names contain "_SPACE" or "_Dot" are not turned into symbols.
                // string.Contains is ordinal and case-sensitive, so only those exact letter cases
                // are skipped, and symbolcount counts only the blocks that pass.
                if (!blocks.Name.Contains("_SPACE") && !blocks.Name.Contains("_Dot"))
                {
                    AddFileBlock(ref mcd, blocks);
                    mcd.symbolcount++;
                }
            }

            // POINT LABELS ARE NOT POINTS, THEY ARE INSERTS
            foreach (netDxf.Entities.Insert inserts in doc.Entities.Inserts)
            {
                // Every insert becomes a new point with no duplicate check, coded with its block
                // and X scale, so two inserts at the same place get two point numbers.
                AddFilePoint(ref mcd, ref ptno, inserts);
            }

            // TEXT
            foreach (netDxf.Entities.Text tx in doc.Entities.Texts)
            {
                // Single-line text goes onto the layer of the same name, split into pieces of at
                // most 60 characters.
                AddFileText(ref mcd, tx);
            }

            // MULTILINE TEXT
            foreach (netDxf.Entities.MText tx in doc.Entities.MTexts)
            {
                AddFileText(ref mcd, tx);
            }

            // CIRCULAR POLYLINES
            // no need to check the layers we found them all earlier with the layer list
            int polylineIndex = 0;
            // Each polyline gets its own pseudo layer, which receives its lines and arcs. Its
            // vertex points and arc centres go on the polyline's DXF layer instead.
            foreach (netDxf.Entities.Polyline2D lwps in doc.Entities.Polylines2D)
            {
                // Create a psuedo layer for each polyline, thus making editing easier for valroNia.
                // DXF files can have polylines as breaklines, therefore if we dump it all onto one 
                // pseudo layer then the tin will break, hence the need for a pseudo layer per polyline.
                string polylayer = Convert.ToString(polylineIndex++);
                while (polylayer.Length < 6) polylayer = "0" + polylayer;
                // The index is zero-padded to six digits, so index 42 gives "__PL__000042". An
                // index of a million or more is not padded and gives a longer name.
                polylayer = "__PL__" + polylayer;
                layer = AddMCLayer(polylayer);
                mcd.MClayerlist.Add(layer);

                // The pseudo layer is passed by ref, but the helper only appends records to it.
                AddFilePolyline(ref mcd, ref ptno, lwps, ref layer);
            }


            // find the lines of the faces that are not Delaunay compliant
            DelaunayChecker dc = new DelaunayChecker();

            // First pass over the faces. Each corner becomes a TIN point unless a file point
            // already lies within 0.0005 on all three axes, so a corner shared by neighbouring
            // faces is stored once. ptnum only receives the lookup result and is not used.
            foreach (netDxf.Entities.Face3D tin in doc.Entities.Faces3D)
            {
                netDxf.Vector3[] vecList = { tin.FirstVertex, tin.SecondVertex, tin.ThirdVertex };
                for (int i = 0; i < 3; i++)
                {
                    netDxf.Vector3 v = vecList[i];
                    uint ptnum = 0;
                    // Z is narrowed to float both for the lookup and for the stored height, to
                    // match the float height field.
                    if (!FilePointExists(ref mcd, ref ptnum, v.X, v.Y, (float)v.Z)) AddFilePoint(ref mcd, ref ptno, v);
                }
            }


            // Snapshot of every file point, not only the TIN points, so line ends, circle points,
            // inserts and polyline points also take part in the circumcircle test. It is taken
            // after the vertex pass, so all face corners are included.
            List<netDXF.Point> fileptlist = new List<netDXF.Point>();
            foreach (File_MCD.MCfilept mcfpt in mcd.MCfileptlist)
            {
                fileptlist.Add(new netDXF.Point() { X = mcfpt.east, Y = mcfpt.north, Z = mcfpt.height });
            }

            // Second pass. A face passes when no other snapshot point lies strictly inside its
            // circumcircle in plan. A failing or degenerate face adds its three edges as lines, so
            // an edge shared by two failing faces is added once for each face.
            foreach (netDxf.Entities.Face3D tin in doc.Entities.Faces3D)
            {

                // The corners are copied into the checker's Point type. Z is carried along, but
                // the test uses only X and Y.
                if (dc.IsDelaunayTriangle(new netDXF.Point() { X = tin.FirstVertex.X, Y = tin.FirstVertex.Y, Z = tin.FirstVertex.Z },
                    new netDXF.Point() { X = tin.SecondVertex.X, Y = tin.SecondVertex.Y, Z = tin.SecondVertex.Z },
                    new netDXF.Point() { X = tin.ThirdVertex.X, Y = tin.ThirdVertex.Y, Z = tin.ThirdVertex.Z },
                    fileptlist))
                { /* yes nothing to do - it's a Delaunay triangle */ }
                else
                {
                    // The corner lookups inside AddFileLineMCD test the same coordinates with the
                    // same tolerance as the vertex pass, so they find the points it made. Each
                    // call therefore adds only a line on MClayerlist[0], the BREAKLINES layer.
                    AddFileLine(ref mcd, ref ptno, new netDxf.Entities.Point(tin.FirstVertex), new netDxf.Entities.Point(tin.SecondVertex));
                    AddFileLine(ref mcd, ref ptno, new netDxf.Entities.Point(tin.SecondVertex), new netDxf.Entities.Point(tin.ThirdVertex));
                    AddFileLine(ref mcd, ref ptno, new netDxf.Entities.Point(tin.ThirdVertex), new netDxf.Entities.Point(tin.FirstVertex));
                }
            }



            // Extents use plan coordinates only. The start flag seeds all four values from the
            // first point, and with no points they stay 0. Example: points (5,10), (2,14) and
            // (8,7) give east 2 to 8 and north 7 to 14.
            mcd.MChead = new File_MCD.MCheader();
            double xmin = 0.0;
            double xmax = 0.0;
            double ymin = 0.0;
            double ymax = 0.0;
            bool start = true;
            foreach (File_MCD.MCfilept mcpt in mcd.MCfileptlist)
            {
                if (start)
                {
                    xmin = xmax = mcpt.east;
                    ymin = ymax = mcpt.north;
                    start = false;
                }
                if (mcpt.east > xmax) xmax = mcpt.east;
                if (mcpt.east < xmin) xmin = mcpt.east;
                if (mcpt.north > ymax) ymax = mcpt.north;
                if (mcpt.north < ymin) ymin = mcpt.north;
            }
            // The same extents are written to both sets of header fields.
            mcd.MChead.mine = mcd.MChead.smine = xmin;
            mcd.MChead.maxe = mcd.MChead.smaxe = xmax;
            mcd.MChead.minn = mcd.MChead.sminn = ymin;
            mcd.MChead.maxn = mcd.MChead.smaxn = ymax;
            // This equals the last number issued by the ptno counter, because each new point was
            // numbered and appended in the same step.
            mcd.ptno = (uint)mcd.MCfileptlist.Count;


            mcd.release = 3;
            // Drops the last three characters and appends "mcd", so "site.dxf" becomes "site.mcd".
            // The rule assumes the input has a three-character extension.
            string savepath = path.Substring(0, path.Length - 3);
            savepath += "mcd";
            mcd.Name(savepath);
            mcd.WriteMCDFile();
            return true;
        }


        /// <summary>
        /// Converts one DXF single-line text into one or more MCtext records on the layer with the
        /// same name. A string of up to 60 characters becomes one record with chain 0 and texttype
        /// 0. A longer string is cut into 60-character pieces that share one new chain number; the
        /// first piece is typed 1024 and the rest 512.
        /// </summary>
        private static void AddFileText(ref File_MCD.MCD_Data mcd, netDxf.Entities.Text tx)
        {
            File_MCD.MClayer  layer = FindLayer(mcd, tx.Layer.Name);

            // Chain numbers start at 2 and move one past the highest chain already on the layer.
            // Existing chains 0, 5 and 3 give 6.
            ushort chainnumber = 2;
            // finding a chain number that isn't already being used
            for (int i = 0; i < layer.ntxts; i++)
            {
                File_MCD.MCtext mctxt = layer.texts[i];
                if (chainnumber <= mctxt.chain) chainnumber = (ushort)(mctxt.chain + 1);
            }
            
            // The piece count is Length/60 + 1 with integer division. A 130-character string gives
            // i = 0, 1 and 2: characters 0 to 59, 60 to 119, and the last 10 from Substring(120).
            for ( int i=0; i <= (tx.Value.Length/60); i++)
            {
                File_MCD.MCtext newtxt = new File_MCD.MCtext();
                // A string shorter than 61 characters stays unchained with chain 0, even when the
                // loop runs more than once.
                if (tx.Value.Length < 61) newtxt.chain = 0;
                else newtxt.chain = chainnumber;
                // The last piece takes the remainder through Substring(i*60); each earlier piece
                // takes exactly 60 characters.
                if (i == (tx.Value.Length / 60)) newtxt.str = tx.Value.Substring(i * 60);
                else newtxt.str = tx.Value.Substring(i * 60, 60);
                // Position, height, rotation and font are repeated on every piece, so all pieces
                // of a chained string share the insertion point.
                newtxt.e = tx.Position.X;
                newtxt.n = tx.Position.Y;
                newtxt.ht = tx.Height;
                // The DXF angle is counterclockwise from east in degrees. 450 minus it gives the
                // clockwise-from-north angle plus 360, so 0 becomes 450, 30 becomes 420 and 90
                // becomes 360. Block arcs use the same 450 − angle form.
                newtxt.rot = 450 - tx.Rotation;
                newtxt.font = tx.Style.FontFamilyName;
                if (i == 0 && newtxt.chain == 0) newtxt.texttype = 0;
                else
                {
                    if (i == 0) newtxt.texttype = 1024;
                    else newtxt.texttype = 512;
                }

                // Middle is treated as Centre Centre, and each baseline alignment as its Bottom
                // counterpart. Any alignment not listed falls to Bottom Left.
                switch (tx.Alignment)
                {
                    case netDxf.Entities.TextAlignment.TopLeft:
                        newtxt.justify = "Top Left";
                        break;
                    case netDxf.Entities.TextAlignment.TopCenter:
                        newtxt.justify = "Top Centre";
                        break;
                    case netDxf.Entities.TextAlignment.TopRight:
                        newtxt.justify = "Top Right";
                        break;
                    case netDxf.Entities.TextAlignment.MiddleLeft:
                        newtxt.justify = "Centre Left";
                        break;
                    case netDxf.Entities.TextAlignment.MiddleCenter:
                    case netDxf.Entities.TextAlignment.Middle:
                        newtxt.justify = "Centre Centre";
                        break;
                    case netDxf.Entities.TextAlignment.MiddleRight:
                        newtxt.justify = "Centre Right";
                        break;
                    case netDxf.Entities.TextAlignment.BottomLeft:
                    case netDxf.Entities.TextAlignment.BaselineLeft:
                        newtxt.justify = "Bottom Left";
                        break;
                    case netDxf.Entities.TextAlignment.BottomCenter:
                    case netDxf.Entities.TextAlignment.BaselineCenter:
                        newtxt.justify = "Bottom Centre";
                        break;
                    case netDxf.Entities.TextAlignment.BottomRight:
                    case netDxf.Entities.TextAlignment.BaselineRight:
                        newtxt.justify = "Bottom Right";
                        break;
                    default:
                        newtxt.justify = "Bottom Left";
                        break;
                }
                // ntxts is kept in step with texts, because the chain-number scan reads texts up
                // to that count.
                layer.texts.Add(newtxt);
                layer.ntxts++;
            }
        }

        /// <summary>
        /// Same conversion as the Text overload, for multiline text, with justification taken from
        /// the attachment point. The texttype branches give the same values: 0 for a single piece,
        /// 1024 for the first chained piece and 512 for the rest.
        /// </summary>
        private static void AddFileText(ref File_MCD.MCD_Data mcd, netDxf.Entities.MText tx)
        {
            File_MCD.MClayer layer = FindLayer(mcd, tx.Layer.Name);

            ushort chainnumber = 2;
            // finding a chain number that isn't already being used
            for (int i = 0; i < layer.ntxts; i++)
            {
                File_MCD.MCtext mctxt = layer.texts[i];
                if (chainnumber <= mctxt.chain) chainnumber = (ushort)(mctxt.chain + 1);
            }
            // Paragraph codes \P become CR LF before splitting. Both are two characters long, so
            // the length and the 60-character boundaries do not change. The assignment also
            // changes Value on the entity in the loaded document.
            tx.Value = tx.Value.Replace("\\P", "\r\n");
            for (int i = 0; i <= (tx.Value.Length / 60); i++)
            {
                File_MCD.MCtext newtxt = new File_MCD.MCtext();
                if (tx.Value.Length < 61) newtxt.chain = 0;
                else newtxt.chain = chainnumber;
                // Pieces are cut exactly as for single-line text, after the paragraph codes are
                // replaced.
                if (i == (tx.Value.Length / 60)) newtxt.str = tx.Value.Substring(i * 60);
                else newtxt.str = tx.Value.Substring(i * 60, 60);
                newtxt.e = tx.Position.X;
                newtxt.n = tx.Position.Y;
                newtxt.ht = tx.Height;
                newtxt.rot = 450 - tx.Rotation;
                newtxt.font = tx.Style.FontFamilyName;
                
                if (i == 0 && newtxt.chain == 0) newtxt.texttype = 0;
                else if (i > 0) newtxt.texttype = 512;
                else newtxt.texttype = 1024;

                // Only the nine attachment points are mapped, and any other value gives Bottom
                // Left.
                switch (tx.AttachmentPoint)
                {
                    case netDxf.Entities.MTextAttachmentPoint.TopLeft:
                        newtxt.justify = "Top Left";
                        break;
                    case netDxf.Entities.MTextAttachmentPoint.TopCenter:
                        newtxt.justify = "Top Centre";
                        break;
                    case netDxf.Entities.MTextAttachmentPoint.TopRight:
                        newtxt.justify = "Top Right";
                        break;
                    case netDxf.Entities.MTextAttachmentPoint.MiddleLeft:
                        newtxt.justify = "Centre Left";
                        break;
                    case netDxf.Entities.MTextAttachmentPoint.MiddleCenter:
                        newtxt.justify = "Centre Centre";
                        break;
                    case netDxf.Entities.MTextAttachmentPoint.MiddleRight:
                        newtxt.justify = "Centre Right";
                        break;
                    case netDxf.Entities.MTextAttachmentPoint.BottomLeft:
                        newtxt.justify = "Bottom Left";
                        break;
                    case netDxf.Entities.MTextAttachmentPoint.BottomCenter:
                        newtxt.justify = "Bottom Centre";
                        break;
                    case netDxf.Entities.MTextAttachmentPoint.BottomRight:
                        newtxt.justify = "Bottom Right";
                        break;
                    default:
                        newtxt.justify = "Bottom Left";
                        break;
                }
                layer.texts.Add(newtxt);
                layer.ntxts++;
            }
        }

        /// <summary>
        /// Symbol geometry is stored relative to the block origin: its X and Y are subtracted from
        /// every coordinate, and heights are dropped. Only entities whose CodeName is LINE, ARC or
        /// CIRCLE are converted; any other entity in the block is ignored.
        /// </summary>
        private static void AddFileBlock(ref File_MCD.MCD_Data mcd, netDxf.Blocks.Block blk)
        {
            // The symbol header goes into MCsymbollist first. Its lines and then its arcs follow
            // it directly, and nlins and narcs are counted as they are added so the header
            // describes the records after it. The symbol's own lines and arcs lists hold the same
            // parts, since its Save writes their counts.
            File_MCD.MCsymbol newblk = File_MCD.MCsymbol.CreateMCsymbol(false);
            newblk.name = blk.Name;
            newblk.scale = true;
            double xoff, yoff;
            xoff = blk.Origin.X;
            yoff = blk.Origin.Y;
            mcd.MCsymbollist.Add(newblk);


            // Separate passes put every line record ahead of every arc record, whatever order the
            // block's entities are in.
            for (int i = 0; i < blk.Entities.Count; i++)
            {
                // CodeName is compared as text, and the cast below relies on that name matching
                // the entity's netDxf type.
                if (blk.Entities[i].CodeName == "LINE")
                {
                    File_MCD.MClinesym newlin = new File_MCD.MClinesym();
                    netDxf.Entities.Line ln = (netDxf.Entities.Line)blk.Entities[i];
                    newlin.ef = ln.StartPoint.X - xoff;
                    newlin.nf = ln.StartPoint.Y - yoff;
                    newlin.et = ln.EndPoint.X - xoff;
                    newlin.nt = ln.EndPoint.Y - yoff;
                    mcd.MCsymbollist.Add(newlin);
                    newblk.lines.Add(newlin);
                    newblk.nlins++;
                }
            }
            for (int i = 0; i < blk.Entities.Count; i++)
            {
                if (blk.Entities[i].CodeName == "ARC")
                {
                    File_MCD.MCarcsym newarc = new File_MCD.MCarcsym();
                    netDxf.Entities.Arc ac = (netDxf.Entities.Arc)blk.Entities[i];
                    newarc.ec = ac.Center.X - xoff;
                    newarc.nc = ac.Center.Y - yoff;                    
                    double e, n;
                    // Each arc end is the centre plus the offsets Survey.coord returns for
                    // direction 450 − angle and the arc radius. This is the same angle form used
                    // for text rotation.
                    Survey.coord(450.0 - ac.StartAngle, ac.Radius, out e, out n);
                    newarc.ef = newarc.ec + e;
                    newarc.nf = newarc.nc + n;
                    Survey.coord(450.0 - ac.EndAngle, ac.Radius, out e, out n);
                    newarc.et = newarc.ec + e;
                    newarc.nt = newarc.nc + n;
                    mcd.MCsymbollist.Add(newarc);
                    newblk.arcs.Add(newarc);
                    newblk.narcs++;
                }
                else if(blk.Entities[i].CodeName == "CIRCLE")
                {
                    File_MCD.MCarcsym newarc = new File_MCD.MCarcsym();
                    netDxf.Entities.Circle circ= (netDxf.Entities.Circle)blk.Entities[i];
                    newarc.ec = circ.Center.X - xoff;
                    newarc.nc = circ.Center.Y - yoff;
                    double e, n;
                    // A circle is stored as an arc whose start and end are the same point, found
                    // with direction 0 and the radius.
                    Survey.coord(0.0, circ.Radius, out e, out n);
                    newarc.ef = newarc.et = newarc.ec + e;
                    newarc.nf = newarc.nt = newarc.nc + n;
                    mcd.MCsymbollist.Add(newarc);
                    newblk.arcs.Add(newarc);
                    newblk.narcs++;
                }
            }
        }


        /// <summary>
        /// Makes a bare pseudo layer with its lists created by CreateLists. ntxts starts at 3
        /// because AddFilePolyline appends three marker texts to a polyline layer without counting
        /// them. ConvertDXF resets the count to 0 for the two TIN layers, which get no marker
        /// texts.
        /// </summary>
        private static File_MCD.MClayer  AddMCLayer(string layer)
        {
            File_MCD.MClayer newlayer = new File_MCD.MClayer()
            {
                IsUndoRedo = false,
                name = layer,
                npts = 0,
                nlins = 0,
                narcs = 0,
                ntxts = 3
            };
            newlayer.CreateLists();

            return newlayer;
        }

        /// <summary>
        /// Copies a DXF layer table entry: its name, colour through the ACI table below, line
        /// width, visibility and plot flags. All element counts start at 0, and the layer is never
        /// marked as a breakline layer.
        /// </summary>
        private static File_MCD.MClayer AddMCLayer(netDxf.Tables.Layer layer)
        {
            File_MCD.MClayer newlayer = File_MCD.MClayer.CreateMClayer(false, true);


            newlayer.name = layer.Name;
            // Color.Index must lie in 0 to 255, because AcadColorAciToDrawingColor passes it to
            // Convert.ToByte, which throws OverflowException outside that range.
            newlayer.colour = AcadColorAciToDrawingColor(layer.Color.Index);
            // Lineweight enum values are hundredths of a millimetre, so 25 gives 0.25. A value of
            // −3 gives −0.03 here. The division is correctly rounded, so it equals the literal
            // −0.03 exactly and the equality test below matches.
            newlayer.lwidth = (int)layer.Lineweight / 100.0;
            // there is a dxf thing where if linewidth isn't set the lineweight is set to -3
            // ValroNia's default layer width is 0.25mm
            if (newlayer.lwidth == -0.03) newlayer.lwidth = 0.25;
            newlayer.annotate = false;
            // Visibility and plot settings become 'Y' or 'N' flags.
            if (layer.IsVisible) newlayer.on = 'Y';
            else newlayer.on = 'N';
            if (layer.Plot) newlayer.plot = 'Y';
            else newlayer.plot = 'N';
            newlayer.breakline = 'N';
            newlayer.npts = 0;
            newlayer.nlins = 0;
            newlayer.narcs = 0;
            newlayer.ntxts = 0;

            return newlayer;
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name, and the first match wins. The TIN layers
        /// added before the DXF layers therefore take precedence over a DXF layer with the same
        /// name. Returns null when no name matches.
        /// </summary>
        private static File_MCD.MClayer FindLayer(File_MCD.MCD_Data mcd, string layer)
        {
            foreach (File_MCD.MClayer lay in mcd.MClayerlist)
            {
                if (lay.name == layer)
                {
                    return lay;
                }
            }
            return null;
        }

        /// <summary>
        /// Here ptno is only an output: on a match it receives the number of the matching point.
        /// </summary>
        private static bool FilePointExists(ref File_MCD.MCD_Data mcd, ref uint ptno, netDxf.Entities.Point points)
        {
            return FilePointExists(ref mcd, ref ptno, points.Position.X, points.Position.Y, (float)points.Position.Z);
        }

        /// <summary>
        /// On input ptno selects the end: 0 tests the start point and any other value the end
        /// point. On a match it is overwritten with the found point's number, so a caller that
        /// reuses the same variable no longer has its selector.
        /// </summary>
        private static bool FilePointExists(ref File_MCD.MCD_Data mcd, ref uint ptno, netDxf.Entities.Line lines)
        {
            if (ptno == 0) return FilePointExists(ref mcd, ref ptno, lines.StartPoint.X, lines.StartPoint.Y, (float)lines.StartPoint.Z);
            else return FilePointExists(ref mcd, ref ptno, lines.EndPoint.X, lines.EndPoint.Y, (float)lines.EndPoint.Z);
        }

        /// <summary>
        /// Selector 0 tests the centre, and any other value tests the point one radius north of it,
        /// the same point that AddFilePoint(Circle, 1) creates.
        /// </summary>
        private static bool FilePointExists(ref File_MCD.MCD_Data mcd, ref uint ptno, netDxf.Entities.Circle circles)
        {
            if (ptno == 0) return FilePointExists(ref mcd, ref ptno, circles.Center.X, circles.Center.Y, (float)circles.Center.Z);
            else return FilePointExists(ref mcd, ref ptno, circles.Center.X, circles.Center.Y + circles.Radius, (float)circles.Center.Z);
        }

        /// <summary>
        /// Selector 0 is the centre, 1 the start and any other value the end. An end point is (cx +
        /// r·sin(90 − a), cy + r·cos(90 − a)), which equals (cx + r·cos a, cy + r·sin a); centre
        /// (10, 20), radius 5 and start angle 0 give (15, 20). AddFilePoint(Arc) uses the same
        /// formulas, so lookup and creation agree.
        /// </summary>
        private static bool FilePointExists(ref File_MCD.MCD_Data mcd, ref uint ptno, netDxf.Entities.Arc arcs)
        {
            if (ptno == 0) return FilePointExists(ref mcd, ref ptno, arcs.Center.X, arcs.Center.Y, (float)arcs.Center.Z);
            else
            {
                double x, y;
                if (ptno == 1)
                {
                    x = arcs.Center.X + arcs.Radius * Math.Sin((90 - arcs.StartAngle) * (Math.PI/180.0));
                    y = arcs.Center.Y + arcs.Radius * Math.Cos((90 - arcs.StartAngle) * (Math.PI/ 180.0));
                    return FilePointExists(ref mcd, ref ptno, x, y, (float)arcs.Center.Z);
                }
                else
                {
                    x = arcs.Center.X + arcs.Radius * Math.Sin((90 - arcs.EndAngle) * (Math.PI / 180.0));
                    y = arcs.Center.Y + arcs.Radius * Math.Cos((90 - arcs.EndAngle) * (Math.PI / 180.0));
                    return FilePointExists(ref mcd, ref ptno, x, y, (float)arcs.Center.Z);
                }
            }
        }

        /// <summary>
        /// On input ptno is a vertex index. The vertex's X and Y are used with the polyline's
        /// elevation as height, because vertices carry no height of their own here.
        /// </summary>
        private static bool FilePointExists(ref File_MCD.MCD_Data mcd, ref uint ptno, netDxf.Entities.Polyline2D lwps)
        {
            int first = (int)ptno;
            return FilePointExists(ref mcd, ref ptno, lwps.Vertexes[first].Position.X, lwps.Vertexes[first].Position.Y, (float)lwps.Elevation);
        }

        /// <summary>
        /// Scans every file point and returns the first one within 0.0005 on east, north and
        /// height, writing its number into ptno. The test is strict, so a difference of exactly
        /// 0.0005 does not match. With no match ptno is left as it came in, which lets callers keep
        /// it as a selector. Each call walks the whole list, so the cost grows with the number of
        /// points added so far.
        /// </summary>
        private static bool FilePointExists(ref File_MCD.MCD_Data mcd, ref uint ptno, double x, double y, float z)
        {
            foreach (File_MCD.MCfilept mcpts in mcd.MCfileptlist)
            {
                if (Math.Abs(x - mcpts.east) < 0.0005 && Math.Abs(y - mcpts.north) < 0.0005 && Math.Abs(z - mcpts.height) < 0.0005)
                {
                    ptno = mcpts.ptno;
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Adds a point for an insert without any duplicate check and references it from every
        /// layer whose name matches the insert's layer. The code is the block's ToString text, a
        /// space and the X scale. With a null Block the ?. operator gives null, which string
        /// concatenation treats as empty.
        /// </summary>
        private static File_MCD.MCfilept AddFilePoint(ref File_MCD.MCD_Data mcd, ref uint ptno, netDxf.Entities.Insert ins)
        {
            File_MCD.MCfilept newPt = new File_MCD.MCfilept();
            // Pre-increment: the counter is raised first and its new value becomes the point's
            // number, so the counter and the last issued number stay equal.
            newPt.ptno = ++ptno;
            newPt.east = ins.Position.X;
            newPt.north = ins.Position.Y;
            newPt.height = (float)ins.Position.Z;
            newPt.circle = 1;
            newPt.code = ins.Block?.ToString() + " " + ins.Scale.X.ToString();
            newPt.cont = 'N';
            mcd.MCfileptlist.Add(newPt);
            foreach (File_MCD.MClayer l in mcd.MClayerlist)
            {
                if (l.name == ins.Layer.Name)
                {
                    File_MCD.MCpoint endpt = new File_MCD.MCpoint();
                    endpt.ptno = newPt.ptno;
                    l.npts++;
                    l.points.Add(endpt);
                }
            }

            return newPt;
        }

        /// <summary>
        /// Creates a point coded POINT only when no point lies within tolerance of it, and
        /// references it from every layer whose name matches the entity's layer. When the position
        /// already exists nothing is added, the existing point is not attached to this layer, and
        /// null is returned.
        /// </summary>
        private static File_MCD.MCfilept AddFilePoint(ref File_MCD.MCD_Data mcd, ref uint ptno, netDxf.Entities.Point points)
        {
            // find if the point already exists
            uint ptnum = 0;
            if (!FilePointExists(ref mcd, ref ptnum, points))
            {
                File_MCD.MCfilept newPt = new File_MCD.MCfilept();
                newPt.ptno = ++ptno;
                newPt.east = points.Position.X;
                newPt.north = points.Position.Y;
                newPt.height = (float)points.Position.Z;
                newPt.circle = 1;
                newPt.code = "POINT";
                newPt.cont = 'N';
                mcd.MCfileptlist.Add(newPt);
                foreach (File_MCD.MClayer l in mcd.MClayerlist)
                {
                    if (l.name == points.Layer.Name)
                    {
                        File_MCD.MCpoint endpt = new File_MCD.MCpoint();
                        endpt.ptno = newPt.ptno;
                        l.npts++;
                        l.points.Add(endpt);
                    }
                }

                return newPt;
            }
            return null;
        }

        /// <summary>
        /// Creates the start point (st 0) or end point (any other st) of a line, coded LINE. It
        /// does no lookup and attaches to no layer: AddFileLineMCD checks for the point first and
        /// AddLineToLayer attaches it.
        /// </summary>
        private static File_MCD.MCfilept AddFilePoint(ref File_MCD.MCD_Data mcd, ref uint ptno, netDxf.Entities.Line lines, uint st)
        {
            File_MCD.MCfilept newPt = new File_MCD.MCfilept();
            newPt.ptno = ++ptno;
            if (st == 0)
            {
                newPt.east = lines.StartPoint.X;
                newPt.north = lines.StartPoint.Y;
                newPt.height = (float)lines.StartPoint.Z;
            }
            else
            {
                newPt.east = lines.EndPoint.X;
                newPt.north = lines.EndPoint.Y;
                newPt.height=(float)lines.EndPoint.Z;
            }
            newPt.circle = 1;
            newPt.code = "LINE";
            newPt.cont = 'N';
            mcd.MCfileptlist.Add(newPt);

            return newPt;
        }

        /// <summary>
        /// st 0 gives the centre and any other value the point one radius north, coded CIRCLE. The
        /// caller checks for an existing point first and attaches new points to the layer.
        /// </summary>
        private static File_MCD.MCfilept AddFilePoint(ref File_MCD.MCD_Data mcd, ref uint ptno, netDxf.Entities.Circle circles, uint st)
        {
            File_MCD.MCfilept newPt = new File_MCD.MCfilept();
            newPt.ptno = ++ptno;
            if (st == 0)
            {
                newPt.east = circles.Center.X;
                newPt.north = circles.Center.Y;
                newPt.height = (float)circles.Center.Z;
            }
            else
            {
                newPt.east = circles.Center.X;
                newPt.north = circles.Center.Y + circles.Radius;
                newPt.height = (float)circles.Center.Z;
            }
            newPt.circle = 1;
            newPt.code = "CIRCLE";
            newPt.cont = 'N';
            mcd.MCfileptlist.Add(newPt);

            return newPt;
        }

        /// <summary>
        /// st 0 gives the centre, 1 the start point and any other value the end point, using the
        /// same formulas as the arc lookup.
        /// </summary>
        private static File_MCD.MCfilept AddFilePoint(ref File_MCD.MCD_Data mcd, ref uint ptno, netDxf.Entities.Arc arcs, uint st)
        {
            File_MCD.MCfilept newPt = new File_MCD.MCfilept();
            newPt.ptno = ++ptno;
            if (st == 0)
            {
                newPt.east = arcs.Center.X;
                newPt.north = arcs.Center.Y;
                newPt.height = (float)arcs.Center.Z;
            }
            else if (st == 1) 
            {
                // Start point on the circle at the DXF start angle, at the centre's height.
                newPt.east = arcs.Center.X + arcs.Radius * Math.Sin((90 - arcs.StartAngle) * (Math.PI / 180.0));
                newPt.north = arcs.Center.Y + arcs.Radius * Math.Cos((90 - arcs.StartAngle) * (Math.PI / 180.0));
                newPt.height=(float)arcs.Center.Z;
            }
            else
            {
                newPt.east = arcs.Center.X + arcs.Radius * Math.Sin((90 - arcs.EndAngle) * (Math.PI / 180.0));
                newPt.north = arcs.Center.Y + arcs.Radius * Math.Cos((90 - arcs.EndAngle) * (Math.PI / 180.0));
                newPt.height=(float)arcs.Center.Z;
            }
            newPt.circle = 1;
            newPt.code = "ARC";
            newPt.cont = 'N';
            mcd.MCfileptlist.Add(newPt);

            return newPt;
        }

        /// <summary>
        /// Point for the vertex at index, at the polyline's elevation, coded 2D POLY.
        /// AddFilePolyline attaches it to the polyline's DXF layer.
        /// </summary>
        private static File_MCD.MCfilept AddFilePoint(ref File_MCD.MCD_Data mcd, ref uint ptno, netDxf.Entities.Polyline2D lwps, int index)
        {
            File_MCD.MCfilept newPt = new File_MCD.MCfilept();
            newPt.ptno = ++ptno;
            newPt.east = lwps.Vertexes[index].Position.X;
            newPt.north = lwps.Vertexes[index].Position.Y;
            newPt.height = (float)lwps.Elevation;
            newPt.circle = 1;
            newPt.code = "2D POLY";
            newPt.cont = 'N';
            mcd.MCfileptlist.Add(newPt);

            return newPt;
        }

        /// <summary>
        /// Holds an arc centre computed by PolylineEntities, coded 2D POLY CENTRE. The polyline
        /// argument is not read.
        /// </summary>
        private static File_MCD.MCfilept AddFilePoint(ref File_MCD.MCD_Data mcd, ref uint ptno, netDxf.Entities.Polyline2D lwps, double e, double n, float h)
        {
            File_MCD.MCfilept newPt = new File_MCD.MCfilept();
            newPt.ptno = ++ptno;
            newPt.east = e;
            newPt.north = n;
            newPt.height = h;
            newPt.circle = 1;
            newPt.code = "2D POLY CENTRE";
            newPt.cont = 'N';
            mcd.MCfileptlist.Add(newPt);

            return newPt;
        }

        /// <summary>
        /// TIN vertex coded TIN, with cont 'Y'. It is attached only to the first layer named TIN
        /// POINTS, and the break ends the scan there. When no such layer exists, the point is still
        /// added to MCfileptlist but no layer references it.
        /// </summary>
        private static File_MCD.MCfilept AddFilePoint(ref File_MCD.MCD_Data mcd, ref uint ptno, netDxf.Vector3 v3)
        {
            File_MCD.MCfilept newPt = new File_MCD.MCfilept();
            newPt.ptno = ++ptno;
            newPt.east = v3.X;
            newPt.north = v3.Y;
            newPt.height = (float)v3.Z;
            newPt.circle = 1;
            newPt.code = "TIN";
            newPt.cont = 'Y';   // point added as part of breakline
            mcd.MCfileptlist.Add(newPt);

            // add the point to the TIN POINTS layer
            foreach (File_MCD.MClayer l in mcd.MClayerlist)
            {
                if (l.name == "TIN POINTS")
                {
                    File_MCD.MCpoint endpt = new File_MCD.MCpoint();
                    endpt.ptno = newPt.ptno;
                    l.npts++;
                    l.points.Add(endpt);
                    break;
                }
            }

            return newPt;
        }

        /// <summary>
        /// Edge between two loose points, used for the edges of non-Delaunay faces. The line is
        /// placed on MClayerlist[0] inside AddFileLineMCD, so the out values are not needed here.
        /// </summary>
        private static void AddFileLine(ref File_MCD.MCD_Data mcd, ref uint ptno, netDxf.Entities.Point p1, netDxf.Entities.Point p2)
        {
            // find whether the points already exist
            // convert the Dxf line to a MCD line
            bool sttrue, endtrue;
            uint startpt, endpt;
            AddFileLineMCD(ref mcd, ref ptno, p1, p2, out sttrue, out endtrue, out startpt, out endpt);
        }

        /// <summary>
        /// Converts a DXF line. Both ends are found or created first, then the line is added to
        /// every layer whose name matches the entity's layer.
        /// </summary>
        private static void AddFileLine(ref File_MCD.MCD_Data mcd, ref uint ptno, netDxf.Entities.Line lines)
        {
            // find whether the points already exist
            // convert the Dxf line to a MCD line
            bool sttrue, endtrue;
            uint startpt, endpt;
            AddFileLineMCD(ref mcd, ref ptno, lines, out sttrue, out endtrue, out startpt, out endpt);

            // add the points to the correct layer
            // find the correct layer
            foreach (File_MCD.MClayer l in mcd.MClayerlist)
            {
                if (l.name == lines.Layer.Name)
                {
                    AddLineToLayer(sttrue, endtrue, startpt, endpt, l);
                }
            }
        }

        /// <summary>
        /// The point lookups ignore the initial startpt 0 and endpt 1. On a match each receives the
        /// found number. Otherwise it is read from ptno right after AddFilePoint(Point), which has
        /// just raised the counter for the new point.
        /// </summary>
        private static void AddFileLineMCD(ref File_MCD.MCD_Data mcd, ref uint ptno, netDxf.Entities.Point p1, netDxf.Entities.Point p2, out bool sttrue, out bool endtrue, out uint startpt, out uint endpt)
        {
            // find whether the points already exist
            sttrue = false;
            endtrue = false;
            startpt = 0;
            endpt = 1;
            
            sttrue = FilePointExists(ref mcd, ref startpt, p1);
            if (!sttrue)
            {
                AddFilePoint(ref mcd, ref ptno, p1);
                startpt = ptno;
            }
            endtrue = FilePointExists(ref mcd, ref endpt, p2);
            if (!endtrue)
            {
                AddFilePoint(ref mcd, ref ptno, p2);
                endpt = ptno;
            }            
            // The line goes onto whichever layer is first in the list. In ConvertDXF this overload
            // is reached only from the face loop, which runs only when faces exist and BREAKLINES
            // has been put at index 0.
            File_MCD.MClayer firstLayer = (File_MCD.MClayer)mcd.MClayerlist[0];
            AddLineToLayer(sttrue, endtrue, startpt, endpt, firstLayer);
        }

        /// <summary>
        /// startpt 0 and endpt 1 tell FilePointExists(Line) which end to test. A match replaces the
        /// selector with the found point number. A miss leaves the selector, which is then set from
        /// ptno once the point is created. The line record itself is added by the caller.
        /// </summary>
        private static void AddFileLineMCD(ref File_MCD.MCD_Data mcd, ref uint ptno, netDxf.Entities.Line lines, out bool sttrue, out bool endtrue, out uint startpt, out uint endpt)
        {
            // find whether the points  already exist
            sttrue = false;
            endtrue = false;
            startpt = 0;
            endpt = 1;
            sttrue = FilePointExists(ref mcd, ref startpt, lines);
            if (!sttrue)
            {
                AddFilePoint(ref mcd, ref ptno, lines, 0);
                startpt = ptno;
            }
            endtrue = FilePointExists(ref mcd, ref endpt, lines);
            if (!endtrue)
            {
                AddFilePoint(ref mcd, ref ptno, lines, 1);
                endpt = ptno;
            }
        }


        /// <summary>
        /// Line records refer to points by number. Only ends created for this line, those whose
        /// sttrue or endtrue flag is false, are added to the layer's point list. Ends found in the
        /// existing list are referenced by number only.
        /// </summary>
        private static File_MCD.MCline AddLineToLayer(bool sttrue, bool endtrue, uint startpt, uint endpt, File_MCD.MClayer l)
        {            
            // create the new line
            File_MCD.MCline newLin = new File_MCD.MCline();
            newLin.from = startpt;
            newLin.topt = endpt;
            l.nlins++;
            l.lines.Add(newLin);
            File_MCD.MCpoint endpt1 = null;
            if (!sttrue)
            {
                endpt1 = new File_MCD.MCpoint();
                endpt1.ptno = startpt;
                l.npts++;
                l.points.Add(endpt1);
            }
            if (!endtrue)
            {
                endpt1 = new File_MCD.MCpoint();
                endpt1.ptno = endpt;
                l.npts++;
                l.points.Add(endpt1);
            }
            return newLin;
        }


        /// <summary>
        /// A circle is stored as an MCarc whose from and topt are both the north point, with the
        /// centre point as centre. Selectors 0 and 1 choose the centre and the north point for the
        /// lookups, and the same variables then hold the point numbers.
        /// </summary>
        private static void AddFileCircle(ref File_MCD.MCD_Data mcd, ref uint ptno, netDxf.Entities.Circle circles)
        {
            // find whether the points already exist
            bool centertrue = false;
            bool extendtrue = false;
            uint centerpt = 0;
            uint extendpt = 1;
            centertrue = FilePointExists(ref mcd, ref centerpt, circles);
            if (!centertrue)
            {
                AddFilePoint(ref mcd, ref ptno, circles, 0);
                centerpt = ptno;
            }
            extendtrue = FilePointExists(ref mcd, ref extendpt, circles);
            if (!extendtrue)
            {
                AddFilePoint(ref mcd, ref ptno, circles, 1);
                extendpt = ptno;
            }

            // add the points to the correct layer
            // find the correct layer
            File_MCD.MCarc newarc = null;
            // The arc is added to every layer whose name matches the circle's layer, and newly
            // created points are referenced from that layer's point list.
            foreach (File_MCD.MClayer l in mcd.MClayerlist)
            {
                if (l.name == circles.Layer.Name)
                {
                    // create the new line
                    newarc = new File_MCD.MCarc();
                    newarc.centre = centerpt;
                    newarc.from = extendpt;
                    newarc.topt = extendpt;
                    l.narcs++;
                    l.arcs.Add(newarc);
                    File_MCD.MCpoint endpt = null;
                    if (!centertrue)
                    {
                        endpt = new File_MCD.MCpoint();
                        endpt.ptno = centerpt;
                        l.npts++;
                        l.points.Add(endpt);
                    }
                    if (!extendtrue)
                    {
                        endpt = new File_MCD.MCpoint();
                        endpt.ptno = extendpt;
                        l.npts++;
                        l.points.Add(endpt);
                    }
                }
            }
        }

        /// <summary>
        /// An arc is stored as three point numbers for centre, start and end, found or created
        /// through selectors 0, 1 and 2.
        /// </summary>
        private static void AddFileArc(ref File_MCD.MCD_Data mcd, ref uint ptno, netDxf.Entities.Arc arcs)
        {
            // find whether the points already exist
            bool centertrue = false;
            bool fromtrue = false;
            bool totrue = false;
            uint centerpt = 0;
            uint frompt = 1;
            uint topt = 2;
            centertrue = FilePointExists(ref mcd, ref centerpt, arcs);
            if (!centertrue)
            {
                AddFilePoint(ref mcd, ref ptno, arcs, 0);
                centerpt = ptno;
            }
            fromtrue = FilePointExists(ref mcd, ref frompt, arcs);
            if (!fromtrue)
            {
                AddFilePoint(ref mcd, ref ptno, arcs, 1);
                frompt = ptno;
            }
            totrue = FilePointExists(ref mcd, ref topt, arcs);
            if (!totrue)
            {
                AddFilePoint(ref mcd, ref ptno, arcs, 2);
                topt = ptno;
            }

            // add the points to the correct layer
            // find the correct layer
            File_MCD.MCarc newarc = null;
            // As for circles, each layer matching the arc's layer name gets the arc and references
            // to any newly created points.
            foreach (File_MCD.MClayer l in mcd.MClayerlist)
            {
                if (l.name == arcs.Layer.Name)
                {
                    // create the new line
                    newarc = new File_MCD.MCarc();
                    newarc.centre = centerpt;
                    newarc.from = frompt;
                    newarc.topt =topt;
                    l.narcs++;
                    l.arcs.Add(newarc);
                    File_MCD.MCpoint endpt = null;
                    if (!centertrue)
                    {
                        endpt = new File_MCD.MCpoint();
                        endpt.ptno = centerpt;
                        l.npts++;
                        l.points.Add(endpt);
                    }
                    if (!fromtrue)
                    {
                        endpt = new File_MCD.MCpoint();
                        endpt.ptno = frompt;
                        l.npts++;
                        l.points.Add(endpt);
                    }
                    if (!totrue)
                    {
                        endpt = new File_MCD.MCpoint();
                        endpt.ptno = topt;
                        l.npts++;
                        l.points.Add(endpt);
                    }
                }
            }
        }


        /// <summary>
        /// Walks the vertices once. Each vertex is found or created as a file point on the
        /// polyline's DXF layer. From the second vertex on, PolylineEntities adds the segment from
        /// the previous vertex onto the pseudo layer l, shaped by the previous vertex's bulge as in
        /// DXF. A closed polyline adds a last segment back to the first vertex, and a code string
        /// recording each segment's kind is stored as text on l after three marker texts.
        /// </summary>
        private static void AddFilePolyline(ref File_MCD.MCD_Data mcd, ref uint ptno, netDxf.Entities.Polyline2D lwps, ref File_MCD.MClayer l)
        {
            bool plStraight = false;
            bool prevStraight = false;
            bool startcirc = false;
            uint prevPt = 0;
            uint lastPt = 0;
            uint currPt = 0;
            uint firstPt = 0;
            uint centrept = 0;
            double bul = 0.0;
            double prevBulge = 0.0;
            double prevE = 0.0;
            double prevN = 0.0;
            double curE, curN;
            double firstE = 0.0;
            double firstN = 0.0;
            File_MCD.MCfilept p1 = null;

            // Segment code string, with one character per segment: 1 for straight, 2 for a
            // positive bulge and 3 for a negative bulge. An open polyline whose three vertices
            // have bulges 0, 0.5 and 0 gives "__PC__12"; closing it appends a 1 for the straight
            // last segment.
            string cont = "__PC__";
            // Vertex points and arc centres go to this layer, the polyline's own DXF layer, not to
            // the pseudo layer.
            File_MCD.MClayer  lys = FindLayer(mcd, lwps.Layer.Name);
            for (int i = 0; i < lwps.Vertexes.Count; i++)
            {
                if (lwps.Vertexes[i].Bulge == 0.0)
                {
                    // straight line
                    plStraight = true;
                    // A straight vertex adds a code here only when a segment to the next vertex
                    // follows it. The last vertex therefore adds nothing here, keeping the code
                    // count equal to the segment count.
                    if (i < lwps.Vertexes.Count - 1) cont += "1";
                    prevPt = (uint)i;
                    // startcirc is true when a file point already lies at this vertex, and prevPt
                    // then holds that point's number.
                    startcirc = FilePointExists(ref mcd, ref prevPt, lwps);
                    curE = lwps.Vertexes[i].Position.X;
                    curN = lwps.Vertexes[i].Position.Y;
                }
                else
                {
                    // arc
                    plStraight = false;
                    // An arc vertex adds its code here only when a segment to the next vertex
                    // follows it, as for straight vertices.
                    if (i < lwps.Vertexes.Count - 1)
                    {
                        if (lwps.Vertexes[i].Bulge > 0.0) cont += "2";
                        else cont += "3";
                    }
                    // 4·atan(bulge) is the arc's included angle in radians, with its sign kept:
                    // bulge 1 gives π, a half circle, and −0.5 gives about −1.85. Straight
                    // vertices leave bul unchanged, but that value is never used for a straight
                    // segment.
                    bul = Math.Atan(lwps.Vertexes[i].Bulge) * 4.0;
                    // prevPt starts as the vertex-index selector and becomes the existing point's
                    // number on a match.
                    prevPt = (uint)i;
                    startcirc = FilePointExists(ref mcd, ref prevPt, lwps);
                    curE = lwps.Vertexes[i].Position.X;
                    curN = lwps.Vertexes[i].Position.Y;
                }
                // lastPt keeps the previous vertex's point number before currPt moves on, so the
                // segment runs from lastPt to currPt.
                lastPt = currPt;
                if (!startcirc)
                {
                    p1 = AddFilePoint(ref mcd, ref ptno, lwps, i);
                    File_MCD.MCpoint endpt = new File_MCD.MCpoint();
                    endpt.ptno = ptno;
                    lys.npts++;
                    lys.points.Add(endpt);
                    // A new vertex point is referenced from the DXF layer's point list, and currPt
                    // takes the number just issued.
                    currPt = ptno;
                }
                else
                {
                    // An existing point is reused, and its number came back through prevPt.
                    currPt = prevPt;
                }

                // if the first point in the polyline then no need to draw anything ...  no line to previous point
                // just note the point number
                if (i > 0)
                {
                    // The segment from vertex i−1 to vertex i takes its shape from vertex i−1,
                    // whose flags and bulge are still in prevStraight and prevBulge at this point.
                    PolylineEntities(ref mcd, ref ptno, lwps, l, prevStraight, ref prevPt, lastPt, ref currPt, ref centrept, prevBulge, prevE, prevN, curE, curN, ref p1, lys);
                }
                else
                {
                    // note the connection information about the last and first point 
                    firstPt = currPt;
                    // The first vertex adds no segment; its number and position are kept for the
                    // closing segment.
                    firstE = curE;
                    firstN = curN;
                }

                // store the entity we just added as the previous one to connect to next time around
                prevStraight = plStraight;
                prevE = curE;
                prevN = curN;
                prevBulge = bul;
            }
            
            // The closing segment's code and shape come from the last vertex, whose values are now
            // in prevStraight and prevBulge. It runs from currPt, the last vertex, to firstPt.
            if (lwps.IsClosed)
            {
                // do the final line that returns to the start point
                if (prevStraight) cont += "1";
                else if (prevBulge > 0.0) cont += "2";
                else cont += "3";

                // firstPt is passed by ref as topt but is only read, as the segment's end.
                PolylineEntities(ref mcd, ref ptno, lwps, l, prevStraight, ref prevPt, currPt, ref firstPt, ref centrept, prevBulge, prevE, prevN, firstE, firstN, ref p1, lys);
            }

            // polyline names are the names of the dxf layers they came from
            // polyline names are non clickable for clicksetsearch 
            File_MCD.MCtext txt;
            // These three marker texts are added without raising ntxts, because the count of 3 set
            // in AddMCLayer(string) already covers them. The third one carries the source DXF
            // layer name after the __PL__ prefix.
            txt = new File_MCD.MCtext();
            txt.str = "__PN__";
            l.texts.Add(txt);
            txt = new File_MCD.MCtext();
            txt.str = "__PT__";
            l.texts.Add(txt);
            txt = new File_MCD.MCtext();
            txt.str = "__PL__" + lwps.Layer.Name;
            l.texts.Add(txt);

            // The code string is split into 60-character pieces like text, and chain is the piece
            // count minus one. A 136-character string gives chain 2 and pieces of 60, 60 and 16. A
            // string that fits in one piece gets chain 0 and texttype 0; otherwise the first piece
            // is typed 512 and the others 1024.
            for (int i = 0; i <= cont.Length / 60; i++)
            {
                txt = new File_MCD.MCtext();
                txt.chain = (ushort)(cont.Length / 60);
                if (i == txt.chain)
                    txt.str = cont.Substring(i * 60);
                else
                    txt.str = cont.Substring(i * 60, 60);

                if (i == 0 && txt.chain == 0) txt.texttype = 0;
                else
                {
                    if (i == 0) txt.texttype = 512;
                    else txt.texttype = 1024;
                }
                l.texts.Add(txt);
                l.ntxts++;
            }
        }

        /// <summary>
        /// Adds one polyline segment, from point frompt to point topt, on layer l. A straight
        /// segment becomes an MCline. An arc segment gets a centre point, found or created and
        /// referenced from layer pt, and an MCarc. pointnum is reused as the lookup output and may
        /// be overwritten, while centrept and fp1 report the centre back to the caller.
        /// </summary>
        private static void PolylineEntities(ref File_MCD.MCD_Data mcd, ref uint ptno, netDxf.Entities.Polyline2D lwps, File_MCD.MClayer l, bool prevstraight, ref uint pointnum, uint frompt, ref uint topt, ref uint centrept, double prevBulge, double prevE, double prevN, double curE, double curN, ref File_MCD.MCfilept fp1, File_MCD.MClayer pt)
        {
            double bul = 0;
            // A straight segment needs no centre, so the method returns before any geometry is
            // computed.
            if (prevstraight)
            {
                // current file segment is a line
                File_MCD.MCline newln = new File_MCD.MCline();
                newln.from = frompt;
                newln.topt = topt;
                l.nlins++;
                l.lines.Add(newln);
                return;
            }

            // need to work out the chord length and bulge to find the centre point of this arc segment
            double chord, bearing;
            // Survey.polar turns the plan difference between the two vertices into a bearing and a
            // chord length.
            Survey.polar(curE - prevE, curN - prevN, out bearing, out chord);
                        
            // Survey.radius takes the included angle and the chord, returns the radius and sets
            // bul. The centre direction is the bearing offset by bul, on the side chosen by the
            // bulge's sign.
            double r = Survey.radius(prevBulge, chord, out bul);
            double ang;
            if (prevBulge < 0) ang = bearing + bul;
            else ang = bearing - bul;
            double offE, offN;
            Survey.coord(ang, r, out offE, out offN);
            // The centre is added at the polyline's elevation unless a point already lies within
            // tolerance, so polyline arcs that share a centre also share one point.
            if (!FilePointExists(ref mcd, ref pointnum, prevE + offE, prevN + offN, (float)lwps.Elevation))
            {
                fp1 = AddFilePoint(ref mcd, ref ptno, lwps, prevE + offE, prevN + offN, (float)lwps.Elevation);
                File_MCD.MCpoint endpt = new File_MCD.MCpoint();
                endpt.ptno = ptno;
                pt.npts++;
                pt.points.Add(endpt);
                centrept = ptno;
            }
            else
            {
                centrept = pointnum;
            }

            // build the arc
            File_MCD.MCarc newarc = new File_MCD.MCarc();
            newarc.centre = centrept;
            // A positive bulge turns counterclockwise in DXF. For a negative bulge the ends are
            // swapped, so every stored arc turns the same way from from to topt.
            if (prevBulge < 0)
            {
                newarc.from = topt;
                newarc.topt = frompt;
            }
            else
            {
                newarc.from = frompt;
                newarc.topt = topt;
            }

            l.narcs++;
            l.arcs.Add(newarc);
            return;
        }




        /// <summary>
        /// Function to convert to a VALRONIA colour from the DXF colour.
        /// </summary>
        /// <param name="color">DXF file colour.</param>
        /// <returns>VALRONIA colour in bitwise format (BGR). e.g. 0x00FF0000 is pure blue</returns>
        public static int AcadColorAciToDrawingColor(int color)
        {
            // Maps an ACI index to a packed integer. The switch sets three components, and the
            // return packs red into bits 16 to 23, green into bits 8 to 15 and result into bits 0
            // to 7. An index outside 0 to 255 makes Convert.ToByte throw OverflowException.
            byte blue = Convert.ToByte(color);
            // GetBytes(0) yields four zero bytes, so all three components start at 0 and any index
            // the switch does not list returns 0.
            byte[] bytes = BitConverter.GetBytes(0);
            if (!BitConverter.IsLittleEndian) Array.Reverse(bytes);
            int result = bytes[2];
            int green = bytes[1];
            int red = bytes[0];
            // following are standard autocad colours rgb values
            switch (color)
            {
                case 0x0000000:
                    result = 0;
                    green = 0;
                    red = 0;
                    break;
                case 0x0000001:
                    result = 255;
                    green = 0;
                    red = 0;
                    break;
                case 0x0000002:
                    result = 255;
                    green = 255;
                    red = 0;
                    break;
                case 0x0000003:
                    result = 0;
                    green = 255;
                    red = 0;
                    break;
                case 0x0000004:
                    result = 0;
                    green = 255;
                    red = 255;
                    break;
                case 0x0000005:
                    result = 0;
                    green = 0;
                    red = 255;
                    break;
                case 0x0000006:
                    result = 255;
                    green = 0;
                    red = 255;
                    break;
                case 0x0000007:
                    result = 255;
                    green = 255;
                    red = 255;
                    break;
                case 0x0000008:
                    result = 65;
                    green = 65;
                    red = 65;
                    break;
                case 0x0000009:
                    result = 128;
                    green = 128;
                    red = 128;
                    break;
                case 0x000000A:
                    result = 255;
                    green = 0;
                    red = 0;
                    break;
                case 0x000000B:
                    result = 255;
                    green = 170;
                    red = 170;
                    break;
                case 0x000000C:
                    result = 189;
                    green = 0;
                    red = 0;
                    break;
                case 0x000000D:
                    result = 189;
                    green = 126;
                    red = 126;
                    break;
                case 0x000000E:
                    result = 129;
                    green = 0;
                    red = 0;
                    break;
                case 0x000000F:
                    result = 129;
                    green = 86;
                    red = 86;
                    break;
                case 0x0000010:
                    result = 104;
                    green = 0;
                    red = 0;
                    break;
                case 0x0000011:
                    result = 104;
                    green = 69;
                    red = 69;
                    break;
                case 0x0000012:
                    result = 79;
                    green = 0;
                    red = 0;
                    break;
                case 0x0000013:
                    result = 79;
                    green = 53;
                    red = 53;
                    break;
                case 0x0000014:
                    result = 255;
                    green = 63;
                    red = 0;
                    break;
                case 0x0000015:
                    result = 255;
                    green = 191;
                    red = 170;
                    break;
                case 0x0000016:
                    result = 189;
                    green = 46;
                    red = 0;
                    break;
                case 0x0000017:
                    result = 189;
                    green = 141;
                    red = 126;
                    break;
                case 0x0000018:
                    result = 129;
                    green = 31;
                    red = 0;
                    break;
                case 0x0000019:
                    result = 129;
                    green = 96;
                    red = 86;
                    break;
                case 0x000001A:
                    result = 104;
                    green = 25;
                    red = 0;
                    break;
                case 0x000001B:
                    result = 104;
                    green = 78;
                    red = 69;
                    break;
                case 0x000001C:
                    result = 79;
                    green = 19;
                    red = 0;
                    break;
                case 0x000001D:
                    result = 79;
                    green = 59;
                    red = 53;
                    break;
                case 0x000001E:
                    result = 255;
                    green = 127;
                    red = 0;
                    break;
                case 0x000001F:
                    result = 255;
                    green = 212;
                    red = 170;
                    break;
                case 0x0000020:
                    result = 189;
                    green = 94;
                    red = 0;
                    break;
                case 0x0000021:
                    result = 189;
                    green = 157;
                    red = 126;
                    break;
                case 0x0000022:
                    result = 129;
                    green = 64;
                    red = 0;
                    break;
                case 0x0000023:
                    result = 129;
                    green = 107;
                    red = 86;
                    break;
                case 0x0000024:
                    result = 104;
                    green = 52;
                    red = 0;
                    break;
                case 0x0000025:
                    result = 104;
                    green = 86;
                    red = 69;
                    break;
                case 0x0000026:
                    result = 79;
                    green = 39;
                    red = 0;
                    break;
                case 0x0000027:
                    result = 79;
                    green = 66;
                    red = 53;
                    break;
                case 0x0000028:
                    result = 255;
                    green = 191;
                    red = 0;
                    break;
                case 0x0000029:
                    result = 255;
                    green = 234;
                    red = 170;
                    break;
                case 0x000002A:
                    result = 189;
                    green = 141;
                    red = 0;
                    break;
                case 0x000002B:
                    result = 189;
                    green = 173;
                    red = 126;
                    break;
                case 0x000002C:
                    result = 129;
                    green = 96;
                    red = 0;
                    break;
                case 0x000002D:
                    result = 129;
                    green = 118;
                    red = 86;
                    break;
                case 0x000002E:
                    result = 104;
                    green = 78;
                    red = 0;
                    break;
                case 0x000002F:
                    result = 104;
                    green = 95;
                    red = 69;
                    break;
                case 0x0000030:
                    result = 79;
                    green = 59;
                    red = 0;
                    break;
                case 0x0000031:
                    result = 79;
                    green = 73;
                    red = 53;
                    break;
                case 0x0000032:
                    result = 255;
                    green = 255;
                    red = 0;
                    break;
                case 0x0000033:
                    result = 255;
                    green = 255;
                    red = 170;
                    break;
                case 0x0000034:
                    result = 189;
                    green = 189;
                    red = 0;
                    break;
                case 0x0000035:
                    result = 189;
                    green = 189;
                    red = 126;
                    break;
                case 0x0000036:
                    result = 129;
                    green = 129;
                    red = 0;
                    break;
                case 0x0000037:
                    result = 129;
                    green = 129;
                    red = 86;
                    break;
                case 0x0000038:
                    result = 104;
                    green = 104;
                    red = 0;
                    break;
                case 0x0000039:
                    result = 104;
                    green = 104;
                    red = 69;
                    break;
                case 0x000003A:
                    result = 79;
                    green = 79;
                    red = 0;
                    break;
                case 0x000003B:
                    result = 79;
                    green = 79;
                    red = 53;
                    break;
                case 0x000003C:
                    result = 191;
                    green = 255;
                    red = 0;
                    break;
                case 0x000003D:
                    result = 234;
                    green = 255;
                    red = 170;
                    break;
                case 0x000003E:
                    result = 141;
                    green = 189;
                    red = 0;
                    break;
                case 0x000003F:
                    result = 173;
                    green = 189;
                    red = 126;
                    break;
                case 0x0000040:
                    result = 96;
                    green = 129;
                    red = 0;
                    break;
                case 0x0000041:
                    result = 118;
                    green = 129;
                    red = 86;
                    break;
                case 0x0000042:
                    result = 78;
                    green = 104;
                    red = 0;
                    break;
                case 0x0000043:
                    result = 95;
                    green = 104;
                    red = 69;
                    break;
                case 0x0000044:
                    result = 59;
                    green = 79;
                    red = 0;
                    break;
                case 0x0000045:
                    result = 73;
                    green = 79;
                    red = 53;
                    break;
                case 0x0000046:
                    result = 127;
                    green = 255;
                    red = 0;
                    break;
                case 0x0000047:
                    result = 212;
                    green = 255;
                    red = 170;
                    break;
                case 0x0000048:
                    result = 94;
                    green = 189;
                    red = 0;
                    break;
                case 0x0000049:
                    result = 157;
                    green = 189;
                    red = 126;
                    break;
                case 0x000004A:
                    result = 64;
                    green = 129;
                    red = 0;
                    break;
                case 0x000004B:
                    result = 107;
                    green = 129;
                    red = 86;
                    break;
                case 0x000004C:
                    result = 52;
                    green = 104;
                    red = 0;
                    break;
                case 0x000004D:
                    result = 86;
                    green = 104;
                    red = 69;
                    break;
                case 0x000004E:
                    result = 39;
                    green = 79;
                    red = 0;
                    break;
                case 0x000004F:
                    result = 66;
                    green = 79;
                    red = 53;
                    break;
                case 0x0000050:
                    result = 63;
                    green = 255;
                    red = 0;
                    break;
                case 0x0000051:
                    result = 191;
                    green = 255;
                    red = 170;
                    break;
                case 0x0000052:
                    result = 46;
                    green = 189;
                    red = 0;
                    break;
                case 0x0000053:
                    result = 141;
                    green = 189;
                    red = 126;
                    break;
                case 0x0000054:
                    result = 31;
                    green = 129;
                    red = 0;
                    break;
                case 0x0000055:
                    result = 96;
                    green = 129;
                    red = 86;
                    break;
                case 0x0000056:
                    result = 25;
                    green = 104;
                    red = 0;
                    break;
                case 0x0000057:
                    result = 78;
                    green = 104;
                    red = 69;
                    break;
                case 0x0000058:
                    result = 19;
                    green = 79;
                    red = 0;
                    break;
                case 0x0000059:
                    result = 59;
                    green = 79;
                    red = 53;
                    break;
                case 0x000005A:
                    result = 0;
                    green = 255;
                    red = 0;
                    break;
                case 0x000005B:
                    result = 170;
                    green = 255;
                    red = 170;
                    break;
                case 0x000005C:
                    result = 0;
                    green = 189;
                    red = 0;
                    break;
                case 0x000005D:
                    result = 126;
                    green = 189;
                    red = 126;
                    break;
                case 0x000005E:
                    result = 0;
                    green = 129;
                    red = 0;
                    break;
                case 0x000005F:
                    result = 86;
                    green = 129;
                    red = 86;
                    break;
                case 0x0000060:
                    result = 0;
                    green = 104;
                    red = 0;
                    break;
                case 0x0000061:
                    result = 69;
                    green = 104;
                    red = 69;
                    break;
                case 0x0000062:
                    result = 0;
                    green = 79;
                    red = 0;
                    break;
                case 0x0000063:
                    result = 53;
                    green = 79;
                    red = 53;
                    break;
                case 0x0000064:
                    result = 0;
                    green = 255;
                    red = 63;
                    break;
                case 0x0000065:
                    result = 170;
                    green = 255;
                    red = 191;
                    break;
                case 0x0000066:
                    result = 0;
                    green = 189;
                    red = 46;
                    break;
                case 0x0000067:
                    result = 126;
                    green = 189;
                    red = 141;
                    break;
                case 0x0000068:
                    result = 0;
                    green = 129;
                    red = 31;
                    break;
                case 0x0000069:
                    result = 86;
                    green = 129;
                    red = 96;
                    break;
                case 0x000006A:
                    result = 0;
                    green = 104;
                    red = 25;
                    break;
                case 0x000006B:
                    result = 69;
                    green = 104;
                    red = 78;
                    break;
                case 0x000006C:
                    result = 0;
                    green = 79;
                    red = 19;
                    break;
                case 0x000006D:
                    result = 53;
                    green = 79;
                    red = 59;
                    break;
                case 0x000006E:
                    result = 0;
                    green = 255;
                    red = 127;
                    break;
                case 0x000006F:
                    result = 170;
                    green = 255;
                    red = 212;
                    break;
                case 0x0000070:
                    result = 0;
                    green = 189;
                    red = 94;
                    break;
                case 0x0000071:
                    result = 126;
                    green = 189;
                    red = 157;
                    break;
                case 0x0000072:
                    result = 0;
                    green = 129;
                    red = 64;
                    break;
                case 0x0000073:
                    result = 86;
                    green = 129;
                    red = 107;
                    break;
                case 0x0000074:
                    result = 0;
                    green = 104;
                    red = 52;
                    break;
                case 0x0000075:
                    result = 69;
                    green = 104;
                    red = 86;
                    break;
                case 0x0000076:
                    result = 0;
                    green = 79;
                    red = 39;
                    break;
                case 0x0000077:
                    result = 53;
                    green = 79;
                    red = 66;
                    break;
                case 0x0000078:
                    result = 0;
                    green = 255;
                    red = 191;
                    break;
                case 0x0000079:
                    result = 170;
                    green = 255;
                    red = 234;
                    break;
                case 0x000007A:
                    result = 0;
                    green = 189;
                    red = 141;
                    break;
                case 0x000007B:
                    result = 126;
                    green = 189;
                    red = 173;
                    break;
                case 0x000007C:
                    result = 0;
                    green = 129;
                    red = 96;
                    break;
                case 0x000007D:
                    result = 86;
                    green = 129;
                    red = 118;
                    break;
                case 0x000007E:
                    result = 0;
                    green = 104;
                    red = 78;
                    break;
                case 0x000007F:
                    result = 69;
                    green = 104;
                    red = 95;
                    break;
                case 0x0000080:
                    result = 0;
                    green = 79;
                    red = 59;
                    break;
                case 0x0000081:
                    result = 53;
                    green = 79;
                    red = 73;
                    break;
                case 0x0000082:
                    result = 0;
                    green = 255;
                    red = 255;
                    break;
                case 0x0000083:
                    result = 170;
                    green = 255;
                    red = 255;
                    break;
                case 0x0000084:
                    result = 0;
                    green = 189;
                    red = 189;
                    break;
                case 0x0000085:
                    result = 126;
                    green = 189;
                    red = 189;
                    break;
                case 0x0000086:
                    result = 0;
                    green = 129;
                    red = 129;
                    break;
                case 0x0000087:
                    result = 86;
                    green = 129;
                    red = 129;
                    break;
                case 0x0000088:
                    result = 0;
                    green = 104;
                    red = 104;
                    break;
                case 0x0000089:
                    result = 69;
                    green = 104;
                    red = 104;
                    break;
                case 0x000008A:
                    result = 0;
                    green = 79;
                    red = 79;
                    break;
                case 0x000008B:
                    result = 53;
                    green = 79;
                    red = 79;
                    break;
                case 0x000008C:
                    result = 0;
                    green = 191;
                    red = 255;
                    break;
                case 0x000008D:
                    result = 170;
                    green = 234;
                    red = 255;
                    break;
                case 0x000008E:
                    result = 0;
                    green = 141;
                    red = 189;
                    break;
                case 0x000008F:
                    result = 126;
                    green = 173;
                    red = 189;
                    break;
                case 0x0000090:
                    result = 0;
                    green = 96;
                    red = 129;
                    break;
                case 0x0000091:
                    result = 86;
                    green = 118;
                    red = 129;
                    break;
                case 0x0000092:
                    result = 0;
                    green = 78;
                    red = 104;
                    break;
                case 0x0000093:
                    result = 69;
                    green = 95;
                    red = 104;
                    break;
                case 0x0000094:
                    result = 0;
                    green = 59;
                    red = 79;
                    break;
                case 0x0000095:
                    result = 53;
                    green = 73;
                    red = 79;
                    break;
                case 0x0000096:
                    result = 0;
                    green = 127;
                    red = 255;
                    break;
                case 0x0000097:
                    result = 170;
                    green = 212;
                    red = 255;
                    break;
                case 0x0000098:
                    result = 0;
                    green = 94;
                    red = 189;
                    break;
                case 0x0000099:
                    result = 126;
                    green = 157;
                    red = 189;
                    break;
                case 0x000009A:
                    result = 0;
                    green = 64;
                    red = 129;
                    break;
                case 0x000009B:
                    result = 86;
                    green = 107;
                    red = 129;
                    break;
                case 0x000009C:
                    result = 0;
                    green = 52;
                    red = 104;
                    break;
                case 0x000009D:
                    result = 69;
                    green = 86;
                    red = 104;
                    break;
                case 0x000009E:
                    result = 0;
                    green = 39;
                    red = 79;
                    break;
                case 0x000009F:
                    result = 53;
                    green = 66;
                    red = 79;
                    break;
                case 0x00000A0:
                    result = 0;
                    green = 63;
                    red = 255;
                    break;
                case 0x00000A1:
                    result = 170;
                    green = 191;
                    red = 255;
                    break;
                case 0x00000A2:
                    result = 0;
                    green = 46;
                    red = 189;
                    break;
                case 0x00000A3:
                    result = 126;
                    green = 141;
                    red = 189;
                    break;
                case 0x00000A4:
                    result = 0;
                    green = 31;
                    red = 129;
                    break;
                case 0x00000A5:
                    result = 86;
                    green = 96;
                    red = 129;
                    break;
                case 0x00000A6:
                    result = 0;
                    green = 25;
                    red = 104;
                    break;
                case 0x00000A7:
                    result = 69;
                    green = 78;
                    red = 104;
                    break;
                case 0x00000A8:
                    result = 0;
                    green = 19;
                    red = 79;
                    break;
                case 0x00000A9:
                    result = 53;
                    green = 59;
                    red = 79;
                    break;
                case 0x00000AA:
                    result = 0;
                    green = 0;
                    red = 255;
                    break;
                case 0x00000AB:
                    result = 170;
                    green = 170;
                    red = 255;
                    break;
                case 0x00000AC:
                    result = 0;
                    green = 0;
                    red = 189;
                    break;
                case 0x00000AD:
                    result = 126;
                    green = 126;
                    red = 189;
                    break;
                case 0x00000AE:
                    result = 0;
                    green = 0;
                    red = 129;
                    break;
                case 0x00000AF:
                    result = 86;
                    green = 86;
                    red = 129;
                    break;
                case 0x00000B0:
                    result = 0;
                    green = 0;
                    red = 104;
                    break;
                case 0x00000B1:
                    result = 69;
                    green = 69;
                    red = 104;
                    break;
                case 0x00000B2:
                    result = 0;
                    green = 0;
                    red = 79;
                    break;
                case 0x00000B3:
                    result = 53;
                    green = 53;
                    red = 79;
                    break;
                case 0x00000B4:
                    result = 63;
                    green = 0;
                    red = 255;
                    break;
                case 0x00000B5:
                    result = 191;
                    green = 170;
                    red = 255;
                    break;
                case 0x00000B6:
                    result = 46;
                    green = 0;
                    red = 189;
                    break;
                case 0x00000B7:
                    result = 141;
                    green = 126;
                    red = 189;
                    break;
                case 0x00000B8:
                    result = 31;
                    green = 0;
                    red = 129;
                    break;
                case 0x00000B9:
                    result = 96;
                    green = 86;
                    red = 129;
                    break;
                case 0x00000BA:
                    result = 25;
                    green = 0;
                    red = 104;
                    break;
                case 0x00000BB:
                    result = 78;
                    green = 69;
                    red = 104;
                    break;
                case 0x00000BC:
                    result = 19;
                    green = 0;
                    red = 79;
                    break;
                case 0x00000BD:
                    result = 59;
                    green = 53;
                    red = 79;
                    break;
                case 0x00000BE:
                    result = 127;
                    green = 0;
                    red = 255;
                    break;
                case 0x00000BF:
                    result = 212;
                    green = 170;
                    red = 255;
                    break;
                case 0x00000C0:
                    result = 94;
                    green = 0;
                    red = 189;
                    break;
                case 0x00000C1:
                    result = 157;
                    green = 126;
                    red = 189;
                    break;
                case 0x00000C2:
                    result = 64;
                    green = 0;
                    red = 129;
                    break;
                case 0x00000C3:
                    result = 107;
                    green = 86;
                    red = 129;
                    break;
                case 0x00000C4:
                    result = 52;
                    green = 0;
                    red = 104;
                    break;
                case 0x00000C5:
                    result = 86;
                    green = 69;
                    red = 104;
                    break;
                case 0x00000C6:
                    result = 39;
                    green = 0;
                    red = 79;
                    break;
                case 0x00000C7:
                    result = 66;
                    green = 53;
                    red = 79;
                    break;
                case 0x00000C8:
                    result = 191;
                    green = 0;
                    red = 255;
                    break;
                case 0x00000C9:
                    result = 234;
                    green = 170;
                    red = 255;
                    break;
                case 0x00000CA:
                    result = 141;
                    green = 0;
                    red = 189;
                    break;
                case 0x00000CB:
                    result = 173;
                    green = 126;
                    red = 189;
                    break;
                case 0x00000CC:
                    result = 96;
                    green = 0;
                    red = 129;
                    break;
                case 0x00000CD:
                    result = 118;
                    green = 86;
                    red = 129;
                    break;
                case 0x00000CE:
                    result = 78;
                    green = 0;
                    red = 104;
                    break;
                case 0x00000CF:
                    result = 95;
                    green = 69;
                    red = 104;
                    break;
                case 0x00000D0:
                    result = 59;
                    green = 0;
                    red = 79;
                    break;
                case 0x00000D1:
                    result = 73;
                    green = 53;
                    red = 79;
                    break;
                case 0x00000D2:
                    result = 255;
                    green = 0;
                    red = 255;
                    break;
                case 0x00000D3:
                    result = 255;
                    green = 170;
                    red = 255;
                    break;
                case 0x00000D4:
                    result = 189;
                    green = 0;
                    red = 189;
                    break;
                case 0x00000D5:
                    result = 189;
                    green = 126;
                    red = 189;
                    break;
                case 0x00000D6:
                    result = 129;
                    green = 0;
                    red = 129;
                    break;
                case 0x00000D7:
                    result = 129;
                    green = 86;
                    red = 129;
                    break;
                case 0x00000D8:
                    result = 104;
                    green = 0;
                    red = 104;
                    break;
                case 0x00000D9:
                    result = 104;
                    green = 69;
                    red = 104;
                    break;
                case 0x00000DA:
                    result = 79;
                    green = 0;
                    red = 79;
                    break;
                case 0x00000DB:
                    result = 79;
                    green = 53;
                    red = 79;
                    break;
                case 0x00000DC:
                    result = 255;
                    green = 0;
                    red = 191;
                    break;
                case 0x00000DD:
                    result = 255;
                    green = 170;
                    red = 234;
                    break;
                case 0x00000DE:
                    result = 189;
                    green = 0;
                    red = 141;
                    break;
                case 0x00000DF:
                    result = 189;
                    green = 126;
                    red = 173;
                    break;
                case 0x00000E0:
                    result = 129;
                    green = 0;
                    red = 96;
                    break;
                case 0x00000E1:
                    result = 129;
                    green = 86;
                    red = 118;
                    break;
                case 0x00000E2:
                    result = 104;
                    green = 0;
                    red = 78;
                    break;
                case 0x00000E3:
                    result = 104;
                    green = 69;
                    red = 95;
                    break;
                case 0x00000E4:
                    result = 79;
                    green = 0;
                    red = 59;
                    break;
                case 0x00000E5:
                    result = 79;
                    green = 53;
                    red = 73;
                    break;
                case 0x00000E6:
                    result = 255;
                    green = 0;
                    red = 127;
                    break;
                case 0x00000E7:
                    result = 255;
                    green = 170;
                    red = 212;
                    break;
                case 0x00000E8:
                    result = 189;
                    green = 0;
                    red = 94;
                    break;
                case 0x00000E9:
                    result = 189;
                    green = 126;
                    red = 157;
                    break;
                case 0x00000EA:
                    result = 129;
                    green = 0;
                    red = 64;
                    break;
                case 0x00000EB:
                    result = 129;
                    green = 86;
                    red = 107;
                    break;
                case 0x00000EC:
                    result = 104;
                    green = 0;
                    red = 52;
                    break;
                case 0x00000ED:
                    result = 104;
                    green = 69;
                    red = 86;
                    break;
                case 0x00000EE:
                    result = 79;
                    green = 0;
                    red = 39;
                    break;
                case 0x00000EF:
                    result = 79;
                    green = 53;
                    red = 66;
                    break;
                case 0x00000F0:
                    result = 255;
                    green = 0;
                    red = 63;
                    break;
                case 0x00000F1:
                    result = 255;
                    green = 170;
                    red = 191;
                    break;
                case 0x00000F2:
                    result = 189;
                    green = 0;
                    red = 46;
                    break;
                case 0x00000F3:
                    result = 189;
                    green = 126;
                    red = 141;
                    break;
                case 0x00000F4:
                    result = 129;
                    green = 0;
                    red = 31;
                    break;
                case 0x00000F5:
                    result = 129;
                    green = 86;
                    red = 96;
                    break;
                case 0x00000F6:
                    result = 104;
                    green = 0;
                    red = 25;
                    break;
                case 0x00000F7:
                    result = 104;
                    green = 69;
                    red = 78;
                    break;
                case 0x00000F8:
                    result = 79;
                    green = 0;
                    red = 19;
                    break;
                case 0x00000F9:
                    result = 79;
                    green = 53;
                    red = 59;
                    break;
                case 0x00000FA:
                    result = 51;
                    green = 51;
                    red = 51;
                    break;
                case 0x00000FB:
                    result = 80;
                    green = 80;
                    red = 80;
                    break;
                case 0x00000FC:
                    result = 105;
                    green = 105;
                    red = 105;
                    break;
                case 0x00000FD:
                    result = 130;
                    green = 130;
                    red = 130;
                    break;
                case 0x00000FE:
                    result = 190;
                    green = 190;
                    red = 190;
                    break;
                case 0x00000FF:
                    result = 255;
                    green = 255;
                    red = 255;
                    break;
            }

            // Each component is at most 255, so the sum fits in 24 bits; components 1, 2 and 3
            // would pack as 1·65536 + 2·256 + 3 = 66051.
            return red * 256 * 256 + green * 256 + result;
        }

        /// <summary>
        /// Plan-position value used by the Delaunay check. Equals compares X and Y within 1e-9 and
        /// ignores Z, so two points at the same plan position but different heights count as equal.
        /// </summary>
        public struct Point : IEquatable<Point>
        {
            public double X, Y, Z;

            public bool Equals(Point other)
            {
                return Math.Abs(X - other.X) < 1e-9 && Math.Abs(Y - other.Y) < 1e-9;
            }
        }

        // Check if a given point set is Delaunay compliant.
        public class DelaunayChecker
        {
            // Tolerance for floating-point comparisons
            private const double Tolerance = 1e-9;

            /// <summary>
            /// Calculates the squared distance between two points.
            /// </summary>
            private static double DistanceSq(Point p1, Point p2)
            {
                // Plan distance only; Z is not used.
                return (p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y);
            }

            /// <summary>
            /// Computes the circumcenter of a triangle defined by three points.
            /// Returns a tuple containing the center point, its squared radius and whether the triangle is degenerate.
            /// </summary>
            private (Point, double, bool) GetCircumcircle(Point p1, Point p2, Point p3)
            {
                // D is twice the signed cross product of the triangle's edges and is zero when the
                // three points are collinear. For (0,0), (2,0) and (0,2): D = 2·(0 + 2·2 + 0) = 8.
                double D = 2 * (p1.X * (p2.Y - p3.Y) + p2.X * (p3.Y - p1.Y) + p3.X * (p1.Y - p2.Y));

                // The absolute 1e-9 threshold treats near-collinear triangles as degenerate and
                // returns a zero centre and radius with the flag set.
                if (Math.Abs(D) < Tolerance)
                {
                    return (new Point(), 0, true);
                }

                double p1SqDist = p1.X * p1.X + p1.Y * p1.Y;
                double p2SqDist = p2.X * p2.X + p2.Y * p2.Y;
                double p3SqDist = p3.X * p3.X + p3.Y * p3.Y;

                // Continuing the example, the squared norms are 0, 4 and 4, so cx = (4·2)/8 = 1
                // and cy = (4·2)/8 = 1. The centre is (1, 1) and the squared radius is 2.
                double cx = (p1SqDist * (p2.Y - p3.Y) + p2SqDist * (p3.Y - p1.Y) + p3SqDist * (p1.Y - p2.Y)) / D;
                double cy = (p1SqDist * (p3.X - p2.X) + p2SqDist * (p1.X - p3.X) + p3SqDist * (p2.X - p1.X)) / D;

                var center = new Point { X = cx, Y = cy };
                double squaredRadius = DistanceSq(center, p1);

                return (center, squaredRadius, false);
            }

            /// <summary>
            /// Checks if a given triangle is a Delaunay triangle relative to a set of points.
            /// </summary>
            public bool IsDelaunayTriangle(Point p1, Point p2, Point p3, System.Collections.Generic.IEnumerable<Point> P)
            {
                // A degenerate triangle returns false, so ConvertDXF also adds the edges of
                // collinear faces as lines.
                var (center, circleSq, degenerate) = GetCircumcircle(p1, p2, p3);

                if (degenerate)
                {
                    return false; // Triangle is degenerate, not a Delaunay triangle
                }

                double radiusSq = circleSq;

                // The vertices, and any point equal to one of them in plan within 1e-9, are
                // skipped. With the circle above, (1, 1.5) is 0.25 from the centre and fails the
                // triangle. (2, 2) is exactly 2 away and does not, because the tolerance is
                // subtracted from the radius.
                foreach (var p in P)
                {
                    // A triangle fails if any other point is strictly inside its circumcircle.
                    if (!p.Equals(p1) && !p.Equals(p2) && !p.Equals(p3))
                    {
                        double distSq = DistanceSq(p, center);
                        if (distSq < radiusSq - Tolerance)
                        {
                            return false;
                        }
                    }
                }
                // Every other point lies outside or on the circumcircle.
                return true;
            }
        }
    }
}
