/*
 * Runs the EditDXFNames action as a modal tool. ToolStart creates the input form if none is valid,
 * sends it the override-list command and shows it as a dialog. Both InputChanged and NewEntity
 * validate through GetInputData. GetInputData succeeds only for this action, with a valid form and
 * a first data entry other than "InputChanged". On success NewEntity has the form save its helper
 * options, posts a save of the current configuration, reports completion and redraws.
 */
using System;
using Base.Maths;
using Base.Interfaces;
//
using Base = Base;
using ControlBase = ControlBase;
using ResourcesBase = ResourcesBase;
using Base_Classes = Base_Classes;
using ControlBase.FormEnums;
using DrawTools.App;


namespace DrawTools {
	internal class ToolEditDXFNames : ToolModal {
		
		private string[] tbData = new string[6];
		
		public ToolEditDXFNames(AppManager Appin, string data, int tool) : base(Appin, data, tool) {
			this.Steps = 1;
			ex = data;
			ToolType = tool;
		}
		
		public override void ToolStart(string func, DrawAreaControl drawArea) {
			//
			// you want to place this first in ToolStart Function 
			//
			base.ToolStart(func, drawArea);
			// Every step is gated on the action string passed to the constructor; any other value
			// makes ToolStart do nothing beyond the base start.
			if (ex == "EditDXFNames") {
				if (!ValidInputForm())	{
					InputForm = drawArea.FormFactory.CreateForm(ToolType);
				}
                InputForm.SendCommand("InputForm.SetExtraOverrideList");
				//start to input parameters
				ToolReStart("", drawArea);
				IsModal = true;
				if (IsModal) {
					InputForm.ShowViewDialog(drawArea.Owner);
				}
				else {
                    InputShow();
				    base.ToolSetFocus(drawArea);
				}				
			}
		}
		
		
		public override bool ToolCancel(DrawAreaControl drawArea) {
			base.ToolCancel(drawArea);
			DestroyInputForm(); // use this one if you are not using modal input forms
			return(true);
		}
		
		public override bool InputChanged(DrawAreaControl drawArea, string[] data)
		{
			bool valOK = false;
			FocusOnError = false;
			if (GetInputData(drawArea, data)) {
				valOK = true;
			}
			return(valOK);
		}
		
		
		public override bool GetInputData(DrawAreaControl drawArea, string[] data)
		{
			bool valOK = false;
            int stepCnt = 1;
            EditDXFNamesFormPages pageno = 0;
            // The page number is the last character of the first entry, e.g. "Page3" gives "3",
            // which is then cast to the page enum.
            string prenum = data[0].Substring(data[0].Length-1);
            try {
                if (data[0] != "InputChanged" && ex == "EditDXFNames" && ValidInputForm()) {
                    pageno = (EditDXFNamesFormPages)int.Parse(prenum);
                    switch (pageno) {
                        case EditDXFNamesFormPages.ALTERNATE_DIMENSIONS:
                            break;
                        case EditDXFNamesFormPages.TOLERANCES:
                            break;
                        case EditDXFNamesFormPages.DIMENSIONS:
                            break;
                    }
                    // Reaching 99 marks success, and the finally block turns it into a true
                    // result; an exception leaves stepCnt at 1 and the result false.
                    stepCnt = 99;
                }
            }
            catch (Exception ex ) {
                // A failed parse reports error step 0 with the page still 0; inside this block ex
                // is the caught exception, not the action field.
                ToolError(stepCnt-1, ex.Message, (int)pageno); 
            }
            finally {
                if (stepCnt >= 99) {
                    valOK = true;
                }
            }
			return(valOK);
		}	
		
		public override bool NewEntity(DrawAreaControl drawArea, string[] data)
		{
				bool valOK = false;
				if (GetInputData(drawArea, data) && ValidInputForm()) {
					InputForm.SendCommand("InputForm.SaveHelperOptions");
					try {
						if (ex == "EditDXFNames") {
							bool dirty = drawArea.DocMng.Dirty;
							// Success depends only on posting the save without an exception; a
							// thrown error is shown in a message box, and the store is then
							// reported as incomplete.
							drawArea.PostCommand("Save.Config.Current", 50);
							valOK = true;
						}
					}
					catch (Exception e) {
						Base.MessageBox.Show(e.Message);
                        valOK = false;
					}
                    InputSetStoreComplete(valOK);	
                    if (valOK) {
                        drawArea.ReDrawAll();
                    }
				}
				return(valOK);
		}
	}
}
