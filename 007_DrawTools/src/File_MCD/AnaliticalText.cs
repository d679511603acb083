/*
 * Holds a text entity's string, font, justification, position, rotation and height, and copies
 * them into an MCtext record.
 */
namespace File_MCD
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AnaliticalText : AnaliticalShape
    {
        private string text, font, justify;
        private double x1, y1, rot, height;

        public AnaliticalText() { }
        public AnaliticalText(string text, string font, string justify,
            double x1, double y1, double rot, double height)
        {
            this.text = text;
            this.font = font;
            this.x1 = x1;
            this.y1 = y1;
            this.height = height;
            this.rot = rot;
            this.justify = justify;
        }
        /// <summary>
        /// Overwrites each listed field of data in place, with x1 going to e and y1 to n; a null
        /// data throws NullReferenceException.
        /// </summary>
        public void CopyText(MCtext data)
        {
            data.e = x1;
            data.n = y1;
            data.font = this.font;
            data.ht = this.height;
            data.justify = this.justify;
            data.rot = this.rot;
            data.str = this.text;
        }
    }
}
