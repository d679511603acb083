/*
 * Saves output through three overloads that follow one rule. If the target path exists the user is
 * asked: Yes writes and returns true, while No shows a message and returns false without writing.
 * A missing file is written straight away. The overloads differ only in what they write: text
 * lines, an MCD_Data object or a DXF document.
 */
using netDxf;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Utility
{
    class FileExist
    {
        /// <summary>
        /// Checks for file exist function
        /// </summary>
        public static bool CheckForFileExist(string filePath, List<string> stringData)
        {

            if (File.Exists(filePath))
            {

                // Choosing No leaves the existing file untouched and only asks the user to delete
                // it and retry.
                DialogResult result = MessageBox.Show("File " + filePath + " Exists - Overwrite? (YES)\nDon't overwrite (NO) - delete existing file and continue", "Overwrite File?", MessageBoxButtons.YesNo);
                switch (result)
                {
                    case DialogResult.Yes:
                        File.WriteAllLines(filePath, stringData);
                        return true;
                    case DialogResult.No:
                        MessageBox.Show("Delete file " + filePath + " and retry");
                        return false;
                    default:
                        return false;

                }
            }
            else
            {
                File.WriteAllLines(filePath, stringData);
                return true;
            }
        }

        /// <summary>
        /// filePath serves only for the existence check and the messages; the MCD_Data object's
        /// WriteMCDFile decides where the data is written.
        /// </summary>
        public static bool CheckForFileExist(string filePath, File_MCD.MCD_Data mcd)
        {

            if (File.Exists(filePath))
            {

                DialogResult result = MessageBox.Show("File " + filePath + " Exists - Overwrite? (YES)\nDon't overwrite (NO) - delete existing file and continue", "Overwrite File?", MessageBoxButtons.YesNo);
                switch (result)
                {
                    case DialogResult.Yes:
                        mcd.WriteMCDFile();
                        return true;
                    case DialogResult.No:
                        MessageBox.Show("Delete file " + filePath + " and retry");
                        return false;
                    default:
                        return false;

                }
            }
            else
            {
                mcd.WriteMCDFile();
                return true;
            }
        }

        /// <summary>
        /// Saves the document to filePath with netDxf's Save after the same overwrite check.
        /// </summary>
        public static bool CheckForFileExist(string filePath, DxfDocument doc)
        {

            if (File.Exists(filePath))
            {

                DialogResult result = MessageBox.Show("File " + filePath + " Exists - Overwrite? (YES)\nDon't overwrite (NO) - delete existing file and continue", "Overwrite File?", MessageBoxButtons.YesNo);
                switch (result)
                {
                    case DialogResult.Yes:
                        doc.Save(filePath);
                        return true;
                    case DialogResult.No:
                        MessageBox.Show("Delete file " + filePath + " and retry");
                        return false;
                    default:
                        return false;

                }
            }
            else
            {
                doc.Save(filePath);
                return true;
            }
        }
    }
}
