/*
 * Builds a preview of clipboard content that follows the mouse until it is placed. TrackerStart
 * reads the clipboard string and parses it as LandXML when it can, turning its points, visible
 * field notes and polyline lines and arcs into guide entities. If it cannot, it falls back to a
 * single text entity for plain text. While building the guides it widens the tracker's extents,
 * then adds a rectangle outlining them and records the rectangle's location in StartVector.
 * TrackerUpdate then shifts every guide by the mouse movement since the previous update, so
 * TrackerStart must run first to fill the guides and set StartVector.
 */
using System;
using System.Collections.Generic;
using JaltaRa;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TrackerPasteData : TrackerBase
    {
        // to accumulate the left bottom and right top points of bounding box
        private VectorPathBase CurrentOutlineV;

        /// <summary>
        /// Last position the guides were moved to; each TrackerUpdate moves them by the difference
        /// from it. When null, the first update starts from the mouse position and so moves
        /// nothing.
        /// </summary>
        private PointD StartVector;

        Dictionary<long, bool> usedEntities = new Dictionary<long, bool>();

        /// <summary>
        /// Constructor
        /// </summary>
        public TrackerPasteData()
            : base()
        {
        }

        /// <summary>
        /// capture clipboard when tracker is initialised
        /// </summary>
        /// <param name="drawArea">DrawAreaControl object</param>
        /// <remarks>
        /// GuideEntities: texts, images, points, lines and arcs of the clipboard data
        /// CurrentOutlineV: accumulates the left bottom and right top points of the bounding box drawn as a rectangle
        /// StartVector: the rectangle location, updated in TrackerUpdate() to move the guide entities
        /// </remarks>
        public override void TrackerStart(DrawAreaControl drawArea)
        {
            base.TrackerStart(drawArea);
            // Clears guides and extents left from a previous paste, so the outline only covers
            // this clipboard content.
            TrackerClearGuideEntities();
            SetInitialExtents();
            usedEntities.Clear();
            this.CurrentOutlineV = null;

            string clip = drawArea.ClipMng.GetClipString();
            // An empty clipboard leaves no guides and CurrentOutlineV null, so no outline
            // rectangle is added and StartVector keeps whatever value it already had.
            if (string.IsNullOrEmpty(clip))
            {
                return;
            }

            File_MCD.LX.LandXMLManager LMngr = new File_MCD.LX.LandXMLManager(this.App.PgmSet);
            File_MCD.LX.LandXML lxD = null;
            if (LMngr != null)
            {
                // A null result sends the clipboard string to the plain-text branch below.
                lxD = LMngr.OpenLandXMLString(clip);
            }

            System.Collections.ArrayList al = new System.Collections.ArrayList();

            // Plain text: one DrawText holding the whole clipboard string is placed at the last
            // mouse world position, with size 2.5 and angle 90. The outline starts empty and later
            // gets only the extents corners, taken from the text's handles once its screen
            // coordinates are reloaded.
            if (lxD == null)
            {
                // put normal text
                this.CurrentOutlineV = new VectorPathBase();
                JaltaRa.PointW pW = drawArea.DcmMng.LastMouseWorldPoint;
                DrawText dt = new DrawText(drawArea, pW.e, pW.n, clip, 2.5F, 90F, "");
                dt.Invalidate(drawArea);
                GuideEntities.Add(dt);
            }
            else
            {
                lxD.GetUnitManager();
                string defaultCode = App.PgmSet.DefaultStringPointCode;
                System.Collections.ArrayList arrstDssD = null;
                System.Collections.ArrayList arrDss = null;

                // Points and plan features are both read with the program's default string point
                // code passed in.
                arrstDssD = LMngr.GetLxCgPointsForPaste(defaultCode, true);
                arrDss = LMngr.GetLxPlanFeaturesData(defaultCode);

                // Each pasted point becomes a DrawPoint guide, an outline node and an extents
                // sample.
                if (arrstDssD != null && arrstDssD.Count > 0)
                {
                    this.CurrentOutlineV = new VectorPathBase();
                    this.CurrentOutlineV.AddNodes(arrstDssD);
                    foreach (PointD pD in arrstDssD)
                    {
                        SetExtents(pD);
                        DrawPoint dP = new DrawPoint(drawArea, pD.X, pD.Y, 0, "");
                        GuideEntities.Add(dP);
                    }
                }

                if (arrDss != null)
                {
                    // Created here too when no points came back, so features alone still get an
                    // outline.
                    if (this.CurrentOutlineV == null)
                    {
                        this.CurrentOutlineV = new VectorPathBase();
                    }

                    foreach (object obj in arrDss)
                    {
                        // Features are skipped; only field notes and polylines produce guides.
                        if (obj.GetType() == typeof(Feature))
                        {
                            continue;
                        }
                        else if (obj.GetType() == typeof(FieldNote))
                        {
                            FieldNote fN = (FieldNote)obj;
                            // Hidden field notes add nothing. Visible ones add their insert point
                            // to al, which later becomes part of the outline.
                            if (fN.visible)
                            {
                                al.Add(fN.InsertPoint);
                                if (fN.IsImage)
                                {
                                    DrawImage dImg = new DrawImage(drawArea, fN);
                                    dImg.SetPrimaryImage(App.Images.Items(), fN.Text, drawArea.DocMng == null ? "" : drawArea.DocMng.FileName);
                                    dImg.Invalidate(drawArea);

                                    GuideEntities.Add(dImg);

                                    // Handles 1, 3, 5 and 7 of the image are sampled to widen the
                                    // extents.
                                    SetExtents(dImg.GetHandleD(1));
                                    SetExtents(dImg.GetHandleD(3));
                                    SetExtents(dImg.GetHandleD(5));
                                    SetExtents(dImg.GetHandleD(7));
                                }
                                else
                                {
                                    // Text extents are not taken here; they are read after all
                                    // guides exist, once screen coordinates have been reloaded.
                                    DrawText dt = new DrawText(drawArea, fN);
                                    dt.Invalidate(drawArea);
                                    GuideEntities.Add(dt);
                                }
                            }
                            continue;
                        }
                        else if (obj.GetType() == typeof(Polyline))
                        {
                            System.Collections.Generic.List<CoordinateGeometry> lstCGs = ((Polyline)obj).Geometry;
                            foreach (CoordinateGeometry cg in lstCGs)
                            {
                                // Geometry is matched by its type name; entries that are neither
                                // DrawLine nor Draw2PointArc add no guide, and line segments add
                                // no extents.
                                if (cg.Type == "DrawLine")
                                {
                                    GuideEntities.Add(new DrawLine(drawArea, cg.fromD, cg.toD));
                                }
                                else if (cg.Type == "Draw2PointArc")
                                {
                                    // An arc type of "ccw" maps to Tool.CCW; any other value, null
                                    // included, gives Tool.CW.
                                    char clockwise = (cg.ArcType == "ccw") ? Tool.CCW : Tool.CW;
                                    Draw2PointArc d2p = new Draw2PointArc(drawArea, cg.fromD, cg.toD, cg.ceD, (uint[])null, clockwise);
                                    GuideEntities.Add(d2p);

                                    // Arc handles from 5 upward are sampled into the extents until
                                    // GetHandleD returns null, with at most 72 handles (5 to 76).
                                    for (int i = 5; i < 77; i++)
                                    {
                                        PointD p = d2p.GetHandleD(i);
                                        if (p == null)
                                        {
                                            break;
                                        }
                                        SetExtents(p);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // A graphics object is needed so each DrawText can recompute its screen coordinates
            // before its handles 1, 3, 5 and 7 are read. This covers the plain-text guide as well
            // as field note texts.
            using (Base.Drawing.GraphicsObject g = drawArea.CreateGraphicsObject())
            {
                foreach (Entity b in GuideEntities)
                {
                    if (b.GetType() == typeof(DrawText))
                    {
                        ((DrawText)b).ReloadScreenCoordinates(g, drawArea.DcmMng, true);
                        SetExtents(b.GetHandleD(1));
                        SetExtents(b.GetHandleD(3));
                        SetExtents(b.GetHandleD(5));
                        SetExtents(b.GetHandleD(7));
                    }
                }
            }
            if (this.CurrentOutlineV != null)
            {
                // The outline is built from the field note insert points plus the bottom-left and
                // top-right extents, so the rectangle spans every sampled guide.
                al.Add(ExtentsBL);
                al.Add(ExtentsTR);
                CurrentOutlineV.AddNodes(al);
                if (CurrentOutlineV.Count > 0)
                {
                    CurrentOutlineV.UpdateExtents();
                    GuideEntities.Add(new DrawRectangle(drawArea, CurrentOutlineV));
                    // StartVector is set to the rectangle's location, so the first TrackerUpdate
                    // moves all guides from there to the mouse.
                    this.StartVector = CurrentOutlineV.GetRectangleLocation();
                }
            }
        }

        /// <summary>
        /// The Track() event handler.
        /// </summary>
        /// <param name="drawArea">DrawAreaControl object the tracker is attached to.</param>
        /// <param name="handle">the tracker handle being moved</param>
        /// <param name="x">The new tracker x position.</param>
        /// <param name="y">The new tracker y position.</param>
        public override void TrackerUpdate(DrawAreaControl drawArea, int handle, double x, double y)
        {
            if (this.StartVector == null)
            {
                this.StartVector = new JaltaRa.PointD(x, y);
            }

            // The move is the new position minus StartVector, since (S - x) * -1 = x - S. With
            // StartVector (100, 50) and the mouse at (103, 48), every guide moves by (3, -2).
            JaltaRa.PointD newStartVector = new JaltaRa.PointD(this.StartVector);
            newStartVector.X = (newStartVector.X - x) * -1;
            newStartVector.Y = (newStartVector.Y - y) * -1;
            foreach (Entity entity in this.GuideEntities)
            {
                entity.Move(newStartVector.X, newStartVector.Y);
            }

            // StartVector is updated only after the move, so the next update moves by the step
            // since this one rather than from the start.
            this.StartVector.Copy(x, y);
            base.TrackerUpdate(drawArea, handle, x, y);
        }

    }
}
