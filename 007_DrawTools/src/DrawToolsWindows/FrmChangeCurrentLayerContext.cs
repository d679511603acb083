/*
 * Shows the layers in a list box and sends the chosen one to the draw tool as a "<Change>"
 * message, then closes, when Change is pressed or an item is double-clicked. Load fills the list
 * and preselects the layer given by the manager's Key. It does this with InternalFlag set, so the
 * selection handler, hooked up before the list is filled, does not react. There are no editable
 * controls: ControlCountEdit is 0 and GetCurrentControl gives null for every index.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ControlBase;
using ControlLib;
using DrawTools;
using File_MCD;

namespace DrawToolsWindows {
    internal class FrmChangeCurrentLayerContext : MCModalForm {
        private WindowsListLayerEntityManager listLayer;

        // designer fields
        private IContainer components;
        private Button buttonStore;
        private Button buttonCancel;
        private GroupBox groupBox2;
        private Label labelLayer;
        private LayerListBox listBox1;

        public FrmChangeCurrentLayerContext(DrawAreaControl drawArea, string help) : base(drawArea, help) {
            InitializeComponent();
            AllowToolsConfigureMenuButton = false;
            ToolType = 42;
            ControlCountEdit = ControlCountEditInitial = 0;
        }

        public override void MCModalForm_Load(object sender, EventArgs e) {
            InternalFlag = true;
            InitializeHelperObjects();
            base.MCModalForm_Load(sender, e);
            // load layer list
            listLayer = new WindowsListLayerEntityManager(Dac);
            listLayer.LoadList("");
            // The key is read before the list control is filled, and that layer is reselected
            // afterwards.
            long layerKey = listLayer.Key;
            // Subscribed before filling, so the refresh is suppressed only because InternalFlag is
            // still true here.
            listBox1.SelectedValueChanged += ListBox1_SelectedValueChanged;
            listLayer.LoadListControl(listBox1);
            listLayer.SelectItem(listBox1, layerKey);
            InternalFlag = false;
        }

        public override object GetListEntity(string func) {
            // return the entity of the requested list
            switch (func) {
                case "Layer":
                    return (ListEntityBase) listBox1.SelectedItem;
            }
            return null;
        }

        private void btnStore_Click(object sender, EventArgs e) { /// button which initiates storing the form data
            Store();
        }

        private void buttonCancel_Click(object sender, EventArgs e) { /// button to leave the form
            // Cancel calls Final rather than Close.
            Final();
        }

        public override Control GetCurrentControl(int ix) { /// get the current control
            Control retControl = null;
            switch (ix) {
                case 1:
                    retControl = null;
                    break;
                default:
                    break;
            }
            return retControl;
        }

        public override bool Store() {
            base.Store();
            // send message to the tool
            SendMessage(74, GetData("<Change>"), Dac.ControlID);
            // Input is refreshed only after a complete store; the form closes either way.
            if (StoreComplete) {
                RefreshInput();
            }
            // leave form
            Close();
            return StoreComplete;
        }

        private void ListBox1_SelectedValueChanged(object sender, EventArgs e) {
            if (!InternalFlag) {
                // A selection cleared to -1 does not trigger a refresh.
                if(listBox1.SelectedIndex!=-1) {
                    RefreshInput();
                }
            }
        }

        private void listBox1_MouseDoubleClick(object sender, MouseEventArgs e) {
            // A double-click stores the same way as the Change button, which also closes the form.
            Store();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmChangeCurrentLayerContext));
            buttonStore = new Button();
            buttonCancel = new Button();
            groupBox2 = new GroupBox();
            labelLayer = new Label();
            listBox1 = new LayerListBox();
            groupBox2.SuspendLayout();
            SuspendLayout();
            // 
            // buttonStore
            // 
            buttonStore.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonStore.Location = new Point(50, 203);
            buttonStore.Name = "buttonStore";
            buttonStore.Size = new Size(77, 25);
            buttonStore.TabIndex = 1;
            buttonStore.Text = "Change";
            buttonStore.UseVisualStyleBackColor = true;
            buttonStore.Click += btnStore_Click;
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(134, 203);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(77, 25);
            buttonCancel.TabIndex = 2;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += buttonCancel_Click;
            // 
            // groupBox2
            // 
            groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBox2.Controls.Add(labelLayer);
            groupBox2.Controls.Add(listBox1);
            groupBox2.Location = new Point(4, -3);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new Size(212, 191);
            groupBox2.TabIndex = 0;
            groupBox2.TabStop = false;
            // 
            // labelLayer
            // 
            labelLayer.AutoSize = true;
            labelLayer.Location = new Point(7, 16);
            labelLayer.Name = "labelLayer";
            labelLayer.Size = new Size(54, 13);
            labelLayer.TabIndex = 8;
            labelLayer.Text = "New layer";
            // 
            // listBox1
            // 
            listBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            listBox1.FormattingEnabled = true;
            listBox1.Location = new Point(10, 32);
            listBox1.Name = "listBox1";
            listBox1.Size = new Size(191, 147);
            listBox1.TabIndex = 7;
            listBox1.MouseDoubleClick += listBox1_MouseDoubleClick;
            // 
            // FrmChangeCurrentLayerContext
            // 
            AcceptButton = buttonStore;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            ClientSize = new Size(220, 234);
            Controls.Add(buttonCancel);
            Controls.Add(buttonStore);
            Controls.Add(groupBox2);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Icon = (System.Drawing.Icon) resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmChangeCurrentLayerContext";
            ShowInTaskbar = false;
            Text = "Change Current Layer";
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            ResumeLayout(false);
        }
    }
}
