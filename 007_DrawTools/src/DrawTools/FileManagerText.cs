//      NAME
//		    FileManagerText.CS - this class manages Text file IO.                    
//
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Printing;
using ResourcesBase;
using ControlBase;
using JaltaRa;
using CommonSettings;
using CommonSettings.Files;

using File_MCD;

namespace DrawTools
{
	#region FileManagerText for CSV file
	/// <summary>
	/// CSV text file managements.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class FileManagerText : FileManagerBase, IDisposable 
	{

        public FileManagerText(CurrentSettings pgmset, DocManagerBase docMng, string fileName, string ext, OpenType type)
            : base(pgmset, docMng, fileName, ext, type)
        {
        }
        /// <summary>
        /// count ends as the number of comma separated fields in the format, e.g. "{0},{1},{2}"
        /// gives 3; it stays 5 when the fallback 1001 format is returned.
        /// </summary>
        public string GetFormats(string key, ref int count)
		{
			// Get count of options first
			count = 5;
            string optionsString = PDN_Resources.GetString("Names.CSV.Format." + key + ".Text");

            if (!string.IsNullOrEmpty(optionsString))
            {
				count = 1;
				string s = optionsString;
				for (int j =0; j < s.Length;j++)
				{
					if (s[j] == ',')
						count++;
				}
                return optionsString;
            }
			// Prevent exception if the key was not found
			return PDN_Resources.GetString("Names.CSV.Format.1001.Text");
		}

		/// <summary>
        /// Save points to CSV file in Text format 
		/// </summary>
        public bool SaveCSVText(MCDManager mcdmng, ArrayList entities, string func, string key)
		{
			// GET NO. OF OPTIONS
			int count = 0;
			// fields is used directly as a String.Format pattern with six arguments: point number,
			// east, north, height, code and layer.
			string fields = GetFormats(key, ref count);
            // Keyed by point number so the output is written in ascending point order, with each
            // point's layer names gathered in one entry.
            pointsLayerNames = new SortedList<uint, string>(100);

			// build a list of points so the layer for a point can be identified - points can be duplicated, so have to aggregate the
			// layer names.
			// Ignore, line and text entities.
			int idx, points = 0;

			// Count the number of points
			for (idx = 0; idx < entities.Count; idx++)
			{
				Entity entity = (Entity)entities[idx];
				// the points can be a PointBase or derived type such as PointMarker.
				// just deal with ones that match here. All other points are stored in the MCD file as text.
                if (entity.GetType() == typeof(DrawPoint))
				{
                    // Only add named points - ie ignore bearings
                    AddPointLayer(entity.GetPointNo(Tool.POINT), GetLayerName(entity.LayerID));
                    points++;
				}
			}
			
			// Now process the points if any are found
            if (points > 0)
			{
				uint prev = 0;
				foreach (uint pointNumber in pointsLayerNames.Keys)
				{
					// skip duplicates
					if (pointNumber != prev)
					{
						string layer = pointsLayerNames[pointNumber];
						prev = pointNumber;
						File_MCD.MCfilept mcdpoint = mcdmng.GetFilePoint(pointNumber);
						if (mcdpoint != null)
						{
							// A point without a valid height is written as "0.0" rather than the
							// null height value.
							string ele = mcdpoint.IsHeightValid(PgmSet.NULLHeightWorld) ? PgmSet.HeightText(mcdpoint.height) : "0.0";
                             fprintf(String.Format(fields + "\n",pointNumber, PgmSet.CoordinateText( mcdpoint.east),
                                           PgmSet.CoordinateText( mcdpoint.north), ele, mcdpoint.code,layer));
						}
					}
				}
            }
			// True when at least one DrawPoint was found, even if none of them had a file point
			// written.
			return (points > 0);
		}
	}	
	#endregion
}
