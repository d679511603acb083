/*
 * Collects survey points for a circle set-up and turns them into a centre offset. MoveForward
 * stacks the current point on SetupPoints when the event is 288 or 285, and drops it again if it
 * repeats a stored point. SetDisplayContent uses the point count to choose help items and whether
 * the PointUse item is offered. SetCalculatedPoint fits a centre from the stacked points, reports
 * errors or readouts through CalculationError, and rewrites the passed point as the original less
 * the computed point. CloseNow is set when PointUse is reached or a final calculation passes, and
 * it ends the step sequence.
 */
using System;
using System.Collections.Generic;

using JaltaRa;
using ControlManagerConsole;

namespace DrawTools
{
    public class SetupDataCircle : SetupDataBase
    {
        public bool IsComplete{ get{ return this.CloseNow; }}

        public SetupDataCircle(WorkSetupMenu200 parentId) : base(parentId, true)
        {
        }

        /// <summary>
        /// The event's own id, not controlId, picks the display refresh; controlId only drives the
        /// arrow message and the help flag.
        /// </summary>
        public override void ToggleEvent(string controlId, ConsoleMenuEvent CurrentEvent)
        {
            WorkSetupMenu200 id = ConsoleMenuEvent.GetSetupId(controlId);
            if (id == WorkSetupMenu200.ArrowPnt)
                this.ErrorText = "No arrow selection required.";
            else if (id == WorkSetupMenu200.HideHelp)
                HelpRequired = !HelpRequired;
            SetDisplayContent((WorkSetupMenu200)CurrentEvent.id, CurrentEvent);
        }

        public override void SetDisplayContent(WorkSetupMenu200 currentID, ConsoleMenuEvent current)
        {
            if (currentID == WorkSetupMenu200.PointUse)
            {
                current.ShowItem((int)WorkSetupMenu200.PointUse);
                CloseNow = true;
            }
            // Because this runs after the PointUse check, reaching PointUse with fewer than four
            // points still ends with PointUse hidden, although CloseNow is set. From eight points
            // on, item 288 is hidden.
            if (SetupPoints.Count < 4)
            {
                current.HideItem((int)WorkSetupMenu200.PointUse);
                if (HelpRequired)
                    current.ShowItem (293);
            }
            else if (SetupPoints.Count < 8)
            {
                if (HelpRequired)
                    current.ShowItem(294);
            }
            else
            {
                current.HideItem(288);
                if (HelpRequired)
                    current.ShowItem(295);
            }
            ReadoutVisible = true;
        }

        public override bool ProcessStep(ConsoleMenuEvent prior, ConsoleMenuEvent current)
        {
            if (current != null)
            {
                SetDisplayContent((WorkSetupMenu200)current.id, current);
                current.HideItem(277);
            }
            return CloseNow;
        }

        public override bool MoveForward(ConsoleMenuEvent prior, ConsoleMenuEvent current, int step, PointD currentPoint)
        {
            base.MoveForward(prior, current, step, currentPoint);
            if (current != null)
            {
                // Only these two event ids record a point.
                if (current.id == 288 || current.id==285)
                    SetupPoints.Push(new PointD(currentPoint));
                // sv[0] is the top of the stack because Stack copies in pop order, so the loop
                // compares the newest point with every older one and pops it on the first match.
                // With A and B stored and A entered again, the stack stays A, B.
                if (SetupPoints.Count > 1)
                {
                    PointD[] sv = new PointD[SetupPoints.Count];
                    this.SetupPoints.CopyTo(sv, 0);
                    PointD topSP = this.SetupPoints.Peek();
                    for (int i = 1; i < sv.Length; i++)
                    {
                        if (topSP.IsEqual(sv[i]))
                        {
                            this.SetupPoints.Pop();
                            break;
                        }
                    }
                }
            }
            return ProcessStep(prior, current);
        }

        public override void MoveBackward(ConsoleMenuEvent prior, ConsoleMenuEvent current, ConsoleMenuEvent removed, int step)
        {
            base.MoveBackward(prior, current, removed, step);
            ReadoutVisible = true;
            if (current != null)
            {
                SetDisplayContent((WorkSetupMenu200)current.id, current);
                current.HideItem(277);
            }
        }

        /// <summary>
        /// On failure, returns false or the CalculationError result. On success, the point holds
        /// the offset from the computed point to the incoming one, with no rotation and centre
        /// alignment.
        /// </summary>
        public override bool SetCalculatedPoint(PointD point, double offset, double tol, ref double rotation, ref VertexToAlign alignType, bool finalCalcs)
        {
            // Allow the point passed in to be altered
            PointD oldPoint = new PointD(point);
            double radius = 0.0, centrex = 0.0;
            int n = 0;
            string err = null;
            double distance2 = centrex + offset / 2.0;
            double distance1 = centrex + offset / 2.0;
            // set the point to 0,0 to remove alteration of survey point
            point.Copy(0, 0);
            PointD[] sv = new PointD[this.SetupPoints.Count];
            this.SetupPoints.CopyTo(sv, 0);
            // Exactly three points go to the three-point centre, while any other count goes to the
            // array fit, which also sets radius, n and err. In the three-point path, radius stays
            // 0.
            if (SetupPoints.Count == 3)
            {
                if (sv[0].IsEqual(sv[1]) || sv[0].IsEqual(sv[2]) || sv[1].IsEqual(sv[2]))
                {
                    // Outside a final calculation, the && stops CalculationError from being called
                    // and the method returns false quietly.
                    return finalCalcs && CalculationError("DGS.Circle.Error.100",false);
                }
                centrex = SurveyMaths.centre(sv[0], sv[1], sv[2], point);
            }
            else
            {
                err = GeometryTools.ArcCenterFromPointArray(sv, point, ref centrex, ref radius, ref n);
            }
            // Example: centrex 10 and offset 1 give distance1 22 and distance2 18.
            distance1 = Math.Abs(centrex*2 + offset*2);
            distance2 = Math.Abs(centrex*2 - offset*2);
            if (err == "not.enough.points")
            {
                // While fewer than three points are stored, this is treated as an incomplete
                // set-up when the calculation is not final.
                if (SetupPoints.Count < 3 && !finalCalcs)
                    return false;
                return CalculationError("DGS.Circle.Error.100",false);
            }
            // The 0.0005 margin is added to the radius: radius 0.002 with tol 0.002 gives 0.0025,
            // which fails.
            bool targetError = radius+0.0005 > tol;
            // A message is built on a target error, in test mode, or on every interim calculation
            // as a live readout.
            if (targetError || TestMode || !finalCalcs)
            {
                string message = "";
                if (finalCalcs)
                    message = String.Format(ResourcesBase.PDN_Resources.GetString((targetError ? "DGS.Circle.Error.200" : "DGS.Circle.Error.210")), n, radius, tol, distance2, distance1);
                else
                {
                    if (SurveyMaths.iszero(radius))
                        message = String.Format (ResourcesBase.PDN_Resources.GetString("DGS.Circle.Error.220A"), distance2,distance1);
                    else
                        message = String.Format (ResourcesBase.PDN_Resources.GetString("DGS.Circle.Error.220B"), distance2,distance1, radius);
                    // The resource text marks line breaks with # and carriage returns with $.
                    message = message.Replace('#', '\n');
                    message = message.Replace('$', '\r');
                }
                if(targetError)
                    return CalculationError (message,false);
                else if (finalCalcs)
                {
                    // A passing final or interim result is shown through CalculationError, but
                    // IsError is cleared so it reads as information. Only the final result sets
                    // CloseNow.
                    CalculationError (message,false);
                    IsError = false;
                    this.CloseNow = true;
                }
                else
                {
                    CalculationError (message,false);
                    IsError = false;
                    this.CloseNow = false;
                }
            }
            // set the rotation, alignment and point to the corect values for transfermation
            rotation = 0.0;
            alignType = VertexToAlign.CentreCentre;
            // The returned point is the original point less the computed point.
            point.Copy(oldPoint.X - point.X, oldPoint.Y - point.Y);
            return true;
        }

        /// <summary>
        /// These two point-entry controls may be pressed repeatedly, one press per point.
        /// </summary>
        public override bool AllowTwice(string controlId)
        {
            if (controlId == "Menu.210.288")
                return true;
            if (controlId == "Menu.230.285")
                return true;
            return false;
        }

        public override string GetExtraData(string func)
        {
            if (func == "Number")
            {
                // Returns the number the next point will carry, for example "4" with three points
                // stored.
                if (SetupPoints.Count < 1)
                    return "1";
                return (SetupPoints.Count + 1).ToString();
            }
            if (func == "Message")
            {
                // The message is cleared as it is read, so each one is returned only once.
                string message = ErrorText;
                ErrorText = "";
                return message;
            }
            return null;
        }
    }
}
