// -----------------------------------------------------------------------
// NewPoints_GlobalEnums.cs
//
//
// PURPOSE	: This class describes global enums for points being imported from external sources.
//
// -----------------------------------------------------------------------

using System;

namespace File_MCD
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum LayerTypes
	{
		Display=0,
		System=1,
		Annotation=2,
		Console=3,
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public enum NewPointDataSource
	{
		None=0,
		LandXML=1,
		ASCIIPointsFile=2,
		DataRecorder=3,
		Point=4,
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public enum NewPointDataTarget
	{
		None=0,
		PointsOnly=1,
		PointsAndLayers=2,
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public enum NewPointDuplicateOption
	{
		None=0,						// Import Points. 	
		PromptOrProcessPointNo=1,	// Prompt or process based on duplicate point numbers
		PromptOrProcessPointCoordinates=2,	// Prompt or process based on duplicate point coordinates
		/// <summary>
		/// Only the first match found is updated, and any further duplicates are left as they are.
		/// </summary>
		PointDetailMerge=3,			// Will go update the coordinates for the first point found that has the same Point No/Coordinates
		/// <summary>
		/// Every match is removed before the new point is added, so only one point is left for that
		/// number or position.
		/// </summary>
		PointDetailOverwrite=4,		// Will delete all points that have the same Point No/coordinates and put in the new point.
		FindPointInJob=5,			// Will ignore all points
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public enum SurfaceMergeTypes
	{
		MergeNone=0,
		MergeShearBoundary=1,
		MergeBlendBoundary=2,
	}
}
