/*
 * Runs a cut task on the drawing console. It keeps the tool diameter, tool offset, sensitivity
 * step and readout visibility, restores them from the tool settings at construction and writes
 * them back in SaveCommonSettings. It answers string-keyed requests from the UI about which images
 * and readouts show and where the indicator images go, and it dispatches string-keyed toggle
 * events. Most image answers depend on the indicator object attached through SetCutIndicatorData;
 * until one is attached they return false. Readout visibility lives in two parallel char arrays,
 * one for what is shown now and one for the user's saved choice, which is restored after a
 * temporary display.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using JaltaRa;
using Base;
using Base.Images;
using CommonSettings;

namespace DrawTools
{
  [ComVisible(false)]
  public class ToolCutManager : TaskManagerBase
  {  
    /// <summary>
    /// Image sizes in unscaled console pixels; SetConsoleScale multiplies them in place.
    /// </summary>
    private PointD arrowSize = new PointD(174, 58);
    private PointD indicatorSize = new PointD(124, 411);
    private PointD arrowCrashSize = new PointD(29, 58);
    private PointD scaleSize = new PointD(151, 294);
    private PointD scalePointerSize = new PointD(53, 262);

    /// <summary>
    /// Distances from the centre point, in unscaled pixels, used to place indicator images; all
    /// except scaleLift are scaled by the X factor.
    /// </summary>
    private float arrowCrashOffset = 340f;
    private float arrowOffset = 268f;
    private float indicatorOffset = 352f;
    private float centreCircleOffsetX = 68.5f;
    private float centreCircleOffsetY = 68.5f;
    private float centreCircleScaleOffsetX = 271.5f;
    private float centreCircleScaleOffsetY = 271.5f;
    private float scaleLift = 16f;

    /// <summary>
    /// Copied from dcm.DGS.hideAxisZ; when set, the zoom-factor and Z0 readouts and the Z-related
    /// menu images are hidden.
    /// </summary>
    private bool HideZAxis = false;
    /// <summary>
    /// The three sensitivity arrays are parallel: one index selects the numeric step, its metric
    /// text and its imperial text.
    /// </summary>
    private float[] cutSensitivitySteps = new float[] {0.01f, 0.02f, 0.03f, 0.05f, 0.07f, 0.1f, 0.25f, 0.5f, 1.0f, 2.0f };
    private string[] cutSensitivityStepsMET = new string[] {"0.01", "0.02", "0.03", "0.05", "0.07", "0.10", "0.25", "0.50", "1.00", "2.00" };
    private string[] cutSensitivityStepsIMP = new string[] {"0.0004", "0.0008", "0.0010", "0.0020", "0.0030", "0.0040", "0.0100", "0.0200", "0.0400", "0.0800" };
    private bool imperial = false;
    /// <summary>
    /// Index 5 selects 0.1 (metric text "0.10", imperial text "0.0040").
    /// </summary>
    private int cutSensitivityStepIndex = 5;  //the middle one

    private Dictionary<string, string> _cutterImages = new Dictionary<string, string>();

    /// <summary>
    /// Set by the "Set.Dirty" toggle and reported by IsDirty.
    /// </summary>
    private bool dirty = false;

    /// <summary>
    /// Stays null until SetCutIndicatorData is given a non-null object; every use below checks for
    /// null first.
    /// </summary>
    private CutIndicatorBase ciData;

    private CommonSettings.SymbolLathe DGSLatheSymbol;

    /// <summary>
    /// One '1' or '0' per readout index. ReadoutsVisible is what shows now and can be forced on
    /// temporarily. ReadoutsSave keeps the user's choice so RestoreReadoutVisible can put it back.
    /// </summary>
    public char[] ReadoutsVisible = new char[CommonSettings.CSconstants.NUMBER_OF_READOUTS];
    public char[] ReadoutsSave = new char[CommonSettings.CSconstants.NUMBER_OF_READOUTS];

    /// <summary>
    /// Restores the last tool state from the program settings. The set name becomes the control id
    /// of the first menu event.
    /// </summary>
    public ToolCutManager(string currentSetName, DrawControlManager dcm, CommonSettings.SymbolLathe latheSymbol) : base(currentSetName, dcm, DgsTaskType.CutTask)
    {
      imageMng = new Base.Images.ImageList();

      SetCutIndicatorData(null);

      DGSLatheSymbol = latheSymbol;

      dcm.PgmSet.GetViewSettings.PointSymbol = true;
      dcm.PgmSet.GetViewSettings.Draw2dCross = false;
      DrawTools.App.AppManager.IsPointDrawZeroSymbolOnly = true;

      HideZAxis = dcm.DGS.hideAxisZ;
      imperial = !(dcm.PgmSet.DistanceMetric);

      // The stored string must hold at least NUMBER_OF_READOUTS characters, or String.CopyTo
      // throws ArgumentOutOfRangeException.
      SetReadouts(dcm.PgmSet.GetToolSettings.LastToolDGSCutReadoutsVisible);
      SetData("Hide.Cutter", true);
      // The diameter source depends on the machine type. A lathe uses the symbol's drawn diameter,
      // and a cut station uses the cut edge length plus the symbol's tracker and rotation flags.
      // Otherwise the diameter is twice the stored radius (radius 3 gives 6), and the Diameter
      // readout is forced on in both arrays.
      if (IsLathe && latheSymbol != null)
      {
        _Diameter = latheSymbol.GetDrawnDiameter();
      }
      else if (IsCutStation && latheSymbol != null)
      {
        _Diameter = latheSymbol.GetCutEdgeLength();
        SetData("Hide.Cutter", latheSymbol.IsTrackerUsed);
        SetData("Show.Rotate", latheSymbol.IsRotationAllowed);
      }
      else
      {
        _Diameter = dcm.PgmSet.GetToolSettings.LastToolCutterRadius * 2d;
        SetReadoutVisible((int)CutReadout.Diameter, true);
      }
      _Offset = dcm.PgmSet.GetToolSettings.LastToolCutterOffset;

      // A stored index outside 0..9, such as -1 or 10, falls back to 10 / 2 = 5.
      cutSensitivityStepIndex = dcm.PgmSet.GetToolSettings.LastToolDGSSensitivityIndex;
      if (cutSensitivityStepIndex < 0 || cutSensitivityStepIndex >= cutSensitivitySteps.Length)
      {
        cutSensitivityStepIndex = cutSensitivitySteps.Length / 2;
      }

      dcm.PaintMng.ConsolePaintEntityCount = -100;

      AddEvent(currentSetName, null);
    }

    /// <summary>
    /// Stores Diameter / 2 as the radius, the inverse of the constructor's doubling. clear also
    /// calls Clear after saving.
    /// </summary>
    public override void SaveCommonSettings(CurrentSettings pgmset, bool clear)
    {
      pgmset.GetToolSettings.LastToolDGSCutReadoutsVisible = StringTools.CharArrayToString(ReadoutsVisible);
      pgmset.GetToolSettings.LastToolCutterRadius = Diameter / 2d;
      pgmset.GetToolSettings.LastToolCutterOffset = Offset;
      pgmset.GetToolSettings.LastToolDGSSensitivityIndex = cutSensitivityStepIndex;

      if (clear)
      {
        Clear();
      }
    }

    /// <summary>
    /// A null argument leaves any previously attached indicator in place. The console scale is
    /// copied when the indicator is attached, so a later SetConsoleScale does not reach it.
    /// </summary>
    public void SetCutIndicatorData(CutIndicatorBase dataIn)
    {
      if (dataIn == null)
      {
        return;
      }

      ciData = dataIn;
      ciData.SetState(CutState.HideAll);
      ciData.ConsoleScaleX = (float)(ConsoleScale.X);
      ciData.ConsoleScaleY = (float)(ConsoleScale.Y);
    }

    /// <summary>
    /// Multiplies the current values, so repeated calls compound: two calls with 2 leave sizes four
    /// times the base. The Y offsets of the centre circle are also scaled by the X factor.
    /// </summary>
    public override void SetConsoleScale(PointD scale)
    {
      base.SetConsoleScale(scale);

      arrowSize.X *= scale.X;
      arrowSize.Y *= scale.Y;

      indicatorSize.X *= scale.X;
      indicatorSize.Y *= scale.Y;

      arrowOffset *= (float)scale.X;
      indicatorOffset *= (float)scale.X;

      arrowCrashSize.X *= scale.X;
      arrowCrashSize.Y *= scale.Y;

      scaleSize.X *= scale.X;
      scaleSize.Y *= scale.Y;

      scalePointerSize.X *= scale.X;
      scalePointerSize.Y *= scale.Y;

      arrowCrashOffset *= (float)scale.X;
      scaleLift *= (float)scale.Y;

      centreCircleOffsetX *= (float)scale.X;
      centreCircleOffsetY *= (float)scale.X;
      centreCircleScaleOffsetX *= (float)scale.X;
      centreCircleScaleOffsetY *= (float)scale.X;
    }

    /// <summary>
    /// Copies the first NUMBER_OF_READOUTS characters into both arrays, so the current and saved
    /// visibility start equal.
    /// </summary>
    public override void SetReadouts(string switches)
    {
      switches.CopyTo(0, ReadoutsVisible, 0, ReadoutsVisible.Length);
      switches.CopyTo(0, ReadoutsSave, 0, ReadoutsSave.Length);
    }

    /// <summary>
    /// Writes both arrays, so the choice survives a later RestoreReadoutVisible.
    /// </summary>
    public override void SetReadoutVisible(int ix, bool visible)
    {
      ReadoutsSave[ix] = ReadoutsVisible[ix] = visible ? '1' : '0';
    }

    public override string GetReadoutVisible()
    {
      return StringTools.CharArrayToString(ReadoutsVisible);
    }

    /// <summary>
    /// Rules are checked in order. The zoom factor follows only HideZAxis. Z0 is forced hidden when
    /// the Z axis is hidden. A nonzero offset forces the Offset readout on. Any other case reads
    /// the current array.
    /// </summary>
    public override bool IsReadoutVisible(int ix)
    {
      if (ix == (int)CutReadout.ZoomFactor)
      {
        return !HideZAxis;
      }
      else if (ix == (int)CutReadout.Z0AngleView && HideZAxis)
      {
        return false;
      }
      else if (ix == (int)CutReadout.Offset && !SurveyMaths.iszero(_Offset))
      {
        return true;
      }
      else
      {
        return ReadoutsVisible[ix] == '1';
      }
    }

    /// <summary>
    /// Returns false for editable and true for read-only. For 444 to 446, cmd is changed through
    /// ref to the ".Clear" variant, so the caller continues with the altered key.
    /// </summary>
    public override bool IsReadoutReadonly(ref string cmd)
    {
      switch (cmd)
      {
        case "Menu.400.444":
        case "Menu.400.445":
        case "Menu.400.446":
          cmd += ".Clear";
          return false;
        case "Menu.400.436":
          return false;

        case "Menu.400.447":
        // These two are read-only only on a lathe; otherwise the base class decides.
        case "Menu.400.437":
          if (IsLathe)
          {
            return true;
          }
          break;

        case "Menu.400.442":
        case "Menu.400.443":
        case "Menu.400.449":
          return true;

        case "Readout.Distance":
        case "Readout.BearingFrom":
          return true;
      }
      return base.IsReadoutReadonly(ref cmd);
    }

    /// <summary>
    /// Together with SetTemporaryReadoutVisible this gives a temporary show: force the readout on,
    /// then copy the saved choice back.
    /// </summary>
    public override void RestoreReadoutVisible(int ix)
    {
      ReadoutsVisible[ix] = ReadoutsSave[ix];
    }

    public override void SetTemporaryReadoutVisible(int ix)
    {
      ReadoutsVisible[ix] = '1';
    }

    /// <summary>
    /// On a cut station with a symbol, the new length is also pushed into the symbol before the
    /// local diameter is updated.
    /// </summary>
    public override void SetDiameter(double data)
    {
      if (IsCutStation && DGSLatheSymbol != null)
      {
        DGSLatheSymbol.SetCutEdgeLength(data, false);
      }
      _Diameter = data;
    }

    public override void SetBitmapData(string key, BitmapObject bmp)
    {
      base.SetBitmapData(key, bmp);
    }

    public override double GetCalculatedOffset()
    {
      return Offset;
    }

    public override bool IsDirty()
    {
      return dirty;
    }

    /// <summary>
    /// For the cut-station tool button, two images keyed by shape and rotation setting, with
    /// suffixes ".10" and ".11", fill list slots 0 and 1 when they exist. For any other key, the
    /// current event may hide the control; this branch never sets it visible.
    /// </summary>
    public override void SetControlPositionOrVisible(char variant, DrawImage control, string imageKey)
    {
      if (imageKey == "Menu.203.260" && IsCutStation && DGSLatheSymbol != null)
      {
        string key = SymbolCutStation.GetStandardToolButtonKey(DGSLatheSymbol.ShapeName, DGSLatheSymbol.RotationAllowed, 260);
        string key1 = "Menu.203." + key + ".10";
        string key2 = "Menu.203." + key + ".11";
        if (imageMng.ContainsKey(key1))
        {
          control.SetImageInList(0, imageMng.GetImageObject(key1));
        }
        if (imageMng.ContainsKey(key2))
        {
          control.SetImageInList(1, imageMng.GetImageObject(key2));
        }
      }
      else if (CurrentEvent != null && CurrentEvent.IsControlHidden(imageKey))
      {
        control.Visible = false;
      }
    }

    /// <summary>
    /// With no indicator attached, every key returns false, including keys that would otherwise
    /// pass `visible` through.
    /// </summary>
    public override bool IsImageControlVisible(string key, bool visible)
    {
      if (ciData == null)
      {
        return false;
      }

      switch (key)
      {
        case "offset":
          return ciData.IndicatorVisible || ciData.CentreRingVisible;
        case "scale":
          return ciData.IndicatorVisible;
        case "Cutter.600":
          // Querying the cutter image also updates the indicator's stats flags, so this query has
          // a side effect.
          ciData.SetStats(true, false, false);
          return !IsDataTrue("Hide.Cutter");
        case "Menu.600.452":
          return IsDataTrue("Show.Rotate");
        case "Menu.600.459":
          return ciData.PaintData.IsCrashArrowVisible;
        case "Menu.600.460":
          return ciData.PaintData.IsArrowVisible;
        case "Menu.600.461":
          return ciData.PaintData.IsIndicatorVisible && ciData.PaintData.IsIndicatorRedPlusVisible;
        case "Menu.600.469":
          return ciData.PaintData.IsIndicatorVisible && ciData.PaintData.IsIndicatorRedMinusVisible;
        case "Menu.600.463":
          return ciData.PaintData.IsCentreRingVisible;
        case "Menu.600.464":
          return ciData.PaintData.IsCentreScaleVisible;
        case "Menu.600.465":
          return ciData.PaintData.IsScaleGraduationVisible;
        case "Menu.600.466":
          return ciData.PaintData.IsScalePlusVisible;
        case "Menu.600.467":
          return ciData.PaintData.IsScaleMinusVisible;
        case "Menu.400.436":
        case "Menu.400.437":
          return ReadoutsVisible[(int)CutReadout.LeftOffset] == '1';
        case "Menu.400.447":
          return ReadoutsVisible[(int)CutReadout.RightOffset] == '1';
        case "Menu.400.442":
          return ReadoutsVisible[(int)CutReadout.Diameter] == '1';
        case "Menu.400.443":
          return ciData.IsOffsetVisibleNow && ReadoutsVisible[(int)CutReadout.LeftDepth] == '1';
        case "Menu.400.444":
          return ReadoutsVisible[(int)CutReadout.DistanceToMove] == '1';
        case "Menu.400.445":
          return ReadoutsVisible[(int)CutReadout.BearingToMove] == '1';
        case "Menu.400.446":
          // The Z0 angle image is hidden whenever the Z axis is hidden, whatever the readout array
          // holds.
          return HideZAxis ? false : ReadoutsVisible[(int)CutReadout.Z0AngleView] == '1';
        case "Menu.400.448":
          // A nonzero offset keeps the offset readout image visible regardless of its stored flag,
          // matching IsReadoutVisible.
          return SurveyMaths.iszero(_Offset) ? ReadoutsVisible[(int)CutReadout.Offset] == '1' : true;
        case "Menu.400.440":
          return HideZAxis ? false : true;
        case "Menu.400.449":
          return !IsDataTrue("Hide.RPM");
      }
      return visible;
    }

    public override bool ResetDisplay()
    {
      return false;
    }

    /// <summary>
    /// Returns true only for "Serial", for "start.move" when it forced readouts on, and for
    /// "redraw.now" when a redraw is pending; every other id returns false.
    /// </summary>
    public override bool ToggleEvent(string controlId)
    {
      switch (controlId)
      {
        case "advanced.off"://it doesn't cause any events
          break;
        case "RebuildAll":
        case "After.RebuildAll":
        case "Redraw.All.SetState":
        case "CancelFunction":
        case "hide.brgdst":
        case "serial.idle":
          return false;

        case "redraw.now":
          return (ciData != null && ciData.PaintData.IsRedrawRequired);

        case "Serial":
          if (ciData != null)
          {
            // Each serial tick is passed to the indicator, and click.lock is set when the
            // indicator reports an auto click is available.
            ciData.SetSerialTicks();
            if (ciData.IsAutoClickAvailable())
            {
              SetData("click.lock", true);
            }
          }
          return true;

        case "clear":
          SetData("allowpan", false);
          break;

        case "20.Clear.Path":
        case "Menu.600.428":
          // Clearing the path re-enables panning, shows and resets RPM, and undoes any temporary
          // distance and bearing display.
          SetData("allowpan", true);
          SetData("Hide.RPM", false);
          SetData("Reset.RPM", true);
          {
            RestoreReadoutVisible((int)CutReadout.DistanceToMove);
            RestoreReadoutVisible((int)CutReadout.BearingToMove);
          }
          break;

        default:
          {
            if (controlId.StartsWith("sensitivity."))
            {
              int step = cutSensitivityStepIndex;

              // The control id carries a one-based step after the "sensitivity." prefix, which is
              // stored zero-based; a step outside 1..10 is ignored.
              if (int.TryParse(controlId.Substring(12), out step) && step >= 1 && step <= cutSensitivitySteps.Length)
              {
                // Example: "sensitivity.3" parses to 3, is stored as index 2, and displays as
                // "0.03" metric or "0.0010" imperial. A failed parse leaves step at 0, which the
                // range check rejects.
                step -= 1;
                cutSensitivityStepIndex = step;
                if (ciData != null)
                {
                  ciData.SetData("StepIndex", step);
                }
              }
            }
            else if (controlId == "show.scale")
            {
              if (ciData != null)
              {
                ciData.SetState(CutState.ShowScales);
              }
            }
            else if (controlId == "hide.scale")
            {
              if (ciData != null)
              {
                ciData.SetState(CutState.HideScales);
              }
            }
            else if (controlId == "hide.all")
            {
              if (ciData != null)
              {
                ciData.SetState(CutState.HideAll);
              }
            }
            else if (controlId == "hide.offset")
            {
              // Acts only when IsOffset() is false, and turns the Offset readout off in both
              // arrays only if it currently shows.
              if (!IsOffset())
              {
                if (IsReadoutVisible((int)CutReadout.Offset))
                {
                  SetReadoutVisible((int)CutReadout.Offset, false);
                }
              }
            }
            else if (controlId == "flip.offset")
            {
              // Reverses the offset's side; its size is unchanged.
              _Offset = -_Offset;
            }
            else if (controlId == "start.move")
            {
              // If either move readout is off, both are forced on in the current array only, so
              // "end.move" can restore the saved choice.
              if (!IsReadoutVisible((int)CutReadout.DistanceToMove) || !IsReadoutVisible((int)CutReadout.BearingToMove))
              {
                SetTemporaryReadoutVisible((int)CutReadout.DistanceToMove);
                SetTemporaryReadoutVisible((int)CutReadout.BearingToMove);
                return true;
              }
            }
            else if (controlId == "end.move")
            {
              {
                RestoreReadoutVisible((int)CutReadout.DistanceToMove);
                RestoreReadoutVisible((int)CutReadout.BearingToMove);
              }
            }
            else if (controlId == "Set.Dirty")
            {
              dirty = true;
            }
            else
            {
              // Unrecognised ids leave without reaching the break and report false.
              return false;
            }
            break;
          }
      }
      return false;
    }

    /// <summary>
    /// Return true if successful.
    /// </summary>
    public override bool GetDGSToolPosition(string key, PointD imagePosition, PointD screenOrBitmapCenterPointD, ref float rotationToApply)
    {
      // Each key yields an image's top-left corner and rotation. Most cases traverse from the
      // centre along rotation + 90 by a scaled offset, subtract half the image width, then mirror
      // Y about the centre (2·centreY − y) and subtract half the height. For example, with centre
      // Y 300 a traversed Y of 350 becomes 250 before the half height is taken off.
      if (ciData == null)
      {
        return false;
      }

      switch (key)
      {
        case "Menu.600.460":
          rotationToApply = ciData.GetIndicatorRotation(CutIndicatorBase.RotationType.Arrow, true);
          {
            PointD newPoint = new PointD(screenOrBitmapCenterPointD);
            SurveyMaths.traverse(rotationToApply + 90f, arrowOffset, newPoint);
            newPoint.X -= arrowSize.X / 2d;
            newPoint.Y = screenOrBitmapCenterPointD.Y * 2d - newPoint.Y - arrowSize.Y / 2d;
            imagePosition.Copy(newPoint);
            return true;
          }
        case "Menu.600.459":
          rotationToApply = ciData.GetTargetRotationOfView(ciData.PaintData.PreviousRotationArrow);
          {
            PointD newPoint = new PointD(screenOrBitmapCenterPointD);
            // The crash arrow sits closer to the centre by the indicator's CrashTargetScreenShift.
            SurveyMaths.traverse(rotationToApply + 90f, arrowCrashOffset - ciData.CrashTargetScreenShift, newPoint);
            newPoint.X -= arrowCrashSize.X / 2d;
            newPoint.Y = screenOrBitmapCenterPointD.Y * 2d - newPoint.Y - arrowCrashSize.Y / 2d;
            imagePosition.Copy(newPoint);
            return true;
          }
        case "Menu.600.461":
        case "Menu.600.469":
          rotationToApply = ciData.GetIndicatorRotation(CutIndicatorBase.RotationType.Indicator, true);
          {
            PointD newPoint = new PointD(screenOrBitmapCenterPointD);
            SurveyMaths.traverse(rotationToApply + 90f, indicatorOffset, newPoint);
            newPoint.X -= indicatorSize.X / 2d;
            newPoint.Y = screenOrBitmapCenterPointD.Y * 2d - newPoint.Y - indicatorSize.Y / 2d;
            imagePosition.Copy(newPoint);
            return true;
          }
        case "Menu.600.463":
          {
            PointD pointAfterShake = new PointD(screenOrBitmapCenterPointD);
            PointD pointAfterShakeDisplayed = new PointD(screenOrBitmapCenterPointD);
            SurveyMaths.traverse(ciData.CentreCircleOffsetBearing, ciData.CentreCircleOffsetDistance, pointAfterShakeDisplayed);
            pointAfterShake.Offset(-centreCircleOffsetX, -centreCircleOffsetY);
            // Compresses large offsets: a distance of 0.5 gives sqrt(1e6) = 1000, then 1000 / 2000
            // * 240 = 120 pixels.
            double distance = Math.Sqrt(Math.Abs(ciData.CentreCircleOffsetDistance) * 2e6);//y = sqrt(x)
            distance = distance / 2000d * 240d;
            // The ring moves only when the offset exceeds a third of the current step; with step
            // 0.1 the threshold is about 0.033.
            if (Math.Abs(ciData.CentreCircleOffsetDistance) > cutSensitivitySteps[cutSensitivityStepIndex] / 3d)
            {
              SurveyMaths.traverse(SurveyMaths.degrees(ciData.CentreCircleOffsetBearing), -distance, pointAfterShake);
            }
            // Uses twice the Y difference between the moved point and the displayed point to
            // reflect the ring's Y before placing it.
            double dy = (pointAfterShake.Y - pointAfterShakeDisplayed.Y) * 2d;
            imagePosition.Copy(pointAfterShake.X, pointAfterShake.Y - dy - centreCircleOffsetY * 2f);
            return true;
          }
        case "Menu.600.464":
          {
            // The centre scale has a fixed position, offset only by its scaled half-size.
            PointD newPoint = new PointD(screenOrBitmapCenterPointD);
            newPoint.Offset(-centreCircleScaleOffsetX, -centreCircleScaleOffsetY);
            imagePosition.Copy(newPoint);
            return true;
          }
        case "Menu.600.465":
          // Graduations are centred on the centre point and turned to the target bearing.
          rotationToApply = ciData.PaintData.TargetBearingScaleComponents;
          {
            PointD newPoint = new PointD(screenOrBitmapCenterPointD);
            newPoint.X -= scaleSize.X / 2d;
            newPoint.Y = screenOrBitmapCenterPointD.Y * 2d - newPoint.Y - scaleSize.Y / 2d;
            imagePosition.Copy(newPoint);
            return true;
          }
        case "Menu.600.466":
        case "Menu.600.467":
          rotationToApply = ciData.PaintData.TargetBearingScaleComponents;
          {
            PointD newPoint = new PointD(screenOrBitmapCenterPointD);
            // The plus and minus pointers start from the same lift and move apart along the
            // bearing by ScaleScreenShift, one outward and one inward.
            if (key == "Menu.600.466")
            {
              SurveyMaths.traverse(ciData.PaintData.TargetBearingScaleComponents, scaleLift + ciData.ScaleScreenShift, newPoint);
            }
            else
            {
              SurveyMaths.traverse(ciData.PaintData.TargetBearingScaleComponents, scaleLift - ciData.ScaleScreenShift, newPoint);
            }
            newPoint.X -= scalePointerSize.X / 2d;
            newPoint.Y = screenOrBitmapCenterPointD.Y * 2d - newPoint.Y - scalePointerSize.Y / 2d;
            imagePosition.Copy(newPoint);
            return true;
          }
      }
      // Unknown keys leave imagePosition and rotationToApply unchanged.
      return false;
    }

    public override void SetData(string key)
    {
      base.SetData(key);
    }

    public override void SetData(string key, string data)
    {
      // The text's last character is dropped before parsing, and the value then goes to the base
      // class as well. Text of one character or less does not change CurrentZoomShown.
      if (key == "zoom.display.save")
      {
        if (ciData != null && !String.IsNullOrEmpty(data) && data.Length > 1)
        {
          ciData.CurrentZoomShown = (int)CStools.GetQty(data.Substring(0, data.Length - 1));
        }
      }
      else if(key == "redraw.now")
      {
        // The key does not reach the base class.
        if (ciData != null)
        {
          // "redraw.now" stops the indicator's redraw and returns without reaching the base class.
          ciData.SetState(CutState.StopRedraw);
        }
        return;
      }
      base.SetData(key, data);
    }

    public override string GetData(string key)
    {
      switch (key)
      {
        case "is.cut.stats":
          return (ciData != null && ciData.IsStatsMessageAvailable()) ? "1" : "0";
        case "cut.stats":
          if (ciData != null)
          {
            // Reading the stats message also clears it, so a second read returns whatever has
            // accumulated since.
            string result = ciData.GetStatsMessage();
            ciData.ClearStats();
            return result;
          }
          else
          {
            return "";
          }
        case "sensitivity":
          return cutSensitivityStepIndex.ToString();
        case "Extra.Cut.Full.Draw":
          if (ciData == null)
          {
            return "0";//don't need to do extra
          }
          // The indicator returns the "0"/"1"-style text directly.
          return ciData.IsExtraCutDrawRequired();
        case "redraw.now":
          if (ciData == null)
          {
            return "0";
          }
          return ciData.PaintData.IsRedrawRequired ? "1" : "0";
        case "sensitivity.display":
          // The display text comes from the array for the current unit system, at the same index
          // as the numeric step.
          if (imperial)
          {
            return cutSensitivityStepsIMP[cutSensitivityStepIndex];
          }
          else
          {
            return cutSensitivityStepsMET[cutSensitivityStepIndex];
          }
        case "mandrel.cutter.key":
          return "Cutter.600";
        case "mandrel.cutter.search.key":
          // The "mill" product searches for the cutter guide; any other product searches for the
          // tool-holder guide.
          if (Product == "mill")
          {
            return "Guides.Cutter";
          }
          else
          {
            return "Guides.Tool-Holder";
          }
        case "readout.tcmd":
          if (Product == "mill")
          {
            return base.GetData(key);
          }
          else
          {
            // On non-mill products with a symbol, the readout shows the symbol's short description
            // in the program's distance units.
            if (DGSLatheSymbol != null)
            {
              return DGSLatheSymbol.GetDescriptionShort(this.App.PgmSet.DistanceImperial);
            }
            else
            {
              return base.GetData(key);
            }
          }
        default:
          return base.GetData(key);
      }
    }

    /// <summary>
    /// currentPoint is not used. The new event becomes CurrentEvent, which
    /// SetControlPositionOrVisible consults for hidden controls.
    /// </summary>
    public override ConsoleMenuEvent AddEvent(string controlId, PointD currentPoint)
    {
      CurrentEvent = new ConsoleMenuEventCut(controlId, 1);
      MenuEvents.Push(CurrentEvent);
      return CurrentEvent;
    }
  }
}
