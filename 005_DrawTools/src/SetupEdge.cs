/*
 * Tracks how many accepts an edge selection has had against the number it needs. Accept counts up
 * and marks the edge done at pointsRequired, holding the count there; Cancel clears the done flag
 * and counts back by one. With the default of one, a single Accept completes the edge and one
 * Cancel reopens it.
 */
using JaltaRa;
using ControlManagerConsole;

namespace DrawTools
{
    public class SetupEdge
    {
        public bool IsComplete{get{return this.doneAccepted;}}
        public WorkSetupMenu200 ID{get { return this.CurrentId; } }

        protected WorkSetupMenu200 CurrentId;
        protected int CurrentStep;
        protected bool doneAccepted = false;
        protected int currentpoint = 0;
        protected int pointsRequired = 1;

        public SetupEdge (WorkSetupMenu200 id, int step)
        {
            CurrentId = id;
        }

        public SetupEdge (WorkSetupMenu200 id, int step, int requiredPoints)
        {
            CurrentId = id;
            pointsRequired = requiredPoints;
        }

        public virtual void Accept()
        {
            currentpoint++;
            if (currentpoint >= pointsRequired)
            {
                doneAccepted = true;
                currentpoint = pointsRequired;
            }
        }

        public virtual void Cancel()
        {
            doneAccepted = false;
            // A Cancel after completion leaves currentpoint at pointsRequired minus one, so one
            // more Accept completes the edge again.
            currentpoint--;
        }

        public override string ToString ()
        {
            return (CurrentId.ToString() + (doneAccepted?"-done":"-open"));
        }
    }
}
