/*
 * Describes one zoom request: a point number or easting and northing, a scale amount, a ZoomType,
 * and the flags CentreNow, ClearStackNow and SavePreviousNow. Each constructor sets defaults for
 * one kind of request. SetPointCoords then resolves a point number into coordinates and settles
 * ZoomType, and SetScale replaces a zero amount.
 */
using InRoads;
using JaltaRa;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class ZoomAttributes
    {
        public uint ptno;
        public double e;
        public double n;
        public bool CentreNow;
        public bool ClearStackNow;
        public float amount=1.0f;

        public bool ZoomWheel;

        /// <summary>
        /// Field initialisers run first, so SavePreviousNow starts true and is turned off only
        /// here.
        /// </summary>
        public ZoomAttributes()
        {
            this.SavePreviousNow = false;
        }
        public ZoomAttributes(bool centre)
        {
            CentreNow = centre;
        }
        public ZoomAttributes(InRoads.ZoomScaleType typeIn, float scaleIn)
        {
            this.ZoomType = typeIn;
            this.amount = scaleIn;

            // Only the two last-touch-point types change flags; any other type keeps CentreNow
            // false, SavePreviousNow true and ZoomWheel false.
            switch(this.ZoomType)
            {
            case InRoads.ZoomScaleType.LastTouchPoint: 
                this.CentreNow= false;
                this.SavePreviousNow = true;
                this.ZoomWheel = true;
                break;
            case InRoads.ZoomScaleType.LastTouchPointWheel: 
                this.CentreNow = true;
                this.SavePreviousNow = true;
                this.ZoomWheel = true;
                break;
            }

        }
        public ZoomAttributes(float scaleNo, uint pointNo, bool centre)
        {
            ptno = pointNo;
            amount = scaleNo;
            CentreNow = centre;
        }

        public ZoomAttributes(uint pt, JaltaRa.PointD xy)
        {
            this.ptno = pt;
            this.e = xy.X;
            this.n = xy.Y;
            this.ZoomType = InRoads.ZoomScaleType.RandomPoint;
        }

        public ZoomScaleType ZoomType = InRoads.ZoomScaleType.ViewCenter;
        public bool SavePreviousNow = true;

        /// <summary>
        /// Clearing also cancels SavePreviousNow, while passing false leaves SavePreviousNow as it
        /// was.
        /// </summary>
        public void SetClearFlag(bool clear)
        {
            ClearStackNow = clear;
            if(clear)
            {
                SavePreviousNow = false;
            }

        }

        /// <summary>
        /// A ptno above zero replaces e and n with that point's coordinates from mcdMng and forces
        /// PointNoGiven. With ptno 0, an uncentred request falls back to LastTouchPoint unless it
        /// already carries RandomPoint.
        /// </summary>
        public void SetPointCoords(MCDManager mcdMng)
        {
            if(ptno>0)
            {
                mcdMng.GetPointCoords(ptno, ref e, ref n);
                ZoomType = ZoomScaleType.PointNoGiven;
            }
            else
            {
                if(!CentreNow && ZoomType!=ZoomScaleType.RandomPoint)
                    ZoomType = ZoomScaleType.LastTouchPoint;
            }
        }

        public void SetScale()
        {
            // An amount that SurveyMaths.iszero treats as zero becomes 1.
            if(SurveyMaths.iszero(amount))
                amount=1.0f;
        }

        public override string ToString()
        {
            return ptno.ToString() + ":" + e.ToString("0.000") + ":" + n.ToString("0.000");
        }


        }
}
