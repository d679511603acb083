/*
 * Turns a title-block outline given in inches into sheet metres and ground easting/northing using
 * the plot's origin, rotation and scale, then finds where grid lines gridSpacing apart meet it.
 * Calls run in order: the constructor fills titleList, Init records border crossings in coordList,
 * and CalcGridTicks sorts them, sets eBrg and fills tickList with interior intersections. gridXY
 * maps sheet metres to ground and gridEN maps ground to sheet millimetres; startE, startN, nextE
 * and nextN are scratch shared by both passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaRa;

namespace DrawTools
{
    internal struct TitleBlockCoord
    {
        internal double x;
        internal double y;
        internal double E;
        internal double N;
    }
    /// <summary>
    /// sheetX and sheetY are in metres when Init fills them and in millimetres when gridEN does.
    /// </summary>
    internal struct TickCoord
    {
        internal bool isEasting;
        internal double coordValue;
        internal double sheetX;
        internal double sheetY;
    }

    internal class DxfTicksTransform
    {
        internal double gridSpacing { get; set; }
        internal double gridTicklength { get; set; }
        internal double rotation { get; set; }
        internal double scale { get; set; }
        internal bool gridText { get; set; }
        internal string textStyle { get; set; }
        internal double textHeight { get; set; }
        internal double OriginE { get; set; }
        internal double OriginN { get; set; }

        double nextE = 0;
        double nextN = 0;

        double startE;
        double startN;
        /// <summary>
        /// -500 marks the grid bearing as not yet known; CalcGridTicks sets it once from the first
        /// pair of crossings.
        /// </summary>
        internal double eBrg = -500;

        List<TitleBlockCoord> titleList = new List<TitleBlockCoord>();
        internal List<TickCoord> coordList = new List<TickCoord>();
        internal List<TickCoord> tickList = new List<TickCoord>();
        List<double> gtList = new List<double>();

        internal DxfTicksTransform(Base.Drawing.PointF[] pts, CommonSettings.CurrentSettingsPlot csPlot)
        {
            OriginE = Convert.ToDouble(csPlot.OriginX);
            OriginN = Convert.ToDouble(csPlot.OriginY);
            rotation = Convert.ToDouble(csPlot.Rotation);
            scale = Convert.ToDouble(csPlot.PlotScale);

            gridSpacing = csPlot.DXF_Grid_Spacing;
            gridTicklength = csPlot.DXF_Grid_Tick_Length;
            gridText = csPlot.DXF_Is_Grid_Text_Required;
            textStyle = "ISOCP.SHX";
            textHeight = 2;

            for (int i = 0; i < pts.Length; i++)
            {
                TitleBlockCoord ts;
                ts = new TitleBlockCoord();

                double brg = 0, dist = 0, x1 = 0, y1 = 0;
                // Entries 0 and 1 both hold the origin. Entry 0 is the reference point for gridXY,
                // and entry k (k >= 1) holds pts[k-1], so pts[0] itself sits at the origin.
                if (i == 0 || i == 1)
                {
                    ts.x = 0;
                    ts.y = 0;
                    ts.E = OriginE;
                    ts.N = OriginN;
                }
                else
                {
                    ts.x = (pts[i - 1].X - pts[0].X) / 12 * 0.3048; // Distance in inch to metre
                    ts.y = Math.Abs((pts[i - 1].Y - pts[0].Y) / 12 * 0.3048);

                    SurveyMaths.polar(pts[i - 1].X - pts[0].X, pts[0].Y - pts[i - 1].Y, ref brg, ref dist);

                    // Adds the plot rotation to the sheet bearing, and the -360 leaves the
                    // direction unchanged. The metre distance times the plot scale gives the
                    // ground offset from the origin.
                    SurveyMaths.coord(brg + rotation - 360, dist / 12 * 0.3048 * Convert.ToDouble(csPlot.PlotScale), ref x1, ref y1);

                    ts.E = x1 + Convert.ToDouble(csPlot.OriginX);
                    ts.N = y1 + Convert.ToDouble(csPlot.OriginY);
                }


                titleList.Add(ts);
            }
        }
        /// <summary>
        /// Walks the closed outline of entries 1 to Count-1, with the last edge wrapping back to
        /// entry 1. On each edge it records every multiple of gridSpacing strictly between the
        /// edge's end values, first eastings then northings, placed by linear interpolation.
        /// </summary>
        internal void Init()
        {
            for (int i = 1; i < titleList.Count; i++)
            {
                int p1 = (i == titleList.Count - 1) ? 1 : i + 1;
                int p0, p2;

                if (titleList[p1].E < titleList[i].E)
                {
                    p0 = p1;
                    p2 = i;
                }
                else
                {
                    p0 = i;
                    p2 = p1;
                }

                // Example with gridSpacing 100: E 1234 gives startE 1200 and nextE 1300. E -250
                // has remainder -50 in C#, so startE is -200, which is above -250 and stays as
                // nextE. An end value that is an exact multiple is skipped.
                startE = titleList[p0].E - (titleList[p0].E % gridSpacing);
                nextE = startE > titleList[p0].E ? startE : startE + gridSpacing;
                // Strict < leaves out the far end. If both ends share one easting, nextE already
                // exceeds it for a positive spacing, so the loop does not run and the division
                // below never sees a zero difference.
                while (nextE < titleList[p2].E)
                {
                    TickCoord tc;
                    tc = new TickCoord();

                    tc.isEasting = true;
                    tc.coordValue = nextE;

                    // Example: ends at E 1234, x 0 and E 1434, x 2. The value 1300 lies 66/200 of
                    // the way along, so sheetX is 0.66.
                    tc.sheetX = titleList[p0].x + (tc.coordValue - titleList[p0].E) / (titleList[p2].E - titleList[p0].E) * (titleList[p2].x - titleList[p0].x);
                    tc.sheetY = titleList[p0].y + (tc.coordValue - titleList[p0].E) / (titleList[p2].E - titleList[p0].E) * (titleList[p2].y - titleList[p0].y);

                    coordList.Add(tc);

                    nextE += gridSpacing;
                }


                if (titleList[p1].N < titleList[i].N)
                {
                    p0 = p1;
                    p2 = i;
                }
                else
                {
                    p0 = i;
                    p2 = p1;
                }


                startN = titleList[p0].N - (titleList[p0].N % gridSpacing);
                nextN = startN > titleList[p0].N ? startN : startN + gridSpacing;

                while (nextN < titleList[p2].N)
                {
                    TickCoord tc;
                    tc = new TickCoord();

                    tc.isEasting = false;
                    tc.coordValue = nextN;

                    tc.sheetX = titleList[p0].x + (tc.coordValue - titleList[p0].N) / (titleList[p2].N - titleList[p0].N) * (titleList[p2].x - titleList[p0].x);
                    tc.sheetY = titleList[p0].y + (tc.coordValue - titleList[p0].N) / (titleList[p2].N - titleList[p0].N) * (titleList[p2].y - titleList[p0].y);

                    coordList.Add(tc);

                    nextN += gridSpacing;
                }
            }


        }


        /// <summary>
        /// Sorts eastings first, by value, then sheetY and sheetX. For each new easting value it
        /// finds the first later crossing that gridXY maps to the same easting. It then adds a
        /// tickList point at each gridSpacing multiple between their northings, upper end included.
        /// </summary>
        internal void CalcGridTicks()
        {
            List<TickCoord> sortedList = coordList.OrderByDescending(x => x.isEasting).ThenBy(x => x.coordValue).ThenBy(x => x.sheetY).ThenBy(x => x.sheetX).ToList();

            coordList = sortedList;

            sortedList = null;
            GC.Collect();

            int cnt = coordList.Count;


            for (int i = 0; i < cnt; i++)
            {
                TickCoord tc1 = coordList[i];

                if (tc1.isEasting == true && !gtList.Exists(element => element == tc1.coordValue))
                {
                    gtList.Add(tc1.coordValue);

                    double E1, N1;
                    gridXY(tc1.sheetX, tc1.sheetY, out E1, out N1);
                    for (int j = i + 1; j < cnt; j++)
                    {
                        TickCoord tc2 = coordList[j];
                        double E2, N2;
                        gridXY(tc2.sheetX, tc2.sheetY, out E2, out N2);

                        // Runs only on the first comparison made, taking the grid bearing from the
                        // sheet vector between the first two sorted crossings.
                        if (eBrg == -500)
                        {
                            double ds = 0;
                            SurveyMaths.polar(tc1.sheetX - tc2.sheetX, tc1.sheetY - tc2.sheetY, ref eBrg, ref ds);
                        }


                        // Matches by easting recomputed through gridXY, to within 0.00001, so both
                        // crossings must map back to the same value.
                        if (tc2.isEasting == true && Math.Abs(E1 - E2) < 0.00001)
                        {
                            TickCoord gtc;
                            gtc = new TickCoord();


                            gtc.coordValue = E1;
                            if (N1 > N2)
                            {
                                double tmp = N1;
                                N1 = N2;
                                N2 = tmp;
                            }

                            // Same rounding as in Init, but the <= below keeps a multiple equal to
                            // the upper northing.
                            startN = N1 - (N1 % gridSpacing);
                            nextN = startN > N1 ? startN : startN + gridSpacing;

                            while (nextN <= N2)
                            {
                                TickCoord gntc;
                                gntc = new TickCoord();

                                gridEN(E1, nextN, out gntc.sheetX, out gntc.sheetY);
                                gntc.coordValue = E1;

                                tickList.Add(gntc);

                                nextN += gridSpacing;
                            }

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps sheet metres to ground. The offset from titleList[0] becomes a distance and an
        /// angle from the x axis; 90 minus that angle plus rotation gives the bearing, and the
        /// distance times scale is laid off from the origin.
        /// </summary>
        internal void gridXY(double x, double y, out double E, out double N)
        {
            double dx = 0, dy = 0;
            dx = x - titleList[0].x;
            dy = y - titleList[0].y;
            double dist = Math.Sqrt(dx * dx + dy * dy);
            double bRg = 0;
            if (dx != 0) bRg = Math.Atan(dy / dx) * 180 / Math.PI;
            else
            {
                if (y >= 0) bRg = 90;
                else if (y < 0) bRg = 270;
            }

            E = dist * scale * Math.Sin((rotation + 90 - bRg) * Math.PI / 180) + OriginE;
            N = dist * scale * Math.Cos((rotation + 90 - bRg) * Math.PI / 180) + OriginN;
        }
        /// <summary>
        /// Takes the bearing and distance of a ground point from the origin, removes the plot
        /// rotation, divides by scale and multiplies by 1000, so the result is in sheet
        /// millimetres, while gridXY takes metres.
        /// </summary>
        internal void gridEN(double E, double N, out double x, out double y)
        {
            double dist = 0, brg = 0;
            SurveyMaths.polar(E - OriginE, N - OriginN, ref brg, ref dist);

            x = dist / scale * 1000 * Math.Sin((360 - rotation + brg) * Math.PI / 180);
            y = dist / scale * 1000 * Math.Cos((360 - rotation + brg) * Math.PI / 180);
        }
    }
}
