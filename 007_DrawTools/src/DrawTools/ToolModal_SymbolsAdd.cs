/*
 * Runs the dialog for adding symbols or linetypes to the drawing's data. ToolStart builds the
 * form, gives it the support or data folder to browse, and shows it. NewEntity then walks the
 * form's list entries inside an undo lock, adding new names and updating existing ones, and
 * rebuilds or redraws the drawing. An Apply command only updates entries whose names already
 * exist, leaves the tool incomplete, and sets repeat, which makes ToolStart post the same tool
 * again once the dialog returns.
 */
using System;
using System.IO;

using Base;
using Base.Drawing;
using File_MCD;
using JaltaRa;

using CommonSettings;
using ControlBase;
using ControlBase.CaldeLin;

using DrawTools.App;

namespace DrawTools
{
	/// <summary>
	/// ModalTool class that handles adding symbols
	/// </summary>
	class ToolModal_SymbolsAdd : ToolModal
    {
        #region class variables

        /// <summary>
        /// Set by NewEntity when the command is Apply and consumed by ToolStart after the dialog
        /// returns.
        /// </summary>
        private bool repeat = false;
        #endregion

        #region public functions

        public ToolModal_SymbolsAdd(DrawTools.App.AppManager Appin, string data, int type)
            : base(Appin, data, type)				//create a standard modal tool
        {
            // This form has INPUTCHANGED set if changed until OK is pressed
            Steps = 1;					// form required for processing
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)		
        {
            base.ToolStartModal(func, drawArea);            
            //
            InputForm = null;
            //
			if (ex == "AddSymbol" || ex == "AddLinetype")  
            {
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType, ex);
                }
                // The support path is used unless support searching is off, in which case the data
                // files path is used. A missing folder only shows a message, and the form still
                // opens with that path.
                string path = App.PgmSet.GetGeneralSettings.SupportPath;
                if (!App.PgmSet.GetGeneralSettings.SearchSupport)
                {
                    path = App.PgmSet.GetGeneralSettings.DataFiles;
                }
                if (!Directory.Exists(path))
                {
                    Base.MessageBox.Show("Please review the Data and Support file paths.");
                }
                // The folder goes to the form as a one-element array, under CurrentFunction.0 for
                // symbols and CurrentFunction.1 for linetypes.
                var files = new string[] { path };
                //
                if (ex == "AddSymbol")
                {
                    // Supported Symbol Formats
                    InputForm.SetExtraData("CurrentFunction.0", files);
                }
                else
                {
                    // Linetype Formats
                    InputForm.SetExtraData("CurrentFunction.1", files);
                }
                //
				InputForm.ShowViewDialog(drawArea.Owner);
                // After Apply, the same tool is posted again as Tools.AddSymbol or
                // Tools.AddLinetype, and repeat is reset so only one restart follows.
                if (repeat)
                {
                    repeat = false;
                    drawArea.PostCommand("Tools." + ex, 100);
                }
			}
            //
            // Quit
            DestroyInputForm();
		}

		public override bool ToolCancel(DrawAreaControl drawArea)
        {
            return base.ToolCancel(drawArea);
		}

        public override bool InputChanged(DrawAreaControl drawArea, string[] data)
		{
            // This routine takes care of user inputs to the modal form
            // and stores the values into temporary variables
            FocusOnError = false;
            return GetInputData(drawArea, data);		// get the form to store the input values
		}
        /// <summary>
        /// Pick up the changes
        /// </summary>
        /// <param name="drawArea"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            // No fields are parsed here: index goes from 1 to 100, so the method returns true
            // whenever data[0] is non-empty. An empty data[0] makes the Substring below throw
            // outside the try.
            bool[] onpanel = new bool[20];
            bool ret = false;
            int index = 1;
            int p = 0;

            if (InternalFlag)
            {
                InternalFlag = false;
            }

            string controlString = data[0].Substring(data[0].Length - 1);

            try
            {
                index = index + 99;
			}
            catch (System.Exception e)
            {
                ToolError(index-1, e.Message, p);
            }
			finally			// All errors come here if not handled locally
			{
				if (index >= (99 + 0))
				{
					ret = true;
				}
			}
            return ret;
		}

		public override bool NewEntity(DrawAreaControl drawArea,  string[] data)
		{
			// This routine relies on InputChanged being called with the modal form before completion
			bool ret = false;
			if (GetInputData(drawArea, data))		// get the form to store the input values
			{
                if (ValidInputForm())
                {
                    try
                    {
                        if (ex == "AddSymbol" || ex == "AddLinetype")
                        {
                            // Apply sets repeat and skips saving helper options; any other command
                            // saves them.
                            if (data[0] == "Apply")
                            {
                                repeat = true;
                            }
                            else
                            {
                                InputForm.SendCommand("InputForm.SaveHelperOptions");
                            }
                            //
                            // When adding a new symbol the Font needs updating
                            //
                            int u_count = 0;
                            MC_Constants.SymbolType type = MC_Constants.SymbolType.Symbol;
                            //
                            if (ex == "AddLinetype") { type = MC_Constants.SymbolType.Linestyle; }
                                // The existing names of the chosen kind decide, for each list
                                // entry, whether it is added or updated.
                                string[] names = drawArea.mcd.GetAllSymbols(type);                            
                                //
                                // Undo/Redo all symbols
                                //
                                using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "AddSymbolLineType"))
                                {
                                    if (data[0] != "Apply")
                                    {
                                        // Only a full run brackets the changes with
                                        // StartSymbolUpdate and FinishSymbolUpdate, and the count
                                        // returned by FinishSymbolUpdate is added to u_count.
                                        drawArea.mcd.StartSymbolUpdate(type);
                                    }
                                    ListEntityBase lst = null;
                                    object o = InputForm.GetListEntity("Start");
                                    if (o != null) { lst = (ControlBase.ListEntityBase)o; }
                                    //
                                    // Process the ListView
                                    //
                                    while (lst != null)
                                    {
                                        string command = "Add";
                                        if (names != null)
                                        {
                                            foreach (string n in names)
                                            {
                                                // Names match case-insensitively; for example, a
                                                // ShortName of ARROW matches an existing arrow,
                                                // which makes the command Update.
                                                if(string.Compare(lst.ShortName, n, StringComparison.OrdinalIgnoreCase) == 0)
                                                {
                                                    command = "Update";
                                                }
                                            }
                                        }
                                        //
                                        if (data[0] == "Apply")
                                        {
                                            // On Apply, only entries that already exist are sent,
                                            // and they go to SetSymbol with the Add command; new
                                            // names are skipped until a full run.
                                            if (command == "Update")
                                            {
                                                u_count += drawArea.MCDMng.SetSymbol(type, "Add", lst);
                                            }
                                        }
                                        else
                                        {
                                            u_count += drawArea.MCDMng.SetSymbol(type, command, lst);
                                        }
                                        lst = null;
                                        o = InputForm.GetListEntity("Next");
                                        if (o != null) { lst = (ControlBase.ListEntityBase)o; }
                                    }
                                    //
                                    // Reset Font Data table.
                                    //
                                    if (data[0] != "Apply")
                                    {
                                        u_count += drawArea.mcd.FinishSymbolUpdate(type);
                                    }
                                    // u_count sums the counts returned by SetSymbol and
                                    // FinishSymbolUpdate, and any nonzero total marks the document
                                    // dirty.
                                    if (u_count > 0)
                                    {
                                        drawArea.DocMng.Dirty = true;
                                    }
                                    //
                                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                                }
                                // A full run rebuilds when something changed and only redraws
                                // otherwise; Apply does neither.
                                if (data[0] != "Apply")
                                {
                                    //
                                    // ReCreate DataFile
                                    if (u_count > 0)
                                    {
                                        drawArea.CommandRebuildNow();
                                    }
                                    else
                                    {
                                        drawArea.ReDrawAll();
                                    }
                                }
                            ret = true;
                        }
                    }
                    catch (Exception exc)
                    {
                        // Errors are shown and make the result false, and for non-Apply commands
                        // that false result is still passed to InputSetStoreComplete.
                        Base.MessageBox.Show(exc.Message);
                        ret = false;
                    }
                    // Apply never reports completion here, so the tool is completed only by a
                    // non-Apply command.
                    if (data[0] != "Apply")
                    {
                        InputSetStoreComplete(ret);
                    }
				}
			}
			return ret;
		}
		#endregion
	}
}
