/*
 * Drives a saw setup sequence one step at a time. Forward moves, backward moves and toggles all
 * end in SetDisplayContent, which marks the sequence for closing once the finish operation arrives
 * and then lets ShowExtras decide which cut speed items the current step hides. A forward move
 * also pushes a PointD built from the current point onto SetupPoints after the base class has run.
 * CloseNow is the shared result: ProcessStep returns it and IsComplete exposes it.
 */
using ControlBase;
using ControlManagerConsole;
using JaltaRa;
using System.Linq;

namespace DrawTools
{
    /// <summary>
    /// Holds an alignment, a window size and a point as public fields; CurrentPoint starts as a new
    /// PointD rather than null.
    /// </summary>
    public class SELDAVEXAlignment
    {
        public SeldavexGridAlignment CurrentAlignment = null;
        public Base.Drawing.Size CurrentWindow;
        public PointD CurrentPoint = new PointD();
    }
    public class SetupDataSaw : SetupDataBase
    {

        public SetupDataSaw(WorkSetupMenu200 parentId) : base(parentId, true)
        {
        }
        public override bool AllowTwice(string controlId)
        {
            // Only this one control id may be used twice; every other id returns false.
            if (controlId == "Menu.210.288") //allow twice from this point.
                            return true;
            return false;
        }
       
        public override void ToggleEvent(string controlId, ConsoleMenuEvent CurrentEvent)
        {
            WorkSetupMenu200 nextID = ConsoleMenuEvent.GetSetupId(controlId);
            SetDisplayContent((WorkSetupMenu200)CurrentEvent.id, CurrentEvent);
        }
        public override void SetDisplayContent(WorkSetupMenu200 currentID, ConsoleMenuEvent current)
        {
            // This class sets CloseNow only here and never clears it, so once the finish operation
            // has been seen the setup stays complete.
            if (currentID == WorkSetupMenu200.FinishOperation)
            {
                CloseNow = true;
            }
            // ShowExtras below turns the readout back off on step 2.
            ReadoutVisible = true;
            ShowExtras(current, 1);
        }
        public override bool ProcessStep(ConsoleMenuEvent prior, ConsoleMenuEvent current)
        {
            if (current != null) SetDisplayContent((WorkSetupMenu200)current.id, current);
            return CloseNow;
        }

        public override bool MoveForward(ConsoleMenuEvent prior, ConsoleMenuEvent current, int step, PointD currentPoint)
        {
            base.MoveForward(prior, current, step, currentPoint);
            SetupPoints.Push(new PointD(currentPoint));
            return ProcessStep(prior, current);
        }
        public override void MoveBackward(ConsoleMenuEvent prior, ConsoleMenuEvent current, ConsoleMenuEvent removed, int step)
        {
            base.MoveBackward(prior, current, removed, step);
            ProcessStep(prior, current);
        }

        public override bool SetCalculatedPoint(PointD point, double offset, double tol, ref double rotation, ref VertexToAlign alignType, bool finalCalcs)
        {
                // The inputs are ignored: every point gets zero rotation, bottom-left alignment
                // and a true result.
                rotation = 0.0;
                alignType = VertexToAlign.BottomLeft;
            return true;
        }
        public override void ShowExtras(ConsoleMenuEvent menuevent, int key)
        {
            if (key == 1)
            {
                // Step 2 hides the readout and both cut speed items, and later steps keep the
                // readout but still hide both items; for example Step 3 gives ReadoutVisible true
                // with both items hidden, while Step 1 hides nothing.
                ReadoutVisible = menuevent.Step != 2;
                if (!ReadoutVisible)
                {
                    menuevent.HideItem(ControlId78.DIALOG_Data_Cut_Speed_Button);
                    menuevent.HideItem(ControlId78.SUB_BACKGROUND_CUT_FEED_SCREEN);
                }
                else if (menuevent.Step > 1)
                {
                    menuevent.HideItem(ControlId78.DIALOG_Data_Cut_Speed_Button);
                    menuevent.HideItem(ControlId78.SUB_BACKGROUND_CUT_FEED_SCREEN);
                }
                bool IsCover = Extras1Visible;
            }
        }
        public bool IsComplete
        {
            get { return CloseNow; }
        }

    }

}
