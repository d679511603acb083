/*
 * Manages the draw task's readouts and menu images on top of TaskManagerBase. Each readout has a
 * '1' or '0' flag in two parallel arrays. ReadoutsVisible is what is shown now and ReadoutsSave is
 * the user's choice, so the temporary changes ToggleEvent makes during a move or a
 * bearing/distance step can be undone with RestoreReadoutVisible. The constructor loads the flags
 * from the last saved settings string, and SaveCommonSettings writes the current flags back.
 * IsReadoutVisible and IsImageControlVisible combine these flags with the Z-axis hide option and
 * the "Use.Mouse" data flag.
 */
using System;
using System.Collections.Generic;

using CommonSettings;
using JaltaRa;

using DrawTools.App;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ToolDrawManager : TaskManagerBase
    {

        /// <summary>
        /// Copied from the DGS hideAxisZ option at construction. When set, the Z readout and the
        /// Z-related menu images report hidden whatever their flags say.
        /// </summary>
        private bool HideZAxis;

        /// <summary>
        /// Current display flags, one char per readout, where only '1' counts as shown. The
        /// temporary setters change only this array.
        /// </summary>
        public char[] ReadoutsVisible = new char[CommonSettings.CSconstants.NUMBER_OF_READOUTS];
        /// <summary>
        /// The user's chosen flags. Only SetReadouts and SetReadoutVisible write it, and
        /// RestoreReadoutVisible copies from it.
        /// </summary>
        public char[] ReadoutsSave = new char[CommonSettings.CSconstants.NUMBER_OF_READOUTS];

        int places = 2;

        public ToolDrawManager(string currentSetName, DrawControlManager dcm) :
            base(currentSetName, dcm, DgsTaskType.DrawTask)
        {
            HideZAxis = dcm.DGS.hideAxisZ;

            places = dcm.PgmSet.DistanceMetric ? 2 : 4;
            // Restores the flags that SaveCommonSettings stored under the same settings property.
            SetReadouts(dcm.PgmSet.GetToolSettings.LastToolDGSDrawReadoutsVisible);

            // Always use crosses for now
            dcm.PgmSet.GetViewSettings.PointSymbol = true;
            dcm.PgmSet.GetViewSettings.Draw2dCross = true;
            AppManager.IsPointDrawZeroSymbolOnly = false;

            // Opens the first menu event under the set name, so CurrentEvent is set for
            // SetControlPositionOrVisible.
            AddEvent(currentSetName, null);
        }

        /// <summary>
        /// Writes the current ReadoutsVisible flags as a string into the settings property the
        /// constructor reads. When clear is set, Clear() is then called.
        /// </summary>
        public override void SaveCommonSettings(CurrentSettings pgmset, bool clear)
        {
            pgmset.GetToolSettings.LastToolDGSDrawReadoutsVisible = StringTools.CharArrayToString(ReadoutsVisible);

            if (clear)
            {
                Clear();
            }
        }

        /// <summary>
        /// Copies the first NUMBER_OF_READOUTS characters into both arrays, so the visible and
        /// saved states start equal. A shorter string makes string.CopyTo throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override void SetReadouts(string switches)
        {
            switches.CopyTo(0, ReadoutsVisible, 0, ReadoutsVisible.Length);
            switches.CopyTo(0, ReadoutsSave, 0, ReadoutsSave.Length);
        }
        public override string GetReadoutVisible()
        {
            return StringTools.CharArrayToString(ReadoutsVisible);
        }
        /// <summary>
        /// Permanent change: it sets the same flag in both arrays, so a later RestoreReadoutVisible
        /// keeps it.
        /// </summary>
        public override void SetReadoutVisible(int ix, bool visible)
        {
            ReadoutsSave[ix] = ReadoutsVisible[ix] = visible ? '1' : '0';
        }
        /// <summary>
        /// Checks in this order. A readout hidden by mouse use is never visible. The Z axis index
        /// then follows only HideZAxis and ignores its flag. Every other index reads its
        /// ReadoutsVisible flag.
        /// </summary>
        public override bool IsReadoutVisible(int ix)
        {
            if (IsReadoutHiddenByMouseInUse(ix))
            {
                return false;
            }
            if (ix == (int)ToolDrawReadoutClasses.Axis.Z) return !HideZAxis;
            return ReadoutsVisible[ix] == '1';
        }
        /// <summary>
        /// Undoes a temporary change for one readout. For example, a saved '0' that was temporarily
        /// set to '1' becomes '0' again.
        /// </summary>
        public override void RestoreReadoutVisible(int ix)
        {
            ReadoutsVisible[ix] = ReadoutsSave[ix];
        }
        public override void SetTemporaryReadoutVisible(int ix)
        {
            ReadoutsVisible[ix] = '1';
        }

        public override void SetTemporaryReadoutInVisible(int ix)
        {
            ReadoutsVisible[ix] = '0';
        }
        /// <summary>
        /// True only for the X and Z axis indexes, and only while the "Use.Mouse" data flag is
        /// true.
        /// </summary>
        private bool IsReadoutHiddenByMouseInUse(int ix)
        {
            if (IsDataTrue("Use.Mouse"))
            {
                if ((ix == (int)ToolDrawReadoutClasses.Axis.X) ||
                   (ix == (int)ToolDrawReadoutClasses.Axis.Z))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keys 444 to 446 are made editable by appending ".Edit" to cmd. Keys 447, 436 and 437 are
        /// read-only on a lathe; otherwise they, like any unlisted key, go to the base class.
        /// </summary>
        public override bool IsReadoutReadonly(ref string cmd)
        {
            switch (cmd)
            {
                case "Menu.400.444":
                case "Menu.400.445":
                case "Menu.400.446":
                    {
                        cmd += ".Edit";
                        return false;
                    }
                case "Menu.400.447":
                case "Menu.400.436":
                case "Menu.400.437":
                    if (IsLathe)
                    {
                        return true;
                    }
                    break;
            }
            return base.IsReadoutReadonly(ref cmd);
        }
        public override bool IsDirty()
        {
            return true;
        }

        /// <summary>
        /// This method only ever hides. When CurrentEvent marks imageKey as hidden, the control is
        /// made invisible; otherwise the control is left as it is, and variant is not used.
        /// </summary>
        public override void SetControlPositionOrVisible(char variant, DrawImage control, string imageKey)
        {

            if (CurrentEvent != null)
            {
                if (CurrentEvent.IsControlHidden(imageKey))
                {
                    control.Visible = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Known keys override the visible value passed in; any other key keeps it. Keys 442 to 446
        /// and 448 follow one readout flag each. Keys 446 and 440 are hidden when HideZAxis is set.
        /// Guide.400, 436 and 437 hide while mouse use hides X, and 440 hides while it hides Z.
        /// </summary>
        public override bool IsImageControlVisible(string key, bool visible)
        {
            switch(key)
            {
                case "offset":
                    return true;

                case "Guide.400":
                    return !IsReadoutHiddenByMouseInUse((int)ToolDrawReadoutClasses.Axis.X);

                case "Menu.400.441":
                    return false;

                case "Menu.400.436":
                case "Menu.400.437":
                    return !IsReadoutHiddenByMouseInUse((int)ToolDrawReadoutClasses.Axis.X);

                case "Menu.400.442":
                    return ReadoutsVisible[(int)ToolDrawReadoutClasses.Readouts.BRG] == '1';

                case "Menu.400.443":
                    return ReadoutsVisible[(int)ToolDrawReadoutClasses.Readouts.DST] == '1';

                case "Menu.400.444":
                    return ReadoutsVisible[(int)ToolDrawReadoutClasses.Readouts.DIMX] == '1';

                case "Menu.400.445":
                    return ReadoutsVisible[(int)ToolDrawReadoutClasses.Readouts.DIMY] == '1';

                case "Menu.400.446":
                    {
                        if (HideZAxis)
                        {
                            return false;
                        }
                        return ReadoutsVisible[(int)ToolDrawReadoutClasses.Readouts.DIMZ] == '1';
                    }

                case "Menu.400.448":
                    return ReadoutsVisible[(int)ToolDrawReadoutClasses.Readouts.RAD] == '1';

                case "Menu.400.440":
                    {
                        if (HideZAxis)
                        {
                            return false;
                        }
                        return !IsReadoutHiddenByMouseInUse((int)ToolDrawReadoutClasses.Axis.Z);
                    }
            }
            return visible;
        }
        /// <summary>
        /// Drops the most recent display event, if there is one, and reports whether one was
        /// dropped.
        /// </summary>
        public override bool ResetDisplay()
        {
            if (DisplayEvents.Count > 0)
            {
                // just drop the last menu so we hide the readouts temporarily
                DisplayEvents.Pop();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when it changed a readout flag. "redraw.now", "clear" and any id
        /// starting with "Menu" return false at once.
        /// </summary>
        public override bool ToggleEvent(string controlId)
        {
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
            // Shows both DIMX and DIMY temporarily when either is hidden. They stay shown until
            // "end.move" restores their saved flags.
            if (controlId == "start.move")
            {
                if (!IsReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DIMX) || !IsReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DIMY))
                {
                    SetTemporaryReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DIMX);
                    SetTemporaryReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DIMY);
                    return true;
                }
            }
            else if (controlId == "show.move.1")
            {
                SetData("qdx.offset", true);

                if (!IsReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DIMX))
                {
                    SetTemporaryReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DIMX);
                    return true;
                }
            }
            else if (controlId == "start.move.H")
            {
                // Horizontal move: clears the qdx.offset flag that "show.move.1" sets, returns
                // DIMX to its saved flag and shows DIMY. True is returned only if DIMY had to be
                // shown.
                SetData("qdx.offset", false);

                if (IsReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DIMX))
                {
                    RestoreReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DIMX);
                }
                if (!IsReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DIMY))
                {
                    SetTemporaryReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DIMY);
                    return true;
                }
            }
            else if (controlId == "start.move.V")
            {
                // Same as the horizontal case with DIMX and DIMY swapped.
                SetData("qdx.offset", false);

                if (IsReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DIMY))
                {
                    RestoreReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DIMY);
                }
                if (!IsReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DIMX))
                {
                    SetTemporaryReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DIMX);
                    return true;
                }
            }
            else if (controlId == "end.move")
            {
                // Restores both axes to their saved flags but still returns false.
                RestoreReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DIMX);
                RestoreReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DIMY);
            }
            else if (controlId == "hide.QDX")
            {
                if (IsReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DIMX))
                {
                    SetTemporaryReadoutInVisible((int)ToolDrawReadoutClasses.Readouts.DIMX);
                    return true;
                }
            }
            else if (controlId == "show.dst")
            {
                if (!IsReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DST))
                {
                    SetTemporaryReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DST);
                    return true;
                }
            }
            else if (controlId == "show.brgdst")
            {
                if (!IsReadoutVisible((int)ToolDrawReadoutClasses.Readouts.BRG) || !IsReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DST))
                {
                    SetTemporaryReadoutVisible((int)ToolDrawReadoutClasses.Readouts.BRG);
                    SetTemporaryReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DST);
                    return true;
                }
            }
            else if (controlId == "show.brg")
            {
                if (!IsReadoutVisible((int)ToolDrawReadoutClasses.Readouts.BRG))
                {
                    SetTemporaryReadoutVisible((int)ToolDrawReadoutClasses.Readouts.BRG);
                    return true;
                }
            }
            else if (controlId == "hide.brgdst")
            {
                if (IsReadoutVisible((int)ToolDrawReadoutClasses.Readouts.BRG) || IsReadoutVisible((int)ToolDrawReadoutClasses.Readouts.DST))
                {
                    SetTemporaryReadoutInVisible((int)ToolDrawReadoutClasses.Readouts.BRG);
                    SetTemporaryReadoutInVisible((int)ToolDrawReadoutClasses.Readouts.DST);
                    return true;
                }
            }
            else if (controlId == "hide.all")
            {
                SetData("qdx.offset", false);
                // Temporarily hides readout indexes 2 through 5 that are shown. It returns true
                // even if nothing changed.
                for (int i = 2; i < 6; i++)
                {
                    if (IsReadoutVisible(i))
                    {
                        SetTemporaryReadoutInVisible(i);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates an event with 1 as its second argument, pushes it on MenuEvents and makes it
        /// CurrentEvent. currentPoint is not used.
        /// </summary>
        public override ConsoleMenuEvent AddEvent(string controlId, JaltaRa.PointD currentPoint)
        {
            CurrentEvent = new ConsoleMenuEvent(controlId, 1);
            MenuEvents.Push(CurrentEvent);
            return CurrentEvent;
        }
    }
}
