using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ControlBase.CaldeLin;
using CommonSettings;
using JaltaRa;
using File_MCD;

namespace DrawTools
{
  /// <summary>
  /// Not exposed to COM. Each instance is bound to one drawing area and layer manager. Every
  /// emitted entity passes through the Command* methods, which choose between DXF output, a
  /// string-table path and layer entities.
  /// </summary>
  [ComVisible(false)]
  public class AnnotationTool : ToolObject
  {
    /// <summary>
    /// When non-null, every line, text and circle is written through this DXF manager and no
    /// drawing entities are created; WorldToAnno also converts coordinates through it.
    /// </summary>
    private DXFManager dxf;
    private DrawAreaControl dac;
    private LayerManager LayerMng;
    /// <summary>
    /// Cleared by the first ShortLineHead call, so the table caption and heading rows are drawn at
    /// most once per tool instance.
    /// </summary>
    private bool drawShortHead = true;
    private bool metricOutput = true;
    private Annotation.AnnotationData annoConfig;
    private CurrentSettingsPlot csPlot;
    /// <summary>
    /// Set by the scale setters or by CreateAnnotations(data, func). The update modes make
    /// CommandLINE and CommandCIRCLE draw nothing and make CommandTEXTAnno rewrite existing texts.
    /// </summary>
    private AnnotationEnums.AnnoFunction mode;
    /// <summary>
    /// Layer names (entries 0 to 2) and the table caption and column headings (3 to 8). The
    /// constructor replaces each one with the NameMng string for its key.
    /// </summary>
    private string[] names;
    /// <summary>
    /// Side code given to AnnotateBearing when both sides of a run have breaks. It is only
    /// reassigned when the whole run is not a short-table entry; otherwise it keeps its previous
    /// value.
    /// </summary>
    private char ch;

    /// <summary>
    /// Segment being annotated. FindAssociatedLines and FindAssociatedArcs read it, so the callers
    /// set it, and currentEntityID, before each call.
    /// </summary>
    private Annotation.LineSegment lpos;
    /// <summary>
    /// Scratch reference to the segment being compared with lpos, or to a chained segment that gets
    /// marked with anno 'y'.
    /// </summary>
    private Annotation.LineSegment lpos2;
    /// <summary>
    /// Current LineGroup entry. For side 'o' entries its distance is read back as the
    /// lineSegmentList index of the touching segment. For other entries it is set to the distance
    /// along the run to its on-point.
    /// </summary>
    private Annotation.LineGroup opos;

    /// <summary>
    /// LineGroup entries for neighbours touching the current run. The list is cleared for each run
    /// and sorted with SortCompare before the breaks are walked.
    /// </summary>
    private ArrayList lineGroupList;
    /// <summary>
    /// Segments to annotate. Their anno flags are changed in place, so segments merged into an
    /// earlier run are skipped later.
    /// </summary>
    private List<Annotation.LineSegment> lineSegmentList;
    /// <summary>
    /// Existing annotation texts for the affected entities. Loaded only in the update modes and
    /// searched by GetExistingItem, GetExistingTextItem and DeleteTextBearingSpreadChange.
    /// </summary>
    private ArrayList existingAnnotations;

    /// <summary>
    /// When set by StartStringTable, table line points and texts with dxfBearing false are added to
    /// this path instead of becoming standalone entities.
    /// </summary>
    private DrawPath PathData;

    private int lineSegmentCount;
    /// <summary>
    /// 1 on Android and 0 elsewhere. A value of 1 raises rows by the head offset, shrinks text
    /// height, lowers marker numbers and switches GetOffset to its alternate side rules.
    /// </summary>
    private int defaultVerticalAlignCode;

    /// <summary>
    /// Short-table column positions, as multiples of textht measured from annoConfig.sle: 0 is the
    /// table width, 1 the caption, 2 to 5 the column separators, 6 to 10 the heading and value
    /// columns, and 11 to 13 the DMS bearing parts.
    /// </summary>
    private double[] adj = new double[15];

    /// <summary>
    /// Point scratch. flp and top are the run start and end (top is the centre in arc handling).
    /// apt and bpt are neighbour or end points. lflp and rflp hold the last break point on each
    /// side of an arc.
    /// </summary>
    private MCfilept flp, top, apt, bpt, lflp, rflp;

    /// <summary>
    /// Point numbers of the current run's ends. They widen as collinear or concentric neighbours
    /// are chained on.
    /// </summary>
    private uint start, end;
    /// <summary>
    /// Number of breaks annotated on each side; FindAssociatedLines compares them to pick the side
    /// of the final bearing.
    /// </summary>
    private uint leftcnt, rightcnt;
    /// <summary>
    /// ocnt counts entries in lineGroupList. error holds the result of the latest Annotate* call
    /// and is what the FindAssociated methods return.
    /// </summary>
    private int ocnt, error;
    /// <summary>
    /// fside and tside are the brgint results tested against .001 to decide whether a neighbour's
    /// ends lie on the run's line. brga, brgc, dstb and dstc are the bearing and distance
    /// intermediates for that test and for arc angles.
    /// </summary>
    private double fside, tside, brga, brgc, dstb, dstc;
    /// <summary>
    /// lastl and lastr are how far along the run the latest left and right break lies, and lastd is
    /// the run length. All three are recomputed for every run.
    /// </summary>
    private double lastl = 0;
    private double lastr = 0;
    private double lastd = 0;
    /// <summary>
    /// dstl and dstr are the lengths of the latest left and right pieces. They stop a piece from
    /// being labelled twice when both sides break at the same station.
    /// </summary>
    private double dstl, dstr, adst, bdst;
    private double east, north, ang;
    /// <summary>
    /// Entity ID of lpos, used to find its existing texts in the update modes.
    /// </summary>
    private long currentEntityID;

    /// <summary>
    /// Set when no undo command is active at construction. New entities are then shown but not
    /// added to the MCD layers, deleted texts are only marked, and new layers get their own undo
    /// transaction.
    /// </summary>
    public bool TemporaryEntities;

    /*****************************************************************/
    public AnnotationTool(DrawAreaControl dacin, LayerManager LayerMngIn,
                        Annotation.AnnotationData annotationData,
                          CurrentSettingsPlot set, DXFManager dxfin)
      : base(dacin.GetApp())
    {
      /* Initialise the tool. */
      ToolStart("anno", dacin);
      // The tool keeps the area, layer manager, shared AnnotationData and plot settings;
      // annoConfig is the caller's object, so the changes below are visible to the caller.
      dac = dacin;
      App = dac.GetApp();
      dxf = dxfin;

      LayerMng = LayerMngIn;
      annoConfig = annotationData;
      csPlot = set;
      // Android selects the vertical alignment code 1 used by the text and offset logic.
      defaultVerticalAlignCode = (Base.Platform.IsAndroid ? 1 : 0);

      metricOutput = this.App.PgmSet.DistanceMetric;
      // Distance and bearing filters always come from program settings, replacing whatever the
      // passed AnnotationData held.
      annoConfig.DistanceType = this.App.PgmSet.GetAnnotationDistanceFilter();
      annoConfig.BearingType = this.App.PgmSet.GetAnnotationBearingFilter();

      // Defaults used when NameMng has no string for the key at the same index in keyNames, so the
      // two arrays must stay in step.
      names = new string[9] { "ANNO",
                              "ANNOBRG",
                              "ANNODST",
                              "TABLE OF SHORT LINES AND CURVES",
                              "No.", 
                              "BEARING",
                              "DIST.",
                              "ARC",
                              "RADIUS" };

      string[] keyNames = new string[9]
                              { "Anno.Layer",
                          "Anno.Layer.BearingFrom",
                          "Anno.Layer.Distance",
                          "Anno.Table.Short",
                          "Anno.Head.No",
                          "Anno.Head.BearingFrom",
                          "Anno.Head.Distance",
                          "Anno.Head.Arc",
                          "Anno.Head.Radius" };

      for (int i = 0; i < names.Length; i++)
      {
        names[i] = dacin.NameMng.GetNameString(keyNames[i], names[i]);
      }

      // Column offsets in text heights; for example adj[3] = 16 places a separator 16 text heights
      // right of sle.
      adj[0] = 37.0;
      adj[1] = 18.5;
      adj[2] = 3.0;
      adj[3] = 16.0;
      adj[4] = 23.0;
      adj[5] = 30.0;
      adj[6] = 1.5;
      adj[7] = 9.5;
      adj[8] = 19.5;
      adj[9] = 26.5;
      adj[10] = 33.5;
      adj[11] = 5.5;
      adj[12] = 10.0;
      adj[13] = 14.0;

      if (!UndoRedoManager.IsCommandActive)
      {
        TemporaryEntities = true; // Command does not use undo
      }
    }

    /// <summary>
    /// Directs table output into a string-table path; passing null returns to standalone entities.
    /// </summary>
    public void StartStringTable(DrawPath pathData)
    {
      PathData = pathData;
    }

    /// <summary>
    /// Prepares annoConfig for DXF output. scale becomes MILLIMETRE_CONVERT divided by the plot
    /// scale, and text sizes stay in paper units. The plot rotation is stored negated and brought
    /// to a non-negative angle.
    /// </summary>
    public void SetScaleAndRotationPlot()
    {
      mode = AnnotationEnums.AnnoFunction.CreateDXF;

      // Get current scale to use, else use 1:1000
      string text = csPlot.PlotScale;
      double dxfScale = 1000.0;
      // A PlotScale that does not parse, or parses to zero, falls back to 1000, so the division
      // below never divides by zero.
      if (!double.TryParse(text, out dxfScale) || SurveyMaths.iszero(dxfScale))
      {
        dxfScale = 1000.0;
      }

      text = csPlot.Rotation;
      double dxfRotatePlot = 0.0;
      // An unparsable rotation leaves 0, because TryParse sets its out value to zero on failure.
      double.TryParse(text, out dxfRotatePlot);

      annoConfig.plotScale = dxfScale;
      annoConfig.scale = dac.MILLIMETRE_CONVERT / dxfScale;

      // The copies below read textht and lineSep after SetParameters has run for "dxf".
      annoConfig.SetParameters("dxf");

      // In plot mode the circle height and row height equal textht, offsetScale is 1, and the end
      // space is 1.25 times its paper size.
      annoConfig.shortLineScale = annoConfig.scale;
      annoConfig.rotatePlot = -dxfRotatePlot;
      annoConfig.circleHeight = annoConfig.textht;
      annoConfig.shortLineShift = annoConfig.textht;

      annoConfig.textHeightScaled = annoConfig.textht * annoConfig.DPIFactor;
      annoConfig.tableLineSep = annoConfig.lineSep;
      annoConfig.endSpaceScaled = 1.25 * annoConfig.endSpacePaperUnits;
      annoConfig.shiftN = 0.0;
      annoConfig.offsetScale = 1.0;

      // Example: a plot rotation of 30 gives -30 here and 330 after the loop; a zero rotation is
      // left alone.
      if (!SurveyMaths.iszero(annoConfig.rotatePlot))
      {
        while (annoConfig.rotatePlot < 0.0)
        {
          annoConfig.rotatePlot += 360.0;
        }
      }
    }

    public void SetScaleAndRotationAnnotate(double scaleInput)
    {
      SetScaleAndRotationAnnotate(scaleInput, false, 0.0);
    }

    /// <summary>
    /// Prepares annoConfig for annotating in the drawing. Paper sizes are converted once into world
    /// units, and annoConfig.scale is then set to 1 so that the position code does not scale them
    /// again.
    /// </summary>
    public void SetScaleAndRotationAnnotate(double scaleInput, bool dgsToolInsert, double rotation)
    {
      annoConfig.plotScale = scaleInput;
      mode = AnnotationEnums.AnnoFunction.CreateAnnotationText;

      annoConfig.scale = dac.MILLIMETRE_CONVERT / scaleInput;

      annoConfig.SetParameters("draw");
      annoConfig.shortLineScale = annoConfig.scale;
      annoConfig.circleHeight = annoConfig.textht;
      annoConfig.shortLineShift = annoConfig.textht;
      // Inverted so it multiplies paper sizes into world units. Example: a converted scale of
      // 0.001 becomes 1000, so a textht of 2.5 gives a scaled text height of 2500.
      annoConfig.scale = 1.0 / annoConfig.scale;
      annoConfig.offsetScale = annoConfig.scale;

      double t;
      annoConfig.textHeightScaled = t = annoConfig.textht * annoConfig.scale;

      double textht = t;

      // Marker circles use half the text height in world units, replacing the value set a few
      // lines above.
      annoConfig.circleHeight = annoConfig.textht / 2.0;
      annoConfig.circleHeight *= annoConfig.scale;

      annoConfig.shortLineShift = textht;

      // lineSep is scaled in place, so the row spacing and tableLineSep are in world units.
      annoConfig.lineSep *= annoConfig.scale;
      annoConfig.tableLineSep = annoConfig.lineSep;
      annoConfig.endSpaceScaled = 1.25 * annoConfig.scale * annoConfig.endSpacePaperUnits;
      annoConfig.shiftN = textht / 2.0;

      // adj is scaled in place on this instance. The offsets stay in world units for later calls,
      // and a second call scales them again.
      for (int i = 0; i < adj.Length; i++)
      {
        adj[i] *= annoConfig.scale;
      }

      // With sizes and adj already in world units, scale 1 leaves the later gap * scale terms
      // unchanged.
      annoConfig.scale = 1.0;
      annoConfig.rotatePlot = 0.0;

      // For insertion from the DGS tool, lineSep and the shortLineScale used by the bearing spread
      // test are fixed; tableLineSep keeps the scaled value copied above.
      if (dgsToolInsert)
      {
        annoConfig.lineSep = .1;
        annoConfig.shortLineScale = 50.0;
      }
    }

    /// <summary>
    /// Sets annoConfig.sle and sln, the top-left corner where the short table begins. For DXF the
    /// corner sits 140 west and 10 south of the drawing's minimum extents when exporting to file,
    /// or at -140, -10 otherwise. For the drawing it is placed from the screen centre and width.
    /// </summary>
    public void LoadStartPositions(bool dxfOnly)
    {
      double minn = 0.0;
      double mine = 0.0;
      double maxn = 0.0;
      double maxe = 0.0;
      double scaleWidth;

      if (dxfOnly)
      {
        // Extents are refreshed first, so the MChead minimum values describe the current drawing.
        dac.UpdateExtents(true);

        mine = LayerMng.GetMcd().MChead.mine;
        minn = LayerMng.GetMcd().MChead.minn;

        maxe = LayerMng.GetMcd().MChead.maxe;
        maxn = LayerMng.GetMcd().MChead.maxn;

        if (dxf.PlotSettings.DXF_Export_To_File)
        {
          annoConfig.sle = mine - 140.0;
          annoConfig.sln = minn - 10.0;
        }
        else
        {
          annoConfig.sle = -140.0;
          annoConfig.sln = -10.0;
        }

        return;
      }

      scaleWidth = 0.0;
      // maxe and maxn receive the screen centre here, and scaleWidth the visible width. Example:
      // centre 1000, 500 and width 200 give a start of 980, 520, or 920, 540 for DGS.
      LayerMng.GetScreenCentre(ref maxe, ref maxn, ref scaleWidth);
      if (IsDGS)
      {
        annoConfig.sle = maxe - scaleWidth * 0.40;
        annoConfig.sln = maxn + scaleWidth * 0.20;
      }
      else
      {
        annoConfig.sle = maxe - scaleWidth * 0.10;
        annoConfig.sln = maxn + scaleWidth * 0.10;
      }
    }

    /// <summary>
    /// Collects the segments the range manager yields from SelectAll into a new list and annotates
    /// them with the current mode.
    /// </summary>
    public void CreateAnnotations(PointRangeManager ri)
    {
      lineGroupList = new System.Collections.ArrayList();
      lineSegmentList = new List<Annotation.LineSegment>();
      ri.SetOutput(lineSegmentList);

      ri.SelectAll(false, false);
      lineSegmentCount = lineSegmentList.Count;
      CreateAnnotations();
    }

    /// <summary>
    /// Maps func to a mode: "Create" and "Vertex" create text, "Update" rewrites texts, and the
    /// renumber key updates only short-table numbers. Any other value leaves the previous mode in
    /// place.
    /// </summary>
    public void CreateAnnotations(List<Annotation.LineSegment> data, string func)
    {
      if (func == "Create" || func == "Vertex")
      {
        mode = AnnotationEnums.AnnoFunction.CreateAnnotationText;
      }
      else if (func == "Update")
      {
        mode = AnnotationEnums.AnnoFunction.UpdateAnnotationText;
      }
      else if (func == "55.Change.Annotate.Renumber")
      {
        mode = AnnotationEnums.AnnoFunction.UpdateAnnotationShortKeys;
      }

      lineGroupList = new System.Collections.ArrayList();

      lineSegmentList = data;
      lineSegmentCount = lineSegmentList.Count;

      SortedList entityList = new SortedList();

      // Distinct positive entity IDs; zero or negative IDs are left out, and the SortedList keys
      // drop duplicates.
      for (int cnt = 0; cnt < lineSegmentCount; cnt++)
      {
        long id = lineSegmentList[cnt].entityID;

        if (id > 0 && !entityList.ContainsKey(id))
        {
          entityList.Add(id, true);
        }
      }

      // Only the update modes need existing texts. When no IDs were found, existingAnnotations
      // keeps its previous contents.
      if (mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText ||
          mode == AnnotationEnums.AnnoFunction.UpdateAnnotationShortKeys)
      {
        if (entityList.Keys.Count > 0)
        {
          existingAnnotations = LayerMng.GetAnnotationText(entityList);
        }
      }

      // The update modes run only when some segment has an entity ID; create mode always runs.
      // "Vertex" selects the angle label instead of the run walk.
      if ((mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText ||
           mode == AnnotationEnums.AnnoFunction.UpdateAnnotationShortKeys) && entityList.Count > 0 ||
           mode == AnnotationEnums.AnnoFunction.CreateAnnotationText)
      {
        if (func == "Vertex")
        {
          CreateAngleAnnotations();
        }
        else
        {
          CreateAnnotations();
        }
      }
    }

    /// <summary>
    /// Labels the deflection angle between the first two segments in the list when both are lines
    /// that meet close to their extent; later segments are not examined. The label sits on a fillet
    /// point between the lines and is linked by the vertex name built from the four point numbers.
    /// </summary>
    public void CreateAngleAnnotations()
    {
      if (lineSegmentCount < 2)
      {
        return;
      }

      int cnt = 0;

      // Holds the endpoints of both lines in order from, to, from, to. cnt reaches 4 only when
      // both segments are lines whose points resolve.
      PointW[] point = new PointW[2 * 2];
      uint[] pnt = new uint[2 * 2];

      for (int i = 0; i < 2; i++)
      {
        lpos = lineSegmentList[i];

        if (lpos.centre == 0) // 0 => line
        {
          currentEntityID = lpos.entityID;

          flp = LayerMng.GetFilePoint(lpos.from);
          top = LayerMng.GetFilePoint(lpos.topt);

          if (flp != null && top != null)
          {
            pnt[cnt] = lpos.from; 
            point[cnt++] = flp.GetPointW();

            pnt[cnt] = lpos.topt;
            point[cnt++] = top.GetPointW();
          }
        }
      }

      // Two segments over the same pair of points, in either direction, form no angle, so cnt is
      // cleared and nothing is drawn.
      if ( (  pnt[0] == pnt[2] && pnt[1] == pnt[3]) || 
           (  pnt[1] == pnt[2] && pnt[0] == pnt[3]) )
      {
        cnt = 0;
      }

      if (cnt == 4)
      {
        // Get intersection

        bool valid = false;
        PointW p = new PointW();

        if (SurveyMaths.linesIntersect(point, p, true, false, false))
        {
          // See if within tolerance if point is not exact intersection
          // Use 25% external line extension to determine annotation
          double m0 = SurveyMaths.distance(point[0], point[1]) * 1.25;
          // Example: for a 20-unit line m0 is 25, so the intersection must lie within 25 of both
          // its ends. IsLineShortTableEntry must also be false for both extended lengths.
          double m1 = SurveyMaths.distance(point[2], point[3]) * 1.25;
          if (!annoConfig.IsLineShortTableEntry(m0) && 
              !annoConfig.IsLineShortTableEntry(m1) &&
              SurveyMaths.distance(p, point[0]) < m0 && 
              SurveyMaths.distance(p, point[1]) < m0 &&
              SurveyMaths.distance(p, point[2]) < m1 && 
              SurveyMaths.distance(p, point[3]) < m1)
          {
            valid = true;      
          }
        }

        if (valid)
        {
          PointW pw = new PointW();

          double filletBearing = 0.0;
          double filletTangentLength = 0.0;
          double filletCentreBearing = 90.0;
          double filletDeflectionAngle = 0.0;

          // Fillet width follows the marker size; with circleHeight 1 and lineSep 0.5 the first
          // try uses 6.
          double filletMultiplierWidth = 4.0;
          double filletWidth = (annoConfig.circleHeight + annoConfig.lineSep) * filletMultiplierWidth;

          if (GeometryTools.FilletBetweenTwoLines(filletWidth, point,
                                      null, pw,
                                      ref filletBearing, 
                                      ref filletTangentLength,
                                      ref filletDeflectionAngle))
          {
            // The first fillet only measures the deflection. The width is then set to 4.8 marker
            // heights for angles over 99.999 and 3.8 otherwise, and pw is cleared before the
            // second fillet.
            filletMultiplierWidth = (filletDeflectionAngle > 99.999 ? 4.8 : 3.8);
            filletWidth = (annoConfig.circleHeight + annoConfig.lineSep) * filletMultiplierWidth;

            // Re-calculate using best width
            pw.Reset();
            GeometryTools.FilletBetweenTwoLines(filletWidth, point, 
                                                null, pw, 
                                                ref filletBearing, 
                                                ref filletTangentLength, 
                                                ref filletDeflectionAngle);

            // Right angles and straight continuations are not labelled.
            if (!(SurveyMaths.issamebearing(filletDeflectionAngle, 90.0) ||
                  SurveyMaths.issamebearing(filletDeflectionAngle, 180.0)))
            {
              // polar on the two points sets filletCentreBearing, which fixes the text rotation;
              // filletWidth is overwritten with the distance and not read again.
              SurveyMaths.polar(pw.ToPointD(), p.ToPointD(), ref filletCentreBearing, ref filletWidth);

              int t = 4;

              string annoText = annoConfig.GetDisplayTextBearing(filletDeflectionAngle, 10.0, App.PgmSet);

              double plotbrg = 0.0;

              // Adding 360 or 180 selects one of two opposite text directions by the upright test.
              // The -90 cancels the +90 that CommandTEXTAnno adds when dxfBearing is false, so the
              // text angle is the bearing plus 360 or 180 less the plot rotation.
              if (annoConfig.GetUprightBearing(filletCentreBearing) < 180) 
                plotbrg = 360;
              else
                plotbrg = 180;

              CommandTEXTAnno(names[1], annoText, t, annoConfig, 
                filletCentreBearing + plotbrg - annoConfig.rotatePlot - 90.0,
                pw.e, pw.n, false, CommonSettings.CSconstants.KeyTypes.KeyAnnoBearing, 
                  TextXML.CreateVertexName(pnt));
            }
          }
        }
      }
    }

    /// <summary>
    /// Runs lines first, then arcs, each only for segments still flagged 'n'. A run flags the
    /// neighbours it absorbs with 'y', so they are not annotated again as runs of their own.
    /// </summary>
    public void CreateAnnotations()
    {
      int cnt;

      for (cnt = 0; cnt < lineSegmentCount; cnt++)
      {
        lpos = lineSegmentList[cnt];

        if (lpos.anno == 'n' && lpos.centre == 0) // 'n' -> no annotation, 0 => line
        {
          currentEntityID = lpos.entityID;
          FindAssociatedLines();
        }
      }

      for (cnt = 0; cnt < lineSegmentCount; cnt++)
      {
        lpos = lineSegmentList[cnt];

        if (lpos.anno == 'n' && lpos.centre != 0)
        {
          currentEntityID = lpos.entityID;
          FindAssociatedArcs();
        }
      }
    }

    /// <summary>
    /// Annotates the straight run containing lpos. It collects lines touching the run's line into
    /// lineGroupList, grows the run through neighbours lying on it unless ExpandSegments is set,
    /// and works out where side neighbours break the run. It then labels each piece between breaks
    /// and the whole run. Returns the status of the last Annotate* call, or 0 when a run end point
    /// cannot be found.
    /// </summary>
    public int FindAssociatedLines()
    {
      int cnt;
      double fsbrg = 0.0;
      double jbrg = 0.0;

      ocnt = 0;
      lineGroupList.Clear();

      // Check alignment direction then use reverse to do calculation one way only
      if (!annoConfig.ReverseSides)
      {
        flp = LayerMng.GetFilePoint(lpos.from);
        top = LayerMng.GetFilePoint(lpos.topt);
      }
      else
      {
        flp = LayerMng.GetFilePoint(lpos.topt);
        top = LayerMng.GetFilePoint(lpos.from);
      }

      // brga is the run's bearing; fside is overwritten in the loop below, so only brga matters
      // here.
      SurveyMaths.polar(top.east - flp.east, top.north - flp.north, ref brga, ref fside);

      for (cnt = 0; cnt < lineSegmentCount; cnt++)
      {
        lpos2 = lineSegmentList[cnt];

        if (lpos != lpos2 && lpos2.centre == 0)
        {
          apt = LayerMng.GetFilePoint(lpos2.from);
          bpt = LayerMng.GetFilePoint(lpos2.topt);

          // brgint with the run's bearing and its right angle yields fside for the neighbour's
          // from end and tside for its to end. A value under .001 is treated as that end lying on
          // the run's line.
          SurveyMaths.polar(flp.east - apt.east, flp.north - apt.north, ref brgc, ref dstc);
          SurveyMaths.brgint(brga, brga + 90.0, brgc, dstc, ref dstb, ref fside);
          SurveyMaths.polar(flp.east - bpt.east, flp.north - bpt.north, ref brgc, ref dstc);
          SurveyMaths.brgint(brga, brga + 90.0, brgc, dstc, ref dstb, ref tside);

          // A neighbour already absorbed into an earlier run, lying wholly on this line, is
          // skipped.
          if (Math.Abs(fside) < .001 && Math.Abs(tside) < .001 && lpos2.anno == 'y')
          {
            continue;
          }

          if (Math.Abs(fside) < .001)
          {
            // Reaching a segment over the same two points as lpos ends the scan, so neighbours
            // after it in the list are not collected.
            if (lpos.from == lpos2.from && lpos.topt == lpos2.topt ||
                lpos.from == lpos2.topt && lpos.topt == lpos2.from)
              break;

            ocnt++;
            // The end on the line becomes onPointNo and the other end offPointNo. The third
            // argument is the index that a side 'o' entry's distance is later read back as, and
            // the other end's offset comes last.
            opos = new Annotation.LineGroup(lpos2.from, lpos2.topt, cnt, tside);
            lineGroupList.Add(opos);
          }
          else if (Math.Abs(tside) < .001)
          {
            ocnt++;
            opos = new Annotation.LineGroup(lpos2.topt, lpos2.from, cnt, fside);
            lineGroupList.Add(opos);
          }
        }
      }

      int hits, expHits, loop, maxloops;

      start = lpos.from;
      end = lpos.topt;

      hits = 0;
      expHits = 0;

      // expHits counts the side 'o' entries, the ones the chaining loop below tries to consume.
      for (cnt = 0; cnt < ocnt; cnt++)
      {
        opos = (Annotation.LineGroup)lineGroupList[cnt];
        if (opos.side == 'o')
        {
          expHits++;
        }
      }

      maxloops = 10000;
      loop = 0;

      if (!annoConfig.ExpandSegments)
      {
        // Each pass extends start or end through any unused 'o' entry sharing that point, and
        // flags its segment 'y'. Repeating passes follows a chain in any list order. Example: run
        // A-B with entries C-D then B-C: pass one joins B-C (end becomes C) and pass two joins C-D
        // (end becomes D).
        while (hits < expHits)
        {
          loop++;
          for (cnt = 0; cnt < ocnt; cnt++)
          {
            opos = (Annotation.LineGroup)lineGroupList[cnt];
            if (opos.side == 'o' && opos.hit == false)
            {
              if (opos.onPointNo == start)
              {
                start = opos.offPointNo;
                lpos2 = lineSegmentList[(int)opos.distance];
                lpos2.anno = 'y';
                opos.hit = true;
              }
              else if (opos.offPointNo == start)
              {
                start = opos.onPointNo;
                lpos2 = lineSegmentList[(int)opos.distance];
                lpos2.anno = 'y';
                opos.hit = true;
              }
              else if (opos.onPointNo == end)
              {
                end = opos.offPointNo;
                lpos2 = lineSegmentList[(int)opos.distance];
                lpos2.anno = 'y';
                opos.hit = true;
              }
              else if (opos.offPointNo == end)
              {
                end = opos.onPointNo;
                lpos2 = lineSegmentList[(int)opos.distance];
                lpos2.anno = 'y';
                opos.hit = true;
              }

              if (opos.hit)
              {
                hits++;
              }
            }
          }

          if (loop > maxloops)
          {
            break; // Break just in case no more hits possible
          }
        }
      }

      flp = LayerMng.GetFilePoint(start);
      top = LayerMng.GetFilePoint(end);

      if (flp == null || top == null)
      {
        return 0;
      }

      SurveyMaths.polar(flp.east, flp.north, ref fsbrg, ref lastd);
      SurveyMaths.coord(fsbrg + annoConfig.rotatePlot,
                        lastd * annoConfig.scale, ref east, ref north);
      // The differences go in north first, so jbrg differs from the run bearing. jbrg is passed on
      // as plotbrg to rotate texts, and lastd is the run length either way.
      SurveyMaths.polar(top.north - flp.north, top.east - flp.east, ref jbrg, ref lastd);

      // Each side entry gets its distance from flp to its on-point. One lying beyond either end
      // gets lastd + 5, which the walk below rejects through its lastd - distance > .001 test.
      for (cnt = 0; cnt < ocnt; cnt++)
      {
        opos = (Annotation.LineGroup)lineGroupList[cnt];
        if (opos.side != 'o')
        {
          apt = LayerMng.GetFilePoint(opos.onPointNo);

          SurveyMaths.polar(apt.east - flp.east, apt.north - flp.north, ref fsbrg, ref adst);
          SurveyMaths.polar(apt.east - top.east, apt.north - top.north, ref fsbrg, ref bdst);

          if (adst <= lastd && bdst <= lastd)
          {
            opos.distance = adst;
          }
          else
          {
            opos.distance = lastd + 5.0;
          }
        }
      }

      IComparer mySorter = new SortCompare();
      lineGroupList.Sort(mySorter);

      // Bearing and length of the whole run for labelling. annoLinked names its end points, so
      // every text can be linked back to the run.
      SurveyMaths.polar(top.east - flp.east, top.north - flp.north, ref fsbrg, ref lastd);

      string annoLinked = TextXML.CreateName(flp.ptno, top.ptno);

      lastl = lastr = 0.0;
      leftcnt = rightcnt = 0;

      for (cnt = 0; cnt < ocnt; cnt++)
      {
        opos = (Annotation.LineGroup)lineGroupList[cnt];

        // Only breaks strictly inside the run count; breaks at an end or beyond it are ignored.
        if (opos.side != 'o' && opos.distance > .001 &&
            lastd - opos.distance > .001)
        {
          if (opos.side == 'l')
          {
            // A further break at the same station on this side is ignored.
            if (opos.distance != lastl)
            {
              // A left piece is not labelled when the right side has just produced the same piece.
              // Example: run 50, left and right breaks at 20, left first: the left labels 0 to 20.
              // The right then finds distance == lastl and 20 - 0 == dstl, so only its counters
              // move.
              if (opos.distance != lastr || opos.distance - lastl != dstr)
              {
                if (annoConfig.IsLineShortTableEntry(opos.distance - lastl))
                {
                  error = AnnotateLineShortTable(opos.distance, lastl, fsbrg, jbrg,
                    flp.east, flp.north, 'l', annoLinked);
                }
                else
                {
                  error = AnnotateDistance(opos.distance, lastl, fsbrg, jbrg,
                    flp.east, flp.north, 'l', annoLinked);
                }

                leftcnt++;
              }//End Of First If

              // dstl and lastl move even when the label is skipped, so the next piece starts at
              // this break.
              dstl = opos.distance - lastl;
              lastl = opos.distance;
            }//End Of Second If
          }//End Of Third If

          else
          {
            if (opos.distance != lastr)
            {
              // Mirror of the left test: an identical piece already labelled on the left is not
              // repeated on the right.
              if (opos.distance != lastl || opos.distance - lastr != dstl)
              {
                if (annoConfig.IsLineShortTableEntry(opos.distance - lastr))
                {
                  error = AnnotateLineShortTable(opos.distance, lastr, fsbrg, jbrg,
                    flp.east, flp.north, 'r', annoLinked);
                }
                else
                {
                  error = AnnotateDistance(opos.distance, lastr, fsbrg, jbrg,
                    flp.east, flp.north, 'r', annoLinked);
                }

                rightcnt++;
              }//End Of If

              dstr = opos.distance - lastr;
              lastr = opos.distance;
            }//End Of Nested If
          }//End Of Outter Else
        }//End Of Very Outter If
      }//End Of -for- loop (cnt = 0; cnt < ocnt; cnt++)

      // Check Last Item
      if (!SurveyMaths.iszero(lastl) && !SurveyMaths.iszero(lastr))
      {
        // Both sides broke: each side is closed from its last break to the run end. The left
        // closing piece is skipped when both last breaks coincide, because the right one covers
        // it.
        if (lastd > lastl && lastr != lastl)
        {
          if (annoConfig.IsLineShortTableEntry(lastd - lastl))
          {
            error = AnnotateLineShortTable(lastd, lastl, fsbrg, jbrg,
              flp.east, flp.north, 'l', annoLinked);
          }
          else
          {
            error = AnnotateDistance(lastd, lastl, fsbrg, jbrg,
              flp.east, flp.north, 'l', annoLinked);
          }
        }

        if (lastd > lastr)
        {
          if (annoConfig.IsLineShortTableEntry(lastd - lastr))
          {
            error = AnnotateLineShortTable(lastd, lastr, fsbrg, jbrg,
              flp.east, flp.north, 'r', annoLinked);
          }
          else
          {
            error = AnnotateDistance(lastd, lastr, fsbrg, jbrg,
              flp.east, flp.north, 'r', annoLinked);
          }
        }

        // The whole-run bearing gets 'm' (left) when the left has more breaks, else 's' (right).
        // GetOffset turns these into 'l' or 'r', and except on Android pushes them past the piece
        // labels.
        if (!annoConfig.IsLineShortTableEntry(lastd))
        {
          if (leftcnt > rightcnt)
          {
            ch = 'm';
          }
          else
          {
            ch = 's';
          }
        }

        error = AnnotateBearing(lastd, fsbrg, jbrg, flp.east, flp.north, ch, annoLinked);
      }//End Of If
      else if (!SurveyMaths.iszero(lastl))
      {
        // Only the left side broke: its last piece is closed, the total run distance goes on the
        // right with the wider 's' offset unless the run is a short-table entry, and the bearing
        // goes on the right.
        if (annoConfig.IsLineShortTableEntry(lastd - lastl))
        {
          error = AnnotateLineShortTable(lastd, lastl, fsbrg, jbrg,
            flp.east, flp.north, 'l', annoLinked);
        }
        else
        {
          error = AnnotateDistance(lastd, lastl, fsbrg, jbrg,
            flp.east, flp.north, 'l', annoLinked);
        }

        if (!annoConfig.IsLineShortTableEntry(lastd))
        {
          error = AnnotateDistance(lastd, 0.0, fsbrg, jbrg,
            flp.east, flp.north, 's', annoLinked);
        }

        error = AnnotateBearing(lastd, fsbrg, jbrg, flp.east, flp.north, 'r', annoLinked);
      }//End Of Else
      else if (!SurveyMaths.iszero(lastr))
      {
        // Only the right side broke: mirror of the case above, with the total on the left ('m')
        // and the bearing on the left.
        if (annoConfig.IsLineShortTableEntry(lastd - lastr))
        {
          error = AnnotateLineShortTable(lastd, lastr, fsbrg, jbrg,
            flp.east, flp.north, 'r', annoLinked);
        }
        else
        {
          error = AnnotateDistance(lastd, lastr, fsbrg, jbrg,
            flp.east, flp.north, 'r', annoLinked);
        }

        if (!annoConfig.IsLineShortTableEntry(lastd))
        {
          error = AnnotateDistance(lastd, 0.0, fsbrg, jbrg,
            flp.east, flp.north, 'm', annoLinked);
        }

        error = AnnotateBearing(lastd, fsbrg, jbrg, flp.east, flp.north, 'l', annoLinked);
      }//End Of Else-If

      // Annotate line only if no line short table entries
      if (SurveyMaths.iszero(lastl) && SurveyMaths.iszero(lastr))
      {
        // No breaks: a run that is a short-table entry becomes one table row. Otherwise distance
        // and bearing go on opposite sides, and passing true lets GetSideChar pick the final
        // sides.
        if (annoConfig.IsLineShortTableEntry(lastd))
        {
          error = AnnotateLineShortTable(lastd, 0.0, fsbrg, jbrg,
            flp.east, flp.north, 'l', annoLinked);
        }
        else
        {
          error = AnnotateDistance(lastd, 0.0, fsbrg, jbrg,
            flp.east, flp.north, 'l', annoLinked, true);
          error = AnnotateBearing(lastd, fsbrg, jbrg,
            flp.east, flp.north, 'r', annoLinked, true);
        }
      }

      return error;
    }//End Of FindAssociatedLines()

    /*************************** FindAssociatedArcs() ********************************/
    public int FindAssociatedArcs()
    {
      // Annotates the arc run containing lpos. It collects arcs with an end at the same radius
      // from lpos.centre, chains neighbours through 'o' entries unless ExpandSegments is set, and
      // measures breaks by arc length from the start. Every piece is written as a short-table row.
      // Returns the last row's status, or 0 when a run end point cannot be found.
      int cnt;
      double fsbrg = 0.0, fsdist = 0.0;

      ocnt = 0;
      lineGroupList.Clear();

      flp = LayerMng.GetFilePoint(lpos.from);
      top = LayerMng.GetFilePoint(lpos.centre);

      // fsdist is the radius, measured from the centre to the run start.
      SurveyMaths.polar(flp.east - top.east, flp.north - top.north, ref fsbrg, ref fsdist);

      for (cnt = 0; cnt < lineSegmentCount; cnt++)
      {
        lpos2 = lineSegmentList[cnt];

        // Neighbour arcs are compared by their distance from this centre; their own centre point
        // is not compared.
        if (lpos != lpos2 && lpos2.centre != 0)
        {
          apt = LayerMng.GetFilePoint(lpos2.from);
          bpt = LayerMng.GetFilePoint(lpos2.topt);

          SurveyMaths.polar(apt.east - top.east, apt.north - top.north, ref fsbrg, ref adst);
          SurveyMaths.polar(bpt.east - top.east, bpt.north - top.north, ref fsbrg, ref bdst);

          if (lpos2.anno == 'n')
          {
            // An end at the same radius within .001 becomes the on-point, and the other end's
            // radius minus this one is passed as the offset.
            if (Math.Abs(adst - fsdist) < .001 || Math.Abs(bdst - fsdist) < .001)
            {
              if (Math.Abs(adst - fsdist) < .001)
              {
                ocnt++;
                opos = new Annotation.LineGroup(lpos2.from, lpos2.topt, cnt, bdst - fsdist);
                lineGroupList.Add(opos);
              }
              else if (Math.Abs(bdst - fsdist) < .001)
              {
                ocnt++;
                opos = new Annotation.LineGroup(lpos2.topt, lpos2.from, cnt, adst - fsdist);
                lineGroupList.Add(opos);
              }
            }// End Of -if- second (for inner group check)
          }// End Of -if- first (for inner group check)
        }// End Of -if- (for outer group check)

      }//End Of -for- loop

      string annoLinked = TextXML.CreateName(lpos.from, lpos.topt, lpos.centre);

      start = lpos.from;
      end = lpos.topt;

      // Unlike the line case this is a single pass. A neighbour is joined only if the run end it
      // touches has already been reached when the list comes to it.
      if (!annoConfig.ExpandSegments)
      {
        for (cnt = 0; cnt < ocnt; cnt++)
        {
          opos = (Annotation.LineGroup)lineGroupList[cnt];

          if (opos.side == 'o')
          {
            if (opos.onPointNo == start)
            {
              lpos2 = lineSegmentList[(int)opos.distance];
              if (lpos2.centre != 0)
              {
                start = opos.offPointNo;
                lpos2.anno = 'y';
              }
            }
            else if (opos.offPointNo == start)
            {
              lpos2 = lineSegmentList[(int)opos.distance];
              if (lpos2.centre != 0)
              {
                start = opos.onPointNo;
                lpos2.anno = 'y';
              }
            }
            else if (opos.onPointNo == end)
            {
              lpos2 = lineSegmentList[(int)opos.distance];
              if (lpos2.centre != 0)
              {
                end = opos.offPointNo;
                lpos2.anno = 'y';
              }
            }
            else if (opos.offPointNo == end)
            {
              lpos2 = lineSegmentList[(int)opos.distance];
              if (lpos2.centre != 0)
              {
                end = opos.onPointNo;
                lpos2.anno = 'y';
              }
            }
          }
        }
      }

      flp = LayerMng.GetFilePoint(start);
      bpt = LayerMng.GetFilePoint(end);

      if (flp == null || bpt == null)
      {
        return 0;
      }

      // Arc angle: ang is the start bearing minus the end bearing about the centre, wrapped into 0
      // to 360. Example: 90 and 0 at radius 10 give 90 degrees and lastd = 90 x 2 x pi x 10 / 360
      // = 15.708.
      SurveyMaths.polar(flp.east - top.east, flp.north - top.north, ref brga, ref fsdist);
      SurveyMaths.polar(bpt.east - top.east, bpt.north - top.north, ref brgc, ref fsdist);
      ang = brga - brgc;

      if (ang < 0.0)
      {
        ang += 360.0;
      }

      lastd = ang * 2.0 * Math.PI * fsdist / 360.0;

      // Breaks get their arc length from the start, measured the same way. One past the run end
      // gets lastd + 5, so the walk below drops it.
      for (cnt = 0; cnt < ocnt; cnt++)
      {
        opos = (Annotation.LineGroup)lineGroupList[cnt];

        if (opos.side != 'o')
        {
          apt = LayerMng.GetFilePoint(opos.onPointNo);

          SurveyMaths.polar(apt.east - top.east, apt.north - top.north, ref brgc, ref adst);
          ang = brga - brgc;

          if (ang < 0.0)
          {
            ang += 360.0;
          }

          adst = ang * 2.0 * Math.PI * fsdist / 360.0;

          if (adst <= lastd)
          {
            opos.distance = adst;
          }
          else
          {
            opos.distance = lastd + 5.0;
          }
        }//End Of If
      }//End Of -for- loop

      IComparer mySorter = new SortCompare();
      lineGroupList.Sort(mySorter);

      // apt now holds the arc end point and bpt the centre. The closing calls below end the last
      // sub-arc at the run end, the "Draw Arc Only" call at apt.
      apt = bpt;
      bpt = LayerMng.GetFilePoint(lpos.centre);
      SurveyMaths.polar(bpt.east, bpt.north, ref fsbrg, ref adst);
      SurveyMaths.coord(fsbrg + annoConfig.rotatePlot,
                        adst * annoConfig.scale, ref east, ref north);
      SurveyMaths.polar(bpt.east - flp.east, bpt.north - flp.north, ref fsbrg, ref adst);

      // lflp and rflp remember the last break on each side. Each new break closes a sub-arc from
      // there, and both begin at the run start.
      lflp = rflp = flp;
      lastl = lastr = 0;
      leftcnt = rightcnt = 0;

      for (cnt = 0; cnt < ocnt; cnt++)
      {
        opos = (Annotation.LineGroup)lineGroupList[cnt];

        if (opos.side != 'o' && opos.distance > .001 &&
            lastd - opos.distance > .001)
        {
          apt = LayerMng.GetFilePoint(opos.onPointNo);

          // Every piece of an arc is written as a short-table row, whatever its length.
          if (opos.side == 'l')
          {
            error = AnnotateArcShortTable(lflp, bpt, apt, flp.east, flp.north,
              'l', annoLinked);
            lastl = opos.distance;
            lflp = apt;
            leftcnt++;
          }
          else
          {
            error = AnnotateArcShortTable(rflp, bpt, apt, flp.east, flp.north,
              'r', annoLinked);
            lastr = opos.distance;
            rflp = apt;
            rightcnt++;
          }
        }//End Of If
      }//End Of -for- loop

      // Check Last Item
      if (!SurveyMaths.iszero(lastl) && !SurveyMaths.iszero(lastr))
      {
        // Each side that broke is closed with a sub-arc from its last break to the run end.
        error = AnnotateArcShortTable(lflp, bpt, LayerMng.GetFilePoint(end), flp.east, flp.north,
          'l', annoLinked);
        error = AnnotateArcShortTable(rflp, bpt, LayerMng.GetFilePoint(end), flp.east, flp.north,
          'r', annoLinked);
      }
      else if (!SurveyMaths.iszero(lastl))
      {
        error = AnnotateArcShortTable(lflp, bpt, LayerMng.GetFilePoint(end), flp.east, flp.north,
          'l', annoLinked);
      }
      else if (!SurveyMaths.iszero(lastr))
      {
        error = AnnotateArcShortTable(rflp, bpt, LayerMng.GetFilePoint(end), flp.east, flp.north,
          'r', annoLinked);
      }

      /* Draw Arc Only! */
      if (SurveyMaths.iszero(lastl) && SurveyMaths.iszero(lastr))
      {
        error = AnnotateArcShortTable(lflp, bpt, apt, flp.east, flp.north,
          'l', annoLinked); /* Draw Arc Only! */
      }

      return error;
    }//End Of FindAssociatedArcs()

    /// <summary>
    /// Draws the grid of one short-table row at annoConfig.sln: the bottom rule across the table
    /// width, plus the borders and separators at adj[0] and adj[2] to adj[5]. The first call also
    /// draws the caption and heading rows through ShortLineHead. Nothing is drawn in update-text
    /// mode, and the grid is left out when DGSToolRadiusOnly is set.
    /// </summary>
    public void ShortLineDetail() /** Full Short Line Table Detail **/
    {
      if (mode != AnnotationEnums.AnnoFunction.UpdateAnnotationText)
      {
        double offset = ShortLineHead();

        // On Android sln is raised by the head offset for drawing and lowered again below, so it
        // is unchanged on return.
        if (defaultVerticalAlignCode == 1)
        {
          annoConfig.sln += offset;
        }

        if (!annoConfig.DGSToolRadiusOnly)
        {
          // Each vertical rule spans from tableLineSep below sln to shortLineShift + tableLineSep
          // above it, which is one row height.
          CommandLINE(names[0], annoConfig.sle, annoConfig.sln - annoConfig.tableLineSep,
            annoConfig.sle + adj[0] * annoConfig.textht,
            annoConfig.sln - annoConfig.tableLineSep);

          CommandLINE(names[0], annoConfig.sle, annoConfig.sln - annoConfig.tableLineSep,
            annoConfig.sle, annoConfig.sln + annoConfig.shortLineShift + annoConfig.tableLineSep);

          CommandLINE(names[0], annoConfig.sle + adj[2] * annoConfig.textht,
            annoConfig.sln - annoConfig.tableLineSep,
            annoConfig.sle + adj[2] * annoConfig.textht,
            annoConfig.sln + annoConfig.shortLineShift + annoConfig.tableLineSep);

          CommandLINE(names[0], annoConfig.sle + adj[3] * annoConfig.textht,
            annoConfig.sln - annoConfig.tableLineSep,
            annoConfig.sle + adj[3] * annoConfig.textht,
            annoConfig.sln + annoConfig.shortLineShift + annoConfig.tableLineSep);

          CommandLINE(names[0], annoConfig.sle + adj[4] * annoConfig.textht,
            annoConfig.sln - annoConfig.tableLineSep,
            annoConfig.sle + adj[4] * annoConfig.textht,
            annoConfig.sln + annoConfig.shortLineShift + annoConfig.tableLineSep);

          CommandLINE(names[0], annoConfig.sle + adj[5] * annoConfig.textht,
            annoConfig.sln - annoConfig.tableLineSep,
            annoConfig.sle + adj[5] * annoConfig.textht,
            annoConfig.sln + annoConfig.shortLineShift + annoConfig.tableLineSep);

          CommandLINE(names[0], annoConfig.sle + adj[0] * annoConfig.textht,
            annoConfig.sln - annoConfig.tableLineSep,
            annoConfig.sle + adj[0] * annoConfig.textht,
            annoConfig.sln + annoConfig.shortLineShift + annoConfig.tableLineSep);
        }

        if (defaultVerticalAlignCode == 1)
        {
          annoConfig.sln -= offset;
        }
      }
    }//End Of ShortLineDetail()

    /// <summary>
    /// Draws the caption row and the column heading row above the first data row, and returns the
    /// vertical offset used on Android. Drawing happens only on the first call and never in
    /// update-text mode, but drawShortHead is cleared either way. Each row drawn moves sln down by
    /// 2 x tableLineSep + shortLineShift. Example: shortLineShift 2.5 gives an offset of 1.5.
    /// </summary>
    public double ShortLineHead()/**Two Lines at Start of Short Line Annotation**/
    {
      double offset = annoConfig.shortLineShift / 2.0 * 1.2;

      if (drawShortHead && mode != AnnotationEnums.AnnoFunction.UpdateAnnotationText)
      {
        int t = 1;
        string s = names[0];
        // With DGSToolRadiusOnly set, the boxes and caption are left out and only the No. and
        // RADIUS headings are written.
        bool aggregate = annoConfig.DGSToolRadiusOnly;

        if (defaultVerticalAlignCode == 1)
        {
          annoConfig.sln += offset;
        }

        if (!aggregate)
        {
          CommandLINE(s, annoConfig.sle, annoConfig.sln + annoConfig.shortLineShift + annoConfig.tableLineSep,
            annoConfig.sle + adj[0] * annoConfig.textht, annoConfig.sln + annoConfig.shortLineShift + annoConfig.tableLineSep);

          CommandLINE(s, annoConfig.sle, annoConfig.sln - annoConfig.tableLineSep,
            annoConfig.sle + adj[0] * annoConfig.textht, annoConfig.sln - annoConfig.tableLineSep);

          CommandLINE(s, annoConfig.sle, annoConfig.sln - annoConfig.tableLineSep,
            annoConfig.sle, annoConfig.sln + annoConfig.shortLineShift + annoConfig.tableLineSep);

          CommandLINE(s, annoConfig.sle + adj[0] * annoConfig.textht,
                         annoConfig.sln - annoConfig.tableLineSep,
            annoConfig.sle + adj[0] * annoConfig.textht,
            annoConfig.sln + annoConfig.shortLineShift + annoConfig.tableLineSep);
        }

        if (defaultVerticalAlignCode == 1)
        {
          annoConfig.sln -= offset;
        }

        if (!aggregate)
        {
          // Caption at adj[1] text heights. sln then drops one row, so the heading row sits
          // directly below.
          CommandTEXTAnno(s, names[3], t, annoConfig,
            annoConfig.sle + adj[1] * annoConfig.textht,
            annoConfig.sln + annoConfig.shiftN);

          annoConfig.sln -= ((2.0 * annoConfig.tableLineSep) + (annoConfig.shortLineShift));
        }

        if (defaultVerticalAlignCode == 1)
        {
          annoConfig.sln += offset;
        }

        if (!aggregate)
        {
          CommandLINE(s, annoConfig.sle, annoConfig.sln - annoConfig.tableLineSep,
            annoConfig.sle + adj[0] * annoConfig.textht,
            annoConfig.sln - annoConfig.tableLineSep);

          CommandLINE(s, annoConfig.sle, annoConfig.sln - annoConfig.tableLineSep,
            annoConfig.sle, annoConfig.sln + annoConfig.shortLineShift + annoConfig.tableLineSep);

          CommandLINE(s, annoConfig.sle + adj[2] * annoConfig.textht,
                         annoConfig.sln - annoConfig.tableLineSep,
            annoConfig.sle + adj[2] * annoConfig.textht,
            annoConfig.sln + annoConfig.shortLineShift + annoConfig.tableLineSep);

          CommandLINE(s, annoConfig.sle + adj[3] * annoConfig.textht,
                         annoConfig.sln - annoConfig.tableLineSep,
            annoConfig.sle + adj[3] * annoConfig.textht,
            annoConfig.sln + annoConfig.shortLineShift + annoConfig.tableLineSep);

          CommandLINE(s, annoConfig.sle + adj[4] * annoConfig.textht,
                         annoConfig.sln - annoConfig.tableLineSep,
            annoConfig.sle + adj[4] * annoConfig.textht,
            annoConfig.sln + annoConfig.shortLineShift + annoConfig.tableLineSep);

          CommandLINE(s, annoConfig.sle + adj[5] * annoConfig.textht,
                         annoConfig.sln - annoConfig.tableLineSep,
            annoConfig.sle + adj[5] * annoConfig.textht,
            annoConfig.sln + annoConfig.shortLineShift + annoConfig.tableLineSep);

          CommandLINE(s, annoConfig.sle + adj[0] * annoConfig.textht,
                         annoConfig.sln - annoConfig.tableLineSep,
            annoConfig.sle + adj[0] * annoConfig.textht,
            annoConfig.sln + annoConfig.shortLineShift + annoConfig.tableLineSep);
        }

        if (defaultVerticalAlignCode == 1)
        {
          annoConfig.sln -= offset;
        }

        // In the radius-only layout RADIUS takes the second column position, adj[7].
        if (aggregate)
        {
          CommandTEXTAnno(s, names[4], t, annoConfig,
            annoConfig.sle + adj[6] * annoConfig.textht,
            annoConfig.sln + annoConfig.shiftN);

          CommandTEXTAnno(s, names[8], t, annoConfig,
            annoConfig.sle + adj[7] * annoConfig.textht,
            annoConfig.sln + annoConfig.shiftN);
        }
        else
        {
          CommandTEXTAnno(s, names[4], t, annoConfig,
            annoConfig.sle + adj[6] * annoConfig.textht,
            annoConfig.sln + annoConfig.shiftN);

          CommandTEXTAnno(s, names[5], t, annoConfig,
            annoConfig.sle + adj[7] * annoConfig.textht,
            annoConfig.sln + annoConfig.shiftN);

          CommandTEXTAnno(s, names[6], t, annoConfig,
            annoConfig.sle + adj[8] * annoConfig.textht,
            annoConfig.sln + annoConfig.shiftN);

          CommandTEXTAnno(s, names[7], t, annoConfig,
            annoConfig.sle + adj[9] * annoConfig.textht,
            annoConfig.sln + annoConfig.shiftN);

          CommandTEXTAnno(s, names[8], t, annoConfig,
            annoConfig.sle + adj[10] * annoConfig.textht,
            annoConfig.sln + annoConfig.shiftN);
        }

        // sln ends one row below the heading row, where the first data row goes.
        annoConfig.sln -= ((2.0 * annoConfig.tableLineSep + annoConfig.shortLineShift));
      }

      drawShortHead = false;
      return offset;
    }//End Of ShortLineHead()

    /// <summary>
    /// Writes one short-table row for the arc from flpin to topin about ctrin, and places its
    /// numbered marker beside the arc. Returns 0 without output when a point is null, no undo
    /// command is active, a DGS arc starts and ends at one point, or DGSToolRadiusOnly is set;
    /// otherwise returns 1.
    /// </summary>
    private int AnnotateArcShortTable(MCfilept flpin, MCfilept ctrin, MCfilept topin,
                              double east, double north, char ch, string annoLink)
    {
      // Annotate an arc (Short Table)
      int t;
      string cc = "";
      double dpa = 0.0, dpb = 0.0, dpc = 0.0;
      double brga = 0.0, brgb = 0.0, brgch = 0.0, brgc = 0.0, fsdst = 0.0;
      double andst = 0.0, plot, plot2, cvdst = 0.0, midst, middle;
      double rbrg = 0.0, rang = 0.0, ht, sx = 0.0, sy = 0.0, arcang = 0.0;

      if (flpin == null || ctrin == null || topin == null)
      {
        return (0);
      }
      if (!UndoRedoManager.IsCommandActive)
      {
        return (0); // Command does not use undo
      }

      if (IsDGS && flpin.ptno == topin.ptno)
      {
        return (0);
      }

      if (annoConfig.DGSToolRadiusOnly)
      {
        return (0);
      }

      // Text Style
      t = 1;

      // brgb and dpa are the chord bearing and length. brga, from the differences given north
      // first, is only used to rotate the marker number.
      SurveyMaths.polar(topin.north - flpin.north, topin.east - flpin.east, ref brga, ref dpa);
      SurveyMaths.polar(topin.east - flpin.east, topin.north - flpin.north, ref brgb, ref dpa);

      // The chord bearing is split into the parts later written as the "d", "m" and "s" columns.
      annoConfig.GetRoundedDisplayBearing(brgb, dpa, ref dpb, ref dpc, ref andst);

      // Arc angle and length as in FindAssociatedArcs; fsdst ends as the distance from ctrin to
      // topin. Example: 60 degrees at radius 30 gives 31.416.
      SurveyMaths.polar((double)(flpin.east - ctrin.east),
                        (double)(flpin.north - ctrin.north), ref brgch, ref fsdst);
      SurveyMaths.polar((double)(topin.east - ctrin.east),
                        (double)(topin.north - ctrin.north), ref brgc, ref fsdst);
      arcang = brgch - brgc;

      if (arcang < 0.0)
      {
        arcang += 360.0;
      }

      cvdst = arcang * 2.0 * Math.PI * fsdst / 360.0;

      // The marker sits on the line from the centre through the chord midpoint, ht inside the
      // radius for 'l' and ht outside for 'r'. Example: radius 30, ht 2, scale 1 put it 28 from
      // the centre on the left and 32 on the right.
      ht = annoConfig.circleHeight + annoConfig.lineSep;

      plot = ((double)flpin.east + (double)topin.east) / 2.0;
      plot2 = ((double)flpin.north + (double)topin.north) / 2.0;

      SurveyMaths.polar(plot - ctrin.east, plot2 - ctrin.north, ref rbrg, ref rang);

      if (ch == 'l')
      {
        SurveyMaths.coord(rbrg + annoConfig.rotatePlot, fsdst - ht / annoConfig.scale, ref sx, ref sy);
      }
      else
      {
        SurveyMaths.coord(rbrg + annoConfig.rotatePlot, fsdst + ht / annoConfig.scale, ref sx, ref sy);
      }

      plot = (double)ctrin.east + sx;
      plot2 = (double)ctrin.north + sy;

      /* Command */
      ShortLineDetail();

      // The row grid is drawn before the counter moves, so the table number and the marker number
      // below share the new shortLineCount.
      annoConfig.shortLineCount++;
      CommandTEXTAnno(names[0], annoConfig.GetDisplayText("short", annoConfig.shortLineCount), t, annoConfig,
        annoConfig.sle + adj[6] * annoConfig.textht, annoConfig.sln + annoConfig.shiftN, CommonSettings.CSconstants.KeyTypes.KeyAnnoShortKeyTable, annoLink);

      // Bearing and chord columns appear for bearing output, and always in update-text mode. In
      // DMS units the bearing is split over adj[11] to adj[13].
      if (annoConfig.BearingOnly || annoConfig.BearingDistance ||
          mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText)
      {
        if (!App.PgmSet.AngleUnitDMS)
        {
          string anoText = annoConfig.GetDisplayTextBearing(brgb, dpa, App.PgmSet);

          CommandTEXTAnno(names[1], anoText, t, annoConfig,
            annoConfig.sle + adj[7] * annoConfig.textht,
            annoConfig.sln + annoConfig.shiftN, CommonSettings.CSconstants.KeyTypes.KeyAnnoBearingA, annoLink);
        }
        else
        {
          CommandTEXTAnno(names[1], annoConfig.GetDisplayText("d", dpb), t, annoConfig,
            annoConfig.sle + adj[11] * annoConfig.textht,
            annoConfig.sln + annoConfig.shiftN, CommonSettings.CSconstants.KeyTypes.KeyAnnoBearingA, annoLink);
          
          CommandTEXTAnno(names[1], annoConfig.GetDisplayText("m", dpc), t, annoConfig,
            annoConfig.sle + adj[12] * annoConfig.textht,
            annoConfig.sln + annoConfig.shiftN, CommonSettings.CSconstants.KeyTypes.KeyAnnoBearingB, annoLink);
          
          CommandTEXTAnno(names[1], annoConfig.GetDisplayText("s", andst), t, annoConfig,
            annoConfig.sle + adj[13] * annoConfig.textht,
            annoConfig.sln + annoConfig.shiftN, CommonSettings.CSconstants.KeyTypes.KeyAnnoBearingC, annoLink);
        }

        cc = annoConfig.GetRoundedDistance(this.App.PgmSet, dpa);

        CommandTEXTAnno(names[2], cc, t, annoConfig,
          annoConfig.sle + adj[8] * annoConfig.textht,
          annoConfig.sln + annoConfig.shiftN, CommonSettings.CSconstants.KeyTypes.KeyAnnoDistance, annoLink);
      }

      // Arc length and radius columns, for distance output or update-text mode.
      if (annoConfig.DistanceOnly || annoConfig.BearingDistance ||
          mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText)
      {
        cc = annoConfig.GetRoundedDistance(this.App.PgmSet, cvdst);

        CommandTEXTAnno(names[2], cc, t, annoConfig,
          annoConfig.sle + adj[9] * annoConfig.textht,
          annoConfig.sln + annoConfig.shiftN, CommonSettings.CSconstants.KeyTypes.KeyAnnoArc, annoLink);

        cc = annoConfig.GetRoundedDistance(this.App.PgmSet, fsdst);

        CommandTEXTAnno(names[2], cc, t, annoConfig,
          annoConfig.sle + adj[10] * annoConfig.textht,
          annoConfig.sln + annoConfig.shiftN, CommonSettings.CSconstants.KeyTypes.KeyAnnoRadius, annoLink);
      }

      midst = 0;
      middle = 0;

      // Marker position converted for DXF when needed. On Android the number text is lowered by
      // circleHeight.
      WorldToAnno(ref midst, ref middle, plot, plot2);

      CommandCIRCLE(names[0], midst, middle, annoConfig.circleHeight);

      if (defaultVerticalAlignCode == 1)
      {
        middle -= annoConfig.circleHeight;
      }

      // The upright test on the chord bearing chooses between adding 360 or 180 to the number's
      // rotation.
      if (annoConfig.GetUprightBearing(brgb) < 180)
      {
        CommandTEXTAnno(names[0], annoConfig.GetDisplayText("short", annoConfig.shortLineCount), 4, annoConfig,
          brga + (360 - annoConfig.rotatePlot), midst, middle, CommonSettings.CSconstants.KeyTypes.KeyAnnoShortKeyLine, annoLink);
      }
      else
      {
        CommandTEXTAnno(names[0], annoConfig.GetDisplayText("short", annoConfig.shortLineCount), 4, annoConfig,
          brga + (180 - annoConfig.rotatePlot), midst, middle, CommonSettings.CSconstants.KeyTypes.KeyAnnoShortKeyLine, annoLink);
      }

      // Moves to the next row. This step uses lineSep while the grid uses tableLineSep; the two
      // differ after a DGS-tool insert.
      annoConfig.sln -= ((2.0 * annoConfig.lineSep) + (annoConfig.shortLineShift));

      return (1);  // Correct exit, else error exit is "return(0);"
    }//End Of AnnotateArcShortTable()

    /// <summary>
    /// Writes one short-table row for the piece of a line run from lastd to dist on bearing brg
    /// from (east, north), and places its numbered marker beside the piece midpoint on side ch.
    /// Returns 0 without output when no undo command is active, UseShortTableForLines is off, or
    /// the midpoint is at the run start; otherwise returns 1.
    /// </summary>
    private int AnnotateLineShortTable(double dist, double lastd, double brg, double plotbrg,
                                      double east, double north, char ch, string annoLink)
    {
      // Annotate a distance (Short Line)
      if (!UndoRedoManager.IsCommandActive)
      {
        return (0); // Command does not use undo
      }

      if (!annoConfig.UseShortTableForLines)
      {
        return (0);
      }

      int t;
      string cc = "";
      double gap = 0.0, h = 0.0, brga = 0.0, brgb = 0.0;
      double plot = 0.0, plot2 = 0.0, rdst = 0.0;
      double midst = 0.0, middle = 0.0;

      WorldToAnno(ref midst, ref middle, east, north);

      // Marker offset from the line; Android adds half a circle height.
      h = annoConfig.circleHeight + annoConfig.lineSep;
      if (defaultVerticalAlignCode == 1)
      {
        h += (annoConfig.circleHeight / 2.0);
      }

      rdst = dist - lastd;
      double jbrg = 0.0, jdst = 0.0, scdst = 0.0;
      annoConfig.GetRoundedDisplayBearing(brg, rdst, ref jbrg, ref jdst, ref scdst);

      // gap is the distance from the run start to the piece midpoint. brga becomes the hypotenuse
      // sqrt(gap^2 + h^2) and brgb the angle atan(h/gap), subtracted for 'l' and added otherwise.
      // Example: piece 0 to 20, h 2: gap 10, distance 10.198, angle 11.31, so on a 45 bearing the
      // left marker is at bearing 33.69.
      gap = (lastd + rdst / 2.0) * annoConfig.scale;

      if (SurveyMaths.iszero(gap))
      {
        return (0);
      }

      brga = Math.Sqrt(gap * gap + h * h);
      brgb = Math.Atan(h / gap) * 180.0 / Math.PI;

      if (ch == 'l')
      {
        SurveyMaths.coord(brg - brgb + annoConfig.rotatePlot, brga,
                          ref plot, ref plot2);
      }
      else
      {
        SurveyMaths.coord(brg + brgb + annoConfig.rotatePlot, brga,
                          ref plot, ref plot2);
      }

      /* Command */

      t = 1;

      ShortLineDetail();
      annoConfig.shortLineCount++;
      CommandTEXTAnno(names[0], annoConfig.GetDisplayText("short", annoConfig.shortLineCount), t, annoConfig,
        annoConfig.sle + adj[6] * annoConfig.textht, annoConfig.sln + annoConfig.shiftN, CommonSettings.CSconstants.KeyTypes.KeyAnnoShortKeyTable, annoLink);

      if (annoConfig.BearingOnly || annoConfig.BearingDistance ||
          mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText)
      {
        if (!App.PgmSet.AngleUnitDMS)
        {
          // In non-DMS units the whole bearing text sits at adj[12].
          string anoText = annoConfig.GetDisplayTextBearing(brg, rdst, App.PgmSet);

          CommandTEXTAnno(names[1], anoText, t, annoConfig,
            annoConfig.sle + adj[12] * annoConfig.textht,
            annoConfig.sln + annoConfig.shiftN, CommonSettings.CSconstants.KeyTypes.KeyAnnoBearingA, annoLink);
        }
        else
        {
          CommandTEXTAnno(names[1], annoConfig.GetDisplayText("d", jbrg), t, annoConfig,
          annoConfig.sle + adj[11] * annoConfig.textht,
          annoConfig.sln + annoConfig.shiftN,
          CommonSettings.CSconstants.KeyTypes.KeyAnnoBearingA, annoLink);
          
          CommandTEXTAnno(names[1], annoConfig.GetDisplayText("m", jdst), t, annoConfig,
            annoConfig.sle + adj[12] * annoConfig.textht,
            annoConfig.sln + annoConfig.shiftN, CommonSettings.CSconstants.KeyTypes.KeyAnnoBearingB, annoLink);
          
          CommandTEXTAnno(names[1], annoConfig.GetDisplayText("s", scdst), t, annoConfig,
            annoConfig.sle + adj[13] * annoConfig.textht,
            annoConfig.sln + annoConfig.shiftN, CommonSettings.CSconstants.KeyTypes.KeyAnnoBearingC, annoLink);
        }
      }

      if (annoConfig.DistanceOnly || annoConfig.BearingDistance ||
          mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText)
      {
        cc = annoConfig.GetRoundedDistance(this.App.PgmSet, rdst);

        CommandTEXTAnno(names[2], cc, t, annoConfig,
          annoConfig.sle + adj[8] * annoConfig.textht,
          annoConfig.sln + annoConfig.shiftN, CommonSettings.CSconstants.KeyTypes.KeyAnnoDistance, annoLink);
      }

      // Marker circle and number are offset from the run start, which WorldToAnno has placed in
      // output coordinates.
      CommandCIRCLE(names[0], midst + plot, middle + plot2, annoConfig.circleHeight);

      double skew = annoConfig.GetUprightBearing(brg);

      if (skew < 180.0)
      {
        CommandTEXTAnno(names[0], annoConfig.GetDisplayText("short", annoConfig.shortLineCount), 4, annoConfig,
          plotbrg + (360.0 - annoConfig.rotatePlot),
          midst + plot, middle + plot2, CommonSettings.CSconstants.KeyTypes.KeyAnnoShortKeyLine, annoLink);
      }
      else
      {
        CommandTEXTAnno(names[0], annoConfig.GetDisplayText("short", annoConfig.shortLineCount), 4, annoConfig,
          plotbrg + (180.0 - annoConfig.rotatePlot),
          midst + plot, middle + plot2, CommonSettings.CSconstants.KeyTypes.KeyAnnoShortKeyLine, annoLink);
      }

      annoConfig.sln -= ((2.0 * annoConfig.lineSep) + (annoConfig.shortLineShift));

      return (1); // Correct exit, else error exit is "return(0);"
    }//End Of AnnotateLineShortTable()

    /// <summary>
    /// Distance label with processSide false, so ch_in is used as given.
    /// </summary>
    private int AnnotateDistance(double dist, double lastd, double brg, double plotbrg,
                                  double east, double north, char ch_in, string annoLink)
    {
      return AnnotateDistance(dist, lastd, brg, plotbrg, east, north, ch_in, annoLink, false);
    }

    /// <summary>
    /// Writes the length of the piece from lastd to dist of a run from (east, north) on bearing
    /// brg, at the piece midpoint and offset to side ch. In update-text mode the side comes from
    /// the entity's stored distance text, and it returns 1 without output when there is none. In
    /// create mode BearingOnly suppresses it. Returns 0 only when the midpoint is at the run start.
    /// </summary>
    private int AnnotateDistance(double dist, double lastd, double brg, double plotbrg,
                                  double east, double north, char ch_in, string annoLink, bool processSide)
    {
      // Annotate a distance
      char ch = ch_in;

      TextXML txml;

      if (mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText)
      {
        txml = GetExistingItem(currentEntityID, annoLink, false);

        if (txml == null)
        {
          return (1);
        }

        // The stored command makes GetSideChar return the side saved with the text; it is paired
        // with the argument-less SetCurrentCommand after writing.
        annoConfig.SetCurrentCommand(txml.Cmd);
        ch = annoConfig.GetSideChar();
        processSide = false;
      }
      else
      {
        if (annoConfig.BearingOnly)
        {
          return (1);
        }
      }

      if (processSide)
      {
        ch = annoConfig.GetSideChar(ch_in);
      }

      int t;
      double gap = 0.0, h = 0.0, brga = 0.0, shiftH = 0.0, plot = 0.0, plot2 = 0.0, brgb = 0.0;

      t = 4;

      h = dist - lastd;
      // GetOffset may turn 'm' or 's' into 'l' or 'r', and the direction test below uses the
      // turned value.
      shiftH = GetOffset(ref ch, brg);
      gap = (lastd + h / 2.0) * annoConfig.scale;

      if (SurveyMaths.iszero(gap))
      {
        return (0);
      }

      brga = Math.Sqrt(gap * gap + shiftH * shiftH);
      brgb = Math.Atan(shiftH / gap) * 180.0 / Math.PI;

      // 'r' adds brgb to the bearing and any other side subtracts it; plot and plot2 are offsets
      // from the converted run start.
      if (ch == 'r')
      {
        SurveyMaths.coord(brg + brgb + annoConfig.rotatePlot, brga, ref plot, ref plot2);
      }
      else
      {
        SurveyMaths.coord(brg - brgb + annoConfig.rotatePlot, brga, ref plot, ref plot2);
      }

      // The label is the piece length h, not the distance from the run start.
      string cc = annoConfig.GetRoundedDistance(this.App.PgmSet, h);

      double midst = 0.0, middle = 0.0, plotval = 0.0;

      WorldToAnno(ref midst, ref middle, east, north);

      // plotbrg plus 360 or 180, less the plot rotation, normalised by SurveyMaths.degrees. This
      // overload sets dxfBearing, so CommandTEXTAnno then reflects brg + 90 about 180.
      if (annoConfig.GetUprightBearing(brg) < 180.0)
      {
        plotval = SurveyMaths.degrees(plotbrg + (360.0 - annoConfig.rotatePlot));

        CommandTEXTAnno(names[2], cc, t, annoConfig, plotval,
          midst + plot, middle + plot2,
          CommonSettings.CSconstants.KeyTypes.KeyAnnoDistance, annoLink);
      }
      else
      {
        plotval = SurveyMaths.degrees(plotbrg + (180.0 - annoConfig.rotatePlot));

        CommandTEXTAnno(names[2], cc, t, annoConfig, plotval,
          midst + plot, middle + plot2,
          CommonSettings.CSconstants.KeyTypes.KeyAnnoDistance, annoLink);
      }

      if (mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText)
      {
        annoConfig.SetCurrentCommand();
      }

      return (1);  // Correct exit, else error exit is "return(0);"
    }//End Of AnnotateDistance()

    /// <summary>
    /// Returns the perpendicular text offset for side ch and may rewrite ch: 'm' becomes 'l' and
    /// 's' becomes 'r'. On Android, 'r' gets 2 x lineSep + 1.1 text heights when
    /// GetUprightBearing(brg) &lt; 180 and lineSep otherwise, and 'l' the reverse. Elsewhere the
    /// offset is lineSep plus half a text height, and 'm' or 's' double it and add another half
    /// height. Example: lineSep 0.5, textht 2, offsetScale 1 give 1.5 for 'l' or 'r' and 4 for 'm'
    /// or 's'.
    /// </summary>
    private double GetOffset(ref char ch, double brg)
    {
      double shiftH = 0;

      if (defaultVerticalAlignCode == 1)
      {
        if (ch == 'm')
          ch = 'l';
        else if (ch == 's')
          ch = 'r';

        if (ch == 'r')
        {
          if (annoConfig.GetUprightBearing(brg) < 180.0)
          {
            shiftH = (annoConfig.lineSep * 2.0) + (annoConfig.textht * annoConfig.offsetScale * 1.1);
          }
          else
          {
            shiftH = annoConfig.lineSep;
          }
        }
        else if (ch == 'l')
        {
          if (annoConfig.GetUprightBearing(brg) < 180.0)
          {
            shiftH = annoConfig.lineSep;
          }
          else
          {
            shiftH = (annoConfig.lineSep * 2.0) + (annoConfig.textht * annoConfig.offsetScale * 1.1);
          }
        }
      }
      else
      {
        shiftH = annoConfig.lineSep + annoConfig.textht / 2.0 * annoConfig.offsetScale;
        if (ch == 'm' || ch == 's')
        {
          shiftH = (shiftH * 2.0) + (annoConfig.textht / 2.0 * annoConfig.offsetScale);
          if (ch == 'm')
            ch = 'l';
          if (ch == 's')
            ch = 'r';
        }
      }

      return shiftH;
    }
    /// <summary>
    /// Bearing label with processSide false.
    /// </summary>
    private int AnnotateBearing(double dst, double brg, double plotbrg, double east, double north,
                                char ch_in, string annoLink)
    {
      return AnnotateBearing(dst, brg, plotbrg, east, north, ch_in, annoLink, false);
    }

    // Annotate a Bearing
    private int AnnotateBearing(double dst, double brg, double plotbrg, double east, double north,
                                char ch_in, string annoLink, bool processSide)
    {
      // Writes the bearing of a run of length dst from (east, north): either one text at the
      // midpoint or, when spread, separate degree, minute and second texts along the line. DGS
      // skips the four cardinal bearings. Update-text mode reuses the stored side and spread flag
      // and returns 1 when the entity has no bearing text. DistanceOnly suppresses it in create
      // mode. Returns 0 only when a position gap is zero.
      char ch = ch_in;

      bool storedSpread = true;

      if (IsDGS)
      {
        if (SurveyMaths.issamebearing(brg, 0.0)
         || SurveyMaths.issamebearing(brg, 90.0)
         || SurveyMaths.issamebearing(brg, 180.0)
         || SurveyMaths.issamebearing(brg, 270.0)
         || SurveyMaths.issamebearing(brg, 360.0))
        {
          return (1);
        }
      }

      TextXML txml;

      if (mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText)
      {
        txml = GetExistingItem(currentEntityID, annoLink, true);

        if (txml == null)
        {
          return (1);
        }

        storedSpread = txml.IsKeyAnnotationBearingSpread();
        annoConfig.SetCurrentCommand(txml.Cmd);
        ch = annoConfig.GetSideChar();
        processSide = false;
      }
      else
      {
        if (annoConfig.DistanceOnly)
        {
          return (1);
        }
      }

      if (processSide)
      {
        ch = annoConfig.GetSideChar(ch_in);
      }

      int t;
      double gap = 0.0, h = 0.0, brga = 0.0;
      double shiftH = 0.0, rdst = 0.0;
      double invalue = 0.0, n1 = 0.0, midst = 0.0, middle = 0.0;
      string cc = "";

      t = 4;

      WorldToAnno(ref midst, ref middle, east, north);

      shiftH = GetOffset(ref ch, brg);

      double jbrg = 0.0, jdst = 0.0, scdst = 0.0;
      annoConfig.GetRoundedDisplayBearing(brg, dst, ref jbrg, ref jdst, ref scdst);

      // The single text or the minutes part sits at the midpoint, offset by the GetOffset value.
      gap = dst / 2.0 * annoConfig.scale;

      if (SurveyMaths.iszero(gap))
      {
        return (0);
      }

      h = Math.Sqrt(gap * gap + shiftH * shiftH);
      brga = Math.Atan(shiftH / gap) * 180.0 / Math.PI;

      if (ch == 'l')
      {
        SurveyMaths.coord(brg - brga + annoConfig.rotatePlot, h, ref n1, ref invalue);
      }
      else
      {
        SurveyMaths.coord(brg + brga + annoConfig.rotatePlot, h, ref n1, ref invalue);
      }

      cc = annoConfig.GetDisplayTextBearing(brg, dst, App.PgmSet);

      bool newSpread = annoConfig.BearingSpread;

      // Spreading needs DMS units, a non-negative end space and enough room. Estimated width is
      // 0.9 text heights per character, less 2 characters when the text contains "%%", plus twice
      // the end space when that exceeds 1; it must not exceed dst x shortLineScale. Example:
      // textht 2.5, 12 characters with %%, end space 3: 22.5 + 6 = 28.5, so a 25-unit line is not
      // spread.
      if (annoConfig.endSpaceScaled < 0.0 || !App.PgmSet.AngleUnitDMS)
      {
        newSpread = false;
      }
      else
      {
        // Determine whether to continue with Spread Bearings or not
        int cclen = cc.Length;
        if (cc.IndexOf("%%") > -1)
          cclen -= 2;

        double display = annoConfig.textht * cclen * 0.9;

        if (annoConfig.endSpacePaperUnits > 1.0)
        {
          display += (annoConfig.endSpacePaperUnits * 2.0);
        }

        double totalLength = (dst * annoConfig.shortLineScale);

        if (display > totalLength)
          newSpread = false;
      }

      // When the layout changes between single and spread, the old bearing texts of the run are
      // removed before the new ones are written; renumbering never removes them.
      if (storedSpread != newSpread && mode != AnnotationEnums.AnnoFunction.UpdateAnnotationShortKeys)
      {
        DeleteTextBearingSpreadChange(currentEntityID, annoLink);
      }

      if (newSpread == false)
      {
        double skew = annoConfig.GetUprightBearing(brg);
        if (skew < 180.0)
        {
          rdst = 360.0;
        }
        else
        {
          rdst = 180.0;
        }

        CommandTEXTAnno(names[1], cc, t, annoConfig, plotbrg + (rdst - annoConfig.rotatePlot),
          midst + n1, middle + invalue, CommonSettings.CSconstants.KeyTypes.KeyAnnoBearing, annoLink);
      }//  End Of If
      else //  Get Two Bearings
      {
        // Spread layout: minutes at the midpoint, one part at dst - endSpaceScaled x h1 near the
        // far end, and the other at endSpaceScaled x h2 near the start. When GetUprightBearing <
        // 180, seconds go at the far end and degrees at the start, with the 1.2 factor at the
        // start; otherwise the reverse. Example: dst 40, end space 2.5, upright: seconds at 37.5,
        // degrees at 3.
        double skew = annoConfig.GetUprightBearing(brg);
        double h1 = 1.2;
        double h2 = 1.0;

        if (skew < 180.0)
        {
          h1 = 1.0;
          h2 = 1.2;
        }

        if (skew < 180.0)
        {
          CommandTEXTAnno(names[1], annoConfig.GetDisplayText("m", jdst), t, annoConfig,
              plotbrg + (360.0 - annoConfig.rotatePlot), midst + n1, middle + invalue, CommonSettings.CSconstants.KeyTypes.KeyAnnoBearingB, annoLink);
        }

        else
        {
          CommandTEXTAnno(names[1], annoConfig.GetDisplayText("m", jdst), t, annoConfig,
              plotbrg + (180.0 - annoConfig.rotatePlot), midst + n1, middle + invalue, CommonSettings.CSconstants.KeyTypes.KeyAnnoBearingB, annoLink);
        }

        gap = dst * annoConfig.scale - annoConfig.endSpaceScaled * h1;

        if (SurveyMaths.iszero(gap))
        {
          return (0);
        }

        h = Math.Sqrt(gap * gap + shiftH * shiftH);
        brga = Math.Atan(shiftH / gap) * 180.0 / Math.PI;

        if (ch == 'l')
        {
          SurveyMaths.coord(brg - brga + annoConfig.rotatePlot, h, ref n1, ref invalue);
        }

        else
        {
          SurveyMaths.coord(brg + brga + annoConfig.rotatePlot, h, ref n1, ref invalue);
        }

        if (skew < 180.0)
        {
          CommandTEXTAnno(names[1], annoConfig.GetDisplayText("s", scdst), t, annoConfig,
              plotbrg + (360.0 - annoConfig.rotatePlot), midst + n1, middle + invalue, CommonSettings.CSconstants.KeyTypes.KeyAnnoBearingC, annoLink);
        }

        else
        {
          CommandTEXTAnno(names[1], annoConfig.GetDisplayText("d", jbrg), t, annoConfig,
              plotbrg + (180.0 - annoConfig.rotatePlot), midst + n1, middle + invalue, CommonSettings.CSconstants.KeyTypes.KeyAnnoBearingA, annoLink);
        }

        gap = annoConfig.endSpaceScaled * h2;

        if (SurveyMaths.iszero(gap))
        {
          return (0);
        }

        h = Math.Sqrt(gap * gap + shiftH * shiftH);
        brga = Math.Atan(shiftH / gap) * 180.0 / Math.PI;

        if (ch == 'l')
        {
          SurveyMaths.coord(brg - brga + annoConfig.rotatePlot, h, ref n1, ref invalue);
        }
        else
        {
          SurveyMaths.coord(brg + brga + annoConfig.rotatePlot, h, ref n1, ref invalue);
        }

        if (skew < 180.0)
        {
          CommandTEXTAnno(names[1], annoConfig.GetDisplayText("d", jbrg), t, annoConfig,
              plotbrg + (360.0 - annoConfig.rotatePlot), midst + n1, middle + invalue, CommonSettings.CSconstants.KeyTypes.KeyAnnoBearingA, annoLink);
        }

        else
        {
          CommandTEXTAnno(names[1], annoConfig.GetDisplayText("s", scdst), t, annoConfig,
              plotbrg + (180.0 - annoConfig.rotatePlot), midst + n1, middle + invalue, CommonSettings.CSconstants.KeyTypes.KeyAnnoBearingC, annoLink);
        }

      }//End Of Else

      if (mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText)
      {
        annoConfig.SetCurrentCommand();
      }

      return (1);  // Correct exit, else error exit is "return(0);"

    }//End Of AnnotateBearing()

    /// <summary>
    /// Returns the first live XML text linked to the entity whose key is a bearing key (bearing
    /// true) or a distance key (false). Texts that fail to parse are passed over, and null comes
    /// back when none match.
    /// </summary>
    private TextXML GetExistingItem(long currentEntityID, string annoLink, bool bearing)
    {
      if (existingAnnotations == null || existingAnnotations.Count == 0)
      {
        return (null);
      }

      TextXML txml = null;

      foreach (DrawText obj in existingAnnotations)
      {
        if (!obj.Deleted && obj.LinkID == currentEntityID && obj.IsXML)
        {
          txml = TextXML.GetTextXML(obj.TheText);

          if (txml != null)
          {
            if (bearing)
            {
              if (txml.IsKeyAnnotationBearing())
              {
                return (txml);
              }
            }
            else
            {
              if (txml.IsKeyAnnotationDistance())
              {
                return (txml);
              }
            }
          }
        }
      }

      return (null);
    }

    /// <summary>
    /// Same search by exact key value. It returns the DrawText itself so CommandTEXTAnno can
    /// rewrite it in place.
    /// </summary>
    private DrawText GetExistingTextItem(long currentEntityID, string annoLink,
                                         CommonSettings.CSconstants.KeyTypes keyType)
    {
      if (existingAnnotations == null || existingAnnotations.Count == 0)
      {
        return (null);
      }

      TextXML txml = null;

      foreach (DrawText obj in existingAnnotations)
      {
        if (!obj.Deleted && obj.LinkID == currentEntityID && obj.IsXML)
        {
          txml = TextXML.GetTextXML(obj.TheText);

          if (txml != null)
          {
            if (txml.KeyAsInt == (int)keyType)
            {
              return (obj);
            }
          }
        }
      }

      return (null);
    }

    /// <summary>
    /// Text that does not parse as TextXML counts as linked, so such texts are still rewritten in
    /// update mode.
    /// </summary>
    private bool IsLinked(string text)
    {
      TextXML t = TextXML.GetTextXML(text);

      if (t == null) // Must be Old Text Anno Data
      {
        return true;
      }

      return (t.IsLinked());
    }

    /// <summary>
    /// Removes the live bearing texts of the entity whose name matches annoLink. Matches are
    /// gathered first and removed in a second loop, after the enumeration of existingAnnotations
    /// has ended. Temporary entities are only marked deleted and unlinked, which makes the searches
    /// above skip them; otherwise the layer manager deletes them.
    /// </summary>
    private void DeleteTextBearingSpreadChange(long currentEntityID, string annoLink)
    {
      if (existingAnnotations == null || existingAnnotations.Count == 0)
      {
        return;
      }

      TextXML txml = null;
      ArrayList deleteList = new ArrayList();

      foreach (DrawText obj in existingAnnotations)
      {
        if (!obj.Deleted && obj.LinkID == currentEntityID && obj.IsXML)
        {
          txml = TextXML.GetTextXML(obj.TheText);

          if (txml != null && txml.Name == annoLink)
          {
            if (txml.IsKeyAnnotationBearing())
            {
              deleteList.Add(obj);
            }
          }
        }
      }

      foreach (DrawText obj in deleteList)
      {
        if (TemporaryEntities)
        {
          obj.Deleted = true;
          obj.LinkID = 0;
        }
        else
        {
          LayerMng.DeleteEntity(obj);
        }
      }
    }

    /// <summary>
    /// Emits one straight line in output coordinates. The update modes draw nothing, and with a DXF
    /// manager the line goes straight to it. Otherwise both ends become world points on the
    /// annotation layer, and the line is added to the string-table path when one is set, or created
    /// as a line entity otherwise.
    /// </summary>
    public void CommandLINE(string layer, double x1, double y1, double x2, double y2)
    {
      if (mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText ||
          mode == AnnotationEnums.AnnoFunction.UpdateAnnotationShortKeys)
      {
        return;
      }

      if (dxf != null)
      {
        dxf.DXFCommandLINE(layer, x1, y1, x2, y2);
        return;
      }

      long layerID = CommandAnnotationLayer(layer);

      uint n1 = FindAddNewWorldPoint(dac, LayerMng,
                                     LayerMng.GetMCDMng(), x1, y1, "TEXT", layerID);

      uint n2 = FindAddNewWorldPoint(dac, LayerMng,
                                     LayerMng.GetMCDMng(), x2, y2, "TEXT", layerID);

      MCfilept fp = LayerMng.GetFilePoint(n1);
      MCfilept tp = LayerMng.GetFilePoint(n2);

      DrawLine l = new DrawLine(dac);
      l.SetPoint(Tool.LINE_FROM, n1, fp);
      l.SetPoint(Tool.LINE_TO, n2, tp);

      if (PathData != null)
      {
        // The path takes the layer name of the first line added to it.
        if (string.IsNullOrEmpty(PathData.LayerName))
        {
          PathData.LayerName = layer;
        }
        PathData.AddPoint(n1);
        PathData.AddPoint(n2);
      }
      else
      {
        CreateNewUniqueLine(l, n1, n2, layerID);
      }
    }

    /// <summary>
    /// Unrotated text: brg 0 and dxfBearing false, so the main overload gives it rotation
    /// degrees(90).
    /// </summary>
    public void CommandTEXTAnno(string layer, string text, int code72,
                                Annotation.AnnotationData anno, double x1, double y1)
    {
      CommandTEXTAnno(layer, text, code72, anno, 0.0, x1, y1, false, CommonSettings.CSconstants.KeyTypes.KeyNone, null);
    }

    /// <summary>
    /// Unrotated text that carries an annotation key and link.
    /// </summary>
    public void CommandTEXTAnno(string layer, string text, int code72,
                                Annotation.AnnotationData anno, double x1, double y1, CommonSettings.CSconstants.KeyTypes annoKey, string annoLink)
    {
      CommandTEXTAnno(layer, text, code72, anno, 0.0, x1, y1, false, annoKey, annoLink);
    }

    /// <summary>
    /// Rotated text: dxfBearing true, so the main overload reflects brg + 90 about 180 to get the
    /// drawing angle.
    /// </summary>
    public void CommandTEXTAnno(string layer, string text, int code72,
                                Annotation.AnnotationData anno, double brg, double x1, double y1)
    {
      CommandTEXTAnno(layer, text, code72, anno, brg, x1, y1, true, CommonSettings.CSconstants.KeyTypes.KeyNone, null);
    }

    /// <summary>
    /// Rotated text that carries an annotation key and link.
    /// </summary>
    public void CommandTEXTAnno(string layer, string text, int code72,
                                Annotation.AnnotationData anno, double brg, double x1, double y1,
                                CommonSettings.CSconstants.KeyTypes annoKey, string annoLink)
    {
      CommandTEXTAnno(layer, text, code72, anno, brg, x1, y1, true, annoKey, annoLink);
    }

    /// <summary>
    /// Emits one annotation text. With a DXF manager it is written straight out with brg unchanged.
    /// Otherwise the text is wrapped in a TextXML carrying key and link. Then, by mode, an existing
    /// keyed item is rewritten, a duplicate is skipped, or a new DrawText is placed on the layer or
    /// in the string-table path.
    /// </summary>
    public void CommandTEXTAnno(string layer, string text, int code72,
                                Annotation.AnnotationData anno, double brg, double x1, double y1,
                                bool dxfBearing, CommonSettings.CSconstants.KeyTypes annoKey, string annoLink)
    {
      if (dxf != null)
      {
        dxf.DXFCommandTEXTAnno(layer, text, code72, anno.CadStyle, anno.textht, brg, x1, y1);
        return;
      }

      // Android uses 85% of the text height.
      float txtht = (defaultVerticalAlignCode == 1 ? (float)(annoConfig.textht * 0.85) : (float)annoConfig.textht);

      string halign = "Bottom Left";

      double rb = 0.0;
      bool newValue = (mode != AnnotationEnums.AnnoFunction.UpdateAnnotationText &&
                       mode != AnnotationEnums.AnnoFunction.UpdateAnnotationShortKeys);

      // With dxfBearing set, rb = 180 - (brg + 90); for example brg 30 gives 60. Without it rb =
      // brg + 90. Both results are normalised by SurveyMaths.degrees.
      if (dxfBearing)
      {
        rb = SurveyMaths.degrees(brg + 90.0);
        rb = SurveyMaths.degrees(180.0 - rb);
      }
      else
      {
        rb = SurveyMaths.degrees(brg + 90.0);
      }

      TextXML txml = new TextXML((int)annoKey, annoLink, text);

      // Texts with a link, except vertex labels, default to linked so that updates follow the
      // entity.
      if (!string.IsNullOrEmpty(annoLink) && txml.Name != "Vertex")
      {
        txml.SetLinked(true); // Default is that this annotation is linked
      }

      if (mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText ||
          mode == AnnotationEnums.AnnoFunction.UpdateAnnotationShortKeys)
      {
        // Renumbering touches only the table numbers and the marker numbers.
        if (mode == AnnotationEnums.AnnoFunction.UpdateAnnotationShortKeys &&
            annoKey != CommonSettings.CSconstants.KeyTypes.KeyAnnoShortKeyTable &&
            annoKey != CommonSettings.CSconstants.KeyTypes.KeyAnnoShortKeyLine)
        {
          return;
        }

        if (annoKey != CommonSettings.CSconstants.KeyTypes.KeyNone)
        {
          DrawText itemToUpdate = GetExistingTextItem(currentEntityID, annoLink, annoKey);

          // With no existing text for this key, the text is created below as new.
          if (itemToUpdate == null)
          {
            newValue = true;
          }
          else
          {
            // Unlinked texts keep their content; linked ones get the recomputed text and command.
            if (IsLinked(itemToUpdate.TheText))
            {
              txml.SetCommand(anno.CurrentCommand, anno.commandArrayIsActual, anno.BearingToPort);
              itemToUpdate.TheText = txml.GetStoredXMLData();

              // Renumbering keeps position and style; only the stored text changes.
              if (mode == AnnotationEnums.AnnoFunction.UpdateAnnotationShortKeys)
              {
                itemToUpdate.Invalidate(dac);

                if (!TemporaryEntities)
                {
                  LayerMng.GetMCDMng().UpdateText(itemToUpdate, true);
                }
                else
                {
                  itemToUpdate.Selected = false;
                }
              }               
              else
              {
                Layer l = LayerMng.GetLayerByID(itemToUpdate.LayerID);

                // On an internal layer the text keeps its position and only height and font are
                // refreshed. Elsewhere it also moves to the new position and rotation.
                if (l != null && l.LayerInternal)
                {
                  itemToUpdate.Height = txtht;
                  itemToUpdate.SetFont(dac.DcmMng, annoConfig.CadStyle,
                                       annoConfig.fontbold, annoConfig.fontitalic, false, false);
                  itemToUpdate.Invalidate(dac);

                  if (!TemporaryEntities)
                  {
                    LayerMng.GetMCDMng().UpdateText(itemToUpdate, true);
                  }
                  else
                  {
                    itemToUpdate.Selected = false;
                  }
                }
                else
                {
                  itemToUpdate.SetBaseData(dac, x1, y1, txtht, (float)rb);
                  itemToUpdate.SetFont(dac.DcmMng, annoConfig.CadStyle,
                                       annoConfig.fontbold, annoConfig.fontitalic, false, false);
                  itemToUpdate.Invalidate(dac);

                  if (!TemporaryEntities)
                  {
                    LayerMng.GetMCDMng().UpdateText(itemToUpdate);
                  }
                  else
                  {
                    itemToUpdate.Selected = false;
                  }
                }
              }
            }
          }
        }
      }

      // In create mode a text is not added when one with the same key and name already exists in
      // the drawing.
      if (mode == AnnotationEnums.AnnoFunction.CreateAnnotationText & newValue)
      {
        foreach (TextXML existing in LayerMng.GetAnnotationText(null))
        {
          if (existing != null && existing.IsKeyAnnotation() && existing.IsSameEntity(txml.Key, txml.Name))
          {
            newValue = false;
            break;
          }
        }
      }

      if (newValue)
      {
        txml.SetCommand(anno.CurrentCommand, anno.commandArrayIsActual, anno.BearingToPort);

        DrawText txt = new DrawText(dac, x1, y1, txml.GetStoredXMLData(),
                                               txtht, (float)rb, halign);

        // LinkID ties the new text to the entity named by annoLink.
        if (txml.IsLinked())
        {
          txt.LinkID = LayerMng.GetLinkedEntity(annoLink);
        }

        txt.SetFont(dac.DcmMng, annoConfig.CadStyle, annoConfig.fontbold, annoConfig.fontitalic, false, false);
        // code72 is the DXF horizontal justification value; this class passes 1 for table texts
        // and 4 for labels beside lines and markers.
        txt.SetAlignmentFromDXF(code72, defaultVerticalAlignCode);
        txt.Invalidate(dac);

        // Text with dxfBearing false joins the string-table path when one is set. All other text
        // goes onto the annotation layer and is also stored in the MCD layer unless temporary.
        if (PathData != null && !dxfBearing)
        {
          PathData.AddText(txt);
        }
        else
        {
          long layerID = CommandAnnotationLayer(layer);
          Layer l = LayerMng.GetLayerByID(layerID);

          txt.AddObjectToDrawing(l);

          if (!TemporaryEntities)
          {
            txt.AddObjectToMCLayer(l);
          }
          else
          {
            txt.Selected = false;
          }
        }
      }
    }

    /// <summary>
    /// Emits a marker circle of radius hgt centred at (x1, y1). The update modes draw nothing, and
    /// DXF output writes it directly. Otherwise it creates a centre point and a point hgt away on
    /// bearing 0, then a full counter-clockwise arc from that point back to itself about the
    /// centre.
    /// </summary>
    public void CommandCIRCLE(string layer, double x1, double y1, double hgt)
    {
      if (mode == AnnotationEnums.AnnoFunction.UpdateAnnotationText ||
          mode == AnnotationEnums.AnnoFunction.UpdateAnnotationShortKeys)
      {
        return;
      }

      if (dxf != null)
      {
        dxf.DXFCommandCIRCLE(layer, x1, y1, hgt);
        return;
      }

      long layerID = CommandAnnotationLayer(layer);

      double gap = 0.0, h = 0.0;
      SurveyMaths.coord(0.0, hgt, ref gap, ref h);

      gap += x1;
      h += y1;

      uint n1 = FindAddNewWorldPoint(dac, LayerMng,
                                     LayerMng.GetMCDMng(), x1, y1, "TEXT", layerID);

      uint n2 = FindAddNewWorldPoint(dac, LayerMng,
                                     LayerMng.GetMCDMng(), gap, h, "TEXT", layerID);

      MCfilept fp = LayerMng.GetFilePoint(n1);
      MCfilept tp = LayerMng.GetFilePoint(n2);

      Draw2PointArc a = new Draw2PointArc(dac, gap, h, gap, h, x1, y1);
      a.SetPoint(Tool.ARC_FROM, n2, tp);
      a.SetPoint(Tool.ARC_CENTRE, n1, fp);
      a.SetPoint(Tool.ARC_TO, n2, tp);

      CreateNewUniqueLine(a, n2, n2, n1, layerID, Tool.CCW);
    }

    /// <summary>
    /// Returns the ID of the named annotation layer and creates it in the configured colour when
    /// absent. Without an active command the creation runs in its own undo transaction. An existing
    /// layer is passed to SetAnnotationLayer instead.
    /// </summary>
    private long CommandAnnotationLayer(string layer)
    {
      long layerID = LayerMng.GetLayerID(layer);

      if (layerID < 0)
      {
        if (TemporaryEntities)
        {
          using (UndoRedoManager.StartAndLock(dac.DrawingLock(), "Annotation.Layers"))
          {
            layerID = LayerMng.GetMCDMng().CreateNewLayerMCDAndDisplayList(LayerMng,
                  LayerTypes.Annotation, layer, false, false, annoConfig.layercolour, false);
            UndoRedoManager.CommitAndUnlock(dac.DrawingUnLock());
          }
        }
        else
        {
          layerID = LayerMng.GetMCDMng().CreateNewLayerMCDAndDisplayList(LayerMng,
              LayerTypes.Annotation, layer, false, false, annoConfig.layercolour, false);
        }
      }
      else
      {
        LayerMng.GetMCDMng().SetAnnotationLayer(layerID);
      }

      return (layerID);
    }

    /// <summary>
    /// Converts a world point for output: through the DXF manager when one is set, unchanged
    /// otherwise.
    /// </summary>
    private void WorldToAnno(ref double x1, ref double y1, double east, double north)
    {
      if (dxf != null)
      {
        dxf.WorldToDXF_Anno(ref x1, ref y1, east, north);
        return;
      }

      x1 = east;
      y1 = north;
    }

  } //End of Class AnnotationTool

}//End Of namespace
