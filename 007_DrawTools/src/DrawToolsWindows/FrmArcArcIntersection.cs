/*
 * A small modal dialog that collects four typed inputs (Point 1, Distance 1, Point 2, Distance 2)
 * and hands them to the drawing area through the MCModalForm base. The overrides number the text
 * boxes and their captions 1 to 4, so that index-driven base code can reach each field. Pressing
 * Store, or Enter through AcceptButton, calls Store. Store runs the base store, then sends the
 * data returned by GetData("<NewPoint>") to the drawing area's control ID with message code 74. It
 * refreshes the inputs only when StoreComplete is set. Cancel, or Escape through CancelButton,
 * calls Final.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using ControlLib;
using DrawTools;



#endregion Using Directives

namespace DrawToolsWindows
   {
   /// <summary>
   /// Summary description for ArcArcIntersection.
   /// </summary>
   /// 
   internal class FrmArcArcIntersection : MCModalForm
      {
      /// <summary>
      /// Container released in Dispose when disposing is true; it is checked for null before use.
      /// </summary>
      private IContainer        components;
      private Button            buttonCancel;
      private Button            buttonStore;
      private GroupBox          groupBox2;
      private Label             labelFrom;
      /// <summary>
      /// GetCurrentControl numbers the editable inputs 1 to 4 in the order textFrom, textDistance1,
      /// textTo, textDistance2. The TabIndex values 0 to 3 set in InitializeComponent follow the
      /// same order, so keyboard order and index order agree.
      /// </summary>
      private DelayTextBox      textFrom;
      private Label             labelDistance1;
      private DelayTextBox      textDistance1;
      private Label             labelTo;
      private DelayTextBox      textTo;
      private DelayTextBox      textDistance2;
      private Label             labelDistance2;

      #region Constructor

      /// <summary>
      /// InitializeComponent must run first, because every later member reads the controls it
      /// creates. Both edit counts are set to 4, which matches the four non-null cases in
      /// GetCurrentControl and GetFieldName. If a field is added, these counts and both switches
      /// must change together.
      /// </summary>
      public FrmArcArcIntersection (DrawAreaControl drawArea, string help)
         : base (drawArea, help)
         {
         //
         // Required for Windows Form Designer support
         //
         InitializeComponent ();
         ToolType                 = 21;
         ControlCountEdit	       =
         ControlCountEditInitial	= 4;
         }

      #endregion Constructor

      #region Overrides

      /// <summary>
      /// InternalFlag is raised before helper setup, the base load handler and the initial focus,
      /// and is lowered only after all three. Any code that reads it during these calls sees true.
      /// </summary>
      public override void MCModalForm_Load (object sender, EventArgs e)
         {
         InternalFlag = true;
         // Helper objects are initialised before the base load handler runs, so they already exist
         // when that handler executes.
         base.InitializeHelperObjects ();
         base.MCModalForm_Load (sender, e);
         // Index 1 is the index GetCurrentControl maps to textFrom, the first field in tab order.
         SetFocus (1);
         InternalFlag = false;
         }

      public override Point GetButtonStoreLocation ()
         {
         // Passes the index 1 and the button's current designer position to the base overload,
         // which produces the point that is returned.
         return GetButtonStoreLocation (1, this.buttonStore.Location);
         }

      /// <summary>
      /// Also reached by pressing Enter, because AcceptButton is set to buttonStore. The bool
      /// result of Store is discarded here.
      /// </summary>
      private void btnStore_Click (object sender, EventArgs e)
         {
         Store ();
         }

      /// <summary>
      /// Also reached by Escape, because CancelButton is buttonCancel. Since the button's
      /// DialogResult is Cancel, the click also sets the form's DialogResult when the form is shown
      /// modally.
      /// </summary>
      private void buttonCancel_Click (object sender, EventArgs e)
         {
         Final ();
         }

      /// <summary>
      /// Maps a 1-based field index to its input control. Any other index, such as 0 or 5, falls to
      /// the default branch and returns null, so callers must check for null.
      /// </summary>
      public override Control GetCurrentControl (int ix)
         {
         Control control = null;
         switch (ix)
            {
            case 1: control = this.textFrom; break;
            case 2: control = this.textDistance1; break;
            case 3: control = this.textTo; break;
            case 4: control = this.textDistance2; break;
            default: { }
               break;
            }
         return control;
         }

      /// <summary>
      /// Returns the live Text of the label paired with each index, so editing a caption changes
      /// the name returned. Unknown indexes return an empty string rather than null.
      /// </summary>
      public override string GetFieldName (int ix)
         {
         string name = "";
         switch (ix)
            {
            case 1: name = this.labelFrom.Text; break;
            case 2: name = this.labelDistance1.Text; break;
            case 3: name = this.labelTo.Text; break;
            case 4: name = this.labelDistance2.Text; break;
            default: { }
               break;
            }
         return name;
         }

      public override bool Store ()
         {
         // The base result is ignored; completion is judged only by StoreComplete, which is read
         // after the message has been sent.
         base.Store ();
         // Sends GetData("<NewPoint>") with message code 74 to the drawing area's control ID. This
         // happens whatever the base store did.
         SendMessage (74, GetData ("<NewPoint>"), this.Dac.ControlID);
         // RefreshInput runs only when the store completed; otherwise the fields keep their
         // current text for correction.
         if (this.StoreComplete)
            {
            RefreshInput ();
            }
         return this.StoreComplete;
         }

      #endregion Overrides

      #region Dispose Windows Fields

      /// <summary>
      /// Clean up any resources being used
      /// </summary>
      protected override void Dispose (bool disposing)
         {
         // Managed components are released only on an explicit dispose, not during finalisation;
         // base.Dispose always runs afterwards.
         if (disposing)
            {
            if (components != null)
               {
               components.Dispose ();
               }
            }
         base.Dispose (disposing);
         }

      #endregion Dispose Windows Fields

      #region Windows Designer Code

      private void InitializeComponent ()
         {
         // Used only to load the form icon from the "$this.Icon" resource.
         ComponentResourceManager resources = new ComponentResourceManager (typeof (FrmArcArcIntersection));
         this.buttonStore = new Button ();
         this.buttonCancel = new Button ();
         this.labelFrom = new Label ();
         this.labelTo = new Label ();
         this.textFrom = new DelayTextBox ();
         this.textTo = new DelayTextBox ();
         this.groupBox2 = new GroupBox ();
         this.textDistance2 = new DelayTextBox ();
         this.labelDistance2 = new Label ();
         this.textDistance1 = new DelayTextBox ();
         this.labelDistance1 = new Label ();
         // Layout is suspended on the group box and the form while properties are set, and resumed
         // at the end of the method.
         this.groupBox2.SuspendLayout ();
         this.SuspendLayout ();
         // 
         // buttonStore
         // 
         this.buttonStore.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
         // With the Bottom|Right anchor set above, both buttons keep their distance from the
         // lower-right corner when the sizable window is resized.
         this.buttonStore.Location = new Point (15, 130);
         this.buttonStore.Name = "buttonStore";
         this.buttonStore.Size = new Size (77, 25);
         this.buttonStore.TabIndex = 1;
         this.buttonStore.Text = "Store";
         this.buttonStore.UseVisualStyleBackColor = true;
         this.buttonStore.Click += new EventHandler (this.btnStore_Click);
         // 
         // buttonCancel
         // 
         this.buttonCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
         // Lets the Cancel click close a modally shown form with DialogResult.Cancel, in addition
         // to calling Final through the click handler.
         this.buttonCancel.DialogResult = DialogResult.Cancel;
         this.buttonCancel.Location = new Point (99, 130);
         this.buttonCancel.Name = "buttonCancel";
         this.buttonCancel.Size = new Size (77, 25);
         this.buttonCancel.TabIndex = 2;
         this.buttonCancel.Text = "Cancel";
         this.buttonCancel.UseVisualStyleBackColor = true;
         this.buttonCancel.Click += new EventHandler (this.buttonCancel_Click);
         // 
         // labelFrom
         // 
         this.labelFrom.AutoSize = true;
         this.labelFrom.Location = new Point (8, 16);
         this.labelFrom.Name = "labelFrom";
         this.labelFrom.Size = new Size (40, 13);
         this.labelFrom.TabIndex = 4;
         this.labelFrom.Text = "Point 1";
         // 
         // labelTo
         // 
         this.labelTo.AutoSize = true;
         this.labelTo.Location = new Point (8, 70);
         this.labelTo.Name = "labelTo";
         this.labelTo.Size = new Size (40, 13);
         this.labelTo.TabIndex = 5;
         this.labelTo.Text = "Point 2";
         // 
         // textFrom
         // 
         this.textFrom.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                     | AnchorStyles.Right)));
         // The Top|Left|Right anchor above makes each text box stretch horizontally with the
         // window, while its labels stay fixed at the left.
         this.textFrom.HideOnEnter = false;
         this.textFrom.Location = new Point (91, 13);
         this.textFrom.Name = "textFrom";
         this.textFrom.Size = new Size (67, 20);
         // Tab position 0 inside the group box, matching field index 1.
         this.textFrom.TabIndex = 0;
         this.textFrom.UpperCase = false;
         // 
         // textTo
         // 
         this.textTo.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                     | AnchorStyles.Right)));
         this.textTo.HideOnEnter = false;
         this.textTo.Location = new Point (91, 67);
         this.textTo.Name = "textTo";
         this.textTo.Size = new Size (67, 20);
         this.textTo.TabIndex = 2;
         this.textTo.UpperCase = false;
         // 
         // groupBox2
         // 
         this.groupBox2.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                     | AnchorStyles.Right)));
         // All eight labels and text boxes sit in groupBox2, so their Location values are relative
         // to the group box rather than the form.
         this.groupBox2.Controls.Add (this.textDistance2);
         this.groupBox2.Controls.Add (this.labelDistance2);
         this.groupBox2.Controls.Add (this.textDistance1);
         this.groupBox2.Controls.Add (this.labelDistance1);
         this.groupBox2.Controls.Add (this.textTo);
         this.groupBox2.Controls.Add (this.textFrom);
         this.groupBox2.Controls.Add (this.labelTo);
         this.groupBox2.Controls.Add (this.labelFrom);
         // The negative Y value places the group box's top edge slightly above the client area.
         this.groupBox2.Location = new Point (4, -3);
         this.groupBox2.Name = "groupBox2";
         this.groupBox2.Size = new Size (175, 128);
         this.groupBox2.TabIndex = 0;
         this.groupBox2.TabStop = false;
         // 
         // textDistance2
         // 
         this.textDistance2.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                     | AnchorStyles.Right)));
         this.textDistance2.HideOnEnter = false;
         this.textDistance2.Location = new Point (91, 93);
         this.textDistance2.Name = "textDistance2";
         this.textDistance2.Size = new Size (67, 20);
         this.textDistance2.TabIndex = 3;
         this.textDistance2.UpperCase = false;
         // 
         // labelDistance2
         // 
         this.labelDistance2.AutoSize = true;
         this.labelDistance2.Location = new Point (8, 96);
         this.labelDistance2.Name = "labelDistance2";
         this.labelDistance2.Size = new Size (58, 13);
         this.labelDistance2.TabIndex = 16;
         this.labelDistance2.Text = "Distance 2";
         // 
         // textDistance1
         // 
         this.textDistance1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                     | AnchorStyles.Right)));
         this.textDistance1.HideOnEnter = false;
         this.textDistance1.Location = new Point (91, 39);
         this.textDistance1.Name = "textDistance1";
         this.textDistance1.Size = new Size (67, 20);
         this.textDistance1.TabIndex = 1;
         this.textDistance1.UpperCase = false;
         // 
         // labelDistance1
         // 
         this.labelDistance1.AutoSize = true;
         this.labelDistance1.Location = new Point (8, 42);
         this.labelDistance1.Name = "labelDistance1";
         this.labelDistance1.Size = new Size (58, 13);
         this.labelDistance1.TabIndex = 14;
         this.labelDistance1.Text = "Distance 1";
         // 
         // FrmArcArcIntersection
         // 
         this.AcceptButton = this.buttonStore;
         this.AutoScaleDimensions = new SizeF (6F, 13F);
         this.AutoScaleMode = AutoScaleMode.Font;
         // Together with AcceptButton set just above, this maps Enter to Store and Escape to
         // Cancel.
         this.CancelButton = this.buttonCancel;
         this.ClientSize = new Size (185, 161);
         this.Controls.Add (this.buttonCancel);
         this.Controls.Add (this.buttonStore);
         this.Controls.Add (this.groupBox2);
         // A sizable tool window with no minimise or maximise box; resizing only shifts the
         // controls as their anchors dictate.
         this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
         this.Icon = (Icon)resources.GetObject ("$this.Icon");
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "FrmArcArcIntersection";
         this.ShowInTaskbar = false;
         this.Text = "Distance Intersect";
         // Resumes without an immediate layout pass on the form; the group box gets an explicit
         // PerformLayout first.
         this.groupBox2.ResumeLayout (false);
         this.groupBox2.PerformLayout ();
         this.ResumeLayout (false);
         }
      #endregion Windows Designer Code
      }
   }
