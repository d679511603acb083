/*
 * Draws a multi-vertex entity, either as straight segments with an optional closing segment or as
 * a Bezier spline through its vertices, and can fill the polygon the vertices enclose. Vertices
 * live in the inherited Points list, and each vertex is also a grab handle. Handle moves and
 * translations go to the base class, then mark the entity dirty and invalidate it.
 * PerpendicularOffset builds this polyline's vertices as an offset copy of another entity's
 * points.
 */
using System;
using JaltaRa;
using Base;
using Base.Drawing;

namespace DrawTools
{
	public class DrawPolyline:DrawLine
	{
		/// <summary>
		/// Adds the last-to-first segment in straight-line mode only; the spline path ignores it.
		/// </summary>
		private bool closed=false;

		private bool filled=false;
		private bool smooth=false;

		/// <summary>
		/// When false, straight-line mode draws no outline, so only the fill, if any, appears.
		/// </summary>
		private bool drawFrame = true;
		private Base.Drawing.Color fillColor=Base.Drawing.Color.Blue;

		public override Entity Clone()
		{
			// Flags go through the constructor; the points are copied by the base CopyTo, and the
			// fill color is copied separately.
			DrawPolyline e=new DrawPolyline(dac,closed,drawFrame,filled,smooth);
			CopyTo(e);
			e.fillColor=fillColor;
			return(e);
		}

		public DrawPolyline(DrawAreaControl drawarea)
		{
			Settings(drawarea);
		}

		public DrawPolyline(DrawAreaControl drawarea,bool closed,bool drawframe,bool filled,bool smooth):this(drawarea)
		{
			this.closed=closed;
			this.drawFrame=drawframe;
			this.filled=filled;
			this.smooth=smooth;

		}

		public DrawPolyline(DrawAreaControl drawarea,PointD from,PointD to,
			bool closed,bool drawframe,bool filled,bool smooth):this(drawarea)
		{
			this.closed=closed;
			this.drawFrame = drawframe;
			this.filled=filled;
			this.smooth=smooth;
			// Both endpoints are copied, so later edits to from or to do not move this line.
			AddPoint(0,new PointD(from));
			AddPoint(1,new PointD(to));
			base.Invalidate();
		}

		public override void Draw(GraphicsObject g, DrawControlManager dcm,int pen,bool BitmapNotScreen)
		{
			try
			{
				PointD[] pointsArray=Points.ToArray();

				int maxPoint=pointsArray.Length-1;
				// Needs at least two vertices; with zero or one, nothing is drawn, filled or
				// caught.
				if(maxPoint>0)
				{
					if(smooth)
					{
						// The spline is fitted in integer screen or bitmap pixels, so each vertex
						// is converted and truncated first.
						PointD[] dummyScreen=new PointD[Points.Count];
						int j=0;
						foreach(PointD pt in pointsArray)
						{
							PointI screenPt=dcm.WorldToScreenOrBitmap(pt.X,pt.Y,BitmapNotScreen);
							dummyScreen[j]=new PointD((long)screenPt.X,(long)screenPt.Y);
							j++;
						}
						PointD[] firstControlPoints;
						PointD[] secondControlPoints;
						BezierSpline.GetCurveControlPoints(dummyScreen,out firstControlPoints, out secondControlPoints);
						
						// There is one control-point pair per gap between vertices, so 4 vertices
						// give 3 Bezier pieces, from dummyScreen[i] to dummyScreen[i+1].
						maxPoint=firstControlPoints.Length;
						for(int i=0;i<maxPoint;i++)
						{
							DrawingToolsEx.DrawBezier(g,pen,dummyScreen[i],firstControlPoints[i],secondControlPoints[i],dummyScreen[i+1]);
						}
					}
					
					else
					{
						if(drawFrame)
						{
							for(int i=0;i<maxPoint;i++)
							{
								DrawingToolsEx.DrawLineWorker(g, dcm, pen, 
									pointsArray[i], pointsArray[i + 1],BitmapNotScreen);
							}
							
							// With 4 vertices, maxPoint is 3: segments 0-1, 1-2 and 2-3 are drawn
							// above, then 3-0 closes the ring here.
							if (closed)
							{
								DrawingToolsEx.DrawLineWorker(g, dcm, pen, 
									Points[0], Points[maxPoint],BitmapNotScreen);
							}
						}
					}
					
					if(!filled || pointsArray.Length ==0)
					{
						return;
					}
					// One slot longer than the vertex list, because the first vertex is repeated
					// at the end to close the ring; 4 vertices give 5 fill points.
					PointF[] pts=new PointF[pointsArray.Length+1];
					int k=0;
					k=0;
					for(;k<pointsArray.Length;k++)
					{
						pts[k]=dcm.WorldToScreenOrBitmapF2(pointsArray[k].X,pointsArray[k].Y,BitmapNotScreen,false);
					}
					pts[k]=dcm.WorldToScreenOrBitmapF2(pointsArray[0].X,pointsArray[0].Y,BitmapNotScreen,false);
					DrawingToolsEx.FillPolygon(g, this.fillColor, pts);
				}
			}
			catch
			{				
				// Any drawing exception is swallowed; only an entity whose LayerID is -1 is also
				// hidden and deleted.
				if(this.LayerID==-1)
				{
					this.Visible=false;
					this.Delete();
				}
			}

		}
		public override void SetFillColor(int[] rgb)
		{
			// Needs at least three entries, read as red, green and blue.
			fillColor=Base.Drawing.Color.FromArgb(rgb[0],rgb[1],rgb[2]);
		}

		public override int HandleCount
		{ 
			get
			{
				return Points.Count;
			}
		}

		public override PointD GetHandleD(int handleNumber)
		{
			// Handle are numbered 1..n.
			if (handleNumber < 1) handleNumber = 1;
			// Clamps out-of-range numbers to the first or last vertex: with 4 points, 0 gives
			// vertex 0 and 9 gives vertex 3. At least one point is needed.
			if (handleNumber > Points.Count) handleNumber = Points.Count;
			return Points[handleNumber-1];
		}

		public override Cursor GetHandleCursor(int handleNumber)
		{
			// Return the cursor shape. 
 			return Platform.GetCursor(CursorType.Arrow);
		}

		public override void MoveHandleTo(PointD point, int handleNumber)
		{
			if (handleNumber < 1) handleNumber = 1;
			if (handleNumber > Points.Count) handleNumber = Points.Count;
			base.MoveHandleTo(point, handleNumber);
			this.Dirty=true;
			base.Invalidate();
		}

		public override void Move(double deltaX, double deltaY)
		{
			base.Move(deltaX,deltaY);
			this.Dirty=true;
			base.Invalidate();
		}

		public override double GetLength()
		{
			// Sums previous.Length(pt) over consecutive pairs only, so no closing segment is
			// counted even when closed; zero or one point gives 0.
			double length=0.0;
			PointD previous=null;
			int index=0;
			foreach(PointD pt in Points)
			{
				if(index==0)
				{
					previous=pt;
				}
				else
				{
					length+=previous.Length(pt);
					previous=pt;
				}
				index++;
			}
			return length;
		}

		public override void PerpendicularOffset(Entity fromEntity,double offset)
		{
			// Sliding window over three consecutive source points; it advances only from i == 2
			// onward, so its middle entry is the vertex being offset.
			int[] pointIndex=new int[]{0,1,2};
			double ang1=0.0;
			double ang2=0.0;
			double ang3=0.0;
			double ar=0.0;
			double angR=0.0;
			PointD tempPt=new PointD();
			
			PointD[] entities=fromEntity.GetAllPoints();
			int numberOfPoints=entities.Length;
			int max=entities.Length-1;

			for(int i=0;i<numberOfPoints;i++)
			{
				if(i!=0)
				{
					
					// The first vertex is moved offset units at right angles to the first segment,
					// measured as ang1 + 90 degrees.
					if(i==1)//segment
					{
						SurveyMaths.polar(entities[pointIndex[0]],entities[pointIndex[1]],ref ang1,ref ar);
						tempPt.Copy(entities[pointIndex[0]]);
						angR=SurveyMaths.degrees(ang1+90.0);
						SurveyMaths.traverse(angR,offset,tempPt);
						AddPoint(pointIndex[0],tempPt);
					}
					else
					{
						SurveyMaths.polar(entities[pointIndex[0]],entities[pointIndex[1]],ref ang1,ref ar);
						SurveyMaths.polar(entities[pointIndex[1]],entities[pointIndex[2]],ref ang2,ref ar);
						tempPt.Copy(entities[pointIndex[1]]);
	
						// Moves along the bisector of the incoming and outgoing directions, with
						// the distance scaled by 1/cos(half the turn), so the new vertex lies
						// offset units from both neighbouring segments.
						double angD=(ang1/2+ang2/2);
						double angDiff=ang1;

						angR=SurveyMaths.degrees(angD+90.0);
						ar=Math.Cos(SurveyMaths.degtorad(angD-angDiff));					
						ar=offset/ar;
                        // A sharp turn makes the cosine tend to zero and the distance very large;
                        // this stops the offset there, leaving only the vertices added so far.
                        if(ar>999999)
                        {
                            return;
                        }
						SurveyMaths.traverse(angR,ar,tempPt);
						AddPoint(pointIndex[1],tempPt);
					}
				}
				// For 4 source points: i=1 adds vertex 0, i=2 adds vertex 1, and i=3 adds vertex 2
				// and then, here, the end vertex 3 off the last segment.
				if(i==max)
				{
					// With only two source points, the end vertex is offset from the single
					// segment's angle, since there is no third point.
					if(max==1)//segment
					{
						SurveyMaths.polar(entities[pointIndex[0]],entities[pointIndex[1]],ref ang1,ref ar);
						tempPt.Copy(entities[pointIndex[1]]);
						angR=SurveyMaths.degrees(ang1+90.0);
						SurveyMaths.traverse(angR,offset,tempPt);
						AddPoint(pointIndex[1],tempPt);
					}
					else
					{
						SurveyMaths.polar(entities[pointIndex[1]],entities[pointIndex[2]],ref ang3,ref ar);
						tempPt.Copy(entities[pointIndex[2]]);
						angR=SurveyMaths.degrees(ang3+90.0);
						SurveyMaths.traverse(angR,offset,tempPt);
						AddPoint(pointIndex[2],tempPt);						
					}
				}
				if(i>=2)
				{
					for(int j=0;j<pointIndex.Length;j++)
					{
						pointIndex[j]++;
					}
				}
			}
		}
		
		
	}
}
