/*
 * Lists the program's tool bars and lets the user pick one; the pick is copied into a text box
 * that the host reads back. The host fills the list through SetArrayData("GetAllToolBars"), asks
 * what to do through GetArrayData("GetFunction") and reads the name through GetExtraData. The list
 * box is the only numbered field. OK stores and closes with OK, and Cancel calls Final.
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
	/// The tool bars of the program: the ticked ones are shown.
	/// </summary>
	internal class FrmToolBars : MCModalForm
	{
		private IContainer components;
		private Button buttonStore;
		private Button buttonCancel;
		private GroupBox groupBox2;
		private ListBox listBoxItems;
		private Label labelSelection;
		private TextBox textSelection;
		public FrmToolBars(DrawAreaControl drawArea, string help) : base(drawArea, help)
		{
			this.InitializeComponent();
			base.ToolType = 79;
			base.ControlCountEdit = (base.ControlCountEditInitial = 1);
			// Wired here rather than in InitializeComponent; it keeps textSelection in step with
			// the list.
			this.listBoxItems.SelectedIndexChanged += new EventHandler(this.listBoxItems_SelectedIndexChanged);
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
				result = this.listBoxItems;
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
				// Returns the control Name "listBoxItems" rather than a visible caption.
				result = this.listBoxItems.Name;
				break;
			}
			return result;
		}
		private void listBoxItems_SelectedIndexChanged(object sender, EventArgs e)
		{
			// When the selection is cleared the text is emptied; otherwise it shows the item's
			// ToString text. The text box can also be typed into, so its text may differ from the
			// list.
			this.textSelection.Text = (this.listBoxItems.SelectedItem == null) ? "" : this.listBoxItems.SelectedItem.ToString();
		}
		public override string GetExtraData(string func)
		{
			// Both names give the text box content, so the current and new selection are the same
			// string.
			switch (func)
			{
			case "CurrentSelection":
				return this.textSelection.Text;
			case "NewSelection":
				return this.textSelection.Text;
			}
			return base.GetExtraData(func);
		}
		/// <summary>
		/// "GetAllToolBars" fills the list with the names of the tool bars.
		/// </summary>
		public override void SetArrayData(string func, System.Collections.ArrayList data)
		{
			// Null data or another func goes to the base; otherwise the items are replaced in the
			// order given.
			if (func == "GetAllToolBars" && data != null)
			{
				this.listBoxItems.Items.Clear();
				foreach (object item in data)
				{
					this.listBoxItems.Items.Add(item);
				}
				return;
			}
			base.SetArrayData(func, data);
		}
		/// <summary>
		/// "GetFunction" gives the action ("Store": change the tool bar) and the tool bar picked.
		/// </summary>
		public override System.Collections.ArrayList GetArrayData(string func)
		{
			if (func == "GetFunction")
			{
				// Example: with "Standard" in the text box the result is ["Store", "Standard"];
				// with the text box empty the second entry is an empty string.
				return new System.Collections.ArrayList { "Store", this.textSelection.Text };
			}
			return base.GetArrayData(func);
		}
		public override bool Store()
		{
			// Base store, send GetData("<Store>") to the draw area's control, then close with OK;
			// returns the base StoreComplete flag.
			base.Store();
			base.SendMessage(74, base.GetData("<Store>"), this.Dac.ControlID);
			base.DialogResult = DialogResult.OK;
			base.Close();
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
			this.listBoxItems = new ListBox();
			this.labelSelection = new Label();
			this.textSelection = new TextBox();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.listBoxItems.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.listBoxItems.Location = new Point(8, 16);
			this.listBoxItems.Name = "listBoxItems";
			this.listBoxItems.Size = new Size(224, 150);
			this.listBoxItems.TabIndex = 0;
			this.labelSelection.AutoSize = true;
			this.labelSelection.Location = new Point(8, 175);
			this.labelSelection.Name = "labelSelection";
			this.labelSelection.TabIndex = 1;
			this.labelSelection.Text = "";
			this.textSelection.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textSelection.Location = new Point(120, 172);
			this.textSelection.Name = "textSelection";
			this.textSelection.Size = new Size(120, 20);
			this.textSelection.TabIndex = 2;
			this.groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.labelSelection);
			this.groupBox2.Controls.Add(this.textSelection);
			this.groupBox2.Controls.Add(this.listBoxItems);
			this.groupBox2.Location = new Point(4, -3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(241, 202);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonStore.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonStore.Location = new Point(74, 205);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 25);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "OK";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(158, 205);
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
			base.ClientSize = new Size(250, 236);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmToolBars";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Tool Bars";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
