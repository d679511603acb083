/*
 * Holds one triangulated surface: display settings, a list of deleted triangles, and working lists
 * of point numbers, triangles, break lines and boundary points. The working lists start null and
 * are created by ClearTriangles(true), which Clear and LoadFromExternalSurface call;
 * AddFastTrianglePoint and the boundary-point methods need them to exist first.
 * UpdateExternalSurface copies the working points and triangles into the Pnts and Faces arrays for
 * XML storage. LoadFromExternalSurface rebuilds the working lists from those arrays.
 * RemoveDeletedTriangles then clears the triangles recorded in TrianglesDeleted.
 * RenameSurfacePoints changes one point number in every store at once, so the stores stay in step.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using CommonSettings;
using Base;
using JaltaRa;

namespace File_MCD
{
	/// <summary>
	/// XmlSerializer writes the public XmlAttribute fields as attributes of a Surface element,
	/// along with TrianglesDeleted, Pnts and Faces; the private lists are not written and must be
	/// rebuilt after loading.
	/// </summary>
	[XmlRootAttribute("Surface")]
	[Serializable()]
	public class MCSurface: IDisposable
	{
		#region "Attributes"
		[XmlAttribute]
		public int Key = 0;

		[XmlAttribute]
		public string Name;

		[XmlAttribute]
		public string UserName;

		[XmlAttribute]
		public string SelectionData;

		[XmlAttribute]
		public string BoundaryData;

		[XmlAttribute]
		public bool BoundaryFlag = false;

		[XmlAttribute]
		public bool InUse = false;

		[XmlAttribute]
		public bool AllData = false;

		[XmlAttribute]
		public bool ExternalSource = false;

		[XmlAttribute]
		public int MajorContourColour = 0;

		[XmlAttribute]
		public int MinorContourColour = 0;

		[XmlAttribute]
		public int TriangleColour = 0;

		[XmlAttribute]
		public bool DrawContours = true;

		[XmlAttribute]
		public bool DrawTriangles = true;

		/// <summary>
		/// The step string methods divide these by 1000 for display, so 1000 shows as 1.000 and
		/// 5000 as 5.000.
		/// </summary>
		[XmlAttribute]
		public int MinorContourStep = 1000;

		[XmlAttribute]
		public int MajorContourStep = 5000;

		private LX.P[] pntsField;

		private LX.F[] facesField;


		/// <summary>
		/// Each entry holds three point numbers, read back as Key01 to Key03. AddDeletedTriangle
		/// skips duplicates, but ResetDeletedTriangles(DataTable) and the XML loader add entries
		/// without that check.
		/// </summary>
		[XmlArray("TrianglesDeleted")]
		[XmlArrayItem("TriangleDeleted", typeof(TriangleDeleted))]
		public ArrayList TrianglesDeleted = new ArrayList();
		/// <summary>
		/// Holds VertexEdge objects. RemoveTriangle and ClearDeletedTriangles clear entries in
		/// place rather than removing them, so indexes into the list stay stable.
		/// </summary>
		private ArrayList triangleEdgeVertexList = null;  
		/// <summary>
		/// Boxed uint point numbers; may be unsorted and hold duplicates until GetTrianglePoints
		/// sorts them and drops the repeats.
		/// </summary>
		private ArrayList trianglePoints = null;  
		private ArrayList breakLines = null;
		private TriangleDataManager triangleBoundaryPoints;
 
		private bool saveDrawContours = false;
		private bool saveDrawTriangles = false;
		/// <summary>
		/// True only while trianglePoints is sorted with no repeats. Adds and renames reset it so
		/// the next GetTrianglePoints sorts again.
		/// </summary>
		private bool pointsSorted = false;

		#endregion

		#region "Accessors"
		
		[XmlArrayItem("P")]
		public LX.P[] Pnts
		{
			get { return pntsField; }
			set { pntsField = value; }
		}

		[XmlElement("F")]
		public LX.F[] Faces
		{
			get { return facesField; }
			set { facesField = value; }
		}

		#endregion

		#region "Constructor"

		public MCSurface()
		{
		}

		/// <summary>
		/// Colours go through SetColourData, so a colours array with fewer than three entries
		/// leaves all three colours at 0.
		/// </summary>
		public MCSurface(int key, string surfaceName, string userName, 
			int[] colors, int minStep, int majStep, bool drawC, bool drawT)
		{
			Key = key;
			Name = surfaceName;
			UserName = userName;
			SetColourData(colors);
			MinorContourStep = minStep;
			MajorContourStep = majStep;
			DrawContours = drawC;
			DrawTriangles = drawT;
		}
		#endregion
 

		#region "IDisposable Members"
		/// <summary>
		/// Passing false does nothing; true empties the working lists the same way as Dispose().
		/// </summary>
		public void Dispose(bool dispose)
		{
			if (dispose)
				Dispose();
		}

		/// <summary>
		/// Empties only lists that already exist and creates none, so the surface can still be
		/// reused after this call.
		/// </summary>
		public void Dispose()
		{
			ClearTriangles(false); // Destroy the variable lists.
		}

		#endregion

		public void ClearTriangles()
		{
			ClearTriangles(true);
		}

		public void ClearDeletedTriangles()
		{
			if (TrianglesDeleted != null)
				TrianglesDeleted.Clear();
		}

		public void ClearExternalTriangles()
		{
			pntsField = null;
			facesField = null;
		}

		/// <summary>
		/// With create true, any missing list is first allocated (capacity 256) so later Add calls
		/// work. With create false, missing lists stay null and only existing ones are emptied.
		/// </summary>
		public void ClearTriangles(bool create)
		{
			if (triangleEdgeVertexList == null && create)
				triangleEdgeVertexList = new ArrayList(256);

			if (triangleEdgeVertexList != null)
				triangleEdgeVertexList.Clear();
			

			if (breakLines == null && create)
				breakLines = new ArrayList(256);

			if (breakLines != null)
				breakLines.Clear();
			

			if (trianglePoints == null && create)
				trianglePoints = new ArrayList(256);

			if (trianglePoints != null)
				trianglePoints.Clear();

			if (triangleBoundaryPoints == null && create)
				triangleBoundaryPoints = new TriangleDataManager();

			if (triangleBoundaryPoints != null)
				triangleBoundaryPoints.Clear();
		}

		/// <summary>
		/// Uses ClearTriangles(false), so a surface whose lists were never created still has null
		/// lists afterwards.
		/// </summary>
		public void NewDocument()
		{
			ClearTriangles(false);
			
			SelectionData = "New";
			InUse = false;
			ExternalSource = false;
		}

		public bool IsBoundarySet()
		{
			return (BoundaryFlag && !String.IsNullOrEmpty(BoundaryData));
		}

		/// <summary>
		/// Unlike NewDocument, this creates any missing lists, so points can be added right after
		/// it.
		/// </summary>
		public void Clear()
		{
			Name = "";
			UserName = "";
			SelectionData = "";
			InUse = false;
			ExternalSource = false;
			ClearTriangles();
		}

		public void SaveDrawSettings()
		{
			saveDrawContours = DrawContours;
			saveDrawTriangles = DrawTriangles;
		}

		/// <summary>
		/// If SaveDrawSettings was never called, both flags become false, the default of the saved
		/// fields.
		/// </summary>
		public void RestoreDrawSettings()
		{
			DrawContours = saveDrawContours;
			DrawTriangles = saveDrawTriangles;
		}

		/// <summary>
		/// trianglePoints must exist first (see ClearTriangles(true)). Adding marks the list
		/// unsorted, whatever its previous state.
		/// </summary>
		public void AddFastTrianglePoint(uint data)
		{
			if (pointsSorted)
				pointsSorted = false;
				
			trianglePoints.Add(data);
		}

		/// <summary>
		/// IsEqual decides which entries count as duplicates; a triangle that is already listed is
		/// not added again.
		/// </summary>
		public void AddDeletedTriangle(uint[] data)
		{
			bool exists = false;

			if (TrianglesDeleted.Count > 0)
			{
				foreach (Object deletedTriangle in TrianglesDeleted)
				{
					if (((TriangleDeleted) deletedTriangle).IsEqual(data))
					{
						exists = true;
						break;
					}
				}
			}

			if (!exists)
				TrianglesDeleted.Add(new TriangleDeleted(data));
		}

		/// <summary>
		/// Each pass finds the first matching entry and removes it after the foreach loop has
		/// ended, so the list is never changed during enumeration. The loop repeats until no match
		/// is left, which removes every duplicate.
		/// </summary>
		public void RemoveDeletedTriangle(uint[] data)
		{
			if (TrianglesDeleted.Count > 0)
			{
				while (true)
				{
					bool exists = false;
					int j = 0;

					foreach (Object deletedTriangle in TrianglesDeleted)
					{
						if (((TriangleDeleted) deletedTriangle).IsEqual(data))
						{
							exists = true;
							break;
						}
						j++;
					}
					if (exists == false)
						break;

					TrianglesDeleted.RemoveAt(j);
				}
			}
		}

		/// <summary>
		/// Needs triangleBoundaryPoints to exist, which takes ClearTriangles(true) or Clear first.
		/// </summary>
		public bool HasTriangleBoundaryPoint(uint ptno)
		{
			return triangleBoundaryPoints.HasTrianglePoint(ptno);
		}

		public void AddTriangleBoundaryPoint(TrianglePointHeight pointHeight)
		{
			triangleBoundaryPoints.AddTrianglePointHeight(pointHeight);
		}

		public ArrayList GetTriangleEdgeVertexList()
		{
			return triangleEdgeVertexList;
		}

		public ArrayList GetBreakLines()
		{
			return breakLines;
		}

		/// <summary>
		/// The flag is not read. Resetting pointsSorted forces a fresh sort and duplicate removal
		/// on every call.
		/// </summary>
		public ArrayList GetTrianglePoints(bool sort)
		{
			pointsSorted = false;
			return GetTrianglePoints();
		}

		public ArrayList GetTrianglePoints()
		{
			if (trianglePoints == null)
				return new ArrayList();

			// Sorting puts equal numbers next to each other, so one pass drops the repeats. For
			// example, [7,3,7,5] sorts to [3,5,7,7] and ends as [3,5,7].
			if (trianglePoints.Count > 1 && !pointsSorted)
			{
				pointsSorted = true;

				trianglePoints.Sort();  // for fast comparison, don't use the MCFilePoint method.

				for (int i = 0; i < (trianglePoints.Count - 1); i++)
				{
					if (((uint) trianglePoints[i]) == ((uint) trianglePoints[i+1]))
					{
						trianglePoints.RemoveAt(i + 1);
						// Stepping back re-checks the same index against the element that just
						// moved into the next slot, so runs of three or more collapse too.
						i--;
					}
				}
			}

			return trianglePoints;
		}

		/// <summary>
		/// Produces one line for each triangle whose three v entries are all non-zero, ending in a
		/// tab and false, and then one line for each deleted triangle, ending in true.
		/// </summary>
		public string GetTriangleDisplayData()
		{
			StringBuilder sb = new StringBuilder();

			if (triangleEdgeVertexList != null)
			{
				foreach (VertexEdge e in triangleEdgeVertexList)
				{
					if (e.v[0] != 0 && e.v[1] != 0 && e.v[2] != 0)
					{
						sb.Append(e.GetVertexString());
						sb.Append("\tfalse\r\n");
					}
				}
			}

			if (TrianglesDeleted != null)
			{
				foreach (TriangleDeleted e in TrianglesDeleted)
				{
					sb.Append(e.ToString());
					sb.Append("\ttrue\r\n");
				}
			}

			return sb.ToString();
		}

		#region "External Format"

		/// <summary>
		/// Wraps the Faces array in a one-element array without copying it, so changes through the
		/// result reach this surface.
		/// </summary>
		public LX.Faces[] GetFaces()
		{
			LX.Faces[] f = new LX.Faces[1];
			LX.Faces f1 = new LX.Faces();
			f[0] = f1;
			f1.F = Faces;
			return f;
		}

		#endregion

		#region "Delete Surface Triangles that are in Table"
		/// <summary>
		/// Rebuilds the deleted list from the table. It takes each row that is not in the Deleted
		/// state and whose Table.Deleted value is a bool true. A DBNull value has another type, so
		/// that row is skipped.
		/// </summary>
		public void ResetDeletedTriangles(DataTable data)
		{
			TrianglesDeleted.Clear();

			foreach (DataRow row in data.Rows)
			{
				if (row.RowState != DataRowState.Deleted)
				{
					if ((row["Table.Deleted"] != null) && 
						(row["Table.Deleted"].GetType() == typeof(bool)))
					{
						if ((bool) row["Table.Deleted"])
						{
							string path = row["Table.Points"].ToString();
							TrianglesDeleted.Add(new TriangleDeleted(path));
						}
					}
				}
			}
		}

		#endregion

		#region "Triangle Boundary And Height Points"

		/// <summary>
		/// Adds 1000 to the number the manager returns; for example, 42 gives 1042.
		/// </summary>
		public uint GetNextBoundaryPointNumber(uint lastPt)
		{
			return triangleBoundaryPoints.NextNewTrianglePointNumber(lastPt) + 1000;
		}

		public System.Collections.Generic.Dictionary<uint, TrianglePointHeight> GetTriangleBoundaryPoints()
		{
			return triangleBoundaryPoints.GetPointDictionary();
		}

		public TriangleDataManager GetTriangleBoundaryPointManager()
		{
			return triangleBoundaryPoints;
		}
		#endregion

		public void UpdateExternalSurface(MCD mcd, CurrentSettings pgmset)
		{
			// Sorting first makes the Pnts array come out ascending, with no repeated point
			// numbers.
			GetTrianglePoints(true);  // sort.

			// If either list is empty, Pnts and Faces keep whatever they held before.
			if (trianglePoints != null && trianglePoints.Count > 0 && 
				triangleEdgeVertexList != null && triangleEdgeVertexList.Count > 0)
			{
				int j = 0;

				// The array has one slot per point. A point that GetFilePoint cannot find is left
				// out, and the array is then trimmed to the points found.
				pntsField = new LX.P[trianglePoints.Count];

				foreach (uint k in trianglePoints)
				{
					LX.P pnt = new LX.P();
					pnt.id = k.ToString(); 

					MCfilept fpoint = mcd.GetFilePoint(k);
						
					if (fpoint != null)
					{
						pnt.Text = fpoint.GetXMLCoordText(pgmset);
						pntsField[j++] = pnt;
					}
				}

				Array.Resize(ref pntsField, j);

				ArrayList list = new ArrayList();
				
				j = 0;
				// Each triangle with three non-zero v entries becomes the text "a b c"; for
				// example, {4,9,12} gives "4 9 12". LoadFromExternalSurface splits on spaces and
				// commas, so it reads this form back.
				foreach (VertexEdge v in triangleEdgeVertexList)
				{
					if (v.v[0] != 0 && v.v[1] != 0 && v.v[2] != 0)
					{
						list.Add(v.v[0].ToString() + " " + v.v[1].ToString() + " " + v.v[2].ToString());
					}
				}

				j = 0;
				facesField = new LX.F[list.Count];

				foreach (string tri in list)
				{
					LX.F face = new LX.F();
					face.Text = new string[] { tri };
					facesField[j++] = face;
				}
			}
		}

		/// <summary>
		/// With no stored points or faces, the current lists are kept and only re-sorted.
		/// </summary>
		public void LoadFromExternalSurface()
		{
			if (pntsField == null || pntsField.Length == 0 ||
				facesField == null || facesField.Length == 0)
			{
				GetTrianglePoints(true);
				return;
			}

			double pointNumber = 0.0;

			int j = 0;

			// Creates and empties every working list before it is filled; AddFastTrianglePoint
			// fails without this.
			ClearTriangles(true);

			for (int i = 0; i < pntsField.Length; i++)
			{
				// Point numbers are parsed as doubles and then cut to uint. For example, "12.0"
				// becomes 12. Ids that do not parse are skipped.
				if (double.TryParse(pntsField[i].id, out pointNumber))
					AddFastTrianglePoint((uint)pointNumber);
			}

			for (int i=0; i<facesField.Length; i++)
			{
				LX.F f = facesField[i];
				VertexEdge ve = new VertexEdge();

				if (f.Text != null && f.Text.Length != 0 && !String.IsNullOrEmpty(f.Text[0]))
				{
					string[] strings = StringTools.StringToCleanStringArray(f.Text[0], new char[] { ' ', ',' });

					j = 0;
					
					foreach (string str in strings)
					{
						// Fills at most ve.v.Length entries. Extra numbers are ignored, and text
						// that does not parse is skipped without using a slot.
						if (j < ve.v.Length)
						{
							if (double.TryParse(str, out pointNumber))
							{
								ve.v[j] = (uint)pointNumber;
								j++;
							}
						}
					}
				}

				// A VertexEdge is added for every face, even one with empty text, so the list
				// keeps one entry per face.
				triangleEdgeVertexList.Add(ve);
			}

			GetTrianglePoints(true);
		}

		/// <summary>
		/// Runs two passes. The first keeps only the triangles listed in Faces, and the second
		/// clears the triangles recorded in TrianglesDeleted.
		/// </summary>
		public void RemoveDeletedTriangles()
		{
			if (triangleEdgeVertexList == null)
				return;

			if (ExternalSource && 
				facesField != null && facesField.Length > 0)
			{
				// All parsed numbers go into one flat array, and slots left unfilled stay 0. The
				// triples line up with the faces only when each face text yields exactly three
				// numbers.
				uint[] deletedTriangleVertexes = new uint[facesField.Length * 3];
				double pointNumber = 0;
				int j = 0;

				for (int i=0; i<facesField.Length; i++)
				{
					LX.F f = facesField[i];

					if (f.Text != null && f.Text.Length != 0 && !String.IsNullOrEmpty(f.Text[0]))
					{
						string[] strings = StringTools.StringToCleanStringArray(f.Text[0], new char[] { ' ', ',' });

						foreach (string str in strings)
						{
							if (j < deletedTriangleVertexes.Length)
							{
								{
									if (double.TryParse(str, out pointNumber))
										deletedTriangleVertexes[j++] = (uint)pointNumber;
								}
							}
						}
					}
				}

				// With false, a triangle is cleared when it does NOT match any triple, so only
				// triangles present in Faces survive.
				ClearDeletedTriangles(deletedTriangleVertexes, false);
			}

			if (TrianglesDeleted != null && TrianglesDeleted.Count > 0)
			{
				uint[] deletedTriangleVertexes = new uint[TrianglesDeleted.Count * 3];
				int i = 0;

				foreach (TriangleDeleted tri in TrianglesDeleted)
				{
					deletedTriangleVertexes[i++] = tri.Key01;
					deletedTriangleVertexes[i++] = tri.Key02;
					deletedTriangleVertexes[i++] = tri.Key03;
				}

				// With true, a triangle is cleared when it matches a deleted triple.
				ClearDeletedTriangles(deletedTriangleVertexes, true);
			}
		}

		/// <summary>
		/// Only empties the record; triangles already cleared from the working list are not
		/// restored here.
		/// </summary>
		public void ResetDeletedTriangles()
		{
			if (TrianglesDeleted != null && TrianglesDeleted.Count > 0)
			{
				// for an add button, call this.
				TrianglesDeleted.Clear();
			}
		}

		/// <summary>
		/// Expects a non-null triangleEdgeVertexList and a length that is a multiple of three. Each
		/// group of three is checked against every triangle with Contains.
		/// </summary>
		private void ClearDeletedTriangles(uint[] vertexs, bool deleteVertex)
		{
			if (vertexs == null || vertexs.Length == 0)
				return;

			for (int i = 0; i < triangleEdgeVertexList.Count; i++)
			{
				VertexEdge ver = (VertexEdge) triangleEdgeVertexList[i];

				bool found = false;

				for (int j = 0; j < vertexs.Length; j += 3)
				{
					if (ver.Contains(vertexs[j], vertexs[j+1], vertexs[j+2]))
					{
						found = true;
						break;
					}
				}

				// The triangle is cleared when its match result equals deleteVertex. Its
				// neighbours on all three sides then have the shared side reset, so edge lines get
				// drawn there.
				if ((found && deleteVertex) || (!found && !deleteVertex))
				{
					uint[] edges = ver.GetEdges();
					uint[] verts = ver.GetVertexs();

					ver.Clear();  // erases the drawing data.

					// Reset the edges.

					// is there a triangle next door? reset it.
					ResetEdges(edges[0], verts[0], verts[1]);
					ResetEdges(edges[1], verts[1], verts[2]);
					ResetEdges(edges[2], verts[2], verts[0]);
				}
			}
		}

		/// <summary>
		/// Returns null when no triangle list exists, and an empty list when there is no open side.
		/// </summary>
		public ArrayList GetEdgeLineList()
		{
			if (triangleEdgeVertexList == null)
				return null;

			ArrayList edgeLineList = new ArrayList();
			TriangleLine ln = null;

			// Get the array list of vertexes to draw.

			for (int i = 0; i < triangleEdgeVertexList.Count; i++)
			{
				VertexEdge v = (VertexEdge) triangleEdgeVertexList[i];

				if (v.IsEdge() && v.IsValid())
				{
					for (int j = 0; j < 3; j++)
					{
						uint pt1 = v.v[j];
						uint pt2 = v.v[0];

						if (j < 2)
							pt2 = v.v[j + 1];

						if (v.e[j] == 0)  // no triangle connected on edge.
						{
							ln = new TriangleLine(pt1, pt2);
							edgeLineList.Add(ln);
						}
					}
				}
			}

			return edgeLineList;
		}


		public void ResetTriangleEdges()
		{
		}

		/// <summary>
		/// ptnos needs at least three entries; the match itself is decided by VertexEdge.Contains.
		/// </summary>
		public bool FindTriangle(uint[] ptnos)
		{
			if (triangleEdgeVertexList == null)
				return false;

			// Does this ptno belong to a triangle vertex?

			for (int i=0; i<triangleEdgeVertexList.Count; i++)
			{
				VertexEdge ver = (VertexEdge) triangleEdgeVertexList[i];

				if (ver.Contains(ptnos[0], ptnos[1], ptnos[2]))
					return true;
			}
			return false;
		}

		public bool RemoveTriangle(uint[] ptnos)
		{
			// The triangle is recorded as deleted before the search, so it is recorded even when
			// no matching triangle is found or the list is null.
			AddDeletedTriangle(ptnos);

			if (triangleEdgeVertexList == null)
				return false;

			// Does this ptno belong to a triangle vertex?

			for (int i=0; i<triangleEdgeVertexList.Count; i++)
			{
				VertexEdge ver = (VertexEdge) triangleEdgeVertexList[i];

				if (ver.Contains(ptnos[0], ptnos[1], ptnos[2]))
				{
					uint[] edges = ver.GetEdges();
					uint[] verts = ver.GetVertexs();

					ver.Clear();  // erases the drawing data.

					// Reset the edges.

					// is there a triangle next door? reset it.
					ResetEdges(edges[0], verts[0], verts[1]);
					ResetEdges(edges[1], verts[1], verts[2]);
					ResetEdges(edges[2], verts[2], verts[0]);

					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// An edge value of 0 means there is no neighbour, so nothing is done. Otherwise the scan
		/// zeroes e on the side joining fr and to, in either direction.
		/// </summary>
		public void ResetEdges(uint edge, uint fr, uint to)
		{
			if (triangleEdgeVertexList == null || edge == 0)
				return;

			for (int i = 0; i < triangleEdgeVertexList.Count; i++)
			{
				VertexEdge ver = (VertexEdge) triangleEdgeVertexList[i];
				bool found = false;
				for (int j = 0; j < ver.e.Length; j++)
				{
					int v1 = j;
					int v2 = j + 1;
					if (v1 == 2) v2 = 0;

					if ((ver.v[v1] == fr && ver.v[v2] == to) ||
						(ver.v[v1] == to && ver.v[v2] == fr))
					{
						ver.e[j] = 0;
						found = true;
						break;
					}
				}
				// Stops at the first triangle that has a matching side; later triangles with the
				// same side keep their e value.
				if (found)
					break;	
			}
		}

		public void RenameSurfacePoints(string oldName, string newName)
		{
			uint ptold = 0;
			uint ptnew = 0;
			bool numChange = false;

			if (UInt32.TryParse(oldName, out ptold))
			{
				if (UInt32.TryParse(newName, out ptnew))
				{
					numChange = true;
				}
			}

			// Both names must parse as unsigned numbers and be non-zero; otherwise nothing is
			// renamed.
			if (numChange && ptold != 0 && ptnew != 0)
			{

				if (TrianglesDeleted != null && TrianglesDeleted.Count > 0)
				{
					for (int i=0; i<TrianglesDeleted.Count; i++)
					{
						((TriangleDeleted)TrianglesDeleted[i]).RenamePoint(ptold, ptnew);
					}
				}

				// In Pnts, only pntRef and name are compared and replaced.
				if (pntsField != null && pntsField.Length > 0)
				{
					for (int i=0; i<pntsField.Length; i++)
					{
						LX.P pnt = pntsField[i];

						String t = pnt.pntRef;

						if (!string.IsNullOrEmpty(t))
						{
							uint pv = 0;
							if (uint.TryParse(t, out pv))
							{
								if (pv == ptold)
									pnt.pntRef = ptnew.ToString();
							}
						}

						t = pnt.name;

						if (!string.IsNullOrEmpty(t))
						{
							uint pv = 0;
							if (uint.TryParse(t, out pv))
							{
								if (pv == ptold)
									pnt.name = ptnew.ToString();
							}
						}

					}
				}

				if (triangleEdgeVertexList != null && triangleEdgeVertexList.Count > 0)
				{
					for (int i=0; i<triangleEdgeVertexList.Count; i++)
					{
						((VertexEdge) triangleEdgeVertexList[i]).RenamePoint(ptold, ptnew);
					}
				}
				
				if (trianglePoints != null && trianglePoints.Count > 0)
				{
					for (int i=0; i<trianglePoints.Count; i++)
					{
						if (((uint) trianglePoints[i]) == ptold)
						{
							trianglePoints[i] = ptnew;
							pointsSorted = false;
						}
					}
				}

				if (breakLines != null && breakLines.Count > 0)
				{
					for (int i=0; i<breakLines.Count; i++)
					{
						((TriangleLine) breakLines[i]).RenamePoint(ptold, ptnew);
					}
				}

				triangleBoundaryPoints.RenameSurfacePoints(ptold, ptnew);

				// Sorts again and drops repeats. If the new number was already present, for
				// example renaming 12 to 15 when 15 exists, a single 15 is left.
				GetTrianglePoints();  // force a resort.
			}
		}

		/// <summary>
		/// TrianglesDeleted and triangleEdgeVertexList are assigned by reference, so both surfaces
		/// share those lists afterwards. Points, break lines, boundary points, Pnts and Faces are
		/// not copied.
		/// </summary>
		public void CopyTo(MCSurface data)
		{
			data.Key = Key;
			data.Name = Name;
			data.UserName = UserName;
			data.BoundaryFlag = BoundaryFlag;
			data.AllData = AllData;
			data.SelectionData = SelectionData;
			data.BoundaryData = BoundaryData;
			data.InUse = InUse;
			data.ExternalSource = ExternalSource;
			data.TrianglesDeleted = TrianglesDeleted;
			data.triangleEdgeVertexList = triangleEdgeVertexList;
			data.MajorContourColour = MajorContourColour;
			data.MinorContourColour = MinorContourColour;
			data.TriangleColour = TriangleColour;
			data.MinorContourStep = MinorContourStep;
			data.MajorContourStep = MajorContourStep;
			data.DrawContours = DrawContours;
			data.DrawTriangles = DrawTriangles;
		}

		/// <summary>
		/// A surface is valid if at least one of Name and UserName is non-empty.
		/// </summary>
		public bool IsValidName()
		{
			 if (String.IsNullOrEmpty(Name) && String.IsNullOrEmpty(UserName))
				 return false;
			
			return true;
		}

		public override string ToString()
		{
			return Name;
		}

		public string GetDisplayData()
		{
			return	Name + "\t" + 
					UserName + "\r\n";
		}

		/// <summary>
		/// Needs at least three entries, in the order major, minor, triangle; a shorter array
		/// changes nothing.
		/// </summary>
		public void SetColourData(int[] colors)
		{
			if (colors.Length > 2)
			{
				MajorContourColour = colors[0];
				MinorContourColour = colors[1];
				TriangleColour = colors[2];
			}
		}

		public int[] GetColorData()
		{
			return new int[] {	MajorContourColour, 
										MinorContourColour, 
										TriangleColour};
		}

		/// <summary>
		/// Width 3 never pads, because F3 output is always longer; for example, 5000 gives 5.000
		/// where the culture uses a point.
		/// </summary>
		public string GetMajorContourStepString()
		{
			return string.Format("{0,3:F3}", MajorContourStep / 1000.0);
		}

		public string GetMinorContourStepString()
		{
			return string.Format("{0,3:F3}",MinorContourStep / 1000.0);
		}

		/// <summary>
		/// allowResetDeleted comes back true only when the deleted list has entries. The first
		/// line's text depends on InUse, and each further line is added only when its condition
		/// holds.
		/// </summary>
		public string GetStatistics(ref bool allowResetDeleted)
		{
			allowResetDeleted = false;

			string deleted = "";

			if (TrianglesDeleted != null && TrianglesDeleted.Count > 0)
			{
				deleted = TrianglesDeleted.Count.ToString();
				allowResetDeleted = true;
			}

			StringBuilder sb = new StringBuilder();

			if (InUse == false)
			{
				sb.Append(string.Format(Platform.GetString("Surface.Statistics.1000.Text"), Name));
			}
			else
			{
				sb.Append(string.Format(Platform.GetString("Surface.Statistics.1005.Text"), Name));
			}

			sb.Append("\r\n");

			if (!String.IsNullOrEmpty(deleted))
				sb.Append(" " + string.Format(Platform.GetString("Surface.Statistics.1010.Text"), deleted));

			if (IsBoundarySet())
				sb.Append(" " + string.Format(Platform.GetString("Surface.Statistics.1020.Text"), BoundaryData));

			// The selection text is shown only when AllData is false; when AllData is true, the
			// all-data text takes its place.
			if (!string.IsNullOrEmpty(SelectionData) && AllData == false)
				sb.Append(" " + string.Format(Platform.GetString("Surface.Statistics.1030.Text"), SelectionData));

			if (AllData)
				sb.Append(" " + Platform.GetString("Surface.Statistics.1040.Text"));

			return sb.ToString();
		}
	}
}
