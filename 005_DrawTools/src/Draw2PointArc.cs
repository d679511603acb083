/*
 * Builds arc entities from a start point, an end point and a centre, stored as type 2 arcs in the
 * slots DrawArc uses: slot 0 start, slot 1 centre, slot 2 end. Each constructor sets up the draw
 * area, may tie point numbers to the slots, and then passes the coordinates to Invalidate.
 * Constructors that take a direction swap the two ends when it is not Tool.CCW. Distance,
 * post-back data and the text form all read those slots back.
 */
using Base.Drawing;
using File_MCD;
using System;
using JaltaRa;
using CommonSettings;

namespace DrawTools
{
	public class Draw2PointArc : DrawArc
    {
        /// <summary>
        /// The placeholder ends (0,0) and (6,0) both lie about 4.243 from the centre (3,3), so the
        /// default arc passes the equal-radius check in DrawArc.IsValid.
        /// </summary>
        public Draw2PointArc() : base()
        {
            PointD from = new PointD(0L, 0L);
            PointD to = new PointD(6L, 0L);
			PointD centre = new PointD(3L, 3L);
			ArcType = 2;
			Invalidate(from, to, centre);
        }

        public Draw2PointArc(DrawAreaControl drawarea, PointD from, PointD to, PointD centre, bool filled)
        {
            Settings(drawarea);
            this.filled = filled;
			ArcType = 2;
			Invalidate(from, to, centre);
		}

		public Draw2PointArc(DrawAreaControl drawarea, PointD from, PointD to, PointD centre)
        {
            Settings(drawarea);
			ArcType = 2;
			Invalidate(from, to, centre);
		}

        public Draw2PointArc(DrawAreaControl drawarea, LayerManager LayerMng, MCDManager MCDMng, double fromx, double fromy, double tox, double toy, double centrex, double centrey)
        {
            Settings(drawarea, LayerMng, MCDMng);
            Initialise(new PointD(fromx, fromy), new PointD(tox, toy), new PointD(centrex, centrey), Tool.CCW);
        }

        public Draw2PointArc(DrawAreaControl drawarea, double fromx, double fromy, double tox, double toy, double centrex, double centrey)
        {
            Settings(drawarea);
            Initialise(new PointD(fromx, fromy), new PointD(tox, toy), new PointD(centrex, centrey), Tool.CCW);
        }

        public Draw2PointArc(DrawAreaControl drawarea, PointD from, PointD to, PointD centre, uint[] ptnos, char type)
        {
            Settings(drawarea);
            InitialiseType(ptnos, type);
            Initialise(from, to, centre, type);
        }

        public Draw2PointArc(DrawAreaControl drawarea, double fromx, double fromy, double tox, double toy, double centrex, double centrey, uint[] ptnos, char type)
        {
            Settings(drawarea);
            InitialiseType(ptnos, type);
            Initialise(new PointD(fromx, fromy), new PointD(tox, toy), new PointD(centrex, centrey), type);
        }

        public Draw2PointArc(DrawAreaControl drawarea, double fromx, double fromy, double tox, double toy, double centrex, double centrey, char type)
        {
            Settings(drawarea);
            Initialise(new PointD(fromx, fromy), new PointD(tox, toy), new PointD(centrex, centrey), type);
        }

        /// <summary>
        /// ArcType is copied after CopyTo, and Invalidate() then refreshes GeometryValid for the
        /// copied points when the arc is on a layer.
        /// </summary>
        public Draw2PointArc(DrawAreaControl parent, Draw2PointArc data)
        {
            Settings(parent);
            this.Initialize();
			data.CopyTo(this);
			ArcType = data.ArcType;
			Invalidate();
        }
		/// <summary>
		/// When ptnos is not null it needs at least three numbers. The first two go to the ends,
		/// swapped like the coordinates in Initialise when type is not Tool.CCW, and the third
		/// always goes to the centre slot 1.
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
		/// Any type other than Tool.CCW reverses the ends, so slot 0 receives `to` and slot 2
		/// receives `from`.
		/// </summary>
		private void Initialise(PointD from, PointD to, PointD centre, char type)
        {
			ArcType = 2;
            if (type == Tool.CCW)
                Invalidate(from, to, centre);
            else
                Invalidate(to, from, centre);
        }

        public override double GetDistanceFrom(PointD here)
        {
            ArcD arc = new ArcD(this.GetPointD(Tool.ARC_FROM), this.GetPointD(Tool.ARC_TO), this.GetPointD(Tool.ARC_CENTRE));
            bool inside = false;
            return arc.GetOffsetDistanceWithin(here, ref inside);
        }

        public override string[] GetPostBackData()
        {
            uint[] ptnos = GetAllPointNos();
            // Equal start and end point numbers mean the arc closes on itself, so it is reported
            // as a circle.
            bool isCircle = ptnos[0] == ptnos[2];
            return new string[] { (isCircle ? "Last.Circle" : "Last.Arc"), File_MCD.TextXML.CreateName(ptnos) };
        }

        public override Entity Clone()
        {
            // The default constructor already sets ArcType to 2 before CopyTo fills in this arc's
            // data.
            Draw2PointArc newarc = new Draw2PointArc();
            this.CopyTo(newarc);
            return newarc;
        }

        public override string ToString()
        {
            // For example, start 10, end 12 and centre 11 give "<base> 10-12(11) <ID>".
            return base.ToString() + " " + GetPointNo(0).ToString() + "-" + GetPointNo(2).ToString() + "(" + GetPointNo(1).ToString() + ") " + ID.ToString();
        }
    }
}
