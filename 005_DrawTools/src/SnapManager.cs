/*
 * Keeps drawing resources for each snap type: pen keys, symbol indices and cursor bitmaps, each in
 * an array indexed by SnapOn value from 0 to SnapOn.End. It also holds two mouse flags that Clear
 * resets. GetSnapPenIndex allocates the arrays on its first call and returns -2. SetSnapsInitial
 * must come after that call, because it fills the arrays without creating them. Colours come from
 * the settings passed to the second constructor, chosen per type by SetSnapColor.
 * ClearPensAndBitmaps drops all three arrays, so the next GetSnapPenIndex starts the cycle again.
 */
using System;
using System.IO;
using Base;
using Base.Drawing;
using Base.Images;
using File_MCD.MC_Constants;
using CommonSettings;
using ResourcesBase;
using ControlBase;
using File_MCD;
using JaltaRa;

namespace DrawTools
{
    public class SnapManager : IDisposable
    {
        private bool disposed = false; // signal variable
        /// <summary>
        /// Source of every colour; null after the default constructor or Close, when the colour
        /// methods cannot be used.
        /// </summary>
        private CurrentSettings pgmset;
        public bool MouseDouble = false;
        public bool SkipMouseClick = false;

        /// <summary>
        /// Keys returned by PenManager.Set, one per snap type.
        /// </summary>
        public int[] SnapPenKeys = null;
        public int[] SnapSymbolIndexs = null;
        public BitmapObject[] SnapBitmaps = null;

        public SnapManager()
        {
            Clear(true);
        }
        public SnapManager(CurrentSettings settings): this()
        {
            Clear(true);
            pgmset = settings;
        }
        public void Dispose()
        {
            // Take yourself off of the Finalization queue to prevent finalization code for this object from executing a second time
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Dispose encapsulated objects
                    Close();
                }

            }
            disposed = true;
        }

        /// <summary>
        /// Exceptions are swallowed, and the settings are dropped, so colour lookups need a new
        /// instance afterwards.
        /// </summary>
        public void Close()
        {
            try
            {
                Clear();
                pgmset = null;
            }
            catch { }
        }

        public void Clear()
        {
            Clear(false);
        }

        /// <summary>
        /// The pen and symbol arrays are dropped even when no bitmap array exists; each bitmap
        /// present is disposed first.
        /// </summary>
        public void ClearPensAndBitmaps()
        {
            SnapPenKeys = null;
            SnapSymbolIndexs = null;
            if(SnapBitmaps != null)
            {
                for(int x=0;x< SnapBitmaps.Length;x++)
                {
                    if(SnapBitmaps[x] != null)
                    {
                        SnapBitmaps[x].Dispose();
                    }
                }
                SnapBitmaps = null;
            }
        }

        public int Count()
        {
            return 0;
        }

        public void Clear(bool create)
        {
            MouseDouble = false;
            SkipMouseClick = false;
        }

        public void SetDefaultSnapColor(ref Color snapcolor, bool allowNew)
        {
            SetDefaultSnapColor(ref snapcolor, allowNew, 0);
        }
        /// <summary>
        /// A non-zero overrideColour is read as an MCColor and wins over allowNew. Otherwise New is
        /// used when allowNew is set, and Text when it is not.
        /// </summary>
        public void SetDefaultSnapColor(ref Color snapcolor, bool allowNew, int overrideColour)
        {
            if (overrideColour != 0)
            {
                snapcolor = pgmset.GetColourSettings.GetBaseColor((MCColor)overrideColour);
            }
            else if (allowNew)
            {
                snapcolor = pgmset.GetColourSettings.GetBaseColor(MCColor.New);
            }
            else
            {
                snapcolor = pgmset.GetColourSettings.GetBaseColor(MCColor.Text);
            }
        }

        public Color GetDefaultSnapColor()
        {
            return pgmset.GetColourSettings.GetBaseColor(MCColor.Text);
        }

        /// <summary>
        /// A -2 result means the arrays were just created empty and still need SetSnapsInitial;
        /// later calls return the stored key. snaptype must lie between 0 and SnapOn.End.
        /// </summary>
        public int GetSnapPenIndex(int snaptype)
        {
            if (SnapPenKeys == null)
            {
                SnapPenKeys = new int[(int)SnapOn.End + 1];
                SnapSymbolIndexs = new int[(int)SnapOn.End + 1];
                SnapBitmaps = new BitmapObject[(int)SnapOn.End + 1];
                return -2;
            }
            return SnapPenKeys[snaptype];
        }

        /// <summary>
        /// -1 until the arrays exist; afterwards, whatever SetSnapSymbolIndexs stored for the type.
        /// </summary>
        public int GetSnapSymbolIndex(int snaptype)
        {
            if (SnapSymbolIndexs == null)
            {
                return -1;
            }
            return SnapSymbolIndexs[snaptype];
        }

        /// <summary>
        /// Converts the world point to screen or bitmap pixels, then shifts it by a fixed (-50,
        /// -88).
        /// </summary>
        public PointI GetPointOffset(PointD point, DrawControlManager DcmMng, bool bitmapNotScreen)
        {
            PointI offset = DcmMng.WorldToScreenOrBitmap(point.X, point.Y, bitmapNotScreen);
            offset.Offset(-50, -88);
            return offset;
        }

        /// <summary>
        /// Null before the arrays exist, and also for types with no resource image: Tricross, Grid
        /// and unlisted values.
        /// </summary>
        public BitmapObject GetSnapSymbolBitmap(int snaptype)
        {
            if (SnapBitmaps == null)
            {
                return null;
            }
            return SnapBitmaps[snaptype];
        }

        /// <summary>
        /// Pens and bitmaps come first, then symbols; the return value is the pen key for snaptype
        /// only.
        /// </summary>
        public int SetSnapsInitial(SymbolManager SymMng, int snaptype, PenManager penMng)
        {
            int ret = SetSnapPenIndexs(snaptype, penMng);
            SetSnapSymbolIndexs(SymMng);
            return ret;
        }

        /// <summary>
        /// Each type gets a solid pen at half the first pen's width, e.g. a width of 2 gives 1.
        /// Since allowNew is true, SetSnapColor assigns a colour for every type, using New for
        /// unlisted ones. A bitmap is loaded from the Cursors resources only when the type has a
        /// resource name.
        /// </summary>
        private int SetSnapPenIndexs(int snaptype, PenManager penMng)
        {
            float width = penMng.GetFirstPenWidth();
            Color color = new Color();
            color = GetDefaultSnapColor();
            for (int x = 0; x <= (int)SnapOn.End; x++)
            {
                SetSnapColor(ref color, x, true);
                SnapPenKeys[x] = penMng.Set(new Pen(color, width * 0.5f, false, DashStyle.Solid));
                string path1 = GetSymbolName(x, true);
                if(!string.IsNullOrEmpty(path1))
                {
                    using (Stream image_path = PDN_Resources.GetImageStream("Cursors",path1))
                    {
                        SnapBitmaps[x] = ImageTools.GetBitmapObject(image_path);
                    }
                }
            }
            return SnapPenKeys[snaptype];
        }

        /// <summary>
        /// Looks up each type's short name among Design symbols, including types whose name is "".
        /// index starts at -1, so -1 is stored if the lookup leaves it unchanged.
        /// </summary>
        public void SetSnapSymbolIndexs(SymbolManager SymMng)
        {
            for (int x = 0; x <= (int)SnapOn.End; x++)
            {
                var symType = SymbolType.Design;
                int index = -1;
                SymMng.GetSymbol(symType, GetSymbolName(x, false), ref index);
                SnapSymbolIndexs[x] = index;
            }
        }

        /// <summary>
        /// resourceName true gives the image file name used for bitmaps; false gives the short name
        /// used for symbol lookup. StartLinkArc and ResizeLinkArc share both names.
        /// </summary>
        public string GetSymbolName(int snaptype, bool resourceName)
        {
            switch ((SnapOn)snaptype)
            {
                case SnapOn.Tricross:
                    return "";
                case SnapOn.Grid:
                    return "";
                case SnapOn.Plain:
                    if (resourceName)
                    {
                        return "Grid-Snap.png";
                    }
                    return "snapg";
                case SnapOn.Point:
                    if (resourceName)
                    {
                        return "Point-Snap.png";
                    }
                    return "snapp";
                case SnapOn.MidPoint:
                    if (resourceName)
                    {
                        return "MidPoint-Snap.png";
                    }
                    return "snapm";
                case SnapOn.Tangent:
                    if (resourceName)
                    {
                        return "Tangent-Snap.png";
                    }
                    return "snapt";
                case SnapOn.Ortho:
                    if (resourceName)
                    {
                        return "Ortho-Snap.png";
                    }
                    return "snapo";
                case SnapOn.Square:
                    if (resourceName)
                    {
                        return "90-Degree-Snap.png";
                    }
                    return "snaps";
                case SnapOn.StartLinkArc:
                case SnapOn.ResizeLinkArc:
                    if (resourceName)
                    {
                        return "Line-Or-Arc-Snap.png";
                    }
                    return "snapl";
                case SnapOn.Aligned:
                    if (resourceName)
                    {
                        return "Aligned-Snap.png";
                    }
                    return "snapa";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Grid and Plain share PlainGrid, the two link-arc types share Arc, and Aligned uses
        /// Intersection. An unlisted type gets New only when allowNew is true; otherwise the
        /// caller's colour is kept.
        /// </summary>
        public void SetSnapColor(ref Color snapcolor, int snaptype, bool allowNew)
        {
            switch ((SnapOn)snaptype)
            {
                case SnapOn.Tricross:
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(MCColor.Grid);
                    break;
                case SnapOn.Grid:
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(MCColor.PlainGrid);
                    break;
                case SnapOn.Plain:
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(MCColor.PlainGrid);
                    break;
                case SnapOn.Point:
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(MCColor.Point);
                    break;
                case SnapOn.MidPoint:
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(MCColor.MidPoint);
                    break;
                case SnapOn.Tangent:
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(MCColor.Tangent);
                    break;
                case SnapOn.Ortho:
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(MCColor.Ortho);
                    break;
                case SnapOn.Aligned:
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(MCColor.Intersection);
                    break;
                case SnapOn.Square:
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(MCColor.Square);
                    break;
                case SnapOn.StartLinkArc:
                case SnapOn.ResizeLinkArc:
                    snapcolor = pgmset.GetColourSettings.GetBaseColor(MCColor.Arc);
                    break;
                default:
                    if (allowNew)
                    {
                        snapcolor = pgmset.GetColourSettings.GetBaseColor(MCColor.New);
                    }
                    break;
            }
        }
    }
}
