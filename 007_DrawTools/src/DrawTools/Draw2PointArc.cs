/*
 * Builds arc entities from a start point, an end point and a centre, and stores them in the three
 * point slots of DrawArc: start in 0, centre in 1, end in 2. Each constructor applies the
 * draw-area settings and then places the points, and ArcType is always 2. For the clockwise type,
 * the constructors swap the start and end, both for the coordinates and for the point numbers. The
 * remaining overrides use these slots for distance tests, postback data, cloning and the text
 * label.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;
using File_MCD;
using Base.Drawing;
using JaltaRa;
using Base;

namespace DrawTools
{
    [global::System.Runtime.InteropServices.ComVisible(false)]
	public class Draw2PointArc: DrawArc
	{
		/// <summary>
		/// Starts with a fixed arc from (0,0) to (6,0) about (3,3). Both radii are √18 ≈ 4.24, so
		/// it passes the equal-radius test in DrawArc.IsValid.
		/// </summary>
		public Draw2PointArc() : base()
		{
			PointD beg = new PointD(0, 0);
			PointD end = new PointD(6, 0);
			PointD cen = new PointD(3, 3);

            ArcType = 2;  //CCW
			Invalidate(beg,end,cen);

		}

        public Draw2PointArc(DrawAreaControl drawarea, PointD from, PointD to, PointD centre, bool filled)
            : base()
        {
            Settings(drawarea);
            this.filled = filled;
            ArcType = 2;  //CCW
            Invalidate(from, to, centre);
        }

        public Draw2PointArc(DrawAreaControl drawarea, PointD from, PointD to, PointD centre)
            : base()
        {
            Settings(drawarea);
			ArcType = 2;  //CCW
            Invalidate(from, to, centre);
        }

        public Draw2PointArc(DrawAreaControl drawarea, LayerManager LayerMng, MCDManager MCDMng, double fromx, double fromy, double tox, double toy, double centrex, double centrey)
            : base()
        {
            Settings(drawarea, LayerMng, MCDMng);
            Initialise(new PointD(fromx, fromy), new PointD(tox, toy), new PointD(centrex, centrey), Tool.CCW);
        }
        
        public Draw2PointArc(DrawAreaControl drawarea, double fromx, double fromy, double tox, double toy, double centrex, double centrey)
            : base()
        {
            Settings(drawarea);
            Initialise(new PointD(fromx, fromy), new PointD(tox, toy), new PointD(centrex, centrey), Tool.CCW);
        }

        /// <summary>
        /// The point numbers are set before the coordinates. Both calls use the same type test, so
        /// numbers and positions are swapped together.
        /// </summary>
        public Draw2PointArc(DrawAreaControl drawarea, PointD from, PointD to, PointD centre, uint[] ptnos, char type)
            : base()
        {
            Settings(drawarea);
            InitialiseType(ptnos, type);
            Initialise(from, to, centre, type);
        }
        public Draw2PointArc(DrawAreaControl drawarea, double fromx, double fromy, double tox, double toy, double centrex, double centrey, uint[] ptnos, char type)
            : base()
        {
            Settings(drawarea);
            InitialiseType(ptnos, type);
            Initialise(new PointD(fromx, fromy), new PointD(tox, toy), new PointD(centrex, centrey), type);
        }

        public Draw2PointArc(DrawAreaControl drawarea, double fromx, double fromy, double tox, double toy, double centrex, double centrey, char type)
            : base()
        {
            Settings(drawarea);
            Initialise(new PointD(fromx, fromy), new PointD(tox, toy), new PointD(centrex, centrey), type);
        }

        /// <summary>
        /// Copies every entity field from data and then ArcType. Invalidate() then recomputes
        /// GeometryValid, which happens only when the copy has a layer.
        /// </summary>
        public Draw2PointArc(DrawAreaControl parent, Draw2PointArc data)
            : base()
        {
            Settings(parent);
            Initialize();
            data.CopyTo(this);
            ArcType = data.ArcType;
            Invalidate(); 
        }
        
        /// <summary>
        /// ptnos must hold at least three entries: the start, the end and the centre. For a
        /// clockwise type, the first two land swapped. For example, {7, 9, 4} gives slot 0 = 9,
        /// slot 2 = 7 and slot 1 = 4. A null array leaves the point numbers unchanged.
        /// </summary>
        private void InitialiseType(uint[] ptnos, char type)
        {
            if (ptnos != null)
            {
                if (type == Tool.CCW)
                {
                    SetPointNo(0, ptnos[0]);
                    SetPointNo(2, ptnos[1]);
                }
                else
                {
                    SetPointNo(2, ptnos[0]);
                    SetPointNo(0, ptnos[1]);
                }
                SetPointNo(1, ptnos[2]);
            }
        }

        /// <summary>
        /// A non-CCW arc is stored reversed, so a clockwise arc from A to B is kept as slot 0 = B
        /// and slot 2 = A. It is flagged CCW like every other arc.
        /// </summary>
        private void Initialise(PointD from, PointD to, PointD centre, char type)
        {
            ArcType = 2;  //CCW
            if (type == Tool.CCW)
            {
                Invalidate(from, to, centre);
            }
            else
            {
                Invalidate(to, from, centre);
            }
        }

        public override double GetDistanceFrom(PointD here)
		{
			// The ref flag returned by GetOffsetDistanceWithin is discarded, so only the distance
			// reaches callers.
			ArcD arc = new ArcD(GetPointD(Tool.ARC_FROM), GetPointD(Tool.ARC_TO), GetPointD(Tool.ARC_CENTRE));
			bool a = false;
            return arc.GetOffsetDistanceWithin(here, ref a);
		}

        public override string[] GetPostBackData()
        {
            uint[] ptnos = GetAllPointNos();
            // When the start and end share a point number, the arc closes on itself and is
            // reported as a circle. For example, {5, 9, 5} gives "Last.Circle".
            bool iscircle = ptnos[0] == ptnos[2];
            return new string[] { (iscircle ? "Last.Circle" :"Last.Arc"), TextXML.CreateName(ptnos)};
        }

		public override Entity Clone()
		{
            // The parameterless constructor's default geometry is overwritten by CopyTo.
            Draw2PointArc clone = new Draw2PointArc();
			CopyTo(clone);
			return clone;
		}

        public override string ToString()
        {
            // Formats as "start-end(centre) ID" using the point numbers in slots 0, 2 and 1.
            return base.ToString() + " " + GetPointNo(0).ToString() + "-" + GetPointNo(2).ToString() + "(" + GetPointNo(1).ToString() + ") " + ID.ToString();
        }
	}
}
