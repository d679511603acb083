using System;
using System.Collections.Generic;
using System.Collections;
using JaltaRa;
using Base;
using Base.Drawing;

namespace DrawTools
{
    /// <summary>
    /// Base class for managing console setups.
    /// Methods are virtual to be overriden if needed.
    /// </summary>
    public class SetupDataBase
    {
        /// <summary>
        /// Enums for set up orientation/selected point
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
        /// Main constructor
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="readoutVis"></param>
        public SetupDataBase(ControlManagerConsole.WorkSetupMenu200 parentId, bool readoutVis)
        {
            ParentId = parentId;
            ReadoutVisible = readoutVis;
        }

        /// <summary>
        /// Current step. Kept as reference when checking if the current events should be removed.
        /// </summary>
        public int CurrentStep;

        /// <summary>
        /// Close setup when complete
        /// </summary>
        public bool CloseNow;

        /// <summary>
        /// Help required
        /// </summary>
        public bool HelpRequired;

        /// <summary>
        /// Error
        /// </summary>
        public bool IsError;

        /// <summary>
        /// Text for error.
        /// </summary>
        public string ErrorText = "";

        /// <summary>
        /// Test Mode On.
        /// </summary>
        public bool TestMode;

        /// <summary>
        /// Menu ids and locations
        /// </summary>
        protected ControlManagerConsole.WorkSetupMenu200 ParentId;
        protected ControlManagerConsole.WorkSetupMenu200 CurrentId;
        protected ControlManagerConsole.WorkSetupMenu200 PriorId;
        protected bool ReadoutVisible;
        protected bool Extras1Visible;
        protected bool Extras2Visible;

        /// <summary>
        /// New Control positions (stored here to make save and load process easier).
        /// </summary>
        protected Dictionary<int, PointD> ControlPositions = new Dictionary<int, PointD>();
        /// <summary>
        /// Setup points
        /// </summary>
        protected Stack<PointD> SetupPoints = new Stack<PointD>();

        /// <summary>
        /// Show or hide extras.
        /// </summary>
        /// <param name="menuevent"></param>
        /// <param name="key"></param>
        public virtual void ShowExtras(ConsoleMenuEvent menuevent, int key)
        {

        }

        /// <summary>
        /// Get Setup calculation type, for core calculations.
        /// </summary>
        /// <returns></returns>
        public virtual ControlManagerConsole.WorkSetupCalculationType GetCalculationType()
        {
            return ControlManagerConsole.WorkSetupCalculationType.Rebuild;
        }

        /// <summary>
        /// Move forward
        /// </summary>
        /// <param name="prior"></param>
        /// <param name="current"></param>
        /// <param name="step"></param>
        /// <param name="currentPoint"></param>
        /// <returns></returns>
        public virtual bool MoveForward(ConsoleMenuEvent prior, ConsoleMenuEvent current, int step, PointD currentPoint)
        {
            // Turn off readout visible when past the first step
            ReadoutVisible = false;
            // Track current step
            CurrentStep = step;
            // Set priors and current
            CurrentId = (ControlManagerConsole.WorkSetupMenu200)current.id;
            // Both events must be non-null; the manager only calls this when there is a prior
            // event.
            PriorId = (ControlManagerConsole.WorkSetupMenu200)prior.id;
            // Success
            return false;
        }
        
        /// <summary>
        /// Moving back.
        /// </summary>
        /// <param name="prior"></param>
        /// <param name="current"></param>
        /// <param name="removed"></param>
        /// <param name="step"></param>
        public virtual void MoveBackward(ConsoleMenuEvent prior, ConsoleMenuEvent current, ConsoleMenuEvent removed, int step)
        {
            // Turn off readout visible when past the first step
            ReadoutVisible = false;
            // Track step
            CurrentStep = step;
            // Set priors and current 
            if (current != null)
            {
                CurrentId = (ControlManagerConsole.WorkSetupMenu200)current.id;
            }
            // With no prior event this is the first step, so the prior id becomes NoMenu.
            if (prior == null)
                PriorId = ControlManagerConsole.WorkSetupMenu200.NoMenu;
            else
                PriorId = (ControlManagerConsole.WorkSetupMenu200)prior.id;

            // Remove last point if saved if the prior event was remove point + options or custom point
            if (SetupPoints.Count > 0)
            {
                // The step being left is compared, not the new current one, so each point pops
                // exactly once when its own step is undone.
                if (removed.id == (int)ControlManagerConsole.WorkSetupMenu200.RemoveSetupPointOptn ||
                    removed.id == (int)ControlManagerConsole.WorkSetupMenu200.CustomPointOptn ||
                    removed.id == (int)ControlManagerConsole.WorkSetupMenu200.AddCustomPointOptn)
                {
                    SetupPoints.Pop();
                }
            }

            // Clear error tracking
            IsError = false;
            ErrorText = "";
            CloseNow = false;
        }

        /// <summary>
        /// Preprocessing for each step if needed.
        /// </summary>
        /// <param name="prior"></param>
        /// <param name="current"></param>
        /// <returns></returns>
        public virtual bool ProcessStep(ConsoleMenuEvent prior, ConsoleMenuEvent current)
        {
            return false;
        }

        /// <summary>
        /// Additional processing for toggling readouts visibility.
        /// </summary>
        /// <param name="controlId"></param>
        /// <param name="CurrentEvent"></param>
        public virtual void ToggleEvent(string controlId, ConsoleMenuEvent CurrentEvent)
        {
        }

        /// <summary>
        /// Set display for displayed image with the given id.
        /// Default none. Setups can be project specific._
        /// </summary>
        /// <param name="currentID"></param>
        /// <param name="current"></param>
        public virtual void SetDisplayContent(ControlManagerConsole.WorkSetupMenu200 currentID, ConsoleMenuEvent current)
        {

        }

        /// <summary>
        /// Default virtual for setting last calculated point. We should never get here.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="tol"></param>
        /// <param name="rotation"></param>
        /// <param name="alignType"></param>
        /// <param name="finalCalcs"></param>
        /// <returns></returns>
        public virtual bool SetCalculatedPoint(PointD point, double offset, double tol, ref double rotation, ref VertexToAlign alignType, bool finalCalcs)
        {
            return false;
        }

        /// <summary>
        /// Clear the manager - can be overriden/add to is required.
        /// </summary>
        public virtual void Clear()
        {
            CurrentStep = 0;
            // A cleared setup goes back to its parent menu with no prior, the same state as a new
            // one.
            CurrentId = ParentId;
            PriorId = ControlManagerConsole.WorkSetupMenu200.NoMenu;
            SetupPoints.Clear();
            IsError = false;
            ErrorText = "";
            CloseNow = false;
        }

        /// <summary>
        /// Default to false. Overriden is allowed to be true if required.
        /// </summary>
        /// <param name="controlId"></param>
        /// <returns></returns>
        public virtual bool AllowTwice(string controlId)
        {
            return false;
        }

        /// <summary>
        /// Get Extra data from the setup. Currently, we are only doing messages, but can be expanded.
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        public virtual string GetExtraData(string func)
        {
            return null;
        }

        public virtual ArrayList GetArrayData (string key)
        {
            // Only "SetupPoints" is supported; any other key returns null, not an empty list.
            if (key == "SetupPoints")
            {
                ArrayList arr = new ArrayList();
                if (SetupPoints.Count > 0)
                {
                    // A stack enumerates the newest point first, so the list is in reverse order
                    // of entry.
                    foreach (PointD point in SetupPoints)
                    {
                        arr.Add(point);
                    }
                }
                return arr;
            }
            return null;
        }

        /// <summary>
        /// Any current errors.
        /// </summary>
        /// <param name="errmsg"></param>
        /// <param name="returnValue"></param>
        /// <returns></returns>
        public virtual bool CalculationError(string errmsg, bool returnValue)
        {
            IsError = true;
            // errmsg is tried as a resource key first. If no text is found, the key itself is
            // shown.
            ErrorText = ResourcesBase.PDN_Resources.GetString(errmsg);
            if (string.IsNullOrEmpty(ErrorText))
                ErrorText = errmsg;
            // An error keeps the setup open so the operator can read it.
            CloseNow = false;
            return returnValue;
        }
        /// <summary>
        /// Is readout visible
        /// </summary>
        /// <returns></returns>
        public virtual bool IsReadoutVisible()
        {
            return ReadoutVisible;
        }

        /// <summary>
        /// Variation to check only first image control.
        /// </summary>
        /// <param name="ix"></param>
        /// <returns></returns>
        public virtual bool IsReadoutVisible(int ix)
        {
            return ReadoutVisible;
        }

        /// <summary>
        /// Set readouts visible.
        /// </summary>
        /// <param name="data"></param>
        public virtual void SetReadoutVisible(bool data)
        {
            ReadoutVisible = data;
        }

        /// <summary>
        /// Return ControlPositions
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, PointD> GetNewControlPositions()
        {
            // The live dictionary is returned, not a copy, so changes made by the caller affect
            // stored positions.
            return ControlPositions;
        }

        /// <summary>
        /// Get key position for use in Repairs.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        public bool GetDGSToolPosition(string key, PointD pos)
        {
            ControlManagerConsole.WorkSetupMenu200 enumKey = ConsoleMenuEvent.GetSetupId(key);
            if (enumKey != ControlManagerConsole.WorkSetupMenu200.NoMenu && ControlPositions.ContainsKey((int)enumKey))
            {
                PointD point = ControlPositions[(int)enumKey];
                // pos is filled in place, and the caller must supply an existing object.
                pos.Copy(point);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Save control position by key.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="pos"></param>
        public void SetControlPosition(int key, PointD pos)
        {
            // Key 0 is never stored.
            if (key == 0)
                return;

            if (ControlPositions.ContainsKey(key))
                ControlPositions[key] = pos;
            else
                ControlPositions.Add(key, pos);
        }

        /// <summary>
        /// Reset control positions (called when reset is selected)
        /// </summary>
        public void ResetDGSToolPosition()
        {
            ControlPositions.Clear();
        }

        /// <summary>
        /// Remove control position for the given key.
        /// </summary>
        /// <param name="key"></param>
        public void ResetDGSToolPosition(int key)
        {
            ControlPositions.Remove(key);
        }

        /// <summary>
        /// Get setup point for mid to mid edge corner.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="edges"></param>
        /// <param name="pts"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        protected VertexToAlign GetMidMidSetupPoint(PointD point, SetupEdge[] edges, PointD[] pts, double offset)
        {
            // ptidx walks edges and pts together, so pts[i] is the measured point for edges[i];
            // edges past the end of pts are counted but add nothing.
            double xtotal = 0;
            double ytotal = 0;
            int ptidx = 0;
            int horizontalEdge = 0, verticalEdge = 0;
            ControlManagerConsole.WorkSetupMenu200 hmenu = ControlManagerConsole.WorkSetupMenu200.NoMenu;
            ControlManagerConsole.WorkSetupMenu200 vmenu = ControlManagerConsole.WorkSetupMenu200.NoMenu;

            // Determine if a horizontal or a vertical edge and get common point for the horizontal or vertical.
            foreach (SetupEdge edge in edges)
            {
                // Running out of points skips the rest of the edges rather than throwing, so the
                // totals hold only edges that have a point.
                if (ptidx >= pts.Length)
                {
                    ptidx++;
                    continue;
                }
                switch (edge.ID)
                {
                    // Edge1 and Edge3 are the horizontal edges and give the Y value; Edge2 and
                    // Edge4 are the vertical edges and give the X value.
                    case ControlManagerConsole.WorkSetupMenu200.Edge1Setup:
                    case ControlManagerConsole.WorkSetupMenu200.Edge3Setup:
                        hmenu = edge.ID;
                        ytotal += pts[ptidx].Y;
                        horizontalEdge++;
                        break;
                    case ControlManagerConsole.WorkSetupMenu200.Edge2Setup:
                    case ControlManagerConsole.WorkSetupMenu200.Edge4Setup:
                        vmenu = edge.ID;
                        xtotal += pts[ptidx].X;
                        verticalEdge++;
                        break;
                    // Other edge ids still advance ptidx so later edges stay paired with their own
                    // points.
                    default:
                        ptidx++;
                        continue;
                }
                ptidx++;
            }
            // With two edges each way the result is the average of each pair, e.g. Y edges at 10
            // and 30 and X edges at 4 and 12 give (8, 20). No offset is applied here.
            if (horizontalEdge == 2 && verticalEdge == 2)
            {
                // CentreCentre cases
                point.X = xtotal / 2;
                point.Y = ytotal / 2;
                return VertexToAlign.CentreCentre;
            }
            else if (horizontalEdge == 2)
            {
                point.Y = ytotal / 2;
                if (vmenu == ControlManagerConsole.WorkSetupMenu200.Edge4Setup)
                {
                    point.X = xtotal + offset;
                    return VertexToAlign.CentreLeft;
                }
                else
                {
                    point.X = xtotal - offset;
                    return VertexToAlign.CentreRight;
                }
            }
            else
            {
                // Y is set first to the raw total and then overwritten with the offset value on
                // both branches below.
                point.X = xtotal / 2;
                point.Y = ytotal;
                if (hmenu == ControlManagerConsole.WorkSetupMenu200.Edge1Setup)
                {
                    // TopCentre case
                    point.Y = ytotal - offset;
                    return VertexToAlign.TopCentre;
                }
                else
                {
                   // BottomCentre case
                    point.Y = ytotal + offset;
                    return VertexToAlign.BottomCentre;
                }
            }
        }
        /// <summary>
        /// Get setup point for edge - edge corner.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="edges"></param>
        /// <param name="pts"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        protected VertexToAlign GetEdgeEdgeSetupPoint(PointD point, SetupEdge[] edges, PointD[] pts, double offset)
        {
            // Needs at least two edges and two points. The first edge fixes one coordinate from
            // pts[0], the second fixes the other from pts[1].
            ControlManagerConsole.WorkSetupMenu200 id = edges[0].ID;
            switch (id)
            {
                // An Edge1 (top) point moves down by offset, e.g. Y=20 with offset 0.5 gives 19.5.
                // Edge3 moves up, Edge2 moves left and Edge4 moves right.
                case ControlManagerConsole.WorkSetupMenu200.Edge1Setup:
                    point.Y = pts[0].Y - offset;
                    // Two parallel edges cannot form a corner, so they give None; an id not listed
                    // falls through to None as well. The point may already have one coordinate
                    // changed when None is returned.
                    switch (edges[1].ID)
                    {
                        case ControlManagerConsole.WorkSetupMenu200.Edge1Setup:
                        case ControlManagerConsole.WorkSetupMenu200.Edge3Setup:
                            // This case is invalid. Return None.
                            return VertexToAlign.None;
                        case ControlManagerConsole.WorkSetupMenu200.Edge2Setup:
                            point.X = pts[1].X - offset;
                            return VertexToAlign.TopRight;
                        case ControlManagerConsole.WorkSetupMenu200.Edge4Setup:
                            point.X = pts[1].X + offset;
                            return VertexToAlign.TopLeft;
                    }
                    break;
                case ControlManagerConsole.WorkSetupMenu200.Edge3Setup:
                    point.Y = pts[0].Y + offset;
                    switch (edges[1].ID)
                    {
                        case ControlManagerConsole.WorkSetupMenu200.Edge1Setup:
                        case ControlManagerConsole.WorkSetupMenu200.Edge3Setup:
                            // This case is invalid. Return None.
                            return VertexToAlign.None;
                        case ControlManagerConsole.WorkSetupMenu200.Edge2Setup:
                            point.X = pts[1].X - offset;
                            return VertexToAlign.BottomRight;
                        case ControlManagerConsole.WorkSetupMenu200.Edge4Setup:
                            point.X = pts[1].X + offset;
                            return VertexToAlign.BottomLeft;
                    }
                    break;
                case ControlManagerConsole.WorkSetupMenu200.Edge2Setup:
                    point.X = pts[0].X - offset;
                    switch (edges[1].ID)
                    {
                        case ControlManagerConsole.WorkSetupMenu200.Edge2Setup:
                        case ControlManagerConsole.WorkSetupMenu200.Edge4Setup:
                            // This case is invalid. Return None.
                            return VertexToAlign.None;
                        case ControlManagerConsole.WorkSetupMenu200.Edge1Setup:
                            point.Y = pts[1].Y - offset;
                            return VertexToAlign.TopRight;
                        case ControlManagerConsole.WorkSetupMenu200.Edge3Setup:
                            point.Y = pts[1].Y + offset;
                            return VertexToAlign.BottomRight;
                    }
                    break;

                case ControlManagerConsole.WorkSetupMenu200.Edge4Setup:
                    point.X = pts[0].X + offset;
                    switch (edges[1].ID)
                    {
                        case ControlManagerConsole.WorkSetupMenu200.Edge2Setup:
                        case ControlManagerConsole.WorkSetupMenu200.Edge4Setup:
                            // This case is invalid. Return None.
                            return VertexToAlign.None;
                        case ControlManagerConsole.WorkSetupMenu200.Edge1Setup:
                            point.Y = pts[1].Y - offset;
                            return VertexToAlign.TopLeft;
                        case ControlManagerConsole.WorkSetupMenu200.Edge3Setup:
                            point.Y = pts[1].Y + offset;
                            return VertexToAlign.BottomLeft;
                    }
                    break;
            }

            return VertexToAlign.None;
        }

        /// <summary>
        /// Get setup point for angle at an edge-edge point.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="edges"></param>
        /// <param name="pts"></param>
        /// <param name="offset"></param>
        /// <param name="rotation"></param>
        /// <returns></returns>
        protected VertexToAlign GetAngleEdgeEdgeSetupPoint(PointD point, SetupEdge[] edges, PointD[] pts, double offset, ref double rot)
        {
            // Uses the last two edges only. pts[0] is the last measured point, and pts[1] and
            // pts[2] are the two points of the angled edge; at least three points are needed.
            int lastidx = edges.Length - 1;
            int secidx = lastidx - 1;
            int ptidx = 2, otherptidx = 1;
            bool goright = true;

            // The point of pts[1] and pts[2] that is farther from pts[0] becomes the start
            // ("from") and the nearer one the end ("to"). E.g. pts[0]=(0,0), pts[1]=(1,0),
            // pts[2]=(5,0) keeps ptidx 2 as the start.
            if (SurveyMaths.distance(pts[0], pts[ptidx]) < SurveyMaths.distance(pts[0], pts[otherptidx]))
            { // Opposite.
                ptidx = 1;
                otherptidx = 2;
            }

            // goright is only a starting value; CalculateAngleOffsetPoint replaces it whenever the
            // measured angle is not zero.
            ControlManagerConsole.WorkSetupMenu200 id = edges[lastidx].ID;
            switch (id)
            {
                case ControlManagerConsole.WorkSetupMenu200.Edge1Setup:
                    switch (edges[secidx].ID)
                    {
                        case ControlManagerConsole.WorkSetupMenu200.Edge2Setup:
                            goright = false;
                            // The corner name comes from the edge pair, and the same name is
                            // returned no matter how the points lie.
                            return CalculateAngleOffsetPoint(VertexToAlign.TopRight, goright, pts[ptidx], pts[otherptidx], pts[0], point, offset, ref rot);
                        case ControlManagerConsole.WorkSetupMenu200.Edge4Setup:
                            return CalculateAngleOffsetPoint(VertexToAlign.TopLeft, goright, pts[ptidx], pts[otherptidx], pts[0], point, offset, ref rot);
                    }
                    break;
                case ControlManagerConsole.WorkSetupMenu200.Edge3Setup:
                    switch (edges[secidx].ID)
                    {
                        case ControlManagerConsole.WorkSetupMenu200.Edge2Setup:
                            return CalculateAngleOffsetPoint(VertexToAlign.BottomRight, goright, pts[ptidx], pts[otherptidx], pts[0], point, offset, ref rot);
                        case ControlManagerConsole.WorkSetupMenu200.Edge4Setup:
                            goright = false;
                            return CalculateAngleOffsetPoint(VertexToAlign.BottomLeft, goright, pts[ptidx], pts[otherptidx], pts[0], point, offset, ref rot);
                    }
                    break;
                 case ControlManagerConsole.WorkSetupMenu200.Edge2Setup:
                    switch (edges[secidx].ID)
                    {
                        case ControlManagerConsole.WorkSetupMenu200.Edge1Setup:
                            return CalculateAngleOffsetPoint(VertexToAlign.TopRight, goright, pts[ptidx], pts[otherptidx], pts[0], point, offset, ref rot);
                        case ControlManagerConsole.WorkSetupMenu200.Edge3Setup:
                            goright = false;
                            return CalculateAngleOffsetPoint(VertexToAlign.BottomRight, goright, pts[ptidx], pts[otherptidx], pts[0], point, offset, ref rot);
                    }
                    break;
                case ControlManagerConsole.WorkSetupMenu200.Edge4Setup:
                    switch (edges[secidx].ID)
                    {
                        case ControlManagerConsole.WorkSetupMenu200.Edge1Setup:
                            goright = false;
                            return CalculateAngleOffsetPoint(VertexToAlign.TopLeft, goright, pts[ptidx], pts[otherptidx], pts[0], point, offset, ref rot);
                        case ControlManagerConsole.WorkSetupMenu200.Edge3Setup:
                            return CalculateAngleOffsetPoint(VertexToAlign.BottomLeft, goright, pts[ptidx], pts[otherptidx], pts[0], point, offset, ref rot);
                    }
                    break;
            }

            // Parallel or unlisted edge pairs give None, and the point and rot are left unchanged.
            return VertexToAlign.None;
        }
        /// <summary>
        /// Calculate points for angle. Uses angle from prior points. Assumption: points[0] == second point of last edge, [1] first point of second point in last edge, [2] second point of second to last point.
        /// </summary>
        /// <param name="vert"></param>
        /// <param name="turnleft"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="lastpoint"></param>
        /// <param name="returnPoint"></param>
        /// <param name="offset"></param>
        /// <param name="rot"></param>
        /// <returns></returns>
        private VertexToAlign CalculateAngleOffsetPoint(VertexToAlign vert, bool turnleft, PointD from, PointD to, PointD lastpoint, PointD returnPoint, double offset, ref double rot)
        {
            // rad is the diagonal of a square with side offset, so the result is offset away from
            // both edges. E.g. offset 0.5 gives about 0.7071.
            double ang = 0, dSt = 0, rXmt = 0, rDir = 0;
            double rad = System.Math.Sqrt(2 * (offset * offset));

            // perpoffs returns an angle and fills dSt and rDir. The point then moves from "from"
            // along rDir by dSt, then diagonally by rad.
            ang = JaltaRa.SurveyMaths.perpoffs(lastpoint, from, to, ref dSt, ref rXmt, ref rDir);
            // A zero angle keeps the turn direction passed in by the caller. Otherwise the sign of
            // the angle chooses it, with a small tolerance of -0.0005 counted as a left turn.
            if (!JaltaRa.SurveyMaths.iszero(ang))
            {
                turnleft = ang > -.0005;
            }

            // A copy of "from" is moved so the caller's point is not changed.
            PointD workPoint = new PointD(from);

            JaltaRa.SurveyMaths.traverse(rDir, dSt, workPoint);
            returnPoint.Copy(workPoint);
            // The final step is 135 degrees off the bearing, which means 45 degrees back from the
            // reverse direction, into the corner. It turns left or right according to turnleft.
            JaltaRa.SurveyMaths.traverse(JaltaRa.SurveyMaths.degrees(rDir + (turnleft ? -135.0 : 135.0)), rad, returnPoint);
            // The rotation is the bearing snapped to the nearest orthogonal and negated, so it
            // undoes the piece's turn.
            rot = JaltaRa.SurveyMaths.degrees(JaltaRa.SurveyMaths.GetNearestOrthoSnapBearing((float)rDir) * -1.0f);

            return vert;

        }
    }
}
