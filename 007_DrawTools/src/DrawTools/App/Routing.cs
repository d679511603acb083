using System;
using System.Collections.Generic;
using System.Collections;
using System.Resources;
using System.Runtime.InteropServices;
using Base;

namespace DrawTools.App
{
    /// <summary>
    /// Used when you wish to route some language into a data set
    /// </summary>
    [ComVisible(false)]
    public class Routing : IDisposable
    {

        /// <summary>
        /// A command ending in this suffix is the "hold" form of its base command, for example
        /// "Line.Hold" for "Line".
        /// </summary>
        public static string COMMAND_HOLD_SUFFIX = ".Hold";

        /// <summary>
        /// Removes the hold suffix when present; a command without it is returned as it is.
        /// </summary>
        public static string GetBaseCommand(string command)
        {
            return Utility.RemoveSuffix(command, COMMAND_HOLD_SUFFIX);
        }

        public static string GetFullCommand(string command, bool hold)
        {
            return hold ? command + COMMAND_HOLD_SUFFIX : command;
        }

        #region Routing
        /// <summary>
        /// Calling this with the matching key, compared case-insensitively, releases the lock as a
        /// side effect, so the call that unlocks itself reports false.
        /// </summary>
        public bool IsLocked(string key)
        {
            if (IsLockedFlag && string.Compare(key, lockUnlockKey, StringComparison.OrdinalIgnoreCase) == 0)
            {
                IsLockedFlag = false;
                lockUnlockKey = "";
            }
            return IsLockedFlag;
        }
        /// <summary>
        /// Only the same key passed to IsLocked later releases the lock; Clear also releases it.
        /// </summary>
        public void Lock(string key)
        {
            IsLockedFlag = true;
            lockUnlockKey = key;
        }
        #endregion



        private bool IsLockedFlag;

        private string lockUnlockKey = "";

        /// <summary>
        /// "Now" holds function to data for immediate routing; "later" holds the item to route to
        /// once that one completes.
        /// </summary>
        private SortedList<string, string> routingNowDictionary = new SortedList<string, string>();

        private SortedList<string, string> routingLaterDictionary = new SortedList<string, string>();


        public SortedList<string, string> RolesItems = new SortedList<string, string>();

        public SortedList<string, string> AliasItems = new SortedList<string, string>();

        

        /// <summary>
        /// Returns last function routed by Add method
        /// </summary>
        public string Command = "";
        /// <summary>
        /// Holds the last func passed to the four-argument Add; unlike Command, Clear does not
        /// reset it.
        /// </summary>
        public string CommandPrior = "";

        /// <summary>
        /// The default constructor
        /// </summary>
        public Routing()
        {
           
        }

        /// <summary>
        /// The dispose method
        /// </summary>
        public void Dispose()
        {
            Clear();
        }

        /// <summary>
        /// Clears all items
        /// </summary>
        public void Clear()
        {
            IsLockedFlag = false;
            lockUnlockKey = "";
            routingNowDictionary.Clear();
            routingLaterDictionary.Clear();
            Command = "";
        }

        /// <summary>
        /// Adds two pair key values.
        /// First item is routed now second is stored in a return list
        /// </summary>
        /// <param name="func">Function now</param>
        /// <param name="data">Data routed now</param>
        /// <param name="returnData">Function in future</param>
        public virtual void Add(string func, string data, string returnData)
        {
            Add(func, data, returnData, true);
        }

        /// <summary>
        /// Adds two pair key values.
        /// First item is routed now second is stored in a return list
        /// </summary>
        /// <param name="func">Function now</param>
        /// <param name="data">Data routed now</param>
        /// <param name="returnData">Function in future</param>
        /// <param name="clearFirst">Clear all items first unless locked</param>
        public virtual void Add(string func, string data, string returnData, bool clearFirst)
        {
            // Clearing happens only when not locked; a locked router keeps its routes across Adds.
            if (!IsLocked(func))
            {
                if (clearFirst) Clear();
            }
            CommandPrior = func;
            Command = func;
            // Without data, the return is keyed by func; with data, it is keyed by the data, so
            // the follow-up fires after the routed item.
            if (string.IsNullOrEmpty(data))
            {
                if (!string.IsNullOrEmpty(returnData)) AddReturn(func, returnData);
            }
            else
            {
                Add(func, data);
                if (!string.IsNullOrEmpty(returnData)) AddReturn(data, returnData);
            }
        }

        /// <summary>
        /// Stores an item for immediate routing
        /// </summary>
        /// <param name="func">Function now</param>
        /// <param name="data">Data routed now</param>
        public virtual void Add(string func, string data)
        {
            // Adding an existing key overwrites its data, so each function has at most one pending
            // route.
            Command = func;
            if (routingNowDictionary.ContainsKey(func))
            {
                routingNowDictionary[func] = data;
                return;
            }
            else
            {
                routingNowDictionary.Add(func, data);
                return;
            }
        }




        /// <summary>
        /// Stores an item for routing after first has completed
        /// </summary>
        /// <param name="func">Function routed from</param>
        /// <param name="data">Function in future</param>
        public virtual void AddReturn(string func, string data)
        {
            if (routingLaterDictionary.ContainsKey(func))
            {
                    routingLaterDictionary[func] = data;
                    return;
                }
                else
                {
                    routingLaterDictionary.Add(func, data);
                    return;
                }
            }

        /// <summary>
        /// Clears the next Command
        /// </summary>
        /// <param name="cmd">Command to clear</param>
        public void ClearOneTimeUseCommand(string cmd)
        {
            // Removes a route once it has been used so that it does not fire again.
            if (routingNowDictionary.ContainsKey(cmd))
            {
                routingNowDictionary.Remove(cmd);
            }

        }

        /// <summary>
        /// Returns the routed text for the last pushed item
        /// </summary>
        /// <returns>Routed text</returns>
        public virtual  string Get()
        {
            return Get(Command);
        }

        /// <summary>
        /// The suffix argument is not used; the hold suffix is looked up and put back around the
        /// base command. "Line.Hold" routed to "Draw" gives "Draw.Hold".
        /// </summary>
        public virtual string GetWithSuffix(string key, string suffix)
        {
            // need to apply suffix to value
            // if neccessary
            string baseCmd = GetBaseCommand(key);
            return baseCmd.Length < key.Length ? Get(baseCmd) + COMMAND_HOLD_SUFFIX : Get(baseCmd);
        }

        /// <summary>
        /// Returns the routed text
        /// </summary>
        /// <param name="key">Control ID or Action name used to route from</param>
        /// <returns>Routed text</returns>
        public virtual string Get(string key)
        {
            // Lookup order is immediate routes, then roles, then the key itself, so an unknown key
            // routes to itself and never to null.
            if (routingNowDictionary.ContainsKey(key)) return routingNowDictionary[key];
            if (RolesItems.ContainsKey(key)) return RolesItems[key];
            return key;

        }

        /// <summary>
        /// Returns an alias or null
        /// </summary>
        /// <param name="key">Control ID or Action name used to route from</param>
        /// <returns>Routed text</returns>
        public virtual string GetAlias(string key)
        {
            if (AliasItems.ContainsKey(key)) return AliasItems[key];
            return null;
        }

        /// <summary>
        /// Returns true if a return value exists for the action
        /// </summary>
        /// <param name="key">Control ID or Action name used to route from</param>
        public virtual bool IsReturn(string key)
        {
            return routingLaterDictionary.ContainsKey(key);
        }

        /// <summary>
        /// Returns the routed text in the future
        /// </summary>
        /// <param name="key">Control ID or Action name used to route from</param>
        /// <returns>Routed text</returns>
        public virtual string GetReturn(string key)
        {
            // A missing return gives an empty string, not null; use IsReturn to tell an empty
            // value from a missing one.
            if (routingLaterDictionary.ContainsKey(key)) return routingLaterDictionary[key];
            return "";
        }
    }
}
