/*
 * Edits the field-data and general settings stored in the registry under the current user key. The
 * constructor fills the boxes from the registry and keeps the designer defaults when a key is
 * missing. OK checks the length and the delimiters, then writes every value back and closes with
 * OK.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Utility
{
    /// <summary>
    /// Parameters: the field-data settings the data recorder readers take from the registry
    /// (string number length and place, comment, code and point delimiters) and the support
    /// folder that holds valroNia.cod. OK stores them; Cancel leaves them as they were.
    /// </summary>
    public class ParametersForm : Form
    {
        private const string FieldDataKey = @"Software\Bravaza\valronia.50\Settings\FieldData";
        private const string GeneralKey = @"Software\Bravaza\valronia.50\Settings\General";

        private ComboBox codeSuffix;
        private TextBox stringLength;
        private TextBox commentDelimiter;
        private TextBox codeDelimiter;
        private TextBox pointDelimiter;
        private TextBox supportPath;
        private Button okButton;
        private Button cancelButton;

        public ParametersForm()
        {
            InitializeComponent();

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(FieldDataKey))
            {
                if (key != null)
                {
                    // Only a stored value of exactly "Suffix" selects Suffix; a missing or
                    // different value shows Prefix.
                    codeSuffix.SelectedItem = Convert.ToString(key.GetValue("Code Suffix")) == "Suffix" ? "Suffix" : "Prefix";
                    // A missing value arrives as null, which converts to 0.
                    stringLength.Text = Convert.ToString(Convert.ToInt32(key.GetValue("String Length")));
                    // Each delimiter falls back to its usual character when the key exists but the
                    // value does not.
                    commentDelimiter.Text = Convert.ToString(key.GetValue("Comment Delimiter", "/"));
                    codeDelimiter.Text = Convert.ToString(key.GetValue("Code Delimiter", "&"));
                    pointDelimiter.Text = Convert.ToString(key.GetValue("Point Delimiter", "|"));
                }
            }

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(GeneralKey))
            {
                if (key != null)
                {
                    supportPath.Text = Convert.ToString(key.GetValue("Support Path"));
                }
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            int length;
            // A length outside 0 to 10, or text that is not a whole number, stops here and nothing
            // is written.
            if (!int.TryParse(stringLength.Text, out length) || length < 0 || length > 10)
            {
                MessageBox.Show("The string number length is 0 to 10.", "Parameters");
                return;
            }

            // The readers turn each delimiter into a single character.
            foreach (TextBox delimiter in new[] { commentDelimiter, codeDelimiter, pointDelimiter })
            {
                if (delimiter.Text.Length != 1)
                {
                    MessageBox.Show("Each delimiter must be one character.", "Parameters");
                    return;
                }
            }

            // CreateSubKey opens the key, or creates it when missing. The length is stored as an
            // integer, so it reads back as a number.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(FieldDataKey))
            {
                key.SetValue("Code Suffix", (string)codeSuffix.SelectedItem);
                key.SetValue("String Length", length);
                key.SetValue("Comment Delimiter", commentDelimiter.Text);
                key.SetValue("Code Delimiter", codeDelimiter.Text);
                key.SetValue("Point Delimiter", pointDelimiter.Text);
            }

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(GeneralKey))
            {
                // The support folder is stored as typed, with no check on the path.
                key.SetValue("Support Path", supportPath.Text);
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Rows are 32 pixels apart and 60 wide. After the loop, the place list widens to 90 and
        /// the support folder to 250. The defaults set here remain when the registry has no key.
        /// </summary>
        private void InitializeComponent()
        {
            this.codeSuffix = new System.Windows.Forms.ComboBox();
            this.stringLength = new System.Windows.Forms.TextBox();
            this.commentDelimiter = new System.Windows.Forms.TextBox();
            this.codeDelimiter = new System.Windows.Forms.TextBox();
            this.pointDelimiter = new System.Windows.Forms.TextBox();
            this.supportPath = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();

            string[] captions = { "String number place:", "String number length:", "Comment delimiter:", "Code delimiter:", "Point delimiter:", "Support folder:" };
            Control[] fields = { codeSuffix, stringLength, commentDelimiter, codeDelimiter, pointDelimiter, supportPath };
            for (int i = 0; i < fields.Length; i++)
            {
                this.Controls.Add(new System.Windows.Forms.Label { Text = captions[i], Location = new System.Drawing.Point(15, 18 + 32 * i), AutoSize = true });
                fields[i].Location = new System.Drawing.Point(170, 15 + 32 * i);
                fields[i].Width = 60;
                this.Controls.Add(fields[i]);
            }

            this.codeSuffix.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.codeSuffix.Items.AddRange(new object[] { "Prefix", "Suffix" });
            this.codeSuffix.SelectedIndex = 0;
            this.codeSuffix.Width = 90;
            this.stringLength.Text = "0";
            this.commentDelimiter.Text = "/";
            this.codeDelimiter.Text = "&";
            this.pointDelimiter.Text = "|";
            this.supportPath.Width = 250;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(170, 215);
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(260, 215);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            // 
            // ParametersForm
            // 
            this.ClientSize = new System.Drawing.Size(440, 255);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.Text = "Parameters";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
