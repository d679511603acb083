/*
 * Lays out the prompt positions for the circle trace prompt and passes entities straight to the
 * base class.
 */
using JaltaRa;

namespace DrawTools
{
    public class ViewPromptManagerCircleTrace : ViewPromptManager
    {
        
        public ViewPromptManagerCircleTrace(SELDAVEXToolPrompt tool)
            : base(tool)
        {
        }
        public override void Start(DrawAreaControl drawArea)
        {
            base.Start(drawArea);
            // Of the nine positions only 0, 2, 3 and 7 are offset, with index 7 ending at (525,
            // 110).
            this.CreatePositionsArray(9);
            positions[0].Offset(300, 550);
            positions[2].Offset(630, 45);
            positions[3].Offset(750, 35);
            positions[7].Offset(525, 110);
        }
        public override void AddEntity(DrawAreaControl drawArea, string text, int promptType)
        {
            base.AddEntity(drawArea, text, promptType);
        }
    }
}
