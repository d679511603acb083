/*
 * A Windows Forms user control that shows three delay text boxes, four buttons and a scrolling
 * message in one group box, and lets a host program unlock or lock them. Each button click is
 * passed on through ButtonClick with the clicked button as sender. A hidden DelayTextBox, reached
 * through GetCurrentControl(4), holds "True" or "False" to record whether station changes are
 * locked. The setup button's caption is swapped between a save caption and a cancel caption kept
 * on the MCUserControl helper, and the swap only happens once SetCancelButton has filled those
 * captions.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ControlLib
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DtrSta : UserControl
    {
        /// <summary>
        /// Helper built around this control; it stores the save and cancel captions for the setup
        /// button.
        /// </summary>
        private MCUserControl UC;
        private DelayTextBox DtrSta_stationSet;
        #region Windows Form Designer generated code

        #region controls declaration
        private DelayTextBox DtrSta_textBoxA10;
        private Label DtrSta_labelA10;
        private GroupBox DtrSta_groupBoxA10;
        private Label DtrSta_labelA30;
        private DelayTextBox DtrSta_textBoxA30;
        private Label DtrSta_labelA20;
        private DelayTextBox DtrSta_textBoxA20;
        private Button DtrSta_buttonSetUp;
        private Button DtrSta_buttonCheckDistance;
        private Button DtrSta_buttonGetHeight;
        private Button DtrSta_buttonNew;
        private ScrollingText scrollingText1;
        public event EventHandler ButtonClick;
        #endregion
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public DtrSta()
        {
            InitializeComponent();
            
            UC = new MCUserControl(this);

            // The text box is never added to Controls, so it is not shown and only carries state
            // text.
            DtrSta_stationSet = new DelayTextBox();
            DtrSta_stationSet.Visible = false;
            DtrSta_stationSet.Name = "DtrSta_stationSet";
         }

        /// <summary>
        /// Maps 1, 2 and 3 to the A10, A20 and A30 boxes and 4 to the hidden state box; any other
        /// value returns null.
        /// </summary>
        public virtual Control GetCurrentControl(int ix)
        {
            Control returnValue = null;
           
            switch (ix)
            {
                case 1:
                    returnValue = DtrSta_textBoxA10;
                    break;
                case 2:
                    returnValue = DtrSta_textBoxA20;
                    break;
                case 3:
                    returnValue = DtrSta_textBoxA30;
                    break;
                case 4:
                    returnValue = DtrSta_stationSet;
                    break;               
            }
            return returnValue;
        }

        /// <summary>
        /// A null or empty message hides the scroller instead of scrolling blank text.
        /// </summary>
        public void SetScrollText(string data)
        {
            if (!String.IsNullOrEmpty(data))
            {
                scrollingText1.Visible = true;
                scrollingText1.ScrollText = data;
            }
            else
                scrollingText1.Visible = false;
        }

        /// <summary>
        /// Call this while the setup button still shows its normal caption, because that caption is
        /// saved as the save caption here.
        /// </summary>
        public void SetCancelButton(string data)
        {
            UC.SaveButtonText = DtrSta_buttonSetUp.Text;
            UC.CancelButtonText = data;
        }

        /// <summary>
        /// True only when data is the setup button's Name and the button currently shows the cancel
        /// caption.
        /// </summary>
        public bool IsCancelButton(string data)
        {
            bool returnValue = 
                data == DtrSta_buttonSetUp.Name &&
                DtrSta_buttonSetUp.Text == UC.CancelButtonText;
            return returnValue;
        }

        public void AllowFunctionsOrChanges(bool enable, bool nodevice)
        {
            // With no device, the device buttons are disabled and New and A30 are enabled whatever
            // enable is, and the setup caption is left as it is.
            if (nodevice)
            {
                DtrSta_buttonCheckDistance.Enabled = false;
                DtrSta_buttonGetHeight.Enabled = false;
                DtrSta_buttonNew.Enabled = true;
                DtrSta_textBoxA30.Enabled = true;
            }
            else
            {
                if (enable)
                {
                    if (!String.IsNullOrEmpty(UC.SaveButtonText))
                    {
                        DtrSta_buttonSetUp.Text = UC.SaveButtonText;
                    }
                }
                else
                {
                    if (!String.IsNullOrEmpty(UC.CancelButtonText))
                    {
                        DtrSta_buttonSetUp.Text = UC.CancelButtonText;
                    }
                }
                DtrSta_buttonCheckDistance.Enabled = enable;
                DtrSta_buttonGetHeight.Enabled = enable;
                DtrSta_buttonNew.Enabled = enable;
                DtrSta_textBoxA30.Enabled = enable;
            }
            AllowStationChanges(enable);
            DtrSta_textBoxA10.Enabled = enable;
            DtrSta_textBoxA20.Enabled = enable;
        }

        /// <summary>
        /// Stores the inverse of enable, so enable true writes "False" (not locked).
        /// </summary>
        public void AllowStationChanges(bool enable)
        {
            if (enable)
            {
                DtrSta_stationSet.Text = "False";
            }
            else
            {
                DtrSta_stationSet.Text = "True";
            }
            DtrSta_textBoxA10.Enabled = enable;
            DtrSta_textBoxA20.Enabled = enable;
        }

        /// <summary>
        /// Passes the original sender on, so subscribers can tell which button was clicked; nothing
        /// happens if there is no subscriber.
        /// </summary>
        private void DtrSta_Button_Click(object sender, EventArgs e)
        {
            if (ButtonClick != null)
            { 
                ButtonClick(sender, e); 
            }
        }
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.DtrSta_groupBoxA10 = new System.Windows.Forms.GroupBox();
            this.scrollingText1 = new ControlLib.ScrollingText();
            this.DtrSta_buttonGetHeight = new System.Windows.Forms.Button();
            this.DtrSta_buttonNew = new System.Windows.Forms.Button();
            this.DtrSta_buttonCheckDistance = new System.Windows.Forms.Button();
            this.DtrSta_labelA20 = new System.Windows.Forms.Label();
            this.DtrSta_buttonSetUp = new System.Windows.Forms.Button();
            this.DtrSta_textBoxA20 = new ControlLib.DelayTextBox();
            this.DtrSta_labelA30 = new System.Windows.Forms.Label();
            this.DtrSta_textBoxA30 = new ControlLib.DelayTextBox();
            this.DtrSta_labelA10 = new System.Windows.Forms.Label();
            this.DtrSta_textBoxA10 = new ControlLib.DelayTextBox();
            this.DtrSta_groupBoxA10.SuspendLayout();
            this.SuspendLayout();
            // 
            // DtrSta_groupBoxA10
            // 
            this.DtrSta_groupBoxA10.Controls.Add(this.scrollingText1);
            this.DtrSta_groupBoxA10.Controls.Add(this.DtrSta_buttonGetHeight);
            this.DtrSta_groupBoxA10.Controls.Add(this.DtrSta_buttonNew);
            this.DtrSta_groupBoxA10.Controls.Add(this.DtrSta_buttonCheckDistance);
            this.DtrSta_groupBoxA10.Controls.Add(this.DtrSta_labelA20);
            this.DtrSta_groupBoxA10.Controls.Add(this.DtrSta_buttonSetUp);
            this.DtrSta_groupBoxA10.Controls.Add(this.DtrSta_textBoxA20);
            this.DtrSta_groupBoxA10.Controls.Add(this.DtrSta_labelA30);
            this.DtrSta_groupBoxA10.Controls.Add(this.DtrSta_textBoxA30);
            this.DtrSta_groupBoxA10.Controls.Add(this.DtrSta_labelA10);
            this.DtrSta_groupBoxA10.Controls.Add(this.DtrSta_textBoxA10);
            this.DtrSta_groupBoxA10.Location = new System.Drawing.Point(0, 0);
            this.DtrSta_groupBoxA10.Name = "DtrSta_groupBoxA10";
            this.DtrSta_groupBoxA10.Size = new System.Drawing.Size(256, 223);
            this.DtrSta_groupBoxA10.TabIndex = 0;
            this.DtrSta_groupBoxA10.TabStop = false;
            this.DtrSta_groupBoxA10.Text = "A10";
            // 
            // scrollingText1
            // 
            this.scrollingText1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.scrollingText1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.scrollingText1.BorderColor = System.Drawing.Color.Transparent;
            this.scrollingText1.Cursor = System.Windows.Forms.Cursors.Default;
            this.scrollingText1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.scrollingText1.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.scrollingText1.ForegroundBrush = null;
            this.scrollingText1.Location = new System.Drawing.Point(13, 82);
            this.scrollingText1.Name = "scrollingText1";
            this.scrollingText1.ScrollDirection = ControlLib.ScrollDirection.RightToLeft;
            this.scrollingText1.ScrollText = "Text to scroll";
            this.scrollingText1.ShowBorder = false;
            this.scrollingText1.Size = new System.Drawing.Size(224, 30);
            this.scrollingText1.StopScrollOnMouseOver = true;
            this.scrollingText1.TabIndex = 0;
            this.scrollingText1.TabStop = false;
            this.scrollingText1.Text = "scrollingText1";
            this.scrollingText1.TextScrollDistance = 2;
            this.scrollingText1.TextScrollSpeed = 25;
            this.scrollingText1.VerticleTextPosition = ControlLib.VerticleTextPosition.Center;
            // 
            // DtrSta_buttonGetHeight
            // 
            this.DtrSta_buttonGetHeight.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DtrSta_buttonGetHeight.Location = new System.Drawing.Point(130, 167);
            this.DtrSta_buttonGetHeight.Name = "DtrSta_buttonGetHeight";
            this.DtrSta_buttonGetHeight.Size = new System.Drawing.Size(120, 50);
            this.DtrSta_buttonGetHeight.TabIndex = 10;
            this.DtrSta_buttonGetHeight.Text = "Get Instr. Height";
            this.DtrSta_buttonGetHeight.UseVisualStyleBackColor = true;
            this.DtrSta_buttonGetHeight.Click += new System.EventHandler(this.DtrSta_Button_Click);
            // 
            // DtrSta_buttonNew
            // 
            this.DtrSta_buttonNew.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DtrSta_buttonNew.Location = new System.Drawing.Point(7, 167);
            this.DtrSta_buttonNew.Name = "DtrSta_buttonNew";
            this.DtrSta_buttonNew.Size = new System.Drawing.Size(120, 50);
            this.DtrSta_buttonNew.TabIndex = 9;
            this.DtrSta_buttonNew.Text = "New Station";
            this.DtrSta_buttonNew.UseVisualStyleBackColor = true;
            this.DtrSta_buttonNew.Click += new System.EventHandler(this.DtrSta_Button_Click);
            // 
            // DtrSta_buttonCheckDistance
            // 
            this.DtrSta_buttonCheckDistance.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DtrSta_buttonCheckDistance.Location = new System.Drawing.Point(130, 114);
            this.DtrSta_buttonCheckDistance.Margin = new System.Windows.Forms.Padding(1);
            this.DtrSta_buttonCheckDistance.Name = "DtrSta_buttonCheckDistance";
            this.DtrSta_buttonCheckDistance.Size = new System.Drawing.Size(120, 50);
            this.DtrSta_buttonCheckDistance.TabIndex = 6;
            this.DtrSta_buttonCheckDistance.Text = "Check Distance";
            this.DtrSta_buttonCheckDistance.UseVisualStyleBackColor = true;
            this.DtrSta_buttonCheckDistance.Click += new System.EventHandler(this.DtrSta_Button_Click);
            // 
            // DtrSta_labelA20
            // 
            this.DtrSta_labelA20.AutoSize = true;
            this.DtrSta_labelA20.Location = new System.Drawing.Point(18, 37);
            this.DtrSta_labelA20.Name = "DtrSta_labelA20";
            this.DtrSta_labelA20.Size = new System.Drawing.Size(26, 13);
            this.DtrSta_labelA20.TabIndex = 5;
            this.DtrSta_labelA20.Text = "A10";
            // 
            // DtrSta_buttonSetUp
            // 
            this.DtrSta_buttonSetUp.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DtrSta_buttonSetUp.Location = new System.Drawing.Point(7, 114);
            this.DtrSta_buttonSetUp.Name = "DtrSta_buttonSetUp";
            this.DtrSta_buttonSetUp.Size = new System.Drawing.Size(120, 50);
            this.DtrSta_buttonSetUp.TabIndex = 5;
            this.DtrSta_buttonSetUp.Text = "Setup Now";
            this.DtrSta_buttonSetUp.UseVisualStyleBackColor = true;
            this.DtrSta_buttonSetUp.Click += new System.EventHandler(this.DtrSta_Button_Click);
            // 
            // DtrSta_textBoxA20
            // 
            this.DtrSta_textBoxA20.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DtrSta_textBoxA20.HideOnEnter = false;
            this.DtrSta_textBoxA20.Location = new System.Drawing.Point(121, 34);
            this.DtrSta_textBoxA20.Name = "DtrSta_textBoxA20";
            this.DtrSta_textBoxA20.Size = new System.Drawing.Size(116, 20);
            this.DtrSta_textBoxA20.TabIndex = 1;
            this.DtrSta_textBoxA20.UpperCase = false;
            // 
            // DtrSta_labelA30
            // 
            this.DtrSta_labelA30.AutoSize = true;
            this.DtrSta_labelA30.Location = new System.Drawing.Point(17, 61);
            this.DtrSta_labelA30.Name = "DtrSta_labelA30";
            this.DtrSta_labelA30.Size = new System.Drawing.Size(26, 13);
            this.DtrSta_labelA30.TabIndex = 3;
            this.DtrSta_labelA30.Text = "A10";
            // 
            // DtrSta_textBoxA30
            // 
            this.DtrSta_textBoxA30.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DtrSta_textBoxA30.HideOnEnter = false;
            this.DtrSta_textBoxA30.Location = new System.Drawing.Point(121, 58);
            this.DtrSta_textBoxA30.Name = "DtrSta_textBoxA30";
            this.DtrSta_textBoxA30.Size = new System.Drawing.Size(116, 20);
            this.DtrSta_textBoxA30.TabIndex = 2;
            this.DtrSta_textBoxA30.UpperCase = false;
            // 
            // DtrSta_labelA10
            // 
            this.DtrSta_labelA10.AutoSize = true;
            this.DtrSta_labelA10.Location = new System.Drawing.Point(17, 17);
            this.DtrSta_labelA10.Name = "DtrSta_labelA10";
            this.DtrSta_labelA10.Size = new System.Drawing.Size(26, 13);
            this.DtrSta_labelA10.TabIndex = 0;
            this.DtrSta_labelA10.Text = "A10";
            // 
            // DtrSta_textBoxA10
            // 
            this.DtrSta_textBoxA10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DtrSta_textBoxA10.HideOnEnter = false;
            this.DtrSta_textBoxA10.Location = new System.Drawing.Point(121, 11);
            this.DtrSta_textBoxA10.Name = "DtrSta_textBoxA10";
            this.DtrSta_textBoxA10.Size = new System.Drawing.Size(116, 20);
            this.DtrSta_textBoxA10.TabIndex = 0;
            this.DtrSta_textBoxA10.UpperCase = false;
            // 
            // DtrSta
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.DtrSta_groupBoxA10);
            this.Name = "DtrSta";
            this.Size = new System.Drawing.Size(259, 226);
            this.DtrSta_groupBoxA10.ResumeLayout(false);
            this.DtrSta_groupBoxA10.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}//end of namespace
