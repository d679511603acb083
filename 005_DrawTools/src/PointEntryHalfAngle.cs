/*
 * Computes the next vertex of a path offset to one side of three points that meet at a corner, and
 * records it as a line or an arc from the previous vertex. Callers load the points and arc centres
 * into fpt and cpt and set a one-sided offset with SetOffset. They then call
 * CreateHalfAngleEntityStep1 to compute newte/newtn, and afterwards CreateHalfAngleEntityStep2
 * with the number given to that new point. Step1 also decides whether the segment is a line or an
 * arc. Step2 reads that choice, draws from the previous vertex and stores the new vertex in the
 * per-side last* arrays, which GetCoordDetails can copy over from another instance.
 */
using System;

using JaltaRa;
using CommonSettings;
using File_MCD;

namespace DrawTools
{
    public class PointEntryHalfAngle : DrawTools.NewEntityBase
    {
        /// <summary>
        /// Previous vertex per slot, indexed by Tool.LEFT, Tool.RIGHT and Tool.CENTRE. A number of
        /// 0 means there is no previous vertex yet, and uint.MaxValue marks a start vertex computed
        /// by the worker that has no point number, from which Step2 draws nothing.
        /// </summary>
        protected uint[] lastPointNos = new uint[3];
        protected double[] lastEasts = new double[3];
        protected double[] lastNorths = new double[3];

        // Input Points...........
        public PointW[] fpt = { new PointW(), new PointW(), new PointW() };    //input
        /// <summary>
        /// cpt[1] is the centre of the arc into the corner (read when type1 is an arc) and cpt[2]
        /// the centre of the arc out of it (read when type2 is an arc); cpt[0] is not read here.
        /// </summary>
        public PointW[] cpt = { new PointW(), new PointW(), new PointW() };    //input/output

        /// <summary>
        /// Entries 0 to 2 are filled by SetPointDetails for fpt, and entry 4 is used by Step2 as
        /// the point number of the arc centre; the others are not read here.
        /// </summary>
        public uint[] ptnos = new uint[6];
        /// <summary>
        /// Type of the segment into the corner (type1) and out of it (type2). Each is compared with
        /// Tool.LINE and Tool.CCW, and any other value is handled as an arc turning the opposite
        /// way to CCW.
        /// </summary>
        public char type1 = '1', type2 = '1';
        /// <summary>
        /// Set by the worker to tell Step2 whether to emit a line or an arc; when both are false
        /// Step2 does nothing and returns false.
        /// </summary>
        protected bool createLine = false, createArc = false;
        /// <summary>
        /// Indexed by Tool.LEFT and Tool.RIGHT; SetOffset keeps only one side non-zero and stores
        /// it as a magnitude.
        /// </summary>
        public double[] offsets = new double[2]; // first 0, 2 different sided offsets

        /// <summary>
        /// Passed on to CalculateHeight for the active side.
        /// </summary>
        public float[] deltas = new float[2];
        public bool[] deltasValid = new bool[2];

        /// <summary>
        /// Records whether the value given to SetOffset for that side was negative.
        /// </summary>
        public bool[] offsetsMinus = new bool[2];

        // Output Points...........
        public double newte, newtn;

        /// <summary>
        /// Entity made by the last Step2 call that drew something; left unchanged when nothing was
        /// drawn.
        /// </summary>
        public Entity LastEntity = null;

        /// <summary>
        /// Side chosen by the last worker run; it is Tool.RIGHT when neither offset is non-zero.
        /// </summary>
        protected int currentSideIndex;

        public PointEntryHalfAngle(CurrentSettings set) : base(set)
        {
            this.Clear();
        }

        public PointEntryHalfAngle(NewEntityBase data) : base(data)
        {
            this.Clear();
        }

        public PointEntryHalfAngle(CurrentSettings set, string[] data, string dftcode, object tool) : base(set, data, dftcode, tool)
        {
            this.Clear();
        }

        /// <summary>
        /// Resets the types, the offsets and the carried-over previous vertices; points, point
        /// numbers, deltas and the create flags keep their values.
        /// </summary>
        public void Clear()
        {
            this.type1 = '1';
            this.type2 = '1';
            this.offsets[0] = 0.0;
            this.offsets[1] = 0.0;
            this.offsetsMinus[0] = false;
            this.offsetsMinus[1] = false;

            for (int i = 0; i < this.lastPointNos.Length; i++)
            {
                this.lastPointNos[i] = 0;
            }

            for (int i = 0; i < this.lastEasts.Length; i++)
            {
                this.lastEasts[i] = 0;
            }

            for (int i = 0; i < this.lastNorths.Length; i++)
            {
                this.lastNorths[i] = 0;
            }
        }

        /// <summary>
        /// Clears both sides, then stores the absolute value on the given side. Example:
        /// SetOffset(Tool.RIGHT, -2.5) leaves offsets[Tool.RIGHT] = 2.5 with
        /// offsetsMinus[Tool.RIGHT] true and the other side at 0. A value such as -0.00005 is above
        /// the -0.0001 threshold, so it is stored as 0.00005 without the minus flag.
        /// </summary>
        public void SetOffset(int side, double value)
        {
            this.offsets[0] = 0.0;
            this.offsets[1] = 0.0;
            this.offsetsMinus[0] = false;
            this.offsetsMinus[1] = false;

            if (value < -0.0001)
            {
                this.offsetsMinus[side] = true;
            }
            this.offsets[side] = Math.Abs(value);
            
        }

        /// <summary>
        /// Copies only the first two entries of each array, so each must hold at least two
        /// elements.
        /// </summary>
        public void SetOffset(int side, double value, float[] deltasIn, bool[] deltasValidIn)
        {
            this.SetOffset(side, value);

            this.deltas[0] = deltasIn[0];
            this.deltas[1] = deltasIn[1];
            this.deltasValid[0] = deltasValidIn[0];
            this.deltasValid[1] = deltasValidIn[1];
        }

        /// <summary>
        /// Loads the first three clicked point numbers from the drawing's point file into fpt and
        /// ptnos[0..2]. It returns false on the first number that is not found, by which time
        /// earlier entries are already overwritten.
        /// </summary>
        public bool SetPointDetails(DrawAreaControl drawArea, uint[] clickPoints)
        {
            for (int i = 0; i < 3; ++i)
            {
                File_MCD.MCfilept fp = drawArea.mcd.GetFilePoint(clickPoints[i]);
                if (fp != null)
                {
                    this.fpt[i].Copy(fp.east, fp.north);
                    this.ptnos[i] = fp.ptno;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Takes over the previous-vertex state of another instance so that this one continues from
        /// its vertices; the other arrays must be at least as long.
        /// </summary>
        public void GetCoordDetails(PointEntryHalfAngle data)
        {
            for (int i = 0; i < this.lastPointNos.Length; i++)
            {
                this.lastPointNos[i] = data.lastPointNos[i];
            }

            for (int i = 0; i < this.lastEasts.Length; i++)
            {
                this.lastEasts[i] = data.lastEasts[i];
            }

            for (int i = 0; i < this.lastNorths.Length; i++)
            {
                this.lastNorths[i] = data.lastNorths[i];
            }
        }

        /// <summary>
        /// The worker returns true whenever it finishes, so a second pass runs only when an
        /// intersection failed. By then the worker has switched the failing type to Tool.LINE, so
        /// the retry takes the LINE LINE branch. arcFail stays true after the retry, so Step2 marks
        /// the node as bad, and a start vertex seeded in the first pass is already flagged
        /// uint.MaxValue and is not seeded again.
        /// </summary>
        public bool CreateHalfAngleEntityStep1(DrawAreaControl drawArea, DrawPath pathData, ref bool arcFail)
        {
            bool retVal = false;
            arcFail = false;

            retVal = this.CreateHalfAngleEntityWorker(drawArea, pathData, ref arcFail);

            if (retVal && arcFail)
            {
                retVal = this.CreateHalfAngleEntityWorker(drawArea, pathData, ref arcFail);
            }

            return retVal;
        }

        private bool CreateHalfAngleEntityWorker(DrawAreaControl drawArea, DrawPath pathData, ref bool arcFail)
        {
            double angleoffangle = 0, ofsangle = 0;
            bool left = false, right = false;
            int outer1index = 0, outer2index = 0, toppt = 0;

            // A side counts as active when its offset is non-zero; having both sides active
            // throws.
            left = !SurveyMaths.iszero(this.offsets[Tool.LEFT]);
            right = !SurveyMaths.iszero(this.offsets[Tool.RIGHT]);
            if (left && right)
            {
                throw new Exception("Don't call this with offsets on both sides: CreateHalfAngleEntity()");
            }

            this.currentSideIndex = left ? Tool.LEFT : Tool.RIGHT;

            newte = 0;
            newtn = 0;
            double angle1 = 0, distanceoffset = 0;
            double inter1left = 0, inter1left2 = 0, inter1right = 0, inter1right2 = 0, distoffdest = 0;
            double angle2 = 0;

            // The corner is fpt[1], between fpt[0] and fpt[2].
            outer1index = 0;
            toppt = 1;
            outer2index = 2;

            this.createLine = false;
            this.createArc = false;

            // The result starts at the corner; the branches below and the final offset step move
            // it from here.
            newte = fpt[toppt].e;
            newtn = fpt[toppt].n;

            if (this.type1 == Tool.LINE && this.type2 == Tool.LINE)
            {
                this.createLine = true;
                // The first out value of polar is a direction and the second a length: angle2 is
                // the direction of the leg into the corner and angle1 that of the leg out of it.
                SurveyMaths.polar(fpt[toppt].e - fpt[outer1index].e, fpt[toppt].n - fpt[outer1index].n, ref angle2, ref distanceoffset);
                SurveyMaths.polar(fpt[outer2index].e - fpt[toppt].e, fpt[outer2index].n - fpt[toppt].n, ref angle1, ref distanceoffset); //calc distance

                // r1 is the mean of the two leg directions, so r1 + 90 is the direction in which
                // the corner is offset, and cos(r1 - angle2) is the cosine of half the turn.
                // Example: angle2 = 0 and angle1 = 90 give r1 = 45, an offset direction from 135
                // and ofsangle = cos 45° ≈ 0.707, both used by CalculateOffsetPoint below.
                double r1 = angle2 / 2 + angle1 / 2;
                angleoffangle = SurveyMaths.degrees(r1 + 90);

                ofsangle = Math.Cos(SurveyMaths.degtorad(r1 - angle2));
            }
            else
            {
                // calculate angle between input points
                SurveyMaths.polar(fpt[toppt].e - fpt[outer1index].e, fpt[toppt].n - fpt[outer1index].n, ref angle2, ref distanceoffset);
                
                // When the active side has no previous vertex, one is seeded beside fpt[0],
                // perpendicular to the incoming leg at the offset distance (negated for the left
                // side). It is marked uint.MaxValue so that Step2 stores over it without drawing,
                // while the LINE ARC case uses it as a point on the offset line.
                if ((this.lastPointNos[Tool.LEFT] == 0 && left) || (this.lastPointNos[Tool.RIGHT] == 0 && right))
                {
                    double x = 0, y = 0;

                    double tempangle = SurveyMaths.degrees(angle2 + 90.0);

                    if (this.lastPointNos[Tool.LEFT] == 0 && left)
                    {
                        SurveyMaths.coord(tempangle, this.offsets[Tool.LEFT] * -1.0, ref x, ref y);

                        this.lastPointNos[Tool.LEFT] = uint.MaxValue;
                        this.lastEasts[Tool.LEFT] = x + fpt[outer1index].e;
                        this.lastNorths[Tool.LEFT] = y + fpt[outer1index].n;
                    }

                    if (this.lastPointNos[Tool.RIGHT] == 0 && right)
                    {
                        SurveyMaths.coord(tempangle, this.offsets[Tool.RIGHT], ref x, ref y);

                        this.lastPointNos[Tool.RIGHT] = uint.MaxValue;
                        this.lastEasts[Tool.RIGHT] = x + fpt[outer1index].e;
                        this.lastNorths[Tool.RIGHT] = y + fpt[outer1index].n;
                    }
                }

                // The offset incoming line is intersected with the second arc, whose radius is
                // changed by the offset.
                if (this.type1 == Tool.LINE && this.type2 != Tool.LINE) // LINE ARC
                {
                    double arcEast = 0, arcNorth = 0;
                    this.createLine = true;
                    int otherSide = 0;
                    double angle3 = 0;

                    // otherSide holds the index of the active side.
                    otherSide = left ? Tool.LEFT : Tool.RIGHT;
                    // Here distoffdest receives the direction from cpt[2] to the corner and angle3
                    // the radius. The offset is added to or subtracted from the radius by side and
                    // arc direction; for example, left of a CCW arc with radius 50 and offset 2
                    // gives 48.
                    SurveyMaths.polar(fpt[toppt].e - cpt[2].e, fpt[toppt].n - cpt[2].n, ref distoffdest, ref angle3);

                    if (left)
                    {
                        angle3 += this.offsets[otherSide] * (this.type2 == Tool.CCW ? -1.0 : 1.0);
                    }
                    else
                    {
                        angle3 += this.offsets[otherSide] * (this.type2 == Tool.CCW ? 1.0 : -1.0);
                    }

                    // Provisional result: the point on the offset arc in the corner's direction
                    // from the centre.
                    SurveyMaths.coord(distoffdest, angle3, ref arcEast, ref arcNorth);

                    this.newte = arcEast = arcEast + cpt[2].e;
                    this.newtn = arcNorth = arcNorth + cpt[2].n;

                    // find line arc intersection
                    if (SurveyMaths.arc_line_intersects(angle2, angle3, cpt[2].e, cpt[2].n,
                                    lastEasts[otherSide], lastNorths[otherSide],
                                    ref inter1left, ref inter1left2, ref inter1right, ref inter1right2) == 1)
                    {
                      // Of the two line–arc intersections, the one nearer the corner is taken.
                      SurveyMaths.FindClosestPoint(fpt[toppt],
                            new PointW(inter1left, inter1left2), new PointW(inter1right, inter1right2), ref newte, ref newtn);
                    }
                    else
                    {
                        // No usable intersection: the second segment becomes a line so that
                        // Step1's retry runs the LINE LINE case.
                        arcFail = true;
                        this.type2 = Tool.LINE;
                    }
                }
                else if (this.type1 != Tool.LINE && this.type2 == Tool.LINE) // ARC LINE
                {
                    // The first arc, offset in radius, is intersected with the outgoing line,
                    // offset sideways.
                    this.createArc = true;

                    double ang1 = 0;
                    // ang1 receives the radius from cpt[1] to the corner, and distoffdest the
                    // direction.
                    SurveyMaths.polar(fpt[toppt].e - cpt[1].e, fpt[toppt].n - cpt[1].n, ref distoffdest, ref ang1);

                    // angle2 is overwritten with the direction of the outgoing leg, which the
                    // offset line follows.
                    SurveyMaths.polar(fpt[outer2index].e - fpt[toppt].e, fpt[outer2index].n - fpt[toppt].n, ref angle2, ref distanceoffset);

                    double outangle = SurveyMaths.degrees(angle2 + 90.0);
                    double temp1 = 0;
                    double temp2 = 0;

                    if (left)
                    {
                        // offset arc
                        ang1 += this.offsets[Tool.LEFT] * (this.type1 == Tool.CCW ? -1.0 : 1.0);
                        // offset line
                        SurveyMaths.coord(outangle, this.offsets[Tool.LEFT] * -1.0, ref temp1, ref temp2);
                    }
                    else if (right)
                    {
                        // offset arc
                        ang1 += this.offsets[Tool.RIGHT] * (this.type1 == Tool.CCW ? 1.0 : -1.0);
                        // offset line
                        SurveyMaths.coord(outangle, this.offsets[Tool.RIGHT], ref temp1, ref temp2);
                    }

                    // temp1/temp2 is the corner moved sideways onto the offset line; it is the
                    // line's base point for the intersection and the provisional result.
                    newte = temp1 = temp1 + fpt[toppt].e;
                    newtn = temp2 = temp2 + fpt[toppt].n;

                    // An offset radius within 0.005 of zero leaves nothing to intersect, so both
                    // flags are cleared and Step2 will return false.
                    if (SurveyMaths.isequal(ang1, 0, 0.005))
                        this.createArc = this.createLine = false;
                    else
                    {
                        if (SurveyMaths.arc_line_intersects(angle2, ang1, cpt[1].e, cpt[1].n, temp1, temp2,
                            ref inter1left, ref inter1left2, ref inter1right, ref inter1right2) == 1)
                        {
                            SurveyMaths.FindClosestPoint(fpt[toppt],
                                new PointW(inter1left, inter1left2), new PointW(inter1right, inter1right2), ref newte, ref newtn);
                        }
                        else
                        {
                            // The first segment becomes a line so that the retry runs the LINE
                            // LINE case.
                            arcFail = true;
                            this.type1 = Tool.LINE;
                        }
                    }
                }
                else if (this.type1 != Tool.LINE && this.type2 != Tool.LINE) // ARC ARC
                {
                    // Both arcs are offset in radius and intersected with each other.
                    this.createArc = true;

                    double ang1 = 0, ang2 = 0;
                    // ang1 and ang2 receive the radii of the two arcs, measured to the corner and
                    // to fpt[2].
                    SurveyMaths.polar(fpt[toppt].e - cpt[1].e, fpt[toppt].n - cpt[1].n, ref distoffdest, ref ang1);
                    SurveyMaths.polar(fpt[outer2index].e - cpt[2].e, fpt[outer2index].n - cpt[2].n, ref distoffdest, ref ang2);

                    if (left)
                    {
                        ang1 += this.offsets[Tool.LEFT] * (this.type1 == Tool.CCW ? -1.0 : 1.0);
                        ang2 += this.offsets[Tool.LEFT] * (this.type2 == Tool.CCW ? -1.0 : 1.0);
                    }
                    else if (right)
                    {
                        ang1 += this.offsets[Tool.RIGHT] * (this.type1 == Tool.CCW ? 1.0 : -1.0);
                        ang2 += this.offsets[Tool.RIGHT] * (this.type2 == Tool.CCW ? 1.0 : -1.0);
                    }

                    // When this call returns 2, the result is the point on the first offset arc in
                    // the corner's direction from cpt[1].
                    int tp = SurveyMaths.arcs_intersect(ang2, ang1, cpt[1].e, cpt[1].n, cpt[2].e, cpt[2].n, ref inter1left, ref inter1left2);
                    if (tp == 2)
                    {
                        double temp1 = 0, temp2 = 0, temp3 = 0;

                        SurveyMaths.polar(fpt[toppt].e - cpt[1].e, fpt[toppt].n - cpt[1].n, ref distoffdest, ref temp1);
                        SurveyMaths.coord(distoffdest, ang1, ref temp2, ref temp3);
                        newte = cpt[1].e + temp2;
                        newtn = cpt[1].n + temp3;
                    }
                    else
                    {
                        // Otherwise the arcs are intersected in reverse order. A result of 0 gives
                        // the same point through traverse from cpt[1]; any other result picks,
                        // from the two calls' outputs, the point nearer the corner.
                        if (SurveyMaths.arcs_intersect(ang1, ang2, cpt[2].e, cpt[2].n, cpt[1].e, cpt[1].n,
                                    ref inter1right, ref inter1right2) == 0)
                        {
                            double angle5 = 0;

                            newte = cpt[1].e;
                            newtn = cpt[1].n;

                            SurveyMaths.polar(fpt[toppt].e - cpt[1].e, fpt[toppt].n - cpt[1].n, ref distoffdest, ref angle5);
                            SurveyMaths.traverse(distoffdest, ang1, ref newte, ref newtn);
                        }
                        else
                        {
                            SurveyMaths.FindClosestPoint(fpt[toppt],
                                new PointW(inter1left, inter1left2), new PointW(inter1right, inter1right2), ref newte, ref newtn);
                        }
                    }
                }
            }

            // When the outgoing segment is a line, the result is moved by the active offset, with
            // location -1 for left and +1 for right, using the direction and cosine from the LINE
            // LINE branch.
            if (this.createLine)
            {
                double location = left ? -1 : 1;

                if (this.type2 == Tool.LINE)
                {
                    SurveyMaths.CalculateOffsetPoint(angleoffangle, this.offsets[this.currentSideIndex], location, 1.0, ofsangle, ref newte, ref newtn);
                }

                // The height is computed for the corner's point number unless the base class flag
                // skips it.
                if (!this.ArcCentrePointOrSkipHeight)
                {
                    this.CalculateHeight(drawArea, this.ptnos[toppt], this.offsets[this.currentSideIndex], this.deltas[this.currentSideIndex]);
                }
            }
            else if (this.createArc && !this.ArcCentrePointOrSkipHeight)
            {
                this.CalculateHeight(drawArea, this.ptnos[toppt], this.offsets[this.currentSideIndex], this.deltas[this.currentSideIndex]);
            }

            return true;
        }


        /// <summary>
        /// Must follow Step1, whose flags, side and newte/newtn it reads; newtptno is the number
        /// given to the new vertex. A segment is recorded only when the side has a real previous
        /// vertex (not 0 and not uint.MaxValue), but the new vertex always becomes the side's
        /// previous vertex.
        /// </summary>
        public bool CreateHalfAngleEntityStep2(DrawAreaControl drawArea, DrawPath pathData, uint newtptno, bool arcFail)
        {
            if (this.createLine)
            {
                if ((this.lastPointNos[this.currentSideIndex] != 0) && (this.lastPointNos[this.currentSideIndex] != uint.MaxValue))
                {
                    if (pathData != null)
                    {
                        // An empty path first gets the previous vertex so that the segment has its
                        // start.
                        if (pathData.Count == 0)
                        {
                            pathData.AddPathCoordinate(this.lastPointNos[this.currentSideIndex], lastEasts[this.currentSideIndex], lastNorths[this.currentSideIndex]);
                        }

                        pathData.AddPathCoordinate(newtptno, newte, newtn);
                        // Marks the node when Step1 fell back from an arc to a line.
                        if (arcFail)
                        {
                            pathData.SetBadNode();
                        }
                    }

                    if (this.CreateDrawEntities)
                    {
                        DrawLine newline = new DrawLine(drawArea, lastEasts[this.currentSideIndex], lastNorths[this.currentSideIndex], this.newte, this.newtn);
                        this.LastEntity = GeometryTools.CreateNewUniqueLine(newline, this.lastPointNos[this.currentSideIndex], newtptno, true, this.IsDGS);
                    }
                }

                lastPointNos[this.currentSideIndex] = newtptno;
                lastEasts[this.currentSideIndex] = this.newte;
                lastNorths[this.currentSideIndex] = this.newtn;

                return true;
            }
            else if (this.createArc)
            {
                // The arc uses cpt[1] as its centre and ptnos[4] as the centre's point number.
                PointW centre = this.cpt[1];
                uint centreptno = this.ptnos[4];

                if ((this.lastPointNos[this.currentSideIndex] != 0) && (this.lastPointNos[this.currentSideIndex] != uint.MaxValue))
                {
                    // -----------------------------------------------
                    if (pathData != null)
                    {
                        if (pathData.Count == 0)
                        {
                            pathData.AddPathCoordinate(this.lastPointNos[this.currentSideIndex], lastEasts[this.currentSideIndex], lastNorths[this.currentSideIndex]);
                        }

                        // next is arc
                        pathData.AddArc(newtptno, centreptno, this.type1.ToString(), this.newte, this.newtn, centre.e, centre.n);
                    }

                    // -----------------------------------------------
                    if (this.CreateDrawEntities)
                    {
                        Draw2PointArc newarc = null;

                        // Entities are always created as CCW, so for other arcs the end points are
                        // swapped and the same arc runs from the new vertex back to the previous
                        // one.
                        if (this.type1 == Tool.CCW)
                        {
                            newarc = new Draw2PointArc(drawArea, lastEasts[this.currentSideIndex], lastNorths[this.currentSideIndex], this.newte, this.newtn, centre.e, centre.n);
                            this.LastEntity = GeometryTools.CreateNewUniqueLine(newarc, 
                                this.lastPointNos[this.currentSideIndex], newtptno, centreptno, 0, Tool.CCW, true, this.IsDGS);
                        }
                        else
                        {
                            newarc = new Draw2PointArc(drawArea, this.newte, this.newtn, lastEasts[this.currentSideIndex], lastNorths[this.currentSideIndex], centre.e, centre.n);
                            this.LastEntity = GeometryTools.CreateNewUniqueLine(newarc, 
                                newtptno, this.lastPointNos[this.currentSideIndex], centreptno, 0, Tool.CCW, true, this.IsDGS);
                        }
                    }
                }

                lastPointNos[this.currentSideIndex] = newtptno;
                lastEasts[this.currentSideIndex] = this.newte;
                lastNorths[this.currentSideIndex] = this.newtn;

                // The centre is kept in the Tool.CENTRE slot as well.
                lastPointNos[Tool.CENTRE] = centreptno;
                lastEasts[Tool.CENTRE] = centre.e;
                lastNorths[Tool.CENTRE] = centre.n;

                return true;
            }

            // Reached when Step1 chose neither a line nor an arc.
            return false;
        }
    }
}
