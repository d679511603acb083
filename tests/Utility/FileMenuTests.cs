/*
 * Points the per-user Support Path registry setting at a fresh folder holding a sample code file,
 * runs the File menu's upgrade handler on a real main form, then restores the setting and checks
 * the rewritten file and its backup.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace Tests.Utility
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, which matters because this test changes
    /// a shared per-user registry value.
    /// </summary>
    [Collection("Utility jobs")]
    public class FileMenuTests
    {
        /// <summary>
        /// File > Upgrade Codefile turns the colour numbers of valroNia.cod in the support folder
        /// into colour values and keeps the old file as valroNiaold.cod; a blank line between
        /// codes loses no code.
        /// </summary>
        [Fact]
        public void UpgradeCodefileKeepsEveryCode()
        {
            string dir = UtilityJobFiles.NewFolder();
            // The empty second line checks that a blank line between codes does not drop any code.
            UtilityJobFiles.Write(dir, "valroNia.cod", "FENCE 2 0_-_solid 1", "", "TREE 14 dashed 0", "STN 15 0_-_SOLID 2");
            const string general = @"Software\Bravaza\valronia.50\Settings\General";
            object saved;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(general))
            {
                // Kept as found, possibly null, so the finally block can put it back exactly.
                saved = key.GetValue("Support Path");
                key.SetValue("Support Path", dir);
            }

            try
            {
                using (global::Utility.UtilityMainForm form = new global::Utility.UtilityMainForm(new string[0]))
                {
                    // The handler is private, so reflection calls it directly with a null sender.
                    typeof(global::Utility.UtilityMainForm).GetMethod("upgradeCodefileToolStripMenuItem_Click", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(form, new object[] { null, EventArgs.Empty });
                }
            }
            finally
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(general))
                {
                    if (saved == null)
                    {
                        // Passing false stops DeleteValue from throwing if the value is already
                        // gone.
                        key.DeleteValue("Support Path", false);
                    }
                    else
                    {
                        key.SetValue("Support Path", saved);
                    }
                }
            }

            // The blank line is dropped, the style tokens come out uppercased or reduced to 0, and
            // the order of the codes is kept.
            Assert.Equal(new[] { "FENCE 32768 0 1", "TREE 65280 DASHED 0", "STN 0 0 2" }, File.ReadAllLines(Path.Combine(dir, "valroNia.cod")));
            Assert.True(File.Exists(Path.Combine(dir, "valroNiaold.cod")));
        }
    }
}
