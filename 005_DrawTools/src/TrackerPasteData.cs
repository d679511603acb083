/*
 * Turns the clipboard contents into a preview made of guide entities, which then follows the
 * cursor until placed. TrackerStart reads the clip string. If no LandXML object comes back, the
 * string becomes one text entity at the last mouse world point. Otherwise points, visible field
 * notes (images or texts) and polyline lines and arcs become guides, and each one grows the
 * extents. Text extents are added once screen coordinates are reloaded, and a rectangle built over
 * the extents becomes the outline and the starting location. TrackerUpdate moves every guide by
 * the step from StartVector to the cursor and then stores the cursor, so the moves add up step by
 * step.
 */
using Base.Drawing;
using System;
using System.Collections;
using System.Collections.Generic;
using JaltaRa;

namespace DrawTools
    {
    public class TrackerPasteData : TrackerBase
        {
        /// <summary>
        /// Nodes whose extents give the preview's bounding rectangle; it stays null on an empty
        /// clipboard, so no rectangle is drawn then.
        /// </summary>
        private VectorPathBase CurrentOutlineV = null;

        public TrackerPasteData()
            {
            }

        /// <summary>
        /// Origin of the next incremental move: the rectangle location after TrackerStart, or else
        /// the first cursor position seen by TrackerUpdate.
        /// </summary>
        JaltaRa.PointD StartVector;

        System.Collections.Generic.Dictionary<long, bool> usedEntities = new System.Collections.Generic.Dictionary<long, bool>();

        public override void TrackerStart(DrawAreaControl drawArea)
            {
            base.TrackerStart(drawArea);
            // Clears guides, extents and outline from any previous paste so they don't carry into
            // this preview.
            TrackerClearGuideEntities();

            SetInitialExtents();
            usedEntities.Clear();
            CurrentOutlineV = null;

            string line = drawArea.ClipMng.GetClipString();
            // An empty clipboard leaves no guides, so later updates have nothing to move.
            if (string.IsNullOrEmpty(line))
                return;

            var LANDXMLmanager = new File_MCD.LX.LandXMLManager(App.PgmSet);
            File_MCD.LX.LandXML land = null;
            if (LANDXMLmanager != null)
                land = LANDXMLmanager.OpenLandXMLString(line);

            ArrayList WFSfeatures = new ArrayList();

            // Plain-text fallback: the outline starts empty, and its rectangle comes only from the
            // text's extents, which are added in the loop further down.
            if (land == null)
                {
                CurrentOutlineV = new VectorPathBase();
                JaltaRa.PointW pt = drawArea.DcmMng.LastMouseWorldPoint;

                DrawText text = new DrawText(drawArea, pt.e, pt.n, line, 2.5f, 90, "");
                text.Invalidate(drawArea);

                GuideEntities.Add(text);
                }
            else
                {
                land.GetUnitManager();

                string plancode = App.PgmSet.DefaultStringPointCode;

                ArrayList ps = null;
                ArrayList fs = null;

                    // Both queries use the program's default string point code.
                    ps = LANDXMLmanager.GetLxCgPointsForPaste(plancode, true);
                    fs = LANDXMLmanager.GetLxPlanFeaturesData(plancode);

                // Each pasted point becomes an outline node, extends the extents and is shown as a
                // DrawPoint guide.
                if (ps != null && ps.Count > 0)
                    {
                    CurrentOutlineV = new VectorPathBase();
                    CurrentOutlineV.AddNodes(ps);
                    
                    foreach (JaltaRa.PointD pt in ps)
                        {
                        SetExtents(pt);
                        GuideEntities.Add(new DrawPoint(drawArea, pt.X, pt.Y, 0, ""));
                        }
                    }

                if (fs != null)
                    {
                    // The outline is created even when there were no points, so features alone can
                    // still produce the bounding rectangle.
                    if (CurrentOutlineV == null)
                        CurrentOutlineV = new VectorPathBase();
                    foreach (object feat in fs)
                        {
                        if (feat.GetType() == typeof(Feature))
                            {
                            }
                        else if (feat.GetType() == typeof(FieldNote))
                            {
                            FieldNote fn = (FieldNote)feat;
                            // Hidden field notes are left out entirely; a visible one also adds
                            // its insert point to the outline nodes.
                            if (fn.visible)
                                {
                                WFSfeatures.Add(fn.InsertPoint);
                                if (fn.IsImage)
                                    {
                                    DrawImage gr = new DrawImage(drawArea, fn);
                                    gr.SetPrimaryImage(App.Images.Items(), fn.Text, drawArea.DocMng == null ? "" : drawArea.DocMng.FileName);
                                    gr.Invalidate(drawArea);

                                    GuideEntities.Add(gr);
                                    // Image extents are taken from handles 1, 3, 5 and 7 straight
                                    // away, while text extents wait until their screen coordinates
                                    // are reloaded below.
                                    SetExtents(gr.GetHandleD(1));
                                    SetExtents(gr.GetHandleD(3));
                                    SetExtents(gr.GetHandleD(5));
                                    SetExtents(gr.GetHandleD(7));
                                    }
                                else
                                    {
                                    DrawText gr = new DrawText(drawArea, fn);
                                    gr.Invalidate(drawArea);
                                    GuideEntities.Add(gr);
                                    }
                                }
                            }
                        else if (feat.GetType() == typeof(Polyline))
                            {
                            Polyline line_ = (Polyline)feat;
                            foreach (CoordinateGeometry c in line_.Geometry)
                                {
                                if (c.Type == "DrawLine")
                                    GuideEntities.Add(new DrawLine(drawArea, c.fromD, c.toD));
                                else if(c.Type == "Draw2PointArc")
                                    {
                                    // Only the exact string "ccw" gives Tool.CCW; any other
                                    // ArcType gives Tool.CW.
                                    char arc_rotation = c.ArcType == "ccw" ? Tool.CCW : Tool.CW;
                                    Draw2PointArc ge = new Draw2PointArc(drawArea, c.fromD, c.toD, c.ceD, null, arc_rotation);
                                    GuideEntities.Add(ge);
                                    // Samples the arc's handles from 5 up to 76, stopping at the
                                    // first null, so that the extents follow the curve and not
                                    // just its end points.
                                    for (int j = 5; j < 77; j++)
                                        {
                                        JaltaRa.PointD p = ge.GetHandleD(j);
                                        if (p == null)
                                            break;
                                        SetExtents(p);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            // The graphics object is disposed after the loop; text handles 1, 3, 5 and 7 are read
            // only after ReloadScreenCoordinates has run with it.
            using (Base.Drawing.GraphicsObject gs = drawArea.CreateGraphicsObject())
                {
                foreach (Entity e in GuideEntities)
                    {
                    // An exact type match is used, so subclasses of DrawText are skipped here.
                    if (e.GetType() == typeof(DrawText))
                        {
                        ((DrawText)e).ReloadScreenCoordinates(gs, drawArea.DcmMng, true);

                        SetExtents(e.GetHandleD(1));
                        SetExtents(e.GetHandleD(3));
                        SetExtents(e.GetHandleD(5));
                        SetExtents(e.GetHandleD(7));
                        }
                    }
                }
            if (CurrentOutlineV != null)
                {
                // The two extent corners are added together with the field-note insert points, so
                // the rectangle covers everything that grew the extents.
                WFSfeatures.Add(ExtentsBL);
                WFSfeatures.Add(ExtentsTR);
                CurrentOutlineV.AddNodes(WFSfeatures);
                if (CurrentOutlineV.Count > 0)
                    {
                    CurrentOutlineV.UpdateExtents();
                    GuideEntities.Add(new DrawRectangle(drawArea, CurrentOutlineV));
                    // The rectangle's location is the origin, so the first update moves the whole
                    // preview from there to the cursor.
                    StartVector = CurrentOutlineV.GetRectangleLocation();
                    }

                }
            }

        public override void TrackerUpdate(DrawAreaControl drawArea,
                int handle, double x, double y)
            {
            // With no outline, the first update sets the origin to the cursor, so that move is
            // zero.
            if (StartVector == null)
                StartVector = new PointD(x, y);

            // The step is cursor minus origin: for origin (10, 5) and cursor (12, 4), every guide
            // moves by (2, -1).
            PointD v = new PointD(StartVector);
            v.X = (v.X - x) * (-1);
            v.Y = (v.Y - y) * (-1);

            foreach (Entity g in GuideEntities)
                {
                g.Move(v.X, v.Y);
                }
            // Updates the origin in place to the cursor, so the next call moves only by the new
            // increment.
            StartVector.Copy(x, y);

            base.TrackerUpdate(drawArea, handle, x, y);
            }

        }
    }
