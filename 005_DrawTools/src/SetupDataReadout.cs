/*
 * Records a point on every forward step and ends the set-up once PointUse is reached. It computes
 * nothing: SetCalculatedPoint leaves the point as passed, sets zero rotation, and fills in
 * BottomLeft alignment only when none was chosen.
 */
using JaltaRa;
using ControlManagerConsole;

namespace DrawTools
{
    public class SetupDataReadout : SetupDataBase
    {
        public bool IsComplete{ get{ return this.CloseNow; }}

        public SetupDataReadout(WorkSetupMenu200 parentId) : base(parentId, true)
        {
        }
        public override void ToggleEvent(string controlId, ConsoleMenuEvent CurrentEvent)
        {
            WorkSetupMenu200 id = ConsoleMenuEvent.GetSetupId(controlId);
            SetDisplayContent((WorkSetupMenu200)CurrentEvent.id, CurrentEvent);
        }

        public override void SetDisplayContent(WorkSetupMenu200 currentID, ConsoleMenuEvent current)
        {
            if (currentID == WorkSetupMenu200.PointUse)
            {
                CloseNow = true;
            }
            ReadoutVisible = true;
            ShowExtras(current, 1);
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
            // Unlike the circle set-up, every forward step pushes a point, whatever the event id.
            SetupPoints.Push(new PointD(currentPoint));

            return ProcessStep(prior, current);
        }

        public override void MoveBackward(ConsoleMenuEvent prior, ConsoleMenuEvent current, ConsoleMenuEvent removed, int step)
        {
            base.MoveBackward(prior, current, removed, step);
            // Stepping back makes the readout visible only when the step is 2.
            if(step==2)
                ReadoutVisible = true;
        }

        public override bool SetCalculatedPoint(PointD point, double offset, double tol, ref double rotation, ref VertexToAlign alignType, bool finalCalcs)
        {
            rotation = 0.0;
            // An alignment already set by the caller is kept.
            if (alignType == VertexToAlign.None)
                alignType = VertexToAlign.BottomLeft;
            return true;
        }
        public override void ShowExtras(ConsoleMenuEvent menuevent, int key)
        {
            if (key == 1 && this.Extras1Visible)
            {
            }
        }
    }
}
