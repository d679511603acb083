/*
 * Maps command names to the command that should actually run and to a follow-up command for
 * afterwards. Add records the current command in Command, stores an immediate route in one sorted
 * list and a return route in another, and normally clears both first. Get resolves a key through
 * the immediate routes, then RolesItems, and otherwise returns the key unchanged. After Lock, Add
 * calls keep the existing routes until Add or IsLocked is called with the matching key. Names that
 * carry the hold suffix are resolved on their base name and get the suffix back.
 */
using System;
using System.Collections.Generic;

namespace DrawTools.App
{
	public class Routing : IDisposable
	{
        public static string GetBaseCommand(string command)
        {
            return Utility.RemoveSuffix(command, COMMAND_HOLD_SUFFIX);
        }

        /// <summary>
        /// Appends the hold suffix only when hold is true; ("Line", true) gives "Line.Hold".
        /// </summary>
        public static string GetFullCommand(string command, bool hold)
        {
            if (hold == false)
            {
                return command;
            }
            else
            {
                return command + COMMAND_HOLD_SUFFIX;
            }
        }


        /// <summary>
        /// This field is static and writable, so changing it changes how every Routing builds and
        /// splits command names, including keys already stored with the old suffix.
        /// </summary>
        public static string COMMAND_HOLD_SUFFIX = ".Hold";

        /// <summary>
        /// Immediate routes, mapping a command to the command it is redirected to; Get reads them
        /// first.
        /// </summary>
        SortedList<string, string> routingNowDictionary = new SortedList<string, string>();
        /// <summary>
        /// Return routes, mapping a command to the one that follows it; IsReturn and GetReturn read
        /// them.
        /// </summary>
        SortedList<string, string> routingLaterDictionary = new SortedList<string, string>();

        private bool IsLockedFlag = false;

        public SortedList<string, string> RolesItems = new SortedList<string, string>();
        public SortedList<string, string> AliasItems = new SortedList<string, string>();

        public string Command = "";
        public string CommandPrior = "";

        private string lockUnlockKey = "";

        public Routing()
        {
        }

        public void Dispose()
        {
            Clear();
        }

        /// <summary>
        /// This check has a side effect. When the object is locked and key equals lockUnlockKey
        /// (ignoring case), the lock is released and false is returned. Any other key while locked
        /// returns true and leaves the lock in place.
        /// </summary>
        public bool IsLocked(string key)
        {
            if (IsLockedFlag == true)
            {
                if (string.Compare(key, lockUnlockKey, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    IsLockedFlag = false;
                    lockUnlockKey = "";
                }
            }

            return IsLockedFlag;
        }
        public void Lock(string key)
        {
            IsLockedFlag = true;
            lockUnlockKey = key;
        }

        /// <summary>
        /// Resets the lock, both route lists and Command. CommandPrior, RolesItems and AliasItems
        /// are left untouched.
        /// </summary>
        public void Clear()
        {
            IsLockedFlag = false;
            lockUnlockKey = "";
            routingNowDictionary.Clear();
            routingLaterDictionary.Clear();
            Command = "";
        }

        public virtual void Add(string func, string data, string returnData)
        {
            Add(func, data, returnData, true);
        }

        /// <summary>
        /// While locked with a different key, existing routes are kept even when clearFirst is
        /// true. When data is set, the return route is keyed by data: Add("A","B","C") stores A to
        /// B now and B to C later. When data is empty, it stores A to C later.
        /// </summary>
        public virtual void Add(string func, string data, string returnData, bool clearFirst)
        {
            if (!IsLocked(func))
            {
                if (clearFirst == true)
                {
                    Clear();
                }
            }

            CommandPrior = func;
            Command = func;
            if (string.IsNullOrEmpty(data))
            {
                if (!string.IsNullOrEmpty(returnData))
                {
                    AddReturn(func, returnData);
                }
            }
            else
            {
                Add(func, data);
                if (!string.IsNullOrEmpty(returnData))
                {
                    AddReturn(data, returnData);
                }
            }
        }

        /// <summary>
        /// Overwrites an existing route for func instead of calling SortedList.Add, which throws on
        /// a duplicate key.
        /// </summary>
        public virtual void Add(string func, string data)
        {
            Command = func;
            if (routingNowDictionary.ContainsKey(func))
            {
                routingNowDictionary[func] = data;
            }
            else
            {
                routingNowDictionary.Add(func, data);
            }
        }

        public virtual void AddReturn(string func, string data)
        {
            if (routingLaterDictionary.ContainsKey(func))
            {
                routingLaterDictionary[func] = data;
            }
            else
            {
                routingLaterDictionary.Add(func, data);
            }
        }

        /// <summary>
        /// Once the route is removed, Get for that command falls back to RolesItems or to the
        /// command itself.
        /// </summary>
        public void ClearOneTimeUseCommand(string cmd)
        {
            if (routingNowDictionary.ContainsKey(cmd))
            {
                routingNowDictionary.Remove(cmd);
            }
        }

        public virtual string Get()
        {
            return Get(Command);
        }

        /// <summary>
        /// A shorter result from GetBaseCommand means the key carried the hold suffix, so the base
        /// is resolved and the suffix is put back. With "Line" routed to "Arc", "Line.Hold" gives
        /// "Arc.Hold".
        /// </summary>
        public virtual string GetWithSuffix(string key, string suffix)
        {
            string baseCmd = Routing.GetBaseCommand(key);

            if (baseCmd.Length < key.Length)
            {
                return (Get(baseCmd) + Routing.COMMAND_HOLD_SUFFIX);
            }
            else
            {
                return Get(baseCmd);
            }
        }

        /// <summary>
        /// Immediate routes win over RolesItems, and an unknown key resolves to itself, so this
        /// never returns null.
        /// </summary>
        public virtual string Get(string key)
        {
            if (routingNowDictionary.ContainsKey(key))
            {
                return routingNowDictionary[key];
            }
            else if (RolesItems.ContainsKey(key))
            {
                return RolesItems[key];
            }
            return key;
        }

        /// <summary>
        /// A missing alias gives null, whereas GetReturn gives an empty string for a missing key.
        /// </summary>
        public virtual string GetAlias(string key)
        {
            if (AliasItems.ContainsKey(key))
            {
                return AliasItems[key];
            }
            return null;
        }

        public virtual bool IsReturn(string key)
        {
            return (routingLaterDictionary.ContainsKey(key) == true);
        }

        public virtual string GetReturn(string key)
        {
            if (routingLaterDictionary.ContainsKey(key))
            {
                return routingLaterDictionary[key];
            }
            return "";
        }
    }
}
