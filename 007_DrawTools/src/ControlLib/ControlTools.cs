/*
 * Static helpers that move values between WinForms controls and plain strings or integers, for use
 * from form event handlers. ControlGetString and ControlSet are a pair: one reads a text box,
 * combo box, check box, radio button or menu item into a string, with checked states as "Y" or
 * "N", and the other writes such a string back. SelectedValueChanged turns a combo box selection
 * into an integer key. The tooltip helpers attach help text looked up through
 * GetFormHelpTextString. The class holds no state, so calls may come in any order.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Windows.Forms;
using System.Data;
using System.Runtime.InteropServices;
using System.Collections;
using CommonSettings;
using ControlBase;
using ControlLib;

namespace ControlLib
{
    //--////////////////////////////////////////////////////////////////////////
    [ComVisibleAttribute(false)]
    public static class ControlTools
    {
        //-////////////////////////////////////////////////////////////////////////
        public static int SelectedValueChanged(object sender,EventArgs e, Type _type)
        {
            // Reads the selected combo value as an int. A value of exactly _type is cast to
            // ListEntityBase and its Key is used, and a boxed int or Int64 is used directly. Any
            // other value type leaves -1. No selection, no DataSource or any exception gives -2,
            // so callers can tell an empty choice from an unrecognised value.
            ComboBox IndComboBox = (ComboBox)sender;
            int IndexNo=-1;
            try
            {
                if (IndComboBox.SelectedIndex != -1 && IndComboBox.DataSource != null)
                {
                    if (IndComboBox.SelectedValue != null && IndComboBox.SelectedValue.GetType() == _type)
                    {
                        ListEntityBase Listentity =(ListEntityBase)IndComboBox.SelectedValue;
                        IndexNo = (int)Listentity.Key;
                    }
                    else
                    {
                        // A null SelectedValue also lands here; its GetType call throws and the
                        // catch turns that into -2.
                        if (IndComboBox.SelectedValue.GetType() == typeof(int))
                        {
                            IndexNo = (int)IndComboBox.SelectedValue;
                        }
                        else
                            if (IndComboBox.SelectedValue.GetType() == typeof(Int64))
                            {
                                Int64 t = (Int64)IndComboBox.SelectedValue;
                                IndexNo = (int)t;
                            }
                    }
                }
                else
                {
                    IndexNo = -2;
                }
            }
            catch
            {
                IndexNo=-2;
            }
            return IndexNo;
        }
        //-////////////////////////////////////////////////////////////////////////
        //-////////////////////////////////////////////////////////////////////////
        public static void ToolTipSet(CurrentSettings PgmSet, object tc, object tooltip, string formname)
        {
            // Only these four input control kinds get a tooltip, and all other controls are left
            // untouched, unlike in ToolTipSetAllTypes. The tooltip argument must be a ToolTip or
            // the cast throws.
            if (tc is TextBox || tc is ComboBox || tc is RadioButton || tc is CheckBox)
            {
                Control c = (Control)tc;
                ((ToolTip)tooltip).SetToolTip(c, ControlTools.GetFormHelpTextString(PgmSet, c.Name, formname));
            }
        }
        //-////////////////////////////////////////////////////////////////////////
        public static void ToolTipSetAllTypes(CurrentSettings PgmSet, object tc, object tooltip, string formname)
        {
            // Works like ToolTipSet but for any Control, with the control's Name as the help text
            // key.
            if (tc is Control)
            {
                Control c = (Control)tc;
                ((ToolTip)tooltip).SetToolTip(c, ControlTools.GetFormHelpTextString(PgmSet, c.Name, formname));
            }
        }
        //-////////////////////////////////////////////////////////////////////////
        public static void ControlSet(Control tc, int delay, string data)
        {
            // Text boxes and combo boxes take the string as Text, and check boxes and radio
            // buttons take it through CurrentSettings.BooleanValue. Any other control type is
            // ignored.
            if (tc is TextBox || tc is ComboBox)
            {
                tc.Text = data;
                // A zero delay leaves the existing Delay as it is. A nonzero one is copied only to
                // a DelayTextBox or DelayComboTextBox, and a failure while setting it is
                // swallowed, so the text is still applied.
                if (delay != 0)
                {
                    try
                    {
                        if (tc is DelayTextBox)
                        {
                            DelayTextBox dcb = (DelayTextBox)tc;
                            dcb.Delay = delay;
                        }
                        else
                            if (tc is DelayComboTextBox)
                            {
                                DelayComboTextBox dcb = (DelayComboTextBox)tc;
                                dcb.Delay = delay;
                            }
                    }
                    catch
                    {
                    }
                }
            }
            else
                if (tc is CheckBox)
                {
                    CheckBox cb = (CheckBox)tc;
                    cb.Checked = CurrentSettings.BooleanValue(data);
                }
                else
                    if (tc is RadioButton)
                    {
                        RadioButton cb = (RadioButton)tc;
                        cb.Checked = CurrentSettings.BooleanValue(data);
                    }
        }
        //-////////////////////////////////////////////////////////////////////////
        //-////////////////////////////////////////////////////////////////////////
        public static void ControlResetSelection(Control tc)
        {
        }
        //-////////////////////////////////////////////////////////////////////////
        public static void ControlToggleSelection(Control tc)
        {
            // Toggles between select-all and a caret at the end. If the whole text is selected,
            // the selection collapses after the last character; otherwise everything is selected.
            // With empty text both lengths are 0, so the caret is placed at 0.
            if (tc is TextBox || tc is DelayComboTextBox)
            {
                try
                {
                    if (tc.GetType() == typeof(DelayComboTextBox))
                    {
                        DelayComboTextBox t = (DelayComboTextBox)tc;
                        if (t.SelectionLength == t.Text.Length)
                        {
                            t.SelectionStart = t.Text.Length;
                            t.SelectionLength = 0;
                        }
                        else
                        {
                            t.SelectionStart = 0;
                            t.SelectionLength = t.Text.Length;
                        }
                    }
                    else
                    {
                        TextBox t = (TextBox)tc;
                        if (t.SelectionLength == t.Text.Length)
                        {
                            t.SelectionStart = t.Text.Length;
                            t.SelectionLength = 0;
                        }
                        else
                        {
                            t.SelectionStart = 0;
                            t.SelectionLength = t.Text.Length;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        //-////////////////////////////////////////////////////////////////////////
        public static string ControlGetComboString(object tc)
        {
            // Builds a sorted, duplicate-free list of the item texts, each followed by "?". For
            // items "b", "a", "b" the SortedList keeps "a" and "b", giving "a?b?". An empty combo
            // box or a non-combo argument returns an empty string.
            string returnvalue = "";

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            SortedList sl1 = new SortedList();
            if (tc is ComboBox)
            {
                ComboBox cb = (ComboBox)tc;
                foreach (object o in cb.Items)
                {
                    if (!sl1.ContainsKey(o.ToString()))
                    {
                        sl1.Add(o.ToString(), true);
                    }
                }
                foreach (string s in sl1.Keys)
                {
                    sb.Append(s);
                    sb.Append("?");
                }
                if (sb.Length > 0)
                {
                    returnvalue = sb.ToString();
                }
            }
            return returnvalue;
        }

        //-////////////////////////////////////////////////////////////////////////
        public static string ControlGetShortName(Control tc)
        {
            // The suffix is chosen by control kind; controls of any other kind keep an empty
            // suffix.
            string t = "";

            if ((( tc is TextBox) || (tc is DelayComboTextBox )))
            {
                t = "tb";
            }
            else
                if (tc is RadioButton)
                {
                    t = "rb";
                }
                else
                    if (tc is CheckBox)
                    {
                        t = "cb";
                    }
                    else
                        if (tc is ComboBox)
                        {
                            t = "cmb";
                        }
            // Finds the first digit in the name and keeps the name from one character before it,
            // then appends the suffix. For a TextBox named textBoxA50 the first digit is at index
            // 8, Substring(7) is "A50" and the result is "A50tb". A name with no digit, or one
            // that starts with a digit, comes back unchanged.
            int index = 0;
            string n = tc.Name;
            bool isDigit = false;
            foreach (char r in n)
            {
                if (Char.IsDigit(r))
                {
                    isDigit = true;
                    break;
                }
                index++;
            }
            if (isDigit && index>0)
            {
                return tc.Name.Substring(index-1) + t;
            }
            return tc.Name;
        }
        //-////////////////////////////////////////////////////////////////////////
        public static string ControlGetString(object tc)
        {

            // Text boxes give trimmed text and have their undo buffer cleared. Combo boxes give
            // their untrimmed text, because the trimmed value is overwritten. Menu items, radio
            // buttons and check boxes give "Y" or "N" only on an exact type match, so their
            // subclasses and all other types give an empty string.
            string t = "";
            if (tc is TextBox || tc is ComboBox)
            {
                Control c1 = (Control)tc;
                t = c1.Text.Trim();
                if (tc is ComboBox)
                {
                    ComboBox c2 = (ComboBox)tc;
                    t = c2.Text;
                }
                else
                {
                    ((TextBox)(object)c1).ClearUndo();
                }
            }
            else
                if (tc.GetType() == typeof(ToolStripMenuItem))
                {
                    ToolStripMenuItem cb = (ToolStripMenuItem)tc;
                    t = cb.Checked ? "Y" : "N";
                }
                else
                    if (tc.GetType() == typeof(RadioButton))
                    {
                        RadioButton cb = (RadioButton)tc;
                        t = cb.Checked ? "Y" : "N";
                    }
                    else
                        if (tc.GetType() == typeof(CheckBox))
                        {
                            CheckBox cb = (CheckBox)tc;
                            t = cb.Checked ? "Y" : "N";
                        }
            return t;

        }
        //-////////////////////////////////////////////////////////////////////////

        #region HELPTEXT for FORMS
        public static string GetFormHelpTextString(CurrentSettings PgmSet, string key, string formname)
        {
            string HelpText = "";
            // The resource key has the form Help.<formname>.<key>.Text; for formname "Main" and
            // key "ok" it is Help.Main.ok.Text.
            HelpText = ResourcesBase.PDN_Resources.GetString("Help." + formname + "." + key + ".Text");

            // A null or empty lookup falls back to "formname.key", so the returned text is never
            // empty.
            if (String.IsNullOrEmpty(HelpText))
            {
                HelpText = formname + "." + key;
            }
            else
            {
                string c = key; 
                // One field key gets the field-settings code help appended on a new line after its
                // resource text; every other key returns the resource text as it is.
                switch (c)
                {
                    case "DtrObs_textBoxA50":
                        HelpText += "\n" + PgmSet.GetFieldSettings.CodeSettingsHelp();
                        break;
                }

            }
            return HelpText;
        }
        #endregion 
        //-////////////////////////////////////////////////////////////////////////
        //-////////////////////////////////////////////////////////////////////////
    }
}
