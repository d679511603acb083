/*
 * Modal picker that shows a list of named entries supplied by the caller and returns the chosen
 * name through a hidden text box. Before the form loads, the caller passes data in with
 * SetExtraStringData ("List", "Prompt") and SetExtraData ("Allow.Blanks"); Load then fills the
 * list and preselects the entry named in the hidden box. New, Rename, Copy and Delete, reached by
 * buttons or the context menu, all go through SetSwitch, which records the target and resulting
 * names and sends a "<name>.Process" command. The caller reads those names back through
 * GetExtraData and then asks for "Form.Reload" to refresh the list.
 */
using Base;
using Base.Messages;
using ControlBase;
using ControlLib;
using DrawTools;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace DrawToolsWindows
{
	internal class FrmListSelection : MCModalForm
	{
		private string[] currentdata;
		private bool allowBlanks;
		private string currentPrompt = "Selection:";
		private string currentSelectedItemText = "";
		/// <summary>
		/// Selected row at the start of the last SetSwitch, used by Form.Reload when the action
		/// leaves no name to reselect.
		/// </summary>
		private int currentSelectedItemIndex = -1;
		/// <summary>
		/// Set during a rename. While it is not null, unhandled SetExtraData requests are forwarded
		/// to it, and Form.Reload clears it.
		/// </summary>
		private MCModalForm InputForm;
		private WindowsListEntityManager listSelection1;
		private IContainer components;
		private Button buttonCancel;
		private Label labelListTitle;
		private Button buttonStore;
		private GroupBox groupBox2;
		private ListBox listBox1;
		private TextBox textBoxHidden01;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem newToolStripMenuItem;
		private ToolStripMenuItem renameToolStripMenuItem;
		private ToolStripMenuItem copyToolStripMenuItem;
		private ToolStripMenuItem deleteToolStripMenuItem;
		private Button buttonTools;
		private Button buttonDelete;
		private Button buttonCopy;
		private Button buttonRename;
		private Button buttonNew;
		public FrmListSelection(DrawAreaControl dac, string help) : base(dac, help)
		{
			this.InitializeComponent();
			this.ShowInTaskbar = true;
			base.AllowToolsConfigureMenuButton = false;
			// The hidden text box is the only edit control, index 1 in GetCurrentControl.
			base.ControlCountEdit = (base.ControlCountEditInitial = 1);
			this.buttonNew.Click += new EventHandler(this.button_Click);
			this.buttonRename.Click += new EventHandler(this.button_Click);
			this.buttonCopy.Click += new EventHandler(this.button_Click);
			this.buttonDelete.Click += new EventHandler(this.button_Click);
			this.ContextMenuStripActive = false;
		}
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			base.InternalFlag = true;
			this.contextMenuStrip1.ItemClicked += new ToolStripItemClickedEventHandler(this.ContextMenuStrip_Click);
			base.InitializeHelperObjects();
			base.MCModalForm_Load(sender, e);
			this.listSelection1 = new WindowsListEntityManager();
			// Preselects the entry whose name the caller left in the hidden box, if any.
			this.LoadList(this.textBoxHidden01.Text);
			this.labelListTitle.Text = this.currentPrompt;
			base.InternalFlag = false;
		}
		/// <summary>
		/// Holds InternalFlag for the whole action. The hidden box ends up with the name the action
		/// applies to (empty for New), and currentSelectedItemText with the resulting name: empty
		/// for New and Delete, "Copy of X" for Copy, the typed name for Rename.
		/// "&lt;name&gt;.Process" is sent only when sendProcess is set.
		/// </summary>
		public override void SetSwitch(string name, bool data)
		{
			if (name == "example")
			{
				base.SetSwitch(name, data);
			}
			base.InternalFlag = true;
			this.currentSelectedItemIndex = this.listBox1.SelectedIndex;
			string currentSelection = this.GetCurrentSelection();
			string text = currentSelection;
			bool sendProcess = false;
			// Rename, Copy and Delete need a selected row; with none, nothing is sent.
			if (!string.IsNullOrEmpty(currentSelection) || name == "18.New.Item")
			{
				switch (name)
				{
				case "18.New.Item":
					sendProcess = true;
					this.textBoxHidden01.Text = "";
					text = "";
					break;
				case "20.Update.Item":
				{
					text = currentSelection;
					// Rename asks for the new name in a one-field input dialog prefilled with the
					// current name.
					using (this.InputForm = new FrmInputSetting(this.Dac, "", false, true))
					{
						this.InputForm.CancelToolOnClose = false;
						this.InputForm.SendCommand("InputForm.InternalFlag.True");
						this.InputForm.SetExtraData("NewFormText", new string[]
						{
							"Rename.Setting"
						});
						this.InputForm.SetExtraData("SetFieldCount.1");
						this.InputForm.SetExtraData("SetFields", new string[]
						{
							"Rename.List.Item"
						});
						this.InputForm.SetData(new string[]
						{
							text
						}, -1);
						bool askName = true;
						// The loop runs one time only, because askName is cleared on the first pass.
						while (askName)
						{
							this.InputForm.SetFocus(1, -1);
							MessageResult messageResult = this.InputForm.ShowViewDialog(this.Dac.Owner);
							this.InputForm.SendCommand("InputForm.Delete");
							askName = false;
							// If the rename is cancelled, sendProcess stays false and no Process command
							// is sent.
							if (messageResult == MessageResult.OK)
							{
								text = ((TextBox)this.InputForm.GetCurrentControl(1)).Text;
								sendProcess = true;
							}
						}
					}
					this.Dac.ViewRefresh();
					this.textBoxHidden01.Text = currentSelection;
					break;
				}
				case "25.Copy.Item":
					sendProcess = true;
					this.textBoxHidden01.Text = currentSelection;
					text = "Copy of " + currentSelection;
					break;
				case "30.Delete.Item":
					sendProcess = true;
					this.textBoxHidden01.Text = currentSelection;
					text = "";
					break;
				}
			}
			if (sendProcess)
			{
				this.currentSelectedItemText = text;
				this.SendCommand(name + ".Process");
			}
			base.InternalFlag = false;
		}
		protected void SelectCurrentListBoxItem(ListBox list1, int selix)
		{
			// An index past the end falls back to the first row, and an empty list leaves nothing
			// selected. Example: index 5 with three rows selects row 0. An index of -1 clears the
			// selection.
			if (selix < this.listBox1.Items.Count)
			{
				this.listBox1.SelectedIndex = selix;
				return;
			}
			if (this.listBox1.Items.Count > 0)
			{
				this.listBox1.SelectedIndex = 0;
				return;
			}
			this.listBox1.SelectedIndex = -1;
		}
		public override Point GetButtonStoreLocation()
		{
			return base.GetButtonStoreLocation(1, this.buttonStore.Location);
		}
		private void LoadList(string start)
		{
			this.listSelection1.LoadList(this.currentdata, this.allowBlanks);
			this.listSelection1.LoadListControl(this.listBox1);
			// When the manager's Key is not negative and a start name is given, a case-insensitive
			// match is selected, or the first row when none matches. Otherwise the first row is
			// selected only when blanks are not allowed.
			if (this.listSelection1.Key > -1L && !string.IsNullOrEmpty(start))
			{
				int startIndex = this.SelectItem(start);
				if (startIndex == -1)
				{
					startIndex = 0;
				}
				this.listBox1.SelectedIndex = startIndex;
				return;
			}
			if (!this.allowBlanks && this.listSelection1.Count > 0)
			{
				this.listBox1.SelectedIndex = 0;
			}
		}
		public override void SetExtraData(string func)
		{
			if (func == "Form.Reload")
			{
				// Reselects by the name the last action produced. New and Delete leave that name
				// empty, so the old row index is used instead. Example: deleting the last of three
				// rows at index 2 leaves two rows, so row 0 is selected.
				this.LoadList(this.currentSelectedItemText);
				if (string.IsNullOrEmpty(this.currentSelectedItemText))
				{
					this.SelectCurrentListBoxItem(this.listBox1, this.currentSelectedItemIndex);
				}
				this.InputForm = null;
				return;
			}
			if (func == "Allow.Blanks")
			{
				this.allowBlanks = true;
				return;
			}
			if (this.InputForm != null)
			{
				this.InputForm.SetExtraData(func);
				return;
			}
			base.SetExtraData(func);
		}
		public override void SetExtraStringData(string func, string[] data)
		{
			if (func == "List")
			{
				this.currentdata = data;
				return;
			}
			if (func == "Prompt")
			{
				// Only the first element is used as the prompt.
				this.currentPrompt = data[0];
				return;
			}
			base.SetExtraStringData(func, data);
		}
		public override string GetExtraData(string func)
		{
			// The name the last action applied to, or the chosen name after Select; empty after
			// Cancel or New.
			if (func == "CurrentSelection")
			{
				return this.textBoxHidden01.Text;
			}
			if (func == "NewSelection")
			{
				return this.currentSelectedItemText;
			}
			return base.GetExtraData(func);
		}
		public override Control GetCurrentControl(int ix)
		{
			Control result = null;
			if (ix == 1)
			{
				result = this.textBoxHidden01;
			}
			return result;
		}
		public override bool Store()
		{
			this.RefreshInput();
			// Selecting with no row chosen still closes the form, without storing and with
			// DialogResult left unset. The Select button sets no DialogResult of its own: Mono
			// closes the form (and cancels the tool) as soon as one is set, so it is set here
			// after the choice has gone to the tool through the hidden field.
			if (this.listBox1.SelectedIndex > -1)
			{
				this.textBoxHidden01.Text = this.GetCurrentSelection();
				base.Store();
				base.DialogResult = DialogResult.OK;
			}
			this.Final();
			return true;
		}
		/// <summary>
		/// Returns the ShortName of the selected entry, or null when no row is selected.
		/// </summary>
		private string GetCurrentSelection()
		{
			if (this.listBox1.SelectedIndex > -1)
			{
				ListEntityBase listEntityBase = (ListEntityBase)this.listBox1.Items[this.listBox1.SelectedIndex];
				if (listEntityBase != null)
				{
					return listEntityBase.ShortName;
				}
			}
			return null;
		}
		/// <summary>
		/// Returns the index of the first entry whose ShortName equals name ignoring case, or -1
		/// for an empty name or no match.
		/// </summary>
		private int SelectItem(string name)
		{
			if (!string.IsNullOrEmpty(name))
			{
				for (int i = 0; i < this.listBox1.Items.Count; i++)
				{
					if (((ListEntityBase)this.listBox1.Items[i]).ShortName.ToLower() == name.ToLower())
					{
						return i;
					}
				}
			}
			return -1;
		}
		private void buttonCancel_Click(object sender, EventArgs e)
		{
			// Clearing the hidden field makes CurrentSelection read empty, so the caller sees no
			// choice.
			this.textBoxHidden01.Text = "";
			base.DialogResult = DialogResult.Cancel;
			this.Final();
		}
		private void listBox1_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			this.Store();
		}
		private void buttonStore_Click(object sender, EventArgs e)
		{
			this.Store();
		}
		private void buttonTools_Click(object sender, EventArgs e)
		{
			// The button's Left and Top are relative to the form, so the form converts them to
			// screen coordinates. The menu opens 10 pixels right of and below the button's
			// top-left corner.
			Point point = base.PointToScreen(new Point(((Control)sender).Left, ((Control)sender).Top));
			point.X += 10;
			point.Y += 10;
			this.contextMenuStrip1.Show(point);
		}
		private void button_Click(object sender, EventArgs e)
		{
			// Dispatch by name: each of the four buttons wired in the constructor maps to one
			// SetSwitch action, and any other sender is ignored.
			if (sender.GetType() == typeof(Button))
			{
				Button button = (Button)sender;
				if (button.Name.Contains("New"))
				{
					this.SetSwitch("18.New.Item", true);
					return;
				}
				if (button.Name.Contains("Rename"))
				{
					this.SetSwitch("20.Update.Item", true);
					return;
				}
				if (button.Name.Contains("Copy"))
				{
					this.SetSwitch("25.Copy.Item", true);
					return;
				}
				if (button.Name.Contains("Delete"))
				{
					this.SetSwitch("30.Delete.Item", true);
				}
			}
		}
		private void ContextMenuStrip_Click(object sender, ToolStripItemClickedEventArgs e)
		{
			// Acts only when ContextMenuStripActive is false, which the constructor sets, and
			// ignores items with submenus. Item names are matched in lower case, such as "new" in
			// newToolStripMenuItem.
			if (e.ClickedItem.GetType() == typeof(ToolStripMenuItem) && !this.ContextMenuStripActive)
			{
				this.ContextMenuStripActive = false;
				ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)e.ClickedItem;
				if (!toolStripMenuItem.HasDropDownItems)
				{
					Platform.Execute(Task.DoEvents);
					if (toolStripMenuItem.Name.Contains("new"))
					{
						this.SetSwitch("18.New.Item", true);
						return;
					}
					if (toolStripMenuItem.Name.Contains("rename"))
					{
						this.SetSwitch("20.Update.Item", true);
						return;
					}
					if (toolStripMenuItem.Name.Contains("copy"))
					{
						this.SetSwitch("25.Copy.Item", true);
						return;
					}
					if (toolStripMenuItem.Name.Contains("delete"))
					{
						this.SetSwitch("30.Delete.Item", true);
					}
				}
			}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Designer layout: the hidden text box is invisible and has no tab stop. The list box
		/// opens the same context menu as the Tools button.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmListSelection));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.labelListTitle = new System.Windows.Forms.Label();
			this.buttonStore = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.buttonNew = new System.Windows.Forms.Button();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.buttonCopy = new System.Windows.Forms.Button();
			this.buttonRename = new System.Windows.Forms.Button();
			this.textBoxHidden01 = new System.Windows.Forms.TextBox();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.renameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.buttonTools = new System.Windows.Forms.Button();
			this.groupBox2.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(217, 212);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(77, 25);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			this.labelListTitle.AutoSize = true;
			this.labelListTitle.Location = new System.Drawing.Point(7, 16);
			this.labelListTitle.Name = "labelListTitle";
			this.labelListTitle.Size = new System.Drawing.Size(0x29, 13);
			this.labelListTitle.TabIndex = 8;
			this.labelListTitle.Text = "Plugins";
			this.buttonStore.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.buttonStore.Location = new System.Drawing.Point(0x85, 212);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new System.Drawing.Size(0x4d, 25);
			this.buttonStore.TabIndex = 2;
			this.buttonStore.Text = "Select";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new System.EventHandler(this.buttonStore_Click);
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.buttonNew);
			this.groupBox2.Controls.Add(this.buttonDelete);
			this.groupBox2.Controls.Add(this.buttonCopy);
			this.groupBox2.Controls.Add(this.buttonRename);
			this.groupBox2.Controls.Add(this.textBoxHidden01);
			this.groupBox2.Controls.Add(this.labelListTitle);
			this.groupBox2.Controls.Add(this.listBox1);
			this.groupBox2.Location = new System.Drawing.Point(11, 11);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(0x11b, 186);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.buttonNew.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.buttonNew.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonNew.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.buttonNew.Location = new System.Drawing.Point(6, 158);
			this.buttonNew.Name = "buttonNew";
			this.buttonNew.Size = new System.Drawing.Size(57, 22);
			this.buttonNew.TabIndex = 2;
			this.buttonNew.Text = "New";
			this.buttonNew.UseVisualStyleBackColor = true;
			this.buttonDelete.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.buttonDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.buttonDelete.Location = new System.Drawing.Point(204, 158);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(63, 22);
			this.buttonDelete.TabIndex = 5;
			this.buttonDelete.Text = "Delete";
			this.buttonDelete.UseVisualStyleBackColor = true;
			this.buttonCopy.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.buttonCopy.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonCopy.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.buttonCopy.Location = new System.Drawing.Point(67, 158);
			this.buttonCopy.Name = "buttonCopy";
			this.buttonCopy.Size = new System.Drawing.Size(0x41, 22);
			this.buttonCopy.TabIndex = 3;
			this.buttonCopy.Text = "Copy";
			this.buttonCopy.UseVisualStyleBackColor = true;
			this.buttonRename.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.buttonRename.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonRename.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.buttonRename.Location = new System.Drawing.Point(0x88, 158);
			this.buttonRename.Name = "buttonRename";
			this.buttonRename.Size = new System.Drawing.Size(0x40, 22);
			this.buttonRename.TabIndex = 4;
			this.buttonRename.Text = "Rename";
			this.buttonRename.UseVisualStyleBackColor = true;
			this.textBoxHidden01.Location = new System.Drawing.Point(170, 13);
			this.textBoxHidden01.Name = "textBoxHidden01";
			this.textBoxHidden01.Size = new System.Drawing.Size(100, 20);
			this.textBoxHidden01.TabIndex = 0;
			this.textBoxHidden01.TabStop = false;
			this.textBoxHidden01.Visible = false;
			this.listBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.listBox1.ContextMenuStrip = this.contextMenuStrip1;
			this.listBox1.FormattingEnabled = true;
			this.listBox1.Location = new System.Drawing.Point(5, 36);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(263, 121);
			this.listBox1.TabIndex = 1;
			this.listBox1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listBox1_MouseDoubleClick);
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.newToolStripMenuItem,
				this.renameToolStripMenuItem,
				this.copyToolStripMenuItem,
				this.deleteToolStripMenuItem
			});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(0x76, 0x5c);
			this.newToolStripMenuItem.Name = "newToolStripMenuItem";
			this.newToolStripMenuItem.Size = new System.Drawing.Size(0x75, 0x16);
			this.newToolStripMenuItem.Text = "New";
			this.renameToolStripMenuItem.Name = "renameToolStripMenuItem";
			this.renameToolStripMenuItem.Size = new System.Drawing.Size(0x75, 0x16);
			this.renameToolStripMenuItem.Text = "Rename";
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			this.copyToolStripMenuItem.Size = new System.Drawing.Size(0x75, 0x16);
			this.copyToolStripMenuItem.Text = "Copy";
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			this.deleteToolStripMenuItem.Size = new System.Drawing.Size(0x75, 0x16);
			this.deleteToolStripMenuItem.Text = "Delete";
			this.buttonTools.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.buttonTools.Location = new System.Drawing.Point(12, 212);
			this.buttonTools.Name = "buttonTools";
			this.buttonTools.Size = new System.Drawing.Size(0x2f, 25);
			this.buttonTools.TabIndex = 1;
			this.buttonTools.Text = "Tools";
			this.buttonTools.UseVisualStyleBackColor = true;
			this.buttonTools.Click += new System.EventHandler(this.buttonTools_Click);
			base.AcceptButton = this.buttonStore;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.CancelButton = this.buttonCancel;
			base.ClientSize = new System.Drawing.Size(0x132, 249);
			base.Controls.Add(this.buttonTools);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.buttonStore);
			base.Controls.Add(this.groupBox2);
			base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			base.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmListSelection";
			base.ShowInTaskbar = false;
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
