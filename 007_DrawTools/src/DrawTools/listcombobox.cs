/*
 * Combo-box list entry that only forwards its Type to the ListEntityBase constructor.
 */
using System;
using System.Windows.Forms;
using ControlBase;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ListComboBox : ListEntityBase
    {
        public ListComboBox(Type type) : base(type) { }
    }
}
