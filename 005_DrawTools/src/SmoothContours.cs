/*
 * Chains short contour segments into continuous contours and writes each one out, either as DXF
 * polylines (optionally smoothed with a cubic spline) or, for printer output, as contour-label
 * text added to a layer. Callers fill the segment list with AddContourSegment and then call
 * PolyContour. PolyContour repeatedly picks an unused segment with FindStartVertex and grows the
 * chain at both ends with FindNextVertex, giving each linked segment an ordering number in the
 * field position. CreateContoursAndLabels or DXFSmoothContours then walk those numbers from
 * ContStart to ContEnd, emitting vertices and collecting labels in labelList. OutputText writes
 * and clears those labels before the next chain starts.
 */
using System;
using System.Collections;

using JaltaRa;
using File_MCD;

namespace DrawTools {
	public class SmoothContours {
		private ArrayList contourLineList;
		private ArrayList labelList;
		private ArrayList triPointList;
		/// <summary>
		/// The constructor sets SmoothSeg to 2, the spline samples per control span, and
		/// SmoothLoops to 3, the number of pieces each segment is cut into when smoothing.
		/// </summary>
		private uint SmoothSeg;
		private uint SmoothLoops;
		/// <summary>
		/// ContStart..ContEnd is the range of position numbers in the current chain; it can go
		/// negative when segments are prepended, and position 0 is reserved to mean "not in a
		/// chain".
		/// </summary>
		private int ContStart = 1;
		private ContourLabel labelnext;
		private ContourLine contPos, contnext, contstart;
		private PointW tl;

		/// <summary>
		/// es/ns is the current chain's start coordinate and ee/ne its end coordinate;
		/// FindNextVertex matches new segments against these.
		/// </summary>
		private double es, ns, ee, ne, labelgap;
		private int ContPos, ContEnd;
		private int labelDecimals;
		private bool label, smooth, closed, printersOnly, ExtentsBaseZero;
		private double spacing, spacingDevice;
		private double plotScale;
		private DrawAreaControl _Dac;

		private string printFont = "Arial";
		private double contourFontSize = 1.5d;

		public SmoothContours(DrawAreaControl dac, bool printerOutput) {
			_Dac = dac;
			SmoothSeg = 2;
			SmoothLoops = 3;
			contourLineList = new ArrayList();
			labelList = new ArrayList();
			triPointList = new ArrayList();
			printersOnly = printerOutput;
		}

		public void SetContourPlotSettings(CommonSettings.CurrentSettingsPlot plot) {
			double sc = 1000d;

			// An unparsable plot scale falls back to 1000.
			if(!Double.TryParse(plot.PlotScale, out sc))
				sc = 1000;
			plotScale = sc;

			label = plot.DXF_Contour_Labels;
			spacing = plot.DXF_Contour_Label_Spacing;
			labelDecimals = plot.DXF_Contour_Label_Decimals;
			ExtentsBaseZero = plot.DXF_Export_To_File;
			smooth = plot.DXF_Smooth_Contour_Lines;
			contourFontSize = plot.DXF_Contour_Label_Paper_Height;
			printFont = plot.PlotAttrFont;
			if(printersOnly) {
				// Printer spacing is converted with the plot scale, e.g. spacing 50 at scale 1000
				// gives 50; the DXF branch divides by 25.4 instead, so 50 gives about 1.97; both
				// are floored at 0.1.
				spacingDevice = spacing / 1000 * plotScale;
				if(spacingDevice < 0.1) {
					spacingDevice = 0.1;
				}
			}
			else {
				spacingDevice = spacing / 25.4;
				if(spacingDevice < 0.1) {
					spacingDevice = 0.1;
				}
			}
		}
		public void Reset(){
			contourLineList.Clear();
			labelList.Clear();
			triPointList.Clear();
		}
		public void AddContourSegment(bool majorMinor, double num, double e1, double n1, double e2, double n2){
			// Zero-length segments are dropped so they cannot create duplicate vertices.
			if(SurveyMaths.isequal(e1,e2) && SurveyMaths.isequal(n1,n2)){
				return;
			}
			if(smooth){			
				double b=0, d=0, e, n;
				double xa1 = e1;
				double ya1 = n1;
				double xb1 = xa1;
				double yb1 = ya1;
				SurveyMaths.polar(e2 - e1, n2 - n1, ref b, ref d);
				// With smoothing the segment is split into SmoothLoops equal pieces, e.g.
				// (0,0)-(9,0) becomes 0-3, 3-6 and 6-9.
				d = d / SmoothLoops;

				for (int i = 0; i < SmoothLoops - 1; ++i) {
					SurveyMaths.traverse(b, d, ref xa1, ref ya1);
					contnext = new ContourLine(majorMinor, num, xb1, yb1, xa1, ya1);
					contourLineList.Add(contnext);
					xb1 = xa1;
					yb1 = ya1;
				}
				// The last piece ends exactly at (e2,n2) rather than at a traversed point, so
				// accumulated rounding cannot leave a gap to the next segment.
				contnext = new ContourLine(majorMinor, num, xb1, yb1, e2, n2);
				contourLineList.Add(contnext);
			}
			else{
				contnext = new ContourLine(majorMinor, num, e1, n1, e2, n2);
				contourLineList.Add(contnext);
			}
		} 

		public void AddLabel(double e, double n, double textbrg, double number, int decs) {
			labelnext = new ContourLabel(_Dac.GetApp().PgmSet.DistanceText(number, decs), e, n, textbrg);
			labelList.Add(labelnext);
		}

		/// <summary>
		/// Appends a spline control point; a count of 1 starts a new contour by clearing the list,
		/// and the return value is always 1 so callers can add it to their vertex count.
		/// </summary>
		public int AddSmoothVertex(int count, double e, double n) {
			if(count == 1){
				triPointList.Clear();
			}
			if(!SurveyMaths.iszero(e) || !SurveyMaths.iszero(n)) {
				tl = new PointW(e, n);
				triPointList.Add(tl);
				return 1;
			}
			// A point at exactly (0,0) is not stored; the previous point tl is repeated instead.
			PointW ptNearest = new PointW(tl);
			triPointList.Add(ptNearest);
			return 1;
		}

		public void CreateContoursAndLabels(DXFManager dxf) {
			bool first = true;
			double pathlength2 = 0,
					cx = 0, ck = 0, cf = 0, cg = 0, cb = 0,
					labelx = 0, labely = 0, labeltextbrg = 0, scalef = 0;
			bool part1 = true;

			int i = 0;	//loop safety net
			// Each pass finds the segment whose position equals ContStart by scanning from index
			// 0, so segments are emitted in chain order regardless of list order.
			while(ContStart <= ContEnd) {
				contnext = (ContourLine)contourLineList[i++];
				while(contnext.position != ContStart && i < contourLineList.Count) {
					contnext = (ContourLine)contourLineList[i++];
				}
				string contourLayer = MC_Constants.GetContourLayerName(contnext.major);
				if(first){
					if(!printersOnly && dxf != null) {
						dxf.DXFCommandVERTEX(contourLayer, contnext.ef, contnext.nf, contnext.contht, 0, 0d);
					}
					first = false;
					labelgap = GetLabelLength(contnext.contht);
					// labelgap is half of a label's gap, so the first gap opens at spacingDevice -
					// labelgap and the label sits centred on spacingDevice.
					pathlength2 = spacingDevice - labelgap;
				}
				if (!label || !contnext.major){
					if(!printersOnly && dxf != null) {
						dxf.DXFCommandVERTEX(contourLayer, contnext.et, contnext.nt, contnext.contht, 0, 0d);
					}
				}
				else{
					// labeltextbrg is measured with northings negated and is used only as the text
					// rotation; cg below uses true northings and positions new vertices.
					SurveyMaths.polar(contnext.et - contnext.ef,
								contnext.nt * (-1) - contnext.nf * (-1),
								ref labeltextbrg, ref ck);
					SurveyMaths.polar(contnext.et - contnext.ef,
								contnext.nt - contnext.nf,
								ref cg, ref ck);	// cg is bearing of line used when calculating new vertex position
					// cx is the path length up to this segment's start and cb the length up to its
					// end, so pathlength2 - cx is the offset of a gap edge inside this segment.
					cx = cb;	//length of labelpath before addition for line label
					cb += ck;	//length of labelpath

					// Gap edges alternate: part1 marks the gap start, the else branch the gap end.
					// With spacingDevice 10 and labelgap 1, edges fall at 9, 11, 19, 21 and so on.
					while(cb >= pathlength2){
						if(part1){
							SurveyMaths.coord(cg, pathlength2-cx, ref scalef, ref cf);
							scalef = contnext.ef + scalef;
							cf = contnext.nf + cf;
							if(!printersOnly && dxf != null) {
								dxf.DXFCommandVERTEX(contourLayer, scalef, cf, contnext.contht, 0, 0d);
							}
							pathlength2 += labelgap * 2.0d;
							part1 = false;
						}
						else{
							SurveyMaths.coord(cg, pathlength2 - cx, ref scalef, ref cf);
							scalef = contnext.ef + scalef;
							cf = contnext.nf + cf;
							if(!printersOnly && dxf != null) {
								// At a gap end the current polyline is closed and a new one begun,
								// so the line stays broken under each label.
								dxf.DXFCommandSEQEND(contourLayer);
								dxf.DXFCommandPOLYLINE(contourLayer, contstart.contht, 0, 0);
								dxf.DXFCommandVERTEX(contourLayer, scalef, cf, contnext.contht, 0, 0d);
							}
							pathlength2 += spacingDevice - labelgap*2.0d;
							part1 = true;
						}
					}
					// The segment end is written only when the path is not inside a label gap.
					if(part1 && !printersOnly && dxf != null) {
						dxf.DXFCommandVERTEX(contourLayer, contnext.et, contnext.nt, contnext.contht, 0, 0d);
					}
				}
				if (label && contnext.major){
					// labelList.Count counts labels already placed on this contour (OutputText
					// clears it per contour), so labels go at each whole multiple of spacingDevice
					// not yet reached, e.g. cb 25 with spacing 10 places labels at 10 and 20.
					for (int labelcounter = labelList.Count; labelcounter < (int)(cb / spacingDevice); labelcounter++){
						SurveyMaths.coord(cg, ((labelcounter + 1) * spacingDevice) - cx, ref labelx, ref labely);
						AddLabel(contnext.ef + labelx, contnext.nf + labely, labeltextbrg, contnext.contht, labelDecimals);
					}
				}
				contnext.position = 0;
				ContStart++;
				// Position 0 is skipped because it marks segments outside a chain.
				if(ContStart == 0) ContStart++;
				i = 0;
			}	//end while(contstart<=contend)
		}

		public void DXFSmoothContours(DXFManager dxf) {
			double cpathlength1 = 0, cpathlength2 = 0, cscalef = 0, cscalef2 = 0;
			double ctff = 0, ctgg = 0, ctkk = 0, ctll = 0, ctpp = 0, ctqq = 0, ctrr = 0, ctdd = 0; // vertices needed for smoothing
			double cx1, cy1;		// used during smoothing to calculate midpoints
			string contourLayer = "";
			labelList.Clear();

			float contht = 0; // needed fo DXFCommandVERTEX and polyline methods
			int contcounter = 0;	//loop safety net
			int io = 0;	//loop safety net
			while(ContStart<=ContEnd){
				contnext = (ContourLine)contourLineList[io];
				while(contnext.position != ContStart && io < contourLineList.Count) {
					contnext = (ContourLine)contourLineList[io++];
				}
				contcounter++;
				//place vertex on start of contour
				contourLayer = MC_Constants.GetContourLayerName(contnext.major);
				contht = contnext.contht;
				labelgap = GetLabelLength(contnext.contht);

				if(contcounter == 1) {
					cscalef = contnext.ef;
					cscalef2 = contnext.nf;
				}
				// An open contour's start point is stored three times, pinning the spline to the
				// start.
				if(contcounter == 1 && !closed){
					contcounter += AddSmoothVertex(contcounter, contnext.ef, contnext.nf);
					// repeat first point to smooth the start of polyline
					contcounter += AddSmoothVertex(contcounter, contnext.ef, contnext.nf);
					// and repeat another so that end tangent = start tangent
					contcounter += AddSmoothVertex(contcounter, contnext.ef, contnext.nf);
				}
				else if(contcounter == 1 && closed){
					// For a closed contour, the first segment's start and end are saved, and the
					// ends at counts 3 and 4 below, to be appended again after the last segment so
					// the spline wraps round smoothly.
					contcounter += AddSmoothVertex(contcounter, contnext.ef, contnext.nf);
					// keep first vertex so we can repeat at end of polyline
					ctff = contnext.ef;
					ctgg = contnext.nf;
					ctkk = contnext.et;
					ctll = contnext.nt;
				}
				if(contcounter == 3 && closed){
					ctpp = contnext.et;
					ctqq = contnext.nt;
				}
				if(contcounter == 4 && closed){
					ctrr = contnext.et;
					ctdd = contnext.nt;
				}
				AddSmoothVertex(contcounter, contnext.et, contnext.nt);
				if(ContStart == ContEnd && !closed){
					// repeat last point to smooth the start of polyline
					contcounter += AddSmoothVertex(contcounter, contnext.et, contnext.nt);
					// and repeat another so that end tangent = start tangent
					contcounter += AddSmoothVertex(contcounter, contnext.et, contnext.nt);
				}
				else if(ContStart == ContEnd && closed) {
					// and repeat another so that end tangent = start tangent
					contcounter += AddSmoothVertex(contcounter, ctff, ctgg);					
					contcounter += AddSmoothVertex(contcounter, ctkk, ctll);
					contcounter += AddSmoothVertex(contcounter, ctpp, ctqq);
					contcounter += AddSmoothVertex(contcounter, ctrr, ctdd);					
				}
				contnext.position = 0;
				ContStart++;
				if(ContStart == 0) ContStart++;
				io = 0;
			}

			//Calculate Smoothed Vertices
			uint Seg;
			uint SmoothToSeg;
			uint Count;

			SmoothToSeg = SmoothSeg;
			Seg = (uint)contcounter;

			// SmoothToSeg is clamped into 1..Seg so a short contour cannot be sampled more often
			// than it has vertices.
			if(SmoothToSeg > Seg || SmoothToSeg < 1) {
				SmoothToSeg = Seg;
			}
			
			double ctx0, ctx1, ctx2, ctx3, cty0, cty1, cty2, cty3;	// spline coefficients
			double cax = 0, cba = 0, cd1 = 0, cd2 = 0, cbx, csqx, txtbrg = 0;
			bool hardContourPoint = false;
			// Each iteration takes a window of four consecutive control points P0..P3 and draws
			// the span between P1 and P2.
			for(int i = 1; (uint)i < Seg - 2; i++){	//note Seg will always be greater than two
				tl = (PointW)triPointList[i - 1];
				ctff = tl.e;
				ctgg = tl.n;
				tl = (PointW)triPointList[i];
				ctkk = tl.e;
				ctll = tl.n;
				tl = (PointW)triPointList[i + 1];
				ctpp = tl.e;
				ctqq = tl.n;
				tl = (PointW)triPointList[i + 2];
				ctrr = tl.e;
				ctdd = tl.n;

				// Once set, hardContourPoint stays true for the rest of this contour and
				// suppresses all further vertex output.
				if(SurveyMaths.iszero(ctrr+ctdd) && SurveyMaths.iszero(ctpp+ctqq)) {
					hardContourPoint = true;	//may need to add an extra vertex for highest point against the metre (max height)
				}

				//make spline x and y values
				ctx0 = (ctff + (4 * ctkk) + ctpp) * 0.166666667;
				// These x and y coefficient pairs are the uniform cubic B-spline polynomial for
				// the window, e.g. the constant term is (P0 + 4·P1 + P2) / 6, evaluated below in
				// Horner form.
				cty0 = (ctgg + (4 * ctll) + ctqq) * 0.166666667;
				ctx1 = (ctpp - ctff) / 2;
				cty1 = (ctqq - ctgg) / 2;
				ctx2 = (ctff - (2 * ctkk) + ctpp) / 2;
				cty2 = (ctgg - (2 * ctll) + ctqq) / 2;
				ctx3 = ((-1 * ctff) + (3 * (ctkk - ctpp)) + ctrr) * 0.166666667;
				cty3 = ((-1 * ctgg) + (3 * (ctll - ctqq)) + ctdd) * 0.166666667;
				//calculate midpoints
				for(Count = 0; Count < SmoothToSeg; Count++){
					// The first sample of each span passes 16 as the vertex's integer argument and
					// later samples pass 8.
					if(Count == 0){
						csqx = 16d;
					}
					else{
						csqx = 8d;
					}
					// The parameter is divided by SmoothToSeg, so each span is sampled over its
					// whole length.
					cbx = Count / (1d*SmoothToSeg);
					cx1 = (((((ctx3*cbx)+ctx2)*cbx)+ctx1)*cbx) + ctx0;
					cy1 = (((((cty3*cbx)+cty2)*cbx)+cty1)*cbx) + cty0;
					// centerline points are also output if required
					if(i != 1 && !hardContourPoint){
						// The first window is not written; with an open contour it lies wholly on
						// the repeated start point.
						dxf.DXFCommandVERTEX(contourLayer, cx1, cy1, contht, (int)csqx, 0f);
					}
					// txtbrg (negated northings) is the label rotation, while cba and cax give the
					// bearing and distance from the previous sample used to place labels.
					SurveyMaths.polar(cx1-cscalef, cy1*(-1)-cscalef2*(-1), ref txtbrg, ref cax);
					SurveyMaths.polar(cx1-cscalef, cy1-cscalef2, ref cba, ref cax);
					cpathlength1 = cpathlength2;
					cpathlength2 += cax;
					// cscalef/cscalef2 move to the current sample only inside this branch, so
					// distances are measured from the last labelled sample.
					if (label && contnext.major){
						// calculate position for labels
						for (int icounter = labelList.Count; icounter < (int)(cpathlength2 / spacingDevice); icounter++){
							SurveyMaths.coord(cba, ((icounter + 1) * spacingDevice) - cpathlength1, ref cd1, ref cd2);
							AddLabel(cscalef + cd1, cscalef2 + cd2, txtbrg, contnext.contht, labelDecimals);
						}
						cscalef = cx1;
						cscalef2 = cy1;
					}
				}
			}
			
			// all smooth contours are open so don't need labeling twice
			triPointList.Clear();
		}

		public void PolyContour(DXFManager dxf, Layer majorLayer) {
			// Each outer pass outputs one chain; chaining stops when FindStartVertex finds no
			// unused segment.
			bool isSE = FindStartVertex();
			while(isSE) {
				do {
					isSE = FindNextVertex();
					contPos = (ContourLine)contourLineList[ContPos];
				} while(isSE);
				string contourLayer = MC_Constants.GetContourLayerName(contstart.major);
				//if finish is same as start its a closed contour
				closed = (SurveyMaths.iscontourequal(es, ee) && SurveyMaths.iscontourequal(ns, ne));
				// Printer output never writes a polyline; with smoothing it uses the
				// straight-segment walk only to compute label positions.
				if(smooth){
					if(!printersOnly) {
						dxf.DXFCommandPOLYLINE(contourLayer, contstart.contht, (closed)?(5):(4), 6);
						DXFSmoothContours(dxf);
					}
					else{
						CreateContoursAndLabels(dxf);
					}
				}
				else{
					if(!printersOnly) {
						// The closed-polyline value is used only without labels, because labels
						// split the line into several polylines.
						dxf.DXFCommandPOLYLINE(contourLayer, contstart.contht, (closed && !label) ? (1) : (0), 0);
					}
					CreateContoursAndLabels(dxf);
				}
				if(!printersOnly) {
					dxf.DXFCommandSEQEND(contourLayer);
				}

				// Labels are flushed per contour so the next contour's label counting starts from
				// zero.
				OutputText(dxf, majorLayer);

				isSE = FindStartVertex();
			}
		}

		/// <summary>
		/// Scans from index 0 for the first unused segment, makes it position 1 of a new chain and
		/// sets both chain ends from it.
		/// </summary>
		public bool FindStartVertex(){
			ContPos=0;
			bool found = false;
			//first find a contourline unused and set it as the start
			while(!found && ContPos<contourLineList.Count){
				contPos = (ContourLine)contourLineList[ContPos++];
				if(!contPos.used){
					found = true;
				}
			}
			if(found){
				ContStart = 1;
				ContPos--;
				es = contPos.ef;
				ns = contPos.nf;
				ee = contPos.et;
				ne = contPos.nt;
				contstart = (ContourLine)contourLineList[ContPos];
				ContEnd = contstart.position = 1;	//set up start
				contstart.used = true;
			}
			return found;
		}

		public bool FindNextVertex(){
			// The search can begin after ContPos because every segment before the start segment is
			// already used.
			int i = ContPos + 1;
			bool found = false;
			//now check rest of array
			while(!found && i < contourLineList.Count){
				contnext = (ContourLine)contourLineList[i++];
				if((contnext.used || !SurveyMaths.iscontourequal(contPos.contht, contnext.contht)) && i < contourLineList.Count){
					continue;
				}
				// The four cases below attach a segment whose start or end touches the chain's end
				// or start, always storing it so its from-point follows the chain direction.
				if(i < contourLineList.Count || !contnext.used){
					//found one using old ending so set it as the new end
					if(SurveyMaths.iscontourequal(contnext.ef, ee) && SurveyMaths.iscontourequal(contnext.nf, ne)){
						//contnext is now end 
						contnext.position = ++ContEnd;
						//set end 
						ee = contnext.et;
						ne = contnext.nt;
						found = true;
					}
					//found one using old ending but with reverse coords
					else if(SurveyMaths.iscontourequal(contnext.et, ee) && SurveyMaths.iscontourequal(contnext.nt, ne)){
						//contnext is now end 
						contnext.position = ++ContEnd;
						//set end 
						ee = contnext.ef;
						ne = contnext.nf;
								
						//reverse contnext
						double tmp;
						// The segment touched the chain end with its to-point, so its ends are
						// swapped to keep the chain direction.
						tmp = contnext.ef;
						contnext.ef = contnext.et;
						contnext.et = tmp;
						tmp = contnext.nf;
						contnext.nf = contnext.nt;
						contnext.nt = tmp;
						found = true;
					}
					//found one using old start as its end
					else if(SurveyMaths.iscontourequal(contnext.et, es) && SurveyMaths.iscontourequal(contnext.nt, ns)){
						//contnext is now start 
						contnext.position = --ContStart;
						// Prepending steps ContStart down; if that hits 0 it steps again, e.g. 1
						// becomes -1.
						if(ContStart == 0) {
							contnext.position = --ContStart;	//skip position 0 as means its not in use
						}
						//set start
						es = contnext.ef;
						ns = contnext.nf;
						// set contstart
						contstart = contnext;
						found = true;
					}
					//found one using old start as its start
					else if(SurveyMaths.iscontourequal(contnext.ef, es) && SurveyMaths.iscontourequal(contnext.nf, ns)){
						//contnext is now start 
						contnext.position = --ContStart;
						if(ContStart == 0) {
							contnext.position = --ContStart;	//skip position 0 as means its not in use
						}
						//set start
						es = contnext.et;
						ns = contnext.nt;
						// set contstart
						contstart = contnext;
						//reverse contnext
						double tmp;
						// The segment's start touched the chain start, so it is reversed to run
						// into the chain.
						tmp = contnext.ef;
						contnext.ef = contnext.et;
						contnext.et = tmp;
						tmp = contnext.nf;
						contnext.nf = contnext.nt;
						contnext.nt = tmp;
						found = true;
					}
				}				
			}//end while
			if(found){
				// Marking it used keeps it from being linked twice or used as a later chain start.
				contnext.used = true;
			}
			return found;
		}

		public void OutputText(DXFManager dxf, Layer majorLayer) {
			//OUTPUT CONTOUR LABELS
			for(int i = 0; i < labelList.Count; i++) {
				labelnext = (ContourLabel)labelList[i];

				// The label text is trimmed using the program's decimal point character.
				string txtstr = Utility.TrimLabelText(labelnext.txtstr, _Dac.GetApp().PgmSet.DecimalPointCharacter);

				// Contour Label
				if(!printersOnly && dxf != null) {
					double ctx = labelnext.labele;
					double cty = labelnext.labeln;
					int textPosition = 1;
					int textAlignment = 2;
					// DXF label coordinates are adjusted before the TEXT command is written.
					dxf.AdjustCoordinates(ref ctx, ref cty, true);
					dxf.DXFCommandTEXT(ctx, cty, contourFontSize, labelnext.txtbrg, MC_Constants.GetContourLayerName(true), dxf.PlotSettings.DXF_Attr_Style, txtstr, textPosition, textAlignment);

				}// End contour labelling
				else if(printersOnly && majorLayer != null) {
					// Printer labels become DrawText entities on majorLayer, rotated 90 degrees
					// from the label bearing and centred on the label point.
					DrawText dt = new DrawText(_Dac, labelnext.labele, labelnext.labeln, txtstr, (float)contourFontSize, (float)(labelnext.txtbrg + 90d), "Centre Centre");
					dt.ID = -1;
					dt.HeightIsFixed = true;
					dt.TextType = MC_Constants.TextImageAttributeEnum.Contour;
					dt.SetFont(null, printFont, false, false, false, false);
					dt.Invalidate(_Dac);
					dt.Front = true;
					majorLayer.AddEntityToEnd(dt);
				}
			}
			if(labelList.Count > 0) {
				labelList.Clear();
			}
		}

		public double GetLabelLength(double height) {
			string txt = _Dac.GetApp().PgmSet.NumberText(height, labelDecimals);
			txt = Utility.TrimLabelText(txt, _Dac.GetApp().PgmSet.DecimalPointCharacter);
			// Labels shorter than two characters are sized as two, so the gap never collapses.
			double labelCount = (txt.Length < 2) ? (2) : (txt.Length);

			// When DXF_Export_To_File is set, the length is scaled by the plot scale, e.g. "12.5"
			// with font size 1.5 at scale 500 gives 4·1.5/1.5/1000·500 = 2.
			if(ExtentsBaseZero == true) {
				                           // 1.5 is the initial label text height	
				return labelCount * contourFontSize / 1.5d /1000d * plotScale;
			}
			// Otherwise the length is in inches, e.g. four characters at size 1.5 gives
			// 4·1.5/2/25.4 ≈ 0.118.
			return labelCount * contourFontSize / 2d / 25.4;		
		}
	}
}
