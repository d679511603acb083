/*
 * Draws an offset line as soon as the tool starts, with no clicks needed. ToolStart allows new
 * points, sets the default point code to "OFFSETPT", zeroes the readouts, takes the start point
 * from the pan manager's target point and calls NewEntity. NewEntity builds the line from the
 * current offset inside one undo step, finds or adds its two end points and keeps their numbers
 * for the tool's later steps.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using File_MCD;
using ControlBase.CaldeLin;
using DrawTools.App;

using JaltaRa;

namespace DrawTools
{
    class ToolDGSOffsetTrace : ToolObject
    {
        /// <summary>
        /// Cleared at each start.
        /// </summary>
        ArrayList pointCount = new ArrayList();
        JaltaRa.PointD CurrentWorldPoint = new JaltaRa.PointD();

        #region COMMON TOOL METHODS

        public ToolDGSOffsetTrace(AppManager Appin, string data, int type)
            : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }

        public override void Initial()
        {
            base.Initial();

            Steps = 4;			// steps required to draw
            AddFirstMenuName("Draw.Offset.Trace");
        
            AllowNewPoint = true;

            SnapPoint = SnapTypeAllowed.NoSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);

            // Sets the tool flag and the program setting together so points can be created here.
            AllowNewPoint = this.App.PgmSet.AllowNewPoint = true;
            ResetTrackerOnReDraw = false;
            ClearTrackers();

            base.ToolStart(func, drawArea);

            PointData.DefaultCode = "OFFSETPT";

            pointCount.Clear();

            drawArea.DgsMng.DGSReadoutQD = 0.00;
            drawArea.DgsMng.SetReadoutQDXYZ(0.00);

            // The line is built from this point, so the target must be set before the tool starts.
            startPoint.Copy(drawArea.DcmMng.PanMng.MandrelTargetPoint);
            
            NewEntity(drawArea, new string[]{"NewOffsetLine"});
        }


        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool result = false;
            bool error = true;

            // data must hold at least one element; only a "NewOffsetLine" request builds anything.
            if (data[0].Contains("NewOffsetLine"))
            {
                PointData.Offset = drawArea.DgsMng.GetOffset();
                
                using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
                {
                    // With a start point of (10, 40) this is (10, 0); the start point is then
                    // offset by the current offset and by minus half its Length to this point.
                    PointD secondPoint = new PointD(this.startPoint.X, 0);

                    startPoint.Offset(PointData.Offset, (-0.5 * this.startPoint.Length(secondPoint)));
                    secondPoint.Offset(PointData.Offset, 0);

                    DrawLine drawLine = new DrawLine(drawArea, this.startPoint.X, this.startPoint.Y, secondPoint.X, secondPoint.Y);

                    // Each end is looked up or added as a world point carrying PointData's code
                    // and offset, giving the numbers the line is linked to.
                    uint pointNoStart = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, this.startPoint.X, this.startPoint.Y, PointData, 0);
                    uint pointNoEnd = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, secondPoint.X, secondPoint.Y, PointData, 0);

                    CreateNewUniqueLine(drawLine, pointNoStart, pointNoEnd);

                    // Stored in reverse: slot 1 holds the start point and slot 0 the end point.
                    clickPointNos[1] = pointNoStart;
                    clickPointNos[0] = pointNoEnd;

                    // Committed before the using block ends and disposes the undo scope.
                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                }
            }

            if (error)
                result = true;
            else
                drawArea.Owner.ShowBalloon("mc.Error.LineNotValid");

            return result;
        }

        #endregion
    }
}
