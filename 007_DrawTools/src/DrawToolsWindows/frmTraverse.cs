/*
 * A dialog for entering one traverse leg: a from point, a bearing, a distance and an optional
 * swing, bound to the Traverse draw tool. On load it initializes helper objects, runs the base
 * load handler, sets uppercase entry on the bearing and swing boxes and focuses the first field.
 * The switches registered in LoadSwitches drive SetSwitch, which rewrites the bearing and swing
 * labels. GetCurrentControl and GetFieldName share one numbering, 1 to 4, for the input boxes.
 * Store sends the collected data, tagged "<NewLine>", to the draw area control, and refreshes the
 * input only if the store completed.
 */
using System;  
using System.Windows.Forms;
using System.Drawing;                  //  for Point, Icon, Color
using ResourcesBase; 
using DrawTools;  
  
namespace DrawToolsWindows
{
    internal class FrmTraverse : MCModalForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonStore;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label labelFromPoint;
        private System.Windows.Forms.Label labelDistance;
        private System.Windows.Forms.Label labelBearing;
        private ControlLib.DelayTextBox textFromPoint;
        private ControlLib.DelayTextBox textDistance;
        private ControlLib.DelayTextBox textBearing;
        private ControlLib.DelayTextBox textSwing;
        private System.Windows.Forms.Label labelSwing;
        
		public FrmTraverse(
 			  DrawAreaControl drawArea
			, string help
			) : base(drawArea, help)
		{
            InitializeComponent();

			//--------------------------
            //  inputs for control    --
			//--------------------------
            ToolType = (int)DrawToolType.Traverse;
			// Both counts are 4, matching indexes 1 to 4 in GetCurrentControl and GetFieldName, so
			// adding a field means changing all three.
			ControlCountEdit = 
			ControlCountEditInitial = 4;
			//-------------------
			//  finish          --
			//-------------------
		}


        public override void MCModalForm_Load(object sender, System.EventArgs e)
        {
			//--------------------------
            //  call MCModalForm      --
			//--------------------------
			InternalFlag = true;
			// InternalFlag stays true across helper setup, the base load and the control setup
			// below, and is cleared only at the end.
			InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);

			//-------------------------
			//  initialize control   --
			//	; overall properties --
			//-------------------------
			textBearing.UpperCase = true;
			// The swing box, like the bearing box, is set to uppercase entry.
			textSwing.UpperCase = true;
			// Index 1 is the from-point box in GetCurrentControl.
			SetFocus(
				1
				);
			InternalFlag = false;
			//-------------------
			//  finish          --
			//-------------------
		}


		public override Point GetButtonStoreLocation()
		{
			return this.GetButtonStoreLocation(
				1, 
				this.buttonStore.Location
				);
		}
		

		public override void LoadSwitches()
		{
			// The three switch names must match the case labels in SetSwitch exactly.
			UpdateSwitch("10.Apply.Swing");
			UpdateSwitch("20.Radiation");
			UpdateSwitch("30.Use.Clock.BearingFrom");
			base.LoadSwitches();
		}

		public override void SetSwitch(string name, bool data)
		{
			// The base records the switch first; the cases below read the other switch with
			// GetSwitch, so the bearing label reflects both states.
			base.SetSwitch(name, data);

			//  label text from resources
			string labelText = "";

			switch(name)
			{

				//  swing on / off
				case "10.Apply.Swing":

					labelText = PDN_Resources.GetFormTextString(this.labelSwing.Name, this.Name);
					if(data)
					{
						this.labelSwing.Visible = true;
						this.textSwing.Visible = true;
						// With a resource text of "Swing" this gives "Swing (on)", then "SWING
						// (ON)" in red.
						this.labelSwing.Text = labelText + " (on)";
						this.labelSwing.Text = this.labelSwing.Text.ToUpper();
						this.labelSwing.ForeColor = Color.Red;
					}
					else
					{
						// Switching off hides the box as well as its label.
						this.labelSwing.Visible = false;
						this.textSwing.Visible = false;
					}

					break;

				//  clock bearing on / off
				case "30.Use.Clock.BearingFrom":

					labelText = PDN_Resources.GetFormTextString(this.labelBearing.Name, this.Name);
					if(data)
					{
						// The clock and radiation cases build the same text for the same pair of
						// states, e.g. clock on and radiation off gives resource text plus "
						// (Clock)".
						this.labelBearing.Text = GetSwitch("20.Radiation") ?
							"Radiation (Clock)" :
							labelText + " (Clock)";
					}
					else
					{
						this.labelBearing.Text = GetSwitch("20.Radiation") ?
							"Radiation" :
							labelText;
					}

					break;

				//  radiation on / off
				case "20.Radiation":

					labelText = PDN_Resources.GetFormTextString(this.labelBearing.Name, this.Name);
					if(data)
					{
						// Only this case changes the bearing label's colour; the clock case keeps
						// whatever colour it has.
						this.labelBearing.ForeColor = Color.Red;
						this.labelBearing.Text = GetSwitch("30.Use.Clock.BearingFrom") ?
							"Radiation (Clock)" :
							"Radiation";
					}
					else
					{
						this.labelBearing.ForeColor = Color.Black;
						this.labelBearing.Text = GetSwitch("30.Use.Clock.BearingFrom") ?
							labelText + " (Clock)" :
							labelText;
					}

					break;

			} // switch
		}
			

		#region buttons

		private void btnStore_Click(object sender, System.EventArgs e)
		{
			this.Store();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.Final();
		}

		#endregion
		
		#region overrides, virtual

		
		/// <summary>
		/// Any index outside 1 to 4 returns null.
		/// </summary>
		public override Control GetCurrentControl(int ix)
		{
			//  focus post
			Control focusPost = null;

			switch(ix)
			{

				//  1.  from point
				case 1:

					focusPost = this.textFromPoint;

					break;

				//  2.  clock bearing
				case 2:

					focusPost = this.textBearing;

					break;

				//  3.  distance
				case 3:

					focusPost = this.textDistance;

					break;

				//  4.  swing
				case 4:

					focusPost = this.textSwing;

					break;

			} // switch

			return focusPost;
		}


		/// <summary>
		/// Returns the label's current text, so a switched bearing label yields e.g. "Radiation
		/// (Clock)"; outside 1 to 4 it returns an empty string.
		/// </summary>
		public override string GetFieldName(int ix)
		{
			//  field name
			string fieldName = "";

			switch(ix)
			{

				//  1.  from point
				case 1:

					fieldName = this.labelFromPoint.Text;

					break;

				//  2.  clock bearing
				case 2:

					fieldName = this.labelBearing.Text;

					break;

				//  3.  distance
				case 3:

					fieldName = this.labelDistance.Text;

					break;
										
				//  4.  swing
				case 4:

					fieldName = this.labelSwing.Text;

					break;

			} // switch

			return fieldName;
		}


		public override bool Store()
		{
			//------------------------
			//  start               --
			//------------------------
			base.Store();
			string newLineTag = "<NewLine>";
			// GetData builds the payload around the "<NewLine>" tag, sent with WM_COPYDATA to the
			// control identified by Dac.ControlID.
			SendMessage(
				CommonSettings.Win32.WM_COPYDATA,
				GetData(newLineTag),
				this.Dac.ControlID
				);
			// Input is refreshed only after a complete store, so a failed store keeps the entered
			// values.
			if(this.StoreComplete)
			{
				this.RefreshInput(this, new System.EventArgs());
			}
			//-------------------
			//  finish          --
			//-------------------
			return StoreComplete;
		}

		#endregion


		#region Vs

		protected override void Dispose( bool disposing )
		{
			if(disposing && this.components != null)
			{
				components.Dispose();
			}

		    base.Dispose(disposing);
		}


		
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmTraverse));
			this.buttonStore = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.labelFromPoint = new System.Windows.Forms.Label();
			this.labelBearing = new System.Windows.Forms.Label();
			this.textFromPoint = new ControlLib.DelayTextBox();
			this.textBearing = new ControlLib.DelayTextBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.textSwing = new ControlLib.DelayTextBox();
			this.labelSwing = new System.Windows.Forms.Label();
			this.textDistance = new ControlLib.DelayTextBox();
			this.labelDistance = new System.Windows.Forms.Label();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonStore
			// 
			this.buttonStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonStore.Location = new System.Drawing.Point(70, 133);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new System.Drawing.Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Store";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new System.EventHandler(this.btnStore_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(154, 133);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(77, 25);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// labelFromPoint
			// 
			this.labelFromPoint.AutoSize = true;
			this.labelFromPoint.Location = new System.Drawing.Point(6, 16);
			this.labelFromPoint.Name = "labelFromPoint";
			this.labelFromPoint.Size = new System.Drawing.Size(30, 13);
			this.labelFromPoint.TabIndex = 4;
			this.labelFromPoint.Text = "From";
			// 
			// labelBearing
			// 
			this.labelBearing.AutoSize = true;
			this.labelBearing.Location = new System.Drawing.Point(6, 44);
			this.labelBearing.Name = "labelBearing";
			this.labelBearing.Size = new System.Drawing.Size(65, 13);
			this.labelBearing.TabIndex = 5;
			this.labelBearing.Text = "labelBearing";
			// 
			// textFromPoint
			// 
			this.textFromPoint.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.textFromPoint.HideOnEnter = false;
			this.textFromPoint.Location = new System.Drawing.Point(99, 13);
			this.textFromPoint.Name = "textFromPoint";
			this.textFromPoint.Size = new System.Drawing.Size(115, 20);
			this.textFromPoint.TabIndex = 0;
			this.textFromPoint.UpperCase = false;
			// 
			// textBearing
			// 
			this.textBearing.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.textBearing.HideOnEnter = false;
			this.textBearing.Location = new System.Drawing.Point(99, 41);
			this.textBearing.Name = "textBearing";
			this.textBearing.Size = new System.Drawing.Size(115, 20);
			this.textBearing.TabIndex = 1;
			this.textBearing.UpperCase = false;
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.textSwing);
			this.groupBox2.Controls.Add(this.labelSwing);
			this.groupBox2.Controls.Add(this.textDistance);
			this.groupBox2.Controls.Add(this.labelDistance);
			this.groupBox2.Controls.Add(this.textBearing);
			this.groupBox2.Controls.Add(this.textFromPoint);
			this.groupBox2.Controls.Add(this.labelBearing);
			this.groupBox2.Controls.Add(this.labelFromPoint);
			this.groupBox2.Location = new System.Drawing.Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(231, 130);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			// 
			// textSwing
			// 
			this.textSwing.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.textSwing.HideOnEnter = false;
			this.textSwing.Location = new System.Drawing.Point(99, 95);
			this.textSwing.Name = "textSwing";
			this.textSwing.Size = new System.Drawing.Size(115, 20);
			this.textSwing.TabIndex = 3;
			this.textSwing.UpperCase = false;
			// 
			// labelSwing
			// 
			this.labelSwing.AutoSize = true;
			this.labelSwing.Location = new System.Drawing.Point(6, 98);
			this.labelSwing.Name = "labelSwing";
			this.labelSwing.Size = new System.Drawing.Size(58, 13);
			this.labelSwing.TabIndex = 16;
			this.labelSwing.Text = "labelSwing";
			// 
			// textDistance
			// 
			this.textDistance.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.textDistance.HideOnEnter = false;
			this.textDistance.Location = new System.Drawing.Point(99, 69);
			this.textDistance.Name = "textDistance";
			this.textDistance.Size = new System.Drawing.Size(115, 20);
			this.textDistance.TabIndex = 2;
			this.textDistance.UpperCase = false;
			// 
			// labelDistance
			// 
			this.labelDistance.AutoSize = true;
			this.labelDistance.Location = new System.Drawing.Point(6, 72);
			this.labelDistance.Name = "labelDistance";
			this.labelDistance.Size = new System.Drawing.Size(71, 13);
			this.labelDistance.TabIndex = 14;
			this.labelDistance.Text = "labelDistance";
			// 
			// FrmTraverse
			// 
			this.AcceptButton = this.buttonStore;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(240, 164);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonStore);
			this.Controls.Add(this.groupBox2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmTraverse";
			this.ShowInTaskbar = false;
			this.Text = "Traverse";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	} // class
} // namespace
