using System;
namespace DrawTools
{
    /// <summary>
    /// ModalTool class that handles loading the toolbars
    /// </summary>
    class ToolModal_ToolBarLoad : ToolModal
    {
        #region class variables
        /// <summary>
        /// Values captured by GetInputData and used when the toolbar is loaded in NewEntity.
        /// </summary>
        private    bool newlargeimage = false;
        private string oldname = "", newname = "";
        private    bool newshowtext = true;

        #endregion

        #region public functions

        public ToolModal_ToolBarLoad(DrawTools.App.AppManager Appin, string data, int type)
            : base(Appin, data, type)				//create a standard modal tool
        {
            // This form has INPUTCHANGED set if changed until OK is pressed
            Steps = 1;					// form required for processing
        }


        #region distance functions

        public override void ToolStart(string func, DrawAreaControl drawArea)		
        {
            base.ToolStartModal(func, drawArea);
                                    
            InputForm = null;
            //
            if (ex == "AddToolBar" || ex == "UpdateToolBar")  
            {
                //
                // Get current toolbar details
                string[] data = drawArea.Owner.GetStringData("GetCurrentToolBarDetails");
                // With no current toolbar name, an update request becomes an add.
                if (string.IsNullOrEmpty(data[0])) { ex = "AddToolBar"; }
                //
                if (!ValidInputForm())
                {
                    InputForm = drawArea.FormFactory.CreateForm(ToolType, ex);                   
                }
                //               
                if (ex == "AddToolBar")
                {
                    oldname = "";
                    // Toolbar Summary
                    InputForm.SetExtraData("CurrentFunction.0", new string[] { "", "T", "T" });
                    //
                }
                else
                {
                    // The old name lets the uniqueness check accept the toolbar keeping its own
                    // name.
                    oldname = data[0];
                    // Toolbar Summary
                    InputForm.SetExtraData("CurrentFunction.1", data);
                    // Toolbar Buttons
                    InputForm.SetArrayData("tools", drawArea.Owner.GetArrayData("GetCurrentBarTools"));
                }
                // Allow the user to observe existing toolbar names and check for duplicates
                InputForm.SetArrayData("custombars", drawArea.Owner.GetArrayData("GetCustomToolBarTools"));
                InputForm.ShowViewDialog(drawArea.Owner);
                drawArea.ViewRefresh();
            }
        }

        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            //
            // Quit
            DestroyInputForm();
            return base.ToolCancel(drawArea);
        }

        public override bool InputChanged(DrawAreaControl drawArea, string[] data)
        {
            // This routine takes care of user inputs to the modal form
            // and stores the values into temporary variables
            FocusOnError = false;
            return GetInputData(drawArea, data);		// get the form to store the input values
        }

        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool[] onpanel = new bool[20];
            bool ret = false;
            int index = 1;
            int p = 0;
            bool extraupdate = false;

            if (InternalFlag)
            {
                InternalFlag = false;
            }

            string controlString = data[0].Substring(data[0].Length - 1);

            try
            {
                // Get data
                newname = data[index++];
                // An empty name skips the uniqueness check: an added bar gets the next free name,
                // but a renamed bar must keep a name.
                if (string.IsNullOrEmpty(newname) && ex == "UpdateToolBar") { throw new Exception("Toolbar name in use or invalid"); }
                if (!string.IsNullOrEmpty(newname))
                {
                    if(!drawArea.Owner.IsValid("ToolBarCustomMng.IsNewNameValid", new string[] { oldname, newname })) // Must be unique
                    {
                        // The throw stops index from reaching the success threshold, so
                        // GetInputData returns false.
                        throw new Exception("Toolbar name in use or invalid");
                    }
                }
                //
                newlargeimage = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                newshowtext   = CommonSettings.CurrentSettings.BooleanValue(data[index++]);

                index = index + 99;
			}
            catch (Exception exc)
            {
                ToolError(index-1, exc.Message, p);
            }
			finally			// All errors come here if not handled locally
			{
				if (index >= (99))
				{
					ret = true;
				}
			}
            if (ret && extraupdate)
            {
                InputForm.SendCommand("InputForm.SaveHelperOptions");
            }
            return ret;
		}

        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
		{
			// This routine relies on InputChanged being called with the modal form before completion
			bool ret = false;
			if (GetInputData(drawArea, data))		// get the form to store the input values
			{
                if (ValidInputForm())
				{
					InputForm.SendCommand("InputForm.SaveHelperOptions");
                    //
                    // Load Toolbar
                    try
                    {
                        System.Collections.ArrayList list = new System.Collections.ArrayList();
                        ControlBase.ListEntityBase lst = null;
                        object o = InputForm.GetListEntity("Start");
                        if (o != null) { lst = (ControlBase.ListEntityBase)o; }
                        //
                        // Process the ListView
                        while (lst != null)
                        {
                            list.Add(lst);
                            lst = null;
                            o = InputForm.GetListEntity("Next");
                            if (o != null) { lst = (ControlBase.ListEntityBase)o; }
                        }                       
                        if (ex == "AddToolBar" || ex == "UpdateToolBar")
                        {
                            // Any failure in the load is shown to the user, and the store is
                            // completed with false.
                            drawArea.Owner.LoadToolBar(ex, oldname, newname, newlargeimage, newshowtext, list);
                        }
                        drawArea.ReDrawAll();
                        ret = true;
                    }
                    catch (Exception exc)
                    {
                        Base.MessageBox.Show(exc.Message);
                        ret = false;
                    }
                    
                    //
                    // store the values into an entity                   
                    InputSetStoreComplete(ret);
				}
			}
			return ret;
		}
        #endregion

        #endregion
    }
}
