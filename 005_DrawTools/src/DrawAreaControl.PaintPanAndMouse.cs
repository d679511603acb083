/*
 * Handles painting, panning, zeroing and mouse input for the draw area. DrawArea_OnPaint only
 * clears the screen, blits the prebuilt final bitmap under the draw lock and overlays guides,
 * selection and the net rectangle. DrawArea_OnPaint_RebuildBitmaps is what composes the images,
 * main and final bitmaps. Keyboard, device and comms pans format position text for
 * DgsMng.Comms_StorePan, and CommandPan reads tick differences back through Comms_StartPan before
 * deciding whether to redraw. The mouse handlers send each button either to panning, driven by the
 * DcmMng flags PanningByMouse and ShiftPanning, or to the active tool, while the mandrel methods
 * zero readouts and shift target points one axis at a time.
 */
using App = DrawTools.App;
using Mainline = DrawTools.Mainline;
using DrawTools;
using Base.Layer;
using Base.Drawing;
using Platform = Base.Platform;
using System;
using Base.Forms;
using Base;
using File_MCD;
using ColourControl;
using Base.Images;
using Base.Loaders;
using CommonSettings.Enums;
using System.Threading;
using CommonSettings.Symbols;
using SolidDocuments;
using ExternalData;
using JaltaRa;
using ControlBase.CaldeLin;
using ColourControl.ImagingData;
using SolidDocuments_Json;
using EvilDrawings;
using System.Threading.Tasks;
using static Base.Layer.Layer_File_MCD;
using CommonSettings;
using Base.Graphics;
using Base.Loaders.SpreadSheet.Controls;
using Base.Console;
using Base.Loaders.Dxf_Format;

namespace DrawTools
{
    public partial class DrawAreaControl : IDisposable
    {
        /// <summary>
        /// Layers are never drawn here. The handler clears, copies the final bitmap built by
        /// DrawArea_OnPaint_RebuildBitmaps, and adds the overlays that change without a rebuild.
        /// </summary>
        public void DrawArea_OnPaint(Object sender, GraphicsObject graphics)
        {
            // Each early paint clears to black and bumps StartCount, so painting only starts once
            // StartCount reaches 5. For example, paints with StartCount 0 to 4 are blank, and the
            // next valid one draws. The counter also grows while the owner is invalid or DgsMng is
            // null.
            if ((!Owner.IsValid()) || DgsMng == null || StartCount < 5)
            {
                DrawingToolsEx.DrawClear(graphics, Color.Black);
                StartCount++;
                return;
            }

            // While an undo/redo command runs, nothing is drawn or cleared, so the screen keeps
            // whatever the previous paint left.
            if (UndoRedoManager.IsCommandActive)
            {
                return;
            }

            // Outside a pan draw, paint state is reset for the current area size and plot
            // settings, and a pan position change escalates this paint to a full draw.
            if (!DcmMng.PaintMng.DrawPan)
            {
                SetDirtyFromLayers();
                DcmMng.PaintMng.PaintInitial(SizeDrawArea());
                DcmMng.SetCurrentPlot(App.PgmSet.GetPlotSettings, false, App.PgmSet.TextScaleUp);
                if (DcmMng.ChangedPanPosition(true))
                {
                    DcmMng.SetPaintMngDrawAll();
                }
            }

            // LogPaint takes the running trace count and returns the new one, which the field
            // keeps between paints.
            PaintTraceCnt = DcmMng.PaintMng.LogPaint(PaintTraceCnt);

            if (DcmMng.PlotOrDrawText)
            {
                NameMng.CheckCurrentJobSummary(MCDMng);
            }

            // The grey clear comes before the pause check, so a paused paint shows an empty grey
            // area instead of stale content.
            DrawingToolsEx.DrawClear(graphics, App.PgmSet.GetColourSettings.GetBaseColor(MCColor.Grey));

            if (DcmMng.PaintMng.IsAnyPauseActive)
            {
                return;
            }



            // The rebuild decision is taken once per paint; it both posts the redraw-all command
            // below and becomes the final value of _viewRefreshRequired.
            bool reDrawNow = DrawArea_OnPaintRequestBitmapRebuild();
            bool reDrawNetRect = (DrawNetRectangle && IsValid(nameof(NetRectangle)));

            if (reDrawNow)
            {
                PostCommandReDrawAll(false, true);
            }

            // A partial view draw skips the blit for exactly one paint: the flag is consumed in
            // the else branch, so the next paint draws normally.
            if (!PartialViewDraw)
            {
                // If the draw lock is held elsewhere, the paint returns at once, and the exception
                // check and the PaintFinish step at the end are skipped for this paint.
                if (!DrawingLock())
                {
                    return;
                }
                DrawingToolsEx.PrepareGraphics(graphics, true);
                DrawingToolsEx.DrawClear(graphics, App.PgmSet.GetColourSettings.GetBaseColor(MCColor.Grey));
                // The final bitmap is read under the same lock that
                // DrawArea_OnPaint_RebuildBitmaps holds while writing it.
                DrawingToolsEx.DrawImage(graphics, offScreenBackBmpFinal, DcmMng);
                // Guides and selected entities go straight onto the screen graphics over the
                // bitmap, so selection changes show without a bitmap rebuild.
                Draw_Rotate_Selected_Guides(graphics);
                DrawingUnLock();

                log(".Dac-Paint.");


                if (reDrawNetRect)
                {
                    DrawingToolsEx.DrawFocusRectangle(graphics, DcmMng.GetViewAdjustedRectangle(netRectangle), MCColor.Grey, App.PgmSet);
                }
                else
                {
                    // A zero width marks the net rectangle as empty whenever it is not drawn on
                    // this paint.
                    netRectangle.Width = 0;
                }

                SetCursor(false);

                DcmMng.PaintMng.PaintFinal();

                if (DcmMng.IsDGS)
                {
                    DgsMng.RedrawNow(this);
                }
            }
            else
            {
                PartialViewDraw = false;
            }
            GetApp().PgmSet.ThrowException();
            DcmMng.PaintMng.SetPaintStep(PaintManager.PaintStep.PaintFinish);
            // This is true only when this paint requested a bitmap rebuild, and false otherwise.
            _viewRefreshRequired = (reDrawNow) ? true : false;
        }


        /// <summary>
        /// Guides and selected entities are drawn between StartRotation and EndRotation so they
        /// share the view rotation used for the rotated bitmap layers. Nothing is drawn while a
        /// zoom is in progress.
        /// </summary>
        public void Draw_Rotate_Selected_Guides(GraphicsObject graphics)
        {
            if (DcmMng.PaintMng.ZoomInProgress)
            {
                return;
            }
            if (DcmMng.IsDGSDrawWorldRotationActive)
            {
                // With DGS world rotation active, the graphics object's cnt counter is reset
                // before drawing.
                graphics.cnt = 0;
            }
            DcmMng.StartRotation(graphics);
            GuideMng.Draw(graphics, DcmMng, false);
            LayerMng.DrawSelected(graphics, DcmMng, false);

            DcmMng.EndRotation(graphics);
        }

        /// <summary>
        /// Redraws the console into its own off-screen bitmap, which is recreated at
        /// DcmMng.BitmapRectangle size when it is missing or no longer drawable. It is cleared to
        /// transparent so only console content is opaque.
        /// </summary>
        public void DrawArea_OnPaint_RebuildConsoleBitmap(bool LockedOnly)
        {
            if (UndoRedoManager.IsCommandActive)
            {
                return;
            }
            try
            {
                int save_total = 0;
                if (offScreenBackBmpConsole == null || (offScreenBackBmpConsole != null && !offScreenBackBmpConsole.IsDrawable()))
                {
                    offScreenBackBmpConsole = ImageTools.GetBitmapObject(DcmMng.BitmapRectangle.Width, DcmMng.BitmapRectangle.Height);
                }
                if (offScreenBackBmpConsole != null)
                {
                    using (GraphicsObject v_graphics = Platform.GetGraphics(offScreenBackBmpConsole, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.Console)))
                    {

                        DrawingToolsEx.PrepareGraphicsAndClear(v_graphics, Color.Transparent);
                        // The LockedOnly path calls DrawAndUpdateConsole with TopLayerOnly false.
                        // The other path draws all console layers and empties ConsoleMenuKey,
                        // which DrawArea_OnPaint_SetConsoleBackground fills again with the current
                        // menu command.
                        if (LockedOnly)
                        {
                            DrawAndUpdateConsole(v_graphics, true, false);
                        }
                        else
                        {
                            DrawAndUpdateConsoleOnlyAllLayers(v_graphics, true);
                            DcmMng.PaintMng.ConsoleMenuKey = "";
                        }

                        // The draw count is read before the graphics object is disposed. It stays
                        // 0 when no bitmap could be obtained, and that 0 is still passed to
                        // UpdateConsolePaint.
                        save_total = v_graphics.cnt;

                    }
                }
                DcmMng.PaintMng.UpdateConsolePaint(save_total);
            }
            catch (System.Exception ex)
            {
                // Errors are written to the console and not rethrown, so the caller's paint
                // carries on.
                System.Console.WriteLine("DrawArea_OnPaint_RebuildConsoleBitmap: " + ex.Message);
            }
        }

        /// <summary>
        /// Tags the console bitmap with the current menu command and stores it in the image store
        /// under that key. DrawArea_OnPaint_RebuildConsoleBitmap must have produced
        /// offScreenBackBmpConsole first.
        /// </summary>
        public void DrawArea_OnPaint_SetConsoleBackground()
        {
            string menu_key = DcmMng.PaintMng.ConsoleMenuKey = DgsMng.GetMenuCommand();

            App.Images.Items().SetImage(offScreenBackBmpConsole, menu_key, true);
        }

        /// <summary>
        /// Rebuilds the image layer bitmap, then the main off-screen bitmap, and copies the main
        /// bitmap into the final bitmap that the paint handler blits. The draw and off-screen
        /// locks, when taken here, are released in the finally block on every path.
        /// </summary>
        private void DrawArea_OnPaint_RebuildBitmaps()
        {
            // These flags record which locks were actually taken, so the finally block releases
            // only those.
            bool drawLocked = false;
            bool offScreenLocked = false;
            try
            {
                // Short-circuit evaluation matters here. During an undo/redo command DrawingLock
                // is never called and drawLocked stays false. If the lock is taken but the build
                // is locked, the method returns and finally still releases the draw lock.
                if (UndoRedoManager.IsCommandActive || !(drawLocked = DrawingLock()) || DrawTools.App.AppManager.IsBuildLocked())
                {
                    return;
                }
                // RebuildBitmapsStart is always paired with RebuildBitmapsEnd: true after a
                // completed pass, false from the catch.
                DcmMng.RebuildBitmapsStart();
                LayerMng.ResetRecentEntry();

                if (App.PgmSet.GetViewSettings.DrawImages)
                {
                    // Up to ten attempts are made at the images bitmap. A throw sleeps 5 ms before
                    // retrying, a refused lock retries at once, and a successful draw breaks out.
                    // The finally block releases the images lock after every attempt, including
                    // the one that breaks. If all ten fail, offScreenBackBmpImages keeps its
                    // previous content.
                    for (int im_retry = 0; im_retry < 10; im_retry++)
                    {
                        try
                        {
                            if (DrawTools.App.AppManager.LockOffScreenImagesBitmap(true))
                            {

                                using (GraphicsObject v_graphics = Platform.GetGraphics(offScreenBackBmpImages, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.ImagesBitmap)))
                                {
                                    // Black is used without a background and the grey base colour
                                    // otherwise; the main bitmap below makes the same choice so
                                    // the two match.
                                    if (App.IsNoBackground)
                                    {
                                        DrawingToolsEx.PrepareGraphicsAndClear(v_graphics, Color.Black);
                                    }
                                    else
                                    {
                                        DrawingToolsEx.PrepareGraphicsAndClear(v_graphics, App.PgmSet.GetColourSettings.GetBaseColor(MCColor.Grey));
                                    }

                                    LayerMng.DrawImages(v_graphics, DcmMng, false, true);

                                    break;
                                }
                            }
                        }
                        catch
                        {
                            Thread.Sleep(5);
                        }
                        finally
                        {
                            DrawTools.App.AppManager.LockOffScreenImagesBitmap(false);
                        }
                    }
                }


                // If the off-screen lock is refused, the main and final bitmaps keep their old
                // content, but RebuildBitmapsEnd(true) still runs.
                if (offScreenLocked = DrawTools.App.AppManager.LockOffScreenBitmap(true))
                {
                    using (GraphicsObject v_graphics = Platform.GetGraphics(offScreenBackBmp, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.OffScreenBitmap)))
                    {
                        if (App.IsNoBackground)
                        {
                            DrawingToolsEx.PrepareGraphicsAndClear(v_graphics, Color.Black);
                        }
                        else
                        {
                            DrawingToolsEx.PrepareGraphicsAndClear(v_graphics, App.PgmSet.GetColourSettings.GetBaseColor(MCColor.Grey));
                        }

                        try
                        {
                            // The images lock is taken again briefly to copy the images bitmap as
                            // the bottom layer. If it is refused, this rebuild simply has no
                            // images.
                            if (App.PgmSet.GetViewSettings.DrawImages && DrawTools.App.AppManager.LockOffScreenImagesBitmap(true))
                            {
                                DrawingToolsEx.DrawImageUnscaled(v_graphics, offScreenBackBmpImages);
                                DrawTools.App.AppManager.LockOffScreenImagesBitmap(false);
                            }

                            // Order decides overlap, since later calls paint over earlier ones:
                            // images, grid, contours or triangles, then the rotated guide, text,
                            // filled and linework layers.
                            if (App.PgmSet.DrawGrid)
                            {
                                DcmMng.DrawGrid(v_graphics);
                            }
                            if (App.PgmSet.GetViewSettings.DrawContours || App.PgmSet.GetViewSettings.DrawTriangles)
                            {
                                LayerMng.DrawContoursTriangles(v_graphics, DcmMng, true);
                            }
                            // Only the calls up to EndRotation are drawn under the view rotation.
                            // The second DrawText and DrawImages calls, made with their first flag
                            // true, come after it and so are not rotated.
                            DcmMng.StartRotation(v_graphics);
                            if (IsDgs)
                            {
                                LayerMng.DrawGuideLayer(v_graphics, DcmMng, true);
                            }
                            if (App.PgmSet.GetViewSettings.DrawText)
                            {
                                LayerMng.DrawText(v_graphics, DcmMng, false, true);
                            }
                            LayerMng.DrawFilledLayers(v_graphics, DcmMng, true);
                            LayerMng.DrawTextImagesLinework(v_graphics, DcmMng, false, false, true);
                            DcmMng.EndRotation(v_graphics);


                            if (App.PgmSet.GetViewSettings.DrawText)
                            {
                                LayerMng.DrawText(v_graphics, DcmMng, true, true);
                            }
                            if (App.PgmSet.GetViewSettings.DrawImages)
                            {
                                LayerMng.DrawImages(v_graphics, DcmMng, true, true);
                            }
                        }
                        catch
                        { }

                    }
                    // Only the finished main bitmap is copied into the final one, and the paint
                    // handler reads it under the same draw lock, so the handler always blits a
                    // complete frame.
                    using (GraphicsObject v_graphics_final = Platform.GetGraphics(offScreenBackBmpFinal, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.FinalBitmap)))
                    {
                        DrawingToolsEx.DrawImageUnscaled(v_graphics_final, offScreenBackBmp);
                    }
                }
                DcmMng.RebuildBitmapsEnd(true);
            }
            catch
            {
                DcmMng.RebuildBitmapsEnd(false);
            }
            finally
            {
                // Locks are released in reverse order of taking: off-screen first, then draw.
                if (offScreenLocked)
                {
                    DrawTools.App.AppManager.LockOffScreenBitmap(false);
                }
                if (drawLocked)
                {
                    // Unlocking with true also makes every console layer visible, and posts a
                    // delayed refresh if that changed anything.
                    DrawingUnLock(true);
                }
            }
        }



        /// <summary>
        /// Both console draw helpers pass the current managers and drawing size to LayerMng. The
        /// all-layers variant returns LayerMng's result; the other returns nothing.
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
        /// Takes the draw lock without touching layer visibility. On false the caller must skip
        /// drawing and must not unlock.
        /// </summary>
        public bool DrawingLock()
        {
            return DrawingLock(false);
        }
        public bool DrawingLock(bool makeConsoleLayersVisible)
        {
            // Console layer visibility is changed before the lock is requested.
            if (makeConsoleLayersVisible)
            {
                LayerMng.SetVisibleAllConsoleLayers();
            }
            return DrawTools.App.AppManager.LockDraw(true);
        }

        /// <summary>
        /// Always returns true and leaves layer visibility untouched.
        /// </summary>
        public bool DrawingUnLock()
        {
            DrawingUnLock(false);
            return true;
        }

        public void DrawingUnLock(bool makeConsoleLayersVisible)
        {
            // A redraw is posted only if making the console layers visible changed something, and
            // only after the lock is released, with a delay of 1000.
            bool toRedraw = false;
            if (makeConsoleLayersVisible)
            {
                toRedraw = LayerMng.SetVisibleAllConsoleLayers();
            }
            DrawTools.App.AppManager.LockDraw(false);
            if (toRedraw)
            {
                PostCommand("Redraw.Refresh.Only", 1000);
            }
        }


        /// <summary>
        /// Each pass pumps pending events first, then stops if repeatNow is false or DGSPanLoop has
        /// been cleared. Without repeatNow it exits after one DoEvents and pans nothing. Repeats
        /// pan double the given step every 20 ms, for example diffe 5 moves by 10 each time.
        /// </summary>
        public void CommandKeyboardPanDGS(long diffe, long diffn, long diffz, bool repeatNow)
        {
            DGSPanLoop = true;
            while (DGSPanLoop)
            {
                Platform.DoEvents();
                if (!repeatNow || !DGSPanLoop)
                {
                    break;
                }
                Thread.Sleep(20);
                CommandKeyboardPanDGS(diffe * 2, diffn * 2, diffz * 2);
                ViewRefresh();
            }
        }


        public void CommandKeyboardPanDGS(long diffe, long diffn, long diffz)
        {
            long[] v_diffenz = null;

            // With vertical boring cut rotation the east and north differences swap and east is
            // negated. For example (e 3, n 5, z 1) becomes (5, -3, 1).
            if (App.IsCutRotationVerticalBoring)
            {
                v_diffenz = new long[] { diffn, diffe * -1, diffz };
            }
            else
            {
                v_diffenz = new long[] { diffe, diffn, diffz };
            }

            // PanMng may adjust the differences, so the returned values, not the inputs, go into
            // the position text.
            long[] v_diffenzGot = DcmMng.PanMng.CommandKeyboardPanDGS(v_diffenz, DcmMng.DGS.IsDGSLathe);

            string diffenz_text = String.Format("xyzr,{0},{1},{2},800,0,0,0,0", v_diffenzGot[0], v_diffenzGot[1], v_diffenzGot[2]);
            char edh = (char)0x02;
            // The position text is the fixed "xyzr" record prefixed with a control character. It
            // is stored with true, and CommandPan then reads the move back from DgsMng.
            string position_text = edh + diffenz_text;
            DgsMng.Comms_StorePan(position_text, true);

            CommandPan();
            ViewRefresh();
        }
        public void CommandAndroidDevicePanDGS(long diffe, long diffn, long diffz)
        {

            // Acts only when DgsMng exists and IsKeyboardArrowShift is set; otherwise the call
            // does nothing.
            if (DgsMng != null && App.IsKeyboardArrowShift)
            {

                if (!DcmMng.DGS.IsDGSMill)
                {
                    // On a non-mill machine the z difference is folded into east, so e 4 and z 2
                    // send east 6, with z still 2.
                    diffe += diffz;
                }
                string diffenz_text = String.Format("xyzr,{0},{1},{2},800,0,0,0,0", diffe, diffn, diffz);
                char edh = (char)0x02;
                string position_text = edh + diffenz_text;
                DgsMng.Comms_StorePan(position_text, false);
                // Instead of panning directly, this posts the Console.Pan command with a value of
                // 5 so the stored text is processed later.
                PostCommand("Console.Pan", 5);
            }
        }


        /// <summary>
        /// data[1] carries the position text. The result is true when Comms_StorePan reports a
        /// change or the comms read is not complete, telling the caller to redraw.
        /// </summary>
        public bool CommandStorePan(string[] data)
        {
            if (DgsMng != null && data.Length > 1 && data[1] != null)
            {
                LedOnOff(true);
                bool redrawRequired = false;
                if (DgsMng.Comms_StorePan(data[1], false) || !App.Comms.IsDataReadComplete)
                {
                    redrawRequired = true;
                }
                // The machine DAC id is copied to the profile only while settings are active and
                // the id is set.
                if (DgsMng.IsSettingsActive && DgsMng.IsDACIdSet)
                {
                    ProfileMng.MachineDACId = DgsMng.DACId;
                }
                return redrawRequired;
            }
            else
            {
                // Without usable data the LED is switched off only when USB comms are closed; the
                // result is false either way.
                if (DgsMng != null && !DgsMng.DgsUSBMng.CommsOpen)
                {
                    LedOnOff(false);
                }
                return false;
            }
        }

        /// <summary>
        /// Starting a pan optionally unselects everything, sets PanningByMouse, closes the selected
        /// tool and selects the pan console button. Stopping acts only if a mouse pan was active,
        /// and only then returns true.
        /// </summary>
        public bool CommandMousePan(bool startPan, bool unselectall)
        {
            if (startPan)
            {
                if (unselectall)
                {
                    LayerMng.UnSelectAll();
                }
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
                    {
                        SelectConsoleButton("Menu.400.452", false);
                    }
                    DcmMng.PanEnd(true, false);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Panning to mcd.MChead happens only when panStartNow accepts the move. Setting the ticks,
        /// resetting the DGS pan and requesting a mouse refresh happen even when mcd is null.
        /// </summary>
        public void CommandPan(long[] diffenz)
        {
            if (mcd != null)
            {
                if (panStartNow(diffenz, false))
                {
                    DcmMng.PanToTargetPoint(mcd.MChead);
                }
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
        /// Pulls tick differences from comms in DaqOrder. On a read, redraw comes from panStartNow,
        /// which falls back to RedrawRequiredRPM when the move is not accepted.
        /// </summary>
        public void CommandPan(bool force)
        {
            if (DgsMng == null)
            {
                return;
            }
            long[] diffenz = new long[3];
            bool redraw = false;
            if (DgsMng.Comms_StartPan(diffenz, App.PgmSet.DaqOrder))
            {
                App.Comms.SetTicks(diffenz);  
                redraw = panStartNow(diffenz, DgsMng.DgsUSBMng.RedrawRequiredRPM);
            }
            // IsForcedDraw may turn force on. A non-forced call restarts the command with false,
            // and nothing more happens when the draw mouse is in use.
            force = DcmMng.PaintMng.IsForcedDraw(force);

            if (force)
            {
                redraw = true;
            }
            else
            {
                CommandReStart(false);
            }

            if (!DgsMng.IsDrawMouseInUse || force)
            {
                // With nothing to redraw the method returns, refreshing only when forced.
                // Otherwise both in-progress flags are cleared before the view pans to MChead and
                // refreshes.
                if (!redraw)
                {
                    if (force)
                    {
                        SetRedrawAndMouseRefresh();
                    }
                    return;
                }
                else
                {
                    DcmMng.PanMng.PanningInProgressMouseorCutter = false;
                    DcmMng.PanMng.PanningDGSCutInProgress = false;
                }
                if (mcd != null && !DgsMng.IsDrawMouseInUse)
                {
                    DcmMng.PanToTargetPoint(mcd.MChead);
                }
                SetRedrawAndMouseRefresh();
                // The Serial toggle event follows every pan that leads to a redraw on this path.
                DgsMng.ToggleEvent(this, "Serial");
            }
        }



        /// <summary>
        /// Both refresh flags are set first, then one of three paths runs. If StopSleeping returns
        /// true, the long press is processed. If a complete view paint is allowed, a redraw runs
        /// now (except in DRO mode) and a message chosen by DRO mode is sent. Otherwise a
        /// Redraw.All.Pan.1 command is posted after 100.
        /// </summary>
        public void SetRedrawAndMouseRefresh()
        {
            ViewRefreshRequired = true;
            MouseRefreshRequired = true;
            bool trip2 = false;
            if (DcmMng.StopSleeping())
            {
                ProcessLongPress();
            }
            else if (DcmMng.PaintMng.IsCompleteViewPaintAllowed)
            {
                if (!DgsMng.IsDROMode())
                {
                    DcmMng.PaintMng.SetReDrawAllNow(false);
                }
                SendMessage(DgsMng.IsDROMode() ? 52775 : 52774);
            }
            else
            {
                trip2 = true;
            }
            if (trip2)
            {
                PostCommand("Redraw.All.Pan.1", 100);
            }
        }
        private bool panStartNow(long[] diffenz, bool rpmChange)
        {
            try
            {
                bool overDistLimit = false;
                // On a lathe the x move is the sum of the first and third differences, so {10, 0,
                // 4} gives x 14. The move is accepted when the readouts change or the distance
                // limit is exceeded.
                if (DgsMng.SetReadoutMoveValues(DcmMng.SetPanExpectedPosition(DcmMng.DGS.IsDGSLathe ? (diffenz[0] + diffenz[2]) : diffenz[0], diffenz[1], diffenz[2], DcmMng.DGS.absoluteTicks, ref overDistLimit)) || overDistLimit)
                {
                    // An accepted move adds the screen distance panned and clears sleeping before
                    // returning true.
                    DgsMng.AddDistancePanned(DcmMng.DistancePannedScreen);
                    DcmMng.SetSleeping(false);
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                ThrowException(ex, true);
            }
            // When the move is refused, or an exception was reported, the result is the caller's
            // rpmChange value.
            return rpmChange;
        }
        /// <summary>
        /// Logs the message to the job log, then passes the exception to the program's
        /// unhandled-exception handler with true.
        /// </summary>
        public void ThrowException(System.Exception ex, bool quiet)
        {
            JobLogMng.WriteLine(true, "Function Error: " + ex.Message);
            DrawTools.App.ProgramException.UnhandledException(ex, true);
        }
        /// <summary>
        /// Resets the next world point and rescales the view with a fresh ZoomAttributes instance.
        /// </summary>
        public void PanRedrawAtFinalLocation()
        {
            DcmMng.SetNextWorldPoint(0, true, 0, 0);
            ZoomAttributes attrs = new ZoomAttributes();
            ScaleDrawArea(attrs);
        }

        /// <summary>
        /// While shift panning, any held modifier key ends the pan. When not shift panning, the
        /// timer stops itself.
        /// </summary>
        private void DrawAreaControl_PanTimerTick(object sender, EventArgs e)
        {
            if (DcmMng.ShiftPanning)
            {
                if (GetModifierKeys() != KeyMapEx.ModifierKey.NoMask)
                {
                    PanEnd();
                }
            }
            else
            {
                DcmMng.PanTimerManual.Stop();
            }
        }
        /// <summary>
        /// Acts only while a mouse or cutter pan is in progress. With DGS drawing and the DGS mouse
        /// in use it deselects the pan button; otherwise it fits the screen ratio to the job
        /// extents. Either way it requests a full redraw.
        /// </summary>
        private void PanEnd()
        {
            if (DcmMng.PanMng.PanningInProgressMouseorCutter)
            {
                DcmMng.PanEnd();
                if (IsDgs && DgsMng.IsDrawActive && DcmMng.IsDGSMouseInUse)
                {
                    SelectConsoleButton("Menu.400.452", false);
                }
                else
                {
                    DcmMng.ScreenRatio(MCDMng.JobExtents);
                }
                DcmMng.RequestReDrawAllNow();
            }
        }

        /// <summary>
        /// Both overloads return early unless IsDGSMeltaDexOnly is set; the parameterless one
        /// updates with false.
        /// </summary>
        public void SetSquareCodes()
        {
            if (!App.IsDGSMeltaDexOnly)
            {
                return;
            }
            SetSquareCodes(false);
        }
        public void SetSquareCodes(bool updateAll)
        {
            if (!App.IsDGSMeltaDexOnly)
            {
                return;
            }

            DrawingMng.SetSquareCodesAndResetZero(this, updateAll);
        }

        /// <summary>
        /// On a mill the four listed menu commands are refused with a balloon and return false. Any
        /// other command toggles on a background task, so true means the task started, not that the
        /// toggle or config save succeeded.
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
                        ShowBalloon("DGS.Function.Locked");
                        return false;
                }
            }
            Task task = new Task(() =>
            {
                DcmMng.ToggleDGSSetting(command, this);
                if (App.IsErrorSet)
                {
                    // If the toggle leaves an error set, the errors are logged and cleared, and
                    // the config is deleted and restored.
                    App.LogAndClearErrors("Save to Config Error:");
                    DeleteConfigAndRestore();
                }

            });
            task.Start();
            return true;
        }

        public void ToggleEvent(string command)
        {
            // Serial and Cutter events may first apply a cutter mandrel scale change and post a
            // rebuild. Every command is then forwarded to DgsMng.ToggleEvent.
            if (command == "Serial" || command == "Cutter")
            {
                if (DgsMng.IsCutDrawTrace() && IsConsoleAvailable)
                {
                    if (DgsMng.SetCutterMandrelScaleChange(this, DcmMng.GetScaleActual()))
                    {
                        PostCommandRebuild(true);
                    }
                }
            }
            DgsMng.ToggleEvent(this, command);
        }

        /// <summary>
        /// Records the last tool offset from the expected X ticks, then zeros using
        /// SaveCoordinatePosInTicks. SetMandrelPointTicks must have run first to fill that value.
        /// </summary>
        public void SetMandrelRefZPoint(string command, LatheAxis axis, bool refTool)
        {
            DgsMng.DgsToolMng.SetLastOffsetToolCoords(DcmMng.PanMng.GetMandrelExpPosTicks_X(), 0, axis, true, true);

            SetMandrelRefPointZero(command, 0, SaveCoordinatePosInTicks, axis, refTool);
        }

        /// <summary>
        /// The z axis saves the expected Y ticks; every other axis saves the expected X ticks.
        /// </summary>
        public void SetMandrelPointTicks(string command, LatheAxis axis)
        {
            SaveCoordinatePosInTicks = axis == LatheAxis.z
                ? DcmMng.PanMng.GetMandrelExpPosTicks_Y()
                : DcmMng.PanMng.GetMandrelExpPosTicks_X();
        }

        public void SetMandrelRefPointZero(string command, double enteredCoord, int freezeOnAxis, LatheAxis axis, bool refTool)
        {
            if (axis == LatheAxis.z)
            {
                // The z coordinate is negated before use, so an entered 2.5 becomes -2.5.
                enteredCoord *= -1;
            }
            DgsMng.SetToolOffset(this, command, enteredCoord, freezeOnAxis, axis, refTool);

            if (refTool)
            {
                if (axis == LatheAxis.x)
                {
                    // For a reference tool on x, the X mandrel reference is zeroed through the
                    // overload whose ResetComms is false.
                    SetMandrelRefPointZero(command, true, false, false, false);
                }
                else
                {
                    double finalCoord = enteredCoord;
                    // On z, the ticks moved since the freeze are turned into distance and added.
                    // For example current 1010 and frozen 1000 give 10 ticks of z distance added
                    // to -2.5.
                    int BacklashSensor = DcmMng.PanMng.GetMandrelExpPosTicks_Y() - freezeOnAxis;
                    if (BacklashSensor != 0)
                    {
                        finalCoord += DcmMng.PanMng.GetDistance(LatheAxis.z, BacklashSensor);
                    }
                    SetMandrelTargetPoint(finalCoord, LatheAxis.z);
                }
            }
        }

        /// <summary>
        /// Zeros the chosen readout values, deselects the command's console button, refreshes the
        /// view and sends clear.serial.idle.
        /// </summary>
        public void SetRelativeRefPointZero(string command, bool zeroX, bool zeroY, bool zeroZ)
        {
            if (zeroX)
            {
                DgsMng.DGSReadoutQDX = 0;
            }
            if (zeroY)
            {
                DgsMng.DGSReadoutQDY = 0;
            }
            if (zeroZ)
            {
                DgsMng.DGSReadoutQDZ = 0;
            }
            SelectConsoleButton(command, false);
            ViewRefresh();
            SendCommandMessage("clear.serial.idle");
        }
        public void SetMandrelRefPointZero(string command, bool zeroX, bool zeroY, bool zeroZ)
        {
            SetMandrelRefPointZero(command, zeroX, zeroY, zeroZ, false);
        }

        public void SetMandrelRefPointZero(string command, bool zeroX, bool zeroY, bool zeroZ, bool ResetComms)
        {
            // The read-only check, which receives the command by reference, runs only for a
            // non-empty command. SetMandrelTargetPoint passes an empty command to skip it.
            if (!string.IsNullOrEmpty(command))
            {
                if (IsDGSReadoutReadonly(ref command))
                {
                    return;
                }
            }
            DcmMng.ResetMandrelReferencePoint(zeroX, zeroY, zeroZ, ResetComms);

            // Resetting comms zeros the comms ticks instead of clearing the tool key, refreshing
            // and sending clear.serial.idle.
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
        /// Restores the target point from the backup, if one is set, and reapplies the x, z and y
        /// values in that order. The menu is ended either way.
        /// </summary>
        public void SetMandrelTargetPointRestore()
        {
            if (DcmMng.PanMng.IsTargetPointBackupSet())
            {
                DcmMng.PanMng.SetNewTargetPointFromBackup();
                SetMandrelTargetPoint(DcmMng.PanMng.GetTargetPointBackup(LatheAxis.x), LatheAxis.x);
                SetMandrelTargetPoint(DcmMng.PanMng.GetTargetPointBackup(LatheAxis.z), LatheAxis.z);
                SetMandrelTargetPoint(DcmMng.PanMng.GetTargetPointBackup(LatheAxis.y), LatheAxis.y);
            }
            DgsMng.EndNewMenu(this);
        }

        public void SetMandrelTargetPoint(double shift, LatheAxis axis)
        {
            SetMandrelTargetPoint(shift, (int)axis, false);
        }
        public void SetMandrelTargetPoint(double shift, Axis axis)
        {
            SetMandrelTargetPoint(shift, (int)axis, false);
        }

        /// <summary>
        /// The shift goes into the slot matching the axis number: 1 east, 2 north, 3 zed. Any other
        /// number does nothing.
        /// </summary>
        public void SetMandrelTargetPoint(double shift, int axis, bool ResetComms)
        {
            switch (axis)
            {
                case 1:
                    SetMandrelTargetPoint(shift, 0, 0, axis, ResetComms);
                    break;
                case 2:
                    SetMandrelTargetPoint(0, shift, 0, axis, ResetComms);
                    break;
                case 3:
                    SetMandrelTargetPoint(0, 0, shift, axis, ResetComms);
                    break;
            }
        }
        public void SetMandrelTargetPoint(double eastShift, double northShift, double zedShift, int xyz, bool ResetComms)
        {
            bool isX = (xyz == 1);
            bool isY = (xyz == 2);
            bool isZ = (xyz == 3);
            // The selected axis reference is zeroed before the shift is applied, so the shift is
            // measured from the new zero.
            SetMandrelRefPointZero("", isX, isY, isZ, ResetComms);
            DcmMng.SetMandrelTargetPoint(eastShift, northShift, zedShift, xyz);
        }

        /// <summary>
        /// The defaults are a non-mouse point that uses the touch point.
        /// </summary>
        public PointD BackTrackMouseD(Base.Drawing.Point p)
        {
            return BackTrackMouseD(p, false, true);
        }

        public PointD BackTrackMouseD(Base.Drawing.Point p, bool ismouse, bool useTouchPoint)
        {
            return DcmMng.BackTrackMouseD(p, ismouse, useTouchPoint);
        }
        public PointI BackTrackMouse(Base.Drawing.Point p, bool ismouse, bool useTouchPoint)
        {
            return DcmMng.BackTrackMouse(p, ismouse, useTouchPoint);
        }
        /// <summary>
        /// The mouse-up variants use the touch point only while the DGS mouse is not sliding.
        /// </summary>
        public PointD BackTrackOnMouseUpD(Base.Drawing.Point p)
        {
            return BackTrackMouseD(p, true, !DcmMng.IsDGSMouseSliding());
        }
        public PointD BackTrackOnMouseUpD(Base.Drawing.Point p, bool ismouse)
        {
            return BackTrackMouseD(p, ismouse, !DcmMng.IsDGSMouseSliding());
        }
        public PointI BackTrackOnMouseUp(Base.Drawing.Point p)
        {
            return BackTrackMouse(p, true, !DcmMng.IsDGSMouseSliding());
        }

        public PointI BackTrackOnMouseUp(Base.Drawing.Point p, bool ismouse)
        {
            return BackTrackMouse(p, ismouse, !DcmMng.IsDGSMouseSliding());
        }

        public bool CommandZoomScale(ZoomAttributes attrs)
        {
            attrs.SetPointCoords(MCDMng);
            attrs.SetScale();
            attrs.SavePreviousNow = true;
            // Zooming proceeds when amount is at most 1 or the scale magnitude exceeds 0.005. For
            // example, amount 2 at scale 0.004 returns false and changes nothing.
            if (attrs.amount <= 1F || Math.Abs(DcmMng.GetScale()) > 0.005F)
            {
                DcmMng.SetNextWorldPoint(attrs);
                if (attrs.CentreNow)
                {
                    // With CentreNow set, the last touch point is moved to the screen centre.
                    DcmMng.LastScreenTouchPoint.Copy(DcmMng.GetScreenCenterPointI());
                }
                return ScaleDrawArea(attrs);
            }
            return false;
        }


        public bool ScaleDrawArea(ZoomAttributes attrs)
        {
            // Nothing can be scaled without job extents, so the method returns false.
            if (MCDMng.JobExtents == null)
            {
                return false;
            }
            // Previous extents are saved once and the flag is cleared, so later calls with the
            // same attributes do not overwrite the saved view.
            if (attrs.SavePreviousNow)
            {
                DcmMng.SavePreviousExtentsAndLastPointW(MCDMng.JobExtents);
                attrs.SavePreviousNow = false;
            }
            // Scaling runs twice: first against the device size, then against the extents alone,
            // and only the second result is returned.
            DcmMng.ScaleDrawArea(attrs, MCDMng.JobExtents, _deviceSize);
            return DcmMng.ScaleDrawArea(attrs, MCDMng.JobExtents);
        }


        public virtual void DrawArea_OnMouseDown(Object sender, MouseEventArgs e)
        {
            try
            {
                // While StopDrawing is set, the click is swallowed: a 500 ms sleep, the flag
                // reset, and no tool call.
                if (DcmMng.StopDrawing)
                {
                    Thread.Sleep(500);
                    DcmMng.StopDrawing = false;
                    return;
                }
                DcmMng.SetLastMouseDownPoint(e.Location);
                GetApp().PgmSet.ThrowException();

                bool isActive = false;
                bool isLeft = (e.Button == MouseButtons.Left);
                // In DGS mode a right button press is treated as a left press.
                if (IsDgs && e.Button == MouseButtons.Right)
                {
                    isLeft = true;
                }

                if (isLeft)
                {
                    DcmMng.LastScreenLeftMouseDownTicks = DateTime.Now.Ticks;
                    // The left click point is kept unless this is DGS with CbmMng present.
                    if (!IsDgs || CbmMng == null)
                    {
                        DcmMng.SetLastMouseDownLeftClickPoint(e.Location);
                    }
                    if (!isActive && !DcmMng.PanningByMouse)
                    {
                        ToolGetActive().OnMouseDown(this, e);
                        ViewRefresh();
                    }
                }
                else if (e.Button == MouseButtons.Right)
                {
                    DcmMng.ShiftPanning = false;
                }
                // A middle press, or any press while a mouse pan is active, starts a pan at the
                // pressed location.
                if ((mcd != null && e.Button == MouseButtons.Middle) || DcmMng.PanningByMouse)
                {
                    DcmMng.PanStart(e.Location.X, e.Location.Y, false, mcd);
                }
            }
            catch (System.Exception ex)
            {
                App.UnhandledException(ex);
            }
        }

        public virtual void DrawArea_OnMouseMove(Object sender, MouseEventArgs e, bool touchThread)
        {
            // True when no modifier key is held.
            bool UnSuppresssMenuInfo = (GetModifierKeys() == KeyMapEx.ModifierKey.NoMask);

            try
            {
                // Every button except left updates the touch state.
                if (e.Button != MouseButtons.Left)
                {
                    DcmMng.SetTouch(e.Location, true, GetModifierKeys(), e.IsMouseDown);
                }
                if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Middle || e.Button == MouseButtons.None)
                {
                    if (e.Button == MouseButtons.None && UnSuppresssMenuInfo && !DcmMng.ShiftPanning)
                    {
                        if (mcd != null && App.PgmSet.GetGeneralSettings.KeyShiftPan)
                        {
                            DcmMng.PanStart(e.Location.X, e.Location.Y, true, mcd);
                        }
                    }
                    else if (e.Button == MouseButtons.None && UnSuppresssMenuInfo && DcmMng.ShiftPanning || (e.Button == MouseButtons.Middle || (e.Button == MouseButtons.Left && DcmMng.PanningByMouse)))
                    {
                        if (mcd != null)
                        {
                            if (DcmMng.PanControl(e.Location.X, e.Location.Y, mcd))
                            {
                                ReDrawAllSmall("pan");
                            }
                        }
                    }
                    else if (DcmMng.ShiftPanning && e.Button == MouseButtons.None && !UnSuppresssMenuInfo)
                    {
                        PanEnd();
                    }
                    else
                    {
                        ToolGetActive(true).OnMouseMove(this, e);
                    }
                }
                else
                {
                    SetCursor(false);
                }
                if (DcmMng.PanningByMouse && DcmMng.PanMng.PanningInProgressMouseorCutter)
                {
                    SetCursorHand();
                }

            }
            catch (System.Exception ex)
            {
                JobLogMng.WriteLine(true, "Function Error: " + ex.Message);
                DrawTools.App.ProgramException.UnhandledException(ex, true);
            }

            // Both of these positions are recorded even after an exception in the handling above.
            if (e.Button == MouseButtons.Left)
            {
                DcmMng.SetLastMouseDownMove(e.Location.X, e.Location.Y);
            }
            DcmMng.LastMoveScreenTouchPoint = new PointI(e.Location.X, e.Location.Y);
        }

        public virtual void DrawArea_OnMouseUp(Object sender, MouseEventArgs e)
        {
            // Panning and modifier state are captured before any handler can change them.
            bool suppressNextMouseUp = DcmMng.SuppressNextMouseUp;
            bool CTRLorSHIFTPanning = false;
            KeyMapEx.ModifierKey modifierKey = GetModifierKeys();
            bool ShiftSplineSmooth = (modifierKey == KeyMapEx.ModifierKey.ShiftMask);
            bool panningByMouse = DcmMng.PanningByMouse;
            try
            {
                SetDGSMouseTemporaryUse(false);
                //When using drag and drop with the mouse down is left as true - need to reset to false now
                if ((e.Button == MouseButtons.Left && DcmMng.PanningByMouse && panningByMouse) || e.Button == MouseButtons.Middle)
                {
                    PanEnd();
                    ZoomPanClearDGS();
                    ToolSetFocusOnRefresh(true);
                }
                else if (e.Button == MouseButtons.Left)
                {
                    // Shift with a non-pointer tool whose control key is not in use makes the
                    // release act as a selection plus double click.
                    if (ShiftSplineSmooth && ToolGetActive().GetType() != typeof(ToolPointer) && !ToolGetActive().ControlKeyInUse)
                    {
                        CTRLorSHIFTPanning = true;
                    }

                    // A DGS release inside the last console button rectangle only clears that
                    // rectangle.
                    if (IsDgs && DcmMng.IsPointInLastConsoleButtonRectangle(e.Location.X, e.Location.Y))
                    {
                        DcmMng.ClearLastConsoleButtonRectangle();
                    }
                    else
                    {
                        DcmMng.SetTouch(e.Location, true, GetModifierKeys(), e.IsMouseDown);
                        if (!CTRLorSHIFTPanning)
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
                }
                else if (e.Button == MouseButtons.Right)
                {
                    // A right release opens the active tool's context action.
                    ToolGetActive().OnMouseContext(this, e);
                }
            }
            catch (System.Exception ex)
            {
                JobLogMng.WriteLine(true, "Function Error: " + ex.Message);
                DrawTools.App.ProgramException.UnhandledException(ex, true);
            }
        }

        public virtual void DrawArea_OnMouseDoubleClick(Object sender, MouseEventArgs e)
        {
            // Double clicks are ignored in DGS mode. A left double click sets MouseDouble before
            // being forwarded to the tool.
            if (IsDgs)
            {
                return;
            }
            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    DcmMng.SnapMng.MouseDouble = true;
                    ToolGetActive().OnMouseDoubleClick(this, e);
                }
            }
            catch (System.Exception ex)
            {
                JobLogMng.WriteLine(true, "Function Error: " + ex.Message);
                DrawTools.App.ProgramException.UnhandledException(ex, true);
            }
        }


    }
}
