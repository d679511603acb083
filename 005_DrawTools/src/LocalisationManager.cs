/*
 * Fits a local coordinate frame to a global one from pairs of common points, and maps global
 * coordinates into the local frame. Pairs are loaded from tab-separated text, and their points
 * come either from the drawing file or from full lists filled line by line. They are then lined up
 * index by index with the pairs, with nulls for missing points. Process works out centroids, a
 * mean swing and scale, and a height shift, plus per-pair residual strings. ShiftCoordinate and
 * GetCalculations use those results, so both need Process to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CommonSettings;
using File_MCD;
using JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// Working coordinate for ShiftCoordinate; brg and dst are scratch fields that polar overwrites
    /// with the offset from the global centroid.
    /// </summary>
    internal struct CoordinateStruct
    {
        internal int ptno;
        internal double e;
        internal double n;
        internal double h;
        internal string code;

        internal double brg;
        internal double dst;

        internal static CoordinateStruct NewCoordinateStruct() 
        {
            // Unlike the default struct value, code starts as an empty string rather than null.
            return new CoordinateStruct() { ptno = 0, e = 0, n = 0, h = 0, code = "", brg = 0, dst = 0 };
        }
    }

    public class CoordinateData
    {
        uint ptno;
        double east;
        double north;
        double height;
        string code;

        public CoordinateData(MCfilept pt)
        {
            ptno = pt.ptno;
            east = pt.east;
            north = pt.north;
            height = pt.height;
            code = pt.code;
        }

        public CoordinateData(uint ptno, double east, double north, double height, string code)
        {
            this.ptno = ptno;
            this.east = east;
            this.north = north;
            this.height = height;
            this.code = code;
        }
        public uint Number { get { return ptno; } set { ptno = value; } }
        public double East { get { return east; } set { east = value; } }
        public double North { get { return north; } set { north = value; } }
        public double Height { get { return height; } set { height = value; } }
        public string Code { get { return code; } set { code = value; } }
    }

    /// <summary>
    /// One pairing of a local and a global point number, with flags choosing whether it joins the
    /// horizontal fit, the height fit or both; Process fills the result strings.
    /// </summary>
    public class CommonPoints
    {
        uint localnumber;
        uint globalnumber;
        bool horizontal;
        bool vertical;

        internal string ResultHz;
        internal string ResultVt;

        public CommonPoints(uint localnumber, uint globalnumber, bool horizontal, bool vertical)
        {
            this.localnumber = localnumber;
            this.globalnumber = globalnumber;
            this.horizontal = horizontal;
            this.vertical = vertical;
        }

        public uint LocalNumber { get { return localnumber; } set { localnumber = value; } }
        public uint GlobalNumber { get { return globalnumber; } set { globalnumber = value; } }
        public bool Horizontal { get { return horizontal; } set { horizontal = value; } }
        public bool Vertical { get { return vertical; } set { vertical = value; } }
    }

    internal class LocalisationManager
    {
        /// <summary>
        /// Full point sets appended by SetAllLocal and SetAllGlobal, searched by the parameterless
        /// LoadCommonPoints.
        /// </summary>
        List<CoordinateData> CoordListAllLocal = new List<CoordinateData>();
        List<CoordinateData> CoordListAllGlobal = new List<CoordinateData>();

        /// <summary>
        /// Index t here matches index t in ListCommonPoints, with null where a point was not found.
        /// </summary>
        List<CoordinateData> CoordListlLocal = new List<CoordinateData>();
        List<CoordinateData> CoordListGlobal = new List<CoordinateData>();

        List<CommonPoints> ListCommonPoints = new List<CommonPoints>(); 

        bool unityScale;

        int numHoriz;
        int numHeights;
        /// <summary>
        /// Fit results: local centroid (LCE, LCN), global centroid (GCE, GCN), swing in degrees,
        /// scale, and ShiftH, the local mean height minus the global mean height.
        /// </summary>
        internal double LCE;
        internal double LCN;
        internal double Swing;
        internal double Scale;
        internal double GCE;
        internal double GCN;
        internal double ShiftH;

        internal bool IsHoriz { get { return numHoriz > 0; } }
        internal bool IsHeights { get { return numHeights > 0; } }

        private bool HasPair(int t)
        {
            // Lets Process skip pairs where either point is missing, even when their flags are
            // set.
            return CoordListlLocal[t] != null && CoordListGlobal[t] != null;
        }

        internal void Process() 
        {
            numHoriz = 0; 
            numHeights = 0;

            // With fewer than two pairs only the counts are reset, and the previous fit values and
            // result strings stay as they were.
            if (ListCommonPoints.Count > 1)
            {
                double tLCE = 0;
                double tLCN = 0;
                double tLHt = 0;
                double tGCE = 0;
                double tGCN = 0;
                double tGHt = 0;

                // Assumes the local list is as long as ListCommonPoints, which either
                // LoadCommonPoints gives when it has run after the last LoadPoints.
                for (int t = 0; t < CoordListlLocal.Count; t++)
                {
                    CoordinateData CoLcl = CoordListlLocal.ElementAt(t);
                    CoordinateData CoGlbl = CoordListGlobal.ElementAt(t);

                    if (ListCommonPoints.ElementAt(t).Horizontal && HasPair(t))
                    {
                        tLCE += CoLcl.East;
                        tLCN += CoLcl.North;
                        tGCE += CoGlbl.East;
                        tGCN += CoGlbl.North;
                        numHoriz++;
                    }
                    if (ListCommonPoints.ElementAt(t).Vertical && HasPair(t))
                    {
                        tLHt += CoLcl.Height;
                        tGHt += CoGlbl.Height;
                        numHeights++;
                    }
                }

                if (numHoriz > 0)
                {
                    tLCE /= numHoriz;
                    tLCN /= numHoriz;
                    tGCE /= numHoriz;
                    tGCN /= numHoriz;
                }
                if (numHeights > 0) 
                {
                    tLHt /= numHeights;
                    tGHt /= numHeights;
                }

                List<LocaliseBD> loca = new List<LocaliseBD>();

                double LBrg = 0, LDst = 0;
                double GBrg = 0, GDst = 0;

                // loca holds only the horizontal pairs, in list order, as bearing and distance
                // from each frame's centroid.
                for (int t = 0; t < CoordListlLocal.Count; t++)
                {
                    if (ListCommonPoints.ElementAt(t).Horizontal && HasPair(t))
                    {
                        CoordinateData CoLcl = CoordListlLocal.ElementAt(t);
                        CoordinateData CoGlbl = CoordListGlobal.ElementAt(t);

                        SurveyMaths.polar(CoLcl.East - tLCE, CoLcl.North - tLCN, ref LBrg, ref LDst);
                        SurveyMaths.polar(CoGlbl.East - tGCE, CoGlbl.North - tGCN, ref GBrg, ref GDst);
                        loca.Add(new LocaliseBD(LBrg, LDst, GBrg, GDst));
                    }
                }
                double bswing = 0;
                double bscale = 0;
                int nloca = 0;
                for (int t = 0; t < CoordListlLocal.Count; t++)
                {
                    if (ListCommonPoints.ElementAt(t).Horizontal && HasPair(t))
                    {
                        LocaliseBD loc = loca.ElementAt(nloca++);
                        // Folded into -180..180 so a pair across north does not skew the mean:
                        // local 350 and global 10 give 340, which becomes -20.
                        double swing = (loc.LBrg - loc.GBrg);
                        if (swing > 180) swing -= 360;
                        else if (swing < -180) swing += 360;
                        bswing += swing;
                        // Scale is the mean of local over global centroid distances, so a local
                        // frame twice as large gives 2.
                        bscale += (loc.LDst / loc.GDst);
                    }
                }
                // With no horizontal pair these are 0/0, which is NaN, but the else branch below
                // replaces the swing and scale with 0 and 1.
                bswing /= loca.Count;
                bscale /= loca.Count;

                Scale = bscale;
                // SetUnity forces scale 1, and the residuals below are then computed with that
                // scale too.
                if (unityScale)
                {
                    Scale = 1;
                }

                if (numHoriz > 0)
                {
                    Swing = bswing;
                    LCE = tLCE;
                    LCN = tLCN;
                    GCE = tGCE;
                    GCN = tGCN;
                }
                else
                {
                    Swing = 0;
                    LCE = 0;
                    LCN = 0;
                    GCE = 0;
                    GCN = 0;
                    Scale = 1;
                }

                if (numHeights > 0)
                {
                    ShiftH = tLHt - tGHt;
                }
                else
                {
                    ShiftH = 0;
                }

                double east, north;

                east = 0;
                north = 0;
                nloca = 0;
                for (int t = 0; t < CoordListlLocal.Count; t++)
                {
                    CoordinateData CoLcl = CoordListlLocal.ElementAt(t);
                    CoordinateData CoGlbl = CoordListGlobal.ElementAt(t);

                    if (ListCommonPoints.ElementAt(t).Horizontal && HasPair(t))
                    {
                        // nloca walks loca separately from t, since loca has entries only for
                        // horizontal pairs.
                        LocaliseBD loc = loca.ElementAt(nloca);
                        SurveyMaths.coord(loc.GBrg + bswing, loc.GDst * Scale, ref east, ref north);
                        CoordinateData ptD = CoordListGlobal.ElementAt(nloca++);
                        {
                            // Horizontal residual: the global point is rotated and scaled onto the
                            // local centroid, and its distance from the actual local point is
                            // divided by the scale and shown to three decimals.
                            double inpP = Math.Sqrt(Math.Pow(CoLcl.East - (tLCE + east), 2) + Math.Pow(CoLcl.North - (tLCN + north), 2)) / Scale;
                            ListCommonPoints.ElementAt(t).ResultHz = String.Format("{0:0.000}", inpP);
                        }
                    }
                    else
                    {
                        // Pairs outside the horizontal fit, or with a missing point, report "0".
                        ListCommonPoints.ElementAt(t).ResultHz = "0";
                    }

                    if (ListCommonPoints.ElementAt(t).Vertical && HasPair(t))
                    {
                        // Height residual after removing the mean shift: global 12.000, local
                        // 10.000 and mean global-minus-local 1.900 give 0.100.
                        double fall = CoGlbl.Height - CoLcl.Height - (tGHt - tLHt);
                        ListCommonPoints.ElementAt(t).ResultVt = String.Format("{0:0.000}", fall);
                    }
                    else
                    {
                        ListCommonPoints.ElementAt(t).ResultVt = "0";
                    }
                }
            }
        }

        internal string GetResult(int ix, bool Hz)
        {
            // An index past the end gives an empty string; an entry gets its result strings only
            // when Process runs.
            if (ListCommonPoints.Count > ix)
            {
                if (Hz) return ListCommonPoints.ElementAt(ix).ResultHz;
                return ListCommonPoints.ElementAt(ix).ResultVt;
            }
            return "";
        }

        internal string GetCalculations()
        {
            StringBuilder calculationsText = new StringBuilder();
            calculationsText.Append("Scale: " + String.Format("{0:0.0000000}", Scale) + "\t\t");
            // The swing passes through SurveyMaths.dmsdg before being formatted to five decimals.
            calculationsText.Append("Swing: " + String.Format("{0:0.00000}", SurveyMaths.dmsdg(Swing)) + "\r\n");
            calculationsText.Append("ShiftH: " + String.Format("{0:0.000}", ShiftH) + "\r\n");
            calculationsText.Append("LCE: " + String.Format("{0:0.000}", LCE) + "\t\t");
            calculationsText.Append("GCE: " + String.Format("{0:0.000}", GCE) + "\r\n");
            calculationsText.Append("LCN: " + String.Format("{0:0.000}", LCN) + "\t\t");
            calculationsText.Append("GCN: " + String.Format("{0:0.000}", GCN) + "\r\n");

            return calculationsText.ToString();
        }

        internal void LoadPoints(string[] ptData)
        {
            // Replaces every pair; each line needs at least four tab-separated fields (local
            // number, global number, horizontal flag, vertical flag), or indexing throws.
            ListCommonPoints.Clear();
            for (int t = 0; t < ptData.Length; t++)
            {
                string[] sPt = ptData[t].Split('\t');
                this.ListCommonPoints.Add(new CommonPoints(sPt[0].ToUInt32(), sPt[1].ToUInt32(), sPt[2].IsTrue(), sPt[3].IsTrue()));
            }
        }

        internal void ShiftCoordinate(ref CoordinateStruct coord)
        {
            // Maps a global point into the local frame: its offset from the global centroid is
            // rotated by Swing and multiplied by Scale, then added to the local centroid. Height
            // is not changed and ShiftH is not applied.
            SurveyMaths.polar(coord.e - GCE, coord.n - GCN, ref coord.brg, ref coord.dst);
            SurveyMaths.coord(coord.brg + Swing, coord.dst * Scale, ref coord.e, ref coord.n);
            coord.e += LCE; coord.n += LCN;
        }

        internal void SetUnity(bool data = true) { unityScale = data; }

        internal void SetAllGlobal(string[] eachline)
        {
            // Appends without clearing; fields are number, east, north, height and code, and fewer
            // than five throws.
            this.CoordListAllGlobal.Add(new CoordinateData(eachline[0].ToUInt32(),eachline[1].ToDouble(),eachline[2].ToDouble(),eachline[3].ToDouble(),eachline[4]));
        }

        internal void SetAllLocal(string[] eachline)
        {
            this.CoordListAllLocal.Add(new CoordinateData(eachline[0].ToUInt32(), eachline[1].ToDouble(), eachline[2].ToDouble(), eachline[3].ToDouble(), eachline[4]));
        }

        internal void LoadCommonPoints(DrawAreaControl drawArea)
        {
            // Both point numbers of every pair are looked up in the drawing's point file.
            CoordListlLocal.Clear();
            CoordListGlobal.Clear();

            for (int t = 0; t < ListCommonPoints.Count; t++)
            {
                // A pair contributes its point to each list when that point exists in the file,
                // otherwise a null placeholder keeps the lists aligned.
                if (drawArea.MCDMng.IsFilePoint(ListCommonPoints[t].LocalNumber))
                {
                    MCfilept pt = drawArea.MCDMng.GetMcd().GetFilePoint(ListCommonPoints[t].LocalNumber);
                    CoordListlLocal.Add(new CoordinateData(pt));
                }
                else
                {
                    CoordListlLocal.Add(null);
                }
                if (drawArea.MCDMng.IsFilePoint(ListCommonPoints[t].GlobalNumber))
                {
                    MCfilept pt = drawArea.MCDMng.GetMcd().GetFilePoint(ListCommonPoints[t].GlobalNumber);
                    CoordListGlobal.Add(new CoordinateData(pt));
                }
                else
                {
                    CoordListGlobal.Add(null);
                }
            }
        }

        internal void LoadCommonPoints()
        {
            CoordListlLocal.Clear();
            CoordListGlobal.Clear();

            for (int t = 0; t < ListCommonPoints.Count; t++)
            {
                // The first point whose number matches is used.
                for(int n = 0; n < CoordListAllLocal.Count; n++)
                {
                    if (CoordListAllLocal[n].Number == this.ListCommonPoints[t].LocalNumber)
                    {
                        CoordListlLocal.Add(this.CoordListAllLocal[n]);
                        break;
                    }
                }
                // Exactly one entry is added per pair per list, so a list shorter than t + 1 means
                // no match was found, and the null keeps the indices aligned.
                if (CoordListlLocal.Count <= t) CoordListlLocal.Add(null);
                for (int n = 0; n < CoordListAllGlobal.Count; n++)
                {
                    if (CoordListAllGlobal[n].Number == this.ListCommonPoints[t].GlobalNumber)
                    {
                        CoordListGlobal.Add(this.CoordListAllGlobal[n]);
                        break;
                    }
                }
                if (CoordListGlobal.Count <= t) CoordListGlobal.Add(null);
            }
        }
    }
}
