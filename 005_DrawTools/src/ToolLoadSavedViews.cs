using System;
using Base;
using CommonSettings;
using DrawTools.App;
using JaltaRa;
using File_MCD;
using ResourcesBase;

namespace DrawTools
{
    /// <summary>
    /// This class creates a load saved views modeless input form tool object.
    /// </summary>
    internal class ToolLoadSavedViews : ToolPointer
    {
        /// <summary>
        /// These fields are not read by any code in this class.
        /// </summary>
        uint[] ptnos = new uint[3];
        bool[] flags = new bool[4];

        /// <summary>
        /// Initializes a new <see cref="ToolLoadSavedViews"></see> instance with a specified 
        /// application manager object, setup data and type.
        /// </summary>
        /// <param name="Appin">The application manager <see cref="DrawTools.App.AppManager">AppManager</see> object of this tool.<br></br></param>
        /// <param name="data">The data <see cref="System.String">string</see> of this tool. Not used in the current implementation.<br></br></param>
        /// <param name="type">The type <see cref="System.Int32">int</see> of this tool.<br></br></param>
        public ToolLoadSavedViews(AppManager Appin, string data, int type)
            : base(Appin, data, type)
        {
        }

        /// <summary>
        /// Overrides the base abstract method. Sets the form information that is used to initialize the form.
        /// </summary>
        public override void Initial()
        {
            AddFirstMenuName("View.Load");
            // Fixed form type 45 is used for the form that CreateForm builds at start.
            ToolType = 45;
            Steps = 1;
            SnapPoint = SnapTypeAllowed.NoSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
            base.Initial();
        }

        /// <summary>
        /// Overrides the <see cref="DrawTools.Tool"></see> method.
        /// Gets the form handle and sends a command to the form to show it as a tool dialog and sets the focus to the tool.
        /// </summary>         
        /// <param name="func">An string value to pass to the procedure. This value is not used in the current implementation.</param>      
        /// <param name="drawArea">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param>       
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            if (!ValidInputForm())
            {
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
            }
            InputShow();
            // Adds the restore-layers switch only once, so a restart does not add it again.
            if (Switches.Count == 0)
            {
                AddFormSwitch(drawArea, "05.Restore.Layers");
            }
            // Calls the base version directly, so the escape-key command in this class's override
            // is not sent at start.
            base.ToolSetFocus(drawArea);
        }

        /// <summary>
        /// Overrides the base virtual method. The method is called to re-draw the tool object. 
        /// If an entity is available the method draws the entity to the drawing area of the <see cref="DrawTools.DrawAreaControl"></see> object that contains
        /// this tool else it draws a tracker.
        /// </summary>
        /// <param name="dac">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param>      
        public override void ToolReDraw(DrawAreaControl dac)
        {
            base.ToolReDraw(dac);
        }

        /// <summary>
        /// Enable the escape key so that when pressed, the tool dialog is closed and nullified. This is important in the absence of 
        /// other keyboard related operations. 
        /// </summary>
        /// <param name="dac">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param>      
        public override void ToolSetFocus(DrawAreaControl dac)
        {
            // While the tool has focus, Escape closes the dialog. The setting is undone when focus
            // is lost, so Escape works normally elsewhere.
            if (ValidInputForm())
            {
                InputForm.SendCommand("InputForm.EscapeKeyCloses.True");
            }
            base.ToolSetFocus(dac);
        }

        /// <summary>
        /// Disables the escape key. This is important in the absence of other keyboard related operations. 
        /// </summary>
        /// <param name="dac">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param>      
        public override void ToolSetFocusLost(DrawAreaControl dac)
        {
            if (ValidInputForm())
            {
                InputForm.SendCommand("InputForm.EscapeKeyCloses.False");
            }
            base.ToolSetFocusLost(dac);
        }

        /// <summary>
        /// Overrides the <see cref="DrawTools.Tool"></see> method. Invokes the tool's input form Open command. Called when the program wants the tool
        /// to show its input form after the form has been hidden by it being pushed to the back of the drawing area.
        /// </summary>           
        /// <param name="drawArea">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param>             
        public override void ToolReload(DrawAreaControl drawArea)
        {
            if (ValidInputForm())
            {
                InputForm.SetExtraData("Open");
            }
        }
        /// <summary>
        /// Overrides the <see cref="DrawTools.Tool"></see> method. Call when the tool is restored after an "Undo" has occurred.
        /// </summary>
        public override void ToolRestore()
        {
        }

        /// <summary>
        /// Overrides the <see cref="DrawTools.Tool"></see> method. Cancels the tool.
        /// <para>
        /// <b>data</b> - string "Auto" indicates that tool cancel was not initiated by the user.
        /// </para>
        /// </summary>
        /// <param name="drawArea">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param> 
        /// <param name="func">An string value to pass to the procedure. This value is not used in the current implementation.</param>            
        /// <returns>
        /// <b>True</b> - All required operations were performed successfully and program may continue.<br></br>
        /// <b>False</b> - Some or all required operations failed and program should take appropriate action.<br></br>
        /// </returns>
        public override bool ToolCancel(DrawAreaControl drawArea, string func)
        {
            return base.ToolCancel(drawArea, func);
        }

        /// <summary>
        /// Overrides the base virtual method. The method is called when form input receives a change notification. 
        /// The form data is passed in the method <paramref name="data"/> parameter. 
        /// </summary>
        /// <param name="drawArea">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param> 
        /// <param name="data">The <see cref="System.String"></see> array that contains the form data.</param>
        /// <returns>
        /// <b>True</b> - All required operations were performed successfully and program may continue.<br></br>
        /// <b>False</b> - Some or all required operations failed and program should take appropriate action.<br></br>
        /// </returns>
        public override bool InputChanged(DrawAreaControl drawArea, string[] data)
        {
            return true;
        }
        /// <summary>
        /// Overrides the base virtual method. This method is called to validate and store data from the form and to create the required entities.
        /// </summary>
        /// <param name="drawArea">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param> 
        /// <param name="data"> A <see cref="System.String"></see> array that contains the input form data.</param>    
        /// <returns>
        /// <b>True</b> - All required operations were performed successfully and program may continue.<br></br>
        /// <b>False</b> - Some or all required operations failed and program should take appropriate action.<br></br>
        /// </returns>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            // The views are loaded by the form itself, so this tool never creates an entity and
            // always returns false.
            return false;
        }
    }
}
