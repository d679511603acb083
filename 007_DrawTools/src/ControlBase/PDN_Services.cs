namespace ControlBase
{
	/// <summary>
	/// Message ids a form sends to the drawing area's controller.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public static class PDN_Services
	{
		/// <summary>
		/// A form's command or stored data (Store, context menu items, buttons); the id the forms
		/// send with SendMessage(74, ...).
		/// </summary>
		public const int From_Store = 74;
	}
}
