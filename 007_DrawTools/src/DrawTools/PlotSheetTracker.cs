/*
 * Holds the settings for one plot sheet and keeps a cached page-settings object in step with
 * paperSize and portrait. These settings include paper size, orientation, origin, scale, rotation,
 * a rows-by-cols layout with lap, and a title block. The constructor builds the cache through
 * GetPrinterSettings. SetDefaultsForPDF reloads the values from the application's plot settings
 * and raises IsPageSettingDirty, so the next GetPrinterSettings call rebuilds the cache. Each
 * GetPrinterSettings call also writes the printable size, paper type and orientation into the
 * application's printer settings. SetPrinterSettings writes only paper type and orientation.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using InRoads;
using File_MCD;
using JaltaRa;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class PlotSheetTracker
    {
        public string DXFPlotName = "";
        public bool portrait;
        public string paperSize = "";
        public double east;
        public double north;
        public JaltaRa.PointD OriginPoint = new PointD();
        public double scale;
        public double rotation;
        public float width;
        public float height;
        public float rows;
        public float cols;
        public float lap;
        public string output = "";
        public string colour = "";
        public string bw = "";
        public string greyScale = "";
        /// <summary>
        /// Filled by SetDefaultsForPDF with two boxed doubles, east then north.
        /// </summary>
        public ArrayList origins=new ArrayList();
        public ListTitleBlock ttl;
        public bool resetNorthPoint;
        public MCsymbolfile NorthPoint;
        public JaltaRa.PointD northInsertPoint = new PointD();
        public int clearKey = -1;
        public long printsettingsID = -1;

        /// <summary>
        /// Forces GetPrinterSettings to rebuild the cached page settings instead of reusing them.
        /// SetDefaultsForPDF raises it after reloading paperSize and portrait, and
        /// GetPrinterSettings lowers it once the cache is rebuilt.
        /// </summary>
        public bool IsPageSettingDirty=true;

        public Base.PageSettings printerPageSettings;

        public PlotSheetTracker(DrawAreaControl drawArea)
        {
            this.IsPageSettingDirty = true;
            // paperSize is still empty and portrait false at this point, so the first cached
            // settings come from those defaults until SetDefaultsForPDF marks them dirty.
            this.printerPageSettings = GetPrinterSettings(drawArea);
        }

        public Base.PageSettings GetPrinterSettings(DrawAreaControl drawArea)
        {
            if (printerPageSettings == null || IsPageSettingDirty)
            {
                Base.Drawing.RectangleF rect = CommonSettings.CStools.GetPaperDimensions(paperSize, false);
                // The orientation flag passed here is the inverse of portrait.
                this.printerPageSettings = Base.Platform.GetPageSettings(rect, !portrait);
            }

            // Runs on every call, even when the cache is reused, so the application's printer
            // settings always mirror the cached printable area. Width and height are truncated to
            // int.
            drawArea.GetApp().PgmSet.GetPrinterSettings.Width = (int)printerPageSettings.PrintableArea.Width;
            drawArea.GetApp().PgmSet.GetPrinterSettings.Height = (int)printerPageSettings.PrintableArea.Height;
            drawArea.GetApp().PgmSet.GetPrinterSettings.PaperType = paperSize ;
            drawArea.GetApp().PgmSet.GetPrinterSettings.Portrait = portrait;

            this.IsPageSettingDirty = false;

            return printerPageSettings;
        }

        public void SetPrinterSettings(DrawAreaControl drawArea)
        {
            drawArea.GetApp().PgmSet.GetPrinterSettings.PaperType = paperSize ;
            drawArea.GetApp().PgmSet.GetPrinterSettings.Portrait = portrait;

        }


        public void SetDefaultsForPDF(DrawAreaControl drawArea, string plotsheet)
        {
            // Clears earlier entries so the list holds only this sheet's origin.
            origins.Clear();

            this.paperSize = drawArea.GetApp().PgmSet.GetPlotSettings.PaperSize ;
            this.portrait = drawArea.GetApp().PgmSet.GetPlotSettings.Portrait ;
            this.IsPageSettingDirty = true;
            this.east = drawArea.GetApp().PgmSet.DistanceValue(drawArea.GetApp().PgmSet.GetPlotSettings.OriginX);
            this.north = drawArea.GetApp().PgmSet.DistanceValue(drawArea.GetApp().PgmSet.GetPlotSettings.OriginY);
            // A zero origin from the plot settings falls back to the job extents. For example,
            // OriginX 0 and OriginY 250 give east = JobExtents.mine and north = 250.
            if(SurveyMaths.iszero(east))
                east = drawArea.MCDMng.JobExtents.mine;
            if(SurveyMaths.iszero(north))
                north = drawArea.MCDMng.JobExtents.minn;

            origins.Add(east);
            origins.Add(north);

this.scale = drawArea.GetApp().PgmSet.DistanceValue(drawArea.GetApp().PgmSet.GetPlotSettings.PlotScale );
            this.rotation = drawArea.GetApp().PgmSet.NumberValue(drawArea.GetApp().PgmSet.GetPlotSettings.Rotation );
            this.colour = "Y";
            // rows, cols and lap are fixed values here rather than read from the plot settings. A
            // single 1 by 1 sheet is assumed.
            this.rows=1;
            this.cols=1;
            this.lap=0.1f;
            if(SurveyMaths.iszero(scale))
                scale=100.0f;

            string filepath = Utility.FindSupportFile(drawArea, plotsheet + ".ttl", "");
            // ttl is nulled first, so if the ListTitleBlock constructor throws, no title block
            // from an earlier call is left behind.
            this.ttl=null;
            this.ttl = new ListTitleBlock(drawArea, drawArea.GetApp(), (short)1, plotsheet, filepath);
            // Copied after the zero fallbacks, so OriginPoint matches the values added to origins.
            this.OriginPoint.Copy(east, north);

        }

    }
}
