/*
 * Builds triangulated surface models from surveyed points, draws their triangle edges and contour
 * lines, checks breaklines and points for clashes, and computes volumes between two surfaces.
 * BuildContours triangulates each in-use job surface through triList, and may clip it to a closed
 * boundary layer. BuildContoursDisplay then turns the triangles into edge lines and minor or major
 * contour segments. Volume work runs in order: CreatePath for the "ns" and "ds" outlines, then
 * CreateMergePath, then MergeSurfaces to fill the merged point set and merged heights, then
 * VolumeCalcCutFill over the merged triangles. Many steps set the point store's
 * CurrentSurfaceTriangleMng before coordinate lookups and set it back to null afterwards. Heights
 * equal to NULLHeightWorld mark a point with no usable height.
 */
using System;
using System.Text;

namespace DrawTools;

/// <summary>
/// One instance carries the contour intervals, the drawing layers and the working lists for a run.
/// Start resets the lists and Final empties them. Calls share mcData, triList and breakLinesJob, so
/// the order of calls matters.
/// </summary>
public class TriMng
{
	/// <summary>
	/// Outline built by CreatePath with type "ns". CreateMergePath and GetMergeResults read it.
	/// </summary>
	private DrawPath PathNatural;

	/// <summary>
	/// Outline built by CreatePath with type "ds". CreateMergePath and GetMergeResults read it.
	/// </summary>
	private DrawPath PathDesign;

	/// <summary>
	/// Shared outline chosen or built by CreateMergePath. It can be the very same object as
	/// PathNatural or PathDesign. MergeSurfaces clips merged points to it, and while it is null
	/// that clipping does nothing.
	/// </summary>
	private DrawPath PathMerge;

	/// <summary>
	/// Reused triangle builder. BuildContours clears it before Delaun. Pathway and the boundary
	/// clipping steps point it at a surface's triangle list with SetList.
	/// </summary>
	private File_MCD.TriangleVEList triList = new File_MCD.TriangleVEList();

	/// <summary>
	/// Minor, major and triangle layers are set only by the first constructor. CreateContourEntity
	/// adds contour lines to the first two, and BuildContoursDisplay adds triangle edges to the
	/// third.
	/// </summary>
	private Layer minorLayer;

	private Layer majorLayer;

	private Layer triLayer;

	/// <summary>
	/// Rebuilt by VolumeCalcCutFill as pairs: an "ns" triangle at each even index, followed by the
	/// "ds" triangle made from the same three points.
	/// </summary>
	public System.Collections.ArrayList VolTriList;

	private bool cont_on = true;

	private bool tri_on = true;

	/// <summary>
	/// Collects boundary error text from GetBoundaryPath and GetUniqueBoundaryLayer. Nothing here
	/// clears it, so messages build up across calls.
	/// </summary>
	public StringBuilder TriangleMessages = new StringBuilder();

	/// <summary>
	/// Refilled and sorted by Duplicates(string). GetDuplicates hands out this same list.
	/// </summary>
	private System.Collections.ArrayList duplicateContourablePoints;

	public System.Collections.ArrayList volumeNaturalSurfaceBreaklines;

	/// <summary>
	/// Minor contour interval, used as the step between contour levels in BuildContoursDisplay.
	/// </summary>
	private double cont_min;

	/// <summary>
	/// Major contour interval. Start rounds it down to a whole multiple of cont_min, so every major
	/// level is also a minor level.
	/// </summary>
	private double cont_maj;

	/// <summary>
	/// Set to true by CreatePath when a surface has BoundaryFlag, and never set back to false here.
	/// While it is true, GetMergeResults leaves out the merged-area and percentage lines.
	/// </summary>
	private bool boundaryUsed;

	private DrawAreaControl _drawArea;

	private DrawTools.App.AppManager App;

	private File_MCD.MCD mcData;

	/// <summary>
	/// Job-wide breaklines, each tagged with the name of the surface holding both of its ends.
	/// AddBreaklineJob fills it, BuildBreakLinesJob sorts it and checks it for crossings, and the
	/// list is passed to triList.Pathway.
	/// </summary>
	private System.Collections.ArrayList breakLinesJob;

	/// <summary>
	/// The contour steps are divided by the draw area's MILLIMETRE_CONVERT before they reach Start.
	/// The contour and triangle display toggles come from the surface.
	/// </summary>
	public TriMng(DrawAreaControl db, Layer min, Layer maj, Layer tri, File_MCD.MCSurface currentSurface)
	{
		_drawArea = db;
		App = db.GetApp();
		minorLayer = min;
		majorLayer = maj;
		triLayer = tri;
		mcData = _drawArea.mcd;
		Start(currentSurface.MinorContourStep / db.MILLIMETRE_CONVERT, currentSurface.MajorContourStep / db.MILLIMETRE_CONVERT, currentSurface.DrawContours, currentSurface.DrawTriangles);
	}

	/// <summary>
	/// Leaves the three layers null. BuildContoursDisplay and CreateContourEntity without a DXF
	/// manager therefore need an instance made by the first constructor.
	/// </summary>
	public TriMng(DrawAreaControl db, double min, double maj, bool contOn, bool triOn)
	{
		_drawArea = db;
		App = db.GetApp();
		mcData = _drawArea.mcd;
		Start(min, maj, contOn, triOn);
	}

	/// <summary>
	/// Takes the contour settings and replaces all three working lists with new empty ones, so
	/// nothing from an earlier run carries over.
	/// </summary>
	public void Start(double min, double maj, bool contOn, bool triOn)
	{
		cont_min = min;
		cont_maj = maj;
		if (!JaltaRa.SurveyMaths.iszero(cont_min))
		{
			// The cast truncates the ratio. For example, min 0.5 and maj 2.3 give 4.6, which
			// truncates to 4, so cont_maj becomes 2.0. When cont_min is zero the rounding is
			// skipped, which avoids dividing by it.
			double steps = (int)(cont_maj / cont_min);
			cont_maj = cont_min * steps;
		}
		cont_on = contOn;
		tri_on = triOn;
		duplicateContourablePoints = new System.Collections.ArrayList();
		breakLinesJob = new System.Collections.ArrayList();
		volumeNaturalSurfaceBreaklines = new System.Collections.ArrayList();
	}

	/// <summary>
	/// Empties the working lists and triList but keeps the objects. The null checks let it run even
	/// if Start never ran.
	/// </summary>
	public void Final()
	{
		if (duplicateContourablePoints != null)
		{
			duplicateContourablePoints.Clear();
		}
		if (breakLinesJob != null)
		{
			breakLinesJob.Clear();
		}
		if (volumeNaturalSurfaceBreaklines != null)
		{
			volumeNaturalSurfaceBreaklines.Clear();
		}
		if (triList != null)
		{
			triList.Clear();
		}
	}

	/// <summary>
	/// Does nothing unless both outlines exist and have vertices, so an earlier PathMerge stays in
	/// place.
	/// </summary>
	public void CreateMergePath()
	{
		if (PathNatural != null && PathNatural.Count > 0 && PathDesign != null && PathDesign.Count > 0)
		{
			// When the outlines do not cross, the merge is one whole outline. It is the natural
			// outline if that lies inside the design outline, and otherwise the design outline.
			// That second case covers both a design outline inside the natural one and two
			// separate outlines.
			if (!PathNatural.Intersects(PathDesign, true))
			{
				if (PathNatural.IsInside(PathDesign))
				{
					PathMerge = PathNatural;
					return;
				}
				PathMerge = PathDesign;
			}
			else
			{
				// Each outline first takes on the vertices it shares with the other, in both
				// directions, before DTM_SubSet picks the pieces of each outline.
				PathNatural.DTM_MergeCommonVertexs(PathDesign);
				PathDesign.DTM_MergeCommonVertexs(PathNatural);
				System.Collections.ArrayList naturalSubset = PathNatural.DTM_SubSet(PathDesign);
				System.Collections.ArrayList designSubset = PathDesign.DTM_SubSet(PathNatural);
				System.Collections.ArrayList subsets = new System.Collections.ArrayList();
				foreach (object item in naturalSubset)
				{
					subsets.Add(item);
				}
				foreach (object item in designSubset)
				{
					subsets.Add(item);
				}
				// The merged list is flat and alternates x and y, so the loop steps by two. For
				// example, [1, 2, 3, 4] gives vertices (1,2) and (3,4). Each vertex gets point
				// number 0 because it is not tied to a stored point.
				System.Collections.ArrayList mergedPathCoordsList = JaltaRa.DrawPathBase.GetMergedPathCoordsList(subsets);
				PathMerge = new DrawPath();
				for (int i = 0; i < mergedPathCoordsList.Count; i += 2)
				{
					double x = (double)mergedPathCoordsList[i];
					double y = (double)mergedPathCoordsList[i + 1];
					PathMerge.AddPathCoordinate(0u, x, y);
				}
			}
		}
	}

	/// <summary>
	/// Returns report lines comparing the natural, design and merged outline areas. An outline that
	/// was never built counts as area 0.
	/// </summary>
	public string[] GetMergeResults()
	{
		string[] results = null;
		double[] areas = new double[3];
		if (PathNatural != null)
		{
			areas[0] = PathNatural.GetArea();
		}
		if (PathDesign != null)
		{
			areas[1] = PathDesign.GetArea();
		}
		if (PathMerge != null)
		{
			areas[2] = PathMerge.GetArea();
		}
		// Returns null when isequal, with tolerance 0.5, finds the merged area equal to the design
		// area.
		if (JaltaRa.SurveyMaths.isequal(areas[1], areas[2], 0.5))
		{
			return null;
		}
		int line = 0;
		// Ten entries are exactly enough when boundaryUsed is false. When it is true, the
		// merged-area, separator and percentage lines are skipped and the last three entries stay
		// null.
		results = new string[10];
		results[line++] = "========================================== ";
		results[line++] = string.Format(ResourcesBase.PDN_Resources.GetString("Volume.Results.Line200"), App.PgmSet.AreaText(areas[0]));
		results[line++] = string.Format(ResourcesBase.PDN_Resources.GetString("Volume.Results.Line210"), App.PgmSet.AreaText(areas[1]));
		if (!boundaryUsed)
		{
			results[line++] = string.Format(ResourcesBase.PDN_Resources.GetString("Volume.Results.Line220"), App.PgmSet.AreaText(areas[2]));
			// The merged area as a percentage of the design area. For example, merged 80 and
			// design 100 give 80.0, printed with one decimal.
			double d = areas[2] / areas[1] * 100.0;
			results[line++] = "========================================== ";
			results[line++] = string.Format(ResourcesBase.PDN_Resources.GetString("Volume.Results.Line230"), App.PgmSet.NumberText(d, 1));
		}
		results[line++] = "========================================== ";
		results[line++] = " ";
		results[line++] = ResourcesBase.PDN_Resources.GetString("Volume.Results.Line240");
		results[line++] = " ";
		return results;
	}

	/// <summary>
	/// Builds a closed outline from a surface's edge lines and stores it by type.
	/// </summary>
	public void CreatePath(File_MCD.MCSurface currentSurface, string type)
	{
		DrawPath drawPath = new DrawPath(type);
		if (currentSurface.BoundaryFlag)
		{
			boundaryUsed = true;
		}
		// The surface's boundary point manager is installed on MCDMng around the coordinate
		// lookups. It is reset after them even when the point list is empty.
		_drawArea.MCDMng.SetCurrentSurfaceTriangleMng(currentSurface.GetTriangleBoundaryPointManager());
		System.Collections.ArrayList pathPointsList = JaltaRa.DrawPathBase.GetPathPointsList(currentSurface.GetEdgeLineList());
		double x = 0.0;
		double y = 0.0;
		if (pathPointsList != null && pathPointsList.Count > 0)
		{
			foreach (uint pointNo in pathPointsList)
			{
				// Point numbers whose coordinates cannot be found are left out of the path without
				// any message.
				if (mcData.GetTriangleCoordinate(pointNo, ref x, ref y))
				{
					drawPath.AddPathCoordinate(pointNo, x, y);
				}
			}
			// Repeating the first point closes the outline. For example, points 11, 12, 13 become
			// the path 11, 12, 13, 11.
			uint firstPointNo = (uint)pathPointsList[0];
			if (mcData.GetTriangleCoordinate(firstPointNo, ref x, ref y))
			{
				drawPath.AddPathCoordinate(firstPointNo, x, y);
			}
		}
		_drawArea.MCDMng.ResetCurrentSurfaceTriangleMng();
		// Types other than "ns" and "ds" build the path and then keep nothing.
		if (type == "ns")
		{
			PathNatural = drawPath;
		}
		else if (type == "ds")
		{
			PathDesign = drawPath;
		}
	}

	/// <summary>
	/// Returns the live list from the last Duplicates(string) call, not a copy.
	/// </summary>
	public System.Collections.ArrayList GetDuplicates()
	{
		return duplicateContourablePoints;
	}

	/// <summary>
	/// Returns an empty list rather than null when no merge path exists, so callers can iterate
	/// without checking.
	/// </summary>
	public System.Collections.ArrayList GetMergePathLines()
	{
		if (PathMerge != null)
		{
			return PathMerge.GetPathLines(_drawArea);
		}
		return new System.Collections.ArrayList();
	}

	/// <summary>
	/// Adds a surface breakline for each drawn line on a live breakline layer whose two end points
	/// both belong to the surface.
	/// </summary>
	public void BuildBreakLinesSurface(System.Collections.ArrayList breakLinesData, System.Collections.ArrayList pointData, string surfaceName)
	{
		if (_drawArea.TheLayers == null || pointData == null)
		{
			return;
		}
		foreach (Layer theLayer in _drawArea.TheLayers)
		{
			if (theLayer.Deleted || !theLayer.MCBreakline)
			{
				continue;
			}
			foreach (Entity entity in theLayer.Items)
			{
				// BinarySearch is only correct if pointData is sorted in ascending order.
				// Comparing GetType with typeof(DrawLine) accepts only plain DrawLine objects, not
				// subclasses.
				if (entity != null && !entity.Deleted && entity.GetType() == typeof(DrawLine) && pointData.BinarySearch(entity.GetPointNo(0)) >= 0 && pointData.BinarySearch(entity.GetPointNo(1)) >= 0)
				{
					AddBreakLine(breakLinesData, entity.GetPointNo(0), entity.GetPointNo(1), surfaceName);
				}
			}
		}
	}

	/// <summary>
	/// Collects every job breakline, then counts and selects pairs that cross within the same
	/// surface. Returns true when no pair crosses.
	/// </summary>
	public bool BuildBreakLinesJob(ref int count)
	{
		double minNorth = 0.0;
		double maxNorth = 0.0;
		int fromSide = 0;
		int toSide = 0;
		int lineCount = 0;
		// Clearing the selection first means that afterwards only crossing lines are selected.
		_drawArea.LayerMng.UnSelectAll();
		if (_drawArea.TheLayers != null)
		{
			foreach (Layer theLayer in _drawArea.TheLayers)
			{
				if (theLayer.Deleted || !theLayer.MCBreakline)
				{
					continue;
				}
				foreach (Entity entity in theLayer.Items)
				{
					if (entity != null && !entity.Deleted && entity.GetType() == typeof(DrawLine))
					{
						AddBreaklineJob(entity.GetPointNo(0), entity.GetPointNo(1));
					}
				}
			}
		}
		if (breakLinesJob.Count > 0)
		{
			// duplicateCompare sets the order of the sweep below. The sweep stops looking at later
			// lines once line.toeast is no longer greater than other.freast, so its results depend
			// on that order.
			System.Collections.IComparer comparer = new duplicateCompare();
			breakLinesJob.Sort(comparer);
		}
		count = 0;
		lineCount = breakLinesJob.Count;
		foreach (File_MCD.MCSurface jobSurface in _drawArea.MCDMng.GetJobSurfaces())
		{
			if (!jobSurface.InUse)
			{
				continue;
			}
			JaltaRa.TriangleLine line = null;
			JaltaRa.TriangleLine other = null;
			// The outer pick stops one entry short of the end, because the last line has no later
			// line to pair with.
			int last = lineCount - 1;
			int matched = 0;
			int index = 0;
			// Each pass takes the next line of this surface, then tests it against the later lines
			// of the same surface while their eastings still overlap. matched reaches 2 only when
			// both a line and a partner were found.
			while (index < last)
			{
				matched = 0;
				while (index < last)
				{
					line = (JaltaRa.TriangleLine)breakLinesJob[index++];
					if (line.surfaceName == jobSurface.Name)
					{
						matched++;
						break;
					}
				}
				// The north range of line is used below to reject partners lying wholly above or
				// below it.
				minmax(line.frnorth, line.tonorth, ref minNorth, ref maxNorth);
				int next = index;
				while (next < lineCount)
				{
					other = (JaltaRa.TriangleLine)breakLinesJob[next++];
					if (other.surfaceName == jobSurface.Name)
					{
						matched++;
						break;
					}
				}
				while (matched == 2 && line.toeast > other.freast && !JaltaRa.SurveyMaths.issamepoint(line.toeast, other.freast) && next <= lineCount)
				{
					// A partner with the same two point numbers, in either direction, is the same
					// breakline and ends the scan for this line.
					if ((line.from == other.from && line.topt == other.topt) || (line.topt == other.from && line.from == other.topt))
					{
						break;
					}
					// The partner is skipped when both of its ends are at or above maxNorth, or
					// both at or below minNorth, because it then lies outside line's north band.
					if (!JaltaRa.SurveyMaths.ispointgreaterthanorequalto(other.frnorth, maxNorth) || !JaltaRa.SurveyMaths.ispointgreaterthanorequalto(other.tonorth, maxNorth))
					{
						if (!JaltaRa.SurveyMaths.ispointlessthanorequalto(other.frnorth, minNorth) || !JaltaRa.SurveyMaths.ispointlessthanorequalto(other.tonorth, minNorth))
						{
							// det returns a value for which side of line each of other's ends lies
							// on. A sum of zero, as with opposite signs, means other's ends
							// straddle line. The test is then repeated the other way round before
							// linesIntersectAndCross confirms the crossing.
							int otherFromSide = JaltaRa.SurveyMaths.det(line.freast, line.frnorth, line.toeast, line.tonorth, other.freast, other.frnorth);
							fromSide = JaltaRa.SurveyMaths.det(line.freast, line.frnorth, line.toeast, line.tonorth, other.toeast, other.tonorth);
							if (otherFromSide + fromSide == 0)
							{
								int lineFromSide = JaltaRa.SurveyMaths.det(other.freast, other.frnorth, other.toeast, other.tonorth, line.freast, line.frnorth);
								toSide = JaltaRa.SurveyMaths.det(other.freast, other.frnorth, other.toeast, other.tonorth, line.toeast, line.tonorth);
								if (lineFromSide + toSide == 0 && JaltaRa.SurveyMaths.linesIntersectAndCross(other.freast, other.frnorth, other.toeast, other.tonorth, line.freast, line.frnorth, line.toeast, line.tonorth))
								{
									count++;
									// The drawn line is searched for in both directions because
									// its point order may be the reverse of the breakline's.
									Entity entity = _drawArea.LayerMng.FindEntity(other.from, other.topt, typeof(DrawLine));
									if (entity == null)
									{
										entity = _drawArea.LayerMng.FindEntity(other.topt, other.from, typeof(DrawLine));
									}
									if (entity != null)
									{
										_drawArea.LayerMng.SelectObject(entity);
									}
									entity = _drawArea.LayerMng.FindEntity(line.from, line.topt, typeof(DrawLine));
									if (entity == null)
									{
										entity = _drawArea.LayerMng.FindEntity(line.topt, line.from, typeof(DrawLine));
									}
									if (entity != null)
									{
										_drawArea.LayerMng.SelectObject(entity);
									}
								}
							}
						}
					}
					// Reaching the end of the list ends the scan for this line. Otherwise the next
					// partner of the same surface is fetched.
					if (next >= lineCount)
					{
						break;
					}
					while (next < lineCount)
					{
						other = (JaltaRa.TriangleLine)breakLinesJob[next++];
						if (other.surfaceName == jobSurface.Name)
						{
							break;
						}
					}
				}
			}
		}
		// Only redraws when crossings were counted, so the selected lines become visible.
		bool noCrossings = count <= 0;
		if (!noCrossings)
		{
			_drawArea.ReDrawAll();
		}
		return noCrossings;
	}

	/// <summary>
	/// Adds a breakline only when both ends have coordinates and are contourable, and no stored
	/// line already joins the same coordinates in either direction. A zero-length line, where from
	/// equals tono, is ignored.
	/// </summary>
	public void AddBreakLine(System.Collections.ArrayList breakLinesData, uint from, uint tono, string surfaceName)
	{
		if (from == tono)
		{
			return;
		}
		double fromEast = 0.0;
		double fromNorth = 0.0;
		double toEast = 0.0;
		double toNorth = 0.0;
		bool contourable = false;
		bool contourable2 = false;
		if (!mcData.GetTriangleCoordinate(from, ref fromEast, ref fromNorth, ref contourable) || !mcData.GetTriangleCoordinate(tono, ref toEast, ref toNorth, ref contourable2) || !contourable || !contourable2)
		{
			return;
		}
		// The scan is linear, so building n lines costs on the order of n² comparisons. For
		// example, 5→9 is rejected if 9→5 is already stored with the same coordinates.
		for (int i = 0; i < breakLinesData.Count; i++)
		{
			JaltaRa.TriangleLine triangleLine = (JaltaRa.TriangleLine)breakLinesData[i];
			if ((triangleLine.IsSameFromPointCoords(fromEast, fromNorth) && triangleLine.IsSameToPointCoords(toEast, toNorth)) || (triangleLine.IsSameFromPointCoords(toEast, toNorth) && triangleLine.IsSameToPointCoords(fromEast, fromNorth)))
			{
				return;
			}
		}
		JaltaRa.TriangleLine item = new JaltaRa.TriangleLine(from, tono, fromEast, fromNorth, toEast, toNorth, surfaceName);
		breakLinesData.Add(item);
	}

	/// <summary>
	/// Same checks as AddBreakLine, applied to breakLinesJob. It also tags the line with the
	/// surface it belongs to.
	/// </summary>
	public void AddBreaklineJob(uint from, uint tono)
	{
		if (from == tono)
		{
			return;
		}
		double fromEast = 0.0;
		double fromNorth = 0.0;
		double toEast = 0.0;
		double toNorth = 0.0;
		bool contourable = false;
		bool contourable2 = false;
		if (!mcData.GetTriangleCoordinate(from, ref fromEast, ref fromNorth, ref contourable) || !mcData.GetTriangleCoordinate(tono, ref toEast, ref toNorth, ref contourable2) || !contourable || !contourable2)
		{
			return;
		}
		for (int i = 0; i < breakLinesJob.Count; i++)
		{
			JaltaRa.TriangleLine triangleLine = (JaltaRa.TriangleLine)breakLinesJob[i];
			if ((triangleLine.IsSameFromPointCoords(fromEast, fromNorth) && triangleLine.IsSameToPointCoords(toEast, toNorth)) || (triangleLine.IsSameFromPointCoords(toEast, toNorth) && triangleLine.IsSameToPointCoords(fromEast, fromNorth)))
			{
				return;
			}
		}
		string surfaceName = null;
		// The first in-use job surface whose point list contains both ends names the line.
		// BinarySearch needs each list sorted in ascending order, and a line whose ends share no
		// surface is dropped.
		foreach (File_MCD.MCSurface jobSurface in _drawArea.MCDMng.GetJobSurfaces())
		{
			if (!jobSurface.InUse)
			{
				continue;
			}
			System.Collections.ArrayList trianglePoints = jobSurface.GetTrianglePoints();
			if (trianglePoints.BinarySearch(from) > -1 && trianglePoints.BinarySearch(tono) > -1)
			{
				surfaceName = jobSurface.Name;
				break;
			}
		}
		if (!string.IsNullOrEmpty(surfaceName))
		{
			breakLinesJob.Add(new JaltaRa.TriangleLine(from, tono, fromEast, fromNorth, toEast, toNorth, surfaceName));
		}
	}

	/// <summary>
	/// For each job breakline whose ends are not both in pointsdata by number, looks for points at
	/// the same coordinates under other numbers and adds a renumbered copy to breakLinesSurface.
	/// </summary>
	public void DuplicateBreaklines(System.Collections.ArrayList pointsdata, System.Collections.ArrayList breakLinesSurface, string surfaceName)
	{
		int count = breakLinesJob.Count;
		for (int i = 0; i < count; i++)
		{
			bool fromFound = false;
			bool toFound = false;
			uint fromMatch = 0u;
			uint toMatch = 0u;
			JaltaRa.TriangleLine triangleLine = (JaltaRa.TriangleLine)breakLinesJob[i];
			// The if-else chain means a point matching by number is never also tested by
			// coordinates. The last coordinate match found wins.
			for (int j = 0; j < pointsdata.Count; j++)
			{
				JaltaRa.TrianglePoint trianglePoint = (JaltaRa.TrianglePoint)pointsdata[j];
				if (triangleLine.from == trianglePoint.num)
				{
					fromFound = true;
				}
				else if (triangleLine.topt == trianglePoint.num)
				{
					toFound = true;
				}
				else if (triangleLine.IsSameFromPointCoords(trianglePoint.x, trianglePoint.y))
				{
					fromMatch = trianglePoint.num;
				}
				else if (triangleLine.IsSameToPointCoords(trianglePoint.x, trianglePoint.y))
				{
					toMatch = trianglePoint.num;
				}
			}
			// Both ends already present by number: nothing to add.
			if (fromFound && toFound)
			{
				continue;
			}
			double fromEast = 0.0;
			double fromNorth = 0.0;
			double toEast = 0.0;
			double toNorth = 0.0;
			uint fromPointNo = 0u;
			uint toPointNo = 0u;
			// Zero means no coordinate match was found, so point number 0 can never be used as a
			// substitute end.
			if (fromMatch != 0 && toMatch != 0)
			{
				fromPointNo = fromMatch;
				mcData.GetTriangleCoordinate(fromMatch, ref fromEast, ref fromNorth);
				toPointNo = toMatch;
				mcData.GetTriangleCoordinate(toMatch, ref toEast, ref toNorth);
			}
			else if (fromMatch != 0)
			{
				fromPointNo = fromMatch;
				mcData.GetTriangleCoordinate(fromMatch, ref fromEast, ref fromNorth);
				if (toFound)
				{
					toPointNo = triangleLine.topt;
					mcData.GetTriangleCoordinate(triangleLine.topt, ref toEast, ref toNorth);
				}
				else
				{
					toPointNo = triangleLine.from;
					mcData.GetTriangleCoordinate(triangleLine.from, ref toEast, ref toNorth);
				}
			}
			else if (toMatch != 0)
			{
				if (toFound)
				{
					fromPointNo = triangleLine.topt;
					mcData.GetTriangleCoordinate(triangleLine.topt, ref fromEast, ref fromNorth);
				}
				else
				{
					fromPointNo = triangleLine.from;
					mcData.GetTriangleCoordinate(triangleLine.from, ref fromEast, ref fromNorth);
				}
				toPointNo = toMatch;
				mcData.GetTriangleCoordinate(toMatch, ref toEast, ref toNorth);
			}
			// A line is added only if both ends resolved to non-zero numbers. With no coordinate
			// match at all, both stay 0 and nothing is added.
			if (fromPointNo != 0 && toPointNo != 0)
			{
				breakLinesSurface.Add(new JaltaRa.TriangleLine(fromPointNo, toPointNo, fromEast, fromNorth, toEast, toNorth, surfaceName));
			}
		}
	}

	/// <summary>
	/// Checks in-use surfaces in turn and returns true as soon as one has duplicate contourable
	/// points.
	/// </summary>
	public bool Duplicates()
	{
		bool result = false;
		foreach (File_MCD.MCSurface jobSurface in _drawArea.MCDMng.GetJobSurfacesReadOnly())
		{
			if (jobSurface.InUse)
			{
				result = Duplicates(jobSurface.Name);
			}
			if (result)
			{
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Fills duplicateContourablePoints for one surface and sorts it, so that equal values become
	/// neighbours.
	/// </summary>
	public bool Duplicates(string surfaceName)
	{
		bool result = false;
		int index = 4;
		duplicateContourablePoints.Clear();
		_drawArea.MCDMng.GetDuplicateContourablePoints(ref duplicateContourablePoints, surfaceName);
		if (duplicateContourablePoints.Count > 1)
		{
			System.Collections.IComparer comparer = new duplicateCompare();
			duplicateContourablePoints.Sort(comparer);
		}
		// Only neighbouring entries are compared, so this relies on the sort. For example, values
		// A, B, B return true at i = 2.
		for (int i = 1; i < duplicateContourablePoints.Count; i++)
		{
			File_MCD.duplic previous = (File_MCD.duplic)duplicateContourablePoints[i - 1];
			File_MCD.duplic current = (File_MCD.duplic)duplicateContourablePoints[i];
			if (previous.GetString(index) == current.GetString(index))
			{
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Adds up the plan area and prism volume of every triangle whose three points have real
	/// heights, and writes three report lines into results. results must hold at least three
	/// entries.
	/// </summary>
	public bool VolumeCalc01(System.Collections.ArrayList VertexEdgeexList, string[] results, string surfaceName, string surfaceData)
	{
		bool result = false;
		double e = 0.0;
		double n = 0.0;
		double e2 = 0.0;
		double n2 = 0.0;
		double e3 = 0.0;
		double n3 = 0.0;
		float height = 0f;
		float height2 = 0f;
		float height3 = 0f;
		double baseLength = 0.0;
		double baseSquared = 0.0;
		float triangleHeight = 0f;
		double lineA = 0.0;
		double lineB = 0.0;
		double lineC = 0.0;
		double area = 0.0;
		double totalArea = 0.0;
		double volume = 0.0;
		double totalVolume = 0.0;
		foreach (File_MCD.VertexEdge vertexEdge in VertexEdgeexList)
		{
			if (vertexEdge.IsValid() && mcData.GetTriangleCoordinate(vertexEdge.v[0], ref e, ref n, ref height, false) && mcData.GetTriangleCoordinate(vertexEdge.v[1], ref e2, ref n2, ref height2, false) && mcData.GetTriangleCoordinate(vertexEdge.v[2], ref e3, ref n3, ref height3, false) && !JaltaRa.SurveyMaths.issamepoint((double)height, (double)App.PgmSet.NULLHeightWorld) && !JaltaRa.SurveyMaths.issamepoint((double)height2, (double)App.PgmSet.NULLHeightWorld) && !JaltaRa.SurveyMaths.issamepoint((double)height3, (double)App.PgmSet.NULLHeightWorld))
			{
				// The squared length of side v0→v1 is the triangle's base. A zero base is skipped,
				// which avoids the square root and a division by a zero-length line.
				baseSquared = (e2 - e) * (e2 - e) + (n2 - n) * (n2 - n);
				if (!JaltaRa.SurveyMaths.iszero(baseSquared))
				{
					baseLength = Math.Sqrt(baseSquared);
					// line_formula gives the line through the base, and perp_offset gives the
					// third vertex's distance from it. Abs removes the sign that depends on which
					// side the vertex lies.
					lineC = JaltaRa.SurveyMaths.line_formula(e, n, e2, n2, ref lineA, ref lineB);
					triangleHeight = (float)Math.Abs(JaltaRa.SurveyMaths.perp_offset(lineA, lineB, lineC, e3, n3));
					area = App.PgmSet.ConvertDistanceToUser(baseLength) * App.PgmSet.ConvertDistanceToUser((double)triangleHeight) / 2.0;
					totalArea += area;
					// Volume is the area times the mean of the three heights. For example, a base
					// of 4 and an offset of 3 give area 6, and heights 1, 2 and 3 give volume 6 ×
					// 2 = 12, before unit conversion.
					volume = area * App.PgmSet.ConvertDistanceToUser((double)(height + height2 + height3)) / 3.0;
					totalVolume += volume;
				}
			}
		}
		results[0] = string.Format(ResourcesBase.PDN_Resources.GetString("Volume.Results.Line05"), surfaceName + " (" + surfaceData + ")");
		results[1] = string.Format(ResourcesBase.PDN_Resources.GetString("Volume.Results.Line10"), App.PgmSet.AreaText(totalVolume) + " " + _drawArea.NameMng.GetNameString("Units.Volume." + App.PgmSet.DistanceUnitTextKey));
		results[2] = string.Format(ResourcesBase.PDN_Resources.GetString("Volume.Results.Line20"), App.PgmSet.AreaText(totalArea) + " " + _drawArea.NameMng.GetNameString("Units.Area." + App.PgmSet.DistanceUnitTextKey));
		return result;
	}

	/// <summary>
	/// Removes from volpoints every point number that no valid triangle in VertexEdgeexList uses.
	/// Either list being empty leaves volpoints unchanged.
	/// </summary>
	public void RemoveVolumePoints(System.Collections.ArrayList VertexEdgeexList, System.Collections.ArrayList volpoints)
	{
		if (VertexEdgeexList.Count <= 0 || volpoints.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < volpoints.Count; i++)
		{
			bool found = false;
			for (int j = 0; j < VertexEdgeexList.Count; j++)
			{
				File_MCD.VertexEdge vertexEdge = (File_MCD.VertexEdge)VertexEdgeexList[j];
				if (vertexEdge.IsValid() && vertexEdge.Contains((uint)volpoints[i]))
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				// Stepping i back after RemoveAt makes the loop test the entry that slid into slot
				// i. For example, removing index 2 of 5 tests the old index 3 next.
				volpoints.RemoveAt(i);
				i--;
			}
		}
	}

	/// <summary>
	/// Appends the boundary points' numbers to volpoints, then sorts and removes repeats. For
	/// example, [5] plus boundary 3 and 5 gives [5, 3, 5], which becomes [3, 5, 5] and then [3, 5].
	/// </summary>
	public void MergeVolumePoints(System.Collections.Generic.Dictionary<uint, File_MCD.TrianglePointHeight> boundary, System.Collections.ArrayList volpoints)
	{
		if (boundary.Count <= 0)
		{
			return;
		}
		System.Collections.Generic.Dictionary<uint, File_MCD.TrianglePointHeight>.KeyCollection keys = boundary.Keys;
		foreach (uint key in keys)
		{
			volpoints.Add(boundary[key].num);
		}
		if (volpoints.Count <= 1)
		{
			return;
		}
		volpoints.Sort();
		for (int i = 0; i < volpoints.Count - 1; i++)
		{
			// After a removal, i-- and the loop's i++ recheck the same pair, so a run like 7, 7, 7
			// shrinks to a single 7.
			if ((uint)volpoints[i] == (uint)volpoints[i + 1])
			{
				volpoints.RemoveAt(i + 1);
				i--;
			}
		}
	}

	/// <summary>
	/// Merges two surfaces into one point set. The first pass keeps natural points by the mergeType
	/// rule, and the second adds design points. Each pass records the natural and design height for
	/// every merged point and the largest height difference. Duplicate points are then merged, and
	/// for a preliminary volume run the points are clipped to the boundaries and new points are
	/// added where the two triangle networks cross. Finally the merged set is triangulated.
	/// </summary>
	public string[] MergeSurfaces(File_MCD.MCSurface surfaceNs, File_MCD.MCSurface surfaceDs, bool volume, File_MCD.SurfaceMergeTypes mergeType)
	{
		System.Collections.ArrayList outsidePoints = new System.Collections.ArrayList();
		System.Collections.ArrayList nsPoints = surfaceNs.GetTrianglePoints();
		System.Collections.ArrayList dsPoints = surfaceDs.GetTrianglePoints();
		System.Collections.ArrayList nsEdges = surfaceNs.GetTriangleEdgeVertexList();
		System.Collections.ArrayList dsEdges = surfaceDs.GetTriangleEdgeVertexList();
		System.Collections.Generic.Dictionary<uint, File_MCD.TrianglePointHeight> nsBoundary = surfaceNs.GetTriangleBoundaryPoints();
		System.Collections.Generic.Dictionary<uint, File_MCD.TrianglePointHeight> dsBoundary = surfaceDs.GetTriangleBoundaryPoints();
		// Boundary points join each surface's point list so that they take part in both passes.
		MergeVolumePoints(nsBoundary, nsPoints);
		MergeVolumePoints(dsBoundary, dsPoints);
		// When the design surface has a boundary, design points that no design triangle uses are
		// dropped.
		if (surfaceDs.IsBoundarySet())
		{
			RemoveVolumePoints(dsEdges, dsPoints);
		}
		// Layout is [east, north, difference]. The large negative start lets the first measured
		// difference replace it.
		double[] maxDifference = new double[3];
		maxDifference[2] = -9999999.0;
		double east = 0.0;
		double north = 0.0;
		uint commonPoint = 0u;
		// Natural coordinate lookups run with the natural surface's manager installed.
		mcData.CurrentSurfaceTriangleMng = surfaceNs.GetTriangleBoundaryPointManager();
		foreach (uint pointNo in nsPoints)
		{
			float height = 0f;
			if (!mcData.GetTriangleCoordinate(pointNo, ref east, ref north, ref height, false))
			{
				continue;
			}
			bool added = false;
			// A boundary point's stored heightDs replaces the looked-up height.
			if (nsBoundary.ContainsKey(pointNo))
			{
				height = nsBoundary[pointNo].heightDs;
			}
			float dsHeight = GetPointHeightFromDTM(surfaceDs, east, north, ref commonPoint, false);
			if (!JaltaRa.SurveyMaths.issamepoint((double)dsHeight, (double)App.PgmSet.NULLHeightWorld) && !JaltaRa.SurveyMaths.issamepoint((double)height, (double)App.PgmSet.NULLHeightWorld))
			{
				double difference = Math.Abs(height - dsHeight);
				if (maxDifference[2] < difference)
				{
					maxDifference[2] = difference;
					maxDifference[0] = east;
					maxDifference[1] = north;
				}
			}
			// For MODIFIED_PRELIMINARY, a natural point is kept where the design surface has a
			// height, or always when volume is false.
			if (mergeType == File_MCD.SurfaceMergeTypes.MODIFIED_PRELIMINARY)
			{
				if (!JaltaRa.SurveyMaths.issamepoint((double)dsHeight, (double)App.PgmSet.NULLHeightWorld) || !volume)
				{
					_drawArea.MCDMng.AddTrianglePoint(pointNo);
					added = true;
				}
			}
			else if (JaltaRa.SurveyMaths.issamepoint((double)dsHeight, (double)App.PgmSet.NULLHeightWorld) || JaltaRa.SurveyMaths.issamepoint((double)dsHeight, (double)height))
			{
				// For other merge types, a natural point is kept only where the design surface has
				// no height or both heights match. For example, natural 10.0 over design 10.0
				// stays, but over design 12.0 it is dropped.
				added = true;
				_drawArea.MCDMng.AddTrianglePoint(pointNo);
			}
			if (mergeType == File_MCD.SurfaceMergeTypes.MODIFIED_PRELIMINARY && added)
			{
				// When the design height is missing, the natural height is stored for both sides,
				// so that point adds no difference.
				File_MCD.TrianglePointHeight tri = new File_MCD.TrianglePointHeight(pointNo, east, north, height, JaltaRa.SurveyMaths.issamepoint((double)dsHeight, (double)App.PgmSet.NULLHeightWorld) ? height : dsHeight);
				_drawArea.mcd.AddMergedTrianglePointHeight(tri);
			}
		}
		// The manager is switched before design coordinates are looked up.
		mcData.CurrentSurfaceTriangleMng = surfaceDs.GetTriangleBoundaryPointManager();
		foreach (uint pointNo in dsPoints)
		{
			float height = 0f;
			if (!mcData.GetTriangleCoordinate(pointNo, ref east, ref north, ref height, false))
			{
				continue;
			}
			if (dsBoundary.ContainsKey(pointNo))
			{
				height = dsBoundary[pointNo].heightDs;
			}
			// MODIFIED_ADDITIONAL adds every design point and records no merged heights.
			if (mergeType == File_MCD.SurfaceMergeTypes.MODIFIED_ADDITIONAL)
			{
				_drawArea.MCDMng.AddTrianglePoint(pointNo);
				continue;
			}
			float nsHeight = GetPointHeightFromDTM(surfaceNs, east, north, ref commonPoint, true);
			// A design point that sits on a natural vertex with the same height is skipped, so the
			// natural vertex stands for both.
			if (commonPoint != 0 && JaltaRa.SurveyMaths.issamepoint((double)nsHeight, (double)height))
			{
				continue;
			}
			if (!JaltaRa.SurveyMaths.issamepoint((double)nsHeight, (double)App.PgmSet.NULLHeightWorld) && !JaltaRa.SurveyMaths.issamepoint((double)height, (double)App.PgmSet.NULLHeightWorld))
			{
				double difference = Math.Abs(height - nsHeight);
				if (maxDifference[2] < difference)
				{
					maxDifference[2] = difference;
					maxDifference[0] = east;
					maxDifference[1] = north;
				}
			}
			// Design points outside the natural surface that are also IsMCPoint are listed in the
			// report.
			if (JaltaRa.SurveyMaths.issamepoint((double)nsHeight, (double)App.PgmSet.NULLHeightWorld) && _drawArea.mcd.IsMCPoint(pointNo))
			{
				outsidePoints.Add(pointNo);
			}
			_drawArea.MCDMng.AddTrianglePoint(pointNo);
			File_MCD.TrianglePointHeight tri = new File_MCD.TrianglePointHeight(pointNo, east, north, nsHeight, height);
			_drawArea.mcd.AddMergedTrianglePointHeight(tri);
		}
		// The old-to-new renames from duplicate removal are applied to both triangle lists, so
		// their vertices name surviving points.
		System.Collections.Generic.SortedList<uint, uint> renamedPoints = _drawArea.MCDMng.RemoveMergeDuplicateTrianglePoints();
		foreach (uint oldPointNo in renamedPoints.Keys)
		{
			uint newPointNo = renamedPoints[oldPointNo];
			for (int i = 0; i < dsEdges.Count; i++)
			{
				((File_MCD.VertexEdge)dsEdges[i]).RenamePoint(oldPointNo, newPointNo);
			}
			for (int j = 0; j < nsEdges.Count; j++)
			{
				((File_MCD.VertexEdge)nsEdges[j]).RenamePoint(oldPointNo, newPointNo);
			}
		}
		mcData.CurrentSurfaceTriangleMng = null;
		string[] results = null;
		int line = 0;
		// outsidePoints.Count + 8 always holds the lines written. For example, 7 points use 3 + 2
		// + 1 + 1 + 2 = 9 lines out of 15. Without outside points, 3 entries are enough.
		if (outsidePoints.Count > 0)
		{
			results = new string[outsidePoints.Count + 8];
		}
		else
		{
			results = new string[3];
		}
		string format = ResourcesBase.PDN_Resources.GetString("Volume.Results.Line300");
		results[line++] = ".";
		// EastFirst decides whether easting or northing is printed first.
		if (App.PgmSet.EastFirst)
		{
			results[line++] = string.Format(format, App.PgmSet.DistanceText(maxDifference[2]), App.PgmSet.CoordinateText(maxDifference[0]), App.PgmSet.CoordinateText(maxDifference[1]));
		}
		else
		{
			results[line++] = string.Format(format, App.PgmSet.DistanceText(maxDifference[2]), App.PgmSet.CoordinateText(maxDifference[1]), App.PgmSet.CoordinateText(maxDifference[0]));
		}
		results[line++] = ".";
		if (outsidePoints.Count > 0)
		{
			results[line++] = ResourcesBase.PDN_Resources.GetString("Volume.BadResults.100");
			results[line++] = ".";
			StringBuilder stringBuilder = new StringBuilder();
			int pointsOnLine = 0;
			foreach (uint pointNo in outsidePoints)
			{
				stringBuilder.Append(pointNo.ToString());
				// A line is written after every sixth number. For example, 7 points give one line
				// of six numbers and a final line holding the seventh.
				if (++pointsOnLine > 5)
				{
					results[line++] = stringBuilder.ToString();
					stringBuilder.Length = 0;
					pointsOnLine = 0;
				}
				else
				{
					stringBuilder.Append(", ");
				}
			}
			results[line++] = stringBuilder.ToString();
			stringBuilder.Length = 0;
			results[line++] = ".";
			results[line++] = ResourcesBase.PDN_Resources.GetString("Volume.BadResults.150");
		}
		// Preliminary volume runs trim the merged points, then add points where natural and design
		// triangle sides cross.
		if (mergeType == File_MCD.SurfaceMergeTypes.MODIFIED_PRELIMINARY && volume)
		{
			System.Collections.ArrayList removePoints = new System.Collections.ArrayList();
			System.Collections.ArrayList mergedPoints = _drawArea.MCDMng.GetTrianglePoints();
			foreach (uint pointNo in mergedPoints)
			{
				// Design boundary points are exempt. Others are removed when they are not on a
				// design vertex and the design surface has no height there.
				if (mcData.GetTriangleCoordinate(pointNo, ref east, ref north) && !dsBoundary.ContainsKey(pointNo))
				{
					double dsHeight = GetPointHeightFromDTM(surfaceDs, east, north, ref commonPoint, false);
					if (commonPoint == 0 && JaltaRa.SurveyMaths.issamepoint(dsHeight, (double)App.PgmSet.NULLHeightWorld))
					{
						removePoints.Add(pointNo);
					}
				}
			}
			foreach (uint pointNo in removePoints)
			{
				mergedPoints.Remove(pointNo);
			}
			removePoints.Clear();
			if (surfaceNs.IsBoundarySet())
			{
				RemovePointsOutsideABoundary(surfaceNs, mergedPoints);
			}
			if (surfaceDs.IsBoundarySet())
			{
				RemovePointsOutsideABoundary(surfaceDs, mergedPoints);
			}
			// Needs CreateMergePath to have run first. With a null PathMerge this call returns
			// without clipping.
			RemovePointsOutsideABoundary(PathMerge, mergedPoints);
			uint nextPointNo = _drawArea.MCDMng.GetNextNewTrianglePointNumber();
			double crossEast = 0.0;
			double crossNorth = 0.0;
			File_MCD.TrianglePointHeight[] dsCorners = new File_MCD.TrianglePointHeight[3];
			File_MCD.TrianglePointHeight[] nsCorners = new File_MCD.TrianglePointHeight[3];
			// Every design side is tested against every natural side, so the cost grows with the
			// product of the two triangle counts.
			for (int k = 0; k < dsEdges.Count; k++)
			{
				File_MCD.VertexEdge dsTriangle = (File_MCD.VertexEdge)dsEdges[k];
				if (!dsTriangle.IsValid())
				{
					continue;
				}
				dsCorners[0] = _drawArea.MCDMng.GetTrianglePointHeight(dsTriangle.v[0]);
				dsCorners[1] = _drawArea.MCDMng.GetTrianglePointHeight(dsTriangle.v[1]);
				dsCorners[2] = _drawArea.MCDMng.GetTrianglePointHeight(dsTriangle.v[2]);
				if (dsCorners[0] == null || dsCorners[1] == null || dsCorners[2] == null)
				{
					continue;
				}
				for (int dsSide = 0; dsSide < 3; dsSide++)
				{
					int dsStart = dsSide;
					int dsEnd = (dsSide + 1) % 3;
					for (int m = 0; m < nsEdges.Count; m++)
					{
						File_MCD.VertexEdge nsTriangle = (File_MCD.VertexEdge)nsEdges[m];
						if (!nsTriangle.IsValid())
						{
							continue;
						}
						nsCorners[0] = _drawArea.MCDMng.GetTrianglePointHeight(nsTriangle.v[0]);
						nsCorners[1] = _drawArea.MCDMng.GetTrianglePointHeight(nsTriangle.v[1]);
						nsCorners[2] = _drawArea.MCDMng.GetTrianglePointHeight(nsTriangle.v[2]);
						if (nsCorners[0] == null || nsCorners[1] == null || nsCorners[2] == null)
						{
							continue;
						}
						for (int nsSide = 0; nsSide < 3; nsSide++)
						{
							int nsStart = nsSide;
							int nsEnd = (nsSide + 1) % 3;
							// Sides sharing an end point in either direction are skipped, so
							// existing vertices are not added again as crossings.
							if (JaltaRa.SurveyMaths.issamepoint(dsCorners[dsStart].x, nsCorners[nsStart].x) && JaltaRa.SurveyMaths.issamepoint(dsCorners[dsStart].y, nsCorners[nsStart].y))
							{
								continue;
							}
							if (JaltaRa.SurveyMaths.issamepoint(dsCorners[dsEnd].x, nsCorners[nsEnd].x) && JaltaRa.SurveyMaths.issamepoint(dsCorners[dsEnd].y, nsCorners[nsEnd].y))
							{
								continue;
							}
							if (JaltaRa.SurveyMaths.issamepoint(dsCorners[dsStart].x, nsCorners[nsEnd].x) && JaltaRa.SurveyMaths.issamepoint(dsCorners[dsStart].y, nsCorners[nsEnd].y))
							{
								continue;
							}
							if (JaltaRa.SurveyMaths.issamepoint(dsCorners[dsEnd].x, nsCorners[nsStart].x) && JaltaRa.SurveyMaths.issamepoint(dsCorners[dsEnd].y, nsCorners[nsStart].y))
							{
								continue;
							}
							if (!JaltaRa.SurveyMaths.linesIntersect(dsCorners[dsStart].x, dsCorners[dsStart].y, dsCorners[dsEnd].x, dsCorners[dsEnd].y, nsCorners[nsStart].x, nsCorners[nsStart].y, nsCorners[nsEnd].x, nsCorners[nsEnd].y, ref crossEast, ref crossNorth, true, false, false))
							{
								continue;
							}
							double slope = 0.0;
							double bearing = 0.0;
							double length = 0.0;
							float dsCrossHeight = 0f;
							float nsCrossHeight = 0f;
							double distance = 0.0;
							// Heights are interpolated along each side from its start. For
							// example, a design side from height 10 to 20 over length 10, crossing
							// 4 from the start, gives slope 1 and height 14.
							JaltaRa.SurveyMaths.polar(dsCorners[dsEnd].x - dsCorners[dsStart].x, dsCorners[dsEnd].y - dsCorners[dsStart].y, ref bearing, ref length);
							JaltaRa.SurveyMaths.polar(dsCorners[dsStart].x - crossEast, dsCorners[dsStart].y - crossNorth, ref bearing, ref distance);
							if (!JaltaRa.SurveyMaths.iszero(length))
							{
								slope = (dsCorners[dsEnd].heightDs - dsCorners[dsStart].heightDs) / length;
								dsCrossHeight = dsCorners[dsStart].heightDs + (float)(slope * distance);
							}
							JaltaRa.SurveyMaths.polar(nsCorners[nsEnd].x - nsCorners[nsStart].x, nsCorners[nsEnd].y - nsCorners[nsStart].y, ref bearing, ref length);
							JaltaRa.SurveyMaths.polar(nsCorners[nsStart].x - crossEast, nsCorners[nsStart].y - crossNorth, ref bearing, ref distance);
							if (!JaltaRa.SurveyMaths.iszero(length))
							{
								slope = (nsCorners[nsEnd].heightNs - nsCorners[nsStart].heightNs) / length;
								nsCrossHeight = nsCorners[nsStart].heightNs + (float)(slope * distance);
							}
							// A merged point already at the crossing is reused. Otherwise the next
							// free number is taken and advanced.
							uint crossPointNo = _drawArea.MCDMng.FindMergedTrianglePoint(crossEast, crossNorth);
							if (crossPointNo == 0)
							{
								crossPointNo = nextPointNo;
								_drawArea.MCDMng.AddTrianglePoint(nextPointNo);
								nextPointNo++;
							}
							_drawArea.mcd.AddMergedTrianglePointHeight(new File_MCD.TrianglePointHeight(crossPointNo, crossEast, crossNorth, nsCrossHeight, dsCrossHeight));
						}
					}
				}
			}
		}
		int crossings = 0;
		// The crossing count is not used here, but the call still fills and sorts breakLinesJob
		// and selects crossing lines for Pathway below.
		BuildBreakLinesJob(ref crossings);
		_drawArea.mcd.CurrentSurfaceTriangleMng = null;
		// A null surface name triangulates the whole merged set. The design boundary is passed
		// only for volume runs.
		BuildContours(null, (volume && surfaceDs.IsBoundarySet()) ? surfaceDs.BoundaryData : null);
		if (mergeType == File_MCD.SurfaceMergeTypes.MODIFIED_ADDITIONAL)
		{
			MarkInvalidBreaklines(_drawArea.MCDMng.GetTrianglePoints((string)null));
		}
		StringBuilder messages = new StringBuilder();
		// Applies breakLinesJob to the merged triangles, then clips them to the design boundary
		// when one is set.
		triList.Pathway(mcData, null, breakLinesJob, messages);
		_drawArea.mcd.CurrentSurfaceTriangleMng = null;
		if (surfaceDs.IsBoundarySet())
		{
			JaltaRa.VectorPathBase boundaryPath = GetBoundaryPath(_drawArea, surfaceDs.BoundaryData);
			if (boundaryPath != null)
			{
				triList.SetList(mcData.GetTriangleEdgeVertexList());
				triList.RemoveTrianglesOutsidePath(mcData, boundaryPath, true);
			}
		}
		return results;
	}

	/// <summary>
	/// For each side of each valid triangle in surfaceAA, gathers the volume points that lie on
	/// that side. It orders them from one end of the side to the other and adds a chain of job
	/// breaklines through them.
	/// </summary>
	public void CreateVolumeBreaklines(File_MCD.MCSurface surfaceAA, File_MCD.MCSurface surfaceBB)
	{
		System.Collections.ArrayList triangleEdgeVertexList = surfaceAA.GetTriangleEdgeVertexList();
		surfaceBB.GetTriangleEdgeVertexList();
		System.Collections.ArrayList edgePoints = new System.Collections.ArrayList();
		System.Collections.Generic.Dictionary<uint, File_MCD.TrianglePointHeight> triangleVolumePoints = _drawArea.MCDMng.GetTriangleVolumePoints();
		File_MCD.MCfilept[] corners = new File_MCD.MCfilept[3];
		for (int i = 0; i < triangleEdgeVertexList.Count; i++)
		{
			File_MCD.VertexEdge vertexEdge = (File_MCD.VertexEdge)triangleEdgeVertexList[i];
			if (!vertexEdge.IsValid())
			{
				continue;
			}
			corners[0] = mcData.GetFilePoint(vertexEdge.v[0]);
			corners[1] = mcData.GetFilePoint(vertexEdge.v[1]);
			corners[2] = mcData.GetFilePoint(vertexEdge.v[2]);
			if (corners[0] == null || corners[1] == null || corners[2] == null)
			{
				continue;
			}
			for (int j = 0; j < 3; j++)
			{
				if (edgePoints.Count > 0)
				{
					edgePoints.Clear();
				}
				int start = j;
				int end = (j + 1) % 3;
				foreach (uint key in triangleVolumePoints.Keys)
				{
					File_MCD.TrianglePointHeight trianglePointHeight = triangleVolumePoints[key];
					// Only volume points that are not file points are considered.
					if (mcData.GetFilePoint(key) == null)
					{
						double along = 0.0;
						double length = 0.0;
						double offset = 0.0;
						// A point is on the side when its perpendicular offset is zero and its
						// distance along the side is within 0.0005 of either end.
						if (JaltaRa.SurveyMaths.issamepoint(JaltaRa.SurveyMaths.perpoffs(trianglePointHeight.x, trianglePointHeight.y, corners[start].east, corners[start].north, corners[end].east, corners[end].north, ref along, ref length, ref offset), 0.0) && along > -0.0005 && along <= length + 0.0005)
						{
							edgePoints.Add(key);
						}
					}
				}
				if (edgePoints.Count <= 0)
				{
					continue;
				}
				// The side's own end points join the list only when the surface manager holds
				// them.
				if (mcData.SurfaceMng.HasTrianglePoint(vertexEdge.v[start]))
				{
					edgePoints.Add(vertexEdge.v[start]);
				}
				if (mcData.SurfaceMng.HasTrianglePoint(vertexEdge.v[end]))
				{
					edgePoints.Add(vertexEdge.v[end]);
				}
				System.Collections.ArrayList topPoints = new System.Collections.ArrayList();
				System.Collections.ArrayList lowPoints = new System.Collections.ArrayList();
				// Each round removes the top-most and low-most remaining points. For example,
				// collinear points 0..4 give top [4, 3] and low [0, 1], and the single point left,
				// 2, joins top.
				while (edgePoints.Count > 0)
				{
					double topEast = -999999999.0;
					double topNorth = -999999999.0;
					double lowEast = 999999999.0;
					double lowNorth = 999999999.0;
					uint topPointNo = 0u;
					uint lowPointNo = 0u;
					foreach (uint pointNo in edgePoints)
					{
						FindTheBreaklineEndPoints(pointNo, ref topEast, ref topNorth, ref lowEast, ref lowNorth, ref topPointNo, ref lowPointNo);
					}
					if (topPointNo == 0 || lowPointNo == 0)
					{
						break;
					}
					topPoints.Add(topPointNo);
					lowPoints.Add(lowPointNo);
					edgePoints.Remove(topPointNo);
					edgePoints.Remove(lowPointNo);
					if (edgePoints.Count == 1)
					{
						topPoints.Add(edgePoints[0]);
						break;
					}
				}
				if (topPoints.Count <= 0)
				{
					continue;
				}
				System.Collections.ArrayList orderedPoints = new System.Collections.ArrayList();
				foreach (uint pointNo in topPoints)
				{
					orderedPoints.Add(pointNo);
				}
				// Top points followed by the low points reversed gives [4, 3, 2, 1, 0], which
				// becomes the breaklines 4-3, 3-2, 2-1 and 1-0.
				for (int k = lowPoints.Count - 1; k > -1; k--)
				{
					orderedPoints.Add(lowPoints[k]);
				}
				for (int k = 0; k < orderedPoints.Count - 1; k++)
				{
					AddBreaklineJob((uint)orderedPoints[k], (uint)orderedPoints[k + 1]);
				}
			}
		}
	}

	/// <summary>
	/// Updates the running top and low points. A point becomes top when its easting and northing
	/// are both at least the current top, and low when both are at most the current low. Points
	/// without coordinates are ignored.
	/// </summary>
	private void FindTheBreaklineEndPoints(uint ptno, ref double topEast, ref double topNorth, ref double lowEast, ref double lowNorth, ref uint topPointNo, ref uint lowPointNo)
	{
		double east = 0.0;
		double north = 0.0;
		if (!mcData.GetTriangleCoordinate(ptno, ref east, ref north))
		{
			return;
		}
		int updated = 0;
		if (JaltaRa.SurveyMaths.ispointgreaterthanorequalto(east, topEast) && JaltaRa.SurveyMaths.ispointgreaterthanorequalto(north, topNorth))
		{
			topEast = east;
			topNorth = north;
			topPointNo = ptno;
			updated++;
		}
		if (JaltaRa.SurveyMaths.ispointlessthanorequalto(east, lowEast) && JaltaRa.SurveyMaths.ispointlessthanorequalto(north, lowNorth))
		{
			lowEast = east;
			lowNorth = north;
			lowPointNo = ptno;
			updated++;
		}
		// When neither test matched, easting alone decides. This lets points on a line running
		// south-east still be ordered.
		if (updated == 0)
		{
			if (JaltaRa.SurveyMaths.ispointgreaterthanorequalto(east, topEast))
			{
				topEast = east;
				topNorth = north;
				topPointNo = ptno;
			}
			if (JaltaRa.SurveyMaths.ispointlessthanorequalto(east, lowEast))
			{
				lowEast = east;
				lowNorth = north;
				lowPointNo = ptno;
			}
		}
	}

	/// <summary>
	/// Flags with SkipLine every job breakline whose from or to number is missing from pointsData.
	/// Lines already flagged stay flagged.
	/// </summary>
	public void MarkInvalidBreaklines(System.Collections.ArrayList pointsData)
	{
		if (breakLinesJob == null)
		{
			return;
		}
		for (int i = 0; i < breakLinesJob.Count; i++)
		{
			JaltaRa.TriangleLine triangleLine = (JaltaRa.TriangleLine)breakLinesJob[i];
			bool fromFound = false;
			bool toFound = false;
			for (int j = 0; j < pointsData.Count; j++)
			{
				uint pointNo = (uint)pointsData[j];
				if (triangleLine.from == pointNo)
				{
					fromFound = true;
				}
				else if (triangleLine.topt == pointNo)
				{
					toFound = true;
				}
			}
			if (!fromFound || !toFound)
			{
				triangleLine.SkipLine = true;
			}
		}
	}

	/// <summary>
	/// Triangulates every in-use job surface and returns 1 on success. The other return codes are
	/// -1 for fewer than three points or zero extent, -2 when triangulation threw, and -3 when the
	/// user declined a large height range. Codes from GetUniqueBoundaryLayer and
	/// BuildBoundaryArrays are passed through.
	/// </summary>
	public int BuildContours()
	{
		int result = 1;
		_drawArea.DtmActive = false;
		foreach (File_MCD.MCSurface jobSurface in _drawArea.MCDMng.GetJobSurfaces())
		{
			if (jobSurface.InUse)
			{
				// Externally sourced surfaces are not triangulated here; only their deleted
				// triangles are removed.
				if (jobSurface.ExternalSource)
				{
					jobSurface.RemoveDeletedTriangles();
					result = 1;
				}
				else
				{
					result = BuildContours(jobSurface.Name, null);
					jobSurface.RemoveDeletedTriangles();
				}
				// A bounded surface is processed in stages: breaklines are applied, boundary
				// crossing points are added, and the surface is then triangulated again with the
				// boundary.
				if (result == 1 && jobSurface.IsBoundarySet())
				{
					result = _drawArea.LayerMng.GetUniqueBoundaryLayer(jobSurface.BoundaryData, TriangleMessages);
					if (result == 1)
					{
						Pathway(boundaryCheck: false);
						result = BuildBoundaryArrays(jobSurface);
						if (result == 1)
						{
							// The old triangles are cleared so the second Delaun builds from the
							// enlarged point set.
							jobSurface.GetTriangleEdgeVertexList().Clear();
							result = BuildContours(jobSurface.Name, jobSurface.IsBoundarySet() ? jobSurface.BoundaryData : null);
							jobSurface.RemoveDeletedTriangles();
						}
					}
				}
				_drawArea.mcd.CurrentSurfaceTriangleMng = null;
			}
			// -1 does not stop the loop, so one sparse surface does not block the others.
			if (result != 1 && result != -1)
			{
				break;
			}
		}
		// DtmActive is set only when the last processed surface returned 1.
		if (result == 1)
		{
			_drawArea.DtmActive = true;
		}
		_drawArea.mcd.CurrentSurfaceTriangleMng = null;
		return result;
	}

	/// <summary>
	/// Triangulates one surface by name, or the merged set when the name is null, optionally
	/// clipped to a boundary layer.
	/// </summary>
	public int BuildContours(string surfaceName, string boundary)
	{
		int result = 1;
		File_MCD.TinNetworkLimits conlimits = new File_MCD.TinNetworkLimits();
		System.Collections.ArrayList contourableTrianglePoints = new System.Collections.ArrayList();
		File_MCD.MCSurface surface = _drawArea.MCDMng.GetSurface(surfaceName);
		_drawArea.mcd.GetContourableTrianglePoints(surfaceName, ref contourableTrianglePoints, ref conlimits);
		if (surface != null)
		{
			_drawArea.mcd.CurrentSurfaceTriangleMng = surface.GetTriangleBoundaryPointManager();
		}
		// Surface breaklines are built from drawn lines before renumbered copies are added for
		// points shared by coordinates.
		BuildBreakLinesSurface(_drawArea.MCDMng.GetBreakLines(surfaceName), _drawArea.MCDMng.GetTrianglePoints(surfaceName), surfaceName);
		if (!string.IsNullOrEmpty(surfaceName))
		{
			DuplicateBreaklines(contourableTrianglePoints, _drawArea.MCDMng.GetBreakLines(surfaceName), surfaceName);
		}
		if (contourableTrianglePoints.Count < 3)
		{
			result = -1;
		}
		else
		{
			if (!string.IsNullOrEmpty(surfaceName))
			{
				double heightRange = Math.Abs(conlimits.max_height - conlimits.min_height);
				// Above a height range of 500 the user is asked to confirm, and a No answer gives
				// -3.
				if (heightRange > 500.0 && !Base.MessageBox.AskYesNo(ResourcesBase.PDN_Resources.GetString("mc.Error.Triangle.Height.Text") + " " + App.PgmSet.HeightText(heightRange)))
				{
					result = -3;
				}
			}
			if (result == 1)
			{
				// dmax is the larger plan extent. For example, x from 0 to 100 and y from 0 to 40
				// give 100.
				if (conlimits.xmax - conlimits.xmin > conlimits.ymax - conlimits.ymin)
				{
					conlimits.dmax = conlimits.xmax - conlimits.xmin;
				}
				else
				{
					conlimits.dmax = conlimits.ymax - conlimits.ymin;
				}
				// All points at one plan position cannot form a triangle, so the result is -1.
				if (JaltaRa.SurveyMaths.iszero(conlimits.xmax - conlimits.xmin) && JaltaRa.SurveyMaths.iszero(conlimits.ymax - conlimits.ymin))
				{
					result = -1;
				}
			}
		}
		if (result == 1)
		{
			JaltaRa.VectorPathBase boundaryPath = GetBoundaryPath(_drawArea, boundary);
			// NormaliseNetwork runs outside the try, so its exceptions reach the caller. Any
			// exception from Delaun becomes -2.
			triList.NormaliseNetwork(contourableTrianglePoints, conlimits);
			try
			{
				triList.Clear();
				triList.Delaun(mcData, contourableTrianglePoints, surfaceName, boundaryPath);
			}
			catch
			{
				result = -2;
			}
		}
		return result;
	}

	/// <summary>
	/// Adds points where a surface's boundary layer crosses its triangles. It builds boundary
	/// breaklines along that route and drops surface points outside the boundary. Returns 1 even
	/// when the boundary layer is missing.
	/// </summary>
	public int BuildBoundaryArrays(File_MCD.MCSurface surface)
	{
		int result = 1;
		if (surface.IsBoundarySet())
		{
			Layer boundaryLayer = _drawArea.TheLayers.GetInternalLayerbyName(surface.BoundaryData);
			if (boundaryLayer == null)
			{
				return result;
			}
			uint nextPointNo = _drawArea.MCDMng.GetNextNewTrianglePointNumber();
			System.Collections.ArrayList vectorPointsForBoundary = GetVectorPointsForBoundary(surface, boundaryLayer, ref nextPointNo);
			System.Collections.ArrayList triangleEdgeVertexList = surface.GetTriangleEdgeVertexList();
			System.Collections.ArrayList breakLines = surface.GetBreakLines();
			double crossEast = 0.0;
			double crossNorth = 0.0;
			File_MCD.MCfilept[] corners = new File_MCD.MCfilept[3];
			double east = 0.0;
			double north = 0.0;
			float height = 0f;
			double previousEast = 0.0;
			double previousNorth = 0.0;
			float previousHeight = 0f;
			int pointCount = 0;
			uint commonPoint = 0u;
			System.Collections.ArrayList newBoundaryPoints = new System.Collections.ArrayList();
			JaltaRa.VectorPathBase vectorPathBase = null;
			foreach (uint pointNo in vectorPointsForBoundary)
			{
				if (!mcData.GetTriangleCoordinate(pointNo, ref east, ref north))
				{
					continue;
				}
				height = GetPointHeightFromDTM(surface, east, north, ref commonPoint, false);
				// A boundary vertex becomes a new boundary point only if it is not an existing
				// vertex, has a DTM height, and is not already a boundary point.
				if (commonPoint == 0 && !JaltaRa.SurveyMaths.issamepoint((double)height, (double)App.PgmSet.NULLHeightWorld) && !surface.HasTriangleBoundaryPoint(pointNo))
				{
					surface.AddTriangleBoundaryPoint(new File_MCD.TrianglePointHeight(pointNo, east, north, 0f, height));
					newBoundaryPoints.Add(pointNo);
				}
				// The first vertex only starts the path. Each later vertex is joined to the
				// previous one by the crossing search below.
				if (pointCount == 0)
				{
					vectorPathBase = new JaltaRa.VectorPathBase();
					vectorPathBase.StartTemporaryObjects();
					vectorPathBase.AddNode(new JaltaRa.PointD(east, north));
				}
				else
				{
					for (int i = 0; i < triangleEdgeVertexList.Count; i++)
					{
						File_MCD.VertexEdge vertexEdge = (File_MCD.VertexEdge)triangleEdgeVertexList[i];
						if (!vertexEdge.IsValid())
						{
							continue;
						}
						corners[0] = mcData.GetFilePoint(vertexEdge.v[0]);
						corners[1] = mcData.GetFilePoint(vertexEdge.v[1]);
						corners[2] = mcData.GetFilePoint(vertexEdge.v[2]);
						if (corners[0] == null || corners[1] == null || corners[2] == null)
						{
							continue;
						}
						for (int j = 0; j < 3; j++)
						{
							int start = j;
							int end = (j + 1) % 3;
							// Sides sharing an end with the boundary segment are skipped, so
							// vertices are not counted as crossings.
							if (JaltaRa.SurveyMaths.issamepoint(previousEast, corners[start].east) && JaltaRa.SurveyMaths.issamepoint(previousNorth, corners[start].north))
							{
								continue;
							}
							if (JaltaRa.SurveyMaths.issamepoint(east, corners[end].east) && JaltaRa.SurveyMaths.issamepoint(north, corners[end].north))
							{
								continue;
							}
							if (JaltaRa.SurveyMaths.issamepoint(previousEast, corners[end].east) && JaltaRa.SurveyMaths.issamepoint(previousNorth, corners[end].north))
							{
								continue;
							}
							if (JaltaRa.SurveyMaths.issamepoint(east, corners[start].east) && JaltaRa.SurveyMaths.issamepoint(north, corners[start].north))
							{
								continue;
							}
							if (!JaltaRa.SurveyMaths.linesIntersect(previousEast, previousNorth, east, north, corners[start].east, corners[start].north, corners[end].east, corners[end].north, ref crossEast, ref crossNorth, true, false, false))
							{
								continue;
							}
							double slope = 0.0;
							double bearing = 0.0;
							double length = 0.0;
							float crossHeight = 0f;
							double distance = 0.0;
							JaltaRa.SurveyMaths.polar(east - previousEast, north - previousNorth, ref bearing, ref length);
							JaltaRa.SurveyMaths.polar(previousEast - crossEast, previousNorth - crossNorth, ref bearing, ref distance);
							// The crossing height comes from the DTM. If there is none, it is
							// interpolated along the boundary segment from the previous vertex.
							crossHeight = GetPointHeightFromDTM(surface, crossEast, crossNorth, ref commonPoint, false);
							if (JaltaRa.SurveyMaths.issamepoint((double)crossHeight, (double)App.PgmSet.NULLHeightWorld))
							{
								if ((!JaltaRa.SurveyMaths.iszero(length) && !JaltaRa.SurveyMaths.issamepoint((double)height, (double)App.PgmSet.NULLHeightWorld)) || !JaltaRa.SurveyMaths.issamepoint((double)previousHeight, (double)App.PgmSet.NULLHeightWorld))
								{
									slope = (height - previousHeight) / length;
									crossHeight = previousHeight + (float)(slope * distance);
								}
							}
							// AddTriangleBoundaryPoint returns the number it was given, so the
							// increment here moves to the next free number.
							nextPointNo = AddTriangleBoundaryPoint(surface, nextPointNo, crossEast, crossNorth, crossHeight);
							nextPointNo++;
							vectorPathBase.AddNode(new JaltaRa.PointD(crossEast, crossNorth));
						}
					}
					vectorPathBase.AddNode(new JaltaRa.PointD(east, north));
				}
				pointCount++;
				previousEast = east;
				previousNorth = north;
				previousHeight = height;
			}
			if (vectorPathBase != null)
			{
				// Consecutive path nodes become surface breaklines, which keeps the boundary as
				// triangle edges.
				AddBoundaryLinesToBreaklines(breakLines, vectorPathBase, surface.Name);
			}
			System.Collections.ArrayList outsidePoints = new System.Collections.ArrayList();
			System.Collections.ArrayList trianglePoints = surface.GetTrianglePoints();
			DrawPath drawPath = new DrawPath(boundaryLayer, true);
			foreach (uint pointNo in trianglePoints)
			{
				if (mcData.GetTriangleCoordinate(pointNo, ref east, ref north) && !drawPath.IsInside(east, north))
				{
					outsidePoints.Add(pointNo);
				}
			}
			// Outside points are gathered first and removed afterwards, because changing an
			// ArrayList during foreach throws.
			foreach (uint pointNo in outsidePoints)
			{
				trianglePoints.Remove(pointNo);
			}
			// New boundary points are added after the outside removal, so the inside test cannot
			// drop them.
			foreach (uint pointNo in newBoundaryPoints)
			{
				surface.AddFastTrianglePoint(pointNo);
			}
		}
		return result;
	}

	/// <summary>
	/// Registers the point with MCDMng and as a surface boundary point with equal natural and
	/// design heights.
	/// </summary>
	private uint AddTriangleBoundaryPoint(File_MCD.MCSurface surface, uint pointNo, double east, double north, float height)
	{
		_drawArea.MCDMng.AddTrianglePoint(pointNo);
		surface.AddTriangleBoundaryPoint(new File_MCD.TrianglePointHeight(pointNo, east, north, height, height));
		return pointNo;
	}

	/// <summary>
	/// Maps consecutive path vertices to triangle point numbers and adds a breakline for each pair.
	/// A vertex with no point, which gives 0, breaks the chain until the next pair.
	/// </summary>
	private void AddBoundaryLinesToBreaklines(System.Collections.ArrayList breakLinesData, JaltaRa.VectorPathBase path, string name)
	{
		uint previousPointNo = 0u;
		uint pointNo = 0u;
		int count = path.Count;
		for (int i = 0; i < count; i++)
		{
			if (i == 0)
			{
				JaltaRa.PointD vertex = path.GetVertex(i);
				previousPointNo = mcData.FindTrianglePoint(vertex.X, vertex.Y);
				continue;
			}
			JaltaRa.PointD vertex2 = path.GetVertex(i);
			pointNo = mcData.FindTrianglePoint(vertex2.X, vertex2.Y);
			if (previousPointNo != 0 && pointNo != 0 && previousPointNo != pointNo)
			{
				AddBreakLine(breakLinesData, previousPointNo, pointNo, name);
			}
			previousPointNo = pointNo;
		}
	}

	/// <summary>
	/// Returns null when no boundary is named. It also returns null after adding a message when the
	/// named layer is missing or not closed.
	/// </summary>
	public JaltaRa.VectorPathBase GetBoundaryPath(DrawAreaControl _drawArea, string boundary)
	{
		JaltaRa.VectorPathBase result = null;
		if (!string.IsNullOrEmpty(boundary))
		{
			Layer internalLayerbyName = _drawArea.TheLayers.GetInternalLayerbyName(boundary);
			if (internalLayerbyName == null || !internalLayerbyName.IsClosedString())
			{
				TriangleMessages.Append(ResourcesBase.PDN_Resources.GetString("mc.Boundary.Invalid"));
				TriangleMessages.Append(" " + boundary);
			}
			else
			{
				DrawPath path = new DrawPath(internalLayerbyName, true);
				result = new JaltaRa.VectorPathBase();
				result.CopyPath(path, 0.5);
			}
		}
		return result;
	}

	/// <summary>
	/// Turns each boundary vertex into a point number. Vertices without a stored point become new
	/// boundary points numbered from newPtno.
	/// </summary>
	public System.Collections.ArrayList GetVectorPointsForBoundary(File_MCD.MCSurface surface, Layer lay, ref uint newPtno)
	{
		System.Collections.ArrayList pointNumbers = new System.Collections.ArrayList();
		DrawPath drawPath = new DrawPath(lay, true);
		float height = 0f;
		System.Collections.ArrayList pathPoints = drawPath.GetPathPoints();
		for (int i = 0; i < pathPoints.Count; i++)
		{
			uint pointNo = Utility.ToUInt32((string)pathPoints[i]);
			double east = 0.0;
			double north = 0.0;
			if (!mcData.GetTriangleCoordinate(pointNo, ref east, ref north))
			{
				JaltaRa.PointD vertex = drawPath.GetVertex(i);
				// Without a valid DTM height, the last valid height is reused. For example, a
				// first vertex off the surface gets 0.
				float dtmHeight = GetPointHeightFromDTM(surface, vertex);
				if (App.PgmSet.IsValidHeight((double)dtmHeight))
				{
					height = dtmHeight;
				}
				newPtno = AddTriangleBoundaryPoint(surface, newPtno, vertex.X, vertex.Y, height);
				pointNumbers.Add(newPtno);
				newPtno++;
			}
			else
			{
				pointNumbers.Add(pointNo);
			}
		}
		return pointNumbers;
	}

	/// <summary>
	/// Resolves the surface's boundary layer and clips to it. A missing layer leaves mergedPoints
	/// unchanged.
	/// </summary>
	public void RemovePointsOutsideABoundary(File_MCD.MCSurface surfaceAA, System.Collections.ArrayList mergedPoints)
	{
		DrawPath drawPath = null;
		Layer internalLayerbyName = _drawArea.TheLayers.GetInternalLayerbyName(surfaceAA.BoundaryData);
		if (internalLayerbyName != null)
		{
			drawPath = new DrawPath(internalLayerbyName, true);
		}
		if (drawPath != null)
		{
			RemovePointsOutsideABoundary(drawPath, mergedPoints);
		}
	}

	/// <summary>
	/// Points whose coordinates cannot be found are kept. Removal happens after the scan, because
	/// changing an ArrayList inside foreach throws.
	/// </summary>
	public void RemovePointsOutsideABoundary(DrawPath layerPath, System.Collections.ArrayList mergedPoints)
	{
		System.Collections.ArrayList outsidePoints = new System.Collections.ArrayList();
		double x = 0.0;
		double y = 0.0;
		if (mergedPoints == null || layerPath == null)
		{
			return;
		}
		foreach (uint mergedPoint in mergedPoints)
		{
			if (mcData.GetTriangleCoordinate(mergedPoint, ref x, ref y) && !layerPath.IsInside(x, y))
			{
				outsidePoints.Add(mergedPoint);
			}
		}
		foreach (uint pointNo in outsidePoints)
		{
			mergedPoints.Remove(pointNo);
		}
		outsidePoints.Clear();
	}

	/// <summary>
	/// Calls the recursive helper for every index of the merged triangle list. Always returns 1.
	/// </summary>
	public int DeleteLongEdgeTriangles(double edges)
	{
		System.Collections.ArrayList triangleEdgeVertexList = _drawArea.MCDMng.GetTriangleEdgeVertexList();
		if (triangleEdgeVertexList != null)
		{
			for (int i = 0; i < triangleEdgeVertexList.Count; i++)
			{
				deleteSingleLongEdgeTriangle(ref i, triangleEdgeVertexList, edges);
			}
		}
		return 1;
	}

	/// <summary>
	/// Repeatedly removes the first triangle found with an outer side longer than edgeLength, then
	/// restarts the scan. It stops after a full pass removes nothing, so sides newly exposed by a
	/// removal are tested too.
	/// </summary>
	public int DeleteLongEdgeTriangles(string surface, double edgeLength)
	{
		System.Collections.ArrayList triangles = null;
		foreach (File_MCD.MCSurface jobSurface in _drawArea.MCDMng.GetJobSurfaces())
		{
			if (!(jobSurface.Name == surface))
			{
				continue;
			}
			triangles = jobSurface.GetTriangleEdgeVertexList();
			bool removed = false;
			while (triangles != null)
			{
				removed = false;
				for (int i = 0; i < triangles.Count; i++)
				{
					File_MCD.VertexEdge vertexEdge = (File_MCD.VertexEdge)triangles[i];
					if (vertexEdge.IsValid())
					{
						double x = 0.0;
						double y = 0.0;
						double x2 = 0.0;
						double y2 = 0.0;
						for (int j = 0; j < 3; j++)
						{
							// A side counts only when e[j] is zero, meaning no neighbour lies
							// across it, so inner long sides remain.
							if (vertexEdge.e[j] != 0 || !mcData.GetTriangleCoordinate(vertexEdge.v[j], ref x, ref y) || !mcData.GetTriangleCoordinate(vertexEdge.v[(j + 1) % 3], ref x2, ref y2))
							{
								continue;
							}
							double bearing = 0.0;
							double length = 0.0;
							JaltaRa.SurveyMaths.polar(x2 - x, y2 - y, ref bearing, ref length);
							if (length > edgeLength)
							{
								jobSurface.RemoveTriangle(vertexEdge.v);
								removed = true;
								break;
							}
						}
					}
					if (removed)
					{
						break;
					}
				}
				if (!removed)
				{
					break;
				}
			}
		}
		return 1;
	}

	/// <summary>
	/// Invalidates the triangle at loop, by setting v[0] to 0, when an outer side is longer than
	/// edge. Its neighbours' back references, the 1-based entries equal to loop + 1, are cleared,
	/// and the check recurses into them. Removal therefore spreads inward while newly exposed sides
	/// are too long.
	/// </summary>
	private int deleteSingleLongEdgeTriangle(ref int loop, System.Collections.ArrayList evs, double edge)
	{
		if (evs != null && evs.Count > loop)
		{
			File_MCD.VertexEdge vertexEdge = (File_MCD.VertexEdge)evs[loop];
			if (vertexEdge.IsValid())
			{
				double x = 0.0;
				double y = 0.0;
				double x2 = 0.0;
				double y2 = 0.0;
				for (int i = 0; i < 3; i++)
				{
					if (vertexEdge.e[i] != 0 || !mcData.GetTriangleCoordinate(vertexEdge.v[i], ref x, ref y) || !mcData.GetTriangleCoordinate(vertexEdge.v[(i + 1) % 3], ref x2, ref y2))
					{
						continue;
					}
					double bearing = 0.0;
					double length = 0.0;
					JaltaRa.SurveyMaths.polar(x2 - x, y2 - y, ref bearing, ref length);
					if (!(length > edge))
					{
						continue;
					}
					vertexEdge.v[0] = 0u;
					if (vertexEdge.e[(i + 1) % 3] != 0)
					{
						File_MCD.VertexEdge neighbour = (File_MCD.VertexEdge)evs[(int)vertexEdge.e[(i + 1) % 3] - 1];
						int j;
						for (j = 0; j < 3 && (int)neighbour.e[j] != loop + 1; j++)
						{
						}
						if (j < 3)
						{
							neighbour.e[j] = 0u;
						}
						int neighbourLoop = (int)vertexEdge.e[(i + 1) % 3] - 1;
						deleteSingleLongEdgeTriangle(ref neighbourLoop, evs, edge);
					}
					if (vertexEdge.e[(i + 2) % 3] != 0)
					{
						File_MCD.VertexEdge neighbour = (File_MCD.VertexEdge)evs[(int)vertexEdge.e[(i + 2) % 3] - 1];
						int j;
						for (j = 0; j < 3 && (int)neighbour.e[j] != loop + 1; j++)
						{
						}
						if (j < 3)
						{
							neighbour.e[j] = 0u;
						}
						int neighbourLoop = (int)vertexEdge.e[(i + 2) % 3] - 1;
						deleteSingleLongEdgeTriangle(ref neighbourLoop, evs, edge);
					}
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Applies job breaklines to each in-use surface's triangles and optionally clips them to its
	/// boundary. Stops at the first surface that fails.
	/// </summary>
	public bool Pathway(bool boundaryCheck)
	{
		bool result = true;
		StringBuilder stringBuilder = new StringBuilder();
		foreach (File_MCD.MCSurface jobSurface in _drawArea.MCDMng.GetJobSurfacesReadOnly())
		{
			if (jobSurface.InUse)
			{
				File_MCD.MCSurface surface = _drawArea.MCDMng.GetSurface(jobSurface.Name);
				mcData.CurrentSurfaceTriangleMng = surface.GetTriangleBoundaryPointManager();
				result = triList.Pathway(mcData, jobSurface.Name, breakLinesJob, stringBuilder);
				if (boundaryCheck && surface.IsBoundarySet())
				{
					JaltaRa.VectorPathBase boundaryPath = GetBoundaryPath(_drawArea, surface.BoundaryData);
					if (boundaryPath != null)
					{
						triList.SetList(surface.GetTriangleEdgeVertexList());
						triList.RemoveTrianglesOutsidePath(mcData, boundaryPath, true);
						// An empty list is set afterwards, so triList no longer refers to the
						// surface's triangles.
						triList.SetList(new System.Collections.ArrayList());
					}
				}
			}
			if (!result)
			{
				break;
			}
		}
		mcData.CurrentSurfaceTriangleMng = null;
		return result;
	}

	public float GetPointHeightFromDTM(File_MCD.MCSurface surface, JaltaRa.PointD vertex)
	{
		uint commonPoint = 0u;
		return GetPointHeightFromDTM(surface, vertex.X, vertex.Y, ref commonPoint, false);
	}

	/// <summary>
	/// Finds the height of a plan position from the first triangle that holds it. The position may
	/// match a vertex, which also sets commonPoint, lie on a side, which interpolates along it, or
	/// lie inside, which uses the triangle's plane. Returns NULLHeightWorld when no triangle holds
	/// it.
	/// </summary>
	public float GetPointHeightFromDTM(File_MCD.MCSurface surface, double east, double north, ref uint commonPoint, bool createBreaklines)
	{
		System.Collections.ArrayList triangleEdgeVertexList = surface.GetTriangleEdgeVertexList();
		File_MCD.TriangleDataManager triangleBoundaryPointManager = surface.GetTriangleBoundaryPointManager();
		uint pointNo = 0u;
		uint pointNo2 = 0u;
		uint pointNo3 = 0u;
		double x = 0.0;
		double y = 0.0;
		double x2 = 0.0;
		double y2 = 0.0;
		double x3 = 0.0;
		double y3 = 0.0;
		float height = 0f;
		float height2 = 0f;
		float height3 = 0f;
		float result = (float)App.PgmSet.NULLHeightWorld;
		commonPoint = 0u;
		bool inside = false;
		foreach (object item in triangleEdgeVertexList)
		{
			if (!((File_MCD.VertexEdge)item).IsValid(ref pointNo, ref pointNo2, ref pointNo3) || !mcData.GetSurfaceTriangleCoordinate(pointNo, ref x, ref y, ref height, triangleBoundaryPointManager))
			{
				continue;
			}
			// IsPointMoving returning false means the position coincides with this vertex.
			if (!JaltaRa.SurveyMaths.IsPointMoving(x, y, east, north))
			{
				result = height;
				commonPoint = pointNo;
				break;
			}
			if (!mcData.GetSurfaceTriangleCoordinate(pointNo2, ref x2, ref y2, ref height2, triangleBoundaryPointManager))
			{
				continue;
			}
			if (!JaltaRa.SurveyMaths.IsPointMoving(x2, y2, east, north))
			{
				result = height2;
				commonPoint = pointNo2;
				break;
			}
			if (!mcData.GetSurfaceTriangleCoordinate(pointNo3, ref x3, ref y3, ref height3, triangleBoundaryPointManager))
			{
				continue;
			}
			if (!JaltaRa.SurveyMaths.IsPointMoving(x3, y3, east, north))
			{
				result = height3;
				commonPoint = pointNo3;
				break;
			}
			double along = 0.0;
			double length = 0.0;
			double offset = 0.0;
			double slope = 0.0;
			// The side tolerance is 0.005 beyond each end. For example, heights 10 and 20 over
			// length 10 with along 3 give 13.
			if (JaltaRa.SurveyMaths.isontriangleedge(JaltaRa.SurveyMaths.perpoffs(east, north, x, y, x2, y2, ref along, ref length, ref offset), 0.0) && along > -0.005 && along <= length + 0.005)
			{
				slope = (height2 - height) / length;
				result = height + (float)(slope * along);
				break;
			}
			if (JaltaRa.SurveyMaths.isontriangleedge(JaltaRa.SurveyMaths.perpoffs(east, north, x2, y2, x3, y3, ref along, ref length, ref offset), 0.0) && along > -0.005 && along <= length + 0.005)
			{
				slope = (height3 - height2) / length;
				result = height2 + (float)(slope * along);
				break;
			}
			if (JaltaRa.SurveyMaths.isontriangleedge(JaltaRa.SurveyMaths.perpoffs(east, north, x3, y3, x, y, ref along, ref length, ref offset), 0.0) && along > -0.005 && along <= length + 0.005)
			{
				slope = (height - height3) / length;
				result = height3 + (float)(slope * along);
				break;
			}
			if (JaltaRa.SurveyMaths.point_in_triangle(east, north, x, y, x2, y2, x3, y3))
			{
				inside = true;
				break;
			}
		}
		// The plane through the three vertices has normal (v2 − v) × (v3 − v). Solving n · p = n ·
		// v for height gives the result. For example, a flat triangle at height 5 gives 5.
		if (inside)
		{
			JaltaRa.Vector3 v = new JaltaRa.Vector3(x, y, (double)height);
			JaltaRa.Vector3 v2 = new JaltaRa.Vector3(x2, y2, (double)height2);
			JaltaRa.Vector3 v3 = new JaltaRa.Vector3(x3, y3, (double)height3);
			JaltaRa.Vector3 side1 = new JaltaRa.Vector3(v2 - v);
			JaltaRa.Vector3 side2 = new JaltaRa.Vector3(v3 - v);
			JaltaRa.Vector3 normal = new JaltaRa.Vector3(side1.CrossProduct(side2));
			if (!normal.IsMagnitudeZero)
			{
				normal.Normalize();
				if (JaltaRa.SurveyMaths.iszero(normal.Z))
				{
					result = (float)(normal.X * v.X + normal.Y * v.Y + normal.Z * v.Z - normal.X * east - normal.Y * north);
				}
				else
				{
					result = (float)(normal.X * v.X + normal.Y * v.Y + normal.Z * v.Z - normal.X * east - normal.Y * north) / (float)normal.Z;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Draws the edges of every triangle whose three heights are real, and optionally writes
	/// wireframe and contour data to DXF. Points in triangleBoundaryPoints take their coordinates
	/// from there rather than from mcData.
	/// </summary>
	public void BuildContoursDisplay(string layerName, SmoothContours sc, DXFManager dxf, System.Collections.ArrayList triangleVertexEdgeexList, System.Collections.Generic.Dictionary<uint, File_MCD.TrianglePointHeight> triangleBoundaryPoints)
	{
		if (triangleVertexEdgeexList == null)
		{
			return;
		}
		bool wireFrame = false;
		bool contourLines = false;
		if (dxf != null)
		{
			wireFrame = dxf.PlotSettings.DXF_WireFrame_Triangles;
			contourLines = dxf.PlotSettings.DXF_ContourLines;
		}
		uint pointNo = 0u;
		uint pointNo2 = 0u;
		uint pointNo3 = 0u;
		double side1;
		double side2;
		double side3;
		double slope1;
		double slope2;
		double slope3;
		double e = 0.0;
		double n = 0.0;
		double e2 = 0.0;
		double n2 = 0.0;
		double e3 = 0.0;
		double n3 = 0.0;
		float height = 0f;
		float height2 = 0f;
		float height3 = 0f;
		double contour;
		double along1;
		double along2;
		double along3;
		double startEast;
		double startNorth;
		double endEast;
		double endNorth;
		float maxHeight = -10000f;
		float minHeight = 1e7f;
		int segments = 0;
		// Each triangle offers all three edges to AddUniqueLine, so an edge shared by two
		// triangles is offered twice.
		triLayer.GraphicEntities.SetUniqueLines();
		foreach (object item in triangleVertexEdgeexList)
		{
			if (!((File_MCD.VertexEdge)item).IsValid(ref pointNo, ref pointNo2, ref pointNo3))
			{
				continue;
			}
			int validHeights = 0;
			if (triangleBoundaryPoints.ContainsKey(pointNo))
			{
				triangleBoundaryPoints[pointNo].GetTriangleCoordinate(ref e, ref n, ref height, false);
			}
			else
			{
				mcData.GetTriangleCoordinate(pointNo, ref e, ref n, ref height, false);
			}
			if (!JaltaRa.SurveyMaths.issamepoint((double)height, (double)App.PgmSet.NULLHeightWorld))
			{
				validHeights++;
			}
			if (triangleBoundaryPoints.ContainsKey(pointNo2))
			{
				triangleBoundaryPoints[pointNo2].GetTriangleCoordinate(ref e2, ref n2, ref height2, false);
			}
			else
			{
				mcData.GetTriangleCoordinate(pointNo2, ref e2, ref n2, ref height2, false);
			}
			if (!JaltaRa.SurveyMaths.issamepoint((double)height2, (double)App.PgmSet.NULLHeightWorld))
			{
				validHeights++;
			}
			if (triangleBoundaryPoints.ContainsKey(pointNo3))
			{
				triangleBoundaryPoints[pointNo3].GetTriangleCoordinate(ref e3, ref n3, ref height3, false);
			}
			else
			{
				mcData.GetTriangleCoordinate(pointNo3, ref e3, ref n3, ref height3, false);
			}
			if (!JaltaRa.SurveyMaths.issamepoint((double)height3, (double)App.PgmSet.NULLHeightWorld))
			{
				validHeights++;
			}
			if (validHeights != 3)
			{
				continue;
			}
			long[] longCoordArray = Utility.GetLongCoordArray(e, n, e2, n2, e3, n3);
			triLayer.AddUniqueLine(longCoordArray[0], longCoordArray[1], longCoordArray[2], longCoordArray[3]);
			triLayer.AddUniqueLine(longCoordArray[2], longCoordArray[3], longCoordArray[4], longCoordArray[5]);
			triLayer.AddUniqueLine(longCoordArray[4], longCoordArray[5], longCoordArray[0], longCoordArray[1]);
			if (wireFrame && dxf != null)
			{
				dxf.DXFContWire(layerName, e, n, e2, n2, e3, n3, height, height2, height3);
			}
			// Contours are made when DXF contour lines are on, or when cont_on is set and no DXF
			// manager is given.
			if (!(contourLines || (cont_on && dxf == null)))
			{
				continue;
			}
			// Three swaps sort the vertices by falling height. For example, heights (3, 7, 5)
			// become (7, 3, 5) and then (7, 5, 3).
			if (height < height2)
			{
				double swapEast = e;
				e = e2;
				e2 = swapEast;
				double swapNorth = n;
				n = n2;
				n2 = swapNorth;
				float swapHeight = height;
				height = height2;
				height2 = swapHeight;
			}
			if (height < height3)
			{
				double swapEast = e;
				e = e3;
				e3 = swapEast;
				double swapNorth = n;
				n = n3;
				n3 = swapNorth;
				float swapHeight = height;
				height = height3;
				height3 = swapHeight;
			}
			if (height2 < height3)
			{
				double swapEast = e2;
				e2 = e3;
				e3 = swapEast;
				double swapNorth = n2;
				n2 = n3;
				n3 = swapNorth;
				float swapHeight = height2;
				height2 = height3;
				height3 = swapHeight;
			}
			if (height > maxHeight)
			{
				maxHeight = height;
			}
			if (height3 < minHeight)
			{
				minHeight = height3;
			}
			// Any zero-length side skips the triangle. This keeps the divisions by side lengths
			// below safe.
			double squared = (e - e2) * (e - e2) + (n - n2) * (n - n2);
			if (JaltaRa.SurveyMaths.iszero(squared))
			{
				continue;
			}
			side1 = Math.Sqrt(squared);
			squared = (e - e3) * (e - e3) + (n - n3) * (n - n3);
			if (JaltaRa.SurveyMaths.iszero(squared))
			{
				continue;
			}
			side2 = Math.Sqrt(squared);
			squared = (e3 - e2) * (e3 - e2) + (n3 - n2) * (n3 - n2);
			if (JaltaRa.SurveyMaths.iszero(squared))
			{
				continue;
			}
			side3 = Math.Sqrt(squared);
			slope3 = 0.0;
			slope2 = 0.0;
			slope1 = 0.0;
			int slopes = 0;
			if (!JaltaRa.SurveyMaths.iszero(side1))
			{
				slope1 = (height - height2) / side1;
				slopes++;
			}
			if (!JaltaRa.SurveyMaths.iszero(side2))
			{
				slope2 = (height - height3) / side2;
				slopes++;
			}
			if (!JaltaRa.SurveyMaths.iszero(side3))
			{
				slope3 = (height2 - height3) / side3;
				slopes++;
			}
			// Levels start at height minus modf(height, cont_min) and step down by cont_min.
			contour = height - JaltaRa.SurveyMaths.modf((double)height, cont_min);
			// Levels between the top and middle heights cut sides v1-v2 and v1-v3. For example, v1
			// at (0,0) height 10, v2 at (10,0) height 0 and level 7 give a point 3 along, at
			// (3,0). A level equal to a lower height stops the loop, so a zero slope is never
			// divided by.
			while (contour > height2 && slopes == 3)
			{
				along1 = (height - contour) / slope1;
				startEast = e - (e - e2) * along1 / side1;
				startNorth = n - (n - n2) * along1 / side1;
				along2 = (height - contour) / slope2;
				endEast = e - (e - e3) * along2 / side2;
				endNorth = n - (n - n3) * along2 / side2;
				segments += CreateContourEntity(sc, dxf, contour, startEast, startNorth, endEast, endNorth);
				contour -= cont_min;
			}
			// Levels between the middle and bottom heights cut sides v2-v3 and v1-v3.
			while (contour > height3 && slopes == 3)
			{
				along3 = (height2 - contour) / slope3;
				startEast = e2 - (e2 - e3) * along3 / side3;
				startNorth = n2 - (n2 - n3) * along3 / side3;
				along2 = (height - contour) / slope2;
				endEast = e - (e - e3) * along2 / side2;
				endNorth = n - (n - n3) * along2 / side2;
				segments += CreateContourEntity(sc, dxf, contour, startEast, startNorth, endEast, endNorth);
				contour -= cont_min;
			}
		}
	}

	/// <summary>
	/// A level is major when its modf remainder by cont_maj is within 0.0005 of 0 or of cont_maj.
	/// With DXF, only the DXF output is written. Otherwise a non-zero-length line is added to the
	/// matching layer and counted.
	/// </summary>
	private int CreateContourEntity(SmoothContours sc, DXFManager dxf, double cont, double es, double ns, double ef, double nf)
	{
		int result = 0;
		double remainder = Math.Abs(JaltaRa.SurveyMaths.modf(cont, cont_maj));
		bool major = JaltaRa.SurveyMaths.isequal(remainder, 0.0, 0.0005) || JaltaRa.SurveyMaths.isequal(remainder, cont_maj, 0.0005);
		if (dxf != null)
		{
			dxf.ContourLine(sc, major, cont, es, ns, ef, nf);
		}
		else
		{
			if (sc != null)
			{
				sc.AddContourSegment(major, cont, es, ns, ef, nf);
			}
			Entity entity = new DrawLine(_drawArea, es, ns, ef, nf);
			if (!JaltaRa.SurveyMaths.iszero(entity.GetLength()))
			{
				entity.Front = true;
				if (major)
				{
					majorLayer.AddEntityToEnd(entity);
				}
				else
				{
					minorLayer.AddEntityToEnd(entity);
				}
				result++;
			}
		}
		return result;
	}

	public static void swap(ref double x, ref double y)
	{
		double temp = x;
		x = y;
		y = temp;
	}

	/// <summary>
	/// Orders two values. For example, minmax(5, 3) gives min 3 and max 5.
	/// </summary>
	public static void minmax(double x, double y, ref double min, ref double max)
	{
		if (x < y)
		{
			min = x;
			max = y;
		}
		else
		{
			min = y;
			max = x;
		}
	}

	/// <summary>
	/// Removes triangles that have a vertex with no merged height, or that have zero plan area.
	/// Triangles failing IsValid are left in the list.
	/// </summary>
	public int RemoveDuplicateVolumeTriangles(System.Collections.ArrayList mergedVertexEdgeexData)
	{
		int result = 0;
		System.Collections.ArrayList validTriangles = new System.Collections.ArrayList();
		for (int i = 0; i < mergedVertexEdgeexData.Count; i++)
		{
			File_MCD.VertexEdge vertexEdge = (File_MCD.VertexEdge)mergedVertexEdgeexData[i];
			if (!vertexEdge.IsValid())
			{
				continue;
			}
			bool valid = false;
			File_MCD.TrianglePointHeight trianglePointHeight = _drawArea.MCDMng.GetTrianglePointHeight(vertexEdge.v[0]);
			File_MCD.TrianglePointHeight trianglePointHeight2 = _drawArea.MCDMng.GetTrianglePointHeight(vertexEdge.v[1]);
			File_MCD.TrianglePointHeight trianglePointHeight3 = _drawArea.MCDMng.GetTrianglePointHeight(vertexEdge.v[2]);
			if (trianglePointHeight3 != null && trianglePointHeight != null && trianglePointHeight2 != null)
			{
				File_MCD.tripointsall triangle = new File_MCD.tripointsall(trianglePointHeight, trianglePointHeight2, trianglePointHeight3, "ns");
				if (!JaltaRa.SurveyMaths.iszero(triangle.Area()))
				{
					validTriangles.Add(triangle);
					valid = true;
				}
			}
			if (!valid)
			{
				mergedVertexEdgeexData.RemoveAt(i);
				i--;
			}
		}
		return result;
	}

	/// <summary>
	/// Runs the cut and fill calculation over the merged triangle list into a new ten-entry array.
	/// </summary>
	public string[] VolumeCalcCutFill()
	{
		string[] results = new string[10];
		VolumeCalcCutFill(_drawArea.MCDMng.GetTriangleEdgeVertexList((string)null), ref results);
		return results;
	}

	/// <summary>
	/// Prunes the list, then pairs each triangle's natural and design versions and adds up cut and
	/// fill in VolumeManager. results is replaced by GetResults.
	/// </summary>
	public bool VolumeCalcCutFill(System.Collections.ArrayList mergedVertexEdgeexData, ref string[] results)
	{
		bool result = false;
		RemoveDuplicateVolumeTriangles(mergedVertexEdgeexData);
		VolTriList = new System.Collections.ArrayList();
		VolumeManager volumeManager = new VolumeManager(_drawArea);
		for (int i = 0; i < mergedVertexEdgeexData.Count; i++)
		{
			File_MCD.VertexEdge vertexEdge = (File_MCD.VertexEdge)mergedVertexEdgeexData[i];
			if (!vertexEdge.IsValid())
			{
				continue;
			}
			File_MCD.TrianglePointHeight trianglePointHeight = _drawArea.MCDMng.GetTrianglePointHeight(vertexEdge.v[0]);
			File_MCD.TrianglePointHeight trianglePointHeight2 = _drawArea.MCDMng.GetTrianglePointHeight(vertexEdge.v[1]);
			File_MCD.TrianglePointHeight trianglePointHeight3 = _drawArea.MCDMng.GetTrianglePointHeight(vertexEdge.v[2]);
			if (trianglePointHeight3 != null && trianglePointHeight != null && trianglePointHeight2 != null)
			{
				File_MCD.tripointsall natural = new File_MCD.tripointsall(trianglePointHeight, trianglePointHeight2, trianglePointHeight3, "ns");
				VolTriList.Add(natural);
				File_MCD.tripointsall design = new File_MCD.tripointsall(trianglePointHeight, trianglePointHeight2, trianglePointHeight3, "ds");
				VolTriList.Add(design);
				continue;
			}
			// Every valid triangle must have merged heights for all three points. Otherwise the
			// whole calculation stops with an exception.
			throw new Exception("Tri vertex missing. tri.VolumeCalcCutFill");
		}
		int k = 0;
		// Entries are read two at a time, natural then design, matching the order in which they
		// were added.
		while (k < VolTriList.Count)
		{
			File_MCD.tripointsall nsTri = (File_MCD.tripointsall)VolTriList[k++];
			File_MCD.tripointsall dsTri = (File_MCD.tripointsall)VolTriList[k++];
			if (nsTri.Overlaps(dsTri))
			{
				double nsNormalX = 0.0;
				double nsNormalY = 0.0;
				double nsNormalZ = 0.0;
				double dsNormalX = 0.0;
				double dsNormalY = 0.0;
				double dsNormalZ = 0.0;
				double nsConstant = 0.0;
				double dsConstant = 0.0;
				volumeManager.SetParentArea(nsTri.ae, nsTri.an, nsTri.be, nsTri.bn, nsTri.ce, nsTri.cn);
				// Each plane is stored as a normal from PlaneNormal plus a constant equal to the
				// normal dotted with vertex a.
				PlaneNormal(ref nsNormalX, ref nsNormalY, ref nsNormalZ, nsTri.be - nsTri.ae, nsTri.bn - nsTri.an, nsTri.bh - nsTri.ah, nsTri.ce - nsTri.ae, nsTri.cn - nsTri.an, nsTri.ch - nsTri.ah);
				nsConstant = nsNormalX * nsTri.ae + nsNormalY * nsTri.an + nsNormalZ * nsTri.ah;
				PlaneNormal(ref dsNormalX, ref dsNormalY, ref dsNormalZ, dsTri.be - dsTri.ae, dsTri.bn - dsTri.an, dsTri.bh - dsTri.ah, dsTri.ce - dsTri.ae, dsTri.cn - dsTri.an, dsTri.ch - dsTri.ah);
				dsConstant = dsNormalX * dsTri.ae + dsNormalY * dsTri.an + dsNormalZ * dsTri.ah;
				try
				{
					JaltaRa.GeneralMatrix intersection = JaltaRa.SurveyMaths.PlaneIntersect(ref nsNormalX, ref nsNormalY, ref nsNormalZ, ref nsConstant, ref dsNormalX, ref dsNormalY, ref dsNormalZ, ref dsConstant);
					JaltaRa.GeneralMatrix lineMatrix = new JaltaRa.GeneralMatrix(new double[][]
					{
						new double[] { nsTri.ae, nsTri.an, nsTri.ah },
						new double[] { nsTri.be, nsTri.bn, nsTri.bh },
						new double[] { intersection.GetElement(0, 0), intersection.GetElement(1, 0), intersection.GetElement(2, 0) },
						new double[] { dsNormalX, dsNormalY, dsNormalZ }
					});
					// For each side (AB, then AC with row 1 set to c, then BC with row 0 set to
					// b), a point is computed from the plane intersection and ThreeDLineIntersect.
					// The side is flagged when that point's height lies between the side's end
					// heights.
					double len = JaltaRa.SurveyMaths.ThreeDLineIntersect(lineMatrix);
					double abEast = intersection.GetElement(0, 0) - len * dsNormalX;
					double abNorth = intersection.GetElement(1, 0) - len * dsNormalY;
					double abHeight = intersection.GetElement(2, 0) - len * dsNormalZ;
					bool onAB = false;
					if ((JaltaRa.SurveyMaths.ispointgreaterthanorequalto(abHeight, nsTri.ah) && JaltaRa.SurveyMaths.ispointgreaterthanorequalto(nsTri.bh, abHeight)) || (JaltaRa.SurveyMaths.ispointgreaterthanorequalto(nsTri.ah, abHeight) && JaltaRa.SurveyMaths.ispointgreaterthanorequalto(abHeight, nsTri.bh)))
					{
						onAB = true;
					}
					lineMatrix.SetElement(1, 0, nsTri.ce);
					lineMatrix.SetElement(1, 1, nsTri.cn);
					lineMatrix.SetElement(1, 2, nsTri.ch);
					len = JaltaRa.SurveyMaths.ThreeDLineIntersect(lineMatrix);
					double acEast = intersection.GetElement(0, 0) - len * dsNormalX;
					double acNorth = intersection.GetElement(1, 0) - len * dsNormalY;
					double acHeight = intersection.GetElement(2, 0) - len * dsNormalZ;
					bool onAC = false;
					if ((JaltaRa.SurveyMaths.ispointgreaterthanorequalto(acHeight, nsTri.ah) && JaltaRa.SurveyMaths.ispointgreaterthanorequalto(nsTri.ch, acHeight)) || (JaltaRa.SurveyMaths.ispointgreaterthanorequalto(nsTri.ah, acHeight) && JaltaRa.SurveyMaths.ispointgreaterthanorequalto(acHeight, nsTri.ch)))
					{
						onAC = true;
					}
					lineMatrix.SetElement(0, 0, nsTri.be);
					lineMatrix.SetElement(0, 1, nsTri.bn);
					lineMatrix.SetElement(0, 2, nsTri.bh);
					len = JaltaRa.SurveyMaths.ThreeDLineIntersect(lineMatrix);
					double bcEast = intersection.GetElement(0, 0) - len * dsNormalX;
					double bcNorth = intersection.GetElement(1, 0) - len * dsNormalY;
					double bcHeight = intersection.GetElement(2, 0) - len * dsNormalZ;
					bool onBC = false;
					if ((JaltaRa.SurveyMaths.ispointgreaterthanorequalto(bcHeight, nsTri.bh) && JaltaRa.SurveyMaths.ispointgreaterthanorequalto(nsTri.ch, bcHeight)) || (JaltaRa.SurveyMaths.ispointgreaterthanorequalto(nsTri.bh, bcHeight) && JaltaRa.SurveyMaths.ispointgreaterthanorequalto(bcHeight, nsTri.ch)))
					{
						onBC = true;
					}
					// The flagged sides choose the split. The crossing line cuts off one corner
					// triangle, and the remaining quadrilateral is split into two triangles.
					// Crossing points carry the same height for both surfaces because they meet
					// there.
					if (onAB && onAC)
					{
						volumeManager.CalculateVolume(nsTri.ae, nsTri.an, nsTri.ah, dsTri.ah, abEast, abNorth, abHeight, abHeight, acEast, acNorth, acHeight, acHeight);
						volumeManager.CalculateVolume(nsTri.be, nsTri.bn, nsTri.bh, dsTri.bh, abEast, abNorth, abHeight, abHeight, acEast, acNorth, acHeight, acHeight);
						volumeManager.CalculateVolume(nsTri.be, nsTri.bn, nsTri.bh, dsTri.bh, nsTri.ce, nsTri.cn, nsTri.ch, dsTri.ch, acEast, acNorth, acHeight, acHeight);
					}
					else if (onAB && onBC)
					{
						volumeManager.CalculateVolume(nsTri.be, nsTri.bn, nsTri.bh, dsTri.bh, abEast, abNorth, abHeight, abHeight, bcEast, bcNorth, bcHeight, bcHeight);
						volumeManager.CalculateVolume(nsTri.ae, nsTri.an, nsTri.ah, dsTri.ah, abEast, abNorth, abHeight, abHeight, bcEast, bcNorth, bcHeight, bcHeight);
						volumeManager.CalculateVolume(nsTri.ae, nsTri.an, nsTri.ah, dsTri.ah, nsTri.ce, nsTri.cn, nsTri.ch, dsTri.ch, bcEast, bcNorth, bcHeight, bcHeight);
					}
					else
					{
						// Any other combination is treated as the cut crossing AC and BC.
						volumeManager.CalculateVolume(nsTri.ce, nsTri.cn, nsTri.ch, dsTri.ch, acEast, acNorth, acHeight, acHeight, bcEast, bcNorth, bcHeight, bcHeight);
						volumeManager.CalculateVolume(nsTri.be, nsTri.bn, nsTri.bh, dsTri.bh, acEast, acNorth, acHeight, acHeight, bcEast, bcNorth, bcHeight, bcHeight);
						volumeManager.CalculateVolume(nsTri.be, nsTri.bn, nsTri.bh, dsTri.bh, nsTri.ae, nsTri.an, nsTri.ah, dsTri.ah, acEast, acNorth, acHeight, acHeight);
					}
				}
				catch
				{
					// When the plane maths throws, the triangle is rejected and both versions are
					// dumped.
					volumeManager.RejectTriangle();
					nsTri.Dump();
					dsTri.Dump();
				}
				continue;
			}
			// When Overlaps returns false, the whole triangle is one prism between the two
			// surfaces.
			volumeManager.SetParentArea(nsTri.ae, nsTri.an, nsTri.be, nsTri.bn, nsTri.ce, nsTri.cn);
			volumeManager.CalculateVolume(nsTri.ae, nsTri.an, nsTri.ah, dsTri.ah, nsTri.be, nsTri.bn, nsTri.bh, dsTri.bh, nsTri.ce, nsTri.cn, nsTri.ch, dsTri.ch);
		}
		results = volumeManager.GetResults();
		return result;
	}

	/// <summary>
	/// Solves the plane nx·e + ny·n + nz·h = k for h. For example, normal (0, 0, 1) with k = 7
	/// gives 7. nz must not be zero.
	/// </summary>
	public static double planeheight(double e, double n, double nx, double ny, double nz, double k)
	{
		return (k - e * nx - n * ny) / nz;
	}

	/// <summary>
	/// Sets (nx, ny, nz) to the cross product a × b. For example, a = (1, 0, 0) and b = (0, 1, 0)
	/// give (0, 0, 1).
	/// </summary>
	public static void PlaneNormal(ref double nx, ref double ny, ref double nz, double ax, double ay, double az, double bx, double by, double bz)
	{
		nx = ay * bz - az * by;
		ny = az * bx - ax * bz;
		nz = ax * by - ay * bx;
	}
}
