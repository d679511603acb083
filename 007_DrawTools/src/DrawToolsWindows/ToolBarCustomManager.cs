/*
 * Builds WinForms ToolStrip toolbars from lists of tool command strings and keeps them in step
 * with the toolbar definitions held in PgmSet.ToolBarMng. At start-up InitializeToolBar either
 * rebuilds every saved bar or creates one default bar from the CustomBar arrays and saves it.
 * Every strip is made by NewToolStrip, filled item by item through LoadToolBarItem, and handed to
 * the form with parent.CustomToolStripEvent. Later calls find strips by case-insensitive name.
 * lastBar, set by SetLastClickPoint, picks the bar that ToggleImage, ToggleText, HideToolBar,
 * GetCurrentBarDetails and GetCurrentBarTools act on, so it must be set first. A hooked menu
 * item's drop-down is rebuilt on each opening to list the bars with their visibility, and a click
 * raises MruOpenEvent with the bar name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Base;
using Base.Images;
using CommonSettings;
using ControlBase;
using ControlBase.CaldeLin;
using DrawTools;
using ResourcesBase;
using JaltaRa;
using Exception = System.Exception;
using String = System.String;

namespace DrawToolsWindows
{
    /// <summary>
    /// Keeps the live ToolStrips in toolStrips and changes the settings object and the strips
    /// together. Edits usually go to the settings first and are then rebuilt onto the matching
    /// strip.
    /// </summary>
    public class ToolBarCustomManager : System.IDisposable
    {
        /// <summary>
        /// Settings source; its ToolBarMng holds the saved bar definitions (name, icon size, text
        /// flag, tool list, position, visibility).
        /// </summary>
        private CurrentSettings PgmSet;
        /// <summary>
        /// Set only by Initialize(ToolStripMenuItem); the other Initialize overload hooks the popup
        /// without storing the item.
        /// </summary>
        private ToolStripMenuItem menuItemParent;
        /// <summary>
        /// Cleared and refilled on every drop-down opening with entries of the form "T:name" or
        /// "F:name", where T/F is the strip's current visibility.
        /// </summary>
        private List<string> mruList;

        /// <summary>
        /// Menu labels longer than this are cut to 40 characters and given a trailing "...", see
        /// GetShortDisplayName.
        /// </summary>
        private int maxDisplayLength = 40;

        /// <summary>
        /// Source of button bitmaps, looked up by keys such as "ToolBar.16.Draw.Draw.Line".
        /// </summary>
        public Base.Images.ImageList ImageMng;

        /// <summary>
        /// Image-key prefix used for 16-pixel icons; largeMenuKey is the 32-pixel counterpart.
        /// LoadToolBarItem and GetStandardToolBarItems choose between them from the small-image
        /// flag.
        /// </summary>
        private string smallMenuKey = "ToolBar.16";
        private string largeMenuKey = "ToolBar.32";
        private bool disposed;
        /// <summary>
        /// The strips this class has created, in creation order. NewToolStrip appends to
        /// toolStrips, ids and locations together, and Clear(bool) empties all three.
        /// </summary>
        private List<ToolStrip> toolStrips = new List<ToolStrip>();
        /// <summary>
        /// Default positions from NewToolStrip; SaveLocations overwrites them by the same index as
        /// toolStrips.
        /// </summary>
        private List<PointI> locations = new List<PointI>();
        private List<int> ids = new List<int>();
        /// <summary>
        /// Filled only by the four-argument SetLastClickPoint and reset to 0,0 by HideToolBar.
        /// </summary>
        private PointI lastPoint1 = new PointI();
        /// <summary>
        /// Name of the bar last clicked. Compared case-insensitively against strip names by the
        /// per-bar actions. An empty value matches no strip.
        /// </summary>
        private string lastBar = "";
        private string lastTool = "";

        public delegate void ToolBarOpenEventHandler(object sender, ToolBarOpenEventArgs e);
        /// <summary>
        /// Raised by OnMRUClicked with the Tag text of the clicked drop-down entry. It is only
        /// raised when a handler is attached.
        /// </summary>
        public event ToolBarOpenEventHandler MruOpenEvent;

        /// <summary>
        /// Built-in tool groups. In each array, element 0 is the group key, element 1 is a
        /// description, and the rest are commands such as "Draw.Line" or the word "Separator".
        /// GetKeyFromStandardTools and both GetStandardToolBarItems overloads walk it in this
        /// order.
        /// </summary>
        public ArrayList StandardList = new ArrayList
            {
                StandardBar01,
                StandardBar02,
                StandardBar03,
                StandardBar04,
                StandardBar05,
                StandardBar06,
                StandardBar07,
                StandardBar08,
                StandardBar09,
                StandardBar10,
                StandardBar11,
                StandardBar12,
                StandardBar13,
                StandardBar14,
                StandardBar15,
                StandardBar16
            };

        /// <summary>
        /// Default bar definitions. In each array, element 0 is a short title, element 1 becomes
        /// the bar name in AddNewCustomToolBar, and the rest are entries in the doubled
        /// "Group.Group.Command" form or "Separator".
        /// </summary>
        public ArrayList CustomList = new ArrayList
            {
                CustomBar01,
                CustomBar02,
                CustomBar03,
                CustomBar04,
                CustomBar05,
                CustomBar06,
                CustomBar07,
                CustomBar08,
                CustomBar09,
                CustomBar10,
                CustomBar11,
                CustomBar12,
                CustomBar13,
                CustomBar14,
                CustomBar15,
                CustomBar16,
                CustomBar17
            };

        /// <summary>
        /// Group key "Arc"; the commands after the description carry the same prefix, so the full
        /// image key for "Arc.Circle" is "ToolBar.16.Arc.Arc.Circle".
        /// </summary>
        public static string[] StandardBar01 = new[]
            {
                "Arc", "Arc Toolbar", "Arc.2Point", "Arc.3Point", "Arc.Circle", "Arc.TangentTwoLine",
                "Arc.TangentOneLine", "Arc.2ArcIntersection", "Arc.ArcLineIntersection", "Arc.Segment", "Arc.TrimExtend"
            };

        /// <summary>
        /// Contains "Separator" entries. The string form of GetStandardToolBarItems emits these as
        /// "Draw.Separator", while the image form keeps them only if the image list has that key.
        /// </summary>
        public static string[] StandardBar02 =
            new[]
                {
                    "Draw", "Draw Toolbar", "Draw.Point", "Draw.Line", "Draw.Traverse", "Draw.OffsetPoint",
                    "Draw.OffsetPointBatch", "Draw.Close", "Separator", "Draw.OffsetLine", "Draw.HalfAngle",
                    "Draw.AngleDistance", "Draw.SegmentLine", "Draw.TrimExtend", "Draw.Chamfer", "Separator", "Draw.2LineIntersection",
                    "Draw.Rectangle", "Draw.Polygon", "Draw.Pencil", "Draw.Image", "Separator", "Draw.String", "Draw.StringExplode", "Draw.StringAdd.Point", 
                    "Draw.StringRemove.Point", "Draw.StringSplit", "Draw.StringJoin", "Draw.StringReverse", "Draw.StringSection", "Draw.OffsetParallelString"
                };

        public static string[] StandardBar03 =
            new[]
                {
                    "Edit", "Edit Toolbar", "Edit.Cut", "Edit.Copy", "Edit.Paste", "Edit.Delete", "Separator", "Edit.Find", "Edit.PointSelectionLoad",
                    "Edit.PointAttributes", "Edit.Undo", "Edit.Redo", "Separator", "Edit.SelectAll", "Edit.MoveToBack", "Edit.MoveToFront"
                };

        public static string[] StandardBar04 = new[]
            {
                "View", "View Toolbar", "View.ZoomIn", "View.ZoomOut", "View.Pan", "Separator", "View.Redraw", "View.All", "View.Window", "View.Previous",
                "View.Save", "View.Load", "View.FullScreen", "Separator", "View.Numbers", "View.Codes", "View.Heights", "View.Symbols", "View.LineStyles", "View.LineThickness",
                "View.Grid", "View.Text", "View.Images", "View.ImagesLock", "Separator", "View.Contours", "View.Triangles", "View.Scale", "View.Messages"
            };

        public static string[] StandardBar05 =
            new[]
                {
                    "Layer", "Layers Toolbar", "Layer.Layers", "Layer.SetCurrent", "Layer.AllOn", "Layer.AllOff",
                    "Layer.Hide", "Layer.Freeze", "Layer.UnFreeze"
                };

        public static string[] StandardBar06 = new[]
            {
                "Tools", "Tools Toolbar", "Tools.Options", "Tools.UtilityNew", "Tools.Utility", "Tools.Minicom", "Tools.DataRecorder", "Tools.FieldCodeSettings",
                "Tools.CodeFile", "Tools.AddLinetype", "Tools.AddSymbol", "Tools.DXFNames", "Tools.AnnotateSettings", "Tools.Plugins", "Tools.ToolBars"
            };

        public static string[] StandardBar07 =
            new[] { "Text", "Text Toolbar", "Text.Add" };

        public static string[] StandardBar08 =
            new[] {
                      "File",
                      "File Toolbar", "File.New", "File.Open", "File.Save", "File.SaveExport","Separator", "File.PlotSettings", "File.PlotWindow",
                      "File.PrintCoords", "File.Setout","Separator", "File.PrinterSetup", "File.RecentFiles", "File.JobSummary"
                  };

        public static string[] StandardBar09 =
            new[] { "Query", "Query Toolbar", "Query.Point", "Query.Line", "Query.Arc", "Query.Attributes", "Separator", "Query.Offset", "Query.ArcOffset", "Query.Area" };

        public static string[] StandardBar10 =
            new[] { "Snap", "Snaps Toolbar", "Snap.Point", "Snap.GridRange", "Snap.Grid", "Snap.Ortho", "Snap.Mid", "Snap.Lines", "Snap.Tangent", "Snap.Perp" };

        public static string[] StandardBar11 =
            new[]
                {
                    "Change",
                    "Change Toolbar", "Change.Layer", "Change.Transform", "Change.Datum", "Change.Scale", "Change.Attributes",
                    "Change.Rotate", "Change.Mirror", "Change.MeanPoints", "Change.RegressionLinear", "Change.RegressionCurve"
                };

        public static string[] StandardBar12 =
            new[] { "Image", "Image Toolbar", "Image.GeoRefImage", "Image.ToggleTransparent", "Image.ResetImage", "Image.ResetScale", "Image.LockImage", "Image.UnlockImage" };


        public static string[] StandardBar13 =
            new[] {
                      "Annotate",
                      "Annotate Toolbar", "Annotate.Add", "Annotate.Delete", "Annotate.Update",
                      "Annotate.Reverse", "Annotate.Reverse.Bearing", "Annotate.Reverse.Both", "Annotate.Unlink"};


        public static string[] StandardBar14 =
            new[] { "Erase", "Erase Toolbar", "Erase.Object", "Erase.Layer", "Erase.Triangle", "Erase.Annotation.Layers" };

        public static string[] StandardBar15 =
            new[] { "Terrain", "Terrain Toolbar", "Terrain.Create", "Terrain.Settings", "Terrain.Volume", "Terrain.Section", "Terrain.Update" };

        public static string[] StandardBar16 =
            new[] { "Help", "Help Toolbar", "Help.Contents" };

        /// <summary>
        /// Default bar used by InitializeToolBar when nothing is saved and the default menu is not
        /// "Maths Day". An entry such as "File.File.New" becomes a button whose Tag is "File.New"
        /// once LoadToolBarItem drops the first segment.
        /// </summary>
        public static string[] CustomBar01 = new[] {
        "Standard", "Standard Tools", "File.File.New", "File.File.Open", "File.File.RecentFiles", "File.File.Save",
        "Separator", "Edit.Edit.Cut", "Edit.Edit.Copy", "Edit.Edit.Paste",
        "Separator", "Edit.Edit.Undo", "Edit.Edit.Redo",
        "Separator", "Edit.Edit.Find", "Edit.Edit.PointSelectionLoad", "Edit.Edit.PointAttributes",
      "Separator"};
        public static string[] CustomBar02 = new[] {
        "Print",
        "Print Tools",
        "File.File.SaveExport",
        "File.File.Setout", "Separator","File.File.PlotSettings","File.File.PlotWindow","File.File.PrintCoords","Separator","File.File.PrinterSetup","File.File.JobSummary"
    };
        public static string[] CustomBar03 = new[] {
        "Query",
        "Query Tools",
        "Query.Query.Point",
        "Query.Query.Line",
        "Query.Query.Arc",
        "Query.Query.Attributes", "Separator","Query.Query.Offset","Query.Query.ArcOffset", "Query.Query.Area"
    };
        public static string[] CustomBar04 = new[] {
        "Snaps",
        "Snaps Tools",
        "Snap.Snap.Point","Separator","Snap.Snap.GridRange",
        "Snap.Snap.Grid","Separator",
        "Snap.Snap.Ortho",
        "Snap.Snap.Mid",
        "Snap.Snap.Lines",
        "Snap.Snap.Tangent",
        "Snap.Snap.Perp"
    };
        public static string[] CustomBar05 = new[] {
        "Text",
      "Text And Annotation Tools",
        "View.View.Text",
      "Text.Text.Add", "Separator",
        "Annotate.Annotate.Add","Annotate.Annotate.Delete","Annotate.Annotate.Update",
      "Separator", "Annotate.Annotate.Reverse","Annotate.Annotate.Reverse.Bearing",
      "Annotate.Annotate.Reverse.Both","Annotate.Annotate.Unlink", "Separator",
        "Edit.Edit.MoveToBack","Edit.Edit.MoveToFront","Separator","Tools.Tools.AnnotateSettings"
    };
        public static string[] CustomBar06 = new[] {
        "Erase",
        "Erase Tools","Erase.Erase.Object","Erase.Erase.Layer","Erase.Erase.Triangle","Erase.Erase.Annotation.Layers"
    };
        public static string[] CustomBar07 = new[] {
        "Layers",
        "Layer Tools","Layer.Layer.Layers","Layer.Layer.SetCurrent","Separator","Layer.Layer.AllOn","Layer.Layer.AllOff","Separator","Change.Change.Layer",
        "Layer.Layer.Hide","Layer.Layer.Freeze","Layer.Layer.UnFreeze"
    };
        public static string[] CustomBar08 = new[] {
        "Change Entities",
        "Change Entity Tools",
        "Change.Change.Transform",
        "Change.Change.Datum",
    "Change.Change.Scale",
        "Change.Change.Attributes",
        "Change.Change.Rotate",
        "Change.Change.Mirror",
        "Change.Change.MeanPoints",
        "Change.Change.RegressionLinear","Change.Change.RegressionCurve"
    };
        public static string[] CustomBar09 = new[] {
        "Images",
        "Images Tools",
        "Draw.Draw.Image","Separator",
      "Image.Image.GeoRefImage","Image.Image.ToggleTransparent",
      "Image.Image.ResetImage","Image.Image.ResetScale",
      "Image.Image.LockImage","Image.Image.UnlockImage","Separator",
        "Edit.Edit.MoveToBack","Edit.Edit.MoveToFront","View.View.Images","View.View.ImagesLock"
    };
        public static string[] CustomBar10 = new[] {
        "View",
        "View Tools",
        "View.View.ZoomIn",
        "View.View.ZoomOut","View.View.Pan","Separator","View.View.Redraw",
        "View.View.All","View.View.Window","View.View.Previous","View.View.Save","View.View.Load","View.View.FullScreen","Separator",
        "View.View.Numbers","View.View.Codes","View.View.Heights","View.View.Symbols","View.View.LineStyles","View.View.LineThickness",
        "View.View.Grid","View.View.Text","View.View.Images","View.View.ImagesLock","Separator","View.View.Contours","View.View.Triangles","View.View.Scale",
        "View.View.Messages"
    };
        public static string[] CustomBar11 = new[] {
        "Draw",
        "New Entity Tools",
        "Draw.Draw.Point",
        "Draw.Draw.Line",
        "Draw.Draw.Traverse",
        "Draw.Draw.OffsetPoint",
        "Draw.Draw.OffsetPointBatch",
        "Draw.Draw.Close",
      "Separator",
        "Draw.Draw.OffsetLine",
        "Draw.Draw.HalfAngle",
        "Draw.Draw.AngleDistance",
        "Draw.Draw.SegmentLine",
        "Draw.Draw.TrimExtend",
        "Draw.Draw.Chamfer",
        "Separator",
        "Draw.Draw.Rectangle","Draw.Draw.Polygon","Draw.Draw.Pencil","Draw.Draw.Image"
    };
        public static string[] CustomBar12 = new[] {
        "Strings",
        "String Tools",
        "Draw.Draw.String","Separator",
        "Draw.Draw.StringExplode",
      "Draw.Draw.StringAdd.Point","Draw.Draw.StringRemove.Point","Draw.Draw.StringSplit",
      "Draw.Draw.StringJoin","Draw.Draw.StringReverse","Draw.Draw.StringSection","Separator","Draw.Draw.OffsetParallelString"
    };
        public static string[] CustomBar13 = new[] {
        "Arc",
        "Arc Tools","Arc.Arc.2Point","Arc.Arc.3Point","Arc.Arc.Circle",
        "Separator",
        "Arc.Arc.TangentTwoLine","Arc.Arc.TangentOneLine","Separator","Arc.Arc.Segment","Arc.Arc.TrimExtend"
    };
        public static string[] CustomBar14 = new[] {
        "Intersections",
      "Intersection Tools",
        "Draw.Draw.2LineIntersection","Separator","Arc.Arc.2ArcIntersection","Arc.Arc.ArcLineIntersection"
    };

        public static string[] CustomBar15 = new[] {
        "Terrain",
        "Terrain Tools",
        "Terrain.Terrain.Create",
        "Terrain.Terrain.Settings","Terrain.Terrain.Volume","Terrain.Terrain.Section","Terrain.Terrain.Update"
    };
        public static string[] CustomBar16 = new[] {
        "Tools",
        "Tools","Tools.Tools.Options", "Tools.Tools.Utility",
    "Tools.Tools.Minicom","Tools.Tools.DataRecorder","Tools.Tools.FieldCodeSettings",
    "Tools.Tools.CodeFile","Tools.Tools.AddLinetype","Tools.Tools.AddSymbol",
    "Tools.Tools.DXFNames",
        "Tools.Tools.AnnotateSettings",
      "Tools.Tools.Plugins",
    "Tools.Tools.ToolBars"
    };
        /// <summary>
        /// Default bar chosen instead of CustomBar01 when GetDefaultToolBarMenu returns "Maths
        /// Day". It mixes entries from several groups.
        /// </summary>
        public static string[] CustomBar17 = new[] {
        "Maths Day",
        "Maths Tutorial Tools",
        "File.File.New","File.File.Save",
    "Separator","View.View.ZoomIn","View.View.ZoomOut","View.View.All","Separator",
    "Draw.Draw.Traverse","Arc.Arc.2ArcIntersection","Draw.Draw.2LineIntersection",
      "Separator","Arc.Arc.3Point","Draw.Draw.Image","Image.Image.GeoRefImage",
    "Separator","Query.Query.Area","Layer.Layer.SetCurrent","File.File.PlotWindow"
    };

        /// <summary>
        /// Commands whose buttons toggle a checked state on click, compared case-insensitively
        /// against the Tag form (e.g. "View.Grid", not "View.View.Grid").
        /// </summary>
        public static string[] CheckOnClickButtons =
            new[] { "View.Numbers", "View.Codes", "View.Heights", "View.Symbols", "View.LineStyles", "View.LineThickness", "View.Grid", "View.Contours", "View.Triangles",
          "View.Text", "View.Images", "View.ImagesLock", "Snap.GridRange", "Snap.Grid", "Snap.Ortho", "Snap.Mid", "Snap.Lines", "Snap.Tangent", "Snap.Point", "Snap.Perp" };

        /// <summary>
        /// Starts with a fresh image list and empty tracking lists. No strips exist until
        /// InitializeToolBar or LoadToolBar runs.
        /// </summary>
        public ToolBarCustomManager(CurrentSettings settings)
        {
            PgmSet = settings;

            ImageMng = new Base.Images.ImageList();
            mruList = new List<string>();
            Clear(true);
        }

        /// <summary>
        /// Hooks the drop-down of the first item whose Tag text equals key and stops searching.
        /// menuItemParent stays unset with this overload.
        /// </summary>
        public void Initialize(Form owner, ContextMenuStrip mruItemParent, string key)
        {
            foreach (ToolStripMenuItem mi in mruItemParent.Items)
            {
                if (mi.Tag.ToString() == key)
                {
                    mi.DropDownOpening += OnMRUParentPopup;
                    break;
                }
            }
        }

        public void Initialize(ToolStripMenuItem mruItemParent)
        {
            this.menuItemParent = mruItemParent;
            this.menuItemParent.DropDownOpening += OnMRUParentPopup;
        }

        /// <summary>
        /// Standard dispose pattern; the actual work is Close, which only empties the tracking
        /// lists.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The disposed flag makes Close run once only, on the first Dispose(true).
        /// </summary>
        private void Dispose(bool disposing)             // called by Dispose
        {
            if (!disposed)
                if (disposing)
                {
                    Close();
                }

            disposed = true;
        }

        /// <summary>
        /// Any exception from Clear is swallowed, so Close and Dispose never throw from here.
        /// </summary>
        public void Close()
        {
            try
            {
                Clear();
            }
            catch (Exception)
            {
            }
        }
        public void Clear()
        {
            Clear(false);
        }
        public int Count()
        {
            return 0;
        }

        /// <summary>
        /// Empties the four tracking lists only. Strips already handed to the form and the saved
        /// definitions are left in place.
        /// </summary>
        public void Clear(bool create)
        {
            toolStrips.Clear();
            ids.Clear();
            locations.Clear();
            mruList.Clear();
        }

        /// <summary>
        /// Dispatches on the command name. "AddToolBar" creates a strip, while "UpdateToolBar" and
        /// "ToolBars" edit or delete an existing one. Any other value does nothing.
        /// </summary>
        public void LoadToolBar(string func, MainFormBase parent, string oldname, string newname, bool newlargeimage, bool newshowtext, ArrayList newTools)
        {
            if (func == "AddToolBar")
            {
                AddNewToolBar(parent, newname, newlargeimage, newshowtext, newTools);
            }
            else if (func == "UpdateToolBar" || func == "ToolBars")
            {
                UpdateToolBar(parent, oldname, newname, newlargeimage, newshowtext, newTools);
            }
        }
        public void InitializeToolBar(MainFormBase parent)
        {
            InitializeToolBar(parent, false);
        }

        /// <summary>
        /// With standard true this only clears tracking, so no bars are created. Otherwise saved
        /// bars are rebuilt, or with none saved a default bar is created. AddNewToolBar also saves
        /// that default bar, so the next start takes the saved-bars branch.
        /// </summary>
        public void InitializeToolBar(MainFormBase parent, bool standard)
        {
            Clear();

            if (!standard)
            {
                var tools = PgmSet.ToolBarMng.GetAllToolBars();
                if (tools.Count > 0)
                {
                    foreach (var bar in tools)
                    {
                        ArrayList toolNames = bar.GetTools();
                        // NewToolStrip gives a numeric name and a stacked location, both
                        // overwritten just below by the saved values.
                        ToolStrip stripTool = NewToolStrip(bar.SmallIcons);
                        stripTool.Location = new System.Drawing.Point(bar.PositionX, bar.PositionY);
                        stripTool.Visible = bar.BarVisible;
                        stripTool.Name = bar.BarName;
                        foreach (string name in toolNames)
                        {
                            // Saved tools are passed as both command and label with an empty key,
                            // so GetKeyFromStandardTools decides the image group.
                            LoadToolBarItem(parent, "", stripTool, name, name, bar.SmallIcons, bar.TextVisible);
                        }
                        parent.CustomToolStripEvent("add", stripTool);
                    }
                }
                else
                {
                    if (PgmSet.GetGeneralSettings.GetDefaultToolBarMenu() == "Maths Day")
                    {
                        AddNewCustomToolBar(parent, CustomBar17);
                    }
                    else
                    {
                        AddNewCustomToolBar(parent, CustomBar01);
                    }
                }
            }
        }

        /// <summary>
        /// Shorthand that uses the text as both command and label, with small images and text
        /// shown.
        /// </summary>
        private void LoadToolBarItem(MainFormBase parent, string key, ToolStrip toolStrip1, string text)
        {
            LoadToolBarItem(parent, key, toolStrip1, text, text, true, true);
        }

        /// <summary>
        /// Builds one item and appends it to toolStrip1. An empty key is filled from
        /// GetKeyFromStandardTools. If still empty, the image key uses the command as given, and a
        /// command with two dots loses its first segment, so "File.File.New" gets Tag "File.New".
        /// With a key, e.g. key "Draw" and command "Draw.Line", the image key is
        /// "ToolBar.16.Draw.Draw.Line" and the Tag stays "Draw.Line".
        /// </summary>
        private void LoadToolBarItem(MainFormBase parent, string key, ToolStrip toolStrip1, string command, string name, bool smallimage, bool displaytext)
        {
            ToolStripItem toolstrip = null;
            if (ControlBase.StringTools.IsSeparator(command))
            {
                // Separators get no Name or Tag; GetStripCommands writes the word "Separator" for
                // them.
                toolstrip = new ToolStripSeparator();
            }
            else
            {
                toolstrip = new ToolStripButton(name);

                BitmapObject bitmapObject = null;

                if (String.IsNullOrEmpty(key))
                {
                    key = GetKeyFromStandardTools(command);
                }

                if (String.IsNullOrEmpty(key))
                {
                    bitmapObject = ImageMng.GetImageObject((smallimage ? smallMenuKey : largeMenuKey) + "." + command);
                    // Needs two distinct dots. For "Snap.Point", ix is 4 and ix1 is -1, so it
                    // stays unchanged. For a dotless command both are -1 and equal, so it also
                    // stays unchanged.
                    int ix = command.IndexOf('.');
                    int ix1 = command.IndexOf('.', ix + 1);
                    if (ix != ix1 && ix != -1 && ix1 != -1)
                    {
                        command = command.Substring(ix + 1);
                    }
                }
                else
                {
                    bitmapObject = ImageMng.GetImageObject((smallimage ? smallMenuKey : largeMenuKey) + "." + key + "." + command);
                }

                toolstrip.Name = name;
                toolstrip.Tag = command;
                // Text-only by default; only a found bitmap switches the item to image or
                // image-and-text.
                toolstrip.DisplayStyle = ToolStripItemDisplayStyle.Text;
                if (bitmapObject != null)
                {
                    toolstrip.Image = (Bitmap)bitmapObject.GetBitmap();
                    if (displaytext)
                    {
                        toolstrip.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                    }
                    else
                    {
                        toolstrip.DisplayStyle = ToolStripItemDisplayStyle.Image;
                    }
                    toolstrip.TextImageRelation = TextImageRelation.ImageAboveText;
                }
                // Checked on the trimmed command, so "View.View.Grid" matches through its Tag form
                // "View.Grid". The parent then hears each checked-state change.
                if (IsCheckOnClick(command))
                {
                    ((ToolStripButton)toolstrip).CheckOnClick = true;
                    ((ToolStripButton)toolstrip).CheckedChanged += parent.ToolBarCustomManager_CheckedChanged;
                }
            }
            // Every item, separators included, reports mouse-down to the parent.
            toolstrip.MouseDown += parent.CustomToolBar_MouseDown;
            toolStrip1.Items.Add(toolstrip);
        }

        /// <summary>
        /// Copies each strip's current position into locations and into a list keyed by strip name,
        /// then hands the list to the settings. SortedList.Add throws on a duplicate key, so strip
        /// names must stay distinct; IsNewNameValid checks this case-insensitively.
        /// </summary>
        public void SaveLocations()
        {
            var locs = new SortedList<string, PointI>();
            int ix = 0;
            foreach (var toolStrip in toolStrips)
            {
                locations[ix] = new PointI(toolStrip.Location.X, toolStrip.Location.Y);
                locs.Add(toolStrip.Name, locations[ix]);
                ix++;
            }

            PgmSet.ToolBarMng.SetLocations(locs);
        }

        /// <summary>
        /// Walks visible strips only. For view-setting commands it sets Checked when the setting is
        /// on and never clears it. For commands containing "undo" or "redo" (case-insensitive) it
        /// mirrors UndoRedoManager's CanUndo and CanRedo into Enabled. "Edit.Redo" does not contain
        /// "undo", so it reaches the redo branch.
        /// </summary>
        public void SetStateOfControls(int type, string[] menunames, bool[] flags)
        {
            foreach (ToolStrip strip in toolStrips)
            {
                if (strip.Visible)
                {
                    foreach (ToolStripItem mi in strip.Items)
                    {
                        if (!(mi is ToolStripSeparator))
                        {
                            string menuName = mi.Tag.ToString();
                            if (PgmSet.IsViewSetting(menuName))
                            {
                                if (PgmSet.GetViewDisplaySetting(menuName))
                                {
                                    // A button that is currently pressed is left alone, so its
                                    // state is not changed in the middle of a click.
                                    if (!mi.Pressed)
                                    {
                                        if (mi is ToolStripButton)
                                        {
                                            ((ToolStripButton)mi).Checked = true;
                                        }
                                    }
                                }
                            }
                            else if (menuName.ToLower().Contains("undo"))
                            {
                                if (mi.Enabled != UndoRedoManager.CanUndo)
                                {
                                    mi.Enabled = UndoRedoManager.CanUndo;
                                }
                            }
                            else if (menuName.ToLower().Contains("redo"))
                            {
                                if (mi.Enabled != UndoRedoManager.CanRedo)
                                {
                                    mi.Enabled = UndoRedoManager.CanRedo;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates only lastBar; a null argument leaves it as it was.
        /// </summary>
        public void SetLastClickPoint(object name)
        {
            if (name != null)
            {
                lastBar = name.ToString();
            }
        }

        public void SetLastClickPoint(int hereX, int hereY, string lastbar, string lasttool)
        {
            lastPoint1.X = hereX;
            lastPoint1.Y = hereY;
            lastBar = lastbar;
            lastTool = lasttool;
        }

        /// <summary>
        /// Flips the saved visibility and applies the new value to the strip. With no saved bar of
        /// that name, required stays true and the strip is shown. A bar that is visible in the
        /// settings becomes hidden on both sides.
        /// </summary>
        public void ToggleDisplay(string name)
        {
            bool required = true;
            CurrentSettingsToolBarBase bar = PgmSet.ToolBarMng.GetToolBarByName(name);
            if (bar != null)
            {
                required = bar.BarVisible = !bar.BarVisible;
            }

            ToolStrip toolStrip = GetToolStripByName(name);
            if (toolStrip != null)
            {
                toolStrip.Visible = required;
            }
        }

        /// <summary>
        /// Flips the saved icon-size flag of lastBar, then rebuilds that strip from the settings.
        /// If no strip matches, nothing is toggled but the rebuild still reapplies the existing
        /// settings.
        /// </summary>
        public void ToggleImage(MainFormBase parent)
        {
            foreach (ToolStrip toolStrip in toolStrips)
            {
                if (String.Compare(toolStrip.Name, lastBar, true) == 0)
                {
                    PgmSet.ToolBarMng.ToggleImage(toolStrip.Name);
                    break;
                }
            }

            UpdateToolBarButton(parent, lastBar);
        }

        /// <summary>
        /// Same pattern as ToggleImage, but for the saved text-visible flag of lastBar.
        /// </summary>
        public void ToggleText(MainFormBase parent)
        {
            foreach (ToolStrip toolStrip in toolStrips)
            {
                if (String.Compare(toolStrip.Name, lastBar, true) == 0)
                {
                    PgmSet.ToolBarMng.ToggleText(toolStrip.Name);
                    break;
                }
            }

            UpdateToolBarButton(parent, lastBar);
        }

        /// <summary>
        /// Hides the lastBar strip on screen and in the settings, then clears the last-click state.
        /// A second call without a new click therefore matches nothing.
        /// </summary>
        public void HideToolBar()
        {
            foreach (ToolStrip toolStrip in toolStrips)
            {
                if (String.Compare(toolStrip.Name, lastBar, true) == 0)
                {
                    toolStrip.Visible = false;
                    PgmSet.ToolBarMng.Hide(toolStrip.Name);
                    break;
                }
            }

            SetLastClickPoint(0, 0, "", "");
        }

        /// <summary>
        /// Hides every strip and tells the settings to mark all bars hidden.
        /// </summary>
        public void HideAll()
        {
            foreach (ToolStrip toolStrip in toolStrips)
            {
                toolStrip.Visible = false;
            }

            PgmSet.ToolBarMng.HideAll();
        }

        /// <summary>
        /// Rebuilds the drop-down on each opening from strips that have a saved definition, so bars
        /// without one are not listed. The menu item is disabled when the list is empty. Each
        /// entry's check mark comes from the "T:"/"F:" prefix, and its text and Tag from the part
        /// after the colon.
        /// </summary>
        private void OnMRUParentPopup(object sender, EventArgs e)
        {
            mruList.Clear();

            foreach (ToolStrip toolStrip in toolStrips)
            {
                CurrentSettingsToolBarBase toolStripCurrentSettings = PgmSet.ToolBarMng.GetToolBarByName(toolStrip.Name);
                if (toolStripCurrentSettings != null)
                {
                    mruList.Add((toolStrip.Visible ? "T" : "F") + ":" + toolStripCurrentSettings.BarName);
                }
            }

            if (sender is ToolStripMenuItem)
            {
                var thisOne = (ToolStripMenuItem)sender;
                thisOne.DropDownItems.Clear();
                if (mruList.Count == 0)
                {
                    thisOne.Enabled = false;
                }
                else
                {
                    thisOne.Enabled = true;
                    System.Collections.Generic.IEnumerator<string> enumerator = mruList.GetEnumerator();

                    while (enumerator.MoveNext())
                    {
                        var miMRUItem = new ToolStripMenuItem();

                        // Truncation applies to the whole "T:name" string, so a name longer than
                        // 38 characters appears cut with "...", and that cut text is also the Tag.
                        String shortName = GetDisplayName(enumerator.Current);
                        String name = "";
                        bool visible = false;
                        int ix = -1;
                        if ((ix = shortName.IndexOf(':')) > -1)
                        {
                            visible = shortName[0] == 'T';
                            name = shortName.Substring(ix + 1);
                        }
                        else
                        {
                            name = shortName;
                        }

                        miMRUItem.Text = name;
                        miMRUItem.Checked = visible;
                        miMRUItem.Tag = name;
                        miMRUItem.Click += OnMRUClicked;

                        thisOne.DropDownItems.Add(miMRUItem);
                    }
                }
            }
        }

        /// <summary>
        /// Passes the entry's Tag to MruOpenEvent; an empty Tag or no subscriber means nothing is
        /// raised.
        /// </summary>
        private void OnMRUClicked(object sender, EventArgs e)
        {
            var mru = (ToolStripMenuItem)sender;
            if (mru != null)
            {
                string fileName = mru.Tag.ToString();

                if (fileName.Length > 0 && MruOpenEvent != null)
                {
                    MruOpenEvent(this, new ToolBarOpenEventArgs(fileName));
                }
            }
        }

        /// <summary>
        /// An empty new name is allowed, and so is keeping the old name in any casing. Otherwise
        /// the name is rejected if any strip already has it, ignoring case; e.g. renaming "Print
        /// Tools" to "print tools" passes, but renaming to another bar's name fails.
        /// </summary>
        public bool IsNewNameValid(string oldname, string newname)
        {
            if (String.IsNullOrEmpty(newname)) { return true; }
            if (String.Compare(oldname, newname, true) == 0)
            {
                return true;
            }
            foreach (ToolStrip toolStrip in toolStrips)
            {
                if (String.Compare(toolStrip.Name, newname, true) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns three strings: the bar name, a large-icon flag ("true" when SmallIcons is false)
        /// and a text-visible flag. The flags mix "true" and "False" casing. All three stay null
        /// when lastBar has no saved bar or the bar is marked for deletion.
        /// </summary>
        public string[] GetCurrentBarDetails()
        {
            var ret = new string[3];
            CurrentSettingsToolBarBase current = PgmSet.ToolBarMng.GetToolBarByName(lastBar);
            if (current != null && !current.Delete)
            {
                int ix = 0;
                ret[ix++] = lastBar;
                ret[ix++] = current.SmallIcons ? "False" : "true";
                ret[ix++] = current.TextVisible ? "true" : "False";
            }
            return ret;
        }

        /// <summary>
        /// Flattens each default bar into one colon-joined string, e.g. "Erase:Erase
        /// Tools:Erase.Erase.Object:…", keeping the title and description at the front.
        /// </summary>
        public ArrayList GetCustomToolBarTools()
        {
            var ret = new ArrayList();
            foreach (var set in CustomList)
            {
                var sb = new StringBuilder();
                foreach (var s1 in (string[])set)
                {
                    if (sb.Length > 0) sb.Append(":");
                    sb.Append(s1);
                }
                ret.Add(sb.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Tool list of the last-clicked bar from the settings, or null when it has no saved
        /// definition.
        /// </summary>
        public ArrayList GetCurrentBarTools()
        {
            CurrentSettingsToolBarBase current = PgmSet.ToolBarMng.GetToolBarByName(lastBar);
            if (current != null)
            {
                return current.GetTools();
            }
            return null;
        }

        public ArrayList GetAllToolBars()
        {
            return PgmSet.ToolBarMng.GetAllToolBarNames();
        }

        /// <summary>
        /// Returns a new list holding the same strip objects, so adding or removing entries does
        /// not change toolStrips.
        /// </summary>
        public ArrayList GetAllToolBarObjects()
        {
            var ret = new ArrayList();
            foreach (ToolStrip toolStrip in toolStrips)
            {
                ret.Add(toolStrip);
            }
            return ret;
        }

        private string GetDisplayName(string fullName)
        {
            return GetShortDisplayName(fullName, maxDisplayLength);
        }

        /// <summary>
        /// Example: a 45-character name with limit 40 becomes its first 40 characters plus "..."
        /// (43 characters); 40 or fewer are returned unchanged.
        /// </summary>
        private string GetShortDisplayName(string longName, int maxLen)
        {
            if (longName.Length <= maxLen)
                return longName;

            return longName.Substring(0, maxLen) + "...";
        }
        /// <summary>
        /// Empty string when the index is past the end of toolStrips.
        /// </summary>
        private String GetStripCommands(int ix)
        {
            if (toolStrips.Count > ix)
            {
                return GetStripCommands(toolStrips[ix]);
            }
            return "";
        }

        /// <summary>
        /// Joins item commands with ':' in strip order. Separators are written as "Separator" and
        /// other items as their Tag, which is the same format the settings tool list and CustomList
        /// entries use.
        /// </summary>
        private String GetStripCommands(ToolStrip ts)
        {
            var sb = new StringBuilder();
            foreach (ToolStripItem item in ts.Items)
            {
                if (sb.Length > 0) sb.Append(":");
                if (item is ToolStripSeparator)
                {
                    sb.Append("Separator");
                }
                else if (item.Tag != null)
                {
                    sb.Append(item.Tag.ToString());
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reading Control.Handle creates the strip's window handle if it does not exist yet.
        /// </summary>
        public Boolean ContainsHandle(IntPtr handle)
        {
            foreach (ToolStrip toolStrip in toolStrips)
            {
                if (toolStrip.Handle == handle)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// tap is compared with item bounds, so it must be in the hit strip's own coordinates.
        /// Unlike the other lookups, the strip is matched by exact, case-sensitive name and must be
        /// visible. Returns the item's command Tag, or null for a separator or a miss.
        /// </summary>
        public String FindButtonHit(System.Drawing.Point tap, int command, System.Drawing.Point screenTap, Control hit)
        {
            if (hit != null)
            {
                foreach (ToolStrip bar in toolStrips)
                {
                    if (bar.Visible && bar.Name == hit.Name)
                    {
                        foreach (ToolStripItem item in bar.Items)
                        {
                            if (item.Bounds.Contains(tap))
                            {
                                if (item is ToolStripSeparator)
                                {
                                    return null;
                                }
                                return item.Tag.ToString();
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// First strip whose name matches ignoring case, or null.
        /// </summary>
        private ToolStrip GetToolStripByName(string name)
        {
            foreach (ToolStrip toolStrip in toolStrips)
            {
                if (String.Compare(toolStrip.Name, name, true) == 0)
                {
                    return toolStrip;
                }
            }

            return null;
        }

        /// <summary>
        /// Scans every group. An exact match (ignoring case) on any element sets found to that
        /// group's key. A command that is a substring of an element sets location. Both breaks
        /// leave only the inner loop, so a later group overwrites an earlier one, and an exact
        /// match always beats a substring match. Example: "Draw.Line" is exact in the Draw group
        /// and returns "Draw"; "Line" is found in "Draw.Line" and then "Query.Line", so it returns
        /// "Query".
        /// </summary>
        private string GetKeyFromStandardTools(string text)
        {
            String location = "";
            String found = "";
            foreach (string[] list in StandardList)
            {
                foreach (string name in list)
                {
                    if (String.Compare(text, name, true) == 0)
                    {
                        found = list[0];
                        break;
                    }
                    if (name.Contains(text))
                    {
                        location = list[0];
                        break;
                    }
                }
            }
            if (!String.IsNullOrEmpty(found))
            {
                return found;
            }
            if (!String.IsNullOrEmpty(location))
            {
                return location;
            }
            return null;
        }

        /// <summary>
        /// Collects the bitmap for every standard command that has one, skipping each group's key
        /// and description. Each image's Key is rewritten as a four-digit counter plus the command,
        /// e.g. "0003Arc.Circle". The counter only advances on a hit, so keys sort in list order
        /// without gaps.
        /// </summary>
        public ArrayList GetStandardToolBarItems(bool smallImage)
        {
            var ret = new ArrayList();
            string last = "";
            int ix = 0;
            foreach (string[] list in StandardList)
            {
                int iy = 0;
                foreach (string name in list)
                {
                    if (iy == 0)
                    {
                        last = list[0];
                    }
                    else if (iy == 1)
                    {
                        // do nothing for the description
                    }
                    else
                    {
                        var key = last + "." + name;
                        BitmapObject image = ImageMng.GetImageObject((smallImage ? smallMenuKey : largeMenuKey) + "." + key);
                        if (image != null)
                        {
                            image.Key = String.Format("{0:0000}", ix) + name;
                            ret.Add(image);
                            ix++;
                        }
                    }
                    iy++;
                }
            }
            return ret;
        }

        /// <summary>
        /// Same walk as the image overload, but returns every "Group.Command" key joined by ':',
        /// including "Separator" entries and whether or not an image exists.
        /// </summary>
        public String GetStandardToolBarItems()
        {
            var sb = new StringBuilder();
            string last = "";
            foreach (string[] list in StandardList)
            {
                int iy = 0;
                foreach (string name in list)
                {
                    if (iy == 0)
                    {
                        last = list[0];
                    }
                    else if (iy == 1)
                    {
                        // do nothing for the description
                    }
                    else
                    {
                        if (sb.Length > 0) sb.Append(":");
                        sb.Append(last + "." + name);
                    }
                    iy++;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Case-insensitive membership test against CheckOnClickButtons.
        /// </summary>
        private bool IsCheckOnClick(string text)
        {
            foreach (string key in CheckOnClickButtons)
            {
                if (String.Compare(key, text, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Makes a bar from one CustomList array using its description as the name, large images
        /// and no text. Entries from index 2 on become list entries numbered by their array
        /// position, with the menu string looked up after dropping the first segment
        /// ("File.File.New" becomes "File.New"). "Separator" has no dot, so the whole word is
        /// looked up.
        /// </summary>
        private void AddNewCustomToolBar(MainFormBase parent, string[] newTools)
        {
            var newname = newTools[1];
            var newlargeimage = true;
            var newshowtext = false;
            var ts = new ArrayList();
            int ix = 0;
            foreach (string item in newTools)
            {
                if (ix > 1)
                {
                    var ixd = item.IndexOf('.');
                    var et = new ListEntityBase(ix, item, PgmSet.StringMng.GetMenuString(item.Substring(ixd + 1)));
                    ts.Add(et);
                }
                ix++;
            }
            AddNewToolBar(parent, newname, newlargeimage, newshowtext, ts);
        }

        /// <summary>
        /// An empty tool list creates nothing. A missing name is replaced by the settings' next
        /// generated name. The strip starts at (0, 900) and is handed to the form before it is
        /// saved. Saving reads its commands back from the built items, so saved entries are in Tag
        /// form such as "File.New".
        /// </summary>
        private void AddNewToolBar(MainFormBase parent, string newname, bool newlargeimage, bool newshowtext, ArrayList newTools)
        {
            if (newTools.Count > 0)
            {
                if (String.IsNullOrEmpty(newname))
                {
                    newname = PgmSet.ToolBarMng.GetNextName();
                }
                bool smallImage = !newlargeimage;
                ToolStrip stripTool = NewToolStrip(smallImage);
                stripTool.Location = new System.Drawing.Point(0, 900);
                stripTool.Visible = true;
                stripTool.Name = newname;
                if (smallImage)
                {
                    stripTool.ImageScalingSize = new Size(16, 16);
                }
                else
                {
                    stripTool.ImageScalingSize = new Size(32, 32);
                }
                foreach (ListEntityBase item in newTools)
                {
                    LoadToolBarItem(parent, "", stripTool, item.ShortName, item.LongName, smallImage, newshowtext);
                }
                parent.CustomToolStripEvent("add", stripTool);
                // Relies on the strip from NewToolStrip still being the last entry in toolStrips.
                var ix = toolStrips.Count - 1;

                // newname, newsmallimage, newshowtext, newcommands
                PgmSet.ToolBarMng.AddToolBar(newname,
                          smallImage, newshowtext, GetStripCommands(ix), new PointI(stripTool.Location.X, stripTool.Location.Y));
            }
        }

        /// <summary>
        /// With a saved bar, an empty or null list deletes it from the settings; otherwise the
        /// name, icon size, text flag and colon-joined ShortName list are overwritten. The strip is
        /// then rebuilt or removed either way, even with no saved bar. The foreach casts each
        /// element to ListSymbol.
        /// </summary>
        private void UpdateToolBar(MainFormBase parent, string oldname, string newname, bool newlargeimage, bool newshowtext, ArrayList newTools)
        {
            bool newsmallimage = !newlargeimage;

            CurrentSettingsToolBarBase bar = PgmSet.ToolBarMng.GetToolBarByName(oldname);
            if (bar != null)
            {
                if (newTools == null || newTools.Count == 0)
                {
                    PgmSet.ToolBarMng.DeleteToolBar(oldname);
                }
                else
                {
                    bar.BarName = newname;
                    bar.SmallIcons = newsmallimage;
                    bar.TextVisible = newshowtext;

                    var sb = new StringBuilder();
                    foreach (ListSymbol ls in newTools)
                    {
                        if (sb.Length > 0) sb.Append(":");
                        sb.Append(ls.ShortName);
                    }
                    bar.ToolList = sb.ToString();
                }
            }

            UpdateToolBarButton(parent, oldname, newname, newsmallimage, newshowtext, newTools);
        }

        /// <summary>
        /// Reapplies the saved icon-size and text flags to a bar by rebuilding its strip from its
        /// own items, keeping the current order and labels.
        /// </summary>
        public void UpdateToolBarButton(MainFormBase parent, string oldname)
        {
            CurrentSettingsToolBarBase bar = PgmSet.ToolBarMng.GetToolBarByName(oldname);
            if (bar != null)
            {
                int ix = 0;
                ToolStrip toolStrip = GetToolStripByName(oldname);
                if (toolStrip != null)
                {
                    // Rebuilds the item list from the strip itself so that the current settings
                    // can be applied. Separators carry no Tag, so "Separator" stands in as the
                    // command.
                    var newTools = new ArrayList();
                    foreach (ToolStripItem item in toolStrip.Items)
                    {
                        var command = item is ToolStripSeparator ? "Separator" : item.Text;
                        if (item.Tag != null)
                        {
                            command = item.Tag.ToString();
                        }
                        var ls = new ListSymbol(ix, command, item.Text);
                        ix++;
                        newTools.Add(ls);
                    }
                    UpdateToolBarButton(parent, oldname, oldname, bar.SmallIcons, bar.TextVisible, newTools);
                }
            }
        }

        /// <summary>
        /// An empty or null list tells the form to remove the strip and drops it from toolStrips.
        /// Otherwise the strip is renamed, emptied and refilled, and its image scaling is set to 16
        /// or 32 pixels. Its location is left as it was.
        /// </summary>
        public void UpdateToolBarButton(MainFormBase parent, string oldname, string newname, bool small, bool newshowtext, ArrayList newTools)
        {
            ToolStrip toolStrip = GetToolStripByName(oldname);

            if (toolStrip != null)
            {
                if (newTools == null || newTools.Count == 0)
                {
                    parent.CustomToolStripEvent("remove", toolStrip);
                    DeleteToolStrip(oldname);
                }
                else
                {
                    toolStrip.Name = newname;
                    toolStrip.Items.Clear();
                    if (small)
                    {
                        toolStrip.ImageScalingSize = new Size(16, 16);
                    }
                    else
                    {
                        toolStrip.ImageScalingSize = new Size(32, 32);
                    }
                    foreach (ListSymbol ls in newTools)
                    {
                        LoadToolBarItem(parent, "", toolStrip, ls.ShortName, ls.LongName, small, newshowtext);
                    }
                }
            }
        }

        /// <summary>
        /// Hides the first strip whose name matches ignoring case and removes it from toolStrips;
        /// an unknown name changes nothing.
        /// </summary>
        private void DeleteToolStrip(string name)
        {
            int ix = 0;
            int iy = -1;
            foreach (ToolStrip strip in toolStrips)
            {
                if (String.Compare(strip.Name, name, true) == 0)
                {
                    strip.Visible = false;
                    iy = ix;
                    break;
                }
                ix++;
            }
            if (iy != -1)
            {
                toolStrips.RemoveAt(iy);
            }
        }

        /// <summary>
        /// Appends a new strip and records its position. Its default name is its count, e.g. "3"
        /// for the third strip. The default location stacks it by its index and icon height, e.g.
        /// index 2 with small icons gives y = 32. Callers overwrite the name and usually the
        /// location.
        /// </summary>
        private ToolStrip NewToolStrip(bool small)
        {
            var ix = toolStrips.Count;
            var strip = new ToolStrip();
            toolStrips.Add(strip);
            ids.Add(toolStrips.Count);
            strip.Name = toolStrips.Count.ToString();
            int height = small ? 16 : 32;
            strip.Height = height;
            strip.ImageScalingSize = new Size(height, height);
            locations.Add(new PointI(0, ix * strip.Height));
            strip.Location = new System.Drawing.Point(0, (ix * strip.Height));
            return strip;
        }
    }
}
