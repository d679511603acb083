/*
 * Drives an angle work-setup sequence: the user picks edge arrows and accepts measured points on
 * them, and the class decides what to show next and when the setup is done. MoveForward and
 * MoveBackward keep two stacks in step with the menu steps: SelectedEdges for chosen arrows and
 * the inherited SetupPoints for recorded positions. Both methods end in ProcessStep, which redraws
 * through SetDisplayContent and returns CloseNow. SetDisplayContent reads the edge stack and the
 * two mid-point toggles to place mid-point and edge controls at fixed coordinates. IsComplete
 * decides when CloseNow is set, and SetCalculatedPoint passes three recorded points and the edges
 * to GetAngleEdgeEdgeSetupPoint for alignment and rotation.
 */
using System;
using System.Collections.Generic;
using CommonSettings;
using JaltaRa;
using DrawTools;
using DrawTools.App;
using DrawTools.Settings;
using ControlManagerConsole;

namespace DrawTools
{
    public class SetupDataAngle : SetupDataBase
    {
        /// <summary>
        /// Square is the field's default. SetDisplayContent replaces it with Horz or Vert whenever
        /// an edge is selected.
        /// </summary>
        public enum workPieceType { Square, Horz, Vert }
        public enum midPointType { Horz, Vert }

        /// <summary>
        /// Edges in pick order, newest on top. ToArray returns them newest first, so edges[0] is
        /// the latest pick and the last element is the first pick.
        /// </summary>
        private Stack<SetupEdge> SelectedEdges = new Stack<SetupEdge>();
        /// <summary>
        /// Index 0 is flipped by MidX and index 1 by MidY. When a flag is set, the opposite edge on
        /// that axis is not treated as done, so both edges of the axis must be picked.
        /// </summary>
        private bool[] midPointMethod = new bool[2];
        private workPieceType currentWorkpieceType;
        /// <summary>
        /// Layout anchors for placing controls; x2 and y2 are derived in the constructor.
        /// </summary>
        private int x1 = 500, x2, x3 = 897, y1 = 227, y2, y3 = 600;

        //**************************************************************************
        public SetupDataAngle(WorkSetupMenu200 parentId) : base(parentId, false)
        {
            // Integer midpoints: x2 = 500 + (897 - 500) / 2 - 5 = 500 + 198 - 5 = 693, and y2 =
            // 227 + (600 - 227) / 2 = 227 + 186 = 413.
            x2 = x1 + (x3 - x1) / 2 - 5;
            y2 = y1 + (y3 - y1) / 2;
            ReadoutVisible = true;
        }
        //*************************************************************************
        public override WorkSetupCalculationType GetCalculationType()
        {
            // A single recorded point is enough to switch from bottom-left to angle calculation.
            if (SetupPoints.Count >= 1)
            {
                return WorkSetupCalculationType.Angle;
            }
            return WorkSetupCalculationType.BottomLeft;
        }
        //**************************************************************************
        //**************************************************************************
        public override void ToggleEvent(string controlId, ConsoleMenuEvent CurrentEvent)
        {
            WorkSetupMenu200 setupId = ConsoleMenuEvent.GetSetupId(controlId);
            // Arrows are hidden first so that SetDisplayContent reshows only those that still
            // apply.
            CurrentEvent.HideAllArrows();
            if (setupId == WorkSetupMenu200.MidX)
            {
                midPointMethod[0] = !midPointMethod[0];
            }
            else if (setupId == WorkSetupMenu200.MidY)
            {
                midPointMethod[1] = !midPointMethod[1];
            }
            // The redraw uses the event's own id, not the toggled control, so the current step's
            // layout is rebuilt with the new mid-point setting.
            SetDisplayContent((WorkSetupMenu200)CurrentEvent.id, CurrentEvent);
        }
        //**************************************************************************
        public override void SetDisplayContent(WorkSetupMenu200 currentID, ConsoleMenuEvent current)
        {
            if (IsArrow(currentID))
            {
                // When exactly one edge is on the stack, as after the first arrow step in
                // MoveForward, that arrow is hidden and the angle display is shown. Otherwise the
                // arrow stays up along with the keyboard option.
                if (SelectedEdges.Count == 1)
                {
                    current.HideItem((int)currentID);
                    current.ShowItem((int)WorkSetupMenu200.Angle);
                    Extras1Visible = false;
                    ResetDGSToolPosition();
                }
                else
                {
                    current.ShowItem((int)currentID);
                    current.ShowItem((int)WorkSetupMenu200.AngleKeyboard);
                }
                ReadoutVisible = true;
            }
            else if (currentID == WorkSetupMenu200.EndButton ||
                            currentID == WorkSetupMenu200.UnknownAddSetupPoint)
            {
                Extras1Visible = true;
                // Once closing, only the new-point item is offered. With one edge and fewer than
                // two points, the End button is swapped for the add-point control and the
                // first-angle-point prompt is shown.
                if (CloseNow)
                {
                    current.ShowItem((int)WorkSetupMenu200.UnknownNewPoint);
                }
                else if (SelectedEdges.Count == 1 && SetupPoints.Count < 2)
                {
                    current.ShowItem((int)WorkSetupMenu200.UnknownNewAngle1Point);
                    current.HideItem((int)WorkSetupMenu200.EndButton);
                    current.ShowItem((int)WorkSetupMenu200.UnknownAddSetupPoint);
                    ReadoutVisible = true;
                }
                else
                {
                    current.ShowItem((int)WorkSetupMenu200.UnknownNewAnglePoint);
                }
            }
            ShowExtras(current, 1);

            // Everything below depends on at least one picked edge.
            if (SelectedEdges.Count > 0)
            {
                SetupEdge[] edges = SelectedEdges.ToArray();
                current.HideItem((int)WorkSetupMenu200.AngleLoading);
                // The first pick decides the workpiece type: a Y line gives Horz, and an X line
                // gives Vert.
                if (edges[SelectedEdges.Count - 1].ID == WorkSetupMenu200.LineYPlus
                    || edges[SelectedEdges.Count - 1].ID == WorkSetupMenu200.LineYMinus)
                {
                    currentWorkpieceType = workPieceType.Horz;
                    current.ShowItem((int)WorkSetupMenu200.AngleHorz);
                }
                else
                {
                    currentWorkpieceType = workPieceType.Vert;
                    current.ShowItem((int)WorkSetupMenu200.AngleVert);
                }

                // The direction indicator for the only edge is shown while fewer than two points
                // exist.
                if (SelectedEdges.Count == 1 && SetupPoints.Count < 2)
                {
                    DisplayArrow(edges[0].ID, current);
                }

                // All four lines start as not done, and then each picked edge's completion is
                // copied in. For a line picked twice, the older pick is written last and wins,
                // because edges run newest first.
                Dictionary<WorkSetupMenu200, bool> edgeDictionary = new Dictionary<WorkSetupMenu200, bool>();
                edgeDictionary.Add(WorkSetupMenu200.LineYPlus, false);
                edgeDictionary.Add(WorkSetupMenu200.LineXPlus, false);
                edgeDictionary.Add(WorkSetupMenu200.LineYMinus, false);
                edgeDictionary.Add(WorkSetupMenu200.LineXMinus, false);
                foreach (SetupEdge edge in edges)
                {
                    edgeDictionary[edge.ID] = edge.IsComplete;
                }

                // Each completed edge places a mid-point control. If its opposite line is also
                // complete, both mid controls are centred: with both X lines done, MidYVert goes
                // to (693, 265) and MidXVert to (693, 227 - 137 = 90). Otherwise one control is
                // placed beside the edge according to the workpiece type.
                foreach (SetupEdge edge in edges)
                {
                    if (edge.IsComplete)
                    {
                        switch (edge.ID)
                        {
                            case WorkSetupMenu200.LineXPlus:
                                if (edgeDictionary[WorkSetupMenu200.LineXMinus])
                                {
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.MidYVert), new PointD(x2, 265));
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.MidXVert), new PointD(x2, y1 - 137));
                                }
                                else if (currentWorkpieceType == workPieceType.Horz)
                                {
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.MidXVert), new PointD(x3 + 100, 90));
                                }
                                else
                                {
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.MidXVert), new PointD(x3 - 37, y1 - 117));
                                }
                                break;
                            case WorkSetupMenu200.LineXMinus:
                                if (edgeDictionary[WorkSetupMenu200.LineXPlus])
                                {
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.MidYVert), new PointD(x2, 265));
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.MidXVert), new PointD(x2, y1 - 137));
                                }
                                else if (currentWorkpieceType == workPieceType.Horz)
                                {
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.MidXVert), new PointD(x1 - 110, y1 - 137));
                                }
                                else
                                {
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.MidXVert), new PointD(x1 + 23, y1 - 117));
                                }
                                break;
                            case WorkSetupMenu200.LineYPlus:
                                if (edgeDictionary[WorkSetupMenu200.LineYMinus])
                                {
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.MidYHorz), new PointD(530, y2));
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.MidXHorz), new PointD(280, y2));
                                }
                                else if (currentWorkpieceType == workPieceType.Horz)
                                {
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.MidXHorz), new PointD(300, y1 + 10));
                                }
                                else
                                {
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.MidXHorz), new PointD(300, y1 - 30));
                                }
                                break;
                            case WorkSetupMenu200.LineYMinus:
                                if (edgeDictionary[WorkSetupMenu200.LineYPlus])
                                {
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.MidYHorz), new PointD(530, y2));
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.MidXHorz), new PointD(280, y2));
                                }
                                else if (currentWorkpieceType == workPieceType.Horz)
                                {
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.MidXHorz), new PointD(300, y3 - 27));
                                }
                                else
                                {
                                    SetControlPosition(current.ShowItem((int)WorkSetupMenu200.MidXHorz), new PointD(300, y3 + 117));
                                }
                                break;
                        }
                    }
                }

                // Set Cross or Squaring
                if (ReadoutVisible == false)
                {
                    if (midPointMethod[0] == false)
                    {
                        if (edgeDictionary[WorkSetupMenu200.LineXPlus])
                        {
                            edgeDictionary[WorkSetupMenu200.LineXMinus] = true;
                        }
                        else if (edgeDictionary[WorkSetupMenu200.LineXMinus])
                        {
                            edgeDictionary[WorkSetupMenu200.LineXPlus] = true;
                        }
                    }
                    if (midPointMethod[1] == false)
                    {
                        if (edgeDictionary[WorkSetupMenu200.LineYPlus])
                        {
                            edgeDictionary[WorkSetupMenu200.LineYMinus] = true;
                        }
                        else if (edgeDictionary[WorkSetupMenu200.LineYMinus])
                        {
                            edgeDictionary[WorkSetupMenu200.LineYPlus] = true;
                        }
                    }
                    // Every line still not done is positioned and shown as a further arrow to
                    // pick. For a Vert piece with only the X lines done, LineYPlus goes to (595,
                    // 70) and LineYMinus to (595, 670).
                    foreach (WorkSetupMenu200 edge in edgeDictionary.Keys)
                    {
                        if (edgeDictionary[edge] == false)
                        {
                            if (currentWorkpieceType == workPieceType.Square)
                            {
                                ResetDGSToolPosition((int)edge);
                            }
                            else
                            {
                                switch (edge)
                                {
                                    case WorkSetupMenu200.LineYPlus:
                                        SetControlPosition((int)edge, currentWorkpieceType == workPieceType.Horz ?
                                                                                                        new PointD(595, 240) : new PointD(595, 70));
                                        break;
                                    case WorkSetupMenu200.LineXPlus:
                                        SetControlPosition((int)edge, currentWorkpieceType == workPieceType.Horz ?
                                                                                                        new PointD(1030, 323) : new PointD(840, 373));
                                        break;
                                    case WorkSetupMenu200.LineYMinus:
                                        SetControlPosition((int)edge, currentWorkpieceType == workPieceType.Horz ?
                                                                                                        new PointD(595, 550) : new PointD(595, 670));
                                        break;
                                    case WorkSetupMenu200.LineXMinus:
                                        SetControlPosition((int)edge, currentWorkpieceType == workPieceType.Horz ?
                                                                                                        new PointD(255, 323) : new PointD(400, 373));
                                        break;
                                }
                            }
                            current.ShowItem((int)edge);
                        }
                    }
                }
            }
        }
        //**************************************************************************
        //**************************************************************************
        public override bool AllowTwice(string controlId)
        {
            // Only this control may be pressed twice; every other id returns false.
            if (controlId=="Menu.240.247")
            {
                return true;
            }
            return false;
        }
        //*******************************************************************************
        //*******************************************************************************
        public override bool ProcessStep(ConsoleMenuEvent prior, ConsoleMenuEvent current)
        {
            if (current != null)
            {
                // A null current skips the redraw but still reports CloseNow.
                SetDisplayContent((WorkSetupMenu200)current.id, current);
            }
            return CloseNow;
        }
        //*******************************************************************************
        //*******************************************************************************
        public override bool MoveForward(ConsoleMenuEvent prior, ConsoleMenuEvent current, int step, PointD currentPoint)
        {
            // The base step runs before any local state changes; CurrentId and PriorId are read
            // after it.
            base.MoveForward(prior, current, step, currentPoint);
            if (CurrentId == WorkSetupMenu200.EndButton ||
                            CurrentId == WorkSetupMenu200.UnknownAddSetupPoint)
            {
                WorkSetupMenu200 priorId = PriorId;
                // A point is recorded only when the step that reached End or add-point came from
                // an arrow or another point step. The coordinates are copied into a new PointD, so
                // later changes to currentPoint do not reach the stack.
                if (priorId == WorkSetupMenu200.LineXMinus ||
                    priorId == WorkSetupMenu200.LineXPlus ||
                    priorId == WorkSetupMenu200.LineYMinus ||
                    priorId == WorkSetupMenu200.LineYPlus ||
                    priorId == WorkSetupMenu200.UnknownAddSetupPoint ||
                    priorId == WorkSetupMenu200.EndButton)
                {
                    SetupPoints.Push(new PointD(currentPoint.X, currentPoint.Y));
                }
            }
            // This is checked after the push above, so the step that records the first point
            // already shows the Lathe item.
            if (current != null && SetupPoints.Count >= 1)
            {
                current.ShowItem((int)WorkSetupMenu200.Lathe);
            }
            else if (current != null)
            {
                current.HideItem((int)WorkSetupMenu200.Lathe);
            }
            if (current!=null)
            {
                if (IsArrow((WorkSetupMenu200)current.id))
                {
                    // The first picked edge gets priority 2 and every later one gets 1.
                    int priority = (SelectedEdges.Count == 0) ? 2 : 1;
                    SelectedEdges.Push(new SetupEdge((WorkSetupMenu200)current.id, CurrentStep, priority));
                }
                else if (current.id == (int)WorkSetupMenu200.EndButton ||
                         current.id == (int)WorkSetupMenu200.UnknownAddSetupPoint)
                {
                    // Acceptance applies to the newest picked edge. Stack.Peek throws
                    // InvalidOperationException on an empty stack, so this needs at least one
                    // picked edge.
                    SelectedEdges.Peek().Accept();
                    // Completion is checked after accepting. The acceptance that satisfies
                    // IsComplete therefore sets CloseNow and hides the remaining progress and step
                    // controls at once.
                    if (IsComplete)
                    {
                        CloseNow = true;
                        current.HideItem((int)WorkSetupMenu200.Angle_TimeLeft);
                        current.HideItem((int)WorkSetupMenu200.AngleDone_Continue);
                        current.HideItem((int)WorkSetupMenu200.EndButton);
                        current.HideItem((int)WorkSetupMenu200.UnknownAddSetupPoint);
                    }
                }
            }
            // The redraw runs with the updated stacks and CloseNow, and its result is returned.
            return ProcessStep(prior, current);
        }
        //*******************************************************************************
        //*******************************************************************************
        public override void MoveBackward(ConsoleMenuEvent prior, ConsoleMenuEvent current, ConsoleMenuEvent removed, int step)
        {
            base.MoveBackward(prior, current, removed, step);
            // Undoes MoveForward for the removed step: an arrow step pops its edge, and an End or
            // add-point step cancels acceptance of the newest edge. Nothing is undone when no edge
            // is picked.
            if (SelectedEdges.Count > 0)
            {
                if (IsArrow((WorkSetupMenu200)removed.id))
                {
                    SelectedEdges.Pop();
                }
                if (removed.id == (int)WorkSetupMenu200.EndButton ||
                    removed.id == (int)WorkSetupMenu200.UnknownAddSetupPoint)
                {
                    SelectedEdges.Peek().Cancel();
                }
            }
            ProcessStep(prior, current);
        }
        //*******************************************************************************
        //*******************************************************************************
        public override void Clear()
        {
            base.Clear();
            // The edge stack belongs to this class, so it is cleared here in addition to the base
            // state.
            SelectedEdges.Clear();
        }
        //*******************************************************************************
        //*******************************************************************************

        public override bool SetCalculatedPoint(PointD point, double offset, double tol,
                                ref double rotation, ref VertexToAlign alignType, bool finalCalcs)
        {
            // Reset first, so a call that does no calculation returns false.
            alignType = VertexToAlign.None;

            // Original XY from measured points
            PointD backup = new PointD(point.X, point.Y);
            // At least two points and two edges are required. Without them point is unchanged, and
            // the difference below sets it to (0, 0).
            if (SetupPoints.Count >= 2 && SelectedEdges.Count >= 2)
            {
                // Calculated points XY from base Set
                SetupEdge[] edges = SelectedEdges.ToArray();
                PointD[] possPoints = SetupPoints.ToArray();

                // Exactly three recorded points use the angle-edge-edge calculation, which also
                // supplies the rotation.
                if (possPoints.Length == 3)
                {
                    alignType = GetAngleEdgeEdgeSetupPoint(point, edges, possPoints, offset, ref rotation);
                }
                else // 4 points
                {
                    alignType = GetMidMidSetupPoint(point, edges, possPoints, offset);
                    throw new Exception("Not implemented Error - Mid and mid OR a mixture");
                }
            }
            // New X'Y' = X'Y'- XY calculated offset
            point.Copy(backup.X - point.X, backup.Y - point.Y);
            // True only when a calculation chose an alignment.
            return alignType != VertexToAlign.None;
        }
        //*******************************************************************************
        //*******************************************************************************
        public override void ShowExtras(ConsoleMenuEvent menuevent, int key)
        {
            if (key == 1 && Extras1Visible)
            {
            }
        }
        //*******************************************************************************
        //*******************************************************************************
        private bool IsArrow(WorkSetupMenu200 controlPressed)
        {
            // Only the four line controls count as arrows; these are the ids pushed onto
            // SelectedEdges.
            return (controlPressed == WorkSetupMenu200.LineXMinus ||
                    controlPressed == WorkSetupMenu200.LineXPlus ||
                    controlPressed == WorkSetupMenu200.LineYMinus ||
                    controlPressed == WorkSetupMenu200.LineYPlus);
        }
        //*******************************************************************************
        //*******************************************************************************
        private void DisplayArrow(WorkSetupMenu200 controlPressed, ConsoleMenuEvent current)
        {
            // Shows the direction indicator that matches the edge: YPlus up, XPlus right, YMinus
            // down and XMinus left. Any other id shows nothing.
            if (controlPressed == WorkSetupMenu200.LineYPlus)
            {
                current.ShowItem((int)WorkSetupMenu200.Up);
            }
            else if (controlPressed == WorkSetupMenu200.LineXPlus)
            {
                current.ShowItem((int)WorkSetupMenu200.Right);
            }
            else if (controlPressed == WorkSetupMenu200.LineYMinus)
            {
                current.ShowItem((int)WorkSetupMenu200.Down);
            }
            else if (controlPressed == WorkSetupMenu200.LineXMinus)
            {
                current.ShowItem((int)WorkSetupMenu200.Left);
            }
        }
        //*******************************************************************************
        //*************************         Properties           *************************
        //*******************************************************************************
        public bool IsComplete
        {
            get
            {
                // Every picked edge must be complete, and at least two are needed. With exactly
                // two, both mid-point toggles must be off; with three, at least one must be off;
                // with four or more, the setup is complete. An empty stack gives false.
                int completed = 0;
                if (SelectedEdges.Count > 0)
                {
                    foreach (SetupEdge selected in SelectedEdges.ToArray())
                    {
                        if (selected.IsComplete == false)
                        {
                            return false;
                        }
                        completed++;
                    }
                }
                if (completed < 2)
                {
                    return false;
                }
                if (completed == 2)
                {
                    return (midPointMethod[0] == false && midPointMethod[1] == false);
                }
                return completed != 3 || (midPointMethod[0] == false || midPointMethod[1] == false);
            }
        }
    }
}
