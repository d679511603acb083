/*
 * Manages a step-by-step work setup driven by a stack of menu events, and computes alignment
 * points from the edges and points picked during it. WorkSetupManager's constructor calls
 * StartSetup, which pushes the first event through AddEvent. That first push picks a SetupDataBase
 * subclass from the parent setup id. Later AddEvent calls push further events and call MoveForward
 * on that data manager; StepBack pops them and calls MoveBackward. The manager copies the data
 * manager's CloseNow, ErrorText and readout visibility into its own state after these calls.
 * Geometry helpers in SetupDataBase turn arrow edges and picked points into a point offset by the
 * mandrel radius.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ControlManagerConsole;
using DrawTools.App;
using Base;
using Base.Images;
using Base.Drawing;
using JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// Holds the per-setup state for one run of a work setup: step number, current and prior menu
    /// ids, error and close flags, picked points and tool positions. The virtual hooks return
    /// neutral defaults (false, null, None or an empty action), so a subclass overrides only what
    /// its setup needs. WorkSetupManager reads CloseNow, ErrorText and the readout flag back after
    /// each call it forwards here.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SetupDataBase
    {
        /// <summary>
        /// Tells which corner, edge midpoint or centre the calculated point sits against; the
        /// geometry helpers return None when the chosen edges cannot be combined, such as two
        /// parallel edges.
        /// </summary>
        public enum VertexToAlign
        {
            None,
            TopLeft,
            TopRight,
            TopCentre,
            BottomLeft,
            BottomRight,
            BottomCentre,
            CentreCentre,
            CentreLeft,
            CentreRight
        }

        /// <summary>
        /// Current step
        /// </summary>
        public int CurrentStep;

         /// <summary>
        /// Which one is currently selected ?
        /// </summary>
        protected WorkSetupMenu200 ParentId;

        /// <summary>
        /// Which one is currently selected within?    
        /// </summary>
        protected WorkSetupMenu200 CurrentId;

        /// <summary>
        /// Which one is previously selected
        /// </summary>
        protected WorkSetupMenu200 PriorId;

        /// <summary>
        /// Is readout visible
        /// </summary>
        protected bool ReadoutVisible;

        /// <summary>
        /// Is extras1 visible
        /// </summary>
        protected bool Extras1Visible;

        /// <summary>
        /// Is extras2 visible
        /// </summary>
        protected bool Extras2Visible;

        /// <summary>
        /// Do we need to close the box?
        /// </summary>
        public bool CloseNow;

        /// <summary>
        /// Do we need help? (Stighten/Angle)
        /// </summary>
        public bool HelpRequired;

        /// <summary>
        /// Is there an error ?
        /// </summary>
        public bool IsError;

        /// <summary>
        /// Are we in test mode?
        /// </summary>
        public bool TestMode;

        /// <summary>
        /// Error message
        /// </summary>
        public string ErrorText = "";

        /// <summary>
        /// Tool positions keyed by the int value of a WorkSetupMenu200 id; SetControlPosition
        /// rejects key 0 and overwrites existing keys, so each id holds only its latest position.
        /// </summary>
        protected Dictionary<int, PointD> ControlPositions = new Dictionary<int, PointD>();

        /// <summary>
        /// Stack of points clicked by user
        /// </summary>
        protected Stack<PointD> SetupPoints = new Stack<PointD>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="readoutVis"></param>
        public SetupDataBase(WorkSetupMenu200 parentId, bool readoutVis)
        {
            // ParentId is kept so that Clear can reset CurrentId to the setup's root menu.
            ParentId = parentId;
            ReadoutVisible = readoutVis;
        }

        /// <summary>
        /// Toggle readout
        /// </summary>
        /// <param name="menuevent"></param>
        /// <param name="key"></param>
        public virtual void ShowExtras(ConsoleMenuEvent menuevent, Int32 key)
        { 
        }

        public virtual WorkSetupCalculationType GetCalculationType()
        {
            return WorkSetupCalculationType.None;
        }

        /// <summary>
        /// Move forward
        /// </summary>
        /// <param name="prior"></param>
        /// <param name="current"></param>
        /// <param name="step"></param>
        /// <param name="currentPoint"></param>
        /// <returns>Whether this step shall be skipped</returns>
        public virtual bool MoveForward(ConsoleMenuEvent prior, ConsoleMenuEvent current, int step, PointD currentPoint)
        {
            // Each forward step hides the readout and records the step and both ids. The base
            // returns false, and WorkSetupManager.AddEvent stores that result in its CloseNow.
            ReadoutVisible = false;
            CurrentStep = step;
            CurrentId = (WorkSetupMenu200)current.id;
            PriorId = (WorkSetupMenu200)prior.id;

            return false;
        }

        /// <summary>
        /// Move backward
        /// </summary>
        /// <param name="prior"></param>
        /// <param name="current"></param>
        /// <param name="removed"></param>
        /// <param name="step"></param>
        public virtual void MoveBackward(ConsoleMenuEvent prior, ConsoleMenuEvent current, ConsoleMenuEvent removed, int step)
        {
            // When stepping back to the first event, prior is null and PriorId becomes None. When
            // the stack has emptied, current is null and CurrentId keeps its old value.
            ReadoutVisible = false;
            CurrentStep = step;
            if (current != null)
                CurrentId = (WorkSetupMenu200)current.id;
            if (prior == null)
                PriorId = WorkSetupMenu200.None;
            else
                PriorId = (WorkSetupMenu200)prior.id;
           
            // The most recent point is dropped only when the removed event has id 285, 247 or 288.
            // The Count check keeps Stack.Pop from throwing on an empty stack. Example: with two
            // points stacked, removing event 288 leaves one.
            if (SetupPoints.Count > 0 && removed != null)
            {
                if (removed.id == 285 || removed.id == 247 || removed.id == 288)
                {
                    SetupPoints.Pop();
                }
            }

            // Stepping back clears the error and close flags, so a failure raised at a later step
            // does not carry over to the earlier one.
            IsError = false;
            ErrorText = "";
            CloseNow = false;
        }

        /// <summary>
        /// Process each step (only for Lathe and Cutstation Work Setup item)
        /// </summary>
        public virtual bool ProcessStep(ConsoleMenuEvent prior, ConsoleMenuEvent current)
        {
            return false;
        }

        /// <summary>
        /// Add/Remove all/specific data array
        /// </summary>
        /// <param name="controlId"></param>
        /// <param name="CurrentEvent"></param>
        public virtual void ToggleEvent(string controlId, ConsoleMenuEvent CurrentEvent)
        {
        }

        /// <summary>
        /// Set currentDGS visible and readout setup for display buffer
        /// </summary>
        public virtual void SetDisplayContent(WorkSetupMenu200 currentID,
               ConsoleMenuEvent current)
        {
        }

        /// <summary>
        /// Set calculated point and it is display purpose only
        /// </summary>
        /// <param name="tol"></param>
        public virtual bool SetCalculatedPoint(PointD point, double offset, double tol,
                    ref double rotation, ref VertexToAlign alignType, bool finalCalcs)
        {
            // WorkSetupManager.SetCalculatedPoint treats a false return as an error, so this
            // default reports failure for every setup that does not override it.
            return false;
        }

        /// <summary>
        /// Resets to the start state of the setup. ControlPositions is left intact;
        /// ResetDGSToolPosition clears that separately. StepBack calls this once no prior event
        /// remains.
        /// </summary>
        public virtual void Clear()
        {
            CurrentStep = 0;
            CurrentId = ParentId;
            PriorId = WorkSetupMenu200.None;
            SetupPoints.Clear();
            IsError = false;
            ErrorText = "";
            CloseNow = false;
        }

        /// <summary>
        /// Currently it applies Lathe Station only
        /// </summary>
        public virtual bool AllowTwice(string controlId)
        {
            // A false return makes WorkSetupManager.AddEvent ignore a second click on the control
            // that is already current and return the existing event.
            return false;
        }

        /// <summary>
        /// This is purely for Cutstation work setup and Serial work setup !
        /// </summary>
        public virtual string GetExtraData(string func)
        {
            // WorkSetupManager.GetData returns this value for the "Message" key.
            return null;
        }

        /// <summary>
        /// Currently for setpoint clicked
        /// </summary>
        /// <param name="key"></param>
        public virtual System.Collections.ArrayList GetArrayData(string key)
        {
            // Enumerating a Stack yields the newest item first, so the list holds points from most
            // recent to oldest. The "SetupPoints" key gives an empty list when no points exist;
            // any other key gives null.
            var list = new System.Collections.ArrayList();
            if (key == "SetupPoints")
            {
                if (SetupPoints.Count > 0)
                {
                    foreach (var p1 in SetupPoints) list.Add(p1);
                }
                return list;
            }
            return null;
        }

        /// <summary>
        /// Reference work setups either
        /// </summary>
        /// <param name="errmsg"></param>
        /// <param name="returnValue"></param>
        /// <returns></returns>
        public virtual bool CalculationError(string errmsg, bool returnValue)
        {
            // Treats errmsg as a resource key. If the lookup yields null or empty, the raw errmsg
            // becomes the text. The method returns returnValue so an override can fail in one
            // statement, for example return CalculationError(key, false).
            IsError = true;
            ErrorText = ResourcesBase.PDN_Resources.GetString(errmsg);
            if (string.IsNullOrEmpty(ErrorText))
                ErrorText = errmsg;
            CloseNow = false;
            return returnValue;
        }

        /// <summary>
        /// Is readout visible?
        /// </summary>
        /// <returns></returns>
        public virtual bool IsReadoutVisible()
        {
            return this.ReadoutVisible;
        }

        /// <summary>
        /// Some are handled separately
        /// </summary>
        /// <param name="ix"></param>
        /// <returns></returns>
        public virtual bool IsReadoutVisible(int ix)
        {
            // The base ignores ix; WorkSetupManager.IsReadoutVisible(int) handles index 2 itself
            // before calling here.
            return this.ReadoutVisible;
        }

        /// <summary>
        /// Some are handled separately
        /// </summary>
        /// <param name="data"></param>
        public virtual void SetReadoutVisible(bool data)
        {
            this.ReadoutVisible = data;
        }

        /// <summary>
        /// This only gets setup points
        /// 
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, PointD> GetNewControlPositions()
        {
            // Returns the field itself rather than a copy, so changes made by the caller alter
            // this manager's positions.
            return ControlPositions;
        }

        /// <summary>
        /// Only return true if it is setup tools allowed for OD Tool
        /// key can be used to determine what tool it is....
        /// </summary>
        /// <param name="key"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        public bool GetDGSToolPosition(string key, PointD pos)
        {
           
            // The key is mapped to a setup id. If that id is None or has no stored position, the
            // method returns false and pos is left unchanged; otherwise the stored coordinates are
            // copied into the caller's pos.
            var workid = ConsoleMenuEvent.GetSetupId(key);
            if (workid != WorkSetupMenu200.None)
            {
                if (ControlPositions.ContainsKey((int)workid))
                {
                    PointD p2 = ControlPositions[(int)workid];
                    pos.Copy(p2);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Probably being used for Nmuber of work setups...
        /// </summary>
        /// <param name="key"></param>
        /// <param name="pos"></param>
        public void SetControlPosition(int key, PointD pos)
        {
            // Key 0 is ignored. An existing key is overwritten, so repeated calls for one id keep
            // only the last position.
            if (key == 0) return;
            if (ControlPositions.ContainsKey(key))
            {
                ControlPositions[key] = pos;
            }
            else
                ControlPositions.Add(key, pos);
        }

        /// <summary>
        /// Drops every stored tool position; Clear does not do this.
        /// </summary>
        public void ResetDGSToolPosition()
        {
            this.ControlPositions.Clear();
        }

        /// <summary>
        /// Dictionary.Remove on an absent key returns false without throwing, so removing an
        /// unknown id is harmless.
        /// </summary>
        public void ResetDGSToolPosition(int key)
        {
            this.ControlPositions.Remove(key);
        }


        /// <summary>
        /// St the center center alignemnt
        /// </summary>
        /// <param name="point"></param>
        /// <param name="edges"></param>
        /// <param name="pts"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        protected VertexToAlign GetMidMidSetupPoint(PointD point, SetupEdge[] edges,
                PointD[] pts, double offset)
        {
            // Pairs edges[i] with pts[i] and stops at the shorter array. North and south edges add
            // a point's Y, and east and west edges add its X. With two edges of each kind the
            // result is the centre of both. Example: N, S, W, E with Y 10, Y 30, X 0, X 40 gives
            // (20,20), CentreCentre. The last N/S and last E/W edge seen set the directions used
            // in the other branches.
            double x = 0.0, y = 0.0;
            int ix = 0;
            int yCount = 0, xCount = 0;
            WorkSetupMenu200 yDirection = WorkSetupMenu200.None;
            WorkSetupMenu200 xDirection = WorkSetupMenu200.None;

            foreach (var edge in edges)
            {
                if (ix >= pts.Length) break;

                switch (edge.ID)
                {
                    case WorkSetupMenu200.ArrowN:
                    case WorkSetupMenu200.ArrowS:
                        {
                            yDirection = edge.ID;
                            y += pts[ix].Y;
                            yCount++;
                            break;
                        }
                    case WorkSetupMenu200.ArrowW:
                    case WorkSetupMenu200.ArrowE:
                        {
                            xDirection = edge.ID;
                            x += pts[ix].X;
                            xCount++;
                            break;
                        }
                }
                ix++;

            }

            // Two N/S edges plus one side edge: Y is the midpoint and X is that side's single X
            // moved inward by offset. Example: Y 10 and 30, one W edge at X 5, offset 2 gives
            // (7,20), CentreLeft. With no E/W edge, xDirection stays None and the branch yields
            // CentreRight with X equal to -offset.
            if ((yCount == 2) && (xCount == 2))
            {
                point.X = x / 2.0;
                point.Y = y / 2.0;
                return VertexToAlign.CentreCentre;
            }
            else if (yCount == 2)
            {
                point.Y = y / 2.0;
                if (xDirection == WorkSetupMenu200.ArrowW)
                {
                    point.X = x + offset;
                    return VertexToAlign.CentreLeft;
                }
                else
                {
                    point.X = x - offset;
                    return VertexToAlign.CentreRight;
                }
            }
            else
            {
                // Every other count combination lands here. X is halved as for two E/W edges, and
                // Y comes from the N/S sum moved by offset: ArrowN subtracts it, anything else
                // adds it. Example: X 0 and 40, one N edge at Y 10, offset 2 gives (20,8),
                // TopCentre.
                point.X = x / 2.0;
                point.Y = y;

                if (yDirection == WorkSetupMenu200.ArrowN)
                {
                    point.Y = y - offset;
                    return VertexToAlign.TopCentre;
                }
                else
                {
                    point.Y = y + offset;
                    return VertexToAlign.BottomCentre;
                }
            }
        }

        /// <summary>
        /// Uses only the first two edges and points, so both arrays need at least two entries. The
        /// first edge fixes one coordinate from pts[0], and the second edge fixes the other from
        /// pts[1]. N and E subtract offset; S and W add it. Example: N then W with pts[0].Y 50,
        /// pts[1].X 10, offset 3 gives (13,47), TopLeft. Parallel pairs return None after one
        /// coordinate has already been written.
        /// </summary>
        protected VertexToAlign GetEdgeEdgeSetupPoint(PointD point, SetupEdge[] edges,
              PointD[] pts, double offset)
        {
            WorkSetupMenu200 firstEdge = edges[0].ID;

            switch (firstEdge)
            {
                case WorkSetupMenu200.ArrowN:
                    {
                        point.Y = pts[0].Y - offset;
                        switch (edges[1].ID)
                        {
                            case WorkSetupMenu200.ArrowN:
                            case WorkSetupMenu200.ArrowS:
                                return VertexToAlign.None;
                            case WorkSetupMenu200.ArrowE:
                                {
                                    point.X = pts[1].X - offset;
                                    return VertexToAlign.TopRight;
                                }
                            case WorkSetupMenu200.ArrowW:
                                {
                                    point.X = pts[1].X + offset;
                                    return VertexToAlign.TopLeft;
                                }
                        }
                        break;
                    }
                case WorkSetupMenu200.ArrowS:
                    {
                        point.Y = pts[0].Y + offset;
                        switch (edges[1].ID)
                        {
                            case WorkSetupMenu200.ArrowN:
                            case WorkSetupMenu200.ArrowS:
                                return VertexToAlign.None;
                            case WorkSetupMenu200.ArrowE:
                                {
                                    point.X = pts[1].X - offset;
                                    return VertexToAlign.BottomRight;
                                }
                            case WorkSetupMenu200.ArrowW:
                                {
                                    point.X = pts[1].X + offset;
                                    return VertexToAlign.BottomLeft;
                                }
                        }
                        break;
                    }
                case WorkSetupMenu200.ArrowE:
                    {
                        point.X = pts[0].X - offset;
                        switch (edges[1].ID)
                        {
                            case WorkSetupMenu200.ArrowE:
                            case WorkSetupMenu200.ArrowW:
                                return VertexToAlign.None;
                            case WorkSetupMenu200.ArrowN:
                                {
                                    point.Y = pts[1].Y - offset;
                                    return VertexToAlign.TopRight;
                                }
                            case WorkSetupMenu200.ArrowS:
                                {
                                    point.Y = pts[1].Y + offset;
                                    return VertexToAlign.BottomRight;
                                }
                        }
                        break;
                    }
                case WorkSetupMenu200.ArrowW:
                    {
                        point.X = pts[0].X + offset;
                        switch (edges[1].ID)
                        {
                            case WorkSetupMenu200.ArrowE:
                            case WorkSetupMenu200.ArrowW:
                                return VertexToAlign.None;
                            case WorkSetupMenu200.ArrowN:
                                {
                                    point.Y = pts[1].Y - offset;
                                    return VertexToAlign.TopLeft;
                                }
                            case WorkSetupMenu200.ArrowS:
                                {
                                    point.Y = pts[1].Y + offset;
                                    return VertexToAlign.BottomLeft;
                                }
                        }
                        break;
                    }
            }
            return VertexToAlign.None;
        }


        /// <summary>
        /// Work setup on lathe setup mandrel mode
        /// </summary>
        /// <param name="point"></param>
        /// <param name="edges"></param>
        /// <param name="pts"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        protected VertexToAlign GetAngleEdgeEdgeSetupPoint(PointD point, SetupEdge[] edges,
               PointD[] pts, double offset, ref double rot)
        {
            int top = edges.Length - 1;
            int edgeNo = top - 1;
            bool turnleft = true;
            int backSightIx = 2;
            int foreSightIx = 1;
            
            // Makes the back sight the one of pts[1] and pts[2] lying farther from pts[0]; on a
            // tie pts[2] stays the back sight.
            if (SurveyMaths.distance(pts[0], pts[backSightIx]) < 
                SurveyMaths.distance(pts[0], pts[foreSightIx]))
            {
                backSightIx = 1;
                foreSightIx = 2;
            }

            WorkSetupMenu200 arrowId = edges[top].ID;
            switch (arrowId)
            {
                case WorkSetupMenu200.ArrowN:
                    switch (edges[edgeNo].ID)
                    {
                        case WorkSetupMenu200.ArrowE:
                            // The turnleft value picked per case only decides the side when pts[0]
                            // lies on the sight line; otherwise CalculateAngleOffsetPoint replaces
                            // it with the measured side.
                            turnleft = false;
                            return CalculateAngleOffsetPoint(
                                VertexToAlign.TopRight, turnleft, pts[backSightIx], pts[foreSightIx],
                                pts[0], point, offset, ref rot);
                        case WorkSetupMenu200.ArrowW:
                            return CalculateAngleOffsetPoint(
                                VertexToAlign.TopLeft, turnleft, pts[backSightIx], pts[foreSightIx],
                                pts[0], point, offset, ref rot);
                    }
                    break;
                case WorkSetupMenu200.ArrowS:
                    switch (edges[edgeNo].ID)
                    {
                        case WorkSetupMenu200.ArrowE:
                            return CalculateAngleOffsetPoint(
                                VertexToAlign.BottomRight, turnleft, pts[backSightIx], pts[foreSightIx],
                                pts[0], point, offset, ref rot);
                        case WorkSetupMenu200.ArrowW:
                            turnleft = false;
                            return CalculateAngleOffsetPoint(
                                VertexToAlign.BottomLeft, turnleft, pts[backSightIx], pts[foreSightIx],
                                pts[0], point, offset, ref rot);
                    }
                    break;
                case WorkSetupMenu200.ArrowE:
                    switch (edges[edgeNo].ID)
                    {
                        case WorkSetupMenu200.ArrowN:
                            return CalculateAngleOffsetPoint(
                                VertexToAlign.TopRight, turnleft, pts[backSightIx], pts[foreSightIx],
                                pts[0], point, offset, ref rot);
                        case WorkSetupMenu200.ArrowS:
                            turnleft = false;
                            return CalculateAngleOffsetPoint(
                                VertexToAlign.BottomRight, turnleft, pts[backSightIx], pts[foreSightIx],
                                pts[0], point, offset, ref rot);
                    }
                    break;
                case WorkSetupMenu200.ArrowW:
                    switch (edges[edgeNo].ID)
                    {
                        case WorkSetupMenu200.ArrowN:
                            turnleft = false;
                            return CalculateAngleOffsetPoint(
                                VertexToAlign.TopLeft, turnleft, pts[backSightIx], pts[foreSightIx],
                                pts[0], point, offset, ref rot);
                        case WorkSetupMenu200.ArrowS:
                            return CalculateAngleOffsetPoint(
                                VertexToAlign.BottomLeft, turnleft, pts[backSightIx], pts[foreSightIx],
                                pts[0], point, offset, ref rot);
                    }
                    break;
            }
            return VertexToAlign.None;
        }


        /// <summary>
        /// Calculate higher LAT within both sights!
        /// </summary>
        /// <param name="turnleft"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="lastpoint"></param>
        /// <returns></returns>
        VertexToAlign
               CalculateAngleOffsetPoint(VertexToAlign vert, bool turnleft, PointD from, PointD to, PointD lastpoint,
                PointD returnPoint, double offset, ref double rot)
        {
            // SurveyMaths.perpoffs returns a signed perpendicular offset of lastpoint from the
            // line from-to and fills the three bearings. A non-zero side overrides the caller's
            // turnleft by its sign; only an offset that SurveyMaths.iszero accepts keeps the
            // caller's choice.
            double side1, bearingAB = 0.0, bearingBA = 0.0, bearingAP = 0.0;
            
            side1 = SurveyMaths.perpoffs(lastpoint, from, to, ref bearingAB, ref bearingBA, ref bearingAP);

            if (!SurveyMaths.iszero(side1))
            {
                turnleft = side1 > -0.0005;
            }

            // startPoint begins as a new PointD built from the from point and is moved with
            // SurveyMaths.traverse using the values perpoffs returned, so the from point itself is
            // not altered.
            PointD startPoint = new PointD(from);
            SurveyMaths.traverse(bearingAP, bearingAB, startPoint);
            // The diagonal of an offset-by-offset square is offset times the square root of 2.
            // Travelling that far at 135 degrees off bearingAP lands offset away both along and
            // across the bearing. Example: offset 2 gives about 2.828.
            double s = Math.Sqrt(2.0 * (offset * offset));
            returnPoint.Copy(startPoint);
            SurveyMaths.traverse(SurveyMaths.degrees(bearingAP + (turnleft ? -135.0 : 135.0)), s, returnPoint);

            // nearest ortho bearing
            rot = SurveyMaths.degrees(SurveyMaths.GetNearestOrthoSnapBearing((float)bearingAP) * -1f);
            return vert;
        }
    }

    /// <summary>
    /// Work Setup Manager - Manage events and menu structure
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class WorkSetupManager : TaskManagerBase
    {
        /// <summary>
        /// parentId is fixed by the first AddEvent and passed into every new event. step starts at
        /// 1 or 2 in StartSetup, rises in AddEvent and falls in StepBack.
        /// </summary>
        WorkSetupMenu200 currentSetup;
        WorkSetupMenu200 parentId;
        int step;

        /// <summary>
        /// Half of Diameter, refreshed on each SetCalculatedPoint call and passed to the data
        /// manager as its offset.
        /// </summary>
        public double MandrelRadiusUsed;

        /// <summary>
        /// Current setup data manager, reference, angle, watch seems should be obtained
        /// from data query interface
        /// </summary>
        public SetupDataBase CurrentSetupDataMng;

        /// <summary>
        /// File Folder Manager
        /// </summary>
        readonly ResourcesBase.FileFolderManager folderMng;

        /// <summary>
        /// Work step constructor
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="scale"></param>
        /// <param name="Appin"></param>
        /// <param name="fileMng"></param>
        /// <param name="finished"></param>
        /// <param name="productIn"></param>
        public WorkSetupManager(string parent, PointD scale, AppManager Appin, 
                ResourcesBase.FileFolderManager fileMng, bool finished, string productIn) :
                base(Appin, DgsTaskType.WorkSetupTask)
        {
            // Diameter is stored as twice the saved mandrel radius; SaveCommonSettings halves it
            // back. The scale is set before StartSetup runs AddEvent, and imageMng is created
            // afterwards. SetControlPositionOrVisible returns early while imageMng is null.
            ParentMenu = parent;
            this.folderMng = fileMng;
            Product = productIn;
            CurrentViewType = DgsViewType.WorkSetupView;
            _Diameter = this.App.PgmSet.GetToolSettings.LastToolMandrelRadius * 2;
            SetConsoleScale(scale);
            StartSetup(ParentMenu, finished);
            imageMng = new ImageList();
        }

        /// <summary>
        /// Start Control Menu
        /// </summary>
        /// <param name="currentSetupName"></param>
        /// <param name="finished"></param>
        public override void StartSetup(string currentSetupName, bool finished)
        {
            // AddEvent creates a new setup data manager only while MenuEvents is empty. Because
            // AddEvent also increments step, the first event leaves step at 2, or 3 when finished
            // is true.
            Clear();
            currentSetup = ConsoleMenuEvent.GetSetupId(currentSetupName);
            step = finished ? 2 : 1;
            AddEvent(currentSetupName, null);
        }

        public override void SaveCommonSettings(CommonSettings.CurrentSettings pgmset, bool clear)
        {
            // Inverse of the constructor: Diameter 6 saves a mandrel radius of 3.
            pgmset.GetToolSettings.LastToolMandrelRadius = Diameter / 2.0;
            if (clear) Clear();
        }

        /// <summary>
        /// Draw setup's symbol
        /// </summary>
        /// <param name="key"></param>
        public override void DrawLineItemSymbol(BitmapObject controlImage, BitmapObject preview, string key)
        {
            // Extra symbols are drawn first, then the preview at (85,45) with both position and
            // size multiplied by ConsoleScale. Example: scale 1.5 places it at (127,67), because
            // the int casts truncate 127.5 and 67.5.
            if (controlImage == null) return;
            if (preview == null) return;
            using (var g = Platform.GetGraphics(controlImage,
                   GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.SingleBitmapImageSymbol)))
            {
                DrawAdditionalSymbols(g, key);
                DrawingToolsEx.DrawImage(g, preview, new Rectangle((int)(85 * ConsoleScale.X),
                       (int)(45 * ConsoleScale.Y), (int)(preview.Size.Width * ConsoleScale.X),
                       (int)(preview.Size.Height * ConsoleScale.Y)));
            }
        }

        /// <summary>
        /// Only for setups
        /// </summary>
        /// <param name="variant"></param>
        /// <param name="control"></param>
        /// <param name="key"></param>
        public override void SetControlPositionOrVisible(char variant, DrawImage control, string key)
        {
            // The control is hidden when the current event lists its key as hidden. Only parent
            // menus 221, 222 and 223 with a key in imageMng are drawn. The first call per parent
            // menu stores the control's plain and pressed images under ParentMenu plus ".1" and
            // ".2". Every call then puts the stored images into slots 0 and 1 and draws the
            // preview onto TheImage and TheImagePressed.
            if (CurrentEvent != null)
                if (CurrentEvent.IsControlHidden(key))
                    control.Visible = false;
            
            if (imageMng == null) return;
            if (control.Visible)
            {
                if (imageMng.ContainsKey(key))
                {
                    if ((ParentMenu == "Menu.221") ||
                        (ParentMenu == "Menu.222") ||
                        (ParentMenu == "Menu.223"))
                    {
                        var setup1 = ParentMenu + ".1";
                        var setup2 = ParentMenu + ".2";

                        if (!IsBitmapSaved(setup1))
                        {
                            SetBitmapSaved(setup1, control.TheImage);
                        }

                        var preview = imageMng.GetImageObject(key);

                        control.SetImageInList(0, GetBitmapSaved(setup1));
                        DrawLineItemSymbol(control.TheImage, preview, key);

                        if (!IsBitmapSaved(setup2))
                            SetBitmapSaved(setup2, control.TheImagePressed);
                        control.SetImageInList(1, GetBitmapSaved(setup2));
                        DrawLineItemSymbol(control.TheImagePressed, preview, key);
                    }
                }
            }
        }

        /// <summary>
        /// Get event based on selected control id
        /// </summary>
        /// <param name="controlId"></param>
        /// <returns></returns>
        public override bool ToggleEvent(string controlId)
        {
            // "Serial", "RebuildAll" and "Cutter" are ignored. Menu ids go to the data manager,
            // and its CloseNow is copied back. A cut station that should close also empties
            // MenuEvents. "Setup.End" only updates the hidden controls. The method always returns
            // false.
            if ((controlId == "Serial") ||
                (controlId == "RebuildAll") ||
                (controlId == "Cutter"))
                return false;

            if (controlId.StartsWith("Menu."))
            {
                // On a cut station, "Menu.220.286" hides item 265 and shows 266 before the data
                // manager sees the toggle; CurrentEvent must be set at this point.
                if (IsCutStation)
                    if (controlId == "Menu.220.286")
                    {
                        CurrentEvent.HideItem(265);
                        CurrentEvent.ShowItem(266);
                    }

                CurrentSetupDataMng.ToggleEvent(controlId, CurrentEvent);
                this.CloseNow = CurrentSetupDataMng.CloseNow;
                if (IsCutStation && CloseNow)
                {
                    MenuEvents.Clear();
                }
            }
            else if (controlId == "Setup.End")
            {
                CurrentEvent.SetHiddenControls(controlId, 0);
            }

            return false;
        }

        /// <summary>
        /// Set Current Event
        /// </summary>
        ConsoleMenuEvent SetCurrentEvent(string controlId)
        {
            // Lathe events are numbered by step. The other kinds use MenuEvents.Count + 1, and
            // because AddEvent calls this before pushing, that number equals the stack depth once
            // the event is pushed.
            if (IsLathe)
            {
                return new ConsoleMenuEventLatheSetup(controlId, step, (int)parentId);
            }
            else if (IsCutStation)
            {
                return new ConsoleMenuEventCutStationSetup(controlId, 
                        MenuEvents.Count + 1, (int)parentId);
            }
            else
            {
                return new ConsoleMenuEvent(controlId, MenuEvents.Count + 1, (int)parentId);
            }
        }

        /// <summary>
        /// Get Message directly from worksetup itself!
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public override string GetData(string key)
        {
            // "Message" is answered by the setup data manager's GetExtraData; every other key goes
            // to the base.
            if (key == "Message")
            {
                return CurrentSetupDataMng.GetExtraData(key);
            }
            return base.GetData(key);
        }

        public override System.Collections.ArrayList GetArrayData(string key)
        {
            // Points come back newest first, following the Stack order in
            // SetupDataBase.GetArrayData.
            if (key == "SetupPoints")
            {
                return CurrentSetupDataMng.GetArrayData(key);
            }
            return base.GetArrayData(key);
        }

        /// <summary>
        /// Readout controls follow the readout visibility
        /// </summary>
        /// <param name="key"></param>
        /// <param name="visible"></param>
        /// <returns></returns>
        public override bool IsImageControlVisible(string key, bool visible)
        {
            // These readout keys follow only the data manager's readout flag, ignoring both the
            // visible argument and the hidden list. Other keys are visible unless the current
            // event hides them; with no event, the caller's visible value is returned.
            if ((key == "Menu.400.436") ||
                (key == "Menu.400.4362") ||
                (key == "Menu.400.437") ||
                (key == "Menu.400.4372") ||
                (key == "Menu.400.441"))
            {
                return CurrentSetupDataMng.IsReadoutVisible();
            }

            if (CurrentEvent != null)
                return !CurrentEvent.IsControlHidden(key);
            return visible;
        }

        /// <summary>
        /// Some conditions are handled separately
        /// </summary>
        /// <returns></returns>
        public override bool IsReadoutVisible()
        {
            return CurrentSetupDataMng.IsReadoutVisible();
        }

        /// <summary>
        /// Some are handled separately
        /// </summary>
        /// <param name="ix"></param>
        /// <returns></returns>
        public override bool IsReadoutVisible(int ix)
        {
            // Index 2 follows whether "Menu.400.442" is hidden in the current event; with no event
            // it falls through to the data manager.
            if (ix == 2)
            {
                if (CurrentEvent != null)
                    return !CurrentEvent.IsControlHidden("Menu.400.442");
            }
            return CurrentSetupDataMng.IsReadoutVisible(ix);
        }

        public override bool IsReadoutReadonly(ref string cmd)
        {
            // An empty cmd is never read-only. Under menus 221 and 223, every command except the
            // three listed is read-only. Under 210, 230 and 240, the three listed readouts are
            // read-only and the rest go to the base. The hidden-control check applies only to
            // other parent menus.
            if (string.IsNullOrEmpty(cmd)) return false;
            if ((ParentMenu == "Menu.221") || (ParentMenu == "Menu.223"))
            {
                if ((cmd == "Menu.221.264") || (cmd == "Menu.223.264") || (cmd == "Menu.221.266")) return false;
                return true;
            }
            else if ((ParentMenu == "Menu.210") ||
                     (ParentMenu == "Menu.230") ||
                     (ParentMenu == "Menu.240"))
            {
                if ((cmd == "Menu.400.4362") || (cmd == "Menu.400.4372") || (cmd == "Menu.400.442"))
                    return true;
            }
            else if (CurrentEvent != null)
                if (CurrentEvent.IsControlHidden(cmd)) return true;
            return base.IsReadoutReadonly(ref cmd);
        }

        public WorkSetupCalculationType GetCalculationType()
        {
            // An event with id 288 forces the SetupPoint calculation whatever the data manager
            // would report.
            if ((CurrentEvent != null) && (CurrentEvent.id == 288))
                return WorkSetupCalculationType.SetupPoint;
            return CurrentSetupDataMng.GetCalculationType();
        }

        public bool SetCalculatedPoint(PointD point, double tol, ref double rotation,
                ref SetupDataBase.VertexToAlign alignType, bool finalCalcs)
        {
            // The mandrel radius is the offset: Diameter 10 passes 5. A false return, or a
            // non-empty ErrorText left by the data manager, triggers reporting. The manager's
            // ErrorText changes only when the message differs case-insensitively from
            // ErrorTextPrevious, and CloseNow is cleared only on an actual failure.
            MandrelRadiusUsed = Diameter / 2.0;
            IsError = !CurrentSetupDataMng.SetCalculatedPoint(point,
                    MandrelRadiusUsed, tol, ref rotation, ref alignType, finalCalcs);

            if ((IsError) || (!string.IsNullOrEmpty(CurrentSetupDataMng.ErrorText)))
            {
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
        /// <summary>
        /// Add Current Event
        /// </summary>
        /// <param name="controlId"></param>
        public override ConsoleMenuEvent AddEvent(string controlId, PointD currentPoint)
        {
            // Clicking the control that is already current returns it unchanged, unless AllowTwice
            // permits a repeat.
            ConsoleMenuEvent priorEvent = null;

            if ((CurrentEvent != null) && (CurrentSetupDataMng != null))
                if ((CurrentEvent.idText == controlId) &&
                        (!CurrentSetupDataMng.AllowTwice(CurrentEvent.idText)))
                {
                    return CurrentEvent;
                }

            // The first event fixes parentId and chooses the data manager class. Saw setups switch
            // DisplayThanks off, straight and angle setups switch it on, and the rest leave it as
            // it was.
            if (MenuEvents.Count == 0)
            {
                parentId = ConsoleMenuEvent.GetSetupId(controlId);
                CurrentEvent = SetCurrentEvent(controlId);

                if ((parentId == WorkSetupMenu200.WorkSetupSaw1) ||
                    (parentId == WorkSetupMenu200.WorkSetupSaw2))
                {
                    this.CurrentSetupDataMng = new SetupDataSaw(parentId);
                    this.DisplayThanks = false;
                }
                else if (parentId == WorkSetupMenu200.WorkSetupStraight)
                {
                    this.CurrentSetupDataMng = new SetupDataStraight(parentId);
                    this.DisplayThanks = true;
                }
                else if (parentId == WorkSetupMenu200.WorkSetupAngle)
                {
                    this.CurrentSetupDataMng = new SetupDataAngle(parentId);
                    this.DisplayThanks = true;
                }
                else if ((parentId == WorkSetupMenu200.WorkSetupLatheRef) ||
                        (parentId == WorkSetupMenu200.WorkSetupLatheOffset) ||
                        (parentId == WorkSetupMenu200.WorkSetupLatheTool))
                {
                    this.CurrentSetupDataMng = new SetupDataReadoutLathe(parentId);
                }
                else if (parentId == WorkSetupMenu200.WorkSetupCircle)
                {
                    this.CurrentSetupDataMng = new SetupDataCircle(parentId);
                }
                else
                {
                    this.CurrentSetupDataMng = new SetupDataReadout(parentId);
                }
            }
            else
            {
                priorEvent = CurrentEvent;
                CurrentEvent = SetCurrentEvent(controlId);
            }
            // The event is pushed and step incremented before MoveForward, so the data manager
            // receives the new step number.
            MenuEvents.Push(CurrentEvent);
            step++;
            

            // MoveForward runs only when a prior event exists, so the first event never reaches it
            // and its currentPoint is not used. The result becomes CloseNow.
            if ((priorEvent != null) && (CurrentEvent != null))
            {
               CloseNow = CurrentSetupDataMng.MoveForward(priorEvent, CurrentEvent, step, currentPoint);
            }

            // ErrorText and TestMode are synchronised on every call, including when a repeated
            // click returns early from the guard above.
            if (CurrentSetupDataMng != null)
            {
                ErrorText = CurrentSetupDataMng.ErrorText;
                CurrentSetupDataMng.TestMode = this.TestMode;
            }
            return CurrentEvent;
        }

        /// <summary>
        /// Step back one event
        /// </summary>
        /// <returns></returns>
        public ConsoleMenuEvent StepBack()
        {
            // step is decremented even when the stack was already empty, but an empty stack then
            // resets it to 0. PriorEvent is read after the pop, so it reflects the shortened
            // stack. The data manager is cleared once no prior event remains.
            ConsoleMenuEvent removedEvent = null;

            if (MenuEvents.Count > 0)
                removedEvent = MenuEvents.Pop();

            step--;

            if (MenuEvents.Count > 0)
            {
                CurrentEvent = MenuEvents.Peek();
            }
            else
            {
                CurrentEvent = null;
                step = 0;
            }

            ConsoleMenuEvent priorEvent = this.PriorEvent;

            CurrentSetupDataMng.MoveBackward(priorEvent, CurrentEvent, removedEvent, step);
            if (priorEvent == null)
            {
                CurrentSetupDataMng.Clear();
            }
            ClearError();
            CloseNow = false;
            // The setup closes when step reaches 0, on every lathe step back, and on a cut station
            // under "Menu.250". Closing makes the readout visible again. Example: one event with
            // step 2 pops to an empty stack, step becomes 0 and CloseNow is set.
            bool close = (step == 0);
            if (IsLathe)
            {
                close = true;
            }
            else if ((IsCutStation) && (ParentMenu == "Menu.250"))
            {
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
        /// Only works for setup tool so far...for now
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, PointD> GetNewControlPositions()
        {
            // Positions are returned only while both a prior and a current event exist; otherwise
            // null. The dictionary is the data manager's own instance.
            Dictionary<int, PointD> dict = null;
            if ((PriorEvent != null) && (CurrentEvent != null))
            {
                dict = CurrentSetupDataMng.GetNewControlPositions();
            }
            return dict;
        }
        
        /// <summary>
        /// Gets the DGS setup tool in scaled position..
        /// </summary>
        /// <param name="key"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        public override bool GetDGSToolPosition(string key, PointD pos, PointD screenOrBitmapCenterPointD, 
                    ref float refRotation)
        {
            // Stored positions are in unscaled units. A match is multiplied by ConsoleScale, so
            // (100,40) with scale (1.5,2) becomes (150,80). Without a match, or without a data
            // manager, the method returns false and pos is not scaled.
            bool data = false;
            if (CurrentSetupDataMng != null)
            {
                data = CurrentSetupDataMng.GetDGSToolPosition(key, pos);
                if (data)
                {
                    pos.X *= ConsoleScale.X;
                    pos.Y *= ConsoleScale.Y;
                }
            }
            return data;
        }
    }
}
