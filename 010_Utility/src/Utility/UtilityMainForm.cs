/*
 * Each menu handler in the main window reuses the one openFileDialog1: SetupOpenFileDialogBox
 * resets it, the handler picks a FilterIndex, and on OK the chosen path goes to a static converter
 * class or to a modal form. label1 usually shows the chosen path, label2 a status line, and
 * textBox1 serves as a log that some converters receive and that renumbering overwrites. Two
 * handlers change data directly: one rewrites an MCD file's layer colours for the older release,
 * and the other rewrites the colour column of the support folder's code file, using a colour table
 * that is the exact inverse of the first. Other shared state is the static NFFtoMCD.MergeFile, set
 * and cleared by the Merge and Don't merge items, the process's current folder, changed on every
 * FileOk, and several per-user registry values.
 */
namespace Utility
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Microsoft.Win32;

    public partial class UtilityMainForm : Form
    {
        /// <summary>
        /// args holds the command-line words. When there are any, they are saved as the "Current
        /// Path" registry value before the form is shown.
        /// </summary>
        public UtilityMainForm(String[] args)
        {
            InitializeComponent();
            // The jobs that write HeightDiff.dxf, contour_heat_map.dxf and FieldGenius.csv use the
            // current folder, which the Windows file dialog sets to the chosen file's folder; Mono's
            // dialog does not, so it is set here.
            openFileDialog1.FileOk += (sender, e) => Directory.SetCurrentDirectory(Path.GetDirectoryName(openFileDialog1.FileName));

            // CreateSubKey opens the key, creating it first if it is missing, so a first run still
            // has somewhere to store the path.
            using (RegistryKey regkey = Registry.CurrentUser.CreateSubKey(@"Software\Bravaza\valronia.50\Settings\General"))
            {
                // With no arguments, the stored path is left as it was.
                if (regkey != null && args.Length != 0)
                {
                    String path = "";
                    // The words are joined again with single spaces, so a folder split at its
                    // spaces comes back whole. Example: args "C:\My" and "Jobs" give "C:\My Jobs
                    // ".
                    for (int i = 0; i < args.Length; i++)
                    {
                        path += args[i] + " ";
                    }
                    // The loop always leaves a trailing space, and args is known to be non-empty
                    // here, so removing the last character is always in range. Doubled backslashes
                    // are then collapsed to single ones.
                    path = path.Remove(path.Length - 1, 1).Replace(@"\\", @"\");
                    regkey.SetValue("Current Path", path);
                    textBox1.AppendText("Current Path = " + path);
                }
            }
        }

        private void leica16GSIToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetupOpenFileDialogBox();
            // FilterIndex is 1-based and points into the filter list built in
            // SetupOpenFileDialogBox, so 1 selects the *.gsi entry.
            openFileDialog1.FilterIndex = 1;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                label1.Text = openFileDialog1.FileName;
                GSItoNFF.ConvertGSIFile(openFileDialog1.FileName, textBox1);
            }

            label2.Text = "File Converted to MCD via NFF and placed in same folder";
        }

        /// <summary>
        /// Every handler that shows openFileDialog1 calls this first. It clears both labels and
        /// restores the title, default extension, filter list and empty file name, so settings left
        /// by an earlier handler do not carry over. One example is the custom titles used for the
        /// height difference files.
        /// </summary>
        private void SetupOpenFileDialogBox()
        {
            label1.Text = "";
            label2.Text = "";

            openFileDialog1.Title = "Open File";
            openFileDialog1.DefaultExt = "mcd";
            // The entry order fixes the FilterIndex values the handlers use: 1 gsi, 2 TDS raw, 3
            // nff, 4 mcd, 5 Nikon raw, 6 sdr, 7 dxf, 8 shp, 9 job.
            openFileDialog1.Filter = "Leica gsi files (*.gsi)|*.gsi|TDS RAW files (*.raw)|*.raw|NFF files (*.nff)|*.nff|valroNia mcd files(*.mcd)|*.mcd|Nikon Raw files(*.raw)|*.raw|Sokkia SDR files(*.sdr)|*.sdr|AutoCAD DXF files(*.dxf)|*.dxf|Shapefile(*.shp)|*.shp|Geodimeter JOB files(*.job)|*.job";
            // Clearing the name keeps the previously chosen file from being offered again.
            openFileDialog1.FileName = "";

            openFileDialog1.ShowReadOnly = true;
        }

        private void sokkiaSDRToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetupOpenFileDialogBox();
            // Index 6 selects the *.sdr entry.
            openFileDialog1.FilterIndex = 6;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                label1.Text = openFileDialog1.FileName;
                SokkiaSDR.ConvertfromSDR(openFileDialog1.FileName, textBox1);
            }

            label2.Text = "File Converted to MCD via NFF and placed in same folder";
        }

        private void nikonToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetupOpenFileDialogBox();
            // Both the TDS and the Nikon entries filter *.raw, so the index only decides which
            // label the dialog shows. The file then goes to the Nikon converter whatever it
            // contains.
            openFileDialog1.FilterIndex = 5;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                label1.Text = openFileDialog1.FileName;
                NikonRaw.ConvertfromNikonRaw(openFileDialog1.FileName, textBox1);
            }

            label2.Text = "File Converted to MCD via NFF and placed in same folder";
        }

        private void tDSRawToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetupOpenFileDialogBox();
            // Index 2 selects the TDS *.raw entry.
            openFileDialog1.FilterIndex = 2;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                label1.Text = openFileDialog1.FileName;
                TDSRawToNFF.ConvertRawFile(openFileDialog1.FileName, textBox1);
            }

            label2.Text = "File Converted to MCD via NFF and placed in same folder";
        }

        private void nFFToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetupOpenFileDialogBox();
            openFileDialog1.FilterIndex = 3;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                label1.Text = openFileDialog1.FileName;
                // ConvertNFFtoMCD is reached as a member of NFFtoMCD, the class that also holds
                // the static MergeFile.
                NFFtoMCD.ConvertNFFtoMCD.ConvertToMCD(openFileDialog1.FileName, textBox1);
            }

            label2.Text = "File Converted to MCD via NFF and placed in same folder";
        }

        private void leica16GSIToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            SetupOpenFileDialogBox();
            // Index 4 selects *.mcd. Every Write item, and every item that edits an MCD file,
            // starts from an MCD file.
            openFileDialog1.FilterIndex = 4;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                label1.Text = openFileDialog1.FileName;
                MCDtoGSI.ConverttoGSI(openFileDialog1.FileName, textBox1);
            }

            label2.Text = "File Converted to GSI from MCD and placed in same folder";
        }

        private void menuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
        }

        private void fileToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reads an MCD file into memory and checks that its release field is 3. It sets the field
        /// to 2, maps layer colours back to indices 1 to 15, and writes the result next to the
        /// source under a new name. The source file is never overwritten.
        /// </summary>
        private void revertToReleas6ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetupOpenFileDialogBox();
            openFileDialog1.FilterIndex = 4;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    String fileName = openFileDialog1.FileName;
                    File_MCD.MCD_Data MCD_data = new File_MCD.MCD_Data(fileName);
                    MCD_data.ReadMCDFile();
                    // The last four characters are taken to be the ".mcd" extension. Example:
                    // "C:\jobs\site.mcd" becomes "C:\jobs\site R6.mcd".
                    String fileBaseName = fileName.Substring(0, fileName.Length - 4);
                    fileBaseName = fileBaseName + " R6.mcd";

                    // Any release value other than 3 ends the handler with a message, and nothing
                    // is written.
                    if (MCD_data.release == 3)
                    {
                        MCD_data.release = 2;

                        foreach (File_MCD.MClayer layer in MCD_data.MClayerlist)
                        {
                            // Only names of six or more characters get a prefix. Shorter names
                            // leave substring null, which matches none of the five prefixes below,
                            // so their colour is always remapped.
                            String substring = null;
                            if (layer.name.Length > 5)
                            {
                                substring = layer.name.Substring(0, 6);
                            }

                            // A first character '\u2022' (byte 149) marks a range layer. That character
                            // is replaced by "__RANGE__", and results longer than 21 characters
                            // are cut to 20. Example: a marker plus 15 characters gives 9 + 15 =
                            // 24, which is cut to 20; a result of exactly 21 is kept. An empty
                            // name throws here and ends up in the catch below.
                            if (layer.name[0] == '\u2022')
                            {
                                String rangelayer = layer.name.Substring(1);
                                rangelayer = "__RANGE__" + rangelayer;
                                if (rangelayer.Length > 21)
                                {
                                    layer.name = rangelayer.Substring(0, 20);
                                }
                                else
                                {
                                    layer.name = rangelayer;
                                }
                            }
                            else if (
                                (substring != "_MMIN_") &&
                                (substring != "_MMAJ_") &&
                                (substring != "_MTRI_") &&
                                (substring != "__PL__") &&
                                (substring != "__JH__"))
                            {
                                // Layers whose names start with one of the five listed prefixes
                                // keep their colour value. Every other layer has its stored value
                                // mapped to an index, and the table is the exact inverse of the
                                // one in upgradeCodefileToolStripMenuItem_Click. Example: 32768
                                // becomes 2 here, and 2 becomes 32768 there.
                                switch (layer.colour)
                                {
                                    case 8388608:
                                        layer.colour = 1;
                                        break;

                                    case 32768:
                                        layer.colour = 2;
                                        break;

                                    case 16711680:
                                        layer.colour = 3;
                                        break;

                                    case 255:
                                        layer.colour = 4;
                                        break;

                                    case 10493992:
                                        layer.colour = 5;
                                        break;

                                    case 16711935:
                                        layer.colour = 6;
                                        break;

                                    case 12632256:
                                        layer.colour = 7;
                                        break;

                                    case 8421504:
                                        layer.colour = 8;
                                        break;

                                    case 16776705:
                                        layer.colour = 9;
                                        break;

                                    case 32896:
                                        layer.colour = 10;
                                        break;

                                    case 8421376:
                                        layer.colour = 11;
                                        break;

                                    case 128:
                                        layer.colour = 12;
                                        break;

                                    case 10494192:
                                        layer.colour = 13;
                                        break;

                                    case 65280:
                                        layer.colour = 14;
                                        break;

                                    case 0:
                                        layer.colour = 15;
                                        break;

                                    // An unlisted value becomes 1. A later upgrade would turn that
                                    // into 8388608, so such colours do not survive a round trip.
                                    default:
                                        layer.colour = 1;
                                        break;
                                }
                            }
                        }

                        // By this point, the release and layer changes exist only in memory, so
                        // when the user answers No, nothing reaches the disk.
                        if (File.Exists(fileBaseName) == true)
                        {
                            switch (MessageBox.Show("File Exists - Overwrite? (YES)\nDon't overwrite (NO) - delete existing file and continue", "Overwrite File?", MessageBoxButtons.YesNo))
                            {
                                case DialogResult.No:
                                    break;

                                case DialogResult.Yes:
                                    // Name points the in-memory data at the new file before
                                    // WriteMCDFile saves it.
                                    MCD_data.Name(fileBaseName);
                                    MCD_data.WriteMCDFile();
                                    break;

                                default:
                                    break;
                            }
                        }
                        else
                        {
                            MCD_data.Name(fileBaseName);
                            MCD_data.WriteMCDFile();
                            MessageBox.Show("File " + fileBaseName + " saved");
                        }
                    }
                    else
                    {
                        MessageBox.Show("This is not a valroNia Release 7 file");
                    }
                }
                catch (Exception ex)
                {
                    // Read, parse and write errors are only written to the console. The user sees
                    // no message.
                    Console.WriteLine("\nStackTrace ---\n{0}", ex.StackTrace);
                }
            }
        }

        private void parametersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The main window stays hidden while the modal parameters form is open and comes back
            // when that form closes.
            Visible = false;
            ParametersForm parametersForm = new ParametersForm();
            parametersForm.ShowDialog();
            Visible = true;
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetupOpenFileDialogBox();
            openFileDialog1.FilterIndex = 4;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                label1.Text = openFileDialog1.FileName;
                // The chosen MCD path is kept in the static NFFtoMCD.MergeFile until Don't merge
                // clears it. The window title and green background show that a merge file is set.
                NFFtoMCD.MergeFile = openFileDialog1.FileName;
                label2.Text = "Merge file selected";
                Text = "Utility Software New " + label1.Text;
                BackColor = Color.LightGreen;
            }
            else
            {
                label2.Text = "Merge file not selected";
            }
        }

        private void dontMergeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // This undoes everything the Merge item set: the shared path, label, title and
            // background colour.
            NFFtoMCD.MergeFile = null;
            label1.Text = null;
            label2.Text = "No file to merge data into";
            Text = "Utility Software New";
            BackColor = SystemColors.Control;
        }

        /// <summary>
        /// Rewrites the code file in the support folder. Each data line is split on spaces, its
        /// colour index from 1 to 15 is replaced by a colour value, the third field is upper-cased,
        /// and blank lines are removed. The first run copies the original to valroNiaold.cod.
        /// </summary>
        private void upgradeCodefileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string codeline = null;
            string supportPath = null;
            UInt32 lineNumber = 0;

            try
            {
                using (RegistryKey regkey = Registry.CurrentUser.OpenSubKey(@"Software\Bravaza\valronia.50\Settings\General"))
                {
                    if (regkey != null)
                    {
                        // When the registry key is missing, supportPath stays null. The
                        // concatenation below then treats it as empty, giving a path of just
                        // "\valroNia.cod".
                        supportPath = Convert.ToString(regkey.GetValue("Support Path"));
                    }
                }

                string myCODfile = supportPath + @"\valroNia.cod";
                int numLinesWithData = 0;

                if (File.Exists(myCODfile))
                {
                    // The overwrite flag is false, so this throws if valroNiaold.cod already
                    // exists. The original is then left untouched and the error is shown by the
                    // catch. The upgrade therefore runs only while no backup is present.
                    File.Copy(Path.Combine(supportPath, "valroNia.cod"), Path.Combine(supportPath, "valroNiaold.cod"), false);

                    String[] lines = File.ReadAllLines(myCODfile);

                    // foreach over an array reads each element by index, so the SetValue below can
                    // replace entries during the loop without an error. codeline and lineNumber
                    // follow the current line for the error message.
                    foreach (String code in lines)
                    {
                        codeline = code;
                        lineNumber++;
                        Console.WriteLine(code);
                        if (!(string.IsNullOrWhiteSpace(code)) && !(string.IsNullOrEmpty(code)))
                        {
                            // A line needs at least three space-separated fields. Fewer throw
                            // IndexOutOfRange, which the catch reports together with the line
                            // number and text, and the file is then not rewritten.
                            String[] newCode = code.Split(' ');

                            numLinesWithData++;
                            newCode[2] = newCode[2].ToUpper();
                            // After upper-casing, "0_-_SOLID" in the third field becomes just "0".
                            newCode[2] = newCode[2].Replace("0_-_SOLID", "0");

                            // A line that starts with a space has an empty first field. It is left
                            // as it was, including its colour field and the upper-casing above.
                            if (newCode[0] != "")
                            {
                                // A second field that is not a whole number throws
                                // FormatException, which is reported like any other error. Indices
                                // outside 1 to 15 fall to the default, the same value as index 1.
                                switch (Convert.ToInt32(newCode[1]))
                                {
                                    case 1:
                                        newCode[1] = Convert.ToString(8388608);
                                        break;

                                    case 2:
                                        newCode[1] = Convert.ToString(32768);
                                        break;

                                    case 3:
                                        newCode[1] = Convert.ToString(16711680);
                                        break;

                                    case 4:
                                        newCode[1] = Convert.ToString(255);
                                        break;

                                    case 5:
                                        newCode[1] = Convert.ToString(10493992);
                                        break;

                                    case 6:
                                        newCode[1] = Convert.ToString(16711935);
                                        break;

                                    case 7:
                                        newCode[1] = Convert.ToString(12632256);
                                        break;

                                    case 8:
                                        newCode[1] = Convert.ToString(8421504);
                                        break;

                                    case 9:
                                        newCode[1] = Convert.ToString(16776705);
                                        break;

                                    case 10:
                                        newCode[1] = Convert.ToString(32896);
                                        break;

                                    case 11:
                                        newCode[1] = Convert.ToString(8421376);
                                        break;

                                    case 12:
                                        newCode[1] = Convert.ToString(128);
                                        break;

                                    case 13:
                                        newCode[1] = Convert.ToString(10494192);
                                        break;

                                    case 14:
                                        newCode[1] = Convert.ToString(65280);
                                        break;

                                    case 15:
                                        newCode[1] = Convert.ToString(0);
                                        break;

                                    default:
                                        newCode[1] = Convert.ToString(8388608);
                                        break;
                                }

                                // IndexOf finds the first entry equal to the line's original text.
                                // Once a line is replaced, a later identical line no longer
                                // matches the earlier slot, so each copy is updated in turn.
                                int pos = Array.IndexOf(lines, code);
                                // Only four fields are rebuilt, so anything after the fourth
                                // space-separated field is dropped. A line with exactly three
                                // fields throws here.
                                string updatecode = (newCode[0] + " " + newCode[1] + " " + newCode[2] + " " + newCode[3]);

                                lines.SetValue(updatecode, pos);
                            }
                        }
                    }

                    // Blank lines are dropped; the numLinesWithData lines with data keep their order.
                    lines = Array.FindAll(lines, line => !string.IsNullOrWhiteSpace(line));
                    File.WriteAllLines(myCODfile, lines);
                    label1.Text = "valroNia.cod file written to support folder";
                    label2.Text = "valroNiaold.cod file written to support folder";
                }
                else
                {
                    label2.Text = "valroNia.cod file NOT FOUND";
                }
            }
            catch (Exception ex)
            {
                StackTrace trace = new StackTrace(ex, true);
                // GetFrame(0) is the frame where the exception was thrown. Its file line number is
                // 0 when no debug symbols are present.
                string errorMesage = ex.Message + "\nFile Line " + lineNumber + " - " + codeline + "\nCode Line: " + trace.GetFrame(0).GetFileLineNumber();

                string caption = "Input File Error";

                MessageBox.Show(errorMesage, caption);
            }
        }

        private void pointSelectionUnionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetupOpenFileDialogBox();
            openFileDialog1.FilterIndex = 4;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                label1.Text = openFileDialog1.FileName;

                // The union form gets the chosen file name and runs modally while the main window
                // is hidden.
                Visible = false;
                PointSelectionUnionForm dataView = new PointSelectionUnionForm(openFileDialog1.FileName);
                dataView.ShowDialog();
                Visible = true;
            }
        }

        private void readDXFToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetupOpenFileDialogBox();
            openFileDialog1.FilterIndex = 7;
            Boolean dataConversions = false;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                label1.Text = openFileDialog1.FileName;
                // The converter's return value decides whether the status line is set. When the
                // dialog is cancelled, dataConversions stays false and label2 stays empty.
                dataConversions = netDXF.ConvertDXF(openFileDialog1.FileName);
            }

            if (dataConversions)
            {
                label2.Text = "File Converted to MCD from DXF and placed in same folder";
            }
        }

        private void convertR6ToR7ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetupOpenFileDialogBox();
            openFileDialog1.FilterIndex = 4;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                label1.Text = openFileDialog1.FileName;
                // Unlike the data recorder converters, this call gets no log text box.
                MCD6toR7.ConverttoR7(openFileDialog1.FileName);
            }

            label2.Text = "File Converted from MCD Release 6 to Release 7 and placed in same folder";
        }

        private void sDR33ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetupOpenFileDialogBox();
            openFileDialog1.FilterIndex = 4;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                label1.Text = openFileDialog1.FileName;
                // Unlike the GSI and ARE writers, this call gets no log text box.
                MCDtoSDR.ConverttoSDR(openFileDialog1.FileName);
            }

            label2.Text = "File Converted to SDR from MCD and placed in same folder";
        }

        private void Form1_Load(object sender, EventArgs e)
        {
        }

        private void renumberPointsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetupOpenFileDialogBox();
            openFileDialog1.FilterIndex = 4;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                label1.Text = openFileDialog1.FileName;

                Visible = false;
                RenumberPointsForm dataView = new RenumberPointsForm(openFileDialog1.FileName);
                dataView.ShowDialog();
                // The form's data is read after ShowDialog returns. Joining it with CRLF replaces
                // the log's whole text, one entry per line.
                String[] modified_data = dataView.getData();
                textBox1.Text = String.Join("\r\n", modified_data);
                Visible = true;
            }
        }

        private void dataRecorderToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void fieldGeniusShapefileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetupOpenFileDialogBox();
            // Index 8 selects *.shp. The converter receives only the .shp path.
            openFileDialog1.FilterIndex = 8;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                label1.Text = openFileDialog1.FileName;
                FieldGenius.FGShape(openFileDialog1.FileName);
            }

            label2.Text = "File Converted to FieldGenius.CSV from SHP and DBF files and placed in same folder";
        }

        private void geodimeterTrimbleJOBToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetupOpenFileDialogBox();
            // Index 9 selects the *.job entry.
            openFileDialog1.FilterIndex = 9;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                label1.Text = openFileDialog1.FileName;
                JOBtoNFF.ConvertJOBFile(openFileDialog1.FileName, textBox1);
            }

            label2.Text = "File Converted to MCD via NFF and placed in same folder";
        }

        private void geodimeterTrimbleAREToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetupOpenFileDialogBox();
            openFileDialog1.FilterIndex = 4;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                label1.Text = openFileDialog1.FileName;

                MCDtoARE.ConverttoARE(openFileDialog1.FileName, textBox1);
            }

            label2.Text = "File Converted to ARE from MCD and placed in same folder";
        }

        private void resetMissingDialogueBoxesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Passing true opens the key for writing, which DeleteSubKeyTree needs.
                using (RegistryKey regkey = Registry.CurrentUser.OpenSubKey(@"Software\Bravaza\Scryber", true))
                {
                    if (regkey != null)
                    {
                        // This throws when the "Forms" subkey does not exist, and the catch then
                        // reports that no dialogue boxes were found. A missing parent key shows no
                        // message at all.
                        regkey.DeleteSubKeyTree("Forms");
                        regkey.Close();
                        MessageBox.Show("Dialogue Boxes reset!");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("No Dialogue Boxes found");
                Console.WriteLine("\nStackTrace ---\n{0}", ex.StackTrace);
            }
        }

        private void helpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The help file is the one named in helpProvider1.HelpNamespace.
            Help.ShowHelp(this, helpProvider1.HelpNamespace);
        }

        private void folderBrowserDialog1_HelpRequest(object sender, EventArgs e)
        {
        }

        private void writeContourHeatMapDXFToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetupOpenFileDialogBox();
            openFileDialog1.FilterIndex = 7;

            Boolean dataConversions = false;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                label1.Text = openFileDialog1.FileName;
                // As with Read DXF, label2 changes only when the conversion returns true.
                dataConversions = Contour_Heat_Map.ConvertDXF(openFileDialog1.FileName);
            }

            if (dataConversions)
            {
                label2.Text = "File Converted to Contour_Heat_Map.DXF from original DXF and placed in same folder";
            }
        }

        private void heightDifferenceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetupOpenFileDialogBox();
            openFileDialog1.FilterIndex = 7;
            // This title lasts only until the next SetupOpenFileDialogBox call, which restores
            // "Open File".
            openFileDialog1.Title = "Open First DXF File containing TIN for Height Difference";

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                label1.Text = openFileDialog1.FileName;
            }

            // FileName is not cleared between the two dialogs.
            openFileDialog1.Title = "Open Second DXF File containing points for Height Difference";

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                label2.Text = openFileDialog1.FileName;
            }

            // The two paths travel only through the label texts. A cancelled dialog leaves its
            // label empty from SetupOpenFileDialogBox, and ConvertDXF is called in every case.
            if (HeightDiff.ConvertDXF(label1.Text, label2.Text))
            {
                // On success, the status text replaces the second path in label2.
                label2.Text = "File Converted to HeightDiff.DXF from original DXF and placed in same folder";
            }
        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // This repair form opens without a file dialog, and the main window stays visible
            // behind it.
            PtSelectionRepair PtSelectForm = new PtSelectionRepair();
            PtSelectForm.ShowDialog();
        }
    }
}
