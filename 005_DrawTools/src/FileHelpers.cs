/*
 * Merges a LandXML file into the open drawing, writes selected drawing content back out as LandXML
 * or CSV, and loads and saves the job log and annotation settings as XML. The merge runs in a
 * fixed order. Each merged point is created first, and its old number is recorded against the
 * number it gets in the drawing. Stations, linework, annotations and surfaces then refer to points
 * through that key map, so they must come after point creation. The only state is the AppManager
 * passed in. It supplies program settings, job log paths and the image list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.Data;
using System.Data.OleDb;
using File_MCD;
using File_MCD.LX;
using DrawTools.LandDevelopment;
using JaltaRa;
using JaltaRa.DataRecorder;
using CommonSettings;
using CommonSettings.Annotation;
using CommonSettings.COGO;
using DrawTools.Supports;
using Base;
using ResourcesBase;
using JaltaRa.DataProcess;
using DrawTools.App;

namespace DrawTools
{
    /// <summary>
    /// Stateless apart from the AppManager. Each public method takes the drawing, the LandXML
    /// manager or the MCD it works on as arguments, so one instance can serve several operations.
    /// </summary>
    public class FileHelpers : IDisposable
    {
        /// <summary>
        /// Supplies PgmSet for the text row spacing, view contour steps and job log paths, and
        /// Images for matching image notes during a merge.
        /// </summary>
        private AppManager App;

        public FileHelpers(AppManager appin)
        {
            App = appin;
        }

        public void Dispose()
        {
            Clear();
        }

        public void Clear()
        {
        }

        /// <summary>
        /// Adds one merge-file point to the drawing through NewPoint and records its key. A null
        /// point does nothing and returns true. The result is false only when the user cancels
        /// during duplicate handling. In that case no key is stored for that point.
        /// </summary>
        private bool CreateNewPoint(DrawAreaControl drawArea, LandXMLManager xmlManager, PointEditorTool NewPoint, MCfilept pt, ref bool cancel)
        {
            if (pt != null)
            {
                uint ptno = pt.ptno; // store the pt number, do not work directly on real one. The number may change later, ie when point not on file (not just 1!).
                Observation too = new Observation();
                
                xmlManager.pointDuplicateData.SetObservationPointAttributes(too, pt);
                
                // CreateNewPoint runs at least once. DuplicatePointProcess then decides whether
                // another pass is needed for a clash with an existing point, and it can set cancel
                // through the ref argument.
                do
                {
                     NewPoint.CreateNewPoint(drawArea, xmlManager.mcTempSetup, too, xmlManager.pointDuplicateData);
                }
                while (NewPoint.DuplicatePointProcess(drawArea, xmlManager.mcTempSetup, too, xmlManager.pointDuplicateData, ref cancel));

                if (cancel) return false;

                // Maps the merge-file number to the number the point actually received. For
                // example, if merge point 12 is stored as 40, key 12 then resolves to 40.
                // SetNewPointKeys and GetNewPointFromNewKeys read this map later.
                xmlManager.StoreNewPointKey(ptno, too.ptno);
            }
            return true;
        }

        // Open points in merge file
        public bool OpenMergeFile_LandXML(DrawAreaControl drawArea, LandXMLManager xmlManager, LandXML lx, ref PrintFieldFile fieldFile)
        {
            // The merge returns this flag. It is reset before each point and each setup, so at the
            // end it holds the state of the last loop that touched it. A break on cancel leaves it
            // true.
            bool cancel = false;
            // fName opens the field report. sName is the bare merge file name: when it is empty,
            // monuments are neither loaded nor written as tables, and otherwise it names the
            // Monuments- and CgPoints- tables.
            string fName = drawArea.DocMng.MergeFileName;
            string sName = Path.GetFileNameWithoutExtension(drawArea.DocMng.MergeFileName);
            bool sName_Empty = String.IsNullOrEmpty(sName);
            MCD mcd = xmlManager.GetMcd();
            ArrayList lx_sd = null;
            ArrayList lx_ld = null;
            ArrayList lx_pf = null;
            ArrayList lx_sd2 = null;
            // Vertical step between stacked text rows in the property, monument and CG point
            // tables. Each new row is placed this far below the previous one.
            double TextxShift = App.PgmSet.GetStringTextShift();
            // A single editor tool serves every point created in the merge. Its default code is
            // also passed to each LandXML reader below.
            PointEditorTool NewPoint = new PointEditorTool(drawArea, xmlManager.pointDuplicateData.DefaultCode);
            if (!sName_Empty)
            {
                xmlManager.GetLxMonuments(NewPoint.DefaultPointCode);
            }
            // CG points are always loaded, whatever the flags, because the station setup code
            // below relies on IsPointInCgPoints and GetCgPoint.
            xmlManager.GetLxCgPoints(NewPoint.DefaultPointCode);
            if (xmlManager.ProcessSurveys)
            {
                lx_sd = xmlManager.GetLxSurveyData(NewPoint.DefaultPointCode);
            }
            if (xmlManager.ProcessPlanFeatures)
            {
                lx_pf = xmlManager.GetLxPlanFeaturesData(NewPoint.DefaultPointCode);
            }
            // Parcels and alignments share one list, lx_ld, and are drawn the same way later. With
            // both enabled, the alignment entries are appended after the parcels. If only
            // alignments are enabled, or the parcel list is null, the alignment list is used as it
            // stands.
            if (xmlManager.ProcessParcels || xmlManager.ProcessAlignments)
            {
                if (xmlManager.ProcessParcels)
                {
                    lx_ld = xmlManager.GetLxParcelsData(NewPoint.DefaultPointCode);
                }
                if (xmlManager.ProcessAlignments)
                {
                    ArrayList lx_ld1 = xmlManager.GetLxAlignmentData(NewPoint.DefaultPointCode);
                    if (lx_ld == null)
                    {
                        lx_ld = lx_ld1;
                    }
                    else
                    {
                        if (lx_ld1 != null)
                        {
                            foreach (Object la in lx_ld1)
                            {
                                lx_ld.Add(la);
                            }
                        }
                    }
                }
            }
            if (xmlManager.ProcessSurfaces)
            {
                lx_sd2 = xmlManager.GetLxSurfacesData(NewPoint.DefaultPointCode);
            }
            // Pairs with CreatePointSelection at the end of the merge, which runs under the same
            // flag.
            if (xmlManager.pointDuplicateData.ResultsPointSelection)
            {
                NewPoint.StorePointDetails = true;
            }
            // All file points are created before any setup, linework or surface, so the old-to-new
            // key map is filled before those parts look numbers up. A cancel stops only this loop;
            // the rest of the merge still runs.
            if (xmlManager.ProcessPoints)
            {
                foreach (uint ptno in mcd.MCpointlist.Keys)
                {
                    cancel = false;
                    MCfilept pt = mcd.GetFilePoint(ptno);

                    if (!CreateNewPoint(drawArea, xmlManager, NewPoint, pt, ref cancel))
                    {
                        break;
                    }
                }
            }

            // Makes sure the GPS column header is written once, before the first GPS observation
            // across all setups, not once per setup.
            bool fisrt_gps_entry = true;
            // The field report is opened under the merge file's name. If it cannot be opened,
            // fieldFile becomes null and every report write below is skipped while the merge
            // itself goes on. The fieldFile argument passed in is always replaced here, and the
            // caller gets the new one back.
            if (lx_sd != null)
            {
                // write to field file if available
                fieldFile = new PrintFieldFile();
                if (!fieldFile.OpenDocument(fName, PrintBase.ReportTypes.FileFile_FLD))
                {
                    fieldFile = null;
                }

                Project lxProject = lx.GetProject();
                // The report opens with a job line that carries the LandXML project name and
                // description.
                if (fieldFile != null) ((PrintBase)fieldFile).WriteLine("job", App.PgmSet, new string[] { lxProject.name, lxProject.desc });

                // Each setup is cast to InstrumentSetup. GPS setups skip station placement and the
                // station headers, and only their observations are processed.
                foreach (Object la in lx_sd)
                {
                    cancel = false;
                    InstrumentSetup lxInstSetup = (InstrumentSetup)la;
                    if (!lxInstSetup.IsGPSData)
                    {
                        MCfilept pt = null;
                        // A from value of 0 means the setup has no station point. Otherwise the
                        // station is first looked for among points already in the drawing. If
                        // found, its east, north and height are used directly, and a backsight
                        // topt that is also on file sets the orientation from the two points and
                        // the circle reading.
                        if (lxInstSetup.from != 0)
                        {
                            pt = drawArea.mcd.GetFilePoint(lxInstSetup.from);
                            if (pt != null)
                            {
                                lxInstSetup.SetAlreadyOnFile(pt.east, pt.north, pt.height);

                                MCfilept pt1 = null;
                                if (lxInstSetup.topt != 0)
                                {
                                    pt1 = drawArea.mcd.GetFilePoint(lxInstSetup.topt);
                                    if (pt1 != null)
                                    {
                                        lxInstSetup.SetSwing(pt1.GetPointD(), pt.GetPointD(), lxInstSetup.circle);
                                    }
                                }
                            }
                            else if (xmlManager.IsPointInCgPoints(lxInstSetup.from.ToString()))
                            {
                                CgPoint cgPoint = xmlManager.GetCgPoint(lxInstSetup.from);
                                bool xmlNescode = false;
                                double[] arr = new double[3];
                                double[] arr1 = new double[3];
                                pt = mcd.GetFilePoint(lxInstSetup.from);
                                if (pt != null)
                                {
                                    // The return value is not used here, but a cancel still sets
                                    // cancel through the ref argument. That flag is checked after
                                    // each observation below and ends this setup's observation
                                    // loop.
                                    CreateNewPoint(drawArea, xmlManager, NewPoint, pt, ref cancel);
                                }
                                if (cgPoint.pointGeometry == 0)
                                {
                                    xmlManager.GetLXPointTypeCoords(ref arr, cgPoint.Text, ref xmlNescode);
                                    lxInstSetup.SetAlreadyOnFile(arr[0], arr[1], arr[2]);

                                    // The backsight is handled the same way only when it is also a
                                    // CG point with geometry 0. The swing then uses the backsight
                                    // and station east and north taken from the CG point text.
                                    if (lxInstSetup.topt != 0 && xmlManager.IsPointInCgPoints(lxInstSetup.topt.ToString()))
                                    {
                                        pt = mcd.GetFilePoint(lxInstSetup.topt);
                                        if (pt != null)
                                        {
                                            CreateNewPoint(drawArea, xmlManager, NewPoint, pt, ref cancel);
                                        }
                                        CgPoint cgPoint1 = xmlManager.GetCgPoint(lxInstSetup.topt);
                                        if (cgPoint1.pointGeometry == 0)
                                        {
                                            xmlManager.GetLXPointTypeCoords(ref arr1, cgPoint1.Text, ref xmlNescode);
                                            lxInstSetup.SetSwing(new PointD(arr1[0], arr1[1]), new PointD(arr[0], arr[1]), lxInstSetup.circle);
                                        }
                                    }
                                }
                            }
                        }
                        // Each non-GPS setup gets a station line and a sideshot column header
                        // before its observations.
                        if (fieldFile != null)
                        {
                            fieldFile.WriteLine("station", App.PgmSet, lxInstSetup);
                            ((PrintBase)fieldFile).WriteLine("sideshot head", App.PgmSet, new string[] { });
                        }
                    }

                    // Every raw observation is marked as a sideshot before processing.
                    // Observations of type none are passed over and not counted.
                    foreach (Observation obs in lxInstSetup.rawObservations)
                    {
                        obs.purpose = "sideshot";
                        bool newPointCountRequest = false;

                        if (obs.ObservationType != ObservationType.none)
                        {
                            // When points are being processed, observations create no points and
                            // are not counted: newPointCountRequest stays false on both paths.
                            // Only when point processing is off are observations turned into new
                            // points and written to the report.
                            if (xmlManager.ProcessPoints)
                            {
                                if (!xmlManager.IsPointInCgPoints(obs.targetPointName))
                                {
                                    newPointCountRequest = false;
                                }
                            }
                            else
                            {
                                // The target description is set before creation so the new point
                                // carries it. The same create-and-retry loop as CreateNewPoint
                                // handles duplicates and can set cancel.
                                newPointCountRequest = true;
                                xmlManager.SetTargetPointDesc(obs);
                                do
                                {
                                    NewPoint.CreateNewPoint(drawArea, lxInstSetup, obs, xmlManager.pointDuplicateData);
                                }
                                while (NewPoint.DuplicatePointProcess(drawArea, lxInstSetup, obs, xmlManager.pointDuplicateData, ref cancel));
                                // GPS observations get one GPS report line each, under a header
                                // written once. For non-GPS setups, coordinate-type observations
                                // write no report line.
                                if (lxInstSetup.IsGPSData)
                                {
                                    if (fieldFile != null)
                                    {
                                        if (fisrt_gps_entry)
                                        {
                                            ((PrintBase)fieldFile).WriteLine("GPShead", App.PgmSet, new string[] { });
                                            fisrt_gps_entry = false;
                                        }
                                        fieldFile.WriteLine("GPS", App.PgmSet, obs);
                                    }
                                }
                                else
                                {
                                    if (obs.ObservationType != ObservationType.coordinate)
                                    {
                                        if (fieldFile != null)
                                        {
                                            if (obs.purpose == "coord check")
                                            {
                                                fieldFile.WriteLine("coord check", App.PgmSet, obs); // no atrimuth
                                            }

                                            fieldFile.WriteLine("sideshot", App.PgmSet, obs);

                                            // An offset line follows the sideshot only when at
                                            // least one of the up/down, left/right or in/out
                                            // offsets is non-zero according to SurveyMaths.iszero.
                                            if (!SurveyMaths.iszero(obs.offsetUpDown) || !SurveyMaths.iszero(obs.offsetLeftRight) || !SurveyMaths.iszero(obs.offsetInOut)) fieldFile.WriteLine("offset", App.PgmSet, obs);
                                        }
                                    }
                                }
                            }
                        }
                        // A cancel ends only this setup's observations. The next setup resets
                        // cancel and carries on.
                        if (cancel == true) break;
                        // The count is bumped after the cancel check, so a cancelled observation
                        // is never counted.
                        if (newPointCountRequest)
                        {
                            xmlManager.pointDuplicateData.NewPointCount++;
                        }
                    }
                }
            }

            // Each parcel or alignment becomes its own polyline-type layer. The layer name is made
            // valid by GetValidName, while SetAttributes keeps the original name, type and point
            // codes.
            if (lx_ld != null)
            {
                foreach (JaltaRa.Polyline pl in lx_ld)
                {
                    string layName = CommonSettings.CStools.GetValidName(pl.Name);
                    Layer layParcel = drawArea.LayerMng.TheLayers.CreateNewLayerTypePolyline(layName);
                    layParcel.SetAttributes(pl.Name, pl.Type, layName, pl.PointCodes);

                    foreach (JaltaRa.CoordinateGeometry cg in pl.Geometry)
                    {
                        uint[] ptnos = cg.GetPtnos();
                        PointD from = new PointD();
                        PointD to = new PointD();
                        PointD centre = new PointD();
                        // Rewrites ptnos to the drawing's numbers through the key map, since ptnos
                        // is then used as drawing keys for the coordinate lookup and the new
                        // entity.
                        xmlManager.SetNewPointKeys(ptnos);
                        // Returns how many of from, to and centre were found in the drawing. A
                        // line needs 2 and an arc needs 3. For example, an arc with ptnos {5, 6,
                        // 7} where 7 is missing gives 2, so no arc is drawn.
                        int pointRecoveryXML = LoadExistingPointData(drawArea.mcd, ptnos, from, to, centre);

                        if (cg.Type == "DrawLine" && pointRecoveryXML == 2)
                        {
                            drawArea.LayerMng.AddObjectToDrawingAndMC(new DrawLine(drawArea, from, to, ptnos), layParcel);
                        }
                        else if (cg.Type == "Draw2PointArc" && pointRecoveryXML == 3)
                        {
                            // Only the exact value "ccw" gives a counter-clockwise arc. Any other
                            // or missing value draws clockwise.
                            char clockwise = (cg.ArcType == "ccw" ? Tool.CCW : Tool.CW);
                            drawArea.LayerMng.AddObjectToDrawingAndMC(new Draw2PointArc(drawArea, from, to, centre, ptnos, clockwise), layParcel);
                        }
                    }
                    {
                        // Parcel properties are written as a text table. It starts at the layer's
                        // last text position, and each property is a "__PX__"-prefixed XML
                        // label/value row. With y = 100 and TextxShift = 2.5, rows fall at 100,
                        // 97.5 and 95.
                        double x = 0;
                        {
                            double y = 0;
                            layParcel.GetLastTextPosition(null, ref x, ref y);
                            foreach (PolylineProperty prop in pl.Properties)
                            {
                                TextXML txt = new TextXML(prop.Label, prop.Value);
                                layParcel.CreateInternalText(x, y, "__PX__" + txt.GetXMLData(), true);
                                y -= TextxShift;
                            }
                        }
                    }
                }
            }

            // Plan features arrive as an ordered stream of Feature, FieldNote and Polyline
            // objects. Each Feature switches the current layer, and the notes and polylines that
            // follow it are added to that layer. Items of any other type are ignored.
            if (lx_pf != null)
            {
                string polylinename = "";
                string polylinetype = "";
                bool first_text_entry = false;
                bool first_polyline = false;
                // Items that come before the first Feature go to the active layer.
                Layer currentOperationalLayer = drawArea.LayerMng.TheLayers[drawArea.ActiveLayerIndex()];
                foreach (Object la in lx_pf)
                {
                    if (la.GetType() == typeof(JaltaRa.Feature))
                    {
                        JaltaRa.Feature plo = (JaltaRa.Feature)la;
                        first_polyline = false;
                        // A Feature's layer is found by name. If none exists, an external layer is
                        // created with the feature's properties. An unknown linestyle is first
                        // added to the drawing, and ltype is set to its index plus one, so index 3
                        // gives ltype 4.
                        currentOperationalLayer = drawArea.LayerMng.GetLayerByName(plo.Name);
                        if (currentOperationalLayer == null)
                        {
                            long id = drawArea.MCDMng.CreateNewLayerMCDAndDisplayList(drawArea.LayerMng, LayerTypes.external, plo.Name, false, false, 0, false);
                            MClayer mclayer = drawArea.MCDMng.GetLayer(id);
                            mclayer.ResetAttributes(plo.Properties);

                            if (plo.Properties.ContainsKey("linestyle") && drawArea.MCDMng.GetLinestyleIndexByName(plo.Properties["linestyle"]) < 0)
                            {
                                drawArea.MCDMng.Add_Symbol_To_Drawing("Linestyle", plo.Properties["linestyle"]);
                                mclayer.ltype = drawArea.MCDMng.GetLinestyleIndexByName(plo.Properties["linestyle"]) + 1;
                            }
                            currentOperationalLayer = drawArea.LayerMng.GetLayerByID(id);
                        }
                        // A Feature flagged with polyline "1" replaces the current layer with a
                        // new polyline-type layer of the same name, carrying the polylinename and
                        // polylinetype properties.
                        if (plo.GetProperty("polyline") == "1")
                        {
                            first_text_entry = true;
                            polylinename = plo.GetProperty("polylinename");
                            polylinetype = plo.GetProperty("polylinetype");
                            string layName = currentOperationalLayer.LayerName;
                            currentOperationalLayer = drawArea.LayerMng.TheLayers.CreateNewLayerTypePolyline(layName);
                            currentOperationalLayer.SetAttributes(polylinename, polylinetype, layName, "11");
                        }
                    }
                    else if (la.GetType() == typeof(JaltaRa.FieldNote))
                    {
                        if (!first_polyline)
                        {
                            JaltaRa.FieldNote note = (JaltaRa.FieldNote)la;
                            long id = 0;
                            MCtext txt_xml;
                            if (note.IsImage) // Use image if so by matching file name later
                            {
                                // The image is matched by file name against the application's
                                // image list, relative to the drawing's file name, or "" when
                                // there is no document manager.
                                DrawImage img = new DrawImage(drawArea, note);
                                img.SetPrimaryImage(App.Images.Items(), MCDtools.GetImageFileName(note.Text), drawArea.DocMng == null ? "" : drawArea.DocMng.FileName);
                                img.Invalidate(drawArea);
                                drawArea.LayerMng.AddObjectToDrawingAndMC(img, currentOperationalLayer);
                                id = img.ID;
                            }
                            else
                            {
                                // Key annotations hold links to point numbers inside their XML.
                                // The linked keys are translated to the drawing's numbers, the
                                // name is rebuilt from them, and the note text is re-serialised so
                                // the annotation points at the merged points.
                                if (MC_Constants.IsXML(note.Text))
                                {
                                    TextXML txt = TextXML.GetTextXML(note.Text);
                                    if (txt != null && txt.IsKeyAnnotation())
                                    {
                                        uint[] recPointKeys = txt.GetAnnotationLinkPoints();
                                        xmlManager.SetNewPointKeys(recPointKeys);
                                        txt.Name = TextXML.CreateName(recPointKeys); // new keys
                                        note.Text = txt.GetStoredXMLData();
                                    }
                                }
                                DrawText obj = new DrawText(drawArea, note);
                                drawArea.LayerMng.AddObjectToDrawingAndMC(obj, currentOperationalLayer);
                                id = obj.ID;
                            }
                            // After either an image or a text is added, its MCtext is looked up by
                            // layer and object ID so the note's attributes can be applied. Nothing
                            // is applied when the lookup returns null.
                            txt_xml = drawArea.MCDMng.GetText(currentOperationalLayer.ID, id);
                            if (txt_xml != null)
                            {
                                txt_xml.ResetAttributes(note.Attributes.Properties);
                            }
                        }
                    }
                    else if (la.GetType() == typeof(JaltaRa.Polyline))
                    {
                        if (!first_polyline)
                        {
                            JaltaRa.Polyline pl = (JaltaRa.Polyline)la;
                            // Add locations
                            foreach (string st in pl.Locations)
                            {
                                uint ptno = 0;
                                if (UInt32.TryParse(st, out ptno))
                                {
                                    if (ptno > 0)
                                    {
                                        ptno = xmlManager.GetNewPointFromNewKeys(ptno);
                                        MCfilept pt = drawArea.mcd.GetFilePoint(ptno);
                                        if (pt != null && pt.IsValid())
                                        {
                                            DrawPoint point = new DrawPoint(drawArea, pt.east, pt.north, pt.height, pt.Contourable(), 0, pt.code);
                                            point.SetPointNo(Tool.POINT, ptno);
                                            point.UniqueAdd = true;
                                            drawArea.LayerMng.AddObjectToDrawingAndMC(point, currentOperationalLayer);
                                        }
                                    }
                                }
                            }

                            // Polyline geometry follows the same rules as the parcel geometry
                            // above, but goes on the current plan feature layer.
                            foreach (JaltaRa.CoordinateGeometry cg in pl.Geometry)
                            {
                                uint[] ptnos = cg.GetPtnos();
                                PointD from = new PointD();
                                PointD to = new PointD();
                                PointD centre = new PointD();
                                xmlManager.SetNewPointKeys(ptnos);
                                int pointRecoveryXML = LoadExistingPointData(drawArea.mcd, ptnos, from, to, centre);

                                if (cg.Type == "DrawLine" && pointRecoveryXML == 2)
                                {
                                    drawArea.LayerMng.AddObjectToDrawingAndMC(new DrawLine(drawArea, from, to, ptnos), currentOperationalLayer);
                                }
                                else if (cg.Type == "Draw2PointArc" && pointRecoveryXML == 3)
                                {
                                    char clockwise = (cg.ArcType == "ccw" ? Tool.CCW : Tool.CW);
                                    Draw2PointArc draw_arc = new Draw2PointArc(drawArea, from, to, centre, ptnos, clockwise);
                                    drawArea.LayerMng.AddObjectToDrawingAndMC(draw_arc, currentOperationalLayer);
                                }
                            }
                        }
                    }
                }
                // Runs once, after the whole stream, on whichever layer is current at that point.
                if (first_text_entry)
                {
                    currentOperationalLayer.SetAttributesFromTextAttributes();
                }
            }

            // Each LandXML surface is registered as a job surface and its existing triangles are
            // cleared. Its vertices are added to the matching MCSurface through the key map. If
            // every face has a matching neighbour entry, the triangles and their neighbour links
            // are loaded directly. Otherwise the surface is rebuilt through BuildContours.
            if (lx_sd2 != null)
            {
                foreach (JaltaRa.Surface surface in lx_sd2)
                {
                    drawArea.MCDMng.GetJobSurfacesReadOnly();
                    drawArea.MCDMng.UpdateJobSurface(surface.Name, "", true, true); //primary
                    {
                        // A TriMng is created for each surface and finished with Final once that
                        // surface has been filled.
                        TriMng MyTriMng = new TriMng(drawArea, (double)1.0, 5.0, true, true);
                        drawArea.MCDMng.ClearTriangles(surface.Name);
                        foreach (MCSurface ef in drawArea.mcd.SurfaceData.SurfacesData)
                        {
                            if (ef.Name == surface.Name)
                            {                                
                                // Vertices are added in FaceIndicies order. The triangle loops
                                // below only set vertex numbers and rely on the points already
                                // being in the surface.
                                foreach (uint vi in surface.FaceIndicies.Values)
                                {
                                    uint ptno = xmlManager.GetNewPointFromNewKeys(vi);
                                    ef.AddFastTrianglePoint(ptno);
                                }

                                //Add triangles to surface
                                if (surface.Faces.Count == surface.Neighbours.Count && surface.Faces.Count > 0)
                                {
                                    ArrayList te = ef.GetTriangleEdgeVertexList();
                                    int nei_indx = 0;

                                    foreach (JaltaRa.Face face in surface.Faces)
                                    {
                                        VertexEdge corr_edge = new VertexEdge(); // copies to mcsurface so nothing from these lists to keep
                                        JaltaRa.Face neighbour;

                                        for (int c = 0; c < 3; c++)
                                        {
                                            if (face.indicies[c] > 0) // 0 is none
                                            {
                                                // no need to add the point to mcsurface as this was done earlier. It does the point no first
                                                corr_edge.v[c] = xmlManager.GetNewPointFromNewKeys(surface.FaceIndicies[face.indicies[c]]);
                                            }
                                        }
                                        // Neighbours lines up with Faces by position, so the third
                                        // face takes its three edge references from Neighbours[2].
                                        neighbour = (JaltaRa.Face)surface.Neighbours[nei_indx];
                                        for (int c = 0; c < 3; c++)
                                        {
                                            corr_edge.e[c] = (uint)neighbour.indicies[c];
                                        }
                                        nei_indx++;
                                        te.Add(corr_edge);
                                    }
                                }
                                else
                                {
                                    ArrayList te = ef.GetTriangleEdgeVertexList();
                                    int c1 = 0;
                                    foreach (JaltaRa.Face face in surface.Faces)
                                    {
                                        VertexEdge corr_edge = new VertexEdge(); // copies to mcsurface so nothing from these lists to keep
                                        for (int c = 0; c < 3; c++)
                                        {
                                            int c_indx = face.indicies[c];
                                            // A face index is used only when it lies from 1 to the
                                            // FaceIndicies count. For example, with 10 entries,
                                            // index 11 or 0 leaves that corner of the VertexEdge
                                            // unset.
                                            if (c_indx > 0 && surface.FaceIndicies.Count >= c_indx)
                                            {
                                                corr_edge.v[c] = xmlManager.GetNewPointFromNewKeys(surface.FaceIndicies[face.indicies[c]]);
                                            }
                                            c1++;
                                        }
                                        te.Add(corr_edge);
                                    }
                                    te.Clear();
                                    MyTriMng.BuildContours(surface.Name, null); //  this will re-find the neighbours from vertex ind no edge matching ind
                                    drawArea.MCDMng.ResetCurrentSurfaceTriangleMng();
                                    ef.RemoveDeletedTriangles();
                                }
                            }
                        }
                        MyTriMng.Final();
                    }
                }
            }

            // Monuments and CG points become text tables anchored at the centre of the drawing's
            // point extents. The extents are refreshed first so they include the points just
            // merged.
            if (!sName_Empty)
            {
                // These keys are read before any table rows are written, so they reflect the
                // drawing as it was before this step.
                Dictionary<string, string> existing_monuments = drawArea.LayerMng.TheLayers.GetAllLxMonumentKeys();
                Dictionary<string, string> existing_cgpoints = drawArea.LayerMng.TheLayers.GetAllCgPointKeys();
                Dictionary<string, string> xml_monuments = xmlManager.GetLxMonumentsAsText();
                Dictionary<string, uint> xml_monutextKes = xmlManager.GetLxMonumentsTextKeys();
                PointD pt = new PointD();
                drawArea.MCDMng.GetMcd().UpdatePointExtents();
                drawArea.MCDMng.GetMcd().MChead.GetCentreWorld(pt);
                double southwestEastOrigin = pt.X;
                double southwestNorthOrigin = pt.Y;
                string monName = "Monuments-" + sName;
                Layer currentOperationalLayer = null;
                if (xml_monuments.Count > 0)
                {
                    drawArea.MCDMng.CreateNewLayerMCDAndDisplayList(drawArea.LayerMng, LayerTypes.external, "Monuments", false, false, 0, false, false); // This is so the empty file known to save polylines
                    foreach (string k in xml_monuments.Keys)
                    {
                        // A text key registered for a monument replaces the LandXML key before the
                        // existing-key check. A monument whose key is already in the drawing is
                        // skipped.
                        string k_use = k;
                        if (xml_monutextKes.ContainsKey(k))
                        {
                            k_use = xml_monutextKes[k].ToString();
                        }
                        if (!existing_monuments.ContainsKey(k_use))
                        {
                            // The table layer is created only when the first new monument is
                            // found, so a merge with no new monuments adds no table layer. Each
                            // new row goes one TextxShift lower.
                            if (currentOperationalLayer == null)
                            {
                                currentOperationalLayer = drawArea.LayerMng.TheLayers.CreateNewLayerTypePolyline("Monuments");
                                currentOperationalLayer.SetAttributes(monName, "Table", "Monuments", "");
                            }
                            TextXML txt = new TextXML(k_use, "Monument", xml_monuments[k]);
                            currentOperationalLayer.CreateInternalText(southwestEastOrigin, southwestNorthOrigin, "__PX__" + txt.GetXMLData(), true);
                            southwestNorthOrigin -= TextxShift;
                        }
                    }
                }

                Dictionary<string, string> xml_cgpoints = xmlManager.GetLxCgPointsAsText();
                Dictionary<string, uint> xml_cgTextKes = xmlManager.GetLxCgPointsTextKeys();
                // Leaves a gap of two rows between the monument table and the CG point table.
                southwestNorthOrigin -= TextxShift * 2;
                currentOperationalLayer = null;
                monName = "CgPoints-" + sName;
                if (xml_cgpoints.Count > 0)
                {
                    drawArea.MCDMng.CreateNewLayerMCDAndDisplayList(drawArea.LayerMng, LayerTypes.external, "CgPoints", false, false, 0, false, false); // This is so the empty file known to save polylines
                    foreach (string k in xml_cgpoints.Keys)
                    {
                        string k_use = k;
                        if (xml_cgTextKes.ContainsKey(k))
                        {
                            k_use = xml_cgTextKes[k].ToString();
                        }
                        // CG points follow the same pattern: remap through text keys, skip those
                        // already present, and create the table layer lazily on the first new
                        // entry.
                        if (!existing_cgpoints.ContainsKey(k_use))
                        {
                            if (currentOperationalLayer == null)
                            {
                                currentOperationalLayer = drawArea.LayerMng.TheLayers.CreateNewLayerTypePolyline("CgPoints");
                                currentOperationalLayer.SetAttributes(monName, "Table", "CgPoints", "");
                            }
                            TextXML txt = new TextXML(k_use, "CgPoint", xml_cgpoints[k]);
                            currentOperationalLayer.CreateInternalText(southwestEastOrigin, southwestNorthOrigin, "__PX__" + txt.GetXMLData(), true);
                            southwestNorthOrigin -= TextxShift;
                        }
                    }
                }
            }

            // Store the point selection file in new directory
            if (xmlManager.pointDuplicateData.ResultsPointSelection)
            {
                NewPoint.CreatePointSelection(drawArea, xmlManager.pointDuplicateData);
            }

            // Closes the field report only when it was opened successfully.
            if (fieldFile != null) fieldFile.Close();

            return cancel;
        }

        /// <summary>
        /// Counts how many of the given points exist in the drawing and fills the matching PointD
        /// objects, which the caller must supply non-null. ptnos must hold at least one entry. The
        /// second is looked up only when present, and the third only when present and non-zero. So
        /// {3, 8, 0} can give at most 2, which suits a line but never an arc.
        /// </summary>
        private int LoadExistingPointData(MCD mcd, uint[] ptnos, PointD from, PointD to, PointD centre)
        {
            int picked = 0;
            picked += (mcd.GetMCPointCoordinates(ptnos[0], from) == true ? 1 : 0);
            if (ptnos.Length > 1)
            {
                picked += (mcd.GetMCPointCoordinates(ptnos[1], to) == true ? 1 : 0);
            }
            if (ptnos.Length > 2 && ptnos[2] != 0)
            {
                picked += (mcd.GetMCPointCoordinates(ptnos[2], centre) == true ? 1 : 0);
            }
            return picked;
        }

        /// <summary>
        /// Writes the selection to LandXML: points first, then linework as parcels or as plan
        /// features, then in-use surfaces when asked. Each point is written once. The result is
        /// always true.
        /// </summary>
        public bool SaveFile_LandXML(DrawAreaControl drawArea, LandXMLManager landXmlMng, LandXML xmlOutputFile, bool useparcel, bool usesurfaces)
        {
            CgPoints cgps = null;
            SortedList lp = new SortedList();//for saving LandXML points this stops repeats. For DXF no repeats either
            Parcels parcels;
            PlanFeatures planFeatures;
            CoordGeom coordGeom;
            Surfaces surfaces;
            File_MCD.LX.Surface surface;
            int ptno;

            // do the points first
            // always do all vertices of selected.
            // only do centres of selected arcs - can decide in the linework sections later
            for (int i = 0; i < drawArea.TheLayers.Count; i++)
            {
                // Each layer with selected points gets its own CgPoints group. Because lp persists
                // across layers, a point selected on two layers is written only under the first,
                // even if that leaves a later group empty.
                SortedList pts = new SortedList();
                if (drawArea.TheLayers[i].GraphicEntities.GetSelectedPoints(pts) > 0)
                {
                    cgps = xmlOutputFile.CreateCgPoints(drawArea.TheLayers[i].LayerName, "", "", true);

                    foreach (uint key in pts.Keys)
                    {
                        if (!lp.ContainsKey(key))
                        {
                            lp.Add(key, true);

                            // now add to landxml the point
                            MCfilept mcfpt = drawArea.mcd.GetFilePoint(key);
                            if (mcfpt != null)
                            {
                                xmlOutputFile.CreateCgPoint(mcfpt, cgps);
                            }
                        }
                    }
                }
            }

            // now the linework either to parcels or plan features
            parcels = null;
            planFeatures = null;
            coordGeom = null;
            surfaces = null;
            surface = null;
            // Linework goes either to parcels or to plan features, never both. Surfaces are an
            // independent option.
            if (useparcel)
            {
                parcels = xmlOutputFile.CreateParcels("", true);
            }
            else
            {
                planFeatures = xmlOutputFile.CreatePlanFeatures("");
            }
            if (usesurfaces)
            {
                surfaces = xmlOutputFile.CreateSurfaces("");
            }
            // A single counter starts at 1 and is passed by reference to every line and curve
            // written, across all layers and paths.
            ptno = 1;
            ArrayList boundaries = new ArrayList();
            for (int i = 0; i < drawArea.TheLayers.Count; i++)
            {
                ArrayList pstrl = new ArrayList();
                if (drawArea.TheLayers[i].GraphicEntities.GetSelectedGeometry(pstrl) > 0)
                {
                    string lName = drawArea.TheLayers[i].LayerName;
                    // Valid internal layers are written as one path named by their full string
                    // name. Other layers are split into contiguous arc and line chains, each
                    // written under the layer name.
                    if (drawArea.TheLayers[i].IsValidInternalLayer())
                    {
                        boundaries.Clear();
                        DrawPath path = new DrawPath(drawArea.TheLayers[i]);
                        boundaries.Add(path);
                        lName = drawArea.TheLayers[i].GetFullStringName(true);
                    }
                    else
                    {
                        boundaries.Clear();
                        drawArea.LayerMng.GetContiguoseArcLineEntities(drawArea.TheLayers[i].ID, boundaries);
                    }
                    // Every path becomes its own Parcel or PlanFeature with a fresh CoordGeom.
                    foreach (DrawPath path in boundaries)
                    {
                        if (useparcel)
                        {
                            Parcel parcel = xmlOutputFile.CreateParcel(lName, parcels);
                            coordGeom = xmlOutputFile.CreateCoordGeom("", "", parcel);
                        }
                        else
                        {
                            PlanFeature planFeature = xmlOutputFile.CreatePlanFeature(lName, planFeatures);
                            coordGeom = xmlOutputFile.CreateCoordGeom("", "", planFeature);
                        }

                        // Segments join each node to the one before it, so 4 nodes give 3
                        // segments. IsArc, the centre and the direction are read from CurrentNode
                        // after GetVertex(node, true).
                        VectorPathBase path1 = new VectorPathBase();
                        path1.CopyPath(path, false);
                        int max = path1.Count;
                        for (int node = 0; node < max; node++)
                        {
                            if (node != 0)
                            {
                                PointD p1 = path1.GetVertex(node - 1);
                                PointD p2 = path1.GetVertex(node, true);
                                if (path1.CurrentNode.IsArc)
                                {
                                    xmlOutputFile.CreateCurve(ref ptno, p1, p2, path1.CurrentNode.CenterPointD, coordGeom, path1.CurrentNode.IsCW);
                                }
                                else
                                {
                                    xmlOutputFile.CreateLine(ref ptno, p1, p2, coordGeom);
                                }
                            }
                        }
                    }

                }
            }
            // Only surfaces marked InUse are written. Each is refreshed from the drawing before
            // its points and faces are read.
            if (usesurfaces)
            {
                foreach (MCSurface m in drawArea.MCDMng.GetJobSurfaces())
                {
                    if (m.InUse)
                    {
                        surface = xmlOutputFile.CreateSurface(m.Name, surfaces);
                        m.UpdateExternalSurface(drawArea.mcd, this.App.PgmSet);
                        xmlOutputFile.CreateDefinition(m.Pnts, m.GetFaces(), surface);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the selected entities to CSV in the given format and key order. The print file is
        /// opened only when the save succeeds and open is set. The result is always true, and the
        /// file manager is disposed when the using block ends.
        /// </summary>
        public bool SaveCSV(DrawAreaControl drawArea, string fileName, string format, string key, bool open)
        {
            bool result = true;
            ArrayList alData = new ArrayList();
            using (FileManagerText csvFile = new FileManagerText(this.App.PgmSet, drawArea.DocMng, fileName, "csv", FileManagerBase.OpenType.Write))
            {
                alData = drawArea.LayerMng.GetAllSelectedEntities();
                csvFile.LoadLayers(drawArea.LayerMng, alData);
                if (csvFile.SaveCSVText(drawArea.MCDMng, alData, format, key))
                {
                    if (open)
                        csvFile.OpenPrintFile();
                }
            }
            return result;
        }

        /// <summary>
        /// Loads the job log XML named from settings, file ID and product. Any load exception is
        /// swallowed and MCjob keeps what it held before. When MCjob is set, its contour steps go
        /// into the view settings and its messages into JobLogMng, and the result is true.
        /// Otherwise the log is reset and the result is false.
        /// </summary>
        public bool OpenJobLogFile(MCD mcd, JobLogManager JobLogMng, string product)
        {
            try
            {
                mcd.MCjob = ObjectXMLSerializer<MCjobdata>.Load(Utility.JobLogFileName(this.App.PgmSet, mcd.fileID, product), SerializedFormat.Document);
            }
            catch
            {
            }

            if (mcd.MCjob != null)
            {
                this.App.PgmSet.GetViewSettings.MajorContourStep = mcd.MCjob.MajorContourStep;
                this.App.PgmSet.GetViewSettings.MinorContourStep = mcd.MCjob.MinorContourStep;
                JobLogMng.SetLines(mcd.MCjob.Messages);
                return true;
            }
            mcd.ResetJobLog();
            return false;
        }

        /// <summary>
        /// Full save with the current file ID: the existing log file is reloaded before the save.
        /// </summary>
        public void SaveJobLogFile(MCD mcd, JobLogManager JobLogMng, bool fromSaveMCD, string product)
        {
            SaveJobLogFile(mcd, JobLogMng, fromSaveMCD, 0, false, product);
        }

        /// <summary>
        /// Records a new view and then saves without reloading the file, since a reload would
        /// replace MCjob and drop the view just added.
        /// </summary>
        public void SaveJobLogFile(MCD mcd, JobLogManager JobLogMng, MCheader newhead, string product)
        {
            if (mcd.MCjob == null)
            {
                mcd.ResetJobLog();
            }
            mcd.MCjob.NextViewNo++;
            mcd.MCjob.Views.Add(newhead);
            SaveJobLogFile(mcd, JobLogMng, false, 0, true, product);
        }
        /// <summary>
        /// Saves the job log under the current file ID. A non-zero oldID reads the log from another
        /// ID first, so oldID 7 with fileID 9 loads log 7 and writes it as 9. Nothing happens when
        /// mcd is null or both IDs are 0.
        /// </summary>
        public void SaveJobLogFile(MCD mcd, JobLogManager JobLogMng, bool fromSaveMCD, int oldID, bool saveOnly, string product)
        {
            if (mcd == null || (mcd.fileID == 0 && oldID == 0)) return;
            if (oldID == 0)
            {
                oldID = mcd.fileID;
            }

            // NextPrintNo is captured before the reload, because the file copy could hold an older
            // value. It is put back only when saving from the MCD save.
            int store_nextPrintNo = 1;
            if (mcd.MCjob != null)
            {
                store_nextPrintNo = mcd.MCjob.NextPrintNo;
            }

            if (!saveOnly)
            {
                try
                {
                    string fileName = Utility.JobLogFileName(this.App.PgmSet, oldID, product);
                    if (File.Exists(fileName))
                    {
                        mcd.MCjob = ObjectXMLSerializer<MCjobdata>.Load(fileName, SerializedFormat.Document);
                    }
                }
                catch
                {
                }
            }

            if (mcd.MCjob == null)
            {
                mcd.ResetJobLog();
            }
            try
            {
                // Hands Messages to JobLogMng.GetLines, the counterpart of SetLines used when the
                // log is opened.
                JobLogMng.GetLines(mcd.MCjob.Messages);
                if (fromSaveMCD)
                {
                    mcd.MCjob.MajorContourStep = this.App.PgmSet.GetViewSettings.MajorContourStep;
                    mcd.MCjob.MinorContourStep = this.App.PgmSet.GetViewSettings.MinorContourStep;
                    mcd.MCjob.NextPrintNo = store_nextPrintNo;
                }
                // A log still in its reset state, with no messages, no views and both counters at
                // 1, is not written to disk.
                if (mcd.MCjob.Messages.Count == 0 && mcd.MCjob.Views.Count == 0 && mcd.MCjob.NextViewNo == 1 && mcd.MCjob.NextPrintNo == 1)
                {
                    return;
                }
                ObjectXMLSerializer<MCjobdata>.Save(mcd.MCjob, Utility.JobLogFileName(this.App.PgmSet, mcd.fileID, product), SerializedFormat.Document);
            }
            catch (Exception ex)
            {
                // An access error shows the localised message and then the general error message
                // as well.
                if (ex.GetType() == typeof(UnauthorizedAccessException))
                {
                    Base.MessageBox.Show(PDN_Resources.GetString("mc.File.Access.Error"));
                }
                Base.MessageBox.Show("Save Job Log File Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Serialises the annotation settings to fileName. On success it returns a two-item array
        /// of a resource key and the file name for the caller to report. On failure it shows the
        /// error and returns null.
        /// </summary>
        public string[] AnnotationSettingsSave(AnnotationData data, string fileName)
        {
            string[] err = null;
            try
            {
                ObjectXMLSerializer<AnnotationSetting>.Save(data.AnnoSettings, fileName, SerializedFormat.Document, (Type[])null);
                err = new string[] { "mc.Save.Support.File", fileName };
            }
            catch (Exception ex)
            {
                if (ex.GetType() == typeof(UnauthorizedAccessException))
                {
                    Base.MessageBox.Show(PDN_Resources.GetString("mc.File.Access.Error"));
                }
                Base.MessageBox.Show("File: " + fileName + " not created." + ex.ToString());
            }
            return err;
        }
    }
}
