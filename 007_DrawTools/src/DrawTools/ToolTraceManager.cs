/*
 * Manages the trace task on top of TaskManagerBase: readout flags, an edge finder mode, and an
 * invisible mandrel whose diameter sets the trace offset. Readout flags use the same pair of
 * current and saved arrays as the draw task, loaded from and written back to the trace settings
 * string. The "edgefinder" data flag, restored from settings, decides which guide or mandrel
 * images show, whether "readout.tcmd" has a value and whether GetCalculatedOffset returns the
 * offset. The offset is half the mandrel diameter. "flip.offset" flips its sign, and SetDiameter
 * keeps that sign.
 */
using System;
using System.Collections.Generic;
using JaltaRa;
using CommonSettings;
using DrawTools.App;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ToolTraceManager : TaskManagerBase
    {

        /// <summary>
        /// Copied from the DGS hideAxisZ option. It hides the 446 and 440 menu images but, unlike
        /// the draw task, does not affect IsReadoutVisible.
        /// </summary>
        private bool HideZAxis;
        /// <summary>
        /// Current flags, where '1' means shown. Temporary changes touch only this array.
        /// </summary>
        public char[] ReadoutsVisible = new char[CommonSettings.CSconstants.NUMBER_OF_READOUTS];
        /// <summary>
        /// Saved flags that RestoreReadoutVisible copies back.
        /// </summary>
        public char[] ReadoutsSave = new char[CommonSettings.CSconstants.NUMBER_OF_READOUTS];

        int places = 2;

        public ToolTraceManager(string currentSetName, DrawControlManager dcm) :

            base(currentSetName, dcm, DgsTaskType.TraceTask)
        {
            HideZAxis = dcm.DGS.hideAxisZ;
            
            places = dcm.PgmSet.DistanceMetric ? 2 : 4;
            // Restores the edge finder mode that SaveCommonSettings stored.
            SetData("edgefinder", dcm.PgmSet.GetToolSettings.LastTraceEdgeFinder);

            // Always use crosses for now
            dcm.PgmSet.GetViewSettings.PointSymbol = true;
            dcm.PgmSet.GetViewSettings.Draw2dCross = true;
            AppManager.IsPointDrawZeroSymbolOnly = false;

            // The saved string needs at least NUMBER_OF_READOUTS characters, as SetReadouts
            // requires.
            SetReadouts(dcm.PgmSet.GetToolSettings.LastToolDGSTraceReadoutsVisible);

            // set last diameter of the invisible mandrel
            _Diameter = (dcm.PgmSet.GetToolSettings.LastToolMandrelRadius * 2);

            // always the trace offset at 1/2 the diameter of the mandrel
            _Offset = (_Diameter / 2);

            AddEvent(currentSetName, null);
        }

        public override void SaveCommonSettings(CurrentSettings pgmset, bool clear)
        {
            pgmset.GetToolSettings.LastTraceEdgeFinder = IsDataTrue("edgefinder");
            // Stores half the diameter, which the constructor doubles again. For example, a
            // diameter of 0.25 is saved as 0.125 and reloads as diameter 0.25 with offset 0.125.
            pgmset.GetToolSettings.LastToolMandrelRadius = Diameter/2;
            pgmset.GetToolSettings.LastToolDGSTraceReadoutsVisible = StringTools.CharArrayToString(ReadoutsVisible);

            if (clear)
            {
                Clear();
            }
        }

        /// <summary>
        /// Copies the first NUMBER_OF_READOUTS characters into both arrays. A shorter string makes
        /// string.CopyTo throw.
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
        public override void SetReadoutVisible(int ix, bool visible)
        {
            ReadoutsSave[ix] = ReadoutsVisible[ix] = visible ? '1' : '0';
        }
        /// <summary>
        /// Reads the flag alone, with no mouse or Z-axis override.
        /// </summary>
        public override bool IsReadoutVisible(int ix)
        {
            return ReadoutsVisible[ix] == '1';
        }
        public override void RestoreReadoutVisible(int ix)
        {
            ReadoutsVisible[ix] = ReadoutsSave[ix];
        }
        public override void SetTemporaryReadoutVisible(int ix)
        {
            ReadoutsVisible[ix] = '1';
        }


        /// <summary>
        /// Keys 444 to 446 become editable by appending ".Edit". Keys 447, 436 and 437 are
        /// read-only on a lathe. All other keys go to the base class.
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
        /// Variant 'B' hides 418, shows 450, and adds 95 times ConsoleScale.X to the current
        /// InsertEast of 432, 417 and 420. Every other variant only hides 450.
        /// </summary>
        public override void SetControlPositionOrVisible(char variant, DrawImage control, string imageKey)
        {
            if (variant == 'B')
            {
                switch (imageKey)
                {
                    case "Menu.400.418":
                        control.Visible = false;
                        break;
                    case "Menu.400.450":
                        control.Visible = true;
                        break;
                    case "Menu.400.432":
                    case "Menu.400.417":
                    case "Menu.400.420":
                        control.InsertEast += 95* ConsoleScale.X;
                        break;
                    default:
                        break;
                }
                return;
            }

            if (imageKey == "Menu.400.450")
            {
                control.Visible = false;
            }
        }

        /// <summary>
        /// Edge finder mode swaps the guide images (Guide.400, 418) for the mandrel images
        /// (Mandrel.400 and the 450 image). Key 441 needs both edge finder mode and the DIMX_OFFSET
        /// flag. Other menu keys follow one readout flag each, and unlisted keys keep the visible
        /// value passed in.
        /// </summary>
        public override bool IsImageControlVisible(string key, bool visible)
        {
            switch (key)
            {
                case "offset":
                    return true;
                case "Guide.400":
                case "Menu.400.418":
                    return !IsDataTrue("edgefinder");
                case "Mandrel.400":
                case "__IMG__Menu.400.450.png":
                    return IsDataTrue("edgefinder");
                case "Menu.400.441":
                    return IsDataTrue("edgefinder") && ReadoutsVisible[(int)TraceReadoutClasses.Readouts.DIMX_OFFSET] == '1';

                case "Menu.400.436":
                case "Menu.400.437":
                    return ReadoutsVisible[(int)TraceReadoutClasses.Readouts.AZ] == '1';

                case "Menu.400.442":
                    return ReadoutsVisible[(int)TraceReadoutClasses.Readouts.BRG] == '1';

                case "Menu.400.443":
                    return ReadoutsVisible[(int)TraceReadoutClasses.Readouts.DST] == '1';

                case "Menu.400.444":
                    return ReadoutsVisible[(int)TraceReadoutClasses.Readouts.DIMX] == '1';

                case "Menu.400.445":
                    return ReadoutsVisible[(int)TraceReadoutClasses.Readouts.DIMY] == '1';

                case "Menu.400.446":
                    {
                        if (HideZAxis)
                        {
                            return false;
                        }
                        return ReadoutsVisible[(int)TraceReadoutClasses.Readouts.DIMZ] == '1';
                    }

                case "Menu.400.448":
                    return ReadoutsVisible[(int)TraceReadoutClasses.Readouts.CUT] == '1';

                case "Menu.400.440":
                    return !HideZAxis;
            }
            return visible;
        }
        /// <summary>
        /// Pops the latest display event, if there is one, and reports whether one was popped.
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
        /// Handles the trace ids here and passes any other id to the base ToggleEvent. Of the ids
        /// handled here, only "start.move" can return true, and only when it had to show DIMX or
        /// DIMY.
        /// </summary>
        public override bool ToggleEvent(string controlId)
        {
            if (controlId == "flip.offset")
            {
                // Moves the offset to the other side; for example, 0.125 becomes -0.125.
                _Offset *= -1.0;
            }

            else if (controlId == "start.move")
            {
                if (!IsReadoutVisible((int)TraceReadoutClasses.Readouts.DIMX) || !IsReadoutVisible((int)TraceReadoutClasses.Readouts.DIMY))
                {
                    SetTemporaryReadoutVisible((int)TraceReadoutClasses.Readouts.DIMX);
                    SetTemporaryReadoutVisible((int)TraceReadoutClasses.Readouts.DIMY);
                    return true;
                }
            }

            else if (controlId == "end.move")
            {
                RestoreReadoutVisible((int)TraceReadoutClasses.Readouts.DIMX);
                RestoreReadoutVisible((int)TraceReadoutClasses.Readouts.DIMY);
            }

            else if (controlId == "Menu.400.419")
            {
                SetData("edgefinder", false);
            }
            else if (controlId == "Menu.400.423")
            {
                SetData("edgefinder", true);
            }
            else if (controlId == "XXXXXX")
            {
                // Pushes the id onto DisplayEvents, the stack that ResetDisplay pops.
                DisplayEvents.Push(controlId);
                return false;
            }
            else
            {
                return base.ToggleEvent(controlId);
            }
            return false;
        }

        public override string GetData(string key)
        {
            // Returns fixed image keys for the mandrel cutter and its search. "readout.tcmd" is
            // empty unless edge finder mode is on. Other keys go to the base class.
            if (key == "mandrel.cutter.key")
            {
                return "Mandrel.400";
            }
            else if (key == "mandrel.cutter.search.key")
            {
                return "Guides.Cutter";
            }
            else if (key == "readout.tcmd")
            {
                if (IsDataTrue("edgefinder"))
                {
                    return base.GetData(key);
                }
                return "";
            }
            
            return base.GetData(key);
        }
        /// <summary>
        /// After the base call, _Offset is rebuilt as half of _Diameter, keeping the old Offset's
        /// sign. Anything at or above -0.0005 counts as positive, so -0.0004 turns positive. For
        /// example, an Offset of -0.25 with _Diameter 1.0 gives -0.5.
        /// </summary>
        public override void SetDiameter(double data)
        {
            base.SetDiameter(data);
            if (Offset < - 0.0005)
            {
                _Offset = _Diameter / -2;
            }
            else
            {
                _Offset = _Diameter / 2;
            }
        }
        /// <summary>
        /// Returns the signed Offset in edge finder mode and 0 otherwise.
        /// </summary>
        public override double GetCalculatedOffset()
        {
            if (IsDataTrue("edgefinder"))
            {
                return Offset;
            }
            return 0;
        }

        /// <summary>
        /// Creates an event with 1 as its second argument, pushes it on MenuEvents and makes it
        /// CurrentEvent. currentPoint is not used.
        /// </summary>
        public override ConsoleMenuEvent AddEvent(string controlId, PointD currentPoint)
        {
            CurrentEvent = new ConsoleMenuEvent(controlId, 1);
            MenuEvents.Push(CurrentEvent);
            return CurrentEvent;
        }
    }
}
