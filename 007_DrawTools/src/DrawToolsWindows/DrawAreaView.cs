/*
 * A double-buffered WinForms control that passes all its mouse, key and paint events to the
 * DrawAreaControlWindows it is given, and hosts a platform LED that shows comms status. Refresh
 * requests are ignored while AppManager reports a drawing or build lock. A full refresh clears
 * PartialViewDraw and a rectangle refresh sets it, so the paint handler can tell them apart. The
 * LED methods return early when called off the UI thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Base;
using Base.Interfaces;
using Base.Controls;
using DrawTools.App;

namespace DrawToolsWindows
{
    public class DrawAreaView : UserControl
    {
        private Led led;
        private AppManager App;
        private bool ledShow = true;
        private DrawAreaControlWindows drawArea;
        private IViewForm owner;
        private System.ComponentModel.IContainer components;

        public DrawAreaView(DrawTools.App.AppManager Appin, Base.Interfaces.IViewForm _owner, DrawAreaControlWindows _parent)
        {
            App = Appin;
            owner = _owner;
            // drawArea must be assigned before InitializeComponent, because that method subscribes
            // drawArea's handlers and would throw on a null reference.
            this.drawArea = _parent;

            InitializeComponent();

            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }


        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        protected void InitializeComponent()
        {
            this.SuspendLayout();

            this.Margin = new System.Windows.Forms.Padding( 0 );
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

            this.Name = "DrawAreaView";
            this.Size = new System.Drawing.Size(420, 403);

            this.MouseDown += new System.Windows.Forms.MouseEventHandler(drawArea.DrawArea_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(drawArea.DrawArea_MouseUp);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(drawArea.DrawArea_MouseMove);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(drawArea.DrawAreaControl_MouseDoubleClick);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(drawArea.DrawArea_KeyPress);
            this.Paint += new System.Windows.Forms.PaintEventHandler(drawArea.DrawArea_Paint);

            this.led = Platform.GetNewLed();
            this.Controls.Add((Control)led.GetObject());

            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Avoid flicker by removing paint background on control.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // do nothing.
        }

        public void ViewRefresh()
        {
            if (AppManager.IsDrawingOrBuildLocked() == false)
            {
                drawArea.PartialViewDraw = false;
                Invalidate();
                Update();
            }
        }

        public void ViewRefresh(int x, int y, int x1, int y1)
        {
            if (AppManager.IsDrawingOrBuildLocked() == false)
            {
                drawArea.PartialViewDraw = true;
                // The Rectangle constructor takes x, y, width and height, so x1 and y1 are a size,
                // not a far corner.
                Invalidate( new System.Drawing.Rectangle(x, y, x1, y1));
                Update();
            }
        }

        public void SetLedErrorShown(bool show)
        {
            led.ErrorShown = show;
        }

        public void LedShowHide(bool show, int pos)
        {
		    if (InvokeRequired)
                return;
            // Without comms, neither the LED nor ledShow changes.
            if (App.IsUsingComms == false)
                return;

            if (led.IsVisible() == false)
            {
                // The position is set only when a hidden LED is being shown. pos 1 gives an offset
                // of 300 and any other value gives 320. With a console scale of 2 and pos 1, the
                // LED sits 600 right of ViewStart.X and 52 below ViewStart.Y.
                if (show == true)
                    led.SetLocation(drawArea.DcmMng.ViewStart.X + ((pos == 1) ? 300 : 320) * (float)drawArea.DcmMng.ConsoleScale.X, drawArea.DcmMng.ViewStart.Y + 26 * (float)drawArea.DcmMng.ConsoleScale.Y);
            }

            if (show == true)
            {
                led.SetVisible(true);
                led.SetVisibleDelayTicks= 1;
            }
            else
            {
                led.SetVisible(false);
            }
            // LedOnOff reads ledShow, so delayed visibility is armed only when the last request
            // was to show.
            ledShow = show;
        }

        public bool LedError(bool force)
        {
            if (InvokeRequired)
                return false;

            // The non-short-circuit | evaluates force every time. A comms error turns the LED red
            // and returns true; otherwise the shown flag and stored comms error are cleared.
            if( (led.IsVisible() || led.ErrorShown == false) | force)
            {
                if (App.Comms.IsCommsInError)
                {
                    LedOnOff(false);
                    return true;
                }
                led.ErrorShown = false;
                App.PgmSet.GetToolSettings.ClearCommsError();
            }
            return false;
        }

        public void LedOnOff(bool Green)
        {
            if (InvokeRequired)
                return;

            if (ledShow == true)
                led.SetVisibleOnDelayExpiry();
            if (Green)
            {
                // Turning green also asks comms for an immediate read.
                App.Comms.SetReadNow();
                led.SetGreen();
            }
            else
            {
                led.SetRed();
            }
        }

        public bool IsLedVisible()
        {
            return(led.IsVisible());
        }

        public void LedPaint(object sender, EventArgs args)
        {
            led.OnPaint(sender, args);
        }
    }
}
