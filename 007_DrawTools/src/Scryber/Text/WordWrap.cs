/*
 * Selects how text wraps; Auto is zero, the default value.
 */
using Scryber.Text;

namespace Scryber.Text
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum WordWrap
    {
        Auto = 0,
        Word = 1,
        Character = 2,
        NoWrap = 3
    }
}
