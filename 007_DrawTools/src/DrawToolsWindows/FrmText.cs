/*
 * A modal dialog that collects a CAD text entity's string, insertion coordinates, rotation, font,
 * height, style toggles and two sets of justification toggles, and passes them to the base form's
 * store and messaging framework. The base form walks the inputs by index: GetCurrentControl and
 * GetFieldName map indices 1 to 22 onto this form's controls, and the coordinate pair swaps order
 * when EastFirst is set. Store and the Insert Field button both run base Store and then send a
 * WM_COPYDATA message to the draw area, tagged "<NewText>", "<ModifyText>" or
 * "<Get.Special.Name>". Inserting a field is a round trip: the button saves the caret and
 * selection, and a later SetExtraStringData call splices the chosen symbol in at that saved
 * position. SetExtraData also takes string commands that toggle the linked checkbox and lock or
 * unlock the input group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ControlLib;
using DrawTools;
using ResourcesBase;

namespace DrawToolsWindows
{
	/// <summary>
	/// Summary description for FrmText.
	/// </summary>
	internal class FrmText : MCModalForm
	{
		/// <summary>
		/// Built from Dac in MCModalForm_Load and used to fill cbFont with the available fonts.
		/// </summary>
		private WindowsListFontSelectionManager listFonts;
		private System.Windows.Forms.Button buttonStore;
        private System.Windows.Forms.GroupBox groupBox01;
        private System.Windows.Forms.Label labelXY01;
        private System.Windows.Forms.Label labelXY02;
        private ControlLib.DelayTextBox textBoxXY01;
        private ControlLib.DelayTextBox textBoxXY02;
        private ControlLib.DelayComboTextBox cbFont;
        private ControlLib.DelayTextBox textBoxRotation;
        private ControlLib.DelayTextBox textBoxHeight;
        private ControlLib.DelayTextBox textBoxText;
        private System.Windows.Forms.CheckBox checkBoxBold;
        private System.Windows.Forms.CheckBox checkBoxItalic;
        private System.Windows.Forms.Label labelRotation;
        private System.Windows.Forms.CheckBox checkBoxUnderline;
        private System.Windows.Forms.Label labelHeight;
        private System.Windows.Forms.CheckBox checkBoxStrikethrough;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.CheckBox checkBoxJ1;
        private System.Windows.Forms.CheckBox checkBoxJ3;
        private System.Windows.Forms.CheckBox checkBoxJ2;
        private System.Windows.Forms.CheckBox checkBoxJ6;
        private System.Windows.Forms.CheckBox checkBoxJ5;
        private System.Windows.Forms.CheckBox checkBoxJ4;
        private System.Windows.Forms.CheckBox checkBoxHollow;
        private System.Windows.Forms.CheckBox checkBoxFrame;
        private System.Windows.Forms.CheckBox checkBoxMultiline;
        private System.Windows.Forms.CheckBox checkBoxSizable;
        private System.Windows.Forms.CheckBox checkBoxOpaque;
        private System.Windows.Forms.Button buttonSpecial;
        private System.Windows.Forms.CheckBox checkBoxLinked;

        /// <summary>
        /// Written only by SetExtraData("SaveTextCursor") and read only by the Set.Special.Name
        /// branch of SetExtraStringData, so the caret survives the trip to the symbol picker.
        /// </summary>
        private int TextStartPos;                       // Start of selection for text insert of "special" content
        private int TestSelLen;                         // Length of selected text for text insert of "special" content

        /// <summary>
        /// RefreshInput retitles the window only when CurrentFunction differs from this value. Load
        /// resets it to -1 so that, unless CurrentFunction is itself -1, every opening sets the
        /// title again.
        /// </summary>
        private int lastFunction = -1;                  // Avoid text change loop

        #region C'tors
        /// <summary>
		/// C'tor
		/// </summary>
		public FrmText(DrawTools.DrawAreaControl drawArea, string help)
			: base(drawArea, help) 
		{
			// Must run before anything else in the constructor, because every later line and
			// override works on the controls it creates.
			InitializeComponent();																					// Designer Forms Elements

            this.HelpTopic = help;
			this.ToolType = (int)DrawToolType.Text;
			// 22 matches the highest index handled in GetCurrentControl, whose cases run from 1 to
			// 22 with none skipped.
			this.ControlCountEdit = ControlCountEditInitial = 22;                                                   // Interface controls counter excluding the help button
			this.ControlDelay = 200;                                                                                // Delay timer 200ms
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Initialize Form (*** Need to compile for latest Designer Re-Edit ***)
		/// </summary>
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			// While this flag is set, Justify_CheckedChanged returns at once, so the checkbox
			// changes made during setup don't trigger the justification cascade.
			InternalFlag = true;																					// Avoid messaging during class setup

            MouseWheelToolOnly = false;                                                                             // Only allows wheel scrolling on the tool
            this.Visible = false;

            // A new manager is built on each load, so the font list is rebuilt from Dac every time
            // this method runs.
            listFonts = new WindowsListFontSelectionManager(Dac);                                                   // Construct font object

            listFonts.LoadList("");                                                                                 // List fonts
            listFonts.LoadListControl(cbFont);                                                                      // Fill the control

            // cbFont uses the DropDownList style and can't be typed into, so selecting the first
            // entry makes GetListEntity return a list item rather than the selected-text fallback.
            if (cbFont.SelectedIndex == -1 && cbFont.Items.Count > 0)                                               // If, no selected font, select the first font in list
            {
                cbFont.SelectedIndex = 0;
            }

            this.InitializeHelperObjects();                                                                         // Setup helper objects

            // Cleared before the base load runs, so the base sees an empty text field and no text
            // is carried over from an earlier use of the form.
            this.textBoxText.Text = "";                                                                             // Force empty text on every open
          
            base.MCModalForm_Load(sender, e);

            // Reset after the base load so the RefreshInput call at the end of this method sees a
            // function change and sets the Add or Modify title.
            lastFunction = -1;                                                                                      // Reset to force text change on every (re) opening

			this.textBoxRotation.UpperCase = true;                                                                  // Capitalize any input
                        
            // The resulting EastFirst flag is what GetCurrentControl and GetFieldName read to
            // decide whether textBoxXY01 or textBoxXY02 is input 2.
            CheckEastFirst(labelXY01, labelXY02);                                                                   // Check order and put East first if needed

            // Hidden and disabled, but both controls are still returned for indices 20 and 21 by
            // GetCurrentControl, so the count of 22 stays valid.
            checkBoxSizable.Enabled = false;                                                                        // Feature not available right now
            checkBoxMultiline.Enabled = false;
			checkBoxSizable.Visible = false;
			checkBoxMultiline.Visible = false;
			
			this.textBoxText.AllowMouseWheel = MouseWheelToolOnly;                                                  // Control mouse wheel input
			// Wheel events over the text box are forwarded to the owner's main form handler.
			// AllowMouseWheel is set from MouseWheelToolOnly just above.
			this.textBoxText.MouseWheel += new MouseEventHandler(this.Dac.Owner.MainForm_MouseWheel);
			

            this.cbFont.AllowMouseWheel = MouseWheelToolOnly;                                                       // Control mouse wheel input
			this.cbFont.MouseWheel += new MouseEventHandler(this.Dac.Owner.MainForm_MouseWheel);

            // The linked checkbox stays unchecked and disabled until SetExtraData receives
            // SetLinked.True, SetLinked.False or LockLinked.
            checkBoxLinked.Checked = false;                                                                         // Init as it's a hidden control for text
            checkBoxLinked.Enabled = false;                                                                         // ..

            // Cleared before RefreshInput so the refresh and any later user clicks are handled
            // normally.
            InternalFlag = false;																					// Ready

            this.RefreshInput();
		}
		#endregion

		#region Button handlers
		/// <summary>
        /// (*** Need to compile for latest Designer Re-Edit ***)
		/// Handle store event
		/// </summary>
		private void btnStore_Click(object sender, System.EventArgs e)
		{
			// The bool result of Store is not used here. On success Store sends the result message
			// itself.
			Store();
		}

        /// <summary>
        /// (*** Need to compile for latest Designer Re-Edit ***)
        /// Handle cancel event
        /// </summary>
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            // buttonCancel is also the form's CancelButton, so pressing Escape comes through this
            // handler as well.
            Close();
        }

        #endregion

        #region Protected methods
        /// <summary>
        /// Override to handle dynamic constructed controls involved with the button store location framework
        /// </summary>
        public override void AddNewButtonToContainer(Control control)
        {
            // Buttons the framework creates at run time go into groupBox01. InputLock disables
            // this group, so those buttons are disabled along with the other inputs.
            this.groupBox01.Controls.Add(control);
        }

        /// <summary>
        /// Override to where to put this button
        /// </summary>
        public override Point GetButtonStoreLocation()
        {
            // The store location is worked out by the base helper, using buttonStore's current
            // position as the reference point.
            return this.GetButtonStoreLocation(1, this.buttonStore.Location);
        }

        /// <summary>
		/// Inheritted from individual form and passed up back to the draw area
		/// Gives custom data back to the draw area
		/// </summary>
		public override string GetExtraData(int func)
		{
			// Function 1 returns the raw text, including any %...% field tokens and tab characters
			// inserted through SetExtraStringData.
			if (func == 1) 
			{
				return this.textBoxText.Text;
			}

			return base.GetExtraData(func);
		}

        /// <summary>
        /// Override to insert new commands but to let the base do its dirty work
        /// </summary>
        public override void SetExtraData(string func)
        {
            // This must run before the Set.Special.Name splice, because the splice relies only on
            // these two saved values and not on the live caret.
            if (func == "SaveTextCursor")
            {
                this.TextStartPos = this.textBoxText.SelectionStart;                                // Get selection start position
                this.TestSelLen = this.textBoxText.SelectionLength;                                 // Get selection length
            }
            else if (func == "SetLinked.True")                                                      // Major leap of faith here - using now the fact entities are linnked by id to do something new
            {
                // The text (Node String Entity) is linked to the node point it marks, but it might have moved since the string was created
                // So now we update the primary entity that is the node point, with the string position
                // Then the node point (marker) will move but it will still be linked to its Node String. Then the draw area update
                // will grab the new node point marker position and refresh the text node apparaent position as well
                this.checkBoxLinked.Enabled = true;
                // The checkbox is enabled here so the user can change the link state. LockLinked
                // later unchecks it and disables it again.
                this.checkBoxLinked.Checked = true;
            }
            else if (func == "SetLinked.False")                                                     // So that when we recompile this text entity it always has the same position by wherever the node marker is at the time
            {
                this.checkBoxLinked.Enabled = true;
                this.checkBoxLinked.Checked = false;
            }
            else if (func == "LockLinked")                                                          // So one can't uncheck this (a CAD QA feature)
            {
                // LockLinked leaves the checkbox unchecked and greyed out, so the user can't
                // re-link it through this form.
                this.checkBoxLinked.Checked = false;
                this.checkBoxLinked.Enabled = false;
            }
            else if (func == "InputLock")                                                           // Program defined text doesn't want any change...
            {
                // textBoxText and buttonCancel sit directly on the form and not in groupBox01, so
                // the text stays editable and Escape still closes the form. Only the grouped
                // inputs, including Ok and Insert Field, are disabled.
                this.groupBox01.Enabled = false;
            }
            else if (func == "InputUnlock")
            {
                this.groupBox01.Enabled = true;
            }

            // The base handler always runs as well, even for the commands handled above, so it
            // sees every command string.
            base.SetExtraData(func);
        }

        /// <summary>
        /// Called from a compile linked to a dedicated window set for "custom" input
        /// "..%?..' % signs required
        /// Set a selected special symbol text key
        /// 0 = SetExtraStringData, 1 = SpecialSymbol, 2=Type of Prefix, 3=Symbol selection, 4=Copy to clipboard
        /// </summary>
        public override void SetExtraStringData(string func, string[] data)
        {
            // data[1] holds the symbol key and is wrapped in percent signs to form a field token.
            // For key "K", text "AB CD", TextStartPos 3 and TestSelLen 0, the result is "AB " +
            // "%K%" + "CD" = "AB %K%CD". With TestSelLen 2 the selected "CD" is dropped, giving
            // "AB %K%".
            if (func == "Set.Special.Name")
            {
                StringBuilder newText = new StringBuilder();

                try
                {
                    string symbolData = "%" + data[1] + "%";

                    // Two keys are mapped instead of wrapped: <TAB> becomes a literal tab
                    // character, and <PERCENT> becomes the %Sym.P% token.
                    if (data[1] == "<TAB>")                                                 // TAB included in the dialog string symbol map
                    {
                        symbolData = "\t";
                    }
                    else if (data[1] == "<PERCENT>")                                        // Percent sign included in the dialog string symbol map
                    {
                        symbolData = "%Sym.P%";
                    }


                    int lenTextBox = this.textBoxText.Text.Length;

                    // With empty text the saved caret position is ignored, and the result is the
                    // symbol alone.
                    if (lenTextBox == 0)                                                    // Is there any text yet?
                    {
                        newText.Append(symbolData);                                         // No, just put it in
                    }
                    else if (lenTextBox > TextStartPos)                                     // Don't over stretch
                    {
                        if (TestSelLen == 0)                                                // Nothing selected
                        {
                            newText.Append(this.textBoxText.Text.Substring(0, this.TextStartPos));          // Take the 1st part of the text
                            newText.Append(symbolData);                                                     // add what's in the middle
                            newText.Append(this.textBoxText.Text.Substring(this.TextStartPos));             // the remainders 
                        }
                        else
                        {
                            // We have something selected - we omit this and replace it
                            newText.Append(this.textBoxText.Text.Substring(0, this.TextStartPos));             // Take the 1st part of the text
                            newText.Append(symbolData);                                                         // add what's in the middle
                            // If the saved start plus the saved length runs past the current text,
                            // Substring throws and the catch block below takes over.
                            newText.Append(this.textBoxText.Text.Substring(this.TextStartPos+this.TestSelLen)); // the remainders but dicount the selected string
                        }
                    }
                    else
                    {
                        newText.Append(this.textBoxText.Text);                               // Just take what you can
                        newText.Append(symbolData);
                    }
                }
                catch (Exception ex)                                                        // If anything is wrong, just take what you can
                {
                    // Any failure, including data holding fewer than two entries, keeps the
                    // existing text unchanged, without the symbol, and shows the exception
                    // message.
                    if (!string.IsNullOrEmpty(this.textBoxText.Text))
                    {
                        newText.Append(this.textBoxText.Text);                              
                    }
                    MessageBox.Show(ex.Message);
                }

                // The whole text is replaced, on success and after an exception alike. Any
                // selection or caret position in the box is not restored.
                this.textBoxText.Text = newText.ToString();
            }

            base.SetExtraStringData(func, data);
        }

        #endregion

        #region Private methods continued

        /// <summary>
        /// Return either a string or an object to the requestnig functions
        /// Make sure the overridden function properly typecasts to an object - you can now use a string or any properly typecasted object
        /// </summary>
        public override object GetListEntity(string func)
        {
            // Callers get back either a string, when no item is selected, or a
            // ControlBase.ListEntityBase, so they must test the type before using it.
            if (func == "Fonts")
            {
                if (this.cbFont.SelectedIndex == -1)
                {
                    return this.cbFont.SelectedText;
                }
                else
                {
                    return (ControlBase.ListEntityBase)this.cbFont.SelectedItem;
                }
                
            }

            // Any key other than "Fonts" gets null.
            return null;
        }
        
        /// <summary>
        /// This function gets the current control at the counter with this index
        /// </summary>
        public override Control GetCurrentControl(int ix)
        {
            // For an index outside 1 to 22, ctl stays null and that null is still passed to
            // EditCurrentControl and returned.
            Control ctl = null;

            switch (ix)
            {
                // This numbering is the framework's input order, which differs from the designer
                // TabIndex values. For example, when EastFirst is set, index 2 is textBoxXY01 and
                // index 3 is textBoxXY02.
                case (1):                                                                       // Basic control number starts on 1
                    ctl = this.textBoxText;
                    break;
                case (2):
                    ctl = EastFirst ? this.textBoxXY01 : this.textBoxXY02;
                    break;
                case (3):
                    ctl = EastFirst ? this.textBoxXY02 : this.textBoxXY01;
                    break;
                case (4):
                    ctl = this.textBoxRotation;
                    break;
                case (5):
                    ctl = this.cbFont;
                    break;
                case (6):
                    ctl = this.textBoxHeight;
                    break;
                case (7):
                    ctl = this.checkBoxBold;
                    break;
                case (8):
                    ctl = this.checkBoxItalic;
                    break;
                case (9):
                    ctl = this.checkBoxUnderline;
                    break;
                case (10):
                    ctl = this.checkBoxStrikethrough;
                    break;
                case (11):
                    ctl = this.checkBoxJ1;
                    break;
                case (12):
                    ctl = this.checkBoxJ2;
                    break;
                case (13):
                    ctl = this.checkBoxJ3;
                    break;
                case (14):
                    ctl = this.checkBoxJ4;
                    break;
                case (15):
                    ctl = this.checkBoxJ5;
                    break;
                case (16):
                    ctl = this.checkBoxJ6;
                    break;
                case (17):
                    ctl = this.checkBoxFrame;
                    break;
                case (18):
                    ctl = this.checkBoxHollow;
                    break;
                case (19):
                    ctl = this.checkBoxOpaque;
                    break;
                case (20):
                    ctl = this.checkBoxSizable;
                    break;
                case (21):
                    ctl = this.checkBoxMultiline;
                    break;
                case (22):
                    ctl = this.checkBoxLinked;
                    break;


            }

            // Called for every index, so the returned control is already in its editing state when
            // the caller gets it.
            EditCurrentControl(ctl);                                                            // Returns background color change when done editting

            return ctl;
        }

        /// <summary>
        /// This function gets the field label name that corresponds to the control at the counter with this index
        /// </summary>
        public override string GetFieldName(int ix)
        {
            // Only indices 1 to 5 and 22 get a name. Every other index, including all the style
            // and justification toggles, returns the empty initial value.
            string fieldName = "";

            switch (ix)
            {
                case (1):
                    // The text box has no label, so its control Name is used as the field name.
                    fieldName = this.textBoxText.Name;                                          // For text the Name is used not the label
                    break;
                case (2):
                    fieldName = EastFirst ? this.labelXY01.Text : this.labelXY02.Text;          // Resolve line control
                    break;
                case (3):
                    fieldName = EastFirst ? this.labelXY02.Text : this.labelXY01.Text;          // Resolve line control
                    break;
                case (4):
                    fieldName = this.labelRotation.Text;                                        // Get text string from the control
                    break;
                case (5):
                    // The font field reports the combo's current text, which is the font name,
                    // because there is no font label.
                    fieldName = this.cbFont.Text;                                               // Get text string from the control
                    break;
                case (22):
                    fieldName = this.checkBoxLinked.Text;                                       // Which would normally be a label string
                    break;


            }

            return fieldName;
        }

        
        /// <summary>
        /// Give the data back to the caller
        /// Override the virtual method
        /// </summary>
        public override bool Store()
        {
            // The tag defaults to a new-text command and switches to modify only when the current
            // function is Modify.
            string message = "<NewText>";                                                       // Command message

            if (CurrentFunction == (int)DrawTools.ToolFunctions.Modify)                                // Modify Text
            {
                message = "<ModifyText>";
            }

            // The message goes out only when the base store succeeds, and the base result is what
            // this method returns.
            bool storeOK = base.Store();                                                        // Get the base class to do its thang

            if (storeOK)
            {
                // Return results
                SendMessage(CommonSettings.Win32.WM_COPYDATA, GetData(message), this.Dac.ControlID);   // Clear current CAD tool now (Must be last message received)
            }

            return storeOK;
        }

        /// <summary>
        /// Final function in the input chain to refresh functions when needed - override to suit!
        /// </summary>
        public override void RefreshInput()
        {
            // Checking for a change first means the resource lookup and title update run only when
            // the function actually switches, for example from Add to Modify.
            if (CurrentFunction != lastFunction)                                                // If changed function
            {
                // Any function other than Add, not just Modify, gets the Modify title.
                if (CurrentFunction == (int)DrawTools.ToolFunctions.Add)                               // Add Text
                {
                    this.Text = ResourcesBase.PDN_Resources.GetString("FrmText.FrmText.Add.Text"); // Add
                }
                else
                {
                    this.Text = ResourcesBase.PDN_Resources.GetString("FrmText.FrmText.Modify.Text"); // Modidy
                }

                lastFunction = CurrentFunction;
            }
            base.RefreshInput();                                                                // Default (should be last)
        }

        /// <summary>
        /// If necessary this function is defined in the related form (make sure after first load *** Need to compile for latest Designer Re-Edit ***)
        /// </summary>
        public override void SetDefaults()
        {
            // Anything set up here user sensitive and it must be available on initial FrmText view...

            if (string.IsNullOrEmpty(this.textBoxHeight.Text)
                & string.IsNullOrEmpty(this.textBoxHeight.Text))                                 // The first time it's loaded
            {
                // These defaults apply only while the height box is empty, so values entered
                // earlier in the session are kept.
                this.textBoxHeight.Text = "3.5";
                this.textBoxRotation.Text = "90.0";
                this.cbFont.Text = "Arial";
                // J1 and J6 come from different justification sets (J1 to J3 and J4 to J6), so
                // each set starts with exactly one toggle checked, as Justify_CheckedChanged
                // expects.
                this.checkBoxJ1.Checked = true;
                this.checkBoxJ6.Checked = true;
            }
        }

        #endregion

        #region Help wallpaper

        #region Help TAB ordering
        /// <summary>
        /// Wired to cbFont's SelectedIndexChanged, so choosing a different font runs the refresh
        /// chain.
        /// </summary>
        private void cbSelection_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.RefreshInput();
        }
        #endregion

        #endregion

        #region Check boxes

        /// <summary>
        /// Justify selection
        /// </summary>
        private void Justify_CheckedChanged(object sender, EventArgs e)
        {
            // J1 to J3 and J4 to J6 form two sets that behave like radio buttons. Checking one
            // clears the other two in its set, and unchecking the checked one turns it back on, so
            // clicking can never leave a set empty.
            if (sender.GetType() == typeof(System.Windows.Forms.CheckBox))
            {
                if (!this.InternalFlag)
                {
                    // The flag is set before the other boxes are changed, so the CheckedChanged
                    // events those changes raise return at the guard above instead of cascading.
                    this.InternalFlag = true;

                    System.Windows.Forms.CheckBox checkBox = (System.Windows.Forms.CheckBox)sender;
                    if (checkBox.Checked)
                    {
                        switch (checkBox.Name)
                        {
                            case "checkBoxJ1":
                                this.checkBoxJ2.Checked = false;
                                this.checkBoxJ3.Checked = false;
                                break;
                            case "checkBoxJ2":
                                this.checkBoxJ1.Checked = false;
                                this.checkBoxJ3.Checked = false;
                                break;
                            case "checkBoxJ3":
                                this.checkBoxJ1.Checked = false;
                                this.checkBoxJ2.Checked = false;
                                break;
                            case "checkBoxJ4":
                                this.checkBoxJ5.Checked = false;
                                this.checkBoxJ6.Checked = false;
                                break;
                            case "checkBoxJ5":
                                this.checkBoxJ4.Checked = false;
                                this.checkBoxJ6.Checked = false;
                                break;
                            case "checkBoxJ6":
                                this.checkBoxJ4.Checked = false;
                                this.checkBoxJ5.Checked = false;
                                break;
                        }
                    }
                    else
                    {
                        // Re-checking raises CheckedChanged again. The InternalFlag guard stops
                        // that second event from doing anything.
                        checkBox.Checked = true;
                    }
                    this.InternalFlag = false;
                }
            }
        }


        #endregion

        #region Text control special inputs

        /// <summary>
        /// Click to enable special symbols for text
        /// </summary>
        private void buttonSpecial_Click(object sender, EventArgs e)
        {
            // The caret and selection are saved first, so they reflect what the user had in the
            // text box when the button was clicked.
            this.SetExtraData("SaveTextCursor");                                                // Save current text cursor position

            string message = "<Get.Special.Name>";                                              // Message to where it goes

            // base.Store is called instead of this.Store so that no "<NewText>" or "<ModifyText>"
            // message is sent. Only the special-name request goes out, and the chosen symbol then
            // comes back through SetExtraStringData.
            if (base.Store())
            {
                // Return results
                SendMessage(CommonSettings.Win32.WM_COPYDATA, GetData(message), this.Dac.ControlID);   // Clear current CAD tool now (Must be last message received)
            }
         }

        #endregion

        #region Windows constructed code

        #region IDisposable
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit dispose and only if it was created. The
            // base form then releases its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows designer code

        private IContainer components;
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmText));
            this.buttonStore = new System.Windows.Forms.Button();
            this.labelXY01 = new System.Windows.Forms.Label();
            this.textBoxXY01 = new ControlLib.DelayTextBox();
            this.groupBox01 = new System.Windows.Forms.GroupBox();
            this.checkBoxLinked = new System.Windows.Forms.CheckBox();
            this.buttonSpecial = new System.Windows.Forms.Button();
            this.checkBoxMultiline = new System.Windows.Forms.CheckBox();
            this.checkBoxSizable = new System.Windows.Forms.CheckBox();
            this.checkBoxOpaque = new System.Windows.Forms.CheckBox();
            this.checkBoxHollow = new System.Windows.Forms.CheckBox();
            this.checkBoxFrame = new System.Windows.Forms.CheckBox();
            this.checkBoxJ6 = new System.Windows.Forms.CheckBox();
            this.checkBoxJ5 = new System.Windows.Forms.CheckBox();
            this.checkBoxJ4 = new System.Windows.Forms.CheckBox();
            this.checkBoxJ3 = new System.Windows.Forms.CheckBox();
            this.checkBoxJ2 = new System.Windows.Forms.CheckBox();
            this.checkBoxJ1 = new System.Windows.Forms.CheckBox();
            this.labelHeight = new System.Windows.Forms.Label();
            this.checkBoxStrikethrough = new System.Windows.Forms.CheckBox();
            this.checkBoxUnderline = new System.Windows.Forms.CheckBox();
            this.labelRotation = new System.Windows.Forms.Label();
            this.checkBoxItalic = new System.Windows.Forms.CheckBox();
            this.checkBoxBold = new System.Windows.Forms.CheckBox();
            this.textBoxRotation = new ControlLib.DelayTextBox();
            this.textBoxHeight = new ControlLib.DelayTextBox();
            this.cbFont = new ControlLib.DelayComboTextBox();
            this.textBoxXY02 = new ControlLib.DelayTextBox();
            this.labelXY02 = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.textBoxText = new ControlLib.DelayTextBox();
            this.groupBox01.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonStore
            // 
            this.buttonStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStore.Location = new System.Drawing.Point(481, 69);
            this.buttonStore.Name = "buttonStore";
            this.buttonStore.Size = new System.Drawing.Size(83, 22);
            this.buttonStore.TabIndex = 26;
            this.buttonStore.Text = "Ok";
            this.buttonStore.UseVisualStyleBackColor = true;
            this.buttonStore.Click += new System.EventHandler(this.btnStore_Click);
            // 
            // labelXY01
            // 
            this.labelXY01.AutoSize = true;
            this.labelXY01.Location = new System.Drawing.Point(6, 16);
            this.labelXY01.Name = "labelXY01";
            this.labelXY01.Size = new System.Drawing.Size(28, 13);
            this.labelXY01.TabIndex = 0;
            this.labelXY01.Text = "East";
            // 
            // textBoxXY01
            // 
            this.textBoxXY01.HideOnEnter = false;
            this.textBoxXY01.Location = new System.Drawing.Point(46, 13);
            this.textBoxXY01.Name = "textBoxXY01";
            this.textBoxXY01.Size = new System.Drawing.Size(90, 20);
            this.textBoxXY01.TabIndex = 1;
            this.textBoxXY01.UpperCase = false;
            // 
            // groupBox01
            // 
            this.groupBox01.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox01.Controls.Add(this.checkBoxLinked);
            this.groupBox01.Controls.Add(this.buttonSpecial);
            this.groupBox01.Controls.Add(this.checkBoxMultiline);
            this.groupBox01.Controls.Add(this.checkBoxSizable);
            this.groupBox01.Controls.Add(this.checkBoxOpaque);
            this.groupBox01.Controls.Add(this.checkBoxHollow);
            this.groupBox01.Controls.Add(this.checkBoxFrame);
            this.groupBox01.Controls.Add(this.checkBoxJ6);
            this.groupBox01.Controls.Add(this.checkBoxJ5);
            this.groupBox01.Controls.Add(this.checkBoxJ4);
            this.groupBox01.Controls.Add(this.checkBoxJ3);
            this.groupBox01.Controls.Add(this.checkBoxJ2);
            this.groupBox01.Controls.Add(this.checkBoxJ1);
            this.groupBox01.Controls.Add(this.labelHeight);
            this.groupBox01.Controls.Add(this.checkBoxStrikethrough);
            this.groupBox01.Controls.Add(this.checkBoxUnderline);
            this.groupBox01.Controls.Add(this.labelRotation);
            this.groupBox01.Controls.Add(this.checkBoxItalic);
            this.groupBox01.Controls.Add(this.buttonStore);
            this.groupBox01.Controls.Add(this.checkBoxBold);
            this.groupBox01.Controls.Add(this.textBoxRotation);
            this.groupBox01.Controls.Add(this.textBoxHeight);
            this.groupBox01.Controls.Add(this.cbFont);
            this.groupBox01.Controls.Add(this.textBoxXY02);
            this.groupBox01.Controls.Add(this.labelXY02);
            this.groupBox01.Controls.Add(this.textBoxXY01);
            this.groupBox01.Controls.Add(this.labelXY01);
            this.groupBox01.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox01.Location = new System.Drawing.Point(8, 73);
            this.groupBox01.Margin = new System.Windows.Forms.Padding(0);
            this.groupBox01.Name = "groupBox01";
            this.groupBox01.Size = new System.Drawing.Size(573, 97);
            this.groupBox01.TabIndex = 0;
            this.groupBox01.TabStop = false;
            // 
            // checkBoxLinked
            // 
            this.checkBoxLinked.AutoSize = true;
            this.checkBoxLinked.Location = new System.Drawing.Point(349, 71);
            this.checkBoxLinked.Name = "checkBoxLinked";
            this.checkBoxLinked.Size = new System.Drawing.Size(80, 17);
            this.checkBoxLinked.TabIndex = 25;
            this.checkBoxLinked.Text = "checkBox1";
            this.checkBoxLinked.UseVisualStyleBackColor = true;
            // 
            // buttonSpecial
            // 
            this.buttonSpecial.Location = new System.Drawing.Point(459, 12);
            this.buttonSpecial.Name = "buttonSpecial";
            this.buttonSpecial.Size = new System.Drawing.Size(72, 22);
            this.buttonSpecial.TabIndex = 6;
            this.buttonSpecial.Text = "Insert Field";
            this.buttonSpecial.UseVisualStyleBackColor = true;
            this.buttonSpecial.Click += new System.EventHandler(this.buttonSpecial_Click);
            // 
            // checkBoxMultiline
            // 
            this.checkBoxMultiline.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxMultiline.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxMultiline.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.checkBoxMultiline.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxMultiline.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.checkBoxMultiline.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxMultiline.Image")));
            this.checkBoxMultiline.Location = new System.Drawing.Point(294, 68);
            this.checkBoxMultiline.Name = "checkBoxMultiline";
            this.checkBoxMultiline.Size = new System.Drawing.Size(25, 21);
            this.checkBoxMultiline.TabIndex = 24;
            this.checkBoxMultiline.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxMultiline.UseVisualStyleBackColor = true;
            // 
            // checkBoxSizable
            // 
            this.checkBoxSizable.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxSizable.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxSizable.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.checkBoxSizable.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxSizable.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.checkBoxSizable.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxSizable.Image")));
            this.checkBoxSizable.Location = new System.Drawing.Point(269, 68);
            this.checkBoxSizable.Name = "checkBoxSizable";
            this.checkBoxSizable.Size = new System.Drawing.Size(25, 21);
            this.checkBoxSizable.TabIndex = 23;
            this.checkBoxSizable.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxSizable.UseVisualStyleBackColor = true;
            // 
            // checkBoxOpaque
            // 
            this.checkBoxOpaque.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxOpaque.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxOpaque.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.checkBoxOpaque.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxOpaque.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.checkBoxOpaque.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxOpaque.Image")));
            this.checkBoxOpaque.Location = new System.Drawing.Point(244, 68);
            this.checkBoxOpaque.Name = "checkBoxOpaque";
            this.checkBoxOpaque.Size = new System.Drawing.Size(25, 21);
            this.checkBoxOpaque.TabIndex = 22;
            this.checkBoxOpaque.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxOpaque.UseVisualStyleBackColor = true;
            // 
            // checkBoxHollow
            // 
            this.checkBoxHollow.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxHollow.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxHollow.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.checkBoxHollow.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxHollow.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.checkBoxHollow.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxHollow.Image")));
            this.checkBoxHollow.Location = new System.Drawing.Point(219, 68);
            this.checkBoxHollow.Name = "checkBoxHollow";
            this.checkBoxHollow.Size = new System.Drawing.Size(25, 21);
            this.checkBoxHollow.TabIndex = 21;
            this.checkBoxHollow.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxHollow.UseVisualStyleBackColor = true;
            // 
            // checkBoxFrame
            // 
            this.checkBoxFrame.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxFrame.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxFrame.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.checkBoxFrame.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxFrame.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.checkBoxFrame.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxFrame.Image")));
            this.checkBoxFrame.Location = new System.Drawing.Point(194, 68);
            this.checkBoxFrame.Name = "checkBoxFrame";
            this.checkBoxFrame.Size = new System.Drawing.Size(25, 21);
            this.checkBoxFrame.TabIndex = 20;
            this.checkBoxFrame.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxFrame.UseVisualStyleBackColor = true;
            // 
            // checkBoxJ6
            // 
            this.checkBoxJ6.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxJ6.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxJ6.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.checkBoxJ6.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxJ6.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.checkBoxJ6.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxJ6.Image")));
            this.checkBoxJ6.Location = new System.Drawing.Point(141, 68);
            this.checkBoxJ6.Name = "checkBoxJ6";
            this.checkBoxJ6.Size = new System.Drawing.Size(25, 21);
            this.checkBoxJ6.TabIndex = 19;
            this.checkBoxJ6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxJ6.UseVisualStyleBackColor = true;
            this.checkBoxJ6.CheckedChanged += new System.EventHandler(this.Justify_CheckedChanged);
            // 
            // checkBoxJ5
            // 
            this.checkBoxJ5.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxJ5.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxJ5.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.checkBoxJ5.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxJ5.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.checkBoxJ5.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxJ5.Image")));
            this.checkBoxJ5.Location = new System.Drawing.Point(116, 68);
            this.checkBoxJ5.Name = "checkBoxJ5";
            this.checkBoxJ5.Size = new System.Drawing.Size(25, 21);
            this.checkBoxJ5.TabIndex = 18;
            this.checkBoxJ5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxJ5.UseVisualStyleBackColor = true;
            this.checkBoxJ5.CheckedChanged += new System.EventHandler(this.Justify_CheckedChanged);
            // 
            // checkBoxJ4
            // 
            this.checkBoxJ4.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxJ4.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxJ4.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.checkBoxJ4.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxJ4.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.checkBoxJ4.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxJ4.Image")));
            this.checkBoxJ4.Location = new System.Drawing.Point(91, 68);
            this.checkBoxJ4.Name = "checkBoxJ4";
            this.checkBoxJ4.Size = new System.Drawing.Size(25, 21);
            this.checkBoxJ4.TabIndex = 17;
            this.checkBoxJ4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxJ4.UseVisualStyleBackColor = true;
            this.checkBoxJ4.CheckedChanged += new System.EventHandler(this.Justify_CheckedChanged);
            // 
            // checkBoxJ3
            // 
            this.checkBoxJ3.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxJ3.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxJ3.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.checkBoxJ3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxJ3.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.checkBoxJ3.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxJ3.Image")));
            this.checkBoxJ3.Location = new System.Drawing.Point(57, 68);
            this.checkBoxJ3.Name = "checkBoxJ3";
            this.checkBoxJ3.Size = new System.Drawing.Size(25, 21);
            this.checkBoxJ3.TabIndex = 16;
            this.checkBoxJ3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxJ3.UseVisualStyleBackColor = true;
            this.checkBoxJ3.CheckedChanged += new System.EventHandler(this.Justify_CheckedChanged);
            // 
            // checkBoxJ2
            // 
            this.checkBoxJ2.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxJ2.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxJ2.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.checkBoxJ2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxJ2.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.checkBoxJ2.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxJ2.Image")));
            this.checkBoxJ2.Location = new System.Drawing.Point(32, 68);
            this.checkBoxJ2.Name = "checkBoxJ2";
            this.checkBoxJ2.Size = new System.Drawing.Size(25, 21);
            this.checkBoxJ2.TabIndex = 15;
            this.checkBoxJ2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxJ2.UseVisualStyleBackColor = true;
            this.checkBoxJ2.CheckedChanged += new System.EventHandler(this.Justify_CheckedChanged);
            // 
            // checkBoxJ1
            // 
            this.checkBoxJ1.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxJ1.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxJ1.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.checkBoxJ1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxJ1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.checkBoxJ1.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxJ1.Image")));
            this.checkBoxJ1.Location = new System.Drawing.Point(7, 68);
            this.checkBoxJ1.Name = "checkBoxJ1";
            this.checkBoxJ1.Size = new System.Drawing.Size(25, 21);
            this.checkBoxJ1.TabIndex = 14;
            this.checkBoxJ1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxJ1.UseVisualStyleBackColor = true;
            this.checkBoxJ1.CheckedChanged += new System.EventHandler(this.Justify_CheckedChanged);
            // 
            // labelHeight
            // 
            this.labelHeight.AutoSize = true;
            this.labelHeight.Location = new System.Drawing.Point(291, 45);
            this.labelHeight.Name = "labelHeight";
            this.labelHeight.Size = new System.Drawing.Size(38, 13);
            this.labelHeight.TabIndex = 8;
            this.labelHeight.Text = "Height";
            // 
            // checkBoxStrikethrough
            // 
            this.checkBoxStrikethrough.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxStrikethrough.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxStrikethrough.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.checkBoxStrikethrough.Font = new System.Drawing.Font("Arial", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Strikeout))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBoxStrikethrough.Location = new System.Drawing.Point(506, 42);
            this.checkBoxStrikethrough.Name = "checkBoxStrikethrough";
            this.checkBoxStrikethrough.Size = new System.Drawing.Size(25, 21);
            this.checkBoxStrikethrough.TabIndex = 13;
            this.checkBoxStrikethrough.Text = "S";
            this.checkBoxStrikethrough.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.checkBoxStrikethrough.UseVisualStyleBackColor = true;
            // 
            // checkBoxUnderline
            // 
            this.checkBoxUnderline.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxUnderline.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxUnderline.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.checkBoxUnderline.Font = new System.Drawing.Font("Arial", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBoxUnderline.Location = new System.Drawing.Point(481, 42);
            this.checkBoxUnderline.Name = "checkBoxUnderline";
            this.checkBoxUnderline.Size = new System.Drawing.Size(25, 21);
            this.checkBoxUnderline.TabIndex = 12;
            this.checkBoxUnderline.Text = "U";
            this.checkBoxUnderline.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.checkBoxUnderline.UseVisualStyleBackColor = true;
            // 
            // labelRotation
            // 
            this.labelRotation.AutoSize = true;
            this.labelRotation.Location = new System.Drawing.Point(291, 16);
            this.labelRotation.Name = "labelRotation";
            this.labelRotation.Size = new System.Drawing.Size(47, 13);
            this.labelRotation.TabIndex = 4;
            this.labelRotation.Text = "Rotation";
            // 
            // checkBoxItalic
            // 
            this.checkBoxItalic.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxItalic.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxItalic.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.checkBoxItalic.Font = new System.Drawing.Font("Arial", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBoxItalic.Location = new System.Drawing.Point(456, 42);
            this.checkBoxItalic.Name = "checkBoxItalic";
            this.checkBoxItalic.Size = new System.Drawing.Size(25, 21);
            this.checkBoxItalic.TabIndex = 11;
            this.checkBoxItalic.Text = "I";
            this.checkBoxItalic.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxItalic.UseVisualStyleBackColor = true;
            // 
            // checkBoxBold
            // 
            this.checkBoxBold.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxBold.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxBold.Checked = true;
            this.checkBoxBold.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxBold.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.checkBoxBold.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.checkBoxBold.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.checkBoxBold.Location = new System.Drawing.Point(431, 42);
            this.checkBoxBold.Name = "checkBoxBold";
            this.checkBoxBold.Size = new System.Drawing.Size(25, 21);
            this.checkBoxBold.TabIndex = 10;
            this.checkBoxBold.Text = "B";
            this.checkBoxBold.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxBold.UseVisualStyleBackColor = true;
            // 
            // textBoxRotation
            // 
            this.textBoxRotation.HideOnEnter = false;
            this.textBoxRotation.Location = new System.Drawing.Point(346, 13);
            this.textBoxRotation.Name = "textBoxRotation";
            this.textBoxRotation.Size = new System.Drawing.Size(72, 20);
            this.textBoxRotation.TabIndex = 5;
            this.textBoxRotation.UpperCase = false;
            // 
            // textBoxHeight
            // 
            this.textBoxHeight.HideOnEnter = false;
            this.textBoxHeight.Location = new System.Drawing.Point(346, 42);
            this.textBoxHeight.Name = "textBoxHeight";
            this.textBoxHeight.Size = new System.Drawing.Size(72, 20);
            this.textBoxHeight.TabIndex = 9;
            this.textBoxHeight.UpperCase = false;
            // 
            // cbFont
            // 
            this.cbFont.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFont.FormattingEnabled = true;
            this.cbFont.HideOnEnter = false;
            this.cbFont.Location = new System.Drawing.Point(6, 42);
            this.cbFont.Name = "cbFont";
            this.cbFont.Size = new System.Drawing.Size(278, 21);
            this.cbFont.TabIndex = 7;
            this.cbFont.UpperCase = false;
            this.cbFont.SelectedIndexChanged += new System.EventHandler(this.cbSelection_SelectedIndexChanged);
            // 
            // textBoxXY02
            // 
            this.textBoxXY02.HideOnEnter = false;
            this.textBoxXY02.Location = new System.Drawing.Point(194, 13);
            this.textBoxXY02.Name = "textBoxXY02";
            this.textBoxXY02.Size = new System.Drawing.Size(90, 20);
            this.textBoxXY02.TabIndex = 3;
            this.textBoxXY02.UpperCase = false;
            // 
            // labelXY02
            // 
            this.labelXY02.AutoSize = true;
            this.labelXY02.Location = new System.Drawing.Point(146, 16);
            this.labelXY02.Name = "labelXY02";
            this.labelXY02.Size = new System.Drawing.Size(33, 13);
            this.labelXY02.TabIndex = 2;
            this.labelXY02.Text = "North";
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatAppearance.BorderSize = 0;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCancel.Location = new System.Drawing.Point(554, 110);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(10, 21);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.TabStop = false;
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // textBoxText
            // 
            this.textBoxText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxText.HideOnEnter = false;
            this.textBoxText.Location = new System.Drawing.Point(8, 6);
            this.textBoxText.Multiline = true;
            this.textBoxText.Name = "textBoxText";
            this.textBoxText.Size = new System.Drawing.Size(574, 64);
            this.textBoxText.TabIndex = 0;
            this.textBoxText.UpperCase = false;
            // 
            // FrmText
            // 
            this.AcceptButton = this.buttonStore;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(589, 175);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.textBoxText);
            this.Controls.Add(this.groupBox01);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmText";
            this.ShowInTaskbar = false;
            this.Text = "New Text";
            this.groupBox01.ResumeLayout(false);
            this.groupBox01.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #endregion
    }
}
