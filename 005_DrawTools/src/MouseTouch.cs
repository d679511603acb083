/*
 * Plain state objects used around drawing-area input and output. TouchAttributes records a pointer
 * position in screen and world coordinates together with modifier flags. ZoomAttributes describes
 * a zoom request, and SetPointCoords and SetScale settle its mode and amount before use.
 * PlotSheetTracker keeps plot sheet layout and keeps a page-settings object in step with the app's
 * printer settings. SnapCriteria carries three selection flags.
 */
using System.Collections;

using JaltaRa;
using Base;
using DrawTools;
using CommonSettings;
using File_MCD;
using Base.Drawing;

namespace DrawTools
{
    public class TouchAttributes
    {
        public bool ControlKey;
        public bool ShiftKey;
        public bool HeldDown;
        public PointD WorldPoint = new PointD();
        public PointI ScreenPoint = new PointI();
        public Base.Drawing.WorldPoint[] Poly = new Base.Drawing.WorldPoint[5] { new Base.Drawing.WorldPoint(), new Base.Drawing.WorldPoint(), new Base.Drawing.WorldPoint(), new Base.Drawing.WorldPoint(), new Base.Drawing.WorldPoint() };

        public TouchAttributes()
        {
        }

        public void SetKeys(Keys modifier)
        {
            // Each flag is set only when the whole modifier equals that one value. A modifier
            // combining both values (65536 + 131072 = 196608) therefore sets neither, and every
            // call clears a flag that no longer matches.
            ControlKey = (int)modifier == 131072;
            ShiftKey = (int)modifier == 65536;
        }

        public override string ToString()
        {
            return WorldPoint.ToString() + ":" + ScreenPoint.ToString();
        }

        public void SetPoints(PointI screen, PointD world)
        {
            // Copies coordinates into the existing point objects, so references already held to
            // ScreenPoint or WorldPoint see the new values.
            ScreenPoint.Copy(screen.X, screen.Y);
            WorldPoint.Copy(world.X, world.Y);
        }
    }

    public class ZoomAttributes
    {
        public uint ptno;
        public double e;
        public double n;
        public bool CentreNow;
        public bool ClearStackNow;
        public bool ZoomWheel;
        public float amount = 1;
        public ZoomScaleType ZoomType = ZoomScaleType.ViewCenter;
        /// <summary>
        /// Stays true for every constructor except the parameterless one, which turns it off.
        /// </summary>
        public bool SavePreviousNow = true;

        public ZoomAttributes()
        {
            SavePreviousNow = false;
        }

        public ZoomAttributes(bool centre)
        {
            CentreNow = centre;
        }

        /// <summary>
        /// Only the two touch-point types get extra flags. Both save the previous view and mark a
        /// wheel zoom, and LastTouchPointWheel also centres. Any other type keeps the defaults.
        /// </summary>
        public ZoomAttributes(ZoomScaleType typeIn, float scaleIn)
        {
            ZoomType = typeIn;
            amount = scaleIn;

            switch (ZoomType)
            {
                case ZoomScaleType.LastTouchPoint:
                    CentreNow = false;
                    SavePreviousNow = true;
                    ZoomWheel = true;
                    break;
                case ZoomScaleType.LastTouchPointWheel:
                    CentreNow = true;
                    SavePreviousNow = true;
                    ZoomWheel = true;
                    break;
            }
        }


        public ZoomAttributes(float scaleNo, uint pointNo, bool centre)
        {
            ptno = pointNo;
            amount = scaleNo;
            CentreNow = centre;
        }

        /// <summary>
        /// A RandomPoint zoom stores the given coordinates directly. SetPointCoords keeps that type
        /// unless pt is above 0.
        /// </summary>
        public ZoomAttributes(uint pt, PointD xy)
        {
            ptno = pt;
            e = xy.X;
            n = xy.Y;
            ZoomType = ZoomScaleType.RandomPoint;
        }


        /// <summary>
        /// Clearing the stack also stops the previous view being saved. Passing false leaves
        /// SavePreviousNow as it was.
        /// </summary>
        public void SetClearFlag(bool clear)
        {
            ClearStackNow = clear;
            if (clear)
                SavePreviousNow = false;
        }

        /// <summary>
        /// Settles the zoom target. A point number above 0 takes priority and fills e and n from
        /// the manager. Otherwise, a zoom that is neither centred nor RandomPoint falls back to
        /// LastTouchPoint.
        /// </summary>
        public void SetPointCoords(MCDManager mcdMng)
        {
            if (ptno > 0)
            {
                // get point coordinates
                mcdMng.GetPointCoords(ptno, ref e, ref n);
                ZoomType = ZoomScaleType.PointNoGiven;
            }
            else if (!CentreNow && ZoomType != ZoomScaleType.RandomPoint)
                ZoomType = ZoomScaleType.LastTouchPoint;
        }

        /// <summary>
        /// An amount that iszero judges to be zero is replaced by 1, the field's default.
        /// </summary>
        public void SetScale()
        {
            if (SurveyMaths.iszero(amount))
                amount = 1;
        }

        public override string ToString()
        {
            return ptno.ToString() + ":" + e.ToString("0.000") + ":" + n.ToString("0.000");
        }
    }

    public class PlotSheetTracker
    {
        public bool portrait;
        public double east = 0;
        public double north = 0;
        public double scale;
        public double rotation = 0;
        public float width;
        public float height;
        public float rows;
        public float cols;
        public float lap;
        public ListTitleBlock ttl;
        public bool resetNorthPoint = false; 
        public MCsymbolfile NorthPoint;
        public Base.PageSettings printerPageSettings;

        public string DXFPlotName = "";
        public string paperSize = "";

        public JaltaRa.PointD OriginPoint = new JaltaRa.PointD();

        public string output = "";
        public string colour = "";
        public string bw = "";
        public string greyScale = "";
        public int clearKey = -1;
        public long printsettingsID = -1;
        public ArrayList origins = new ArrayList();
        public bool IsPageSettingDirty = true;


        public JaltaRa.PointD northInsertPoint = new JaltaRa.PointD();

        public PlotSheetTracker(DrawAreaControl drawArea)
        {
            // The constructor calls GetPrinterSettings while paperSize is still empty and portrait
            // is false, so the first page settings come from those defaults.
            IsPageSettingDirty = true;
            printerPageSettings = GetPrinterSettings(drawArea);
        }


        /// <summary>
        /// Rebuilds the page settings only when none exist or the dirty flag is set. After that it
        /// always copies the printable area, truncated to int, plus the paper size and orientation
        /// into the app's printer settings, and clears the flag. The orientation argument passed is
        /// the inverse of portrait.
        /// </summary>
        public Base.PageSettings GetPrinterSettings(DrawAreaControl drawArea)
        {
            if (printerPageSettings == null || IsPageSettingDirty)
            {
                Base.Drawing.RectangleF page = CStools.GetPaperDimensions(paperSize, false);
                
                // set up the page and get the new size in case we are using a new paper size
                printerPageSettings = Base.Platform.GetPageSettings(page, !portrait);
            }
            
            drawArea.GetApp().PgmSet.GetPrinterSettings.Width = (int)printerPageSettings.PrintableArea.Width;
            drawArea.GetApp().PgmSet.GetPrinterSettings.Height = (int)printerPageSettings.PrintableArea.Height;
            
            drawArea.GetApp().PgmSet.GetPrinterSettings.PaperType = paperSize;
            drawArea.GetApp().PgmSet.GetPrinterSettings.Portrait = portrait;

            IsPageSettingDirty = false;
            return printerPageSettings;
        }

        public void SetPrinterSettings(DrawAreaControl drawArea)
        {
            drawArea.GetApp().PgmSet.GetPrinterSettings.PaperType = paperSize;
            drawArea.GetApp().PgmSet.GetPrinterSettings.Portrait = portrait;
        }

        /// <summary>
        /// Reloads paper, orientation, origin, scale and rotation from the app's plot settings. It
        /// marks the page settings dirty so the next GetPrinterSettings rebuilds them. A zero
        /// origin falls back to the job extents' minimum easting or northing, and a zero scale
        /// falls back to 100. origins is emptied and refilled with east, then north.
        /// </summary>
        public void SetDefaultsForPDF(DrawAreaControl drawArea, string plotsheet)
        {
            origins.Clear();
            paperSize = drawArea.GetApp().PgmSet.GetPlotSettings.PaperSize;
            portrait = drawArea.GetApp().PgmSet.GetPlotSettings.Portrait;
            IsPageSettingDirty = true;
            east = drawArea.GetApp().PgmSet.DistanceValue(drawArea.GetApp().PgmSet.GetPlotSettings.OriginX);
            north = drawArea.GetApp().PgmSet.DistanceValue(drawArea.GetApp().PgmSet.GetPlotSettings.OriginY);

            if (SurveyMaths.iszero(east))
                east = drawArea.MCDMng.JobExtents.mine;
            if (SurveyMaths.iszero(north))
                north = drawArea.MCDMng.JobExtents.minn;

            origins.Add(east);
            origins.Add(north);

            scale = drawArea.GetApp().PgmSet.DistanceValue(drawArea.GetApp().PgmSet.GetPlotSettings.PlotScale);
            rotation = drawArea.GetApp().PgmSet.NumberValue(drawArea.GetApp().PgmSet.GetPlotSettings.Rotation);
            colour = "Y";
            rows = 1F;
            cols = 1F;
            lap = 0.1F;

            if (SurveyMaths.iszero(scale))
                scale = 100;

            // now get the title block
            string fullpath = Utility.FindSupportFile(drawArea, plotsheet + ".ttl","");
            ttl = null;
            ttl = new ListTitleBlock(drawArea, drawArea.GetApp(), 1, plotsheet, fullpath);
            
            OriginPoint.Copy(east, north);
        }
    }


	public class SnapCriteria
	{
		public bool AllowLocked;
        public bool ConsoleOnly;
        /// <summary>
        /// Defaults to true; only the one-argument constructor can turn it off.
        /// </summary>
        public bool SelectNow = true;

		public SnapCriteria()
		{
		}

        public SnapCriteria(bool sel)
        {
            SelectNow = sel;
        }
	}

}
