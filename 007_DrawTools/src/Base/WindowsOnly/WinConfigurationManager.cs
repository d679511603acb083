/*
 * Keeps named configuration groups in the Windows registry, under Software\company\product or just
 * Software\company in either the local machine or the current user hive. Each public method first
 * calls openBaseKey, works on the group's subkey at keyPath, then closes baseKey. Initial loads
 * the group's registry values into extras, SaveGroup writes them back, and DeleteAll removes the
 * group's whole subtree. When file-system storage is chosen, the registry steps are skipped.
 */
using ResourcesBase;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Base.WindowsOnly
{
    [ComVisible(false)]
    public class WinConfigurationManager: ConfigurationManager
    {
        /// <summary>
        /// Set by openBaseKey and closed by the method that called it, so it is only usable within
        /// that one call.
        /// </summary>
        RegistryKey baseKey=null;
        public WinConfigurationManager(string groupName) : base(groupName) { }
        public WinConfigurationManager(string groupName,string basename) : base(groupName,basename) { }

        protected override bool openBaseKey()
        {
            base.openBaseKey();
            // In file-system mode this reports success without touching baseKey, so callers also
            // check UseRegistry before using it.
            if (UseFileSystem)
                return true;
            string mykeypath = "";
            // With current set, groups live under the product key; otherwise they sit directly
            // under the company key.
            if (current)
                mykeypath = @"Software\" + PDN_Resources.GetString("Application.CompanyName") + @"\" + 
                    PDN_Resources.GetString("Application.ProductName");
            else
                mykeypath = @"Software\" + PDN_Resources.GetString("Application.CompanyName");
            // Any base name other than "LocalMachine" uses the current user hive.
            if(theBaseName == "LocalMachine")
                try
                {
                    baseKey = Registry.LocalMachine.OpenSubKey(mykeypath, readWrite);
                    if (baseKey == null)
                        baseKey = Registry.LocalMachine.CreateSubKey(mykeypath);
                }
                catch
                {
                    try
                    {
                        // If opening for write or creating the key throws, for example for lack of
                        // permission, readWrite is cleared and a read-only open is tried; the flag
                        // stays cleared, so later SaveGroup calls return early.
                        readWrite = false;
                        baseKey = Registry.LocalMachine.OpenSubKey(mykeypath, readWrite);
                    }
                    catch
                    {
                        baseKey = null;
                    }
                }
            else
                try
                {
                    baseKey = Registry.CurrentUser.OpenSubKey(mykeypath, readWrite);
                    if (baseKey == null)
                        baseKey = Registry.CurrentUser.CreateSubKey(mykeypath);
                }
                catch
                {
                    try
                    {
                        readWrite = false;
                        baseKey = Registry.CurrentUser.OpenSubKey(mykeypath, readWrite);
                    }
                    catch
                    {
                        baseKey = null;
                    }
                }
            return baseKey != null;
        }

        public override void DeleteAll()
        {
            base.DeleteAll();
            if (openBaseKey() && UseRegistry)
            {
                // Checked first because DeleteSubKeyTree throws when the subkey does not exist.
                if (baseKey.OpenSubKey(keyPath) != null)
                    baseKey.DeleteSubKeyTree(keyPath);
                baseKey.Close();
            }
        }

        public override void Initial(string groupName, string basename)
        {
            base.Initial(groupName, basename);
            if (!openBaseKey())
                return;
            if (UseRegistry)
            {
                RegistryKey sk1 = baseKey.OpenSubKey(keyPath);
                if (sk1 == null)
                {
                    groupFound = false;
                }
                else
                {
                    groupFound = true;

                    string[] names = sk1.GetValueNames();
                    foreach (string name in names)
                    {
                        Object o = sk1.GetValue(name);
                        // The "top" value is left out of extras.
                        if (name != "top")
                            extras.Add(name, o);
                    }

                    sk1.Close();
                }
                baseKey.Close();
            }
        }

        public override void SaveGroup()
        {
            if (!readWrite)//f即便更新所属的group，比如加入了最近访问列表中，也不保存。
                return;
            if (openBaseKey() && UseRegistry)
            {
                RegistryKey sk1 = baseKey.OpenSubKey(keyPath, true);
                if (sk1 == null)//如果没创建过的话
                    sk1=baseKey.CreateSubKey(keyPath);
                if (extras != null)
                    foreach (string key in extras.Keys)
                    {
                        // Null entries are skipped because RegistryKey.SetValue throws on a null
                        // value.
                        if (extras[key] != null)
                            sk1.SetValue(key, extras[key]);
                    }
                sk1.Close();
                baseKey.Close();
            }
        }
    }
}
