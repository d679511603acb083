/*
 * Tracks a straight-edge setup on the console menu: the user picks arrow edges, accepts points on
 * them, and may switch on horizontal or vertical mid-point methods. SetupEdge counts accepted
 * points for one arrow and reports when enough have been taken. SetupDataStraight keeps the picked
 * edges on a stack that MoveForward grows and MoveBackward unwinds, and it redraws through
 * SetDisplayContent after each step. When a step reaches SetupDone, it stores one coordinate of
 * the current point. IsComplete decides from the edge count and the mid-point flags when the setup
 * can close, and SetCalculatedPoint passes the stored edges and points to an edge-edge or a
 * mid-mid calculation.
 */
using System.Collections.Generic;
using System.Linq;
using JaltaRa;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SetupEdge
    {
        /// <summary>
        /// The arrow this edge belongs to, returned by ID and used as the dictionary key when
        /// drawing.
        /// </summary>
        protected ControlManagerConsole.WorkSetupMenu200 CurrentId;
        protected int CurrentStep;
        /// <summary>
        /// Set once currentpoint reaches pointsRequired and cleared by Cancel; IsComplete reports
        /// it.
        /// </summary>
        protected bool doneAccepted;
        /// <summary>
        /// Number of accepted points, held at pointsRequired once that count is reached.
        /// </summary>
        protected int currentpoint;
        /// <summary>
        /// One accepted point completes an edge unless the three-argument constructor gives another
        /// count.
        /// </summary>
        protected int pointsRequired = 1;

        public SetupEdge(ControlManagerConsole.WorkSetupMenu200 id, int step)
        {
            CurrentId = id;
        }

        /// <summary>
        /// requiredPoints sets how many Accept calls it takes to complete the edge.
        /// </summary>
        public SetupEdge(ControlManagerConsole.WorkSetupMenu200 id, int step, int requiredPoints)
        {
            CurrentId = id;
            pointsRequired = requiredPoints;
        }

        /// <summary>
        /// Each call counts one point, and reaching pointsRequired marks the edge done and clamps
        /// the count. Example: with 2 required, the first call gives 1 and the edge stays open, the
        /// second gives 2 and closes it, and a third reaches 3 and is clamped back to 2.
        /// </summary>
        public virtual void Accept()
        {
            currentpoint++;

            if (currentpoint >= pointsRequired)
            {
                doneAccepted = true;
                currentpoint = pointsRequired;
            }
        }

        /// <summary>
        /// Reopens the edge and takes one point off the count, undoing the latest Accept.
        /// </summary>
        public virtual void Cancel()
        {
            doneAccepted = false;
            currentpoint--;
        }

        /// <summary>
        /// Gives the arrow name followed by its state, for example "ArrowN-done" or "ArrowN-open".
        /// </summary>
        public override string ToString()
        {
            return CurrentId.ToString() + (doneAccepted ? "-done" : "-open");
        }

        public bool IsComplete
        {
            get { return doneAccepted; }
        }

        public ControlManagerConsole.WorkSetupMenu200 ID
        {
            get { return CurrentId; }
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class SetupDataStraight : SetupDataBase
    {
        #region private fields

        /// <summary>
        /// Midpoints between the outer line positions, computed in the constructor.
        /// </summary>
        private int x2;
        private int y2;
        /// <summary>
        /// Edges in the order they were picked; the top edge is the one that Accept and Cancel act
        /// on.
        /// </summary>
        private Stack<SetupEdge> SelectedEdges = new Stack<SetupEdge>();
        public enum midPointType
        {
            Horz, Vert
        }

        /// <summary>
        /// Indexed through midPointType: element 0 is the horizontal flag and element 1 the
        /// vertical flag. Both start false and ToggleEvent flips them.
        /// </summary>
        private bool[] midPointMethod = new bool[2];
        /// <summary>
        /// Screen positions of the control lines: x1 and x3 place the W and E lines, and y1 and y3
        /// place the N and S lines.
        /// </summary>
        private int x1 = 500;
        private int x3 = 897;
        private int y1 = 227;
        private int y3 = 596;

        #endregion

        #region Constructor

        public SetupDataStraight(ControlManagerConsole.WorkSetupMenu200 parentId)
            : base(parentId, false)
        {
            // With integer division, x2 = 500 + 397 / 2 - 5 = 500 + 198 - 5 = 693 and y2 = 227 +
            // 369 / 2 = 227 + 184 = 411. The lines move to these positions when both opposite
            // edges are complete.
            x2 = x1 + (x3 - x1) / 2 - 5;
            y2 = y1 + (y3 - y1) / 2;
            ReadoutVisible = true;
        }

        #endregion
        #region viewify

        /// <summary>
        /// User has pushed either the Mid Points for the vertices button
        /// </summary>
        /// <param name="controlId"></param>
        /// <param name="CurrentEvent"></param>
        public override void ToggleEvent(string controlId, ConsoleMenuEvent CurrentEvent)
        {

            ControlManagerConsole.WorkSetupMenu200 controlPressed =
                ConsoleMenuEvent.GetSetupId(controlId);

            // All arrows are hidden before the redraw so that SetDisplayContent can show only the
            // ones it picks.
            CurrentEvent.HideAllArrows(-1);

            // A mid-point button flips its flag, so a second press turns it off again. Any other
            // control leaves both flags alone and only triggers the redraw.
            if (controlPressed == ControlManagerConsole.WorkSetupMenu200.HorzMidButton)
            {
                midPointMethod[(int)midPointType.Horz] = !midPointMethod[(int)midPointType.Horz];
            }
            else if (controlPressed == ControlManagerConsole.WorkSetupMenu200.VertMidButton)
            {
                midPointMethod[(int)midPointType.Vert] = !midPointMethod[(int)midPointType.Vert];
            }


            // The redraw uses the id of the event passed in, not the id of the pressed control.
            SetDisplayContent((ControlManagerConsole.WorkSetupMenu200)CurrentEvent.id, CurrentEvent);
        }

        /// <summary>
        /// Show one arrow and the last point, hide the previous arrows
        /// </summary>
        public override void SetDisplayContent(
            ControlManagerConsole.WorkSetupMenu200 currentID,
            ConsoleMenuEvent current)
        {
            // When a picked arrow is the only edge on the stack, the first extras group is
            // switched off so ShowExtras below skips it.
            if (IsArrow(currentID))
            {
                // pressed, yellow
                current.ShowItem((int)currentID);

                // accept button
                current.ShowItem(291);

                ReadoutVisible = true;

                if (SelectedEdges.Count == 1)
                {
                    Extras1Visible = false;
                }
            }
            else if (currentID == ControlManagerConsole.WorkSetupMenu200.SetupDone)
            {
                // At SetupDone the extras are switched back on. If the setup is closing, items 290
                // to 292 give way to 299; otherwise 292 is shown.
                Extras1Visible = true;

                if (CloseNow)
                {
                    current.HideItem(290);
                    current.HideItem(291);
                    current.HideItem(292);
                    current.ShowItem(299);
                }
                else
                {
                    current.ShowItem(292);
                }
            }

            // Runs after the branches above so that the Extras1Visible value they set decides
            // whether the extras appear.
            ShowExtras(current, 1);

            // show the arrows based on what was selected
            if (SelectedEdges.Count > 0)
            {
                // ToArray lists the stack newest first.
                SetupEdge[] edges = SelectedEdges.ToArray();

                // we need to look at what edges are up so we can position other elements appropriately
                Dictionary<ControlManagerConsole.WorkSetupMenu200, bool> selectedControls =
                    new Dictionary<ControlManagerConsole.WorkSetupMenu200, bool>();
                // All four arrows start as not selected, so the lookups below always find their
                // key.
                selectedControls.Add(ControlManagerConsole.WorkSetupMenu200.ArrowN, false);
                selectedControls.Add(ControlManagerConsole.WorkSetupMenu200.ArrowE, false);
                selectedControls.Add(ControlManagerConsole.WorkSetupMenu200.ArrowS, false);
                selectedControls.Add(ControlManagerConsole.WorkSetupMenu200.ArrowW, false);

                foreach (SetupEdge edge in edges)
                {
                    // Each arrow records whether its edge is complete. If an arrow was picked more
                    // than once, the oldest entry is written last and its flag wins.
                    selectedControls[edge.ID] = edge.IsComplete;
                }

                foreach (SetupEdge edge in edges)
                {
                    if (edge.IsComplete)
                    {
                        // set indicated control line
                        switch (edge.ID)
                        {
                            // E and W share item 271. With both complete, 271 moves to the
                            // midpoint x2 (693) and 273 is shown at x2 - 2 (691); with only E
                            // complete, 271 sits at x3 (897).
                            case ControlManagerConsole.WorkSetupMenu200.ArrowE:
                                if (selectedControls[ControlManagerConsole.WorkSetupMenu200.ArrowW])
                                {
                                    // we have both vertical lines
                                    SetControlPosition(current.ShowItem(273), new PointD(x2 - 2, 265));
                                    SetControlPosition(current.ShowItem(271), new PointD(x2, 90));
                                }
                                else
                                {
                                    SetControlPosition(current.ShowItem(271), new PointD(x3, 90));
                                }
                                break;
                            case ControlManagerConsole.WorkSetupMenu200.ArrowW:
                                if (selectedControls[ControlManagerConsole.WorkSetupMenu200.ArrowE])
                                {
                                    // we have both vertical lines
                                    SetControlPosition(current.ShowItem(273), new PointD(x2 - 2, 265));
                                    SetControlPosition(current.ShowItem(271), new PointD(x2, 90));
                                }
                                else
                                {
                                    SetControlPosition(current.ShowItem(271), new PointD(x1 - 10, 90));
                                }
                                break;
                            // N and S share item 270. With both complete, 270 moves to y2 (411)
                            // and 272 appears at the same height; alone, N uses y1 (227) and S
                            // uses y3 (596).
                            case ControlManagerConsole.WorkSetupMenu200.ArrowN:
                                if (selectedControls[ControlManagerConsole.WorkSetupMenu200.ArrowS])
                                {
                                    SetControlPosition(current.ShowItem(272), new PointD(550, y2));
                                    SetControlPosition(current.ShowItem(270), new PointD(280, y2));
                                }
                                else
                                {
                                    SetControlPosition(current.ShowItem(270), new PointD(280, y1));
                                }
                                break;
                            case ControlManagerConsole.WorkSetupMenu200.ArrowS:
                                if (selectedControls[ControlManagerConsole.WorkSetupMenu200.ArrowN])
                                {
                                    SetControlPosition(current.ShowItem(272), new PointD(550, y2));
                                    SetControlPosition(current.ShowItem(270), new PointD(280, y2));
                                }
                                else
                                {
                                    SetControlPosition(current.ShowItem(270), new PointD(280, y3));
                                }

                                break;
                        }
                    }
                }

                // not done
                if (this.ReadoutVisible == false)
                {
                    // Arrows whose entry is still false are shown again. With the horizontal
                    // mid-point method off, a complete E or W also sets the opposite entry to
                    // true, so that opposite arrow is not shown; the vertical pair follows the
                    // same rule.
                    if (!midPointMethod[(int)midPointType.Horz])
                    {
                        if (selectedControls[ControlManagerConsole.WorkSetupMenu200.ArrowE])
                        {
                            // need a matching W
                            selectedControls[ControlManagerConsole.WorkSetupMenu200.ArrowW] = true;
                        }
                        else if (selectedControls[ControlManagerConsole.WorkSetupMenu200.ArrowW])
                        {
                            // need a matching E
                            selectedControls[ControlManagerConsole.WorkSetupMenu200.ArrowE] = true;
                        }
                    }

                    if (!midPointMethod[(int)midPointType.Vert])
                    {
                        if (selectedControls[ControlManagerConsole.WorkSetupMenu200.ArrowN])
                        {
                            // need a matching S
                            selectedControls[ControlManagerConsole.WorkSetupMenu200.ArrowS] = true;
                        }
                        else if (selectedControls[ControlManagerConsole.WorkSetupMenu200.ArrowS])
                        {
                            // need a matching N
                            selectedControls[ControlManagerConsole.WorkSetupMenu200.ArrowN] = true;
                        }
                    }

                    // Example: with horizontal off and only E complete, E is true and W is set
                    // true while N and S stay false, so only N and S are shown.
                    foreach (ControlManagerConsole.WorkSetupMenu200 key in selectedControls.Keys)
                    {
                        if (!selectedControls[key])
                        {
                            current.ShowItem((int)key);
                        }
                    }
                }
            }
        }

        #endregion end viewify

        /// <summary>
        /// Display appropriate message in bottom bar.
        /// </summary>
        /// <param name="prior"></param>
        /// <param name="current"></param>
        /// <returns>Complete flag</returns>
        public override bool ProcessStep(ConsoleMenuEvent prior, ConsoleMenuEvent current)
        {
            // Redraws for the current event's id when there is one. The result is just CloseNow,
            // so it reports whether the setup has finished.
            if (current != null)
            {
                SetDisplayContent((ControlManagerConsole.WorkSetupMenu200)current.id, current);
            }

            return this.CloseNow;
        }

        /// <summary>
        /// Process forward step
        /// </summary>
        /// <param name="prior"></param>
        /// <param name="current"></param>
        /// <param name="step"></param>
        /// <param name="currentPoint"></param>
        /// <returns></returns>
        public override bool MoveForward(ConsoleMenuEvent prior, ConsoleMenuEvent current, int step, PointD currentPoint)
        {
            // The base call runs first, and CurrentId and PriorId are read only after it.
            base.MoveForward(prior, current, step, currentPoint);

            // On reaching SetupDone, only the coordinate measured by the previous arrow is kept: E
            // or W keep X with Y set to zero, and N or S keep Y with X set to zero. Example: the
            // point (12.5, 3.0) after ArrowE pushes (12.5, 0). Any other PriorId pushes nothing.
            if (CurrentId == ControlManagerConsole.WorkSetupMenu200.SetupDone)
            {
                switch (PriorId)
                {
                    case ControlManagerConsole.WorkSetupMenu200.ArrowE:
                    case ControlManagerConsole.WorkSetupMenu200.ArrowW:
                        SetupPoints.Push(new PointD(currentPoint.X, 0d));
                        break;

                    case ControlManagerConsole.WorkSetupMenu200.ArrowN:
                    case ControlManagerConsole.WorkSetupMenu200.ArrowS:
                        SetupPoints.Push(new PointD(0d, currentPoint.Y));
                        break;
                }
            }

            if (current != null)
            {
                // An arrow press starts a new edge on top of the stack. Id 285 accepts a point on
                // the top edge and is ignored when no edge exists.
                if (IsArrow((ControlManagerConsole.WorkSetupMenu200)current.id))
                {
                    SelectedEdges.Push(new SetupEdge((ControlManagerConsole.WorkSetupMenu200)current.id, CurrentStep));
                }
                else if (current.id == 285 && SelectedEdges.Count > 0)
                {
                    SelectedEdges.Peek().Accept();

                    // One Accept can complete the whole setup; CloseNow is then set, and
                    // ProcessStep returns it as the result.
                    if (IsComplete)
                    {
                        CloseNow = true;

                        // remove controls that are no longer needed
                        current.HideItem(282);
                        current.HideItem(283);
                        current.HideItem(285);
                        current.HideItem(247);
                    }
                }
            }

            return ProcessStep(prior, current);
        }

        /// <summary>
        /// Redo the previous command
        /// </summary>
        /// <param name="prior"></param>
        /// <param name="current"></param>
        /// <param name="removed"></param>
        /// <param name="step"></param>
        /// This is to correct the previous setup/cut cal action
        public override void MoveBackward(ConsoleMenuEvent prior, ConsoleMenuEvent current, ConsoleMenuEvent removed, int step)
        {
            // Undo mirrors MoveForward: removing an arrow drops its edge, and removing a 285
            // cancels the top edge's last acceptance. When the stack is empty nothing is changed
            // and removed is not read.
            base.MoveBackward(prior, current, removed, step);

            if (SelectedEdges.Count > 0)
            {
                if (IsArrow((ControlManagerConsole.WorkSetupMenu200)removed.id))
                {
                    SelectedEdges.Pop();
                }
                // The two checks are separate ifs, but an id cannot be both an arrow and 285, so
                // at most one of them runs.
                if (removed.id == 285)
                {
                    SelectedEdges.Peek().Cancel();
                }
            }

            ProcessStep(prior, current);
        }

        /// <summary>
        /// Empties the edge stack after the base reset so that no edge outlives the cleared setup
        /// data.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            SelectedEdges.Clear();
        }

        /// <summary>
        /// Select the aligned setup point
        /// </summary>
        /// <param name="point"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public override bool SetCalculatedPoint(
            PointD point,
            double offset,
            double tol,
            ref double rotation,
            ref VertexToAlign alignType,
            bool finalCalcs)
        {
            // The outputs are reset first, so a call with too few points or edges returns false
            // with zero rotation.
            alignType = VertexToAlign.None;
            rotation = 0;

            // store point, edges are popped in calculations
            PointD storePoint = new PointD(point);

            // Needs at least two stored points and two edges. Exactly two points use the edge-edge
            // calculation, and three or more use the mid-mid one.
            if (SetupPoints.Count > 1 && SelectedEdges.Count > 1)
            {
                SetupEdge[] edges = SelectedEdges.ToArray();
                PointD[] setupPoints = SetupPoints.ToArray();

                if (setupPoints.Length == 2)
                {
                    alignType = GetEdgeEdgeSetupPoint(point, edges, setupPoints, offset);
                }
                else
                {
                    alignType = GetMidMidSetupPoint(point, edges, setupPoints, offset);
                }
            }

            // The copy taken before the calculations gives Copy, for each coordinate, the original
            // value minus the computed one.
            point.Copy(storePoint.X - point.X, storePoint.Y - point.Y);

            // True whenever a calculation returned an alignment type.
            return alignType != VertexToAlign.None;
        }

        public override void ShowExtras(ConsoleMenuEvent menuevent, int key)
        {
            // Only key 1 is handled, and only while Extras1Visible is set; a console redraw is
            // requested so the shown items appear.
            if (key == 1 && Extras1Visible)
            {
                menuevent.ShowItem(286);
                menuevent.ShowItem(260);
                menuevent.ShowItem(261);
                menuevent.ConsoleRedrawNow = true;
            }
        }

        #region helper functions

        /// <summary>
        /// These four arrow ids are the only ones that create edges or get placed lines.
        /// </summary>
        private bool IsArrow(ControlManagerConsole.WorkSetupMenu200 controlPressed)
        {
            return controlPressed == ControlManagerConsole.WorkSetupMenu200.ArrowE
                || controlPressed == ControlManagerConsole.WorkSetupMenu200.ArrowN
                || controlPressed == ControlManagerConsole.WorkSetupMenu200.ArrowS
                || controlPressed == ControlManagerConsole.WorkSetupMenu200.ArrowW;
        }

        /// <summary>
        /// Is there are point entered on each side?
        /// </summary>
        public bool IsComplete
        {
            get
            {
                // x counts the edges, so an empty stack gives 0 and the result is false.
                int x = 0;
                foreach (SetupEdge edge in SelectedEdges.ToArray())
                {
                    x++;
                    // Any open edge makes the setup incomplete, whatever the count.
                    if (!edge.IsComplete)
                    {
                        return false;
                    }
                }

                // Two edges are complete only when neither mid-point method is on. With more
                // edges, only the case of exactly three with both methods on is incomplete.
                // Examples: 2 edges with both flags off gives true, 3 edges with both on gives
                // false, and 3 edges with one on or 4 edges with any flags gives true.
                if (x < 2)
                {
                    return false;
                }
                else if (x == 2)
                {
                    return (!midPointMethod[(int)midPointType.Horz] && !midPointMethod[(int)midPointType.Vert]);
                }
                // the avg case
                return (x != 3 || !midPointMethod[(int)midPointType.Horz] || !midPointMethod[(int)midPointType.Vert]);
            }
        }

        #endregion end helper functions
    }
}
