/*
 * Paints the drawing area from off-screen bitmaps and rebuilds those bitmaps, and routes panning,
 * mandrel reference and target points, zoom and mouse events. DrawArea_OnPaint copies
 * offScreenBackBmpFinal to the screen. DrawArea_OnPaint_RebuildBitmaps fills that bitmap from
 * offScreenBackBmpImages and offScreenBackBmp, and both methods take the draw lock through
 * DrawingLock. Pans come from stored comms data, keyboard, device and mouse input, and all reach
 * DcmMng and its PanMng. Mouse panning shares the DcmMng.PanningByMouse and ShiftPanning flags:
 * mouse down starts a pan, mouse move drives PanControl, and mouse up or the pan timer calls
 * PanEnd.
 */
using System; //Math
using ControlBase.CaldeLin;
using File_MCD;


using Base;
using Base.Images;

using Base.Drawing;
using JaltaRa;
using Point = Base.Drawing.Point;
using Size = Base.Drawing.Size;
using CommonSettings.Symbols;
using System.Threading;

using System.Threading.Tasks;
using DrawTools.App;

using Action = System.Action;


namespace DrawTools
{
    public partial class DrawAreaControl : IDisposable
    {
        #region Draw Events

        /// <summary>
        /// Each paint ends in one of three ways: an early black clear, an early return, or a full
        /// paint that draws the final bitmap under the draw lock and then the focus rectangle and
        /// cursor. The result of DrawArea_OnPaintRequestBitmapRebuild both posts a redraw-all and
        /// is stored in _viewRefreshRequired when the paint finishes.
        /// </summary>
        public void DrawArea_OnPaint(Object sender, GraphicsObject graphics)
        {
            // StartCount only grows on this path. With StartCount 0, the first five paints (counts
            // 0 to 4) only clear to black; the sixth passes if the owner is valid and DgsMng is
            // set.
            if (!Owner.IsValid() || DgsMng == null || StartCount < 5)
            {
                graphics.DrawClear(Color.Black);
                StartCount++;

                return;
            }

            // While an undo/redo command runs, the paint returns without clearing, so the surface
            // keeps its last image.
            if (UndoRedoManager.IsCommandActive)
                return;

            // Outside pan drawing, each paint re-derives layer dirtiness, the paint size and the
            // plot settings, and a changed pan position forces a draw-all.
            if (!DcmMng.PaintMng.DrawPan)
            {
                SetDirtyFromLayers();

                DcmMng.PaintMng.PaintInitial(SizeDrawArea());
                DcmMng.SetCurrentPlot(this.App.PgmSet.GetPlotSettings,false,this.App.PgmSet.TextScaleUp);
                if (DcmMng.ChangedPanPosition(true))
                {
                    DcmMng.SetPaintMngDrawAll();
                }
            }

            // The trace counter is handed in and the returned value kept, so it carries from one
            // paint to the next.
            PaintTraceCnt = DcmMng.PaintMng.LogPaint(PaintTraceCnt);

            if (DcmMng.PlotOrDrawText)
                NameMng.CheckCurrentJobSummary(this.MCDMng);


            // This clear runs before the pause check, so a paused paint still shows the base
            // colour rather than the previous image.
            graphics.DrawClear(this.App.PgmSet.GetColourSettings.GetBaseColor(MCColor.BrushColor));
           
            if (DcmMng.PaintMng.IsAnyPauseActive)
                return;

            bool redraw = DrawArea_OnPaintRequestBitmapRebuild();

            bool reDrawMouseCursorOnScreenAtEnd = DrawNetRectangle && IsValid("NetRectangle");
            
            if (redraw)
            {
                 PostCommandReDrawAll(false, true);
            }

            // PartialViewDraw holds for one paint only: that paint skips the bitmap copy, and the
            // else branch clears the flag.
            if (!this.PartialViewDraw)
            {
                // When the lock can't be taken, the paint returns before PaintFinal and before the
                // step is set to PaintFinish.
                if (!this.DrawingLock())
                {
                    return;
                }

                graphics.PrepareGraphics(true);

                graphics.DrawClear(this.App.PgmSet.GetColourSettings.GetBaseColor(MCColor.BrushColor));

                DrawingToolsEx.DrawImage(graphics, offScreenBackBmpFinal, DcmMng);
                Draw_Rotate_Selected_Guides(graphics);

                // The lock covers only the bitmap copy and the rotated guides; the focus
                // rectangle, cursor and PaintFinal are drawn after it is released.
                DrawingUnLock();

                log(".Dac-Paint.");

                // The stored net rectangle is mapped through GetViewAdjustedRectangle before
                // drawing; when it isn't drawn, its width is set to 0.
                if (DrawNetRectangle && IsValid("NetRectangle"))
                    DrawingToolsEx.DrawFocusRectangle(graphics, DcmMng.GetViewAdjustedRectangle(netRectangle),
                        MCColor.BrushColor, this.App.PgmSet);
                else
                    netRectangle.Width = 0;

                SetCursor(false);

                DcmMng.PaintMng.PaintFinal();

                if (DcmMng.IsDGS)
                    DgsMng.RedrawNow(this);
            }
            else
                PartialViewDraw = false;

            GetApp().PgmSet.ThrowException();

            // Both the full-paint and the partial-view paths reach this point, but the early
            // returns above do not.
            DcmMng.PaintMng.SetPaintStep(PaintManager.PaintStep.PaintFinish);
            _viewRefreshRequired = redraw;
        }

        /// <summary>
        /// Guides and the selection are drawn only when no zoom is in progress, both between one
        /// StartRotation/EndRotation pair. When DGS world rotation is active, graphics.cnt is reset
        /// to 0 first.
        /// </summary>
        public void Draw_Rotate_Selected_Guides(GraphicsObject graphics)
        {
            if (!DcmMng.PaintMng.ZoomInProgress)
            {
                if (this.DcmMng.IsDGSDrawWorldRotationActive)                   
                    graphics.cnt = 0;

                DcmMng.StartRotation(graphics);

                GuideMng.Draw(graphics, this.DcmMng, false);
                LayerMng.DrawSelected(graphics, DcmMng, false);
                DcmMng.EndRotation(graphics);
            }
        }

        /// <summary>
        /// Rebuilds the console overlay on a transparent bitmap and reports the draw count to
        /// PaintMng.UpdateConsolePaint. With LockedOnly, DrawAndUpdateConsole draws for a bitmap
        /// (not top layer only); otherwise all layers are drawn. Exceptions are only written to the
        /// console.
        /// </summary>
        public void DrawArea_OnPaint_RebuildConsoleBitmap(bool LockedOnly)
        {
            if (UndoRedoManager.IsCommandActive)
                return;

            try
            {
                int Cnt = 0;

                // The bitmap is recreated at DcmMng.BitmapRectangle size when it is missing or no
                // longer drawable; otherwise it is reused.
                if (offScreenBackBmpConsole == null || (offScreenBackBmpConsole != null && !offScreenBackBmpConsole.IsDrawable()))
                {
                    offScreenBackBmpConsole = ImageTools.GetBitmapObject(DcmMng.BitmapRectangle.Width, DcmMng.BitmapRectangle.Height);

                }

                if (offScreenBackBmpConsole != null)
                {
                    using (GraphicsObject graphics = Platform.GetGraphics(offScreenBackBmpConsole,
                                      GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.RebuildConsoleBitmap)))
                    {
                        DrawingToolsEx.PrepareGraphicsAndClear(graphics, Color.Transparent);

                        if (LockedOnly)
                            DrawAndUpdateConsole(graphics, true, false);
                        else
                        {
                            this.DrawAndUpdateConsoleOnlyAllLayers(graphics, true);

                            // After a full rebuild the menu key is empty until
                            // DrawArea_OnPaint_SetConsoleBackground stores a new one.
                            this.DcmMng.PaintMng.ConsoleMenuKey = "";

                        }

                        // Cnt stays 0 when no bitmap could be made, and UpdateConsolePaint still
                        // receives it.
                        Cnt = graphics.cnt;
                    }

                }
                this.DcmMng.PaintMng.UpdateConsolePaint(Cnt);
            }
            catch (Exception e)
            {
                Console.WriteLine("DrawArea_OnPaint_RebuildConsoleBitmap: " + e.Message);
            }
        }

        /// <summary>
        /// Registers the console bitmap in the image collection under the current DGS menu command
        /// and keeps that command in PaintMng.ConsoleMenuKey; it expects offScreenBackBmpConsole to
        /// have been built by DrawArea_OnPaint_RebuildConsoleBitmap.
        /// </summary>
        public void DrawArea_OnPaint_SetConsoleBackground()
        {
            string menu = DcmMng.PaintMng.ConsoleMenuKey = this.DgsMng.GetMenuCommand();

            string key = menu;

            this.App.Images.Items().SetImage(offScreenBackBmpConsole, key, true);
        }

        /// <summary>
        /// Rebuilds the off-screen bitmaps in order. First the images bitmap, then the master
        /// bitmap (background, images, grid, contours, rotated layers, unrotated text and images),
        /// then a copy into the final bitmap that OnPaint shows. The draw lock and the off-screen
        /// lock, when taken here, are released in the finally block on every path.
        /// </summary>
        void DrawArea_OnPaint_RebuildBitmaps()
        {
            // These flags record which locks this call owns, so the finally block never releases a
            // lock taken by someone else.
            bool drawLocked = false;
            bool offScreenLocked = false;

            try
            {

                // If a command is active or a lock cannot be taken, the method returns inside the
                // try. The finally block still runs, but only releases the locks taken here.
                if (UndoRedoManager.IsCommandActive || !(drawLocked = DrawingLock()) || AppManager.IsBuildLocked())
                    return;

                // RebuildBitmapsStart is paired with RebuildBitmapsEnd(true) on normal completion,
                // or RebuildBitmapsEnd(false) when an exception reaches the outer catch.
                DcmMng.RebuildBitmapsStart();

                //render Work AreaImage and linework

                LayerMng.ResetRecentEntry();

                //offscreen bitmap creation

                if (this.App.PgmSet.GetViewSettings.DrawImages)
                {
                    // Up to 10 attempts. An exception sleeps 5 ms and tries again, and a drawn
                    // bitmap breaks out. A lock that returns false without throwing moves straight
                    // to the next attempt. If all 10 fail, the images bitmap keeps its previous
                    // content and the master still copies it below.
                    for (int i = 0; i < 10; ++i)
                    {
                        try
                        {

                            if (AppManager.LockOffScreenImagesBitmap(true))
                            {
                                using (GraphicsObject graphics =
                                       Platform.GetGraphics(offScreenBackBmpImages, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.RebuildImagesBitmap)))
                                {
                                    if (this.App.IsNoBackground)
                                    {
                                        DrawingToolsEx.PrepareGraphicsAndClear(graphics, Color.Black);
                                    }
                                    else
                                    {
                                        DrawingToolsEx.PrepareGraphicsAndClear(graphics, this.App.PgmSet.GetColourSettings.GetBaseColor(MCColor.BrushColor));
                                    }

                                    LayerMng.DrawImages(graphics, DcmMng, false, true);
                                }

                                break; //break from loop that is handling exceptions
                            }

                        }
                        catch
                        {
                            Thread.Sleep(5);
                        }
                        finally
                        {
                            // Runs after every attempt, including the one that breaks out of the
                            // loop.
                            AppManager.LockOffScreenImagesBitmap(false);
                        }
                    }
                }

                // The assignment inside the condition is what lets the finally block release this
                // lock.
                if (offScreenLocked = AppManager.LockOffScreenBitmap(true))
                {
                    using (GraphicsObject graphics =
                           Platform.GetGraphics(offScreenBackBmp, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.RebuildOffScreenMasterBitmap)))
                    {
                        if (this.App.IsNoBackground)
                        {
                            DrawingToolsEx.PrepareGraphicsAndClear(graphics, Color.Black);
                        }
                        else
                        {
                            DrawingToolsEx.PrepareGraphicsAndClear(graphics, this.App.PgmSet.GetColourSettings.GetBaseColor(MCColor.BrushColor));
                        }

                        // Any exception while drawing layers is swallowed here, so the master
                        // bitmap, with whatever got drawn, is still copied into the final bitmap
                        // below.
                        try
                        {
                            if (this.App.PgmSet.GetViewSettings.DrawImages)
                            {
                                // The images lock is taken again for the copy and released only
                                // when it was obtained.
                                if (AppManager.LockOffScreenImagesBitmap(true))
                                {
                                    DrawingToolsEx.DrawImageUnscaled(graphics, offScreenBackBmpImages);

                                    AppManager.LockOffScreenImagesBitmap(false);
                                }
                            }


                            if (this.App.PgmSet.DrawGrid)
                                DcmMng.DrawGrid(graphics);


                            if (this.App.PgmSet.GetViewSettings.DrawContours || this.App.PgmSet.GetViewSettings.DrawTriangles)
                                LayerMng.DrawContoursTriangles(graphics, DcmMng, true);

                            // Only drawing between StartRotation and EndRotation uses the rotated
                            // transform. DrawText is called on both sides of it with its first
                            // bool flipped, and DrawImages runs here with true after being drawn
                            // with false into the images bitmap.
                            DcmMng.StartRotation(graphics);

                            if (this.IsDgs)
                            {
                                LayerMng.DrawGuideLayer(graphics, DcmMng, true);
                            }

                            if (this.App.PgmSet.GetViewSettings.DrawText)
                                LayerMng.DrawText(graphics, DcmMng, false, true);

                            LayerMng.DrawFilledLayers(graphics, DcmMng, true);

                            LayerMng.DrawTextImagesLinework(graphics, DcmMng, false, false, true);

                            DcmMng.EndRotation(graphics);


                            if (this.App.PgmSet.GetViewSettings.DrawText)
                                LayerMng.DrawText(graphics, DcmMng, true, true);


                            if (this.App.PgmSet.GetViewSettings.DrawImages)
                                LayerMng.DrawImages(graphics, DcmMng, true, true);

                        }
                        catch
                        {
                        }
                    }

                    // The copy into the final bitmap happens only when the off-screen lock was
                    // obtained, and still under it. OnPaint reads this bitmap under the draw lock,
                    // which this method holds throughout.
                    using (GraphicsObject finalGraphics = Platform.GetGraphics(offScreenBackBmpFinal, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.RebuildOffScreenFinalBitmap)))
                    {
                        DrawingToolsEx.DrawImageUnscaled(finalGraphics, offScreenBackBmp);
                    }
                }

                // This is reached with success even when the off-screen lock was not obtained and
                // the master was not redrawn.
                DcmMng.RebuildBitmapsEnd(true);
                return;
            }
            catch
            {
                DcmMng.RebuildBitmapsEnd(false);
                return;
            }
            finally
            {
                // DrawingUnLock(true) also makes all console layers visible again and posts a
                // refresh when that changed anything.
                if (offScreenLocked)
                    AppManager.LockOffScreenBitmap(false);
                if (drawLocked)
                    DrawingUnLock(true);
            }
        }

        /// <summary>
        /// Hands the layer manager the DCM, DGS and tool managers and the current drawing size, and
        /// returns its result.
        /// </summary>
        public bool DrawAndUpdateConsoleOnlyAllLayers(GraphicsObject graphics, bool bitMapOrScreen)
        {
            return LayerMng.DrawAndUpdateConsoleOnlyFull(graphics, DcmMng, DgsMng, ToolMng, GetDrawingSize(), bitMapOrScreen);
        }

        public void DrawAndUpdateConsole(GraphicsObject graphics, bool bitMapOrScreen, bool TopLayerOnly)
        {

            LayerMng.DrawAndUpdateConsoleOnly(graphics, DcmMng, DgsMng, ToolMng, GetDrawingSize(), bitMapOrScreen, TopLayerOnly);
        }

        /// <summary>
        /// The bool is LockDraw's result; on false the caller does not hold the lock and, as in
        /// OnPaint, must not draw or unlock.
        /// </summary>
        public bool DrawingLock()
        {
            return this.DrawingLock(false);
        }

        /// <summary>
        /// With makeConsoleLayersVisible, the console layers are made visible before the lock is
        /// requested, whether or not the lock is then obtained.
        /// </summary>
        public bool DrawingLock(bool makeConsoleLayersVisible)
        {
            if (makeConsoleLayersVisible)
                this.LayerMng.SetVisibleAllConsoleLayers();

            return AppManager.LockDraw(true);
        }

        /// <summary>
        /// Always returns true, whatever happened when the lock was released.
        /// </summary>
        public bool DrawingUnLock()
        {
            DrawingUnLock(false);
            return true;
        }

        /// <summary>
        /// The lock is released before the refresh command is posted, and the command is posted
        /// only when SetVisibleAllConsoleLayers reported a change.
        /// </summary>
        public void DrawingUnLock(bool makeConsoleLayersVisible)
        {
            bool changed = false;

            if (makeConsoleLayersVisible)
                changed = LayerMng.SetVisibleAllConsoleLayers();

            AppManager.LockDraw(false);

            if (changed)
                this.PostCommand("Redraw.Refresh.Only", 1000);
        }

        #endregion

        #region DGSPan

        /// <summary>
        /// Pumps events and, while repeatNow holds and DGSPanLoop stays true, pans again every 20
        /// ms. Deltas are doubled from the originals each pass and do not compound: diffe 5 gives
        /// 10 on every repeat. With repeatNow false it returns after one DoEvents.
        /// </summary>
        public void CommandKeyboardPanDGS(long diffe, long diffn, long diffz, bool repeatNow)
        {
            DGSPanLoop = true;

            while (DGSPanLoop)
            {
                Platform.DoEvents();

                if (!repeatNow)
                    break;

                if (!DGSPanLoop)
                    break;

                Thread.Sleep(20);
                CommandKeyboardPanDGS(diffe * 2, diffn * 2, diffz * 2);
                ViewRefresh();
            }
        }

        /// <summary>
        /// On vertical boring the axes are swapped: east 3 and north 7 become {7, -3, z}. PanMng
        /// converts them, the result is stored like a comms pan record, and CommandPan then reads
        /// it back through Comms_StartPan.
        /// </summary>
        public void CommandKeyboardPanDGS(long diffe, long diffn, long diffz)
        {
            long[] eastNorthZed = null;

            if (this.App.IsCutRotationVerticalBoring)
                eastNorthZed = new long[] { diffn, diffe * -1, diffz };
            else
                eastNorthZed = new long[] { diffe, diffn, diffz };

            long[] diffxyzr = DcmMng.PanMng.CommandKeyboardPanDGS(eastNorthZed, DcmMng.DGS.IsDGSLathe);

            char sep = (char)2;

            // Deltas 10, 20 and 0 give the separator followed by "xyzr,10,20,0,800,0,0,0,0".
            DgsMng.Comms_StorePan(sep + String.Format("xyzr,{0},{1},{2},800,0,0,0,0", diffxyzr[0], diffxyzr[1], diffxyzr[2]), true);
            CommandPan();
            ViewRefresh();
        }

        /// <summary>
        /// Acts only with DgsMng set and arrow-shift enabled. Off a mill, z is folded into east (e
        /// 4, z 2 sends e 6) while z is still sent as 2. The pan is stored with false and left to a
        /// posted "Console.Pan" command instead of being run here.
        /// </summary>
        public void CommandAndroidDevicePanDGS(long diffe, long diffn, long diffz)
        {
            if (DgsMng != null)
            {
                if (this.App.IsKeyboardArrowShift)
                {
                    if (!DcmMng.DGS.IsDGSMill)
                        diffe += diffz;

                    char sep = (char)2;

                    DgsMng.Comms_StorePan(sep + String.Format("xyzr,{0},{1},{2},800,0,0,0,0", diffe, diffn, diffz), false);
                    this.PostCommand("Console.Pan", 5);
                }
            }
        }

        /// <summary>
        /// data[1] holds the pan record. The return is true when storing reports true or the comms
        /// read is still incomplete. Without a record, the LED is turned off only if USB comms are
        /// closed, and the result is false. A null DgsMng also gives false.
        /// </summary>
        public bool CommandStorePan(string[] data)
        {
            if (DgsMng != null)
            {
                if (data.Length > 1 && data[1] != null)
                {
                    LedOnOff(true);
                    bool startcommand = false;


                    if (DgsMng.Comms_StorePan(data[1], false) || !this.App.Comms.IsDataReadComplete)
                        startcommand = true;

                    // While DGS settings are active, a DAC id that has been set is copied into the
                    // machine profile.
                    if (DgsMng.IsSettingsActive)
                    {
                        if (DgsMng.IsDACIdSet)
                            ProfileMng.MachineDACId = DgsMng.DACId;

                    }

                 
                    return startcommand;
                }
                else
                {
                    if (!DgsMng.DgsUSBMng.CommsOpen)
                        LedOnOff(false);

                    return false;
                }
            }

            return false;
        }


        /// <summary>
        /// On start it unselects when asked, flags mouse panning, closes the tool and selects the
        /// console button, then returns false. On stop it acts only if mouse panning was on: it
        /// clears the flag, deselects the button when unselectall, ends the pan and returns true.
        /// </summary>
        public bool CommandMousePan(bool startPan, bool unselectall)
        {
            if (startPan)
            {
                if (unselectall)
                    LayerMng.UnSelectAll();

                DcmMng.PanningByMouse = true;

                CloseSelectedToolAfterUnselect("Menu.500.422");
                SelectConsoleButton("Menu.400.452");          
            }
            else
            {
                if (DcmMng.PanningByMouse)
                {  
                    DcmMng.PanningByMouse = false;

                    if (unselectall)
                        SelectConsoleButton("Menu.400.452", false);

                    DcmMng.PanEnd(true, false);

                    return true;
                }
            }

            return false;
        }

      
        /// <summary>
        /// The head is panned to only when mcd exists and panStartNow reports a change; ticks, the
        /// DGS pan reset and the mouse refresh flag are set either way.
        /// </summary>
        public void CommandPan(long[] diffenz)
        {
            if (mcd != null)
            {
                if (this.panStartNow(diffenz))
                    DcmMng.PanToTargetPoint(mcd.MChead);
            }

            App.Comms.SetTicks(diffenz);
            DcmMng.PanResetDGS();
            MouseRefreshRequired = true;
        }

        public void CommandPan()
        {
            CommandPan(false);
        }

        /// <summary>
        /// Reads a pending comms pan into diffenz, in DaqOrder, and panStartNow decides whether it
        /// starts. Forcing, possibly raised by PaintMng.IsForcedDraw, also makes the pan start;
        /// without it CommandReStart(false) runs. Nothing more happens while mouse drawing is in
        /// use unless forced.
        /// </summary>
        public void CommandPan(bool force)
        {
            if (DgsMng == null)
                return;

            long[] diffenz = new long[3];

            bool startpan = false;

            if (DgsMng.Comms_StartPan(diffenz, this.App.PgmSet.DaqOrder))
            {
                this.App.Comms.SetTicks(diffenz);
                startpan = panStartNow(diffenz, DgsMng.DgsUSBMng.RedrawRequiredRPM);
            }

            force = DcmMng.PaintMng.IsForcedDraw(force);

            if (force)
            {
                startpan = true;
            }
            else
            {
                CommandReStart(false);
            }

            if (!DgsMng.IsDrawMouseInUse || force)
            {
                if (!startpan)
                {
                    if (force)
                        SetRedrawAndMouseRefresh();
                }
                else
                { 
                    // Both panning-in-progress flags are cleared before the redraw request, so the
                    // redraw does not see a mouse or cutter pan as active.
                    DcmMng.PanMng.PanningInProgressMouseorCutter = false;
                    DcmMng.PanMng.PanningDGSCutInProgress = false;

                    // The view follows the machine head only when mouse drawing is not in use,
                    // even when forced.
                    if (mcd != null && !DgsMng.IsDrawMouseInUse)
                    {
                        DcmMng.PanToTargetPoint(mcd.MChead);
                    }


                    SetRedrawAndMouseRefresh();

                    DgsMng.ToggleEvent(this, "Serial");
                }
            }
        }

        /// <summary>
        /// Sets both refresh flags and then takes one of three routes. If StopSleeping returns
        /// true, a long press is processed. Otherwise, when a complete view paint is allowed, a
        /// message is sent: 52774, after SetReDrawAllNow(false), outside DRO mode, or 52775 in DRO
        /// mode. Otherwise "Redraw.All.Pan.1" is posted with 100.
        /// </summary>
        public void SetRedrawAndMouseRefresh()
        {
            ViewRefreshRequired = true;
            MouseRefreshRequired = true;

            bool postredrawmessage = false;

            if (DcmMng.StopSleeping())
            {
                this.ProcessLongPress();
                
            }
            
            else if (DcmMng.PaintMng.IsCompleteViewPaintAllowed)
            {
                if (!this.DgsMng.IsDROMode())
                {
                    DcmMng.PaintMng.SetReDrawAllNow(false);
                }

                if (!this.DgsMng.IsDROMode())
                    SendMessage(52774);
                else
                    SendMessage(52775);

            }
            else
            {
                postredrawmessage = true;
            }

            if (postredrawmessage)
                this.PostCommand("Redraw.All.Pan.1", 100);
        }
        
        
        /// <summary>
        /// On a lathe east and z are summed: {10, 0, 5} gives east 15. When the readout values are
        /// unchanged and no redraw info was raised, the result is rpmChange, so an RPM change alone
        /// can start a pan. An exception is logged and also returns rpmChange.
        /// </summary>
        bool panStartNow(long[] diffenz, bool rpmChange = false)
        {
            long diffe;

            bool redrawinfo = false;

            try
            {
                if (this.DcmMng.DGS.IsDGSLathe)
                    diffe = diffenz[0] + diffenz[2];
                else
                    diffe = diffenz[0];

                var posdiff = DcmMng.SetPanExpectedPosition(diffe, diffenz[1], diffenz[2],
                    DcmMng.DGS.absoluteTicks, ref redrawinfo);

                if (!DgsMng.SetReadoutMoveValues(posdiff) && !redrawinfo)
                    return rpmChange;


                // The screen distance is added to the DGS total and sleeping is cleared only when
                // the pan really starts.
                DgsMng.AddDistancePanned(DcmMng.DistancePannedScreen);

                DcmMng.SetSleeping(false);

                return true;
            }
            catch (Exception e)
            {
                ThrowException(e, true);
            }

            return rpmChange;
        }

        /// <summary>
        /// Writes the message to the job log and then passes the exception to
        /// ProgramException.UnhandledException with true.
        /// </summary>
        public void ThrowException(Exception ex, bool quiet = false)
        {
            JobLogMng.WriteLine(true, "Function Error: " + ex.Message);
            ProgramException.UnhandledException(ex, true);
        }

    
        /// <summary>
        /// Sets the next world point and rescales with a default ZoomAttributes, which leaves
        /// SavePreviousNow unset, so ScaleDrawArea does not save the previous extents.
        /// </summary>
        public void PanRedrawAtFinalLocation()
        {
            DcmMng.SetNextWorldPoint(0, true, 0, 0);

            ScaleDrawArea(new ZoomAttributes());
        }

        /// <summary>
        /// The test is equality, so Shift together with Control also ends the pan. When no shift
        /// pan is active, the timer stops itself.
        /// </summary>
        private void DrawAreaControl_PanTimerTick(Object sender, EventArgs e)
        {
            if (DcmMng.ShiftPanning)
            {
                if (GetModifierKeys() != Keys.Shift)
                {
                    PanEnd();
                 
                }
            }
            else
                DcmMng.PanTimerManual.Stop();
        }

        /// <summary>
        /// Does nothing unless a mouse or cutter pan is in progress. With DGS drawing and the DGS
        /// mouse in use it deselects the console button; otherwise it recomputes the screen ratio
        /// from the job extents. Either way it requests a draw-all.
        /// </summary>
        private void PanEnd()
        {
            if (DcmMng.PanMng.PanningInProgressMouseorCutter)
            {
                DcmMng.PanEnd();

                if (this.IsDgs && DgsMng.IsDrawActive && this.DcmMng.IsDGSMouseInUse)
                {
                    SelectConsoleButton("Menu.400.452", false);
                }
                else
                    DcmMng.ScreenRatio(MCDMng.JobExtents);

                DcmMng.RequestReDrawAllNow();
            }
        }
    
        /// <summary>
        /// Both overloads return early unless IsDGSMeltaDexOnly is set; this one calls the other
        /// with updateAll false.
        /// </summary>
        public void SetSquareCodes()
        {
            if (!this.App.IsDGSMeltaDexOnly)
                return;

            SetSquareCodes(false);
        }

        public void SetSquareCodes(bool updateAll)
        {
            if (!this.App.IsDGSMeltaDexOnly)
                return;

            DrawingMng.SetSquareCodesAndResetZero(this, updateAll);
        }

        /// <summary>
        /// On a mill four menu commands are refused with a balloon and false. Any other command
        /// toggles on a new Task, and true is returned before it finishes, so the result does not
        /// report the toggle's success. Error logging and the config restore also run on that task.
        /// </summary>
        public bool ToggleDGSSetting(string command)
        {
            if (DcmMng.DGS.IsDGSMill)
            {
                switch (command)
                {
                    case "Menu.340.341":
                    case "Menu.340.342":
                    case "Menu.340.343":
                    case "Menu.340.344":
                        {
                            ShowBalloon("DGS.Function.Locked");
                            return false;
                        }
                    default:
                        break;
                }
            }

            System.Threading.Tasks.Task taskDoStuff = new System.Threading.Tasks.Task(() => {
           
                DcmMng.ToggleDGSSetting(command, this);
            
            if (this.App.IsErrorSet)
            {
                App.LogAndClearErrors("Save to Config Error:");
                DeleteConfigAndRestore();
            }
            });

            taskDoStuff.Start();
            return true;
        }

        public void ToggleEvent(string command)
        {
            // For "Serial" and "Cutter" with cut-draw trace and the console available, a
            // cutter/mandrel scale change posts a rebuild; every command is then forwarded to
            // DgsMng.ToggleEvent.
            if (command == "Serial" || command == "Cutter")
            {
                if (DgsMng.IsCutDrawTrace())
                {
                    if (IsConsoleAvailable)
                    {
                        if (DgsMng.SetCutterMandrelScaleChange(this, DcmMng.GetScaleActual()))
                            PostCommandRebuild(true);
                    }
                }
            }

            DgsMng.ToggleEvent(this, command);
        }

        /// <summary>
        /// Uses SaveCoordinatePosInTicks as the freeze position, so SetMandrelPointTicks must run
        /// first to capture it. The last tool offset is set from the current X ticks, and the
        /// entered coordinate is 0.
        /// </summary>
        public void SetMandrelRefZPoint(string command, LatheAxis axis, bool refTool)
        {
            DgsMng.DgsToolMng.SetLastOffsetToolCoords(DcmMng.PanMng.GetMandrelExpPosTicks_X(), 0, axis, true, true);

            SetMandrelRefPointZero(command, 0, SaveCoordinatePosInTicks, axis, refTool);
        }

        /// <summary>
        /// Captures Y ticks for the diameter axis and X ticks for any other axis.
        /// </summary>
        public void SetMandrelPointTicks(string command, LatheAxis axis)
        {
            SaveCoordinatePosInTicks = axis == LatheAxis.Y_Diameter
                ? DcmMng.PanMng.GetMandrelExpPosTicks_Y()
                : DcmMng.PanMng.GetMandrelExpPosTicks_X();
        }

        /// <summary>
        /// Diameter entries are negated before the tool offset is set. For a reference tool on the
        /// length axis only X is zeroed; any other axis gets a Y target built from the entry plus
        /// the distance moved since freezing. With freeze 1000 and current Y 1040, GetDistance(Y,
        /// 40) is added.
        /// </summary>
        public void SetMandrelRefPointZero(string command, double enteredCoord, int freezeOnAxis, LatheAxis axis, bool refTool)
        {
            if (axis == LatheAxis.Y_Diameter) 
                enteredCoord *= -1;

            DgsMng.SetToolOffset(this, command, enteredCoord, freezeOnAxis, axis, refTool);

            if (refTool)
            {
                if (axis == LatheAxis.X_Z_Length)
                {
                    SetMandrelRefPointZero(command, true, false, false, false);
                }
                else
                {
                    double val = enteredCoord;

                    int ychange = DcmMng.PanMng.GetMandrelExpPosTicks_Y() - freezeOnAxis;

                    if (ychange != 0)
                        val += DcmMng.PanMng.GetDistance(LatheAxis.Y_Diameter, ychange);

                    SetMandrelTargetPoint(val, LatheAxis.Y_Diameter);
                }
            }
        }

        /// <summary>
        /// Zeroes the chosen DGS readouts directly, without touching the mandrel reference, then
        /// deselects the button, refreshes and clears the serial idle state.
        /// </summary>
        public void SetRelativeRefPointZero(string command, bool zeroX, bool zeroY, bool zeroZ)
        {
            if (zeroX)
                DgsMng.DGSReadoutQDX = 0;

            if (zeroY)
                DgsMng.DGSReadoutQDY = 0;

            if (zeroZ)
                DgsMng.DGSReadoutQDZ = 0;

            SelectConsoleButton(command, false);

            ViewRefresh();

            SendCommandMessage("clear.serial.idle");
        }

        public void SetMandrelRefPointZero(string command, bool zeroX, bool zeroY, bool zeroZ)
        {
            SetMandrelRefPointZero(command, zeroX, zeroY, zeroZ, false);
        }

        /// <summary>
        /// A non-empty command is checked first; when IsDGSReadoutReadonly, which may rewrite the
        /// command, returns true, nothing is zeroed. The empty command from SetMandrelTargetPoint
        /// skips that check.
        /// </summary>
        public void SetMandrelRefPointZero(string command, bool zeroX, bool zeroY, bool zeroZ, bool ResetComms)
        {
            if (!string.IsNullOrEmpty(command))
            {
                if (IsDGSReadoutReadonly(ref command))
                return;
            }

            DcmMng.ResetMandrelReferencePoint(zeroX, zeroY, zeroZ, ResetComms);

            // With ResetComms the comms ticks are zeroed instead of clearing the tool key,
            // refreshing and sending "clear.serial.idle".
            if (ResetComms)
            {
                DgsMng.Comms_Zero_Ticks(this);
            }
            else
            {
                ClearSelectedToolKey(command, false, true);
                ViewRefresh();
                SendCommandMessage("clear.serial.idle");
            }
        }

        /// <summary>
        /// When a backup exists, the target is restored and each of the three axes is reapplied
        /// from it, each through a zero-then-set pass. The menu is ended either way.
        /// </summary>
        public void SetMandrelTargetPointRestore()
        {
            if (DcmMng.PanMng.IsTargetPointBackupSet())
            {
                DcmMng.PanMng.SetNewTargetPointFromBackup();

                SetMandrelTargetPoint(DcmMng.PanMng.GetTargetPointBackup(LatheAxis.X_Z_Length), LatheAxis.X_Z_Length);
                SetMandrelTargetPoint(DcmMng.PanMng.GetTargetPointBackup(LatheAxis.Y_Diameter), LatheAxis.Y_Diameter);
                SetMandrelTargetPoint(DcmMng.PanMng.GetTargetPointBackup(LatheAxis.Z_Z2_Extra), LatheAxis.Z_Z2_Extra);
            }

            DgsMng.EndNewMenu(this);
        }

        /// <summary>
        /// The LatheAxis value goes through its integer and is matched as an Axis in the switch
        /// below.
        /// </summary>
        public void SetMandrelTargetPoint(double shift, LatheAxis axis)
        {
            SetMandrelTargetPoint(shift, (int)axis, false);
        }

        public void SetMandrelTargetPoint(double shift, Axis axis)
        {
            SetMandrelTargetPoint(shift, (int)axis, false);
        }

        /// <summary>
        /// The shift goes into the slot of the matching axis; any integer that matches none of the
        /// three cases does nothing.
        /// </summary>
        public void SetMandrelTargetPoint(double shift, int axis, bool ResetComms)
        {
            switch ((Axis)axis)
            {
                case Axis.X_Axis:
                    {
                        SetMandrelTargetPoint(shift, 0, 0,axis, ResetComms);
                        break;
                    }
                case Axis.Y_Axis:
                    {
                        SetMandrelTargetPoint(0, shift, 0, axis, ResetComms);
                        break;
                    }
                case Axis.Z_Axis:
                    {
                        SetMandrelTargetPoint(0, 0, shift, axis, ResetComms);
                        break;
                    }
            }
        }

        /// <summary>
        /// The axis integer is compared with 1, 2 and 3 to choose what to zero: xyz 2 zeroes only
        /// Y. The reference is reset before DcmMng applies the shift.
        /// </summary>
        public void SetMandrelTargetPoint(double eastShift, double northShift, double zedShift, int xyz, bool ResetComms)
        {
            bool bx = xyz == 1;
            bool by = xyz == 2;
            bool bz = xyz == 3;

            SetMandrelRefPointZero("", bx, by, bz, ResetComms);

            DcmMng.SetMandrelTargetPoint(eastShift, northShift, zedShift,xyz);
        }

        /// <summary>
        /// Defaults to a non-mouse back-track that uses the touch point.
        /// </summary>
        public PointD BackTrackMouseD(Point p)
        {
            return BackTrackMouseD(p, false, true);
        }

        public PointD BackTrackMouseD(Point p, bool ismouse, bool useTouchPoint)
        {
            return DcmMng.BackTrackMouseD(p, ismouse, useTouchPoint);
        }

        public PointI BackTrackMouse(Point p, bool ismouse, bool useTouchPoint)
        {
            return DcmMng.BackTrackMouse(p, ismouse, useTouchPoint);
        }

        /// <summary>
        /// The mouse-up variants use the touch point only while the DGS mouse is not sliding.
        /// </summary>
        public PointD BackTrackOnMouseUpD(Point p)
        {
            return BackTrackMouseD(p, true, !DcmMng.IsDGSMouseSliding());
        }

        public PointD BackTrackOnMouseUpD(Point p, bool ismouse)
        {
            return BackTrackMouseD(p, ismouse, !DcmMng.IsDGSMouseSliding());
        }

        public PointI BackTrackOnMouseUp(Point p)
        {
            return BackTrackMouse(p, true, !DcmMng.IsDGSMouseSliding());
        }

        public PointI BackTrackOnMouseUp(Point p, bool ismouse)
        {
            return BackTrackMouse(p, ismouse, !DcmMng.IsDGSMouseSliding());
        }

        /// <summary>
        /// Zooming proceeds when amount is at most 1 or the absolute current scale is above 0.005:
        /// zooming in by 2 at scale 0.004 returns false. SavePreviousNow is set so ScaleDrawArea
        /// saves the previous extents once.
        /// </summary>
        public bool CommandZoomScale(ZoomAttributes attrs)
        {
            attrs.SetPointCoords(this.MCDMng);

            attrs.SetScale();
            attrs.SavePreviousNow = true;

            if (attrs.amount <= 1.0f || (Math.Abs(DcmMng.GetScale()) > 0.005f))
            {
                DcmMng.SetNextWorldPoint(attrs);
                
                // With CentreNow the last touch point becomes the screen centre, so the zoom
                // pivots there.
                if (attrs.CentreNow)
                   DcmMng.LastScreenTouchPoint.Copy(DcmMng.GetScreenCenterPointI());

                return ScaleDrawArea(attrs);
            }

            return false;
        }

        /// <summary>
        /// Returns false without job extents. Clearing SavePreviousNow makes repeated calls with
        /// the same attributes save only once. The device-size scaling runs first with its result
        /// ignored, and only the second call's result is returned.
        /// </summary>
        public bool ScaleDrawArea(ZoomAttributes attrs)
        {
            if (MCDMng.JobExtents == null)
                return false;

            if (attrs.SavePreviousNow)
            {
                DcmMng.SavePreviousExtentsAndLastPointW(MCDMng.JobExtents);
                attrs.SavePreviousNow = false;
            }

            this.DcmMng.ScaleDrawArea(attrs, MCDMng.JobExtents, _deviceSize);
            return this.DcmMng.ScaleDrawArea(attrs, MCDMng.JobExtents);
        }

        /// <summary>
        /// A pending StopDrawing swallows this click after a 500 ms sleep and clears itself.
        /// </summary>
        public virtual void DrawArea_OnMouseDown(Object sender, Base.Drawing.MouseEventArgs e)
        {
            try
            {
                if (DcmMng.StopDrawing)
                {
                    Thread.Sleep(500);
                    DcmMng.StopDrawing = false;
                    return;
                }

                DcmMng.SetLastMouseDownPoint(e.Location);

                GetApp().PgmSet.ThrowException();

                bool addingConsoleCircle = false;
                // The left button, or the right button in DGS, records the down time and passes
                // the click to the active tool unless a mouse pan is on.
                bool doLocationSet = e.Button == MouseButtons.Left;

                if (this.IsDgs && e.Button == MouseButtons.Right)
                {
                    doLocationSet = true;
                }

                if (doLocationSet)
                {
                    DcmMng.LastScreenLeftMouseDownTicks = DateTime.Now.Ticks;

                    if (!IsDgs || CbmMng == null) //note console buttons doe not use this point store
                        DcmMng.SetLastMouseDownLeftClickPoint(e.Location);

                    if (!addingConsoleCircle && !DcmMng.PanningByMouse)
                    {
                        ToolGetActive().OnMouseDown(this, e);
                        ViewRefresh();
                    }
                }
                else if (e.Button == MouseButtons.Right)
                {
                    DcmMng.ShiftPanning = false;
                }
                              
                // && binds before ||, so PanningByMouse alone starts the pan even when mcd is
                // null; the middle button needs mcd.
                if (mcd != null && e.Button == MouseButtons.Middle || DcmMng.PanningByMouse)
                {
                    DcmMng.PanStart(e.Location.X, e.Location.Y, false, mcd);
                }
            }
            catch (Exception ex)
            {
                App.UnhandledException(ex);
            }
        }
        
        public virtual void DrawArea_OnMouseMove(Object sender, Base.Drawing.MouseEventArgs e, bool touchThread)
        {

            // Equality means only Shift alone counts; Shift with Control is treated as no shift.
            bool process_shift = GetModifierKeys() == Keys.Shift;

            try
            {
                if (e.Button != MouseButtons.Left)
                {
                    DcmMng.SetTouch(new Point(e.Location.X, e.Location.Y), true, GetModifierKeys(),e.IsMouseDown);
                }


                // Left, middle and no-button moves go through the pan branches or reach the active
                // tool; a right-button move only refreshes the cursor.
                if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Middle || e.Button == MouseButtons.None)
                {
                    // Hovering with Shift starts a shift pan when mcd exists and the KeyShiftPan
                    // setting allows it; later Shift hovers, middle drags or left drags while
                    // mouse panning drive PanControl.
                    if (e.Button == MouseButtons.None && process_shift && !DcmMng.ShiftPanning)
                    {
                        if (mcd != null && this.App.PgmSet.GetGeneralSettings.KeyShiftPan)
                            DcmMng.PanStart(e.Location.X, e.Location.Y, true, mcd);

                    }
                    else if (e.Button == MouseButtons.None && process_shift && DcmMng.ShiftPanning
                        || e.Button == MouseButtons.Middle
                        || (e.Button == MouseButtons.Left && DcmMng.PanningByMouse))
                    {
                        if (mcd != null)
                        {
                            if (DcmMng.PanControl(e.Location.X, e.Location.Y, mcd))
                                ReDrawAllSmall("pan");
                        }
                    }
                    else if (DcmMng.ShiftPanning && e.Button == MouseButtons.None && !process_shift)
                        PanEnd();
                    else
                        ToolGetActive(true).OnMouseMove(this, e);
                }
                else
                {
                    SetCursor(false);
                }

                if (DcmMng.PanningByMouse)
                {
                    if (DcmMng.PanMng.PanningInProgressMouseorCutter)
                        this.SetCursorHand();
                }
            }
            catch (Exception err)
            {
                JobLogMng.WriteLine( true, "Function Error: " + err.Message);
                ProgramException.UnhandledException(err, true);
            }

            // These positions are updated even after an exception above.
            if (e.Button == MouseButtons.Left)
                DcmMng.SetLastMouseDownMove(e.Location.X, e.Location.Y);

            DcmMng.LastMoveScreenTouchPoint = new PointI(e.Location.X, e.Location.Y);
        }

        public virtual void DrawArea_OnMouseUp(Object sender, Base.Drawing.MouseEventArgs e)
        {

            bool suppressnextmouseup = DcmMng.SuppressNextMouseUp;
            Keys keys = GetModifierKeys();
            bool process_shift;
            // process_shift is true here only when Control alone is held.
            process_shift = GetModifierKeys() == Keys.Control;
            // panningbeforeend is read before SetDGSMouseTemporaryUse(false) runs, so a left
            // release ends the pan only if PanningByMouse was true both before and after that
            // call.
            bool panningbeforeend = DcmMng.PanningByMouse;

            try
            {
                SetDGSMouseTemporaryUse(false);
                //eg view is running in a diffenent thread to the main read process thread when comms read and in view enabled
                if (e.Button == MouseButtons.Left && DcmMng.PanningByMouse
                    && panningbeforeend || e.Button == MouseButtons.Middle)
                {
                    PanEnd();
                    ZoomPanClearDGS();
                    ToolSetFocusOnRefresh(true);

                }
                else if (e.Button == MouseButtons.Left)
                {
                    bool handled = false;
                    
                    // Control with a non-pointer tool that doesn't use Control turns the release
                    // into unselect, mouse selection and a double-click.
                    if (process_shift && ToolGetActive().GetType() != typeof(ToolPointer)
                        && !ToolGetActive().ControlKeyInUse)
                    {
                        handled = true;
                    }
                    
                    if (this.IsDgs)
                    {
                        // A release inside the last console button rectangle clears it and
                        // returns, so no tool sees it.
                        if (DcmMng.IsPointInLastConsoleButtonRectangle(e.Location.X, e.Location.Y))
                        {
                            DcmMng.ClearLastConsoleButtonRectangle();
                            return; //ignore ... was a console button avoid unbecoming panning for shape creating tools
                        }
                    }

                    DcmMng.SetTouch(e.Location, true, GetModifierKeys(), e.IsMouseDown);

                    if (!handled)
                    {
                        if (IsDgs)
                        {
                            DcmMng.SetLastMouseUpDeltaAndSmoothMouse(e);
                        }

                        ToolGetActive(true).OnMouseUp(this, e);
                    }
                    else
                    {
                        UnSelectAll();
                        ToolGetActive().EntitySelectionByMouse(this, DcmMng);
                        ToolGetActive().OnMouseDoubleClick(this, e);
                    }
                }
                else if (e.Button == MouseButtons.Right)
                {
                    ToolGetActive().OnMouseContext(this, e);
                }
            }
            catch (Exception ex)
            {
                JobLogMng.WriteLine(true, "Function Error: " + ex.Message);
                ProgramException.UnhandledException(ex, true);   
            }
        }

        #endregion
    }
}
