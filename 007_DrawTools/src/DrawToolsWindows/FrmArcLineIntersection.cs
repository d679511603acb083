/*
 * A modal dialog that collects four typed inputs (Point 1, Bearing, Point 2, Distance) and passes
 * them to the drawing area through the MCModalForm base. The overrides expose the four text boxes
 * and their label captions by a 1-based index and supply the store button's position. On load it
 * runs the shared setup and then switches the bearing box to upper case. Store runs the base store
 * and sends GetData("<NewPoint>") to the drawing area's control ID with message code 74. It clears
 * the inputs through RefreshInput only when StoreComplete is set. Cancel calls Final.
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
   /// Summary description for FrmArcLineIntersection.
   /// </summary>
   ///
   internal class FrmArcLineIntersection : MCModalForm
      {
      /// <summary>
      /// Container disposed in Dispose when disposing is true; it is null-checked before use.
      /// </summary>
      private IContainer        components;
      /// <summary>
      /// The fields are declared in no particular order. GetCurrentControl numbers the inputs 1
      /// textFrom, 2 textBearing, 3 textTo, 4 textDistance, and their TabIndex values 0 to 3 follow
      /// the same sequence.
      /// </summary>
      private Label             labelDistance;
      private Label             labelFrom;
      private DelayTextBox      textFrom;
      private DelayTextBox      textDistance;
      private Button            buttonStore;
      private Button            buttonCancel;
      private GroupBox          groupBox2;
      private Label labelBearing;
      private DelayTextBox textBearing;
      private Label labelTo;
      private DelayTextBox textTo;

      #region Constructor

      /// <summary>
      /// Initializes a new instance of the <see cref="FrmArcLineIntersection">FrmArcLineIntersection</see> class.
      /// </summary>
      /// <param name="drawArea">
      /// The <see cref="DrawAreaControl">drawing area</see> to which to store the point
      /// </param>
      /// <param name="help">
      /// The <see cref="MCForm">HelpFileName</see> of the help file associated with this dialog box
      /// </param>
      public FrmArcLineIntersection (DrawAreaControl drawArea, string help)
         : base (drawArea, help)
         {
         //
         // Required for Windows Form Designer support
         //
         this.InitializeComponent ();
         // Both edit counts are 4, matching the four cases handled by GetCurrentControl and
         // GetFieldName. Adding or removing a field means changing the counts and both switches
         // together.
         ToolType               = 20;
         this.ControlCountEdit  =
         this.ControlCountEditInitial = 4;
         }

      #endregion Constructor

      /// <summary>
      /// InternalFlag is true across helper setup, the base load handler, the bearing case change
      /// and the initial focus, and is false only after all of them.
      /// </summary>
      public override void MCModalForm_Load (object sender, EventArgs e)
         {
         this.InternalFlag = true;
         // Helper objects are created before the base load handler runs, so they exist when that
         // handler executes.
         InitializeHelperObjects ();
         base.MCModalForm_Load (sender, e);
         // Set after the base load handler and after InitializeComponent, so it replaces the
         // designer value of false. The bearing box is the only field of this form switched to
         // upper case.
         this.textBearing.UpperCase = true;
         // Index 1 is the index GetCurrentControl maps to textFrom, the first field in tab order.
         SetFocus (1);
         this.InternalFlag = false;
         }

      public override Point GetButtonStoreLocation ()
         {
         // Combines the index 1 with the button's designer position through the base overload, and
         // returns that overload's result.
         return GetButtonStoreLocation (1, this.buttonStore.Location);
         }

      private void btnStore_Click (object sender, EventArgs e)
         {
         // Also triggered by Enter, since AcceptButton is buttonStore. The bool returned by Store
         // is not used here.
         Store ();
         }

      private void buttonCancel_Click (object sender, EventArgs e)
         {
         // Also triggered by Escape through CancelButton. The button's DialogResult of Cancel
         // additionally closes a modally shown form.
         Final ();
         }

      /// <summary>
      /// Maps a 1-based field index to its input control. Note that index 2 is the bearing and 4
      /// the distance, which is not the order of the field declarations. Any other index returns
      /// null.
      /// </summary>
      public override Control GetCurrentControl (int ix)
         {
         Control control = null;
         switch (ix)
            {
            case 1: control = this.textFrom; break;
            case 2: control = this.textBearing; break;
            case 3: control = this.textTo; break;
            case 4: control = this.textDistance; break;
            default: { }
               break;
            }
         return control;
         }

      /// <summary>
      /// Returns the current Text of the label paired with each index, in the same 1 to 4 order as
      /// GetCurrentControl. Unknown indexes give an empty string, not null.
      /// </summary>
      public override string GetFieldName (int ix)
         {
         string name = "";
         switch (ix)
            {
            case 1: name = this.labelFrom.Text; break;
            case 2: name = this.labelBearing.Text; break;
            case 3: name = this.labelTo.Text; break;
            case 4: name = this.labelDistance.Text; break;
            default: { }
               break;
            }
         return name;
         }

      #region Overrides

      public override bool Store ()
         {
         // The base return value is discarded; success is taken from StoreComplete, which is read
         // only after SendMessage.
         base.Store ();
         // Sends the result of GetData("<NewPoint>") to the drawing area's control ID with message
         // code 74, whether or not the base store succeeded.
         SendMessage (74, GetData ("<NewPoint>"), Dac.ControlID);
         // The inputs are refreshed only on a completed store, so a failed store leaves the typed
         // values in place.
         if (StoreComplete)
            {
            RefreshInput ();
            }
         return StoreComplete;
         }

      #endregion Overrides

      #region Dispose Windows Fields

      /// <summary>
      /// Clean up any resources being used
      /// </summary>
      protected override void Dispose (bool disposing)
         {
         // Components are released only on an explicit dispose; base.Dispose always runs
         // afterwards.
         if (disposing)
            {
            if (this.components != null)
               {
               this.components.Dispose ();
               }
            }
         base.Dispose (disposing);
         }

      #endregion Dispose Windows Fields

      private void InitializeComponent ()
         {
            // Only needed to load the form icon from the "$this.Icon" resource.
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmArcLineIntersection));
            this.buttonStore = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelFrom = new System.Windows.Forms.Label();
            this.labelTo = new System.Windows.Forms.Label();
            this.textFrom = new ControlLib.DelayTextBox();
            this.textTo = new ControlLib.DelayTextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.textDistance = new ControlLib.DelayTextBox();
            this.labelDistance = new System.Windows.Forms.Label();
            this.textBearing = new ControlLib.DelayTextBox();
            this.labelBearing = new System.Windows.Forms.Label();
            // Layout is suspended on the group box and the form while properties are applied, and
            // resumed at the end.
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonStore
            // 
            this.buttonStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            // The Bottom|Right anchor above keeps the button at a fixed distance from the
            // lower-right corner when the window is resized.
            this.buttonStore.Location = new System.Drawing.Point(15, 132);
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
            // Lets the Cancel click end a modal session with DialogResult.Cancel, alongside the
            // Final call made by the click handler.
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(99, 132);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(77, 25);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelFrom
            // 
            this.labelFrom.AutoSize = true;
            this.labelFrom.Location = new System.Drawing.Point(8, 16);
            this.labelFrom.Name = "labelFrom";
            this.labelFrom.Size = new System.Drawing.Size(40, 13);
            this.labelFrom.TabIndex = 4;
            this.labelFrom.Text = "Point 1";
            // 
            // labelTo
            // 
            this.labelTo.AutoSize = true;
            this.labelTo.Location = new System.Drawing.Point(8, 72);
            this.labelTo.Name = "labelTo";
            this.labelTo.Size = new System.Drawing.Size(40, 13);
            this.labelTo.TabIndex = 5;
            this.labelTo.Text = "Point 2";
            // 
            // textFrom
            // 
            this.textFrom.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            // With the Top|Left|Right anchor set above, each text box widens and narrows with the
            // window.
            this.textFrom.HideOnEnter = false;
            this.textFrom.Location = new System.Drawing.Point(91, 13);
            this.textFrom.Name = "textFrom";
            this.textFrom.Size = new System.Drawing.Size(67, 20);
            // Tab position 0, matching field index 1.
            this.textFrom.TabIndex = 0;
            this.textFrom.UpperCase = false;
            // 
            // textTo
            // 
            this.textTo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textTo.HideOnEnter = false;
            this.textTo.Location = new System.Drawing.Point(91, 69);
            this.textTo.Name = "textTo";
            this.textTo.Size = new System.Drawing.Size(67, 20);
            this.textTo.TabIndex = 2;
            this.textTo.UpperCase = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            // Every label and text box is a child of groupBox2, so their Location values are
            // measured from the group box.
            this.groupBox2.Controls.Add(this.textDistance);
            this.groupBox2.Controls.Add(this.labelDistance);
            this.groupBox2.Controls.Add(this.textBearing);
            this.groupBox2.Controls.Add(this.labelBearing);
            this.groupBox2.Controls.Add(this.textTo);
            this.groupBox2.Controls.Add(this.textFrom);
            this.groupBox2.Controls.Add(this.labelTo);
            this.groupBox2.Controls.Add(this.labelFrom);
            // The negative Y value moves the group box's top edge slightly above the client area.
            this.groupBox2.Location = new System.Drawing.Point(4, -3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(175, 128);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            // 
            // textDistance
            // 
            this.textDistance.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textDistance.HideOnEnter = false;
            this.textDistance.Location = new System.Drawing.Point(91, 95);
            this.textDistance.Name = "textDistance";
            this.textDistance.Size = new System.Drawing.Size(67, 20);
            this.textDistance.TabIndex = 3;
            this.textDistance.UpperCase = false;
            // 
            // labelDistance
            // 
            this.labelDistance.AutoSize = true;
            this.labelDistance.Location = new System.Drawing.Point(8, 98);
            this.labelDistance.Name = "labelDistance";
            this.labelDistance.Size = new System.Drawing.Size(49, 13);
            this.labelDistance.TabIndex = 16;
            this.labelDistance.Text = "Distance";
            // 
            // textBearing
            // 
            this.textBearing.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBearing.HideOnEnter = false;
            this.textBearing.Location = new System.Drawing.Point(91, 39);
            this.textBearing.Name = "textBearing";
            this.textBearing.Size = new System.Drawing.Size(67, 20);
            // Tab position 1, matching field index 2 in GetCurrentControl even though the box is
            // declared later.
            this.textBearing.TabIndex = 1;
            // This false is replaced by true in MCModalForm_Load.
            this.textBearing.UpperCase = false;
            // 
            // labelBearing
            // 
            this.labelBearing.AutoSize = true;
            this.labelBearing.Location = new System.Drawing.Point(8, 42);
            this.labelBearing.Name = "labelBearing";
            this.labelBearing.Size = new System.Drawing.Size(43, 13);
            this.labelBearing.TabIndex = 14;
            this.labelBearing.Text = "Bearing";
            // 
            // FrmArcLineIntersection
            // 
            this.AcceptButton = this.buttonStore;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            // With AcceptButton set above, Enter maps to Store and Escape maps to Cancel.
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(185, 163);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonStore);
            this.Controls.Add(this.groupBox2);
            // A resizable tool window without minimise or maximise boxes; the anchors decide how
            // the controls move.
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmArcLineIntersection";
            this.ShowInTaskbar = false;
            this.Text = "Brg Dst Intersect";
            // The group box gets an explicit layout pass before the form resumes, and the form
            // resumes without an immediate layout.
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

         }
      }
   }
