/*
 * Builds a face shape from three or four corner coordinates, wrapping each corner in an
 * AnaliticalPoint and passing the list to the base class through AddPoints; GetCurvePoints later
 * returns the base class's curvePoints as an array.
 */
namespace File_MCD
{
    public class Analitical3DFace : AnaliticalShape
    {
        public uint FromPoint;
        public uint ToPoint;

        public Analitical3DFace() : base() { }

        /// <summary>
        /// The first three corners are always added. The fourth is added only when iszero is false
        /// for at least one of x3, y3, z3 and issamepoint is false for at least one coordinate pair
        /// between it and the third corner.
        /// </summary>
        public Analitical3DFace(double x0, double y0, double z0, double x1, double y1, double z1, double x2, double y2, double z2, double x3, double y3, double z3) : base()
        {
            var points = new System.Collections.Generic.List<AnaliticalPoint>();
            points.Add(new AnaliticalPoint(

                x0,
                y0,
                z0));
            points.Add(new AnaliticalPoint(
                x1,
                y1,
                z1));
            points.Add(new AnaliticalPoint(
                x2,
                y2,
                z2));

            if (!JaltaRa.SurveyMaths.iszero(x3) || !JaltaRa.SurveyMaths.iszero(y3) || !JaltaRa.SurveyMaths.iszero(z3))
            {
                if (!JaltaRa.SurveyMaths.issamepoint(x2, x3) || !JaltaRa.SurveyMaths.issamepoint(y2, y3) || !JaltaRa.SurveyMaths.issamepoint(z2, z3))
                {
                    points.Add(new AnaliticalPoint(
                        x3,
                        y3,
                        z3));
                }
            }

            this.AddPoints(points);

        }

        public Analitical3DFace(double[] points) : base() { }

        public override AnaliticalPoint[] GetCurvePoints()
        {
            return curvePoints.ToArray();
        }

    }

}
