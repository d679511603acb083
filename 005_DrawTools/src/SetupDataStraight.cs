/*
 * Sets up a straight-edge alignment from up to four edge arrows. Each arrow press stacks a
 * SetupEdge on SelectedEdges. When the step reaches PointUse after an arrow, one coordinate of the
 * current point goes on SetupPoints, and the top edge is accepted. SetDisplayContent rebuilds the
 * menu from the stacked edges, placing labels for accepted edges at an edge or at a midpoint and
 * offering arrows not yet used. IsComplete decides when enough edges are accepted, and
 * SetCalculatedPoint passes two points to the edge-edge helper or more to the mid-mid helper.
 */
using System.Collections.Generic;

using JaltaRa;
using ControlManagerConsole;

namespace DrawTools
{
    public class SetupDataStraight : SetupDataBase
    {
        /// <summary>
        /// Every stacked edge must be accepted, and at least two are needed. With two edges,
        /// neither midpoint mode may be on; with three, not both; four or more edges are complete
        /// whatever the modes. For example, three edges with only Horz on counts as complete.
        /// </summary>
        public bool IsComplete
        {
            get
            {
                int Count=0;
                foreach (SetupEdge se in SelectedEdges.ToArray())
                {
                    if (!se.IsComplete)
                        return false;
                    Count++;
                }
                if (Count < 2)
                    return false;
                if (Count == 2)
                    return !midPointMethod[(int) midPointType.Horz] && !midPointMethod[(int) midPointType.Vert];
                else
                    return Count != 3 || !(midPointMethod[(int) midPointType.Horz] && midPointMethod[(int) midPointType.Vert]);
            }
    }

        public enum midPointType { Horz, Vert }
        
        private int	x1 = 500,  x3 = 887+10;
        private int y1 = 127+100, y3 = 596;
        private int x2, y2;
        /// <summary>
        /// The top of the stack is the edge currently being selected, and ToArray lists it first.
        /// </summary>
        Stack<SetupEdge> SelectedEdges = new Stack<SetupEdge>();
        /// <summary>
        /// Flags for Horz and Vert, flipped by ToggleMidH and ToggleMidV. They change the edge
        /// count IsComplete requires and whether one accepted edge withholds its opposite arrow.
        /// </summary>
        private bool[] midPointMethod = new bool[2];

        public SetupDataStraight(WorkSetupMenu200 parentId) : base(parentId, false)
        {
            // The midpoints use integer division: (897-500)/2 is 198, so x2 is 693, and
            // (596-227)/2 is 184, so y2 is 411.
            x2 = x1 + (x3-x1)/2-5;
            y2 = y1 + (y3-y1)/2;
            ReadoutVisible = true;
        }

        public override void ToggleEvent(string controlId, ConsoleMenuEvent CurrentEvent)
        {
            WorkSetupMenu200 id = ConsoleMenuEvent.GetSetupId(controlId);
            // All arrows are hidden first; SetDisplayContent may then show again those still to be
            // offered.
            CurrentEvent.HideAllArrows(-1);
            if (id == WorkSetupMenu200.ToggleMidH)
            {
                midPointMethod[(int)midPointType.Horz] = !midPointMethod[(int)midPointType.Horz];
            }
            else if (id == WorkSetupMenu200.ToggleMidV)
            {
                midPointMethod[(int)midPointType.Vert] = !midPointMethod[(int)midPointType.Vert];
            }
            SetDisplayContent((WorkSetupMenu200)CurrentEvent.id, CurrentEvent);
        }

        public override void SetDisplayContent(WorkSetupMenu200 currentID, ConsoleMenuEvent current)
        {
            if (IsArrow(currentID))
            {
                current.ShowItem((int)currentID);
                current.ShowItem(291);
                ReadoutVisible = true;
                // Only the first edge's arrow hides the extras; later arrows keep them.
                if (SelectedEdges.Count == 1)
                    Extras1Visible = false;
            }
            else if (currentID == WorkSetupMenu200.PointUse)
            {
                Extras1Visible = true;
                // Once the set-up is closed, the input items are replaced by 299.
                if (CloseNow)
                {
                    current.HideItem(290);
                    current.HideItem(291);
                    current.HideItem(292);
                    current.ShowItem(299);
                }
                else
                    current.ShowItem(292);
            }

            ShowExtras (current, 1);

            // These controls are sorted in a order that as we chage request their to change position the ones contoling the others are totes last

            if (SelectedEdges.Count > 0)
            {
                SetupEdge[] edgeArray = SelectedEdges.ToArray();

                // Maps the four arrows to whether an accepted edge uses them. If one arrow is
                // stacked twice, the last array entry, which is the oldest, sets the value.
                Dictionary<WorkSetupMenu200, bool> HasBeenUsed = new Dictionary<WorkSetupMenu200, bool>();
                HasBeenUsed.Add(WorkSetupMenu200.ArrowVerRightTop,false);
                HasBeenUsed.Add(WorkSetupMenu200.ArrowHorzTopRight,false);
                HasBeenUsed.Add(WorkSetupMenu200.ArrowVerRightBot,false);
                HasBeenUsed.Add(WorkSetupMenu200.ArrowHorzTopLeft,false);
                foreach(SetupEdge se in edgeArray) {
                    HasBeenUsed[se.ID] = se.IsComplete;
                }
                foreach(SetupEdge se in edgeArray)
                {
                    if (se.IsComplete)
                    {
                        switch (se.ID)
                        {
                            case WorkSetupMenu200.ArrowHorzTopRight:
                                // With both horizontal edges accepted, both labels go to the
                                // midpoint, for example 271 at (693, 90) and 273 at (691, 265).
                                // With only the right edge, 271 sits at x3, which is 897.
                                if (HasBeenUsed[WorkSetupMenu200.ArrowHorzTopLeft])
                                {
                                    SetControlPosition(current.ShowItem(273), new PointD(x2 -2, 265));
                                    SetControlPosition(current.ShowItem(271), new PointD(x2,90));
                                }
                                else
                                {
                                    SetControlPosition(current.ShowItem(271), new PointD(x3,90));
                                }
                                break;
                            case WorkSetupMenu200.ArrowHorzTopLeft:
                                if (HasBeenUsed[WorkSetupMenu200.ArrowHorzTopRight])
                                {
                                    SetControlPosition(current.ShowItem(273), new PointD(x2 -2, 265));
                                    SetControlPosition(current.ShowItem(271), new PointD(x2,90));
                                }
                                else
                                {
                                    // The left edge alone puts 271 at x1-10, which is 490.
                                    SetControlPosition(current.ShowItem(271), new PointD(x1-10,90));
                                }
                                break;
                            case WorkSetupMenu200.ArrowVerRightTop:
                                // Vertical edges follow the same rule with 272 and 270 at y2, or
                                // 270 alone at y1 (227) for the top edge or y3 (596) for the
                                // bottom edge.
                                if (HasBeenUsed[WorkSetupMenu200.ArrowVerRightBot])
                                {
                                    SetControlPosition(current.ShowItem(272), new PointD(550,y2));
                                    SetControlPosition(current.ShowItem(270), new PointD(280, y2));
                                }
                                else
                                {
                                    SetControlPosition(current.ShowItem(270), new PointD(280, y1));
                                }
                                break;
                            case WorkSetupMenu200.ArrowVerRightBot:
                                if (HasBeenUsed[WorkSetupMenu200.ArrowVerRightTop])
                                {
                                    SetControlPosition(current.ShowItem(272), new PointD(550, y2));
                                    SetControlPosition(current.ShowItem(270), new PointD(280,y2));
                                }
                                else
                                {
                                    SetControlPosition(current.ShowItem(270), new PointD(280,y3));
                                }
                                break;
                        }
                    }
                }
                if (!ReadoutVisible)
                {
                    // Without midpoint mode, one accepted edge in a direction also marks its
                    // opposite arrow as used, so that arrow is not offered again. With the mode
                    // on, the opposite arrow stays available.
                    if (!midPointMethod[(int) midPointType.Horz])
                    {
                        if (HasBeenUsed[WorkSetupMenu200.ArrowHorzTopRight])
                            HasBeenUsed[WorkSetupMenu200.ArrowHorzTopLeft] = true;
                        else if (HasBeenUsed[WorkSetupMenu200.ArrowHorzTopLeft])
                            HasBeenUsed[WorkSetupMenu200.ArrowHorzTopRight] = true;
                    }
                    if (!midPointMethod[(int) midPointType.Vert])
                    {
                        if (HasBeenUsed[WorkSetupMenu200.ArrowVerRightTop])
                            HasBeenUsed[WorkSetupMenu200.ArrowVerRightBot] = true;
                        else if (HasBeenUsed[WorkSetupMenu200.ArrowVerRightBot])
                            HasBeenUsed[WorkSetupMenu200.ArrowVerRightTop] = true;
                    }
                    // Only arrows that are still unmarked are shown.
                    foreach (WorkSetupMenu200 key in HasBeenUsed.Keys)
                    {
                        if (!HasBeenUsed[key])
                            current.ShowItem((int)key);
                    }
                }
            }
        }

        public override bool ProcessStep(ConsoleMenuEvent prior, ConsoleMenuEvent current)
        {
            if (current != null)
            {
                SetDisplayContent((WorkSetupMenu200)current.id, current);
            }

            return CloseNow;
        }
        public override bool MoveForward(ConsoleMenuEvent prior, ConsoleMenuEvent current, int step, PointD currentPoint)
        {
            base.MoveForward(prior, current, step, currentPoint);
            // Coordinates are recorded only when the step reaches PointUse, and PriorId picks
            // which half is kept: a horizontal arrow keeps X with Y set to 0, and a vertical arrow
            // keeps Y with X set to 0. Any other prior id records nothing.
            if ((int)CurrentId == (int)WorkSetupMenu200.PointUse)
            {
                switch (PriorId)
                {
                    case WorkSetupMenu200.ArrowHorzTopRight:
                    case WorkSetupMenu200.ArrowHorzTopLeft:
                        SetupPoints.Push(new PointD(currentPoint.X, 0));
                        break;
                    case WorkSetupMenu200.ArrowVerRightTop:
                    case WorkSetupMenu200.ArrowVerRightBot:
                        SetupPoints.Push(new PointD(0, currentPoint.Y));
                        break;
                }
            }
            
            if (current != null)
            {
                //use the top of the stack to reference the current radio button selection
                if (IsArrow((WorkSetupMenu200)current.id))
                {
                    SelectedEdges.Push(new SetupEdge((WorkSetupMenu200)current.id, CurrentStep));
                }
                // When return is pressed and we are on the appropraite direction arrow, alert the radio control class to say a return has been pressed
                else if (current.id == (int)WorkSetupMenu200.PointUse && SelectedEdges.Count > 0)
                {
                    SelectedEdges.Peek().Accept();
                    if (IsComplete)
                    {
                        CloseNow = true;
                        current.HideItem(282);
                        current.HideItem(283);
                        current.HideItem(285);
                        current.HideItem(247);
                    }
                }
            }
            return ProcessStep(prior, current);
        }

        public override void MoveBackward(ConsoleMenuEvent prior, ConsoleMenuEvent current, ConsoleMenuEvent removed, int step)
        {
            base.MoveBackward(prior, current, removed, step);
            // removed is read whenever edges are stacked. Undoing an arrow drops its edge, and
            // undoing a PointUse press withdraws the top edge's acceptance, which keeps edges
            // paired with the forward steps.
            if (SelectedEdges.Count > 0)
            {
                if (IsArrow((WorkSetupMenu200)removed.id))
                    SelectedEdges.Pop();

                if (removed.id == (int)WorkSetupMenu200.PointUse)
                    SelectedEdges.Peek().Cancel();
            }
            
            ProcessStep(prior, current);
        }

        public override void Clear()
        {
            base.Clear();
            // Empties the edge stack as well as whatever the base clears.
            SelectedEdges.Clear();
        }

        public override bool SetCalculatedPoint(
            PointD point,
            double offset,
            double tol,
            ref double rotation,
            ref VertexToAlign alignType,
            bool finalCalcs)
        {
            alignType = VertexToAlign.None;
            rotation = 0.0;
            PointD OldPoint = new PointD(point);
            // Needs at least two points and two edges; otherwise alignType stays None and false is
            // returned.
            if (SetupPoints.Count > 1 && SelectedEdges.Count > 1)
            {
                SetupEdge[] Edges = SelectedEdges.ToArray();
                PointD[] pntArray = SetupPoints.ToArray();
                // Exactly two points use the edge-edge helper, and three or more use the mid-mid
                // helper.
                if (pntArray.Length == 2)
                    alignType = GetEdgeEdgeSetupPoint(point, Edges, pntArray, offset);
                else
                    alignType = GetMidMidSetupPoint(point, Edges, pntArray, offset);
            }
            // When no helper ran the point is unchanged, so this leaves it at (0, 0). Otherwise it
            // holds the original less the computed point.
            point.Copy(OldPoint.X - point.X, OldPoint.Y - point.Y);
            return alignType != VertexToAlign.None;
        }

        public override void ShowExtras(ConsoleMenuEvent menuevent, int key)
        {
            // Shows 286, 260 and 261 and asks the console to redraw at once.
            if (key == 1 && this.Extras1Visible)
            {
                menuevent.ShowItem(286);
                menuevent.ShowItem(260);
                menuevent.ShowItem(261);
                menuevent.ConsoleRedrawNow = true;
            }
        }

        /// <summary>
        /// Only the four edge arrows count; ToggleMidH, ToggleMidV and PointUse do not.
        /// </summary>
        private bool IsArrow(WorkSetupMenu200 controlPressed)
        {
            if (controlPressed == WorkSetupMenu200.ArrowHorzTopLeft || controlPressed == WorkSetupMenu200.ArrowHorzTopRight
                || controlPressed == WorkSetupMenu200.ArrowVerRightTop || controlPressed == WorkSetupMenu200.ArrowVerRightBot)
                return true;
            return false;
        }
    }
}
