using JaltaRa;

namespace DrawTools
{
    public class ViewPromptManagerDrawPolygon : ViewPromptManager
    {
        
        public ViewPromptManagerDrawPolygon(SELDAVEXToolPrompt tool)
            : base(tool)
        {
        }
        public override void Start(DrawAreaControl drawArea)////this follow the order, if we change this menu, we need to fixed it
        {
            base.Start(drawArea);
            // Only slots 0 and 2 are offset; slot 2 also holds the snap image.
            this.CreatePositionsArray(9);
            positions[0].Offset(300, 550);
            positions[2].Offset(480, 5);
        }
        public override void AddEntity(DrawAreaControl drawArea, string text, int promptType)
        {
            // Empty text adds no text item. The background is still added last.
            if (!string.IsNullOrEmpty(text))
            {
                AddTextItem(drawArea, text, promptType);
            }
            if (promptType == 3)//snap on means current click is a snapped point
            {
                // Shows the snap marker at slot 2 only for prompt type 3.
                AddImageItem(drawArea, "Menu.900.901", 2, promptType);

            }
            AddBackground(drawArea, promptType);
            
        }
    }
}
