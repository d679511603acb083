/*
 * Runs the cut task: it decides which readouts, indicator bitmaps and buttons show, where the
 * indicator bitmaps sit on screen, and how the cutting tool's size, offset and scale sensitivity
 * are kept. The constructor loads the last-used values from dcm.PgmSet, and SaveCommonSettings
 * writes them back. Readout visibility is a pair of '1'/'0' char arrays. ReadoutsSave holds the
 * persisted choice, while ReadoutsVisible can be forced on for a while and then restored from it.
 * The cut indicator data (ciData) arrives later through SetCutIndicatorData, and until then
 * visibility, position and stats queries give false, "0" or empty results. Commands arrive as
 * string keys through ToggleEvent, SetData and GetData.
 */
using CommonSettings;
using JaltaRa;
using System;
using System.Collections.Generic;

namespace DrawTools
{
    public class ToolCutManager : TaskManagerBase
    {
        bool HideZAxis; // hide Z axis
        bool imperial;
        bool dirty;
        /// <summary>
        /// Index n holds '1' when readout n is shown. start.move can force entries on here without
        /// touching ReadoutsSave, and end.move copies the saved values back.
        /// </summary>
        public char[] ReadoutsVisible = new char[CommonSettings.CSconstants.NUMBER_OF_READOUTS]; // as can be modified by a button
        public char[] ReadoutsSave = new char[CommonSettings.CSconstants.NUMBER_OF_READOUTS]; // as saved in the settings
        /// <summary>
        /// Null until SetCutIndicatorData receives real data; every method that uses it checks for
        /// null first.
        /// </summary>
        CutIndicatorBase ciData;
        CommonSettings.SymbolLathe DGSLatheSymbol;

        // scaling buttons
        PointD arrowSize = new PointD(174, 58);
        /// <summary>
        /// Bitmap sizes and radial distances below are design-pixel values until SetConsoleScale
        /// multiplies them; GetDGSToolPosition uses them to turn a centre point into a bitmap's
        /// top-left corner.
        /// </summary>
        PointD indicatorSize = new PointD(124, 411);
        PointD arrowCrashSize = new PointD(29, 58);
        PointD scaleSize = new PointD(151, 294);
        PointD scalePointerSize = new PointD(53, 262);
        float arrowCrashOffset = 340;
        float arrowOffset = 268f;
        float indicatorOffset = 352f;
        float centreCircleOffsetX = 68.5f; // move actual bitmaps used to centre spot
        float centreCircleOffsetY = 68.5f;
        float centreCircleScaleOffsetX = 271.5f;
        float centreCircleScaleOffsetY = 271.5f;
        float scaleLift = 16f;

        // scale sensitivity
        float[] cutSensitivitySteps = {0.01f, 0.02f, 0.03f, 0.05f, 0.07f, 0.1f, 0.25f, 0.5f, 1f, 2f };
        /// <summary>
        /// The three sensitivity arrays run in parallel and share cutSensitivityStepIndex, so they
        /// must keep the same length and order; index 5 is the 0.1 step.
        /// </summary>
        string[] cutSensitivityStepsMET = { "0.01", "0.02", "0.03", "0.05", "0.07", "0.10", "0.25", "0.50", "1.00", "2.00" };
        string[] cutSensitivityStepsIMP = { "0.0004", "0.0008", "0.0010", "0.0020", "0.0030", "0.0040", "0.0100", "0.0200", "0.0400", "0.0800" };
        int cutSensitivityStepIndex = 5;

        Dictionary<string, string> _cutterImages = new Dictionary<string, string>();

        /// <summary>
        /// Mill, lathe and cut-station setups differ only in where the starting diameter comes from
        /// and which flags are set. All three push one initial ConsoleMenuEventCut named after the
        /// set.
        /// </summary>
        public ToolCutManager(string currentSetName, DrawControlManager dcm, CommonSettings.SymbolLathe latheSymbol)
            : base(currentSetName, dcm, DgsTaskType.CutTask)
        {
            imageMng = new Base.Images.ImageList();
            // A null argument returns at once, so ciData stays null here until the caller supplies
            // indicator data.
            SetCutIndicatorData(null);
            DGSLatheSymbol = latheSymbol;

            dcm.PgmSet.GetViewSettings.PointSymbol = true;
            dcm.PgmSet.GetViewSettings.Draw2dCross = false;
            DrawTools.App.AppManager.IsPointDrawZeroSymbolOnly = true; // cutter at zero 0

            HideZAxis = dcm.DGS.hideAxisZ;
            imperial = !dcm.PgmSet.DistanceMetric;

            // String.CopyTo throws if the saved switch string is shorter than NUMBER_OF_READOUTS
            // characters.
            SetReadouts(dcm.PgmSet.GetToolSettings.LastToolDGSCutReadoutsVisible);
            SetData("Hide.Cutter",true);
            // A lathe uses the symbol's drawn diameter. A cut station uses its cut-edge length and
            // takes its cutter-hide and rotate flags from the symbol. Anything else doubles the
            // stored cutter radius and turns on readout 2 in both arrays, so that choice is saved
            // too.
            if (IsLathe && latheSymbol != null)
            {
                _Diameter = latheSymbol.GetDrawnDiameter();
            }
            else if (IsCutStation && latheSymbol != null)
            {
                _Diameter = latheSymbol.GetCutEdgeLength();
                SetData("Hide.Cutter", latheSymbol.IsTrackerUsed);
                SetData("Show.Rotate", latheSymbol.IsRotationAllowed);
            }
            else
            {
                _Diameter = dcm.PgmSet.GetToolSettings.LastToolCutterRadius * 2;
                SetReadoutVisible(2, true);
            }
            _Offset = dcm.PgmSet.GetToolSettings.LastToolCutterOffset;

            cutSensitivityStepIndex = dcm.PgmSet.GetToolSettings.LastToolDGSSensitivityIndex;
            // An out-of-range saved index falls back to Length / 2, which is 10 / 2 = 5, the 0.1
            // step.
            if (cutSensitivityStepIndex < 0 || cutSensitivityStepIndex >= cutSensitivitySteps.Length)
            {
                cutSensitivityStepIndex = cutSensitivitySteps.Length / 2;
            }

            dcm.PaintMng.ConsolePaintEntityCount = -100; // special big count to keep screen fresh

            AddEvent(currentSetName, null);
        }

        public override void SaveCommonSettings(CurrentSettings pgmset, bool clear)
        {
            // Only ReadoutsSave is written, so readouts that were forced on for a move are not
            // persisted. The diameter is halved to match the constructor's doubling of the radius.
            pgmset.GetToolSettings.LastToolDGSCutReadoutsVisible = JaltaRa.StringTools.CharArrayToString(ReadoutsSave);
            pgmset.GetToolSettings.LastToolCutterRadius = Diameter / 2;
            pgmset.GetToolSettings.LastToolCutterOffset = Offset;
            pgmset.GetToolSettings.LastToolDGSSensitivityIndex = cutSensitivityStepIndex;

            if (clear)
            {
                Clear();
            }
        }

        /// <summary>
        /// The console scale is copied into ciData only here, so a later SetConsoleScale does not
        /// reach an indicator that is already attached.
        /// </summary>
        public void SetCutIndicatorData(CutIndicatorBase dataIn)
        {
            if (dataIn == null)
            {
                return;
            }
            ciData = dataIn;
            // A new indicator starts with every part hidden until a show.scale command arrives.
            ciData.SetState(CutState.HideAll);
            ciData.ConsoleScaleX = (float)ConsoleScale.X; // to sense the console control design scale setting
            ciData.ConsoleScaleY = (float)ConsoleScale.Y; // to sense the console control design scale setting

        }

        /// <summary>
        /// Each field is multiplied in place, so each call compounds on whatever scaling earlier
        /// calls applied. For example, scale 0.5 turns arrowOffset 268 into 134, and a second call
        /// gives 67.
        /// </summary>
        public override void SetConsoleScale(PointD scale)
        {
            base.SetConsoleScale(scale);
            arrowSize.X *= scale.X;
            arrowSize.Y *= scale.Y;
            indicatorSize.X *= scale.X;
            indicatorSize.Y *= scale.Y;
            arrowOffset *= (float)scale.X;
            indicatorOffset *= (float)scale.X;
            arrowCrashSize.X *= scale.X;
            arrowCrashSize.Y *= scale.Y;
            scaleSize.X *= scale.X;
            scaleSize.Y *= scale.Y;
            scalePointerSize.X *= scale.X;
            scalePointerSize.Y *= scale.Y;


            arrowCrashOffset *= (float)scale.X;
            scaleLift *= (float)scale.Y;
            centreCircleOffsetX *= (float)scale.X;
            centreCircleOffsetY *= (float)scale.X;
            centreCircleScaleOffsetX *= (float)scale.X;
            centreCircleScaleOffsetY *= (float)scale.X;
        }

        public override void SetReadouts(string switches)
        {
            switches.CopyTo(0,ReadoutsVisible,0,ReadoutsVisible.Length); // as can be modified by a button
            switches.CopyTo(0, ReadoutsSave, 0, ReadoutsSave.Length); // as saved in the settings
        }

        public override void SetReadoutVisible(int ix, bool visible)
        {
            ReadoutsSave[ix] = ReadoutsVisible[ix] = visible ? '1' : '0';
        }

        public override string GetReadoutVisible()
        {
            return JaltaRa.StringTools.CharArrayToString(ReadoutsVisible);
        }

        /// <summary>
        /// Index 8 depends only on the Z-axis setting, and index 6 is hidden whenever Z is hidden.
        /// Index 7 is shown whenever the offset is non-zero, so an offset of 0.2 shows it even when
        /// ReadoutsVisible[7] is '0'.
        /// </summary>
        public override bool IsReadoutVisible(int ix)
        {
            if (ix == 8)
            {
                return !HideZAxis;
            }
            
            if ( ix == 6 && HideZAxis)
            {
                return false;
            }

            if (ix == 7 && ! SurveyMaths.iszero(_Offset)) // if the cutter is offset then show it regardless 
            {
                return true;
            }
            return ReadoutsVisible[ix] == '1';
        }

        /// <summary>
        /// cmd is passed by ref because some cases rewrite it: "Menu.400.444" comes back as
        /// "Menu.400.444.Clear" and is editable. Keys not matched here, and the lathe-only keys on
        /// other machines, are decided by the base class.
        /// </summary>
        public override bool IsReadoutReadonly(ref string cmd)
        {
            switch (cmd)
            {
                case "Menu.400.444":
                case "Menu.400.445":
                case "Menu.400.446":
                    cmd += ".Clear";
                    return false;

                case "Menu.400.436":
                    return false;

                // lathes only
                case "Menu.400.447":
                case "Menu.400.437":
                    if (IsLathe)
                    {
                        return true;
                    }
                    break;

                case "Menu.400.442":
                case "Menu.400.443":
                case "Menu.400.449":
                    return true;

                case "Readout.Distance":
                case "Readout.BearingFrom":
                    return true;
            }

            return base.IsReadoutReadonly(ref cmd);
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
        /// On a cut station the new length is also pushed into the lathe symbol's cut edge; in
        /// every case it replaces _Diameter.
        /// </summary>
        public override void SetDiameter(double data)
        {
            if (IsCutStation && DGSLatheSymbol != null)
            {
                DGSLatheSymbol.SetCutEdgeLength(data, false);
            }

            _Diameter = data;
        }

        public override void SetBitmapData(string key, global::Base.Images.BitmapObject bmp)
        {
            base.SetBitmapData(key, bmp);
        }

        public override double GetCalculatedOffset()
        {
            return Offset;
        }

        /// <summary>
        /// Only the "Set.Dirty" command sets this flag, and nothing in this class clears it.
        /// </summary>
        public override bool IsDirty()
        {
            return dirty;
        }

        public override void SetControlPositionOrVisible(char variant, DrawImage control, string imageKey)
        {
            // On a cut station this button's two images, list slots 0 and 1, are replaced by the
            // ".10" and ".11" variants of the standard button for the symbol's shape. A slot is
            // left unchanged when its variant key is missing from imageMng.
            if (imageKey == "Menu.203.260"  && IsCutStation && DGSLatheSymbol != null)
            {
                string imageKeyOutside = CommonSettings.SymbolCutStation.GetStandardToolButtonKey(DGSLatheSymbol.ShapeName,DGSLatheSymbol.RotationAllowed, 260);
                string imageKeyAC = "Menu.203." + imageKeyOutside + ".10";
                string imageKeyC = "Menu.203." + imageKeyOutside + ".11";
                if (imageMng.ContainsKey(imageKeyAC))
                {
                    control.SetImageInList(0,imageMng.GetImageObject(imageKeyAC));
                }
                if (imageMng.ContainsKey(imageKeyC))
                {
                    control.SetImageInList(1,imageMng.GetImageObject(imageKeyC));
                }
            }
            else if(CurrentEvent!=null && CurrentEvent.IsControlHidden(imageKey))
            {
                control.Visible = false;
            }
        }

        /// <summary>
        /// With no indicator data, every key is hidden, including keys that would otherwise return
        /// the caller's default.
        /// </summary>
        public override bool IsImageControlVisible(string key, bool visible)
        {
            if (ciData == null)
            {
                return false;
            }

            switch (key)
            {
                case "Menu.400.449":
                    return !IsDataTrue("Hide.RPM");
                case "Cutter.600":
                    // Each visibility query for the cutter also updates ciData's stats state, so
                    // this check has a side effect.
                    ciData.SetStats(true, false,false);
                    return !IsDataTrue("Hide.Cutter");
                case "offset":
                    return (ciData.IndicatorVisible || ciData.CentreRingVisible);
                case "scale":
                    return (ciData.IndicatorVisible);
                case "Menu.600.452":
                    return IsDataTrue("Show.Rotate");

                case "Menu.600.459": 
                    return (ciData.PaintData.IsCrashArrowVisible);
                case "Menu.600.460":
                    return (ciData.PaintData.IsArrowVisible);
                case "Menu.600.461":
                    return ciData.PaintData.IsIndicatorVisible && ciData.PaintData.IsIndicatorRedPlusVisible; 
                case "Menu.600.469":
                    return ciData.PaintData.IsIndicatorVisible && ciData.PaintData.IsIndicatorRedMinusVisible; 
                case "Menu.600.463":
                    return ciData.PaintData.IsCentreRingVisible;
                case "Menu.600.464":
                    return ciData.PaintData.IsCentreScaleVisible;

                case "Menu.600.465":
                    return ciData.PaintData.IsScaleGraduationVisible; 
                case "Menu.600.466":
                    return ciData.PaintData.IsScalePlusVisible;
                case "Menu.600.467":
                    return ciData.PaintData.IsScaleMinusVisible;

                // readouts
                case "Menu.400.436":
                case "Menu.400.437":
                    return ReadoutsVisible[0] == '1';
                case "Menu.400.447": 
                    return ReadoutsVisible[1] == '1';
                case "Menu.400.442": 
                    return ReadoutsVisible[2] == '1';
                case "Menu.400.443": 
                    // The offset readout also needs the indicator to report the offset as visible
                    // at this moment.
                    return ciData.IsOffsetVisibleNow && ReadoutsVisible[3] == '1';
                case "Menu.400.444": 
                    return ReadoutsVisible[4] == '1';
                case "Menu.400.445": 
                    return ReadoutsVisible[5] == '1';
                case "Menu.400.446": 
                    if (HideZAxis)
                    {
                        return false;
                    }
                    return ReadoutsVisible[6] == '1';
                case "Menu.400.448":
                    // Same rule as IsReadoutVisible(7): a non-zero offset shows the readout
                    // whatever the switch says.
                    return !SurveyMaths.iszero(_Offset) || ReadoutsVisible[7] == '1';
                case "Menu.400.440":
                    if (HideZAxis)
                    {
                        return false;
                    }
                    return true;

                default:
                    return visible;
            }
        }

        public override bool ResetDisplay() // if false abandon the entire reset sequence 
        {
            return false;
        }

        /// <summary>
        /// Only "redraw.now" (when the indicator asks for a redraw), "Serial" and "start.move"
        /// (when readout 4 or 5 was hidden) return true. All other commands, known or not, return
        /// false after any side effects.
        /// </summary>
        public override bool ToggleEvent(string controlId) // true if we need a DcmReset()
        {
            if (controlId == "advanced.off")
            {
                return false;
            }

            if (controlId == "RebuildAll")
            {
                return false;
            }

            if (controlId == "After.RebuildAll")
            {
                return false;
            }

            if (controlId == "Redraw.All.SetState")
            {
                return false;
            }

            if (controlId == "CancelFunction")
            {
                return false;
            }

            if (controlId == "hide.brgdst")
            {
                return false;
            }

            if (controlId == "serial.idle")
            {
                return false;
            }

            if (controlId == "redraw.now")
            {
                return ciData != null && ciData.PaintData.IsRedrawRequired;
            }

            // "Serial" returns true even when no indicator is attached.
            if (controlId == "Serial") // serial
            {
                if (ciData != null)
                {
                    ciData.SetSerialTicks();
                    if (ciData.IsAutoClickAvailable())
                    {
                        // The "click.lock" flag is set only when the indicator offers an automatic
                        // click after the serial tick.
                        SetData("click.lock", true);
                    }
                }
                return true;
            }

            if (controlId == "clear")
            {
                SetData("allowpan", false);
            }
            else if (controlId == "20.Clear.Path" || controlId == "Menu.600.428") // Menu.600.428 is for Lathes
            {
                SetData("allowpan", true);
                SetData("Hide.RPM", false);
                SetData("Reset.RPM", true);
                RestoreReadoutVisible(4);
                RestoreReadoutVisible(5);
            }


            else if (controlId.StartsWith("sensitivity."))
            {
                int step = cutSensitivityStepIndex;
                // If parsing fails, TryParse sets step to 0, which the range check then rejects,
                // so the current index is kept.
                if (int.TryParse(controlId.Substring("sensitivity.".Length), out step) && step >= 1 && step <= cutSensitivitySteps.Length)
                {
                    // Buttons count from 1, so "sensitivity.3" selects index 2. A step outside
                    // 1..10 is ignored.
                    step--; // its a one base index on the button
                    cutSensitivityStepIndex = step;
                    if (ciData != null)
                    {
                        ciData.SetData("StepIndex", step);
                    }
                }
            }

            else if (controlId == "show.scale")
            {
                if (ciData != null)
                {
                    ciData.SetState(CutState.ShowScales);
                }
            }
            else if (controlId == "hide.scale")
            {
                if (ciData != null)
                {
                    ciData.SetState(CutState.HideScales);
                }
            }
            else if (controlId == "hide.all")
            {
                if (ciData != null)
                {
                    ciData.SetState(CutState.HideAll);
                }
            }

            else if (controlId == "hide.offset")
            {
                // SetReadoutVisible writes both arrays, so hiding readout 7 here is also saved.
                if (!IsOffset() && IsReadoutVisible(7))
                {
                    SetReadoutVisible(7, false);
                }
            }
            else if (controlId == "flip.offset")
            {
                // Only the sign changes; the offset's size is kept.
                _Offset *= -1;
            }

            else if (controlId == "start.move")
            {
                // Readouts 4 and 5 are forced on only in ReadoutsVisible, and end.move restores
                // both from ReadoutsSave.
                if(!IsReadoutVisible(4) || !IsReadoutVisible(5))
                {
                    SetTemporaryReadoutVisible(4);
                    SetTemporaryReadoutVisible(5);
                    return true;
                }
            }
            else if (controlId == "end.move")
            {
                RestoreReadoutVisible(4);
                RestoreReadoutVisible(5);
            }

            else if (controlId == "Set.Dirty")
            {
                dirty = true;
            }
            else
            {
                return false; // no control change
            }

            return false;
        }

        /// <summary>
        /// For each indicator bitmap key, the method writes the bitmap's top-left corner into
        /// imagePosition and, where the bitmap turns, sets rotationToApply. It returns false for
        /// unknown keys or when no indicator is attached.
        /// </summary>
        public override bool GetDGSToolPosition(string key, PointD imagePosition, PointD screenOrBitmapCenterPointD, ref float rotationToApply) // core rotation position and rotation 
        {
            if (ciData == null)
            {
                return false;
            }

            if (key == "Menu.600.460")
            {
                rotationToApply = ciData.GetIndicatorRotation(CutIndicatorBase.RotationType.Arrow, true);
                PointD pv = new PointD(screenOrBitmapCenterPointD);
                // The arrow is moved out from the centre along its rotation plus 90 by
                // arrowOffset. Then it is centred horizontally and mirrored about the centre's Y.
                // For example, with centre Y 300, moved Y 568 and height 58: 600 - 568 - 29 = 3.
                SurveyMaths.traverse(rotationToApply + 90f, arrowOffset, pv);
                pv.X -= arrowSize.X / 2;
                pv.Y = screenOrBitmapCenterPointD.Y * 2 - pv.Y - arrowSize.Y / 2;
                imagePosition.Copy(pv);
                return true;
            }
            else if (key == "Menu.600.459")
            {
                rotationToApply = ciData.GetTargetRotationOfView(ciData.PaintData.PreviousRotationArrow);
                PointD pv = new PointD(screenOrBitmapCenterPointD);
                // The crash arrow uses the previous arrow rotation, and its radius shrinks by the
                // indicator's crash-target screen shift.
                SurveyMaths.traverse(rotationToApply + 90f, arrowCrashOffset - ciData.CrashTargetScreenShift, pv);
                pv.X -= arrowCrashSize.X / 2;
                pv.Y = screenOrBitmapCenterPointD.Y * 2 - pv.Y - arrowCrashSize.Y / 2;
                imagePosition.Copy(pv);
                return true;

            }
            else if (key == "Menu.600.461" || key == "Menu.600.469")
            {
                // The plus and minus indicators share one position and rotation;
                // IsImageControlVisible decides which of them is shown.
                rotationToApply = ciData.GetIndicatorRotation(CutIndicatorBase.RotationType.Indicator, true);
                PointD pv = new PointD(screenOrBitmapCenterPointD);
                SurveyMaths.traverse(rotationToApply + 90f, indicatorOffset, pv);
                pv.X -= indicatorSize.X / 2;
                pv.Y = screenOrBitmapCenterPointD.Y * 2 - pv.Y - indicatorSize.Y / 2;
                imagePosition.Copy(pv);
                return true;
            }
            else if (key == "Menu.600.463")
            {
                PointD pvMoving = new PointD(screenOrBitmapCenterPointD);
                PointD pvScreenCentre = new PointD(screenOrBitmapCenterPointD);
                SurveyMaths.traverse(ciData.CentreCircleOffsetBearing, ciData.CentreCircleOffsetDistance, pvScreenCentre);
                pvMoving.Offset(-centreCircleOffsetX, -centreCircleOffsetY);
                // The ring's outward shift grows with the square root of the offset distance. For
                // example, a distance of 0.5 gives sqrt(0.5 × 2,000,000) = 1000, then 1000 / 2000
                // × 240 = 120 pixels.
                double scaleMax = Math.Sqrt(Math.Abs(ciData.CentreCircleOffsetDistance) * 2000000) / 2000 * 240d;
                // The ring moves only when the offset exceeds a third of the current step. At step
                // 0.1 that means more than about 0.033; smaller offsets leave it at the centre.
                if (Math.Abs(ciData.CentreCircleOffsetDistance) > cutSensitivitySteps[cutSensitivityStepIndex] / 3d)
                {
                    SurveyMaths.traverse(SurveyMaths.degrees(ciData.CentreCircleOffsetBearing), -scaleMax, pvMoving); // this now puts the circle on the outside extreme scale circle
                }
                // The result works out to 2 × centre.Y − moved Y − 2 × centreCircleOffsetY, which
                // mirrors Y in the same way as the other bitmaps.
                double gap = (pvMoving.Y - pvScreenCentre.Y) * 2;
                imagePosition.Copy(pvMoving.X, pvMoving.Y - gap - centreCircleOffsetY * 2);  // rebase newY to be on bottom edge of circle
                return true;
            }
            else if (key == "Menu.600.464")
            {
                // The centre scale is only offset from the centre; it is not rotated and
                // rotationToApply is left unchanged.
                PointD pvCentreCircle = new PointD(screenOrBitmapCenterPointD);
                pvCentreCircle.Offset(-centreCircleScaleOffsetX, -centreCircleScaleOffsetY);
                imagePosition.Copy(pvCentreCircle);
                return true;
            }
            
            
            else if (key == "Menu.600.465")
            {
                rotationToApply = ciData.PaintData.TargetBearingScaleComponents;
                PointD pvScale = new PointD(screenOrBitmapCenterPointD);
                pvScale.X -= scaleSize.X / 2;
                pvScale.Y = screenOrBitmapCenterPointD.Y * 2 - pvScale.Y - scaleSize.Y / 2;
                imagePosition.Copy(pvScale);
                return true;
            }
            else if (key == "Menu.600.466" || key == "Menu.600.467")
            {
                // Both scale pointers follow the scale bearing: plus sits at scaleLift +
                // ScaleScreenShift, and minus at scaleLift − ScaleScreenShift.
                rotationToApply = ciData.PaintData.TargetBearingScaleComponents;
                PointD pv = new PointD(screenOrBitmapCenterPointD);
                if(key == "Menu.600.466")
                {
                    SurveyMaths.traverse(ciData.PaintData.TargetBearingScaleComponents, scaleLift + ciData.ScaleScreenShift, pv);
                }
                else
                {
                    SurveyMaths.traverse(ciData.PaintData.TargetBearingScaleComponents, scaleLift - ciData.ScaleScreenShift, pv);
                }
                pv.X -= scalePointerSize.X / 2;
                pv.Y = screenOrBitmapCenterPointD.Y * 2 - pv.Y - scalePointerSize.Y / 2;
                imagePosition.Copy(pv);
                return true;
            }

            return false;
        }

        public override void SetData(string key)
        {
            base.SetData(key);
        }

        public override void SetData(string key, string data)
        {
            if (key == "zoom.display.save") // this simply remembers the current zoom level for cut to use
            {
                // The last character (the unit) is dropped, so "50m" stores a zoom of 50. Values
                // of one character or less are skipped, but the key is still passed to the base
                // class.
                if (ciData != null && ! string.IsNullOrEmpty(data) && data.Length > 1)
                {
                     // cut only cares about the numeric quantity - the 'm' is redundant
                    ciData.CurrentZoomShown = (int)CommonSettings.CStools.GetQty(data.Substring(0, data.Length - 1));
                }

                base.SetData(key, data);
            }
            else if (key == "redraw.now")
            {
                if (ciData != null)
                {
                    // "redraw.now" only stops the indicator's redraw and is not passed to the base
                    // class.
                    ciData.SetState(CutState.StopRedraw);
                }
            }
            else
            {
                base.SetData(key, data);
            }
        }

        /// <summary>
        /// String queries from the console. The indicator-based keys return "0" or empty while no
        /// indicator is attached, and keys not handled here go to the base class.
        /// </summary>
        public override string GetData(string key)
        {
            if (key == "is.cut.stats")
            {
                if(ciData ==null || ! ciData.IsStatsMessageAvailable())
                {
                     return "0";
                }
                else
                {
                    return "1";
                }
            }
            else if (key == "cut.stats")
            {
                if(ciData !=null )
                {
                    // Reading the message also clears the stats, so a second read gets whatever
                    // ciData holds after clearing; callers check "is.cut.stats" first.
                    string msg = ciData.GetStatsMessage();
                    ciData.ClearStats();
                    return msg;
                }
                else
                {
                    return string.Empty;
                }
            }

            else if (key == "sensitivity")
            {
                // This is the zero-based index, one less than the number used by the
                // "sensitivity.N" buttons.
                return cutSensitivityStepIndex.ToString();
            }

            else if (key == "Extra.Cut.Full.Draw")
            {
                if(ciData == null)
                {
                    return "0";
                }
                else
                {
                    return ciData.IsExtraCutDrawRequired();
                }
            }

            else if (key == "redraw.now")
            {
                if(ciData == null || ! ciData.PaintData.IsRedrawRequired)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }

            else if (key == "sensitivity.display")
            {
                if (imperial)
                {
                    return cutSensitivityStepsIMP[cutSensitivityStepIndex];
                }
                else
                {
                    return cutSensitivityStepsMET[cutSensitivityStepIndex];
                }
            }

            else if (key == "mandrel.cutter.key")
            {
                return "Cutter.600";
            }
            else if (key == "mandrel.cutter.search.key") // when clicked on the cutter
            {
                // A mill searches for the cutter guide; any other product searches for the
                // tool-holder guide.
                if(Product == "mill")
                {
                    return "Guides.Cutter";
                }
                return "Guides.Tool-Holder";
            }
            else if (key == "readout.tcmd")
            {
                
                // A mill uses the base text, and other products describe the lathe symbol. Without
                // a symbol the base text is used here too.
                if (Product == "mill")
                {
                    return base.GetData(key);
                }
                else if (DGSLatheSymbol != null)
                {
                    return DGSLatheSymbol.GetDescriptionShort(App.PgmSet.DistanceImperial);
                }
            }

            return base.GetData(key);
        }

        /// <summary>
        /// currentPoint is not used; each call replaces CurrentEvent and stacks it on MenuEvents.
        /// </summary>
        public override ConsoleMenuEvent AddEvent(string controlId, PointD currentPoint)
        {
            CurrentEvent = new ConsoleMenuEventCut(controlId, 1);
            MenuEvents.Push(CurrentEvent);
            return CurrentEvent;
        }
    }
    
}
