/*
 * Keeps a 22-slot colour array in step with the background colours of 21 text boxes, each paired
 * with a button. LoadControl fills the array and paints the matching boxes, and UnLoadControl
 * copies the array back out. A shared click handler lets a button pick a new colour for its box.
 * GetCurrentControl maps a one-based slot to its box, and the click handler maps a button name to
 * a zero-based slot, so both switches must change together.
 */
using System;
using System.Windows.Forms;

namespace ControlLib
{
    public partial class UCTOC : UserControl
    {
        /// <summary>
        /// Helper bound to this control; here it is only used to mark the control dirty after a
        /// colour changes.
        /// </summary>
        private MCUserControl UC;

        /// <summary>
        /// Slot i holds the colour of the box returned by GetCurrentControl(i + 1); slot 21 has no
        /// box, so it is only stored and copied.
        /// </summary>
        public System.Drawing.Color[] colours = new System.Drawing.Color[22];

        public UCTOC()
        {
            InitializeComponent();
            UC = new MCUserControl(this);
        }

        /// <summary>
        /// Copies data by position from slot 0, so a shorter array leaves the later slots
        /// unchanged.
        /// </summary>
        public void LoadControl(System.Drawing.Color[] data)
        {
            int ix = 0;

            TextBox textBox = null;

            foreach (System.Drawing.Color c in data)
            {
                colours[ix] = c;

                // The lookup is one-based, so slot 0 paints box 1 (A10); slots with no box return
                // null and are only stored.
                textBox = (TextBox)GetCurrentControl(ix + 1);
                if (textBox != null)
                    textBox.BackColor = colours[ix];
                
                ix = ix + 1;
            }
        }

        /// <summary>
        /// Writes all 22 slots, so data must hold at least 22 elements.
        /// </summary>
        public void UnLoadControl(ref System.Drawing.Color[] data)
        {
            int ix = 0;
            foreach (System.Drawing.Color c in colours)
            {
                data[ix++] = c;
            }
        }
        
        /// <summary>
        /// Returns null for any slot outside 1 to 21; slots are not in layout order, for example 15
        /// is E40, 20 is E30 and 21 is E70.
        /// </summary>
        public virtual Control GetCurrentControl(int ix)
        {
            Control thisControl = null;

            switch (ix)
            {
                case 1: thisControl = UCTOC_textBoxA10; break;
                case 2: thisControl = UCTOC_textBoxA20; break;
                case 3: thisControl = UCTOC_textBoxA30; break;

                case 4: thisControl = UCTOC_textBoxB10; break;
                case 5: thisControl = UCTOC_textBoxB20; break;
                case 6: thisControl = UCTOC_textBoxB30; break;
                case 7: thisControl = UCTOC_textBoxB40; break;
                case 8: thisControl = UCTOC_textBoxB50; break;
                case 9: thisControl = UCTOC_textBoxB60; break;

                case 10: thisControl = UCTOC_textBoxC10; break;
                case 11: thisControl = UCTOC_textBoxC20; break;
                case 12: thisControl = UCTOC_textBoxC30; break;

                case 13: thisControl = UCTOC_textBoxE10; break;
                case 14: thisControl = UCTOC_textBoxE20; break;
                case 15: thisControl = UCTOC_textBoxE40; break;
                case 16: thisControl = UCTOC_textBoxE50; break;
                case 17: thisControl = UCTOC_textBoxE60; break;

                case 18: thisControl = UCTOC_textBoxD10; break;
                case 19: thisControl = UCTOC_textBoxD20; break;

                case 20: thisControl = UCTOC_textBoxE30; break;
                case 21: thisControl = UCTOC_textBoxE70; break;
            }

            return thisControl;
        }

        /// <summary>
        /// A name not listed leaves ix at 0, the A10 slot, and slot 18 (the D20 box) has no button.
        /// For example, buttonE30 gives ix 19, so GetCurrentControl(20) returns textBoxE30.
        /// </summary>
        private void UCTOC_ColourButton_Click(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            int ix = 0;

            switch (button.Name)
            {
                case "UCTOC_buttonA10": ix = 0; break;
                case "UCTOC_buttonA20": ix = 1; break;
                case "UCTOC_buttonA30": ix = 2; break;

                case "UCTOC_buttonB10": ix = 3; break;
                case "UCTOC_buttonB20": ix = 4; break;
                case "UCTOC_buttonB30": ix = 5; break;
                case "UCTOC_buttonB40": ix = 6; break;
                case "UCTOC_buttonB50": ix = 7; break;
                case "UCTOC_buttonB60": ix = 8; break;

                case "UCTOC_buttonC10": ix = 9; break;
                case "UCTOC_buttonC20": ix = 10; break;
                case "UCTOC_buttonC30": ix = 11; break;

                case "UCTOC_buttonE10": ix = 12; break;
                case "UCTOC_buttonE20": ix = 13; break;
                case "UCTOC_buttonE40": ix = 14; break;
                case "UCTOC_buttonE50": ix = 15; break;
                case "UCTOC_buttonE60": ix = 16; break;

                case "UCTOC_buttonD10": ix = 17; break;

                case "UCTOC_buttonE30": ix = 19; break;
                case "UCTOC_buttonE70": ix = 20; break;
            }

            TextBox textBox = (TextBox)GetCurrentControl(ix + 1);
            if (textBox != null)
            {
                // GetColor is passed the box's current colour, and its result replaces that
                // colour.
                textBox.BackColor = MCUserControl.GetColor(textBox.BackColor);

                // Only a real change updates the array and marks the control dirty.
                if (colours[ix] != textBox.BackColor)
                {
                    colours[ix] = textBox.BackColor;
                    textBox.Text = textBox.Text + " "; // abuse to force events
                    UC.SetDirty();
                }
            }
        }
    }
}                
