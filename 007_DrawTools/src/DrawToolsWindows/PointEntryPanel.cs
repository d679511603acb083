/*
 * A panel docked at the bottom of the drawing area where the user enters a point number, height,
 * height rule, contour flag and code for entities queued by the drawing area. GetToolData takes
 * the first entity from dac.DataEntryStripIn into CurrentData, then either stores it at once or
 * enables the Store button and waits. Store checks and tidies the typed values, adds them to the
 * combo histories, writes them into the entity, appends it to dac.DataEntryStripOut and hands its
 * tool data to the active tool. Context menu picks are sent to dac by item name; SetSwitch toggles
 * the matching flag and SettingsSave writes flags and lists through the owner, which SettingsLoad
 * reads back. InternalSwitch is raised while code sets controls, so the height-type handler does
 * not move focus then.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Collections;
using System.Globalization;
using Base;
using ControlLib;
using ResourcesBase;
using DrawTools;
using Keys = System.Windows.Forms.Keys;

namespace DrawToolsWindows
{
// A User Control code file

public class PointEntryPanel : System.Windows.Forms.UserControl {
    /// <summary>
    /// History lists behind the point number, height and code combo boxes; WindowsListTools keeps
    /// each list and its combo in step.
    /// </summary>
    ArrayList pointlist = new ArrayList();
    ArrayList heightlist = new ArrayList();
    ArrayList codelist = new ArrayList();

    /// <summary>
    /// Tool-settings list strings as last loaded; LoadLists(true) compares against them to decide
    /// whether a combo's history must be cleared.
    /// </summary>
    string savePointList = "";
    string saveHeightList = "";
    string saveCodeList = "";

    /// <summary>
    /// When true, GetToolData stores each queued entity at once and the Store button is hidden;
    /// otherwise the user presses Store, Space on the button, or Return in a combo.
    /// </summary>
    public bool AutoStore = true;

	private ToolStripMenuItem toolStripMenuItem1;
	private ToolStripMenuItem toolStripMenuItem2;
	private ToolStripMenuItem toolStripMenuItem3;
	private ToolStripMenuItem toolStripMenuItem35;
    private ToolStripMenuItem toolStripMenuItem4;
	private ToolStripMenuItem toolStripMenuItem45;
	private ToolStripMenuItem toolStripMenuItem5;
	private ContextMenuStrip contextMenuStrip1;
	/// <summary>
	/// Localized height rules in fixed order: 0 null, 1 entered, 2 interpolated, 3 graded. Store
	/// saves the selected index as HeightRule, and SwitchFlags matches on the same texts.
	/// </summary>
	private string [] heights;
	private string [] contourableStrings;
	/// <summary>
	/// These flags are mirrored by the check marks of menu items 20, 30 and 35 and are written into
	/// every stored entity.
	/// </summary>
	private Boolean overwritepointnumber;
	private Boolean overwritepointattributes;
    private Boolean allowDuplicatePoints;

    /// <summary>
    /// Entity taken from the input queue and waiting to be stored; null means nothing is pending.
    /// </summary>
    private NewEntityBase CurrentData;
	private DrawAreaControl dac;
	private CommonSettings.CurrentSettings PgmSet;
	private ToolTip ToolTip1;
	/// <summary>
	/// True while code rather than the user changes controls; the height-type change handler does
	/// nothing while it is set.
	/// </summary>
	private bool InternalSwitch;

    private System.ComponentModel.IContainer components;
    private Label labelCode;
    private Button buttonStore;
    private Button buttonTools;
    private Label labelPointNo;
    private ComboBox comboBoxCode;
    private CheckBox checkBoxContourable;
    private ComboBox comboBoxHeight;
    private ComboBox comboBoxHeightType;
    private ComboBox comboBoxPointNo;
    private Label labelTool1;
    private Label labelTool2;
    private Button buttonClose;

    public PointEntryPanel(DrawAreaControl data)
	{
		// This call is required by the Windows Form Designer.
        dac = data;
        PgmSet = data.GetApp().PgmSet;
        // Kept true for the whole constructor, so selecting the default height type below does not
        // run SwitchFlags and steal focus.
        InternalSwitch = true;
        // Created before InitializeComponent so the context menu and tooltip can be added to it
        // and freed together in Dispose.
        components = new System.ComponentModel.Container();
		InitializeComponent();
		this.TabStop = false;		// The panel isn't a tab stop

		// Add the menu strip item (build it manually)
		contextMenuStrip1 = new ContextMenuStrip(components);
		this.toolStripMenuItem1 = new ToolStripMenuItem();
		this.toolStripMenuItem2 = new ToolStripMenuItem();
		this.toolStripMenuItem3 = new ToolStripMenuItem();
		this.toolStripMenuItem35 = new ToolStripMenuItem();
		this.toolStripMenuItem4 = new ToolStripMenuItem();
		this.toolStripMenuItem45 = new ToolStripMenuItem();
		this.toolStripMenuItem5 = new ToolStripMenuItem();
		contextMenuStrip1.Items.AddRange(new ToolStripItem[] {this.toolStripMenuItem1,this.toolStripMenuItem2,this.toolStripMenuItem3,this.toolStripMenuItem35,this.toolStripMenuItem4,this.toolStripMenuItem45,this.toolStripMenuItem5});
		contextMenuStrip1.Name = "contextMenuStrip1";
		contextMenuStrip1.ShowCheckMargin = true;
		contextMenuStrip1.ShowImageMargin = false;
		contextMenuStrip1.Size = new System.Drawing.Size(185, 70);
		// 
		// toolStripMenuItem1
		// 
		toolStripMenuItem1.Name = "10.DataEntryPanel.Reset";
		toolStripMenuItem1.Size = new System.Drawing.Size(184, 22);
		// Each item's Name is its resource key, the command string matched in SetSwitch and the
		// key saved in settings, so it must be set before Text is looked up.
		toolStripMenuItem1.Text = PDN_Resources.GetFormTextString(toolStripMenuItem1.Name,this.Name);
		// 
		// toolStripMenuItem2
		// 
		toolStripMenuItem2.Name = "20.DataEntryPanel.Replace";
		toolStripMenuItem2.Size = new System.Drawing.Size(184, 22);
		toolStripMenuItem2.Text = PDN_Resources.GetFormTextString(toolStripMenuItem2.Name,this.Name);
		// 
		// toolStripMenuItem3
		// 
		toolStripMenuItem3.Name = "30.DataEntryPanel.Replace.Attributes";
		toolStripMenuItem3.Size = new System.Drawing.Size(184, 22);
		toolStripMenuItem3.Text = PDN_Resources.GetFormTextString(toolStripMenuItem3.Name,this.Name);
        // 
        // toolStripMenuItem35
        // 
        toolStripMenuItem35.Name = "35.DataEntryPanel.Duplicate.Points";
        toolStripMenuItem35.Size = new System.Drawing.Size(184, 22);
        toolStripMenuItem35.Text = PDN_Resources.GetFormTextString(toolStripMenuItem35.Name, this.Name);
        // 
        // toolStripMenuItem4
        // 
        toolStripMenuItem4.Name = "40.DataEntryPanel.Query.Last";
		toolStripMenuItem4.Size = new System.Drawing.Size(184, 22);
		toolStripMenuItem4.Text = PDN_Resources.GetFormTextString(toolStripMenuItem4.Name,this.Name);
        // 
        // toolStripMenuItem45
        // 
        toolStripMenuItem45.Name = "45.DataEntryPanel.Favourites";
        toolStripMenuItem45.Size = new System.Drawing.Size(184, 22);
        toolStripMenuItem45.Text = PDN_Resources.GetFormTextString(toolStripMenuItem45.Name, this.Name);
        // 
		// toolStripMenuItem5
		// 
		toolStripMenuItem5.Name = "50.DataEntryPanel.AutoStore";
		toolStripMenuItem5.Size = new System.Drawing.Size(184, 22);
		toolStripMenuItem5.Text = PDN_Resources.GetFormTextString(toolStripMenuItem5.Name,this.Name);
		// Starts checked to match the initial AutoStore value of true.
		toolStripMenuItem5.Checked = true;
		// 
		// Add the menu strip item to the Tools button
		this.buttonTools.ContextMenuStrip = contextMenuStrip1;
		// Add the menu strip item to the panel itself
		this.ContextMenuStrip = contextMenuStrip1;

		// We need to know whether height switch is in height entered mode or not
        heights = new string[] { PDN_Resources.GetFormTextString("NullHeight", this.Name), PDN_Resources.GetFormTextString("EnterHeight", this.Name),
                                 PDN_Resources.GetFormTextString("Interpolate", this.Name), PDN_Resources.GetFormTextString("Grade", this.Name) };
        contourableStrings = new string[] { PDN_Resources.GetFormTextString("Contourable", this.Name), PDN_Resources.GetFormTextString("NonCont", this.Name) };
		// The height type combo is a DropDownList, so only these four texts can be selected; the
		// default is entered height.
		comboBoxHeightType.Items.AddRange(heights);
        comboBoxHeightType.Text = heights[1];
        checkBoxContourable.Text = contourableStrings[0];
		checkBoxContourable.Checked = true;

		// Hook into relevant events for the context menu strip
		this.ContextMenuStrip.ItemClicked += new ToolStripItemClickedEventHandler(ContextMenuStrip_Click);

        // Hook into the focus events (so that sub control events can be detected)
        this.Enter += new EventHandler(PointEntryPanel_GotFocus);
        // Enter/Leave also fire when focus moves into or out of a child control, while
        // GotFocus/LostFocus cover the panel itself; both pairs keep dac.PointEntryToolBarHasFocus
        // current.
        this.Leave += new EventHandler(PointEntryPanel_LostFocus);
        this.GotFocus += new EventHandler(PointEntryPanel_GotFocus);
        this.LostFocus += new EventHandler(PointEntryPanel_LostFocus);

        this.Dock = DockStyle.Bottom;

        CurrentData = null;
        ToolTip1 = new ToolTip(components);
        ToolTip1.AutoPopDelay = 5000;
        ToolTip1.InitialDelay = 1000;
        ToolTip1.ReshowDelay = 500;
        ToolTip1.ShowAlways = true;
        ControlTools.ToolTipSet(PgmSet, comboBoxPointNo, ToolTip1, this.Name);
        ControlTools.ToolTipSet(PgmSet, comboBoxHeight, ToolTip1, this.Name);
        ControlTools.ToolTipSet(PgmSet, comboBoxCode, ToolTip1, this.Name);
        ControlTools.ToolTipSet(PgmSet, checkBoxContourable, ToolTip1, this.Name);
        ControlTools.ToolTipSet(PgmSet, comboBoxHeightType, ToolTip1, this.Name);
        ControlTools.ToolTipSet(PgmSet, buttonStore, ToolTip1, this.Name);
        ControlTools.ToolTipSetAllTypes(PgmSet, buttonTools, ToolTip1, this.Name);
        ControlTools.ToolTipSetAllTypes(PgmSet, labelTool1, ToolTip1, this.Name);
        ControlTools.ToolTipSetAllTypes(PgmSet, labelTool2, ToolTip1, this.Name);

        labelCode.Text = PDN_Resources.GetFormTextString(labelCode.Name, this.Name);
        labelPointNo.Text = PDN_Resources.GetFormTextString(labelPointNo.Name, this.Name);

        // The indicator labels stay hidden until SetToolIndicator finds a flag to show.
        labelTool1.Visible = false;
        labelTool2.Visible = false;

        // Fills the combos from tool settings without clearing anything, since the histories are
        // still empty.
        LoadLists(false);
        // From here on, changes to the height type come from the user and are handled.
        InternalSwitch = false;
    }

    private void PointEntryPanel_LostFocus(object sender, EventArgs e)
    {
        dac.PointEntryToolBarHasFocus = false;
    }

    private void PointEntryPanel_GotFocus(object sender, EventArgs e)
    {
        dac.PointEntryToolBarHasFocus = true;
    }

    /// <summary>
    /// InternalSwitch is saved and restored rather than cleared, because the constructor calls this
    /// while it is already true. With resetList, a combo is cleared only when its settings string
    /// differs, ignoring case, from the last one loaded; an unchanged "1/2/3" keeps any entries the
    /// user added. Lists are split on '/'.
    /// </summary>
    public void LoadLists(bool resetList)
    {
        bool saveInternalData = InternalSwitch;
        InternalSwitch = true;
        if (resetList)
        { // Reset the lists
            if (String.Compare(savePointList, PgmSet.GetToolSettings.PointNumberList, true) != 0)
            {
                comboBoxPointNo.Items.Clear();
                pointlist.Clear();
            }
            if (String.Compare(saveHeightList, PgmSet.GetToolSettings.PointHeightList, true) != 0)
            {
                comboBoxHeight.Items.Clear();
                heightlist.Clear();
            }
            if (String.Compare(saveCodeList, PgmSet.GetToolSettings.PointCodeList, true) != 0)
            {
                comboBoxCode.Items.Clear();
                codelist.Clear();
            }
        }
        // Put the items on the lists into the message boxes
        WindowsListTools.LoadCombo(comboBoxPointNo, pointlist, PgmSet.GetToolSettings.PointNumberList, '/');
        WindowsListTools.LoadCombo(comboBoxHeight, heightlist, PgmSet.GetToolSettings.PointHeightList, '/');
        WindowsListTools.LoadCombo(comboBoxCode, codelist, PgmSet.GetToolSettings.PointCodeList, '/');
        savePointList = PgmSet.GetToolSettings.PointNumberList;
        saveHeightList = PgmSet.GetToolSettings.PointHeightList;
        saveCodeList = PgmSet.GetToolSettings.PointCodeList;
        InternalSwitch = saveInternalData;
    }

    /// <summary>
    /// Builds a flat list of alternating name and value entries. Only the toggle items and the four
    /// combos are saved, while reset, query and favourites are not. The data must be handed over
    /// before the save command is sent. The indicators are refreshed afterwards, so every saved
    /// change is shown.
    /// </summary>
    public void SettingsSave()
	{
        ArrayList settingPairs = new ArrayList();
        settingPairs.Add(toolStripMenuItem2.Name);
        settingPairs.Add(ControlTools.ControlGetString(toolStripMenuItem2));
        settingPairs.Add(toolStripMenuItem3.Name);
        settingPairs.Add(ControlTools.ControlGetString(toolStripMenuItem3));
        settingPairs.Add(toolStripMenuItem35.Name);
        settingPairs.Add(ControlTools.ControlGetString(toolStripMenuItem35));
        settingPairs.Add(toolStripMenuItem5.Name);
        settingPairs.Add(ControlTools.ControlGetString(toolStripMenuItem5));
        // Save string data
        settingPairs.Add(comboBoxPointNo.Name);
        settingPairs.Add(ControlTools.ControlGetComboString(comboBoxPointNo));
        settingPairs.Add(comboBoxHeight.Name);
        settingPairs.Add(ControlTools.ControlGetComboString(comboBoxHeight));
        settingPairs.Add(comboBoxCode.Name);
        settingPairs.Add(ControlTools.ControlGetComboString(comboBoxCode));
        settingPairs.Add(comboBoxHeightType.Name);
        settingPairs.Add(ControlTools.ControlGetString(comboBoxHeightType));
        dac.Owner.SetArrayData("FormMngControl.AddExtra", settingPairs);
        dac.Owner.SendCommand("FormMngControl.SaveSettings");
        SetToolIndicator();
    }

    /// <summary>
    /// Allow-duplicates overrides the rest and shows only "+". Otherwise labelTool1 shows "N" for
    /// overwrite number and labelTool2 shows "A" for overwrite attributes, on its own or together.
    /// For example, number off and attributes on shows only the second label.
    /// </summary>
    public void SetToolIndicator()
    {
        labelTool1.Text = "";
        labelTool2.Text = "";
        labelTool1.Visible = false;
        labelTool2.Visible = false;
        if (allowDuplicatePoints)
        {
            labelTool1.Text = "+";
            labelTool1.Visible = true;
            return;
        }
        if (overwritepointnumber)
        {
            labelTool1.Text = "N";
            labelTool1.Visible = true;
            if (overwritepointattributes)
            {
                labelTool2.Text = "A";
                labelTool2.Visible = true;
            }
        }
        else if (overwritepointattributes)
        {
            labelTool2.Text = "A";
            labelTool2.Visible = true;
        }
    }

    /// <summary>
    /// Reads the alternating name/value pairs written by SettingsSave. "Y" means true and any other
    /// value false. An odd count makes items[i + 1] throw on the last name, and the empty catch
    /// leaves the settings applied so far in place. The indicators are refreshed even when loading
    /// fails.
    /// </summary>
    public void SettingsLoad()
	{
		try
		{
            string[] items = dac.Owner.GetStringData("FormMngControl.GetExtra");
			if (items != null)
			{
				if (items.Length>1)
				{
					// Steps by two, so i always points at a name and i + 1 at its value.
					for (int i=0; i<items.Length; i= i+2)
					{
						string name=items[i];
						string data=items[i+1];
						if (name==toolStripMenuItem2.Name)
						{  // Override flag
							overwritepointnumber=toolStripMenuItem2.Checked=(data=="Y");
						}
						if (name==toolStripMenuItem3.Name)
						{  // Override attributes flag
							overwritepointattributes=toolStripMenuItem3.Checked=(data=="Y");
						}
						if (name==toolStripMenuItem35.Name)
						{  // allow duplicate points flag
                            allowDuplicatePoints = toolStripMenuItem35.Checked = (data == "Y");
                        }
                        // This runs for every pair, not only the duplicate-points one, so dac is
                        // updated with whatever the flag holds at that point.
                        dac.AllowDuplicatePoint = allowDuplicatePoints;
						if (name==toolStripMenuItem5.Name)
						{  // Autostore flag
							AutoStore=toolStripMenuItem5.Checked=(data=="Y");
						}
						// Set the visibility of the store button
						buttonStore.Visible=!AutoStore;
						// Combo values are '/'-separated lists loaded into both the combo and its
						// history list.
						if (name==comboBoxPointNo.Name)
						{
							// Load the list box and set its contents
							WindowsListTools.LoadCombo(comboBoxPointNo, pointlist, data, '/');
						}
						if (name==comboBoxHeight.Name)
						{
                            WindowsListTools.LoadCombo(comboBoxHeight, heightlist, data, '/');
						}
						if (name==comboBoxCode.Name)
						{
                            WindowsListTools.LoadCombo(comboBoxCode, codelist, data, '/');
						}
						if (name==comboBoxHeightType.Name)
						{  // Height entry checkbox
						   // Switch to specified index
							if (!String.IsNullOrEmpty(data))
							{
								// Selecting by text in the DropDownList, then setting the height
								// box state without moving focus.
								comboBoxHeightType.Text=data;
								SwitchFlags(comboBoxHeightType.SelectedItem.ToString(), false);
                            }
						}
					}
				}
			}
		}
		catch
		{}
        SetToolIndicator();
    }

	/// <summary>
	/// Runs whatever the menu item name selects; unknown names change nothing. Every path ends with
	/// SettingsSave, so each pick is saved and the indicators redrawn.
	/// </summary>
	public void SetSwitch(string name) // Check for menu switches
	{
		if (name=="10.DataEntryPanel.Reset")
		{  // Reset settings
			// Raised so that switching to null height does not move focus. Reset leaves AutoStore
			// alone but unchecks contourable, which the constructor checks.
			InternalSwitch=true;
			comboBoxPointNo.Text="";
			comboBoxHeight.Text="";
			comboBoxCode.Text="";
			comboBoxHeightType.Text=heights[0]; // Null heights
			SwitchFlags(comboBoxHeightType.SelectedItem.ToString(), false);
			InternalSwitch=false;
			// Clear menu item flags
			toolStripMenuItem2.Checked=overwritepointnumber=false;
			toolStripMenuItem3.Checked=overwritepointattributes=false;
		    toolStripMenuItem35.Checked = allowDuplicatePoints = false;
            dac.AllowDuplicatePoint = allowDuplicatePoints;
            checkBoxContourable.Checked = false;
        }
        else if (name=="20.DataEntryPanel.Replace")
		{  // Overwrite point flag
			overwritepointnumber=!overwritepointnumber;
			toolStripMenuItem2.Checked=overwritepointnumber;
		}
		else if (name=="30.DataEntryPanel.Replace.Attributes")
		{  // Overwrite point attributes flag
			overwritepointattributes=!overwritepointattributes;
			toolStripMenuItem3.Checked=overwritepointattributes;
        }
        else if (name == "35.DataEntryPanel.Duplicate.Points")
		{  // allow duplicate point flag
			// dac is told as well, because it keeps its own copy of the duplicate-points flag.
			allowDuplicatePoints =! allowDuplicatePoints;
			toolStripMenuItem35.Checked=allowDuplicatePoints;
            dac.AllowDuplicatePoint = allowDuplicatePoints;
        }
        else if (name == "40.DataEntryPanel.Query.Last")
		{  // Query last point text
            dac.CommandQueryPoint(true);
        }
        else if (name == "45.DataEntryPanel.Favourites")
		{  // Code favourites
            dac.PostCommand("Tools.Options.Points");
        }
        else if (name == "50.DataEntryPanel.AutoStore")
        {  // AutoStore flag
			AutoStore=!AutoStore;
			toolStripMenuItem5.Checked=AutoStore;
			//Set the visibility of the store button
			buttonStore.Visible=!AutoStore;
			// Repaints the panel after the Store button's visibility changes.
			this.Invalidate();
		}
		SettingsSave();
	}

	public void GetToolData()
	{
		GetToolData(false);
	}

	/// <summary>
	/// Takes entities from the front of the queue, one per call; an empty queue leaves CurrentData
	/// as it was. The single | gives the same result as || for these two bools. In manual mode the
	/// entity stays in CurrentData until a Store call.
	/// </summary>
	public void GetToolData(bool auto)
	{
		// Put the current datae item into a local structure and strip it from the datastripin list
		if (dac.DataEntryStripIn.Count>0)
		{
			CurrentData = (NewEntityBase)(dac.DataEntryStripIn[0]);
			dac.DataEntryStripIn.RemoveAt(0);
			if (AutoStore|auto) Store(true);
			else
			{
				buttonStore.Enabled=true;
				dac.StatusMessage("",PDN_Resources.GetString("PointEntryPanel.Prompt.1000.Text"));
			}
		}
	}

	private void buttonStore_Click(object sender, System.EventArgs e)
	{
		Store();
	}

	public void Store()
	{
		Store(false);
	}

	/// <summary>
	/// Does nothing when called off the control's thread, since InvokeRequired is then true and no
	/// other path is taken.
	/// </summary>
	public void Store(bool autostoreflag)
	{
		int addedCount = 0;
        if (!this.InvokeRequired)
        {
            // Do some edits
            try
            {
                // A point number that NumberValue rates as negative, or that makes it throw, is
                // cleared before it is stored.
                string number = comboBoxPointNo.Text;
                if (!String.IsNullOrEmpty(number))
                {
                    if (PgmSet.NumberValue(number.Trim()) < 0)
                    {
                        comboBoxPointNo.Text = "";
                    }
                }
            }
            catch
            {
                comboBoxPointNo.Text = "";
            }
            try
            {
                // The height is only parsed as a check; its result is discarded, and text that
                // makes DistanceValue throw is cleared.
                string height = comboBoxHeight.Text;
                if (!String.IsNullOrEmpty(height))
                {
                    PgmSet.DistanceValue(height.Trim());
                }
            }
            catch
            {
                comboBoxHeight.Text = "";
            }
            // Load the list box and set its contents
            addedCount = addedCount + WindowsListTools.ReloadCombo(comboBoxPointNo, pointlist, comboBoxPointNo.Text.Trim());
            addedCount = addedCount + WindowsListTools.ReloadCombo(comboBoxHeight, heightlist, comboBoxHeight.Text.Trim());
            addedCount = addedCount + WindowsListTools.ReloadCombo(comboBoxCode, codelist, comboBoxCode.Text.Trim());

            // Store the point and height data
            if (CurrentData != null)
            {  // Save the edited data
                CurrentData.Store("Point", comboBoxPointNo.Text);
                // Rule is the index of the selected height type in heights, for example 2 for the
                // interpolate text; it stays 1 if no text matches.
                int rule = 1;
                int i = 0;
                foreach (string str in heights)
                {
                    if (str == comboBoxHeightType.SelectedItem.ToString()) { rule = i; break; }
                    i++;
                }
                // Invariant culture keeps numbers and bools the same in any locale. Contourable is
                // written as "True"/"False", while the three flags below use lowercase
                // "true"/"false".
                CurrentData.Store("HeightRule", rule.ToString(CultureInfo.InvariantCulture));
                CurrentData.Store("Height", comboBoxHeight.Text);
                CurrentData.Store("Contourable", checkBoxContourable.Checked.ToString(CultureInfo.InvariantCulture));
                CurrentData.Store("Code", comboBoxCode.Text);
                CurrentData.Store("OverWritePoint", overwritepointnumber ? "true" : "false");
                CurrentData.Store("OverWritePointAttributes", overwritepointattributes ? "true" : "false");
                CurrentData.Store("AllowDuplicatePoints", allowDuplicatePoints ? "true" : "false");
                CurrentData.SetEx();
            }
            // With nothing pending there is nothing to store: the active tool is put back as it
            // was and the method returns.
            if (CurrentData == null)
            { // Invalid data
                if (addedCount == 0) dac.StatusMessage("", PDN_Resources.GetString("PointEntryPanel.Error.1000.Text"));
                // Restore the tool in previous state (panel will still have focus)
                dac.ToolGetActive().ToolRestore();
                return;
            }
            // Store the results and then reset the data structures
            dac.DataEntryStripOut.Add(CurrentData);
            // Update the new entity in the datastrip
            if (dac.ToolGetActive().NewEntity(dac, CurrentData.ToolData))
            {
                dac.ToolGetActive().ToolRestore();
                CurrentData = null;
                buttonStore.Enabled = false;
            }
        }
	}

	/// <summary>
	/// The toggle-button text flips between the two localized strings to show the current state.
	/// </summary>
	private void checkBoxContourable_CheckedChanged(object sender, System.EventArgs e)
	{
		if (checkBoxContourable.Checked)
		{
			checkBoxContourable.Text=contourableStrings[0];
		}
		else
		{
			checkBoxContourable.Text=contourableStrings[1];
		}
	}

	private void buttonTools_Click(object sender, System.EventArgs e)
	{
		// MousePosition and ContextMenuStrip.Show both use screen coordinates, so the menu opens
		// 10 pixels right of and 15 pixels below the cursor.
		System.Drawing.Point p = new System.Drawing.Point(System.Windows.Forms.Control.MousePosition.X, System.Windows.Forms.Control.MousePosition.Y);
		p.X = p.X + 10; p.Y=p.Y+15;
		this.ContextMenuStrip.Show(p);
	}

    /// <summary>
    /// Null and interpolated heights disable the height box and send focus to the code box; entered
    /// and graded heights enable it and focus it. Focus moves only when focus is true, which is the
    /// case for user changes. Any other text leaves the box as it is.
    /// </summary>
    private void SwitchFlags(string data, bool focus)
	{ // Based on the value of the src we need to
	  // 1. If method set text box to disabled & supply * as height
	  // 2. If manual set main text box to enabled
		if (data==heights[0])
		{  // Null height
			comboBoxHeight.Enabled=false;
			if (focus) comboBoxCode.Focus();
		}
		else if (data==heights[1])
		{  // Manual height
			comboBoxHeight.Enabled=true;
			if (focus) comboBoxHeight.Focus();
		}
		else if (data==heights[2])
		{  // Interpolated height
			comboBoxHeight.Enabled=false;
			if (focus) comboBoxCode.Focus();
		}
        else if (data == heights[3])
		{  // Graded height
			comboBoxHeight.Enabled=true;
			if (focus) comboBoxHeight.Focus();
		}
    }

	private void comboBoxHeightType_SelectedValueChanged(object sender, System.EventArgs e)
	{
		// SelectedItem is checked for null because the change event can also fire when nothing is
		// selected.
		if (!InternalSwitch) // This filters out when data is being set internally
        {   if (comboBoxHeightType.SelectedItem != null)
            {
		        // Switch based on the value of the drop down list etc
		        SwitchFlags(comboBoxHeightType.SelectedItem.ToString(), true);
	        }
	    }
	}

	private void buttonStore_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
	{
		// Lets the Store button store from the keyboard.
		if (e.KeyCode==Keys.Space)
		{ // AutoStore the data
			Store();
		}
	}

    /// <summary>
    /// Also wired to KeyUp on the point, height and code combos, so Return in any of them stores
    /// the pending entity. Thread.Sleep(0) yields the rest of the time slice first.
    /// </summary>
    private void PointEntryPanel_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Return)
        { // Enter pressed - store the data
            Thread.Sleep(0);
            Store(true);
        }
    }

    private void ContextMenuStrip_Click(object sender, ToolStripItemClickedEventArgs e)
	{
		// Only plain menu items are handled, and only when dac has an owner; items with submenus
		// only open them.
		if (e.ClickedItem.GetType()==typeof(ToolStripMenuItem) && dac.Owner !=null)
		{
			ToolStripMenuItem item = (ToolStripMenuItem)e.ClickedItem;
			if (!(item.HasDropDownItems))
			{ // Only do this for the final item press
				// Close the menu strip (rather than hiding it)
				this.ContextMenuStrip.Visible=false;
				Base.Platform.Execute(Base.Task.DoEvents);
				dac.SendMessage(74, item.Name, dac.ControlID);
			}
		}
	}

	private void PointEntryPanel_MouseUp(object sender, MouseEventArgs e)
	{
		// The check marks are set again from the fields, so the menu shows the current flags even
		// if they changed without a click.
		if (e.Button== MouseButtons.Right)
		{ // Right button pressed - must be a context menu strip request - adjust edit point list menu flags
			toolStripMenuItem2.Checked = overwritepointnumber;
			toolStripMenuItem3.Checked = overwritepointattributes;
		    toolStripMenuItem35.Checked = allowDuplicatePoints;
            toolStripMenuItem5.Checked = AutoStore;
        }
	}

	private void comboBoxCode_TextChanged(object sender, System.EventArgs e)
	{
		// Codes are kept in upper case. The caret position is restored after the text is replaced.
		// The new text triggers this handler once more, but then it already matches and stops.
		if (comboBoxCode.Text!=comboBoxCode.Text.ToUpper())
		{
			int i=comboBoxCode.SelectionStart;
			comboBoxCode.Text=comboBoxCode.Text.ToUpper();
			comboBoxCode.SelectionStart=i;
		}
	}

    private void buttonClose_Click(object sender, EventArgs e)
    {
        // Sends a fixed command name through the same message path as the menu items.
        Base.Platform.Execute(Base.Task.DoEvents);
        dac.SendMessage(74, "50.Enter.Point.Attributes", dac.ControlID);
    }

    protected override void Dispose(bool disposing)
    {
        // Frees the context menu and tooltip that the constructor added to components.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates and lays out the child controls left to right in tab order. The point, height and
    /// code combos share the Return handler. labelTool1 and labelTool2 sit one above the other
    /// beside the Store button, and their placeholder text is replaced by SetToolIndicator.
    /// </summary>
    private void InitializeComponent()
    {
        this.comboBoxPointNo = new ComboBox();
        this.comboBoxHeightType = new ComboBox();
        this.comboBoxHeight = new ComboBox();
        this.checkBoxContourable = new CheckBox();
        this.comboBoxCode = new ComboBox();
        this.buttonTools = new Button();
        this.buttonStore = new Button();
        this.labelPointNo = new Label();
        this.labelCode = new Label();
        this.labelTool1 = new Label();
        this.labelTool2 = new Label();
        this.buttonClose = new Button();
        this.SuspendLayout();
        // 
        // comboBoxPointNo
        // 
        this.comboBoxPointNo.FormattingEnabled = true;
        this.comboBoxPointNo.Location = new System.Drawing.Point(37, 4);
        this.comboBoxPointNo.Name = "comboBoxPointNo";
        this.comboBoxPointNo.Size = new System.Drawing.Size(83, 21);
        this.comboBoxPointNo.TabIndex = 1;
        this.comboBoxPointNo.KeyUp += new KeyEventHandler(this.PointEntryPanel_KeyDown);
        // 
        // comboBoxHeightType
        // 
        this.comboBoxHeightType.DropDownStyle = ComboBoxStyle.DropDownList;
        this.comboBoxHeightType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        this.comboBoxHeightType.FormattingEnabled = true;
        this.comboBoxHeightType.Location = new System.Drawing.Point(151, 4);
        this.comboBoxHeightType.Name = "comboBoxHeightType";
        this.comboBoxHeightType.Size = new System.Drawing.Size(97, 21);
        this.comboBoxHeightType.TabIndex = 2;
        this.comboBoxHeightType.SelectedValueChanged += new EventHandler(this.comboBoxHeightType_SelectedValueChanged);
        // 
        // comboBoxHeight
        // 
        this.comboBoxHeight.FormattingEnabled = true;
        this.comboBoxHeight.Location = new System.Drawing.Point(250, 4);
        this.comboBoxHeight.Name = "comboBoxHeight";
        this.comboBoxHeight.Size = new System.Drawing.Size(91, 21);
        this.comboBoxHeight.TabIndex = 3;
        this.comboBoxHeight.KeyUp += new KeyEventHandler(this.PointEntryPanel_KeyDown);
        // 
        // checkBoxContourable
        // 
        this.checkBoxContourable.Appearance = Appearance.Button;
        this.checkBoxContourable.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.checkBoxContourable.FlatAppearance.BorderSize = 0;
        this.checkBoxContourable.FlatStyle = FlatStyle.Flat;
        this.checkBoxContourable.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        this.checkBoxContourable.Location = new System.Drawing.Point(347, 4);
        this.checkBoxContourable.Name = "checkBoxContourable";
        this.checkBoxContourable.Size = new System.Drawing.Size(79, 22);
        this.checkBoxContourable.TabIndex = 4;
        this.checkBoxContourable.Text = "Contourable";
        this.checkBoxContourable.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.checkBoxContourable.UseVisualStyleBackColor = true;
        this.checkBoxContourable.CheckedChanged += new EventHandler(this.checkBoxContourable_CheckedChanged);
        // 
        // comboBoxCode
        // 
        this.comboBoxCode.FormattingEnabled = true;
        this.comboBoxCode.Location = new System.Drawing.Point(477, 4);
        this.comboBoxCode.Name = "comboBoxCode";
        this.comboBoxCode.Size = new System.Drawing.Size(135, 21);
        this.comboBoxCode.TabIndex = 6;
        this.comboBoxCode.KeyUp += new KeyEventHandler(this.PointEntryPanel_KeyDown);
        this.comboBoxCode.TextChanged += new EventHandler(this.comboBoxCode_TextChanged);
        // 
        // buttonTools
        // 
        this.buttonTools.FlatStyle = FlatStyle.Flat;
        this.buttonTools.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        this.buttonTools.Location = new System.Drawing.Point(623, 4);
        this.buttonTools.Name = "buttonTools";
        this.buttonTools.Size = new System.Drawing.Size(41, 22);
        this.buttonTools.TabIndex = 7;
        this.buttonTools.Text = "Tools";
        this.buttonTools.UseVisualStyleBackColor = true;
        this.buttonTools.Click += new EventHandler(this.buttonTools_Click);
        // 
        // buttonStore
        // 
        this.buttonStore.Location = new System.Drawing.Point(692, 4);
        this.buttonStore.Name = "buttonStore";
        this.buttonStore.Size = new System.Drawing.Size(63, 22);
        this.buttonStore.TabIndex = 8;
        this.buttonStore.Text = "Store";
        this.buttonStore.UseVisualStyleBackColor = true;
        this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
        this.buttonStore.KeyDown += new KeyEventHandler(this.buttonStore_KeyDown);
        // 
        // labelPointNo
        // 
        this.labelPointNo.AutoSize = true;
        this.labelPointNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        this.labelPointNo.Location = new System.Drawing.Point(6, 5);
        this.labelPointNo.Name = "labelPointNo";
        this.labelPointNo.Size = new System.Drawing.Size(31, 13);
        this.labelPointNo.TabIndex = 0;
        this.labelPointNo.Text = "No::";
        // 
        // labelCode
        // 
        this.labelCode.AutoSize = true;
        this.labelCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        this.labelCode.Location = new System.Drawing.Point(433, 5);
        this.labelCode.Name = "labelCode";
        this.labelCode.Size = new System.Drawing.Size(44, 13);
        this.labelCode.TabIndex = 5;
        this.labelCode.Text = "Code::";
        // 
        // labelTool1
        // 
        this.labelTool1.AutoSize = true;
        this.labelTool1.BackColor = System.Drawing.SystemColors.ActiveBorder;
        this.labelTool1.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        this.labelTool1.ForeColor = System.Drawing.Color.Red;
        this.labelTool1.Location = new System.Drawing.Point(672, 5);
        this.labelTool1.Margin = new Padding(0);
        this.labelTool1.Name = "labelTool1";
        this.labelTool1.Size = new System.Drawing.Size(12, 9);
        this.labelTool1.TabIndex = 9;
        this.labelTool1.Text = "D";
        this.labelTool1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // labelTool2
        // 
        this.labelTool2.AutoSize = true;
        this.labelTool2.BackColor = System.Drawing.SystemColors.ActiveBorder;
        this.labelTool2.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        this.labelTool2.ForeColor = System.Drawing.Color.Red;
        this.labelTool2.Location = new System.Drawing.Point(672, 17);
        this.labelTool2.Margin = new Padding(0);
        this.labelTool2.Name = "labelTool2";
        this.labelTool2.Size = new System.Drawing.Size(12, 9);
        this.labelTool2.TabIndex = 10;
        this.labelTool2.Text = "D";
        this.labelTool2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // buttonClose
        // 
        this.buttonClose.FlatAppearance.BorderSize = 0;
        this.buttonClose.FlatStyle = FlatStyle.Flat;
        this.buttonClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.buttonClose.Image = ((System.Drawing.Image)(Resource.CloseFormButton));
        this.buttonClose.Location = new System.Drawing.Point(764, 2);
        this.buttonClose.Margin = new Padding(0);
        this.buttonClose.Name = "buttonClose";
        this.buttonClose.Size = new System.Drawing.Size(14, 14);
        this.buttonClose.TabIndex = 11;
        this.buttonClose.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.buttonClose.TextImageRelation = TextImageRelation.ImageAboveText;
        this.buttonClose.UseVisualStyleBackColor = true;
        this.buttonClose.Click += new EventHandler(this.buttonClose_Click);
        // 
        // PointEntryPanel
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.AutoValidate = AutoValidate.EnableAllowFocusChange;
        this.Controls.Add(this.buttonClose);
        this.Controls.Add(this.labelTool2);
        this.Controls.Add(this.labelTool1);
        this.Controls.Add(this.comboBoxPointNo);
        this.Controls.Add(this.comboBoxHeightType);
        this.Controls.Add(this.comboBoxHeight);
        this.Controls.Add(this.checkBoxContourable);
        this.Controls.Add(this.comboBoxCode);
        this.Controls.Add(this.buttonTools);
        this.Controls.Add(this.buttonStore);
        this.Controls.Add(this.labelPointNo);
        this.Controls.Add(this.labelCode);
        this.Name = "PointEntryPanel";
        this.Size = new System.Drawing.Size(803, 33);
        this.MouseUp += new MouseEventHandler(this.PointEntryPanel_MouseUp);
        this.KeyDown += new KeyEventHandler(this.PointEntryPanel_KeyDown);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
}
