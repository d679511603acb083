/*
 * A modal dialog that collects five typed inputs (a radius and four points) and hands them to the
 * drawing area through the MCModalForm base. The overrides expose the five text boxes and their
 * captions by a 1-based index and give the store button's position. Store runs the base store,
 * then sends GetData("<NewArc>") with message code 74 to the drawing area's control ID, rather
 * than the "<NewPoint>" tag. It refreshes the inputs only when StoreComplete is set. Cancel calls
 * Final. On load it runs the shared setup and focuses the radius box.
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
   /// Summary description for FrmArcTangent.
   /// </summary>
   /// 
   internal class FrmArcTangent : MCModalForm
      {
      /// <summary>
      /// Container disposed in Dispose when disposing is true, after a null check.
      /// </summary>
      private IContainer        components;
      private Label             labelPoint2;
      /// <summary>
      /// GetCurrentControl numbers the inputs 1 textRadius, 2 textPt1, 3 textPt2, 4 textPt3, 5
      /// textPt4. Their TabIndex values 0 to 4 follow the same sequence, so the radius comes first
      /// both by index and by tab order.
      /// </summary>
      private DelayTextBox      textPt2;
      private DelayTextBox      textPt1;
      private Label             labelPoint1;
      private DelayTextBox      textRadius;
      private Label             labelRadius;
      private Button            buttonCancel;
      private Button            buttonStore;
      private GroupBox          groupBox2;
      private Label             labelPoint4;
      private DelayTextBox      textPt4;
      private DelayTextBox      textPt3;
      private Label             labelPoint3;

      #region Constructor

      /// <summary>
      /// InitializeComponent must run before anything touches the controls. Both edit counts are 5,
      /// one for each case in GetCurrentControl and GetFieldName, so these three places must change
      /// together.
      /// </summary>
      public FrmArcTangent (DrawAreaControl drawArea, string help)
         : base (drawArea, help)
         {
         //
         // Required for Windows Form Designer support
         //
         this.InitializeComponent ();
         this.ToolType              = 18;
         this.ControlCountEdit	     =
         this.ControlCountEditInitial= 5;
         }

      #endregion Constructor

      #region Overrides

      /// <summary>
      /// InternalFlag is true across helper setup, the base load handler and the initial focus, and
      /// is lowered only after all three.
      /// </summary>
      public override void MCModalForm_Load (object sender, EventArgs e)
         {
         InternalFlag = true;
         // Helper objects are created before the base load handler runs, so they exist when that
         // handler executes.
         InitializeHelperObjects ();
         base.MCModalForm_Load (sender, e);
         // Index 1 maps to textRadius, so the radius field receives focus first.
         SetFocus (1);
         InternalFlag = false;
         }

      private void btnStore_Click (object sender, EventArgs e)
         {
         // Also triggered by Enter through AcceptButton; the bool result of Store is discarded.
         Store ();
         }

      private void buttonCancel_Click (object sender, EventArgs e)
         {
         // Also triggered by Escape through CancelButton. The button's DialogResult of Cancel also
         // closes a modally shown form.
         Final ();
         }

      /// <summary>
      /// Maps a 1-based index to its input, with the radius at 1 and the points at 2 to 5. Indexes
      /// outside 1 to 5 return null.
      /// </summary>
      public override Control GetCurrentControl (int ix)
         {
         Control control = null;
         switch (ix)
            {
            case 1: control = this.textRadius; break;
            case 2: control = this.textPt1; break;
            case 3: control = this.textPt2; break;
            case 4: control = this.textPt3; break;
            case 5: control = this.textPt4; break;
            default: { }
               break;
            }
         return control;
         }

      /// <summary>
      /// Returns the live Text of the label paired with each index, using the same 1 to 5 order as
      /// GetCurrentControl. Any other index gives an empty string.
      /// </summary>
      public override string GetFieldName (int ix)
         {
         string name = "";
         switch (ix)
            {
            case 1: name = this.labelRadius.Text; break;
            case 2: name = this.labelPoint1.Text; break;
            case 3: name = this.labelPoint2.Text; break;
            case 4: name = this.labelPoint3.Text; break;
            case 5: name = this.labelPoint4.Text; break;
            default: { }
               break;
            }
         return name;
         }

      public override Point GetButtonStoreLocation ()
         {
         // Passes the index 1 and the button's designer position to the base overload, and returns
         // its result.
         return GetButtonStoreLocation (1, this.buttonStore.Location);
         }

      public override bool Store ()
         {
         // The base result is ignored; completion is read from StoreComplete after the message has
         // been sent.
         base.Store ();
         // Sends GetData("<NewArc>") with message code 74 to the drawing area's control ID. This
         // happens even when the base store did not complete.
         SendMessage (74, GetData ("<NewArc>"), Dac.ControlID);
         // RefreshInput runs only on a completed store; otherwise the typed values remain for
         // correction.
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
         // Components are released only on an explicit dispose; base.Dispose is always called
         // afterwards.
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
         ComponentResourceManager resources = new ComponentResourceManager (typeof (FrmArcTangent));
         this.buttonStore = new Button ();
         this.buttonCancel = new Button ();
         this.labelPoint1 = new Label ();
         this.labelPoint2 = new Label ();
         this.textPt1 = new DelayTextBox ();
         this.textPt2 = new DelayTextBox ();
         this.groupBox2 = new GroupBox ();
         this.textPt4 = new DelayTextBox ();
         this.labelPoint4 = new Label ();
         this.textPt3 = new DelayTextBox ();
         this.labelPoint3 = new Label ();
         this.textRadius = new DelayTextBox ();
         this.labelRadius = new Label ();
         // Layout is suspended on the group box and the form while properties are set, and resumed
         // at the end.
         this.groupBox2.SuspendLayout ();
         this.SuspendLayout ();
         // 
         // buttonStore
         // 
         this.buttonStore.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
         // The Bottom|Right anchor above keeps this button, and Cancel beside it, fixed relative
         // to the lower-right corner on resize.
         this.buttonStore.Location = new Point (17, 156);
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
         // Lets the Cancel click end a modal session with DialogResult.Cancel, in addition to the
         // Final call made by the handler.
         this.buttonCancel.DialogResult = DialogResult.Cancel;
         this.buttonCancel.Location = new Point (101, 156);
         this.buttonCancel.Name = "buttonCancel";
         this.buttonCancel.Size = new Size (77, 25);
         this.buttonCancel.TabIndex = 2;
         this.buttonCancel.Text = "Cancel";
         this.buttonCancel.UseVisualStyleBackColor = true;
         this.buttonCancel.Click += new EventHandler (this.buttonCancel_Click);
         // 
         // labelPoint1
         // 
         this.labelPoint1.AutoSize = true;
         this.labelPoint1.Location = new Point (6, 43);
         this.labelPoint1.Name = "labelPoint1";
         this.labelPoint1.Size = new Size (43, 13);
         this.labelPoint1.TabIndex = 4;
         this.labelPoint1.Text = "Point 1.";
         // 
         // labelPoint2
         // 
         this.labelPoint2.AutoSize = true;
         this.labelPoint2.Location = new Point (6, 71);
         this.labelPoint2.Name = "labelPoint2";
         this.labelPoint2.Size = new Size (40, 13);
         this.labelPoint2.TabIndex = 5;
         this.labelPoint2.Text = "Point 2";
         // 
         // textPt1
         // 
         this.textPt1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                     | AnchorStyles.Right)));
         // The Top|Left|Right anchor above lets each text box stretch horizontally as the window
         // is resized.
         this.textPt1.HideOnEnter = false;
         this.textPt1.Location = new Point (89, 40);
         this.textPt1.Name = "textPt1";
         this.textPt1.Size = new Size (69, 20);
         this.textPt1.TabIndex = 1;
         this.textPt1.UpperCase = false;
         // 
         // textPt2
         // 
         this.textPt2.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                     | AnchorStyles.Right)));
         this.textPt2.HideOnEnter = false;
         this.textPt2.Location = new Point (89, 68);
         this.textPt2.Name = "textPt2";
         this.textPt2.Size = new Size (69, 20);
         this.textPt2.TabIndex = 2;
         this.textPt2.UpperCase = false;
         // 
         // groupBox2
         // 
         this.groupBox2.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                     | AnchorStyles.Right)));
         // All ten labels and text boxes are children of groupBox2, so their Location values are
         // measured from the group box.
         this.groupBox2.Controls.Add (this.textPt4);
         this.groupBox2.Controls.Add (this.labelPoint4);
         this.groupBox2.Controls.Add (this.textPt3);
         this.groupBox2.Controls.Add (this.labelPoint3);
         this.groupBox2.Controls.Add (this.textRadius);
         this.groupBox2.Controls.Add (this.labelRadius);
         this.groupBox2.Controls.Add (this.textPt2);
         this.groupBox2.Controls.Add (this.textPt1);
         this.groupBox2.Controls.Add (this.labelPoint2);
         this.groupBox2.Controls.Add (this.labelPoint1);
         // The negative Y value places the group box's top edge slightly above the client area.
         this.groupBox2.Location = new Point (4, -3);
         this.groupBox2.Name = "groupBox2";
         this.groupBox2.Size = new Size (177, 153);
         this.groupBox2.TabIndex = 0;
         this.groupBox2.TabStop = false;
         // 
         // textPt4
         // 
         this.textPt4.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                     | AnchorStyles.Right)));
         this.textPt4.HideOnEnter = false;
         this.textPt4.Location = new Point (89, 120);
         this.textPt4.Name = "textPt4";
         this.textPt4.Size = new Size (69, 20);
         this.textPt4.TabIndex = 4;
         this.textPt4.UpperCase = false;
         // 
         // labelPoint4
         // 
         this.labelPoint4.AutoSize = true;
         this.labelPoint4.Location = new Point (6, 123);
         this.labelPoint4.Name = "labelPoint4";
         this.labelPoint4.Size = new Size (40, 13);
         this.labelPoint4.TabIndex = 20;
         this.labelPoint4.Text = "Point 4";
         // 
         // textPt3
         // 
         this.textPt3.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                     | AnchorStyles.Right)));
         this.textPt3.HideOnEnter = false;
         this.textPt3.Location = new Point (89, 94);
         this.textPt3.Name = "textPt3";
         this.textPt3.Size = new Size (69, 20);
         this.textPt3.TabIndex = 3;
         this.textPt3.UpperCase = false;
         // 
         // labelPoint3
         // 
         this.labelPoint3.AutoSize = true;
         this.labelPoint3.Location = new Point (6, 97);
         this.labelPoint3.Name = "labelPoint3";
         this.labelPoint3.Size = new Size (40, 13);
         this.labelPoint3.TabIndex = 18;
         this.labelPoint3.Text = "Point 3";
         // 
         // textRadius
         // 
         this.textRadius.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                     | AnchorStyles.Right)));
         this.textRadius.HideOnEnter = false;
         // The radius box is the top row, above the four point rows.
         this.textRadius.Location = new Point (89, 14);
         this.textRadius.Name = "textRadius";
         this.textRadius.Size = new Size (69, 20);
         // Tab position 0, matching field index 1 and the initial SetFocus(1).
         this.textRadius.TabIndex = 0;
         this.textRadius.UpperCase = false;
         // 
         // labelRadius
         // 
         this.labelRadius.AutoSize = true;
         this.labelRadius.Location = new Point (6, 17);
         this.labelRadius.Name = "labelRadius";
         this.labelRadius.Size = new Size (40, 13);
         this.labelRadius.TabIndex = 14;
         this.labelRadius.Text = "Radius";
         // 
         // FrmArcTangent
         // 
         this.AcceptButton = this.buttonStore;
         this.AutoScaleDimensions = new SizeF (6F, 13F);
         this.AutoScaleMode = AutoScaleMode.Font;
         // With AcceptButton set above, Enter maps to Store and Escape maps to Cancel.
         this.CancelButton = this.buttonCancel;
         this.ClientSize = new Size (187, 187);
         this.Controls.Add (this.buttonCancel);
         this.Controls.Add (this.buttonStore);
         this.Controls.Add (this.groupBox2);
         // A resizable tool window without minimise or maximise boxes; controls move only as their
         // anchors allow.
         this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
         this.Icon = (Icon)resources.GetObject ("$this.Icon");
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "FrmArcTangent";
         this.ShowInTaskbar = false;
         this.Text = "Arc Tangent";
         // The group box is laid out explicitly before the form resumes, and the form resumes
         // without an immediate layout pass.
         this.groupBox2.ResumeLayout (false);
         this.groupBox2.PerformLayout ();
         this.ResumeLayout (false);
         }
      #endregion Windows Designer Code
      }
   }
