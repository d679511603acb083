/*
 * Gathers the point numbers of points left behind when entities are trimmed or deleted.
 * TrimEntityFinal then hands them in one batch to the layer manager's CleanUpPoints. CurrentEntity
 * is the entity being trimmed, and it is cleared when extension is not allowed.
 */
using System.Collections;
using File_MCD;
using JaltaRa;

namespace DrawTools
{
    public class GeometryTrimmer
    {

        public Entity CurrentEntity;
        private ArrayList orphanPoints = new ArrayList();
        private PointD currentClickPoint = new PointD();

        public GeometryTrimmer(Entity currentEnt, PointD clickPointD)
        {
            CurrentEntity = currentEnt;
            currentClickPoint.Copy(clickPointD);
        }

        /// <summary>
        /// The first two points are always recorded, plus a third for a Draw2PointArc. The entity
        /// is only flagged Deleted, not disposed.
        /// </summary>
        public void DeleteEntity(Entity entity, MCfilept[] pts)
        {
            AddOrphan(pts[0]);
            AddOrphan(pts[1]);

            if (entity is Draw2PointArc) AddOrphan(pts[2]);
            entity.Deleted = true;
        }

        public void AddOrphans (MCfilept[] pts, MCfilept[] ptsI)
        {
            AddOrphans(pts);
            AddOrphans(ptsI);
        }

        /// <summary>
        /// A null array is skipped, and only its first two elements are read, each one only if it
        /// is not null.
        /// </summary>
        public void AddOrphans(MCfilept[] pts)
        {
            if (pts != null)
            {
                if (pts[0] != null) orphanPoints.Add(pts[0].ptno);
                if (pts[1] != null) orphanPoints.Add(pts[1].ptno);
            }
        }
        public void AddOrphan(MCfilept pt)
        {
            if (pt != null) orphanPoints.Add(pt.ptno);
        }

        /// <summary>
        /// With errorLineArc set, it shows the error and returns false before any cleanup, so the
        /// collected orphans are not passed on.
        /// </summary>
        public bool TrimEntityFinal(DrawAreaControl drawArea, bool allowExtend, bool errorLineArc, ref Entity crossingEntity)
        {
            if (errorLineArc)
            {
                Base.MessageBox.Show(string.Format(ResourcesBase.PDN_Resources.GetString("mc.Error.Line.Arc.Intersect")));
                return false;
            }

            // remove orphans, don't destroy
            drawArea.LayerMng.CleanUpPoints(drawArea.MCDMng, orphanPoints);

            if (!allowExtend)
            {
                CurrentEntity = null; // don't make new lines, can't become entity as points trimmed off
                crossingEntity = null;
            }

            return true;
        }

    }
}
