/*
 * Runs a modal dialog for editing DXF names when the tool is started with the data string
 * "EditDXFNames". Starting creates the input form if needed, has it set its override list and
 * shows it modally. GetInputData checks the form input using a page number read from the end of
 * the command string. NewEntity then has the form save its helper options, posts a config save and
 * redraws the drawing on success. Cancelling destroys the form.
 */
using System;
using ControlBase;
using Base;

namespace DrawTools
{
    class ToolEditDXFNames : ToolModal
    {
        string[] tbData = new string[6];
		
        public ToolEditDXFNames(DrawTools.App.AppManager Appin, string data, int tool)
			:base(Appin, data, tool)
		{
            Steps = 1;
			this.ex = data;
			ToolType = tool;
		}
		
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
			
            // Setup the form.
            if (this.ex == "EditDXFNames")
            {
                // An input form that is still valid is reused, so it is only created on the first
                // start or after a cancel destroyed it.
                if (!(ValidInputForm()))
                {
					InputForm = drawArea.FormFactory.CreateForm(this.ToolType);
                }
				
				InputForm.SendCommand("InputForm.SetExtraOverrideList");

				ToolReStart("", drawArea);
				IsModal = true;
				if (IsModal)
				{
          					InputForm.ShowViewDialog(drawArea.Owner);
					return;
				}
				else
				{
					InputShow();
					base.ToolSetFocus(drawArea);
				}
			}
		}											
        
        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            base.ToolCancel(drawArea);
			DestroyInputForm();
            return true;
        }
		
        public override bool InputChanged(DrawAreaControl drawArea, string[] data)
        {
            bool res = false;
			
            FocusOnError = false;
            if (GetInputData(drawArea, data))
            {
				res = true;
            }
           
            return res;
        }
        
        
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool res = false;
            int status = 1;
            FormEnums.EditDXFNamesFormPages formPage = FormEnums.EditDXFNamesFormPages.LayerPage;
            // The page comes from the last character of the command, e.g. a command ending in "2"
            // is cast to enum value 2.
            string pageChar = data[0].Substring(data[0].Length-1);
            try
            {
                if (data[0] == "InputChanged")
                {
                }
                else if (this.ex == "EditDXFNames")
                {
					if (ValidInputForm())
					{
						formPage = (FormEnums.EditDXFNamesFormPages) int.Parse( pageChar);

						switch(formPage)
						{
							case FormEnums.EditDXFNamesFormPages.LayerPage   : break;
							case FormEnums.EditDXFNamesFormPages.ColourPage : break;
							case FormEnums.EditDXFNamesFormPages.TextPage : break;
						}
						// Reaching 99 is the only way the method returns true, so the
						// "InputChanged" command and an invalid form both yield false.
						status=99;
					}
                }
                
            }
            catch (Exception ex)
            {
                // When the parse throws, this reports 0 with formPage still LayerPage, because
                // formPage is assigned only after a successful parse.
                ToolError(status - 1, ex.Message, (int)formPage);
            }
            finally
            {
                if (status >= 99) { res = true; }
            }
           
            return res;
        }
		
		public override bool NewEntity(DrawAreaControl drawArea, string[] data)
		{
            bool success = false;
			if (GetInputData(drawArea, data))
			{
				if (ValidInputForm())
				{
					InputForm.SendCommand("InputForm.SaveHelperOptions");

					try 
					{
						if (this.ex == "EditDXFNames")
                        {
							bool viewDirty = drawArea.DocMng.Dirty;

                            drawArea.PostCommand("Save.Config.Current", 50);
							success = true;
						}
					}
					catch (Exception error) 
					{
						Base.MessageBox.Show(error.Message); 
						success = false; 
					}
			
					// The form is told the outcome whether or not the save succeeded, but the
					// drawing is redrawn only on success.
					InputSetStoreComplete(success);
					if (success) drawArea.ReDrawAll();
				}			
			}
			return success;
		}			        
    }
}
