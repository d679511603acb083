using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;

using JaltaRa;
using TriConFileHelpers;
using Base;
using Triconsole;

namespace CommonSettings.Annotation
{
	/// <summary>
	/// Class defines all Settings for Annotation Command including Annotation Settings,
	/// Circle Settings, and Bearing and Distance Rounding.
	/// All types of Annotating are defined in this class.
	/// </summary>
	[ComVisible(false)]
	public class AnnotationData
	{
		/// <summary>
		/// DPIFactor scales on-screen line length in pixels to paper size; the five-argument
		/// constructor sets it to 96 / pixelsScaled, so pixelsScaled of 192 gives 0.5, and zero
		/// pixelsScaled gives infinity.
		/// </summary>
		public double DPIFactor = 0.5;							// factor from size of line by pixels to paper size at drawing scale

		public AnnotationSetting AnnoSettings = null;	// Settings for Annotate Programs Dxd, DXF (Draw/DXF) and Settings.

		public double endSpacePaperUnits = 0.0;
		public double endSpaceScaled = 0.0;
		public double plotScale = 0.0;					// Scale of entire drawing
		public double scale = 0.0;							// The CAD scale of annotation
		public double rotatePlot = 0.0;						// angle for upright Bearings (Rotate Plot in Settings file)
		public double offsetScale = 0.0;
		public double shortLineScale = 0.0;

		public double textht = 0.0, textHeightScaled;		// size of text 
		public double shortline = 0.0;						// minimum length of a distance to print text along the line
		public double sle = 0.0;									// short line extend CurveSetting file command
		public double sln = 0.0;									// short line count
		public double lineSep;										// seperation of text from line (decrease/increase to match shortline for DXF)
		public double tableLineSep = 0.0;
		public double circleHeight = 0.0;						// height of circle by upright heights
		public double shortLineShift = 0.0;					// seperation from end for shortline
		public double shiftN = 0.0;

		public bool BearingOnly = false;
		public bool DistanceOnly = false;
		public bool BearingToPort = true;					// True B/Port False B/Stbd
		public bool BearingSpread = true;
		public bool RoundBearing = true;						// true if Rounding up instead of truncating
		public bool RoundDistance = true;						// true if Rounding up instead of truncating
		public bool BearingDistance = true;					// true if printing bearing and distance

		public bool DGSToolRadiusOnly = true;
		public string CadStyle = "Standard";				// Cad standard upright or italics, backword, upside down text
		public string CadShape = "Standard";				// Cad text style assigned to CadStyle
		public string BearingType = "DMS";					// Bearings expressed in DMS or Gons or Quad
		public string DistanceType = "Metre";				// Distances mm, m, ft, in

		public ArrayList DistanceList;						// Rounding style Lengths for distances
		public ArrayList BearingList;						// Rounding style Lengths for bearings

		public uint shortLineCount = 0;
		public uint DistanceCount = 0;						// Rounding style count
		public uint BearingCount = 0;							// Rounding style count

		public uint DistanceZerosTrailing = 0;				//  remove trailing zeros: 0-none, 1-limited, 2-remove	
		public uint BearingZerosTrailing = 0;				//  remove trailing zeros: 0-none, 1-limited, 2-remove

		public int layercolour = 15;							// index into colour array for annotation text (white)

		public bool fontbold = false;							// font is boldened
		public bool fontitalic = false;						// font is italic

		public bool FileOpened = false;						// settings file opened without error
		public bool FileFound = false;						// settings file was found to open

		public bool UseShortTableForLines = true;			// Long s/l use long s/l table method
		public bool ExpandSegments = true;					// expand segments to include open ends of partial shot line

		public bool commandArrayIsActual = false;			// true when the pattern was set from a function string
		public char[] commandArray = null;					// first character is 'l' 'r' left and right;
																	// second is 'v' reversed bearing or 'b';
																	// third is 's' swapped sides or 'n'


		private bool _reverseBearing = false;
		private bool _reverseSides = false;

		/// <summary>
		/// Once commandArray exists, its second character decides the result and the stored flag is
		/// only read while the array is null.
		/// </summary>
		public bool ReverseBearing
		{
			get
			{
				if (commandArray == null)
					return _reverseBearing;
				else
					return commandArray[1] == 'v';
			}
		}
		/// <summary>
		/// Once commandArray exists, its third character decides the result; the array must hold at
		/// least three characters or this throws.
		/// </summary>
		public bool ReverseSides
		{
			get
			{
				if (commandArray == null)
					return _reverseSides;
				else
					return commandArray[2] == 's';
			}
		}

		/// <summary>
		/// Builds the default pattern on first use, so callers never receive null here.
		/// </summary>
		public char[] CurrentCommand
		{
			get
			{
				if (commandArray == null)
					SetCurrentCommand();
				return commandArray;
			}
		}

		/// <summary>
		/// Construct Annotation Data object
		/// </summary>
		public AnnotationData()
		{
			DistanceList = new ArrayList();
			BearingList = new ArrayList();
			SetCurrentCommand();
		}

		/// <summary>
		/// Construct Annotation Data object
		/// </summary>
		/// <param name="fontHeight">paper size of point label and code</param>
		public AnnotationData(double fontHeight)
		{
			DistanceList = new ArrayList();
			BearingList = new ArrayList();
			textht = fontHeight;
			SetCurrentCommand();
		}

		/// <summary>
		/// This constructor leaves textht and the rounding settings at their defaults; the lists
		/// are created by SetCurrentCommandAndSides before anything else runs.
		/// </summary>
		public AnnotationData(bool revBrg, bool revSide, int pixelsScaled, bool isDGS, string MngFunc)
		{
			SetCurrentCommandAndSides(revBrg, revSide);
			if (!isDGS)
				DGSToolRadiusOnly = false;
			// Checked after the isDGS test, so this function name forces radius-only even when
			// isDGS is false.
			if (MngFunc == "Draw.Annotate.DGS.Lathe.Symbol")
				DGSToolRadiusOnly = true;
			DPIFactor = 96.0 / pixelsScaled;
			if (isDGS)
				UseShortTableForLines = false;	// if for DGS don't use short lines table
		}

		/// <summary>
		/// Store the flags before rebuilding the pattern, because SetCurrentCommand reads them; the
		/// rounding lists are emptied as well, so any loaded rounding rows are discarded.
		/// </summary>
		public void SetCurrentCommandAndSides(bool revBrg, bool revSide)
		{
			_reverseBearing = revBrg;
			_reverseSides = revSide;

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

		/// <summary>
		/// Caller is expecting pattern for subsequent labels.
		/// </summary>
		public void SetCurrentCommand()
		{
			// Marks the pattern as derived from settings rather than supplied by a function
			// string.
			this.commandArrayIsActual = false;
			SetCurrentCommand(null);
		}

		/// <summary>
		/// Function is constructing pattern for subsequent lines
		/// </summary>
		public void SetCurrentCommand(string func)
		{
			if (commandArray == null)
				CreateCommand(3);
			// Default pattern built from settings: side, bearing direction and side swap in that
			// fixed order, e.g. port with no reversals gives "lbn".
			if (string.IsNullOrEmpty(func))
			{
				commandArray[0] = BearingToPort ? 'l' : 'r';
				commandArray[1] = _reverseBearing ? 'v' : 'b';
				commandArray[2] = _reverseSides ? 's' : 'n';
			}
			else
			{
				this.commandArrayIsActual = true;
				// A supplied pattern replaces the array size, so a string shorter than three
				// characters makes ReverseSides or ReverseBearing index past its end.
				if (func.Length != commandArray.Length)
					CreateCommand(func.Length);
				int j = 0;
				foreach (char c in func)
				{
					this.commandArray[j] = func[j];
					j++;
				}
				// The stored reversal flags toggle the supplied pattern rather than override it:
				// with _reverseSides set, "lbn" becomes "rbn". Any first character other than 'l'
				// becomes 'l'.
				if (_reverseSides)
				{
					if (commandArray[0] == 'l')
						commandArray[0] = 'r';
					else
						commandArray[0] = 'l';
				}
				if (_reverseBearing)
				{
					if (commandArray[1] == 'v')
						commandArray[1] = 'b';
					else
						commandArray[1] = 'v';
				}
			}
		}

		/// <summary>
		/// Allocates only when the size changes, so an existing pattern of the right length is
		/// reused and overwritten in place.
		/// </summary>
		private void CreateCommand(int size)
		{
			if (commandArray == null)
				commandArray = new char[size];
			else if (commandArray.Length != size)
				commandArray = new char[size];
		}

		/// <summary>
		/// Load remaining settings based on where called (DXD, DXF, DWG).
		/// </summary>
		public void SetParameters(string func)
		{
			// AnnoSettings must be loaded first, as every line here reads it; only values 1 or 0
			// come out for trailing zeros, never 2.
			DistanceZerosTrailing = AnnoSettings.DistanceRemoveTrailingZeros ? (uint)1 : (uint)0;
			RoundDistance = AnnoSettings.DistanceRounding;
			endSpacePaperUnits = AnnoSettings.BearingDistanceToEnd;
			BearingZerosTrailing = AnnoSettings.BearingRemoveTrailingZeros ? (uint)1 : (uint)0;
			RoundBearing = AnnoSettings.BearingRounding;
			BearingSpread = AnnoSettings.BearingSpread;
			// Only "dxf" and "draw" load text settings; any other value keeps the earlier text
			// height, side and style. CadShape and the bold and italic flags change only under
			// "dxf".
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
			else if (func == "draw")
			{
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

		/// <summary>
		/// Determines whether the line is less than the smallest length
		/// defined is the file - prints text within line (or rotated bearing/distance if Annotate)
		/// or prints short line on both sides (Square) or prints just one off the end
		/// </summary>
		/// <param name="length"></param>
		public bool IsLineShortTableEntry(double length)
		{
			return IsShortTableEntry(length);
		}
		/// <summary>
		/// Determines whether the line is less than the smallest length
		/// defined is the file - prints text within line (or rotated bearing/distance if Annotate)
		/// or prints short line on both sides (Square) or prints just one off the end
		/// </summary>
		/// <param name="length"></param>
		public bool IsShortTableEntry(double length)
		{
			// Compares the scaled length with the threshold, so it is inclusive: a length exactly
			// equal to shortline counts as short. With shortLineScale still 0, every length counts
			// as short whenever shortline is zero or more.
			return ((length * shortLineScale) <= shortline);
		}
		/// <summary>
		/// Reads a plain-text settings file where the six valid lines fixed by position come first,
		/// then rounding rows. Any line containing angle brackets is gathered as XML instead.
		/// Returns true when settings were produced that the caller should save.
		/// </summary>
		public bool LoadAnnotationFile(string annotateFileName)
		{
			double distancestart = 0.0, d2 = 0.0;
			bool brgline = false;
			bool writeSettingsOnReturn = false;
			StringBuilder triData = new StringBuilder();

			this.FileFound = false;
			if (!string.IsNullOrEmpty(annotateFileName) && System.IO.File.Exists(annotateFileName))
			{
				FileFound = true;
				using (TextReader reader = new StreamReader(annotateFileName))
				{
					// Counts only valid lines, so blank and comment-only lines do not shift the
					// fixed positions below.
					int i = 1;
					string inputData;
					string[] data;
					DistanceSetting distanceSetting;
					BearingSetting bearingSetting;

					while ((inputData = reader.ReadLine()) != null)
					{
						bool lineOk = true;
						data = GetLines(inputData, ref lineOk, ref triData);

						if (lineOk)
						{
							switch (i)
							{
								case 1:
									CadStyle = data[0];
									break;
								case 2:
									CadShape = data[0];
									break;
								case 3: // "Round"
									DistanceZerosTrailing = (uint)GetInt(data, 0);
									break;
								case 4:
									endSpacePaperUnits = GetDouble(data, 0);
									break;
								case 5:
									lineSep = GetDouble(data, 0);
									break;
								case 6:
									shortline = GetDouble(data, 0);
									break;
								default:
									distancestart = GetDouble(data, 0);
									d2 = GetDouble(data, 1);
									// Rows go to the distance table until the first row after it
									// whose start is zero or less; that row and every later one
									// belong to the bearing table. The && binds tighter than ||,
									// so the very first row is always a distance row.
									if ((DistanceCount == 0) || ((DistanceCount > 0) && (distancestart > 0)) && (!brgline))
									{
										distanceSetting = new DistanceSetting(distancestart, d2);
										++DistanceCount;
										DistanceList.Add(distanceSetting);
									}
									else
									{
										brgline = true;
										bearingSetting = new BearingSetting(distancestart, d2);
										++BearingCount;
										BearingList.Add(bearingSetting);
									}
									break;
							}
							++i;
						}
					} // End While
					// Only a file that reached the rounding rows is treated as readable legacy
					// content.
					if (i > 6)
						writeSettingsOnReturn = true;
				} // End Using

				// More than ten characters of gathered XML means the XML settings replace the
				// line-based values read above.
				if (triData.Length > 10)
				{
					this.AnnoSettings = AnnotationSetting.GetTextXML(triData.ToString());
					writeSettingsOnReturn = true;
					this.AnnoSettings.ResetKeys();
				}
				else 
				{
					// converts the settings
					DistanceSetting distanceSetting;
					BearingSetting bearingSetting;
					this.AnnoSettings = new AnnotationSetting();
					this.AnnoSettings.AnnotationSettingName = "New";
					this.AnnoSettings.DxfTextFont = this.CadShape;
					this.AnnoSettings.DxfTextStyle = this.CadStyle;
					this.AnnoSettings.DxfTextToLine = this.lineSep;
					this.AnnoSettings.DxfTextShortline = this.shortline;
					this.AnnoSettings.DxfTextFontHeight = this.textht;
					this.AnnoSettings.DrawTextStyle = this.CadStyle;
					this.AnnoSettings.DrawTextToLine = this.lineSep;
					this.AnnoSettings.DrawTextShortline = this.shortline;
					this.AnnoSettings.DrawTextFontHeight = this.textht;
					this.AnnoSettings.BearingDistanceToEnd = this.endSpacePaperUnits;
					this.AnnoSettings.DistanceRemoveTrailingZeros = (this.DistanceZerosTrailing == 1);
					this.AnnoSettings.BearingRemoveTrailingZeros = false;
					for (int idx = 0; idx < DistanceCount; ++idx)
					{
						distanceSetting = (DistanceSetting)DistanceList[idx];
						DistanceRoundingItem newitem1 = new DistanceRoundingItem(CSconstants.DISTANCE_KEY_METRE, distanceSetting.start, distanceSetting.rounding.ToString());
						this.AnnoSettings.DistanceItems.Add(newitem1);
					}
					// The same distance rows are added a second time under the feet key, so both
					// unit systems start with identical rounding.
					for (int idx = 0; idx < DistanceCount; ++idx)
					{
						distanceSetting = (DistanceSetting)DistanceList[idx];
						DistanceRoundingItem newitem1 = new DistanceRoundingItem(CSconstants.DISTANCE_KEY_FEET, distanceSetting.start, distanceSetting.rounding.ToString());
						this.AnnoSettings.DistanceItems.Add(newitem1);
					}
					for (int idx = 0; idx < BearingCount; ++idx)
					{
						bearingSetting = (BearingSetting)BearingList[idx];
						BearingRoundingItem newitem1 = new BearingRoundingItem(CSconstants.BEARING_KEY_DMS, bearingSetting.start, bearingSetting.rounding.ToString());
						this.AnnoSettings.BearingItems.Add(newitem1);
						BearingRoundingItem newitem2 = new BearingRoundingItem(CSconstants.BEARING_KEY_GONS, bearingSetting.start, bearingSetting.rounding.ToString());
						this.AnnoSettings.BearingItems.Add(newitem2);
						BearingRoundingItem newitem3 = new BearingRoundingItem(CSconstants.BEARING_KEY_QUAD, bearingSetting.start, bearingSetting.rounding.ToString());
						this.AnnoSettings.BearingItems.Add(newitem3);
					}
					this.AnnoSettings.ResetKeys();
				}
			}
			// Without a file, defaults are created and the result asks the caller to write them.
			if (!FileFound)
			{
				// converts the settings

				this.AnnoSettings = new AnnotationSetting();
				this.AnnoSettings.AnnotationSettingName = "New";
				this.AnnoSettings.ResetBearingNames();
				this.AnnoSettings.ResetDistanceNames();
				this.AnnoSettings.ResetKeys();
				writeSettingsOnReturn = true;
			}
			FileOpened = writeSettingsOnReturn;
			return writeSettingsOnReturn;
		}

		public string GetDisplayText(string func, double data)
		{
			return GetDisplayText(func, data, 0.0, null);
		}

		public string GetDisplayTextBearing(double data, double distance, CurrentSettings PgmSet)
		{
			if (PgmSet.AngleUnitGONS)
				return GetDisplayText("gons", data, distance, PgmSet);
			else if (PgmSet.AngleUnitQuadrant)
				return GetDisplayText("quadrant", data, distance, PgmSet);
			else if (PgmSet.AngleUnitDecimal)
				return GetDisplayText("dec", data, distance, PgmSet);
			else // PgmSet.AngleUnitDMS
				return GetDisplayText("dms", data, distance, PgmSet);
		}

		public string GetDisplayText(string func, double data, double distance, CurrentSettings PgmSet)
		{
			string rst = "0.0";

			switch (func)
			{
				case "dec":
						bool usedecimal = false;
						// Two decimals are used only for short distances: under 1000 millimetres
						// or 39 inches. Any other unit or length gives four decimals. PgmSet must
						// not be null here, although the two-argument overload passes null.
						if((PgmSet.DistanceMillimetre && distance < 1000.0) || (PgmSet.DistanceInch && distance < 39.0))
						{
							usedecimal = true;
							data = Math.Round(data,2);
						}
						if (usedecimal)
						{
							if (SurveyMaths.issamebearing(data, Math.Round(data)))
								rst = string.Format("{0:00}{1}", data, AnnoSettings.SuffixD);
							else
								rst = string.Format("{0:0.00}{1}", data, AnnoSettings.SuffixD);
						}
						else
							rst = string.Format("{0:0.0000}{1}", data, AnnoSettings.SuffixD);
						break;

				case "d":
					rst = string.Format("{0}{1}", data, AnnoSettings.SuffixD);
					break;

				case "m":
					rst = string.Format("{0:00}{1}", data, AnnoSettings.SuffixM);
					break;

				case "s":
					rst = string.Format("{0:00}{1}", data, AnnoSettings.SuffixS);
					break;

				case "dms":
					{
						double d = 0, m = 0, s = 0;

						GetRoundedDisplayBearing(data, distance, ref d, ref m, ref s);
						if (AnnoSettings.BearingRemoveTrailingZeros)
						{
							if (SurveyMaths.iszero(s) && SurveyMaths.iszero(m))
								rst = string.Format("{0}{1}", d, AnnoSettings.SuffixD);
							else if (SurveyMaths.iszero(s))
								rst = string.Format("{0}{1}{2:00}{3}", d, AnnoSettings.SuffixD, m, AnnoSettings.SuffixM);
							else
								rst = string.Format("{0}{1}{2:00}{3}{4:00}{5}", d, AnnoSettings.SuffixD, m, AnnoSettings.SuffixM, s, AnnoSettings.SuffixS);
						}
						else
							rst = string.Format("{0}{1}{2:00}{3}{4:00}{5}", d, AnnoSettings.SuffixD, m, AnnoSettings.SuffixM, s, AnnoSettings.SuffixS);
					}
					break;

				case "gons":
					// The gons and quadrant forms apply ReverseBearing before formatting, as the
					// dms form does through GetRoundedDisplayBearing; the decimal form does not.
					rst = string.Format("{0} {1}", PgmSet.BearingText(GetReversedBearing(data)), AnnoSettings.SuffixGons);
					break;

				case "quadrant":
					rst = string.Format("{0}", PgmSet.BearingText(GetReversedBearing(data)));
					break;

				case "short":
					rst = string.Format("{0:0}", data);
					break;
			}
			return rst;
		}

		/// <param name="brg">value of transiting brg (0-360)</param>
		/// <returns>value of desired upright bearing (0-360)</returns>
		public double GetUprightBearing(double brg)
		{
			// Only a single wrap is applied: 350 plus a rotatePlot of 20 gives 10, but a sum of
			// 720 or more, or a negative sum, is returned outside 0 to 360.
			double uprightBrg = brg + this.rotatePlot;
			if (uprightBrg < 360.0)
				return uprightBrg;
			else
			{
				uprightBrg = uprightBrg - 360.0;
				return uprightBrg;
			}
		}

		public double GetReversedBearing(double bearing)
		{
			if (!ReverseBearing)
				return bearing;
			return SurveyMaths.degrees(bearing - 180.0);
		}

		public void GetRoundedDisplayBearing(double bearing, double distanceForRounding, ref double d, ref double m, ref double s)
		{
			double sermod = 0.0;
			string ftset = BearingType;

			SurveyMaths.dms(GetReversedBearing(bearing), ref d, ref m, ref s);
			// The rounding step in seconds is chosen by the line distance, so longer lines can be
			// rounded more coarsely.
			double serset = AnnoSettings.GetRounding("bearing", ftset, distanceForRounding);

			if (!SurveyMaths.iszero(serset))
			{
				// Rounds seconds to the nearest step, with halves going up: 37 seconds with a
				// 5-second step gives 7.4 steps, which rounds to 7, so 35 seconds.
				if (SurveyMaths.modf(s / serset, ref sermod) >= 0.5)
					sermod++;
				s = sermod * serset;
			}
			// Rounding can reach 60 seconds; the carry moves into minutes and then degrees, so
			// 359°59'58" with a 5-second step becomes 0°00'00".
			if (s >= 60.0)
			{
				s = 0.0;
				if (++m == 60.0)
				{
					m = 0.0;
					if (++d >= 360.0)
						d = d - 360.0;
				}
			}
		}

		/// <summary>
		/// The distance is converted to user units before the rounding step is looked up, so the
		/// rounding table is read in user units.
		/// </summary>
		public string GetRoundedDistance(CurrentSettings PgmSet, double dst)
		{
			int precision = PgmSet.GetUnitSettings.DecimalsDistances;
			dst = PgmSet.ConvertDistanceToUser(dst);
			double float_part = 0.0;
			string ftset = DistanceType;
			double serset = AnnoSettings.GetRounding("distance", ftset, dst);

			if (!SurveyMaths.iszero(serset))
			{
				// Nearest multiple of the step, with halves going up: 12.347 with a 0.01 step
				// gives 1234.7 steps, which rounds to 1235, so 12.35.
				if (SurveyMaths.modf(dst / serset, ref float_part) >= 0.5)
					float_part++;
				return PgmSet.NumberText(float_part * serset, precision, (int)(this.DistanceZerosTrailing));
			} // End If serset not zero
			else
			{
				return PgmSet.NumberText(dst, (int)(this.DistanceZerosTrailing));
			} // End If serset zero
		}

		public char GetSideChar()
		{
			return this.commandArray[0];
		}

		/// <summary>
		/// Maps a side code to the side actually drawn. It keeps the code only when the bearing
		/// sits to starboard and sides are not reversed, or sits to port with sides reversed. In
		/// every other case 'l' and 'r' swap, and 'm' and 's' swap. Any other code comes back as
		/// 'r' when a swap applies.
		/// </summary>
		public char GetSideChar(char side)
		{
			bool swapSides = true;
			if (BearingToPort)
				swapSides = false;
			if(this.ReverseSides)
				swapSides = !swapSides;

			if (!swapSides)
			{
				if (side == 'm' || side == 's') // Magnetic and Astronomic 's'
				{
					if (side == 'm')
						side = 's';
					else
						side = 'm';
				}
				else // 'l','r' True Left, Right
				{
					if (side == 'l')
						side = 'r';
					else
						side = 'l';
				}
			}
			return side;
		}

		/// <summary>
		/// Function to convert string array to values: errors are converted to zero
		/// </summary>
		/// <param name="pos">position in array</param>
		/// <returns>value in array</returns>
		private int GetInt(string[] lines, int pos)
		{
			int rst = 0;
			try
			{
				rst = int.Parse(lines[pos]);
			}
			catch
			{
			}
			return rst;
		}

		/// <summary>
		/// Function to convert string array to values: errors are converted to zero
		/// </summary>
		/// <param name="pos">position in array</param>
		/// <returns>value in array</returns>
		private double GetDouble(string[] lines, int pos)
		{
			double rst = 0.0;
			try
			{
				rst = double.Parse(lines[pos]);
			}
			catch
			{
			}
			return rst;
		}

		/// <summary>
		/// gets the data from a line up to the first comment '//' stopping any following comment marks
		/// </summary>
		/// <param name="line">the string of characters</param>
		/// <returns>array of words</returns>
		private string[] GetLines(string line, ref bool validLine, ref StringBuilder triData)
		{
			string temp = "";
			validLine = true;
			if (string.IsNullOrEmpty(line))
			{
				validLine = false;
			}
			else if (line.Contains("<") || line.Contains(">"))
			{
				// Angle-bracket lines are collected as XML and are not counted as settings lines.
				triData.Append(line);
				validLine = false;
			}
			else
			{
				// Every '/' is dropped and counted, not just adjacent pairs, so "a/b" loses the
				// slash and the line ends at the second '/' wherever it is.
				int searchcount = 0;	// allows only the first // to be recognized as a comment
				StringBuilder sb = new StringBuilder();
				foreach (char ch in line)
				{
					if (ch == '/')
						++searchcount;
					else
						sb.Append(ch);
					if (searchcount >= 2)
						break;
				}
				temp = sb.ToString();
				if (string.IsNullOrWhiteSpace(temp))
					validLine = false;
			}
			if (validLine)
			{
				string[] words = temp.Split(' ', '\t');
				int i = 0, j = 0;
				foreach (string word in words)
				{
					if (word.Trim().Length > 0)
						++i;
				}
				string[] data = new string[i];
				foreach (string word in words)
				{
					string w = word.Trim();
					if (w.Length > 0)
						data[j++] = w.Trim();
				}
				return data;
			}
			// Null is returned only when validLine is false, and callers skip the line before
			// reading the data.
			return null;
		}
	}

	/// <summary>
	/// Class defines the start and end of a segment after sorting
	/// </summary>
	[ComVisible(false)]
	public class LineSegment
	{
		public LineSegment(uint fromPointNo, uint toPointNo, uint centrePointNo, char annoCode)
		{
			this.from = fromPointNo;
			this.topt = toPointNo;
			this.centre = centrePointNo;
			this.anno = annoCode;
			this.entityID = 0;
		}
		public LineSegment(uint fromPointNo, uint toPointNo, uint centrePointNo, char annoCode, long id)
		{
			this.from = fromPointNo;
			this.topt = toPointNo;
			this.centre = centrePointNo;
			this.anno = annoCode;
			this.entityID = id;
		}

		public uint from;
		public uint topt;
		public uint centre;
		public char anno;
		public long entityID;
		public string command;

		public bool ConnectsTo(LineSegment match)
		{
			// Any shared end point counts, whatever the direction; the centre point is ignored.
			if ((match.from == this.from) ||
				(match.from == this.topt) ||
				(match.topt == this.topt) ||
				(match.topt == this.from)	)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Compares one line segment to all other, determining the
		/// from point is common with any of the seg's from or to,or
		/// the to  point is common. If it is the end or beginning
		/// of the segment then need to switch the from and to numbers
		/// so that the segment is laid out next to each other and connected
		/// </summary>
		/// <param name="match">Segment to compare for continuity</param>
		/// <returns>True if this segment starts and the other segment finishes at the same point number.</returns>
		public bool IsSequencedTo(LineSegment match)
		{
			// Detects an end-to-start match in either order; segments that share only both starts
			// or both ends need FlipEnds before they chain.
			if ((match.from == this.topt) ||
				(match.topt == this.from))
			{
				return true;
			}
			return false;
		}

		public void FlipEnds()
		{
			uint temp = this.from;
			this.from = this.topt;
			this.topt = temp;
		}

		public override string ToString()
		{
			return from.ToString() + "-" + topt.ToString() + " " + anno.ToString() + " " + command;
		}
	}

	/// <summary>
	/// Defines all topts touching linegroup onLine.
	/// </summary>
	[ComVisible(false)]
	public class LineGroup
	{
		public uint onPointNo;		// point value of from
		public uint offPointNo;		// point value of topt
		public double distance;		// distance along the from-point to determine sorting sequence
		public char side;				// l,m,o,r
		public bool hit;				// true when the point found on line

		/// <summary>
		/// Data recording a point deviating from a from-topt line
		/// </summary>
		/// <param name="on">Point num for more</param>
		/// <param name="off">Point num for astray</param>
		/// <param name="dist">Distance along the line (for sorting)</param>
		/// <param name="distanceFromLine">offset dist from line (to determine 'o','l','r', 0 is on line)</param>
		public LineGroup(uint on, uint off, double dist, double distanceFromLine)
		{
			this.onPointNo = on;
			this.offPointNo = off;
			this.distance = dist;
			// Offsets within ±0.0015 count as on the line ('o'); a positive offset is right and a
			// negative one is left.
			if (distanceFromLine > 0.0015) 
				this.side = 'r';
			else if (distanceFromLine < -0.0015)
				this.side = 'l';
			else
			this.side = 'o';
		}
		public override string ToString()
		{
			return this.onPointNo.ToString() + "-" + this.offPointNo.ToString() + " " 
				+ this.distance.ToString() + " " + this.side.ToString() + " " + this.hit.ToString();
		}
	}

	/// <summary>
	/// Setting parameters for distance rounding.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class DistanceSetting
	{
		public double start = 0.0;
		public double rounding = 0.0;
		public DistanceSetting(double val, double rnd)
		{
			this.start = val;
			this.rounding = rnd;
		}
	}

	/// <summary>
	/// Setting parameters for bearing (or angle) rounding
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class BearingSetting
	{
		public double start = 0.0;
		public double rounding = 0.0;
		public BearingSetting(double val, double rnd)
		{
			this.start = val;
			this.rounding = rnd;
		}
	}

	/// <summary>
	/// an object used to temporarily associate two point numbers
	/// </summary>
	[ComVisible(false)]
	public class LinkedPair
	{
		public uint From;
		public uint To;
		public uint Centre;
		public long EntityId;
		public long AnnotationId;

		public LinkedPair(uint fromPointNo, uint toPointNo, uint centrePointNo, long entityid, long textid)
		{
			this.From = fromPointNo;
			this.To = toPointNo;
			this.Centre = centrePointNo;
			this.EntityId = entityid;
			this.AnnotationId = textid;
		}
		public bool SamePoints(uint[] data)
		{
			// Expects at least three entries ordered as from, to and centre.
			if (data[0] == From && data[1] == To && data[2] == Centre)
				return true;
			return false;
		}
		public override string ToString()
		{
			return this.From.ToString() + "-" + this.To.ToString();
		}
	}
}
