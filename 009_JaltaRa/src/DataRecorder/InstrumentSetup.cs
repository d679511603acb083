/*
 * Holds the data for one instrument setup: station and point names, coordinates, GPS values,
 * backsight data and the raw observation list. It also derives numeric from/to point numbers from
 * the names and keeps a swing (orientation) value that SwingHA subtracts from horizontal angles.
 */
using System;
using System.Collections;

namespace JaltaRa.DataRecorder
{
	public class InstrumentSetup
	{
		public string id;
		public string stationName;
		public string pointName;
		public string pointCode;
        public string pointDesc;
		public string backsightName;
		public uint from;
		public uint topt;
		public double e;
		public double n;
		public float h;
		public double bs;
		public double chkdst;
		public double bsdst;
		public char observation2d;
		public float instrumentHeight;
		public double eastGPS;
		public double northGPS;
		public float heightGPS;
		public char stationSetup;
		public double azimuth;
		public double circle;
		public double swing;
		public bool AlreadyOnFile;
		public bool IsGPSData;
		public ArrayList rawObservations;

		public InstrumentSetup()
		{
			// rawObservations starts as an empty list, so it is never null right after
			// construction.
			rawObservations = new ArrayList();
		}

		/// <summary>
		/// coords needs at least three elements (east, north, height); observation2d is '\0' for a
		/// 3D point and '\x01' otherwise.
		/// </summary>
		public void SetCoordinates(double[] coords, bool point3D)
		{
			e = coords[0];
			n = coords[1];
			h = (float)coords[2];
			if (point3D)
				observation2d = '\0';
			else
				observation2d = '\x01';
		}

		public void SetAlreadyOnFile(double ptEast, double ptNorth, double ptHeight)
		{
			AlreadyOnFile = true;
			e = ptEast;
			n = ptNorth;
			h = (float)ptHeight;
		}

		public void SetFrom(string idIn, string nameIn)
		{
			id = idIn;
			pointName = nameIn;
			stationName = nameIn;
		}

		/// <summary>
		/// Both numbers reset to 0 first, so a name that is null, empty or not an unsigned integer
		/// after trimming leaves 0; " 12 " gives 12, "A12" gives 0.
		/// </summary>
		public void SetFromTo()
		{
			uint pointNumber = 0;
			this.from = 0;
			this.topt = 0;
			if (!string.IsNullOrEmpty(pointName) && uint.TryParse(pointName.Trim(), out pointNumber))
				this.from = pointNumber;
			if (!string.IsNullOrEmpty(backsightName) && uint.TryParse(backsightName.Trim(), out pointNumber))
				this.topt = pointNumber;
		}

        public void SetSwing(PointD ToPoint, PointD StationPoint, double circlein)
        {
            double angle = 0, length = 0;
            // The swing is derived from the angle SurveyMaths.polar computes between the two
            // points; the length is discarded.
            SurveyMaths.polar(ToPoint, StationPoint, ref angle, ref length);
            SetSwing(angle, circlein);
        }

        public void SetSwing(double azimuthin, double circlein)
        {
            // Skipped when both the azimuth and the circle reading are zero; otherwise the swing
            // is the circle reading less the azimuth.
            if ((!SurveyMaths.iszero(azimuthin)) || (!SurveyMaths.iszero(circlein)))
                swing = SurveyMaths.degrees(circlein - SurveyMaths.degrees(azimuthin));
        }

		/// <summary>
		/// Clears swing when reset is true; a nonzero azimuth then replaces it either way.
		/// </summary>
		public void SetSwing(bool reset)
		{
            if (reset)
                swing = 0.0;

			if (!SurveyMaths.iszero(azimuth))
				swing = SurveyMaths.degrees(azimuth);
		}

		/// <summary>
		/// A zero swing returns ha unchanged; otherwise ha less swing passes through
		/// SurveyMaths.degrees.
		/// </summary>
		public double SwingHA(double ha)
		{
			if (!SurveyMaths.iszero(swing))
				return SurveyMaths.degrees(ha - swing);
			return ha;
		}
	}
}
