using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

using Base;
using Base.Drawing;

using CommonSettings;

using JaltaRa;

using ControlBase;

using ResourcesBase;
using File_MCD;

namespace DrawTools
{
	/// <summary>
    /// FileManagerText is the class that loads various text files in as drawing entities
    /// </summary>
    public class FileManagerText : FileManagerBase, IDisposable
	{
		/// <summary>
		/// The main constructor for the class
		/// </summary>
		public FileManagerText(CurrentSettings pgmset, CommonSettings.Files.DocManagerBase docMng, string fileName, string ext, OpenType type) : base(pgmset, docMng, fileName, ext, type)
		{
		}

        /// <summary>
        /// Get the CSV format string for the key and count its fields
        /// </summary>
        /// <param name="key">Identifier of the format</param>
        /// <param name="count">Number of fields in the format</param>
        /// <returns>string - the format</returns>
        public string GetFormats(string key, ref int count)
        {
            // 5 is only the field count for a missing format; it is not recounted for the 1001
            // fallback.
            count = 5;
            string finalText = PDN_Resources.GetString("Names.CSV.Format." + key + ".Text");
            if (!string.IsNullOrEmpty(finalText))
            {
                count = 1;
                string str = finalText;
                // Field count equals comma count plus one, so "{0},{1},{2}" gives 3.
                for (int x = 0; x < str.Length; x++)
                {
                    if (str[x] == ',')
                        count++;
                }
                return finalText;
            }

            return PDN_Resources.GetString("Names.CSV.Format.1001.Text");
        }
        /// <summary>
        /// Create the SaveText file
        /// </summary>
        /// <param name="mcdmng">The MCD mangager with a list of points to be saved</param>
        /// <param name="entities">The entities to be saved</param>
        /// <param name="func">Identifier for various ways to save</param>
        /// <param name="key">Identifier of the CSV format</param>
		/// <returns>bool - true if successful</returns>
        public bool SaveCSVText(MCDManager mcdmng, ArrayList entities, string func, string key)
        {
            int count = 0;
            string format = GetFormats(key, ref count);
            // Keyed by point number, so points appearing in several entities are written only once
            // and in ascending order.
            pointsLayerNames = new SortedList<uint, string>(100);

            int loop = 0;
            int done = 0;
            for (loop = 0; loop < entities.Count; loop++)
            {
                Entity currentEntity = (Entity)entities[loop];
                // Only exact DrawPoint instances are exported; subclasses do not match this type
                // comparison.
                if (currentEntity.GetType() == typeof(ControlBase.DrawPoint))
                {
                    AddPointLayer(currentEntity.GetPointNo(Tool.POINT), GetLayerName(currentEntity.LayerID));
                    done++;
                }
            }

            string heightstr = "";
            if (done > 0)
            {
                uint olpn = 0;
                foreach (uint lpn in pointsLayerNames.Keys)
                {
                    // Point number 0 is never written, because olpn starts at zero.
                    if (olpn != lpn)
                    {
                        string code = pointsLayerNames[lpn];
                        olpn = lpn;
                        MCfilept pt = mcdmng.GetFilePoint(lpn);
                        if (pt != null)
                        {
                            // A height equal to the null marker is written as "0.0", not as a
                            // number.
                            heightstr = (pt.IsHeightValid((double)PgmSet.NULLHeightWorld)) ? PgmSet.HeightText(pt.height) : "0.0";
                            // The format indices are fixed: 0 point number, 1 east, 2 north, 3
                            // height, 4 point code, 5 layer name.
                            fprintf(string.Format(format + "\n", lpn, PgmSet.CoordinateText(pt.east), PgmSet.CoordinateText(pt.north), heightstr, pt.code, code));
                        }
                    }
                }
            }
            // Returns true when any point entity was found, even if none of its file points
            // existed.
            return (done > 0);
        }
    }
}
