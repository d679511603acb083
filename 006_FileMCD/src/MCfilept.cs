using System;
using System.IO;
using Base;
using CommonSettings;
using JaltaRa;

namespace File_MCD
{
    /// <summary>
    /// The main program's part of MCfilept: undo/redo creation, run-time flags and the geometry
    /// helpers the drawing tools call. Machine_File_Handler.cs holds the part shared with the
    /// Utility program.
    /// </summary>
    public partial class MCfilept
    {
        /// <summary>
        /// Creates a point of the type the job needs (undo/redo tracked or plain).
        /// </summary>
        public static MCfilept CreateMCfilept(bool isUndoRedo, double east, double north, float height, bool cont, int circle, string code)
        {
            MCfilept pt = isUndoRedo ? new McdUndoRedoFilePoint() : new MCfilept();
            pt.east = east;
            pt.north = north;
            pt.height = height;
            pt.SetCont(cont);
            pt.circle = circle;
            pt.code = code;
            return pt;
        }

        // Run-time state, not stored in the file.
        public bool HeightSet { get; set; }
        public bool CodeSet { get; set; }
        public bool visible = true;
        public bool InternalUseOnly;
        // Cleared and set again by MCD.VerifyPoints: true while a layer holds the point.
        public bool ValidOwner = true;

        /// <summary>
        /// A point is valid when it carries a point number and real coordinates.
        /// </summary>
        public bool IsValid()
        {
            return ptno != 0 &&
                !double.IsNaN(east) && !double.IsInfinity(east) &&
                !double.IsNaN(north) && !double.IsInfinity(north);
        }

        public bool Contourable()
        {
            return MCDtools.IsTrue(cont);
        }

        /// <summary>
        /// Contourable and with a real height, so the point can build a surface.
        /// </summary>
        public bool Contourable(double nullHeight)
        {
            return Contourable() && IsHeightValid(nullHeight);
        }

        public void SetCont(bool contourable)
        {
            cont = contourable ? 'Y' : 'N';
        }

        public bool IsHeightValid(double nullHeight)
        {
            return !SurveyMaths.isequal(height, nullHeight);
        }

        public PointD GetPointD()
        {
            return new PointD(east, north);
        }

        public PointW GetPointW()
        {
            return new PointW(east, north);
        }

        public bool IsSamePoint(double e, double n)
        {
            return SurveyMaths.issamepoint(east, e) && SurveyMaths.issamepoint(north, n);
        }

        public bool IsSamePoint(PointD data)
        {
            return IsSamePoint(data.X, data.Y);
        }

        public bool IsSamePoint(MCfilept data)
        {
            return IsSamePoint(data.east, data.north);
        }

        public bool IsZeroPoint()
        {
            return SurveyMaths.iszero(east) && SurveyMaths.iszero(north);
        }

        public bool IsZeroPointAnyAxis()
        {
            return SurveyMaths.iszero(east) || SurveyMaths.iszero(north);
        }

        /// <summary>
        /// True when (e, n) lies more than a millimetre from this point on either axis.
        /// </summary>
        public bool IsPointMoving(double e, double n)
        {
            return SurveyMaths.IsPointMoving(east, north, e, n);
        }

        public bool IsPointMoving(MCfilept data)
        {
            return IsPointMoving(data.east, data.north);
        }

        public double Distance(MCfilept data)
        {
            return SurveyMaths.distance(east, north, data.east, data.north);
        }

        public double Distance(PointW data)
        {
            return SurveyMaths.distance(east, north, data.e, data.n);
        }

        public double Bearing(MCfilept data)
        {
            return SurveyMaths.bearing(east, north, data.east, data.north);
        }

        public void SetPosition(double e, double n)
        {
            east = e;
            north = n;
        }

        public void SetPosition(PointD data)
        {
            SetPosition(data.X, data.Y);
        }

        public void SetPosition(MCfilept data)
        {
            SetPosition(data.east, data.north);
        }

        public void Offset(double deltae, double deltan)
        {
            east += deltae;
            north += deltan;
        }

        public void Offset(PointD delta)
        {
            Offset(delta.X, delta.Y);
        }

        /// <summary>
        /// Sets the code and the symbol index drawn at the point (held in circle).
        /// </summary>
        public void SetSymbol(string symbolCode, int symbol)
        {
            code = symbolCode;
            circle = symbol;
        }

        public void Transform(MatrixManager matrix)
        {
            double e = east;
            double n = north;
            matrix.TransformPointsAndShift(ref e, ref n);
            SetPosition(e, n);
        }

        public void Mirror(PointD from, PointD to)
        {
            PointD pt = GetPointD();
            pt.Mirror(from, to);
            SetPosition(pt);
        }

        /// <summary>
        /// LandXML coordinate text: north east, with the height when the point has one.
        /// </summary>
        public string[] GetXMLCoordText(CurrentSettings pgmset)
        {
            if (IsHeightValid(pgmset.NULLHeightWorld))
            {
                return pgmset.GetXMLCoordText(east, north, height);
            }
            return pgmset.GetXMLCoordText(east, north);
        }

        /// <summary>
        /// Reads a release 1 point record: single precision coordinates relative to the file's
        /// shift, as in the release 1 header, then the 6 character code, symbol and contour flag.
        /// </summary>
        public int LoadR1(BinaryReader rdr, double shifte, double shiftn)
        {
            east = rdr.ReadSingle() + shifte;
            north = rdr.ReadSingle() + shiftn;
            height = rdr.ReadSingle();
            code = MCDtools.CharToString(rdr, 6);
            if (!string.IsNullOrEmpty(code) && code != code.ToUpper())
            {
                code = code.ToUpper();
            }
            circle = rdr.ReadInt16();
            cont = (char)rdr.ReadByte();
            rdr.ReadByte();
            // 4+4+4+6+2+1+1 = 22 bytes.
            return 22;
        }
    }
}
