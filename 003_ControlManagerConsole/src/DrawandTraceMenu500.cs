/*
 * Draw and trace menu identifiers, numbered consecutively from 501 to 510.
 */
namespace ControlManagerConsole
{
    public enum DrawandTraceMenu500
    {
        DrawRotateTo = 501,
        DrawPaste = 502,
        DrawCopy = 503,
        DrawRotateBy = 504,
        DrawMove = 505,
        DrawMirror = 506,
        DrawMirrorCopy = 507,
        ImageGeoRefImage = 508,
        GridOnOff = 509,
        SnapsOnOff = 510
    }
}
