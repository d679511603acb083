/*
 * Drives the saw tool's setup steps. Each forward or backward move re-runs ProcessStep, which
 * sends the current event's id to SetDisplayContent. Reaching SetupDone sets CloseNow, which
 * ProcessStep returns and IsComplete exposes. Forward moves also push the current point onto
 * SetupPoints.
 */
using System.Windows.Forms;
using ControlManagerConsole;
using JaltaRa;

namespace DrawTools
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class SetupDataSaw : SetupDataBase
	{
		public SetupDataSaw(WorkSetupMenu200 parentId) : base(parentId, true)
		{}
		/// <summary>
		/// Only the control id "Menu.210.288" may be used twice.
		/// </summary>
		public override bool AllowTwice(string controlId)
		{
			if (controlId == "Menu.210.288")
				return true;
			return false;
		}

		public bool IsComplete
		{
			get { return CloseNow; }
		}

		public override void ToggleEvent(string controlId, ConsoleMenuEvent CurrentEvent)
		{

			ConsoleMenuEvent.GetSetupId(controlId);
			// The display content is chosen by the event's own id, not by controlId.
			SetDisplayContent((WorkSetupMenu200)CurrentEvent.id, CurrentEvent);
		}
		public override void SetDisplayContent(WorkSetupMenu200 currentID, ConsoleMenuEvent current)
		{
			if (currentID == WorkSetupMenu200.SetupDone)
			{
				CloseNow = true;
			}
			// ShowExtras recomputes this flag from the step straight after.
			ReadoutVisible     = true;
			ShowExtras(current, 1);
		}

		//====================================

		public override bool ProcessStep(ConsoleMenuEvent prior, ConsoleMenuEvent current)
		{
			if (current != null)
			{
				SetDisplayContent((WorkSetupMenu200)current.id, current);
			}
			return CloseNow;
		}
		//====================================

		public override bool MoveForward ( ConsoleMenuEvent prior, ConsoleMenuEvent current, int step, PointD currentPoint)
		{
		    base.MoveForward(prior, current, step, currentPoint);
 			SetupPoints.Push(new PointD(currentPoint));
			return ProcessStep(prior, current);
		}
		//====================================

		public override void MoveBackward(ConsoleMenuEvent prior, ConsoleMenuEvent current, ConsoleMenuEvent removed, int step)
		{
			base.MoveBackward(prior, current, removed, step);
		    ProcessStep(prior, current);
		}
        //====================================

        //================================================
        public override bool SetCalculatedPoint(PointD point, double offset, double tol, ref double rotation,
                                                ref VertexToAlign alignType, bool finalCalcs)
        {
            // Point, offset and tol are ignored, so the result is always zero rotation,
            // bottom-left alignment and success.
            rotation = 0;
            alignType = VertexToAlign.BottomLeft;
            return true;
        }

		//================================================
		// This hides readout items depending on the current step.
		public override void ShowExtras(ConsoleMenuEvent menuevent, int key)
		{
			if (key == 1)
			{
				// Only step 2 hides the readout, but items 262 and 263 are hidden on every step
				// above 1. Step 3, for example, keeps the readout and still hides both items.
				ReadoutVisible = !(menuevent.Step == 2);
				if (!ReadoutVisible)
				{
					menuevent.HideItem(262);
					menuevent.HideItem(263);
				}
				else if (menuevent.Step > 1)
				{
					menuevent.HideItem(262);
					menuevent.HideItem(263);
				}
			}
		}
	}
}
