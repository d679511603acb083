/*
 * Holds the settings for annotating lines with bearing and distance text, and turns raw bearings
 * and distances into display strings. LoadAnnotationFile fills AnnoSettings either from XML lines
 * embedded in the file or from legacy numeric rows. SetParameters then copies the chosen dxf or
 * draw values from AnnoSettings into the public fields. A three-character command array records
 * the text side and whether bearings and sides are reversed, and ReverseBearing, ReverseSides and
 * the side helpers read it, so SetCurrentCommand must run again after BearingToPort or the reverse
 * flags change. The display methods need AnnoSettings loaded first, since rounding steps and unit
 * suffixes come from it.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using JaltaRa;

namespace CommonSettings.Annotation
{
  public class AnnotationData
  {
    public AnnotationSetting AnnoSettings;
    public double endSpaceScaled;
    public double plotScale;
    public double scale;
    /// <summary>
    /// The DGS constructor replaces this 0.5 default with 96 / pixelsScaled, so a pixelsScaled of
    /// 192 also gives 0.5.
    /// </summary>
    public double DPIFactor = 0.5;
    public double offsetScale;
    public double shortLineScale;

    public bool BearingToPort = true;
    public bool BearingSpread = true;
    public bool RoundBearing = true;
    public bool RoundDistance = true;

    public bool BearingDistance = true;
    public bool BearingOnly;
    public bool DistanceOnly;

    public string CadStyle = "Standard";
    public string CadShape = "Standard";

    /// <summary>
    /// Legacy distance rows as DistanceSetting objects, kept in step with DistanceCount, which
    /// LoadAnnotationFile uses to index them.
    /// </summary>
    public ArrayList DistanceList;
    public ArrayList BearingList;
    public string BearingType = "DMS";
    public string DistanceType = "Metre";

    public uint shortLineCount;
    public uint DistanceCount;
    /// <summary>
    /// 1 means trailing zeros are removed and 0 keeps them; GetRoundedDistance passes
    /// DistanceZerosTrailing to NumberText as an int.
    /// </summary>
    public uint DistanceZerosTrailing;
    public uint BearingCount;
    public uint BearingZerosTrailing;

    public int layercolour = 15;

    public bool fontbold;
    public bool fontitalic;

    public double textht;
    public double textHeightScaled;
    public double shortline;
    public double sle;
    public double sln;
    public double lineSep;
    public double endSpacePaperUnits;
    public double tableLineSep;
    public double circleHeight;
    public double rotatePlot;
    public double shortLineShift;
    public double shiftN;
    public bool DGSToolRadiusOnly = true;
    public bool FileOpened;
    public bool FileFound;
    public bool UseShortTableForLines = true;
    public bool ExpandSegments = true;
    /// <summary>
    /// True only after SetCurrentCommand received a non-empty func string; the parameterless
    /// overload clears it.
    /// </summary>
    public bool commandArrayIsActual;
    /// <summary>
    /// Index 0 holds the text side ('l' or 'r'), index 1 'v' or 'b' for a reversed bearing, index 2
    /// 's' or 'n' for reversed sides; a func string may make it longer than three.
    /// </summary>
    public char[] commandArray;
    /// <summary>
    /// Backing flags for the reverse settings, read directly only while commandArray is null and
    /// otherwise used to build or flip the command characters.
    /// </summary>
    private bool _reverseBearing;
    private bool _reverseSides;

    public char[] CurrentCommand
    {
      get
      {
        if (commandArray == null)
          SetCurrentCommand();
        return commandArray;
      }
    }

    public bool ReverseBearing
    {
      get
      {
        // Once a command exists its second character wins over the stored flag, so a func passed
        // to SetCurrentCommand can change the answer.
        if (commandArray == null)
          return _reverseBearing;
        return commandArray[1] == 'v';
      }
    }

    public bool ReverseSides
    {
      get
      {
        if (commandArray == null)
          return _reverseSides;
        return commandArray[2] == 's';
      }
    }

    public AnnotationData()
    {
      DistanceList = new ArrayList();
      BearingList = new ArrayList();
      SetCurrentCommand();
    }

    public AnnotationData(double fontHeight)
    {
      DistanceList = new ArrayList();
      BearingList = new ArrayList();
      textht = fontHeight;
      SetCurrentCommand();
    }

    public AnnotationData(
      bool revBrg,
      bool revSide,
      int pixelsScaled,
      bool isDGS,
      string MngFunc)
    {
      // Clears the lists and builds the command before the DGS flags are set.
      SetCurrentCommandAndSides(revBrg, revSide);
      // Radius-only stays on for DGS and is turned off otherwise, unless the lathe symbol function
      // turns it back on below.
      if (!isDGS)
        DGSToolRadiusOnly = false;
      if (MngFunc == "Draw.Annotate.DGS.Lathe.Symbol")
        DGSToolRadiusOnly = true;
      // 96.0 keeps the division in floating point: a pixelsScaled of 192 gives 0.5.
      DPIFactor = 96.0 / pixelsScaled;
      if (!isDGS)
        return;
      UseShortTableForLines = false;
    }

    public void SetCurrentCommandAndSides(bool revBrg, bool revSide)
    {
      _reverseBearing = revBrg;
      _reverseSides = revSide;
      // The lists are emptied, or created if a caller set them to null, so a new command starts
      // with no rounding rows.
      if (DistanceList != null)
        DistanceList.Clear();
      else
        DistanceList = new ArrayList();
      if (BearingList != null)
        BearingList.Clear();
      else
        BearingList = new ArrayList();
      SetCurrentCommand();
    }

    public void SetCurrentCommand()
    {
      commandArrayIsActual = false;
      SetCurrentCommand(null);
    }

    public void SetCurrentCommand(string func)
    {
      if (commandArray == null)
        CreateCommand(3);
      if (string.IsNullOrEmpty(func))
      {
        // Built only from the flags: BearingToPort true with no reversals gives 'l', 'b', 'n'.
        commandArray[0] = BearingToPort ? 'l' : 'r';
        commandArray[1] = _reverseBearing ? 'v' : 'b';
        commandArray[2] = _reverseSides ? 's' : 'n';
      }
      else
      {
        // Copies func as given, then flips its side and bearing characters for the stored reversal
        // flags; the third character is never flipped. Example: func "lbn" with both flags set
        // becomes "rvn".
        commandArrayIsActual = true;
        if (func.Length != commandArray.Length)
          CreateCommand(func.Length);
        int index = 0;
        foreach (char ch in func)
        {
          commandArray[index] = func[index];
          ++index;
        }
        if (_reverseSides)
        {
          // Any side character other than 'l' turns into 'l'.
          if (commandArray[0] == 'l')
            commandArray[0] = 'r';
          else
            commandArray[0] = 'l';
        }
        if (!_reverseBearing)
          return;
        if (commandArray[1] == 'v')
          commandArray[1] = 'b';
        else
          commandArray[1] = 'v';
      }
    }

    private void CreateCommand(int size)
    {
      // Reallocates only when the size changes, so a command of the same length overwrites the old
      // characters in place.
      if (commandArray == null)
        commandArray = new char[size];
      else if (commandArray.Length != size)
        commandArray = new char[size];
    }

    public void SetParameters(string func)
    {
      // AnnoSettings must be set before this call, for example by LoadAnnotationFile, since every
      // value here is read from it.
      DistanceZerosTrailing = AnnoSettings.DistanceRemoveTrailingZeros ? 1U : 0U;
      RoundDistance = AnnoSettings.DistanceRounding;
      endSpacePaperUnits = AnnoSettings.BearingDistanceToEnd;
      BearingZerosTrailing = AnnoSettings.BearingRemoveTrailingZeros ? 1U : 0U;
      RoundBearing = AnnoSettings.BearingRounding;
      BearingSpread = AnnoSettings.BearingSpread;
      // Only "dxf" and "draw" pick a text profile; any other func stops after the common rounding
      // values above. Dxf also sets CadShape and forces a plain font, while draw leaves CadShape
      // alone and takes bold and italic from the settings.
      if (func == "dxf")
      {
        textht = AnnoSettings.DxfTextFontHeight;
        shortline = AnnoSettings.DxfTextShortline;
        lineSep = AnnoSettings.DxfTextToLine;
        BearingToPort = AnnoSettings.DxfBearingLeft;
        CadStyle = AnnoSettings.DxfTextStyle;
        CadShape = AnnoSettings.DxfTextFont;
        fontbold = false;
        fontitalic = false;
        BearingDistance = AnnoSettings.DxfBearingDistance;
        BearingOnly = AnnoSettings.DxfBearingOnly;
        DistanceOnly = AnnoSettings.DxfDistanceOnly;
      }
      else
      {
        if (!(func == "draw"))
          return;
        textht = AnnoSettings.DrawTextFontHeight;
        shortline = AnnoSettings.DrawTextShortline;
        lineSep = AnnoSettings.DrawTextToLine;
        BearingToPort = AnnoSettings.DrawBearingLeft;
        CadStyle = AnnoSettings.DrawTextStyle;
        fontbold = AnnoSettings.DrawTextBold;
        fontitalic = AnnoSettings.DrawTextItalic;
        BearingDistance = AnnoSettings.DrawBearingDistance;
        BearingOnly = AnnoSettings.DrawBearingOnly;
        DistanceOnly = AnnoSettings.DrawDistanceOnly;
      }
    }

    public bool IsLineShortTableEntry(double length)
    {
      return IsShortTableEntry(length);
    }

    public bool IsShortTableEntry(double length)
    {
      // Compares the scaled length with the short-line limit: a length of 2.0 at a shortLineScale
      // of 0.5 gives 1.0, which is a short entry when shortline is 1.5.
      return length * shortLineScale <= shortline;
    }

    public bool LoadAnnotationFile(string annotateFileName)
    {
      // Returns true when at least six valid lines were read, when embedded XML was found, or when
      // no file exists; in that last case default settings are built.
      this.FileFound = false;
      double start = 0.0;
      double rounding = 0.0;
      // lineNo counts only valid lines, so blank, comment-only and XML lines do not shift the
      // header positions.
      int lineNo = 1;
      bool bearingsStarted = false;
      bool fileOpened = false;
      StringBuilder triData = new StringBuilder();
      if (!string.IsNullOrEmpty(annotateFileName) && File.Exists(annotateFileName))
      {
        FileFound = true;
        using (TextReader textReader = new StreamReader(annotateFileName))
        {
          string readlineData;
          while ((readlineData = textReader.ReadLine()) != null)
          {
            bool validLine = true;
            string[] lines = GetLines(readlineData, ref validLine, ref triData);
            if (validLine)
            {
              // The first six valid lines are header values in a fixed order; every later line is
              // a start and rounding pair.
              switch (lineNo)
              {
                case 1:
                  CadStyle = lines[0];
                  break;
                case 2:
                  CadShape = lines[0];
                  break;
                case 3:
                  DistanceZerosTrailing = (uint)GetInt(lines, 0);
                  break;
                case 4:
                  endSpacePaperUnits = GetDouble(lines, 0);
                  break;
                case 5:
                  lineSep = GetDouble(lines, 0);
                  break;
                case 6:
                  shortline = GetDouble(lines, 0);
                  break;
                default:
                  start = GetDouble(lines, 0);
                  rounding = GetDouble(lines, 1);
                  // Rows stay distances while their start is above zero, and the first later row
                  // with a start at or below zero switches to bearings for the rest of the file.
                  // Example: rows (0, 0.01), (100, 0.1), (0, 1), (500, 5) give two distances and
                  // two bearings.
                  if (DistanceCount == 0U || DistanceCount > 0U && start > 0.0 && !bearingsStarted)
                  {
                    DistanceSetting distanceSetting = new DistanceSetting(start, rounding);
                    ++DistanceCount;
                    DistanceList.Add(distanceSetting);
                  }
                  else
                  {
                    bearingsStarted = true;
                    BearingSetting bearingSetting = new BearingSetting(start, rounding);
                    ++BearingCount;
                    BearingList.Add(bearingSetting);
                  }
                  break;
              }
              ++lineNo;
            }
          }
          // lineNo reaches 7 only after all six header lines were read.
          if (lineNo > 6)
            fileOpened = true;
        }
        // XML text longer than ten characters replaces the legacy rows as the source of
        // AnnoSettings, though the header fields read above keep their values.
        if (triData.Length > 10)
        {
          AnnoSettings = AnnotationSetting.GetTextXML(triData.ToString());
          fileOpened = true;
          AnnoSettings.ResetKeys();
        }
        else
        {
          // Without XML, a settings object named New is built from the legacy values. The same
          // distance rows go in under both the metre and the feet key, and each bearing row is
          // added for the DMS, gons and quadrant keys.
          AnnoSettings = new AnnotationSetting();
          AnnoSettings.AnnotationSettingName = "New";
          AnnoSettings.DxfTextFont = CadShape;
          AnnoSettings.DxfTextStyle = CadStyle;
          AnnoSettings.DxfTextToLine = lineSep;
          AnnoSettings.DxfTextShortline = shortline;
          AnnoSettings.DxfTextFontHeight = textht;
          AnnoSettings.DrawTextStyle = CadStyle;
          AnnoSettings.DrawTextToLine = lineSep;
          AnnoSettings.DrawTextShortline = shortline;
          AnnoSettings.DrawTextFontHeight = textht;
          AnnoSettings.BearingDistanceToEnd = endSpacePaperUnits;
          AnnoSettings.DistanceRemoveTrailingZeros = DistanceZerosTrailing == 1U;
          AnnoSettings.BearingRemoveTrailingZeros = false;
          for (int index = 0; index < DistanceCount; ++index)
          {
            DistanceSetting distance = (DistanceSetting)DistanceList[index];
            DistanceRoundingItem distanceRoundingItem = new DistanceRoundingItem(CSconstants.DISTANCE_KEY_METRE, distance.start, distance.rounding.ToString());
            AnnoSettings.DistanceItems.Add(distanceRoundingItem);
          }
          for (int index = 0; index < DistanceCount; ++index)
          {
            DistanceSetting distance = (DistanceSetting)DistanceList[index];
            DistanceRoundingItem distanceRoundingItem = new DistanceRoundingItem(CSconstants.DISTANCE_KEY_FEET, distance.start, distance.rounding.ToString());
            AnnoSettings.DistanceItems.Add(distanceRoundingItem);
          }
          for (int index = 0; index < BearingCount; ++index)
          {
            BearingSetting bearing = (BearingSetting)BearingList[index];
            BearingRoundingItem bearingRoundingItem = new BearingRoundingItem(CSconstants.BEARING_KEY_DMS, bearing.start, bearing.rounding.ToString());
            AnnoSettings.BearingItems.Add(bearingRoundingItem);
            bearingRoundingItem = new BearingRoundingItem(CSconstants.BEARING_KEY_GONS, bearing.start, bearing.rounding.ToString());
            AnnoSettings.BearingItems.Add(bearingRoundingItem);
            bearingRoundingItem = new BearingRoundingItem(CSconstants.BEARING_KEY_QUAD, bearing.start, bearing.rounding.ToString());
            AnnoSettings.BearingItems.Add(bearingRoundingItem);
          }
          AnnoSettings.ResetKeys();
        }
      }
      // A missing or unnamed file still leaves default settings and counts as opened.
      if (!this.FileFound)
      {
        AnnoSettings = new AnnotationSetting();
        AnnoSettings.AnnotationSettingName = "New";
        AnnoSettings.ResetBearingNames();
        AnnoSettings.ResetDistanceNames();
        AnnoSettings.ResetKeys();
        fileOpened = true;
      }
      FileOpened = fileOpened;
      return fileOpened;
    }

    public string GetDisplayText(string func, double data)
    {
      // Passes a distance of 0 and no PgmSet, so this overload suits only func values that do not
      // read PgmSet: d, m, s, dms and short.
      return GetDisplayText(func, data, 0.0, null);
    }

    public string GetDisplayTextBearing(double data, double distance, CurrentSettings PgmSet)
    {
      // Angle unit flags are tested in the order gons, quadrant, decimal, with DMS as the
      // fallback.
      if (PgmSet.AngleUnitGONS)
        return GetDisplayText("gons", data, distance, PgmSet);
      if (PgmSet.AngleUnitQuadrant)
        return GetDisplayText("quadrant", data, distance, PgmSet);
      return PgmSet.AngleUnitDecimal ? GetDisplayText("dec", data, distance, PgmSet) : GetDisplayText("dms", data, distance, PgmSet);
    }

    public string GetDisplayText(string func, double data, double distance, CurrentSettings PgmSet)
    {
      // Unknown func values return this text.
      string displayText = "0.0";
      switch (func)
      {
        case "dec":
          bool shortDistance = false;
          // A distance is short when it is under 1000 in millimetres or under 39 in inches. A
          // short line's decimal bearing is rounded to two places, and when
          // SurveyMaths.issamebearing finds it equal to its whole value it prints with no
          // decimals, as at least two digits.
          if ((PgmSet.DistanceMillimetre || PgmSet.DistanceInch) && (PgmSet.DistanceMillimetre && distance < 1000.0 || PgmSet.DistanceInch && distance < 39.0))
          {
            shortDistance = true;
            data = Math.Round(data, 2);
          }
          // Other distances show four decimals, so 12.5 prints as "12.5000".
          displayText = !shortDistance ? string.Format("{0:0.0000}{1}", data, AnnoSettings.SuffixD) : (!SurveyMaths.issamebearing(data, Math.Round(data)) ? string.Format("{0:0.00}{1}", data, AnnoSettings.SuffixD) : string.Format("{0:00}{1}", data, AnnoSettings.SuffixD));
          break;
        case "d":
          displayText = string.Format("{0}{1}", data, AnnoSettings.SuffixD);
          break;
        case "m":
          displayText = string.Format("{0:00}{1}", data, AnnoSettings.SuffixM);
          break;
        case "s":
          displayText = string.Format("{0:00}{1}", data, AnnoSettings.SuffixS);
          break;
        case "dms":
          double d = 0.0;
          double m = 0.0;
          double s = 0.0;
          // Seconds are rounded and carried into minutes and degrees before formatting.
          GetRoundedDisplayBearing(data, distance, ref d, ref m, ref s);
          // With trailing zeros removed, zero seconds are dropped, and zero minutes too when the
          // seconds are zero: 45, 30, 0 prints degrees and minutes only, and 45, 0, 0 prints
          // degrees only.
          displayText = !AnnoSettings.BearingRemoveTrailingZeros ? string.Format("{0}{1}{2:00}{3}{4:00}{5}", d, AnnoSettings.SuffixD, m, AnnoSettings.SuffixM, s, AnnoSettings.SuffixS) : (SurveyMaths.iszero(s) && SurveyMaths.iszero(m) ? string.Format("{0}{1}", d, AnnoSettings.SuffixD) : (SurveyMaths.iszero(s) ? string.Format("{0}{1}{2:00}{3}", d, AnnoSettings.SuffixD, m, AnnoSettings.SuffixM) : string.Format("{0}{1}{2:00}{3}{4:00}{5}", d, AnnoSettings.SuffixD, m, AnnoSettings.SuffixM, s, AnnoSettings.SuffixS)));
          break;
        case "gons":
          // Gons and quadrant text come from PgmSet.BearingText after the reversal; dec, d, m and
          // s format data as given.
          displayText = string.Format("{0} {1}", PgmSet.BearingText(GetReversedBearing(data)), AnnoSettings.SuffixGons);
          break;
        case "quadrant":
          displayText = string.Format("{0}", PgmSet.BearingText(GetReversedBearing(data)));
          break;
        case "short":
          displayText = string.Format("{0:0}", data);
          break;
      }
      return displayText;
    }

    public double GetUprightBearing(double brg)
    {
      double uprightBearing = brg + rotatePlot;
      // Wraps once: 350 plus a rotatePlot of 20 gives 10.
      if (uprightBearing >= 360.0)
        uprightBearing -= 360.0;
      return uprightBearing;
    }

    public double GetReversedBearing(double bearing)
    {
      // Turns the bearing around through SurveyMaths.degrees when the command's second character
      // is 'v'.
      return !ReverseBearing ? bearing : SurveyMaths.degrees(bearing - 180.0);
    }

    public void GetRoundedDisplayBearing(
      double bearing,
      double distanceForRounding,
      ref double d,
      ref double m,
      ref double s)
    {
      double Integer = 0.0;
      string bearingType = BearingType;
      SurveyMaths.dms(GetReversedBearing(bearing), ref d, ref m, ref s);
      // The rounding step depends on BearingType and on the line's distance, so different distance
      // rows can give different steps.
      double rounding = AnnoSettings.GetRounding("bearing", bearingType, distanceForRounding);
      if (!SurveyMaths.iszero(rounding))
      {
        // Rounds the seconds half-up to a multiple of the step. Example: 10°59'58" with a step of
        // 5 gives 58 / 5 = 11.6, which rounds to 12, so s becomes 60.
        if (SurveyMaths.modf(s / rounding, ref Integer) >= 0.5)
          ++Integer;
        s = Integer * rounding;
      }
      // Carries a full 60 seconds into minutes, 60 minutes into degrees and 360 degrees back to 0,
      // so the example above ends as 11°00'00".
      if (s < 60.0)
        return;
      s = 0.0;
      if (++m != 60.0)
        return;
      m = 0.0;
      if (++d < 360.0)
        return;
      d -= 360.0;
    }

    /// <summary>
    /// Rounds the distance in user units, half-up. Example: 12.347 with a step of 0.01 gives 12.35.
    /// With zero rounding (no rounding row for the distance), the distance is formatted as it is.
    /// </summary>
    public string GetRoundedDistance(CurrentSettings PgmSet, double dst)
    {
      double Integer = 0.0;
      int decimalsDistances = PgmSet.GetUnitSettings.DecimalsDistances;
      double userDistance = PgmSet.ConvertDistanceToUser(dst);
      // Rounding rows are looked up by the distance in user units, so their start values are
      // compared in user units.
      double rounding = AnnoSettings.GetRounding("distance", DistanceType, userDistance);
      if (!SurveyMaths.iszero(rounding))
      {
        if (SurveyMaths.modf(userDistance / rounding, ref Integer) >= 0.5)
          ++Integer;
        return PgmSet.NumberText(Integer * rounding, decimalsDistances, (int)DistanceZerosTrailing);
      }
      // Without a rounding step, no decimals setting is passed, only the trailing zero flag.
      return PgmSet.NumberText(userDistance, (int)DistanceZerosTrailing);
    }

    public char GetSideChar()
    {
      // Needs the command array, which every constructor builds.
      return commandArray[0];
    }

    public char GetSideChar(char side)
    {
      // BearingToPort flips the side and ReverseSides flips it back, so the side is kept when both
      // flags or neither are set.
      bool keepSide = true;
      if (BearingToPort)
        keepSide = false;
      if (ReverseSides)
        keepSide = !keepSide;
      if (!keepSide)
        return side == 'm' || side == 's' ? (side == 'm' ? 's' : 'm') : (side == 'l' ? 'r' : 'l');
      return side;
    }

    private int GetInt(string[] lines, int pos)
    {
      // A missing position or text that will not parse gives 0 instead of an exception; parsing
      // uses the current culture.
      int result = 0;
      try
      {
        result = int.Parse(lines[pos]);
      }
      catch
      {
      }
      return result;
    }

    private double GetDouble(string[] lines, int pos)
    {
      // As in GetInt, a missing value or a parse failure gives 0.0.
      double result = 0.0;
      try
      {
        result = double.Parse(lines[pos]);
      }
      catch
      {
      }
      return result;
    }

    private string[] GetLines(string line, ref bool validLine, ref StringBuilder triData)
    {
      string lineBeforeComment = "";
      validLine = true;
      if (string.IsNullOrEmpty(line))
      {
        validLine = false;
        return null;
      }
      // Any line holding an angle bracket is taken as XML, collected unchanged into triData and
      // skipped as a data row.
      if (line.Contains("<") || line.Contains(">"))
      {
        triData.Append(line);
        validLine = false;
        return null;
      }
      int slashCount = 0;
      StringBuilder stringBuilder = new StringBuilder();
      // Every slash is dropped and the second one ends the line, so "1.5 // note" keeps "1.5 " and
      // "a/b/c" keeps "ab".
      foreach (char ch in line)
      {
        if (ch == '/')
        {
          ++slashCount;
          if (slashCount >= 2)
            break;
        }
        else
          stringBuilder.Append(ch);
      }
      lineBeforeComment = stringBuilder.ToString();
      if (string.IsNullOrWhiteSpace(lineBeforeComment))
      {
        validLine = false;
        return null;
      }
      // Splits on spaces and tabs and keeps only the non-empty parts, so "0   0.01" gives two
      // values.
      string[] parts = lineBeforeComment.Split(' ', '\t');
      int count = 0;
      foreach (string part in parts)
      {
        if (part.Trim().Length > 0)
          ++count;
      }
      string[] values = new string[count];
      int index = 0;
      foreach (string part in parts)
      {
        string trimmed = part.Trim();
        if (trimmed.Length > 0)
        {
          values[index++] = trimmed.Trim();
        }
      }
      return values;
    }
  }
}
