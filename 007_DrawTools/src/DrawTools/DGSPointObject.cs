/*
 * Holds one point record, matched by ptno alone and copied into a JaltaRa.PointW through its e and
 * n fields.
 */
namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DGSPointObject
    {
        public long ptno;
        public long ef;
        public long nf;
        public long hf;
        public long rpm;
        public int status;

        public void CopyTo(JaltaRa.PointW data)
        {
            data.e = ef;
            data.n = nf;
        }

        public bool IsSamePoint(DGSPointObject data)
        {
            // Only ptno is compared, so two records with the same number but different ef or nf
            // count as the same point.
            return data.ptno == ptno;
        }

        public override string ToString()
        {
            return ptno + ":" + ef + ":" + nf;
        }
    }
}
