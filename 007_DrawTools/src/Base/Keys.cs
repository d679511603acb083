using System;
using System.Runtime.InteropServices;

namespace Base
{
    /// <summary>
    /// Key codes and modifiers. The values are those of System.Windows.Forms.Keys, so a key code
    /// from the platform converts by a plain cast.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum Keys
    {
        None = 0,
        Back = 8,
        Return = 13,
        Enter = 13,
        Menu = 18,
        Escape = 27,
        Space = 32,
        Prior = 33,
        PageUp = 33,
        Next = 34,
        PageDown = 34,
        End = 35,
        Home = 36,
        Left = 37,
        Up = 38,
        Right = 39,
        Down = 40,
        Insert = 45,
        Delete = 46,
        A = 65,
        C = 67,
        D = 68,
        F = 70,
        I = 73,
        L = 76,
        N = 78,
        O = 79,
        P = 80,
        S = 83,
        T = 84,
        U = 85,
        V = 86,
        W = 87,
        X = 88,
        Y = 89,
        Z = 90,
        F1 = 112,
        F2 = 113,
        F3 = 114,
        F4 = 115,
        F5 = 116,
        F6 = 117,
        F7 = 118,
        F8 = 119,
        F9 = 120,
        F10 = 121,
        F11 = 122,
        Shift = 0x10000,
        Control = 0x20000
    }
}
