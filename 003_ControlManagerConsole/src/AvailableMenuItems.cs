/*
 * Top-level menu identifiers, each a multiple of 100 from 100 through 900.
 */
namespace ControlManagerConsole
{
	// Menu item 100 main menus
	public enum AvailableMenuItems  
	{
		MainMenu = 100,
        WorkSetupMenu = 200,
        SettingsMenu = 300,
        Trace = 400,
        Draw=500,
        Cut=600,
		NewDrawing=700,
		FiledDrawings=800,
	    Standby = 900
	} // MenuItems
}
