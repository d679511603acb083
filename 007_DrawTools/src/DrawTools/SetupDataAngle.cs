/*
 * Drives an angle setup in which the user picks workpiece edges with the four arrow controls and
 * records station points, keeping the console display in step. MoveForward and MoveBackward push
 * or pop SetupEdge entries on a stack, record a point when a done control follows an arrow or
 * another done, and accept or cancel the newest edge. After each step, ProcessStep redraws through
 * SetDisplayContent, which picks instructions, places guide lines and shows the arrows still
 * needed. IsComplete decides when enough edges are accepted, which sets CloseNow, and
 * SetCalculatedPoint then combines the edges and points.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ControlManagerConsole;
using JaltaRa;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SetupDataAngle : SetupDataBase
    {
        /// <summary>
        /// The midPointType values index midPointMethod, with Horz as 0 and Vert as 1.
        /// </summary>
        public enum midPointType { Horz, Vert }
        public enum workPieceType { Square, Horz, Vert }

        /// <summary>
        /// One flag per axis, both false at start and flipped by ToggleEvent. A set flag keeps the
        /// opposite arrow of that axis on offer and changes the edge count IsComplete needs.
        /// </summary>
        bool[] midPointMethod = new bool[2];
        /// <summary>
        /// The newest edge is on top, and ToArray returns it first, so the oldest edge ends up last
        /// in the array.
        /// </summary>
        Stack<SetupEdge> SelectedEdges = new Stack<SetupEdge>();
        /// <summary>
        /// Set from the first edge chosen: N or S gives Horz, and E or W gives Vert.
        /// </summary>
        workPieceType currentWorkpieceType;

        int x1 = 500, x3 = 897, y1 = 227, y3 = 600; // points for plotted readout box on the floor
        /// <summary>
        /// Middle of the readout box, set in the constructor: x2 = 500 + 397 / 2 - 5 = 693 with
        /// integer division, and y2 = 227 + 373 / 2 = 413. Straddle lines are drawn at these
        /// values.
        /// </summary>
        int x2, y2;

        /// <summary>
        /// Sets up for a pointset angle setup
        /// </summary>
        /// <param name="parentId">the control that starts this setup</param>
        public SetupDataAngle(WorkSetupMenu200 parentId)
            : base(parentId, false)
        {
            x2 = x1 + (x3 - x1) / 2 - 5;
            y2 = y1 + (y3 - y1) / 2;
            ReadoutVisible = true;
        }

        public override WorkSetupCalculationType GetCalculationType()
        {
            // A bearing-based calculation is reported as soon as one station point exists.
            if(SetupPoints.Count >= 1)
                return WorkSetupCalculationType.LastBearing;
            return WorkSetupCalculationType.None ;
        }

        /// <summary>
        /// flip between two midpoint methods
        /// </summary>
        /// <param name="controlId"></param>
        /// <param name="CurrentEvent"></param>
        public override void ToggleEvent(string controlId, ConsoleMenuEvent CurrentEvent)
        {
            WorkSetupMenu200 id = ConsoleMenuEvent.GetSetupId(controlId);
            // All arrows are hidden first; SetDisplayContent, run with the event's own id, then
            // shows again those still needed.
            CurrentEvent.HideAllArrows(-1);
            if (id == WorkSetupMenu200.HorzMidButton)
                    midPointMethod[(int)midPointType.Horz] =!midPointMethod[(int)midPointType.Horz];
            else if (id == WorkSetupMenu200.VertMidButton)
                midPointMethod[(int)midPointType.Vert] = !midPointMethod[(int)midPointType.Vert];
            SetDisplayContent((WorkSetupMenu200)CurrentEvent.id, CurrentEvent);
        }

        public override void SetDisplayContent(WorkSetupMenu200 currentID, ConsoleMenuEvent current)
        {
            // When an arrow is pressed with exactly one edge chosen, the arrow is hidden, the user
            // is told to press done and tool positions are reset. With any other edge count, the
            // arrow stays and the order instructions show.
            if (IsArrow(currentID))
            {
                if (SelectedEdges.Count == 1)
                {
                    current.HideItem((int)currentID);
                    current.ShowItem((int)WorkSetupMenu200.PressSetupDone);
                    Extras1Visible = false;
                    ResetDGSToolPosition();
                }
                else
                {
                    current.ShowItem((int)currentID);
                    current.ShowItem((int)WorkSetupMenu200.PressOrder); // instructions
                }
                ReadoutVisible = true;
            }
            // coordinate the SetupEdge with the screen draw
            else if (currentID == WorkSetupMenu200.SetupDone || currentID == WorkSetupMenu200.SetupDone2)
            {
                // Once CloseNow is set, only the continue prompt is added. With one edge and fewer
                // than two points, the user is asked to align with the station and press the
                // second done; otherwise the user is asked to continue.
                Extras1Visible = true;
                if (CloseNow)
                {
                    current.ShowItem((int)WorkSetupMenu200.ContinueAssignment);
                }
                else if (SelectedEdges.Count == 1 && SetupPoints.Count < 2)
                {
                    current.ShowItem((int)WorkSetupMenu200.PressAlignedWithStation);
                    current.HideItem((int)WorkSetupMenu200.EdgeAssignment);
                    current.ShowItem((int)WorkSetupMenu200.PressSetupDone2);
                    ReadoutVisible = true;
                }
                else
                    current.ShowItem((int)WorkSetupMenu200.PressContinue);
            }
            // ShowExtras has an empty body in this class, so this call adds nothing here.
            ShowExtras(current, 1);

            if (SelectedEdges.Count > 0)
            {
                SetupEdge []edges = SelectedEdges.ToArray ();
                current.HideItem((int)WorkSetupMenu200.MakeFirstAssignment);

                // edges[Count - 1] is the oldest edge, so the piece orientation follows the first
                // arrow chosen.
                if (edges[SelectedEdges.Count - 1].ID == WorkSetupMenu200.ArrowN ||
                    edges[SelectedEdges.Count - 1].ID == WorkSetupMenu200.ArrowS)
                {
                    currentWorkpieceType = workPieceType.Horz;
                    current.ShowItem((int)WorkSetupMenu200.TextHorzPiece);
                }
                else
                {
                    currentWorkpieceType = workPieceType.Vert;
                    current.ShowItem((int)WorkSetupMenu200.TextVertPiece);
                }

                // with one edge selected show its end arrow
                if (SelectedEdges.Count == 1 && SetupPoints.Count < 2)
                    DisplayArrow(edges[0].ID, current);

                // All four sides start incomplete, then each edge's state is copied in. If one
                // side appears twice, the oldest edge is written last and its state wins.
                Dictionary<WorkSetupMenu200, bool> complete = new Dictionary<WorkSetupMenu200, bool>();
                complete.Add(WorkSetupMenu200.ArrowN, false);
                complete.Add(WorkSetupMenu200.ArrowE, false);
                complete.Add(WorkSetupMenu200.ArrowS, false);
                complete.Add(WorkSetupMenu200.ArrowW, false);
                foreach (SetupEdge e in edges)
                {
                    complete[e.ID] = e.IsComplete;
                }
                // Each completed side gets a guide line. When the opposite side is also complete,
                // the mid line and the line both go to the box middle (x2 = 693 or y2 = 413).
                // Otherwise the line sits beside the completed side, for example ArrowE on a
                // horizontal piece at x3 + 100 = 997.
                foreach (SetupEdge e in edges)
                {
                    if (e.IsComplete)
                    {
                        switch (e.ID)
                        {
                            case WorkSetupMenu200.ArrowE:
                                if (complete[WorkSetupMenu200.ArrowW])
                                {
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.VertLineMid), 
                                        new PointD(x2, 265));
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.VertLine), 
                                        new PointD(x2, 90)); // straddle distance E2W
                                }
                                else
                                    if (currentWorkpieceType == workPieceType.Horz)
                                        SetControlPosition(current.ShowItem((int)WorkSetupMenu200.VertLine),
                                            new PointD(x3 + 100, 90));
                                    else
                                        SetControlPosition(current.ShowItem((int)WorkSetupMenu200.VertLine),
                                            new PointD(x3 -37, 110));
                                break;
                            case WorkSetupMenu200.ArrowW:
                                if (complete[WorkSetupMenu200.ArrowE])
                                {
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.VertLineMid),
                                        new PointD(x2, 265));
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.VertLine),
                                        new PointD(x2, 90)); // straddle distance E2W
                                }
                                else
                                    if (currentWorkpieceType == workPieceType.Horz)
                                        SetControlPosition(current.ShowItem((int)WorkSetupMenu200.VertLine),
                                            new PointD(x1 - 110,90));
                                    else
                                        SetControlPosition(current.ShowItem((int)WorkSetupMenu200.VertLine),
                                            new PointD(x1 + 23,110));
                                break;
                            case WorkSetupMenu200.ArrowN:
                                if (complete[WorkSetupMenu200.ArrowS])
                                {
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.HorzLineMid),
                                        new PointD(530, y2));
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.HorzLine),
                                        new PointD(280, y2)); // straddle distance N2S
                                }
                                else
                                    if (currentWorkpieceType == workPieceType.Horz)
                            SetControlPosition(current.ShowItem((int)WorkSetupMenu200.HorzLine),
                                new PointD(300, y1 + 10));
                        else
                            SetControlPosition(current.ShowItem((int)WorkSetupMenu200.HorzLine),
                                new PointD(300, y1 - 30));
                                break;
                            case WorkSetupMenu200.ArrowS:
                                if (complete[WorkSetupMenu200.ArrowN])
                                {
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.HorzLineMid),
                                        new PointD(530, y2));
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.HorzLine),
                                        new PointD(280, y2)); // straddle distance N2S
                                }
                                else
                                if (currentWorkpieceType == workPieceType.Horz)
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.HorzLine),
                                        new PointD(300, y3 - 27));
                                else
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.HorzLine),
                                        new PointD(300, y3 + 117));
                                break;
                        }
                    }
                }
                // While the readout is hidden, the arrows still to offer are worked out. With an
                // axis's midpoint method off, one completed side also counts for its opposite.
                // Example: E complete with the horizontal method off marks W complete too, leaving
                // only N and S to offer if they are not yet done.
                if (!ReadoutVisible)
                {
                    if (!midPointMethod[(int)midPointType.Horz])
                    {
                        if (complete[WorkSetupMenu200.ArrowE])
                            complete[WorkSetupMenu200.ArrowW] = true;
                        else if(complete[WorkSetupMenu200.ArrowW])
                            complete[WorkSetupMenu200.ArrowE] = true;
                    }
                    if (!midPointMethod[(int)midPointType.Vert])
                    {
                        if (complete[WorkSetupMenu200.ArrowN])
                            complete[WorkSetupMenu200.ArrowS] = true;
                        else if (complete[WorkSetupMenu200.ArrowS])
                            complete[WorkSetupMenu200.ArrowN] = true;
                    }
                    // Each side still incomplete has its arrow placed by piece orientation and
                    // shown, for example ArrowN at (595, 240) on a horizontal piece and at (595,
                    // 70) on a vertical one.
                    foreach (WorkSetupMenu200 e in complete.Keys)
                    {
                        if (!complete[e])
                        {
                            if (currentWorkpieceType == workPieceType.Square )
                                ResetDGSToolPosition((int)e);
                            else
                            {
                                switch (e)
                                {
                                    case WorkSetupMenu200.ArrowN:
                                        SetControlPosition((int)e,
                                            currentWorkpieceType == workPieceType.Horz ? 
                                            new PointD(595, 240) : new PointD(595, 70));
                                        break;
                                    case WorkSetupMenu200.ArrowE:
                                        SetControlPosition((int)e,
                                            currentWorkpieceType == workPieceType.Horz ?
                                            new PointD(1030, 323) : new PointD(840, 373));
                                        break;
                                    case WorkSetupMenu200.ArrowS: 
                                        SetControlPosition((int)e,
                                            currentWorkpieceType == workPieceType.Horz ?
                                            new PointD(595, 550) : new PointD(595, 670));
                                        break;
                                    case WorkSetupMenu200.ArrowW: 
                                        SetControlPosition((int)e,
                                            currentWorkpieceType == workPieceType.Horz ?
                                            new PointD(255, 323) : new PointD(400, 373));
                                        break;
                                }
                            }
                            current.ShowItem((int)e);
                        }
                    }
                }
            }
        }
        public override bool AllowTwice(string controlId)
        {
            if (controlId == "Menu.240.247") // done for readout panel
                return true;
            return false;
        }
        /// <summary>
        /// Redraws for the current event when there is one, and tells the caller whether the setup
        /// should close.
        /// </summary>
        public override bool ProcessStep(ConsoleMenuEvent prior, ConsoleMenuEvent current)
        {
            if(current != null)
                SetDisplayContent((WorkSetupMenu200)current.id, current);
            return CloseNow;
        }

        public override bool MoveForward(ConsoleMenuEvent prior, ConsoleMenuEvent current, int step, PointD currentPoint)
        {
            base.MoveForward(prior, current, step, currentPoint);
            // A station point is recorded only when the step reaches a done control straight from
            // an arrow or another done control, and the point stored is currentPoint at that
            // moment.
            if (CurrentId == WorkSetupMenu200.SetupDone || CurrentId == WorkSetupMenu200.SetupDone2)
            {
                switch (PriorId)
                {
                    case WorkSetupMenu200.ArrowN:
                    case WorkSetupMenu200.ArrowE:
                    case WorkSetupMenu200.ArrowS:
                    case WorkSetupMenu200.ArrowW:
                    case WorkSetupMenu200.SetupDone:
                    case WorkSetupMenu200.SetupDone2:
                        {
                            SetupPoints.Push(new PointD(currentPoint.X, currentPoint.Y));
                        }
                        break;
                }
            }
            if (current != null)
            {
                // The edge assignment control shows as active only once at least one station point
                // exists.
                if (SetupPoints.Count >= 1)
                    current.ShowItem((int)WorkSetupMenu200.EdgeAssignmentActive);
                else
                    current.HideItem((int)WorkSetupMenu200.EdgeAssignmentActive);
            }

            // createa new setup edges
            if (current != null)
            {
                if (IsArrow((WorkSetupMenu200)current.id))
                {
                    // The first edge is created with 2 and every later one with 1; the value is
                    // passed to the SetupEdge constructor.
                    int gotPoints = (SelectedEdges.Count == 0) ? 2 : 1;
                    SelectedEdges.Push(new SetupEdge((WorkSetupMenu200)current.id, CurrentStep, gotPoints));
                }
                else if (current.id == (int)WorkSetupMenu200.EdgeAssignment || current.id == (int)WorkSetupMenu200.PressSetupDone2)
                {
                    // Accepts the newest edge. Once IsComplete holds, CloseNow is raised and the
                    // assignment prompts are hidden, so the ProcessStep call below returns true.
                    SelectedEdges.Peek().Accept();
                    if (IsComplete)
                    {
                        CloseNow = true;
                        current.HideItem((int)WorkSetupMenu200.PressAssignmentComplete);
                        current.HideItem((int)WorkSetupMenu200.PressEdgeAssignment);
                        current.HideItem((int)WorkSetupMenu200.EdgeAssignment);
                        current.HideItem((int)WorkSetupMenu200.PressSetupDone2);
                    }
                }
            }
            return ProcessStep(prior, current);
        }

        public override void MoveBackward(ConsoleMenuEvent prior, ConsoleMenuEvent current, ConsoleMenuEvent removed, int step)
        {
            // Undoes what MoveForward did for the removed event: a removed arrow pops its edge,
            // and a removed assignment or second done cancels the newest edge's acceptance.
            // ProcessStep's result is not used here.
            base.MoveBackward(prior, current, removed, step);

            if (SelectedEdges.Count > 0)
            {
                if (IsArrow((WorkSetupMenu200)removed.id))
                    SelectedEdges.Pop();
                if (removed.id == (int)WorkSetupMenu200.EdgeAssignment || removed.id == (int)WorkSetupMenu200.PressSetupDone2)
                    SelectedEdges.Peek().Cancel();
            }
            ProcessStep(prior, current);
        }
        public override void Clear()
        {
            // Clears the edges as well as the base state, so a new setup starts with no
            // selections.
            base.Clear();
            SelectedEdges.Clear();
        }

        public override bool SetCalculatedPoint(PointD point, double offset, double tol, ref double rotation, ref VertexToAlign alignType, bool finalCalcs)
        {
            SetupEdge[] edges;
            // A calculation runs only with more than one station point and more than one edge.
            // With exactly three points, the edge-edge angle calculation sets alignType and
            // rotation; with fewer points or edges, alignType stays None and the method returns
            // false.
            alignType = VertexToAlign.None;
            // oldpoint keeps the input so that its difference from the calculated point can be
            // passed to Copy below.
            PointD oldpoint = new PointD(point);
            if (SetupPoints.Count > 1)
            {
                if (SelectedEdges.Count > 1)
                {
                    edges = SelectedEdges.ToArray();
                    PointD[] stationPoints = SetupPoints.ToArray();
                    // final calculation might have just three points 
                    if (stationPoints.Length == 3)
                        alignType = GetAngleEdgeEdgeSetupPoint(point, edges, stationPoints, offset, ref rotation);
                    else
                    {
                        alignType = GetMidMidSetupPoint(point, edges, stationPoints, offset);
                        throw new Exception("Not implemented Error - Mid and mid OR a mixture");
                    }
                }
            }
            // Copy receives the input point minus the calculated point on each axis.
            point.Copy(oldpoint.X - point.X, oldpoint.Y - point.Y);
            return (alignType != VertexToAlign.None);
        }

        public override void ShowExtras(ConsoleMenuEvent menuevent, int key)
        {
        }

        private bool IsArrow(WorkSetupMenu200 controlPressed)
        {
            // True only for the four single arrows; the double variants and all other controls
            // give false.
            if (controlPressed == WorkSetupMenu200.ArrowE || controlPressed == WorkSetupMenu200.ArrowN ||
                controlPressed == WorkSetupMenu200.ArrowS || controlPressed == WorkSetupMenu200.ArrowW)
            return true;
            return false;
        }

        private void DisplayArrow(WorkSetupMenu200 controlPressed, ConsoleMenuEvent current)
        {
            // Shows the double-arrow image for the given side; any other id shows nothing.
            switch (controlPressed)
            {
                case WorkSetupMenu200.ArrowN:
                    current.ShowItem((int)WorkSetupMenu200.ArrowNDouble); break;
                case WorkSetupMenu200.ArrowE:
                    current.ShowItem((int)WorkSetupMenu200.ArrowEDouble); break;
                case WorkSetupMenu200.ArrowS:
                    current.ShowItem((int)WorkSetupMenu200.ArrowSDouble); break;
                case WorkSetupMenu200.ArrowW:
                    current.ShowItem((int)WorkSetupMenu200.ArrowWDouble); break;
            }
        }

        public bool IsComplete
        {
            // Every edge must be accepted, then the count decides: fewer than 2 never completes, 2
            // only with both midpoint methods off, 3 unless both are on, and 4 or more always.
            // Example: three accepted edges with only the horizontal method on gives true.
            get
            {
                int count = 0;
                foreach (SetupEdge e in SelectedEdges.ToArray())
                {
                    if (!e.IsComplete)
                        return false;
                    count++;
                }
                if (count < 2)
                    return false;
                if (count == 2) // if not complete, user could select mid
                    return ( !midPointMethod[(int)midPointType.Horz] && !midPointMethod[(int)midPointType.Vert]);
                else if (count == 3)
                    return !(midPointMethod[(int)midPointType.Horz] && midPointMethod[(int)midPointType.Vert]);
                else
                    return true;
            }
        }
    }
}
