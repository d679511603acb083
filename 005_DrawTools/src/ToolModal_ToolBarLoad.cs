/*
 * Runs the modal dialog that creates or edits a custom toolbar, with ex as AddToolBar or
 * UpdateToolBar. ToolStart reads the current toolbar details from the owner window, falls back to
 * AddToolBar when there is no current name, records the old name and fills the form. GetInputData
 * reads the name and two flags into fields and rejects a name the owner reports as invalid.
 * NewEntity collects the form's list entities and passes everything to the owner's LoadToolBar.
 */
using System;
using System.Collections;
using ControlBase;
using File_MCD;

namespace DrawTools
{
class ToolModal_ToolBarLoad : ToolModal
{
    public ToolModal_ToolBarLoad(DrawTools.App.AppManager Appin, string data, int type) : base(Appin, data, type)
	{
        Steps = 1;

    }
    /// <summary>
    /// oldname is the name being edited, empty for a new bar. The other three fields hold the last
    /// parsed form values, which NewEntity reads after parsing again.
    /// </summary>
    string oldname="";
    string newname = "";
    bool newlargeimage;
    bool newshowtext;
	public override void ToolStart(string func, DrawAreaControl drawArea)
	{	   
        base.ToolStartModal(func, drawArea);       
        InputForm = null;        
        
        if (ex == "AddToolBar" || ex == "UpdateToolBar")
        {
            string[] data = drawArea.Owner.GetStringData("GetCurrentToolBarDetails") as string[];
            // An empty current name turns an update into an add.
            if (string.IsNullOrEmpty(data[0]))
            {
                ex = "AddToolBar";
            }            
            if (!ValidInputForm())
            {
                InputForm = drawArea.FormFactory.CreateForm(ToolType, ex);
            }

            if (ex == "AddToolBar")
            {
                oldname = "";
                // A new bar starts from an empty name followed by two T values.
                InputForm.SetExtraData("CurrentFunction.0", new string[] { "", "T", "T" });
            }
            else
            {
                oldname = data[0];                
                // Editing passes the full current details and the bar's current tools to the form.
                InputForm.SetExtraData("CurrentFunction.1", data);
                InputForm.SetArrayData("tools",drawArea.Owner.GetArrayData("GetCurrentBarTools"));
            }
            InputForm.SetArrayData("custombars", drawArea.Owner.GetArrayData("GetCustomToolBarTools"));          
            InputForm.ShowViewDialog(drawArea.Owner);
            drawArea.ViewRefresh(); // to reset the property of the control           
         }
    }

	/// <summary>
	/// ToolStart leaves the form in place, so it is destroyed here when the tool is cancelled.
	/// </summary>
	public override bool ToolCancel(DrawAreaControl drawArea)
	{
        this.DestroyInputForm();
        return base.ToolCancel(drawArea);       
    }

	public override bool InputChanged(DrawAreaControl drawArea, string[] data)
	{
        this.FocusOnError = false;
        return GetInputData(drawArea, data);
    }

	/// <summary>
	/// Reads data[1] as the new name, then data[2] and data[3] as the large-image and show-text
	/// flags. A non-empty name is checked by the owner against oldname, and a rejection throws, so
	/// ToolError points at position 1; an empty name skips the check. On success, data_index is set
	/// to 99, which sets ok.
	/// </summary>
	public override bool GetInputData(DrawAreaControl drawArea, string[] data)
	{
        bool[] flagsOk = new bool[20];
        bool ok = false;
        int data_index = 1;
        int setExFormIndex = 0;
        bool redrawInputForm = false;

        if (InternalFlag)
        {
            InternalFlag = false; //  the command internal is being called so ignore recursion
        }

        string tabIndex = data[0].Substring(data[0].Length - 1);
        try
        {

            newname = data[data_index++];
            if (!string.IsNullOrEmpty(newname))
            {
                if (!(bool)drawArea.Owner.IsValid("ToolBarCustomMng.IsNewNameValid", new string[] { this.oldname, this.newname }))
                {
                    throw new Exception("Toolbar name in use or invalid");
                }
            }
            this.newlargeimage=CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);
            this.newshowtext=CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);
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

        if (ok && redrawInputForm)
        {
            InputForm.SendCommand("InputForm.SaveHelperOptions");         
        }
        return ok;

    }

	/// <summary>
	/// Parses again first so the name and flag fields are current. It then gathers the form's list
	/// entities in order, from Start through Next until null, and passes them with the old and new
	/// names to LoadToolBar. Errors show in a message box and return false; the store is completed
	/// either way.
	/// </summary>
	public override bool NewEntity(DrawAreaControl drawArea, string[] data)
	{
        bool ok = false;

        if (this.GetInputData(drawArea, data) == true && this.ValidInputForm())
        {
            InputForm.SendCommand("InputForm.SaveHelperOptions");
            try
            {
                ArrayList list = new ArrayList();
                ListEntityBase limit = null;               
                object entity = this.InputForm.GetListEntity("Start");
                if (entity != null)
                {
                    limit = (ListEntityBase)entity;
                }
                while (limit != null)
                {
                    list.Add(limit);
                    limit = null;
                    entity = this.InputForm.GetListEntity("Next");
                    if (entity != null)
                    {
                        limit = (ListEntityBase)entity;
                    }
                }

                if (ex == "AddToolBar" || ex == "UpdateToolBar")
                {
                    drawArea.Owner.LoadToolBar(this.ex, this.oldname, this.newname, this.newlargeimage, this.newshowtext,list);                   
                }

                drawArea.ReDrawAll();

                ok = true;
            }
            catch (Exception ee)
            {
                Base.MessageBox.Show(ee.Message);
                ok = false;
            }
            this.InputSetStoreComplete(ok);
        }
        return ok;
    }
   
}
}
