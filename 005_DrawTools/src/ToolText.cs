using System;
using System.Xml;
using Base.Drawing;
using ControlBase;
using JaltaRa;
using ControlBase.CaldeLin;
using CommonSettings;
using File_MCD;
using DrawTools.App;

namespace DrawTools
{
	/// <summary>
	/// A text tool.
	/// </summary>
	class ToolText : ToolObject
	{
		/// <summary>
		/// Start.East.
		/// </summary>
		private double xy01 = 0;
		/// <summary>
		/// Start.North.
		/// </summary>
		private double xy02 = 0;
		/// <summary>
		/// Text.Height.
		/// </summary>
		private float hgt = 0;
		/// <summary>
		/// Text.Rotation.
		/// </summary>
		private float rot = 0;
		/// <summary>
		/// Font.
		/// </summary>
		private string theFontFamily = "";
		/// <summary>
		/// Justification.
		/// </summary>
		private string theJustify = "";
		/// <summary>
		/// Text.Text.
		/// </summary>
		private string theText = "";
		/// <summary>
		/// List of Buttons.
		/// </summary>
		private bool[] buttons = new bool[32];
		/// <summary>
		/// Flag.Bold.
		/// </summary>
		private bool bold = false;
		/// <summary>
		/// Flag.Italic.
		/// </summary>
		private bool italic = false;
		/// <summary>
		/// Flag.Underline.
		/// </summary>
		private bool under = false;
		/// <summary>
		/// Flag.Strikeout.
		/// </summary>
		private bool strike = false;
		/// <summary>
		/// Flag.Hollow.
		/// </summary>
		private bool hollow = false;
		/// <summary>
		/// Flag.Opaque.
		/// </summary>
		private bool opaque = false;
		/// <summary>
		/// Flag.Multiline.
		/// </summary>
		private bool multiline = false;
		/// <summary>
		/// Flag.Framed.
		/// </summary>
		private bool framed = false;
		/// <summary>
		/// Flag.Sizeable.
		/// </summary>
		private bool sizable = false;
		/// <summary>
		/// Flag.Linked.
		/// </summary>
		private bool linked = false;
		/// <summary>
		/// Entity.ModifyText.
		/// </summary>
		private Entity modifyText = null;
		/// <summary>
		/// Last Insert Point, used for tracker.
		/// </summary>
		private Entity insertPoint = null;
		/// <summary>
		/// Flag.ShowXML.Available.
		/// </summary>
		bool ShowXMLAllowed = false; // used to stop the Show.XML function until it is updated.

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="Appin">App instance.</param>
		public ToolText(AppManager Appin) : base(Appin)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="Appin">App instance.</param>
		/// <param name="data">Data to initilaise.</param>
		/// <param name="type">Tool type.</param>
		public ToolText(AppManager Appin, string data, int type) : base(Appin)
		{
			Ex = data;
			ToolType = type;
		}

		/// <summary>
		/// Initialise.
		/// </summary>
		public override void Initial()
		{
			ToolType = (int)DrawToolType.Text;
			Steps = 25;
			base.Initial();
		}

		/// <summary>
		/// Start tool.
		/// </summary>
		/// <param name="func">Sub-Type.</param>
		/// <param name="drawArea">Drawing Area Control.</param>
		public override void ToolStart(string func, DrawAreaControl drawArea)
		{
			// The base start runs first; a non-empty sub-type then overrides the data given to the
			// constructor, so "Modify" or "New" decides the mode below.
			base.ToolStart(func, drawArea);
			if (string.IsNullOrEmpty(func) == false)
			{
				Ex = func;
			}
			SnapGrid = SnapTypeAllowed.GridSnap;
			bool firstRun = true;
			// A form is created only when none is valid yet. In that case firstRun is cleared, so
			// a new form gets focus on control 1 instead of a refresh.
			if (ValidInputForm() == false)
			{
				this.App.PgmSet.GetViewSettings.DrawText = true;
				InputForm = drawArea.FormFactory.CreateForm(ToolType);
				firstRun = false;
			}
			if (Ex == "Modify")
			{
				AddAdditionalMenuName("Text.Modify");
				InputForm.SetExtraData("CurrentFunction.1");
			}
			else
			{
				AddAdditionalMenuName("Text.Add");
				InputForm.SetExtraData("CurrentFunction.0");
			}
			InputShow();
			// Switches are added only once per tool instance. Later starts reuse them, so
			// "90.Show.XML" appears only if ShowXMLAllowed was set before the first start.
			if (Switches.Count == 0)
			{
				this.AddFormSwitch(drawArea, "05.Clear.Entries", false, true);
				this.AddFormSwitch(drawArea, "Modify.Text");
				this.AddFormSwitch(drawArea, "80.Save.Text.Style");
				this.AddFormSwitch(drawArea, "82.Load.Text.Style");
				if (ShowXMLAllowed)
				{
					this.AddFormSwitch(drawArea, "90.Show.XML");
				}
			}
			base.ToolSetFocus(drawArea);
			// Brings the "Modify.Text" switch into line with the function the form reports,
			// toggling only when the two disagree.
			bool isOn = this.GetSwitch("Modify.Text");
			if (InputForm.IsValid("CurrentFunction.1"))
			{
				if (isOn == false)
				{
					base.ToggleSwitch(drawArea, "Modify.Text");
				}
			}
			else
			{
				if (isOn)
				{
					base.ToggleSwitch(drawArea, "Modify.Text");
				}
			}
			if (firstRun)
			{
				InputForm.SendCommand("InputForm.RefreshInput");
			}
			else
			{
				InputSetFocusToControl(1);
			}
		}

		/// <inheritdoc/>
		public override bool ToolCancel(DrawAreaControl drawArea)
		{
			// A text being modified is hidden while it is tracked, so cancelling must make it
			// visible again or it stays invisible on the drawing.
			if (this.modifyText != null)
			{
				// Reset Modification Text.
				this.modifyText.Visible = true;
				this.modifyText = null;
			}
			drawArea.ReDrawAll();
			return base.ToolCancel(drawArea);
		}

		/// <inheritdoc/>
		public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
		{
			// The base toggle result is used below: false puts the tool into Modify mode and true
			// back into New mode.
			bool result = base.ToggleSwitch(drawArea, data);
			if (ValidInputForm())
			{
				// Special Switch actions.
				if (data == "Load.Text.Style")
				{
					// Select an Existing object to replicate.
					if (this.SelectEntity(drawArea, null, false, null) == false)
					{
						// Nothing selected, must have been cancelled.
						this.DisplayMessage(drawArea, "mc.Text.Style.Invalid");
					}
				}
				else if (data == "Modify.Text")
				{
					// Recheck all the Inputs, after the switch has been changed.
					if (result == false)
					{
						Ex = "Modify";
						// Modify starts from empty fields; they are filled only when an existing
						// text is picked.
						this.InputClearInputFields(0, -1);
						InputForm.SetExtraData("CurrentFunction.1");
						InputForm.SetExtraData("LockLinked");
						InputForm.SetExtraData("InputLock");
					}
					else
					{
						Ex = "New";
						InputForm.SetExtraData("CurrentFunction.0");
						InputForm.SetExtraData("LockLinked");
						InputForm.SetExtraData("InputUnlock");
					}
					// Reset Modification Text.
					if (this.modifyText != null)
					{
						this.modifyText.Visible = true;
						this.modifyText = null;
					}
					// Destroy All Temp Entities.
					this.TrackerReset(drawArea);
					// Refresh.
					InputForm.SendCommand("InputForm.RefreshInput");
				}
				// Update Form.
				if (Switches.ContainsKey(data))
				{
					InputForm.SetSwitch(data, Switches[data]);
				}
				InputSetFocusToControl(1);
				drawArea.ReDrawAll();
			}
			return result;
		}

		/// <inheritdoc/>
		public override bool GetInputData(DrawAreaControl drawArea, string[] data)
		{
			Tool.ClearStatusMessage(drawArea);
			bool result = false;
			// Field indexes: 2 = East, 3 = North, 4 = rotation, 5 = font (read from the list, not
			// the data array), 6 = height, 7-10 = bold/italic/underline/strikeout, 11-16 = anchor
			// buttons, 17-22 = framed/hollow/opaque/sizable/multiline/linked.
			int i = 1;
			try
			{
				// Skip Function Code.
				i++;
				// Convert X.
				xy01 = this.App.PgmSet.DistanceValue(data[i++]);
				// Convert Y.
				xy02 = this.App.PgmSet.DistanceValue(data[i++]);
				// Convert Rotation.
				rot = (float)this.App.PgmSet.BearingValue(data[i++]);
				// Get Font.
				if (ValidInputForm())
				{
					// Headers.
					ListEntityBase setfont = null;
					string fontName = "";
					// The font list may return either a list entity or a plain string; the
					// entity's short name takes precedence.
					object font = InputForm.GetListEntity("Fonts");
					if (font != null)
					{
						if (font is ListEntityBase)
						{
							setfont = (ListEntityBase)font;
						}
						else if (font is string)
						{
							fontName = (string)font;
						}
					}
					if (setfont != null)
					{
						theFontFamily = setfont.ShortName;
					}
					else if (string.IsNullOrEmpty(fontName) == false)
					{
						theFontFamily = fontName;
					}
					else
					{
						throw new Exception(ResourcesBase.PDN_Resources.GetString("mc.Error.PointExistsAlready") + "Bad Font");
					}
				}
				// Convert Text Height.
				i++;
				hgt = (float)this.App.PgmSet.PaperDistanceValue(data[i++]);
				// Save Buttons.
				buttons[i] = CommonSettings.CurrentSettings.BooleanValue(data[i++]);
				buttons[i] = CommonSettings.CurrentSettings.BooleanValue(data[i++]);
				buttons[i] = CommonSettings.CurrentSettings.BooleanValue(data[i++]);
				buttons[i] = CommonSettings.CurrentSettings.BooleanValue(data[i++]);
				buttons[i] = CommonSettings.CurrentSettings.BooleanValue(data[i++]);
				buttons[i] = CommonSettings.CurrentSettings.BooleanValue(data[i++]);
				buttons[i] = CommonSettings.CurrentSettings.BooleanValue(data[i++]);
				buttons[i] = CommonSettings.CurrentSettings.BooleanValue(data[i++]);
				buttons[i] = CommonSettings.CurrentSettings.BooleanValue(data[i++]);
				buttons[i] = CommonSettings.CurrentSettings.BooleanValue(data[i++]);
				// Save Flags.
				framed = CommonSettings.CurrentSettings.BooleanValue(data[i++]);
				hollow = CommonSettings.CurrentSettings.BooleanValue(data[i++]);
				opaque = CommonSettings.CurrentSettings.BooleanValue(data[i++]);
				sizable = CommonSettings.CurrentSettings.BooleanValue(data[i++]);
				multiline = CommonSettings.CurrentSettings.BooleanValue(data[i++]);
				linked = CommonSettings.CurrentSettings.BooleanValue(data[i++]);
				// Completed.
				i = 99;
			}
			catch (Exception ex)
			{
				// Catch Error.
				ToolError(i - 1, ex.Message);
			}
			finally
			{
				// The checks below run even after a conversion error, so any later ToolError call
				// can also set the result.
				if (i >= 99)
				{
					result = true;
				}
				// Text Input.
				// Get the Text.
				this.theText = "";
				if (ValidInputForm())
				{
					theText = InputForm.GetExtraData(1);
				}
				// Validate Text Input.
				if (rot > 360.606 || rot < -360.606)
				{
					result = ToolError(4, ResourcesBase.PDN_Resources.GetString("mc.Error.Text.Rotation.Text"));
				}
				if (hgt < 0.0001)
				{
					result = ToolError(6, ResourcesBase.PDN_Resources.GetString("mc.Error.Text.Height.Text"));
				}
				// At most 2048 characters; an empty text is checked separately below.
				if (string.IsNullOrEmpty(theText) == false)
				{
					if (theText.Length > 2048)
					{
						result = ToolError(2, ResourcesBase.PDN_Resources.GetString("mc.Error.Text.Length.Text"));
					}
				}
				// validinputs keeps the field result before the text check, so the style is saved
				// even when no text has been entered yet.
				bool validinputs = result;
				// An empty text never counts as complete input, so nothing is created or tracked
				// without text.
				if (string.IsNullOrEmpty(theText))
				{
					result = false;
				}
				else if (result == false)
				{
					result = false;
				}
				// Save Buttons.
				this.bold = buttons[7];
				this.italic = buttons[8];
				this.under = buttons[9];
				this.strike = buttons[10];
				// Save Text.Style
				if (validinputs)
				{
					TextStyle curr = this.App.PgmSet.GetTextStyle; // reference only
					curr.font = theFontFamily;
					curr.height = this.App.PgmSet.NumberText(hgt, 3);
					curr.justify = TextStyle.GetJustifyFromAnchorButtons(buttons[11], buttons[12], buttons[13], buttons[14], buttons[15], buttons[16]);
					curr.bold = bold;
					curr.italic = italic;
					curr.strikethrough = strike;
					curr.underline = under;
					curr.opaque = opaque;
					curr.framed = framed;
					curr.multiline = multiline;
					curr.sizable = sizable;
					curr.hollow = hollow;
				}
			}
			// Completed.
			return result;
		}

		/// <inheritdoc/>
		public override bool ClearInput(DrawAreaControl drawArea, string[] data)
		{
			if (this.modifyText != null)
			{
				// Reset Modification Text.
				this.modifyText.Visible = true;
				this.modifyText = null;
				drawArea.ReDrawAll();
			}
			if (Ex == "Modify")
			{
				// Allow Input Boxes to Clear.
				InputForm.SetExtraData("InputLock");
			}
			return base.ClearInput(drawArea, data);
		}

		/// <summary>
		/// Apply Text Properties and to the Drawing with DrawTextBase.
		/// </summary>
		/// <param name="drawArea">Drawing Area Control.</param>
		/// <param name="txt">New Text entity.</param>
		/// <param name="addToJob">Flag add to the Drawing.</param>
		public void NewTextEntity(DrawAreaControl drawArea, DrawText txt, bool addToJob)
		{
			// Assume Default DrawText.SetAnchorButtons
			txt.SetAnchorButtons(this.buttons[11], this.buttons[12], this.buttons[13], this.buttons[14], this.buttons[15], this.buttons[16]);
			// Assume Default as tmp.portable.
			txt.TextType = File_MCD.MC_Constants.TextImageAttributeEnum.Normal;
			if (this.hollow)
			{
				txt.TextType |= File_MCD.MC_Constants.TextImageAttributeEnum.Hollow;
			}
			if (this.framed)
			{
				txt.TextType |= File_MCD.MC_Constants.TextImageAttributeEnum.Framed;
			}
			if (this.opaque)
			{
				txt.TextType |= File_MCD.MC_Constants.TextImageAttributeEnum.Opaque;
			}
			if (this.sizable)
			{
				txt.TextType |= File_MCD.MC_Constants.TextImageAttributeEnum.Sizable;
			}
			if (this.multiline)
			{
				txt.TextType |= File_MCD.MC_Constants.TextImageAttributeEnum.Multiline;
			}
			// Assume some defaults.
			txt.SetFont(drawArea.DcmMng, this.theFontFamily, this.bold, this.italic, this.under, this.strike);
			// Recalculate.
			txt.Invalidate(drawArea);
			// Only a real add is wrapped in an undo step; tracker previews pass false and never
			// reach the drawing.
			if (addToJob)
			{
				using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "NewText"))
				{
					// Saved to the drawing, creating a new Job.
					txt.AddObjectToDrawingAndMC();
					UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
				}
			}
		}

		/// <inheritdoc/>
		public override bool InputChanged(DrawAreaControl drawArea, string[] data)
		{
			bool result = false;
			FocusOnError = false;
			// Each input change rebuilds the preview from the new fields. Nothing is saved here.
			if (this.GetInputData(drawArea, data))
			{
				// Update Point Only... No autosave here.
				this.TrackerUpdate(drawArea, 0, new PointD(0, 0), 0);
				result = true;
			}
			return result;
		}

		/// <inheritdoc/>
		public override bool NewEntity(DrawAreaControl drawArea, string[] data)
		{
			bool result = false;
			bool drawreq = false;
			if (data[0] == "Get.Special.Name")
			{
				// Replace the Auto-Generated Name data for Extra Data["Set.Special.Name"] with the returned data.
				drawArea.ToolStartModalToolWithForm(data[0], 75);
				if (ValidInputForm() && drawArea.PostBackMng.ContainsData(data[0]))
				{
					// Fix the Return Data.
					InputForm.SetExtraData("Set.Special.Name", drawArea.PostBackMng.GetSingleWithKey(data[0]));
				}
				// The post-back data is cleared whether or not it was used, so a stale name cannot
				// be picked up later.
				drawArea.PostBackMng.Clear();
			}
			else if (data[0] == "NewText")
			{
				// Create New DrawText.
				if (GetInputData(drawArea, data))
				{
					TrackerReset(drawArea);
					// New text is always created bottom-left; NewTextEntity then applies the
					// chosen anchor buttons.
					theJustify = "Bottom Left";
					// Create DrawText.
					DrawText newtxt = new DrawText(drawArea, xy01, xy02, theText, hgt, rot, theJustify);
					NewTextEntity(drawArea, newtxt, true);
					// This is to allow resizing later
					newtxt.HeightIsFixed = false;
					drawArea.LayerMng.ResetSelectionCount();
					result = true;
				}
			}
			else if (data[0] == "ModifyText")
			{
				// Modify Existing Text, keep XML of the original, creating a copy.
				if (GetInputData(drawArea, data))
				{
					// Both the hidden source text and the tracker copy must exist. Otherwise
					// nothing is saved, but the tracker is still reset below.
					if (modifyText != null && CurrentEntity != null)
					{
						modifyText.Visible = true;
						modifyText.Selected = false;
						DrawText mod = (DrawText)modifyText;
						DrawText cur = (DrawText)CurrentEntity;
						// The edited preview is copied onto the original entity, which is then
						// updated in the drawing.
						cur.CopyTo(mod);
						// Selectively Apply Update to TheText to prevent grabbing of Xml Data.
						// Apply the Modified Text.
						if (ShowXMLAllowed && Switches["90.Show.XML"] && mod.IsXML)
						{
							// Already XML, the unmodified XML can be updated with new modification.
							if (TextXML.GetTextXML(cur.TheText) != null)
							{
								// XML Modification.
								if (cur.IsXML)
								{
									// Use modified Text.
									mod.TheText = cur.TheText;
								}
								else
								{
									// Already Modified.
									mod.TheText = "__PX__" + cur.TheText;
								}
							}
							else
							{
								// Reset.
								mod.TheText = cur.TheText;
							}
						}
						mod.SetFont(drawArea.DcmMng);
						mod.Invalidate(drawArea);
						// Get XML Data Prior to Saving.
						if (mod.IsXML)
						{
							TextXML xml = TextXML.GetTextXML(mod.TheText);
							if (xml != null)
							{
								if (xml.IsKeyAnnotation())
								{
									// Need to Update Linked Status.
									xml.SetLinked(linked);
								}
								// Apply XML Info to TheText.
								mod.TheText = xml.GetStoredXMLData();
							}
						}
						// Copied, apply to the drawing.
						using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "ModifyText"))
						{
							drawArea.MCDMng.UpdateText(mod);
							UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
						}
						drawreq = result = true;
						// The modification is finished, so the source is released; the inputs are
						// locked until the next text is picked.
						modifyText = null;
						InputForm.SetExtraData("InputLock");
					}
					// Destroy Tracker Objects.
					TrackerReset(drawArea);
				}
			}
			if (result && ValidInputForm())
			{
				// Clear Input Fields and go for another.
				InputSetData(new string[] { "null" });
				InputSetFocusToControl(false);
			}
			// Non-short-circuit AND; both flags are plain bools, so the result is the same as &&.
			if (result & drawreq)
			{
				// Redraw.
				drawArea.ReDrawAll();
			}
			// Completed.
			return result;
		}

		/// <summary>
		/// Load Existing Entity Details into the Input Fields.
		/// </summary>
		/// <param name="drawArea">Drawing Area Control.</param>
		/// <param name="snap">Target Entity.</param>
		/// <param name="dataout">New Input Data to apply.</param>
		/// <returns></returns>
		private bool LoadEntityDetails(DrawAreaControl drawArea, Entity snap, string[] dataout)
		{
			bool result = false;
			// Load Text.
			if (snap.GetType() == typeof(DrawText))
			{
				DrawText txt = (DrawText)snap;
				// Kept so that cancel, clear or mode change can make the hidden source visible
				// again.
				modifyText = snap;
				PointW w = new PointW(txt.InsertEast, txt.InsertNorth);
				// Add to Input Fields.
				if (txt.IsXML)
				{
					TextXML xmltxt = TextXML.GetTextXML(txt.TheText);
					if (xmltxt != null)
					{
						// ShowXML
						if (ShowXMLAllowed && Switches["90.Show.XML"])
						{
							// Drops the first six characters of the stored XML data before showing
							// it.
							dataout[0] = xmltxt.GetStoredXMLData().Substring(6);
						}
						else
						{
							dataout[0] = xmltxt.Dta;
						}
						if (xmltxt.IsKeyAnnotation())
						{
							// The linked switch is set only for key annotations. Non-XML text
							// locks it instead.
							InputForm.SetExtraData("SetLinked." + (xmltxt.IsLinked() ? "True" : "False"));
						}
					}
				}
				else
				{
					dataout[0] = txt.TheText;
					InputForm.SetExtraData("LockLinked");
				}
				// Output indexes are one lower than GetInputData's: dataout[0] = text, 1 = East, 2
				// = North, and so on.
				dataout[1] = this.App.PgmSet.CoordinateText(w.e);
				dataout[2] = this.App.PgmSet.CoordinateText(w.n);
				dataout[3] = this.App.PgmSet.BearingText(txt.Rotation);
				dataout[4] = txt.FontFamilyName;
				dataout[5] = this.App.PgmSet.PaperDistanceText(txt.Height);
				dataout[6] = CommonSettings.CurrentSettings.BooleanText(txt.Bold);
				dataout[7] = CommonSettings.CurrentSettings.BooleanText(txt.Italic);
				dataout[8] = CommonSettings.CurrentSettings.BooleanText(txt.Underline);
				dataout[9] = CommonSettings.CurrentSettings.BooleanText(txt.Strikethrough);
				// Get B.Buttons through Actual Buttos.
				bool[] buts = txt.GetAnchorButtons();
				dataout[10] = CommonSettings.CurrentSettings.BooleanText(buts[0]);
				dataout[11] = CommonSettings.CurrentSettings.BooleanText(buts[1]);
				dataout[12] = CommonSettings.CurrentSettings.BooleanText(buts[2]);
				dataout[13] = CommonSettings.CurrentSettings.BooleanText(buts[3]);
				dataout[14] = CommonSettings.CurrentSettings.BooleanText(buts[4]);
				dataout[15] = CommonSettings.CurrentSettings.BooleanText(buts[5]);
				// Show F.Text Flags.
				dataout[16] = CommonSettings.CurrentSettings.BooleanText(txt.Framed);
				dataout[17] = CommonSettings.CurrentSettings.BooleanText(txt.Hollow);
				dataout[18] = CommonSettings.CurrentSettings.BooleanText(txt.Opaque);
				dataout[19] = CommonSettings.CurrentSettings.BooleanText(txt.Sizable);
				dataout[20] = CommonSettings.CurrentSettings.BooleanText(txt.Multiline);
				InputForm.SetExtraData("InputUnlock");
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Load the current Text Style into the Input Fields.
		/// </summary>
		/// <param name="drawArea">Drawing Area Control.</param>
		/// <param name="dataout">New Input Data to apply.</param>
		/// <returns></returns>
		private bool LoadStyleDetails(DrawAreaControl drawArea, string[] dataout)
		{
			// Load New Default Text.
			CommonSettings.TextStyle curve = this.App.PgmSet.GetTextStyle;
			// Returns false without touching dataout when no style has been saved.
			if (curve.validStyle)
			{
				// Reference.
				dataout[0] = null;
				dataout[1] = null;
				dataout[2] = null;
				dataout[3] = null;
				dataout[4] = curve.font;
				dataout[5] = curve.height;
				dataout[6] = CommonSettings.CurrentSettings.BooleanText(curve.bold);
				dataout[7] = CommonSettings.CurrentSettings.BooleanText(curve.italic);
				dataout[8] = CommonSettings.CurrentSettings.BooleanText(curve.underline);
				dataout[9] = CommonSettings.CurrentSettings.BooleanText(curve.strikethrough);
				// Get B.Buttons through Actual Buttos.
				bool[] buts = DrawTextBase.GetAnchorButtons((int)drawArea.AnchorManager.FindNameKey(curve.justify));
				dataout[10] = CommonSettings.CurrentSettings.BooleanText(buts[0]);
				dataout[11] = CommonSettings.CurrentSettings.BooleanText(buts[1]);
				dataout[12] = CommonSettings.CurrentSettings.BooleanText(buts[2]);
				dataout[13] = CommonSettings.CurrentSettings.BooleanText(buts[3]);
				dataout[14] = CommonSettings.CurrentSettings.BooleanText(buts[4]);
				dataout[15] = CommonSettings.CurrentSettings.BooleanText(buts[5]);
				// Show F.Text Flags.
				dataout[16] = CommonSettings.CurrentSettings.BooleanText(curve.framed);
				dataout[17] = CommonSettings.CurrentSettings.BooleanText(curve.hollow);
				dataout[18] = CommonSettings.CurrentSettings.BooleanText(curve.opaque);
				dataout[19] = CommonSettings.CurrentSettings.BooleanText(curve.sizable);
				dataout[20] = CommonSettings.CurrentSettings.BooleanText(curve.multiline);
				return true;
			}
			return false;
		}

		/// <inheritdoc/>
		public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
		{
			bool result = false;
			// Sized to match the form input count; entries left null are not applied.
			string[] dataout = new string[32]; // Current size of Input Data.
					// Load New Info.
			if (obj == null)
			{
				// No Entity Selected, General Selection as Style.
				result = this.LoadStyleDetails(drawArea, dataout);
			}
			else if (obj.GetType() == typeof(DrawText))
			{
				// Hide Text while in Tracker Mode.
				((DrawText)obj).Visible = false;
				// Text Modifier Required, create Tracker Control.
				result = this.LoadEntityDetails(drawArea, obj, dataout);
			}
			// Save Values.
			if (result && ValidInputForm())
			{
				InputSetData(dataout);
				InputSetFocusToControl(1);
			}
			drawArea.ReDrawAll();
			return result;
		}

		/// <inheritdoc/>
		public override void TrackerReset(DrawAreaControl drawArea)
		{
			this.DestroyCurrentEntity();
			// Disposed only when Final() reports true; the reference is always dropped, so a new
			// point is built on the next update.
			if (insertPoint != null && insertPoint.Final())
			{
				insertPoint.Dispose();
			}
			insertPoint = null;
			base.TrackerReset(drawArea);
		}

		/// <inheritdoc/>
		public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno)
		{
			// The tracker is rebuilt from the current inputs on every update, so the preview
			// always matches the fields.
			this.TrackerReset(drawArea);
			if (CurrentEntity == null)
			{
				theJustify = "Bottom Left";
				CurrentEntity = new DrawText(drawArea, xy01, xy02, theText, hgt, rot, theJustify);
				// create insert point for tracker...
				DrawText newtxt = (DrawText)CurrentEntity;
				// This is to allow resizing later
				newtxt.HeightIsFixed = false;
				this.NewTextEntity(drawArea, newtxt, false);
				newtxt.AddNewGuideObject();
			}
			DrawText txt = (DrawText)CurrentEntity;
			if (insertPoint == null)
			{
				// Create a New Tracker Point.
				insertPoint = new DrawPoint(drawArea, 0, 0, 0, "");
				insertPoint.Selected = true;
				// Add as a Guideline.
				insertPoint.AddNewGuideObject();
			}
			insertPoint.MoveHandleTo(txt.InsertEast, txt.InsertNorth, 1);
		}

		/// <inheritdoc/>
		public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
		{
			PointD click = drawArea.BackTrackMouseD(e.Location);
			PointI Clicki = new PointI(e.Location);
			string[] dataout = new string[32];
			int stepno = -1;
			this.CurrentStep = CurrentEditControl();
			// Modify: Select an Existing TEXT Object or Continue Modifying an Existing Text.
			if (Ex == "Modify")
			{
				// A tracked entity with no text means the previous pick was abandoned, so release
				// it before snapping again.
				if (CurrentEntity != null && string.IsNullOrEmpty(theText))
				{
					// Reset Entity from previous snap.
					this.TrackerReset(drawArea);
					// Reset Modification Text.
					if (this.modifyText != null)
					{
						this.modifyText.Visible = true;
						this.modifyText = null;
					}
				}
				if (CurrentEntity == null)
				{
					Entity snap = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawText));
					if (snap != null)
					{
						// Hide Source Text.
						((DrawText)snap).Visible = false;
						LoadEntityDetails(drawArea, snap, dataout);
						stepno = this.CurrentStep;
					}
					else
					{
						// No Selection.
						Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Error.TextNotFound"));
						stepno = -1;
					}
				}
			}
			if (CurrentEntity != null || Ex == "New")
			{
				// Step 4 is rotation: a clicked line gives its direction, a clicked text gives its
				// rotation.
				if (this.CurrentStep == 4)
				{
					// Get Baseline Direction from Line.
					Entity snap = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
					if (snap != null)
					{
						// Determine Drawing Directon from Click Position.
						uint pt1 = snap.GetPointNo(0);
						uint pt2 = snap.GetPointNo(1);
						double dipP = 0.0;
						double dip = 0.0;
						CheckDirection(drawArea, click, ref pt1, ref pt2, ref dipP, ref dip);
						// Add to Input Fields.
						dataout[3] = this.App.PgmSet.BearingText(dipP);
						stepno = this.CurrentStep;
					}
					else if ((snap = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawText))) != null)
					{
						// Snap to Text Rotation.
						DrawText txt1 = (DrawText)snap;
						dataout[3] = this.App.PgmSet.BearingText(txt1.Rotation);
						stepno = this.CurrentStep;
					}
					else
					{
						// Display Message.
						stepno = this.DisplayMessage(drawArea, "mc.Error.TextLineNotFound");
					}
				}
				else if (this.CurrentStep == 6)
				{
					Entity snap = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawText));
					if (snap != null)
					{
						// Snap to Text Height.
						DrawText txt1 = (DrawText)snap;
						dataout[5] = this.App.PgmSet.PaperDistanceText(txt1.Height);
						stepno = this.CurrentStep;
					}
					else
					{
						// Display Message.
						stepno = this.DisplayMessage(drawArea, "mc.Error.TextNotFound");
					}
				}
				else
				{
					// Get Click Position.
					click = this.SnapClickPoint(drawArea, click);
					PointW click2 = new PointW(click);
					dataout[0] = null;
					dataout[1] = this.App.PgmSet.CoordinateText(click2.e);
					dataout[2] = this.App.PgmSet.CoordinateText(click2.n);
					// Update Tool.
					stepno = this.CurrentStep;
				}
			}
			// Save Values.
			if (stepno > -1 && ValidInputForm())
			{
				InputSetData(dataout);
				InputSetFocusToControl(stepno);
			}
			// Update Text.
			if (stepno > -1)
			{
				ToolReDraw(drawArea);
			}
		}

		/// <inheritdoc/>
		public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
		{
			SetCursor(drawArea);
			// Override Pointer Settings.
			this.SnapPoint = SnapTypeAllowed.NoSnap;
			this.SnapGrid = SnapTypeAllowed.GridSnap;
			PointD click = drawArea.BackTrackMouseD(e.Location);
			PointI Clicki = new PointI(e.Location);
			// Text snapping applies only while Modify is waiting for a text to be picked;
			// otherwise grid snap is kept and the base handling is skipped.
			if (Ex == "Modify" && modifyText == null)
			{
				// Select Existing Text.
				this.SnapPoint = SnapTypeAllowed.TextSnap;
				this.SnapGrid = SnapTypeAllowed.NoSnap;
				this.SnapGuidePoint(drawArea, Clicki, ref click);
				// Default Processing.
				base.OnMouseMove(drawArea, e);
			}
		}
	}
}
