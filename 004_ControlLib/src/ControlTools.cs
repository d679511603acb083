/*
 * Static helpers that move values between WinForms controls and strings: reading a control as text
 * or Y/N, writing text or a boolean back, resolving a combo selection to an integer id, and
 * attaching help tooltips. Tooltip text comes from GetFormHelpTextString, which builds a resource
 * key from the form and control names and falls back to "form.key" itself. Type tests mix "is"
 * (subclasses match) with exact GetType comparisons (subclasses do not), so a derived control can
 * land in a different branch in each method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// Summary description for ControlTools.
    /// </summary>
    public static class ControlTools
    {
        // SelectedValueChanged control routine
        public static int SelectedValueChanged(Object sender, EventArgs e, System.Type _type)
        {
            // The sender must be a ComboBox; this cast sits outside the try, so any other type
            // throws to the caller.
            ComboBox cb = (ComboBox)sender;
            // Result codes: the selected id, or -1 when a value is selected but has an unhandled
            // type. It is -2 when nothing is selected, there is no DataSource, SelectedValue is
            // null, or anything throws.
            int id = -1;
            try
            {
                if (cb.SelectedIndex != -1 && cb.DataSource != null)
                {
                    // Only an exact match with _type is read as a ListEntityBase; any other value
                    // type goes on to the int and Int64 checks.
                    if (cb.SelectedValue != null && cb.SelectedValue
                                                        .GetType() == _type)
                    {
                        ControlBase.ListEntityBase val_entity = (
                            ControlBase.ListEntityBase)cb
                                                            .SelectedValue;
                        id = (int)val_entity.Key;
                    }
                    else
                    {
                        // A null SelectedValue throws NullReferenceException here, and the catch
                        // turns it into -2.
                        if (cb.SelectedValue.GetType() == typeof(int))
                        {
                            id = (int)cb.SelectedValue;
                        }
                        else if (cb.SelectedValue.GetType() == typeof(System.Int64))
                        {
                            System.Int64 long_id = (System.Int64)cb.SelectedValue;
                            // This cast is unchecked unless the build enables overflow checking.
                            // An Int64 outside the int range then wraps instead of failing; for
                            // example, 4294967297 becomes 1.
                            id = (int)long_id;
                        }
                    }
                }
                else
                {
                    id = -2;
                }
            }
            catch
            {
                id = -2;
            }
            return id;
        } // SelectedValueChanged

        public static void ToolTipSet(CommonSettings.CurrentSettings PgmSet,
                            object tc, object tooltip, string formname)
        {
            // Only text boxes, combo boxes, radio buttons and check boxes (including subclasses)
            // get a tooltip, and other objects are skipped. The tooltip argument must be a
            // ToolTip, or the cast throws.
            if (tc is TextBox || tc is ComboBox ||
                 tc is RadioButton || tc is CheckBox)
            {
                Control c = (Control)tc;
                ((ToolTip)tooltip).SetToolTip(c
                , GetFormHelpTextString(PgmSet,c.Name,formname));
            }

        } // ToolTipSet

        public static void ToolTipSetAllTypes(CommonSettings.CurrentSettings PgmSet,
                            object tc, object tooltip, string formname)
        {
            // Unlike ToolTipSet, any Control gets a tooltip here.
            if (tc is Control)
            {
                Control c = (Control)tc;
                ((ToolTip)tooltip).SetToolTip(c
                , GetFormHelpTextString(PgmSet, c.Name, formname));
            }

        } // ToolTipSetAllType

        public static void ControlSet(Control tc, int delay, string data)
        {
            // Text and combo boxes receive the raw string as Text. A non-zero delay is then
            // applied only if the control is one of the delay types, and any exception from that
            // step is swallowed.
            if (tc is TextBox || tc is ComboBox)
            {
                tc.Text = data;
                if (delay != 0)
                {
                    try
                    {
                        if (tc is DelayTextBox)
                        {
                            ((DelayTextBox)tc).Delay = delay;
                        }
                        else if (tc is DelayComboTextBox)
                        {
                            ((DelayComboTextBox)tc).Delay = delay;
                        }
                    }
                    catch { }
                }
            }
            else if (tc is CheckBox)
            {
                CheckBox cb = (CheckBox)tc;
                // Check boxes and radio buttons take their checked state from
                // CurrentSettings.BooleanValue applied to data.
                cb.Checked = CommonSettings.CurrentSettings.BooleanValue(data);
            }
            else if (tc is RadioButton)
            {
                RadioButton rb = (RadioButton)tc;
                rb.Checked = CommonSettings.CurrentSettings.BooleanValue(data);
            }
        } // ControlSet

        public static void ControlResetSelection(Control tc)
        {
        } // ControlResetSelection

        public static void ControlToggleSelection(Control tc)
        {
            if (tc is TextBox || tc is DelayComboTextBox)
            {
                try
                {
                    // This is an exact type test, so only DelayComboTextBox itself takes this
                    // branch. Anything else that passed the check above is treated as a TextBox,
                    // and a failing cast is absorbed by the catch.
                    if (tc.GetType() == typeof(DelayComboTextBox))
                    {
                        DelayComboTextBox tb = (DelayComboTextBox)tc;
                        // If the whole text is selected, the selection collapses to a caret at the
                        // end; otherwise all the text is selected. With empty text the lengths are
                        // both 0, so the collapse branch is always taken.
                        if (tb.SelectionLength == tb.Text.Length)
                        {
                            tb.SelectionStart = tb.Text.Length;
                            tb.SelectionLength = 0;
                        }
                        else
                        {
                            tb.SelectionStart = 0;
                            tb.SelectionLength = tb.Text.Length;
                        }
                    }
                    else
                    {
                        TextBox tb = (TextBox)tc;
                        if (tb.SelectionLength == tb.Text.Length)
                        {
                            tb.SelectionStart = tb.Text.Length;
                            tb.SelectionLength = 0;
                        }
                        else
                        {
                            tb.SelectionStart = 0;
                            tb.SelectionLength = tb.Text.Length;
                        }
                    }
                }
                catch { }
            }
        } // ControlToggleSelection

        public static string ControlGetComboString(object tc)
        {
            string data = "";
            StringBuilder ret = new StringBuilder(data);

            // SortedList keys are each item's ToString, which drops duplicates and sorts the
            // entries. For example, items B, A, B give "A?B?", with a '?' after every entry
            // including the last.
            SortedList sl = new SortedList();
            if (tc is ComboBox)
            {
                ComboBox cb = (ComboBox)tc;
                
                foreach (Object o in cb.Items)
                {
                    if (!sl.ContainsKey(o.ToString()))
                        sl.Add(o.ToString(), true);
                }
                foreach (string s in sl.Keys)
                {
                    ret.Append(s);
                    ret.Append("?");
                }
                // A non-combo argument or a combo with no items returns an empty string.
                if (ret.Length > 0)
                    data = ret.ToString();
            }
            return (data);
        } // ControlGetComboString

        public static string ControlGetShortName(Control tc)
        {
            string data = "";
            // This suffix names the control type and is appended to the shortened name below.
            if (tc is TextBox || tc is DelayComboTextBox)
            {
                data = "tb";
            }
            else if (tc is RadioButton)
            {
                data = "rb";
            }
            else if (tc is CheckBox)
            {
                data = "cb";
            }
            else if (tc is ComboBox)
            {
                data = "cmb";
            }
            // idx ends at the first digit in the name. The result keeps the one character before
            // that digit plus the rest of the name, then adds the suffix. For example, a TextBox
            // named textBoxA50 has its first digit at index 8, so Substring(7) gives "A50" and the
            // result is "A50tb".
            bool bottomDigitFound = false;
            int idx = 0;
            foreach (char c in tc.Name)
            {
                if (Char.IsDigit(c))
                {
                    bottomDigitFound = true;
                    break;
                }
                idx++;
            }
            // A name with no digit, or one that starts with a digit (idx 0), is returned unchanged
            // and gets no suffix.
            if (bottomDigitFound && idx > 0)
            {
                return (tc.Name.Substring(idx - 1) + data);
            }
            else
                return (tc.Name);

        } // ControlGetShortName

        public static string ControlGetString(Object tc)
        {
            // A null tc fails the is-tests and then throws at the first GetType call. Menu items,
            // radio buttons and check boxes must match their exact type; subclasses fall to the
            // last branch and return an empty string.
            string data = "";
            if (tc is TextBox || tc is ComboBox)
            {
                Control c = (Control)tc;
                // Text boxes return trimmed text and have their undo buffer cleared as a side
                // effect. Combo boxes overwrite the trimmed value with their untrimmed Text.
                data = c.Text.Trim();
                if (tc is ComboBox)
                {
                    ComboBox cb = (ComboBox)tc;
                    data = cb.Text;
                }
                else
                    ((TextBox)c).ClearUndo();
            }
            else if (tc.GetType() == typeof(ToolStripMenuItem))
            {
                ToolStripMenuItem bn = (ToolStripMenuItem)tc;
                // Checked maps to "Y" and unchecked to "N".
                data = (bn.Checked ? "Y" : "N");
            }
            else if (tc.GetType() == typeof(RadioButton))
            {
                RadioButton bn = (RadioButton)tc;
                data = (bn.Checked ? "Y" : "N");
            }
            else if (tc.GetType() == typeof(CheckBox))
            {
                CheckBox bn = (CheckBox)tc;
                data = (bn.Checked ? "Y" : "N");
            }
            else
            {
                return (data);
            }
            return (data);
        } // ControlGetString

        public static string GetFormHelpTextString(CommonSettings.CurrentSettings PgmSet,
            string key, string formname)
        {
            string s = "";
            // if not blank copy remarks about code settings
            s = ResourcesBase.PDN_Resources.GetString(
                "Help." + formname + "." + key + ".Text");
            // The key looked up is Help.<formname>.<key>.Text. When the lookup gives null or
            // empty, the plain text "formname.key" is shown instead, e.g. "MainForm.textBox1".
            if (String.IsNullOrEmpty(s))
            {
                s = formname + "." + key;
            }
            else
            {
                // Only the key DtrObs_textBoxA50 gets extra text: the field code settings help is
                // appended on a new line, and only when a resource text was found.
                switch (key)
                {
                    case "DtrObs_textBoxA50":
                        s += "\n" + PgmSet.GetFieldSettings.CodeSettingsHelp();
                        break;
                }
            }
            return (s);
        }
    } // ControlTools
}
