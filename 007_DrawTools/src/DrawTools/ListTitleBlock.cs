/*
 * Loads a title block definition from a text file into sheet data. This covers border and window
 * coordinate lists, an origin, text, image and arc entities, and an optional north point symbol.
 * The file is read line by line: a keyword line such as origin, window, border, text, arcs or
 * north switches the section, and the comma-separated lines after it are parsed by that section.
 * The file-loading constructor then derives paper size and orientation from the border extents,
 * falling back to the window extents. ShiftToZeroOrigin moves the window points so a chosen corner
 * sits at 0,0 and adds the offset to WindowShift.
 */
namespace DrawTools
{
	using System;
	using System.Collections.Generic;
	using System.Collections;
	using File_MCD;
	using JaltaRa;
	using Base.Drawing;

/// <summary>
/// Title block loader
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public class ListTitleBlock : ControlBase.ListEntityBase
{
	/// <summary>
	/// Flat list of coordinates as read from the border section. GetBorderSize skips the first six
	/// values and reads the rest as alternating coordinates.
	/// </summary>
	public List<double> BorderPoints = new List<double>();
	/// <summary>
	/// Flat X, Y, X, Y list from the window section, read in pairs by GetWindowSize and
	/// ShiftToZeroOrigin.
	/// </summary>
	public List<double> WindowPoints = new List<double>();
	// What ShiftToZeroOrigin took off the window points: the window's corner on the sheet.
	public JaltaRa.PointD WindowShift = new JaltaRa.PointD();
	public ArrayList DrawEntities = new ArrayList();
	public JaltaRa.PointF OriginPoint = new JaltaRa.PointF();
	public bool Portrait = true;
	public string Papersize = "";
	public string NorthPoint = "";
	public bool GreyScale;
	public bool BlackWhite;
	public bool WholeArea;
	public bool DXF_Extents;

	public bool NorthPointAddToJob;

	public JaltaRa.PointD NorthPointLocation = new JaltaRa.PointD();
	public MCsymbolfile NorthPointSymbol;

	/// <summary>
	/// Load from a file
	/// </summary>
	public ListTitleBlock(DrawAreaControl dac, DrawTools.App.AppManager appin, int key, string strShortName, string path)
	{
		Key = key;
		ShortName = strShortName;
		LongName = path;
		Initial(dac, appin);
		// Runs after Initial, so the border and window lists are already loaded.
		SetPaperSize(appin.PgmSet.GetPlotSettings.PaperSizeA4OrLetter);
	}

	/// <summary>
	/// Create default shortname, orientation and paper size.
	/// </summary>
	public ListTitleBlock(DrawAreaControl dac, DrawTools.App.AppManager appin, int key, string strShortName, bool portrait)
	{
		Key = key;
		ShortName = strShortName;
		LongName = "";
		Portrait = portrait;
		Papersize = "";
		Initial(dac, appin);
	}

	/// <summary>
	/// Default sheet size empty title block.
	/// </summary>
	public ListTitleBlock(long key)
	{
		Key = key;
	}

	/// <summary>
	/// Get the size of the title block sheet.
	/// </summary>
	public SizeF GetBorderSize(bool metres)
	{
		// The extents start at 0 rather than at the first value, so 0 always lies inside them. For
		// example, X values 0.1 and 0.3 give a width of 0.3, not 0.2.
		double maxX = 0;
		double maxY = 0;
		double minX = 0;
		double minY = 0;

		int count = 1;
		foreach (double pnt in BorderPoints)
		{
			// Counting from 1, values one to six are skipped. After that, odd positions (7, 9,
			// ...) are read as Y and even positions (8, 10, ...) as X.
			if (count > 6)
			{
				if (count % 2 == 0)
				{
					if (pnt > maxX) { maxX = pnt; }
					if (pnt < minX) { minX = pnt; }
				}
				else
				{
					if (pnt > maxY) { maxY = pnt; }
					if (pnt < minY) { minY = pnt; }
				}
			}
			count++;
		}
		// Without metres the size is multiplied by 1000, so 0.297 becomes 297.
		if (metres)
		{
			return new SizeF((float)Math.Abs(maxX - minX), (float)Math.Abs(maxY - minY));
		}
		else
		{
			return new SizeF((float)(Math.Abs(maxX - minX) * 1000d), (float)(Math.Abs(maxY - minY) * 1000d));
		}
	}

	/// <summary>
	/// Get the size of the output window.
	/// </summary>
	public SizeF GetWindowSize(bool metres)
	{
		double maxX = 0;
		double maxY = 0;
		double minX = 0;
		double minY = 0;

		// Values are taken in X, Y pairs, and an odd trailing value is ignored.
		for (int count = 1; count < WindowPoints.Count; count += 2)
		{
			double pntX = (double)WindowPoints[count - 1];
			double pntY = (double)WindowPoints[count];

			if (pntX > maxX) { maxX = pntX; }
			if (pntX < minX) { minX = pntX; }
			if (pntY > maxY) { maxY = pntY; }
			if (pntY < minY) { minY = pntY; }
		}
		if (metres)
		{
			return new SizeF((float)Math.Abs(maxX - minX), (float)Math.Abs(maxY - minY));
		}
		else
		{
			return new SizeF((float)(Math.Abs(maxX - minX) * 1000d), (float)(Math.Abs(maxY - minY) * 1000d));
		}
	}

	/// <summary>
	/// Get the plot output size type from the border size.
	/// </summary>
	private void SetPaperSize(bool A4orLetter)
	{
		Papersize = "";
		SizeF fsize = GetBorderSize(false);
		// A border with zero width or height falls back to the window extents.
		if (SurveyMaths.iszero(fsize.Width) || SurveyMaths.iszero(fsize.Height))
		{
			fsize = GetWindowSize(false);
		}

		// A square sheet counts as portrait.
		Portrait = fsize.Height >= fsize.Width;

		Papersize = CommonSettings.CStools.GetPaperType(fsize, Portrait, ShortName, A4orLetter);
	}

	/// <summary>
	/// Initial values.
	/// </summary>
	private void Initial(DrawAreaControl dac, DrawTools.App.AppManager appin)
	{
		string lastOK = "";
		DrawText textDrawTemp = null;
		DrawImage imageDrawTemp = null;
		Draw2PointArc arcDrawTemp = null;
		int charCount = 0;
		bool image;

		// Without a licence, two message texts are added before anything from the file, and the
		// second is drawn hollow.
		if (appin.PgmSet.LicenceFound == false)
		{
			textDrawTemp = new DrawText(dac, -0.002, -0.002, ResourcesBase.PDN_Resources.GetString("mc.Names.Plot.Message01.Text"), 2.5f, 90, "");
			textDrawTemp.Invalidate(dac);
			this.DrawEntities.Add(textDrawTemp);
			textDrawTemp = new DrawText(dac, 0, 0.05, ResourcesBase.PDN_Resources.GetString("mc.Names.Plot.Message02.Text"), 50, 40, "");
			textDrawTemp.TextType |= File_MCD.MC_Constants.TextImageAttributeEnum.Hollow;
			textDrawTemp.Invalidate(dac);
			this.DrawEntities.Add(textDrawTemp);
		}

		// LongName holds the file path, and an empty path loads nothing. Any exception while
		// reading appends an error note to ShortName, giving the number of lines read so far.
		if (!string.IsNullOrEmpty(LongName))
		{
			try
			{
				using (System.IO.StreamReader sr = new System.IO.StreamReader(LongName))
				{
					int units = 1;

					string line;
					int pointIndex = 0;
					int count = 0;
					// The text buffer is kept across lines and cleared only after field 9. Text
					// from earlier lines that stop before field 9 is therefore carried into the
					// next text item, each with a trailing newline if it had fewer than five
					// fields.
					System.Text.StringBuilder textString = new System.Text.StringBuilder();
					while ((line = sr.ReadLine()) != null)
					{
						charCount++;
						if (!string.IsNullOrEmpty(line))
						{
							string lower = line.Trim().ToLower();
							// Inside the text section only a line that starts with the word and has
							// no comma counts as the origin header.
							if (lower.Contains("origin") && (lastOK != "text" || (lower.StartsWith("origin") && !lower.Contains(","))))
							{
								// Units default to 1. The origin header may switch them to 3 for
								// inches, 4 for feet or 2 for millimetres, and the chosen code
								// applies to every later line.
								if (lower.Contains(" inch") || lower.Contains(" in") || lower.Contains(" inches"))
								{
									units = 3;
								}
								else if (lower.Contains(" feet") || lower.Contains(" foot"))
								{
									units = 4;
								}
								else if (lower.Contains(" mm") || lower.Contains(" millimetre") || lower.Contains(" millimeter"))
								{
									units = 2;
								}

								// Collapses the whole header to the bare keyword, so the switch
								// below treats it as the start of the origin section.
								if (lower.Contains("origin"))
								{
									lower = "origin";
								}
							}

							const string KEYWORD_TITLE_ORIGIN = "origin";
							const string KEYWORD_TITLE_WINDOW = "window";
							const string KEYWORD_TITLE_BORDER = "border";
							const string KEYWORD_TITLE_TEXT = "text";
							const string KEYWORK_TITLE_ARCS = "arcs";
							const string KEYWORK_TITLE_END = "end";
							const string KEYWORD_TITLE_NORTH = "north";

							// A keyword line only sets the current section and is then skipped.
							// Every other line is data for that section.
							switch (lower)
							{
								case KEYWORD_TITLE_ORIGIN:
								case KEYWORD_TITLE_WINDOW:
								case KEYWORD_TITLE_BORDER:
								case KEYWORD_TITLE_TEXT:
								case KEYWORK_TITLE_ARCS:
								case KEYWORK_TITLE_END:
								case KEYWORD_TITLE_NORTH:
									lastOK = lower;
									count++;
									continue;
							}

							if (lastOK == KEYWORD_TITLE_TEXT)
							{
								// Text lines get a leading quote if they lack one, then pass
								// through CleanCommasInText before the comma split.
								if (line[0] != '"')
								{
									line = "\"" + line;
								}
								line = JaltaRa.StringTools.CleanCommasInText(line, new char[] { ',' }); 

							}
							string[] values = line.Split(new char[] { ',' });
							count = 0;
							pointIndex = 0;

							float xline = 0, yline = 0;
							float xdens = 0, ydens = 0;
							float radx = 0, rady = 0;
							float heightline = 0;
							double lineAngle = 0;
							string line1 = "";
							image = false;

							foreach (string strbuff in values)
							{
								// Empty or blank fields are skipped without advancing pointIndex,
								// so they do not shift the fields after them.
								if (!string.IsNullOrEmpty(strbuff))
								{
									string val = strbuff.Trim();
									if (val.Length > 0)
									{
										if (lastOK == KEYWORD_TITLE_ORIGIN || lastOK == KEYWORD_TITLE_WINDOW || lastOK == KEYWORD_TITLE_BORDER)
										{
											// Origin, window and border values are all distances
											// in the current units. Window and border values are
											// appended in order, and only the first two origin
											// values are kept.
											double value = File_MCD.MC_Convert.ParseDistanceUS(val, units);
											if (lastOK == KEYWORD_TITLE_WINDOW)
											{
												WindowPoints.Add(value);
											}
											else if (lastOK == KEYWORD_TITLE_BORDER)
											{
												BorderPoints.Add(value);
											}
											else if (lastOK == KEYWORD_TITLE_ORIGIN)
											{
												if (pointIndex == 0)
												{ this.OriginPoint.X = (float)value; }
												else if (pointIndex == 1)
												{ this.OriginPoint.Y = (float)value; }
												pointIndex++;
											}
										}
										else if (lastOK == KEYWORD_TITLE_TEXT)
										{
											// Text fields in order: 0 text, 1 X, 2 Y, 3 height, 4
											// rotation, 5 font, 6 bold, 7 italic, 8 underline, 9
											// justification. For an __IMG__ entry, field 9 is
											// instead the dimension passed to DrawImage.
											switch (pointIndex++)
											{
												case 0:
													line1 = val.Trim(new char[] { '"' });
													textString.Append(line1);
													if (values.Length < 5)
													{
														textString.Append(Environment.NewLine);
													}

													if (textString.ToString().StartsWith("__IMG__"))
													{
														image = true;
													}
													continue;
												case 1:
													xline = File_MCD.MC_Convert.ParseDistanceUSToFloat(val, units);
													continue;
												case 2:
													yline = File_MCD.MC_Convert.ParseDistanceUSToFloat(val, units);
													// The DrawText is created at field 2, so later
													// fields set its properties on that object. For
													// images nothing is created until field 9.
													if (!image)
													{
														textDrawTemp = new DrawText(dac, xline, yline, textString.ToString(), 10, 90, "");
														this.DrawEntities.Add(textDrawTemp);
													}
													continue;
												case 3:
													if (image)
													{
														heightline = File_MCD.MC_Convert.ParsePaperDistanceToFloat(val, units);
													}
													else
													{
														textDrawTemp.Height = File_MCD.MC_Convert.ParsePaperDistanceToFloat(val, units);
													}
													continue;
												case 4:
													if (image)
													{
														lineAngle = (float)appin.PgmSet.BearingValueUS(val);
													}
													else
													{
														textDrawTemp.Rotation = (float)appin.PgmSet.BearingValueUS(val);
													}
													continue;
												case 5:
													if (!image)
													{
														textDrawTemp.FontName = val.Trim(new char[] { '"' });
													}
													continue;
												case 6:
													if (!image)
													{textDrawTemp.Bold = val.ToLower().Contains("true");}
													continue;
												case 7:
													if (!image)
													{ textDrawTemp.Italic = val.ToLower().Contains("true"); }
													continue;
												case 8:
													if (!image)
													{ textDrawTemp.Underline = val.ToLower().Contains("true"); }
													continue;
												case 9:
													string line2 = val.Trim(new char[] { '"' });
													if (image)
													{
														bool ok = false;
														double dimension = File_MCD.MC_Convert.TryParseDistanceUS(line2, units, ref ok);
														// The image is added only when field 9 parses as a
														// distance. Its primary image is then set from the
														// name that GetImageFileName takes from its text.
														if (ok)
														{
															imageDrawTemp = new DrawImage(dac, xline, yline, dimension, heightline, lineAngle);
															imageDrawTemp.TheText = textString.ToString();
															this.DrawEntities.Add(imageDrawTemp);
															string imageName = File_MCD.MCDtools.GetImageFileName(imageDrawTemp.TheText);
															imageDrawTemp.SetPrimaryImage(appin.Images.Items(), imageName, imageName);
														}
													}
													else
													{
														// The font is resolved and the entity refreshed only
														// here, after all its properties have been set.
														textDrawTemp.Justify = line2;
														textDrawTemp.SetFont(dac.DcmMng);
														textDrawTemp.Invalidate(dac);
													}
													textString.Length = 0;
													continue;
												default:
													continue;
											}
										}
										else if (lastOK == KEYWORK_TITLE_ARCS)
										{
											// An arc needs all six fields on one line; a line with
											// fewer fields adds no arc.
											switch (pointIndex++)
											{
												case 0:
													xline = File_MCD.MC_Convert.ParseDistanceUSToFloat(val, units);
													continue;
												case 1:
													yline = File_MCD.MC_Convert.ParseDistanceUSToFloat(val, units);
													continue;
												case 2:
													xdens = File_MCD.MC_Convert.ParseDistanceUSToFloat(val, units);
													continue;
												case 3:
													ydens = File_MCD.MC_Convert.ParseDistanceUSToFloat(val, units);
													continue;
												case 4:
													radx = File_MCD.MC_Convert.ParseDistanceUSToFloat(val, units);
													continue;
												case 5:
													rady = File_MCD.MC_Convert.ParseDistanceUSToFloat(val, units);
													arcDrawTemp = new Draw2PointArc(dac, xline, yline, xdens, ydens, radx, rady);
													this.DrawEntities.Add(arcDrawTemp);
													continue;
												default:
													continue;
											}
										}
										else if (lastOK == KEYWORD_TITLE_NORTH)
										{
											// North fields in order: 0 the symbol name,
											// upper-cased (an empty name keeps the previous one),
											// 1 and 2 its location, 3 whether to add it to the
											// job.
											switch (pointIndex++)
											{
												case 0:
													line1 = val.Trim(new char[] { '"' });
													if (!string.IsNullOrEmpty(line1))
													{
														NorthPoint = line1.ToUpper();
													}
													continue;
												case 1:
													NorthPointLocation.X = File_MCD.MC_Convert.ParseDistanceUSToFloat(val, units);
													continue;
												case 2:
													NorthPointLocation.Y = File_MCD.MC_Convert.ParseDistanceUSToFloat(val, units);
													continue;
												case 3:
													line1 = val.Trim(new char[] { '"', ' ' });
													NorthPointAddToJob = File_MCD.MC_Convert.ParseTrueFalse(line1);
													continue;
												default:
													continue;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch
			{
				ShortName = ShortName + String.Format(" ERROR Line: {0}", charCount);
			}
		}

		// The symbol is looked up only after the whole file is read, using the upper-cased name.
		if (!string.IsNullOrEmpty(NorthPoint))
		{
			NorthPointSymbol = dac.SymMng.GetSymbol(File_MCD.MC_Constants.SymbolType.Symbol, NorthPoint);
		}
	}

	public string GetPaperType()
	{
		// Paper type and orientation here are looked up by the block's ShortName, not from the
		// loaded sizes.
		return (CommonSettings.CStools.GetPaperType(ShortName));
	}

	public bool GetPaperOrientation()
	{
		return Utility.IsTrue(CommonSettings.CStools.GetPaperOrientation(ShortName));
	}

	/// <summary>
	/// Shift the window coordinates to 0,0.
	/// </summary>
	public void ShiftToZeroOrigin()
	{
		// A point is taken only when its Y and its X are each no greater than the current choice,
		// with equality judged within SurveyMaths tolerance. For example, window points (2,3),
		// (5,1), (1,3) end with (1,3).
		double shiftX = 9.9999999e+07;
		double shiftY = 9.9999999e+07;
		for (int count = 1; count < this.WindowPoints.Count; count += 2)
		{
			double pntX = (double)this.WindowPoints[count - 1];
			double pntY = (double)this.WindowPoints[count];
			if (pntY < shiftY || SurveyMaths.isequal(pntY, shiftY))
			{
				if (SurveyMaths.isequal(pntX, shiftX))
				{
					shiftX = pntX;
					shiftY = pntY;
				}
				else
				{
					if (pntX < shiftX)
					{
						shiftX = pntX;
						shiftY = pntY;
					}
				}
			}
		}

		// No shift happens if the chosen corner is not below 9.999999e+06 in both axes, or if its
		// X plus Y is zero, as with (0,0). The shift is added to WindowShift, so repeated calls
		// accumulate it.
		if (shiftX < 9.999999e+06 && shiftY < 9.999999e+06 && !SurveyMaths.iszero(shiftX + shiftY))
		{
			for (int count = 1; count < this.WindowPoints.Count; count += 2)
			{
				double pntX = (double)this.WindowPoints[count - 1];
				double pntY = (double)this.WindowPoints[count];
				this.WindowPoints[count - 1] = pntX - shiftX;
				this.WindowPoints[count] = pntY - shiftY;
			}
			this.WindowShift.Copy(this.WindowShift.X + shiftX, this.WindowShift.Y + shiftY);
		}
	}
	
	public override string DisplayMember()
	{
		return "ShortName";
	}
} // end ListTitleBlock

} //namespace
