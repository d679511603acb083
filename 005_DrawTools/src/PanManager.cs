using System;
using System.Threading;
using CommonSettings;
using JaltaRa;

namespace DrawTools
{
    /*
     * Das Pan Feature war anfangs nur als Mauspan mit Klick vorgesehen.
     * Nachtraeglich kam die Moeglichkeit hinzu, den Mandrel per CCD zu bewegen, und diese als ein Master per Cutter OnOff wieder zurueck zu setzen.
     */
    public class PanManager
    {
        //Wenn ein DGS Cut in Progress, wird der letzte Punkt nicht verworfen an der Schnittstelle zum Mandrel
        //und weiter verwendet, damit keine Spruenge in der DGS Kurve entstehen.
        public bool PanningInProgressMouseorCutter;
        public bool PanningDGSCutInProgress;


        //lock flag guarding the mandrel values: 0 = free, 1 = taken.
        private int haltCounter;

        /*
         * Der Start der letzten Pan Aktion ist eine Punktzahl aus Weltpunkt+ 2x Mausklicks,
         * einmal als Ziel wie der letzte Punkt ermittelt wird im Falle des Panning-Zustandes,
         * einmal als Bezugspunkt, relativ zu welchem eine neue Punktzahl bzw Schritte berechnet werden koennen.
        */
        public PointD LastPanPointD = new PointD(0, 0);
        public PointD DGSWorldDeltaPointD = new PointD(0, 0);

        /*Mandrel Handling des Pandirections: im Panning ist Normalfall 
         * maning.TargetPoint bleibt der gleiche, die Werte maning.MandrelExpectedPosTicksX,Y werden nachgeschoben.
         * maning.TargetPoint Wert bewegt sich nur dann, wenn der aktuelle Wert ansonsten sich mehr als 2 Borstenwelt durch editierung verschiebt,
         * durch Renorming. Dann wird der MandrelExpectedPosTicks nicht mehr hochgezaehlt, sondern der Zielpunkt verschoben. 
        */
        public double MandrelTargetPointZ;

        public PointD MandrelTargetPoint = new PointD(0, 0);

        public PointI MandrelExpectedPosTicks = new PointI(0, 0);



        public int MandrelExpectedPosTicksZ;

        public PointI MandrelZeroPosTicks = new PointI(0, 0);
        public int MandrelZeroPosTicksZ;
        private bool MandrelZeroPosTicks_ResetNow = true;

        public string MandrelName = "guide.png";
        public PointI MandrelSize = new PointI(120, 120);

        public int MandrelTicksXSaved;
        public int MandrelTicksYSaved;
        public int MandrelTicksZSaved;

        public int MandrelTicksXSavedError;
        public int MandrelTicksYSavedError;
        public int MandrelTicksZSavedError;

        private PointD shiftJob = new PointD();
        private PointD shiftReadout = new PointD();
        private PointI shiftReadoutTicks = new PointI();

        //for the Z temp store
        private bool RestorePointSet;
        private double[] RestorePointWorld = new double[3];
        private int[] RestorePointTicks = new int[3];


        public PanManager()
        {
        }
        public void SetTargetPointBackup()
        {
            RestorePointSet = true;

            //some temporary store over cutting path to move on Z for final lock
            RestorePointWorld[(int)Symbols.LatheAxis.X - 1] = MandrelTargetPoint.X;
            RestorePointWorld[(int)Symbols.LatheAxis.Y - 1] = MandrelTargetPoint.Y;
            RestorePointWorld[(int)Symbols.LatheAxis.Z - 1] = MandrelTargetPointZ;

            RestorePointTicks[(int)Symbols.LatheAxis.X - 1] = MandrelExpectedPosTicks.X;
            RestorePointTicks[(int)Symbols.LatheAxis.Y - 1] = MandrelExpectedPosTicks.Y;
            RestorePointTicks[(int)Symbols.LatheAxis.Z - 1] = MandrelExpectedPosTicksZ;
        }
        /// <summary>
        /// backup does not seem to work, it has side effects on panning forwards => recalculate it
        /// </summary>
        public void SetNewTargetPointFromBackup()
        {
            //g4: slight offset after axis selection for lock, when rotating double click.
            //this was no cross check offset, but intern. Its created if in axix focus and velocity larger 0 and after rotation
            //the point lays outside after back correction for panning.
            int diffTicksX = RestorePointTicks[(int)Symbols.LatheAxis.X - 1] - MandrelExpectedPosTicks.X;
            // Each axis moves the backed-up world value by the ticks travelled since the backup;
            // e.g. 40 ticks less at 0.01 per tick lowers the world value by 0.4. The tick backup
            // itself is left as it was.
            RestorePointWorld[(int)Symbols.LatheAxis.X - 1] = RestorePointWorld[(int)Symbols.LatheAxis.X - 1] - (diffTicksX) * this.TickStepX;
            int diffTicksY = RestorePointTicks[(int)Symbols.LatheAxis.Y - 1] - MandrelExpectedPosTicks.Y;
            RestorePointWorld[(int)Symbols.LatheAxis.Y - 1] = RestorePointWorld[(int)Symbols.LatheAxis.Y - 1] - (diffTicksY) * this.TickStepY;
            int diffTicksZ = RestorePointTicks[(int)Symbols.LatheAxis.Z - 1] - MandrelExpectedPosTicksZ;
            RestorePointWorld[(int)Symbols.LatheAxis.Z - 1] = RestorePointWorld[(int)Symbols.LatheAxis.Z - 1] - (diffTicksZ) * this.TickStepZ;

        }
        //Mandrel pan option: For lock on Z switching, recalculate Z: Note that mandrel is not called in cutting path but behind it here.
        public double GetTargetPointBackup(Symbols.LatheAxis axis)
        {
            return RestorePointWorld[(int)axis - 1];
        }

        public double GetDistance(Symbols.LatheAxis axis, int ticksShift)
        {
            if (axis == Symbols.LatheAxis.X)
            {
                return ticksShift * this.TickStepX;
            }

            else if (axis == Symbols.LatheAxis.Y)
            {
                return ticksShift * this.TickStepY;
            }

            else if (axis == Symbols.LatheAxis.Z)
            {
                return ticksShift * this.TickStepZ;
            }
            else
                return 0.0;
        }

        public int GetTicks(Symbols.LatheAxis axis, double distance)
        {
            if (axis == Symbols.LatheAxis.X)
            {
                // The cast truncates toward zero, so distances smaller than one tick give 0 and
                // the remainder is lost; a zero step makes the division infinite before the cast.
                return (int)(distance / this.TickStepX);
            }

            else if (axis == Symbols.LatheAxis.Y)
            {
                return (int)(distance / this.TickStepY);
            }

            else if (axis == Symbols.LatheAxis.Z)
            {
                return (int)(distance / this.TickStepZ);
            }
            else
                return 0;
        }

        public bool IsTargetPointBackupSet()
        {
            //to save time to ask if backup is set, use the opportunity to calc
            //lathe readouts and dgs point shifting here, when there occurs a shift job.
            this.ShiftJob(new PointD(), new PointD());
            if (RestorePointSet)
            {
                // The flag is consumed here, so only the first caller after SetTargetPointBackup
                // sees true.
                RestorePointSet = false;
                return true;
            }
            else
                return false;
        }

		/// <summary>
		/// Nimmt die alte Verschiebung des Zielpunkts zurueck, verschiebt ihn um delta und merkt sich die Readout-Verschiebung.
		/// </summary>
		/// <param name="delta"></param>
		/// <param name="readoutDelta"></param>
		public void ShiftJob(PointD delta, PointD readoutDelta)
		{
			this.MandrelLock();
			//Korrektur der alten Verschiebung,not necessarily needed
			if (shiftJob.Length() > 1.0 / 1000.0)
			{
				if (!SurveyMaths.iszero(shiftJob.X))
				{
					this.MandrelTargetPoint.X += shiftJob.X;
				}

				if (!SurveyMaths.iszero(shiftJob.Y))
				{
					this.MandrelTargetPoint.Y += shiftJob.Y;
				}
			}

			// From here shiftJob holds the new delta, which GetMandrelDisplay_X/Y add back so the
			// display stays on the unshifted point.
			shiftJob.Copy(delta);

			//neue Verschiebung
			if (!SurveyMaths.iszero(shiftJob.X))
			{
				this.MandrelTargetPoint.X -= shiftJob.X;
			}

			if (!SurveyMaths.iszero(shiftJob.Y))
			{
				this.MandrelTargetPoint.Y -= shiftJob.Y;
			}

			// The readout offset is cleared on every call, so a null readoutDelta removes any
			// earlier readout shift rather than keeping it.
			shiftReadoutTicks.X = 0;
			shiftReadoutTicks.Y = 0;
			shiftReadout.Copy(0, 0);

			if (readoutDelta != null)
			{
				shiftReadout.Copy(readoutDelta);

				//save to last World EW,NS coordinates
				this.shiftReadoutTicks.X = (int)(shiftReadout.X / this.TickStepX);
				this.shiftReadoutTicks.Y = (int)(shiftReadout.Y / this.TickStepY);
			}

			this.MandrelUnLock();
		}
        /// <summary>
        /// Setzt die Null- und Istposition in Ticks und berechnet daraus den Zielpunkt.
        /// Wird beim Erststart defaultmaessig aufgerufen.
        /// </summary>
        /// <param name="ticksE"></param>
        /// <param name="ticksN"></param>
        /// <param name="ticksZ"></param>
        private void SetStartPosTicks(float ticksE, float ticksN, float ticksZ)
        {
            this.MandrelLock();

            // Cleared first, so SetMandrelTargetPoint runs this start setup only once.
            this.MandrelZeroPosTicks_ResetNow = false;

            this.MandrelZeroPosTicks.X = this.MandrelTicksXSaved;
            this.MandrelZeroPosTicks.Y = this.MandrelTicksYSaved;
            this.MandrelZeroPosTicksZ = this.MandrelTicksZSaved;

            this.MandrelExpectedPosTicks.X = (int)ticksE;
            this.MandrelExpectedPosTicks.Y = (int)ticksN;
            this.MandrelExpectedPosTicksZ = (int)ticksZ;

            //compute a new target
            this.MandrelTargetPoint.X = (MandrelExpectedPosTicks.X - MandrelZeroPosTicks.X) * TickStepX;
            this.MandrelTargetPoint.Y = (MandrelExpectedPosTicks.Y - MandrelZeroPosTicks.Y) * TickStepY;
            this.MandrelTargetPointZ = (MandrelExpectedPosTicksZ - MandrelZeroPosTicksZ) * TickStepZ;

            this.MandrelUnLock();
        }

        public bool PanningNowInProgress()
        {
            return this.PanningInProgressMouseorCutter;
        }

        //calc necessary new the point based on the point of the last shown difference
        /// <summary>
        /// Adds the keyboard tick differences to the expected mandrel ticks; on a lathe the Z difference is also added to E.
        /// </summary>
        /// <param name="diffenz">tick differences for E, N and Z</param>
        /// <param name="isLathe">true if is lathe</param>
        /// <returns></returns>
        public Int64[] CommandKeyboardPanDGS(Int64[] diffenz, bool isLathe)
        {
            return CommandKeyboardPanDGS(diffenz[(int)Symbols.LatheAxis.X - 1], diffenz[(int)Symbols.LatheAxis.Y - 1], diffenz[(int)Symbols.LatheAxis.Z - 1], isLathe);
        }

        public Int64[] CommandKeyboardPanDGS(Int64 diffe, Int64 diffn, Int64 diffz, bool isLathe)
        {
            //on a lathe the Z motion also moves along E
            if (isLathe)
            {
                // On a lathe the Z difference is also counted on E before the sum, while Z keeps
                // its own difference.
                diffe += diffz;
            }

            return new long[] { diffe + this.MandrelExpectedPosTicks.X, diffn + this.MandrelExpectedPosTicks.Y, diffz + this.MandrelExpectedPosTicksZ };
        }

        public int GetMandrelZeroPosTicks_X()
        {
            // The readout offset is added on X but subtracted on Y, matching the opposite signs
            // used for Y in GetMandrelDisplay_Y and SetMandrelTargetPointRelative.
            return this.MandrelZeroPosTicks.X + this.shiftReadoutTicks.X;
        }

        public int GetMandrelZeroPosTicks_Y()
        {
            return this.MandrelZeroPosTicks.Y - this.shiftReadoutTicks.Y;
        }

        public int GetMandrelExpPosTicks_X()
        {
            return this.MandrelExpectedPosTicks.X;
        }

        public int GetMandrelExpPosTicks_Y()
        {
            return this.MandrelExpectedPosTicks.Y;
        }

        public int GetMandrelExpPosTicks_Z()
        {
            return this.MandrelExpectedPosTicksZ;
        }

        public double GetMandrelDisplay_X()
        {
			//This is the actual for keyboard panning still
			return this.MandrelTargetPoint.X
              +this.shiftJob.X
              - this.shiftReadout.X;
		}

		public double GetMandrelDisplay_Y()
        {
			//This is the actual for keyboard panning still
			return this.MandrelTargetPoint.Y
                + this.shiftJob.Y
                + this.shiftReadout.Y;
		}

		public double GetMandrelDisplay_Z()
		{
			return this.MandrelTargetPointZ;
		}

        public int[] GetTicksOffsetFromZeroPos()
        {
            // Sign is flipped, so each entry is zero minus expected ticks, not expected minus
            // zero.
            return new int[] { (this.MandrelExpectedPosTicks.X-this.MandrelZeroPosTicks.X) * (-1), (this.MandrelExpectedPosTicks.Y- this.MandrelZeroPosTicks.Y) * (-1), (this.MandrelExpectedPosTicksZ - this.MandrelZeroPosTicksZ) * (-1) };
        }
        public int[] GetTicksZeroPos()
        {
            return new int[] { this.MandrelZeroPosTicks.X, this.MandrelZeroPosTicks.Y, this.MandrelZeroPosTicksZ };
        }
        /// <summary>
        /// rtz routes not lathe: shift the rtz route relative to mandrel point unchanged
        /// </summary>
        /// <returns></returns>
        public PointD GetAdjustedMandrelTargetPoint()
        {
            return new PointD(this.MandrelTargetPoint.X + this.DGSWorldDeltaPointD.X, this.MandrelTargetPoint.Y + this.DGSWorldDeltaPointD.Y);
        }

        public void SetTargetPointDelta(double deltax, double deltay)
        {
            // X is subtracted and Y added, giving opposite sign rules on the two axes.
            this.DGSWorldDeltaPointD.X -= deltax;
            this.DGSWorldDeltaPointD.Y += deltay;
        }

        private float TickStepX;
        private float TickStepY;
        private float TickStepZ;
        public void SetSteps(float tickStepX, float tickStepY, float tickStepZ, bool lathe)
        {
			// Each stored step is a quarter of the given value, so one tick equals tickStep/4
			// world units; e.g. tickStepX 0.04 gives 0.01 per tick, and 250 ticks give 2.5.
			this.TickStepX = tickStepX / 4f;
            this.TickStepY = tickStepY / 4f;
            this.TickStepZ = tickStepZ / 4f;

            // A zero Y or Z step falls back to the X step, so later divisions by TickStepY or
            // TickStepZ do not divide by zero when only X is configured.
            if (SurveyMaths.iszero(TickStepY))
                this.TickStepY = tickStepX / 4f;
            if (SurveyMaths.iszero(TickStepZ))
                this.TickStepZ = tickStepX / 4f;
		}


        /// <summary>
        /// DGS and other setups: Renormes the target point by shifting or hard setting it, the Readout Points are withdrawn. No premanence with Readouts.
        /// In DGS, the world TargetPoint is shifted proportional to the Adapter pitches. TargetPoint does not care for orientation, orientation is
        /// managed with EN and absolute shift view.
        /// Absolute View shifts only the Zero Point in Refernece to Start for towards, or back towards center.
        /// TargetPoint ist der Weltuhrkoordinatenpunkt und ist nie absolut, in DGS fuehrt eine Aenderung nur zur einer Verschiebung.
        /// </summary>
        /// <param name="absolute"></param>
        /// <param name="invX"></param>
        /// <param name="invY"></param>
        public void SetMandrelTargetPointRelative(double eastShift, double northShift, double zedShift, bool invX, bool invY, bool invZ, bool absolute, int xyz)
        {
            this.MandrelLock();

            // An axis is handled either when it is the selected one (1, 2, 3) or when its shift is
            // non-zero, so several axes can change in one call.
            if (xyz == 1 || !SurveyMaths.iszero(eastShift))
            {
                //remember: the shiftJob has to be withdrawn
                this.MandrelTargetPoint.X += eastShift - this.shiftJob.X + shiftReadout.X;

                if (!absolute)
                {
                    // Relative mode moves the expected ticks by the truncated tick count of the
                    // shift; absolute mode moves the zero position instead and leaves the expected
                    // ticks alone.
                    this.MandrelExpectedPosTicks.X += (int)(eastShift / TickStepX);
                }
                else
                {
                    //consider the shiftjob and the readout point shifting or it will occur an offset!:
                    this.MandrelZeroPosTicks.X -= (int)(eastShift / TickStepX * (invX ? -1.0 : 1.0));
                    this.MandrelZeroPosTicks.X -= this.shiftReadoutTicks.X;
                    this.MandrelZeroPosTicks.X -= (int)(this.shiftJob.X / this.TickStepX);
                }
            }

            if (xyz == 2 || !SurveyMaths.iszero(northShift))
            {
                //remember: the shift of vert gives -
                this.MandrelTargetPoint.Y += northShift - this.shiftJob.Y - this.shiftReadout.Y;

                if (!absolute)
                {
                    this.MandrelExpectedPosTicks.Y += (int)(northShift / TickStepY);
                }
                else
                {
                    //consider the shiftjob and the readout point shifting or it will occur an offset!:
                    this.MandrelZeroPosTicks.Y -= (int)(northShift / TickStepY * (invY ? -1.0 : 1.0));
                    this.MandrelZeroPosTicks.Y -= this.shiftReadoutTicks.Y;
                    this.MandrelZeroPosTicks.Y -= (int)(this.shiftJob.Y / this.TickStepY);
                }
            }

            if (xyz==3 || !SurveyMaths.iszero(zedShift))
            {
                this.MandrelTargetPointZ += zedShift;
                if (!absolute)
                {
                    this.MandrelExpectedPosTicksZ += (int)(zedShift / TickStepZ);
                }
                else
                {
                    //g4: this compatible to new mandrel x arm pos
                    this.MandrelZeroPosTicksZ -= (int)(zedShift / TickStepZ * (invZ ? -1.0 : 1.0));
                }
            }
            this.MandrelUnLock();
        }

        //Setzt das Ziel dorthin ab, wo es die Drehbank verlaeuft, wenn in Pan-Zustand (gedreht oder empfohlen). abs wird nicht beachtet.
        public PointF3D SetMandrelTargetPoint(float ticksE, float ticksN, float ticksZ, bool absolute, bool invX, bool invY, bool invZ)
        {

            //Dies ist nur beim ersten Start relevant, der Drehbankstart wird aus den gespeicherten MandrelTicks geholt.
            if (MandrelZeroPosTicks_ResetNow)
                this.SetStartPosTicks(ticksE, ticksN, ticksZ);

            this.MandrelLock();

            // The world delta comes from the tick change since the last call, so the target point
            // follows the encoder without being recomputed from the zero position.
            PointF3D deltaWorld = new PointF3D(
                (float)(ticksE - this.MandrelExpectedPosTicks.X) * this.TickStepX,
                (float)(ticksN - this.MandrelExpectedPosTicks.Y) * this.TickStepY,
                (float)(ticksZ - this.MandrelExpectedPosTicksZ) * this.TickStepZ)
                ;

            if (!SurveyMaths.iszero(deltaWorld.X))
            {
                this.MandrelTargetPoint.X += deltaWorld.X;

                // A NaN result, for instance from a NaN tick input, resets that axis and its
                // returned delta to 0 so one bad reading does not stick.
                if (double.IsNaN(this.MandrelTargetPoint.X))
                {
                    this.MandrelTargetPoint.X = deltaWorld.X = 0;
                }
            }

            if (!SurveyMaths.iszero(deltaWorld.Y))
            {
                this.MandrelTargetPoint.Y += deltaWorld.Y;

                if (double.IsNaN(this.MandrelTargetPoint.Y))
                {
                    this.MandrelTargetPoint.Y = deltaWorld.Y = 0;
                }
            }

            if (!SurveyMaths.iszero(deltaWorld.Z))
            {
                this.MandrelTargetPointZ += deltaWorld.Z;

                if (double.IsNaN(this.MandrelTargetPointZ))
                {
                    this.MandrelTargetPointZ = deltaWorld.Z = 0;
                }
            }

            // The new ticks are stored even when a delta was below the iszero threshold, so tiny
            // movements are dropped instead of building up.
            this.MandrelExpectedPosTicks.X = (int)ticksE;
            this.MandrelExpectedPosTicks.Y = (int)ticksN;
            this.MandrelExpectedPosTicksZ = (int)ticksZ;

            this.MandrelUnLock();
            return deltaWorld;
        }

        public void ResetMandrelReferencePoint(double worldeast, double worldnorth, double worldzed, bool resetX, bool resetY, bool resetZ, bool absolute)
        {
            if (resetX)
            {
                // The target gets the given world value and the zero moves to the current ticks,
                // so later motion counts from here; absolute is not used. No lock is taken here,
                // unlike the other setters.
                this.MandrelTargetPoint.X = worldeast;
                this.MandrelZeroPosTicks.X = this.MandrelExpectedPosTicks.X;
            }

            if (resetY)
            {
                this.MandrelTargetPoint.Y = worldnorth;
                this.MandrelZeroPosTicks.Y = this.MandrelExpectedPosTicks.Y;
            }

            if(resetZ)
            {
                this.MandrelTargetPointZ = worldzed;
                this.MandrelZeroPosTicksZ = this.MandrelExpectedPosTicksZ;
            }                
        }

        public void ResetMandrelZeroPos()
        {
            MandrelLock();
            //for SetMandrelTargetPointRelative position readout
            this.MandrelZeroPosTicks.X = this.MandrelZeroPosTicks.X - this.MandrelExpectedPosTicks.X;
            this.MandrelZeroPosTicks.Y = this.MandrelZeroPosTicks.Y - this.MandrelExpectedPosTicks.Y;
            this.MandrelZeroPosTicksZ -= this.MandrelExpectedPosTicksZ;
            this.MandrelExpectedPosTicks.X = 0;
            this.MandrelExpectedPosTicks.Y = 0;
            this.MandrelExpectedPosTicksZ = 0;
            MandrelUnLock();
        }

        private void MandrelLock()
        {
            //in diesem DGS code turns out to be bottle neck! - the wait for the lock is therefore limited.
            int loopcount = 0;
            //wait for the haltcounter to be 0, but then set it to immediately to 1
            //If the lock was released, it is => 0 and thus my callup can pass.
            while (Interlocked.Exchange(ref this.haltCounter, 1) != 0)
            {
                Thread.Sleep(10);
                loopcount++;
                //give up waiting after about 200 ms
                if (loopcount > 20)
                    break;
            }
        }

        private void MandrelUnLock()
        {
            Interlocked.Exchange(ref this.haltCounter, 0);
        }

        //used for clipping
        public float GetTickStepY()
        {
            return this.TickStepY;
        }


    }

}
