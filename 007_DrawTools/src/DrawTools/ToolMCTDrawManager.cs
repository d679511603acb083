/*
 * Keeps two '1'/'0' flag arrays for the readouts of a draw task. ReadoutsSave holds the chosen
 * layout and ReadoutsVisible the one in force now. Toggle events change ReadoutsVisible for a
 * while and later restore it from the saved copy. ToggleEvent maps named events onto readout slots
 * 1 to 8 and returns true when the menu changed; IsImageControlVisible maps menu keys onto the
 * same slots. The event names match those DgsEditManagerBase.SelectObject passes to
 * DrawAreaControl.ToggleEvent.
 */
using System;
using DrawTools.App;
using System.Security.Cryptography;
using System.Runtime.InteropServices;


namespace DrawTools
{
    [ComVisible(false)]
    public class ToolMCTDrawManager : TaskManagerBase
    {

        /// <summary>
        /// Current readout visibility, one '1' or '0' per readout slot.
        /// </summary>
        public char[] ReadoutsVisible = new char[CommonSettings.CSconstants.NUMBER_OF_READOUTS];
        /// <summary>
        /// Persistent readout choice that RestoreReadoutVisible copies back after a temporary
        /// change.
        /// </summary>
        public char[] ReadoutsSave = new char[CommonSettings.CSconstants.NUMBER_OF_READOUTS];

        bool HideZAxis = false;
        private int places = 2;

        public ToolMCTDrawManager(string currentSetName, DrawControlManager dcm)
            : base(currentSetName, dcm, DgsTaskType.DrawTask)
        {
            // Fixes the number of places at 3 for metric distance settings and 4 otherwise, and
            // opens the task's first menu event named after the set.
            HideZAxis = dcm.DGS.hideAxisZ;
            places = dcm.PgmSet.DistanceMetric ? 3 : 4;
            AddEvent(currentSetName, null);
        }

        #region Common Management Overrides

        public override void SaveCommonSettings(CommonSettings.CurrentSettings pgmset, bool clear)
        {
            if (clear) Clear();
        }
        public override void SetReadouts(string switches)
        {
            // Both arrays take the first NUMBER_OF_READOUTS characters of switches; String.CopyTo
            // throws if switches is shorter than that.
            switches.CopyTo(0, ReadoutsVisible, 0, ReadoutsVisible.Length);
            switches.CopyTo(0, ReadoutsSave, 0, ReadoutsSave.Length);
        }

        public override String GetReadoutVisible()
        {
            return JaltaRa.StringTools.CharArrayToString(ReadoutsVisible);
        }

        public override void SetReadoutVisible(int ix, bool visible)
        {
            // Sets both arrays, so the change survives a later RestoreReadoutVisible.
            ReadoutsSave[ix] = ReadoutsVisible[ix] = (visible ? '1' : '0');
        }

        public override bool IsReadoutVisible(int ix)
        {
            return (ReadoutsVisible[ix] == '1');
        }

        public override void RestoreReadoutVisible(int ix)
        {
            ReadoutsVisible[ix] = ReadoutsSave[ix];
        }

        /// <summary>
        /// The two temporary setters touch only ReadoutsVisible, so RestoreReadoutVisible can undo
        /// them.
        /// </summary>
        public override void SetTemporaryReadoutVisible(int ix)
        {
            ReadoutsVisible[ix] = '1';
        }
        public override void SetTemporaryReadoutInVisible(int ix)
        {
            ReadoutsVisible[ix] = '0';
        }

        /// <summary>
        /// Returns false for readouts that may be edited and appends ".Edit" to cmd by reference,
        /// giving keys such as Menu.400.437.Edit that DgsEditManagerBase.StartEdit handles. Listed
        /// read-only keys return true, and others go to the base class.
        /// </summary>
        public override bool IsReadoutReadonly(ref string cmd)
        {

            switch (cmd)
            {

                case "Menu.400.437":
                case "Menu.400.444":
                case "Menu.400.445":
                case "Menu.400.446":

                    cmd = cmd + ".Edit";
                    return false;

                case "Menu.400.447":
                case "Menu.400.436":
                case "Menu.400.440":
                    return true;

                default:
                    return base.IsReadoutReadonly(ref cmd);
            }


        }

        public override bool IsDirty()
        {
            return true;
        }

        /// <summary>
        /// Only ever hides a control, when the current event lists imageKey as hidden; it never
        /// makes a control visible.
        /// </summary>
        public override void SetControlPositionOrVisible(char variant, DrawImage control, string imageKey)
        {
            if (CurrentEvent != null)
            {
                if (CurrentEvent.IsControlHidden(imageKey))
                {
                    control.Visible = false;
                }
            }

        }

        /// <summary>
        /// Menu keys map to readout slots, with 436 and 437 both on slot 1. Unlisted keys keep the
        /// visibility passed in.
        /// </summary>
        public override bool IsImageControlVisible(string key, bool visible)
        {
            switch (key)
            {
                case "Menu.400.436":
                case "Menu.400.437":
                    return ReadoutsVisible[1] == '1';

                case "Menu.400.442":
                    return ReadoutsVisible[2] == '1';

                case "Menu.400.443":
                    return ReadoutsVisible[3] == '1';

                case "Menu.400.444":
                    return ReadoutsVisible[4] == '1';

                case "Menu.400.445":
                    return ReadoutsVisible[5] == '1';

                case "Menu.400.446":
                    return ReadoutsVisible[6] == '1';

                case "Menu.400.448":
                    return ReadoutsVisible[7] == '1';

                case "Menu.400.440":
                    return ReadoutsVisible[8] == '1';

                default:
                    break;
            }

              return visible;
        }

        /// <summary>
        /// Pops one display event and reports whether there was one to pop.
        /// </summary>
        public override bool ResetDisplay()
        {
            if (DisplayEvents.Count > 0)
            {
                DisplayEvents.Pop();
                return true;
            }
            return false;
        }
        public override bool ToggleEvent(string controlId)
        {
            // Redraw, clear and any Menu key report no menu change and leave the readouts alone.
            if (controlId == "redraw.now")
            {
                return false;
            }
            if (controlId == "clear")
            {
                return false;
            }
            if (controlId.StartsWith("Menu"))
            {
                return false;
            }


            // Forces readouts 4, 5 and 6 on for a move; end.move restores all three from the saved
            // layout.
            if (controlId == "start.move")
            {
                if (!IsReadoutVisible(4) || !IsReadoutVisible(5) || !IsReadoutVisible(6))
                {
                    SetTemporaryReadoutVisible(4);
                    SetTemporaryReadoutVisible(5);
                    SetTemporaryReadoutVisible(6);
                    return true; // menu changed
                }
            }
            else if (controlId == "start.move.H")
            {
                // A horizontal move restores readout 4 and ensures 5 is shown. Example: after
                // start.move showed 4 to 6 over a saved '0','0','0', this puts 4 back to '0' and
                // returns false because 5 is already on.
                if (IsReadoutVisible(4))
                {
                    RestoreReadoutVisible(4);
                }
                if (!IsReadoutVisible(5))
                {
                    SetTemporaryReadoutVisible(5);
                    return true; // menu changed
                }
            }
            else if (controlId == "start.move.V")
            {
                if (IsReadoutVisible(5))
                {
                    RestoreReadoutVisible(5);
                }
                if (!IsReadoutVisible(4))
                {
                    SetTemporaryReadoutVisible(4);
                    return true; // menu changed
                }
            }
            else if (controlId == "end.move")

            {
                RestoreReadoutVisible(4);
                RestoreReadoutVisible(5);
                RestoreReadoutVisible(6);
            }
            else if (controlId == "show.dst")
            {

                if (!IsReadoutVisible(3))
                {
                    SetTemporaryReadoutVisible(3);
                    return true; // menu changed
                }
            }
            else if (controlId == "show.brgdst")
            {

                if (!IsReadoutVisible(2) || !IsReadoutVisible(3))
                {
                    SetTemporaryReadoutVisible(2);
                    SetTemporaryReadoutVisible(3);
                    return true; // menu changed
                }
            }
            else if (controlId == "hide.brgdst")
            {

                if (IsReadoutVisible(2) || IsReadoutVisible(3))
                {
                    SetTemporaryReadoutInVisible(2);
                    SetTemporaryReadoutInVisible(3);
                    return true; // menu changed
                }
            }
            else if (controlId == "hide.all")
            {

                // Covers slots 1 to 8 only; slot 0 is untouched. The change is temporary and
                // always reported, even when nothing was visible.
                for (int ix = 1; ix < 9; ix++)
                {
                    if (IsReadoutVisible(ix))
                    {
                        SetTemporaryReadoutInVisible(ix);
                    }
                }
                return true; // menu changed
            }
            else if (controlId == "show.brg")
            {
                if (!IsReadoutVisible(2))
                {
                    SetTemporaryReadoutVisible(2);
                    return true; // menu changed
                }

            }
            else if (controlId == "show.layer")
            {
                // Always reports a change, even when the layer readout was already visible.
                if (!IsReadoutVisible(8))
                {
                    SetTemporaryReadoutVisible(8);
                }
                return true; // menu changed
            }
            else if (controlId == "show.point")
            {
                if (!IsReadoutVisible(1))
                {
                    SetTemporaryReadoutVisible(1);
                }
                if (!IsReadoutVisible(2))
                {
                    SetTemporaryReadoutVisible(2);
                }
                if (!IsReadoutVisible(8))
                {
                    SetTemporaryReadoutVisible(8);
                }
                return true; // menu changed
            }

            return false;
        }
        /// <summary>
        /// Replaces CurrentEvent and pushes it onto MenuEvents. The constructor calls this, so
        /// CurrentEvent is set from the start.
        /// </summary>
        public override ConsoleMenuEvent AddEvent(string controlId, JaltaRa.PointD currentPoint)
        {
            CurrentEvent = new ConsoleMenuEvent(controlId, 1);
            MenuEvents.Push(CurrentEvent);
            return CurrentEvent;
        }

        #endregion
    }
}
