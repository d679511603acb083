/*
 * Drives a lathe readout setup step: it keeps the readout visible and marks itself finished once a
 * menu event with the SetupDone id arrives. ToggleEvent, ProcessStep and MoveForward each cast the
 * event id to WorkSetupMenu200 and pass it to SetDisplayContent, which sets CloseNow. ProcessStep
 * and MoveForward return CloseNow so the caller learns when to close.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using JaltaRa;

namespace DrawTools
{
    [ComVisible(false)]
    public class SetupDataReadoutLathe : SetupDataBase
    {
        public SetupDataReadoutLathe(ControlManagerConsole.WorkSetupMenu200 parentId) : base(parentId, true)
        {
        }

        public override void ToggleEvent(string controlId, ConsoleMenuEvent CurrentEvent)
        {
            ConsoleMenuEvent.GetSetupId(controlId);
            ControlManagerConsole.WorkSetupMenu200 currentId = (ControlManagerConsole.WorkSetupMenu200)CurrentEvent.id;
            SetDisplayContent(currentId, CurrentEvent);
        }

        public override void SetDisplayContent(ControlManagerConsole.WorkSetupMenu200 currentID, ConsoleMenuEvent current)
        {
            if (currentID == ControlManagerConsole.WorkSetupMenu200.SetupDone)
            {
                // Nothing here clears CloseNow, so once SetupDone is seen it stays true.
                CloseNow = true;
            }
            ReadoutVisible = true;
            ShowExtras(current, 1);
        }

        public override bool ProcessStep(ConsoleMenuEvent prior, ConsoleMenuEvent current)
        {
            // A null event changes nothing; the method just reports the current CloseNow.
            if (current != null)
            {
                ControlManagerConsole.WorkSetupMenu200 currentId = (ControlManagerConsole.WorkSetupMenu200)current.id;
                SetDisplayContent(currentId, current);
            }
            return CloseNow;
        }

        public override bool MoveForward(ConsoleMenuEvent prior, ConsoleMenuEvent current, int step, PointD currentPoint)
        {
            // The base step runs before this class updates its display and reports completion.
            base.MoveForward(prior, current, step, currentPoint);
            return ProcessStep(prior, current);
        }

        /// <summary>
        /// The point, offset and tolerance are ignored; the call always succeeds with zero rotation
        /// and bottom-left alignment.
        /// </summary>
        public override bool SetCalculatedPoint(PointD point, double offset, double tol, ref double rotation, ref VertexToAlign alignType, bool finalCalcs)
        {
            rotation = 0.0;
            alignType = VertexToAlign.BottomLeft;
            return true;
        }

        public override void ShowExtras(ConsoleMenuEvent menuevent, int key)
        {
            if (key == 1)
            {
                _ = Extras1Visible;
            }
        }

        public bool IsComplete => CloseNow;
    }
}
