/*
 * Keeps up to ten recent file paths in memory, newest first, and mirrors them to values File1 to
 * File10 under the MRU sub key of the given registry path for the current user. Initialize must
 * run first: it records the menu items and path, loads the list and hooks the parent menu's
 * opening. Add and Remove change only the in-memory list, and SaveMRU writes it back. Clicking an
 * entry raises MruOpenEvent with the full path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using ResourcesBase;

namespace DrawTools.MenuSupport
{
    /// <summary>
    /// The File | Recent Files list: the most recent job first, kept in the registry under the
    /// program's key, shown as a sub menu that opens a job when clicked.
    /// </summary>
    public class MruManager
    {
        public delegate void MruOpenEventHandler(object sender, MRU_FileOpenEventArgs e);

        /// <summary>
        /// Raised with the file name of the entry the user clicked.
        /// </summary>
        public event MruOpenEventHandler MruOpenEvent;

        private const int maxNumberOfFiles = 10;
        private const int maxDisplayLength = 40;

        private Form ownerForm;
        private ToolStripMenuItem menuItemMRU;
        private ToolStripMenuItem menuItemParent;
        private string registryPath;
        private List<string> mruList = new List<string>();

        public void Initialize(Form owner, ToolStripMenuItem mruItem, ToolStripMenuItem mruItemParent, string regPath)
        {
            ownerForm = owner;
            menuItemMRU = mruItem;
            menuItemParent = mruItemParent;
            // SaveMRU does nothing while this is unset, so a manager that was never initialized
            // writes nothing.
            registryPath = regPath + "\\MRU";

            menuItemParent.DropDownOpening += new EventHandler(OnMRUParentPopup);
            LoadMRU();
            menuItemMRU.Enabled = mruList.Count > 0;
        }

        /// <summary>
        /// Puts the file at the top of the list; an entry already listed moves up.
        /// </summary>
        public void Add(string file)
        {
            if (string.IsNullOrEmpty(file))
            {
                return;
            }
            // Removing first moves a path already listed to the top instead of listing it twice.
            // With ten entries plus a new path, the eleventh, oldest entry is dropped.
            Remove(file);
            mruList.Insert(0, file);
            while (mruList.Count > maxNumberOfFiles)
            {
                mruList.RemoveAt(mruList.Count - 1);
            }
            if (menuItemMRU != null)
            {
                menuItemMRU.Enabled = true;
            }
        }

        public void Remove(string file)
        {
            // Ordinal and case-insensitive, so "c:\jobs\a.mcd" and "C:\Jobs\A.mcd" are one entry,
            // and every match is removed.
            mruList.RemoveAll(f => string.Compare(f, file, StringComparison.OrdinalIgnoreCase) == 0);
            if (menuItemMRU != null)
            {
                menuItemMRU.Enabled = mruList.Count > 0;
            }
        }

        public ArrayList GetMRUList()
        {
            // A copy, so callers cannot change the list through it.
            return new ArrayList(mruList);
        }

        private void OnMRUParentPopup(object sender, EventArgs e)
        {
            // Rebuilt each time the parent opens, so changes made since the last showing appear.
            menuItemMRU.DropDownItems.Clear();
            menuItemMRU.Enabled = mruList.Count > 0;
            for (int i = 0; i < mruList.Count; i++)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(GetDisplayName(mruList[i], i));
                // The Tag keeps the full path, since the shown text may be shortened.
                item.Tag = mruList[i];
                item.Click += new EventHandler(OnMRUClicked);
                menuItemMRU.DropDownItems.Add(item);
            }
        }

        private void OnMRUClicked(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item != null && item.Tag != null && MruOpenEvent != null)
            {
                MruOpenEvent(ownerForm, new MRU_FileOpenEventArgs(item.Tag.ToString()));
            }
        }

        /// <summary>
        /// "1 C:\Jobs\4720.mcd"; a long path keeps its start and its file name.
        /// </summary>
        private static string GetDisplayName(string fullName, int index)
        {
            string name = fullName;
            if (name.Length > maxDisplayLength)
            {
                string file = Path.GetFileName(name);
                // For a 60-character path ending in "4720.mcd" (8 characters), keep = max(3, 40 -
                // 8 - 4) = 28, giving 28 + 4 + 8 = 40 characters. A file name longer than 33
                // characters keeps only 3, and the text then exceeds 40.
                int keep = Math.Max(3, maxDisplayLength - file.Length - 4);
                name = name.Substring(0, Math.Min(keep, name.Length)) + "...\\" + file;
            }
            // The & makes the first digit the menu mnemonic. Entries are numbered from 1, so the
            // tenth reads "&10".
            return string.Format("&{0} {1}", index + 1, name);
        }

        private void LoadMRU()
        {
            mruList.Clear();
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(registryPath))
                {
                    if (key != null)
                    {
                        // Missing or empty values are skipped, so gaps close up: File1 and File3
                        // alone load as two entries.
                        for (int i = 0; i < maxNumberOfFiles; i++)
                        {
                            string file = key.GetValue("File" + (i + 1).ToString()) as string;
                            if (!string.IsNullOrEmpty(file))
                            {
                                mruList.Add(file);
                            }
                        }
                    }
                }
            }
            catch
            {
                // no list is kept when the registry cannot be read
            }
        }

        public void SaveMRU()
        {
            if (string.IsNullOrEmpty(registryPath))
            {
                return;
            }
            try
            {
                // The key is deleted first so that values past the current count, left from a
                // longer list, do not survive. Passing false means a missing key is not an error.
                Registry.CurrentUser.DeleteSubKey(registryPath, false);
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registryPath))
                {
                    for (int i = 0; i < mruList.Count; i++)
                    {
                        key.SetValue("File" + (i + 1).ToString(), mruList[i]);
                    }
                }
            }
            catch
            {
                // the list is not saved when the registry cannot be written
            }
        }
    }
}
