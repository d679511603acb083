/*
 * Tracks the last menu command and a count of rename attempts, which together decide whether a
 * rename button is shown and a rename is allowed. SetLastCommand and SetRenameNow set the NewFile,
 * RenameFile and JobFile flags. Example: Menu.100.109 resets the count to 0; one Menu.100.108
 * makes it 1, which shows the button; a second makes it 2, which hides the button and makes
 * AllowRename false.
 */
using System;
using Base.Drawing;

namespace DrawTools
{
    public class FileNameManager
    {
        private int renameAttempts;

        private string lastCommand = "";

        public bool NewFile = true;

        public bool RenameFile = false;

        public bool JobFile = true;

        /// <summary>
        /// Resets only the command; the attempt count keeps its value.
        /// </summary>
        public void Clear()
        {
            lastCommand = "";
        }

        public void SetLastCommand(string cmd)
        {
            lastCommand = cmd;
            
            if (String.Compare(lastCommand, "Menu.100.109", StringComparison.OrdinalIgnoreCase) == 0) renameAttempts = 0;
            if (String.Compare(lastCommand, "Menu.100.108", StringComparison.OrdinalIgnoreCase) == 0) renameAttempts++;

            NewFile = true;
            RenameFile = false;
            JobFile = true;
        }

        public void SetRenameNow()
        {
            if (String.Compare(lastCommand, "Menu.100.107", StringComparison.OrdinalIgnoreCase) == 0)
                { NewFile = false; return; }

            RenameFile = true;
        }

        public bool ShowRenameButton()
        {
            if (String.IsNullOrEmpty(lastCommand)) return true;
            if (String.Compare(lastCommand, "Menu.100.109", StringComparison.OrdinalIgnoreCase) == 0) return true;
            if (String.Compare(lastCommand, "Menu.100.108", StringComparison.OrdinalIgnoreCase) == 0 && renameAttempts == 1) return true;
            return false;
        }

        public bool AllowRename()
        {
            if (String.IsNullOrEmpty(lastCommand)) return RenameFile;

            return (RenameFile && renameAttempts < 2);
        }
    }

}
