/*
 * Runs the modal dialog that adds symbols or linetypes to the drawing, chosen by ex being
 * AddSymbol or AddLinetype. ToolStart picks a folder from the general settings, hands it to the
 * form and shows it; once NewEntity has seen an Apply, it posts the same tool again after the form
 * returns. NewEntity walks the form's list entities and sends each to the drawing manager inside
 * an undo lock. OK adds new names and updates existing ones between StartSymbolUpdate and
 * FinishSymbolUpdate, while Apply sends only names that already exist. GetInputData reads no
 * fields.
 */
using System;
using ControlBase;
using File_MCD;

namespace DrawTools
{
class ToolModal_SymbolsAdd : ToolModal
{
	public ToolModal_SymbolsAdd(DrawTools.App.AppManager Appin, string data, int type) : base(Appin, data, type)
	{
        Steps = 1;

    }
    
	public override void ToolStart(string func, DrawAreaControl drawArea)
	{	   
        base.ToolStartModal(func, drawArea);
        InputForm = null;

        if (ex == "AddSymbol" || this.ex=="AddLinetype")
        {
            if (!ValidInputForm())
            {
                InputForm = drawArea.FormFactory.CreateForm(ToolType, ex);
            }
            
            // Uses the support path unless SearchSupport is off, in which case the data files path
            // is used. A missing folder only produces a warning; the form still opens with that
            // path.
            string sss = this.App.PgmSet.GetGeneralSettings.SupportPath ;
            if (this.App.PgmSet.GetGeneralSettings.SearchSupport == false)
            {                
                sss = this.App.PgmSet.GetGeneralSettings.DataFiles;
            }
            if (!System.IO.Directory.Exists(sss))
            {
                Base.MessageBox.Show("Please review the Data and Support file paths.");
            }
            string[] args = new string[] { sss };
            // The folder reaches the form under CurrentFunction.0 for symbols and
            // CurrentFunction.1 for linetypes.
            if (ex == "AddSymbol")
            {
                InputForm.SetExtraData("CurrentFunction.0", args);
            }
            else
            {
                InputForm.SetExtraData("CurrentFunction.1", args);
            }
            
            InputForm.ShowViewDialog(drawArea.Owner);
           
            // repeat is set by NewEntity on Apply; posting the command with a delay value of 100
            // reopens the dialog.
            if (repeat)
            {
                drawArea.PostCommand("Tools." + ex, 100);
            }
        }
        DestroyInputForm();
    }

	public override bool ToolCancel(DrawAreaControl drawArea)
	{	   
        return base.ToolCancel(drawArea);
    }
    bool repeat = false;
	public override bool InputChanged(DrawAreaControl drawArea, string[] data)
	{
        this.FocusOnError = false;
        return GetInputData(drawArea, data);
    }

	/// <summary>
	/// Parses nothing and returns true whenever data[0] is non-empty, which the tab-index Substring
	/// requires.
	/// </summary>
	public override bool GetInputData(DrawAreaControl drawArea, string[] data)
	{
        bool[] flagsOk = new bool[20];
        bool ok = false;
        int data_index = 1;
        int setExFormIndex = 0;
        

        if (InternalFlag)
        {
            InternalFlag = false; //  the command internal is being called so ignore recursion
        }

        string tabIndex = data[0].Substring(data[0].Length - 1);
        try
        {

            data_index = 99 + setExFormIndex;

        }
        catch (Exception ee)
        {
            ToolError(data_index - 1, ee.Message, setExFormIndex);
        }
        finally
        {
            if (data_index >= 99)
            {
                ok = true;
            }
        }

       
        return ok;

    }

	/// <summary>
	/// On Apply, it marks the tool to repeat, skips saving helper options and does not call
	/// InputSetStoreComplete. Other events save helper options and complete the store with the
	/// result. Any exception is shown in a message box and gives false.
	/// </summary>
	public override bool NewEntity(DrawAreaControl drawArea, string[] data)
	{
        bool ok = false;

        if (this.GetInputData(drawArea, data) == true && this.ValidInputForm())
        {
            try
            {
                if (ex == "AddSymbol" || ex=="AddLinetype")
                {
                    if (data[0] == "Apply")
                    {
                        repeat = true;
                    }
                    else
                    {
                        InputForm.SendCommand("InputForm.SaveHelperOptions");
                    }
                    int changes = 0;
                    MC_Constants.SymbolType stype = MC_Constants.SymbolType.Symbol;
                    if (ex == "AddLinetype")
                    {
                        stype = MC_Constants.SymbolType.LineType;
                    }
                    // Existing names are read once, before StartSymbolUpdate. Each form entry is
                    // compared with them, ignoring case, to choose Add or Update.
                    string[] names = drawArea.mcd.GetAllSymbols(stype);

                    // use this to ensure the Undo and Redo are locked out temporarily
                    // Best to use a using{} as if something fails it dispose properly
                    using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "AddSymbolLineType"))
                    {
                        // Only the non-Apply path brackets the changes with StartSymbolUpdate and
                        // FinishSymbolUpdate; the count returned by FinishSymbolUpdate is added to
                        // changes.
                        if (data[0] != "Apply")
                        {
                            drawArea.mcd.StartSymbolUpdate(stype);
                        }
                        ListEntityBase limit = null;
                        
                        object entityc = this.InputForm.GetListEntity("Start");

                        if (entityc != null)
                        {
                            limit = (ListEntityBase)entityc;
                        }
                        // Walks the form's list from Start, asking for Next until the form returns
                        // null.
                        while (limit != null)
                        {
                            string action = "Add";
                            if (names != null)
                            {
                                foreach (var name in names)
                                {
                                    // search for the item in the current symbol list, if it exists then update the photo otherwise add new symbol
                                    if (string.Compare(limit.ShortName, name, StringComparison.OrdinalIgnoreCase)==0)
                                    {
                                        action = "Update";
                                    }
                                }
                            }
                            // Under Apply, entries whose name already exists are sent with the Add
                            // action, and new names are not sent at all.
                            if (data[0] == "Apply")
                            {
                                if (action == "Update") // Update calls only which are Apply Apply, wouldnt make sense to change everything, they need to do another apply to OK
                                {
                                    changes += drawArea.MCDMng.SetSymbol(stype, "Add", limit);
                                }
                            }
                            else
                            {
                                changes += drawArea.MCDMng.SetSymbol(stype, action, limit);
                            }
                            limit = null;
                            entityc = this.InputForm.GetListEntity("Next");
                            if (entityc != null)
                            {
                                limit = (ListEntityBase)entityc;
                            }
                        }
                        if (data[0] != "Apply")
                        {
                            changes += drawArea.mcd.FinishSymbolUpdate(stype);
                        }
                        // Any counted change marks the document dirty. The lock is committed and
                        // released inside the using block.
                        if (changes>0)
                        {
                            drawArea.DocMng.Dirty = true;
                        }
                        // we have done at least one command so banked
                        ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());

                    }
                    // Under OK, counted changes trigger a rebuild, otherwise a plain redraw; Apply
                    // does neither.
                    if (data[0] != "Apply")
                    {
                        if (changes > 0)
                        {
                            drawArea.CommandRebuildNow();
                        }
                        else
                        {
                            drawArea.ReDrawAll();
                        }
                    }

                    ok = true;
                }
            }
            catch (Exception ee)
            {
                Base.MessageBox.Show(ee.Message);
                ok = false;
            }
            if (data[0] != "Apply")
            {
                this.InputSetStoreComplete(ok);
            }
        }
        return ok;
    }
}
}
