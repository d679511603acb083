/*
 * Adapts the platform-neutral drawing area to Windows Forms. It turns Windows mouse and key events
 * into the Base types and passes them to the inherited DrawArea_On* handlers. It paints the
 * document, or while a pause is active it paints a clear screen with a drifting clock or a wait
 * animation. All view operations (size, cursor, capture, refresh) go through the DrawAreaView
 * created in the constructor, and refreshes are marshalled to the UI thread when needed. Printing
 * renders each page either straight to the printer Graphics or, for PDF output, into a bitmap
 * handed to the print manager.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Base;
using Base.Drawing;
using Base.Images;
using Base.Interfaces;
using DrawTools;
using DrawTools.App;
using ControlBase;
using ControlBase.CaldeLin;
using System.Reflection;
using CommonSettings;

namespace DrawToolsWindows
{
    public class DrawAreaControlWindows : DrawAreaControl
    {
        /// <summary>
        /// The view has to exist before the remaining calls, because LedOnOff, LedShowHide and
        /// SetLocationAndSize all reach it through drawAreaView or GetView. The initial 10x10 size
        /// also sets lastSleepPos to (5, -95).
        /// </summary>
        public DrawAreaControlWindows(AppManager Appin, IViewForm owner, ToolManager toolMngIn, PostManager PostMngIn)
            : base(Appin, owner, toolMngIn,PostMngIn)
        {
            drawAreaView = new DrawAreaView(Appin, owner, this);
            LedOnOff(true);
            LedShowHide(false);
            SetLocationAndSize(0,0,10,10);
        }

        #region event forwarders
        public void DrawArea_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            Base.Drawing.MouseEventArgs MouseENew = Platform.GetMouseEventArgs(e);
            DrawArea_OnMouseDown(sender, MouseENew);
        }

        public void DrawArea_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            Base.Drawing.MouseEventArgs MouseENew = Platform.GetMouseEventArgs(e);
            DrawArea_OnMouseMove(sender, MouseENew, true);
        }

        public void DrawArea_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            Base.Drawing.MouseEventArgs MouseENew = Platform.GetMouseEventArgs(e);
            DrawArea_OnMouseUp(sender, MouseENew);
        }

        public void DrawAreaControl_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            Base.Drawing.MouseEventArgs MouseENew = Platform.GetMouseEventArgs(e);
            DrawArea_OnMouseDoubleClick(sender, MouseENew);
        }

        /// <summary>
        /// Modifier keys are read at the moment of the key press through GetModifierKeys, so a
        /// combination such as Ctrl+Shift arrives as Base.Keys.None.
        /// </summary>
        public void DrawArea_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            Base.Keys modifierKeys = GetModifierKeys();
            char keyCharIn = e.KeyChar;
            DrawArea_OnKeyPress(sender, modifierKeys, keyCharIn);
        }

        /// <summary>
        /// Anchor for the pause clock, which SetLocationAndSize sets to the centre of the area, 100
        /// pixels up.
        /// </summary>
        private System.Drawing.Point lastSleepPos = new System.Drawing.Point();
        /// <summary>
        /// Wait animation, built on first use and kept for later paints. Its position is fixed from
        /// the client size at the time it is built.
        /// </summary>
        private BitmapObjectGif waitBitmap;
        private DrawAreaView drawAreaView;
        private Random rnd = new Random();
        public void DrawArea_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // The Graphics belongs to the paint event, so the wrapper is marked not disposable and
            // leaves it to its owner.
            GraphicsObject gIn = Platform.GetGraphics(e.Graphics, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.PlatformGraphics));
            gIn.IsDisposable = false;
            try
            {
                if (!DcmMng.PaintMng.IsAnyPauseActive)
                {
                    DrawArea_OnPaint(sender, gIn);
                }
                else
                {
                    DrawingToolsEx.DrawClear(gIn, App.PgmSet.GetColourSettings.GetBaseColor(MCColor.BrushColor));
                }
                // The overlays below are drawn only for these two application modes. In other
                // modes a pause leaves just the cleared background.
                if (App.IsDGS || App.IsDGSValronia)
                {
                    if (DcmMng.PaintMng.IsAnyPauseActive)
                    {
                        string clockText = DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToShortTimeString();

                        // Both offsets fall in 1..199. For an 800x600 area the anchor is (400,
                        // 200); at second 10 the base point is (360, 240), so the text starts
                        // somewhere between x 161..359 and y 41..239. The clock therefore drifts
                        // diagonally each minute and jumps on every paint.
                        int randomInt1 = rnd.Next(1, 200);
                        int randomInt2 = rnd.Next(1, 200);
                        System.Drawing.Point ShowHim = new System.Drawing.Point(lastSleepPos.X - DateTime.Now.Second * 4,lastSleepPos.Y + DateTime.Now.Second * 4);
                        gIn.SetAlignmentAndScale("", ShowHim.X - randomInt1, ShowHim.Y - randomInt2, 1, 1);
                        gIn.DrawText(clockText, new int[] { 225, 225, 205 }, "arial",20,false);
                        // The refresh command is posted again so the clock keeps repainting for as
                        // long as the pause lasts.
                        DcmMng.PaintMng.ReBuildBitmapsRequested = false;
                        PostCommand("Redraw.Refresh.Center.Only", 5000);
                    }
                    else if (DcmMng.PaintMng.IsLoadingPause)
                    {
                        if (waitBitmap == null)
                        {
                            // Frames are loaded from embedded resources whose names carry a
                            // two-digit index, so frame 5 is read from "...wait_frame_005.bmp".
                            int cnt = 24;
                            waitBitmap = new BitmapObjectGif(cnt);
                            System.Reflection.Assembly aptAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                            for (int i = 0; i < cnt; i++)
                            {
                                waitBitmap.LoadFrame(aptAssembly.GetManifestResourceStream("DrawToolsWindows.Resources.images.wait.wait_frame_0" + i.ToString("00") + ".bmp"), i);
                            }
                            waitBitmap.SetPosition(GetClientSize());
                        }
                        gIn.DrawImage(waitBitmap, waitBitmap.X, waitBitmap.Y, waitBitmap.Width, waitBitmap.Height, true);
                        int TextX, TextY;
                        TextX = 0;
                        TextY = 0;
                        string mess = DcmMng.PaintMng.GetFirstWaitMessage();
                        int messageLine = 0;
                        // The pause manager hands out messages one at a time until it returns
                        // null. The first line is shifted left by half the animation width from
                        // the graphics object's current position. Each later line keeps posX and
                        // moves posY down by 25 scaled pixels.
                        while (mess != null)
                        {
                            if (messageLine == 0)
                            {
                                TextX = gIn.posX - waitBitmap.Width / 2;
                                TextY = gIn.posY;
                            }
                            else
                            {
                                TextX = gIn.posX;
                                gIn.posY = gIn.posY + DcmMng.GetScaledPixels(25);
                                TextY = gIn.posY;
                            }
                            gIn.SetAlignmentAndScale("",TextX, TextY, 1, 1);
                            gIn.DrawText(mess, new int[] { 225, 225, 205 },"arial", 12, false);
                            ++messageLine;
                            mess = DcmMng.PaintMng.GetWaitMessage();
                        }
                        DcmMng.PaintMng.ReBuildBitmapsRequested = false;
                        // Posting the refresh command again keeps the wait animation repainting
                        // while loading continues.
                        PostCommand("Redraw.Refresh.Center.Only", 40);
                    }
                }
            }
            catch(Exception p)
            {
                // A paint failure is reported rather than thrown, so the Windows paint event never
                // sees the exception.
                ProgramException.UnhandledException(p, false);
            }
        }
        




        #endregion
        #region interface functions

        #region windows backward compatibility
        public override object GetView()
        {
            return drawAreaView  ;
        }
        /// <summary>
        /// The answer comes from the view control, so the UI thread that created the view decides
        /// whether Invoke is needed.
        /// </summary>
        public override bool ViewInvokeRequired()
        {
            Control VC = (Control)GetView();
            return VC.InvokeRequired;
        }
        public override void ViewBringToFront()
        {
            Owner.SendCommand(CommandStrings.Refresh);
        }
        public override void ViewRefresh(int x,int y,int x1,int y1)
        {
            // Until both managers exist there is nothing to draw, so an early refresh does
            // nothing.
            if (this.LayerMng == null||this.DcmMng == null)
            {
                return;
            }
            Control VC = (Control)GetView();
            DrawAreaView AV = (DrawAreaView)GetView();


            // Invoke is synchronous: the calling thread waits until the UI thread has finished the
            // refresh.
            if (VC.InvokeRequired)
            {
                VC.Invoke(new DelegateCrossThread(AV.ViewRefresh), new object[] { x, y, x1, y1});
                return;
            }
            AV.ViewRefresh(x, y, x1, y1);
        } 
        public override void ViewRefresh()
        {
            if (this.LayerMng == null || this.DcmMng == null)
            {
                return;
            }
            DrawAreaView AV = (DrawAreaView)GetView();
            base.ViewRefresh();
            Control VC = (Control)GetView();
            bool InvokeNeeded = VC.InvokeRequired;
            // Both pending-refresh flags are cleared before the view refresh runs, on either
            // thread.
            ViewRefreshRequired = false;
            MouseRefreshRequired = false;
            if (InvokeNeeded)
            {
                VC.Invoke(new DelegateCrossThread(AV.ViewRefresh));
                return;
            }
            AV.ViewRefresh();
        }
        #endregion // windws backw compatibility
        /// <summary>
        /// Only an exact single modifier is mapped, with Alt reported as Menu. Combinations and no
        /// modifier give Keys.None.
        /// </summary>
        public override Base.Keys GetModifierKeys()
        {
            Base.Keys keyspressed = Base.Keys.None;
            if (Control.ModifierKeys == System.Windows.Forms.Keys.Control)
            {
                keyspressed = Base.Keys.Control;
            }
            else if (Control.ModifierKeys == System.Windows.Forms.Keys.Shift)
            {
                keyspressed = Base.Keys.Shift;
            }
           else if (Control.ModifierKeys == System.Windows.Forms.Keys.Alt) // alt
            {
                keyspressed = Base.Keys.Menu;
            }
            return keyspressed;
        }

        /// <summary>
        /// This is the control's outer size. GetClientSize below excludes borders and is the size
        /// used to place the wait animation.
        /// </summary>
        public override Base.Drawing.Size GetDeviceViewSize()
        {
            Control VC = (Control)GetView();
            return new Base.Drawing.Size(VC.Size.Width,VC.Size.Height);
        }

        public override Base.Drawing.Point GetLocation()
        {
            Control VC = (Control)GetView();
            return new Base.Drawing.Point(VC.Location.X, VC.Location.Y);
        }

        public override Base.Drawing.Size GetClientSize()
        {
            Control VC = (Control)GetView();
            return new Base.Drawing.Size(VC.ClientSize.Width, VC.ClientSize.Height);
        }

        public override GraphicsObject CreateGraphicsObject()
        {
            Control drawControl = (Control)GetView();
            return Platform.GetGraphics(drawControl, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.PlatformGraphics));
        }

        public override void SetLocationAndSize(int x, int y, int width, int height)
        {
            Control VC = (Control)GetView();
            VC.Location = new System.Drawing.Point(x, y);
            VC.Size = new System.Drawing.Size(width, height);
            // For an 800x600 area the pause clock anchor becomes (400, 200).
            lastSleepPos.X = width / 2;
            lastSleepPos.Y = height / 2 - 100;
        }

        public override void SetCapture(bool on)
        {
            Control VC = (Control)GetView();
            VC.Capture = on;
        }

        public override void InitialisePlatform()
        {
            FormFactory = new WindowsFormFactory(this);
            MenuFactory = new WindowsMenuFactory(this);
        }

        public override void ShowCursor()
        {
            System.Windows.Forms.Cursor.Show();
        }

        /// <summary>
        /// The cursor is assigned only when it differs, so repeated mouse moves do not keep
        /// resetting it.
        /// </summary>
        public override void SetCursorHand()
        {
            Control VC = (Control)GetView();
            if (VC.Cursor != System.Windows.Forms.Cursors.Hand)
            {
                VC.Cursor = System.Windows.Forms.Cursors.Hand;
                ShowCursor();
            }
        }

        public override void SetCursorSizeAll()
        {
            Control VC = (Control)GetView();
            if (VC.Cursor != System.Windows.Forms.Cursors.SizeAll)
            {
                VC.Cursor = System.Windows.Forms.Cursors.SizeAll;
                ShowCursor();
            }
        }

        /// <summary>
        /// The control's cursor is not changed here; the method only ensures the system cursor is
        /// visible when the current cursor is Default or WaitCursor.
        /// </summary>
        public override void SetCursorFinger()
        {
            Control VC = (Control)GetView();
            if (VC.Cursor == System.Windows.Forms.Cursors.Default || VC.Cursor == System.Windows.Forms.Cursors.WaitCursor)
            {
                ShowCursor();
            }
        }


        /// <summary>
        /// Cursor restored by SetCursor(false, ...) when a busy period ends.
        /// </summary>
        private System.Windows.Forms.Cursor saveCursor = System.Windows.Forms.Cursors.Arrow;

        public override void SaveCursor()
        {
            Control VC = (Control)GetView();

            // A wait cursor is never saved, so ending a busy period cannot restore a busy cursor.
            if ((VC.Cursor != System.Windows.Forms.Cursors.WaitCursor))
            {

                if (saveCursor != VC.Cursor)
                {
                    saveCursor = VC.Cursor;
                }
                ShowCursor();
            }
        }

        /// <summary>
        /// A busy call saves the cursor and, unless an undo/redo command is running, pumps pending
        /// events, refreshes the view and pumps again. A non-busy call restores the saved cursor,
        /// but only on the UI thread.
        /// </summary>
        public override void SetCursor(bool busy, bool doEvents)
        {
            if (busy)
            {
                SaveCursor();
            }

            if (doEvents && !UndoRedoManager.IsCommandActive)
            {
                Platform.Execute(Task.DoEvents);
            }

            if (busy)
            {
                if (doEvents && !UndoRedoManager.IsCommandActive)
                {
                    ViewRefresh();

                    Platform.Execute(Task.DoEvents);
                }
            }

            else
            {
                Control VC = (Control)GetView();
                if (!VC.InvokeRequired && (VC.Cursor != saveCursor))
                {
                    VC.Cursor = saveCursor;
                }
            }
        }

        public override void SetCursor(bool lockNow)
        {
            Control VC = (Control)GetView();
            // The UI-thread check guards both branches. Off the UI thread this call does nothing.
            if (!VC.InvokeRequired)
                if (!lockNow)
                {
                    if (VC.Cursor != System.Windows.Forms.Cursors.Default)
                    {
                        System.Windows.Forms.Cursor.Hide();
                        VC.Cursor = System.Windows.Forms.Cursors.Default;
                        System.Windows.Forms.Cursor.Show();
                    }
                }
                else
                {
                    // Locking is the busy form of the two-argument overload, with event pumping
                    // requested.
                    SetCursor(lockNow, true);
                }
        }

        public override void StartPrintManager()
        {
            _printMng = new PrintManagerWindows(this);
        }


        public override void Print_PrintStart(object sender, EventArgs e)
        {
            // The Windows print event supplies PrintEventArgs, so the cast holds for calls from a
            // PrintDocument. A preview run is detected from PrintAction.
            System.Drawing.Printing.PrintEventArgs PrintE = (System.Drawing.Printing.PrintEventArgs)(object)e;
            PrintMng.Print_PrintStart(new DrawControlManager(this.App,Owner,this.NameMng),PrintE.PrintAction == System.Drawing.Printing.PrintAction.PrintToPreview);
        }

        public override void Print_PrintEnd(object sender, EventArgs e)
        {
            PrintMng.Print_PrintEnd();
            // After printing, a full reload is posted so the screen view is rebuilt.
            PostCommand(CommandStrings.ReloadAll);
        }


        public override void Print_PrintPage(object sender, EventArgs e)
        {
            System.Drawing.Printing.PrintPageEventArgs PrintPageE = (System.Drawing.Printing.PrintPageEventArgs)(object)e;
            if (App.PgmSet.GetPrinterSettings.IsPDF)
            {
                // Paper dimensions are in hundredths of an inch (hence the /100F to inches below),
                // and the landscape flag is the negation of Portrait. For 850 wide the clip is 8.5
                // inches.
                Base.Drawing.RectangleF Size = CStools.GetPaperDimensions(PrintMng.csPrint.PaperType,false,!PrintMng.csPrint.Portrait);
                using (BitmapObject bitmapObjectoI = ImageTools.GetBitmapObject(Size.Width, Size.Height,300))
                {
                    using (GraphicsObject gO = Platform.GetGraphics(bitmapObjectoI, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.PrintToPdf)))
                    {
                        // White, as paper is; the page drawn below stops short of the bitmap's
                        // last fraction of a hundredth of an inch.
                        DrawingToolsEx.PrepareGraphicsAndClear(gO, false, Base.Drawing.Color.White);
                        // Mono gives a bitmap's visible area in pixels whatever the page unit;
                        // clipped to the paper in inches, it gives the page its size.
                        ((System.Drawing.Graphics)gO.GetGraphics()).SetClip(new System.Drawing.RectangleF(0, 0, Size.Width / 100F, Size.Height / 100F));
                        PrintPageE.HasMorePages = PrintMng.Print_PrintPage(gO, Size);
                    }
                    // The bitmap is passed on only after the graphics wrapper has been disposed,
                    // so the page drawing is complete first.
                    PrintMng.PrintPDFPage(bitmapObjectoI);
                }
            }
            else
            {
                using(GraphicsObject gO = Platform.GetGraphics(PrintPageE.Graphics,GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.PrintPage)))
                {
                    // This Graphics belongs to the print event, so the wrapper must not dispose
                    // it.
                    gO.IsDisposable = false;
                    DrawingToolsEx.PrepareGraphics(gO, false);
                    Base.Drawing.RectangleF paper = CStools.GetPaperDimensions(PrintMng.csPrint.PaperType,false,!PrintMng.csPrint.Portrait);
                    // Mono gives a printer Graphics no visible area and a preview page's one not in
                    // the page unit; clipped to the paper (in inches, its unit now), both give the
                    // page its size.
                    PrintPageE.Graphics.SetClip(new System.Drawing.RectangleF(0, 0, paper.Width / 100F, paper.Height / 100F));
                    PrintPageE.HasMorePages = PrintMng.Print_PrintPage(gO, paper);
                }
            }
        }

        /// <summary>
        /// LED state is changed only when the application uses communications. Otherwise the call
        /// is ignored.
        /// </summary>
        public override void SetLedErrorShown(bool show)
        {
            if (App.IsUsingComms)
            {
                drawAreaView.SetLedErrorShown(show);
            }
        }
        public override void LedShowHide(bool show,int pos,bool CommsOpen)
        {
            if (App.IsUsingComms)
            {
                drawAreaView.LedShowHide(show, pos);
                // A shown LED is switched to the error state when communications are not open.
                if (show&&!CommsOpen)
                {
                    drawAreaView.LedError(true);
                }
            }
        }
        /// <summary>
        /// These LED calls are forwarded to the view unconditionally, without the communications
        /// check.
        /// </summary>
        public override bool LedError(bool force)
        {
            return drawAreaView.LedError(force);
        }
        public override bool IsLedVisible()
        {
            return drawAreaView.IsLedVisible();
        }
        public override void LedOnOff(bool Green)
        {
            drawAreaView.LedOnOff(Green);
        }
        public override void LedPaint(object sender, EventArgs args)
        {
            drawAreaView.LedPaint(sender,args);
        }
        #endregion
    }
}
