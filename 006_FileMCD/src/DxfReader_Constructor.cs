using System;
using System.Collections.Generic;

namespace File_MCD
{
	/// <summary>
	/// This defines a reader to read DXF Files (Drafting eXchange Files)
	/// returning those elements that have Analitical definitions
	/// </summary>
	public partial class DxfReader
	{
		/// <summary>
		/// For circles this defines how many straight lines the circle will be made 
		/// up with if you choose to enable this feature.  Circles have no such
		/// concept in dxf files, they are represented simply as a center and a
		/// radius.
		/// </summary>
		public int maxInterpolationLine;

		/// <summary>
		/// For splines this defines how many straight lines the spline will be m ade up with
		/// if you choose to enable this feature. Since splines have no such concept in
		/// DXF files, they are represented simply as a set of control points.
		/// </summary>
		public int splineSegments;

		/// <summary>
		/// Shared by every reader instance; the constructor sets its group separator to "." each
		/// time. Parsing uses the invariant defaults otherwise, so "." is the decimal point
		/// whatever the machine culture.
		/// </summary>
		protected static System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();

		// data which is filled up by parsing the dxf file.
		/// <summary>
		/// This is the list of all entities define on the top level of the file
		/// not in block definitions.
		/// </summary>
		public List<AnaliticalShape> MasterDrawingList = new List<AnaliticalShape>();//current

		/// <summary>
		/// Holds one AnaliticalBlock per BLOCK definition read from the BLOCKS section. It is kept
		/// apart from MasterDrawingList, so block contents are not drawn at top level.
		/// </summary>
		public List<AnaliticalShape> BlockDrawingList = new List<AnaliticalShape>();


		public List<TableLayer> LayerList = new List<TableLayer>();

		public List<AnaliticalChain> CurrentChains = new List<AnaliticalChain>();

		/// <summary>
		/// When set, the next GetLineCouple returns the last pair again instead of reading. Entity
		/// modules stop on the "0" code that starts the next entity and set this, so the caller's
		/// loop sees that entity.
		/// </summary>
		protected bool goBack;

		public bool MeasurementFound = false;

		public AnaliticalPoint startPoint = new AnaliticalPoint(0, 0);
		public AnaliticalPoint endPoint = new AnaliticalPoint(0, 0);

		public string Version = "";
		public string DistanceUnit = "";
		public string DisplayUnit = "";
		public string CurrentLayer = "0";
		public string TextSize = "0";
		public bool Metric = true;

		/// <summary>
		/// Chain numbers are handed out from here, one per POLYLINE or LWPOLYLINE. The vertices of
		/// one polyline share its number. Starting at 2000 keeps them away from small chain values,
		/// and 0 means no chain in ProcessVertex.
		/// </summary>
		public int NextChain = 2000;
		public bool LargeFile = false;

		protected string previousLine1 = "";
		protected string previousLine2 = "";


		public bool IsDGS;
		public bool IsDGSValronia;
		public bool IsValronia;

		protected CommonSettings.CurrentSettings pgmset;

		/// <summary>
		/// This constructor initializes the new class
		/// </summary>
		public DxfReader(CommonSettings.CurrentSettings ps, bool isDGS, bool isValronia)
		{
			// This changes the static format object, so it affects every reader instance,
			// including ones already parsing.
			nfi.NumberGroupSeparator = ".";
			pgmset = ps;
			IsDGS = isDGS;
			IsValronia = isValronia;
			IsDGSValronia = (IsDGS && IsValronia);
		}

		#region Final

		/// <summary>
		/// dereferences and deletes big objects
		/// </summary>
		public void Final()
		{
			// After this the reader cannot be used again. SetDistanceUnit would fail on the null
			// settings, and the lists are null.
			pgmset = null;


			if (MasterDrawingList != null && MasterDrawingList.Count > 0)
			{
				MasterDrawingList.Clear();
			}

			MasterDrawingList = null;

			if (BlockDrawingList != null && BlockDrawingList.Count > 0)
			{
				BlockDrawingList.Clear();
			}

			BlockDrawingList = null;

			if (LayerList != null && LayerList.Count > 0)
			{
				LayerList.Clear();
			}

			LayerList = null;

			if (CurrentChains != null && CurrentChains.Count > 0)
			{
				CurrentChains.Clear();
			}

			CurrentChains = null;


		}

		#endregion
	}
}
