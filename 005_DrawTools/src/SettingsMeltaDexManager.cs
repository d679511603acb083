/*
 * Drives the console menu while the settings view is shown. The constructor opens one
 * ConsoleMenuEvent through AddEvent and sets which item of each option group is visible, based on
 * the current drawing and program settings. Clicks reach ToggleEvent, which only stacks menu ids
 * on DisplayEvents. Each later ResetDisplay call pops one id and either sets ReturnCommand for a
 * navigation id or calls the matching group helper to change visibility on CurrentEvent. The
 * visibility queries then read that event's hidden list, so every helper relies on CurrentEvent
 * being in place.
 */
using System;
using System.Linq;
using System.Xml.XPath;

using JaltaRa;
using CommonSettings;
using ControlBase;
using ControlManagerConsole;

namespace DrawTools
{
    /// <summary>
    /// Class handles the console menu events when control is in SettingsView.
    /// </summary>
    public class SettingsMeltaDexManager : TaskManagerBase
    {
        public SettingsMeltaDexManager(string currentSetName, DrawControlManager dcm)
            : base(currentSetName, dcm, DgsTaskType.SettingsTask)
        {
            // AddEvent must run before the toggles below, because each of them calls HideItem or
            // ShowItem on CurrentEvent.
            this.CurrentViewType = DgsViewType.SettingsView;
            AddEvent(currentSetName, null);
            // Inital diaplay of defaults for selected values.
            ToggleCutPath(dcm.DGSDisplay.showCutPath?"Menu.300.328":"Menu.300.329");
            // The id of the current setting is passed in: with DistanceMetric true, id 321 goes
            // in, and ToggleUnits hides 321 and shows 320.
            ToggleUnits(dcm.PgmSet.DistanceMetric?"Menu.300.321":"Menu.300.320");
            // Calls the boolean overload directly: comms off shows 330, comms on over USB shows
            // 331, and comms on otherwise shows 332.
            ToggleComms(this.App.IsUsingComms,this.App.IsUSB);
            ToggleDecimals(dcm.PgmSet.StringMng.GetConsoleUnitDecimalsKey());
            // Passes the axis name itself, which ToggleAxis accepts as XZ, YZ, ZX or XY alongside
            // the menu ids.
            ToggleAxis(dcm.DGS.mainAxis);
            ToggleZAxis(dcm.DGS.hideAxisZ ? "Menu.340.345" : "Menu.340.346");
            ToggleInvertAxis("X", dcm.DGS.invertAxisX ? "Menu.340.352" : "Menu.340.351");
            ToggleInvertAxis("Y", dcm.DGS.invertAxisY ? "Menu.340.354" : "Menu.340.353");
            ToggleInvertAxis("Z", dcm.DGS.invertAxisZ ? "Menu.340.356" : "Menu.340.355");
        }

        /// <summary>
        /// This method only ever hides. A control whose key is in CurrentEvent's hidden list gets
        /// Visible set to false, and position and all other controls are left as they are.
        /// </summary>
        public override void SetControlPositionOrVisible(char variant, DrawImage control, string imageKey)
        {
            if(CurrentEvent!=null && CurrentEvent.IsControlHidden(imageKey))
                control.Visible = false;
        }

        /// <summary>Caclulates whether the image is visible by testing in the list of hidden controls.</summary>
        /// <param name="key">The key assigned to the control in the XML data file.</param>
        /// <param name="visible">Passes in the visible parameter from the main Control Manager.</param>
        /// <returns>True if control is to be visisble.</returns>
        /// <remarks>We need to test for a null value for the CurrentEvent as the Console Menu files does not always get read on initial load and the program can crash.</remarks>
        public override bool IsImageControlVisible(string key, bool visible)
        {
            // When an event is present, the passed visible flag is ignored and the hidden list
            // alone decides.
            if (CurrentEvent != null)
            {
                if (CurrentEvent.IsControlHidden(key))
                    return false;
                else
                    return true;
            }
            else
                return visible;
        }

        /// <summary>
        /// Handles one queued id per call, most recent first because DisplayEvents is a stack.
        /// Returns true when the id was recognised. An unknown id is still popped and the call
        /// returns false, as it does when nothing is queued.
        /// </summary>
        public override bool ResetDisplay()
        {
            if (DisplayEvents.Count > 0)
            {
                string targetID = DisplayEvents.Pop();
                // The same id returns to a different menu depending on the parent: from Menu.310
                // it goes to Menu300, and from anywhere else to Menu310.
                if (targetID == "Menu.300.311")
                {
                    if (base.ParentMenu == "Menu.310")
                        this.ReturnCommand = "Menu300";
                    else
                        this.ReturnCommand = "Menu310";
                    return true;
                }
                else if(targetID == "Menu.310.282")
                {
                    this.ReturnCommand = "Menu300";
                    return true;
                }
                else if (targetID == "Menu.300.320" || targetID == "Menu.300.321")
                {
                    ToggleUnits(targetID);
                    return true;
                }
                else if (targetID == "Menu.300.328" || targetID == "Menu.300.329")
                {
                    ToggleCutPath(targetID);
                    return true;
                }
                else if (targetID == "Menu.300.330" || targetID == "Menu.300.331" || targetID == "Menu.300.332")
                {
                    ToggleComms(targetID);
                    return true;
                }
                else if (targetID == "Menu.300.323" || targetID == "Menu.300.324" || targetID == "Menu.300.325" || targetID == "Menu.300.326")
                {
                    ToggleDecimals(targetID);
                    return true;
                }
                else if (targetID == "Menu.340.341" || targetID == "Menu.340.342" || targetID == "Menu.340.343" || targetID == "Menu.340.344")
                {
                    ToggleAxis(targetID);
                    return true;
                }
                else if (targetID == "Menu.340.345" || targetID == "Menu.340.346")
                {
                    ToggleZAxis(targetID);
                    return true;
                }
                else if (targetID == "Menu.340.351" || targetID == "Menu.340.352")
                {
                    ToggleInvertAxis("X",targetID);
                    return true;
                }
                else if (targetID == "Menu.340.353" || targetID == "Menu.340.354")
                {
                    ToggleInvertAxis("Y", targetID);
                    return true;
                }
                else if (targetID == "Menu.340.355" || targetID == "Menu.340.356")
                {
                    ToggleInvertAxis("Z", targetID);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the ToggleDecimals key is handled here, by re-reading the decimals key from the
        /// string manager. Any other key goes to the base with the key alone.
        /// </summary>
        public override void SetData(string key, bool value)
        {
            if (key == "ToggleDecimals")
            {
                ToggleDecimals(this.App.PgmSet.StringMng.GetConsoleUnitDecimalsKey());
            }
            else
                base.SetData(key);
        }

        /// <summary>Used to process the mouse click events.</summary>
        /// <param name="controlId">The control textID of the control pressed.</param>
        public override bool ToggleEvent(string controlId)
        {
            // Ids without the Menu. prefix are not queued, so ResetDisplay never sees them.
            if (controlId.StartsWith("Menu."))
            {
                DisplayEvents.Push(controlId);
            }
            // A switch to unit id 320 also queues a decimals id. Because that id sits above 320 on
            // the stack, ResetDisplay pops it first. With DecimalsDistances 3, 326 is queued and
            // ToggleDecimals then shows 325; otherwise 325 is queued and 326 is shown.
            if (controlId == "Menu.300.320")
            {
                this.DisplayEvents.Push(App.PgmSet.GetUnitSettings.DecimalsDistances == 3 ? "Menu.300.326" : "Menu.300.325");
            }
            else if (controlId == "Menu.300.321")
            {
                // For 321 the test is against 2: DecimalsDistances 2 queues 324, which shows 323,
                // and any other value queues 323, which shows 324.
                this.DisplayEvents.Push(App.PgmSet.GetUnitSettings.DecimalsDistances == 2 ? "Menu.300.324" : "Menu.300.323");
            }
            // Returns false in every case; the display change waits for ResetDisplay.
            return false;
        }

        /// <summary>
        /// Each call replaces CurrentEvent with a fresh event for the id and also stacks it on
        /// MenuEvents, so earlier events remain on that stack.
        /// </summary>
        public override ConsoleMenuEvent AddEvent(string controlId, PointD currentPoint)
        {
            this.CurrentEvent = new ConsoleMenuEvent(controlId,1);
            this.MenuEvents.Push(this.CurrentEvent);
            return this.CurrentEvent;
        }

        /// <summary>
        /// Hides the item named by the command and shows its partner, with 320 and 321 forming the
        /// pair. Any other command changes nothing.
        /// </summary>
        private void ToggleUnits(string command)
        {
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
        /// Both items are hidden first so that exactly one is left showing: 346 shows 345, and any
        /// other command, 345 included, shows 346.
        /// </summary>
        private void ToggleZAxis(string command)
        {
            CurrentEvent.HideItem(345);
            CurrentEvent.HideItem(346);
            CurrentEvent.ShowItem(command == "Menu.340.346" ? 345 : 346);
        }

        /// <summary>
        /// Follows the same pattern for each axis with the pairs 351/352, 353/354 and 355/356. The
        /// higher id of a pair shows the lower one, and any other command shows the higher. An axis
        /// other than X, Y or Z changes nothing.
        /// </summary>
        private void ToggleInvertAxis(string axis, string command)
        {
            if (axis == "X")
            {
                CurrentEvent.HideItem(351);
                CurrentEvent.HideItem(352);
                CurrentEvent.ShowItem(command == "Menu.340.352" ? 351 : 352);
            }
            if (axis == "Y")
            {
                CurrentEvent.HideItem(353);
                CurrentEvent.HideItem(354);
                CurrentEvent.ShowItem(command == "Menu.340.354" ? 353 : 354);
            }
            if (axis == "Z")
            {
                CurrentEvent.HideItem(355);
                CurrentEvent.HideItem(356);
                CurrentEvent.ShowItem(command == "Menu.340.356" ? 355 : 356);
            }
        }

        /// <summary>
        /// Steps through a cycle of four: 341 or XZ shows 342, 342 or YZ shows 343, 343 or ZX shows
        /// 344, and 344 or XY shows 341. An unmatched command leaves all four hidden.
        /// </summary>
        private void ToggleAxis(string command)
        {
            CurrentEvent.HideItem(341);
            CurrentEvent.HideItem(342);
            CurrentEvent.HideItem(343);
            CurrentEvent.HideItem(344);
            if (command == "Menu.340.341" || command=="XZ")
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
        /// Two pairs share one display slot: 323 and 324 swap with each other, and 325 and 326
        /// likewise. All four are hidden first, so an unmatched key leaves none showing.
        /// </summary>
        private void ToggleDecimals(string command)
        {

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

        /// <summary>
        /// Mirrors ToggleUnits for the 328 and 329 pair. The constructor passes 328 when
        /// showCutPath is set, which leaves 329 showing.
        /// </summary>
        private void ToggleCutPath(string command)
        {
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

        /// <summary>
        /// Maps each comms id to the state that follows it, so repeated presses cycle 330 to 331 to
        /// 332 and back to 330. Other ids are ignored.
        /// </summary>
        private void ToggleComms(string command)
        {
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

        /// <summary>
        /// Exactly one of 330, 331 and 332 stays visible. commsUSB is only consulted when commsOn
        /// is true.
        /// </summary>
        private void ToggleComms(bool commsOn,bool commsUSB)
        {
            if (!commsOn)
            {
                CurrentEvent.ShowItem(330);
                CurrentEvent.HideItem(331);
                CurrentEvent.HideItem(332);
            }
            else
            {
                if (commsUSB)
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
        }

    }
}
