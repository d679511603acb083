// -----------------------------------------------------------------------
// Attributes_Global.cs
//
//
// PURPOSE	: This class describes global program attributes .
//
// -----------------------------------------------------------------------
using System;

namespace DrawTools
{
	/// <summary>
	/// ComVisible(false) on each enum in this file keeps it out of COM type libraries, even if the
	/// assembly as a whole is COM-visible.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum DgsViewType
	{
		NoView=0,
		CutDrawTraceView=1,
		WorkSetupView=2,
		SettingsView=3,
		MenuView=4,
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public enum DgsTaskType
	{
		NoTask=0,
		CutTask=1,
		DrawTask=2,
		TraceTask=3,
		WorkSetupTask=4,
		SettingsTask=5,
		RightClickSettingsTask=6,
		FileTask=7,
		MenuTask=8,
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public enum DrawMenuType
	{
		NoMenu=0,
		ToolContextMenu=1,
	}

	// Values of DrawTool type.
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum DrawToolType 
	{
		/// <summary>
		/// Values run without gaps from 0 upward, so the position of a member in the list matters
		/// and decides its number.
		/// </summary>
		NoTool=0,
		FileOperations=1,
		LayerEdit=2,
		ViewSave=3,
		Pointer=4,
		Point=5,
		BearingIntersect=6,
		AngleDistance=7,
		Rectangle=8,
		Line=9,
		OffsetLine=10,
		Traverse=11,
		HalfAngle=12,
		SegmentLine=13,
		Arc2Point=14,
		Arc3Point=15,
		ArcCircle=16,
		SegmentArc=17,
		ArcTangent=18,
		ArcTangentOneLine=19,
		ArcLineIntersection=20,
		ArcArcIntersection=21,
		Polygon=22,
		Pencil=23,
		Text=24,
		Image=25,
		PointerZoomScale=26,
		QueryPoint=27,
		QueryLine=28,
		QueryOffset=29,
		QueryArc=30,
		QueryArcOffset=31,
		QueryArea=32,
		ShiftEntity=33,
		Localisation=34,
		TransformEntity=35,
		ScaleEntity=36,
		DrawClose=37,
		BuildContours=38,
		PlotWindow=39,
		MessageWindow=40,
		EraseObject=41,
		ChangeLayer=42,
		ChangeAttributes=43,
		Setout=44,
		LoadSavedViews=45,
		TrimExtendLine=46,
		TrimExtendArc=47,
		PointSelection=48,
		String=49,
		ToolsDataRecorder=50,
		EraseTriangle=51,
		OffsetPoint=52,
		OffsetPointBatch=53,
		OffsetParallelString=54,
		RotateEntity=55,
		ExportLandXML=56,
		SectionTool=57,
		ExportCSV=58,
		MirrorEntity=59,
		Chamfer=60,
		/// <summary>
		/// The value 61 equals the number of members above it (NoTool through Chamfer). Adding a
		/// tool above this line means renumbering it and every member below.
		/// </summary>
		NumberOfDrawStaticTools=61,

		//
		//	Dynamic tools, ie. menus, screen buttons, options etc
		//
		Modal=62,
		PointerZoomBox=63,
		PlotSettings=64,
		ToolsOptions=65,
		ToolsAddLinetype=66,
		ToolsAddSymbol=67,
		SaveSymbol=68,
		SaveLinestyle=69,
		SaveTitleBlock=70,
		EraseLayer=71,
		TerrainSettings=72,
		LayerChangeContext=73,
		TransformImage=74,
		GetSpecialName=75,
		EditDXFNames=76,
		Register=77,
		TipOfTheDay=78,
		ListSelection=79,
		StringOperation=80,
		LandXMLOpen=81,
		ViewSettings=82,
		DuplicatePoint=83,
		AsciiOpen=84,
		AnnotateOperation=85,
		AnnotationSettings=86,
		EraseAnnotationLayers=87,
		Keyboard=88,
		FileOpenWizard=89,
		EditPaste=90,
		CodeSettings=91,
		ToolBarEdit=92,
		FilePreview=93,
		/// <summary>
		/// The value 94 equals the count of all members from NoTool to FilePreview, including
		/// NumberOfDrawStaticTools at 61.
		/// </summary>
		NumberOfDrawTools=94,
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public enum ImageType 
	{
		/// <summary>
		/// Without explicit values, Normal is 0 and so is the default, ConsoleBackground is 1 and
		/// ConsoleButton is 2.
		/// </summary>
		Normal,
		ConsoleBackground,
		ConsoleButton,
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public enum DgsGridAlignment
	{
		NoAlignment=0,
		/// <summary>
		/// Values 1–3 are the bottom row, 4–6 the centre row and 7–9 the top row, each row going
		/// left, centre, right. For example, TopCentre=8 gives row (8−1)/3=2 and column (8−1)%3=1.
		/// </summary>
		BottomLeft=1,
		BottomCentre=2,
		BottomRight=3,
		CentreLeft=4,
		CentreCentre=5,
		CentreRight=6,
		TopLeft=7,
		TopCentre=8,
		TopRight=9,
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public enum ZoomScaleType
	{
		/// <summary>
		/// Values are implicit from 0, so JobExtents is the default.
		/// </summary>
		JobExtents,
		PointNoGiven,
		ViewCenter,
		LastTouchPoint,
		LastTouchPointWheel,
		CenterPointWheel,
		RandomPoint,
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public enum SetState
	{
		NoState,
		RebuildLayersOrBitmaps,
		ToolsNotAvailable,
		ResetMouseRefresh,
		MandrelCutterRefresh,
		RefreshActiveTool,
		PostDelayedCommandsAndRefresh,
		PrinterTest,
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public enum SelectionByMouseMode
	{
		None,
		NetSelection,
		Move,
		Size,
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public enum SnapTypeAllowed
	{
		/// <summary>
		/// Members are consecutive integers from 0 to 15, not bit flags. A combination such as
		/// PointAndLineSnap is its own value and cannot be built by OR-ing PointSnap and LineSnap.
		/// </summary>
		NoSnap,
		PointSnap,
		GridSnap,
		LineSnap,
		ArcSnap,
		AllLinesSnap,
		StringSnap,
		StringArcLineSnap,
		PointAndLineSnap,
		PointAndArcSnap,
		PointArcLineSnap,
		PointAndAllLinesSnap,
		PointAndStringSnap,
		TextSnap,
		ImageSnap,
		AllEntitiesSnap,
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public enum KeyboardItemType
	{
		Key_None=0,
		Key_Ignore=1,
		Key_LowerUpper=2,
		Key_Backspace=3,
		Key_Exit=4,
		Key_OK=5,
		Key_PlusMinus=6,
		Key_Character=7,
		Key_Clear=8,
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public enum PromptButtonType
	{
		Start=0,
		FirstPoint,
		Next,
		Done,
		Line,
		Arc,
		Close,
		Text01,
		Text02,
		/// <summary>
		/// CountItems takes the value 9 implicitly, which equals the number of members before it.
		/// </summary>
		CountItems,
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public enum SaveTTLReturns
	{
		/// <summary>
		/// Ok is 0 and so is the default value.
		/// </summary>
		Ok,
		BadIP,
		LocationIPWrong,
		IPMoveRequired,
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public enum PlotWindowOutputStyle
	{
		PrinterDirect,
		PrinterPreview,
		DXFFile,
		PDFFile,
		/// <summary>
		/// None comes last with value 4, so default(PlotWindowOutputStyle) is PrinterDirect, not
		/// None.
		/// </summary>
		None,
	}


}
