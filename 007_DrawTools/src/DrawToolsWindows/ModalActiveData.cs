namespace DrawToolsWindows
{
    /// <summary>
    /// Tool types of the modal tools the main form starts with a form of their own.
    /// </summary>
    public class ModalActiveData
    {
        public enum ModalForms
        {
            /// <summary>
            /// The tool bar editor: ToolModal_ToolBarLoad with the FrmLoadToolBar form.
            /// </summary>
            AddToolBar = 92
        }
    }
}
