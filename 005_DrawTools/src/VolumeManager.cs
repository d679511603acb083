/*
 * Adds up cut, fill and net volume over a triangulated surface, one triangle at a time, and tracks
 * the area of triangles it rejects. CalculateVolume fills in missing vertex heights, turns the top
 * and bottom heights into two prism volumes and passes their difference to TotalVolumeCalculator,
 * which adds it to the running totals. A rejected triangle adds the area last stored by
 * SetParentArea to the rejected total. GetResults formats the totals as text lines.
 */
using System;
using JaltaRa;
using DrawTools.App;


namespace DrawTools
{
    class VolumeManager
    {
        private double cutVolume;
        private double fillVolume;
        private double totalVolume;

        private double totalArea;
        private double totalRejectArea;

        /// <summary>
        /// Area from the latest SetParentArea call; it stays until the next call, so every
        /// RejectTriangle adds it again.
        /// </summary>
        private double parentArea;

        private DrawAreaControl dac;
        private AppManager App;

        public VolumeManager(DrawAreaControl drawArea)
        {
            this.dac = drawArea;
            this.App = drawArea.GetApp();                   
        }


        /// <summary>
        /// Adds the parent area, not the triangle's own area, so the rejected total stays zero if
        /// SetParentArea was never called.
        /// </summary>
        public void RejectTriangle()
        {
            this.totalRejectArea += this.parentArea;
        }


        public void SetParentArea(double e1, double n1, double e2, double n2, double e3, double n3)
        {
            this.parentArea = SurveyMaths.AreaTriangle(e1, n1, e2, n2, e3, n3);
        }


        public void CalculateVolume(double e1, double n1, double h1t, double h1b, double e2, double n2, double h2t, double h2b, double e3, double n3, double h3t, double h3b)
        {
            double area = SurveyMaths.AreaTriangle(e1, n1, e2, n2, e3, n3);

            // Degenerate triangles add nothing and are not counted as rejected.
            if (SurveyMaths.iszero(area))
                return;

            // Rejects a triangle more than 10 area units larger than its parent; the check is
            // skipped while the parent area is zero.
            if (!SurveyMaths.iszero(this.parentArea) && area > this.parentArea + 10.0) // Reject abnormal triangle
            {
                this.RejectTriangle();
                return;
            }

            // A vertex with only one null height copies the other, so its top and bottom match and
            // that vertex adds no difference; both null rejects the triangle.
            if (SurveyMaths.isequal(h1t, this.App.PgmSet.NULLHeightWorld))
            {
                if (SurveyMaths.isequal(h1b, this.App.PgmSet.NULLHeightWorld))
                {
                    this.RejectTriangle();
                    return;
                }
                h1t = h1b;
            }
            else if (SurveyMaths.isequal(h1b, this.App.PgmSet.NULLHeightWorld))
            {
                h1b = h1t;
            }


            if (SurveyMaths.isequal(h2t, this.App.PgmSet.NULLHeightWorld))
            {
                if (SurveyMaths.isequal(h2b, this.App.PgmSet.NULLHeightWorld))
                {
                    this.RejectTriangle();
                    return;
                }
                h2t = h2b;
            }
            else if (SurveyMaths.isequal(h2b, this.App.PgmSet.NULLHeightWorld))
            {
                h2b = h2t;
            }

            if (SurveyMaths.isequal(h3t, this.App.PgmSet.NULLHeightWorld))
            {
                if (SurveyMaths.isequal(h3b, this.App.PgmSet.NULLHeightWorld))
                {
                    this.RejectTriangle();
                    return;
                }
                h3t = h3b;
            }
            else if (SurveyMaths.isequal(h3b, this.App.PgmSet.NULLHeightWorld))
            {
                h3b = h3t;
            }

            // Area times mean height gives the prism volume; for area 6 and top heights 3, 4 and 5
            // it is 6 * 12 / 3 = 24.
            double topVolume = area * (h1t + h2t + h3t) / 3;
            double bottomVolume = area * (h1b + h2b + h3b) / 3;

            // A positive difference counts as cut and a negative one as fill.
            this.TotalVolumeCalculator(topVolume - bottomVolume, area);
        }




        public void TotalVolumeCalculator(double volume, double area)
        {
            // Volumes within 0.000001 of zero skip cut and fill but still reach the net total.
            if (SurveyMaths.ispointgreaterthan(Math.Abs(volume), 0.000001))
            { 
                if (volume > 0)
                {
                    if (!Double.IsNaN(volume))
                        this.cutVolume += volume;
                }
                else
                {
                    // Subtracting the negative volume keeps fill as a positive amount.
                    if (!Double.IsNaN(volume))
                        this.fillVolume -= volume;
                }
            }                               

            if(!Double.IsNaN(volume))
                this.totalVolume += volume;

            if (!Double.IsNaN(area))
                this.totalArea += area;

        }

        public string[] GetResults()
        {
            // Slots 3 to 5 stay null unless the rejected area is above 0.5; slots 6 to 9 are
            // always null.
            string[] sv = new string[10];
            sv[0] = string.Format("Cut.... {0}{1:0.000}", ' ', this.cutVolume);
            sv[1] = string.Format("Fill... {0}{1:0.000}", ' ', this.fillVolume);
            sv[2] = string.Format("Total.. {0}{1:0.000}", ' ', this.totalVolume);
            if(SurveyMaths.isgreaterthan(this.totalRejectArea, 0.5))
            {
                sv[3] = "...";
                sv[4] = "...Triangles Rejected...";
                sv[5] = string.Format("Rejected Area... {0}{1:0.0} sq", ' ', this.totalRejectArea);
            }
            return sv;
        }

    }
}
