/*
 * Keeps copies of menu drawing content for a fixed set of menu names. A menu's entities can be
 * copied out of the MCDManager once and later copied back in. Copying in happens only for cachable
 * names that are not yet cached. Copying out resets entity IDs afterwards, and ClearAll disposes
 * every cached entry.
 */
using System;
using System.Collections.Generic;

namespace DrawTools
{
    public class DgsMenuManager
    {
        private App.AppManager App;

        /// <summary>
        /// IsCachable matches these names case-insensitively, but the dictionary below uses default
        /// case-sensitive keys. A menu is therefore found only under the exact spelling it was
        /// stored with.
        /// </summary>
        string[] validMenus = { "Menu.100", "Menu.102", "Menu.200", "Menu.201", "Menu.202", "Menu.203", "Menu.221", "Menu.222", "Menu.223" };

        private Dictionary<string, File_MCD.MCD_Data> menus = new Dictionary<string, File_MCD.MCD_Data>();
        public DgsMenuManager(App.AppManager appin)
        {
            App = appin;
        }

        public bool IsCachable(string menu)
        {
            foreach (string s in validMenus)
            {
                if (String.Compare(s, menu, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }
            return false;
        }

        public bool IsInCache(string menu)
        {
            if (!IsCachable(menu)) return false;

            return menus.ContainsKey(menu);
        }

        public void CopyMcdToCache(string menu, MCDManager McdMng)
        {
            if (!IsCachable(menu)) return;
            if (IsInCache(menu)) return;


            // A separate MCD object, built from the app settings, holds the cached entities.
            File_MCD.MCD cachedMCD = new File_MCD.MCD(App.PgmSet, false, false);
            cachedMCD.CopyEntities(McdMng.GetMcd());

            menus.Add(menu, cachedMCD);
        }

        public void GetMcdFromCache(string menu, MCDManager McdMng)
        {
            if (!IsInCache(menu)) return;

            McdMng.GetMcd().CopyEntities(menus[menu]);
            McdMng.GetMcd().ResetIDs();
        }
        public void ClearAll()
        {
            // Each pass takes the first key, disposes its data and removes it. Removal happens
            // outside the enumeration because a dictionary cannot be changed while its keys are
            // being enumerated.
            while (true)
            {
                if (menus.Count == 0) break;
                string rm = "";
                foreach (string s in menus.Keys)
                {
                    rm = s;
                    break;
                }

                if (String.IsNullOrEmpty(rm)) continue;
                if (menus.ContainsKey(rm))
                {
                    menus[rm].Dispose();
                    menus.Remove(rm);
                }
            }
        }
    }
}
