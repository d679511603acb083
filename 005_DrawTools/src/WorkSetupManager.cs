using System;
using JaltaRa;
using DrawTools.App;
using ControlManagerConsole;
using System.Collections.Generic;
using System.Collections;
using Base.Drawing;

namespace DrawTools
{
    /// <summary>
    /// Work Setup manager for all new setup routines.
    /// </summary>
    public class WorkSetupManager:TaskManagerBase
    {
        /// <summary>
        /// Current setup
        /// </summary>
        private WorkSetupMenu200 currentSetup;

        /// <summary>
        /// Last parent id.
        /// </summary>
        private WorkSetupMenu200 parentId;

        /// <summary>
        /// Step. Used for reversing console when needed.
        /// </summary>
        private int step;

        /// <summary>
        /// Mandrel used for calculations.
        /// </summary>
        public double MandrelRadiusUsed;

        /// <summary>
        /// Current sewup data manager.
        /// </summary>
        public SetupDataBase CurrentSetupDataMng;

        private ResourcesBase.FileFolderManager folderMng;

        /// <summary>
        /// Main constructor.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="scale"></param>
        /// <param name="Appin"></param>
        /// <param name="fileMng"></param>
        /// <param name="finished"></param>
        /// <param name="productIn"></param>
        public WorkSetupManager(string parent, PointD scale, AppManager Appin, ResourcesBase.FileFolderManager fileMng, bool finished, string productIn)
            : base(Appin, DgsTaskType.WorkSetupTask)
        {
            // ParentMenu must be set before StartSetup, which uses it to create the first event.
            ParentMenu = parent;
            folderMng = fileMng;
            Product = productIn;
            CurrentViewType = DgsViewType.WorkSetupView;
            // The stored setting is a radius, and the diameter is twice it. SaveCommonSettings
            // halves it back.
            _Diameter = App.PgmSet.GetToolSettings.LastToolMandrelRadius * 2;
            SetConsoleScale(scale);
            // StartSetup runs before imageMng is created, so anything reached from it sees a null
            // image list.
            StartSetup(ParentMenu, finished);

            // SetControlPositionOrVisible returns early while this is null.
            imageMng = new Base.Images.ImageList();

        }

        /// <summary>
        /// Start the setup for current
        /// </summary>
        /// <param name="currentSetupName"></param>
        public override void StartSetup(string currentSetupName, bool finished)
        {
            Clear();
            currentSetup = ConsoleMenuEvent.GetSetupId(currentSetupName);
            // Finished setups begin one step further on. AddEvent then adds one, so the first
            // event is step 2 or 3.
            step = (finished) ? 2 : 1;
            // No point is passed and there is no prior event yet, so MoveForward is not called for
            // the first event.
            AddEvent(currentSetupName, null);

        }

        /// <summary>
        /// Save last diameter and clear.
        /// </summary>
        /// <param name="pgmset"></param>
        /// <param name="clear"></param>
        public override void SaveCommonSettings(CommonSettings.CurrentSettings pgmset, bool clear)
        {
            // Mandrel is radius.
            pgmset.GetToolSettings.LastToolMandrelRadius = Diameter / 2;
            if (clear)
                Clear();
        }

        /// <summary>
        /// Draw symbol for profile chosen.
        /// </summary>
        /// <param name="controlImage"></param>
        /// <param name="preview"></param>
        /// <param name="key"></param>
        public override void DrawLineItemSymbol(Base.Images.BitmapObject controlImage, Base.Images.BitmapObject preview, string key)
        {
            // Set initial points (need something to start with).
            if (controlImage == null || preview == null)
                return;

            // The preview is drawn at the fixed spot (85, 45) scaled by the console scale. For
            // example, a scale of 2 puts it at (170, 90) and doubles its size.
            using (Base.Drawing.GraphicsObject g = Base.Platform.GetGraphics(controlImage, Base.Drawing.GraphicsObject.StatisticsSubject(Base.Drawing.GraphicsObject.StatisticsSource.Util|Base.Drawing.GraphicsObject.StatisticsSource.BitmapObject)))
            {
                DrawAdditionalSymbols(g, key);
                DrawingToolsEx.DrawImage(g, preview, new Rectangle((int)(85 * ConsoleScale.X), (int)(45 * ConsoleScale.Y), (int)(preview.Size.Width * ConsoleScale.X), (int)(preview.Size.Height * ConsoleScale.Y)));
            }
        }

        /// <summary>
        /// Setcontrol image position if parent is not menu for station setup (skipped). Add item id as needed.
        /// </summary>
        /// <param name="control"></param>
        /// <param name="variant"></param>
        /// <param name="key"></param>
        public override void SetControlPositionOrVisible(char variant, DrawImage control, string key)
        {
            if (CurrentEvent != null && CurrentEvent.IsControlHidden(key))
                control.Visible = false;

            if (imageMng == null)
                return;

            if (control.Visible == true && imageMng.ContainsKey(key))
            {
                // Need to save profile bitmap since it is changing with each reload. Only using for menu 221-223 (line)
                if (ParentMenu == "Menu.221" || ParentMenu == "Menu.222" || ParentMenu == "Menu.223")
                {
                    // If a selected profile is already there, update it. If not, add it.
                    string key1 = ParentMenu + ".1";
                    string key2 = ParentMenu + ".2";
                    if (!IsBitmapSaved(key1))
                        SetBitmapSaved(key1, control.TheImage);
                    Base.Images.BitmapObject imgprofile = imageMng.GetImageObject(key);

                    // Index 0 is the normal image and index 1 the pressed image.
                    control.SetImageInList(0, GetBitmapSaved(key1)); // Always use index 0 to reference normal image and saved image.
                    DrawLineItemSymbol(control.TheImage, imgprofile, key);

                    if (!IsBitmapSaved(key2))
                        SetBitmapSaved(key2, control.TheImagePressed);
                    control.SetImageInList(1, GetBitmapSaved(key2));

                    DrawLineItemSymbol(control.TheImagePressed, imgprofile, key);
                }
            }
        }

        /// <summary>
        /// Toggle the displayed event and set up current event based on new inputs if valid.
        /// </summary>
        /// <param name="controlId"></param>
        /// <returns></returns>
        public override bool ToggleEvent(string controlId)
        {
            // These ids never change the console.
            if (controlId == "Serial" || controlId == "RebuildAll" || controlId == "Cutter")
                return false;

            // Only for setup menus not menu.xxx.end
            if (controlId.StartsWith("Menu."))
            {
                // Special case - machine readout changes between move to O.D. and move to I.D. so need to show the correct control to keep the console consistent
                // for the management of menu events.
                if (IsCutStation && controlId == "Menu.220.286")
                {
                    CurrentEvent.HideItem((int)ControlManagerConsole.WorkSetupMenu200.MoveToIDMactRead);
                    CurrentEvent.ShowItem((int)ControlManagerConsole.WorkSetupMenu200.MoveToODMactRead);
                }

     
                // Let manager itself do whatever.
                CurrentSetupDataMng.ToggleEvent(controlId, CurrentEvent);
                // If an error, it will set the Stop button as necessary and when stop pressed, the CloseNow will be set.
                CloseNow = CurrentSetupDataMng.CloseNow;
                // Closing a cut station also drops the whole event stack.
                if (IsCutStation && CloseNow)
                    MenuEvents.Clear(); // to remove always used for cut station
            }
            else if (controlId == "Setup.End")
            {
                // Make DGS tool visible (also, pick in Autocad will restart the commands itself).
                CurrentEvent.SetHiddenControls(controlId, 0);
            }
            // Always false, so the caller does not treat a toggle as moving on.
            return false; // while we are using a done button
        }

        /// <summary>
        /// Set Current event based on parent.
        /// </summary>
        /// <param name="controlId"></param>
        /// <returns></returns>
        private ConsoleMenuEvent SetCurrentEvent(string controlId)
        {
            // Lathe events are numbered by step, and the others by stack depth plus one.
            if (IsLathe)
                return new ConsoleMenuEventLatheSetup(controlId, step, (int)parentId);
            else if (IsCutStation)
                return new ConsoleMenuEventCutStationSetup(controlId, MenuEvents.Count + 1, (int)parentId);
            return new ConsoleMenuEvent(controlId, MenuEvents.Count + 1, (int)parentId);
        }

        /// <summary>
        /// Get data
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public override string GetData(string key)
        {
            // Only "Message" goes to the setup; other keys use the base lookup.
            if (key == "Message")
            {
                return CurrentSetupDataMng.GetExtraData(key);
            }
            return base.GetData(key);
        }

        /// <summary>
        /// To also get arrays, as needed.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public override ArrayList GetArrayData(string key)
        {
            if (key == "SetupPoints")
            {
                return CurrentSetupDataMng.GetArrayData(key);
            }
            return base.GetArrayData(key);
        }


        /// <summary>
        /// Check if image is visible.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="visible"></param>
        /// <returns></returns>
        public override bool IsImageControlVisible(string key, bool visible)
        {
            // These readouts follow the setup's own visibility flag, not the hidden state of the
            // event.
            if (key == "Menu.400.436" || key == "Menu.400.4362" ||  key == "Menu.400.437" || key == "Menu.400.4372" || key == "Menu.400.441" )
            {
                return CurrentSetupDataMng.IsReadoutVisible();
            }
            // special case - so we don't need to add a hidden state (and probably a bunch of extra code for some).
            else if (CurrentEvent != null)
                return !CurrentEvent.IsControlHidden(key);
            return visible;
        }

        /// <summary>
        /// Is the first ReadoutVisible true. Use this whenever possible.
        /// </summary>
        /// <returns></returns>
        public override bool IsReadoutVisible()
        {
            return CurrentSetupDataMng.IsReadoutVisible();
        }

        /// <summary>
        /// If readout visible at index ix. So far, we are doing up to two readouts using this call per control.
        /// </summary>
        /// <param name="ix"></param>
        /// <returns></returns>
        public override bool IsReadoutVisible(int ix)
        {
            // Special case - last readout (index 2) is conditionally hidden.
            if (ix == 2 && CurrentEvent != null)
                return !CurrentEvent.IsControlHidden("Menu.400.442");
            return CurrentSetupDataMng.IsReadoutVisible(ix);
        }

        /// <summary>
        /// All readout boxes are masked unless needed.
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public override bool IsReadoutReadonly(ref string cmd)
        {
            if (string.IsNullOrEmpty(cmd))
                return false;

            // LINE, CUTOUT LINE, ANGLED LINE. Box size only.
            if (ParentMenu == "Menu.221" || ParentMenu == "Menu.223")
            {
                // For these parents every box is read only except these message boxes.
                if (cmd == "Menu.221.264" || cmd == "Menu.223.264" || cmd == "Menu.221.266") // Message box. 221 is not used, but preserved for reference of adding editing to 221 if needed later.
                    return false;
                return true;
            }
            // CLOCK READOUT (Mark to mark box and GD box) - could add no change to color for mark-to-make.
            else if (ParentMenu == "Menu.210" || ParentMenu == "Menu.230" || ParentMenu == "Menu.240")
            {
                // Other boxes for these parents fall through to the base rule.
                if (cmd == "Menu.400.4362" || cmd == "Menu.400.4372" || cmd == "Menu.400.442") // start degrees and distance.
                    return true;
            }
            else if (CurrentEvent != null && CurrentEvent.IsControlHidden(cmd))
                return true;

            return base.IsReadoutReadonly(ref cmd);
        }

        /// <summary>
        /// Get calculation type
        /// </summary>
        /// <returns></returns>
        public WorkSetupCalculationType GetCalculationType()
        {
            // Override for getting back.
            if (CurrentEvent != null && CurrentEvent.id == (int)WorkSetupMenu200.CBMarkIDSetup)
                return WorkSetupCalculationType.Restart;
            return CurrentSetupDataMng.GetCalculationType();
        }

        /// <summary>
        /// Calculate last point.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="tol"></param>
        /// <param name="rotation"></param>
        /// <param name="alignType"></param>
        /// <param name="finalCalcs"></param>
        /// <returns></returns>
        public bool SetCalculatedPoint(PointD point, double tol, ref double rotation, ref SetupDataBase.VertexToAlign alignType, bool finalCalcs)
        {
            // The radius from the current diameter is passed in as the offset for the edge
            // calculations.
            MandrelRadiusUsed = Diameter / 2.0; // store in inches (no mm units for this purpose)

            IsError = !CurrentSetupDataMng.SetCalculatedPoint(point, MandrelRadiusUsed, tol, ref rotation, ref alignType, finalCalcs);
            // A setup may set ErrorText without failing. That text is still passed on as a
            // warning, but CloseNow is left unchanged.
            if (IsError || !string.IsNullOrEmpty(CurrentSetupDataMng.ErrorText))
            {
                // Let the user read it the first time iti happens regardless if still on the same console page.
                if (string.Compare(ErrorTextPrevious, CurrentSetupDataMng.ErrorText, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    ErrorText = CurrentSetupDataMng.ErrorText;
                    if (IsError)
                        CloseNow = false;

                    ErrorTextPrevious = ErrorText;
                }
            }
            return (!IsError);
        }

        //
        // Add event.
        //
        public override ConsoleMenuEvent AddEvent(string controlId, PointD currentPoint)
        {
            ConsoleMenuEvent priorEvent = null;

            if (CurrentEvent != null && CurrentSetupDataMng != null)
            {
                // Cases where we only allow an event to happen once for each managed "self-contained" console.
                if (CurrentEvent.idText == controlId && !CurrentSetupDataMng.AllowTwice(CurrentEvent.idText))
                    return CurrentEvent;
            }
            // The first event decides the setup type, and the data manager is only created here.
            if (MenuEvents.Count == 0)
            {
                parentId = ConsoleMenuEvent.GetSetupId(controlId);
                CurrentEvent = SetCurrentEvent(controlId);

                if (parentId == WorkSetupMenu200.SawCutStationSetup || parentId == WorkSetupMenu200.SawAngledCutStationSetup)
                {
                    CurrentSetupDataMng = new SetupDataSaw(parentId);
                    // Saw setups turn the thanks off and reference setups turn it on. The other
                    // setups leave the setting unchanged.
                    DisplayThanks = false; // Only reference setups get a thanks
                }
                else if (parentId == WorkSetupMenu200.StraightSetup)
                {
                    CurrentSetupDataMng = new SetupDataStraight(parentId);
                    DisplayThanks = true; // Only reference setups get a thanks
                }
                else if (parentId == WorkSetupMenu200.AngledSetup)
                {
                    CurrentSetupDataMng = new SetupDataAngle(parentId);
                    DisplayThanks = true; // Only reference setups get a thanks
                }
                else if (parentId == WorkSetupMenu200.CuttingLineSetup || parentId == WorkSetupMenu200.AngledLineSetup || parentId == WorkSetupMenu200.CutoutReferenceSetup)
                {
                    // Lathe or Cutstation.
                    CurrentSetupDataMng = new SetupDataReadoutLathe(parentId);
                }
                else if (parentId == WorkSetupMenu200.CircleSetup)
                {
                    CurrentSetupDataMng = new SetupDataCircle(parentId);
                }
                else
                {
                    CurrentSetupDataMng = new SetupDataReadout(parentId);
                }
            }
            else
            {
                priorEvent = CurrentEvent;
                CurrentEvent = SetCurrentEvent(controlId);
            }

            MenuEvents.Push(CurrentEvent);
            // step counts each push. StepBack lowers it again.
            step++;

            // Go forward.
            if (priorEvent != null && CurrentEvent != null)
                CloseNow = CurrentSetupDataMng.MoveForward(priorEvent, CurrentEvent, step, currentPoint);

            if (CurrentSetupDataMng != null)
            {
                // The setup's error text is copied after MoveForward, so an error raised there
                // shows at once.
                ErrorText = CurrentSetupDataMng.ErrorText;
                CurrentSetupDataMng.TestMode = TestMode;
            }

            return CurrentEvent;
        }
        /// <summary>
        /// Step back.
        /// </summary>
        /// <returns></returns>
        public ConsoleMenuEvent StepBack()
        {
            // The popped event is passed to MoveBackward as the removed one.
            ConsoleMenuEvent current = null;

            // Remove event.
            if (MenuEvents.Count > 0)
                current = MenuEvents.Pop();

            // Adjust step backward from current methods.
            step--;

            if (MenuEvents.Count > 0)
                CurrentEvent = MenuEvents.Peek();
            else
            {
                CurrentEvent = null;
                // An empty stack resets step to 0 even if it was above 1.
                step = 0;
            }

            ConsoleMenuEvent prior = PriorEvent;
            // MoveBackward runs before Clear, so point removal happens on the popped event first.
            CurrentSetupDataMng.MoveBackward(prior, CurrentEvent, current, step);
            if (prior == null)
                CurrentSetupDataMng.Clear();

            ClearError();
             // Default to close off if step is 0
            CloseNow = false;
            // Normally the console closes only when no steps remain. Lathe and this saw menu close
            // on every step back.
            bool close = step == 0;

            if (IsLathe)
            {
                close = true;
            }
            else if (IsCutStation && ParentMenu == "Menu.250")
            {
                // Only allow one to go back too far. Backing out from Saw setups not allowed to go back thise far.
                close = true;
            }
            if (close)
            {
                CurrentSetupDataMng.SetReadoutVisible(true);
                CloseNow = true;
            }
            return CurrentEvent;
        }
        /// <summary>
        /// Get shifted control positions.
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, PointD> GetNewControlPositions()
        {
            Dictionary<int, PointD> controls = null;

            // Positions are only given once there is both a prior and a current event. Otherwise
            // null is returned.
            if (PriorEvent != null && CurrentEvent != null)
                controls = CurrentSetupDataMng.GetNewControlPositions();
            return controls;
        }

        /// <summary>
        /// Get DGS tool position (if located using the DGS Tool menu in Repairs (or other) or the user drags to a desired position (not implemented yet).
        /// </summary>
        /// <param name="key"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        public override bool GetDGSToolPosition(string key, PointD pos, PointD screenOrBitmapCenterPointD, ref float refRotation)
        {
            bool found = false;
            if (CurrentSetupDataMng != null)
            {
                found = CurrentSetupDataMng.GetDGSToolPosition(key, pos);
                if (found)
                {
                    // Stored positions are in unscaled console units. They are scaled here in pos,
                    // e.g. (10, 20) at scale (1.5, 1.5) gives (15, 30).
                    pos.X *= ConsoleScale.X;
                    pos.Y *= ConsoleScale.Y;
                }
            }
            return found;
        }
    }
}
