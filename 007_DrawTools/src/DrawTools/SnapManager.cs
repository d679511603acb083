/*
 * Manages snap markers for up to twelve snap types, each type number indexing one slot in three
 * parallel arrays: a pen key, a symbol index and a cursor bitmap. GetSnapPenIndex allocates the
 * arrays on first use and returns -2. SetSnapsInitial then registers one pen per type with the pen
 * manager, loads each type's bitmap from resources and looks up each type's symbol. Colours come
 * from the colour settings passed to the constructor. ClearPensAndBitmaps disposes the bitmaps and
 * nulls the arrays, so the next GetSnapPenIndex allocates them again.
 */
using System;

namespace DrawTools
{
    /// <summary>
    /// Summary description for SnapManager.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SnapManager : IDisposable
    {
        private bool disposed = false;            // is it disposed
        /// <summary>
        /// Source of every grip and snap colour; methods that read colours need the settings
        /// constructor and must not run after Close nulls this.
        /// </summary>
        private CommonSettings.CurrentSettings pgmset = null;

        /// <summary>
        /// Mouse state flags reset by every Clear overload; the pen, symbol and bitmap arrays are
        /// left alone.
        /// </summary>
        public bool MouseDouble = false;
        public bool SkipMouseClick = false;

        /// <summary>
        /// The three arrays are indexed by snap type (0 to 11) and are allocated together by
        /// GetSnapPenIndex.
        /// </summary>
        public int[] SnapPenKeys;
        public int[] SnapSymbolIndexs;
        public Base.Images.BitmapObject[] SnapBitmaps;

        public SnapManager()
        {
            //
            // Must clear!
            //
            Clear(true);
        }

        public SnapManager(CommonSettings.CurrentSettings settings)
            : this()
        {
            //
            // Must clear!
            //
            Clear(true);

            pgmset = settings;
        }

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposed == false)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // Dispose managed resources.
                    Close();
                }
            }
            disposed = true;
        }
        #endregion


        #region General Methods
        public void Close()
        {
            try
            {
                Clear();

                pgmset = null;
            }
            catch
            {
            }
        }

        public void Clear()
        {
            Clear(false);
        }

        /// <summary>
        /// Clears the pens and bitmaps.
        /// </summary>
        public void ClearPensAndBitmaps()
        {
            SnapPenKeys = null;
            SnapSymbolIndexs = null;
            if (SnapBitmaps != null)
            {
                foreach (Base.Images.BitmapObject bmo in SnapBitmaps)
                {
                    if (bmo != null)
                        bmo.Dispose();
                }
                SnapBitmaps = null;
            }
        }
        public int Count()
        {
            return 0;
        }
        /// <summary>
        /// The create argument is ignored; only the two mouse flags are reset.
        /// </summary>
        public void Clear(bool create)
        {
            MouseDouble = false;
            SkipMouseClick = false;
        }

        /// <summary>
        /// Sets the default snap color based on settings.defaultSnapColor and allowNew.
        /// </summary>
        /// <param name="snapcolor">The snapcolor.</param>
        /// <param name="allowNew">if set to <c>true</c> [allow new].</param>
        public void SetDefaultSnapColor(ref Base.Drawing.Color snapcolor, bool allowNew)
        {
            SetDefaultSnapColor(ref snapcolor, allowNew, 0);
        }

        /// <summary>
        /// Sets the default snap color based on settings.defaultSnapColor and allowNew.
        /// </summary>
        /// <param name="snapcolor">The snapcolor.</param>
        /// <param name="allowNew">if set to <c>true</c> [allow new].</param>
        public void SetDefaultSnapColor(ref Base.Drawing.Color snapcolor, bool allowNew, int overrideColour)
        {
            if (overrideColour != 0)
            {
                snapcolor = pgmset.GetColourSettings.GetBaseColor((Base.MCColor)overrideColour);
            }
            else
            {
                if (allowNew)
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(Base.MCColor.GripNewPointColor);
                else
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(Base.MCColor.GripNormalColor);
            }
        }

        /// <summary>
        /// Gets the default snap color from the settings.
        /// </summary>
        public Base.Drawing.Color GetDefaultSnapColor()
        {
            return pgmset.GetColourSettings.GetBaseColor(Base.MCColor.GripNormalColor);
        }

        /// <summary>
        /// Gets the snap pen index and possibly a deals with a symbol
        /// </summary>
        /// <param name="snaptype">type of point</param>
        /// <returns>pen index</returns>
        public int GetSnapPenIndex(int snaptype)
        {
            if (SnapPenKeys == null)
            {
                SnapPenKeys = new int[12];
                SnapSymbolIndexs = new int[12];
                SnapBitmaps = new Base.Images.BitmapObject[12];

                return -2;
            }
            return SnapPenKeys[snaptype];
        }

        /// <summary>
        /// Gets the snap symbol index.
        /// </summary>
        /// <param name="snaptype">The snaptype.</param>
        /// <returns></returns>
        public int GetSnapSymbolIndex(int snaptype)
        {
            // -1 means the arrays have not been allocated yet; after allocation an unfilled slot
            // reads 0.
            if (SnapSymbolIndexs == null)
                return -1;
            return SnapSymbolIndexs[snaptype];
        }

        public JaltaRa.PointI GetPointOffset(JaltaRa.PointD point, DrawControlManager DcmMng, bool bitmapNotScreen)
        {
            JaltaRa.PointI p = DcmMng.WorldToScreenOrBitmap(point.X, point.Y, bitmapNotScreen);

            // Shifts the screen or bitmap position by a fixed offset before returning it.
            p.Offset(-50, -88);
            return p;
        }

        public Base.Images.BitmapObject GetSnapSymbolBitmap(int snaptype)
        {
            if (SnapBitmaps == null)
                return null;
            return SnapBitmaps[snaptype];
        }

        /// <summary>
        /// Needs the arrays from a prior GetSnapPenIndex call, because both steps write into them
        /// without a null check.
        /// </summary>
        public int SetSnapsInitial(SymbolManager SymMng, int snaptype, Base.PenManager penMng)
        {
            int snapindex = SetSnapPenIndexs(snaptype, penMng);
            SetSnapSymbolIndexs(SymMng);

            return snapindex;
        }

        /// <summary>
        /// Registers a pen for each of the twelve types at half the first pen's width, coloured by
        /// SetSnapColor with allowNew true, so each type gets a colour. Only types with a resource
        /// name get a bitmap; other bitmap slots stay null.
        /// </summary>
        private int SetSnapPenIndexs(int snaptype, Base.PenManager penMng)
        {
            float penwidth = penMng.GetFirstPenWidth();
            Base.Drawing.Color snapcolor = GetDefaultSnapColor();

            //
            //  We create for all types
            //
            for (int snaptypex = 0; snaptypex < 12; snaptypex++)
            {
                SetSnapColor(ref snapcolor, snaptypex, true);
                SnapPenKeys[snaptypex] = penMng.Set(new Base.Drawing.Pen(snapcolor, penwidth * 0.5f,
                                                             false, Base.Drawing.DashStyle.Solid));
                string name = GetSymbolName(snaptypex, true);
                if (!String.IsNullOrEmpty(name))
                {
                    // The stream is disposed when the block ends, so the bitmap is built entirely
                    // inside it.
                    using (System.IO.Stream istr = ResourcesBase.PDN_Resources.GetImageStream("Cursors", name))
                    {
                        SnapBitmaps[snaptypex] = Base.ImageTools.GetBitmapObject(istr);
                    }
                }
            }
            return SnapPenKeys[snaptype];
        }

        public void SetSnapSymbolIndexs(SymbolManager SymMng)
        {
            //
            //  We create for all types
            //
            for (int snaptype = 0; snaptype < 12; snaptype++)
            {
                int index = -1;
                // Types with no symbol name are looked up with "", and whatever index the symbol
                // manager leaves, starting from -1, is stored.
                SymMng.GetSymbol(File_MCD.MC_Constants.SymbolType.Symbol, GetSymbolName(snaptype, false), ref index);
                SnapSymbolIndexs[snaptype] = index;
            }
        }

        /// <summary>
        /// resourceName selects the PNG file name used for cursor bitmaps; otherwise it gives the
        /// symbol name used with the symbol manager. FromReference, FileSnap and unknown types have
        /// neither and return "".
        /// </summary>
        public string GetSymbolName(int snaptype, bool resourceName)
        {
            switch ((SnapType)snaptype)
            {
                case SnapType.FromReference:
                    return "";
                case SnapType.FileSnap:
                    return "";
                case SnapType.GridSnap:
                    return resourceName ? "Grid-Snap.png" : "snapg";
                case SnapType.SnapPoint:
                    return resourceName ? "Point-Snap.png" : "snapp";
                case SnapType.Midpoint:
                    return resourceName ? "MidPoint-Snap.png" : "snapm";
                case SnapType.Tangent:
                    return resourceName ? "Tangent-Snap.png" : "snapt";
                case SnapType.Ortho:
                    return resourceName ? "Ortho-Snap.png" : "snapo";
                case SnapType.Perpendicular:
                    return resourceName ? "90-Degree-Snap.png" : "snaps";
                case SnapType.SegmentLine:
                // Both segment kinds share one image and one symbol.
                case SnapType.Segment:
                    return resourceName ? "Line-Or-Arc-Snap.png" : "snapl";
                case SnapType.Aligned:
                    return resourceName ? "Aligned-Snap.png" : "snapa";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Sets the color of the snap.
        /// </summary>
        /// <param name="snapcolor">The snapcolor.</param>
        /// <param name="snaptype">Type of the snap.</param>
        public void SetSnapColor(ref Base.Drawing.Color snapcolor, int snaptype, bool allowNew)
        {
            // FileSnap and GridSnap share one colour, and both segment kinds share another. An
            // unknown type changes the colour only when allowNew is true; otherwise the caller's
            // colour is kept.
            switch ((SnapType)snaptype)
            {
                case SnapType.FromReference:
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(Base.MCColor.GripSelectedColor);
                    break;
                case SnapType.FileSnap:
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(Base.MCColor.GripGridSnapColor);
                    break;
                case SnapType.GridSnap:
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(Base.MCColor.GripGridSnapColor);
                    break;
                case SnapType.SnapPoint:
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(Base.MCColor.GripPointSnapColor);
                    break;
                case SnapType.Midpoint:
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(Base.MCColor.GripMidpointSnapColor);
                    break;
                case SnapType.Tangent:
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(Base.MCColor.GripTangentSnapColor);
                    break;
                case SnapType.Ortho:
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(Base.MCColor.GripOrthoSnapColor);
                    break;
                case SnapType.Aligned:
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(Base.MCColor.GripAlignedSnapColor);
                    break;
                case SnapType.Perpendicular:
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(Base.MCColor.GripPerpendicularSnapColor);
                    break;
                case SnapType.SegmentLine:
                case SnapType.Segment:
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(Base.MCColor.GripLineArcSnapColor);
                    break;
                default:
                    if (allowNew)
                        snapcolor = pgmset.GetColourSettings.GetBaseColor(Base.MCColor.GripNewPointColor);
                    break;
            }
        }

        #endregion
    }
}
