/*
 * Holds the options for building a surface from a selection: the surface name, an all contourable
 * points switch, a long triangle edge length and a duplicate check, all sent together in one
 * <Build> message. The tool can write back the selection text and a statistics line. It also sets
 * a ResetDeleted flag that the form keeps and returns on request, so that state round trips
 * through SetExtraStringData and GetExtraData.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ControlBase;
using ControlLib;
using DrawTools;
namespace DrawToolsWindows
{
	/// <summary>
	/// Dialog for building a terrain surface from the points of a selection, with long edge
	/// triangles left out if asked.
	/// </summary>
	internal class FrmSurfaceCreate : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private Label labelSurface;
		private TextBox textSurface;
		private CheckBox checkAllContourable;
		private Label labelSelection;
		private TextBox textSelection;
		private CheckBox checkDeleteLong;
		private Label labelEdgeLength;
		private DelayTextBox textEdgeLength;
		private CheckBox checkDuplicates;
		private Label labelStatistics;
		/// <summary>
		/// Set only from the ResetDeleted string data and read only by GetExtraData; it starts
		/// false.
		/// </summary>
		private bool resetDeleted;
		public FrmSurfaceCreate(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 38;
			base.ControlCountEdit = (base.ControlCountEditInitial = 6);
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			this.SetFocus(1);
			base.InternalFlag = false;
		}
		public override Point GetButtonStoreLocation()
		{
			return base.GetButtonStoreLocation(1, this.buttonStore.Location);
		}
		private void buttonStore_Click(object sender, EventArgs e)
		{
			this.Store();
		}
		private void buttonCancel_Click(object sender, EventArgs e)
		{
			this.Final();
		}
		public override Control GetCurrentControl(int ix)
		{
			Control result = null;
			switch (ix)
			{
			case 1:
				result = this.textSurface;
				break;
			case 2:
				result = this.checkAllContourable;
				break;
			case 3:
				result = this.textSelection;
				break;
			case 4:
				result = this.checkDeleteLong;
				break;
			case 5:
				result = this.textEdgeLength;
				break;
			case 6:
				result = this.checkDuplicates;
				break;
			}
			return result;
		}
		public override string GetFieldName(int ix)
		{
			string result = "";
			switch (ix)
			{
			case 1:
				result = this.labelSurface.Text;
				break;
			case 2:
				// Check boxes have no separate label, so their own Text serves as the field name.
				result = this.checkAllContourable.Text;
				break;
			case 3:
				result = this.labelSelection.Text;
				break;
			case 4:
				result = this.checkDeleteLong.Text;
				break;
			case 5:
				result = this.labelEdgeLength.Text;
				break;
			case 6:
				result = this.checkDuplicates.Text;
				break;
			}
			return result;
		}
		public override string GetExtraData(string func)
		{
			switch (func)
			{
			case "ResetDeleted":
				// Returned as the text true or false rather than a bool, since GetExtraData yields
				// strings.
				return this.resetDeleted ? "true" : "false";
			}
			return base.GetExtraData(func);
		}
		public override void SetExtraStringData(string func, string[] data)
		{
			if (data != null && data.Length > 0)
			{
				switch (func)
				{
				case "SurfaceStatistics":
					// Only the first item is used for each of these funcs; null or empty data
					// falls through to the base.
					this.labelStatistics.Text = data[0];
					return;
				case "SetSelection":
					this.textSelection.Text = data[0];
					return;
				case "ResetDeleted":
					// Utility.IsTrue decides the flag from data[0], and the stored value is what
					// GetExtraData("ResetDeleted") later reports.
					this.resetDeleted = Utility.IsTrue(data[0]);
					return;
				}
			}
			base.SetExtraStringData(func, data);
		}
		public override bool Store()
		{
			// The base Store runs before the Build message is sent, and its StoreComplete value is
			// the result.
			base.Store();
			base.SendMessage(74, base.GetData("<Build>"), this.Dac.ControlID);
			return base.StoreComplete;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.components = new Container();
			this.buttonStore = new Button();
			this.buttonCancel = new Button();
			this.groupBox2 = new GroupBox();
			this.labelSurface = new Label();
			this.textSurface = new TextBox();
			this.checkAllContourable = new CheckBox();
			this.labelSelection = new Label();
			this.textSelection = new TextBox();
			this.checkDeleteLong = new CheckBox();
			this.labelEdgeLength = new Label();
			this.textEdgeLength = new DelayTextBox();
			this.checkDuplicates = new CheckBox();
			this.labelStatistics = new Label();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.labelSurface.AutoSize = true;
			this.labelSurface.Location = new Point(8, 19);
			this.labelSurface.Name = "labelSurface";
			this.labelSurface.TabIndex = 0;
			this.labelSurface.Text = "Surface";
			this.textSurface.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textSurface.Location = new Point(120, 16);
			this.textSurface.Name = "textSurface";
			this.textSurface.Size = new Size(120, 20);
			this.textSurface.TabIndex = 1;
			this.checkAllContourable.AutoSize = true;
			this.checkAllContourable.Location = new Point(10, 42);
			this.checkAllContourable.Name = "checkAllContourable";
			this.checkAllContourable.TabIndex = 2;
			this.checkAllContourable.Text = "All contourable points";
			this.checkAllContourable.UseVisualStyleBackColor = true;
			this.labelSelection.AutoSize = true;
			this.labelSelection.Location = new Point(8, 69);
			this.labelSelection.Name = "labelSelection";
			this.labelSelection.TabIndex = 3;
			this.labelSelection.Text = "Selection";
			this.textSelection.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textSelection.Location = new Point(120, 66);
			this.textSelection.Name = "textSelection";
			this.textSelection.Size = new Size(120, 20);
			this.textSelection.TabIndex = 4;
			this.checkDeleteLong.AutoSize = true;
			this.checkDeleteLong.Location = new Point(10, 92);
			this.checkDeleteLong.Name = "checkDeleteLong";
			this.checkDeleteLong.TabIndex = 5;
			this.checkDeleteLong.Text = "Delete long triangles";
			this.checkDeleteLong.UseVisualStyleBackColor = true;
			this.labelEdgeLength.AutoSize = true;
			this.labelEdgeLength.Location = new Point(8, 119);
			this.labelEdgeLength.Name = "labelEdgeLength";
			this.labelEdgeLength.TabIndex = 6;
			this.labelEdgeLength.Text = "Edge Length";
			this.textEdgeLength.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textEdgeLength.HideOnEnter = false;
			this.textEdgeLength.UpperCase = false;
			this.textEdgeLength.Location = new Point(120, 116);
			this.textEdgeLength.Name = "textEdgeLength";
			this.textEdgeLength.Size = new Size(120, 20);
			this.textEdgeLength.TabIndex = 7;
			this.checkDuplicates.AutoSize = true;
			this.checkDuplicates.Location = new Point(10, 142);
			this.checkDuplicates.Name = "checkDuplicates";
			this.checkDuplicates.TabIndex = 8;
			this.checkDuplicates.Text = "Check duplicates";
			this.checkDuplicates.UseVisualStyleBackColor = true;
			this.labelStatistics.AutoSize = true;
			this.labelStatistics.Location = new Point(8, 169);
			this.labelStatistics.Name = "labelStatistics";
			this.labelStatistics.TabIndex = 9;
			this.labelStatistics.Text = "";
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelStatistics);
			this.groupBox2.Controls.Add(this.checkDuplicates);
			this.groupBox2.Controls.Add(this.labelEdgeLength);
			this.groupBox2.Controls.Add(this.textEdgeLength);
			this.groupBox2.Controls.Add(this.checkDeleteLong);
			this.groupBox2.Controls.Add(this.labelSelection);
			this.groupBox2.Controls.Add(this.textSelection);
			this.groupBox2.Controls.Add(this.checkAllContourable);
			this.groupBox2.Controls.Add(this.labelSurface);
			this.groupBox2.Controls.Add(this.textSurface);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(241, 194);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(74, 197);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "Build";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(158, 197);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(77, 25);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			base.AcceptButton = this.buttonStore;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.buttonCancel;
			base.ClientSize = new Size(250, 228);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmSurfaceCreate";
			base.ShowInTaskbar = false;
			this.Text = "Create Terrain";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
