/*
 * Wizard page for editing a list of layers and the point codes that belong to each layer.
 * Selecting a layer in the left list box refills the right-hand list view with that layer's codes;
 * key 0 shows all codes and rebuilds the shared icon cache that filtered views reuse. Add, delete
 * and double-click actions all go through ShowDialog, which opens a modal layer or code detail
 * form held in ModalInputForm. SaveData does its work only while that field is set: it validates
 * names, then creates or updates layer and code entities using LastLayerKey and currentEditEntity.
 * Save writes the code list into the job settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommonSettings;
using ControlBase;
using ControlLib;
using ResourcesBase;
using File_MCD;

using DrawTools;
using Base;

using Base.Images;
using Base.Messages;

namespace DrawToolsWindows
{
	public class FrmJobWizardLayers : WizardForm.WizardPage
	{
		/// <summary>
		/// Used by SetExtraData to marshal SetActivate onto the UI thread through Invoke.
		/// </summary>
		private delegate void SetFocusCallback();
		/// <summary>
		/// Layer manager seeded in InitPage from the "Layers" records of listCodes; refreshed into
		/// listBoxLayers after each layer change.
		/// </summary>
		private WindowsListLayerEntityManager listLayer;
		
		/// <summary>
		/// Holds both the codes and one record per layer under the layer's own key (see
		/// TransferLayerToCode); GetListEntities("Codes", key) returns the codes of one layer, or
		/// all codes for key 0.
		/// </summary>
		private WindowsListCodeSelectionManager listCodes;

		private System.Windows.Forms.Label labelLayLayers;
		private System.Windows.Forms.ListView listViewCodes;
		/// <summary>
		/// Set only while ShowDialog has a detail form open and reset to null when it returns;
		/// SaveData and the "Set.Focus" command do nothing while it is null.
		/// </summary>
		private MCModalForm ModalInputForm;
		private ControlLib.LayerListBox listBoxLayers;
		/// <summary>
		/// Linestyle icons for layers, used for the layer image in SaveData.
		/// </summary>
		private WindowsListSymbolSelectionManager ListSymbol;
		/// <summary>
		/// Symbol icons for codes, looked up by code name in SaveData.
		/// </summary>
		private WindowsListSymbolSelectionManager ListSymbolCodes;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imageListSmall = new System.Windows.Forms.ImageList();
		/// <summary>
		/// Maps a code entity key to its image index in imageListSmall. It is rebuilt only when all
		/// codes are loaded (key 0), so filtered views and SaveData reuse the same indices.
		/// </summary>
		private Dictionary<long, int> codeImageKeys = new Dictionary<long, int>();
		/// <summary>
		/// Key of the layer whose codes the list view shows; 0 means all codes, -1 before the first
		/// load. CreateNewLayer overwrites it, so callers that must keep the current view save and
		/// restore it.
		/// </summary>
		private long LastLayerKey = -1;
		/// <summary>
		/// Code entity being edited in the open code dialog; null while adding. SaveData creates a
		/// new entity here for "StoreNew", and ShowDialog clears it when the dialog closes.
		/// </summary>
		private DrawTools.ListCodeEntity currentEditEntity = null;

		private System.Windows.Forms.Label labelLayCodes;
		private System.Windows.Forms.Button buttonLayerAdd;
		private System.Windows.Forms.Button buttonLayerDelete;

		/// <summary>
		/// Filled from the tool settings in InitPage; a stored layer whose linetype equals this
		/// name, or is empty, is marked as having no valid linetype.
		/// </summary>
		private string DEFAULT_LINETYPENAME = "";
		private System.Windows.Forms.Button buttonCodeDelete;
		private System.Windows.Forms.Button buttonCodeAdd;

		public FrmJobWizardLayers (WizardForm.WizardFormBase parent) : base (parent)
		{
			InitPage();
		}

		public FrmJobWizardLayers (WizardForm.WizardFormBase parent, WizardForm.WizardPageType pageType) : base (parent, pageType)
		{
			InitPage();
		}

		/// <summary>
		/// Handles "Set.Focus" only while a detail dialog is open, running SetActivate on the UI
		/// thread when called from another thread; any other command goes to the base page.
		/// </summary>
		public override void SetExtraData(string func)
		{
			if (func == "Set.Focus")
			{
				if (ModalInputForm != null)
				{
					if (!this.InvokeRequired)
						SetActivate();
					else if (this.InvokeRequired)
					{
						FrmJobWizardLayers.SetFocusCallback delSetFocus = new FrmJobWizardLayers.SetFocusCallback(SetActivate);
						this.Invoke(delSetFocus);
					}
				}
			}
			else
				base.SetExtraData(func);
		}

		/// <summary>
		/// Must run on the UI thread, which SetExtraData ensures.
		/// </summary>
		void SetActivate()
		{
			ModalInputForm.SetFocus(1, -1);
		}

		/// <summary>
		/// Order matters: controls must exist before any list is filled, codes must load before
		/// layers because the layer list is built from the code manager's layer records, and the
		/// list view must be created before its first fill.
		/// </summary>
		public void InitPage ()
		{
			DrawAreaControl app = ParentWizardForm.GetDrawAreaControl ();
			Title = PDN_Resources.GetFormTextString ("Layers.Title", ParentWizardForm.Name);
			Subtitle = PDN_Resources.GetFormTextString ("Layers.Subtitle", ParentWizardForm.Name);
			InitializeComponent ();
			//
			//--------
			listCodes = new WindowsListCodeSelectionManager (app);
			listCodes.LoadList ("All", true);

			// Layer records taken from the code manager seed the layer list.
			System.Collections.ArrayList codeList = listCodes.GetListEntities ("Layers", 0);
			listLayer = new WindowsListLayerEntityManager (app);
			listLayer.LoadList ("ShowLinestyles", codeList);
			listLayer.LoadListControl (listBoxLayers);
			this.DEFAULT_LINETYPENAME = app.GetApp ().PgmSet.GetToolSettings.DefaultLinestyleName;
			//--------
			ListSymbol = new WindowsListSymbolSelectionManager (app);
			ListSymbol.LoadList (MC_Constants.SymbolType.Linestyle, "", 1, true, true, false, true, false);
			ListSymbol.LoadList (MC_Constants.SymbolType.Linestyle, "", 2, true, false, true);
			//--------
			ListSymbolCodes = new WindowsListSymbolSelectionManager (app);
			ListSymbolCodes.LoadList (MC_Constants.SymbolType.Symbol, "", 1, true, true, false, false, true);
			ListSymbolCodes.LoadList (MC_Constants.SymbolType.Symbol, "", 2, true, false, true, false, true);

			CreateMyListView ();
			// Loading with key 0 shows every code and builds the icon cache that later per-layer
			// loads look up.
			LoadListViewCodes (0);

			this.listBoxLayers.SelectedValueChanged += new System.EventHandler (this.ListBox1_SelectedValueChanged);

			this.Size = this.Size;
			// Reports the page's designer size so the wizard can size its page panel.
			this.ParentWizardForm.DiscoverPagePanelSize (this.Size);
		}

		/// <summary>
		/// Builds the codes list view at run time, placed 1 pixel right of the layer list box with
		/// the same top and height and a fixed width of 350. With the designer values (x 35, width
		/// 148) the view starts at x 184. The layer buttons sit at 133 and 158, and the code
		/// buttons at 483 and 508; only the X of each button changes.
		/// </summary>
		private void CreateMyListView ()
		{
			var p1 = this.listBoxLayers.Location;
			int x1 = p1.X;
			var s1 = this.listBoxLayers.Size;
			var x2 = x1 + s1.Width + 1;
			s1 = this.listBoxLayers.Size;
			int h = s1.Height;
			p1 = this.listBoxLayers.Location;
			int y1 = p1.Y;
			this.listViewCodes = new ListView ();
			this.labelLayCodes.Location = new Point (x2, this.labelLayCodes.Location.Y);
			this.listViewCodes.Bounds = new Rectangle (new Point (x2, y1), new Size (350, h));
			p1 = this.listBoxLayers.Location;
			int x4 = p1.X;
			s1 = this.listBoxLayers.Size;
			var x3 = x4 + s1.Width - 50;
			p1 = this.listBoxLayers.Location;
			int x5 = p1.X;
			s1 = this.listBoxLayers.Size;
			int x42 = x5 + s1.Width;
			s1 = this.listViewCodes.Size;
			var x3a = x42 + s1.Width - 50;

			this.buttonLayerAdd.Location = new System.Drawing.Point (x3, this.buttonLayerAdd.Location.Y);
			this.buttonLayerDelete.Location = new System.Drawing.Point (x3 + 25, this.buttonLayerAdd.Location.Y);
			this.buttonCodeAdd.Location = new System.Drawing.Point (x3a, this.buttonLayerAdd.Location.Y);
			this.buttonCodeDelete.Location = new System.Drawing.Point (x3a + 25, this.buttonLayerAdd.Location.Y);

			this.listViewCodes.View = System.Windows.Forms.View.Details;
			this.listViewCodes.LabelEdit = true;
			this.listViewCodes.AllowColumnReorder = true;
			this.listViewCodes.FullRowSelect = true;
			this.listViewCodes.GridLines = true;
			// Rows sort by their text, so codes appear in ascending short-name order whatever
			// order they are added in.
			this.listViewCodes.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listViewCodes.Font = new System.Drawing.Font ("Arial", 11, FontStyle.Regular);
			//-------- update header text
			this.listViewCodes.Columns.Add ("Code", 100, System.Windows.Forms.HorizontalAlignment.Left);
			this.listViewCodes.Columns.Add ("Layer", 100, System.Windows.Forms.HorizontalAlignment.Left);
			this.listViewCodes.Columns.Add ("Features", 100, System.Windows.Forms.HorizontalAlignment.Center);
			// The list view shares this image list; LoadListViewCodes and SaveData add images to
			// it and index them through codeImageKeys.
			this.imageListSmall = new System.Windows.Forms.ImageList ();
			this.listViewCodes.SmallImageList = this.imageListSmall;
			// Add the ListView to the control collection.
			this.listViewCodes.MouseDoubleClick += new MouseEventHandler (listView1_MouseDoubleClick);
			this.Controls.Add (this.listViewCodes);
		}

		/// <summary>
		/// Returns the first selected item only when its type is exactly ListLayer; with no
		/// selection, or any other item type, the result is null.
		/// </summary>
		private ListLayer GetSelectedLayer ()
		{
			ListBox.SelectedObjectCollection c1 = this.listBoxLayers.SelectedItems;
			if (c1.Count <= 0) return null;
			object val = c1 [0];
			if (val.GetType () != typeof (ListLayer)) return null;
			return (ListLayer) val;
		}

		/// <summary>
		/// Refills the list view for one layer and records that layer in LastLayerKey. For key 0
		/// the image list and cache are rebuilt: each code with an image gets the next index, and
		/// codes without one show no image. For example, three codes where the second has no image
		/// get indices 0, none and 1. For any other key, codes missing from the cache show no
		/// image.
		/// </summary>
		private void LoadListViewCodes (long layerKey)
		{
			this.listViewCodes.Items.Clear ();
			// Starts at -1 so the first image added gets index 0, which matches its position
			// because the image list was just cleared.
			int keyCount = -1;
			this.LastLayerKey = layerKey;
			if (layerKey == 0)
			{
				this.imageListSmall.Images.Clear ();
				codeImageKeys.Clear ();
			}
			foreach (ListCodeEntity ent in listCodes.GetListEntities ("Codes", (int) layerKey))
			{
				int imgKey = -1;
				BitmapObject bmp;
				if (layerKey == 0)
				{
					if (!codeImageKeys.ContainsKey (ent.Key))
					{
						bmp = ent.GetImage ("s");
						if (bmp != null)
						{
							imageListSmall.Images.Add ((Bitmap) bmp.GetBitmap ());
							keyCount++;
							codeImageKeys.Add (ent.Key, keyCount);
							imgKey = keyCount;
						}
					}
				}
				else
				{
					if (codeImageKeys.ContainsKey (ent.Key))
						imgKey = codeImageKeys [ent.Key];
				}
				var lvItem = new ListViewItem (ent.ShortName, imgKey);
				// The entity key is kept in Tag; ShowDialog casts it back to long to read the
				// record.
				lvItem.Tag = ent.Key;
				lvItem.SubItems.Add (ent.layername);
				// The third column shows "Contourable" before "(default entry)" when a code is
				// both.
				if (ent.contour) lvItem.SubItems.Add ("Contourable");
				else if (ent.DefaultEntry) lvItem.SubItems.Add ("(default entry)");
				else lvItem.SubItems.Add ("");
				this.listViewCodes.Items.Add (lvItem);
			}
		}

		// reload data based on layer selection
		private void ListBox1_SelectedValueChanged (object sender, EventArgs e)
		{
			ParentWizardForm.InternalFlag = true;
			// With no selected layer the list view keeps its current rows.
			if (this.listBoxLayers.SelectedIndex != -1)
			{
				ListLayer lbe = (ListLayer) this.listBoxLayers.Items [this.listBoxLayers.SelectedIndex];
				if (lbe != null)
				{
					LoadListViewCodes (lbe.Key);
				}
			}
			ParentWizardForm.InternalFlag = false;
		}
		
		/// <summary>
		/// With a layer selected (other than key 0) this opens that layer for editing; otherwise it
		/// opens an empty new-layer form.
		/// </summary>
		private void buttonLayerAdd_Click (object sender, System.EventArgs e)
		{
			ShowDialog (true, true);
		}

		private void buttonLayerDelete_Click (object sender, System.EventArgs e)
		{
			ShowDialog (true, false, true);
		}

		/// <summary>
		/// With codes selected this edits each of them in turn; with none selected it opens a
		/// new-code form.
		/// </summary>
		private void listView1_MouseDoubleClick (object sender, MouseEventArgs e)
		{
			ShowDialog (false, true);
		}
		
		private void buttonCodeAdd_Click (object sender, System.EventArgs e)
		{
			ShowDialog (false, true);
		}

		private void buttonCodeDelete_Click (object sender, System.EventArgs e)
		{
			ShowDialog (false, false, true);
		}

		/// <summary>
		/// Shows a read-only confirmation form with two bold, disabled fields and returns true only
		/// when the user answers OK. For a layer the fields hold the layer name and the list of its
		/// codes; for a code they hold the code and the localized layer prefix followed by the
		/// layer name.
		/// </summary>
		private bool ShowDeleteDialog (bool islayer, string layer, string code)
		{
			bool retval = true;

			using (var inputForm = new FrmInputSetting (ParentWizardForm.GetDrawAreaControl (), "", true, true))
			{
				inputForm.CancelToolOnClose = false;
				inputForm.SendCommand ("InputForm.InternalFlag.True");
				inputForm.SetExtraData ("NewFormText", new string [] { islayer ? "Coding.Layer" : "Coding.Code" });
				inputForm.SetExtraData ("SetFieldCount.2");
				inputForm.SetExtraData ("SetFields", new string [] {
										islayer ? "Coding.Layer.Field" : "Coding.Code.Field",
										"Names.Description" });
				string	comment = PDN_Resources.GetString("Coding.Layer.Prefix.Text") + 
										" " + layer;
				inputForm.SetData (new string [] { islayer ? layer : code,
												   islayer ? code : comment }, -1);

				// Fields are numbered from 1; both text boxes are filled directly as well as
				// through SetData.
				TextBox tb1 = (TextBox) inputForm.GetCurrentControl (1);
				tb1.Text = islayer ? layer : code;

				TextBox tb2 = (TextBox) inputForm.GetCurrentControl (2);
				tb2.Text = islayer ? code : comment;

				using (var font2 = new Font (tb1.Font, System.Drawing.FontStyle.Bold))
				{
					tb2.Enabled = tb1.Enabled = false;
					tb1.Font = tb2.Font = font2;

					inputForm.SendCommand ("InputForm.HandleMessages.True");
					var retdlgResult = inputForm.ShowViewDialog (ParentWizardForm.GetDrawAreaControl ().Owner);
					// Sent after the dialog returns, before its result is checked.
					inputForm.SendCommand ("InputForm.Delete");

					if (retdlgResult != MessageResult.OK)
					{
						retval = false;
					}
					font2.Dispose ();
				}
			}
			return retval;
		}

		private void ShowDialog (bool layer, bool addUpdate)
		{
			ShowDialog (layer, addUpdate, false);
		}

		/// <summary>
		/// Central handler for every layer and code action. Selecting key 0 opens the new-layer
		/// form for any action, delete included. After the dialog closes, the list view is reloaded
		/// with LastLayerKey, which SaveData may have pointed at a newly created layer. At the end
		/// both dialog fields are cleared, so a later SaveData or "Set.Focus" finds no open form.
		/// </summary>
		private void ShowDialog (bool layer, bool addUpdate, bool delete)
		{
			var app = ParentWizardForm.GetDrawAreaControl ();
			if (layer)
			{
				// The new-layer form hides its Update action, so only a new layer can be stored
				// from it.
				if (addUpdate && (listBoxLayers.SelectedItems == null || listBoxLayers.SelectedItems.Count == 0))
				{
					this.ModalInputForm = new FrmJobWizardLayerDetail (app, "");
					this.ModalInputForm.SetExtraData ("Hide.Update");
					this.ModalInputForm.ShowDialog (this);
				}
				else
				{
					ListLayer selLayer = GetSelectedLayer ();
					if (selLayer != null)
					{
						if (selLayer.Key == 0)
						{
							this.ModalInputForm = new FrmJobWizardLayerDetail (app, "");
							this.ModalInputForm.SetExtraData ("Hide.Update");
							this.ModalInputForm.ShowDialog (this);
						}
						else if (delete)
						{
							// A default layer can be deleted only when it has no codes; otherwise
							// a message is shown and nothing changes.
							if (selLayer.DefaultEntry && !IsLayerEmpty (selLayer.Key))
							{
								Base.MessageBox.Show (PDN_Resources.GetStringNeverEmpty ("Job.Summary.Default.Layer.Text"));
							}
							else
							{
								System.Text.StringBuilder sbuild = new System.Text.StringBuilder ();
								foreach (ListCodeEntity lce in listCodes.GetListEntities("Codes", (int)selLayer.Key))
								{
									if (sbuild.Length > 0)
										sbuild.Append (", ");
									sbuild.Append (lce.ShortName);
								}
								string codeList = "";
								// An empty layer is described with the localized "no codes" text
								// in the confirmation form.
								if (sbuild.Length == 0)
									codeList = PDN_Resources.GetString ("mc.Layer.No.Codes.Text");
								else
									codeList = sbuild.ToString ();
								if (ShowDeleteDialog (layer, selLayer.LayerName, codeList))
								{
									DeleteItem (layer, selLayer.Key);
								}
							}
						}
						else
						{
							this.ModalInputForm = new FrmJobWizardLayerDetail (app, "");
							ModalInputForm.SetExtraData ("Load", selLayer);
							this.ModalInputForm.ShowDialog (this);
							// After an edit of a real layer, the (possibly renamed) selected
							// layer's name is copied into the layer name of each of its codes.
							if (LastLayerKey > 0)
							{
								ListLayer newSelLayer = GetSelectedLayer ();
								if (newSelLayer != null)
								{
									foreach (ListCodeEntity lce in listCodes.GetListEntities ("Codes", (int) LastLayerKey))
										lce.layername = newSelLayer.LayerName;
								}
							}
						}
					}
				}
				LoadListViewCodes (LastLayerKey);
			}
			else
			{
				if (addUpdate && (this.listViewCodes.SelectedItems == null || this.listViewCodes.SelectedItems.Count == 0))
				{
					string layerName = "";
					// When a specific layer is shown, the new-code form is prefilled with its
					// name; with all codes shown the layer field starts empty.
					if (LastLayerKey != 0)
					{
						ListLayer layB = (ListLayer) listLayer.ReadRecord (LastLayerKey);
						if (layB != null)
						{
							layerName = layB.LayerName;
						}
					}
					this.ModalInputForm = new FrmJobWizardCodeDetail (app, "");
					ModalInputForm.SetExtraData ("Layer", layerName);
					this.ModalInputForm.SetExtraData ("Hide.Update");
					this.ModalInputForm.ShowDialog (this);
				}
				else
				{
					// Each selected code is handled in turn, so several selections produce several
					// confirmations or edit dialogs, one after another.
					foreach (ListViewItem lvi in this.listViewCodes.SelectedItems)
					{
						var Key = (long) lvi.Tag;
						var codeEnt = this.listCodes.ReadRecord (Key);
						if (delete)
						{
							// Default codes cannot be deleted; a message is shown instead.
							if (codeEnt.DefaultEntry)
							{
								Base.MessageBox.Show (PDN_Resources.GetStringNeverEmpty ("Job.Summary.Default.Code.Text"));
							}
							else if (ShowDeleteDialog (layer, codeEnt.layername, codeEnt.ShortName))
							{
								DeleteItem (layer, codeEnt.Key);
							}
						}
						else
						{
							this.ModalInputForm = new FrmJobWizardCodeDetail (app, "");
							ModalInputForm.SetExtraData ("Load", codeEnt);
							// Set before the dialog opens so that SaveData, acting during the
							// dialog, updates this entity rather than adding a new one.
							this.currentEditEntity = codeEnt;
							this.ModalInputForm.ShowDialog (this);
						}
					}
				}
				LoadListViewCodes (LastLayerKey);
			}
			currentEditEntity = null;
			this.ModalInputForm = null;
		}

		/// <summary>
		/// Deleting a layer removes its codes, then its own record in the code manager (same key as
		/// the layer), then the layer itself. It then refreshes the layer list and shows all codes.
		/// Deleting a code removes only that code; the caller reloads the view.
		/// </summary>
		private void DeleteItem (bool layer, long key)
		{
			if (layer)
			{
				foreach (ListCodeEntity lce in listCodes.GetListEntities ("Codes", (int) key))
				{
					listCodes.Remove (lce.Key);
				}
				this.listCodes.Remove (key);
				this.listLayer.Remove (key);
				this.listLayer.LoadListControl (listBoxLayers);
				this.LoadListViewCodes (0);
			}
			else
			{
				this.listCodes.Remove (key);
			}
		}

		public void Load (CurrentSettingsJob data)
		{
		}

		/// <summary>
		/// Stores the result of the code manager's SaveFile in the job data; null data is ignored.
		/// </summary>
		public void Save (CurrentSettingsJob data)
		{
			if (data != null)
			{
				data.LatestValronia_Cod = this.listCodes.SaveFile ();
			}
		}

		/// <summary>
		/// Stores a detail dialog's fields; data[0] holds the command "Store" or "StoreNew" and may
		/// be rewritten here. For a layer dialog, "Store" updates the selected layer, or becomes
		/// "StoreNew" when none is selected. For a code dialog, "Store" updates currentEditEntity,
		/// or becomes "StoreNew" when it is null. Returns true only when a value was stored.
		/// </summary>
		public override bool SaveData (string[] data)
		{
			bool retval = false;
			ListLayer LayB = null;
			bool addNewLayer = false;
			if (ModalInputForm != null)
			{
				if (ModalInputForm.GetType () == typeof (FrmJobWizardLayerDetail))
				{
					string newLayerName = ModalInputForm.GetExtraData ("LayerName");
					if (data [0] == "Store")
					{
						ListLayer selLayer = GetSelectedLayer ();
						if (selLayer != null)
						{
							// Validates the new name against every other layer, excluding the
							// selected one, so keeping the same name is allowed.
							retval = LayerNameEditSaveText (ref newLayerName, selLayer.Key);
							if (retval)
							{
								selLayer.DefaultEntry = false;
								selLayer.LayerName = newLayerName;
								selLayer.Breakline = MC_Convert.ParseTrueFalse (ModalInputForm.GetExtraData ("Breakline"));
								selLayer.SetColor (ModalInputForm.GetExtraData ("Colour"));
								selLayer.LinetypeName = ModalInputForm.GetExtraData ("Linetype");
								if (selLayer.LinetypeName == DEFAULT_LINETYPENAME || string.IsNullOrEmpty (selLayer.LinetypeName))
									selLayer.ValidLinetype = false;
								selLayer.SetImage (ListSymbol.GetSymbolIcon (selLayer.LinetypeName, true));
								// Mirrors the layer into its record in the code manager so both
								// stay in step.
								TransferLayerToCode (selLayer);
								ModalInputForm.StoreComplete = retval = true;
							}
						}
						else
						{
							data [0] = "StoreNew";
						}
					}
					if (data [0] == "StoreNew")
					{
						retval = false;
						// Existing id 0 makes the name check compare against all non-default
						// layers. So a layer returned here is either new or a default one with
						// that name, which is then overwritten and not added again.
						LayB = this.CreateNewLayer (ref newLayerName, 0, ref addNewLayer);
						if (LayB != null)
						{
							LayB.OffsetForImage = true;
							LayB.DefaultEntry = false;
							LayB.LayerName = newLayerName;
							LayB.Breakline = MC_Convert.ParseTrueFalse (ModalInputForm.GetExtraData ("Breakline"));
							LayB.SetColor (ModalInputForm.GetExtraData ("Colour"));
							LayB.LinetypeName = ModalInputForm.GetExtraData ("Linetype");
							LayB.SetImage (ListSymbol.GetSymbolIcon (LayB.LinetypeName, true));
							ModalInputForm.StoreComplete = retval = true;
							if (addNewLayer)
							{
								this.listLayer.Add (LayB);
							}
							this.TransferLayerToCode (LayB);
							this.listLayer.LoadListControl (listBoxLayers);
						}
					}
				}
				else if (ModalInputForm.GetType () == typeof (FrmJobWizardCodeDetail))
				{
					string layerName = ModalInputForm.GetExtraData ("LayerName");
					string newCode = ModalInputForm.GetExtraData ("Symbol");
					if (data [0] == "Store")
					{
						if (currentEditEntity == null)
						{
							data [0] = "StoreNew";
						}
						else if (layerName == currentEditEntity.layername && newCode == currentEditEntity.ShortName)
						{
							currentEditEntity.contour = MC_Convert.ParseTrueFalse (ModalInputForm.GetExtraData ("Contourable"));
							retval = true;
						}
						else
						{
							// Checks the code name against every other code, excluding this
							// entity's own key.
							retval = CodeNameEditSaveText (ref newCode, currentEditEntity.Key);
							if (retval)
								currentEditEntity.contour = MC_Convert.ParseTrueFalse (ModalInputForm.GetExtraData ("Contourable"));
							if (retval && layerName != currentEditEntity.layername)
							{
								long hold = LastLayerKey;
								// Id -1 skips the duplicate-name check, so a code can move into an
								// existing layer. CreateNewLayer overwrites LastLayerKey, which is
								// restored so the list view stays on the layer the user was
								// viewing.
								LayB = CreateNewLayer (ref layerName, -1, ref addNewLayer);
								if (LayB != null)
								{
									currentEditEntity.ShortName = newCode;
									currentEditEntity.layername = layerName;
									LastLayerKey = hold;
									// Gives the code a new key inside the target layer's key
									// range.
									this.MoveCodeToNewLayer (currentEditEntity, LayB.Key);
								}
								if (addNewLayer)
								{
									listLayer.LoadListControl (listBoxLayers);
								}
							}
							else if (retval)
							{
								currentEditEntity.ShortName = newCode;
								currentEditEntity.layername = layerName;
							}
						}
					}
					if (data [0] == "StoreNew")
					{
						// Id 0 checks the new code name against all codes.
						retval = CodeNameEditSaveText (ref newCode, 0);
						if (retval)
						{
							long hold = LastLayerKey;
							LayB = CreateNewLayer (ref layerName, -1, ref addNewLayer);
							if (LayB != null)
							{
								// The -1 key is temporary; MoveCodeToNewLayer assigns the real key
								// before the entity is added.
								currentEditEntity = new ListCodeEntity (-1);
								currentEditEntity.ShortName = newCode;
								currentEditEntity.layername = layerName;
								currentEditEntity.contour = MC_Convert.ParseTrueFalse (ModalInputForm.GetExtraData ("Contourable"));
								ModalInputForm.StoreComplete = retval = true;
								LastLayerKey = hold;
								MoveCodeToNewLayer (currentEditEntity, LayB.Key);
								listCodes.Add (currentEditEntity);
							}
							else
								retval = false;
							if (addNewLayer)
							{
								listLayer.LoadListControl (listBoxLayers);
							}
						}
					}
					if (retval)
					{
						// Cleared before RemoveDefaultCode runs, so the stored code is not itself
						// removed as a default entry of the same name.
						currentEditEntity.DefaultEntry = false;
						currentEditEntity.SetImage (ListSymbolCodes.GetSymbolIcon (newCode, true));
						ModalInputForm.StoreComplete = true;
						int imageKey;
						if (!codeImageKeys.ContainsKey (currentEditEntity.Key))
						{
							// The new icon's index is the image count before adding, which is the
							// position Images.Add places it at.
							imageKey = imageListSmall.Images.Count;
							codeImageKeys.Add (currentEditEntity.Key, imageKey);
							var img = currentEditEntity.GetImage ();
							if (img != null)
							{
								imageListSmall.Images.Add ((System.Drawing.Bitmap) img.GetBitmap ());
							}
						}
						//--------
						long layerid = listLayer.GetNewLayerKey (currentEditEntity.layername);
						// Clears the default flag on the layer's own record in the code manager.
						ListCodeEntity layerEntity = listCodes.ReadRecord (layerid);
						if (layerEntity != null)
						{
							layerEntity.DefaultEntry = false;
						}
						RemoveDefaultCode (currentEditEntity);
					}
				}
			}
			return retval;
		}

		/// <summary>
		/// Normalizes and validates the layer name, then reads the layer under the key
		/// GetNewLayerKey returns for that name. When no layer exists there, it builds a new
		/// ListLayer and sets addNew; the caller must then add it. It sets LastLayerKey as a side
		/// effect and returns null when the name is rejected.
		/// </summary>
		private ListLayer CreateNewLayer (ref string newLayerName, long existingid, ref bool addNew)
		{
			addNew = false;
			ListLayer layb = null;
			newLayerName = CStools.GetValidName (newLayerName, true);
			if (LayerNameEditSaveText (ref newLayerName, existingid))
			{
				long lkey = this.listLayer.GetNewLayerKey (newLayerName);
				LastLayerKey = lkey;
				layb = (ListLayer) listLayer.ReadRecord (LastLayerKey);
				if (layb == null)
				{
					addNew = true;
					layb = new ListLayer (lkey, newLayerName);
					layb.DefaultEntry = false;
					layb.OffsetForImage = true;
				}
			}
			return layb;
		}

		/// <summary>
		/// Copies the layer's fields into the code-manager record with the same key, creating and
		/// adding that record on first use; both its short name and its layer name come from the
		/// layer's short name.
		/// </summary>
		private void TransferLayerToCode (ListLayer lay)
		{
			var laycode = listCodes.ReadRecord (lay.Key);
			if (laycode == null)
			{
				laycode = new ListCodeEntity (lay.Key);
				listCodes.Add (laycode);
			}
			laycode.DefaultEntry = false;
			laycode.ShortName = lay.ShortName;
			laycode.layername = lay.ShortName;
			laycode.LinestyleName = lay.LinetypeName;
			laycode.breakline = lay.Breakline;
			laycode.colourKey = lay.Colour;
			laycode.ValidLinestyleName = lay.ValidLinetype;
		}

		/// <summary>
		/// Computes the next code key for a layer, one above the higher of layerID*1000 and the
		/// largest key already in that layer. Layer 3 holding 3001 and 3004 gives 3005; an empty
		/// layer 5 gives 5001. It only sets the key and does not add the entity.
		/// </summary>
		private void MoveCodeToNewLayer (ListCodeEntity codeEnt, long layerID)
		{
			long startkey = layerID * 1000L;
			foreach (ListCodeEntity clen in listCodes.GetListEntities ("Codes", (int) layerID))
			{
				if (clen.Key > startkey)
					startkey = clen.Key;
			}
			codeEnt.Key = startkey + 1;
		}

		/// <summary>
		/// Stops at the first code found; returns true only when the layer has no codes.
		/// </summary>
		private bool IsLayerEmpty (long layerID)
		{
			long cnt = 0;
			foreach (ListCodeEntity le in listCodes.GetListEntities ("Codes", (int) layerID))
			{
				cnt++;
				break;
			}
			return (cnt == 0);
		}

		/// <summary>
		/// Removes every default entry, across all codes, whose short name matches the given code.
		/// </summary>
		private void RemoveDefaultCode (ListCodeEntity codeEnt)
		{
			foreach (ListCodeEntity le in listCodes.GetListEntities ("Codes", 0))
			{
				if (le.DefaultEntry && le.ShortName == codeEnt.ShortName)
				{
					this.listCodes.Remove (le.Key);
				}
			}
		}

		/// <summary>
		/// Normalizes the code name and checks its length against PointCodeLength; an empty result
		/// is invalid. When existingid is above -1, the name must not match any non-default code
		/// under a different key. On failure a message is shown (for a duplicate, with the layer
		/// that already uses the name); on success the normalized name is written back through the
		/// ref.
		/// </summary>
		private bool CodeNameEditSaveText (ref string codename, long existingid)
		{
			bool retval = true;
			bool inrange = false;

			string	compStr = CStools.GetValidName (codename, true);
			if (!string.IsNullOrEmpty (compStr))
			{
				inrange = CStools.SetValidName (ref compStr, MC_Constants.PointCodeLength);
			}

			if (!inrange)
			{
				retval = false;
			}
			var layname = "";
			if (retval && existingid > -1)
			{
				foreach (ListCodeEntity rec in this.listCodes.TheList)
				{
					// Only records keyed above 1000 are compared; with keys built by
					// MoveCodeToNewLayer, even a code in layer 1 gets 1001 or more.
					if (rec.Key > 1000 && rec.ShortName == compStr &&
						existingid != rec.Key && !rec.DefaultEntry)
					{
						retval = false;
						layname = rec.layername;
						break;
					}
				}
			}

			if (!retval)
			{
				DrawAreaControl app = ParentWizardForm.GetDrawAreaControl ();
				if (!inrange)
				{
					app.GetApp ().Show ("mc.Error.Name.Invalid.Text");
				}
				else
				{
					var msg = PDN_Resources.GetString("mc.Error.Name.Inuse.Text");
					app.GetApp ().Show (msg + "in Layer: " + layname);
				}
			}
			else
			{
				codename = compStr;
			}
			return retval;
		}

		/// <summary>
		/// Same checks as CodeNameEditSaveText, but against layer names and LayerNameLength.
		/// Existing id 0 compares against every layer, a positive id skips that layer, and -1 skips
		/// the duplicate check. Default layers never count as a conflict.
		/// </summary>
		private bool LayerNameEditSaveText (ref string layername, long existingid)
		{
			bool retval = true;
			bool inrange = false;
			string	compStr = CStools.GetValidName (layername, true);
			if (!string.IsNullOrEmpty (compStr))
			{
				inrange = CStools.SetValidName (ref compStr, MC_Constants.LayerNameLength);
			}

			if (!inrange)
			{
				retval = false;
			}
			if (inrange && existingid > -1)
			{
				foreach (ListLayer rec in this.listLayer.TheList)
				{
					if (existingid == 0 || existingid != rec.Key)
					{
						if (rec.LayerName == compStr && !rec.DefaultEntry)
						{
							retval = false;
							break;
						}
					}
				}
			}

			if (!retval)
			{
				DrawAreaControl app = ParentWizardForm.GetDrawAreaControl ();
				if (!inrange)
				{
					app.GetApp ().Show ("mc.Error.Name.Invalid.Text");
				}
				else
				{
					app.GetApp ().Show ("mc.Error.Name.Inuse.Text");
				}
			}
			else
			{
				layername = compStr;
			}
			return retval;
		}

		#region user interface
		
		private void listBoxLayers_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{

		}
		
		/// <summary>
		/// Same action as the layer add button.
		/// </summary>
		private void listBoxLayers_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			ShowDialog (true, true);
		}

		#endregion


		/// <summary>
		/// Index 1 returns the layer list box; any other index returns null.
		/// </summary>
		public override System.Windows.Forms.Control GetCurrentControl (int ix)
		{
			System.Windows.Forms.Control retcntrl = null;
			{
				if (ix == 1)
				{
					retcntrl = this.listBoxLayers;
				}
			}
			return retcntrl;
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose ();
			}
			base.Dispose (disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent ()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (FrmJobWizardLayers));
			this.labelLayLayers = new System.Windows.Forms.Label ();
			this.listBoxLayers = new ControlLib.LayerListBox ();
			this.labelLayCodes = new System.Windows.Forms.Label ();
			this.buttonLayerAdd = new System.Windows.Forms.Button ();
			this.buttonLayerDelete = new System.Windows.Forms.Button ();
			this.buttonCodeDelete = new System.Windows.Forms.Button ();
			this.buttonCodeAdd = new System.Windows.Forms.Button ();
			this.SuspendLayout ();
			// 
			// labelLayLayers
			// 
			this.labelLayLayers.AutoSize = true;
			this.labelLayLayers.Font = new System.Drawing.Font ("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.labelLayLayers.Location = new System.Drawing.Point (32, 21);
			this.labelLayLayers.Name = "labelLayLayers";
			this.labelLayLayers.Size = new System.Drawing.Size (108, 16);
			this.labelLayLayers.TabIndex = 0;
			this.labelLayLayers.Text = "Possible Layers ";
			// 
			// listBoxLayers
			// 
			this.listBoxLayers.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.listBoxLayers.FormattingEnabled = true;
			this.listBoxLayers.Location = new System.Drawing.Point (35, 46);
			this.listBoxLayers.Name = "listBoxLayers";
			this.listBoxLayers.Size = new System.Drawing.Size (148, 186);
			this.listBoxLayers.TabIndex = 1;
			// Double-click and mouse-down are wired here; the selection handler is attached in
			// InitPage after the first load.
			this.listBoxLayers.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler (this.listBoxLayers_MouseDoubleClick);
			this.listBoxLayers.MouseDown += new System.Windows.Forms.MouseEventHandler (this.listBoxLayers_MouseDown);
			// 
			// labelLayCodes
			// 
			this.labelLayCodes.AutoSize = true;
			this.labelLayCodes.Font = new System.Drawing.Font ("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.labelLayCodes.Location = new System.Drawing.Point (217, 21);
			this.labelLayCodes.Name = "labelLayCodes";
			this.labelLayCodes.Size = new System.Drawing.Size (88, 16);
			this.labelLayCodes.TabIndex = 2;
			this.labelLayCodes.Text = "Layer Codes ";
			// 
			// buttonLayerAdd
			// 
			this.buttonLayerAdd.BackColor = System.Drawing.SystemColors.Control;
			this.buttonLayerAdd.FlatAppearance.BorderSize = 0;
			this.buttonLayerAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonLayerAdd.Image = ((System.Drawing.Image) (resources.GetObject ("buttonLayerAdd.Image")));
			// Only the Y of this position is kept; CreateMyListView recomputes X from the list box
			// at run time, and likewise for the other three buttons.
			this.buttonLayerAdd.Location = new System.Drawing.Point (125, 235);
			this.buttonLayerAdd.Name = "buttonLayerAdd";
			this.buttonLayerAdd.Size = new System.Drawing.Size (24, 23);
			this.buttonLayerAdd.TabIndex = 3;
			this.buttonLayerAdd.UseVisualStyleBackColor = false;
			this.buttonLayerAdd.Click += new System.EventHandler (this.buttonLayerAdd_Click);
			// 
			// buttonLayerDelete
			// 
			this.buttonLayerDelete.BackColor = System.Drawing.SystemColors.Control;
			this.buttonLayerDelete.FlatAppearance.BorderSize = 0;
			this.buttonLayerDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonLayerDelete.Image = ((System.Drawing.Image) (resources.GetObject ("buttonLayerDelete.Image")));
			this.buttonLayerDelete.Location = new System.Drawing.Point (155, 235);
			this.buttonLayerDelete.Name = "buttonLayerDelete";
			this.buttonLayerDelete.Size = new System.Drawing.Size (24, 23);
			this.buttonLayerDelete.TabIndex = 4;
			this.buttonLayerDelete.UseVisualStyleBackColor = false;
			this.buttonLayerDelete.Click += new System.EventHandler (this.buttonLayerDelete_Click);
			// 
			// buttonCodeDelete
			// 
			this.buttonCodeDelete.BackColor = System.Drawing.SystemColors.Control;
			this.buttonCodeDelete.FlatAppearance.BorderSize = 0;
			this.buttonCodeDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonCodeDelete.Image = ((System.Drawing.Image) (resources.GetObject ("buttonCodeDelete.Image")));
			this.buttonCodeDelete.Location = new System.Drawing.Point (394, 235);
			this.buttonCodeDelete.Name = "buttonCodeDelete";
			this.buttonCodeDelete.Size = new System.Drawing.Size (24, 23);
			this.buttonCodeDelete.TabIndex = 6;
			this.buttonCodeDelete.UseVisualStyleBackColor = false;
			this.buttonCodeDelete.Click += new System.EventHandler (this.buttonCodeDelete_Click);
			// 
			// buttonCodeAdd
			// 
			this.buttonCodeAdd.BackColor = System.Drawing.SystemColors.Control;
			this.buttonCodeAdd.FlatAppearance.BorderSize = 0;
			this.buttonCodeAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonCodeAdd.Image = ((System.Drawing.Image) (resources.GetObject ("buttonCodeAdd.Image")));
			this.buttonCodeAdd.Location = new System.Drawing.Point (364, 235);
			this.buttonCodeAdd.Name = "buttonCodeAdd";
			this.buttonCodeAdd.Size = new System.Drawing.Size (24, 23);
			this.buttonCodeAdd.TabIndex = 5;
			this.buttonCodeAdd.UseVisualStyleBackColor = false;
			this.buttonCodeAdd.Click += new System.EventHandler (this.buttonCodeAdd_Click);
			// 
			// FrmJobWizardLayers
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF (6F, 13F);
			this.Controls.Add (this.buttonCodeDelete);
			this.Controls.Add (this.buttonCodeAdd);
			this.Controls.Add (this.buttonLayerDelete);
			this.Controls.Add (this.buttonLayerAdd);
			this.Controls.Add (this.labelLayCodes);
			this.Controls.Add (this.listBoxLayers);
			this.Controls.Add (this.labelLayLayers);
			this.Name = "FrmJobWizardLayers";
			// This designer size is what InitPage reports to the wizard for its page panel.
			this.Size = new System.Drawing.Size (489, 302);
			this.ResumeLayout (false);
			this.PerformLayout ();
		}
		#endregion
	}
}
