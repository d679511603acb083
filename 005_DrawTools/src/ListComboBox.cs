/*
 * Minimal list entry that passes a Type to the base list-entry constructor.
 */
using ControlBase;
using System;


namespace DrawTools
{
    public class ListComboBox : ListEntityBase
    {
        public ListComboBox(Type type) : base(type)
        {
        }
    }
}
