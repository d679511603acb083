/*
 * Manages readout visibility and command handling for a drawing task. Each readout has a '1' or
 * '0' flag in two parallel arrays. ReadoutsVisible is what is shown now and may hold temporary
 * changes from move and show/hide commands. ReadoutsSave holds the lasting choice, is restored by
 * RestoreReadoutVisible and is what SaveCommonSettings writes back. IsReadoutVisible and
 * IsImageControlVisible read these flags, overridden by the Z-axis setting and by mouse use, and
 * ToggleEvent changes them for the move and show/hide commands.
 */
using System;
using CommonSettings;
using JaltaRa;

namespace DrawTools
{
	public class ToolDrawManager: TaskManagerBase
	{
        /// <summary>
        /// Read once in the constructor. When set, the Z readout and icon are hidden whatever their
        /// flags say.
        /// </summary>
        private bool HideZAxis;
        /// <summary>
        /// One char per readout, '1' for visible and '0' for hidden. NUMBER_OF_READOUTS sets the
        /// length, and any string copied in must be at least that long.
        /// </summary>
        public char[] ReadoutsVisible = new char[CSconstants.NUMBER_OF_READOUTS];
        public char[] ReadoutsSave = new char[CSconstants.NUMBER_OF_READOUTS];
        private int places = 2;

        public ToolDrawManager(string currentSetName, DrawControlManager dcm) : base(currentSetName, dcm, DgsTaskType.DrawTask)
        {
            HideZAxis = dcm.DGS.hideAxisZ;
            places = dcm.PgmSet.DistanceMetric ? 2 : 4;
            // Both arrays start from the last saved string.
            SetReadouts(dcm.PgmSet.GetToolSettings.LastToolDGSDrawReadoutsVisible);
            dcm.PgmSet.GetViewSettings.PointSymbol = true;
            dcm.PgmSet.GetViewSettings.Draw2dCross = true;
            DrawTools.App.AppManager.IsPointDrawZeroSymbolOnly = false;
            // Pushes the initial event for this set, so CurrentEvent is set from construction on.
            AddEvent(currentSetName, null);
        }
        public override void SaveCommonSettings(CurrentSettings pgmset, bool clear)
        {
            // Only the saved flags are written, so temporary changes in ReadoutsVisible are not
            // persisted.
            pgmset.GetToolSettings.LastToolDGSDrawReadoutsVisible = StringTools.CharArrayToString(ReadoutsSave);
            if (clear)
            {
                Clear();
            }
        }
        public override void SetReadouts(string switches)
        {
            // string.CopyTo copies exactly the array length, so a string shorter than
            // NUMBER_OF_READOUTS throws ArgumentOutOfRangeException. Any extra characters are
            // ignored.
            switches.CopyTo(0, ReadoutsVisible, 0, ReadoutsVisible.Length);
            switches.CopyTo(0, ReadoutsSave, 0, ReadoutsSave.Length);
        }
        public override string GetReadoutVisible()
        {
            return StringTools.CharArrayToString(ReadoutsVisible);
        }
        public override void SetReadoutVisible(int ix, bool visible)
        {
            // Sets both arrays, so this change survives RestoreReadoutVisible and is saved.
            ReadoutsSave[ix] = ReadoutsVisible[ix] = visible ? '1' : '0';
        }
        public override bool IsReadoutVisible(int ix)
        {
            // Mouse use overrides every flag. After that, index 8 follows the Z-axis setting
            // instead of its flag.
            if(IsReadoutHiddenByMouseInUse(ix))
            {
                return false;
            }
            if (ix == 8)
            {
                return !HideZAxis;
            }
            return ReadoutsVisible[ix] == '1';
        }
        public override void RestoreReadoutVisible(int ix)
        {
            ReadoutsVisible[ix] = ReadoutsSave[ix];
        }
        public override void SetTemporaryReadoutVisible(int ix)
        {
            // Temporary: only ReadoutsVisible changes, and RestoreReadoutVisible brings back the
            // saved value.
            ReadoutsVisible[ix] = '1';
        }
        public override void SetTemporaryReadoutInVisible(int ix)
        {
            ReadoutsVisible[ix] = '0';
        }
        private bool IsReadoutHiddenByMouseInUse(int ix)
        {
            // While Use.Mouse is true, readouts 0 and 8 are reported hidden; all others are
            // unaffected.
            if (IsDataTrue("Use.Mouse"))
            {
                if (ix == 0 || ix == 8)
                {
                    return true;
                }
            }
            return false;
        }
        public override bool IsReadoutReadonly(ref string cmd)
        {
            // The first three commands are made editable by appending .Edit to cmd. The next three
            // are read-only on a lathe and otherwise fall through to the base answer.
            switch (cmd)
            {
                case "Menu.400.444":
                case "Menu.400.445":
                case "Menu.400.446":
                    cmd += ".Edit";
                    return false;
                case "Menu.400.447":
                case "Menu.400.436":
                case "Menu.400.437":
                       if(IsLathe)
                    {
                        return true;
                    }
                    break;
            }
            return base.IsReadoutReadonly(ref cmd);
        }

        public override bool IsDirty()
        {
            // Always reports the task as changed.
            return true;
        }
        public override void SetControlPositionOrVisible(char variant, DrawImage control, string imageKey)
        {
            // Only hides: controls the current event marks hidden become invisible, and all others
            // keep their visibility.
            if (CurrentEvent != null && CurrentEvent.IsControlHidden(imageKey))
            {
                control.Visible = false;
            }
        }
        public override bool IsImageControlVisible(string key, bool visible)
        {
            // Maps image keys to readout flags. For example, with flag 3 set to '1', Menu.400.443
            // is visible. Keys not listed keep the visibility passed in.
            switch (key)
            {
                case "offset":
                    return true;
                case "Guide.400":   // Horz
                    return !IsReadoutHiddenByMouseInUse(0);
                case "Menu.400.441":   // Horz icon
                    return false;
                case "Menu.400.436":   // Horz
                case "Menu.400.437":   // C = horz
                    return !IsReadoutHiddenByMouseInUse(0);
                case "Menu.400.442":   // vert
                    return ReadoutsVisible[2] == '1';
                case "Menu.400.443":   // Dist
                    return ReadoutsVisible[3] == '1';
                case "Menu.400.444":   // Qx
                    return ReadoutsVisible[4] == '1';
                case "Menu.400.445":   // Qy
                    return ReadoutsVisible[5] == '1';
                case "Menu.400.446":   // Z
                    if (HideZAxis)
                    {
                        return false;
                    }
                    return ReadoutsVisible[6] == '1';
                case "Menu.400.448":   // azimuth
                    return ReadoutsVisible[7] == '1';
                case "Menu.400.440":   // Z icon
                    if (HideZAxis)
                    {
                        return false;
                    }
                    return !IsReadoutHiddenByMouseInUse(8);
            }
            return visible;
        }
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
            // Redraw, clear and any id starting with Menu are not handled here and return false.
            // The Menu check comes before the specific commands, so none of those commands may
            // start with Menu.
            if (controlId == "redraw.now")
            {
                return false;
            }
            else if (controlId == "clear")
            {
                return false;
            }
            else if (controlId.StartsWith("Menu"))
            {
                return false;
            }
            else if (controlId == "start.move")  // H + V
            {
                // Readouts 4 and 5 are both made visible if either is hidden. Flags 4 = '0' and 5
                // = '1' become '1' and '1' and true is returned; end.move later restores the saved
                // '0'.
                if (IsReadoutVisible(4) == false || IsReadoutVisible(5) == false)
                {
                    SetTemporaryReadoutVisible(4);
                    SetTemporaryReadoutVisible(5);
                    return true;
                }
            }
            else if (controlId == "show.move.1") // only H
            {
                // Sets qdx.offset, then shows readout 4 only if it was hidden.
                SetData("qdx.offset", true);
                if (IsReadoutVisible(4) == false)
                {
                    SetTemporaryReadoutVisible(4);
                    return true;
                }
            }
            else if (controlId == "start.move.H")  // only H
            {
                // Readout 4 goes back to its saved flag and readout 5 is shown. True is returned
                // only when readout 5 had to be made visible.
                SetData("qdx.offset", false);
                if (IsReadoutVisible(4))
                {
                    RestoreReadoutVisible(4);
                }
                if (IsReadoutVisible(5) == false)
                {
                    SetTemporaryReadoutVisible(5);
                    return true;
                }
            }
            else if (controlId == "start.move.V")  // only V
            {
                SetData("qdx.offset", false);
                if (IsReadoutVisible(5))
                {
                    RestoreReadoutVisible(5);
                }
                if (IsReadoutVisible(4) == false)
                {
                    SetTemporaryReadoutVisible(4);
                    return true;
                }
            }
            else if (controlId == "end.move")
            {
                // Restores both move readouts to their saved flags and returns false.
                RestoreReadoutVisible(4);
                RestoreReadoutVisible(5);
            }
            else if (controlId == "hide.QDX")
            {
                if (IsReadoutVisible(4))
                {
                    SetTemporaryReadoutInVisible(4);
                    return true;
                }
            }
            else if (controlId == "show.dst")
            {
                if (IsReadoutVisible(3) == false)
                {
                    SetTemporaryReadoutVisible(3);
                    return true;
                }
            }
            else if (controlId == "show.brgdst")
            {
                if (IsReadoutVisible(2) == false || IsReadoutVisible(3) == false)
                {
                    SetTemporaryReadoutVisible(2);
                    SetTemporaryReadoutVisible(3);
                    return true;
                }
            }
            else if (controlId == "hide.brgdst")
            {
                if (IsReadoutVisible(2) || IsReadoutVisible(3))
                {
                    SetTemporaryReadoutInVisible(2);
                    SetTemporaryReadoutInVisible(3);
                    return true;
                }
            }
            else if (controlId == "hide.all")
            {
                SetData("qdx.offset", false);
                // Readouts 2 through 5 are hidden temporarily. True is returned even when none of
                // them was visible.
                for (int i = 2; i < 6; i++)
                {
                    if (IsReadoutVisible(i))
                    {
                        SetTemporaryReadoutInVisible(i);
                    }
                }
                return true;
            }
            else if (controlId == "show.brg")
            {
                if (IsReadoutVisible(2) == false)
                {
                    SetTemporaryReadoutVisible(2);
                    return true;
                }
            }
            // Unmatched ids, and commands that changed nothing, return false.
            return false;
        }
        public override ConsoleMenuEvent AddEvent(string controlId, PointD currentPoint)
        {
            // A new event replaces CurrentEvent and is pushed onto MenuEvents; currentPoint is not
            // used.
            CurrentEvent = new ConsoleMenuEvent(controlId, 1);
            MenuEvents.Push(CurrentEvent);
            return CurrentEvent;
        }
    }
}
