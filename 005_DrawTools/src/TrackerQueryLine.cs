/*
 * Labels the distance between the first two valid points with guide objects: two line pieces from
 * SplitLineForText around a gap, and the distance text at their midpoint.
 */
using Base;
using File_MCD;
using Base.Drawing;
using JaltaRa;
using ControlBase.CaldeLin;
using DrawTools.App;

namespace DrawTools
{
	public class TrackerQueryLine : TrackerLine
	{
		public TrackerQueryLine()
		{
		}

		public TrackerQueryLine(bool dashed)
			: base(dashed)
		{
		}

		public override bool CheckDirectionAndAddGuides(DrawAreaControl drawArea, uint[] ptnos, string[] dataout, long stringLayerId, bool showFeet = false, bool showLinks = false)
		{
			AppManager app = drawArea.GetApp();
			MCfilept[] points = drawArea.mcd.GetFilePointsValidOnly(ptnos);
			// Fewer than two valid points leaves nothing to measure, so no guides are drawn and
			// false is returned.
			if (points == null || points.Length < 2 || points[0] == null || points[1] == null)
			{
				return false;
			}
			if (DrawnEntity == null)
			{
				double num = SurveyMaths.distance(points[0].GetPointD(), points[1].GetPointD());
				PointD[] array = TrackerBase.SplitLineForText(SurveyMaths.bearing(points[1].GetPointD(), points[0].GetPointD()), num, points[0].GetPointD());
				DrawnEntity = new DrawLine(drawArea, array[0], array[1]);
				DrawnEntity.AddNewGuideObject();
				DrawnEntity = new DrawLine(drawArea, array[2], array[3]);
				DrawnEntity.AddNewGuideObject();
				DrawnEntity = new DrawText(drawArea, points[0].GetPointD().MidPoint(points[1].GetPointD()), Utility.TrimLabelText(app.PgmSet.DistanceText(num), app.PgmSet.DecimalPointCharacter), 8f);
				DrawnEntity.AddNewGuideObject();
			}
			// DrawnEntity is left null, so every later call draws a fresh set; TrackerReset clears
			// the guides.
			DrawnEntity = null;
			return true;
		}

		public override void TrackerReset(DrawAreaControl drawArea)
		{
			TrackerClearGuideEntities(drawArea);
			base.TrackerReset(drawArea);
		}
	}
}
