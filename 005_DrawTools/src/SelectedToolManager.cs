/*
 * Tracks which drawn entities are selected, as a map from entity id to the tool key that selected
 * them. Callers add, swap or query entries by id or key. Clearing a key overwrites its value with
 * the literal string "null" and keeps the entry, while the Remove methods delete entries outright.
 * A menu change wipes the map, while a redraw within the same menu raises ResetKeys until
 * SetAfterDrawUpdate lowers it, so SetNewMenuDefaults comes before the draw and SetAfterDrawUpdate
 * after it.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CommonSettings;
using DrawTools.App;
using JaltaRa;

namespace DrawTools
{
    public class SelectedToolManager : IDisposable
    {
        private bool disposed;
        private readonly AppManager App;
        private CurrentSettings pgmset;
        private bool ResetSelectedKeys;
        private int ticker;
        /// <summary>
        /// Entity id to tool key; a value of "null" marks an entry whose key was cleared but whose
        /// id is still held.
        /// </summary>
        private readonly ToolSelectedConcurrentDictionary SelectedEntityIDs = new ToolSelectedConcurrentDictionary();
        public ToolSelectedConcurrentDictionary ClearedEntityIDs = new ToolSelectedConcurrentDictionary();
        private int TickerStart = 2;
        /// <summary>
        /// Allow selection by double clicking without consideration of hmargin
        /// </summary>
        public long SkipSelectionTestId = -1;

        public SelectedToolManager(AppManager Appin)
        {
            App = Appin;
            pgmset = Appin.PgmSet;
        }

        /// <summary>
        /// The number of IDs currently selected
        /// </summary>
        public int Count
        {
            get
            {
                return SelectedEntityIDs.Count;
            }
        }

        /// <summary>
        /// If tool keys are changed within an entity type then we must update secondary screens (i.e. the Example adjusts the surveyed vertex etc)
        /// </summary>
        public bool ResetKeys
        {
            get
            {
                return ResetSelectedKeys;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs Close only on the first disposing call; the flag is set either way, so later calls
        /// do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // If disposing equals true, dispose all managed 
                // and unmanaged resources.
                if (disposing)
                {
                    // Release managed resources.
                    Close();
                }

            }
            disposed = true;
        }

        /// <summary>
        /// Clear the IDs
        /// </summary>
        public void Close()
        {
            Clear();
        }

        /// <summary>
        /// used for selection display features, resets all elements
        /// </summary>
        public void Clear()
        {
            Clear(false);
        }

        /// <summary>
        /// Currently not used (Used to be a test mode for consecutive items)
        /// </summary>
        /// <param name="flag1">Currently not used</param>
        public void Clear(bool flag1)
        {

        }

        /// <summary>
        /// When changeOfMenu is true the map is emptied; otherwise, if anything is selected,
        /// ResetKeys is raised so secondary screens refresh, and it stays raised until
        /// SetAfterDrawUpdate.
        /// </summary>
        public void SetNewMenuDefaults(bool changeOfMenu)
        {
            if (changeOfMenu)
            {
                SelectedEntityIDs.Clear();
            }
            else
            {
                if (SelectedEntityIDs.Count > 0)
                {
                    ResetSelectedKeys = true;
                }
            }
        }

        public void SetAfterDrawUpdate()
        {
            ResetSelectedKeys = false;
        }

        /// <summary>
        /// Clear if tool drawn with selection keys and then redrawn with different key
        /// </summary>
        /// <param name="id"></param>
        /// <param name="toolKey"></param>
        public void ResetSelectedToolID(long id, string toolKey)
        {
            // Moves toolKey onto id: other entries holding the same key are removed, then id is
            // added or overwritten. If id already holds the key the method returns at once, but
            // entries with that key met earlier in the scan are already gone. If no entry holds
            // the key, nothing changes, so this only swaps an existing selection.
            bool resetId = false;
            long[] ids = SelectedEntityIDs.ToKeysArray();
            foreach (long id1 in ids)
            {
                string key = SelectedEntityIDs[id1];
                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }
                if (toolKey == key)
                {
                    resetId = true;
                    if (id == id1)
                    {
                        return;
                    }
                    SelectedEntityIDs.RemoveAt(id1);
                }
            }
            if (resetId)
            {
                AddSelectedTool(id, toolKey);
            }
        }

        public void AddSelectedTool(long id, string toolKey)
        {
            // Id 0 is never stored; an existing id has its key overwritten, so each id holds at
            // most one key.
            if (id == 0)
            {
                return;
            }
            if (!SelectedEntityIDs.ContainsKey(id))
            {
                SelectedEntityIDs.Add(id, toolKey);
            }
            else
            {
                SelectedEntityIDs[id] = toolKey;
            }
        }

        public bool IsKeySelected(string key)
        {
            return SelectedEntityIDs.IsKeySelected(key);
        }

        public bool IsIDSelected(long id, string key)
        {
            // An id of -1 is never reported as selected.
            if (id == -1)
            {
                return false;
            }
            bool result = false;
            long[] ids = SelectedEntityIDs.ToKeysArray();
            foreach (long id1 in ids)
            {
                string key1 = SelectedEntityIDs[id1];
                if (string.IsNullOrEmpty(key1))
                {
                    continue;
                }
                // An id match counts only when its value is a real key, not the "null" marker;
                // failing that, any entry holding the requested key makes the answer true,
                // whatever its id. Example: with {4:"null", 6:"Cut"}, IsIDSelected(4, "Cut") is
                // true through entry 6.
                if (id == id1 && key1 != "null")
                {
                    return true;
                }
                if (key1 == key)
                {
                    return true;
                }
            }
            return result;
        }

        /// <summary>
        /// Called when a zoom has occured after selection
        /// </summary>
        /// <param name="id">The ID of the tool</param>
        /// <param name="selected">Were we checking if selected or not</param>
        /// <param name="newSelect">Returns if selected / notSelect</param>
        /// <returns>True if possible change of status, false if not</returns>
        public bool SetSelectionNow(long id, bool selected, ref bool newSelect)
        {
            // Checking an entity not yet selected: it becomes selected only if its id holds a real
            // key; an absent id, an empty value or an exact "null" returns false and leaves
            // newSelect untouched.
            if (!selected)
            {
                if (SelectedEntityIDs.ContainsKey(id))
                {
                    string SelectKey = SelectedEntityIDs[id];
                    if (string.IsNullOrEmpty(SelectKey))
                    {
                        return false;
                    }
                    if (SelectKey == "null")
                    {
                        return false;
                    }
                    newSelect = true;
                    return true;
                }
            }
            else
            {
                // Checking a selected entity: a match with SkipSelectionTestId keeps it selected;
                // an absent id or a "null" value in any letter case deselects it; otherwise false
                // is returned and newSelect is left untouched.
                if (SkipSelectionTestId == id)
                {
                    newSelect = true;
                    return true;
                }
                if (!SelectedEntityIDs.ContainsKey(id))
                {
                    newSelect = false;
                    return true;
                }
                if (string.Compare(SelectedEntityIDs[id], "null", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    newSelect = false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Usually called by zoomch
        /// </summary>
        public void ClearAllToolKeys()
        {
            if (SelectedEntityIDs.Count > 0)
            {
                SelectedEntityIDs.Clear();
            }
        }

        public void ClearSelectedToolKey(ArrayList keys)
        {
            if (keys != null && keys.Count > 0)
            {
                // The foreach casts each element to string, so a non-string element throws
                // InvalidCastException.
                foreach (string s in keys)
                {
                    ClearSelectedToolKey(s);
                }
            }
        }

        /// <summary>
        /// Called after a tool movement where the entity keys have been re-established so the tool key needs to be re-activated
        /// </summary>
        /// <param name="key"></param>
        public void ClearSelectedToolKey(string key)
        {
            ClearSelectedToolKey(key, false);
        }

        public void ClearSelectedToolKey(string key, bool wildcard)
        {
            // A null or empty key does nothing.
            if (!string.IsNullOrEmpty(key))
            {
                if (wildcard)
                {
                    // Wildcard mode marks every entry whose key starts with key as "null"; the ids
                    // are gathered first and overwritten after the scan.
                    List<long> clearIDs = new List<long>();
                    long[] ContainsNames = SelectedEntityIDs.ToKeysArray();
                    foreach (long id1 in ContainsNames)
                    {
                        string key1 = SelectedEntityIDs[id1];
                        if (string.IsNullOrEmpty(key1))
                        {
                            continue;
                        }
                        if (key1.StartsWith(key))
                        {
                            clearIDs.Add(id1);
                        }
                    }
                    foreach (long id1 in clearIDs)
                    {
                        SelectedEntityIDs[id1] = "null";
                    }
                    ticker = TickerStart;
                }
                else
                {
                    // Exact mode marks only the first entry whose key matches and then stops.
                    long[] ContainsNames = SelectedEntityIDs.ToKeysArray();
                    foreach (long id1 in ContainsNames)
                    {
                        string key1 = SelectedEntityIDs[id1];
                        if (string.IsNullOrEmpty(key1))
                        {
                            continue;
                        }
                        if (key1 == key)
                        {
                            ticker = TickerStart;
                            SelectedEntityIDs[id1] = "null";
                            return;
                        }
                    }
                }
            }
        }

        public void RemoveSelectedToolKey(long id, string key)
        {
            bool contains = false;
            // A '*' makes the key a prefix: everything before the first '*' is kept. Example:
            // "Cut.*" becomes "Cut.", while a bare "*" becomes empty and nothing is removed.
            if (key.Contains("*"))
            {
                contains = true;
                key = key.Substring(0, key.IndexOf('*'));
            }
            // Each pass removes at most one entry; in prefix mode passes repeat until a scan finds
            // nothing, otherwise the loop ends after one pass.
            while (!string.IsNullOrEmpty(key))
            {
                long checkID = -1;
                long[] idsk = SelectedEntityIDs.ToKeysArray();
                foreach (long id1 in idsk)
                {
                    // An id of 0 ends the scan, so entries after it in the key array are not
                    // examined in that pass.
                    if (id1 == 0)
                    {
                        break;
                    }
                    string key1 = SelectedEntityIDs[id1];
                    if (string.IsNullOrEmpty(key1))
                    {
                        continue;
                    }
                    if (contains)
                    {
                        // Prefix mode also removes entries marked "null". Example: {3:"Cut.1",
                        // 4:"null", 9:"Mill"} with "Cut.*" removes 3, then 4, and keeps 9 unless
                        // the id argument is 9.
                        if (key1.StartsWith(key) || key1 == "null")
                        {
                            checkID = id1;
                            break;
                        }
                    }
                    // In either mode an entry is also removed when its id equals id or its key
                    // equals key exactly.
                    if (id == id1 || key1 == key)
                    {
                        checkID = id1;
                        break;
                    }
                }
                // checkID stays -1 when no entry matched, which ends the loop.
                if (checkID > -1)
                {
                    SelectedEntityIDs.RemoveAt(checkID);
                    if (contains)
                    {
                        continue;
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Removes only the first entry whose key equals key exactly; a null or empty key does
        /// nothing.
        /// </summary>
        public void RemoveSelectedToolKey(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                long checkID = -1;
                long[] idsk = SelectedEntityIDs.ToKeysArray();
                foreach (long id1 in idsk)
                {
                    string key1 = SelectedEntityIDs[id1];
                    if (string.IsNullOrEmpty(key1))
                    {
                        continue;
                    }
                    if (key1 == key)
                    {
                        checkID = id1;
                        break;
                    }
                }
                if (checkID > -1)
                {
                    SelectedEntityIDs.RemoveAt(checkID);
                }
            }
        }
    }
}
