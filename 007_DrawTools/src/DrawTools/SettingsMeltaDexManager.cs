/*
 * Runs the settings menu screen. For each group of alternative menu items it shows one item,
 * chosen from the stored program settings when the manager is built and from a popped menu key
 * afterwards. ToggleEvent pushes each pressed "Menu." key onto DisplayEvents. ResetDisplay later
 * pops one key per call and either sets ReturnCommand for a navigation key or re-runs the matching
 * Toggle method. Every Toggle method works through HideItem and ShowItem on CurrentEvent, the
 * event that AddEvent creates, so AddEvent has to run before any toggle.
 */
using System;
using JaltaRa;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SettingsMeltaDexManager : TaskManagerBase
    {
        /// <summary>
        /// The base is built as a settings task and the view type is set first. Each Toggle call
        /// below then starts the screen from the stored settings by passing the key of the active
        /// choice, so the other choice is the one offered.
        /// </summary>
        public SettingsMeltaDexManager(string currentSetName, DrawControlManager dcm)
            : base(currentSetName, dcm, DgsTaskType.SettingsTask)
        {
            CurrentViewType = DgsViewType.SettingsView;

            // this adds the first event
            AddEvent(currentSetName, null);

            // These calls must follow AddEvent because every Toggle method writes to CurrentEvent,
            // which AddEvent sets. Example: with showCutPath true, "Menu.300.328" is passed, so
            // item 328 is hidden and 329 shown.
            ToggleCutPath(dcm.DGSDisplay.showCutPath ? "Menu.300.328" : "Menu.300.329");
            ToggleUnits(dcm.PgmSet.DistanceMetric ? "Menu.300.321" : "Menu.300.320");
            // The bool overload is used here, so the two flags come straight from the application
            // and no menu key has to be chosen first.
            ToggleComms(this.App.IsUsingComms, this.App.IsUSB);
            // The decimals key comes from the string manager; if it matches none of the four
            // decimals keys, ToggleDecimals hides all four and shows none.
            ToggleDecimals(dcm.PgmSet.StringMng.GetConsoleUnitDecimalsKey());
            // mainAxis is passed unchanged. ToggleAxis accepts the plane names "XY", "XZ", "YZ"
            // and "ZX" as well as menu keys, and any other value leaves all four axis items
            // hidden.
            ToggleAxis(dcm.DGS.mainAxis);

            // A true hideAxisZ passes "Menu.340.345", which ToggleZAxis answers by showing item
            // 346.
            ToggleZAxis(dcm.DGS.hideAxisZ ? "Menu.340.345" : "Menu.340.346");

            // settings for invert on/off
            ToggleInvertAxis("X", dcm.DGS.invertAxisX ? "Menu.340.352" : "Menu.340.351");
            // Each axis has its own pair of items, so the three calls do not affect each other;
            // for Y, a true invertAxisY passes "Menu.340.354" and item 353 is shown.
            ToggleInvertAxis("Y", dcm.DGS.invertAxisY ? "Menu.340.354" : "Menu.340.353");
            ToggleInvertAxis("Z", dcm.DGS.invertAxisZ ? "Menu.340.356" : "Menu.340.355");
        }

        // This is called when a screen control image was added
        public override void SetControlPositionOrVisible(char variant, DrawImage control, string imageKey)
        {
            // This only ever hides a control: one whose key the current event lists as hidden is
            // made invisible, and otherwise its visibility is left as it was. variant is not
            // consulted, nothing is moved, and with no current event nothing changes.
            if (CurrentEvent != null)
            {
                if (CurrentEvent.IsControlHidden(imageKey))
                {
                    control.Visible = false;
                }
            }
        }

        /// <summary>
        /// When a current event exists, the passed visible flag is ignored and the answer is simply
        /// whether the event does not list the key as hidden; visible is returned unchanged only
        /// when there is no current event.
        /// </summary>
        public override bool IsImageControlVisible(string key, bool visible)
        {
            if (CurrentEvent != null)
            {
                return CurrentEvent.IsControlHidden(key) ? false : true ;
            }

            return visible;
        }

        /// <summary>
        /// Undoes one step by popping the newest key from DisplayEvents. It returns true when the
        /// key is one handled here, and false when the stack is empty or the key is not recognised;
        /// an unrecognised key is still consumed.
        /// </summary>
        public override bool ResetDisplay()
        {
            if (DisplayEvents.Count > 0)
            {
                string lastAction = DisplayEvents.Pop();

                // For "Menu.300.311" the return target depends on ParentMenu: a parent of
                // "Menu.310" goes back to "Menu300", and any other parent goes to "Menu310".
                if (lastAction == "Menu.300.311")
                {
                    if (ParentMenu == "Menu.310")
                    {
                        ReturnCommand = "Menu300";
                    }
                    else
                    {
                        ReturnCommand = "Menu310";
                    }

                    return true;
                }
                else if (lastAction == "Menu.310.282")
                {
                    ReturnCommand = "Menu300";
                    return true;
                }
                else if (lastAction == "Menu.300.320" || lastAction == "Menu.300.321")
                {
                    // Re-applying the popped key restores the item pair it names. ToggleEvent
                    // pushes a decimals key on top of each units key, so one call pops the
                    // decimals key and the following call pops the units key.
                    ToggleUnits(lastAction);
                    return true;
                }
                else if (lastAction == "Menu.300.328" || lastAction == "Menu.300.329")
                {
                    ToggleCutPath(lastAction);
                    return true;
                }
                else if (lastAction == "Menu.300.330"
                    || lastAction == "Menu.300.331"
                    || lastAction == "Menu.300.332")
                {
                    // The string overload maps each of the three keys to a pair of flag values
                    // before updating the items.
                    ToggleComms(lastAction);
                    return true;
                }
                else if (lastAction == "Menu.300.323"
                    || lastAction == "Menu.300.324"
                    || lastAction == "Menu.300.325"
                    || lastAction == "Menu.300.326")
                {
                    ToggleDecimals(lastAction);
                    return true;
                }
                else if (lastAction == "Menu.340.341" || lastAction == "Menu.340.342" || lastAction == "Menu.340.343" || lastAction == "Menu.340.344")
                {
                    ToggleAxis(lastAction);
                    return true;
                }
                else if (lastAction == "Menu.340.345" || lastAction == "Menu.340.346")
                {
                    ToggleZAxis(lastAction);
                    return true;
                }
                else if (lastAction == "Menu.340.351" || lastAction == "Menu.340.352")
                {
                    ToggleInvertAxis("X", lastAction);
                    return true;
                }
                else if (lastAction == "Menu.340.353" || lastAction == "Menu.340.354")
                {
                    ToggleInvertAxis("Y", lastAction);
                    return true;
                }
                else if (lastAction == "Menu.340.355" || lastAction == "Menu.340.356")
                {
                    ToggleInvertAxis("Z", lastAction);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only the "ToggleDecimals" key is handled here: it re-reads the decimals key from the
        /// string manager so the decimals items follow the current setting. value plays no part on
        /// that path, and every other key goes to the base with just the key.
        /// </summary>
        public override void SetData(string key, bool value)
        {
            if (key == "ToggleDecimals")
            {
                ToggleDecimals(this.App.PgmSet.StringMng.GetConsoleUnitDecimalsKey());
            }
            else
            {
                base.SetData(key);
            }
        }

        /// <summary>
        /// Only ids starting with "Menu." are recorded for ResetDisplay; other ids only reach the
        /// unit checks below. The method always returns false.
        /// </summary>
        public override bool ToggleEvent(string controlId)
        {
            if (controlId.StartsWith("Menu."))
            {
                DisplayEvents.Push(controlId);
            }

            // After a units key, a decimals key is pushed on top of it so it is popped first.
            // Example: "Menu.300.320" with DecimalsDistances 3 pushes "Menu.300.326", and any
            // other value pushes "Menu.300.325". For "Menu.300.321", a value of 2 pushes
            // "Menu.300.324" and anything else pushes "Menu.300.323".
            if (controlId == "Menu.300.320")
            {
                DisplayEvents.Push(this.App.PgmSet.GetUnitSettings.DecimalsDistances == 3 ? "Menu.300.326" : "Menu.300.325");
            }
            else if (controlId == "Menu.300.321")
            {
                DisplayEvents.Push(this.App.PgmSet.GetUnitSettings.DecimalsDistances == 2 ? "Menu.300.324" : "Menu.300.323");
            }

            return false;
        }

        /// <summary>
        /// Each call replaces CurrentEvent with a fresh event for controlId and pushes it onto
        /// MenuEvents, so later toggles act only on the newest event; currentPoint is not used.
        /// </summary>
        public override ConsoleMenuEvent AddEvent(string controlId, PointD currentPoint)
        {
            CurrentEvent = new ConsoleMenuEvent(controlId, 1);
            MenuEvents.Push(CurrentEvent);

            return CurrentEvent;
        }
        #region viewify

        /// <summary>
        /// Show the invert choice that wasn't selected (hide the one of set)
        /// </summary>
        /// <param name="command"></param>
        /// <param name="axis">Axis to set</param>
        private void ToggleInvertAxis(string axis, string command)
        {
            // Both items of the axis pair are hidden first, so exactly one ends up visible. For X,
            // the inverted key "Menu.340.352" shows 351 and any other command shows 352. An axis
            // other than "X", "Y" or "Z" changes nothing.
            if (axis == "X")
            {
                CurrentEvent.HideItem(351);
                CurrentEvent.HideItem(352);

                if (command == "Menu.340.352")
                {
                    CurrentEvent.ShowItem(351);
                }
                else
                {
                    CurrentEvent.ShowItem(352);
                }
            }

            if (axis == "Y")
            {
                CurrentEvent.HideItem(353);
                CurrentEvent.HideItem(354);

                if (command == "Menu.340.354")
                {
                    CurrentEvent.ShowItem(353);
                }
                else
                {
                    CurrentEvent.ShowItem(354);
                }
            }

            if (axis == "Z")
            {
                CurrentEvent.HideItem(355);
                CurrentEvent.HideItem(356);

                if (command == "Menu.340.356")
                {
                    CurrentEvent.ShowItem(355);
                }
                else
                {
                    CurrentEvent.ShowItem(356);
                }
            }
        }

        /// <summary>
        /// Show the hide choice that wasn't selected (hide the one of set/reset)
        /// </summary>
        /// <param name="command"></param>
        private void ToggleZAxis(string command)
        {
            // Because both items are hidden first, any command other than "Menu.340.346" ends with
            // item 346 shown.
            CurrentEvent.HideItem(345);
            CurrentEvent.HideItem(346);

            if (command == "Menu.340.346")
            {
                CurrentEvent.ShowItem(345);
            }
            else
            {
                CurrentEvent.ShowItem(346);
            }
        }

        /// <summary>
        /// Show the choice that isn't selected (hide the one of XY or ZX)
        /// </summary>
        /// <param name="command"></param>
        private void ToggleAxis(string command)
        {
            // All four items are hidden, then the one after the selected item is shown, cycling
            // 341 to 342, 342 to 343, 343 to 344 and 344 back to 341. A plane name selects the
            // same step, so "XZ" shows 342. An unmatched command leaves all four hidden.
            CurrentEvent.HideItem(341);
            CurrentEvent.HideItem(342);
            CurrentEvent.HideItem(343);
            CurrentEvent.HideItem(344);

            if (command == "Menu.340.341" || command == "XZ")
            {
                CurrentEvent.ShowItem(342);
            }
            else if (command == "Menu.340.342" || command == "YZ")
            {
                CurrentEvent.ShowItem(343);
            }
            else if (command == "Menu.340.343" || command == "ZX")
            {
                CurrentEvent.ShowItem(344);
            }
            else if (command == "Menu.340.344" || command == "XY")
            {
                CurrentEvent.ShowItem(341);
            }
        }

        /// <summary>
        /// Show the choice that wasn't selected (hide the one of INCH_DECIMALS or INCH_FRACTIONS)
        /// </summary>
        /// <param name="command"></param>
        private void ToggleDecimals(string command)
        {
            // The four items form two pairs, 323/324 and 325/326, and the selected key shows its
            // partner. Example: "Menu.300.326" shows 325. An unmatched command leaves all four
            // hidden.
            CurrentEvent.HideItem(323);
            CurrentEvent.HideItem(324);
            CurrentEvent.HideItem(325);
            CurrentEvent.HideItem(326);

            if (command == "Menu.300.323")
            {
                CurrentEvent.ShowItem(324);
            }
            else if (command == "Menu.300.324")
            {
                CurrentEvent.ShowItem(323);
            }
            else if (command == "Menu.300.325")
            {
                CurrentEvent.ShowItem(326);
            }
            else if (command == "Menu.300.326")
            {
                CurrentEvent.ShowItem(325);
            }
        }

        private void ToggleUnits(string command)
        {
            // Unlike the toggles that hide first, an unmatched command leaves both items as they
            // were.
            if (command == "Menu.300.320")
            {
                CurrentEvent.HideItem(320);
                CurrentEvent.ShowItem(321);
            }
            else if (command == "Menu.300.321")
            {
                CurrentEvent.ShowItem(320);
                CurrentEvent.HideItem(321);
            }
        }

        /// <summary>
        /// Show the CUT_PATH choice that wasn't selected (hide the one of CUTPATH_OFF or CUTPATH_ON)
        /// </summary>
        /// <param name="command"></param>
        private void ToggleCutPath(string command)
        {
            // Swaps the pair so the selected key is hidden and the other shown; any other command
            // changes neither item.
            if (command == "Menu.300.328")
            {
                CurrentEvent.HideItem(328);
                CurrentEvent.ShowItem(329);
            }
            else if (command == "Menu.300.329")
            {
                CurrentEvent.ShowItem(328);
                CurrentEvent.HideItem(329);
            }
        }
        private void ToggleComms(string command)
        {
            // The three keys form a cycle. "Menu.300.330" maps to on over USB and shows 331,
            // "Menu.300.331" maps to on without USB and shows 332, and "Menu.300.332" maps to off
            // and shows 330. Unmatched keys do nothing.
            if (command == "Menu.300.330")
            {
                ToggleComms(true, true);
            }
            else if (command == "Menu.300.331")
            {
                ToggleComms(true, false);
            }
            else if (command == "Menu.300.332")
            {
                ToggleComms(false, false);
            }
        }
        private void ToggleComms(bool commsOn, bool commsUSB)
        {
            // Exactly one of items 330, 331 and 332 ends up visible; commsUSB only matters when
            // commsOn is true.
            if (!commsOn)
            {
                CurrentEvent.ShowItem(330);
                CurrentEvent.HideItem(331);
                CurrentEvent.HideItem(332);
            }
            else if (commsUSB)
            {
                CurrentEvent.HideItem(330);
                CurrentEvent.ShowItem(331);
                CurrentEvent.HideItem(332);
            }
            else
            {
                CurrentEvent.HideItem(330);
                CurrentEvent.HideItem(331);
                CurrentEvent.ShowItem(332);
            }
        }
        #endregion end viewify
    }
}
