using System;
using System.Collections.Generic;
using Microsoft.Win32;
using ResourcesBase;

namespace Tests.Settings
{
    /// <summary>
    /// Copies the values of the company key that holds the program's settings (Mono keeps the registry
    /// under ~/.mono/registry) with its subkeys, and on Dispose puts them back (or removes the key when
    /// there was none).
    /// </summary>
    internal sealed class RegistryBackup : IDisposable
    {
        private readonly string path = @"Software\" + PDN_Resources.GetString("Application.CompanyName");
        private readonly List<Tuple<string, string, object>> values = new List<Tuple<string, string, object>>();

        public RegistryBackup()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
            {
                if (key != null)
                    Read(key, path);
            }
        }

        private void Read(RegistryKey key, string keyPath)
        {
            values.Add(Tuple.Create(keyPath, (string)null, (object)null));
            foreach (string name in key.GetValueNames())
                values.Add(Tuple.Create(keyPath, name, key.GetValue(name)));
            foreach (string sub in key.GetSubKeyNames())
            {
                using (RegistryKey subKey = key.OpenSubKey(sub))
                    Read(subKey, keyPath + @"\" + sub);
            }
        }

        // Mono's DeleteSubKeyTree refuses keys whose children have children, so the tree goes leaf first.
        private static void DeleteTree(RegistryKey parent, string name)
        {
            using (RegistryKey key = parent.OpenSubKey(name, true))
            {
                if (key == null)
                    return;
                foreach (string sub in key.GetSubKeyNames())
                    DeleteTree(key, sub);
            }
            parent.DeleteSubKey(name, false);
        }

        public void Dispose()
        {
            DeleteTree(Registry.CurrentUser, path);
            foreach (Tuple<string, string, object> value in values)
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(value.Item1))
                {
                    if (value.Item2 != null)
                        key.SetValue(value.Item2, value.Item3);
                }
            }
        }
    }
}
