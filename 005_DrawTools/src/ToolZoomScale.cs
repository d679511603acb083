/*
 * Zooms the view to a scale about the screen centre, a point or a string, using values from an
 * input form when Ex is "CommandZoomScale". GetInputData reads the centre flag, scale, point flag,
 * point number and string flag into fields. NewEntity then either zooms to the string chosen in
 * the form through ZoomToString, or calls CommandZoomScale with the scale, point and centre flag.
 * Mouse clicks pass a picked point or the clicked location back to the form with SetExtraData and
 * send it a Store command. OnMouseMove chooses point or string snapping from the same flags.
 */
using System;
using Base;
using Base.Drawing;

using ResourcesBase;

using CommonSettings;

using JaltaRa;

using ControlBase;
using File_MCD;

namespace DrawTools
{
    class ToolZoomScale : ToolPointer
    {
        float zoomScaleScale = 1.0f;   //  Input dialog controls for Zoom scale command
        bool zoomCentre = true;
        uint zoomScalePnt;
        bool zoomString;
        bool zoomPoint;

        public ToolZoomScale(DrawTools.App.AppManager Appin, string data, int type)
            : base(Appin, data, type)
        {
            Ex = data;
            ToolType = type;
        }

        public override void Initial()
        {
            AddFirstMenuName("View.Scale");
            ToolType = 26;
            Steps = 6;
            PointerClass = true;
            ShowPointerContextMenu = true;
            AllowObjectSelectionMenu = true;
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
            UseExtendedDataEntry = false;
            base.Initial();
        }

        public override void ToolReDraw(DrawAreaControl dac)
        {
            base.ToolReDraw(dac);
            // Simulates a button-less mouse move at the screen centre, so snapping and guides are
            // refreshed as if the mouse were there.
            PointI pnt = dac.DcmMng.GetScreenCentrePoint();
            MouseEventArgs evt = new MouseEventArgs(MouseButtons.None, 0, pnt.X, pnt.Y, 0);
            OnMouseMove(dac, evt);
        }


        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);

            if (Ex == "CommandZoomScale")
            {
                if (!ValidInputForm())
                    this.InputForm = drawArea.FormFactory.CreateForm(this.ToolType);

                this.InputShow();
                this.InputBringToFront();
            }
            drawArea.ShowSelectAllContextSelection = true;
        }

        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            base.ToolCancel(drawArea);

            if (ValidInputForm())
            {
                // While the application is closing, the form is sent a delete command instead of
                // being closed directly.
                if (!this.App.ToolClosingNow)
                    InputForm.Close();
                else
                    InputForm.SendCommand("InputForm.Delete");
            }
            return true;
        }

        public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
        {
            bool rc = false;

            RelayObjectSelection(drawArea, obj);

            return rc;
        }

        public override bool InputChanged(DrawAreaControl drawArea, string[] data)
        {
            // Changes typed into the form are parsed without moving focus to a field in error.
            FocusOnError = false;
            return GetInputData(drawArea, data);
        }

        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool finished = false;
            // Field 0 is skipped. Fields 1 to 5 are read, and field 6 is passed over by the bare
            // i++.
            int i = 1;

            try
            {
                if (Ex == "CommandZoomScale")
                {
                    zoomCentre = CurrentSettings.BooleanValue(data[i++]);
                    zoomScaleScale = (float)this.App.PgmSet.NumberValue(data[i++]);
                    zoomPoint = CurrentSettings.BooleanValue(data[i++]);
                    zoomScalePnt = (uint)this.App.PgmSet.IntegerValue(data[i++]);
                    zoomString = CurrentSettings.BooleanValue(data[i++]);
                    i++;
                    // Centring takes priority over a point number. A "ZoomCentre" value of
                    // "false", set by a click in OnMouseUp, turns centring off even when the
                    // form's flag is on.
                    if (zoomCentre)
                        zoomScalePnt = 0;
                    if (InputForm.GetExtraData("ZoomCentre") == "false")
                        zoomCentre = false;

                    // A point number is checked only when it will be used, that is, when not
                    // centring and not zooming to a string.
                    if (zoomScalePnt > 0 && !zoomCentre && !zoomString)
                    {
                        MCfilept point = drawArea.mcd.GetFilePoint(zoomScalePnt);
                        if (point == null || !point.IsValid())
                        {
                            // After the reads and the skip, i is 7. Stepping back by two makes i -
                            // 1 equal 4, the point number field, so the error is shown there.
                            i -= 2;
                            throw new Exception(PDN_Resources.GetString("mc.Error.PointNotFound"));
                        }
                    }
                    i++;
                }
                // Other commands read nothing and always finish.
                i = 99;
            }
            catch (Exception e)
            {
                if (Ex == "CommandZoomScale")
                    ToolError(i - 1, e.Message);

            }
            finally
            {
                if (i >= 99)
                    finished = true;
            }

            return finished;
        }

        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool rc = false;
            ToolErrorFlag = false;

            // Zooms only when the input is valid and only for the form-driven command.
            if (GetInputData(drawArea, data) && Ex == "CommandZoomScale")
            {
                if (zoomString)
                {
                    ListEntityBase set = (ListEntityBase)InputForm.GetListEntity("PointSelection");
                    if (set != null)
                    {
                        // Selects the string named in the form. Its Key is then used as the layer
                        // ID for ZoomToString.
                        drawArea.CreateRangeSelection(set, false, true, true);
                        rc = ZoomToString(drawArea, set.Key);
                    }
                }
                else if (drawArea.CommandZoomScale(new ZoomAttributes(zoomScaleScale, zoomScalePnt, zoomCentre)))
                    rc = true;
            }
            return rc;
        }

        public bool ZoomToString(DrawAreaControl drawArea, long id)
        {
            // Returns false when no layer has this ID.
            Layer layer = drawArea.LayerMng.GetLayerByID(id);

            if (layer != null)
            {
                InputForm.SetExtraData("ZoomString", new String[] { layer.GetUniqueFullStringName() });

                uint start = 0;
                uint end = 0;
                layer.GetStartEndPoints(false, ref start, ref end);

                // With a start point, the view zooms about it at the form's scale. With no start
                // point, or if that zoom fails, it falls back to a zoom with scale 0 at the
                // layer's text top-left point.
                if (start != 0 && drawArea.CommandZoomScale(new ZoomAttributes(zoomScaleScale, start, false)))
                    return true;
                else if (drawArea.CommandZoomScale(new ZoomAttributes(0, layer.GetTextTopLeftPoint())))
                    return true;
            }
            return false;
        }

        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD worldPoint = drawArea.BackTrackMouseD(e.Location);
            PointI screenPoint = new PointI(e.Location);

            SetCurrentEditControl();

            // Snap to preselected entity if it exists
            Entity entity = drawArea.LastSelectedObject;
            // A preselected entity supplies the point or string directly. With none, point
            // snapping and the selection menu are switched back on and the click is snapped.
            if (entity != null)
            {
                if (zoomPoint)
                    zoomScalePnt = entity.GetPointNo(0);
                else if (zoomString)
                {
                    // In string mode, the first point number is kept only if the zoom to the
                    // entity's layer succeeded.
                    if (ZoomToString(drawArea, entity.LayerID))
                        zoomScalePnt = entity.GetPointNo(0);
                }
            }
            else
            {
                AllowObjectSelectionMenu = true;
                SnapPoint = SnapTypeAllowed.PointSnap;
                zoomScalePnt = SnapGuidePoint(drawArea, screenPoint, ref worldPoint, false);
            }

            if (!BreakCurrentAction)
            {
                // A picked point is sent to the form. Any other click records its world location
                // and sends ZoomCentre "false", which GetInputData uses to turn centring off.
                if (zoomPoint && zoomScalePnt > 0)
                    InputForm.SetExtraData("SetPoint", new string[] { zoomScalePnt.ToString() });
                else
                {
                    drawArea.DcmMng.NextWorldPoint = drawArea.DcmMng.ScreenToWorld(e.Location.X, e.Location.Y);
                    InputForm.SetExtraData("ZoomCentre", new string[] { "false" });
                }

                InputForm.SendCommand("InputForm.Store");
                InputForm.SendCommand("InputForm.BringToFront");

                // Snapping stays off after this click until OnMouseMove sets it again in point or
                // string mode. The selection menu comes back only on a click with nothing
                // selected.
                AllowObjectSelectionMenu = false;
                SnapPoint = SnapTypeAllowed.NoSnap;
            }
            BreakCurrentAction = false;
            base.OnMouseUp(drawArea, e);
        }

        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            PointD worldPoint = drawArea.BackTrackMouseD(e.Location);
            PointI screenPoint = new PointI(e.Location);
            CurrentStep = CurrentEditControl();

            // In neither mode is SnapPoint changed here.
            if (zoomPoint)
            {
                SnapPoint = SnapTypeAllowed.PointSnap;
                SnapGuidePoint(drawArea, screenPoint, ref worldPoint);
            }
            else if(zoomString)
            {
                SnapPoint = SnapTypeAllowed.StringSnap;
                SnapGuidePoint(drawArea, screenPoint, ref worldPoint);
            }

            base.OnMouseMove(drawArea, e);
        }
    }
}
