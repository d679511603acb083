/*
 * Models one on-screen keyboard key: either a character kept in lower and upper case, or a special
 * key type, plus a position and size assigned by Setout. GetMenuItem turns that placement into a
 * ConsoleMenuItem for drawing, and GetKeyHit tests a tap against the same rectangle to report
 * which key was pressed.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Base;
using Base.Drawing;
using JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// Represents a single key of an on-screen keyboard.
    /// </summary>
    [ComVisible(false)]
    public class KeyboardItem
    {
        #region Constructors

        /// <summary>
        /// Type keeps its default of Key_Character, so a character key needs no SetType call.
        /// </summary>
        public KeyboardItem(char data)
        {
            Key = char.ToLower(data);
            KeyUpper = char.ToUpper(data);
        }

        /// <summary>
        /// Key and KeyUpper stay '\0', so a hit on this key returns '\0' in either case.
        /// </summary>
        public KeyboardItem(KeyboardItemType data)
        {
            this.Type = data;
        }

        public void Setout(string ID, PointI start, PointI size)
        {
            ButtonID = ID;
            this.Location.X = start.X;
            this.Location.Y = start.Y;
            ButtonSize.X = size.X;
            ButtonSize.Y = size.Y;
        }

        public void SetType(KeyboardItemType type)
        {
            this.Type = type;
        }

        public ConsoleMenuItem GetMenuItem()
        {
            return GetMenuItem(false);
        }

        public ConsoleMenuItem GetMenuItem(bool locked)
        {
            ConsoleMenuItem o = new ConsoleMenuItem(0, ButtonID, new PointD(Location.X, Location.Y), false, ButtonSize.X, ButtonSize.Y);
            if (locked)
            {
                o.Locked = true;
            }

            return o;
        }

        /// <summary>
        /// A miss returns ' ' and leaves the caller's type untouched; only a hit overwrites it with
        /// this key's Type.
        /// </summary>
        public char GetKeyHit(ref KeyboardItemType type, PointI tap, bool lowerCase)
        {
            Rectangle area = new Rectangle(Location.X, Location.Y, ButtonSize.X, ButtonSize.Y);
            // Enlarges the hit area slightly so taps just outside the drawn button still register.
            area.Inflate(2, 2);
            if (area.Contains(tap.X, tap.Y))
            {
                type = Type;
                if (lowerCase)
                    return Key;

                return KeyUpper;
            }

            return ' ';
        }

        public override string ToString()
        {
            return Location.ToString() + " KEY: " + Key.ToString();
        }

        #endregion

        #region Public Properties

        private char Key;
        private char KeyUpper;
        public PointI Location = new PointI();
        private PointI ButtonSize = new PointI();
        private KeyboardItemType Type = KeyboardItemType.Key_Character;
        private string ButtonID = "";
        #endregion

    }

}
