/*
 * Merges a LandXML file into the open drawing, exports selected drawing content back to LandXML,
 * writes selected entities to CSV, and loads and saves the job log and annotation settings as XML.
 * The merge reads every requested data set from LandXMLManager first. It then creates points and
 * survey observations, and only after that draws parcels, alignments, plan features, surfaces and
 * the monument and CgPoint text tables. A point's LandXML number is recorded against the number it
 * receives in the drawing (StoreNewPointKey), and later geometry is translated through that
 * mapping (SetNewPointKeys, GetNewPointFromNewKeys). The job log overloads all funnel into the
 * six-argument SaveJobLogFile.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Base;

using CommonSettings;
using CommonSettings.Annotation;
using JaltaRa;
using JaltaRa.DataRecorder;
using File_MCD;
using File_MCD.LX;
using DrawTools;
using DrawTools.App;
using ResourcesBase;
using InstrumentSetup = JaltaRa.DataRecorder.InstrumentSetup;
using Feature = JaltaRa.Feature;
using FieldNote = JaltaRa.FieldNote;

namespace DrawTools
{
    /**
    * @class FileHelpers
    * @brief Open/Save files helper class
    */	
	[ComVisible(false)]
    public class FileHelpers : System.IDisposable
	{
		#region Declarations

		/// <summary>
		/// Application manager supplied at construction; the methods below read program settings
		/// (PgmSet) and the image list through it.
		/// </summary>
		AppManager App;

		#endregion

		#region Constructor & Destructor
		/// <summary>
        /// 
		/// </summary>
		/// <param name="appin"></param>
		public FileHelpers(AppManager appin)
		{
            this.App = appin;
		}

		public void Dispose()
		{
		    this.Clear();
		}

		public void Clear()
		{
		}

		#endregion

		#region Merge File
        /// <summary>
        /// Turns one point from the merge MCD into an Observation and creates it in the drawing,
        /// then records the LandXML number against the number the drawing assigned. A null point is
        /// a no-op that returns true. It returns false only when the duplicate-point handling sets
        /// cancel, and in that case no key mapping is stored.
        /// </summary>
        private bool CreateNewPoint(DrawAreaControl drawArea, LandXMLManager xmlManager, PointEditorTool NewPoint, MCfilept pt, ref bool cancel)
        {
            if (pt != null)
            {
                // The LandXML number is read before creation because obs.ptno holds the drawing's
                // number once CreateNewPoint and DuplicatePointProcess have run, and
                // StoreNewPointKey needs both.
                uint ptno = pt.ptno;
                Observation obs = new Observation();
                xmlManager.pointDuplicateData.SetObservationPointAttributes(obs, pt);
                // Creation is retried for as long as DuplicatePointProcess returns true, so a
                // number clash can be resolved interactively before the next attempt; the same
                // retry pattern is used for survey observations further down.
                do{
                        NewPoint.CreateNewPoint(drawArea, xmlManager.mcTempSetup, obs, xmlManager.pointDuplicateData);
                }while (NewPoint.DuplicatePointProcess(drawArea, xmlManager.mcTempSetup, obs, xmlManager.pointDuplicateData, ref cancel));
                if (cancel){
                    return false;
                }
                xmlManager.StoreNewPointKey(ptno, obs.ptno);
            }
            return true;
        }

		/// <summary>
		/// 
		/// </summary>
		/// <param name="drawArea"></param>
		/// <param name="xmlManager"></param>
		/// <param name="lx"></param>
		/// <param name="fieldFile"></param>
		/// <returns></returns>
		public bool OpenMergeFile_LandXML(DrawAreaControl drawArea, LandXMLManager xmlManager, LandXML lx, ref PrintFieldFile fieldFile)
		{
			// Tracks whether a point or setup was cancelled. Each point and each survey setup
			// resets it to false, so the value returned is the state left by the last point or
			// setup processed, not an overall result.
			bool cancel=false;
			string fileName;
			string prefix;
			bool emptyprefix;
            // Points read from the LandXML file live in this MCD, while drawArea.mcd is the
            // drawing being merged into; later lookups deliberately use one or the other.
            MCD mcd = xmlManager.GetMcd();       //new empty or existing mcd
			ArrayList SurveysData=null;
			ArrayList ParcelsData=null;
            ArrayList PlanFeaturesData = null;
			ArrayList SurfacesData=null;

			fileName=drawArea.DocMng.MergeFileName;
			// The merge file name without its extension becomes the suffix of the table layer
			// names, for example "jobs/site.xml" gives "site", so the layers become
			// "Monuments-site" and "CgPoints-site". An empty prefix skips both loading monuments
			// and building the tables at the end.
			prefix=Path.GetFileNameWithoutExtension(drawArea.DocMng.MergeFileName);
            emptyprefix = string.IsNullOrEmpty(prefix);

            // Vertical distance between successive rows of generated text, used for parcel
            // attributes and for the monument and CgPoint tables.
            double shiftPosition = this.App.PgmSet.GetStringTextShift();

            PointEditorTool NewPoint = new PointEditorTool(drawArea, xmlManager.pointDuplicateData.DefaultCode);

            if (!emptyprefix)
            { //reserves points
                xmlManager.GetLxMonuments(NewPoint.DefaultPointCode);
            }
            // CgPoints are loaded before any survey, parcel or feature data is requested, because
            // the survey stage queries them through IsPointInCgPoints and GetCgPoint.
            xmlManager.GetLxCgPoints(NewPoint.DefaultPointCode);

            if (xmlManager.ProcessSurveys) SurveysData=xmlManager.GetLxSurveyData(NewPoint.DefaultPointCode);
            if (xmlManager.ProcessPlanFeatures) PlanFeaturesData = xmlManager.GetLxPlanFeaturesData(NewPoint.DefaultPointCode);
            // Alignment polylines are appended to the parcel list so both go through the same
            // parcel drawing loop. If parcels are not processed, the alignment list itself becomes
            // ParcelsData.
            if (xmlManager.ProcessParcels || xmlManager.ProcessAlignments)
            {
                if (xmlManager.ProcessParcels) ParcelsData = xmlManager.GetLxParcelsData(NewPoint.DefaultPointCode);
                if (xmlManager.ProcessAlignments)
                {
                    ArrayList alignmentData = xmlManager.GetLxAlignmentData(NewPoint.DefaultPointCode);
                    if (ParcelsData == null) {
                        ParcelsData = alignmentData;
                    } else if(alignmentData != null){
                        foreach (object line in alignmentData)
                        {
                            ParcelsData.Add(line);
                        }
                    }
                }
            }
            if (xmlManager.ProcessSurfaces) SurfacesData=xmlManager.GetLxSurfacesData(NewPoint.DefaultPointCode);


            // With results selection turned on, the point tool keeps details of every point it
            // creates so that CreatePointSelection can select them all once the merge finishes.
            if (xmlManager.pointDuplicateData.ResultsPointSelection)
            {
                NewPoint.StorePointDetails=true;
            }

            #region Process Points

            if (xmlManager.ProcessPoints)
            {
				// Each point in the merge MCD is created in turn. The first cancel stops the
				// remaining points but not the later stages.
				foreach (uint ptno in mcd.MCpointlist.Keys)
                {
                    cancel=false;
                    MCfilept pt = mcd.GetFilePoint(ptno);
                    if (!CreateNewPoint(drawArea, xmlManager, NewPoint, pt, ref cancel)){
                        break;
                    }
				}
            }
            #endregion
            #region Process Surveys

            bool isGPS = true;
			if(SurveysData!=null){

				// The field report parameter is replaced here and handed back to the caller, so
				// any report passed in is not used; if the report cannot be opened, all report
				// writes are skipped.
				fieldFile=new PrintFieldFile();
				// The report is opened against the merge file name. A failed open leaves fieldFile
				// null, and every later report write checks for that.
				if(!fieldFile.OpenDocument(fileName,PrintBase.ReportTypes.FileFile_FLD)){
					fieldFile=null;
				}
                Project project = lx.GetProject();
				if(fieldFile!=null){
					fieldFile.WriteLine("job",this.App.PgmSet,new string[]{project.name,project.desc});
				}


				foreach(object o in SurveysData){
					cancel=false;
					InstrumentSetup PSData=(InstrumentSetup)o;

					// Only conventional (non-GPS) setups get station coordinates, swing and a
					// station block in the report; GPS setups go straight to their observations.
					if(!PSData.IsGPSData)
                    {
                        MCfilept Setup = null;
						// A 'from' number of 0 means the setup has no station point, so its
						// coordinates and swing are left as read from the file.
						if(PSData.from>0){
							Setup=drawArea.mcd.GetFilePoint(PSData.from);
							// When the station already exists in the drawing, its coordinates are
							// used directly. If the backsight point also exists, the swing is
							// derived from backsight and station positions together with the
							// circle reading.
							if(Setup!=null){
								PSData.SetAlreadyOnFile(Setup.east, Setup.north, Setup.height);
								if(PSData.topt>0){
									MCfilept target=drawArea.mcd.GetFilePoint(PSData.topt);
									if(target!=null){
										PSData.SetSwing(target.GetPointD(), Setup.GetPointD(), PSData.circle);
									}
								}
							}
							else if(xmlManager.IsPointInCgPoints(PSData.from.ToString())){
								CgPoint cgPt=xmlManager.GetCgPoint(PSData.from);
								bool foundPt=false;
								double[] coords=new double[3];
								double[] coords2=new double[3];
								MCfilept filePt=mcd.GetFilePoint(PSData.from);
								if(filePt!=null){
									CreateNewPoint(drawArea, xmlManager, NewPoint, filePt, ref cancel);
								}
								if(cgPt.pointGeometry==pointGeometryType.point){
									xmlManager.GetLXPointTypeCoords(ref coords, cgPt.Text, ref foundPt);
									PSData.SetAlreadyOnFile(coords[0], coords[1], coords[2]);
									// The backsight follows the same route as the station: it is
									// created if present in the merge MCD, and its CgPoint
									// coordinates supply the swing. Only easting and northing are
									// used.
									if(PSData.topt>0 && xmlManager.IsPointInCgPoints(PSData.topt.ToString())){
										filePt=mcd.GetFilePoint(PSData.topt);
										if(filePt!=null){
											CreateNewPoint(drawArea, xmlManager, NewPoint, filePt, ref cancel);
										}
										CgPoint topt = xmlManager.GetCgPoint(PSData.topt);
										if(topt.pointGeometry==pointGeometryType.point){
											xmlManager.GetLXPointTypeCoords(ref coords2, topt.Text, ref foundPt);
											PSData.SetSwing(new PointD(coords2[0], coords2[1]), new PointD(coords[0], coords[1]), PSData.circle);
										}
									}
								}
							}
						}
                        if (fieldFile != null)
                        {
                            fieldFile.WriteLine("station", this.App.PgmSet, PSData);
                            fieldFile.WriteLine("sideshot head", this.App.PgmSet, new string[] { });
                        }

					}

					// Every raw observation's purpose is set to "sideshot" before any point is
					// created or any report line is written.
					foreach(Observation obs in PSData.rawObservations){
                        obs.purpose = "sideshot";
						bool newObsPoint=false;
						// Observations of type Jobs are skipped entirely. When points were
						// processed in the earlier stage the targets already exist, so no points
						// are created here. Targets are created from observations only when the
						// points stage was off.
						if(obs.ObservationType!=ObservationType.Jobs){
							if(xmlManager.ProcessPoints){
								if(!xmlManager.IsPointInCgPoints(obs.targetPointName)){
									newObsPoint=false;
								}
							}else{
								newObsPoint=true;

                                xmlManager.SetTargetPointDesc(obs);

								do{
									NewPoint.CreateNewPoint(drawArea,PSData,obs,xmlManager.pointDuplicateData);
								}while(NewPoint.DuplicatePointProcess(drawArea,PSData,obs,xmlManager.pointDuplicateData,ref cancel));
                                if (PSData.IsGPSData)
                                {
                                    if (fieldFile != null)
                                    {
                                        // isGPS is shared across all setups, so the GPS header is
                                        // written once per merge, just before the first GPS
                                        // observation line.
                                        if (isGPS)
                                        {
                                            fieldFile.WriteLine("GPShead", this.App.PgmSet, new string[] { });
                                            isGPS = false;
                                        }
                                        fieldFile.WriteLine("GPS", this.App.PgmSet, obs);
                                    }
                                }
                                else  if(obs.ObservationType!=ObservationType.Coordinate){
                                        if(fieldFile!=null){
                                            if (obs.purpose == "coord check")
                                            {
                                                fieldFile.WriteLine("coord check", this.App.PgmSet, obs);
                                            }

                                            fieldFile.WriteLine("sideshot", this.App.PgmSet, obs);
                                            // An offset line follows only when at least one of the
                                            // three offsets is non-zero within the iszero
                                            // tolerance.
                                            if (!SurveyMaths.iszero(obs.offsetUpDown) || !SurveyMaths.iszero(obs.offsetLeftRight) || !SurveyMaths.iszero(obs.offsetInOut))
                                            {
                                                fieldFile.WriteLine("offset", this.App.PgmSet, obs);
                                            }
                                        }

                                }
							}
						}
						// A cancel ends only the current setup's observations; the next setup
						// clears the flag and continues.
						if(cancel){
							break;
						}
						// Counts each observation that went through point creation, which happens
						// only when points were not processed earlier.
						if(newObsPoint){
							xmlManager.pointDuplicateData.NewPointCount++;
						}

					}
				}
			}
            #endregion
            #region Process Parcels
			if(ParcelsData!=null){
				// Each parcel or alignment gets its own polyline-type layer, named from a
				// validated form of the parcel name. Its segments are drawn only when all of their
				// end points exist in the drawing.
				foreach(Polyline parcel in ParcelsData){
                    string layerName = CommonSettings.CStools.GetValidName(parcel.Name);
                    Layer layer = drawArea.LayerMng.TheLayers.CreateNewLayerTypePolyline(layerName);
					layer.SetAttributes(parcel.Name,parcel.Type,layerName,parcel.PointCodes);

					foreach(CoordinateGeometry coordGeom in parcel.Geometry){
						uint[] ptnosfIn=coordGeom.GetPtnos();
						PointD start=new PointD();
						PointD end=new PointD();
                        PointD centre = new PointD();
                        // The LandXML numbers in ptnosfIn are passed through the new-key mapping
                        // before LoadExistingPointData looks them up in the drawing, so the lookup
                        // uses the merged numbering.
                        xmlManager.SetNewPointKeys(ptnosfIn);
                        // found counts how many of start, end and centre were resolved. A line
                        // needs 2 and an arc needs 3, so an arc listed as {12, 15, 0} never draws
                        // because its centre is skipped. Geometry types other than these two are
                        // ignored.
                        int found = LoadExistingPointData(drawArea.mcd, ptnosfIn, start, end, centre);
                        switch(coordGeom.Type){
                            case "DrawLine":
                                if (found == 2)
                                {
                                    DrawLine line=new DrawLine(drawArea,start,end,ptnosfIn);
                                    drawArea.LayerMng.AddObjectToDrawingAndMC(line,layer);
                                }
                                break;
                            case "Draw2PointArc":
                                char ArcDirection;
                                if (found == 3)
                                {
                                    // Only the exact string "ccw" gives a counter-clockwise arc;
                                    // any other ArcType value, including null, is drawn clockwise.
                                    ArcDirection = coordGeom.ArcType == "ccw" ? Tool.CCW : Tool.CW;
                                    Draw2PointArc arc = new Draw2PointArc(drawArea, start, end, centre, ptnosfIn, ArcDirection);
                                    drawArea.LayerMng.AddObjectToDrawingAndMC(arc, layer);
                                }
                                break;
                        }
					}

                    #region Process Parcel Attributes

                    double x = 0.0;
                    double y = 0.0;

                    // Attribute rows start at the layer's last text position and step downward.
                    // With y = 100 and a shift of 2.5, three attributes land at 100, 97.5 and 95.
                    layer.GetLastTextPosition(null, ref x, ref y);

					foreach(PolylineProperty attribute in parcel.Properties)
                    {
                        TextXML textXML = new TextXML(attribute.Label, attribute.Value);
                        // Each attribute is stored as label/value XML behind the "__PX__" marker,
                        // the same form used for the monument and CgPoint tables below.
                        layer.CreateInternalText(x, y, "__PX__" + textXML.GetXMLData(), true);
						y-=shiftPosition;
					}

                    #endregion

                }

            }
            #endregion
            #region Process PlanFeatures
            if (PlanFeaturesData != null)
            {
                #region variables
                // These variables carry state across the mixed feature list. A Feature entry
                // selects the layer that the FieldNote and Polyline entries after it are drawn
                // into, so the order of the list matters.
                string plineLayerName="";
                string plineName = "";
                string plineType = "";
                bool hasPolyline = false;
                bool skipAnnotation = false;
                #endregion
                // Notes or polylines that appear before any Feature are drawn on the currently
                // active layer.
                Layer currentLayer = drawArea.LayerMng.TheLayers[drawArea.ActiveLayerIndex()];
                foreach (object obj in PlanFeaturesData)
                {
                    // Exact type comparison is used, so subclasses of Feature, FieldNote or
                    // Polyline are not picked up by these branches.
                    if (obj.GetType() == typeof(Feature))
                    {
                        Feature feature = (Feature)obj;
                        skipAnnotation = false;
                        // A layer whose name matches the feature is reused unchanged. Otherwise a
                        // display layer is created and given the feature's properties.
                        currentLayer = drawArea.LayerMng.GetLayerByName(feature.Name);
                        if (currentLayer == null)
                        {
                            long layerLayerID = drawArea.MCDMng.CreateNewLayerMCDAndDisplayList(
                                drawArea.LayerMng,
                                LayerTypes.Display,
                                feature.Name,
                                false,
                                false,
                                0,
                                false);
                            MClayer newLayer = drawArea.MCDMng.GetLayer(layerLayerID);
                            newLayer.ResetAttributes(feature.Properties);
                            // A named linestyle missing from the drawing is added first and the
                            // layer's ltype is set to its index plus one, so a linestyle at index
                            // 4 gives ltype 5. An existing linestyle leaves ltype as
                            // ResetAttributes set it.
                            if (feature.Properties.ContainsKey("linestyle") &&
                                drawArea.MCDMng.GetLinestyleIndexByName(feature.Properties["linestyle"]) < 0)
                            {
                                drawArea.MCDMng.Add_Symbol_To_Drawing("Linestyle", feature.Properties["linestyle"]);
                                newLayer.ltype = drawArea.MCDMng.GetLinestyleIndexByName(feature.Properties["linestyle"]) + 1;
                            }
                            currentLayer = drawArea.LayerMng.GetLayerByID(layerLayerID);
                        }
                        // A feature flagged as a polyline replaces currentLayer with a new
                        // polyline-type layer carrying the feature layer's name. Following notes
                        // and geometry go there, and hasPolyline triggers the attribute update
                        // after the loop.
                        if (feature.GetProperty("polyline") == "1")
                        {
                            #region Setup Polyline Layer
                            hasPolyline = true;
                            plineName = feature.GetProperty("polylinename");
                            plineType = feature.GetProperty("polylinetype");
                            plineLayerName = currentLayer.LayerName;
                            currentLayer = drawArea.LayerMng.TheLayers.CreateNewLayerTypePolyline(plineLayerName);
                            currentLayer.SetAttributes(plineName, plineType, plineLayerName, "11");
                            #endregion
                        }
                    }
                    if (obj.GetType() == typeof(FieldNote))
                    {
                        if (!skipAnnotation)
                        {
                            FieldNote fieldNote = (FieldNote)obj;
                            long entityID = 0;
                            if (fieldNote.IsImage)
                            {
                                DrawImage drawImageInsert = new DrawImage(drawArea, fieldNote);
                                // The image file name is resolved together with the open
                                // document's file name, or an empty string when there is no
                                // document manager.
                                drawImageInsert.SetPrimaryImage(this.App.Images.Items(),
                                    MCDtools.GetImageFileName(fieldNote.Text),
                                    drawArea.DocMng == null ? "" : drawArea.DocMng.FileName);
                                drawImageInsert.Invalidate(drawArea);
                                drawArea.LayerMng.AddObjectToDrawingAndMC(drawImageInsert, currentLayer);
                                entityID = drawImageInsert.ID;
                            }
                            else
                            {
                                // For key annotations stored as XML, the linked point numbers are
                                // translated to the merged numbering and the annotation name is
                                // rebuilt from them before the text is drawn.
                                if(MC_Constants.IsXML(fieldNote.Text)){
                                    TextXML tXML=TextXML.GetTextXML(fieldNote.Text);
                                    if(tXML != null && tXML.IsKeyAnnotation()) {
                                        uint[] ptnos = tXML.GetAnnotationLinkPoints();
                                        xmlManager.SetNewPointKeys(ptnos);
                                        tXML.Name = TextXML.CreateName(ptnos);
                                        fieldNote.Text = tXML.GetStoredXMLData();
                                    }
                                }
                                DrawText addText = new DrawText(drawArea, fieldNote);
                                drawArea.LayerMng.AddObjectToDrawingAndMC(addText, currentLayer);
                                entityID = addText.ID;
                            }
                            // The created entity's text record is looked up by layer and entity
                            // ID, for images as well as text, and gets the note's attributes when
                            // a record is found.
                            MCtext textData = drawArea.MCDMng.GetText(currentLayer.ID, entityID);
                            if (textData != null)
                            {
                                textData.ResetAttributes(fieldNote.Attributes.Properties);
                            }

                        }
                    }
                    if (obj.GetType() == typeof(Polyline))
                    {
                        if (!skipAnnotation)
                        {
                            Polyline polyline = (Polyline)obj;
                            // Location entries that parse to a non-zero number are mapped to the
                            // merged numbering and drawn as points, but only if the drawing holds
                            // a valid point with that number. Non-numeric entries are skipped.
                            foreach (string point in polyline.Locations)
                            {
                                uint ptno = 0;
                                if (uint.TryParse(point, out ptno))
                                {
                                    if (ptno > 0)
                                    {
                                        ptno = xmlManager.GetNewPointFromNewKeys(ptno);
                                        MCfilept pt = drawArea.mcd.GetFilePoint(ptno);
                                        if (pt != null && pt.IsValid())
                                        {
                                            DrawPoint newPoint = new DrawPoint(drawArea, pt.east, pt.north, pt.height, pt.Contourable(), 0, pt.code);
                                            newPoint.SetPointNo(Tool.POINT, ptno);
                                            newPoint.UniqueAdd = true; // does not allow multiple points with the same number
                                            drawArea.LayerMng.AddObjectToDrawingAndMC(newPoint, currentLayer);
                                        }
                                    }
                                }
                            }
                            // Segments are handled exactly as in the parcel stage, drawn on
                            // whichever layer the preceding Feature selected.
                            foreach (CoordinateGeometry coordGeom in polyline.Geometry)
                            {
                                uint[] ptnosfIn = coordGeom.GetPtnos();
                                PointD start = new PointD();
                                PointD end = new PointD();
                                PointD centre = new PointD();
                                xmlManager.SetNewPointKeys(ptnosfIn);
                                int found = LoadExistingPointData(drawArea.mcd, ptnosfIn, start, end, centre);
                                switch (coordGeom.Type)
                                {
                                    case "DrawLine":
                                        if (found == 2)
                                        {
                                            DrawLine line = new DrawLine(drawArea, start, end, ptnosfIn);
                                            drawArea.LayerMng.AddObjectToDrawingAndMC(line, currentLayer);
                                        }
                                        break;
                                    case "Draw2PointArc":
                                        char ArcDirection;
                                        if (found == 3)
                                        {
                                            ArcDirection = coordGeom.ArcType == "ccw" ? Tool.CCW : Tool.CW;
                                            Draw2PointArc arc = new Draw2PointArc(drawArea, start, end, centre, ptnosfIn, ArcDirection);
                                            drawArea.LayerMng.AddObjectToDrawingAndMC(arc, currentLayer);
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }

                // Only the layer current at the end of the list gets its attributes refreshed from
                // text, even if several polyline layers were created.
                if (hasPolyline)
                {
                    currentLayer.SetAttributesFromTextAttributes();
                }
            }
            #endregion
            #region Process Surfaces
            if (SurfacesData != null)
            {
                // For each surface, the job surface is registered, its existing triangles are
                // cleared, and its vertices are added as merged point numbers. Triangles are then
                // either copied from the file or rebuilt.
                foreach (JaltaRa.Surface surface in SurfacesData)
                {
                    drawArea.MCDMng.GetJobSurfacesReadOnly();
                    drawArea.MCDMng.UpdateJobSurface(surface.Name, "", true, true);

                    TriMng Triangulator = new TriMng(drawArea, 1.0, 5.0, true, true);

                    drawArea.MCDMng.ClearTriangles(surface.Name);
                    foreach (MCSurface currentSurf in drawArea.mcd.SurfaceData.SurfacesData)
                    {
                        if (currentSurf.Name == surface.Name)
                        {
                            // Every face vertex number is translated through the new-key mapping
                            // before being added as a triangle point.
                            foreach (uint ptNo in surface.FaceIndicies.Values)
                            {
                                uint surfaceFacePoint = xmlManager.GetNewPointFromNewKeys(ptNo);
                                currentSurf.AddFastTrianglePoint(surfaceFacePoint);
                            }
                            //add faces directly to Surface valronia
                            if (surface.Faces.Count == surface.Neighbours.Count
                                && surface.Faces.Count > 0)
                            {
                                ArrayList TEVertexList = currentSurf.GetTriangleEdgeVertexList();
                                int ctr = 0;
                                foreach (JaltaRa.Face face in surface.Faces)
                                {
                                    VertexEdge vertexEdge = new VertexEdge();
                                    for (int iter = 0; iter < 3; iter++)
                                    {
                                        // A face index of 0 leaves that vertex slot at its
                                        // default. Other indices are looked up in FaceIndicies and
                                        // translated to merged numbers.
                                        if (face.indicies[iter] > 0)
                                        { //store index to points in triangles
                                            vertexEdge.v[iter] = xmlManager.GetNewPointFromNewKeys(surface.FaceIndicies[face.indicies[iter]]);
                                        }
                                    }
                                    JaltaRa.Face neighbourFace = (JaltaRa.Face)surface.Neighbours[ctr];
                                    for (int edge = 0; edge < 3; edge++)
                                    {
                                        // The neighbour entry's three indices become the
                                        // triangle's edge links as they stand, without
                                        // point-number translation.
                                        vertexEdge.e[edge] = (uint)neighbourFace.indicies[edge];
                                    }
                                    ctr++;
                                    TEVertexList.Add(vertexEdge);
                                }
                            }
                            else
                            {
                                //need to reduce overlapping triangles when adding faces


                                ArrayList TEVertexList = currentSurf.GetTriangleEdgeVertexList();
                                int ctr = 0;
                                // Vertex numbers are gathered here with a bounds check on each
                                // index, but the list is emptied straight after, so in this branch
                                // the triangles come from BuildContours over the points added
                                // above.
                                foreach (JaltaRa.Face face in surface.Faces)
                                {
                                    VertexEdge vertexEdge = new VertexEdge();
                                    for (int iter = 0; iter < 3; iter++)
                                    {
                                        int idx = face.indicies[iter];
                                        if (idx > 0 && surface.FaceIndicies.Count >= idx)
                                        { //store index to points in triangles
                                            vertexEdge.v[iter] = xmlManager.GetNewPointFromNewKeys(surface.FaceIndicies[face.indicies[iter]]);
                                        }
                                        ctr++;
                                    }
                                    TEVertexList.Add(vertexEdge);
                                }
                                TEVertexList.Clear();
                                //build triangles from raw data and store triangles edges and vertices
                                Triangulator.BuildContours(surface.Name, null);
                                drawArea.MCDMng.ResetCurrentSurfaceTriangleMng();
                                currentSurf.RemoveDeletedTriangles();
							}
						}
                    }
                    // The triangulator is finalised once per LandXML surface, after every matching
                    // job surface has been handled.
                    Triangulator.Final();

                }

            }

            #endregion

            #region Process the Monuments/CgPoints
            // Monument and CgPoint texts are laid out as tables starting at the centre of the
            // drawing's point extents. Entries whose label already exists on a layer of the
            // drawing are skipped, so merging the same file again adds no duplicate rows.
            if (!emptyprefix)
            {
                Dictionary<string, string> currentLxMpKeys = drawArea.LayerMng.TheLayers.GetAllLxMonumentKeys();
                Dictionary<string, string> currentLxKeys = drawArea.LayerMng.TheLayers.GetAllCgPointKeys();
                Dictionary<string, string> cgPointText = xmlManager.GetLxMonumentsAsText();
                Dictionary<string, uint> cgKeys = xmlManager.GetLxMonumentsTextKeys();
                PointD centre = new PointD();
                drawArea.MCDMng.GetMcd().UpdatePointExtents(); //required for new mcds
                drawArea.MCDMng.GetMcd().MChead.GetCentreWorld(centre);

                double x,y;
                x=centre.X;
                y=centre.Y;

                string txtLayerName = "Monuments-" + prefix;
                Layer txtLayer=null;
                string label;
                uint newPoint;
                if (cgPointText.Count > 0)
                {
                    drawArea.MCDMng.CreateNewLayerMCDAndDisplayList(drawArea.LayerMng, LayerTypes.Display, "Monuments",
                        false,
                        false,
                        0,
                        false,
                        false);
                    foreach (string key in cgPointText.Keys)
                    {
                        label = key;
                        // A label is replaced by the merged point number when the monument text
                        // key maps to one; otherwise the text key itself is the label.
                        if (cgKeys.ContainsKey(key))
                        {
                            newPoint = cgKeys[key];
                            label = newPoint.ToString();
                        }

                        if (!currentLxMpKeys.ContainsKey(label))
                        {
                            // The table layer is created lazily, so no polyline layer appears when
                            // every monument is already present.
                            if (txtLayer == null)
                            {
                                txtLayer = drawArea.LayerMng.TheLayers.CreateNewLayerTypePolyline("Monuments");
                                txtLayer.SetAttributes(txtLayerName, "Table", "Monuments", "");
                            }
                            TextXML textXML = new TextXML(label, "Monument", cgPointText[key]);
                            txtLayer.CreateInternalText(x, y,
                                                            "__PX__" + textXML.GetXMLData(), true);
                            y -= shiftPosition;
                        }
                    }
                }
                //Add cgPoints
                cgPointText = xmlManager.GetLxCgPointsAsText();
                cgKeys = xmlManager.GetLxCgPointsTextKeys();
                // CgPoints continue in the same column, two rows below the last monument row. With
                // centre y = 500, a shift of 3 and two monuments, rows go at 500 and 497 and the
                // CgPoints start at 488.
                y -= shiftPosition * 2;
                txtLayer = null;
                txtLayerName = "CgPoints-" + prefix;
                if (cgPointText.Count > 0)
                {
                    drawArea.MCDMng.CreateNewLayerMCDAndDisplayList(drawArea.LayerMng,
                        LayerTypes.Display,
                        "CgPoints",
                        false,
                        false,
                        0,
                        false,
                        false);
                    foreach (string key in cgPointText.Keys)
                    {
                        string label2 = key;
                        if (cgKeys.ContainsKey(key))
                        {
                            newPoint = cgKeys[key];
                            label2 = newPoint.ToString();
                        }

                        if (!currentLxKeys.ContainsKey(label2))
                        {
                            if (txtLayer == null)
                            {
                                txtLayer = drawArea.LayerMng.TheLayers.CreateNewLayerTypePolyline("CgPoints");
                                txtLayer.SetAttributes(txtLayerName, "Table", "CgPoints", "");
                            }
                            TextXML textXML = new TextXML(label2, "CgPoint", cgPointText[key]);
                            txtLayer.CreateInternalText(x, y,
                                                            "__PX__" + textXML.GetXMLData(), true);
                            y -= shiftPosition;
                        }
                    }
                }
            }

            if (xmlManager.pointDuplicateData.ResultsPointSelection)
            {
                // Selects all points created in this merge when results selection was requested;
                // this relies on StorePointDetails having been set before any point was created.
                NewPoint.CreatePointSelection(drawArea,xmlManager.pointDuplicateData);
            }

#endregion

			if(fieldFile!=null){
				fieldFile.Close();
			}
			return cancel;
        }

        /// <summary>
        /// Fills from, to and centre with drawing coordinates for up to three point numbers and
        /// returns how many were found. ptnos must hold at least one entry. A third number of 0 is
        /// treated as no centre, so {7, 9, 0} yields at most 2.
        /// </summary>
        private int LoadExistingPointData(MCD mcd, uint[] ptnos, PointD from, PointD to, PointD centre)
        {
            int found = 0;
            found += mcd.GetMCPointCoordinates(ptnos[0], from) ? 1 : 0;
            if (ptnos.Length > 1)
            {
                found += mcd.GetMCPointCoordinates(ptnos[1], to) ? 1 : 0;
            }
            if (ptnos.Length > 2 && ptnos[2] != 0){
                found += mcd.GetMCPointCoordinates(ptnos[2], centre) ? 1 : 0;
            }
            return found;
        }
		#endregion

		#region Save LandXML

		/// <summary>
		/// 
		/// </summary>
		/// <param name="drawArea"></param>
		/// <param name="landXmlMng"></param>
		/// <param name="xmlOutputFile"></param>
        /// <param name="useparcel"></param>
        /// <param name="usesurfaces"></param>
		/// <returns></returns>
        public bool SaveFile_LandXML(DrawAreaControl drawArea, LandXMLManager landXmlMng, LandXML xmlOutputFile, bool useparcel, bool usesurfaces)
        {
            // Exports selected points, geometry and surfaces to LandXML and always returns true.
            // Every layer with selected points gets a CgPoints group named after it. The ptnos
            // list keeps each point number to a single write, under the first layer that selects
            // it, so a layer whose points were all written earlier gets an empty group.
            CgPoints currentCgPoints = null;
            SortedList ptnos = new SortedList();
            for (int ctr = 0; ctr < drawArea.TheLayers.Count; ctr++)
            {
                SortedList newPtnos = new SortedList();
                if ((drawArea.TheLayers[ctr].GraphicEntities.GetSelectedPoints(newPtnos)) > 0)
                {
                    currentCgPoints = xmlOutputFile.CreateCgPoints(drawArea.TheLayers[ctr].LayerName,"","",true);
                    foreach (uint pt in newPtnos.Keys)
                    {
                        if (!ptnos.ContainsKey(pt))
                        {
                            ptnos.Add(pt, true);
                            MCfilept filePt = drawArea.mcd.GetFilePoint(pt);
                            if (filePt != null)
                            {
                                xmlOutputFile.CreateCgPoint(filePt, currentCgPoints);
                            }
                        }
                    }
                }
            }
            Parcels parcels = null;
            PlanFeatures planFeats = null;
            CoordGeom cg = null;
            Surfaces lxSurfaces = null;
            File_MCD.LX.Surface lxSurface = null;
            // Geometry is written as parcels or as plan features, never both, depending on
            // useparcel.
            if (useparcel)
            {
                parcels = xmlOutputFile.CreateParcels("", true);
            }
            else
            {
                planFeats = xmlOutputFile.CreatePlanFeatures("");
            }
            if (usesurfaces)
            {
                lxSurfaces = xmlOutputFile.CreateSurfaces("");
            }
            // pointOffset is passed by reference to every CreateLine and CreateCurve call, so
            // numbering starts at 1 and continues across all paths and layers.
            int pointOffset = 1;

            #region Parcels_PlanFeatures

                ArrayList selectedPaths = new ArrayList();
                for (int ctr = 0; ctr < drawArea.TheLayers.Count; ctr++)
                {
                    ArrayList paths = new ArrayList();
                    if ((drawArea.TheLayers[ctr].GraphicEntities.GetSelectedGeometry(paths)) > 0)
                    {
                        string name = drawArea.TheLayers[ctr].LayerName;
                        // A valid internal layer is exported as one path named with its full
                        // string name. Any other layer is split into contiguous arc and line
                        // chains, and each chain becomes its own parcel or feature named after the
                        // layer.
                        if (drawArea.TheLayers[ctr].IsValidInternalLayer())
                        {
                            selectedPaths.Clear();
                            DrawPath internalLayerGeom = new DrawPath(drawArea.TheLayers[ctr]);
                            selectedPaths.Add(internalLayerGeom);
                            name = drawArea.TheLayers[ctr].GetFullStringName(true);
                        }
                        else
                        {
                            selectedPaths.Clear();
                            drawArea.LayerMng.GetContiguoseArcLineEntities(drawArea.TheLayers[ctr].ID, selectedPaths);
                        }
                        foreach (DrawPath path in selectedPaths)
                        {
                            Parcel parcel;
                            PlanFeature planFeat;
                            if (useparcel)
                            {
                                parcel = xmlOutputFile.CreateParcel(name, parcels);
                                cg = xmlOutputFile.CreateCoordGeom("", "", parcel);
                            }
                            else
                            {
                                planFeat = xmlOutputFile.CreatePlanFeature(name, planFeats);
                                cg = xmlOutputFile.CreateCoordGeom("", "", planFeat);
                            }

                            VectorPathBase fullPath = new VectorPathBase();
                            fullPath.CopyPath(path, false);
                            int count = fullPath.Count;
                            // Segments run from vertex iter-1 to vertex iter, so a path of n
                            // vertices gives n-1 lines or curves. The arc flag, centre and
                            // direction are read from the node reached by the second GetVertex
                            // call.
                            for (int iter = 0; iter < count; iter++)
                            {
                                if (iter != 0)
                                {
                                    PointD start = fullPath.GetVertex(iter - 1);
                                    PointD end = fullPath.GetVertex(iter, true);
                                    if (fullPath.CurrentNode.IsArc)
                                    {
                                        xmlOutputFile.CreateCurve(ref pointOffset,start, end, fullPath.CurrentNode.CenterPointD, cg, fullPath.CurrentNode.IsCW);
                                    }
                                    else
                                    {
                                        xmlOutputFile.CreateLine(ref pointOffset,start, end, cg);
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion parcels

            #region Surfaces
            if (usesurfaces) {
                ArrayList surfaces = drawArea.MCDMng.GetJobSurfaces();
                foreach (MCSurface mcSurface in surfaces) {
                    // Only surfaces in use are written, and each is brought up to date with the
                    // drawing before its points and faces are exported.
                    if (mcSurface.InUse) {
                        lxSurface = xmlOutputFile.CreateSurface(mcSurface.Name,lxSurfaces);
                        mcSurface.UpdateExternalSurface(drawArea.mcd, this.App.PgmSet);
                        xmlOutputFile.CreateDefinition(mcSurface.Pnts,mcSurface.GetFaces(),lxSurface);
                    }
                }
            }
            #endregion
            return true;
        }

		#endregion

        #region SaveCSV

        /// <summary>
        /// 
        /// </summary>
        /// <param name="drawArea"></param>
        /// <param name="fileName"></param>
        /// <param name="open"></param>
        /// <returns></returns>
        public bool SaveCSV(DrawAreaControl drawArea, string fileName, string format, string key, bool open)
        {
            // The manager is disposed when the block ends. The CSV is opened for viewing only when
            // saving succeeded and open was requested, and the method reports true either way.
            using (FileManagerText manager = new FileManagerText(this.App.PgmSet, drawArea.DocMng, fileName, "csv", FileManagerBase.OpenType.Write))
            {
                ArrayList selectedEntities = drawArea.LayerMng.GetAllSelectedEntities();
                manager.LoadLayers(drawArea.LayerMng, selectedEntities);
                if (manager.SaveCSVText(drawArea.MCDMng, selectedEntities, format, key))
                {
                    if (open)
                    {
                        manager.OpenPrintFile();
                    }
                }
            }
            return true;
        }

        #endregion

        #region  JobLog

        /// <summary>
        /// 
        /// </summary>
        /// <param name="mcd"></param>
        /// <param name="JobLogMng"></param>
        /// <returns></returns>
       public bool OpenJobLogFile(MCD mcd, JobLogManager JobLogMng, string product)
        {
            try
            {
                // Any load failure is swallowed, and mcd.MCjob then keeps whatever value it had
                // before the call.
                mcd.MCjob = ObjectXMLSerializer<MCjobdata>.Load(Utility.JobLogFileName(App.PgmSet, mcd.fileID, product), SerializedFormat.Xml);
            }
            catch
            {
            }
            // A loaded log pushes its contour steps into the view settings and its messages into
            // the log manager. Without one, the log is reset and false is returned.
            if (mcd.MCjob != null)
            {
                this.App.PgmSet.GetViewSettings.MajorContourStep = mcd.MCjob.MajorContourStep;
                this.App.PgmSet.GetViewSettings.MinorContourStep = mcd.MCjob.MinorContourStep;
                JobLogMng.SetLines(mcd.MCjob.Messages);
                return true;
            }
            else
            {
                mcd.ResetJobLog();
                return false;
            }
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="mcd"></param>
        /// <param name="JobLogMng"></param>
        /// <param name="fromSaveMCD"></param>
        public void SaveJobLogFile(MCD mcd, JobLogManager JobLogMng, bool fromSaveMCD, string product)
        {
            // Uses the current file ID (oldID 0) and reloads the stored log before saving
            // (saveOnly false).
            SaveJobLogFile(mcd, JobLogMng, fromSaveMCD, 0, false, product);
        }

        /// <summary>
        /// Records a new view in the in-memory log and saves with saveOnly true, so the added view
        /// is not replaced by a reload from disk.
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
        public void SaveJobLogFile(MCD mcd, JobLogManager JobLogMng, bool fromSaveMCD, int oldID, bool saveOnly, string product)
        {
            // Nothing is saved when there is no MCD or no file ID to read or write under.
            if (mcd == null || (mcd.fileID == 0 && oldID == 0))
            {
                return;
            }
            if (oldID == 0)
            {
                oldID = mcd.fileID;
            }
            // The next print number is captured before any reload, so a save from SaveMCD keeps
            // the in-memory value even if the file on disk holds an older one.
            int printno = 1;
            if (mcd.MCjob != null)
            {
                printno = mcd.MCjob.NextPrintNo;
            }
            if (!saveOnly)
            {
                try
                {
                    // The log is read from the old ID's file but written under the current fileID,
                    // so a log stored under an earlier file ID is carried to the current one.
                    string filename = Utility.JobLogFileName(App.PgmSet, oldID, product);
                    if (File.Exists(filename))
                    {
                        mcd.MCjob = ObjectXMLSerializer<MCjobdata>.Load(filename, SerializedFormat.Xml);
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
                JobLogMng.GetLines(mcd.MCjob.Messages);
                if (fromSaveMCD)
                {
                    mcd.MCjob.MajorContourStep = this.App.PgmSet.GetViewSettings.MajorContourStep;
                    mcd.MCjob.MinorContourStep = this.App.PgmSet.GetViewSettings.MinorContourStep;
                    mcd.MCjob.NextPrintNo = printno;
                }
                // A log still at its defaults, with no messages, no views and both counters at 1,
                // is not written to disk.
                if (mcd.MCjob.Messages.Count == 0 && mcd.MCjob.Views.Count == 0
                    && mcd.MCjob.NextViewNo == 1 && mcd.MCjob.NextPrintNo == 1)
                {//not required to save
                    return;
                }
                ObjectXMLSerializer<MCjobdata>.Save(mcd.MCjob, Utility.JobLogFileName(App.PgmSet, mcd.fileID, product), SerializedFormat.Xml);
            }
            catch (Exception ex)
            {
                // An access-denied failure shows the localized message first, and the generic
                // error with the exception text follows in every case.
                if (ex.GetType() == typeof(UnauthorizedAccessException))
                {
                    MessageBox.Show(PDN_Resources.GetString("mc.File.Access.Error"));
                }
                MessageBox.Show("Save Job Log File Error: " + ex.Message);
            }
        }

		#endregion

		#region Annotation Settings Load Save

		/// <summary>
		/// Up Load druation fonts, colours.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="fileName"></param>
		/// <returns>object[] with User messages</returns>
		public string[] AnnotationSettingsSave(AnnotationData data, string fileName)
		{
			// Returns a resource key paired with the file name on success. On failure it returns
			// null after the error messages have been shown.
			string[] userFeedback=null;

			try {
				ObjectXMLSerializer<AnnotationSetting>.Save(data.AnnoSettings, fileName, SerializedFormat.Xml);
				userFeedback=new string[]{"mc.Save.Support.File",fileName};
			} catch (Exception ex) {
				if(ex.GetType()==typeof(UnauthorizedAccessException)){
					MessageBox.Show(PDN_Resources.GetString("mc.File.Access.Error"));
				}
				MessageBox.Show("File: "+fileName +" not created."+ex.ToString());
			}
			return userFeedback;
		}


		#endregion

    }
}
