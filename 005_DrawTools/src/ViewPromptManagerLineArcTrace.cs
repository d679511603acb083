/*
 * Lays out the prompt positions for the line and arc trace prompt and delegates entity handling to
 * the base class.
 */
using JaltaRa;

namespace DrawTools
{
    public class ViewPromptManagerLineArcTrace : ViewPromptManager
    {
        
        public ViewPromptManagerLineArcTrace(SELDAVEXToolPrompt tool)
            : base(tool)
        {
        }
        public override void Start(DrawAreaControl drawArea)////this follow the order, if we change this menu, we need to fixed it
        {
            base.Start(drawArea);
            this.CreatePositionsArray(9);
            positions[0].Offset(300, 550);
            positions[1].Offset(530, 00);
            positions[2].Offset(530, 00);
            positions[3].Offset(530, -7);
            positions[7].Offset(505, 116);

            // Positions 4 to 6 form a row at y 50 spaced 230 apart (x 120, 350 and 580), and index
            // 8 is left unshifted.
            positions[4].Offset(120, 50);
            positions[5].Offset(350, 50);
            positions[6].Offset(580, 50);
        }
        public override void AddEntity(DrawAreaControl drawArea, string text, int promptType)
        {
            base.AddEntity(drawArea, text, promptType);
        }
    }
}
