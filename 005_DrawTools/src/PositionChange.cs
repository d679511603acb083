using System;

namespace DrawTools
{
    /// <summary>
    /// Follows one tracked distance over time: whether it is still closing in, which segment
    /// (vertex pair) it belongs to, the pair released last, and a tick count for timed holds.
    /// Used for the nearest and the locked vertex of the cut indicator and for the guide box.
    /// </summary>
    public class PositionChange
    {
        #region Class Data
        public string CrashVertexPair = "";
        public string CrashVertexReleasePair = "";
        public int Ticks = 0;
        private double distanceDirect = 0;
        private double bearing = 0;
        #endregion

        #region constructors
        public PositionChange(double distance)
        {
            distanceDirect = distance;
        }
        public PositionChange(double distance, double bearingTravel)
        {
            distanceDirect = distance;
            bearing = bearingTravel;
        }
        public PositionChange(CutPosition pos)
        {
            Update(pos);
        }
        #endregion

        #region Properties
        public double DistanceDirect => distanceDirect;
        public double Bearing => bearing;
        public bool IsReleaseEmpty => string.IsNullOrEmpty(CrashVertexReleasePair);
        #endregion

        #region Methods
        /// <summary>
        /// True while the new distance is nearer than the one last stored.
        /// </summary>
        public bool IsApproaching(double distance)
        {
            return Math.Abs(distance) + 0.000001 < Math.Abs(distanceDirect);
        }
        public void UpdateDistanceDirect(double distance)
        {
            distanceDirect = distance;
        }
        /// <summary>
        /// Takes over the segment, distance and bearing of the given position.
        /// </summary>
        public void Update(CutPosition pos)
        {
            if (pos == null)
            {
                return;
            }
            CrashVertexPair = pos.VertexPair;
            distanceDirect = pos.DistanceDirect;
            bearing = pos.BearingTravel;
        }
        public bool IsSameSegment(string vertexPair)
        {
            return CrashVertexPair == vertexPair;
        }
        /// <summary>
        /// Remembers the tracked pair as released, so a return to it is recognised.
        /// </summary>
        public void SetReleasePair()
        {
            CrashVertexReleasePair = CrashVertexPair;
        }
        public void ClearReleasePair()
        {
            CrashVertexReleasePair = "";
        }
        #endregion
    }
}
