using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System;

using System.Data;
using System.Collections.Generic;

using ControlLib;
using DrawTools;
using CommonSettings;
using ResourcesBase;
using Base;
using Base.Messages;
using Keys = System.Windows.Forms.Keys;

namespace DrawToolsWindows
{
	/// <summary>
	/// Displays the Tools/Options modal form.
	/// <para>Modal form classes like this encapsualte all of the controls that will be needed to display the form and any associated data tables.</para>
	/// <para>They then use MCModalForm to handle all functions relatting to that form, typically in response to mouse clicks on buttons on that form.</para>
	/// </summary>
	internal class FrmToolsOptions : MCModalForm
	{

		#region Fields
		private MCModalForm InputForm;

		/// <summary>
		/// Holds the current page being displayed.
		/// </summary>
		private ControlBase.FormEnums.ToolsOptionsFormPages currentPage;

		private bool hitpageSave;

		/// <summary>
		/// Mechanism to alert that the profiles have been saved during the message called for form 74.
		/// <para>Allows the DrawAreaControl to process any text changes needed under this condition.</para>
		/// </summary>
		private bool reloadPageProfiles;

		/// <summary>
		/// context menu for the profile table on the Profiles tab.
		/// </summary>
		public ContextMenuStrip ProfileTableContextMenuStrip;

		/// <summary>
		/// context menu for the name table on the Names tab.
		/// </summary>
		public ContextMenuStrip NamesTableContextMenuStrip;

		/// <summary>
		/// Hold information to manage the text entries for profile list.
		/// </summary>
		private ControlLib.DataGridViewTableEntryManager profileTableManager;

		/// <summary>
		/// Hold information to manage the text entries for name table.
		/// </summary>
		private ControlLib.DataGridViewTableEntryManager namesTableManager;

		/// <summary>
		/// Hold information for the name groups manager.
		/// </summary>
		private WindowsListEntityManager listNameGroups;

		/// <summary>
		/// Holds data for the Font selection object for Point.Font1.
		/// </summary>
		WindowsListFontSelectionManager listFonts1;

		/// <summary>
		/// Holds data for the Font selection object for Point.Font2.
		/// </summary>
		WindowsListFontSelectionManager listFonts2;

		/// <summary>
		/// Holds data for the Font selection object for Point.Font3.
		/// </summary>
		WindowsListFontSelectionManager listFonts3;

		/// <summary>
		/// The profiles that are currently held in the Tools/options form.
		/// </summary>
		protected OptionProfiles profiles;

		/// <summary>
		/// Indicats if the profile needs saving when exiting.
		/// </summary>
		private bool profileDirty;

		private IContainer components;

		private Button buttonCancel;
		private Button buttonStore;
		private TabPage tabPage2;
		private TabPage tabPage1;
		private TabControl tabControl1;
		private TabPage tabPage3;
		private Button buttonApply;
		private Button buttonHelp;
		private UCTOP toolsOptionsPoint1;
		private UCTOC uctoc1;
		private UCTOOS uctoos1;
		private TabPage tabPage4;
		private UCTOU uctou1;
		private TabPage tabPage5;
		private UCTOPR uctopr1;
		private TabPage tabPage6;
		private UCTOT uctot1;
		private TabPage tabPage7;
		private UCTON ucton1;
		private TabPage tabPage8;
		private UCTOPRO uctopro1;
		private Button buttonUpdateProfile;

		Color[] colours = new Color[22];
		string[] helpTopics = new string[8];
		bool[] pageHit = new bool[8];
		private string currentPath = "";
		#endregion Fields

		#region Constructors
		/// <summary>
		/// Constructor.
		/// <para>Let other people know about ourselves yet do not allow other menus to appear.</para>
		/// </summary>
		public FrmToolsOptions(DrawAreaControl dac, string help)
			: base(dac, help)
		{
			InitializeComponent();

			AllowToolsConfigureMenuButton = false;
			// 90 is the number of edit controls across the form.
			ControlCountEdit = ControlCountEditInitial = 90;

			PageRanges = new SortedList<int, object>();

			// The ranges are contiguous from 1 to 94 and keyed in tab order. Each key must match
			// the ToolsOptionsFormPages value of the same tab, because GetCurrentControl casts the
			// loop position to that enum. ControlCountEdit and these ranges must change together
			// when a page gains or loses controls.
			PageRanges.Add(0, new Point(1, 14));
			PageRanges.Add(1, new Point(15, 32));
			PageRanges.Add(2, new Point(33, 50));
			PageRanges.Add(3, new Point(51, 66));
			PageRanges.Add(4, new Point(67, 83));
			PageRanges.Add(5, new Point(84, 92));
			PageRanges.Add(6, new Point(93, 93));
			PageRanges.Add(7, new Point(94, 94));
			helpTopics[0] = "90OpenAndSave.htm";
			helpTopics[1] = "91Colours.htm";
			helpTopics[2] = "92Points.htm";
			helpTopics[3] = "93Units.htm";
			helpTopics[4] = "94Preferences.htm";
			helpTopics[5] = "95Tools.htm";
			helpTopics[6] = "96Names.htm";
			helpTopics[7] = "97Profiles.htm";
		}
		#endregion Constructors

		#region Persistence
		/// <summary>
		/// Gets initialisation data.
		/// </summary>
		public override void MCModalForm_Load(object sender, EventArgs e)
		{
			MouseWheelToolOnly = true;
			HandleMessages = true;
			AllowAllSwitches = true;
			LoadPagePoint(false);
			InitializeHelperObjects();

			// A negative PageKeyOverride means no override, and the saved PageKey string is used
			// instead. If that string does not parse, currentPage keeps its default value, the
			// first page.
			if (PageKeyOverride < 0)
			{
				try
				{
					currentPage = (ControlBase.FormEnums.ToolsOptionsFormPages)int.Parse(PageKey);
				}
				catch { }
			}
			else currentPage = (ControlBase.FormEnums.ToolsOptionsFormPages)PageKeyOverride;

			base.MCModalForm_Load(sender, e);
			this.NamesTableContextMenuStrip = new ContextMenuStrip();
			this.NamesTableContextMenuStrip.ItemClicked +=
				new ToolStripItemClickedEventHandler(ContextMenuStrip_Click);
			this.ProfileTableContextMenuStrip = new ContextMenuStrip();
			this.ProfileTableContextMenuStrip.ItemClicked +=
				new ToolStripItemClickedEventHandler(ContextMenuStrip_Click);

			try
			{
				tabControl1.SelectedIndex = (int)currentPage;
				LoadPageSave(currentPage == ControlBase.FormEnums.ToolsOptionsFormPages.SavePage);
				LoadPageColour(currentPage == ControlBase.FormEnums.ToolsOptionsFormPages.ColourPage);
				LoadPageText(currentPage == ControlBase.FormEnums.ToolsOptionsFormPages.TextPage);
				LoadPageProfile(currentPage == ControlBase.FormEnums.ToolsOptionsFormPages.ProfilePage);
			}
			catch (Exception ex)
			{
				Dac.JobLogMng.WriteLine(ex.ToString());
			}
			SetHeading();
			RefreshInput();

			// These controls on the preferences page are addressed by their local index.
			disableControl(uctopr1.GetCurrentControl(8));
			disableControl(uctopr1.GetCurrentControl(9));
			HideControl(uctopr1.GetCurrentControl(17));

			// In school menu mode the names and profiles pages are disabled.
			if (App.PgmSet.GetGeneralSettings.SchoolMenu)
			{
				disableControl(uctopro1);
				disableControl(ucton1);
			}
			AllowF5 = false;
			SetDirty(false);
		}
		/// <summary>
		/// Saves extra built in data sets to pass back to the window that is invoked by a method.
		/// </summary>
		/// <param name="func">The name of the data set to save.  Only built in data sets are valid for this method.</param>
		public override void SetExtraData(string func)
		{
			if (func == "Form.Reload")
			{

			}
			else if(func.StartsWith("PageNameOverride."))
			{
				string tempData = GetNameDataFromString(func);
				if (tempData.Contains("Profiles"))
				{
					// This runs before Load, which reads PageKeyOverride to open the form on the
					// requested page.
					PageKeyOverride = (int)ControlBase.FormEnums.ToolsOptionsFormPages.ProfilePage;
				}
				else if (tempData.Contains("Points"))
				{
					PageKeyOverride = (int)ControlBase.FormEnums.ToolsOptionsFormPages.PointPage;
				}
			}
			else if (InputForm != null) InputForm.SetExtraData(func);
			else base.SetExtraData(func);
		}

		/// <summary>
		/// Saves extra string data sets to pass back to the window that is invoked by a method.
		/// </summary>
		/// <param name="func">The name of the data set to save.  Only built in data sets are valid for this method.</param>
		/// <param name="data">The extra data to save.</param>
		public override void SetExtraStringData(string func, string[] data)
		{
			currentPath = data[0];
			base.SetExtraStringData(func, data);
		}
		/// <summary>
		/// Saves extra integer data sets to pass back to the window that is invoked by a method.
		/// </summary>
		/// <param name="func">The name of the data set to save.  Only built in data sets are valid for this method.</param>
		/// <param name="data">The extra data to save.</param>
		public override void SetExtraIntData(string func, int[] data)
		{
			if (func == "Colors")
			{
				// Colours arrive as Win32 colour values. GetArrayData converts them back with
				// ToWin32.
				for (int ix = 0; ix < data.Length; ix++) colours[ix] = ColorTranslator.FromWin32(data[ix]);
			}
			else base.SetExtraIntData(func, data);

		}

		/// <summary>
		/// Load the font data into the fonts selection widgets.
		/// </summary>
		/// <param name="display">Indicates if the page should be displayed.</param>
		private void LoadPagePoint(bool display)
		{
			listFonts1 = new WindowsListFontSelectionManager(Dac);
			listFonts1.LoadList("");
			listFonts1.LoadListControl(toolsOptionsPoint1.GetFontCombo(1));
			listFonts2 = new WindowsListFontSelectionManager(Dac);
			listFonts2.LoadList("");
			listFonts2.LoadListControl(toolsOptionsPoint1.GetFontCombo(2));
			listFonts3 = new WindowsListFontSelectionManager(Dac);
			listFonts3.LoadList("");
			listFonts3.LoadListControl(toolsOptionsPoint1.GetFontCombo(3));

			toolsOptionsPoint1.SetDefaultFont();
		}

		/// <summary>
		/// Load the open and save data into the open and save widgets.
		/// </summary>
		/// <param name="display">Indicates if the page should be displayed.</param>
		private void LoadPageSave(bool display)
		{
			hitpageSave = true;
			uctoos1.LoadControl(true, currentPath);
		}

		/// <summary>
		/// Load the colours data into the colour widget.
		/// </summary>
		/// <param name="display">Indicates if the page should be displayed.</param>
		private void LoadPageColour(bool display)
		{
			uctoc1.LoadControl(colours);
		}

		/// <summary>
		/// Load the text object data into the text widgets.
		/// </summary>
		/// <param name="display">Indicates if the page should be displayed.</param>
		private void LoadPageText(bool display)
		{
			namesTableManager = new DataGridViewTableEntryManager(this, 60);
			namesTableManager.AddColumn("Table.Name", typeof(string), 30);
			namesTableManager.AddColumn("Table.Contents", typeof(string), 40);
			namesTableManager.AddColumn("Table.Active", typeof(bool), -40);

			namesTableManager.LoadView(ucton1.NamesDataGrid, false);
			ucton1.ButtonClick += new EventHandler(ButtonClicked);

			ContextMenuStripActive = true;
			LoadMenuStrip(NamesTableContextMenuStrip, "Menu_Context_25_Names.xml");
			ucton1.NamesDataGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(DataGridView_KeyDown);
			ucton1.NamesDataGrid.ContextMenuStrip = this.NamesTableContextMenuStrip;
			//
			//Names Table
			//

			listNameGroups = new WindowsListEntityManager();

			ucton1.GroupListBox.SelectedValueChanged += new EventHandler(ListBox_SelectedValueChanged);

			ucton1.NamesDataGrid.AllowUserToAddRows = false;
			ucton1.NamesDataGrid.AllowUserToDeleteRows = false;
			ucton1.NamesDataGrid.AllowUserToOrderColumns = true;
			ucton1.NamesDataGrid.ReadOnly = true;
			if (profiles == null) profiles = Dac.ProfileMng.LoadProfiles(true);
			LoadTableNamesText_Groups(0);
		}
		/// <summary>
		/// Loads the name groups listbox and initialses the group labels.
		/// <para>Uses the key to set the correct group to display.</para>
		/// </summary>
		/// <param name="groupix">The group display index to set to show.</param>
		public void LoadTableNamesText_Groups(int groupix)
		{
			// InternalFlag stops ListBox_SelectedValueChanged from reloading names while the group
			// list is being refilled.
			InternalFlag = true;
			namesTableManager.GetTableData().Rows.Clear();

			OptionProfile profile = profiles.GetProfile(profiles.CurrentProfile);
			if (profile != null)
			{
				profiles.CurrentProfile = profile.Key;

				ArrayList directorylist = profile.GetGroupDisplayData();
				ArrayList keylist = profile.GetGroupKeyData();
				listNameGroups.Clear();
				if (directorylist != null && keylist != null)
					listNameGroups.LoadList(keylist, directorylist);

				listNameGroups.LoadListControl(ucton1.GroupListBox);
				ucton1.GroupListBox.ClearSelected();

				// The flag is cleared before SetSelected so this selection does fire the handler,
				// which loads the names for that group.
				InternalFlag = false;
				if (ucton1.GroupListBox.Items.Count > 0)
					ucton1.GroupListBox.SetSelected(groupix, true);
			}
		}
		/// <summary>
		/// Loads the table and initialses the selected group label.
		/// <para>Uses the key to set the correct item to select.</para>
		/// </summary>
		/// <param name="namekey">The key to be itemised for the selection.</param>
		public void LoadTableNamesText(int namekey)
		{
			int groupkey = listNameGroups.GetSelectedKey(ucton1.GroupListBox);
			OptionProfile profile = profiles.GetProfile(profiles.CurrentProfile);
			if (profile != null)
			{
				namesTableManager.GetTableData().Rows.Clear();

				// Keys are renumbered before display so the composite group and name keys used for
				// selection stay unique.
				profile.ResetNameGroupKeys(groupkey); //ensure the names are unique
				ucton1.SetLabelGroup(profile.GetGroupNameDescription(groupkey));

				string tabledata = profile.GetNamesDisplayData(groupkey);
				string[] tablekeys = profile.GetNamesKeyData(groupkey);

				//set the keys first
				namesTableManager.PasteData(ucton1.NamesDataGrid, tabledata);
				namesTableManager.SetDataKeys(tablekeys);
				namesTableManager.LoadView(ucton1.NamesDataGrid, false);
				if (namekey >= 0)
				{
					// The table stores each row key as the group key times 10000 plus the name
					// key, so group 3, name 12 selects row key 30012. This assumes a group never
					// holds 10000 or more names.
					namekey = (groupkey * 10000) + namekey; //data is stored along with the group.
					namesTableManager.SelectRow(ucton1.NamesDataGrid, namekey);
				}
			}
		}
		/// <summary>
		/// Import data into the table from a spreadsheet or via a clipboard into the current table.
		/// </summary>
		/// <returns>The key for the last pasted row.</returns>
		public int TableNamesText_ImportOrPaste()
		{
			int currentkey = -1;
			SpecialName tableNamesText = null;

			int groupkey = listNameGroups.GetSelectedKey(ucton1.GroupListBox);
			System.Data.DataTable dt = namesTableManager.GetTableData();

			for (int ix = 0; ix < dt.Rows.Count; ix++)
			{
				DataRow dr = dt.Rows[ix];
				if (dr.RowState != DataRowState.Deleted) //Added, Unchanged, Modified
				{
					// Columns 1 and 2 hold the name and the contents.
					tableNamesText = new SpecialName(dr[1].ToString(), dr[2].ToString());
					bool retry = true;
					while (retry)
					{
						// A clashing name reopens the dialog. Cancelling drops that row, and the
						// key of the last added row is returned.
						if (profiles.AddName(groupkey, tableNamesText))
						{
							currentkey = tableNamesText.Key; //keep key
							retry = false;
						}
						else
						{
							retry = GetSpecialName(tableNamesText, "Names.Exists");
						}
					}
				}
			}
			return currentkey;
		}

		/// <summary>
		/// Load the Profile table data into the Profile table.
		/// </summary>
		/// <param name="display">Indicates if the page should be displayed.</param>
		private void LoadPageProfile(bool display)
		{
			profileTableManager = new DataGridViewTableEntryManager(this, 60);
			profileTableManager.AddColumn("Table.Name", typeof(string), 20, 1);
			profileTableManager.AddColumn("Table.Description", typeof(string));

			uctopro1.ButtonClick += new EventHandler(ButtonClicked);

			ContextMenuStripActive = true;
			LoadMenuStrip(ProfileTableContextMenuStrip, "Menu_Context_25_Read.xml");
			uctopro1.DataGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(DataGridView_KeyDown);
			uctopro1.DataGrid.ContextMenuStrip = this.ProfileTableContextMenuStrip;

			uctopro1.DataGrid.AllowUserToAddRows = false;
			uctopro1.DataGrid.AllowUserToDeleteRows = false;
			uctopro1.DataGrid.AllowUserToOrderColumns = true;
			uctopro1.DataGrid.ReadOnly = true;
			if (profiles == null) profiles = Dac.ProfileMng.LoadProfiles(true);
			LoadTableProfile(profiles.CurrentProfile);
		}

		/// <summary>
		/// Loads the profile table and sets the watchid row to highlight (using the key).
		/// </summary>
		/// <param name="key">The key to be itemised for the selection.</param>
		public void LoadTableProfile(int key)
		{
			profileTableManager.GetTableData().Rows.Clear();
			profiles.ResetKeys();
			string tabledata = profiles.GetDisplayData();
			string[] tablekeys = profiles.GetKeyData();

			//set the keys first
			profileTableManager.PasteData(uctopro1.DataGrid, tabledata);
			profileTableManager.SetDataKeys(tablekeys);
			profileTableManager.LoadView(uctopro1.DataGrid, false);
			if (key >= 0)
			{
				uctopro1.DataGrid.ClearSelection();
				profileTableManager.SelectRow(uctopro1.DataGrid, key);
			}
		}

		/// <summary>
		/// Manage the input of a Profile.
		/// </summary>
		/// <param name="obj">The profile data to work on.</param>
		/// <param name="head">The input form dialog title.</param>
		/// <returns>Is the input successful.</returns>
		public bool GetProfileName(OptionProfile obj, string head)
		{
			return GetProfileName(obj, head, true);
		}

		/// <summary>
		/// Manage the input of a Profile.
		/// </summary>
		/// <param name="obj">The profile data to work on.</param>
		/// <param name="head">The input form dialog title.</param>
		/// <param name="allowedit">Indicates if the text can be edited. If false sets all the controls to read only and diplays greyed text.</param>
		/// <returns>Is the input successful.</returns>
		public bool GetProfileName(OptionProfile obj, string head, bool allowedit)
		{
			bool retValue = true;
			// Assigning InputForm here routes SetExtraData calls to this dialog while it is shown.
			using (InputForm = new FrmInputSetting(Dac, "", false, true))
			{
				InputForm.SendCommand("InputForm.InternalFlag.True");
				InputForm.SetExtraData("NewFormText", new string[] { head });
				InputForm.SetExtraData("SetFieldCount.2");
				InputForm.SetExtraData("SetFields", new string[] { "Profile.Name", "Profile.Description" });

				TextBox name = (TextBox)(InputForm.GetCurrentControl(1));
				name.Text = obj.ProfileName;
				TextBox description = (TextBox)(InputForm.GetCurrentControl(2));
				description.Text = obj.Description;
				using (Font fnt = new Font(name.Font, FontStyle.Bold))
				{
					if (!allowedit)
					{
						description.Enabled = name.Enabled = false;
						name.Font = description.Font = fnt; //show same font
					}
					InputForm.SendCommand("InputForm.HandleMessages.True");
					MessageResult dr = InputForm.ShowViewDialog(Dac.Owner);
					InputForm.SendCommand("InputForm.Delete");
					if (dr == MessageResult.OK)
					{
						obj.ProfileName = name.Text;
						obj.Description = description.Text;
					}
					else retValue = false;
					fnt.Dispose();
				}
			}
			return retValue;
		}

		/// <summary>
		/// Manage the input of a special name.
		/// </summary>
		/// <param name="obj">The special name data to work on.</param>
		/// <param name="head">The input form dialog title.</param>
		/// <returns>Is the input successful.</returns>
		public bool GetSpecialName(SpecialName obj, string head)
		{
			return GetSpecialName(obj, head, true);
		}

		/// <summary>
		/// Manage the input of a special name.
		/// </summary>
		/// <param name="obj">The special name data to work on.</param>
		/// <param name="head">The input form dialog title.</param>
		/// <param name="allowedit">Indicates if the text can be edited. If false sets all the controls to read only and diplays greyed text.</param>
		/// <returns>Is the input successful.</returns>
		public bool GetSpecialName(SpecialName obj, string head, bool allowedit)
		{
			bool retValue = true;
			// Contents holding both '<' and '>' are edited in the XML input form. Null or other
			// contents use the plain text form.
			using (MCModalForm form = (obj.Contents != null && obj.Contents.Contains("<") && obj.Contents.Contains(">")) ?
				new FrmInputXMLSetting(Dac, "", false, true) : //allow xml input
				new FrmInputSetting(Dac, "", false, true))
			{
				form.SendCommand("InputForm.InternalFlag.True");
				form.SetExtraData("NewFormText", new string[] { head });
				form.SetExtraData("SetFieldCount.2");
				form.SetExtraData("SetFields", new string[] { "Names.Name", "Names.Description" });

				form.SetExtraData("SetText1", new string[] { obj.NameText, allowedit ? "true" : "false" });
				form.SetExtraData("SetText2", new string[] { obj.Contents, "" });
				// For a rename, focus starts on the second field.
				if (head == "Names.Rename") SetFocus(2, -1);

				form.SendCommand("InputForm.HandleMessages.True");
				MessageResult dr = form.ShowViewDialog(Dac.Owner);
				form.SendCommand("InputForm.Delete");
				if (dr == MessageResult.OK)
				{
					obj.NameText = form.GetExtraData("GetText1");
					obj.Contents = form.GetExtraData("GetText2");
				}
				else retValue = false;
			}
			return retValue;
		}

		public bool UpdateCurrentSettings(int key)
		{
			bool retValue = true;
			// Making the profile current and copying it into the program settings come first. The
			// restart message, helper reload, colour and name reload then read the new values, and
			// Apply last pushes them out.
			profiles.CurrentProfile = key;
			profiles.GetProgramSettings(App.PgmSet);
			SendReStartMessage("ReStart", (int)currentPage);
			InitializeHelperObjects();
			LoadPageColour(false);
			LoadTableNamesText_Groups(0);
			buttonApply_Click(this, new EventArgs());
			return retValue;
		}
		#endregion Persistence

		#region Input
		/// <summary>
		/// Sets the switch on or off.
		/// </summary>
		/// <param name="name">The name of the switch to call.</param>
		/// <param name="data">The current state of the switch.</param>
		public override void SetSwitch(string name, bool data)
		{
			int[] watchlist = null;

			// Apply sets reloadPageProfiles, so the first switch after an apply rebuilds the
			// profile table. It keeps the first selected row, or row key 0 when nothing is
			// selected.
			if (reloadPageProfiles)
			{
				watchlist = profileTableManager.GetSelectedRows(uctopro1.DataGrid, false);
				ValidProfileKeys(ref watchlist);
				LoadTableProfile(watchlist[0]);
				reloadPageProfiles = false;
			}
			InternalFlag = true;
			string s = "";
			bool dirty = false;
			bool dirty2 = false;
			bool dirty3 = false;
			if (profiles == null) return;

			switch (name)
			{
				//UCTON
				//Names
				case "UCTON_listBoxA10":
					LoadTableNamesText(0);
					break;

				case "UCTON_buttonB10":
					SpecialName newtableNamesText = new SpecialName();
					watchlist = namesTableManager.GetSelectedRows(ucton1.NamesDataGrid, false);
					if (ValidProfileKeys(ref watchlist)) //force a valid key
						newtableNamesText.Key = watchlist[0];
					bool retry = GetSpecialName(newtableNamesText, "Names.New");
					while (retry)
					{
						if (profiles.AddName(listNameGroups.GetSelectedKey(ucton1.GroupListBox), newtableNamesText))
						{
							watchlist[0] = newtableNamesText.Key; //keep key
							retry = false;
							profileDirty = dirty = true;
						}
						else
						{
							retry = GetSpecialName(newtableNamesText, "Names.Exists");
						}
					}
					break;

				case "UCTON_buttonB20":
					SpecialName currenttableNamesText = new SpecialName();
					watchlist = namesTableManager.GetSelectedRows(ucton1.NamesDataGrid, true);
					if (!ValidProfileKeys(ref watchlist)) break;
					int groupkey = listNameGroups.GetSelectedKey(ucton1.GroupListBox);
					for (int ix = 0; ix < watchlist.Length; ix++)
					{
						groupkey = profiles.CopyNameTo(currenttableNamesText, groupkey, watchlist[ix]);
						string oldneme = currenttableNamesText.NameText;
						// System names cannot be renamed or deleted.
						if (currenttableNamesText.SystemFlag)
							System.Windows.Forms.MessageBox.Show(PDN_Resources.GetString("FrmToolsOptions.SystemName.Error.Text"));
						else
						{
							retry = GetSpecialName(currenttableNamesText, "Names.Rename");
							while (retry)
							{
								if (profiles.RenameName(groupkey, currenttableNamesText, oldneme))
								{
									watchlist[0] = currenttableNamesText.Key; //keep key
									retry = false;
									profileDirty = dirty = true;
								}
								else
								{
									retry = GetSpecialName(currenttableNamesText, "Names.Exists");
								}
							}
						}
					}
					break;

				case "UCTON_buttonB25":
					SpecialName itemtableNamesText = new SpecialName();
					watchlist = namesTableManager.GetSelectedRows(ucton1.NamesDataGrid, true);
					if (!ValidProfileKeys(ref watchlist)) break;
					int groupkeyact = listNameGroups.GetSelectedKey(ucton1.GroupListBox);
					for (int ix = 0; ix < watchlist.Length; ix++)
					{
						groupkeyact = profiles.CopyNameTo(itemtableNamesText, groupkeyact, watchlist[ix]);
						profiles.ToggleActive(groupkeyact, itemtableNamesText);
						watchlist[0] = itemtableNamesText.Key; //keep key
						profileDirty = dirty = true;
					}
					break;

				case "UCTON_buttonB30":
					SpecialName deltableNamesText = new SpecialName();
					watchlist = namesTableManager.GetSelectedRows(ucton1.NamesDataGrid, true);
					if (!ValidProfileKeys(ref watchlist)) break;
					int grkeyact = listNameGroups.GetSelectedKey(ucton1.GroupListBox);
					for (int ix = 0; ix < watchlist.Length; ix++)
					{
						grkeyact = profiles.CopyNameTo(deltableNamesText, grkeyact, watchlist[ix]);
						if (deltableNamesText.SystemFlag)
							System.Windows.Forms.MessageBox.Show(PDN_Resources.GetString("FrmToolsOptions.SystemName.Error.Text"));
						else
						{
							// The name is deleted only if the read-only dialog is confirmed.
							dirty = GetSpecialName(deltableNamesText, "Names.Delete", false); //allow user to view contents before deleting
							if (dirty)
								profiles.DeleteName(grkeyact, deltableNamesText);
						}
					}
					// The names are saved and reloaded even if every delete was cancelled.
					profileDirty = dirty = true;
					profiles.ResetNameGroupKeys(grkeyact); //ensure the names are unique
					break;

				case "UCTON_buttonB40":
					PrintBase pb = new PrintBase();
					if (!pb.OpenDocument(Utility.GetCurrentPathFromDocMngFileName(Dac), "_Names"))
						break;

					Dictionary<string, SpecialName> NamesDictionary = new Dictionary<string, SpecialName>(64);
					NamesDictionary.Clear();
					OptionProfile currentProfile = null;
					try
					{
						currentProfile = profiles.GetProfile(profiles.CurrentProfile);
						currentProfile.LoadNamesDictionary("Names", NamesDictionary);
					}
					catch (Exception) { }
					pb.WriteLine(" ================================================================================");
					// The header reads currentProfile even when loading the names failed above.
					pb.WriteLine(" Special Names                                       Profile: " + currentProfile.ProfileName);
					pb.Write("");
					pb.WriteLine(" Name                               Value                                 Description");
					pb.WriteLine(" ===========================================================================================");
					pb.Write("");
					ArrayList ikeys = new ArrayList();
					foreach (string entry in NamesDictionary.Keys)
						ikeys.Add(entry);
					ikeys.Sort();
					int pg = 0;
					int rem = 0;
					foreach (string entry in ikeys)
					{
						SpecialName what = NamesDictionary[entry];
						string value = Dac.NameMng.GetNameString(what.NameText);
						// If the name resolves to nothing, the stored contents are printed as its
						// value.
						if (string.IsNullOrEmpty(value))
							value = what.Contents;
						// '*' marks a system name. 'X' marks an inactive name.
						char sys = what.SystemFlag ? '*' : ' ';
						char a = what.Active ? ' ' : 'X';

						pb.WriteLine(string.Format(" {0,-35} {1,-35} {2,-35} {3,1} {4,1}",
							what.GetDisplayNameText(), value, what.Contents, sys, a));
						pg++;
						// A blank line is written after every fourth row, so rows print in groups
						// of four.
						Math.DivRem(pg, 4, out rem);
						if (rem == 0) pb.Write("");
					}
					pb.Write("");
					pb.WriteLine(" == End ==");
					pb.OpenPrintFile();
					break;

				case "UCTON_buttonB50":
					this.Refresh();
					NamesTableContextMenuStrip.Visible = false;
					ValidProfileKeys(ref watchlist);
					if (!namesTableManager.FromFile(ucton1.NamesDataGrid, true)) break;
					watchlist[0] = TableNamesText_ImportOrPaste();
					profileDirty = dirty = true;
					break;

				case "UCTON_buttonB60":
					ProfileTableContextMenuStrip.Visible = false;
					this.Refresh();
					NamesTableContextMenuStrip.Visible = false;
					namesTableManager.ToFile(ucton1.NamesDataGrid);
					break;

				case "UCTON_buttonB70":
					ProfileTableContextMenuStrip.Visible = false;
					this.Refresh();
					profiles.RefreshNames(profiles.CurrentProfile);
					LoadTableNamesText_Groups(0);
					Dac.ProfileMng.SaveProfiles(profiles);
					NamesTableContextMenuStrip.Visible = false;
					profileDirty = true;
					break;

				//UCTOPRO
				//Profiles
				case "UCTOPRO_buttonB10":
					OptionProfile newprofile = new OptionProfile();
					watchlist = profileTableManager.GetSelectedRows(uctopro1.DataGrid, false);
					// With no selection the new profile starts from reset values. Otherwise it
					// starts as a copy of the first selected profile.
					if (!ValidProfileKeys(ref watchlist)) newprofile.Reset(); //force a valid key
					else profiles.CopyTo(newprofile, watchlist[0]);
					// Only the default profile has Default set, so copies never inherit it.
					newprofile.Default = false; //only the default profile has this set.
					retry = GetProfileName(newprofile, "Profile.Name.New");
					while (retry)
					{
						if (profiles.Add(newprofile))
						{
							watchlist[0] = newprofile.Key; //keep key
							retry = false;
							profileDirty = dirty2 = true;
						}
						else
						{
							retry = GetProfileName(newprofile, "Profile.Name.Exists");
						}
					}
					break;

				case "UCTOPRO_buttonB20":
					OptionProfile currentprofile = new OptionProfile();
					watchlist = profileTableManager.GetSelectedRows(uctopro1.DataGrid, true);
					if (!ValidProfileKeys(ref watchlist)) break;
					for (int ix = 0; ix < watchlist.Length; ix++)
					{
						profiles.CopyTo(currentprofile, watchlist[ix]);
						retry = GetProfileName(currentprofile, "Profile.Name.Rename");
						while (retry)
						{
							if (profiles.Rename(currentprofile))
							{
								retry = false;
								dirty2 = true;
							}
							else
							{
								retry = GetProfileName(currentprofile, "Profile.Name.Exists");
							}
						}
					}
					break;

				case "UCTOPRO_buttonB30":
					OptionProfile deleteprofile = new OptionProfile();
					watchlist = profileTableManager.GetSelectedRows(uctopro1.DataGrid, true);
					if (!ValidProfileKeys(ref watchlist)) break;
					for (int ix = 0; ix < watchlist.Length; ix++)
					{
						// The current profile cannot be deleted. It is skipped with a message.
						if (watchlist[ix] == profiles.CurrentProfile)
						{
							System.Windows.Forms.MessageBox.Show(PDN_Resources.GetString("FrmToolsOptions.Delete.Current.Text"));
						}
						else
						{
							profiles.CopyTo(deleteprofile, watchlist[ix]);
							dirty2 = GetProfileName(deleteprofile, "Profile.Name.Delete", false); //allow user to view contents before deleting
							if (dirty2) profiles.Delete(watchlist[ix]);
						}
					}
					dirty2 = true;
					profiles.ResetKeys();
					break;

				case "UCTOPRO_buttonB40":
					retry = true;
					watchlist = profileTableManager.GetSelectedRows(uctopro1.DataGrid, true);
					if (!ValidProfileKeys(ref watchlist)) break;

					if (InputDirty) //in case they changed it
					{
						MessageResult mr = (MessageResult)
							Base.MessageBox.AskYesNoCancel(PDN_Resources.GetString("Frm.Options.Dirty.Prompt.Text"));
						if (mr == MessageResult.Yes)
							buttonApply_Click(buttonUpdateProfile, new EventArgs()); //make the button look pressed
						else if (mr == MessageResult.Cancel) retry = false;
					}
					if (retry)
					{
						// Switching profiles reloads them from the store, so unsaved in-memory
						// edits are dropped unless the user chose Yes above. The chosen key is
						// then made current and saved before the settings are applied.
						if (profiles != null) profiles.Dispose();
						profiles = Dac.ProfileMng.LoadProfiles(true);
						profiles.CurrentProfile = watchlist[0];
						SaveProfiles(watchlist[0]);

						SetHeading();
						UpdateCurrentSettings(watchlist[0]);
					}
					break;

				case "UCTOPRO_buttonB50":
					string filepath1 = Dac.SelectConfigFile(true);
					if (string.IsNullOrEmpty(filepath1)) break;
					try
					{
						OptionProfiles newProfiles = ObjectXMLSerializer<OptionProfiles>.Load(filepath1);
						int currentkey = profiles.NextKey();
						ValidProfileKeys(ref watchlist);
						watchlist[0] = currentkey;
						foreach (OptionProfile newProfile in newProfiles.ProfileData)
						{
							// Imported keys are shifted past every existing key to avoid clashes.
							// If NextKey gives 5, imported keys 0 and 1 become 5 and 6.
							newProfile.Key += currentkey;
							bool pok = true;
							while (pok)
							{
								// A name clash reopens the name dialog. Cancelling it drops that
								// profile and moves on to the next one.
								if (profiles.Add(newProfile)) pok = false;
								else pok = GetProfileName(newProfile, "Profile.Name.Exists");
							}
							dirty2 = true;
						}
					}
					catch (Exception exx)
					{
						//This can happen if program is old and file was not updated to new format.
						System.Windows.Forms.MessageBox.Show(exx.ToString());
					}
					break;

				case "UCTOPRO_buttonB60":
					retry = true;
					watchlist = profileTableManager.GetSelectedRows(uctopro1.DataGrid, true);
					if (ValidProfileKeys(ref watchlist) && watchlist[0] == profiles.CurrentProfile)
						if (InputDirty) //in case they changed it
						{
							MessageResult mr = (MessageResult)
								Base.MessageBox.AskYesNoCancel(PDN_Resources.GetString("Frm.Options.Dirty.Prompt.Text"));
							if (mr == MessageResult.Yes)
								buttonApply_Click(buttonUpdateProfile, new EventArgs()); //make the button look pressed
							else if (mr == MessageResult.Cancel) retry = false;
						}
					if (!retry || !ValidProfileKeys(ref watchlist)) break;
					string filepath2 = Dac.SelectConfigFile(false);
					if (string.IsNullOrEmpty(filepath2)) break;
					OptionProfiles exportprofiles = new OptionProfiles();
					//copy the current profile to a new profile and save it.
					if (profiles != null) profiles.Dispose();
					profiles = Dac.ProfileMng.LoadProfiles(true);
					for (int ix = 0; ix < watchlist.Length; ix++)
						profiles.CopyTo(exportprofiles, watchlist[ix]);
					// The first selected profile becomes the current profile of the exported set.
					exportprofiles.CurrentProfile = watchlist[0]; //use the first one as default
					exportprofiles.SetBuildAndRegion(Dac.GetApp().Region);
					try
					{
						ObjectXMLSerializer<OptionProfiles>.Save(
							exportprofiles,
							filepath2);
					}
					catch (Exception exx)
					{
						System.Windows.Forms.MessageBox.Show(exx.ToString());
					}
					break;

				case "UCTOPRO_buttonB70":
					watchlist = profileTableManager.GetSelectedRows(uctopro1.DataGrid, true);
					if (!ValidProfileKeys(ref watchlist)) break;
					for (int ix = 0; ix < watchlist.Length; ix++)
					{
						OptionProfile resetprofile = new OptionProfile();
						profiles.CopyTo(resetprofile, watchlist[ix]);
						dirty2 = retry = GetProfileName(resetprofile, "Profile.Name.Reset", false);
						if (retry)
						{
							profiles.Reset(watchlist[ix]);
							// Resetting the current profile reapplies it straight away, so the
							// live settings match.
							if (watchlist[ix] == profiles.CurrentProfile)
								UpdateCurrentSettings(watchlist[ix]);
						}
					}
					profileDirty = dirty2 = true;
					watchlist[0] = -1;
					break;

				//
				//Edit
				//
				case "Table.SelectAll":
					if (currentPage == ControlBase.FormEnums.ToolsOptionsFormPages.TextPage)
						ucton1.NamesDataGrid.SelectAll();
					else if (currentPage == ControlBase.FormEnums.ToolsOptionsFormPages.ProfilePage)
						uctopro1.DataGrid.SelectAll();
					break;

				case "Table.Edit.Cut":
					if (currentPage == ControlBase.FormEnums.ToolsOptionsFormPages.TextPage)
						s = namesTableManager.CopyData(ucton1.NamesDataGrid, false);
					else if (currentPage == ControlBase.FormEnums.ToolsOptionsFormPages.ProfilePage)
						s = profileTableManager.CopyData(uctopro1.DataGrid, false);
					clipSpy_CopyData(s);
					break;

				case "Table.Edit.Copy":
					if (currentPage == ControlBase.FormEnums.ToolsOptionsFormPages.TextPage)
						s = namesTableManager.CopyData(ucton1.NamesDataGrid, false);
					else if (currentPage == ControlBase.FormEnums.ToolsOptionsFormPages.ProfilePage)
						s = profileTableManager.CopyData(uctopro1.DataGrid, false);
					clipSpy_CopyData(s);
					break;

				case "Table.Edit.Paste":
					if (currentPage == ControlBase.FormEnums.ToolsOptionsFormPages.TextPage)
						dirty3 = true;
					else if (currentPage == ControlBase.FormEnums.ToolsOptionsFormPages.ProfilePage)
						dirty3 = true;
					// Paste is acknowledged only on the names and profiles pages. Other pages show
					// a message.
					if (!dirty3) System.Windows.Forms.MessageBox.Show(PDN_Resources.GetString("FrmAll.DataGridView.Paste.02.Text"));
					break;

				case "Table.Edit.Insert":
				case "Table.Edit.Delete":
					dirty3 = true;
					break;

				case "Table.ToFile":
					// Refreshing first lets pending edits show before the table is dumped.
					this.Refresh(); //allow all changes immediately to be included in the dump.
					if (currentPage == ControlBase.FormEnums.ToolsOptionsFormPages.TextPage)
					{
						// The context menu is hidden so it cannot pop up while the file dialog is
						// open.
						NamesTableContextMenuStrip.Visible = false; //stops the risk of it appearing while the file is open
						namesTableManager.ToFile(ucton1.NamesDataGrid);
					}
					else if (currentPage == ControlBase.FormEnums.ToolsOptionsFormPages.ProfilePage)
					{
						ProfileTableContextMenuStrip.Visible = false;
						profileTableManager.ToFile(uctopro1.DataGrid);
					}
					break;

				case "Table.FromFile":
					ProfileTableContextMenuStrip.Visible = false;
					this.Refresh(); //allow all changes immediately to be included in the dump.
					if (currentPage == ControlBase.FormEnums.ToolsOptionsFormPages.TextPage)
					{
						ValidProfileKeys(ref watchlist);
						if (namesTableManager.FromFile(ucton1.NamesDataGrid, true))
						{
							watchlist[0] = TableNamesText_ImportOrPaste();
							dirty = true;
						}
					}
					break;
			}

			//update all the changes
			ValidProfileKeys(ref watchlist);
			if (dirty)
			{
				LoadTableNamesText(watchlist[0]);
				Dac.ProfileMng.SaveProfiles(profiles);
			}
			if (dirty2) SaveProfiles(watchlist[0]);
			Dac.ViewRefresh();

			InternalFlag = false;
		}

		/// <summary>
		/// Save the profiles as a whole data file format instead of individual entries.
		/// </summary>
		/// <param name="key">The key to make avaialble for edit.</param>
		private void SaveProfiles(int key)
		{
			LoadTableProfile(key);
			Dac.ProfileMng.SaveProfiles(profiles);
		}

		/// <summary>
		/// Constrains the profile keys passed back to a valid one.
		/// </summary>
		/// <param name="profileKeys">The int array to be checked and set to a default sensible array.</param>
		/// <returns>Was the array valid.</returns>
		private bool ValidProfileKeys(ref int[] profileKeys)
		{
			// A null array is replaced by a single zero slot, so callers can write watchlist[0]
			// afterwards. It still reports false, meaning nothing was selected. A non-empty array
			// is left as is and reports true.
			if (profileKeys == null) profileKeys = new int[1];
			else if (profileKeys.Length > 0) return true;
			return false;
		}

		/// <summary>
		/// Responds tto the selection event on a name category by listing all the names stored within the category.
		/// </summary>
		/// <param name="sender">The object the handler is experiencing.</param>
		/// <param name="e">Any event arguments.</param>
		private void ListBox_SelectedValueChanged(object sender, EventArgs e)
		{
			// Only an exact ListBox sender is routed. Its control name becomes the switch name,
			// e.g. "UCTON_listBoxA10".
			if (InternalFlag == false && sender.GetType() == typeof(ListBox))
			{
				SetSwitch(((ListBox)sender).Name, false);
			}
		}

		/// <summary>
		/// Sets heading text.
		/// </summary>
		public void SetHeading()
		{
			string caption = PDN_Resources.GetString("FrmToolsOptions.FrmToolsOptions.Text");
			if (profiles != null)
				Text = string.Format(caption, profiles.GetCurrentName(profiles.CurrentProfile));
			else Text = string.Format(caption, "default");
		}
		#endregion Input

		#region Export and Compute
		/// <summary>
		/// Retrieves an objet appropriate to the name passed in.
		/// </summary>
		/// <param name="name">The name of the data object required.</param>
		public override object GetExtraObjectData(string name)
		{
			if (name.StartsWith("Table.Data"))
			{
				switch (name)
				{
					case "Table.Data.Profile.Table": return profileTableManager.GetTableData();
					case "Table.Data.Names.Table": return namesTableManager.GetTableData();
				}
			}
			return null;
		}

		/// <summary>
		/// Interprets the func passed in and generates the requested data as a string
		/// This routine has built in knowledge of names.
		/// </summary>
		/// <param name="func">The name of the data required to be returned to the called program.</param>
		public override string GetExtraData(string func)
		{
			if (func == "ProfileDirty")
			{
				if (profileDirty) return "true";
				else return "false";
			}
			return base.GetExtraData(func);
		}

		/// <summary>
		/// Gets an arraylist of data per the name given.
		/// </summary>
		/// <param name="func">The name of the data object to retrieve.</param>
		public override ArrayList GetArrayData(string func)
		{
			if (func == "Colors")
			{
				ArrayList retValue = new ArrayList();
				for (int ix = 0; ix < colours.Length; ix++) retValue.Add(ColorTranslator.ToWin32(colours[ix]));
				return retValue;
			}

			return base.GetArrayData(func);
		}
		#endregion Export and Compute

		#region Events
		/// <summary>
		/// Calls the switch for the button click.
		/// </summary>
		/// <param name="sender">The object the handler is experiencing.</param>
		/// <param name="e">Any event arguments.</param>
		public void ButtonClicked(object sender, EventArgs e)
		{
			// The button's Name is the switch case label, so renaming a designer button breaks its
			// action.
			if (sender.GetType() == typeof(Button))
			{
				SetSwitch(((Button)sender).Name, false);
			}
		}

		/// <summary>
		/// Responds to key stokes for DataGridView to implement a clipboard copy of contents.
		/// </summary>
		public void DataGridView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.Control && e.KeyCode == Keys.V)
			{
				SetSwitch("Table.Edit.Paste", false);
			}
			else if (e.Control && e.KeyCode == Keys.X)
			{
				SetSwitch("Table.Edit.Cut", false);
			}
			else if (e.Control && e.KeyCode == Keys.C)
			{
			}
			else if (e.Control && e.KeyCode == Keys.Z)
			{
				App.Show("mc.Error.UndoRedo.Table.Text");
			}
			else if (e.Control && e.KeyCode == Keys.Y)
			{
				App.Show("mc.Error.UndoRedo.Table.Text");
			}
		}

		/// <summary>
		/// Gets the current control for the form.
		/// <para>The index covers all the objects on the current form for ease of reference.</para>
		/// <para>They are not found by searching the forms control property for a given name.</para>
		/// <para>They may also not include out of bounds listings.</para>
		/// </summary>
		/// <param name="ix">The index of the control to be returned.</param>
		/// <returns>The current control at the given index.</returns>
		public override System.Windows.Forms.Control GetCurrentControl(int ix)
		{
			Control retValue = null;

			int pgStart = 0;
			int sel = -1;
			// Each range maps one tab page to its run of global control indices, so the loop
			// position doubles as the page number. For example ix 20 falls in 15..32, so sel is 1
			// (colours) and the colour control is asked for local index 20 - 15 + 1 = 6.
			foreach (Point rng in PageRanges.Values) //need to call all for this to work
			{
				sel++;
				if (ix >= rng.X && ix <= rng.Y)
				{
					pgStart = rng.X; //always relative to 1
					break;
				}
			}

			switch ((ControlBase.FormEnums.ToolsOptionsFormPages)sel)
			{
				case ControlBase.FormEnums.ToolsOptionsFormPages.SavePage:
					retValue = uctoos1.GetCurrentControl(ix - pgStart + 1);
					break;
				case ControlBase.FormEnums.ToolsOptionsFormPages.ColourPage:
					retValue = uctoc1.GetCurrentControl(ix - pgStart + 1);
					break;
				case ControlBase.FormEnums.ToolsOptionsFormPages.PointPage:
					retValue = toolsOptionsPoint1.GetCurrentControl(ix - pgStart + 1);
					break;

				case ControlBase.FormEnums.ToolsOptionsFormPages.UnitPage:
					retValue = uctou1.GetCurrentControl(ix - pgStart + 1);
					break;

				case ControlBase.FormEnums.ToolsOptionsFormPages.PrefPage:
					retValue = uctopr1.GetCurrentControl(ix - pgStart + 1);
					break;

				case ControlBase.FormEnums.ToolsOptionsFormPages.ToolPage:
					retValue = uctot1.GetCurrentControl(ix - pgStart + 1);
					break;

				case ControlBase.FormEnums.ToolsOptionsFormPages.TextPage:
					retValue = ucton1.GetCurrentControl(ix - pgStart + 1);
					break;

				case ControlBase.FormEnums.ToolsOptionsFormPages.ProfilePage:
					retValue = uctopro1.GetCurrentControl(ix - pgStart + 1);
					break;
			}
			return retValue;
		}
		/// <summary>
		/// Gets the XML string tag name for the Name passed in.
		/// </summary>
		/// <param name="ix">The index with the name that has an XML tag equivalent.</param>
		public override string GetFieldName(int ix)
		{
			string retValue = "";

			switch (ix)
			{
				case 1: retValue = ""; break;
			}

			return retValue;
		}
		/// <summary>
		/// Handles the set dirty event that causes the form to look for input changes.
		/// </summary>
		protected override void MCModalForm_TextChanged(object sender, EventArgs e)
		{
			ClearErrors();
			SetDirty(true);

			// Only user edits raise InputChanged. Changes made while InternalFlag is set stay
			// silent.
			if (ControlCountEdit > 0 && !InternalFlag)
			{
				// PageKey records the tab that was last changed, so the form can reopen on it.
				PageKey = tabControl1.SelectedIndex.ToString();
				SendMessage("<InputChanged" + PageKey + ">", tabControl1.SelectedIndex);
			}
		}

		/// <summary>
		/// Generates InputDirty (that is input changes occurred between the open of the dialog and this point).
		/// </summary>
		/// <param name="data">Is InputDirty.</param>
		public override void SetDirty(bool data)
		{
			base.SetDirty(data);
			buttonApply.Enabled = InputDirty;
			buttonUpdateProfile.Enabled = InputDirty;
		}
		/// <summary>
		/// Interprets the name passed in and clear the aloociated control appropriately.
		/// <para>e.g. text becomes empty, switches become false.</para>
		/// </summary>
		/// <param name="func">The name of the control to clear.</param>
		public override void ClearInputFields(int func)
		{
			base.ClearInputFields(func, tabControl1.SelectedIndex);
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			// The tab is recorded on cancel too, so the next open shows the same page.
			PageKey = tabControl1.SelectedIndex.ToString();
			Final();
		}

		private void buttonStore_Click(object sender, EventArgs e)
		{
			// Colours are read back from the colour control before storing, so the store sees the
			// latest picks.
			uctoc1.UnLoadControl(ref colours);
			PageKey = tabControl1.SelectedIndex.ToString();
			base.Store();
			string message = "<Store" + PageKey + ">";
			// Store and Apply both report through message 74 with the selected tab index. The form
			// closes only if the store completed.
			SendMessage(74, GetData(message, tabControl1.SelectedIndex), Dac.ControlID);
			if (StoreComplete) Final(); //exit
		}

		/// <summary>
		/// Applies input settings without exiting.
		/// </summary>
		private void buttonApply_Click(object sender, EventArgs e)
		{
			Control button = (Control)sender;
			uctoc1.UnLoadControl(ref colours);
			reloadPageProfiles = true;
			PageKey = (tabControl1.SelectedIndex).ToString();
			base.Store();
			string message = "<Apply" + PageKey + ">";
			// The Update Profile button shares this handler. Its name containing "Profile" is the
			// only thing that selects the ApplyProfile message, so renaming the button changes
			// behaviour.
			if (button.Name.Contains("Profile")) message = "<ApplyProfile" + PageKey + ">";
			SendMessage(74, GetData(message, tabControl1.SelectedIndex), Dac.ControlID);
			// Apply buttons stay enabled when the store did not complete, so the user can retry.
			if (StoreComplete) SetDirty(false);
		}
		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			Platform.ShowHelp(this, App.PgmSet.HelpFile, HelpTopic);
		}

		/// <summary>
		/// When the tab changes updates the form inputs.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// RefreshInput can mark the form dirty while it reloads controls. The state from
			// before the tab change is restored so Apply is enabled only for real edits.
			bool dirty = InputDirty;
			RefreshInput();
			SetDirty(dirty); //fix problem with apply selection
		}
		/// <summary>
		/// Checks that the tab can be selected.
		/// </summary>
		private void tabControl1_Selecting(object sender, TabControlCancelEventArgs e)
		{
			// The save page is loaded only the first time it is entered if Load has not already
			// filled it.
			if (e.TabPageIndex == (int)ControlBase.FormEnums.ToolsOptionsFormPages.SavePage && !hitpageSave)
				LoadPageSave(true);

			CancelButton = buttonCancel;
			currentPage = (ControlBase.FormEnums.ToolsOptionsFormPages)e.TabPageIndex;
			// The helpTopics index follows the tab index, so both arrays must stay at eight
			// entries in tab order.
			HelpTopic = helpTopics[e.TabPageIndex];

			switch (currentPage)
			{
				case ControlBase.FormEnums.ToolsOptionsFormPages.TextPage:
					// On the names and profiles pages Escape does not close the form, since the
					// grids there are in use.
					CancelButton = null;
					break;

				case ControlBase.FormEnums.ToolsOptionsFormPages.ProfilePage:
					CancelButton = null;
					break;
			}
			//stop any empty entries in tables being generated
			e.Cancel = errorCount > 0;
		}

		#endregion Events



		#region Windows Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();

			if (disposing) //dispose of managed objects
			{
				if (profileTableManager != null)
					profileTableManager.Dispose(disposing);

				if (namesTableManager != null)
					namesTableManager.Dispose(disposing);

				// The form owns profiles and disposes of them here. The same is done before each
				// reload in SetSwitch.
				if (profiles != null)
					profiles.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion Windows Dispose

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmToolsOptions));
			this.buttonCancel = new Button();
			this.buttonStore = new Button();
			this.tabPage2 = new TabPage();
			this.uctoc1 = new UCTOC();
			this.tabPage1 = new TabPage();
			this.uctoos1 = new UCTOOS();
			this.tabControl1 = new TabControl();
			this.tabPage3 = new TabPage();
			this.toolsOptionsPoint1 = new UCTOP();
			this.tabPage4 = new TabPage();
			this.uctou1 = new UCTOU();
			this.tabPage5 = new TabPage();
			this.uctopr1 = new UCTOPR();
			this.tabPage6 = new TabPage();
			this.uctot1 = new UCTOT();
			this.tabPage7 = new TabPage();
			this.ucton1 = new UCTON();
			this.tabPage8 = new TabPage();
			this.uctopro1 = new UCTOPRO();
			this.buttonApply = new Button();
			this.buttonHelp = new Button();
			this.buttonUpdateProfile = new Button();
			this.tabPage2.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.tabPage4.SuspendLayout();
			this.tabPage5.SuspendLayout();
			this.tabPage6.SuspendLayout();
			this.tabPage7.SuspendLayout();
			this.tabPage8.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(401, 381);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(77, 26);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			// 
			// buttonStore
			// 
			this.buttonStore.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.buttonStore.Location = new Point(318, 381);
			this.buttonStore.Name = "buttonStore";
			this.buttonStore.Size = new Size(77, 26);
			this.buttonStore.TabIndex = 1;
			this.buttonStore.Text = "OK";
			this.buttonStore.UseVisualStyleBackColor = true;
			this.buttonStore.Click += new EventHandler(this.buttonStore_Click);
			// 
			// tabPage2
			// 
			this.tabPage2.AutoScroll = true;
			this.tabPage2.Controls.Add(this.uctoc1);
			this.tabPage2.Location = new Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new Padding(3);
			this.tabPage2.Size = new Size(626, 337);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// uctoc1
			// 
			this.uctoc1.AutoScroll = true;
			this.uctoc1.Location = new Point(3, 4);
			this.uctoc1.Name = "uctoc1";
			this.uctoc1.Size = new Size(620, 327);
			this.uctoc1.TabIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.AutoScroll = true;
			this.tabPage1.Controls.Add(this.uctoos1);
			this.tabPage1.Location = new Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new Padding(3);
			this.tabPage1.Size = new Size(626, 337);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// uctoos1
			// 
			this.uctoos1.AutoScroll = true;
			this.uctoos1.Location = new Point(5, 5);
			this.uctoos1.Name = "uctoos1";
			this.uctoos1.Size = new Size(613, 320);
			this.uctoos1.TabIndex = 0;
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Controls.Add(this.tabPage4);
			this.tabControl1.Controls.Add(this.tabPage5);
			this.tabControl1.Controls.Add(this.tabPage6);
			this.tabControl1.Controls.Add(this.tabPage7);
			this.tabControl1.Controls.Add(this.tabPage8);
			this.tabControl1.Location = new Point(12, 12);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new Size(634, 363);
			this.tabControl1.TabIndex = 0;
			this.tabControl1.SelectedIndexChanged += new EventHandler(this.tabControl1_SelectedIndexChanged);
			this.tabControl1.Selecting += new TabControlCancelEventHandler(this.tabControl1_Selecting);
			// 
			// tabPage3
			// 
			this.tabPage3.AutoScroll = true;
			this.tabPage3.Controls.Add(this.toolsOptionsPoint1);
			this.tabPage3.Location = new Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Padding = new Padding(3);
			this.tabPage3.Size = new Size(626, 337);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "tabPage3";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// toolsOptionsPoint1
			// 
			this.toolsOptionsPoint1.AutoSize = true;
			this.toolsOptionsPoint1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.toolsOptionsPoint1.AutoScroll = true;
			this.toolsOptionsPoint1.Location = new Point(-4, 0);
			this.toolsOptionsPoint1.Name = "toolsOptionsPoint1";
			this.toolsOptionsPoint1.Size = new Size(614, 313);
			this.toolsOptionsPoint1.TabIndex = 0;
			// 
			// tabPage4
			// 
			this.tabPage4.AutoScroll = true;
			this.tabPage4.Controls.Add(this.uctou1);
			this.tabPage4.Location = new Point(4, 22);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Padding = new Padding(3);
			this.tabPage4.Size = new Size(626, 337);
			this.tabPage4.TabIndex = 3;
			this.tabPage4.Text = "tabPage4";
			this.tabPage4.UseVisualStyleBackColor = true;
			// 
			// uctou1
			// 
			this.uctou1.AutoScroll = true;
			this.uctou1.Location = new Point(5, 4);
			this.uctou1.Name = "uctou1";
			this.uctou1.Size = new Size(616, 320);
			this.uctou1.TabIndex = 0;
			// 
			// tabPage5
			// 
			this.tabPage5.AutoScroll = true;
			this.tabPage5.Controls.Add(this.uctopr1);
			this.tabPage5.Location = new Point(4, 22);
			this.tabPage5.Name = "tabPage5";
			this.tabPage5.Padding = new Padding(3);
			this.tabPage5.Size = new Size(626, 337);
			this.tabPage5.TabIndex = 4;
			this.tabPage5.Text = "tabPage5";
			this.tabPage5.UseVisualStyleBackColor = true;
			// 
			// uctopr1
			// 
			this.uctopr1.AutoScroll = true;
			this.uctopr1.Location = new Point(5, 4);
			this.uctopr1.Name = "uctopr1";
			this.uctopr1.Size = new Size(616, 322);
			this.uctopr1.TabIndex = 0;
			// 
			// tabPage6
			// 
			this.tabPage6.AutoScroll = true;
			this.tabPage6.Controls.Add(this.uctot1);
			this.tabPage6.Location = new Point(4, 22);
			this.tabPage6.Name = "tabPage6";
			this.tabPage6.Padding = new Padding(3);
			this.tabPage6.Size = new Size(626, 337);
			this.tabPage6.TabIndex = 5;
			this.tabPage6.Text = "tabPage6";
			this.tabPage6.UseVisualStyleBackColor = true;
			// 
			// uctot1
			// 
			this.uctot1.Location = new Point(4, 4);
			this.uctot1.Name = "uctot1";
			this.uctot1.Size = new Size(613, 322);
			this.uctot1.TabIndex = 0;
			// 
			// tabPage7
			// 
			this.tabPage7.Controls.Add(this.ucton1);
			this.tabPage7.Location = new Point(4, 22);
			this.tabPage7.Name = "tabPage7";
			this.tabPage7.Padding = new Padding(3);
			this.tabPage7.Size = new Size(626, 337);
			this.tabPage7.TabIndex = 6;
			this.tabPage7.Text = "tabPage7";
			this.tabPage7.UseVisualStyleBackColor = true;
			// 
			// ucton1
			// 
			this.ucton1.Location = new Point(5, 5);
			this.ucton1.Name = "ucton1";
			this.ucton1.Size = new Size(618, 327);
			this.ucton1.TabIndex = 0;
			// 
			// tabPage8
			// 
			this.tabPage8.AutoScroll = true;
			this.tabPage8.Controls.Add(this.uctopro1);
			this.tabPage8.Location = new Point(4, 22);
			this.tabPage8.Name = "tabPage8";
			this.tabPage8.Padding = new Padding(3);
			this.tabPage8.Size = new Size(626, 337);
			this.tabPage8.TabIndex = 7;
			this.tabPage8.Text = "tabPage8";
			this.tabPage8.UseVisualStyleBackColor = true;
			// 
			// uctopro1
			// 
			this.uctopro1.Location = new Point(4, 4);
			this.uctopro1.Name = "uctopro1";
			this.uctopro1.Size = new Size(618, 327);
			this.uctopro1.TabIndex = 0;
			// 
			// buttonApply
			// 
			this.buttonApply.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.buttonApply.Enabled = false;
			this.buttonApply.Location = new Point(484, 381);
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.Size = new Size(77, 26);
			this.buttonApply.TabIndex = 3;
			this.buttonApply.Text = "Apply";
			this.buttonApply.UseVisualStyleBackColor = true;
			this.buttonApply.Click += new EventHandler(this.buttonApply_Click);
			// 
			// buttonHelp
			// 
			this.buttonHelp.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.buttonHelp.Location = new Point(567, 381);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new Size(77, 26);
			this.buttonHelp.TabIndex = 4;
			this.buttonHelp.Text = "Help";
			this.buttonHelp.UseVisualStyleBackColor = true;
			this.buttonHelp.Click += new EventHandler(this.buttonHelp_Click);
			// 
			// buttonUpdateProfile
			// 
			this.buttonUpdateProfile.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			this.buttonUpdateProfile.Enabled = false;
			this.buttonUpdateProfile.Location = new Point(16, 381);
			this.buttonUpdateProfile.Name = "buttonUpdateProfile";
			this.buttonUpdateProfile.Size = new Size(92, 21);
			this.buttonUpdateProfile.TabIndex = 0;
			this.buttonUpdateProfile.Text = "Update Profile";
			this.buttonUpdateProfile.UseVisualStyleBackColor = true;
			this.buttonUpdateProfile.Click += new EventHandler(this.buttonApply_Click);
			// 
			// FrmToolsOptions
			// 
			this.AcceptButton = this.buttonStore;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(659, 419);
			this.Controls.Add(this.buttonUpdateProfile);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonApply);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.buttonStore);
			this.Controls.Add(this.buttonCancel);
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmToolsOptions";
			this.Text = "valroNia Options";
			this.tabPage2.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.tabPage3.PerformLayout();
			this.tabPage4.ResumeLayout(false);
			this.tabPage5.ResumeLayout(false);
			this.tabPage6.ResumeLayout(false);
			this.tabPage7.ResumeLayout(false);
			this.tabPage8.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion Windows Designer
	}
}
