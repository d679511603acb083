using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ControlBase;
using ControlLib;
using Xunit;

namespace Tests.Controls
{
    [Collection("Controls")]
    public class ControlToolsTests
    {
        /// <summary>
        /// The entries a modal form stores (ControlGetString) come back into its controls
        /// (ControlSet) for each kind of control the forms hold; the form's delay goes to a delay box.
        /// </summary>
        [Fact]
        public void FormEntriesSaveAndRestore()
        {
            Control[] saved = { new DelayTextBox { Text = " 12.5 " }, new CheckBox { Checked = true }, new RadioButton { Checked = false }, new ComboBox { Text = "KERB" } };
            Control[] restored = { new DelayTextBox(), new CheckBox(), new RadioButton { Checked = true }, new ComboBox() };
            string[] entries = new string[saved.Length];
            for (int i = 0; i < saved.Length; i++)
            {
                ControlTools.ControlSet(restored[i], 50, ControlTools.ControlGetString(saved[i]));
                entries[i] = ControlTools.ControlGetString(restored[i]);
            }

            Assert.Equal(new[] { "12.5", "Y", "N", "KERB" }, entries);
            Assert.Equal(50, ((DelayTextBox)restored[0]).Delay);
        }

        /// <summary>
        /// A combo box bound to a pick list as the forms bind it gives the key of the picked entry.
        /// </summary>
        [Fact]
        public void PickedEntryGivesItsKey()
        {
            List<ListEntityBase> layers = new List<ListEntityBase> { new ListLayer(4, "KERB"), new ListLayer(9, "FENCE") };
            using (Form form = new Form())
            using (ComboBox combo = new ComboBox())
            {
                form.Controls.Add(combo);
                combo.DataSource = layers;
                combo.DisplayMember = layers[0].DisplayMember();
                combo.ValueMember = layers[0].KeyMember();

                combo.SelectedIndex = 1;
                Assert.Equal(9, ControlTools.SelectedValueChanged(combo, EventArgs.Empty, typeof(ListLayer)));
            }
        }
    }
}
