/*
 * Runs the trace task with a mandrel tool. It uses the same two-array readout scheme as the cut
 * task, but has no cut indicator. The "edgefinder" flag, restored from settings, is set to false
 * by the start-edge-find button and true by the end button. It switches the view from the guide
 * symbol to the mandrel symbol, makes the calculated offset non-zero and enables the tool readout
 * text. The offset is always half the diameter, with its sign kept when the diameter changes or by
 * flip.offset.
 */
using CommonSettings;
using DrawTools;
using JaltaRa;
using System;
using System.Collections.Generic;

namespace DrawTools
{
    public class ToolTraceManager : TaskManagerBase
    {
        bool HideZAxis; // hide Z axis
        public char[] ReadoutsVisible = new char[CommonSettings.CSconstants.NUMBER_OF_READOUTS]; // as can be modified by a button
        public char[] ReadoutsSave = new char[CommonSettings.CSconstants.NUMBER_OF_READOUTS]; // as saved in the settings

        public ToolTraceManager(string currentSetName, DrawControlManager dcm)
            : base(currentSetName, dcm, DgsTaskType.TraceTask)
        {
            HideZAxis = dcm.DGS.hideAxisZ;
            // Metric shows 2 decimal places and imperial 4. This overrides the field initializer,
            // which runs before the constructor body.
            places = dcm.PgmSet.DistanceMetric ? 2 : 4;
            SetData("edgefinder", dcm.PgmSet.GetToolSettings.LastTraceEdgeFinder);

            dcm.PgmSet.GetViewSettings.PointSymbol = true;
            dcm.PgmSet.GetViewSettings.Draw2dCross = true;
            // Unlike the cut task, point symbols other than the zero symbol are drawn here.
            DrawTools.App.AppManager.IsPointDrawZeroSymbolOnly = false;

            SetReadouts(dcm.PgmSet.GetToolSettings.LastToolDGSTraceReadoutsVisible);
            // The mandrel radius is stored, so the diameter doubles it and the offset starts at
            // plus the radius. For example, radius 3 gives diameter 6 and offset 3.
            _Diameter = dcm.PgmSet.GetToolSettings.LastToolMandrelRadius * 2f;
            _Offset = _Diameter / 2f;
            AddEvent(currentSetName, null);
        }

        int places = 2;

        /// <summary>
        /// Saves the edge-finder state, the radius and the persisted readout switches; forced-on
        /// readouts in ReadoutsVisible are not saved.
        /// </summary>
        public override void SaveCommonSettings(CurrentSettings pgmset, bool clear)
        {
            pgmset.GetToolSettings.LastTraceEdgeFinder = IsDataTrue("edgefinder");
            pgmset.GetToolSettings.LastToolMandrelRadius = Diameter / 2f;
            pgmset.GetToolSettings.LastToolDGSTraceReadoutsVisible = JaltaRa.StringTools.CharArrayToString(ReadoutsSave);

            if (clear)
            {
                Clear();
            }
        }

        public override void SetReadouts(string switches)
        {
            switches.CopyTo(0,ReadoutsVisible,0,ReadoutsVisible.Length); // as can be modified by a button
            switches.CopyTo(0,ReadoutsSave,0,ReadoutsSave.Length); // as saved in the settings
        }

        public override string GetReadoutVisible()
        {
            return JaltaRa.StringTools.CharArrayToString(ReadoutsVisible);
        }

        public override void SetReadoutVisible(int ix, bool visible)
        {
            ReadoutsSave[ix] = ReadoutsVisible[ix] = visible ? '1' : '0';
        }

        /// <summary>
        /// Unlike the cut task, no readout has a Z-axis or offset exception here.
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
        /// Editable readouts 444 to 446 get ".Edit" appended through the ref parameter, where the
        /// cut task appends ".Clear".
        /// </summary>
        public override bool IsReadoutReadonly(ref string cmd)
        {
            switch (cmd)
            {
                case "Menu.400.444":
                case "Menu.400.445":
                case "Menu.400.446":
                    cmd += ".Edit";
                    return false;

                // lathes only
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
            return true; // normally called during redraw (scaling). Return true so that the DGS always gets refreshed
        }

        public override void SetControlPositionOrVisible(char variant, DrawImage control, string imageKey)
        {
            // Layout variant 'B' hides button 418, shows 450 and shifts three buttons east by 95
            // design pixels times the console X scale. Every other variant hides 450.
            if (variant == 'B')
            {
                if (imageKey == "Menu.400.418")
                {
                    control.Visible = false;
                }
                else if (imageKey == "Menu.400.450")
                {
                    control.Visible = true;
                }
                else if (imageKey == "Menu.400.432" || imageKey == "Menu.400.417" || imageKey == "Menu.400.420")
                {
                    control.InsertEast += 95d * this.ConsoleScale.X;
                }
            }
            else if (imageKey == "Menu.400.450")
            {
                control.Visible = false;
            }
        }

        public override bool IsImageControlVisible(string key, bool visible)
        {
            if (key == "offset") // offset number
            {
                return true; // leave it visible
            }
            else if (key == "Guide.400" || key == "Menu.400.418") // until we edge find - then its just a plain mandrel symbol
            {
                // Before edge finding ends, the guide is shown; afterwards the mandrel symbol
                // takes its place.
                return !IsDataTrue("edgefinder");
            }
            else if (key == "Mandrel.400" || key == "__IMG__Menu.400.450.png" || key == "Menu.400.441" ) // once we edge find
            {
                if (key == "Menu.400.441")
                {
                    return IsDataTrue("edgefinder") && ReadoutsVisible[1] == '1'; // has to be edge found and readout 1 visible
                }
                return IsDataTrue("edgefinder");
            }
            else if (key == "Menu.400.436" || key == "Menu.400.437")
            {
                return ReadoutsVisible[0] == '1';
            }
            else if (key == "Menu.400.442")
            {
                return ReadoutsVisible[2] == '1';
            }
            else if (key == "Menu.400.443")
            {
                return ReadoutsVisible[3] == '1';
            }

            else if (key == "Menu.400.444")
            {
                return ReadoutsVisible[4] == '1';
            }

            else if (key == "Menu.400.445")
            {
                return ReadoutsVisible[5] == '1';
            }

            else if (key == "Menu.400.446")
            {
                if (HideZAxis)
                {
                    return false;
                }
                return ReadoutsVisible[6] == '1';
            }

            else if (key == "Menu.400.448")
            {
                return ReadoutsVisible[7] == '1';
            }

            else if (key == "Menu.400.440")
            {
                return !HideZAxis;
            }

            return visible;
        }

        /// <summary>
        /// Pops the most recent display event and returns true; with none left it returns false,
        /// which abandons the reset.
        /// </summary>
        public override bool ResetDisplay() // if false abandon the entire reset sequence 
        {
            if (DisplayEvents.Count > 0)
            {
                DisplayEvents.Pop();
                return true;
            }
            return false;
        }

        public override bool ToggleEvent(string controlId) // true if we need a DcmReset()
        {
            if (controlId == "flip.offset")
            {
                _Offset *= -1;
                return false;
            }

            if (controlId == "start.move")
            {
                if (!IsReadoutVisible(4) || !IsReadoutVisible(5))
                {
                    SetTemporaryReadoutVisible(4);
                    SetTemporaryReadoutVisible(5);
                    return true;
                }
                return false;
            }

            if (controlId == "end.move")
            {
                RestoreReadoutVisible(4);
                RestoreReadoutVisible(5);
                return false;
            }

            // Starting edge finding clears the flag, so "edgefinder" true means a finished edge
            // find.
            if (controlId == "Menu.400.419") // start edge finder for trace
            {
                SetData("edgefinder", false);
                return false;
            }

            if (controlId == "Menu.400.423") // end edge finder for trace
            {
                SetData("edgefinder", true);
                return false;
            }

            if (controlId == "XXXXXX")
            {
                DisplayEvents.Push(controlId);
                return false;
            }

            // Unlike the cut task, commands not handled here are passed to the base class.
            return base.ToggleEvent(controlId);
        }

        public override string GetData(string key)
        {
            if (key == "mandrel.cutter.key")
            {
                return "Mandrel.400";
            }
            else if (key == "mandrel.cutter.search.key") // when clicked on the cutter
            {
                return "Guides.Cutter";
            }
            else if(key == "readout.tcmd")
            {
                // The tool readout text stays empty until an edge has been found.
                if (IsDataTrue("edgefinder"))
                {
                    return base.GetData(key);
                }
                else
                {
                    return "";
                }
            }

            return base.GetData(key);
        }

        /// <summary>
        /// Keeps the offset's sign and sets its size to half of _Diameter. Offsets above -0.0005
        /// count as positive: an offset of -3 with new diameter 8 becomes -4, while 0 becomes +4.
        /// </summary>
        public override void SetDiameter(double data)
        {
            base.SetDiameter(data);

            if(Offset < -0.0005)
            {
                _Offset = _Diameter / -2;
            }
            else
            {
                _Offset = _Diameter / 2;
            }
        }

        /// <summary>
        /// The offset takes effect only after edge finding; before that, positions are not shifted.
        /// </summary>
        public override double GetCalculatedOffset()
        {
            if (IsDataTrue("edgefinder"))
            {
                return Offset;
            }
            else
            {
                return 0d;
            }
        }

        /// <summary>
        /// Uses a plain ConsoleMenuEvent where the cut task uses ConsoleMenuEventCut; currentPoint
        /// is not used.
        /// </summary>
        public override ConsoleMenuEvent AddEvent(string controlId, PointD currentPoint)
        {
            CurrentEvent=new ConsoleMenuEvent(controlId, 1);
            MenuEvents.Push(CurrentEvent);
            return CurrentEvent;
        }
        
    }

}
