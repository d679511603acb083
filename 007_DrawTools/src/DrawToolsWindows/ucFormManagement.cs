using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Base.WindowsOnly;

namespace DrawToolsWindows
{
    /// <summary>
    /// A 1x1 control put on a form that keeps the form's place, size and state and a bag of
    /// named extra values (the last entries of its fields, column widths ...) between runs. The
    /// values are read when the control is loaded with its form and written by SaveSettings.
    /// </summary>
    public class ucFormManagement : UserControl
    {
        private SortedList<string, object> extras;
        private bool loaded;

        /// <summary>
        /// Put before the form name in the stored key, so one form class can keep several sets.
        /// </summary>
        public string NamePrepend = "";

        /// <summary>
        /// A modal dialog gets its place back but keeps its designed size.
        /// </summary>
        public bool ModalDialog;

        public SortedList<string, object> Extras
        {
            get
            {
                // The stored values are read on first use too, as the form's Load may come before
                // this control's.
                LoadSettings();
                return extras;
            }
            set { extras = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LoadSettings();
        }

        private string GetFormKey(Form form)
        {
            return NamePrepend + form.Name;
        }

        /// <summary>
        /// Reads the stored values of the form this control sits on, once; the form is moved
        /// back to where it was left.
        /// </summary>
        public void LoadSettings()
        {
            Form form = FindForm();
            if (loaded || form == null || string.IsNullOrEmpty(GetFormKey(form)))
            {
                return;
            }
            loaded = true;

            WinFormPropertiesManager props = new WinFormPropertiesManager(GetFormKey(form));
            if (props.Extras != null)
            {
                if (extras == null)
                {
                    extras = new SortedList<string, object>();
                }
                foreach (KeyValuePair<string, object> pair in props.Extras)
                {
                    extras[pair.Key] = pair.Value;
                }
            }

            if (props.FormFound && props.Width > 0 && props.Height > 0)
            {
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new System.Drawing.Point(props.Left, props.Top);
                if (!ModalDialog && !form.AutoSize && form.FormBorderStyle != FormBorderStyle.FixedDialog)
                {
                    form.Size = new System.Drawing.Size(props.Width, props.Height);
                }
                if ((FormWindowState)props.WindowState == FormWindowState.Maximized)
                {
                    form.WindowState = FormWindowState.Maximized;
                }
            }
        }

        /// <summary>
        /// Writes the form's place, size, state and the extras.
        /// </summary>
        public void SaveSettings()
        {
            Form form = FindForm();
            if (form == null || string.IsNullOrEmpty(GetFormKey(form)))
            {
                return;
            }

            WinFormPropertiesManager props = new WinFormPropertiesManager(GetFormKey(form));
            System.Drawing.Rectangle bounds = (form.WindowState == FormWindowState.Normal) ? form.Bounds : form.RestoreBounds;
            props.Left = bounds.Left;
            props.Top = bounds.Top;
            props.Width = bounds.Width;
            props.Height = bounds.Height;
            props.WindowState = (form.WindowState == FormWindowState.Minimized) ? (int)FormWindowState.Normal : (int)form.WindowState;
            props.Extras = extras;
            props.SaveForm();
        }

        /// <summary>
        /// Returns true and the stored value when the name is held.
        /// </summary>
        public bool getExtra(string name, ref object value)
        {
            LoadSettings();
            if (extras != null && name != null && extras.ContainsKey(name))
            {
                value = extras[name];
                return true;
            }
            return false;
        }

        public void addExtra(string name, object value)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            if (extras == null)
            {
                extras = new SortedList<string, object>();
            }
            extras[name] = (value == null) ? "" : value;
        }

        /// <summary>
        /// Adds name/value pairs given one after the other.
        /// </summary>
        public void AddExtra(ArrayList data)
        {
            for (int i = 0; i + 1 < data.Count; i += 2)
            {
                addExtra(data[i].ToString(), data[i + 1]);
            }
        }

        /// <summary>
        /// The extras as name/value pairs one after the other.
        /// </summary>
        public string[] GetExtraStrings()
        {
            if (extras == null)
            {
                return new string[0];
            }
            string[] result = new string[extras.Count * 2];
            for (int i = 0; i < extras.Count; i++)
            {
                result[i * 2] = extras.Keys[i];
                result[i * 2 + 1] = (extras.Values[i] == null) ? "" : extras.Values[i].ToString();
            }
            return result;
        }
    }
}
