using System;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.ComponentModel;
using Base;
using Base.Images;
using JaltaRa;

namespace File_MCD
{
    /// <summary>
    /// Holds job extents (mine..maxn) and last screen extents (smine..smaxn) in easting/northing
    /// units, plus view data serialised to XML.
    /// </summary>
    [Serializable()]
    public class MCheader
    {
        [XmlElement("ViewName")]
        public string ViewName;
        [XmlElement("HiddenLayers")]
        public string HiddenLayers;

        [XmlElement()]
        private double _smine;

        /// <summary>
        /// Extents of the JOB and MCD
        /// </summary>
        [XmlElement()]
        public double mine, minn, maxe, maxn;
        public double smine
        {
            get { return _smine; }
            set { _smine = value; }
        }
        /// <summary>
        /// Extents of the last screen
        /// </summary>
        public double sminn, smaxe, smaxn;


        BitmapObject image;
        [XmlIgnore]
        public BitmapObject Image { get { return image; } set { image = value; } }
        [XmlElement("Image")]
        public byte[] PictureByteArray
        {
            get
            {
                // Image is serialised as bytes via the bitmap type converter; null image writes no
                // element content.
                if (image != null) return (byte[])(TypeDescriptor.GetConverter(this.image.GetBitmap().GetType())).ConvertTo(this.image.GetBitmap(), typeof(byte[]));
                return null;
            }
            set
            {
                if (value is null)
                    image = null;
                else
                    image = ImageTools.GetBitmapObject(value);
            }
        }


        /// <summary>
        /// Parameterless constructor is kept for XML serialisation.
        /// </summary>
        public MCheader()
        {

        }
        public MCheader(bool sourceIsDrawing)
        {
            DrawingModel = sourceIsDrawing;
        }
        private bool DrawingModel;
        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="data"></param>
        public MCheader(MCheader data)
        {
            mine = data.mine;
            minn = data.minn;
            maxe = data.maxe;
            maxn = data.maxn;
            smine = data.smine;
            sminn = data.sminn;
            smaxe = data.smaxe;
            smaxn = data.smaxn;
        }

        /// <summary>
        /// Copy
        /// </summary>
        /// <param name="data"></param>
        public void Copy(MCheader data)
        {
            mine = data.mine;
            minn = data.minn;
            maxe = data.maxe;
            maxn = data.maxn;
            smine = data.smine;
            sminn = data.sminn;
            smaxe = data.smaxe;
            smaxn = data.smaxn;
        }
        public override string ToString()
        {
            return Width().ToString() + " " + ScreenWidth().ToString();
        }
        /// <summary>
        /// Read the header in external MCD format
        /// </summary>
        /// <param name="rdr"></param>
        /// <param name="shifte"></param>
        /// <param name="shiftn"></param>
        /// <returns></returns>
        public int LoadR1(BinaryReader rdr, ref double shifte, ref double shiftn)
        {
            mine = rdr.ReadSingle();
            minn = rdr.ReadSingle();
            maxe = rdr.ReadSingle();
            maxn = rdr.ReadSingle();
            // 16 bytes skipped are four float slots between the job and screen extents.
            rdr.ReadBytes(16); // filler
            smine = rdr.ReadSingle();
            sminn = rdr.ReadSingle();
            smaxe = rdr.ReadSingle();
            smaxn = rdr.ReadSingle();

            shifte = rdr.ReadDouble();
            shiftn = rdr.ReadDouble();
            mine += shifte;
            maxe += shifte;
            smine += shifte;
            smaxe += shifte;
            minn += shiftn;
            maxn += shiftn;
            sminn += shiftn;
            smaxn += shiftn;

            // Screen values outside plus or minus 1E8 are reset to 0 so a corrupt header cannot
            // yield a huge view.
            smine = ValidCoordinate(smine);
            sminn = ValidCoordinate(sminn);
            smaxe = ValidCoordinate(smaxe);
            smaxn = ValidCoordinate(smaxn);

            // 8 floats and 2 doubles: 32 + 16 = 48 bytes read beyond the filler, with 16 filler
            // bytes giving 64.
            return 64; // length of data not reading the filler
        }
        /// <summary>
        /// Read the header in internal MCD format
        /// </summary>
        /// <param name="rdr"></param>
        /// <returns></returns>
        public int Load(BinaryReader rdr)
        {
            mine = rdr.ReadDouble();
            minn = rdr.ReadDouble();
            maxe = rdr.ReadDouble();
            maxn = rdr.ReadDouble();
            // 32 filler bytes are four double slots; Save writes the screen extents into them, so
            // the screen extents appear twice in the file.
            rdr.ReadBytes(32); // filler
            smine = rdr.ReadDouble();
            sminn = rdr.ReadDouble();
            smaxe = rdr.ReadDouble();
            smaxn = rdr.ReadDouble();
            smine = ValidCoordinate(smine);
            sminn = ValidCoordinate(sminn);
            smaxe = ValidCoordinate(smaxe);
            smaxn = ValidCoordinate(smaxn);
            // 8 doubles of data plus 32 filler bytes give 96.
            return 96; // length of data not reading the filler
        }

        /// <summary>
        /// Writes the header to internal MCD format
        /// </summary>
        /// <param name="wtr"></param>
        /// <returns></returns>
        public int Save(BinaryWriter wtr)
        {
            wtr.Write(mine);
            wtr.Write(minn);
            wtr.Write(maxe);
            wtr.Write(maxn);
            wtr.Write(smine);
            wtr.Write(sminn);
            wtr.Write(smaxe);
            wtr.Write(smaxn);

            wtr.Write(smine);
            wtr.Write(sminn);
            wtr.Write(smaxe);
            wtr.Write(smaxn);
            return 96; // length of data written
        }
        /// <summary>
        /// Grows the screen height by factor on one side only; factor 1.5 on a 100 high screen adds
        /// 50 to the top when pinbottom is true, else lowers the bottom by 50.
        /// </summary>
        public void InflateHeight(double factor, bool pinbottom)
        {
            double old = ScreenHeight();
            double factored = old * factor;
            factored -= old;
            if (pinbottom)
            {
                smaxn += factored;
            }
            else
            {
                sminn -= factored;
            }
        }
        /// <summary>
        /// Scales the screen about its centre; factor 2 on a 100 wide view moves each side out by
        /// 50 giving 200.
        /// </summary>
        public void InflateScreen(double factor)
        {
            double old = ScreenWidth();
            double factored = old * factor;
            factored = (factored - old) / 2;
            smaxe += factored;
            smine -= factored;

            old = ScreenHeight();
            factored = old * factor;
            factored = (factored - old) / 2;
            smaxn += factored;
            sminn -= factored;
        }
        /// <summary>
        /// Applying both sides in turn uses the already widened width for the second call, so
        /// factor 2 on 100 gives 200 then 400.
        /// </summary>
        public void InflateWidth(double factor)
        {
            InflateWidth(factor, true);
            InflateWidth(factor, false);
        }
        public void InflateWidth(double factor, bool pinLeft)
        {
            double old = ScreenWidth();
            double factored = old * factor;
            factored -= old;
            if (pinLeft)
            {
                smaxe += factored;
            }
            else
            {
                smine -= factored;
            }
        }

        public double Width()
        {
            if (maxe > mine) return Math.Abs(maxe - mine);
            return Math.Abs(mine - maxe);
        }
        public double Height()
        {
            if (maxn > minn) return Math.Abs(maxn - minn);
            return Math.Abs(minn - maxn);
        }

        public double ScreenWidth()
        {
            if (smaxe > smine) return Math.Abs(smaxe - smine);
            return Math.Abs(smine - smaxe);
        }
        public double ScreenHeight()
        {
            if (smaxn > sminn) return Math.Abs(smaxn - sminn);
            return Math.Abs(sminn - smaxn);
        }
        /// <summary>
        /// Returns an array of doubles in order mine, maxe, minn, maxn used by other functions 
        /// as the start for comparison, should data be less that the extents of any type
        /// This allows comparisons to not have out of range in initial case.
        /// OK to hard code as the standard does not allow any increase in size to this size
        /// </summary>
        public static double[] GetStartExtents()
        {
            // Start values are inverted (min huge, max very negative) so the first real point
            // always replaces them in min/max comparisons.
            return new double[] { 999999999.0, -999999999.0, 999999999.0, -999999999.0 };
        }
        /// <summary>
        /// Check PointD for the current extents of the job for current extents east and north.
        /// </summary>
        /// <param name="data"></param>
        public void CheckExtents(PointD data)
        {
            CheckExtents(data.X, data.Y);
                
        }
        /// <summary>
        /// Check easting and northing for the current extents of the job.
        /// </summary>
        /// <param name="east"></param>
        /// <param name="north"></param>
        public void CheckExtents(double east, double north)
        {
            // East and north are tested separately, so an out-of-range value on one axis still
            // lets the other axis update.
            if (IsValidCoordinate(east))
            {
                if (mine > east) mine = east;
                if (maxe < east) maxe = east;
            }
            if (IsValidCoordinate(north))
            {
                if (minn > north) minn = north;
                if (maxn < north) maxn = north;
            }
        }
        /// <summary>
        /// Expands data in a 2D eastNorth file to give a minarea, giving an halfvalue to each
        /// side of the existing central point. hence making a 1m square will result from the same
        /// easting and northing values in the one point. Safeguard to enable splining to take place.
        /// </summary>
        public void ExpandFlatExtents()
        {
            // When one axis has a usable size and the other is flat, the flat axis takes the
            // other axis's size about its own centre so the extents are not zero in one direction.
            if (IsValidWidth() && !IsValidHeight())
            {
                double centre = (maxn + minn) / 2;
                maxn = centre + Width() / 2;
                minn = centre - Width() / 2;
            }
            else if(!IsValidWidth() && IsValidHeight())
            {
                double centre = (maxe + mine) / 2;
                maxe = centre + Height() / 2;
                mine = centre - Height() / 2;
            }
        }
        /// <summary>
        /// Accepts corners in either order and stores them so min is never above max.
        /// </summary>
        public void CheckSetScreen(double minein, double maxein, double minnin, double maxnin)
        {
            if (minein > maxein)
            {
                smaxe = minein;
                smine = maxein;
            }
            else
            {
                smaxe = maxein;
                smine = minein;
            }
            if (minnin > maxnin)
            {
                smaxn = minnin;
                sminn = maxnin;
            }
            else
            {
                smaxn = maxnin;
                sminn = minnin;
            }
        }
        public bool IsCrossingCenterline
        {
            get
            {
                return (this.maxn - 0.005) > 0;
            }
        }
        public double ValidCoordinate(double data)
        {
            // Range limit is plus or minus 1E8; anything beyond becomes 0.
            if (data < -1E8 || data > 1E8) return 0;
            return data;
        }
        public bool IsValidCoordinate(double data)
        {
            if (data < -1E8 || data > 1E8) return false;
            return true;
        }
        public bool IsValidWidth()
        {
            double width = this.Width();
            // A size under 0.001 or over about 1E8 counts as invalid.
            if (width < .001 || width > 9.9999999E7) return false;
            return true;
        }
        public bool IsValidHeight()
        {
            double height = this.Height();
            if (height < .001 || height > 9.9999999E7) return false;
            return true;
        }
        /// <summary>
        /// Percentage is the amount shown as a percentage of the drawing extents, could get to work
        /// properly because a lot of the matrix adjustment is made at draw time.
        /// </summary>
        /// <param name="sizePercent"></param>
        public void SetScreenExtentsByPercentage(int sizePercent)
        {
            // 100 percent resets the screen to the job extents; other values widen the screen by
            // half of (100 - percent) of its size on each side, so 80 percent on a 100 wide screen
            // adds 10 each side.
            if (sizePercent != 100)
            {
                sizePercent = 100 - sizePercent;
            } else
            {
                Transfer_M_S();
                return;
            }
            double ewidth = this.ScreenWidth();
            double nwidth = this.ScreenHeight();
            double eincrement = ewidth * sizePercent / 100 / 2;
            double nincrement = nwidth * sizePercent / 100 / 2;
            smine -= eincrement;
            smaxe += eincrement;
            sminn -= nincrement;
            smaxn += nincrement;
        }
        public void SetScreenExtentsSquare(double newwidth)
        {
            double width = Math.Abs(smaxe - smine);
            double halfdif = (newwidth - width) / 2;
            smine -= halfdif;
            smaxe += halfdif;
            sminn -= halfdif;
            smaxn += halfdif;
        }
        public void SetScreenExtentsByPercentage(double factorIn)
        {
            // Zero or negative factors are ignored.
            if (JaltaRa.SurveyMaths.iszero(factorIn) || factorIn <= 0) return;
            // Below 1 the view grows by factor times width per side; at 1 or above it shrinks to
            // 1/factor of its width about the same centre, so factor 1 leaves it as it is.
            double step = factorIn < 1 ? factorIn : (1 - 1 / factorIn) / 2;
            double width = Math.Abs(smaxe - smine);
            width *= step;
            if (factorIn < 1)
            {
                smine -= width;
                smaxe += width;
            }
            else
            {
                smine += width;
                smaxe -= width;
            }
            double height = Math.Abs(smaxn - sminn);
            height *= step;
            if (factorIn < 1)
            {
                sminn -= height;
                smaxn += height;
            }
            else
            {
                sminn += height;
                smaxn -= height;
            }
        }
        /// <summary>
        /// Width returned is signed smaxe - smine, not the absolute value.
        /// </summary>
        public void GetScreenCentre(ref double we, ref double wn, ref double width)
        {
            we = smine + (smaxe - smine) / 2;
            wn = sminn + (smaxn - sminn) / 2;
            width = smaxe - smine;
        }
	    /// <summary>
	    /// Return the centre point of the screen, not the extents!!
	    /// </summary>
	    /// <returns></returns>
        public PointD GetScreenCentre()
        {
            return new PointD((smine + smaxe) / 2, (sminn + smaxn) / 2);
        }
        /// <summary>
        /// New centre in MCX standard to change drawing screen extent centre
        /// </summary>
        /// <param name="newCentre"></param>
        public void SetScreenCentreToPoint(PointD newCentre)
        {
            SetScreenCentreToPoint(newCentre, false);
        }
        /// <summary>
        /// New centre in MCX standard to change drawing screen extent centre
        /// </summary>
        /// <param name="newCentre"></param>
        /// <param name="shrinkForMachine"></param>
        public void SetScreenCentreToPoint(PointD newCentre, bool shrinkForMachine)
        {
            PointD oldCentre = GetScreenCentre();
            double dist=0, ang=0, deltaE=0, deltaN=0;
            // Shift is found as distance and bearing from new to old centre, then turned back into
            // easting/northing deltas applied to all four screen edges.
            SurveyMaths.polar(newCentre, oldCentre, ref dist, ref ang);
            SurveyMaths.coord(dist, ang, ref deltaE, ref deltaN);
            
            smaxe += deltaE;
            smine += deltaE;
            smaxn += deltaN;
            sminn += deltaN;
            
            // If neither axis has a valid size the job extents are overwritten from the screen.
            if(!IsValidWidth() && !IsValidHeight())
            {
                Transfer_S_M();
                return;
            }
            // When the screen falls inside the job on an axis, each side is pushed out by the
            // larger edge gap so the screen covers the job on that axis.
            if(shrinkForMachine)
            {
                double[] edge = new double[4];
                edge[0] = this.smaxe - this.maxe;
                edge[1] = this.smaxn - this.maxn;
                edge[2] = this.smine - this.mine;
                edge[3] = this.sminn - this.minn;

                if (edge[0] < 0 || edge[2] > 0) // east is outside the job, one end or other or both
                {
                    double offset = Math.Abs(edge[0]);
                    if (Math.Abs(edge[2]) > offset) offset = Math.Abs(edge[2]);
                    this.smaxe += offset;
                    this.smine -= offset;
                }
                if (edge[1] < 0 || edge[3] > 0) // north is outside the job, one end or other or both
                {
                    double offset = Math.Abs(edge[1]);
                    if (Math.Abs(edge[3]) > offset) offset = Math.Abs(edge[3]);
                    this.smaxn += offset;
                    this.sminn -= offset;
                }       
            }
        }


        public bool IsWorldPointOnScreen(PointW NextWorldPoint)
        {
            // Points exactly on an edge count as off screen.
            if (NextWorldPoint.e <= this.smine || NextWorldPoint.e >= this.smaxe
               || NextWorldPoint.n <= this.sminn || NextWorldPoint.n >= this.smaxn)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Return easting and northing of exent centre
        /// </summary>
        /// <param name="east"></param>
        /// <param name="north"></param>
        public void GetExtentsCentrePoint(ref double east, ref double north)
        {
            east = (this.mine + this.maxe) / 2;
            north = (this.minn + this.maxn) / 2;
        }
        /// <summary>
        /// Makes the extents equal
        /// </summary>
        /// <returns></returns>
        public PointD GetExtentsCentrePointAdjustment()
        {
            // Returns the negated job centre, usable as a translation that brings the centre to
            // the origin.
            double x = maxe - Width() / 2.0d;
            double y = maxn; // OK
            y -= Height() / 2.0d;
            return new PointD(x * -1.0d, y * -1.0d);
        }
        /// <summary>
        /// Set to the world extents wide open
        /// only so that this can be resized to the contained data
        /// </summary>
        public void SetJobDefaults()
        {
            // Min is set above max so CheckExtents shrinks the job to the first point added.
            SetJob(9.999999E6, -9.999999E6, 9.999999E6, -9.999999E6);
        }
        /// <summary>
        /// Sets the screen defaults to +/- 99, being a box that will be in the current screen
        /// most situations
        /// </summary>
        public void SetScreenDefaults()
        {
            double s = 99.0;
            SetScreen(-s, s, -s, s);
        }
        /// <summary>
        /// Sets the screen defaults to +/- 99, being a box that will be in the current screen
        /// most situations
        /// </summary>
        public void SetScreenAndJobDefaults()
        {
            double s = 99.0;
            SetScreen(-s, s, -s, s);
            Transfer_S_M();
        }
        /// <summary>
        /// Sets the screen defaults to +/- 99, being a box that will be in the current screen
        /// most situations
        /// </summary>
        public void AddScreenAndJobDefaults()
        {
            double s = 99.0;
            // Expands the current screen by 99 on every side and makes it the job extents too.
            SetScreen(smine - s, smaxe + s, sminn - s, smaxn + s);
            Transfer_S_M();
        }

        public void SetScreen(MCheader headin)
        {
            SetScreen(headin.smine, headin.smaxe, headin.sminn, headin.smaxn);
        }
        public void SetScreen(double sminein, double smaxein, double sminnin, double smaxnin)
        {
            if (sminein > smaxein)
            {
                smaxe = sminein;
                smine = smaxein;
            }
            else
            {
                smaxe = smaxein;
                smine = sminein;
            }
            if (sminnin > smaxnin)
            {
                smaxn = sminnin;
                sminn = smaxnin;
            }
            else
            {
                smaxn = smaxnin;
                sminn = sminnin;
            }
        }
        public void SetJob(MCheader headin)
        {
            SetJob(headin.mine, headin.maxe, headin.minn, headin.maxn);
        }
        /// <summary>
        /// Unlike SetScreen, values are stored as given with no min/max swap.
        /// </summary>
        public void SetJob(double minein, double maxein, double minnin, double maxnin)
        {
            maxe = maxein;
            mine = minein;
            maxn = maxnin;
            minn = minnin;
        }
        public void Transfer_M_S()
        {
            smaxe = maxe;
            smine = mine;
            smaxn = maxn;
            sminn = minn;
        }
        public void Transfer_S_M()
        {
            maxe = smaxe;
            mine = smine;
            maxn = smaxn;
            minn = sminn;
        }
        /// <summary>
        /// shift the screen extent recorded in the MCD header as the real world shift in east north taken from the
        /// getworldpos in the current screen to get deltaposition IN WORLD COORDIANTEs
        /// </summary>
        /// <param name="data"></param>
        public void PanShiftScreenbyVector(PointW data)
        {
            PanShiftScreenbyVector(data.e, data.n);
        }
        /// <summary>
        /// Shift the screen extents by the real world difference as a vector in world ie grid coordinates.
        /// </summary>
        /// <param name="data"></param>
        public void PanShiftScreenbyVector(PointD data)
        {
            PanShiftScreenbyVector(data.X, data.Y);
        }
        /// <summary>
        /// Shift the screen extents by the real world difference as a vector in world ie grid coordinates.
        /// X in normal units - metres. Y also in metres.
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        public void PanShiftScreenbyVector(double X, double Y)
        {
            // Panning subtracts the vector, so the view moves opposite to the given world delta.
            smaxe -= X;
            smine -= X;
            smaxn -= Y;
            sminn -= Y;
        }

        public void PanScreenEast(double deltae, bool invert)
        {
            if(invert)
            {
                smaxe += deltae;
                smine += deltae;
            }
            else
            {
                smaxe -= deltae;
                smine -= deltae;
            }
        }
        public void PanScreenNorth(double deltan, bool invert)
        {
            if(invert)
            {
                smaxn += deltan;
                sminn += deltan;
            }
            else
            {
                smaxn -= deltan;
                sminn -= deltan;
            }
        }

        public void CentreScreen(PointW data)
        {
            // The point is first added to the job extents, then the screen is centred on it
            // keeping its size.
            CheckExtents(data.e, data.n); // deal with page extents

            double screenwidth = this.ScreenWidth();
            double screenheight = this.ScreenHeight();
            smaxe = data.e + screenwidth / 2;
            smine = data.e - screenwidth / 2;
            smaxn = data.n + screenheight / 2;
            sminn = data.n - screenheight / 2;

        }
        /// <summary>
        /// Writes the job centre into the given object's X and Y.
        /// </summary>
        public void GetCentreWorld(PointD data)
        {
            double difw = this.Width();
            double difh = this.Height();
            data.X = this.mine + (difw / 2);
            data.Y = this.minn + (difh / 2);
        }

    } // class MCheader
}
