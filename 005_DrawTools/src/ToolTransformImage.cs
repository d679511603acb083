using System;
using Base;
using Base.Drawing;
using ControlBase.CaldeLin;
using DrawTools.App;
using File_MCD;
using ResourcesBase;
using JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// This class creates a transform tool object.
    /// </summary>
    internal class ToolTransformImage : ToolObject
    {
        /// <summary>
        /// Linear scale returned by the two-point fit, kept with the matrix so both hold the same
        /// value after a fit.
        /// </summary>
        private double scale;
        private Entity imageEntity;
        private long imageEntityID;
        /// <summary>
        /// Two picked image points as east,north pairs: [0],[1] is the first pick and [2],[3] the
        /// second. A pair of zeros counts as not yet picked when the tracker is redrawn.
        /// </summary>
        private double[] imagepts = new double[4];
        /// <summary>
        /// Survey point numbers matched to the image points in order: pts[0] pairs with the first
        /// image pick, pts[1] with the second.
        /// </summary>
        private uint[] pts = new uint[2];
        private MatrixManager matrix = Base.Platform.GetMatrixManager();
        /// <summary>
        /// One-shot flag: the distortion warning is checked on the first mouse move only, not on
        /// every move.
        /// </summary>
        private bool checkimagerotation = true;

        /// <summary>
        /// Initializes a new <see cref="ToolTransformImage"></see> instance with a specified 
        /// application manager object, setup data and type.
        /// </summary>
        /// <param name="Appin">The application manager <see cref="DrawTools.App.AppManager">AppManager</see> object of this tool.<br></br></param>
        /// <param name="data">The data <see cref="System.String">string</see> of this tool.<br></br></param>
        /// <param name="type">The type <see cref="System.Int32">int</see> of this tool.<br></br></param>
        public ToolTransformImage(AppManager Appin, string data, int type)
            : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }

        /// <summary>
        /// Overrides the base abstract method. Initializes this instance. 
        /// </summary>
        public override void Initial()
        {
            // Five steps: 1 and 2 pick image points, 3 and 4 pick survey points, and reaching step
            // 5 applies the transform.
            Steps = 5;
            AllowNewPoint = true;
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
            AllowObjectSelectionMenu = true;
            UseExtendedDataEntry = false;
            base.Initial();
        }

        /// <summary>
        /// Checks if the currently selected entity is a background image. If it is valid, make it active, and sets the message for the first step,
        /// otherwise opens an appropriate notification message.  
        /// </summary>    
        /// <param name="func">An string value to pass to the procedure. This value is not used in the current implementation.</param>     
        /// <param name="drawArea">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param>     
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            bool invalid = false;

            // Adds the cancel switch only once, so a restart does not add it twice.
            if (Switches.Count == 0)
            {
                AddFormSwitch(drawArea, "90.Cancel.Tool.Geo.Ref");
            }
            Entity currentEntity = drawArea.LayerMng.GetSelectedEntity();
            // Takes the selection only when it is exactly one DrawImage. The exact type test
            // rejects subclasses of DrawImage.
            if (currentEntity != null && drawArea.LayerMng.IsSingleTypeSelection() && currentEntity.GetType() == typeof(DrawImage))
            {
                imageEntity = (DrawImage)currentEntity;
                imageEntityID = imageEntity.ID;
            }
            if (imageEntity == null)
            {
                // On a DGS view with no mouse in use, the mandrel target stands in for the first
                // pick, so the tool starts at step 2.
                if (drawArea.IsDgs && !drawArea.IsDGSMouseInUse)
                {
                    //using the mandrel location as the first point
                    imagepts[0] = drawArea.DcmMng.PanMng.MandrelTargetPoint.X;
                    imagepts[1] = drawArea.DcmMng.PanMng.MandrelTargetPoint.Y;
                    CurrentStep = 2;
                    //since the second point is snapped to the left click point, need an entity under the cursor on screen to use as a base map for snapping on screen
                    imageEntity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawImage));
                }
                else
                {
                    imageEntity = drawArea.LayerMng.FindImageEntity();
                }
                // With no image to fit, the tool cancels itself and skips the start message and
                // the second base start.
                if (imageEntity == null)
                {
                    drawArea.Owner.ShowBalloon("mc.Image.Missing.Error");
                    drawArea.ViewRefresh();
                    drawArea.ToolCancel(false);
                    invalid = true;
                }
                else
                {
                    imageEntityID = imageEntity.ID;
                }
            }
            if (!invalid)
            {
                if (IsDGS)
                {
                    drawArea.ShowBalloon(SetTipText(drawArea));
                }
                else
                {
                    // The placeholder gets "1" or "2" depending on whether the first point was
                    // already supplied.
                    drawArea.StatusMessage("mc.Transform.Image.Step01.Text", CurrentStep == 1 ? "1" : "2");
                }
                base.ToolStart(func, drawArea);
            }
        }

        /// <summary>
        /// Sends a message to the status bar to cancel this tool. 
        /// </summary>    
        /// <param name="drawArea">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param> 
        /// <returns>
        /// <b>True</b> - All required operations were performed successfully and program may continue.<br></br>
        /// <b>False</b> - Some or all required operations failed and program should take appropriate action.<br></br>
        /// </returns>
        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            base.ToolCancel(drawArea);
            drawArea.StatusMessage();
            return true;
        }

        /// <summary>
        /// Overrides the base virtual method. The method is called to re-draw the tool object. 
        /// If an entity is available the method draws the entity otherwise it draws a tracker. 
        /// </summary>
        /// <param name="dac">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param>      
        public override void ToolReDraw(DrawAreaControl dac)
        {
            base.ToolReDraw(dac);
            PointW oldPt = new PointW(imagepts[0], imagepts[1]);
            PointW newPt = new PointW();

            // A zero first point means nothing has been picked yet, so no tracker or guide line is
            // drawn.
            if (!oldPt.IsZero())
            {
                CurrentEntity = null;
                TrackerDrawCross(dac, oldPt.ToPointD());
                newPt.Copy(imagepts[2], imagepts[3]);
                if (!newPt.IsZero())
                {
                    CurrentEntity = null;
                    TrackerDrawCross(dac, newPt.ToPointD());
                    // Draws a guide line from the first pick to the second so the user can see the
                    // image baseline. CurrentEntity is cleared after each use so no tracker entity
                    // is left behind.
                    CurrentEntity = new DrawLine(dac, oldPt.e, oldPt.n, newPt.e, newPt.n);
                    CurrentEntity.AddNewGuideObject();
                    CurrentEntity = null;
                }
            }
        }

        /// <summary>
        /// Overrides the base virtual method. The method is called to get input data from the form and
        /// use it to set up the transform.
        /// </summary>
        /// <param name="drawArea">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param> 
        /// <param name="data">The data <see cref="System.String">string</see> from the form.<br></br></param>        
        /// <returns>
        /// <b>True</b> - All required operations were performed successfully and program may continue.<br></br>
        /// <b>False</b> - Some or all required operations failed and program should take appropriate action.<br></br>
        /// </returns>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            MCfilept[] mcpts = new MCfilept[2];
            bool valid = true;

            // Locks the form's stored values before the fit so they are not changed during it.
            if (ValidInputForm())
            {
                InputForm.SendCommand("InputForm.StoreLocked.True");
            }
            for (int i = 0; i < pts.Length; i++)
            {
                mcpts[i] = drawArea.mcd.GetFilePoint(pts[i]);

                // A missing survey point leaves the matrix untouched and the method returns false,
                // so NewEntity applies no transform.
                if (mcpts[i] == null)
                {
                    valid = false;
                }
            }            
            if (valid)
            {
                double rot = 0;
                double scl = 0;
                // Rows 0 and 1 are the image source points and rows 2 and 3 the survey targets, in
                // the same order as pts. Swapping either pair mirrors the fit.
                matrix.coords[0][0] = imagepts[0];
                matrix.coords[0][1] = imagepts[1];
                matrix.coords[1][0] = imagepts[2];
                matrix.coords[1][1] = imagepts[3];
                matrix.coords[2][0] = mcpts[0].east;
                matrix.coords[2][1] = mcpts[0].north;
                matrix.coords[3][0] = mcpts[1].east;
                matrix.coords[3][1] = mcpts[1].north;
                // The fit returns the scale, and rot comes back in radians. For example, an image
                // baseline of 100 units that matches a survey baseline of 250 m gives a scale of
                // 2.5.
                scale = matrix.tscale = matrix.calc_transform(ref rot, ref scl);
                // Unity scale is turned off so the computed scale is applied and not forced to 1.
                matrix.unityScale = false;
                matrix.rotation = SurveyMaths.degrees(rot);
            }
            return valid;
        }

        /// <summary>
        /// Overrides the base virtual method. This method is called to create an entity from the form and add to the drawing. 
        /// </summary>
        /// <param name="drawArea">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param> 
        /// <param name="data">The data <see cref="System.String">string</see> from the form.<br></br></param>          
        /// <returns>
        /// <b>True</b> - All required operations were performed successfully and program may continue.<br></br>
        /// <b>False</b> - Some or all required operations failed and program should take appropriate action.<br></br>
        /// </returns>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool done = false;

            if (data[0] == "Transform" && GetInputData(drawArea, data))
            {
                // The held reference may have gone stale, for example after an undo, so it is
                // looked up again by its saved ID.
                if (imageEntity == null || !imageEntity.IsValid())
                {
                    imageEntity = drawArea.LayerMng.FindEntityByID(imageEntityID);
                }
                if (imageEntity != null && imageEntity.IsValid())
                {
                    // The transform, move to back, text update and cache clear share one locked
                    // drawing action, so they commit together as a single undo step.
                    using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
                    {
                        DrawImage drImage = (DrawImage)imageEntity;
                        drImage.Transform(matrix);
                        drImage.UpdateInPlace(drawArea, "Move.To.Back");
                        drawArea.MCDMng.UpdateMoveImageText(drImage);
                        // Clears the cached images for this entity so it is rendered again at its
                        // new position.
                        drImage.ClearImages(drawArea.GetApp().Images.Items());
                        UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                    }
                    done = true;
                }
            }
            // The redraw, rebuild and tool cancel run whether or not the transform was applied, so
            // the tool always ends here.
            drawArea.PostCommandReDrawAll(200);
            drawArea.PostCommandRebuildDelay(400);
            drawArea.ToolCancel();
            return done;
        }

        /// <summary>
        /// Overrides the base virtual method. This method is called to select an entity.
        /// </summary>
        /// <param name="drawArea">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param> 
        /// <param name="obj">The  <see cref="DrawTools.Entity">Entity</see> object to select.</param>
        /// <param name="select">A <see cref="System.Boolean">bool</see> value to pass to the procedure.</param>     
        /// <param name="clickPoint">A <see cref="JaltaRa.PointD">PointD</see> object that represent a point on a drawing.</param> 
        /// <returns>
        /// <b>True</b> - All required operations were performed successfully and program may continue.<br></br>
        /// <b>False</b> - Some or all required operations failed and program should take appropriate action.<br></br>
        /// </returns>
        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            bool done = false;

            RelayObjectSelection(drawArea, obj);
            return done;
        }

        /// <summary>
        /// Overrides the base virtual method. This method is called when an mouse up event occurs.
        /// </summary>
        /// <param name="drawArea">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param> 
        /// <param name="e">A <see cref="Base.Drawing.MouseEventArgs"></see> that contains the event data.</param>     
        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD sp = drawArea.BackTrackOnMouseUpD(e.Location);
            PointI si = drawArea.BackTrackOnMouseUp(e.Location);
            InputDataKey = CurrentStep;

            // Steps 3 and 4 snap to surveyed points. Steps 1 and 2 take the raw click on the
            // image.
            if (CurrentStep == 3 || CurrentStep == 4)
            {
                uint ptNo = 0;
                ptNo = SnapGuidePoint(drawArea, si, ref sp, false);
                if (!BreakCurrentAction)
                {
                    if (ptNo == 0)
                    {
                        // At step 3, clicking a line supplies both survey points at once.
                        // CheckDirection orders them by where the click fell, and the two NextStep
                        // calls skip step 4.
                        if (CurrentStep == 3)   // allow select a line as part of a point
                        {
                            Entity entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                            if (entity != null)
                            {
                                clickPointNos[0] = entity.GetPointNo(0);
                                clickPointNos[1] = entity.GetPointNo(1);
                                CheckDirection(drawArea, sp, ref clickPointNos[0], ref clickPointNos[1]);
                                pts[0] = clickPointNos[0];
                                pts[1] = clickPointNos[1];
                                NextStep();
                                NextStep();
                            }
                            else
                            {
                                InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
                            }
                        }
                    }
                    else if (CurrentStep == 3)
                    {
                        pts[0] = ptNo;
                        drawArea.LayerMng.SelectObject(ptNo);
                        NextStep();
                    }
                    else if (CurrentStep == 4)
                    {
                        pts[1] = ptNo;
                        drawArea.LayerMng.SelectObject(ptNo);
                        NextStep();
                    }
                }
            }
            else if (CurrentStep == 1 || CurrentStep == 2)
            {
                PointW pt = new PointW(sp);
                if (CurrentStep == 1)
                {
                    imagepts[0] = pt.e;
                    imagepts[1] = pt.n;
                }
                else if (CurrentStep == 2)
                {
                    imagepts[2] = pt.e;
                    imagepts[3] = pt.n;
                }
                ToolReDraw(drawArea);
                NextStep();
            }
            // BreakCurrentAction suppresses completion for one event and is always reset at the
            // end of the event.
            if (!BreakCurrentAction)
            {
                // Passing step 4 runs the transform straight away with the fixed "Transform"
                // command.
                if (CurrentStep > 4)
                {
                    drawArea.StatusMessage();
                    NewEntity(drawArea, new string[] { "Transform" });
                }
                else if (InputDataKey < 0)
                {
                    ToolReDraw(drawArea);
                }
            }
            BreakCurrentAction = false;
        }

        private string SetTipText(DrawAreaControl drawArea)
        {
            // Steps 1 and 2 use the image-point text and steps 3 and 4 the survey-point text. Once
            // all steps are done, no tip is shown.
            if (CurrentStep < 5)
            {
                if (CurrentStep == 1 || CurrentStep == 2)
                {
                    return string.Format(PDN_Resources.GetString("Transform.Image.Step01.Text", IsDGS ? "DGS" : "mc"), CurrentStep.ToString());
                }
                return string.Format(PDN_Resources.GetString("Transform.Image.Step02.Text", IsDGS ? "DGS" : "mc"), CurrentStep.ToString());
            }
            return null;
        }

        /// <summary>
        /// Overrides the base virtual method. Called when a mouse move event occurs.
        /// </summary>
        /// <param name="drawArea">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param> 
        /// <param name="e">A <see cref="Base.Drawing.MouseEventArgs"></see> that contains the event data.</param> 
        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            if (checkimagerotation)
            {
                checkimagerotation = false;
                if (imageEntity == null)
                {
                    imageEntity = drawArea.LayerMng.GetFirstEntity(typeof(DrawImage));
                }
                if (imageEntity != null)
                {
                    DrawImage img = imageEntity as DrawImage;
                    // A distorted image must be reset first, since the fit only handles scale and
                    // rotation; the user is warned once.
                    if (img.IsDistorted())
                    {
                        drawArea.ShowBalloon("mc.ResetImage.Required.Text");
                    }
                }
            }

            SnapGrid = SnapTypeAllowed.NoSnap;
            // While the left button is held, the tracking calls get false as their third argument.
            bool inadjusting = e.Button == MouseButtons.Left;
            PointD p = drawArea.BackTrackMouseD(e.Location, true, !inadjusting);
            PointI si = drawArea.BackTrackMouse(e.Location, true, !inadjusting);

            if (CurrentStep == 1 || CurrentStep == 2)
            {
                // Point snapping is turned off for image picks, because image points need not lie
                // on survey points. On DGS, snapping still runs against the guide.
                if (SnapPoint != SnapTypeAllowed.NoSnap)
                {
                    SnapPoint = SnapTypeAllowed.NoSnap;
                }
                if (drawArea.IsDgs)
                {
                    SnapGuidePoint(drawArea, si, ref p);
                }
            }
            else
            {
                if (SnapPoint != SnapTypeAllowed.PointSnap)
                {
                    SnapPoint = SnapTypeAllowed.PointSnap;
                }
                SnapGuidePoint(drawArea, si, ref p);
            }
            if (drawArea.MouseRefreshRequired)
            {
                TrackerReset(drawArea);
            }
            DisplayTip(drawArea, SetTipText(drawArea), p);
            base.OnMouseMove(drawArea, e);
        }

        /// <summary>
        /// Overrides the base virtual method. Disposes of the tracker.
        /// </summary>
        /// <param name="drawArea">A <see cref="DrawTools.DrawAreaControl"></see> object that contains this tool.</param>      
        public override void TrackerReset(DrawAreaControl drawArea)
        {
            if (CurrentTextEntity != null)
            {
                CurrentTextEntity.Dispose();
                CurrentTextEntity = null;
            }
        }
    }
}
