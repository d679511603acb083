/*
 * Builds bearing, distance, angle and short-line table annotations for survey segments and arcs.
 * Output goes to a DXF file through DXFManager, or becomes linked text, line and circle entities
 * in the drawing. A caller first sets the mode and scale with SetScaleAndRotationPlot (DXF) or
 * SetScaleAndRotationAnnotate (drawing), then places the table origin with LoadStartPositions,
 * then calls a CreateAnnotations overload. For each unannotated straight segment,
 * FindAssociatedLines gathers touching segments on the same line, chains them into a run, and
 * annotates the pieces on each side plus the run's bearing. FindAssociatedArcs does the same for
 * arcs on the same radius, using only the short table. Every drawn item passes through
 * CommandLINE, CommandTEXTAnno or CommandCIRCLE. In the update modes these rewrite existing
 * XML-tagged texts instead of creating new ones. The methods share many scratch fields and the
 * table cursor in annoConfig, so they depend on being driven in this order.
 */
namespace DrawTools {
	using System;
	using File_MCD;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using JaltaRa;
	using CommonSettings;
	using CommonSettings.Annotation;
	using ControlBase;
	using Base;

	public class AnnotationTool : ToolObject {
		/// <summary>
		/// When non-null every line, text and circle is written to DXF and world points go through
		/// WorldToDXF_Anno; when null the Command* methods create drawing entities instead.
		/// </summary>
		DXFManager dxf;
		DrawAreaControl dac;
		LayerManager LayerMng;
		/// <summary>
		/// Shared settings object that this class also mutates: the table cursor sle/sln, the
		/// running shortLineCount, scale factors and the current stored command used during
		/// updates.
		/// </summary>
		AnnotationData annoConfig;
		CommonSettings.CurrentSettingsPlot csPlot;
		/// <summary>
		/// Chosen by the SetScaleAndRotation* methods or by CreateAnnotations(data, func); the two
		/// update modes stop CommandLINE and CommandCIRCLE from drawing and make CommandTEXTAnno
		/// rewrite matching texts instead of adding new ones.
		/// </summary>
		AnnotationEnums.AnnoFunction mode;
		/// <summary>
		/// Indices used: 0 general layer, 1 bearing layer, 2 distance layer, 3 table title, 4 to 8
		/// table column headings; each entry may be replaced in the constructor through NameMng
		/// using the key at the same index.
		/// </summary>
		string[] names;
		char ch;
		/// <summary>
		/// Segment currently being annotated; FindAssociatedLines, FindAssociatedArcs and
		/// CreateAngleAnnotations read its from, topt and centre point numbers.
		/// </summary>
		LineSegment lpos;
		/// <summary>
		/// Candidate neighbour being compared with lpos; when chained into the run its anno flag is
		/// set to 'y' so the outer loops in CreateAnnotations skip it.
		/// </summary>
		LineSegment lpos2;
		LineGroup opos;
		/// <summary>
		/// LineGroup entries for the neighbours of lpos; cleared at the start of each
		/// FindAssociated* call and sorted with SortCompare before the pieces are annotated.
		/// </summary>
		ArrayList lineGroupList;
		/// <summary>
		/// Input segments; an anno value of 'n' marks a segment still to be processed, and chaining
		/// writes 'y' into the neighbours it absorbs.
		/// </summary>
		List<LineSegment> lineSegmentList;
		/// <summary>
		/// Loaded only in the two update modes and only when some segment has a positive entity ID;
		/// searched by GetExistingItem, GetExistingTextItem and DeleteTextBearingSpreadChange, all
		/// of which return early when it is null or empty.
		/// </summary>
		ArrayList existingAnnotations;

		/// <summary>
		/// Set by StartStringTable; while non-null, CommandLINE adds its end points to this path
		/// instead of creating separate lines, and CommandTEXTAnno adds texts created with
		/// dxfBearing false to it.
		/// </summary>
		DrawPath PathData;
		int lineSegmentCount;
		/// <summary>
		/// The table header is drawn at most once per tool; ShortLineHead clears this flag on every
		/// call, including calls in update mode where nothing is drawn.
		/// </summary>
		bool drawShortHead = true;
		bool metricOutput = true;
		/// <summary>
		/// Set to 1 on Android and 0 elsewhere; 1 shifts table rows by half a row, uses the
		/// alternative offsets in GetOffset and draws text at 0.85 of textht.
		/// </summary>
		int defaultVerticalAlignCode = 0;
		/// <summary>
		/// flp and top are the run's start and end points for straight lines; in FindAssociatedArcs
		/// top holds the arc centre instead.
		/// </summary>
		MCfilept flp;
		MCfilept top;
		MCfilept apt;
		MCfilept bpt;
		/// <summary>
		/// Running start points for arc pieces on the left and right sides; each arc break advances
		/// the pointer on its side.
		/// </summary>
		MCfilept lflp;
		MCfilept rflp;
		/// <summary>
		/// start and end are point numbers of the run ends after chaining; leftcnt and rightcnt
		/// count the pieces annotated on each side.
		/// </summary>
		uint start,
		end,
		leftcnt,
		rightcnt;
		/// <summary>
		/// Number of entries added to lineGroupList in the current FindAssociated* call; the later
		/// loops iterate up to this count.
		/// </summary>
		int ocnt;
		int error;
		/// <summary>
		/// SurveyMaths.brgint results for a candidate's from and to points; a magnitude below 0.001
		/// is taken as that endpoint touching the line of lpos.
		/// </summary>
		double fside;
		double tside;
		double brga;
		double brgc;
		double dstb;
		double dstc;
		/// <summary>
		/// lastl and lastr are the chainages of the last break annotated on each side, lastd the
		/// run length, and dstl and dstr the length of the last step on each side; the duplicate
		/// checks in FindAssociatedLines compare against all of them.
		/// </summary>
		double lastl;
		double lastr;
		double lastd;
		double dstl;
		double dstr;
		double adst;
		double bdst;
		double east;
		double north;
		double ang;
		/// <summary>
		/// Entity ID of the segment being annotated; the update lookups match existing texts by
		/// LinkID against it.
		/// </summary>
		long currentEntityID;
		/// <summary>
		/// Table column offsets; the rendering code multiplies them by textht.
		/// SetScaleAndRotationAnnotate multiplies them in place, so each call to it scales the
		/// current values again.
		/// </summary>
		double[] adj = new double[15];

		/// <summary>
		/// True when no undo/redo command was active at construction; texts are then drawn but not
		/// added to the MC layer, deletions only flag the entity, and new layers get their own undo
		/// lock.
		/// </summary>
		public bool TemporaryEntities = false;

		public AnnotationTool(DrawAreaControl dacin, LayerManager LayerMngIn, AnnotationData annotationData,
				CommonSettings.CurrentSettingsPlot set, DXFManager dxfin) : base(dacin.GetApp())
		{
			// Registers the tool under "anno" before fields are copied.
			this.ToolStart("anno", dacin);
			dac = dacin;
			this.App = dac.GetApp();
			dxf = dxfin;
			LayerMng = LayerMngIn;
			annoConfig = annotationData;
			csPlot = set;
			defaultVerticalAlignCode = (Base.Platform.IsAndroid) ? 1 : 0;

			// Distance and bearing filters are copied from the program settings into annoConfig on
			// every construction, overriding whatever the caller put there.
			metricOutput = App.PgmSet.DistanceMetric;
			annoConfig.DistanceType = App.PgmSet.GetAnnotationDistanceFilter();
			annoConfig.BearingType = App.PgmSet.GetAnnotationBearingFilter();

			names = new string[] { "ANNO", "ANNOBRG", "ANNODST", "TABLE OF SHORT LINES AND CURVES", "No.", "BEARING", "DIST.", "ARC", "RADIUS" };
			string[] nameKeys =  new string[] { "Anno.Layer", "Anno.Layer.BearingFrom", "Anno.Layer.Distance", "Anno.Table.Short", "Anno.Head.No", "Anno.Head.BearingFrom", "Anno.Head.Distance", "Anno.Head.Arc", "Anno.Head.Radius" };
			// Replaces each default with the lookup for the key at the same index, so names and
			// nameKeys must stay the same length and order.
			for(int i=0; i<names.Length; i++){
				names[i] = dacin.NameMng.GetNameString(nameKeys[i], names[i]);
			}

			// general
			adj[0] = 37.0; // width each short line cell (7) + left border (4) + 17*2*5/6
			adj[1] = 18.5; // width each short line cell (7) / 2 + left border (4)
			adj[2] = 3.0; // left border (4) - 1
			adj[3] = 16.0;
			adj[4] = 23.0; // first bearing and distance
			adj[5] = 30.0;

			// standard
			adj[6] = 1.50; // left + half of 2 to translate back from centre
			adj[7] = 9.50; // left + 7 from adj[6] + 2.5 half of 5
			adj[8] = 19.50; // left + 7 from adj[7] + 2.5 half of 5
			adj[9] = 26.50; // left + 7 from adj[8] + 2.5 half of 5
			adj[10] = 33.50; // left + 7 from adj[9] + 2.5 half of 5

			// DGS
			adj[11] = 5.50;
			adj[12] = 10.0;
			adj[13] = 14.0;

			// The check happens once here, so TemporaryEntities does not follow later changes in
			// command state; the short-table methods check the live state themselves.
			if (!CaldeLin.UndoRedoManager.IsCommandActive) {
				TemporaryEntities = true;
			}
		}/* ctor */

		/// <summary>
		/// Attaching a path makes later CommandLINE calls add their points to it rather than
		/// creating separate lines.
		/// </summary>
		public void StartStringTable(DrawPath pathData ){
			PathData = pathData;
		}

		/// <summary>
		/// Prepares for DXF output: mode becomes CreateDXF and the scale and rotation come from the
		/// plot settings strings. For example PlotScale "500" gives scale = MILLIMETRE_CONVERT /
		/// 500, and Rotation "30" gives rotatePlot -30, which the loop below turns into 330.
		/// </summary>
		public void SetScaleAndRotationPlot() {
			this.mode = AnnotationEnums.AnnoFunction.CreateDXF;

			double scaleInput = 1000.0;
			double rot = 0;
			double.TryParse(csPlot.PlotScale, out scaleInput);
			double.TryParse(csPlot.Rotation, out rot);

			annoConfig.plotScale = scaleInput;
			annoConfig.scale = dac.MILLIMETRE_CONVERT / scaleInput;
			annoConfig.SetParameters("dxf");
			annoConfig.shortLineScale = annoConfig.scale;

			annoConfig.rotatePlot = -rot;
			annoConfig.circleHeight = annoConfig.textht;
			annoConfig.shortLineShift = annoConfig.textht;
			annoConfig.textHeightScaled = annoConfig.textht * annoConfig.DPIFactor;
			annoConfig.tableLineSep = annoConfig.lineSep;
			annoConfig.endSpaceScaled = annoConfig.endSpacePaperUnits * 1.25;
			annoConfig.shiftN = 0.0;
			annoConfig.offsetScale = 1.0;

			// A non-zero rotation is brought into the 0 to 360 range by adding whole turns, for
			// example -390 becomes 330 after two additions.
			if( !SurveyMaths.iszero(annoConfig.rotatePlot) ) {
				while( annoConfig.rotatePlot < 0.0 ) {
					annoConfig.rotatePlot += 360.0;
				}
			}
		}

		/// <summary>
		/// Drawing-mode setup with no DGS insert overrides.
		/// </summary>
		public void SetScaleAndRotationAnnotate(double scaleInput) {
			SetScaleAndRotationAnnotate( scaleInput, false, 0.0 );
		}
		/// <summary>
		/// Converts paper sizes to world units for drawing. The scale ratio is inverted, used to
		/// multiply text height, circle size, line separation, end space and every adj entry, then
		/// reset to 1. Later code that multiplies world distances by scale therefore leaves them
		/// unchanged while sizes already carry the factor.
		/// </summary>
		public void SetScaleAndRotationAnnotate(double scaleInput, bool dgsToolInsert, double rotation) {
			annoConfig.plotScale = scaleInput;
			this.mode = AnnotationEnums.AnnoFunction.CreateAnnotationText;

			annoConfig.scale = dac.MILLIMETRE_CONVERT / scaleInput;
			annoConfig.SetParameters("draw");
			annoConfig.shortLineScale = annoConfig.scale;

			annoConfig.circleHeight = annoConfig.textht;
			annoConfig.shortLineShift = annoConfig.textht;

			// Inversion turns the ratio into world units per paper unit, for example 0.002 becomes
			// 500, so a textht of 2 gives a textHeightScaled of 1000.
			annoConfig.scale = 1 / annoConfig.scale;
			annoConfig.offsetScale = annoConfig.scale;

			double temp = annoConfig.textHeightScaled = annoConfig.textht * annoConfig.scale;
			// Circle size is half the text height in scaled units; this replaces the value
			// assigned a few lines earlier.
			annoConfig.circleHeight = annoConfig.textht / 2.0;
			annoConfig.circleHeight *= annoConfig.scale;

			annoConfig.shortLineShift = temp;

			annoConfig.lineSep *= annoConfig.scale;
			// tableLineSep is copied before the DGS override below, so table rows keep the scaled
			// separation even when lineSep is then forced to 0.1.
			annoConfig.tableLineSep = annoConfig.lineSep;
			annoConfig.endSpaceScaled = annoConfig.endSpacePaperUnits * annoConfig.scale * 1.25;
			annoConfig.shiftN = temp / 2.0;

			for(int i=0; i<adj.Length; i++) {
				adj[i] *= annoConfig.scale;
			}

			// From here on, annotation code multiplying by scale works directly in world units,
			// and rotation is not applied in drawing mode.
			annoConfig.scale = 1;
			annoConfig.rotatePlot = 0;

			// A DGS tool insert uses fixed values for label separation and the short-line scale
			// used in the bearing spread test.
			if(dgsToolInsert) {
				annoConfig.lineSep = 0.1;
				annoConfig.shortLineScale = 50.0;
			}
		}

		/// <summary>
		/// Sets the table origin sle/sln. In DXF mode it is placed from the drawing header's
		/// minimum easting and northing, or from fixed values when not exporting to a file.
		/// Otherwise it is offset from the screen centre by a fraction of the scale distance. For
		/// example, centre (1000, 2000) with scaleDistance 100 gives (990, 2010), or (960, 2020)
		/// for DGS.
		/// </summary>
		public void LoadStartPositions(bool dxfOnly) {
			double cen_x = 0.0, cen_y = 0.0, cen_z = 0.0;
			double sw_x = cen_x;
			double sw_y = cen_y;
			double ne_x = cen_x;
			double ne_y = cen_y;

			if(dxfOnly) {
				// Extents are refreshed before the header's mine and minn fields are read.
				dac.UpdateExtents(true);

				// Although named ne, these take the header's minimum easting and northing, and
				// only they are used below.
				ne_x = ((MCD_Data)LayerMng.GetMcd()).MChead.mine;
				ne_y = ((MCD_Data)LayerMng.GetMcd()).MChead.minn;
				sw_x = ((MCD_Data)LayerMng.GetMcd()).MChead.maxe;
				sw_y = ((MCD_Data)LayerMng.GetMcd()).MChead.maxn;

				if(dxf.PlotSettings.DXF_Export_To_File) {
					annoConfig.sle = ne_x - 140.0; // below the dac.FIXED_EXTENTS_INITIAL_X  used when mcd plt file empty
					annoConfig.sln = ne_y - 10;
				} else {
					annoConfig.sle = 0.0 - 140.0; // below the dac.FIXED_EXTENTS_INITIAL_X  used when mcd plt file empty
					annoConfig.sln = 0- 10;
				}
				return;
			}

			double scaleDistance = 0.0;
			// Fills sw_x/sw_y with the screen centre and scaleDistance with a view size used for
			// the offsets below.
			LayerMng.GetScreenCentre(ref sw_x, ref sw_y, ref scaleDistance);
			if(IsDGS) {
				annoConfig.sle = sw_x - scaleDistance * 0.4;
				annoConfig.sln = sw_y + scaleDistance * 0.2;
			} else {
				annoConfig.sle = sw_x - scaleDistance * 0.1;
				annoConfig.sln = sw_y + scaleDistance * 0.1;
			}
		}

		/// <summary>
		/// This Create Annotations sets up for annotation generation
		/// for all segments or curves.
		/// </summary>
		public void CreateAnnotations(PointRangeManager ri){
			// Selects every point range into a fresh segment list and annotates it in the mode
			// already set by the SetScaleAndRotation* call.
			lineGroupList = new ArrayList();
			lineSegmentList = new List<LineSegment>();
			ri.SetOutput(lineSegmentList);
			ri.SelectAll(false, false);
			lineSegmentCount = lineSegmentList.Count;
			this.CreateAnnotations();
		}

		public void CreateAnnotations(List<LineSegment> data, string func){
			// A func value matching none of these strings leaves mode unchanged from its previous
			// setting.
			if(func == "Create" || func == "Vertex") {
				this.mode = AnnotationEnums.AnnoFunction.CreateAnnotationText;
			} else if(func == "Update") {
				this.mode = AnnotationEnums.AnnoFunction.UpdateAnnotationText;
			} else if(func == "55.Change.Annotate.Renumber") {
				this.mode = AnnotationEnums.AnnoFunction.UpdateAnnotationShortKeys;
			}

			lineGroupList = new ArrayList();
			lineSegmentList = data;
			lineSegmentCount = lineSegmentList.Count;

			// Collects each distinct positive entity ID once; this key set selects the existing
			// annotation texts to update.
			SortedList sl = new SortedList();
			for(int i=0; i<lineSegmentCount; i++){
				long link = lineSegmentList[i].entityID;
				if(link > 0 && !sl.ContainsKey(link)) {
					sl.Add(link, true);
				}
			}

			// Existing texts are fetched only in the update modes and only when at least one
			// segment carries a linked entity.
			if((mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText || mode == AnnotationEnums.AnnoFunction.UpdateAnnotationShortKeys) && sl.Keys.Count > 0) {
				existingAnnotations = LayerMng.GetAnnotationText(sl);
			}

			// Create Annotation has already passed LayerManager.UpdateAnnotation
			if( ( (mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText || mode == AnnotationEnums.AnnoFunction.UpdateAnnotationShortKeys)&& sl.Count > 0 
				  || mode == AnnotationEnums.AnnoFunction.CreateAnnotationText ) ) {

				// "Vertex" requests an angle label between the first two segments instead of line
				// and arc annotation.
				if(func == "Vertex"){
					CreateAngleAnnotations();
				} else {
					CreateAnnotations();
				}
			}/* End of If CreateAnnotationText || existing.Count > 0 */
		} /* End of CreateAnnotations */


		/// <summary>
		/// Labels the angle between the first two segments of the list at a fillet point inside the
		/// corner. Both must be straight with resolvable end points, must not be the same line,
		/// must meet near their ends, and neither may be short. Right angles and straight
		/// continuations get no label.
		/// </summary>
		public void CreateAngleAnnotations()
		{
			if(lineSegmentCount < 2) {
				return;
			}
			int i;
			int count = 0;
			double[] lastd = new double[2];
			PointW[] pt = new PointW[4];
			uint[]   po = new uint[4];

			// Each straight segment with both points found adds two entries to pt and po, so count
			// reaches 4 only when both segments qualify.
			for(i = 0; i < 2; i++) { // just 2 for the angle
				lpos = lineSegmentList[i];
				if (lpos.centre == 0) {
					currentEntityID = lpos.entityID;
					flp = LayerMng.GetFilePoint(lpos.from);
					top = LayerMng.GetFilePoint(lpos.topt);
					if (flp != null && top != null) {
						po[count] = lpos.from;
						pt[count++] = flp.GetPointW();
						po[count] = lpos.topt;
						pt[count++] = top.GetPointW();
					}
				}
			}

			// this is a last line to first line angle
			if( po[0] == po[2] && po[1] == po[3] ) {
				count = 0;
			}
			if( po[1] == po[2] && po[0] == po[3] ) {
				count = 0;
			}
			if(count == 4) {
				bool doit = false;
				PointW ipt = new PointW();
				// The intersection must lie within 1.25 times each line's length of all four end
				// points. For a 10-unit line that limit is 12.5, which rejects lines meeting well
				// beyond their ends.
				if(SurveyMaths.linesIntersect(pt, ipt, true, false, false)) {
					double length1 = SurveyMaths.distance(pt[0], pt[1]) * 1.25;
					double length2 = SurveyMaths.distance(pt[2], pt[3]) * 1.25;
					if( !annoConfig.IsLineShortTableEntry(length1) &&
						!annoConfig.IsLineShortTableEntry(length2) &&
						SurveyMaths.distance(ipt, pt[0]) < length1 && SurveyMaths.distance(ipt, pt[1]) < length1 &&
						SurveyMaths.distance(ipt, pt[2]) < length2 && SurveyMaths.distance(ipt, pt[3]) < length2) {
						doit = true;
					}
				}
				if( doit ){		
					PointW p3 = new PointW();
					double brga = 0.0;
					double fsida = 0.0;
					double apex = 90.0;
					double ap = 0.0;
					double m = 4.0;
					double mmr = (annoConfig.circleHeight + annoConfig.lineSep) * m;
					// The first fillet, with a radius of four label sizes, only yields the angle
					// ap. The radius is then recomputed, 4.8 times when ap exceeds 99.999 and 3.8
					// times otherwise, and the fillet is run again for the final point p3.
					if(GeometryTools.FilletBetweenTwoLines(mmr, pt, null, p3, ref brga, ref fsida, ref ap)){
						
						m = (ap > 99.999) ? 4.8 : 3.8;
						mmr = (annoConfig.circleHeight + annoConfig.lineSep) * m;

						p3.Reset();
						GeometryTools.FilletBetweenTwoLines(mmr, pt, null, p3, ref brga, ref fsida, ref ap);

						if( !(SurveyMaths.issamebearing(ap, 90.0) || SurveyMaths.issamebearing(ap, 180.0)) ) {
							
							// polar overwrites apex with the bearing from p3 towards the
							// intersection; the initial 90 is not used after this call.
							SurveyMaths.polar(p3.ToPointD(), ipt.ToPointD(), ref apex, ref mmr);
							int code72 = 4;
							string txt = annoConfig.GetDisplayTextBearing(ap, 10.0, App.PgmSet);
							double addon = 0.0;
							// Adds 360 or 180 depending on GetUprightBearing, so the label text is
							// turned to read upright; 90 is then subtracted along with the plot
							// rotation.
							if( annoConfig.GetUprightBearing(apex) < 180.0 ){
								addon = 360.0;
							} else {
								addon = 180.0;
							}
							CommandTEXTAnno(names[1], txt, code72, annoConfig, apex + addon - annoConfig.rotatePlot - 90, p3.e, p3.n, false, CSconstants.KeyTypes.KeyBearing, TextXML.CreateVertexName(po));
						}
					}
				}
			}
		}

		/// <summary>
		/// Two passes: every unannotated straight segment first, then every unannotated arc.
		/// Because chaining marks absorbed neighbours 'y' while the loop runs, each run is
		/// annotated once from its first unprocessed member.
		/// </summary>
		public void CreateAnnotations()
		{
			for(int i = 0; i < lineSegmentCount; i++) {
				lpos = lineSegmentList[i];
				// if an association to a long line and it doesn't already have annotation (for now...)
				if (lpos.anno == 'n' && lpos.centre == 0) {
					currentEntityID = lpos.entityID;
					FindAssociatedLines(); // annotate the long lines first
				}
			}

			// process arc-like associated lines second
			for(int i = 0; i < lineSegmentCount; i++) {
				lpos = lineSegmentList[i];
				// if an association to a long line and it doesn't already have annotation (for now...)
				if (lpos.anno == 'n' && lpos.centre != 0) {
					currentEntityID = lpos.entityID;
					FindAssociatedArcs();
				}
			}
		}

		/// <summary>
		/// Annotates one straight run through lpos. It finds straight segments touching the line of
		/// lpos and chains those marked 'o' into a longer run by matching point numbers. It then
		/// turns the remaining neighbours into chainages along the run and labels each left and
		/// right piece with a distance or a short-table row. Finally it labels the whole run's
		/// bearing. It returns the result of the last Annotate call, or 0 if a run end cannot be
		/// found.
		/// </summary>
		public int FindAssociatedLines()
		{
			int i = 0;
			double brgf = 0.0;
			double brgt = 0.0;
			ocnt = 0;
			lineGroupList.Clear();

			// ReverseSides swaps the from and to points, which flips which neighbours count as
			// left and right.
			if(!annoConfig.ReverseSides) {
				flp = LayerMng.GetFilePoint(lpos.from);	// we have the from and to (and centre)
				top = LayerMng.GetFilePoint(lpos.topt);
			} else {
				flp = LayerMng.GetFilePoint(lpos.topt);
				top = LayerMng.GetFilePoint(lpos.from);
			}

			SurveyMaths.polar(top.east - flp.east, top.north - flp.north, ref brga, ref fside);

			for(i = 0; i < lineSegmentCount; i++) {
				lpos2 = lineSegmentList[i];

				// Only other straight segments are compared; ReferenceEquals excludes lpos itself
				// even when another entry has identical points.
				if( !ReferenceEquals(lpos, lpos2) && lpos2.centre == 0 ) {	// not itself                // and a line?
					apt = LayerMng.GetFilePoint(lpos2.from);
					bpt = LayerMng.GetFilePoint(lpos2.topt);

					SurveyMaths.polar(flp.east - apt.east, flp.north - apt.north, ref brgc, ref dstc);
					SurveyMaths.brgint(brga, brga + 90.0, brgc, dstc, ref dstb, ref fside);

					SurveyMaths.polar(flp.east - bpt.east, flp.north - bpt.north, ref brgc, ref dstc);
					SurveyMaths.brgint(brga, brga + 90.0, brgc, dstc, ref dstb, ref tside);

					// A candidate lying along the line at both ends that is already annotated is
					// ignored.
					if( Math.Abs(fside) < 0.001 && Math.Abs(tside) < 0.001 && lpos2.anno == 'y') {
						continue;
					}

					if(Math.Abs(fside) < 0.001) { // 'fside' distance is near zero to the original.
						// Finding another entry with the same or reversed end points ends the
						// whole search with break, so candidates after it in the list are never
						// examined.
						if((lpos.from == lpos2.from && lpos.topt == lpos2.topt) || (lpos.from == lpos2.topt && lpos.topt == lpos2.from)) {
							break; // it is the same line
						}

						ocnt++; // if not coincident, add it to the list
						// Stored with its touching end first and the other end's offset as the
						// last argument.
						opos = new LineGroup(lpos2.from, lpos2.topt, i, tside);
						lineGroupList.Add(opos);

					} else if(Math.Abs(tside) < 0.001) {
						ocnt++; // if not coincident, add it to the list
						opos = new LineGroup(lpos2.topt, lpos2.from, i, fside);
						lineGroupList.Add(opos);
					}
				}
			}

			// The run begins as lpos alone, and chaining below extends start and end outward.
			start = lpos.from;
			end = lpos.topt;

			int j = 0;
			int cnt = 0;
			for(i = 0; i < ocnt; i++) {
				opos = (LineGroup)lineGroupList[i];
				// Counts entries with side 'o'; the chaining loop stops once it has absorbed that
				// many.
				if(opos.side == 'o') {
					cnt++;
				}
			}

			int expandLimit = 10000;
			int expandCounts = 0;
			if(!annoConfig.ExpandSegments) {
				// Each pass extends start or end by any unused 'o' entry sharing a run end point.
				// For example, with lpos 5 to 6 and entries 6-7 then 7-8 in that order, one pass
				// gives end 7 and then end 8. An entry that never connects keeps the loop running
				// until 10000 passes.
				while(j < cnt) { // covers only the cases where the original could not connect to both ends of any of the lines
					expandCounts++;
					for(i = 0; i < ocnt; i++) {
						opos = (LineGroup)lineGroupList[i];
						if(opos.side == 'o' && !opos.hit) {
							if(opos.onPointNo == start) {
								start = opos.offPointNo;
								// For 'o' entries the distance field is read as the segment's
								// index into lineSegmentList.
								lpos2 = lineSegmentList[(int)opos.distance];
								lpos2.anno = 'y'; // as done
								opos.hit = true;
							} else if(opos.offPointNo == start) {
								start = opos.onPointNo;
								lpos2 = lineSegmentList[(int)opos.distance];
								lpos2.anno = 'y'; // as done
								opos.hit = true;
							} else if(opos.onPointNo == end) {
								end = opos.offPointNo;
								lpos2 = lineSegmentList[(int)opos.distance];
								lpos2.anno = 'y'; // as done
								opos.hit = true;
							} else if(opos.offPointNo == end) {
								end = opos.onPointNo;
								lpos2 = lineSegmentList[(int)opos.distance];
								lpos2.anno = 'y'; // as done
								opos.hit = true;
							}

							if( opos.hit ) {
								j++;
							}
						}
					}
					// break after expandLimit checks to stop any infinite loop
					if( expandCounts > expandLimit) {
						break;
					}
				}
			}

			// There is a special case where the list end must have a line connect to it that does not connect
			// to the list at the list end - special calculations then apply to make the sides match

			// first process: these is the distance, brg offset between the last point and the original 'start' ... connecting all the sides

			flp = LayerMng.GetFilePoint(start);	// last flp of the list now
			top = LayerMng.GetFilePoint(end);
			// The run ends are re-read after chaining; a missing end point stops the method with 0
			// before anything is drawn.
			if( flp == null || top == null ) return 0;
			SurveyMaths.polar(flp.east, flp.north, ref brgf, ref lastd);
			SurveyMaths.coord(brgf + annoConfig.rotatePlot, lastd * annoConfig.scale, ref east, ref north);

			// Get total Distance
			SurveyMaths.polar(top.north - flp.north, top.east - flp.east, ref brgt, ref lastd);

			// distance all sides and short lines
			for(i = 0; i < ocnt; i++) {
				opos = (LineGroup)lineGroupList[i];
				if(opos.side != 'o') { // if not from origin calculation
					apt = LayerMng.GetFilePoint(opos.onPointNo);

					// we know this is the last point
					SurveyMaths.polar(apt.east - flp.east, apt.north - flp.north, ref brgf, ref adst);
					SurveyMaths.polar(apt.east - top.east, apt.north - top.north, ref brgf, ref bdst);

					if( adst <= lastd && bdst <= lastd ){
						opos.distance = adst;
					} else {
						opos.distance = lastd + 5.0; // put it out to the end
					}
				}
			}

			// annotate the segments also
			lineGroupList.Sort(new SortCompare());

			// this is from start point (flp), bearing the result from flp-top
			SurveyMaths.polar(top.east - flp.east, top.north - flp.north, ref brgf, ref lastd);
			string linkTxt = TextXML.CreateName(flp.ptno, top.ptno);

			lastl = lastr = 0.0;
			leftcnt = rightcnt = 0;

			// Walks the breaks and labels the piece from the previous break on that side to this
			// one. A piece passing IsLineShortTableEntry goes to the table row instead of an
			// inline distance.
			for(i = 0; i < ocnt; i++) {
				opos = (LineGroup)lineGroupList[i];
				// this check done twice... due to late additions
				if( opos.side != 'o' && opos.distance > 0.001 && (lastd - opos.distance) > 0.001 ) {
					if(opos.side == 'l') {
						if(opos.distance != lastl) {
							// skip a duplicated entry distance calc
							if(opos.distance != lastr || (opos.distance - lastl) != dstr) {
								if(annoConfig.IsLineShortTableEntry(opos.distance - lastl)) {
									error = AnnotateLineShortTable(opos.distance, lastl, brgf, brgt, flp.east, flp.north, 'l', linkTxt);
								} else {
									error = AnnotateDistance(opos.distance, (double)lastl, brgf, brgt, flp.east, flp.north, 'l', linkTxt);
								}
								leftcnt++;
							}
							dstl = opos.distance - lastl;
							lastl = opos.distance;
						}
					} else {
						if(opos.distance != lastr) {
							// skip a duplicated entry distance calc
							if(opos.distance != lastl || (opos.distance - lastr) != dstl) {
								if(annoConfig.IsLineShortTableEntry(opos.distance - lastr)) {
									error = AnnotateLineShortTable(opos.distance, lastr, brgf, brgt, flp.east, flp.north, 'r', linkTxt);
								} else {
									error = AnnotateDistance(opos.distance, (double)lastr, brgf, brgt, flp.east, flp.north, 'r', linkTxt);
								}
								rightcnt++;
							}
							dstr = opos.distance - lastr;
							lastr = opos.distance;
						}
					}
				}
			}
			// With breaks on both sides, the last piece to the run end is labelled on each side.
			// The left one is skipped when both sides stopped at the same chainage. The bearing of
			// the whole run then goes to the second row on the side with more breaks.
			if( !SurveyMaths.iszero(lastl) && !SurveyMaths.iszero(lastr) ) {
				if(lastd > lastl && lastr != lastl) {
					if(annoConfig.IsLineShortTableEntry((lastd - lastl) ) ) {
						error = AnnotateLineShortTable(lastd, lastl, brgf, brgt, flp.east, flp.north, 'l', linkTxt);
					} else {
						error = AnnotateDistance(lastd, (double)lastl, brgf, brgt, flp.east, flp.north, 'l', linkTxt);
					}
				}
				if(lastd > lastr) {
					if( annoConfig.IsLineShortTableEntry((lastd - lastr) ) ) {
						error = AnnotateLineShortTable(lastd, lastr, brgf, brgt, flp.east, flp.north, 'r', linkTxt);
					} else {
						error = AnnotateDistance(lastd, (double)lastr, brgf, brgt, flp.east, flp.north, 'r', linkTxt);
					}
				}
				if( !annoConfig.IsLineShortTableEntry(lastd) ) {
					// 'm' and 's' ask GetOffset for a second row on the left or right. ch is only
					// reassigned when the whole run is not short, otherwise it keeps its earlier
					// value.
					if(leftcnt > rightcnt) {
						ch = 'm';
					} else {
						ch = 's';
					}
				}
				error = AnnotateBearing(lastd, brgf, brgt, flp.east, flp.north, ch, linkTxt);
			} else if( !SurveyMaths.iszero(lastl) ) {
				if(annoConfig.IsLineShortTableEntry((lastd - lastl) ) ) {
					error = AnnotateLineShortTable(lastd, lastl, brgf, brgt, flp.east, flp.north, 'l', linkTxt);
				} else {
					error = AnnotateDistance(lastd, (double)lastl, brgf, brgt, flp.east, flp.north, 'l', linkTxt);
				}
				if( !annoConfig.IsLineShortTableEntry(lastd) ) {
					error = AnnotateDistance(lastd, 0.0, brgf, brgt, flp.east, flp.north, 's', linkTxt);
				}
				error = AnnotateBearing(lastd, brgf, brgt, flp.east, flp.north, 'r', linkTxt);
			} else if( !SurveyMaths.iszero(lastr) ) {
				if(annoConfig.IsLineShortTableEntry((lastd - lastr) ) ) {
					error = AnnotateLineShortTable(lastd, lastr, brgf, brgt, flp.east, flp.north, 'r', linkTxt);
				} else {
					error = AnnotateDistance(lastd, (double)lastr, brgf, brgt, flp.east, flp.north, 'r', linkTxt);
				}
				if( !annoConfig.IsLineShortTableEntry(lastd) ) {
					error = AnnotateDistance(lastd, 0.0, brgf, brgt, flp.east, flp.north, 'm', linkTxt);
				}
				error = AnnotateBearing(lastd, brgf, brgt, flp.east, flp.north, 'l', linkTxt);
			}

			// deal with situations where only short short lines to 'end' exist
			if( SurveyMaths.iszero(lastl) && SurveyMaths.iszero(lastr) ) {
				if(annoConfig.IsLineShortTableEntry(lastd)) {
					error = AnnotateLineShortTable(lastd, 0.0, brgf, brgt, flp.east, flp.north, 'l', linkTxt);
				} else {
					error = AnnotateDistance(lastd, 0.0, brgf, brgt, flp.east, flp.north, 'l', linkTxt, true);
					error = AnnotateBearing(lastd, brgf, brgt, flp.east, flp.north, 'r', linkTxt, true);
				}
			}
			return error;
		} /* End of FindAssociatedLines */

		/// <summary>
		/// Annotates one arc run through lpos, where top holds the centre. It finds other
		/// unannotated arcs with an end on the same radius and chains the 'o' entries into the run.
		/// It measures breaks as arc lengths from the run start, and writes every piece, left or
		/// right, as a row in the short table.
		/// </summary>
		public int FindAssociatedArcs()
		{
			int i;
			double brgf;
			double radius;

			brgf = radius = 0.0;
			ocnt = 0;
			lineGroupList.Clear();

			flp = LayerMng.GetFilePoint(lpos.from);
			top = LayerMng.GetFilePoint(lpos.centre);
			SurveyMaths.polar(flp.east - top.east, flp.north - top.north, ref brgf, ref radius);

			for(i = 0; i < lineSegmentCount; i++) {
				lpos2 = lineSegmentList[i];

				// if they are not the same segment and not a straight line
				if( !ReferenceEquals(lpos, lpos2) && lpos2.centre != 0 ) {	// not itself
					apt = LayerMng.GetFilePoint(lpos2.from);
					bpt = LayerMng.GetFilePoint(lpos2.topt);

					SurveyMaths.polar(apt.east - top.east, apt.north - top.north, ref brgf, ref adst);
					SurveyMaths.polar(bpt.east - top.east, bpt.north - top.north, ref brgf, ref bdst);

					if( lpos2.anno == 'n') {
						// An end point within 0.001 of the radius counts as lying on this circle;
						// the entry starts at that end and stores the other end's radial
						// difference.
						if(Math.Abs(adst - radius) < 0.001 || Math.Abs(bdst - radius) < 0.001) {
							if(Math.Abs(adst - radius) < 0.001) {
								ocnt++; // if not coincident, add it to the list
								opos = new LineGroup(lpos2.from, lpos2.topt, i, (bdst - radius));
								lineGroupList.Add(opos);
							} else if(Math.Abs(bdst - radius) < 0.001) {
								ocnt++; // if not coincident, add it to the list
								opos = new LineGroup(lpos2.topt, lpos2.from, i, adst - radius);
								lineGroupList.Add(opos);
							}
						}
					}
				}
			}
			string linkTxt = TextXML.CreateName(lpos.from, lpos.topt, lpos.centre);

			start = lpos.from;
			end = lpos.topt;
			// Unlike the line case this is a single pass in list order, so each 'o' entry can
			// extend the run only when it already touches a current end at that point in the loop.
			if(!annoConfig.ExpandSegments) {
				for(i = 0; i < ocnt; i++) {
					opos = (LineGroup)lineGroupList[i];
					if(opos.side == 'o') {
						if(opos.onPointNo == start) {
							lpos2 = lineSegmentList[(int)opos.distance];
							if(lpos2.centre != 0) {
								start = opos.offPointNo;
								lpos2.anno = 'y'; // as done
							}
						} else if(opos.offPointNo == start) {
							lpos2 = lineSegmentList[(int)opos.distance];
							if(lpos2.centre != 0) {
								start = opos.onPointNo;
								lpos2.anno = 'y'; // as done
							}
						} else if(opos.onPointNo == end) {
							lpos2 = lineSegmentList[(int)opos.distance];
							if(lpos2.centre != 0) {
								end = opos.offPointNo;
								lpos2.anno = 'y'; // as done
							}
						} else if(opos.offPointNo == end) {
							lpos2 = lineSegmentList[(int)opos.distance];
							if(lpos2.centre != 0) {
								end = opos.onPointNo;
								lpos2.anno = 'y'; // as done
							}
						}
					}
				}
			}

			flp = LayerMng.GetFilePoint(start);	// last flp of the list now
			bpt = LayerMng.GetFilePoint(end);

			if( flp == null || bpt == null ) return 0;

			SurveyMaths.polar(flp.east - top.east, flp.north - top.north, ref brga, ref radius);
			SurveyMaths.polar(bpt.east - top.east, bpt.north - top.north, ref brgc, ref radius);

			// The swept angle runs from the end bearing round to the start bearing, wrapped into 0
			// to 360, then becomes arc length. For example, start 90 and end 30 give 60 degrees,
			// which at radius 10 is 10.47. Start 30 and end 90 give 300 degrees, or 52.36.
			ang = brga - brgc;
			if( ang < 0.0 ) ang += 360.0;

			lastd = ang * 2 * Math.PI * radius / 360.0;

			// distance all sides and short lines
			for(i = 0; i < ocnt; i++) {
				opos = (LineGroup)lineGroupList[i];
				// Breaks get arc lengths from the run start the same way; anything past the run
				// length becomes lastd + 5 and is filtered out below.
				if(opos.side != 'o') { // if not from origin calculation
					apt = LayerMng.GetFilePoint(opos.onPointNo);

					SurveyMaths.polar(apt.east - top.east, apt.north - top.north, ref brgc, ref adst);
					ang = brga - brgc;
					if( ang < 0.0 ) ang += 360.0;

					adst = ang * 2 * Math.PI * radius / 360.0;
					if( adst <= lastd) {
						opos.distance = adst;
					} else {
						opos.distance = lastd + 5.0; // put it out to the end
					}
				}
			}

			// annotate the segments also
			lineGroupList.Sort(new SortCompare());

			// flp is the Arc start point as in the Arc Line Segment centre=value
			apt = bpt;
			bpt = LayerMng.GetFilePoint(lpos.centre);

			SurveyMaths.polar(bpt.east, bpt.north, ref brgf, ref adst);
			SurveyMaths.coord(brgf + annoConfig.rotatePlot, adst * annoConfig.scale, ref east, ref north);

			SurveyMaths.polar(bpt.east - flp.east, bpt.north - flp.north, ref brgf, ref adst);

			// Both side pointers start at the run start, so the first piece on each side begins
			// there.
			lflp = rflp = flp; // set for subsequent pointers

			lastl = lastr = 0.0;
			leftcnt = rightcnt = 0;

			// Each qualifying break writes one table row for the piece from the previous point on
			// its side to this break, then moves that side's pointer to the break.
			for(i = 0; i < ocnt; i++) {
				opos = (LineGroup)lineGroupList[i];
				// this check twice
				if( opos.side != 'o' && opos.distance > 0.001 && (lastd - opos.distance) > 0.001 ) {
					apt = LayerMng.GetFilePoint(opos.onPointNo);
					if(opos.side == 'l') {
						error = AnnotateArcShortTable(lflp, bpt, apt, flp.east, flp.north, 'l', linkTxt); // left
						lastl = opos.distance;
						lflp = apt;
						leftcnt++;
					} else {
						error = AnnotateArcShortTable(rflp, bpt, apt, flp.east, flp.north, 'r', linkTxt); // right
						lastr = opos.distance;
						rflp = apt;
						rightcnt++;
					}
				}
			}

			// complete with the end to one or both the end pointers
			if( !SurveyMaths.iszero(lastl) && !SurveyMaths.iszero(lastr) ) {
				// The closing pieces use the run end as their far point.
				error = AnnotateArcShortTable(lflp, bpt, LayerMng.GetFilePoint(end), flp.east, flp.north, 'l', linkTxt); // left
				error = AnnotateArcShortTable(rflp, bpt, LayerMng.GetFilePoint(end), flp.east, flp.north, 'r', linkTxt); // right
			} else if( !SurveyMaths.iszero(lastl) ) {
				error = AnnotateArcShortTable(lflp, bpt, LayerMng.GetFilePoint(end), flp.east, flp.north, 'l', linkTxt); // left
			} else if( !SurveyMaths.iszero(lastr) ) {
				error = AnnotateArcShortTable(rflp, bpt, LayerMng.GetFilePoint(end), flp.east, flp.north, 'r', linkTxt); // right
			}

			// possible arc of all short lines
			if( SurveyMaths.iszero(lastl) && SurveyMaths.iszero(lastr) ) {
				error = AnnotateArcShortTable(lflp, bpt, apt, flp.east, flp.north, 'l', linkTxt); // left
			}

			return error;
		} /* End of FindAssociatedArcs */

		/// <summary>
		/// Draws the grid of one table row: a bottom rule and vertical dividers at adj[2], adj[3],
		/// adj[4], adj[5] and adj[0] times textht, all at the current sln. With unscaled adj and
		/// textht 2 the dividers fall at 6, 32, 46 and 60, with the right edge at 74. The header is
		/// requested first, and does nothing after its first call.
		/// </summary>
		public void ShortLineDetail() {
			// draw a short line
			if(mode != AnnotationEnums.AnnoFunction.UpdateAnnotationText) {
				double half = ShortLineHead();
				// On Android the row is drawn half a row higher and sln is restored afterwards, so
				// only the lines move, not the cursor.
				if(defaultVerticalAlignCode == 1) {
					annoConfig.sln += half;
				}
				if(!annoConfig.DGSToolRadiusOnly){
					CommandLINE(names[0], (annoConfig.sle), (annoConfig.sln - annoConfig.tableLineSep), (annoConfig.sle + (adj[0] * annoConfig.textht)), (annoConfig.sln - annoConfig.tableLineSep));
					CommandLINE(names[0], (annoConfig.sle), (annoConfig.sln - annoConfig.tableLineSep), (annoConfig.sle), (annoConfig.sln + (annoConfig.shortLineShift + annoConfig.tableLineSep)));
					CommandLINE(names[0], (annoConfig.sle + (adj[2] * annoConfig.textht)), (annoConfig.sln - annoConfig.tableLineSep), (annoConfig.sle + (adj[2] * annoConfig.textht)), (annoConfig.sln + (annoConfig.shortLineShift + annoConfig.tableLineSep)));
					CommandLINE(names[0], (annoConfig.sle + (adj[3] * annoConfig.textht)), (annoConfig.sln - annoConfig.tableLineSep), (annoConfig.sle + (adj[3] * annoConfig.textht)), (annoConfig.sln + (annoConfig.shortLineShift + annoConfig.tableLineSep)));
					CommandLINE(names[0], (annoConfig.sle + (adj[4] * annoConfig.textht)), (annoConfig.sln - annoConfig.tableLineSep), (annoConfig.sle + (adj[4] * annoConfig.textht)), (annoConfig.sln + (annoConfig.shortLineShift + annoConfig.tableLineSep)));
					CommandLINE(names[0], (annoConfig.sle + (adj[5] * annoConfig.textht)), (annoConfig.sln - annoConfig.tableLineSep), (annoConfig.sle + (adj[5] * annoConfig.textht)), (annoConfig.sln + (annoConfig.shortLineShift + annoConfig.tableLineSep)));
					CommandLINE(names[0], (annoConfig.sle + (adj[0] * annoConfig.textht)), (annoConfig.sln - annoConfig.tableLineSep), (annoConfig.sle + (adj[0] * annoConfig.textht)), (annoConfig.sln + (annoConfig.shortLineShift + annoConfig.tableLineSep)));
				}
				if(defaultVerticalAlignCode == 1) {
					annoConfig.sln -= half;
				}
			}
		} /* End of ShortLineDetail */

		/// <summary>
		/// Draws the table title box and the column heading row once, moving sln down a row after
		/// each (2 * tableLineSep + shortLineShift). It returns the Android half-row shift,
		/// shortLineShift / 2 * 1.2, for example 1.5 when the shift is 2.5. In radius-only DGS mode
		/// no lines or title are drawn and only the No. and RADIUS headings are written.
		/// </summary>
		public double ShortLineHead() {
			double half = annoConfig.shortLineShift / 2 * 1.2;
			// draw a short line
			if(drawShortHead && mode != AnnotationEnums.AnnoFunction.UpdateAnnotationText) {
				int code72 = 1;
				string layer = names[0];
				bool drgt = annoConfig.DGSToolRadiusOnly;
				if(defaultVerticalAlignCode == 1) {
					annoConfig.sln += half;
				}
				if(!drgt) {
					CommandLINE(layer, (annoConfig.sle), (annoConfig.sln + (annoConfig.shortLineShift + annoConfig.tableLineSep)), (annoConfig.sle + (adj[0] * annoConfig.textht)), (annoConfig.sln + (annoConfig.shortLineShift + annoConfig.tableLineSep)));
					CommandLINE(layer, (annoConfig.sle), (annoConfig.sln - annoConfig.tableLineSep), (annoConfig.sle + (adj[0] * annoConfig.textht)), (annoConfig.sln - annoConfig.tableLineSep));
					CommandLINE(layer, (annoConfig.sle), (annoConfig.sln - annoConfig.tableLineSep), (annoConfig.sle), (annoConfig.sln + (annoConfig.shortLineShift + annoConfig.tableLineSep)));
					CommandLINE(layer, (annoConfig.sle + (adj[0] * annoConfig.textht)), (annoConfig.sln - annoConfig.tableLineSep), (annoConfig.sle + (adj[0] * annoConfig.textht)), (annoConfig.sln + (annoConfig.shortLineShift + annoConfig.tableLineSep)));
				}

				if(defaultVerticalAlignCode == 1) {
					annoConfig.sln -= half;
				}

				if(!drgt) {
					// The title is centred at adj[1] over the full table width; afterwards sln
					// steps down to the heading row.
					CommandTEXTAnno(layer, names[3], code72, annoConfig, (annoConfig.sle + (adj[1] * annoConfig.textht)), (annoConfig.sln + annoConfig.shiftN));
					annoConfig.sln -= (2 * annoConfig.tableLineSep + annoConfig.shortLineShift);
				}
				if(defaultVerticalAlignCode == 1) {
					annoConfig.sln += half;
				}

				if(!drgt) {
					CommandLINE(layer, (annoConfig.sle), (annoConfig.sln - annoConfig.tableLineSep), (annoConfig.sle + (adj[0] * annoConfig.textht)), (annoConfig.sln - annoConfig.tableLineSep));
					CommandLINE(layer, (annoConfig.sle), (annoConfig.sln - annoConfig.tableLineSep), (annoConfig.sle), (annoConfig.sln + (annoConfig.shortLineShift + annoConfig.tableLineSep)));
					CommandLINE(layer, (annoConfig.sle + (adj[2] * annoConfig.textht)), (annoConfig.sln - annoConfig.tableLineSep), (annoConfig.sle + (adj[2] * annoConfig.textht)), (annoConfig.sln + (annoConfig.shortLineShift + annoConfig.tableLineSep)));
					CommandLINE(layer, (annoConfig.sle + (adj[3] * annoConfig.textht)), (annoConfig.sln - annoConfig.tableLineSep), (annoConfig.sle + (adj[3] * annoConfig.textht)), (annoConfig.sln + (annoConfig.shortLineShift + annoConfig.tableLineSep)));
					CommandLINE(layer, (annoConfig.sle + (adj[4] * annoConfig.textht)), (annoConfig.sln - annoConfig.tableLineSep), (annoConfig.sle + (adj[4] * annoConfig.textht)), (annoConfig.sln + (annoConfig.shortLineShift + annoConfig.tableLineSep)));
					CommandLINE(layer, (annoConfig.sle + (adj[5] * annoConfig.textht)), (annoConfig.sln - annoConfig.tableLineSep), (annoConfig.sle + (adj[5] * annoConfig.textht)), (annoConfig.sln + (annoConfig.shortLineShift + annoConfig.tableLineSep)));
					CommandLINE(layer, (annoConfig.sle + (adj[0] * annoConfig.textht)), (annoConfig.sln - annoConfig.tableLineSep), (annoConfig.sle + (adj[0] * annoConfig.textht)), (annoConfig.sln + (annoConfig.shortLineShift + annoConfig.tableLineSep)));
				}

				if(defaultVerticalAlignCode == 1) {
					annoConfig.sln -= half;
				}

				// Radius-only mode writes RADIUS in the bearing column position adj[7]; otherwise
				// each heading sits at its own column offset adj[6] through adj[10].
				if(drgt){
					CommandTEXTAnno(layer, names[4], code72, annoConfig, (annoConfig.sle + (adj[6] * annoConfig.textht)), (annoConfig.sln + annoConfig.shiftN));
					CommandTEXTAnno(layer, names[8], code72, annoConfig, (annoConfig.sle + (adj[7] * annoConfig.textht)), (annoConfig.sln + annoConfig.shiftN));
				} else {
					CommandTEXTAnno(layer, names[4], code72, annoConfig, (annoConfig.sle + (adj[6] * annoConfig.textht)), (annoConfig.sln + annoConfig.shiftN));
					CommandTEXTAnno(layer, names[5], code72, annoConfig, (annoConfig.sle + (adj[7] * annoConfig.textht)), (annoConfig.sln + annoConfig.shiftN));
					CommandTEXTAnno(layer, names[6], code72, annoConfig, (annoConfig.sle + (adj[8] * annoConfig.textht)), (annoConfig.sln + annoConfig.shiftN));
					CommandTEXTAnno(layer, names[7], code72, annoConfig, (annoConfig.sle + (adj[9] * annoConfig.textht)), (annoConfig.sln + annoConfig.shiftN));
					CommandTEXTAnno(layer, names[8], code72, annoConfig, (annoConfig.sle + (adj[10] * annoConfig.textht)), (annoConfig.sln + annoConfig.shiftN));
				}

				annoConfig.sln -= (2 * annoConfig.tableLineSep + annoConfig.shortLineShift);
			}
			drawShortHead = false;
			return half;
		} /* End of ShortLineHead */

		/// <summary>
		/// Writes one short-table row for the arc piece from flpin to topin about ctrin, then marks
		/// it on the drawing with a numbered circle. It returns 0 without drawing when a point is
		/// missing, no undo/redo command is active, a DGS piece has zero length, or radius-only
		/// mode is on. Otherwise it returns 1 after moving sln down one row.
		/// </summary>
		int AnnotateArcShortTable(File_MCD.MCfilept flpin, File_MCD.MCfilept ctrin, File_MCD.MCfilept topin, double east, double north, char ch, string annoLink) {
			if(flpin == null || ctrin == null || topin == null || !CaldeLin.UndoRedoManager.IsCommandActive) {
				return 0;
			}
			if(IsDGS && flpin.ptno == topin.ptno) {
				return 0;
			}
			if(annoConfig.DGSToolRadiusOnly) {
				return 0;
			}
			int i = 1; // first record of CreateShortLineHead
			string text = "";
			double pdist = 0.0;
			double arad, rad;
			double flpa, brg, dist, scratch;
			double brgDeg, brgMin, brgSec;
			double anga, ango, angd, angm;
			double mpe, mpn;
			double shifte = 0.0;
			double shiftn = 0.0;
			double circleE = 0.0;
			double circleN = 0.0;

			arad = rad = flpa = brg = dist = scratch = 0.0;
			brgDeg = brgMin = brgSec = 0.0;
			anga = ango = angm = 0.0;

			// flpa, from this call, sets the rotation of the circle's number; brg and dist from
			// the next call are the chord bearing and length shown in the table.
			SurveyMaths.polar(topin.north - flpin.north, topin.east - flpin.east, ref flpa, ref dist);
			SurveyMaths.polar(topin.east - flpin.east, topin.north - flpin.north, ref brg, ref dist);
			annoConfig.GetRoundedDisplayBearing(brg, dist, ref brgDeg, ref brgMin, ref brgSec);

			// arc total arc angle calc
			SurveyMaths.polar(flpin.east - ctrin.east, flpin.north - ctrin.north, ref anga, ref rad);
			SurveyMaths.polar(topin.east - ctrin.east, topin.north - ctrin.north, ref ango, ref rad);

			// Arc length uses the same wrapped sweep as the run: 90 degrees at radius 20 gives
			// 31.42.
			angd = anga - ango;
			if( angd < 0.0 ) angd += 360.0;

			pdist = angd * 2 * Math.PI * rad / 360.0;

			arad = annoConfig.circleHeight + annoConfig.lineSep;

			// calc easting and northing of "centre of short line" (mid point of short line)
			mpe = (flpin.east + topin.east) / 2.0;
			mpn = (flpin.north + topin.north) / 2.0;

			SurveyMaths.polar(mpe - ctrin.east, mpn - ctrin.north, ref angm, ref scratch);

			// The circle sits on the radial line through the chord midpoint, one label size inside
			// the radius for the left side and outside it for the right.
			if( ch == 'l' ) {
				SurveyMaths.coord(angm + annoConfig.rotatePlot, rad - (arad / annoConfig.scale), ref shifte, ref shiftn);
			} else {
				SurveyMaths.coord(angm + annoConfig.rotatePlot, rad + (arad / annoConfig.scale), ref shifte, ref shiftn);
			}

			mpe = ctrin.east + shifte;
			mpn = ctrin.north + shiftn;

			// The row grid is drawn and the counter incremented before any text, so the number
			// written here and inside the circle is the new count.
			ShortLineDetail();
			annoConfig.shortLineCount++;

			CommandTEXTAnno(names[0], annoConfig.GetDisplayText("short", annoConfig.shortLineCount), i, annoConfig, annoConfig.sle + (adj[6] * annoConfig.textht), annoConfig.sln + annoConfig.shiftN, CSconstants.KeyTypes.KeyPointShortNumber, annoLink);

			// Decimal angle units put the whole chord bearing in one text at adj[7]; DMS splits
			// degrees, minutes and seconds into adj[11], adj[12] and adj[13]. Update mode writes
			// these regardless of the bearing/distance choice so stored texts can be refreshed.
			if(annoConfig.BearingOnly || annoConfig.BearingDistance || mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText) {
				// Both non-DMS and DMS units show the chord bearing.
				if(this.App.PgmSet.AngleUnitDMS == false) { 
					string tx = annoConfig.GetDisplayTextBearing(brg, dist, App.PgmSet);
					CommandTEXTAnno(names[1], tx, i, annoConfig, annoConfig.sle + (adj[7] * annoConfig.textht), annoConfig.sln + annoConfig.shiftN, CSconstants.KeyTypes.KeyBearingDeg, annoLink);

				} else {
					CommandTEXTAnno(names[1], annoConfig.GetDisplayText("d", brgDeg), i, annoConfig, annoConfig.sle + (adj[11] * annoConfig.textht), annoConfig.sln + annoConfig.shiftN, CSconstants.KeyTypes.KeyBearingDeg, annoLink);
					CommandTEXTAnno(names[1], annoConfig.GetDisplayText("m", brgMin), i, annoConfig, annoConfig.sle + (adj[12] * annoConfig.textht), annoConfig.sln + annoConfig.shiftN, CSconstants.KeyTypes.KeyBearingMin, annoLink);
					CommandTEXTAnno(names[1], annoConfig.GetDisplayText("s", brgSec), i, annoConfig, annoConfig.sle + (adj[13] * annoConfig.textht), annoConfig.sln + annoConfig.shiftN, CSconstants.KeyTypes.KeyBearingSec, annoLink);
				}
				text = annoConfig.GetRoundedDistance(App.PgmSet, dist);
				CommandTEXTAnno(names[2], text, i, annoConfig, annoConfig.sle + (adj[8] * annoConfig.textht), annoConfig.sln + annoConfig.shiftN, CSconstants.KeyTypes.KeyDistance, annoLink);
			}

			// Arc length goes under the arc column and the radius under the radius column.
			if(annoConfig.DistanceOnly || annoConfig.BearingDistance || mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText) {
				text = annoConfig.GetRoundedDistance(App.PgmSet, pdist);
				CommandTEXTAnno(names[2], text, i, annoConfig, annoConfig.sle + (adj[9] * annoConfig.textht), annoConfig.sln + annoConfig.shiftN, CSconstants.KeyTypes.KeyShortArcDistance, annoLink);
				text = annoConfig.GetRoundedDistance(App.PgmSet, rad);
				CommandTEXTAnno(names[2], text, i, annoConfig, annoConfig.sle + (adj[10] * annoConfig.textht), annoConfig.sln + annoConfig.shiftN, CSconstants.KeyTypes.KeyShortArcRadius, annoLink);
			}

			WorldToAnno(ref circleE, ref circleN, mpe, mpn);
			CommandCIRCLE(names[0], circleE, circleN, annoConfig.circleHeight);

			if(defaultVerticalAlignCode == 1) {
				circleN -= annoConfig.circleHeight;
			}

			// The circle number is turned by 360 or 180 so it reads upright for the chord's
			// bearing.
			if(annoConfig.GetUprightBearing(brg) < 180.0) {
				CommandTEXTAnno(names[0], annoConfig.GetDisplayText("short", annoConfig.shortLineCount), 4, annoConfig, flpa + 360.0 - annoConfig.rotatePlot, circleE, circleN, CSconstants.KeyTypes.KeyShortPointNumber, annoLink);
			} else {
				CommandTEXTAnno(names[0], annoConfig.GetDisplayText("short", annoConfig.shortLineCount), 4, annoConfig, flpa + 180.0 - annoConfig.rotatePlot, circleE, circleN, CSconstants.KeyTypes.KeyShortPointNumber, annoLink);
			}

			annoConfig.sln -= 2 * annoConfig.lineSep + annoConfig.shortLineShift;

			return 1;
		} /* End of AnnotateArcShortTable */

		/// <summary>
		/// Writes one short-table row for a straight piece from chainage lastd to dist along
		/// bearing brg, and a numbered circle beside its midpoint. It returns 0 without drawing
		/// when no undo/redo command is active, when short tables for lines are off, or when the
		/// midpoint chainage is zero. Otherwise it returns 1 after moving sln down a row.
		/// </summary>
		int AnnotateLineShortTable(double dist, double lastd, double brg, double plotbrg, double east, double north, char ch, string annoLink) {
			if( !CaldeLin.UndoRedoManager.IsCommandActive) {
				return 0;
			}
			if( !annoConfig.UseShortTableForLines ) {
				return 0;
			}
			int i = 1; // first record of CreateShortLineHead
			string text = "";
			double dist5 = 0.0;
			double brg5, dd5, tdist;
			double mpe = 0.0;
			double mpn = 0.0;
			double rad = 0.0;
			double yoffset = 0.0;
			double xoffset = 0.0;
			double x = 0.0;
			double y = 0.0;

			WorldToAnno(ref mpe, ref mpn, east, north);

			yoffset = annoConfig.circleHeight + annoConfig.lineSep;
			if(defaultVerticalAlignCode == 1) {
				yoffset += annoConfig.circleHeight / 2;
			}
			tdist = dist - lastd;

			brg5 = 0.0;
			dist5 = 0.0;
			dd5 = 0.0;
			annoConfig.GetRoundedDisplayBearing(brg, tdist, ref brg5, ref dist5, ref dd5);

			// angd is the rotation of the  bearing text.
			// Offset to point using angd+-5 and diagonal distance
			//            d5
			//  angd;   ____ B
			//        |     /
			//        | H  /
			//        |   / C
			//        |  /
			//        | /
			//        |/
			//        A

			// where A is the text location, d5 is half the short line length, H is half the
			// text height and the offset (annoConfig.circleHeight + annoConfig.lineSep)
			// if lastd, short to zero ... dist5 is radius of at the centre of the line.
			xoffset = (lastd + tdist / 2.0) * annoConfig.scale;
			if( SurveyMaths.iszero(xoffset) ) {
				return 0;
			}

			dist = Math.Sqrt(xoffset * xoffset + yoffset * yoffset);
			rad = Math.Atan(yoffset / xoffset) * (180.0 / Math.PI);

			if(ch == 'l') {
				SurveyMaths.coord(brg - rad + annoConfig.rotatePlot, dist, ref x, ref y);
			} else {
				SurveyMaths.coord(brg + rad + annoConfig.rotatePlot, dist, ref x, ref y);
			}

			ShortLineDetail();
			annoConfig.shortLineCount++;

			CommandTEXTAnno(names[0], annoConfig.GetDisplayText("short", annoConfig.shortLineCount), i, annoConfig, annoConfig.sle + (adj[6] * annoConfig.textht), annoConfig.sln + annoConfig.shiftN, CSconstants.KeyTypes.KeyPointShortNumber, annoLink);

			if(annoConfig.BearingOnly || annoConfig.BearingDistance || mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText) {
				if(this.App.PgmSet.AngleUnitDMS == false) {
					string tx = annoConfig.GetDisplayTextBearing(brg, tdist, App.PgmSet);
					CommandTEXTAnno(names[1], tx, i, annoConfig, annoConfig.sle + (adj[12] * annoConfig.textht), annoConfig.sln + annoConfig.shiftN, CSconstants.KeyTypes.KeyBearingDeg, annoLink);
				} else {
					CommandTEXTAnno(names[1], annoConfig.GetDisplayText("d", brg5), i, annoConfig, annoConfig.sle + (adj[11] * annoConfig.textht), annoConfig.sln + annoConfig.shiftN, CSconstants.KeyTypes.KeyBearingDeg, annoLink);
					CommandTEXTAnno(names[1], annoConfig.GetDisplayText("m", dist5), i, annoConfig, annoConfig.sle + (adj[12] * annoConfig.textht), annoConfig.sln + annoConfig.shiftN, CSconstants.KeyTypes.KeyBearingMin, annoLink);
					CommandTEXTAnno(names[1], annoConfig.GetDisplayText("s", dd5), i, annoConfig, annoConfig.sle + (adj[13] * annoConfig.textht), annoConfig.sln + annoConfig.shiftN, CSconstants.KeyTypes.KeyBearingSec, annoLink);
				}
			}

			if(annoConfig.DistanceOnly || annoConfig.BearingDistance || mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText) {
				text = annoConfig.GetRoundedDistance(App.PgmSet, tdist);
				CommandTEXTAnno(names[2], text, i, annoConfig, annoConfig.sle + (adj[8] * annoConfig.textht), annoConfig.sln + annoConfig.shiftN, CSconstants.KeyTypes.KeyDistance, annoLink);
			}

			// mpe/mpn is the run start in annotation coordinates, so adding x and y places the
			// circle beside the piece's midpoint.
			CommandCIRCLE(names[0], mpe + x, mpn + y, annoConfig.circleHeight);

			if(annoConfig.GetUprightBearing(brg) < 180.0) {
				CommandTEXTAnno(names[0], annoConfig.GetDisplayText("short", annoConfig.shortLineCount), 4, annoConfig, plotbrg + 360.0 - annoConfig.rotatePlot, mpe + x, mpn + y, CSconstants.KeyTypes.KeyShortPointNumber, annoLink);
			} else {
				CommandTEXTAnno(names[0], annoConfig.GetDisplayText("short", annoConfig.shortLineCount), 4, annoConfig, plotbrg + 180.0 - annoConfig.rotatePlot, mpe + x, mpn + y, CSconstants.KeyTypes.KeyShortPointNumber, annoLink);
			}
			annoConfig.sln -= 2 * annoConfig.lineSep + annoConfig.shortLineShift;

			return 1;
		} /* End of AnnotateLineShortTable */

		/// <summary>
		/// Uses the sides exactly as passed, without GetSideChar.
		/// </summary>
		int AnnotateDistance(double dist, double lastd, double brg, double plotbrg, double east, double north, char ch_in, string annoLink) {
			return AnnotateDistance( dist, lastd, brg, plotbrg, east, north, ch_in, annoLink, false );
		}

		/// <summary>
		/// Writes the distance of the piece from chainage lastd to dist, offset to the side ch, and
		/// rotated to read upright. In update mode the side comes from the stored command of the
		/// existing distance text, and no match means nothing is drawn. BearingOnly also skips
		/// drawing, returning 1. A zero midpoint chainage returns 0.
		/// </summary>
		int AnnotateDistance(double dist, double lastd, double brg, double plotbrg, double east, double north, char ch_in, string annoLink, bool processSide) {
			char ch = ch_in;
			int code72 = 4;
			double pangd, pdist, tdist, offset, offsetInAnno, mpe, mpn;
			string text;
			double shifte, shiftn, bd2, rad;

			if(mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText) {
				TextXML edt = GetExistingItem( currentEntityID, annoLink, false);
				if(edt == null){
					return 1;// "No Existing Found";
				}
				// The stored command stays current while the text is rewritten, and is cleared
				// again at the end of this method.
				annoConfig.SetCurrentCommand(edt.Cmd);
				ch = annoConfig.GetSideChar() ;
				processSide = false; // this is a check of legacy data
			} else if(annoConfig.BearingOnly) {
				return 1;
			}

			if(processSide) {
				ch = annoConfig.GetSideChar(ch_in);
			}

			pangd = 0.0;
			pdist = 0.0;
			offset = 0.0;
			shifte = 0.0;
			shiftn = 0.0;
			rad = 0.0;
			tdist = dist - lastd;

			offsetInAnno = GetOffset(ref ch, brg);

			// to calc text start point in plot file
			// it is the midpoint of the distance between the nodes
			// scaled down to the plot file coordinate system
			// Rotate and scale the offsetInAnno to world-ish
			pdist = (lastd + tdist / 2.0) * annoConfig.scale;
			if(SurveyMaths.iszero(pdist)) {
				return 0;
			}
			dist = Math.Sqrt(pdist * pdist + offsetInAnno * offsetInAnno);
			rad = Math.Atan(offsetInAnno / pdist) * (180.0 / Math.PI);

			if(ch == 'r') {
				// to right - rotation plus decline simple trig)
				SurveyMaths.coord(brg + rad + annoConfig.rotatePlot, dist, ref shifte, ref shiftn);
			} else {
				// to left,  6 is the height of the text +5% every 53.3 px
				SurveyMaths.coord(brg - rad + annoConfig.rotatePlot, dist, ref shifte, ref shiftn);
			}

			// Convert this double to AutoCAD 2 decimal place string
			text = annoConfig.GetRoundedDistance(App.PgmSet, tdist);

			// Convert Node Position to Annotation Print Rotation & Scale...
			mpe = 0.0;
			mpn = 0.0;
			bd2 = 0.0;
			WorldToAnno(ref mpe, ref mpn, east, north);

			// Adding 360 or 180 according to GetUprightBearing keeps the text from appearing
			// upside down.
			if(annoConfig.GetUprightBearing(brg) < 180.0) {
				bd2 = SurveyMaths.degrees(plotbrg + 360.0 - annoConfig.rotatePlot);
				CommandTEXTAnno(names[2], text, code72, annoConfig, bd2, mpe + shifte, mpn + shiftn, CSconstants.KeyTypes.KeyDistance, annoLink);
			} else {
				bd2 = (SurveyMaths.degrees(plotbrg + 180.0 - annoConfig.rotatePlot));
				CommandTEXTAnno(names[2], text, code72, annoConfig, bd2, mpe + shifte, mpn + shiftn, CSconstants.KeyTypes.KeyDistance, annoLink);
			}
			if(mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText) {
				annoConfig.SetCurrentCommand();
			}
			return 1;
		} /* End of AnnotateDistance */

		/// <summary>
		/// Returns the side offset and rewrites the caller's side char: 'm' becomes 'l' and 's'
		/// becomes 'r'. Elsewhere the base offset is lineSep + textht/2 * offsetScale, and 'm'/'s'
		/// add a second row. With lineSep 1, textht 2 and offsetScale 1 that gives 2 for a first
		/// row and 5 for a second.
		/// </summary>
		double GetOffset(ref char ch, double brg) {
			double offsetInAnno = 0.0;
			if(defaultVerticalAlignCode == 1) {
				if(ch == 'm')
					ch = 'l';
				else if(ch == 's')
					ch = 'r';

				// On Android the side whose text sits on the far side of the line, which depends
				// on GetUprightBearing, gets lineSep*2 + textht*offsetScale*1.1 (4.2 with the
				// values above), the other just lineSep. Sides other than 'l' or 'r' get 0.
				if(ch == 'r') {
					if(annoConfig.GetUprightBearing(brg) < 180.0) {
						offsetInAnno = annoConfig.lineSep * 2 + annoConfig.textht * annoConfig.offsetScale * 1.1;
					} else {
						offsetInAnno = annoConfig.lineSep;
					}
				} else if(ch == 'l') {
					if(annoConfig.GetUprightBearing(brg) < 180.0) {
						offsetInAnno = annoConfig.lineSep;

					} else {
						offsetInAnno = annoConfig.lineSep * 2 + annoConfig.textht * annoConfig.offsetScale * 1.1;
					}
				}
			} else {
				offsetInAnno = annoConfig.lineSep + annoConfig.textht / 2 * annoConfig.offsetScale;
				if( ch == 'm' || ch == 's' ) {
					offsetInAnno = offsetInAnno * 2 + annoConfig.textht / 2 * annoConfig.offsetScale;	// make another row
					if( ch == 'm' ) ch = 'l';
					if( ch == 's' ) ch = 'r';
				}
			}

			return offsetInAnno;
		}

		/// <summary>
		/// Uses the sides exactly as passed, without GetSideChar.
		/// </summary>
		int AnnotateBearing(double dst, double brg, double plotbrg, double east, double north, char ch_in, string annoLink) {
			return AnnotateBearing(dst, brg, plotbrg, east, north, ch_in, annoLink, false);
		}

		/// <summary>
		/// Writes the bearing of a run of length dst starting at east/north, either as one text at
		/// the midpoint or spread as minutes at the midpoint and degrees and seconds near the ends.
		/// DGS skips the four cardinal bearings, returning 1. Update mode takes the side and the
		/// previous spread state from the existing bearing text. DistanceOnly skips drawing when
		/// creating.
		/// </summary>
		int AnnotateBearing(double dst, double brg, double plotbrg, double east, double north, char ch_in, string annoLink, bool processSide) {
			char ch = ch_in;
			bool drawspread = true;

			if(IsDGS) {
				if(SurveyMaths.issamebearing(brg, 0.0) || SurveyMaths.issamebearing(brg, 90.0) || SurveyMaths.issamebearing(brg, 180.0) || SurveyMaths.issamebearing(brg, 270.0) || SurveyMaths.issamebearing(brg, 360.0)) {
					return 1;
				}
			}

			int code72 = 4;
			double thebrg, brgmin, topang, distb, dist, rad, offset;
			string text;
			double mpe, mpn;
			double shifte, shiftn, baa3;

			if(mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText) {
				TextXML edt = GetExistingItem(currentEntityID, annoLink, true);
				if(edt == null){
					return 1; // "No Existing Found";
				}
				drawspread = edt.IsKeyAnnotationBearingSpread() ;
				annoConfig.SetCurrentCommand(edt.Cmd);
				ch = annoConfig.GetSideChar() ;
				processSide = false;
			} else if(annoConfig.DistanceOnly) {
				return 1; // don't draw this - just distances
			}

			if(processSide) {
				ch = annoConfig.GetSideChar(ch_in);
			}

			code72 = 4;
			offset = 0.0;
			baa3 = 0.0;
			distb = 0.0;
			dist = 0.0;
			shifte = 0.0;
			shiftn = 0.0;
			rad = 0.0;
			text = "";
			mpe = 0.0;
			mpn = 0.0;
			// first convert the actual north and east to the print file coordinate mapping
			WorldToAnno(ref mpe, ref mpn, east, north);

			offset = GetOffset(ref ch, brg);

			thebrg = 0.0;
			brgmin = 0.0;
			topang = 0.0;

			annoConfig.GetRoundedDisplayBearing(brg, dst, ref thebrg, ref brgmin, ref topang);

			// go from starting line segment point...
			// to calc text start point in plot file
			// it is the midpoint of the distance between the nodes
			// scaled down to the plot file coordinate system
			// Rotate and scale the offset to world-ish
			distb = dst / 2.0 * annoConfig.scale;
			if(SurveyMaths.iszero(distb)) {
				return 0;
			}
			dist = Math.Sqrt(distb * distb + offset * offset);
			rad = Math.Atan(offset / distb) * (180.0 / Math.PI);

			if(ch == 'l') {
				SurveyMaths.coord(brg - rad + annoConfig.rotatePlot, dist, ref shifte, ref shiftn);
			} else {
				SurveyMaths.coord(brg + rad + annoConfig.rotatePlot, dist, ref shifte, ref shiftn);
			}
			// Generate Bearing Text
			text = annoConfig.GetDisplayTextBearing(brg, dst, App.PgmSet);
			// First correct
			bool doSpread = annoConfig.BearingSpread;
			// Spreading needs DMS units and a non-negative end space, and the estimated text must
			// fit. Length is textht * characters * 0.9, with two characters not counted when the
			// text contains "%%", plus twice the end space when that exceeds 1. For example 12
			// characters at height 2 give 21.6, plus 3 for end space 1.5, which does not fit a
			// 20-unit run at shortLineScale 1.
			if(annoConfig.endSpaceScaled < 0.0 || !this.App.PgmSet.AngleUnitDMS) {
				doSpread = false;
			} else {
				int len = text.Length;
				if(text.IndexOf("%%") > -1){
					len -= 2;
				}
				// can use variable width lengths of char = (len * 0.9) but not with multiple output styles so use best guess
				double lengthDMS = annoConfig.textht * len * 0.9;
				if( annoConfig.endSpacePaperUnits > 1.0){ // if there is a white space for the line thickness
					lengthDMS += annoConfig.endSpacePaperUnits * 2.0;
				}
				double spaceAvailable = dst * annoConfig.shortLineScale;
				if(lengthDMS > spaceAvailable) {
					doSpread = false;
				}
			}

			// When the spread choice differs from what was stored, the old bearing texts for this
			// link are removed so the new layout does not leave stale parts behind.
			if(drawspread != doSpread) {
				DeleteTextBearingSpreadChange(currentEntityID, annoLink);
			}

			if(!doSpread) {
				if(annoConfig.GetUprightBearing(brg) < 180.0) {
					baa3 = 360.0;
				} else {
					baa3 = 180.0;
				}
				// Convert Node Position to Annotation Print Rotation & Scale...
				CommandTEXTAnno(names[1], text, code72, annoConfig, plotbrg + baa3 - annoConfig.rotatePlot, mpe + shifte, mpn + shiftn, CSconstants.KeyTypes.KeyBearing, annoLink);
			} else {
				double aa1, aa4;

				aa1 = 1.2;
				aa4 = 1.0;

				if(annoConfig.GetUprightBearing(brg) < 180.0) {
					aa1 = 1.0;
					aa4 = 1.2;
				}
				// The bearing is a big long text with big spaces around the short line

				if(annoConfig.GetUprightBearing(brg) < 180.0) {
					CommandTEXTAnno(names[1], annoConfig.GetDisplayText("m", brgmin), code72, annoConfig, plotbrg + 360.0 - annoConfig.rotatePlot, mpe + shifte, mpn + shiftn, CSconstants.KeyTypes.KeyBearingMin, annoLink);
				} else {
					CommandTEXTAnno(names[1], annoConfig.GetDisplayText("m", brgmin), code72, annoConfig, plotbrg + 180.0 - annoConfig.rotatePlot, mpe + shifte, mpn + shiftn, CSconstants.KeyTypes.KeyBearingMin, annoLink);
				}

				// The second part sits endSpaceScaled * aa1 back from the far end, and the third
				// part endSpaceScaled * aa4 from the start. aa1 and aa4 trade 1.0 and 1.2 with the
				// upright test, which also decides whether degrees or seconds go at the far end.
				distb = dst * annoConfig.scale - annoConfig.endSpaceScaled * aa1;

				if( SurveyMaths.iszero(distb)) {
					return 0;
				}
				dist = Math.Sqrt(distb * distb + offset * offset);
				rad = Math.Atan(offset / distb) * (180.0 / Math.PI);

				if(ch == 'l') {
					SurveyMaths.coord(brg - rad + annoConfig.rotatePlot, dist, ref shifte, ref shiftn);
				} else {
					SurveyMaths.coord(brg + rad + annoConfig.rotatePlot, dist, ref shifte, ref shiftn);
				}

				if(annoConfig.GetUprightBearing(brg) < 180.0) {
					CommandTEXTAnno(names[1], annoConfig.GetDisplayText("s", topang), code72, annoConfig, plotbrg + 360.0 - annoConfig.rotatePlot, mpe + shifte, mpn + shiftn, CSconstants.KeyTypes.KeyBearingSec, annoLink);
				} else {
					CommandTEXTAnno(names[1], annoConfig.GetDisplayText("d", thebrg), code72, annoConfig, plotbrg + 180.0 - annoConfig.rotatePlot, mpe + shifte, mpn + shiftn, CSconstants.KeyTypes.KeyBearingDeg, annoLink);
				}

				distb = annoConfig.endSpaceScaled * aa4;
				if( SurveyMaths.iszero(distb)) {
					return 0;
				}
				dist = Math.Sqrt(distb * distb + offset * offset);
				rad = Math.Atan(offset / distb) * (180.0 / Math.PI);

				if(ch == 'l') {
					SurveyMaths.coord(brg - rad + annoConfig.rotatePlot, dist, ref shifte, ref shiftn);
				} else {
					SurveyMaths.coord(brg + rad + annoConfig.rotatePlot, dist, ref shifte, ref shiftn);
				}
				if(annoConfig.GetUprightBearing(brg) < 180.0) {
					CommandTEXTAnno(names[1], annoConfig.GetDisplayText("d", thebrg), code72, annoConfig, plotbrg + 360.0 - annoConfig.rotatePlot, mpe + shifte, mpn + shiftn, CSconstants.KeyTypes.KeyBearingDeg, annoLink);
				} else {
					CommandTEXTAnno(names[1], annoConfig.GetDisplayText("s", topang), code72, annoConfig, plotbrg + 180.0 - annoConfig.rotatePlot, mpe + shifte, mpn + shiftn, CSconstants.KeyTypes.KeyBearingSec, annoLink);
				}
			}

			if(mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText) {
				annoConfig.SetCurrentCommand();
			}
			return 1;
		} /* End of AnnotateBearing */

		/// <summary>
		/// Returns the parsed XML of the first live, XML-tagged text linked to the entity whose key
		/// is a bearing (bearing true) or a distance (bearing false), or null if none matches.
		/// </summary>
		TextXML GetExistingItem(long currentEntityID, string annoLink, bool bearing) {
			if(existingAnnotations == null || existingAnnotations.Count == 0) {
				return null;
			}

			TextXML cmdTxt = null;
			foreach(DrawText existing in existingAnnotations) {
				if(!existing.Deleted && existing.LinkID == currentEntityID && existing.IsXML ) {
					cmdTxt = TextXML.GetTextXML(existing.TheText);
					if(cmdTxt != null){
						if(bearing) {
							if(!cmdTxt.IsKeyAnnotationBearing()){
								continue;
							}
						} else {
							if(!cmdTxt.IsKeyAnnotationDistance()){
								continue;
							}
						}
						return cmdTxt;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Like GetExistingItem but matches one exact key type and returns the DrawText itself, so
		/// its text and geometry can be rewritten.
		/// </summary>
		DrawText GetExistingTextItem(long currentEntityID, string annoLink, CommonSettings.CSconstants.KeyTypes keyType) {
			if(existingAnnotations == null || existingAnnotations.Count == 0) {
				return null;
			}
			TextXML cmdTxt = null;
			foreach(DrawText existing in existingAnnotations) {
				if(!existing.Deleted && existing.LinkID == currentEntityID && existing.IsXML ) {
					cmdTxt = TextXML.GetTextXML(existing.TheText);
					if(cmdTxt != null && cmdTxt.KeyAsInt == (int)keyType) {
						return existing;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Text that does not parse as TextXML counts as linked, so it is still updated.
		/// </summary>
		private bool IsLinked(string text) {
			TextXML cmdTxt = TextXML.GetTextXML(text);
			if(cmdTxt == null) {
				return true;
			}
			return cmdTxt.IsLinked();
		}

		/// <summary>
		/// Removes the entity's existing bearing texts whose name equals annoLink. Matches are
		/// collected first so the enumeration of existingAnnotations finishes before any entity is
		/// touched. Temporary entities are only flagged deleted and unlinked, while others are
		/// deleted through LayerMng.
		/// </summary>
		private void DeleteTextBearingSpreadChange(long currentEntityID, string annoLink) {
			if(existingAnnotations == null || existingAnnotations.Count == 0) {
				return;
			}
			TextXML cmdTxt = null;
			ArrayList list = new ArrayList();
			foreach(DrawText existing in existingAnnotations) {
				if(!existing.Deleted && existing.LinkID == currentEntityID && existing.IsXML){
					cmdTxt = TextXML.GetTextXML(existing.TheText);
					if(cmdTxt != null &&  annoLink == cmdTxt.Name && cmdTxt.IsKeyAnnotationBearing()) {
						list.Add(existing);
					}
				}
			}

			foreach(DrawText existing in list){
				if(TemporaryEntities) {
					// flag for Save
					existing.Deleted = true;
					existing.LinkID = 0;
				} else {
					LayerMng.DeleteEntity(existing);
				}
			}
		}

		/// <summary>
		/// Draws one annotation line and does nothing in the update modes. In drawing mode both
		/// ends become world points on the annotation layer. They are then either appended to the
		/// path, which takes this layer's name if it has none, or used to create a line entity
		/// through CreateNewUniqueLine.
		/// </summary>
		public void CommandLINE(string layer, double x1, double y1, double x2, double y2) {
			if( mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText || mode == AnnotationEnums.AnnoFunction.UpdateAnnotationShortKeys) {
				return; // this function does not create lines - moot
			}
			if(dxf != null) {
				dxf.DXFCommandLINE(layer, x1, y1, x2, y2);
			} else{
				long anno_id = CommandAnnotationLayer(layer);
				uint tf = FindAddNewWorldPoint(dac, LayerMng, LayerMng.GetMCDMng(), x1, y1, "TEXT", anno_id);
				uint tt = FindAddNewWorldPoint(dac, LayerMng, LayerMng.GetMCDMng(), x2, y2, "TEXT", anno_id);
				MCfilept fp = LayerMng.GetFilePoint(tf);
				MCfilept tp = LayerMng.GetFilePoint(tt);
				DrawLine line = new DrawLine(dac);
				line.SetPoint(Tool.LINE_FROM, tf, fp);
				line.SetPoint(Tool.LINE_TO, tt, tp);

				if(PathData != null){
					if(string.IsNullOrEmpty(PathData.LayerName)) {
						PathData.LayerName = layer;
					}
					PathData.AddPoint(tf);
					PathData.AddPoint(tt);
				} else {
					CreateNewUniqueLine(line, tf, tt, anno_id);
				}
			}
		} /* End of CommandLINE */

		/// <summary>
		/// Table text: dxfBearing false and rotation 0, with no key or link.
		/// </summary>
		public void CommandTEXTAnno(string layer, string text, int code72, AnnotationData anno, double x1, double y1) {
			CommandTEXTAnno(layer, text, code72, anno, 0.0, x1, y1, false, CSconstants.KeyTypes.KeyUnknown, null);
		}

		public void CommandTEXTAnno(string layer, string text, int code72, AnnotationData anno, double x1, double y1,
				CommonSettings.CSconstants.KeyTypes annoKey, string annoLink) {
			CommandTEXTAnno(layer, text, code72, anno, 0.0, x1, y1, false, annoKey, annoLink);
		}

		/// <summary>
		/// Rotated text with dxfBearing true but no key or link.
		/// </summary>
		public void CommandTEXTAnno(string layer, string text, int code72, AnnotationData anno, double brg, double x1, double y1) {
			CommandTEXTAnno(layer, text, code72, anno, brg, x1, y1, true, CSconstants.KeyTypes.KeyUnknown, null);
		}

		public void CommandTEXTAnno(string layer, string text, int code72, AnnotationData anno, double brg, double x1, double y1,
				CommonSettings.CSconstants.KeyTypes annoKey, string annoLink) {
			CommandTEXTAnno(layer, text, code72, anno, brg, x1, y1, true, annoKey, annoLink);
		}

		/// <summary>
		/// Writes or updates one annotation text. DXF receives brg unchanged as the rotation. In
		/// the drawing, dxfBearing true turns brg into degrees(180 - degrees(brg + 90)), so 30
		/// becomes 60, while false gives degrees(brg + 90). The text is stored as XML carrying its
		/// key and link so later updates can find it.
		/// </summary>
		public void CommandTEXTAnno(string layer, string text, int code72, AnnotationData anno, double brg, double x1, double y1, bool dxfBearing,
				CommonSettings.CSconstants.KeyTypes annoKey, string annoLink) {
			if(dxf != null) {
				dxf.DXFCommandTEXTAnno(layer, text, code72, anno.CadStyle, anno.textht, brg, x1, y1);
			} else {
				float height = (defaultVerticalAlignCode == 1) ? (float)(annoConfig.textht * 0.85) : (float)annoConfig.textht;
				string align = "Bottom Left";
				double ang = 0.0;
				bool createNewText = (mode != AnnotationEnums.AnnoFunction.UpdateAnnotationText) && (mode != AnnotationEnums.AnnoFunction.UpdateAnnotationShortKeys);
				if(dxfBearing){
					ang = SurveyMaths.degrees(brg + 90.0);
					ang = SurveyMaths.degrees(180 - ang);
				} else {
					ang = SurveyMaths.degrees((brg + 90.0));
				}
				var linked = new TextXML( (int) annoKey, annoLink, text);
				// Any link except one named "Vertex" marks the text as linked; this both sets
				// LinkID on creation and lets later updates rewrite it.
				if( !string.IsNullOrEmpty(annoLink) && linked.Name != "Vertex" ) {
					linked.SetLinked( true );
				}

				if(mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText || mode == AnnotationEnums.AnnoFunction.UpdateAnnotationShortKeys) {

					// Renumbering only touches the two short-number keys; every other key returns
					// here without changes.
					if(mode == AnnotationEnums.AnnoFunction.UpdateAnnotationShortKeys ) {
						if((int)annoKey != (int)CSconstants.KeyTypes.KeyPointShortNumber && (int)annoKey != (int)CSconstants.KeyTypes.KeyShortPointNumber ) {
							return; // exit from update of text as there is no new text for the height/type change for specific numbers
						}
					}

					if(annoKey != CSconstants.KeyTypes.KeyUnknown) {
						DrawText edt = GetExistingTextItem(currentEntityID, annoLink, annoKey);
						// A missing match in update mode falls through to create a new text
						// instead.
						if(edt == null){
							createNewText = true;
						}else if(IsLinked(edt.TheText)) {

							linked.SetCommand(anno.CurrentCommand, anno.commandArrayIsActual, anno.BearingToPort);
							edt.TheText = linked.GetStoredXMLData();

							// force layer render check - and Linked / Non Linked and Paper/world looksALIKE checks
							if(mode == AnnotationEnums.AnnoFunction.UpdateAnnotationShortKeys) {
								// set for invalidate Regeneration			
								edt.Invalidate(dac);
								if(!TemporaryEntities) {
									LayerMng.GetMCDMng().UpdateText(edt, true);
								} else {
									edt.Selected = false;
								}
							} else {
								// Calculation of world/plotUnits is expensive, check the layer, 
								Layer l = LayerMng.GetLayerByID(edt.LayerID);
								// Texts on non-internal layers, or when the layer is not found,
								// get a new base point, height and angle. Texts on internal layers
								// keep their geometry and only get height and font refreshed.
								if(l == null || l.LayerInternal == false ) {
									edt.SetBaseData(dac, x1, y1, (double) height, (double) ang);
									edt.SetFont(dac.DcmMng, annoConfig.CadStyle, annoConfig.fontbold, annoConfig.fontitalic, false, false);
									edt.Invalidate(dac);

									if(!TemporaryEntities) {
										LayerMng.GetMCDMng().UpdateText(edt);
									} else {
										edt.Selected = false;
									}

								} else {
									// otherwise just update the fonts and add for drawing (don't update dimensions or base point)
									edt.Height = height;
									edt.SetFont(dac.DcmMng, annoConfig.CadStyle, annoConfig.fontbold, annoConfig.fontitalic, false, false);
									edt.Invalidate(dac);
									if(!TemporaryEntities) {
										LayerMng.GetMCDMng().UpdateText(edt, true);
									} else {
										edt.Selected = false;
									}
								}
							}
						}
					}
				}

				// if CreateAnnotationText check for existing values, prevent two getting into the system, one may have lost its link
				if(mode == AnnotationEnums.AnnoFunction.CreateAnnotationText & createNewText) {
					// In create mode, an existing annotation with the same key and name blocks
					// creation, so repeating a run does not add a duplicate label.
					ArrayList exists = LayerMng.GetAnnotationText(null);
					foreach(TextXML testthisone in exists){
						if( testthisone != null && testthisone.IsKeyAnnotation() && testthisone.IsSameEntity(linked.Key, linked.Name)) {
							createNewText = false;
							break;
						}
					}
				}

				if(createNewText) {
					linked.SetCommand(anno.CurrentCommand, anno.commandArrayIsActual, anno.BearingToPort);
					DrawText t = new DrawText(dac, x1, y1, linked.GetStoredXMLData(), height, (float)ang, align);
					if(linked.IsLinked()) {
						t.LinkID = LayerMng.GetLinkedEntity(annoLink);
					}

					t.SetFont(dac.DcmMng, annoConfig.CadStyle, annoConfig.fontbold, annoConfig.fontitalic, false, false);
					t.SetAlignmentFromDXF(code72, defaultVerticalAlignCode);
					t.Invalidate(dac);

					// Only texts created with dxfBearing false go into the attached path; all
					// others are placed on their annotation layer, and added to the MC layer only
					// when not temporary.
					if(PathData != null && !dxfBearing){
						PathData.AddText(t);
					} else {
						long anno_id = CommandAnnotationLayer(layer);
						Layer lay = LayerMng.GetLayerByID(anno_id);
						t.AddObjectToDrawing(lay);
						if(!TemporaryEntities) {
							t.AddObjectToMCLayer(lay);
						} else {
							t.Selected = false;
						}
					}
				}
			}
		} /* End of CommandTEXT */

		/// <summary>
		/// Draws a circle of radius hgt centred on (x1, y1) as a full counter-clockwise arc whose
		/// start and end are the same point, hgt away from the centre at bearing 0. It does nothing
		/// in the update modes.
		/// </summary>
		public void CommandCIRCLE(string layer, double x1, double y1, double hgt) {
			if( mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText || mode == AnnotationEnums.AnnoFunction.UpdateAnnotationShortKeys ) {
				return; // this function does not create, just draws the circle - moot
			}

			if(dxf != null) {
				dxf.DXFCommandCIRCLE(layer, x1, y1, hgt);
			}else{
				long anno_id = CommandAnnotationLayer(layer);
				double estore = 0.0;
				double nstore = 0.0;

				SurveyMaths.coord(0.0, hgt, ref estore, ref nstore);
				estore += x1;
				nstore += y1;

				uint cf = FindAddNewWorldPoint(dac, LayerMng, LayerMng.GetMCDMng(), x1, y1, "TEXT", anno_id);
				uint cc = FindAddNewWorldPoint(dac, LayerMng, LayerMng.GetMCDMng(), estore, nstore, "TEXT", anno_id);
				MCfilept fp = LayerMng.GetFilePoint(cf);
				MCfilept cp = LayerMng.GetFilePoint(cc);

				Draw2PointArc arc = new Draw2PointArc(dac, estore, nstore, estore, nstore, x1, y1);
				// from is strictly not used - to...
				arc.SetPoint(Tool.ARC_FROM, cc, cp);
				arc.SetPoint(Tool.ARC_CENTRE, cf, fp);
				arc.SetPoint(Tool.ARC_TO, cc, cp);

				CreateNewUniqueLine(arc, cc, cc, cf, anno_id, Tool.CCW);
			}
		} /* End of CommandCIRCLE */

		/// <summary>
		/// Returns the ID of the named layer, creating it as an annotation layer in layercolour
		/// when GetLayerID gives a negative value. Temporary mode wraps the creation in its own
		/// undo/redo lock and commit. An existing layer is passed to SetAnnotationLayer instead.
		/// </summary>
		long CommandAnnotationLayer(string layer) {
			long lid = LayerMng.GetLayerID(layer);
			if(lid < 0) {
				if(TemporaryEntities) {
					using(CaldeLin.UndoRedoManager.StartAndLock(dac.DrawingLock(), "Annotation.Layers")) {
						lid = LayerMng.GetMCDMng().CreateNewLayerMCDAndDisplayList(LayerMng, File_MCD.LayerTypes.AnnotationLayer, layer, false, false, annoConfig.layercolour, false);
						CaldeLin.UndoRedoManager.CommitAndUnlock(dac.DrawingUnLock());
					}
				} else {
					lid = LayerMng.GetMCDMng().CreateNewLayerMCDAndDisplayList(LayerMng, File_MCD.LayerTypes.AnnotationLayer, layer, false, false, annoConfig.layercolour, false);
				}
			}else{
				LayerMng.GetMCDMng().SetAnnotationLayer(lid);
			}
			return lid;
		} // End of CommandAnnotationLayer

		/// <summary>
		/// Maps a world point into annotation coordinates: DXFManager converts it for DXF output,
		/// while the drawing uses world coordinates unchanged.
		/// </summary>
		void WorldToAnno(ref double x1, ref double y1, double east, double north) {
			if(dxf != null) {

				dxf.WorldToDXF_Anno(ref x1, ref y1, east, north);
			} else {
				x1 = east;
				y1 = north;
			}
		} /* End of WorldToAnno */
	} /* End of class AnnotationTool */
} /* End of namespace DrawTools */
