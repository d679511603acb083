/*
 * Builds on-screen keyboard layouts as arrays of KeyboardGroup objects and turns input into a
 * character plus a KeyboardItemType. The two builders place each group by moving one origin point
 * through fixed pixel offsets from the caller's start point, then pass each group its menu
 * resource name, size and spacing through Setout. Input arrives either as a command string,
 * decoded by prefix and key name, or as a tap point, which is offered to each group in turn until
 * one claims it. Both GetKeyHit overloads report the kind of hit through the ref type argument and
 * return ' ' when no printable character applies.
 */
using System;
using JaltaRa;

namespace DrawTools
{
    public static class KeyboardManager
    {

        /// <summary>
        /// Returns 11 groups: index 0 is the clear/text box, 1 to 4 the letter rows, 5 space, 6 the
        /// column of control keys and 7 to 10 the numeric block. Worked for a start point of (0,0):
        /// keys begin at (24,98), the text box sits at (239,28), letter and digit rows fall at Y
        /// 98, 167, 236 and 305 (key height 60 plus 9), space starts at X 504 on the last letter
        /// row, control keys at X 731 and digits at X 958.
        /// </summary>
        public static KeyboardGroup[] BuildStandardKeyBoard(PointI startPoint)
        {
            KeyboardGroup[] keypad = new KeyboardGroup[11];

            //some defaults  - see keyboard button width data - use this to set others
            PointI size = new PointI(89, 60);
            PointI largeKeySize = new PointI(186, 60);
            PointI textBoxsize = new PointI(790, 45);
            PointI keyboardStartpoint = new PointI(startPoint.X + 24, startPoint.Y + 98);

            PointI origin = new PointI(keyboardStartpoint.X, keyboardStartpoint.Y);
            // numOrigin keeps the top-left of the key area, so every later block is placed from it
            // rather than from wherever origin was last moved.
            PointI numOrigin = new PointI(origin.X, origin.Y);

            // The text box sits 215 to the right of and 70 above the first letter row.
            origin.X = origin.X + 215;
            origin.Y = origin.Y - 70;
            int loopCnt = 0;

            keypad[loopCnt] = new KeyboardGroup(new KeyboardItemType[] { KeyboardItemType.Key_Clear });
            keypad[loopCnt].Setout("Menu.800.812", origin, textBoxsize, new PointI(0, 0));
            loopCnt++;



            //first row letters abcdefg
            origin.X = numOrigin.X;
            origin.Y = numOrigin.Y;
            keypad[loopCnt] = new KeyboardGroup(new char[] { 'a', 'b', 'c', 'd', 'e', 'f', 'g' });  
            keypad[loopCnt].Setout("Menu.800.810", origin, size, new PointI(7, 0));
            loopCnt++;


            // Each row drops by the key height plus a 9-pixel gap and keeps origin.X, so rows stay
            // left-aligned.
            origin.Y = origin.Y + size.Y + 9;
            keypad[loopCnt] = new KeyboardGroup(new char[] { 'h', 'i', 'j', 'k', 'l', 'm', 'n' }); 
            keypad[loopCnt].Setout("Menu.800.810", origin, size, new PointI(7, 0));
            loopCnt++;

            origin.Y = origin.Y + size.Y + 9;
            keypad[loopCnt] = new KeyboardGroup(new char[] { 'o', 'p', 'q', 'r', 's', 't', 'u' }); 
            keypad[loopCnt].Setout("Menu.800.810", origin, size, new PointI(7, 0));
            loopCnt++;

            origin.Y = origin.Y + size.Y + 9;
            keypad[loopCnt] = new KeyboardGroup(new char[] { 'v', 'w', 'x', 'y', 'z' }); 
            keypad[loopCnt].Setout("Menu.800.810", origin, size, new PointI(7, 0));
            loopCnt++;

            // Space shares the shorter last letter row, 480 right of its left edge, and uses the
            // large key size.
            origin.X = origin.X + 480;
            keypad[loopCnt] = new KeyboardGroup(new char[] { ' ' });
            keypad[loopCnt].Setout("Menu.800.811", origin, largeKeySize, new PointI(0, 0));
            loopCnt++;

            // Control keys get their own column 707 from the key area's left edge, starting back
            // at the top row; they take the spacing argument (0,9) where the letter rows take
            // (7,0).
            origin.X = numOrigin.X + 707;
            origin.Y = numOrigin.Y;

            keypad[loopCnt] = new KeyboardGroup(new KeyboardItemType[] { KeyboardItemType.Key_Backspace, KeyboardItemType.Key_LowerUpper, KeyboardItemType.Key_Exit, KeyboardItemType.Key_OK});
            keypad[loopCnt].Setout("Menu.800.811", origin, largeKeySize, new PointI(0, 9));
            loopCnt++;

          
            origin.X = numOrigin.X + 934;
            origin.Y = numOrigin.Y;
            keypad[loopCnt] = new KeyboardGroup(new char[] { '7', '8', '9' });  
            keypad[loopCnt].Setout("Menu.800.810", origin, size, new PointI(7, 0));
            loopCnt++;


            origin.Y = origin.Y + size.Y + 9;
            keypad[loopCnt] = new KeyboardGroup(new char[] { '4', '5', '6' });    
            keypad[loopCnt].Setout("Menu.800.810", origin, size, new PointI(7, 0));
            loopCnt++;

            origin.Y = origin.Y + size.Y + 9;
            keypad[loopCnt] = new KeyboardGroup(new char[] { '1', '2', '3' });    
            keypad[loopCnt].Setout("Menu.800.810", origin, size, new PointI(7, 0));
            loopCnt++;

            origin.Y = origin.Y + size.Y + 9;
            keypad[loopCnt] = new KeyboardGroup(new char[] { '-', '0', '.' });
            keypad[loopCnt].Setout("Menu.800.810", origin, size, new PointI(7, 0));
            // The last group fills slot 10, so loopCnt is not advanced; SetType gives its first
            // key, '-', the Key_PlusMinus type.
            keypad[loopCnt].SetType(0, KeyboardItemType.Key_PlusMinus);


            return keypad;
        }

        /// <summary>
        /// Returns 10 groups: the text box, three rows of operator pairs, three digit rows, a wide
        /// zero, the decimal point and a column of Backspace, Exit and OK. Only the exact padType
        /// "DGS.Keyboard.130" selects the wider offsets, the 250-wide text box and "Menu.800.823";
        /// any other value, null included, gets the default layout.
        /// </summary>
        public static KeyboardGroup[] BuildNumberPad(PointI startPoint, string padType)
        {
            KeyboardGroup[] keypad = new KeyboardGroup[10];

            bool is130 = padType == "DGS.Keyboard.130";
            // Worked for is130 with a start of (0,0): text box at (215,20), key origin (23,85),
            // rows every 56 (51 plus 5), digits from X 209, zero at (209,253), decimal point at X
            // 369, control keys at X 473. The default pad puts the text box at (133,20) and the
            // key origin at (21,85).
            int offsetX = is130 ? 215 : 133;
            int offsetY = is130 ? 192 : 112;

            //some defaults  - see keyboard button width data - use this to set others
            PointI origin = new PointI(startPoint.X + offsetX, startPoint.Y + 20);
            PointI size = new PointI(75, 51);
            PointI zeroSize = new PointI(156, 51);
            PointI textBoxsize = new PointI(is130 ? 250:325, 45);

            int loopCnt = 0;
            keypad[loopCnt] = new KeyboardGroup(new KeyboardItemType[] { KeyboardItemType.Key_Clear });
            keypad[loopCnt].Setout(is130 ? "Menu.800.823" : "Menu.800.822", origin, textBoxsize, new PointI(0, 0));
            loopCnt++;



            // offsetY is applied to the X coordinate here, moving the key area 192 or 112 to the
            // left of the text box.
            origin.X = origin.X - offsetY;
            origin.Y = origin.Y + 65;
            PointI numOrigin = new PointI(origin.X, origin.Y);
            keypad[loopCnt] = new KeyboardGroup(new char[] { '(', ')' });
            keypad[loopCnt].Setout("Menu.800.820", origin, size, new PointI(5, 0));
            loopCnt++;

            origin.Y = origin.Y + size.Y + 5;
            keypad[loopCnt] = new KeyboardGroup(new char[] { '/', '+' });
            keypad[loopCnt].Setout("Menu.800.820", origin, size, new PointI(5, 0));
            loopCnt++;

            origin.Y = origin.Y + size.Y + 5;
            keypad[loopCnt] = new KeyboardGroup(new char[] { '*', '-' });
            keypad[loopCnt].Setout("Menu.800.820", origin, size, new PointI(5, 0));
            loopCnt++;

            origin.X = origin.X + 186;
            origin.Y = numOrigin.Y;
            keypad[loopCnt] = new KeyboardGroup(new char[] { '7', '8', '9' });    
            keypad[loopCnt].Setout("Menu.800.820", origin, size, new PointI(5, 0));
            loopCnt++;

            origin.Y = origin.Y + size.Y + 5;
            keypad[loopCnt] = new KeyboardGroup(new char[] { '4', '5', '6' });    
            keypad[loopCnt].Setout("Menu.800.820", origin, size, new PointI(5, 0));
            loopCnt++;

            origin.Y = origin.Y + size.Y + 5;
            keypad[loopCnt] = new KeyboardGroup(new char[] { '1', '2', '3' });    
            keypad[loopCnt].Setout("Menu.800.820", origin, size, new PointI(5, 0));
            loopCnt++;

            origin.Y = origin.Y + size.Y + 5;
            // Zero takes the double-width key and its own resource; the decimal point follows 160
            // to its right on the same row.
            keypad[loopCnt] = new KeyboardGroup(new char[] { '0' });   
            keypad[loopCnt].Setout("Menu.800.821", origin, zeroSize, new PointI(0, 0));
            loopCnt++;

            origin.X = origin.X + 160;
            keypad[loopCnt] = new KeyboardGroup(new char[] { '.' });   
            keypad[loopCnt].Setout("Menu.800.820", origin, size, new PointI(0, 0));
            loopCnt++;


            origin.X = numOrigin.X + 450;
            origin.Y = numOrigin.Y;

            keypad[loopCnt] = new KeyboardGroup(new KeyboardItemType[] { KeyboardItemType.Key_Backspace, KeyboardItemType.Key_Exit, KeyboardItemType.Key_OK});
            keypad[loopCnt].Setout("Menu.800.820", origin, size, new PointI(0, 33));

            return keypad;
        }

        /// <summary>
        /// Commands starting "Menu.800.Key.Menu" are marked Key_Ignore before the general
        /// "Menu.800.Key." prefix can match them. A command with neither prefix leaves type exactly
        /// as the caller passed it and returns ' '; a null command throws on StartsWith.
        /// </summary>
        public static char GetKeyHit(string command, ref KeyboardItemType type, bool  LowerCase)
        {

            char keyHit = ' ';

            if (command.StartsWith("Menu.800.Key.Menu") == true)
            {
                type = KeyboardItemType.Key_Ignore;
            }
            else if (command.StartsWith("Menu.800.Key."))
            {
                // Substring(13) drops the 13-character "Menu.800.Key." prefix, leaving the key
                // name, for example "NumPad7" or "Enter".
                String character = command.Substring(13);
                // Branch order matters: every one- or two-character name is taken by the first two
                // tests, so the named-key checks below only ever see longer names such as "_D8" or
                // "Subtract".
                if (character.Length == 1)
                {
                    type = KeyboardItemType.Key_Character;
                    if (LowerCase)
                    {
                        keyHit = character.ToLower()[0];
                    }
                    else
                    {
                        keyHit = character.ToUpper()[0];
                    }
                }
                else if (character.Length == 2) //caps lock
                {
                    type = KeyboardItemType.Key_Character;
                    keyHit = character.ToUpper()[1];
                }
                else if (character.StartsWith("NumPad"))
                {
                    type = KeyboardItemType.Key_Character;
                    // "NumPad" is six characters, so index 6 is the digit after it: "NumPad7"
                    // gives '7'; a bare "NumPad" would throw IndexOutOfRangeException.
                    keyHit = character[6];
                }
                else if (character == "Enter")
                {
                    // Enter, Back and Escape set only the type and return ' ', so callers must act
                    // on type, not on the character.
                    type = KeyboardItemType.Key_OK;
                }
                else if (character == "Back")
                {
                    type = KeyboardItemType.Key_Backspace;
                }
                else if (character == "Escape")
                {
                    type = KeyboardItemType.Key_Exit;
                }
                else if (character == "Space")
                {
                    // Space relies on keyHit still holding its initial ' '.
                    type = KeyboardItemType.Key_Character;
                }
                else if (character == "Decimal" || character == "OemPeriod")
                {
                    type = KeyboardItemType.Key_Character;
                    keyHit = '.';
                }
                else if (character == "Oemcomma")
                {
                    type = KeyboardItemType.Key_Character;
                    keyHit = ',';
                }
                else if (character == "NumLock")
                {
                    type = KeyboardItemType.Key_Ignore;
                }
                else if (character == "_ShiftKey")
                {
                    type = KeyboardItemType.Key_Ignore;
                }
                else if (character == "_D8")
                {
                    type = KeyboardItemType.Key_Character;
                    keyHit = '*';
                }
                else if (character == "_D9")
                {
                    type = KeyboardItemType.Key_Character;
                    keyHit = '(';
                }
                else if (character == "_D0")
                {
                    type = KeyboardItemType.Key_Character;
                    keyHit = ')';
                }
                else if (character == "Divide")
                {
                    type = KeyboardItemType.Key_Character;
                    keyHit = '/';
                }
                else if (character == "Add")
                {
                    type = KeyboardItemType.Key_Character;
                    keyHit = '+';
                }
                else if (character == "Subtract")
                {
                    type = KeyboardItemType.Key_Character;
                    keyHit = '-';
                }
                else if (character == "Multiply")
                {
                    type = KeyboardItemType.Key_Character;
                    keyHit = '*';
                }
                else
                {
                    // An unknown key name reports Key_None, the same value the tap-based overload
                    // treats as no hit.
                    type = KeyboardItemType.Key_None;
                }
            }
            return keyHit;
        }

        /// <summary>
        /// Stops at the first group that leaves type other than Key_None and returns its character.
        /// If no group claims the tap, the result is whatever the last group returned; an empty
        /// array returns ' ' with type untouched.
        /// </summary>
        public static char GetKeyHit(KeyboardGroup[] keyGroups,ref KeyboardItemType type, PointI tap, bool lowerCase)
        {

            char keyHit = ' ';

            foreach (KeyboardGroup group in keyGroups)
            {
                keyHit = group.GetKeyHit(ref type, tap, lowerCase);
                if (type != KeyboardItemType.Key_None)
                    break;
            }

            return keyHit;
        }
    }
}
