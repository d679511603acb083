/*
 * Lays out the prompt positions for the three-point arc prompt and leaves entity handling to the
 * base class.
 */
using JaltaRa;

namespace DrawTools
{
    public class ViewPromptManagerArc3Point : ViewPromptManager
    {
        public ViewPromptManagerArc3Point(SELDAVEXToolPrompt tool)
            : base(tool)
        {
        }
        public override void Start(DrawAreaControl drawArea)
        {
            base.Start(drawArea);
            // Nine positions are created but only indices 0, 2, 3 and 7 are shifted; the rest keep
            // their starting values.
            this.CreatePositionsArray(9);
            positions[0].Offset(300, 550);
            positions[2].Offset(630, 45);
            positions[3].Offset(750, 35);
            positions[7].Offset(515, 120);
        }
        public override void AddEntity(DrawAreaControl drawArea, string text, int promptType)
        {
            base.AddEntity(drawArea, text, promptType);
        }
    }
}
