/*
 * Carries one pointer event: a screen position with its matching world position, a five-point
 * world polygon and modifier-key flags. SetPoints copies the coordinates into the existing point
 * objects instead of replacing them.
 */
using System.Runtime.CompilerServices;
using InRoads;
using JaltaRa;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class TouchAttributes
    {
        public JaltaRa.PointD WorldPoint = new PointD();
        public JaltaRa.PointI ScreenPoint = new PointI();
        public Base.Drawing.WorldPoint[] Poly = 
            {
                new Base.Drawing.WorldPoint(),
                new Base.Drawing.WorldPoint(),
                new Base.Drawing.WorldPoint(),
                new Base.Drawing.WorldPoint(),
                new Base.Drawing.WorldPoint()
            };

        public bool ControlKey;
        public bool ShiftKey;
        public bool HeldDown;

        public TouchAttributes()
        {
            
        }

        public void SetPoints(JaltaRa.PointI screen, JaltaRa.PointD world)
        {
            ScreenPoint.Copy(screen.X, screen.Y);
            WorldPoint.Copy(world.X, world.Y);
        }

        /// <summary>
        /// Uses plain equality, so a modifier equal to neither Control nor Shift, such as one
        /// combining both, clears both flags. HeldDown is left as it was.
        /// </summary>
        public void SetKeys(Base.Keys modifier)
        {
            this.ControlKey = modifier == Base.Keys.Control;
            this.ShiftKey = modifier == Base.Keys.Shift;
        }

        public override string ToString()
        {
            return WorldPoint.ToString() + ":" + ScreenPoint.ToString();
        }

    }
}
