/*
 * Makes the per-axis zeroing flags of a cut task expire. Setting a "Zero." flag to true stamps the
 * time for the axis named by its last character. Querying that flag then reports true only while
 * the base still holds it true and fewer than three seconds have passed since the stamp. All other
 * flags pass straight to the base.
 */
using System;

namespace DrawTools
{
    public class ToolCutDROManager : TaskManagerBase
    {
        /// <summary>
        /// These stay at the default minimum until first stamped, so a query before any click
        /// reports false.
        /// </summary>
        private DateTime lastclicktimeX, lastclicktimeY, lastclicktimeZ;

        public ToolCutDROManager(string currentSetName, DrawControlManager dcm) : base(currentSetName, dcm, DgsTaskType.CutTask)
        {

        }

        public override void SetData(string func)
        {
            base.SetData(func);
        }
        public override void SetData(string func, bool data)
        {
            if (func.StartsWith("Zero.") & data)
            {
                string axis = func.Substring(func.Length-1,1);
                if (axis == "X")
                {
                    lastclicktimeX = DateTime.Now;
                }
                else if (axis == "Y")
                {
                    lastclicktimeY = DateTime.Now;

                }
                else if (axis == "Z")
                {
                    lastclicktimeZ = DateTime.Now;

                }
            }
            base.SetData(func, data);
        }

        public override bool IsDataTrue(string question)
        {
            if (question.StartsWith("Zero."))
            {
                bool data = base.IsDataTrue(question);
                if (data)
                {
                    string axis = question.Substring(question.Length-1, 1);
                    if (axis == "X")
                    {
                        return IsTimeElapsed(lastclicktimeX, -3);
                    }
                    else if (axis == "Y")
                    {
                        return IsTimeElapsed(lastclicktimeY, -3);

                    }
                    else if (axis == "Z")
                    {
                        return IsTimeElapsed(lastclicktimeZ, -3);

                    }
                }
                // A false base value or an axis letter other than X, Y or Z lands here.
                return false;

            }
            return base.IsDataTrue(question);
        }

        private bool IsTimeElapsed(DateTime last, int secs)
        {
            DateTime now = DateTime.Now;
            now = now.AddSeconds(secs);
            // True while last is under secs seconds old. For example, a click at 10:00:00 checked
            // at 10:00:02 gives 09:59:59 < 10:00:00, so true; checked at 10:00:04 it gives false.
            return now.Ticks < last.Ticks;
        }
    }
}
