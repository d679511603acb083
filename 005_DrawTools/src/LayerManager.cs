/*
 * Keeps three Layers collections side by side (ordinary entity layers, system layers and console
 * layers) and routes drawing, selection, lookup, creation and deletion through them for one draw
 * area. The constructor builds the collections, but the MCDManager that supplies file points,
 * layer records and extents arrives later through SetMCDMng, so that call must come first for any
 * method that reads point coordinates or creates layers. Most queries walk TheLayers in collection
 * order, skip layers that fail IsVisibleValidUserLayer, and often return the first match.
 * Selection methods share one running count, a recent-entry count and a last-selected entity. The
 * rest builds drawing entities from MC file records, assembles chained text and image pieces, and
 * creates, draws and selects the numbered DGS console menu layers.
 */
namespace DrawTools
{
    using Base;
    using Base.Drawing;
    using Base.Images;
    using ControlBase;
    using ControlBase.CaldeLin;
    using CommonSettings;
    using CommonSettings.Annotation;
    using File_MCD;
    using DrawTools.App;
    using ResourcesBase;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using JaltaRa;

    /// <summary>
    /// Dispose also disposes the MCDManager handed to SetMCDMng, so after disposal that manager
    /// belongs to no one and must not be reused by the caller.
    /// </summary>
    public class LayerManager : IDisposable
    {
        /// <summary>
        /// Application object; gives access to program settings (LockImages, view settings) and the
        /// image libraries used when building entities and previews.
        /// </summary>
        private AppManager App;
        /// <summary>
        /// Draw area control passed to every entity constructor, to ResetParentData, and used for
        /// status messages and symbol lookup.
        /// </summary>
        private DrawAreaControl dac;
        /// <summary>
        /// Stays null until SetMCDMng runs; nearly every method that reads file points, layer
        /// records or extents goes through it.
        /// </summary>
        private MCDManager MCDMng;
        /// <summary>
        /// Holds -1 until GetNextConsoleLayerNo stores the first free console number; the
        /// parameterless GetNextConsoleLayerName formats whatever value is stored here.
        /// </summary>
        public int LastConsoleLayerNo = -1;
        /// <summary>
        /// When true, image loading never prompts for a missing file, because CreateImage and
        /// AddImageToLayer only allow updates when this flag is false.
        /// </summary>
        public bool PreviewFilesOnly;
        /// <summary>
        /// Name most recently accepted by the entity collection's SetCurrentLayer; SetCurrentLayer
        /// pushes it to MCDMng on every call.
        /// </summary>
        private string _currentLayerString;
        private Layers _layers;
        private Layers _systemLayers;
        private Layers _consoleLayers;
        /// <summary>
        /// Updated by SelectObject on every selection and cleared when the shared count reaches
        /// zero or the selection is reset.
        /// </summary>
        private Entity _lastSelectedObject;
        /// <summary>
        /// Backing field for SelectionCountStatic; GetAllSelectedEntities writes it directly
        /// through a ref argument rather than through the property.
        /// </summary>
        private int _SelectionCount;
        /// <summary>
        /// Backing field for RecentEntryCountStatic, overwritten after each DrawSelected pass.
        /// </summary>
        private int _RecentEntryCount;

        #region constr

		/// <summary>
		/// All three collections are created against the same draw area and application, so they
		/// draw with the same parent data; the manager stays incomplete until SetMCDMng is called.
		/// </summary>
		public LayerManager(DrawAreaControl dacin, AppManager Appin)
		{
			this.App = Appin;
			dac = dacin;
			_layers = new Layers(dac, this.App);
			_systemLayers = new Layers(dac, this.App);
			// Tagged as a system list so that ClearAll(LayerListType.SystemList) targets this
			// collection.
			_systemLayers.ListType = Layers.LayerListType.SystemList; // needed
			_consoleLayers = new Layers(dac, this.App);
			// The console collection gets the same list type as the system collection, while the
			// entity collection keeps its default.
			_consoleLayers.ListType = Layers.LayerListType.SystemList; // needed
		}

        /// <summary>
        /// Must run before any call that touches MCDMng or the mcd property, because the
        /// constructor leaves the manager null.
        /// </summary>
        internal void SetMCDMng(MCDManager MCDMngin)
        {
            MCDMng = MCDMngin;
        }

		public void Dispose()
		{
			// ClearAll runs first so every collection is emptied and the shared selection state
			// reset before the collections are disposed and dropped.
			ClearAll();
			if (_layers != null)
			{
				_layers.Dispose();
			}
			_layers = null;

			if (_systemLayers != null)
			{
				_systemLayers.Dispose();
			}
			_systemLayers = null;

			if (_consoleLayers != null)
			{
				_consoleLayers.Dispose();
			}
			_consoleLayers = null;

			// The MCD manager is disposed here too, so this object ends its lifetime.
			if (MCDMng != null)
			{
				MCDMng.Dispose();
			}

			// Nulling the references makes any later use of the manager fail at once instead of
			// drawing into a disposed control.
			this.App = null;
			dac = null;
			MCDMng = null;
		}

		/// <summary>
		/// Resets the shared selection bookkeeping only; entity Selected flags are left as they
		/// are, so callers clearing a real selection must also unselect the entities.
		/// </summary>
		public void ResetObjectAndCounts()
		{
			RecentEntryCountStatic = 0;
			SelectionCountStatic = 0;
			LastSelectedObject = null;
		}

		/// <summary>
		/// Clears all three collections, console layers included.
		/// </summary>
		public void ClearAll()
		{
			ClearAll(true);
		}

		/// <summary>
		/// Passing false keeps the console menu layers while entity and system layers are emptied;
		/// the shared counters and last selected entity are reset in both cases.
		/// </summary>
		public void ClearAll(bool clearConsole)
		{
			if (_layers != null)
			{
				_layers.Clear();
			}
			if (_systemLayers != null)
			{
				_systemLayers.Clear();
			}
			// Console layers are cleared only when asked, because they hold the on-screen menu
			// rather than drawing content.
			if ((clearConsole) && (_consoleLayers != null))
			{
				_consoleLayers.Clear();
			}

			ResetObjectAndCounts();
		}

		/// <summary>
		/// Clears one collection by list type; EntityList and SystemList are handled, any other
		/// value does nothing, and unlike the other overloads the selection counters are not reset.
		/// </summary>
		public void ClearAll(Layers.LayerListType typeToClear)
		{
			switch (typeToClear)
			{
				case Layers.LayerListType.EntityList: { if (_layers != null) { _layers.Clear(); } break; }
				case Layers.LayerListType.SystemList: { if (_systemLayers != null) { _systemLayers.Clear(); } break; }
			}
		}

		public string CurrentLayerString
		{
			get { return _currentLayerString; }
			set { _currentLayerString = value; }
		}

		public Layers TheLayers
		{
			get { return _layers; }
			set { _layers = value; }
		}

		public Layers TheSystemLayers
		{
			get { return _systemLayers; }
			set { _systemLayers = value; }
		}

		public Layers TheConsoleLayers
		{
			get { return _consoleLayers; }
			set { _consoleLayers = value; }
		}

		public Entity LastSelectedObject
		{
			get { return _lastSelectedObject; }
			set { _lastSelectedObject = value; }
		}

        /// <summary>
        /// Reads the MCD document through the manager on every access, so it needs SetMCDMng to
        /// have run.
        /// </summary>
        protected File_MCD.MCD mcd { get { return MCDMng.GetMcd(); } }
		#endregion

		#region New dgs

		/// <summary>
		/// Creates the layers named by the code attributes of the POINT code and of the two DGS
		/// join codes, then makes BASE current.
		/// </summary>
		public void SetSpecialDGSLayersFromCodes(DrawAreaControl drawArea)
		{
			// The selection manager is built for the given draw area, not the stored one, so its
			// code attributes come from the caller's view.
			ListCodeSelectionManager lcsm = ListCodeSelectionManager.CreateListCodeSelectionManager(drawArea);
            PointEditorTool pt = new PointEditorTool(drawArea, lcsm);
			// The same ref variables serve all three lookups, so each lookup starts from whatever
			// values the previous lookup left in them.
			string layerName = "BASE";
			string description = "";
			bool autoDescription = false;
			bool joinAsCentre = false;
			int typeJoin = 1;

            lcsm.GetCodeAttributes("POINT", ref layerName, ref description,
                ref autoDescription, ref joinAsCentre, ref typeJoin);
			// An empty layer name from the lookup means no layer is created for that code.
			if (!string.IsNullOrEmpty(layerName))
			{
                pt.GetCreateLayer(this, MCDMng, layerName, joinAsCentre, typeJoin, description);
			}

            lcsm.GetCodeAttributes(MC_Constants.DGS_CODE_JOIN_ANY, ref layerName, ref description,
                ref autoDescription, ref joinAsCentre, ref typeJoin);
			if (!string.IsNullOrEmpty(layerName))
			{
                pt.GetCreateLayer(this, MCDMng, layerName, joinAsCentre, typeJoin, description);
			}

            lcsm.GetCodeAttributes(MC_Constants.DGS_CODE_JOIN_SQUARE, ref layerName, ref description,
                ref autoDescription, ref joinAsCentre, ref typeJoin);
			if (!string.IsNullOrEmpty(layerName))
			{
                pt.GetCreateLayer(this, MCDMng, layerName, joinAsCentre, typeJoin, description);
			}

			// BASE is set without forcing, so nothing is re-applied if BASE is already current.
			SetCurrentLayer("BASE", false);
		}

		#endregion

		/// <summary>
		/// Only entity and system layers count towards unsaved changes; edits on console layers do
		/// not make the drawing dirty.
		/// </summary>
		public bool Dirty()
		{
			return _layers.Dirty || _systemLayers.Dirty;
		}

        /// <summary>
        /// Draws a full plot in layered passes: pens are first rescaled to the paper scale for all
        /// pens, then entity layers are drawn, then terrain from the system layers when the plot
        /// asks for it.
        /// </summary>
        public void SetPensAndPlotToPrinter(GraphicsObject graphic, DrawControlManager dcm, bool BitmapNotScreen)
		{
			// Pens must be resized before any pass, because each pass draws with the pens as they
			// stand.
			SetPenThickness(dcm.PaperScale, true, false);
			bool text = dcm.CurrentPlot.PlotText;
			bool images = dcm.CurrentPlot.PlotImages;

			if (_layers != null)
			{
				// Rotated-text plots need the layers rotated before drawing; the string argument
				// is passed through as given.
				if (dcm.CurrentPlot.IsTextRotated)
				{
					_layers.RotateLayers(dcm, true, "table");
				}
				// First pass draws with text, images and linework all off and only the sixth flag
				// set, ahead of the content passes.
				_layers.DrawOnce(graphic, dcm, false, false, false, true, BitmapNotScreen);

				// With images on, images get their own pass before text and linework, so text and
				// lines land on top of pictures; otherwise one pass draws text and linework with
				// images off.
				if (images)
				{
					_layers.DrawOnce(graphic, dcm, false, images, false, false, BitmapNotScreen);
					_layers.DrawOnce(graphic, dcm, text, false, true, false, BitmapNotScreen);
				}
				else
				{
					_layers.DrawOnce(graphic, dcm, text, images, true, false, BitmapNotScreen);
				}
			}

			// Terrain is drawn only when the plot settings ask for it, and then only from the
			// system layers.
			if (dcm.CurrentPlot.DrawTerrain())
			{
				if (_systemLayers != null)
				{
					// Smoothed contours replace the plain linework pass; either way a text pass
					// follows so labels are drawn last.
					if (dcm.CurrentPlot.DXF_Smooth_Contour_Lines)
					{
						_systemLayers.DrawSmooth(graphic, dcm, BitmapNotScreen);
					}
					else
					{
						_systemLayers.DrawOnce(graphic, dcm, false, false, false, false, BitmapNotScreen);
					}

					_systemLayers.DrawOnce(graphic, dcm, true, false, false, false, BitmapNotScreen);
				}
			}
		}

        /// <summary>
        /// Images come from entity layers first, then console layers, so console images draw over
        /// drawing images; system layers never contribute.
        /// </summary>
        public void DrawImages(GraphicsObject backG, DrawControlManager dcm, bool front, bool BitmapNotScreen)
		{
			if (_layers != null)
			{
				_layers.DrawImages(backG, dcm, front, BitmapNotScreen);
			}
			if (_consoleLayers != null)
			{
				_consoleLayers.DrawImages(backG, dcm, front, BitmapNotScreen);
			}
		}

        /// <summary>
        /// Same order as DrawImages: entity text first, console text second.
        /// </summary>
        public void DrawText(GraphicsObject backG, DrawControlManager dcm, bool front, bool BitmapNotScreen)
		{
			if (_layers != null)
			{
				_layers.DrawText(backG, dcm, front, BitmapNotScreen);
			}
			if (_consoleLayers != null)
			{
				_consoleLayers.DrawText(backG, dcm, front, BitmapNotScreen);
			}
		}

        /// <summary>
        /// Only entity layers have a guide layer to draw.
        /// </summary>
        public void DrawGuideLayer(GraphicsObject backG, DrawControlManager dcm, bool BitmapNotScreen)
		{
			if (_layers != null)
			{
				_layers.DrawGuideLayer(backG, dcm, BitmapNotScreen);
			}
		}

        public void DrawFilledLayers(GraphicsObject backG, DrawControlManager dcm, bool BitmapNotScreen)
		{
			if (_layers != null)
			{
				_layers.DrawFilledLayers(backG, dcm, BitmapNotScreen);
			}
		}

        /// <summary>
        /// Filled drawing is delegated to entity layers with the given fill colour, centroid and
        /// rotation; console and system layers are not filled.
        /// </summary>
        public void DrawFilled(GraphicsObject backG, DrawControlManager dcm, Color fillColor, PointD centroid, double rotation, bool BitmapNotScreen)
		{
			if (_layers != null)
			{
				_layers.DrawFilled(backG, dcm, fillColor, centroid, rotation, BitmapNotScreen);
			}
		}

        /// <summary>
        /// Draws entity layers then console layers around the given centroid and rotation.
        /// </summary>
        public void Draw(GraphicsObject backG, DrawControlManager dcm, PointD centroid, double rotation, bool BitmapNotScreen)
		{
			if (_layers != null)
			{
				_layers.Draw(backG, dcm, centroid, rotation, BitmapNotScreen);
			}
			if (_consoleLayers != null)
			{
				_consoleLayers.Draw(backG, dcm, centroid, rotation, BitmapNotScreen);
			}
		}

        /// <summary>
        /// Draws text, images and linework of the system layers only, which is where contour and
        /// triangle layers live.
        /// </summary>
        public void DrawContoursTriangles(GraphicsObject backG, DrawControlManager dcm, bool BitmapNotScreen)
		{
			if (_systemLayers != null)
			{
				_systemLayers.DrawOnce(backG, dcm, true, true, true, false, BitmapNotScreen);
			}
		}

        /// <summary>
        /// Draws with linework always on.
        /// </summary>
        public void DrawTextImagesLinework(GraphicsObject backG, DrawControlManager dcm, bool text, bool images, bool BitmapNotScreen)
		{
			DrawTextImagesLinework(backG, dcm, text, images, true, BitmapNotScreen);
		}

        /// <summary>
        /// Entity layers draw before console layers, so the console menu sits over the drawing;
        /// system layers are left out.
        /// </summary>
        public void DrawTextImagesLinework(GraphicsObject backG, 
            DrawControlManager dcm, bool text, bool images, 
            bool linework, bool BitmapNotScreen)
		{
			if (_layers != null)
			{
				_layers.DrawOnce(backG, dcm, text, images, linework, false, BitmapNotScreen);
			}
			if (_consoleLayers != null)
			{
				_consoleLayers.DrawOnce(backG, dcm, text, images, linework, false, BitmapNotScreen);
			}
		}

        /// <summary>
        /// Console selections are drawn, but the recent-entry count they produce is discarded and
        /// the shared counters stay unchanged.
        /// </summary>
        public void DrawSelectedConsoleOnly(GraphicsObject graphics, DrawControlManager dcm, bool BitmapNotScreen)
		{
			int recentEntryCount = 0;
			if (_consoleLayers != null)
			{
				_consoleLayers.DrawSelected(graphics, dcm, ref recentEntryCount, BitmapNotScreen);
			}
		}

        /// <summary>
        /// The selection count reported by the entity layers replaces SelectionCountStatic, while
        /// the recent-entry count is threaded by ref through entity then console layers and stored
        /// once at the end.
        /// </summary>
        public void DrawSelected(GraphicsObject graphics, DrawControlManager dcm, bool BitmapNotScreen)
		{
			int recentEntryCount = 0;
			if (_layers != null)
			{
				int selcnt = _layers.DrawSelected(graphics, dcm, ref recentEntryCount, BitmapNotScreen);
				// The count is written only when it changed, so an unchanged selection leaves the
				// property alone.
				if (SelectionCountStatic != selcnt)
				{
					SelectionCountStatic = selcnt;
				}
			}
			if (_consoleLayers != null)
			{
				_consoleLayers.DrawSelected(graphics, dcm, ref recentEntryCount, BitmapNotScreen);
			}
			// Console layers add to the recent-entry count but never to the selection count.
			RecentEntryCountStatic = recentEntryCount;
		}

		#region bitmaps

        /// <summary>
        /// Renders images and linework, without text, into the given bitmap using the caller's
        /// control manager, with the thumbnail flag on only while drawing.
        /// </summary>
        public void GetViewAsBitmap(DrawControlManager dcmin, ref BitmapObject b)
		{
			dcmin.ThumbNailView = true;
            using (GraphicsObject backG = Platform.GetGraphics(b, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.ViewAsBitmap)))
			{
				// Text off, images on, linework on.
				DrawTextImagesLinework(backG, dcmin, false, true, true);
			}
			dcmin.ThumbNailView = false;
		}

        /// <summary>
        /// Draws a symbol preview in two looks: a coloured fill first, then the outline in grey
        /// scale with fixed line thickness, and finally optional text.
        /// </summary>
        public void GetViewAsBitmap(DrawControlManager dcmin, ref BitmapObject b, 
			Color fillColor, JaltaRa.PointD centroid, double rotation, bool text)
		{
			// Three display settings are saved here because the outline pass overrides them; the
			// line thickness one is an application-wide view setting, so it affects every view
			// until restored.
			bool wasColour = dcmin.UseColour;
			bool wasGrey = dcmin.UseGreyScale;
			bool varLines = this.App.PgmSet.GetViewSettings.LineThickness;

            using (GraphicsObject backG = Platform.GetGraphics(b, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.ViewAsBitmap)))
			{
				// The fill goes down while colour settings are still the caller's, so it keeps its
				// colour.
				DrawFilled(backG, dcmin, fillColor, centroid, rotation, true);
				dcmin.UseColour = false;
				dcmin.UseGreyScale = true;
				// Turning off variable line thickness keeps the outline the same width regardless
				// of the layers' own settings.
				this.App.PgmSet.GetViewSettings.LineThickness = false;
				Draw(backG, dcmin, centroid, rotation, true);
				if (text)
				{
					DrawTextImagesLinework(backG, dcmin, true, false, true);
				}
			}

			// The saved values are put back after the graphics object is released, in the same
			// order they were changed.
			dcmin.UseColour = wasColour;
			dcmin.UseGreyScale = wasGrey;
			this.App.PgmSet.GetViewSettings.LineThickness = varLines;
		}

        /// <summary>
        /// Draws the view into a bitmap through a temporary control manager built from the
        /// caller's, optionally zoomed to the job extents first.
        /// </summary>
        public void GetViewAsBitmap(DrawControlManager dcmin, ref BitmapObject b,
			MCheader MChead, bool clearFirst, bool thumbnailView, bool jobExtents)
		{
			// Transfer_M_S is called before the percentage extents are applied, then the extents
			// are set with the value 0.05 as passed.
			if (jobExtents)
			{
				MChead.Transfer_M_S();
				MChead.SetScreenExtentsByPercentage(0.05);
			}

            // The temporary manager is sized to the bitmap and header, so the caller's manager
            // keeps its own zoom and size.
            using (DrawControlManager dcm = new DrawControlManager(dcmin, b, MChead))
			{
				dcm.ScreenRatio(MChead);
                using (GraphicsObject backG = Platform.GetGraphics(b, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.ViewAsBitmap)))
				{
					// Optional white background; without it the drawing lands over whatever the
					// bitmap already holds.
					if (clearFirst)
					{
                        DrawingToolsEx.DrawClear(backG, Color.White);
					}
					dcm.ThumbNailView = thumbnailView;
					// Selected entities are included so the bitmap matches what is on screen.
					dcm.IncludeSelected = true;
                    dcm.IsViewPortPolygonValid = false;

					// Images and linework are drawn before text so that text stays on top.
					DrawTextImagesLinework(backG, dcm, false, true, true);
					DrawTextImagesLinework(backG, dcm, true, false, true);
				}
			}
		}

        /// <summary>
        /// Plain preview: no backing, no world width, no reference image, no annotation.
        /// </summary>
        public void CreatePreviewBitmap(DrawAreaControl drawArea, double shrinkFactor, SymbolBase sym, BitmapObject b)
		{
			CreatePreviewBitmap(drawArea, shrinkFactor, sym, b, false, false, 0.0D, false, null, false);
		}

        /// <summary>
        /// Adds an optional reference image to the plain preview.
        /// </summary>
        public void CreatePreviewBitmap(DrawAreaControl drawArea, double shrinkFactor, SymbolBase sym, BitmapObject b, bool isReference, BitmapObject refB)
		{
			CreatePreviewBitmap(drawArea, shrinkFactor, sym, b, false, false, 0.0D, isReference, refB, false);
		}

        /// <summary>
        /// Builds a preview bitmap of the current drawing, fitted either by a shrink factor or by a
        /// symbol's own size rules, with extra drawing for lathe symbols.
        /// </summary>
        public void CreatePreviewBitmap(DrawAreaControl drawArea, double shrinkFactor,
			SymbolBase sym, BitmapObject b, 
			bool drawBacking, bool worldWidth, double worldWidthMM, 
			bool isReference, BitmapObject refB, bool annotate)
		{
			// True for any symbol, while latheSym below is set only when the symbol is a
			// SymbolLathe; symbol-generic calls use sym, tool-holder drawing needs latheSym.
			bool isLatheSym = (sym != null);

			double cutEdge = 0.0;
			PointI toolInserteiptHoleOffset = new PointI(0, 0);
			PointI comboInserteiptHoleOffset = new PointI(0, 0);
			// These resets run before the null check on the bitmap, so layer attributes, MCD layer
			// IDs, pens and extents change even when no bitmap is given.
			TheLayers.SetInternalLayerAttributesFromParent();
			MCDMng.ResetParentLayerNameAndID(this);
			MCDMng.ResetPointSelectionLayerID(this);
			SetPenThickness((float)1.5, true);
			// Extents are rebuilt from images but not text before zooming to them.
			UpdateExtents(false, true);

			if (b != null)
			{
				BitmapObject img = null;
                SizeI size = new SizeI();
				SymbolLathe latheSym = null;

				if (isLatheSym && sym is SymbolLathe)
				{
					latheSym = (SymbolLathe)sym;
					// Looks up the tool holder picture in the "dgs" image collection by the
					// symbol's graphic ID; without it no shadow size is computed and the holder
					// image is not drawn.
					img = this.App.Images.Items("dgs").GetImageObject(latheSym.GetToolHolderGraphicID());
					if (img != null)
					{
						size = latheSym.GetPreviewToolShadowSize(new JaltaRa.SizeI(img.Size.Width, img.Size.Height), b.Size.Width);
					}
				}

				// The preview control manager is sized to the bitmap and the job extents.
				DrawControlManager dcm = new DrawControlManager(drawArea.DcmMng, b, MCDMng.JobExtents);
				dcm.SetZoomExtentsAccurate(MCDMng.JobExtents);

				if (isLatheSym)
				{
					// A symbol supplies its own shrink factor, replacing the caller's value, from
					// the world width flag, world width, bitmap width and annotate flag.
					shrinkFactor = sym.GetPreviewFactor(worldWidth, worldWidthMM, b.Width, annotate);
				}

				// World-width previews set square screen extents of cutEdge divided by the shrink
				// factor; for example a cut edge of 20 with factor 4 gives a square 5 units
				// across.
				if (isLatheSym && worldWidth)
				{
					shrinkFactor = sym.GetPreviewFactor(worldWidth, worldWidthMM, b.Width, annotate);
					cutEdge = sym.GetCutEdgeLength();
					// Custom symbols use the caller's world width instead of the symbol's cut edge
					// length.
					if (sym.IsCustom())
					{
						cutEdge = worldWidthMM;
					}
					MCDMng.JobExtents.SetScreenExtentsSquare(cutEdge / shrinkFactor);
				}
				else
				{
					// Otherwise extents grow by the shrink factor as a percentage.
					MCDMng.JobExtents.SetScreenExtentsByPercentage(shrinkFactor);
				}

				dcm.ScreenRatio(MCDMng.JobExtents);
				double centE = 0;
				double centN = 0;
				// Lathe symbols centre on their own centroid; everything else centres on the
				// middle of the job extents.
				if (isLatheSym && latheSym != null)
				{
					latheSym.GetCentroid(ref centE, ref centN);
				}
				else
				{
					MCDMng.JobExtents.GetExtentsCentrePoint(ref centE, ref centN);
				}

				// The centre is stored as the next world point with the identifier 101 as passed,
				// and the draw area is scaled around it.
				dcm.SetNextWorldPoint(101, false, centE, centN);
				dcm.ScaleDrawArea(new ZoomAttributes(), MCDMng.JobExtents, dcm.NextWorldPoint);

				// Only fixed-width previews shift the view: the insert offset plus the combined
				// offset is applied in screen units and the draw area is rescaled.
				if (!worldWidth)
				{
					if (isLatheSym && latheSym != null)
					{
						latheSym.GetPreviewInsertOffset(ref toolInserteiptHoleOffset, size);
						latheSym.GetPreviewCombinedOffset(ref comboInserteiptHoleOffset, size);
						toolInserteiptHoleOffset.Offset(comboInserteiptHoleOffset);
					}
					dcm.ZoomScaleByOffsetScreenPoint(toolInserteiptHoleOffset);
					dcm.ScaleDrawArea(new ZoomAttributes(), MCDMng.JobExtents, dcm.NextWorldPoint);
				}

				// Backing or tool holder is drawn only for lathe symbols that have a holder image
				// or a request to draw backing.
				if (isLatheSym && latheSym != null && (img != null || drawBacking))
				{
					// draw the backing
                    PointI inc = latheSym.GetPreviewToolShadowInsertPoint(size, new JaltaRa.SizeI(b.Size.Width, b.Size.Height), drawBacking);
                    // The shadow insert point is shifted by the same combined offset applied to
                    // the view, so the holder picture lines up with the shifted geometry.
                    inc.Offset(comboInserteiptHoleOffset);
                    
                    using (GraphicsObject gr = Platform.GetGraphics(b, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.ViewAsBitmap)))
                    {
                        if (drawBacking)
                        {
                            using (PenManager penMng = Platform.GetPenManager())
                            {
                                gr.SetPens(penMng);
                                // The backing rectangle uses a navy pen of width 2.5 placed into
                                // pen slot 101, given as such.
                                penMng.Set(101, new Pen(Color.Navy, 2.5f));
                                DrawingToolsEx.DrawRectangle(gr, 101, latheSym.GetPreviewBackingRectangle(inc, size, new SizeI(b.Size.Width, b.Size.Height)));
                            }
                        }
                        else
					    {	// draw the tool holder and the combo insert
						    DrawingToolsEx.DrawImage(gr, img, inc.X, inc.Y, size.Width, size.Height); 
					    }

					    if (isReference && refB != null)
					    {
							// The reference image is placed at a fixed position and size in bitmap
							// pixels, independent of the symbol.
							DrawingToolsEx.DrawImage(gr, refB, 100, 100, 50, 50); 
					    }
                    }
				}

				if (isLatheSym)
				{
                    int[] rgb = sym.GetFillColor();
                    // Only the first three entries of the symbol's colour array are used, as red,
                    // green and blue.
                    Color fill = Color.FromArgb(rgb[0], rgb[1], rgb[2]);
					JaltaRa.PointD centroid = sym.GetCentroid();
					double rotation = sym.GetRotation();

					// The fill colour becomes the symbol pen of the active layer before drawing.
					Layer layer = GetLayerByID(ActiveLayerID());
					if (layer != null)
					{
						layer.SetSymbolPen(fill, (float)1.5, true);
					}

					if (annotate)
					{
						// Annotation switches text drawing on in the application view settings;
						// the else branch switches it off, and neither value is restored
						// afterwards.
						this.App.PgmSet.GetViewSettings.DrawText = true;
						double height = MCDMng.GetMcd().MChead.ScreenWidth();
						// Text height scales with the screen width: a width of 20 gives 160, a
						// width of 4 gives 20.
						height = (height > 10 ? (height * 8) : (height * 5));
						AnnotationManager anno = new AnnotationManager(drawArea, this, true, height);
						anno.SetEntities(null, null, true);
                        Layer entLayer = GetCurrentEntityLayer();
						// With a non-zero rotation the points are rotated to the symbol's rotation
						// for annotation and then rotated back by the negative angle, so the
						// stored geometry ends where it began.
						if (entLayer != null && !SurveyMaths.iszero(rotation))
						{
							entLayer.RotateAllPoints(MCDMng, centroid, rotation);
							anno.UpdateAnnotation("Draw.Annotate.DGS.Lathe.Symbol");
							entLayer.RotateAllPoints(MCDMng, centroid, rotation * -1);
						}
						else
						{
							anno.UpdateAnnotation("Draw.Annotate.DGS.Lathe.Symbol");
						}
						anno.Finish(true);
					}
					else
					{
						this.App.PgmSet.GetViewSettings.DrawText = false;
					}

					// The detailed bitmap overload draws fill, grey outline and, when annotating,
					// text.
					GetViewAsBitmap(dcm, ref b, fill, centroid, rotation, annotate);

					// Rotated symbols are turned after drawing by rotating the finished bitmap,
					// not the geometry.
					if (sym.IsRotated)
					{
						b.RotateFlip(sym.RotationType);
					}
				}
				else
				{
					// Non-symbol previews use the plain thumbnail render.
					GetViewAsBitmap(dcm, ref b);
				}
			}
		}

		#endregion

		/// <summary>
		/// Resizes only the pens chosen by the layers, not all pens.
		/// </summary>
		public void SetPenThickness(float penScale, bool dgs)
		{
			SetPenThickness(penScale, false, dgs);
		}

		/// <summary>
		/// Rescales pens in entity, system and console layers, in that order.
		/// </summary>
		public void SetPenThickness(float penScale, bool allPens, bool dgs)
		{
			try
			{
				if (_layers != null)
				{
					_layers.SetPenThickness(penScale, allPens, dgs);
				}

				if (_systemLayers != null)
				{
					_systemLayers.SetPenThickness(penScale, allPens, dgs);
				}

				// Console pens follow the same scale so menu buttons keep their line weights.
				if (_consoleLayers != null)
				{
					_consoleLayers.SetPenThickness(penScale, allPens, dgs);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Re-attaches every collection to the stored draw area.
		/// </summary>
		public void ResetParentData()
		{
			if (_layers != null)
			{
				_layers.ResetParentData(dac);
			}
			if (_systemLayers != null)
			{
				_systemLayers.ResetParentData(dac);
			}
			if (_consoleLayers != null)
			{
				_consoleLayers.ResetParentData(dac);
			}
		}

		/// <summary>
		/// Runs on every entity layer, hidden and frozen ones included, invalidating entities of
		/// the given type.
		/// </summary>
		public void InvalidateAll(Type type)
		{
			foreach (Layer layer in TheLayers)
			{
				layer.GraphicEntities.InvalidateAll(dac, type);
			}
		}

		/// <summary>
		/// Running number of selected entities, kept by SelectObject, SelectLayer and the
		/// select-all methods; ResetSelectionCount recounts it from the layers.
		/// </summary>
		public int SelectionCountStatic
		{
			get { return _SelectionCount; }
			set { _SelectionCount = value; }
		}

		/// <summary>
		/// Stores the recent-entry count written by DrawSelected and ResetObjectAndCounts.
		/// </summary>
		public int RecentEntryCountStatic
		{
			get { return _RecentEntryCount; }
			set { if (value != 0) { _RecentEntryCount = value; } else _RecentEntryCount = value; }
		}

		/// <summary>
		/// True only when exactly one entity is counted as selected.
		/// </summary>
		public bool SingleSelection
		{
			get { return SelectionCountStatic == 1; }
		}

		#region layer indecies and id's

		/// <summary>
		/// Recounts from the entity layers, discarding any drift from incremental updates.
		/// </summary>
		public void ResetSelectionCount()
		{
			SelectionCountStatic = _layers.GetSelectionCount();
		}

		/// <summary>
		/// A layer ID of 0 means the active layer; for other IDs LayerIndex also falls back to the
		/// active index when no layer matches.
		/// </summary>
		public int GetValidLayerIndex(long lid)
		{
			if (lid == 0)
			{
				return ActiveLayerIndex();
			}
			else
			{
				return LayerIndex(lid);
			}
		}

		public int ActiveLayerIndex()
		{
			return TheLayers.ActiveLayerIndex;
		}

		/// <summary>
		/// Reads the ID of the entity layer at the active index.
		/// </summary>
		public long ActiveLayerID()
		{
			return TheLayers[TheLayers.ActiveLayerIndex].ID;
		}

		public void SetCurrentLayer(long id)
		{
			SetCurrentLayer(id, true);
		}

		/// <summary>
		/// Looks up the layer record in the MCD by ID and switches by its name; nothing happens
		/// when the record is missing or has no name.
		/// </summary>
		public void SetCurrentLayer(long id, bool force)
		{
			MClayer lay = MCDMng.GetLayer(id);
			if (lay != null)
			{
				if (!string.IsNullOrEmpty(lay.name))
				{
					SetCurrentLayer(lay.name, force);
				}
			}
		}

		/// <summary>
		/// Always forced, so BASE is re-applied even when already current.
		/// </summary>
		public void SetCurrentLayerToBase()
		{
			SetCurrentLayer("BASE", true);
		}

		public string SetCurrentLayer(string currentlayer)
		{
			return SetCurrentLayer(currentlayer, true);
		}

		/// <summary>
		/// Asks the entity collection to switch and keeps the name it hands back; without force, a
		/// request for the current name is skipped.
		/// </summary>
		public string SetCurrentLayer(string currentlayer, bool force)
		{
			if (!string.IsNullOrEmpty(currentlayer))
			{
				if (force || (CurrentLayerString != currentlayer))
				{
					CurrentLayerString = _layers.SetCurrentLayer(currentlayer);
				}
			}
			// MCDMng is told the current name on every call, even when the requested name was
			// empty and nothing changed.
			MCDMng.SetCurrentLayer(CurrentLayerString);
			return CurrentLayerString;
		}

		/// <summary>
		/// Reorders within the entity layers only.
		/// </summary>
		public void MoveLayerToTop(long id)
		{
			TheLayers.MoveLayerToTop(id);
		}

		public void MoveLayerToBottom(long id)
		{
			TheLayers.MoveLayerToBottom(id);
		}

		#endregion

		#region selections

		/// <summary>
		/// True as soon as any entity layer reports recent entries; hidden layers count too.
		/// </summary>
		public bool IsRecentEntry()
		{
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.GraphicEntities.RecentEntryCount > 0)
				{
					return true;
				}
			}
			return false;
		}

		public void ResetRecentEntry()
		{
			// The value returned from resetting recent entries becomes the selection count.
			SelectionCountStatic = _layers.ResetRecentEntry();
		}

		/// <summary>
		/// Starts the count from zero and adds what each visible, valid, unfrozen user layer
		/// selects; images may be excluded through the LockImages setting.
		/// </summary>
		public int SelectAll()
		{
			SelectionCountStatic = 0;
			foreach (Layer layer in this.TheLayers)
			{
                if (layer.IsVisibleValidUserLayer && !layer.LayerFrozen)
				{
					SelectionCountStatic += layer.GraphicEntities.SelectAll(this.App.PgmSet.LockImages);
				}
			}
			return SelectionCountStatic;
		}

		#region select tests

		public bool IsSelected()
		{
			long selLayerID = 0;
			int selEntityCount = 0;
			return IsSelected(ref selLayerID, ref selEntityCount);
		}

		/// <summary>
		/// Reports the first layer in collection order holding a selection; for an internal layer
		/// the parent ID is returned so callers get the owning layer, and the count covers that one
		/// layer only.
		/// </summary>
		public bool IsSelected(ref long selLayerID, ref int selEntityCount)
		{
			foreach (Layer layer in this.TheLayers)
			{
                if (layer.IsVisibleValidUserLayer && layer.GraphicEntities.SelectionCount > 0)
				{
					selEntityCount = layer.GraphicEntities.SelectionCount;
					if (layer.LayerInternal)
					{
						selLayerID = layer.ParentID;
					}
					else
					{
						selLayerID = layer.ID;
					}
					return true;
				}
			}
			return false;
		}

		public bool IsEntityLayerGroupEmpty()
		{
			return TheLayers.IsEmpty();
		}

		public bool IsConsoleLayerGroupEmpty()
		{
			return TheConsoleLayers.IsEmpty();
		}

		/// <summary>
		/// Collects the runtime type names of selected, non-temporary, non-deleted entities and
		/// reports true when exactly one name was found.
		/// </summary>
		public bool IsSingleTypeSelection()
		{
			SortedList typeCount = new SortedList();
			foreach (Layer layer in this.TheLayers)
			{
                if (layer.IsVisibleValidUserLayer)
				{
					foreach (Entity obj in layer.Items)
					{
						if (obj.Selected && !obj.TemporaryEntry && !obj.Deleted)
						{
							if (!typeCount.ContainsKey(obj.GetType().ToString()))
							{
								typeCount.Add(obj.GetType().ToString(), true);
							}
						}
					}
				}
				// Stops scanning once a second type has appeared, since the answer is then already
				// false; an empty selection also gives false.
				if (typeCount.Count > 1)
				{
					break;
				}
			}
			return typeCount.Count == 1;
		}

		#endregion

        /// <summary>
        /// Selects every entity in the layer plus every internal layer whose ParentID is that
        /// layer's ID; returns -1 for a frozen layer and does not touch the shared selection count.
        /// </summary>
        public int SelectInLayer(Layer layin)
		{
			if (layin.LayerFrozen)
			{
				return -1;
			}
			int selcnt = layin.GraphicEntities.SelectAll(this.App.PgmSet.LockImages);
			foreach (Layer searchlayer in this.TheLayers)
			{
				//always select an internal layer in the same family
				if (layin.ID != searchlayer.ID && searchlayer.LayerInternal && searchlayer.ParentID == layin.ID)
				{
					selcnt += searchlayer.GraphicEntities.SelectAll(this.App.PgmSet.LockImages);
				}
			}
			return selcnt;
		}
		
		/// <summary>
		/// The new count is added to the existing count instead of replacing it, so a previous
		/// selection the layers keep stays counted.
		/// </summary>
		public int SelectInWorldRectangle(Rectangle rectangle, WorldPoint[] worldRectangle, bool crossing, bool controlKeyPressed)
		{
			int selcnt = 0;
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer && !layer.LayerFrozen)
				{
					selcnt += layer.GraphicEntities.SelectInRectangle(rectangle, 
						crossing, worldRectangle, controlKeyPressed, 
						this.App.PgmSet.LockImages);
				}
			}
			SelectionCountStatic += selcnt;
			return selcnt;
		}

		public Entity GetFirstEntity(Type type)
		{
			return GetFirstEntity(type, false);
		}

		/// <summary>
		/// Returns the first selected entity of the exact type immediately; otherwise remembers
		/// matching unselected entities and stops after the first layer that had any.
		/// </summary>
		public Entity GetFirstEntity(Type type, bool selectedOnly)
		{
			Entity obj = null;
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer)
				{
					foreach (Entity cobj in layer.Items)
					{
						if (cobj.GetType() == type && !cobj.Deleted)
						{
							if (cobj.Selected)
							{
								return cobj;
							}
							if (!selectedOnly)
							{
								// The remembered entity is overwritten on each match, so the
								// answer is the last unselected match in that layer: with
								// unselected X then Y in one layer, Y is returned.
								obj = cobj;
							}
						}
					}
				}
				if (obj != null)
				{
					break;
				}
			}
			return obj;
		}

		/// <summary>
		/// Decides only by layer: true when the entity sits on an internal layer, whatever its
		/// Selected flag.
		/// </summary>
		public bool IsStringEntitySelected(Entity obj)
		{
			if (obj != null)
			{
				Layer layer = GetLayerByID(obj.LayerID);
				if ((layer != null) && (layer.LayerInternal))
				{
					return true;
				}
			}
			return false;
		}

		public bool IsEntitySelected()
		{
			return IsEntitySelected(null);
		}

		/// <summary>
		/// A null type matches any selected, non-temporary, non-deleted entity; otherwise the
		/// runtime type must match exactly.
		/// </summary>
		public bool IsEntitySelected(Type type)
		{
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer)
				{
					foreach (Entity cobj in layer.Items)
					{
						if (cobj.Selected && !cobj.TemporaryEntry && !cobj.Deleted)
						{
							if (type != null && cobj.GetType() == type)
							{
								return true;
							}
							else if (type == null)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first selected entity that lives on an internal layer, or null.
		/// </summary>
		public Entity GetSelectedStringEntity()
		{
			ArrayList objects = GetAllSelectedEntities();
			if (objects != null)
			{
				foreach (Entity obj in objects)
				{
					if (obj != null)
					{
						Layer layer = GetLayerByID(obj.LayerID);
						if ((layer != null) && (layer.LayerInternal))
						{
							return obj;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Keeps one selected entity per internal layer, taking the first one met for each layer
		/// ID; returns null rather than an empty list.
		/// </summary>
		public ArrayList GetAllSelectedStringEntities()
		{
			ArrayList objects = GetAllSelectedEntities();
			if (objects != null)
			{
				ArrayList values = new ArrayList();
				foreach (Entity obj in objects)
				{
					if (obj == null) continue;

					Layer layer = GetLayerByID(obj.LayerID);
					if ((layer != null) && (layer.LayerInternal))
					{
						bool found = false;
						foreach (Entity entity in values)
						{
							if (entity.LayerID == obj.LayerID)
							{
								found = true; break;
							}
						}
						if (!found)
						{
							values.Add(obj);
						}
					}
				}
				if (values.Count > 0)
				{
					return values;
				}
			}
			return null;
		}

		/// <summary>
		/// Passes a null list, so only the entity returned by the layers matters here; the shared
		/// count is reset and refilled as a side effect.
		/// </summary>
		public Entity GetSelectedEntity()
		{
			return GetAllSelectedEntities(null, false);
		}

		/// <summary>
		/// Lines and arcs only; null when nothing matched.
		/// </summary>
		public ArrayList GetAllSelectedLineArcEntities()
		{
			ArrayList objects = new ArrayList();
			GetAllSelectedEntities(objects, true);
			if (objects.Count > 0)
			{
				return objects;
			}
			return null;
		}

		/// <summary>
		/// Null when nothing is selected, so callers must check for null rather than for an empty
		/// list.
		/// </summary>
		public ArrayList GetAllSelectedEntities()
		{
			ArrayList objects = new ArrayList();
			GetAllSelectedEntities(objects, false);
			if (objects.Count > 0)
			{
				return objects;
			}
			return null;
		}

		/// <summary>
		/// Maps each selected entity ID to its SelectInternalLayer flag, keeping the first entry
		/// for a repeated ID; SelectObjects later replays such a list.
		/// </summary>
		public SortedList<long, bool> GetAllSelectedEntityIds()
		{
			ArrayList objects = new ArrayList();
			GetAllSelectedEntities(objects);
			if (objects.Count > 0)
			{
                SortedList<long, bool> values = new SortedList<long, bool>(objects.Count);
				foreach (Entity obj in objects)
				{
					if (!values.ContainsKey(obj.ID))
					{
						values.Add(obj.ID, obj.SelectInternalLayer);
					}
				}
				return values;
			}
			return null;
		}

		/// <summary>
		/// Gathers IDs from entity and console layers into one list; system layers are not
		/// included.
		/// </summary>
		public SortedList<long, bool> GetAllLockedLayerIds()
		{
			SortedList<long, bool> ids = new SortedList<long, bool>();
			TheLayers.GetLockedLayerIDs(ids);
			TheConsoleLayers.GetLockedLayerIDs(ids);
			return ids;
		}

		public SortedList<long, bool> GetAllLayerIdsByName(string name)
		{
			SortedList<long, bool> ids = new SortedList<long, bool>();
			TheLayers.GetAllLayerIdsByName(name, ids);
			TheConsoleLayers.GetAllLayerIdsByName(name, ids);
			return ids;
		}

		/// <summary>
		/// Matches layer names by prefix in entity and console layers, passing the exclusion value
		/// through.
		/// </summary>
		public SortedList<long, bool> GetAllLayerIdsByNamePrefix(string name, string excludeNo)
		{
			SortedList<long, bool> ids = new SortedList<long, bool>();
			TheLayers.GetAllLayerIdsByNamePrefix(name, ids, excludeNo);
			TheConsoleLayers.GetAllLayerIdsByNamePrefix(name, ids, excludeNo);
			return ids;
		}

		#endregion

		#region contiguose paths

        /// <summary>
        /// Splits the unique lines and arcs of one layer into contiguous paths in two passes: the
        /// first pass only records where each chain ends, the second restarts every chain from that
        /// recorded end and adds the resulting paths.
        /// </summary>
        public void GetContiguoseArcLineEntities(long id, ArrayList paths)
		{
			Dictionary<long, bool> done = new Dictionary<long, bool>();
			ArrayList settled = new ArrayList();
			DrawPath currentPath = null;
			uint lastPt = 0;
			char loc = Tool.CCW;
			bool FromTo = false;
			int count = 0;
			int lastCount = 0;
			int recentEntryCounter = 0;
			int sloc = 0;
			uint startPt = 0;

			// Duplicates are removed first, so two copies of one line cannot both join the same
			// chain.
			ArrayList entities = GetAllUniqueLineEntities(id, null, false);
			if (entities == null)
			{
				return;
			}
			// Pass 0 builds throwaway paths to learn end points; pass 1 rebuilds them from those
			// ends and is the only pass that adds to the output list.
			for (int i = 0; i < 2; i++)
			{
				done.Clear();
				// Each pass starts with every entity unused.
				count = lastCount = recentEntryCounter = 0;

				do
				{
					currentPath = null;
					startPt = 0;
					// In pass 1 each new path takes the next end point saved by pass 0, in the
					// same order the paths were found.
					if (i == 1)
					{
						if (settled.Count > sloc)
						{
							startPt = (uint)settled[sloc++];
						}
					}
					while (entities != null && entities.Count > 0)
					{
						lastCount = count;
						// Seeds the path with an unused entity that has the saved end point as an
						// end, setting the direction flag from whether that point is the entity's
						// end.
						if (currentPath == null && i == 1 && startPt != 0)
						{
							foreach (Entity entity in entities)
							{
								if (!done.ContainsKey(entity.ID))
								{
									if (entity.ContainsEndPoint(startPt))
									{
										currentPath = new DrawPath();
										paths.Add(currentPath);
										recentEntryCounter = 0;
										FromTo = entity.EndPointEquals(startPt);
										if (FromTo)
										{
											loc = Tool.CW;
										}
										currentPath.AddDrawEntity(entity, loc, ref recentEntryCounter, FromTo);
										lastPt = currentPath.EndPointNo;
										done.Add(entity.ID, true);
										count++;
										lastCount = count;
										break;
									}
								}
							}
						}
						// Adds at most one entity per round; once a path has entries, only an
						// entity touching the current end point may join it.
						foreach (Entity nent in entities)
						{
							if (!done.ContainsKey(nent.ID))
							{
								if (currentPath == null)
								{
									currentPath = new DrawPath();
									recentEntryCounter = 0;
									if (i == 1)
									{
										paths.Add(currentPath);
									}
								}
								if (recentEntryCounter != 0)
								{
									if (!nent.ContainsEndPoint(lastPt))
									{
										continue;
									}
									// The entity reports whether it runs from or to the shared
									// point and advances lastPt to its far end; arcs take CW or
									// CCW from that, lines take LINE.
									FromTo = nent.SetContiguoseStringFromTo(ref lastPt, null);
									loc = Tool.LINE;
									if (nent.GetType() == typeof(Draw2PointArc))
									{
										loc = FromTo ? Tool.CW : Tool.CCW;
									}
								}
								currentPath.AddDrawEntity(nent, loc, ref recentEntryCounter, FromTo);
								lastPt = currentPath.EndPointNo;
								done.Add(nent.ID, true);
								count++;
								break;
							}
						}
						// Stop when all entities are used, or when a round added nothing, meaning
						// the chain cannot grow from its current end.
						if (count == entities.Count)
						{
							break;
						}
						if (count == lastCount)
						{
							break;
						}
					}

					if (i == 0)
					{
						settled.Add(lastPt);
					}
				} while (count != entities.Count);
			}
		}

        /// <summary>
        /// Filters the unique line and arc entities, circles included, by their intersection with
        /// the screen and world rectangles in crossing or window mode.
        /// </summary>
        public ArrayList GetAllUniqueLineEntities(Rectangle rectangle, WorldPoint[] worldRectangle, bool crossing)
		{
			ArrayList orgEntities = GetAllUniqueLineEntities(true);
			if (orgEntities == null) orgEntities = new ArrayList();
            ArrayList rEntities = new ArrayList(orgEntities.Count);

			foreach (Entity entity in orgEntities)
			{
				if (entity.IntersectsWith(rectangle, worldRectangle, crossing))
				{
					rEntities.Add(entity);
				}
			}
            // The intermediate list is cleared; only the filtered copy is returned.
            orgEntities.Clear();
            return rEntities;
		}

		/// <summary>
		/// All layers, no snap filter.
		/// </summary>
		public ArrayList GetAllUniqueLineEntities(bool IncludeCircles)
		{
			return GetAllUniqueLineEntities(0, null, IncludeCircles);
		}

        /// <summary>
        /// Returns the line and arc entities with exact duplicates removed, then explodes the
        /// attributes of those kept; any invalid entity met during the duplicate check makes the
        /// whole answer null.
        /// </summary>
        protected ArrayList GetAllUniqueLineEntities(long layerid, PointNoConcurrentDictionary SnapCanditates, bool IncludeCircles)
		{
			ArrayList objectList = GetAllLineEntities(layerid, SnapCanditates, IncludeCircles);
			SortedList list = new SortedList();
			ArrayList rlist = new ArrayList();
			// Lists with zero or one entity are returned unchanged, without exploding attributes.
			if (objectList != null && objectList.Count > 1)
			{
				foreach (Entity entity in objectList)
				{
					bool duplicate = false;
					foreach (uint ptno in entity.GetAllPointNos())
					{
						// An entity sharing any point number with an earlier one becomes a
						// duplicate candidate; the earliest owner of each point never does, so one
						// copy survives.
						if (list.ContainsKey(ptno))
						{
							duplicate = true;
						}
						else
						{
							list.Add(ptno, true);
						}
					}
					if (duplicate)
					{
						rlist.Add(entity);
					}
				}
				if (rlist.Count > 0)
				{
					foreach (Entity entity in rlist)
					{
						if (!entity.IsValid()) return null;

						bool identical = false;
						uint[] epts = entity.GetAllPointNos();
						foreach (Entity ent in objectList)
						{
							if (!ent.IsValid() || !entity.IsValid()) return null;

							if (entity.ID != ent.ID)
							{
								uint[] npts = ent.GetAllPointNos();
								if (entity.GetType() == ent.GetType())
								{
									if (entity.GetType() == typeof(DrawLine))
									{
										// Lines are identical when both point numbers match in
										// either direction, so 5-7 and 7-5 count as the same line.
										if (epts.Length > 1 && npts.Length > 1 && ((epts[0] == npts[0] && epts[1] == npts[1]) || (epts[1] == npts[0] && epts[0] == npts[1])))
										{
											identical = true;
											break;
										}
									}
									else if (entity.GetType() == typeof(Draw2PointArc))
									{
										// Arcs must match all three point slots in the same order.
										if (epts.Length > 2 && npts.Length > 2 && epts[1] == npts[1] && epts[0] == npts[0] && epts[2] == npts[2])
										{
											identical = true;
											break;
										}
									}
								}
							}
						}
						if (identical)
						{
							// Removing a candidate as soon as it is matched means a later
							// candidate no longer finds it, so one of each identical group
							// remains.
							objectList.Remove(entity);
						}
					}
				}

				foreach (Entity entity in objectList)
				{
					// Only entities that remain get their attributes exploded.
					entity.ExplodeAttributes();
				}
			}
			return objectList;
		}

		public ArrayList GetAllLineEntities()
		{
			return GetAllLineEntities(0, null, true);
		}

        /// <summary>
        /// Points are left out; circles only when asked.
        /// </summary>
        public ArrayList GetAllLineEntities(long id, PointNoConcurrentDictionary SnapCanditates, bool alsoIncludeCircles)
		{
			return GetAllGeometryEntities(id, SnapCanditates, false, alsoIncludeCircles);
		}

        /// <summary>
        /// Collects live, non-temporary points, lines and two-point arcs of visible user layers,
        /// filtered by type flags, circle flag and optionally by a set of snap point numbers.
        /// </summary>
        public ArrayList GetAllGeometryEntities(long id, PointNoConcurrentDictionary SnapCanditates, bool alsoIncludePoints, bool alsoIncludeCircles)
		{
			ArrayList rEntities = new ArrayList();
			foreach (Layer layer in this.TheLayers)
			{
				if (!layer.IsVisibleValidUserLayer) continue;
				// An ID of 0 scans every layer and a positive ID one layer; a negative ID matches
				// no layer, so the result is empty.
				if (id == 0 || (id > 0 && layer.ID == id))
				{
					foreach (Entity entity in layer.Items)
					{
						if (!entity.Deleted && !entity.TemporaryEntry)
						{
							// Exact type checks leave out subclasses of these entity types.
							if (entity.GetType() == typeof(DrawPoint) ||
								entity.GetType() == typeof(DrawLine) ||
								entity.GetType() == typeof(Draw2PointArc))
							{
								if (alsoIncludePoints || entity.GetType() != typeof(DrawPoint))
								{
									if (alsoIncludeCircles || !(entity.IsCircle()))
									{
										if (SnapCanditates == null)
										{
											rEntities.Add(entity);
										}
										else
										{
											// With snap candidates, an entity qualifies when any
											// one of its point numbers is a candidate.
											foreach (uint ptno in entity.GetAllPointNos())
											{
												if (SnapCanditates.ContainsKey(ptno))
												{
													rEntities.Add(entity);
													break;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return rEntities;
		}

        public ArrayList GetAllTextEntities()
		{
			return GetAllTextEntities(0);
		}

        /// <summary>
        /// Same layer filtering as GetAllGeometryEntities, collecting only live, non-temporary text
        /// entities.
        /// </summary>
        public ArrayList GetAllTextEntities(long id)
		{
			ArrayList rEntities = new ArrayList();
			foreach (Layer layer in this.TheLayers)
			{
				if (!layer.IsVisibleValidUserLayer) continue;
				if (id == 0 || (id > 0 && layer.ID == id))
				{
					foreach (Entity entity in layer.Items)
					{
						if (!entity.Deleted && !entity.TemporaryEntry && entity.GetType() == typeof(DrawText))
						{
							rEntities.Add(entity);
						}
					}
				}
			}
			return rEntities;
		}

        public Entity GetAllSelectedEntities(ArrayList entities)
		{
			return GetAllSelectedEntities(entities, false);
		}

        /// <summary>
        /// The shared count is reset and then filled by reference from the layers, so it reflects
        /// this scan afterwards.
        /// </summary>
        public Entity GetAllSelectedEntities(ArrayList entities, bool linesarcsonly)
		{
			_SelectionCount = 0;
			return TheLayers.GetAllSelectedEntities(entities, linesarcsonly, ref _SelectionCount);
		}

		/// <summary>
		/// Searches every non-deleted entity layer, hidden ones included, and may return an entity
		/// that is itself marked deleted; FindEntityByID is the visible-only variant.
		/// </summary>
		public Entity GetEntityByID(long id)
		{
			foreach (Layer layer in this.TheLayers)
			{
				if (!layer.Deleted)
				{
					foreach (Entity obj in layer.Items)
					{
						if (obj.ID == id)
						{
							return obj;
						}
					}
				}
			}
			return null;
		}

        /// <summary>
        /// Replays a list from GetAllSelectedEntityIds, passing each stored flag as the
        /// internal-layer selection choice.
        /// </summary>
        public void SelectObjects(SortedList<long, bool> ids)
		{
			foreach (long id in ids.Keys)
			{
				SelectObjectByID(id, ids[id]);
			}
		}

        /// <summary>
        /// Each ID is tried as an entity first; when no entity takes it, it is tried as an internal
        /// layer ID; items must be boxed long values.
        /// </summary>
        public void SelectObjectsOrLayers(ArrayList ids)
		{
			if (ids != null && ids.Count > 0)
			{
				foreach (long id in ids)
				{
					if (!SelectObject(id))
					{
						SelectInternalLayer(id, true);
					}
				}
			}
		}

        public bool SelectObject(long id)
		{
			return SelectObjectByID(id, true);
		}

        /// <summary>
        /// Selects the entity alone unless internal-layer selection is wanted, the entity asks for
        /// it and the layer really is internal; true only on the single-entity branch.
        /// </summary>
        public bool SelectObjectByID(long id, bool selectInternalLayer)
		{
			Entity entity = GetEntityByID(id);
			if (entity != null)
			{
				if (!selectInternalLayer || !entity.SelectInternalLayer || !SelectInternalLayer(entity.LayerID, true))
				{
					SelectObject(entity, true);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Selects the point entity with this number, without pulling its internal layer along.
		/// </summary>
		public void SelectObject(uint ptno)
		{
			Entity obj = FindEntity(ptno, typeof(DrawPoint));
			if (obj != null)
			{
				SelectObject(obj, true, false);
			}
		}

		/// <summary>
		/// Unselecting without allTypes leaves the entity's internal layer as it is.
		/// </summary>
		public void UnselectObject(Entity obj)
		{
			SelectObject(obj, false);
		}

		public void UnselectObject(Entity obj, bool allTypes)
		{
			SelectObject(obj, false, allTypes);
		}

		public void SelectObject(Entity obj, int snapColour)
		{
			SelectObject(obj, true, false, snapColour);
		}

		public void SelectObject(Entity obj)
		{
			SelectObject(obj, true, false, 0);
		}

		/// <summary>
		/// Selects or unselects without tracker colour and without the internal layer.
		/// </summary>
		public void SelectObject(Entity obj, bool select)
		{
			SelectObject(obj, select, false, 0);
		}

		public void SelectObject(Entity obj, bool select, bool allTypes)
		{
			SelectObject(obj, select, allTypes, 0);
		}

		/// <summary>
		/// Sets the flag and moves the shared count by one each way without checking the previous
		/// state, then clamps it at zero.
		/// </summary>
		public void SelectObject(Entity obj, bool select, bool allTypes, int snapColour)
		{
			obj.Selected = select;
			// A non-zero snap colour overrides the tracker colour, and only when selecting.
			if (select && snapColour != 0)
			{
				obj.trackerOverrideColour = snapColour;
			}
			SelectionCountStatic += (select == true ? 1 : -1);

			if (select)
			{
				LastSelectedObject = obj;
			}
			else if (SelectionCountStatic == 0)
			{
				LastSelectedObject = null;
			}

			// Unselecting with a count already at 0 would give -1; it is clamped back to 0.
			if (SelectionCountStatic < 0)
			{
				SelectionCountStatic = 0;
			}
			// With allTypes, anything except text also (un)selects its whole internal layer.
			if (obj.GetType() != typeof(DrawText) & allTypes)
			{
                SelectInternalLayer(obj.LayerID, select);
			}

			// The status bar count is refreshed only while it is showing the selection count
			// message.
			if (dac.lastStatusMessageKey == "mc.Selection.Count.Text")
			{
				dac.StatusMessageSelectionCount();
			}
		}

		public bool IsInternalLayer(long id)
		{
			Layer layer = GetLayerByID(id);
			if ((layer != null) && (layer.IsInternalLayer()))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns false without changing anything when the layer is missing or not internal.
		/// </summary>
		public bool SelectInternalLayer(long id, bool select)
		{
			Layer layer = GetLayerByID(id);
			if ((layer != null) && (layer.IsInternalLayer()))
			{
				SelectLayer(layer, select);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Related points are pulled along only for table layers.
		/// </summary>
		public void SelectLayer(Layer lay, bool select)
		{
			SelectLayer(lay, select, lay.IsTable());
		}

		/// <summary>
		/// Applies the selection to every live entity in the layer, adjusting the shared count only
		/// for entities whose state actually changes.
		/// </summary>
		public void SelectLayer(Layer lay, bool select, bool selectRelatedPoints)
		{
			foreach (Entity obj in lay.Items)
			{
				if (!obj.Deleted)
				{
					// Hidden text changes state but is not counted, so the count reflects what the
					// user sees.
					if (obj.GetType() == typeof(DrawText))
					{
						if (obj.Selected != select)
						{
							obj.Selected = select;
							if (!(((DrawText)obj).IsHidden))
							{
								SelectionCountStatic += (select == true ? 1 : -1);
							}
						}
						continue;
					}
					if (obj.Selected != select)
					{
						obj.Selected = select;
						SelectionCountStatic += (select == true ? 1 : -1);
					}

					// dont select all points, just where there are lines.
					if (selectRelatedPoints)
					{
						// For each line, the point entities at both ends are also toggled; points
						// away from lines stay untouched.
						if (obj.GetType() == typeof(DrawLine))
						{
							// FindEntity takes the first matching point across visible layers, not
							// necessarily one on this layer.
							Entity entity = FindEntity(obj.GetPointNo(0));
							if (entity != null && entity.Selected != select)
							{
								entity.Selected = select;
								SelectionCountStatic += (select == true ? 1 : -1);
							}

							entity = FindEntity(obj.GetPointNo(1));
							if (entity != null && entity.Selected != select)
							{
								entity.Selected = select;
								SelectionCountStatic += (select == true ? 1 : -1);
							}
						}
					}
				}
			}
		}

		public string[] GetSelectedLayerNames()
		{
			// All selected layers, annotation layers included.
			return GetSelectedLayerNames("all");
		}

		/// <summary>
		/// Returns the names of layers holding selected entities, with internal layers reported
		/// under their parent; null when nothing is selected.
		/// </summary>
		public string[] GetSelectedLayerNames(string what)
		{
			string[] names = null;
			SortedList layers = GetSelectedLayers();
			if (layers != null && layers.Count > 0)
			{
				// For points, annotation layers are removed one at a time, restarting the scan
				// after each removal, because a SortedList cannot change while it is enumerated.
				if (what == "points")
				{ // no need to procedd with annotation layers
					while (true)
					{
						long remid = -1;
						foreach (long lay in layers.Keys)
						{
							if (IsLayerAnnotation(lay))
							{
								remid = lay;
								break;
							}
						}
						if (remid < 0)
						{
							break;
						}
						layers.Remove(remid);
					}
				}

				if (layers.Count > 0)
				{
					names = new string[layers.Count];
					int cnt = 0;
					foreach (long layerid in layers.Keys)
					{
						// GetLayerName falls back to the ID as text, so every selected layer gets
						// some name.
						string name = GetLayerName(layerid);
						names[cnt++] = name;
					}
				}
			}
			return names;
		}

		/// <summary>
		/// Keys are parent layer IDs; each layer is checked until its first selected live entity
		/// and then left, so only membership counts.
		/// </summary>
		public SortedList GetSelectedLayers()
		{
			SortedList layers = new SortedList();
			foreach (Layer layer in this.TheLayers)
			{
                if (layer.IsVisibleValidUserLayer)
				{
					foreach (Entity obj in layer.Items)
					{
						if (obj.Deleted || !obj.Selected) continue;

						if (layers.ContainsKey(layer.ParentID))
						{
							break;
						}
						layers.Add(layer.ParentID, true);
						break;
					}
				}
			}
			return layers;
		}

		/// <summary>
		/// Collects the point numbers of selected point entities, each once, in ascending order.
		/// </summary>
		public SortedList GetSelectedPointNumbers()
		{
			SortedList ptnos = new SortedList();
			foreach (Layer layer in this.TheLayers)
			{
                if (layer.IsVisibleValidUserLayer)
				{
					foreach (Entity obj in layer.Items)
					{
						if (obj.Deleted || !obj.Selected) continue;

						if (obj.GetType() == typeof(DrawPoint) &&
							!ptnos.ContainsKey(obj.GetPointNo(0)))
						{
							ptnos.Add(obj.GetPointNo(0), true);
						}
					}
				}
			}
			return ptnos;
		}

		public int UnSelectAll()
		{
			return UnSelectAll(true);
		}

		/// <summary>
		/// Clears the shared state first, then asks each entity layer to unselect; console layers
		/// keep their selections.
		/// </summary>
		public int UnSelectAll(bool resetRecent)
		{
			int selcnt = 0;
			LastSelectedObject = null;
			SelectionCountStatic = 0;
			foreach (Layer layer in this.TheLayers)
			{
				selcnt += layer.GraphicEntities.UnSelectAll(resetRecent);
			}
			return selcnt;
		}
		#endregion

		#region finding

		/// <summary>
		/// Clears any previous selection, keeping recent entries, so the found entity is the only
		/// selection afterwards.
		/// </summary>
		public Entity FindAndSelectEntity(uint ptno, Type type, bool unSelectAll)
		{
			Entity obj = FindEntity(ptno, type);
			if (obj != null)
			{
				if (SelectionCountStatic > 0)
				{
					UnSelectAll(false);
				}
				SelectObject(obj);
			}
			return obj;
		}

		/// <summary>
		/// Compares the first output of SurveyMaths.perpoffs for the file point against the given
		/// distance; false when the point is missing.
		/// </summary>
		public bool SelectPerpOffsetPoint(uint frChk, double distance, PointD ptfrom, PointD ptto)
		{
			double dist = 0.0;
			double brg = 0.0;
			double perpoffs = 0.0;

			MCfilept pt = GetFilePoint(frChk);
			if (pt != null)
			{
				SurveyMaths.perpoffs(pt.GetPointD(), ptfrom, ptto, ref dist, ref brg, ref perpoffs);
				return dist > distance;
			}
			return false;
		}

		/// <summary>
		/// Feeds the text and image extents into the point extents and returns the manager's
		/// extents check.
		/// </summary>
		public bool UpdateExtents(bool includeText, bool includeImages)
		{
			double[] _newExtents = GetImageTextExtents(includeText, includeImages);
			MCDMng.UpdatePointExtents(_newExtents, true);
			return MCDMng.CheckExtents();
		}

		#endregion

		#region layer text and image

		/// <summary>
		/// Entity layers only.
		/// </summary>
		private double[] GetImageTextExtents(bool includeText, bool includeImages)
		{
			return TheLayers.GetImageTextExtents(includeText, includeImages);
		}

		#endregion

		#region mouse/keyboard/operations

		/// <summary>
		/// Returns the perpendicular offset of a location from the line or arc between two point
		/// numbers, choosing the calculation from the selected entity, and writes a distance
		/// through the ref argument.
		/// </summary>
		public double GetPerpendicularOffset(uint from, uint to, PointD offset, Entity selectedEntity, ref double distance)
		{
			double response = 0.0;
			double perpendicular = 0.0;
			double slope = 0.0;
			double minDistance = 0;
			double total = 0;
			double intersect = 0;

			// The distance is zeroed first, so an early return leaves 0 rather than the caller's
			// value.
			distance = 0.0;
			MCfilept lineFrom = MCDMng.GetFilePoint(from);
			MCfilept lineTo = MCDMng.GetFilePoint(to);
			if (lineFrom == null || lineTo == null)
			{
				return 0.0;
			}

			Layer layer = null;
			if (selectedEntity != null)
			{
				layer = this.GetLayerByID(selectedEntity.LayerID);
				// A string layer is used only when it is internal and its end points are exactly
				// from and to in that order; otherwise the entity's own geometry decides.
				if (layer == null || !layer.LayerInternal)
				{
					layer = null;
				}
				else
				{
					uint lineFrom2 = 0;
					uint lineTo2 = 0;

					layer.GetStartEndPoints(false, ref lineFrom2, ref lineTo2);
					if (lineFrom2 != from || lineTo2 != to)
					{

						layer = null;
					}
				}
			}

			if (layer != null)
			{
				// The string layer's minimum distance is reported as the distance.
				response = layer.PerpendicularOffset(offset.X, offset.Y, ref perpendicular, 
					ref slope, ref total, ref minDistance, ref intersect);
				distance = minDistance;
			}
			else if (selectedEntity == null || selectedEntity.GetType() == typeof(DrawLine))
			{
				// No entity, or a line, uses the straight segment between the two points.
				response = GeometryTools.PerpendicularOffset(offset.X, offset.Y, lineFrom, lineTo, ref perpendicular, ref slope, ref total);
				distance = perpendicular;
			}
			else if (selectedEntity.GetType() == typeof(Draw2PointArc))
			{
				// Arcs keep their centre in point slot 1; without a centre point the response
				// stays 0 while distance takes the unchanged perpendicular value.
				MCfilept cent = MCDMng.GetFilePoint(selectedEntity.GetPointNo(1));
				if (cent != null)
				{
					double arc = 0.0;
					double brg = 0.0;
					response = GeometryTools.PerpendicularOffsetArc(offset.X, offset.Y, lineFrom, lineTo, cent, ref perpendicular, ref slope, ref arc, ref brg);
				}
				distance = perpendicular;
			}
			return response;
		}

		#endregion

		#region create create entities for reading MC

		#region layers

        /// <summary>
        /// Picks the display class from the record flags: internal before console, anything else a
        /// plain Layer.
        /// </summary>
        public Layer CreateLayer(MClayer lay)
		{
			if (lay.IsInternalLayer)
			{
				return CreateLayer(lay, typeof(LayerTypePolyline));
			}
			if (lay.IsConsoleLayer)
			{
				return CreateLayer(lay, typeof(LayerTypeConsole));
			}
			return CreateLayer(lay, typeof(Layer));
		}

        /// <summary>
        /// Console names get the console class and go at the end of the console collection; all
        /// other names become plain layers in the entity collection.
        /// </summary>
        public Layer CreateLayer(string name)
		{
			bool last = false;
			Type layerType = typeof(Layer);

			if (MC_Constants.IsConsoleLayer(name))
			{
				layerType = typeof(LayerTypeConsole);
				last = true;
			}
			return CreateLayerWorker(null, layerType, name, last);
		}

        /// <summary>
        /// The record's name is used as the layer name.
        /// </summary>
        public Layer CreateLayer(MClayer lay, Type layerType)
		{
			return CreateLayerWorker(lay, layerType, lay.name, false);
		}

		/// <summary>
		/// Builds and registers a layer in the collection matching its kind; system records always
		/// go to the system collection as LayerTypeSystem, whatever type was requested.
		/// </summary>
		private Layer CreateLayerWorker(MClayer lay, Type layerType, string name, bool last)
		{
			Layer newlay = null;
			if (lay == null)
			{
				// With no record, each attempt asks the MCD for a new layer ID and repeats until
				// the collection returns a layer for it.
				while (newlay == null)
				{
					if (layerType == typeof(LayerTypeConsole))
					{
						newlay = _consoleLayers.GetLayer(_consoleLayers.CreateNewLayer(name, layerType, MCDMng.GetMcd().NextLayerId(), last));
					}
					else
					{
						newlay = _layers.GetLayer(_layers.CreateNewLayer(name, layerType, MCDMng.GetMcd().NextLayerId(), last));
					}
				}
				// Internal status comes from the internal layer name, not from the requested type.
				newlay.LayerInternal = MC_Constants.IsInternalLayer(newlay.LayerNameInternal);
			}
			else
			{
				if (!lay.system)
				{
					if (layerType == typeof(LayerTypeConsole))
					{
						newlay = _consoleLayers.GetLayer(_consoleLayers.CreateNewLayer(lay, layerType, last));
					}
					else
					{
						newlay = _layers.GetLayer(_layers.CreateNewLayer(lay, layerType, last));
					}
					
					if (newlay != null)
					{
						newlay.LayerInternal = MC_Constants.IsInternalLayer(newlay.LayerNameInternal);
					}
				}
				else
				{
					// System layers are flagged after creation; their internal status is not
					// computed.
					newlay = _systemLayers.GetLayer(_systemLayers.CreateNewLayer(lay, typeof(LayerTypeSystem), last));
					if (newlay != null)
					{
						newlay.SystemFlag = true;
					}
				}
			}
			return newlay;
		}

        /// <summary>
        /// Rebuilds the entity collection if it was dropped, and pushes all layer attributes to the
        /// MCD only when a default layer was actually created.
        /// </summary>
        public bool CreateDefaultLayer() 
		{
			if (_layers == null)
			{
				_layers = new Layers(dac, this.App);
			}
			bool created = _layers.CreateDefaultLayerIfNotFound(MCDMng, true);
			if (created)
			{
				MCDMng.SetAllLayerAttributes(this);
			}
			return created;
		}

		/// <summary>
		/// Every entity layer gets the AllowAll attribute back and its internal flag recomputed
		/// from its internal name.
		/// </summary>
		public void ResetLayerAttributes()
		{
			foreach (Layer layer in this.TheLayers)
			{
				layer.LayerAttribute = MC_Constants.LayerAttributeEnum.AllowAll;
				layer.LayerInternal = MC_Constants.IsInternalLayer(layer.LayerNameInternal);
			}
		}

		/// <summary>
		/// Position counts deleted layers too, so the index lines up with the collection; zero,
		/// negative or unknown IDs fall back to the active index. For layers A, deleted B, C, the
		/// ID of C gives 2.
		/// </summary>
		public int LayerIndex(long id)
		{
			if (id > 0)
			{
				int i = 0;
				foreach (Layer layer in this.TheLayers)
				{
					if (!layer.Deleted && layer.ID == id)
					{
						return i;
					}
					i++;
				}
			}
			return _layers.ActiveLayerIndex;
		}

		/// <summary>
		/// Returns the ID of the first entity layer, visible or not, holding a point entity with
		/// this number, or -1.
		/// </summary>
		public long FindLayer(uint ptno)
		{
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.GraphicEntities.FindEntity(ptno, typeof(DrawPoint)) != null)
				{
					return layer.ID;
				}
			}
			return -1;
		}

		/// <summary>
		/// Names of every entity layer that reports the point number.
		/// </summary>
		public ArrayList FoundInLayers(uint ptno)
		{
			ArrayList list = new ArrayList();
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.GraphicEntities.FoundInLayer(ptno))
				{
					list.Add(layer.LayerName);
				}
			}
			return list;
		}

		/// <summary>
		/// Tries entity layers then console layers; when neither knows the ID, the ID itself is
		/// returned as text, so 42 gives "42".
		/// </summary>
		public string GetLayerName(long layerid)
		{
			if (layerid >= 0)
			{
				string name = TheLayers.GetLayerName(layerid);
				if (string.IsNullOrEmpty(name))
				{
					name = TheConsoleLayers.GetLayerName(layerid);
				}
				if (!string.IsNullOrEmpty(name))
				{
					return name;
				}
			}
			return layerid.ToString();
		}

		public bool IsLayerAnnotation(long layerid)
		{
			return TheLayers.IsLayerAnnotation(layerid);
		}

		/// <summary>
		/// True when either the entity or the console collection matches the ID with that name.
		/// </summary>
		public bool IsLayer(long layerid, string name)
		{
			return TheLayers.IsLayer(layerid, name) || TheConsoleLayers.IsLayer(layerid, name);
		}

        /// <summary>
        /// Entity layers take precedence over console layers with the same name.
        /// </summary>
        public Layer GetLayerByName(string name)
		{
			Layer layer = TheLayers.GetLayerByName(name);
			if (layer == null)
			{
				layer = TheConsoleLayers.GetLayerByName(name);
			}
			return layer;
		}

		/// <summary>
		/// Each ID is applied to both collections, since an ID from the merged lists may belong to
		/// either.
		/// </summary>
		public void LockLayers(SortedList<long, bool> ids, bool locked)
		{
			foreach (long id in ids.Keys)
			{
				TheLayers.LockLayer(id, locked);
				TheConsoleLayers.LockLayer(id, locked);
			}
		}

		public void LockLayer(string name, bool locked)
		{
			LockLayers(GetAllLayerIdsByName(name), locked);
		}

		public void LockLayerBySuffix(string name, bool locked, string excludeNo)
		{
			LockLayers(GetAllLayerIdsByNamePrefix(name, excludeNo), locked);
		}

		/// <summary>
		/// An entity layer with the name decides even when a console layer has the same name.
		/// </summary>
		public bool IsLayerLocked(string name)
		{
			Layer layer = TheLayers.GetLayerByName(name);
			if (layer != null)
			{
				return layer.LayerLocked;
			}
			layer = TheConsoleLayers.GetLayerByName(name);
			return (layer != null && layer.LayerLocked);
		}

        /// <summary>
        /// Searches entity then console layers; system layers are never returned here, and negative
        /// IDs give null.
        /// </summary>
        public Layer GetLayerByID(long layerid)
		{
			if (layerid >= 0)
			{
				Layer lay = TheLayers.GetLayer(layerid);
				if (lay != null)
				{
					return lay;
				}
				else
				{
					lay = TheConsoleLayers.GetLayer(layerid);
					if (lay != null)
					{
						return lay;
					}
				}
			}
			return null;
		}

        public Layer GetConsoleLayerByID(long layerid)
		{
			if (layerid >= 0)
			{
				Layer lay = TheConsoleLayers.GetLayer(layerid);
				if (lay != null)
				{
					return lay;
				}
			}
			return null;
		}

		public Layer GetCurrentEntityLayer()
		{
			return GetEntityLayerByIndex(ActiveLayerIndex());
		}

        /// <summary>
        /// Out-of-range indexes give null rather than throwing.
        /// </summary>
        public Layer GetEntityLayerByIndex(int layerIndex)
		{
			if (layerIndex >= 0 && _layers.Count > layerIndex)
			{
				return _layers[layerIndex];
			}
			return null;
		}

		/// <summary>
		/// Finds the line or arc with these point numbers in either direction and returns its layer
		/// only when that layer is internal.
		/// </summary>
		public Layer GetInternalLayerByEntity(uint[] pts, Type type)
		{
			Entity lineEntity = this.FindEitherEntity(pts, type);
			if (lineEntity != null)
			{
				Layer layer = GetLayerByID(lineEntity.LayerID);
				if (layer != null && layer.LayerInternal)
				{
					return layer;
				}
			}
			return null;
		}

		public long GetSystemLayerID(string layername)
		{
			return _systemLayers.GetLayerID(layername);
		}

		/// <summary>
		/// A missing name maps to index 0, so callers cannot tell it apart from the first system
		/// layer.
		/// </summary>
		public int GetSystemLayerIndex(string layername)
		{
			int i = _systemLayers.GetLayerIndex(layername);
			if (i != -1)
			{
				return i;
			}
			return 0;
		}

		/// <summary>
		/// Only positive IDs are looked up.
		/// </summary>
		public Layer GetSystemLayer(long layerid)
		{
			if (layerid > 0)
			{
				int i = _systemLayers.Index(layerid);
				if (i >= 0)
				{
					return _systemLayers[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Internal layers resolve to their parent; anything else, including unknown IDs, returns
		/// the ID unchanged.
		/// </summary>
		public long GetParentLayerID(long id)
		{
			long parentid = id;
			Layer layer = GetLayerByID(id);
			if (layer != null && layer.IsValidInternalLayer())
			{
				parentid = layer.ParentID;
			}
			return parentid;
		}

		/// <summary>
		/// A negative answer from the entity layers triggers the console lookup; -1 or another
		/// negative value remains when neither knows the name.
		/// </summary>
		public long GetLayerID(string layername)
		{
			long id = _layers.GetLayerID(layername);
			if (id < 0)
			{
				id = _consoleLayers.GetLayerID(layername);
			}
			return id;
		}

		/// <summary>
		/// Fills the ref values from the active entity layer and returns its ID, or -1 with the ref
		/// values untouched when there is no such layer.
		/// </summary>
		public long GetCurrentLayerDetails(ref string name, ref Color colour, ref bool objects, ref bool frozen)
		{
			long result = -1;
			if (_layers != null)
			{
				int index = _layers.ActiveLayerIndex;
				if (_layers.Count > 0 && index < _layers.Count)
				{
					Layer layer = _layers[index];
					if (layer != null && layer.GraphicEntities != null)
					{
						name = layer.LayerName;
						colour = layer.Colour;
						frozen = layer.LayerFrozen;
						objects = (layer.GraphicEntities.Count > 0);
						result = layer.ID;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Console layers are not marked, matching Dirty, which ignores them.
		/// </summary>
		public void SetDirty(bool data)
		{
			if (_layers != null) { _layers.SetDirty(data); }
			if (_systemLayers != null) { _systemLayers.SetDirty(data); }
		}

		/* this destroys layers not found in the list */
		public void UpdateLayersFromLayerForm(DrawAreaControl drawArea, ArrayList listBoxLayers)
		{
			// Layers flagged new in the list are created first and their IDs written back into the
			// list entries, so the matching loops below can find them.
			for (int i = 0; i < listBoxLayers.Count; i++)
			{
				ListLayer ll = (ListLayer)listBoxLayers[i];
				if (ll.New == true)
				{
					Layer newlayer = new Layer(ll, dac);
					newlayer.CopyAttributes(ll);
					_layers.Add(newlayer);
					ll.ID = newlayer.ID;
				}
			}

			// inactivate all layers
			_layers.InactivateAllLayers();

			// update all layers
			for (int i = 0; i < listBoxLayers.Count; i++)
			{
				ListLayer ll = (ListLayer)listBoxLayers[i];
				int index = _layers.Index(ll.ID);
				if (index > -1)
				{
					_layers[index].CopyAttributes(ll);
				}
			}

			// look for layers not in the list
			int layerIndex = 0;
			// Non-internal layers whose ID appears in no list entry are deleted; found stays true
			// only when no entry has the layer's ID, and layerIndex tracks the position passed to
			// DeleteLayer.
			foreach (Layer layer in TheLayers)
			{
				if (!layer.LayerInternal)
				{
					bool found = true;
					for (int i = 0; i < listBoxLayers.Count; i++)
					{
						ListLayer ll = (ListLayer)listBoxLayers[i];
						if (layer.ID == ll.ID)
						{
							found = false;
							break;
						}
					}
					if (found)
					{
						_layers.DeleteLayer(layerIndex);
					}
				}
				layerIndex++;
			}

			// The data-side cleanup runs as one locked undo step named LayerUpdate, committed
			// before the lock is released.
			using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "LayerUpdate"))
			{
				// Deleted entities and layers are removed from the MCD before a default layer is
				// re-created, so the drawing always keeps at least one layer.
				MCDMng.RemoveDeletedEntities(this);
				MCDMng.DeleteLayers(this, false);

				TheLayers.CreateDefaultLayerIfNotFound(drawArea.MCDMng, false);

				for (int i = 0; i < listBoxLayers.Count; i++)
				{
					// if symbol available in library, update it.
					ListLayer ll = (ListLayer)listBoxLayers[i];
					// Line styles named in the list are fetched from the symbol library, added to
					// the job and their index reset on the layer; names not in the library are
					// left as they are.
					if (!string.IsNullOrEmpty(ll.LinetypeName))
					{
						ListEntityBase llsel = dac.SymMng.GetNewSymbol(MC_Constants.SymbolType.Linestyle, ll.LinetypeName);
						if (llsel != null)
						{
							MCDMng.AddUpdateJobSymbol(MC_Constants.SymbolType.Linestyle, llsel);
							ResetLinestyleIndex(ll.ID, ll.LinetypeName);
						}
					}
				}
				
				// set all layers in mclist for MC file
				MCDMng.SetAllLayerAttributes(this);
				MCDMng.CopyLayersInternal(this);
				UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
			}

			// finalize
			MCDMng.ClearDeleteWaiting();
			SetPenThickness(dac.DcmMng.PaperScale, dac.IsDgs);
			SetDirty(true);
		}

		/// <summary>
		/// Counts the visible internal child layers of each parent and writes the counts into the
		/// matching list entries; entries with no children keep their previous value.
		/// </summary>
		public void GetStatistics(List<ListEntityBase> layerList)
		{
			Dictionary<long, int> dict = new Dictionary<long, int>();
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer && layer.IsInternalLayer() && layer.ParentID != layer.ID)
				{
					if (dict.ContainsKey(layer.ParentID))
					{
						dict[layer.ParentID]++;
					}
					else
					{
						dict.Add(layer.ParentID, 1);
					}
				}
			}
			for (int i = 0; i < layerList.Count; i++)
			{
				// Entries whose key has a count are cast to ListLayer.
				if (dict.ContainsKey(layerList[i].Key))
					((ListLayer)layerList[i]).References = dict[layerList[i].Key];
			}
		}

		/// <summary>
		/// Layers whose internal name starts with _MTRI_ follow the mesh flag, every other system
		/// layer follows the surface flag, and both display and plot visibility are set together.
		/// </summary>
		public void SystemLayerSurfacesToggleVisible(bool visible, bool meshVisible)
		{
			foreach (Layer layer in this.TheSystemLayers)
			{
				if (layer != null)
				{
					if (layer.LayerNameInternal.StartsWith("_MTRI_"))
					{
						layer.IsVisible = meshVisible;
						layer.MCPlot = meshVisible;
					}
					else
					{
						layer.IsVisible = visible;
						layer.MCPlot = visible;
					}
				}
			}
		}

		/// <summary>
		/// Matches each system layer against the surfaces by prefix plus surface name and restores
		/// visibility from the surface settings; layers matching no surface keep their current
		/// state.
		/// </summary>
		public void SystemLayerSurfacesRestoreVisible()
		{
			foreach (Layer layer in this.TheSystemLayers)
			{
				if (layer != null)
				{
					foreach (MCSurface surface in this.mcd.SurfaceData.SurfacesData)
					{
						if (layer.LayerNameInternal == "_MTRI_" + surface.Name)
						{
							layer.IsVisible = layer.MCPlot = surface.DrawTriangles;
							break;
						}
						else if (layer.LayerNameInternal == "_MMAJ_" + surface.Name)
						{
							// The _MMAJ_ and _MMIN_ layers both follow the surface's contour flag.
							layer.IsVisible = layer.MCPlot = surface.DrawContours;
							break;
						}
						else if (layer.LayerNameInternal == "_MMIN_" + surface.Name)
						{
							layer.IsVisible = layer.MCPlot = surface.DrawContours;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Tries numbered point selection names from 1 upward and returns the first one no live
		/// range layer uses; at most 100 numbers are tried and the last one tried is returned.
		/// </summary>
		public string GetNextPointSelectionName(string name)
		{
			string lname = "";
			int it = 1;
			int last;

			do
			{
				last = it;
				lname = Utility.GetPointSelectionName(name, it);
				foreach (Layer layer in this.TheSystemLayers)
				{
					if (layer.Deleted) continue;

					if (File_MCD.MC_Convert.IsLayerRangeName(layer.LayerNameInternal, true) &&
						lname == File_MCD.MC_Convert.ShortLayerRangeName(layer.LayerName))
					{
						// A clash bumps the number and restarts the scan; with names 1 and 2
						// taken, the third candidate is returned.
						it++;
						break;
					}
				}
			} while (last != it && it <= 100);
			return lname;
		}

		/// <summary>
		/// Marks each range-named system layer deleted and removes it from the MCD.
		/// </summary>
		public void DeleteAllPointSelectionLayers()
		{
			foreach (Layer layer in this.TheSystemLayers)
			{
				if (File_MCD.MC_Convert.IsLayerRangeName(layer.LayerName, true))
				{
					layer.Deleted = true;
					MCDMng.DeleteLayer(layer.ID, null);
				}
			}
		}

        public void CreateNewPointSelectionLayer(ListPointSelection le)
		{
			// Creates the MCD layer and its system display layer in one call with the range name,
			// then attaches the source layers and points to the display layer when found.
			long id = MCDMng.CreateNewLayerMCDAndDisplayList(this, LayerTypes.System, MC_Convert.FullLayerRangeName(le.ToString()), le.GetPointsAnd(), false, 15, true);
			LayerTypeSystem layer = (LayerTypeSystem)GetSystemLayer(id);
			if (layer != null)
			{
				layer.AddPointSelectionLayers(le.GetLayers());
				layer.AddPointSelectionPoints(le.GetPoints());
			}
		}

        /// <summary>
        /// Builds a path from each internal layer and compares it with the given path; true on the
        /// first equal one.
        /// </summary>
        public bool PathExists(DrawPath path)
		{
			foreach (Layer entitylayer in this.TheLayers)
			{
				if (entitylayer.LayerInternal)
				{
					DrawPath cmppath = new DrawPath(entitylayer);
					if (path.Equals(cmppath))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Hides and unselects every layer whose parent is this ID, in any state.
		/// </summary>
		public void HideInternalLayers(long layerid)
		{
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.ParentID == layerid)
				{
					layer.IsVisible = false;
					SelectLayer(layer, false);
				}
			}
		}

        /// <summary>
        /// Adds the ID of each internal layer that has an entity at any of the given point numbers,
        /// once per layer.
        /// </summary>
        public void GetInternalLayersHit(SortedList objects, SortedList ptnos)
		{
			foreach (Layer entitylayer in this.TheLayers)
			{
				if (entitylayer.LayerInternal)
				{
					foreach (uint item in ptnos.Keys)
					{
						if (entitylayer.GraphicEntities.FindEntity(item, null) != null)
						{
							if (!objects.ContainsKey(entitylayer.ID))
							{
								objects.Add(entitylayer.ID, true);
							}
							break;
						}
					}
				}
			}
		}

        /// <summary>
        /// Asks each listed internal layer to calculate its statistics; keys must be long layer
        /// IDs.
        /// </summary>
        public void CalculateStatistics(SortedList objects)
		{
			if (objects.Count == 0) return;

			for (int i = 0; i < objects.Count; i++)
			{
                double len = 0.0;
				Layer layer = GetLayerByID((long)objects.GetKey(i));
				if (layer != null && layer.LayerInternal)
				{
					layer.CalculateStatistics(ref len, true);
				}
			}
			return;
		}

        /// <summary>
        /// True when the path lies inside the closed path of any internal layer.
        /// </summary>
        public bool IsPathWithinPolygon(DrawPath PathData)
		{
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.LayerInternal)
				{
					if (layer.IsClosedString())
					{
                        DrawPath layerPath = new DrawPath(layer, true, false, 0, false);
						if (PathData.IsInside(layerPath))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns 1 when exactly one closed internal layer has the name, otherwise -4 with a
		/// message for no match, several matches or an open string, each followed by the name.
		/// </summary>
		public int GetUniqueBoundaryLayer(string layername, StringBuilder errorMessages)
		{
			int status = -4;
			ArrayList boundary = TheLayers.GetAllInternalLayersbyName(layername);
			if (boundary == null || boundary.Count == 0)
			{
				errorMessages.Append(PDN_Resources.GetString("mc.Boundary.Invalid"));
				errorMessages.Append(" " + layername);
			}
			else if (boundary.Count > 1)
			{
				errorMessages.Append(PDN_Resources.GetString("mc.Boundary.Invalid.Count"));
				errorMessages.Append(" " + layername);
			}
			else if (!((Layer)boundary[0]).IsClosedString())
			{
				errorMessages.Append(PDN_Resources.GetString("mc.Boundary.Invalid.Open"));
				errorMessages.Append(" " + layername);
			}
			else
			{
				status = 1;
			}
			return status;
		}

        internal long GetNextTableLayer(long lastTableId, bool next)
        {
            return TheLayers.GetNextTableLayer(lastTableId, next);
        }

		public int CreateRangeSelection(ListEntityBase le, bool includeText)
		{
			return CreateRangeSelection(le, includeText, true, false);
		}

        /// <summary>
        /// Builds a range manager for a special key, a system layer or an entity layer, tried in
        /// that order, selects all and returns how many were selected.
        /// </summary>
        public int CreateRangeSelection(ListEntityBase le, bool includeText, bool redraw, bool uniqueString)
		{
			PointRangeManager rangeManager = null;
			long layerid = le.Key;

			if (layerid == MC_Constants.LayerVisibleKey ||
				layerid == MC_Constants.LayerAllKey || 
				layerid == MC_Constants.LayerCurrentSelectionKey)
			{
				rangeManager = new PointRangeManager(layerid, dac, false);
			}
			else
			{
				int index = _systemLayers.Index(layerid);
				if (index > -1)
				{
					rangeManager = new PointRangeManager(_systemLayers[index], dac);
				}
				else
				{
					index = _layers.Index(layerid);
					if (index > -1)
					{
						// The third argument is the inverse of uniqueString, and the same value is
						// also set on the manager.
						rangeManager = new PointRangeManager(_layers[index], dac, !uniqueString);
						rangeManager.UniqueStrings = uniqueString;
					}
				}
			}

			if (rangeManager != null)
			{
				rangeManager.SelectAll(includeText, redraw);
			}
			if (rangeManager != null && rangeManager.Count > 0)
			{
				return rangeManager.Count;
			}
			return 0;
		}

		#endregion

		#endregion

		#region selections

		#region select point

		public bool SelectPoint(uint snapptno)
		{
			return SelectPoint(snapptno, true, 0);
		}

        public bool SelectPoint(uint snapptno, int snapColour)
		{
			return SelectPoint(snapptno, true, snapColour);
		}

		public bool SelectPoint(uint snapptno, bool select)
		{
			return SelectPoint(snapptno, select, 0);
		}

        /// <summary>
        /// Point number 0 is never looked up; true means the point exists, even when it already had
        /// the requested state.
        /// </summary>
        public bool SelectPoint(uint snapptno, bool select, int snapColour)
		{
			if (snapptno > 0)
			{
				Entity obj = FindEntity(snapptno, typeof(DrawPoint));
				if (obj != null)
				{
					// Only real state changes go through SelectObject, so the shared count stays
					// in step.
					if (select && !obj.Selected)
					{
						SelectObject(obj, snapColour);
					}
					else if (!select && obj.Selected)
					{
						SelectObject(obj, false);
					}
					return true;
				}
			}
			return false;
		}

		#endregion

		#region select line / arc

		/* point to entity */
		public Entity SnapToEntity(bool select = true)
		{
			// Snaps to any entity type, selecting the winner by default.
			return SnapToAndSelectEntity(null, new SnapCriteria(select));
		}

		public Entity SnapToEntity(Type type, bool select = true)
		{
			return SnapToAndSelectEntity(type, new SnapCriteria(select));
		}

		public Entity SnapToAndSelectLineOrArcEntity()
		{
			return SnapToAndSelectLineOrArcEntity(true);
		}

		/// <summary>
		/// Snaps separately for lines and arcs with the same criteria, then returns the nearer one
		/// by absolute distance from the touch point, with ties going to the arc.
		/// </summary>
		public Entity SnapToAndSelectLineOrArcEntity(bool select)
		{
			SnapCriteria criteria = new SnapCriteria(select);
			// Each snap call applies the criteria's select-now choice to its own winner.
			Entity objextleft = SnapToAndSelectEntity(typeof(DrawLine), criteria);
			Entity objectright = SnapToAndSelectEntity(typeof(Draw2PointArc), criteria);

			if (objextleft == null)
			{
				return objectright;
			}
			if (objectright == null)
			{
				return objextleft;
			}
			if (Math.Abs(objextleft.GetDistanceFrom(dac.DcmMng.Touch.WorldPoint)) <
				Math.Abs(objectright.GetDistanceFrom(dac.DcmMng.Touch.WorldPoint)))
			{
				return objextleft;
			}
			else
			{
				return objectright;
			}
		}

		/* gets first closest point on nearest entity
		 * type should be line or arc or point */
		public Entity SnapToAndSelectEntity(Type type)
		{
			// Uses default snap criteria.
			return SnapToAndSelectEntity(type, new SnapCriteria());
		}

		/// <summary>
		/// Collects snap candidates from every visible user layer, then picks the single one or the
		/// one closest to the touch point.
		/// </summary>
		public Entity SnapToAndSelectEntity(Type type, SnapCriteria snap)
		{
			Entity objNearest = null;
			EntitySelectionBag selectionObjects = new EntitySelectionBag();
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer)
				{
					layer.SnapToEntity(dac.DcmMng, type, selectionObjects, snap);
				}
			}
			if (selectionObjects.Count == 0)
			{
				return null;
			}

			if (selectionObjects.Count == 1)
			{
				objNearest = selectionObjects.LastEntity;
			}
			else
			{
				objNearest = selectionObjects.GetClosest(dac.DcmMng.Touch.WorldPoint);
			}

			// Selection happens only when the criteria ask for it and something was found.
			if (snap.SelectNow && objNearest != null)
			{
				SelectObject(objNearest);
			}
			return objNearest;
		}

		/* gets first closest point on nearest entity */
		public Entity SnapToEntity(DrawControlManager dcmMng, int layerIx)
		{
			// Snaps on one entity layer by index with no type filter and no visibility check.
			return _layers[layerIx].SnapToEntity(dcmMng, null, null, new SnapCriteria());
		}

		/// <summary>
		/// Candidates are gathered into the caller's bag without choosing among them.
		/// </summary>
		public void SnapToEntityAllLayers(DrawControlManager dcmMng, Type type, EntitySelectionBag selectionObjects)
		{
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer)
				{
					layer.SnapToEntity(dcmMng, type, selectionObjects, new SnapCriteria());
				}
			}
		}

        /// <summary>
        /// Gathers hit entities from visible layers; in MeltaDex mode a single line or arc hit also
        /// adds the point entity chosen by GeometryTools.CheckDirection.
        /// </summary>
        public void SnapToOtherEntityAllLayers(MCDManager MCDMng, DrawControlManager dcmMng, EntitySelectionBag selectionObjects, bool DGS_MeltaDex)
		{
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer)
				{
					SnapToOtherEntity(layer, dcmMng, selectionObjects);
				}
			}
			if (DGS_MeltaDex && selectionObjects.Count == 1)
			{
				Entity ent = selectionObjects.LastEntity;
				if (ent.GetType() == typeof(DrawLine) || ent.GetType() == typeof(Draw2PointArc))
				{
					uint[] clkpts = ent.GetAllPointNos();
					uint pointNo = clkpts[0];
					uint topt = clkpts[1];
					double course = 0.0;
					double distance = 0.0;

					// The first two point numbers of the hit entity are passed by ref, and the
					// point entity at the resulting pointNo is added.
					GeometryTools.CheckDirection(MCDMng, dcmMng.Touch.WorldPoint.ToPointW(), ref pointNo, ref topt, ref course, ref distance, false);
					
					Entity addLine = FindEntity(pointNo);
					if (addLine != null)
					{
						selectionObjects.Add(addLine);
					}
				}
			}
		}

		/// <summary>
		/// Adds every live entity other than points, text and images whose hit test is not
		/// negative; the result goes into the bag and the method always returns null.
		/// </summary>
		public Entity SnapToOtherEntity(Layer layer, DrawControlManager dcmMng, EntitySelectionBag objs)
		{
			if (layer != null && objs != null && !layer.Deleted && layer.GraphicEntities != null)
			{
				foreach (Entity obj in layer.Items)
				{
					if (obj == null) continue;
					if (obj.Deleted) continue;
					if (obj.GetType() == typeof(DrawPoint)) continue;
					if (obj.GetType() == typeof(DrawText)) continue;
					if (obj.GetType() == typeof(DrawImage)) continue;

					if (obj.HitTest(dcmMng) >= 0)
					{
						objs.Add(obj);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Each visible user layer adds its points found in the number list to the bag.
		/// </summary>
		public void FindVisiblePointsAllLayers(SortedList snapptnos, EntitySelectionBag selectionObjects)
		{
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer)
				{
					layer.GraphicEntities.FindPoints(snapptnos, selectionObjects);
				}
			}
		}

		#region looking for lines & arcs

		/// <summary>
		/// Three numbers with the arc type use all three; otherwise the first two are used, which
		/// for arcs leaves the centre unchecked.
		/// </summary>
		public Entity FindEitherEntity(uint[] pts, Type type)
		{
			if (pts != null)
			{
				if (pts.Length == 3 && type == typeof(Draw2PointArc))
				{
					return FindEitherEntity(pts[0], pts[1], pts[2], type);
				}
				else if (pts.Length > 1)
				{
					return FindEitherEntity(pts[0], pts[1], type);
				}
			}
			return null;
		}

		/// <summary>
		/// Tries the given direction, then the reverse.
		/// </summary>
		public Entity FindEitherEntity(uint ptno, uint ptnoto, Type type)
		{
			Entity obj = FindEntity(ptno, ptnoto, 0, type);
			if (obj == null)
			{
				obj = FindEntity(ptnoto, ptno, 0, type);
			}
			return obj;
		}

		public Entity FindEitherEntity(uint ptno, uint ptnoto, uint ptnoce, Type type)
		{
			Entity obj = FindEntity(ptno, ptnoto, ptnoce, type);
			// Reversing is skipped when both ends are the same point, as in a circle, because it
			// would repeat the same search.
			if (obj == null && ptno != ptnoto)
			{
				obj = FindEntity(ptnoto, ptno, ptnoce, type);
			}
			return obj;
		}

		public Entity FindEntity(uint ptno)
		{
			return FindEntity(ptno, typeof(DrawPoint));
		}
		
		/// <summary>
		/// Two point numbers default to a line search.
		/// </summary>
		public Entity FindEntity(uint ptno, uint ptnoto)
		{
			return FindEntity(ptno, ptnoto, 0, typeof(DrawLine));
		}

		public Entity FindEntity(uint ptno, uint ptnoto, Type type)
		{
			return FindEntity(ptno, ptnoto, 0, type);
		}

		/// <summary>
		/// Walks every entity of the type at ptno and returns the first whose slots match: lines
		/// need slot 0 and slot 1, arcs need start in slot 0, end in slot 2 and, when ptnoce is not
		/// 0, centre in slot 1.
		/// </summary>
		public Entity FindEntity(uint ptno, uint ptnoto, uint ptnoce, Type type)
		{
			Entity obj = FindEntity(ptno, type);
			while (obj != null)
			{
				if (type == typeof(DrawLine))
				{
					if (obj.GetPointNo(0) == ptno && obj.GetPointNo(1) == ptnoto)
					{
						break;
					}
				}
				else if (type == typeof(Draw2PointArc))
				{
					if (obj.GetPointNo(0) == ptno && obj.GetPointNo(2) == ptnoto && (ptnoce != 0 && obj.GetPointNo(1) == ptnoce || ptnoce == 0))
					{
						break;
					}
				}
				// Continues from the current hit's layer and ID, so each candidate is seen at most
				// once.
				obj = FindNextEntity(ptno, type, obj.LayerID, obj.ID);
			}
			return obj;
		}

		public Entity FindEntityCurrentLayer(uint ptno, uint ptnoto, Type type)
		{
			return FindEntityCurrentLayer(ptno, ptnoto, 0, type);
		}

		/// <summary>
		/// Like FindEntity, but arcs must match the centre exactly, and the walk continues only
		/// through active layers.
		/// </summary>
		public Entity FindEntityCurrentLayer(uint ptno, uint ptnoto, uint ptcent, Type type)
		{
			Entity obj = FindEntityCurrentLayer(ptno, type);
			while (obj != null)
			{
				if (type == typeof(DrawLine))
				{
					if (obj.GetPointNo(0) == ptno && obj.GetPointNo(1) == ptnoto)
					{
						break;
					}
				}
				else if (type == typeof(Draw2PointArc))
				{
					if (obj.GetPointNo(0) == ptno && obj.GetPointNo(2) == ptnoto && obj.GetPointNo(1) == ptcent)
					{
						break;
					}
				}
				obj = FindNextEntityCurrentLayer(ptno, type, obj.ID);
			}
			return obj;
		}

        /// <summary>
        /// Returns the last image met across visible user layers, or null.
        /// </summary>
        public Entity FindImageEntity()
		{
			Entity obj = null;
			int imgcnt = 0;

			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer)
				{
					foreach (Entity cobj in layer.Items)
					{
						if (cobj != null && cobj.GetType() == typeof(DrawImage))
						{
							obj = cobj;
							imgcnt++;
						}
					}
				}
			}
			return obj;
		}

        /// <summary>
        /// Visible user layers only, unlike GetEntityByID.
        /// </summary>
        public Entity FindEntityByID(long id)
		{
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer)
				{
					foreach (Entity cobj in layer.Items)
					{
						if (cobj != null && cobj.ID == id)
						{
							return cobj;
						}
					}
				}
			}
			return null;
		}

        /// <summary>
        /// Finds an internal layer whose ends are the two points in either order and returns its
        /// entity at ptno, of any type.
        /// </summary>
        public Entity FindStringEntity(uint ptno, uint ptnoto)
		{
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisible && layer.IsValidInternalLayer())
				{
					uint start = 0;
					uint end = 0;
					layer.GetStartEndPoints(false, ref start, ref end);
					if (((ptno == start) && (ptnoto == end)) || ((ptno == end) && (ptnoto == start)))
					{
						return layer.GraphicEntities.FindEntity(ptno, null);
					}
				}
			}
			return null;
		}

        /// <summary>
        /// Returns the first entity of the type at the point number in layer order and corrects its
        /// LayerID to the layer it was found in.
        /// </summary>
        public Entity FindEntity(uint ptno, Type type)
		{
			foreach (Layer layer in this.TheLayers)
			{
				bool include = layer.IsVisibleValidUserLayer;
				// MeltaDex-only mode also searches DGS setup layers.
				if (this.App.IsDGSMeltaDexOnly && MC_Constants.IsDGSSetupLayer(layer.LayerName))
				{
					include = true;
				}

				if (include)
				{
					Entity obj = layer.GraphicEntities.FindEntity(ptno, type);
					if (obj != null)
					{
						if (obj.LayerID != layer.ID)
						{
							obj.LayerID = layer.ID;
						}
						return obj;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Lists every entity of the type at the point by chaining FindNextEntity from each hit.
		/// </summary>
		public ArrayList FindAllEntities(uint ptno, Type type)
		{
			Entity obj = FindEntity(ptno, type);
			ArrayList objlist = new ArrayList();
			while (obj != null)
			{
				objlist.Add(obj);
				obj = FindNextEntity(ptno, type, obj.LayerID, obj.ID);
			}
			return objlist;
		}

        /// <summary>
        /// Searches visible user layers in order and sets the LayerID of the hit.
        /// </summary>
        public Entity FindEntityCurrentLayer(uint ptno, Type type)
		{
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer)
				{
					Entity obj = layer.GraphicEntities.FindEntity(ptno, type);
					if (obj != null)
					{
						obj.LayerID = layer.ID;
						return obj;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Like FindEntity but asks each layer for an entity with the point at an end.
		/// </summary>
		public Entity FindEntityEndPoint(uint ptno, Type type)
		{
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer)
				{
					Entity obj = layer.GraphicEntities.FindEntityEndPoint(ptno, type);
					if (obj != null)
					{
						obj.LayerID = layer.ID;
						return obj;
					}
				}
			}
			return null;
		}

        /// <summary>
        /// Continues a search after entity ID in layer layerID: that layer resumes after the ID,
        /// later layers start from their first match, and earlier layers are not revisited.
        /// </summary>
        public Entity FindNextEntity(uint ptno, Type type, long layerID, long ID)
		{
			bool found = false;
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer)
				{
					// If layerID is not among the visible user layers, nothing is found.
					if (layer.ID == layerID)
					{
						found = true;
					}
					if (found)
					{
                        Entity obj = null;
						if (layer.ID == layerID)
						{
							obj = layer.GraphicEntities.FindNextEntityInAnyPointSlot(ptno, type, ID);
						}
						else
						{
							obj = layer.GraphicEntities.FindEntity(ptno, type);
						}
						if (obj != null)
						{
							obj.LayerID = layer.ID;
							return obj;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Only active layers are searched, resuming after the given ID.
		/// </summary>
		public Entity FindNextEntityCurrentLayer(uint ptno, Type type, long ID)
		{
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.Active)
				{
					Entity obj = layer.GraphicEntities.FindNextEntityInAnyPointSlot(ptno, type, ID);
					if (obj != null)
					{
						obj.LayerID = layer.ID;
						return obj;
					}
				}
			}
			return null;
		}

		#endregion

		/// <summary>
		/// Looks up the point's coordinates and runs the coordinate overload.
		/// </summary>
		public double FindNearestPerpendicularPointDistance(double snapwindow, ref PointD startAndReturnPoint, ref bool snapped, ref double distance, uint item)
		{
			double east = 0.0;
			double north = 0.0;

			MCDMng.GetPointCoords(item, ref east, ref north);
			return FindNearestPerpendicularPointDistance(snapwindow, ref startAndReturnPoint,
				ref snapped, ref distance, east, north);
		}

		/// <summary>
		/// Snaps the point to the target when either axis is within half the window, measuring
		/// along the other axis; the first polar output is returned and the second written to
		/// distance.
		/// </summary>
		public double FindNearestPerpendicularPointDistance(double snapwindow, ref PointD startAndReturnPoint,
			ref bool snapped, ref double distance, double east, double north)
		{
			snapped = false;
			double perpendicular = 0.0;
			// A window of 2 gives a tolerance of 1 on each axis.
			double halfSnap = snapwindow / 2.0;
			// With matching X, polar runs from (0, start Y) to (0, north), so only the Y
			// difference enters the result.
			if (SurveyMaths.isequal(startAndReturnPoint.X, east, halfSnap))
			{
				SurveyMaths.polar(0.0, startAndReturnPoint.Y, 0.0, north, ref perpendicular, ref distance);
				startAndReturnPoint.Copy(east, north);
				snapped = true;
			}
			else if (SurveyMaths.isequal(startAndReturnPoint.Y, north, halfSnap))
			{
				SurveyMaths.polar(startAndReturnPoint.X, 0.0, east, 0.0, ref perpendicular, ref distance);
				startAndReturnPoint.Copy(east, north);
				snapped = true;
			}
			return perpendicular;
		}

		/// <summary>
		/// Snaps the point to an end of the first eligible line whose along-line position lies
		/// within half the window of either end, returning the bearing in degrees.
		/// </summary>
		public double FindNearestPerpendicularDistance(double snapwindow, ref PointD startAndReturnPoint, ref bool snapped, ref double distance, PointNoConcurrentDictionary snapCanditates)
		{
			// Only entities touching the snap candidate points are considered, circles included.
			ArrayList objectList = GetAllUniqueLineEntities(0, snapCanditates, true);
			if (objectList == null) objectList = new ArrayList();
			MCfilept[] mcpts = new MCfilept[3];

			double halfsnapwindow = snapwindow / 2;
			double plow = halfsnapwindow * -1;
			double phigh = halfsnapwindow;
			double slow = 0;
			double shigh = 0;
			double bearing = 0;
			double fromOffset = 0;
			double toOffset = 0;
			double offset = 0;

			foreach (Entity obj in objectList)
			{
				if (obj.GetType() == typeof(DrawLine) &&
					obj.GetMCPointVertices(ref mcpts[0], ref mcpts[1]))
				{
					// Lines ending on an internal-only point are skipped.
					if (!mcpts[0].InternalUseOnly && !mcpts[1].InternalUseOnly)
					{
						fromOffset = 0;
						toOffset = 0;
						offset = 0;
						double azimuth = SurveyMaths.perpoffs(startAndReturnPoint, mcpts[0].GetPointD(), mcpts[1].GetPointD(), ref fromOffset, ref toOffset, ref offset);
						slow = toOffset - halfsnapwindow;
						shigh = toOffset + halfsnapwindow;
						// The from offset must fall within half the window of 0 or of toOffset;
						// with a window of 1 and toOffset 10, a from offset of 9.7 falls within
						// 9.5 to 10.5.
						if ((fromOffset > plow && fromOffset < phigh) || (fromOffset > slow && fromOffset < shigh))
						{
							// The nearer end is chosen by halfway: 9.7 is past 5, so vertex 1 is
							// used.
							startAndReturnPoint.Copy(mcpts[(fromOffset < (toOffset / 2) ? 0 : 1)].GetPointD());
							bearing = offset + 90;
							distance = azimuth;
							snapped = true;
							break;
						}
					}
				}
			}
			// snapped is only ever set to true here, so callers must reset it; with no snap,
			// bearing stays 0.
			objectList.Clear();
			return SurveyMaths.degrees(bearing);
		}

		#region lockshapes special cases

        /// <summary>
        /// Looks for a visible line passing within the window of to, projects from onto it, and
        /// when the foot lies within half the window of to returns the distance and bearing between
        /// from and the foot.
        /// </summary>
        public double FindNearestPerpDistanceToLine(uint fromPointNo, 
            PointD from, PointD to, double snapwindow, ref bool snapped, ref double newBrg, bool reverse)
		{
            double currentDist = SurveyMaths.distance(from, to);
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer)
				{
					foreach (Entity idata in layer.Items)
					{
						if (idata == null) continue;
						if (idata.Deleted) continue;
						if (idata.GetType() != typeof(DrawLine)) continue;

                        PointD p1 = idata.GetPointD(0);
                        PointD p2 = idata.GetPointD(1);

                        // The test allows the full window around to, while the foot test below
                        // uses half of it.
                        if (p1 != null && p2 != null && SurveyMaths.IsPointOnLine(p1.X, p1.Y, p2.X, p2.Y, to.X, to.Y, snapwindow, false))
                        {
                            double net = 0;
                            double brg = 0;
                            double dist = 0;
                            // The first two outputs of perpoffs are used to traverse from p1 to
                            // the foot of the perpendicular.
                            SurveyMaths.perpoffs(from.X, from.Y, p1.X, p1.Y, p2.X, p2.Y, ref net, ref brg, ref dist);
                            PointD newPointD = new PointD(p1.X, p1.Y);
                            SurveyMaths.traverse(dist, net, newPointD);

                            // reverse chooses the bearing direction: from towards the foot, or
                            // foot towards from.
                            if (reverse)
                            {
                                if (SurveyMaths.distance(newPointD, to) < (snapwindow / 2))
                                {
                                    SurveyMaths.polar(from, newPointD, ref newBrg, ref currentDist);
                                    snapped = true;
                                    return currentDist;
                                }
                            }
                            else
                            {
                                if (SurveyMaths.distance(newPointD, to) < (snapwindow / 2))
                                {
                                    SurveyMaths.polar(newPointD, from, ref newBrg, ref currentDist);
                                    snapped = true;
                                    return currentDist;
                                }
                            }
                        }
       				}
       			}
       		}
            // Without a snap, the straight distance from from to to is returned.
            return currentDist;
        }

        /// <summary>
        /// Among visible point entities, picks the one closest across the from-to line whose along
        /// distance lies within half the window of the current length, and returns that along
        /// distance.
        /// </summary>
        public double FindNearestPerpDistanceToPoint(uint fromPointNo, PointD from, PointD to, double snapwindow, ref bool snapped)
        {
            double currentDist = SurveyMaths.distance(from, to);
			// A length of 10 with a window of 1 accepts along distances between 9.5 and 10.5.
			double lowRange = currentDist - (snapwindow / 2);
			double highRange = currentDist + (snapwindow / 2);
			double fromLength = 0;
			double toLength = 0;
			double brg = 0;
			double per = 0;
			double distance = 999999999.0;
			double newdist = currentDist;

			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer)
				{
					foreach (Entity obj in layer.Items)
					{
						// A fromPointNo of 0 skips every point, so the current length comes back
						// unchanged.
						if (obj == null || obj.Deleted || obj.GetType() != typeof(DrawPoint) ||
							fromPointNo == 0 || fromPointNo == obj.GetPointNo(Tool.POINT))
						{
							continue;
						}

						per = SurveyMaths.perpoffs(obj.GetPointD(0), from, to, ref fromLength, ref toLength, ref brg);
						// Smallest absolute perpendicular wins; distance starts very large so the
						// first acceptable point always takes it.
						if (Math.Abs(per) < distance &&
							(fromLength > lowRange && fromLength < highRange))
						{
							snapped = true;
							distance = Math.Abs(per);
							newdist = fromLength;
						}
					}
				}
			}
            return newdist;
        }

        #endregion

        /// <summary>
        /// For intersection-only searches, runs with ends excluded and allowed and returns the
        /// longer list, preferring the one with ends excluded on a tie.
        /// </summary>
        public Entity[] FindNearestIntersectingLineArcEntity(PointW from, PointW to, PointW centre, PointW snaplocation, int limit, bool IntersectionOnly)
		{
			Entity[] list = FindNearestIntersectingLineArcEntity(from, to, centre, snaplocation, limit, false, IntersectionOnly);
			if (IntersectionOnly)
			{
				Entity[] listnoend = FindNearestIntersectingLineArcEntity(from, to, centre, snaplocation, limit, true, IntersectionOnly);
				if (list == null)
				{
					return listnoend;
				}
				else if (listnoend == null)
				{
					return list;
				}
				else if (listnoend.Length > list.Length)
				{
					return listnoend;
				}
				else
				{
					return list;
				}
			}
			return list;
		}

        /// <summary>
        /// Collects line and arc entities crossed by the segment from-to, or by the circle through
        /// from around centre, with the intersection points handed to the finder, which returns up
        /// to limit entities.
        /// </summary>
        public Entity[] FindNearestIntersectingLineArcEntity(PointW from, PointW to, PointW centre, 
            PointW snaplocation, int limit, bool AllowEnds, bool IntersectionOnly)
		{
			// A centre makes the probe a circle, with the radius from from to centre.
			bool IsCircle = centre != null;
			// In on-line mode hits on the probe itself are wanted, so intersections beyond the
			// probe are handled differently.
			bool OnLine = !IntersectionOnly;
			double radius = 0;
			if (IsCircle)
			{
				radius = SurveyMaths.distance(from, centre);
			}

			double ins_from_x = 0;
			double ins_from_y = 0;
			double ins_to_x = 0;
			double ins_to_y = 0;
			double arc_from_x = 0;
			double arc_from_y = 0;
			EntityFinder lister = new EntityFinder();
			MCfilept[] mcpts = new MCfilept[3];

			foreach (Layer layer in this.TheLayers)
			{
				bool include = layer.IsVisibleValidUserLayer;
                bool allowEndPoint = true;
                // The DGS centre line layer is searched even when it fails the visibility test.
                if (!include && layer.LayerName == MC_Constants.DGS_LAYER_CENTERLINE)
                {
                    include = true;
                }
				if (include)
				{
					foreach (Entity idata in layer.Items)
					{
						if (idata == null) continue;
						if (idata.Deleted) continue;

                        // With ends not allowed, an entity is skipped only when it touches from
                        // and also touches to; touching just one still lets it through.
                        allowEndPoint = AllowEnds;
						if (idata.GetType() == typeof(DrawLine))
						{
							if (idata.GetMCPointVertices(ref mcpts[0], ref mcpts[1]))
							{
								if (!allowEndPoint)
								{
									allowEndPoint = !mcpts[0].IsSamePoint(from.e, from.n) && !mcpts[1].IsSamePoint(from.e, from.n);
								}

								if (!allowEndPoint)
								{
									allowEndPoint = !mcpts[0].IsSamePoint(to.e, to.n) && !mcpts[1].IsSamePoint(to.e, to.n);
								}

								if (!IsCircle & allowEndPoint)
								{
									// Straight probe against a line; in on-line mode the hit is
									// kept only when the second linesIntersect call, without the
									// extension flags, reports no crossing.
									if (SurveyMaths.linesIntersect(mcpts[0].east, mcpts[0].north, mcpts[1].east, mcpts[1].north, from.e, from.n, to.e, to.n, ref ins_from_x, ref ins_from_y, true, false, OnLine))
									{
										if (OnLine)
										{ // do when line check next projects line
											if (!SurveyMaths.linesIntersect(mcpts[0].east, mcpts[0].north, mcpts[1].east, mcpts[1].north, from.e, from.n, to.e, to.n, null))
											{
												lister.AddNearestEntity(idata, snaplocation, ins_from_x, ins_from_y, from, to);
											}
										}
										else
										{
											lister.AddNearestEntity(idata, snaplocation, ins_from_x, ins_from_y);
										}
									}
								}
								else if (allowEndPoint)
								{
									bool calced = false;

									// Circle probe against a line, with tolerance 0.005.
									bool found = SurveyMaths.arc_line_intersection_points_internal_to_line(mcpts[0].east, mcpts[0].north, mcpts[1].east, mcpts[1].north, centre.e, centre.n, radius, ref ins_from_x, ref ins_from_y, ref ins_to_x, ref ins_to_y, 0.005);
									if (OnLine)
									{
										if (!found)
										{
											// find the perpendicular distance of the center							
											double offset = GeometryTools.PerpendicularOffset(centre, mcpts[0].GetPointW(), mcpts[1].GetPointW());
											// With no direct hit in on-line mode, a line whose
											// perpendicular distance from the centre is within the
											// radius plus 0.0005 still gets its full intersection
											// points computed.
											if (offset < radius + 0.0005)
											{ // if can reach it
												SurveyMaths.arc_line_intersection_point(mcpts[0].east, mcpts[0].north, mcpts[1].east, mcpts[1].north, centre.e, centre.n, radius, ref ins_from_x, ref ins_from_y, ref ins_to_x, ref ins_to_y, 0.005);
												if (!SurveyMaths.IsPointOnArc(from, to, centre, ins_from_x, ins_from_y, 0.0005) ||
													!SurveyMaths.IsPointOnArc(from, to, centre, ins_to_x, ins_to_y, 0.0005))
												{
													calced = true;
												}
											}
										}
										else if (!SurveyMaths.IsPointOnArc(from, to, centre, ins_from_x, ins_from_y, 0.0005) &&
												!SurveyMaths.IsPointOnArc(from, to, centre, ins_to_x, ins_to_y, 0.0005))
										{
											calced = true;
										}
									}
									else
									{
										if (found)
										{
											calced = true;
										}
									}

									if (calced)
									{
										// if intersects
										lister.AddNearestEntityOnArc(idata, snaplocation, ins_from_x, ins_from_y,
											from, to, centre, !OnLine);
										// A second intersection is added only when it differs from
										// the first.
										if (!SurveyMaths.issamepoint(ins_from_x, ins_to_x) || !SurveyMaths.issamepoint(ins_from_y, ins_to_y))
										{
											lister.AddNearestEntityOnArc(idata, snaplocation, ins_to_x, ins_to_y,
												from, to, centre, !OnLine);
										}
									}
								}
							}
						}
						else if (idata.GetType() == typeof(Draw2PointArc))
						{
							if (idata.GetMCPointVertices(ref mcpts[0], ref mcpts[1], ref mcpts[2]))
							{
								if (!allowEndPoint)
								{
									allowEndPoint = !mcpts[0].IsSamePoint(from.e, from.n) && !mcpts[1].IsSamePoint(from.e, from.n);
								}

								if (!allowEndPoint)
								{
									allowEndPoint = !mcpts[0].IsSamePoint(to.e, to.n) && !mcpts[1].IsSamePoint(to.e, to.n);
								}

								if (!IsCircle & allowEndPoint)
								{
									bool found = false;

									// For arcs, slot 2 is treated as the centre and the radius
									// measured from it to slot 0.
									double iRadius2 = SurveyMaths.distance(mcpts[2].east - mcpts[0].east, mcpts[2].north - mcpts[0].north);
									bool found2 = SurveyMaths.arc_line_intersection_points_internal_to_line(from.e, from.n, to.e, to.n,
									  mcpts[2].east, mcpts[2].north, iRadius2, ref ins_from_x, ref ins_from_y, ref ins_to_x,
									  ref ins_to_y, 0.005);
									if (OnLine)
									{
										if (!found2)
										{
											// find the perpendicular distance of the center							
											double offset = GeometryTools.PerpendicularOffset(mcpts[2].GetPointW(), from, to);
											if (offset < iRadius2 + 0.0005)
											{ // if can reach it
												SurveyMaths.arc_line_intersection_point(from.e, from.n, to.e, to.n,
													mcpts[2].east, mcpts[2].north, iRadius2, ref ins_from_x, ref ins_from_y,
													ref ins_to_x, ref ins_to_y, 0.005);
												found = true;
											}
										}
										else
										{
											found = true;
										}
									}
									else
									{
										if (found2)
										{
											found = true;
										}
									}
									if (found)
									{
										if (OnLine)
										{ // check if the intersect point is on the arc arc.
											SurveyMaths.arc_line_intersection_point(from.e, from.n, to.e, to.n,
												mcpts[2].east, mcpts[2].north, iRadius2, ref ins_from_x, ref ins_from_y,
												ref ins_to_x, ref ins_to_y, 0.005);

											bool t1 = SurveyMaths.IsPointOnArc(mcpts[0].GetPointW(), mcpts[1].GetPointW(), mcpts[2].GetPointW(),
													ins_from_x, ins_from_y, 0.0005);
											if (!t1)
											{
												// Points not on the arc, or lying on the probe
												// segment, are replaced with
												// Base.Tools.DOUBLE_HIGH_VALUE before being handed
												// to the finder.
												ins_from_x = Base.Tools.DOUBLE_HIGH_VALUE;
											}
											else if (Base.Tools.InRange(ins_from_x, ins_from_y) && SurveyMaths.is_point_on_line(ins_from_x, ins_from_y, from.e, from.n, to.e, to.n))
											{
												ins_from_x = Base.Tools.DOUBLE_HIGH_VALUE;
											}

											t1 = SurveyMaths.IsPointOnArc(mcpts[0].GetPointW(), mcpts[1].GetPointW(), mcpts[2].GetPointW(),
													ins_to_x, ins_to_y, 0.0005);
											if (!t1)
											{
												ins_to_x = Base.Tools.DOUBLE_HIGH_VALUE;
											}
											else if (Base.Tools.InRange(ins_to_x, ins_to_y) && SurveyMaths.is_point_on_line(ins_to_x, ins_to_y, from.e, from.n, to.e, to.n))
											{
												ins_to_x = Base.Tools.DOUBLE_HIGH_VALUE;
											}
										}

										// if intersects
										lister.AddNearestEntityOnArc(idata, snaplocation, ins_from_x, ins_from_y,
											mcpts[0].GetPointW(), mcpts[1].GetPointW(), mcpts[2].GetPointW(), !OnLine);
										if (!SurveyMaths.issamepoint(ins_from_x, ins_to_x) || !SurveyMaths.issamepoint(ins_from_y, ins_to_y))
										{
											lister.AddNearestEntityOnArc(idata, snaplocation, ins_to_x, ins_to_y,
												mcpts[0].GetPointW(), mcpts[1].GetPointW(), mcpts[2].GetPointW(), !OnLine);
										}
									}
								}
								else if (allowEndPoint)
								{
									// Circle probe against an arc uses arc_arc_intersection of the
									// two circles.
									double iRadius2 = SurveyMaths.distance(mcpts[2].east - mcpts[0].east, mcpts[2].north - mcpts[0].north);
									// if intersects
									if (SurveyMaths.arc_arc_intersection(iRadius2, radius, centre.e, centre.n, mcpts[2].east, mcpts[2].north,
													ref ins_from_x, ref ins_from_y, ref ins_to_x, ref ins_to_y))
									{
										// In on-line mode points on the probe arc are replaced
										// with the high value, and only points with valid
										// coordinates are added.
										if (OnLine)
										{
											if (SurveyMaths.IsPointOnArc(from, to, centre, ins_from_x, ins_from_y, 0.0005))
											{
												ins_from_x = Base.Tools.DOUBLE_HIGH_VALUE;
											}
											if (SurveyMaths.IsPointOnArc(from, to, centre, ins_to_x, ins_to_y, 0.0005))
											{
												ins_to_x = Base.Tools.DOUBLE_HIGH_VALUE;
											}

											if (Utility.IsValidCoords(ins_from_x, ins_from_y))
											{
												lister.AddNearestEntity(idata, snaplocation, ins_from_x, ins_from_y);
											}

											if (Utility.IsValidCoords(ins_to_x, ins_to_y))
											{
												lister.AddNearestEntity(idata, snaplocation, ins_to_x, ins_to_y);
											}
										}
										else
										{
											if (Utility.IsValidCoords(ins_from_x, ins_from_y))
											{
												// Otherwise a point must lie within the included
												// angle of both the entity's arc and the probe arc.
												if (SurveyMaths.arc_point_is_within_included_angle(mcpts[0].GetPointW(), mcpts[1].GetPointW(), mcpts[2].GetPointW(), new PointW(ins_from_x, ins_from_y)) &&
													SurveyMaths.arc_point_is_within_included_angle(from, to, centre, new PointW(ins_from_x, ins_from_y)))
												{
													lister.AddNearestEntity(idata, snaplocation, ins_from_x, ins_from_y);
												}
											}

											if (!SurveyMaths.issamepoint(ins_from_x, ins_to_x) || !SurveyMaths.issamepoint(ins_from_y, ins_to_y))
											{
												if (Utility.IsValidCoords(ins_to_x, ins_to_y))
												{
													if (SurveyMaths.arc_point_is_within_included_angle(mcpts[0].GetPointW(), mcpts[1].GetPointW(), mcpts[2].GetPointW(), new PointW(ins_to_x, ins_to_y)) &&
														SurveyMaths.arc_point_is_within_included_angle(from, to, centre, new PointW(ins_to_x, ins_to_y)))
													{
														lister.AddNearestEntity(idata, snaplocation, ins_to_x, ins_to_y);
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return lister.GetAllEntities(limit);
		}

        /// <summary>
        /// Returns the circle whose centre is nearest the location, or null when no circle with a
        /// positive ID exists.
        /// </summary>
        public Entity FindNearestCircleEntity(PointW location)
		{
			long id = -1;
			SortedList list = FindAllCircleEntities(location);
			double dist = 999999999.0;
			int indx = 0;
			foreach (double centreDistance in list.Values)
			{
				if (centreDistance < dist)
				{
					id = (long)list.GetKey(indx);
					dist = centreDistance;
				}
				indx++;
			}
			if (id > 0)
			{
				return GetEntityByID(id);
			}
			return null;
		}

		/// <summary>
		/// Finds lines and arcs at the point number and returns the one with the smallest absolute
		/// perpendicular offset from the location, with lines and arcs sharing one running minimum.
		/// </summary>
		public Entity FindNearestLineArcEntity(uint frpt, PointW location)
		{
			long id = -1;
			SortedList list = this.FindAllEntities(frpt, 0, 0, typeof(DrawLine), true, location);
			SortedList arcList = this.FindAllEntities(frpt, 0, 0, typeof(Draw2PointArc), true, location);
			int indx = 0;
			double dist = 999999999.0;
			foreach (double perpendicularOffset in list.Values)
			{
				if (Math.Abs(perpendicularOffset) < dist)
				{
					id = (long)list.GetKey(indx);
					dist = Math.Abs(perpendicularOffset);
				}
				indx++;
			}
			indx = 0;
			foreach (double perpendicularOffset in arcList.Values)
			{
				if (Math.Abs(perpendicularOffset) < dist)
				{
					id = (long)arcList.GetKey(indx);
					dist = Math.Abs(perpendicularOffset);
				}
				indx++;
			}
			if (id > 0)
			{
				return GetEntityByID(id);
			}
			return null;
		}

        public SortedList FindAllEntities(uint frpt, uint topt, uint cept, Type type)
		{
			return FindAllEntities(frpt, topt, cept, type, false, null);
		}

        /// <summary>
        /// Takes at most one candidate per visible layer, starting after the ID found in the
        /// previous layer, and keys results by entity ID with either a perpendicular offset or
        /// true.
        /// </summary>
        public SortedList FindAllEntities(uint frpt, uint topt, uint cept, Type type, bool offset, PointW location)
		{
			SortedList list = new SortedList();
			long lastID = 0;
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer)
				{
					Entity obj = layer.GraphicEntities.FindNextEntityInAnyPointSlot(frpt, type, lastID);
					if (obj != null)
					{
						if (type == typeof(DrawLine))
						{
							// Lines must join frpt and topt in either order; topt and cept both 0
							// accept any line at frpt.
							if ((obj.GetPointNo(1) == topt && obj.GetPointNo(0) == frpt) ||
								(obj.GetPointNo(1) == frpt && obj.GetPointNo(0) == topt) ||
								(topt == 0 && cept == 0))
							{
								if (!list.ContainsKey(obj.ID))
								{
									if (offset)
									{
										int valid = 0;
										MCfilept filefrpt = MCDMng.GetFilePoint(obj.GetPointNo(0));
										if (filefrpt != null && filefrpt.IsValid())
										{
											valid++;
										}
										MCfilept filetopt = MCDMng.GetFilePoint(obj.GetPointNo(1));
										if (filetopt != null && filetopt.IsValid())
										{
											valid++;
										}
										double distance = 0;
										// The offset is computed only when both end points exist
										// and are valid, otherwise 0 is stored.
										if (valid == 2)
										{
											double brg = 0;
											double xsd = 0;
											double minDist = 0;
											distance = GeometryTools.PerpendicularOffset(location.e, location.n, filefrpt, filetopt, ref brg, ref xsd, ref minDist);
										}
										list.Add(obj.ID, distance);
									}
									else
									{
										list.Add(obj.ID, true);
									}
								}
							}
						}
						else if (type == typeof(Draw2PointArc))
						{
							// Arcs match frpt in slot 0 and topt in slot 2, with the same
							// wildcard.
							if (obj.GetPointNo(2) == topt && obj.GetPointNo(0) == frpt || (topt == 0 && cept == 0))
							{
								if (!list.ContainsKey(obj.ID))
								{
									if (offset)
									{
										int valid = 0;
										MCfilept filefrpt = MCDMng.GetFilePoint(obj.GetPointNo(0));
										if (filefrpt != null && filefrpt.IsValid())
										{
											valid++;
										}
										MCfilept filetopt = MCDMng.GetFilePoint(obj.GetPointNo(1));
										if (filetopt != null && filetopt.IsValid())
										{
											valid++;
										}
										MCfilept filecent = MCDMng.GetFilePoint(obj.GetPointNo(2));
										if (filecent != null && filecent.IsValid())
										{
											valid++;
										}
										double distance = 0;
										if (valid == 3)
										{
											double brg = 0;
											double xsd = 0;
											double arc = 0;
											double minDist = 0;
											// The arc offset call receives the points from slots
											// 0, 2 and 1, and needs all three valid.
											distance = GeometryTools.PerpendicularOffsetArc(location.e, location.n, filefrpt, filecent, filetopt, ref brg, ref xsd, ref arc, ref minDist);
										}
										list.Add(obj.ID, distance);
									}
									else
									{
										list.Add(obj.ID, true);
									}
								}
							}
						}
						lastID = obj.ID;
					}
				}
			}
			return list;
		}

        /// <summary>
        /// Arcs whose start and end point numbers are equal are circles; each one with a valid
        /// centre in slot 1 is keyed by ID with its distance from the location.
        /// </summary>
        public SortedList FindAllCircleEntities(PointW location)
		{
			SortedList list = new SortedList();
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer)
				{
					foreach (Entity obj in layer.Items)
					{
						if (obj != null && obj.GetType() == typeof(Draw2PointArc) &&
							(obj.GetPointNo(0) == obj.GetPointNo(2)))
						{
							MCfilept filecent = MCDMng.GetFilePoint(obj.GetPointNo(1));
							if (filecent != null && filecent.IsValid())
							{
								double dist = SurveyMaths.distance(location, filecent.GetPointW());
								list.Add(obj.ID, dist);
							}
						}
					}
				}
			}
			return list;
		}

        /// <summary>
        /// Every arc on a visible user layer whose centre point is valid is returned, circles
        /// included.
        /// </summary>
        public List<Entity> GetAllCircleAndArcEntities()
		{
            List<Entity> list = new List<Entity>();
			bool arcsOrCircles = true;
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer)
				{
					foreach (Entity obj in layer.Items)
					{
						if (obj != null && obj.GetType() == typeof(Draw2PointArc))
						{
							if (arcsOrCircles || (obj.GetPointNo(0) == obj.GetPointNo(2)))
							{
								MCfilept filecent = MCDMng.GetFilePoint(obj.GetPointNo(1));
								if (filecent != null && filecent.IsValid())
								{
									list.Add(obj);
								}
							}
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Circles on visible user layers centred on the given point number.
		/// </summary>
		public ArrayList GetAllCircles(uint cenPt)
		{
			ArrayList list = new ArrayList();
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer)
				{
					foreach (Entity obj in layer.Items)
					{
						if (obj != null && obj.GetType() == typeof(Draw2PointArc) &&
							(obj.GetPointNo(0) == obj.GetPointNo(2)) && (obj.GetPointNo(1) == cenPt))
						{
							list.Add(obj);
						}
					}
				}
			}
			return list;
		}

		#endregion

		#endregion

		#region linked entities

		/// <summary>
		/// Parses link text such as "12-15" or "12-15-14" and returns the ID of the matching line
		/// or arc, or 0.
		/// </summary>
		public long GetLinkedEntity(string annotationLinkText)
		{
			if (!string.IsNullOrEmpty(annotationLinkText))
			{
                string[] pts = annotationLinkText.Split(new char[] { '-' });
				uint[] ptnos = new uint[3];// 2 or 3
				int cnt = 0;
				uint val = 0;
				foreach (string pt in pts)
				{
					val = 0;
					// Tokens that fail to parse or are 0 are skipped, and numbers beyond the third
					// are ignored.
					if (uint.TryParse(pt, out val) && val > 0 && cnt < 3)
					{
						ptnos[cnt++] = val;
					}
				}
				if ((cnt == 2) || (cnt == 3))
				{
					Type type = cnt == 2 ? typeof(DrawLine) : typeof(Draw2PointArc);
					Entity entity = FindEitherEntity(ptnos[0], ptnos[1], ptnos[2], type);
					if (entity != null)
					{
						return entity.ID;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Removes entities on frozen layers one at a time, restarting the scan after each removal
		/// because the bag cannot change during enumeration.
		/// </summary>
		public void IgnoreFrozenLayers(EntitySelectionBag selectedObjects)
		{
			bool delenti;
			do
			{
				delenti = false;
				int indx = 0;
				foreach (Entity entity in selectedObjects.Items)
				{
					if (GetLayerByID(entity.LayerID).LayerFrozen)
					{
						delenti = true;
						selectedObjects.RemoveAt(indx);
						break;
					}
					indx++;
				}
			} while (delenti);
		}

		public int LoadAnnotationLists(AnnotationListManager annoListMgr)
		{
			return LoadAnnotationLists(annoListMgr, null, false, GetAllUniqueLineEntities(false));
		}

		/// <summary>
		/// Fills the annotation list and returns how many line or arc entities were skipped because
		/// their layer is not annotated; a required match that is missing returns 0.
		/// </summary>
		public int LoadAnnotationLists(AnnotationListManager annoListMgr, LineSegment match, bool useMatch, ArrayList all)
		{
			if (useMatch && match == null)
			{
				return 0;
			}

			int notAnnotated = 0;
			// For the DGS functions the list is filled from the given entities in reverse order,
			// only when it is still empty; the lathe symbol function then sequences the items.
			if (annoListMgr.Function == "Draw.Annotate.DGS" || annoListMgr.Function == "Draw.Annotate.DGS.Lathe.Symbol")
			{
				if (all != null && all.Count > 0 && annoListMgr.Length == 0)
				{
					for (int i = all.Count - 1; i > -1; i--)
					{
						annoListMgr.AddRelatives(this, (Entity)all[i]);
					}
				}
				if (annoListMgr.Function == "Draw.Annotate.DGS.Lathe.Symbol")
				{
					annoListMgr.SequenceItems();
				}
			}
			else
			{
				foreach (Layer layer in this.TheLayers)
				{
					// Other functions walk live lines and arcs of visible user layers the manager
					// does not skip, honouring the selected-only setting.
					if (!layer.IsVisibleValidUserLayer || annoListMgr.SkipLayer(layer.ID)) continue;

					foreach (Entity entity in layer.Items)
					{
						if (entity.Deleted) continue;
						if (annoListMgr.IsSelectedItemOnly && !entity.Selected) continue;
						if (entity.GetType() != typeof(DrawLine) && entity.GetType() != typeof(Draw2PointArc)) continue;

						if (!layer.Annotate)
						{
							notAnnotated++;
						}
						else if (useMatch)
						{
							// With a match, only entities whose annotation segment connects to it
							// are added with their relatives.
							if (entity.GetAnnotationLineSegment().ConnectsTo(match))
							{
								annoListMgr.AddRelatives(this, entity);
							}
						}
						else if (annoListMgr.IsFamilyRequired)
						{
							annoListMgr.AddRelatives(this, entity);
						}
						else
						{
							annoListMgr.AddAnnotationEntity(entity);
						}
					}
				}
			}
			return notAnnotated;
		}

		/// <summary>
		/// Returns null when there is no MCD document.
		/// </summary>
		public MCfilept GetFilePoint(uint data)
		{
			if (mcd != null)
			{
				return MCDMng.GetFilePoint(data);
			}
			return null;
		}

		/// <summary>
		/// Every entity layer, hidden ones included, must agree before a point may be deleted.
		/// </summary>
		public bool CanPointDelete(uint ptno)
		{
			bool canDelete = true;
			foreach (Layer layer in this.TheLayers)
			{
				if (!layer.GraphicEntities.CanPointDelete(ptno))
				{
					canDelete = false;
					break;
				}
			}
			return canDelete;
		}

		public bool CanPointMove(uint ptno)
		{
			return CanPointMove(ptno, null);
		}

		/// <summary>
		/// Every entity layer must allow the move; related entities are passed through.
		/// </summary>
		public bool CanPointMove(uint ptno, ArrayList relatedEntities)
		{
			bool canMove = true;
			foreach (Layer layer in this.TheLayers)
			{
				if (!layer.GraphicEntities.CanPointMove(ptno, relatedEntities))
				{
					canMove = false;
					break;
				}
			}
			return canMove;
		}

		/// <summary>
		/// Each entity layer adds its shared point numbers to one list.
		/// </summary>
		public SortedList GetPointNosUsedByOtherEntities()
		{
			SortedList ptnos = new SortedList();
			foreach (Layer layer in this.TheLayers)
			{
				layer.GraphicEntities.GetPointNosUsedByOtherEntities(ptnos);
			}
			return ptnos;
		}

		/// <summary>
		/// Adds the point numbers of live point entities on that one layer, then stops.
		/// </summary>
		public void GetPointNosInLayer(long layerID, SortedList objects)
		{
			foreach (Layer layer in this.TheLayers)
			{
				if (layerID == layer.ID)
				{
					foreach (Entity entity in layer.Items)
					{
						if (!entity.Deleted && entity.GetType() == typeof(DrawPoint) &&
							!objects.ContainsKey(entity.GetPointNo(0)))
						{
							objects.Add(entity.GetPointNo(0), true);
						}
					}
					return;
				}
			}
		}

		/// <summary>
		/// System lines are created with zero coordinates but keep their ID and point numbers;
		/// other lines need both end points in the file, otherwise null is returned.
		/// </summary>
		public Entity CreateLine(MCline line, bool system)
		{
			DrawLine obj = null;
			if (system)
			{
				obj = new DrawLine(dac, 0.0, 0.0, 0.0, 0.0);
			}
			else
			{
				MCfilept fromPt = MCDMng.GetFilePoint(line.from);
				MCfilept toPt = MCDMng.GetFilePoint(line.topt);
				if (fromPt != null && toPt != null)
				{
					obj = new DrawLine(dac, fromPt.east, fromPt.north, toPt.east, toPt.north);
					// End symbols come from each point's circle setting.
					obj.SetSymbol(0, fromPt.circle);
					obj.SetSymbol(1, toPt.circle);
				}
			}
			if (obj != null)
			{
				obj.ID = line.ID;
				obj.SetPointNo(0, line.from);
				obj.SetPointNo(1, line.topt);
			}
			return obj;
		}

		/// <summary>
		/// Builds an arc with slot 0 the start, slot 1 the centre and slot 2 the end; null when any
		/// of the three points is missing.
		/// </summary>
		public Entity CreateArc(MCarc arc)
		{
			Entity result = null;
			MCfilept fromPt = MCDMng.GetFilePoint(arc.from);
			MCfilept toPt = MCDMng.GetFilePoint(arc.topt);
			MCfilept centrePt = MCDMng.GetFilePoint(arc.centre);
			if (fromPt != null && toPt != null && centrePt != null)
			{
				Draw2PointArc obj = new Draw2PointArc(dac, fromPt.east, fromPt.north, toPt.east, toPt.north, centrePt.east, centrePt.north);
				obj.ID = arc.ID;
				obj.SetSymbol(0, fromPt.circle);
				obj.SetSymbol(1, centrePt.circle);
				obj.SetSymbol(2, toPt.circle);
				obj.SetPointNo(0, arc.from);
				obj.SetPointNo(1, arc.centre);
				obj.SetPointNo(2, arc.topt);
				obj.Invalidate();
				result = obj;
			}
			return result;
		}

		/// <summary>
		/// Builds a text entity from the record; chained pieces report chained so the caller joins
		/// them later, while single texts are finished here.
		/// </summary>
		public Entity CreateText(MCtext txt, ref bool chained, Layer thisLayer, bool fixedDisplayHeight)
		{
			DrawText obj = new DrawText(dac, txt.e, txt.n, txt.str, (float)txt.ht, (float)txt.rot, txt.justify);
			obj.ID = txt.ID;
			obj.HeightIsFixed = fixedDisplayHeight;
			obj.TextType = (MC_Constants.TextImageAttributeEnum)txt.texttype;
			obj.SetFont(null, txt.font, txt.bold, txt.italic, txt.underline, txt.strikethrough);
			obj.InvertColour = txt.InvertTextColour;
			if (obj.IsChild || obj.IsParent)
			{
				obj.Chain = txt.chain;
				chained = true;
			}
			else
			{
				if (MC_Constants.IsXML(txt.str))
				{
					// For XML text, inversion is switched off when the XML reports a bearing
					// spread key annotation.
					TextXML tv = TextXML.GetTextXML(txt.str);
					if (tv != null)
					{
						obj.AllowInvertion = !tv.IsKeyAnnotationBearingSpread();
					}
				}
				obj.Invalidate(dac);
				chained = false;
			}
			return obj;
		}

		/// <summary>
		/// Builds an image from a text record, reading the scale from the justify field and
		/// defaulting to 1.0 when it is not a number; any exception yields null.
		/// </summary>
		public Entity CreateImage(MCtext txt, string fileName, ref bool chained, Layer thisLayer)
		{
			DrawImage obj = null;
			try
			{
				double scale = 1.0;
				if (!double.TryParse(txt.justify, out scale))
				{
					scale = 1.0;
				}
				bool update = false;
				obj = new DrawImage(dac, txt.e, txt.n, scale, txt.ht, txt.rot);
				obj.ID = txt.ID;
				obj.TextType = (MC_Constants.TextImageAttributeEnum)txt.texttype;
				obj.TheText = txt.str;
				if (obj.IsChild || obj.IsParent)
				{
					obj.Chain = txt.chain;
					chained = true;
				}
				else
				{
					chained = false;
					// File prompts are allowed only inside an active undo command and when not in
					// preview mode.
					bool allowUpdate = UndoRedoManager.IsCommandActive && !PreviewFilesOnly;
					if (!CreateImageStep2(obj, fileName, thisLayer, allowUpdate, ref update))
					{
						obj = null;
					}
					else
					{
						obj.SetTextDetail();
						obj.Invalidate(dac);
						if (UndoRedoManager.IsCommandActive)
						{
							// When the image name was resolved or changed, the record's string is
							// updated so the file remembers it.
							if (update || txt.str != obj.TheText)
							{
								txt.str = obj.TheText;
							}
						}
					}
				}
			}
			catch
			{
				obj = null;
			}
			return obj;
		}

		/// <summary>
		/// Resolves the image file; console layers skip the lookup and count as found, and a
		/// missing file may prompt the user for a new path when updates are allowed.
		/// </summary>
		public bool CreateImageStep2(DrawImage obj, string fileName, Layer thislayer, bool allowUpdate, ref bool update)
		{
			bool result = false;
			update = false;
			try
			{
				string imageFileName = MCDtools.GetImageFileName(obj.TheText);
				bool found = true;
				if (thislayer.GetType() != typeof(LayerTypeConsole))
				{
					found = obj.SetPrimaryImage(this.App.Images.Items(), imageFileName, fileName);
				}
				if (!found && allowUpdate)
				{
					dac.DocMng.SetFileName(fileName);
					string question = string.Format(PDN_Resources.GetString("mc.OpenImage.01"), imageFileName);
					imageFileName = "";
					// On a yes answer the chosen path is tried, and update is set so the caller
					// rewrites the record.
					if (Base.MessageBox.AskYesNo(question))
					{
						imageFileName = dac.SelectImagePath();
						if (!string.IsNullOrEmpty(imageFileName))
						{
							found = obj.SetPrimaryImage(this.App.Images.Items(), imageFileName, fileName);
							update = true;
						}
					}
				}
				// Only a found image is resized; any exception returns false.
				if (found)
				{
					obj.ResizeImage(false);
					result = true;
				}
			}
			catch
			{
				result = false;
			}
			return result;
		}

		public void AddObjectToDrawingAndMC(Entity obj)
		{
			AddObjectToDrawingAndMC(obj, GetCurrentEntityLayer());
		}

		public void AddObjectToDrawingAndMC(Entity obj, long layerid)
		{
			AddObjectToDrawingAndMC(obj, GetLayerByID(layerid));
		}

		/// <summary>
		/// A failed add shows up as the entity being marked deleted, which is written to the job
		/// log.
		/// </summary>
		public void AddObjectToDrawingAndMC(Entity obj, Layer layer)
		{
			obj.AddObjectToDrawingAndMC(layer);
			if (obj.Deleted)
			{
				dac.JobLogMng.WriteLine(string.Format("Add New Entity failed. Type {0} Layer: {1} ID: {2}.", obj.GetType().ToString(), layer.LayerName, layer.ID));
			}
		}

		public void AddObjectToDrawing(Entity obj, long layerid)
		{
			AddObjectToDrawing(obj, GetLayerByID(layerid));
		}

		/// <summary>
		/// Adds to the display only, with the same failure logging.
		/// </summary>
		public void AddObjectToDrawing(Entity obj, Layer layer)
		{
			obj.AddObjectToDrawing(layer);
			if (obj.Deleted)
			{
				dac.JobLogMng.WriteLine(string.Format("Add New Entity failed. Type {0} Layer: {1} ID: {2}.", obj.GetType().ToString(), layer.LayerName, layer.ID));
			}
		}

		/// <summary>
		/// Creates a new MCD point on the target layer with the source point's coordinates, height,
		/// contour flag, circle and code, and returns a visible point entity for it.
		/// </summary>
		public Entity CopyPoint(long id, uint pntNo, long layerid)
		{
			MCfilept source = MCDMng.GetFilePoint(pntNo);
			uint newPointNo = 0;
			MClayer mcLayer = mcd.GetMCLayer(layerid);
			long newId = mcd.AddMCPoint(ref newPointNo, mcLayer, source.east, source.north, (float)source.height, source.Contourable(), source.circle, source.code);
			return CreatePoint(newId, newPointNo, true);
		}

		/// <summary>
		/// Returns null when the point number is not in the file; otherwise the file point is also
		/// marked with the given visibility.
		/// </summary>
		public Entity CreatePoint(long id, uint pntNo, bool visible)
		{
			MCfilept mcpoint = MCDMng.GetFilePoint(pntNo);
			DrawPoint obj = null;
			if (mcpoint != null)
			{
				obj = new DrawPoint(dac, this, MCDMng, mcpoint.east, mcpoint.north, mcpoint.height, CurrentSettings.BooleanValue(mcpoint.cont), 0, mcpoint.code);
				obj.ID = id;
				obj.SetPointNo(0, pntNo);
				mcpoint.visible = visible;
			}
			return obj;
		}

		/// <summary>
		/// Loads a layer's text records: image tags become images, other strings become text, and
		/// chained pieces are collected, sorted and joined before being added.
		/// </summary>
		public void AddImagesAndText(MClayer lay, Layer thislayer, string fileName, Dictionary<long, LinkedPair> annotationPairs, bool updateNow, DGSAlignment dgsGrid, DrawControlManager dcm)
		{
			ArrayList chainedEntities = new ArrayList(64);
			bool fixedDisplayHeight = false;
			foreach (MCtext txt in lay.texts)
			{
				Entity entity = null;
				bool chained = false;
				// Deleted records are skipped; records that fail to build are marked deleted.
				if (txt.deleted) continue;

				if (txt.str != null)
				{
					if (txt.str.Contains("__IMG__"))
					{
						entity = CreateImage(txt, fileName, ref chained, thislayer);
					}
					else
					{
						entity = CreateText(txt, ref chained, thislayer, fixedDisplayHeight);
					}
				}
				if (entity != null)
				{
					entity.LayerID = lay.ID;
					if (chained)
					{
						chainedEntities.Add(entity);
					}
					else if (entity.GetType() == typeof(DrawText))
					{
						AddTextToLayer(thislayer, lay, (DrawText)entity, annotationPairs, updateNow);
					}
					else if (entity.GetType() == typeof(DrawImage))
					{
						AddImageToLayer(thislayer, lay, (DrawImage)entity);
					}
				}
				else
				{
					txt.deleted = true;
				}
			}

			if (chainedEntities.Count > 0)
			{
				// Sorting puts the pieces of each chain together so they can be joined in one
				// pass.
				IComparer sorter = new ChainedEntitiesSort();
				chainedEntities.Sort(sorter);
				DrawText textParent = null;
				DrawImage imageParent = null;
				StringBuilder imageText = new StringBuilder();
				StringBuilder text = new StringBuilder();
				int lastChain = -1;
				foreach (Entity entity in chainedEntities)
				{
					if (entity.GetType() == typeof(DrawText))
					{
						DrawText textChild = (DrawText)entity;
						if (textChild.Chain != lastChain)
						{
							// A change of chain number flushes the previous parent with its joined
							// text; on the first piece the parent is still null and nothing is
							// added.
							AddTextToLayer(thislayer, lay, textParent, annotationPairs, text.ToString(), updateNow);
						}
						if (textChild.IsParent)
						{
							textParent = textChild;
							text.Length = 0;
						}
						text.Append(textChild.TheText);
						lastChain = textChild.Chain;
					}
					else if (entity.GetType() == typeof(DrawImage))
					{
						DrawImage imageChild = (DrawImage)entity;
						if (imageChild.Chain != lastChain)
						{
							AddImageToLayer(thislayer, lay, imageParent, lay.ID, imageText.ToString(), fileName);
						}
						if (imageChild.IsParent)
						{
							imageParent = imageChild;
							imageText.Length = 0;
						}
						// Continuation pieces lose their leading image tag, so a chain joins into
						// one tagged name.
						if (imageText.Length != 0 && imageChild.TheText.Contains("__IMG__"))
						{
							imageText.Append(imageChild.TheText.Substring("__IMG__".Length));
						}
						else
						{
							imageText.Append(imageChild.TheText);
						}
						lastChain = imageChild.Chain;
					}
				}
				// The last chain is flushed after the loop, then linked child records are removed
				// from the layer record.
				AddTextToLayer(thislayer, lay, textParent, annotationPairs, text.ToString(), updateNow);
				AddImageToLayer(thislayer, lay, imageParent, lay.ID, imageText.ToString(), fileName);
				MCDMng.RemoveLinkedChildren(lay);
			}
		}

		public void AddTextToLayer(Layer thislayer, MClayer mclay, DrawText textParent, Dictionary<long, LinkedPair> annotationPairs, bool updateNow)
		{
			AddTextToLayer(thislayer, mclay, textParent, annotationPairs, null, updateNow);
		}

		/// <summary>
		/// Adds the text to the end of the layer; joined text replaces the parent's text only when
		/// not empty, and key annotations are recorded by text ID.
		/// </summary>
		public void AddTextToLayer(Layer thislayer, MClayer mclay, DrawText textParent, Dictionary<long, LinkedPair> annotationPairs, string text, bool updateNow)
		{
			if (textParent != null)
			{
				textParent.LayerID = mclay.ID;
				if (!string.IsNullOrEmpty(text))
				{
					textParent.TheText = text;
				}
				textParent.Invalidate(dac);
				thislayer.AddEntityToEnd(textParent);
				if (textParent.IsXML)
				{
					TextXML tv = TextXML.GetTextXML(textParent.TheText);
					if (tv != null && tv.IsKeyAnnotation())
					{
						annotationPairs.Add(textParent.ID, tv.GetLinkedPair(textParent.ID));
					}
				}
				// With updateNow, the joined text is written back to the layer record.
				if (updateNow && !string.IsNullOrEmpty(text))
				{
					mclay.ResetTextString(textParent.ID, text);
				}
			}
		}

		public void AddImageToLayer(Layer thislayer, MClayer mclay, DrawImage imageParent)
		{
			if (imageParent != null)
			{
				imageParent.LayerID = mclay.ID;
				thislayer.AddEntityToEnd(imageParent);
			}
		}

		/// <summary>
		/// Resolves the joined image name and adds the parent only when the image is found; the
		/// stored record gets the tag plus the resolved file name when updates are allowed.
		/// </summary>
		public void AddImageToLayer(Layer thislayer, MClayer mclay, DrawImage imageParent, long layerid, string text, string fileName)
		{
			if (imageParent != null)
			{
				bool allowUpdate = UndoRedoManager.IsCommandActive && !PreviewFilesOnly;
				bool update = false;
				imageParent.TheText = text;
				imageParent.LayerID = layerid;
				if (CreateImageStep2(imageParent, fileName, thislayer, allowUpdate, ref update))
				{
					thislayer.AddEntityToEnd(imageParent);
					string imageTag = "__IMG__" + imageParent.FileName;
					if (allowUpdate)
					{
						mclay.ResetTextString(imageParent.ID, imageTag);
					}
				}
			}
		}

		/// <summary>
		/// Marks each deletable orphan point deleted and removes deleted entities once at the end;
		/// the manager passed in is used, not the stored one.
		/// </summary>
		public bool CleanUpPoints(MCDManager MCDMng, ArrayList orphanPoints)
		{
			bool deleted = false;
			foreach (uint ptno in orphanPoints)
			{
				if (CanPointDelete(ptno))
				{
					deleted = true;
					Entity entity = FindEntity(ptno);
					if (entity != null)
					{
						entity.Deleted = true;
					}
				}
			}
			if (deleted)
			{
				MCDMng.RemoveDeletedEntities(this, false);
			}
			return deleted;
		}

		/// <summary>
		/// Only the "anno" function does anything: annotation layers are shown or hidden in the
		/// display and in the MCD.
		/// </summary>
		public void ShowHideLayers(string func, bool show)
		{
			foreach (Layer layer in this.TheLayers)
			{
				if (func == "anno" && layer.LayerAnnotation)
				{
					layer.IsVisible = show;
					MCDMng.ShowHideLayer(layer.ID, show);
				}
			}
		}

		public void RejectLayer(string[] names)
		{
			foreach (string name in names)
			{
				Layer layer = GetLayerByName(name);
				if (layer != null)
				{
					layer.RejectLayer();
				}
			}
		}

		/// <summary>
		/// Removes repeated numbers before handing the set to the MCD manager.
		/// </summary>
		public void RemoveAllPoints(uint[] pts, bool dgs)
		{
			SortedList<uint, bool> list = new SortedList<uint, bool>();
			foreach (uint pt in pts)
			{
				if (!list.ContainsKey(pt))
				{
					list.Add(pt, true);
				}
			}
			MCDMng.CanDeletePoints(this, list, dgs);
		}

		/* and their strings and associated text */
        public void DeleteEntity(uint pointNo)
		{
			// Looks up the point entity by number, so a missing point passes null on.
			DeleteEntity(FindEntity(pointNo), false);
		}

		public void DeleteEntity(Entity data)
		{
			DeleteEntity(data, false);
		}

        public void DeleteEntity(Entity data, bool forceDelete)
		{
			// Deletion goes through the MCD manager so file and display stay in step.
			MCDMng.DeleteEntity(this,data, forceDelete);
		}

        public void DeleteEntities(SortedList<long, Entity> objects, bool forceDelete)
		{
			MCDMng.DeleteEntities(this, objects, forceDelete, typeof(Entity));
		}

		/// <summary>
		/// Marks linked XML text whose link ID is in the set as unselected, invisible and deleted,
		/// and returns those entities keyed by ID; they remain in the layer until removed.
		/// </summary>
		public SortedList<long, Entity> GetLinkedAnnotations(SortedList annoEntityIDs)
		{
			SortedList<long, Entity> text = new SortedList<long, Entity>();
			foreach (Layer layer in this.TheLayers)
			{
                if (!layer.IsVisibleValidUserLayer)
				{
					continue;
				}
				foreach (Entity entity in layer.Items)
				{
					if (!entity.Deleted &&
						entity.GetType() == typeof(DrawText))
					{
						DrawText textEntity = (DrawText)entity;
						if (textEntity.IsXML)
						{
							TextXML tv = TextXML.GetTextXML(textEntity.TheText);
							if (tv != null)
							{
								if (tv.IsLinked() &&
									annoEntityIDs.ContainsKey(textEntity.LinkID))
								{
									textEntity.Selected = textEntity.Visible = false;
									textEntity.Deleted = true;
									if (!text.ContainsKey(textEntity.ID))
									{
										text.Add(textEntity.ID, textEntity);
									}
								}
							}
						}
					}
				}
			}
			return text;
		}

		/// <summary>
		/// With an ID list, returns linked text entities; without one, returns the parsed XML of
		/// every XML text; all layers are searched, hidden ones included.
		/// </summary>
		public ArrayList GetAnnotationText(SortedList entityIdList)
		{
			ArrayList xml = new ArrayList();
			foreach (Layer layer in this.TheLayers)
			{
				foreach (Entity entity in layer.Items)
				{
					if (!entity.Deleted &&
						entity.GetType() == typeof(DrawText))
					{
						if (entityIdList != null)
						{
							if (entityIdList.ContainsKey(entity.LinkID))
							{
								xml.Add(entity);
							}
						}
						else
						{
							DrawText textEntity = (DrawText)entity;
							if (textEntity.IsXML)
							{
								TextXML tv = TextXML.GetTextXML(textEntity.TheText);
								if (tv != null)
								{
									xml.Add(tv);
								}
							}
						}
					}
				}
			}
			return xml;
		}

		/// <summary>
		/// Builds segments for linked lines and arcs touching the points, needing both ends with
		/// wholeLineArc or any point without it; arcs pass slots 0, 2 and 1.
		/// </summary>
		public List<LineSegment> GetAnnotationSegments(SortedList points, bool wholeLineArc)
		{
			List<LineSegment> list = new List<LineSegment>();
			SortedList ids = new SortedList();
			foreach (Layer layer in this.TheLayers)
			{
				foreach (Entity entity in layer.Items)
				{
					if (!entity.Deleted)
					{
						bool found = false;
						if (entity.LinkID != 0)
						{
							if (entity.GetType() == typeof(DrawLine))
							{
								if (wholeLineArc)
								{
									found = (points.ContainsKey(entity.GetPointNo(0)) && points.ContainsKey(entity.GetPointNo(1)));
								}
								else
								{
									found = (points.ContainsKey(entity.GetPointNo(0)) || points.ContainsKey(entity.GetPointNo(1)));
								}
								if (found && !ids.ContainsKey(entity.ID))
								{
									ids.Add(entity.ID, true);
									LineSegment segment = new LineSegment(entity.GetPointNo(0),
																		 entity.GetPointNo(1), 0, 'n', entity.ID);
									list.Add(segment);
								}
							}
							else if (entity.GetType() == typeof(Draw2PointArc))
							{
								if (wholeLineArc)
								{
									found = (points.ContainsKey(entity.GetPointNo(0)) && points.ContainsKey(entity.GetPointNo(2)));
								}
								else
								{
									found = (points.ContainsKey(entity.GetPointNo(0)) ||
										points.ContainsKey(entity.GetPointNo(1)) ||
										points.ContainsKey(entity.GetPointNo(2)));
								}
								if (found && !ids.ContainsKey(entity.ID))
								{
									ids.Add(entity.ID, true);
									LineSegment segment = new LineSegment(entity.GetPointNo(0),
														 entity.GetPointNo(2), entity.GetPointNo(1), 'n', entity.ID);
									list.Add(segment);
								}
							}
						}
					}
				}
			}
			ids.Clear();
			return list;
		}

        /// <summary>
        /// Deletes linked text whose link is in the set, and unlinked selected entities on
        /// annotation layers.
        /// </summary>
        public void DeleteLinkedTextEntities(Dictionary<long, bool> annotationPairs)
		{
			foreach (Layer layer in this.TheLayers)
			{
				foreach (Entity entity in layer.Items)
				{
					if (!entity.Deleted)
					{
						if (entity.LinkID != 0)
						{
							if (entity.GetType() == typeof(DrawText))
							{
								if (annotationPairs.ContainsKey(entity.LinkID))
								{
									MCDMng.DeleteEntity(this, entity);
								}
							}
						}
						else if (entity.Selected && layer.LayerAnnotation)
						{
							MCDMng.DeleteEntity(this, entity);
						}
					}
				}
			}
		}
		#endregion

		#region dgs

		/* extra points and arcs might have been added to a string
		 * only deletes if the path is closed and valid arcs, where the
		 * same 2 points describes the same cut or fill. */
		public void DeleteMirrorStringLayers()
		{
			// Checks each live internal layer for a closed path that runs out and back on itself.
			foreach (Layer layer in this.TheLayers)
			{
				if (!layer.LayerInternal || layer.Deleted) continue;

				bool found = false;
				uint[] pts = layer.GetAllPointsArray();
				if (pts.Length == 4 || pts.Length == 6)
				{
					if (layer.IsClosedString())
					{
						if (pts.Length == 4)
						{
							// Four points a,b,b,a retrace one segment.
							if (pts[0] == pts[3] && pts[1] == pts[2])
							{
								found = true;
							}
						}
						else
						{
							// Six points a,b,c,c,b,a retrace two segments.
							if (pts[0] == pts[5] && pts[1] == pts[4])
							{
								if (pts[2] == pts[3])
								{
									found = true;
								}
							}
						}
						if (found)
						{
							layer.DeleteEntities(this, MCDMng);
						}
					}
				}
			}
		}

		/// <summary>
		/// Explodes every live internal layer that passes through the point number.
		/// </summary>
		public void DeleteDuplicateStringLayers(uint ptno)
		{
			foreach (Layer layer in this.TheLayers)
			{
				if (!layer.LayerInternal || layer.Deleted) continue;

				bool found = false;
				uint[] pts = layer.GetAllPointsArray();
				foreach (uint ret in pts)
				{
					if (ret == ptno)
					{
						found = true;
						break;
					}
				}
				if (found)
				{
					layer.Explode(this, MCDMng);
				}
			}
			return;
		}

        /// <summary>
        /// Compares each internal layer with every other one and deletes the other when their
        /// closed paths are equal.
        /// </summary>
        public void DeleteDuplicateStringLayers()
		{
			long layerid = -1;
			foreach (Layer layer in this.TheLayers)
			{
				if (!layer.LayerInternal || layer.Deleted) continue;

				bool found = false;
				layerid = layer.ID;
				uint[] pts = layer.GetAllPointsArray();
				foreach (Layer checklayer in this.TheLayers)
				{
					if (!checklayer.LayerInternal || checklayer.Deleted || checklayer.ID == layerid) continue;
					uint[] ckpts = checklayer.GetAllPointsArray();
					found = DrawPath.IsClosedPathEqual(pts, ckpts);
					if (found)
					{
						checklayer.DeleteEntities(this, MCDMng);
					}
				}
				if (found)
				{
					// The kept layer gets the __FT__ attribute set to positive when the found flag
					// is still set after the inner loop.
					layer.SetAttribute("__FT__", "positive", 0);
				}
			}
		}

		/// <summary>
		/// Only internal layers are exploded; other IDs are ignored.
		/// </summary>
		public void ExplodeStringLayer(long layerid)
		{
			Layer currentlayer = GetLayerByID(layerid);
			if (currentlayer != null)
			{
				if (currentlayer.LayerInternal)
				{
					currentlayer.Explode(this, MCDMng);
				}
			}
		}

		public void ExplodeAllStringLayers()
		{
			foreach (Layer layer in this.TheLayers)
			{
				if (!layer.LayerInternal || layer.Deleted)
					continue;

				layer.Explode(this, MCDMng);
			}
		}

		/// <summary>
		/// Explodes live internal layers that are open, or closed but broken.
		/// </summary>
		public void ExplodeOpenOrBrokenStringLayers()
		{
			foreach (Layer layer in this.TheLayers)
			{
				if (!layer.LayerInternal || layer.Deleted) continue;

				if (!layer.IsClosedString())
				{
					layer.Explode(this, MCDMng);
				}
				else if (layer.IsBrokenString())
				{
					layer.Explode(this, MCDMng);
				}
			}
		}
		#endregion
		/// <summary>
		/// The stored line type is the style's index plus one, so an index of 0 becomes 1.
		/// </summary>
		public void ResetLinestyleIndex(long layerid, string linestylename)
		{
			Layer currentlayer = GetLayerByID(layerid);
			if (currentlayer != null)
			{
				currentlayer.MCLinetype = MCDMng.GetLinestyleIndexByName(linestylename) + 1;
			}
		}

        /// <summary>
        /// Unlinks text linked to the given pairs, and any selected text.
        /// </summary>
        public void UnlinkTextEntities(Dictionary<long, bool> annotationPairs)
		{
			foreach (Layer layer in this.TheLayers)
			{
				foreach (Entity entity in layer.Items)
				{
					if (entity.Deleted || entity.GetType() != typeof(DrawText))
					{
						continue;
					}

					DrawText text = (DrawText)entity;
					if (text.LinkID > 0 && annotationPairs.ContainsKey(text.LinkID))
					{
						MCDMng.UnlinkTextEntity(text);
					}
					else if (entity.Selected)
					{
						MCDMng.UnlinkTextEntity(text);
					}
				}
			}
			return;
		}

        #region symbol and title block files
        /// <summary>
        /// Clears every collection, console included, creates a default layer and then loads the
        /// file into it.
        /// </summary>
        public bool OpenSymbolFile(string fileName, ref SymbolBase symbolSettings)
		{
			string filetype = MCDtools.GetFileType(fileName);
			string[] symbolData = new string[16];
			ClearAll();
			CreateDefaultLayer();
			return OpenSymbolLinestyleTTLFile(fileName, filetype, symbolData, ref symbolSettings);
		}

		/// <summary>
		/// Rebuilds a title block, symbol or line style file as drawing entities and returns true
		/// in every case.
		/// </summary>
		public bool OpenSymbolLinestyleTTLFile(string fileName, string type, string[] messages, ref SymbolBase symbolSettings)
		{
			if (type == "ttl")
			{
				// Title blocks need NORTH, BORDER and WINDOW layers; missing ones are created with
				// the given values.
				if (GetLayerID("NORTH") == -1)
				{
					MCDMng.CreateNewLayerMCDAndDisplayList(this, LayerTypes.Display, "NORTH", false, false, 9, false);
				}

				if (GetLayerID("BORDER") == -1)
				{
					MCDMng.CreateNewLayerMCDAndDisplayList(this, LayerTypes.Display, "BORDER", false, false, 3, false);
				}

				if (GetLayerID("WINDOW") == -1)
				{
					MCDMng.CreateNewLayerMCDAndDisplayList(this, LayerTypes.Display, "WINDOW", false, false, 4, false);
				}
			}

			TheLayers.SetPenThickness(dac.DcmMng.PaperScale, dac.IsDgs);
			ToolLine toolline = new ToolLine(this.App, type, 0);
			Tool2PointArc toolArc = new Tool2PointArc(this.App, type, 0);
			NewEntityBase settings = new NewEntityBase(this.App.PgmSet);
            settings.PreviewMode = true;

			if (type == "ttl")
			{
				ListTitleBlock lsb = new ListTitleBlock(dac, this.App, 1, type, fileName);

				// Window points are a flat list of coordinate pairs: the first pair starts the
				// outline, each later pair adds a line, and a final line closes back to the start.
				int count = lsb.WindowPoints.Count;
				if (count > 0)
				{
					TheLayers.SetCurrentLayer("WINDOW");
					float startx = (float)(double)lsb.WindowPoints[0];
					float starty = (float)(double)lsb.WindowPoints[1];
					toolline.FindAddNewWorldPoint(dac, this, MCDMng, startx, starty, "IP");
					float east = 0;
					float north = 0;

					float eastSt = startx;
					float northSt = starty;
					// With four pairs this draws p0-p1, p1-p2, p2-p3, then the closing line p3-p0.
					for (int i = 3; i < count; i = i + 2)
					{
						east = (float)(double)lsb.WindowPoints[i - 1];
						north = (float)(double)lsb.WindowPoints[i];
						toolline.CreateNewLine(dac, this, MCDMng, new uint[2], new PointW[] { new PointW(eastSt, northSt), new PointW(east, north) }, settings);
						eastSt = east;
						northSt = north;
					}
					east = startx;
					north = starty;
					toolline.CreateNewLine(dac, this, MCDMng, new uint[2], new PointW[] { new PointW(eastSt, northSt), new PointW(east, north) }, settings);

					if (lsb.BorderPoints.Count > 8)
					{
						TheLayers.SetCurrentLayer("BORDER");
						lsb.GetBorderSize(true);
						// Each border line takes four consecutive values ending at index i, so the
						// first line uses indices 7 to 10.
						for (int i = 10; i < lsb.BorderPoints.Count; i = i + 4)
						{
							eastSt = (float)(double)lsb.BorderPoints[i - 3];
							northSt = (float)(double)lsb.BorderPoints[i - 2];
							east = (float)(double)lsb.BorderPoints[i - 1];
							north = (float)(double)lsb.BorderPoints[i];
							toolline.CreateNewLine(dac, this, MCDMng, new uint[2], new PointW[] { new PointW(eastSt, northSt), new PointW(east, north) }, settings);
						}
					}

					for (int i = 0; i < lsb.DrawEntities.Count; i++)
					{
						Entity entity = (Entity)lsb.DrawEntities[i];
						if (entity.GetType() == typeof(DrawText))
						{
							((DrawText)entity).AddObjectToDrawingAndMC();
						}
						else
							if (entity.GetType() == typeof(DrawImage))
							{
								DrawImage obj = (DrawImage)entity;
								obj.UpdateInPlace(dac, "Move.To.Back");
								obj.SetTextDetail();
								obj.Invalidate(dac);
								obj.AddObjectToDrawingAndMC();
							}
							else
								if (entity.GetType() == typeof(Draw2PointArc))
								{
									// Arcs are recreated with their points in slot order 0, 2, 1.
									toolArc.CreateNewArc(dac, this, MCDMng, new uint[3], new PointW[] 
									{ 
										new PointW(entity.GetPointD(0)), 
										new PointW(entity.GetPointD(2)), 
										new PointW(entity.GetPointD(1)) 
									}, 
									settings);
								}
					}
				}
			}
			else if (type == "sym" || type == "lin")
			{
				MCsymbol sym = MCsymbol.CreateMCsymbol(false);
				string name = System.IO.Path.GetFileNameWithoutExtension(fileName);
				// Break radius is shown after multiplying by 1000.
				float scale = 1000f;
				if (!string.IsNullOrEmpty(name))
				{
					name = name.ToUpper();
				}

				sym.Update(fileName);
				sym.name = name;

				if (type == "sym")
				{
					messages[0] = this.App.PgmSet.DistanceText(sym.break_rad * scale);
					messages[1] = sym.scale.ToString();
					if (sym.HasControlData())
					{
						messages[2] = sym.ControlData.GetXMLString();
					}
				}
				else if (type == "lin")
				{
					messages[0] = this.App.PgmSet.DistanceText(sym.break_rad * scale);
				}

				float[] points = new float[6];

				// Lines and arcs are recreated at scale 1.
				foreach (MClinesym line in sym.lines)
				{
					line.GetPointsF(points, 1f);
					toolline.CreateNewLine(dac, this, MCDMng, new uint[2], new PointW[] 
					  { 
						  new PointW(points[0], points[1]), 
						  new PointW(points[2], points[3]) 
					  }, settings);
				}

				foreach (MCarcsym arc in sym.arcs)
				{
					arc.GetPointsFArray(points, 1f);
					toolArc.CreateNewArc(dac, this, MCDMng, new uint[3], new PointW[] 
					{ 
						new PointW(points[0], points[1]), 
						new PointW(points[2], points[3]), 
						new PointW(points[4], points[5])
					}, 
					settings);
				}

				// Control data is added as XML text, then applied to the active layer: scaled by
				// its shortest line, radiused when asked, and its contiguous path stored back.
				if (sym.HasControlData())
				{
					using (ToolText textTool = new ToolText(this.App))
					{
						DrawText textentity = new DrawText(dac, this, MCDMng, sym.ControlData.GetXMLString());
						textTool.NewTextEntity(dac, textentity, false);
						textentity.AddObjectToDrawingAndMC();
					}

                    VectorPathBase vpath = new VectorPathBase(0.0, false, 1, false);
					SortedList ptnos = new SortedList();

					Layer lay = GetLayerByID(ActiveLayerID());
					if (lay != null)
					{
						if (sym.ControlData.IsScaled())
						{
							double firstLength = lay.GetShortestLineLength();
							MatrixManager matrix = Platform.GetMatrixManager(sym.ControlData.GetScale(firstLength));
							lay.TransformSelectedObjects(matrix, MCDMng, ptnos, true, fileName);
							lay.UpdateEntityCoordinates(MCDMng);
						}
						if (sym.ControlData.IsRadiused())
						{
							lay.RadiusAllLines(toolline, toolArc, this, MCDMng, sym.ControlData.GetRadius());
						}
						vpath.CopyPath(lay.GetContiguosPathFromLinesArcs(false), true);

						sym.ControlData.SetPath(vpath, false);
					}
					// The caller's settings are replaced only when the file has control data.
					symbolSettings = sym.ControlData;
				}
			}
			return true;
		}
		#endregion

		#region create entities at request passed from other modules.

        /// <summary>
        /// Turns a drawn path into a new internal string layer on the current layer, marking closed
        /// filled paths inside another string as negative.
        /// </summary>
        public Layer CreateNewStandardString(DrawAreaControl drawArea, DrawPath PathData, bool select)
		{
			double east = 0.0;
			double north = 0.0;
			string layername = CurrentLayerString;
			string fillcolour = PathData.Filled ? PathData.FillColourRGB : null;
			string attribute = null;
			bool recheck = false;

			if (PathData.CountCoordinates == 0)
			{
				// Vertices are loaded from the MCD when the path has no coordinates yet.
				PathData.LoadVertices(MCDMng);
			}

			if (PathData.IsClosed && PathData.Filled && IsPathWithinPolygon(PathData))
			{
				attribute = "Negative";
			}
			else if (PathData.CountCoordinates == 2)
			{ // a border or window
				return null;
			}

			// The string is created on the current layer name with the path's fill colour, if
			// filled.
			Layer entitylayer = TheLayers.CreateNewLayerTypePolyline(layername, fillcolour);
			string returntype = CreateNewString(drawArea, entitylayer, PathData, true, ref east, ref north);

			// Attributes are set after the entities exist, using the type string CreateNewString
			// returns.
			entitylayer.SetAttributes(PathData.StringName, PathData.StringType, layername, returntype, fillcolour, attribute, recheck);
			if (select)
			{
				SelectInternalLayer(entitylayer.ID, true);
			}
			return entitylayer;
		}

        /// <summary>
        /// Adds line and arc entities to the string layer from a path description, returns the
        /// concatenated type codes, and writes the averaged end point location.
        /// </summary>
        public string CreateNewString(DrawAreaControl drawArea, Layer internalLayer, DrawPathBase PathData, bool removeExisting, ref double insertEast, ref double insertNorth)
		{
			StringBuilder xmlouttypestring = new StringBuilder();
			double cnt = 0;

			if (PathData.Count > 0)
			{
				insertEast = insertNorth = 0.0;
			}

            SortedList<long, Entity> deleteObjectIDs = new SortedList<long, Entity>();
			if (PathData.StringType.ToUpper() == "TABLE")
			{
				ArrayList keys = new ArrayList();
				ArrayList temp2 = new ArrayList();
                PathData.GetPathTableKeys(ref keys, ref temp2);
				// Table keys come in pairs and each pair becomes one line coded 1.
				for (int i = 0; i < keys.Count; i = i + 2)
				{
					string t1 = keys[i].ToString();
					string t2 = keys[i + 1].ToString();
					CreateStringLineArcEntity(drawArea, t1, t2, "0", internalLayer, ref insertEast, ref insertNorth, ref cnt,
						deleteObjectIDs, removeExisting);
					xmlouttypestring.Append("1");
				}
			}
			else
			{
				foreach (string item in PathData.GetDrawnEntities())
				{
					string[] tds = item.Split(new char[] { ',' });
					// Code 1 makes a line, code 2 an arc, and any other code an arc with the first
					// two points swapped; items "1,5,6" then "2,6,7,8" give the type string "12".
					if (tds[0] == "1")
					{
						CreateStringLineArcEntity(drawArea, tds[1], tds[2], "0", internalLayer, ref insertEast, ref insertNorth, ref cnt,
							deleteObjectIDs, removeExisting);
					}
					else if (tds[0] == "2")
					{
						CreateStringLineArcEntity(drawArea, tds[1], tds[2], tds[3], internalLayer, ref insertEast, ref insertNorth, ref cnt,
							deleteObjectIDs, removeExisting);
					}
					else
					{
						CreateStringLineArcEntity(drawArea, tds[2], tds[1], tds[3], internalLayer, ref insertEast, ref insertNorth, ref cnt,
							deleteObjectIDs, removeExisting);
					}
					xmlouttypestring.Append(tds[0]);
				}
			}

			if (cnt > 0)
			{
				// The insert point averages from and to of every entity: lines (0,0)-(2,0) and
				// (2,0)-(2,2) sum to 6 and 2 over 4, giving (1.5, 0.5).
				insertEast = insertEast / cnt;
				insertNorth = insertNorth / cnt;
			}

			// Replaced entities are collected during the loop and deleted once at the end.
			if (deleteObjectIDs.Count > 0)
			{
				MCDMng.DeleteEntities(this, deleteObjectIDs, false);
			}
			return xmlouttypestring.ToString();
		}

        /// <summary>
        /// Makes a line when the two end points are valid and the centre is not, an arc when all
        /// three are valid, and adds both end points to the running insert sums.
        /// </summary>
        public void CreateStringLineArcEntity(DrawAreaControl drawArea, string from, string to, string cent, 
			Layer daclayer, ref double tope, ref double topn, ref double cnt, 
            SortedList<long, Entity> deleteObjectIDs, bool removeExisting)
		{
			uint pt1 = 0;
			uint pt2 = 0;
			uint cpt = 0;
			// Text that does not parse leaves the number at 0.
			uint.TryParse(from, out pt1);
			uint.TryParse(to, out pt2);
			uint.TryParse(cent, out cpt);
			int valid = 0;
			MCfilept mcfr = GetFilePoint(pt1);
			if (mcfr != null && mcfr.IsValid())
			{
				valid++;
			}
			MCfilept mcto = GetFilePoint(pt2);
			if (mcto != null && mcto.IsValid())
			{
				valid++;
			}
			MCfilept mcce = GetFilePoint(cpt);
			if (mcce != null && mcce.IsValid())
			{
				valid++;
			}
			if (valid == 2 && mcfr != null && mcto != null)
			{
				if (removeExisting)
				{
					// Existing matching lines or arcs are gathered for deletion before the new one
					// is added.
					DeleteLines(pt1, pt2, deleteObjectIDs);
				}
				DrawLine obj = new DrawLine(drawArea, mcfr.east, mcfr.north, mcto.east, mcto.north);
				obj.SetPointNo(0, pt1);
				obj.SetPointNo(1, pt2);
				obj.AddObjectToDrawingAndMC(daclayer, true);
			}
			else if (valid == 3)
			{
				if (removeExisting)
				{
					DeleteArcs(pt1, pt2, cpt, deleteObjectIDs);
				}
				Draw2PointArc arc = new Draw2PointArc(drawArea, mcfr.east, mcfr.north, mcto.east, mcto.north, mcce.east, mcce.north);
				arc.SetPointNo(0, pt1);
				arc.SetPointNo(1, cpt);
				arc.SetPointNo(2, pt2);
				arc.AddObjectToDrawingAndMC(daclayer, true);
			}
			if (mcfr != null && mcto != null)
			{
				if (valid == 2 || valid == 3)
				{
					tope = tope + mcfr.east;
					topn = topn + mcfr.north;
					tope = tope + mcto.east;
					topn = topn + mcto.north;
					cnt = cnt + 2;
				}
			}
			return;
		}

        /// <summary>
        /// Seeds automatic string creation from the first line entity's points.
        /// </summary>
        public Layer CreateStringAutomatically(DrawAreaControl drawArea)
		{
			ArrayList list = GetAllLineEntities();
			if (list.Count > 0)
			{
				uint[] clkpts = ((Entity)list[0]).GetAllPointNos();
				uint[] ptnos = new uint[4];
				if (clkpts.Length > 1)
				{
					return CreateStringAutomatically(drawArea, clkpts, ptnos);
				}
			}
			return null;
		}

        /// <summary>
        /// Tries each point in turn, skipping repeats of the previous number, and stops at the
        /// first layer created.
        /// </summary>
        public Layer CreateStringAutomatically(DrawAreaControl drawArea, uint[] pts, uint[] clickPointNos)
		{
			Layer newlayer = null;
			uint ptLast = 0;
			foreach (uint ptno in pts)
			{
				MCfilept mcpoint = this.GetFilePoint(ptno);
				if (mcpoint != null && ptLast != mcpoint.ptno)
				{
					ptLast = mcpoint.ptno;
					newlayer = CreateStringAutomatically(drawArea, mcpoint.GetPointD(), mcpoint.ptno, clickPointNos);
					if (newlayer != null)
					{
						break;
					}
				}
			}
			return newlayer;
		}

        /// <summary>
        /// Finds a path around the click point and creates a filled string only when the path is
        /// closed, simple, contains the start point and does not already exist.
        /// </summary>
        public Layer CreateStringAutomatically(DrawAreaControl drawArea, PointD clickPoint, uint frm, uint[] clickPointNos)
		{
			Layer newlayer = null;
			uint lastNo = frm;
			ArrayList rPath = GeometryTools.FindPathFromMiddle(drawArea, clickPoint.ToPointW(), ref lastNo, clickPointNos);
			if (rPath != null && rPath.Count > 2)
			{
				DrawPath drawPath = new DrawPath("", "Polygon");
				if (drawPath.LoadFoundPath(drawArea, rPath, lastNo, clickPointNos) && drawPath.IsClosedAndSimple && drawPath.ContainsPoint(frm))
				{
					if (!drawArea.LayerMng.PathExists(drawPath))
					{
						drawPath.Filled = true;
						newlayer = CreateNewStandardString(drawArea, drawPath, false);
					}
				}
			}
			return newlayer;
		}
		#endregion

		#region calculate, extract, transform and matrix

		public MCD GetMcd() { return MCDMng.GetMcd(); }
		public MCDManager GetMCDMng() { return MCDMng; }

		public void GetScreenCentre(ref double we, ref double wn, ref double width)
		{
			mcd.MChead.GetScreenCentre(ref we, ref wn, ref width);
		}

		/// <summary>
		/// Collects the font family names of text on plotted layers, or on all layers with "All";
		/// duplicates are kept.
		/// </summary>
		public List<string> GetAllFontFamilyNames(string func)
		{
			List<string> names = new List<string>();
			foreach (Layer layer in this.TheLayers)
			{
				if (!layer.IsValidUserLayer) continue;

				int count = layer.GraphicEntities.Count;
				if (layer.MCPlot || func == "All")
				{
					for (int indx = 0; indx < count; indx++)
					{
						Entity entity = layer.GraphicEntities[indx];
						if (!entity.Deleted && entity.GetType() == typeof(DrawText))
						{
							DrawText text = (DrawText)entity;
							if (text != null && !MC_Constants.IsPolylineControlText(text.TheText) && !string.IsNullOrEmpty(text.FontFamilyName))
							{
								names.Add(text.FontFamilyName);
							}
						}
					}
				}
			}
			return names;
		}

		/// <summary>
		/// Each entity layer applies the matrix to its selected objects; the count is summed.
		/// </summary>
		public int TransformSelectedObjects(MatrixManager matrix, SortedList pointsUpdated, string jobFileName)
		{
			int itrans = 0;
			foreach (Layer layer in this.TheLayers)
			{
				itrans += layer.TransformSelectedObjects(matrix, MCDMng, pointsUpdated, false, jobFileName);
			}
			return itrans;
		}

		/* also move related entities of selected points */
        public int MoveAllEntities(SortedList pointsUpdated, bool selected, double east, double north, double height, bool useHeight, bool DGSArcTest)
		{
			// A zero shift returns 0 at once.
			if (SurveyMaths.iszero(east) && SurveyMaths.iszero(north) && SurveyMaths.iszero(height))
			{
				return 0;
			}

			int pts = 0;
			ArrayList pointList = new ArrayList();
			ArrayList allArcPoints = new ArrayList();
			ArrayList ids = new ArrayList();
			if (selected)
			{
				// In selected mode the MCD's arc points are read as a flat list in groups of
				// three.
				this.mcd.GetArcPoints(allArcPoints, false);
			}
			ArrayList tids = new ArrayList();
			foreach (Layer entitylayer in this.TheLayers)
			{
				if (entitylayer.IsValidUserLayer)
				{
					foreach (Entity entity in entitylayer.Items)
					{
						if (selected)
						{
							if (!entity.Selected)
							{
								continue;
							}
						}

						if (!entity.Deleted)
						{
							if (entity.GetType() == typeof(DrawPoint))
							{
								// With the arc test, selected points that belong to an arc are set
								// aside in tids; others move normally.
								if (selected & DGSArcTest)
								{
									uint ptno = entity.GetPointNo(0);
									bool addpt = false;
									foreach (uint u in allArcPoints)
									{
										if (u == ptno)
										{
											addpt = true;
											tids.Add(entity);
											break;
										}
									}
									if (!addpt)
										pointList.Add(entity);
								}
								else
								{
									pointList.Add(entity);
								}
							}
							else
								pointList.Add(entity);
						}
					}
					// Each valid layer is moved as a whole before its entities are moved below.
					entitylayer.Move(east, north);
				}
			}
			if (DGSArcTest & selected)
			{
				SortedList<int, uint[]> centreCount = new SortedList<int, uint[]>();
				if (tids.Count > 1)
				{
					foreach (Entity entity in tids)
					{
						uint ptno = entity.GetPointNo(0);
						int cindex = 0;
						int i = 0;
						// Records which points of each arc group are selected; the group number
						// advances every three items.
						foreach (uint u in allArcPoints)
						{
							if (i > 2)
							{
								cindex++;
								i = 0;
							}
							if (u == ptno)
							{
								uint[] cents = null;
								if (!centreCount.ContainsKey(cindex))
								{
									cents = new uint[3];
									centreCount.Add(cindex, cents);
								}
								else
								{
									cents = centreCount[cindex];
								}
								for (int c = 0; c < 3; c++)
								{
									if (cents[c] == 0)
									{
										cents[c] = ptno;
										break;
									}
								}
								break;
							}
							i++;
						}
					}
					int cindex1 = 0;
					int i1 = 0;
					foreach (uint u in allArcPoints)
					{
						if (i1 > 2)
						{
							cindex1++;
							i1 = 0;
						}
						// An arc group with two selected points gets its third point added, so the
						// whole arc moves.
						if (i1 == 2)
						{
							if (centreCount.ContainsKey(cindex1))
							{
								uint[] cents = centreCount[cindex1];
								if (cents[0] != 0 && cents[1] != 0 && cents[2] == 0)
								{
									tids.Add(FindEntity(u));
									cents[2] = u;
								}
							}
						}
						i1++;
					}
					// Points move normally only when no group has an empty slot and the point
					// belongs to one.
					foreach (Entity entity in tids)
					{
						uint ptno = entity.GetPointNo(0);
						bool found = true;
						bool used = false;
						foreach (int i in centreCount.Keys)
						{
							uint[] cents = centreCount[i];
							for (int c = 0; c < 3; c++)
							{
								if (cents[c] == 0)
								{
									found = false;
								}
								if (cents[c] == ptno)
								{
									used = true;
								}
							}
						}
						if (found & used)
						{
							pointList.Add(entity);
							ids.Add(entity.ID);
						}
					}
				}
				// Other set-aside points are copied: the copy moves, lines at the old point are
				// moved onto the copy, and a new line joins the old point to the copy.
				foreach (Entity entity in tids)
				{
					if (!ids.Contains(entity.ID))
					{
						if (entity.GetType() == typeof(DrawPoint))
						{
							MCfilept temp1 = this.MCDMng.GetFilePoint(entity.GetPointNo(0));
							if (temp1 != null)
							{
								Entity nentity = CopyPoint(0, temp1.ptno, entity.LayerID);
								AddObjectToDrawing(nentity, entity.LayerID);
								uint nptno = nentity.GetPointNo(0);
								MCfilept mcrewrite = this.MCDMng.GetFilePoint(nptno);
								if (mcrewrite != null)
								{
									if (!pointsUpdated.ContainsKey(nptno))
									{
										pts++;
										mcrewrite.Offset(east, north);
										if (useHeight && MCDMng.IsHeightValid(mcrewrite))
										{
											mcrewrite.height = mcrewrite.height + (float)height;
										}
										pointsUpdated.Add(nptno, true);
										ArrayList nl = this.FindAllEntities(temp1.ptno, typeof(DrawLine));
										if (nl != null)
										{
											if (nl.Count > 0)
											{
												for (int i = 0; i < nl.Count; i++)
												{
													uint[] pts1 = ((DrawLine)nl[i]).GetAllPointNos();
													int index = (pts1[0] == temp1.ptno) ? 0 : 1;
													pts1[index] = mcrewrite.ptno;
													DeleteEntity((DrawLine)nl[i]);
													AddObjectToDrawingAndMC(new DrawLine(dac, pts1));
												}
											}
										}
										AddObjectToDrawingAndMC(new DrawLine(dac, new uint[2] { temp1.ptno, mcrewrite.ptno }));
									}
								}
							}
						}
					}
				}
			}

			// The count restarts, so only the final pass is returned.
			pts = 0;
			foreach (Entity entity in pointList)
			{
				if (entity.GetType() == typeof(DrawPoint))
				{
					uint ptno = entity.GetPointNo(0);
					MCfilept mcpoint = this.MCDMng.GetFilePoint(ptno);
					if (mcpoint != null)
					{
						// Each file point moves once even if listed twice; heights change only
						// when asked and valid.
						if (!pointsUpdated.ContainsKey(ptno))
						{
							pts++;
							mcpoint.Offset(east, north);
							if (useHeight && MCDMng.IsHeightValid(mcpoint))
							{
								mcpoint.height = mcpoint.height + (float)height;
							}
							pointsUpdated.Add(ptno, true);
						}
					}
				}
				else if (entity.GetType() == typeof(DrawText) ||
						 entity.GetType() == typeof(DrawImage))
				{
					MCtext text = MCDMng.GetText(entity.LayerID, entity.ID);
					if (text != null)
					{
						pts++;
						text.Offset(east, north);
					}
				}
				// Every listed entity moves on screen, including text and images whose records
				// moved above.
				entity.Move(east, north);
			}
			return pts;
		}

        public int ClearAllAnnotationLayers()
		{
			ArrayList temp = new ArrayList();
			int bb = ClearAllAnnotationLayers(temp);
			temp.Clear();
			return bb;
		}

        /// <summary>
        /// Clears every layer named in the Annotation.Layers list, collecting text points into the
        /// given list.
        /// </summary>
        public int ClearAllAnnotationLayers(ArrayList points)
		{
			int cnt = 0;
			ListLayerEntityManager mgr = new ListLayerEntityManager(dac);
			mgr.LoadList("Annotation.Layers");
			foreach (ListEntityBase le in mgr.TheList)
			{
				cnt += ClearAnnotationLayer(le.Key, points);
			}
			return cnt;
		}

        public int ClearAnnotationLayer(long id, ArrayList points)
		{
			int cnt = 0;
			foreach (Layer entitylayer in this.TheLayers)
			{
				// A layer matches by ID or by parent, so child strings are cleared with their
				// parent.
				if (entitylayer.ID == id || entitylayer.ParentID == id)
				{
					if (entitylayer.GraphicEntities.DeleteLineWorkAndText(false))
					{
						cnt++;
					}
					entitylayer.GraphicEntities.DeleteTextPoints(false, points, this.App.PgmSet);
				}
			}
			return cnt;
		}

        /// <summary>
        /// The running count is passed into each non-internal layer and replaced by its answer.
        /// </summary>
        public int DeletePointSelection(SortedList pts, SortedList annoEntityIDs)
		{
			int cnt = 0;
			foreach (Layer entitylayer in this.TheLayers)
			{
				if (!entitylayer.LayerInternal)
				{
					cnt = entitylayer.GraphicEntities.DeletePointSelection(pts, cnt, annoEntityIDs, this.App.IsDGSValronia);
				}
			}
			return cnt;
		}

        public bool DeleteLines(uint pt1, uint pt2, SortedList<long, Entity> deleteObjectIDs)
		{
			return DeleteLines(pt1, pt2, deleteObjectIDs, false);
		}

        /// <summary>
        /// Marks each line between the two points deleted and records it, skipping string layers
        /// unless asked.
        /// </summary>
        public bool DeleteLines(uint pt1, uint pt2, SortedList<long, Entity> deleteObjectIDs, bool includeStrings)
		{
			bool found = false;
			if (deleteObjectIDs != null)
			{
				Entity lineent = FindEitherEntity(pt1, pt2, typeof(DrawLine));
				while (lineent != null && !lineent.Deleted)
				{
					if (lineent.IsSameLine(pt1, pt2) &&
						(!GetLayerByID(lineent.LayerID).LayerInternal || includeStrings))
					{
						deleteObjectIDs.Add(lineent.ID, lineent);
						lineent.Deleted = true;
					}
					lineent = FindNextEntity(lineent.GetPointNo(0), typeof(DrawLine), lineent.LayerID, lineent.ID);
				}
			}
			return found;
		}

        public bool DeleteArcs(uint pt1, uint pt2, uint pt3, SortedList<long, Entity> deleteObjectIDs)
		{
			return DeleteArcs(pt1, pt2, pt3, deleteObjectIDs, false);
		}

        /// <summary>
        /// Same as DeleteLines for arcs matched on all three points.
        /// </summary>
        public bool DeleteArcs(uint pt1, uint pt2, uint pt3, SortedList<long, Entity> deleteObjectIDs, bool includeStrings)
		{
			bool found = false;
			if (deleteObjectIDs != null)
			{
				Entity arcent = FindEitherEntity(pt1, pt2, pt3, typeof(Draw2PointArc));
				while (arcent != null && !arcent.Deleted)
				{
					if (arcent.IsSameArc(pt1, pt2, pt3)
						&& (!GetLayerByID(arcent.LayerID).LayerInternal || includeStrings))
					{
						deleteObjectIDs.Add(arcent.ID, arcent);
						arcent.Deleted = true;
					}
					arcent = FindNextEntity(arcent.GetPointNo(0), typeof(Draw2PointArc), arcent.LayerID, arcent.ID);
				}
			}
			return found;
		}

        /// <summary>
        /// Compares every visible line with every line by coordinates in either direction; matches
        /// are disposed when final and their IDs recorded.
        /// </summary>
        public void DeleteDuplicateLines(SortedList annoEntityIDs)
		{
			ArrayList lines = GetAllLineEntities();
			foreach (Layer layer in this.TheLayers)
			{
				if (!layer.IsVisibleValidUserLayer) continue;

				int count = layer.GraphicEntities.Count;
				for (int indx = 0; indx < count; indx++)
				{
					Entity entity = layer.GraphicEntities[indx];
					if (!entity.Deleted && entity.GetType() == typeof(DrawLine))
					{
						PointD[] pts = entity.GetAllPoints();
						foreach (Entity lineEntity in lines)
						{
							if (!lineEntity.Deleted && lineEntity.GetType() == typeof(DrawLine) && lineEntity.ID != entity.ID)
							{
								PointD[] linePts = lineEntity.GetAllPoints();
								bool p0p0 = pts[0].IsEqual(linePts[0]);
								bool p1p1 = pts[1].IsEqual(linePts[1]);
								bool p1p0 = pts[0].IsEqual(linePts[1]);
								bool p0p1 = pts[1].IsEqual(linePts[0]);
								if ((p0p0 && p1p1) || (p1p0 && p0p1))
								{
									if (lineEntity.Final())
									{
										lineEntity.Dispose();
									}
									annoEntityIDs.Add(lineEntity.ID, true);
								}
							}
						}
					}
				}
			}
		}

        /// <summary>
        /// Moves line ends onto shared point numbers that sit at the same coordinates.
        /// </summary>
        public void ResetDuplicateLinePoints()
		{
			SortedList puts = this.GetPointNosUsedByOtherEntities();

			uint[] ptos = new uint[puts.Count];
			puts.Keys.CopyTo(ptos, 0);
			PointD[] dpts = new PointD[puts.Count];
			for (int indx = 0; indx < puts.Count; indx++)
			{
				MCfilept mcpt = MCDMng.GetFilePoint(ptos[indx]);
				if (mcpt != null)
				{
					dpts[indx] = mcpt.GetPointD();
				}
				else
				{
					dpts[indx] = new PointD();
				}
			}

			foreach (Entity entity in GetAllLineEntities())
			{
				if (entity.Deleted || entity.GetType() != typeof(DrawLine)) continue;

				bool changed = false;
				PointD[] entpts = entity.GetAllPoints();
				uint[] ptnos = entity.GetAllPointNos();
				for (int i = 0; i < 2; i++)
				{
					// Shared points are scanned in ascending order, so with 3 and 8 at the same
					// spot, an end on 8 is moved to 3.
					for (int indx = 0; indx < puts.Count; indx++)
					{
						if (ptnos[i] == ptos[indx])
						{
							break;
						}
						else if (entpts[i].IsEqual(dpts[indx]))
						{
							changed = true;
							entity.SetPointNo(i, ptos[indx]);
							break;
						}
					}
				}
				// Changed lines are written back to the MCD.
				if (changed)
				{
					MCDMng.UpdateLinePoints(entity);
				}
			}
		}

        /// <summary>
        /// Counts the layers that deleted a selection; internal layers left with no active entities
        /// are marked deleted.
        /// </summary>
        public int DeleteLineWorkAndTextSelection(SortedList annoEntityIDs)
		{
			int cnt = 0;
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer)
				{
					if (!layer.LayerInternal)
					{
						if (layer.GraphicEntities.DeleteLineWorkAndTextSelection(annoEntityIDs))
						{
							cnt++;
						}
					}
					else if (layer.GraphicEntities.DeleteLineWorkAndTextSelection(annoEntityIDs))
					{
						cnt++;
						if (layer.GraphicEntities.CountActive == 0)
						{
							layer.Deleted = true;
						}
					}
				}
			}
			return cnt;
		}
		#endregion

		#region support to plotting

        public void MoveSelectedEntities(DrawAreaControl drawArea, bool cacheObjects, 
            ArrayList moveSizeObjects, double deltax, double deltay, bool shiftKey)
		{
			// Selected table strings are first expanded to their whole layer and end points.
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer && layer.LayerInternal && (layer.GraphicEntities.SelectionCount > 0) && layer.IsTable())
				{
					SelectLayer(layer, true, true);
				}
			}

			foreach (Layer layer in this.TheLayers)
			{
				if (!layer.IsVisibleValidUserLayer) continue;
				bool includeLocked = false;
				// Locked objects move only on table strings or with the shift key held.
				if (layer.GraphicEntities.SelectionCount > 0)
				{
					if (layer.LayerInternal && layer.IsTable())
					{
						includeLocked = true;
					}
					foreach (Entity obj in layer.GraphicEntities.Selection)
					{
						if (obj != null &&
							(includeLocked || shiftKey || !obj.Locked))
						{
							// Snap type 4 is set on each moved object; text and images also get
							// snap handle -1.
							obj.SnapType = 4;
							if (obj.GetType() == typeof(DrawText) || obj.GetType() == typeof(DrawImage))
							{
								obj.SnapHandle = -1;
							}
							if (cacheObjects)
							{
								moveSizeObjects.Add(obj);
							}
							obj.Move(deltax, deltay);
							obj.Invalidate(drawArea);
						}
					}
				}
			}
		}
		#endregion

		#region move/copy/batch deletion

		/* only used when loading DGS */
		public void RemoveEntitiesByPointNo(SortedList deletePoints)
		{
			// Deletes every point, line or arc, circles included, that uses any listed point
			// number.
			ArrayList objectList = GetAllGeometryEntities(0, null, true, true);
			foreach (Entity entity in objectList)
			{
				foreach (uint ptno in entity.GetAllPointNos())
				{
					if (deletePoints.ContainsKey(ptno))
					{
						entity.Delete();
						break;
					}
				}
			}
		}

		/* crops */
        public void RemoveDeletedEntities(SortedList<long, Entity> objects)
		{
			// Collects deleted entities, disposes final ones, and purges each layer that had any.
			foreach (Layer layer in this.TheLayers)
			{
				bool found = false;
				foreach (Entity entity in layer.Items)
				{
					if (entity.Deleted)
					{
						if (!objects.ContainsKey(entity.ID))
						{
							objects.Add(entity.ID, entity);
						}
						if (entity.Final())
						{
							entity.Dispose();
						}
						found = true;
					}
				}
				if (found)
				{
					layer.GraphicEntities.RemoveDeletedEntities();
				}
			}
		}

        /* layer/ file delete */
        public void RemoveAllEntitiesByLayer(SortedList<long, Entity> objects, Layer layer)
		{
			// Marks every live entity on the matching layer deleted and collects it.
			foreach (Layer entitylayer in this.TheLayers)
			{
				if (entitylayer.ID == layer.ID)
				{
					foreach (Entity entity in entitylayer.Items)
					{
						if (!entity.Deleted)
						{
							if (!objects.ContainsKey(entity.ID))
							{
								objects.Add(entity.ID, entity);
							}
							if (entity.Final())
							{
								entity.Dispose();
							}
							entity.Deleted = true;
						}
					}
				}
			}
		}

        /// <summary>
        /// Keeps the number, moving only the position.
        /// </summary>
        public int MovePoint(uint ptno, PointD coord)
		{
			return MoveRenumberPointAndRelatedEntities(ptno, ptno, coord);
		}

        public int MoveRenumberPointAndRelatedEntities(uint oldptno, uint newptno, PointD coord)
		{
			int movercnt = 0;
			foreach (Layer layer in this.TheLayers)
			{
				// Each layer moves and renumbers the point; triangles are updated once after all
				// layers.
				movercnt += layer.GraphicEntities.MoveRenumberPoint(oldptno, newptno, coord, layer.ID);
			}
			MCDMng.UpdateTrianglePointNumbers(oldptno, newptno);
			return movercnt;
		}

        #region warp objects

        /// <summary>
        /// Edits the first selected entity of the type, or for images any image, inside one locked
        /// undo step.
        /// </summary>
        public bool UpdateInPlaceEditing(DrawAreaControl drawArea, Type currentFilter, string functionName)
		{
			bool found = false;
			using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Edit.In.Place"))
			{
				Entity obj = GetFirstEntity(currentFilter, true);
				if (obj == null && currentFilter == typeof(DrawImage))
				{
					obj = GetFirstEntity(currentFilter, false);
				}
				if (obj != null)
				{
					found = true;
					if (obj.UpdateInPlace(drawArea, functionName))
					{
						if (obj is DrawImage)
						{
							MCDMng.UpdateMoveImageText((DrawImage)obj);
						}
					}
				}
				UndoRedoManager.CloseAndUnlock(drawArea.DrawingUnLock(), found);
			}
			return found;
		}

        /* also db */
        public int UpdateInPlace(DrawAreaControl drawArea, bool front)
		{
			// Moves selections to the front or back, then updates text and image records in one
			// undo step.
			ArrayList objects = new ArrayList();
			foreach (Layer layer in this.TheLayers)
			{
				if (!layer.IsVisibleValidUserLayer) continue;

				ArrayList zobjects = null;
				if (front)
				{
					zobjects = layer.GraphicEntities.MoveSelectionToFront();
				}
				else
				{
					zobjects = layer.GraphicEntities.MoveSelectionToBack();
				}				
				if (zobjects != null && zobjects.Count > 0)
				{
					foreach (Entity cobj in zobjects)
					{
						objects.Add(cobj);
					}
				}				
			}
			if (objects != null && objects.Count > 0)
			{
				int count = 0;
				using (UndoRedoManager.Start("AdjustObjects"))
				{
					foreach (Entity obj in objects)
					{
						if (obj.UpdateInPlace(drawArea, front ? "Move.To.Front" : "Move.To.Back"))
						{
							if (obj is DrawText)
							{
								MCDMng.UpdateMoveText((DrawText)obj);
								count++;
							}
							else if (obj is DrawImage)
							{
								MCDMng.UpdateMoveImageText((DrawImage)obj);
								count++;
							}
						}
					}
					UndoRedoManager.Commit();
				}
			}
			return 0;
		}

		#region mirror

        /// <summary>
        /// Mirrors selected objects on every valid user layer, hidden ones included.
        /// </summary>
        public int  MirrorSelectedObjects(SortedList pointsUpdated, bool all, PointD from, PointD to)
		{
			int mstrobjects = 0;
			foreach (Layer layer in this.TheLayers)
			{
                if (layer.IsValidUserLayer)
				{
					mstrobjects += layer.MirrorSelectedObjects(MCDMng, pointsUpdated, false, from, to);
				}
			}
			return mstrobjects;
		}
		#endregion
		#endregion
		#region path/polygon/contiguous

		public int GetSelectedPath(VectorPathBase path)
		{
			string title = "";
			return GetSelectedPath(path, false, ref title);
		}

        /// <summary>
        /// Builds a path from selected points sorted by number, or from the first selected line or
        /// arc.
        /// </summary>
        public int GetSelectedPath(VectorPathBase path, bool linesAndPoints, ref string title)
		{
			SortedList ptnos = new SortedList();
			ArrayList pnts = new ArrayList();
			int selcnt = 0;
			foreach (Layer layer in this.TheLayers)
			{
				if (!layer.Deleted)
				{
                    Layer entArea = layer;
					foreach (Entity obj in layer.Items)
					{
						if (!obj.Deleted && obj.Selected)
						{
							if (obj.GetType() == typeof(DrawPoint))
							{
								uint ptno = obj.GetPointNo(Tool.POINT);
								if (!ptnos.ContainsKey(ptno))
								{
									ptnos.Add(ptno, obj.GetPointD(Tool.POINT));
								}
								selcnt++;
							}
							else if (linesAndPoints)
							{
								if (obj.GetType() == typeof(DrawLine) || obj.GetType() == typeof(Draw2PointArc))
								{
									// A line or arc on an internal layer returns that layer's
									// whole path; otherwise the single entity's path.
									if (entArea.IsValidInternalLayer())
									{
										DrawPath entath = new DrawPath(entArea);
										path.CopyPath(entath, 0.5);
										title = entArea.GetFullStringName(true);
										return path.Count;
									}
									DrawPath global = new DrawPath(obj);
									path.CopyPath(global, 0.5);
									title = global.ToString();
									return path.Count;
								}
							}
						}
					}
				}
			}
			foreach (uint cpt in ptnos.Keys)
			{
				pnts.Add((PointD)ptnos[cpt]);
			}
			path.AddNodes(pnts);
			return selcnt;
		}

		#endregion

		#region landxml

		// landxml save feature only
		public int CopySelectedObjects(File_MCD.LX.LandXML lx)
		{
            // Exports selected points, then one feature per layer for selected content, to
            // LandXML; returns points plus exported texts.
            SortedList ptnos = new SortedList();
            File_MCD.LX.CgPoints lxCgpts = null;
            File_MCD.LX.PlanFeatures feature = null;
            File_MCD.LX.PlanFeature fact = null;
            File_MCD.LX.CoordGeom lxCurves = null;
			lxCgpts = lx.CreateCgPoints("", "", "", false);
			int points = 0;
			int ncd = 1;
			foreach (Layer layer in this.TheLayers)
			{
				if (layer.IsVisibleValidUserLayer)
				{
					foreach (Entity entity in layer.Items)
					{
						if (!entity.Deleted && entity.Selected &&
							entity.GetType() == typeof(DrawPoint))
						{
							MCfilept pt = MCDMng.GetFilePoint(entity.GetPointNo(0));
							if (pt != null)
							{
								lx.CreateCgPoint(pt, lxCgpts);
								if (!ptnos.ContainsKey(pt.ptno))
								{
									ptnos.Add(pt.ptno, false);
								}
								points++;
							}
						}
					}
				}
			}

			foreach (Layer layer in this.TheLayers)
			{
                if (!layer.IsVisibleValidUserLayer) continue;

                bool ifound = false;
                bool found = false;

                Layer pathLayer = layer;
                Layer parentLayer = GetLayerByID(pathLayer.ParentID);

                string parentLayerName = parentLayer.LayerName;
                string type = "";

                // Internal layers export every entity when anything is selected, named from __PN__
                // or else __PT__.
                if (pathLayer.IsValidInternalLayer())
                {
                    ifound = true;
                    type = pathLayer.GetAttribute("__PT__");
                    found = true;

                    string shortName = pathLayer.GetAttribute("__PN__");
                    if (string.IsNullOrEmpty(shortName))
                    {
                        parentLayerName = type;
                    }
                    else
                    {
                        parentLayerName = shortName;
                    }
                }

                // if internal and nothing selected, then goto next layer 
                if (found)
                {
                    bool reuslt = false;
                    foreach (Entity entity in pathLayer.Items)
                    {
                        if (!entity.Deleted && entity.Selected)
                        {
                            reuslt = true;
                            break;
                        }
                    }
                    if (!reuslt)
                    {
                        continue;
                    }
                }

				// create features for everything selected in the layer.
                foreach (Entity entity in pathLayer.Items)
				{
					if (entity.Deleted || (!entity.Selected && !ifound)) 
					{
						continue;
					}

					if (entity.GetType() == typeof(DrawPoint) || 
						entity.GetType() == typeof(DrawText) || 
						entity.GetType() == typeof(DrawLine) || 
						entity.GetType() == typeof(Draw2PointArc) || 
						entity.GetType() == typeof(DrawImage))
					{
						if (feature == null)
						{
							// One feature set per layer is created on first use and dropped at the
							// end of the layer.
							feature = lx.CreatePlanFeatures(parentLayerName, true);
							feature.Feature = File_MCD.LX.FeatureManager.CreateSingleFeature(File_MCD.LX.FeatureManager.FeatureType.Polyline, parentLayer.LayerName, pathLayer.GetProperties(ifound, type, parentLayerName));
						}
						
						if (entity.GetType() == typeof(DrawPoint))
						{
							if (fact == null)
							{
								fact = lx.CreatePlanFeature("", feature);
							}
							MCfilept mcPnt = MCDMng.GetFilePoint(entity.GetPointNo(0));
							if (mcPnt != null)
							{
								lx.CreateLocation(mcPnt.ptno, fact);
							}
						}
						else if (entity.GetType() == typeof(DrawText) || entity.GetType() == typeof(DrawImage))
						{
							MCtext mctext = MCDMng.GetText(pathLayer.ID, entity.ID);
							if (mctext != null && !MC_Constants.IsPolylineControlText(mctext.str))
							{
								File_MCD.LX.PlanFeature textPlanfeature = lx.CreatePlanFeature((entity.GetType() == typeof(DrawText) ? "mcText" : "mcImage"), feature);
								lx.CreateTextLocation(mctext.e, mctext.n, textPlanfeature);
								lx.CreateFieldNote(mctext.str, textPlanfeature);
								lx.CreatePlanFeatureFeature(entity.GetProperties(), textPlanfeature);
								points++;
							}
						}
						else if (entity.GetType() == typeof(DrawLine) || entity.GetType() == typeof(Draw2PointArc))
						{
							MCfilept pt1 = null;
							MCfilept pt2 = null;
							MCfilept pt3 = null;
							if (fact == null)
							{
								fact = lx.CreatePlanFeature("", feature);
							}
							if (lxCurves == null)
							{ // this is CoordinateGeometry
								lxCurves = lx.CreateCoordGeom("", "", fact);
							}

							if (entity.GetMCPointVertices(ref pt1, ref pt2, ref pt3))
							{
								// Each point number is added to the geometry points only once.
								if (!ptnos.ContainsKey(pt1.ptno))
								{
									ptnos.Add(pt1.ptno, false);
									lx.CreateCgPoint(pt1, lxCgpts);
									lx.CreateLocation(pt1.ptno, fact);
								}
								if (!ptnos.ContainsKey(pt2.ptno))
								{
									ptnos.Add(pt2.ptno, false);
									lx.CreateCgPoint(pt2, lxCgpts);
									lx.CreateLocation(pt2.ptno, fact);
								}
								if (entity.GetType() == typeof(Draw2PointArc))
								{
									if (!ptnos.ContainsKey(pt3.ptno))
									{
										ptnos.Add(pt3.ptno, false);
										lx.CreateCgPoint(pt3, lxCgpts);
										lx.CreateLocation(pt3.ptno, fact);
									}
									lx.CreateCurve(ref ncd, pt1, pt2, pt3, lxCurves);
								}
								else if (entity.GetType() == typeof(DrawLine))
								{
									lx.CreateLine(ref ncd, pt1, pt2, lxCurves);
								}
							}
						}
					}
				}
				feature = null;
				lxCurves = null;
                fact = null;
			}
			return points;
		}
		#endregion

		#endregion

		#region file/transfer/table/point selection

		public void UnSelectZeroPoint(MCDManager McdMng)
		{
			// Unselects the point found at coordinates 0, 0, without touching the shared count.
			uint zeroPointNo = MCDMng.FindMCPoint(0, 0);
			if (zeroPointNo != 0)
			{
				Entity zeroPoint = FindEntity(zeroPointNo);
				if (zeroPoint != null && zeroPoint.Selected)
				{
					zeroPoint.Selected = false;
				}
			}
		}
		#endregion

		#region function specific layer queries.

		/* ensures console objects are always displayed */
        public bool SetVisibleAllConsoleLayers()
		{
			// Makes numbered console layers visible from 1 upward and stops at the first missing
			// number.
			int indx = -1;
			bool found = false;
			while (true)
			{
				indx++;
				if (indx > 99 || indx < 1)
				{
					indx = 1;
				}
				Layer layer = GetConsoleLayer(indx);
				if (layer == null)
				{
					break;
				}
				if (!layer.IsVisible)
				{
					layer.IsVisible = true;
					found = true;
				}
			}
			return found;
		}

        /// <summary>
        /// Only entity layers are searched.
        /// </summary>
        public void SetAnnotationLayer(long id)
		{
			Layer layer = TheLayers.GetLayer(id);
			if (layer != null)
			{
				layer.SetAnnotationLayer();
			}
		}

        /// <summary>
        /// True when a visible, frozen, non-empty console layer contains the control.
        /// </summary>
        public bool IsVisible(string controlName)
		{
			foreach (LayerTypeConsole layer in this.TheConsoleLayers.ConsoleLayers)
			{
				if (layer.IsVisible && layer.LayerFrozen && layer.GraphicEntities.CountActive > 0 && layer.GraphicEntities.ContainsEntityByControl(controlName))
				{
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// True when qualifying console layers exist but every one is locked: 2 locked of 2 gives
        /// true, 1 unlocked of 2 gives false.
        /// </summary>
        public bool IsConsoleLayerMissing()
		{
			int tot = 0;
			int found = 0;
			foreach (LayerTypeConsole layer in this.TheConsoleLayers.ConsoleLayers)
			{
				if (layer.IsVisible && layer.LayerFrozen && layer.GraphicEntities.CountActive > 0)
				{
					tot++;
					if (!layer.LayerLocked)
					{
						found++;
					}
				}
			}
			return (found < 1) & (tot > found);
		}

        #endregion

        #region layer and dgs ( createentity & delete )

        /// <summary>
        /// Finds the first free console number from 1 and stores it; with 1 and 2 in use it returns
        /// 3.
        /// </summary>
        public int GetNextConsoleLayerNo()
        {
            LastConsoleLayerNo = 0;
            do
            {
                LastConsoleLayerNo++;
                if (LastConsoleLayerNo > 99 || LastConsoleLayerNo < 1)
                {
                    LastConsoleLayerNo = 1;
                }
            } while (GetConsoleLayer(LastConsoleLayerNo) != null);
            return LastConsoleLayerNo;
        }

        public string GetNextConsoleLayerName()
        {
            return GetNextConsoleLayerName(LastConsoleLayerNo);
        }

        public string GetNextConsoleLayerName(int Number)
        {
            return string.Format(MC_Constants.ViewOrKeyboardLayerName, Number);
        }

        /// <summary>
        /// Deletes layers with the same name, then creates the layer frozen.
        /// </summary>
        public Layer CreateConsoleMenuLayer(bool retainObjects, int layerNo)
        {
            string name = GetNextConsoleLayerName(layerNo);
            App.PgmSet.ConsoleMng.WriteLineAlways("CreateConsoleMenuLayer: " + name);
            DeleteConsoleLayer(name, retainObjects);
            Layer lay = CreateLayer(name);
            lay.LayerFrozen = true; // these all start out frozen
            return lay;
        }

        /// <summary>
        /// Keeps the objects while removing the layer.
        /// </summary>
        public long ResetConsoleLayer(int layerNo)
        {
            return DeleteConsoleLayer(GetNextConsoleLayerName(layerNo), true);
        }

        public long DeleteConsoleLayer(int layerNo)
        {
            return DeleteConsoleLayer(GetNextConsoleLayerName(layerNo), false);
        }

        protected long DeleteConsoleLayer(string name)
        {
            return DeleteConsoleLayer(name, false);
        }

        /// <summary>
        /// Removes every console layer with the name and returns the first ID found, or a negative
        /// value.
        /// </summary>
        protected long DeleteConsoleLayer(string name, bool retainObjects)
        {
            long id = TheConsoleLayers.GetLayerID(name);
            if (id > -1)
            {
                // remove every layer with this name and purge it from the list
                while (true)
                {
                    int index = TheConsoleLayers.GetLayerIndex(name);
                    if (index > -1)
                    {
                        TheConsoleLayers.DeleteLayer(index, retainObjects);
                        TheConsoleLayers.RemoveDeletedLayer(index);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return id;
        }

        #endregion

        #region dgs_layer

        public Entity CreateAndLoadConsoleMenuFromArray(KeyboardLayout layout, DGSAlignment align)
        {
            // Uncached layouts are rebuilt from their items; cached ones reuse their entities with
            // fresh IDs and return null.
            if (!layout.InCache)
            {
                return CreateAndLoadConsoleMenuFromArray(layout.ConsoleItems,
                    layout.MenuNumberSelected, layout.ApplyScale, layout.ConsoleLayerNumber, align, layout.FirstTimeLoad);
            }
            else
            {
                if (layout.LockConsoleNow)
                {
                    LockLayer(MC_Constants.ConsoleLayerName, true);
                }

                Layer layer = CreateConsoleMenuLayer(true, layout.ConsoleLayerNumber);
                if (layout.FirstTimeLoad)
                {
                    layer.IsVisible = false;
                }
                Entity response = null;
                foreach (Entity entity in layout.ConsoleEntities)
                {
                    entity.Deleted = false;
                    if (entity.Selected)
                    {
                        entity.Selected = false;
                    }
                    entity.SetId(dac);
                    entity.AddObjectToDrawingFast(layer);
                }
                return response;
            }
        }

        /* must reload & reposition all layers */
        public Entity CreateAndLoadConsoleMenuFromArray(ArrayList items, int menuNumberSelected,
            bool applyScale, int layerNo, DGSAlignment align, bool firstTime)
        {
            // Items of the selected menu become entities scaled to the console, unless already
            // present by ID.
            PointD scale = dac.DcmMng.GetConsoleScale(applyScale);

            Layer layer = this.CreateConsoleMenuLayer(true, layerNo);
            bool newLayer = (layer.GraphicEntities.CountActive == 0);
            if (firstTime)
            {
                layer.IsVisible = false;
            }
            DrawImage dwp = null;
            foreach (ConsoleMenuItem set in items)
            {
                if (set.MenuNumber == menuNumberSelected)
                {
                    if (newLayer || set.LayerUID == 0 ||
                        (!layer.GraphicEntities.ContainsEntityById(set.LayerUID)))
                    {
                        if (!set.IsText)
                        {
                            DrawImage img = new DrawImage(dac, set.Location.X * scale.X, set.Location.Y * scale.Y, set.Width * scale.X, set.Height * scale.Y, 0);
                            img.TheText = "__IMG__" + set.ParentId + ".10";
                            if (!set.Locked) { img.IsMultiTouch = set.IsMultiTouch; }

                            img.AddObjectToDrawingFast(layer);
                            // The new entity's ID is stored so later loads can find it.
                            set.LayerUID = img.ID;
                            if (set.KeepSelectionDuringRedraw) { dwp = img; }
                        }
                        else
                        {
                            DrawText txt = new DrawText(dac, set.Location.X * scale.X, set.Location.Y * scale.Y, set.ParentId, (float)(set.Height * scale.Y), (float)set.Rotation, set.Align);
                            txt.SetFont(dac.DcmMng, "Arial", true, false, false, false);
                            txt.SetConsoleText();
                            txt.Invalidate(dac);
                            txt.AddObjectToDrawingFast(layer);
                            set.LayerUID = txt.ID;
                        }
                    }
                }
            }
            
            ((LayerTypeConsole)layer).PrepareConsoleLayerForDisplay(dac);
            this.Dump();
            return dwp;
        }

        /// <summary>
        /// The exact console type is required.
        /// </summary>
        public bool IsConsoleLayer(long id)
        {
            Layer lay = GetConsoleLayerByID(id);
            return ((lay != null) && (lay.GetType() == typeof(LayerTypeConsole)));
        }

        public void ConsoleLayerUnSelectAll()
        {
            foreach (LayerTypeConsole layer in this.TheConsoleLayers.ConsoleLayers)
            {
                layer.GraphicEntities.UnSelectAll(true);
            }
        }

        /// <summary>
        /// Snaps on visible, unlocked, frozen console layers and returns the first such layer.
        /// </summary>
        public Layer SnapToConsoleButtonEntity(Type type, EntitySelectionBag selectionObjects, ref int layercnt)
        {
            Layer layout = null;
            int max = 0;
            layercnt = 0;
            SnapCriteria snap = new SnapCriteria();
            snap.ConsoleOnly = true;
            foreach (LayerTypeConsole layer in this.TheConsoleLayers.ConsoleLayers)
            {
                if (layer.IsVisible && !layer.LayerLocked && layer.LayerFrozen)
                {
                    layercnt++;
                    layer.SnapToEntity(this.dac.DcmMng, type, selectionObjects, snap);
                    if (selectionObjects.Count > max)
                    {
                        max++;
                    }
                    if (layout == null) 
                        layout = layer;
                }
            }
            return layout;
        }

        /// <summary>
        /// Counts buttons on the same console layers as the snap.
        /// </summary>
        public int GetAllConsoleButtonEntities(EntitySelectionBag selectionObjects, ref int layercnt)
        {
            int ret = 0;
            layercnt = 0;
            foreach (LayerTypeConsole layer in this.TheConsoleLayers.ConsoleLayers)
            {
                if (layer.IsVisible && !layer.LayerLocked && layer.LayerFrozen)
                {
                    layercnt++;
                    ret += (int)layer.GetAllConsoleButtonEntities(selectionObjects);
                }
            }
            return ret;
        }

        // string/menu change.
        public void SetAllConsoleButtonEntityAliases(DGSManagerBase DgsMgr)
        {
            // Only visible console layers get their images set to aliases.
            foreach (LayerTypeConsole layer in this.TheConsoleLayers.ConsoleLayers)
            {
                if (layer.IsVisible)
                {
                    layer.SetConsoleImagesToAlias(DgsMgr);
                }
            }
        }

        /// <summary>
        /// Returns the first non-zero ID from visible console layers.
        /// </summary>
        public long SelectConsoleButtonEntity(string name, bool select)
        {
            long id = 0;
            foreach (LayerTypeConsole layer in this.TheConsoleLayers.ConsoleLayers)
            {
                if (layer.IsVisible)
                {
                    id = layer.SelectConsoleButtonEntity(name, select);
                    if (id != 0) { return id; }
                }
            }
            return id;
        }

       public int AddToFirstConsoleLayer(long id, ArrayList temporaryPromptObjects, int layerNumber)
        {
            Layer consoleLayer = GetConsoleLayer(layerNumber);
            if (consoleLayer != null)
            {
                return ((LayerTypeConsole)consoleLayer).AddTemporaryObjects(id, temporaryPromptObjects);
            }
            return 0;
        }

       public int AddToNextConsoleLayer(long id, ArrayList temporaryPromptObjects, int layerNumber)
        {
            Layer consoleLayer = GetLayerByName(GetNextConsoleLayerName(layerNumber));
            if (consoleLayer != null && consoleLayer is LayerTypeConsole)
            {
                return ((LayerTypeConsole)consoleLayer).AddTemporaryObjects(id, temporaryPromptObjects);
            }
            return 0;
        }

       /// <summary>
       /// Finds the layer by its formatted name and accepts only the console type.
       /// </summary>
       public Layer GetConsoleLayer(int layerNumber)
        {
            Layer layer = GetLayerByName(GetNextConsoleLayerName(layerNumber));
            if (layer != null && layer is LayerTypeConsole)
            {
                return layer;
            }
            return null;
        }

        public int GetConsoleLayerCount(int layerNo)
        {
            Layer layer = GetConsoleLayer(layerNo);
            if (layer != null)
            {
                return ((LayerTypeConsole)layer).GraphicEntities.CountActive;
            }
            return 0;
        }

        // if remove temp prompt, restore objects and remove id
       public void ResetFirstConsoleLayer(long id, ArrayList temporaryPromptObjects, int layerNo)
        {
            // Restores the temporary objects on that console layer.
            Layer layer = GetConsoleLayer(layerNo);
            if (layer != null)
            {
                ((LayerTypeConsole)layer).ResetAllTemporaryObjects(temporaryPromptObjects);
            }
        }

       /// <summary>
       /// First visible console layer, or null.
       /// </summary>
       public LayerTypeConsole GetConsoleLayer()
        {
            foreach (LayerTypeConsole layer in this.TheConsoleLayers.ConsoleLayers)
            {
                if (layer.IsVisible)
                {
                    return layer;
                }
            }
            return null;
        }

       public bool IsConsoleButtonSelected(string name)
        {
            foreach (LayerTypeConsole layer in this.TheConsoleLayers.ConsoleLayers)
            {
                if (layer.IsVisible && !layer.LayerLocked)
                {
                    if (layer.IsConsoleButtonSelected(name))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

       /// <summary>
       /// Tool keys are cleared only when something was unselected.
       /// </summary>
       public bool ResetConsoleSelections(ToolManager toolMng)
        {
            bool response = false;

            foreach (LayerTypeConsole layer in this.TheConsoleLayers.ConsoleLayers)
            {
                if (layer.IsVisible && layer.ContainsSelectedEntities())
                {
                    layer.UnSelectAll();
                    response = true;
                }
            }
            if (response)
            {
                toolMng.ClearAllToolKeys();
            }
            return response;
        }

       /// <summary>
       /// Moves unlocked items of each visible console layer into a new frozen top layer.
       /// </summary>
       public void SplitUnlockedConsoleEntitiesIntoNewLayers(DrawAreaControl drawArea)
        {
            foreach (LayerTypeConsole layer in this.TheConsoleLayers.ConsoleLayers)
            {
                if (layer.IsVisible)
                {
                    layer.IsTopLayer = false;
                    SortedList<long, Entity> heldObjects = layer.MoveUnlockedConsoleItems();
                    if (heldObjects.Count > 0)
                    {
                        // add a new layer and copy all of the editable entities over to it
                        LayerTypeConsole unlockedLayer = (LayerTypeConsole)TheConsoleLayers.CreateNewLayer(layer.LayerName, false, typeof(LayerTypeConsole));
                        foreach (long index in heldObjects.Keys)
                        {
                            unlockedLayer.AddEntityToEnd(heldObjects[index]);
                        }
                        unlockedLayer.CopyAttributes(layer);
                        unlockedLayer.SetPenThickness(dac.DcmMng.PaperScale, true, dac.IsDgs);
                        unlockedLayer.LayerFrozen = true; // these all start out frozen
                        unlockedLayer.IsTopLayer = true;
                    }
                }
            }
            return;
        }

       /// <summary>
       /// Top-only updates top layers; otherwise top layers are skipped.
       /// </summary>
       public void UpdateConsoleSelections(ToolManager toolMng, bool TopLayerOnly)
        {
            foreach (LayerTypeConsole layer in this.TheConsoleLayers.ConsoleLayers)
            {
                if (layer.IsVisible)
                {
                    if (TopLayerOnly)
                    {
                        if (!layer.IsTopLayer)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (layer.IsTopLayer)
                        {
                            continue;
                        }
                    }

                    if (!layer.TemporaryObjectLayer)
                    {
                        if (toolMng.SelectMng.Count > 0 || layer.SelectionCount > 0)
                        {
                            if (!layer.SetSelections(toolMng.SelectMng))
                            {
                                if (layer.SelectionCount > 0) { layer.UnSelectAll(); }
                            }
                        }
                    }
                }
            }
        }

       /// <summary>
       /// Draws non-top layers first, then top layers over them; both passes always run.
       /// </summary>
       public bool DrawAndUpdateConsoleOnlyFull(GraphicsObject gr, DrawControlManager dcm,
            DGSManagerBase dgs, ToolManager toolMng, Size currentSize, bool bitmapOrScreen)
        {
            bool first = DrawAndUpdateConsoleOnly(gr, dcm, dgs, toolMng, currentSize, bitmapOrScreen, false);
            bool last = DrawAndUpdateConsoleOnly(gr, dcm, dgs, toolMng, currentSize, bitmapOrScreen, true);
            return (first | last);
        }

        public bool DrawAndUpdateConsoleOnly(GraphicsObject gr, DrawControlManager dcm, DGSManagerBase dgs, ToolManager toolMng, 
            Size currentSize, bool bitmapOrScreen, bool TopLayerOnly)
        {
            bool response = false;

            // These flags tell the draw manager a console pass is running.
            dcm.DrawConsoleNow = true;
            dcm.DrawConsoleTopLayerNow = TopLayerOnly;
            if (TopLayerOnly)
            {
                // Start of the rotation of the image.
                dcm.StartRotation(gr);
            }

            foreach (LayerTypeConsole layer in this.TheConsoleLayers.ConsoleLayers)
            {
                if (layer.IsVisible)
                {
                    if (TopLayerOnly)
                    {
                        if (!layer.IsTopLayer)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (layer.IsTopLayer)
                        {
                            continue;
                        }
                    }
                    if (TopLayerOnly)
                    {
                        layer.Dump("DrawAndUpdateConsole: id:" + layer.ID.ToString() +
                            " TopOnly:" + TopLayerOnly.ToString() + 
                            " TOP:" + layer.IsTopLayer.ToString());
                    }

                    if (!layer.TemporaryObjectLayer)
                    {
                        if ((toolMng.SelectMng.Count > 0 || layer.SelectionCount > 0) &&
                            (layer.SetSelections(toolMng.SelectMng)))
                        {
                            response = true;
                        }
                    }
                    else
                    {
                        // Temporary object layers always report a change.
                        response = true;
                    }

                    layer.SetDynamicImagesAndText(dcm, dgs, bitmapOrScreen);
                    layer.AlignConsole(dcm, dgs);
                    
                    layer.GraphicEntities.DrawFast(gr, dcm, false, true, false, bitmapOrScreen);
                    layer.GraphicEntities.DrawFast(gr, dcm, true, false, true, bitmapOrScreen);
                }
            }
            toolMng.SelectMng.SetAfterDrawUpdate();
            dcm.DrawConsoleNow = false;
            // The top-layer flag is left true, not restored to its earlier value.
            dcm.DrawConsoleTopLayerNow = true;

            if (TopLayerOnly)
            {
                dcm.EndRotation(gr);
            }
            return response;
        }
        #endregion
        #region debug

        public void Dump()
        {
            Dump("Dump", false);
        }

        public void Dump(string text)
        {
            Dump(text, false);
        }

        public void Dump(string text, bool selectedOnly)
        {
        }

        #endregion
    }
}
