/*
 * Adds lookup helpers to the designer-built panel of four group boxes: callers fetch its inputs by
 * number and its three drop-down combos by number, and can preselect the first entry in each
 * combo. It also owns an MCUserControl that holds its dirty flag.
 */
using System.Windows.Forms;

namespace ControlLib
{    
    public partial class UCTOP : UserControl
    {
        MCUserControl UC;

        public UCTOP() {
            InitializeComponent();
            UC = new MCUserControl(this);
            // Must follow InitializeComponent, which creates this text box and sets its UpperCase
            // to false; any earlier and the field would still be null or be overwritten.
            UCTOP_textBoxA40.UpperCase = true;
        }

        /// <summary>
        /// Numbers 1 to 18 walk the inputs group by group, A through D, mixing text boxes, combos
        /// and check boxes, so callers must know the type per number; for example 7 yields
        /// UCTOP_comboB10, and 0 or 19 yields null.
        /// </summary>
        public virtual Control GetCurrentControl(int ix)
        {
            Control retVal = null;
            switch (ix)
            {
                case 1: retVal = UCTOP_textBoxA10; break;
                case 2: retVal = UCTOP_textBoxA30; break;
                case 3: retVal = UCTOP_textBoxA40; break;
                case 4: retVal = UCTOP_textBoxA50; break;
                case 5: retVal = UCTOP_checkBoxA60; break;
                case 6: retVal = UCTOP_textBoxB10; break;
                case 7: retVal = UCTOP_comboB10; break;
                case 8: retVal = UCTOP_textBoxB20; break;
                case 9: retVal = UCTOP_comboB20; break;
                case 10: retVal = UCTOP_textBoxB30; break;            
                case 11: retVal = UCTOP_comboB30; break;
                case 12: retVal = UCTOP_textBoxB32; break;
                case 13: retVal = UCTOP_checkBoxC10; break;            
                case 14: retVal = UCTOP_checkBoxC20; break;
                case 15: retVal = UCTOP_textBoxC30; break;          

                case 16: retVal = UCTOP_textBoxD10; break;
                case 17: retVal = UCTOP_textBoxD20; break;
                case 18: retVal = UCTOP_textBoxD30; break;
                default:
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// Numbers outside 1 to 3 return null; these are the same combos that GetCurrentControl
        /// returns for 7, 9 and 11.
        /// </summary>
        public virtual ComboBox GetFontCombo(int index_1_to_3) {
            switch (index_1_to_3) {
                case 1:
                    return this.UCTOP_comboB10;                
                case 2:
                    return this.UCTOP_comboB20;                
                case 3:
                    return this.UCTOP_comboB30;                
                default:
                    return null;
            }
        }
        /// <summary>
        /// A combo changes only when nothing is selected and it has items, so an existing choice
        /// survives and an empty list, where index 0 would be out of range, is skipped.
        /// </summary>
        public virtual void SetDefaultFont() {
            if (UCTOP_comboB10.SelectedIndex == -1 && UCTOP_comboB10.Items.Count > 0)
                UCTOP_comboB10.SelectedIndex = 0;
            if (UCTOP_comboB20.SelectedIndex == -1 && UCTOP_comboB20.Items.Count > 0)
                UCTOP_comboB20.SelectedIndex = 0;
            if (UCTOP_comboB30.SelectedIndex == -1 && UCTOP_comboB30.Items.Count > 0)
                UCTOP_comboB30.SelectedIndex = 0;
        }
    }
}
