/*
 * Setup menu identifiers 201–205 in the 200 range, plus None as 0.
 */
namespace ControlManagerConsole
{
    //Menu Item 200 
    public enum JobSetupMCTouch200
    {
        None = 0, // show nothing        
        SetupButtonInDraw = 201,
        ViewSettingsInDraw = 202,
        LayerSettingsInDraw = 203,
        DrawSettingsInDraw = 204,
        PlotSettingsInDraw = 205
    }
}
