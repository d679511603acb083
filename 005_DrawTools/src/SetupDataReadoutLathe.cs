/*
 * Handles a lathe readout setup that needs no edge geometry. Every step redraws through
 * SetDisplayContent, the End step sets CloseNow, and ProcessStep returns that flag as the step
 * result. SetCalculatedPoint always reports success with zero rotation and bottom-left alignment
 * without touching the point, and IsComplete simply mirrors CloseNow.
 */
using CommonSettings;
using JaltaRa;
using DrawTools;
using DrawTools.App;
using DrawTools.Settings;
using ControlManagerConsole;

namespace DrawTools
{
    //*******************************************************************************
    public class SetupDataReadoutLathe : SetupDataBase
    {
        //*******************************************************************************
        public SetupDataReadoutLathe(WorkSetupMenu200 parentId) : base(parentId, true)
        {
        }
        //*******************************************************************************
        //*******************************************************************************
        public override void ToggleEvent(string controlId, ConsoleMenuEvent CurrentEvent)
        {
            WorkSetupMenu200 setupId = ConsoleMenuEvent.GetSetupId(controlId);
            // The redraw uses the event's id rather than the pressed control, so a toggle closes
            // the setup only when the event itself is the End step.
            SetDisplayContent((WorkSetupMenu200)CurrentEvent.id, CurrentEvent);
        }
        //*******************************************************************************
        public override void SetDisplayContent(WorkSetupMenu200 currentID, ConsoleMenuEvent current)
        {
            // Reaching the End step is the only place CloseNow is set here, and nothing in this
            // class clears it again.
            if (currentID == WorkSetupMenu200.EndButton)
            {
                CloseNow = true;
            }
            // Readouts stay visible at every step.
            ReadoutVisible = true;
            ShowExtras(current, 1);
        }
        //*******************************************************************************
        //*******************************************************************************
        public override bool ProcessStep(ConsoleMenuEvent prior, ConsoleMenuEvent current)
        {
            if (current != null)
            {
                SetDisplayContent((WorkSetupMenu200)current.id, current);
            }
            return CloseNow;
        }
        //*******************************************************************************
        //*******************************************************************************
        public override bool MoveForward(ConsoleMenuEvent prior, ConsoleMenuEvent current, int step, PointD currentPoint)
        {
            // No local state is tracked: the step is passed to the base and then redrawn, and
            // CloseNow is returned.
            base.MoveForward(prior, current, step, currentPoint);

            return ProcessStep(prior, current);
        }
        //*******************************************************************************
        //*******************************************************************************
        public override bool SetCalculatedPoint(PointD point, double offset, double tol,
                                ref double rotation, ref VertexToAlign alignType, bool finalCalcs)
        {
            // The point is not modified. Rotation is always zero, alignment is always bottom-left
            // and the result is always true.
            rotation = 0;
            alignType = VertexToAlign.BottomLeft;
            return true;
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
        //*************************         Properties           *************************
        //*******************************************************************************
        public bool IsComplete { get { return CloseNow; } }
    }
}
