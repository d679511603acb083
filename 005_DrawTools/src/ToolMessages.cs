/*
 * Shows the drawing area's job log in the tool's form and handles the switches that clear, copy
 * and export that log; switches it does not handle go to the base pointer tool. currentLength
 * holds the length of the log text last sent to the form, so LoadRichText, called on reload,
 * redraw, focus and cancel, resends the text only when the length has changed.
 */
using Base;
using Base.Drawing;
using CommonSettings;
using ControlBase;
using DrawTools.App;
using ResourcesBase;
using JaltaRa;

namespace DrawTools
{
	/// <summary>
	/// A pointer tool to view messages.
	/// </summary>
	class ToolMessages : ToolPointer
	{
		/// <summary>
		/// Flag.CurrentLength.
		/// </summary>
		private int currentLength = 0;

		/// <inheritdoc/>
		public ToolMessages(AppManager Appin, string data, int type) : base(Appin, data, type)
		{
			Ex = data;
			ToolType = type;
		}

		/// <inheritdoc/>
		public override void Initial()
		{
			// Add Menu Name.
			this.AddFirstMenuName("View.Messages");
			ToolType = (int)DrawToolType.MessageWindow;
			// Set Tool Type.
			ShowPointerContextMenu = true;
			AllowObjectSelectionMenu = true;
			AllowToolPointerMouseActions = true;
			base.Initial();
		}

		/// <inheritdoc/>
		public override void ToolStart(string func, DrawAreaControl drawArea)
		{
			base.ToolStart(func, drawArea);
			if (ValidInputForm() == false)
			{
				InputForm = drawArea.FormFactory.CreateForm(ToolType);
			}
			// With 0 an empty log is not resent, but any non-empty log is sent by the next
			// LoadRichText call.
			currentLength = 0;
			InputShow();
			AddFormSwitch(drawArea, "12.Clear.Message.Log", false, true);
			ToolSetFocus(drawArea);
		}

		/// <inheritdoc/>
		public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
		{
			bool result = false;
			if (ValidInputForm())
			{
				// Clear Log.
				if (data == "12.Clear.Message.Log")
				{
					result = true;
					// After clearing, LoadRichText sees a length of 0 and sends the empty text
					// unless the form already holds empty text.
					drawArea.JobLogMng.Clear();
					this.LoadRichText(drawArea);
					// Restart Console with AutoStart option.
					drawArea.StartConsole();
					// Save and Reload Todays Log.
					drawArea.FileMng.SaveJobLogFile(drawArea.mcd, drawArea.JobLogMng, false, drawArea.DcmMng.Product);
				}
				else if (data == "10.Copy.Message.Log")
				{
					result = true;
					string dataout = InputForm.GetExtraData("GetRichText.False");
					if (string.IsNullOrEmpty(dataout) == false)
					{
						// Copy Lines to Clip.
						InputForm.SetExtraData("clipSpy_CopyData", new string[] { dataout });
					}
				}
				else if (data == "11.Export.Message.Log")
				{
					result = true;
					string theData = InputForm.GetExtraData("GetRichText.True");
					// The export name is the drawing's path without extension, plus an underscore
					// and the named suffix.
					string root = Utility.GetCurrentPathWithoutExtension(drawArea, drawArea.DocMng.FileName);
					drawArea.CommandExportText("txt", root + "_" + drawArea.NameMng.GetNameString("messagelog", "MessageLog"), theData);
				}
				else if (Switches.ContainsKey(data))
				{
					result = true;
					InputForm.SetSwitch(data, Switches[data]);
				}
			}
			// Result stays false when the form is not valid or the switch is unknown, so the base
			// tool gets a chance to handle it.
			if (result == false)
			{
				return base.ToggleSwitch(drawArea, data);
			}
			// Implement Switch.
			ToggleSwitch(data);
			drawArea.PostCommand("Focus.Last.Tool");
			return result;
		}

		/// <inheritdoc/>
		public override bool ToolCancel(DrawAreaControl drawArea, string func)
		{
			if (string.IsNullOrEmpty(func))
			{
				// Cancel Tool.
				currentLength = 0;
				base.ToolCancel(drawArea, func);
				ToolSetFocusLost(drawArea);
			}
			else if (func == "New" || func == "Open" || func == "Messages")
			{
				// Remember this...
				currentLength = -1; // reset request.
				// -1 differs from every real length, which is never negative, so this call always
				// resends the log, even when a new log has the same length as the old one.
				LoadRichText(drawArea);
				base.ToolReDraw(drawArea);
			}
			return true;
		}

		/// <inheritdoc/>
		public override void ToolReload(DrawAreaControl dac)
		{
			LoadRichText(dac);
			base.ToolReload(dac);
		}

		/// <inheritdoc/>
		public override void ToolReDraw(DrawAreaControl dac)
		{
			LoadRichText(dac);
			base.ToolReDraw(dac);
		}

		/// <inheritdoc/>
		public override void ToolSetFocus(DrawAreaControl dac)
		{
			LoadRichText(dac);
			base.ToolSetFocus(dac);
		}

		/// <summary>
		/// Apply Data to the RichText Control.
		/// </summary>
		/// <param name="dac"></param>
		private void LoadRichText(DrawAreaControl dac)
		{
			string linetext = dac.JobLogMng.GetLinesText();
			int length = 0;
			if (string.IsNullOrEmpty(linetext) == false)
			{
				length = linetext.Length;
			}
			if (ValidInputForm())
			{
				try
				{
					// Only the length is compared: with 120 characters shown and currentLength at
					// 120, a different log that is also 120 characters long is not resent.
					if (currentLength != length)
					{
						// Copy Output to the Input Box.
						InputForm.SetExtraData("SetRichText.True", new string[] { linetext });
						// Set only after a successful send, so if SetExtraData throws, the next
						// call tries again.
						currentLength = length;
					}
				}
				catch
				{
					// Do Nothing.
				}
			}
		}

		/// <inheritdoc/>
		public override bool GetInputData(DrawAreaControl drawArea, string[] data)
		{
			return true;
		}

		/// <inheritdoc/>
		public override bool NewEntity(DrawAreaControl drawArea, string[] data)
		{
			return true;
		}
	}
}
